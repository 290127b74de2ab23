using System;
using DESCombineLib;
using System.Windows.Forms;

namespace VideoJoiner
{
	/// <summary>
	/// Receives sample callbacks from the combine graph, counting frames and bytes and updating the
	/// optional progress controls.
	/// </summary>
	public class Callback : IDESCombineCB
	{
		private int m_FrameCount;
		private Int64 m_TotBytes;
		private DateTime m_StartTime;
		private double m_LastSampleTime;
		private bool m_KeepTime;

		// Interface
		private TextBox m_tbBytes;
		private TextBox m_tbMediaTime;
		private TextBox m_tbElapsedTime;
		private OwnerProgress m_pb;
		private VideoRenderingPanel m_OutputVideo;

		/// <summary>
		/// Simple Constructor
		/// </summary>
		/// <param name="tbBytes"> Total Byte box</param>
		public Callback(TextBox tbBytes)
		{
			this.m_FrameCount = 0;
			this.m_TotBytes = 0;
			this.m_KeepTime = false;
			// Keep handles so we can write output 

			this.m_tbBytes = tbBytes;
			this.m_tbMediaTime = null;
			this.m_tbElapsedTime = null;
			this.m_pb = null;
			m_OutputVideo = null;

		}

		/// <summary>
		/// Constructor with interface for progress bar
		/// </summary>
		public Callback(TextBox tbBytes, TextBox tbMediaTime, TextBox tbElapsedTime, OwnerProgress pb, VideoRenderingPanel outputVideo)
		{
			this.m_FrameCount = 0;
			this.m_TotBytes = 0;
			this.m_KeepTime = false;
			// Keep handles so we can write output 


			this.m_tbBytes = tbBytes;
			this.m_tbMediaTime = tbMediaTime;
			this.m_tbElapsedTime = tbElapsedTime;
			this.m_pb = pb;
			this.m_OutputVideo = outputVideo;
		}

		/// <summary>
		/// Runs on the finalizer thread, so the final totals are posted to the UI thread when a
		/// handle requires it.
		/// </summary>
		~Callback()
		{
			if (this.m_tbBytes.IsDisposed)
			{
				return;
			}
			try
			{
				if (this.m_tbBytes.InvokeRequired)
				{
					this.m_tbBytes.BeginInvoke((MethodInvoker)(() => SetFinalValues()));
				}
				else
				{
					SetFinalValues();
				}
			}
			catch (InvalidOperationException)
			{
			}
		}

		private void SetFinalValues()
		{
			if (this.m_tbBytes.IsDisposed)
			{
				return;
			}
			this.m_tbBytes.Text = this.m_TotBytes.ToString();
			if (this.m_tbMediaTime != null)
			{
				this.m_tbMediaTime.Text = this.m_LastSampleTime.ToString("0.00");
				this.m_tbElapsedTime.Text = (DateTime.Now - this.m_StartTime).ToString();
				// Ensure the progress bar is at 100%
				this.m_pb.Value = this.m_pb.Maximum;
			}
		}

		/// <summary>
		/// If you call this the callback will try to keep the playback rate of
		/// the original sources
		/// </summary>
		public void KeepTime()
		{
			this.m_KeepTime = true;
		}

		public int BufferCB(String sFilename, Double SampleTime, IntPtr pBuffer, int BufferLen)
		{
			// doing things this way deprives us of the capability to connect a system media control
			// to the filter and as such, causes filter state tests to fail.
			// to enable such things, we would post in a sleep message and give the capability
			// to the main thread rather than the data thread.

			{
				// The clock starts at the first processed sample, so elapsed time excludes graph
				// setup.
				if (this.m_FrameCount == 0 && this.m_tbMediaTime != null)
				{
					this.m_StartTime = DateTime.Now;
				}

				if (m_KeepTime == true && this.m_tbMediaTime != null)
				{
					TimeSpan ElapsedTime = (DateTime.Now - this.m_StartTime);

					// With KeepTime on, the thread sleeps until wall time catches up with the
					// sample time; e.g. a sample at 2.5 s after 2.1 s elapsed sleeps 400 ms.
					int iDelta = (int)((SampleTime - ElapsedTime.TotalSeconds) * 1000);

					if (iDelta > 0)
					{
						System.Threading.Thread.Sleep(iDelta);
					}
				}

				this.m_FrameCount++;
				this.m_TotBytes += BufferLen;
				// Controls refresh every 15th sample only, to keep UI updates infrequent.
				if (this.m_FrameCount % 15 == 0)
				{
					Int64 totBytes = this.m_TotBytes;
					MethodInvoker update = () =>
					{
						this.m_tbBytes.Text = totBytes.ToString();

						if (this.m_tbMediaTime != null)
						{
							// Tenths of a second, matching the Maximum set from MediaLength /
							// 1,000,000 in the panel.
							this.m_pb.Value = (int)(SampleTime * 10);

							this.m_tbMediaTime.Text = SampleTime.ToString("0.00");
							this.m_tbElapsedTime.Text = (DateTime.Now - this.m_StartTime).ToString();

						}
					};
					if (this.m_tbBytes.InvokeRequired)
					{
						this.m_tbBytes.BeginInvoke(update);
					}
					else
					{
						update();
					}
				}
				m_LastSampleTime = SampleTime;
			}

			return 0;
		}
		public void SampleCB(IntPtr Data, int DataSize)
		{
			if (this.m_OutputVideo != null)
			{
				m_OutputVideo.SetImage(Data, DataSize);
			}
		}
	}
}
