/*
 * A single shared instance of GarvelixView implements both IUIService and IDialogService on top of
 * one main GarvelixWindow. Initialise has to run first: it loads the theme and creates the main
 * window, and most other members do nothing or return null or IntPtr.Zero while MainWindow is
 * null. Almost every dialog request goes through CreateDialog. CreateDialog asks
 * MainWindow.GetChildWindow for a window of the requested type, sometimes matched by view model,
 * and sets that window's DataContext to the given data. Progress calls forward to the main window
 * and to the shared ProgressDialog.Instance. The open and save file requests use the
 * Microsoft.Win32 dialogs and pass the chosen paths to commands on the request data.
 */
namespace Garvelix.UI.View
{
    using System.Linq;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using Garvelix.Services;
    using Garvelix.Services.UI;
    using Garvelix.UI.ViewModel;
    using Garvelix.UI.ViewModel.Dialogs.File;
    using Garvelix.UI.ViewModel.NavBar;
    using Garvelix.UI.ViewModel.State;
    using Garvelix.UI.ViewModel.View;
    using Garvelix.UI.View.Dialogs;
    using Garvelix.UI.View.Dialogs.Direct;
    using Garvelix.UI.View.Dialogs.Editor;
    using Garvelix.UI.View.Dialogs.Picker;
    using Microsoft.Win32;
    using Garvelix.UI.View.Dialogs.Timeline;
    using Garvelix.UI.View.WindowPanes;

    /// <summary>
    /// Handles showing of dialogs.
    /// </summary>
    public class GarvelixView : IDialogService, IUIService
    {
        #region Public Members
        #region Singleton
        /// <summary>
        /// The singleton instance of the dialog service to be used throughout the application.
        /// <para/>
        /// Ideally this would not be a singleton, a dependency framework would be used to manage
        /// how ViewModels are given a dialog service, however it wasn't worth the effort.
        /// </summary>
        public static readonly GarvelixView Instance = new GarvelixView();
        #endregion // Singleton

        #region Properties
        /// <summary>
        /// Gets the main application window that was created by a view model.
        /// </summary>
        public GarvelixWindow MainWindow { get; private set; }
        #endregion // Properties

        #region Public Methods
        #region IUIService Members
        public bool Initialise()
        {
            // The theme is loaded before the window is constructed, so the window's resources can
            // resolve against the current theme.
            LoadGenericTheme();
            // The window starts minimized and is bound to the application-wide view model.
            // ShowMainWindow later restores it from this minimized state.
            MainWindow = new GarvelixWindow { WindowState = WindowState.Minimized, DataContext = GarvelixViewModel.Instance };
            // Showing and then hiding at once takes the window through its first show without
            // leaving it visible. It stays hidden until IDialogService.ShowMainWindow is called.
            MainWindow.Show();
            MainWindow.Hide();
            return true;
        }

        #endregion // IUIService Members

        public IntPtr GetUE3WindowHandle()
        {
            // Returns IntPtr.Zero if Initialise has not run yet or the window has no UE3Host.
            return MainWindow != null && MainWindow.UE3Host != null ? MainWindow.UE3Host.Handle : IntPtr.Zero;
        }

        #region IDialogService Members
        Dispatcher IDialogService.Dispatcher
        {
            get
            {
                // Before Initialise this returns null, so callers that marshal work onto the UI
                // thread through it must cope with a null dispatcher.
                return MainWindow != null ? MainWindow.Dispatcher : null;
            }
        }

        void IDialogService.ShowMainWindow()
        {
            // The order matters: the window is shown, restored to Normal if Initialise left it
            // minimized, and only then brought to the foreground through the Win32
            // SetForegroundWindow call on its handle.
            if (MainWindow != null)
            {
                MainWindow.Show();

                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    MainWindow.WindowState = WindowState.Normal;
                }
                Library.Win32.SetForegroundWindow(MainWindow.GetHandle());
            }
        }

        void IDialogService.CloseMainWindow()
        {
            if (MainWindow != null) MainWindow.Close();
        }

