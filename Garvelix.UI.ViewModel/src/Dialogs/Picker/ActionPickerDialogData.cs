/*
 * Builds a picker of character actions from the character's style and reports the chosen action
 * through the Picked event. The category tree is built once in the constructor: a posture category
 * from animation states, one category per mood with its sub-categories flattened into it, and one
 * category per theme that has no mood. An "All" category concatenates all of their item lists.
 * Selection changes start a 200 ms timer, so only the action selected when it fires is previewed
 * on the character. A double-click or OK raises Picked and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Animation;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Picker
{
	public class ActionPickerDialogData : BaseDialogData
	{
		/// <summary>
		/// The empty default handler lets Picked be raised without a null check.
		/// </summary>
		public event EventHandler<EventArgs<AnimButton>> Picked = (a, b) => {};

		public ActionPickerDialogData(Character character, AnimButton action)
		{
			Character = character;
			// The constructor needs a style whose ID equals the character's ItemID, because Style
			// is dereferenced on the next lines.
			Style     = GetVM().Database.CharacterStyles.FirstOrDefault(s => s.ID == character.ItemID);

			AllCategory = new Category<AnimButton>
			{
				Label    = "[UIActionPickerDialog]CATEGORY_ALL",
				IsSelected = true
			};

			List<IEnumerable<AnimButton>> items = new List<IEnumerable<AnimButton>>();

			PostureCategory = CreateCategory(Style.AnimationStates);
			items.Add(PostureCategory.Items);

			MoodCategories = new List<Category<AnimButton>>();
			foreach (var mood in Style.AnimationMoods)
			{
				var category = CreateCategory(mood);
				MoodCategories.Add(category);
				items.Add(category.Items);
			}

			ThemeCategories = new List<Category<AnimButton>>();
			// Categories with a MoodID are reached through their moods, so only those with MoodID
			// -1 become top-level themes.
			foreach (var theme in Style.AnimationCategories.Where(c => c.MoodID == -1))
			{
				var category = CreateCategory(theme, null);
				ThemeCategories.Add(category);
				items.Add(category.Items);
			}

			// The composite lists posture items first, then each mood's items, then each theme's
			// items, in the order they were added to the list.
			AllCategory.Items = new CompositeObservableCollection<AnimButton>(items.ToArray());

			m_Category = new NotifyMember<BaseDatabaseItem>(this, "Category", AllCategory);
			m_Action = new NotifyMember<AnimButton>(this, "Action", action);

			PreviewCommand        = new DelegateCommand(Preview, CanPreview);
			ItemDoubleClickCommand = new DelegateCommand<AnimButton>(OnItemDoubleClick);
			OKCommand              = new DelegateCommand<AnimButton>(Choose, CanChoose);

		    // The timer is used as a restartable one-shot debounce. It is never auto-stopped, so
		    // Timer_Elapsed stops it on each tick.
		    m_Timer = new System.Timers.Timer
		    {
		        Interval = 200
		    };

		    m_Timer.Elapsed += Timer_Elapsed;
		}

		public Character Character
		{
			get;
			private set;
		}

		public CharacterStyle Style
		{
			get;
			private set;
		}

		public IEnumerable<BaseDatabaseItem> Categories
		{
			get
			{
				yield return AllCategory;
				yield return PostureCategory;
				foreach (var mood in MoodCategories)
				{
					yield return mood;
				}
				foreach (var theme in ThemeCategories)
				{
					yield return theme;
				}
			}
		}

		public Category<AnimButton> AllCategory
		{
			get;
			private set;
		}

		public Category<AnimButton> PostureCategory
		{
			get;
			private set;
		}

		public List<Category<AnimButton>> MoodCategories
		{
			get;
			private set;
		}

		public List<Category<AnimButton>> ThemeCategories
		{
			get;
			private set;
		}

		public BaseDatabaseItem Category
		{
			get { return m_Category.Value; }
			set { m_Category.Value = value; }
		}

		public AnimButton Action
		{
			get { return m_Action.Value; }
			set { m_Action.Value = value; }
		}

		public ICommand PreviewCommand
		{
			get;
			private set;
		}

		public ICommand ItemDoubleClickCommand
		{
			get;
			private set;
		}

		public ICommand OKCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// Every animation state becomes a State button whose Index is the state's ID, labelled
		/// under the posture category.
		/// </summary>
		private Category<AnimButton> CreateCategory(IEnumerable<AnimationState> animStates)
		{
			Category<AnimButton> category = new Category<AnimButton>
			{
				Label = ApiManager.Localise("UIActionPickerDialog", "CATEGORY_POSTURE", 4096)
			};

			AnimButton action;
			foreach (var state in animStates)
			{
				action = new AnimButton
				{
					Label         = state.Label,
					Icon          = state.Icon,
					Action        = AnimButton.Actions.State,
					Index         = state.ID,
					CategoryLabel = category.Label
				};
				category.AddItem(action);
			}

			return category;
		}

		/// <summary>
		/// Each mood category is also added as a sub-category, and its items are copied into the
		/// mood, so a mood lists every action of all its categories.
		/// </summary>
		private Category<AnimButton> CreateCategory(AnimationMood animMood)
		{
			Category<AnimButton> category = new Category<AnimButton>
			{
				Label = animMood.Label,
				Icon  = animMood.Icon
			};

			Category<AnimButton> subCategory;
			foreach (var animCategory in animMood.Categories)
			{
				subCategory = CreateCategory(animCategory, animMood);
				category.Categories.Add(subCategory);
				category.AddItems(subCategory.Items);
			}

			return category;
		}

		private Category<AnimButton> CreateCategory(AnimationCategory animCategory, AnimationMood animMood)
		{
			Category<AnimButton> category = new Category<AnimButton>
			{
				Label = animCategory.Label,
				Icon  = animCategory.Icon
			};

			AnimButton randomAction;
			// A Random entry is added first, and only when the category holds more than one
			// animation. Its Index is the category ID, not an animation ID.
			if (animCategory.Items.Count() > 1)
			{
				randomAction = new AnimButton
				{
					Label         = ApiManager.Localise("UIActionPickerDialog", "ITEM_RANDOM", 4096),
					Icon          = category.Icon,
					Action        = AnimButton.Actions.Random,
					Index         = animCategory.ID,
					CategoryLabel = category.Label,
					MoodLabel     = animMood != null ? animMood.Label : null,
				};
				category.AddItem(randomAction);
			}

			AnimButton action;
			foreach (var item in animCategory.Items)
			{
				action = new AnimButton
				{
					Label         = item.Label,
					Icon          = item.Icon,
					Action        = AnimButton.Actions.Anim,
					Index         = item.ID,
					CategoryLabel = category.Label,
					MoodLabel     = animMood != null ? animMood.Label : null,
					StatesLabel   = AnimButton.GetStateLabelByAnimID(item.ID),
				};
				category.AddItem(action);
			}

			return category;
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread when no SynchronizingObject
		/// is set. The action previewed is whatever Action holds at that moment, not the one passed
		/// to Preview.
		/// </summary>
		void Timer_Elapsed(object sender, EventArgs e)
		{
			m_Timer.Stop();
			AnimButton action = this.Action;
			if (action != null)
				if (ApiManager.IsInitialised)
				{
					ApiManager.PreviewCharacterAction(Character.ID, action.ID, true);
				}
		}

        private bool CanPreview(object parameter)
        {
            // Accepts either a button directly or the selection-changed event args from a list
            // control.
            return parameter is AnimButton || parameter is SelectionChangedEventArgs;
        }

		private void Preview(object parameter)
		{
            SelectionChangedEventArgs args = parameter as SelectionChangedEventArgs;
            AnimButton action = parameter as AnimButton;
            // Only the first newly added item counts. A selection change that adds nothing does
            // not restart the timer.
            if (args != null && args.AddedItems.Count > 0)
            {
                action = args.AddedItems[0] as AnimButton;
            }
            if (action != null)
            {
                // Stop followed by Start restarts the 200 ms wait. For example, three selections
                // 100 ms apart give a single preview, 200 ms after the last one.
                m_Timer.Stop();
                m_Timer.Start();
            }
		}

		private void OnItemDoubleClick(AnimButton action)
		{
			// A double-click on empty space passes null and leaves the dialog open.
			if (action != null)
			{
				Picked(this, new EventArgs<AnimButton>(action));
				CloseDialog();
			}
		}

		private bool CanChoose(AnimButton action)
		{
			return action != null;
		}

		private void Choose(AnimButton action)
		{
			if (action != null)
			{
				Picked(this, new EventArgs<AnimButton>(action));
			}
			// Unlike a double-click, OK closes the dialog even without an action. CanChoose
			// normally keeps the command disabled in that case.
			CloseDialog();
		}

		protected override IDialog CreateDialog()
		{
			return GetVM().Dialogs.CreateActionPickerDialog(this);
		}

		private NotifyMember<BaseDatabaseItem> m_Category;
		private NotifyMember<AnimButton> m_Action;
		private System.Timers.Timer m_Timer;
	}
}
