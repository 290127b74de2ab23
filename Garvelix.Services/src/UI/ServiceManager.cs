/*
 * Keeps one process-wide IUIService in a static field that any caller can replace.
 */
namespace Garvelix.Services.UI
{
    public static class ServiceManager
    {
        private static IUIService ms_Service;
        public static IUIService Service
        {
            get { return ms_Service; }
            set { ms_Service = value; }
        }
    }
}
