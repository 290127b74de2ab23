/*
 * Code-behind for the direct character actions dialog. It adds nothing beyond loading its markup,
 * so close handling, shown and hidden events, and pinning come from BaseDirectDialog and the
 * classes beneath it.
 */
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.View.WindowPanes;
using Garvelix.UI.ViewModel;
using Garvelix.UI.ViewModel.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Garvelix.UI.View.Dialogs.Direct
{
    /// <summary>
    /// The direct character actions dialog
    /// </summary>
    public partial class DirectCharacterActionsDialog : BaseDirectDialog
    {
        /// <summary>
        /// DirectCharacterActionsDialog() constructor
        /// </summary>
        public DirectCharacterActionsDialog()
        {
            InitializeComponent();
        }
    }
}
