/*
 * Stores a single ILegacyUIService in a static field; setting it only replaces that reference.
 */
namespace Garvelix.Services.LegacyUI
{
    public static class ServiceManager
    {
        public static ILegacyUIService Service
        {
            get { return ms_Service; }
            set { ms_Service = value; }
        }

        static ILegacyUIService ms_Service;
    }
}
