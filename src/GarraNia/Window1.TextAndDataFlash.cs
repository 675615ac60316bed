/*
 * Fetches text and lookup tables from a web service and writes them to the connected device, and
 * holds the device steps that list, configure, transfer to, verify and reset it.
 * Update512TextChinese and Update512Text fetch one DataSet per table and keep the last row's
 * S19Text and S19Lookup values. They rebuild the lookup by turning its first 200 hex characters
 * into 100 characters with HexToString, then place the result in appClass.S19File just before each
 * Flash call. FlashPDIPlus, FlashAirCompressorReplacement and ResetReconnectDevice share the
 * appClass flags isListDevicesOK and isDAVINAHostConfigureOK: devices are listed first, then
 * host-configured, and a flash ends by resetting the device and clearing both flags.
 * appClass.currentApplication carries the step name into the progress messages.
 */
namespace GarraNia
{
    public partial class Window1 
    {
        /// <summary>
        /// Runs a fixed sequence of table steps. First come the English application text and
        /// lookup, then the Chinese index and character lookups. After those, as the flags in
        /// appClass.text allow, come the Chinese DTC, DTC index, DTC type, DTC type index, ECU, ECU
        /// index, menu, application and live-data lookups. Each step has its own try block, so an
        /// exception in one step is caught and the next step still runs. After the first step, only
        /// lookup data is sent.
        /// </summary>
        private void Update512TextChinese()
        {
            // s19String is read only in the first step; every later step reads the S19Lookup
            // column alone.
            string s19String = string.Empty;
            string s19Lookup = string.Empty;
            string strASDPrefix = string.Empty;

            if (appClass.manufacturer != "BRATAVIK")
            {
                strASDPrefix = appClass.manufacturer;
            }


            // FlashPDIPlus and FlashAirCompressorReplacement put this name into their transfer and
            // verify messages. Each step sets it from a literal and appends " data" before its
            // lookup flash, so the text flash and the lookup flash of one step show different
            // names.
            appClass.currentApplication = "application text";

            // Cleared at the start of each step. If the service returns no data set or no rows,
            // the empty local values are what get placed here and passed on to Flash.
            appClass.S19File = string.Empty;

            try
            {
                // The three locals form a chain. Each one is filled only when the one before it is
                // non-null, so a null DataSet leaves the view null and the row loop is skipped.
                System.Data.DataView tempDataView = null;
                System.Data.DataTable tempDataTable = null;
                System.Data.DataSet tempDataSet = null;

                // This first step asks for the English application table, although every later
                // request in this method asks for Chinese.
                tempDataSet = _WebService.GetTextS19Data("app", "english");

                // Tables[0] is taken without checking the table count. A DataSet with no tables
                // makes the indexer throw, and the catch below absorbs it, so neither flash of
                // this step runs.
                if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                if (tempDataView != null)
                {
                    // Each row overwrites s19String and s19Lookup, so with several rows only the
                    // last row is flashed. With no rows, both stay empty.
                    foreach (object row in tempDataView)
                    {
                        System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;
                        s19String = dataRowView["S19Text"].ToString();

                        s19Lookup = dataRowView["S19Lookup"].ToString();
                        // The lookup is split at character 200. The first 200 hex characters
                        // become 100 characters through HexToString, and the rest is appended
                        // unchanged. A lookup shorter than 200 characters makes Substring throw
                        // ArgumentOutOfRangeException, and the catch then skips both flashes of
                        // this step.
                        string header = s19Lookup.Substring(0, 200);
                        string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                        // For example, a header starting "4142" turns into "AB", so the
                        // 200-character header becomes 100 characters and the whole lookup gets
                        // 100 characters shorter.
                        header = HexToString(header);
                        s19Lookup = header + rest;
                    }
                }
                // The text image is flashed before the lookup. Both flashes read S19File, which is
                // overwritten between the two calls, so the order of assignment and call must stay
                // paired.
                appClass.S19File = s19String;
                Flash(Window1.s19Type.Text);


                // Appending turns "application text" into "application text data" for the lookup
                // flash.
                appClass.currentApplication = appClass.currentApplication + " data";
                appClass.S19File = s19Lookup;
                Flash(Window1.s19Type.Lookup);
            }

            catch(System.Exception e)
            {
                // The message is kept only in a local. The failure is not reported, and execution
                // continues with the next step.
                string strerror = e.Message;
            }

            // Because each following step resets currentApplication from a literal, the " data"
            // suffix added by the step before does not pile up.
            appClass.currentApplication = "text index";
            
            appClass.S19File = string.Empty;
            // s19Lookup is cleared here so that a step whose query returns no rows flashes an
            // empty lookup instead of the previous step's data.
            s19Lookup = string.Empty;

            try
            {
                System.Data.DataView tempDataView = null;
                System.Data.DataTable tempDataTable = null;
                System.Data.DataSet tempDataSet = null;


                // From here on, only the S19Lookup column is read; S19Text is ignored for these
                // Chinese tables.
                tempDataSet = _WebService.GetTextS19Data("index", "chinese");

                if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                if (tempDataView != null)
                {
                    foreach (object row in tempDataView)
                    {
                        System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                        s19Lookup = dataRowView["S19Lookup"].ToString();
                        string header = s19Lookup.Substring(0, 200);
                        string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                        header = HexToString(header);
                        s19Lookup = header + rest;
                    }
                }
                appClass.currentApplication = appClass.currentApplication + " data";
                appClass.S19File = s19Lookup;
                Flash(Window1.s19Type.Lookup);
            }

            catch(System.Exception e)
            {
                string strerror = e.Message;
            }


            // The character table runs the same steps. Its separate try block means a failure in
            // the index step does not stop it.
            appClass.currentApplication = "text character";

            appClass.S19File = string.Empty;
            s19Lookup = string.Empty;

            try
            {
                System.Data.DataView tempDataView = null;
                System.Data.DataTable tempDataTable = null;
                System.Data.DataSet tempDataSet = null;

                tempDataSet = _WebService.GetTextS19Data("character", "chinese");

                if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                if (tempDataView != null)
                {
                    foreach (object row in tempDataView)
                    {
                        System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                        s19Lookup = dataRowView["S19Lookup"].ToString();
                        string header = s19Lookup.Substring(0, 200);
                        string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                        header = HexToString(header);
                        s19Lookup = header + rest;
                    }
                }
                appClass.currentApplication = appClass.currentApplication + " data";
                appClass.S19File = s19Lookup;
                Flash(Window1.s19Type.Lookup);
            }

            catch(System.Exception e)
            {
                string strerror = e.Message;
            }


            // The next six steps run only when isDTCTextUpdateReq is set. They request "dtc",
            // "dtcindex", "dtctype", "dtctypeindex", "ecu" and "ecuindex" in that order, each in
            // its own try block, and none of them clears the flag.
            if (appClass.text.isDTCTextUpdateReq == true)
            {
                // The lookup flash of this step is announced as "text DTC data".
                appClass.currentApplication = "text DTC";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("dtc", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }


                // Table keys in this block are plain names with no manufacturer prefix, unlike the
                // DTC requests in Update512Text.
                appClass.currentApplication = "text DTC index";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("dtcindex", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }


                appClass.currentApplication = "text DTC type";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("dtctype", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }


                appClass.currentApplication = "text DTC type index";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("dtctypeindex", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }


                // The ECU and ECU index steps close the DTC block and, like the four before them,
                // depend only on isDTCTextUpdateReq.
                appClass.currentApplication = "text ECU";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("ecu", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }


                appClass.currentApplication = "text ECU index";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("ecuindex", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }
            }


            // isMenuApplication is the flag that FlashPDIPlus and FlashAirCompressorReplacement
            // test before calling _S19ReFlash. It is cleared here and not set again in this
            // method.
            if (appClass.text.isMenuTextUpdateReq == true)
            {
                appClass.isMenuApplication = false;
                appClass.currentApplication = "menu text";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("menu", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }
            }


            // This step asks for the "app" table a second time, now in Chinese, and flashes only
            // its lookup. The English text and lookup of that table were already sent in the first
            // step.
            if (appClass.text.isAppTextUpdateReq == true)
            {
                appClass.currentApplication = "application text";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    tempDataSet = _WebService.GetTextS19Data("app", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }
            }


            // Live data is the only step in this method that clears its request flag.
            if (appClass.text.isLiveDataTextUpdateReq == true)
            {
                appClass.currentApplication = "live data text";

                appClass.S19File = string.Empty;
                s19Lookup = string.Empty;
                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;

                    tempDataView = null;
                    tempDataTable = null;
                    tempDataSet = null;

                    tempDataSet = _WebService.GetTextS19Data("livedata", "chinese");

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }

                    
                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                    // The flag is cleared only after Flash returns. If the fetch, the split or
                    // Flash throws, the flag stays set, and a later call of this method attempts
                    // live data again.
                    appClass.text.isLiveDataTextUpdateReq = false;
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }
            }
        }

        /// <summary>
        /// Update path for a single language. It sends the menu, application, DTC and live-data
        /// tables according to the flags in appClass.text. The DTC and live-data names get the
        /// manufacturer prefix when the manufacturer is not BRATAVIK.
        /// </summary>
        private void Update512Text(string language)
        {
            string s19String = string.Empty;
            string s19Lookup = string.Empty;
            string strASDPrefix = string.Empty;

            // Only BRATAVIK uses the unprefixed table names. Every other manufacturer's name is
            // prepended to the table key.
            if (appClass.manufacturer != "BRATAVIK")
            {
                strASDPrefix = appClass.manufacturer;
            }

            // Unlike the Chinese path, the menu step here reads only S19Text and flashes it as
            // Text; no lookup is sent for the menu table.
            if (appClass.text.isMenuTextUpdateReq == true)
            {
                appClass.isMenuApplication = false;
                appClass.currentApplication = "menu text";

                appClass.S19File = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    // The menu table uses the caller's language and no manufacturer prefix.
                    tempDataSet = _WebService.GetTextS19Data("menu", language);

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;
                            // Only the last row's S19Text is kept. With no rows, s19String keeps
                            // its value, which is empty on entry to the method.
                            s19String = dataRowView["S19Text"].ToString();
                        }
                    }
                    appClass.S19File = s19String;
                    Flash(Window1.s19Type.Text);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }
            }


            if (appClass.text.isAppTextUpdateReq == true)
            {
                appClass.currentApplication = "application text";

                appClass.S19File = string.Empty;
                // s19String is reset but s19Lookup is not. Nothing before this step writes
                // s19Lookup, so it is still empty when no rows come back.
                s19String = string.Empty;

                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;


                    // "app" is requested without strASDPrefix, unlike the DTC and live-data
                    // tables.
                    tempDataSet = _WebService.GetTextS19Data("app", language);

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;
                            s19String = dataRowView["S19Text"].ToString();

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }
                    // Text goes first, then the lookup under the name with " data" appended, in
                    // the same order as the first step of the Chinese path.
                    appClass.S19File = s19String;
                    Flash(Window1.s19Type.Text);


                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }
            }


            if (appClass.text.isDTCTextUpdateReq == true)
            {
                // Because the bound is 1, only the x == 0 pass (the "dtc" table) runs. The x == 1
                // and x == 2 branches choose the "dtctype" and "ecu" tables. When the manufacturer
                // is not BRATAVIK, the x == 1 branch jumps x to 2 so that the "dtctype" table is
                // bypassed.
                for (int x = 0; x < 1; x++)
                {
                    if (x == 0)
                    {
                        appClass.currentApplication = "DTC text";
                    }
                    else if (x == 1)
                    {
                        if (appClass.manufacturer == "BRATAVIK")
                        {
                            appClass.currentApplication = "DTC type text";
                        }
                        else
                        {
                            // The fetch below picks its table from x after this reassignment. For
                            // a manufacturer other than BRATAVIK, that pass therefore requests
                            // strASDPrefix + "ecu" under the name "ECU text".
                            x = 2;
                            appClass.currentApplication = "ECU text";
                        }
                    }
                    else if (x == 2)
                    {
                        appClass.currentApplication = "ECU text";
                    }

                    // All three values are cleared on each pass, so a pass that gets no rows does
                    // not resend the images of the pass before.
                    appClass.S19File = string.Empty;
                    s19String = string.Empty;
                    s19Lookup = string.Empty;

                    try
                    {
                        System.Data.DataView tempDataView = null;
                        System.Data.DataTable tempDataTable = null;
                        System.Data.DataSet tempDataSet = null;


                        if (x == 0)
                        {
                            // strASDPrefix is empty for BRATAVIK, so the plain name "dtc" is
                            // requested. For any other manufacturer, the manufacturer string is
                            // put in front of the table name.
                            tempDataSet = _WebService.GetTextS19Data((strASDPrefix + "dtc"), language);
                        }
                        else if (x == 1)
                        {
                            // With a manufacturer value of XYZ, this key becomes "XYZdtctype"; for
                            // BRATAVIK it is just "dtctype".
                            tempDataSet = _WebService.GetTextS19Data((strASDPrefix + "dtctype"), language);
                        }
                        else if (x == 2)
                        {
                            tempDataSet = _WebService.GetTextS19Data((strASDPrefix + "ecu"), language);
                        }

                        if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                        if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                        if (tempDataView != null)
                        {
                            foreach (object row in tempDataView)
                            {
                                System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;
                                // Both columns come from the same row in one iteration, so the
                                // text and lookup flashed for a pass belong together.
                                s19String = dataRowView["S19Text"].ToString();

                                s19Lookup = dataRowView["S19Lookup"].ToString();
                                string header = s19Lookup.Substring(0, 200);
                                string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                                header = HexToString(header);
                                s19Lookup = header + rest;
                            }
                        }
                        appClass.S19File = s19String;
                        Flash(Window1.s19Type.Text);


                        // Here S19File is set before the name gets " data". Both happen before
                        // Flash, so Flash sees the same state as in the other steps.
                        appClass.S19File = s19Lookup;
                        appClass.currentApplication = appClass.currentApplication + " data";
                        Flash(Window1.s19Type.Lookup);
                    }

                    catch(System.Exception e)
                    {
                        string strerror = e.Message;
                    }
                }
            }


            if (appClass.text.isLiveDataTextUpdateReq == true)
            {
                appClass.currentApplication = "live data text";

                appClass.S19File = string.Empty;
                // This step sends only a lookup; s19String is not touched.
                s19Lookup = string.Empty;
                try
                {
                    System.Data.DataView tempDataView = null;
                    System.Data.DataTable tempDataTable = null;
                    System.Data.DataSet tempDataSet = null;

                    // The registry language is lower-cased so it compares equal to "english"
                    // regardless of case. It is also the form sent to the service.
                    string strLanguageReg = Get512LanguageFromReg().ToLower();

                    // An English registry setting skips the probe, so the caller's language is
                    // used even when it is not English.
                    if (strLanguageReg != "english")
                    {
                        // This first request is a probe. Its data is never flashed and is used
                        // only to see whether the registry-language table has any rows.
                        tempDataSet = _WebService.GetTextS19Data((strASDPrefix + "livedata"), strLanguageReg);

                        if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                        if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                        if (tempDataView != null)
                        {
                            foreach (object row in tempDataView)
                            {
                                System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                                // Any row at all switches the final fetch to the registry
                                // language. For example, with language "german" and a registry
                                // value of "French", a non-empty "french" table leads to a
                                // "french" fetch. An empty or null result keeps "german".
                                language = strLanguageReg;
                            }
                        }
                    }
                    // The probe's objects are dropped, and the table is fetched a second time with
                    // whichever language was chosen, still with the manufacturer prefix.
                    tempDataView = null;
                    tempDataTable = null;
                    tempDataSet = null;

                    tempDataSet = _WebService.GetTextS19Data((strASDPrefix + "livedata"), language);

                    if (tempDataSet != null) { tempDataTable = tempDataSet.Tables[0]; }
                    if (tempDataTable != null) { tempDataView = tempDataTable.DefaultView; }

                    if (tempDataView != null)
                    {
                        foreach (object row in tempDataView)
                        {
                            System.Data.DataRowView dataRowView = (System.Data.DataRowView)row;

                            s19Lookup = dataRowView["S19Lookup"].ToString();
                            string header = s19Lookup.Substring(0, 200);
                            string rest = s19Lookup.Substring(200, s19Lookup.Length - 200);
                            header = HexToString(header);
                            s19Lookup = header + rest;
                        }
                    }

                    appClass.currentApplication = appClass.currentApplication + " data";
                    appClass.S19File = s19Lookup;
                    Flash(Window1.s19Type.Lookup);
                    // As in the Chinese path, the flag is cleared only when every step above ran
                    // without throwing.
                    appClass.text.isLiveDataTextUpdateReq = false;
                }

                catch(System.Exception e)
                {
                    string strerror = e.Message;
                }
            }
        }

        /// <summary>
        /// The HexToString function converts pairs of hex digits to a string
        /// </summary>
        /// <param name="hexString">The hexadecimal string to convert</param>
        private string HexToString(string hexString)
        {
            string result = string.Empty;
            // i advances by two per pass, through the loop's i++ plus the one at the end of the
            // body, so each pass reads one two-digit pair. For example, "4A42" yields 0x4A = 74
            // and 0x42 = 66, giving "JB", so the output is half the input length.
            for (int i = 0; i < hexString.Length; i++)
            {
                // An odd-length input makes Substring(i, 2) throw on the last digit, and a non-hex
                // digit makes Convert.ToInt32 throw FormatException. Neither is caught here, so
                // the caller's catch handles it.
                int tmp = System.Convert.ToInt32(hexString.Substring(i, 2), 16);
                // Two hex digits give a value from 0 to 255, and each value becomes exactly one
                // character; none of these values is a surrogate, so ConvertFromUtf32 does not
                // throw for them.
                result += char.ConvertFromUtf32(tmp);
                // This second increment skips the second digit of the pair; without it the loop
                // would read overlapping pairs.
                i++;
            }
            return result;
        }

        /// <summary>
        /// Resets the device if it was configured, then waits for it to be listed again and
        /// host-configures it. It returns true only when listing and configuration both succeed. In
        /// the worst case it blocks for up to 2 s of fixed waits, plus 250 × 250 ms = 62.5 s of
        /// listing attempts, plus 5 × 250 ms = 1.25 s of configure attempts.
        /// </summary>
        private bool ResetReconnectDevice()
        {

            bool connectionOK = false;
            try
            {

                // _ResetDevice is called only when host configuration had succeeded, and the 1 s
                // pause comes before it.
                if (appClass.isDAVINAHostConfigureOK == true)
                {
                    System.Threading.Thread.Sleep(1000);
                    DACommsWrapper._ResetDevice();
                }

                // Both flags are cleared whether or not a reset was sent, so the code below, and
                // any later flash call, redoes listing and configuration.
                appClass.isDAVINAHostConfigureOK = false;
                appClass.isListDevicesOK = false;
                System.Threading.Thread.Sleep(1000);

                int retry = 0;
                while (retry < 250)
                {

                    // A return of 1 from _ListDevices counts as success; any other value is one
                    // more failed attempt.
                    if(DACommsWrapper._ListDevices() == 1)
                    {

                        appClass.isListDevicesOK = true;
                        connectionOK = true;
                        break;

                    }
                    else
                    retry++;
                    // The else applies only to retry++. This 250 ms sleep runs after every failed
                    // attempt and is skipped by the break on success.
                    System.Threading.Thread.Sleep(250);

                }

                if (connectionOK)
                {

                    // connectionOK is reused for the configure result, so a device that was listed
                    // but could not be configured makes the method return false.
                    connectionOK = false;
                    retry = 0;

                    if (appClass.isDAVINAHostConfigureOK == false)
                    {

                        while (retry < 5)
                        {

                            // A return of 0 from _HostConfigure(0) is success, and at most five
                            // attempts are made.
                            if (DACommsWrapper._HostConfigure(0) == 0)
                            {
                                connectionOK = true;
                                appClass.isDAVINAHostConfigureOK = true;
                                break;
                            }
                            retry++;
                            System.Threading.Thread.Sleep(250);

                        }

                    }

                }

            }

            catch (System.Exception ex)
            {
                // Exceptions are swallowed. connectionOK is false at every point where a call can
                // throw, so an exception always leads to a false return.
                string strerror = ex.Message;
            }

            return connectionOK; 
        }

        /// <summary>
        /// Transfers data to the device through SendS19PlatformXMLPartBinary and verifies it with
        /// _S19FlashReview. Before that, it lists and host-configures the device when the shared
        /// flags show this has not happened. isHomeTab chooses between progressBarHome and
        /// progressBar1, and when true it suppresses every info-window message. Unless an exception
        /// escapes first, each call ends by resetting the device and clearing both flags, which
        /// adds 10 s of sleeps.
        /// </summary>
        private bool FlashPDIPlus(Window1.s19Type flashType, bool isHomeTab)
        {
            // flashIsOK starts true so that, when devices are already listed, the configuration
            // block below still runs.
            bool flashIsOK = true;

            try
            {


                // A disconnected device skips every device call except the reset at the end of the
                // method.
                if (appClass.is512Disconnected == false)
                {
                    if (appClass.isListDevicesOK == false)
                    {
                        int retry = 0;
                        
                        // Up to 250 attempts 250 ms apart, about 62.5 s in total. flashIsOK ends
                        // false if no attempt returns 1.
                        while (retry < 250)
                        {
                            if (DACommsWrapper._ListDevices() == 1)
                            {
                                appClass.isListDevicesOK = true;
                                flashIsOK = true;
                                break;
                            }
                            else
                            {
                                appClass.isListDevicesOK = false;
                                flashIsOK = false;
                            }
                            retry++;
                            System.Threading.Thread.Sleep(250);

                        }
                    }

                    // flashIsOK is set back to false and becomes true only after a successful
                    // _HostConfigure(0), or when the device was already configured.
                    if (flashIsOK == true)
                    {
                        flashIsOK = false;
                        int retry = 0;

                        if (appClass.isDAVINAHostConfigureOK == false)
                        {
                            while (retry < 5)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    flashIsOK = true;
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }

                                retry++;
                                System.Threading.Thread.Sleep(250);

                            }

                        }
                        else
                        {
                            flashIsOK = true;
                        }
                        
                        
                    }

                    // The transfer runs only when the device is host-configured. Otherwise the
                    // only output is the connection failure text, and only while
                    // appClass.isConnected is true.
                    if (appClass.isDAVINAHostConfigureOK == true)
                    {
                        int iRes = 0;

                        if (iRes == 0 && appClass.isDAVINAHostConfigureOK == true)
                        {

                            if (isHomeTab == false)
                                UpdateInfoWindowText(res_man.GetString("TXT_TRANSFERRING", cul)
                                    + appClass.currentApplication + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));

                            bool isSendS19OK = false;

                            // Only the Lookup type calls SendS19PlatformXMLPartBinary. For Text,
                            // isSendS19OK stays false, so the call ends in the TXT_FAILED branch
                            // and returns false.
                            if (flashType == Window1.s19Type.Lookup)
                            {
                                isSendS19OK = SendS19PlatformXMLPartBinary(isHomeTab);
                            }

                            if (isSendS19OK == true)
                            {
                                if (isHomeTab == false)
                                {

                                    UpdateInfoWindowText("  "
                                        + res_man.GetString("TXT_OK", cul) + "\r\n");

                                    // Names containing "text" get the plain "please wait" ending,
                                    // and other names get TXT_SW_PLEASE_WAIT. Every name set by
                                    // the two update methods in this file contains "text".
                                    if (appClass.currentApplication.Contains("text") == true)
                                        UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul) + appClass.currentApplication
                                            + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));
                                    else
                                        UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul)
                                            + appClass.currentApplication + res_man.GetString("TXT_SW_PLEASE_WAIT", cul));
                                }

                                // A return of 0 from _S19FlashReview counts as accepted; any other
                                // value reports TXT_FAILED and returns false.
                                iRes = DACommsWrapper._S19FlashReview();

                                if (iRes == 0)
                                {
                                    // For a menu application, _S19ReFlash also runs and its result
                                    // replaces iRes, so a reflash failure fails the whole call.
                                    if (appClass.isMenuApplication)
                                    {
                                        iRes = DACommsWrapper._S19ReFlash();
                                    }

                                    if (iRes == 0)
                                    {
                                        if (isHomeTab == false)
                                            UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                    }
                                    else
                                    {
                                        if (isHomeTab == false)
                                            UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                        flashIsOK = false;

                                    }

                                    // The progress bar is filled after a successful review, even
                                    // when the reflash failed. BeginInvoke queues the change on
                                    // the window's Dispatcher at Background priority and returns
                                    // at once, so the WPF control is updated on its own thread
                                    // whichever thread runs this method.
                                    if (isHomeTab == true)
                                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                                              new System.Threading.SendOrPostCallback
                                                                              (
                                                                                  delegate(object e)
                                                                                  {
                                                                                      progressBarHome.Value = progressBarHome.Maximum;
                                                                                  }
                                                                              ), null);
                                    else
                                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                                              new System.Threading.SendOrPostCallback
                                                                              (
                                                                                  delegate(object e)
                                                                                  {
                                                                                      progressBar1.Value = progressBar1.Maximum;
                                                                                  }
                                                                              ), null);


                                }
                                else
                                {
                                    if (isHomeTab == false)
                                        UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                    flashIsOK = false;
                                }
                            }
                            else
                            {
                                if (isHomeTab == false)
                                    UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                flashIsOK = false;
                            }

                        }
                        else
                        {
                            if (isHomeTab == false)
                                UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                            flashIsOK = false;
                        }
                    }
                    else
                    {

                        // When listing or configuration failed, flashIsOK is already false at this
                        // point, so only the message is added.
                        if (appClass.isConnected == true)
                        {

                            if (isHomeTab == false)
                                UpdateInfoWindowText(res_man.GetString("TXT_CONNECTION_FAILED", cul)
                                        + "\r\n\r\n" + res_man.GetString("TXT_USB_ONLY", cul) + "\n");


                        }

                    }
                        
                }
                
                else
                {

                    // The disconnected path reports once and then still goes through the reset
                    // block below.
                    if (isHomeTab == false)
                        UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE", cul) + "\r\n");
                    flashIsOK = false;
                }

                try
                {
                    // The device is reset after every attempt, with 5 s waits before and after.
                    // Both flags are cleared, so the next flash must list and configure again. A
                    // throw here turns the result into false, even after a good transfer.
                    System.Threading.Thread.Sleep(5000);
                    DACommsWrapper._ResetDevice();
                    appClass.isDAVINAHostConfigureOK = false;
                    appClass.isListDevicesOK = false;
                    System.Threading.Thread.Sleep(5000);
                }

                catch (System.Exception ex)
                {
                    flashIsOK = false;
                    string strerror = ex.Message;
                }

              

            }

            catch (System.Exception ex)
            {
                // An exception before the reset block skips the reset, so the flags keep whatever
                // values they had reached.
                string strerror = ex.Message;
                flashIsOK = false;
            }

            return flashIsOK;
        }


        /// <summary>
        /// Repeats FlashPDIPlus step for step: the same listing and configuration retries, the same
        /// Lookup-only transfer, review and optional reflash, the same messages and progress-bar
        /// fill, and the same 10 s reset that clears both shared flags. A change made in one of the
        /// two methods is not picked up by the other.
        /// </summary>
        private bool FlashAirCompressorReplacement(Window1.s19Type flashType, bool isHomeTab)
        {
            bool flashIsOK = true;

            try
            {


                if (appClass.is512Disconnected == false)
                {
                    // Listing is retried only when the shared flag says it has not succeeded since
                    // the last reset.
                    if (appClass.isListDevicesOK == false)
                    {
                        int retry = 0;

                        while (retry < 250)
                        {
                            if (DACommsWrapper._ListDevices() == 1)
                            {
                                appClass.isListDevicesOK = true;
                                flashIsOK = true;
                                break;
                            }
                            else
                            {
                                appClass.isListDevicesOK = false;
                                flashIsOK = false;
                            }
                            retry++;
                            System.Threading.Thread.Sleep(250);

                        }
                    }

                    if (flashIsOK == true)
                    {
                        flashIsOK = false;
                        int retry = 0;

                        // An already configured device is not configured again; the flag left by
                        // an earlier call is trusted as it stands.
                        if (appClass.isDAVINAHostConfigureOK == false)
                        {
                            while (retry < 5)
                            {
                                if (DACommsWrapper._HostConfigure(0) == 0)
                                {
                                    flashIsOK = true;
                                    appClass.isDAVINAHostConfigureOK = true;
                                    break;
                                }

                                retry++;
                                System.Threading.Thread.Sleep(250);

                            }

                        }
                        else
                        {
                            flashIsOK = true;
                        }
                    }

                    if (appClass.isDAVINAHostConfigureOK == true)
                    {
                        int iRes = 0;

                        if (iRes == 0 && appClass.isDAVINAHostConfigureOK == true)
                        {

                            if (isHomeTab == false)
                                UpdateInfoWindowText(res_man.GetString("TXT_TRANSFERRING", cul)
                                    + appClass.currentApplication + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));

                            bool isSendS19OK = false;

                            // As in FlashPDIPlus, a Text flash type sends nothing and is reported
                            // as failed.
                            if (flashType == Window1.s19Type.Lookup)
                            {
                                isSendS19OK = SendS19PlatformXMLPartBinary(isHomeTab);
                            }

                            if (isSendS19OK == true)
                            {
                                if (isHomeTab == false)
                                {

                                    UpdateInfoWindowText("  "
                                        + res_man.GetString("TXT_OK", cul) + "\r\n");

                                    if (appClass.currentApplication.Contains("text") == true)
                                        UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul) + appClass.currentApplication
                                            + res_man.GetString("TXT_DOT_PLEASE_WAIT_DOTDOTDOT", cul));
                                    else
                                        UpdateInfoWindowText(res_man.GetString("TXT_VERIFYING", cul)
                                            + appClass.currentApplication + res_man.GetString("TXT_SW_PLEASE_WAIT", cul));
                                }

                                // Verification runs only after a successful transfer, and its
                                // result decides both the message and the progress-bar fill.
                                iRes = DACommsWrapper._S19FlashReview();

                                if (iRes == 0)
                                {
                                    if (appClass.isMenuApplication)
                                    {
                                        iRes = DACommsWrapper._S19ReFlash();
                                    }

                                    if (iRes == 0)
                                    {
                                        if (isHomeTab == false)
                                            UpdateInfoWindowText("  " + res_man.GetString("TXT_OK", cul) + "\r\n");
                                    }
                                    else
                                    {
                                        if (isHomeTab == false)
                                            UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                        flashIsOK = false;

                                    }

                                    // The fill is queued at Background priority and does not block
                                    // this method's thread.
                                    if (isHomeTab == true)
                                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                                              new System.Threading.SendOrPostCallback
                                                                              (
                                                                                  delegate(object e)
                                                                                  {
                                                                                      progressBarHome.Value = progressBarHome.Maximum;
                                                                                  }
                                                                              ), null);
                                    else
                                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                                                              new System.Threading.SendOrPostCallback
                                                                              (
                                                                                  delegate(object e)
                                                                                  {
                                                                                      progressBar1.Value = progressBar1.Maximum;
                                                                                  }
                                                                              ), null);


                                }
                                else
                                {
                                    if (isHomeTab == false)
                                        UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                    flashIsOK = false;
                                }
                            }
                            else
                            {
                                if (isHomeTab == false)
                                    UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                                flashIsOK = false;
                            }

                        }
                        else
                        {
                            if (isHomeTab == false)
                                UpdateInfoWindowText(res_man.GetString("TXT_FAILED", cul) + "\r\n");
                            flashIsOK = false;
                        }
                    }
                    else
                    {

                        if (appClass.isConnected == true)
                        {

                            if (isHomeTab == false)
                                UpdateInfoWindowText(res_man.GetString("TXT_CONNECTION_FAILED", cul)
                                        + "\r\n\r\n" + res_man.GetString("TXT_USB_ONLY", cul) + "\n");


                        }

                    }

                }

                else
                {

                    if (isHomeTab == false)
                        UpdateInfoWindowText(res_man.GetString("TXT_FAILED_TO_COMMUNICATE", cul) + "\r\n");
                    flashIsOK = false;
                }

                try
                {
                    // This reset runs on success, on failure and on the disconnected path alike,
                    // and the two 5 s sleeps hold the calling thread for 10 s.
                    System.Threading.Thread.Sleep(5000);
                    DACommsWrapper._ResetDevice();
                    appClass.isDAVINAHostConfigureOK = false;
                    appClass.isListDevicesOK = false;
                    System.Threading.Thread.Sleep(5000);
                }

                catch (System.Exception ex)
                {
                    flashIsOK = false;
                    string strerror = ex.Message;
                }



            }

            catch (System.Exception ex)
            {
                // The outer catch turns any escaping exception into a false result without
                // reporting it.
                string strerror = ex.Message;
                flashIsOK = false;
            }
            return flashIsOK;

        }
    }
}
