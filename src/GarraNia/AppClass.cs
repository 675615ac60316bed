/*
 * Holds the program's shared, mutable state in one static instance: identity strings, version
 * numbers, a long set of boolean flags, dictionaries of applications, adverts and saved DTC slots.
 * The nested classes are the record shapes stored in those dictionaries and lists. Every field is
 * public and is read or changed directly; this class has no locking, validation or change
 * notification, so callers decide when each value is set and read.
 */
namespace GarraNia
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The state shared by the window, the PDF report and the FTDI reader: the attached device,
    /// its applications and the saved DTC slots.
    /// </summary>
    public class AppClass
    {
        /// <summary>
        /// Created when the type initializes. The constructor stays public, so a separately
        /// constructed AppClass holds its own state, apart from Instance.
        /// </summary>
        public static AppClass Instance = new AppClass();

        public enum InternetConnectionState
        {
            INTERNET_CONNECTION_OFFLINE,
            INTERNET_CONNECTION_ONLINE
        }

        #region Device
        public string Application = string.Empty;
        public string SerialNumber = string.Empty;
        public string DeviceID = string.Empty;
        public string hostname = string.Empty;
        public string domain = string.Empty;
        public string previousDevice = string.Empty;
        public string currentDevice = string.Empty;
        public string currentApplication = string.Empty;
        public string S19File = string.Empty;
        public string manufacturer = string.Empty;
        public string SubscriptionExpiryDate = string.Empty;
        public string DATime = string.Empty;
        public string InfoWindowBuffer = string.Empty;

        public int Version;
        public int MenuAppVersion;
        public int ptbid;
        public int iImage;

        /// <summary>
        /// Starts offline, so code that reads the status before anything updates it sees the device
        /// as offline.
        /// </summary>
        public InternetConnectionState InternetStatus = InternetConnectionState.INTERNET_CONNECTION_OFFLINE;
        #endregion

        #region Flags
        public bool isDAST512;
        public bool isAdvanced512Form;
        public bool isAutoUpdateTrial;
        public bool isTrialSelected;
        public bool isReflashing;
        public bool isValidationBuild;
        public bool isConnected;
        public bool isDeviceUpdating;
        public bool isDeviceUpdated;
        public bool isServiceMenuApp;
        public bool isChinese;
        public bool isPDIPlus;
        public bool isAirCompRep;
        public bool isBRATAVIK;
        public bool isEraseSPI;
        public bool isMenuApplication;
        public bool isInactive;
        public bool isInActiveDevice;
        public bool isRTCSupported;
        public bool isRTCSet;
        public bool isMultiLanguage;
        public bool isDAVINAHostConfigureOK;
        public bool isListDevicesOK;
        public bool isTurkish;
        public bool is512Disconnected;
        public bool isSendingFeedback;
        public bool isServerFirewallIssue;
        public bool isFeedback;
        public bool isFeedbackSent;
        public bool isSubscriptionReq;
        public bool isDTCPrintout;
        public bool isErase512Required;
        public bool isFranchised;
        public bool isWebserviceAvailable;
        #endregion

        #region Applications
        /// <summary>
        /// Unlike adverts, text and dtcInfo below, these seven dictionaries get no initializer and
        /// are null until other code assigns them; reading one before that throws
        /// NullReferenceException.
        /// </summary>
        public Dictionary<string, App> apps;
        public Dictionary<string, App> apps512;
        public Dictionary<string, App> apps512Existing;
        public Dictionary<string, App> apps512ForDeletion;
        public Dictionary<string, App> apps512Deleted;
        public Dictionary<string, App> apps512Added;
        public Dictionary<string, App> apps512Selected;

        public Dictionary<int, Adverts> adverts = new Dictionary<int, Adverts>();
        public TextUpdate text = new TextUpdate();
        /// <summary>
        /// Keyed by slot number; the constructor fills it.
        /// </summary>
        public Dictionary<int, DTCInfo> dtcInfo = new Dictionary<int, DTCInfo>();
        #endregion

        public AppClass()
        {
            // Creates slots 1 to 5 inclusive with empty DTCInfo objects, so dtcInfo[1] through
            // dtcInfo[5] always exist on a new instance, while dtcInfo[0] or dtcInfo[6] throws
            // KeyNotFoundException. Calling Add again for an existing slot would throw
            // ArgumentException.
            for (int slot = 1; slot <= 5; slot++)
            {
                dtcInfo.Add(slot, new DTCInfo());
            }
        }

        public class App
        {
            public int id;
            public string Name = string.Empty;
            /// <summary>
            /// Starts at -1 rather than 0, so a value that was never set differs from a zero read
            /// from data.
            /// </summary>
            public int trial = -1;
            public int appNumber;
            public string Description = string.Empty;
            public string LongDescription = string.Empty;
            public string pName = string.Empty;
            public string pNum = string.Empty;
            public bool isSelectedForUpdate;
            public bool isSelectedForDelete;
            public string selectedVersionNumber = string.Empty;
            /// <summary>
            /// The constructor creates this map, so a new App has an empty, non-null version list
            /// keyed by string.
            /// </summary>
            public Dictionary<string, AppVers> appver;

            public App()
            {
                appver = new Dictionary<string, AppVers>();
            }

            public class AppVers
            {
                public int avid;
                public string VersionNumber = string.Empty;
                public string Comment = string.Empty;
                public string ReleaseDate = string.Empty;
            }
        }

        /// <summary>
        /// One row of the 512 application lists; the lists sort by sortOrder and show Name.
        /// </summary>
        public class STApps : IComparable<STApps>
        {
            public string Name = string.Empty;
            public string Description = string.Empty;
            public int trial = -1;
            public string Version512 = string.Empty;
            public string SelectedVersion = string.Empty;
            /// <summary>
            /// Version and avid start null; nothing here keeps their lengths equal or pairs their
            /// entries.
            /// </summary>
            public string[] Version;
            public int[] avid;
            public int sortOrder;

            /// <summary>
            /// Orders by sortOrder ascending. For example, 2 against 5 gives a negative result, so
            /// a sort puts the first row ahead. Equal values return 0, and List.Sort is not stable,
            /// so rows with equal sortOrder may swap places. A null other throws
            /// NullReferenceException.
            /// </summary>
            public int CompareTo(STApps other)
            {
                return sortOrder.CompareTo(other.sortOrder);
            }

            public override string ToString()
            {
                return Name;
            }
        }

        public class TextUpdate
        {
            public bool isMenuTextUpdateReq;
            public bool isAppTextUpdateReq;
            public bool isDTCTextUpdateReq;
            public bool isLiveDataTextUpdateReq;
        }

        public class DTCInfo
        {
            public string date = string.Empty;
            public string time = string.Empty;
            public string vin = string.Empty;
            /// <summary>
            /// Null until assigned. Each slot's dtcData map starts empty, keyed by int.
            /// </summary>
            public byte[] data;
            public Dictionary<int, DTCData> dtcData = new Dictionary<int, DTCData>();
        }

        public class DTCData
        {
            public string dtcNumber = string.Empty;
            public string ecuName = string.Empty;
            public string distance = string.Empty;
            public string dtcDescription = string.Empty;
            public string dtcStatus = string.Empty;
        }

        public class Adverts
        {
            public byte[] image;
            public string text = string.Empty;
            public string title = string.Empty;
        }
    }
}
