/*
 * Camera actor view model that holds its texture, render size, active, roll and enabled state in
 * notifying members. A render size change is re-raised as the camera's own RenderSizeChanged
 * event. A roll change is pushed to the engine through ApiManager as an integer angle in which 360
 * maps to 65536. The show-window command brings forward an open dialog already bound to this
 * camera, or else opens a new one. The class also adds its own edit button and context menu items
 * for prepare and direct modes, and reports a path display time that depends on the UI mode.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors
{
    public class Camera : PhysicalActor
    {
        #region Construction

        public Camera(string actorID, ActorTypeID typeID, int itemID, string icon)
            : base(actorID, typeID, itemID, icon)
        {
            m_TextureID = new NotifyMember<string>(this, "TextureID");
            m_RenderSize = new NotifyMember<Size>(this, "RenderSize", Size.Empty);
            m_IsActive = new NotifyMember<bool>(this, "IsActive");
            m_Roll = new NotifyMember<double>(this, "Roll");
            // Only IsEnabled and RenderSize are given explicit initial values; the other members
            // are created without one.
            m_IsEnabled = new NotifyMember<bool>(this, "IsEnabled", true);

            ShowWindowCommand = new DelegateCommand(ShowWindow);

            // These handlers are attached after all members exist, so the initial values given
            // above raise nothing through them.
            m_RenderSize.Changed += RenderSize_Changed;
            m_Roll.Changed += Roll_Changed;
        }

        #endregion

        #region Properties

        public string TextureID { get { return m_TextureID.Value; } set { m_TextureID.Value = value; } }

        public Size RenderSize { get { return m_RenderSize.Value; } set { m_RenderSize.Value = value; } }

        public bool IsActive { get { return m_IsActive.Value; } set { m_IsActive.Value = value; } }

        public double Roll { get { return m_Roll.Value; } set { m_Roll.Value = value; } }

        public bool IsEnabled { get { return m_IsEnabled.Value; } set { m_IsEnabled.Value = value; } }

        #endregion

        #region Methods

        /// <summary>
        /// Only Camera and ObjectProperties directions are accepted; every other directed type
        /// returns false.
        /// </summary>
        public override bool IsDirectable(DirectedActorTypeID typeID)
        {
            switch (typeID)
            {
                case DirectedActorTypeID.Camera:
                case DirectedActorTypeID.ObjectProperties:
                    return true;
                default:
                    return false;
            }
        }

        public void ShowWindow()
        {
            // Finds an open dialog whose data is a CameraDialogData for this exact camera; the
            // casts to object force a reference comparison rather than any overloaded equality.
            var dialog = GarvelixViewModel.Instance.Dialogs.GetDialogs().FirstOrDefault(w => (w.DataContext as Dialogs.CameraDialogData) != null && (object)(w.DataContext as Dialogs.CameraDialogData).Camera == (object)this);
            if (dialog != null)
            {
                // Reusing the found dialog and returning early keeps this method from opening a
                // second window for the same camera.
                dialog.Show();
                return;
            }

            var dialogData = new Dialogs.CameraDialogData { Camera = this };
            dialogData.ShowDialog(true);
        }

        #endregion

        #region ICommands

        public ICommand ShowWindowCommand { get; private set; }

        #endregion

        #region Events

        /// <summary>
        /// Starting with an empty delegate lets RenderSize_Changed raise the event without a null
        /// check when nobody is subscribed.
        /// </summary>
        public event EventHandler RenderSizeChanged = delegate { };

        #endregion

        #region Protected methods

        protected override int GetPathDisplayTime()
        {
            // Returns 1400 only while the UI is in PrepareCameraMovement or DirectCameraMovement
            // and this camera is the directed actor (compared by reference); in every other case
            // it returns 0.
            if ((GarvelixViewModel.Instance.Mode.Mode == UIModes.PrepareCameraMovement || GarvelixViewModel.Instance.Mode.Mode == UIModes.DirectCameraMovement) && (object)GarvelixViewModel.Instance.DirectedActor.DirectedActor == (object)this)
                return 1400;
            else
                return 0;
        }

        #endregion

        #region Protected ICommands

        public override IEnumerable<ICommand> EditCommands
        {
            get 
            {
                // Builds a new list on each read: the base commands come first and the show-window
                // button is appended last.
                return new List<ICommand>(base.EditCommands) { new ButtonCommand { Label = "BUTTON_SHOW_WINDOW", Command = ShowWindowCommand } };
            }
        }

        #endregion

        #region Protected context menu

        /// <summary>
        /// Iterator, so items are created lazily on each enumeration; a separator divides the
        /// camera items from object properties.
        /// </summary>
        protected override IEnumerable<IMenuItem> GetPrepareContextMenuItems()
        {
            yield return CreateContextMenuItem("PREPARE_CAMERA_CUTS", GlobalCommands.PrepareCameraCuts, "Prepare/CameraCuts");
            yield return CreateContextMenuItem("PREPARE_CAMERA_MOVEMENT", GlobalCommands.PrepareCameraMovement, "Prepare/CameraMovement");
            yield return NavBar.Separator.Instance;
            yield return CreateContextMenuItem("PREPARE_OBJECT_PROPERTIES", GlobalCommands.PrepareObjectProperties, "Prepare/ObjectProperties");
        }

        protected override IEnumerable<IMenuItem> GetDirectContextMenuItems()
        {
            yield return CreateContextMenuItem("DIRECT_CAMERA_CUTS", GlobalCommands.DirectCameraCuts, "Direct/CameraCuts");
            yield return CreateContextMenuItem("DIRECT_CAMERA_MOVEMENT", GlobalCommands.DirectCameraMovement, "Direct/CameraMovement");
            yield return NavBar.Separator.Instance;
            yield return CreateContextMenuItem("DIRECT_OBJECT_PROPERTIES", GlobalCommands.DirectObjectProperties, "Direct/ObjectProperties");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Bridges the member's typed Changed event to the plain RenderSizeChanged event, passing
        /// this camera as sender.
        /// </summary>
        void RenderSize_Changed(object sender, ChangedEventArgs<Size> e)
        {
            RenderSizeChanged(this, EventArgs.Empty);
        }

        void Roll_Changed(object sender, EventArgs<double> e)
        {
            // The roll is not sent when the API is not initialised or while ApiManager reports it
            // is inside a handler.
            if (ApiManager.IsInitialised && !ApiManager.IsInHandler)
            {
                // The degrees value is scaled so 360 becomes 65536: a roll of 90 sends 16384, and
                // 0.5 sends 91.02 truncated to 91. The display time comes from GetPathDisplayTime,
                // so it is nonzero only during camera movement on the directed camera.
                ApiManager.SetCameraRoll(ID, (int)(Roll / 360.0 * 65536.0), GetPathDisplayTime());
            }
        }

        #endregion

        #region Member variables

        NotifyMember<string> m_TextureID;
        NotifyMember<Size> m_RenderSize;
        NotifyMember<bool> m_IsActive;
        NotifyMember<double> m_Roll;
        NotifyMember<bool> m_IsEnabled;

        #endregion
    }
}
