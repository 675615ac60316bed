/*
 * Drives the application-assignment part of the main window: it returns the form to its reduced
 * disconnected layout, fills the version combo when an application is chosen, turns raw
 * application names into display names, and builds the pending list of device applications when
 * items are added, removed or reset. It also deletes one application from the device through
 * DACommsWrapper and then reports the removal to the web service, reads the software name from the
 * first record of a firmware hex file, and compares the running assembly version with the one
 * named on the downloads page. The methods share their state through appClass. apps holds what the
 * hub offers, and apps512 holds the pending device list. apps512Existing, apps512Added and
 * apps512ForDeletion hold the snapshots and changes that decide whether the Reflash button is
 * enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using FTD2XX_NET;
using FTChipID;          //Used to get USB Identifier for Device

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// This code behind class contains all the code for the user interface of the BRATAVIK SST
    /// Application Hub.
    /// </summary>
    public partial class Window1 : Window, IProgressContext
    {
        #region UserCode

        #region Events Section

        /// <summary>
        /// Returns the form to its disconnected advanced state. The expanders, application data and DTC slots
        /// are cleared and the window layout is shrunk to its reduced height.
        /// </summary>
        private void UpdateForm512DisconnectedAdvanced()
        {
            // Receives any exception message so that a failure while clearing the grids is
            // swallowed and the rest of the reset still runs.
            string error;

            /*
             * This is the initialisation state that occurs when the application is loaded. So first clear the display
             * such that any last information is wiped from the display. Also turn off all the expanders
             */
            try
            {
                // Nulling the expander fields matters because cbxApplications_SelectionChanged
                // only creates the home and new-release expanders when these fields are null, so
                // the next selection rebuilds them from scratch.
                gridNewReleases.Children.Clear();
                gridHome.Children.Clear();

                expUpdates = null;
                expTrialApps = null;
                expNewReleases = null;
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            // Trial and subscription state from the previous device is dropped so it cannot leak
            // into the next connection.
            appClass.isTrialSelected = false;
            appClass.isSubscriptionReq = false;
            appClass.SubscriptionExpiryDate = string.Empty;
            dict = null;

            ClearInfoWindowText();

            appClass.InfoWindowBuffer = string.Empty;

            #region Make selected controls visible and or invisible as nessary

            // In the disconnected layout only the application and version combos are used, so the
            // assignment list boxes, their buttons and their labels are hidden.
            lbxAssigned.Visibility = System.Windows.Visibility.Hidden;
            lbxAvailable.Visibility = System.Windows.Visibility.Hidden;
            btnAdd.Visibility = System.Windows.Visibility.Hidden;
            btnResetSelection.Visibility = System.Windows.Visibility.Hidden;
            btnRemove.Visibility = System.Windows.Visibility.Hidden;
            lblAvailSoftware.Visibility = System.Windows.Visibility.Hidden;
            lblLoadedSoftware.Visibility = System.Windows.Visibility.Hidden;

            /*
             * Set to advanced 512 entry for all fields here
             */
            btnAdvancedBasic.IsEnabled = true;
            btnAdvancedBasic.Visibility = System.Windows.Visibility.Hidden;
            // The target is 69 below the starting height, and the loop runs while the height is
            // still at or above it, so it makes 70 passes. For example, a 600 high window stops at
            // 530 with a target of 531.
            double FormHeight = mainAppWindow.Height - 69;
            Thickness borderMargin;
            Thickness progressBarMargin;
            Thickness textBox1Margin;
            Thickness btnEnaMargin;
            Thickness btnEEPROMMargin;
            Thickness ReflashMargin;
            Thickness btnAdvBasMargin;
            Thickness rectangleMargin;

            #region Window Highlight

            // Margins start from fixed values rather than being read from the controls, so each
            // call gives the same final layout wherever the controls were before. For example,
            // borderMargin.Top goes from 69 to -1 after the 70 passes.
            borderMargin = new Thickness(0, 69, 0, 0); progressBarMargin = new Thickness(180, 233, 52, 0); textBox1Margin = new Thickness(23, 144, 52, 38);
            btnEnaMargin = new Thickness(174, 164, 0, 0); btnEEPROMMargin = new Thickness(174, 134, 0, 0); ReflashMargin = new Thickness(23, 233, 0, 0);
            btnAdvBasMargin = new Thickness(168, 198, 52, 0);
            rectangleMargin = new Thickness(0, -35, 0, 0); 


            // evenodd alternates each pass, so rectangleMargin.Top rises only on every second
            // pass. Over 70 passes it rises 35, from -35 to exactly 0, while everything else moves
            // a full 70.
            Boolean evenodd = false;
            while (mainAppWindow.Height >= FormHeight)
            {
                gridNewReleases.Height -= 1;
                gridTrialApplications.Height -= 1;
                btnAdvBasMargin.Top -= 1;
                mainAppWindow.Height -= 1;
                tabCtrl.Height -= 1;
                borderMargin.Top -= 1;
                // Lowering Top and raising Bottom by the same amount moves the information box up
                // one unit per pass and keeps the space its margins leave unchanged.
                textBox1Margin.Bottom += 1; textBox1Margin.Top -= 1;          // Information box
                btnEnaMargin.Top -= 1;
                progressBarMargin.Top -= 1;
                btnEEPROMMargin.Top -= 1;
                ReflashMargin.Top -= 1;
                if (evenodd)
                {
                    evenodd = false;
                   rectangleMargin.Top += 1;
                }
                else
                {
                    evenodd = true;
                }
                //Change Margin of the Rectangles in the Tabs
                rectanglePurchase.Margin = rectangleMargin;
                rectangleTrialApplications.Margin = rectangleMargin;
                rectangleHome.Margin = rectangleMargin;
                rectangleNewReleases.Margin = rectangleMargin;
                btnEna.Margin = btnEnaMargin;
                btnEEPROM.Margin = btnEEPROMMargin;
                btnAdvancedBasic.Margin = btnAdvBasMargin;             /* Advanced basic button */
                border1.Margin = borderMargin;                       /* Main Grid border margin */
                textBox1.Margin = textBox1Margin;              /* Text box width */
                progressBar1.Margin = progressBarMargin;
                ReflashBtn.Margin = ReflashMargin;
            }
            #endregion

            // With the window shrunk, the application and version combos and the firmware labels
            // become the visible controls of the disconnected form.
            lblSoftware.Visibility = System.Windows.Visibility.Visible;
            cbxApplications.Visibility = System.Windows.Visibility.Visible;
            lblSoftwareVersion.Visibility = System.Windows.Visibility.Visible;
            cbxVersion.Visibility = System.Windows.Visibility.Visible;
            lblFirmwareVersText.Visibility = System.Windows.Visibility.Visible;
            lblFirmwareVers.Visibility = System.Windows.Visibility.Visible;
            lblFirmwareText.Visibility = System.Windows.Visibility.Visible;
            lblFirmware.Visibility = System.Windows.Visibility.Visible;
            lblDTCInformation.Content = string.Empty;
            btnEna.Visibility = System.Windows.Visibility.Hidden;
            btnEEPROM.Visibility = System.Windows.Visibility.Hidden;
            // Reflash stays off until cbxVersion_SelectionChanged sees a valid selection.
            ReflashBtn.IsEnabled = false;
            #endregion

            #region Initialise variables etc

            // Setting these collections to null also makes CheckApplicationsAreSelected leave the
            // Reflash button alone, because it needs apps512, apps512Existing and
            // apps512ForDeletion all to be non-null.
            appClass.isAdvanced512Form = false;
            appClass.apps512Existing = null;                        /* Hold a copy of the existing applications from the AppHub */
            appClass.apps512 = null;                                /* Holds the application information applications in the DAST512 */
            appClass.apps = null;                                   /* Holds the applications available from the Application Hub */
            appClass.manufacturer = null;                           /* Holds the name of the manufacturer */
            appClass.apps512ForDeletion = null;                     /* Holds which software to delete off the DAST512 */
            appClass.apps512Deleted = null;
            appClass.apps512Added = null;
            appClass.apps512Selected = null;

            // Clearing the connection flags forces Delete512App to list devices and configure the
            // host again instead of trusting a previous session.
            appClass.isDAVINAHostConfigureOK = false;
            appClass.isListDevicesOK = false;
            appClass.isRTCSet = false;
            appClass.isInactive = false;
            appClass.isDAST512 = false;

            appClass.isAutoUpdateTrial = false;

            /* Turn off trial access */
            tabTrialApplications.Visibility = System.Windows.Visibility.Hidden;

            appClass.isTurkish = false;
            // The caption is reloaded from the resource manager for the current culture cul, so it
            // matches the language in use.
            btnAdvancedBasic.Content = res_man.GetString("TXT_ADVANCED", cul);

            #endregion

            #region DTC Slot clear data
            /* Reset After Sales maintenance information */
            btnEraseDTCSlot1.IsEnabled = false;
            // Slots 1 to 5 lose their date, registration and VIN text, and their erase and
            // download buttons are disabled until new slot data arrives.
            btnDownloadDTCSlot1.IsEnabled = false;
            txtSlot1Date.Text = string.Empty;
            txtSlot1Registration.Text = string.Empty;
            txtSlot1VIN.Text = string.Empty;
            btnEraseDTCSlot2.IsEnabled = false;
            btnDownloadDTCSlot2.IsEnabled = false;
            txtSlot2Date.Text = string.Empty;
            txtSlot2Registration.Text = string.Empty;
            txtSlot2VIN.Text = string.Empty;
            btnEraseDTCSlot3.IsEnabled = false;
            btnDownloadDTCSlot3.IsEnabled = false;
            txtSlot3Date.Text = string.Empty;
            txtSlot3Registration.Text = string.Empty;
            txtSlot3VIN.Text = string.Empty;
            btnEraseDTCSlot4.IsEnabled = false;
            btnDownloadDTCSlot4.IsEnabled = false;
            txtSlot4Date.Text = string.Empty;
            txtSlot4Registration.Text = string.Empty;
            txtSlot4VIN.Text = string.Empty;
            btnEraseDTCSlot5.IsEnabled = false;
            btnDownloadDTCSlot5.IsEnabled = false;
            txtSlot5Date.Text = string.Empty;
            txtSlot5Registration.Text = string.Empty;
            txtSlot5VIN.Text = string.Empty;
            // The preferences and DTC tabs are hidden along with the other device-only views.
            tabPreferences.Visibility = System.Windows.Visibility.Hidden;
            tabDTC.Visibility = System.Windows.Visibility.Hidden;
            
            appClass.isSendingFeedback = false;
            #endregion
        }
        #region cbxVersion_SelectionChanged
        private void cbxVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any real selection enables Reflash. An index of -1, as after the version items are
            // cleared, leaves the button as it was.
            if (cbxVersion.SelectedIndex >= 0)
            {
                ReflashBtn.IsEnabled = true;
            }
        }
        #endregion
        #region cbxApplications_SelectionChanged
        private void cbxApplications_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string DecodedApp;
            string error;

            try
            {
                // Versions from the previously chosen application are removed first, so the combo
                // only ever lists the current application's versions.
                cbxVersion.Items.Clear();
                if (appClass.apps != null)
                {
                    // Every application in appClass.apps is compared by key with the selected
                    // item's text. Only the match adds its versions, and each VersionNumber is
                    // added once, so versions 3, 3, 4 give the items 3 and 4.
                    foreach (KeyValuePair<string, AppClass.App> x in appClass.apps)
                    {
                        // With nothing selected, no versions are added, the combo stays empty and
                        // the block below is skipped.
                        if (cbxApplications.SelectedItem != null)
                        {
                            if (x.Key == cbxApplications.SelectedItem.ToString())
                            {
                                foreach (KeyValuePair<string, AppClass.App.AppVers> y in x.Value.appver)
                                {
                                    if (!cbxVersion.Items.Contains(y.Value.VersionNumber))
                                    {
                                        cbxVersion.Items.Add(y.Value.VersionNumber);
                                    }
                                }
                            }
                        }
                    }
                }

                if (cbxVersion.Items.Count > 0)
                {
                    // Selecting the first version raises cbxVersion_SelectionChanged, which
                    // enables the Reflash button.
                    cbxVersion.SelectedIndex = 0;
                    // The firmware labels are filled from appClass.Application and
                    // appClass.Version, not from the combo selection. They change only when
                    // DecodeApp returns a non-empty name.
                    DecodedApp = DecodeApp(appClass.Application);
                    if (DecodedApp != string.Empty)
                    {
                        lblFirmwareText.Content = DecodedApp;
                        lblFirmwareVersText.Content = appClass.Version.ToString();
                    }
                    if (cbxVersion.Items.Count > 0)
                    {
                        // Each expander is built once after a reset, because
                        // UpdateForm512DisconnectedAdvanced nulls these fields and creating them
                        // sets them again.
                        if (expNewReleases == null)
                        {
                            CreateNewReleasesExpander();
                        }
                        if (expUpdates == null)
                        {
                            txtBlockHome.Visibility = System.Windows.Visibility.Hidden;
                            CreateHomeExpander();
                        }
                        ApplicationInfo();
                    }
                }
            }
            catch (Exception h)
            {
                // Any failure while filling the combo is swallowed, which can leave the version
                // list partly filled.
                error = h.Message;
            }
        }
        #endregion
        #region DecodeApp
        /// <summary>
        /// This function takes in the application string from screen i.e. DA MFG BOOT and maps into the stings required
        /// by the API i.e. DA_MFG.BOOT
        /// </summary>
        /// <param name="app">Application name from the Web Server</param>
        /// <returns>Returns the string</returns>
        private string DecodeApp(string app)
        {
            string returnValue = string.Empty;
            // DAVINA2 is renamed J2534 before the web lookup, so both the lookup and the fallback
            // mapping below see J2534 for that input.
            if (app.ToUpper() == "DAVINA2")
            {
                app = "J2534";
            }

            #region Get nice names for the available applications
            try
            {
                if (_WebService != null)
                {
                    DataView dv = null;
                    DataTable dtAppNames = null;
                    DataSet ds;
                    // Only the first table of the result is read. If it has several rows, the Name
                    // of the last row wins because each row overwrites returnValue.
                    ds = _WebService.GetAppName(app);
                    if (ds != null)
                    {
                        dtAppNames = ds.Tables[0];
                    }

                    if (dtAppNames != null)
                    {
                        dv = dtAppNames.DefaultView;
                    }
                    if (dv != null)
                    {
                        foreach (DataRowView d in dv)
                        {
                            #region Create applications table
                            returnValue = d["Name"].ToString().Trim();
                            #endregion
                        }
                    }
                }
            }
            catch (Exception) { }
            #endregion
            // The local mapping is used only when the web service gave no name. Most names just
            // have underscores turned into spaces, so DA_MFG_BOOT becomes DA MFG BOOT.
            if (returnValue == string.Empty)
            {
                switch (app.ToUpper())
                {
                    case "DA DONGLE":
                    case "DA_DONGLE":
                        app = "J2534";
                        break;
                    case "BRATAVIK_EPBR":
                        app = "BRATAVIK EPBR";
                        break;
                    case "DAVINA2":
                        app = "J2534 DA-VINA 2534";
                        break;
                    default:
                        app = app.Replace("_", " ");
                        break;
                }

                // The validation suffix is added only to locally mapped names, never to names
                // returned by the web service.
                if (appClass.isValidationBuild)
                {
                    app = app + " [VALIDATION]";
                }
            }
            else
            {
                app = returnValue;
            }

            return app;
        }
        #endregion
        #region btnAdd_Click

        /// <summary>
        /// Fires the add applications from available to installed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // AddAssignedApps sets the Reflash state from the list size, and the check that
            // follows can then override it from the collection counts.
            AddAssignedApps(lbxAvailable.SelectedItems);
            CheckApplicationsAreSelected();
        }
        #endregion
        
        #region Check applications are selected
        /// <summary>
        /// This function enables the reflash button when applications have been added to the software list
        /// or selected for removal from it
        /// </summary>
        private void CheckApplicationsAreSelected()
        {
            string error;
            try
            {
                // When any of the three collections is null, as after a disconnect, the button
                // keeps whatever state it already had.
                if (appClass.apps512 != null && appClass.apps512Existing != null && appClass.apps512ForDeletion != null)
                {
                    // The button is enabled when more applications are pending than the snapshot
                    // holds, or when any deletion is pending. For example, 3 existing and 4
                    // pending enables it, and 3 and 3 with no deletions disables it.
                    if ((appClass.apps512.Count() > appClass.apps512Existing.Count()) || (appClass.apps512ForDeletion.Count() > 0))
                    {
                        ReflashBtn.IsEnabled = true;
                    }
                    else
                    {
                        ReflashBtn.IsEnabled = false;
                    }
                }
            }
            catch (Exception h)
            {
                error = h.Message;
            }
        }
        #endregion
        #region btnResetSelection_Click
        /// <summary>
        /// This function allows the user to start again when adding and removing items froim the software list box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnResetSelection_Click(object sender, RoutedEventArgs e)
        {
            string error = string.Empty;
            try
            {
                // Every control that could change the selection is disabled while the lists are
                // reloaded, so no click can run against the half-cleared collections.
                lbxAssigned.IsEnabled = false;
                lbxAvailable.IsEnabled = false;
                btnAdd.IsEnabled = false;
                btnRemove.IsEnabled = false;
                btnResetSelection.IsEnabled = false;
                btnAdvancedBasic.IsEnabled = false;
                ReflashBtn.IsEnabled = false;

                // Trial apps chosen earlier are discarded by rebuilding the trial expander from
                // scratch.
                if (appClass.isTrialSelected == true)
                {
                    appClass.isTrialSelected = false;
                    gridTrialApplications.Children.Clear();
                    CreateTrialApplicationsTabExpander();
                }
                // The list boxes are detached before their backing dictionaries are replaced, so
                // they never display stale entries.
                lbxAssigned.ItemsSource = null;
                lbxAvailable.ItemsSource = null;
                // New empty dictionaries are used rather than null so that GetApplications and the
                // add and remove handlers can use them directly. apps512Existing is kept, so it
                // remains the comparison base for CheckApplicationsAreSelected.
                appClass.apps = new Dictionary<string, AppClass.App>();
                appClass.apps512 = new Dictionary<string, AppClass.App>();
                appClass.apps512Added = new Dictionary<string, AppClass.App>();
                appClass.apps512Deleted = new Dictionary<string, AppClass.App>();
                appClass.apps512Selected = new Dictionary<string, AppClass.App>();
                appClass.apps512ForDeletion = new Dictionary<string, AppClass.App>();
                ClearInfoWindowText();

                DoEvents();
                GetApplications();
                lbxAssigned.IsEnabled = true;
                lbxAvailable.IsEnabled = true;
                btnAdd.IsEnabled = true;
                btnRemove.IsEnabled = true;
                btnResetSelection.IsEnabled = true;
                btnAdvancedBasic.IsEnabled = true;
                // After a reset nothing is pending, so Reflash stays disabled until a new add or
                // remove.
                ReflashBtn.IsEnabled = false;
                lbxAvailable.Focus();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }
        #endregion
        #region GetApplicationSwNumFromS19
        /// <summary>
        /// Returns the Application Software number and Version from the Applicaytion S19 downloaded file
        /// </summary>
        /// <returns>Application software number and version</returns>
        private int GetApplicationSwNumFromS19()
        {
            int retVal = 0;
            try
            {
                // ApplicationSwName is set to N/A up front, so it stays N/A if the hex file cannot
                // be created or opened.
                if (!(string.IsNullOrEmpty(FirmwareName)))
                {
                    ApplicationSwName = "N/A";
                    DA.Utility.HexFile theHexFile = DA.Utility.HexFile.Create(FirmwareName);
                    if (theHexFile != null)
                    {
                        if (theHexFile.OpenHexFile(FirmwareName) == true)
                        {
                            UInt32 address;
                            byte[] payload = new byte[500];
                            byte type;
                            string versStr = "N/A";
                            int cnt = 0;
                            // Only the first record is examined. The loop breaks after it, and an
                            // empty file leaves versStr at N/A.
                            while (theHexFile.GetHexData(out address, out payload, out type))
                            {
                                cnt++;
                                if (cnt == 1)
                                {
                                    // If the first record does not start with the marker,
                                    // ApplicationSwName receives the whole decoded record text and
                                    // the result stays 0.
                                    versStr = Encoding.ASCII.GetString(payload);
                                    string appSwMarker = "DA_APP_SW\0";
                                    if (versStr.StartsWith(appSwMarker))
                                    {
                                        // The byte at index 11, the second byte after the
                                        // 10-character marker, becomes the returned number.
                                        retVal = payload[11];
                                        string s1 = string.Empty;
                                        // The text after the marker has its NUL characters
                                        // removed, then loses its first two and its last
                                        // character. For example, a remainder of XYAPP1.2Z gives
                                        // APP1.2.
                                        s1 = versStr.Substring(appSwMarker.Length);
                                        s1 = s1.Replace("\0", "");
                                        s1 = s1.Remove(0, 2);
                                        s1 = s1.Remove(s1.Length - 1, 1);
                                        versStr = s1;
                                    }
                                    break;
                                }
                            }
                            theHexFile.CloseHexFile();
                            theHexFile = null;
                            ApplicationSwName = versStr;
                        }
                    }
                }
            }
            catch { }
            return retVal;
        }
        #endregion
        #region Delete512Apps
        /// <summary>
        /// Deletes the application from the specifie app number
        /// </summary>
        /// <param name="app_No">Application number to be deleted</param>
        /// <returns>SST return code</returns>
        private unsafe int Delete512App(int app_No)
        {
            int rc = 0;
            int i;
            try
            {
                byte[] buff = new byte[300];

                // A successful device listing is remembered in isListDevicesOK. After one failed
                // call it retries up to 100 times, 250 ms apart, which blocks for about 25 seconds
                // at most.
                if (appClass.isListDevicesOK == false)
                {
                    if (DACommsWrapper._ListDevices() == 1)
                    {
                        appClass.isListDevicesOK = true;
                    }
                    else
                    {
                        i = 0;
                        while (i < 100)
                        {
                            if (DACommsWrapper._ListDevices() == 1)
                            {
                                appClass.isListDevicesOK = true;
                                break;
                            }
                            ++i;
                            System.Threading.Thread.Sleep(250);
                        }
                    }
                }

                if (appClass.isListDevicesOK)
                {
                    // Host configuration succeeds when the call returns 0. It is tried up to 5
                    // times, 250 ms apart, and the success is cached so later deletes skip it.
                    if (appClass.isDAVINAHostConfigureOK == false)
                    {
                        i = 0;
                        if (appClass.isDAVINAHostConfigureOK == false)
                        {
                            while (i < 5)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }
                                ++i;
                                System.Threading.Thread.Sleep(250);
                            }
                        }
                    }
                    if (appClass.isDAVINAHostConfigureOK)
                    {
                        #region Get ApplicationSwName from the S19
                        GetApplicationSwFromS19();
                        #endregion

                        // fixed pins buff so the pointer passed to the native delete call stays
                        // valid for all the retry attempts.
                        buff[0] = 1;
                        fixed (byte* pBuff = buff)
                        {
                            // The delete is tried up to 50 times, 250 ms apart, until it returns
                            // 0. A non-zero code is returned as is, and the web service is then
                            // not told.
                            for (i = 0; i < 50; ++i)
                            {
                                rc = DACommsWrapper._FlashDeleteApp(pBuff, 5, app_No);
                                if (rc == 0)
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(250);
                            }
                            if (rc != 0)
                            {
                                return rc;
                            }

                            #region WS
                            DataView dv = null;
                            DataTable dtResult = null;
                            string appToBeDeleted = appClass.currentApplication;

                            // A trailing trial suffix is cut off, matched without regard to case,
                            // before the name is sent. If TXT_TRIAL is Trial, then Foo (Trial)
                            // becomes Foo.
                            if (appToBeDeleted.ToLower().Contains(" (" + res_man.GetString("TXT_TRIAL", cul).ToLower()))
                            {
                                appToBeDeleted = appToBeDeleted.Substring(0, appToBeDeleted.ToLower().IndexOf(" (" + res_man.GetString("TXT_TRIAL", cul).ToLower()));
                            }

                            // The web service is told of the removal only after the device delete
                            // has succeeded, identified by serial number, device id, application
                            // name and appClass.Version.
                            DataSet ds = _WebService.RemoveAppAndVersionByProduct(appClass.SerialNumber, appClass.DeviceID, appToBeDeleted, appClass.Version);
                            if (ds != null)
                            {
                                dtResult = ds.Tables[0];
                            }

                            if (dtResult != null)
                            {
                                dv = dtResult.DefaultView;
                            }
                            if (dv != null)
                            {
                                foreach (DataRowView r in dv)
                                {
                                    string result512 = r[0].ToString();
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string error = ex.Message;
                // Callers can tell the outcomes apart: 0 is success, a non-zero value from the
                // comms calls is a device failure, and -1 is any exception, including one from the
                // web service call.
                rc = -1;
            }
            return rc;
        }
        #endregion

        #region btnRemove_Click
        /// <summary>
        /// Fires the removal of the selected applications from the software list
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            // RemoveAssignedApps changes the pending collections first, so the check sees the
            // updated deletion list.
            RemoveAssignedApps(lbxAssigned.SelectedItems);
            CheckApplicationsAreSelected();
        }
        #endregion
 
        /// <summary>
        /// This is the magic function that controls what application and what software levels are permissable to load
        /// inside the dongle
        /// </summary>
        /// <param name="ilAvailable">Applications selected in the available list box</param>
        private void AddAssignedApps(IList ilAvailable)
        {
            // Collects the rows that become the ItemsSource of lbxAssigned once they have been
            // sorted.
            List<AppClass.STApps> addedApps512 = new List<AppClass.STApps>();

            try
            {
                // apps512Added is rebuilt as a copy of the current device list. Each application
                // keeps only the version from its last appver entry in enumeration order, and the
                // later steps then replace or add entries.
                appClass.apps512Added = new Dictionary<string, AppClass.App>();
                foreach (KeyValuePair<string, AppClass.App> x in appClass.apps512)
                {
                    AppClass.App app512Added = new AppClass.App();
                    app512Added.Name = x.Key;
                    app512Added.id = x.Value.id;
                    app512Added.Name = x.Value.Name;
                    app512Added.trial = x.Value.trial;
                    app512Added.Description = x.Value.Description;

                    int avid = 0;
                    string currentVersionNumber = string.Empty;
                    // The loop leaves the key and avid of the last version entry, which stand for
                    // what is currently loaded.
                    foreach (KeyValuePair<string, AppClass.App.AppVers> ap in x.Value.appver)
                    {
                        currentVersionNumber = ap.Key;
                        avid = ap.Value.avid;
                    }

                    // Store currently loaded in the dongle software
                    AppClass.App.AppVers appVers = new AppClass.App.AppVers();
                    appVers.VersionNumber = currentVersionNumber;
                    appVers.avid = avid;
                    app512Added.appver.Add(appVers.VersionNumber, appVers);
                    appClass.apps512Added.Add(x.Key, app512Added);
                }

                // ii counts apps512 entries and is used to index lbxAssigned.Items, so this
                // assumes the list box rows are in the same order as apps512.
                int ii = 0;
                #region Get what is available on the DAST512 dongle
                foreach (KeyValuePair<string, AppClass.App> x in appClass.apps512)
                {
                    AppClass.STApps st512Apps = new AppClass.STApps();

                    // For each application
                    st512Apps.Name = x.Key;
                    st512Apps.trial = x.Value.trial;
                    string currentVersionNumber = string.Empty;
                    foreach (KeyValuePair<string, AppClass.App.AppVers> ap in x.Value.appver)
                    {
                        currentVersionNumber = ap.Key;
                    }
                    // Versions are shown with a V prefix, so version 12 becomes V12. The prefix is
                    // stripped again with Remove(0, 1) wherever the number is parsed.
                    st512Apps.Version512 = "V" + currentVersionNumber;

                    AppClass.STApps st_APPs = new AppClass.STApps();
                    for (int s = 0; s < ilAvailable.Count; ++s)
                    {
                        st_APPs = (AppClass.STApps)ilAvailable[s];

                        #region add or upgrade applications selected to the software list box
                        /*
                         * This adds the selected application to the target software list box based on the DAST512's types
                         */
                        if (st_APPs.Name == st512Apps.Name)
                        {
                            if (appClass.apps512.ContainsKey(st512Apps.Name))
                            {
                                // Parsing V12 gives 12. A non-numeric version throws a
                                // FormatException, which the outer catch swallows, abandoning the
                                // whole add.
                                int intCurrentStr512 = Convert.ToInt32(((AppClass.STApps)lbxAssigned.Items[ii]).Version512.Remove(0, 1));
                                if (!string.IsNullOrEmpty(st_APPs.SelectedVersion))
                                {
                                    int selectedVersion = Convert.ToInt32(st_APPs.SelectedVersion.Remove(0, 1));
                                    int newavid = st_APPs.avid[0];

                                    AppClass.App newApp512Added = new AppClass.App();
                                    newApp512Added.Name = x.Key;
                                    newApp512Added.id = x.Value.id;
                                    newApp512Added.trial = x.Value.trial;
                                    newApp512Added.Name = x.Value.Name;
                                    newApp512Added.Description = x.Value.Description;

                                    int avid = 0;
                                    currentVersionNumber = string.Empty;
                                    int j = 0;
                                    // Finds the position whose version equals the selected one and
                                    // takes the matching avid. For example, with Version {V10,
                                    // V12}, avid {101, 102} and V12 selected, the result is avid
                                    // 102 and V12.
                                    for (; j <= st_APPs.avid.Length; ++j)
                                    {
                                        if (Convert.ToInt32(st_APPs.Version[j].Remove(0, 1)) == selectedVersion)
                                        {
                                            avid = st_APPs.avid[j];
                                            currentVersionNumber = st_APPs.Version[j];
                                            break;
                                        }
                                    }

                                    // isSelectedForUpdate and selectedVersionNumber mark the entry
                                    // as a pending change rather than the installed version.
                                    newApp512Added.isSelectedForUpdate = true;
                                    newApp512Added.selectedVersionNumber = currentVersionNumber;

                                    AppClass.App.AppVers appVers = new AppClass.App.AppVers();
                                    // The version key is stored without the V, matching the keys
                                    // the copy above took from appver.
                                    appVers.VersionNumber = currentVersionNumber.Remove(0, 1);
                                    appVers.avid = avid;
                                    newApp512Added.appver.Add(appVers.VersionNumber, appVers);

                                    // Remove followed by Add replaces the copied entry, so each
                                    // application name appears once in apps512Added.
                                    appClass.apps512Added.Remove(st_APPs.Name);
                                    appClass.apps512Added.Add(st_APPs.Name, newApp512Added);
                                }
                            }
                        }
                        #endregion
                    }
                    ++ii;
                }
                #endregion

                #region Add any new application to the dongle if such was made available from the web server
                // The second pass handles available items whose name matches no application on the
                // device, which makes them new installs.
                AppClass.STApps available = new AppClass.STApps();
                for (int i = 0; i < ilAvailable.Count; ++i)
                {
                    bool addToSoftwareList = true;
                    available = (AppClass.STApps)ilAvailable[i];
                    foreach (KeyValuePair<string, AppClass.App> previousKeyValue in appClass.apps512)
                    {
                        AppClass.STApps st512Old = new AppClass.STApps();

                        // For each application
                        st512Old.Name = previousKeyValue.Key;
                        st512Old.trial = previousKeyValue.Value.trial;
                        string currentVersionNumber = string.Empty;
                        foreach (KeyValuePair<string, AppClass.App.AppVers> ap in previousKeyValue.Value.appver)
                        {
                            currentVersionNumber = ap.Key;
                        }
                        if (available.Name == st512Old.Name)                            // If equal this application is in the dongle, do not add
                        {
                            addToSoftwareList = false;
                        }
                    }
                    /*
                     * Test to see if the selected element has been previously added. If it has then there is no need
                     * to add it here.
                     */
                    if (addToSoftwareList)
                    {
                        // An item with no selected version is ignored, so nothing is added for it.
                        if (!string.IsNullOrEmpty(available.SelectedVersion))
                        {
                            int availableVersion = Convert.ToInt32(available.SelectedVersion.Remove(0, 1));
                            AppClass.App newApp512 = new AppClass.App();
                            newApp512.Name = available.Name;
                            newApp512.trial = available.trial;
                            /*
                             * As this item is selected for adding to the software window, we now need to override the previous {current} and
                             * set the new {updated} version too.
                             */
                            newApp512.Description = available.Description;
                            int availvid = 0;
                            string availVersionNumber = string.Empty;
                            int j = 0;
                            for (; j <= available.avid.Length; ++j)
                            {
                                if (Convert.ToInt32(available.Version[j].Remove(0, 1)) == availableVersion)
                                {
                                    availvid = available.avid[j];
                                    availVersionNumber = available.Version[j];
                                    break;
                                }
                            }
                            newApp512.isSelectedForUpdate = true;
                            newApp512.selectedVersionNumber = availVersionNumber;
                            AppClass.App.AppVers appVers = new AppClass.App.AppVers();
                            appVers.VersionNumber = availVersionNumber.Remove(0, 1);
                            appVers.avid = availvid;
                            newApp512.appver.Add(appVers.VersionNumber, appVers);
                            // A name already pending is not added twice. A newly added application
                            // is also taken off apps512ForDeletion, so re-adding cancels a pending
                            // removal.
                            if (!appClass.apps512Added.ContainsKey(newApp512.Name))
                            {
                                appClass.apps512Added.Add(newApp512.Name, newApp512);
                                if (appClass.apps512ForDeletion.ContainsKey(newApp512.Name))
                                {
                                    appClass.apps512ForDeletion.Remove(newApp512.Name);
                                }
                            }
                        }
                    }
                }
                #endregion
                /*
                 * We now complete the process by assigning this last list to the software window source.
                 */
                appClass.apps512 = appClass.apps512Added;

                #region SelectedItems from lbxAvailable
                try
                {
                    // Names containing menu app get order 1, and names containing j2534 get the
                    // application count so they sort last. The others take 2, 3 and so on in
                    // enumeration order, so Menu App, A, B and J2534 give 1, 2, 3 and 4.
                    int nextSortOrder = 2;
                    foreach (KeyValuePair<string, AppClass.App> newKeyValuePair512 in appClass.apps512)
                    {
                        AppClass.STApps stApps = new AppClass.STApps();
                        stApps.Name = newKeyValuePair512.Key;
                        stApps.trial = newKeyValuePair512.Value.trial;
                        // Each entry in apps512 now came from apps512Added with exactly one
                        // version, so these arrays have length one.
                        int size = 0;
                        foreach (KeyValuePair<string, AppClass.App.AppVers> ap in newKeyValuePair512.Value.appver)
                        {
                            ++size;
                        }
                        string[] ver = new string[size];                                     // version provided by the web server
                        int[] id = new int[size];                                            // DAST database id 
                        size = 0;
                        foreach (KeyValuePair<string, AppClass.App.AppVers> ap in newKeyValuePair512.Value.appver)
                        {
                            id[size] = ap.Value.avid;
                            ver[size] = "V" + ap.Key;
                            stApps.Version512 = ver[size];
                        }
                        stApps.Version = ver;
                        stApps.avid = id;

                        if (stApps.Name.ToLower().Contains("menu app"))
                        {
                            stApps.sortOrder = 1;
                        }
                        else if (stApps.Name.ToLower().Contains("j2534"))
                        {
                            stApps.sortOrder = appClass.apps512.Count();
                        }
                        else
                        {
                            stApps.sortOrder = nextSortOrder;
                            nextSortOrder++;
                        }
                        addedApps512.Add(stApps);
                    }
                    lbxAssigned.ItemsSource = addedApps512;
                }
                catch (Exception kk)
                {
                    string error = kk.Message;
                }
                #endregion

                #region Check for software selected and change information box accordingly
                foreach (KeyValuePair<string, AppClass.App> newKeyValuePair512 in appClass.apps512)
                {
                    if (newKeyValuePair512.Value.isSelectedForUpdate)
                    {
                        for (int i = 0; i < lbxAssigned.Items.Count; ++i)
                        {
                            AppClass.STApps selectedStApps;
                            selectedStApps = (AppClass.STApps)lbxAssigned.Items[i];
                            if (newKeyValuePair512.Key == selectedStApps.Name)
                            {
                            }
                        }
                    }
                }
                #endregion

                #region Enable Reflash Button
                // Reflash is enabled whenever the pending list has any row, and btnAdd_Click then
                // rechecks the state from the collection counts.
                if (addedApps512.Count > 0)
                {
                    ReflashBtn.IsEnabled = true;
                }
                else
                {
                    ReflashBtn.IsEnabled = false;
                }
                #endregion

                #region Sort Order of the Applications added to the Software List Box
                // List.Sort uses the default comparer of STApps. If that type cannot be compared,
                // Sort throws InvalidOperationException, which the catch below swallows.
                addedApps512.Sort();
                lbxAssigned.ItemsSource = addedApps512;
                #endregion
            }
            catch (Exception fd)
            {
                // A failure after apps512 has been reassigned leaves the new dictionary in place
                // even though the list box may not show it.
                string error = fd.Message;
            }
        }
        #endregion
        #region AppHubVersionLatest
        /// <summary>
        /// This function checks to see if the AppHub is at the latest version.
        /// </summary>
        /// <returns>Returns the URL of where to download the software from, or the downloads page if there is no new version</returns>
        private string AppHubVersionLatest()
        {
            // Returns this downloads-page address unless the user accepts an update, in which case
            // it returns the address of the zip file.
            string browserString = "https://www.apphub-downloads.example/downloads/";
            string result = string.Empty;
            try
            {
                // The request also serves as the connectivity check. Without a connection it
                // throws, and the catches below return the default address.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(browserString);       // Test we have an Internet connection
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())        // with a good connection get the AppHub Web Site Page
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        result = sr.ReadToEnd();                                                // Parse the page for the AppHub Version
                        // Takes the 5 characters after the last daapphub_v, matched without regard
                        // to case, so a link ending DAAppHub_V1.2.3.zip gives 1.2.3. If the marker
                        // is absent, LastIndexOf returns -1, so reading starts at index 9.
                        result = result.Substring(result.ToLower().LastIndexOf("daapphub_v") + 10, 5);
                        string currentRevision = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        currentRevision = currentRevision.Substring(0, currentRevision.Length - 2);
                        if (Convert.ToInt32(result.Replace(".", string.Empty)) > Convert.ToInt32(currentRevision.Replace(".", string.Empty)))
                        {
                            MessageBoxResult res = MessageBox.Show(
                                                        res_man.GetString("TXT_NEW_VERSION_AVAIL", cul)
                                                        + result
                                                        + res_man.GetString("TXT_FOR_DOWNLOAD", cul) + "\n\n"
                                                        + res_man.GetString("TXT_DOWNLOAD_IT", cul)
                                                    ,
                                                    "BRATAVIK SST App Hub",
                                                    MessageBoxButton.YesNo,
                                                    MessageBoxImage.Asterisk);
                            // Only a Yes answer builds the versioned zip address and hands it to
                            // Process.Start, which opens it with the system's default handler.
                            if (res == MessageBoxResult.Yes)
                            {
                                browserString = "https://www.apphub-downloads.example/downloads/DAAppHub_V"
                                                + result + ".zip";
                                Process.Start(browserString);
                            }
                        }
                    }
                }
            }
            catch (WebException)
            {
                // Swallow as this could be because no internet connection is available.
            }
            catch (Exception)
            {
                // Swallow as this could be because no internet connection is available.
            }
            // Every failure path falls through to here and returns the downloads-page address
            // unchanged.
            return browserString;
        }
        #endregion
        
        #endregion
    }
}
