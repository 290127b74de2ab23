/*
 * Runs the licence activation dialog as a page state machine. Commands move between the intro and
 * code pages, and the upgrade command takes a licence code from the clipboard. Activation runs on
 * a worker thread, which sends the code and the MAC address of one chosen adapter to the website
 * service. The result is passed back to the dialog dispatcher, applied through the API and mapped
 * to a success or failure page with an ErrorCode. While the dialog is visible on the code page, a
 * one-second timer keeps checking whether the clipboard holds a usable code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;
using System.Windows.Threading;
using System.Windows;

namespace Garvelix.UI.ViewModel.Dialogs
{
    public class LicenseActivationDialogData : BaseDialogData
    {
        #region Types

        /// <summary>
        /// IsSuccessPage and IsFailurePage group these values, so a new value also needs those
        /// switches and the names raised with Page updated.
        /// </summary>
        public enum Pages
        {
            Intro,
            Code,

            Activating,

            Success_Upgrade,
            Success_Sidegrade,

            Failure_NoConnection,
            Failure_InvalidKey,
            Failure_TooManyActivations,
            Failure_UnknownError
        }

        #endregion

        #region Construction

        public LicenseActivationDialogData()
        {
            m_Code = new NotifyMember<string>(this, () => Code, null);
            // Page is given no name of its own here. The listed names are the derived flags and
            // ErrorCode, so that a page change refreshes them together. ErrorCode is a plain
            // property, which is why HandleWebResult sets it before Page.
            m_Page = new NotifyMember<Pages>(this, (string)null, Pages.Intro,
                "IsIntroPage",
                "IsCodePage",
                "IsActivatingPage",
                "IsSuccessPage",
                "IsFailurePage",
                "IsSuccessUpgrade",
                "IsSuccessSidegrade",
                "IsFailureNoConnection",
                "IsFailureInvalidKey",
                "IsFailureTooManyActivations",
                "IsFailureUnknownError",
                "ErrorCode");

            // Every page change re-syncs the timer, so leaving the code page stops the clipboard
            // polling.
            this.m_Page.Changed += Page_Changed;

            GoToIntroCommand = new DelegateCommand(OnGoToIntro);
            GoToCodeCommand = new DelegateCommand(OnGoToCode);
            PurchaseCommand = new DelegateCommand(OnPurchase);
            // CanUpgrade reads the clipboard, so its answer can change without any property
            // changing. The timer raises CanExecuteChanged so that the command asks again.
            UpgradeCommand = new DelegateCommand(OnUpgrade, CanUpgrade);
            CloseCommand = new DelegateCommand(CloseDialog);

            // A new DispatcherTimer starts out stopped, and only SyncTimer starts or stops it.
            m_Timer = new DispatcherTimer();
            m_Timer.Interval = TimeSpan.FromSeconds(1);
            m_Timer.Tick += Timer_Tick;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns, as text, the MAC address of the first adapter left after unusable ones are
        /// dropped and the rest are sorted by gateway and then by status. It returns an empty
        /// string when no adapter is left. Every adapter is logged both before and after filtering.
        /// </summary>
        private string GetMacAddress()
        {
            List<NetworkInterface> adapters = new List<NetworkInterface>(NetworkInterface.GetAllNetworkInterfaces());
            ApiManager.Log("LicenceActivationDialog::GetMacAddress: {0} adapters", adapters.Count);
            ApiManager.Log("- Detected adapters:");
            LogAdapters(adapters);

            // Filtering comes before sorting so that index 0 is the best of the usable adapters.
            adapters.RemoveAll(FilterAdapters);
            adapters.Sort(CompareAdapters);

            ApiManager.Log("- Filtered and sorted adapters:");
            LogAdapters(adapters);

            // ElementAtOrDefault gives null on an empty list instead of throwing.
            NetworkInterface adapter = adapters.ElementAtOrDefault(0);
            if (adapter != null)
            {
                ApiManager.Log("- Selected " + adapter.GetPhysicalAddress());
                return adapter.GetPhysicalAddress().ToString();
            }
            else
            {
                ApiManager.Log("- No adapters to select");
                return string.Empty;
            }
        }

        private void LogAdapters(IEnumerable<NetworkInterface> adapters)
        {
            foreach (NetworkInterface adapter in adapters)
            {
                ApiManager.Log("-   Adapter:       {0}", adapter.Id);
                ApiManager.Log("-     Name:        {0}", adapter.Name);
                ApiManager.Log("-     Desc:        {0}", adapter.Description);
                ApiManager.Log("-     Type:        {0}", adapter.NetworkInterfaceType);
                ApiManager.Log("-     MAC:         {0}", adapter.GetPhysicalAddress());
                ApiManager.Log("-     Status:      {0}", adapter.OperationalStatus);
                foreach (System.Net.NetworkInformation.GatewayIPAddressInformation gateway in adapter.GetIPProperties().GatewayAddresses)
                {
                    ApiManager.Log("-     Gateway:     {0}", gateway.Address);
                }
                ApiManager.Log("-     DNS Enabled: {0}", adapter.GetIPProperties().IsDnsEnabled);
                ApiManager.Log("-     Dynamic DNS: {0}", adapter.GetIPProperties().IsDynamicDnsEnabled);
                ApiManager.Log("-     DNS Suffix:  {0}", adapter.GetIPProperties().DnsSuffix);
                foreach (System.Net.IPAddress dns in adapter.GetIPProperties().DnsAddresses)
                {
                    ApiManager.Log("-     DNS:         {0} - {1}", dns.AddressFamily, dns.ToString());
                }
            }
        }

        /// <summary>
        /// Returns true for adapters to discard: those with no MAC address, and those of the
        /// unknown, loopback and tunnel types.
        /// </summary>
        private bool FilterAdapters(NetworkInterface adapter)
        {
            if (string.IsNullOrWhiteSpace(adapter.GetPhysicalAddress().ToString()))
                return true;

            switch (adapter.NetworkInterfaceType)
            {
                case NetworkInterfaceType.Unknown:
                case NetworkInterfaceType.Loopback:
                case NetworkInterfaceType.Tunnel:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Having a gateway outranks operational status. An adapter that is down but has a gateway
        /// sorts ahead of one that is up without a gateway. List.Sort is not stable, so adapters
        /// that compare equal come out in no guaranteed order.
        /// </summary>
        private int CompareAdapters(NetworkInterface a1, NetworkInterface a2)
        {
            bool isUp1 = a1.OperationalStatus == OperationalStatus.Up;
            bool isUp2 = a2.OperationalStatus == OperationalStatus.Up;
            bool hasGateway1 = a1.GetIPProperties().GatewayAddresses.Count > 0;
            bool hasGateway2 = a2.GetIPProperties().GatewayAddresses.Count > 0;

            if (hasGateway1 != hasGateway2)
            {
                return hasGateway1 ? -1 : 1;
            }

            if (isUp1 != isUp2)
            {
                return isUp1 ? -1 : 1;
            }

            return 0;
        }

        /// <summary>
        /// Strips line breaks and spaces so that a code wrapped over several lines still decodes.
        /// The base64 must then decode to more than 58 bytes. For example, 80 characters decode to
        /// 60 bytes and pass, while 76 characters decode to 57 bytes and fail.
        /// </summary>
        private bool GetCodeFromClipboard(out string code, out byte[] data)
        {
            if (Clipboard.ContainsText(TextDataFormat.Text))
            {
                string cbData = Clipboard.GetText(TextDataFormat.Text);
                if (!string.IsNullOrWhiteSpace(cbData))
                {
                    cbData = cbData.Replace("\n", string.Empty);
                    cbData = cbData.Replace("\r", string.Empty);
                    cbData = cbData.Replace(" ", string.Empty);

                    // Invalid base64 throws and the exception is swallowed, and a result that is
                    // too short falls through. Both cases end with null outputs and false.
                    try
                    {
                        data = Convert.FromBase64String(cbData);
                        code = cbData;

                        if (data != null && data.Length > 58)
                        {
                            return true;
                        }
                    }
                    catch
                    {
                    }
                }
            }

            code = null;
            data = null;
            return false;
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateLicenseActivationDialog(this);
        }

        /// <summary>
        /// Every showing of the dialog starts again at the intro page.
        /// </summary>
        protected override void OnDialogShown()
        {
            base.OnDialogShown();
            Page = Pages.Intro;
        }

        /// <summary>
        /// Re-syncs the timer so that it stops once the dialog is no longer visible.
        /// </summary>
        protected override void OnDialogHidden()
        {
            base.OnDialogHidden();
            SyncTimer();
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();
            SyncTimer();
        }

        /// <summary>
        /// Keeps the timer running just while the dialog is visible on the code page. The IsEnabled
        /// checks let the method be called again and again without restarting or stopping the timer
        /// twice.
        /// </summary>
        private void SyncTimer()
        {
            bool shouldBeRunning = (IsDialogVisible && Page == Pages.Code);

            if (shouldBeRunning)
            {
                if (!m_Timer.IsEnabled)
                    m_Timer.Start();
            }
            else
            {
                if (m_Timer.IsEnabled)
                    m_Timer.Stop();
            }
        }

        #endregion

        #region Properties

        public string LicenceInfo
        {
            // HandleWebResult raises a change for this after an activation attempt, so the text is
            // read again.
            get { return GetVM().Licence.ToString(); }
        }

        public string Code
        {
            get { return m_Code.Value; }
            set { m_Code.Value = value; }
        }
        private NotifyMember<string> m_Code;

        public string ErrorCode
        {
            get;
            set;
        }

        public Pages Page
        {
            get { return m_Page.Value; }
            set { m_Page.Value = value; }
        }
        private NotifyMember<Pages> m_Page;

        public bool IsIntroPage { get { return Page == Pages.Intro; } }
        public bool IsCodePage { get { return Page == Pages.Code; } }
        public bool IsActivatingPage { get { return Page == Pages.Activating; } }

        public bool IsSuccessPage
        {
            get
            {
                switch (Page)
                {
                    case Pages.Success_Upgrade:
                    case Pages.Success_Sidegrade:
                        return true;
                }
                return false;
            }
        }

        public bool IsFailurePage
        {
            get
            {
                switch (Page)
                {
                    case Pages.Failure_NoConnection:
                    case Pages.Failure_InvalidKey:
                    case Pages.Failure_TooManyActivations:
                    case Pages.Failure_UnknownError:
                        return true;
                }
                return false;
            }
        }

        private void Page_Changed(object sender, ChangedEventArgs<Pages> e)
        {
            SyncTimer();
        }

        public bool IsSuccessUpgrade { get { return Page == Pages.Success_Upgrade; } }
        public bool IsSuccessSidegrade { get { return Page == Pages.Success_Sidegrade; } }
        public bool IsFailureNoConnection { get { return Page == Pages.Failure_NoConnection; } }
        public bool IsFailureInvalidKey { get { return Page == Pages.Failure_InvalidKey; } }
        public bool IsFailureTooManyActivations { get { return Page == Pages.Failure_TooManyActivations; } }
        public bool IsFailureUnknownError { get { return Page == Pages.Failure_UnknownError; } }

        public DelegateCommand GoToIntroCommand { get; private set; }
        public DelegateCommand GoToCodeCommand { get; private set; }
        public DelegateCommand PurchaseCommand { get; private set; }
        public DelegateCommand UpgradeCommand { get; private set; }
        public DelegateCommand CloseCommand { get; private set; }

        private void OnGoToIntro()
        {
            Page = Pages.Intro;
        }

        private void OnGoToCode()
        {
            Page = Pages.Code;
        }

        /// <summary>
        /// Opens one of two store pages, chosen by the view model's IsChinese flag.
        /// </summary>
        private void OnPurchase()
        {
            if (GarvelixViewModel.Instance.IsChinese)
            {
                System.Diagnostics.Process.Start("http://www.licence-store-cn.example/Licence");
            }
            else
            {
                System.Diagnostics.Process.Start("http://www.licence-store.example/Licence");
            }
        }

        /// <summary>
        /// Each time the command is queried, this stores the clipboard code in Code or clears it.
        /// So Code always holds what OnUpgrade will later send.
        /// </summary>
        private bool CanUpgrade()
        {
            string code;
            byte[] data;
            if (GetCodeFromClipboard(out code, out data))
            {
                Code = code;
                return true;
            }
            else
            {
                Code = null;
                return false;
            }
        }

        /// <summary>
        /// The request runs on a new thread so the dialog stays responsive on the activating page.
        /// That thread reads Code and works out the MAC address.
        /// </summary>
        private void OnUpgrade()
        {
            Page = Pages.Activating;
            System.Threading.Thread thread = new System.Threading.Thread(RequestActivation);
            thread.Start();
        }

        private void RequestActivation()
        {
            string licenceData = null;
            // Starts as -1 cast to the enum and stays so if the service call throws.
            // HandleWebResult then formats ErrorCode as W-1.
            Services.Website.ActivationRequestResult webResult = (Services.Website.ActivationRequestResult)(-1);

            try
            {
                webResult = Services.Website.ServiceManager.Service.RequestLicenceActivation(Code, GetMacAddress(), out licenceData);
                if (licenceData != null)
                    licenceData = licenceData.Replace("\r", "");
            }
            catch
            {
            }

            // The result is handed back to the dialog dispatcher because Page and the properties
            // bound to it have to change on the UI thread.
            GetVM().Dialogs.Dispatcher.BeginInvoke((Action)(() =>
                {
                    HandleWebResult(webResult, licenceData);
                }), null);
        }

        /// <summary>
        /// ErrorCode is first set to W followed by the web result number, so a web result of 3
        /// gives W3. It is replaced by E followed by the API result number when the website accepts
        /// the key but local activation is neither an upgrade nor a sidegrade.
        /// </summary>
        private void HandleWebResult(Services.Website.ActivationRequestResult result, string licenceData)
        {
            ErrorCode = string.Format("W{0}", (int)result);

            switch (result)
            {
                case Services.Website.ActivationRequestResult.Success:
                    LicenceActivationResult apiResult = ApiManager.ActivateLicence(licenceData);
                    switch (apiResult)
                    {
                        case LicenceActivationResult.Upgrade:
                            Page = Pages.Success_Upgrade;
                            break;
                        case LicenceActivationResult.Sidegrade:
                            Page = Pages.Success_Sidegrade;
                            break;
                        default:
                            ErrorCode = string.Format("E{0}", (int)apiResult);
                            Page = Pages.Failure_UnknownError;
                            break;
                    }
                    // Raised after every API activation attempt, whatever its outcome, so the
                    // displayed licence text is read again.
                    NotifyChanged(
                        () => LicenceInfo
                        );
                    break;
                case Services.Website.ActivationRequestResult.NetworkError:
                    Page = Pages.Failure_NoConnection;
                    break;
                case Services.Website.ActivationRequestResult.CantFindDetails:
                    Page = Pages.Failure_InvalidKey;
                    break;
                case Services.Website.ActivationRequestResult.TooManyActivation:
                    Page = Pages.Failure_TooManyActivations;
                    break;
                default:
                    Page = Pages.Failure_UnknownError;
                    break;
            }
        }

        #endregion

        #region Implementation
        
        private DispatcherTimer m_Timer;

        /// <summary>
        /// Each tick makes the upgrade command run CanUpgrade again, so a code copied to the
        /// clipboard while the code page is open is picked up.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            UpgradeCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
