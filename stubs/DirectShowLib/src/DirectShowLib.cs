// Stand-in for DirectShowLib (DirectShow for .NET), which needs Windows' DirectShow: only what
// VideoJoiner's VideoRenderingPanel calls. The video compressors are the encoders that ffmpeg
// (Debian's package, on the PATH) offers for AVI files, listed from `ffmpeg -encoders`.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
	public static class FilterCategory
	{
		public static readonly Guid VideoCompressorCategory = new Guid("33D9A760-90C8-11D0-BD43-00A0C911CE86");
	}

	/// <summary>
	/// A filter of the graph; the compressors bound from a DsDevice's moniker are of this type.
	/// </summary>
	[Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770")]
	public interface IBaseFilter
	{
	}

	/// <summary>
	/// An ffmpeg video encoder, with the four-character code its AVI streams get and the options
	/// it is run with.
	/// </summary>
	internal class Compressor : IBaseFilter
	{
		public string Encoder;
		public string FourCC;
		public string Options;
	}

	/// <summary>
	/// The moniker of a device: binding it gives the device's filter.
	/// </summary>
	public class Moniker
	{
		internal Compressor m_Filter;

		public void BindToObject(IBindCtx pbc, IMoniker pmkToLeft, ref Guid riidResult, out object ppvResult)
		{
			ppvResult = m_Filter;
		}
	}

	public class DsDevice
	{
		/// <summary>
		/// ffmpeg's AVI video encoders with their codes, uncompressed first. Raw RGB rows are
		/// written bottom-up, as AVI files keep them.
		/// </summary>
		static readonly string[,] ms_Compressors = {
			{ "rawvideo", "DIB ", "-pix_fmt bgr24 -flipped_raw_rgb 1" },
			{ "mjpeg", "MJPG", "" },
			{ "libxvid", "XVID", "" },
			{ "mpeg4", "FMP4", "" },
			{ "msmpeg4", "DIV3", "" },
			{ "msmpeg4v2", "MP42", "" },
			{ "wmv2", "WMV2", "" },
			{ "libx264", "H264", "-pix_fmt yuv420p" },
			{ "huffyuv", "HFYU", "" },
			{ "ffv1", "FFV1", "" },
			{ "cinepak", "cvid", "" },
			{ "msvideo1", "CRAM", "" },
		};

		public string Name { get; private set; }
		public string DevicePath { get; private set; }
		public Moniker Mon { get; private set; }

		/// <summary>
		/// The video compressors that this machine's ffmpeg has; no other category has devices
		/// here.
		/// </summary>
		public static DsDevice[] GetDevicesOfCat(Guid FilterCategory)
		{
			List<DsDevice> devices = new List<DsDevice>();
			if (FilterCategory != DirectShowLib.FilterCategory.VideoCompressorCategory)
				return devices.ToArray();

			// Lines such as " V..... mjpeg                MJPEG (Motion JPEG)".
			Dictionary<string, string> encoders = new Dictionary<string, string>();
			foreach (string line in Run("ffmpeg", "-hide_banner -encoders").Split('\n'))
			{
				string[] parts = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 3 && parts[0].StartsWith("V"))
					encoders[parts[1]] = parts[2].Trim();
			}

			for (int i = 0; i < ms_Compressors.GetLength(0); i++)
			{
				string name;
				if (!encoders.TryGetValue(ms_Compressors[i, 0], out name))
					continue;
				DsDevice device = new DsDevice();
				device.Name = name;
				device.DevicePath = @"@device:cm:{33D9A760-90C8-11D0-BD43-00A0C911CE86}\" + ms_Compressors[i, 1];
				device.Mon = new Moniker();
				device.Mon.m_Filter = new Compressor { Encoder = ms_Compressors[i, 0], FourCC = ms_Compressors[i, 1], Options = ms_Compressors[i, 2] };
				devices.Add(device);
			}
			return devices.ToArray();
		}

		/// <summary>
		/// Runs one of ffmpeg's programs and returns what it wrote.
		/// </summary>
		internal static string Run(string program, string arguments)
		{
			ProcessStartInfo info = new ProcessStartInfo(program, arguments);
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}
	}
}
