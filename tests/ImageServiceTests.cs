using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Garvelix.Services.Image;
using Xunit;

namespace Garvelix.Tests
{
	/// <summary>
	/// The image service as the engine uses it: textures made from image file bytes or pixels, read
	/// back, drawn on and encoded (System.Drawing, libgdiplus under Mono).
	/// </summary>
	public class ImageServiceTests
	{
		readonly IImageService m_Service = GenericImageService.Create();

		/// <summary>
		/// Hands bytes to the service through unmanaged memory, as the engine does.
		/// </summary>
		static bool WithNative(byte[] bytes, Func<IntPtr, bool> call)
		{
			IntPtr data = Marshal.AllocHGlobal(bytes.Length);
			try
			{
				Marshal.Copy(bytes, 0, data, bytes.Length);
				bool result = call(data);
				Marshal.Copy(data, bytes, 0, bytes.Length);
				return result;
			}
			finally
			{
				Marshal.FreeHGlobal(data);
			}
		}

		/// <summary>
		/// A 3x2 PNG (or one of the size given), blue with one red pixel at (1, 0).
		/// </summary>
		static byte[] MakePng(int width = 3, int height = 2)
		{
			using (Bitmap bitmap = new Bitmap(width, height))
			using (MemoryStream stream = new MemoryStream())
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
					graphics.Clear(Color.Blue);
				bitmap.SetPixel(1, 0, Color.Red);
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		int[] Pixels()
		{
			int width = 0, height = 0;
			m_Service.GetTextureSize(ref width, ref height);
			byte[] bytes = new byte[width * height * 4];
			Assert.True(WithNative(bytes, data => m_Service.GetTexturePixelData(data, bytes.Length)));
			int[] pixels = new int[width * height];
			Buffer.BlockCopy(bytes, 0, pixels, 0, bytes.Length);
			return pixels;
		}

		[Fact]
		public void TexturesComeBackWithTheirSizeAndPixels()
		{
			byte[] png = MakePng();
			Assert.True(WithNative(png, data => m_Service.CreateTextureFromFileData(data, png.Length, false)));
			int width = 0, height = 0;
			m_Service.GetTextureSize(ref width, ref height);
			Assert.Equal(new[] { 3, 2 }, new[] { width, height });
			Assert.Equal(new[] { Color.Blue.ToArgb(), Color.Red.ToArgb(), Color.Blue.ToArgb() }, Pixels().Take(3));

			// Resized up to powers of two.
			Assert.True(WithNative(png, data => m_Service.CreateTextureFromFileData(data, png.Length, true)));
			m_Service.GetTextureSize(ref width, ref height);
			Assert.Equal(new[] { 4, 2 }, new[] { width, height });

			// Padded: 300x200 into 512x256 fills the height and is centred across, with clear sides.
			m_Service.SetTextureResizeType(2);
			png = MakePng(300, 200);
			Assert.True(WithNative(png, data => m_Service.CreateTextureFromFileData(data, png.Length, true)));
			int[] padded = Pixels();
			Assert.Equal(new[] { 0, Color.Blue.ToArgb(), 0 }, new[] { padded[128 * 512 + 10], padded[128 * 512 + 256], padded[128 * 512 + 500] });

			int[] pixels = { 1, 2, 3, 4 };
			byte[] bytes = new byte[16];
			Buffer.BlockCopy(pixels, 0, bytes, 0, 16);
			Assert.True(WithNative(bytes, data => m_Service.CreateTextureFromPixelData(2, 2, data, 16)));
			Assert.Equal(pixels, Pixels());
			Assert.False(WithNative(bytes, data => m_Service.CreateTextureFromPixelData(3, 2, data, 16)));
		}

		[Fact]
		public void DrawOnTextureDrawsText()
		{
			byte[] bytes = new byte[64 * 32 * 4];
			Assert.True(WithNative(bytes, data => m_Service.CreateTextureFromPixelData(64, 32, data, bytes.Length)));
			var request = new DrawRequest { Text = "Hi", Font = "", EmSize = 20, Color = Color.Black.ToArgb(), Width = 64, Height = 32 };
			Assert.True(m_Service.DrawOnTexture(request));
			Assert.Contains(Pixels(), p => p != 0);
		}

		[Fact]
		public void GetTextureFileDataEncodesToTheRequestedFormat()
		{
			byte[] png = MakePng();
			Assert.True(WithNative(png, data => m_Service.CreateTextureFromFileData(data, png.Length, false)));

			foreach (var format in new[] { new { Name = "png", Guid = ImageFormat.Png.Guid }, new { Name = "jpg", Guid = ImageFormat.Jpeg.Guid } })
			{
				// First the size, then the bytes into a buffer at least that large.
				int size = 0;
				Assert.True(m_Service.GetTextureFileData(IntPtr.Zero, ref size, format.Name, 90));
				byte[] bytes = new byte[size + 100];
				int bufferSize = bytes.Length;
				Assert.True(WithNative(bytes, data => m_Service.GetTextureFileData(data, ref bufferSize, format.Name, 90)));
				Assert.Equal(size, bufferSize);

				using (Bitmap bitmap = new Bitmap(new MemoryStream(bytes, 0, size)))
				{
					Assert.Equal(format.Guid, bitmap.RawFormat.Guid);
					Assert.Equal(new Size(3, 2), bitmap.Size);
				}
			}
		}
	}
}
