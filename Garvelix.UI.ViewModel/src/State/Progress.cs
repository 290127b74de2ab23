using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Garvelix.UI.Library;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.State
{
	/// <summary>
	/// Provides the state for progress for busy indicator.
	/// </summary>
	[DebuggerDisplay("Title = {Title}, Percentage = {Percentage}, Fade = {Fade}")]
	public class Progress : BaseNotify
	{
		#region Fields

		/// <summary>
		/// Backing store for the <see cref="Title"/> property.
		/// </summary>
		private NotifyMember<string> m_Title;
		/// <summary>
		/// Backing store for the <see cref="Text"/> property.
		/// </summary>
		private NotifyMember<string> m_Text;
		/// <summary>
		/// Backing store for the <see cref="CancelText"/> property.
		/// </summary>
		private NotifyMember<string> m_CancelText;
		/// <summary>
		/// Backing store for the <see cref="CancelCommand"/> property.
		/// </summary>
		private NotifyMember<ICommand> m_CancelCommand;
		/// <summary>
		/// Backing store for the <see cref="Percentage"/> property.
		/// </summary>
		private NotifyMember<double> m_Percentage;
		/// <summary>
		/// Backing store for the <see cref="Fade"/> property.
		/// </summary>
		private NotifyMember<double> m_Fade;
		/// <summary>
		/// The timer to check progress.
		/// </summary>
		private DispatcherTimer m_Timer;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialises an instance of the <see cref="Progress"/> class.
		/// </summary>
		public Progress()
		{
			m_Title = new NotifyMember<string>(this, "Title");
			m_Text = new NotifyMember<string>(this, "Text");
			m_CancelText = new NotifyMember<string>(this, "CancelText");
			m_CancelCommand = new NotifyMember<ICommand>(this, "CancelCommand");
			m_Percentage = new NotifyMember<double>(this, "Percentage");
			m_Fade = new NotifyMember<double>(this, "Fade");

			// The start time is set when the object is created, not when Start is called, so time
			// spent before Start counts as time taken.
			TimeStarted = DateTime.Now;

			m_Timer = new DispatcherTimer();
			// Progress is polled from the engine five times a second on the UI thread.
			m_Timer.Interval = TimeSpan.FromSeconds(0.2);
			m_Timer.Tick += Timer_Tick;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get { return m_Title.Value; }
			set { m_Title.Value = value; }
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string Text
		{
			get { return m_Text.Value; }
			set { m_Text.Value = value; }
		}

		/// <summary>
		/// Gets or sets the text for the cancel button.
		/// </summary>
		/// <value>The text for the cancel button.</value>
		public string CancelText
		{
			get { return m_CancelText.Value; }
			set { m_CancelText.Value = value; }
		}

		/// <summary>
		/// Gets or sets the cancel command.
		/// </summary>
		/// <value>The cancel command.</value>
		public ICommand CancelCommand
		{
			get { return m_CancelCommand.Value; }
			set { m_CancelCommand.Value = value; }
		}

		/// <summary>
		/// Gets or sets the percentage.
		/// </summary>
		/// <value>The percentage.</value>
		public double Percentage
		{
			get { return m_Percentage.Value; }
			set { m_Percentage.Value = value; }
		}

		/// <summary>
		/// Gets or sets the fade.
		/// </summary>
		/// <value>The fade.</value>
		public double Fade
		{
			get { return m_Fade.Value; }
			set { m_Fade.Value = value; }
		}

		/// <summary>
		/// Gets the time started.
		/// </summary>
		/// <value>The time started.</value>
		public DateTime TimeStarted { get; private set; }

		/// <summary>
		/// Gets the time taken.
		/// </summary>
		/// <value>The time taken.</value>
		public TimeSpan? TimeTaken
		{
			get { return DateTime.Now - TimeStarted; }
		}

		/// <summary>
		/// Estimate by linear extrapolation, only after 5 seconds and non-zero progress, otherwise
		/// null. For example, 20% after 10,000 ms gives a total of 50,000 ms and 40,000 ms left.
		/// </summary>
		public TimeSpan? TimeRemaining
		{
			get
			{
				if (TimeTaken != null)
				{
					double taken = TimeTaken.Value.TotalMilliseconds, percent = Percentage;

					// wait for actual progress as estimates are way off at first 
					if (taken > 5000 && percent > 0)
					{
						double total = taken / percent * 100;
						double remaining = total - taken;

						return TimeSpan.FromMilliseconds(remaining);
					}
				}

				return null;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Starts this instance.
		/// </summary>
		public void Start()
		{
			if (m_Timer != null)
				m_Timer.Start();

			// The wait cursor is used only when the operation cannot be cancelled, so a cancel
			// button stays usable with the normal cursor.
			if (string.IsNullOrWhiteSpace(CancelText))
				Mouse.OverrideCursor = Cursors.Wait;
		}

		/// <summary>
		/// Stops this instance.
		/// </summary>
		public void Stop()
		{
			if (m_Timer != null)
				m_Timer.Stop();

			// This must use the same test as Start so that the cursor override is cleared; if
			// CancelText changes between the two calls, the wait cursor can be left set.
			if (string.IsNullOrWhiteSpace(CancelText))
				Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// Called when the timer ticks.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void Timer_Tick(object sender, EventArgs e)
		{
			int value, fade;
			// The engine reports integers; value is used as the percentage (0–100 is assumed by
			// TimeRemaining).
			ApiManager.GetProgress(out value, out fade);
			this.Percentage = value;
			this.Fade = fade;

			// The time properties are computed, so a change has to be raised on each tick for
			// bindings to refresh.
			NotifyChanged(() => TimeTaken);
			NotifyChanged(() => TimeRemaining);
		}

		#endregion
	}
}
