// Stand-in for DESCombineLib, which joins clips through Windows' DirectShow Editing Services: only
// what VideoJoiner's VideoRenderingPanel and Callback call. The clips are joined in the order they
// were added by one ffmpeg run (Debian's package, on the PATH), which scales them to the output
// size and frame rate, gives silence to clips added without sound when others have it, writes the
// AVI with the chosen compressor and PCM sound, and hands every frame back for the callbacks.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using DirectShowLib;

namespace DESCombineLib
{
	/// <summary>
	/// Told of each frame as it is rendered: BufferCB with its time in seconds, then SampleCB
	/// with its pixels (24-bit, bottom-up rows, each padded to 4 bytes).
	/// </summary>
	public interface IDESCombineCB
	{
		int BufferCB(string sFilename, double SampleTime, IntPtr pBuffer, int BufferLen);
		void SampleCB(IntPtr Data, int DataSize);
	}

	public class DESCombine : IDisposable
	{
		class Clip
		{
			public string Filename;
			public bool Audio;
			public long Start, Length;	// 100 ns units
		}

		/// <summary>
		/// Raised when rendering has ended, or stopped after Cancel.
		/// </summary>
		public event EventHandler Completed;
		/// <summary>
		/// Raised as the rendering passes the end of each clip.
		/// </summary>
		public event EventHandler FileCompleted;

		/// <summary>
		/// The frame buffers handed to SampleCB. The callbacks may read them later on another
		/// thread, so they are kept for the process and reused in turn.
		/// </summary>
		static IntPtr[] ms_Frames = new IntPtr[8];
		static int ms_FrameSize;

		double m_FPS;
		int m_Width, m_Height;
		List<Clip> m_Clips = new List<Clip>();
		long m_VideoLength;
		string m_OutputFile;
		Compressor m_Compressor;
		IDESCombineCB m_VideoCallback;
		Process m_Process;
		bool m_Cancelled;

		/// <summary>
		/// The output's frame rate and size; BitCount is the depth of the frames given to the
		/// callbacks, 24 here.
		/// </summary>
		public DESCombine(double FPS, short BitCount, int Width, int Height)
		{
			m_FPS = FPS;
			m_Width = Width;
			m_Height = Height;
		}

		/// <summary>
		/// The end of the timeline, in 100 ns units: the sound never runs past the video.
		/// </summary>
		public long MaxLength
		{
			get { return m_VideoLength; }
		}

		/// <summary>
		/// The length of the joined clips, in 100 ns units.
		/// </summary>
		public long MediaLength
		{
			get { return m_VideoLength; }
		}

		/// <summary>
		/// Adds a clip with its sound, from lStart to lEnd (-1: its end) in 100 ns units. It
		/// follows the clips added before; lTimelinePos is where the panel wants it, their end.
		/// </summary>
		public void AddAVFile(string sFilename, long lStart, long lEnd, long lTimelinePos)
		{
			Add(sFilename, lStart, lEnd, true);
		}

		/// <summary>
		/// Adds a clip without sound; the sound of the output is silent for its length.
		/// </summary>
		public void AddVideoFile(string sFilename, long lStart, long lEnd, long lTimelinePos)
		{
			Add(sFilename, lStart, lEnd, false);
		}

		void Add(string sFilename, long lStart, long lEnd, bool Audio)
		{
			Clip clip = new Clip();
			clip.Filename = sFilename;
			clip.Audio = Audio;
			clip.Start = lStart;
			clip.Length = (lEnd < 0 ? Probe(sFilename) : lEnd) - lStart;
			m_Clips.Add(clip);
			m_VideoLength += clip.Length;
		}

		/// <summary>
		/// A file's length in 100 ns units, from ffprobe.
		/// </summary>
		static long Probe(string sFilename)
		{
			string output = DsDevice.Run("ffprobe", "-v error -show_entries format=duration -of default=nw=1:nk=1 " + Quote(sFilename));
			return (long)(double.Parse(output.Trim(), CultureInfo.InvariantCulture) * 10000000);
		}

