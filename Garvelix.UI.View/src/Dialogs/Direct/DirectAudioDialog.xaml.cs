/*
 * Code-behind for the direct audio dialog. The constructor only loads the XAML, so everything else
 * comes from the markup and the base classes.
 */
using Garvelix.UI.ViewModel;
using Garvelix.UI.ViewModel.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Garvelix.UI.View.Dialogs.Direct
{
    /// <summary>
    /// The direct audio dialog
    /// </summary>
    public partial class DirectAudioDialog : BaseDirectDialog
    {
        public DirectAudioDialog()
        {
            InitializeComponent();
        }
    }
}
