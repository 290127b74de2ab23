/*
 * Holds a choice-type property: a sequence of labels, the selected index and a default index.
 * Changing SelectedIndex raises a notification and, unless engine sync is suspended or the API is
 * not initialised, sends the new index through ApiManager.SetChoiceProperty; Choices only
 * notifies, and DefaultSelectedIndex changes stay local.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Data;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Props
{
    [DebuggerDisplay("Label = {Label}, SelectedIndex = {SelectedIndex}, Choices={Choices}")]
    public class ChoiceProperty : BaseProperty
    {
        private IEnumerable<string> m_Choices;
        private int m_SelectedIndex = -1;
        private int m_DefaultSelectedIndex = -1;

        public ChoiceProperty(IProperties owner, String propertyID, PropertyTypeID typeID, String label, 
            PropertyGroup group, int sortOrder, bool hasValue, bool hasDefaultValue, 
            IEnumerable<String> choices, int selectedIndex, int defaultSelectedIndex)
            : base(owner, propertyID, typeID, label, group, sortOrder, hasValue, hasDefaultValue)
        {
            // Fields are written directly, bypassing the setters, so construction raises no
            // notifications and makes no API call.
            m_Choices = choices;
            m_SelectedIndex = selectedIndex;
            m_DefaultSelectedIndex = defaultSelectedIndex;
        }


        public IEnumerable<string> Choices
        {
            set
            {
                // Compares by reference: a new sequence with identical labels still counts as a
                // change, while editing the current collection raises nothing.
                if (m_Choices != value)
                {
                    m_Choices = value;
                    NotifyChanged("Choices");
                }
            }
            get
            {
                return m_Choices;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return m_SelectedIndex;
            }
            set
            {
                // Re-setting the current index does nothing, so repeated writes never reach the
                // API; the index is not checked against Choices and is stored and sent as given.
                if (m_SelectedIndex != value)
                {
                    m_SelectedIndex = value;
                    NotifyChanged("SelectedIndex");

                    if (!IsEngineSyncSuspended)
                    {
                        if (ApiManager.IsInitialised)
                        {
                            if (ApiManager.IsInitialised)
                            {
                                ApiManager.SetChoiceProperty(ID, m_SelectedIndex);
                            }
                        }
                    }
                }
            }
        }

        public int DefaultSelectedIndex
        {
            get { return m_DefaultSelectedIndex; }
            set
            {
                // Unlike SelectedIndex, no change notification is raised for the default.
                if (m_DefaultSelectedIndex != value)
                {
                    m_DefaultSelectedIndex = value;
                    //Shouldn't hook up to API.
                }
            }
        }
    }
}
