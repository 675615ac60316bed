/*
 * Runs the device-side work for the window: flashing firmware images, setting a status register
 * and the real-time clock over the DACommsWrapper interface, plus helpers that marshal text and
 * progress updates onto the UI thread. Each device operation follows the same sequence. It finds
 * the device with _ListDevices, configures the host link with _HostConfigure(0), runs its command,
 * and then resets the device and clears the cached appClass.isListDevicesOK and
 * isDAVINAHostConfigureOK flags so the next operation starts over. Those two flags are the shared
 * state between operations. A flag that is already true lets its step be skipped. The byte helpers
 * reshape S-record text by adding or stripping line feeds and carriage returns before it is
 * streamed to flash.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window, IProgressContext
    {
        /// <summary>
        /// Flashes a Lookup image through SendS19PlatformXMLPartBinary, then verifies it and, for
        /// menu applications, reflashes it. It returns true only when every step reports success.
        /// When isHomeTab is true, no text is written to the info window and progressBarHome is
        /// filled instead of progressBar1. Exceptions are swallowed and turn into a false result.
        /// </summary>
        private bool FlashPlatformXML(s19Type flashType, bool isHomeTab)
        {
            bool bSuccess = true;
            try
            {
                // When the device is flagged as disconnected, nothing is attempted. The method
                // reports the failure and still falls through to the trailing reset block.
                if (!this.appClass.is512Disconnected)
                {

                    // Discovery is retried up to 250 times at 250 ms intervals, which is about
                    // 62.5 seconds at most. Once discovery succeeds, the cached flag lets later
                    // calls skip it until the reset at the end clears the flag.
                    if (!appClass.isListDevicesOK)
                    {
                        int i = 0;
                        do
                        {
                            // Only a return value of exactly 1 counts as finding the device. Any
                            // other value is retried.
                            if (DACommsWrapper._ListDevices() == (uint)1)
                            {
                                appClass.isListDevicesOK = true;
                                bSuccess = true;
                                break;
                            }
                            else
                            {
                                appClass.isListDevicesOK = false;

                                bSuccess = false;
                            }
                            i++;
                            System.Threading.Thread.Sleep(250);
                        }
                        while (i < 250);


                    }
                    // bSuccess is still true here in two cases: discovery just succeeded, or
                    // discovery was already cached, since the variable starts as true.
                    if (bSuccess)
                    {
                        bSuccess = false;
                        int i = 0;
                        // Host configuration is tried up to 5 times, 250 ms apart. A return value
                        // of 0 means success, and the flag is cached so the attempts are skipped
                        // next time.
                        if (!appClass.isDAVINAHostConfigureOK)
                        {
                            while (i < 5)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    bSuccess = true;
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }
                                i++;
                                System.Threading.Thread.Sleep(250);
                            }
                        }
                        else
                        {
                            bSuccess = true;
                        }
                    }
                    // This branches on the cached configuration flag rather than on bSuccess. A
                    // failed discovery still lands in the else branch, because configuration is
                    // never attempted after it.
                    if (appClass.isDAVINAHostConfigureOK)
                    {
                        int n = 0;
                        if (n == 0 && appClass.isDAVINAHostConfigureOK)
                        {
                            if (!isHomeTab)
                            {
                                UpdateInfoWindowText(res_man.GetString("TXT_TRANSFERRING", cul) + appClass.currentApplication + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));
                            }
                            bool isTransferComplete = false;
                            // Only s19Type.Lookup starts a transfer here. Any other flashType
                            // leaves isTransferComplete false and reaches the FAILED branch.
                            if (flashType == s19Type.Lookup)
                            {
                                isTransferComplete = SendS19PlatformXMLPartBinary(isHomeTab);
                            }
                            if (isTransferComplete)
                            {
                                if (!isHomeTab)
                                {
                                    UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                    if (appClass.currentApplication.Contains("text"))
                                    {
                                        UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul) + appClass.currentApplication + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));
                                    }
                                    else
                                    {
                                        UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul) + appClass.currentApplication + res_man.GetString("TXT_SW_PLEASE_WAIT", cul));
                                    }
                                }
                                // A review result of 0 means verification passed. For menu
                                // applications the result of _S19ReFlash replaces n, so a reflash
                                // failure marks the whole operation as failed.
                                n = DACommsWrapper._S19FlashReview();
                                if (n == 0)
                                {
                                    if (appClass.isMenuApplication)
                                    {
                                        n = DACommsWrapper._S19ReFlash();
                                    }
                                    if (n == 0)
                                    {
                                        if (!isHomeTab)
                                        {
                                            UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                        }
                                    }
                                    else
                                    {
                                        if (!isHomeTab)
                                        {
                                            UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                        }
                                        bSuccess = false;
                                    }
                                    // The progress bar is filled once review passes, even when the
                                    // reflash step then failed.
                                    if (isHomeTab)
                                    {
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                            new SendOrPostCallback(delegate(object e)
                                            {
                                                progressBarHome.Value = progressBarHome.Maximum;
                                            }), null);
                                    }
                                    else
                                    {
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                            new SendOrPostCallback(delegate(object e)
                                            {
                                                progressBar1.Value = progressBar1.Maximum;

                                            }), null);
                                    }
                                }
                                else
                                {
                                    if (!isHomeTab)
                                    {
                                        UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                    }
                                    bSuccess = false;
                                }
                            }
                            else
                            {
                                if (!isHomeTab)
                                {
                                    UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                }
                                bSuccess = false;
                            }
                        }
                        else
                        {
                            if (!isHomeTab)
                            {
                                UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                            }
                            bSuccess = false;
                        }
                    }
                    else
                    {
                        // By this point bSuccess is already false. A connection message is shown
                        // only if appClass.isConnected is set, and never on the home tab.
                        if (appClass.isConnected)
                        {
                            if (!isHomeTab)
                            {
                                UpdateInfoWindowText(res_man.GetString("TXT_CONNECTION_FAILED", cul) + "\r\n\r\n" + res_man.GetString("TXT_USB_ONLY", cul) + "\n");
                            }
                        }
                    }
                }
                else
                {
                    if (!isHomeTab)
                    {
                        UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE", cul) + "\r\n");
                    }
                    bSuccess = false;
                }
                // Teardown runs after success and after handled failures alike. It waits 5 s,
                // resets the device, clears both cached flags so the next operation rediscovers
                // and reconfigures, then waits another 5 s. This adds about 10 s to every call.
                try
                {
                    System.Threading.Thread.Sleep(5000);
                    DACommsWrapper._ResetDevice();
                    appClass.isDAVINAHostConfigureOK = false;
                    appClass.isListDevicesOK = false;
                    System.Threading.Thread.Sleep(5000);
                }
                catch (Exception ex)
                {
                    // A failing reset marks the whole operation as failed, even if flashing and
                    // verification had succeeded.
                    bSuccess = false;
                    string errstr = ex.Message;
                }
            }
            catch (Exception ex)
            {
                // The exception message is captured but not shown, so callers see only a false
                // result.
                string errstr = ex.Message;
                bSuccess = false;
            }
            return bSuccess;
        }
        /// <summary>
        /// Flashes FirmwareName to the device as a full S19, a Lookup part binary or a text image,
        /// depending on flashType. It first runs a pending full erase, then verifies the image and,
        /// for menu applications, reflashes it and waits for the device to update. All progress is
        /// reported through progressBar1 and the info window. It returns false if any step fails or
        /// an exception is thrown.
        /// </summary>
        private bool Flash(s19Type flashType)
        {
            bool bSuccess = true;
            try
            {
                if (!appClass.is512Disconnected)
                {
                    {
                        // Unlike FlashPlatformXML, each failed discovery attempt also resets the
                        // device before the 250 ms pause. Up to 250 attempts are made.
                        if (!appClass.isListDevicesOK)
                        {
                            int i = 0;
                            do
                            {
                                if (DACommsWrapper._ListDevices() == (uint)1)
                                {
                                    appClass.isListDevicesOK = true;
                                    bSuccess = true;
                                    break;
                                }
                                else
                                {
                                    appClass.isListDevicesOK = false;

                                    bSuccess = false;
                                    DACommsWrapper._ResetDevice();

                                }
                                i++;
                                System.Threading.Thread.Sleep(250);
                            }
                            while (i < 250);


                        }

                    }
                    if (bSuccess)
                    {
                        bSuccess = false;
                        int i = 0;
                        if (!appClass.isDAVINAHostConfigureOK)
                        {
                            // Up to 25 configuration attempts are made, about 6.25 s in total.
                            // Each failed attempt writes its count to the trace output.
                            while (i < 25)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    bSuccess = true;
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }
                                i++;
                                System.Threading.Thread.Sleep(250);
                                System.Diagnostics.Trace.WriteLine("HostConfigure:" + (i).ToString());
                            }
                        }
                        else
                        {
                            bSuccess = true;
                        }
                    }
                    if (appClass.isDAVINAHostConfigureOK)
                    {
                        int n = 0;
                        // The erase request is cleared before erasing, so a failed erase is not
                        // repeated on the next call.
                        if (appClass.isErase512Required)
                        {
                            appClass.isErase512Required = false;
                            UpdateInfoWindowText(res_man.GetString("TXT_CLEARING_DEVICE_TABLE", cul));
                            // The bar is switched to indeterminate mode while the blocking
                            // _FlashFullErase call runs, because the erase gives no progress
                            // figures.
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                new SendOrPostCallback(delegate(object e)
                                {
                                    progressBar1.IsIndeterminate = true;
                                }), null);
                            n = DACommsWrapper._FlashFullErase();
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                new SendOrPostCallback(delegate(object e)
                                {
                                    progressBar1.IsIndeterminate = false;
                                }), null);

                            if (n == 0)
                            {
                                UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                            }
                            // The erase drops the connection, so it must be re-established before
                            // any transfer. If reconnection fails, the method returns at once and
                            // skips the trailing 10-second reset block.
                            bSuccess = ResetReconnectDevice();
                            if (!bSuccess)
                            {
                                return bSuccess;
                            }
                        }
                        // n holds the erase result, or 0 when no erase ran. A nonzero erase result
                        // therefore ends in FAILED even though reconnection succeeded.
                        if (n == 0 && appClass.isDAVINAHostConfigureOK)
                        {

                            // An application name containing "text" selects the "please wait..."
                            // suffix, and every other name selects the software-wait suffix. The
                            // same rule is used again for the verifying and updating messages.
                            if (appClass.currentApplication.Contains("text"))
                            {
                                UpdateInfoWindowText(res_man.GetString("TXT_TRANSFERRING", cul) + appClass.currentApplication + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));
                            }
                            else
                            {
                                UpdateInfoWindowText(res_man.GetString("TXT_TRANSFERRING", cul) + appClass.currentApplication + res_man.GetString("TXT_SW_PLEASE_WAIT", cul));
                            }
                            bool isTransferComplete = false;
                            // Each s19Type value selects its own sender. A value other than these
                            // three leaves isTransferComplete false and is reported as FAILED.
                            if (flashType == s19Type.s19)
                            {
                                isTransferComplete = SendS19(FirmwareName);

                                // After a full S19 of an application whose name contains "menu" in
                                // any letter case, outside the advanced form, a full erase is
                                // requested. That erase runs at the start of the next Flash call,
                                // not in this one.
                                if(appClass.currentApplication.ToLower().Contains("menu") && (!appClass.isAdvanced512Form))
                                    appClass.isErase512Required = true;
                                
                                    
                                
                            }
                            else if (flashType == s19Type.Lookup)
                            {
                                isTransferComplete = SendS19PartBinary(FirmwareName);
                            }
                            else if (flashType == s19Type.Text)
                            {
                                isTransferComplete = SendS19Text(FirmwareName);
                            }
                            if (isTransferComplete)
                            {
                                UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                if (appClass.currentApplication.Contains("text"))
                                {
                                    UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul) + appClass.currentApplication + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));
                                }
                                else
                                {
                                    UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul) + appClass.currentApplication + res_man.GetString("TXT_SW_PLEASE_WAIT", cul));
                                }
                                // Verification works as in FlashPlatformXML: a review result of 0
                                // passes, and menu applications also need _S19ReFlash to return 0.
                                n = DACommsWrapper._S19FlashReview();
                                if (n == 0)
                                {
                                    
                                    if (appClass.isMenuApplication)
                                    {
                                        n = DACommsWrapper._S19ReFlash();
                                    }
                                    if (n == 0)
                                    {
                                        UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                    }
                                    else
                                    {
                                        UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                        bSuccess = false;
                                    }
                                    {
                                        // For a menu application whose reflash succeeded, the
                                        // device is given time to update itself. The loop runs 21
                                        // one-second sleeps (i from 0 through 20) and steps the
                                        // bar toward its new maximum of 20. The device is then
                                        // reset and given a further 2 s.
                                        if (appClass.isMenuApplication)
                                        {
                                            if (n == 0)
                                            {
                                                if (appClass.currentApplication.Contains("text"))
                                                {
                                                    UpdateInfoWindowText(res_man.GetString("TXT_UPDATING", cul) + appClass.currentApplication + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));
                                                }
                                                else
                                                {
                                                    UpdateInfoWindowText(res_man.GetString("TXT_UPDATING", cul) + appClass.currentApplication + res_man.GetString("TXT_SW_PLEASE_WAIT", cul));
                                                }
                                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                    new SendOrPostCallback(delegate(object e)
                                                    {
                                                        progressBar1.Value = 0;
                                                        progressBar1.Maximum = 20;
                                                    }), null);
                                                for (int i = 0; i <= 20; i++)
                                                {
                                                    System.Threading.Thread.Sleep(1000);
                                                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                        new SendOrPostCallback(delegate(object e)
                                                        {
                                                            progressBar1.Value += 1;
                                                        }), null);
                                                }
                                                if (appClass.isMenuApplication)
                                                {
                                                    DACommsWrapper._ResetDevice();
                                                    System.Threading.Thread.Sleep(2000);
                                                    UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                                }
                                                else
                                                {
                                                    UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                                }
                                            }
                                        }

                                        // The bar is filled whenever review passed, whether or not
                                        // the reflash step succeeded.
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                            new SendOrPostCallback(delegate(object e)
                                            {
                                                progressBar1.Value = progressBar1.Maximum;

                                            }), null);

                                    }
                                }
                                else
                                {
                                    UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                    bSuccess = false;
                                }
                            }
                            else
                            {
                                UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                bSuccess = false;
                            }
                        }
                        else
                        {
                            UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                            bSuccess = false;
                        }
                    }
                    else
                    {
                        // When configuration fails, only a trace line is written and the info
                        // window gets no message. bSuccess is already false here.
                        if (appClass.isConnected)
                        {
                            System.Diagnostics.Trace.WriteLine("Flash");
                        }
                    }
                }
                else
                {
                    UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE", cul) + "\r\n");
                    bSuccess = false;
                }
                // This is the same 10-second teardown as in FlashPlatformXML. It clears the cached
                // connection flags so the next operation starts from discovery.
                try
                {

                    System.Threading.Thread.Sleep(5000);
                    DACommsWrapper._ResetDevice();
                    appClass.isDAVINAHostConfigureOK = false;
                    appClass.isListDevicesOK = false;
                    System.Threading.Thread.Sleep(5000);
                }
                catch (Exception ex)
                {
                    bSuccess = false;

                    string errstr = ex.Message;

                }
            }
            catch (Exception ex)
            {
                string errstr = ex.Message;
                bSuccess = false;
            }
            return bSuccess;

        }
        /// <summary>
        /// Toggles the device between enabled and disabled by reading the button's current caption.
        /// A null caption is treated as the first click: the device is enabled without a message
        /// and the caption becomes "Disable".
        /// </summary>
        private void btnEna_Click(object sender, RoutedEventArgs e)
        {
            if (btnEna.Content == null)
            {
                Enable();
                btnEna.Content = "Disable";
            }
            else if (btnEna.Content.ToString() == "Enable")
            {
                Enable();
                UpdateInfoWindowText("Device enabled\r\n");
                btnEna.Content = "Disable";
            }
            else if (btnEna.Content.ToString() == "Disable")
            {
                Disable();
                UpdateInfoWindowText("Device disabled\r\n");
                btnEna.Content = "Enable";
            }

        }
        /// <summary>
        /// Asks for a destination file and writes the 1024-byte array allocated below to it.
        /// Nothing fills the array, so the file holds 1024 zero bytes. Cancelling the dialog
        /// returns without creating a file.
        /// </summary>
        private void btnDownloadApp_Click(object sender, RoutedEventArgs e)
        {
            byte[] data = null;

            data = new byte[1024];

            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();

            if (sfd.ShowDialog() == true)
            {
                string Path = sfd.FileName;
            }
            else
            {
                return;
            }

            using (BinaryWriter bw = new BinaryWriter(File.Create(sfd.FileName)))
                bw.Write(data);
        }
        /// <summary>
        /// Appends text to the info window through the Dispatcher, so it can be called from a
        /// thread other than the UI thread. BeginInvoke returns before the text appears. Send is
        /// the highest dispatcher priority, so queued text is applied ahead of Background-priority
        /// progress updates.
        /// </summary>
        private void UpdateInfoWindowText(string Text)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                new SendOrPostCallback(delegate(object e)
                {
                    textBox1.AppendText(Text);
                    textBox1.ScrollToEnd();
                }), null);
        }

        /// <summary>
        /// Foreground applies to the whole TextBox, so every line already in the window takes the
        /// new colour, not just the appended text.
        /// </summary>
        private void UpdateInfoWindowTextWithColour(string Text, Brush Colour)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new SendOrPostCallback(delegate(object e)
                {
                    textBox1.AppendText(Text);
                    textBox1.Foreground = Colour;
                    textBox1.ScrollToEnd();
                }), null);
        }

        /// <summary>
        /// Empties the info window at Background priority. Messages queued earlier at Send priority
        /// may already have been appended and are removed along with the rest.
        /// </summary>
        private void ClearInfoWindowText()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new SendOrPostCallback(delegate(object e)
                {
                    textBox1.Text = String.Empty;
                    textBox1.ScrollToEnd();
                }), null);
        }

        /// <summary>
        /// Sets progressBar1 and progressBarHome to the same value, so the value must fit within
        /// the Maximum of both bars.
        /// </summary>
        public void UpdateProgress(double progress)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new SendOrPostCallback(delegate(object e)
                {
                    progressBar1.Value = progress;
                    progressBarHome.Value = progress;
                }), null);
        }

        public void UpdateStatus(string status)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new SendOrPostCallback(delegate(object e)
                {
                }), null);
        }

        /// <summary>
        /// Closes the window on the UI thread. It is queued, so the caller continues before the
        /// window closes.
        /// </summary>
        public void Finish()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new SendOrPostCallback(delegate(object e)
                {
                    this.Close();
                }), null);

        }

        public void UpdateProgressText(string progressText)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new SendOrPostCallback(delegate(object e)
                {
                }), null);
        }

        /// <summary>
        /// Exposes the canceled field read-only. No code here sets it.
        /// </summary>
        public bool Canceled
        {
            get
            {
                return canceled;
            }
        }

        private void button4_Click(object sender, RoutedEventArgs e)
        {
            UpdateInfoWindowText("Update Release Notes\n");
        }

        /// <summary>
        /// This runs on the UI thread, so the text box is cleared directly before the S19 file is
        /// loaded.
        /// </summary>
        private void button3_Click_1(object sender, RoutedEventArgs e)
        {
            textBox1.Clear();
            GetApplicationS19File();
        }

        /// <summary>
        /// Opens HexFileName as text into Reader. It returns false without touching Reader if a
        /// file is already open, and also returns false if opening throws. On failure the finally
        /// block calls CloseHexFile, which has nothing to close because Reader is still null.
        /// </summary>
        public bool OpenHexFile(string HexFileName)
        {
            bool FileOpened = false;
            if (Reader != null)
                return FileOpened;
            try
            {
                Reader = File.OpenText(HexFileName);
                FileOpened = true;
            }
            catch (Exception e)
            {
                string message = e.Message;
            }
            finally
            {
                if (!FileOpened)
                    CloseHexFile();
            }
            return FileOpened;
        }
        /// <summary>
        /// Safe to call repeatedly. It closes and nulls Reader only when a file is open and always
        /// returns true.
        /// </summary>
        public bool CloseHexFile()
        {
            if (Reader != null)
            {
                Reader.Close();
                Reader = null;
            }
            return true;
        }
        /// <summary>
        /// Returns a copy with every 0x0D byte removed, shrunk to the bytes kept. For example,
        /// "S1\r\nS2" (6 bytes) becomes "S1\nS2" (5 bytes). Empty input gives an empty array.
        /// </summary>
        private byte[] RemoveCarriageReturn(byte[] Temp)
        {
            byte[] Buffer = new byte[Temp.Length];
            int j = 0;

            foreach (byte B in Temp)
            {
                {
                    if (B != (byte)'\x000D')
                    {
                        Buffer[j] = B;
                        j++;
                    }
                }
            }


            Array.Resize(ref Buffer, j);
            return Buffer;
        }
        /// <summary>
        /// Returns a copy with every 0x0A byte removed, shrunk to the bytes kept. For example,
        /// "S1\nS2\n" (6 bytes) becomes "S1S2" (4 bytes).
        /// </summary>
        private byte[] RemoveLineFeed(byte[] Temp)
        {
            byte[] Buffer = new byte[Temp.Length];
            int j = 0;

            foreach (byte B in Temp)
            {
                {
                    if (B != (byte)'\x000A')
                    {
                        Buffer[j] = B;
                        j++;
                    }
                }
            }
            Array.Resize(ref Buffer, j);
            return Buffer;
        }
        /// <summary>
        /// Splits a run of S-records into lines by putting a line feed before every 'S' byte except
        /// one at the very start, plus one at the end. For example, "S1AAS2BB" (8 bytes, two 'S')
        /// gets a 10-byte buffer and becomes "S1AA\nS2BB\n". Every 0x53 byte counts, not only
        /// record starts.
        /// </summary>
        private byte[] AddLinefeed(byte[] Temp)
        {
            int count = 0;

            foreach (byte B in Temp)
            {
                {
                    if (B == 'S')
                    {
                        count++;
                    }
                }
            }

            byte[] Buffer = new byte[Temp.Length + count];

            count = 0;
            foreach (byte B in Temp)
            {
                {
                    if (B == 'S')
                    {
                        // count is the write index here, so the line feed is skipped only when 'S'
                        // is the first byte of the input.
                        if (count != 0)
                        {
                            Buffer[count] = (byte)'\x000A';
                            count++;
                        }
                    }
                    Buffer[count] = B;
                    count++;
                }
            }
            // Closes the last record with a line feed. The buffer has room for it because the
            // leading 'S' took no line feed.
            Buffer[count] = (byte)'\x000A';
            count++;
            Array.Resize(ref Buffer, count);
            return Buffer;
        }
        /// <summary>
        /// Turns LF line endings into CRLF by inserting 0x0D before every 0x0A, except an LF at the
        /// very start. For example, "A\nB\n" (4 bytes) becomes "A\r\nB\r\n" (6 bytes). The buffer
        /// is sized as input length plus LF count.
        /// </summary>
        private byte[] AddCarriageReturn(byte[] Temp)
        {
            int count = 0;

            foreach (byte B in Temp)
            {
                {
                    if (B == (byte)'\x000A')
                    {
                        count++;
                    }
                }
            }

            byte[] Buffer = new byte[Temp.Length + count];

            count = 0;
            foreach (byte B in Temp)
            {
                {
                    if (B == (byte)'\x000A')
                    {
                        if (count != 0)
                        {
                            Buffer[count] = (byte)'\x000D';
                            count++;
                        }
                    }
                    Buffer[count] = B;
                    count++;
                }
            }
            Array.Resize(ref Buffer, count);
            return Buffer;
        }
        /// <summary>
        /// Reads or writes the status entry for register app_No. It connects if needed, sends one
        /// 6-byte 0x5E command through _FlashTest, returns the byte found at offset 4 afterwards,
        /// and resets the device. It returns -1 when host configuration never succeeded.
        /// </summary>
        unsafe private int Set512Status(int app_No, bool isLimit, int max, bool isRead)
        {
            byte[] ByteData = new byte[300];
            int ret = -1;
            if (!appClass.isListDevicesOK)
            {
                if (DACommsWrapper._ListDevices() == (uint)1)
                {
                    appClass.isListDevicesOK = true;
                }
                else
                {
                    // After one immediate failed try, discovery is retried up to 100 more times at
                    // 250 ms intervals, about 25 s.
                    for (int i = 0; i < 100; i++)
                    {
                        if (DACommsWrapper._ListDevices() == (uint)1)
                        {
                            appClass.isListDevicesOK = true;
                            break;
                        }
                        System.Threading.Thread.Sleep(250);
                    }
                }

            }
            if (appClass.isListDevicesOK)
            {
                if (!appClass.isDAVINAHostConfigureOK)
                {
                    int i = 0;
                    if (!appClass.isDAVINAHostConfigureOK)
                    {
                        while (i < 5)
                        {
                            if (DACommsWrapper._HostConfigure(0) == 0)
                            {
                                appClass.isDAVINAHostConfigureOK = true;
                                break;
                            }
                            i++;
                            System.Threading.Thread.Sleep(250);
                        }
                    }
                }
            }
            if (appClass.isDAVINAHostConfigureOK)
            {
                int mode = 1;

                if (isRead)
                {
                    mode = 0;
                }
                // Frame layout: byte 0 is 0x5E, byte 1 is the mode (0 read, 1 write), byte 2 is
                // the register, byte 3 is the limit flag (0 or 1), byte 4 is max, and byte 5 is 0.
                ByteData[0] = 0x5E;//^
                ByteData[1] = (byte)mode;//ReadMode
                ByteData[2] = (byte)app_No;//RegisterID
                if (isLimit == true)
                {
                    ByteData[3] = 0x01;
                }
                else
                {
                    ByteData[3] = 0x00;
                }
                // Casting to byte keeps only the low 8 bits. For example, a max of 300 is sent as
                // 44, and the same applies to app_No.
                ByteData[4] = (byte)max;
                ByteData[5] = (byte)0x00;
                fixed (byte* ByteDataPtr = ByteData)
                {
                    // The return code is not acted on. The result comes from the buffer, not from
                    // nRet.
                    int nRet = DACommsWrapper._FlashTest(ByteDataPtr, 6);
                    if (nRet != 0)
                    {
                    }
                    // The value at offset 4 after the call is returned. On a read this is what the
                    // device wrote back there; if nothing was written, it is the max that was
                    // sent.
                    ret = *(byte*)(ByteDataPtr + 4);
                }
            }
            // Unlike the flash methods, this teardown pauses only 100 ms on each side of the
            // reset. Both cached flags are still cleared, so the next call reconnects.
            try
            {
                System.Threading.Thread.Sleep(100);
                DACommsWrapper._ResetDevice();
                appClass.isDAVINAHostConfigureOK = false;
                appClass.isListDevicesOK = false;
                System.Threading.Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                string errstr = ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// Sends the PC's local date and time to the device clock as one 10-byte 0x5D frame through
        /// _FlashSetRTC. It returns true only if the call returns 0. The device is not reset
        /// afterwards, so the cached connection flags stay set for the next operation.
        /// </summary>
        unsafe private bool Set_RTC()
        {
            bool isSuccessed = false;
            try
            {
                int day = 0;
                int mon = 0;
                int year = 0;
                int dow = 0;
                int hour = 0;
                int min = 0;
                int sec = 0;
                byte[] ByteData = new byte[500];
                DateTime curDateTime = DateTime.Now;
                string date = curDateTime.ToString("yy/MM/dd");
                string time = curDateTime.ToString("HH:mm:ss");
                System.Text.UTF8Encoding byteIt = new System.Text.UTF8Encoding();
                Byte[] dateStr = byteIt.GetBytes(date);
                Byte[] timeStr = byteIt.GetBytes(time);
                // Each two-digit field becomes packed BCD: the low nibble of each ASCII digit is
                // taken and the first one shifted up. For example, "14:37:05" gives hour 0x14, min
                // 0x37 and sec 0x05. Digit pairs sit at indices 0-1, 3-4 and 6-7 of each string.
                day = (dateStr[6] & 0xF) << 4;
                day |= dateStr[7] & 0xF;
                mon = (dateStr[3] & 0xF) << 4;
                mon |= dateStr[4] & 0xF;
                year = (dateStr[0] & 0xF) << 4;
                year |= dateStr[1] & 0xF;
                dow = (int)curDateTime.DayOfWeek;
                hour = (timeStr[0] & 0xF) << 4;
                hour |= timeStr[1] & 0xF;
                min = (timeStr[3] & 0xF) << 4;
                min |= timeStr[4] & 0xF;
                sec = (timeStr[6] & 0xF) << 4;
                sec |= timeStr[7] & 0xF;

                ByteData[0] = 0x5D;
                ByteData[1] = 0x00;
                ByteData[2] = (byte)min;
                ByteData[3] = (byte)hour;
                // DayOfWeek runs from 0 for Sunday to 6 for Saturday and is sent with bit 3 set.
                // For example, a Wednesday is sent as 0x0B.
                ByteData[4] = (byte)(dow | 0x08);
                ByteData[5] = (byte)year;
                ByteData[6] = (byte)mon;
                ByteData[7] = (byte)day;
                ByteData[8] = (byte)sec;
                ByteData[9] = 0x00;

                int nRet = 0;
                // Discovery and configuration follow the same pattern as Set512Status: one try,
                // then up to 100 retries, then up to 5 configuration attempts.
                if (!appClass.isListDevicesOK)
                {
                    if (DACommsWrapper._ListDevices() == (uint)1)
                    {
                        appClass.isListDevicesOK = true;
                    }
                    else
                    {
                        for (int i = 0; i < 100; i++)
                        {
                            if (DACommsWrapper._ListDevices() == (uint)1)
                            {
                                appClass.isListDevicesOK = true;
                                break;
                            }
                            System.Threading.Thread.Sleep(250);
                        }
                    }

                }
                if (appClass.isListDevicesOK)
                {
                    if (!appClass.isDAVINAHostConfigureOK)
                    {
                        int i = 0;
                        if (!appClass.isDAVINAHostConfigureOK)
                        {
                            while (i < 5)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }
                                i++;
                                System.Threading.Thread.Sleep(250);
                            }
                        }
                    }
                }
                if (appClass.isDAVINAHostConfigureOK)
                {
                    fixed (byte* ByteDataPtr = ByteData)
                    {
                        System.Threading.Thread.Sleep(1);
                        // The length of 10 covers bytes 0 through 9 of the frame built above.
                        nRet = DACommsWrapper._FlashSetRTC(ByteDataPtr, 10);
                        if (nRet != 0)
                        {
                            isSuccessed = false;
                        }
                        else
                        {
                            isSuccessed = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception leaves isSuccessed false, and the message is discarded.
                string errstr = ex.Message;
            }
            return isSuccessed;
        }
        /// <summary>
        /// Streams appClass.S19File to flash starting at address 0x1E0000. The text is split into
        /// line-fed records and sent in chunks of up to 256 bytes, and each chunk goes out in
        /// writes of up to 100 data bytes behind a 3-byte address. It returns true only if at least
        /// one chunk was read and every write returned 0. FirmwareFile itself is not read.
        /// </summary>
        unsafe public bool SendS19(string FirmwareFile)
        {
            bool bSuccess = false;

            FileStream fs;
            BinaryReader br;
            fs = null;
            br = null;
            try
            {
                SendOrPostCallback mthd_setMaxProg = null;

                byte[] tempBuffer = new byte[500];
                byte[] BufferData = new byte[300];
                SendOrPostCallback mthd_advProg = null;

                int Address = 0x1e0000;
                int BytesRead = 0;
                // The S19 text is encoded as ASCII and given line feeds between records by
                // AddLinefeed before it is sent.
                byte[] tempData = System.Text.Encoding.ASCII.GetBytes(appClass.S19File);
                tempData = AddLinefeed(tempData);
                BufferData = tempData;
                // mem is a field shared with the rest of the class. The finally block closes it
                // and sets it to null.
                mem = new MemoryStream(BufferData);
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new SendOrPostCallback(delegate(object e)
                {
                    progressBar1.Value = 0;
                }), null);
                if (mthd_setMaxProg == null)
                {
                    mthd_setMaxProg = new SendOrPostCallback(delegate(object e)
                    {
                        progressBar1.Maximum = BufferData.Length;
                    });
                }
                // The progress maximum is the total byte count, and each chunk later adds its
                // length. The bar therefore reaches its maximum exactly when the last chunk is
                // sent.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, mthd_setMaxProg, null);
                int pos = 0;
                // Chunks are at most 256 bytes; smaller input is read in one chunk. tempBuffer's
                // 500 bytes hold the 3-byte header plus one full chunk.
                int length = Math.Min(256, BufferData.Length);
                int x;
                // Each Read copies the next chunk into the start of the same array that backs the
                // stream, so BufferData[0..BytesRead) always holds the current chunk.
                while ((BytesRead = mem.Read(BufferData, pos, length)) > 0)
                {
                    Array.Clear(tempBuffer, 0, tempBuffer.Length);
                    // The chunk is placed after a 3-byte slot that each write fills with the
                    // target address.
                    System.Buffer.BlockCopy(BufferData, 0, tempBuffer, 3, BytesRead);
                    bSuccess = true;

                    int count = BytesRead;
                    // A chunk is sent in pieces of 100 bytes plus a remainder. For example, with
                    // 256 bytes, count goes 256, 156, 56, 0 and the writes are 100, 100 and 56
                    // bytes, with Address advancing by each.
                    int LengthToSend = 100;
                    if (count < 100)
                    {
                        LengthToSend = count;
                    }
                    int remainingCount = count - LengthToSend;

                    while (count > 0)
                    {
                        // The 24-bit address is written big-endian, so 0x1E0000 becomes bytes
                        // 0x1E, 0x00, 0x00.
                        tempBuffer[0] = (byte)(Address >> 16 & 0xFF);
                        tempBuffer[1] = (byte)(Address >> 8 & 0xFF);
                        tempBuffer[2] = (byte)(Address & 0xFF);
                        fixed (byte* ByteDataPtr1 = tempBuffer)
                        {
                            // The length passed includes the 3 header bytes. A nonzero result
                            // aborts this chunk.
                            x = DACommsWrapper._FlashLinearWrite(ByteDataPtr1, LengthToSend + 3, false);
                            if (x != 0)
                            {
                                bSuccess = false;
                                break;
                            }
                        }
                        // Unsent data is moved down to offset 3, so the next write again starts
                        // right after the header.
                        System.Buffer.BlockCopy(tempBuffer, LengthToSend + 3, tempBuffer, 3, remainingCount);
                        count = count - LengthToSend;
                        Address = Address + LengthToSend;
                        if (count < 100)
                            LengthToSend = count;
                        remainingCount = remainingCount - LengthToSend;
                    }

                    // After the first failed write, no further chunks are read and bSuccess stays
                    // false.
                    if (!bSuccess)
                    {
                        break;
                    }
                    if (mthd_advProg == null)
                    {
                        mthd_advProg = new SendOrPostCallback(delegate(object e)
                        {
                            progressBar1.Value += BytesRead;
                        });
                    }
                    // The progress delegate is created once and reused for every chunk.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, mthd_advProg, null);
                }
            }

            catch (Exception e)
            {
                // An exception ends the transfer, and its message is discarded.
                string message = e.Message;
            }

            finally
            {
                // fs and br are never opened, so in practice only mem is closed here.
                if (br != null)
                {
                    br.Close();
                    br = null;
                }
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                if (mem != null)
                {
                    mem.Flush();
                    mem.Close();
                    mem = null;
                }
            }

            // The result reflects the last chunk handled: false after a failed write, and true
            // after a complete transfer.
            return bSuccess;

        }
    }
}
