/*
 * Backs the new-scene dialog: it lists scene presets under "All", "Recent" and "Online"
 * categories, followed by the database's own preset categories, and holds the selected Scene.
 * Handlers on database changes and recent-scene changes are attached when the dialog is created
 * and detached when it closes. Each time the dialog is shown, the UI mode is reset and the recent
 * list is rebuilt from the recently used file names. Any later switch to a UI mode other than None
 * hides the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
	public class NewSceneDialogData : BaseDialogData
	{
		public NewSceneDialogData()
		{
			RecentScenes = new ObservableCollection<PresetSceneItem>();
			// The selection starts on the database's empty scene, which is also the first item of
			// the Recent category.
			m_Scene      = new NotifyMember<BaseNotify>(this, "Scene", GetVM().Database.EmptyScene);
		}

		/// <summary>
		/// Order is All, Recent, Online, then database categories. Each of the first three getters
		/// builds a new category object on every read.
		/// </summary>
		public IEnumerable<PresetSceneCategory> Categories
		{
			get
			{
				yield return AllCategory;
				yield return RecentCategory;
				yield return OnlineCategory;
				foreach (PresetSceneCategory category in GetVM().Database.PresetSceneCategories)
				{
					yield return category;
				}
			}
		}

		public PresetSceneCategory RecentCategory
		{
			get
			{
				PresetSceneCategory category = new PresetSceneCategory
				{
					ID         = -1,
					Label      = "[UINewSceneDialog]CATEGORY_RECENT",
					IsSelected = true
				};
				// The empty scene is prepended here, so SyncRecentScenes skips its file name to
				// avoid listing it twice.
				category.Items = new CompositeObservableCollection<PresetSceneItem>(
					new[] { GetVM().Database.EmptyScene },
					RecentScenes
				);
				return category;
			}
		}

		public ObservableCollection<PresetSceneItem> RecentScenes
		{
			get;
			private set;
		}

		public PresetSceneCategory OnlineCategory
		{
			get
			{
				PresetSceneCategory category = new PresetSceneCategory
				{
					ID    = -1,
					Label = "[UINewSceneDialog]CATEGORY_ONLINE"
				};
				category.Categories.AddRange(GetVM().Database.OnlineSceneCategories);
				category.Items = GetVM().Database.OnlineSceneItems;
				return category;
			}
		}

		public PresetSceneCategory AllCategory
		{
			get
			{
				PresetSceneCategory category = new PresetSceneCategory
				{
					ID    = -1,
					Label = "[UINewSceneDialog]CATEGORY_ALL"
				};
				category.Items = GetVM().Database.PresetSceneItems;
				return category;
			}
		}

		public BaseNotify Scene
		{
			get { return m_Scene.Value; }
			set { m_Scene.Value = value; }
		}

		public ICommand LoadCommand
		{
			get { return GlobalCommands.LoadSet; }
		}

		public ICommand OpenCommand
		{
			get { return GlobalCommands.ShowOpenSceneDialog; }
		}

		protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
		{
			if (newMode != UIModes.None)
			{
				HideDialog();
			}
		}

		private void Database_Changed(object sender, EventArgs e)
		{
			// No data is copied here. Raising these names makes bindings re-read the getters,
			// which rebuild the categories from the database's current contents.
			NotifyChanged("Categories", "RecentCategory", "RecentScenes",
				"OnlineCategory", "AllCategory", "Scene");
		}

		private void RecentlyUsed_ScenesChanged(object sender, EventArgs e)
		{
			SyncRecentScenes();
		}

		/// <summary>
		/// A recent file name resolves to the database item with the same FileName. If there is
		/// none but the file exists on disk, a temporary item labelled with the bare file name is
		/// used. If neither is found, the name is dropped.
		/// </summary>
		private void SyncRecentScenes()
		{
			RecentScenes.Clear();

			PresetSceneItem scene;
			foreach (string fileName in GetVM().RecentlyUsed.Scenes)
			{
				if (fileName == GetVM().Database.EmptyScene.FileName)
				{
					continue;
				}
				scene = GetVM().Database.PresetSceneItems
							   .FirstOrDefault(i => i.FileName == fileName);
				if (scene != null)
				{
					RecentScenes.Add(scene);
				}
				else if (System.IO.File.Exists(fileName))
				{
					// The scene might not be in the database yet
					scene = new PresetSceneItem
					{
						Label    = Path.GetFileName(fileName),
						FileName = fileName
					};
					// The lambda captures this per-iteration local because scene is declared
					// outside the loop and reassigned. Capturing scene would point every icon
					// callback at the last item.
					PresetSceneItem item = scene;
					// The icon is filled in later by the callback, so the item is listed first
					// without an icon.
					ApiManager.GetSetTextureID(item.FileName, 96, 96, (texture) =>
					{
						item.Icon = texture;
					});

					RecentScenes.Add(scene);
				}
			}
		}

		protected override IDialog CreateDialog()
		{
			return GetVM().Dialogs.CreateNewSceneDialog(this);
		}

		protected override void OnDialogCreated()
		{
			base.OnDialogCreated();

			GetVM().Database.Changed              += Database_Changed;
			GetVM().RecentlyUsed.ScenesChanged += RecentlyUsed_ScenesChanged;
		}

		protected override void OnDialogClosed()
		{
			base.OnDialogClosed();

			// These removals mirror the subscriptions in OnDialogCreated, so a closed dialog no
			// longer reacts to either event.
			GetVM().Database.Changed              -= Database_Changed;
			GetVM().RecentlyUsed.ScenesChanged -= RecentlyUsed_ScenesChanged;
		}

		protected override void OnDialogShown()
		{
			base.OnDialogShown();

			// Setting the mode to None here does not meet the hide condition in OnUIModeChanged.
			GetVM().Mode.Mode = UIModes.None;

			SyncRecentScenes();
		}

		private NotifyMember<BaseNotify> m_Scene;
	}
}
