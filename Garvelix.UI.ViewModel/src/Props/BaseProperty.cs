/*
 * Holds the state shared by all properties: identity, type, label, group, sort order, and flags
 * for visibility, enabled, read-only, animation and dragging. Each value lives in a NotifyMember
 * that raises change notification under the given name. Two flags are mirrored to the engine
 * through ApiManager. Setting IsAnimated sends the value unless engine sync is suspended. Every
 * change of IsDragging is sent by its Changed handler, whatever the suspension state.
 * SuspendEngineSync and ResumeEngineSync share a counter, so each suspension needs a matching
 * resume before IsAnimated writes reach the engine again.
 */
using System;
using System.Diagnostics;

using Garvelix.Services.Api;

using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Props
{
    [DebuggerDisplay("Label = {Label}, TypeID = {TypeID}, ItemID = {ItemID}, ID = {ID}")]
    public abstract class BaseProperty : BaseNotify
    {
        protected BaseProperty(
            IProperties owner,
            string propertyID,
            PropertyTypeID typeID,
            string label,
            PropertyGroup group,
            int sortOrder,
            bool hasValue,
            bool hasDefaultValue)
        {
            Owner = owner;

            m_ID = new NotifyMember<string>(this, "ID", propertyID);
            m_TypeID = new NotifyMember<PropertyTypeID>(this, "TypeID", typeID);
            m_Label = new NotifyMember<string>(this, "Label", label);
            m_Group = new NotifyMember<PropertyGroup>(this, "Group", group);
            // All state flags start out false, and InitialProperty starts null. Owners or derived
            // types set them after construction.
            m_IsVisible = new NotifyMember<bool>(this, "IsVisible", false);
            m_IsEnabled = new NotifyMember<bool>(this, "IsEnabled", false);
            m_IsReadOnly = new NotifyMember<bool>(this, "IsReadOnly", false);
            m_IsAnimatable = new NotifyMember<bool>(this, "IsAnimatable", false);
            m_IsAnimated = new NotifyMember<bool>(this, "IsAnimated", false);
            m_InitialProperty = new NotifyMember<BaseProperty>(this, "InitialProperty", (BaseProperty)null);
            m_HasValue = new NotifyMember<bool>(this, "HasValue", hasValue);
            m_HasDefaultValue = new NotifyMember<bool>(this, "HasDefaultValue", hasDefaultValue);
            m_SortOrder = new NotifyMember<int>(this, "SortOrder", sortOrder);
            m_IsDragging = new NotifyMember<bool>(this, "IsDragging", false);

            // The subscription forwards every IsDragging change to the engine, including changes
            // made through the setter.
            m_IsDragging.Changed += IsDragging_Changed;
        }

        public IProperties Owner
        {
            get;
            private set;
        }

        public string ID
        {
            get { return m_ID.Value; }
            set { m_ID.Value = value; }
        }
        private NotifyMember<string> m_ID;

        public PropertyTypeID TypeID
        {
            get { return m_TypeID.Value; }
            set { m_TypeID.Value = value; }
        }
        private NotifyMember<PropertyTypeID> m_TypeID;

        /// <remarks>
        /// For overloading.
        /// </remarks>
        public virtual bool HasLabel
        {
            // The base class always reports a label. Derived types may override this to report
            // none.
            get { return true; }
        }

        public string Label
        {
            get { return m_Label.Value; }
            set { m_Label.Value = value; }
        }
        private NotifyMember<string> m_Label;

        public PropertyGroup Group
        {
            get { return m_Group.Value; }
            set { m_Group.Value = value; }
        }
        private NotifyMember<PropertyGroup> m_Group;

        public int GroupOrder
        {
            // Returns -1 when there is no group. In an ascending sort on GroupOrder, ungrouped
            // properties therefore come before groups with a non-negative SortOrder.
            get { return (Group == null) ? -1 : Group.SortOrder; }
        }

        public int SortOrder
        {
            // There is no setter, so the sort order given to the constructor stays fixed.
            get { return m_SortOrder.Value; }
        }
        private NotifyMember<int> m_SortOrder;

        public virtual bool IsVisible
        {
            get { return m_IsVisible.Value; }
            set { m_IsVisible.Value = value; }
        }
        private NotifyMember<bool> m_IsVisible;

        public bool IsEnabled
        {
            get { return m_IsEnabled.Value; }
            set { m_IsEnabled.Value = value; }        
        }
        private NotifyMember<bool> m_IsEnabled;

        public bool IsReadOnly
        {
            get { return m_IsReadOnly.Value; }
            set { m_IsReadOnly.Value = value; }
        }
        private NotifyMember<bool> m_IsReadOnly;

        public bool IsAnimatable
        {
            get { return m_IsAnimatable.Value; }
            set { m_IsAnimatable.Value = value; }
        }
        private NotifyMember<bool> m_IsAnimatable;

        public bool IsAnimated
        {
            // Reads true only when the property is also animatable. A stored true on a
            // non-animatable property reads as false, yet the setter sends the stored value to the
            // engine as it is.
            get { return m_IsAnimatable.Value && m_IsAnimated.Value; }
            set
            {
                m_IsAnimated.Value = value;

                // While sync is suspended, the stored value still changes and raises notification,
                // but nothing is sent to the engine.
                if (!IsEngineSyncSuspended)
                {
                    if (ApiManager.IsInitialised)
                    {
                        ApiManager.SetPropertyIsAnimated(ID, m_IsAnimated.Value);
                    }
                }
            }
        }
        private NotifyMember<bool> m_IsAnimated;

        public BaseProperty InitialProperty
        {
            get { return m_InitialProperty.Value; }
            set { m_InitialProperty.Value = value; }
        }
        private NotifyMember<BaseProperty> m_InitialProperty;

        public bool HasValue
        {
            get { return m_HasValue.Value; }
            set { m_HasValue.Value = value; }
        }
        private NotifyMember<bool> m_HasValue;

        public bool HasDefaultValue
        {
            get { return m_HasDefaultValue.Value; }
            set { m_HasDefaultValue.Value = value; }
        }
        private NotifyMember<bool> m_HasDefaultValue;

        /// <summary>
        /// A count above zero means engine sync is suspended. Calls must balance: after one Resume
        /// with no Suspend, the count is -1, and a following Suspend brings it to 0, which does not
        /// suspend.
        /// </summary>
        private int m_EngineSyncSuspendCount;

        public bool IsDragging
        {
            get { return m_IsDragging.Value; }
            set { m_IsDragging.Value = value; }
        }
        private NotifyMember<bool> m_IsDragging;

        private void IsDragging_Changed(object sender, EventArgs e)
        {
            // The drag state is sent whether or not engine sync is suspended.
            if (ApiManager.IsInitialised)
            {
                ApiManager.SetPropertyIsDragging(ID, m_IsDragging.Value);
            }
        }

        public bool IsBoolProperty
        {
            get { return (TypeID == PropertyTypeID.Bool); }
        }

        public bool IsChoiceProperty
        {
            get { return (TypeID == PropertyTypeID.Choice); }
        }

        public bool IsColourProperty
        {
            get { return (TypeID == PropertyTypeID.Colour); }
        }

        public bool IsFloatProperty
        {
            get { return (TypeID == PropertyTypeID.Float); }
        }

        public bool IsRotatorProperty
        {
            get { return (TypeID == PropertyTypeID.Rotator); }
        }

        public bool IsStringProperty
        {
            get { return (TypeID == PropertyTypeID.String); }
        }

        public bool IsTextureProperty
        {
            get { return (TypeID == PropertyTypeID.Texture); }
        }

        public bool IsTimeProperty
        {
            get { return (TypeID == PropertyTypeID.Time); }
        }

        public bool IsTranslationProperty
        {
            get { return (TypeID == PropertyTypeID.Translation); }
        }

        public bool IsScaleProperty
        {
            get { return (TypeID == PropertyTypeID.Scale); }
        }

        public bool IsButtonsProperty
        {
            get { return (TypeID == PropertyTypeID.Buttons); }
        }

        public void SuspendEngineSync()
        {
            // Suspensions nest. For example, two Suspend calls and one Resume leave the count at
            // 1, so sync is still suspended.
            ++m_EngineSyncSuspendCount;
        }

        public void ResumeEngineSync()
        {
            --m_EngineSyncSuspendCount;
        }

        public bool IsEngineSyncSuspended
        {
            get { return (m_EngineSyncSuspendCount > 0); }
        }

        public override string ToString()
        {
            // Returns Label as it stands, which is null if the label was constructed or set as
            // null.
            return Label;
        }
    }
}
