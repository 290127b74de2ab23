/*
 * Identifies an object by ID and reports which directed actor types it accepts.
 */
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Interfaces
{
	public interface IDirectable
	{
		string ID { get; }
		bool IsDirectable(DirectedActorTypeID typeID);
		IDirectable GetFudgedActualDirectable();
	}
}
