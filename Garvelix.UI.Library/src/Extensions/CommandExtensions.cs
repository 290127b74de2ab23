using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Garvelix.UI.Library.Extensions
{
	public static class CommandExtensions
	{
		/// <summary>
		/// Queues the requery on the dispatcher of the calling thread, so it should be called from
		/// the UI thread.
		/// </summary>
		public static void Refresh(this ICommand command)
		{
			// Command manager must be refreshed in the GUI thread
			// to trigger commands to the work out whether they are
			// enabled or not in bound UI.
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() => CommandManager.InvalidateRequerySuggested()));
		}
	}
}