        /// <summary>
        /// Returns all the current dialog that are showing.
        /// </summary>
        IEnumerable<IDialog> IDialogService.GetDialogs()
        {
            // Every child window of type BaseDialog that the main window reports is returned as an
            // IDialog.
            return MainWindow.GetChildWindows<BaseDialog>();
        }

        /// <summary>
        /// Returns the dialog which has the given data context.
        /// </summary>
        IDialog IDialogService.GetDialogByViewModel(object data)
        {
            // DataContext is compared with == on object, which is reference equality. A dialog
            // matches only when it holds the very same view model instance, not merely an equal
            // one.
            return MainWindow.GetChildWindows<BaseDialog>().FirstOrDefault(d => d.DataContext == data);
        }

        /// <summary>
        /// Show an error dialog.
        /// </summary>
        void IDialogService.ShowErrorDialog(Error error)
        {
            // The null predicate and the true flag are passed on to GetChildWindow. If it gives
            // back no dialog, the error is dropped and nothing is shown.
            ErrorDialog dialog = MainWindow.GetChildWindow<ErrorDialog>(null, true);
            if (dialog != null) 
            { 
                dialog.Error = error;
                dialog.Show();
            }
        }

        /// <summary>
        /// Show a progress dialog.
        /// </summary>
        void IDialogService.ShowProgressDialog(Progress progress)
        {
            if (MainWindow != null)
            {
                // The main window's progress indicator is started first. Then the single shared
                // ProgressDialog takes the new Progress object as its DataContext, so it always
                // reflects the most recent call.
                MainWindow.StartProgress();

                var window = ProgressDialog.Instance;
                window.DataContext = progress;
                window.Show();
            }
        }

        /// <summary>
        /// Updates progress dialog progress.
        /// </summary>
        void IDialogService.UpdateProgressDialog(Progress progress)
        {
            // Only the main window's indicator receives the new percentage here. The progress
            // dialog keeps the Progress object it was given in ShowProgressDialog.
            if (MainWindow != null) 
                MainWindow.SetProgress(progress.Percentage);
        }

        /// <summary>
        /// Close the progress dialog.
        /// </summary>
        void IDialogService.CloseProgressDialog()
        {
            if (MainWindow != null)
            {
                // This is the counterpart of ShowProgressDialog: it closes the same shared dialog
                // instance, then stops the main window's indicator.
                ProgressDialog dialog = ProgressDialog.Instance;
                dialog.Close();
                MainWindow.StopProgress();
            }
        }

        /// <summary>
        /// These four progress members only forward to the main window and are silently ignored
        /// before Initialise.
        /// </summary>
        void IDialogService.StartProgress()
        {
            if (MainWindow != null) MainWindow.StartProgress();
        }

        void IDialogService.SetProgress(double percentage)
        {
            if (MainWindow != null) MainWindow.SetProgress(percentage);
        }

        void IDialogService.PauseProgress()
        {
            if (MainWindow != null) MainWindow.PauseProgress();
        }

        void IDialogService.StopProgress()
        {
            if (MainWindow != null) MainWindow.StopProgress();
        }

        IDialog IDialogService.CreateConfirmationDialog(object data)
        {
            // No predicate is passed, so GetChildWindow decides on its own whether an existing
            // confirmation window is reused.
            return CreateDialog<ConfirmationDialog>(data);
        }

        void IDialogService.ShowOpenFileDialog(OpenFileDialogData data)
        {
            // RestoreDirectory is set so the dialog puts the process's current directory back
            // after it closes.
            var dialog = new OpenFileDialog
                             {
                                 Title = data.Title,
                                 InitialDirectory = data.InitialDirectory,
                                 FileName = data.DefaultFileName,
                                 DefaultExt = data.DefaultExtension,
                                 Filter = data.Filter,
                                 Multiselect = data.IsMultiSelect,
                                 RestoreDirectory = true,
                             };
            // ShowDialog returns a nullable bool. Cancelling gives false, so the command is not
            // run.
            if (dialog.ShowDialog().Value)
            {
                // In multi-select mode OpenCommand receives the string array FileNames. Otherwise
                // it receives the single string FileName, so the command has to handle whichever
                // form its data asks for.
                if (data.IsMultiSelect)
                    data.OpenCommand.Execute(dialog.FileNames);
                else
                    data.OpenCommand.Execute(dialog.FileName);
            }
        }

