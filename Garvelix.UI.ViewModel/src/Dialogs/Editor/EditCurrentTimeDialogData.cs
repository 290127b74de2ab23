/*
 * Dialog data that exposes the transport's current time for editing, together with minimum and
 * maximum bounds read straight from the transport. Nothing is stored here: setting CurrentTime
 * writes through to the transport. While the dialog exists, a CurrentTimeChanged handler re-raises
 * the CurrentTime notification so the dialog follows changes made elsewhere. The handler is
 * attached in OnDialogCreated and detached in OnDialogClosed.
 */
using System;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
    public class EditCurrentTimeDialogData : BaseDialogData
    {
        public TimeSpan CurrentTime
        {
            get
            {
                return GetVM().Transport.CurrentTime;
            }
            set
            {
                GetVM().Transport.CurrentTime = value;
            }
        }


        public TimeSpan MinimumTime
        {
            get
            {
                return GetVM().Transport.MinTime;
            }
        }


        public TimeSpan MaximumTime
        {
            get
            {
                return GetVM().Transport.MaxTime;
            }
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateEditCurrentTimeDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            GetVM().Transport.CurrentTimeChanged += Transport_CurrentTimeChanged;
        }


        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
        {
            base.OnUIModeChanged(oldMode, newMode, mode);

            // The dialog closes itself as soon as the new mode is neither preparing nor directing.
            if (!mode.IsPreparing && !mode.IsDirecting)
            {
                CloseDialog();
            }
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            GetVM().Transport.CurrentTimeChanged -= Transport_CurrentTimeChanged;
        }

        private void Transport_CurrentTimeChanged(object sender, EventArgs e)
        {
            // Because the getter reads the transport, raising the notification is enough for the
            // dialog to show the new value.
            NotifyChanged("CurrentTime");
        }
    }
}
