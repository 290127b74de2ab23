/*
 * Keeps one shared progress window, created on demand. Instance builds it and registers it as a
 * child of the main window, and Window_Closed clears the field so the next access builds a new
 * window.
 */
using System.Windows;
using System.Windows.Controls;

using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Dialogs;

namespace Garvelix.UI.View.Dialogs
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : WindowPanes.ChildWindow
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }

        // Create a new instance of the window each show
        static ProgressDialog ms_Instance;
        public static ProgressDialog Instance
        {
            get
            {
                // Until the window closes, each access returns the same window without registering
                // it again.
                if (ms_Instance == null)
                {
                    ms_Instance = new ProgressDialog();
                    WindowPanes.MainWindow.Instance.AddChildWindow(ms_Instance);
                }
                return ms_Instance;
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            ms_Instance = null;
        }
    }
}
