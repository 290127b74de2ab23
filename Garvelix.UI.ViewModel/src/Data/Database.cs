/*
 * Builds and caches the editor's view-model collections by mapping records from the data service
 * and the website service into view-model objects. These cover character styles and items,
 * animations, props, backdrops, effects, lights, preset and online scenes, sounds and textures.
 * Each collection property builds itself on first read and keeps the result in a field, and
 * several getters read others while building, so one first access can populate a chain; for
 * example, CharacterStyles pulls in the animation sets, which pull in the item details. Licence
 * types and preset icons arrive later through callbacks that update items already handed out. When
 * the licence changes after start-up or a content pack changes, the cached fields are set back to
 * null and Changed is raised, so listeners re-read the properties and cause a fresh build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Garvelix.Services.Api;
using Garvelix.Services.Website;
using Garvelix.UI.Library.Extensions;
using DbServices = Garvelix.Services.Data;

namespace Garvelix.UI.ViewModel.Data
{
	// A database encapsulates all the data sets that are available within the editor.  Parts of the
	// interface can use these sets to populate themselves with the relevant information.

	public class Database : Garvelix.UI.Library.BaseNotify
	{
		/// <summary>
		/// Starts as an empty lambda so it can be invoked without a null check; subscribers cannot
		/// remove this private delegate, so the field never becomes null.
		/// </summary>
		EventHandler m_Changed = new EventHandler((sender, e) => { });

		/// <summary>
		/// Filled only by ApiManager_DeclareContentPack and left alone by both change handlers, so
		/// it keeps every declared pack for the life of the instance.
		/// </summary>
		ObservableCollection<ContentPack> m_ContentPacks = new ObservableCollection<ContentPack>();

		/// <summary>
		/// The content-pack change event of the data service is not hooked here but in
		/// ApiManager_OnInitialise, so content-pack changes raised before initialisation do not
		/// clear the caches.
		/// </summary>
		public Database()
		{
			ApiManager.OnInitialise += ApiManager_OnInitialise;
			ApiManager.DeclareContentPack += ApiManager_DeclareContentPack;
			ApiManager.OnLicenceChanged += ApiManager_OnLicenceChanged;
		}

		#region Character

		#region Data

		/// <summary>
		/// Null means not built yet; the getter fills it on the next read, and the change handlers
		/// set it back to null.
		/// </summary>
		ObservableCollection<CharacterStyle> m_CharacterStyles;

		/// <summary>
		/// One view-model style is built per visible database style. Because each style copies the
		/// animation subsets that belong to it, the first read here also builds AnimationStates,
		/// AnimationMoods, AnimationCategories, AnimationItems and the item details.
		/// </summary>
		public ObservableCollection<CharacterStyle> CharacterStyles
		{
			get
			{
				if (m_CharacterStyles == null)
				{
					m_CharacterStyles = new ObservableCollection<CharacterStyle>();
					// In design mode the empty collection is still stored, so later reads return
					// that same empty set without querying the service.
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						foreach (DbServices.Character.Style dbStyle in DbServices.ServiceManager.Service.CharacterStyles.Where(s => s.IsVisible))
						{
							CharacterStyle vmStyle = new CharacterStyle()
							{
								ID = dbStyle.ID,
								Label = dbStyle.Name,
								Icon = dbStyle.Icon,
							};
							// States and moods are matched on SkeletonID, while categories and
							// items are matched on their StyleID, and all four are compared with
							// the style's AnimationSkeletonID, so a style only lists animations
							// tied to that skeleton value.
							vmStyle.AnimationStates.AddRange(AnimationStates.Where(s => s.SkeletonID == dbStyle.AnimationSkeletonID));
							vmStyle.AnimationMoods.AddRange(AnimationMoods.Where(m => m.SkeletonID == dbStyle.AnimationSkeletonID));
							vmStyle.AnimationCategories.AddRange(AnimationCategories.Where(c => c.StyleID == dbStyle.AnimationSkeletonID));
							vmStyle.AnimationItems.AddRange(AnimationItems.Where(i => i.StyleID == dbStyle.AnimationSkeletonID));
							m_CharacterStyles.Add(vmStyle);

							// vmStyle is declared inside the loop, so each callback captures its
							// own style. The style is already in the collection when the licence
							// type is delivered through NotifyLicenceType.
							ApiManager.GetContentPackLicenceType(dbStyle.ContentPack.ID, (l) =>
								{
									vmStyle.NotifyLicenceType(l);
								});
						}
					}
				}
				return m_CharacterStyles;
			}
		}

		/// <summary>
		/// Not cached: each call builds a new tree of the visible categories for one style. A
		/// category is nested only when its parent is already among the roots built earlier in the
		/// same pass; otherwise it becomes a root. For example, with parent 5 listed before child
		/// 8, 8 goes under 5, but if 8 came first it would be added as a root. A grandchild also
		/// becomes a root, because only the root list is searched.
		/// </summary>
		public ObservableCollection<CharacterItemCategory> GetCharacterItemCategories(int styleID)
		{
			ObservableCollection<CharacterItemCategory> vmRootCategories = new ObservableCollection<CharacterItemCategory>();

			foreach (DbServices.Character.ItemCategory dbCategory in DbServices.ServiceManager.Service.CharacterItemCategories.Where(c => c.StyleID == styleID && c.IsVisible))
			{
				CharacterItemCategory vmCategory = new CharacterItemCategory()
				{
					ID = dbCategory.ID,
					Label = dbCategory.Name,
					StyleID = dbCategory.StyleID,
					NoneItemID = dbCategory.NoneItemID,
					SocketName = dbCategory.SocketName,
				};
				// Items come from the cached CharacterItems, so the same item instances are shared
				// with every other reader of that property.
				vmCategory.AddItems(CharacterItems.Where(i => i.StyleID == dbCategory.StyleID && i.CategoryID == dbCategory.ID));
				// The StyleID condition always holds here, because the query already limits the
				// categories to the requested style; in practice this is a lookup by ID.
				var parentCategory = vmRootCategories.FirstOrDefault(c => c.ID == dbCategory.ParentCategoryID && c.StyleID == dbCategory.StyleID);
				if (parentCategory != null)
				{
					parentCategory.Categories.Add(vmCategory);
					continue;
				}
				else
				{
					vmRootCategories.Add(vmCategory);
				}
			}

			return vmRootCategories;
		}

		ObservableCollection<CharacterItem> m_CharacterItems;

		/// <summary>
		/// Built through the CreateList overload for character items, which resolves each item's
		/// label from its profile and its icon from its mesh.
		/// </summary>
		public ObservableCollection<CharacterItem> CharacterItems
		{
			get
			{
				if (m_CharacterItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_CharacterItems = CreateList(DbServices.ServiceManager.Service.CharacterItems.Where(s => s.IsVisible));
					}
					else
					{
						m_CharacterItems = new ObservableCollection<CharacterItem>();
					}
				}
				return m_CharacterItems;
			}
		}

		#endregion

		#endregion

		#region Animation

		#region Data

		ObservableCollection<AnimationState> m_AnimationStates;
		ObservableCollection<AnimationMood> m_AnimationMoods;
		ObservableCollection<AnimationCategory> m_AnimationCategories;
		ObservableCollection<AnimationItem> m_AnimationItems;
		ObservableCollection<AnimationItemDetail> m_AnimationItemDetails;

		/// <summary>
		/// Maps every state record without a visibility filter, and without the design-mode check
		/// that most other getters here make.
		/// </summary>
		public ObservableCollection<AnimationState> AnimationStates
		{
			get
			{
				if (m_AnimationStates == null)
				{
					m_AnimationStates = new ObservableCollection<AnimationState>();
					foreach (DbServices.Animation.State dbState in DbServices.ServiceManager.Service.AnimationStates)
					{
						AnimationState vmState = new AnimationState()
						{
							ID = dbState.ID,
							Label = dbState.Name,
							Icon = dbState.Icon,
							SkeletonID = dbState.SkeletonID,
						};
						m_AnimationStates.Add(vmState);
					}
				}
				return m_AnimationStates;
			}
		}

		/// <summary>
		/// Each mood receives the AnimationCategories whose MoodID equals its ID, so reading the
		/// moods first builds the categories and, through them, the animation items and their
		/// details.
		/// </summary>
		public ObservableCollection<AnimationMood> AnimationMoods
		{
			get
			{
				if (m_AnimationMoods == null)
				{
					m_AnimationMoods = new ObservableCollection<AnimationMood>();
					foreach (DbServices.Animation.Mood dbMood in DbServices.ServiceManager.Service.AnimationMoods)
					{
						AnimationMood vmMood = new AnimationMood()
						{
							ID = dbMood.ID,
							Label = dbMood.Name,
							Icon = dbMood.IconName,
							SkeletonID = dbMood.SkeletonID,
						};
						foreach (var vmCategory in AnimationCategories.Where(c => c.MoodID == dbMood.ID))
						{
							vmMood.Categories.Add(vmCategory);
						}
						m_AnimationMoods.Add(vmMood);
					}
				}
				return m_AnimationMoods;
			}
		}

		/// <summary>
		/// Builds the visible animation categories and fills each one with the AnimationItems that
		/// match both its StyleID and its ID.
		/// </summary>
		public ObservableCollection<AnimationCategory> AnimationCategories
		{
			get
			{
				if (m_AnimationCategories == null)
				{
					m_AnimationCategories = new ObservableCollection<AnimationCategory>();
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						foreach (DbServices.Animation.Category dbCategory in DbServices.ServiceManager.Service.AnimationCategories.Where(c => c.IsVisible))
						{
							AnimationCategory vmCategory = new AnimationCategory()
							{
								ID = dbCategory.ID,
								Label = dbCategory.Name,
								Icon = dbCategory.Icon,
								StyleID = dbCategory.StyleID,
								MoodID = dbCategory.MoodID,
							};
							if (dbCategory.MoodID != -1)
							{
								var vmMood = DbServices.ServiceManager.Service.AnimationMoods.FirstOrDefault(m => m.ID == dbCategory.MoodID);
							}	
							vmCategory.AddItems(AnimationItems.Where(i => i.StyleID == dbCategory.StyleID && i.CategoryID == dbCategory.ID));
							// Each item takes its category's icon, and this writes to the shared
							// instance in AnimationItems. CreateList gives animation items no icon
							// of their own, so this is where they get one.
							foreach (var vmItem in vmCategory.Items)
							{
								vmItem.Icon = vmCategory.Icon;
							}
							m_AnimationCategories.Add(vmCategory);
						}
					}
				}
				return m_AnimationCategories;
			}
		}

		/// <summary>
		/// Items with a CategoryID of -1 or lower are left out, so only visible, categorised
		/// animations reach this set or any category.
		/// </summary>
		public ObservableCollection<AnimationItem> AnimationItems
		{
			get
			{
				if (m_AnimationItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_AnimationItems = CreateList(DbServices.ServiceManager.Service.AnimationItems.Where(s => s.IsVisible && s.CategoryID > -1));
					}
					else
					{
						m_AnimationItems = new ObservableCollection<AnimationItem>();
					}
				}
				return m_AnimationItems;
			}
		}

		/// <summary>
		/// Mapped without a visibility filter. CreateList for animation items reads this set to
		/// attach details by AnimationID, so it is built whenever AnimationItems is built.
		/// </summary>
		public ObservableCollection<AnimationItemDetail> AnimationDetails
		{
			get
			{
				if (m_AnimationItemDetails == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_AnimationItemDetails = CreateList(DbServices.ServiceManager.Service.AnimationItemDetails);
					}
					else
					{
						m_AnimationItemDetails = new ObservableCollection<AnimationItemDetail>();
					}
				}
				return m_AnimationItemDetails;
			}
		}

        #endregion

        #endregion

        #region Prop

        #region Data

        ObservableCollection<PropCategory> m_PropCategories;
        ObservableCollection<PropItem> m_PropItems;

		/// <summary>
		/// Builds the visible prop category tree. Items are resolved through the category-item link
		/// records against the cached PropItems by ID, so links that point to invisible or absent
		/// items are skipped.
		/// </summary>
		public ObservableCollection<PropCategory> PropCategories
		{
			get
			{
				if (m_PropCategories == null)
				{
					m_PropCategories = new ObservableCollection<PropCategory>();
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						foreach (DbServices.Prop.Category dbCategory in DbServices.ServiceManager.Service.PropCategories.Where(c => c.IsVisible))
						{
							PropCategory vmCategory = new PropCategory()
							{
								ID = dbCategory.ID,
								Label = dbCategory.Name,
							};

							foreach (DbServices.Prop.CategoryItemLink itemCategoryLink in DbServices.ServiceManager.Service.PropCategoryItemLinks.Where(l => l.CategoryID == dbCategory.ID))
							{
								PropItem itemLink = PropItems.FirstOrDefault(i => i.ID == itemCategoryLink.ItemID);
								if (itemLink != null)
								{
									vmCategory.AddItem(itemLink);
								}
							}

							if (dbCategory.ParentCategoryID == -1)
							{
								// This category is a root category, so register it with the view to aid UI navigation etc...
								m_PropCategories.Add(vmCategory);
							}
							else
							{
								// This is actually a sub category, so register this category in the parent category (the
								// parent category is likely to have already declared some items), and items that aren't 
								// in the parent categories, must be added to it.
								Category<PropItem> vmParentCategory = Category<PropItem>.GetCategoryByID(m_PropCategories, dbCategory.ParentCategoryID);
								// When GetCategoryByID finds no registered parent, the
								// sub-category is not added anywhere, and it drops out of the
								// tree.
								if (vmParentCategory != null)
								{
									vmParentCategory.Categories.Add(vmCategory);

									// The parent's items become the union of its own items and its
									// child's, and the Contains check keeps an item from being
									// listed twice. For example, a parent with {1,2} and a child
									// with {2,3} leaves the parent with {1,2,3}.
									foreach (PropItem vmItem in vmCategory.Items)
									{
										if (!vmParentCategory.Items.Contains(vmItem))
										{
											vmParentCategory.AddItem(vmItem);
										}
									}
								}
							}
						}
					}
				}
				return m_PropCategories;
			}
		}

		/// <summary>
		/// Each visible prop is mapped once here, and the categories reuse these instances, so a
		/// licence delivered by the callback shows in every category that holds the item.
		/// </summary>
		public ObservableCollection<PropItem> PropItems
		{
			get
			{
				if (m_PropItems == null)
				{
					m_PropItems = new ObservableCollection<PropItem>();
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						foreach (DbServices.Prop.Item dbItem in DbServices.ServiceManager.Service.PropItems.Where(i => i.IsVisible))
						{
							PropItem vmItem = new PropItem()
							{
								ID = dbItem.ID,
								Label = dbItem.Name,
								Icon = dbItem.Icon,
								CanBeStoodOn = dbItem.CanBeStoodOn,
								FloatsInAir = dbItem.FloatsInAir,
							};
							m_PropItems.Add(vmItem);

							ApiManager.GetContentPackLicenceType(dbItem.ContentPack.ID, (l) =>
							{
								vmItem.NotifyLicenceType(l);
							});
						}
					}
				}
				return m_PropItems;
			}
		}

        #endregion

        #region Online

        ObservableCollection<PropCategory> m_OnlinePropCategories;
		ObservableCollection<PropItem> m_OnlinePropItems;

		/// <summary>
		/// Builds the online prop tree from the unqualified ServiceManager's online categories and
		/// links. Unlike PropCategories, a category whose parent is not found becomes a root. A
		/// child's items are always merged into its parent, but the child is only attached when it
		/// has items.
		/// </summary>
		public ObservableCollection<PropCategory> OnlinePropCategories
		{
			get
			{
				if (m_OnlinePropCategories == null)
				{
					List<PropCategory> vmRootCategories = new List<PropCategory>();
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						foreach (DbServices.Prop.Category dbCategory in ServiceManager.Service.OnlinePropCategories)
						{
							PropCategory vmCategory = new PropCategory()
							{
								ID = dbCategory.ID,
								Label = dbCategory.Name,
							};

							foreach (DbServices.Prop.CategoryItemLink itemCategoryLink in ServiceManager.Service.OnlinePropCategoryItemLinks.Where(l => l.CategoryID == dbCategory.ID))
							{
								PropItem itemLink = OnlinePropItems.FirstOrDefault(i => i.ID == itemCategoryLink.ItemID);
								if (itemLink != null)
								{
									vmCategory.AddItem(itemLink);
								}
							}

							// Parents are searched only among the roots gathered so far in this
							// pass, so a category listed before its parent becomes a root.
							Category<PropItem> vmParentCategory = Category<PropItem>.GetCategoryByID(vmRootCategories, dbCategory.ParentCategoryID);
							if (vmParentCategory != null)
							{
								foreach (PropItem vmItem in vmCategory.Items)
								{
									if (!vmParentCategory.Items.Contains(vmItem))
									{
										vmParentCategory.AddItem(vmItem);
									}
								}

								if (!vmCategory.Items.IsEmpty()) vmParentCategory.Categories.Add(vmCategory);

								continue;
							}
							else
							{
								vmRootCategories.Add(vmCategory);
							}
						}
					}
					// Roots with no items are removed. Children reach a root only together with
					// their items, so any root removed here has no children either.
					vmRootCategories.RemoveAll(c => c.Items.IsEmpty());
					foreach (PropCategory vmCategory in vmRootCategories)
					{
						// A root with exactly one sub-category already holds all of that child's
						// items, so the child is removed and the root shows a flat list. For
						// example, root A {1} with child B {2,3} ends as A {1,2,3} with no
						// sub-categories, while a root with two children keeps both.
						if (vmCategory.Categories.Count == 1)
						{
							vmCategory.Categories.Clear();
						}
					}
					// The roots are sorted by Label, and only this sorted copy is cached; in
					// design mode nothing is added and the cached collection is empty.
					m_OnlinePropCategories = new ObservableCollection<PropCategory>(
						vmRootCategories.OrderBy(c => c.Label));
				}
				return m_OnlinePropCategories;

			}
		}

		/// <summary>
		/// Maps the website's online props to PropItem instances with IsOnline set. No licence
		/// query is made for them, unlike the local props.
		/// </summary>
		public ObservableCollection<PropItem> OnlinePropItems
		{
			get
			{
				if (m_OnlinePropItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_OnlinePropItems = CreateItemList<PropItem>(Garvelix.Services.Website.ServiceManager.Service.OnlinePropItems);

						m_OnlinePropItems = new ObservableCollection<PropItem>();
						foreach (var dbItem in Garvelix.Services.Website.ServiceManager.Service.OnlinePropItems)
						{
							var vmItem = new PropItem()
							{
								ID = dbItem.ID,
								Label = dbItem.Name,
								Icon = dbItem.Icon,
								IsOnline = true,
							};

							m_OnlinePropItems.Add(vmItem);
						}
					}
					else
					{
						m_OnlinePropItems = new ObservableCollection<PropItem>();
					}
				}
				return m_OnlinePropItems;
			}
		}

		#endregion

		#region(v2.3)On

		ObservableCollection<BackdropItem> m_BackdropItems;

		/// <summary>
		/// The backdrop, effect and light sets share the generic CreateItemList, which maps visible
		/// prop-service records into the requested item type.
		/// </summary>
		public ObservableCollection<BackdropItem> BackdropItems
		{
			get
			{
				if (m_BackdropItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_BackdropItems = CreateItemList<BackdropItem>(DbServices.ServiceManager.Service.BackdropItems.Where(i => i.IsVisible));
					}
					else
					{
						m_BackdropItems = new ObservableCollection<BackdropItem>();
					}
				}
				return m_BackdropItems;
			}
		}

		ObservableCollection<EffectItem> m_EffectItems;

		public ObservableCollection<EffectItem> EffectItems
		{
			get
			{
				if (m_EffectItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_EffectItems = CreateItemList<EffectItem>(DbServices.ServiceManager.Service.EffectItems.Where(i => i.IsVisible));
					}
					else
					{
						m_EffectItems = new ObservableCollection<EffectItem>();
					}
				}
				return m_EffectItems;
			}
		}

		ObservableCollection<LightItem> m_LightItems;

		public ObservableCollection<LightItem> LightItems
		{
			get
			{
				if (m_LightItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_LightItems = CreateItemList<LightItem>(DbServices.ServiceManager.Service.LightItems.Where(i => i.IsVisible));
					}
					else
					{
						m_LightItems = new ObservableCollection<LightItem>();
					}
				}
				return m_LightItems;
			}
		}

		#endregion

		#endregion

		#region Set

		#region Data

		ObservableCollection<PresetSceneCategory> m_PresetSceneCategories;
		ObservableCollection<PresetSceneItem> m_PresetSceneItems;
		PresetSceneItem m_EmptyScene;

		/// <summary>
		/// Builds one flat category per visible preset-scene category. Scene records are matched to
		/// the cached PresetSceneItems by ID, and that set already excludes invisible scenes, so
		/// they are skipped here.
		/// </summary>
		public ObservableCollection<PresetSceneCategory> PresetSceneCategories
		{
			get
			{
				if (m_PresetSceneCategories == null)
				{
					m_PresetSceneCategories = new ObservableCollection<PresetSceneCategory>();
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						foreach (DbServices.Preset.SceneCategory dbCategory in DbServices.ServiceManager.Service.PresetSceneCategories.Where(c => c.IsVisible))
						{
							PresetSceneCategory vmCategory = new PresetSceneCategory()
							{
								ID = dbCategory.ID,
								Label = dbCategory.Name,
							};
							m_PresetSceneCategories.Add(vmCategory);

							// Each category starts with EmptyScene, so the empty scene is the
							// first entry of every category. It is one shared instance, the same
							// one that heads PresetSceneItems.
							vmCategory.AddItem(EmptyScene);
							foreach (DbServices.Preset.SceneItem itemCategoryLink in DbServices.ServiceManager.Service.PresetSceneItems.Where(i => i.CategoryID == dbCategory.ID))
							{
								PresetSceneItem vmItem = PresetSceneItems.FirstOrDefault(i => i.ID == itemCategoryLink.ID);
								if (vmItem != null)
								{
									vmCategory.AddItem(vmItem);
								}
							}
						}
					}
				}
				return m_PresetSceneCategories;
			}
		}

		public ObservableCollection<PresetSceneItem> PresetSceneItems
		{
			get
			{
				if (m_PresetSceneItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_PresetSceneItems = new ObservableCollection<PresetSceneItem>();
						// EmptyScene is inserted before the visible database scenes, so it comes
						// first in the list.
						m_PresetSceneItems.Add(EmptyScene);
						foreach (DbServices.Preset.SceneItem dbItem in DbServices.ServiceManager.Service.PresetSceneItems.Where(i => i.IsVisible))
						{
							PresetSceneItem vmItem = new PresetSceneItem()
							{
								ID = dbItem.ID,
								Label = dbItem.Name,
								FileName = dbItem.Filename,
							};
							m_PresetSceneItems.Add(vmItem);

							// Each scene icon is requested at 96 by 96 from the scene file and set
							// when the callback delivers it, so an item can appear before its icon
							// does.
							ApiManager.GetSetTextureID(vmItem.FileName, 96, 96, (texture) =>
							{
								vmItem.Icon = texture;
							});
							ApiManager.GetContentPackLicenceType(dbItem.ContentPack.ID, (l) =>
							{
								vmItem.NotifyLicenceType(l);
							});
						}
					}
					else
					{
						m_PresetSceneItems = new ObservableCollection<PresetSceneItem>();
					}
				}
				return m_PresetSceneItems;
			}
		}

		/// <summary>
		/// Created once per instance. The change handlers never reset it, so its localised label
		/// and its icon keep their first values after a reload.
		/// </summary>
		public PresetSceneItem EmptyScene
		{
			get
			{
				if (m_EmptyScene == null)
				{
					m_EmptyScene = new PresetSceneItem()
					{
						Label = ApiManager.Localise("PresetScene", "LABEL_EMPTY", 4096),
						FileName = "../GarvelixGame/Content/Maps/map_stage_empty.pset",
					};
					ApiManager.GetSetTextureID(m_EmptyScene.FileName, 96, 96, (texture) =>
					{
						m_EmptyScene.Icon = texture;
					});
				}
				return m_EmptyScene;
			}
		}

		#endregion

		#region Online

		ObservableCollection<PresetSceneCategory> m_OnlineSceneCategories;
		ObservableCollection<PresetSceneItem> m_OnlineSceneItems;

		/// <summary>
		/// Follows the same build as OnlinePropCategories, applied to the website's online set
		/// categories and links. Unmatched parents make roots, empty children are not attached,
		/// empty roots are removed, single children are folded into their root, and the roots are
		/// sorted by Label.
		/// </summary>
		public ObservableCollection<PresetSceneCategory> OnlineSceneCategories
		{
			get
			{
				if (m_OnlineSceneCategories == null)
				{
					List<PresetSceneCategory> vmRootCategories = new List<PresetSceneCategory>();
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						foreach (DbServices.Preset.SceneCategory dbCategory in Garvelix.Services.Website.ServiceManager.Service.OnlineSetCategories)
						{
							PresetSceneCategory vmCategory = new PresetSceneCategory()
							{
								ID = dbCategory.ID,
								Label = dbCategory.Name,
							};

							// The links use the prop CategoryItemLink type, and each ItemID is
							// matched against the IDs in OnlineSceneItems.
							foreach (DbServices.Prop.CategoryItemLink itemCategoryLink in Garvelix.Services.Website.ServiceManager.Service.OnlineSetCategoryItemLinks.Where(l => l.CategoryID == dbCategory.ID))
							{
								PresetSceneItem itemLink = OnlineSceneItems.FirstOrDefault(i => i.ID == itemCategoryLink.ItemID);
								if (itemLink != null)
								{
									vmCategory.AddItem(itemLink);
								}
							}

							Category<PresetSceneItem> vmParentCategory = Category<PresetSceneItem>.GetCategoryByID(vmRootCategories, dbCategory.ParentCategoryID);
							if (vmParentCategory != null)
							{
								foreach (PresetSceneItem vmItem in vmCategory.Items)
								{
									if (!vmParentCategory.Items.Contains(vmItem))
									{
										vmParentCategory.AddItem(vmItem);
									}
								}

								if (!vmCategory.Items.IsEmpty()) vmParentCategory.Categories.Add(vmCategory);

								continue;
							}
							else
							{
								vmRootCategories.Add(vmCategory);
							}
						}
					}
					vmRootCategories.RemoveAll(c => c.Items.IsEmpty());
					foreach (PresetSceneCategory vmCategory in vmRootCategories)
					{
						if (vmCategory.Categories.Count == 1)
						{
							vmCategory.Categories.Clear();
						}
					}
					m_OnlineSceneCategories = new ObservableCollection<PresetSceneCategory>(
						vmRootCategories.OrderBy(c => c.Label));
				}
				return m_OnlineSceneCategories;
			}
		}

		/// <summary>
		/// Online scenes keep the icon supplied by the website, use the record's Location as
		/// FileName and have IsOnline set. Unlike local scenes, no texture or licence request is
		/// made for them.
		/// </summary>
		public ObservableCollection<PresetSceneItem> OnlineSceneItems
		{
			get
			{
				if (m_OnlineSceneItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_OnlineSceneItems = new ObservableCollection<PresetSceneItem>();

						foreach (var dbItem in Garvelix.Services.Website.ServiceManager.Service.OnlineSetItems)
						{
							var vmItem = new PresetSceneItem()
							{
								ID = dbItem.ID,
								Label = dbItem.Name,
								IsOnline = true,
								FileName = dbItem.Location,
								Icon = dbItem.Icon,
							};

							m_OnlineSceneItems.Add(vmItem);
						}
					}
					else
					{
						m_OnlineSceneItems = new ObservableCollection<PresetSceneItem>();
					}
				}
				return m_OnlineSceneItems;
			}
		}

		#endregion

		#endregion

		#region Sounds

		#region Data

		ObservableCollection<SoundCategory> m_SoundCategories;
        ObservableCollection<SoundItem> m_SoundItems;

        /// <summary>
        /// Starts with an All category, with ID -1 and selected by default, whose Items is the
        /// SoundItems collection itself, so it lists every visible sound and follows changes to
        /// that collection. The database categories follow, with sub-categories nested as for
        /// props.
        /// </summary>
        public ObservableCollection<SoundCategory> SoundCategories
        {
            get
            {
                if (m_SoundCategories == null)
                {
                    m_SoundCategories = new ObservableCollection<SoundCategory>();
                    if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
                    {
                        var allCategory = new SoundCategory
                        {
                            ID = -1,
                            Label = "All",
                            IsSelected = true,
                            Items = SoundItems,
                        };
                        m_SoundCategories.Add(allCategory);

                        foreach (DbServices.Asset.SoundCategory dbCategory in DbServices.ServiceManager.Service.SoundCategories.Where(c => c.IsVisible))
                        {
                            SoundCategory vmCategory = new SoundCategory()
                            {
                                ID = dbCategory.ID,
                                Label = dbCategory.Name,
                            };

                            // Sounds are linked to categories through the CategoryID on each sound
                            // record. They are resolved to the cached items by Location, not by
                            // ID, so the first visible sound with that Location is used.
                            foreach (DbServices.Asset.SoundItem itemCategoryLink in DbServices.ServiceManager.Service.SoundItems.Where(s => s.CategoryID == dbCategory.ID))
                            {
                                SoundItem itemLink = SoundItems.FirstOrDefault(i => i.Location == itemCategoryLink.Location);
                                if (itemLink != null)
                                {
                                    vmCategory.AddItem(itemLink);
                                }
                            }

                            if (dbCategory.ParentCategoryID == -1)
                            {
                                // This category is a root category, so register it with the view to aid UI navigation etc...
                                m_SoundCategories.Add(vmCategory);
                            }
                            else
                            {
                                // This is actually a sub category, so register this category in the parent category (the
                                // parent category is likely to have already declared some items), and items that aren't 
                                // in the parent categories, must be added to it.
                                Category<SoundItem> vmParentCategory = Category<SoundItem>.GetCategoryByID(m_SoundCategories, dbCategory.ParentCategoryID);
                                // Only categories whose ParentCategoryID is not -1 reach this
                                // lookup, so the parent lookup does not resolve to the All
                                // category.
                                if (vmParentCategory != null)
                                {
                                    vmParentCategory.Categories.Add(vmCategory);

                                    foreach (SoundItem vmItem in vmCategory.Items)
                                    {
                                        if (!vmParentCategory.Items.Contains(vmItem))
                                        {
                                            vmParentCategory.AddItem(vmItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return m_SoundCategories;
            }
        }

        public ObservableCollection<SoundItem> SoundItems
        {
            get
            {
                if (m_SoundItems == null)
                {
                    if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
                    {
                        m_SoundItems = CreateItemList(DbServices.ServiceManager.Service.SoundItems.Where(i => i.IsVisible));
                    }
                    else
                    {
                        m_SoundItems = new ObservableCollection<SoundItem>();
                    }
                }
                return m_SoundItems;
            }
        }

		#endregion

		#endregion

		#region Textures

		#region Data

		ObservableCollection<TextureItem> m_TextureItems;

		/// <summary>
		/// Not cached: every read builds a new collection of new category objects, although the
		/// items inside them come from the cached TextureItems. Categories nest as for props, and a
		/// sub-category whose parent is not yet among the roots is dropped.
		/// </summary>
		public ObservableCollection<TextureCategory> TextureCategories
		{
			get
			{
				ObservableCollection<TextureCategory> vmRootCategories = new ObservableCollection<TextureCategory>();

				if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
				{
					foreach (DbServices.Asset.TextureCategory dbCategory in DbServices.ServiceManager.Service.TextureCategories.Where(c => c.IsVisible))
					{
						TextureCategory vmCategory = new TextureCategory()
						{
							ID = dbCategory.ID,
							Label = dbCategory.Name,
						};

						foreach (DbServices.Asset.TextureItem itemCategoryLink in DbServices.ServiceManager.Service.TextureItems.Where(s => s.CategoryID == dbCategory.ID))
						{
							// Texture items are matched by Location, the same value that
							// CreateItemList copies into each item's Location and Icon.
							TextureItem itemLink = TextureItems.FirstOrDefault(i => i.Location == itemCategoryLink.Location);
							if (itemLink != null)
							{
								vmCategory.AddItem(itemLink);
							}
						}

						if (dbCategory.ParentCategoryID == -1)
						{
							// This category is a root category, so register it with the view to aid UI navigation etc...
							vmRootCategories.Add(vmCategory);
						}
						else
						{
							// This is actually a sub category, so register this category in the parent category (the
							// parent category is likely to have already declared some items), and items that aren't 
							// in the parent categories, must be added to it.
							Category<TextureItem> vmParentCategory = Category<TextureItem>.GetCategoryByID(vmRootCategories, dbCategory.ParentCategoryID);
							if (vmParentCategory != null)
							{
								vmParentCategory.Categories.Add(vmCategory);

								foreach (TextureItem vmItem in vmCategory.Items)
								{
									if (!vmParentCategory.Items.Contains(vmItem))
									{
										vmParentCategory.AddItem(vmItem);
									}
								}
							}
						}
					}
				}
				return vmRootCategories;
			}
		}

		/// <summary>
		/// Cached visible textures. TextureCategories reads this set on every build, so the service
		/// is queried only on the first read after each reset.
		/// </summary>
		public ObservableCollection<TextureItem> TextureItems
		{
			get
			{
				if (m_TextureItems == null)
				{
					if (!Garvelix.UI.Library.Utilities.IsInDesignMode)
					{
						m_TextureItems = CreateItemList(DbServices.ServiceManager.Service.TextureItems.Where(i => i.IsVisible));
					}
					else
					{
						m_TextureItems = new ObservableCollection<TextureItem>();
					}
				}
				return m_TextureItems;
			}
		}

		#region NullTexture

		TextureItem m_NullTexture;

		/// <summary>
		/// A placeholder for no texture, with ID -1 and the TextureManager's empty texture
		/// location. Its Label is set to a localisation key as a plain string. It is built once,
		/// and the change handlers never reset it.
		/// </summary>
		public TextureItem NullTexture
		{
			get
			{
				if (m_NullTexture == null)
				{
					m_NullTexture = new TextureItem()
					{
						ID = -1,
						Location = Garvelix.UI.ViewModel.Media.TextureManager.EmptyTextureID,
						Icon = "/Resources/Empty/Texture.png",
						Label = "[UITexturePickerDialog]LABEL_NONE",
					};
				}
				return m_NullTexture;
			}
		}

		#endregion

		#endregion

		#endregion

		#region Content Packs

		public ObservableCollection<ContentPack> ContentPacks
		{
			get
			{
				return m_ContentPacks;
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Subscribers are combined into m_Changed with a compare-and-swap loop: the new delegate
		/// is stored only if the field still holds the value that was read, and otherwise the loop
		/// retries on the value another thread stored. For example, if two threads add handlers at
		/// once, one CompareExchange returns the other's delegate, and that thread combines onto it
		/// on its next pass.
		/// </summary>
		public event EventHandler Changed
		{
			add { EventHandler prev; EventHandler current = m_Changed; do { prev = current; EventHandler next = (EventHandler)System.Delegate.Combine(prev, value); current = System.Threading.Interlocked.CompareExchange(ref m_Changed, next, prev); } while (current != prev); }
			// Removal uses the same retry loop. The starting no-op delegate is never removed, so
			// the field is never null when invoked.
			remove { EventHandler prev; EventHandler current = m_Changed; do { prev = current; EventHandler next = (EventHandler)System.Delegate.Remove(prev, value); current = System.Threading.Interlocked.CompareExchange(ref m_Changed, next, prev); } while (current != prev); }
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Hooks the data service's content-pack change event. Each raise of OnInitialise adds one
		/// more subscription.
		/// </summary>
		private void ApiManager_OnInitialise()
		{
			DbServices.ServiceManager.Service.ContentPackChanged += Service_ContentPackChanged;
		}

		/// <summary>
		/// Appends one pack per declaration; nothing checks for a pack already declared with the
		/// same ID.
		/// </summary>
		private void ApiManager_DeclareContentPack(int packID, string label, string iconUrl)
		{
			m_ContentPacks.Add(new ContentPack(packID, label, iconUrl));
		}

		/// <summary>
		/// The initial licence notification is ignored. A later change reloads the data service
		/// first, so the getters build from the reloaded data when listeners re-read them after
		/// Changed.
		/// </summary>
		private void ApiManager_OnLicenceChanged(bool initial, LicenceTypeID typeID, string userName, string startDate, string issuedDate, string endDate, string licenceType, string comment)
		{
			if (!initial)
			{
				DbServices.ServiceManager.Service.Reload();

				// EmptyScene, NullTexture and ContentPacks are left in place, and
				// TextureCategories has no cache to reset.
				m_CharacterStyles = null;
				m_CharacterItems = null;
				m_AnimationStates = null;
				m_AnimationMoods = null;
				m_AnimationCategories = null;
				m_AnimationItems = null;
				m_AnimationItemDetails = null;
				m_PropCategories = null;
				m_PropItems = null;
				m_OnlinePropCategories = null;
				m_OnlinePropItems = null;
				m_BackdropItems = null;
				m_LightItems = null;
				m_EffectItems = null;
				m_PresetSceneCategories = null;
				m_PresetSceneItems = null;
				m_OnlineSceneCategories = null;
				m_OnlineSceneItems = null;
				m_SoundCategories = null;
				m_SoundItems = null;
				m_TextureItems = null;

				// Raised only after every cache field is cleared, so a handler that reads any
				// property gets a fresh build.
				m_Changed(this, EventArgs.Empty);
			}
		}

        /// <summary>
        /// Clears the same caches as a later licence change, but does not reload the data service,
        /// and then raises Changed.
        /// </summary>
        void Service_ContentPackChanged(object sender, DbServices.ContentPackEventArgs e)
        {
            m_CharacterStyles = null;
            m_CharacterItems = null;
            m_AnimationStates = null;
            m_AnimationMoods = null;
            m_AnimationCategories = null;
            m_AnimationItems = null;
            m_AnimationItemDetails = null;
            m_PropCategories = null;
            m_PropItems = null;
			m_OnlinePropCategories = null;
			m_OnlinePropItems = null;
			m_BackdropItems = null;
			m_LightItems = null;
			m_EffectItems = null;
            m_PresetSceneCategories = null;
            m_PresetSceneItems = null;
			m_OnlineSceneCategories = null;
			m_OnlineSceneItems = null;
            m_SoundCategories = null;
            m_SoundItems = null;
            m_TextureItems = null;

            m_Changed(this, EventArgs.Empty);
        }
        #endregion

        #region Utilities

        /// <summary>
        /// Label comes from the first profile whose ItemID matches the item, and Icon from the mesh
        /// whose ID equals the item's MeshID. Each item scans both lists. If either lookup finds
        /// nothing, reading Name or Icon throws a NullReferenceException.
        /// </summary>
        private ObservableCollection<CharacterItem> CreateList(IEnumerable<DbServices.Character.Item> dbItems)
        {
            ObservableCollection<CharacterItem> items = new ObservableCollection<CharacterItem>();
            foreach (DbServices.Character.Item dbItem in dbItems)
            {
                DbServices.Character.ItemMesh dbMesh = DbServices.ServiceManager.Service.CharacterItemMeshes.FirstOrDefault(m => m.ID == dbItem.MeshID);
                DbServices.Character.ItemProfile dbProfile = DbServices.ServiceManager.Service.CharacterItemProfiles.FirstOrDefault(p => p.ItemID == dbItem.ID);
                CharacterItem vmItem = new CharacterItem() { ID = dbItem.ID, Label = dbProfile.Name, Icon = dbMesh.Icon, StyleID = dbItem.StyleID, CategoryID = dbItem.CategoryID };
                items.Add(vmItem);
            }
            return items;
        }

        /// <summary>
        /// Attaches to each animation item the AnimationDetails whose AnimationID equals its ID,
        /// which builds the details set on first use. Items get no Icon here; AnimationCategories
        /// assigns it later.
        /// </summary>
        private ObservableCollection<AnimationItem> CreateList(IEnumerable<DbServices.Animation.Item> dbItems)
        {
            ObservableCollection<AnimationItem> items = new ObservableCollection<AnimationItem>();
            foreach (DbServices.Animation.Item dbItem in dbItems)
            {
                AnimationItem vmItem = new AnimationItem() { ID = dbItem.ID, Label = dbItem.Name, StyleID = dbItem.StyleID, CategoryID = dbItem.CategoryID };
                vmItem.Details.AddRange(AnimationDetails.Where(d => d.AnimationID == vmItem.ID));
                items.Add(vmItem);
            }
            return items;
        }

        /// <summary>
        /// A one-to-one mapping of the detail records that keeps ID, AnimationID and StateID.
        /// </summary>
        private ObservableCollection<AnimationItemDetail> CreateList(IEnumerable<DbServices.Animation.ItemDetail> dbDetails)
        {
            ObservableCollection<AnimationItemDetail> details = new ObservableCollection<AnimationItemDetail>();
            foreach (DbServices.Animation.ItemDetail dbDetail in dbDetails)
            {
                details.Add(new AnimationItemDetail() { ID = dbDetail.ID, AnimationID = dbDetail.AnimationID, StateID = dbDetail.StateID });
            }
            return details;
        }

        /// <summary>
        /// Maps prop-service records into any BaseDatabaseItem type with a parameterless
        /// constructor, which is how backdrops, effects and lights share one path. Records without
        /// a content pack get no licence query, so their items keep the licence state the type
        /// starts with.
        /// </summary>
        private ObservableCollection<T> CreateItemList<T>(IEnumerable<DbServices.Prop.Item> dbItems) where T : BaseDatabaseItem, new()
        {
			ObservableCollection<T> vmItems = new ObservableCollection<T>();
            foreach (DbServices.Prop.Item dbItem in dbItems)
            {
                var vmItem = new T()
				{
					ID = dbItem.ID,
					Label = dbItem.Name,
					Icon = dbItem.Icon,
				};

				if (dbItem.ContentPack != null)
				{
					ApiManager.GetContentPackLicenceType(dbItem.ContentPack.ID, (l) =>
					{
						vmItem.NotifyLicenceType(l);
					});
				}

				vmItems.Add(vmItem);
            }
            return vmItems;
        }

        /// <summary>
        /// Sound items copy Location but no icon. The licence query reads ContentPack.ID directly,
        /// so a record with a null ContentPack throws here.
        /// </summary>
        private ObservableCollection<SoundItem> CreateItemList(IEnumerable<DbServices.Asset.SoundItem> dbItems)
        {
			ObservableCollection<SoundItem> vmItems = new ObservableCollection<SoundItem>();
            foreach (DbServices.Asset.SoundItem dbItem in dbItems)
            {
                var vmItem = new SoundItem()
				{
					ID = dbItem.ID,
					Label = dbItem.Name,
					Location = dbItem.Location,
				};
				ApiManager.GetContentPackLicenceType(dbItem.ContentPack.ID, (l) =>
				{
					vmItem.NotifyLicenceType(l);
				});

				vmItems.Add(vmItem);
            }
            return vmItems;
        }

		/// <summary>
		/// Textures use their Location as both Location and Icon. As with sounds, the licence query
		/// reads ContentPack.ID without a null check.
		/// </summary>
		private ObservableCollection<TextureItem> CreateItemList(IEnumerable<DbServices.Asset.TextureItem> dbItems)
		{
			ObservableCollection<TextureItem> vmItems = new ObservableCollection<TextureItem>();
			foreach (DbServices.Asset.TextureItem dbItem in dbItems)
			{
				var vmItem = new TextureItem()
				{
					ID = dbItem.ID,
					Label = dbItem.Name,
					Location = dbItem.Location,
					Icon = dbItem.Location,
				};
				ApiManager.GetContentPackLicenceType(dbItem.ContentPack.ID, (l) =>
				{
					vmItem.NotifyLicenceType(l);
				});

				vmItems.Add(vmItem);
			}
			return vmItems;
		}

        #endregion
    }
}
