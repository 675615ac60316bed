using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Resources;
using System.Security.Permissions;
using System.Security.Principal;
using System.Security.AccessControl;


namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window  , IProgressContext
    {
        private void btnDownloadDTCSlot4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSlot4VIN.Text = txtSlot4VIN.Text.ToUpper();
                txtSlot4Registration.Text = txtSlot4Registration.Text.ToUpper();
                // The steps are ordered: the blocks are saved, decoded, printed, and then saved
                // per vehicle under the upper-cased VIN and registration. Clearing the slot's
                // buffer last keeps each download from adding to earlier data. Each step shows its
                // own error; only DTC_save_blocks_used throws, before anything is decoded.
                DTC_save_blocks_used(4);
                DecodeDTCBlock(4);
                PrintDTCs(4);
                SaveVehicleXML(txtSlot4VIN.Text, txtSlot4Registration.Text);
                appClass.dtcInfo[4].dtcData.Clear();
            }
            catch (Exception Ex)
            {
                
            }
        }

        private void btnEraseDTCSlot4_Click(object sender, RoutedEventArgs e)
        {
            eraseDTC_trace(4);
        }

        private void btnDownloadDTCSlot5_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtSlot5VIN.Text = txtSlot5VIN.Text.ToUpper();
                txtSlot5Registration.Text = txtSlot5Registration.Text.ToUpper();
                DTC_save_blocks_used(5);
                DecodeDTCBlock(5);
                PrintDTCs(5);
                SaveVehicleXML(txtSlot5VIN.Text, txtSlot5Registration.Text);
                appClass.dtcInfo[5].dtcData.Clear();
            }
            catch (Exception Ex)
            {
               
            }
        }

        private void btnEraseDTCSlot5_Click(object sender, RoutedEventArgs e)
        {
            eraseDTC_trace(5);
        }

        private void tabDTC_GotFocus(object

        sender, RoutedEventArgs e)
        {
                // GotFocus bubbles up from every text box and button inside the tab, so only focus
                // on the tab itself refreshes it. eraseDTC_trace calls this with no event.
                if (e != null && e.OriginalSource != sender) { return; }
                // Device reading only happens when printouts are enabled; the status label is
                // cleared again once the synchronous read returns.
                if (appClass.isDTCPrintout)
                {
                    ClearDTCInfo();
                    lblDTCInformation.Content = res_man.GetString("TXT_READING_DTC_INFO", cul);
                    Read_DTC_save_blocks_used(this, null);
                    lblDTCInformation.Content = string.Empty;
                }
        }

        private void ClearDTCInfo()
        {
            lblDTCInformation.Content = string.Empty;

            btnEraseDTCSlot1.IsEnabled = false;
            btnDownloadDTCSlot1.IsEnabled = false;
            txtSlot1Date.Text = string.Empty;
            // A registration typed into a box that is still editable is kept, while one filled in
            // read-only from the device is wiped. Every box is then locked and disabled until the
            // next read enables it again.
            if (txtSlot1Registration.IsReadOnly)
            {
                txtSlot1Registration.Text = string.Empty;
            }
            txtSlot1Registration.IsReadOnly = true;
            txtSlot1Registration.IsEnabled = false;
            txtSlot1VIN.Text = string.Empty;


            btnEraseDTCSlot2.IsEnabled = false;
            btnDownloadDTCSlot2.IsEnabled = false;
            txtSlot2Date.Text = string.Empty;
            if (txtSlot2Registration.IsReadOnly)
            {
                txtSlot2Registration.Text = string.Empty;
            }
            txtSlot2Registration.IsReadOnly = true;
            txtSlot2Registration.IsEnabled = false;
            txtSlot2VIN.Text = string.Empty;


            btnEraseDTCSlot3.IsEnabled = false;
            btnDownloadDTCSlot3.IsEnabled = false;
            txtSlot3Date.Text = string.Empty;
            if (txtSlot3Registration.IsReadOnly)
            {
                txtSlot3Registration.Text = string.Empty;
            }
            txtSlot3Registration.IsReadOnly = true;
            txtSlot3Registration.IsEnabled = false;
            txtSlot3VIN.Text = string.Empty;


            btnEraseDTCSlot4.IsEnabled = false;
            btnDownloadDTCSlot4.IsEnabled = false;
            txtSlot4Date.Text = string.Empty;
            if (txtSlot4Registration.IsReadOnly)
            {
                txtSlot4Registration.Text = string.Empty;
            }
            txtSlot4Registration.IsReadOnly = true;
            txtSlot4Registration.IsEnabled = false;
            txtSlot4VIN.Text = string.Empty;


            btnEraseDTCSlot5.IsEnabled = false;
            btnDownloadDTCSlot5.IsEnabled = false;
            txtSlot5Date.Text = string.Empty;
            if (txtSlot5Registration.IsReadOnly)
            {
                txtSlot5Registration.Text = string.Empty;
            }
            txtSlot5Registration.IsReadOnly = true;
            txtSlot5Registration.IsEnabled = false;
            txtSlot5VIN.Text = string.Empty;
        }

        private void tabDTC_LostFocus(object sender, RoutedEventArgs e)
        {
            TabItem tabItem = (TabItem)sender;
            // LostFocus also fires when focus moves to a child control inside the tab, so the
            // slots are only cleared once the tab is actually deselected.
            if (!tabItem.IsSelected)
            {
                ClearDTCInfo();
            }
        }

        /// <summary>
        /// Lists and host-configures the device for the DTC erase and read, keeping a link that is
        /// already open: listing is tried once, then up to 100 more times 250 ms apart, and host
        /// configuration (0 is success) up to 5 times 250 ms apart. Returns whether the link is
        /// configured.
        /// </summary>
        private bool ConnectDTCDevice()
        {
            if (!appClass.isListDevicesOK)
            {
                if (DACommsWrapper._ListDevices() == 1u)
                {
                    appClass.isListDevicesOK = true;
                }
                else
                {
                    for (int i = 0; i < 100; i++)
                    {
                        if (DACommsWrapper._ListDevices() == 1u)
                        {
                            appClass.isListDevicesOK = true;
                            break;
                        }

                        Thread.Sleep(250);
                    }
                }
            }

            if (appClass.isListDevicesOK && !appClass.isDAVINAHostConfigureOK)
            {
                for (int i = 0; i < 5; i++)
                {
                    if (DACommsWrapper._HostConfigure(0) == 0) { appClass.isDAVINAHostConfigureOK = true; break; }
                    Thread.Sleep(250);
                }
            }

            return appClass.isDAVINAHostConfigureOK;
        }

        /// <summary>
        /// Reads the saved DTC block of one slot (1 to 5, sent as slotNum - 1 as the erase sends
        /// it) into appClass.dtcInfo[slotNum].data for DecodeDTCBlock. The request is
        /// DTCReadCommand, the slot and a block number counted from 0. Each reply is laid out as
        /// GetSession's blocks: pTx[1] - 2 data bytes from pTx[4], and a 1 in pTx[3] on the last
        /// block. The device is then reset and both link flags cleared. When the last block is not
        /// reached or fewer than the 23 header bytes came back, data is left as it was, the label
        /// shows the error and an exception is thrown, so the download handler skips decoding,
        /// printing and saving instead of reporting old or empty data.
        /// </summary>
        private unsafe void DTC_save_blocks_used(int slotNum)
        {
            byte[] txMessage = new byte[300];
            System.Collections.Generic.List<byte> dtcBlock = new System.Collections.Generic.List<byte>();
            bool isLastBlock = false;

            try
            {
                if (ConnectDTCDevice())
                {
                    // The block number is one byte, so at most 256 blocks are asked for. A reply
                    // that is not the last but brings no data also ends the loop, so a device
                    // that has nothing more to send cannot keep it asking.
                    for (int block = 0; block < 256 && !isLastBlock; block++)
                    {
                        // The reply overwrites the request, so the request is rebuilt each pass.
                        txMessage[0] = DTCReadCommand;
                        txMessage[1] = (byte)(slotNum - 1);
                        txMessage[2] = (byte)block;

                        fixed (byte* txPtr = txMessage)
                        {
                            if (DACommsWrapper._FlashTest(txPtr, 3) != 0)
                            {
                                UpdateInfoWindowText("USB error" + "\r\n");
                                break;
                            }
                            for (int k = 0; k < txPtr[1] - 2; k++) { dtcBlock.Add(txPtr[k + 4]); }
                            isLastBlock = (txPtr[3] == 1);
                            if (!isLastBlock && txPtr[1] <= 2) { break; }
                        }
                    }
                }
                else
                {
                    UpdateInfoWindowText(res_man.GetString("TXT_CONN_FAILED", cul) + "\r\n");
                }
            }
            catch (Exception)
            {
                isLastBlock = false;
            }

            appClass.isDAVINAHostConfigureOK = false;
            appClass.isListDevicesOK = false;
            try
            {
                DACommsWrapper._ResetDevice();
            }
            catch (Exception)
            {
            }

            if (!isLastBlock || dtcBlock.Count < 23)
            {
                lblDTCInformation.Content = res_man.GetString("TXT_SAVED_DTC", cul) + slotNum.ToString() + " - " + res_man.GetString("TXT_ERROR", cul);
                throw new InvalidOperationException("Saved DTC " + slotNum.ToString() + " could not be read from the device.");
            }
            appClass.dtcInfo[slotNum].data = dtcBlock.ToArray();
        }

        /// <summary>
        /// Fills the DTC tab from the device. For each slot 0 to 4 it asks for block 0 with
        /// DTCReadCommand and passes the slot's 23-byte header (date 3, time 3, VIN 17) to
        /// PopulateDTCInf, which takes the 0-based slot. A slot holds a saved block when that
        /// first reply carries at least the 23 header bytes (pTx[1] - 2 of them); an empty slot's
        /// reply carries fewer, and its row stays as ClearDTCInfo left it. A USB error ends the
        /// reading. The device is then reset and both link flags cleared, as eraseDTC_trace does.
        /// </summary>
        private unsafe void Read_DTC_save_blocks_used(object sender, RoutedEventArgs e)
        {
            byte[] txMessage = new byte[300];

            try
            {
                if (ConnectDTCDevice())
                {
                    for (int slot = 0; slot < 5; slot++)
                    {
                        byte[] header = null;
                        txMessage[0] = DTCReadCommand;
                        txMessage[1] = (byte)slot;
                        txMessage[2] = 0;

                        fixed (byte* txPtr = txMessage)
                        {
                            if (DACommsWrapper._FlashTest(txPtr, 3) != 0)
                            {
                                UpdateInfoWindowText("USB error" + "\r\n");
                                break;
                            }
                            if (txPtr[1] - 2 >= 23)
                            {
                                header = new byte[23];
                                for (int k = 0; k < 23; k++) { header[k] = txPtr[k + 4]; }
                            }
                        }

                        if (header != null)
                        {
                            PopulateDTCInf(header, slot);
                        }
                    }
                }
                else
                {
                    UpdateInfoWindowText(res_man.GetString("TXT_CONN_FAILED", cul) + "\r\n");
                }
            }
            catch (Exception)
            {
            }

            appClass.isDAVINAHostConfigureOK = false;
            appClass.isListDevicesOK = false;
            try
            {
                DACommsWrapper._ResetDevice();
            }
            catch (Exception)
            {
            }
        }

        #region Languages
        private void btnLanguages_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbxLanguages.SelectedValue != null)
                {
                    System.Windows.Forms.DialogResult result;
                    result = (System.Windows.Forms.DialogResult)MessageBox.Show(res_man.GetString("TXT_LANUGAGE_PREFERENCE", cul) + cbxLanguages.SelectedValue.ToString() + "?", "BRATAVIK SST App Hub", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        string setLanguage = string.Empty;

                        if (cbxLanguages != null)
                        {
                            // The selected item is the localized display text, so it is matched
                            // against the same resource strings, in the current culture, that
                            // filled the list. A selection matching none of them leaves
                            // setLanguage empty, and that empty value is still written.
                            if (res_man.GetString("TXT_ENGLISH", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "english"; }
                            else if (res_man.GetString("TXT_FRENCH", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "french"; }
                            else if (res_man.GetString("TXT_GERMAN", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "german"; }
                            else if (res_man.GetString("TXT_ITALIAN", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "italian"; }
                            else if (res_man.GetString("TXT_SPANISH", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "spanish"; }
                            else if (res_man.GetString("TXT_DUTCH", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "dutch"; }
                            else if (res_man.GetString("TXT_PORTUGUESE", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "portuguese"; }
                            else if (res_man.GetString("TXT_CHINESE", cul) == cbxLanguages.SelectedValue.ToString()) { setLanguage = "chinese"; }

                            string userCulRegIntel = @"HKEY_LOCAL_MACHINE\SOFTWARE\CalmeBex\BRATAVIK SST App Hub\Lang";
                            string userCulRegWow64 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\CalmeBex\BRATAVIK SST App Hub\Lang";

                            // Probing the "cul" value under the native key picks the branch: if it
                            // exists, the language is written beside it, otherwise under the
                            // Wow6432Node key used by 32-bit registrations on 64-bit Windows.
                            string strCUL = (Microsoft.Win32.Registry.GetValue(userCulRegIntel, "cul", "not_found") ?? "not_found").ToString();
                            bool isLanguageSaved = false;

                            if (strCUL != "not_found")
                            {
                                Microsoft.Win32.Registry.SetValue(userCulRegIntel, "512Lang", setLanguage, Microsoft.Win32.RegistryValueKind.String);
                                // Reading the value back after writing confirms it was stored;
                                // only a matching read sets isLanguageSaved, so the reflash prompt
                                // never appears after a write that did not stick.
                                if (Microsoft.Win32.Registry.GetValue(userCulRegIntel, "512Lang", "not_found").ToString() == setLanguage) { isLanguageSaved = true; }
                            }
                            else
                            {
                                Microsoft.Win32.Registry.SetValue(userCulRegWow64, "512Lang", setLanguage, Microsoft.Win32.RegistryValueKind.String);
                                if (Microsoft.Win32.Registry.GetValue(userCulRegWow64, "512Lang", "not_found").ToString() == setLanguage) { isLanguageSaved = true; }
                            }

                            if (isLanguageSaved)
                            {
                                System.Windows.Forms.DialogResult reflashResult;
                                reflashResult = (System.Windows.Forms.DialogResult)MessageBox.Show(cbxLanguages.SelectedValue.ToString() + " " + res_man.GetString("TXT_SPACE_SAVED", cul) + "\n\n" + res_man.GetString("TXT_UPDATE_LANGUAGE_NOW", cul), "BRATAVIK SST App Hub", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                                if (reflashResult == System.Windows.Forms.DialogResult.Yes)
                                {
                                    // Both flags are cleared before the reflash so that it runs as
                                    // a normal language update rather than the advanced or trial
                                    // auto-update path.
                                    appClass.isAdvanced512Form = false;
                                    appClass.isAutoUpdateTrial = false;
                                    tabUpdateApplications.IsSelected = true;
                                    // The update tab is selected first so that the reflash runs
                                    // with that tab showing.
                                    ReflashBtn_Click(this, null);
                                }
                            }
                            else
                            {
                                MessageBox.Show(res_man.GetString("TXT_ERROR_SAVE_PREFS",cul), "BRATAVIK SST App Hub", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                       }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry writes under HKEY_LOCAL_MACHINE fail without administrator rights; that
                // case is told apart by the exception message text, so it only works while the
                // message contains this English phrase.
                if (ex.Message.Contains("Access to the registry"))
                {
                    MessageBox.Show(res_man.GetString("TXT_LOCAL_ADMIN",cul), "BRATAVIK SST App Hub", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    MessageBox.Show(res_man.GetString("TXT_ERROR_SAVE_PREFS",cul), "BRATAVIK SST App Hub", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Returns the stored device language, checking the native key first and then the
        /// Wow6432Node key. An exception outside the inner read returns the empty string.
        /// </summary>
        private string Get512LanguageFromReg()
        {
            string selectedLanguage = string.Empty;
            string userCulRegIntel;
            string userCulRegWow64;

            try
            {
                userCulRegIntel = @"HKEY_LOCAL_MACHINE\SOFTWARE\CalmeBex\BRATAVIK SST App Hub\Lang";
                userCulRegWow64 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\CalmeBex\BRATAVIK SST App Hub\Lang";

                // first, we'll try intel, then 32-bit on 64-bit machine
                try { selectedLanguage = Microsoft.Win32.Registry.GetValue(userCulRegIntel, "512Lang", "not_found").ToString(); }
                catch (Exception ex) 
                { 
                    Trace.WriteLine(ex.Message);
                    selectedLanguage = "not_found";
                }
                // "not_found" is returned both when the native key lacks the value and when
                // reading it threw, so either case falls through to the Wow6432Node key, where
                // "english" is the default.
                if (selectedLanguage == "not_found")
                {
                    selectedLanguage = (string)Microsoft.Win32.Registry.GetValue(userCulRegWow64, "512Lang", "english");
                    // GetValue returns null when the Wow6432Node key itself is missing, and the
                    // default only covers a missing value, so null is mapped to "english" here.
                    if (selectedLanguage == null) { selectedLanguage = "english"; }
                }
            }
            catch (Exception ex)
            {
            }

            return selectedLanguage;
        }


        private void cbxLanguages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
            }
        }

        private void PopulateLanguages()
        {
            try
            {
                btnLanguages.Content = res_man.GetString("TXT_SAVE_LANGUAGE", cul);
                lblLanguages.Content = appClass.currentDevice + res_man.GetString("TXT_SUPPORTED_LANGUAGES", cul);

                // The list is rebuilt from scratch in the current culture, so the match in
                // btnLanguages_Click compares like with like. Chinese is matched there but never
                // added here.
                cbxLanguages.Items.Clear();
                cbxLanguages.Items.Add(res_man.GetString("TXT_ENGLISH", cul));
                cbxLanguages.Items.Add(res_man.GetString("TXT_FRENCH", cul));
                cbxLanguages.Items.Add(res_man.GetString("TXT_GERMAN", cul));
                cbxLanguages.Items.Add(res_man.GetString("TXT_ITALIAN", cul));
                cbxLanguages.Items.Add(res_man.GetString("TXT_SPANISH", cul));
                cbxLanguages.Items.Add(res_man.GetString("TXT_DUTCH", cul));
                cbxLanguages.Items.Add(res_man.GetString("TXT_PORTUGUESE", cul));
            }
            catch (Exception ex)
            {
            }

       }
        #endregion Languages

        #region EEPROM

       private void btnEEPROM_Click(object sender, RoutedEventArgs e)
       {
           try
           {
               UpdateInfoWindowText("Attempting to write EEPROM\n\n");
               int i = 0;
               // The EEPROM is always programmed for the "DAVINA2" application, and this
               // overwrites the shared application setting for later operations too.
               appClass.Application = "DAVINA2";
               bool EEPROM_success = false;

               // Windows may have the 512 use one of its internal COM numbers and we have to take control over it which does not happen immediately
               while (!EEPROM_success)
               {
                   // Up to 101 attempts 250 ms apart, about 25 seconds in all, waiting for the
                   // port to be released to this program. The counter is checked before the sleep,
                   // so the last failure breaks out without waiting.
                   EEPROM_success = SetFTDI(appClass.Application, 0, true);
                   if (i >= 100) {break;}
                   System.Threading.Thread.Sleep(250);
                   i++;
                   UpdateInfoWindowText("Attempting to write EEPROM - attempt " + i.ToString() + "\n\n");
               }

               if (EEPROM_success)
               {
                   i = 0;
                   // Cycling the port makes the device re-enumerate with the new EEPROM contents.
                   // Up to 26 tries about 6 seconds apart in all; a port that never cycles is not
                   // reported as a failure, and success is still shown.
                   while (!CycleUSBPort())
                   {
                       if (i >= 25) { break; }
                       System.Threading.Thread.Sleep(250);
                       i++;
                   }
                  

                   ClearInfoWindowText();
                   DoEvents();
                   // Clears the disconnected flag, since the port cycle is expected to disconnect
                   // the device on purpose.
                   if (appClass.is512Disconnected)  { appClass.is512Disconnected = false; }
                   UpdateInfoWindowText("EEPROM SUCCESS");
               }
               else
               {
                   UpdateInfoWindowText("EEPROM FAIL");
               }
           }
           catch (Exception ex)
           {
               UpdateInfoWindowText("EEPROM FAIL");
           }
       }
       #endregion

        private void DAGraphicBanner_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }


    }
}
