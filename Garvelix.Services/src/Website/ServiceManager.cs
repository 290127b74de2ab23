/*
 * Holds one website service for the whole process; it is read and replaced through Service without
 * locking.
 */
namespace Garvelix.Services.Website
{
    public static class ServiceManager
    {
        private static IWebsiteService ms_Service;
        public static IWebsiteService Service
        {
            get { return ms_Service; }
            set { ms_Service = value; }
        }
    }
}
