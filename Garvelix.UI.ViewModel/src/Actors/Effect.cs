/*
 * Actor type for effects that can be directed only for object movement and object properties, and
 * only while not grouped. Its context menu offers matching Prepare and Direct entries that run the
 * global commands for those two modes.
 */
using System.Collections.Generic;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Events;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors
{
    public class Effect : PhysicalActor
    {
        public Effect(string actorID, ActorTypeID typeID, int itemID, string icon)
            : base(actorID, typeID, itemID, icon)
        {
        }

        #region Directing

        /// <summary>
        /// A grouped effect is never directable. Otherwise ObjectMovement and ObjectProperties
        /// return true, and every other type, such as Camera, returns false.
        /// </summary>
        public override bool IsDirectable(DirectedActorTypeID typeID)
        {
            if (IsGrouped == false)
            {
                switch (typeID)
                {
                    case DirectedActorTypeID.ObjectMovement:
                    case DirectedActorTypeID.ObjectProperties:
                        {
                            return true;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }

            return false;
        }

        #endregion

        #region Context Menu Handling

        /// <summary>
        /// The items are yielded lazily, so they are built again each time the sequence is
        /// enumerated. Keep this pair and the Direct pair in step with the cases IsDirectable
        /// accepts.
        /// </summary>
        protected override IEnumerable<IMenuItem> GetPrepareContextMenuItems()
        {
            yield return CreateContextMenuItem("PREPARE_OBJECT_MOVEMENT", GlobalCommands.PrepareObjectMovement, "Prepare/ObjectMovement");
            yield return CreateContextMenuItem("PREPARE_OBJECT_PROPERTIES", GlobalCommands.PrepareObjectProperties, "Prepare/ObjectProperties");
        }

        protected override IEnumerable<IMenuItem> GetDirectContextMenuItems()
        {
            yield return CreateContextMenuItem("DIRECT_OBJECT_MOVEMENT", GlobalCommands.DirectObjectMovement, "Direct/ObjectMovement");
            yield return CreateContextMenuItem("DIRECT_OBJECT_PROPERTIES", GlobalCommands.DirectObjectProperties, "Direct/ObjectProperties");
        }

        #endregion
    }
}
