/*
 * Dialog view model that edits one timeline block's start time and exposes the block's properties
 * and commands. StartTime is clamped to the transport's range and validated through
 * IDataErrorInfo. Validation snaps the time down to a 20 ms step and asks the block for a
 * corrected time. It then either reports that corrected time as an error or writes it to the
 * block. The block's own StartTime changes flow back into the dialog. The dialog closes when its
 * block is deleted or the UI mode leaves preparing and directing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.Props;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
    public class EditBlockDialogData : BaseDialogData, IDataErrorInfo
    {
        /// <summary>
        /// Reading this validates and also writes. For example, 1.234 s snaps to 1220 ms (1234
        /// minus 1234 % 20). If CheckSetTime returns 1220 ms, StartTime becomes 1.220 s and the
        /// block is updated. Otherwise the result is the localised error text followed by the
        /// corrected time as hh:mm:ss.ff. Any other column returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "StartTime")
                {
                    TimeSpan initialTime = TimeSpan.FromMilliseconds(StartTime.TotalMilliseconds - StartTime.TotalMilliseconds % 20);
                    TimeSpan correctTime = Block.CheckSetTime(initialTime);
                    
                    if (correctTime > initialTime || correctTime < initialTime)
                    {
                        return
                            Services.Api.ApiManager.Localise("UIEditBlockDialog", "TOOLTIP_ERROR") + " " +
                            correctTime.ToString("hh\\:mm\\:ss\\.ff");
                    }
                    else
                    {
                        // Writes back only when snapping actually moved the value, and it passes
                        // through the clamping setter.
                        if (initialTime > StartTime || initialTime < StartTime)
                            StartTime = initialTime;
                        
                        Block.StartTime = correctTime;
                    }
                }

                return null;
            }
        }

        public string Error { get; private set; }

        private ICommand _fixErrorCommand;

        public EditBlockDialogData(Block block) 
        {
            Block = block;

            // The initial value is taken from the block directly, so it does not pass through the
            // clamping setter.
            m_StartTime = new NotifyMember<TimeSpan>(this, "StartTime", Block.StartTime);

            // Keeps StartTime in sync when the block changes itself; the subscription is never
            // removed.
            Block.PropertyChanged += new PropertyChangedEventHandler(Block_PropertyChanged);
        }

        private void Block_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "StartTime")
                StartTime = Block.StartTime;
        }

        public Block Block
        {
            get; private set;
        }

        private NotifyMember<TimeSpan> m_StartTime;
        public TimeSpan StartTime
        {
            get { return m_StartTime.Value; }
            // Out-of-range values are replaced by the transport minimum or maximum before being
            // stored and notified.
            set 
            {
                if (value < MinimumTime)
                    value = MinimumTime;
                else if (value > MaximumTime)
                    value = MaximumTime;

                m_StartTime.Value = value;
            }
        }

        public IEnumerable<BaseProperty> Properties
        {
            get { return Block.Properties; }
        }

        public bool IsDurational
        {
            get { return Block.Owner.IsDurational; }
        }

        public bool SupportsFixTeleports
        {
            get
            {
                return Block.Owner.SupportsFixTeleports;
            }
        }

        public TimeSpan MinimumTime
        {
            get { return GetVM().Transport.MinTime; }
        }

        public TimeSpan MaximumTime
        {
            get { return GetVM().Transport.MaxTime; }
        }

        public ICommand DeleteCommand
        {
            get { return this.Block.DeleteCommand; }
        }

        public ICommand FixTeleportCommand
        {
            get { return this.Block.FixTeleportCommand; }
        }

        public ICommand FixAllTeleportsCommand
        {
            get { return this.Block.FixAllTeleportsCommand; }
        }

        public ICommand FixErrorCommand
        {
            // Created on first read and then reused.
            get { return _fixErrorCommand ?? (_fixErrorCommand = new DelegateCommand(FixError)); }
        }

        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
        {
            base.OnUIModeChanged(oldMode, newMode, mode);

            // The bitwise OR evaluates both flags; the dialog closes when the mode is neither
            // preparing nor directing.
            if (!(mode.IsPreparing | mode.IsDirecting))
                CloseDialog();
        }

        private void Tracks_BlockDeleted(object sender, EventArgs<Block> e)
        {
            if (e.Value == Block)
                CloseDialog();
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateEditBlockDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            // Attached when the dialog is created and detached when it closes. Removing a new
            // delegate instance works because delegates compare equal by target and method.
            GetVM().Tracks.BlockDeleted += new EventHandler<EventArgs<Block>>(Tracks_BlockDeleted);
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            GetVM().Tracks.BlockDeleted -= new EventHandler<EventArgs<Block>>(Tracks_BlockDeleted);
        }

        /// <summary>
        /// Replaces StartTime with the block's corrected time without the 20 ms snap; the setter
        /// still clamps it to the transport range.
        /// </summary>
        private void FixError()
        {
            StartTime = this.Block.CheckSetTime(StartTime);
        }
    }
}
