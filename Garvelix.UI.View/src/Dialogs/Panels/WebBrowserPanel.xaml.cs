/*
 * Hosts a WinForms browser control named Browser inside a WPF panel. Assigning SourceUrl navigates
 * it, sending PostData as the request body with a form-encoded content type header. When a load
 * finishes and the browser is idle, the URL and page HTML are stored and passed to
 * NavigatedCommand. New windows are cancelled; links targeting _blank are hooked so a click passes
 * absolute http or https addresses to Process.Start. The page's encryption level is mirrored into
 * the read-only IsSecurePage property.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Garvelix.UI.View.Controls;

namespace Garvelix.UI.View.Dialogs.Panels
{	
	public partial class WebBrowserPanel : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Sent as the body of the next SourceUrl navigation and read only when SourceUrl changes,
		/// so it must be set before SourceUrl.
		/// </summary>
		public static readonly DependencyProperty PostDataProperty = DependencyProperty.
			Register("PostData", typeof(byte[]), typeof(WebBrowserPanel), new PropertyMetadata(null)); 
        public static readonly DependencyProperty SourceUrlProperty = DependencyProperty.
			Register("SourceUrl", typeof(string), typeof(WebBrowserPanel), 
				new PropertyMetadata(null, SourceUrlProperty_Changed));
        public static readonly DependencyProperty NavigatedUrlProperty = DependencyProperty.
			Register("NavigatedUrl", typeof(string), typeof(WebBrowserPanel), new PropertyMetadata(null));
        public static readonly DependencyProperty NavigatedCommandProperty = DependencyProperty.
			Register("NavigatedCommand", typeof(ICommand), typeof(WebBrowserPanel), new PropertyMetadata());

        /// <summary>
        /// Only code holding this key can write IsSecurePage; Browser_EncryptionLevelChanged does
        /// so.
        /// </summary>
        public static readonly DependencyPropertyKey IsSecurePagePropertyKey = DependencyProperty.
			RegisterReadOnly("IsSecurePage", typeof(bool), typeof(WebBrowserPanel), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsSecurePageProperty = IsSecurePagePropertyKey.DependencyProperty;

		public WebBrowserPanel()
		{
			InitializeComponent();

			Browser.Navigated += Browser_Navigated;
			Browser.DocumentCompleted += Browser_DocumentCompleted;
			Browser.EncryptionLevelChanged += Browser_EncryptionLevelChanged;
			Browser.NewWindow += Browser_NewWindow;
		}

		public byte[] PostData
		{
			get { return (byte[])GetValue(PostDataProperty); }
			set { SetValue(PostDataProperty, value); }
		}

        public string SourceUrl
        {
            get { return (string)GetValue(SourceUrlProperty); }
            set { SetValue(SourceUrlProperty, value); }
        }

        public string NavigatedUrl
        {
            get { return (string)GetValue(NavigatedUrlProperty); }
            set { SetValue(NavigatedUrlProperty, value); }
        }

        public ICommand NavigatedCommand
        {
            get { return (ICommand)GetValue(NavigatedCommandProperty); }
            set { SetValue(NavigatedCommandProperty, value); }
        }

        public bool IsSecurePage
        {
            get { return (bool)GetValue(IsSecurePageProperty); }
            // Writes must go through IsSecurePagePropertyKey; this CLR setter always throws.
            set { throw new Exception("An attempt to modify Read-Only property"); }
        }

        static void SourceUrlProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
			WebBrowserPanel panel = (WebBrowserPanel)d;

			SWFWebBrowser browser = panel.Browser;
            // Browser is null until InitializeComponent has created it, and a SourceUrl change
            // before then navigates nowhere.
            if (browser != null)
            {
                string url = (string)e.NewValue;

				//  To get the html content of POSTed url. 
				byte[] postData = panel.PostData;
				string additionalHeaders = "Content-Type: application/x-www-form-urlencoded" + Environment.NewLine;

				// With null PostData the WinForms browser issues a plain GET; the header is passed
				// either way.
				browser.Navigate(url, null, postData, additionalHeaders);
            }
        }

        void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            SWFWebBrowser browser = sender as SWFWebBrowser;
            if (browser == null) { return; }

            ICommand cmd = NavigatedCommand;

            // Only a finished, idle browser reports, so loads still in progress do not run the
            // command; the array holds the URL at index 0 and the page HTML at index 1.
            if (cmd != null && browser.ReadyState == WebBrowserReadyState.Complete && !browser.IsBusy)
            {
                NavigatedUrl = e.Url.ToString();

                string[] eventParams = new string[2];
                eventParams[0] = NavigatedUrl;
                eventParams[1] = browser.DocumentText;

                cmd.Execute(eventParams);
            }
        }

		void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			SWFWebBrowser browser = sender as SWFWebBrowser;
			if (browser != null)
			{
                // Links are hooked again when each top document completes, because each load replaces
                // the old elements; frame completions are skipped.
                if (e.Url == browser.Url)
                {
                HtmlElementCollection links = browser.Document.Links;
	            foreach (HtmlElement link in links)
                {
                    // The comparison ignores case, so a target of "_BLANK" is hooked as well.
                    if (string.Compare(link.GetAttribute("target"), "_blank", true) == 0)
                    {
                        link.AttachEventHandler("onclick", new EventHandler(Link_Clicked));
                    }
                }
                }

				// Repeats the Navigated report so the command still runs when Navigated found the
				// browser busy; when both checks pass, one load runs the command twice.
				ICommand cmd = NavigatedCommand;

				if (cmd != null && browser.ReadyState == WebBrowserReadyState.Complete && !browser.IsBusy)
				{
					NavigatedUrl = e.Url.ToString();

					string[] eventParams = new string[2];
					eventParams[0] = NavigatedUrl;
					eventParams[1] = browser.DocumentText;

					cmd.Execute(eventParams);
				}
			}
		}
        
        void Browser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling blocks every separate browser window; _blank links are instead opened by
            // Link_Clicked.
            e.Cancel = true;
        }

        void Link_Clicked(object sender, EventArgs e)
        {
            // The onclick handler gets no element, so the clicked link is taken to be the
            // document's active element.
            HtmlElement element = Browser.Document.ActiveElement;

            if (element != null)
            {            
                string href = element.GetAttribute("href");
                Uri uri;
                // Only absolute http and https addresses are started; relative or other-scheme
                // links do nothing here.
                if (Uri.TryCreate(href, UriKind.Absolute, out uri) &&
                    (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    Process.Start(href);
                }
            }
        }

        void Browser_EncryptionLevelChanged(object sender, EventArgs e)
        {
            bool isSecurePage = false;

            // Levels not listed, such as Insecure, Mixed or Unknown, leave isSecurePage false.
            switch (Browser.EncryptionLevel)
            {
                //  if one of these, consider them secure
                case WebBrowserEncryptionLevel.Bit128:
                case WebBrowserEncryptionLevel.Bit40:
                case WebBrowserEncryptionLevel.Bit56:
                case WebBrowserEncryptionLevel.Fortezza:
                    isSecurePage = true;
                    break;

                default:
                    break;
            }

            SetValue(IsSecurePagePropertyKey, isSecurePage);
        }
        
        public class NavigatedArgs
		{
			public string Url;
			public string Html;
		}
	}
}
