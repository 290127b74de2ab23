/*
 * Publishes the loaded content catalogue (content packs, characters, animations, props, backdrops,
 * lights, effects, textures, sounds and presets) and manages content pack download, install and
 * uninstall. Most sections pair a managed List property with a count getter, an indexed getter
 * that fills a ref Native struct and returns bool, and Find methods that return an int from an ID
 * or other key. Searches that take a startIndex let a caller begin a search past the first
 * position, so several matches for the same key can be walked. Reload and OnExit are plain calls,
 * and listeners can subscribe to the Loaded and ContentPackChanged events.
 */
using System;
using System.Collections.Generic;
using Animation = Garvelix.Services.Data.Animation;
using Asset = Garvelix.Services.Data.Asset;
using Character = Garvelix.Services.Data.Character;
using Prop = Garvelix.Services.Data.Prop;
using Preset = Garvelix.Services.Data.Preset;

namespace Garvelix.Services.Data
{
    public interface IDataService
    {
        void OnExit();

        void Reload();


        /// <summary>
        /// Content pack data is exposed in three forms: this ContentPack.Data object, the two Pack
        /// lists below, and the count, index and find accessors.
        /// </summary>
        ContentPack.Data ContentPackData { get; }

        List<ContentPack.Pack> AllContentPacks { get; }

        List<ContentPack.Pack> InstalledContentPacks { get; }


        int GetNumContentPacks();

        /// <summary>
        /// Fills a caller-supplied ContentPack.Pack.Native by ref from an int index; the struct is
        /// not returned, so the bool result is the only success signal.
        /// </summary>
        bool GetContentPack(int index, ref ContentPack.Pack.Native pack);

        int FindContentPack(int packID);


        /// <summary>
        /// These status queries identify a pack by packID, as the install and uninstall calls below
        /// do, not by the index used with GetContentPack.
        /// </summary>
        bool IsContentPackInstalled(int packID);

        bool IsContentPackUpToDate(int packID);

        bool IsContentPackUpdateCompatible(int packID);

        bool IsContentPackInstalling(int packID);

        bool IsContentPackToBeUninstalled(int packID);

        /// <summary>
        /// Starting takes a packID and returns only a bool, while every progress, completion,
        /// error, cancel and end call that follows is keyed by an int downloadID instead.
        /// </summary>
        bool StartContentPackDownload(int packID);


        int  GetContentPackDownloadPercentage(int downloadID);

        bool IsContentPackDownloadComplete(int downloadID);

        bool IsContentPackDownloadError(int downloadID);

        void CancelContentPackDownload(int downloadID);

        void EndContentPackDownload(int downloadID);


        bool InstallContentPack(int packID);

        /// <summary>
        /// Uninstall and its cancellation return void, unlike InstallContentPack, so their outcome
        /// can only be read back through the status queries above.
        /// </summary>
        void UninstallContentPack(int packID);

        void CancelContentPackUninstallation(int packID);


        /// <summary>
        /// These reverse lookups map a content ID back to the int ID of the content pack that holds
        /// it, with one method for each content kind.
        /// </summary>
        int GetContentPackIDByCharacterStyleID(int styleID);

        /// <summary>
        /// Character items need the styleID as well as the itemID, as FindCharacterItem and
        /// FindCharacterItemCategory do, so a character item is named by the pair.
        /// </summary>
        int GetContentPackIDByCharacterItemID(int styleID, int itemID);

        int GetContentPackIDByPropItemID(int itemID);

        int GetContentPackIDByBackdropItemID(int itemID);

        int GetContentPackIDByLightItemID(int itemID);

        int GetContentPackIDByEffectItemID(int itemID);

        int GetContentPackIDByPresetItemID(int itemID);

        int GetContentPackIDByPresetSceneItemID(int itemID);
        
        int GetContentPackIDByTextureItemID(int itemID);

        int GetContentPackIDBySoundEffectItemID(int itemID);


        List<Character.Style> CharacterStyles { get; }

        int GetNumCharacterStyles();

        bool GetCharacterStyle(int index, ref Character.Style.Native outStyle);

        int FindCharacterStyle(int styleID);


        List<Character.DefaultProfile> CharacterDefaultProfiles { get; }

        int  GetNumCharacterDefaultProfiles();

        /// <summary>
        /// Profiles carry a variable-length string outside the Native struct: read its length here
        /// first, then pass a buffer pointer and its capacity to the getter below.
        /// </summary>
        int  GetCharacterDefaultProfileStringLength(int index);

