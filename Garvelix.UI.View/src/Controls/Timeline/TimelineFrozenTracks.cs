namespace Garvelix.UI.View.Controls.Timeline
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// A class that implements a control that represents the frozen tracks in a <see cref="Timeline"/>.
	/// </summary>
	public class TimelineFrozenTracks : ListBox
	{
		#region Constructors
		/// <summary>
		/// Initializes static members of the <see cref="TimelineFrozenTracks"/> class.
		/// </summary>
		static TimelineFrozenTracks()
		{
			// Points the default style lookup at this type, so the theme must supply a style keyed
			// to TimelineFrozenTracks or the control has no template.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineFrozenTracks), new FrameworkPropertyMetadata(typeof(TimelineFrozenTracks)));
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="TimelineFrozenTracks"/> class.
		/// </summary>
		public TimelineFrozenTracks()
		{
		}
		#endregion

		#region ListBox Members
		/// <summary>
		/// Gets a value indicating whether the control can be its own container.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>True if the control is its own container.</returns>
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			// Items that are already TimelineTrack instances are shown as they are, and no wrapper
			// is made for them.
			return item is TimelineTrack;
		}

		/// <summary>
		/// Get the container for the item pass in.
		/// </summary>
		/// <returns>A <see cref="DependencyObject"/> that is the container for the item.</returns>
		protected override DependencyObject GetContainerForItemOverride()
		{
			// All other items are wrapped in a new TimelineTrack, so every row is a TimelineTrack.
			return new TimelineTrack();
		}
		#endregion
	}
}
