/*
 * Holds the title, text strings and commands for a confirmation dialog. When the base class asks
 * for a dialog, it passes this whole object to the view model's confirmation dialog factory.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Input;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
    [DebuggerDisplay("Title = {Title}, Message = {Message}")]
    public class ConfirmationDialogData : BaseDialogData
    {
        public String Title { get; set; }
        public IEnumerable<String> Text { get; set; }

        public IEnumerable<ICommand> Commands { get; set; }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateConfirmationDialog(this);
        }
    }
}
