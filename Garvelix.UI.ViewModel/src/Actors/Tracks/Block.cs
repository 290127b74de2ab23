namespace Garvelix.UI.ViewModel.Actors.Tracks
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Input;
    using Garvelix.Services.Api;
    using Garvelix.UI.Library;
    using Garvelix.UI.Library.Commands;
    using Garvelix.UI.ViewModel.Media;
    using Garvelix.UI.ViewModel.NavBar;
    using Garvelix.UI.ViewModel.Props;

    /// <summary>
    /// A block on a track.
    /// </summary>
    [DebuggerDisplay("Label = {Label}, ID = {ID}")]
    public class Block : BaseNotify, IProperties
    {
        /// <summary>
        /// The block's ID.
        /// </summary>
        NotifyMember<string> m_ID;

        /// <summary>
        /// The block's type ID.
        /// </summary>
        NotifyMember<BlockTypeID> m_TypeID;

        /// <summary>
        /// The current label.
        /// </summary>
        NotifyMember<string> m_Label;

        /// <summary>
        /// A value indicating whether the block is visible.
        /// </summary>
        NotifyMember<bool> m_IsVisible;

        /// <summary>
        /// The block's colour.
        /// </summary>
        NotifyMember<Colour> m_Colour;

        /// <summary>
        /// The current start time.
        /// </summary>
        NotifyMember<TimeSpan> m_StartTime;

        /// <summary>
        /// The current desired start time.
        /// </summary>
        NotifyMember<TimeSpan> m_DesiredStartTime;

        /// <summary>
        /// The current best fit start time.
        /// </summary>
        NotifyMember<TimeSpan> m_BestFitStartTime;

        /// <summary>
        /// The current duration.
        /// </summary>
        NotifyMember<TimeSpan> m_Duration;

        /// <summary>
        /// The current desired duration.
        /// </summary>
        NotifyMember<TimeSpan> m_DesiredDuration;

        /// <summary>
        /// A value indicating whether the fix teleport command is available.
        /// </summary>
        NotifyMember<bool> m_IsFixAvailable;

        /// <summary>
        /// Initialises a new instance of the <see cref="Block"/> class.
        /// </summary>
        /// <param name="owner">The track that owns the block.</param>
        /// <param name="blockID">The block's ID.</param>
        public Block(Track owner, string blockID)
        {
            // Owner is assigned first and never changed, so CanDelete and FixAllTeleports can rely
            // on the same track for the block's whole life.
            this.Owner = owner;

            this.m_ID = new NotifyMember<string>(this, "ID", blockID, new string[0]);
            // The icon is looked up from the type ID, so a change of TypeID also raises a change
            // notice for Icon.
            this.m_TypeID = new NotifyMember<BlockTypeID>(this, "TypeID", default(BlockTypeID), new[] { "Icon" });
            this.m_Label = new NotifyMember<string>(this, "Label", null, new string[0]);
            this.m_IsVisible = new NotifyMember<bool>(this, "IsVisible", false, new string[0]);
            this.m_Colour = new NotifyMember<Colour>(this, "Colour", new Colour(), new string[0]);
            // StartTime and Duration both list EndTime as a dependent, because EndTime is computed
            // from them and has no backing member of its own.
            this.m_StartTime = new NotifyMember<TimeSpan>(this, "StartTime", TimeSpan.Zero, new[] { "EndTime" });
            this.m_DesiredStartTime = new NotifyMember<TimeSpan>(this, "DesiredStartTime", default(TimeSpan), new string[0]);
            this.m_BestFitStartTime = new NotifyMember<TimeSpan>(this, "BestFitStartTime", default(TimeSpan), new string[0]);
            this.m_Duration = new NotifyMember<TimeSpan>(this, "Duration", TimeSpan.Zero, new[] { "EndTime" });
            this.m_DesiredDuration = new NotifyMember<TimeSpan>(this, "DesiredDuration", default(TimeSpan), new string[0]);
            this.m_IsFixAvailable = new NotifyMember<bool>(this, "IsFixAvailable", false, new string[0]);

            this.AllProperties = new TrulyObservableCollection<BaseProperty>();
            // Properties is a filtered view over AllProperties. Items are always added to
            // AllProperties, and the filter decides which of them appear.
            this.Properties = new FilteredObservableCollection<BaseProperty>(this.AllProperties, this.Properties_Filter);

            this.ShowEditDialogCommand = new DelegateCommand(this.ShowEditDialog, () => this.CanShowEditDialog);
            this.DeleteCommand = new DelegateCommand(this.Delete, () => this.CanDelete);
            // Both teleport commands are gated by IsFixAvailable, so the one flag enables or
            // disables the single-block fix and the track-wide fix together.
            this.FixTeleportCommand = new DelegateCommand(this.FixTeleport, () => this.IsFixAvailable);
            this.FixAllTeleportsCommand = new DelegateCommand(this.FixAllTeleports, () => this.IsFixAvailable);

            this.AllProperties.ItemPropertyChanged += this.AllProperties_ItemPropertyChanged;
            this.m_DesiredStartTime.Changed += this.DesiredStartTime_Changed;
            this.m_StartTime.Changed += this.StartTime_Changed;
            // This handler is attached to the Colour instance made here. That works only because
            // the Colour setter copies Rgb into this instance and never replaces it.
            this.m_Colour.Value.Changed += this.Colour_Changed;
        }

        /// <summary>
        /// Gets the track that owns the block.
        /// </summary>
        public Track Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the block's ID.
        /// </summary>
        public string ID
        {
            get
            {
                return this.m_ID.Value;
            }

            set
            {
                this.m_ID.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the block's type ID.
        /// </summary>
        public BlockTypeID TypeID
        {
            get
            {
                return this.m_TypeID.Value;
            }

            set
            {
                this.m_TypeID.Value = value;
            }
        }

        /// <summary>
        /// Gets the block's icon.
        /// </summary>
        public string Icon
        {
            get
            {
                return TrackManager.GetBlockIcon(this.TypeID);
            }
        }

        /// <summary>
        /// Gets or sets the block's label.
        /// </summary>
        public string Label
        {
            get
            {
                return this.m_Label.Value;
            }

            set
            {
                this.m_Label.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the block is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this.m_IsVisible.Value;
            }

            set
            {
                this.m_IsVisible.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the block's color. Setting <c>null</c> resets the
        /// color value to zero.
        /// </summary>
        public Colour Colour
        {
            get
            {
                return this.m_Colour.Value;
            }

            set
            {
                if (value != null)
                {
                    // The incoming colour is copied by value and the stored instance is kept, so
                    // the Changed subscription made in the constructor stays attached.
                    this.m_Colour.Value.Rgb = value.Rgb;
                }
                else
                {
                    // A null colour is stored as Rgb 0 on the same instance and does not replace
                    // it.
                    this.m_Colour.Value.Rgb = 0;
                }
            }
        }

        /// <summary>
        /// Gets the minimum time.
        /// </summary>
        public TimeSpan MinimumTime
        {
            get
            {
                return GarvelixViewModel.Instance.Transport.MinTime;
            }
        }

        /// <summary>
        /// Gets the maximum time.
        /// </summary>
        public TimeSpan MaximumTime
        {
            get
            {
                return GarvelixViewModel.Instance.Transport.MaxTime;
            }
        }

        /// <summary>
        /// Gets or sets the block's world start time.
        /// </summary>
        public TimeSpan StartTime
        {
            get
            {
                return this.m_StartTime.Value;
            }

            set
            {
                // The time is clamped to the transport range before it is stored. For example,
                // with a range of 0 to 60 s, setting 75 s stores 60 s and setting a negative value
                // stores 0.
                if (value < this.MinimumTime)
                {
                    value = this.MinimumTime;
                }
                else if (value > this.MaximumTime)
                {
                    value = this.MaximumTime;
                }

                this.m_StartTime.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the block's desired start time.
        /// </summary>
        public TimeSpan DesiredStartTime
        {
            get
            {
                return this.m_DesiredStartTime.Value;
            }

            set
            {
                // The same clamp as StartTime, so a desired time can never fall outside the
                // transport range. The Changed handler therefore only ever sees in-range values.
                if (value < this.MinimumTime)
                {
                    value = this.MinimumTime;
                }
                else if (value > this.MaximumTime)
                {
                    value = this.MaximumTime;
                }

                this.m_DesiredStartTime.Value = value;
            }
        }

        /// <summary>
        /// Gets the block's best fit start time.
        /// </summary>
        public TimeSpan BestFitStartTime
        {
            get
            {
                return this.m_BestFitStartTime.Value;
            }
        }

        /// <summary>
        /// Gets the block's world end time.
        /// </summary>
        public TimeSpan EndTime
        {
            get
            {
                return this.StartTime + this.Duration;
            }
        }

        /// <summary>
        /// Gets or sets the block's duration.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                return this.m_Duration.Value;
            }

            set
            {
                this.m_Duration.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the block's desired duration.
        /// </summary>
        public TimeSpan DesiredDuration
        {
            get
            {
                return this.m_DesiredDuration.Value;
            }

            set
            {
                this.m_DesiredDuration.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the fix teleport command is available.
        /// </summary>
        public bool IsFixAvailable
        {
            get
            {
                return this.m_IsFixAvailable.Value;
            }

            set
            {
                this.m_IsFixAvailable.Value = value;
            }
        }

        /// <summary>
        /// Gets the block's <see cref="Sound"/>, or <c>null</c> if the block has not
        /// sound property.
        /// </summary>
        public Sound Sound
        {
            get
            {
                // This searches only the filtered Properties, so a sound property whose IsVisible
                // is false is not found and the getter returns null. The first visible sound
                // property found wins.
                foreach (var prop in this.Properties)
                {
                    if (prop.TypeID == PropertyTypeID.Sound)
                    {
                        // This cast relies on every property with TypeID Sound being a
                        // SoundProperty. Any other type would give null here and throw on the next
                        // line.
                        var soundProp = prop as SoundProperty;
                        return soundProp.Sound;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the context menu commands.
        /// </summary>
        public IEnumerable<IMenuItem> ContextMenuCommands
        {
            get
            {
                return new IMenuItem[]
                {
                    new MenuItem
                    {
                        Label = "[UIBlockContextMenu]MENU_EDIT",
                        Command = this.ShowEditDialogCommand,
                        NormalImage = "/Resources/Navbar/Edit/Edit.Png",
                        ImageHeight = 16,
                        ImageWidth = 16,
                    },
                    Separator.Instance,
                    new MenuItem
                    {
                        Label = "[UIBlockContextMenu]MENU_DELETE",
                        Command = this.DeleteCommand,
                        NormalImage = "/Resources/Navbar/Edit/Delete.Png",
                        ImageHeight = 16,
                        ImageWidth = 16,
                    },
                };
            }
        }

        /// <summary>
        /// Gets all the properties.
        /// </summary>
        public TrulyObservableCollection<BaseProperty> AllProperties
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public FilteredObservableCollection<BaseProperty> Properties
        {
            get;
            private set;
        }

        public bool CanShowEditDialog
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Shows the edit dialog for the block.
        /// </summary>
        public void ShowEditDialog()
        {
            if (ApiManager.IsInitialised)
            {
                ApiManager.EditActor(this.ID);
            }
        }

        /// <summary>
        /// Determines whether the block can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                var canDel = true;

                // A Camera block can be deleted only while its track holds more than one block,
                // so a track always keeps at least one camera block.
                if (this.TypeID == Garvelix.Services.Api.BlockTypeID.Camera)
                {
                    canDel = this.Owner.Blocks.Count() > 1;
                }

                return canDel;
            }
        }

        /// <summary>
        /// Deletes the block.
        /// </summary>
        public void Delete()
        {
            if (ApiManager.IsInitialised)
            {
                ApiManager.DeleteBlock(this.ID);
            }
        }

        /// <summary>
        /// Fixes teleport sequences.
        /// </summary>
        public void FixTeleport()
        {
            if (ApiManager.IsInitialised)
            {
                ApiManager.FixBlockTeleport(this.ID);
            }
        }

        /// <summary>
        /// Fixes teleport sequences across the track.
        /// </summary>
        public void FixAllTeleports()
        {
            // The track-wide fix goes through the owning track, and nothing happens if the block
            // has no owner.
            this.Owner?.FixAllTeleports();
        }

        /// <summary>
        /// Gets the show edit dialog command.
        /// </summary>
        public ICommand ShowEditDialogCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        public ICommand DeleteCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the fix teleport command.
        /// </summary>
        public ICommand FixTeleportCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the fix all teleports command.
        /// </summary>
        public ICommand FixAllTeleportsCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return this.Label;
        }

        /// <summary>
        /// Handles the ItemPropertyChanged event of the AllProperties control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void AllProperties_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Visibility decides whether a property passes the filter, so a change to it must
            // refresh the filtered view or the list goes stale.
            if (e.PropertyName == "IsVisible")
            {
                this.Properties.Refresh();
            }

            // Sound is computed from the properties and has no backing member, so a change to the
            // inner sound must be passed on by hand.
            if (e.PropertyName == "Sound")
            {
                this.NotifyChanged(() => this.Sound);
            }
        }

        /// <summary>
        /// Checks whether or a property is to be filtered from the properties.
        /// </summary>
        /// <param name="property">The property to check.</param>
        /// <returns>A value indicating whether the property is to be filtered (still visible) or hidden (removed).</returns>
        private bool Properties_Filter(BaseProperty property)
        {
            return property != null && property.IsVisible;
        }

        /// <summary>
        /// Handles the Changed event of the DesiredStartTime control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Garvelix.UI.Library.ChangedEventArgs&lt;TimeSpan&gt;"/> instance containing the event data.</param>
        private void DesiredStartTime_Changed(object sender, ChangedEventArgs<TimeSpan> e)
        {
            // Every change of desired time asks the API where the block would actually fit, and
            // stores that result as the best fit.
            this.m_BestFitStartTime.Value = this.CheckSetTime(e.Value);
        }

        /// <summary>
        /// Handles the Changed event of the StartTime control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Garvelix.UI.Library.ChangedEventArgs&lt;TimeSpan&gt;"/> instance containing the event data.</param>
        private void StartTime_Changed(object sender, ChangedEventArgs<TimeSpan> e)
        {
            // The API is not called while the change comes from an API handler, which stops a
            // change from the API being sent straight back to it. The best fit is still updated
            // either way.
            if (ApiManager.IsInitialised && !ApiManager.IsInHandler)
            {
                // The API takes whole milliseconds, and the cast drops any fraction. For example,
                // 1.2345 s is sent as 1234.
                ApiManager.SetBlockTime(this.ID, (int)this.StartTime.TotalMilliseconds);
            }

            this.m_BestFitStartTime.Value = e.Value;
        }

        /// <summary>
        /// Handles the Changed event of the Colour control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Colour_Changed(object sender, EventArgs e)
        {
            this.NotifyChanged(() => this.Colour);
        }

        /// <summary>
        /// Checks whether the given time can be set and returns the best fit
        /// time. If the time cannot be set due to overlapping blocks, then
        /// the return value gives the time of the first non-overlapping space
        /// of sufficient space for the block.
        /// </summary>
        /// <param name="time">The desired time.</param>
        /// <returns>The best fit time.</returns>
        public TimeSpan CheckSetTime(TimeSpan time)
        {
            // If the API is unavailable or a handler is running, no overlap check is made and the
            // requested time is returned unchanged.
            if (ApiManager.IsInitialised && !ApiManager.IsInHandler)
            {
                // The current best fit is passed as well as the new time, giving the API a
                // reference point for its search.
                var bestFit = ApiManager.CheckSetBlockTime(this.ID, (int)time.TotalMilliseconds, (int)this.BestFitStartTime.TotalMilliseconds);

                return TimeSpan.FromMilliseconds(bestFit);
            }

            return time;
        }
    }
}
