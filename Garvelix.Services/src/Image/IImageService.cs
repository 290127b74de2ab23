/*
 * Works on a texture that no method names by handle: it is created from file or pixel data, drawn
 * on, read back into caller buffers, then freed.
 */
using System;

namespace Garvelix.Services.Image
{
    public interface IImageService
    {
        bool CreateTextureFromFileData(IntPtr data, int size, bool bResizeIfRequired);

        bool CreateTextureFromPixelData(int width, int height, IntPtr data, int size);

        bool DrawOnTexture(DrawRequest request);

        void GetTextureSize(ref int Width, ref int Height);

        bool GetTexturePixelData(IntPtr data, int size);

        bool GetTextureFileData(IntPtr data, ref int size, string format, int quality);

        bool FreeTexture();

        void SetTextureResizeType(int type);
    }
}
