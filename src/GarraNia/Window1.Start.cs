using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Resources;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using GarraNia.WebService;

namespace GarraNia
{
    /// <summary>
    /// Window1's start: its fields, its constructor, the device watch and the expanders.
    /// </summary>
    public partial class Window1 : Window, IProgressContext
    {
        #region Fields
        private AppClass appClass = null;
        private ResourceManager res_man;
        private CultureInfo cul;
        private CpsWebService _WebService;
        private PDF pdf;
        private DAFLASH FirmwareInfo;
        private string firmwareName;
        private string ApplicationSwName = string.Empty;
        private Dictionary<string, PAGCodes> pagCodes;
        private PAGCodes selectedPAGCode;
        private StreamReader Reader;
        private MemoryStream stream;
        private Dictionary<string, string> dict;
#if DEBUG
        private bool isDebug = true;
#else
        private bool isDebug = false;
#endif
        private bool isFirstConnection;
        // A device has gone and the window has not been reset for it yet.
        private bool isDisconnectPending;
        // Nothing cancels a transfer, so Canceled stays false.
        private bool canceled = false;
        private BackgroundWorker BworkerThread;
        private BackgroundWorker BworkerThread512;
        private BackgroundWorker BworkerThread512SessionData;
        private Expander expUpdates;
        private Expander expTrialApps;
        private Expander expNewReleases;
        private Expander expTrialApplicationsTab;
        private System.Windows.Forms.Timer fiveSecondTimer;
        private System.Windows.Forms.Timer threeSecondTimer;
        private System.Windows.Forms.Timer timerAdBanner;
        #endregion

        public Window1()
        {
            InitializeComponent();
            appClass = AppClass.Instance;
            pdf = new PDF();
            // The report and the window read their strings in the same culture.
            res_man = pdf.res_man;
            cul = pdf.cul;
            _WebService = new CpsWebService();
            FirmwareInfo = new DAFLASH();
            appClass.hostname = GetHostName();
            appClass.domain = GetFQDN();

            // The first banner shows after 1 second; the worker then moves the interval to 15 s.
            timerAdBanner = new System.Windows.Forms.Timer();
            timerAdBanner.Interval = 1000;
            timerAdBanner.Enabled = true;
            timerAdBanner.Tick += new EventHandler(timerAdBanner_tick);
            timerAdBanner.Start();

            threeSecondTimer = new System.Windows.Forms.Timer();
            threeSecondTimer.Interval = 3000;
            threeSecondTimer.Enabled = true;
            threeSecondTimer.Tick += new EventHandler(threeSecondTimer_tick);
            threeSecondTimer.Start();

            // The device watch: every second it looks for the device coming and going.
            System.Windows.Forms.Timer deviceTimer = new System.Windows.Forms.Timer();
            deviceTimer.Interval = 1000;
            deviceTimer.Enabled = true;
            deviceTimer.Tick += new EventHandler(UpdateDeviceInfo);
            deviceTimer.Start();
        }

        #region Device watch
        /// <summary>
        /// The device watch. Every tick, also while a run is going, a device that has gone sets
        /// isConnected false and, on a 512, is512Disconnected true, so the run's loops stop. While a
        /// flash, an update or a feedback upload is running nothing more is done. Otherwise it
        /// refreshes the internet state, then checks the device for updates when it has just been
        /// plugged in (or reflashed), clearing is512Disconnected, or resets the window once when
        /// it has gone, also when it went during a run that has since ended.
        /// </summary>
        private void UpdateDeviceInfo(object sender, EventArgs e)
        {
            bool isDeviceConnected = new DAFTDI().GetDeviceConnected();
            if (!isDeviceConnected && appClass.isConnected)
            {
                appClass.isConnected = false;
                if (appClass.isDAST512)
                {
                    appClass.is512Disconnected = true;
                }
                isDisconnectPending = true;
            }

            if (appClass.isReflashing || appClass.isDeviceUpdating || appClass.isSendingFeedback)
            {
                return;
            }

            appClass.InternetStatus = NetworkInterface.GetIsNetworkAvailable() ?
                AppClass.InternetConnectionState.INTERNET_CONNECTION_ONLINE : AppClass.InternetConnectionState.INTERNET_CONNECTION_OFFLINE;

            if (isDeviceConnected && (!appClass.isConnected || isFirstConnection))
            {
                isFirstConnection = false;
                isDisconnectPending = false;
                appClass.is512Disconnected = false;
                btnCheckForUpdates_Click(this, null);
            }
            else if (!isDeviceConnected && isDisconnectPending)
            {
                isDisconnectPending = false;
                UpdateFormDeviceDisconnected();
            }
        }

        /// <summary>
        /// The automatic update of a device that is not a 512: the same action as the update button.
        /// </summary>
        private void UpdateDeviceBtn_Click(object sender, RoutedEventArgs e)
        {
            ReflashBtn_Click(sender, e);
        }
        #endregion

