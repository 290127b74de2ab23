/*
 * Backs a dialog for editing start and end times by passing every time property straight through
 * to the view model's Transport, so edits change Transport's values directly with no local copy.
 * While the dialog exists, handlers on Transport's StartTimeChanged and EndTimeChanged events
 * raise change notifications for StartTime and EndTime, so bound controls follow edits made
 * elsewhere. The handlers are attached in OnDialogCreated and removed in OnDialogClosed.
 */
using System;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
    public class EditStartEndTimeDialogData : BaseDialogData
    {
        public EditStartEndTimeDialogData()
        {
        }

        public TimeSpan StartTime
        {
            get { return GetVM().Transport.StartTime; }
            set { GetVM().Transport.StartTime = value; }
        }

        public TimeSpan EndTime
        {
            get { return GetVM().Transport.EndTime; }
            set { GetVM().Transport.EndTime = value; }
        }

        public TimeSpan MinimumTime
        {
            get { return GetVM().Transport.MinTime; }
        }

        public TimeSpan MaximumTime
        {
            get { return GetVM().Transport.MaxTime; }
        }

        private void Transport_StartTimeChanged(object sender, EventArgs e)
        {
            NotifyChanged("StartTime");
        }

        private void Transport_EndTimeChanged(object sender, EventArgs e)
        {
            NotifyChanged("EndTime");
        }

        protected override void OnUIModeChanged(Garvelix.UI.ViewModel.State.UIModes oldMode, Garvelix.UI.ViewModel.State.UIModes newMode, Garvelix.UI.ViewModel.State.UIMode mode)
        {
            base.OnUIModeChanged(oldMode, newMode, mode);
            // The dialog closes when the new mode is neither preparing nor directing; a mode that
            // is either one keeps it open.
            if (!mode.IsPreparing && !mode.IsDirecting)
                CloseDialog();
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateEditStartEndTimeDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();
            GetVM().Transport.StartTimeChanged += Transport_StartTimeChanged;
            GetVM().Transport.EndTimeChanged += Transport_EndTimeChanged;
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();
            // Removing the handlers here stops Transport from holding this object and calling into
            // it after the dialog has closed.
            GetVM().Transport.StartTimeChanged -= Transport_StartTimeChanged;
            GetVM().Transport.EndTimeChanged -= Transport_EndTimeChanged;
        }
    }
}
