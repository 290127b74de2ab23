/*
 * Publishes a managed IDataService implementation to a native library as a table of C-callable
 * function pointers, so that native code can query content packs, characters, animations, props,
 * textures, sounds and presets through it. Assigning Service stores the implementation, wraps each
 * of its methods in a Cdecl delegate, and packs the delegates into a Callbacks block framed by a
 * byte size and matching header and footer values. The setter then passes that block to the native
 * RegisterDataService export. After that, native code calls straight into the service through the
 * pointers, passing native records and buffers for it to fill. The block stays in a static field
 * so its delegates remain reachable for as long as native code may call them.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Data
{
    /// <summary>
    /// All state is static, so one service and one callback table exist per process. Assigning
    /// Service again is the only way this class changes what the native side calls, and each
    /// assignment builds and registers a complete new table.
    /// </summary>
    static public class ServiceManager
    {
        /// <summary>
        /// The same value goes into Header and Footer of every Callbacks block, so the native
        /// reader finds it at both ends of the table. It is declared int but both fields are uint,
        /// and the implicit conversion compiles only because the value is a positive constant that
        /// fits in uint.
        /// </summary>
        private const int ms_MagicNumber = 1145132097;
        /// <summary>
        /// Holds the implementation last assigned through Service. It starts as null, so reading
        /// Service before any assignment returns null rather than throwing.
        /// </summary>
        private static IDataService ms_Service = null;
        /// <summary>
        /// Holds the delegates handed to native code. A marshaled function pointer stays callable
        /// only while its delegate is reachable, and keeping the block in a static field stops the
        /// garbage collector from reclaiming the delegates between native calls. If this were a
        /// local in the setter, native code would later call into collected delegates.
        /// </summary>
        private static Callbacks ms_Callbacks = null ;

        /// <summary>
        /// Imported with Cdecl to match the native export. Callbacks is a formatted class that
        /// holds delegates, so the marshaler builds a temporary native copy of the block, passes
        /// its address, and releases the copy when the call returns. Native code therefore has to
        /// copy the table during the call rather than keep the pointer. The parameter is in-only,
        /// so anything native code writes into the block is not copied back.
        /// </summary>
        [DllImport("Garvelix.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
#pragma warning disable 0626
#pragma warning disable 1591
        private static extern void RegisterDataService([MarshalAs (UnmanagedType.LPStruct)]Callbacks callbacks);
#pragma warning restore 1591
#pragma warning restore 0626

        /// <summary>
        /// Exposes the current data service. Setting it is the registration step: it records the
        /// implementation and pushes a full callback table to native code.
        /// </summary>
        static public IDataService Service 
        {
            // Plain read of the stored implementation. No native call happens here.
            get { return ms_Service; }
            set 
            {
                // Stored before any delegate is built. A null value therefore replaces the current
                // service, and the first delegate creation below then throws because it binds an
                // instance method on value, so no table is built or registered.
                ms_Service = value;
                // Field initializers run here, so Size, Header and Footer are already set and
                // every delegate field starts as null. The lines below fill all 130 delegate
                // fields. A field left null would reach native code as a null function pointer.
                ms_Callbacks = new Callbacks();
                // Each delegate binds an instance method of value, so the table also keeps the
                // service object alive. The delegate type fixes the native signature, and its
                // parameters and return type must match both the IDataService method and what the
                // native side expects at this slot.
                ms_Callbacks.GetNumContentPacks = new GetNumContentPacksDelegate(value.GetNumContentPacks);
                ms_Callbacks.GetContentPack = new GetContentPackDelegate(value.GetContentPack);
                ms_Callbacks.FindContentPack = new FindContentPackDelegate(value.FindContentPack);
                ms_Callbacks.IsContentPackInstalled = new IsContentPackInstalledDelegate(value.IsContentPackInstalled);
                ms_Callbacks.IsContentPackUpToDate = new IsContentPackUpToDateDelegate(value.IsContentPackUpToDate);
                ms_Callbacks.IsContentPackUpdateCompatible = new IsContentPackUpdateCompatibleDelegate(value.IsContentPackUpdateCompatible);
                ms_Callbacks.IsContentPackToBeUninstalled = new IsContentPackToBeUninstalledDelegate(value.IsContentPackToBeUninstalled);
                // The download calls take only a pack ID and keep no state in this layer, so
                // native code decides the order of start, progress, completion, error, cancel and
                // end calls.
                ms_Callbacks.StartContentPackDownload = new StartContentPackDownloadDelegate(value.StartContentPackDownload);
                ms_Callbacks.GetContentPackDownloadPercentage = new GetContentPackDownloadPercentageDelegate(value.GetContentPackDownloadPercentage);
                ms_Callbacks.IsContentPackDownloadComplete = new IsContentPackDownloadCompleteDelegate(value.IsContentPackDownloadComplete);
                ms_Callbacks.IsContentPackDownloadError = new IsContentPackDownloadErrorDelegate(value.IsContentPackDownloadError);
                ms_Callbacks.CancelContentPackDownload = new CancelContentPackDownloadDelegate(value.CancelContentPackDownload);
                ms_Callbacks.EndContentPackDownload = new EndContentPackDownloadDelegate(value.EndContentPackDownload);
                // Install returns a bool, while uninstall and cancel-uninstall return void, so
                // native code gets no status back from the last two.
                ms_Callbacks.InstallContentPack = new InstallContentPackDelegate(value.InstallContentPack);
                ms_Callbacks.UninstallContentPack = new UninstallContentPackDelegate(value.UninstallContentPack);
                ms_Callbacks.CancelContentPackUninstallation = new CancelContentPackUninstallationDelegate(value.CancelContentPackUninstallation);
                // Unlike the other content-pack lookups, this one takes two keys, a style ID and
                // an item ID, which is the same pair FindCharacterItem takes.
                ms_Callbacks.GetContentPackIDByCharacterStyleID = new GetContentPackIDByCharacterStyleIDDelegate(value.GetContentPackIDByCharacterStyleID);
                ms_Callbacks.GetContentPackIDByCharacterItemID = new GetContentPackIDByCharacterItemIDDelegate(value.GetContentPackIDByCharacterItemID);
                ms_Callbacks.GetContentPackIDByPropItemID = new GetContentPackIDByPropItemIDDelegate(value.GetContentPackIDByPropItemID);
                ms_Callbacks.GetContentPackIDByBackdropItemID = new GetContentPackIDByBackdropItemIDDelegate(value.GetContentPackIDByBackdropItemID);
                ms_Callbacks.GetContentPackIDByLightItemID = new GetContentPackIDByLightItemIDDelegate(value.GetContentPackIDByLightItemID);
                ms_Callbacks.GetContentPackIDByEffectItemID = new GetContentPackIDByEffectItemIDDelegate(value.GetContentPackIDByEffectItemID);
                ms_Callbacks.GetContentPackIDByPresetItemID = new GetContentPackIDByPresetItemIDDelegate(value.GetContentPackIDByPresetItemID);
                ms_Callbacks.GetContentPackIDByPresetSceneItemID = new GetContentPackIDByPresetSceneItemIDDelegate(value.GetContentPackIDByPresetSceneItemID);
                ms_Callbacks.GetContentPackIDByTextureItemID = new GetContentPackIDByTextureItemIDDelegate(value.GetContentPackIDByTextureItemID);
                ms_Callbacks.GetContentPackIDBySoundEffectItemID = new GetContentPackIDBySoundEffectItemIDDelegate(value.GetContentPackIDBySoundEffectItemID);

                // From here each data group follows one shape: a GetNum count, a Get that fills a
                // native record for an index and returns a bool, and Find calls that map one or
                // more keys to an int. The assignment order in this setter does not matter to
                // native code; only the field order in Callbacks does.
                ms_Callbacks.GetNumCharacterStyles = new GetNumCharacterStylesDelegate(value.GetNumCharacterStyles);
                ms_Callbacks.GetCharacterStyle = new GetCharacterStyleDelegate(value.GetCharacterStyle);
                ms_Callbacks.FindCharacterStyle = new FindCharacterStyleDelegate(value.FindCharacterStyle);

                // Default profiles add a string-length query to the group, because their Get
                // delegate also writes a profile string into a buffer supplied by the caller.
                ms_Callbacks.GetNumCharacterDefaultProfiles = new GetNumCharacterDefaultProfilesDelegate(value.GetNumCharacterDefaultProfiles);
                ms_Callbacks.GetCharacterDefaultProfileStringLength = new GetCharacterDefaultProfileStringLengthDelegate(value.GetCharacterDefaultProfileStringLength);
                ms_Callbacks.GetCharacterDefaultProfile = new GetCharacterDefaultProfileDelegate(value.GetCharacterDefaultProfile);
                ms_Callbacks.FindCharacterDefaultProfile = new FindCharacterDefaultProfileDelegate(value.FindCharacterDefaultProfile);
                // The by-style lookup takes a startIndex after the key. No search position is kept
                // in this class, so any position carried between calls is held by the native
                // caller.
                ms_Callbacks.FindCharacterDefaultProfileByStyleID = new FindCharacterDefaultProfileByStyleIDDelegate(value.FindCharacterDefaultProfileByStyleID);

                ms_Callbacks.GetNumCharacterAnimationButtons = new GetNumCharacterAnimationButtonsDelegate(value.GetNumCharacterAnimationButtons);
                ms_Callbacks.GetCharacterAnimationButton = new GetCharacterAnimationButtonDelegate(value.GetCharacterAnimationButton);
                ms_Callbacks.FindCharacterAnimationButtonBySkeletonID = new FindCharacterAnimationButtonBySkeletonIDDelegate(value.FindCharacterAnimationButtonBySkeletonID);

                ms_Callbacks.GetNumCharacterItemCategories = new GetNumCharacterItemCategoriesDelegate(value.GetNumCharacterItemCategories);
                ms_Callbacks.GetCharacterItemCategory = new GetCharacterItemCategoryDelegate(value.GetCharacterItemCategory);
                ms_Callbacks.FindCharacterItemCategory = new FindCharacterItemCategoryDelegate(value.FindCharacterItemCategory);
                ms_Callbacks.FindCharacterItemCategoryByStyleID = new FindCharacterItemCategoryByStyleIDDelegate(value.FindCharacterItemCategoryByStyleID);

                // FindCharacterItem needs a style ID and an item ID, and the by-category lookup
                // needs style, category and a start index. Native code must pass these arguments
                // in the declared order.
                ms_Callbacks.GetNumCharacterItems = new GetNumCharacterItemsDelegate(value.GetNumCharacterItems);
                ms_Callbacks.GetCharacterItem = new GetCharacterItemDelegate(value.GetCharacterItem);
                ms_Callbacks.FindCharacterItem = new FindCharacterItemDelegate(value.FindCharacterItem);
                ms_Callbacks.FindCharacterItemByCategoryID = new FindCharacterItemByCategoryIDDelegate(value.FindCharacterItemByCategoryID);

                // Item profiles repeat the length-then-get pair used for default profiles.
                // GetCharacterItemProfileDelegate describes the buffer contract.
                ms_Callbacks.GetNumCharacterItemProfiles  = new GetNumCharacterItemProfilesDelegate(value.GetNumCharacterItemProfiles);
                ms_Callbacks.GetCharacterItemProfileStringLength  = new GetCharacterItemProfileStringLengthDelegate(value.GetCharacterItemProfileStringLength);
                ms_Callbacks.GetCharacterItemProfile  = new GetCharacterItemProfileDelegate(value.GetCharacterItemProfile);
                ms_Callbacks.FindCharacterItemProfile = new FindCharacterItemProfileDelegate(value.FindCharacterItemProfile);

                ms_Callbacks.GetNumCharacterItemMeshes = new GetNumCharacterItemMeshesDelegate(value.GetNumCharacterItemMeshes);
                ms_Callbacks.GetCharacterItemMesh = new GetCharacterItemMeshDelegate(value.GetCharacterItemMesh);
                ms_Callbacks.FindCharacterItemMesh = new FindCharacterItemMeshDelegate(value.FindCharacterItemMesh);

                // FindCharacterItemGroupByGroupID takes only a group ID, while the by-item lookup
                // also takes a start index.
                ms_Callbacks.GetNumCharacterItemGroups = new GetNumCharacterItemGroupsDelegate(value.GetNumCharacterItemGroups);
                ms_Callbacks.GetCharacterItemGroup = new GetCharacterItemGroupDelegate(value.GetCharacterItemGroup);
                ms_Callbacks.FindCharacterItemGroupByItemID = new FindCharacterItemGroupByItemIDDelegate(value.FindCharacterItemGroupByItemID);
                ms_Callbacks.FindCharacterItemGroupByGroupID = new FindCharacterItemGroupByGroupIDDelegate(value.FindCharacterItemGroupByGroupID);

                // Animation groups start here. Items, states, item details and moods each add a
                // secondary lookup that takes a start index, while categories and keep-alive
                // states do not.
                ms_Callbacks.GetNumAnimationCategories = new GetNumAnimationCategoriesDelegate(value.GetNumAnimationCategories);
                ms_Callbacks.GetAnimationCategory = new GetAnimationCategoryDelegate(value.GetAnimationCategory);
                ms_Callbacks.FindAnimationCategory = new FindAnimationCategoryDelegate(value.FindAnimationCategory);

                ms_Callbacks.GetNumAnimationItems = new GetNumAnimationItemsDelegate(value.GetNumAnimationItems);
                ms_Callbacks.GetAnimationItem = new GetAnimationItemDelegate(value.GetAnimationItem);
                ms_Callbacks.FindAnimationItem = new FindAnimationItemDelegate(value.FindAnimationItem);
                ms_Callbacks.FindAnimationItemByCategoryID = new FindAnimationItemByCategoryIDDelegate(value.FindAnimationItemByCategoryID);

                ms_Callbacks.GetNumAnimationStates = new GetNumAnimationStatesDelegate(value.GetNumAnimationStates);
                ms_Callbacks.GetAnimationState = new GetAnimationStateDelegate(value.GetAnimationState);
                ms_Callbacks.FindAnimationState = new FindAnimationStateDelegate(value.FindAnimationState);
                ms_Callbacks.FindAnimationStateBySkeletonID = new FindAnimationStateBySkeletonIDDelegate(value.FindAnimationStateBySkeletonID);

                // The field is named GetNumberAnimationKeepAliveStates, while the delegate and the
                // service method use GetNum. Field names never reach native code. Only the field's
                // position in Callbacks and its delegate signature do, so the mismatch has no
                // effect on marshaling.
                ms_Callbacks.GetNumberAnimationKeepAliveStates = new GetNumAnimationKeepAliveStatesDelegate(value.GetNumAnimationKeepAliveStates);
                ms_Callbacks.GetAnimationKeepAliveState = new GetAnimationKeepAliveStateDelegate(value.GetAnimationKeepAliveState);
                ms_Callbacks.FindAnimationKeepAliveState = new FindAnimationKeepAliveStateDelegate(value.FindAnimationKeepAliveState);

                ms_Callbacks.GetNumAnimationItemDetails = new GetNumAnimationItemDetailsDelegate(value.GetNumAnimationItemDetails);
                ms_Callbacks.GetAnimationItemDetail = new GetAnimationItemDetailDelegate(value.GetAnimationItemDetail);
                ms_Callbacks.FindAnimationItemDetail = new FindAnimationItemDetailDelegate(value.FindAnimationItemDetail);
                ms_Callbacks.FindAnimationItemDetailByItemID = new FindAnimationItemDetailByItemIDDelegate(value.FindAnimationItemDetailByItemID);

                ms_Callbacks.GetNumAnimationMoods = new GetNumAnimationMoodsDelegate(value.GetNumAnimationMoods);
                ms_Callbacks.GetAnimationMood = new GetAnimationMoodDelegate(value.GetAnimationMood);
                ms_Callbacks.FindAnimationMood = new FindAnimationMoodDelegate(value.FindAnimationMood);
                ms_Callbacks.FindAnimationMoodBySkeletonID = new FindAnimationMoodBySkeletonIDDelegate(value.FindAnimationMoodBySkeletonID);

                ms_Callbacks.GetNumPropCategories = new GetNumPropCategoriesDelegate(value.GetNumPropCategories);
                ms_Callbacks.GetPropCategory = new GetPropCategoryDelegate(value.GetPropCategory);
                ms_Callbacks.FindPropCategory = new FindPropCategoryDelegate(value.FindPropCategory);

                // Props, backdrops, lights, effects and preset items all put a profile-string
                // length call before Get, like the character profiles.
                ms_Callbacks.GetNumPropItems = new GetNumPropItemsDelegate(value.GetNumPropItems);
                ms_Callbacks.GetPropItemProfileStringLength = new GetPropItemProfileStringLengthDelegate(value.GetPropItemProfileStringLength);
                ms_Callbacks.GetPropItem = new GetPropItemDelegate(value.GetPropItem);
                ms_Callbacks.FindPropItem = new FindPropItemDelegate(value.FindPropItem);

                // Prop category-item links have two start-index lookups, one keyed by category and
                // one keyed by item.
                ms_Callbacks.GetNumPropCategoryItemLinks = new GetNumPropCategoryItemLinksDelegate(value.GetNumPropCategoryItemLinks);
                ms_Callbacks.GetPropCategoryItemLink = new GetPropCategoryItemLinkDelegate(value.GetPropCategoryItemLink);
                ms_Callbacks.FindPropCategoryItemLinkByCategoryID = new FindPropCategoryItemLinkByCategoryIDDelegate(value.FindPropCategoryItemLinkByCategoryID);
                ms_Callbacks.FindPropCategoryItemLinkByItemID = new FindPropCategoryItemLinkByItemIDDelegate(value.FindPropCategoryItemLinkByItemID);

                // The backdrop, light and effect Get delegates all reuse Prop.Item.Native as their
                // record type. A layout change to that struct therefore changes what native code
                // receives for props, backdrops, lights and effects at once.
                ms_Callbacks.GetNumBackdropItems = new GetNumBackdropItemsDelegate(value.GetNumBackdropItems);
                ms_Callbacks.GetBackdropItemProfileStringLength = new GetBackdropItemProfileStringLengthDelegate(value.GetBackdropItemProfileStringLength);
                ms_Callbacks.GetBackdropItem = new GetBackdropItemDelegate(value.GetBackdropItem);
                ms_Callbacks.FindBackdropItem = new FindBackdropItemDelegate(value.FindBackdropItem);

                ms_Callbacks.GetNumLightItems = new GetNumLightItemsDelegate(value.GetNumLightItems);
                ms_Callbacks.GetLightItemProfileStringLength = new GetLightItemProfileStringLengthDelegate(value.GetLightItemProfileStringLength);
                ms_Callbacks.GetLightItem = new GetLightItemDelegate(value.GetLightItem);
                ms_Callbacks.FindLightItem = new FindLightItemDelegate(value.FindLightItem);

                ms_Callbacks.GetNumEffectItems = new GetNumEffectItemsDelegate(value.GetNumEffectItems);
                ms_Callbacks.GetEffectItemProfileStringLength = new GetEffectItemProfileStringLengthDelegate(value.GetEffectItemProfileStringLength);
                ms_Callbacks.GetEffectItem = new GetEffectItemDelegate(value.GetEffectItem);
                ms_Callbacks.FindEffectItem = new FindEffectItemDelegate(value.FindEffectItem);

                ms_Callbacks.GetNumTextureCategories = new GetNumTextureCategoriesDelegate(value.GetNumTextureCategories);
                ms_Callbacks.GetTextureCategory = new GetTextureCategoryDelegate(value.GetTextureCategory);
                ms_Callbacks.FindTextureCategory = new FindTextureCategoryDelegate(value.FindTextureCategory);

                // Texture items have two extra lookups: one by a location string and one by
                // category with a start index.
                ms_Callbacks.GetNumTextureItems = new GetNumTextureItemsDelegate(value.GetNumTextureItems);
                ms_Callbacks.GetTextureItem = new GetTextureItemDelegate(value.GetTextureItem);
                ms_Callbacks.FindTextureItem = new FindTextureItemDelegate(value.FindTextureItem);
                // The location arrives as a native string pointer, and the marshaler turns it into
                // a managed string for the duration of the call. FindTextureItemByLocationDelegate
                // sets how it is read.
                ms_Callbacks.FindTextureItemByLocation = new FindTextureItemByLocationDelegate(value.FindTextureItemByLocation);
                ms_Callbacks.FindTextureItemByCategoryID = new FindTextureItemByCategoryIDDelegate(value.FindTextureItemByCategoryID);

                // A single availability check that takes a one-byte audio type. Its slot sits
                // between the texture and sound groups, and that position is part of the layout
                // native code reads.
                ms_Callbacks.IsSoundAvailable = new IsSoundAvailableDelegate(value.IsSoundAvailable);

                ms_Callbacks.GetNumSoundCategories = new GetNumSoundCategoriesDelegate(value.GetNumSoundCategories);
                ms_Callbacks.GetSoundCategory = new GetSoundCategoryDelegate(value.GetSoundCategory);
                ms_Callbacks.FindSoundCategory = new FindSoundCategoryDelegate(value.FindSoundCategory);

                // Sound items mirror texture items, with a location lookup and a category lookup
                // that takes a start index.
                ms_Callbacks.GetNumSoundItems = new GetNumSoundItemsDelegate(value.GetNumSoundItems);
                ms_Callbacks.GetSoundItem = new GetSoundItemDelegate(value.GetSoundItem);
                ms_Callbacks.FindSoundItem = new FindSoundItemDelegate(value.FindSoundItem);
                ms_Callbacks.FindSoundItemByLocation = new FindSoundItemByLocationDelegate(value.FindSoundItemByLocation);
                ms_Callbacks.FindSoundItemByCategoryID = new FindSoundItemByCategoryIDDelegate(value.FindSoundItemByCategoryID);

                // Preset items use the length-then-get profile-string pair with their own
                // Preset.Item.Native record.
                ms_Callbacks.GetNumPresetItems = new GetNumPresetItemsDelegate(value.GetNumPresetItems);
                ms_Callbacks.GetPresetItemProfileStringLength = new GetPresetItemProfileStringLengthDelegate(value.GetPresetItemProfileStringLength);
                ms_Callbacks.GetPresetItem = new GetPresetItemDelegate(value.GetPresetItem);
                ms_Callbacks.FindPresetItem = new FindPresetItemDelegate(value.FindPresetItem);

                ms_Callbacks.GetNumPresetSceneCategories = new GetNumPresetSceneCategoriesDelegate(value.GetNumPresetSceneCategories);
                ms_Callbacks.GetPresetSceneCategory = new GetPresetSceneCategoryDelegate(value.GetPresetSceneCategory);
                ms_Callbacks.FindPresetSceneCategory = new FindPresetSceneCategoryDelegate(value.FindPresetSceneCategory);

                // The delegate type name is singular while the method and the field are plural.
                // Only the signature, a parameterless call returning int, matters to native code.
                ms_Callbacks.GetNumPresetSceneItems = new GetNumPresetSceneItemDelegate(value.GetNumPresetSceneItems);
                ms_Callbacks.GetPresetSceneItem = new GetPresetSceneItemDelegate(value.GetPresetSceneItem);
                ms_Callbacks.FindPresetSceneItem = new FindPresetSceneItemDelegate(value.FindPresetSceneItem);
                ms_Callbacks.FindPresetSceneItemByLocation = new FindPresetSceneItemByLocationDelegate(value.FindPresetSceneItemByLocation);
                ms_Callbacks.FindPresetSceneItemByCategoryID = new FindPresetSceneItemByCategoryIDDelegate(value.FindPresetSceneItemByCategoryID);

                // Called last, after every field is filled, so the single native call sees a
                // complete table. Every later assignment to Service repeats the whole build and
                // calls this again with the new block.
                RegisterDataService(ms_Callbacks);
            }
        }

        /// <summary>
        /// The content-pack delegates are private while the rest are public. This compiles only
        /// because Callbacks, whose fields use them, is itself private, so making Callbacks public
        /// would mean widening these delegate types too. The Cdecl attribute sets the calling
        /// convention of the function pointer the marshaler makes from each delegate, and it must
        /// match how native code calls that slot.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetNumContentPacksDelegate();
        /// <summary>
        /// A ref parameter is marshaled in and out by default, so this behaves like the [In, Out]
        /// ref parameters further down. Native code passes a pointer to its record, and the fields
        /// the service writes are copied back into it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool GetContentPackDelegate(int index, ref ContentPack.Pack.Native pack);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int FindContentPackDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool IsContentPackInstalledDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool IsContentPackUpToDateDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool IsContentPackUpdateCompatibleDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool IsContentPackToBeUninstalledDelegate(int packID);
        /// <summary>
        /// Like every bool-returning delegate here, the result crosses as a 4-byte Win32-style BOOL
        /// rather than a one-byte C++ bool, because no MarshalAs overrides the default. The native
        /// caller must read an int-sized result, where zero means false.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool StartContentPackDownloadDelegate(int packID);
        /// <summary>
        /// Returns a plain int. Its range is whatever the service's
        /// GetContentPackDownloadPercentage returns, and this layer does no clamping.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackDownloadPercentageDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool IsContentPackDownloadCompleteDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool IsContentPackDownloadErrorDelegate(int packID);
        /// <summary>
        /// Void-returning slots send no status back to native code. Only the separate query slots
        /// report anything about a pack afterwards.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CancelContentPackDownloadDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void EndContentPackDownloadDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool InstallContentPackDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UninstallContentPackDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void CancelContentPackUninstallationDelegate(int packID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByCharacterStyleIDDelegate(int styleID);
        /// <summary>
        /// Takes a style ID and then an item ID. Parameters are matched by position, so native code
        /// must pass them in this order.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByCharacterItemIDDelegate(int styleID, int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByPropItemIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByBackdropItemIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByLightItemIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByEffectItemIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByPresetItemIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByPresetSceneIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByPresetSceneItemIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDByTextureItemIDDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetContentPackIDBySoundEffectItemIDDelegate(int itemID);

        /// <summary>
        /// The delegates from here on are public, but in this class they serve only as field types
        /// of the private Callbacks block and are bound in the setter above.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterStylesDelegate();
        /// <summary>
        /// The native caller passes a pointer to a Character.Style.Native record. [In, Out] makes
        /// the marshaler copy the record in before the managed call and copy the service's changes
        /// back afterwards, so the service fills the record for the given index.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterStyleDelegate(int index, [In, Out] ref Character.Style.Native outStyle);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterStyleDelegate(int styleID);
        
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterDefaultProfilesDelegate();
        /// <summary>
        /// Returns the length of the profile string at an index. The native caller can use it to
        /// size the buffer it passes to GetCharacterDefaultProfile.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetCharacterDefaultProfileStringLengthDelegate(int index);
        /// <summary>
        /// outProfileString is an IntPtr, so the buffer address passes through without marshaling
        /// and the service writes directly into native memory. Writes must stay within
        /// maxProfileStringLength, and whether that counts characters or bytes is decided by the
        /// service implementation, not here. The record is filled through [In, Out] as in the other
        /// Get delegates.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterDefaultProfileDelegate(int index, [In, Out] ref Character.DefaultProfile.Native outProfile, IntPtr outProfileString, int maxProfileStringLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterDefaultProfileDelegate(int profileID);
        /// <summary>
        /// Both the style ID and startIndex come from the native caller on every call. No position
        /// is stored here, so iterating over several matches is driven entirely from the native
        /// side.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterDefaultProfileByStyleIDDelegate(int styleID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterAnimationButtonsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterAnimationButtonDelegate(int index, [In, Out] ref Character.AnimationButton.Native button);
        /// <summary>
        /// The first parameter is named index even though the delegate name refers to a skeleton
        /// ID. Native code passes whatever value belongs in that position, and the bound service
        /// method decides what it means.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterAnimationButtonBySkeletonIDDelegate(int index, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterItemCategoriesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterItemCategoryDelegate(int index, [In, Out] ref Character.ItemCategory.Native outCategory);
        /// <summary>
        /// This category lookup needs both a style ID and a category ID, unlike the single-key Find
        /// delegates of most other groups.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemCategoryDelegate(int styleID, int categoryID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemCategoryByStyleIDDelegate(int styleID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterItemsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterItemDelegate(int index, [In, Out] ref Character.Item.Native item);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemDelegate(int styleID, int itemID);
        /// <summary>
        /// Takes three ints in order: style ID, category ID and start index.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemByCategoryIDDelegate(int styleID, int categoryID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterItemProfilesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetCharacterItemProfileStringLengthDelegate(int index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterItemProfileDelegate(int index, [In, Out] ref Character.ItemProfile.Native item, IntPtr outProfileString, int maxProfileStringLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemProfileDelegate(int profileID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterItemMeshesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterItemMeshDelegate(int index, [In, Out] ref Character.ItemMesh.Native item);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemMeshDelegate(int meshID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumCharacterItemGroupsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetCharacterItemGroupDelegate(int index, [In, Out] ref Character.ItemGroup.Native item);
        /// <summary>
        /// Takes an item ID and a start index, while the group-ID lookup below takes only the group
        /// ID.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemGroupByItemIDDelegate(int itemID, int startIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindCharacterItemGroupByGroupIDDelegate(int groupID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumAnimationCategoriesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetAnimationCategoryDelegate(int index, [In, Out] ref Animation.Category.Native outCategory);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationCategoryDelegate(int categoryID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumAnimationItemsDelegate();
        /// <summary>
        /// Animation items come back through an [In, Out] record with no string buffer, so this
        /// group has no length query.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetAnimationItemDelegate(int index, [In, Out] ref Animation.Item.Native animation);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationItemDelegate(int itemID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationItemByCategoryIDDelegate(int categoryID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumAnimationStatesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetAnimationStateDelegate(int index, [In, Out] ref Animation.State.Native outState);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationStateDelegate(int stateID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationStateBySkeletonIDDelegate(int skeletonID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumAnimationKeepAliveStatesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetAnimationKeepAliveStateDelegate(int index, [In, Out] ref Animation.KeepAliveState.Native outKeepAlive);
        /// <summary>
        /// A keep-alive state is found by a mood ID and a state ID together, passed in that order.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationKeepAliveStateDelegate(int moodID, int stateID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumAnimationItemDetailsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetAnimationItemDetailDelegate(int index, [In, Out] ref Animation.ItemDetail.Native outDetail);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationItemDetailDelegate(int detailID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationItemDetailByItemIDDelegate(int itemID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumAnimationMoodsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetAnimationMoodDelegate(int index, [In, Out] ref Animation.Mood.Native outMood);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationMoodDelegate(int moodID);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindAnimationMoodBySkeletonIDDelegate(int skeletonID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumPropCategoriesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetPropCategoryDelegate(int index, [In, Out] ref Prop.Category.Native outCategory);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPropCategoryDelegate(int categoryID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumPropItemsDelegate();
        /// <summary>
        /// Returns the profile-string length per index, paired with the buffer arguments of
        /// GetPropItemDelegate.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetPropItemProfileStringLengthDelegate(int index);
        /// <summary>
        /// Same contract as GetCharacterItemProfileDelegate: a record filled through [In, Out],
        /// plus a raw native buffer bounded by maxProfileStringLength.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetPropItemDelegate(int index, [In, Out] ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPropItemDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumPropCategoryItemLinksDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetPropCategoryItemLinkDelegate(int index, [In, Out] ref Prop.CategoryItemLink.Native link);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPropCategoryItemLinkByCategoryIDDelegate(int categoryID, int startIndex);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPropCategoryItemLinkByItemIDDelegate(int itemID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumBackdropItemsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetBackdropItemProfileStringLengthDelegate(int index);
        /// <summary>
        /// Uses Prop.Item.Native rather than a backdrop-specific record, as the light and effect
        /// Get delegates also do.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetBackdropItemDelegate(int index, [In, Out] ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindBackdropItemDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumLightItemsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetLightItemProfileStringLengthDelegate(int index);
        /// <summary>
        /// Shares Prop.Item.Native and the buffer contract with the prop and backdrop Get
        /// delegates.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetLightItemDelegate(int index, [In, Out] ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindLightItemDelegate(int itemID);
        

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumEffectItemsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetEffectItemProfileStringLengthDelegate(int index);
        /// <summary>
        /// Shares Prop.Item.Native and the buffer contract with the prop, backdrop and light Get
        /// delegates.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetEffectItemDelegate(int index, [In, Out] ref Prop.Item.Native outItem, IntPtr outProfileString, int maxProfileStringLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindEffectItemDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumTextureCategoriesDelegate();
        /// <summary>
        /// Texture categories use their own Asset.TextureCategory.Native record and carry no
        /// profile string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetTextureCategoryDelegate(int index, [In, Out] ref Asset.TextureCategory.Native outCategory);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindTextureCategoryDelegate(int categoryID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumTextureItemsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetTextureItemDelegate(int index, [In, Out] ref Asset.TextureItem.Native outTexture);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindTextureItemDelegate(int itemID);
        /// <summary>
        /// The native caller passes a string pointer, and LPTStr reads it at the platform's default
        /// character width. The CharSet on the import above does not govern this parameter; the
        /// explicit MarshalAs does. [In] makes the string input only, so nothing is copied back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindTextureItemByLocationDelegate([In, MarshalAs(UnmanagedType.LPTStr)]string location);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindTextureItemByCategoryIDDelegate(int categoryID, int startIndex);

        /// <summary>
        /// The byte parameter crosses as a single unsigned 8-bit value, so the native slot must
        /// take an 8-bit argument.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool IsSoundAvailableDelegate(byte audioTypeID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumSoundCategoriesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetSoundCategoryDelegate(int index, [In, Out] ref Asset.SoundCategory.Native outCategory);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindSoundCategoryDelegate(int categoryID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumSoundItemsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetSoundItemDelegate(int index, [In, Out] ref Asset.SoundItem.Native outSound);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindSoundItemDelegate(int itemID);
        /// <summary>
        /// Same string contract as FindTextureItemByLocationDelegate.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindSoundItemByLocationDelegate([In, MarshalAs(UnmanagedType.LPTStr)]string location);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindSoundItemByCategoryIDDelegate(int categoryID, int startIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumPresetItemsDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetPresetItemProfileStringLengthDelegate(int index);
        /// <summary>
        /// Here the buffer parameter is named profileString instead of outProfileString, but it is
        /// the same raw native buffer bounded by maxProfileStringLength.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetPresetItemDelegate(int index, [In, Out] ref Preset.Item.Native outItem, IntPtr profileString, int maxProfileStringLength);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPresetItemDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumPresetSceneCategoriesDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetPresetSceneCategoryDelegate(int index, [In, Out] ref Preset.SceneCategory.Native refCategory);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPresetSceneCategoryDelegate(int categoryID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumPresetSceneItemDelegate();
        /// <summary>
        /// Preset scene items come back through an [In, Out] record with no string buffer, unlike
        /// preset items.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool GetPresetSceneItemDelegate(int index, [In, Out] ref Preset.SceneItem.Native outScene);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPresetSceneItemDelegate(int itemID);
        /// <summary>
        /// Same string contract as the texture and sound location lookups.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPresetSceneItemByLocationDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string location);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int FindPresetSceneItemByCategoryIDDelegate(int categoryID, int startIndex);
        

        /// <summary>
        /// Sequential layout keeps the fields in declaration order when marshaled. Pack = 4 caps
        /// each field's alignment at 4 bytes, so on a 64-bit process the 8-byte pointers need no
        /// padding after the two leading 4-byte fields. Field order and count here are the binary
        /// layout native code reads, and inserting, removing or reordering a field shifts every
        /// later slot.
        /// </summary>
        [StructLayout( LayoutKind.Sequential, Pack = 4 )]
        private class Callbacks
        {
            /// <summary>
            /// Computed from the marshaled layout, with each delegate field counted as one function
            /// pointer. With 130 delegate fields, a 64-bit process gets 4 + 4 + 130 × 8 + 4 = 1052
            /// bytes and a 32-bit process gets 4 + 4 + 130 × 4 + 4 = 532 bytes. Without Pack = 4,
            /// the 64-bit total would be padded to 1056.
            /// </summary>
            public int Size = Marshal.SizeOf(typeof(Callbacks));
            /// <summary>
            /// The first 4-byte marker, right after Size, set from ms_MagicNumber by this
            /// initializer.
            /// </summary>
            public uint Header = ms_MagicNumber;

            /// <summary>
            /// Each delegate field is marshaled as a function pointer. The slots start with the
            /// content-pack calls, and their order must match the order the native side expects.
            /// </summary>
            public GetNumContentPacksDelegate GetNumContentPacks;
            public GetContentPackDelegate GetContentPack;
            public FindContentPackDelegate FindContentPack;
            public IsContentPackInstalledDelegate IsContentPackInstalled;
            public IsContentPackUpToDateDelegate IsContentPackUpToDate;
            public IsContentPackUpdateCompatibleDelegate IsContentPackUpdateCompatible;
            public IsContentPackToBeUninstalledDelegate IsContentPackToBeUninstalled;
            public StartContentPackDownloadDelegate StartContentPackDownload;
            public GetContentPackDownloadPercentageDelegate GetContentPackDownloadPercentage;
            public IsContentPackDownloadCompleteDelegate IsContentPackDownloadComplete;
            public IsContentPackDownloadErrorDelegate IsContentPackDownloadError;
            public CancelContentPackDownloadDelegate CancelContentPackDownload;
            public EndContentPackDownloadDelegate EndContentPackDownload;
            public InstallContentPackDelegate InstallContentPack;
            public UninstallContentPackDelegate UninstallContentPack;
            public CancelContentPackUninstallationDelegate CancelContentPackUninstallation;
            /// <summary>
            /// These ten consecutive slots hold the key-to-pack lookups, in the order native code
            /// indexes them.
            /// </summary>
            public GetContentPackIDByCharacterStyleIDDelegate GetContentPackIDByCharacterStyleID;
            public GetContentPackIDByCharacterItemIDDelegate GetContentPackIDByCharacterItemID;
            public GetContentPackIDByPropItemIDDelegate GetContentPackIDByPropItemID;
            public GetContentPackIDByBackdropItemIDDelegate GetContentPackIDByBackdropItemID;
            public GetContentPackIDByLightItemIDDelegate GetContentPackIDByLightItemID;
            public GetContentPackIDByEffectItemIDDelegate GetContentPackIDByEffectItemID;
            public GetContentPackIDByPresetItemIDDelegate GetContentPackIDByPresetItemID;
            public GetContentPackIDByPresetSceneItemIDDelegate GetContentPackIDByPresetSceneItemID;
            public GetContentPackIDByTextureItemIDDelegate GetContentPackIDByTextureItemID;
            public GetContentPackIDBySoundEffectItemIDDelegate GetContentPackIDBySoundEffectItemID;
            /// <summary>
            /// Character data slots begin here, directly after the last content-pack slot.
            /// </summary>
            public GetNumCharacterStylesDelegate GetNumCharacterStyles;
            public GetCharacterStyleDelegate GetCharacterStyle;
            public FindCharacterStyleDelegate FindCharacterStyle;
            public GetNumCharacterDefaultProfilesDelegate GetNumCharacterDefaultProfiles;
            public GetCharacterDefaultProfileStringLengthDelegate GetCharacterDefaultProfileStringLength;
            public GetCharacterDefaultProfileDelegate GetCharacterDefaultProfile;
            public FindCharacterDefaultProfileDelegate FindCharacterDefaultProfile;
            public FindCharacterDefaultProfileByStyleIDDelegate FindCharacterDefaultProfileByStyleID;
            public GetNumCharacterAnimationButtonsDelegate GetNumCharacterAnimationButtons;
            public GetCharacterAnimationButtonDelegate GetCharacterAnimationButton;
            public FindCharacterAnimationButtonBySkeletonIDDelegate FindCharacterAnimationButtonBySkeletonID;
            public GetNumCharacterItemCategoriesDelegate GetNumCharacterItemCategories;
            public GetCharacterItemCategoryDelegate GetCharacterItemCategory;
            public FindCharacterItemCategoryDelegate FindCharacterItemCategory;
            public FindCharacterItemCategoryByStyleIDDelegate FindCharacterItemCategoryByStyleID;
            public GetNumCharacterItemsDelegate GetNumCharacterItems;
            public GetCharacterItemDelegate GetCharacterItem;
            public FindCharacterItemDelegate FindCharacterItem;
            public FindCharacterItemByCategoryIDDelegate FindCharacterItemByCategoryID;
            public GetNumCharacterItemProfilesDelegate GetNumCharacterItemProfiles;
            public GetCharacterItemProfileStringLengthDelegate GetCharacterItemProfileStringLength;
            public GetCharacterItemProfileDelegate GetCharacterItemProfile;
            public FindCharacterItemProfileDelegate FindCharacterItemProfile;
            public GetNumCharacterItemMeshesDelegate GetNumCharacterItemMeshes;
            public GetCharacterItemMeshDelegate GetCharacterItemMesh;
            public FindCharacterItemMeshDelegate FindCharacterItemMesh;
            public GetNumCharacterItemGroupsDelegate GetNumCharacterItemGroups;
            public GetCharacterItemGroupDelegate GetCharacterItemGroup;
            public FindCharacterItemGroupByItemIDDelegate FindCharacterItemGroupByItemID;
            public FindCharacterItemGroupByGroupIDDelegate FindCharacterItemGroupByGroupID;
            public GetNumAnimationCategoriesDelegate GetNumAnimationCategories;
            public GetAnimationCategoryDelegate GetAnimationCategory;
            public FindAnimationCategoryDelegate FindAnimationCategory;
            public GetNumAnimationItemsDelegate GetNumAnimationItems;
            public GetAnimationItemDelegate GetAnimationItem;
            public FindAnimationItemDelegate FindAnimationItem;
            public FindAnimationItemByCategoryIDDelegate FindAnimationItemByCategoryID;
            public GetNumAnimationStatesDelegate GetNumAnimationStates;
            public GetAnimationStateDelegate GetAnimationState;
            public FindAnimationStateDelegate FindAnimationState;
            public FindAnimationStateBySkeletonIDDelegate FindAnimationStateBySkeletonID;
            /// <summary>
            /// Named differently from its delegate type and the service method. Only its position
            /// and type matter to native code.
            /// </summary>
            public GetNumAnimationKeepAliveStatesDelegate GetNumberAnimationKeepAliveStates;
            public GetAnimationKeepAliveStateDelegate GetAnimationKeepAliveState;
            public FindAnimationKeepAliveStateDelegate FindAnimationKeepAliveState;
            public GetNumAnimationItemDetailsDelegate GetNumAnimationItemDetails;
            public GetAnimationItemDetailDelegate GetAnimationItemDetail;
            public FindAnimationItemDetailDelegate FindAnimationItemDetail;
            public FindAnimationItemDetailByItemIDDelegate FindAnimationItemDetailByItemID;
            public GetNumAnimationMoodsDelegate GetNumAnimationMoods;
            public GetAnimationMoodDelegate GetAnimationMood;
            public FindAnimationMoodDelegate FindAnimationMood;
            public FindAnimationMoodBySkeletonIDDelegate FindAnimationMoodBySkeletonID;
            public GetNumPropCategoriesDelegate GetNumPropCategories;
            public GetPropCategoryDelegate GetPropCategory;
            public FindPropCategoryDelegate FindPropCategory;
            public GetNumPropItemsDelegate GetNumPropItems;
            public GetPropItemProfileStringLengthDelegate GetPropItemProfileStringLength;
            public GetPropItemDelegate GetPropItem;
            public FindPropItemDelegate FindPropItem;
            public GetNumPropCategoryItemLinksDelegate GetNumPropCategoryItemLinks;
            public GetPropCategoryItemLinkDelegate GetPropCategoryItemLink;
            public FindPropCategoryItemLinkByCategoryIDDelegate FindPropCategoryItemLinkByCategoryID;
            public FindPropCategoryItemLinkByItemIDDelegate FindPropCategoryItemLinkByItemID;
            public GetNumBackdropItemsDelegate GetNumBackdropItems;
            public GetBackdropItemProfileStringLengthDelegate GetBackdropItemProfileStringLength;
            public GetBackdropItemDelegate GetBackdropItem;
            public FindBackdropItemDelegate FindBackdropItem;
            public GetNumLightItemsDelegate GetNumLightItems;
            public GetLightItemProfileStringLengthDelegate GetLightItemProfileStringLength;
            public GetLightItemDelegate GetLightItem;
            public FindLightItemDelegate FindLightItem;
            public GetNumEffectItemsDelegate GetNumEffectItems;
            public GetEffectItemProfileStringLengthDelegate GetEffectItemProfileStringLength;
            public GetEffectItemDelegate GetEffectItem;
            public FindEffectItemDelegate FindEffectItem;
            public GetNumTextureCategoriesDelegate GetNumTextureCategories;
            public GetTextureCategoryDelegate GetTextureCategory;
            public FindTextureCategoryDelegate FindTextureCategory;
            public GetNumTextureItemsDelegate GetNumTextureItems;
            public GetTextureItemDelegate GetTextureItem;
            public FindTextureItemDelegate FindTextureItem;
            /// <summary>
            /// The texture location slot takes a string argument. The sound and preset-scene
            /// location slots below follow the same contract.
            /// </summary>
            public FindTextureItemByLocationDelegate FindTextureItemByLocation;
            public FindTextureItemByCategoryIDDelegate FindTextureItemByCategoryID;
            /// <summary>
            /// The availability slot sits between the texture and sound slots, so moving it would
            /// shift every sound and preset slot after it.
            /// </summary>
            public IsSoundAvailableDelegate IsSoundAvailable;
            public GetNumSoundCategoriesDelegate GetNumSoundCategories;
            public GetSoundCategoryDelegate GetSoundCategory;
            public FindSoundCategoryDelegate FindSoundCategory;
            public GetNumSoundItemsDelegate GetNumSoundItems;
            public GetSoundItemDelegate GetSoundItem;
            public FindSoundItemDelegate FindSoundItem;
            public FindSoundItemByLocationDelegate FindSoundItemByLocation;
            public FindSoundItemByCategoryIDDelegate FindSoundItemByCategoryID;
            public GetNumPresetItemsDelegate GetNumPresetItems;
            public GetPresetItemProfileStringLengthDelegate GetPresetItemProfileStringLength;
            public GetPresetItemDelegate GetPresetItem;
            public FindPresetItemDelegate FindPresetItem;
            public GetNumPresetSceneCategoriesDelegate GetNumPresetSceneCategories;
            public GetPresetSceneCategoryDelegate GetPresetSceneCategory;
            public FindPresetSceneCategoryDelegate FindPresetSceneCategory;
            public GetNumPresetSceneItemDelegate GetNumPresetSceneItems;
            public GetPresetSceneItemDelegate GetPresetSceneItem;
            public FindPresetSceneItemDelegate FindPresetSceneItem;
            public FindPresetSceneItemByLocationDelegate FindPresetSceneItemByLocation;
            public FindPresetSceneItemByCategoryIDDelegate FindPresetSceneItemByCategoryID;
            /// <summary>
            /// The trailing 4-byte marker, set from the same ms_MagicNumber as Header. As the last
            /// field it closes the block after all 130 function-pointer slots, at offset 1048 in a
            /// 64-bit process and 528 in a 32-bit process.
            /// </summary>
            public uint Footer = ms_MagicNumber;
        }
    }
}
