/*
 * Loads, merges and saves content-pack data held in XML files, and drives the download, install
 * and uninstall of content packs. A root index file lists the packs. Load visits each pack's
 * numbered subfolder, counts it as installed only when its ContentPack.xml deserializes, merges
 * that pack's category files into fresh per-kind data objects without duplicates, sorts them, and
 * then swaps them into the fields that the public properties read. Downloads are tracked by
 * mapping pack IDs to file-service download IDs. Installs run the downloaded setup executable and
 * reload; uninstalls are only queued and run in OnExit. A second construction path copies every
 * list from another IDataService so that Save can write it out.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;

using Garvelix.Services.Data.ContentPack;
using Garvelix.Services.Data.Character;
using Garvelix.Services.Data.Animation;
using Garvelix.Services.Data.Prop;
using Garvelix.Services.Data.Asset;
using Garvelix.Services.Data.Preset;
using Garvelix.Services.File;

namespace Garvelix.Services.Data
{
    /// <summary>
    /// Keeps a whole snapshot of the merged content in the m_*Data fields. Every public list
    /// property reads straight from them, and Load replaces them all together.
    /// </summary>
    public class XmlDataService : BaseDataService, IDataService
    {
        /// <summary>
        /// Name of the root index file. It sits directly in Directory, while every other file name
        /// below is resolved inside a pack's numbered subfolder.
        /// </summary>
        private const string ms_ContentFileName = "Content.xml";
        /// <summary>
        /// A pack folder counts as installed only when this file is present and deserializes.
        /// InstallContentPack also checks for it to decide whether setup succeeded.
        /// </summary>
        private const string ms_ContentPackFileName = "ContentPack.xml";
        private const string ms_CharactersFileName = "Characters.xml";
        private const string ms_CharacterItemsFileName = "CharacterItems.xml";
        private const string ms_AnimationsFileName = "Animations.xml";
        private const string ms_PropsFileName = "Props.xml";
        private const string ms_BackdropsFileName = "Backdrops.xml";
        private const string ms_LightsFileName = "Lights.xml";
        private const string ms_EffectsFileName = "Effects.xml";
        private const string ms_AssetsFileName = "Assets.xml";
        private const string ms_PresetsFileName = "Presets.xml";
        
        /// <summary>
        /// Root index read from Content.xml. It lists every known pack, whether or not that pack is
        /// installed.
        /// </summary>
        private ContentPack.Data m_AllContent;
        /// <summary>
        /// Packs whose ContentPack.xml was found during the last Load, in the order the index lists
        /// them.
        /// </summary>
        private List<Pack> m_InstalledContent;
        /// <summary>
        /// Pack IDs queued by UninstallContentPack. Nothing is removed until OnExit runs each
        /// pack's uninstaller.
        /// </summary>
        private List<int> m_ContentPackIDsToUninstall = new List<int>();
        /// <summary>
        /// Maps a pack ID to the download ID returned by the file service. An entry exists from
        /// StartContentPackDownload until EndContentPackDownload, and IsContentPackInstalling tests
        /// only for that entry.
        /// </summary>
        private Dictionary<int, int> m_ContentPackIDToDownloadID = new Dictionary<int, int>();
        private Character.Data m_CharacterData;
        private Character.ItemData m_CharacterItemData;
        private Animation.Data m_AnimationData;
        private PropData m_PropData;
        private LightData m_LightData;
        private EffectData m_EffectData;
        private BackdropData m_BackdropData;
        private Asset.Data m_AssetData;
        private Preset.Data m_PresetData;

        /// <summary>
        /// Builds a service over DefaultDirectory. Construction reads every XML file right away.
        /// </summary>
        public static XmlDataService Create()
        {
            return Create(DefaultDirectory);
        }

        /// <summary>
        /// Builds a service over the given content-pack root. All files are loaded before this
        /// returns.
        /// </summary>
        public static XmlDataService Create(string directory)
        {
            return new XmlDataService(directory);
        }

        /// <summary>
        /// Builds a service that holds copies of another service's lists and reads no files. This
        /// lets that data be written out through Save.
        /// </summary>
        public static XmlDataService Create(IDataService service)
        {
            return new XmlDataService(service);
        }

        /// <summary>
        /// Directory is set before Load runs, because later calls such as Reload,
        /// StartContentPackDownload and OnExit resolve pack folders from it.
        /// </summary>
        private XmlDataService(string directory)
        {
            Directory = directory;
            Load(directory);
        }

        /// <summary>
        /// Each list is a new List&lt;T&gt; copied from the source, so adding or removing entries
        /// here leaves the source's lists as they are. The elements themselves are the same
        /// objects. A null source list throws ArgumentNullException in the List&lt;T&gt; copy
        /// constructor.
        /// </summary>
        private XmlDataService(IDataService service)
        {
            // Directory, m_AllContent and m_InstalledContent stay unset on this path, so
            // ContentPackData and InstalledContentPacks return null for an instance built this
            // way.
            m_CharacterData = new Character.Data();
            m_CharacterData.Styles = new List<Character.Style>(service.CharacterStyles);
            m_CharacterData.DefaultProfiles = new List<Character.DefaultProfile>(service.CharacterDefaultProfiles);
            m_CharacterData.AnimationButtons = new List<Character.AnimationButton>(service.CharacterAnimationButtons);
            
            m_CharacterItemData = new Character.ItemData();
            m_CharacterItemData.Categories = new List<ItemCategory>(service.CharacterItemCategories);
            m_CharacterItemData.Items = new List<Character.Item>(service.CharacterItems);
            m_CharacterItemData.ItemProfiles = new List<ItemProfile>(service.CharacterItemProfiles);
            m_CharacterItemData.ItemMeshes = new List<ItemMesh>(service.CharacterItemMeshes);
            m_CharacterItemData.ItemGroups = new List<ItemGroup>(service.CharacterItemGroups);

            m_AnimationData = new Animation.Data();
            m_AnimationData.Categories = new List<Animation.Category>(service.AnimationCategories);
            m_AnimationData.Items = new List<Animation.Item>(service.AnimationItems);
            m_AnimationData.States = new List<Animation.State>(service.AnimationStates);
            m_AnimationData.KeepAliveStates = new List<Animation.KeepAliveState>(service.AnimationKeepAliveStates);
            m_AnimationData.ItemDetails = new List<Animation.ItemDetail>(service.AnimationItemDetails);
            m_AnimationData.Moods = new List<Animation.Mood>(service.AnimationMoods);

            m_BackdropData = new BackdropData();
            m_BackdropData.Items = new List<Prop.Item>(service.BackdropItems);

            m_PropData = new PropData();
            m_PropData.Categories = new List<Prop.Category>(service.PropCategories);
            m_PropData.Items = new List<Prop.Item>(service.PropItems);
            m_PropData.CategoryItemLinks = new List<CategoryItemLink>(service.PropCategoryItemLinks);

            m_LightData = new LightData();
            m_LightData.Items = new List<Prop.Item>(service.LightItems);

            m_EffectData = new EffectData();
            m_EffectData.Items = new List<Prop.Item>(service.EffectItems);

            m_AssetData = new Asset.Data();
            m_AssetData.TextureCategories = new List<Asset.TextureCategory>(service.TextureCategories);
            m_AssetData.TextureItems = new List<Asset.TextureItem>(service.TextureItems);
            m_AssetData.SoundCategories = new List<Asset.SoundCategory>(service.SoundCategories);
            m_AssetData.SoundItems = new List<Asset.SoundItem>(service.SoundItems);
            
            m_PresetData = new Preset.Data();
            m_PresetData.Items = new List<Preset.Item>(service.PresetItems);
            m_PresetData.SceneCategories = new List<Preset.SceneCategory>(service.PresetSceneCategories);
            m_PresetData.SceneItems = new List<Preset.SceneItem>(service.PresetSceneItems);
        }

        /// <summary>
        /// Returns the PackID of the first item whose ID matches, or -1 when no item matches. An
        /// empty list also gives -1.
        /// </summary>
        private int GetContentPackIDByItemID(List<Garvelix.Services.Data.ContentPack.Item> items, int itemID)
        {
            var item = items.Find(i => i.ID == itemID);
            if (item != null) return item.PackID;
            return -1;
        }

        /// <summary>
        /// Same as the lookup above, but the item must match on both ID and OwnerID. For example,
        /// ID 5 with owner 2 does not match an item with ID 5 and owner 3, so the result is -1.
        /// </summary>
        private int GetContentPackIDByItemIDAndOwnerID(List<Garvelix.Services.Data.ContentPack.Item> items, int itemID, int ownerID)
        {
            var item = items.Find(i => i.ID == itemID && i.OwnerID == ownerID);
            if (item != null) return item.PackID;
            return -1;
        }

        /// <summary>
        /// Runs the queued uninstalls at shutdown. When the queue is empty, nothing happens.
        /// </summary>
        public override void OnExit()
        {
            if (m_ContentPackIDsToUninstall.Count > 0)
            {
                // Uninstalling is skipped entirely while another instance runs, and the user sees
                // an error dialog instead. The queue is left as it is.
                if (!Engine.IsAnotherInstanceRunning)
                {
                    foreach (var contentPackID in m_ContentPackIDsToUninstall)
                    {
                        // Each pack's uninstaller is expected at Directory/<packID>/Uninstall.exe.
                        // A pack whose folder has no uninstaller is passed over silently.
                        var directory = Path.Combine(Directory, contentPackID.ToString());
                        var uninstallFileName = Path.Combine(directory, "Uninstall.exe");

                        if (System.IO.File.Exists(uninstallFileName))
                        {
                            // The /S argument is passed to the uninstaller. WaitForExit makes the
                            // uninstallers run one at a time, in queue order, before shutdown
                            // continues. Process.Start can return null, and then there is nothing
                            // to wait for.
                            var process = Process.Start(uninstallFileName, "/S");
                            if (process != null)
                            {
                                process.WaitForExit();
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(
                        "Garvelix is unable to uninstall your content pack(s)\n" +
                        "because another copy of Garvelix is running.\n\n" +
                        "Please close down all copies of Garvelix and try\n" +
                        "to uninstall the content pack(s) again.",
                        "Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Rereads everything from Directory, replacing all loaded data. Lists that callers
        /// obtained earlier keep holding the old contents.
        /// </summary>
        public override void Reload()
        {
            Load(Directory);
        }

        #region Directory

        public string Directory
        {
            get;
            set;
        }

        /// <summary>
        /// Resolves the pack root relative to the folder of the executing assembly, going one level
        /// up and then into the game folder's Data\ContentPacks. The Data_CHN variant is used only
        /// when Config.IsChinese is true and that folder exists; otherwise the default path is
        /// returned even if it does not exist. GetFullPath collapses the "..", so an assembly in
        /// X\Tools gives X\&lt;game folder&gt;\Data\ContentPacks.
        /// </summary>
        public static string DefaultDirectory
        {
            get
            {
                var assemblyPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string dataPath = System.IO.Path.Combine(assemblyPath, @"..\GarvelixGame\Data\ContentPacks");
                string chineseDataPath = System.IO.Path.Combine(assemblyPath, @"..\GarvelixGame\Data_CHN\ContentPacks");
                dataPath = System.IO.Path.GetFullPath(dataPath);
                chineseDataPath = System.IO.Path.GetFullPath(chineseDataPath);
                if (Config.IsChinese && System.IO.Directory.Exists(chineseDataPath))
                {
                    return chineseDataPath;
                }
                return dataPath;
            }
        }

        /// <summary>
        /// Gives the game folder alongside the assembly's folder, with ".." resolved the same way
        /// as in DefaultDirectory.
        /// </summary>
        public static string InstallDirectory
        {
            get
            {
                var assemblyPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var directory = System.IO.Path.Combine(assemblyPath, @"..\GarvelixGame");
                directory = System.IO.Path.GetFullPath(directory);
                return directory;
            }
        }

        #endregion
        #region Save

        /// <summary>
        /// Writes the data currently held by this instance (the merged data of every loaded pack,
        /// or the copied lists) into directory/&lt;pack ID&gt;/, using the same file names that
        /// Load reads. SaveXml creates the folder as needed.
        /// </summary>
        public void Save(Pack contentPack, string directory)
        {
            directory = Path.Combine(directory, contentPack.ID.ToString());
            SaveCharacters(Path.Combine(directory, ms_CharactersFileName));
            SaveCharacterItems(Path.Combine(directory, ms_CharacterItemsFileName));
            SaveAnimations(Path.Combine(directory, ms_AnimationsFileName));
            SaveProps(Path.Combine(directory, ms_PropsFileName));
            SaveBackdrops(Path.Combine(directory, ms_BackdropsFileName));
            SaveLights(Path.Combine(directory, ms_LightsFileName));
            SaveEffects(Path.Combine(directory, ms_EffectsFileName));
            SaveAssets(Path.Combine(directory, ms_AssetsFileName));
            SavePresets(Path.Combine(directory, ms_PresetsFileName));
            // ContentPack.xml is written last. Load skips a folder without this file, so if a save
            // into a fresh folder stops partway, that folder is not treated as installed.
            SaveContentPack(contentPack, Path.Combine(directory, ms_ContentPackFileName));
        }
        #endregion

        #region ContentPack

        /// <summary>
        /// Returns null until Load has run. That is always the case for an instance built from
        /// another service.
        /// </summary>
        public override ContentPack.Data ContentPackData { get { return m_AllContent; } }
        public override List<Pack> InstalledContentPacks { get { return m_InstalledContent; } }
        /// <summary>
        /// True from StartContentPackDownload until EndContentPackDownload, even after the download
        /// completes, fails or is cancelled.
        /// </summary>
        public override bool IsContentPackInstalling(int packID)
        {
            return m_ContentPackIDToDownloadID.ContainsKey(packID);
        }

        public override bool IsContentPackToBeUninstalled(int packID)
        {
            return m_ContentPackIDsToUninstall.Contains(packID);
        }

        /// <summary>
        /// Downloads the pack's setup file to Directory/&lt;packID&gt;/ContentPack.exe, the path
        /// that InstallContentPack later runs. The pack must appear in AllContentPacks. Because
        /// Dictionary.Add throws on a duplicate key, a second start for a pack that is still
        /// tracked throws unless EndContentPackDownload was called first. The method always returns
        /// true.
        /// </summary>
        public override bool StartContentPackDownload(int packID)
        {
            IFileService fileService = Garvelix.Services.File.ServiceManager.Service;
            var pack = AllContentPacks.Find(p => p.ID == packID);
            string directory = Path.Combine(Directory, packID.ToString());
            string setupFileName = Path.Combine(directory, "ContentPack.exe");
            int fileID = fileService.StartFileDownload(pack.DownloadUrl, setupFileName);
            m_ContentPackIDToDownloadID.Add(packID, fileID);
            RaiseContentPackChanged(packID);

            return true;
        }

        /// <summary>
        /// Passes through the file service's percentage for a tracked download and returns 0 for a
        /// pack with no tracked download.
        /// </summary>
        public override int GetContentPackDownloadPercentage(int packID)
        {
            int fileID = -1;
            if (m_ContentPackIDToDownloadID.TryGetValue(packID, out fileID))
            {
                IFileService fileService = Garvelix.Services.File.ServiceManager.Service;
                return fileService.GetFileDownloadPercentage(fileID);
            }
            return 0;
        }

        /// <summary>
        /// A pack with no tracked download counts as complete, so polling after
        /// EndContentPackDownload reports true.
        /// </summary>
        public override bool IsContentPackDownloadComplete(int packID)
        {
            int fileID = -1;
            if (m_ContentPackIDToDownloadID.TryGetValue(packID, out fileID))
            {
                IFileService fileService = Garvelix.Services.File.ServiceManager.Service;
                return fileService.IsFileDownloadComplete(fileID);
            }
            return true;
        }

        /// <summary>
        /// Returns false for a pack with no tracked download; otherwise it asks the file service.
        /// </summary>
        public override bool IsContentPackDownloadError(int packID)
        {
            int fileID = -1;
            if (m_ContentPackIDToDownloadID.TryGetValue(packID, out fileID))
            {
                IFileService fileService = Garvelix.Services.File.ServiceManager.Service;
                return fileService.IsFileDownloadError(fileID);
            }
            return false;
        }

        /// <summary>
        /// Cancelling leaves the pack's entry in place, so IsContentPackInstalling stays true until
        /// EndContentPackDownload removes it. Untracked packs are ignored and raise no event.
        /// </summary>
        public override void CancelContentPackDownload(int packID)
        {
            int fileID = -1;
            if (m_ContentPackIDToDownloadID.TryGetValue(packID, out fileID))
            {
                IFileService fileService = Garvelix.Services.File.ServiceManager.Service;
                fileService.CancelFileDownload(fileID);

                RaiseContentPackChanged(packID);
            }
        }

        /// <summary>
        /// The entry is removed before the file service is told the download ended. This releases
        /// the pack ID so it can be downloaded again. Untracked packs are ignored.
        /// </summary>
        public override void EndContentPackDownload(int packID)
        {
            int fileID = -1;
            if (m_ContentPackIDToDownloadID.TryGetValue(packID, out fileID))
            {
                m_ContentPackIDToDownloadID.Remove(packID);

                IFileService fileService = Garvelix.Services.File.ServiceManager.Service;
                fileService.EndFileDownload(fileID);

                RaiseContentPackChanged(packID);
            }
        }

        /// <summary>
        /// Runs the downloaded setup silently, checks the result, deletes the setup file and
        /// reloads. Each step runs only if every earlier step succeeded. A missing ContentPack.exe
        /// fails at once without starting any process.
        /// </summary>
        public override bool InstallContentPack(int packID)
        {
            bool success = true;
            IFileService fileService = Garvelix.Services.File.ServiceManager.Service;
            var pack = AllContentPacks.Find(p => p.ID == packID);
            string directory = Path.Combine(Directory, packID.ToString());
            string setupFileName = Path.Combine(directory, "ContentPack.exe");
            
            if(!System.IO.File.Exists(setupFileName))
            {
                success = false;
            }

            if (success)
            {
                // The install target is the parent of the process's current working directory, not
                // Directory. The setup receives it through its /S /D= arguments.
                string workingDirectory = Path.GetFullPath(Path.Combine(System.IO.Directory.GetCurrentDirectory(), ".."));
                var process = Process.Start(setupFileName, string.Format(@"/S /D={0}", workingDirectory));
                if (process != null)
                {
                    process.WaitForExit();
                }
                else
                {
                    success = false;
                }
            }

            // Setup is judged by what it leaves behind: the install counts as failed unless the
            // pack folder now holds ContentPack.xml, whatever exit code the installer returned.
            if (success && !System.IO.File.Exists(Path.Combine(directory, ms_ContentPackFileName)))
            {
                success = false;
            }

            if (success)
            {
                try
                {
                    // Deleting the installer is best effort. A failure to delete is ignored and
                    // does not change the result.
                    System.IO.File.Delete(setupFileName);
                }
                catch (System.Exception)
                {
                }
            }

            if (success)
            {
                // A successful install triggers a full reload, so the new pack's items appear in
                // every list property.
                Load(Directory);
            }

            // Raised on both success and failure, so listeners update after any attempt.
            RaiseContentPackChanged(packID);

            return success;
        }

        /// <summary>
        /// Only queues the pack; the files stay until OnExit. Queuing an ID twice does nothing and
        /// raises no second event.
        /// </summary>
        public override void UninstallContentPack(int packID)
        {
            if (!m_ContentPackIDsToUninstall.Contains(packID))
            {
                m_ContentPackIDsToUninstall.Add(packID);
                RaiseContentPackChanged(packID);
            }
        }

        /// <summary>
        /// Removes a queued uninstall. Listeners are notified only when the pack was actually
        /// queued.
        /// </summary>
        public override void CancelContentPackUninstallation(int packID)
        {
            if (m_ContentPackIDsToUninstall.Contains(packID))
            {
                m_ContentPackIDsToUninstall.Remove(packID);
                RaiseContentPackChanged(packID);
            }
        }
        #endregion
        
        #region Character

        /// <summary>
        /// Each property hands out the live list, so changes made by callers affect this service
        /// directly. After Load or Reload, the properties return new lists and the old references
        /// are out of date.
        /// </summary>
        public override List<Style> CharacterStyles { get { return m_CharacterData.Styles; } }
        public override List<DefaultProfile> CharacterDefaultProfiles { get { return m_CharacterData.DefaultProfiles; } }
        public override List<AnimationButton> CharacterAnimationButtons { get { return m_CharacterData.AnimationButtons; } }


        public override List<ItemCategory> CharacterItemCategories { get { return m_CharacterItemData.Categories; } }
        public override List<Character.Item> CharacterItems { get { return m_CharacterItemData.Items; } }
        public override List<ItemProfile> CharacterItemProfiles { get { return m_CharacterItemData.ItemProfiles; } }
        public override List<ItemMesh> CharacterItemMeshes { get { return m_CharacterItemData.ItemMeshes; } }
        public override List<ItemGroup> CharacterItemGroups { get { return m_CharacterItemData.ItemGroups; } }
        #endregion
        #region Animation

        public override List<Animation.Category> AnimationCategories { get { return m_AnimationData.Categories; } }
        public override List<Animation.Item> AnimationItems { get { return m_AnimationData.Items; } }
        public override List<State> AnimationStates { get { return m_AnimationData.States; } }
        public override List<KeepAliveState> AnimationKeepAliveStates { get { return m_AnimationData.KeepAliveStates; } }
        public override List<ItemDetail> AnimationItemDetails { get { return m_AnimationData.ItemDetails; } }
        public override List<Mood> AnimationMoods { get { return m_AnimationData.Moods; } }
        #endregion
        #region Props

        public override List<Prop.Category> PropCategories { get { return m_PropData.Categories; } }
        public override List<Prop.Item> PropItems { get { return m_PropData.Items; } }
        public override List<CategoryItemLink> PropCategoryItemLinks { get { return m_PropData.CategoryItemLinks; } }

        public override List<Prop.Item> BackdropItems { get { return m_BackdropData.Items; } }
        public override List<Prop.Item> LightItems { get { return m_LightData.Items; } }
        public override List<Prop.Item> EffectItems { get { return m_EffectData.Items; } }
        #endregion
        #region Assets

        public override List<TextureCategory> TextureCategories { get { return m_AssetData.TextureCategories; } }
        public override List<TextureItem> TextureItems { get { return m_AssetData.TextureItems; } }
        public override List<SoundCategory> SoundCategories { get { return m_AssetData.SoundCategories; } }
        public override List<SoundItem> SoundItems { get { return m_AssetData.SoundItems; } }
        #endregion
        #region Presets

        public override List<Preset.Item> PresetItems { get { return m_PresetData.Items; } }
        public override List<SceneCategory> PresetSceneCategories { get { return m_PresetData.SceneCategories; } }
        public override List<SceneItem> PresetSceneItems { get { return m_PresetData.SceneItems; } }
        #endregion

        #region Merge Distinct Helper

        /// <summary>
        /// Combines two lists with LINQ Union: first the distinct items of a, then the items of b
        /// not already present. Equality follows the default comparer of T. For example, a=[x,y]
        /// and b=[y,z] give [x,y,z] when both y entries are equal.
        /// </summary>
        List<T> MergeDistinct<T>(List<T> a, List<T> b)
        {
            return a.Union<T>(b).ToList();
        }
        #endregion
        #region Load

        /// <summary>
        /// Builds the complete new data set in locals and assigns the fields only at the end. If
        /// reading or deserializing any file throws, the data loaded before stays in place.
        /// </summary>
        private void Load(string directory)
        {
            var allContent = LoadXml<ContentPack.Data>(Path.Combine(directory, ms_ContentFileName));

            var installedContentPacks = new List<Pack>();

            var characters = new Character.Data();
            var characterItems = new Character.ItemData();
            var animations = new Animation.Data();
            var props = new PropData();
            var backdrops = new BackdropData();
            var lights = new LightData();
            var effects = new EffectData();
            var assets = new Asset.Data();
            var presets = new Preset.Data();
            
            // Packs are merged in the order the index lists them. Because Union keeps the first
            // occurrence, an item that equals one from an earlier pack is dropped.
            foreach (var packInfo in allContent.ContentPacks)
            {
                var contentPackDir = Path.Combine(directory, packInfo.ID.ToString());

                string fileName = Path.Combine(contentPackDir, ms_ContentPackFileName);

                // A pack listed in the index but missing its ContentPack.xml is skipped
                // completely, so none of its category files are read.
                var contentPack = LoadXml<Pack>(fileName);
                if (contentPack != null)
                {
                    installedContentPacks.Add(contentPack);

                    // The index entry packInfo is attached to the items, not the pack object just
                    // read from ContentPack.xml. Character items and animations receive no pack
                    // reference.
                    LoadCharacters(packInfo, characters, Path.Combine(contentPackDir, ms_CharactersFileName));
                    LoadCharacterItems(characterItems, Path.Combine(contentPackDir, ms_CharacterItemsFileName));
                    LoadAnimations(animations, Path.Combine(contentPackDir, ms_AnimationsFileName));
                    LoadProps(packInfo, props, Path.Combine(contentPackDir, ms_PropsFileName));
                    LoadBackdrops(packInfo, backdrops, Path.Combine(contentPackDir, ms_BackdropsFileName));
                    LoadLights(packInfo, lights, Path.Combine(contentPackDir, ms_LightsFileName));
                    LoadEffects(packInfo, effects, Path.Combine(contentPackDir, ms_EffectsFileName));
                    LoadAssets(packInfo, assets, Path.Combine(contentPackDir, ms_AssetsFileName));
                    LoadPresets(packInfo, presets, Path.Combine(contentPackDir, ms_PresetsFileName));
                }
            }

            // Sorting happens once, after every pack is merged. OrderBy is stable, so items with
            // equal keys keep their merge order. Names are compared with invariant culture,
            // ignoring case: "Alpha" comes before "beta" when SortOrder is the same.
            characters.Styles = new List<Style>(characters.Styles.OrderBy(s => s.SortOrder).ThenBy(s => s.Name, StringComparer.InvariantCultureIgnoreCase));
            
            // Categories are grouped by ParentCategoryID first, then SortOrder, then name.
            // Character items are ordered by SortOrder alone, so ties keep the order of the packs.
            characterItems.Categories = new List<ItemCategory>(characterItems.Categories.OrderBy(c => c.ParentCategoryID).ThenBy(c => c.SortOrder).ThenBy(c => c.Name, StringComparer.InvariantCultureIgnoreCase));
            characterItems.Items = new List<Character.Item>(characterItems.Items.OrderBy(i => i.SortOrder));

            animations.Categories = new List<Animation.Category>(animations.Categories.OrderBy(c => c.SortOrder).ThenBy(c => c.Name, StringComparer.InvariantCultureIgnoreCase));
            // These animation items, like sound items below, break SortOrder ties with the default
            // string comparer rather than the case-insensitive one.
            animations.Items = new List<Animation.Item>(animations.Items.OrderBy(i => i.SortOrder).ThenBy(i => i.Name));
            
            props.Categories = new List<Prop.Category>(props.Categories.OrderBy(c => c.ParentCategoryID).ThenBy(c => c.SortOrder).ThenBy(c => c.Name, StringComparer.InvariantCultureIgnoreCase));
            props.Items = new List<Prop.Item>(props.Items.OrderBy(i => i.SortOrder).ThenBy(i => i.Name, StringComparer.InvariantCultureIgnoreCase));
            backdrops.Items = new List<Prop.Item>(backdrops.Items.OrderBy(i => i.SortOrder).ThenBy(i => i.Name, StringComparer.InvariantCultureIgnoreCase));
            lights.Items = new List<Prop.Item>(lights.Items.OrderBy(i => i.SortOrder).ThenBy(i => i.Name, StringComparer.InvariantCultureIgnoreCase));
            effects.Items = new List<Prop.Item>(effects.Items.OrderBy(i => i.SortOrder).ThenBy(i => i.Name, StringComparer.InvariantCultureIgnoreCase));

            assets.SoundCategories = new List<Asset.SoundCategory>(assets.SoundCategories.OrderBy(c => c.ParentCategoryID).ThenBy(c => c.SortOrder).ThenBy(c => c.Name, StringComparer.InvariantCultureIgnoreCase));
            assets.SoundItems = new List<Asset.SoundItem>(assets.SoundItems.OrderBy(i => i.SortOrder).ThenBy(i => i.Name));

            assets.TextureCategories = new List<Asset.TextureCategory>(assets.TextureCategories.OrderBy(c => c.ParentCategoryID).ThenBy(c => c.SortOrder).ThenBy(c => c.Name, StringComparer.InvariantCultureIgnoreCase));
            assets.TextureItems = new List<Asset.TextureItem>(assets.TextureItems.OrderBy(i => i.SortOrder).ThenBy(i => i.Name, StringComparer.InvariantCultureIgnoreCase));

            presets.Items = new List<Preset.Item>(presets.Items.OrderBy(i => i.SortOrder).ThenBy(i => i.Name, StringComparer.InvariantCultureIgnoreCase));
            presets.SceneCategories = new List<Preset.SceneCategory>(presets.SceneCategories.OrderBy(c => c.ParentCategoryID).ThenBy(c => c.SortOrder).ThenBy(c => c.Name, StringComparer.InvariantCultureIgnoreCase));
            presets.SceneItems = new List<Preset.SceneItem>(presets.SceneItems.OrderBy(i => i.SortOrder).ThenBy(i => i.Name, StringComparer.InvariantCultureIgnoreCase));

            // All eleven fields are swapped in one block under lock(this). Any code that also
            // locks this instance sees either the whole old set or the whole new set.
            lock (this)
            {
                m_AllContent = allContent;
                m_InstalledContent = installedContentPacks;
                m_CharacterData = characters;
                m_CharacterItemData = characterItems;
                m_AnimationData = animations;
                m_PropData = props;
                m_BackdropData = backdrops;
                m_LightData = lights;
                m_EffectData = effects;
                m_AssetData = assets;
                m_PresetData = presets;
            }

            // Listeners are notified only after every field holds the new data.
            RaiseLoaded();
        }

        /// <summary>
        /// Tags each incoming style with its pack before merging. Default profiles and animation
        /// buttons are merged without a pack reference. A missing Characters.xml leaves the
        /// accumulator unchanged.
        /// </summary>
        private void LoadCharacters(ContentPack.Pack pack, Character.Data characters, string fileName)
        {
            var c = LoadXml<Character.Data>(fileName);
            if (c != null)
            {
                c.Styles.ForEach(s => s.ContentPack = pack);
                characters.Styles = MergeDistinct<Style>(characters.Styles, c.Styles);
                characters.DefaultProfiles = MergeDistinct<DefaultProfile>(characters.DefaultProfiles, c.DefaultProfiles);
                characters.AnimationButtons = MergeDistinct<AnimationButton>(characters.AnimationButtons, c.AnimationButtons);
            }
        }

        /// <summary>
        /// Merges all five character-item lists from one pack. If the file is missing, nothing is
        /// merged.
        /// </summary>
        private void LoadCharacterItems(Character.ItemData items, string fileName)
        {
            var c = LoadXml<Character.ItemData>(fileName);
            if (c != null)
            {
                items.Categories = MergeDistinct<ItemCategory>(items.Categories, c.Categories);
                items.Items = MergeDistinct<Character.Item>(items.Items, c.Items);
                items.ItemProfiles = MergeDistinct<ItemProfile>(items.ItemProfiles, c.ItemProfiles);
                items.ItemMeshes = MergeDistinct<ItemMesh>(items.ItemMeshes, c.ItemMeshes);
                items.ItemGroups = MergeDistinct<ItemGroup>(items.ItemGroups, c.ItemGroups);
            }
        }

        /// <summary>
        /// Merges the six animation lists from one pack. No pack reference is attached here.
        /// </summary>
        private void LoadAnimations(Animation.Data animations, string fileName)
        {
            var a = LoadXml<Animation.Data>(fileName);
            if (a != null)
            {
                animations.Categories = MergeDistinct<Animation.Category>(animations.Categories, a.Categories);
                animations.Items = MergeDistinct<Animation.Item>(animations.Items, a.Items);
                animations.States = MergeDistinct<Animation.State>(animations.States, a.States);
                animations.KeepAliveStates = MergeDistinct<Animation.KeepAliveState>(animations.KeepAliveStates, a.KeepAliveStates);
                animations.ItemDetails = MergeDistinct<Animation.ItemDetail>(animations.ItemDetails, a.ItemDetails);
                animations.Moods = MergeDistinct<Animation.Mood>(animations.Moods, a.Moods);
            }
        }

        /// <summary>
        /// Only prop items are tagged with the pack. Categories and category-item links are merged
        /// as they are.
        /// </summary>
        private void LoadProps(ContentPack.Pack pack, PropData props, string fileName)
        {
            var p = LoadXml<PropData>(fileName);
            if (p != null)
            {
                p.Items.ForEach(i => i.ContentPack = pack);
                props.Categories = MergeDistinct<Prop.Category>(props.Categories, p.Categories);
                props.Items = MergeDistinct<Prop.Item>(props.Items, p.Items);
                props.CategoryItemLinks = MergeDistinct<CategoryItemLink>(props.CategoryItemLinks, p.CategoryItemLinks);
            }
        }

        /// <summary>
        /// Backdrops, lights and effects all use Prop.Item, and each type is tagged and merged into
        /// its own accumulator.
        /// </summary>
        private void LoadBackdrops(ContentPack.Pack pack, BackdropData backdrops, string fileName)
        {
            var b = LoadXml<BackdropData>(fileName);
            if (b != null)
            {
                b.Items.ForEach(i => i.ContentPack = pack);
                backdrops.Items = MergeDistinct<Prop.Item>(backdrops.Items, b.Items);
            }
        }

        private void LoadLights(ContentPack.Pack pack, LightData lights, string fileName)
        {
            var l = LoadXml<LightData>(fileName);
            if (l != null)
            {
                l.Items.ForEach(i => i.ContentPack = pack);
                lights.Items = MergeDistinct<Prop.Item>(lights.Items, l.Items);
            }
        }

        private void LoadEffects(ContentPack.Pack pack, EffectData effects, string fileName)
        {
            var e = LoadXml<EffectData>(fileName);
            if (e != null)
            {
                e.Items.ForEach(i => i.ContentPack = pack);
                effects.Items = MergeDistinct<Prop.Item>(effects.Items, e.Items);
            }
        }

        /// <summary>
        /// Texture and sound items are tagged with the pack, while their categories are not.
        /// </summary>
        private void LoadAssets(ContentPack.Pack pack, Asset.Data assets, string fileName)
        {
            var a = LoadXml<Asset.Data>(fileName);
            if (a != null)
            {
                a.TextureItems.ForEach(i => i.ContentPack = pack);
                a.SoundItems.ForEach(i => i.ContentPack = pack);
                assets.TextureCategories = MergeDistinct<Asset.TextureCategory>(assets.TextureCategories, a.TextureCategories);
                assets.TextureItems = MergeDistinct<Asset.TextureItem>(assets.TextureItems, a.TextureItems);
                assets.SoundCategories = MergeDistinct<Asset.SoundCategory>(assets.SoundCategories, a.SoundCategories);
                assets.SoundItems = MergeDistinct<Asset.SoundItem>(assets.SoundItems, a.SoundItems);
            }
        }

        /// <summary>
        /// Only scene items receive the pack reference. Preset items and scene categories are
        /// merged untagged.
        /// </summary>
        private void LoadPresets(ContentPack.Pack pack, Preset.Data presets, string fileName)
        {
            var p = LoadXml<Preset.Data>(fileName);
            if (p != null)
            {
                p.SceneItems.ForEach(i => i.ContentPack = pack);
                presets.Items = MergeDistinct<Preset.Item>(presets.Items, p.Items);
                presets.SceneCategories = MergeDistinct<Preset.SceneCategory>(presets.SceneCategories, p.SceneCategories);
                presets.SceneItems = MergeDistinct<Preset.SceneItem>(presets.SceneItems, p.SceneItems);
            }
        }
        #endregion
        #region Save

        /// <summary>
        /// Each Save* helper writes one whole field. The file is replaced, not merged with anything
        /// already on disk.
        /// </summary>
        private void SaveCharacters(string fileName)
        {
            SaveXml(m_CharacterData, fileName);
        }

        private void SaveCharacterItems(string fileName)
        {
            SaveXml(m_CharacterItemData, fileName);
        }

        private void SaveAnimations(string fileName)
        {
            SaveXml(m_AnimationData, fileName);
        }

        private void SaveProps(string fileName)
        {
            SaveXml(m_PropData, fileName);
        }

        private void SaveBackdrops(string fileName)
        {
            SaveXml(m_BackdropData, fileName);
        }

        private void SaveLights(string fileName)
        {
            SaveXml(m_LightData, fileName);
        }

        private void SaveEffects(string fileName)
        {
            SaveXml(m_EffectData, fileName);
        }

        private void SaveAssets(string fileName)
        {
            SaveXml(m_AssetData, fileName);
        }

        private void SavePresets(string fileName)
        {
            SaveXml(m_PresetData, fileName);
        }  

        private void SaveContentPack(Pack contentPack, string fileName)
        {
            SaveXml(contentPack, fileName);
        }
        #endregion
        #region XML Load/Save

        /// <summary>
        /// Returns default(T), which is null for these data classes, when the file does not exist.
        /// Callers use that null to mean that a pack has no file of this kind. Malformed XML makes
        /// Deserialize throw, and the exception propagates.
        /// </summary>
        private T LoadXml<T>(string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            return default(T);
        }

        /// <summary>
        /// Creates the target folder first, which does nothing if it already exists.
        /// FileMode.Create truncates any existing file, so every save is a full rewrite.
        /// </summary>
        private void SaveXml<T>(T data, string fileName)
        {
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            namespaces.Add("", "");
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                serializer.Serialize(stream, data, namespaces);
            }
        }
        #endregion
    }
}
