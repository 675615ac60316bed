/*
 * Reads a recorded session off a connected device over the DACommsWrapper USB calls, uploads it
 * through the web service and fills in the update and trial-application panels of the window.
 * GetSession, GetSessionSize and set_apps_inactive each begin with the same steps: list the
 * device, then configure the host, each with retries and cached in appClass.isListDevicesOK and
 * appClass.isDAVINAHostConfigureOK. Each device command is built in a byte buffer that _FlashTest
 * fills with the device's reply, and flag byte 3 of that reply is then read. All three methods
 * clear both flags and call _ResetDevice when done, so the next call connects again. Progress and
 * status text during a download are posted through the window's Dispatcher, while ApplicationInfo
 * and the button handlers set controls directly.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.Packaging;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Threading;
using System.Timers;
using System.Resources;
using GarraNia.WebService;
using System.Windows.Threading;

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window, IProgressContext
    {
        #region  Session and Application Info

        //  Code to do all the coms to the device
        private unsafe bool GetSession(ref long dataSize)
        {
            bool functionReturnValue = false;
            byte[] txBuf = new byte[300];
            byte[] rxBuf = new byte[300];
            byte[] tempBytes = new byte[4];
            byte[] Session;
            byte[] SessionTemp;
            byte i;
            int j;
            int queryLen;
            float nextStepByte;
            float bytesPerStep;
            // dataSize is cleared first, so a failed USB call or a failed connection reports zero.
            // Only the size query below sets it to a real value.
            dataSize = 0;
            txBuf = new byte[300];
            rxBuf = new byte[300];
            tempBytes = new byte[4];
            Session = new byte[4];
            SessionTemp = new byte[4];
            i = 0;
            try
            {
                // Device listing is tried once, and on failure up to 100 more times with a 250 ms
                // pause after each failed try, so at most about 25 seconds pass before giving up.
                // Success is remembered in appClass so later calls can skip this step.
                if (!appClass.isListDevicesOK)
                {
                    if (DACommsWrapper._ListDevices() == 1)
                    {
                        appClass.isListDevicesOK = true;
                    }
                    else
                    {
                        for (j = 0; j < 100; j++)
                        {
                            if (DACommsWrapper._ListDevices() == 1)
                            {
                                appClass.isListDevicesOK = true;
                                break;
                            }
                            Thread.Sleep(250);
                        }
                    }
                }
                if (appClass.isListDevicesOK)
                {
                    // Host configuration counts 0 as success, unlike _ListDevices, which counts 1
                    // as success. It is tried up to five times, 250 ms apart, and only once the
                    // device has been listed.
                    if (!appClass.isDAVINAHostConfigureOK)
                    {
                        j = 0;
                        if (!appClass.isDAVINAHostConfigureOK)
                        {
                            for (j = 0; j < 5; j++)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }
                                Thread.Sleep(250);
                            }
                        }
                    }
                }
                // If either connection step failed, everything down to the reset below is skipped
                // and the method returns false.
                if (appClass.isDAVINAHostConfigureOK)
                {
                    nextStepByte = 0;
                    bytesPerStep = 0;
                    //Get size of stored session///////////////////////////////////////////////////////////////////////
                    txBuf[0] = (byte)'_';
                    // Size query: byte 1 set to 0 asks for the session length and not for data.
                    // The same buffer takes the reply, so the bytes are read back from pTx after
                    // the call.
                    txBuf[1] = 0;
                    txBuf[2] = 1;
                    txBuf[3] = 1;
                    txBuf[4] = 1;
                    txBuf[5] = 1;
                    fixed (byte* pTx = txBuf)
                    {
                        int ret;
                        // A non-zero return from _FlashTest is a USB failure. The method returns
                        // false straight away, before the reset below, so the cached connection
                        // flags stay set.
                        ret = DACommsWrapper._FlashTest(pTx, 6);
                        if (ret != 0)
                        {
                            return false;
                        }
                        // When reply byte 3 is 1, bytes 4 to 7 hold the session length, most
                        // significant byte first; BytesToInt turns them into an int.
                        if (pTx[3] == 1)//correct response
                        {
                            tempBytes[0] = pTx[4];
                            tempBytes[1] = pTx[5];
                            tempBytes[2] = pTx[6];
                            tempBytes[3] = pTx[7];
                            queryLen = BytesToInt(tempBytes);
                            dataSize = queryLen;
                            // An empty session is not an error. The device is reset and the method
                            // returns true with dataSize 0, so callers must check dataSize as well
                            // as the return value.
                            if (queryLen == 0)
                            {
                                appClass.isListDevicesOK = false;
                                appClass.isDAVINAHostConfigureOK = false;
                                try
                                {
                                    DACommsWrapper._ResetDevice();
                                }
                                catch (Exception ex)
                                {
                                    string error = ex.Message;
                                    functionReturnValue = false;
                                }

                                return true;
                            }
                            // The buffer is sized exactly to the announced length. Every chunk
                            // read below is copied into it by the running index j.
                            Session = new byte[queryLen];
                            SessionTemp = new byte[queryLen];
                            // This is float division, so a session under 100 bytes or not a
                            // multiple of 100 still gives about 100 steps at most.
                            bytesPerStep = queryLen / 100f;
                            nextStepByte = bytesPerStep;

                            // The progress bar is reset to a 0 to 100 range through the
                            // Dispatcher. The download loop then adds 1 per step, up to about 100
                            // steps.
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new SendOrPostCallback(delegate
                            {
                                progressBarHome.Value = 0;
                                progressBarHome.Maximum = 100;
                            }), null);
                        }
                    }
                    //end     Get size of stored session///////////////////////////////////////////////////////////////////////
                    i = 0;
                    j = 0;


                    // Each pass sends a data request and copies one chunk. i becomes 1 only when
                    // the device marks a chunk as the last one, so the loop runs until that reply
                    // or until an error returns or throws.
                    while (i == 0)//second loop to get the whole session
                    {
                        // The request bytes are written again on every pass, because the previous
                        // reply overwrote the buffer. Byte 1 set to 1 asks for the next chunk of
                        // data.
                        rxBuf[0] = (byte)'_';
                        rxBuf[1] = 1;//query length
                        rxBuf[2] = 1;
                        rxBuf[3] = 1;
                        rxBuf[4] = 1;
                        rxBuf[5] = 1;
                        fixed (byte* pTx = rxBuf)
                        {
                            int ret;
                            ret = DACommsWrapper._FlashTest(pTx, 6);
                            if (ret != 0)
                            {
                                UpdateInfoWindowText("USB error" + "\r\n");
                                return false;
                            }
                            // Flag 1 here marks the final chunk. Other replies fall to the else
                            // branch below, which copies the chunk and keeps looping. Either way
                            // the reply's byte 1 minus 2 gives the data byte count, and the data
                            // starts at byte 4.
                            if (pTx[3] == 1)//correct response
                            {

                                for (int k = 0; k < pTx[1] - 2; k++)//pTx[1]-2:number of data bytes returned
                                {
                                    // If the device sends more bytes than it announced, this index
                                    // goes past the end of Session. The resulting exception goes
                                    // to the outer catch, which returns false without running the
                                    // device reset.
                                    Session[j] = pTx[k + 4];//pTx[k+4]:first data byte returned
                                    j++;
                                }




                                // After the last chunk the bar is set to full, then switched to
                                // indeterminate while the upload runs, since the upload gives no
                                // progress of its own. Both changes are posted, so they show on
                                // the UI thread after this code moves on.
                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new SendOrPostCallback(delegate
                     {
                         txtBlockHome.Text = "\n" + res_man.GetString("TXT_DOWNLOADING_SESSION_100", cul);
                     }), null);

                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new SendOrPostCallback(delegate
                     {
                         progressBarHome.Value = 100;
                     }), null);

                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new SendOrPostCallback(delegate
                     {
                         progressBarHome.IsIndeterminate = true;
                     }), null);


                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new SendOrPostCallback(delegate
                     {
                         txtBlockHome.Text = "\n" + res_man.GetString("TXT_SENDING_SESSION", cul);
                     }), null);


                                // Setting i ends the while loop after this reply has been handled.
                                i = 1;


                                // Sessions over 2097151 bytes go up in pieces. For example,
                                // 5,000,000 bytes are sent as 2097151, 2097151 and a final 805698
                                // bytes. Only the last piece is sent with the final flag true.
                                if (Session.Count() > 2097151)//2mb
                                {
                                    int index = 0;

                                    // Each pass sends the first 2097151 bytes and replaces Session
                                    // with a new array holding the rest. The loop stops once
                                    // 2097151 bytes or fewer remain, so the tail sent below is
                                    // between 1 and 2097151 bytes.
                                    while (Session.Count() > 2097151)//2mb
                                    {
                                        byte[] bloblimited = new byte[2097151];
                                        Buffer.BlockCopy(Session, 0, bloblimited, 0, 2097151);
                                        // The index returned by each WriteSessionFile call is
                                        // passed into the next one, so the web service gets the
                                        // pieces in order.
                                        index = _WebService.WriteSessionFile(bloblimited, appClass.SerialNumber, index, false);

                                        byte[] blobnew = new byte[Session.Count() - 2097151];
                                        Buffer.BlockCopy(Session, 2097151, blobnew, 0, Session.Count() - 2097151);
                                        Session = blobnew;
                                    }
                                    if (Session.Count() > 0)
                                    {
                                        index = _WebService.WriteSessionFile(Session, appClass.SerialNumber, index, true);
                                    }

                                    // Only the index returned by the last call decides success: a
                                    // value above zero means the upload was accepted.
                                    if (index > 0)
                                    {
                                        functionReturnValue = true;
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new SendOrPostCallback(delegate
                                        {
                                            txtBlockHome.Text = "\n" + res_man.GetString("TXT_SESSION_SENT_OK", cul);
                                        }), null);

                                    }
                                    else
                                    {
                                        functionReturnValue = false;
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new SendOrPostCallback(delegate
                                        {
                                            txtBlockHome.Text = "\n" + res_man.GetString("TXT_SESSION_FAILED", cul);
                                        }), null);
                                    }
                                }
                                else//not more than 2mb can do it in 1 go
                                {
                                    // Sessions of 2097151 bytes or fewer are sent in one call,
                                    // starting at index 0 with the final flag true. A result above
                                    // zero counts as success.
                                    if (_WebService.WriteSessionFile(Session, appClass.SerialNumber, 0, true) > 0)
                                    {
                                        functionReturnValue = true;
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new SendOrPostCallback(delegate
                                        {
                                            txtBlockHome.Text = "\n" + res_man.GetString("TXT_SESSION_SENT_OK", cul);
                                        }), null);

                                    }
                                    else
                                    {
                                        functionReturnValue = false;
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new SendOrPostCallback(delegate
                                        {
                                            txtBlockHome.Text = "\n" + res_man.GetString("TXT_SESSION_FAILED", cul);
                                        }), null);
                                    }
                                }

                            }
                            else//get session until end of session
                            {

                                // Non-final chunks are copied in the same way as the final one,
                                // but they also drive the progress bar.
                                for (int k = 0; k < pTx[1] - 2; k++)
                                {
                                    Session[j] = pTx[k + 4];
                                    j++;
                                    // The progress bar moves one step each time j passes the next
                                    // one-percent mark. For example, a 50000-byte session gives
                                    // bytesPerStep = 500, so steps come at bytes 501, 1001 and so
                                    // on, about 100 in all.
                                    if (j > nextStepByte)
                                    {
                                        // The next threshold moves up by one step's worth of
                                        // bytes. For a 250-byte session bytesPerStep is 2.5, so
                                        // steps come when j passes 2.5, 5.0, 7.5 and so on.
                                        nextStepByte = nextStepByte + bytesPerStep;
                                        System.Single x_1 = 100 * ((System.Single)j / Session.Length);
                                        int Session_Percetage = System.Convert.ToInt32(x_1);
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new SendOrPostCallback(delegate
                                        {
                                        }), null);
                                        // Each step adds 1 to the bar instead of setting it to a
                                        // computed percentage, so the value reached depends on how
                                        // many thresholds were crossed.
                                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new SendOrPostCallback(delegate
                                        {
                                            progressBarHome.Value += 1;
                                        }), null);
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached after an upload or after a failed connection. Both flags are cleared and
                // the device is reset, so the next device call lists and configures it again. If
                // the reset throws, the result becomes false even when the upload succeeded.
                appClass.isListDevicesOK = false;
                appClass.isDAVINAHostConfigureOK = false;
                try
                {
                    DACommsWrapper._ResetDevice();
                }
                catch (Exception ex)
                {
                    string error = ex.Message;
                    functionReturnValue = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the download or the upload, such as an overrun of Session or a
                // web service failure, ends here and gives false.
                string error = ex.Message;
                functionReturnValue = false;
            }
            finally
            {
            }
            return functionReturnValue;
        }


        //  Reads the size of the session stored on the device, -1 if it could not be read
        private unsafe int GetSessionSize()
        {
            byte[] txBuf = new byte[300];
            byte[] tempBytes = new byte[4];
            // -1 is the "not read" result. It is returned when the connection fails, when
            // _FlashTest reports an error or when the reply flag is not 1.
            int sessionSize = -1;
            int j;
            try
            {
                // These are the same list and host-configure retries as in GetSession: up to 101
                // listing attempts, then up to five configure attempts, cached in appClass.
                if (!appClass.isListDevicesOK)
                {
                    if (DACommsWrapper._ListDevices() == 1)
                    {
                        appClass.isListDevicesOK = true;
                    }
                    else
                    {
                        for (j = 0; j < 100; j++)
                        {
                            if (DACommsWrapper._ListDevices() == 1)
                            {
                                appClass.isListDevicesOK = true;
                                break;
                            }
                            Thread.Sleep(250);
                        }
                    }
                }
                if (appClass.isListDevicesOK)
                {
                    if (!appClass.isDAVINAHostConfigureOK)
                    {
                        for (j = 0; j < 5; j++)
                        {
                            if (DACommsWrapper._HostConfigure(0) == 0)
                            {
                                appClass.isDAVINAHostConfigureOK = true;
                                break;
                            }
                            Thread.Sleep(250);
                        }
                    }
                }
                if (appClass.isDAVINAHostConfigureOK)
                {
                    // This is the same size query as in GetSession, with byte 1 set to 0, and the
                    // length is read from reply bytes 4 to 7. No session data is requested.
                    txBuf[0] = (byte)'_';
                    txBuf[1] = 0;
                    txBuf[2] = 1;
                    txBuf[3] = 1;
                    txBuf[4] = 1;
                    txBuf[5] = 1;
                    fixed (byte* pTx = txBuf)
                    {
                        int ret;
                        ret = DACommsWrapper._FlashTest(pTx, 6);
                        // On a USB error the method returns -1 before the reset below, so the
                        // cached connection flags keep their current values.
                        if (ret != 0)
                        {
                            return sessionSize;
                        }
                        if (pTx[3] == 1)//correct response
                        {
                            tempBytes[0] = pTx[4];
                            tempBytes[1] = pTx[5];
                            tempBytes[2] = pTx[6];
                            tempBytes[3] = pTx[7];
                            sessionSize = BytesToInt(tempBytes);
                        }
                    }
                }
                // After a size read, or a failed connection, the flags are cleared and the device
                // is reset. An exception from the reset is swallowed and the size already read is
                // still returned.
                appClass.isListDevicesOK = false;
                appClass.isDAVINAHostConfigureOK = false;
                try
                {
                    DACommsWrapper._ResetDevice();
                }
                catch (Exception ex)
                {
                    string error = ex.Message;
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            return sessionSize;
        }


        //  Converts the bytes returned by the device into a 32 bit int
        public static int BytesToInt(byte[] bytes)
        {
            // The bytes are joined as two-digit uppercase hex, first byte most significant, then
            // parsed as base 16. For example, {0x00, 0x00, 0xC3, 0x50} gives "0000C350", which is
            // 50000.
            string hexString = "";

            for (int i = 0; i < bytes.Length; i++)
            {

                hexString += bytes[i].ToString("X2");
            }
            // Parsing eight hex digits with base 16 fills all 32 bits, so a first byte of 0x80 or
            // more gives a negative int. More than four bytes make the string too long for Int32.
            return Convert.ToInt32(hexString, 16);
        }


        //  This is the important bit where we decide if the user has already GOT the applications...cool no?
        private void ApplicationInfo()
        {
            bool expUpdateBool = false;
            bool expExtrasBool = false;
            string[] txtAppsAvailableToUpdate;
            int item;
            string infoBuffer;
            try
            {
                // Both dates are strings parsed with Convert.ToDateTime. An expiry earlier than
                // the device time shows the expired message and stops here, before any update or
                // trial panel is built. A date that cannot be parsed throws and is swallowed by
                // the catch at the end.
                if (appClass.isSubscriptionReq &&
                    Convert.ToDateTime(appClass.SubscriptionExpiryDate) < Convert.ToDateTime(appClass.DATime))
                {
                    //Display warning that subscription has expired/////////////////////////
                    ClearInfoWindowText();
                    DoEvents();
                    UpdateInfoWindowText(res_man.GetString("TXT_3_YEAR_SUBS_EXPIRED", cul) + "\n" + res_man.GetString("TXT_VISIT_PURCHASE_12_MONTHS_SUBS", cul));

                    expUpdates.Visibility = Visibility.Visible;
                    expUpdates.Content = "\n" + res_man.GetString("TXT_3_YEAR_SUBS_EXPIRED", cul) + "\n\n" + res_man.GetString("TXT_VISIT_PURCHASE_12_MONTHS_SUBS", cul);
                    expUpdates.IsExpanded = true;
                    return;
                }

                // The list-based layout is used only for the DAST512 type, and only when feedback
                // is not being sent. Other devices use the single-version check in the else
                // branch.
                if (appClass.isDAST512 & !appClass.isSendingFeedback)
                {
                    // The trial tab expander is dropped and its grid is cleared before being built
                    // again. The bool returned by CreateTrialApplicationsTabExpander also opens
                    // the trial section below when no selected item is a trial.
                    expTrialApplicationsTab = null;
                    gridTrialApplications.Children.Clear();
                    var isExpanded = CreateTrialApplicationsTabExpander();

                    //  Tell the user what he can update and what he cant....if he has any updates!!

                    txtAppsAvailableToUpdate = new string[lbxAvailable.SelectedItems.Count];
                    item = 0;
                    // Each selected item becomes "Name SelectedVersion". An item counts as a trial
                    // when that text contains "(" + the localized trial word + ":"; otherwise it
                    // counts as an update. The two bools record which kinds are present.
                    for (item = 0; item < lbxAvailable.SelectedItems.Count; item++)
                    {
                        txtAppsAvailableToUpdate[item] = ((AppClass.STApps)lbxAvailable.SelectedItems[item]).Name.ToString() + " " + ((AppClass.STApps)lbxAvailable.SelectedItems[item]).SelectedVersion.ToString();
                        if (txtAppsAvailableToUpdate[item].Contains("(" + res_man.GetString("TXT_TRIAL", cul) + ":"))
                        {
                            expExtrasBool = true;
                        }
                        else
                        {
                            expUpdateBool = true;
                        }
                    }
                    txtBlockHome.Visibility = Visibility.Hidden;
                    item = 0;
                    // The update message has four forms: advanced or basic layout, and one update
                    // or several. The advanced layout also moves focus to the available list so
                    // the user can pick updates.
                    if (expUpdateBool)
                    {
                        expUpdates.Visibility = Visibility.Visible;
                        expUpdates.Content = "\n" + res_man.GetString("TXT_UPDATES_AVAILABLE", cul) + "\n\n";
                        expUpdates.IsExpanded = true;
                        if (appClass.isAdvanced512Form)
                        {
                            if (lbxAvailable.SelectedItems.Count > 1)
                            {
                                ClearInfoWindowText();
                                DoEvents();
                                UpdateInfoWindowText(res_man.GetString("TXT_UPDATES_AVAILABLE", cul) + appClass.currentDevice + res_man.GetString("TXT_SELECT_UPDATES_THEN", cul) + "\n\n" + res_man.GetString("TXT_PLEASE_NO_DISCONNECT", cul));
                            }
                            else
                            {
                                ClearInfoWindowText();
                                DoEvents();
                                UpdateInfoWindowText(res_man.GetString("TXT_UPDATE_AVAIL_TO_YOUR", cul) + appClass.currentDevice + res_man.GetString("TXT_SELECT_UPDATE_THEN", cul) + "\n\n" + res_man.GetString("TXT_PLEASE_NO_DISCONNECT", cul));
                            }
                            lbxAvailable.Focus();
                        }
                        else
                        {
                            if (lbxAvailable.SelectedItems.Count > 1)
                            {
                                ClearInfoWindowText();
                                DoEvents();
                                UpdateInfoWindowText(res_man.GetString("TXT_UPDATES_ARE_AVAILABLE", cul) + appClass.currentDevice + res_man.GetString("TXT_APPS_UPDATE_DEVICE", cul) + "\n\n" + res_man.GetString("TXT_PLEASE_NO_DISCONNECT", cul));
                            }
                            else
                            {
                                ClearInfoWindowText();
                                DoEvents();
                                UpdateInfoWindowText(res_man.GetString("TXT_UPDATE_AVAIL_TO_YOUR", cul) + appClass.currentDevice + res_man.GetString("TXT_APP_UPDATE_DEVICE", cul) + "\n\n" + res_man.GetString("TXT_PLEASE_NO_DISCONNECT", cul));
                            }
                        }
                    }
                    // Trials are shown when a selected item is a trial or when the trial expander
                    // came back expanded. If there are no updates, the updates panel still says
                    // the apps are up to date.
                    if (expExtrasBool || isExpanded)
                    {
                        if (!expUpdateBool)
                        {
                            ClearInfoWindowText();
                            DoEvents();
                            UpdateInfoWindowText(res_man.GetString("TXT_TRIAL_APPS_AVAILABLE", cul) + "\n\n\n");
                            expUpdates.Visibility = System.Windows.Visibility.Visible;
                            expUpdates.Content = "\n" + res_man.GetString("TXT_YOUR", cul) + appClass.currentDevice + res_man.GetString("TXT_APPS_UP_TO_DATE", cul) + "\n";
                            expUpdates.IsExpanded = true;
                        }
                        // expTrialApps is filled only if it exists; the trial tab itself is made
                        // visible either way.
                        if (expTrialApps != null)
                        {
                            expTrialApps.Visibility = System.Windows.Visibility.Visible;
                            expTrialApps.Content = "\n" + res_man.GetString("TXT_TRIAL_APPDOWNLOAD", cul) + "\n\n";
                            expTrialApps.IsExpanded = true;
                        }
                        tabTrialApplications.Visibility = Visibility.Visible;
                    }
                    // With no update and no trial selected, the up-to-date text is also kept in
                    // InfoWindowBuffer, and the trial tab is hidden.
                    if (!(expUpdateBool || expExtrasBool))
                    {
                        appClass.InfoWindowBuffer = res_man.GetString("TXT_YOUR", cul) + appClass.currentDevice + res_man.GetString("TXT_APPS_UP_TO_DATE", cul) + "\n";
                        ClearInfoWindowText();
                        DoEvents();
                        UpdateInfoWindowText(res_man.GetString("TXT_YOUR", cul) + appClass.currentDevice + res_man.GetString("TXT_APPS_UP_TO_DATE", cul) + "\n");
                        expUpdates.Visibility = System.Windows.Visibility.Visible;
                        expUpdates.Content = "\n" + res_man.GetString("TXT_YOUR", cul) + appClass.currentDevice + res_man.GetString("TXT_APPS_UP_TO_DATE", cul) + "\n";
                        expUpdates.IsExpanded = true;
                        tabTrialApplications.Visibility = Visibility.Hidden;
                    }

                    // item was set back to 0 above, so this pass goes through the whole selection
                    // again. Each text goes to the updates expander or the trial expander by the
                    // same trial test, followed by a newline.
                    while (item < lbxAvailable.SelectedItems.Count)
                    {
                        if (!txtAppsAvailableToUpdate[item].Contains("(" + res_man.GetString("TXT_TRIAL", cul) + ":"))
                        {
                            expUpdates.Content += txtAppsAvailableToUpdate[item];
                            if (item < lbxAvailable.SelectedItems.Count)
                            {
                                expUpdates.Content += "\n";
                            }
                        }
                        else
                        {
                            expTrialApps.Content += txtAppsAvailableToUpdate[item];
                            if (item < lbxAvailable.SelectedItems.Count)
                            {
                                expTrialApps.Content += "\n";
                            }
                        }
                        item++;
                    }
                    // Unless trials were chosen, trial items are taken out of the selection. This
                    // test is on the name alone and ignores case.
                    if (!appClass.isTrialSelected)
                    {
                        for (item = 0; item < lbxAvailable.SelectedItems.Count; item++)
                        {
                            if (((AppClass.STApps)lbxAvailable.SelectedItems[item]).Name.ToString().ToLower().Contains("(" + res_man.GetString("TXT_TRIAL", cul).ToLower() + ":"))
                            {
                                lbxAvailable.SelectedItems.RemoveAt(item);
                                // RemoveAt shifts the later items down, so item is set to -1. The
                                // loop's item++ then restarts the scan from 0, and it ends only
                                // after a full pass finds no trial item.
                                item = -1;
                            }
                        }
                    }
                }
                else
                {
                    // For other devices the trial panel is never shown. The expander is created
                    // here if needed so the visibility and content can still be set.
                    if (expTrialApps == null)
                    {
                        expTrialApps = new Expander();
                    }
                    expTrialApps.Visibility = Visibility.Hidden;
                    expTrialApps.Content = string.Empty;
                    tabTrialApplications.Visibility = Visibility.Hidden;
                    if (cbxVersion.Items.Count > 0)
                    {
                        // The first entry of cbxVersion is read as a number and compared with the
                        // device's version. If it is higher, an update to that version is offered,
                        // that entry is selected and focus goes to ReflashBtn.
                        if (Convert.ToInt32(cbxVersion.Items[0]) > appClass.Version)
                        {
                            ClearInfoWindowText();
                            DoEvents();
                            UpdateInfoWindowText(res_man.GetString("TXT_UPDATE_AVAIL_TO_YOUR", cul));
                            expUpdates.Content = "\n" + res_man.GetString("TXT_UPDATE_AVAIL_TO_YOUR", cul);
                        
                                // The application name is added to the message only when the
                                // chosen application matches the one on the device, compared
                                // without regard to case.
                                if (cbxApplications.SelectedValue.ToString().ToLower() == DecodeApp(appClass.Application).ToLower())
                                {
                                    UpdateInfoWindowText(DecodeApp(appClass.Application) + " ");
                                    expUpdates.Content += DecodeApp(appClass.Application) + " ";
                                }

                            UpdateInfoWindowText(res_man.GetString("TXT_SW_TO_VERS", cul) + cbxVersion.Items[0] + res_man.GetString("TXT_CLICK_UPDATE_DEVICE_NO_DIS", cul) +
                                                    "\n\n" + res_man.GetString("TXT_PLEASE_NO_DISCONNECT", cul));
                            expUpdates.Content += res_man.GetString("TXT_SW_TO_VERS", cul) + cbxVersion.Items[0] + ".\n";

                            cbxVersion.SelectedIndex = 0;
                            expUpdates.Visibility = System.Windows.Visibility.Visible;
                            expUpdates.IsExpanded = true;
                            ReflashBtn.Focus();
                        }
                        else
                        {
                            // When no newer version exists and the chosen application matches the
                            // device's, the up-to-date text is shown. It is written again only if
                            // it differs from InfoWindowBuffer, so calling this method again does
                            // not clear and rewrite the same message.
                            if (cbxApplications.SelectedValue.ToString().ToLower() == DecodeApp(appClass.Application).ToLower())
                            {

                                infoBuffer = res_man.GetString("TXT_YOUR", cul) + DecodeApp(appClass.Application) + res_man.GetString("TXT_SOFTWARE_UP_TO_DATE", cul);
                                if (appClass.InfoWindowBuffer != infoBuffer)
                                {
                                    appClass.InfoWindowBuffer = res_man.GetString("TXT_YOUR", cul) + DecodeApp(appClass.Application) + res_man.GetString("TXT_SOFTWARE_UP_TO_DATE", cul);
                                    expUpdates.Content = "\n" + res_man.GetString("TXT_YOUR", cul) + DecodeApp(appClass.Application) + res_man.GetString("TXT_SOFTWARE_UP_TO_DATE", cul);
                                    ClearInfoWindowText();
                                    DoEvents();
                                    UpdateInfoWindowText(res_man.GetString("TXT_YOUR", cul) + DecodeApp(appClass.Application) + res_man.GetString("TXT_SOFTWARE_UP_TO_DATE", cul));
                                }
                                expUpdates.Visibility = System.Windows.Visibility.Visible;
                                expUpdates.IsExpanded = true;
                                // With more than one application listed, a hint about changing
                                // applications is added after the up-to-date text.
                                if (cbxApplications.Items.Count > 1)
                                {
                                    UpdateInfoWindowText("  " + res_man.GetString("TXT_CHANGE_APPLICATIONS", cul));
                                }
                            }
                            else
                            {
                                // A different application is chosen with no newer version listed.
                                // The info text and buffer are cleared and focus moves to
                                // ReflashBtn, ready to flash the chosen application.
                                ClearInfoWindowText();
                                DoEvents();
                                appClass.InfoWindowBuffer = string.Empty;
                                ReflashBtn.Focus();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        /// <summary>
        /// Sends one fixed '^' command to the device, reports a USB error or a non-zero reply flag
        /// in the info window, then resets the device whatever the outcome.
        /// </summary>
        private unsafe void set_apps_inactive()
        {
            int j;
            byte[] txBuf = new byte[300];
            try
            {
                // These are the same list and host-configure retries as in GetSession, so a failed
                // connection skips the command but still reaches the reset below.
                if (!appClass.isListDevicesOK)
                {
                    if (DACommsWrapper._ListDevices() == 1)
                    {
                        appClass.isListDevicesOK = true;
                    }
                    else
                    {
                        for (j = 0; j < 100; j++)
                        {
                            if (DACommsWrapper._ListDevices() == 1)
                            {
                                appClass.isListDevicesOK = true;
                                break;
                            }
                            Thread.Sleep(250);
                        }
                    }
                }
                if (appClass.isListDevicesOK)
                {
                    if (!appClass.isDAVINAHostConfigureOK)
                    {
                        j = 0;
                        if (!appClass.isDAVINAHostConfigureOK)
                        {
                            for (j = 0; j < 5; j++)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }
                                Thread.Sleep(250);
                            }
                        }
                    }
                }
                if (appClass.isDAVINAHostConfigureOK)
                {
                    txBuf = new byte[300];
                    // The command bytes are fixed here; the device writes its reply into the same
                    // buffer.
                    txBuf[0] = (byte)'^';
                    txBuf[1] = 2;
                    txBuf[2] = 0;
                    txBuf[3] = 0;
                    txBuf[4] = 1;
                    txBuf[5] = 0;
                    fixed (byte* pTx = txBuf)
                    {
                        int ret;
                        // A USB error is only reported and does not stop the method. The reply
                        // flag is still read from the buffer afterwards.
                        ret = DACommsWrapper._FlashTest(pTx, 6);
                        if (ret != 0)
                        {
                            UpdateInfoWindowText("USB error" + "\r\n");
                        }
                        // Any non-zero value in reply byte 3 is reported as a failure to set the
                        // apps inactive.
                        if (pTx[3] != 0)
                        {
                            UpdateInfoWindowText("Error setting apps inactive");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
            try
            {
                // This block runs after success, failure or an exception above. The device is
                // reset between two one-second pauses, blocking the calling thread for about two
                // seconds, and both connection flags are cleared so the next call connects again.
                Thread.Sleep(1000);
                DACommsWrapper._ResetDevice();
                appClass.isDAVINAHostConfigureOK = false;
                appClass.isListDevicesOK = false;
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                string error = ex.Message;
            }
        }

        #endregion

        #region  Tab Buttons


        #region  Event Handlers



        /// <summary>
        /// Switches the tab control to the update applications tab.
        /// </summary>
        public void btnGoToUpdateApplications_OnClick(object sender, EventArgs e)
        {
            this.tabUpdateApplications.IsSelected = true;
        }

        /// <summary>
        /// Switches the tab control to the trial applications tab.
        /// </summary>
        public void btnGoToTrialApplications_OnClick(object sender, EventArgs e)
        {
            this.tabTrialApplications.IsSelected = true;
        }



        /// <summary>
        /// Toggles between the advanced and basic 512 layouts. The mode to enter is taken from the
        /// button's current caption.
        /// </summary>
        private void btnAdvancedBasic_OnClick(object sender, EventArgs e)
        {

            ClearInfoWindowText();
            DoEvents();

            // The caption is compared with the localized "advanced" text, ignoring case. A match
            // turns on the advanced layout, clears the selection unless trials were chosen,
            // enables the list and add, remove and reset buttons, and disables ReflashBtn until
            // something is picked.
            if (btnAdvancedBasic.Content.ToString().ToLower() == res_man.GetString("TXT_ADVANCED", cul).ToLower())
            {
                appClass.isAdvanced512Form = true;
                if (!appClass.isTrialSelected)
                {
                    btnResetSelection_Click(this, null);
                }
                UpdateFormFor512Advanced();
                ReflashBtn.IsEnabled = false;
                lbxAssigned.IsEnabled = true;
                lbxAvailable.IsEnabled = true;
                btnAdd.IsEnabled = true;
                btnResetSelection.IsEnabled = true;
                btnRemove.IsEnabled = true;
            }
            else
            {
                // Any other caption returns to the basic layout and loads the applications again.
                // ReflashBtn stays disabled until later code enables it.
                appClass.isAdvanced512Form = false;
                UpdateFormFor512Basic();
                GetApplications();
                ReflashBtn.IsEnabled = false;
            }

        }
        #endregion


        #endregion
    }
}
