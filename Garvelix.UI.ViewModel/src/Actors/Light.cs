using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors
{
	/// <summary>
	/// Provides functionality for individual lights.
	/// </summary>
	public class Light : PhysicalActor
	{
		/// <summary>
		/// Initialises a new instance of the <see cref="Light"/> class.
		/// </summary>
		/// <param name="actorID">The actor identifier.</param>
		/// <param name="typeID">The type identifier.</param>
		/// <param name="itemID">The item identifier.</param>
		/// <param name="icon">The icon.</param>
		public Light(string actorID, ActorTypeID typeID, int itemID, string icon)
			: base(actorID, typeID, itemID, icon)
		{
		}

		/// <summary>
		/// Determines whether actor is directable for the specified type identifier.
		/// </summary>
		/// <param name="typeID">The type identifier.</param>
		/// <returns><c>true</c> if the actor is directable, otherwise <c>false</c>.</returns>
		public override bool IsDirectable(DirectedActorTypeID typeID)
		{
			// A grouped light can never be directed; an ungrouped one accepts only movement and
			// property direction.
			if (!IsGrouped)
			{
				switch (typeID)
				{
					case DirectedActorTypeID.ObjectMovement: return true;
					case DirectedActorTypeID.ObjectProperties: return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets the prepare context menu items.
		/// </summary>
		/// <returns>Collection of menu items.</returns>
		protected override System.Collections.Generic.IEnumerable<IMenuItem> GetPrepareContextMenuItems()
		{
			// Each item pairs a localisation key with its command and a menu path; the order
			// yielded is the order shown.
			yield return CreateContextMenuItem("PREPARE_OBJECT_MOVEMENT", GlobalCommands.PrepareObjectMovement, "Prepare/ObjectMovement");
			yield return CreateContextMenuItem("PREPARE_OBJECT_PROPERTIES", GlobalCommands.PrepareObjectProperties, "Prepare/ObjectProperties");
		}

		/// <summary>
		/// Gets the direct context menu items.
		/// </summary>
		/// <returns>Collection of menu items.</returns>
		protected override System.Collections.Generic.IEnumerable<IMenuItem> GetDirectContextMenuItems()
		{
			// Mirrors the prepare menu, so both modes give a light the same two options.
			yield return CreateContextMenuItem("DIRECT_OBJECT_MOVEMENT", GlobalCommands.DirectObjectMovement, "Direct/ObjectMovement");
			yield return CreateContextMenuItem("DIRECT_OBJECT_PROPERTIES", GlobalCommands.DirectObjectProperties, "Direct/ObjectProperties");
		}
	}
}
