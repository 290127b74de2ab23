/*
 * Builds the keyboard help dialog through the view model's dialog factory.
 */
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
    public class KeyboardHelpDialogData : BaseDialogData
    {
        protected override IDialog CreateDialog() => GetVM().Dialogs.CreateKeyboardHelpDialog(this);
    }
}
