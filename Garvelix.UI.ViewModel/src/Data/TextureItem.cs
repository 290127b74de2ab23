/*
 * Describes a database item whose image is found at Location. The texture is loaded lazily through
 * TextureManager on first access and then cached. Width and Height read the cached image and fall
 * back to 0 when there is no texture or no image.
 */
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Media;

namespace Garvelix.UI.ViewModel.Data
{
    [System.Diagnostics.DebuggerDisplay("ID = {ID}, Label = {Label}, Location = {Location}")]
    public class TextureItem : BaseDatabaseItem
    {
        public string Location { get; set; }

        public Texture Texture
        {
            get
            {
                // A null result from GetTexture is not cached, so the lookup runs again on each
                // access until it returns a texture.
                if (m_Texture == null)
                {
                    m_Texture = TextureManager.GetTexture(Location);
                }

                return m_Texture;
            }
        }
        private Texture m_Texture;

        public int Width
        {
            get
            {
                Texture texture = this.Texture;

                if (texture != null && texture.Image != null)
                {
                    return (int)texture.Image.Width;
                }

                return 0;
            }
        }

        public int Height
        {
            get
            {
                Texture texture = this.Texture;

                if (texture != null && texture.Image != null)
                {
                    return (int)texture.Image.Height;
                }

                return 0;
            }
        }
    }
}
