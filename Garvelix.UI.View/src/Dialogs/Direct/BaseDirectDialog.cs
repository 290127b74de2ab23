/*
 * Gives the direct dialogs a shared base class. Its close-button override only forwards to
 * BaseDialog, so dialogs derived from it get BaseDialog's HideOnClose handling unchanged.
 */
using Garvelix.UI.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Garvelix.UI.View.Dialogs.Direct
{
    public class BaseDirectDialog : BaseDialog
    {
        /// <summary>
        /// BaseDirectDialog() constructor
        /// </summary>
        public BaseDirectDialog()
        {
        }

        /// <summary>
        /// OnCloseButtonClick() override
        /// </summary>
        protected override void OnCloseButtonClick(CancelEventArgs e)
        {
            base.OnCloseButtonClick(e);
        }
    }
}
