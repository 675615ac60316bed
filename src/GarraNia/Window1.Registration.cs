/*
 * Runs the registration screen: it checks the form, activates the connected device over USB, and
 * sends the user's details to a web service. On success it locks the form and later returns to the
 * product view. A submit runs ValidateRegistrationForm. For three device names it then runs Enable
 * and DeviceStatus through DACommsWrapper before calling SetActiveDeviceStatus. A reply row with
 * Active 1 disables the fields, may call SetPAGCode, calls SetFeedback, and starts a five-second
 * timer whose tick calls ClearRegistrationForm and CyclePort. The USB methods share
 * appClass.isListDevicesOK and appClass.isDAVINAHostConfigureOK: they list devices and configure
 * the host only while a flag is false, then clear both flags and reset the device so the next
 * method starts over.
 */
using System;
using System.Net;
using GarraNia.WebService;
using System.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Globalization;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Threading;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls.Primitives;
using System.Linq;
using Forms = System.Windows.Forms;
using FTD2XX_NET;

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window, IProgressContext
    {
      /// <summary>
      /// Sentinel passed only by the retry call in btnSubmitRegistration_Click. The handler
      /// compares e to it by reference, so a real click never equals it and the retry happens at
      /// most once per click.
      /// </summary>
      private static readonly EventArgs submitRetryArgs = new EventArgs();

      private bool ValidateRegistrationForm()
      {
        int count = 0;
        string logEntry = string.Empty;
        bool success = true;
        Regex localEmail = new Regex("^[_a-z0-9-]+(\\.[_a-z0-9-]+)*@[a-z0-9-]+(\\.[a-z0-9-]+)*(\\.[a-z0-9-]+)*(\\.[a-z]{2,4})$");
        
        if (txtNameText.Text == string.Empty)
        {
          lblName.Foreground = Brushes.Red;
          success = false;
          logEntry = logEntry + ", " + lblName.Content;
          count++;
        }
        else
        {
          lblName.Foreground = Brushes.Black;
        }

        // Only the first case that applies runs, in this order: empty, malformed, then not equal
        // to the re-entry. An empty address hides warnings 1 and 2 and counts as missing. A
        // malformed or mismatched one shows all four warning labels, with text set in 1 and 2.
        if (txtEmailText.Text == string.Empty)
        {
          lblEmail.Foreground = Brushes.Red;
          success = false;
          lblEmailWarn1.Visibility = Visibility.Hidden;
          lblEmailWarn2.Visibility = Visibility.Hidden;
          logEntry = logEntry + ", " + lblEmail.Content;
          count++;
        }
        else if (localEmail.IsMatch(txtEmailText.Text.ToLower()) != true)
        {
          lblEmail.Foreground = Brushes.Red;
          lblEmailWarn1.Visibility = Visibility.Visible;
          lblEmailWarn2.Visibility = Visibility.Visible;
          lblEmailWarn3.Visibility = Visibility.Visible;
          lblEmailWarn4.Visibility = Visibility.Visible;
          lblEmailWarn1.Content = res_man.GetString("TXT_INVALID",cul);
          lblEmailWarn2.Content = res_man.GetString("TXT_EMAIL_ADDRESS",cul);
          success = false;
        }
        else if (txtEmailText.Text.ToLower() != txtReEnterEmailText.Text.ToLower())
        {
          lblEmail.Foreground = Brushes.Red;
          lblReEnterEmail.Foreground = Brushes.Red;
          lblEmailWarn1.Visibility = Visibility.Visible;
          lblEmailWarn2.Visibility = Visibility.Visible;
          lblEmailWarn3.Visibility = Visibility.Visible;
          lblEmailWarn4.Visibility = Visibility.Visible;
          lblEmailWarn1.Content = "*" + res_man.GetString("TXT_EMAIL", cul);
          lblEmailWarn2.Content = res_man.GetString("TXT_MUST_MATCH", cul);
          success = false;
        }
        else
        {
          lblEmail.Foreground = Brushes.Black;
          lblReEnterEmail.Foreground = Brushes.Black;
          lblEmailWarn1.Visibility = Visibility.Hidden;
          lblEmailWarn2.Visibility = Visibility.Hidden;
          lblEmailWarn3.Visibility = Visibility.Hidden;
          lblEmailWarn4.Visibility = Visibility.Hidden;
        }

        if (txtReEnterEmailText.Text == string.Empty)
        {
          lblReEnterEmail.Foreground = Brushes.Red;
          success = false;
          lblEmailWarn3.Visibility = Visibility.Hidden;
          lblEmailWarn4.Visibility = Visibility.Hidden;
          logEntry = logEntry + ", " + lblReEnterEmail.Content;
          count++;
        }
        else if (localEmail.IsMatch(txtReEnterEmailText.Text.ToLower()) != true)
        {
          lblReEnterEmail.Foreground = Brushes.Red;
          lblEmailWarn3.Visibility = Visibility.Visible;
          lblEmailWarn4.Visibility = Visibility.Visible;
          lblEmailWarn3.Content = res_man.GetString("TXT_INVALID",cul);
          lblEmailWarn4.Content = res_man.GetString("TXT_EMAIL_ADDRESS",cul);
        }
        else if (txtEmailText.Text.ToLower() != txtReEnterEmailText.Text.ToLower())
        {
          lblEmail.Foreground = Brushes.Red;
          lblReEnterEmail.Foreground = Brushes.Red;
          lblEmailWarn3.Visibility = Visibility.Visible;
          lblEmailWarn4.Visibility = Visibility.Visible;
          lblEmailWarn3.Content = "*" + res_man.GetString("TXT_EMAIL", cul);
          lblEmailWarn4.Content = res_man.GetString("TXT_MUST_MATCH", cul);
        }
        else
        {
          // Both addresses are valid and equal, so every warning is hidden and both labels return
          // to black.
          lblEmail.Foreground = Brushes.Black;
          lblReEnterEmail.Foreground = Brushes.Black;
          lblEmailWarn1.Visibility = Visibility.Hidden;
          lblEmailWarn2.Visibility = Visibility.Hidden;
          lblEmailWarn3.Visibility = Visibility.Hidden;
          lblEmailWarn4.Visibility = Visibility.Hidden;
        }

        if(txtCompanyNameText.Text == string.Empty)
        {
          lblCompanyName.Foreground = Brushes.Red;
          success = false;
          logEntry = logEntry + ", " + lblCompanyName.Content;
          count++;
        }
        else
        {
          lblCompanyName.Foreground = Brushes.Black;
        }

        if( txtTelephoneText.Text == string.Empty )
        {
          lblTelephone.Foreground = Brushes.Red;
          success = false;
          logEntry = logEntry + ", " + lblTelephone.Content;
          count++;
        }
        else
        {
          lblTelephone.Foreground = Brushes.Black;
        }

        if (txtLine1Text.Text == string.Empty)
        {
          lblLine1.Foreground = Brushes.Red;
          success = false;
          logEntry = logEntry + ", " + lblLine1.Content;
          count++;
        }
        else
        {
          lblLine1.Foreground = Brushes.Black;
        }

        // Franchised users pick the town and dealer from comboboxes, so their text is checked
        // instead of txtTownText. A missing dealer marks lblPAGCode.
        if(appClass.isFranchised) //if true then comboboxes need to be checked
        {
          if (cbxTownText.Text == string.Empty)
          {
            lblTown.Foreground = Brushes.Red;
            success = false;
            logEntry = logEntry + ", " + lblTown.Content;
            count++;
          }
          else
          {
            lblTown.Foreground = Brushes.Black;
          }

          if (cbxDealerText.Text == string.Empty)
          {
            lblPAGCode.Foreground = Brushes.Red;
            success = false;
            logEntry = logEntry + ", " + lblPAGCode.Content;
            count++;
          }
          else
          {
            lblPAGCode.Foreground = Brushes.Black;
          }
        }
        else //only textbox for town needs to be checked
        {
          if (txtTownText.Text == string.Empty)
          {
            lblTown.Foreground = Brushes.Red;
            success = false;
            logEntry = logEntry + ", " + lblTown.Content;
            count++;
          }
          else
          {
            lblTown.Foreground = Brushes.Black;
          }
        }

        if (txtPostcodeText.Text == string.Empty)
        {
          lblPostcode.Foreground = Brushes.Red;
          success = false;
          logEntry = logEntry + ", " + lblPostcode.Content;
          count++;
        }
        else
        {
          lblPostcode.Foreground = Brushes.Black;
        }

        // SelectedIndex -1 means no country is chosen. The submit handler later calls
        // cbxCountryText.SelectedItem.ToString(), which depends on this check having passed.
        if( cbxCountryText.SelectedIndex == -1 )
        {
          lblCountry.Foreground = Brushes.Red;
          success = false;
          logEntry = logEntry + ", " +lblCountry.Content;
          count++;
        }
        else
        {
          lblCountry.Foreground = Brushes.Black;
        }

        if( count == 1 )
        {
        }
        else if( count > 1)
        {
        }

        return success;
      }

      /// <summary>
      /// Stopping the timer and detaching this handler make it fire once; each successful submit
      /// creates a new timer and attaches the handler again. It then hides the registration form.
      /// When CyclePort returns true, it shows the disconnect message and sets
      /// appClass.isInActiveDevice to false.
      /// </summary>
      protected void fiveSecondTimer_tick(object sender, EventArgs e)
      {
        fiveSecondTimer.Stop();
        fiveSecondTimer.Tick -= new EventHandler(fiveSecondTimer_tick);

        ClearRegistrationForm();

        if (CyclePort() == true)
        {
          System.Windows.MessageBox.Show(res_man.GetString("TXT_DISCO_USB",cul),
            res_man.GetString("TXT_DISCO",cul), MessageBoxButton.OK, MessageBoxImage.Asterisk);

          appClass.isInActiveDevice = false;
        }
      }

      /// <summary>
      /// Only stops the timer and detaches this handler, so it runs at most once per attach.
      /// </summary>
      protected void threeSecondTimer_tick(object sender, EventArgs e)
      {
        threeSecondTimer.Stop();
        threeSecondTimer.Tick -= new EventHandler(threeSecondTimer_tick);
      }

      /// <summary>
      /// Runs when EnableDisable gets true. It lists devices up to 101 times with 250 ms pauses,
      /// about 25 s of sleeping at worst, and configures the host up to 5 times. It then sends
      /// _FlashDisableEnable with bytes 0 and 1 at zero. If reply byte 3 is 1, it sends again with
      /// byte 0 at 1 and byte 1 at 0. Every wait runs on the calling thread.
      /// </summary>
      private unsafe void Enable()
      {
        byte[] CommsBuffer = new byte[300];
        int i;

        // Listing is skipped only when appClass.isListDevicesOK is already true; this method
        // clears that flag at its end.
        if (!appClass.isListDevicesOK)
        {
          if (DACommsWrapper._ListDevices() == 1)
          {
            appClass.isListDevicesOK = true;
          }
          else
          {
            for (i = 0; i < 100; i++)
            {
              if (DACommsWrapper._ListDevices() == 1)
              {
                  appClass.isListDevicesOK = true;
                  break;
              }
              else
              {
                  Thread.Sleep(250);
              }
            }
          }
        }

        if (appClass.isListDevicesOK)
        {
          if (!appClass.isDAVINAHostConfigureOK)
          {
            i = 0;
            if (!appClass.isDAVINAHostConfigureOK)
            {
              // The pause follows every failed attempt, including the fifth, so a complete failure
              // costs about 1.25 s before the communication-failure message.
              while (i < 5)
              {
                if (DACommsWrapper._HostConfigure(0) == 0)
                {
                  appClass.isDAVINAHostConfigureOK = true;
                  break;
                }
                else
                {
                  i++;
                  Thread.Sleep(250);
                }
              }
            }
          }
        }

        if (appClass.isDAVINAHostConfigureOK)
        {
          CommsBuffer[0] = 0;
          CommsBuffer[1] = 0;
          // fixed pins the array so its address can go to the native call. Byte 3 is read from the
          // same array after the call, and the second command reuses the same pinned buffer.
          fixed (byte* pt = CommsBuffer)
          {
            int ret = DACommsWrapper._FlashDisableEnable(pt, 5);
            // A non-zero return writes a fixed English line, and no second command is sent.
            if (ret != 0)
            {
              // *Don't Localise*
              UpdateInfoWindowText("USB error" + Environment.NewLine);
            }
            else
            {
              // The second command is sent only when reply byte 3 is 1; with any other value the
              // method goes straight to the reset.
              if (CommsBuffer[3] == 1)
              {
                CommsBuffer[0] = 1;
                CommsBuffer[1] = 0;

                ret = DACommsWrapper._FlashDisableEnable(pt, 5);
                if (ret != 0)
                {
                }
                else
                {
                  if (CommsBuffer[3] == 1)
                  {
                  }
                  else
                  {
                  }
                }
              }
              else
              {
              }
            }
          }
        }
        else
        {
          UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE", cul) + Environment.NewLine);
        }
        // Both flags are cleared and the device reset on either branch, so the next USB method
        // lists and configures again.
        appClass.isListDevicesOK = false;
        appClass.isDAVINAHostConfigureOK = false;
        DACommsWrapper._ResetDevice();
        
      }


      /// <summary>
      /// Sends the same first _FlashDisableEnable command as Enable and Disable, and returns true
      /// only when the call returns 0 and reply byte 3 is 0. Unlike Enable, it ignores the cached
      /// flags and tries listing and host configuration once each, with no retries. An exception is
      /// caught and gives false, and the reset and flag clearing run after the try in that case as
      /// well.
      /// </summary>
      private unsafe bool DeviceStatus()
      {
        bool status = false;
        byte[] commsBuffer = new byte[300];

        try
        {
          if (DACommsWrapper._ListDevices() == 1)
          {
            if (DACommsWrapper._HostConfigure(0) == 0)
            {
              commsBuffer[0] = 0;
              commsBuffer[1] = 0;

              fixed (byte* pt = commsBuffer)
              {
                int ret = DACommsWrapper._FlashDisableEnable(pt, 5);
                if (ret != 0)
                {
                }
                else
                {
                  if (commsBuffer[3] == 0)
                  {
                    status = true;
                  }
                  else
                  {
                    status = false;
                  }
                }
              }
            }
            else
            {
              // Listing worked but configuration did not, so a connection-failed line and a
              // USB-only line are shown. A listing failure gets the communication-failure line
              // instead.
              UpdateInfoWindowText(res_man.GetString("TXT_CONNECTION_FAILED", cul) + Environment.NewLine + Environment.NewLine
                + res_man.GetString("TXT_USB_ONLY", cul) + Environment.NewLine);
            }
          }
          else
          {
            UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE", cul) + Environment.NewLine);
          }
        }
        catch (Exception ex)
        {
          string temp = ex.Message;
        }
        DACommsWrapper._ResetDevice();
        appClass.isDAVINAHostConfigureOK = false;
        appClass.isListDevicesOK = false;
        return status;
      }


      /// <summary>
      /// Runs when EnableDisable gets false, using the same listing and configure retries and the
      /// same first command as Enable. The second command, with bytes 0 and 1 both 1, goes only
      /// when reply byte 3 is 0, the opposite test to Enable. A non-zero return from either command
      /// writes nothing; only a configure failure writes TXT_FAILED_TO_COMMUNICATE.
      /// </summary>
      private unsafe void Disable()
      {
        byte[] CommsBuffer = new byte[300];
        int i;

        if (!appClass.isListDevicesOK)
        {
          if (DACommsWrapper._ListDevices() == 1)
          {
            appClass.isListDevicesOK = true;
          }
          else
          {
            for (i = 0; i < 100; i++)
            {
              if (DACommsWrapper._ListDevices() == 1)
              {
                  appClass.isListDevicesOK = true;
                  break;
              }
              else
              {
                  Thread.Sleep(250);
              }
            }
          }
        }

        if (appClass.isListDevicesOK)
        {
          if (!appClass.isDAVINAHostConfigureOK)
          {
            i = 0;
            if (!appClass.isDAVINAHostConfigureOK)
            {
              while (i < 5)
              {
                if (DACommsWrapper._HostConfigure(0) == 0)
                {
                  appClass.isDAVINAHostConfigureOK = true;
                  break;
                }
                else
                {
                  i++;
                  Thread.Sleep(250);
                }
              }
            }
          }
        }

        if (appClass.isDAVINAHostConfigureOK)
        {
          CommsBuffer[0] = 0;
          CommsBuffer[1] = 0;

          fixed (byte* pt = CommsBuffer)
          {
            int ret = DACommsWrapper._FlashDisableEnable(pt, 5);
            if (ret != 0)
            {
            }
            else
            {
              if (CommsBuffer[3] == 0)
              {
                CommsBuffer[0] = 1;
                CommsBuffer[1] = 1;

                ret = DACommsWrapper._FlashDisableEnable(pt, 5);
                if (ret != 0)
                {
                }
                else
                {
                  if (CommsBuffer[3] == 0)
                  {
                  }
                  else
                  {
                  }
                }
              }
              else
              {
              }
            }
          }
        }
        else
        {
          UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE",cul) + Environment.NewLine);
        }
        DACommsWrapper._ResetDevice();      
        appClass.isDAVINAHostConfigureOK = false;
        appClass.isListDevicesOK = false;
      }

      /// <summary>
      /// Joins the host name and the IP domain name unless the host name already contains the
      /// domain. Host "pc1" with domain "corp.local" gives "pc1.corp.local", while host
      /// "pc1.corp.local" is returned as it is. With no domain name, Contains("") is true, so the
      /// bare host name comes back.
      /// </summary>
      public static string GetFQDN()
      {
        string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
        string hostName = Dns.GetHostName();

        string fqdn = "";
        if (!hostName.Contains(domainName))
            fqdn = hostName + "." + domainName;
        else
        {
            fqdn = hostName;
            return fqdn;
        }

        return fqdn;
      }

      /// <summary>
      /// Gives the name from Dns.GetHostName without the domain part GetFQDN may add.
      /// </summary>
      public static string GetHostName()
      {
        return Dns.GetHostName();
      }


      /// <summary>
      /// Routes to Enable or Disable and discards any exception, so a USB failure never reaches the
      /// caller. The submit path checks the result afterwards with DeviceStatus.
      /// </summary>
      private void EnableDisable(bool isEnable)
      {
        try
        {
          if (isEnable)
          {
            Enable();
          }
          else
          {
            Disable();
          }
        }
        catch (Exception ex)
        {
          string temp = ex.Message;
        }
      }

      /// <summary>
      /// On a validation failure nothing else happens and the red labels stay. For the three listed
      /// device names, the device is enabled over USB and must pass DeviceStatus before the details
      /// go to the web service. Other devices skip the USB steps and send the text as typed apart
      /// from trimming. Any exception anywhere lands in the catch and shows the contact-assistance
      /// message.
      /// </summary>
      private void btnSubmitRegistration_Click(object sender, EventArgs e)
      {
        try
        {
          if (ValidateRegistrationForm() == true)
          {
            // An exact, case-sensitive match on appClass.currentDevice; any other name takes the
            // web-service-only branch below.
            if ((appClass.currentDevice == "DA-ST512") || (appClass.currentDevice == "DA-ID")
              || (appClass.currentDevice == "BRATAVIK SST"))
            {
                EnableDisable(true);

                if (DeviceStatus() == true)
                {
                  // Values are lowercased before ToTitleCase because ToTitleCase leaves
                  // all-capital words as they are. "JOHN SMITH" becomes "john smith" and then
                  // "John Smith". Fixing the culture to en-GB keeps the result independent of the
                  // user's settings.
                  TextInfo textInfo = new CultureInfo("en-GB", false).TextInfo;

                  string isChinese = string.Empty;
                  // Only a country reading "china" in any case asks the question. Yes sends
                  // "china" as that argument; No and Cancel leave it empty.
                  if (cbxCountryText.Text.ToLower() == "china")
                  {
                    MessageBoxResult radResult = System.Windows.MessageBox.Show(
                      res_man.GetString("TXT_WOULD_YOU_LIKE_YOUR_SPACE", cul)
                      + appClass.currentDevice
                      + res_man.GetString("TXT_TO_SUPPORT_CHINESE", cul),
                      res_man.GetString("TXT_CHINESE_LANGUAGE_SUPPORT",cul),
                      MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    if (radResult == MessageBoxResult.Yes)
                    {
                      isChinese = "china";
                    }
                  }

                  int active = 0;
                  // Each value's position must match the parameter order of SetActiveDeviceStatus,
                  // and empty strings fill the slots with no form field. The town comes from the
                  // combobox for franchised users and from the textbox otherwise. The postcode is
                  // uppercased, so " sw1a 1aa" becomes "SW1A 1AA".
                  DataSet ds = _WebService.SetActiveDeviceStatus(appClass.ptbid, textInfo.ToTitleCase
                    (txtNameText.Text.Trim().ToLower()), txtEmailText.Text.Trim(), 
                    textInfo.ToTitleCase(txtCompanyNameText.Text.Trim().ToLower()), 
                    isChinese, string.Empty, txtTelephoneText.Text.Trim(), string.Empty,
                    textInfo.ToTitleCase(txtLine1Text.Text.Trim().ToLower()), 
                    textInfo.ToTitleCase(txtLine2Text.Text.Trim().ToLower()),
                    textInfo.ToTitleCase((appClass.isFranchised ? cbxTownText.Text : txtTownText.Text).Trim().ToLower()), 
                    textInfo.ToTitleCase(txtCountyText.Text.Trim().ToLower()), 
                    txtPostcodeText.Text.ToUpper().Trim(), 
                    textInfo.ToTitleCase(cbxCountryText.SelectedItem.ToString().Trim().ToLower()));
                
                  DataView dv = null;
                  DataTable tbl = null;

                  // A null DataSet or an empty table leaves active at 0, which leads to the
                  // failure message. A DataSet with no tables, or a DBNull in Active, throws and
                  // lands in the catch.
                  if (ds != null)
                  {
                    tbl = ds.Tables[0];
                  }
                  if (tbl != null)
                  {
                    dv = tbl.DefaultView;
                  }
                  if (dv != null)
                  {
                    // When there are several rows, the last row's Active value wins.
                    foreach (DataRowView drv in dv)
                    {
                      active = Convert.ToInt32(drv["Active"]);
                    }
                  }

                  // Active 1 is the only success value. All fields and the submit button are
                  // disabled, so no second submit can start before the timer tick hides the form.
                  if (active == 1)
                  {
                    txtNameText.IsEnabled = false;
                    txtEmailText.IsEnabled = false;
                    txtCompanyNameText.IsEnabled = false;
                    txtReEnterEmailText.IsEnabled = false;
                    txtTelephoneText.IsEnabled = false;
                    txtLine1Text.IsEnabled = false;
                    txtLine2Text.IsEnabled = false;
                    txtTownText.IsEnabled = false;
                    txtCountyText.IsEnabled = false;
                    txtPostcodeText.IsEnabled = false;
                    cbxCountryText.IsEnabled = false;
                    btnSubmitRegistration.IsEnabled = false;

                    // Franchised users also send every field of selectedPAGCode and then have
                    // feedback switched on; other users have it switched off.
                    if (appClass.isFranchised == true) //if true add pag code, town and pag location info
                    {
                      ds = _WebService.SetPAGCode(appClass.ptbid, appClass.SerialNumber, selectedPAGCode.Addr_1, selectedPAGCode.Addr_2, selectedPAGCode.Addr_3, Convert.ToInt32(selectedPAGCode.Brand_Code), selectedPAGCode.Brand_Number, Convert.ToInt32(selectedPAGCode.Country_Code), selectedPAGCode.Dealership_Number, selectedPAGCode.District, selectedPAGCode.Email, selectedPAGCode.Fax, selectedPAGCode.Latitude, selectedPAGCode.Longitude, selectedPAGCode.NSC_Number, selectedPAGCode.PostCode, selectedPAGCode.Status_Short_Name, selectedPAGCode.Telecom_Number, selectedPAGCode.Town, selectedPAGCode.Trading_Title, selectedPAGCode.URL);

                      SetFeedback(true);
                    }
                    else
                    {
                      SetFeedback(false);
                    }



                    ClearInfoWindowText();
                    DoEvents();
                    UpdateInfoWindowText(res_man.GetString("TXT_REG_SUCCESS",cul) + appClass.currentDevice + res_man.GetString("TXT_NOW_RESTART",cul) + "\n");
                    // A fresh Forms timer is created for each success, and its tick fires once
                    // after 5000 ms. Setting Enabled and calling Start both start it.
                    fiveSecondTimer = new System.Windows.Forms.Timer();
                    fiveSecondTimer.Interval = (5000);
                    fiveSecondTimer.Enabled = true;
                    fiveSecondTimer.Tick += new EventHandler(fiveSecondTimer_tick);
                    fiveSecondTimer.Start();
                  }
                  else
                  {
                    ClearInfoWindowText();
                    DoEvents();
                    // Only the online state gets the submit-again text; any other InternetStatus
                    // asks the user to connect to the internet before submitting again.
                    if(appClass.InternetStatus == AppClass.InternetConnectionState.INTERNET_CONNECTION_ONLINE)
                    {
                      UpdateInfoWindowText(res_man.GetString("TXT_ERROR_ACTIVATING", cul) 
                        + appClass.currentDevice
                        + res_man.GetString("TXT_SUBMIT_REG_AGAIN",cul));
                    }
                    else
                    {
                      UpdateInfoWindowText(res_man.GetString("TXT_ENSURE_ACT_INTERNET",cul)
                        + appClass.currentDevice
                        + res_man.GetString("TXT_DEVICE_SUBMIT_REG_AGAIN",cul));
                    }
                  }
                }
                else
                {
                  // When DeviceStatus fails after a real click, the whole handler runs once more
                  // with the sentinel, repeating validation, Enable and DeviceStatus. A second
                  // failure shows the contact-assistance message instead of retrying.
                  if (e != submitRetryArgs)
                  {
                    btnSubmitRegistration_Click(this, submitRetryArgs);
                  }
                  else
                  {
                    UpdateInfoWindowText(res_man.GetString("TXT_ERROR_ACTIVATING",cul) + appClass.currentDevice
                      + res_man.GetString("TXT_CONTACT_DA_ASSISTANCE",cul)
                      + "\n");
                  }
                }
            }
            else
            {
              // Branch for the other device names: no USB commands, no title-casing or postcode
              // uppercasing, an always-empty language argument, and no SetPAGCode or SetFeedback
              // call. The reply is read the same way as in the USB branch.
              int active = 0;
              DataSet ds = _WebService.SetActiveDeviceStatus(appClass.ptbid, txtNameText.Text.Trim(), txtEmailText.Text.Trim(), 
                  txtCompanyNameText.Text.Trim(), string.Empty, string.Empty, txtTelephoneText.Text.Trim(), string.Empty, 
                  txtLine1Text.Text.Trim(), txtLine2Text.Text.Trim(), (appClass.isFranchised ? cbxTownText.Text : txtTownText.Text).Trim(), txtCountyText.Text.Trim(), 
                  txtPostcodeText.Text.Trim(), cbxCountryText.SelectedItem.ToString().Trim());
              DataView dv = null;
              DataTable tbl = null;

              if (ds != null)
              {
                tbl = ds.Tables[0];
              }
              if (tbl != null)
              {
                dv = tbl.DefaultView;
              }
              if (dv != null)
              {
                foreach (DataRowView drv in dv)
                {
                  active = Convert.ToInt32(drv["Active"]);
                }
              }

              if (active == 1)
              {
                txtNameText.IsEnabled = false;
                txtEmailText.IsEnabled = false;
                txtCompanyNameText.IsEnabled = false;
                txtReEnterEmailText.IsEnabled = false;
                txtTelephoneText.IsEnabled = false;
                txtLine1Text.IsEnabled = false;
                txtLine2Text.IsEnabled = false;
                txtTownText.IsEnabled = false;
                txtCountyText.IsEnabled = false;
                txtPostcodeText.IsEnabled = false;
                cbxCountryText.IsEnabled = false;
                btnSubmitRegistration.IsEnabled = false;

                ClearInfoWindowText();
                DoEvents();
                UpdateInfoWindowText(res_man.GetString("TXT_REG_SUCCESS",cul) + appClass.currentDevice + res_man.GetString("TXT_NOW_RESTART",cul) + "\n");
                fiveSecondTimer = new System.Windows.Forms.Timer();
                fiveSecondTimer.Interval = (5000);
                fiveSecondTimer.Enabled = true;
                fiveSecondTimer.Tick += new EventHandler(fiveSecondTimer_tick);
                fiveSecondTimer.Start();
              }
              else
              {
                ClearInfoWindowText();
                DoEvents();
                if(appClass.InternetStatus == AppClass.InternetConnectionState.INTERNET_CONNECTION_ONLINE)
                {
                  UpdateInfoWindowText(res_man.GetString("TXT_ERROR_ACTIVATING",cul) + appClass.currentDevice
                    + res_man.GetString("TXT_SUBMIT_REG_AGAIN",cul));
                }
                else
                {
                  UpdateInfoWindowText(res_man.GetString("TXT_ENSURE_ACT_INTERNET",cul)
                    + appClass.currentDevice
                    + res_man.GetString("TXT_DEVICE_SUBMIT_REG_AGAIN",cul));
                }
              }
            }
          }
        }
        catch(Exception ex)
        {
          // The exception text goes no further than this local; the user sees only the
          // contact-assistance message.
          string temp = ex.Message;
          UpdateInfoWindowText(res_man.GetString("TXT_ERROR_ACTIVATING",cul) + appClass.currentDevice
            + res_man.GetString("TXT_CONTACT_DA_ASSISTANCE",cul)
            + "\n");
        }
      }
      
      /// <summary>
      /// Sends one flash-test command to switch feedback on or off. Returns true only when the call
      /// returns 0 and byte 3 of the reply is 1. An exception, including one from the reset, gives
      /// false.
      /// </summary>
      public unsafe bool SetFeedback(bool isEnabled)
      {
        bool success = false;
        int i;

        try
        {
          if (!appClass.isListDevicesOK)
          {
            if (DACommsWrapper._ListDevices() == 1)
            {
              appClass.isListDevicesOK = true;
            }
            else
            {
              // Same retries as Enable: up to 101 listing tries and 5 configure tries, with 250 ms
              // between them.
              for (i = 0; i < 100; i++)
              {
                if (DACommsWrapper._ListDevices() == 1)
                {
                  appClass.isListDevicesOK = true;
                  break;
                }
                else
                {
                  Thread.Sleep(250);
                }
              }
            }
          }

          if (appClass.isListDevicesOK)
          {
            if (!appClass.isDAVINAHostConfigureOK)
            {
              i = 0;
              if (!appClass.isDAVINAHostConfigureOK)
              {
                while (i < 5)
                {
                  if (DACommsWrapper._HostConfigure(0) == 0)
                  {
                    appClass.isDAVINAHostConfigureOK = true;
                    break;
                  }
                  else
                  {
                    i++;
                    Thread.Sleep(250);
                  }
                }
              }
            }
          }

          if (appClass.isDAVINAHostConfigureOK)
          {
            byte[] CommsBuffer = new byte[300];
            byte[] DataBuffer = new byte[300];

            // The six bytes are sent as set here; only byte 1 differs between on (0x14) and off
            // (0x15).
            CommsBuffer[0] = 0x5F;
            if (isEnabled)
            {
                CommsBuffer[1] = 0x14;
            }
            else
            {
                CommsBuffer[1] = 0x15;
            }

            CommsBuffer[2] = 1;
            CommsBuffer[3] = 1;
            CommsBuffer[4] = 1;
            CommsBuffer[5] = 1;

            fixed (byte* pt = CommsBuffer)
            {
                int ret = DACommsWrapper._FlashTest(pt, 6);
                if (ret != 0)
                {
                }
                // Success needs a zero return and a reply byte 3 of 1; byte 3 was sent as 1, so
                // it alone cannot show success.
                if (ret == 0 && *(pt + 3) == 1)
                {
                  success = true;
                }
                else
                {
                }
            }
          
            // The flags are cleared only when host configuration succeeded. If it failed,
            // isListDevicesOK can stay true and no reset is sent, so the next USB method skips
            // listing.
            appClass.isListDevicesOK = false;
            appClass.isDAVINAHostConfigureOK = false;

            // The reset has its own try so a throw from it still reaches the return, but success
            // is then forced to false even if the command worked.
            try
            {
              DACommsWrapper._ResetDevice();
            }
            catch(Exception ex)
            {
              string message = ex.Message;
              success = false;
            }
              
          }
        }
        catch (Exception e)
        {
          string message = e.Message;
          success = false;
        }

        return success;
      }

      /// <summary>
      /// Returns the window from the registration form to the product view. It hides every
      /// registration control, including all four warnings and the franchise controls, empties the
      /// text fields and clears the country choice. It then relabels and shows the product,
      /// software and advert controls. The cbxTownText and cbxDealerText text is kept, and
      /// IsEnabled is untouched, so fields disabled after a successful submit stay disabled.
      /// </summary>
      private void ClearRegistrationForm()
      {
        lblEmailWarn1.Visibility = Visibility.Hidden;
        lblEmailWarn2.Visibility = Visibility.Hidden;
        lblEmailWarn3.Visibility = Visibility.Hidden;
        lblEmailWarn4.Visibility = Visibility.Hidden;
        btnSubmitRegistration.Visibility = Visibility.Hidden;
        lblRegistrationTitle.Visibility = Visibility.Hidden;
        lblName.Visibility = Visibility.Hidden;
        lblEmail.Visibility = Visibility.Hidden;
        lblCompanyName.Visibility = Visibility.Hidden;
        lblReEnterEmail.Visibility = Visibility.Hidden;
        lblTelephone.Visibility = Visibility.Hidden;
        txtNameText.Visibility = Visibility.Hidden;
        txtEmailText.Visibility = Visibility.Hidden;
        txtCompanyNameText.Visibility = Visibility.Hidden;
        txtReEnterEmailText.Visibility = Visibility.Hidden;
        txtTelephoneText.Visibility = Visibility.Hidden;
        txtLine1Text.Visibility = Visibility.Hidden;
        txtLine2Text.Visibility = Visibility.Hidden;
        txtTownText.Visibility = Visibility.Hidden;
        txtCountyText.Visibility = Visibility.Hidden;
        txtPostcodeText.Visibility = Visibility.Hidden;
        cbxCountryText.Visibility = Visibility.Hidden;
        lblLine1.Visibility = Visibility.Hidden;
        lblLine2.Visibility = Visibility.Hidden;
        lblTown.Visibility = Visibility.Hidden;
        lblCounty.Visibility = Visibility.Hidden;
        lblPostcode.Visibility = Visibility.Hidden;
        lblCountry.Visibility = Visibility.Hidden;
        lblRequiredFields.Visibility = Visibility.Hidden;
        lblRegisterText.Visibility = Visibility.Hidden;
        lblPAGCode.Visibility = Visibility.Hidden;
        rbFranchise.Visibility = Visibility.Hidden;
        rbIndependant.Visibility = Visibility.Hidden;
        cbxDealerText.Visibility = Visibility.Hidden;
        cbxTownText.Visibility = Visibility.Hidden;

        txtNameText.Text = string.Empty;
        txtEmailText.Text = string.Empty;
        txtCompanyNameText.Text = string.Empty;
        txtReEnterEmailText.Text = string.Empty;
        txtTelephoneText.Text = string.Empty;
        txtLine1Text.Text = string.Empty;
        txtLine2Text.Text = string.Empty;
        txtTownText.Text = string.Empty;
        txtCountyText.Text = string.Empty;
        txtPostcodeText.Text = string.Empty;
        cbxCountryText.SelectedIndex = -1;

        // Labels are rebuilt from res_man in culture cul, each followed by a colon.
        lblPartName.Content = res_man.GetString("TXT_PRODUCT_NAME", cul)+":";
        lblPartNumber.Content = res_man.GetString("TXT_PART_NUMBER", cul)+":";
        lblSerialNumber.Content = res_man.GetString("TXT_SERIAL_NUMBER", cul)+":";
        lblFirmware.Content =  res_man.GetString("TXT_SOFTWARE", cul)+":";
        lblFirmwareVers.Content =  res_man.GetString("TXT_SOFTWARE_VERSION", cul)+":";

        lblPartName.Visibility = Visibility.Visible;
        lblPartNameText.Visibility = Visibility.Visible;
        lblPartNumberText.Visibility = Visibility.Visible;
        lblPartNumber.Visibility = Visibility.Visible;
        lblSerialNumber.Visibility = Visibility.Visible;
        lblSerialNumberText.Visibility = Visibility.Visible;
        lblSoftware.Visibility = Visibility.Visible;
        cbxApplications.Visibility = Visibility.Visible;
        lblSoftwareVersion.Visibility = Visibility.Visible;
        cbxVersion.Visibility = Visibility.Visible;
        lblFirmwareVersText.Visibility = Visibility.Visible;
        lblFirmwareVers.Visibility = Visibility.Visible;
        lblFirmwareText.Visibility = Visibility.Visible;
        lblFirmware.Visibility = Visibility.Visible;
        ReflashBtn.Visibility = Visibility.Visible;
        progressBar1.Visibility = Visibility.Visible;
        advertImage1.Visibility = Visibility.Visible;
        advertTitle1.Visibility = Visibility.Visible;
        advertText1.Visibility = Visibility.Visible;
        txtBlockHome.Visibility = Visibility.Visible;
      }
   }
}
