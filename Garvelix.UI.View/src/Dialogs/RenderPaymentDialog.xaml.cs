/*
 * When the dialog is closing, passes the browser panel's NavigatedUrl and the current page HTML,
 * as a two-element string array, to that panel's NavigatedCommand if one is set. This handler
 * never cancels the close.
 */
using System.ComponentModel;
using System.Windows;

namespace Garvelix.UI.View.Dialogs
{
    public partial class RenderPaymentDialog : BaseDialog
    {
        public RenderPaymentDialog()
        {
            InitializeComponent();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var cmd = WebBrowserPanel.NavigatedCommand;
            var url = WebBrowserPanel.NavigatedUrl;
            var html = WebBrowserPanel.Browser.DocumentText;
            if (cmd != null)
                cmd.Execute(new string[] { url, html });
        }
    }
}
