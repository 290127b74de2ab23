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
    #region Class: DirectCharacterMovementDialog
    /**********************************************************************************************************************/
    /// <summary>
    /// Interaction logic for DirectCharacterMovementDialog.xaml
    /// </summary>
    public partial class DirectCharacterMovementDialog : BaseDirectDialog
    {
        #region Methods

        /// <summary>
        /// Builds the dialog from its paired XAML only; the code-behind adds no fields, handlers or
        /// setup beyond what the base dialog type already provides.
        /// </summary>
        public DirectCharacterMovementDialog()
        {
            // Must stay the first call here: the generated InitializeComponent creates the
            // controls, so any code reading named elements has to come after it.
            InitializeComponent();
        }

        #endregion
    }
    /**********************************************************************************************************************/
    #endregion
}
