/*
 * Two bindable data objects for preset and favourite entries. PresetItem keeps plain fields and
 * raises a change notification only when a value actually changes, except for Label. Favourite
 * keeps each value in a NotifyMember and shows a decorated label when it is not editable.
 */
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;

namespace Garvelix.UI.ViewModel.Presets
{
    public class PresetItem : BaseNotify
    {
        public PresetItem()
        {
        }

        public ActorTypeID TypeID
        { set { if (m_TypeID != value) { m_TypeID = value; NotifyChanged("TypeID"); } } get { return m_TypeID; } }

        public int ItemID
        { set { if (m_ItemID != value) { m_ItemID = value; NotifyChanged("ItemID"); } } get { return m_ItemID; } }

        public string Label
        { set { m_Label = value; NotifyChanged("Label"); } get { return m_Label; } }
        
        public string Icon
        { set { if (m_Icon != value) { m_Icon = value; NotifyChanged("Icon"); } } get { return m_Icon; } }
        
        public string Profile
        { set { if (m_Profile != value) { m_Profile = value; NotifyChanged("Profile"); } } get { return m_Profile; } }

        private ActorTypeID m_TypeID;
        /// <summary>
        /// An ItemID of -1 and empty strings serve as the unset defaults.
        /// </summary>
        private int m_ItemID = -1;
        private string m_Label = string.Empty;
        private string m_Icon = string.Empty;
        private string m_Profile = string.Empty;
    }

    public class Favourite : BaseNotify
    {
        public Favourite()
        {
            m_ID = new NotifyMember<int>(this, "ID", -1);
            m_TypeID = new NotifyMember<ActorTypeID>(this, "TypeID", ActorTypeID.None);
            m_ItemID = new NotifyMember<int>(this, "ItemID", -1);
            m_Label = new NotifyMember<string>(this, "Label", null);
            m_Icon = new NotifyMember<string>(this, "Icon", null);
            // The Label getter depends on IsEditable, so the extra "Label" name is passed with
            // this member.
            m_IsEditable = new NotifyMember<bool>(
                this, "IsEditable", true, "Label");
        }

        public int ID { get { return m_ID.Value; } set { m_ID.Value = value; } }
        public ActorTypeID TypeID { get { return m_TypeID.Value; } set { m_TypeID.Value = value; } }
        public int ItemID { get { return m_ItemID.Value; } set { m_ItemID.Value = value; } }
        /// <summary>
        /// A non-editable favourite shows its label in parentheses, so "Bass" reads as "(Bass)".
        /// The setter stores the text exactly as given.
        /// </summary>
        public string Label { get { return IsEditable ? m_Label.Value : string.Format("({0})", m_Label.Value); } set { m_Label.Value = value; } }
        public string Icon { get { return m_Icon.Value; } set { m_Icon.Value = value; } }
        public bool IsEditable { get { return m_IsEditable.Value; } set { m_IsEditable.Value = value; } }

        private NotifyMember<int> m_ID;
        private NotifyMember<ActorTypeID> m_TypeID;
        private NotifyMember<int> m_ItemID;
        private NotifyMember<string> m_Label;
        private NotifyMember<string> m_Icon;
        private NotifyMember<bool> m_IsEditable;
    }
}
