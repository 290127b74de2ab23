/*
 * Checks that the callback table ApiManager.FromGarvelix hands to the engine turns each call into
 * the matching static ApiManager event, with the arguments unchanged. The handlers are removed in
 * finally because the events are static and would otherwise still fire in later tests.
 */
using System.Collections.Generic;
using Garvelix.Services.Api;
using Xunit;

namespace Garvelix.Tests
{
	public class ApiManagerTests
	{
		[Fact]
		public void FromGarvelixCallbacksRaiseTheEventsWithTheValuesPassed()
		{
			// The engine calls the table it was handed; the chosen actors arrive as a staged string array.
			var table = new ApiManager.FromGarvelix();
			var raised = new List<string>();
			ApiManager.OnActorSpawnedDelegate spawned = (id, typeID, itemID) => raised.Add($"spawned {id} {typeID} {itemID}");
			ApiManager.OnActorLabelChangedDelegate labelled = (id, label, userLabel, isEditable) => raised.Add($"label {id} {label} {userLabel} {isEditable}");
			ApiManager.OnChosenActorsChangedExDelegate chosen = ids => raised.Add("chosen " + string.Join(",", ids));
			ApiManager.OnActorSpawned += spawned;
			ApiManager.OnActorLabelChanged += labelled;
			ApiManager.OnChosenActorsChanged += chosen;
			try
			{
				table.m_OnActorSpawned("Prop1", ActorTypeID.Prop, 42);
				table.m_OnActorLabelChanged("Prop1", "Chair", "My chair", true);
				// The array named "chosen" is sized to 2 before items 0 and 1 are set, and only
				// its name is passed on. The expected "chosen Prop1,Camera1" shows the handler
				// gets the items in index order.
				table.m_InitStringArray("chosen", 2);
				table.m_SetStringArrayItem("chosen", 0, "Prop1");
				table.m_SetStringArrayItem("chosen", 1, "Camera1");
				table.m_OnChosenActorsChanged("chosen");
			}
			finally
			{
				ApiManager.OnActorSpawned -= spawned;
				ApiManager.OnActorLabelChanged -= labelled;
				ApiManager.OnChosenActorsChanged -= chosen;
			}

			Assert.Equal(new[] { "spawned Prop1 Prop 42", "label Prop1 Chair My chair True", "chosen Prop1,Camera1" }, raised);
			// After the callbacks have returned, the flag reads false.
			Assert.False(ApiManager.IsInFromGarvelix);
		}
	}
}