        void IDialogService.ShowSaveFileDialog(SaveFileDialogData data)
        {
            // OverwritePrompt makes the dialog ask for confirmation before an existing file is
            // chosen. SaveCommand therefore only ever gets a path the user accepted.
            var dialog = new SaveFileDialog
                             {
                                 Title = data.Title,
                                 InitialDirectory = data.InitialDirectory,
                                 FileName = data.DefaultFileName,
                                 DefaultExt = data.DefaultExtension,
                                 Filter = data.Filter,
                                 RestoreDirectory = true,
                                 OverwritePrompt = true
                             };

            if (dialog.ShowDialog().Value)
            {
                data.SaveCommand.Execute(dialog.FileName);
            }
        }

        IDialog IDialogService.CreateWelcomeDialog(object data)
        {
            return CreateDialog<WelcomeDialog>(data);
        }

        IDialog IDialogService.CreateKeyboardHelpDialog(object data)
        {
            return CreateDialog<KeyboardHelpDialog>(data);
        }

        IDialog IDialogService.CreateAboutDialog(object data)
        {
            return CreateDialog<AboutDialog>(data);
        }

        IDialog IDialogService.CreateNewSceneDialog(object data)
        {
            return CreateDialog<NewSceneDialog>(data);
        }

        IDialog IDialogService.CreateOptionsDialog(object data)
        {
            return CreateDialog<OptionsDialog>(data);
        }

        IDialog IDialogService.CreateEasterEggsDialog(object data)
        {
            return CreateDialog<EasterEggsDialog>(data);
        }

        IDialog IDialogService.CreateContentPacksDialog(object data)
        {
            return CreateDialog<ContentPacksDialog>(data);
        }

