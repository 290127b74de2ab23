/*
 * Keeps a character actor's eye, head, dialogue, talking, initial mood and state, locomotion and
 * animation values in NotifyMember wrappers, and forwards changes to ApiManager while
 * ApiManager.IsSafeToRespond is true. The constructor creates each wrapper and subscribes a
 * handler to its Changed event. A property set then flows from setter to wrapper to handler to an
 * ApiManager call keyed by the actor ID. Animation lookups go through Style, which is found in the
 * global database by ItemID on each read. Attachments feed a filtered view of animatable items and
 * a composite list that puts the character first. The directed attachment falls back to the
 * character when its item leaves the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Math;
using Garvelix.UI.ViewModel;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;
using Garvelix.Services.Api;


namespace Garvelix.UI.ViewModel.Actors
{
    public class Character : PhysicalActor
    {
        /// <summary>
        /// Each NotifyMember is built before its Changed handler is attached. Attachments must
        /// exist before the filtered and composite collections wrap it.
        /// </summary>
        public Character(string actorID, ActorTypeID typeID, int itemID, string icon)
            : base(actorID, typeID, itemID, icon)
        {
            m_EyePosition = new NotifyMember<Vector2>(this, "EyePosition");
            m_EyeSize = new NotifyMember<double>(this, "EyeSize");
            m_EyePosition.Changed += new EventHandler<ChangedEventArgs<Vector2>>(EyePosition_Changed);
            m_EyeSize.Changed += new EventHandler<ChangedEventArgs<double>>(EyeSize_Changed);

            m_HeadPosition = new NotifyMember<Vector2>(this, "HeadPosition");
            m_HeadSpeed = new NotifyMember<double>(this, "HeadSpeed");
            m_IsHeadLocked = new NotifyMember<bool>(this, "IsHeadLocked");
            m_HeadPosition.Changed += new EventHandler<ChangedEventArgs<Vector2>>(HeadPosition_Changed);
            m_HeadSpeed.Changed += new EventHandler<ChangedEventArgs<double>>(HeadSpeed_Changed);
            m_IsHeadLocked.Changed += new EventHandler<ChangedEventArgs<bool>>(HeadIsLocked_Changed);

            // The dialogue track starts as SoundTrack.NullSoundTrack rather than null, the same
            // object the setter substitutes for null.
            m_DialogueTrack = new NotifyMember<SoundTrack>(this, "DialogueTrack", SoundTrack.NullSoundTrack);
            m_IsTalking = new NotifyMember<bool>(this, "IsTalking");
            m_InitialTalking = new NotifyMember<bool>(this, "InitialTalking");
            m_DialogueTrack.Changed += new EventHandler<ChangedEventArgs<SoundTrack>>(DialogueTrack_Changed);
            m_IsTalking.Changed += new EventHandler<ChangedEventArgs<bool>>(IsTalking_Changed);
            m_InitialTalking.Changed += new EventHandler<ChangedEventArgs<bool>>(InitialTalking_Changed);
            
            m_InitialMood = new NotifyMember<AnimationMood>(this, "InitialMood");
            m_InitialState = new NotifyMember<AnimationState>(this, "InitialState");
            m_CurrentAnimationDetail = new NotifyMember<AnimationItemDetail>(this, "CurrentAnimationDetail");
            Actions = new ObservableCollection<string>();

            m_InitialMood.Changed += new EventHandler<ChangedEventArgs<AnimationMood>>(InitialMood_Changed);
            m_InitialState.Changed += new EventHandler<ChangedEventArgs<AnimationState>>(InitialState_Changed);
            m_CurrentAnimationDetail.Changed += new EventHandler<ChangedEventArgs<AnimationItemDetail>>(CurrentAnimationDetail_Changed);

            m_LocomotionMode = new NotifyMember<LocomotionMode>(this, "LocomotionMode");
            m_IsOnTheSpot = new NotifyMember<bool>(this, "IsOnTheSpot");
            m_LocomotionMode.Changed += new EventHandler<ChangedEventArgs<LocomotionMode>>(LocomotionMode_Changed);
            m_IsOnTheSpot.Changed += new EventHandler<ChangedEventArgs<bool>>(IsOnTheSpot_Changed);

            Attachments = new ObservableCollection<CharacterItem>();
            // AnimatableAttachments views Attachments through AnimatableAttachments_Filter.
            // AnimatableComponents places the character ahead of those items. For example, with
            // attachment A (animatable) and B (not), the components are this and A.
            AnimatableAttachments = new FilteredObservableCollection<CharacterItem>(Attachments, AnimatableAttachments_Filter);
            AnimatableComponents = new CompositeObservableCollection<IDirectable>(new IDirectable[] { this }, AnimatableAttachments);

            m_DirectedAttachment = new NotifyMember<IDirectable>(this, "DirectedAttachment");
            // This is subscribed after m_DirectedAttachment is created because the handler reads
            // and writes DirectedAttachment.
            Attachments.CollectionChanged += new NotifyCollectionChangedEventHandler(Attachments_CollectionChanged);
            m_DirectedAttachment.Changed += new EventHandler<ChangedEventArgs<IDirectable>>(DirectedAttachment_Changed);

            // ReleaseHeadCommand can run only while the head is locked. HeadIsLocked_Changed
            // raises CanExecuteChanged so bound controls re-query this.
            ReleaseHeadCommand = new DelegateCommand(() => { IsHeadLocked = false; }, () => { return IsHeadLocked; });
            // Talk and Shush set IsTalking, and the Initial pair set InitialTalking. Each set
            // reaches the API through the matching Changed handler.
            TalkCommand = new DelegateCommand(() => { IsTalking = true; });
            ShushCommand = new DelegateCommand(() => { IsTalking = false; });
            InitialTalkCommand = new DelegateCommand(() => { InitialTalking = true; });
            InitialShushCommand = new DelegateCommand(() => { InitialTalking = false; });
        }



        #region Style
        /// <summary>
        /// The database is searched on every read by matching style ID to ItemID. The result is
        /// null when no style matches, and the animation collection properties below pass that null
        /// through.
        /// </summary>
        public CharacterStyle Style
        {
            get { return GarvelixViewModel.Instance.Database.CharacterStyles.FirstOrDefault(s => s.ID == ItemID); }
        }
        #endregion


        #region EyePosition
        private readonly NotifyMember<Vector2> m_EyePosition;

        public Vector2 EyePosition
        {
            get { return m_EyePosition.Value; }
            set { m_EyePosition.Value = value; }
        }


        /// <summary>
        /// Both components are cast to float before sending. While IsSafeToRespond is false, the
        /// new value is only stored in the member and no call is made.
        /// </summary>
        private void EyePosition_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterEyePosition(ID, (float)EyePosition.X, (float)EyePosition.Y);
            }
        }
        #endregion


        #region EyeSize
        private readonly NotifyMember<double> m_EyeSize;

        public double EyeSize
        {
            get { return m_EyeSize.Value; }
            set { m_EyeSize.Value = value; }
        }


        /// <summary>
        /// The double is narrowed to float for the API, like every numeric value this class sends.
        /// </summary>
        private void EyeSize_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterEyeSize(ID, (float)EyeSize);
            }
        }
        #endregion


        #region HeadPosition
        private readonly NotifyMember<Vector2> m_HeadPosition;

        public Vector2 HeadPosition
        {
            get { return m_HeadPosition.Value; }
            set { m_HeadPosition.Value = value; }
        }


        private void HeadPosition_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                // This follows the same guarded pattern as the eye position, sending X and Y as
                // floats for this actor's ID.
                ApiManager.SetCharacterHeadPosition(ID, (float)HeadPosition.X, (float)HeadPosition.Y);
            }
        }
        #endregion


        #region HeadSpeed
        private readonly NotifyMember<double> m_HeadSpeed;

        public double HeadSpeed
        {
            get { return m_HeadSpeed.Value; }
            set { m_HeadSpeed.Value = value; }
        }


        private void HeadSpeed_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterHeadSpeed(ID, (float)HeadSpeed);
            }
        }
        #endregion


        #region IsHeadLocked
        private readonly NotifyMember<bool> m_IsHeadLocked;

        public bool IsHeadLocked
        {
            get { return m_IsHeadLocked.Value; }
            set { m_IsHeadLocked.Value = value; }
        }


        /// <summary>
        /// Only unlocking is sent: a false value calls ReleaseCharacterHeadPosition, and setting
        /// true makes no API call here. The command refresh runs whether or not the API was called.
        /// </summary>
        private void HeadIsLocked_Changed(object sender, EventArgs e)
        {
            if (!m_IsHeadLocked.Value && ApiManager.IsSafeToRespond)
            {
                ApiManager.ReleaseCharacterHeadPosition(ID);
            }
            ReleaseHeadCommand.RaiseCanExecuteChanged();
        }
        #endregion


        #region DialogueTrack
        private readonly NotifyMember<SoundTrack> m_DialogueTrack;

        public SoundTrack DialogueTrack
        {
            get { return m_DialogueTrack.Value; }
            // Null is replaced with SoundTrack.NullSoundTrack, so after any set the getter returns
            // a track object.
            set { m_DialogueTrack.Value = value == null ? SoundTrack.NullSoundTrack : value; }
        }

        private void DialogueTrack_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                // The track's ID is sent, not the track object.
                ApiManager.SetCharacterDialogueTrack(ID, DialogueTrack != null ? DialogueTrack.ID : null);
            }
        }
        #endregion


        #region IsTalking
        private readonly NotifyMember<bool> m_IsTalking;

        public bool IsTalking
        {
            get { return m_IsTalking.Value; }
            set { m_IsTalking.Value = value; }
        }

        private void IsTalking_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterIsTalking(ID, IsTalking);
            }
        }
        #endregion


        #region InitialTalking
        private readonly NotifyMember<bool> m_InitialTalking;

        public bool InitialTalking
        {
            get { return m_InitialTalking.Value; }
            set { m_InitialTalking.Value = value; }
        }

        private void InitialTalking_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterInitialTalking(ID, InitialTalking);
            }
        }
        #endregion


        #region CurrentAnimationDetail
        private readonly NotifyMember<AnimationItemDetail> m_CurrentAnimationDetail;

        /// <summary>
        /// The event is initialised with an empty delegate so it can be raised without a null
        /// check.
        /// </summary>
        public event EventHandler CurrentAnimationChanged = delegate { };

        public AnimationItemDetail CurrentAnimationDetail
        {
            get { return m_CurrentAnimationDetail.Value; }
            set
            {
                m_CurrentAnimationDetail.Value = value;
            }
        }

        /// <summary>
        /// The member's change is relayed as CurrentAnimationChanged with the character as sender.
        /// </summary>
        private void CurrentAnimationDetail_Changed(object sender, EventArgs e)
        {
            CurrentAnimationChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The detail's AnimationID is matched against the style's AnimationItems. The result is
        /// null when there is no current detail or no item has that ID.
        /// </summary>
        public AnimationItem GetCurrentAnimationItem()
        {
            AnimationItemDetail detail = CurrentAnimationDetail;
            return detail == null ? null : AnimationItems.FirstOrDefault(i => i.ID == detail.AnimationID);
        }

        /// <summary>
        /// This chains through GetCurrentAnimationItem, then matches the item's CategoryID in
        /// AnimationCategories. A miss at either step gives null.
        /// </summary>
        public AnimationCategory GetCurrentAnimationCategory()
        {
            AnimationItem anim = GetCurrentAnimationItem();
            return anim == null ? null : AnimationCategories.FirstOrDefault(c => c.ID == anim.CategoryID);
        }

        /// <summary>
        /// StateID is matched directly against AnimationStates, without going through the item
        /// lookup.
        /// </summary>
        public AnimationState GetCurrentAnimationState()
        {
            AnimationItemDetail detail = CurrentAnimationDetail;
            return detail == null ? null : AnimationStates.FirstOrDefault(s => s.ID == detail.StateID);
        }


        public ObservableCollection<AnimationState> AnimationStates
        {
            get
            {
                // Style is read once into a local, so each access does a single database search.
                var style = Style;
                return style == null ? null : style.AnimationStates;
            }
        }



        public ObservableCollection<AnimationMood> AnimationMoods
        {
            get
            {
                var style = Style;
                return style == null ? null : style.AnimationMoods;
            }
        }

        public ObservableCollection<AnimationCategory> AnimationCategories
        {
            get
            {
                var style = Style;
                return style == null ? null : style.AnimationCategories;
            }
        }

        public ObservableCollection<AnimationItem> AnimationItems
        {
            get
            {
                var style = Style;
                return style == null ? null : style.AnimationItems;
            }
        }

        public IEnumerable<AnimationItemDetail> AnimationDetails
        {
            get
            {
                var style = Style;
                return style == null ? null : style.AnimationDetails;
            }
        }
        #endregion


        private readonly NotifyMember<AnimationMood> m_InitialMood;
        public AnimationMood InitialMood
        {
            get { return m_InitialMood.Value; }
            set { m_InitialMood.Value = value; }
        }


        /// <summary>
        /// The mood's ID is sent rather than the mood object.
        /// </summary>
        private void InitialMood_Changed(object sender, ChangedEventArgs<AnimationMood> e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterInitialMood(ID, InitialMood.ID);
            }
        }


        private readonly NotifyMember<AnimationState> m_InitialState;
        public AnimationState InitialState
        {
            get { return m_InitialState.Value; }
            set { m_InitialState.Value = value; }
        }


        /// <summary>
        /// The state's ID is sent, in the same way as the initial mood.
        /// </summary>
        private void InitialState_Changed(object sender, ChangedEventArgs<AnimationState> e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterInitialState(ID, InitialState.ID);
            }
        }


        public ObservableCollection<string> Actions { get; private set; }




        #region LocomotionMode
        private readonly NotifyMember<LocomotionMode> m_LocomotionMode;

        public LocomotionMode LocomotionMode
        {
            get { return m_LocomotionMode.Value; }
            set { m_LocomotionMode.Value = value; }
        }

        /// <summary>
        /// Both locomotion handlers send the mode and IsOnTheSpot together. Changing either one
        /// also resends the current value of the other.
        /// </summary>
        private void LocomotionMode_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterLocomotionMode(ID, LocomotionMode, IsOnTheSpot);
            }
        }
        #endregion


        #region IsOnTheSpot

        private readonly NotifyMember<bool> m_IsOnTheSpot;

        public bool IsOnTheSpot
        {
            get { return m_IsOnTheSpot.Value; }
            set { m_IsOnTheSpot.Value = value; }
        }

        /// <summary>
        /// This shares one API call with LocomotionMode_Changed, so the pair always arrives
        /// together.
        /// </summary>
        private void IsOnTheSpot_Changed(object sender, EventArgs e)
        {
            if (ApiManager.IsSafeToRespond)
            {
                ApiManager.SetCharacterLocomotionMode(ID, LocomotionMode, IsOnTheSpot);
            }
        }
        #endregion


        #region Attachments
        public ObservableCollection<CharacterItem> Attachments { get; private set; }

        public FilteredObservableCollection<CharacterItem> AnimatableAttachments { get; private set; }

        public CompositeObservableCollection<IDirectable> AnimatableComponents { get; private set; }
        
        /// <summary>
        /// Every attachment's Tracks are flattened into one lazy sequence, which reflects
        /// Attachments at the time it is enumerated.
        /// </summary>
        public IEnumerable<Track> AttachmentTracks
        {
            get { return Attachments.SelectMany(x => x.Tracks); }
        }
        #endregion


        #region DirectedAttachment
        private readonly NotifyMember<IDirectable> m_DirectedAttachment;

        public event EventHandler DirectedAttachmentChanged = delegate { };

        public IDirectable DirectedAttachment
        {
            get { return m_DirectedAttachment.Value; }
            set { m_DirectedAttachment.Value = value; }
        }

        /// <summary>
        /// This runs on every change to Attachments. If the directed item is a CharacterItem no
        /// longer in the list, it is cleared. A null value then falls back to the character itself,
        /// and the track view model is told. For example, if A is directed and A is removed, the
        /// value goes to null, then to this. If the directed item is still in the list, the value
        /// is kept and tracks are not notified.
        /// </summary>
        private void Attachments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CharacterItem item = DirectedAttachment as CharacterItem;
            if (item != null && !Attachments.Contains(item))
            {
                DirectedAttachment = null;
            }

            if(DirectedAttachment == null)
            {
                DirectedAttachment = this;
                GarvelixViewModel.Instance.Tracks.DirectedActorChanged();
            }
        }

        /// <summary>
        /// The member's change is relayed as DirectedAttachmentChanged with the character as
        /// sender.
        /// </summary>
        private void DirectedAttachment_Changed(object sender, ChangedEventArgs<IDirectable> e)
        {
            DirectedAttachmentChanged(this, EventArgs.Empty);
        }
        #endregion


        #region IDirectable Overrides
        /// <summary>
        /// A character can be directed as Character or CharacterActions. Every other type returns
        /// false.
        /// </summary>
        public override bool IsDirectable(DirectedActorTypeID typeID)
        {
            switch (typeID)
            {
                case DirectedActorTypeID.Character:
                case DirectedActorTypeID.CharacterActions:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// In the two character-properties modes this returns DirectedAttachment, which may be the
        /// character itself. All other modes defer to the base result.
        /// </summary>
        public override IDirectable GetFudgedActualDirectable()
        {
            switch (GarvelixViewModel.Instance.Mode.Mode)
            {
                case UIModes.PrepareCharacterProperties:
                case UIModes.DirectCharacterProperties:
                {
                    return DirectedAttachment;
                }
            }

            return base.GetFudgedActualDirectable();
        }
        #endregion


        /// <summary>
        /// This returns true only for a non-null item with at least one property that is both
        /// visible and animatable.
        /// </summary>
        private bool AnimatableAttachments_Filter(CharacterItem item)
        {
            if (item != null)
            {
                if(item.Properties.Count(p => p.IsVisible && p.IsAnimatable) > 0)
                {
                    return true;
                }
            }

            return false;
        }


        public DelegateCommand ReleaseHeadCommand { get; private set; }

        public ICommand TalkCommand { get; private set; }
        public ICommand ShushCommand { get; private set; }
        public ICommand InitialTalkCommand { get; private set; }
        public ICommand InitialShushCommand { get; private set; }

        #region NavBar
        /// <summary>
        /// The prepare menu lists dialogue, a separator, then actions and properties. Each entry
        /// passes a key, a global command and a path string to CreateContextMenuItem.
        /// </summary>
        protected override IEnumerable<IMenuItem> GetPrepareContextMenuItems()
        {
            yield return CreateContextMenuItem("PREPARE_DIALOGUE", GlobalCommands.PrepareDialogue, "Prepare/Dialogue");
            yield return Separator.Instance;

            yield return CreateContextMenuItem("PREPARE_CHARACTER_ACTIONS", GlobalCommands.PrepareCharacterActions, "Prepare/CharacterActions");
            yield return CreateContextMenuItem("PREPARE_CHARACTER_PROPERTIES", GlobalCommands.PrepareCharacterProperties, "Prepare/CharacterProperties");
        }

        /// <summary>
        /// The direct menu follows the prepare layout: dialogue, a separator, then eyes and head,
        /// actions, properties and movement.
        /// </summary>
        protected override IEnumerable<IMenuItem> GetDirectContextMenuItems()
        {
            yield return CreateContextMenuItem("DIRECT_DIALOGUE", GlobalCommands.PrepareDialogue, "Direct/Dialogue");
            yield return Separator.Instance;

            yield return CreateContextMenuItem("DIRECT_CHARACTER_EYES_AND_HEAD", GlobalCommands.DirectCharacterEyesAndHead, "Direct/CharacterEyesAndHead");
            yield return CreateContextMenuItem("DIRECT_CHARACTER_ACTIONS", GlobalCommands.DirectCharacterActions, "Direct/CharacterActions");
            yield return CreateContextMenuItem("DIRECT_CHARACTER_PROPERTIES", GlobalCommands.DirectCharacterProperties, "Direct/CharacterProperties");
            yield return CreateContextMenuItem("DIRECT_CHARACTER_MOVEMENT", GlobalCommands.DirectCharacterMovement, "Direct/CharacterMovement");
        }
        #endregion
    }
}
