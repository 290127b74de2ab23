/*
 * Writes pixels straight into a WriteableBitmap's back buffer and does nothing for out-of-range
 * coordinates or any format other than Bgra32. AddDirtyRect needs the bitmap locked, so callers
 * wrap these calls in Lock and Unlock.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Garvelix.UI.Library.Extensions
{
	public static class ImagingExtensions
	{
		public static unsafe void SetPixel(this WriteableBitmap bitmap, Int32 x, Int32 y, Color colour)
		{
			if (x < 0 || y < 0 || x > bitmap.PixelWidth - 1 || y > bitmap.PixelHeight - 1 ||
				!bitmap.Format.Equals(PixelFormats.Bgra32))
			{
				return;
			}
			
			IntPtr backBuffer = bitmap.BackBuffer;
			Int32 stride = bitmap.BackBufferStride;
			
			Byte* pBuff = (Byte*)backBuffer.ToPointer();
			// Rows are stride bytes apart, and stride can exceed width times 4; for example, x=2,
			// y=1 and stride 40 give byte 48, written in B, G, R, A order.
			Int32 pixelIndex = (y * stride) + (x * 4);
			pBuff[pixelIndex] = colour.B;
			pBuff[pixelIndex+1] = colour.G;
			pBuff[pixelIndex+2] = colour.R;
			pBuff[pixelIndex+3] = colour.A;
			
			bitmap.AddDirtyRect(new Int32Rect(x, y, 1, 1));
		}
		
		public static unsafe void DrawVLine(this WriteableBitmap bitmap, Int32 x, Int32 y0, Int32 y1, Color colour)
		{
			if (x < 0 || x > bitmap.PixelWidth - 1 ||
				!bitmap.Format.Equals(PixelFormats.Bgra32))
			{
				return;
			}
			
			Int32 top = System.Math.Min(y0, y1).Clamp(0, bitmap.PixelHeight - 1);
			Int32 bottom = System.Math.Max(y0, y1).Clamp(0, bitmap.PixelHeight - 1);
			
			IntPtr backBuffer = bitmap.BackBuffer;
			Int32 stride = bitmap.BackBufferStride;
			
			Byte* pBuff = (Byte*)backBuffer.ToPointer();
			// Writes rows top through bottom - 1; when y0 equals y1, nothing is drawn and the
			// dirty rect has zero height.
			for (Int32 y = top; y < bottom; y++)
			{
				Int32 pixelIndex = (y * stride) + (x * 4);
				pBuff[pixelIndex] = colour.B;
				pBuff[pixelIndex+1] = colour.G;
				pBuff[pixelIndex+2] = colour.R;
				pBuff[pixelIndex+3] = colour.A;
			}
			
			bitmap.AddDirtyRect(new Int32Rect(x, top, 1, bottom - top));
		}
	}
}
