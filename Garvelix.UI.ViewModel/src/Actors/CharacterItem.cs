/*
 * Wraps a database character item as an actor that can be attached to a Character. Create looks
 * the item up by ID in the view model's database, and the Owner setter keeps the owner's
 * Attachments collection in step with the Owner field. Deleting the actor clears its owner, which
 * detaches it.
 */
namespace Garvelix.UI.ViewModel.Actors
{
    using Api = Garvelix.Services.Api;
    using System.Diagnostics;
    using System.Linq;
    using Data = Garvelix.UI.ViewModel.Data;
    using Library = Garvelix.UI.Library;
    using State = Garvelix.UI.ViewModel.State;


    [DebuggerDisplay("Label = {Label}, TypeID = {TypeID}, ItemID = {ItemID}, ID = {ID}")]
    public class CharacterItem : Actor
    {
        private Character m_Owner;
        private Data.CharacterItem m_Item;


        /// <summary>
        /// If no database entry has this ID, the item is null: ItemID then reports -1 and no icon
        /// is set, although itemID is still passed to the base.
        /// </summary>
        public static CharacterItem Create(string actorID, Api.ActorTypeID typeID, int itemID)
        {
            var item = GarvelixViewModel.Instance.Database.CharacterItems.FirstOrDefault(i => i.ID == itemID);
            return new CharacterItem(actorID, typeID, itemID, item);
        }


        public Character Owner
        {
            get
            {
                return m_Owner;
            }
            set
            {
                // Assigning the current owner again does nothing, so the item is not added twice.
                // Otherwise it is removed from the old owner's Attachments before being added to
                // the new one's.
                if (m_Owner != value)
                {
                    if (m_Owner != null)
                    {
                        m_Owner.Attachments.Remove(this);
                    }
                    m_Owner = value;
                    if (m_Owner != null)
                    {
                        m_Owner.Attachments.Add(this);
                    }
                }
            }
        }

        public int CategoryID { get; set; }

        public Data.CharacterItem Item 
        {
            get
            {
                return m_Item;
            }
        }
        public int ItemID 
        {
            get
            {
                // -1 marks an actor created without a matching database item.
                return (m_Item != null) ? m_Item.ID : -1;
            }
        }

        public override bool IsDirectable(State.DirectedActorTypeID typeID)
        {
            return false;
        }

        public override void OnDeleted()
        {
            base.OnDeleted();
            // Runs after the base deletion; setting null removes this item from its owner's
            // Attachments.
            Owner = null;
        }


        private CharacterItem(string actorID, Api.ActorTypeID typeID, int itemID, Data.CharacterItem item)
            : base(actorID, typeID, itemID, null)
        {
            m_Item = item;
            // CategoryID starts at -1 until a caller assigns one.
            CategoryID = -1;
            if (m_Item != null)
            {
                Icon = m_Item.Icon;
            }
        }
    }
}