        /// <summary>
        /// outProfileString is a raw pointer to a buffer the caller supplies, and
        /// maxProfileStringLength is its capacity; the same pattern recurs for item profiles and
        /// for prop, backdrop, light, effect and preset items.
        /// </summary>
        bool GetCharacterDefaultProfile(int index, ref Character.DefaultProfile.Native outProfile, IntPtr outProfileString, int maxProfileStringLength);

        int  FindCharacterDefaultProfile(int profileID);

        /// <summary>
        /// Searches by style from startIndex, so passing a position past an earlier result can
        /// reach further profiles for the same style.
        /// </summary>
        int  FindCharacterDefaultProfileByStyleID(int styleID, int startIndex);


        List<Character.AnimationButton> CharacterAnimationButtons { get; }

        int GetNumCharacterAnimationButtons();

        bool GetCharacterAnimationButton(int index, ref Character.AnimationButton.Native outButton);

        /// <summary>
        /// Animation buttons are searched by skeletonID, as animation states and moods are below,
        /// each with a startIndex.
        /// </summary>
        int FindCharacterAnimationButtonBySkeletonID(int skeletonID, int startIndex);


        List<Character.ItemCategory> CharacterItemCategories { get; }

        int GetNumCharacterItemCategories();

        bool GetCharacterItemCategory(int index, ref Character.ItemCategory.Native outCategory);

        int FindCharacterItemCategory(int styleID, int categoryID);

        int FindCharacterItemCategoryByStyleID(int styleID, int startIndex);


        List<Character.Item> CharacterItems { get; }

        int GetNumCharacterItems();

        bool GetCharacterItem(int index, ref Character.Item.Native outItem);

        int FindCharacterItem(int styleID, int itemID);

        /// <summary>
        /// Narrows by both style and category, starting from startIndex.
        /// </summary>
        int FindCharacterItemByCategoryID(int styleID, int categoryID, int startIndex);

        List<Character.ItemProfile> CharacterItemProfiles { get; }

        int GetNumCharacterItemProfiles();

        int GetCharacterItemProfileStringLength(int index);

        bool GetCharacterItemProfile(int index, ref Character.ItemProfile.Native outProfile, IntPtr outProfileString, int maxProfileStringLength);

        int FindCharacterItemProfile(int profileID);
        
        List<Character.ItemMesh> CharacterItemMeshes { get; }

        int GetNumCharacterItemMeshes();

        bool GetCharacterItemMesh(int index, ref Character.ItemMesh.Native outMesh);

        int  FindCharacterItemMesh(int meshID);


        List<Character.ItemGroup> CharacterItemGroups { get; }

        int  GetNumCharacterItemGroups();

        bool GetCharacterItemGroup(int index, ref Character.ItemGroup.Native outGroup);

        /// <summary>
        /// Group lookup by itemID takes a startIndex and so allows several matches, while lookup by
        /// groupID below takes none.
        /// </summary>
        int  FindCharacterItemGroupByItemID(int itemID, int startIndex);

        int  FindCharacterItemGroupByGroupID(int groupID);


        List<Animation.Category> AnimationCategories { get; }

        int GetNumAnimationCategories();

        bool GetAnimationCategory(int index, ref Animation.Category.Native outCategory);

        int FindAnimationCategory(int index);


        List<Animation.Item> AnimationItems { get; }

        int GetNumAnimationItems();

        bool GetAnimationItem(int index, ref Animation.Item.Native outAimation);

        int FindAnimationItem(int itemID);

        int FindAnimationItemByCategoryID(int categoryID, int startIndex);


        List<Animation.State> AnimationStates { get; }

        int GetNumAnimationStates();

        bool GetAnimationState(int index, ref Animation.State.Native state);

        int FindAnimationState(int stateID);

        int FindAnimationStateBySkeletonID(int skeletonID, int startIndex);


        List<Animation.KeepAliveState> AnimationKeepAliveStates { get; }

        int GetNumAnimationKeepAliveStates();

        bool GetAnimationKeepAliveState(int index, ref Animation.KeepAliveState.Native outKeepAlive);

        /// <summary>
        /// Keep-alive states are found by a mood and state pair rather than by a single ID.
        /// </summary>
        int FindAnimationKeepAliveState(int moodID, int stateID);


        List<Animation.ItemDetail> AnimationItemDetails { get; }

        int GetNumAnimationItemDetails();

        bool GetAnimationItemDetail(int index, ref Animation.ItemDetail.Native outDetail);

        int FindAnimationItemDetail(int detailID);

        int FindAnimationItemDetailByItemID(int itemID, int startIndex);


        List<Animation.Mood> AnimationMoods { get; }

        int GetNumAnimationMoods();

        bool GetAnimationMood(int index, ref Animation.Mood.Native outMood);

        int FindAnimationMood(int moodID);

