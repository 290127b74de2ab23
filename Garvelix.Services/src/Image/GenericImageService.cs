using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Image
{
    /// <summary>
    /// Holds one bitmap at a time; each create call replaces it and the other methods act on it.
    /// </summary>
    public class GenericImageService
        : IImageService
    {
        #region Public Methods

        public static IImageService Create()
        {
            return new GenericImageService();
        }

        public bool CreateTextureFromFileData(IntPtr data, int size, bool bResizeIfRequired)
        {
            // Any failure while decoding or resizing is reported as false rather than thrown to
            // the native caller.
            try
            {
                // Copy the data from the unmanaged array to the managed array
                byte[] managedArray = new byte[size];
                // Copies into managed memory first because Bitmap needs a stream, and the native
                // buffer may not outlive this call.
                Marshal.Copy(data, managedArray, 0, size);

                // A bitmap read from a stream reads from it for as long as it lives, so the one
                // kept is a copy, which goes on working once this using block closes the stream.
                using (MemoryStream mem = new MemoryStream(managedArray, 0, size, false))
                {
                    // Create our bitmap
                    using (Bitmap loaded = new Bitmap(mem, false))
                    {
                        m_Bitmap = new Bitmap(loaded);
                    }

                    // Do we need to resize this bitmap?
                    if (bResizeIfRequired)
                    {
                        // Size up to nearest power of two
                        int textureWidth = PowerOfTwo(m_Bitmap.Width);
                        // Each side is rounded up separately and capped at 1024, e.g. 300x700
                        // becomes 512x1024.
                        int textureHeight = PowerOfTwo(m_Bitmap.Height);

                        // Is this bitmap of size not power of two?
                        if (m_Bitmap.Width != textureWidth || m_Bitmap.Height != textureHeight)
                        {
                            // Create a new bitmap of size equal to power of two
                            Size powerOfTwoSize = new Size(textureWidth, textureHeight);
                            // Returns null for an unknown resize type, which still reports success
                            // and leaves no texture.
                            m_Bitmap = CreateSizedTexture(m_Bitmap, powerOfTwoSize);
                        }
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool CreateTextureFromPixelData(int width, int height, IntPtr data, int size)
        {
            try
            {
                bool bSuccess = true;

                // Create our bitmap
                m_Bitmap = new Bitmap(width, height);

                // Pixel data must be 4 bytes per pixel with no padding, e.g. 64x32 needs 8192
                // bytes.
                bSuccess = bSuccess && m_Bitmap != null;

                // Check the size is what we expect
                bSuccess = bSuccess && ((width * height * 4) == size);

                // Only runs when the size check passed, so Copy never reads past the supplied
                // buffer.
                bSuccess = bSuccess && Copy(data, size, m_Bitmap);

                return bSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool DrawOnTexture(DrawRequest request)
        {
            try
            {
                bool bSuccess = true;

                bSuccess = bSuccess && m_Bitmap != null;

                if (bSuccess)
                {
                    // Figure out correct font family. If the request string (declared in the template) for font
                    // family was empty, then it will default as Sans-Serif.
                    string fontFamilyName = request.Font != "" ? request.Font : FontFamily.GenericSansSerif.Name;
                    FontFamily fontFamily = new FontFamily(fontFamilyName);

                    Graphics graphics = Graphics.FromImage(m_Bitmap);
                    Font font = new Font(fontFamily, request.EmSize);

                    Color textColour = Color.FromArgb(request.Color);
                    Brush brush = new SolidBrush(textColour);
                    Rectangle rectangle = new Rectangle(request.X, request.Y, request.Width, request.Height);

                    StringFormat format = new StringFormat(StringFormat.GenericDefault);
                    // The native alignment value is cast straight to StringAlignment, so 0, 1 and
                    // 2 give near, center and far.
                    format.Alignment = (StringAlignment)request.Alignment;

                    graphics.DrawString(request.Text, font, brush, rectangle, format);
                }

                return bSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void GetTextureSize(ref int Width, ref int Height)
        {
            // Throws if no texture has been created or it was freed.
            Width = m_Bitmap.Width;
            Height = m_Bitmap.Height;
        }

        public bool GetTexturePixelData(IntPtr data, int size)
        {
            // The destination must hold at least width * height * 4 bytes; size is not checked
            // here.
            return Copy(m_Bitmap, data, size);
        }

        /// <summary>
        /// Call with a zero pointer first to learn the encoded size, then again with a buffer at
        /// least that large.
        /// </summary>
        public bool GetTextureFileData(IntPtr data, ref int size, string format, int quality)
        {
            try
            {
                bool bSuccess = true;

                // Write to memory in order to get size before copying
                using (MemoryStream buffer = new MemoryStream())
                {
                    // Looked up by file extension; an unknown format gives a null codec and Save
                    // throws, which returns false.
                    ImageCodecInfo imageCodeInfo = GetEncoder(format);

                    EncoderParameters encoderParameters = new EncoderParameters(1);
                    EncoderParameter encoderParameter = new EncoderParameter(Encoder.Quality, quality);
                    encoderParameters.Param[0] = encoderParameter;

                    m_Bitmap.Save(buffer, imageCodeInfo, encoderParameters);

                    if (data != IntPtr.Zero)
                    {
                        // Only the bytes written count, not the whole internal buffer.
                        bSuccess = bSuccess && !(buffer.Length > size);
                    }

                    if (bSuccess && (data != IntPtr.Zero))
                    {
                        Marshal.Copy(buffer.GetBuffer(), 0, data, (int)buffer.Length);
                    }

                    // Reports the needed size even when the copy was refused, so the caller can
                    // retry with a larger buffer.
                    size = (int)buffer.Length;
                }

                return bSuccess;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool FreeTexture()
        {
            m_Bitmap = null;
            return true;
        }

        public void SetTextureResizeType(int type)
        {
            // The integer maps to ResizeType: 0 stretch, 1 crop, 2 pad; it takes effect on the
            // next file load.
            m_ResizeType = (ResizeType)type;
        }

        #endregion

        /// <summary>
        /// Clients mustn't be able to create an image service directly.
        /// </summary>
        GenericImageService()
        {
        }

        #region Textures

        /// <summary>
        /// Returns the nearest power of two that is greater than the given value.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns>Nearest power of two.</returns>
        int PowerOfTwo(int value)
        {
            // Starts at 1, so zero or negative sizes give 1.
            int nextPowerOfTwo = 1;

            // Doubles until reaching the value, e.g. 300 gives 512 and 512 stays 512.
            while (nextPowerOfTwo < value)
                nextPowerOfTwo *= 2;

            // Cap textures to 1024x1024
            if (nextPowerOfTwo > 1024)
                nextPowerOfTwo = 1024;

            return nextPowerOfTwo;
        }
        #endregion

        #region Drawn Textures

        /// <summary>
        /// Creates a bitmap of the given size, and copies in the pixels from the suppliedBitmap. The select resize
        /// option is used to determine what algorithm should be used to decide how to copy the bitmap into the new size.
        /// </summary>
        /// <param name="sourceBitmap">The source bitmap.</param>
        /// <param name="size">The size for the new bitmap.</param>
        /// <returns></returns>
        Bitmap CreateSizedTexture(Bitmap sourceBitmap, Size size)
        {
            // Stretch ignores aspect ratio, Crop takes the centred square, Pad fits the whole
            // image with transparent borders.
            switch (m_ResizeType)
            {
                case ResizeType.Stretch:
                    return new Bitmap(sourceBitmap, size);

                case ResizeType.Crop:
                    {
                        Bitmap outputBitmap = new Bitmap(size.Width, size.Height);
                        // The centred square of the shorter side, e.g. 800x600 uses x 100 to 700
                        // over all 600 rows.
                        int minDimension = sourceBitmap.Width < sourceBitmap.Height ? sourceBitmap.Width : sourceBitmap.Height;
                        
                        using (Graphics graphics = Graphics.FromImage(outputBitmap))
                        {
                            Rectangle sourceRectangle = new Rectangle(
                                (sourceBitmap.Width - minDimension) / 2,
                                (sourceBitmap.Height - minDimension) / 2,
                                minDimension,
                                minDimension);

                            Rectangle destinationRectangle = new Rectangle(0, 0, size.Width, size.Height);

                            graphics.DrawImage(
                                sourceBitmap,
                                destinationRectangle,
                                sourceRectangle,
                                GraphicsUnit.Pixel);
                        }

                        return outputBitmap;
                    }

                case ResizeType.Pad:
                    {
                        Bitmap outputBitmap = new Bitmap(size.Width, size.Height);

                        using (Graphics graphics = Graphics.FromImage(outputBitmap))
                        {
                            Rectangle sourceRectangle = new Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height);
                            Rectangle destinationRectangle = new Rectangle();

                            // Will the source be wider than the destination?
                            if (sourceBitmap.Width * size.Height > size.Width * sourceBitmap.Height)
                            {
                                destinationRectangle.X = 0;
                                destinationRectangle.Width = size.Width;
                                // Keeps aspect ratio, e.g. 800x300 into 1024x512 gives a 1024x384
                                // rectangle at Y = 64.
                                destinationRectangle.Height = size.Width * sourceBitmap.Height / sourceBitmap.Width;
                                destinationRectangle.Y = (size.Height - destinationRectangle.Height) / 2;
                            }
                            else
                            {
                                destinationRectangle.Y = 0;
                                destinationRectangle.Height = size.Height;
                                // Sources no wider than the destination, for their height, fill
                                // the full height and are centred horizontally.
                                destinationRectangle.Width = size.Height * sourceBitmap.Width / sourceBitmap.Height;
                                destinationRectangle.X = (size.Width - destinationRectangle.Width) / 2;
                            }

                            graphics.DrawImage(sourceBitmap, destinationRectangle, sourceRectangle, GraphicsUnit.Pixel);
                        }

                        return outputBitmap;
                    }

                default:
                    return null;
            }
        }

        #endregion

        #region Encoding

        /// <summary>
        /// Returns an encoder for the given format.
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        ImageCodecInfo GetEncoder(string format)
        {
            // Encoders and decoders share codec entries in GDI+, so matching on the decoder list
            // still yields the codec for Save.
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
            {
                string[] tokens = codec.FilenameExtension.Split(';');

                foreach (string token in tokens)
                {
                    // Case-insensitive suffix match, so "png" matches the "*.PNG" token.
                    if (true == token.EndsWith(format, true, null))
                        return codec;
                }
            }

            return null;
        }

        #endregion

        #region Copying

        /// <summary>
        /// Copies from a pointer to a bitmap.
        /// </summary>
        /// <param name="source">Pointer to data that is the same size of the destination bitmap, and a format of Format32bppArgb (ABGR).</param>
        /// <param name="size">Expected size of data.</param>
        /// <param name="destination">Destination bitmap.</param>
        unsafe bool Copy(IntPtr source, int size, Bitmap destination)
        {
            // The source must hold width * height 32-bit pixels packed row after row with no
            // padding.
            BitmapData bitmapData = destination.LockBits(
                new Rectangle(0, 0, destination.Width, destination.Height),
                ImageLockMode.ReadOnly,
                PixelFormat.Format32bppArgb);

            int* pSource = (int*)source.ToPointer();
            int* pDest = (int*)bitmapData.Scan0.ToPointer();
            // Stride may exceed width * 4, so each row starts at its own stride offset in the
            // bitmap.
            int strideInPixels = bitmapData.Stride / 4;

            for (int y = 0; y < bitmapData.Height; y++)
            {
                int* pCurrentDest = pDest + y * strideInPixels;

                for (int x = 0; x < bitmapData.Width; x++)
                {
                    *pCurrentDest++ = *pSource++;
                }
            }

            // Always unlocked before returning; an exception from a bad pointer would leave the
            // bits locked.
            destination.UnlockBits(bitmapData);

            return true;
        }

        /// <summary>
        /// Copies from a bitmap to a pointer.
        /// </summary>
        /// <param name="source">Source bitmap.</param>
        /// <param name="destination">Pointer, of a size of the bitmap in a format Format32bppArgb (ABGR).</param>
        unsafe bool Copy(Bitmap source, IntPtr destination, int size)
        {
            BitmapData bitmapData = source.LockBits(
                new Rectangle(0, 0, source.Width, source.Height),
                ImageLockMode.ReadOnly, 
                PixelFormat.Format32bppArgb);

            // Writes rows tightly packed into the destination, dropping any stride padding.
            int* pDest = (int*)destination.ToPointer();
            int* pSource = (int*)bitmapData.Scan0.ToPointer();
            int strideInPixels = bitmapData.Stride / 4;

            for (int y = 0; y < bitmapData.Height; y++)
            {
                int* pCurrentSource = pSource + y * strideInPixels;

                for (int x = 0; x < bitmapData.Width; x++)
                {
                    *pDest++ = *pCurrentSource++;
                }
            }

            source.UnlockBits(bitmapData);

            return true;
        }

        #endregion

        #region Enumerations

        enum ResizeType
        {
            Stretch = 0,
            Crop = 1,
            Pad = 2,
        }

        #endregion

        Bitmap m_Bitmap;
        ResizeType m_ResizeType;
    }
}
