/*
 * Declares the Windows Video for Windows bindings: the installable compressor functions of
 * msvfw32.dll and the AVIFile functions of avifil32.dll, with the records they pass. The using
 * aliases map the C type names onto .NET integers, so each record reads like its native header.
 * Sequential layout with Pack=1 keeps marshalled sizes and offsets byte for byte. The records also
 * carry helpers that turn frame rates, sample counts, byte sizes and durations into one another.
 * Two static methods convert between a FOURCC integer and its text. By the library's usual rule,
 * AVIFileInit comes before any other AVIFile call and AVIFileExit after the last.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace VideoJoiner {
	using RIFFChunk = UInt32;
	using HPSTR = String;
	using FOURCC = UInt32;
	using LONG = Int32;
	using DWORD = UInt32;
	using WORD = UInt16;
	using BYTE = Byte;
	
	public delegate bool AppendAviAbort();
	
	/// <summary>
	/// Bindings to the compressor manager in msvfw32.dll, used to list, open and query video
	/// codecs.
	/// </summary>
	public class msvfw32 {
		/// <summary>
		/// Every UTF-16 character is its own WORD field: 16 for the name, 128 for the description
		/// and 128 for the driver. This gives the record a fixed, blittable layout of 24 + 544 =
		/// 568 bytes. To read a string, join the fields in order and stop at the first zero.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)] public struct ICINFO {
			/// <summary>
			/// Set to 568 before the record is handed to a call that fills it.
			/// </summary>
			public DWORD	dwSize;
			public FOURCC	fccType;
			public FOURCC	fccHandler;
			public DWORD	dwFlags;
			public DWORD	dwVersion;
			public DWORD	dwVersionICM;
			/// <summary>
			/// First of the 16 characters of the short name.
			/// </summary>
			public WORD	szName0;
			public WORD	szName1;
			public WORD	szName2;
			public WORD	szName3;
			public WORD	szName4;
			public WORD	szName5;
			public WORD	szName6;
			public WORD	szName7;
			public WORD	szName8;
			public WORD	szName9;
			public WORD	szName10;
			public WORD	szName11;
			public WORD	szName12;
			public WORD	szName13;
			public WORD	szName14;
			public WORD	szName15;
			/// <summary>
			/// First of the 128 characters of the long description.
			/// </summary>
			public WORD	szDescription0;
			public WORD	szDescription1;
			public WORD	szDescription2;
			public WORD	szDescription3;
			public WORD	szDescription4;
			public WORD	szDescription5;
			public WORD	szDescription6;
			public WORD	szDescription7;
			public WORD	szDescription8;
			public WORD	szDescription9;
			public WORD	szDescription10;
			public WORD	szDescription11;
			public WORD	szDescription12;
			public WORD	szDescription13;
			public WORD	szDescription14;
			public WORD	szDescription15;
			public WORD	szDescription16;
			public WORD	szDescription17;
			public WORD	szDescription18;
			public WORD	szDescription19;
			public WORD	szDescription20;
			public WORD	szDescription21;
			public WORD	szDescription22;
			public WORD	szDescription23;
			public WORD	szDescription24;
			public WORD	szDescription25;
			public WORD	szDescription26;
			public WORD	szDescription27;
			public WORD	szDescription28;
			public WORD	szDescription29;
			public WORD	szDescription30;
			public WORD	szDescription31;
			public WORD	szDescription32;
			public WORD	szDescription33;
			public WORD	szDescription34;
			public WORD	szDescription35;
			public WORD	szDescription36;
			public WORD	szDescription37;
			public WORD	szDescription38;
			public WORD	szDescription39;
			public WORD	szDescription40;
			public WORD	szDescription41;
			public WORD	szDescription42;
			public WORD	szDescription43;
			public WORD	szDescription44;
			public WORD	szDescription45;
			public WORD	szDescription46;
			public WORD	szDescription47;
			public WORD	szDescription48;
			public WORD	szDescription49;
			public WORD	szDescription50;
			public WORD	szDescription51;
			public WORD	szDescription52;
			public WORD	szDescription53;
			public WORD	szDescription54;
			public WORD	szDescription55;
			public WORD	szDescription56;
			public WORD	szDescription57;
			public WORD	szDescription58;
			public WORD	szDescription59;
			public WORD	szDescription60;
			public WORD	szDescription61;
			public WORD	szDescription62;
			public WORD	szDescription63;
			public WORD	szDescription64;
			public WORD	szDescription65;
			public WORD	szDescription66;
			public WORD	szDescription67;
			public WORD	szDescription68;
			public WORD	szDescription69;
			public WORD	szDescription70;
			public WORD	szDescription71;
			public WORD	szDescription72;
			public WORD	szDescription73;
			public WORD	szDescription74;
			public WORD	szDescription75;
			public WORD	szDescription76;
			public WORD	szDescription77;
			public WORD	szDescription78;
			public WORD	szDescription79;
			public WORD	szDescription80;
			public WORD	szDescription81;
			public WORD	szDescription82;
			public WORD	szDescription83;
			public WORD	szDescription84;
			public WORD	szDescription85;
			public WORD	szDescription86;
			public WORD	szDescription87;
			public WORD	szDescription88;
			public WORD	szDescription89;
			public WORD	szDescription90;
			public WORD	szDescription91;
			public WORD	szDescription92;
			public WORD	szDescription93;
			public WORD	szDescription94;
			public WORD	szDescription95;
			public WORD	szDescription96;
			public WORD	szDescription97;
			public WORD	szDescription98;
			public WORD	szDescription99;
			public WORD	szDescription100;
			public WORD	szDescription101;
			public WORD	szDescription102;
			public WORD	szDescription103;
			public WORD	szDescription104;
			public WORD	szDescription105;
			public WORD	szDescription106;
			public WORD	szDescription107;
			public WORD	szDescription108;
			public WORD	szDescription109;
			public WORD	szDescription110;
			public WORD	szDescription111;
			public WORD	szDescription112;
			public WORD	szDescription113;
			public WORD	szDescription114;
			public WORD	szDescription115;
			public WORD	szDescription116;
			public WORD	szDescription117;
			public WORD	szDescription118;
			public WORD	szDescription119;
			public WORD	szDescription120;
			public WORD	szDescription121;
			public WORD	szDescription122;
			public WORD	szDescription123;
			public WORD	szDescription124;
			public WORD	szDescription125;
			public WORD	szDescription126;
			public WORD	szDescription127;
			/// <summary>
			/// First of the 128 characters of the driver name.
			/// </summary>
			public WORD	szDriver0;
			public WORD	szDriver1;
			public WORD	szDriver2;
			public WORD	szDriver3;
			public WORD	szDriver4;
			public WORD	szDriver5;
			public WORD	szDriver6;
			public WORD	szDriver7;
			public WORD	szDriver8;
			public WORD	szDriver9;
			public WORD	szDriver10;
			public WORD	szDriver11;
			public WORD	szDriver12;
			public WORD	szDriver13;
			public WORD	szDriver14;
			public WORD	szDriver15;
			public WORD	szDriver16;
			public WORD	szDriver17;
			public WORD	szDriver18;
			public WORD	szDriver19;
			public WORD	szDriver20;
			public WORD	szDriver21;
			public WORD	szDriver22;
			public WORD	szDriver23;
			public WORD	szDriver24;
			public WORD	szDriver25;
			public WORD	szDriver26;
			public WORD	szDriver27;
			public WORD	szDriver28;
			public WORD	szDriver29;
			public WORD	szDriver30;
			public WORD	szDriver31;
			public WORD	szDriver32;
			public WORD	szDriver33;
			public WORD	szDriver34;
			public WORD	szDriver35;
			public WORD	szDriver36;
			public WORD	szDriver37;
			public WORD	szDriver38;
			public WORD	szDriver39;
			public WORD	szDriver40;
			public WORD	szDriver41;
			public WORD	szDriver42;
			public WORD	szDriver43;
			public WORD	szDriver44;
			public WORD	szDriver45;
			public WORD	szDriver46;
			public WORD	szDriver47;
			public WORD	szDriver48;
			public WORD	szDriver49;
			public WORD	szDriver50;
			public WORD	szDriver51;
			public WORD	szDriver52;
			public WORD	szDriver53;
			public WORD	szDriver54;
			public WORD	szDriver55;
			public WORD	szDriver56;
			public WORD	szDriver57;
			public WORD	szDriver58;
			public WORD	szDriver59;
			public WORD	szDriver60;
			public WORD	szDriver61;
			public WORD	szDriver62;
			public WORD	szDriver63;
			public WORD	szDriver64;
			public WORD	szDriver65;
			public WORD	szDriver66;
			public WORD	szDriver67;
			public WORD	szDriver68;
			public WORD	szDriver69;
			public WORD	szDriver70;
			public WORD	szDriver71;
			public WORD	szDriver72;
			public WORD	szDriver73;
			public WORD	szDriver74;
			public WORD	szDriver75;
			public WORD	szDriver76;
			public WORD	szDriver77;
			public WORD	szDriver78;
			public WORD	szDriver79;
			public WORD	szDriver80;
			public WORD	szDriver81;
			public WORD	szDriver82;
			public WORD	szDriver83;
			public WORD	szDriver84;
			public WORD	szDriver85;
			public WORD	szDriver86;
			public WORD	szDriver87;
			public WORD	szDriver88;
			public WORD	szDriver89;
			public WORD	szDriver90;
			public WORD	szDriver91;
			public WORD	szDriver92;
			public WORD	szDriver93;
			public WORD	szDriver94;
			public WORD	szDriver95;
			public WORD	szDriver96;
			public WORD	szDriver97;
			public WORD	szDriver98;
			public WORD	szDriver99;
			public WORD	szDriver100;
			public WORD	szDriver101;
			public WORD	szDriver102;
			public WORD	szDriver103;
			public WORD	szDriver104;
			public WORD	szDriver105;
			public WORD	szDriver106;
			public WORD	szDriver107;
			public WORD	szDriver108;
			public WORD	szDriver109;
			public WORD	szDriver110;
			public WORD	szDriver111;
			public WORD	szDriver112;
			public WORD	szDriver113;
			public WORD	szDriver114;
			public WORD	szDriver115;
			public WORD	szDriver116;
			public WORD	szDriver117;
			public WORD	szDriver118;
			public WORD	szDriver119;
			public WORD	szDriver120;
			public WORD	szDriver121;
			public WORD	szDriver122;
			public WORD	szDriver123;
			public WORD	szDriver124;
			public WORD	szDriver125;
			public WORD	szDriver126;
			public WORD	szDriver127;
		}
		/// <summary>
		/// Values for the wMode argument of ICOpen.
		/// </summary>
		public const UInt32	ICMODE_COMPRESS				= 0x00000001;
		public const UInt32	ICMODE_DECOMPRESS			= 0x00000002;
		public const UInt32	ICMODE_FASTDECOMPRESS		= 0x00000003;
		public const UInt32	ICMODE_QUERY				= 0x00000004;
		public const UInt32	ICMODE_FASTCOMPRESS			= 0x00000005;
		public const UInt32	ICMODE_DRAW					= 0x00000008;

		/// <summary>
		/// The success result of ICSendMessage. For ICM_COMPRESS_QUERY it means the compressor
		/// accepts the offered formats.
		/// </summary>
		public const UInt32	ICERR_OK					= 0;

		/// <summary>
		/// ICM_USER (0x4000) plus 6. dw1 points at the input BITMAPINFOHEADER, and dw2 at the
		/// wanted output format or zero.
		/// </summary>
		public const UInt32	ICM_COMPRESS_QUERY			= 0x4006;
		
		/// <summary>
		/// Called with fccHandler as 0, 1, 2 and so on, this walks the installed compressors of
		/// fccType. It returns nonzero while the index still names one.
		/// </summary>
		[DllImport("msvfw32.dll",CharSet=CharSet.Ansi)]
		public static extern int ICInfo(FOURCC fccType,FOURCC fccHandler,out ICINFO lpicinfo);
		
		/// <summary>
		/// Returns a compressor handle, or zero if none matches. A nonzero handle must be closed
		/// with ICClose.
		/// </summary>
		[DllImport("msvfw32.dll",CharSet=CharSet.Ansi)]
		public static extern IntPtr ICOpen(FOURCC fccType,FOURCC fccHandler,UInt32 wMode);
		/// <summary>
		/// cb is the size of the buffer (568). The result is the number of bytes copied, or zero on
		/// failure.
		/// </summary>
		[DllImport("msvfw32.dll",CharSet=CharSet.Ansi)]
		public static extern UInt32 ICGetInfo(IntPtr hic,out ICINFO lpicinfo,int cb);
		[DllImport("msvfw32.dll",CharSet=CharSet.Ansi)]
		public static extern UInt32 ICSendMessage(IntPtr hic,UInt32 wMsg,IntPtr dw1,IntPtr dw2);
		/// <summary>
		/// Frees a handle from ICOpen. The handle cannot be used afterwards.
		/// </summary>
		[DllImport("msvfw32.dll",CharSet=CharSet.Ansi)]
		public static extern UInt32 ICClose(IntPtr hic);
	}
	/// <summary>
	/// The AVIFile functions of avifil32.dll that Avi and Pcm use, with their records. Handles are
	/// pointer-sized (IntPtr), as in msvfw32 above.
	/// </summary>
	public class avifil32 {
		/// <summary>
		/// The 40-byte header that comes before DIB pixel data. A positive height means bottom-up
		/// rows. Stride example: width 101 at 24 bits gives ((2424 + 31) / 32) * 4 = 76 * 4 = 304
		/// bytes, so the 303 used bytes get one byte of padding.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)] public struct BITMAPINFOHEADER {
			public DWORD	biSize;
			public LONG		biWidth;
			public LONG		biHeight;
			public WORD		biPlanes;
			public WORD		biBitCount;
			public DWORD	biCompression;
			public DWORD	biSizeImage;
			public LONG		biXPelsPerMeter;
			public LONG		biYPelsPerMeter;
			public DWORD	biClrUsed;
			public DWORD	biClrImportant;

			public int Width { get { return biWidth; } }
			/// <summary>
			/// Returns biHeight unchanged, so a top-down header gives a negative height.
			/// </summary>
			public int Height { get { return biHeight; } }
			public int BitsPerPixel { get { return biBitCount; } }
			/// <summary>
			/// Rows are padded to whole DWORDs.
			/// </summary>
			public int Stride { get { return ((biWidth * biBitCount + 31) / 32) * 4; } }
			/// <summary>
			/// Any bit count other than 16 or 32, including 8, is reported as 24-bit RGB. 16 bits
			/// are read as 5-5-5.
			/// </summary>
			public PixelFormat PixelFormat {
				get {
					switch (biBitCount) {
						case 16: return PixelFormat.Format16bppRgb555;
						case 32: return PixelFormat.Format32bppRgb;
						default: return PixelFormat.Format24bppRgb;
					}
				}
			}
		}

		/// <summary>
		/// One sample here is one block of all channels. The setters keep nBlockAlign and
		/// nAvgBytesPerSec in step.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)] public struct PCMWAVEFORMAT {
			/// <summary>
			/// 16 bytes in all: the 14-byte WAVEFORMAT plus wBitsPerSample.
			/// </summary>
			public WORD		wFormatTag;
			public WORD		nChannels;
			public DWORD	nSamplesPerSec;
			public DWORD	nAvgBytesPerSec;
			public WORD		nBlockAlign;
			public WORD		wBitsPerSample;

			public int SampleRate {
				get { return (int)nSamplesPerSec; }
				set { nSamplesPerSec = (DWORD)value; Update(); }
			}
			public int BitsPerSample {
				get { return wBitsPerSample; }
				set { wBitsPerSample = (WORD)value; Update(); }
			}
			public int NumberOfChannels {
				get { return nChannels; }
				set { nChannels = (WORD)value; Update(); }
			}
			/// <summary>
			/// Each setter runs this, so the derived fields follow whatever the three fields hold
			/// after the last set. Writing the fields directly skips it. Example: 2 channels at 16
			/// bits and 44100 Hz gives nBlockAlign 4 and nAvgBytesPerSec 176400. Fewer than 8 bits
			/// over all channels truncates nBlockAlign to 0.
			/// </summary>
			void Update() {
				nBlockAlign = (WORD)(nChannels * wBitsPerSample / 8);
				nAvgBytesPerSec = nSamplesPerSec * nBlockAlign;
			}
			/// <summary>
			/// Uses int arithmetic, so a count times nBlockAlign must fit in an int.
			/// </summary>
			public int SamplesToSize(int Samples) { return Samples * nBlockAlign; }
			/// <summary>
			/// Truncates to whole blocks: 10 bytes with nBlockAlign 4 gives 2. Throws
			/// DivideByZeroException while nBlockAlign is 0.
			/// </summary>
			public int SizeToSamples(int Size) { return Size / nBlockAlign; }
			/// <summary>
			/// Truncates toward zero: 0.5 s at 44100 Hz gives 22050, and 0.00001 s gives 0.
			/// </summary>
			public int DurationToSamples(double Duration) { return (int)(Duration * nSamplesPerSec); }
			/// <summary>
			/// Rounds down to whole samples before sizing: 1.5 s at 44100 Hz stereo 16-bit gives
			/// 66150 samples, or 264600 bytes.
			/// </summary>
			public int DurationToSize(double Duration) { return SamplesToSize(DurationToSamples(Duration)); }
			/// <summary>
			/// Drops a trailing partial block first, then divides by the rate. 264602 bytes in that
			/// format gives 1.5 s.
			/// </summary>
			public double SizeToDuration(int Size) { return SizeToSamples(Size) / (double)nSamplesPerSec; }
		}

		/// <summary>
		/// 11 DWORDs, then 64 UTF-16 units of file type: 172 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)] public struct AVIFILEINFOW {
			public DWORD	dwMaxBytesPerSec;
			public DWORD	dwFlags;
			public DWORD	dwCaps;
			public DWORD	dwStreams;
			public DWORD	dwSuggestedBufferSize;
			public DWORD	dwWidth;
			public DWORD	dwHeight;
			public DWORD	dwScale;
			public DWORD	dwRate;
			/// <summary>
			/// In units of dwScale / dwRate seconds. 300 with dwScale 1 and dwRate 30 makes
			/// Duration 10 s. A dwRate of 0 makes it Infinity, or NaN when dwLength is also 0.
			/// </summary>
			public DWORD	dwLength;
			public DWORD	dwEditCount;
			/// <summary>
			/// Because this array is marshalled, the record is not blittable and is copied field by
			/// field on return.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=64)] public WORD[] szFileType;

			/// <summary>
			/// Length in seconds: dwLength units of dwScale / dwRate seconds each.
			/// </summary>
			public double Duration { get { return dwLength * (double)dwScale / dwRate; } }
		}

		/// <summary>
		/// The stream header as the functions hand it over: 204 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)] public struct AVISTREAMINFOW {
			/// <summary>
			/// 'vids' or 'auds', as in streamtypeVIDEO and streamtypeAUDIO.
			/// </summary>
			public FOURCC	fccType;
			public FOURCC	fccHandler;
			public DWORD	dwFlags;
			public DWORD	dwCaps;
			public WORD		wPriority;
			public WORD		wLanguage;
			public DWORD	dwScale;
			public DWORD	dwRate;
			public DWORD	dwStart;
			public DWORD	dwLength;
			public DWORD	dwInitialFrames;
			public DWORD	dwSuggestedBufferSize;
			public DWORD	dwQuality;
			/// <summary>
			/// 0 when samples vary in size, as video frames do. For PCM audio it matches the block
			/// size.
			/// </summary>
			public DWORD	dwSampleSize;
			public DWORD	rect_left;
			public DWORD	rect_top;
			public DWORD	rect_right;
			public DWORD	rect_bottom;
			public DWORD	dwEditCount;
			public DWORD	dwFormatChangeCount;
			[MarshalAs(UnmanagedType.ByValArray,SizeConst=64)] public WORD[] szName;

			/// <summary>
			/// Samples per second, dwRate / dwScale. Set with a scale of 1000, so 29.97 keeps its
			/// fraction.
			/// </summary>
			public double Framerate {
				// A dwScale of 0 gives Infinity or NaN rather than an exception.
				get { return dwRate / (double)dwScale; }
				// 29.97 becomes 29970/1000. 30000/1001 (29.97003) also rounds to 29970, so a rate
				// read back may differ slightly from the one set.
				set { dwScale = 1000; dwRate = (DWORD)Math.Round(value * 1000); }
			}
			public string Codec {
				// A zero handler gives "", and zero bytes are dropped.
				get { return FromFourCharacterCode(fccHandler); }
				// Only the first four characters count, each cut to its low byte.
				set { fccHandler = ToFourCharacterCode(value); }
			}
			public int Quality {
				get { return (int)dwQuality; }
				set { dwQuality = (DWORD)value; }
			}
			/// <summary>
			/// Truncates: 2.5 s at 29970/1000 is 74.925, which gives frame 74.
			/// </summary>
			public int TimeToFrame(double Seconds) { return (int)(Seconds * dwRate / dwScale); }
		}

		/// <summary>
		/// Asks AVIMakeCompressedStream for a codec (fccHandler) and quality (0 to 10000).
		/// </summary>
		[StructLayout(LayoutKind.Sequential,Pack=1)] public struct AVICOMPRESSOPTIONS {
			/// <summary>
			/// The FOURCC conversions below fill the codec fields, and dwQuality takes the 0 to
			/// 10000 range.
			/// </summary>
			public FOURCC	fccType;
			public FOURCC	fccHandler;
			public DWORD	dwKeyFrameEvery;
			public DWORD	dwQuality;
			public DWORD	dwBytesPerSecond;
			public DWORD	dwFlags;
			/// <summary>
			/// Native pointer and byte count of an optional output format.
			/// </summary>
			public IntPtr	lpFormat;
			public DWORD	cbFormat;
			/// <summary>
			/// Native pointer and byte count of codec-specific settings.
			/// </summary>
			public IntPtr	lpParms;
			public DWORD	cbParms;
			public DWORD	dwInterleaveEvery;

			/// <summary>
			/// Write-only: the code sets the codec here, and nothing reads it back through this
			/// struct.
			/// </summary>
			public string Codec { set { fccHandler = ToFourCharacterCode(value); } }
			public int Quality { set { dwQuality = (DWORD)value; } }
		}

		/// <summary>
		/// ToFourCharacterCode("vids") yields this same value, since the first character goes in
		/// the low byte.
		/// </summary>
		public const FOURCC	streamtypeVIDEO		= 0x73646976; // 'vids'
		public const FOURCC	streamtypeAUDIO		= 0x73647561; // 'auds'
		/// <summary>
		/// AVIFileGetStream's answer when the file has no stream of the asked type.
		/// </summary>
		public const UInt32	AVIERR_NODATA		= 0x80044073;
		/// <summary>
		/// The wFormatTag of uncompressed PCM.
		/// </summary>
		public const WORD	WAVE_FORMAT_PCM		= 1;

		/// <summary>
		/// The characters of a FOURCC, low byte first, without its zero bytes: 0 gives "".
		/// </summary>
		public static string FromFourCharacterCode(FOURCC Code) {
			// Zero bytes are skipped anywhere, not only at the end. A byte above 127 becomes the
			// char with the same code.
			string code = "";
			for (int i = 0; i < 4; i++) {
				// The shift brings byte i down to the low 8 bits, and the cast keeps only those.
				BYTE b = (BYTE)(Code >> (8 * i));
				if (b != 0)
					code += (char)b;
			}
			return code;
		}
		/// <summary>
		/// Packs up to four characters, the first in the low byte: "XV" gives 0x5658, and
		/// FromFourCharacterCode turns that back into "XV". Extra characters are ignored, so
		/// "XVIDX" equals "XVID". "" gives 0, and null throws at Code.Length.
		/// </summary>
		public static FOURCC ToFourCharacterCode(string Code) {
			FOURCC code = 0;
			for (int i = 0; i < 4 && i < Code.Length; i++)
				code |= (FOURCC)(BYTE)Code[i] << (8 * i);
			return code;
		}

		/// <summary>
		/// Must run before the other AVIFile functions; each call is matched by AVIFileExit.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern void AVIFileInit();
		[DllImport("avifil32.dll")]
		public static extern void AVIFileExit();
		/// <summary>
		/// uMode 32 (OF_SHARE_DENY_WRITE) reads the file; 4097 (OF_CREATE | OF_WRITE) makes it anew.
		/// </summary>
		[DllImport("avifil32.dll",CharSet=CharSet.Unicode)]
		public static extern UInt32 AVIFileOpenW(out IntPtr ppfile,string szFile,int uMode,IntPtr lpHandler);
		/// <summary>
		/// lSize is the record size, 172. Zero means success.
		/// </summary>
		[DllImport("avifil32.dll",EntryPoint="AVIFileInfoW")]
		public static extern UInt32 AVIFileInfo(IntPtr pfile,out AVIFILEINFOW pfi,int lSize);
		/// <summary>
		/// Returns AVIERR_NODATA when the file has no lParam-th stream of fccType.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIFileGetStream(IntPtr pfile,out IntPtr ppavi,FOURCC fccType,int lParam);
		/// <summary>
		/// psi describes the new stream. On success ppavi holds a stream that must later go to
		/// AVIStreamRelease.
		/// </summary>
		[DllImport("avifil32.dll",EntryPoint="AVIFileCreateStreamW")]
		public static extern UInt32 AVIFileCreateStream(IntPtr pfile,ref IntPtr ppavi,ref AVISTREAMINFOW psi);
		/// <summary>
		/// A file made for writing is finished (headers and index) when its last reference goes.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIFileRelease(IntPtr pfile);
		/// <summary>
		/// lSize is the record size, 204.
		/// </summary>
		[DllImport("avifil32.dll",EntryPoint="AVIStreamInfoW")]
		public static extern UInt32 AVIStreamInfo(IntPtr pavi,out AVISTREAMINFOW psi,int lSize);
		/// <summary>
		/// With lpFormat zero only the size is returned in lpcbFormat; otherwise lpcbFormat holds
		/// the buffer size on entry.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIStreamReadFormat(IntPtr pavi,int lPos,IntPtr lpFormat,out int lpcbFormat);
		/// <summary>
		/// For video, cbFormat is 40. The format is set before the first AVIStreamWrite.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIStreamSetFormat(IntPtr pavi,int lPos,ref BITMAPINFOHEADER lpFormat,int cbFormat);
		/// <summary>
		/// For PCM audio, cbFormat is 16, and the setters must already have filled nBlockAlign and
		/// nAvgBytesPerSec.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIStreamSetFormat(IntPtr pavi,int lPos,ref PCMWAVEFORMAT lpFormat,int cbFormat);
		/// <summary>
		/// Start and length are in samples (frames for video); -1 on error.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern int AVIStreamStart(IntPtr pavi);
		/// <summary>
		/// Start plus length gives the position one past the last sample.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern int AVIStreamLength(IntPtr pavi);
		/// <summary>
		/// With lpBuffer zero, nothing is copied and plBytes receives the size the samples need.
		/// lpBuffer is written only up to cbBuffer bytes.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIStreamRead(IntPtr pavi,int lStart,int lSamples,IntPtr lpBuffer,int cbBuffer,out int plBytes,out int plSamples);
		/// <summary>
		/// The AVIIF_KEYFRAME flag (0x10) in dwFlags marks a key frame. The out values report the
		/// samples and bytes actually written.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIStreamWrite(IntPtr pavi,int lStart,int lSamples,IntPtr lpBuffer,int cbBuffer,int dwFlags,out int plSampWritten,out int plBytesWritten);
		/// <summary>
		/// Returns zero when no decompressor gives lpbiWanted from the stream's format.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern IntPtr AVIStreamGetFrameOpen(IntPtr pavi,ref BITMAPINFOHEADER lpbiWanted);
		/// <summary>
		/// A packed DIB (header, then bottom-up rows), owned by the decoder and valid until its
		/// next call.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern IntPtr AVIStreamGetFrame(IntPtr pgf,int lPos);
		/// <summary>
		/// Closes the decoder from AVIStreamGetFrameOpen. Pointers returned by AVIStreamGetFrame
		/// are no longer valid after this.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIStreamGetFrameClose(IntPtr pgf);
		/// <summary>
		/// Drops one reference to a stream from AVIFileGetStream, AVIFileCreateStream or
		/// AVIMakeCompressedStream.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIStreamRelease(IntPtr pavi);
		/// <summary>
		/// ppsCompressed receives a stream that compresses, with lpOptions' codec and quality,
		/// whatever is written to it into ppsSource. A zero pclsidHandler leaves the choice of
		/// handler to the library.
		/// </summary>
		[DllImport("avifil32.dll")]
		public static extern UInt32 AVIMakeCompressedStream(ref IntPtr ppsCompressed,IntPtr ppsSource,ref AVICOMPRESSOPTIONS lpOptions,IntPtr pclsidHandler);
	}
}
