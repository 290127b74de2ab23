/*
 * Lets pending dispatcher work run synchronously: DoEvents queues a Background-priority callback
 * that ends a nested frame, then pushes that frame, so everything already queued at higher
 * priority is processed before PushFrame returns.
 */
using System;
using System.Security.Permissions;
using System.Windows.Threading;

namespace Garvelix.UI.Library.Extensions
{
    public static class DispatcherExtensions
    {
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents(this Dispatcher dispatcher)
        {
            var frame = new DispatcherFrame();
            dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }
    }
}
