/*
 * Carries the ID of one content pack to event handlers; read-only after construction.
 */
namespace Garvelix.Services.Data
{
    public class ContentPackEventArgs : System.EventArgs
    {
        public ContentPackEventArgs(int packID)
        {
            PackID = packID;
        }

        public int PackID
        {
            get;
            private set;
        }
    }
}
