/*
 * Holds the current UI mode and a test-mode flag as notifying members, and turns each mode change
 * into exit and enter events for prepare and direct modes, followed by UIModeChanged. Setting Mode
 * reaches Mode_Changed through the Changed event of m_Mode. Entering the camera or object movement
 * direct modes starts driving in the Api manager, and leaving them stops it. A loading
 * notification from the Api manager resets the mode to None. Static helpers map a mode to its
 * direct level and direct action.
 */
namespace Garvelix.UI.ViewModel.State
{
    using Api = Garvelix.Services.Api;
    using BaseNotify = Garvelix.UI.Library.BaseNotify;
    using ChangedEventArgs = Garvelix.UI.Library.ChangedEventArgs<UIModes>;
    using EventArgs = Garvelix.UI.Library.EventArgs<UIModes>;
    using Library = Garvelix.UI.Library;


    public class UIMode : BaseNotify
    {
        private Library.NotifyMember<UIModes> m_Mode;
        private Library.NotifyMember<bool> m_IsTestMode;


        public UIMode()
        {
            // IsNone, IsPreparing and IsDirecting are listed with Mode because each of those
            // properties is computed from it.
            m_Mode = new Library.NotifyMember<UIModes>(this, "Mode", UIModes.None, "IsNone", "IsPreparing", "IsDirecting");
            m_IsTestMode = new Library.NotifyMember<bool>(this, "IsTestMode", false);

            m_Mode.Changed += Mode_Changed;
            Api.ApiManager.OnSetLoading += ApiManager_OnSetLoading;
        }

        /// <summary>
        /// Only forwards the request to the Api manager, and only once it is initialised; before
        /// that the call is ignored. The IsTestMode property is not changed here.
        /// </summary>
        public void SetTestMode(bool isTestMode)
        {
            if (Api.ApiManager.IsInitialised)
            {
                Api.ApiManager.SetTestMode(isTestMode);
            }
        }

        public UIModes Mode
        {
            get
            {
                return m_Mode.Value;
            }
            set
            {
                m_Mode.Value = value;
            }
        }

        public bool IsNone
        {
            get
            {
                return Mode == UIModes.None;
            }
        }
        public bool IsPreparing
        {
            get
            {
                return IsPrepareMode(Mode);
            }
        }
        public bool IsDirecting
        {
            get
            {
                return IsDirectMode(Mode);
            }
        }
        public bool IsTestMode
        {
            get 
            {
                return m_IsTestMode.Value;
            }
            set
            {
                m_IsTestMode.Value = value;
            }
        }

        /// <summary>
        /// Each event starts with an empty handler, so the code can raise it without a null check
        /// even when nobody subscribes.
        /// </summary>
        public event System.EventHandler<ChangedEventArgs> UIModeChanged = (a, b) => { };
        public event System.EventHandler<EventArgs> EnteringPrepareMode = (a, b) => { };
        public event System.EventHandler<EventArgs> ExitingPrepareMode = (a, b) => { };
        public event System.EventHandler<EventArgs> EnteringDirectMode = (a, b) => { };
        public event System.EventHandler<EventArgs> ExitingDirectMode = (a, b) => { };

        /// <summary>
        /// For example, PrepareDialogue gives Prepare, DirectDialogue gives Direct, and None or any
        /// mode in neither list gives None.
        /// </summary>
        public static Api.DirectLevel GetDirectLevel(UIModes mode)
        {
            if (IsPrepareMode(mode))
            {
                return Api.DirectLevel.Prepare;
            }
            if (IsDirectMode(mode))
            {
                return Api.DirectLevel.Direct;
            }
            return Api.DirectLevel.None;
        }

