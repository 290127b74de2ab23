/*
 * An actor with no item, whose item ID is fixed at -1, that accepts only the ObjectProperties
 * direction type and refuses every other DirectedActorTypeID.
 */
using System;

using Garvelix.UI.ViewModel.State;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Actors
{
	public class Environment : Actor
	{
		public Environment(String actorID, ActorTypeID typeID, String icon) :
			base(actorID, typeID, -1, icon)
		{
		}

		public override Boolean IsDirectable(DirectedActorTypeID typeID)
		{
			switch (typeID)
			{
				case DirectedActorTypeID.ObjectProperties: return true;
				default:
					return false;
			}
		}
	}
}
