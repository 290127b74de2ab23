using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace VideoJoiner
{
    /// <summary>
    /// High level class for manipulating AVI compound files.  Video data
    /// is manipulated as System.Drawing.Bitmap objects and audio data
    /// is manipulated as Pcm objects.
    /// </summary>
    public class Avi : IDisposable
    {
        // Declare events to indicate when the current frame image changes.
        public event EventHandler OnFrameIndexChanged;
        public event EventHandler OnFrameImageChanged;
        public event AppendAviAbort AppendAviAbort;

        public string Filename
        {
            get { return m_Filename; }
        }

        #region Video Format Data

        // Get the underlying video data of the Avi.
        public int Width
        {
            get { return m_VideoFormat.Width; }
        }
        public int Height
        {
            get { return m_VideoFormat.Height; }
        }
        public double Framerate
        {
            get { return m_VideoInfo.Framerate; }
        }
        public string Codec
        {
            get { return m_VideoInfo.Codec; }
            set { m_VideoInfo.Codec = value; }
        }
        public int Quality
        {
            get { return m_VideoInfo.Quality; }
            set { m_VideoInfo.Quality = value; }
        }

        #endregion

        #region Audio Format Data

        // Get the underlying audio data of the Avi.
        public int SampleRate
        {
            get { return m_AudioFormat.SampleRate; }
        }
        public int BitsPerSample
        {
            get { return m_AudioFormat.BitsPerSample; }
        }
        public int NumberOfChannels
        {
            get { return m_AudioFormat.NumberOfChannels; }
        }

        #endregion

        /// <summary>
        /// Length of the Avi in seconds.
        /// </summary>
        public double Duration
        {
            get { return m_FileInfo.Duration; }
        }

        #region Video Data

        /// <summary>
        /// Indicates whether the Avi contains Video data.
        /// </summary>
        public bool HasVideo
        {
            get { return IntPtr.Zero != m_pVideoStream; }
        }

        /// <summary>
        /// The index of the first available Frame.
        /// </summary>
        public int FrameFirst
        {
            get { return m_FrameFirst; }
        }
        /// <summary>
        /// The number of available Frames.
        /// </summary>
        public int FrameCount
        {
            get { return m_FrameCount; }
        }

        /// <summary>
        /// The index of the frame available at FrameBitmap, or -1 if no
        /// such frame is selected.
        /// </summary>
        int m_FrameIndex = -1;
        public int FrameIndex
        {
            get { return m_FrameIndex; }
            set
            {
                // Setting the same index again does nothing, so no frame is re-read and no event
                // fires.
                if (m_FrameIndex != value)
                {
                    m_FrameIndex = value;

                    // Release the old image to indicate frame is changing, and to wait for
                    // the new image to be set.
                    if (m_FrameBitmapOwn && null != m_FrameBitmap)
                    {
                        m_FrameBitmapOwn = false;
                        m_FrameBitmap.Dispose();
                    }
                    m_FrameBitmap = null;

                    // Set the new image, but only while reading the avi.
                    if (!m_Writing)
                        FrameBitmap = GetFrameBitmap(m_FrameIndex);

                    // Indicate the new current frame.
                    if (OnFrameIndexChanged != null)
                        OnFrameIndexChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// The cached image of the current video frame while reading, or the
        /// current image being set when writing.
        /// </summary>
        Bitmap m_FrameBitmap;
        bool m_FrameBitmapOwn;
        /// <summary>
        /// While writing, assigning this writes the frame at FrameIndex to the file, so FrameIndex
        /// must be set first.
        /// </summary>
        public Bitmap FrameBitmap
        {
            get { return m_FrameBitmap; }
            set
            {
                if (m_FrameBitmapOwn && null != m_FrameBitmap)
                {
                    m_FrameBitmapOwn = false;
                    m_FrameBitmap.Dispose();
                }
                m_FrameBitmap = null;

                // Writing mode scales any source size into a 24-bit bitmap of the stream's own
                // size, so SetFrameBitmap always sees matching dimensions.
                if (m_Writing)
                {
                    // Scale the image to the frame size using InterpolationMode.
                    if (value.Width != Width || value.Height != Height)
                    {
                        Bitmap bitmap = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
                        Graphics graphics = Graphics.FromImage(bitmap);
                        graphics.InterpolationMode = InterpolationMode;
                        graphics.DrawImage(value, new Rectangle(0, 0, Width, Height));
                        graphics.Dispose();
                        m_FrameBitmapOwn = true;
                        m_FrameBitmap = bitmap;
                    }
                    else
                    {
                        m_FrameBitmapOwn = false;
                        m_FrameBitmap = value;
                    }
                }
                else
                {
                    // In this branch m_Writing is false, so the bitmap read from the file is
                    // always owned.
                    m_FrameBitmapOwn = !m_Writing; // Don't manage external bitmaps.
                    m_FrameBitmap = value;
                }

                // Write the current frame to the avi file, but not when reading the
                // avi, where it will cause a read-write deadlock if
                // onFrameImageChanged is called with this.FrameBitmap in client
                // code.
                if (m_Writing)
                    SetFrameBitmap(FrameIndex, m_FrameBitmap);

                // Indicate the new current frame image.
                if (OnFrameImageChanged != null)
                    OnFrameImageChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Indicates the image quality when scaling the source avi frame
        /// image into "this" frame image.  The default is high quality
        /// for display and avi creation.
        /// </summary>
        System.Drawing.Drawing2D.InterpolationMode m_InterpolationMode = InterpolationMode.HighQualityBicubic;
        public InterpolationMode InterpolationMode
        {
            get { return m_InterpolationMode; }
            set { m_InterpolationMode = value; }
        }

        #endregion

        #region Audio Data

        /// <summary>
        /// Indicates whether the Avi contains Audio data.
        /// </summary>
        public bool HasAudio
        {
            get { return IntPtr.Zero != m_pAudioStream; }
        }

        /// <summary>
        /// The index of the first available Audio sample.
        /// </summary>
        public int AudioFirst
        {
            get { return m_AudioFirst; }
        }
        /// <summary>
        /// The number of available Audio samples.
        /// </summary>
        public int AudioCount
        {
            get { return m_AudioCount; }
            set { m_AudioCount = value; }
        }

        /// <summary>
        /// The index of the next audio sample to read or write.
        /// </summary>
        int m_AudioIndex = -1;
        public int AudioIndex
        {
            get { return m_AudioIndex; }
            set { m_AudioIndex = value; }
        }
        #endregion

        #region static Members

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        public static Avi FromFile(string Filename)
        {
            // The constructor is private; an Avi comes only from FromFile (reading) or ToFile
            // (writing), and m_Writing is set accordingly.
            Avi Avi = new Avi();

            Avi.m_Filename = Filename;
            // Each open calls AVIFileInit; Close and Dispose make the matching AVIFileExit call.
            avifil32.AVIFileInit();
            // The file is opened with the share-deny-write flag, so other handles cannot write it
            // while it is open here.
            uint code = avifil32.AVIFileOpenW(out Avi.m_pFile, Filename, 32, IntPtr.Zero); // OF_SHARE_DENY_WRITE
            if (0 != code)
                throw new Exception(string.Format("Error reading AVI file '{0}'", Filename));
            code = avifil32.AVIFileInfo(Avi.m_pFile, out Avi.m_FileInfo, Marshal.SizeOf(Avi.m_FileInfo));
            if (0 != code)
                throw new Exception(string.Format("Error reading information from AVI file '{0}'", Filename));

            // Video is read before audio. ReadVideoFormat also selects FrameFirst, which decodes
            // the first frame into FrameBitmap.
            Avi.ReadVideoFormat();
            Avi.ReadAudioFormat();

            // m_Writing is still false when ReadVideoFormat sets FrameIndex, so the first frame is
            // decoded rather than written.
            Avi.m_Writing = false;
            return Avi;
        }

        /// <summary>
        /// Creates the file for writing.
        /// </summary>
        public static Avi ToFile(string Filename)
        {
            // Any existing file at this path is deleted before it is created again.
            File.Delete(Filename);
            Avi Avi = new Avi();
            Avi.m_Filename = Filename;
            avifil32.AVIFileInit();
            uint code = avifil32.AVIFileOpenW(out Avi.m_pFile, Filename, 4097, IntPtr.Zero); // OF_CREATE | OF_WRITE
            if (0 != code)
                throw new Exception(string.Format("Error creating AVI file '{0}'", Filename));

            // No stream exists yet; CreateVideoStream and CreateAudioStream must be called before
            // frames or samples are written.
            Avi.m_Writing = true;
            return Avi;
        }

        #endregion
        #region Constructors

        Avi()
        { }
        #endregion
        #region Create Stream Methods

        /// <summary>
        /// Call only on an Avi from ToFile, while it is writing. An empty Codec writes uncompressed
        /// frames.
        /// </summary>
        public void CreateVideoStream(int Width, int Height, double Framerate, string Codec, int Quality)
        {
            CreateVideoFormat(Width, Height, Framerate, Codec, Quality);
        }

        public void CreateAudioStream(int SampleRate, int BitsPerSample, int NumberOfChannels)
        {
            CreateAudioFormat(SampleRate, BitsPerSample, NumberOfChannels);
        }

        #endregion

        #region Instance Members

        public void Close()
        {
            // A zero file handle means the object is already closed, so a second Close does
            // nothing.
            if (m_pFile == IntPtr.Zero)
                return;

            if (null != m_FrameBitmap)
            {
                m_FrameBitmap.Dispose();
                m_FrameBitmap = null;
            }
            // The frame decoder is closed before the compressed stream it reads from is released.
            if (m_pUncompressedVideoStream != IntPtr.Zero)
            {
                ReleaseUncompressedVideoStream();
                m_pUncompressedVideoStream = IntPtr.Zero;
            }
            if (m_pCompressedVideoStream != IntPtr.Zero)
            {
                avifil32.AVIStreamRelease(m_pCompressedVideoStream);
                m_pCompressedVideoStream = IntPtr.Zero;
            }
            // m_pVideoStream only aliases one of the two handles released above, so it is cleared
            // without its own release.
            m_pVideoStream = IntPtr.Zero;
            if (m_pAudioStream != IntPtr.Zero)
            {
                avifil32.AVIStreamRelease(m_pAudioStream);
                m_pAudioStream = IntPtr.Zero;
            }

            avifil32.AVIFileRelease(m_pFile);
            m_pFile = IntPtr.Zero;

            // Pairs with the AVIFileInit call made when the file was opened or created.
            avifil32.AVIFileExit();
        }

        /// <summary>
        /// Forces all frames and audio to be read, so that any problems
        /// reading the existing frames and audio show up now.  FrameIndex
        /// is left at the last frame read.
        /// </summary>
        public void Validate()
        {
            if (HasAudio)
                GetAudioPcm(AudioFirst, AudioCount);

            if (HasVideo)
                for (int i = FrameFirst; i < FrameCount; ++i)
                    FrameIndex = i; // Sets FrameBitmap.
        }

        /// <summary>
        /// Gets the frame image at FrameIndex from the avi file.  This is an
        /// expensive operation.
        /// </summary>
        public Bitmap GetFrameBitmap(int FrameIndex)
        {
            // Decodes through the AVIStreamGetFrame decoder, so this works only on an Avi opened
            // for reading with a video stream.
            IntPtr pFrame = avifil32.AVIStreamGetFrame(m_pUncompressedVideoStream, FrameIndex);
            if (IntPtr.Zero == pFrame)
                throw new Exception(string.Format("Error reading frame {0} from AVI file '{1}'", FrameIndex, Filename));
            // The decoded block is a BITMAPINFOHEADER followed directly by pixel data, so the
            // pixels begin header-size bytes past pFrame.
            IntPtr pData = (IntPtr)((long)pFrame + Marshal.SizeOf(m_VideoFormat));

            // The pixels stay valid only until the next AVIStreamGetFrame call on this stream, so
            // they are copied into a Bitmap of its own (Mono's libgdiplus also misreads a 24-bit
            // Bitmap made over outside memory, as it keeps 24-bit images in 32 bits).
            Bitmap bitmap = new Bitmap(m_VideoFormat.Width, m_VideoFormat.Height, m_VideoFormat.PixelFormat);
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, m_VideoFormat.Width, m_VideoFormat.Height),
                ImageLockMode.WriteOnly, m_VideoFormat.PixelFormat);
            byte[] pixels = new byte[m_VideoFormat.Stride * m_VideoFormat.Height];
            Marshal.Copy(pData, pixels, 0, pixels.Length);
            Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
            bitmap.UnlockBits(bitmapData);
            // AVI bitmaps are stored bottom-up. Rotating 180 degrees and flipping horizontally
            // amounts to a vertical flip, giving top-down rows.
            bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
            return bitmap;
        }

        /// <summary>
        /// Sets the current frame image while the Avi is writing.  This
        /// is an expensive operation.
        /// </summary>
        public void SetFrameBitmap(int FrameIndex, Bitmap Bitmap)
        {
            // Stays null if rotation or LockBits throws before a lock is taken.
            BitmapData bitmapData = null;
            try
            {
                // NOTE: bitmap dims are same as avi frame image dims.

                // AVI frames are upside down.
                Bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

                // Obtain bitmap data.
                bitmapData = Bitmap.LockBits(new Rectangle(0, 0, Width, Height),
                    ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

                // Write 1 frame.  Samples are not dropped because bitmap dims
                // will always match the bitmap info format dims.
                int sampleCount, bytesUsed;
                uint result = avifil32.AVIStreamWrite(m_pVideoStream, FrameIndex, 1,
                    bitmapData.Scan0, bitmapData.Stride * bitmapData.Height, 0, out sampleCount, out bytesUsed);
                if (0 != result)
                    throw new Exception(string.Format("Error writing frame {0} from AVI file '{1}'", FrameIndex, Filename));
            }
            catch (Exception)
            {
                // Write errors reach the caller, after the finally block below.
                throw;
            }
            finally
            {
                // Release resources.
                Bitmap.UnlockBits(bitmapData);
                Bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
            }
        }

        /// <summary>
        /// Gets the requested samples from the avi file.
        /// </summary>
        public Pcm GetAudioPcm(int AudioIndex, int AudioSamples)
        {
            // The buffer is sized from the requested sample count, and the returned Pcm always has
            // that full length.
            int bytes = m_AudioFormat.SamplesToSize(AudioSamples);
            IntPtr buffer = Marshal.AllocHGlobal(bytes);
            try
            {
                int sampleCount, bytesUsed;
                uint code;
                code = avifil32.AVIStreamRead(m_pAudioStream, AudioIndex, AudioSamples, buffer, bytes, out bytesUsed, out sampleCount);
                if (0 == code && AudioSamples != sampleCount)
                    code = avifil32.AVIStreamRead(m_pAudioStream, AudioIndex + 1, AudioSamples, buffer, bytes, out bytesUsed, out sampleCount);
                if (0 != code)
                    throw new Exception(string.Format("Error reading sample {0} to {1} from AVI file '{2}'", AudioIndex, AudioIndex + AudioSamples, Filename));

                // The Pcm takes the stream's own format; callers convert it to the target format
                // afterwards.
                Pcm pcm = new Pcm(m_AudioFormat, bytes);
                Marshal.Copy(buffer, pcm.Data, 0, bytes);
                return pcm;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Writes the audio samples at AudioIndex while the Avi is writing.
        /// </summary>
        public void SetAudioPcm(int AudioIndex, Pcm Pcm)
        {
            // Empty data returns before any allocation, so nothing is written to the stream and
            // the index does not move.
            if (0 == Pcm.Data.Length)
                return;

            int bytes = Pcm.Data.Length;
            // The sample count comes from the Pcm's own format, so the data must already be
            // converted to this stream's format.
            int samples = Pcm.Format.SizeToSamples(bytes);
            IntPtr buffer = Marshal.AllocHGlobal(bytes);
            try
            {
                Marshal.Copy(Pcm.Data, 0, buffer, bytes);
                Int32 sampleCount, bytesUsed;
                UInt32 code = avifil32.AVIStreamWrite(m_pAudioStream, AudioIndex, samples, buffer, bytes, 0,
                    out sampleCount, out bytesUsed);
                if (0 != code)
                    throw new Exception(string.Format("Error writing sample {0} to {1} from AVI file '{2}'", AudioIndex, AudioIndex + samples, Filename));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Appends this entire Avi with the visuals and sounds of Avi.  Returns the
        /// Duration of this.
        /// </summary>
        public double Append(Avi Avi)
        {
            return AppendVideoAudio(Avi, Avi);
        }

        /// <summary>
        /// Appends this Avi with a portion of the visuals and sounds of the
        /// Avi.  Returns the Duration of this.
        /// </summary>
        public double Append(Avi Avi,
            double StartTime, double EndTime)
        {
            return AppendVideoAudio(
                Avi, StartTime, EndTime,
                Avi, StartTime, EndTime);
        }

        /// <summary>
        /// Appends this Avi with the visuals of one Avi, and the sounds
        /// of another.
        /// Returns the Duration of this.
        /// </summary>
        public double AppendVideoAudio(Avi VideoAvi, Avi AudioAvi)
        {
            // A null Avi gets a zero-length range; the overload below then skips that track and
            // pads it instead.
            return AppendVideoAudio(VideoAvi, 0, VideoAvi != null ? VideoAvi.Duration : 0,
                AudioAvi, 0, AudioAvi != null ? AudioAvi.Duration : 0);
        }

        /// <summary>
        /// Appends this Avi with a portion of the visuals of one Avi, and
        /// a portion of the sounds of another.  Returns the Duration of this.
        /// </summary>
        public double AppendVideoAudio(
            Avi VideoAvi, double VideoStartTime, double VideoEndTime,
            Avi AudioAvi, double AudioStartTime, double AudioEndTime)
        {
            // A track is appended only when this file has that stream; a source track with no
            // matching stream here is ignored.
            if (VideoAvi != null && HasVideo)
                AppendVideoData(VideoAvi, VideoStartTime, VideoEndTime);
            if (AudioAvi != null && HasAudio)
                AppendAudioData(AudioAvi, AudioStartTime, AudioEndTime);

            // When both video and audio are present, pad with the difference
            // in lengths.
            if (HasVideo && HasAudio)
            {
                // FrameIndex and AudioIndex are the next write positions, so dividing by the rate
                // gives the time written so far.
                double videoDuration = FrameIndex / (double)Framerate; // exact image frame
                double audioDuration = AudioIndex / (double)SampleRate; // exact 16 bit sample
                double duration = Math.Max(videoDuration, audioDuration);
                // A null source pads with black frames. Otherwise the last source frame is
                // repeated to fill the gap.
                PadVideoData(Math.Max(0, (int)(duration * Framerate) - FrameIndex), VideoAvi);
                // Truncation to whole frames and samples can fall one short of the longer track,
                // so each pad is kept at zero or more. E.g. 3.25 s at 25 fps is 81 frames, and 81
                // at 25 fps is 3.24 s.
                PadAudioData(Math.Max(0, (int)(duration * SampleRate) - AudioIndex), AudioAvi);
                return duration;
            }

            if (HasVideo)
                return FrameIndex / (double)Framerate; // exact image frame
            if (HasAudio)
                return AudioIndex / (double)SampleRate; // exact 16 bit sample
            return 0;
        }

        #endregion
        #region Private Members

        string m_Filename;
        IntPtr m_pFile;
        avifil32.AVIFILEINFOW m_FileInfo;
        /// <summary>
        /// Indicates whether the create methods are to be called.
        /// </summary>
        bool m_Writing;

        #region Video Data

        /// <summary>
        /// Handle to the stream manipulated by AVIStreamSetFormat, AVIStreamRead,
        /// and AVIStreamWrite.
        /// </summary>
        IntPtr m_pVideoStream;

        /// <summary>
        /// Do not use this to transfer pixels. Use the manipulatable stream instead.
        /// </summary>
        IntPtr m_pCompressedVideoStream;

        /// <summary>
        /// Use this stream to transfer pixels.
        /// </summary>
        IntPtr m_pUncompressedVideoStream;

        avifil32.AVISTREAMINFOW m_VideoInfo;
        avifil32.BITMAPINFOHEADER m_VideoFormat;

        /// <summary>
        /// The index of the first available Frame.
        /// </summary>
        int m_FrameFirst;
        /// <summary>
        /// The number of available Frames.
        /// </summary>
        int m_FrameCount;

        #endregion
        #region Audio Data

        /// <summary>
        /// Handle to the stream manipulated by AVIStreamSetFormat,
        /// AVIStreamRead, and AVIStreamWrite.
        /// </summary>
        IntPtr m_pAudioStream;
        avifil32.AVISTREAMINFOW m_AudioInfo;
        avifil32.PCMWAVEFORMAT m_AudioFormat;

        /// <summary>
        /// The index of the first available Audio sample.
        /// </summary>
        int m_AudioFirst;
        /// <summary>
        /// The number of available Audio samples.
        /// </summary>
        int m_AudioCount;

        #endregion
        #region Other Data

        bool m_Disposed;

        /// <summary>
        /// Indicates whether the client requested to abort appending.
        /// </summary>
        Boolean ShouldAbort
        {
            // The handler is asked on every check, so it can cancel appending between any two
            // frames.
            get { return AppendAviAbort != null && AppendAviAbort(); }
        }
        #endregion
        #region Video Methods

        /// <summary>
        /// Closes the frame decoder when reading, or releases the created stream when writing.
        /// </summary>
        void ReleaseUncompressedVideoStream()
        {
            if (m_Writing)
                avifil32.AVIStreamRelease(m_pUncompressedVideoStream);
            else
                avifil32.AVIStreamGetFrameClose(m_pUncompressedVideoStream);
        }

        void ReadVideoFormat()
        {
            // Check whether file has video stream.  No exceptions are thrown
            // if the file does not have video stream.
            uint code = avifil32.AVIFileGetStream(m_pFile,
                out m_pCompressedVideoStream, avifil32.streamtypeVIDEO, 0);
            // A file with no video stream is accepted; HasVideo then stays false and later video
            // calls are skipped by Append.
            if (avifil32.AVIERR_NODATA == code)
                return;
            else if (0 != code)
                throw new Exception(string.Format("Error reading video stream in AVI file '{0}'", Filename));

            // Get stream info.
            code = avifil32.AVIStreamInfo(m_pCompressedVideoStream, out m_VideoInfo, Marshal.SizeOf(m_VideoInfo));
            if (0 != code)
                throw new Exception(string.Format("Error reading information from video stream in AVI file '{0}'", Filename));

            // Get format size.
            int formatSize;
            code = avifil32.AVIStreamReadFormat(m_pCompressedVideoStream, 0, IntPtr.Zero, out formatSize);
            if (0 != code)
                throw new Exception(string.Format("Error reading format size from video stream in AVI file '{0}'", Filename));
            // Only a bare BITMAPINFOHEADER format is accepted; formats with extra bytes, such as a
            // palette, are rejected here.
            if (Marshal.SizeOf(m_VideoFormat) != formatSize)
                throw new Exception(string.Format("Error checking format size from video stream in AVI file '{0}'", Filename));

            // Get format structure.
            IntPtr format = Marshal.AllocHGlobal(Marshal.SizeOf(m_VideoFormat));
            try
            {
                code = avifil32.AVIStreamReadFormat(m_pCompressedVideoStream, 0, format, out formatSize);
                if (0 != code)
                    throw new Exception(string.Format("Error reading format from video stream in AVI file '{0}'", Filename));

                m_VideoFormat = (avifil32.BITMAPINFOHEADER)Marshal.PtrToStructure(format, typeof(avifil32.BITMAPINFOHEADER));
            }
            finally
            {
                Marshal.FreeHGlobal(format);
            }

            // Store the codec as a string instead of a DWORD.
            m_VideoInfo.Codec = avifil32.FromFourCharacterCode(m_VideoFormat.biCompression);

            // AVIStreamGetFrame uncompresses into BI_RGB regardless of current format
            // of pavi, so write uncompressed video data.
            m_VideoFormat.biCompression = 0;
            m_VideoFormat.biSizeImage = (uint)(m_VideoFormat.biWidth * m_VideoFormat.biBitCount / 8 * m_VideoFormat.biHeight);
            m_pUncompressedVideoStream = avifil32.AVIStreamGetFrameOpen(m_pCompressedVideoStream,
                ref m_VideoFormat);
            if (IntPtr.Zero == m_pUncompressedVideoStream)
                throw new Exception(string.Format("Error reading compression from video stream in AVI file '{0}'", Filename));

            // Get frame indices.  Indices for the first and next are not the same always!
            m_pVideoStream = m_pUncompressedVideoStream;
            // Start and length come from the compressed stream; the decoder handle is not an AVI
            // stream.
            m_FrameFirst = avifil32.AVIStreamStart(m_pCompressedVideoStream);
            if (-1 == m_FrameFirst)
                throw new Exception(string.Format("Error reading start from video stream in AVI file '{0}'", Filename));
            m_FrameCount = avifil32.AVIStreamLength(m_pCompressedVideoStream);
            if (-1 == m_FrameCount)
                throw new Exception(string.Format("Error reading length from video stream in AVI file '{0}'", Filename));

            // Decodes the first frame at once, so an undecodable stream fails when the file is
            // opened.
            FrameIndex = FrameFirst;
        }

        void CreateVideoFormat(int Width, int Height, double Framerate,
            string Codec, int Quality)
        {
            m_VideoFormat.biSize = (uint)Marshal.SizeOf(m_VideoFormat);
            // 24-bit format, so every frame written must come from a 24bppRgb lock, as in
            // SetFrameBitmap.
            m_VideoFormat.biBitCount = 24; // no alpha blending
            m_VideoFormat.biCompression = 0; // BI_RGB
            m_VideoFormat.biWidth = Width;
            m_VideoFormat.biHeight = Height;
            m_VideoFormat.biPlanes = 1; // must be 1
            // Bytes per uncompressed frame, e.g. 640 × 480 × 24 / 8 = 921600.
            m_VideoFormat.biSizeImage = (uint)(m_VideoFormat.Width * m_VideoFormat.Height * m_VideoFormat.BitsPerPixel / 8);

            m_VideoInfo.fccType = avifil32.streamtypeVIDEO;
            m_VideoInfo.fccHandler = 0;
            m_VideoInfo.Framerate = Framerate;
            m_VideoInfo.dwSampleSize = m_VideoFormat.biSizeImage;
            m_VideoInfo.rect_left = 0;
            m_VideoInfo.rect_top = 0;
            m_VideoInfo.rect_right = (uint)m_VideoFormat.biWidth;
            m_VideoInfo.rect_bottom = (uint)m_VideoFormat.biHeight;

            m_VideoInfo.fccHandler = 0;
            // The uncompressed stream is created first. A compressed stream, when made, wraps it,
            // and writes go through the wrapper.
            if (0 != avifil32.AVIFileCreateStream(m_pFile, ref m_pUncompressedVideoStream, ref m_VideoInfo))
                throw new Exception(string.Format("Error writing video stream in AVI file '{0}'", Filename));

            if (0 < Codec.Length)
            {
                // Compress with the requested codec and quality.
                avifil32.AVICOMPRESSOPTIONS avico = new avifil32.AVICOMPRESSOPTIONS();
                avico.fccType = avifil32.streamtypeVIDEO;
                avico.Codec = Codec;
                avico.Quality = Quality;

                uint code = avifil32.AVIMakeCompressedStream(ref m_pCompressedVideoStream, m_pUncompressedVideoStream,
                    ref avico, IntPtr.Zero);
                if (0 != code)
                    throw new Exception(string.Format("Error compressing video stream in AVI file '{0}'", Filename));

                m_pVideoStream = m_pCompressedVideoStream;
            }
            else
                m_pVideoStream = m_pUncompressedVideoStream;

            // The format is set on the stream that receives writes, so with a codec it describes
            // the input to the compressor.
            if (0 != avifil32.AVIStreamSetFormat(m_pVideoStream, 0, ref m_VideoFormat, Marshal.SizeOf(m_VideoFormat)))
                throw new Exception(string.Format("Error writing format to video stream in AVI file '{0}'", Filename));

            // Output starts at frame 0. m_FrameCount grows with each append and pad, and
            // FrameIndex chases it.
            m_FrameFirst = 0;
            m_FrameCount = 0;
            m_FrameIndex = 0;
        }

        void AppendVideoData(Avi Avi, double SourceStartTime, double SourceEndTime)
        {
            // Abort appending if client is killing the thread.
            if (ShouldAbort)
                return;

            // Determine the frame rate ratio and frame range.
            double frameRateRatio = Avi.Framerate / Framerate;
            int sourceFrameFirst = Avi.m_VideoInfo.TimeToFrame(SourceStartTime);
            int sourceFrameLast = Avi.m_VideoInfo.TimeToFrame(SourceEndTime);

            // Calculate how much of the source data should be read from the file(s).
            // Avi 1 may not start with frame 0.  In this case pad
            // the start of Avi 1 with the difference in frame start offsets
            // to force the colors out of Avis 1 & 2 to mix together.
            int paddedVideoFrames = Math.Max(0, Avi.FrameFirst - sourceFrameFirst);
            // Clamping keeps reads inside FrameFirst to FrameFirst+FrameCount; a range fully
            // outside yields a count of zero or less.
            sourceFrameFirst = Math.Max(sourceFrameFirst, Avi.FrameFirst); // A1.FF <= X <= A1.FF+A1.FC
            sourceFrameLast = Math.Min(sourceFrameLast, Avi.FrameFirst + Avi.FrameCount); // A1.FF <= X <= A1.FF+A1.FC
            int sourceFrameCount = sourceFrameLast - sourceFrameFirst;

            // Calculate how much of the source data will be written to this avi file.
            if (Framerate == Avi.Framerate)
            {
                // Write all available samples.
                PadVideoData(paddedVideoFrames, Avi);
                // Output frames are added to the target count here; the loop below then fills
                // FrameIndex up to it.
                m_FrameCount += sourceFrameCount - paddedVideoFrames;
            }
            else
            {
                // Write a portion of the available samples.  Compare Avi 1 with Avi 2
                // to calculate how many Avi 1 samples must be written to hear all samples
                // of Avi 2.
                PadVideoData((int)(paddedVideoFrames / frameRateRatio), Avi);
                // At different rates the count is scaled to output frames, e.g. 100 source frames
                // at ratio 2 give 50 output frames.
                m_FrameCount += (int)((sourceFrameCount - paddedVideoFrames) / frameRateRatio);
            }

            // Transfer the data.
            int sourceFrame = 0;
            // Writing is driven by the gap between FrameIndex and FrameCount, not by the source
            // range itself.
            while (FrameIndex < FrameCount)
            {
                // Abort appending if client is killing the thread.
                if (ShouldAbort)
                    break;

                // Set the source frame.
                if (Framerate == Avi.Framerate)
                    Avi.FrameIndex = sourceFrameFirst + sourceFrame;
                else
                    Avi.FrameIndex = sourceFrameFirst + (int)(sourceFrame * frameRateRatio);

                // Scale the source frame to this frame.
                FrameBitmap = Avi.FrameBitmap;

                // Advance the source frame.
                ++sourceFrame;

                // Advance this frame.  This will fire a change event.
                ++FrameIndex;
            }
        }

        void PadVideoData(int Frames, Avi Avi)
        {
            // Abort appending if client is killing the thread.
            if (ShouldAbort)
                return;

            // Without a source, pad with black frames.
            if (null == Avi)
            {
                PadVideoData(Frames);
                return;
            }

            // Write all remaining frames.
            m_FrameCount += Frames;
            // A zero or negative Frames adds nothing, since FrameIndex already equals or passes
            // FrameCount.
            while (FrameIndex < FrameCount)
            {
                // Abort appending if client is killing the thread.
                if (ShouldAbort)
                    break;

                // Repeat the current source frame.
                Bitmap bitmap = Avi.FrameBitmap;
                FrameBitmap = bitmap;

                // Advance this frame.
                ++FrameIndex;
            }
        }

        /// <summary>
        /// Pads the avi with black frames.
        /// </summary>
        void PadVideoData(int Frames)
        {
            // Abort appending if client is killing the thread.
            if (ShouldAbort)
                return;

            // Write all remaining frames.
            m_FrameCount += Frames;

            // Use the same black bitmap for all SetFrameBitmap calls.
            Bitmap blackBitmap = new Bitmap(1, 1);
            while (FrameIndex < FrameCount)
            {
                // Abort appending if client is killing the thread.
                if (ShouldAbort)
                    break;

                FrameBitmap = blackBitmap;

                // Advance this frame.
                ++FrameIndex;
            }
            // Disposed here because FrameBitmap disposes only its own scaled copies, never this
            // bitmap.
            blackBitmap.Dispose();
        }

        #endregion
        #region Audio Methods

        void ReadAudioFormat()
        {
            // Get stream info.
            uint code = avifil32.AVIFileGetStream(m_pFile, out m_pAudioStream, avifil32.streamtypeAUDIO, 0);
            // A file without audio is accepted and HasAudio stays false.
            if (avifil32.AVIERR_NODATA == code)
                return;
            else if (0 != code)
                throw new Exception(string.Format("Error reading audio stream in AVI file '{0}'", Filename));
            code = avifil32.AVIStreamInfo(m_pAudioStream, out m_AudioInfo, Marshal.SizeOf(m_AudioInfo));
            if (0 != code)
                throw new Exception(string.Format("Error reading information from audio stream in AVI file '{0}'", Filename));

            // Get format size.
            Int32 formatSize;
            code = avifil32.AVIStreamReadFormat(m_pAudioStream, 0, IntPtr.Zero, out formatSize);
            if (0 != code)
                throw new Exception(string.Format("Error reading format size from audio stream in AVI file '{0}'", Filename));
            // Format blocks up to the PCMWAVEFORMAT size are accepted; a shorter one leaves the
            // rest of the structure filled from unread buffer bytes.
            if (Marshal.SizeOf(m_AudioFormat) < formatSize)
                throw new Exception(string.Format("Error checking format size from audio stream in AVI file '{0}'", Filename));

            // Get format structure.
            IntPtr format = Marshal.AllocHGlobal(Marshal.SizeOf(m_AudioFormat));
            try
            {
                code = avifil32.AVIStreamReadFormat(m_pAudioStream, 0, format, out formatSize);
                if (0 != code)
                    throw new Exception(string.Format("Error reading format from audio stream in AVI file '{0}'", Filename));

                m_AudioFormat = (avifil32.PCMWAVEFORMAT)Marshal.PtrToStructure(format, typeof(avifil32.PCMWAVEFORMAT));
            }
            finally
            {
                Marshal.FreeHGlobal(format);
            }

            // Get sample indices.
            m_AudioFirst = avifil32.AVIStreamStart(m_pAudioStream);
            if (-1 == m_AudioFirst)
                throw new Exception(string.Format("Error reading start from audio stream in AVI file '{0}'", Filename));
            m_AudioCount = avifil32.AVIStreamLength(m_pAudioStream);
            if (-1 == m_AudioCount)
                throw new Exception(string.Format("Error reading length from audio stream in AVI file '{0}'", Filename));

            // Reset the audio index.
            AudioIndex = 0;
        }

        void CreateAudioFormat(int SampleRate, int BitsPerSample, int NumberOfChannels)
        {
            // Sets the format members.
            m_AudioFormat.wFormatTag = avifil32.WAVE_FORMAT_PCM;
            m_AudioFormat.SampleRate = SampleRate;
            m_AudioFormat.BitsPerSample = BitsPerSample;
            m_AudioFormat.NumberOfChannels = NumberOfChannels;

            m_AudioInfo.fccType = avifil32.streamtypeAUDIO;
            // Stream rate over scale gives samples per second, e.g. 176400 bytes/s over a block of
            // 4 gives 44100.
            m_AudioInfo.dwScale = m_AudioFormat.nBlockAlign;
            m_AudioInfo.dwRate = m_AudioFormat.nAvgBytesPerSec;
            m_AudioInfo.dwSampleSize = m_AudioFormat.nBlockAlign;

            // Open the stream.
            if (0 != avifil32.AVIFileCreateStream(m_pFile, ref m_pAudioStream, ref m_AudioInfo))
                throw new Exception(string.Format("Error writing audio stream in AVI file '{0}'", Filename));
            if (0 != avifil32.AVIStreamSetFormat(m_pAudioStream, 0, ref m_AudioFormat, Marshal.SizeOf(m_AudioFormat)))
                throw new Exception(string.Format("Error writing format to audio stream in AVI file '{0}'", Filename));

            // Output audio starts at sample 0 and grows with each append and pad.
            m_AudioFirst = 0;
            m_AudioCount = 0;
            m_AudioIndex = 0;
        }

        void AppendAudioData(Avi Avi, double SourceStartTime, double SourceEndTime)
        {
            // Abort appending if client is killing the thread.
            if (ShouldAbort)
                return;

            // Determine the sample rate ratio and sample range.
            double sampleRateRatio = Avi.SampleRate / (double)SampleRate;
            int sourceSampleFirst = Avi.m_AudioFormat.DurationToSamples(SourceStartTime);
            int sourceSampleLast = Avi.m_AudioFormat.DurationToSamples(SourceEndTime);

            // Calculate how much of the source data should be read from the file(s).
            // Avi 1 may not start with sample 0.  In this case pad
            // the start of Avi 1 with the difference in sound start offsets
            // to force the sounds out of Avis 1 & 2 to mix together.
            int paddedAudioSamples = Math.Max(0, Avi.AudioFirst - sourceSampleFirst);
            sourceSampleFirst = Math.Max(sourceSampleFirst, Avi.AudioFirst); // A1.AF <= X <= A1.AF+A1.AC
            sourceSampleLast = Math.Min(sourceSampleLast, Avi.AudioFirst + Avi.AudioCount); // A1.AF <= X <= A1.AF+A1.AC
            int sourceSampleCount = sourceSampleLast - sourceSampleFirst;

            // Calculate how much of the source data will be written to this avi file.
            if (SampleRate == Avi.SampleRate)
            {
                // Write all available samples.
                PadAudioData(paddedAudioSamples, Avi);
            }
            else
            {
                // Write a portion of the available samples.  Compare Avi 1 with Avi 2
                // to calculate how many Avi 1 samples must be written to hear all samples
                // of Avi 2.
                PadAudioData((int)(paddedAudioSamples / sampleRateRatio), Avi);
            }

            // Transfer the data.
            // Read the audio from the source as much as possible.
            Pcm sourcePcm = Avi.GetAudioPcm(sourceSampleFirst, sourceSampleCount);
            // Reformat the audio to match the target.
            Pcm pcm = sourcePcm.ConvertSampleRate(SampleRate).ConvertBitsPerSamples(BitsPerSample).ConvertNumberOfChannels(NumberOfChannels);
            // Write the data.
            SetAudioPcm(AudioIndex, pcm);
            // Advance AFTER setting.
            int sampleLength = m_AudioFormat.SizeToSamples(pcm.Data.Length);
            AudioIndex += sampleLength;
            AudioCount += sampleLength;
        }

        /// <summary>
        /// The source is ignored; audio padding is always silence.
        /// </summary>
        void PadAudioData(int Samples, Avi Avi)
        {
            // Abort appending if client is killing the thread.
            if (ShouldAbort)
                return;

            PadAudioData(Samples);
        }

        void PadAudioData(int Samples)
        {
            // Abort appending if client is killing the thread.
            if (ShouldAbort)
                return;

            // A new Pcm has zeroed data, which is silence for signed 16-bit PCM. With zero samples
            // SetAudioPcm writes nothing.
            SetAudioPcm(m_AudioIndex, new Pcm(m_AudioFormat, m_AudioFormat.SamplesToSize(Samples)));
            // Advance AFTER setting.
            AudioCount += Samples;
            AudioIndex += Samples;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs once. From the finalizer only the native handles are released, and no managed
            // object is touched.
            if (!m_Disposed)
            {
                if (IntPtr.Zero != m_pAudioStream)
                    avifil32.AVIStreamRelease(m_pAudioStream);
                // Closes the frame decoder when reading, or releases the created stream when
                // writing, then releases the compressed stream.
                if (IntPtr.Zero != m_pUncompressedVideoStream)
                    ReleaseUncompressedVideoStream();
                if (IntPtr.Zero != m_pCompressedVideoStream)
                    avifil32.AVIStreamRelease(m_pCompressedVideoStream);
                if (IntPtr.Zero != m_pFile)
                {
                    avifil32.AVIFileRelease(m_pFile);
                    // Pairs with the AVIFileInit made when the file was opened or created.
                    avifil32.AVIFileExit();
                }
                m_pAudioStream = IntPtr.Zero;
                m_pUncompressedVideoStream = IntPtr.Zero;
                m_pCompressedVideoStream = IntPtr.Zero;
                m_pVideoStream = IntPtr.Zero;
                m_pFile = IntPtr.Zero;
            }
            m_Disposed = true;
        }

        ~Avi()
        {
            // Do not reclaim memory for managed members.
            // For safety, do reclaim stand-alone resources.
            Dispose(false);
        }

        #endregion

        #endregion
    }
}
