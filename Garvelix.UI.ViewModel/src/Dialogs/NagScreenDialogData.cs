/*
 * Dialog data for the nag screen that hands each shown dialog a page number from a static counter
 * shared by all instances, cycling through 0, 1, 2, 3 and back to 0.
 */
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
    public class NagScreenDialogData : BaseDialogData
    {
        static int ms_PageID;

        #region Construction

        public NagScreenDialogData()
        {
        }

        #endregion

        #region Properties

        public int PageID { get; private set; }

        #endregion

        #region Protected IDialogData members

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateNagScreenDialog(this);
        }

        protected override void OnDialogShown()
        {
            // The page is taken before the base call, so anything the base call triggers already
            // sees it; the counter then advances, so successive shows get 0, 1, 2, 3, 0.
            PageID = ms_PageID;
            base.OnDialogShown();

            ms_PageID = (ms_PageID + 1) % 4;
        }

        protected override void OnDialogHidden()
        {
            base.OnDialogHidden();
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();
        }

        #endregion
    }
}
