/*
 * Packs and unpacks a Color as one 32-bit value with alpha in the top byte, then red, green and
 * blue; for example, 0x80FF0000 gives A=0x80, R=0xFF, G=0 and B=0.
 */
using System.Windows.Media;

namespace Garvelix.UI.Library.Extensions
{
    public static class ColorExtensions
    {
        public static void SetARGB(this ref Color colour, uint argb)
        {
            colour.A = (byte)(argb >> 24);
            colour.R = (byte)(argb >> 16);
            colour.G = (byte)(argb >> 8);
            colour.B = (byte)argb;
        }

        public static uint GetARGB(this Color colour)
        {
            uint a = (uint)colour.A << 24;
            uint r = (uint)colour.R << 16;
            uint g = (uint)colour.G << 8;
            uint b = (uint)colour.B;
            return a | r | g | b;
        }
    }
}
