/*
 * Fills the five saved-DTC slot rows of the window from device header bytes, erases slots on the
 * device, decodes a slot's stored block into fault-code records, turns them into a PDF, and keeps
 * a VIN-to-registration list in Vehicle.xml beside the executable. The slot rows share
 * appClass.dtcInfo, indexed 1 to 5: PopulateDTCInf writes the VIN, date and time there,
 * DecodeDTCBlock reads its data and fills dtcData, PrintDTCs reads the VIN, date and time back,
 * and the download handlers clear dtcData afterwards. A download runs in a fixed order: upper-case
 * the text boxes, DTC_save_blocks_used, decode, print, save the registration, clear. Device work
 * follows connect, send through DACommsWrapper._FlashTest, reset, then clearing of the connection
 * flags so the next operation connects again. The device numbers slots from 0, while the buttons,
 * text boxes and dtcInfo number them from 1.
 */
#define TRACE

using System;
using System.IO;
using System.Text;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;
using System.Xml;
using Microsoft.Win32;
using System.Data;

namespace GarraNia
{
    public partial class Window1 : Window
    {
        #region Diagnostic Application

        /// <summary>
        /// Reads a slot header whose bytes 0 to 2 are date fields, 3 to 5 time fields and 6 to 22
        /// the 17-byte VIN, and shows it in the row for device slot slotNum (0 to 4, so slot 0
        /// fills the Slot1 controls and dtcInfo[1]). The row's download and erase buttons are
        /// enabled, and its registration box becomes editable and is prefilled from Vehicle.xml
        /// when empty. Any exception is swallowed, so a failing step leaves the row partly or
        /// wholly unchanged.
        /// </summary>
        private void PopulateDTCInf(byte[] data, int slotNum)
        {
            try 
            {
                // Copying happens before any control is touched, so data shorter than 23 bytes
                // throws here and the empty catch leaves the whole row as it was.
                byte[] tempDate = new byte[3];
                for (int i = 0; i < 3; i++) { tempDate[i] = data[i]; }
                byte[] tempTime = new byte[3];
                for (int i = 0; i < 3; i++) { tempTime[i] = data[i + 3]; }
                byte[] tempVIN = new byte[17];
                for (int i = 0; i < 17; i++) { tempVIN[i] = data[i + 6]; }

                // The case number is the zero-based device slot; each case writes the one-based
                // controls and the dtcInfo entry one higher.
                switch (slotNum)
                {
                    case 0:
                        {
                            // These buttons stay disabled until a header is shown here;
                            // eraseDTC_trace disables them again when the slot is erased.
                            btnDownloadDTCSlot1.IsEnabled = true;
                            btnEraseDTCSlot1.IsEnabled = true;

                            txtSlot1VIN.Text = (BytesToAscii(tempVIN));
                            // Any '?' from the byte-to-text conversion is shown as 'x', and the
                            // same replaced text is what dtcInfo stores as the VIN further down.
                            txtSlot1VIN.Text = txtSlot1VIN.Text.Replace("?", "x");
                            // A 255 in any date byte marks the slot as having no timestamp. In
                            // that case, or when the bytes do not parse as a date and time, the
                            // date text and dtcInfo date and time are left unchanged and the rest
                            // of the slot is still filled in. The date is rebuilt as a string and
                            // parsed with the current culture, so the byte order is read according
                            // to the locale's date order.
                            if ((tempDate[0] != 255) && (tempDate[1] != 255) && (tempDate[2] != 255)
                                && DateTime.TryParse(tempDate[0] + "/" + tempDate[1] + "/" + tempDate[2], out DateTime slotDate)
                                && DateTime.TryParse(tempTime[0] + ":" + tempTime[1] + ":" + tempTime[2], out DateTime slotTime))
                            {
                                // Example: date bytes 3, 4, 21 and time bytes 14, 30, 0 give the
                                // strings "3/4/21" and "14:30:0"; under a month-first culture that
                                // is 4 March of year 21 as the culture's two-digit-year rule reads
                                // it, at 14:30. Parsing the time alone yields today's date with
                                // that time of day, and only its time part is used.
                                txtSlot1Date.Text = slotDate.ToShortDateString() + " " + slotTime.ToShortTimeString();
                                // Date and time are stored as separate short strings; PrintDTCs
                                // joins them with a space and converts them back with
                                // Convert.ToDateTime, so both steps rely on the same culture.
                                appClass.dtcInfo[1].date = slotDate.ToShortDateString();
                                appClass.dtcInfo[1].time = slotTime.ToShortTimeString();
                            }
                            // The registration box is unlocked even when the date is unusable, so
                            // a registration can be entered or corrected before downloading; the
                            // download handler saves it to Vehicle.xml.
                            txtSlot1Registration.IsEnabled = true;
                            txtSlot1Registration.IsReadOnly = false;
                            string regString = LoadVehicleXML(BytesToAscii(tempVIN));
                            // LoadVehicleXML returns an empty string when the file is absent, the
                            // VIN is not found or reading fails, so only a found registration is
                            // filled in, and text already in the box is kept.
                            if (regString != string.Empty && txtSlot1Registration.Text == string.Empty)
                            {
                                txtSlot1Registration.Text = regString;
                            }
                            appClass.dtcInfo[1].vin = txtSlot1VIN.Text.Replace("?", "x");

                            break;
                        }
                    // Cases 1 to 4 repeat case 0 for device slots 1 to 4, writing the Slot2 to
                    // Slot5 controls and dtcInfo[2] to dtcInfo[5]; a change to one case has to be
                    // made in each.
                    case 1:
                        {
                            btnDownloadDTCSlot2.IsEnabled = true;
                            btnEraseDTCSlot2.IsEnabled = true;

                            txtSlot2VIN.Text = (BytesToAscii(tempVIN));
                            txtSlot2VIN.Text = txtSlot2VIN.Text.Replace("?", "x");
                            if ((tempDate[0] != 255) && (tempDate[1] != 255) && (tempDate[2] != 255)
                                && DateTime.TryParse(tempDate[0] + "/" + tempDate[1] + "/" + tempDate[2], out DateTime slotDate)
                                && DateTime.TryParse(tempTime[0] + ":" + tempTime[1] + ":" + tempTime[2], out DateTime slotTime))
                            {
                                txtSlot2Date.Text = slotDate.ToShortDateString() + " " + slotTime.ToShortTimeString();
                                appClass.dtcInfo[2].date = slotDate.ToShortDateString();
                                appClass.dtcInfo[2].time = slotTime.ToShortTimeString();
                            }
                            txtSlot2Registration.IsEnabled = true;
                            txtSlot2Registration.IsReadOnly = false;
                            string regString = LoadVehicleXML(BytesToAscii(tempVIN));
                            if (regString != string.Empty && txtSlot2Registration.Text == string.Empty)
                            {
                                txtSlot2Registration.Text = regString;
                            }
                            appClass.dtcInfo[2].vin = txtSlot2VIN.Text.Replace("?", "x");

                            break;
                        }
                    case 2:
                        {
                            btnDownloadDTCSlot3.IsEnabled = true;
                            btnEraseDTCSlot3.IsEnabled = true;

                            txtSlot3VIN.Text = (BytesToAscii(tempVIN));
                            txtSlot3VIN.Text = txtSlot3VIN.Text.Replace("?", "x");
                            if ((tempDate[0] != 255) && (tempDate[1] != 255) && (tempDate[2] != 255)
                                && DateTime.TryParse(tempDate[0] + "/" + tempDate[1] + "/" + tempDate[2], out DateTime slotDate)
                                && DateTime.TryParse(tempTime[0] + ":" + tempTime[1] + ":" + tempTime[2], out DateTime slotTime))
                            {
                                txtSlot3Date.Text = slotDate.ToShortDateString() + " " + slotTime.ToShortTimeString();
                                appClass.dtcInfo[3].date = slotDate.ToShortDateString();
                                appClass.dtcInfo[3].time = slotTime.ToShortTimeString();
                            }
                            txtSlot3Registration.IsEnabled = true;
                            txtSlot3Registration.IsReadOnly = false;
                            string regString = LoadVehicleXML(BytesToAscii(tempVIN));
                            if (regString != string.Empty && txtSlot3Registration.Text == string.Empty)
                            {
                                txtSlot3Registration.Text = regString;
                            }
                            appClass.dtcInfo[3].vin = txtSlot3VIN.Text.Replace("?", "x");

                            break;
                        }
                    case 3:
                        {
                            btnDownloadDTCSlot4.IsEnabled = true;
                            btnEraseDTCSlot4.IsEnabled = true;

                            txtSlot4VIN.Text = (BytesToAscii(tempVIN));
                            txtSlot4VIN.Text = txtSlot4VIN.Text.Replace("?", "x");
                            if ((tempDate[0] != 255) && (tempDate[1] != 255) && (tempDate[2] != 255)
                                && DateTime.TryParse(tempDate[0] + "/" + tempDate[1] + "/" + tempDate[2], out DateTime slotDate)
                                && DateTime.TryParse(tempTime[0] + ":" + tempTime[1] + ":" + tempTime[2], out DateTime slotTime))
                            {
                                txtSlot4Date.Text = slotDate.ToShortDateString() + " " + slotTime.ToShortTimeString();
                                appClass.dtcInfo[4].date = slotDate.ToShortDateString();
                                appClass.dtcInfo[4].time = slotTime.ToShortTimeString();
                            }
                            txtSlot4Registration.IsEnabled = true;
                            txtSlot4Registration.IsReadOnly = false;
                            string regString = LoadVehicleXML(BytesToAscii(tempVIN));
                            if (regString != string.Empty && txtSlot4Registration.Text == string.Empty)
                            {
                                txtSlot4Registration.Text = regString;
                            }
                            appClass.dtcInfo[4].vin = txtSlot4VIN.Text.Replace("?", "x");

                            break;
                        }
                    case 4:
                        {
                            btnDownloadDTCSlot5.IsEnabled = true;
                            btnEraseDTCSlot5.IsEnabled = true;

                            txtSlot5VIN.Text = (BytesToAscii(tempVIN));
                            txtSlot5VIN.Text = txtSlot5VIN.Text.Replace("?", "x");
                            if ((tempDate[0] != 255) && (tempDate[1] != 255) && (tempDate[2] != 255)
                                && DateTime.TryParse(tempDate[0] + "/" + tempDate[1] + "/" + tempDate[2], out DateTime slotDate)
                                && DateTime.TryParse(tempTime[0] + ":" + tempTime[1] + ":" + tempTime[2], out DateTime slotTime))
                            {
                                txtSlot5Date.Text = slotDate.ToShortDateString() + " " + slotTime.ToShortTimeString();
                                appClass.dtcInfo[5].date = slotDate.ToShortDateString();
                                appClass.dtcInfo[5].time = slotTime.ToShortTimeString();
                            }
                            txtSlot5Registration.IsEnabled = true;
                            txtSlot5Registration.IsReadOnly = false;
                            string regString = LoadVehicleXML(BytesToAscii(tempVIN));
                            if (regString != string.Empty && txtSlot5Registration.Text == string.Empty)
                            {
                                txtSlot5Registration.Text = regString;
                            }
                            appClass.dtcInfo[5].vin = txtSlot5VIN.Text.Replace("?", "x");

                            break;
                        }
                    // Any other slot number changes nothing on screen or in dtcInfo.
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores or updates the VIN-to-registration pair in Vehicle.xml beside the executable. The
        /// root is VIN_Registration, and each Vehicle element holds a VIN followed by a
        /// Registration. An error is shown in a dialog.
        /// </summary>
        public void SaveVehicleXML(string vin, string registration)
        {
            try
            {
                XmlWriterSettings ws = new XmlWriterSettings();
                ws.Indent = true;
                ws.OmitXmlDeclaration = true;
                
                //Save DTC vehicle details but check if VIN already exists, then just update registration
                Assembly asm = Assembly.GetExecutingAssembly();
                // The file lives in the folder of the executing assembly: the location is cut at
                // its last backslash, so a location ending in \Hub\App.exe gives a folder ending
                // in \Hub.
                string path = asm.Location;
                path = path.Remove(path.LastIndexOf("\\"));
                
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch any external resource the file may
                // refer to.
                doc.XmlResolver = null;
                
                // A missing file is first created holding only an empty VIN_Registration root, so
                // the Load below always has a document with a root element to append to.
                if (!File.Exists(path + "\\Vehicle.xml"))
                {
                    XmlElement vehicle;
                    vehicle = doc.CreateElement("VIN_Registration");
                    doc.AppendChild(vehicle);
                    doc.Save(path + "\\Vehicle.xml");
                }

                doc.Load(path + "\\Vehicle.xml");
                // LoadVehicleXML returns an empty string when the VIN is not found. So a known VIN
                // with a different registration is updated in place, a new VIN with a registration
                // gets a new Vehicle entry, and a pair already saved is left as it is.
                string tempReg = LoadVehicleXML(vin);
                
                // An empty registration for an unknown VIN adds nothing, since both strings are
                // then empty, while an empty registration for a known VIN replaces the stored one
                // with an empty element.
                if (tempReg != registration && tempReg != string.Empty)
                {
                    XmlNode item = doc.DocumentElement;
                    XmlElement newReg;
                    newReg = doc.CreateElement("Registration");
                    newReg.InnerText = registration;

                    // Each child of the root is taken as a Vehicle whose first child is its VIN
                    // and whose last child is its Registration; only the first entry with a
                    // matching VIN is changed.
                    foreach (XmlNode node in item)
                    {
                        if (node.FirstChild.InnerText == vin)
                        {
                            node.ReplaceChild(newReg, node.LastChild);
                            break;
                        }
                    }
                }
                else if (tempReg != registration)
                {
                    XmlElement vehicleElement;
                    vehicleElement = doc.CreateElement("Vehicle");
                    XmlElement vinElement;
                    vinElement = doc.CreateElement("VIN");
                    XmlText vinText = doc.CreateTextNode(vin);
                    vinElement.AppendChild(vinText);
                    vehicleElement.AppendChild(vinElement);
                    // Appending the same element again below only moves it to the end, so a single
                    // Vehicle entry results.
                    doc.DocumentElement.AppendChild(vehicleElement);

                    XmlElement regElement;
                    regElement = doc.CreateElement("Registration");
                    XmlText regText = doc.CreateTextNode(registration);
                    regElement.AppendChild(regText);
                    vehicleElement.AppendChild(regElement);
                    doc.DocumentElement.AppendChild(vehicleElement);
                }
                // The document is written back even when neither branch changed it.
                doc.Save(path + "\\Vehicle.xml");                   
            }
            catch (Exception ex)
            {
                // Any failure, such as a folder that cannot be written, is reported to the user
                // instead of being passed on to the caller.
                System.Windows.MessageBox.Show(ex.Message, "BRATAVIK SST App Hub", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Returns the Registration text of the first Vehicle entry in Vehicle.xml whose VIN text
        /// equals vin exactly, case included, or an empty string when the file is absent, no entry
        /// matches, or reading throws. The file is read forward once, so entries after the first
        /// match are never looked at.
        /// </summary>
        public string LoadVehicleXML(string vin)
        {
            string returnString = string.Empty;
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string path = asm.Location;
                path = path.Remove(path.LastIndexOf("\\"));

                if (File.Exists(path + "\\Vehicle.xml"))
                {
                    XmlTextReader reader = new XmlTextReader(path + "\\Vehicle.xml");
                    reader.XmlResolver = null;
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.ValidationType = ValidationType.Schema;
                    XmlReader validator = XmlReader.Create(reader, settings);

                    // Per Vehicle, ReadToDescendant moves onto its VIN, and ReadElementString
                    // returns that text and moves past the VIN end tag, so ReadToNextSibling can
                    // then reach the Registration that follows it. When no further Vehicle is
                    // found the reader reaches end of file and the loop ends.
                    validator.ReadToFollowing("Vehicle");
                    while (!validator.EOF)
                    {
                        validator.ReadToDescendant("VIN");
                        // A Vehicle without a VIN makes ReadElementString throw, and the catch
                        // below then leaves the result empty.
                        if (validator.ReadElementString() == vin)
                        {
                            validator.ReadToNextSibling("Registration");
                            returnString = validator.ReadElementString();
                            break;
                        }
                        validator.ReadToFollowing("Vehicle");
                    }

                    reader.Close();
                    validator.Close();
                }
            }
            catch (Exception)
            {
            }

            return returnString;
        }

        /// <summary>
        /// Sends the erase command for each of the five device slots, 0 to 4, with no confirmation
        /// and no change to the slot rows; a failed send only adds a line to the info window, and
        /// the loop carries on with the next slot. The device is then reset and the connection
        /// flags cleared whether or not the commands went out, and any exception is swallowed.
        /// </summary>
        private void auto_EraseDTC_trace()
        {
            byte[] txMessage = new byte[300];
            byte[] rxMessage = new byte[300];

            try
            {
                // Whether anything is sent depends on appClass.isDAVINAHostConfigureOK as it
                // stands after ConnectDTCDevice returns.
                ConnectDTCDevice();

                #region Sending
                if (appClass.isDAVINAHostConfigureOK)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        // The command is two bytes: the erase code 0x64 and the zero-based slot;
                        // only these two of the 300 bytes are passed, as the length argument
                        // shows.
                        txMessage[0] = (byte)0x64;
                        txMessage[1] = (byte)i;

                        unsafe
                        {
                            // fixed pins the array so the native call gets a pointer that the
                            // garbage collector cannot move during the call; a non-zero status is
                            // treated as a USB failure.
                            fixed (byte* txPtr = txMessage)
                            {
                                int status = DACommsWrapper._FlashTest(txPtr, 2);

                                if (status != 0) { UpdateInfoWindowText("USB error" + "\r\n"); }
                            }
                        }
                    }
                }
                else
                {
                    UpdateInfoWindowText(res_man.GetString("TXT_CONN_FAILED",cul) + "\r\n");
                }
                #endregion

                #region Reset
                // Resetting and clearing both flags force the next device operation to connect
                // again; the two-second sleep blocks the calling thread after the reset.
                DACommsWrapper._ResetDevice();
                appClass.isDAVINAHostConfigureOK = false;
                appClass.isListDevicesOK = false;
                Thread.Sleep(2000);
                #endregion
            }
            catch (Exception)
            {
            }
        }

        // The command byte that asks the device for a saved DTC block; the erase command is 0x64.
        private const byte DTCReadCommand = 0x65;

        /// <summary>
        /// Asks the user to confirm, then erases one-based slot slotNum on the device, disables
        /// that slot's buttons, and reports the result in the label and in a dialog. Every path, a
        /// declined erase included, ends by re-running the tab's focus handler.
        /// </summary>
        private void eraseDTC_trace(int slotNum)
        {
            // The WPF result is cast to the Windows Forms enum; this works for Yes because both
            // enums give Yes the value 6.
            System.Windows.Forms.DialogResult result = (System.Windows.Forms.DialogResult)System.Windows.MessageBox.Show(res_man.GetString("TXT_ERASE_SAVED_DTC_", cul) + slotNum.ToString() + "?\n", "BRATAVIK SST App Hub", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

            // Only Yes goes on; No, Cancel or closing the dialog skip straight to the focus
            // handler call at the end.
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                lblDTCInformation.Content = res_man.GetString("TXT_ERASING_SAVED_DTC", cul) + slotNum.ToString() + res_man.GetString("TXT_DASH_PLEASE_WAIT", cul);
                // The buttons are disabled before the send is tried, so they stay off even when it
                // fails; PopulateDTCInf is the code here that enables them again.
                switch (slotNum)
                {
                    case 1:
                        {
                            btnEraseDTCSlot1.IsEnabled = false;
                            btnDownloadDTCSlot1.IsEnabled = false;
                            break;
                        }
                    case 2:
                        {
                            btnEraseDTCSlot2.IsEnabled = false;
                            btnDownloadDTCSlot2.IsEnabled = false;
                            break;
                        }
                    case 3:
                        {
                            btnEraseDTCSlot3.IsEnabled = false;
                            btnDownloadDTCSlot3.IsEnabled = false;
                            break;
                        }
                    case 4:
                        {
                            btnEraseDTCSlot4.IsEnabled = false;
                            btnDownloadDTCSlot4.IsEnabled = false;
                            break;
                        }
                    case 5:
                        {
                            btnEraseDTCSlot5.IsEnabled = false;
                            btnDownloadDTCSlot5.IsEnabled = false;
                            break;
                        }
                    default:
                        break;
                }

                byte[] txMessage = new byte[300];
                byte[] rxMessage = new byte[300];
                bool isErased = false;

                try
                {
                    ConnectDTCDevice();

                    #region Sending
                    if (appClass.isDAVINAHostConfigureOK)
                    {
                        txMessage[0] = (byte)0x64;
                        // The device counts slots from zero, so erasing slot 3 sends the byte 2.
                        txMessage[1] = (byte)(slotNum - 1);
               
                        unsafe
                        {
                            fixed (byte* txPtr = txMessage)
                            {
                                int status = DACommsWrapper._FlashTest(txPtr, 2);

                                // Only a zero status counts as erased; the USB error text goes to
                                // the info window.
                                if (status != 0) { UpdateInfoWindowText("USB error" + "\r\n"); }
                                else { isErased = true; }
                            }
                        }
                    }
                    else
                    {
                        UpdateInfoWindowText(res_man.GetString("TXT_CONN_FAILED", cul) + "\r\n");
                    }
                    #endregion

                    #region Reset
                    // The device is reset and the connection flags cleared whether or not the send
                    // worked.
                    DACommsWrapper._ResetDevice();
                    appClass.isDAVINAHostConfigureOK = false;
                    appClass.isListDevicesOK = false;

                    // Success is reported only when the erase command was sent. Otherwise the
                    // label and a dialog show the error, and the info window tells whether the
                    // connection or the USB send failed.
                    lblDTCInformation.Content = res_man.GetString("TXT_ERASING_SAVED_DTC", cul) + slotNum.ToString() + " - " + res_man.GetString(isErased ? "TXT_OK" : "TXT_ERROR", cul);
                    
                    // The label shows the outcome for two seconds, during which the calling thread
                    // is blocked, before the dialog appears.
                    Thread.Sleep(2000);
                    if (isErased) { System.Windows.MessageBox.Show(res_man.GetString("TXT_SAVED_DTC", cul) + slotNum.ToString() + res_man.GetString("TXT_ERASED_SUCCESS", cul) + "\n", "BRATAVIK SST App Hub", MessageBoxButton.OK, MessageBoxImage.Information); }
                    else { System.Windows.MessageBox.Show(res_man.GetString("TXT_ERASING_SAVED_DTC", cul) + slotNum.ToString() + " - " + res_man.GetString("TXT_ERROR", cul) + "\n", "BRATAVIK SST App Hub", MessageBoxButton.OK, MessageBoxImage.Error); }
                    #endregion
                }
                catch (Exception)
                {
                    // An exception shows the error only in the label, with no dialog, and the
                    // buttons stay disabled.
                    lblDTCInformation.Content = res_man.GetString("TXT_ERASING_SAVED_DTC", cul) + slotNum.ToString() + " - " + res_man.GetString("TXT_ERROR", cul);
                }
            }
            // The focus handler is called with null event arguments.
            tabDTC_GotFocus(this, null);
        }
        #endregion

        /// <summary>
        /// Does nothing when the applications tab gets focus.
        /// </summary>
        private void tabUpdateApplications_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        #region DTC Tab

        /// <summary>
        /// Builds the PDF for one-based slot dtcSlotNumber from dtcInfo's VIN, date and time, the
        /// registration in the slot's box, and dealer address details and software versions from
        /// the web service. Any failure, including one from the web service, shows an error dialog,
        /// and the status label is empty afterwards in every case.
        /// </summary>
        private void PrintDTCs(int dtcSlotNumber)
        {
            try
            {
                lblDTCInformation.Content = res_man.GetString("TXT_CREATE_SAVED_DTC", cul) + dtcSlotNumber.ToString() + res_man.GetString("TXT_PDF_PLEASE_WAIT", cul);
                string DealerCompanyName = string.Empty;
                string DealerLine1 = string.Empty;
                string DealerLine2 = string.Empty;
                string DealerTown = string.Empty;
                string DealerCounty = string.Empty;
                string DealerCountry = string.Empty;
                string DealerPostCode = string.Empty;
                string DTCVersionSW = string.Empty;
                string MenuVersionSW = string.Empty;
                string MenuType = string.Empty;

                #region Get Dealer Details

                // Dealer details are requested only when appClass.ptbid is positive; otherwise
                // every address field is passed to the PDF as an empty string.
                if (appClass.ptbid > 0)
                {
                    DataView dealerView = null;

                    DataTable dealerTable = null;
                    DataSet dealerSet = null;
                    dealerSet = _WebService.GetActiveDeviceStatus(appClass.ptbid);

                    if (dealerSet != null)
                    {
                        // Only the first table of each result set is read; a set without tables
                        // throws and lands in the error path below.
                        dealerTable = dealerSet.Tables[0];
                    }

                    if (dealerTable != null)
                    {
                        dealerView = dealerTable.DefaultView;
                    }

                    if (dealerView != null)
                    {
                        // Each row overwrites the fields, so with several rows the last one wins,
                        // and with none the fields stay empty.
                        foreach (DataRowView drow in dealerView)
                        {
                            DealerCompanyName = (drow["CompanyName"].ToString());
                            DealerLine1 = (drow["Line1"].ToString());
                            DealerLine2 = (drow["Line2"].ToString());
                            DealerTown = (drow["Town"].ToString());
                            DealerCounty = (drow["County"].ToString());
                            DealerCountry = (drow["Country"].ToString());
                            DealerPostCode = (drow["Postcode"].ToString());
                        }
                    }
                }
                
                #endregion

                #region Get App and Version

                DataView versionView = null;

                DataTable versionTable = null;
                DataSet versionSet = null;
                versionSet = _WebService.GetAppAndVersionByProduct(appClass.SerialNumber, appClass.DeviceID);

                if (versionSet != null)
                {
                    versionTable = versionSet.Tables[0];
                }

                if (versionTable != null)
                {
                    versionView = versionTable.DefaultView;
                }

                if (versionView != null)
                {
                    foreach (DataRowView drow in versionView)
                    {
                        // The DTC software version comes from a row whose Application_SW_Name
                        // matches this exact name, and the menu details from any row whose name
                        // contains "menu" in any case; when several rows match, the last one read
                        // wins.
                        if ((drow["Application_SW_Name"].ToString() == "BRATAVIK_512_DTC_ReadClear"))
                        {
                            DTCVersionSW = (drow["VersionNumber"].ToString());
                        }

                        if ((drow["Application_SW_Name"].ToString().ToLower().Contains("menu")))
                        {
                            MenuType = (drow["Name"].ToString().Trim());
                            MenuVersionSW = (drow["VersionNumber"].ToString());
                        }
                    }
                }
                #endregion

                string registration = string.Empty;
                // Slot numbers outside 1 to 5 leave the registration empty.
                switch (dtcSlotNumber)
                {
                    case 1:
                        registration = txtSlot1Registration.Text;
                        break;
                    case 2:
                        registration = txtSlot2Registration.Text;
                        break;
                    case 3:
                        registration = txtSlot3Registration.Text;
                        break;
                    case 4:
                        registration = txtSlot4Registration.Text;
                        break;
                    case 5:
                        registration = txtSlot5Registration.Text;
                        break;
                    default:
                        break;
                }

                // The stored date and time strings are joined with a space and parsed with the
                // current culture. If both are null or empty the joined text is a single space,
                // which does not convert, so the error path runs and no PDF is made.
                pdf.CreateDTCPDF(dtcSlotNumber, appClass.dtcInfo[dtcSlotNumber].vin, true, Convert.ToDateTime(appClass.dtcInfo[dtcSlotNumber].date + " " + appClass.dtcInfo[dtcSlotNumber].time), appClass.currentDevice, appClass.SerialNumber, DealerCompanyName, DealerLine1, DealerLine2, DealerTown, DealerCounty, DealerCountry, DealerPostCode, DTCVersionSW, MenuVersionSW, MenuType, registration);

                lblDTCInformation.Content = res_man.GetString("TXT_SAVED_DTC", cul) + dtcSlotNumber.ToString() + res_man.GetString("TXT_PDF_CREATED_OK", cul);
            }
            catch (Exception)
            {
                lblDTCInformation.Content = res_man.GetString("TXT_CREATE_SAVED_DTC", cul) + dtcSlotNumber.ToString() + res_man.GetString("TXT_PDF_ERROR", cul);
                System.Windows.MessageBox.Show(lblDTCInformation.Content.ToString(), "BRATAVIK SST App Hub", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // This clears the status label straight away, so the success or error message above is
            // never seen for long; a failure is also shown in a dialog.
            lblDTCInformation.Content = string.Empty;
        }

        /// <summary>
        /// Walks the slot's raw block from offset 37 and adds one DTCData per record to dtcData,
        /// keyed 0, 1, 2 in order. Each record holds a byte read into statusinfo and a skipped
        /// byte, two code bytes, a failure-type byte, a flag byte and another skipped byte, then
        /// zero-terminated texts for ECU name, distance, description and status. The label reports
        /// OK or error; on error the records read so far stay in dtcData.
        /// </summary>
        private void DecodeDTCBlock(int slotNum)
        {
            try
            {
                lblDTCInformation.Content = res_man.GetString("TXT_DECODING_SAVED_DTC", cul) + slotNum.ToString() + res_man.GetString("TXT_INFO_PLEASE_WAIT", cul);

                int bufferIndex = 37;
                int dtcIndex = 0;
                // A record is started only while the position is more than 12 bytes before the end
                // of the block; the same limit is checked again before moving on to a following
                // record.
                while (bufferIndex < (appClass.dtcInfo[slotNum].data.Length - 12))
                {
                    int statusinfo = appClass.dtcInfo[slotNum].data[bufferIndex];
                    byte[] pcbu = new byte[2];
                    bufferIndex += 2;
                    pcbu[0] = appClass.dtcInfo[slotNum].data[bufferIndex];
                    bufferIndex++;
                    pcbu[1] = appClass.dtcInfo[slotNum].data[bufferIndex];
                    AppClass.DTCData tempDTCData = new AppClass.DTCData();
                    // BytesToString turns the two code bytes into text, and DTCPCBU then swaps its
                    // first character for a letter-and-digit prefix, so "4123" becomes "C0123";
                    // the failure type is appended as two hex digits, giving for example
                    // "C0123-1A".
                    tempDTCData.dtcNumber = DTCPCBU(BytesToString(pcbu));
                    bufferIndex++;
                    string failureType = appClass.dtcInfo[slotNum].data[bufferIndex].ToString("X2");
                    tempDTCData.dtcNumber += "-" + appClass.dtcInfo[slotNum].data[bufferIndex].ToString("X2");
                    bufferIndex++;
                    // A flag byte of 0xFF switches to a raw hex form: with "C0123-1A",
                    // DTCPCBUReverse gives "4123-1A", the first four characters give "0x4123", and
                    // the failure type 1A is appended to make "0x41231A"; a failure type of 00
                    // leaves just "0x4123".
                    if (appClass.dtcInfo[slotNum].data[bufferIndex].ToString("X2") == "FF")  // spl conversion
                    {
                        tempDTCData.dtcNumber = DTCPCBUReverse(tempDTCData.dtcNumber);
                        tempDTCData.dtcNumber = "0x" + tempDTCData.dtcNumber.Substring(0, 4);
                        if (failureType != "00") { tempDTCData.dtcNumber += failureType; }
                    }
                    // Skips the flag byte and the byte after it, landing on the first character of
                    // the ECU name.
                    bufferIndex += 2;

                    int stringLen = 0;
                    // Each text is read in two passes: one counts the bytes up to the zero
                    // terminator and steps back, and the second copies them into an array of that
                    // size. A block with no terminator before its end throws
                    // IndexOutOfRangeException, which ends the decode through the error path.
                    while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { bufferIndex++; stringLen++; }
                    bufferIndex -= stringLen;
                    byte[] temp = new byte[stringLen];
                    stringLen = 0;
                    while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { temp[stringLen] = appClass.dtcInfo[slotNum].data[bufferIndex]; bufferIndex++; stringLen++; }
                    tempDTCData.ecuName = (BytesToAscii(temp));
                    // Steps over the zero terminator so the next text starts on the following
                    // byte.
                    bufferIndex++;

                    stringLen = 0;
                    while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { bufferIndex++; stringLen++; }
                    bufferIndex -= stringLen;
                    temp = new byte[stringLen];
                    stringLen = 0;
                    while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { temp[stringLen] = appClass.dtcInfo[slotNum].data[bufferIndex]; bufferIndex++; stringLen++; }
                    tempDTCData.distance = (BytesToAscii(temp));
                    bufferIndex++;

                    // A zero distance is shown as dashes, keeping the unit: "0km" becomes "----km"
                    // and "0m" becomes "----m".
                    if (tempDTCData.distance == "0km") { tempDTCData.distance = "----km"; }
                    if (tempDTCData.distance == "0m") { tempDTCData.distance = "----m"; }

                    stringLen = 0;
                    // In Chinese mode the description is stored in two-byte units and ends at a
                    // pair of zero bytes aligned to those units, so a single zero byte inside a
                    // character does not end it.
                    if (appClass.isChinese)
                    {
                        while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0 || appClass.dtcInfo[slotNum].data[bufferIndex + 1] != 0) { bufferIndex += 2; stringLen += 2; }
                        bufferIndex -= stringLen;
                    }
                    else
                    {
                        while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { bufferIndex++; stringLen++; }
                        bufferIndex -= stringLen;
                    }
                    temp = new byte[stringLen];
                    stringLen = 0;
                    if (appClass.isChinese)
                    {
                        while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0 || appClass.dtcInfo[slotNum].data[bufferIndex + 1] != 0)
                        {
                            temp[stringLen] = appClass.dtcInfo[slotNum].data[bufferIndex];
                            temp[stringLen + 1] = appClass.dtcInfo[slotNum].data[bufferIndex + 1];
                            bufferIndex += 2;
                            stringLen += 2;
                        }
                    }
                    else
                    {
                        while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { temp[stringLen] = appClass.dtcInfo[slotNum].data[bufferIndex]; bufferIndex++; stringLen++; }
                    }

                    // The terminator is two bytes for the two-byte description and one byte
                    // otherwise, and the conversion differs to match.
                    if (appClass.isChinese)
                    {
                        bufferIndex += 2;
                        tempDTCData.dtcDescription = BytesToAsciiUnicode(temp);
                    }
                    else
                    {
                        tempDTCData.dtcDescription = BytesToAscii(temp);
                        bufferIndex++;
                    }

                    // The status text is scanned byte by byte in both modes, but in Chinese mode
                    // two bytes are skipped after it rather than one.
                    stringLen = 0;
                    while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { bufferIndex++; stringLen++; }
                    bufferIndex -= stringLen;
                    temp = new byte[stringLen];
                    stringLen = 0;
                    while (appClass.dtcInfo[slotNum].data[bufferIndex] != 0) { temp[stringLen] = appClass.dtcInfo[slotNum].data[bufferIndex]; bufferIndex++; stringLen++; }
                    tempDTCData.dtcStatus = (BytesToAscii(temp));
                    if (appClass.isChinese) { bufferIndex += 2; }
                    else { bufferIndex++; }

                    //Add extracted DTC data to list of DTCs
                    appClass.dtcInfo[slotNum].dtcData.Add(dtcIndex, tempDTCData);

                    //Check that we have reached the end of the list, or the start of the next DTC
                    if (appClass.isChinese)
                    {
                        // In Chinese mode another record follows only when the byte before the
                        // position is zero and the next two are 0x30 and 0x00; the position then
                        // moves two bytes on, past that pair, to the next record's first byte.
                        if (appClass.dtcInfo[slotNum].data[bufferIndex - 1] == 0x00 && appClass.dtcInfo[slotNum].data[bufferIndex] == 0x30 && appClass.dtcInfo[slotNum].data[bufferIndex + 1] == 0x00 && bufferIndex < appClass.dtcInfo[slotNum].data.Length - 12) 
                        { 
                            bufferIndex += 2; 
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // In single-byte mode the marker is zero, zero, 0x30, starting one byte
                        // back; the position moves three bytes on, one past the 0x30. Any other
                        // bytes, or reaching the end limit, finish the decode normally.
                        if (appClass.dtcInfo[slotNum].data[bufferIndex - 1] == 0x00 && appClass.dtcInfo[slotNum].data[bufferIndex] == 0x00 && appClass.dtcInfo[slotNum].data[bufferIndex + 1] == 0x30 && bufferIndex < appClass.dtcInfo[slotNum].data.Length - 12) 
                        {
                            bufferIndex += 3; 
                        }
                        else
                        {
                            break;
                        }
                    }
                    dtcIndex++;
                }
            }
            catch (Exception)
            {
                // The error text replaces the please-wait label, and the return skips the OK
                // message below.
                lblDTCInformation.Content = res_man.GetString("TXT_DECODING_SAVED_DTC", cul) + slotNum.ToString() + res_man.GetString("TXT_INFORMATION_ERROR", cul);
                return;
            }
            lblDTCInformation.Content = res_man.GetString("TXT_DECODING_SAVED_DTC", cul) + slotNum.ToString() + res_man.GetString("TXT_INFORMATION_OK", cul);
        }

        /// <summary>
        /// Replaces the first character of a hex code with a two-character prefix: 0 to 3 give P0
        /// to P3, 4 to 7 give C0 to C3, 8 to B give B0 to B3, and C to F give U0 to U3; for example
        /// "9A12" becomes "B1A12". A first character outside these upper-case hex digits gives no
        /// prefix, so it is just dropped, and an empty input throws.
        /// </summary>
        private string DTCPCBU(string dtcHexValue)
        {
            string dtcType = string.Empty;
            char[] typeChar = dtcHexValue.ToCharArray(0, 1);

            switch (typeChar[0])
            {
                case '0':
                    dtcType = "P0";
                    break;
                case '1':
                    dtcType = "P1";
                    break;
                case '2':
                    dtcType = "P2";
                    break;
                case '3':
                    dtcType = "P3";
                    break;
                case '4':
                    dtcType = "C0";
                    break;
                case '5':
                    dtcType = "C1";
                    break;
                case '6':
                    dtcType = "C2";
                    break;
                case '7':
                    dtcType = "C3";
                    break;
                case '8':
                    dtcType = "B0";
                    break;
                case '9':
                    dtcType = "B1";
                    break;
                case 'A':
                    dtcType = "B2";
                    break;
                case 'B':
                    dtcType = "B3";
                    break;
                case 'C':
                    dtcType = "U0";
                    break;
                case 'D':
                    dtcType = "U1";
                    break;
                case 'E':
                    dtcType = "U2";
                    break;
                case 'F':
                    dtcType = "U3";
                    break;
            }

            return dtcType + dtcHexValue.Remove(0, 1);
        }

        /// <summary>
        /// Reverses DTCPCBU: the first two characters, such as "U0" in "U0100-87", become one hex
        /// digit, giving "C100-87". An unknown prefix is dropped with nothing in its place, and
        /// input shorter than two characters throws.
        /// </summary>
        private string DTCPCBUReverse(string dtcPCBUValue)
        {
            string dtcType = string.Empty;

            switch (dtcPCBUValue.Remove(2, dtcPCBUValue.Length - 2))
            {
                case "P0":
                    dtcType = "0";
                    break;
                case "P1":
                    dtcType = "1";
                    break;
                case "P2":
                    dtcType = "2";
                    break;
                case "P3":
                    dtcType = "3";
                    break;
                case "C0":
                    dtcType = "4";
                    break;
                case "C1":
                    dtcType = "5";
                    break;
                case "C2":
                    dtcType = "6";
                    break;
                case "C3":
                    dtcType = "7";
                    break;
                case "B0":
                    dtcType = "8";
                    break;
                case "B1":
                    dtcType = "9";
                    break;
                case "B2":
                    dtcType = "A";
                    break;
                case "B3":
                    dtcType = "B";
                    break;
                case "U0":
                    dtcType = "C";
                    break;
                case "U1":
                    dtcType = "D";
                    break;
                case "U2":
                    dtcType = "E";
                    break;
                case "U3":
                    dtcType = "F";
                    break;
            }

            return (dtcType + dtcPCBUValue.Remove(0, 2));
        }
        #endregion

        #region DTC_1
        /// <summary>
        /// Upper-casing comes first, so the registration in the PDF and the VIN and registration
        /// saved to Vehicle.xml are upper case. DecodeDTCBlock and PrintDTCs catch their own
        /// errors, so a failed decode still goes on to print, save and clear, and clearing dtcData
        /// leaves an empty collection for the next decode of this slot. An exception thrown out of
        /// any step skips the steps after it, the clear included, and is swallowed.
        /// </summary>
        private void btnDownloadDTCSlot1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSlot1VIN.Text = txtSlot1VIN.Text.ToUpper();
                txtSlot1Registration.Text = txtSlot1Registration.Text.ToUpper();
                DTC_save_blocks_used(1);
                //Extracting all DTC data
                DecodeDTCBlock(1);
                //Print Output (PDF)
                PrintDTCs(1);
                //Save Detail
                SaveVehicleXML(txtSlot1VIN.Text, txtSlot1Registration.Text);
                //Remove DTC Data
                appClass.dtcInfo[1].dtcData.Clear();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// eraseDTC_trace takes one-based slot numbers; this button erases slot 1.
        /// </summary>
        private void btnEraseDTCSlot1_Click(object sender, RoutedEventArgs e)
        {
            eraseDTC_trace(1);
        }
        #endregion
        #region DTC_2
        /// <summary>
        /// Same sequence as the slot 1 handler, for slot 2 and its controls.
        /// </summary>
        private void btnDownloadDTCSlot2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSlot2VIN.Text = txtSlot2VIN.Text.ToUpper();
                txtSlot2Registration.Text = txtSlot2Registration.Text.ToUpper();
                DTC_save_blocks_used(2);
                //Extracting all DTC data
                DecodeDTCBlock(2);
                //Print Output (PDF)
                PrintDTCs(2);
                //Save Detail
                SaveVehicleXML(txtSlot2VIN.Text, txtSlot2Registration.Text);
                //Remove DTC Data
                appClass.dtcInfo[2].dtcData.Clear();
            }
            catch (Exception)
            {
            }
        }


        private void btnEraseDTCSlot2_Click(object sender, RoutedEventArgs e)
        {
            eraseDTC_trace(2);
        }
        #endregion
        #region DTC_3
        /// <summary>
        /// Same sequence as the slot 1 handler, for slot 3 and its controls.
        /// </summary>
        private void btnDownloadDTCSlot3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSlot3VIN.Text = txtSlot3VIN.Text.ToUpper();
                txtSlot3Registration.Text = txtSlot3Registration.Text.ToUpper();
                DTC_save_blocks_used(3);
                //Extracting all DTC data
                DecodeDTCBlock(3);
                //Print Output (PDF)
                PrintDTCs(3);
                //Save Detail
                SaveVehicleXML(txtSlot3VIN.Text, txtSlot3Registration.Text);
                //Remove DTC Data
                appClass.dtcInfo[3].dtcData.Clear();
            }
            catch (Exception)
            {
            }
        }

        private void btnEraseDTCSlot3_Click(object sender, RoutedEventArgs e)
        {
            eraseDTC_trace(3);
        }
        #endregion
    }
}
