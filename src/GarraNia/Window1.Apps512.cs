/*
 * Drives the 512-series parts of the main window: it turns the window into a registration form,
 * fills the country list from the web service, and folds the service's app and version rows into
 * appClass.apps512 or appClass.apps512Existing before turning them into STApps lists. The lists
 * are bound to lbxAssigned and lbxAvailable. Call order matters: AddAvailableApps reads
 * lbxAssigned.Items, which Select512Applications binds, and it sets appClass.isBRATAVIK and
 * isRTCSupported, which RegisterDevice then uses to choose the dealer options. The two layout
 * methods resize and reposition the window between a basic and an advanced view. All methods share
 * appClass, _WebService, and the res_man/cul pair for localized text, and most swallow exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window, IProgressContext
    {
        /// <summary>
        /// Clears the product details and shows the registration form for appClass.currentDevice.
        /// Every step runs inside one try, and the catch at the end discards any exception. A
        /// failure part way through therefore leaves the controls in whatever state they had
        /// reached, and the caller gets no signal. The dealer choice reads appClass.isBRATAVIK, so
        /// it reflects whatever AddAvailableApps last set for the device.
        /// </summary>
        private void RegisterDevice()
        {
            try
            {
                // Each product field has a caption label and a value label, and both are blanked.
                // This stops details of a previously shown device from remaining behind the form.
                lblPartName.Content = string.Empty;
                lblPartNameText.Content = string.Empty;
                lblPartNumber.Content = string.Empty;
                lblPartNumberText.Content = string.Empty;
                lblSerialNumber.Content = string.Empty;
                lblSerialNumberText.Content = string.Empty;
                lblFirmware.Content = string.Empty;
                lblFirmwareText.Content = string.Empty;
                lblFirmwareVers.Content = string.Empty;
                lblFirmwareVersText.Content = string.Empty;

                // Hides the update controls (the application and version pickers, the reflash
                // button and the progress bar) and the home-page promotional content. After this,
                // only the registration form and its submit button are left to show.
                lblSoftware.Visibility = Visibility.Hidden;
                cbxApplications.Visibility = Visibility.Hidden;
                lblSoftwareVersion.Visibility = Visibility.Hidden;
                cbxVersion.Visibility = Visibility.Hidden;
                lblSerialNumber.Visibility = Visibility.Hidden;
                lblSerialNumberText.Visibility = Visibility.Hidden;
                lblFirmwareVersText.Visibility = Visibility.Hidden;
                lblFirmwareVers.Visibility = Visibility.Hidden;
                lblFirmwareText.Visibility = Visibility.Hidden;
                lblFirmware.Visibility = Visibility.Hidden;
                ReflashBtn.Visibility = Visibility.Hidden;
                progressBar1.Visibility = Visibility.Hidden;

                advertImage1.Visibility = Visibility.Hidden;
                advertTitle1.Visibility = Visibility.Hidden;
                advertText1.Visibility = Visibility.Hidden;
                txtBlockHome.Visibility = Visibility.Hidden;
                btnSubmitRegistration.Visibility = Visibility.Visible;

                // Matching is case-insensitive and by substring, so any device name containing
                // "512" or "bratavik sst" gets the dealer-type choice below. The exact-name test
                // further down is case-sensitive and matches only "DA-ST512".
                if (appClass.currentDevice.ToLower().Contains("512") || appClass.currentDevice.ToLower().Contains("bratavik sst"))
                {
                    // BRATAVIK units show both radio buttons, with franchised preselected. Other
                    // units have independent forced and both buttons hidden, so the user cannot
                    // change the choice.
                    if (appClass.isBRATAVIK)
                    {
                        // Franchised Dealer
                        rbFranchise_Checked(this, null);

                        rbFranchise.Visibility = Visibility.Visible;
                        rbFranchise.IsChecked = true;
                        rbIndependant.Visibility = Visibility.Visible;

                        // Only this branch writes isFranchised. The other paths leave it alone, so
                        // a value set by an earlier call can remain.
                        appClass.isFranchised = true;

                    }
                    else
                    {
                        // Independant Dealer
                        rbFranchise.Visibility = Visibility.Hidden;
                        rbIndependant.IsChecked = true;
                        rbIndependant.Visibility = Visibility.Hidden;
                    }

                    // The title is moved only for 512/BRATAVIK devices, and only to this position.
                    // It is never moved back within this method.
                    lblRegistrationTitle.Margin = new Thickness(20, 45, 0, 0);
                }
                else
                {
                    // Devices that don't match "512" or "bratavik sst" only get independent
                    // checked. The radio buttons' visibility and the title margin keep whatever
                    // state an earlier call left.
                    rbIndependant.IsChecked = true;
                }

                // Form Labels
                lblRegistrationTitle.Content = res_man.GetString("TXT_REGISTER_YOUR_", cul) + appClass.currentDevice;
                // Each mandatory caption gets a trailing "*", which matches the legend built
                // below; Line2 and County have none. If TXT_NAME held "Name", the label would read
                // "Name*". The title above is the localized prefix followed directly by the raw
                // device name.
                lblName.Content = res_man.GetString("TXT_NAME", cul) + "*";
                lblEmail.Content = res_man.GetString("TXT_EMAIL", cul) + "*";
                lblReEnterEmail.Content = res_man.GetString("TXT_REENTER_EMAIL", cul) + "*";
                lblTelephone.Content = res_man.GetString("TXT_PHONEMOBILE", cul) + "*";
                lblCompanyName.Content = res_man.GetString("TXT_COMPANY_NAME", cul) + "*";
                lblPAGCode.Content = res_man.GetString("TXT_DEALER_NAME", cul) + "*";
                lblLine1.Content = res_man.GetString("TXT_LINE1", cul) + "*";
                lblLine2.Content = res_man.GetString("TXT_LINE2", cul);
                lblTown.Content = res_man.GetString("TXT_TOWN", cul) + "*";
                lblCounty.Content = res_man.GetString("TXT_COUNTY", cul);
                lblPostcode.Content = res_man.GetString("TXT_POSTCODE", cul) + "*";
                lblCountry.Content = res_man.GetString("TXT_COUNTRY", cul) + "*";
                // The legend wraps the resource text as "(*...)". If the resource held "mandatory
                // field", the label would read "(*mandatory field)".
                lblRequiredFields.Content = "(*" + res_man.GetString("TXT_MANDATORY_FIELD", cul) + ")";

                // Initialise Visibility - Must make visible before can change enable status
                lblRegistrationTitle.Visibility = Visibility.Visible;
                lblName.Visibility = Visibility.Visible;
                lblEmail.Visibility = Visibility.Visible;
                lblCompanyName.Visibility = Visibility.Visible;
                lblReEnterEmail.Visibility = Visibility.Visible;
                lblTelephone.Visibility = Visibility.Visible;
                txtNameText.Visibility = Visibility.Visible;
                txtEmailText.Visibility = Visibility.Visible;
                txtCompanyNameText.Visibility = Visibility.Visible;
                txtReEnterEmailText.Visibility = Visibility.Visible;
                txtTelephoneText.Visibility = Visibility.Visible;
                txtLine1Text.Visibility = Visibility.Visible;
                txtLine2Text.Visibility = Visibility.Visible;
                txtTownText.Visibility = Visibility.Visible;
                txtCountyText.Visibility = Visibility.Visible;
                txtPostcodeText.Visibility = Visibility.Visible;
                cbxCountryText.Visibility = Visibility.Visible;
                lblLine1.Visibility = Visibility.Visible;
                lblLine2.Visibility = Visibility.Visible;
                lblTown.Visibility = Visibility.Visible;
                lblCounty.Visibility = Visibility.Visible;
                lblPostcode.Visibility = Visibility.Visible;
                lblCountry.Visibility = Visibility.Visible;
                lblRequiredFields.Visibility = Visibility.Visible;

                // Initialise Enabled status
                txtNameText.IsEnabled = true;
                txtEmailText.IsEnabled = true;
                txtCompanyNameText.IsEnabled = true;
                txtReEnterEmailText.IsEnabled = true;
                txtTelephoneText.IsEnabled = true;
                txtLine1Text.IsEnabled = true;
                txtLine2Text.IsEnabled = true;
                txtTownText.IsEnabled = true;
                txtCountyText.IsEnabled = true;
                txtPostcodeText.IsEnabled = true;
                cbxCountryText.IsEnabled = true;
                btnSubmitRegistration.IsEnabled = true;

                // Clear the text window and display instructions to the user
                ClearInfoWindowText();
                DoEvents();

                // This is an exact, case-sensitive comparison, so only "DA-ST512" gets the
                // activation wording. Every other device, including other 512-family names that
                // passed the substring test above, gets the submit and check-updates wording. The
                // info pane and lblRegisterText carry the same message; the label version breaks
                // the line with "\n".
                if (appClass.currentDevice == "DA-ST512")
                {
                    UpdateInfoWindowText(res_man.GetString("TXT_THANKS_CHOOSING", cul) + appClass.currentDevice + res_man.GetString("TXT_SPACE_DEVICE", cul) + "\n\n");
                    UpdateInfoWindowText(res_man.GetString("TXT_TO_ACTIVATE_YOUR", cul) + appClass.currentDevice + res_man.GetString("TXT_FILL_IN_REG_FORM", cul));
                    lblRegisterText.Content = res_man.GetString("TXT_THANKS_CHOOSING", cul) + appClass.currentDevice + res_man.GetString("TXT_SPACE_DEVICE", cul) +
                                              res_man.GetString("TXT_TO_ACTIVATE_YOUR", cul) + "\n" + appClass.currentDevice + res_man.GetString("TXT_FILL_IN_REG_FORM_ABOVE", cul);
                    lblRegisterText.Visibility = Visibility.Visible;
                }
                else
                {
                    UpdateInfoWindowText(res_man.GetString("TXT_THANKS_CHOOSING", cul) + appClass.currentDevice + ".\n\n");
                    UpdateInfoWindowText(res_man.GetString("TXT_SUBMIT_REGISTRATION_FORM", cul));
                    lblRegisterText.Content = res_man.GetString("TXT_THANKS_CHOOSING", cul) + appClass.currentDevice + ".\n" +
                                              res_man.GetString("TXT_CHECK_UPDATES_FILL_REG", cul);
                    lblRegisterText.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded: its message is read and then overwritten, and
                // nothing is logged or shown.
                string dummy = ex.Message;
                dummy = string.Empty;
            }
        }

        // Gets list of countries and adds them to the country combobox in register device form
        private void AddCountries()
        {
            DataView dvCountryList = null;
            DataTable dtable = null;

            // Get list of countries
            DataSet dsCountryList = _WebService.GetCountryList();

            // Create new dataview to view them.
            if (dsCountryList != null)
            {
                // Only the first table of the returned set is read. A set with no tables makes
                // Tables[0] throw, and since this method has no try/catch the exception reaches
                // the caller.
                dtable = dsCountryList.Tables[0];
            }
            if (dtable != null)
            {
                dvCountryList = dtable.DefaultView;
            }
            // The combo box is cleared only once a view exists. If the service returns null, the
            // previous country items stay. A DBNull Country cell becomes an empty item through
            // ToString.
            if (dvCountryList != null)
            {
                // Clear list before addition
                cbxCountryText.Items.Clear();

                // Put them into the country combo box
                foreach (DataRowView drv in dvCountryList)
                {
                    cbxCountryText.Items.Add(drv["Country"].ToString());
                }
            }
        }
        
        // Gets list of PAG countries and adds them to the country combobox in register device form
        private void AddPAGCountries()
        {
            DataView dvCountryList = null;
            DataTable dtable = null;

            // Get list of countries
            DataSet dsCountryList = _WebService.GetPAGCountryList();

            // Create new data view to view them
            if (dsCountryList != null)
            {
                // Follows the same steps as AddCountries but reads GetPAGCountryList. Both methods
                // fill cbxCountryText, so whichever runs last decides which countries the user
                // sees.
                dtable = dsCountryList.Tables[0];
            }
            if (dtable != null)
            {
                dvCountryList = dtable.DefaultView;
            }
            if (dvCountryList != null)
            {
                // Clear the list before addition
                cbxCountryText.Items.Clear();

                // Put them into the country combo box
                foreach (DataRowView drv in dvCountryList)
                {
                    cbxCountryText.Items.Add(drv["Country"].ToString());
                }
            }
        }

        // Populates List of Apps for selected 512 based product
        private List<AppClass.STApps> Select512Applications()
        {
            // Each service row describes one version of one app. A new App starts only when a
            // row's id differs from the previous row's, so all rows for an app must be adjacent or
            // that app is split. Versions go into the App's appver map keyed by version number,
            // and finished Apps are stored in appClass.apps512 by display name. Each stored App
            // then becomes one STApps that carries only the last version its map yields. Any
            // exception is swallowed, and whatever was built so far is still returned.
            List<AppClass.STApps> apps = new List<AppClass.STApps>();

            try
            {
                DataView dvAppList = null;
                DataTable dtable = null;
                // The lookup is keyed on the serial number and device id already held in appClass,
                // so both must be set before this runs.
                DataSet dsAppList = _WebService.GetAppAndVersionByProduct(appClass.SerialNumber, appClass.DeviceID);
                if (dsAppList != null)
                {
                    dtable = dsAppList.Tables[0];
                }
                if (dtable != null)
                {
                    dvAppList = dtable.DefaultView;
                }


                if (dvAppList != null)
                {
                    string sPName = string.Empty;
                    string sPNum = string.Empty;
                    // capp is the App being accumulated and capv is the version row being read.
                    // The first row is compared against a freshly constructed App's id.
                    AppClass.App capp = new AppClass.App();
                    AppClass.App.AppVers capv = new AppClass.App.AppVers();

                    foreach (DataRowView drv in dvAppList)
                    {
                        capv = new AppClass.App.AppVers();
                        // Loop Entry
                        if (capp.id == Convert.ToInt32(drv["id"]))
                        {
                            // Just another version
                            // Create a new AppVers
                            capv = new AppClass.App.AppVers();
                        }
                        else
                        {
                            // When the id changes, the finished App is stored under its name and a
                            // new App begins. If that name is already a key in apps512 (which this
                            // method never clears, so earlier calls count), no new App is created.
                            // The same object is then reused: the next row overwrites its id and
                            // name, and its appver map keeps the earlier versions.
                            if (capp.Name != string.Empty)
                            {
                                if (!appClass.apps512.ContainsKey(capp.Name))
                                {
                                    appClass.apps512.Add(capp.Name, capp);

                                    // Create a new app
                                    capp = new AppClass.App();
                                    capv = new AppClass.App.AppVers();
                                }
                            }
                        }

                        capp.id = Convert.ToInt32(drv["id"]);
                        // The trimmed name is the apps512 key, so trailing spaces from the column
                        // reach neither the keys nor the list text.
                        capp.Name = drv["Name"].ToString().Trim();

                        // Trial App - (Number of uses)
                        if (!DBNull.Value.Equals(drv["Trial"]))
                        {
                            // A non-null Trial column marks a trial app. The count is stored and
                            // appended to the name, so both the key and the displayed text carry
                            // it. For example, if the resources held "TRIAL" and "USES", "Scope"
                            // with Trial 5 becomes "Scope (TRIAL:5 USES)".
                            // GetExisting512Applications and AddAvailableApps look for this "
                            // (TRIAL:" pattern.
                            capp.trial = Convert.ToInt32(drv["Trial"]);
                            capp.Name += " (" + res_man.GetString("TXT_TRIAL", cul) + ":" + capp.trial + " " + res_man.GetString("TXT_USES", cul) + ")";
                        }

                        capp.Description = drv["Description"].ToString();
                        capp.pName = sPName = drv["pName"].ToString();
                        capp.pNum = sPNum = drv["pNum"].ToString();

                        capv.avid = Convert.ToInt32(drv["avid"]);
                        capv.VersionNumber = drv["VersionNumber"].ToString();
                        capv.Comment = drv["Comment"].ToString();
                        capv.ReleaseDate = drv["ReleaseDate"].ToString();

                        // When a version number repeats for the same app, the first row's details
                        // are kept and the later ones are dropped.
                        if (!capp.appver.ContainsKey(capv.VersionNumber))
                        {
                            capp.appver.Add(capv.VersionNumber, capv);
                        }
                    }
                    // Inside the loop an App is stored only when the next row has a different id,
                    // so the final App is never stored there. These steps store it after the loop.
                    // A final App with an empty name is not stored.
                    if (!capp.appver.ContainsKey(capv.VersionNumber))
                    {
                        capp.appver.Add(capv.VersionNumber, capv);
                    }
                    // Odd that last one isnt entered

                    if (!appClass.apps512.ContainsKey(capp.Name))
                    {
                        if (capp.Name != string.Empty)
                        {
                            appClass.apps512.Add(capp.Name, capp);
                        }
                    }

                    capv = new AppClass.App.AppVers();


                    AppClass.STApps special = null;

                    try
                    {
                        // Every entry in apps512 is converted, including entries left by earlier
                        // calls. The dictionary is shared through appClass and is not cleared
                        // here.
                        foreach (KeyValuePair<string, AppClass.App> kvpcapp in appClass.apps512)
                        {
                            AppClass.STApps stApp = new AppClass.STApps
                            {
                                Name = kvpcapp.Key,
                                trial = kvpcapp.Value.trial
                            };

                            // The first pass counts the versions, but nvers is then reset and
                            // recounted by the second pass. The second pass also keeps the key and
                            // avid of the last version the map yields.
                            int nvers = 0;
                            foreach (KeyValuePair<string, AppClass.App.AppVers> kvpcappv in kvpcapp.Value.appver)
                            {
                                // Work out how many versions there are
                                nvers = nvers + 1;
                            }

                            string sverno = string.Empty;
                            int avid = 0;

                            nvers = 0;
                            foreach (KeyValuePair<string, AppClass.App.AppVers> kvpcappv in kvpcapp.Value.appver)
                            {
                                // Loop again!
                                sverno = kvpcappv.Key;
                                avid = kvpcappv.Value.avid;
                                nvers = nvers + 1;
                            }

                            // A key of "05.03.0006" gives Version512 "V05.03.0006".
                            // AddAvailableApps later drops the "V" and reads 5 as the menu's major
                            // version. An app with no versions leaves Version512 unset.
                            if (sverno != string.Empty)
                            {
                                // BRATAVIK Prepend the V to the software version
                                stApp.Version512 = "V" + sverno;
                            }
                            capv.VersionNumber = sverno;
                            capv.avid = avid;

                            // The arrays are sized to the version count, but only slot 0 is
                            // filled. Three versions whose last avid is 42 give avid [42, 0, 0]
                            // and Version ["05.03.0006", null, null]. With no versions, writing
                            // slot 0 throws. The inner catch then ends the loop, so later apps are
                            // skipped and lbxAssigned is not rebound.
                            stApp.avid = new int[nvers];
                            stApp.avid[0] = avid;

                            stApp.Version = new string[nvers];
                            stApp.Version[0] = sverno;

                            // Any app whose name contains "2534" is held back and appended after
                            // the others, so it appears last. If several names match, only the
                            // last one held in special is added.
                            if (stApp.Name.ToLower().Contains("2534"))
                            {
                                special = stApp;
                            }
                            else
                            {
                                apps.Add(stApp);
                            }
                        }
                        if (special != null)
                        {
                            apps.Add(special);
                        }
                        // Binding here is what lets AddAvailableApps read these STApps objects
                        // back from lbxAssigned.Items. It replaces any previous ItemsSource.
                        lbxAssigned.ItemsSource = apps;
                    }
                    catch (Exception ex)
                    {
                        string dummy = ex.Message;
                        dummy = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                string dummy = ex.Message;
                dummy = string.Empty;
            }
            return apps;
        }

        // Populates List of Apps For Existing Device for comparison in future version of hub
        private List<AppClass.STApps> GetExisting512Applications()
        {
            // Folds the service rows the same way as Select512Applications, with three
            // differences. It stores into appClass.apps512Existing, binds nothing, and only
            // returns the list. It also adds a trial suffix where one is missing and drops the
            // first character of the version key. Exceptions are swallowed, and the partial list
            // is returned.
            List<AppClass.STApps> apps = new List<AppClass.STApps>();

            try
            {
                DataView dvAppList = null;
                DataTable dtable = null;
                DataSet dsAppList = _WebService.GetAppAndVersionByProduct(appClass.SerialNumber, appClass.DeviceID);
                if (dsAppList != null)
                {
                    dtable = dsAppList.Tables[0];
                }
                if (dtable != null)
                {
                    dvAppList = dtable.DefaultView;
                }


                if (dvAppList != null)
                {
                    string sPName = string.Empty;
                    string sPNum = string.Empty;
                    AppClass.App capp = new AppClass.App();
                    AppClass.App.AppVers capv = new AppClass.App.AppVers();

                    foreach (DataRowView drv in dvAppList)
                    {
                        // Loop Entry
                        if (capp.id == Convert.ToInt32(drv["id"]))
                        {
                            // Just another version
                            // Create a new AppVers
                            capv = new AppClass.App.AppVers();
                        }
                        else
                        {
                            if (capp.Name != string.Empty)
                            {
                                if (!appClass.apps512Existing.ContainsKey(capp.Name))
                                {
                                    appClass.apps512Existing.Add(capp.Name, capp);

                                    // Create a new app
                                    capp = new AppClass.App();
                                    capv = new AppClass.App.AppVers();
                                }
                            }
                        }

                        capp.id = Convert.ToInt32(drv["id"]);
                        capp.Name = drv["Name"].ToString().Trim();

                        // Trial App
                        if (!DBNull.Value.Equals(drv["Trial"]))
                        {
                            // The column is named "trial" here, while the test above uses "Trial".
                            // When no exact match exists, DataRowView's name lookup falls back to
                            // a case-insensitive column match, so both reach the same column.
                            capp.trial = Convert.ToInt32(drv["trial"]);
                            capp.Name += " (" + res_man.GetString("TXT_TRIAL", cul) + ":" + capp.trial + " " + res_man.GetString("TXT_USES", cul) + ")";
                        }

                        capp.Description = drv["Description"].ToString();
                        capp.pName = sPName = drv["pName"].ToString();
                        capp.pNum = sPNum = drv["pNum"].ToString();

                        capv.avid = Convert.ToInt32(drv["avid"]);
                        capv.VersionNumber = drv["VersionNumber"].ToString();
                        capv.Comment = drv["Comment"].ToString();
                        capv.ReleaseDate = drv["ReleaseDate"].ToString();

                        if (!capp.appver.ContainsKey(capv.VersionNumber))
                        {
                            capp.appver.Add(capv.VersionNumber, capv);
                        }
                    }
                    if (!capp.appver.ContainsKey(capv.VersionNumber))
                    {
                        capp.appver.Add(capv.VersionNumber, capv);
                    }
                    // Odd that last one isnt entered

                    if (!appClass.apps512Existing.ContainsKey(capp.Name))
                    {
                        if (capp.Name != string.Empty)
                        {
                            appClass.apps512Existing.Add(capp.Name, capp);
                        }
                    }

                    try
                    {
                        foreach (KeyValuePair<string, AppClass.App> kvpcapp in appClass.apps512Existing)
                        {
                            AppClass.STApps stApp = new AppClass.STApps
                            {
                                Name = kvpcapp.Key,
                                trial = kvpcapp.Value.trial
                            };

                            // When trial is not -1, the trial suffix is added unless the key
                            // already carries it.
                            if (kvpcapp.Value.trial != -1 && !stApp.Name.Contains(" (" + res_man.GetString("TXT_TRIAL", cul) + ":"))
                            {
                                // A key that already carries the suffix, such as "Scope (TRIAL:5
                                // USES)", already contains " (TRIAL:" and is left alone. Only a
                                // key without the suffix gets one built from trial.
                                stApp.Name += " (" + res_man.GetString("TXT_TRIAL", cul) + ":" + stApp.trial + " " + res_man.GetString("TXT_USES", cul) + ")";
                            }

                            int nvers = 0;
                            foreach (KeyValuePair<string, AppClass.App.AppVers> kvpcappv in kvpcapp.Value.appver)
                            {
                                // Work out how many versions there are
                                nvers = nvers + 1;
                            }

                            string sverno = string.Empty;
                            int avid = 0;

                            nvers = 0;
                            foreach (KeyValuePair<string, AppClass.App.AppVers> kvpcappv in kvpcapp.Value.appver)
                            {
                                // Loop again!
                                sverno = kvpcappv.Key;
                                avid = kvpcappv.Value.avid;
                                nvers = nvers + 1;
                            }
                            if (sverno != string.Empty)
                            {
                                // BRATAVIK Prepend the V to the software version
                                stApp.Version512 = "V" + sverno;
                            }
                            // Remove(0,1) drops the first character of the version key, so
                            // "05.03.0006" becomes "5.03.0006", while Version512 keeps
                            // "V05.03.0006". With no versions, sverno is empty and Remove throws
                            // ArgumentOutOfRangeException. The inner catch swallows it, which ends
                            // the conversion loop.
                            capv.VersionNumber = sverno.Remove(0,1);
                            capv.avid = avid;

                            // The arrays have the same layout as in Select512Applications: slot 0
                            // holds the last version, and the other slots keep 0 and null.
                            stApp.avid = new int[nvers];
                            stApp.avid[0] = avid;

                            stApp.Version = new string[nvers];
                            stApp.Version[0] = sverno.Remove(0, 1);

                            // Unlike Select512Applications, this method does no "2534" reordering,
                            // so apps appear in the dictionary's enumeration order.
                            apps.Add(stApp);
                        }
                    }
                    catch (Exception ex)
                    {
                        string dummy = ex.Message;
                        dummy = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                string dummy = ex.Message;
                dummy = string.Empty;
            }
            return apps;
        }

        // Populates List of available Apps for 512 Menu framework
        private List<AppClass.STApps> AddAvailableApps()
        {
            // Works in two phases. First it derives device flags from the items in lbxAssigned.
            // Then it builds the available list from appClass.apps and binds it to lbxAvailable.
            // The first phase casts each item to STApps, so it depends on Select512Applications
            // having bound that list. A cast or parse failure is caught and skips the second
            // phase, leaving lbxAvailable unchanged.
            List<AppClass.STApps> apps = new List<AppClass.STApps>();

            try
            {
                // Does device support RTC - i.e. are Menu V8 or higher ?
                for (int i = 0; i < lbxAssigned.Items.Count; i++)
                {
                    // Only the first item whose name contains "menu" sets the flags, and the scan
                    // stops there. An item with a null name ends the scan early with RTC
                    // unsupported. If no menu item is found, isBRATAVIK and isRTCSupported keep
                    // their previous values.
                    AppClass.STApps menuApp = (AppClass.STApps)lbxAssigned.Items[i];

                    if (menuApp.Name != null)                // Some Devices have no menu i.e. T-Pod etc
                    {
                        if (menuApp.Name.ToLower().Contains("menu")) // This uses the 'Name'
                        {
                            // identify that this unit is a BRATAVIK unit
                            // App names like DASTMenuV4, DA-ST Menu V3, DA-ST Menu V5
                            // Such that GALBERA refurbed devices have "GALBERA" prefixed
                            if (!menuApp.Name.ToLower().Contains("galbera"))
                            {
                                // BRATAVIK STP300 etc full device version
                                appClass.isBRATAVIK = true;
                            }
                            else
                            {
                                appClass.isBRATAVIK = false;
                            }
                            //Version512V05.03.0006
                            if (Convert.ToInt32(menuApp.Version512.Substring(1).Split('.')[0]) > 7)
                            {
                                // Now checks actual app menu name has V8 or higher
                                appClass.isRTCSupported = true;
                            }
                            else
                            {
                                // The major version is the text between the leading "V" and the
                                // first dot. "V08.01.0002" gives 8, which is above 7, so RTC is
                                // supported. "V05.03.0006" gives 5 and reaches this branch. A null
                                // or non-numeric Version512 makes the conversion throw, and the
                                // outer catch then skips the available list.
                                appClass.isRTCSupported = false;
                            }
                            // Break out of loop
                            break;
                        }
                    }
                    else
                    {
                        appClass.isRTCSupported = false;
                        break;
                    }
                }

                // Show apps in trial form, or all apps if registered
                AppClass.STApps special = null;

                // Each app in appClass.apps becomes one STApps holding up to three versions: the
                // first three its appver map yields. An app whose name contains "2534" is held
                // back and appended last.
                foreach (KeyValuePair<string, AppClass.App> kvp in appClass.apps)
                {
                    AppClass.STApps newApp = new AppClass.STApps
                    {
                        Name = kvp.Key,
                        trial = kvp.Value.trial
                    };

                    // The first pass counts versions, capped at three. With five versions, i goes
                    // 0, 1, 2, 3 and the fourth iteration breaks, leaving i at 3. With two
                    // versions it ends at 2. With none it stays 0, and empty arrays are created.
                    int i = 0;

                    // Work out how many Versions there are to show
                    foreach (KeyValuePair<string, AppClass.App.AppVers> appvers in kvp.Value.appver)
                    {
                        if (i == 3)
                        {
                            break;
                        }
                        i++;
                    }

                    string[] verno = new string[i];
                    int[] avId = new int[i];
                    i = 0;

                    // Display only three versions for each application
                    foreach (KeyValuePair<string, AppClass.App.AppVers> appvers in kvp.Value.appver)
                    {
                        // Fills slots 0 to 2 and breaks right after writing slot 2, so it never
                        // writes past the arrays sized above. Here every entry gets the "V"
                        // prefix, so key "05.03.0006" is shown as "V05.03.0006".
                        verno[i] = "V" + appvers.Key;
                        avId[i] = appvers.Value.avid;
                        if (i == 2)
                        {
                            break;
                        }
                        i++;
                    }
                    newApp.Version = verno;
                    newApp.avid = avId;

                    if (newApp.Name.ToLower().Contains("2534"))
                    {
                        special = newApp;
                    }
                    else
                    {
                        // Check if registered and is a trial app - and then add if user is a menu V8 or Greater user
                        if (!newApp.Name.ToLower().Contains(res_man.GetString("TXT_TRIAL", cul).ToLower() + ":") || appClass.isRTCSupported)
                        {
                            // Both sides are lowercased, so a name such as "Scope (TRIAL:5 USES)"
                            // matches "trial:". Such an app is added only when the first phase set
                            // isRTCSupported; names without the marker are always added.
                            apps.Add(newApp);
                        }
                    }
                }

                if (special != null)
                {
                    // The held-back "2534" app skips the trial check and is added whether or not
                    // it carries the trial suffix.
                    apps.Add(special);
                }
                lbxAvailable.ItemsSource = apps;
            }

            catch (Exception ex)
            {
                string dummy = ex.Message;
                dummy = string.Empty;
            }
            return apps;
        }

        // Used to update form window size for 512 Series
        private void UpdateFormFor512Advanced()
        {
            // Set Advanced User Flag
            appClass.isAdvanced512Form = true;

            // Show Device Selection Checkboxes etc
            lblSoftware.Visibility = Visibility.Hidden;
            cbxApplications.Visibility = Visibility.Hidden;
            lblSoftwareVersion.Visibility = Visibility.Hidden;
            cbxVersion.Visibility = Visibility.Hidden;
            lblFirmwareVersText.Visibility = Visibility.Hidden;
            lblFirmwareVers.Visibility = Visibility.Hidden;
            lblFirmwareText.Visibility = Visibility.Hidden;
            lblFirmware.Visibility = Visibility.Hidden;

            ////////////////////////////////////////////////////////////////////////////////////////////////
            // Resize and Translate screen form objects to Advanced mode for 512 device

            // Setup local
            double advancedHeight = mainAppWindow.Height + 69;
            // Thickness is a value type, so each margin is kept as a local, changed, and assigned
            // back to its control on every step. The starting values are fixed constants rather
            // than read from the controls, so each control jumps to them on the first step
            // wherever it was.
            Thickness borderMargin = new Thickness(0, 0, 0, 0);
            Thickness textBox1Margin = new Thickness(23, 75, 52, 107);
            Thickness progressBarMargin = new Thickness(180, 164, 52, 0);
            Thickness ReflashMargin = new Thickness(23, 164, 0, 0);
            Thickness btnAdvBasMargin = new Thickness(168, 129, 52, 0);
            Thickness btnEnaMargin = new Thickness(174, 95, 0, 0);
            Thickness btnEEPROMMargin = new Thickness(174, 65, 0, 0);

            Thickness rectPurchMargin = new Thickness(0, 0, 0, 0);
            Thickness rectAppsMargin = new Thickness(0, 0, 0, 0);
            Thickness rectHomeMargin = new Thickness(0, 0, 0, 0);
            Thickness rectNewReleasesMargin = new Thickness(0, 0, 0, 0);

            // Animate Form Resizing and movement
            // Note only 512 will do any of this, there are no device buttons in this view for other devices
            bool evenodd = false;
            // The loop runs while the height is at most start + 69, so from height H it runs 70
            // times and ends at H + 70. Over those steps border1's Top goes 0 to 70, textBox1's
            // Top goes 75 to 145 and its Bottom 107 to 37, and the progress bar and reflash button
            // move from Top 164 to 234. Nothing checks the current height first, so a second call
            // grows the window by another 70.
            while (mainAppWindow.Height <= advancedHeight)
            {
                // Update Extended Tab Area
                gridNewReleases.Height = gridNewReleases.Height + 1;
                gridTrialApplications.Height = gridTrialApplications.Height + 1;
                tabCtrl.Height = tabCtrl.Height + 1;

                btnAdvBasMargin.Top = btnAdvBasMargin.Top + 1;
                mainAppWindow.Height = mainAppWindow.Height + 1;
                borderMargin.Top = borderMargin.Top + 1;
                textBox1Margin.Bottom = textBox1Margin.Bottom - 1;
                textBox1Margin.Top = textBox1Margin.Top + 1;                                        // Move Text Window Down 1
                progressBarMargin.Top = progressBarMargin.Top + 1;                              // Move Progress Bar Down 1
                ReflashMargin.Top = ReflashMargin.Top + 1;
                btnEEPROMMargin.Top = btnEEPROMMargin.Top + 1;
                btnEnaMargin.Top = btnEnaMargin.Top + 1;
                // The four rectangles move only on every second step. Over 70 steps they rise 35,
                // so a Top of 0 ends at -35.
                if (evenodd)
                {
                    evenodd = false;
                    rectNewReleasesMargin.Top = rectNewReleasesMargin.Top - 1;
                    rectAppsMargin.Top = rectAppsMargin.Top - 1;


                    // Move Up so that the top is always 1 pick above the middle
                    rectHomeMargin.Top = rectHomeMargin.Top - 1;
                    rectPurchMargin.Top = rectPurchMargin.Top - 1;
                }
                else
                {
                    evenodd = true;
                }
                rectanglePurchase.Margin = rectPurchMargin;
                rectangleTrialApplications.Margin = rectAppsMargin;
                rectangleHome.Margin = rectHomeMargin;
                rectangleNewReleases.Margin = rectNewReleasesMargin;
                btnEna.Margin = btnEnaMargin;
                btnEEPROM.Margin = btnEEPROMMargin;

                btnAdvancedBasic.Margin = btnAdvBasMargin;
                border1.Margin = borderMargin;
                textBox1.Margin = textBox1Margin;
                progressBar1.Margin = progressBarMargin;
                ReflashBtn.Margin = ReflashMargin;
            }

            // Show Extra 512 elements
            lbxAssigned.Visibility = Visibility.Visible;
            // The assigned and available lists and their add, reset and remove buttons are shown
            // and enabled only in this view. UpdateFormFor512Basic hides them again.
            lbxAvailable.Visibility = Visibility.Visible;
            btnAdd.Visibility = Visibility.Visible;
            btnResetSelection.Visibility = Visibility.Visible;
            btnRemove.Visibility = Visibility.Visible;
            lblAvailSoftware.Visibility = Visibility.Visible;
            lblLoadedSoftware.Visibility = Visibility.Visible;

            // Make button selectable
            btnAdd.IsEnabled = true;
            btnResetSelection.IsEnabled = true;
            btnRemove.IsEnabled = true;

            // The toggle button is relabelled to offer the basic view, and the reflash tooltip
            // switches to the wording about updating the selected app versions.
            btnAdvancedBasic.Content = res_man.GetString("TXT_BASIC", cul);
            btnAdvancedBasic.ToolTip = res_man.GetString("TXT_CLICK_FOR_BASIC", cul);
            ReflashBtn.ToolTip = res_man.GetString("TXT_UPDATE_APP_VERS_SELECTED", cul);
        }

        /// <summary>
        /// Undoes the advanced layout. It clears isAdvanced512Form and shrinks the window only when
        /// it is at least 500 high. It then always resets the application picker and captions.
        /// Below 500 the margins stay where they are and the extra lists are not hidden; only the
        /// picker and the captions change.
        /// </summary>
        private void UpdateFormFor512Basic()
        {
            appClass.isAdvanced512Form = false;

            if (mainAppWindow.Height >= 500)
            {
                // Setup some stuff
                double basicHeight = mainAppWindow.Height - 69;
                Thickness borderMargin = new Thickness(0, 69, 0, 0);
                Thickness textBox1Margin = new Thickness(23, 144, 52, 38);
                Thickness progressBarMargin = new Thickness(180, 233, 52, 0);
                Thickness ReflashMargin = new Thickness(23, 233, 0, 0);
                Thickness btnAdvBasMargin = new Thickness(168, 198, 0, 0);
                Thickness btnEnaMargin;
                if (appClass.isBRATAVIK)
                {
                    btnEnaMargin = new Thickness(174, 164, 0, 0);
                }
                else
                {
                    btnEnaMargin = new Thickness(174, 164, 0, 0);
                }
                Thickness btnEEPROMMargin = new Thickness(174, 134, 0, 0);

                Thickness rectPurchMargin = new Thickness(0, 35, 0, 0);
                Thickness rectAppsMargin = new Thickness(0, 35, 0, 0);
                Thickness rectHomeMargin = new Thickness(0, 35, 0, 0);
                Thickness rectNewReleasesMargin = new Thickness(0, 35, 0, 0);

                // Hide Extra 512 elements
                lbxAssigned.Visibility = Visibility.Hidden;
                lbxAvailable.Visibility = Visibility.Hidden;
                btnAdd.Visibility = Visibility.Hidden;
                btnResetSelection.Visibility = Visibility.Hidden;
                btnRemove.Visibility = Visibility.Hidden;
                lblAvailSoftware.Visibility = Visibility.Hidden;
                lblLoadedSoftware.Visibility = Visibility.Hidden;

                // Animate Form Resizing and movement
                bool evenodd = false;
                while (mainAppWindow.Height >= basicHeight)
                {
                    // Update Extended Tab Area
                    gridNewReleases.Height = gridNewReleases.Height - 1;
                    gridTrialApplications.Height = gridTrialApplications.Height - 1;

                    btnAdvBasMargin.Top = btnAdvBasMargin.Top - 1;
                    mainAppWindow.Height = mainAppWindow.Height - 1;
                    tabCtrl.Height = tabCtrl.Height - 1;
                    borderMargin.Top = borderMargin.Top - 1;
                    textBox1Margin.Bottom = textBox1Margin.Bottom + 1;
                    textBox1Margin.Top = textBox1Margin.Top - 1;                                        // Move Text Window Up 1
                    progressBarMargin.Top = progressBarMargin.Top - 1;                              // Move Progress Bar Up 1
                    ReflashMargin.Top = ReflashMargin.Top - 1;
                    btnEEPROMMargin.Top = btnEEPROMMargin.Top - 1;
                    btnEnaMargin.Top = btnEnaMargin.Top - 1;
                    if (evenodd)
                    {
                        evenodd = false;

                        rectNewReleasesMargin.Top = rectNewReleasesMargin.Top - 1;
                        rectAppsMargin.Top = rectAppsMargin.Top - 1;


                        // Move Up so that the top is always 1 pick above the middle
                        rectHomeMargin.Top = rectHomeMargin.Top - 1;
                        rectPurchMargin.Top = rectPurchMargin.Top - 1;
                    }
                    else
                    {
                        evenodd = true;
                    }
                    rectanglePurchase.Margin = rectPurchMargin;
                    rectangleTrialApplications.Margin = rectAppsMargin;
                    rectangleHome.Margin = rectHomeMargin;
                    rectangleNewReleases.Margin = rectNewReleasesMargin;
                    btnEna.Margin = btnEnaMargin;
                    btnEEPROM.Margin = btnEEPROMMargin;

                    btnAdvancedBasic.Margin = btnAdvBasMargin;
                    border1.Margin = borderMargin;
                    textBox1.Margin = textBox1Margin;
                    progressBar1.Margin = progressBarMargin;
                    ReflashBtn.Margin = ReflashMargin;
                }
            }

            // The picker is reduced to one entry, the localized "all available" text around the
            // device name, and that entry is selected. The version picker and the firmware-version
            // labels stay hidden in this view.
            cbxApplications.Items.Clear();
            cbxApplications.Items.Add(res_man.GetString("TXT_ALL_AVAILABLE_SPACE", cul) + appClass.currentDevice + res_man.GetString("TXT_SPACE_APPLICATIONS", cul));
            cbxApplications.SelectedIndex = 0;
            lblSoftware.Visibility = Visibility.Visible;
            cbxApplications.Visibility = Visibility.Visible;
            lblSoftwareVersion.Visibility = Visibility.Hidden;
            cbxVersion.Visibility = Visibility.Hidden;
            lblFirmwareVersText.Visibility = Visibility.Hidden;
            lblFirmwareVers.Visibility = Visibility.Hidden;
            btnAdvancedBasic.Visibility = Visibility.Visible;

            ClearInfoWindowText();
            DoEvents();
            // The toggle button is relabelled to offer the advanced view, and the reflash tooltip
            // returns to the whole-device update wording.
            btnAdvancedBasic.Content = res_man.GetString("TXT_ADVANCED", cul);
            btnAdvancedBasic.ToolTip = res_man.GetString("TXT_CLICK_FOR_ADVANCED_UPDATE_FEATURES", cul);
            ReflashBtn.ToolTip = res_man.GetString("TXT_CLICK_TO_UPDATE_THE_DEVICE", cul);
            ReflashBtn.Focus();
        }
    }
}
