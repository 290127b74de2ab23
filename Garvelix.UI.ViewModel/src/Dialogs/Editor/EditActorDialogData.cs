/*
 * Backs the editor dialog for one actor. It provides a sorted, grouped view of the actor's
 * properties, a favourites list headed by an entry for the actor's original profile, and commands
 * to apply, save, delete and rename favourites. On construction the actor's current profile is
 * cached through ApiManager, and a callback writes the returned ID into the original-profile
 * entry. That ID is stored again when the favourites list is shown, used when the original entry
 * is re-applied, and released when the dialog closes. Handlers on the actor are attached in
 * OnDialogCreated and detached in OnDialogClosed. Through them the dialog closes when the actor is
 * deleted or grouped.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using Garvelix.Services.Api;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
    public class EditActorDialogData : BaseDialogData
    {
        public EditActorDialogData(Actor actor)
        {
            Actor = actor;

            m_IsShowingFavourites = new NotifyMember<bool>(this, "IsShowingFavourites", false);
            m_IsShowingFavourites.Changed += IsShowingFavourites_Changed;

            // An ID of -1 means no cached profile is held yet. IsEditable false sets this entry
            // apart from the actor's own favourites.
            m_OriginalProfile = new Favourite
            {
                ID = -1, 
                Label = ApiManager.Localise("UIEditActorDialog", "LABEL_ORIGINAL"), 
                Icon = actor.Icon,
                IsEditable = false
            };
            
            // The composite lists the original entry before the actor's favourites.
            Favourites = new CompositeObservableCollection<BaseNotify>(new BaseNotify[] { m_OriginalProfile }, Actor.Favourites);

            ApplyFavouriteCommand = new DelegateCommand(ApplyFavourite, CanApplyFavourite);
            SaveFavouriteCommand = GlobalCommands.ShowSaveFavouriteDialog;
            DeleteFavouriteCommand = GlobalCommands.ShowDeleteFavouriteDialog;
            RenameFavouriteCommand = GlobalCommands.ShowRenameFavouriteDialog;

            string actorID = actor.ID;

            // The callback sets the real ID. Until it runs, the ID stays -1, and both
            // IsShowingFavourites_Changed and OnDialogClosed skip their profile work.
            ApiManager.CacheActorProfile(
                actorID,
                profileID => m_OriginalProfile.ID = profileID);
        }

        public Actor Actor
        {
            get;
            private set;
        }


        #region Properties

        public System.ComponentModel.ICollectionView Properties
        {
            get
            {
                // The view is built on first read and then reused.
                if (m_Properties == null)
                {
                    m_Properties = new CollectionViewSource
                    {
                        Source = Actor.Properties
                    };

                    // The sort keys apply in order. Group order comes first. Within a group,
                    // choice properties come before others, because a descending bool sort puts
                    // true first. Last comes the label in alphabetical order. For example, a
                    // choice property "Size" sorts ahead of a non-choice property "Colour" in the
                    // same group.
                    m_Properties.SortDescriptions.Add(
                        new System.ComponentModel.SortDescription(
                            "GroupOrder",
                            System.ComponentModel.ListSortDirection.Ascending));

                    m_Properties.SortDescriptions.Add(
                        new System.ComponentModel.SortDescription(
                            "IsChoiceProperty",
                            System.ComponentModel.ListSortDirection.Descending));

                    m_Properties.SortDescriptions.Add(
                        new System.ComponentModel.SortDescription(
                            "Label",
                            System.ComponentModel.ListSortDirection.Ascending));

                    m_Properties.GroupDescriptions.Add(
                        new PropertyGroupDescription("Group"));
                }

                return m_Properties.View;
            }
        }
        private CollectionViewSource m_Properties;
        
        public bool IsShowingFavourites
        {
            get { return m_IsShowingFavourites.Value; }
            set { m_IsShowingFavourites.Value = value; }
        }
        private NotifyMember<bool> m_IsShowingFavourites;


        public CompositeObservableCollection<BaseNotify> Favourites
        {
            get;
            private set;
        }

        public ICommand DeleteCommand
        {
            get { return Actor.DeleteCommand; }
        }
        
        public ICommand ApplyFavouriteCommand
        {
            get;
            private set;
        }

        public ICommand SaveFavouriteCommand
        {
            get;
            private set;
        }

        public ICommand DeleteFavouriteCommand
        {
            get;
            private set;
        }

        public ICommand RenameFavouriteCommand
        {
            get;
            private set;
        }

        #endregion

        #region Apply favourite

        private bool CanApplyFavourite(object parameter)
        {
            // The command can run only when its parameter is a SelectionChangedEventArgs.
            return (parameter is SelectionChangedEventArgs);
        }

        private void ApplyFavourite(object parameter)
        {
            var actor = Actor;
            var e = (parameter as SelectionChangedEventArgs);

            // A selection change that only removes items does nothing. If several items are added,
            // only the first is applied.
            if (e.AddedItems.Count > 0)
            {
                var profile = (e.AddedItems[0] as Favourite);

                // The reference check picks out the original entry, which is re-applied by its
                // cached profile ID. Every other favourite goes through the actor's
                // ApplyFavourite.
                if (ReferenceEquals(profile, m_OriginalProfile))
                {
                    if (ApiManager.IsInitialised)
                    {
                        ApiManager.ApplyActorProfile(m_OriginalProfile.ID, actor.ID);
                    }
                }
                else
                {
                    actor.ApplyFavourite(profile);
                }
            }
        }
        private Favourite m_OriginalProfile;

        #endregion

        private void Actor_IsGroupedChanged(object sender, EventArgs e)
        {
            var actor = (Actor as PhysicalActor);

            // Only a change to grouped acts here. This dialog then closes, and the group actor's
            // edit dialog opens in its place.
            if ((actor != null) && (actor.IsGrouped))
            {
                CloseDialog();

                var group = actor.GroupActor;
                if (group != null)
                {
                    group.ShowEditDialog();
                }
            }
        }

        private void Actor_Deleted(object sender, EventArgs e)
        {
            CloseDialog();
        }

        private void IsShowingFavourites_Changed(object sender, ChangedEventArgs<bool> e)
        {
            var actor = Actor;

            // The original profile is stored only when the list is switched on and the cache
            // callback has already supplied a non-negative ID.
            if ((actor != null) && 
                (m_OriginalProfile != null) && (m_OriginalProfile.ID >= 0) && (e.Value))
            {
                ApiManager.StoreActorProfile(actor.ID, m_OriginalProfile.ID);
            }
        }

        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, Garvelix.UI.ViewModel.State.UIMode mode)
        {
            base.OnUIModeChanged(oldMode, newMode, mode);

            // Unlike some other dialogs, this one reopens whenever the mode returns to None, with
            // no check that the user closed it.
            if (newMode == UIModes.None)
            {
                ShowDialog(true);
            }
            else
            {
                HideDialog();
            }
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateEditActorDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            // This subscription is paired with the unsubscribe in OnDialogClosed, so the handlers
            // are attached only while the dialog exists.
            if (Actor is PhysicalActor)
            {
                ((PhysicalActor)Actor).IsGroupedChanged += Actor_IsGroupedChanged;
            }

            Actor.Deleted += Actor_Deleted;
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            // After uncaching, the ID is reset to -1 so that a second close does not release the
            // same cached profile again.
            if (m_OriginalProfile.ID >= 0)
            {
                ApiManager.UncacheActorProfile(m_OriginalProfile.ID);
                m_OriginalProfile.ID = -1;
            }

            if (Actor is PhysicalActor)
            {
                ((PhysicalActor)Actor).IsGroupedChanged -= Actor_IsGroupedChanged;
            }

            Actor.Deleted -= Actor_Deleted;
        }
    }
}
