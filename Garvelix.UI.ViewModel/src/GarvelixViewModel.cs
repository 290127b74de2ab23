/*
 * Acts as the application's single view-model: it builds every state and manager object, listens
 * to the engine through `ApiManager`'s static events, and turns those callbacks into property
 * changes and dialogs. `Create` builds the instance and publishes it through `Instance`. The
 * constructor creates the managers in dependency order and subscribes last. Load and save
 * callbacks come in pairs: the first half suspends `Memory` and raises `IsLoading` or `IsSaving`,
 * and the second half clears them. Work queued by `AddOnTickAction` or `AddPostSaveAction` is
 * deferred to the engine tick. `Api_OnExit` drops the engine and component subscriptions that were
 * added at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Dialogs;
using Garvelix.UI.ViewModel.Dialogs.Editor;
using Garvelix.UI.ViewModel.Licence;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.ViewModel.Props;
using Garvelix.UI.ViewModel.RenderLayers;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using Clipboard = Garvelix.UI.ViewModel.State.Clipboard;
using InputManager = Garvelix.UI.ViewModel.State.InputManager;

namespace Garvelix.UI.ViewModel
{
    #region GarvelixViewModel
    /// <summary>
    /// Each `NotifyMember` field below wraps a value together with this object and the name of the
    /// public property it backs, so a renamed property needs its string renamed too.
    /// </summary>
    public class GarvelixViewModel : BaseNotify
    {
        #region Members
        readonly NotifyMember<string> m_ApplicationName;
        readonly NotifyMember<Progress> m_Progress;
        readonly NotifyMember<bool> m_IsLoading;
        readonly NotifyMember<bool> m_IsSaving;
        readonly NotifyMember<string> m_VideoFileName;
        readonly NotifyMember<bool> m_IsPaymentRequired;
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// `Instance` is assigned only after the constructor returns, so anything run during
        /// construction that reads `Instance` still sees the previous value, which is null on the
        /// first call.
        /// </summary>
        public static GarvelixViewModel Create(IDialogService dialogService)
        {
            Instance = new GarvelixViewModel(dialogService);
            return Instance;
        }

        /// <summary>
        /// Construction order matters: `Tracks`, `DirectedActor`, `RenderLayers`, `Properties` and
        /// `RecentlyUsed` take earlier members as arguments. Hooking comes last so that every
        /// handler finds all members already set.
        /// </summary>
        private GarvelixViewModel(IDialogService dialogService) : base()
        {
            // The starting title is the same one the licence handler sets for a Play licence, and
            // it stands until the first licence callback arrives.
            m_ApplicationName = new NotifyMember<string>(this, "ApplicationName", "Garvelix:Play");
            m_Progress = new NotifyMember<Progress>(this, "Progress", null);
            m_IsLoading = new NotifyMember<bool>(this, "IsLoading", false);
            m_IsSaving = new NotifyMember<bool>(this, "IsSaving", false);
            m_VideoFileName = new NotifyMember<string>(this, "VideoFileName", null);
            m_IsPaymentRequired = new NotifyMember<bool>(this, "IsPaymentRequired", false);

            Dialogs = dialogService;
            Database = new Database();
            DialogStates = new DialogStates();
            Mode = new UIMode();
            SetFile = new SetFile();
            Actors = new ActorManager();
            Tracks = new TrackManager(Actors, Mode);
            DirectedActor = new DirectedActorManager(Actors, Tracks, Mode);
            RenderLayers = new RenderLayerManager(Actors);
            Properties = new PropertyManager(Actors, Tracks);
            Favourites = new FavouriteManager();
            ViewState = new ViewState();
            SceneState = new SceneState();
            Clipboard = new Clipboard();
            UndoBuffer = new UndoBuffer();
            Sounds = new SoundManager();
            Transport = new TransportManager();
            Video = new VideoManager();
            VideoCapture = new VideoCapture();
            MainMenu = new MainMenu();
            StatusBar = new StatusBar();
            Settings = new Settings();
            Memory = new Memory();
            RecentlyUsed = new RecentlyUsed(Settings);
            Input = new InputManager();
            Licence = new LicenceManager();
            // Holds every error shown through `ShowErrorDialog`; nothing in this class removes
            // entries.
            Errors = new ObservableCollection<Error>();

            HookComponents();
            HookApi();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The static handle used by code that cannot be given the view-model directly.
        /// `Mode_UIModeChanged` itself reads `Licence` through it.
        /// </summary>
        public static GarvelixViewModel Instance
        {
            get;
            private set;
        }

        public IDialogService Dialogs
        {
            get;
            private set;
        }
        public Database Database
        {
            get;
            private set;
        }
        public DialogStates DialogStates
        {
            get;
            private set;
        }
        public UIMode Mode
        {
            get;
            private set;
        }
        public SetFile SetFile
        {
            get;
            private set;
        }
        public ActorManager Actors
        {
            get;
            private set;
        }
        public DirectedActorManager DirectedActor
        {
            get;
            private set;
        }
        public RenderLayerManager RenderLayers
        {
            get;
            private set;
        }
        public TrackManager Tracks
        {
            get;
            private set;
        }
        public PropertyManager Properties
        {
            get;
            private set;
        }
        public FavouriteManager Favourites
        {
            get;
            private set;
        }
        public SceneState SceneState
        {
            get;
            private set;
        }
        public ViewState ViewState
        {
            get;
            private set;
        }
        public Clipboard Clipboard
        {
            get;
            private set;
        }
        public UndoBuffer UndoBuffer
        {
            get;
            private set;
        }
        public SoundManager Sounds
        {
            get;
            private set;
        }
        public TransportManager Transport
        {
            get;
            private set;
        }
        public VideoManager Video
        {
            get;
            private set;
        }
        public VideoCapture VideoCapture
        {
            get;
            private set;
        }
        public MainMenu MainMenu
        {
            get;
            private set;
        }
        public StatusBar StatusBar
        {
            get;
            private set;
        }
        public Settings Settings
        {
            get;
            private set;
        }
        public Memory Memory
        {
            get;
            private set;
        }
        public RecentlyUsed RecentlyUsed
        {
            get;
            private set;
        }
        public InputManager Input
        {
            get;
            private set;
        }
        public LicenceManager Licence
        {
            get;
            private set;
        }

        public string ApplicationName
        {
            get { return m_ApplicationName.Value; }
            set { m_ApplicationName.Value = value; }
        }
        public ObservableCollection<Error> Errors
        {
            get;
            private set;
        }

        /// <summary>
        /// Only `Api_OnProgressStarted` sets this. After a stop it still refers to the last
        /// progress object rather than becoming null.
        /// </summary>
        public Progress Progress
        {
            get { return m_Progress.Value; }
            private set { m_Progress.Value = value; }
        }
        public bool IsLoading
        {
            get { return m_IsLoading.Value; }
            private set { m_IsLoading.Value = value; }
        }
        public bool IsSaving
        {
            get { return m_IsSaving.Value; }
            private set { m_IsSaving.Value = value; }
        }
        public string VideoFileName
        {
            get { return m_VideoFileName.Value; }
            set { m_VideoFileName.Value = value; }
        }
        public bool IsPaymentRequired
        {
            get { return m_IsPaymentRequired.Value; }
            set { m_IsPaymentRequired.Value = value; }
        }

        public bool IsBeta
        {
            get { return Settings.IsBeta; }
        }

        /// <summary>
        /// Exit is refused only when both conditions hold: the UI is in Video mode and
        /// `VideoCapture` reports a video in progress. A capture flag left set in any other mode
        /// does not block exit.
        /// </summary>
        public bool CanExit
        {
            get 
            {
                if (Mode.Mode == UIModes.Video && VideoCapture.IsMakingVideo)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Queries the engine options again on every read and keeps only the language ID,
        /// discarding the other four outputs. The result is true only for one fixed ID, and it
        /// decides which upload dialog opens.
        /// </summary>
        public bool IsChinese
        {
            get
            {
                bool canDirectX11;
                bool isDirectX11;
                float volume;
                bool isMouseInverted;
                uint languageID;
                ApiManager.GetOptions(out canDirectX11, out isDirectX11, out volume, out isMouseInverted, out languageID);

                return languageID == 4409422u;
            }
        }
        #endregion

        #region Methods (public)
        /// <summary>
        /// Display an error dialog.
        /// </summary>
        /// <param name="message">Error message</param>
        public void ShowErrorDialog(string message, ErrorID errorID, string userString = null, string fileName = null, int lineNo = -1, string developerString = null)
        {
            // The error is added to `Errors` before the dialog is shown, so the collection records
            // it even if showing the dialog fails. Engine errors reach here as well, through
            // `Api_OnError`.
            Error error = new Error() { 
                ID = errorID,
                Message = message,
                UserString = userString,
                FileName = fileName,
                LineNo = lineNo,
                DeveloperString = developerString,
            };
            Errors.Add(error);

            Dialogs.ShowErrorDialog(error);
        }

        /// <summary>
        /// The action runs once, on the next engine tick handled by `Api_OnTick`, and is then
        /// dropped.
        /// </summary>
        public void AddOnTickAction(Action action)
        {
            m_OnTickActions.Add(action);
        }

        /// <summary>
        /// The action runs once after the next completed save, receiving that save's success flag,
        /// and is invoked from the tick after `Api_OnSetSaved` rather than inside it.
        /// </summary>
        public void AddPostSaveAction(Action<bool> action)
        {
            m_PostSaveActions.Add(action);
        }
        #endregion

        #region Methods (private)
        #region Events
        /// <summary>
        /// Subscribes to the mode and memory events; `UnhookComponents` removes exactly these two
        /// on exit.
        /// </summary>
        void HookComponents()
        {
            Mode.UIModeChanged += new EventHandler<ChangedEventArgs<UIModes>>(Mode_UIModeChanged);
            Memory.IsLowMemoryChanged += new EventHandler(Memory_IsLowMemoryChanged);
        }

        /// <summary>
        /// Removing with a freshly created delegate works because delegates with the same target
        /// and method compare equal.
        /// </summary>
        void UnhookComponents()
        {
            Mode.UIModeChanged -= new EventHandler<ChangedEventArgs<UIModes>>(Mode_UIModeChanged);
            Memory.IsLowMemoryChanged -= new EventHandler(Memory_IsLowMemoryChanged);
        }

        /// <summary>
        /// Reads the new mode from `Mode.Mode` rather than from the event arguments. Prepare and
        /// Direct variants of a task share one dialog, and modes with no case open nothing from the
        /// switch. In Video mode the make-video dialog always opens, and the nag screen follows
        /// only under a Play licence.
        /// </summary>
        void Mode_UIModeChanged(object sender, EventArgs e)
        {
            switch (Mode.Mode)
            {
                case UIModes.Video:
                    DialogStates.MakeVideo.ShowDialog();
                    if (Instance.Licence.IsPlay)
                    {
                        DialogStates.NagScreen.ShowDialog();
                    }
                    break;
                case UIModes.Upload:
                    if (IsChinese)
                    {
                        DialogStates.UploadToTudou.ShowDialog();
                    }
                    else
                    {
                        DialogStates.UploadToYouTube.ShowDialog();
                    }
                    break;
                case UIModes.PrepareAudio:
                    DialogStates.DirectAudio.ShowDialog();
                    break;
                case UIModes.PrepareDialogue:
                case UIModes.DirectDialogue:
                    DialogStates.DirectDialogue.ShowDialog();
                    break;
                case UIModes.PrepareSoundEffects:
                case UIModes.DirectSoundEffects:
                    DialogStates.DirectSoundEffects.ShowDialog();
                    break;
                case UIModes.PrepareCharacterActions:
                case UIModes.DirectCharacterActions:
                    DialogStates.DirectCharacterActions.ShowDialog();
                    break;
                case UIModes.DirectCharacterMovement:
                    DialogStates.DirectCharacterMovement.ShowDialog();
                    break;
                case UIModes.PrepareCharacterProperties:
                case UIModes.DirectCharacterProperties:
                    DialogStates.DirectCharacterProperties.ShowDialog();
                    break;
                case UIModes.DirectCharacterEyesAndHead:
                    DialogStates.DirectCharacterEyesAndHead.ShowDialog();
                    break;
                case UIModes.PrepareCameraCuts:
                case UIModes.DirectCameraCuts:
                    DialogStates.DirectCameraCuts.ShowDialog();
                    break;
                case UIModes.PrepareCameraMovement:
                case UIModes.DirectCameraMovement:
                    DialogStates.DirectCameraMovement.ShowDialog();
                    break;
                case UIModes.PrepareObjectMovement:
                case UIModes.DirectObjectMovement:
                    DialogStates.DirectObjectMovement.ShowDialog();
                    break;
                case UIModes.PrepareObjectProperties:
                case UIModes.DirectObjectProperties:
                    DialogStates.DirectObjectProperties.ShowDialog();
                    break;
            }

            // Cuts mode forces the cameras list open even while that dialog has no view, and so
            // hears of no mode change itself.
            DialogStates.AllCameras.IsForcedShown = (Mode.Mode == UIModes.DirectCameraCuts);
            
            // Runs on every mode change after the switch: the timeline is shown for any directing
            // mode and for Timeline mode, and hidden for everything else, including None.
            if ((Mode.IsDirecting) || (Mode.Mode == UIModes.Timeline))
            {
                DialogStates.Timeline.ShowDialog();
            }
            else
            {
                DialogStates.Timeline.HideDialog();
            }
        }

        /// <summary>
        /// Fires on both transitions, into and out of low memory, because the dialog text depends
        /// on the current state. It is suppressed while loading or saving, the same windows in
        /// which `Memory` is suspended.
        /// </summary>
        void Memory_IsLowMemoryChanged(object sender, EventArgs e)
        {
            if ((!IsLoading) && (!IsSaving))
            {
                ShowLowMemoryDialog();
            }
        }

        /// <summary>
        /// `ApiManager`'s events are static, so these subscriptions reach this instance for as long
        /// as they remain attached, whichever object owns `Instance`.
        /// </summary>
        void HookApi()
        {
            ApiManager.OnInitialise += new ApiManager.OnInitialiseDelegate(Api_OnInitialise);
            ApiManager.OnPostInitialise += new ApiManager.OnPostInitialiseDelegate(Api_OnPostInitialise);
            ApiManager.OnExit += new ApiManager.OnExitDelegate(Api_OnExit);
            ApiManager.OnTick += new ApiManager.OnTickDelegate(Api_OnTick);
            ApiManager.OnTickDispatcher += new ApiManager.OnTickDispatcherDelegate(Api_OnTickDispatcher);
            ApiManager.OnRequestExit += new ApiManager.OnRequestExitDelegate(Api_OnRequestExit);
            ApiManager.SetEmptyTextureID += new ApiManager.SetEmptyTextureIDDelegate(Api_SetEmptyTextureID);
            ApiManager.SetTextureData += new ApiManager.SetTextureDataDelegate(Api_SetTextureData);
            ApiManager.OnError += new ApiManager.OnErrorDelegate(Api_OnError);
            ApiManager.OnTestModeChanged += new ApiManager.OnTestModeChangedDelegate(Api_OnTestModeChanged);
            ApiManager.OnLitModeChanged += new ApiManager.OnLitModeChangedDelegate(Api_OnLitModeChanged);
            ApiManager.OnVisibilityChanged += new ApiManager.OnVisibilityChangedDelegate(Api_OnVisibilityChanged);
            ApiManager.OnSetChanged += new ApiManager.OnSetChangedDelegate(Api_OnSetChanged);
            ApiManager.OnSetSaving += new ApiManager.OnSetSavingDelegate(Api_OnSetSaving);
            ApiManager.OnSetSaved += new ApiManager.OnSetSavedDelegate(Api_OnSetSaved);
            ApiManager.OnSetLoading += new ApiManager.OnSetLoadingDelegate(Api_OnSetLoading);
            ApiManager.OnSetLoaded += new ApiManager.OnSetLoadedExDelegate(Api_OnSetLoaded);
            ApiManager.ShowMessageBox += new ApiManager.ShowMessageBoxExDelegate(Api_ShowMessageBox);
            ApiManager.ShowImportObjectDialog += new ApiManager.ShowImportObjectDialogDelegate(Api_ShowImportObjectDialog);
            ApiManager.OnCameraTextureChanged += new ApiManager.OnCameraTextureChangedDelegate(Api_OnCameraTextureChanged);
            ApiManager.OnEditActorRequest += new ApiManager.OnEditActorRequestDelegate(Api_OnEditActorRequest);
            ApiManager.OnActorRightClicked += new ApiManager.OnActorRightClickedDelegate(Api_OnActorRightClicked);
            ApiManager.OnActorDoubleClicked += new ApiManager.OnActorDoubleClickedDelegate(Api_OnActorDoubleClicked);
            ApiManager.OnProgressStarted += new ApiManager.OnProgressStartedDelegate(Api_OnProgressStarted);
            ApiManager.OnProgressStopped += new ApiManager.OnProgressStoppedDelegate(Api_OnProgressStopped);
            ApiManager.OnLicenceChanged += new ApiManager.OnLicenceChangedDelegate(ApiManager_OnLicenceChanged);
        }

        /// <summary>
        /// Called from `Api_OnExit` after the main window is closed, so no later engine callbacks
        /// reach this view-model.
        /// </summary>
        void UnhookApi()
        {
            ApiManager.OnInitialise -= new ApiManager.OnInitialiseDelegate(Api_OnInitialise);
            ApiManager.OnPostInitialise -= new ApiManager.OnPostInitialiseDelegate(Api_OnPostInitialise);
            ApiManager.OnExit -= new ApiManager.OnExitDelegate(Api_OnExit);
            ApiManager.OnTick -= new ApiManager.OnTickDelegate(Api_OnTick);
            ApiManager.OnRequestExit -= new ApiManager.OnRequestExitDelegate(Api_OnRequestExit);
            ApiManager.SetEmptyTextureID -= new ApiManager.SetEmptyTextureIDDelegate(Api_SetEmptyTextureID);
            ApiManager.SetTextureData -= new ApiManager.SetTextureDataDelegate(Api_SetTextureData);
            ApiManager.OnError -= new ApiManager.OnErrorDelegate(Api_OnError);
            ApiManager.OnTestModeChanged -= new ApiManager.OnTestModeChangedDelegate(Api_OnTestModeChanged);
            ApiManager.OnLitModeChanged -= new ApiManager.OnLitModeChangedDelegate(Api_OnLitModeChanged);
            ApiManager.OnVisibilityChanged -= new ApiManager.OnVisibilityChangedDelegate(Api_OnVisibilityChanged);
            ApiManager.OnSetChanged -= new ApiManager.OnSetChangedDelegate(Api_OnSetChanged);
            ApiManager.OnSetSaving -= new ApiManager.OnSetSavingDelegate(Api_OnSetSaving);
            ApiManager.OnSetSaved -= new ApiManager.OnSetSavedDelegate(Api_OnSetSaved);
            ApiManager.OnSetLoading -= new ApiManager.OnSetLoadingDelegate(Api_OnSetLoading);
            ApiManager.OnSetLoaded -= new ApiManager.OnSetLoadedExDelegate(Api_OnSetLoaded);
            ApiManager.ShowMessageBox -= new ApiManager.ShowMessageBoxExDelegate(Api_ShowMessageBox);
            ApiManager.ShowImportObjectDialog -= new ApiManager.ShowImportObjectDialogDelegate(Api_ShowImportObjectDialog);
            ApiManager.OnCameraTextureChanged -= new ApiManager.OnCameraTextureChangedDelegate(Api_OnCameraTextureChanged);
            ApiManager.OnEditActorRequest -= new ApiManager.OnEditActorRequestDelegate(Api_OnEditActorRequest);
            ApiManager.OnActorRightClicked -= new ApiManager.OnActorRightClickedDelegate(Api_OnActorRightClicked);
            ApiManager.OnActorDoubleClicked -= new ApiManager.OnActorDoubleClickedDelegate(Api_OnActorDoubleClicked);
            ApiManager.OnProgressStarted -= new ApiManager.OnProgressStartedDelegate(Api_OnProgressStarted);
            ApiManager.OnProgressStopped -= new ApiManager.OnProgressStoppedDelegate(Api_OnProgressStopped);
            ApiManager.OnLicenceChanged -= new ApiManager.OnLicenceChangedDelegate(ApiManager_OnLicenceChanged);
        }

        /// <summary>
        /// Subscribed but deliberately empty; setup that needs the main window happens in
        /// `Api_OnPostInitialise`.
        /// </summary>
        void Api_OnInitialise()
        {
        }

        /// <summary>
        /// Menus are built and the main window is shown before the first load is requested. A null
        /// or whitespace file name falls back to the empty scene, which is also recorded as
        /// recently used. For example, starting with "" loads `Database.EmptyScene.FileName`, and
        /// on that first load `Api_OnSetLoaded` opens the new-scene dialog.
        /// </summary>
        void Api_OnPostInitialise(string fileName)
        {
            MainMenu.BuildMenus();
            Dialogs.ShowMainWindow();

            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = Database.EmptyScene.FileName;
            }
            RecentlyUsed.AddScene(fileName);
            ApiManager.LoadSet(fileName);
        }

        /// <summary>
        /// Closes the window first and then detaches from the engine and the components, so
        /// handlers cannot touch a closed window afterwards.
        /// </summary>
        void Api_OnExit()
        {
            Dialogs.CloseMainWindow();
            UnhookApi();
            UnhookComponents();
        }

        /// <summary>
        /// Stays true until the first `Api_OnSetLoaded`, which runs the one-off startup dialogs.
        /// </summary>
        bool m_IsFirstLoad = true;

        /// <summary>
        /// Filled by `AddOnTickAction` and emptied on each tick by `Api_OnTick`.
        /// </summary>
        List<Action> m_OnTickActions = new List<Action>();

        /// <summary>
        /// Filled by `AddPostSaveAction` and emptied when a save finishes, after each entry has
        /// been moved into the tick queue.
        /// </summary>
        List<Action<bool>> m_PostSaveActions = new List<Action<bool>>();

        /// <summary>
        /// The queue is copied and cleared before anything runs, so an action that queues another
        /// (A adds B) sends B to the next tick instead of this one.
        /// </summary>
        void Api_OnTick()
        {
            if (m_OnTickActions.Count > 0)
            {
                List<Action> actions = m_OnTickActions.ToList();
                m_OnTickActions.Clear();
                foreach (Action action in actions)
                {
                    action.Invoke();
                }
            }
        }

        /// <summary>
        /// Lets pending work on the calling thread's WPF dispatcher run during the engine tick,
        /// through the `DoEvents` extension.
        /// </summary>
        void Api_OnTickDispatcher()
        {
            Dispatcher.CurrentDispatcher.DoEvents();
        }

        void Api_OnRequestExit()
        {
        }

        /// <summary>
        /// Stores the engine's placeholder texture ID in the static `TextureManager`.
        /// </summary>
        void Api_SetEmptyTextureID(string textureID)
        {
            TextureManager.EmptyTextureID = textureID;
        }

        /// <summary>
        /// Forwards raw pixel data from the engine unchanged; `pData` is read by `TextureManager`,
        /// not by this class.
        /// </summary>
        void Api_SetTextureData(string textureID, TextureFormat format, int width, int height, IntPtr pData, bool isColour, uint colour)
        {
            TextureManager.SetTextureData(textureID, format, width, height, pData, isColour, colour);
        }

        /// <summary>
        /// Routes engine errors through the same path as UI errors, so they also land in `Errors`.
        /// </summary>
        void Api_OnError(string message, ErrorID errorID, string userString, string fileName, int lineNo, string developerString)
        {
            ShowErrorDialog(message, errorID, userString, fileName, lineNo, developerString);
        }

        /// <summary>
        /// Engine test-mode changes are mirrored into `Mode`.
        /// </summary>
        void Api_OnTestModeChanged(bool isTestMode)
        {
            Mode.IsTestMode = isTestMode;
        }

        /// <summary>
        /// Keeps the lighting toggle in `ViewState` in step with the engine.
        /// </summary>
        void Api_OnLitModeChanged(bool isLit)
        {
            ViewState.IsLit = isLit;
        }

        /// <summary>
        /// Copies all four visibility flags at once, so `ViewState` always matches the engine's
        /// latest report.
        /// </summary>
        void Api_OnVisibilityChanged(bool areCamerasVisible, bool areLightsVisible, bool areEffectsVisible, bool areInvisibleVisible)
        {
            ViewState.AreCamerasVisible = areCamerasVisible;
            ViewState.AreLightsVisible = areLightsVisible;
            ViewState.AreEffectsVisible = areEffectsVisible;
            ViewState.AreInvisibleVisible = areInvisibleVisible;
        }

        /// <summary>
        /// A blank or whitespace name is stored as null, so a scene with no file has a null
        /// `SetFile.FileName` rather than an empty string.
        /// </summary>
        void Api_OnSetChanged(string fileName, bool hasChanges)
        {
            SetFile.FileName = (string.IsNullOrWhiteSpace(fileName)) ? null : fileName;
            SetFile.HasChanges = hasChanges;
        }

        /// <summary>
        /// `Memory` is suspended before the flag is raised, and `Memory_IsLowMemoryChanged` ignores
        /// changes while the flag is set.
        /// </summary>
        void Api_OnSetSaving(string fileName)
        {
            Memory.Suspend();
            IsSaving = true;
        }

        /// <summary>
        /// The flag is cleared and `Memory` resumed first. Each pending post-save action is then
        /// wrapped in a closure that carries `success` and is moved to the tick queue. For example,
        /// with two actions registered and a failed save, both run on the next tick with false. The
        /// list is cleared, so a registration runs once.
        /// </summary>
        void Api_OnSetSaved(string fileName, bool success)
        {
            IsSaving = false;
            Memory.Resume();

            foreach (Action<bool> action in m_PostSaveActions)
            {
                // Copying the loop variable into a local gives each closure its own reference to
                // its action.
                Action<bool> postSaveAction = action;
                Action onTick = () => postSaveAction(success);
                AddOnTickAction(onTick);
            }
            m_PostSaveActions.Clear();
        }

        /// <summary>
        /// Mirrors `Api_OnSetSaving`: memory is suspended and `IsLoading` is raised, which mutes
        /// the low-memory dialog until loading ends.
        /// </summary>
        void Api_OnSetLoading(string fileName)
        {
            Memory.Suspend();
            IsLoading = true;
        }

        /// <summary>
        /// Runs after every load, whether or not it succeeded. Only the first load shows the camera
        /// list; that first load, when it is the empty scene, also opens the new-scene dialog and,
        /// unless `Settings.HideWelcome` is set, the welcome dialog.
        /// </summary>
        void Api_OnSetLoaded(string fileName, bool success, IEnumerable<string> history)
        {
            IsLoading = false;
            Memory.Resume();

            if (m_IsFirstLoad)
            {
                m_IsFirstLoad = false;
                DialogStates.AllCameras.IsUserShown = true;

                if (fileName == Database.EmptyScene.FileName)
                {
                    DialogStates.NewScene.ShowDialog();

                    if (!Settings.HideWelcome)
                    {
                        WelcomeDialogData dialogData = new WelcomeDialogData();
                        dialogData.ShowDialog();
                    }
                }
            }

            // Any video file name from the previous scene is cleared on every load.
            VideoFileName = null;

            // The history is copied into a new list, so later changes to the engine's sequence do
            // not reach `SetFile`; a null history makes the `List` constructor throw.
            SetFile.History = new List<string>(history);
        }

        /// <summary>
        /// Buttons are numbered from 0 in label order, and a click reports that index back to the
        /// engine. For example, labels "OK" and "Cancel" report 0 and 1.
        /// </summary>
        void Api_ShowMessageBox(string title, string message, IEnumerable<string> buttonLabels, int defaultID, int cancelID)
        {
            List<ICommand> commands = new List<ICommand>();
            int buttonID = 0;
            foreach (string label in buttonLabels)
            {
                // Copying the counter gives each command its own index; capturing `buttonID`
                // directly would make every button report the final count.
                int id = buttonID;
                commands.Add(
                    new ButtonCommand()
                    {
                        Label = label,
                        Command = new DelegateCommand(() => ApiManager.OnMessageBoxButtonClick(id))
                    }
                );
                buttonID++;
            }

            ConfirmationDialogData dialogData = new ConfirmationDialogData()
            {
                Title = title,
                Text = new [] { message },
                Commands = commands,
            };

            dialogData.ShowDialog();
        }

        /// <summary>
        /// The UI mode is cleared before the import dialog opens with the engine-supplied file
        /// name.
        /// </summary>
        void Api_ShowImportObjectDialog(string fileName)
        {
            Mode.Mode = UIModes.None;
            ImportAseDialogData dialogData = new ImportAseDialogData()
            {
                FileName = fileName,
            };
            dialogData.ShowDialog();
        }

        /// <summary>
        /// Ignored when the ID is unknown or does not belong to a camera; otherwise the texture ID
        /// and render size are updated together.
        /// </summary>
        void Api_OnCameraTextureChanged(string cameraID, string textureID, int width, int height)
        {
            Actors.Camera camera = Actors.GetActor(cameraID) as Actors.Camera;
            if (camera != null)
            {
                camera.TextureID = textureID;
                camera.RenderSize = new Size(width, height);
            }
        }

        /// <summary>
        /// Does nothing while the transport is recording or making a video. The ID is first looked
        /// up as an actor, and characters get the character editor while other actors get the
        /// generic editor. An ID that matches no actor is tried as a track block. An editor already
        /// open for the same object is shown again instead of a duplicate being opened. An ID
        /// matching neither does nothing.
        /// </summary>
        void Api_OnEditActorRequest(string actorID)
        {
            if ((Transport.State == RecordingTypeID.Record) || (Transport.State == RecordingTypeID.Video))
            {
                return;
            }

            Actor actor = Actors.GetActor(actorID);
            if (actor != null)
            {
                ActorTypeID typeID = actor.TypeID;
                if (typeID == ActorTypeID.Character)
                {
                    // The UI mode is cleared before a character editor is shown or opened.
                    Mode.Mode = UIModes.None;

                    bool isShowing = false;
                    // Open dialogs are matched by their data context holding the same character
                    // instance.
                    foreach (IDialog dialog in Dialogs.GetDialogs())
                    {
                        EditCharacterDialogData editDialogData = dialog.DataContext as EditCharacterDialogData;
                        if (editDialogData != null)
                        {
                            if (editDialogData.Character == actor)
                            {
                                dialog.Show();
                                isShowing = true;
                                break;
                            }
                        }
                    }

                    if (!isShowing)
                    {
                        // `TypeID` has already been checked as `Character`, so this cast is
                        // expected to succeed.
                        EditCharacterDialogData dialogData = new EditCharacterDialogData(actor as Character);
                        dialogData.ShowDialog();
                    }
                }
                else
                {
                    Mode.Mode = UIModes.None;

                    bool isShowing = false;
                    foreach (IDialog dialog in Dialogs.GetDialogs())
                    {
                        EditActorDialogData dialogData = dialog.DataContext as EditActorDialogData;
                        if (dialogData != null)
                        {
                            if (dialogData.Actor == actor)
                            {
                                dialog.Show();
                                isShowing = true;
                                break;
                            }
                        }
                    }

                    if (!isShowing)
                    {
                        EditActorDialogData dialogData = new EditActorDialogData(actor);
                        dialogData.ShowDialog();
                    }
                }
            }
            else
            {
                // The block branch leaves the UI mode unchanged, unlike the two actor branches.
                Block block = Tracks.GetBlock(actorID);
                if (block != null)
                {
                    bool isShowing = false;
                    foreach (IDialog dialog in Dialogs.GetDialogs())
                    {
                        EditBlockDialogData editData = dialog.DataContext as EditBlockDialogData;
                        if (editData != null)
                        {
                            if (editData.Block == block)
                            {
                                dialog.Show();
                                isShowing = true;
                                break;
                            }
                        }
                    }

                    if (!isShowing)
                    {
                        EditBlockDialogData dialogData = new EditBlockDialogData(block);
                        dialogData.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// An unknown or empty ID, such as a click on empty space, gets the shared no-actor menu
        /// instead of an actor's own commands.
        /// </summary>
        void Api_OnActorRightClicked(string actorID)
        {
            Actor actor = Actors.GetActor(actorID);
            if (actor != null)
            {
                Dialogs.ShowContextMenu(actor.ContextMenuCommands);
            }
            else
            {
                Dialogs.ShowContextMenu(Actor.NoActorContextMenuCommands);
            }
        }

        /// <summary>
        /// Treated exactly like an edit request, including the check that skips it while recording
        /// or making a video.
        /// </summary>
        void Api_OnActorDoubleClicked(string actorID)
        {
            Api_OnEditActorRequest(actorID);
        }

        /// <summary>
        /// A cancel command exists only when cancel text is non-blank, so progress without cancel
        /// text offers no cancel action. The property is set before the dialog is shown, and the
        /// progress is started only after that.
        /// </summary>
        void Api_OnProgressStarted(string title, string text, string cancelText)
        {
            ICommand command = null;
            if (!string.IsNullOrWhiteSpace(cancelText))
            {
                command = new DelegateCommand(ApiManager.CancelProgress);
            }
            Progress newProgress = new Progress()
            {
                Title = title,
                Text = text,
                CancelText = cancelText,
                CancelCommand = command,
            };
            Progress = newProgress;
            Dialogs.ShowProgressDialog(newProgress);
            newProgress.Start();
        }

        /// <summary>
        /// Stops the current progress if there is one and closes the dialog either way; the
        /// `Progress` property keeps its last value.
        /// </summary>
        void Api_OnProgressStopped()
        {
            Progress progress = Progress;
            if (progress != null)
            {
                progress.Stop();
            }
            Dialogs.CloseProgressDialog();
        }

        /// <summary>
        /// Menus are rebuilt only once the engine is initialised; before that,
        /// `Api_OnPostInitialise` builds them. The application title follows the licence type, and
        /// any unlisted type gets the bare name.
        /// </summary>
        void ApiManager_OnLicenceChanged(bool initial, LicenceTypeID typeID, string userName, string startDate, string issuedDate, string endDate, string licenceType, string comment)
        {
            if (ApiManager.IsInitialised)
            {
                MainMenu.BuildMenus();
            }

            switch (typeID)
            {
                case LicenceTypeID.Play:
                    ApplicationName = "Garvelix:Play";
                    break;
                case LicenceTypeID.PlayPlus:
                    ApplicationName = "Garvelix:Play+";
                    break;
                case LicenceTypeID.Pro:
                    ApplicationName = "Garvelix:Pro";
                    break;
                case LicenceTypeID.Lordevel:
                    ApplicationName = "Garvelix:Lordevel";
                    break;
                default:
                    ApplicationName = "Garvelix";
                    break;
            }
        }
        #endregion

        #region UI

        /// <summary>
        /// The text depends on the current `IsLowMemory`, so the same method reports both entering
        /// and leaving low memory. The single OK button is marked as both default and cancel.
        /// </summary>
        void ShowLowMemoryDialog()
        {
            ConfirmationDialogData data = new ConfirmationDialogData()
            {
                Title = "[UILowMemoryDialog]TITLE",
                Text = (Memory.IsLowMemory) ? (new [] { "[UILowMemoryDialog]LABEL_LOW" }) : (new [] { "[UILowMemoryDialog]LABEL_NORMAL" }),
                Commands = new ICommand[]
                {
                    new ButtonCommand() 
                    { 
                        Label = "[UILowMemoryDialog]BUTTON_OK",
                        IsDefault = true,
                        IsCancel = true,
                    },
                },
            };

            // `Invoke` runs the dialog on the dialog service's dispatcher and waits for the
            // delegate to finish, so the memory event may be raised from another thread.
            Dialogs.Dispatcher.Invoke(new Action(
                 () =>
                 {
                     data.ShowDialog();
                 }
             ));
        }
        #endregion
        #endregion
    }
    #endregion
}
