/*
 * Lets the user pick a video compressor, join every video held by the parent window into one AVI
 * file, and watch progress while it renders. On load it fills the codec list from the system's
 * video compressors, preselects the one matching the first video, shows the summed duration and
 * sets the button images. Generate builds a DESCombine from the first video's frame rate and size,
 * adds each source in order, and starts rendering with two Callback sinks. The video sink feeds
 * the progress boxes, the progress bar and SetImage. videoJoiner is the shared render state:
 * Cancel, control removal, StopRendering and the finalizer each cancel it when it is set, and
 * Completed disposes and clears it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DirectShowLib;
using DESCombineLib;

namespace VideoJoiner
{
	/// <summary> Summary description for VideoRenderingPanel.</summary>
	public class VideoRenderingPanel : UserControl
	{
		#region Windows API
		/// <summary>
		/// RtlMoveMemory copies Length bytes; SetImage uses it to move one bitmap row at a time.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = false)]
		public static extern void CopyMemory(IntPtr Destination, IntPtr Source, 
			int Length);
		#endregion

		/// <summary>
		/// Lets GetSelectedCodecInformation call itself again through Control.Invoke when it runs
		/// off the UI thread.
		/// </summary>
		private delegate CodecInformation GetSelectedCodecInformationCallback();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private PictureBox pictureBox1;
		private OwnerButton btnPrevious;
		private TextBox textBox2;
		private TextBox tbElapsed;
		private TextBox tbTime;
		private TextBox textBox1;
		private TextBox tbVideo;
		private System.Windows.Forms.Label label3;
		private OwnerProgress progressBar1;
		private OwnerButton btnCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboAvailableCodecs;
		private OwnerButton btnGenerateVideo;

		/// <summary>
		/// Saved from the first video when Generate is clicked; SetImage sizes its preview bitmap
		/// from them, so they must be set before frames arrive.
		/// </summary>
		private int VideoWidth;
		private int VideoHeight;
		private string videoFilename;
		private DESCombine videoJoiner;

		/// <summary>
		/// Counts every frame passed to SetImage and is never reset, so the one-in-25 sampling
		/// carries on across renders.
		/// </summary>
		private int FrameNumber;

		public VideoRenderingPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		~VideoRenderingPanel()
		{
			if (videoJoiner != null)
			{
				videoJoiner.Cancel();
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException if the panel is hosted by a parent of a different
		/// type.
		/// </summary>
		private VideoJoinerThing ParentWindow { get { return (VideoJoinerThing)Parent; } }

		private void InitializeCodecs()
		{
			DsDevice[] devices = DsDevice.GetDevicesOfCat(FilterCategory.VideoCompressorCategory);
			for (int i = 0; i < devices.Length; i++)
			{
				// The H263 codec has problems with DES, so we do not use it.

				// Device Path Example
				// @device:sw:{33D9A762-90C8-11D0-BD43-00A0C911CE86}\wmm2filter
				// Device Path Example 2
				// @device:cm:{33D9A761-90C8-11D0-BD43-00A0C911CE86}\H263 Encoder Video-Codec@msh263.dll@H263

				string DevicePath = devices[i].DevicePath;
				// Only paths whose fifth-from-last character is a backslash are kept, so the last
				// four characters form the short codec name; a path ending in \abcd gives "abcd".
				if (DevicePath[DevicePath.Length - 5] == '\\') // Looking for X on \Codec X.ffl
				{
					string codec = DevicePath.Substring(DevicePath.Length - 4).ToLower();
					if (codec != "m263" && codec != "m261")
					{
						CodecInformation ci = new CodecInformation();
						ci.DirectShowDevice = devices[i];
						comboAvailableCodecs.Items.Add(ci);
					}
				}
			}

			SelectInitialCodec();
		}

		private void SelectInitialCodec()
		{
			// Get the codec of the input video 
			VideoInformation vi = (VideoInformation)ParentWindow.Videos[0];

			for (int i = 0; i < comboAvailableCodecs.Items.Count; i++)
			{
				CodecInformation ci = (CodecInformation)comboAvailableCodecs.Items[i];
				// Takes the same four-character suffix as InitializeCodecs and compares it
				// case-insensitively with the first video's codec, so the output defaults to the
				// source's compression.
				string codec = ci.DirectShowDevice.DevicePath.Substring(ci.DirectShowDevice.DevicePath.Length - 4);
				
				if (codec.ToLower() == vi.AviFile.Codec.ToLower())
				{
					comboAvailableCodecs.SelectedIndex = i;
					return;
				}
			}

			// No codec or none required select first (uncompressed)
			comboAvailableCodecs.SelectedIndex = 0;
		}

		private CodecInformation GetSelectedCodecInformation()
		{
			if (this.comboAvailableCodecs.InvokeRequired)
			{
				GetSelectedCodecInformationCallback d = new GetSelectedCodecInformationCallback(GetSelectedCodecInformation);
				// Invoke blocks until the UI thread has read SelectedItem, so the caller gets the
				// actual value back.
				return (CodecInformation)this.Invoke(d);
			}
			return (CodecInformation)this.comboAvailableCodecs.SelectedItem;
		}

		private void VideoRenderingPanel_Load(object sender, EventArgs e)
		{
			this.comboAvailableCodecs.Items.Clear();
			this.InitializeCodecs();
			double duration = 0;
			
			for(int i = 0; i < ParentWindow.Videos.Count; i++)
			{
				VideoInformation vi = (VideoInformation)ParentWindow.Videos[i];
				duration += vi.AviFile.Duration;
			}
			
			// Durations of all sources are summed first; 3725.5 seconds gives Hours 1, Minutes 2,
			// Seconds 5 and Milliseconds 500, shown as 1:02:05.500.
			TimeSpan total = TimeSpan.FromSeconds(duration);
			
			this.label3.Text = string.Format("{0:D}:{1:D2}:{2:D2}.{3:D3}", total.Hours, total.Minutes, total.Seconds, total.Milliseconds);
			this.btnCancel.BaseImage = Resources.joiner_smallButton_cancel;
			this.btnCancel.HighlightImage = Resources.joiner_smallButton_cancel_overState;
			this.btnCancel.PressedImage = Resources.joiner_smallButton_cancel_downState;
			this.btnCancel.DisabledImage = Resources.joiner_smallButton_cancel_inactiveState;
			this.btnGenerateVideo.BaseImage = Resources.joiner_smallButton_joinVideos;
			this.btnGenerateVideo.HighlightImage = Resources.joiner_smallButton_joinVideos_overState;
			this.btnGenerateVideo.PressedImage = Resources.joiner_smallButton_joinVideos_downState;
			this.btnGenerateVideo.DisabledImage = Resources.joiner_smallButton_joinVideos_inactiveState;
			this.btnPrevious.BaseImage = Resources.joiner_smallButton_previous;
			this.btnPrevious.HighlightImage = Resources.joiner_smallButton_previous_overState;
			this.btnPrevious.PressedImage = Resources.joiner_smallButton_previous_downState;
			this.btnPrevious.DisabledImage = Resources.joiner_smallButton_previous_inactiveState;
		}



		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnPrevious = new VideoJoiner.OwnerButton();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.tbElapsed = new System.Windows.Forms.TextBox();
            this.tbTime = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.tbVideo = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.progressBar1 = new VideoJoiner.OwnerProgress();
            this.btnCancel = new VideoJoiner.OwnerButton();
            this.label1 = new System.Windows.Forms.Label();
            this.comboAvailableCodecs = new System.Windows.Forms.ComboBox();
            this.btnGenerateVideo = new VideoJoiner.OwnerButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Black;
            this.pictureBox1.Location = new System.Drawing.Point(9, 40);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(302, 208);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
            // 
            // btnPrevious
            // 
            this.btnPrevious.Location = new System.Drawing.Point(9, 288);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(64, 24);
            this.btnPrevious.TabIndex = 26;
            this.btnPrevious.Text = "Previous Screen";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(7, 183);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(131, 20);
            this.textBox2.TabIndex = 25;
            this.textBox2.Visible = false;
            // 
            // tbElapsed
            // 
            this.tbElapsed.Location = new System.Drawing.Point(182, 183);
            this.tbElapsed.Name = "tbElapsed";
            this.tbElapsed.Size = new System.Drawing.Size(131, 20);
            this.tbElapsed.TabIndex = 24;
            this.tbElapsed.Visible = false;
            // 
            // tbTime
            // 
            this.tbTime.Location = new System.Drawing.Point(7, 157);
            this.tbTime.Name = "tbTime";
            this.tbTime.Size = new System.Drawing.Size(306, 20);
            this.tbTime.TabIndex = 23;
            this.tbTime.Visible = false;
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(7, 131);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(306, 20);
            this.textBox1.TabIndex = 22;
            this.textBox1.Visible = false;
            // 
            // tbVideo
            // 
            this.tbVideo.Location = new System.Drawing.Point(7, 105);
            this.tbVideo.Name = "tbVideo";
            this.tbVideo.Size = new System.Drawing.Size(306, 20);
            this.tbVideo.TabIndex = 21;
            this.tbVideo.Visible = false;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(196, 256);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(117, 13);
            this.label3.TabIndex = 20;
            this.label3.Text = "label3";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // progressBar1
            // 
            this.progressBar1.ForeColor = System.Drawing.Color.Black;
            this.progressBar1.Location = new System.Drawing.Point(9, 272);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(1);
            this.progressBar1.Maximum = 0;
            this.progressBar1.Minimum = 0;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(302, 8);
            this.progressBar1.Step = 1;
            this.progressBar1.TabIndex = 17;
            this.progressBar1.Value = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.Enabled = false;
            this.btnCancel.Location = new System.Drawing.Point(249, 288);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(64, 24);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 15;
            this.label1.Text = "Codec";
            // 
            // comboAvailableCodecs
            // 
            this.comboAvailableCodecs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAvailableCodecs.FormattingEnabled = true;
            this.comboAvailableCodecs.Location = new System.Drawing.Point(58, 8);
            this.comboAvailableCodecs.Name = "comboAvailableCodecs";
            this.comboAvailableCodecs.Size = new System.Drawing.Size(255, 21);
            this.comboAvailableCodecs.TabIndex = 14;
            // 
            // btnGenerateVideo
            // 
            this.btnGenerateVideo.Location = new System.Drawing.Point(177, 288);
            this.btnGenerateVideo.Name = "btnGenerateVideo";
            this.btnGenerateVideo.Size = new System.Drawing.Size(64, 24);
            this.btnGenerateVideo.TabIndex = 13;
            this.btnGenerateVideo.Text = "Generate";
            this.btnGenerateVideo.UseVisualStyleBackColor = true;
            this.btnGenerateVideo.Click += new System.EventHandler(this.btnGenerateVideo_Click);
            // 
            // VideoRenderingPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btnPrevious);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.tbElapsed);
            this.Controls.Add(this.tbTime);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.tbVideo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboAvailableCodecs);
            this.Controls.Add(this.btnGenerateVideo);
            this.Name = "VideoRenderingPanel";
            this.Size = new System.Drawing.Size(320, 320);
            this.Load += new System.EventHandler(this.VideoRenderingPanel_Load);
            this.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.VideoRenderingPanel_ControlRemoved);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		private void btnGenerateVideo_Click(object sender, EventArgs e)
		{
			SaveFileDialog saveFileDialog1 = new SaveFileDialog();

			saveFileDialog1.Filter = "Avi files (*.avi)|*.avi|All files (*.*)|*.*";
			saveFileDialog1.RestoreDirectory = true;
			saveFileDialog1.OverwritePrompt = true;
			if(saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				VideoInformation vi = (VideoInformation)ParentWindow.Videos[0];
			

				videoFilename = saveFileDialog1.FileName;
			
				// Delete file if it already exists
				if (System.IO.File.Exists(videoFilename))
				{
					// The file is removed up front because OverwritePrompt has already asked the
					// user to confirm replacing it.
					System.IO.File.Delete(videoFilename);
				}

				// The video sink is given this panel so its SampleCB reaches SetImage; the audio
				// sink only reports a byte count into a hidden text box.
				Callback DataSink = new Callback(tbVideo, tbTime, tbElapsed, progressBar1, this);
				Callback AudioSink = new Callback(textBox1);
				
				// Output frame rate and dimensions come from the first video only, and the other
				// sources are joined into that format.
				videoJoiner = new DESCombine(vi.AviFile.Framerate, 24, vi.AviFile.Width, vi.AviFile.Height);
				
				// Store the video width and height for rendering the thumbnails later
				VideoWidth = vi.AviFile.Width;
				VideoHeight = vi.AviFile.Height;
				
				for(int i = 0; i < ParentWindow.Videos.Count; i++)
				{
					VideoInformation video = (VideoInformation)ParentWindow.Videos[i];
					
					// Sources with audio go through AddAVFile and silent ones through
					// AddVideoFile, each appended in list order.
					if (video.AviFile.HasAudio)
					{
						videoJoiner.AddAVFile(video.FullFilename, 0, -1, videoJoiner.MaxLength);
					}
					else
					{
						videoJoiner.AddVideoFile(video.FullFilename, 0, -1, videoJoiner.MaxLength);
					}
				}

				try
				{
					CodecInformation ci = (CodecInformation)comboAvailableCodecs.SelectedItem;
					Guid baseGuid = typeof(IBaseFilter).GUID;
					object source;
					// Binds the selected device's moniker to an IBaseFilter, which RenderToAVI
					// uses as the video compressor; if the object is not a filter, vidComp is
					// null.
					ci.DirectShowDevice.Mon.BindToObject(null, null, ref baseGuid, out source);
					IBaseFilter vidComp = source as IBaseFilter;

					videoJoiner.RenderToAVI(videoFilename, vidComp, null, DataSink, AudioSink);
					
					videoJoiner.Completed += new EventHandler(Completed);
					videoJoiner.FileCompleted += new EventHandler(FileCompleted);

					// Start generating the video output
					videoJoiner.StartRendering();

					// The callback sets Value to SampleTime times ten, so Maximum must use the
					// same scale; MediaLength 300,000,000 gives Maximum 300 and Step 15.
					progressBar1.Maximum = (int)(videoJoiner.MediaLength / 1000000);
					progressBar1.Step = progressBar1.Maximum/20;
					progressBar1.Value = 0; // Force a reset 
					progressBar1.Reset();

					SetRenderingStatus(true);
				}
				catch (Exception )
				{
					// A failure before SetRenderingStatus leaves the buttons idle, and clearing
					// videoJoiner makes the cancel paths do nothing.
					MessageBox.Show("An Error occured trying to create the video.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					videoJoiner = null;
				}
			}

		}

		private void btnPrevious_Click(object sender, EventArgs e)
		{
			ParentWindow.RemoveGenerator(this);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (videoJoiner != null)
			{
				videoJoiner.Cancel();
			}
		}

		private void VideoRenderingPanel_ControlRemoved(object sender, ControlEventArgs e)
		{
			if (videoJoiner != null)
			{
				videoJoiner.Cancel();
			}
		}

		private void ShowCompletedMessage()
		{
			if (this.InvokeRequired)
			{
				// Posts back through btnCancel so the message box opens on the UI thread and not
				// on the thread that raised Completed.
				this.btnCancel.BeginInvoke((MethodInvoker)(() => ShowCompletedMessage()));
				return;
			}
			
			MessageBox.Show("Your video file is now ready.", "Joining Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		void Completed(Object o, EventArgs e)
		{
			videoJoiner.Dispose();
			videoJoiner = null;

			// After videoJoiner is released, this lets unreferenced Callback sinks run their
			// finalizers, which post the final byte totals and times and fill the progress bar.
			GC.Collect();
			GC.WaitForPendingFinalizers();

			ShowCompletedMessage();
			
			SetRenderingStatus(false);
		}
		
		void FileCompleted(Object o, EventArgs e)
		{

		}

		#region Callback

		public void SetImage(IntPtr ptr, int Size)
		{
			if (this.pictureBox1.InvokeRequired)
			{
				this.btnCancel.BeginInvoke((MethodInvoker)(() => SetImage(ptr, Size)));
				return;
			}

			FrameNumber++;

			// Only frames 1, 26, 51 and so on are drawn, one in every 25, which limits bitmap work
			// on the UI thread.
			if (FrameNumber % 25 != 1)
			{
				return;
			}

			// Convert the raw data to an image and load it into the picture box.

			Bitmap bmp = new Bitmap(VideoWidth, VideoHeight);

			System.Drawing.Imaging.BitmapData dst = bmp.LockBits(new Rectangle(0, 0, VideoWidth, VideoHeight), 
				System.Drawing.Imaging.ImageLockMode.ReadWrite, 
				System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			
			IntPtr bitmapRow = dst.Scan0;
			// Rows are read from the source's last row upward while the bitmap fills top down,
			// flipping the frame vertically, and each copy is dst.Stride bytes; at height 240,
			// bitmap row 0 comes from ptr plus 239 strides.
			IntPtr frameRow = (IntPtr)((long)ptr + dst.Stride * (VideoHeight - 1));

			
			for (int i = 0; i < VideoHeight; i++)
			{
				CopyMemory(bitmapRow, frameRow, dst.Stride);
				frameRow = (IntPtr)((long)frameRow - dst.Stride);
				bitmapRow = (IntPtr)((long)bitmapRow + dst.Stride);
			}

			bmp.UnlockBits(dst);

			
			this.pictureBox1.Image = bmp;

		}
		#endregion

		private void SetRenderingStatus(bool isRendering)
		{
			if (this.btnCancel.InvokeRequired)
			{
				this.btnCancel.BeginInvoke((MethodInvoker)(() => SetRenderingStatus(isRendering)));
				return;
			}
		
			// While rendering, only Cancel is enabled; afterwards Cancel is disabled and the other
			// controls come back.
			this.btnCancel.Enabled = isRendering;
			this.btnPrevious.Enabled = !isRendering;
			this.btnGenerateVideo.Enabled = !isRendering;
			this.comboAvailableCodecs.Enabled = !isRendering;
		}

		public void StopRendering()
		{
			if (videoJoiner != null)
			{
				videoJoiner.Cancel();
			}
		}

	}

	class CodecInformation
	{
		public DsDevice DirectShowDevice;

		/// <summary>
		/// The combo box displays this text, so each entry shows the device name, or None when no
		/// device is set.
		/// </summary>
		public override string ToString()
		{
			if (DirectShowDevice != null)
			{
				return this.DirectShowDevice.Name;
			}
			
			return "None";
		}
	}
}
