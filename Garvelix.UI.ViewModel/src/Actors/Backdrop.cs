/*
 * A Prop subtype that adds no behaviour of its own; it passes its ID, type, item and icon straight
 * to Prop.
 */
using System;

using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.State;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Actors
{
	public class Backdrop : Prop
	{
		public Backdrop(String actorID, ActorTypeID typeID, Int32 itemID, String icon) :
			base(actorID, typeID, itemID, icon)
		{
		}
	}
}
