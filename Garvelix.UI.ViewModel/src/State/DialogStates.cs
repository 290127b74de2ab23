/*
 * Holds one data object per dialog type and hands out the same object on every read, creating it
 * on first use. Each property calls GetState for its own type, so values stored by a dialog last
 * as long as this DialogStates instance. A dialog that has never been read has no object yet.
 */
using System.Collections.Generic;
using sys = System.Diagnostics;
using Garvelix.UI.ViewModel.Dialogs;
using Garvelix.UI.ViewModel.Dialogs.Direct;
using Garvelix.UI.ViewModel.Dialogs.Editor;

namespace Garvelix.UI.ViewModel.State
{
    public class DialogStates
    {
        #region Properties

        /// <summary>
        /// Returns the same instance on each read. The first read creates it with its parameterless
        /// constructor.
        /// </summary>
        public AllCamerasDialogData AllCameras
        {
            get { return GetState<AllCamerasDialogData>(); }
        }

        public SceneDialogData Scene
        {
            get { return GetState<SceneDialogData>(); }
        }

        public RenderLayersDialogData RenderLayers
        {
            get { return GetState<RenderLayersDialogData>(); }
        }

        public EditRenderLayerDialogData EditRenderLayer
        {
            get { return GetState<EditRenderLayerDialogData>(); }
        }

        public CreateDialogData Create
        {
            get { return GetState<CreateDialogData>(); }
        }

        public CreateWordsDialogData CreateWords
        {
            get { return GetState<CreateWordsDialogData>(); }
        }

        public ImportAseDialogData ImportAse
        {
            get { return GetState<ImportAseDialogData>(); }
        }

        public ImportFbxDialogData ImportFbx
        {
            get { return GetState<ImportFbxDialogData>(); }
        }

        public DirectAudioDialogData DirectAudio
        {
            get { return GetState<DirectAudioDialogData>(); }
        }

        public DirectDialogueDialogData DirectDialogue
        {
            get { return GetState<DirectDialogueDialogData>(); }
        }

        public DirectSoundEffectsDialogData DirectSoundEffects
        {
            get { return GetState<DirectSoundEffectsDialogData>(); }
        }

        public DirectCameraCutsDialogData DirectCameraCuts
        {
            get { return GetState<DirectCameraCutsDialogData>(); }
        }

        public DirectCameraMovementDialogData DirectCameraMovement
        {
            get { return GetState<DirectCameraMovementDialogData>(); }
        }

        public DirectCharacterEyesAndHeadDialogData DirectCharacterEyesAndHead
        {
            get { return GetState<DirectCharacterEyesAndHeadDialogData>(); }
        }

        public DirectCharacterActionsDialogData DirectCharacterActions
        {
            get { return GetState<DirectCharacterActionsDialogData>(); }
        }

        public DirectCharacterMovementDialogData DirectCharacterMovement
        {
            get { return GetState<DirectCharacterMovementDialogData>(); }
        }

        public DirectCharacterPropertiesDialogData DirectCharacterProperties
        {
            get { return GetState<DirectCharacterPropertiesDialogData>(); }
        }

        public DirectObjectMovementDialogData DirectObjectMovement
        {
            get { return GetState<DirectObjectMovementDialogData>(); }
        }

        public DirectObjectPropertiesDialogData DirectObjectProperties
        {
            get { return GetState<DirectObjectPropertiesDialogData>(); }
        }

        public TimelineDialogData Timeline
        {
            get { return GetState<TimelineDialogData>(); }
        }

        public EditStartEndTimeDialogData EditStartEndTime
        {
            get { return GetState<EditStartEndTimeDialogData>(); }
        }

        public EditCurrentTimeDialogData EditCurrentTime
        {
            get { return GetState<EditCurrentTimeDialogData>(); }
        }

        public MakeVideoDialogData MakeVideo
        {
            get { return GetState<MakeVideoDialogData>(); }
        }

        public UploadToYouTubeDialogData UploadToYouTube
        {
            get { return GetState<UploadToYouTubeDialogData>(); }
        }

        public UploadToTudouDialogData UploadToTudou
        {
            get { return GetState<UploadToTudouDialogData>(); }
        }

        public NewSceneDialogData NewScene
        {
            get { return GetState<NewSceneDialogData>(); }
        }

        public ContentPacksDialogData ContentPacks
        {
            get { return GetState<ContentPacksDialogData>(); }
        }

        public LicenseActivationDialogData LicenseActivation
        {
            get { return GetState<LicenseActivationDialogData>(); }
        }

        public NagScreenDialogData NagScreen
        {
            get { return GetState<NagScreenDialogData>(); }
        }

        #endregion

        #region Private

        /// <summary>
        /// Scans the stored objects in insertion order and returns the first one that is a T, which
        /// includes an object of any type derived from T. Only when none is found does it create a
        /// new T and store it. For example, the first read of Scene adds one SceneDialogData, and
        /// later reads return that same object. The class constraint lets the cast and the null
        /// test work, and new() allows the creation.
        /// </summary>
        private T GetState<T>()
            where T : class, new()
        {
            var state = (T)m_States.Find(s => s is T);
            if (state == null)
            {
                state = new T();
                m_States.Add(state);
            }
            return state;
        }

        /// <summary>
        /// Gains one entry the first time each dialog type is read and is never cleared by this
        /// class.
        /// </summary>
        private List<object> m_States = new List<object>();

        #endregion
    }
}
