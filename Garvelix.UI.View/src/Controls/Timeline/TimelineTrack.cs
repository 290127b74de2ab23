using System;
using System.Windows;
using System.Windows.Controls;

using Garvelix.UI.ViewModel.Actors.Tracks;

namespace Garvelix.UI.View.Controls.Timeline
{
	/// <summary>
	/// One row of a Timeline: the item container for a track, whose own items are the track's
	/// blocks, each shown in a TimelineBlock laid out by the TimelinePanel of the template.
	/// </summary>
	public class TimelineTrack : ItemsControl
	{
		public static readonly DependencyProperty IsDraggingProperty;
		public static readonly DependencyProperty DesiredDragTimeProperty;

		private FrameworkElement m_LeftIndicator;
		private FrameworkElement m_RightIndicator;

		static TimelineTrack()
		{
			IsDraggingProperty			=	DependencyProperty.RegisterAttached("IsDragging",		typeof(bool),		typeof(TimelineTrack),	new UIPropertyMetadata(false, IsDragging_Changed));
			DesiredDragTimeProperty		=	DependencyProperty.RegisterAttached("DesiredDragTime",	typeof(TimeSpan?),	typeof(TimelineTrack),	new UIPropertyMetadata(null, DesiredDragTime_Changed));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineTrack), new FrameworkPropertyMetadata(typeof(TimelineTrack)));
		}

		public static void SetIsDragging(DependencyObject obj, bool value) { obj.SetValue(IsDraggingProperty, value); }
		public static bool GetIsDragging(DependencyObject obj) { return (bool)obj.GetValue(IsDraggingProperty); }

		public static void SetDesiredDragTime(DependencyObject obj, TimeSpan? value) { obj.SetValue(DesiredDragTimeProperty, value); }
		public static TimeSpan? GetDesiredDragTime(DependencyObject obj) { return (TimeSpan?)obj.GetValue(DesiredDragTimeProperty); }

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			m_LeftIndicator = Template.FindName("PART_LeftIndicator", this) as FrameworkElement;
			m_RightIndicator = Template.FindName("PART_RightIndicator", this) as FrameworkElement;
		}

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return item is TimelineBlock;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new TimelineBlock();
		}

		/// <summary>
		/// The arrows at each edge show whether any block of this track lies before or after the
		/// visible range.
		/// </summary>
		public void UpdateIndicators(TimeSpan viewStartTime, TimeSpan viewEndTime)
		{
			bool isBefore = false, isAfter = false;

			foreach (Object item in Items)
			{
				UIElement block = ItemContainerGenerator.ContainerFromItem(item) as UIElement;
				TimeSpan? startTime = block != null ? TimelinePanel.GetStartTime(block) : null;

				if (startTime != null)
				{
					TimeSpan endTime = TimelinePanel.GetEndTime(block) ?? startTime.Value;
					isBefore |= endTime < viewStartTime;
					isAfter |= startTime.Value > viewEndTime;
				}
			}

			if (m_LeftIndicator != null) m_LeftIndicator.Visibility = isBefore ? Visibility.Visible : Visibility.Hidden;
			if (m_RightIndicator != null) m_RightIndicator.Visibility = isAfter ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// Selects every block whose time span meets the range from startTime to endTime.
		/// </summary>
		public void SelectIntersecting(TimeSpan startTime, TimeSpan endTime)
		{
			foreach (Object item in Items)
			{
				TimelineBlock block = ItemContainerGenerator.ContainerFromItem(item) as TimelineBlock;
				TimeSpan? blockStart = block != null ? TimelinePanel.GetStartTime(block) : null;

				if (blockStart != null && blockStart.Value <= endTime && (TimelinePanel.GetEndTime(block) ?? blockStart.Value) >= startTime)
				{
					block.IsSelected = true;
				}
			}
		}

		/// <summary>
		/// While a block is dragged it is laid out at the best fit for the desired time, which the
		/// block's view-model asks the engine for; a block without one goes to the desired time.
		/// </summary>
		private static void DesiredDragTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			FrameworkElement element = d as FrameworkElement;
			TimeSpan? desiredTime = (TimeSpan?)e.NewValue;

			if (element != null && desiredTime != null)
			{
				TimeSpan bestFitTime = desiredTime.Value;
				Block block = element.DataContext as Block;
				if (block != null)
				{
					block.DesiredStartTime = desiredTime.Value;
					bestFitTime = block.BestFitStartTime;
				}

				TimeSpan? startTime = TimelinePanel.GetStartTime(element);
				TimeSpan? endTime = TimelinePanel.GetEndTime(element);

				TimelinePanel.SetDragStartTime(element, bestFitTime);
				if (startTime != null && endTime != null)
				{
					TimelinePanel.SetDragEndTime(element, bestFitTime + (endTime.Value - startTime.Value));
				}
			}
		}

		/// <summary>
		/// When the drag ends the block takes the time it was dragged to, and its drag times are
		/// cleared.
		/// </summary>
		private static void IsDragging_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d != null && !(bool)e.NewValue)
			{
				TimeSpan? dragStartTime = TimelinePanel.GetDragStartTime(d);

				d.ClearValue(DesiredDragTimeProperty);
				TimelinePanel.SetDragStartTime(d, null);
				TimelinePanel.SetDragEndTime(d, null);

				if (dragStartTime != null)
				{
					TimelinePanel.SetStartTime(d, dragStartTime);
				}
			}
		}
	}
}
