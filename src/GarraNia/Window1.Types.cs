/*
 * Holds shared state and small data types for the Window1 partial class. Three static byte buffers
 * and a memory stream are shared by every Window1 instance rather than held per window. Three
 * plain classes carry strings for a vehicle, a firmware entry and a dealer record. The file also
 * declares a flags enum for connection state, a one-string delegate and a three-value enum for
 * file kinds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Resources;
using System.Windows.Forms;
using System.Media;
using System.Security.Cryptography;
using System.Windows.Media.Animation;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Annotations;
using FTD2XX_NET;
using System.Net.Sockets;
using XmlReader = System.Xml.XmlReader;
using XmlDocument = System.Xml.XmlDocument;
using XmlNodeList = System.Xml.XmlNodeList;
using XmlNode = System.Xml.XmlNode;
using XmlNodeType = System.Xml.XmlNodeType;

namespace GarraNia
{
    /// <summary>
    /// Window1's nested types, enums and delegate, and its shared buffers.
    /// </summary>
    public partial class Window1 : Window, IProgressContext
    {

        #region Miscellaneous Information

        /// <summary>
        /// Starts as null, so any code that reads it needs a stream assigned first. Being static,
        /// one stream is shared by all windows.
        /// </summary>
        private static MemoryStream mem = null;
        /// <summary>
        /// A fixed 100-byte buffer: valid indexes run from 0 to 99, and writing at index 100 or
        /// above throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] AppSw = new byte[100];

        /// <summary>
        /// A one-element byte array, so the stored length can only be 0 to 255. Because it is an
        /// array, a method that receives it can change the shared value.
        /// </summary>
        public static byte[] AppSwLength = new byte[1];

        #endregion

        #region Custom Class Definitions

        /// <summary>
        /// Both properties read and write their backing fields with no checks, so VIN and
        /// Registration stay null until they are set.
        /// </summary>
        public class Vehicle
        {
            private string __VIN;
            private string __Registration;

            public string VIN
            {
                get { return __VIN; }
                set { __VIN = value; }
            }

            public string Registration
            {
                get { return __Registration; }
                set { __Registration = value; }
            }

        }


        /// <summary>
        /// All five strings start as null. ReleaseDate is kept as text, so nothing here parses or
        /// checks a date.
        /// </summary>
        public class DACANFirmware
        {
            private string __Name;
            private string __Description;
            private string __File;
            private string __ReleaseDate;
            private string __Comments;

            public string Name
            {
                get { return __Name; }
                set { __Name = value; }
            }

            public string Description
            {
                get { return __Description; }
                set { __Description = value; }
            }

            public string File
            {
                get { return __File; }
                set { __File = value; }
            }

            public string ReleaseDate
            {
                get { return __ReleaseDate; }
                set { __ReleaseDate = value; }
            }

            public string Comments
            {
                get { return __Comments; }
                set { __Comments = value; }
            }
        }


        /// <summary>
        /// Unlike the property-based classes above, these public fields start as string.Empty, so
        /// an unset field reads as "" rather than null.
        /// </summary>
        public class PAGCodes
        {
            public string Brand_Code = string.Empty;
            public string Brand_Number = string.Empty;
            public string Country_Code = string.Empty;
            public string Dealership_Number = string.Empty;
            public string District = string.Empty;
            public string Status_Short_Name = string.Empty;
            public string Trading_Title = string.Empty;
            public string Fax = string.Empty;
            public string Addr_1 = string.Empty;
            public string Addr_2 = string.Empty;
            public string NSC_Number = string.Empty;
            public string Town = string.Empty;
            public string Addr_3 = string.Empty;
            public string PostCode = string.Empty;
            public string Telecom_Number = string.Empty;
            public string Email = string.Empty;
            public string URL = string.Empty;
            public string Latitude = string.Empty;
            public string Longitude = string.Empty;
        }

        #endregion

        #region Internet Connectivity Checker

        /// <summary>
        /// Bit values for the connection-state flags, so several can be set at once and each is
        /// tested with a mask rather than by equality. 0x8 is not used. A state of 0x3 means
        /// both modem and LAN.
        /// </summary>
        [Flags]
        enum ConnectionState : int
        {
            INTERNET_CONNECTION_MODEM = 0x1,
            INTERNET_CONNECTION_LAN = 0x2,
            INTERNET_CONNECTION_PROXY = 0x4,
            INTERNET_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40

        }
        #endregion

        #region Delegate Declaration
        /// <summary>
        /// Any method that takes one string and returns void can be bound to this delegate.
        /// </summary>
        public delegate void UpdateInfoWindowDelegate(string Text);
        #endregion

        /// <summary>
        /// The numbers are explicit. Because s19 is 0, it is also the default value of an s19Type
        /// field that has not been set.
        /// </summary>
        public enum s19Type
        {
            s19 = 0,
            Lookup = 1,
            Text = 2
        }
    }
}
