#region Namespace Imports
/**********************************************************************************************************************/

// Framework
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

// Garvelix
using Garvelix.UI.Library;

/**********************************************************************************************************************/
#endregion

namespace Garvelix.UI.View.Dialogs.Direct
{
    #region Class: DirectCharacterEyesAndHeadDialog
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for DirectCharacterEyesAndHeadDialog.xaml
    /// </summary>
    public partial class DirectCharacterEyesAndHeadDialog : BaseDirectDialog
    {
        #region Methods

        /// <summary>
        /// The code-behind keeps no state and no handlers of its own; every control this dialog
        /// shows is declared in its paired XAML.
        /// </summary>
        public DirectCharacterEyesAndHeadDialog()
        {
            // InitializeComponent is generated from the XAML and has to run before any named
            // element is used, because it is the call that creates those elements and assigns
            // their fields.
            InitializeComponent();
        }

        #endregion
    }
    /**********************************************************************************************************************/
    #endregion
}
