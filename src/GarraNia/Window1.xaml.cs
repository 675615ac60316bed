/*
 * Runs this window's reflash work for two kinds of device. The single-image path erases the
 * device, downloads the image, verifies it and restarts the device. The 512 path removes queued
 * apps, flashes each selected app, then flashes extra data sets and text before reconnecting.
 * ReflashBtn_Click locks the UI, sets appClass.isReflashing and starts a BackgroundWorker; the
 * matching DoWork method makes the device and web-service calls off the UI thread, and
 * RunWorkerCompleted unlocks the UI again. Shared state, such as the current application name, the
 * S19 text and the text-update flags, lives in appClass and is set in sequence before each later
 * call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Data;
using FTD2XX_NET;
using System.Threading;
using System.Linq;
using System.Xml.Linq;

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window,IProgressContext
    {
        #region Member
        /// <summary>
        /// Reads the firmware catalogue from an XML file and maps each APPLICATION element, at any
        /// depth, to a DACANFirmware with five string attributes. Any failure, such as a missing
        /// file or a missing attribute (Attribute returns null, so .Value throws), lands in the
        /// catch, and only its message is appended to the text box with a newline.
        /// </summary>
        public void LoadDACANFirmware()
        {
            
            // A relative path, so it resolves against the process's current working directory.
            var FileName = @".\XML\FlashApps.xml";
            try
            {
                var doc = XDocument.Load(FileName);
                // ToList runs the query here, so an attribute error is raised inside this try
                // block and not on a later enumeration.
                var firmwareList = doc.Descendants("APPLICATION").Select(application => new DACANFirmware()
                {
                    Name = application.Attribute("name").Value,
                    Description = application.Attribute("description").Value,
                    File = application.Attribute("file").Value,
                    ReleaseDate = application.Attribute("releasedate").Value,
                    Comments = application.Attribute("comments").Value
                }).ToList();

            }
            catch (Exception ex)
            {
                textBox1.AppendText(ex.Message + "\n");
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Loads the firmware catalogue when pressed; any load error shows up in textBox1.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            LoadDACANFirmware();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            
            this.Close();
        }

        private void button3_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Private_Methods
        /// <summary>
        /// Starts a reflash. For a 512 device it may first build the selection automatically. In
        /// both branches it then disables the controls that could change the selection or start
        /// another run, sets appClass.isReflashing, loads the S19 file through
        /// GetApplicationS19File and launches a fresh BackgroundWorker. The controls come back in
        /// the matching RunWorkerCompleted handler.
        /// </summary>
        private void ReflashBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reflash button click event trigger
            if (appClass.isDAST512)
            {
                // Automatic selection runs only on the basic form and only when this is not an
                // auto-update trial run; otherwise the existing selection is used as it stands.
                if (!appClass.isAdvanced512Form)
                {
                    if (!appClass.isAutoUpdateTrial)
                    {
                        //If user uses basic form, this code will execute
                        btnAdvancedBasic.IsEnabled = false;

                        //Add Available Apps to textbox.
                        AddAvailableApps();

                        //Add Assigned Apps to textbox
                        Select512Applications();

                        //Selecting Applications..
                        AppClass.STApps j2534App = new AppClass.STApps();
                        // Each available app is matched by Name against every assigned app.
                        // Matched or not, an app with a non-null name is selected using its first
                        // version entry. Any app whose name contains "2534" is held back and added
                        // after the loop, so it ends up last in the selection.
                        for (int i = 0; i < lbxAvailable.Items.Count; i++)
                        {
                            AppClass.STApps stA = (AppClass.STApps)(lbxAvailable.Items[i]); //Available List
                            Boolean Found = false;
                            for (int index = 0; index < lbxAssigned.Items.Count; index++)
                            {
                                AppClass.STApps stB = (AppClass.STApps)(lbxAssigned.Items[index]); //Assigned List


                                // Null names never match, so an unnamed item passes both this
                                // branch and the not-found branch and stays unselected.
                                if (stA.Name == stB.Name && stA.Name != null && stB.Name != null)
                                {


                                    Found = true;
                                    // Version strings carry a one-character prefix that Remove(0,
                                    // 1) drops before parsing. For example, "V12" gives 12, and
                                    // SelectedVersion becomes "V12" again. Text that is not a
                                    // number after the first character makes Convert.ToInt32
                                    // throw.
                                    int AvailableVersion = Convert.ToInt32(stA.Version[0].Remove(0, 1));
                                    int AssignedVersion = Convert.ToInt32(stB.Version512.Remove(0, 1));
                                    stA.SelectedVersion = "V" + AvailableVersion.ToString();


                                    //If App is 2534, select it last.
                                    if (stA.Name.ToLower().Contains("2534"))
                                    {
                                        // Only one 2534 app is kept; a later match replaces an
                                        // earlier one.
                                        j2534App = stA;
                                    }
                                    else
                                    {
                                        lbxAvailable.SelectedItems.Add(stA);
                                    }
                                }
                            }

                            //If Not Found
                            if (Found == false && stA.Name != null)
                            {
                                // An app with no assigned counterpart gets its first listed
                                // version unchanged, prefix included.
                                stA.SelectedVersion = stA.Version[0].ToString();

                                //If App is 2534, select it last.
                                if (stA.Name.ToLower().Contains("2534"))
                                {
                                    j2534App = stA;
                                }
                                else
                                {
                                    lbxAvailable.SelectedItems.Add(stA);
                                }
                            }
                        }
                        //Add 2534 app last..
                        if (j2534App.avid != null)
                        {
                            // The avid check shows whether the loop replaced the placeholder
                            // created before it; only then is the held-back 2534 app appended.
                            lbxAvailable.SelectedItems.Add(j2534App);
                        }

                        //Remove Trial Applications
                        if (!appClass.isTrialSelected)
                        {
                            // When trial apps are not wanted, selected items are dropped if their
                            // name contains "(" followed by the localized trial word and a colon,
                            // compared in lower case. For example, with the trial word "Trial",
                            // "Diag (Trial: 30)" is removed.
                            for (int i = 0; i < lbxAvailable.SelectedItems.Count; i++)
                            {
                                if (((AppClass.STApps)lbxAvailable.SelectedItems[i]).Name.ToString().ToLower().Contains("(" + res_man.GetString("TXT_TRIAL", cul).ToLower() + ":"))  //returns selected items
                                {
                                    lbxAvailable.SelectedItems.RemoveAt(i);
                                    // After RemoveAt the remaining items shift down, so the index
                                    // is set to -1 and the loop's increment restarts the scan at
                                    // 0. The loop ends only after a full pass removes nothing.
                                    i = -1;
                                }
                            }
                        }

                        // Hands the selection built above to the add handler with null event args,
                        // the same handler the add button uses.
                        btnAdd_Click(this, null);
                    }
                }
                // From here both 512 forms follow one path: the auto-update trial flag is cleared
                // and every control that edits the selection is disabled for the run.
                appClass.isAutoUpdateTrial = false;
                ReflashBtn.IsEnabled = false;
                lbxAssigned.IsEnabled = false;
                lbxAvailable.IsEnabled = false;
                btnAdd.IsEnabled = false;
                btnResetSelection.IsEnabled = false;
                btnRemove.IsEnabled = false;
                btnAdvancedBasic.IsEnabled = false;
                btnEna.IsEnabled = false;

                // isReflashing stays true until the completed handler clears it.
                appClass.isReflashing = true;
                textBox1.Clear();
                cbxApplications.IsEnabled = false;
                cbxVersion.IsEnabled = false;
                // Called on the UI thread before the worker starts.
                GetApplicationS19File();
                appClass.isValidationBuild = false;

                SelectFirmware_Btn.IsEnabled = false;
                button3.IsEnabled = false;
                GetFirmwareBtn.IsEnabled = false;
                button1.IsEnabled = false;

                // A new worker is made on each click. Because it is created on the UI thread, its
                // RunWorkerCompleted handler also runs on the UI thread and can touch controls
                // directly.
                BworkerThread512 = new BackgroundWorker();
                BworkerThread512.WorkerSupportsCancellation = true;
                BworkerThread512.DoWork += new DoWorkEventHandler(this.BworkerThread512_DoWork);
                BworkerThread512.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BworkerThread512_RunWorkerCompleted);
                BworkerThread512.RunWorkerAsync();
            }
            else
            {
                ReflashBtn.IsEnabled = false;
                appClass.isReflashing = true;
                textBox1.Clear();
                cbxApplications.IsEnabled = false;
                cbxVersion.IsEnabled = false;
                GetApplicationS19File();
                appClass.isValidationBuild = false;
                // A validation build is flagged when the selected application's text contains
                // "VALIDATION" in upper case; the match is case-sensitive.
                if (cbxApplications.SelectedItem.ToString().Contains("VALIDATION"))
                {
                    appClass.isValidationBuild = true;
                }
                SelectFirmware_Btn.IsEnabled = false;
                button3.IsEnabled = false;
                GetFirmwareBtn.IsEnabled = false;
                button1.IsEnabled = false;
                // This branch creates its own worker without cancellation support and wires the
                // single-image DoWork and completion handlers to it.
                BworkerThread = new BackgroundWorker();

                BworkerThread.DoWork += new DoWorkEventHandler(this.BworkerThread_DoWork);
                BworkerThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BworkerThread_RunWorkerCompleted);
                BworkerThread.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on the UI thread after the single-image worker ends, whatever the outcome, and
        /// restores the controls disabled by the click. It clears isReflashing, resets the progress
        /// bar through the dispatcher and refreshes the device information before re-enabling the
        /// two combo boxes.
        /// </summary>
        private void BworkerThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Re-enable all Buttons & Combo Boxes on UI
            SelectFirmware_Btn.IsEnabled = true;
            button3.IsEnabled = true;
            ReflashBtn.IsEnabled = true;
            appClass.isReflashing = false;
            GetFirmwareBtn.IsEnabled = true;
            button1.IsEnabled = true;
            this.Dispatcher.BeginInvoke(
                      DispatcherPriority.Background,
                      new SendOrPostCallback(delegate
                      {
                          progressBar1.Value = 0;
                      }), null);

            // Passes this window as the sender, with null args, to the device-info handler.
            UpdateDeviceInfo(this, null);
            cbxApplications.IsEnabled = true;
            cbxVersion.IsEnabled = true;
        }

        /// <summary>
        /// Flashes one image in a fixed order: wait for the device, configure the host, read the
        /// device firmware number, erase, send the S19 data, review it, reflash if needed, wait,
        /// reset and reconnect. Each step runs only if the one before it succeeded, and a failure
        /// writes one failed line to the info window. The reset in the try block near the end runs
        /// on every path.
        /// </summary>
        private void BworkerThread_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs under the BackGround Worker
            bool isOK = false;


            //Waits for device comms
            for (int i = 0; i < 20; i++)
            {
                // Polls up to 20 times with 250 ms pauses, about five seconds in all; a return of
                // 1 counts as success.
                if (DACommsWrapper._ListDevices() == 1)
                {
                    isOK = true;
                    break;
                }
                else
                {
                    System.Threading.Thread.Sleep(250);
                }
            }
            //If device comms

            if (isOK)
            {
                isOK = false;
                // Host configuration is tried up to 10 times, 500 ms apart; a return of 0 means
                // success.
                for (int i = 0; i < 10; i++)
                {
                    if (DACommsWrapper._HostConfigure(0) == 0)
                    {
                        isOK = true;
                        break;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(500);
                    }
                }
                if (isOK)
                {
                    this.ClearInfoWindowText();
                    DoEvents();
                    this.UpdateInfoWindowText(res_man.GetString("TXT_PLEASE_ENSURE_NOT_DISCO", cul));
                    // The firmware number is read before the erase; later it decides whether the
                    // extra reflash call is made.
                    int DavinaFirmware = DACommsWrapper._GetDavinaFirmwareNo();
                    GetDACANApplicationSW();
                    GetApplicationSwFromS19();
                    this.UpdateInfoWindowText("\n" + res_man.GetString("TXT_ERASING_DEVICE_PLEASE_WAIT", cul));
                    // The worker thread may not touch the progress bar directly, so the
                    // indeterminate state is switched on and off through the dispatcher around the
                    // blocking erase call.
                    this.Dispatcher.BeginInvoke(
                                  DispatcherPriority.Background,
                                  new SendOrPostCallback(delegate { progressBar1.IsIndeterminate = true; }), null);
                    int iRes = DACommsWrapper._FlashFullErase();
                    this.Dispatcher.BeginInvoke(
                                  DispatcherPriority.Background,
                                  new SendOrPostCallback(delegate { progressBar1.IsIndeterminate = false; }), null);
                    // Make sure that the erase was OK
                    if (iRes == 0)
                    {
                        this.UpdateInfoWindowText(res_man.GetString("TXT_OK", cul) + "\r\n");
                        this.UpdateInfoWindowText(res_man.GetString("TXT_TRANSFERRING_SW", cul));
                        // SendS19 returns a bool, and only true leads on to verification.
                        bool SentOK = SendS19(FirmwareName);  
                        // Transferred S19 - now check if the data was sent to device OK
                        if (SentOK)
                        {
                            this.UpdateInfoWindowText(res_man.GetString("TXT_OK", cul) + "\r\n");
                            this.UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING_SW", cul));
                            iRes = DACommsWrapper._S19FlashReview();  // Verify downloaded data
                            if (iRes == 0)
                            {
                                // For firmware numbers below 19, _S19ReFlash is also called and
                                // its result replaces iRes; from 19 upward the review result
                                // stands alone. For example, firmware 18 with a failed reflash
                                // prints a failed line and skips the wait below.
                                if (DavinaFirmware < 19)
                                {
                                    iRes = DACommsWrapper._S19ReFlash();
                                    if (iRes == 0)
                                    {
                                        this.UpdateInfoWindowText(res_man.GetString("TXT_OK", cul) + "\r\n");
                                    }
                                    else
                                    {
                                        this.UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                    }
                                }
                                else
                                {
                                    this.UpdateInfoWindowText(res_man.GetString("TXT_OK", cul) + "\r\n");
                                }
                                // iRes is 0 here only when the review succeeded and, on older
                                // firmware, the reflash succeeded too.
                                if (iRes == 0)
                                {
                                    this.UpdateInfoWindowText("Updating device software. Please wait...");
                                    // Resets the bar and sets its maximum to 20 before the timed
                                    // wait below.
                                    this.Dispatcher.BeginInvoke(
                                    DispatcherPriority.Background,
                                    new SendOrPostCallback(delegate
                                    {
                                        progressBar1.Value = 0;
                                        progressBar1.Maximum = 20;
                                    }), null);

                                    // i runs from 0 through 25, so the loop makes 26 one-second
                                    // passes and posts one progress step per pass while the device
                                    // updates itself.
                                    for (int i = 0; i <= 25; i++)
                                    {
                                        System.Threading.Thread.Sleep(1000);
                                        this.Dispatcher.BeginInvoke(
                                        DispatcherPriority.Background,
                                        new SendOrPostCallback(delegate
                                        {
                                            progressBar1.Value = progressBar1.Value + 1;
                                        }), null);
                                    }
                                    // After the wait, the device is reset and given 2 seconds
                                    // before reconnection starts.
                                    DACommsWrapper._ResetDevice();
                                    System.Threading.Thread.Sleep(2000);
                                    this.UpdateInfoWindowText(res_man.GetString("TXT_OK", cul) + "\r\n");
                                    for (int i = 0; i < 50; i++)
                                    {
                                        // Reconnection through SetFTDI with the current
                                        // application and version is tried up to 50 times, 250 ms
                                        // apart, about 12.5 seconds. Failing every attempt is not
                                        // reported.
                                        if (SetFTDI(appClass.Application, appClass.Version,true))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(250);
                                        }
                                    }
                                    // isFirstConnection is set after a further 4-second pause.
                                    System.Threading.Thread.Sleep(4000);
                                    isFirstConnection = true;
                                }
                            }
                            else
                            {
                                this.UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                            }
                        }
                        else
                        {
                            this.UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                        }
                    }
                    else
                    {
                        this.UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                    }
                }
                else
                {
                    // A host configuration failure is reported only while appClass.isConnected is
                    // true; otherwise nothing is written.
                    if (appClass.isConnected)
                    {
                        this.UpdateInfoWindowText(res_man.GetString("TXT_CONNECTION_FAILED", cul) + "\r\n\r\n" + res_man.GetString("TXT_USB_ONLY", cul));
                    }
                }
            }
            else
                this.UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE", cul) + "\r\n");
            
            // This reset runs on every path, failures included, and any exception it throws is
            // caught and dropped.
            try
            {
                DACommsWrapper._ResetDevice();
            }
            catch(Exception ex)
            {  string s = ex.Message;
            }

            


            // && binds tighter than ||, so this test is true when the host name contains
            // "flashstation10", or when the host name contains "update" and the domain check also
            // passes.
            if (appClass.hostname.ToLower().Contains("flashstation10") || appClass.hostname.ToLower().Contains("update") && appClass.domain.ToLower().Contains("factory-domain.example"))
            {
                appClass.isDeviceUpdating = false;
                appClass.isDeviceUpdated = true;
                // The sound file is named from the host name's last two characters: a host ending
                // in "07" plays 07.wav from the Windows media folder. Any name that passes the
                // test above holds at least six characters, so Substring has room.
                String _fileName = "c:\\windows\\media\\" + appClass.hostname.Substring(appClass.hostname.Length - 2, 2) + ".wav";
                System.Media.SoundPlayer _Player = new System.Media.SoundPlayer(_fileName);
                _Player.Play();
            }

        }

        /// <summary>
        /// Runs on the UI thread after the 512 worker ends. It calls Bworker512EnableForm with
        /// false and then with true, pumping events after each call, clears isReflashing and resets
        /// the progress bar through the dispatcher.
        /// </summary>
        private void BworkerThread512_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {// Re-enable all Buttons & Combo Boxes on UI
            Bworker512EnableForm(false);
            DoEvents();
            appClass.isReflashing = false;
            this.Dispatcher.BeginInvoke(
            DispatcherPriority.Background,
            new SendOrPostCallback(delegate
            {
                progressBar1.Value = 0;
            }), null);

            
            Bworker512EnableForm(true);
            DoEvents();
        }

        /// <summary>
        /// Performs a 512 update in stages. It resets the per-run flags, removes apps queued for
        /// deletion, puts menu apps first and flashes each selected app with its versions. It then
        /// flashes session, platform XML, PDI+ and air compressor data when flagged, updates text,
        /// and finally resets, reconnects and cycles the USB port. State passes between stages
        /// through appClass; for example, currentApplication and S19File are set before each flash
        /// call.
        /// </summary>
        private void BworkerThread512_DoWork(object sender, DoWorkEventArgs e)
        {
            // Any exception here ends the run with a failure line in the info window. The
            // completed handler then runs as normal and re-enables the form.
            try
            {
                //Runs Under BackGroundWorker
                Bworker512EnableForm(false);
                // These flags start each run cleared. The flashing loop sets them from the app
                // names, and the later text and data stages read them.
                appClass.text.isMenuTextUpdateReq = false;
                appClass.text.isDTCTextUpdateReq = false;
                appClass.text.isAppTextUpdateReq = false;
                appClass.text.isLiveDataTextUpdateReq = false;
                appClass.MenuAppVersion = 0;
                appClass.isServiceMenuApp = false;
                appClass.isChinese = false;
                appClass.isPDIPlus = false;
                appClass.isAirCompRep = false;
                ClearInfoWindowText();
                DoEvents();
                this.UpdateInfoWindowText(res_man.GetString("TXT_PLEASE_ENSURE_NOT_DISCO", cul) + "\n");

                //Code to delete unwanted apps
                bool isRemovalFailed = false;
                // Deletions happen before flashing. If the device drops its connection, the
                // deletion loop stops and removal is marked as failed.
                if (appClass.apps512ForDeletion != null)
                {
                    foreach (KeyValuePair<String, AppClass.App> app in appClass.apps512ForDeletion)
                    {
                        if (appClass.isConnected)
                        {
                            appClass.currentApplication = app.Key;
                            // Apps whose name contains "menu app" are never deleted here; every
                            // other queued app has each of its versions removed.
                            if (!app.Key.ToLower().Contains("menu app"))
                            {
                                foreach (KeyValuePair<String, AppClass.App.AppVers> appver in app.Value.appver)
                                {
                                    appClass.S19File = String.Empty;
                                    try
                                    {
                                        // Download errors are swallowed, and the empty-S19 check
                                        // below then reports a failure for that version.
                                        appClass.S19File = _WebService.GetAppS19Data(appver.Value.avid);
                                    }
                                    catch (Exception ex)
                                    {
                                        String err = ex.Message;
                                    }
                                    if (appClass.S19File != String.Empty)
                                    {
                                        int startAddress;
                                        // The start address is read from the S19 text.
                                        // IndexOf("S", 1) finds the first "S" after position 0,
                                        // and a 4-digit hex field begins 30 characters past it.
                                        // For example, if that "S" is at position 20, characters
                                        // 50 to 53 are read, and "8000" parses to 32768.
                                        startAddress = int.Parse(appClass.S19File.Substring(appClass.S19File.IndexOf("S", 1) + 30, 4), System.Globalization.NumberStyles.HexNumber);

                                        this.UpdateInfoWindowText(res_man.GetString("TXT_REMOVING", cul) + appClass.currentApplication + res_man.GetString("TXT_REMOVING_PLEASE_WAIT", cul));
                                        int iRes = Delete512App(startAddress);
                                        if (iRes == 0)
                                        {
                                            // After a successful delete the worker waits 2.5
                                            // seconds before reporting OK; after a failed one it
                                            // waits 0.5 seconds.
                                            System.Threading.Thread.Sleep(2500);
                                            this.UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");

                                        }
                                        else
                                        {
                                            System.Threading.Thread.Sleep(500);

                                            this.UpdateInfoWindowText("  " + res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                            isRemovalFailed = true;
                                        }


                                    }
                                    else
                                    {
                                        this.UpdateInfoWindowText(res_man.GetString("TXT_REMOVING", cul) + appClass.currentApplication + res_man.GetString("TXT_REMOVING_PLEASE_WAIT", cul) + "  " + res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                        isRemovalFailed = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            this.UpdateInfoWindowText("\n\n" + res_man.GetString("TXT_DEVICE_DISCONNECTED", cul) + "\n");
                            isRemovalFailed = true;
                            break;
                        }
                    }
                }
                // Move menu application to the start of collection if it was selected
                Dictionary<String, AppClass.App> orderedApps512 = new Dictionary<string, AppClass.App>();
                // Builds a new dictionary holding keys that contain "menu" first, then the rest.
                // apps512 is replaced only when at least one menu key exists; otherwise it is left
                // as it was.
                foreach (KeyValuePair<String, AppClass.App> app in appClass.apps512)
                {
                    if (app.Key.ToLower().Contains("menu"))
                    {
                        orderedApps512.Add(app.Key, app.Value);
                    }
                }
                if (orderedApps512.Count > 0)
                {
                    foreach (KeyValuePair<String, AppClass.App> app in appClass.apps512)
                    {
                        if (!app.Key.ToLower().Contains("menu"))
                        {
                            orderedApps512.Add(app.Key, app.Value);
                        }
                    }
                    appClass.apps512 = orderedApps512;
                }

                Boolean isPDX1Applicable = false;
                int Device_FW_Ver = 0;
                // The web service's menu version for this serial number and device gives the first
                // PDX1 decision: above 7 on an isBRATAVIK device. A service menu app flashed below
                // can change it.
                Device_FW_Ver = _WebService.GetMenuVersionByProduct(appClass.SerialNumber, appClass.DeviceID);
                if (Device_FW_Ver > 7 && appClass.isBRATAVIK)
                {
                    isPDX1Applicable = true;
                }
                // Reflash code
                int appsProcessed = 0;
                if (appClass.apps512 != null)
                {
                    // Each app is handled only while appClass.isConnected is true. The first
                    // disconnection prints a message and ends the loop, so later apps are not
                    // flashed.
                    foreach (KeyValuePair<String, AppClass.App> app in appClass.apps512)
                    {
                        if (appClass.isConnected)
                        {
                            if (app.Value.isSelectedForUpdate)
                            {
                                // appsProcessed counts selected apps processed so far. Only the first one
                                // gets isEraseSPI, so SPI is erased once per run.
                                if (appsProcessed == 0)
                                {
                                    appClass.isEraseSPI = true;
                                }
                                else
                                {
                                    appClass.isEraseSPI = false; // only erase SPI once
                                }
                                appClass.currentApplication = app.Key;
                                // A menu app requests menu text; any other app requests both app
                                // and menu text. On the basic form, flashing a menu app first
                                // clears the product's recorded apps and versions on the web
                                // service.
                                if (app.Key.ToLower().Contains("menu app"))
                                {
                                    appClass.isMenuApplication = true;
                                    appClass.text.isMenuTextUpdateReq = true;
                                    if (!appClass.isAdvanced512Form)
                                    {
                                        _WebService.ClearAppAndVersionByProduct(appClass.SerialNumber, appClass.DeviceID);
                                    }
                                }
                                else
                                {
                                    appClass.isMenuApplication = false;
                                    appClass.text.isAppTextUpdateReq = true;
                                    appClass.text.isMenuTextUpdateReq = true;
                                }
                                // Keywords in the name add text requests: "dtc" asks for DTC and
                                // live data text, "eobd" for DTC text and "live" for live data
                                // text.
                                if (app.Key.ToLower().Contains("dtc"))
                                {
                                    appClass.text.isDTCTextUpdateReq = true;
                                    appClass.text.isLiveDataTextUpdateReq = true;
                                }
                                if (app.Key.ToLower().Contains("eobd"))
                                {
                                    appClass.text.isDTCTextUpdateReq = true;
                                }
                                if (app.Key.ToLower().Contains("live"))
                                {
                                    appClass.text.isLiveDataTextUpdateReq = true;
                                }
                                foreach (KeyValuePair<String, AppClass.App.AppVers> appver in app.Value.appver)
                                {
                                    appClass.S19File = String.Empty;
                                    // The S19 download is tried up to 10 times. An empty result
                                    // waits one second before the next try, while an exception
                                    // moves straight to the next try with no pause.
                                    for (int rep = 0; rep < 10; rep++)
                                    {
                                        try
                                        {
                                            appClass.S19File = _WebService.GetAppS19Data(appver.Value.avid);
                                            if (appClass.S19File != String.Empty)
                                            {
                                                break;
                                            }
                                            else
                                            {
                                                System.Threading.Thread.Sleep(1000);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            String err = ex.Message;
                                        }
                                    }
                                    // When all ten tries return empty, this version is skipped
                                    // and a failure line is written.
                                    if (appClass.S19File != String.Empty)
                                    {
                                        // The version dictionary key must parse as an integer; it
                                        // becomes appClass.Version for the flash.
                                        appClass.Version = System.Convert.ToInt32(appver.Key);
                                        if (appClass.S19File != String.Empty)
                                        {
                                            // With RTC support, set_apps_inactive runs once,
                                            // before the first non-menu app; after that,
                                            // isInactive blocks any repeat, including the later
                                            // call that follows a menu flash.
                                            if (!appClass.isInactive && !appClass.currentApplication.ToLower().Contains("menu") && appClass.isRTCSupported)
                                            {
                                                set_apps_inactive();
                                                appClass.isInactive = true;
                                            }
                                            // These exact lower-case names switch on the PDI+ and
                                            // air compressor stages after the loop, and a name
                                            // containing "zn]" sets isChinese for the text stage.
                                            if (app.Key.ToLower() == "pdi+")
                                            {
                                                appClass.isPDIPlus = true;
                                            }
                                            if (app.Key.ToLower() == "air compressor replacement")
                                            {
                                                appClass.isAirCompRep = true;
                                            }
                                            if (app.Key.ToLower().Contains("zn]"))
                                            {
                                                appClass.isChinese = true;
                                            }

                                            // Only these four exact menu names mark a service menu
                                            // app. Such an app records its menu version and
                                            // switches on multi-language text.
                                            if (app.Key.ToLower() == "menu application" || app.Key.ToLower() == "menu application [dev]"
                                                || app.Key.ToLower() == "menu application [turkish]" || app.Key.ToLower() == "menu application [bratavik sst]")
                                            {
                                                appClass.isServiceMenuApp = true;
                                                appClass.MenuAppVersion = System.Convert.ToInt32(appver.Value.VersionNumber);
                                                // A menu app above version 7 on an BRATAVIK device
                                                // sets PDX1. Any other menu version clears it,
                                                // overriding the value first taken from the web
                                                // service.
                                                if (appClass.MenuAppVersion > 7 && appClass.isBRATAVIK)
                                                {
                                                    isPDX1Applicable = true;
                                                }
                                                else
                                                {
                                                    isPDX1Applicable = false;
                                                }
                                                appClass.isMultiLanguage = true;
                                            }

                                            // A trial app is flashed only when PDX1 applies; every
                                            // non-trial app is flashed. The trial test looks for
                                            // the localized trial word anywhere in the lower-cased
                                            // name.
                                            if (!(appClass.currentApplication.ToLower().Contains(res_man.GetString("TXT_TRIAL", cul).ToLower()) && !isPDX1Applicable))
                                            {
                                                if (Flash(s19Type.s19))
                                                {
                                                    if (!appClass.isInactive && appClass.currentApplication.ToLower().Contains("menu") && appClass.isRTCSupported)
                                                    {
                                                        set_apps_inactive();
                                                        appClass.isInactive = true;
                                                    }
                                                    int startAddress;
                                                    // The same start-address read as in the deletion
                                                    // stage, here taken from the app just flashed.
                                                    startAddress = int.Parse(appClass.S19File.Substring(appClass.S19File.IndexOf("S", 1) + 30, 4), System.Globalization.NumberStyles.HexNumber);
                                                    int trial = 1;
                                                    bool isStatus = false;
                                                    // DBNull.Value.Equals is true only for DBNull, so a
                                                    // database null is ruled out before the -1 check.
                                                    // For example, a trial of 30 gives
                                                    // Set512Status(address, true, 30, false), while -1
                                                    // gives (address, false, 1, false).
                                                    if (!DBNull.Value.Equals(app.Value.trial))
                                                    {
                                                        if (app.Value.trial != -1)
                                                        {
                                                            isStatus = true;
                                                            trial = app.Value.trial;
                                                        }
                                                    }
                                                    Set512Status(startAddress, isStatus, trial, false);
                                                    DataView theView = null;
                                                    DataTable theTable = null;
                                                    // Strips the " (" and trial-word suffix before
                                                    // reporting to the web service. With the trial word
                                                    // "Trial", "Diag (Trial: 30)" is stored as "Diag".
                                                    if (appClass.currentApplication.ToLower().Contains(" (" + res_man.GetString("TXT_TRIAL", cul).ToLower()))
                                                    {
                                                        appClass.currentApplication = appClass.currentApplication.Substring(0, appClass.currentApplication.ToLower().IndexOf(" (" + res_man.GetString("TXT_TRIAL", cul).ToLower()));
                                                    }
                                                    // Records the flashed app and version against the
                                                    // serial number and device ID. Each step of the
                                                    // dataset, table and view chain is null-checked
                                                    // before any row is read.
                                                    DataSet ds = _WebService.SetAppAndVersionByProduct(appClass.SerialNumber, appClass.DeviceID, appClass.currentApplication, System.Convert.ToInt32(appver.Value.VersionNumber));
                                                    if (ds != null) theTable = ds.Tables[0];
                                                    if (theTable != null) theView = theTable.DefaultView;
                                                    if (theView != null)
                                                    {
                                                        foreach (DataRowView r in theView)
                                                        {
                                                            String csc = r[0].ToString();
                                                        }
                                                    }

                                                }
                                                else
                                                {
                                                    // A failed flash prints a message here only when the
                                                    // device has disconnected.
                                                    if (!appClass.isConnected)
                                                    {
                                                        this.UpdateInfoWindowText(res_man.GetString("TXT_DEVICE_DISCONNECTED", cul) + "\n");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.UpdateInfoWindowText(res_man.GetString("TXT_UPDATING", cul) + appClass.currentApplication + res_man.GetString("TXT_SW_PLEASE_WAIT", cul) + "  " + res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                    }
                                }
                                // After a menu app, isDAVINAHostConfigureOK is cleared, so the
                                // device reset at the end of the run is skipped.
                                if (app.Key.ToLower().Contains("menu app"))
                                {
                                    appClass.isDAVINAHostConfigureOK = false;
                                }
                                // The count includes selected apps whose download or flash failed.
                                // It drives isEraseSPI and the removal-success check.
                                appsProcessed++;
                            }
                        }
                        else
                        {
                            this.UpdateInfoWindowText("\n\n" + res_man.GetString("TXT_DEVICE_DISCONNECTED", cul) + "\n");
                            break;
                        }
                    }
                    if (appClass.text.isMenuTextUpdateReq && appClass.isServiceMenuApp)
                    {
                        // Session data and the platform XML are flashed only when a service menu
                        // app was flashed and one of these holds: its version is above 7, or the
                        // device is DA-ID or BRATAVIK SST.
                        if (appClass.MenuAppVersion > 7 || appClass.currentDevice.ToLower() == "da-id" || appClass.currentDevice.ToLower().Contains("bratavik sst"))
                        {
                            this.UpdateInfoWindowText(res_man.GetString("TXT_ERASING_SESSION_DATA", cul));
                            // Erase session
                            Boolean isErased = false;
                            int iRetrycnt = 0;
                            try
                            {
                                while (!isErased)
                                {
                                    // EraseSession is tried at most three times. "Failed" is
                                    // printed when all three fail.
                                    if (iRetrycnt > 2)
                                    {
                                        break;
                                    }
                                    isErased = EraseSession(this, null);
                                    iRetrycnt++;
                                }
                                this.UpdateInfoWindowText("  " + (isErased ? res_man.GetString("TXT_OK", cul) : res_man.GetString("TXT_FAILED", cul)) + "\r\n");
                            }
                            catch (Exception ex)
                            {
                                String fd = ex.Message;
                            }
                            // The platform XML stage reuses the shared fields. currentApplication
                            // becomes "XML text data", and S19File holds the downloaded text
                            // before FlashPlatformXML runs.
                            appClass.currentApplication = "XML text";
                            appClass.S19File = String.Empty;
                            try
                            {
                                s19Type flashType = s19Type.Lookup;
                                String FileC;
                                FileC = String.Empty;
                                DataView theView = null;
                                DataTable theTable = null;
                                DataSet ds = _WebService.GetPlatformXMLData();
                                if (ds != null) theTable = ds.Tables[0];
                                if (theTable != null) theView = theTable.DefaultView;
                                if (theView != null)
                                {
                                    foreach (DataRowView r in theView)
                                    {
                                        // The first 200 characters of each row's Data field are
                                        // hex that HexToString converts; the rest is appended
                                        // unchanged. Only the last row's result is kept, since
                                        // each pass overwrites FileC. Data shorter than 200
                                        // characters throws, and the catch below ends the stage
                                        // without a message.
                                        FileC = r["Data"].ToString();
                                        string Header = FileC.Substring(0, 200);
                                        string Rest = FileC.Substring(200, FileC.Length - 200);
                                        Header = HexToString(Header);
                                        FileC = Header + Rest;
                                    }
                                }
                                flashType = s19Type.Lookup;
                                appClass.currentApplication = appClass.currentApplication + " data";
                                appClass.S19File = FileC;
                                // Flashes with the Lookup type and false as the second argument;
                                // this stage writes no message of its own.
                                FlashPlatformXML(flashType, false);
                            }
                            catch (Exception ex)
                            {
                                String fd = ex.Message;
                            }
                        }
                    }

                    // The PDI+ stage runs only when a flashed app's lower-cased name was exactly
                    // "pdi+". It builds its data the same way as the platform XML stage.
                    if (appClass.isPDIPlus)
                    {
                        appClass.currentApplication = "PDI+";
                        appClass.S19File = String.Empty;
                        try
                        {
                            s19Type flashType = s19Type.Lookup;
                            String FileC;
                            FileC = String.Empty;
                            DataView theView = null;
                            DataTable theTable = null;
                            DataSet ds = _WebService.GetPDIPlusData();
                            if (ds != null) theTable = ds.Tables[0];
                            if (theTable != null) theView = theTable.DefaultView;
                            if (theView != null)
                            {
                                foreach (DataRowView r in theView)
                                {
                                    // The same header conversion as above: 200 hex characters are
                                    // decoded, the remainder is appended, and only the last row is
                                    // kept.
                                    FileC = r["Data"].ToString();
                                    string Header = FileC.Substring(0, 200);
                                    string Rest = FileC.Substring(200, FileC.Length - 200);
                                    Header = HexToString(Header);
                                    FileC = Header + Rest;
                                }
                            }
                            flashType = s19Type.Lookup;
                            appClass.currentApplication = appClass.currentApplication + " data";
                            appClass.S19File = FileC;
                            FlashPDIPlus(flashType, false);
                        }
                        catch (Exception ex)
                        {
                            String fd = ex.Message;
                        }
                    }
                    // The air compressor stage follows the PDI+ stage step for step, with its own
                    // data source and flash call.
                    if (appClass.isAirCompRep)
                    {
                        appClass.currentApplication = "Air Compressor Replacement";
                        appClass.S19File = String.Empty;
                        try
                        {
                            s19Type flashType = s19Type.Lookup;
                            String FileC;
                            FileC = String.Empty;
                            DataView theView = null;
                            DataTable theTable = null;
                            DataSet ds = _WebService.GetACRDataData();
                            if (ds != null) theTable = ds.Tables[0];
                            if (theTable != null) theView = theTable.DefaultView;
                            if (theView != null)
                            {
                                foreach (DataRowView r in theView)
                                {
                                    FileC = r["Data"].ToString();
                                    string Header = FileC.Substring(0, 200);
                                    string Rest = FileC.Substring(200, FileC.Length - 200);
                                    Header = HexToString(Header);
                                    FileC = Header + Rest;
                                }
                            }
                            flashType = s19Type.Lookup;
                            appClass.currentApplication = appClass.currentApplication + " data";
                            appClass.S19File = FileC;
                            FlashAirCompressorReplacement(flashType, false);
                        }
                        catch (Exception ex)
                        {
                            String fd = ex.Message;
                        }
                    }

                    // Each call to this method rebuilds these sets in a
                    // fixed order: it calls Update512Text with the
                    // registry language, "english" or "turkish", or
                    // calls Update512TextChinese. The Chinese check wins
                    // over Turkish, and Turkish wins over
                    // multi-language.
                    // Update App Text
                    try
                    {
                        if (appClass.isConnected)
                        {
                            if (!appClass.isChinese)
                            {
                                if (!appClass.isTurkish)
                                {
                                    if (appClass.isMultiLanguage)
                                    {
                                        Update512Text(Get512LanguageFromReg());
                                    }
                                    else
                                    {
                                        Update512Text("english");
                                    }
                                }
                                else
                                {
                                    Update512Text("turkish");
                                }
                            }
                            else
                            {
                                Update512TextChinese();
                            }
                        }
                        // After the text update, or after skipping it while disconnected, the
                        // worker pauses 2.5 seconds. Any exception is traced and the run
                        // continues.
                        System.Threading.Thread.Sleep(2500);
                    }
                    catch (Exception ex)
                    {
                        String st = ex.Message;
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                    }
                }
                // Nothing was selected for flashing, but deletions were requested. Removal success
                // is reported only when no deletion failed.
                if (appsProcessed == 0 && appClass.apps512ForDeletion != null && !isRemovalFailed)
                {
                    System.Threading.Thread.Sleep(2500);
                    this.UpdateInfoWindowText(res_man.GetString("TXT_APP_REMOVAL_SUCCESS", cul) + "\n" + res_man.GetString("TXT_PLEASE_WAIT_DOTDOTDOT", cul) + "\r\n" + "\n");
                    System.Threading.Thread.Sleep(2500);
                }

                // The closing sequence waits 2.5 seconds, resets the device only if host
                // configuration is still marked OK, then waits another 2.5 seconds before
                // reconnecting.
                System.Threading.Thread.Sleep(2500);
                if (appClass.isDAVINAHostConfigureOK)
                {
                    DACommsWrapper._ResetDevice();
                }
                System.Threading.Thread.Sleep(2500);
                int WaitCount = 0;
                try
                {
                    // Reconnection targets the application name "DAVINA2" with version 0. The loop
                    // allows 26 attempts with 25 pauses of 250 ms between them.
                    appClass.Application = "DAVINA2";
                    while (!SetFTDI(appClass.Application, 0,true))
                    {
                        if (WaitCount >= 25) //  if failed to connect even after 0ver 6 sec, just break
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(250);
                        WaitCount++;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }

                try
                {
                    WaitCount = 0;
                    // The USB port cycle uses the same retry limit, and a false result after the
                    // last try is not reported.
                    while (!CycleUSBPort())
                    {
                        if (WaitCount >= 25) //  if failed to connect even after 0ver 6 sec, just break
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(250);
                        WaitCount++;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }

                ClearInfoWindowText();
                DoEvents();
                // Clears the disconnection flag so the next run starts without it.
                if (appClass.is512Disconnected)
                {
                    appClass.is512Disconnected = false;
                }

                // The same host test as the single-image path, but here it only updates the two
                // device-update flags and plays no sound.
                if (appClass.hostname.ToLower().Contains("flashstation10") || appClass.hostname.ToLower().Contains("update") && appClass.domain.ToLower().Contains("factory-domain.example"))
                {
                    appClass.isDeviceUpdating = false;
                    appClass.isDeviceUpdated = true;
                }
                DoEvents();
                // tabHome belongs to the UI thread, so this worker switches to it through the
                // dispatcher.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => { tabHome.IsSelected = true; }));
                DoEvents();
            }
            catch (Exception ex)
            {
                String st = ex.Message;
                this.UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
            }
        }
        #endregion
    }
}
