/*
 * Prop subtype for imported props that adds no behaviour of its own. It passes the actor ID, type
 * ID, item ID and icon straight to Prop.
 */
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Events;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors
{
    public class ImportedProp : Prop
    {
        public ImportedProp(
            string actorID,
            ActorTypeID typeID,
            int itemID,
            string icon)
            : base(actorID, typeID, itemID, icon)
        {
        }
    }
}
