/*
 * Event arguments carrying an actor, which can be replaced after construction.
 */
namespace Garvelix.UI.ViewModel.Events
{
	using System;
	using Garvelix.UI.ViewModel.Actors;
	public class ActorEventArgs : EventArgs
	{
		public ActorEventArgs(Actor actor)
		{
			Actor = actor;
		}

		public Actor Actor { get; set; }
	}
}