        int FindAnimationMoodBySkeletonID(int skeletonID, int startIndex);



        List<Prop.Category> PropCategories { get; }

        int GetNumPropCategories();

        bool GetPropCategory(int index, ref Prop.Category.Native outCategory);

        int FindPropCategory(int categoryID);


        List<Prop.Item> PropItems { get; }

        int GetNumPropItems();

        int GetPropItemProfileStringLength(int index);

        /// <summary>
        /// Same buffer pattern as character profiles: size the buffer with
        /// GetPropItemProfileStringLength for the same index first.
        /// </summary>
        bool GetPropItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);

        int FindPropItem(int itemID);


        List<Prop.CategoryItemLink> PropCategoryItemLinks { get; }

        int GetNumPropCategoryItemLinks();

        bool GetPropCategoryItemLink(int index, ref Prop.CategoryItemLink.Native outLink);

        int FindPropCategoryItemLinkByCategoryID(int categoryID, int startIndex);

        int FindPropCategoryItemLinkByItemID(int itemID, int startIndex);


        /// <summary>
        /// Backdrop, light and effect items reuse the Prop.Item type and its Native struct, each
        /// with its own list, count, string length, getter and finder.
        /// </summary>
        List<Prop.Item> BackdropItems { get; }

        int GetNumBackdropItems();

        int GetBackdropItemProfileStringLength(int index);

        bool GetBackdropItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);

        int FindBackdropItem(int itemID);


        List<Prop.Item> LightItems { get; }

        int GetNumLightItems();

        int GetLightItemProfileStringLength(int index);

        bool GetLightItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);

        int FindLightItem(int itemID);


        List<Prop.Item> EffectItems { get; }

        int GetNumEffectItems();

        int GetEffectItemProfileStringLength(int index);

        bool GetEffectItem(int index, ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);

        int FindEffectItem(int itemID);


        List<Asset.TextureCategory> TextureCategories { get; }

        int GetNumTextureCategories();

        bool GetTextureCategory(int index, ref Asset.TextureCategory.Native outCategory);

        int FindTextureCategory(int itemID);


        List<Asset.TextureItem> TextureItems { get; }

        int GetNumTextureItems();

        bool GetTextureItem(int index, ref Asset.TextureItem.Native outTexture);

        int FindTextureItem(int itemID);

        /// <summary>
        /// Texture, sound and preset scene items can also be found by a location string, besides
        /// lookup by ID and by category.
        /// </summary>
        int FindTextureItemByLocation(string location);

        int FindTextureItemByCategoryID(int categoryID, int startIndex);


        /// <summary>
        /// Takes a byte audio type ID, unlike the int IDs used everywhere else in this interface.
        /// </summary>
        bool IsSoundAvailable(byte audioTypeID);


        List<Asset.SoundCategory> SoundCategories { get; }

        int GetNumSoundCategories();

        bool GetSoundCategory(int index, ref Asset.SoundCategory.Native outCategory);

        int FindSoundCategory(int categoryID);


        List<Asset.SoundItem> SoundItems { get; }

        int GetNumSoundItems();

        bool GetSoundItem(int index, ref Asset.SoundItem.Native outSound);

        int FindSoundItem(int itemID);

        int FindSoundItemByLocation(string location);

        int FindSoundItemByCategoryID(int categoryID, int startIndex);


        List<Preset.Item> PresetItems { get; }

        int GetNumPresetItems();

        int GetPresetItemProfileStringLength(int index);

        /// <summary>
        /// Preset items follow the same profile string buffer pattern, with the buffer parameter
        /// named profileString.
        /// </summary>
        bool GetPresetItem(int index, ref Preset.Item.Native outItem, IntPtr profileString, int maxProfileStringLength);

        int FindPresetItem(int itemID);


        List<Preset.SceneCategory> PresetSceneCategories { get; }

        int GetNumPresetSceneCategories();

        bool GetPresetSceneCategory(int index, ref Preset.SceneCategory.Native outCategory);

        int FindPresetSceneCategory(int categoryID);


        List<Preset.SceneItem> PresetSceneItems { get; }

        int GetNumPresetSceneItems();

        bool GetPresetSceneItem(int index, ref Preset.SceneItem.Native outScene);

        int FindPresetSceneItem(int itemID);

        int FindPresetSceneItemByLocation(string location);

        int FindPresetSceneItemByCategoryID(int categoryID, int startIndex);


        /// <summary>
        /// Loaded uses the plain EventHandler signature, while ContentPackChanged passes a
        /// ContentPackEventArgs to its handlers.
        /// </summary>
        event EventHandler Loaded;
        event EventHandler<ContentPackEventArgs> ContentPackChanged;
    }
}
