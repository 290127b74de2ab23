/*
 * Tests the AVI reader and writer and then the joiner window end to end. WriteAvi makes small
 * uncompressed clips in one folder through Avi's write path, and the Avi tests read them back. The
 * window tests drive the form by clicking its private buttons through reflection, while a Dialogs
 * timer answers the modal file dialogs and message boxes that the form opens. A Dialogs must be
 * running before the form opens its first dialog, because that dialog blocks the test until it is
 * answered. Its names are used up in order, one for each file dialog. The tests rewrite clips
 * under the same file names, so each test writes the clips it needs before reading them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VideoJoiner;
using Xunit;

namespace Garvelix.Tests
{
	public class VideoJoinerTests
	{
		/// <summary>
		/// The clips are written here, beside the tests, so that runs from other folders don't
		/// share them.
		/// </summary>
		static readonly string ms_Folder = Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "videojoiner-tests")).FullName;

		/// <summary>
		/// Writes an uncompressed AVI through Avi's own write path: frames with a red top half and a
		/// blue bottom half, and (when sampleRate is not 0) that much mono 16-bit silence.
		/// </summary>
		static string WriteAvi(string name, int width, int height, double framerate, int frames, int sampleRate)
		{
			string path = Path.Combine(ms_Folder, name);
			Avi avi = Avi.ToFile(path);
			// With 0 frames no video stream is created, which is how AviWithoutVideoHasNone gets a
			// sound-only file; width, height and framerate are then unused.
			if (frames > 0)
			{
				avi.CreateVideoStream(width, height, framerate, "", 0);
				using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
				using (Graphics graphics = Graphics.FromImage(bitmap))
				{
					graphics.Clear(Color.Red);
					// The blue part starts at height / 2 and takes the rest, so with 24 rows the
					// red half is rows 0 to 11 and the blue half rows 12 to 23.
					graphics.FillRectangle(Brushes.Blue, 0, height / 2, width, height - height / 2);
					// Every frame is given the same bitmap, so the frames differ only by their
					// index.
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
				// The sound is as long as the video, frames / framerate seconds, or one second
				// with no video: 50 frames at 25 fps give 2 s, which at 8000 Hz mono is the 16000
				// that AudioCount reports below.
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
				// Checked to three decimal places: 50 frames / 25 fps = 2 s.
				Assert.Equal(2.0, avi.Duration, 3);
				Assert.Equal(50, avi.FrameCount);
				Assert.Equal(8000, avi.SampleRate);
				Assert.Equal(1, avi.NumberOfChannels);
				Assert.Equal(16000, avi.AudioCount);
				// The empty codec name given to CreateVideoStream comes back as empty.
				Assert.Equal("", avi.Codec);
				// Row 0 is in the red top half and row 23 is the last row of the blue half.
				Bitmap frame = avi.GetFrameBitmap(0);
				Assert.Equal(Color.Red.ToArgb(), frame.GetPixel(5, 0).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), frame.GetPixel(5, 23).ToArgb());
			}

			// Stereo 16-bit sound mixes down to the mean of its two channels, read and written
			// little-endian as in the file: 0x0001 and 0x0100 give 0x0080.
			avifil32.PCMWAVEFORMAT stereo = new avifil32.PCMWAVEFORMAT { wFormatTag = avifil32.WAVE_FORMAT_PCM, SampleRate = 8000, BitsPerSample = 16, NumberOfChannels = 2 };
			// The 4 bytes are one stereo frame of two 16-bit samples: bytes 0 and 1 are the first
			// channel, bytes 2 and 3 the second.
			Pcm pcm = new Pcm(stereo, 4);
			pcm.Data[0] = 0x01;
			pcm.Data[3] = 0x01;
			// (1 + 256) / 2 = 128.5, kept as 128 = 0x80, written as a single 2-byte mono sample.
			Assert.Equal(new byte[] { 0x80, 0x00 }, pcm.ConvertNumberOfChannels(1).Data);
		}

		[Fact]
		public void AppendedSoundLongerThanTheVideoKeepsItsLength()
		{
			// 15 samples at 44100 Hz: 15 / 44100 * 44100 comes out just under 15.
			string path = Path.Combine(ms_Folder, "short.avi");
			Avi source = Avi.ToFile(path);
			source.CreateAudioStream(44100, 16, 1);
			avifil32.PCMWAVEFORMAT format = new avifil32.PCMWAVEFORMAT { wFormatTag = avifil32.WAVE_FORMAT_PCM, SampleRate = 44100, BitsPerSample = 16, NumberOfChannels = 1 };
			// 30 bytes are 15 mono 16-bit samples, far shorter than the one second that
			// AppendVideoAudio is given below.
			source.SetAudioPcm(0, new Pcm(format, 30));
			source.Close();
			using (Avi sound = Avi.FromFile(path))
			using (Avi joined = Avi.ToFile(Path.Combine(ms_Folder, "padded.avi")))
			{
				joined.CreateVideoStream(32, 24, 25, "", 0);
				joined.CreateAudioStream(44100, 16, 1);
				// With no video clip passed, only sound is appended: AudioIndex must reach all 15
				// samples, and FrameIndex stays at 0.
				joined.AppendVideoAudio(null, 0, 0, sound, 0, 1);
				Assert.Equal(15, joined.AudioIndex);
				Assert.Equal(0, joined.FrameIndex);
			}
		}

		[Fact]
		public void AviWithoutVideoHasNone()
		{
			// Width, height and frame count of 0 give a sound-only file.
			using (Avi avi = Avi.FromFile(WriteAvi("sound.avi", 0, 0, 25, 0, 8000)))
			{
				Assert.False(avi.HasVideo);
				Assert.True(avi.HasAudio);
			}
		}
	
		/// <summary>
		/// Answers the dialogs that the program opens, in turn: a file dialog gets the next of the
		/// names (files in ms_Folder, several parted by blanks) typed in, a message box is closed
		/// and its caption kept.
		/// </summary>
		class Dialogs : IDisposable
		{
			/// <summary>
			/// A Windows Forms timer ticks on the UI thread, so it still runs while that thread
			/// sits in a modal dialog's message loop.
			/// </summary>
			System.Windows.Forms.Timer m_Timer = new System.Windows.Forms.Timer { Interval = 100 };
			Queue<string> m_Names;
			bool m_Answering;
			public List<string> Captions = new List<string>();

			public Dialogs(params string[] names)
			{
				// A name with blanks becomes several quoted full paths in one string, as a file
				// dialog takes several files: "a.avi b.avi" gives both paths, each in quotes,
				// joined by a blank.
				m_Names = new Queue<string>(names.Select(name => name.Contains(" ")
					? string.Join(" ", name.Split(' ').Select(file => "\"" + Path.Combine(ms_Folder, file) + "\""))
					: Path.Combine(ms_Folder, name)));
				m_Timer.Tick += (sender, e) =>
				{
					Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal && form.Visible);
					// m_Answering stops a later tick from answering the same dialog again before
					// the posted click has run.
					if (dialog == null || m_Answering)
						return;
					m_Answering = true;
					// A file dialog is told apart by its editable combo box of file names; any
					// other modal form is taken for a message box, and its caption is recorded.
					ComboBox name = dialog.Controls.OfType<ComboBox>().FirstOrDefault(box => box.DropDownStyle == ComboBoxStyle.DropDown);
					if (name != null)
						name.Text = m_Names.Dequeue();
					else
						Captions.Add(dialog.Text);
					// First throws if the dialog has no button captioned OK, Open or Save.
					Button button = dialog.Controls.OfType<Button>().First(b => b.Text == "OK" || b.Text == "Open" || b.Text == "Save");
					// The click is posted rather than done inside the tick, and the flag is
					// cleared only once the click has run.
					dialog.BeginInvoke((MethodInvoker)(() => { button.PerformClick(); m_Answering = false; }));
				};
				m_Timer.Start();
			}

			public void Dispose()
			{
				m_Timer.Dispose();
			}
		}

		static T Field<T>(object owner, string name)
		{
			// GetField returns null for an unknown name, so a renamed control makes this throw a
			// NullReferenceException.
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		static void Click(object owner, string button)
		{
			Field<Button>(owner, button).PerformClick();
		}

		static string[] Listed(VideoJoinerThing form)
		{
			// The list is compared through each entry's ToString text, which the tests expect to
			// be the file name.
			return form.Videos.Cast<object>().Select(video => video.ToString()).ToArray();
		}

		/// <summary>
		/// The main window, shown, with the clips that the file dialog is answered with added
		/// through Add Video.
		/// </summary>
		static VideoJoinerThing Joiner()
		{
			VideoJoinerThing form = new VideoJoinerThing();
			form.Show();
			// Add Video opens a file dialog, so a Dialogs must already be answering it or this
			// call blocks.
			Click(form, "btnAddVideo");
			return form;
		}

		[Fact]
		public void AddVideoListsMatchingClipsAndRefusesOneOfAnotherSize()
		{
			WriteAvi("a.avi", 32, 24, 25, 50, 8000);
			WriteAvi("b.avi", 32, 24, 25, 50, 0);
			WriteAvi("wide.avi", 48, 24, 25, 50, 0);
			using (Dialogs dialogs = new Dialogs("a.avi wide.avi b.avi"))
			using (VideoJoinerThing form = Joiner())
			{
				// wide.avi differs in width from the other clips and is the one refused, with a
				// single error box; b.avi, named after it, is still added.
				Assert.Equal(new[] { "a.avi", "b.avi" }, Listed(form));
				Assert.Equal(new[] { "Error adding file" }, dialogs.Captions);
				Assert.True(Field<Button>(form, "Generate").Enabled);
				// ThumbnailImage is read through reflection; pixel (0, 0) lies in the red top half
				// of the first frame.
				Bitmap thumbnail = (Bitmap)form.Videos[0].GetType().GetProperty("ThumbnailImage").GetValue(form.Videos[0]);
				Assert.Equal(Color.Red.ToArgb(), thumbnail.GetPixel(0, 0).ToArgb());
			}
		}

		[Fact]
		public void MoveButtonsReorderTheSelectedClipAndDeleteRemovesIt()
		{
			WriteAvi("a.avi", 32, 24, 25, 50, 8000);
			WriteAvi("b.avi", 32, 24, 25, 50, 0);
			WriteAvi("c.avi", 32, 24, 25, 25, 0);
			using (Dialogs dialogs = new Dialogs("a.avi b.avi c.avi"))
			using (VideoJoinerThing form = Joiner())
			{
				ListBox list = Field<ListBox>(form, "listVideo");
				// After adding, the selection is on c.avi, so btnTop moves c.avi.
				Click(form, "btnTop");
				Assert.Equal(new[] { "c.avi", "a.avi", "b.avi" }, Listed(form));
				Click(form, "btnDown");
				Assert.Equal(new[] { "a.avi", "c.avi", "b.avi" }, Listed(form));
				Click(form, "btnBottom");
				// Bottom then Up bring the clip back to index 1, and the selection follows it.
				Click(form, "btnUp");
				Assert.Equal(new[] { "a.avi", "c.avi", "b.avi" }, Listed(form));
				Assert.Equal(1, list.SelectedIndex);
				Click(form, "btnDelete");
				Assert.Equal(new[] { "a.avi", "b.avi" }, Listed(form));
				// Deleting at index 1 selects the item that moves into index 1, b.avi.
				Assert.Equal(1, list.SelectedIndex);
				Click(form, "btnDelete");
				// With only a.avi left, Generate is disabled while Delete stays enabled.
				Assert.False(Field<Button>(form, "Generate").Enabled);
				Assert.True(Field<Button>(form, "btnDelete").Enabled);
			}
		}

		[Fact]
		public void GenerateJoinsTheListedClipsIntoOneAvi()
		{
			WriteAvi("a.avi", 32, 24, 25, 50, 8000);
			WriteAvi("b.avi", 32, 24, 25, 25, 0);
			// The old output is deleted so the checks below can only read the file from this run.
			File.Delete(Path.Combine(ms_Folder, "joined.avi"));
			// The names are answered in turn: first both clips for Add Video, then joined.avi for
			// the next file dialog.
			using (Dialogs dialogs = new Dialogs("a.avi b.avi", "joined.avi"))
			using (VideoJoinerThing form = Joiner())
			{
				Click(form, "Generate");
				Application.DoEvents();
				Click(form.renderingPanel, "btnGenerateVideo");
				// The joining goes on while this loop pumps messages; the first message box
				// caption marks its end, with a limit of 60 s.
				DateTime deadline = DateTime.Now.AddSeconds(60);
				while (dialogs.Captions.Count == 0 && DateTime.Now < deadline)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
				Assert.Equal(new[] { "Joining Complete" }, dialogs.Captions);
				Bitmap preview = (Bitmap)Field<PictureBox>(form.renderingPanel, "pictureBox1").Image;
				Assert.Equal(Color.Red.ToArgb(), preview.GetPixel(0, 0).ToArgb());
			}
			using (Avi joined = Avi.FromFile(Path.Combine(ms_Folder, "joined.avi")))
			{
				// 50 + 25 = 75 frames at the clips' shared 32x24 and 25 fps; a.avi's sound gives
				// the joined file audio.
				Assert.Equal(75, joined.FrameCount);
				Assert.Equal(32, joined.Width);
				Assert.Equal(24, joined.Height);
				Assert.Equal(25.0, joined.Framerate);
				Assert.True(joined.HasAudio);
			}
		}
	}
}
