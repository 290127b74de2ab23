/*
 * A WPF content control for one item on a timeline, holding nullable start and end times, a
 * selection flag and optional context-menu items. A change to either time recomputes a read-only
 * DurationTicks value, and a change to the selection flag raises a bubbling SelectedChanged event.
 * A left mouse press first tunnels a Selecting event through the ancestors; when no handler marks
 * it handled, the block sets itself selected. The owning TimelineTrack is looked up through
 * UIHelper on first access and then kept.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Garvelix.UI.View.Helpers;
using Garvelix.UI.ViewModel.NavBar;

namespace Garvelix.UI.View.Controls.Timeline
{
	public class TimelineBlock : ContentControl
	{
		private TimelineTrack m_Track;

		public TimelineTrack Track
		{
			// The lookup result is cached only when it is non-null; a null result leaves the field
			// empty, so the next access searches again.
			get { return m_Track ?? (m_Track = UIHelper.FindVisualParent<TimelineTrack>(this)); }
		}

		public static readonly RoutedEvent SelectedChangedEvent;
		public static readonly RoutedEvent SelectingEvent;

		public static readonly DependencyProperty StartTimeProperty;
		public static readonly DependencyProperty EndTimeProperty;
		public static readonly DependencyProperty IsSelectedProperty;
		public static readonly DependencyPropertyKey DurationTicksPropertyKey;
		public static readonly DependencyProperty DurationTicksProperty;
		public static readonly DependencyProperty IsDurationalProperty;
		public static readonly DependencyProperty MenuCommandsProperty;

		static TimelineBlock()
		{
			SelectedChangedEvent			=	EventManager.RegisterRoutedEvent("SelectedChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineBlock));
			// Tunnel routing lets an ancestor see Selecting before the block does and mark it
			// handled, which cancels the selection in Select.
			SelectingEvent					=	EventManager.RegisterRoutedEvent("Selecting", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(TimelineBlock));

			StartTimeProperty				=	DependencyProperty.Register("StartTime",		typeof(TimeSpan?), typeof(TimelineBlock),	new FrameworkPropertyMetadata(null, StartTime_Changed));
			EndTimeProperty					=	DependencyProperty.Register("EndTime",			typeof(TimeSpan?), typeof(TimelineBlock),	new FrameworkPropertyMetadata(null, EndTime_Changed));
			IsSelectedProperty				=	DependencyProperty.Register("IsSelected",		typeof(bool),		 typeof(TimelineBlock),	new UIPropertyMetadata(false, IsSelected_Changed));
			// Registered read-only so that outside code cannot set it; only CalculateDuration
			// writes it, through DurationTicksPropertyKey.
			DurationTicksPropertyKey		=	DependencyProperty.RegisterReadOnly("DurationTicks", typeof(Int64), typeof(TimelineBlock), new UIPropertyMetadata((Int64)0));
			DurationTicksProperty			=	DurationTicksPropertyKey.DependencyProperty;
			IsDurationalProperty			=	DependencyProperty.Register("IsDurational",		typeof(bool),		 typeof(TimelineBlock),	new UIPropertyMetadata(false));
			MenuCommandsProperty			=	DependencyProperty.Register("MenuCommands",		typeof(IEnumerable<IMenuItem>), typeof(TimelineBlock), new UIPropertyMetadata(null));

			// Makes the theme style keyed by the TimelineBlock type apply to this control rather
			// than the ContentControl style.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineBlock), new FrameworkPropertyMetadata(typeof(TimelineBlock)));
		}

		public event RoutedEventHandler SelectedChanged
		{
			add { AddHandler(SelectedChangedEvent, value); }
			remove { RemoveHandler(SelectedChangedEvent, value); }
		}

		public event RoutedEventHandler Selecting
		{
			add { AddHandler(SelectingEvent, value); }
			remove { RemoveHandler(SelectingEvent, value); }
		}
					
		#region DependencyProperties

		public TimeSpan? StartTime
		{
			get { return (TimeSpan?) GetValue(StartTimeProperty); }
			set { SetValue(StartTimeProperty, value); }
		}
		
		public TimeSpan? EndTime
		{
			get { return (TimeSpan?) GetValue(EndTimeProperty); }
			set { SetValue(EndTimeProperty, value); }
		}

		public bool IsSelected
		{
			get { return (bool) GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}
		
		public Int64 DurationTicks
		{
			get { return (Int64) GetValue(DurationTicksProperty); }
			// The public setter always throws; the value only changes when StartTime or EndTime
			// changes.
			set { throw new Exception("An attempt to modify Read-Only property"); }
		}
		
		/// <summary>
		/// Gets/sets whether this timeline block is a period of time or a moment in time.
		/// By default, it's a moment in time.
		/// </summary>
		public bool IsDurational
		{
			get { return (bool) GetValue(IsDurationalProperty); }
			set { SetValue(IsDurationalProperty, value); }
		}

		public IEnumerable<IMenuItem> MenuCommands
		{
			get { return (IEnumerable<IMenuItem>) GetValue(MenuCommandsProperty); }
			set { SetValue(MenuCommandsProperty, value); }
		}
	
		#endregion

		private static void EndTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimelineBlock This = d as TimelineBlock;

			if (This != null)
			{
				This.CalculateDuration();
			}
		}

		private static void StartTime_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimelineBlock This = d as TimelineBlock;

			if (This != null)
			{
				This.CalculateDuration();
			}
		}

		private static void IsSelected_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimelineBlock This = d as TimelineBlock;

			if (This != null)
			{
				// Runs for any change to IsSelected, whether it comes from code, a binding or
				// Select.
				This.RaiseSelectedChanged();
			}
		}

		private void CalculateDuration()
		{
			// StartTime and EndTime may be set in either order,
			// but we need both set before we can generate a meaningful DurationTicks value
			Int64 newDuration = 0;
			// A missing time or an end before the start gives a duration of 0. For example, a
			// start of 00:00:02 and an end of 00:00:05 give 30,000,000 ticks, because one tick is
			// 100 ns.
			if(StartTime != null && EndTime != null && StartTime <= EndTime)
			{
				newDuration = EndTime.Value.Ticks - StartTime.Value.Ticks;
			}
			SetValue (DurationTicksPropertyKey, newDuration);
		}

		private void Select()
		{
			// RaiseSelecting returns false when a handler marked the tunnelling event handled, and
			// in that case IsSelected stays unchanged.
			if (RaiseSelecting())
			{
				SetValue(IsSelectedProperty, true);
				RaiseSelectedChanged();
			}
		}

		#region Events
		
		protected override void OnContextMenuOpening(ContextMenuEventArgs e)
		{
			// A null MenuCommands marks the event handled, which stops the context menu from
			// opening for this block.
			e.Handled = MenuCommands == null;
			
			base.OnContextMenuOpening(e);
		}
		
		#endregion

		#region UI

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Selection happens in the preview phase, so it runs before any child content handles
			// the mouse press.
			Select();

			base.OnPreviewMouseLeftButtonDown(e);
		}
	
		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Marking the press handled stops the bubbling MouseLeftButtonDown from reaching
			// ancestors as an unhandled event.
			e.Handled = true;

			base.OnMouseLeftButtonDown(e);
		}

		private bool RaiseSelecting()
		{
			RoutedEventArgs args = new RoutedEventArgs(SelectingEvent);
			RaiseEvent(args);

			return !args.Handled;
		}

		private void RaiseSelectedChanged()
		{
			RoutedEventArgs args = new RoutedEventArgs(SelectedChangedEvent);
			RaiseEvent(args);
		}
		
		#endregion
	}
}
