/*
 * Wraps one engine sound as a bindable view-model object whose label, duration, volume, playback
 * state and current time are NotifyMember-backed properties. Play and Stop commands are enabled
 * according to IsPlaying. Volume edits and play or stop requests reach ApiManager only while it is
 * initialised. Waveform data is requested the first time either waveform property is read, and
 * SetWaveData turns 16-bit samples into two PointCollections. Each instance joins the static
 * AllSounds list on construction, and on its first disposal it leaves that list and has the sound
 * uncached.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Media
{
	[System.Diagnostics.DebuggerDisplay("Label = {Label}, ID = {ID}")]
	public class Sound : BaseNotify, IDisposable
	{
		/// <summary>
		/// Every constructed Sound is added here, and Dispose removes it.
		/// </summary>
		public static WeakList<Sound> AllSounds { get; private set; }
		
		static Sound()
		{
			AllSounds = new WeakList<Sound>();
		}
		
		/// <summary>
		/// Handlers are attached only after every member has its initial value, so constructing a
		/// Sound never pushes its starting volume back through ApiManager.
		/// </summary>
		public Sound(string id, string label, string location, TimeSpan duration, double volume)
		{
			ID = id;
			Location = location;

			m_Label = new NotifyMember<string>(this, "Label", label);
			m_Duration = new NotifyMember<TimeSpan>(this, "Duration", duration);
			Icon = "/Resources/ActorTypes/Audio.png";
			m_Volume = new NotifyMember<double>(this, "Volume", volume);
			m_IsPlaying = new NotifyMember<bool>(this, "IsPlaying", false);
			m_CurrentTime = new NotifyMember<TimeSpan>(this, "CurrentTime", default(TimeSpan));

			// Each command's can-execute predicate reads IsPlaying, so only one of Play and Stop
			// is enabled at a time; IsPlaying_Changed re-queries both.
			PlayCommand = new DelegateCommand(Play, () => !IsPlaying);
			StopCommand = new DelegateCommand(Stop, () => IsPlaying);
			
			AllSounds.Add(this);
			
			m_Volume.Changed += Volume_Changed;
			m_IsPlaying.Changed += IsPlaying_Changed;
		}
		
		/// <summary>
		/// Runs the same cleanup as Dispose, because Dispose(bool) does not branch on its argument.
		/// </summary>
		~Sound()
		{
			Dispose(false);
		}
		
		public bool IsDisposed
		{
			get;
			private set;
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public DelegateCommand PlayCommand
		{
			get;
			private set;
		}
		
		public DelegateCommand StopCommand
		{
			get;
			private set;
		}
		
		public string ID
		{
			get;
			private set;
		}

		public string Location
		{
			get;
			private set;
		}

		public string Label
		{
			get { return m_Label.Value; }
			set { m_Label.Value = value; }
		}

		private NotifyMember<string> m_Label;

		public string Icon
		{
			get;
			set;
		}
		
		public TimeSpan Duration
		{
			get { return m_Duration.Value; }
			set { m_Duration.Value = value; }
		}

		private NotifyMember<TimeSpan> m_Duration;
		
		public double Volume
		{
			get { return m_Volume.Value; }
			set { m_Volume.Value = value; }
		}

		private NotifyMember<double> m_Volume;

		public bool IsPlaying
		{
			get { return m_IsPlaying.Value; }
			set { m_IsPlaying.Value = value; }
		}

		private NotifyMember<bool> m_IsPlaying;

		public TimeSpan CurrentTime
		{
			get { return m_CurrentTime.Value; }
			set { m_CurrentTime.Value = value; }
		}

		private NotifyMember<TimeSpan> m_CurrentTime;

		/// <summary>
		/// The getter starts the wave-data request, and the private setter, called from
		/// SetWaveData, raises the change notification that makes the outline appear.
		/// </summary>
		public PointCollection WaveformPoints
		{
			private set
			{
				m_WaveformPoints = value;
				NotifyChanged("WaveformPoints");
			}

			get
			{
				// A read before ApiManager is initialised returns null without marking the
				// request, so a later read can still trigger it.
				if (m_WaveformPoints == null && !m_IsWaveformRequested && ApiManager.IsInitialised)
				{
					m_IsWaveformRequested = true;
					ApiManager.RequestSoundWaveData(ID);
				}
				
				return m_WaveformPoints;
			}
		}

		private PointCollection m_WaveformPoints;

		public PointCollection WaveformPointsSimple
		{
			private set
			{
				m_WaveformPointsSimple = value;
				NotifyChanged("WaveformPointsSimple");
			}

			get
			{
				// Shares m_IsWaveformRequested with WaveformPoints, so reading both properties
				// sends only one request per Sound.
				if (m_WaveformPointsSimple == null && !m_IsWaveformRequested && ApiManager.IsInitialised)
				{
					m_IsWaveformRequested = true;
					ApiManager.RequestSoundWaveData(ID);
				}
				
				return m_WaveformPointsSimple;
			}
		}

		private PointCollection m_WaveformPointsSimple;
		private bool m_IsWaveformRequested;
		
		/// <summary>
		/// Normalised lowest and highest sample of one bucket, each roughly in the range -1 to 1.
		/// </summary>
		private struct Level
		{
			public double Minimum;
			public double Maximum;
		}

		/// <summary>
		/// Only asks ApiManager to preview the sound; IsPlaying is not changed here.
		/// </summary>
		public void Play()
		{
			if (ApiManager.IsInitialised)
				ApiManager.PreviewSound(ID);
		}

		public void Stop()
		{
			if (IsPlaying && ApiManager.IsInitialised)
				ApiManager.StopSound();
		}

		/// <summary>
		/// The detailed outline gets 60 points per whole second and the simple one always gets 400.
		/// For example 441000 with sampleRate 44100 and 2 channels gives 5 seconds and 300 points;
		/// anything under one second still gets 60 points.
		/// </summary>
		public void SetWaveData(int numChannels, int sampleRate, nint pData, int dataSize)
		{
			if (pData != IntPtr.Zero)
			{
				int seconds = dataSize / sampleRate / numChannels;
				int numPoints = (seconds > 0 ? seconds : 1) * 60;

				WaveformPoints = GeneratePointsFromWaveData(numPoints, numChannels, sampleRate, pData, dataSize);
				WaveformPointsSimple = GeneratePointsFromWaveData(400, numChannels, sampleRate, pData, dataSize);
			}
		}

		/// <summary>
		/// Splits the samples into outputLength buckets of numSamples / outputLength samples each
		/// and records every bucket's min and max. With 1000 samples and 400 buckets the step is
		/// 2.5, so bucket 0 reads samples 0 to 2 and bucket 1 reads 2 to 4. Bucket edges can share
		/// a sample because k starts at the truncated index.
		/// </summary>
		private unsafe Level[] GetWaveformLevels(int outputLength, int numChannels, int sampleRate, nint pData, int numSamples)
		{
			Level[] levels = new Level[outputLength];

			short* p = (short*)(IntPtr)pData;
			double j = (float)numSamples / (float)outputLength;
			double index = 0;

			for (int i = 0; i < outputLength; i++)
			{
				// Start values sit at the opposite ends of the 16-bit range so the first sample
				// replaces both. A bucket that reads no samples keeps them, giving Minimum 1.0 and
				// Maximum just below -1.0.
				short minval = 32767;
				short maxval = -32768;

				for (int k = (int)index; k < (index + j) && k < numSamples; k++)
				{
					short val = p[k];

					minval = Math.Min(minval, val);
					maxval = Math.Max(maxval, val);
				}

				levels[i].Minimum = minval / 32767.0;
				levels[i].Maximum = maxval / 32767.0;

				index += j;
			}

			return levels;
		}

		/// <summary>
		/// Traces the maxima left to right and then the minima right to left, producing 2 ×
		/// numPoints points that outline the waveform as one closed shape. X is the bucket index
		/// and Y the normalised level.
		/// </summary>
		public PointCollection GeneratePointsFromWaveData(int numPoints, int numChannels, int sampleRate, nint pData, int numSamples)
		{
			Level[] levels = GetWaveformLevels(numPoints, numChannels, sampleRate, pData, numSamples);
			PointCollection points = new PointCollection();

			for (int i = 0; i < levels.Length; i++)
				points.Add(new Point(i, levels[i].Maximum));

			for (int i = levels.Length - 1; i >= 0; i--)
				points.Add(new Point(i, levels[i].Minimum));

			return points;
		}

		public override string ToString()
		{
			return Label;
		}

		/// <summary>
		/// The first call does the cleanup, and every later call only sets IsDisposed again. The
		/// sound is uncached only when ApiManager is initialised and ID is not null or empty.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!IsDisposed)
			{
				AllSounds.Remove(this);
				
				if (ApiManager.IsInitialised && !String.IsNullOrEmpty(ID))
					ApiManager.UncacheSound(ID);
			}
			
			IsDisposed = true;
		}
		
		/// <summary>
		/// The push is skipped while ApiManager.IsInHandler is true, so a volume set from inside an
		/// ApiManager handler is not sent straight back to it.
		/// </summary>
		private void Volume_Changed(object sender, ChangedEventArgs<double> e)
		{
			if (ApiManager.IsInitialised && !ApiManager.IsInHandler)
				ApiManager.SetSoundVolume(ID, (float)Volume);
		}

		private void IsPlaying_Changed(object sender, ChangedEventArgs<bool> e)
		{
			StopCommand.RaiseCanExecuteChanged();
			PlayCommand.RaiseCanExecuteChanged();
		}
	}
}
