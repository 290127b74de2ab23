/*
 * A physical actor that can be directed for object movement and object properties, and that
 * supplies matching entries for the Prepare and Direct context submenus through the global
 * commands.
 */
using System;
using System.Collections.Generic;

using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors
{
	public class Prop : PhysicalActor
	{
		public Prop(String actorID, ActorTypeID typeID, Int32 itemID, String icon) :
			base(actorID, typeID, itemID, icon)
		{
		}

		/// <summary>
		/// A permanently grouped prop refuses every direction type, including the two it otherwise
		/// accepts.
		/// </summary>
		public override Boolean IsDirectable(DirectedActorTypeID typeID)
		{
			if (IsGrouped)
				return false;

			switch (typeID)
			{
				case DirectedActorTypeID.ObjectMovement: return true;
				case DirectedActorTypeID.ObjectProperties: return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Supplying items here makes PhysicalActor add both the Prepare and Direct submenus.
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
	}
}
