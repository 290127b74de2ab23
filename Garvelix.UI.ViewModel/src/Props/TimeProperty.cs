/*
 * Holds a time-valued property with a current and a default TimeSpan. Changing Time raises a
 * notification and, unless engine sync is suspended or the API is not initialised, sends the value
 * to the engine as whole milliseconds; DefaultTime changes stay local.
 */
using System;
using System.Diagnostics;

using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Data;

namespace Garvelix.UI.ViewModel.Props
{
    [DebuggerDisplay("Label = {Label}, Time = {Time}")]
    public class TimeProperty : BaseProperty
    {
        private TimeSpan m_Time = TimeSpan.Zero;
        private TimeSpan m_DefaultTime = TimeSpan.Zero;

        public TimeProperty(IProperties owner, String propertyID, PropertyTypeID typeID, String label, PropertyGroup group, int sortOrder, bool hasValue, bool hasDefaultValue, TimeSpan time, TimeSpan defaultTime)
            : base(owner, propertyID, typeID, label, group, sortOrder, hasValue, hasDefaultValue)
        {
            // Direct field writes mean construction neither notifies nor calls the API.
            m_Time = time;
            m_DefaultTime = defaultTime;
        }

        public TimeSpan Time
        {
            set
            {
                // Assigning the current value again skips both the notification and the API call.
                if (m_Time != value)
                {
                    m_Time = value;
                    NotifyChanged("Time");
                    //Notify change to API
                    if (!IsEngineSyncSuspended && ApiManager.IsInitialised)
                    {
                        // The cast drops fractional milliseconds, so 1.2345 seconds gives 1234.5
                        // and is sent as 1234.
                        ApiManager.SetTimeProperty(ID, (int)m_Time.TotalMilliseconds);
                    }
                }
            }
            get
            {
                return m_Time;
            }
        }

        public TimeSpan DefaultTime
        {
            get { return m_DefaultTime; }
            set
            {
                // No notification is raised for the default, unlike Time.
                if (m_DefaultTime != value)
                {
                    m_DefaultTime = value;
                    //Shouldn't hook up to API.
                }
            }
        }
    }

}
