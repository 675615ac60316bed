/*
 * Manages three areas of the main window: the list of applications assigned to a device, the
 * dealer registration form, and a few byte-to-text helpers. Removing apps copies appClass.apps512
 * into apps512Deleted and strips the removed names. It queues those names in apps512ForDeletion,
 * swaps the remainder back into apps512 and rebinds lbxAssigned, whose selection handler sets
 * isSelectedForUpdate on the same dictionary. The registration handlers switch the form between
 * franchised and independent layouts. In franchised mode, picking a country loads towns, picking a
 * town loads dealers into pagCodes, and picking a dealer fills the fields and selectedPAGCode.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Data;
using PdfSharp;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using System.Windows.Input;
using GarraNia;
using System.Windows.Threading;
using System.Printing;
using System.Windows.Xps;
using System.Net.NetworkInformation;
using System.Windows.Documents;
using System.ServiceProcess;
using System.Security;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using GarraNia.WebService;
using System.IO.Ports;
using FTD2XX_NET;
using FTChipID;
using System.Management;
using System.Linq;
using System.ComponentModel;

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    /// 

    public partial class Window1 : Window, IProgressContext
    {

        #region Assigned to Device


        /// <summary>
        /// Takes the list items being removed, rebuilds appClass.apps512 without them (a name
        /// containing "menu app" is never removed), and rebinds lbxAssigned to what remains. Any
        /// exception is caught and discarded, so a failure part-way can leave the dictionaries
        /// partly updated.
        /// </summary>
        private void RemoveAssignedApps(System.Collections.IList ilAssigned)
        {

            var lstAssigned = new List<AppClass.STApps>();

            // Called before anything below reads appClass.apps512.
            GetExisting512Applications();
            try
            {
                // Working copy of every app. Names are struck from it as they are matched, and it
                // then replaces apps512.
                appClass.apps512Deleted = new Dictionary<string, AppClass.App>();
                foreach (var app in appClass.apps512)
                {

                    // Each copy keeps a single version entry. The loop below overwrites sver and
                    // iver on every pass, so only the last enumerated version survives. An app
                    // with no versions gets a "" version with avid 0.
                    AppClass.App a = new AppClass.App();
                    // Name is set from the key and then overwritten by the value's Name on the
                    // next assignment.
                    a.Name = app.Key;
                    a.id = app.Value.id;
                    a.Name = app.Value.Name;
                    a.trial = app.Value.trial;
                    a.Description = app.Value.Description;
                    a.isSelectedForUpdate = app.Value.isSelectedForUpdate;
                    a.isSelectedForDelete = app.Value.isSelectedForDelete;

                    string sver = string.Empty;
                    int iver = 0;
                    foreach (var vv in app.Value.appver)
                    {
                        sver = vv.Key;
                        iver = vv.Value.avid;

                    }
                    AppClass.App.AppVers av = new AppClass.App.AppVers();
                    av.VersionNumber = sver;
                    av.avid = iver;
                    a.appver.Add(av.VersionNumber, av);

                    appClass.apps512Deleted.Add(app.Key, a);
                }


                // Second pass over the original dictionary, matching each app by name against the
                // removed items.
                foreach (var app in appClass.apps512)
                {
                    AppClass.STApps sa = new AppClass.STApps();
                    sa.Name = app.Key;

                    sa.trial = app.Value.trial;

                    // Counts the versions first so the arrays can be sized. Each key becomes "V"
                    // plus the key, e.g. key "2.1" gives "V2.1", and Version512 ends up holding
                    // the last one.
                    int x = 0;
                    foreach (var bb in app.Value.appver)
                    {
                        x++;
                    }
                    string[] a = new string[x];
                    int[] b = new int[x];
                    x = 0;

                    foreach (var vv in app.Value.appver)
                    {

                        b[x] = vv.Value.avid;
                        a[x] = "V" + vv.Key;
                        sa.Version512 = a[x];
                        x++;
                    }
                    sa.Version = a;

                    AppClass.STApps sa2 = new AppClass.STApps();
                    for (int ii = 0; ii < ilAssigned.Count; ii++)
                    {

                        sa2 = (AppClass.STApps)ilAssigned[ii];

                        // The case-insensitive "menu app" check keeps that entry out of every
                        // removal, so it stays in the rebuilt list.
                        if (sa2.Name == sa.Name && !sa2.Name.ToLower().Contains("menu app"))
                        {
                            // The ContainsKey guard makes a name listed twice in ilAssigned get
                            // processed only once, because it is removed from apps512Deleted on
                            // the first match.
                            if (appClass.apps512Deleted.ContainsKey(sa.Name))
                            {
                                // Scans for the entry whose key equals the removed name. It is
                                // queued for deletion only if it is in apps512Existing and not
                                // already queued, so repeated removals never add a duplicate key.
                                foreach (var item512add in appClass.apps512)
                                {
                                    if (item512add.Key == sa2.Name)
                                    {
                                        if (!appClass.apps512ForDeletion.ContainsKey(item512add.Key))
                                        {
                                            if (appClass.apps512Existing.ContainsKey(item512add.Key))
                                            {
                                                appClass.apps512ForDeletion.Add(item512add.Key, item512add.Value);
                                            }
                                        }

                                    }
                                }
                                appClass.apps512Deleted.Remove(sa.Name);

                            }
                        }
                    }

                }

                // From here on apps512 holds only the apps that were not removed.
                appClass.apps512 = appClass.apps512Deleted;


                try
                {
                    // Sort positions for non-special apps start at 2, because position 1 is
                    // reserved for the menu app.
                    int iApp = 2;
                    foreach (var app in appClass.apps512)
                    {
                        AppClass.STApps sa = new AppClass.STApps();
                        sa.Name = app.Key;

                        sa.trial = app.Value.trial;

                        int x = 0;
                        foreach (var bb in app.Value.appver)
                        {
                            x++;
                        }
                        string[] a = new string[x];
                        int[] b = new int[x];
                        x = 0;

                        foreach (var vv in app.Value.appver)
                        {

                            b[x] = vv.Value.avid;
                            a[x] = "V" + vv.Key;
                            sa.Version512 = a[x];
                            x++;
                        }
                        sa.Version = a;
                        sa.avid = b;
                        // The menu app sorts first and an app whose name contains "j2534" gets the
                        // app count, putting it last. Others take 2, 3, … in enumeration order.
                        // With Menu App, A, B and J2534 the orders are 1, 2, 3, 4.
                        if (sa.Name.ToLower().Contains("menu app"))
                        {
                            sa.sortOrder = 1;
                        }
                        else if (sa.Name.ToLower().Contains("j2534"))
                        {
                            sa.sortOrder = appClass.apps512.Count();
                        }
                        else
                        {
                            sa.sortOrder = iApp;
                            iApp += 1;
                        }
                        lstAssigned.Add(sa);
                    }
                    // A fresh list is bound each time, so the list box shows exactly the remaining
                    // apps in enumeration order.
                    lbxAssigned.ItemsSource = lstAssigned;
                }
                catch (Exception ex)
                {
                    string ss = ex.Message;
                }
            }
            catch (Exception ex)
            {
                string ss = ex.Message;
            }
        }



        /// <summary>
        /// Mirrors list selection into isSelectedForUpdate on apps512. Only the first added item is
        /// examined, and removed items are looked at only when nothing was added. A selection
        /// change that both adds and removes therefore leaves the removed app still flagged.
        /// </summary>
        private void lbxAssigned_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            try
            {
                if (e.AddedItems.Count > 0)
                {

                    AppClass.STApps sa = (AppClass.STApps)e.AddedItems[0];

                    // Selecting the menu app flags every app and selects every row. Each
                    // SelectedItems.Add can raise this handler again for that row, which takes the
                    // else branch and flags it by name.
                    if (sa.Name.ToLower().Contains("menu app"))
                    {
                        foreach (var val512 in appClass.apps512)
                        {
                            val512.Value.isSelectedForUpdate = true;
                        }
                        for (int ii = 0; ii < lbxAssigned.Items.Count; ii++)
                        {
                            // The Contains check stops a row that is already selected from being
                            // added a second time.
                            if (!lbxAssigned.SelectedItems.Contains((AppClass.STApps)lbxAssigned.Items[ii]))
                            {
                                lbxAssigned.SelectedItems.Add((AppClass.STApps)lbxAssigned.Items[ii]);
                            }
                        }
                    }
                    else
                    {
                        // Flags only the dictionary entry whose key equals the selected row's
                        // name; a name with no entry changes nothing.
                        foreach (var val512 in appClass.apps512)
                        {
                            if (sa.Name == val512.Key)
                            {
                                val512.Value.isSelectedForUpdate = true;
                            }
                        }
                    }

                }
                else if (e.RemovedItems.Count > 0)
                {
                    // Deselection clears the flag for the first removed row only, by the same name
                    // match.
                    AppClass.STApps sa = (AppClass.STApps)e.RemovedItems[0];
                    foreach (var val512 in appClass.apps512)
                    {
                        if (sa.Name == val512.Key)
                        {
                            val512.Value.isSelectedForUpdate = false;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                string ss = ex.Message;
            }

        }
        #endregion

        #region Registration
        // include registration

        private void btnTBYBBtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Disables, unhooks and stops the banner timer. The removal with a new delegate works
            // because delegates compare equal when target and method match.
            timerAdBanner.Enabled = false;
            timerAdBanner.Tick -= new EventHandler(timerAdBanner_tick);
            timerAdBanner.Stop();
        }


        /// <summary>
        /// Pauses the banner rotation while the pointer is directly over the image and resumes it
        /// when the pointer leaves. The null check skips this when no timer exists.
        /// </summary>
        private void advertImage1_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (timerAdBanner != null)
                {
                    if ((Boolean)e.NewValue)
                    {
                        timerAdBanner.Enabled = false;
                    }
                    else
                    {
                        timerAdBanner.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            { Trace.WriteLine(ex.ToString()); }
        }


        #region Register Control Interaction

        /// <summary>
        /// Switches the form to the franchised layout. It marks the registration as franchised,
        /// clears errors and entered values, and loads the PAG country list. The left column shows
        /// country, town, PAG code, name, email and re-entered email at y = 100 to 225 in 25-unit
        /// steps. The right column shows company, two address lines, county, postcode and telephone
        /// at the same rows.
        /// </summary>
        private void rbFranchise_Checked(object sender, RoutedEventArgs e)
        {
            appClass.isFranchised = true;
          

            // Done before refilling so highlighting from a previous attempt does not carry over
            // into the new layout.
            ClearErrorLabels();
            // Clearing the town and dealer lists drops the previous cascade, so towns and dealers
            // reload only after a country is picked.
            cbxTownText.Items.Clear();
            cbxDealerText.Items.Clear();

            txtLine1Text.Text = string.Empty;
            txtLine2Text.Text = string.Empty;
            txtPAGCodeText.Text = string.Empty;
            txtCompanyNameText.Text = string.Empty;
            txtCountyText.Text = string.Empty;
            txtEmailText.Text = string.Empty;
            txtReEnterEmailText.Text = string.Empty;
            txtPostcodeText.Text = string.Empty;
            txtTelephoneText.Text = string.Empty;
            AddPAGCountries();

            lblPAGCode.Visibility = Visibility.Visible;

            // Left-column labels sit at x = 8 with inputs at x = 117, and right-column labels at x
            // = 340 with inputs at x = 450. Each input is 1 unit lower than its label.
            lblName.Margin = new Thickness(8, 175, 0, 0);

            lblEmail.Margin = new Thickness(8, 200, 0, 0);

            lblReEnterEmail.Margin = new Thickness(8, 225, 0, 0);

            lblCompanyName.Margin = new Thickness(340, 100, 0, 175);

            lblTelephone.Margin = new Thickness(340, 225, 0, 0);

            lblPAGCode.Margin = new Thickness(8, 150, 0, 0);

            // The four email warning labels sit at x = 327, next to the email and re-entered email
            // boxes at rows 200 and 225.
            lblEmailWarn1.Margin = new Thickness(327, 193, 0, 0);

            lblEmailWarn2.Margin = new Thickness(327, 203, 0, 0);

            lblEmailWarn3.Margin = new Thickness(327, 229, 0, 0);

            lblEmailWarn4.Margin = new Thickness(327, 235, 0, 0);

            txtNameText.Margin = new Thickness(117, 176, 0, 0);

            txtEmailText.Margin = new Thickness(117, 201, 0, 0);

            txtReEnterEmailText.Margin = new Thickness(117, 226, 0, 0);

            txtCompanyNameText.Margin = new Thickness(450, 101, 0, 0);
            txtCompanyNameText.Visibility = Visibility.Visible;
            cbxDealerText.Visibility = Visibility.Visible;

            txtTelephoneText.Margin = new Thickness(450, 226, 0, 0);

            lblLine1.Margin = new Thickness(340, 125, 0, 0);

            lblLine2.Margin = new Thickness(340, 150, 0, 0);

            lblTown.Margin = new Thickness(8, 125, 0, 0);

            lblCounty.Margin = new Thickness(340, 175, 0, 0);

            lblPostcode.Margin = new Thickness(340, 200, 0, 0);

            lblCountry.Margin = new Thickness(8, 100, 27, 200);

            txtLine1Text.Margin = new Thickness(450, 126, 0, 0);

            txtLine2Text.Margin = new Thickness(450, 151, 0, 0);
            // In franchised mode the town comes from the combo box filled by AddPAGTowns, so the
            // free-text town box is hidden.
            txtTownText.Visibility = Visibility.Hidden;
            cbxTownText.Visibility = Visibility.Visible;

            txtCountyText.Margin = new Thickness(450, 176, 0, 0);

            txtPostcodeText.Margin = new Thickness(450, 201, 0, 0);

            cbxCountryText.Margin = new Thickness(117, 101, 0, 0);

            lblRequiredFields.Margin = new Thickness(568, 80, 0, 0);
        }

        /// <summary>
        /// Resets every validation-highlighted label to black and hides the email warnings. Both
        /// layout switches call it so no error state survives a change of mode.
        /// </summary>
        private void ClearErrorLabels()
        {
            lblLine1.Foreground = Brushes.Black;
            lblLine2.Foreground = Brushes.Black;
            lblName.Foreground = Brushes.Black;
            lblPAGCode.Foreground = Brushes.Black;
            lblPostcode.Foreground = Brushes.Black;
            lblEmail.Foreground = Brushes.Black;
            lblReEnterEmail.Foreground = Brushes.Black;
            lblTelephone.Foreground = Brushes.Black;
            lblTown.Foreground = Brushes.Black;
            lblCompanyName.Foreground = Brushes.Black;
            lblCountry.Foreground = Brushes.Black;
            lblEmailWarn1.Visibility = Visibility.Hidden;
            lblEmailWarn2.Visibility = Visibility.Hidden;
            lblEmailWarn3.Visibility = Visibility.Hidden;
            lblEmailWarn4.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Switches the form to the independent layout, with no PAG code and no dealer lookup and
        /// the town typed freely. When appClass.ptbid is positive, it pre-fills the form from the
        /// device record returned by the web service. Any exception is caught and discarded.
        /// </summary>
        private void rbIndependant_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                appClass.isFranchised = false;
             
                ClearErrorLabels();

                cbxTownText.Items.Clear();
                cbxDealerText.Items.Clear();
                txtLine1Text.Text = string.Empty;
                txtLine2Text.Text = string.Empty;
                txtPAGCodeText.Text = string.Empty;
                txtCompanyNameText.Text = string.Empty;
                txtCountyText.Text = string.Empty;
                txtEmailText.Text = string.Empty;
                txtReEnterEmailText.Text = string.Empty;
                txtPostcodeText.Text = string.Empty;
                txtTelephoneText.Text = string.Empty;
                AddCountries();
                lblPAGCode.Visibility = Visibility.Hidden;
                txtPAGCodeText.Visibility = Visibility.Hidden;

                // Left column: name, email, re-entered email, company and telephone at y = 100 to
                // 200. Right column: two address lines, town, county, postcode and country at y =
                // 100 to 225. The country combo moves to the right column in this mode.
                lblName.Margin = new Thickness(8, 100, 0, 0);

                lblEmail.Margin = new Thickness(8, 125, 0, 0);

                lblReEnterEmail.Margin = new Thickness(8, 150, 0, 0);

                lblCompanyName.Margin = new Thickness(8, 175, 0, 0);

                lblTelephone.Margin = new Thickness(8, 200, 0, 0);

                lblEmailWarn1.Margin = new Thickness(327, 118, 0, 0);

                lblEmailWarn2.Margin = new Thickness(327, 128, 0, 0);

                lblEmailWarn3.Margin = new Thickness(327, 153, 0, 0);

                lblEmailWarn4.Margin = new Thickness(327, 163, 0, 0);

                txtNameText.Margin = new Thickness(117, 101, 0, 0);

                txtEmailText.Margin = new Thickness(117, 126, 0, 0);

                txtReEnterEmailText.Margin = new Thickness(117, 151, 0, 0);

                txtCompanyNameText.Margin = new Thickness(117, 176, 0, 0);
                txtCompanyNameText.Visibility = Visibility.Visible;
                cbxDealerText.Visibility = Visibility.Hidden;

                txtTelephoneText.Margin = new Thickness(117, 201, 0, 0);

                lblLine1.Margin = new Thickness(340, 100, 0, 0);

                lblLine2.Margin = new Thickness(340, 125, 0, 0);

                lblTown.Margin = new Thickness(340, 150, 0, 0);

                txtTownText.Visibility = Visibility.Visible;
                cbxTownText.Visibility = Visibility.Hidden;
                lblCounty.Margin = new Thickness(340, 175, 0, 0);

                lblPostcode.Margin = new Thickness(340, 200, 0, 0);

                lblCountry.Margin = new Thickness(340, 225, 0, 0);

                txtLine1Text.Margin = new Thickness(450, 101, 0, 0);

                txtLine2Text.Margin = new Thickness(450, 126, 0, 0);

                txtTownText.Margin = new Thickness(450, 151, 0, 0);

                txtCountyText.Margin = new Thickness(450, 176, 0, 0);

                txtPostcodeText.Margin = new Thickness(450, 201, 0, 0);

                cbxCountryText.Margin = new Thickness(450, 226, 0, 0);

                lblRequiredFields.Margin = new Thickness(568, 80, 0, 0);


                // Only a positive ptbid triggers the lookup, so zero or a negative value leaves
                // the form empty.
                if (appClass.ptbid > 0)
                {
                    DataView dv = null;
                    DataTable dt = null;
                    DataSet ds = _WebService.GetActiveDeviceStatus(appClass.ptbid);
                    if (ds != null)
                    {
                        // Only the first table is read. A DataSet with no tables throws here and
                        // is swallowed by the outer catch.
                        dt = ds.Tables[0];
                    }

                    if (dt != null)
                    {
                        dv = dt.DefaultView;
                    }
                    if (dv != null)
                    {
                        // The country list is reloaded before any row is applied so that the
                        // country match below searches a freshly filled list.
                        AddCountries();
                        foreach (DataRowView dr in dv)
                        {
                            // Every row overwrites currentDevice, so with several rows the last
                            // one wins.
                            appClass.currentDevice = dr["Name"].ToString();
                            // Only rows whose Distributor column equals one fixed distributor
                            // name, compared in lower case, pre-fill the form. Other rows only set
                            // currentDevice.
                            if (dr["Distributor"].ToString().ToLower() == "diagnostic associates ltd")
                            {
                                txtNameText.Text = dr["CustomerName"].ToString();
                                txtCompanyNameText.Text = dr["CompanyName"].ToString();
                                txtEmailText.Text = dr["Email"].ToString();
                                txtReEnterEmailText.Text = dr["Email"].ToString();
                                // The mobile number is used only when the landline is empty and
                                // the mobile is not. Otherwise the landline is shown, even when
                                // empty.
                                if (dr["Telephone"].ToString() == string.Empty && dr["TelephoneMobile"].ToString() != string.Empty)
                                {
                                    txtTelephoneText.Text = dr["TelephoneMobile"].ToString();
                                }
                                else
                                {
                                    txtTelephoneText.Text = dr["Telephone"].ToString();
                                }
                                txtLine1Text.Text = dr["Line1"].ToString();
                                txtLine2Text.Text = dr["Line2"].ToString();
                                txtTownText.Text = dr["Town"].ToString();
                                txtCountyText.Text = dr["County"].ToString();
                                // Selects the first country item whose text equals the row's
                                // Country value. If nothing matches, the current selection is left
                                // unchanged.
                                for (int ii = 0; ii < cbxCountryText.Items.Count; ii++)
                                {
                                    if (cbxCountryText.Items[ii].ToString() == dr["Country"].ToString())
                                    {
                                        cbxCountryText.SelectedIndex = ii;
                                        break;
                                    }
                                }
                                txtPostcodeText.Text = dr["Postcode"].ToString();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                string ss = ex.Message;
            }
        }

        /// <summary>
        /// Resetting the town selection first can fire cbxTownText_SelectionChanged, which clears
        /// the dealer list before towns for the new country are fetched.
        /// </summary>
        private void cbxCountryText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbxTownText.SelectedIndex = -1;
            AddPAGTowns();
        }

        /// <summary>
        /// Fills the town combo from the web service for the selected country. A null selection
        /// clears the list. An empty-string selection, or a call that yields no DataSet, leaves the
        /// previous towns in place, because the list is cleared only once a view exists.
        /// </summary>
        private void AddPAGTowns()
        {
            if (cbxCountryText.SelectedValue != null)
            {
                if (cbxCountryText.SelectedValue.ToString() != string.Empty)
                {
                    DataView dv = null;
                    DataTable dt = null;
                    DataSet ds = _WebService.GetPAGCodesTownsList(cbxCountryText.SelectedValue.ToString());
                    if (ds != null)
                    {
                        dt = ds.Tables[0];
                    }

                    if (dt != null)
                    {
                        dv = dt.DefaultView;
                    }

                    if (dv != null)
                    {
                        cbxTownText.Items.Clear();
                        foreach (DataRowView dr in dv)
                        {
                            cbxTownText.Items.Add(dr["Town"].ToString());
                        }
                    }
                }
            }
            else
            {
                cbxTownText.Items.Clear();
            }
        }

        /// <summary>
        /// Same reset-then-reload step one level down: a new town clears the dealer selection and
        /// fetches that town's dealers.
        /// </summary>
        private void cbxTownText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cbxDealerText.SelectedIndex = -1;
            AddPAGDealers();
        }

        /// <summary>
        /// Rebuilds pagCodes and the dealer combo from the selected town's dealer list. Each row
        /// becomes a PAGCodes record copied column by column. A null town clears the combo, and an
        /// empty town or missing result keeps the previous dealers and dictionary.
        /// </summary>
        private void AddPAGDealers()
        {
            if (cbxTownText.SelectedValue != null)
            {
                if (cbxTownText.SelectedValue.ToString() != string.Empty)
                {
                    DataView dv = null;
                    DataTable dt = null;
                    DataSet ds = _WebService.GetPAGCodesDealerList(cbxTownText.SelectedValue.ToString());
                    if (ds != null)
                    {
                        dt = ds.Tables[0];
                    }

                    if (dt != null)
                    {
                        dv = dt.DefaultView;
                    }

                    if (dv != null)
                    {
                        cbxDealerText.Items.Clear();
                        // pagCodes is replaced only after a result arrives, so
                        // cbxDealerText_SelectionChanged always searches the dictionary that
                        // matches the combo's items.
                        pagCodes = new Dictionary<string, PAGCodes>();
                        
                        foreach (DataRowView dr in dv)
                        {
                            PAGCodes p = new PAGCodes();
                            p.Addr_1 = dr["Addr_1"].ToString();
                            p.Addr_2 = dr["Addr_2"].ToString();
                            p.Addr_3 = dr["Addr_3"].ToString();
                            p.Brand_Code = dr["FK_BrandCode"].ToString();
                            p.Brand_Number = dr["Brand_Number"].ToString();
                            p.Country_Code = dr["FK_Country_Code"].ToString();
                            p.Dealership_Number = dr["Dealership_Number"].ToString();
                            p.District = dr["District"].ToString();
                            p.Email = dr["Email"].ToString();
                            p.Fax = dr["Fax"].ToString();
                            p.Latitude = dr["Latitude"].ToString();
                            p.Longitude = dr["Longitude"].ToString();
                            p.NSC_Number = dr["NSC_Number"].ToString();
                            p.PostCode = dr["PostCode"].ToString();
                            p.Status_Short_Name = dr["Status_Short_Name"].ToString();
                            p.Telecom_Number = dr["Telecom_Number"].ToString();
                            p.Town = dr["Town"].ToString();
                            p.Trading_Title = dr["Trading_Title"].ToString();
                            p.URL = dr["URL"].ToString();
                            
                            // Combo text and dictionary key are the trading title followed by the
                            // dealership number in brackets, e.g. "X" and "7" give "X - [7]". A
                            // row whose key repeats an earlier one is skipped, so the first such
                            // row wins.
                            var dealerKey = dr["Trading_Title"].ToString() + " - [" + dr["Dealership_Number"].ToString() + "]";
                            if (!pagCodes.ContainsKey(dealerKey))
                            {
                                pagCodes.Add(dealerKey, p);
                                cbxDealerText.Items.Add(dealerKey);
                            }
                        }
                    }
                }
            }
            else
            {
                cbxDealerText.Items.Clear();
            }
        }

        /// <summary>
        /// Clears the contact and address fields and resets selectedPAGCode to an empty record
        /// before filling. When the dealer list is cleared and the selection becomes null, the form
        /// is left blank. The PAG code and name boxes are cleared here and not refilled from the
        /// dealer.
        /// </summary>
        private void cbxDealerText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            txtPAGCodeText.Text = string.Empty;
            txtNameText.Text = string.Empty;
            txtEmailText.Text = string.Empty;
            txtReEnterEmailText.Text = string.Empty;
            txtCompanyNameText.Text = string.Empty;
            txtTelephoneText.Text = string.Empty;
            txtLine1Text.Text = string.Empty;
            txtLine2Text.Text = string.Empty;
            txtCountyText.Text = string.Empty;
            txtPostcodeText.Text = string.Empty;
            selectedPAGCode = new PAGCodes();

            if (cbxDealerText.SelectedValue != null)
            {
                // Finds the record whose key equals the combo text. County is filled from
                // District, and the same email fills both email boxes so they match.
                foreach (var item in pagCodes)
                {
                    if (item.Key == cbxDealerText.SelectedValue.ToString())
                    {
                        txtLine1Text.Text = item.Value.Addr_1;
                        txtLine2Text.Text = item.Value.Addr_2;
                        txtCompanyNameText.Text = item.Value.Trading_Title;
                        txtCountyText.Text = item.Value.District;
                        txtEmailText.Text = item.Value.Email;
                        txtReEnterEmailText.Text = item.Value.Email;
                        txtPostcodeText.Text = item.Value.PostCode;
                        txtTelephoneText.Text = item.Value.Telecom_Number;
                        selectedPAGCode = item.Value;
                        break;
                    }
                }
            }
        }
        #endregion

        #endregion

        #region Byte Conversion
        /// <summary>
        /// Renders each byte as two uppercase hex digits with no separator, e.g. {0x0A, 0xFF} gives
        /// "0AFF". An empty array gives "", and a null array throws on Length.
        /// </summary>
        public static string BytesToString(byte[] bytes)
        {
            string s = "";
            for (int i = 0; i < bytes.Length; i++)
            {
                s += bytes[i].ToString("X2");
            }
            return (s);
        }

        /// <summary>
        /// Replaces control bytes 0x01–0x08, 0x0B, 0x0C and 0x0E–0x1F with a space. Zero bytes,
        /// tab, line feed and carriage return are kept. The caller's array is modified in place
        /// before it is decoded.
        /// </summary>
        private string BytesToAscii(byte[] bytes)
        {
            try
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (bytes[i] >= 1 && bytes[i] <= 8)
                    {
                        bytes[i] = 0x20;
                    }
                    else if (bytes[i] == 0x0B)
                    {
                        bytes[i] = 0x20;
                    }
                    else if (bytes[i] == 0x0C)
                    {
                        bytes[i] = 0x20;
                    }
                    else if (bytes[i] >= 0x0E && bytes[i] <= 0x1F)
                    {
                        bytes[i] = 0x20;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            // ISO-8859-1 maps each byte to the character with the same code, so {0x41, 0x07, 0x0A}
            // decodes to "A", a space, and a line feed.
            int codePage = 28591; // 28591 ISO-8859-1
            System.Text.Encoding latin1 = System.Text.Encoding.GetEncoding(codePage);
            return (latin1.GetString(bytes));
        }

        private string BytesToAsciiUnicode(byte[] bytes)
        {
            string text = string.Empty;
            try
            {
                // Decodes with the "UTF-16" encoding, which .NET treats as little-endian. Two
                // bytes form each character, e.g. {0x41, 0x00} gives "A". Any exception is
                // swallowed and leaves the empty string as the result.
                System.Text.Encoding utf16 = System.Text.Encoding.GetEncoding("UTF-16");
                text = utf16.GetString(bytes);
            }
            catch (Exception ex)
            { }
            return (text);
        }

        #endregion
    }
}
