using System;
using System.Diagnostics;

namespace Garvelix.UI.View.Diagnostics
{
    /// <summary>
    /// Listens to WPF's data-binding trace and turns each binding error into a
    /// BindingExceptionInformation; the message itself still goes to the debugger output.
    /// </summary>
    public class BindingListener : DefaultTraceListener
    {
        public BindingExceptionInformation LastError
        {
            get;
            private set;
        }

        public BindingListener(TraceOptions options)
        {
            this.TraceOutputOptions = options;
            PresentationTraceSources.Refresh();
            PresentationTraceSources.DataBindingSource.Listeners.Add(this);
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            TraceEvent(eventCache, source, eventType, id, args == null ? format : String.Format(format, args));
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (eventCache != null)
            {
                LastError = new BindingExceptionInformation(eventCache.Callstack, eventCache.DateTime,
                    String.Join(", ", eventCache.LogicalOperationStack.ToArray()), eventCache.ProcessId,
                    Int32.Parse(eventCache.ThreadId), eventCache.Timestamp);
            }

            base.TraceEvent(eventCache, source, eventType, id, message);
        }
    }
}
