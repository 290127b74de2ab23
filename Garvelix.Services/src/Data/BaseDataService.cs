/*
 * Exposes catalog data held by subclasses (content packs, characters, animations, props, textures,
 * sounds and presets) as counts, index-based fetches into native structs, and ID searches, for
 * callers that work by index rather than by object. The usual calling order is GetNum... for the
 * count, then Get...(index, ref native) to fill a struct, with Find... turning an ID into an index
 * (-1 when absent). Find...By...(…, startIndex) walks every match by passing the previous result
 * plus one. Entries that carry a profile string use two steps: ask for the string length, allocate
 * a buffer, then fetch the entry with that buffer so CopyString can write a null-terminated UTF-16
 * copy. The content-pack part compares the available and installed pack lists for install, MD5 and
 * version status, and maps item IDs to pack IDs, with 0 meaning none.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Garvelix.Services.Data.Animation;
using Garvelix.Services.Data.Asset;
using Garvelix.Services.Data.Character;
using Garvelix.Services.Data.ContentPack;
using Garvelix.Services.Data.Preset;
using Garvelix.Services.Data.Prop;

namespace Garvelix.Services.Data
{
    /// <summary>
    /// Subclasses supply every list through abstract properties and do the download and install
    /// work. Besides its two events this class keeps no state, and each method reads the relevant
    /// property again on every call.
    /// </summary>
    public abstract class BaseDataService : IDataService
    {
        #region IDataService implementation

        /// <summary>
        /// Both events start with an empty delegate, so the Raise helpers can invoke them without a
        /// null check even when nobody has subscribed.
        /// </summary>
        public event EventHandler Loaded = delegate { };
        public event EventHandler<ContentPackEventArgs> ContentPackChanged = delegate { };

        /// <summary>
        /// Called by subclasses when their data is ready; the sender is this service and the
        /// arguments carry nothing.
        /// </summary>
        protected void RaiseLoaded()
        {
            Loaded(this, EventArgs.Empty);
        }

        /// <summary>
        /// Lets a subclass tell listeners which pack changed; each call wraps the ID in a new
        /// ContentPackEventArgs.
        /// </summary>
        protected void RaiseContentPackChanged(int packID)
        {
            ContentPackChanged(this, new ContentPackEventArgs(packID));
        }

        public abstract void OnExit();

        /// <summary>
        /// The base version does nothing and raises no Loaded event, so a subclass that cannot
        /// refresh its data needs no override.
        /// </summary>
        public virtual void Reload()
        {
        }

        #endregion IDataService implementation

        #region Content packs

        public abstract ContentPack.Data ContentPackData { get; }
        public abstract List<ContentPack.Pack> InstalledContentPacks { get; }

        /// <summary>
        /// These are the available packs as listed in ContentPackData; the installed set comes
        /// separately from InstalledContentPacks, and the status checks below match the two lists
        /// by pack ID.
        /// </summary>
        public List<ContentPack.Pack> AllContentPacks
        {
            get { return ContentPackData.ContentPacks; }
        }

        public int GetNumContentPacks()
        {
            return AllContentPacks.Count;
        }

        /// <summary>
        /// An index outside 0..Count-1 returns false and leaves outPack as the caller passed it;
        /// otherwise ToNative fills the caller's struct in place. Every other Get... method taking
        /// a ref Native follows this same contract for its own list.
        /// </summary>
        public bool GetContentPack(int index, ref ContentPack.Pack.Native outPack)
        {
            if (index >= 0 && index < AllContentPacks.Count)
            {
                ContentPack.Pack pack = AllContentPacks[index];
                pack.ToNative(ref outPack);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the position of the first pack with this ID in AllContentPacks, or -1; that
        /// position is the index GetContentPack expects.
        /// </summary>
        public int FindContentPack(int packID)
        {
            return AllContentPacks.FindIndex(p => p.ID == packID);
        }

        /// <summary>
        /// Presence in InstalledContentPacks is all that counts here; whether that copy matches the
        /// available one is decided by IsContentPackUpToDate.
        /// </summary>
        public bool IsContentPackInstalled(int packID)
        {
            return InstalledContentPacks.Exists(p => p.ID == packID);
        }

        public abstract bool IsContentPackInstalling(int packID);
        public abstract bool IsContentPackToBeUninstalled(int packID);

        /// <summary>
        /// A pack missing from the available list counts as up to date, since there is nothing to
        /// compare against. A known pack that is not installed is out of date, and otherwise the
        /// MD5 values of the available and installed entries must be equal.
        /// </summary>
        public bool IsContentPackUpToDate(int packID)
        {
            Pack availablePack = AllContentPacks.Find(p => p.ID == packID);
            if (availablePack == null)
            {
                return true;
            }

            Pack installedPack = InstalledContentPacks.Find(p => p.ID == packID);
            if (installedPack == null)
            {
                return false;
            }

            return (availablePack.MD5 == installedPack.MD5);
        }

        /// <summary>
        /// Decides whether this build can take the available pack by comparing Engine.BaseVersion
        /// with the pack's RequiredAppVersion. An unknown pack gives false, and an exact string
        /// match gives true at once without parsing.
        /// </summary>
        public bool IsContentPackUpdateCompatible(int packID)
        {
            Pack availablePack = AllContentPacks.Find(p => p.ID == packID);
            if (availablePack == null)
            {
                return false;
            }

            string currentVersion = Engine.BaseVersion;
            string requiredVersion = availablePack.RequiredAppVersion;
            if (currentVersion == requiredVersion)
            {
                return true;
            }

            int currentMajor, currentMinor, requiredMajor, requiredMinor;
            bool currentExperimental, requiredExperimental;
            if (!Engine.ParseVersion(currentVersion, out currentMajor, out currentMinor, out currentExperimental) ||
                !Engine.ParseVersion(requiredVersion, out requiredMajor, out requiredMinor, out requiredExperimental))
            {
                return false; // Should never happen, but in case it does, err on the safe side
            }

            // A lower major version can never meet the requirement, whatever the minor numbers
            // are.
            if (currentMajor < requiredMajor)
            {
                return false;
            }
            // Worked case: parsed current 2.3 against required 2.5 passes the major test because 2
            // is not below 2, then fails here because 3 < 5, so the result is false. Current 3.0
            // against required 2.9 passes both tests and returns true, because a higher major
            // outranks any minor.
            if (currentMajor == requiredMajor && currentMinor < requiredMinor)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The download and install lifecycle per pack ID is left entirely to the subclass; this
        /// class only reads the resulting lists.
        /// </summary>
        public abstract bool StartContentPackDownload(int packID);
        public abstract int GetContentPackDownloadPercentage(int packID);
        public abstract bool IsContentPackDownloadComplete(int packID);
        public abstract bool IsContentPackDownloadError(int packID);
        public abstract void CancelContentPackDownload(int packID);
        public abstract void EndContentPackDownload(int packID);
        public abstract bool InstallContentPack(int packID);
        public abstract void UninstallContentPack(int packID);
        public abstract void CancelContentPackUninstallation(int packID);

        /// <summary>
        /// Each GetContentPackIDBy... method searches one ContentPackData list for the first entry
        /// with the given item ID and returns its PackID, or 0 when nothing matches.
        /// </summary>
        public int GetContentPackIDByCharacterStyleID(int styleID)
        {
            return GetContentPackIDByItemID(ContentPackData.CharacterStyles, styleID);
        }

        /// <summary>
        /// Character items are keyed by style as well as item ID. The style ID is passed as the
        /// owner, so the same item ID under another style does not match.
        /// </summary>
        public int GetContentPackIDByCharacterItemID(int styleID, int itemID)
        {
            return GetContentPackIDByItemIDAndOwnerID(ContentPackData.CharacterItems, itemID, styleID);
        }

        public int GetContentPackIDByPropItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.Props, itemID);
        }

        public int GetContentPackIDByBackdropItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.Backdrops, itemID);
        }

        public int GetContentPackIDByLightItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.Lights, itemID);
        }

        public int GetContentPackIDByEffectItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.Effects, itemID);
        }

        public int GetContentPackIDByPresetItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.Presets, itemID);
        }

        public int GetContentPackIDByPresetSceneItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.PresetScenes, itemID);
        }

        public int GetContentPackIDByTextureItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.Textures, itemID);
        }

        public int GetContentPackIDBySoundEffectItemID(int itemID)
        {
            return GetContentPackIDByItemID(ContentPackData.SoundEffects, itemID);
        }

        #endregion Content packs

        #region Characters

        /// <summary>
        /// An index obtained from a Find method stays meaningful only while the subclass keeps
        /// returning the same list contents, since nothing here caches positions.
        /// </summary>
        public abstract List<Character.Style> CharacterStyles { get; }
        public abstract List<Character.DefaultProfile> CharacterDefaultProfiles { get; }
        public abstract List<AnimationButton> CharacterAnimationButtons { get; }
        public abstract List<ItemCategory> CharacterItemCategories { get; }
        public abstract List<Character.Item> CharacterItems { get; }
        public abstract List<ItemProfile> CharacterItemProfiles { get; }
        public abstract List<ItemMesh> CharacterItemMeshes { get; }
        public abstract List<ItemGroup> CharacterItemGroups { get; }

        /// <summary>
        /// The counts here bound the indexes accepted by the matching Get methods; an empty list
        /// gives 0, and every Get call then returns false.
        /// </summary>
        public int GetNumCharacterStyles()
        {
            return CharacterStyles.Count;
        }

        public bool GetCharacterStyle(int index, ref Character.Style.Native outStyle)
        {
            if (index >= 0 && index < CharacterStyles.Count)
            {
                Character.Style style = CharacterStyles[index];
                style.ToNative(ref outStyle);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first style with the ID, or -1; with duplicate IDs, later entries are never
        /// returned.
        /// </summary>
        public int FindCharacterStyle(int styleID)
        {
            return CharacterStyles.FindIndex(s => s.ID == styleID);
        }

        public int GetNumCharacterDefaultProfiles()
        {
            return CharacterDefaultProfiles.Count;
        }

        /// <summary>
        /// This is step one of a two-step string fetch. It returns the length of the profile data
        /// that GetCharacterDefaultProfile copies, or -1 for a bad index. The caller should
        /// allocate that length plus one char for the terminator; a 40-char profile needs a 41-char
        /// buffer, and passing 40 would drop the last char.
        /// </summary>
        public int GetCharacterDefaultProfileStringLength(int index)
        {
            if (index >= 0 && index < CharacterDefaultProfiles.Count)
            {
                Character.DefaultProfile defaultProfile = CharacterDefaultProfiles[index];
                return defaultProfile.Profile.Data.Length;
            }
            return -1;
        }

        /// <summary>
        /// Fills outProfile first, then copies the text only when maxProfileStringLength is
        /// positive, so a caller can pass 0 and skip the copy to fetch the struct alone. With a
        /// positive size, outProfileString must point to at least that many writable chars.
        /// </summary>
        public bool GetCharacterDefaultProfile(int index, ref Character.DefaultProfile.Native outProfile, IntPtr outProfileString, int maxProfileStringLength)
        {
            if (index >= 0 && index < CharacterDefaultProfiles.Count)
            {
                Character.DefaultProfile defaultProfile = CharacterDefaultProfiles[index];
                defaultProfile.ToNative(ref outProfile);
                if (maxProfileStringLength > 0)
                {
                    CopyString(defaultProfile.Profile.Data, outProfileString, maxProfileStringLength);
                }
                return true;
            }
            return false;
        }

        public int FindCharacterDefaultProfile(int profileID)
        {
            return CharacterDefaultProfiles.FindIndex(p => p.ID == profileID);
        }

        /// <summary>
        /// To visit every match, start at 0 and pass the last result plus one until -1 comes back.
        /// List.FindIndex throws ArgumentOutOfRangeException for a startIndex below 0 or above
        /// Count, while a startIndex equal to Count simply returns -1.
        /// </summary>
        public int FindCharacterDefaultProfileByStyleID(int styleID, int startIndex)
        {
            return CharacterDefaultProfiles.FindIndex(startIndex, p => p.StyleID == styleID);
        }

        public int GetNumCharacterAnimationButtons()
        {
            return CharacterAnimationButtons.Count;
        }

        public bool GetCharacterAnimationButton(int index, ref AnimationButton.Native outButton)
        {
            if (index >= 0 && index < CharacterAnimationButtons.Count)
            {
                AnimationButton button = CharacterAnimationButtons[index];
                button.ToNative(ref outButton);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same startIndex walk, matching on skeleton ID.
        /// </summary>
        public int FindCharacterAnimationButtonBySkeletonID(int skeletonID, int startIndex)
        {
            return CharacterAnimationButtons.FindIndex(startIndex, b => b.SkeletonID == skeletonID);
        }

        public int GetNumCharacterItemCategories()
        {
            return CharacterItemCategories.Count;
        }

        public bool GetCharacterItemCategory(int index, ref ItemCategory.Native outCategory)
        {
            if (index >= 0 && index < CharacterItemCategories.Count)
            {
                ItemCategory itemCategory = CharacterItemCategories[index];
                itemCategory.ToNative(ref outCategory);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A category matches only when both the style and category IDs agree, so equal category
        /// IDs under different styles are separate entries.
        /// </summary>
        public int FindCharacterItemCategory(int styleID, int categoryID)
        {
            return CharacterItemCategories.FindIndex(c => c.StyleID == styleID && c.ID == categoryID);
        }

        public int FindCharacterItemCategoryByStyleID(int styleID, int startIndex)
        {
            // Walks every category of one style using the startIndex pattern.
            return CharacterItemCategories.FindIndex(startIndex, c => c.StyleID == styleID);
        }

        public int GetNumCharacterItems()
        {
            return CharacterItems.Count;
        }

        public bool GetCharacterItem(int index, ref Character.Item.Native outItem)
        {
            if (index >= 0 && index < CharacterItems.Count)
            {
                Character.Item item = CharacterItems[index];
                item.ToNative(ref outItem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like categories, items are identified by the pair of style and item ID.
        /// </summary>
        public int FindCharacterItem(int styleID, int itemID)
        {
            return CharacterItems.FindIndex(i => i.StyleID == styleID && i.ID == itemID);
        }

        public int FindCharacterItemByCategoryID(int styleID, int categoryID, int startIndex)
        {
            // Matches items that belong to both the style and the category, visited in list order
            // with the startIndex pattern.
            return CharacterItems.FindIndex(startIndex, i => i.StyleID == styleID && i.CategoryID == categoryID);
        }

        public int GetNumCharacterItemProfiles()
        {
            return CharacterItemProfiles.Count;
        }

        /// <summary>
        /// Returns Profile.Length, or -1 for a bad index; GetCharacterItemProfile copies
        /// Profile.Data, so size the buffer from this value plus one for the terminator.
        /// </summary>
        public int GetCharacterItemProfileStringLength(int index)
        {
            if (index >= 0 && index < CharacterItemProfiles.Count)
            {
                Character.ItemProfile itemProfile = CharacterItemProfiles[index];
                return itemProfile.Profile.Length;
            }
            return -1;
        }

        /// <summary>
        /// Follows the same size rule as GetCharacterDefaultProfile: a size of 0 or less fills only
        /// outProfile, and a positive size copies at most size - 1 chars plus '\0'.
        /// </summary>
        public bool GetCharacterItemProfile(int index, ref ItemProfile.Native outProfile, IntPtr outProfileString, int maxProfileStringLength)
        {
            if (index >= 0 && index < CharacterItemProfiles.Count)
            {
                Character.ItemProfile itemProfile = CharacterItemProfiles[index];
                itemProfile.ToNative(ref outProfile);
                if (maxProfileStringLength > 0)
                {
                    CopyString(itemProfile.Profile.Data, outProfileString, maxProfileStringLength);
                }
                return true;
            }
            return false;
        }

        public int FindCharacterItemProfile(int profileID)
        {
            // Each profile's ItemID field is compared with the value passed in.
            return CharacterItemProfiles.FindIndex(p => p.ItemID == profileID);
        }

        public int GetNumCharacterItemMeshes()
        {
            return CharacterItemMeshes.Count;
        }

        public bool GetCharacterItemMesh(int index, ref ItemMesh.Native outMesh)
        {
            if (index >= 0 && index < CharacterItemMeshes.Count)
            {
                ItemMesh mesh = CharacterItemMeshes[index];
                mesh.ToNative(ref outMesh);
                return true;
            }
            return false;
        }

        public int FindCharacterItemMesh(int meshID)
        {
            return CharacterItemMeshes.FindIndex(m => m.ID == meshID);
        }

        public int GetNumCharacterItemGroups()
        {
            return CharacterItemGroups.Count;
        }

        public bool GetCharacterItemGroup(int index, ref ItemGroup.Native outGroup)
        {
            if (index >= 0 && index < CharacterItemGroups.Count)
            {
                ItemGroup group = CharacterItemGroups[index];
                group.ToNative(ref outGroup);
                return true;
            }
            return false;
        }

        /// <summary>
        /// One item can have several group entries, which are walked with the startIndex pattern.
        /// FindCharacterItemGroupByGroupID below returns only the first entry for a group ID.
        /// </summary>
        public int FindCharacterItemGroupByItemID(int itemID, int startIndex)
        {
            return CharacterItemGroups.FindIndex(startIndex, g => g.ItemID == itemID);
        }

        public int FindCharacterItemGroupByGroupID(int groupID)
        {
            return CharacterItemGroups.FindIndex(g => g.GroupID == groupID);
        }

        #endregion Characters

        #region Animations

        /// <summary>
        /// Animation lists come from the subclass; categories, items and details are linked by ID
        /// fields, and states and moods are also linked to skeletons.
        /// </summary>
        public abstract List<Animation.Category> AnimationCategories { get; }
        public abstract List<Animation.Item> AnimationItems { get; }
        public abstract List<Animation.State> AnimationStates { get; }
        public abstract List<Animation.KeepAliveState> AnimationKeepAliveStates { get; }
        public abstract List<ItemDetail> AnimationItemDetails { get; }
        public abstract List<Animation.Mood> AnimationMoods { get; }

        public int GetNumAnimationCategories()
        {
            return AnimationCategories.Count;
        }

        public bool GetAnimationCategory(int index, ref Animation.Category.Native outCategory)
        {
            if (index >= 0 && index < AnimationCategories.Count)
            {
                Animation.Category category = AnimationCategories[index];
                category.ToNative(ref outCategory);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first category with the ID, or -1 when none matches.
        /// </summary>
        public int FindAnimationCategory(int categoryID)
        {
            return AnimationCategories.FindIndex(c => c.ID == categoryID);
        }

        public int GetNumAnimationItems()
        {
            return AnimationItems.Count;
        }

        public bool GetAnimationItem(int index, ref Animation.Item.Native outAnimation)
        {
            if (index >= 0 && index < AnimationItems.Count)
            {
                Animation.Item animation = AnimationItems[index];
                animation.ToNative(ref outAnimation);
                return true;
            }
            return false;
        }

        public int FindAnimationItem(int itemID)
        {
            return AnimationItems.FindIndex(a => a.ID == itemID);
        }

        public int FindAnimationItemByCategoryID(int categoryID, int startIndex)
        {
            // Lists every animation of a category by repeated calls, each starting after the
            // previous hit.
            return AnimationItems.FindIndex(startIndex, a => a.CategoryID == categoryID);
        }

        public int GetNumAnimationStates()
        {
            return AnimationStates.Count;
        }

        public bool GetAnimationState(int index, ref Animation.State.Native outState)
        {
            if (index >= 0 && index < AnimationStates.Count)
            {
                Animation.State state = AnimationStates[index];
                state.ToNative(ref outState);
                return true;
            }
            return false;
        }

        public int FindAnimationState(int stateID)
        {
            return AnimationStates.FindIndex(s => s.ID == stateID);
        }

        public int FindAnimationStateBySkeletonID(int skeletonID, int startIndex)
        {
            // States of one skeleton are found in list order, with the same startIndex rules as
            // the other walks.
            return AnimationStates.FindIndex(startIndex, s => s.SkeletonID == skeletonID);
        }

        public int GetNumAnimationKeepAliveStates()
        {
            return AnimationKeepAliveStates.Count;
        }

        public bool GetAnimationKeepAliveState(int index, ref Animation.KeepAliveState.Native outKeepAlive)
        {
            if (index >= 0 && index < AnimationKeepAliveStates.Count)
            {
                Animation.KeepAliveState keepAlive = AnimationKeepAliveStates[index];
                keepAlive.ToNative(ref outKeepAlive);
                return true;
            }
            return false;
        }

        public int FindAnimationKeepAliveState(int moodID, int stateID)
        {
            // An entry is found only when both its mood and its state match. The arguments come
            // mood first, which is the reverse of the order compared inside the lambda.
            return AnimationKeepAliveStates.FindIndex(s => s.StateID == stateID && s.MoodID == moodID);
        }

        public int GetNumAnimationItemDetails()
        {
            return AnimationItemDetails.Count;
        }

        public bool GetAnimationItemDetail(int index, ref ItemDetail.Native outDetail)
        {
            if (index >= 0 && index < AnimationItemDetails.Count)
            {
                ItemDetail detail = AnimationItemDetails[index];
                detail.ToNative(ref outDetail);
                return true;
            }
            return false;
        }

        public int FindAnimationItemDetail(int detailID)
        {
            return AnimationItemDetails.FindIndex(d => d.ID == detailID);
        }

        public int FindAnimationItemDetailByItemID(int itemID, int startIndex)
        {
            // Details link to an animation through their AnimationID field, so this walks all
            // details of one animation.
            return AnimationItemDetails.FindIndex(startIndex, d => d.AnimationID == itemID);
        }

        public int GetNumAnimationMoods()
        {
            return AnimationMoods.Count;
        }

        public bool GetAnimationMood(int index, ref Animation.Mood.Native outMood)
        {
            if (index >= 0 && index < AnimationMoods.Count)
            {
                Animation.Mood mood = AnimationMoods[index];
                mood.ToNative(ref outMood);
                return true;
            }
            return false;
        }

        public int FindAnimationMood(int moodID)
        {
            return AnimationMoods.FindIndex(m => m.ID == moodID);
        }

        public int FindAnimationMoodBySkeletonID(int skeletonID, int startIndex)
        {
            // Walks the moods available to a skeleton with the startIndex pattern.
            return AnimationMoods.FindIndex(startIndex, m => m.SkeletonID == skeletonID);
        }

        #endregion Animations

        #region Props

        /// <summary>
        /// Backdrops, lights and effects reuse Prop.Item and the same length, fetch and find
        /// methods as props, each over its own list, so an ID is looked up only in the list its
        /// method names.
        /// </summary>
        public abstract List<Prop.Category> PropCategories { get; }
        public abstract List<Prop.Item> PropItems { get; }
        public abstract List<CategoryItemLink> PropCategoryItemLinks { get; }
        public abstract List<Prop.Item> BackdropItems { get; }
        public abstract List<Prop.Item> LightItems { get; }
        public abstract List<Prop.Item> EffectItems { get; }

        public int GetNumPropCategories()
        {
            return PropCategories.Count;
        }

        public bool GetPropCategory(int index, ref Prop.Category.Native outCategory)
        {
            if (index >= 0 && index < PropCategories.Count)
            {
                Prop.Category category = PropCategories[index];
                category.ToNative(ref outCategory);
                return true;
            }
            return false;
        }

        public int FindPropCategory(int categoryID)
        {
            return PropCategories.FindIndex(c => c.ID == categoryID);
        }

        public int GetNumPropItems()
        {
            return PropItems.Count;
        }

        /// <summary>
        /// Reports DefaultProfile.Length, or -1 for a bad index; GetPropItem copies
        /// DefaultProfile.Data into the caller's buffer.
        /// </summary>
        public int GetPropItemProfileStringLength(int index)
        {
            if (index >= 0 && index < PropItems.Count)
            {
                Prop.Item item = PropItems[index];
                return item.DefaultProfile.Length;
            }
            return -1;
        }

        /// <summary>
        /// With maxProfileStringLength 0 or less only outItem is filled. Otherwise the default
        /// profile is copied, cut to maxProfileStringLength - 1 chars and followed by a terminator.
        /// </summary>
        public bool GetPropItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength)
        {
            if (index >= 0 && index < PropItems.Count)
            {
                Prop.Item item = PropItems[index];
                item.ToNative(ref outItem);
                if (maxProfileStringLength > 0)
                {
                    CopyString(item.DefaultProfile.Data, outProfileString, maxProfileStringLength);
                }
                return true;
            }
            return false;
        }

        public int FindPropItem(int itemID)
        {
            return PropItems.FindIndex(i => i.ID == itemID);
        }

        public int GetNumPropCategoryItemLinks()
        {
            return PropCategoryItemLinks.Count;
        }

        /// <summary>
        /// Each link entry pairs a category ID with an item ID; it is the only place here that
        /// connects props to categories.
        /// </summary>
        public bool GetPropCategoryItemLink(int index, ref CategoryItemLink.Native outLink)
        {
            if (index >= 0 && index < PropCategoryItemLinks.Count)
            {
                CategoryItemLink link = PropCategoryItemLinks[index];
                link.ToNative(ref outLink);
                return true;
            }
            return false;
        }

        public int FindPropCategoryItemLinkByCategoryID(int categoryID, int startIndex)
        {
            // Walks from a category to its links, and so to its items, with the startIndex
            // pattern.
            return PropCategoryItemLinks.FindIndex(startIndex, l => l.CategoryID == categoryID);
        }

        public int FindPropCategoryItemLinkByItemID(int itemID, int startIndex)
        {
            // Walks from an item to the categories that list it, using the same pattern.
            return PropCategoryItemLinks.FindIndex(startIndex, l => l.ItemID == itemID);
        }

        public int GetNumBackdropItems()
        {
            return BackdropItems.Count;
        }

        /// <summary>
        /// Backdrop strings are sized like prop strings: this value plus one char for the
        /// terminator.
        /// </summary>
        public int GetBackdropItemProfileStringLength(int index)
        {
            if (index >= 0 && index < BackdropItems.Count)
            {
                Prop.Item item = BackdropItems[index];
                return item.DefaultProfile.Length;
            }
            return -1;
        }

        /// <summary>
        /// Has the same contract as GetPropItem, over BackdropItems.
        /// </summary>
        public bool GetBackdropItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength)
        {
            if (index >= 0 && index < BackdropItems.Count)
            {
                Prop.Item item = BackdropItems[index];
                item.ToNative(ref outItem);
                if (maxProfileStringLength > 0)
                {
                    CopyString(item.DefaultProfile.Data, outProfileString, maxProfileStringLength);
                }
                return true;
            }
            return false;
        }

        public int FindBackdropItem(int itemID)
        {
            return BackdropItems.FindIndex(i => i.ID == itemID);
        }

        public int GetNumLightItems()
        {
            return LightItems.Count;
        }

        /// <summary>
        /// Returns -1 for an index outside LightItems, matching the other length methods.
        /// </summary>
        public int GetLightItemProfileStringLength(int index)
        {
            if (index >= 0 && index < LightItems.Count)
            {
                Prop.Item item = LightItems[index];
                return item.DefaultProfile.Length;
            }
            return -1;
        }

        /// <summary>
        /// Has the same contract as GetPropItem, over LightItems.
        /// </summary>
        public bool GetLightItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength)
        {
            if (index >= 0 && index < LightItems.Count)
            {
                Prop.Item item = LightItems[index];
                item.ToNative(ref outItem);
                if (maxProfileStringLength > 0)
                {
                    CopyString(item.DefaultProfile.Data, outProfileString, maxProfileStringLength);
                }
                return true;
            }
            return false;
        }

        public int FindLightItem(int itemID)
        {
            return LightItems.FindIndex(i => i.ID == itemID);
        }

        public int GetNumEffectItems()
        {
            return EffectItems.Count;
        }

        public int GetEffectItemProfileStringLength(int index)
        {
            if (index >= 0 && index < EffectItems.Count)
            {
                Prop.Item item = EffectItems[index];
                return item.DefaultProfile.Length;
            }
            return -1;
        }

        /// <summary>
        /// Has the same contract as GetPropItem, over EffectItems.
        /// </summary>
        public bool GetEffectItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength)
        {
            if (index >= 0 && index < EffectItems.Count)
            {
                Prop.Item item = EffectItems[index];
                item.ToNative(ref outItem);
                if (maxProfileStringLength > 0)
                {
                    CopyString(item.DefaultProfile.Data, outProfileString, maxProfileStringLength);
                }
                return true;
            }
            return false;
        }

        public int FindEffectItem(int itemID)
        {
            return EffectItems.FindIndex(i => i.ID == itemID);
        }
        #endregion Props

        #region Assets

        /// <summary>
        /// Texture and sound lists are each split into categories and items, with items pointing at
        /// categories through CategoryID.
        /// </summary>
        public abstract List<TextureCategory> TextureCategories { get; }
        public abstract List<TextureItem> TextureItems { get; }
        public abstract List<SoundCategory> SoundCategories { get; }
        public abstract List<SoundItem> SoundItems { get; }

        public int GetNumTextureCategories()
        {
            return TextureCategories.Count;
        }

        public bool GetTextureCategory(int index, ref TextureCategory.Native outCategory)
        {
            if (index >= 0 && index < TextureCategories.Count)
            {
                TextureCategory category = TextureCategories[index];
                category.ToNative(ref outCategory);
                return true;
            }
            return false;
        }

        public int FindTextureCategory(int categoryID)
        {
            return TextureCategories.FindIndex(c => c.ID == categoryID);
        }

        public int GetNumTextureItems()
        {
            return TextureItems.Count;
        }

        public bool GetTextureItem(int index, ref TextureItem.Native outTexture)
        {
            if (index >= 0 && index < TextureItems.Count)
            {
                TextureItem texture = TextureItems[index];
                texture.ToNative(ref outTexture);
                return true;
            }
            return false;
        }

        public int FindTextureItem(int textureID)
        {
            return TextureItems.FindIndex(i => i.ID == textureID);
        }

        public int FindTextureItemByLocation(string location)
        {
            // The match ignores case through string.Compare with ignoreCase true, and the first
            // match is returned. A null location matches only items whose Location is also null.
            return TextureItems.FindIndex(i => string.Compare(i.Location, location, true) == 0);
        }

        public int FindTextureItemByCategoryID(int categoryID, int startIndex)
        {
            // Walks the textures of one category with the startIndex pattern.
            return TextureItems.FindIndex(startIndex, i => i.CategoryID == categoryID);
        }

        /// <summary>
        /// Scans every sound item and resolves its category with FindSoundCategory, which is a
        /// linear search each time, so the cost grows with items times categories. Items whose
        /// category ID is missing from SoundCategories are skipped. The first item whose category
        /// Type equals audioTypeID returns true, and an empty SoundItems list gives false.
        /// </summary>
        public bool IsSoundAvailable(byte audioTypeID)
        {
            foreach (SoundItem soundItem in SoundItems)
            {
                int categoryIndex = FindSoundCategory(soundItem.CategoryID);
                if (categoryIndex >= 0 && SoundCategories[categoryIndex].Type == audioTypeID)
                {
                    return true;
                }
            }
            return false;
        }

        public int GetNumSoundCategories()
        {
            return SoundCategories.Count;
        }

        public bool GetSoundCategory(int index, ref SoundCategory.Native outCategory)
        {
            if (index >= 0 && index < SoundCategories.Count)
            {
                SoundCategory category = SoundCategories[index];
                category.ToNative(ref outCategory);
                return true;
            }
            return false;
        }

        public int FindSoundCategory(int categoryID)
        {
            // Returns the first category with the ID, or -1; IsSoundAvailable relies on -1 to skip
            // unknown categories.
            return SoundCategories.FindIndex(c => c.ID == categoryID);
        }

        public int GetNumSoundItems()
        {
            return SoundItems.Count;
        }

        public bool GetSoundItem(int index, ref SoundItem.Native outSound)
        {
            if (index >= 0 && index < SoundItems.Count)
            {
                SoundItem sound = SoundItems[index];
                sound.ToNative(ref outSound);
                return true;
            }
            return false;
        }

        public int FindSoundItem(int itemID)
        {
            return SoundItems.FindIndex(i => i.ID == itemID);
        }

        public int FindSoundItemByLocation(string location)
        {
            // Matches Location ignoring case, first match wins, the same as
            // FindTextureItemByLocation.
            return SoundItems.FindIndex(i => string.Compare(i.Location, location, true) == 0);
        }

        public int FindSoundItemByCategoryID(int categoryID, int startIndex)
        {
            return SoundItems.FindIndex(startIndex, i => i.CategoryID == categoryID);
        }
        #endregion Assets

        #region Presets

        /// <summary>
        /// Preset items carry a profile string fetched in two steps; scene categories and scene
        /// items follow the plain index pattern.
        /// </summary>
        public abstract List<Preset.Item> PresetItems { get; }
        public abstract List<SceneCategory> PresetSceneCategories { get; }
        public abstract List<SceneItem> PresetSceneItems { get; }

        public int GetNumPresetItems()
        {
            return PresetItems.Count;
        }

        /// <summary>
        /// Returns Profile.Length, or -1 for a bad index; GetPresetItem copies Profile.Data, so
        /// allocate this length plus one.
        /// </summary>
        public int GetPresetItemProfileStringLength(int index)
        {
            if (index >= 0 && index < PresetItems.Count)
            {
                Preset.Item item = PresetItems[index];
                return item.Profile.Length;
            }
            return -1;
        }

        /// <summary>
        /// Fills outPreset, then copies the profile text only for a positive
        /// maxProfileStringLength, cut to that size minus one plus '\0'.
        /// </summary>
        public bool GetPresetItem(int index, ref Preset.Item.Native outPreset, IntPtr outProfileString, int maxProfileStringLength)
        {
            if (index >= 0 && index < PresetItems.Count)
            {
                Preset.Item item = PresetItems[index];
                item.ToNative(ref outPreset);
                if (maxProfileStringLength > 0)
                {
                    CopyString(item.Profile.Data, outProfileString, maxProfileStringLength);
                }
                return true;
            }
            return false;
        }

        public int FindPresetItem(int itemID)
        {
            return PresetItems.FindIndex(i => i.ID == itemID);
        }

        public int GetNumPresetSceneCategories()
        {
            return PresetSceneCategories.Count;
        }

        public bool GetPresetSceneCategory(int index, ref SceneCategory.Native outCategory)
        {
            if (index >= 0 && index < PresetSceneCategories.Count)
            {
                SceneCategory category = PresetSceneCategories[index];
                category.ToNative(ref outCategory);
                return true;
            }
            return false;
        }

        public int FindPresetSceneCategory(int categoryID)
        {
            return PresetSceneCategories.FindIndex(c => c.ID == categoryID);
        }

        public int GetNumPresetSceneItems()
        {
            return PresetSceneItems.Count;
        }

        public bool GetPresetSceneItem(int index, ref SceneItem.Native outScene)
        {
            if (index >= 0 && index < PresetSceneItems.Count)
            {
                SceneItem scene = PresetSceneItems[index];
                scene.ToNative(ref outScene);
                return true;
            }
            return false;
        }

        public int FindPresetSceneItem(int itemID)
        {
            return PresetSceneItems.FindIndex(i => i.ID == itemID);
        }

        public int FindPresetSceneItemByLocation(string location)
        {
            // The location argument is compared with each scene's Filename, ignoring case; the
            // first match wins.
            return PresetSceneItems.FindIndex(i => string.Compare(i.Filename, location, true) == 0);
        }

        public int FindPresetSceneItemByCategoryID(int categoryID, int startIndex)
        {
            // Walks the scenes of one category with the startIndex pattern.
            return PresetSceneItems.FindIndex(startIndex, i => i.CategoryID == categoryID);
        }
        #endregion Presets

        #region Helpers

        /// <summary>
        /// A generic bounds check that also accepts a null list. On any failure, item becomes
        /// default(T) (null for reference types) and the method returns false.
        /// </summary>
        private bool GetItem<T>(int index, List<T> items, out T item)
        {
            if (items != null && index >= 0 && index < items.Count)
            {
                item = items[index];
                return true;
            }

            item = default(T);
            return false;
        }

        /// <summary>
        /// Shared by the GetContentPackIDBy... methods: List.Find returns the first entry with the
        /// ID or null, and null maps to pack ID 0.
        /// </summary>
        private int GetContentPackIDByItemID(List<ContentPack.Item> items, int itemID)
        {
            ContentPack.Item item = items.Find(i => i.ID == itemID);
            return (item != null ? item.PackID : 0);
        }

        /// <summary>
        /// Works like GetContentPackIDByItemID, but an entry matches only when both its ID and its
        /// OwnerID agree.
        /// </summary>
        private int GetContentPackIDByItemIDAndOwnerID(List<ContentPack.Item> items, int itemID, int ownerID)
        {
            ContentPack.Item item = items.Find(i => i.ID == itemID && i.OwnerID == ownerID);
            return (item != null ? item.PackID : 0);
        }

        /// <summary>
        /// Writes UTF-16 chars, not bytes, so dest must point to at least destLength writable chars
        /// (2 * destLength bytes). destLength must be at least 1, because the terminator is written
        /// even when no chars are copied; every caller here checks for a positive size first.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase")]
        private unsafe void CopyString(string source, IntPtr dest, int destLength)
        {
            char* p = (char*)dest.ToPointer();
            // Example: a 10-char source with destLength 4 copies 3 chars and puts '\0' in the
            // fourth slot, and destLength 1 writes only the terminator. The result is therefore
            // null-terminated even when it is cut short.
            int length = Math.Min(source.Length, destLength - 1);
            for (int i = 0; i < length; ++i)
            {
                *p++ = source[i];
            }
            *p++ = '\0';
        }

        #endregion Helpers
    }
}
