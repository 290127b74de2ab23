/*
 * Turns numpad keys into changes on a directed character's head position, eye position or eye
 * size. The key press is first decoded into a direction, a centre request or a size value, and the
 * active tab then decides which of these reaches the character. The tab lives in a single field
 * that three bool properties read and write like a radio group. The base is built with
 * State.UIModes.None as its first mode and DirectCharacterEyesAndHead as its second.
 */
using System;
using Actors = Garvelix.UI.ViewModel.Actors;
using State = Garvelix.UI.ViewModel.State;
namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
    /// <summary>
    /// A dialog to prepare and commit character eyes and head changes.
    /// </summary>
    public class DirectCharacterEyesAndHeadDialogData
        : Dialogs.Direct.BaseDirectDialogData
    {
        #region Tabs
        enum Tabs
        {
            HeadPosition,
            EyePosition,
            EyeSize,
        }
        #endregion

        #region Members

        /// <summary>
        /// Holds the one active tab; every IsXxx property reads and writes only this value.
        /// </summary>
        Library.NotifyMember<Tabs> m_Tab;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public DirectCharacterEyesAndHeadDialogData()
            : base(State.UIModes.None, State.UIModes.DirectCharacterEyesAndHead)
        {
            // Starts on the eye position tab; the three names passed are those of the bool
            // properties that are derived from this tab.
            m_Tab = new Library.NotifyMember<Tabs>(this, (string)null, Tabs.EyePosition, "IsHeadPosition", "IsEyePosition", "IsEyeSize");
        }

        #region Properties

        #region DirectedActorType

        /// <summary>
        /// Gets which actor type is being directed.
        /// </summary>
        public override State.DirectedActorTypeID DirectedActorType
        {
            get { return State.DirectedActorTypeID.Character; }
        }

        #endregion

        #region IsHeadPosition

        /// <summary>
        /// Gets or sets whether the head position tab is active.
        /// </summary>
        public bool IsHeadPosition
        {
            get { return m_Tab.Value == Tabs.HeadPosition; }
            // Setting false is ignored, so a tab can only be left by choosing another one, and
            // exactly one tab is always active.
            set { if (value) { m_Tab.Value = Tabs.HeadPosition; } }
        }

        #endregion

        #region IsEyePosition

        /// <summary>
        /// Gets or sets whether the eye position tab is active.
        /// </summary>
        public bool IsEyePosition
        {
            get { return m_Tab.Value == Tabs.EyePosition; }
            set { if (value) { m_Tab.Value = Tabs.EyePosition; } }
        }

        #endregion

        #region IsEyeSize

        /// <summary>
        /// Gets or sets whether the eye size tab is active.
        /// </summary>
        public bool IsEyeSize
        {
            get { return m_Tab.Value == Tabs.EyeSize; }
            set { if (value) { m_Tab.Value = Tabs.EyeSize; } }
        }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Called whenever the numpad is pressed.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="index"></param>
        protected override void OnNumpadInput(String input, Int32 index)
        {
            // The base handling runs first, for any actor type; the rest only applies when the
            // directed actor is a character.
            base.OnNumpadInput(input, index);
            if (this.DirectedActor is Actors.Character)
            {
                Actors.Character directedActor = this.DirectedActor as Actors.Character;

                // Vars for any action.
                bool position = false;
                double x = 0;
                double y = 0;
                bool centre = false;

                bool size = false;
                double sizeValue = 0;

                // Keys follow the numpad grid, with 7-8-9 mapped to below and 1-2-3 to above, and
                // 5 giving (0, 0). 0.707 is about 1/√2, so diagonals such as "3" giving (0.707,
                // 0.707) have length about 1, like the axis keys. Any other key leaves all flags
                // false, so nothing changes.
                switch (input)
                {
                    // Above
                    case "1": position = true; x = -0.707; y = 0.707; break;
                    case "2": position = true; x = 0; y = 1; break;
                    case "3": position = true; x = 0.707; y = 0.707; break;

                    // Directly horizontal
                    case "4": position = true; x = -1; y = 0; break;
                    case "5": position = true; x = 0; y = 0; break;
                    case "6": position = true; x = 1; y = 0; break;

                    // Below
                    case "7": position = true; x = -0.707; y = -0.707; break;
                    case "8": position = true; x = 0; y = -1; break;
                    case "9": position = true; x = 0.707; y = -0.707; break;

                    // Centre and size
                    case "0": centre = true; break;
                    case "/": size = true; sizeValue = -2.5; break;
                    case "*": size = true; sizeValue = 0; break;
                    case "-": size = true; sizeValue = 1.5; break;
                }

                // Only the active tab's branch runs, so a key can do nothing on the wrong tab. For
                // example, "/" sets EyeSize to -2.5 on the eye size tab but is ignored on the head
                // tab. "0" only has an effect on the head tab, where it unlocks the head instead
                // of moving it.
                if (IsHeadPosition)
                {
                    if (position)
                    {
                        directedActor.HeadPosition = new Library.Math.Vector2(x, y);
                    }
                    else if (centre)
                    {
                        directedActor.IsHeadLocked = false;
                    }
                }
                else if (IsEyePosition)
                {
                    if (position)
                    {
                        directedActor.EyePosition = new Library.Math.Vector2(x, y);
                    }
                }
                else if (IsEyeSize)
                {
                    if (size)
                    {
                        directedActor.EyeSize = sizeValue;
                    }
                }
            }            
        }
        #endregion

        #region Actions

        /// <summary>
        /// Gets a dialog for UI interaction with these properties.
        /// </summary>
        /// <returns></returns>
        protected override Garvelix.UI.ViewModel.View.IDialog CreateDialog()
        {
            // Hands this data object to the view model's dialog factory, which builds the matching
            // view.
            return this.GetVM().Dialogs.CreateDirectCharacterEyesAndHeadDialog(this);
        }
        #endregion
    }
}