        IDialog IDialogService.CreateEditActorDialog(object data)
        {
            // The predicate selects windows whose DataContext is this same view model object.
            // Asking twice with one instance can therefore return the window already bound to it
            // instead of a separate one.
            return CreateDialog<EditActorDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateEditCharacterDialog(object data)
        {
            return CreateDialog<EditCharacterDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateEditCharacterItemDialog(object data)
        {
            return CreateDialog<EditCharacterItemDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateEditAudioDialog(object data)
        {
            return CreateDialog<EditAudioDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateEditBlockDialog(object data)
        {
            return CreateDialog<EditBlockDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateEditStartEndTimeDialog(object data)
        {
            return CreateDialog<EditStartEndTimeDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateEditCurrentTimeDialog(object data)
        {
            return CreateDialog<EditCurrentTimeDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateEditRenderLayerDialog(object data)
        {
            return CreateDialog<EditRenderLayerDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateColourPickerDialog(object data)
        {
            return CreateDialog<ColourPickerDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateTexturePickerDialog(object data)
        {
            return CreateDialog<TexturePickerDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateActionPickerDialog(object data)
        {
            return CreateDialog<ActionPickerDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateImportedActionPickerDialog(object data)
        {
            return CreateDialog<ImportedActionPickerDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateChooseAudioDialog(object data)
        {
            // No predicate is given, unlike the edit and picker dialogs above.
            return CreateDialog<ChooseAudioDialog>(data);
        }

        IDialog IDialogService.CreateRecordAudioDialog(object data)
        {
            // A record-audio request is served by SoundRecorderDialog.
            return CreateDialog<SoundRecorderDialog>(data);
        }

        IDialog IDialogService.CreateCameraDialog(object data)
        {
            return CreateDialog<CameraDialog>(data, w => w.DataContext == data);
        }

        IDialog IDialogService.CreateAllCamerasDialog(object data)
        {
            return CreateDialog<AllCamerasDialog>(data);
        }

        IDialog IDialogService.CreateSceneDialog(object data)
        {
            return CreateDialog<SceneDialog>(data);
        }

        IDialog IDialogService.CreateRenderLayersDialog(object data)
        {
            return CreateDialog<RenderLayersDialog>(data);
        }

        IDialog IDialogService.CreateCreateDialog(object data)
        {
            return CreateDialog<CreateDialog>(data);
        }

        IDialog IDialogService.CreateImportAseDialog(object data)
        {
            return CreateDialog<ImportAseDialog>(data);
        }

        IDialog IDialogService.CreateImportFbxDialog(object data)
        {
            return CreateDialog<ImportFbxDialog>(data);
        }

        IDialog IDialogService.CreateCreateWordsDialog(object data)
        {
            return CreateDialog<CreateWordsDialog>(data);
        }

        IDialog IDialogService.CreateSaveFavouriteDialog(object data)
        {
            return CreateDialog<SaveFavouriteDialog>(data);
        }

        IDialog IDialogService.CreateRenameFavouriteDialog(object data)
        {
            return CreateDialog<RenameFavouriteDialog>(data);
        }

        IDialog IDialogService.CreateDeleteFavouriteDialog(object data)
        {
            return CreateDialog<DeleteFavouriteDialog>(data);
        }

        IDialog IDialogService.CreatePrepareAudioDialog(object data)
        {
            // Each Prepare request uses the same window type as the matching Direct request
            // further down. For example, CreatePrepareDialogueDialog and
            // CreateDirectDialogueDialog both produce a DirectDialogueDialog, and only the data
            // passed in differs.
            return CreateDialog<DirectAudioDialog>(data);
        }

        IDialog IDialogService.CreatePrepareDialogueDialog(object data)
        {
            return CreateDialog<DirectDialogueDialog>(data);
        }

        IDialog IDialogService.CreatePrepareSoundEffectsDialog(object data)
        {
            return CreateDialog<DirectSoundEffectsDialog>(data);
        }

        IDialog IDialogService.CreatePrepareCameraMovementDialog(object data)
        {
            return CreateDialog<DirectCameraMovementDialog>(data);
        }

        IDialog IDialogService.CreatePrepareCharacterActionsDialog(object data)
        {
            return CreateDialog<DirectCharacterActionsDialog>(data);
        }

        IDialog IDialogService.CreatePrepareCharacterPropertiesDialog(object data)
        {
            return CreateDialog<DirectCharacterPropertiesDialog>(data);
        }

        IDialog IDialogService.CreatePrepareObjectPropertiesDialog(object data)
        {
            return CreateDialog<DirectObjectPropertiesDialog>(data);
        }

        IDialog IDialogService.CreatePrepareObjectMovementDialog(object data)
        {
            return CreateDialog<DirectObjectMovementDialog>(data);
        }

        IDialog IDialogService.CreateDirectDialogueDialog(object data)
        {
            return CreateDialog<DirectDialogueDialog>(data);
        }

        IDialog IDialogService.CreateDirectSoundEffectsDialog(object data)
        {
            return CreateDialog<DirectSoundEffectsDialog>(data);
        }

        IDialog IDialogService.CreateDirectCameraCutsDialog(object data)
        {
            return CreateDialog<DirectCameraCutsDialog>(data);
        }

        IDialog IDialogService.CreateDirectCameraMovementDialog(object data)
        {
            return CreateDialog<DirectCameraMovementDialog>(data);
        }

        IDialog IDialogService.CreateDirectCharacterEyesAndHeadDialog(object data)
        {
            return CreateDialog<DirectCharacterEyesAndHeadDialog>(data);
        }

        IDialog IDialogService.CreateDirectCharacterActionsDialog(object data)
        {
            return CreateDialog<DirectCharacterActionsDialog>(data);
        }

        IDialog IDialogService.CreateDirectCharacterMovementDialog(object data)
        {
            return CreateDialog<DirectCharacterMovementDialog>(data);
        }

        IDialog IDialogService.CreateDirectCharacterPropertiesDialog(object data)
        {
            return CreateDialog<DirectCharacterPropertiesDialog>(data);
        }

        IDialog IDialogService.CreateDirectObjectMovementDialog(object data)
        {
            return CreateDialog<DirectObjectMovementDialog>(data);
        }

        IDialog IDialogService.CreateDirectObjectPropertiesDialog(object data)
        {
            return CreateDialog<DirectObjectPropertiesDialog>(data);
        }

        IDialog IDialogService.CreateMakeVideoDialog(object data)
        {
            return CreateDialog<MakeVideoDialog>(data);
        }

        IDialog IDialogService.CreateUploadVideoDialog(object data)
        {
            // Config.IsChinese chooses which of the two upload dialog types is built. Both receive
            // the same data.
            if (Config.IsChinese)
            {
                return CreateDialog<UploadToTudouDialog>(data);
            }

            return CreateDialog<UploadToYouTubeDialog>(data);
        }

        IDialog IDialogService.CreateTimelineDialog(object data)
        {
            return CreateDialog<TimelineDialog>(data);
        }

        /// <summary>
        /// This and the next two creators are public members rather than explicit interface
        /// implementations, so they can be called directly on GarvelixView.Instance.
        /// </summary>
        public IDialog CreateRenderPaymentDialog(object data)
        {
            return CreateDialog<RenderPaymentDialog>(data);
        }

        public IDialog CreateLicenseActivationDialog(object data)
        {
            return CreateDialog<LicenseActivationDialog>(data);
        }

        public IDialog CreateNagScreenDialog(object data)
        {
            return CreateDialog<NagScreenDialog>(data);
        }

        void IDialogService.ShowContextMenu(IEnumerable<IMenuItem> commands)
        {
            // An empty command sequence opens no menu at all.
            if (commands.Any())
            {
                var menu = new ContextMenu();
                // The menu gets its own copy of the shared theme dictionary merged into its
                // resources, so its items are styled by the current theme.
                menu.Resources.MergedDictionaries.Add(ThemeSelector.Instance);
                // The command sequence is both the DataContext and the ItemsSource, so each
                // IMenuItem becomes one menu entry.
                menu.DataContext = commands;
                menu.ItemsSource = commands;
                // Mouse placement opens the menu at the cursor. Setting IsOpen shows it at once,
                // with no target element needed.
                menu.Placement = PlacementMode.Mouse;
                menu.IsOpen = true;
            }
        }
        #endregion // IDialogService Members
        #endregion // Public Methods
        #endregion // Public Members

        #region Private Members
        #region Construction
        /// <summary>
        /// Initialises a new instance of the <see cref="GarvelixView"/> class.
        /// </summary>
        private GarvelixView()
        {
        }
        #endregion // Construction

        #region Private Methods
        /// <summary>
        /// Finds or creates a window of the given type and sets its view model.
        /// </summary>
        /// <typeparam name="T">The <see cref="ChildWindow"/> type which must implement <see cref="IDialog"/> interface.</typeparam>
        /// <param name="data">The view model.</param>
        /// <param name="findPredicate">Predicate used to find an existing window (null if not required).</param>
        /// <param name="preShowAction">Action to take after window is found (null if not required).</param>
        /// <returns>An instance of the window if found or created, otherwise null.</returns>
        private T CreateDialog<T>(object data, Predicate<T> findPredicate = null, Action<T> preShowAction = null)
            where T : ChildWindow, IDialog, new()
        {
            // Find an existing dialog, useful to reduce instances, i.e. a dialog showing the current camera.
            T dialog = MainWindow.GetChildWindow<T>(findPredicate, true);
            // When GetChildWindow gives back no window, null is returned and no DataContext is
            // set.
            if (dialog != null)
            {
                // The view model is assigned whether the window was already in use or newly
                // obtained, so a reused dialog is switched to the latest data.
                dialog.DataContext = data;

                // The optional action runs after the DataContext is set, so it can rely on the
                // view model already being in place.
                if (preShowAction != null)
                {
                    preShowAction(dialog);
                }                
            }

            // The dialog is returned without being shown. Callers that want it visible must show
            // it themselves.
            return dialog;
        }

        /// <summary>
        /// Only ThemeSelector's current theme is set here; the Application instance read into app
        /// is not used.
        /// </summary>
        private void LoadGenericTheme()
        {
            Application app = Application.Current;
            // This is a relative pack URI into the GarvelixUIView assembly. Moving or renaming
            // Themes/Generic.xaml, or renaming the assembly, breaks theme loading at startup.
            ThemeSelector.Instance.SetCurrentTheme(new Uri("GarvelixUIView;component/Themes/Generic.xaml", UriKind.Relative));
        }
        #endregion // Private Methods
        #endregion // Private Members
    }
}