		static string Quote(string argument)
		{
			return "\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		static string Seconds(long Time)
		{
			return (Time / 10000000.0).ToString("0.#######", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Sets the output file, the video compressor and the callbacks. Sound
		/// is written as PCM, so ipAudioCompressor is not used, nor is pAudioCallback called.
		/// </summary>
		public void RenderToAVI(string sOutputFile, IBaseFilter ipVideoCompressor, IBaseFilter ipAudioCompressor,
			IDESCombineCB pVideoCallback, IDESCombineCB pAudioCallback)
		{
			m_OutputFile = sOutputFile;
			m_Compressor = ipVideoCompressor as Compressor;
			m_VideoCallback = pVideoCallback;
		}

		/// <summary>
		/// Starts ffmpeg and returns; the callbacks and events come from a thread of their own.
		/// </summary>
		public void StartRendering()
		{
			bool raw = m_Compressor.Encoder == "rawvideo";
			bool audio = m_Clips.Exists(clip => clip.Audio);
			string fps = m_FPS.ToString("R", CultureInfo.InvariantCulture);
			StringBuilder inputs = new StringBuilder();
			StringBuilder filters = new StringBuilder();
			StringBuilder segments = new StringBuilder();
			int silences = m_Clips.Count;
			for (int i = 0; i < m_Clips.Count; i++)
			{
				Clip clip = m_Clips[i];
				inputs.AppendFormat("-ss {0} -t {1} -i {2} ", Seconds(clip.Start), Seconds(clip.Length), Quote(clip.Filename));
				filters.AppendFormat("[{0}:v]scale={1}:{2},setsar=1,fps={3}[v{0}];", i, m_Width, m_Height, fps);
				segments.AppendFormat("[v{0}]", i);
				if (audio)
					segments.AppendFormat("[{0}:a]", clip.Audio ? i : silences++);
			}
			for (int i = 0; i < m_Clips.Count; i++)
				if (!m_Clips[i].Audio && audio)
					inputs.AppendFormat("-f lavfi -t {0} -i anullsrc ", Seconds(m_Clips[i].Length));
			// The joined video goes to the file and, turned bottom-up, to the callbacks.
			filters.AppendFormat("{0}concat=n={1}:v=1:a={2}[vc]{3};[vc]split[vf][vp];[vp]vflip[preview];[vf]{4}[video]",
				segments, m_Clips.Count, audio ? 1 : 0, audio ? "[audio]" : "", raw ? "vflip" : "null");

			string arguments = string.Format(
				"-v error -y {0}-filter_complex \"{1}\" -map [video] {2}-c:v {3} {4} {5}-f avi {6} -map [preview] -f rawvideo -pix_fmt bgr24 pipe:1",
				inputs, filters, audio ? "-map [audio] -c:a pcm_s16le " : "", m_Compressor.Encoder,
				m_Compressor.Options, raw ? "" : "-vtag " + m_Compressor.FourCC + " ", Quote(m_OutputFile));
			ProcessStartInfo info = new ProcessStartInfo("ffmpeg", arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			m_Process = Process.Start(info);

			Thread thread = new Thread(Render);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Reads the frames that ffmpeg hands back until it ends, then raises Completed.
		/// </summary>
		void Render()
		{
			int row = m_Width * 3, stride = (row + 3) & ~3, size = stride * m_Height;
			lock (ms_Frames)
				if (ms_FrameSize < size)
				{
					for (int i = 0; i < ms_Frames.Length; i++)
					{
						Marshal.FreeHGlobal(ms_Frames[i]);
						ms_Frames[i] = Marshal.AllocHGlobal(size);
					}
					ms_FrameSize = size;
				}

			Stream output = m_Process.StandardOutput.BaseStream;
			byte[] frame = new byte[row * m_Height];
			int clip = 0;
			long clipEnd = m_Clips.Count > 0 ? m_Clips[0].Length : 0;
			for (int number = 0; Read(output, frame); number++)
			{
				IntPtr buffer = ms_Frames[number % ms_Frames.Length];
				for (int y = 0; y < m_Height; y++)
					Marshal.Copy(frame, y * row, buffer + y * stride, row);

				double time = number / m_FPS;
				while (clip < m_Clips.Count - 1 && time * 10000000 >= clipEnd)
				{
					clip++;
					clipEnd += m_Clips[clip].Length;
					if (FileCompleted != null)
						FileCompleted(this, EventArgs.Empty);
				}
				if (m_VideoCallback != null)
				{
					m_VideoCallback.BufferCB(m_Clips[clip].Filename, time, buffer, size);
					m_VideoCallback.SampleCB(buffer, size);
				}
			}
			m_Process.WaitForExit();
			if (!m_Cancelled && FileCompleted != null)
				FileCompleted(this, EventArgs.Empty);
			if (Completed != null)
				Completed(this, EventArgs.Empty);
		}

		static bool Read(Stream stream, byte[] buffer)
		{
			int read = 0, n;
			while (read < buffer.Length && (n = stream.Read(buffer, read, buffer.Length - read)) > 0)
				read += n;
			return read == buffer.Length;
		}

		/// <summary>
		/// Stops a rendering that is under way; Completed follows.
		/// </summary>
		public void Cancel()
		{
			m_Cancelled = true;
			try
			{
				if (m_Process != null && !m_Process.HasExited)
					m_Process.Kill();
			}
			catch (InvalidOperationException)
			{
				// It ended meanwhile, or was disposed after Completed.
			}
		}

		public void Dispose()
		{
			if (m_Process != null)
				m_Process.Dispose();
		}
	}
}
