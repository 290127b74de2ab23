/*
 * Builds the navigation bar's menu model: a flat list of top-level menus and buttons, whose items
 * pair a localisation key, an icon path and a command from GlobalCommands. BuildMenus clears Items
 * and runs the builders in a fixed order, and that order is the order of entries in the list. The
 * last three entries, the system menu, Redo and Undo, are right-aligned. CreateMenu and
 * CreateMenuItem derive labels from names through Localise and icon paths from the NavBar resource
 * folder, and CreateTogglableMenuItem pairs two items for a setting that flips. Licence, language
 * and renderer settings are read only while building, so later changes appear after a rebuild.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Commands;

namespace Garvelix.UI.ViewModel.NavBar
{
    public class MainMenu
    {
        /// <summary>
        /// Items starts empty, and nothing is listed until BuildMenus is called.
        /// </summary>
        public MainMenu()
        {
            Items = new ObservableCollection<IMenuItem>();
        }

        #region Properties

        /// <summary>
        /// The private setter keeps one collection instance for the object's lifetime, so anything
        /// bound to it sees the Clear and Add notifications rather than a replaced list.
        /// </summary>
        public ObservableCollection<IMenuItem> Items { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Clearing first makes repeated calls rebuild the menus instead of appending duplicates.
        /// Each builder appends one entry except BuildTools, which appends two, giving eleven
        /// entries in all.
        /// </summary>
        public void BuildMenus()
        {
            Items.Clear();
            BuildFileMenu();
            BuildCreateMenu();
            BuildEditMenu();
            BuildViewMenu();
            BuildPrepareMenu();
            BuildDirectMenu();
            BuildToolsMenu();
            BuildVideoMenu();
            BuildSystemMenu();
            BuildTools();
        }

        /// <summary>
        /// Separator.Instance is one shared object added at several positions here and in the other
        /// menus.
        /// </summary>
        private void BuildFileMenu()
        {
            Menu menu = CreateMenu("FILE");
            menu.Items.Add(CreateMenuItem("NEW_SCENE", "File/New", GlobalCommands.ShowNewSceneDialog));
            menu.Items.Add(CreateMenuItem("OPEN_SCENE", "File/Open", GlobalCommands.ShowOpenSceneDialog));
            menu.Items.Add(CreateMenuItem("SAVE_SCENE", "File/Save", GlobalCommands.SaveSet));
            menu.Items.Add(CreateMenuItem("SAVE_SCENE_AS", "File/SaveAs", GlobalCommands.ShowSaveSceneAsDialog));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("OPTIONS", "File/Options", GlobalCommands.ShowOptionsDialog));
            // The licence activation item sits in the File menu but takes its icon from the Tools
            // folder.
            menu.Items.Add(CreateMenuItem("LICENCE_ACTIVATION", "Tools/LicenseActivation", GlobalCommands.ShowLicenseActivationDialog));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("EXIT", "File/Exit", GlobalCommands.RequestExit));
            Items.Add(menu);
        }

        private void BuildCreateMenu()
        {
            Menu menu = CreateMenu("CREATE");
            menu.Items.Add(CreateMenuItem("CREATE_CHARACTERS", "Create/Character", GlobalCommands.ShowCreateCharactersDialog));
            menu.Items.Add(CreateMenuItem("CREATE_PROPS", "Create/Prop", GlobalCommands.ShowCreatePropsDialog));
            menu.Items.Add(CreateMenuItem("CREATE_BACKDROPS", "Create/Backdrop", GlobalCommands.ShowCreateBackdropsDialog));
            menu.Items.Add(CreateMenuItem("CREATE_EFFECTS", "Create/Effect", GlobalCommands.ShowCreateEffectsDialog));
            menu.Items.Add(CreateMenuItem("CREATE_LIGHTS", "Create/Light", GlobalCommands.ShowCreateLightsDialog));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("CREATE_WORDS", "Create/Words", GlobalCommands.ShowCreateWordsDialog));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("CREATE_CAMERA", "Create/Camera", GlobalCommands.CreateCamera));
            menu.Items.Add(Separator.Instance);
            // The last argument sets RequiresPlayPlus from the licence's IsPlay flag at build
            // time. The two false values keep the default alignment and reuse the normal image for
            // highlight.
            menu.Items.Add(CreateMenuItem("IMPORT", "Create/Import", GlobalCommands.ShowImportDialog, false, false, GarvelixViewModel.Instance.Licence.IsPlay));
            Items.Add(menu);
        }

        private void BuildEditMenu()
        {
            Menu menu = CreateMenu("EDIT");
            menu.Items.Add(CreateMenuItem("SELECT_ALL", "Edit/SelectAll", GlobalCommands.SelectAll));
            menu.Items.Add(CreateMenuItem("SELECT_NONE", "Edit/SelectNone", GlobalCommands.SelectNone));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("CUT", "Edit/Cut", GlobalCommands.CutChosenActor));
            menu.Items.Add(CreateMenuItem("COPY", "Edit/Copy", GlobalCommands.CopyChosenActor));
            menu.Items.Add(CreateMenuItem("PASTE", "Edit/Paste", GlobalCommands.Paste));
            menu.Items.Add(CreateMenuItem("DELETE", "Edit/Delete", GlobalCommands.DeleteChosenActor));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("GROUP", "Edit/Group", GlobalCommands.GroupChosenActor));
            menu.Items.Add(CreateMenuItem("UNGROUP", "Edit/Ungroup", GlobalCommands.UngroupChosenActor));
            // Lock and Unlock share one slot: TogglableMenuItem receives both items, each with its
            // own label, image and command.
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("LOCK", "Edit/Lock", GlobalCommands.LockChosenActor), CreateMenuItem("UNLOCK", "Edit/Unlock", GlobalCommands.UnlockChosenActor)));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("EDIT_ENVIRONMENT", "Edit/Environment", GlobalCommands.ShowEditEnvironmentDialog));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("EDIT_ACTOR", "Edit/Edit", GlobalCommands.ShowEditChosenActorDialog));
            Items.Add(menu);
        }

        private void BuildViewMenu()
        {
            Menu menu = CreateMenu("VIEW");
            // Pairs in this menu are passed as the first state then its opposite, such as
            // UNLIT_MODE before LIT_MODE and SHOW_ before HIDE_.
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("UNLIT_MODE", "View/UnlitMode", GlobalCommands.UnlitMode), CreateMenuItem("LIT_MODE", "View/LitMode", GlobalCommands.LitMode)));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("LOOK_AT", "View/LookAt", GlobalCommands.LookAtChosenActor));
            menu.Items.Add(CreateMenuItem("MOVE_TO", "View/MoveTo", GlobalCommands.MoveToChosenActor));
            menu.Items.Add(Separator.Instance);
            // Both halves of this toggle and the ones below use the same image name, so only the
            // label, keys and command differ between states.
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("SHOW_EFFECTS", "View/Effects", GlobalCommands.ShowEffects), CreateMenuItem("HIDE_EFFECTS", "View/Effects", GlobalCommands.HideEffects)));
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("SHOW_LIGHTS", "View/Lights", GlobalCommands.ShowLights), CreateMenuItem("HIDE_LIGHTS", "View/Lights", GlobalCommands.HideLights)));
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("SHOW_INVISIBLE", "View/Invisible", GlobalCommands.ShowInvisible), CreateMenuItem("HIDE_INVISIBLE", "View/Invisible", GlobalCommands.HideInvisible)));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("SHOW_CAMERAS", "View/Cameras", GlobalCommands.ShowCameras), CreateMenuItem("HIDE_CAMERAS", "View/Cameras", GlobalCommands.HideCameras)));
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("SHOW_CAMERAS_WINDOW", "View/CamerasWindow", GlobalCommands.ShowAllCamerasDialog), CreateMenuItem("HIDE_CAMERAS_WINDOW", "View/CamerasWindow", GlobalCommands.HideAllCamerasDialog)));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("SHOW_SCENE_WINDOW", "View/SceneWindow", GlobalCommands.ShowSceneDialog), CreateMenuItem("HIDE_SCENE_WINDOW", "View/SceneWindow", GlobalCommands.HideSceneDialog)));
            // The render layers toggle is added only when the current options report DirectX 11. A
            // later renderer change shows up only after BuildMenus runs again.
            if (IsDirectX11())
            {
                menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("SHOW_RENDER_LAYERS_WINDOW", "View/RenderLayersWindow", GlobalCommands.ShowRenderLayersDialog, false, false, GarvelixViewModel.Instance.Licence.IsPlay), CreateMenuItem("HIDE_RENDER_LAYERS_WINDOW", "View/RenderLayersWindow", GlobalCommands.HideRenderLayersDialog, false, false, GarvelixViewModel.Instance.Licence.IsPlay)));
            }
            Items.Add(menu);
        }

        private void BuildPrepareMenu()
        {
            // Names and images follow one pattern. PREPARE_AUDIO with "Prepare/Audio" gives the
            // label key "[UINavBar]ITEM_PREPARE_AUDIO" and the icon
            // "/Resources/NavBar/Prepare/Audio.png".
            Menu menu = CreateMenu("PREPARE");
            menu.Items.Add(CreateMenuItem("PREPARE_AUDIO", "Prepare/Audio", GlobalCommands.PrepareAudio));
            menu.Items.Add(CreateMenuItem("PREPARE_DIALOGUE", "Prepare/Dialogue", GlobalCommands.PrepareDialogue));
            menu.Items.Add(CreateMenuItem("PREPARE_SOUND_EFFECTS", "Prepare/SoundEffects", GlobalCommands.PrepareSoundEffects));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("PREPARE_CAMERA_CUTS", "Prepare/CameraCuts", GlobalCommands.PrepareCameraCuts));
            menu.Items.Add(CreateMenuItem("PREPARE_CAMERA_MOVEMENT", "Prepare/CameraMovement", GlobalCommands.PrepareCameraMovement));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("PREPARE_CHARACTER_ACTIONS", "Prepare/CharacterActions", GlobalCommands.PrepareCharacterActions));
            menu.Items.Add(CreateMenuItem("PREPARE_CHARACTER_PROPERTIES", "Prepare/CharacterProperties", GlobalCommands.PrepareCharacterProperties));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("PREPARE_OBJECT_PROPERTIES", "Prepare/ObjectProperties", GlobalCommands.PrepareObjectProperties));
            menu.Items.Add(CreateMenuItem("PREPARE_OBJECT_MOVEMENT", "Prepare/ObjectMovement", GlobalCommands.PrepareObjectMovement));
            Items.Add(menu);
        }

        private void BuildDirectMenu()
        {
            // Uses the same groups as the Prepare menu, plus eyes-and-head and character movement
            // items, each bound to its own Direct command.
            Menu menu = CreateMenu("DIRECT");
            menu.Items.Add(CreateMenuItem("DIRECT_DIALOGUE", "Direct/Dialogue", GlobalCommands.DirectDialogue));
            menu.Items.Add(CreateMenuItem("DIRECT_SOUND_EFFECTS", "Direct/SoundEffects", GlobalCommands.DirectSoundEffects));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("DIRECT_CAMERA_CUTS", "Direct/CameraCuts", GlobalCommands.DirectCameraCuts));
            menu.Items.Add(CreateMenuItem("DIRECT_CAMERA_MOVEMENT", "Direct/CameraMovement", GlobalCommands.DirectCameraMovement));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("DIRECT_CHARACTER_EYES_AND_HEAD", "Direct/CharacterEyesAndHead", GlobalCommands.DirectCharacterEyesAndHead));
            menu.Items.Add(CreateMenuItem("DIRECT_CHARACTER_ACTIONS", "Direct/CharacterActions", GlobalCommands.DirectCharacterActions));
            menu.Items.Add(CreateMenuItem("DIRECT_CHARACTER_PROPERTIES", "Direct/CharacterProperties", GlobalCommands.DirectCharacterProperties));
            menu.Items.Add(CreateMenuItem("DIRECT_CHARACTER_MOVEMENT", "Direct/CharacterMovement", GlobalCommands.DirectCharacterMovement));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("DIRECT_OBJECT_PROPERTIES", "Direct/ObjectProperties", GlobalCommands.DirectObjectProperties));
            menu.Items.Add(CreateMenuItem("DIRECT_OBJECT_MOVEMENT", "Direct/ObjectMovement", GlobalCommands.DirectObjectMovement));
            Items.Add(menu);
        }

        private void BuildToolsMenu()
        {
            Menu menu = CreateMenu("TOOLS");
            menu.Items.Add(CreateMenuItem("TIMELINE", "Tools/Timeline", GlobalCommands.ShowTimeline));
            menu.Items.Add(Separator.Instance);
            // Snapping uses one image for both toggle states.
            menu.Items.Add(CreateTogglableMenuItem(CreateMenuItem("ENABLE_SNAPPING", "Tools/Snapping", GlobalCommands.EnableSnapping), CreateMenuItem("DISABLE_SNAPPING", "Tools/Snapping", GlobalCommands.DisableSnapping)));
            menu.Items.Add(Separator.Instance);
            // Like Import, this item is flagged RequiresPlayPlus from the licence's IsPlay value
            // when the menu is built.
            menu.Items.Add(CreateMenuItem("CONTENT_PACKS", "Tools/ContentPacks", GlobalCommands.ShowContentPacksDialog, false, false, GarvelixViewModel.Instance.Licence.IsPlay));
            Items.Add(menu);
        }

        private void BuildVideoMenu()
        {
            Menu menu = CreateMenu("VIDEO");
            menu.Items.Add(CreateMenuItem("MAKE_VIDEO", "Video/MakeVideo", GlobalCommands.ShowMakeVideoDialog));
            // Both branches add a separator and an upload item bound to the same
            // ShowUploadVideoDialog command. IsChinese picks only the label key and icon.
            if (GarvelixViewModel.Instance.IsChinese)
            {
                menu.Items.Add(Separator.Instance);
                menu.Items.Add(CreateMenuItem("UPLOAD_TUDOU", "Video/UploadTudou", GlobalCommands.ShowUploadVideoDialog));
            }
            else
            {
                menu.Items.Add(Separator.Instance);
                menu.Items.Add(CreateMenuItem("UPLOAD_YOUTUBE", "Video/UploadYouTube", GlobalCommands.ShowUploadVideoDialog));
            }
            Items.Add(menu);
        }

        private void BuildSystemMenu()
        {
            // An empty name gives the menu a null label, so it carries only its icon. With
            // hasHighlightImage true, the highlight becomes
            // "/Resources/NavBar/System/System_sel.png" instead of the normal image.
            Menu menu = CreateMenu(string.Empty, "System/System", true, true);
            menu.Items.Add(CreateMenuItem("WELCOME", "System/Welcome", GlobalCommands.ShowWelcomeDialog));
            menu.Items.Add(CreateMenuItem("KEYBOARD", "System/Keyboard", GlobalCommands.ShowKeyboardHelpDialog));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("TUTORIALS", "System/Tutorials", GlobalCommands.LaunchTutorials));
            menu.Items.Add(CreateMenuItem("FORUM", "System/Forum", GlobalCommands.LaunchForum));
            menu.Items.Add(Separator.Instance);
            menu.Items.Add(CreateMenuItem("ABOUT", "System/About", GlobalCommands.ShowAboutDialog));
            Items.Add(menu);
        }

        private void BuildTools()
        {
            // Redo and Undo are top-level items rather than menus. The empty name leaves Label and
            // Keys null, and both are right-aligned with their own "_sel" highlight icons.
            Items.Add(CreateMenuItem(string.Empty, "Redo", GlobalCommands.Redo, true, true));
            Items.Add(CreateMenuItem(string.Empty, "Undo", GlobalCommands.Undo, true, true));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns a key rather than translated text: "ITEM_EXIT" becomes "[UINavBar]ITEM_EXIT".
        /// </summary>
        private string Localise(string text)
        {
            return "[UINavBar]" + text;
        }

        private Menu CreateMenu(string name, string image = "", bool isRightAligned = false, bool hasHighlightImage = false)
        {
            // An empty image gives a null NormalImage. Without hasHighlightImage the highlight
            // path is the same as the normal one.
            string normalBitmap = string.IsNullOrEmpty(image) ? null : "/Resources/NavBar/" + image + ".png";
            Menu menu = new Menu
            {
                Label = string.IsNullOrEmpty(name) ? null : this.Localise("MENU_" + name),
                NormalImage = normalBitmap,
                HighlightImage = hasHighlightImage ? "/Resources/NavBar/" + image + "_sel.png" : normalBitmap,
                IsRightAligned = isRightAligned
            };
            return menu;
        }

        /// <summary>
        /// Label and Keys come from the same name with ITEM_ and KEYS_ prefixes, so "CUT" yields
        /// "[UINavBar]ITEM_CUT" and "[UINavBar]KEYS_CUT". An empty name leaves both null.
        /// </summary>
        private IMenuItem CreateMenuItem(string name, string image, ICommand command, bool isRightAligned = false, bool hasHighlightImage = false, bool requiresPlayPlus = false)
        {
            string normalBitmap = string.IsNullOrEmpty(image) ? null : "/Resources/NavBar/" + image + ".png";
            MenuItem item = new MenuItem
            {
                Label = string.IsNullOrEmpty(name) ? null : this.Localise("ITEM_" + name),
                Keys = string.IsNullOrEmpty(name) ? null : this.Localise("KEYS_" + name),
                NormalImage = normalBitmap,
                HighlightImage = hasHighlightImage ? "/Resources/NavBar/" + image + "_sel.png" : normalBitmap,
                Command = command,
                IsRightAligned = isRightAligned,
                RequiresPlayPlus = requiresPlayPlus
            };
            return item;
        }

        /// <summary>
        /// The two items are passed on in the order given. Callers list the first state first, so
        /// the pairing order is set at each call site.
        /// </summary>
        private IMenuItem CreateTogglableMenuItem(IMenuItem item1, IMenuItem item2)
        {
            return new TogglableMenuItem(item1, item2);
        }

        /// <summary>
        /// GetOptions fills five values through out parameters, but only isDirectX11 is used. The
        /// options are queried again on every call.
        /// </summary>
        private bool IsDirectX11()
        {
            bool canDirectX11, isDirectX11;
            float volume;
            bool isMouseInverted;
            uint languageID;
            ApiManager.GetOptions(out canDirectX11, out isDirectX11, out volume, out isMouseInverted, out languageID);
            return isDirectX11;
        }

        #endregion
    }
}
