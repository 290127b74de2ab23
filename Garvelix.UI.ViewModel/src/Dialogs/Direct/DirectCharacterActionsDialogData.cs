using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Animation;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Dialogs.Picker;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;
using System;
using System.Collections.Specialized;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    /// <summary>
    /// Defines all of the data required to display the character actions dialog.
    /// </summary>
    public class DirectCharacterActionsDialogData : BaseDirectDialogData
    {
        /// <summary>
        /// Nine buttons per page fits a numeric keypad: index 0 to 8 maps to a button on the
        /// current page.
        /// </summary>
        private const int ms_ItemsPerPage = 9;
        /// <summary>
        /// Five pages of nine gives the 45 button slots the padding loops below fill to.
        /// </summary>
        private const int ms_NumPages = 5;
        private NotifyMember<int> m_AnimationPage;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectCharacterActionsDialogData"/> class.
        /// </summary>
        public DirectCharacterActionsDialogData()
            : base(UIModes.PrepareCharacterActions, UIModes.DirectCharacterActions)
        {
            m_AnimationPage = new NotifyMember<int>(this, "AnimationPage", 0);
            // Subscribed before anything else sets the page, so every page change also updates
            // PagedAnimButtons and the Previous/Next command states.
            m_AnimationPage.Changed += AnimationPage_Changed;

            PreviousPageCommand = new DelegateCommand(PreviousPage, CanMoveToPreviousPage);
            NextPageCommand = new DelegateCommand(NextPage, CanMoveToNextPage);
            ActionClickCommand = new DelegateCommand<AnimButton>(OnActionClicked);
            PrepareCommand = GlobalCommands.PrepareCharacterActions;
            DirectCommand = GlobalCommands.DirectCharacterActions;
        }

        /// <summary>
        /// Gets the list of all animations currently in the scene.
        /// </summary>
        /// <value>The list of all animations currently in the scene.</value>
        public ObservableCollection<AnimButton> AnimButtons
        { get; private set; }

        /// <summary>
        /// Gets the list of paginated animation buttons.
        /// </summary>
        /// <value>The list of paginated animation buttons.</value>
        public PaginatedObservableCollection<AnimButton> PagedAnimButtons
        { get; private set; }

        /// <summary>
        /// Gets or sets the index of the animation page to display.
        /// </summary>
        /// <value>The index of the animation page to display.</value>
        public int AnimationPage
        {
            get { return m_AnimationPage.Value; }
            set { m_AnimationPage.Value = value; }
        }

        /// <summary>
        /// Gets the directed actor type.
        /// </summary>
        /// <value>The directed actor type.</value>
        public override DirectedActorTypeID DirectedActorType
        {
            get { return DirectedActorTypeID.CharacterActions; }
        }

        /// <summary>
        /// Gets the command to execute to display the previous page of animations.
        /// </summary>
        /// <value>The previous page command.</value>
        public DelegateCommand PreviousPageCommand
        { get; private set; }

        /// <summary>
        /// Gets the command to execute to display the next page of animations.
        /// </summary>
        /// <value>The next page command.</value>
        public DelegateCommand NextPageCommand
        { get; private set; }

        /// <summary>
        /// Gets the command to execute to play (or prepare) an animation.
        /// </summary>
        /// <value>The action click command.</value>
        public ICommand ActionClickCommand
        { get; private set; }

        /// <summary>
        /// Gets the command to execute to go to character action preparation mode.
        /// </summary>
        /// <value>The "Prepare" command.</value>
        public ICommand PrepareCommand
        { get; private set; }

        /// <summary>
        /// Gets the command to execute to go to character action direction mode.
        /// </summary>
        /// <value>The "Direct" command.</value>
        public ICommand DirectCommand
        { get; private set; }

        private void AnimationPage_Changed(object sender, EventArgs e)
        {
            // PagedAnimButtons is null when no character is directed; the page only changes
            // through the page commands, which need a character, or through numpad input.
            if (PagedAnimButtons != null)
                PagedAnimButtons.CurrentPageID = AnimationPage;

            PreviousPageCommand.RaiseCanExecuteChanged();
            NextPageCommand.RaiseCanExecuteChanged();
        }

        protected override void OnDirectedActorChanged(IDirectable directable, IDirectable oldDirectable)
        {
            Character character = directable as Character;
            Character oldCharacter = oldDirectable as Character;

            if (oldCharacter != null)
            {
                oldCharacter.CurrentAnimationChanged -= Character_CurrentAnimationChanged;
                oldCharacter.Actions.CollectionChanged -= Character_ActionsChanged;
            }

            if (character != null)
            {
                character.CurrentAnimationChanged += Character_CurrentAnimationChanged;
                character.Actions.CollectionChanged += Character_ActionsChanged;

                // Generate a list of animation buttons from the current list of strings.
                AnimButtons = new ObservableCollection<AnimButton>();

                foreach (string actionID in character.Actions)
                    AnimButtons.Add(AnimButton.Parse(actionID));

                // Padding to 45 gives a fixed grid of 5 pages x 9 buttons; for example 12 actions
                // leave 33 empty buttons.
                while (AnimButtons.Count < ms_NumPages * ms_ItemsPerPage)
                    AnimButtons.Add(new AnimButton());

                // Create a paginated collection based on AnimButtons
                PagedAnimButtons = new PaginatedObservableCollection<AnimButton>(AnimButtons)
                {
                    ItemsPerPage = ms_ItemsPerPage,
                    CurrentPageID = AnimationPage
                };

                SyncButtonStates();
            }
            else // No character is directed, so PagedAnimButtons should be null!
            {
                PagedAnimButtons = null;
            }

            // This depends on the PagedAnimButtons being created above.
            NotifyChanged("AnimButtons", "PagedAnimButtons");

            // Call the base method after generating AnimButtons but before touching any of the animations!
            base.OnDirectedActorChanged(directable, oldDirectable);
        }

        protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
        {
            base.OnUIModeChanged(oldMode, newMode, mode);

            // Always sync the state of the buttons to highlight the correct one.
            SyncButtonStates();
        }

        protected override void OnNumpadInput(string input, int index)
        {
            base.OnNumpadInput(input, index);

            // Numpad digits address buttons on the current page only; a negative index means a
            // paging key was pressed.
            if (index >= 0 && PagedAnimButtons != null && index < PagedAnimButtons.Count)
            {
                AnimButton button = PagedAnimButtons[index];

                if (button != null)
                    OnActionClicked(button);
            }

            if (index < 0)
            {
                switch (input)
                {
                    case "/":
                        // Clamped to 0 to ms_NumPages - 1, the same range the Previous/Next
                        // commands use.
                        AnimationPage = Math.Max(0, AnimationPage - 1);
                        break;

                    case "-":
                        AnimationPage = Math.Min(ms_NumPages - 1, AnimationPage + 1);
                        break;
                }
            }
        }

        private void OnActionClicked(AnimButton action)
        {
            if (action != null)
            {
                Character character = DirectedActor as Character;
                // The index is in the full 45-slot list, not the page, so SetCharacterActionButton
                // gets the absolute slot; for example the 3rd button on page 2 is index 11.
                var index = AnimButtons.IndexOf(action);

                // When preparing, a click assigns an action to the slot through a picker;
                // otherwise it plays the action in the engine.
                if (IsPreparing)
                {
                    // Show the regular animations dialog.
                    if (character.TypeID == ActorTypeID.Character)
                    {
                        var dialog = new ActionPickerDialogData(character, action);
                        // The picked action is sent to the engine and is not written to
                        // AnimButtons here; the list updates when the character's Actions
                        // collection changes.
                        dialog.Picked += (sender, e) => ApiManager.SetCharacterActionButton(character.ID, index, e.Value.ID);
                        dialog.ShowDialog(true);
                    }
                    // Show the imported animations dialog.
                    else if (character.TypeID == ActorTypeID.ImportedCharacter)
                    {
                        var dialog = new ImportedActionPickerDialogData(character, action);
                        dialog.Picked += (sender, e) => ApiManager.SetCharacterActionButton(character.ID, index, e.Value.ID);
                        dialog.ShowDialog(true);
                    }
                }
                else
                {
                    if (IsRecording)
                        ApiManager.PlayCharacterAction(character.ID, action.ID);
                    else
                        ApiManager.PreviewCharacterAction(character.ID, action.ID, false);
                }
            }
        }

        private void PreviousPage()
        {
            var character = DirectedActor as Character;

            if (character != null)
                AnimationPage = Math.Max(0, AnimationPage - 1);
        }

        private bool CanMoveToPreviousPage()
        {
            var character = DirectedActor as Character;
            return character != null && AnimationPage > 0;
        }

        private void NextPage()
        {
            var character = DirectedActor as Character;

            if (character != null)
                AnimationPage = Math.Min(ms_NumPages - 1, AnimationPage + 1);
        }

        private bool CanMoveToNextPage()
        {
            var character = DirectedActor as Character;
            return character != null && AnimationPage < ms_NumPages - 1;
        }

        private void Character_CurrentAnimationChanged(object sender, System.EventArgs e)
        {
            SyncButtonStates();
        }

        private void Character_ActionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var character = DirectedActor as Character;

            if (character != null)
            {
                // Keeps exactly 45 slots; new empty slots are null here, unlike the empty
                // AnimButton instances created in OnDirectedActorChanged.
                while (AnimButtons.Count > ms_NumPages * ms_ItemsPerPage)
                    AnimButtons.RemoveAt(AnimButtons.Count - 1);
                while (AnimButtons.Count < ms_NumPages * ms_ItemsPerPage)
                    AnimButtons.Add(null);

                for (int i = 0; i < character.Actions.Count; i++)
                {
                    string c = character.Actions[i];
                    AnimButton button = AnimButtons[i];

                    // Only slots whose ID changed are replaced, so unchanged buttons keep their
                    // instances and bindings.
                    if (button == null || button.ID != c)
                        AnimButtons[i] = AnimButton.Parse(c);
                }

                SyncButtonStates();
            }
        }

        private void SyncButtonStates()
        {
            var character = DirectedActor as Character;

            if (character != null)
            {
                foreach (AnimButton button in AnimButtons)
                {
                    if (button != null)
                    {
                        // While preparing every button is enabled so any slot can be assigned;
                        // otherwise only those the character can play.
                        button.IsEnabled = IsPreparing || button.CanPlay(character);
                        button.IsHighlighted = button.IsPlaying(character);
                    }
                }
            }
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateDirectCharacterActionsDialog(this);
        }
    }
}