        #region Application download
        /// <summary>
        /// Fetches the S19 of the application and version chosen in cbxApplications and cbxVersion
        /// into appClass.S19File, stores it as a file that FirmwareName names and returns that
        /// file's name. With nothing chosen it returns string.Empty.
        /// </summary>
        private string GetApplicationS19File()
        {
            string fileName = string.Empty;
            try
            {
                if (appClass.apps != null && cbxApplications.SelectedItem != null && cbxVersion.SelectedItem != null)
                {
                    foreach (KeyValuePair<string, AppClass.App> app in appClass.apps)
                    {
                        if (app.Key == cbxApplications.SelectedItem.ToString() && app.Value.appver.ContainsKey(cbxVersion.SelectedItem.ToString()))
                        {
                            AppClass.App.AppVers appver = app.Value.appver[cbxVersion.SelectedItem.ToString()];
                            appClass.S19File = _WebService.GetAppS19Data(appver.avid);
                            fileName = Path.Combine(Path.GetTempPath(), _WebService.GetAppS19Filename(appver.avid));
                            // One record a line, as SendS19 sends it: HexFile reads the file by lines.
                            File.WriteAllBytes(fileName, AddLinefeed(Encoding.ASCII.GetBytes(appClass.S19File)));
                            FirmwareName = fileName;
                            appClass.Version = Convert.ToInt32(appver.VersionNumber);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateInfoWindowText(ex.Message + "\n");
            }
            return fileName;
        }
        #endregion

        #region Banners and expanders
        private void timerAdBanner_tick(object sender, EventArgs e)
        {
            BackgroundWorker BworkerThreadBanners = new BackgroundWorker();
            BworkerThreadBanners.DoWork += new DoWorkEventHandler(BworkerThreadBanners_DoWork);
            BworkerThreadBanners.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BworkerThreadBanners_RunWorkerCompleted);
            BworkerThreadBanners.RunWorkerAsync();
        }

        /// <summary>
        /// The Home tab's expanders: the updates and the trial applications. Their content is set
        /// by ApplicationInfo and GetApplications.
        /// </summary>
        private void CreateHomeExpander()
        {
            expUpdates = new Expander();
            expUpdates.Header = res_man.GetString("TXT_SOFTWARE", cul);
            expUpdates.Visibility = Visibility.Hidden;
            expTrialApps = new Expander();
            expTrialApps.Header = res_man.GetString("TXT_TRIAL", cul);
            expTrialApps.Visibility = Visibility.Hidden;

            StackPanel homePanel = new StackPanel();
            homePanel.Children.Add(expUpdates);
            homePanel.Children.Add(expTrialApps);
            gridHome.Children.Add(homePanel);
        }

        /// <summary>
        /// The New Releases tab: each application with its long description and the release date
        /// and comment of each version.
        /// </summary>
        private void CreateNewReleasesExpander()
        {
            StringBuilder releases = new StringBuilder();
            if (appClass.apps != null)
            {
                foreach (KeyValuePair<string, AppClass.App> app in appClass.apps)
                {
                    releases.Append(app.Key + "\n" + app.Value.LongDescription + "\n");
                    foreach (KeyValuePair<string, AppClass.App.AppVers> appver in app.Value.appver)
                    {
                        releases.Append("  V" + appver.Value.VersionNumber + "  " + appver.Value.ReleaseDate + "  " + appver.Value.Comment + "\n");
                    }
                    releases.Append("\n");
                }
            }

            expNewReleases = new Expander();
            expNewReleases.Header = tabNewReleases.Header;
            expNewReleases.IsExpanded = true;
            expNewReleases.Content = new ScrollViewer { Content = new TextBlock { Text = releases.ToString(), TextWrapping = TextWrapping.Wrap } };
            gridNewReleases.Children.Add(expNewReleases);
        }

        /// <summary>
        /// The Trial Applications tab: the trial applications offered in lbxAvailable and a button
        /// to try them. Returns true when there is one.
        /// </summary>
        private bool CreateTrialApplicationsTabExpander()
        {
            StackPanel trialPanel = new StackPanel();
            foreach (AppClass.STApps stApp in lbxAvailable.Items)
            {
                if (IsTrialApp(stApp))
                {
                    trialPanel.Children.Add(new TextBlock { Text = stApp.Name + "  " + stApp.Description, TextWrapping = TextWrapping.Wrap });
                }
            }
            bool isTrialOffered = trialPanel.Children.Count > 0;

            Button btnTryTrialApps = new Button();
            btnTryTrialApps.Content = res_man.GetString("TXT_TRIAL", cul);
            btnTryTrialApps.IsEnabled = isTrialOffered && !appClass.isTrialSelected;
            btnTryTrialApps.Click += new RoutedEventHandler(btnTryTrialApps_Click);
            trialPanel.Children.Add(btnTryTrialApps);

            expTrialApplicationsTab = new Expander();
            expTrialApplicationsTab.Header = res_man.GetString("TXT_TRIAL_APPS_AVAILABLE", cul);
            expTrialApplicationsTab.IsExpanded = isTrialOffered;
            expTrialApplicationsTab.Content = trialPanel;
            gridTrialApplications.Children.Add(expTrialApplicationsTab);
            return isTrialOffered;
        }

        /// <summary>
        /// Selects the trial applications beside the updates already selected, adds them to the
        /// device's list and starts the update with them kept.
        /// </summary>
        private void btnTryTrialApps_Click(object sender, RoutedEventArgs e)
        {
            appClass.isTrialSelected = true;
            appClass.isAutoUpdateTrial = true;
            foreach (AppClass.STApps stApp in lbxAvailable.Items)
            {
                if (IsTrialApp(stApp) && !lbxAvailable.SelectedItems.Contains(stApp))
                {
                    lbxAvailable.SelectedItems.Add(stApp);
                }
            }
            btnAdd_Click(this, null);
            ReflashBtn_Click(this, null);
        }

        /// <summary>
        /// A trial application's name holds "(" + the trial word + ":", as AddAvailableApps names it.
        /// </summary>
        private bool IsTrialApp(AppClass.STApps stApp)
        {
            return stApp.Name != null && stApp.Name.ToLower().Contains("(" + res_man.GetString("TXT_TRIAL", cul).ToLower() + ":");
        }
        #endregion
    }
}
