/*
 * Keeps a process-wide cache of textures keyed by ID and turns raw pixel buffers into WPF bitmaps.
 * SetTextureData decodes a buffer into a Bgra32 BitmapSource, decompressing DXT1 or DXT5 data
 * first, and stores or updates the cache entry. GetTexture reads that cache and loads IDs that
 * begin with "/" from application resources, sending the rest to ApiManager. For those other IDs a
 * texture comes back only when the cache has an entry for the ID once
 * ApiManager.RequestTextureData returns, so the request and SetTextureData meet through the shared
 * dictionary. Exceptions in both paths are caught, leaving null or the value held so far.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Garvelix.Services.Api;
using Garvelix.UI.Library.Resources;

namespace Garvelix.UI.ViewModel.Media
{
    public static class TextureManager
    {
        #region Data

        /// <summary>
        /// Shared by every method. SetTextureData and the EmptyTextureID setter write entries, and
        /// GetTexture and LoadUE3Texture read them. Textures loaded from "/" resource paths are
        /// never added here.
        /// </summary>
        private static Dictionary<string, Texture> ms_Textures = new Dictionary<string, Texture>();
        /// <summary>
        /// Assigned only in the EmptyTextureID setter, so it stays null until that setter runs.
        /// </summary>
        private static Texture ms_EmptyTexture;
        /// <summary>
        /// The default ID is not registered in ms_Textures; only assigning EmptyTextureID loads the
        /// image and adds an entry for it.
        /// </summary>
        private static string ms_EmptyTextureID = "GarvelixGeneral.EmptyTexture";

        #endregion

        #region Methods

        public static void SetTextureData(string textureID, TextureFormat format, int width, int height, IntPtr pData, bool isColour, uint colour)
        {
            BitmapSource bitmapSource = null;
            try
            {
                // A zero size or null pointer skips bitmap creation and leaves bitmapSource null,
                // which is still written below: an existing entry loses its image and a new entry
                // is created without one.
                if (width > 0 && height > 0 && pData != IntPtr.Zero)
                {
                    if (format == TextureFormat.A8R8G8B8)
                    {
                        // The buffer is read as 4 bytes per pixel with no row padding: for 64 by
                        // 32 the stride is 256 and the buffer length 8192.
                        bitmapSource = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pData, width * height * 4, width * 4);
                    }
                    else if (format == TextureFormat.Dxt1)
                    {
                        // Holds one 32-bit pixel per texel, so it uses the same stride and length
                        // as the uncompressed path; width and height are already known to be
                        // positive here.
                        uint[] decompressed = new uint[width * height];
                        unsafe
                        {
                            // Pins the array so its address stays valid while the decoder writes
                            // to it and BitmapSource.Create reads from it.
                            fixed (uint* pDecompressed = &decompressed[0])
                            {
                                Decompress.DecompressDxt1((uint)width, (uint)height, (byte*)pData, pDecompressed);
                                bitmapSource = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, (IntPtr)pDecompressed, width * height * 4, width * 4);
                            }
                        }
                    }
                    else if (format == TextureFormat.Dxt5)
                    {
                        // Same steps as the DXT1 branch, with only the decoder changed.
                        uint[] decompressed = new uint[width * height];
                        unsafe
                        {
                            fixed (uint* pDecompressed = &decompressed[0])
                            {
                                Decompress.DecompressDxt5((uint)width, (uint)height, (byte*)pData, pDecompressed);
                                bitmapSource = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, (IntPtr)pDecompressed, width * height * 4, width * 4);
                            }
                        }
                    }
                    else
                    {
                        PixelFormat pixelFormat = PixelFormats.Bgr32;
                        int stride = (width * pixelFormat.BitsPerPixel + 7) / 8;
                        byte[] pixels = new byte[stride * height];
                        Random randNum = new Random();
                        randNum.NextBytes(pixels);
                        bitmapSource = BitmapSource.Create(width, height, 96, 96, pixelFormat, null, pixels, stride);
                    }
                }

                Texture texture = null;
                // An existing entry keeps its ID, size and colour and only its image is replaced,
                // so a different width or height passed here is not recorded.
                if (ms_Textures.TryGetValue(textureID, out texture))
                {
                    texture.Image = bitmapSource;
                }
                else
                {
                    Colour textureColour = null;
                    // When isColour is false the colour argument is ignored and the texture's
                    // colour stays null.
                    if (isColour)
                    {
                        textureColour = new Colour(colour);
                    }
                    texture = new Texture(textureID, width, height, bitmapSource, textureColour);
                    ms_Textures[textureID] = texture;
                }
            }
            catch (System.Exception)
            {
            }
        }

        public static string EmptyTextureID
        {
            get
            {
                return ms_EmptyTextureID;
            }
            set
            {
                // A new ID registers the empty image under that key; the entry under the previous
                // ID stays in the cache.
                ms_EmptyTextureID = value;
                string resource = "/Resources/Empty/Texture.png";
                ImageSource imageSource = ResourceManager.LoadBitmap(resource);
                ms_EmptyTexture = new Texture(ms_EmptyTextureID, (int)imageSource.Width, (int)imageSource.Height, imageSource, null);
                ms_EmptyTexture.IsEmpty = true;
                ms_Textures[value] = ms_EmptyTexture;
            }
        }

        public static Texture GetTexture(string textureID)
        {
            return GetTexture(textureID, false);
        }

        public static Texture GetTexture(string textureID, bool forceUpdate)
        {
            Texture texture = null;
            // Null, empty or whitespace IDs return null without touching the cache.
            if (string.IsNullOrWhiteSpace(textureID))
            {
                return texture;
            }

            try
            {
                if (textureID.StartsWith("img://", System.StringComparison.InvariantCultureIgnoreCase))
                {
                    textureID = textureID.Substring(6);
                }
                // forceUpdate bypasses a cached entry. Resource IDs are never cached, so they are
                // loaded again on every call.
                if (forceUpdate || !ms_Textures.TryGetValue(textureID, out texture))
                {
                    if (textureID.StartsWith("/"))
                    {
                        texture = LoadResourceTexture(textureID);
                    }
                    else
                    {
                        texture = LoadUE3Texture(textureID);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // After a caught exception this returns whatever texture held by then, which may be
            // null or an entry already found in the cache.
            return texture;
        }

        private static Texture LoadResourceTexture(string textureID)
        {
            ImageSource bitmap = ResourceManager.LoadBitmap(textureID);
            if (bitmap != null)
            {
                return new Texture(textureID, (int)bitmap.Width, (int)bitmap.Height, bitmap, null);
            }
            return null;
        }

        private static Texture LoadUE3Texture(string textureID)
        {
            Texture texture = null;
            try
            {
                // The cache is read right after the request, so a texture is returned only if an
                // entry for the ID exists once the call returns, such as one stored by
                // SetTextureData.
                ApiManager.RequestTextureData(textureID);
                ms_Textures.TryGetValue(textureID, out texture);
                return texture;
            }
            catch (System.Exception)
            {
                // A request that throws is tried once more; if that also throws, null is returned.
                try
                {
                    ApiManager.RequestTextureData(textureID);
                    ms_Textures.TryGetValue(textureID, out texture);
                    return texture;
                }
                catch (System.Exception)
                {
                    return texture;
                }
            }
        }

        #endregion
    }
}
