/*
 * Keeps a list of member actors for a group actor and keeps each member's GroupActor
 * back-reference pointing at the group. Adding and removing a member update both sides, and
 * deleting the group clears the back-references. A group is never directable, whatever type is
 * asked for.
 */
using System.Collections.Generic;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors
{
    public class Group : PhysicalActor
    {
        #region Construction

        public Group(string actorID, ActorTypeID typeID, int itemID, string icon)
            : base(actorID, typeID, itemID, icon)
        {
            m_IsPermanent = new NotifyMember<bool>(this, "IsPermanent", false);
            m_Children = new List<PhysicalActor>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A null child is ignored. The list allows duplicates, so adding the same child twice
        /// stores it twice.
        /// </summary>
        public void AddChild(PhysicalActor child)
        {
            if (child == null)
                return;

            m_Children.Add(child);
            child.GroupActor = this;
        }

        /// <summary>
        /// The child's back-reference is cleared even when the child was not in the list, and
        /// List.Remove drops only its first occurrence.
        /// </summary>
        public void RemoveChild(PhysicalActor child)
        {
            if (child == null)
                return;

            m_Children.Remove(child);
            child.GroupActor = null;
        }

        public override bool IsDirectable(DirectedActorTypeID typeID)
        {
            return false;
        }

        /// <summary>
        /// Children stay in the list after deletion; only their link back to this group is cleared.
        /// </summary>
        public override void OnDeleted()
        {
            base.OnDeleted();

            foreach (var child in Children)
                child.GroupActor = null;
        }
        #endregion

        #region Properties

        public bool IsPermanent
        {
            get { return m_IsPermanent.Value; }
            set { m_IsPermanent.Value = value; }
        }
        private NotifyMember<bool> m_IsPermanent;

        public IEnumerable<PhysicalActor> Children
        {
            get { return m_Children; }
        }
        private List<PhysicalActor> m_Children;

        #endregion
    }
}
