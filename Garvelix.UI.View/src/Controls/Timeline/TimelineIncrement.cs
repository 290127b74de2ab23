namespace Garvelix.UI.View.Controls.Timeline
{
	using System;

	/// <summary>
	/// Provides information about major and minor timeline increments.
	/// </summary>
	public class TimelineIncrement
	{
		#region Fields
		private readonly TimeSpan m_MinorIncrement;
		private readonly TimeSpan m_MajorIncrement;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="TimelineIncrement"/> class.
		/// </summary>
		/// <param name="minorIncrement">The minor increement.</param>
		/// <param name="majorIncrement">The major increment.</param>
		public TimelineIncrement(TimeSpan minorIncrement, TimeSpan majorIncrement)
		{
			this.m_MinorIncrement = minorIncrement;
			this.m_MajorIncrement = majorIncrement;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the minor increment.
		/// </summary>
		public TimeSpan MinorIncrement
		{
			get
			{
				return this.m_MinorIncrement;
			}
		}

		/// <summary>
		/// Gets the major increment.
		/// </summary>
		public TimeSpan MajorIncrement
		{
			get
			{
				return this.m_MajorIncrement;
			}
		}

		/// <summary>
		/// Gets the number of steps.
		/// </summary>
		public int Steps
		{
			get
			{
				// This uses integer division of ticks, so any remainder is dropped. For example, a
				// 1 s major increment over a 0.25 s minor one gives 4 steps. A zero minor
				// increment throws DivideByZeroException.
				return (int)(this.MajorIncrement.Ticks / this.MinorIncrement.Ticks);
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Gets the starting zoom value for the specified base increment.
		/// </summary>
		/// <param name="baseMajorIncrement">The minimum major increment.</param>
		/// <returns>A zoom scale value.</returns>
		public long ZoomStart(TimeSpan baseMajorIncrement)
		{
			// This also uses integer division. For example, a 10 s base over a 2 s major increment
			// gives 5. A base smaller than the major increment gives 0, and a zero major increment
			// throws.
			return baseMajorIncrement.Ticks / this.MajorIncrement.Ticks;
		}
		#endregion
	}
}
