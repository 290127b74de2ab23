/*
 * Expands DXT1 (8-byte blocks) and DXT5 (16-byte blocks) compressed textures into a row-major
 * array of 32-bit ARGB pixels. Each public method walks the 4x4 blocks in row order and passes one
 * block at a time to its block decoder. The decoder builds a palette from two RGB565 end colours,
 * picks a colour for each pixel from 2-bit codes and writes it into the image. DXT5 also builds an
 * alpha palette from two 8-bit end values and 3-bit per-pixel codes. The caller owns both buffers,
 * and the image must hold width*height pixels.
 */
namespace Garvelix.UI.ViewModel.Media
{
    internal static class Decompress
    {
        public static unsafe void DecompressDxt1(uint width, uint height, byte* blockStorage, uint* image)
        {
            // Rounds up to whole blocks, so a width of 10 gives 3 block columns. blockStorage must
            // hold blockCountX*blockCountY*8 bytes, and a zero width or height decodes nothing.
            uint blockCountX = (width + 3) / 4;
            uint blockCountY = (height + 3) / 4;
            for (uint y = 0; y < blockCountY; ++y)
            {
                for (uint x = 0; x < blockCountX; ++x)
                {
                    DecompressBlockDXT1(x * 4, y * 4, width, height, blockStorage + x * 8, image);
                }
                // Moves to the next block row. Within a row, each block is addressed as x*8 from
                // the row start.
                blockStorage += blockCountX * 8;
            }
        }
        public static unsafe void DecompressDxt5(uint width, uint height, byte* blockStorage, uint* image)
        {
            uint blockCountX = (width + 3) / 4;
            uint blockCountY = (height + 3) / 4;
            for (uint y = 0; y < blockCountY; ++y)
            {
                for (uint x = 0; x < blockCountX; ++x)
                    DecompressBlockDXT5(x * 4, y * 4, width, height, blockStorage + x * 16, image);
                // The same walk as DecompressDxt1 but with 16-byte blocks, so the data must hold
                // blockCountX*blockCountY*16 bytes.
                blockStorage += blockCountX * 16;
            }
        }
        /// <summary>
        /// For example, r=0x11, g=0x22, b=0x33 and a=0xFF give 0xFF112233.
        /// </summary>
        private static uint PackARGB(byte r, byte g, byte b, byte a)
        {
            return ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | (uint)b;
        }
        private static unsafe void DecompressBlockDXT1(uint x, uint y, uint width, uint height, byte* blockStorage, uint* image)
        {
            var color0 = *(ushort*)(blockStorage);
            var color1 = *(ushort*)(blockStorage + 2);

            // Expands the 5-bit red field to 0-255 with integer rounding close to v*255/31. For
            // v=31, temp is 7921 and (247+7921)/32 gives 255; v=16 gives 132 and v=0 gives 0.
            // Green uses the 6-bit field with 64 in the same way.
            uint temp = (uint)((color0 >> 11) * 255 + 16);
            byte r0 = (byte)((temp / 32 + temp) / 32);
            temp = (uint)(((color0 & 0x07E0) >> 5) * 255 + 32);
            byte g0 = (byte)((temp / 64 + temp) / 64);
            temp = (uint)((color0 & 0x001F) * 255 + 16);
            byte b0 = (byte)((temp / 32 + temp) / 32);

            temp = (uint)((color1 >> 11) * 255 + 16);
            byte r1 = (byte)((temp / 32 + temp) / 32);
            temp = (uint)(((color1 & 0x07E0) >> 5) * 255 + 32);
            byte g1 = (byte)((temp / 64 + temp) / 64);
            temp = (uint)((color1 & 0x001F) * 255 + 16);
            byte b1 = (byte)((temp / 32 + temp) / 32);

            // Holds sixteen 2-bit codes, one per pixel. Pixel (i, j) sits at bits 2*(4*j+i), so
            // i=1, j=2 reads bits 18-19.
            var code = *(uint*)(blockStorage + 4);

            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    uint finalColor = 0;
                    byte positionCode = (byte)((code >> 2 * (4 * j + i)) & 0x03);

                    // Comparing the raw 16-bit colours picks the mode. When color0 is larger,
                    // codes 2 and 3 are thirds between the two ends. Otherwise code 2 is their
                    // midpoint and code 3 is black, here with alpha 255.
                    if (color0 > color1)
                    {
                        switch (positionCode)
                        {
                            case 0:
                                finalColor = PackARGB(r0, g0, b0, 255);
                                break;
                            case 1:
                                finalColor = PackARGB(r1, g1, b1, 255);
                                break;
                            case 2:
                                // For example, r0=255 and r1=0 give 170 for code 2 and 85 for code
                                // 3.
                                finalColor = PackARGB((byte)((2 * r0 + r1) / 3), (byte)((2 * g0 + g1) / 3), (byte)((2 * b0 + b1) / 3), 255);
                                break;
                            case 3:
                                finalColor = PackARGB((byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3), 255);
                                break;
                        }
                    }
                    else
                    {
                        switch (positionCode)
                        {
                            case 0:
                                finalColor = PackARGB(r0, g0, b0, 255);
                                break;
                            case 1:
                                finalColor = PackARGB(r1, g1, b1, 255);
                                break;
                            case 2:
                                finalColor = PackARGB((byte)((r0 + r1) / 2), (byte)((g0 + g1) / 2), (byte)((b0 + b1) / 2), 255);
                                break;
                            case 3:
                                finalColor = PackARGB(0, 0, 0, 255);
                                break;
                        }
                    }

                    // Pixels past the right or the bottom edge are skipped, so the image needs
                    // room for width*height pixels only.
                    if (x + i < width && y + j < height)
                    {
                        image[((y + j) * width + (x + i))] = finalColor;
                    }
                }
            }

        }
        private static unsafe void DecompressBlockDXT5(uint x, uint y, uint width, uint height, byte* blockStorage, uint* image)
        {
            byte alpha0 = *blockStorage;
            byte alpha1 = *(blockStorage + 1);
            byte* bits = blockStorage + 2;

            // The six bytes after the two alpha ends hold sixteen 3-bit codes, 48 bits in all.
            // Bytes 0-1 give bits 0-15 and bytes 2-5 give bits 16-47.
            uint alphaCode1 = (uint)(bits[2] | (bits[3] << 8) | (bits[4] << 16) | (bits[5] << 24));
            ushort alphaCode2 = (ushort)(bits[0] | (bits[1] << 8));

            // The colour half starts at byte 8 and is expanded as in DXT1, but the switch below
            // always uses the four-colour palette, whatever the order of color0 and color1.
            var color0 = *(ushort*)(blockStorage + 8);
            var color1 = *(ushort*)(blockStorage + 10);

            uint temp = (uint)((color0 >> 11) * 255 + 16);
            byte r0 = (byte)((temp / 32 + temp) / 32);
            temp = (uint)(((color0 & 0x07E0) >> 5) * 255 + 32);
            byte g0 = (byte)((temp / 64 + temp) / 64);
            temp = (uint)((color0 & 0x001F) * 255 + 16);
            byte b0 = (byte)((temp / 32 + temp) / 32);

            temp = (uint)((color1 >> 11) * 255 + 16);
            byte r1 = (byte)((temp / 32 + temp) / 32);
            temp = (uint)(((color1 & 0x07E0) >> 5) * 255 + 32);
            byte g1 = (byte)((temp / 64 + temp) / 64);
            temp = (uint)((color1 & 0x001F) * 255 + 16);
            byte b1 = (byte)((temp / 32 + temp) / 32);
            var code = *(uint*)(blockStorage + 12);

            for (int j = 0; j < 4; j++)
            {
                for (int i = 0; i < 4; i++)
                {
                    int alphaCodeIndex = 3 * (4 * j + i);
                    int alphaCode;

                    // Pixel n's code starts at bit 3*n. Starts up to 12 fit wholly in the low 16
                    // bits. Start 15 (pixel 5) straddles the two words, taking bit 15 from the low
                    // word and two bits from the bottom of the high word, shifted up one. Starts
                    // of 18 and above come from the high word only.
                    if (alphaCodeIndex <= 12)
                    {
                        alphaCode = (alphaCode2 >> alphaCodeIndex) & 0x07;
                    }
                    else if (alphaCodeIndex == 15)
                    {
                        alphaCode = (int)((alphaCode2 >> 15) | ((alphaCode1 << 1) & 0x06));
                    }
                    else
                    {
                        alphaCode = (int)((alphaCode1 >> (alphaCodeIndex - 16)) & 0x07);
                    }

                    byte finalAlpha;
                    if (alphaCode == 0)
                    {
                        finalAlpha = alpha0;
                    }
                    else if (alphaCode == 1)
                    {
                        finalAlpha = alpha1;
                    }
                    else
                    {
                        // When alpha0 is larger there are six steps between the ends, so
                        // alpha0=255, alpha1=0 and code 2 give 6*255/7 = 218. Otherwise codes 2-5
                        // are four steps between the ends, and codes 6 and 7 give 0 and 255.
                        if (alpha0 > alpha1)
                        {
                            finalAlpha = (byte)(((8 - alphaCode) * alpha0 + (alphaCode - 1) * alpha1) / 7);
                        }
                        else
                        {
                            if (alphaCode == 6)
                                finalAlpha = 0;
                            else if (alphaCode == 7)
                                finalAlpha = 255;
                            else
                                finalAlpha = (byte)(((6 - alphaCode) * alpha0 + (alphaCode - 1) * alpha1) / 5);
                        }
                    }

                    byte colorCode = (byte)((code >> 2 * (4 * j + i)) & 0x03);

                    uint finalColor = 0;
                    switch (colorCode)
                    {
                        case 0:
                            finalColor = PackARGB(r0, g0, b0, finalAlpha);
                            break;
                        case 1:
                            finalColor = PackARGB(r1, g1, b1, finalAlpha);
                            break;
                        case 2:
                            finalColor = PackARGB((byte)((2 * r0 + r1) / 3), (byte)((2 * g0 + g1) / 3), (byte)((2 * b0 + b1) / 3), finalAlpha);
                            break;
                        case 3:
                            finalColor = PackARGB((byte)((r0 + 2 * r1) / 3), (byte)((g0 + 2 * g1) / 3), (byte)((b0 + 2 * b1) / 3), finalAlpha);
                            break;
                    }

                    if (x + i < width && y + j < height)
                    {
                        image[((y + j) * width + (x + i))] = finalColor;
                    }

                }
            }
        }
    }
}
