using System.Diagnostics;

namespace Garvelix.UI.View.Diagnostics
{
    /// <summary>
    /// Listens to WPF's data-binding trace and writes each binding error, with the trace options
    /// it is given, to the debugger output.
    /// </summary>
    public class BindingListener : DefaultTraceListener
    {
        public BindingListener(TraceOptions options)
        {
            this.TraceOutputOptions = options;
            PresentationTraceSources.Refresh();
            PresentationTraceSources.DataBindingSource.Listeners.Add(this);
            PresentationTraceSources.DataBindingSource.Switch.Level = SourceLevels.Error;
        }
    }
}
