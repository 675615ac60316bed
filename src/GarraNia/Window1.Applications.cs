/*
 * Looks up the connected device on a web service, fills the application and version pickers and
 * the customer form from the returned rows, and shows the part name and number. For three part
 * numbers it also sets up tabs, compares assigned and available apps to preselect updates, and may
 * set the device clock and push trial status. GetLongDescriptionTranslation supplies translated
 * descriptions while the app rows are read, and EraseSession runs a fixed list, configure, command
 * and reset sequence on the device. Progress is shared through appClass flags such as
 * isDeviceUpdating, isSendingFeedback, isListDevicesOK and isDAVINAHostConfigureOK, which gate
 * later calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Resources;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using FTD2XX_NET;

namespace GarraNia
{
	public partial class Window1 : Window, IProgressContext
	{
		/// <summary>
		/// Does nothing but trace while isDeviceUpdating is set, and only disables the reflash
		/// button when offline or while feedback is being sent. The labels and auto-update code
		/// after the try block still run, except when the feedback worker or the 512 auto-update
		/// path returns early.
		/// </summary>
		protected void GetApplications()
		{
			// Holds the decoded application name, but is also overwritten with exception messages
			// from the device reset blocks.
			string text = string.Empty;
			try
			{
				if (this.appClass.isDeviceUpdating)
				{
					Trace.WriteLine("appClass.isDeviceUpdating - return");
				}
				else if (this.appClass.InternetStatus == AppClass.InternetConnectionState.INTERNET_CONNECTION_ONLINE && !this.appClass.isSendingFeedback)
				{
					this.cbxApplications.Items.Clear();
					this.cbxApplications.IsEnabled = true;
					this.cbxVersion.IsEnabled = true;
					int num = 0;
					// Any id of zero or less skips the device and application lookup, but the code
					// still goes on to build the expanders and check the part number label.
					num = this._WebService.GetValidDevice(this.appClass.SerialNumber, this.appClass.DeviceID);
					// Clears the firewall flag and text that the catch block below set on an
					// earlier failed call, now that the service answered.
					if (this.appClass.isServerFirewallIssue)
					{
						this.appClass.isServerFirewallIssue = false;
						this.ClearInfoWindowText();
					}
					bool is512PartNumber = false;
					if (num > 0)
					{
						if (num == 45614)
						{
							this.appClass.Application = string.Empty;
							this.SetFTDISilent(string.Empty, 0, true);
						}
						// Only the Active value of the last row read decides below whether the
						// device is treated as active or is sent to registration.
						int num2 = 0;
						this.appClass.ptbid = num;
						System.Data.DataView dataView = null;
						System.Data.DataTable dataTable = null;
						DataSet dataSet = this._WebService.GetActiveDeviceStatus(num);
						if (dataSet != null)
						{
							dataTable = dataSet.Tables[0];
						}
						if (dataTable != null)
						{
							dataView = dataTable.DefaultView;
						}
						if (dataView != null)
						{
							this.AddCountries();
							foreach (DataRowView dataRowView in dataView)
							{
								// Part numbers are matched case-insensitively, and one matching
								// row is enough; the flag is read only on the inactive-device
								// branch.
								if (dataRowView["PartNumber"].ToString().ToLower() == "dapn0035" || dataRowView["PartNumber"].ToString().ToLower() == "dapn0139" || dataRowView["PartNumber"].ToString().ToLower() == "bratavik00004")
								{
									is512PartNumber = true;
								}
								num2 = Convert.ToInt32(dataRowView["Active"]);
								this.appClass.currentDevice = dataRowView["Name"].ToString();
								// The customer form is prefilled only for rows whose distributor
								// matches one specific name, compared case-insensitively.
								if (dataRowView["Distributor"].ToString().ToLower() == "sample distributor co")
								{
									this.txtNameText.Text = dataRowView["CustomerName"].ToString();
									this.txtCompanyNameText.Text = dataRowView["CompanyName"].ToString();
									this.txtEmailText.Text = dataRowView["Email"].ToString();
									this.txtReEnterEmailText.Text = dataRowView["Email"].ToString();
									// The mobile number is used only when the landline field is
									// empty and the mobile field is not; otherwise the landline
									// value is shown, even if it is empty.
									if (dataRowView["Telephone"].ToString() == string.Empty && dataRowView["TelephoneMobile"].ToString() != string.Empty)
									{
										this.txtTelephoneText.Text = dataRowView["TelephoneMobile"].ToString();
									}
									else
									{
										this.txtTelephoneText.Text = dataRowView["Telephone"].ToString();
									}
									this.txtLine1Text.Text = dataRowView["Line1"].ToString();
									this.txtLine2Text.Text = dataRowView["Line2"].ToString();
									this.txtTownText.Text = dataRowView["Town"].ToString();
									this.txtCountyText.Text = dataRowView["County"].ToString();
									// Selects the country by exact text match against the list
									// filled by AddCountries; if nothing matches, the selection is
									// left unchanged.
									for (int i = 0; i < this.cbxCountryText.Items.Count; i++)
									{
										if (this.cbxCountryText.Items[i].ToString() == dataRowView["Country"].ToString())
										{
											this.cbxCountryText.SelectedIndex = i;
											break;
										}
									}
									this.txtPostcodeText.Text = dataRowView["Postcode"].ToString();
								}
							}
						}
						if (num2 == 1)
						{
							// A second check: the service must return the same id again for the
							// app list to be loaded.
							if (num == this._WebService.GetActiveDevice(num))
							{
								string partName = string.Empty;
								string partNumber = string.Empty;
								dataView = null;
								dataTable = null;
								dataSet = this._WebService.GetAppByProduct(this.appClass.SerialNumber, this.appClass.DeviceID);
								if (dataSet != null)
								{
									dataTable = dataSet.Tables[0];
								}
								if (dataTable != null)
								{
									dataView = dataTable.DefaultView;
								}
								if (dataView != null)
								{
									// Rows are grouped into apps by consecutive id. For rows with
									// ids 5, 5, 7, the second row with id 5 only starts a new
									// version object, so both versions stay in one app; the row
									// with id 7 stores the finished app under its name and starts
									// a new one. Rows therefore need to arrive ordered by id.
									AppClass.App app = new AppClass.App();
									AppClass.App.AppVers appVers = new AppClass.App.AppVers();
									if (this.appClass.apps == null)
									{
										this.appClass.apps = new Dictionary<string, AppClass.App>();
									}
									else
									{
										this.appClass.apps = new Dictionary<string, AppClass.App>();
									}
									foreach (DataRowView dataRowView2 in dataView)
									{
										// isFeedback ends up holding the value from the last row
										// only.
										if (Convert.ToInt32(dataRowView2["Feedback"]) > 0)
										{
											this.appClass.isFeedback = true;
										}
										else
										{
											this.appClass.isFeedback = false;
										}
										if (app.id == Convert.ToInt32(dataRowView2["id"]))
										{
											appVers = new AppClass.App.AppVers();
										}
										else if (!(app.Name == string.Empty))
										{
											if (!this.appClass.apps.ContainsKey(app.Name))
											{
												this.appClass.apps.Add(app.Name, app);
												app = new AppClass.App();
												appVers = new AppClass.App.AppVers();
											}
										}
										app.id = Convert.ToInt32(dataRowView2["id"]);
										app.Name = dataRowView2["Name"].ToString().Trim();
										if (!DBNull.Value.Equals(dataRowView2["Manufacturer"]) && !string.IsNullOrEmpty(dataRowView2["Manufacturer"].ToString()))
										{
											this.appClass.manufacturer = dataRowView2["Manufacturer"].ToString();
										}
										if (!DBNull.Value.Equals(dataRowView2["Trial"]))
										{
											app.trial = Convert.ToInt32(dataRowView2["Trial"]);
											if (app.trial != -1)
											{
												// The trial suffix becomes part of the key in
												// appClass.apps, while the picker below uses the raw
												// Name column, so the two can differ for trial apps.
												app.Name += string.Concat(new object[]
												{
													" (",
													this.res_man.GetString("TXT_TRIAL", this.cul),
													":",
													app.trial,
													" ",
													this.res_man.GetString("TXT_USES", this.cul),
													")"
												});
											}
										}
										if (!DBNull.Value.Equals(dataRowView2["IsTurkish"]))
										{
											this.appClass.isTurkish = (bool)dataRowView2["IsTurkish"];
										}
										// Once true, isSubscriptionReq is never reset here, so one
										// row requiring a subscription keeps it required for the
										// rest of the loop and for later calls.
										if (!DBNull.Value.Equals(dataRowView2["SubscriptionReq"]) && !this.appClass.isSubscriptionReq)
										{
											this.appClass.isSubscriptionReq = (bool)dataRowView2["SubscriptionReq"];
										}
										if (!DBNull.Value.Equals(dataRowView2["SubscriptionExpiryDate"]))
										{
											this.appClass.SubscriptionExpiryDate = dataRowView2["SubscriptionExpiryDate"].ToString();
										}
										if (!DBNull.Value.Equals(dataRowView2["DATime"].ToString()))
										{
											this.appClass.DATime = dataRowView2["DATime"].ToString();
										}
										if (!DBNull.Value.Equals(dataRowView2["AppNumber"]))
										{
											app.appNumber = Convert.ToInt32(dataRowView2["AppNumber"]);
										}
										app.Description = dataRowView2["Description"].ToString();
										if (!DBNull.Value.Equals(dataRowView2["LongDescription"]))
										{
											app.LongDescription = dataRowView2["LongDescription"].ToString();
											// The translated text replaces the English description
											// only when the lookup returns something non-empty.
											string longDescriptionTranslation = this.GetLongDescriptionTranslation(app.id);
											if (longDescriptionTranslation != string.Empty)
											{
												app.LongDescription = longDescriptionTranslation;
											}
										}
										partName = (app.pName = dataRowView2["pName"].ToString());
										partNumber = (app.pNum = dataRowView2["pNum"].ToString());
										appVers.avid = Convert.ToInt32(dataRowView2["avid"]);
										appVers.VersionNumber = dataRowView2["VersionNumber"].ToString();
										appVers.Comment = dataRowView2["Comment"].ToString();
										appVers.ReleaseDate = dataRowView2["ReleaseDate"].ToString();
										// Versions are keyed by version string, so when a version
										// string repeats, the first row's details are kept.
										if (!app.appver.ContainsKey(appVers.VersionNumber))
										{
											app.appver.Add(appVers.VersionNumber, appVers);
										}
									}
									// The loop stores an app only when the id changes, so the last
									// version and the last app must be added here after it.
									if (!app.appver.ContainsKey(appVers.VersionNumber))
									{
										app.appver.Add(appVers.VersionNumber, appVers);
									}
									if (!this.appClass.apps.ContainsKey(app.Name))
									{
										this.appClass.apps.Add(app.Name, app);
									}
									// The picker lists each distinct raw Name once, in row order.
									foreach (DataRowView dataRowView3 in dataView)
									{
										if (!this.cbxApplications.Items.Contains(dataRowView3["Name"].ToString()))
										{
											this.cbxApplications.Items.Add(dataRowView3["Name"].ToString());
										}
									}
									if (partNumber != "DAPN0035" || partNumber != "DAPN0139" || partNumber.ToLower() == "bratavik00004")
									{
										// Preselects the application whose name matches the
										// device's decoded application, ignoring case.
										text = this.DecodeApp(this.appClass.Application);
										for (int i = 0; i < this.cbxApplications.Items.Count; i++)
										{
											if (this.cbxApplications.Items[i].ToString().ToLower() == text.ToLower())
											{
												this.cbxApplications.SelectedIndex = i;
												break;
											}
										}
										this.cbxVersion.Items.Clear();
										if (this.cbxApplications.SelectedValue != null)
										{
											// Fills the version picker with the distinct version
											// numbers of the selected application only.
											foreach (DataRowView dataRowView4 in dataView)
											{
												if (dataRowView4["Name"].ToString() == this.cbxApplications.SelectedValue.ToString() && !this.cbxVersion.Items.Contains(dataRowView4["VersionNumber"]))
												{
													this.cbxVersion.Items.Add(dataRowView4["VersionNumber"]);
												}
											}
											// Contains compares item objects, so the version is
											// preselected only if a row value equals
											// appClass.Version.
											if (this.cbxVersion.Items.Contains(this.appClass.Version))
											{
												for (int i = 0; i < this.cbxVersion.Items.Count; i++)
												{
													if (this.cbxVersion.Items[i].ToString().ToUpper() == this.appClass.Version.ToString())
													{
														this.cbxVersion.SelectedIndex = i;
														break;
													}
												}
											}
										}
									}
									this.lblPartNameText.Content = partName;
									this.lblPartNumberText.Content = partNumber;
								}
							}
						}
						else
						{
							if (is512PartNumber)
							{
								if (this._WebService.GetCustomerFromMenuApp(num).ToLower() == "bratavik")
								{
									this.appClass.isBRATAVIK = true;
								}
								else
								{
									this.appClass.isBRATAVIK = false;
								}
							}
							this.appClass.isInActiveDevice = true;
							this.RegisterDevice();
						}
					}
					if (this.expNewReleases == null)
					{
						this.CreateNewReleasesExpander();
					}
					if (this.expUpdates == null)
					{
						this.CreateHomeExpander();
					}
					this.lblLanguageFromReg.Content = string.Empty;
					// These three part numbers form the 512 family; one of them gets no DTC tab,
					// but all three get the remaining setup.
					if (this.lblPartNumberText.Content.ToString() == "DAPN0035" || this.lblPartNumberText.Content.ToString() == "DAPN0139" || this.lblPartNumberText.Content.ToString().ToLower() == "bratavik00004")
					{
						if (this.lblPartNumberText.Content.ToString().ToLower() != "bratavik00004")
						{
							this.tabDTC.Visibility = Visibility.Visible;
							this.CreateDTCTab();
						}
						// A manufacturer name containing the marker text removes the preferences
						// tab entirely and sets isChinese instead of loading languages.
						if (!this.appClass.manufacturer.ToLower().Contains("chinese"))
						{
							this.tabPreferences.Visibility = Visibility.Visible;
							this.PopulateLanguages();
							this.DisplayLanguageFromReg();
						}
						else
						{
							this.tabCtrl.Items.Remove(this.tabPreferences);
							this.appClass.isChinese = true;
						}
						// The engineering buttons are shown only when the machine's domain
						// contains one specific domain name.
						if (this.appClass.domain.ToLower().Contains("vendor-intranet.example"))
						{
							this.btnEna.IsEnabled = true;
							this.btnEna.Visibility = Visibility.Visible;
							this.btnEEPROM.IsEnabled = true;
							this.btnEEPROM.Visibility = Visibility.Visible;
						}
						else
						{
							this.btnEna.IsEnabled = false;
							this.btnEna.Visibility = Visibility.Hidden;
							this.btnEEPROM.IsEnabled = false;
							this.btnEEPROM.Visibility = Visibility.Hidden;
						}
						// These dictionaries are created on first use and then kept across calls.
						if (this.appClass.apps512 == null)
						{
							this.appClass.apps512 = new Dictionary<string, AppClass.App>();
						}
						if (this.appClass.apps512Existing == null)
						{
							this.appClass.apps512Existing = new Dictionary<string, AppClass.App>();
						}
						if (this.appClass.apps512ForDeletion == null)
						{
							this.appClass.apps512ForDeletion = new Dictionary<string, AppClass.App>();
						}
						this.appClass.isDAST512 = true;
						this.lblSerialNumberText.Content = this.appClass.SerialNumber;
						if (!this.appClass.isAdvanced512Form)
						{
							this.UpdateFormFor512Basic();
						}
						// When feedback is due and session data exists, collecting it takes over.
						// isFeedbackSent is set first so it happens once, isSendingFeedback blocks
						// re-entry at the top of this method, and the early return skips the app
						// comparison and all code after the try block.
						if (this.appClass.isFeedback && !this.appClass.isFeedbackSent)
						{
							int sessionSize = this.GetSessionSize();
							if (sessionSize > 0)
							{
								this.tabHome.IsSelected = true;
								this.appClass.isSendingFeedback = true;
								this.EnableForm(false);
								this.progressBarHome.Visibility = Visibility.Visible;
								this.appClass.isFeedbackSent = true;
								this.txtBlockHome.Visibility = Visibility.Visible;
								this.BworkerThread512SessionData = new BackgroundWorker();
								this.BworkerThread512SessionData.WorkerSupportsCancellation = true;
								this.BworkerThread512SessionData.DoWork += new DoWorkEventHandler(this.BworkerThread512SessionData_DoWork);
								this.BworkerThread512SessionData.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BworkerThread512SessionData_RunWorkerCompleted);
								this.BworkerThread512SessionData.RunWorkerAsync();
								return;
							}
						}
						// Both capability flags are reset before the assigned apps are scanned, so
						// only the current assignments can turn them on.
						this.appClass.isRTCSupported = false;
						this.appClass.isAirCompRep = false;
						this.Select512Applications();
						this.AddAvailableApps();
						// For each available app, every assigned app is scanned. Versions are
						// strings like "V8": Remove(0, 1) drops the leading letter before parsing,
						// so an assigned menu app at V8 gives 8 > 7 and enables RTC, while 8 is
						// not above 14 or 16, so DTC printout and multi-language stay off.
						for (int i = 0; i < this.lbxAvailable.Items.Count; i++)
						{
							AppClass.STApps availableApp = (AppClass.STApps)this.lbxAvailable.Items[i];
							bool isAssigned = false;
							for (int j = 0; j < this.lbxAssigned.Items.Count; j++)
							{
								AppClass.STApps assignedApp = (AppClass.STApps)this.lbxAssigned.Items[j];
								if (assignedApp.Name != null)
								{
									if (assignedApp.Name.ToLower().Contains("menu"))
									{
										if (Convert.ToInt32(assignedApp.Version512.Remove(0, 1)) > 7 || assignedApp.Name.ToLower().Contains("saic"))
										{
											this.appClass.isRTCSupported = true;
										}
										if (Convert.ToInt32(assignedApp.Version512.Remove(0, 1)) > 14)
										{
											this.appClass.isDTCPrintout = true;
										}
										else
										{
											this.appClass.isDTCPrintout = false;
										}
										if (Convert.ToInt32(assignedApp.Version512.Remove(0, 1)) > 16)
										{
											this.appClass.isMultiLanguage = true;
										}
										else
										{
											this.appClass.isMultiLanguage = false;
										}
										// For menu apps tagged [eng], the DTC printout threshold
										// is 12, and this result overrides the one set just above.
										if (assignedApp.Name.ToLower().Contains("[eng]"))
										{
											if (Convert.ToInt32(assignedApp.Version512.Remove(0, 1)) > 12)
											{
												this.appClass.isDTCPrintout = true;
											}
											else
											{
												this.appClass.isDTCPrintout = false;
											}
										}
										if (!assignedApp.Name.ToLower().Contains("saic"))
										{
											this.appClass.isBRATAVIK = true;
										}
										else
										{
											this.appClass.isBRATAVIK = false;
											this.appClass.isDTCPrintout = false;
										}
									}
									else if (this.appClass.currentDevice.ToLower().Contains("bratavik sst"))
									{
										this.appClass.isRTCSupported = true;
										this.appClass.isMultiLanguage = true;
										this.appClass.isBRATAVIK = true;
									}
								}
								// A matching app is preselected only when its first listed version
								// is newer; with assigned V3 and available V5 it is selected as
								// "V5". An app with no assigned match is preselected at its first
								// listed version.
								if (availableApp.Name == assignedApp.Name && availableApp.Name != null && assignedApp.Name != null)
								{
									isAssigned = true;
									int availableVersion = Convert.ToInt32(availableApp.Version[0].Remove(0, 1));
									int assignedVersion = Convert.ToInt32(assignedApp.Version512.Remove(0, 1));
									if (assignedVersion < availableVersion)
									{
										availableApp.SelectedVersion = "V" + availableVersion.ToString();
										this.lbxAvailable.SelectedItems.Add(availableApp);
									}
								}
							}
							if (!isAssigned && availableApp.Name != null)
							{
								availableApp.SelectedVersion = availableApp.Version[0].ToString();
								this.lbxAvailable.SelectedItems.Add(availableApp);
							}
						}
						if (this.appClass.isRTCSupported)
						{
							// The clock is set only once, tracked by isRTCSet. Afterwards the
							// device is reset and both connection flags are cleared so the next
							// device call reconnects, with 200 ms pauses around the reset.
							if (!this.appClass.isRTCSet)
							{
								this.Set_RTC();
								this.appClass.isRTCSet = true;
								try
								{
									Thread.Sleep(200);
									DACommsWrapper._ResetDevice();
									this.appClass.isDAVINAHostConfigureOK = false;
									this.appClass.isListDevicesOK = false;
									Thread.Sleep(200);
								}
								catch (Exception ex)
								{
									text = ex.Message;
								}
							}
							try
							{
								// For each trial app, its status is read from the device, and any
								// result other than -1 or 255 is reported to the web service. The
								// device is then reset again and both connection flags are
								// cleared.
								foreach (KeyValuePair<string, AppClass.App> keyValuePair in this.appClass.apps)
								{
									if (keyValuePair.Value.trial != -1)
									{
										int num5 = -1;
										num5 = this.Set512Status(keyValuePair.Value.appNumber, true, 1, true);
										if (num5 != -1 && num5 != 255)
										{
											this._WebService.SetAppStatusByProduct(this.appClass.SerialNumber, this.appClass.DeviceID, keyValuePair.Value.appNumber.ToString(), num5);
										}
									}
								}
								Thread.Sleep(200);
								DACommsWrapper._ResetDevice();
								this.appClass.isDAVINAHostConfigureOK = false;
								this.appClass.isListDevicesOK = false;
							}
							catch (Exception ex2)
							{
								text = ex2.Message;
							}
						}
						else
						{
							this.appClass.isRTCSet = true;
						}
						// With nothing preselected, an up-to-date message is shown in both the
						// info window and the expander, and reflashing is disabled.
						if (this.lbxAvailable.SelectedItems.Count > 0)
						{
							this.ApplicationInfo();
							this.ReflashBtn.Focus();
						}
						else
						{
							this.ClearInfoWindowText();
							Window1.DoEvents();
							this.UpdateInfoWindowText(string.Concat(new object[]
							{
								this.res_man.GetString("TXT_YOUR", this.cul),
								this.appClass.currentDevice,
								this.res_man.GetString("TXT_APPS_UP_TO_DATE", this.cul),
								"\n"
							}));
							this.expUpdates.Visibility = Visibility.Visible;
							this.expUpdates.Content = "\n" + this.res_man.GetString("TXT_YOUR", this.cul) + this.appClass.currentDevice + this.res_man.GetString("TXT_APPS_UP_TO_DATE", this.cul);
							this.expUpdates.IsExpanded = true;
							this.ReflashBtn.IsEnabled = false;
						}
					}
					else
					{
						// Devices outside the 512 family clear dict and drop the 512 flag so the
						// labels below are handled as a standard device.
						this.dict = null;
						this.appClass.isDAST512 = false;
					}
				}
				else
				{
					this.ReflashBtn.IsEnabled = false;
				}
			}
			catch (Exception ex3)
			{
				// A connection failure is recognised by its exact message text, and only while the
				// internet state reads online; then the firewall hint is shown and the flag is set
				// for the next call to clear.
				if (ex3.Message == "Unable to connect to the remote server" && this.appClass.InternetStatus == AppClass.InternetConnectionState.INTERNET_CONNECTION_ONLINE)
				{
					this.appClass.isServerFirewallIssue = true;
					this.UpdateInfoWindowText(this.res_man.GetString("TXT_FIREWALL", this.cul) + "\n\n");
				}
				this.ReflashBtn.IsEnabled = false;
			}
			// Runs after the try block even when it failed, so the serial and firmware labels
			// always reflect appClass.
			this.lblSerialNumberText.Content = this.appClass.SerialNumber;
			text = this.DecodeApp(this.appClass.Application);
			if (text != string.Empty)
			{
				if (!this.appClass.isDAST512)
				{
					this.lblFirmwareText.Content = text;
				}
				this.lblFirmwareVersText.Content = this.appClass.Version.ToString();
			}
			// The version items are parsed as integers; if the first one is higher than the
			// device's version, it is selected as the update target.
			if (this.cbxVersion.Items.Count > 0 && Convert.ToInt32(this.cbxVersion.Items[0]) > this.appClass.Version)
			{
				this.cbxVersion.SelectedIndex = 0;
				this.ReflashBtn.Focus();
			}
			// Automatic updating happens only when the firmware label is set, the hostname
			// contains "update" and the domain matches. previousDevice makes it run once per
			// device id, and isDeviceUpdating is set before the 20-second sleep ends and the click
			// handler starts, which also makes the next GetApplications call return at once.
			if (this.lblFirmwareText.Content != null && this.appClass.hostname.ToLower().Contains("update") && this.appClass.domain.ToLower().Contains("vendor-intranet.example"))
			{
				if (this.appClass.isDAST512)
				{
					if (this.appClass.previousDevice != this.appClass.DeviceID)
					{
						this.appClass.isDeviceUpdated = false;
					}
					if (!this.appClass.isDeviceUpdated && !this.appClass.isDeviceUpdating)
					{
						this.appClass.previousDevice = this.appClass.DeviceID;
						this.tabUpdateApplications.IsSelected = true;
						Thread.Sleep(20000);
						this.appClass.isDeviceUpdating = true;
						this.ReflashBtn_Click(this, null);
						return;
					}
				}
				else
				{
					if (this.appClass.previousDevice != this.appClass.DeviceID)
					{
						this.appClass.isDeviceUpdated = false;
					}
					if (!this.appClass.isDeviceUpdated && !this.appClass.isDeviceUpdating)
					{
						// Standard devices are updated with the first application in the picker.
						this.cbxApplications.SelectedIndex = 0;
						this.appClass.previousDevice = this.appClass.DeviceID;
						this.tabUpdateApplications.IsSelected = true;
						Thread.Sleep(20000);
						this.appClass.isDeviceUpdating = true;
						this.UpdateDeviceBtn_Click(this, null);
					}
				}
			}
		}
		/// <summary>
		/// The language is the parent of the current culture, for example "de" for "de-DE", or the
		/// culture in cul when isDebug is set. The caller passes app.id. If several rows come back,
		/// the last one is returned; no rows or any exception gives an empty string.
		/// </summary>
		private string GetLongDescriptionTranslation(int appNumber)
		{
			string result = string.Empty;
			try
			{
				System.Data.DataView dataView = new System.Data.DataView();
				System.Data.DataTable dataTable = new System.Data.DataTable();
				string language = CultureInfo.CurrentCulture.Parent.ToString();
				if (this.isDebug)
				{
					language = this.cul.ToString();
				}
				DataSet dataSet = this._WebService.GetAppLongDescriptionTranslation(appNumber, language);
				if (dataSet != null)
				{
					dataTable = dataSet.Tables[0];
				}
				if (dataTable != null)
				{
					dataView = dataTable.DefaultView;
				}
				if (dataView != null)
				{
					foreach (DataRowView dataRowView in dataView)
					{
						result = dataRowView["LongDescriptionTranslated"].ToString();
					}
				}
			}
			catch (Exception ex)
			{
				string message = ex.Message;
			}
			return result;
		}
		/// <summary>
		/// Reconnects only when the shared flags are clear. _ListDevices is tried once and then up
		/// to 100 more times, 250 ms apart (about 25 s at most), and _HostConfigure up to 5 times.
		/// Success needs status 0 from the command call and a value of 1 in byte 3 of the buffer
		/// after the call.
		/// </summary>
		private unsafe bool EraseSession(object sender, RoutedEventArgs e)
		{
			bool result = false;
			byte[] command = new byte[300];
			byte[] array2 = new byte[300];
			try
			{
				if (!this.appClass.isListDevicesOK)
				{
					if (DACommsWrapper._ListDevices() == 1u)
					{
						this.appClass.isListDevicesOK = true;
					}
					else
					{
						int attempt = 0;
						while (attempt < 100)
						{
							if (DACommsWrapper._ListDevices() == 1u)
							{
								this.appClass.isListDevicesOK = true;
								break;
							}
							attempt++;
							Thread.Sleep(250);
						}
					}
				}
				if (this.appClass.isListDevicesOK)
				{
					if (!this.appClass.isDAVINAHostConfigureOK)
					{
						int attempt = 0;
						if (!this.appClass.isDAVINAHostConfigureOK)
						{
							while (attempt < 5)
							{
								if (DACommsWrapper._HostConfigure(0u) == 0)
								{
									this.appClass.isDAVINAHostConfigureOK = true;
									break;
								}
								attempt++;
								Thread.Sleep(250);
							}
						}
					}
				}
				if (this.appClass.isDAVINAHostConfigureOK)
				{
					command[0] = 95;
					command[1] = 10;
					command[2] = 1;
					command[3] = 1;
					command[4] = 1;
					command[5] = 1;
					// The buffer is pinned so the native call receives a stable pointer, and the
					// reply is read back from the same buffer.
					fixed (byte* ptr = command)
					{
						// Progress bar changes are queued through the Dispatcher, so the bar
						// updates even when this runs off the UI thread.
						this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate(object n)
						{
							this.progressBarHome.IsIndeterminate = true;
						}), null);
						int status = DACommsWrapper._FlashTest(ptr, 6);
						this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate(object n)
						{
							this.progressBarHome.IsIndeterminate = false;
						}), null);
						// A non-zero status returns straight away, before the flags below are
						// cleared and the device is reset.
						if (status != 0)
						{
							return false;
						}
						if (ptr[3] == 1)
						{
							result = true;
						}
						else
						{
							result = false;
						}
					}
				}
				// Both flags are cleared and the device is reset after each attempt, so the next
				// call always goes through listing and configuring again.
				this.appClass.isListDevicesOK = false;
				this.appClass.isDAVINAHostConfigureOK = false;
				try
				{
					DACommsWrapper._ResetDevice();
				}
				catch (Exception ex)
				{
					string message = ex.Message;
					result = false;
				}
			}
			catch (Exception ex)
			{
				string message = ex.Message;
				result = false;
			}
			return result;
		}
	}
}
