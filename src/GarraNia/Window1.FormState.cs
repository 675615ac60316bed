/*
 * Resets and toggles the main window's controls around device sessions and background work. Two
 * helpers queue IsEnabled changes onto the window's dispatcher at Send priority, so any thread can
 * call them. EnableForm sets similar flags directly and so must run on the UI thread. Three reset
 * methods clear the shared state held in appClass, dict and the expander fields, hide the advanced
 * 512 list controls, show the basic software and firmware controls, and in two of them blank the
 * five DTC slots. UpdateFormDeviceDisconnected also empties the registration fields, runs the
 * advanced teardown while isAdvanced512Form is still set, and ends on the Home tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.IO.Ports;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net.Configuration;
using System.Xml.Serialization;
using System.Web;
using System.Security.Permissions;
using Microsoft.Win32;
using FTD2XX_NET;
using System.Windows.Threading;

namespace GarraNia
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>

    public partial class Window1 : Window
    {
        #region PRIVATE MEMBERS

        /// <summary>
        /// Turns the registration entry controls (email fields, company, telephone, code, address,
        /// town, dealer) on or off, together with the process and advanced/basic buttons. That is
        /// thirteen controls in all. Each change is queued with BeginInvoke, so the method returns
        /// before any control changes and can be called from a worker thread. Send is the highest
        /// dispatcher priority, so these updates run ahead of queued Background work, such as the
        /// steps queued by UpdateForm512DisconnectedBasicAltThread. For example, calling with false
        /// queues thirteen delegates that each set IsEnabled to false.
        /// </summary>
        private void Bworker512SessionDataEnableForm(bool isEnable)
        {
            // Each anonymous delegate captures isEnable. The parameter is never reassigned, so
            // every queued update applies the value passed in.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtEmailText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnProcess.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtReEnterEmailText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtCompanyNameText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtTelephoneText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtPAGCodeText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtLine1Text.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtLine2Text.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtCountyText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { txtPostcodeText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { cbxTownText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { cbxDealerText.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnAdvancedBasic.IsEnabled = isEnable; }), null);
        }

        /// <summary>
        /// Applies the same queued, Send-priority pattern to thirteen buttons: add, reset selection
        /// and remove, plus the download and erase buttons of DTC slots one to five. Callers get no
        /// signal when the changes have been applied.
        /// </summary>
        private void Bworker512EnableForm(bool isEnable)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnAdd.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnResetSelection.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnRemove.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnDownloadDTCSlot1.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnEraseDTCSlot1.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnDownloadDTCSlot2.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnEraseDTCSlot2.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnDownloadDTCSlot3.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnEraseDTCSlot3.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnDownloadDTCSlot4.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnEraseDTCSlot4.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnDownloadDTCSlot5.IsEnabled = isEnable; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new SendOrPostCallback(delegate { btnEraseDTCSlot5.IsEnabled = isEnable; }), null);
        }

        /// <summary>
        /// Sets IsEnabled directly on the reflash button, both list boxes, the add/reset/remove
        /// buttons, the advanced/basic button and five tabs. WPF controls may only be touched from
        /// their owning thread, so calling this from a worker thread throws
        /// InvalidOperationException. Unlike Bworker512EnableForm, it leaves the per-slot DTC
        /// buttons alone and switches the whole DTC tab instead.
        /// </summary>
        private void EnableForm(bool isEnable)
        {

            ReflashBtn.IsEnabled = isEnable;
            lbxAssigned.IsEnabled = isEnable;
            lbxAvailable.IsEnabled = isEnable;
            btnAdd.IsEnabled = isEnable;
            btnResetSelection.IsEnabled = isEnable;
            btnRemove.IsEnabled = isEnable;
            btnAdvancedBasic.IsEnabled = isEnable;
            tabTrialApplications.IsEnabled = isEnable;
            tabNewReleases.IsEnabled = isEnable;
            tabPurchase.IsEnabled = isEnable;
            tabUpdateApplications.IsEnabled = isEnable;
            tabDTC.IsEnabled = isEnable;
        }

        /// <summary>
        /// Synchronously returns the window to the basic, disconnected layout and drops the
        /// per-device state kept in appClass. It must run on the UI thread. It does not clear the
        /// registration text fields, and it does not select a tab.
        /// </summary>
        private void UpdateForm512DisconnectedBasic()
        {
            // Any exception from clearing the grids is caught and discarded, so the rest of the
            // reset still runs after a failure here.
            try
            {
                gridNewReleases.Children.Clear();
                gridHome.Children.Clear();
                // Setting the expander references to null, after their grids have been emptied,
                // means no later code can reach the removed expanders through these fields.
                expUpdates = null;
                expTrialApps = null;
                expNewReleases = null;
            }
            catch (Exception m)
            {
                string mError = m.Message;
            }
            // Trial selection and subscription details are reset, so the next device starts
            // without the previous device's subscription.
            appClass.isTrialSelected = false;
            appClass.isSubscriptionReq = false;
            appClass.SubscriptionExpiryDate = string.Empty;
            dict = null;
            // Both the displayed info text and its backing buffer are cleared, so old messages
            // cannot be rebuilt from the buffer.
            ClearInfoWindowText();
            appClass.InfoWindowBuffer = string.Empty;
            // The list-based controls of the advanced layout (assigned/available lists,
            // add/reset/remove, and their labels) are hidden.
            lbxAssigned.Visibility = Visibility.Hidden;
            lbxAvailable.Visibility = Visibility.Hidden;
            btnAdd.Visibility = Visibility.Hidden;
            btnResetSelection.Visibility = Visibility.Hidden;
            btnRemove.Visibility = Visibility.Hidden;
            lblAvailSoftware.Visibility = Visibility.Hidden;
            lblLoadedSoftware.Visibility = Visibility.Hidden;
            // The advanced/basic toggle is re-enabled but hidden, so it is usable again as soon as
            // it is made visible.
            btnAdvancedBasic.IsEnabled = true;
            btnAdvancedBasic.Visibility = Visibility.Hidden;
            // The basic layout's application and version combo boxes and the firmware labels are
            // made visible again.
            lblSoftware.Visibility = Visibility.Visible;
            cbxApplications.Visibility = Visibility.Visible;
            lblSoftwareVersion.Visibility = Visibility.Visible;
            cbxVersion.Visibility = Visibility.Visible;
            lblFirmwareVersText.Visibility = Visibility.Visible;
            lblFirmwareVers.Visibility = Visibility.Visible;
            lblFirmwareText.Visibility = Visibility.Visible;
            lblFirmware.Visibility = Visibility.Visible;
            btnEna.Visibility = Visibility.Hidden;
            btnEEPROM.Visibility = Visibility.Hidden;
            // Clearing isAdvanced512Form keeps the flag in step with the advanced controls hidden
            // above. UpdateFormDeviceDisconnected reads this flag to decide whether to run the
            // advanced teardown.
            appClass.isAdvanced512Form = false;
            ReflashBtn.IsEnabled = false;
            // Every application collection held for the device is set to null: existing, current,
            // selected, added, deleted and pending deletion, along with manufacturer.
            appClass.apps512Existing = null;
            appClass.apps512 = null;
            appClass.apps = null;
            appClass.manufacturer = null;
            appClass.apps512ForDeletion = null;
            appClass.apps512Deleted = null;
            appClass.apps512Added = null;
            appClass.apps512Selected = null;
            // The per-connection status flags return to false, so a new connection must set each
            // one again.
            appClass.isTurkish = false;
            appClass.isDAVINAHostConfigureOK = false;
            appClass.isListDevicesOK = false;
            appClass.isRTCSet = false;
            appClass.isInactive = false;
            appClass.isDAST512 = false;
            appClass.isAutoUpdateTrial = false;
            tabTrialApplications.Visibility = Visibility.Hidden;            
            // Each of the five DTC slots gets the same treatment: erase and download are disabled
            // and the date, registration and VIN boxes are emptied.
            btnEraseDTCSlot1.IsEnabled = false;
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
            // The DTC and preferences tabs are hidden and the DTC information label is blanked,
            // leaving only the basic tabs.
            tabDTC.Visibility = Visibility.Hidden;
            tabPreferences.Visibility = Visibility.Hidden;
            lblDTCInformation.Content = string.Empty;
            appClass.isSendingFeedback = false;

        }

        /// <summary>
        /// Queues much the same reset as UpdateForm512DisconnectedBasic as separate
        /// Background-priority dispatcher operations, so a worker thread can request it without
        /// touching controls. Operations of equal priority run in the order they were queued, so
        /// the appClass fields change in step with the control updates. Background work waits
        /// behind input and rendering, so the method returns well before the reset is complete.
        /// This variant does not touch isSubscriptionReq, SubscriptionExpiryDate, the DTC slot
        /// controls, lblDTCInformation, or the DTC and preferences tabs.
        /// </summary>
        private void UpdateForm512DisconnectedBasicAltThread()
        {
            // The try only guards the BeginInvoke calls themselves. An exception thrown inside a
            // queued delegate is raised later on the dispatcher thread, not here.
            try
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { gridNewReleases.Children.Clear(); }), null);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { gridHome.Children.Clear(); }), null);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { expUpdates = null; }), null);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { expTrialApps = null; }), null);
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { expNewReleases = null; }), null);
            }
            catch (Exception m)
            {
                string mError = m.Message;
            }
            // appClass and dict are written through the dispatcher as well, so on the UI thread
            // these writes are ordered with the control changes queued around them.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isTrialSelected = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { dict = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { ClearInfoWindowText(); }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.InfoWindowBuffer = string.Empty; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lbxAssigned.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lbxAvailable.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { btnAdd.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { btnResetSelection.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { btnRemove.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblAvailSoftware.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblLoadedSoftware.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { btnAdvancedBasic.IsEnabled = true; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { btnAdvancedBasic.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblSoftware.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { cbxApplications.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblSoftwareVersion.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { cbxVersion.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblFirmwareVersText.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblFirmwareVers.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblFirmwareText.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { lblFirmware.Visibility = Visibility.Visible; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { btnEna.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { btnEEPROM.Visibility = Visibility.Hidden; }), null);
            // The advanced-form flag is cleared in the same queue as the hidden controls, so
            // UI-thread code sees the flag and the layout change together.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isAdvanced512Form = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { ReflashBtn.IsEnabled = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.apps512Existing = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.apps512 = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.apps = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.manufacturer = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.apps512ForDeletion = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.apps512Deleted = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.apps512Added = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.apps512Selected = null; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isDAVINAHostConfigureOK = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isListDevicesOK = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isRTCSet = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isInactive = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isDAST512 = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isAutoUpdateTrial = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { tabTrialApplications.Visibility = Visibility.Hidden; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isSendingFeedback = false; }), null);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new SendOrPostCallback(delegate { appClass.isTurkish = false; }), null);
        }

        /// <summary>
        /// Performs the full reset when the device goes away, on the UI thread. It covers
        /// everything the basic reset does. In addition it empties the trial applications grid,
        /// clears the error labels, the town and dealer lists and every registration text box,
        /// resets Version, and finally selects the Home tab.
        /// </summary>
        private void UpdateFormDeviceDisconnected()
        {
            // The trial grid is also cleared inside this try, so a failure while emptying any of
            // the three grids skips the remaining grid and expander steps but not the rest of the
            // reset.
            try
            {
                if (appClass.isTrialSelected)
                {
                    appClass.isTrialSelected = false;
                }
                appClass.isSubscriptionReq = false;
                appClass.SubscriptionExpiryDate = string.Empty;
                gridTrialApplications.Children.Clear();
                gridNewReleases.Children.Clear();
                gridHome.Children.Clear();
                expUpdates = null;
                expTrialApps = null;
                expNewReleases = null;
            }
            catch (Exception m)
            {
                string mError = m.Message;
            }
            // The trial and subscription fields are reset again outside the try, so they end up
            // cleared even when the grid clearing above threw first.
            appClass.isTrialSelected = false;
            appClass.isSubscriptionReq = false;
            appClass.SubscriptionExpiryDate = string.Empty;
            dict = null;
            ClearInfoWindowText();
            appClass.InfoWindowBuffer = string.Empty;
            // This block hides the same advanced list controls and shows the same basic software
            // and firmware controls as UpdateForm512DisconnectedBasic.
            lbxAssigned.Visibility = Visibility.Hidden;
            lbxAvailable.Visibility = Visibility.Hidden;
            btnAdd.Visibility = Visibility.Hidden;
            btnResetSelection.Visibility = Visibility.Hidden;
            btnRemove.Visibility = Visibility.Hidden;
            lblAvailSoftware.Visibility = Visibility.Hidden;
            lblLoadedSoftware.Visibility = Visibility.Hidden;
            btnAdvancedBasic.Visibility = Visibility.Hidden;
            btnAdvancedBasic.IsEnabled = true;
            lblSoftware.Visibility = Visibility.Visible;
            cbxApplications.Visibility = Visibility.Visible;
            lblSoftwareVersion.Visibility = Visibility.Visible;
            cbxVersion.Visibility = Visibility.Visible;
            lblFirmwareVersText.Visibility = Visibility.Visible;
            lblFirmwareVers.Visibility = Visibility.Visible;
            lblFirmwareText.Visibility = Visibility.Visible;
            lblFirmware.Visibility = Visibility.Visible;
            btnEna.Visibility = Visibility.Hidden;
            btnEEPROM.Visibility = Visibility.Hidden;
            tabTrialApplications.Visibility = Visibility.Hidden;
            // All registration input is wiped: error labels, town and dealer item lists, and every
            // address, contact and code text box. A later device session therefore starts with an
            // empty form.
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
            ReflashBtn.IsEnabled = false;
            // Version is set back to 0 along with the application lists and status flags below.
            appClass.Version = 0;
            appClass.apps512Existing = null;
            appClass.apps512 = null;
            appClass.apps = null;
            appClass.manufacturer = null;
            appClass.apps512ForDeletion = null;
            appClass.apps512Deleted = null;
            appClass.apps512Added = null;
            appClass.apps512Selected = null;
            appClass.isDAVINAHostConfigureOK = false;
            appClass.isListDevicesOK = false;
            appClass.isRTCSet = false;
            appClass.isInactive = false;
            appClass.isDAST512 = false;
            appClass.isAutoUpdateTrial = false;
            // Moves the selection off the trial tab when it is the current tab, because that tab
            // was hidden earlier in this method.
            if (tabTrialApplications.IsSelected)
            {
                tabHome.IsSelected = true;
            }
            appClass.isSendingFeedback = false;
            // isAdvanced512Form must be read before the next statement clears it. With the two
            // steps reversed, UpdateForm512DisconnectedAdvanced would never run, and the advanced
            // layout would stay in place after a disconnect.
            if (appClass.isAdvanced512Form)
            {
                UpdateForm512DisconnectedAdvanced();
            }
            appClass.isAdvanced512Form = false;
            appClass.isTurkish = false;
            // The five DTC slots are disabled and emptied here exactly as in the basic reset,
            // after the advanced teardown has had its turn.
            btnEraseDTCSlot1.IsEnabled = false;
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
            lblDTCInformation.Content = string.Empty;
            tabPreferences.Visibility = Visibility.Hidden;
            tabDTC.Visibility = Visibility.Hidden;
            // Home is selected unconditionally, so after a disconnect the window always shows the
            // Home tab, even when the conditional selection above did not apply.
            tabHome.IsSelected = true;
        }
        #endregion
    }
}
