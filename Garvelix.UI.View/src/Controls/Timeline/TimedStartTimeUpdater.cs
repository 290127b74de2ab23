/*
 * Throttles writes of a timeline item's StartTime attached property. StartTimeChanged only records
 * the newest value. A DispatcherTimer running at Send priority copies that value to the item on
 * every tick, and only when it differs from the stored one or none is stored. Each such write runs
 * TimelinePanel.StartTime_Changed and its synchronous relayout. Dispose stops the timer and then
 * pushes the last recorded value once more.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Garvelix.UI.View.Controls.Timeline;

namespace Garvelix.UI.View.Controls.Timeline
{
    public class TimedStartTimeUpdater : IDisposable
    {
        private readonly FrameworkElement m_Item;
        private TimeSpan m_StartTime;

        private DispatcherTimer m_Timer;

        public TimedStartTimeUpdater(FrameworkElement item, TimeSpan duration)
        {
            m_Item = item;
            var startTime = TimelinePanel.GetStartTime(item);
            // Without a current start time the tracked value begins at zero, so the first tick
            // writes TimeSpan.Zero onto the item.
            m_StartTime = startTime != null ? startTime.Value : TimeSpan.Zero;
            m_Timer = new DispatcherTimer(DispatcherPriority.Send) { Interval = duration };
            m_Timer.Tick += Timer_Elapsed;
            Start();
        }

        public void Dispose()
        {
            Stop();
            m_Timer.Tick -= Timer_Elapsed;
            m_Timer = null;
            // This final push makes a value recorded after the last tick still reach the item.
            UpdateStartTime();
        }

        public void StartTimeChanged(TimeSpan startTime)
        {
            m_StartTime = startTime;
        }

        private void Start()
        {
            m_Timer.Start();
        }

        private void Stop()
        {
            m_Timer.Stop();
        }

        private void UpdateStartTime()
        {
            var time = m_StartTime;
            var startTime = TimelinePanel.GetStartTime(m_Item);
            if (startTime == null || time != startTime.Value)
                TimelinePanel.SetStartTime(m_Item, m_StartTime);
        }

        private void Timer_Elapsed(object o, EventArgs args)
        {
            UpdateStartTime();
        }
    }
}
