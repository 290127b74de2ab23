using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Garvelix.UI.View.Controls.Timeline
{
	// A timeline row to be used together with the Timeline control.
	public class TimelineRuler : Panel
	{
		/// <summary>
		/// Extra ticks and labels pooled beyond the computed need, so small changes in width or
		/// scale don't force new elements to be created.
		/// </summary>
		private const int ms_Buffer    = 40;
		private const int ms_SmallSize = 4;

		/// <summary>
		/// Pooled elements reused across redraws; UpdateTicks clears Children and re-adds from
		/// these lists, so the lists only ever grow.
		/// </summary>
		private readonly List<FrameworkElement> m_Ticks;
		private readonly List<TextBlock> m_Labels;

		/// <summary>
		/// Units are pixels per TimeSpan tick (100 ns), so useful values are tiny fractions; at 0
		/// or below UpdateTicks draws nothing.
		/// </summary>
		public static readonly DependencyProperty PixelsPerTickProperty = 
			DependencyProperty.Register
			(
				"PixelsPerTick", 
				typeof(double), 
				typeof(TimelineRuler),
				new FrameworkPropertyMetadata
				(
					0.0,
					FrameworkPropertyMetadataOptions.AffectsArrange,
					Measure_Changed
				)
			);

		/// <summary>
		/// Horizontal scroll in pixels; it is subtracted from every child's x in ArrangeTick and
		/// divided by PixelsPerTick to find the first visible time.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty = 
			DependencyProperty.Register
			(
				"Offset", 
				typeof(double), 
				typeof(TimelineRuler), 
				new FrameworkPropertyMetadata
				(
					0.0, 
					FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
					Measure_Changed
				)
			);

		/// <summary>
		/// Attached to each pooled tick and label to record the time it represents; ArrangeTick
		/// turns it into an x position.
		/// </summary>
		public static readonly DependencyProperty StartTimeProperty = 
			DependencyProperty.RegisterAttached
			(
				"StartTime", 
				typeof(TimeSpan), 
				typeof(TimelineRuler),
				new FrameworkPropertyMetadata(TimeSpan.FromTicks(0))
			);

		public static readonly DependencyProperty ForegroundBrushProperty = 
			DependencyProperty.Register
			(
				"ForegroundBrush", 
				typeof(Brush), 
				typeof(TimelineRuler),
				new UIPropertyMetadata(Brushes.Black, Measure_Changed)
			);
			
		public static readonly DependencyProperty FontWeightProperty = 
			DependencyProperty.Register
			(
				"FontWeight", 
				typeof(FontWeight), 
				typeof(TimelineRuler),
				new UIPropertyMetadata(FontWeights.Normal, Measure_Changed)
			);
			
		public static readonly DependencyProperty FontSizeProperty = 
			DependencyProperty.Register
			(
				"FontSize", 
				typeof(double), 
				typeof(TimelineRuler),
				new UIPropertyMetadata(11.0, Measure_Changed)
			);
			
		public static readonly DependencyProperty CurrentIncrementProperty = 
			DependencyProperty.Register
			(
				"CurrentIncrement", 
				typeof(TimelineIncrement), 
				typeof(TimelineRuler),
				new UIPropertyMetadata(null)
			);
			
		/// <summary>
		/// Pools are pre-filled so the first layouts need no allocation; the fill loop stores one
		/// fewer tick than asked, 199 here.
		/// </summary>
		public TimelineRuler()
		{
			m_Ticks = new List<FrameworkElement>();
			m_Labels = new List<TextBlock>();

			// Manually initialize storage...
			UpdateStoredTicks(200);
			UpdateStoredLabels(20);
		}

		public double PixelsPerTick
		{
			get { return (double) GetValue(PixelsPerTickProperty); }
			set { SetValue(PixelsPerTickProperty, value); }
		}

		public double Offset
		{
			get { return (double) GetValue(OffsetProperty); }
			set { SetValue(OffsetProperty, value); }
		}
		
		public Brush ForegroundBrush
		{
			get { return (Brush) GetValue(ForegroundBrushProperty); }
			set { SetValue(ForegroundBrushProperty, value); }
		}
		
		public FontWeight FontWeight
		{
			get { return (FontWeight) GetValue(FontWeightProperty); }
			set { SetValue(FontWeightProperty, value); }
		}
		
		public double FontSize
		{
			get { return (double) GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
		}
		
		public TimelineIncrement CurrentIncrement
		{
			get { return (TimelineIncrement) GetValue(CurrentIncrementProperty); }
			set { SetValue(CurrentIncrementProperty, value); }
		} 

		public static void SetStartTime(DependencyObject obj, TimeSpan value)
		{
			obj.SetValue(StartTimeProperty, value);
		}

		public static TimeSpan GetStartTime(DependencyObject obj)
		{
			return (TimeSpan) obj.GetValue(StartTimeProperty);
		}

		/// <summary>
		/// Shared by PixelsPerTick, Offset, the brush and the font so scrolling, zooming or a new
		/// look rebuilds the visible ticks.
		/// </summary>
		private static void Measure_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TimelineRuler This = d as TimelineRuler;

			if (This != null)
			{
				This.UpdateTicks();
			}
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			UpdateTicks();
		}

		private void UpdateStoredTicks(int ticksRequired)
		{
			// Build a stack of everything we need...
			int missingTicks = ticksRequired - m_Ticks.Count;
			
			if (missingTicks > 0)
			{
				// Runs missingTicks - 1 times, one short of the requested count; the ms_Buffer
				// margin in UpdateTicks covers this.
				for (int i = 0; i < missingTicks - 1; i++)
				{
					m_Ticks.Add(CreateTick());
				}
			}
		}

		/// <summary>
		/// Rebuilds Children from the pools; with no increment or a non-positive scale the ruler is
		/// left empty.
		/// </summary>
		private void UpdateTicks()
		{
			// Get the time per second
			Children.Clear();

			if ((CurrentIncrement != null) && (PixelsPerTick > 0))
			{
				// Visible span in time ticks plus ten seconds of slack, so a partly visible tick
				// at the right edge is still drawn. E.g. 800 px at 0.00001 px/tick gives
				// 80,000,000 + 100,000,000 ticks.
				double size = (ActualWidth / PixelsPerTick) + TimeSpan.FromSeconds(10).Ticks;

				// Increments are kept as long ticks so long spans don't overflow.
				long minorIncrement = CurrentIncrement.MinorIncrement.Ticks;
				long majorIncrement = CurrentIncrement.MajorIncrement.Ticks;

				// Also divides by these; an increment of 0 ticks would give an infinite count
				// here.
				int ticksRequired = (int) (size / minorIncrement);
				int labelsRequired = (int) (size / majorIncrement);

				double offset = Offset / PixelsPerTick;

				// Add as many ticks as we need...
				UpdateStoredTicks(ticksRequired + ms_Buffer);
				UpdateStoredLabels(labelsRequired + ms_Buffer);
				AddTicks(size, offset, minorIncrement, majorIncrement);
				ArrangeTicks();
			}
		}

		/// <summary>
		/// Walks from the first minor tick at or before the scroll position across sizeTicks,
		/// taking one pooled tick per step and a label at each major boundary.
		/// </summary>
		private void AddTicks(double sizeTicks, double offset, double minorIncrement, double majorIncrement)
		{			
			int tick = 0;
			int label = 0;
			
			// Tick where we add needs to be rounded down.
			double x = (Math.Floor(offset / minorIncrement) * minorIncrement);
			double offsetFromLastMajorTick = majorIncrement;
			
			Size labelSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
			
			for (double i = x; i < sizeTicks + x; i += minorIncrement)
			{
				// Indexes the pool directly; the count must fit the stored size, which
				// UpdateStoredTicks guarantees via ticksRequired + ms_Buffer.
				FrameworkElement child = m_Ticks[tick];

				Shape shape = child as Shape;
				if (shape != null)
				{
					shape.Fill = ForegroundBrush;
					shape.Stroke = ForegroundBrush;
				}

				TimeSpan startTime = TimeSpan.FromTicks((long)i);
				
				// Check we haven't added a negative tick.
				if (startTime.TotalMilliseconds > 0)
				{
					Children.Add(child);
				}
				
				SetStartTime(child, startTime);

				// Major ticks are full height and get a label; the label at time zero is still
				// added, since only ticks are filtered above.
				if ((i % majorIncrement) == 0)
				{
					// If we're on a major increment, show the label
					child.Height = ActualHeight;
					
					TextBlock lbl = m_Labels[label];

					lbl.Foreground = ForegroundBrush;
					lbl.FontSize = FontSize;
					lbl.FontWeight = FontWeight;

					Children.Add(lbl);

					lbl.Text = startTime.ToString("mm':'ss'.'ff");

					// Measured with unlimited space so Width and Height can be fixed from the
					// text's natural size before arranging.
					lbl.Measure(labelSize);

					lbl.Width = lbl.DesiredSize.Width;
					lbl.Height = lbl.DesiredSize.Height;

					SetStartTime(lbl, startTime);

					label++;
					offsetFromLastMajorTick = 0;
				}
				else
				{
					child.Height = ms_SmallSize;
					offsetFromLastMajorTick += minorIncrement;
				}

				tick++;
			}
		}
 
		/// <summary>
		/// Panel layout here is manual: each child is placed from its StartTime rather than through
		/// MeasureOverride/ArrangeOverride.
		/// </summary>
		private void ArrangeTicks()
		{
			foreach (FrameworkElement child in Children)
			{
				ArrangeTick(child);
			}
		}
		
		private void ArrangeTick(FrameworkElement child)
		{
			double x = 0;
			double w = 0;
			double h = 0;
			double y = 0;
			
			// Guards against an infinite scale; in that case the child is arranged at the origin
			// with zero size.
			if (!double.IsInfinity(PixelsPerTick))
			{
				x = GetStartTime(child).Ticks * PixelsPerTick;

				w = child.Width;
				h = child.Height;

				// If this is just a normal rectangle...
				if (child is Rectangle)
				{
					// Rectangles sit on the bottom edge so short minor ticks hang from the base;
					// labels keep y = 0 and sit at the top.
					y = (this.ActualHeight - h);
				}
			}
			
			child.Arrange(new Rect(x - Offset, y, w, h));
		}
		
		private Rectangle CreateTick()
		{
			Rectangle tick = new Rectangle();

			tick.Width = 1;
			// Brush, font size and weight are copied when the element is created and copied
			// again in AddTicks on each redraw.
			tick.Fill = ForegroundBrush;
			tick.Stroke = ForegroundBrush;
			tick.StrokeThickness = 1;
			tick.SnapsToDevicePixels = true;

			return tick;
		}

		private void UpdateStoredLabels(int labelsRequired)
		{
			// If we need any more labels, add them...
			int missingLabels = labelsRequired - m_Labels.Count;

			if (missingLabels > 0)
			{
				for (int i = 0; i < missingLabels; i++)
				{
					m_Labels.Add(CreateLabel());
				}
			}
		}

		private TextBlock CreateLabel()
		{
			TextBlock label = new TextBlock();
			
			label.Foreground = ForegroundBrush;
			label.SnapsToDevicePixels = true;
			label.FontSize = FontSize;
			label.FontWeight = FontWeight;
			label.Padding = new Thickness(0);
			label.VerticalAlignment = VerticalAlignment.Top;
			label.Margin = new Thickness(2, 2, 0, 0);

			return label;
		}
	}
}
