using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Props
{
    /// <summary>
    /// One collapsible heading for properties in a list. It starts collapsed.
    /// </summary>
    public class PropertyGroup : BaseNotify
    {
        private readonly NotifyMember<string> m_Label;
        /// <summary>The name that is used to identify this property group.</summary>
        public string Label
        {
            get { return m_Label.Value; }
            set { m_Label.Value = value; }
        }

        private readonly NotifyMember<bool> m_IsExpanded;
        /// <summary>Whether or not this property has expanded all its child elements. If false then all children will be hidden.</summary>
        public bool IsExpanded
        {
            get { return m_IsExpanded.Value; }
            set { m_IsExpanded.Value = value; }
        }

        private readonly NotifyMember<int> m_SortOrder;
        /// <summary>The value used to sort the property group in the list it is being displayed.</summary>
        public int SortOrder
        {
            get { return m_SortOrder.Value; }
            set { m_SortOrder.Value = value; }
        }

        /// <summary>
        /// Label and sortOrder are stored as given; null and duplicates are not checked.
        /// </summary>
        public PropertyGroup(string label, int sortOrder)
        {
            m_Label = new NotifyMember<string>(this, "Label", label);
            m_IsExpanded = new NotifyMember<bool>(this, "IsExpanded", false);
            m_SortOrder = new NotifyMember<int>(this, "SortOrder", sortOrder);
        }
    }
}