        /// <summary>
        /// Prepare and direct variants of the same activity share an action; for example, both
        /// PrepareDialogue and DirectDialogue map to Dialogue.
        /// </summary>
        public static Api.DirectAction GetDirectAction(UIModes mode)
        {
            // Some modes have no counterpart in the other kind: DirectCharacterEyesAndHead alone
            // maps to Eyes, and DirectCharacterMovement maps to Movement with no prepare variant.
            // None and any unlisted mode fall to the default.
            switch (mode)
            {
                case UIModes.PrepareAudio:
                case UIModes.PrepareSoundEffects:
                case UIModes.PrepareCameraCuts:
                case UIModes.DirectSoundEffects:
                case UIModes.DirectCameraCuts:
                    return Api.DirectAction.Standard;

                case UIModes.PrepareCharacterActions:
                case UIModes.DirectCharacterActions:
                    return Api.DirectAction.Action;

                case UIModes.PrepareDialogue:
                case UIModes.DirectDialogue:
                    return Api.DirectAction.Dialogue;

                case UIModes.DirectCharacterEyesAndHead:
                    return Api.DirectAction.Eyes;

                case UIModes.PrepareCameraMovement:
                case UIModes.PrepareObjectMovement:
                case UIModes.DirectCharacterMovement:
                case UIModes.DirectCameraMovement:
                case UIModes.DirectObjectMovement:
                    return Api.DirectAction.Movement;

                case UIModes.PrepareCharacterProperties:
                case UIModes.PrepareObjectProperties:
                case UIModes.DirectCharacterProperties:
                case UIModes.DirectObjectProperties:
                    return Api.DirectAction.Property;

                default:
                    return Api.DirectAction.None;
            }
        }


        private void Mode_Changed(object sender, ChangedEventArgs e)
        {
            var oldMode = e.OldValue;
            var newMode = e.Value;

            // The old mode is exited before the new one is entered. For example, going from
            // DirectCameraMovement to DirectObjectMovement calls StopDriving and then
            // StartDriving(false).
            if (IsPrepareMode(oldMode))
            {
                ExitPrepareMode(oldMode);
            }
            else if (IsDirectMode(oldMode))
            {
                ExitDirectMode(oldMode);
            }
            if (IsPrepareMode(newMode))
            {
                EnterPrepareMode(newMode);
            }
            else if (IsDirectMode(newMode))
            {
                EnterDirectMode(newMode);
            }

            // Raised last, with the original change arguments, after the exit and enter events
            // have run.
            UIModeChanged(this, e);
        }
        private void ApiManager_OnSetLoading(string fileName)
        {
            // Resetting to None goes through Mode_Changed, so the active mode raises its exit
            // event and driving stops if a movement mode was active.
            Mode = UIModes.None;
        }
        private void EnterPrepareMode(UIModes mode)
        {
            EnteringPrepareMode(this, new EventArgs(mode));
        }
        private void ExitPrepareMode(UIModes mode)
        {
            ExitingPrepareMode(this, new EventArgs(mode));
        }
        private void EnterDirectMode(UIModes mode)
        {
            // The entering event is raised before driving starts. The flag passed to StartDriving
            // is true for camera movement and false for object movement.
            EnteringDirectMode(this, new EventArgs(mode));
            switch (mode)
            {
                case UIModes.DirectCameraMovement:
                    Api.ApiManager.StartDriving(true);
                    break;

                case UIModes.DirectObjectMovement:
                    Api.ApiManager.StartDriving(false);
                    break;
            }
        }
        private void ExitDirectMode(UIModes mode)
        {
            // The exiting event is raised first, then driving stops for either movement mode.
            ExitingDirectMode(this, new EventArgs(mode));
            switch (mode)
            {
                case UIModes.DirectCameraMovement:
                case UIModes.DirectObjectMovement:
                    Api.ApiManager.StopDriving();
                    break;
            }
        }
        /// <summary>
        /// The nine prepare modes and the ten direct modes share no member, so a single change
        /// raises at most one exit event and one enter event.
        /// </summary>
        private static bool IsPrepareMode(UIModes mode)
        {
            switch (mode)
            {
                case UIModes.PrepareAudio:
                case UIModes.PrepareDialogue:
                case UIModes.PrepareSoundEffects:
                case UIModes.PrepareCameraCuts:
                case UIModes.PrepareCameraMovement:
                case UIModes.PrepareCharacterActions:
                case UIModes.PrepareCharacterProperties:
                case UIModes.PrepareObjectMovement:
                case UIModes.PrepareObjectProperties:
                    return true;
            }
            return false;
        }
        private static bool IsDirectMode(UIModes mode)
        {
            switch (mode)
            {
                case UIModes.DirectDialogue:
                case UIModes.DirectSoundEffects:
                case UIModes.DirectCharacterActions:
                case UIModes.DirectCharacterMovement:
                case UIModes.DirectCharacterProperties:
                case UIModes.DirectCharacterEyesAndHead:
                case UIModes.DirectCameraCuts:
                case UIModes.DirectCameraMovement:
                case UIModes.DirectObjectMovement:
                case UIModes.DirectObjectProperties:
                    return true;
            }
            return false;
        }
    }
}
