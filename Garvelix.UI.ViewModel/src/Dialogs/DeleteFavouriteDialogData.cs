/*
 * Confirmation dialog state for removing one favourite. The bound Favourite decides whether Delete
 * is enabled, Delete asks ApiManager to remove it by type ID and ID, and both Delete and Cancel
 * close the dialog.
 */
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Dialogs
{
    [DebuggerDisplay("Favourite = {Favourite}")]
    public class DeleteFavouriteDialogData : BaseDialogData
    {
        private readonly NotifyMember<Favourite> m_Favourite;

        public DeleteFavouriteDialogData()
        {
            m_Favourite = new NotifyMember<Favourite>(this, "Favourite");

            // CanDelete is passed as a predicate, so enabling is decided from whatever Favourite
            // holds when the command is queried.
            DeleteCommand = new DelegateCommand(Delete, () => CanDelete);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public Favourite Favourite
        {
            get { return m_Favourite.Value; }
            set { m_Favourite.Value = value; }
        }

        public ICommand DeleteCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        private bool CanDelete
        {
            get
            {
                var favourite = Favourite;
                if (favourite != null &&
                    favourite.IsEditable == true)
                {
                    return true;
                }

                return false;
            }
        }

        private void Delete()
        {
            var favourite = Favourite;
            // The CanDelete test is repeated here, so a null or non-editable favourite is never
            // sent for deletion even if the command runs while disabled.
            if (favourite != null &&
                favourite.IsEditable == true)
            {
                ApiManager.DeleteFavourite(favourite.TypeID, favourite.ID);
            }

            // The dialog closes whether or not a delete was requested.
            CloseDialog();
        }

        private void Cancel()
        {
            CloseDialog();
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateDeleteFavouriteDialog(this);
        }
    }
}
