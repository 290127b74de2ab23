/*
 * Dialog state for cutting between cameras while directing. It keeps Cameras as the Camera subset
 * of DirectableActors, exposes the actor manager's initial and active cameras, and turns a click
 * or numpad key into ApiManager.SetActiveCamera. Handlers on DirectableActors and the actor
 * manager are attached in OnDialogCreated and removed in OnDialogClosed, so the list and the
 * InitialCamera binding update only while the dialog exists.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.View;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    public class DirectCameraCutsDialogData : BaseDirectDialogData
    {
        public DirectCameraCutsDialogData() :
            base(UIModes.PrepareCameraCuts, UIModes.DirectCameraCuts)
        {
            CameraClickCommand = new DelegateCommand<Camera>(OnCameraClicked);
            PrepareCommand = GlobalCommands.PrepareCameraCuts;
            DirectCommand = GlobalCommands.DirectCameraCuts;

            Cameras = new ObservableCollection<Camera>();
            // The list is filled once here so it is correct before the dialog exists, because the
            // change handlers are attached only when the dialog is created.
            SyncCameras();
        }

        #region "BaseDirectDialogData" Members

        public override DirectedActorTypeID DirectedActorType
        {
            get { return DirectedActorTypeID.Camera; }
        }

        #endregion

        public ObservableCollection<Camera> Cameras { get; private set; }

        public Camera InitialCamera
        {
            get { return GetVM().Actors.InitialCamera; }
            set { GetVM().Actors.InitialCamera = value; }
        }

        public Camera ActiveCamera
        {
            get { return GetVM().Actors.ActiveCamera; }
        }

        public ICommand CameraClickCommand { get; private set; }

        public ICommand PrepareCommand { get; private set; }

        public ICommand DirectCommand { get; private set; }

        private void OnCameraClicked(Camera camera)
        {
            // A cut is requested only while both directing and recording. A click at any other
            // time, or with no camera, does nothing.
            if (camera != null &&
                this.IsDirecting &&
                this.IsRecording)
            {
                ApiManager.SetActiveCamera(camera.ID);
            }
        }

        private void SyncCameras()
        {
            // The list is rebuilt in full on every change, keeping the order of DirectableActors,
            // rather than having individual entries patched.
            Cameras.Clear();
            foreach (var camera in DirectableActors.OfType<Camera>())
            {
                Cameras.Add(camera);
            }
        }

        private void DirectableActors_CollectionChanged(
            object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SyncCameras();
        }

        private void Actors_InitialCameraChanged(object sender, System.EventArgs e)
        {
            NotifyChanged(() => InitialCamera);
        }

        private void InitialCamera_Changed(object sender, Library.ChangedEventArgs<Camera> e)
        {
            var camera = InitialCamera;
            if (camera != null &&
                ApiManager.IsInitialised &&
                ApiManager.IsInHandler == false)
            {
                ApiManager.SetInitialCamera(InitialCamera.ID);
            }
        }

        protected override void OnNumpadInput(string input, int index)
        {
            base.OnNumpadInput(input, index);

            // ElementAtOrDefault returns null for -1 or for an index past the end, so unmapped
            // keys and missing cameras are ignored.
            var camera = Cameras.ElementAtOrDefault(index);
            if (camera != null)
            {
                OnCameraClicked(camera);
            }
        }

        protected override int GetNumPadIndex(string input)
        {
            // With fewer than five cameras, keys map by their position in the string: "7" gives 0,
            // "8" gives 1, "4" gives 2, "5" gives 3, and anything else gives -1.
            if (Cameras.Count < 5)
            {
                string map = "7845";
                return map.IndexOf(input);
            }

            return base.GetNumPadIndex(input);
        }

        protected override IDialog CreateDialog()
        {
            return GetVM().Dialogs.CreateDirectCameraCutsDialog(this);
        }

        protected override void OnDialogCreated()
        {
            base.OnDialogCreated();

            // Each subscription here must be matched by its removal in OnDialogClosed, or the
            // handlers keep running after the dialog is closed.
            DirectableActors.CollectionChanged += DirectableActors_CollectionChanged;
            GetVM().Actors.InitialCameraChanged += Actors_InitialCameraChanged;
        }

        protected override void OnDialogClosed()
        {
            base.OnDialogClosed();

            DirectableActors.CollectionChanged -= DirectableActors_CollectionChanged;
            GetVM().Actors.InitialCameraChanged -= Actors_InitialCameraChanged;
        }
    }
}
