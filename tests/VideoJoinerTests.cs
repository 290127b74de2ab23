using System;
using System.Drawing;
using System.IO;
using VideoJoiner;
using Xunit;

namespace Garvelix.Tests
{
	public class VideoJoinerTests
	{
		/// <summary>
		/// Writes an uncompressed AVI through Avi's own write path: frames with a red top half and a
		/// blue bottom half, and (when sampleRate is not 0) that much mono 16-bit silence.
		/// </summary>
		internal static string WriteAvi(string name, int width, int height, double framerate, int frames, int sampleRate)
		{
			string path = Path.Combine(Path.GetTempPath(), "vj-" + name);
			Avi avi = Avi.ToFile(path);
			if (frames > 0)
			{
				avi.CreateVideoStream(width, height, framerate, "", 0);
				using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(Color.Red);
					graphics.FillRectangle(Brushes.Blue, 0, height / 2, width, height - height / 2);
					for (int i = 0; i < frames; i++)
					{
						avi.FrameIndex = i;
						avi.FrameBitmap = bitmap;
					}
				}
			}
			if (sampleRate > 0)
			{
				avi.CreateAudioStream(sampleRate, 16, 1);
				avifil32.PCMWAVEFORMAT format = new avifil32.PCMWAVEFORMAT { wFormatTag = avifil32.WAVE_FORMAT_PCM, SampleRate = sampleRate, BitsPerSample = 16, NumberOfChannels = 1 };
				avi.SetAudioPcm(0, new Pcm(format, format.DurationToSize(frames > 0 ? frames / framerate : 1)));
			}
			avi.Close();
			return path;
		}

		[Fact]
		public void AviReadsBackWhatItsWritePathWrote()
		{
			using (Avi avi = Avi.FromFile(WriteAvi("read.avi", 32, 24, 25, 50, 8000)))
			{
				Assert.True(avi.HasVideo);
				Assert.True(avi.HasAudio);
				Assert.Equal(32, avi.Width);
				Assert.Equal(24, avi.Height);
				Assert.Equal(25.0, avi.Framerate);
				Assert.Equal(2.0, avi.Duration, 3);
				Assert.Equal(50, avi.FrameCount);
				Assert.Equal(8000, avi.SampleRate);
				Assert.Equal(1, avi.NumberOfChannels);
				Assert.Equal(16000, avi.AudioCount);
				Assert.Equal("", avi.Codec);
				Bitmap frame = avi.GetFrameBitmap(0);
				Assert.Equal(Color.Red.ToArgb(), frame.GetPixel(5, 0).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), frame.GetPixel(5, 23).ToArgb());
			}
		}

		[Fact]
		public void AviWithoutVideoHasNone()
		{
			using (Avi avi = Avi.FromFile(WriteAvi("sound.avi", 0, 0, 25, 0, 8000)))
			{
				Assert.False(avi.HasVideo);
				Assert.True(avi.HasAudio);
			}
		}
	}
}
