/*
 * A character variant that can be directed only for actions and whose prepare and direct menus
 * hold a single actions entry each. It adds an Animations collection of AnimButton items, created
 * empty in the constructor. All other state, API forwarding and attachment handling come from
 * Character unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Animation;
using Garvelix.UI.ViewModel.State;
using Garvelix.Services.Api;


namespace Garvelix.UI.ViewModel.Actors
{
    public class ImportedCharacter : Character
    {
        public ImportedCharacter(string actorID, ActorTypeID typeID, int itemID, string icon)
            : base(actorID, typeID, itemID, icon)
        {
            Animations = new ObservableCollection<AnimButton>();
        }

        public ObservableCollection<AnimButton> Animations { get; private set; }


        #region IDirectable Overrides
        /// <summary>
        /// This is narrower than Character: the Character type now returns false and only
        /// CharacterActions returns true.
        /// </summary>
        public override bool IsDirectable(DirectedActorTypeID typeID)
        {
            switch (typeID)
            {
                case DirectedActorTypeID.CharacterActions:
                    return true;
            }

            return false;
        }
        #endregion


        #region NavBar
        /// <summary>
        /// The base is not called, so this single entry replaces the whole Character prepare menu,
        /// separator included.
        /// </summary>
        protected override IEnumerable<IMenuItem> GetPrepareContextMenuItems()
        {
            yield return CreateContextMenuItem("PREPARE_CHARACTER_ACTIONS", GlobalCommands.PrepareCharacterActions, "Prepare/CharacterActions");
        }

        /// <summary>
        /// The direct menu likewise keeps only the actions entry.
        /// </summary>
        protected override IEnumerable<IMenuItem> GetDirectContextMenuItems()
        {
            yield return CreateContextMenuItem("DIRECT_CHARACTER_ACTIONS", GlobalCommands.DirectCharacterActions, "Direct/CharacterActions");
        }
        #endregion
    }
}
