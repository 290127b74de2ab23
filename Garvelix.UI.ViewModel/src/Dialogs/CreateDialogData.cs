/*
 * A view model for a create dialog with tabs for characters, props, backdrops, effects, lights and
 * favourites. Most item lists are read from the view model's database on every get. Recent props
 * are copied into an observable collection. Favourites are built on first read into a cached list
 * of categories, and a favourites-changed event clears that cache. Event handlers are attached
 * when the dialog is created and detached when it closes; each one raises property-change
 * notifications so bindings read the values again. When the UI mode returns to None, the dialog is
 * shown again unless the user closed it; any other mode hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Presets;
namespace Garvelix.UI.ViewModel.Dialogs
{
	public class CreateDialogData : BaseDialogData
	{
		/// <summary>
		/// Cached favourite categories; null means the next read of Favourites rebuilds them.
		/// CreateFavouriteCategory appends to this list, so it must be non-null before that method
		/// is called.
		/// </summary>
		private List<FavouriteCategory> m_Favourites;
		
		/// <summary>
		/// Holds the selected tab, starting on Characters, and is given the six Is* property names
		/// so that one tab change can refresh every tab flag.
		/// </summary>
		private readonly Library.NotifyMember<CreateTab> m_Tab;
		
		public CreateDialogData()
		{
			m_Tab = new Library.NotifyMember<CreateTab>(this, (string)null, CreateTab.Characters, "IsCharacters", "IsProps", "IsBackdrops", "IsEffects", "IsLights", "IsFavourites");
			RecentProps = new System.Collections.ObjectModel.ObservableCollection<PropItem>();
			// Fills RecentProps once at construction; after that it is refreshed only by the
			// PropsChanged handler, while the dialog is subscribed.
			SyncRecentProps();
		}
		
		public IEnumerable<CharacterStyle> Characters
		{
			get { return GetVM().Database.CharacterStyles; }
		}

        /// <summary>
        /// An iterator, so it runs again on every enumeration: All, Recent and Online always come
        /// first, in that order, followed by the database categories.
        /// </summary>
        public IEnumerable<PropCategory> PropCategories
		{
			get
			{
				yield return AllPropsCategory;
				yield return RecentPropsCategory;
				yield return OnlinePropsCategory;
				foreach (var category in GetVM().Database.PropCategories)
				{
					yield return category;
				}
			}
		}

        public PropCategory RecentPropsCategory
		{
			// Builds a new object on each get, with ID -1 like the other built-in categories.
			// Items is the RecentProps collection itself, so later syncs appear without a new
			// category. IsSelected makes Recent the selected entry.
			get { return new PropCategory { ID = -1, Label = "[UICreateDialog]CATEGORY_RECENT", IsSelected = true, Items = RecentProps}; }
		}

        public PropCategory OnlinePropsCategory
		{
			get
			{
				// The online category nests the database's online sub-categories and also carries
				// the online item list.
				var category = new PropCategory { ID = -1, Label = "[UICreateDialog]CATEGORY_ONLINE" };
				category.Categories.AddRange(GetVM().Database.OnlinePropCategories);
				category.Items = GetVM().Database.OnlinePropItems;
				return category;
			}
		}

		public PropCategory AllPropsCategory
		{
			get { return new PropCategory { ID = -1, Label = "[UICreateDialog]CATEGORY_ALL", Items = GetVM().Database.PropItems}; }
		}
		
		public System.Collections.ObjectModel.ObservableCollection<PropItem> RecentProps
		{
			get; private set;
		}
		
		public IEnumerable<BackdropItem> Backdrops
		{
			get { return GetVM().Database.BackdropItems; }
		}
		
		public IEnumerable<EffectItem> Effects
		{
			get { return GetVM().Database.EffectItems; }
		}
		
		public IEnumerable<LightItem> Lights
		{
			get { return GetVM().Database.LightItems; }
		}
		
		private void Database_Changed(object sender, EventArgs e)
		{
			// Raises notifications for every database-backed property so bindings query the
			// database again.
			NotifyChanged("Characters", "PropCategories", "RecentPropsCategory", "OnlinePropsCategory", "AllPropsCategory", "RecentProps", "Backdrops", "Effects", "Lights", "Favourites");
		}
		
		private void RecentlyUsed_PropsChanged(object sender, EventArgs e)
		{
			SyncRecentProps();
		}
		
		private void Favourites_FavouritesChanged(object sender, EventArgs e)
		{
			// Clearing the cache makes the next Favourites read rebuild from the current
			// favourites.
			m_Favourites = null;
			NotifyChanged(() => Favourites);
		}
		
		private void Licence_LicenceChanged(object sender, EventArgs e)
		{
			NotifyChanged(() => IsPlayPlus);
		}
		
		/// <summary>
		/// Rebuilds the list in recently-used order by looking up each ID in PropItems, and drops
		/// IDs with no match. Example: recent IDs 5 and 9, with only 5 in the database, gives one
		/// item.
		/// </summary>
		private void SyncRecentProps()
		{
			RecentProps.Clear();
			foreach (var itemID in GetVM().RecentlyUsed.Props)
			{
				var recentProp = GetVM().Database.PropItems.FirstOrDefault(i => i.ID == itemID);
				if (recentProp != null)
				{
					RecentProps.Add(recentProp);
				}
			}
		}
		
		/// <summary>
		/// Returns null and adds nothing for empty input. Otherwise it keeps every favourite in
		/// Items and groups each one under a sub-category named after its item's label. The new
		/// category is appended to m_Favourites.
		/// </summary>
		private FavouriteCategory CreateFavouriteCategory(IEnumerable<Favourite> favourites, string label)
		{
			FavouriteCategory favouriteCategory = null;
			if (!favourites.IsEmpty())
			{
				favouriteCategory = new FavouriteCategory { Label = "[UICreateDialog]" + label, Items = favourites };
				
				foreach (var favourite in favourites)
				{
					//Find (or create) the category for this sub category
					var subCategoryLabel = GetFavouriteCategoryLabel(favourite);
					if (!string.IsNullOrWhiteSpace(subCategoryLabel))
					{
						// Sub-categories are matched by label, so favourites whose items share a
						// label end up in one sub-category; a null or blank label leaves the
						// favourite out of every sub-category.
						var existingSubCategory = favouriteCategory.Categories.FirstOrDefault(c => c.Label == subCategoryLabel);
						if (existingSubCategory == null)
						{
							existingSubCategory = new FavouriteCategory { Label = subCategoryLabel };
							favouriteCategory.Categories.Add(existingSubCategory);
						}
						
						//Add this favourite to the sub category
						existingSubCategory.AddItem(favourite);
					}
				}

				m_Favourites.Add(favouriteCategory);
			}

			return favouriteCategory;
		}
		
		/// <summary>
		/// First throws if a favourite points at an item missing from the database; Hat and
		/// ImportedProp fall to the default and return null.
		/// </summary>
		private string GetFavouriteCategoryLabel(Favourite favourite)
		{
			switch (favourite.TypeID)
			{
				case Services.Api.ActorTypeID.Character:
					return GetVM().Database.CharacterStyles.First(s => s.ID == favourite.ItemID).Label;
				case Services.Api.ActorTypeID.Prop:
					return GetVM().Database.PropItems.First(i => i.ID == favourite.ItemID).Label;
				case Services.Api.ActorTypeID.Backdrop:
					return GetVM().Database.BackdropItems.First(i => i.ID == favourite.ItemID).Label;
				case Services.Api.ActorTypeID.Effect:
					return GetVM().Database.EffectItems.First(i => i.ID == favourite.ItemID).Label;
				case Services.Api.ActorTypeID.Light:
					return GetVM().Database.LightItems.First(i => i.ID == favourite.ItemID).Label;
				default:
					return null;
			}
		}
		
		public IEnumerable<FavouriteCategory> Favourites
		{
			get
			{
				//Build favourite lists
				if (m_Favourites == null)
				{
					m_Favourites = new List<FavouriteCategory>();
					
					// The All category is built first, and its Items feed the per-type filters
					// below. With no favourites it is null, and an empty list is cached. Otherwise
					// the list order is All, Character, Prop, Backdrop, Effect, Light, with empty
					// type groups left out. Example: two props and one light give All, Prop,
					// Light.
					var allCategory = CreateFavouriteCategory(GetVM().Favourites.Favourites, "CATEGORY_ALL");
                    if (allCategory != null)
                    {
                        allCategory.IsSelected = true;
                        // Hat favourites count as characters and ImportedProp as props, but
                        // GetFavouriteCategoryLabel returns null for those two types, so they get
                        // no sub-category.
                        CreateFavouriteCategory(allCategory.Items.Where(f => f.TypeID == Services.Api.ActorTypeID.Character || f.TypeID == Services.Api.ActorTypeID.Hat), "CATEGORY_CHARACTER");
                        CreateFavouriteCategory(allCategory.Items.Where(f => f.TypeID == Services.Api.ActorTypeID.Prop || f.TypeID == Services.Api.ActorTypeID.ImportedProp), "CATEGORY_PROP");
                        CreateFavouriteCategory(allCategory.Items.Where(f => f.TypeID == Services.Api.ActorTypeID.Backdrop), "CATEGORY_BACKDROP");
                        CreateFavouriteCategory(allCategory.Items.Where(f => f.TypeID == Services.Api.ActorTypeID.Effect), "CATEGORY_EFFECT");
                        CreateFavouriteCategory(allCategory.Items.Where(f => f.TypeID == Services.Api.ActorTypeID.Light), "CATEGORY_LIGHT");
                    }
				}
				
				return m_Favourites;
			}
		}

		#region CreateTab
		
		private enum CreateTab
		{
			Characters,
			Props,
			Backdrops,
			Effects,
			Lights,
			Favourites
		}

		#endregion

		#region Tabs
		
		/// <summary>
		/// Only a true value selects the tab; false is ignored, so a radio button being unchecked
		/// never clears the selection, and the newly checked tab sets the value instead.
		/// </summary>
		public bool IsCharacters
		{
			get { return m_Tab.Value == CreateTab.Characters; }
			set
			{
				if (value)
				{
					m_Tab.Value = CreateTab.Characters;
				}
			}
		}
		
		public bool IsProps
		{
			get { return m_Tab.Value == CreateTab.Props; }
			set
			{
				if (value)
				{
					m_Tab.Value = CreateTab.Props;
				}
			}
		}
		
		public bool IsBackdrops
		{
			get { return m_Tab.Value == CreateTab.Backdrops; }
			set
			{
				if (value)
				{
					m_Tab.Value = CreateTab.Backdrops;
				}
			}
		}
		
		public bool IsEffects
		{
			get { return m_Tab.Value == CreateTab.Effects; }
			set
			{
				if (value)
				{
					m_Tab.Value = CreateTab.Effects;
				}
			}
		}
		
		public bool IsLights
		{
			get { return m_Tab.Value == CreateTab.Lights; }
			set
			{
				if (value)
				{
					m_Tab.Value = CreateTab.Lights;
				}
			}
		}
		
		public bool IsFavourites
		{
			get { return m_Tab.Value == CreateTab.Favourites; }
			set
			{
				if (value)
				{
					m_Tab.Value = CreateTab.Favourites;
				}
			}
		}
		
		/// <summary>
		/// Read from the licence on each get; Licence_LicenceChanged raises the notification that
		/// refreshes it.
		/// </summary>
		public bool IsPlayPlus
		{
			get { return GetVM().Licence.IsPlayPlus; }
		}
		#endregion

		#region Commands

		/// <summary>
		/// These return the shared GlobalCommands instances, not commands owned by this dialog.
		/// </summary>
		public ICommand CreateCharacterCommand
		{
			get { return GlobalCommands.CreateCharacter; }
		}

		public ICommand CreatePropCommand
		{
			get { return GlobalCommands.CreateProp; }
		}

		public ICommand CreateBackdropCommand
		{
			get { return GlobalCommands.CreateBackdrop; }
		}

		public ICommand CreateEffectCommand
		{
			get { return GlobalCommands.CreateEffect; }
		}
		
		public ICommand CreateLightCommand
		{
			get { return GlobalCommands.CreateLight; }
		}

		public ICommand CreateFavouriteCommand
		{
			get { return GlobalCommands.CreateFavourite; }
		}

		public ICommand RenameFavouriteCommand
		{
			get { return GlobalCommands.ShowRenameFavouriteDialog; }
		}

		public ICommand DeleteFavouriteCommand
		{
			get { return GlobalCommands.ShowDeleteFavouriteDialog; }
		}
		
		#endregion
		
		/// <summary>
		/// Selecting the tab before showing makes the dialog open on it; the other Show* methods
		/// follow the same order.
		/// </summary>
		public void ShowCharacters()
		{
			IsCharacters = true;
			ShowDialog(true);
		}

		public void ShowProps()
		{
			IsProps = true;
			ShowDialog(true);
		}
		
		public void ShowBackdrops()
		{
			IsBackdrops = true;
			ShowDialog(true);
		}
		
		public void ShowEffects()
		{
			IsEffects = true;
			ShowDialog(true);
		}
		
		public void ShowLights()
		{
			IsLights = true;
			ShowDialog(true);
		}
		
		protected override void OnUIModeChanged(State.UIModes oldMode, State.UIModes newMode, State.UIMode mode)
		{
			base.OnUIModeChanged(oldMode, newMode, mode);
		
			if (newMode == State.UIModes.None)
			{
				// The Dialog null check means a mode change never creates a dialog that has not
				// been opened yet.
				if (Dialog != null && !IsDialogUserClosed)
				{
					ShowDialog(true);
				}
			}
			else
			{
				HideDialog();
			}
		}
		
		protected override View.IDialog CreateDialog()
		{
			// Passes this object as the dialog's data, through the dialog service.
			return GetVM().Dialogs.CreateCreateDialog(this);
		}
		
		protected override void OnDialogCreated()
		{
			base.OnDialogCreated();
			
			// Each += here has a matching -= in OnDialogClosed; keep them paired so a closed
			// dialog stops reacting to database, recent, favourite and licence changes.
			GetVM().Database.Changed += Database_Changed;
			GetVM().RecentlyUsed.PropsChanged += RecentlyUsed_PropsChanged;
			GetVM().Favourites.FavouritesChanged += Favourites_FavouritesChanged;
			GetVM().Licence.LicenceChanged += Licence_LicenceChanged;
		}
		
		protected override void OnDialogClosed()
		{
			base.OnDialogClosed();
			
			GetVM().Database.Changed -= Database_Changed;
			GetVM().RecentlyUsed.PropsChanged -= RecentlyUsed_PropsChanged;
			GetVM().Favourites.FavouritesChanged -= Favourites_FavouritesChanged;
			GetVM().Licence.LicenceChanged -= Licence_LicenceChanged;
		}
	}
}
