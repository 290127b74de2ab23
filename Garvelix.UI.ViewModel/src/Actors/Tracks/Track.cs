/*
 * Base view model for a timeline track owned by an Actor. It holds notifying display state (label,
 * visibility, colour, height and behaviour flags), the track's blocks, and commands that reset the
 * track or fix its teleports through the services API. AllBlocks holds every block, and Blocks is
 * a filtered view of it that shows only non-null visible blocks. A listener on AllBlocks refreshes
 * that view whenever a block's IsVisible changes. The context menu is rebuilt on every read. API
 * calls are skipped while ApiManager is not initialised.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors.Tracks
{
    [System.Diagnostics.DebuggerDisplay("Label = {Label}, TypeID = {TypeID}, ID = {ID}")]
    public class Track : BaseActor, IDirectable
    {
        /// <summary>
        /// The base actor receives the track ID and an icon that TrackManager chooses from the
        /// track type.
        /// </summary>
        public Track(Actor owner, String trackID, TrackTypeID typeID, string groupLabel, bool isDurational, bool isReorderable, bool isOverlapping)
            : base(trackID, TrackManager.GetTrackIcon(typeID))
        {
            Owner = owner;
            m_ID = new NotifyMember<string>(this, "ID", trackID);
            TypeID = typeID;
            m_Label = new NotifyMember<string>(this, "Label", null);
            GroupLabel = groupLabel;
            m_IsVisible = new NotifyMember<bool>(this, "IsVisible", true);
            m_Colour = new NotifyMember<Colour>(this, "Colour", new Colour());
            m_IsDurational = new NotifyMember<bool>(this, "IsDurational", isDurational);
            m_IsReorderable = new NotifyMember<bool>(this, "IsReorderable", isReorderable);
            m_IsOverlapping = new NotifyMember<bool>(this, "IsOverlapping", isOverlapping);
            m_IsDefault = new NotifyMember<bool>(this, "IsDefault", true);
            m_IsArmed = new NotifyMember<bool>(this, "IsArmed", false);
            m_Height = new NotifyMember<double?>(this, "Height", null);

            // AllBlocks must exist before Blocks wraps it. The subscription below is what keeps
            // the filter current after a block's visibility changes.
            AllBlocks = new TrulyObservableCollection<Block>();
            Blocks = new FilteredObservableCollection<Block>(AllBlocks, Blocks_Filter);

            FixAllTeleportsCommand = new DelegateCommand(FixAllTeleports, () => CanFixAllTeleports);
            // Reset is enabled only while IsDefault is false. IsDefault starts true, so a new
            // track cannot be reset until something clears that flag.
            ResetCommand = new DelegateCommand(Reset, () => !IsDefault);

            this.AllBlocks.ItemPropertyChanged += new EventHandler<PropertyChangedEventArgs>(AllBlocks_ItemPropertyChanged);
        }

        public bool IsNull
        {
            get;
            set;
        }

        public Actor Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Uses the numeric value of the owner's actor type, so tracks group by owner type; a track
        /// with no owner gets 0.
        /// </summary>
        public int Order
        {
            get
            {
                if (Owner == null)
                {
                    return 0;
                }
                return (int)Owner.TypeID;
            }
        }

        /// <summary>
        /// When the owner is a CharacterItem, the timeline belongs to that item's own Owner;
        /// otherwise it belongs to Owner.
        /// </summary>
        public virtual Actor TimelineOwner
        {
            get
            {
                return Owner is CharacterItem ? ((CharacterItem)Owner).Owner : Owner;
            }
        }

        public TrackTypeID TypeID
        {
            get;
            private set;
        }

        public string GroupLabel
        {
            get;
            private set;
        }

        /// <summary>
        /// Character-action tracks prefix their label with the owners: an item "Arm" on actor
        /// "Hero" with label "Wave" gives "Hero: Arm: Wave". A plain owner gives "Hero: Wave".
        /// Other track types with an owner use only the owner's label and drop the track label.
        /// With no owner, the label is returned unchanged.
        /// </summary>
        public string FilterLabel
        {
            get
            {
                var label = Label;

                if (Owner != null)
                {
                    if (TypeID == TrackTypeID.CharacterAction)
                    {
                        var control = Owner as CharacterItem;
                        if (control != null)
                            label = String.Format("{0}: {1}: {2}", control.Owner.Label, control.Label, label);
                        else
                            label = String.Format("{0}: {1}", Owner.Label, label);
                    }
                    else
                    {
                        label = Owner.Label;
                    }
                }
                return label;
            }
        }

        private NotifyMember<double?> m_Height;
        public double? Height
        {
            get { return m_Height.Value; }
            set { m_Height.Value = value; }
        }

        private NotifyMember<bool> m_IsVisible;
        public bool IsVisible
        {
            get { return m_IsVisible.Value; }
            set { m_IsVisible.Value = value; }
        }

        private NotifyMember<Colour> m_Colour;
        public Colour Colour
        {
            get { return m_Colour.Value; }
            set { m_Colour.Value = value; }
        }

        private NotifyMember<bool> m_IsDurational;
        public bool IsDurational
        {
            get { return m_IsDurational.Value; }
            set { m_IsDurational.Value = value; }
        }

        private NotifyMember<bool> m_IsReorderable;
        public bool IsReorderable
        {
            get { return m_IsReorderable.Value; }
            set { m_IsReorderable.Value = value; }
        }

        private NotifyMember<bool> m_IsOverlapping;
        public bool IsOverlapping
        {
            get { return m_IsOverlapping.Value; }
            set { m_IsOverlapping.Value = value; }
        }

        private NotifyMember<bool> m_IsDefault;
        public bool IsDefault
        {
            get { return m_IsDefault.Value; }
            set { m_IsDefault.Value = value; }
        }

        private NotifyMember<bool> m_IsArmed;
        public bool IsArmed
        {
            get { return m_IsArmed.Value; }
            set { m_IsArmed.Value = value; }
        }

        /// <summary>
        /// True only for the Experssion and Accessory track types.
        /// </summary>
        public bool SupportsFixTeleports
        {
            get
            {
                switch (TypeID)
                {
                    case TrackTypeID.Experssion:
                    case TrackTypeID.Accessory:
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Builds a new list on each read. The fix-teleports entry and its separator appear only
        /// when the type supports them, and the reset entry is always last.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IMenuItem> ContextMenuCommands
        {
            get
            {
                var ret = new System.Collections.Generic.List<IMenuItem>();

                if (this.SupportsFixTeleports)
                {
                    ret.Add(new MenuItem()
                    {
                        Label = "[UITrackContextMenu]MENU_FIX_TELEPORTS",
                        NormalImage = "/Resources/Dialogs/Timeline/Repair.png",
                        Command = this.FixAllTeleportsCommand,
                        ImageHeight = 16.0,
                        ImageWidth = 16.0
                    });

                    ret.Add(new Separator());
                }

                ret.Add(new MenuItem()
                {
                    Label = "[UITrackContextMenu]MENU_RESET",
                    NormalImage = "/Resources/Dialogs/Timeline/Reset.Png",
                    Command = this.ResetCommand,
                    ImageHeight = 16.0,
                    ImageWidth = 16.0
                });

                return ret;
            }
        }
        

        public TrulyObservableCollection<Block> AllBlocks
        {
            get;
            private set;
        }

        public FilteredObservableCollection<Block> Blocks
        {
            get;
            private set;
        }

        private NotifyMember<string> m_ID;
        private NotifyMember<string> m_Label;

        private void Reset()
        {
            if (Services.Api.ApiManager.IsInitialised)
                Services.Api.ApiManager.ResetTrack(ID);
        }

        /// <summary>
        /// Checks only the filtered Blocks, so a fix available on a hidden block does not enable
        /// the command.
        /// </summary>
        public bool CanFixAllTeleports
        {
            get
            {
                return Blocks.Any(b => b.IsFixAvailable);
            }
        }

        public void FixAllTeleports()
        {
            if (Services.Api.ApiManager.IsInitialised)
            {
                Services.Api.ApiManager.FixTrackTeleports(ID);
            }
        }

        public ICommand FixAllTeleportsCommand
        {
            get;
            private set;
        }

        public ICommand ResetCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Base rule: only camera cuts are directable, and only on Camera tracks. Subclasses
        /// override this.
        /// </summary>
        public override bool IsDirectable(DirectedActorTypeID typeID)
        {
            switch (typeID)
            {
                case DirectedActorTypeID.CameraCuts:
                    return TypeID == TrackTypeID.Camera ? true : false;
            }
            return false;
        }

        public override string ToString()
        {
            return Label;
        }

        /// <summary>
        /// Only IsVisible changes re-run the filter; other block property changes leave the view as
        /// it is.
        /// </summary>
        private void AllBlocks_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                Blocks.Refresh();
            }
        }

        private bool Blocks_Filter(Block block)
        {
            if ((block != null) && block.IsVisible)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
