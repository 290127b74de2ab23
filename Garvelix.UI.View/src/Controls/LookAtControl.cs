namespace Garvelix.UI.View.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using Garvelix.UI.View.Converters;
	using Garvelix.UI.Library.Math;

	/// <summary>
	/// A control that represents a joypad or thumbstick with 2 degrees of freedom.
	/// </summary>
	[TemplatePart(Name=ElementCentreMarker, Type=typeof(FrameworkElement))]
	[TemplatePart(Name=ElementMarker, Type=typeof(FrameworkElement))]
	public class LookAtControl : MuControl
	{
		/// <summary>
		/// The depepdency property used for setting the scale of the grid.  This
		/// is the maximum deflection of the thumb grip in the X and Y directions.
		/// </summary>
		public static readonly DependencyProperty ScaleProperty =
			DependencyProperty.Register("Scale", typeof(double), typeof(LookAtControl),
			new PropertyMetadata(1.0, new PropertyChangedCallback(ScaleProperty_Changed)));

		/// <summary>
		/// The dependency property used for setting or getting the position of the looking at marker.
		/// </summary>
		public static readonly DependencyProperty PositionProperty =
			DependencyProperty.Register("Position", typeof(Vector2), typeof(LookAtControl),
			new PropertyMetadata(new Vector2(0, 0), new PropertyChangedCallback(PositionProperty_Changed), new CoerceValueCallback(PositionProperty_CoerceValue)));

		/// <summary>
		/// The template part name associated with the center of the control. The center marker is the marker placed at the center of the control.
		/// </summary>
		private const string ElementCentreMarker = "PART_CentreMarker";

		/// <summary>
		/// The template part name associated with the marker. The marker is what moves around the control when the user interaces with it.
		/// </summary>
		private const string ElementMarker = "PART_Marker";

		/// <summary>
		/// The dependency property indicating that the control is currently being dragged by the user.
		/// </summary>
		public static readonly DependencyProperty IsDraggingProperty =
			DependencyProperty.Register("IsDragging", typeof(bool), typeof(LookAtControl), new PropertyMetadata(false));

		/// <summary>
		/// The template part associated with the center of the control.
		/// </summary>
		private FrameworkElement m_CentreMarker;

		/// <summary>
		/// The look at marker.
		/// </summary>
		private FrameworkElement m_Marker;

		/// <summary>
		/// Initializes a new instance of the <see cref="LookAtControl" /> class.
		/// </summary>
		public LookAtControl()
			: base()
		{
			// Raw mouse events are used here, so dragging does not depend on the base class Click.
			this.MouseDown += this.Panel_MouseDown;
			this.MouseMove += this.Panel_MouseMove;
			this.MouseUp += this.Panel_MouseUp;
		}

		/// <summary>
		/// Gets or sets the scale of the control.
		/// </summary>
		public double Scale
		{
			get
			{
				return (double)this.GetValue(ScaleProperty);
			}

			set
			{
				this.SetValue(ScaleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the position of the marker within the LookAtControl.
		/// </summary>
		public Vector2 Position
		{
			get
			{
				return (Vector2)this.GetValue(PositionProperty);
			}

			set
			{
				this.SetValue(PositionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the value indicating whether the marker is currently being dragged by the user.
		/// </summary>
		public bool IsDragging
		{
			get
			{
				return (bool)this.GetValue(IsDraggingProperty);
			}

			set
			{
				this.SetValue(IsDraggingProperty, value);
			}
		}

		/// <summary>
		/// Apply the template.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Both parts are optional. A missing part stays null and PositionMarkers skips it.
			this.m_CentreMarker = this.GetTemplateChild(ElementCentreMarker) as FrameworkElement;
			this.m_Marker = this.GetTemplateChild(ElementMarker) as FrameworkElement;

			this.PositionMarkers();
		}

		/// <summary>
		/// Handles changes to the scale property.
		/// </summary>
		/// <param name="obj">
		/// The object that was modified.
		/// </param>
		/// <param name="e">
		/// The property modification event.
		/// </param>
		private static void ScaleProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LookAtControl ctrl = (LookAtControl)obj;
			// Changing Scale moves the marker's pixel position even when Position stays the same.
			ctrl.RefreshLayout();
		}

		/// <summary>
		/// Handles changes in the position property.
		/// </summary>
		/// <param name="obj">
		/// The object that was modified.
		/// </param>
		/// <param name="e">
		/// The property modification event.
		/// </param>
		private static void PositionProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			LookAtControl ctrl = (LookAtControl)obj;
			ctrl.RefreshLayout();
		}

		private static object PositionProperty_CoerceValue(DependencyObject obj, object value)
		{
			var ctrl = (LookAtControl)obj;
			var val = (Vector2)value;
			val.X = Math.Max(val.X, -ctrl.Scale);
			val.X = Math.Min(val.X, ctrl.Scale);
			val.Y = Math.Max(val.Y, -ctrl.Scale);
			val.Y = Math.Min(val.Y, ctrl.Scale);
			return value;
		}

		/// <summary>
		/// Called when the rendering size changes.
		/// </summary>
		/// <param name="sizeInfo">The new size.</param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);
			this.RefreshLayout();
		}

		/// <summary>
		/// Arranges the control and positions its markers.
		/// </summary>
		/// <param name="arrangeBounds">The space the control has to work with.</param>
		/// <returns>The size used by the control.</returns>
		protected override System.Windows.Size ArrangeOverride(System.Windows.Size arrangeBounds)
		{
			arrangeBounds = base.ArrangeOverride(arrangeBounds);
			// Markers are placed after the base arrange so that their ActualWidth and ActualHeight
			// are current.
			this.PositionMarkers();
			return arrangeBounds;
		}

		private void RefreshLayout()
		{
			this.InvalidateArrange();
			// UpdateLayout forces the arrange to run now, so the markers move within the same call
			// that changed Position or Scale.
			this.UpdateLayout();
		}

		/// <summary>
		/// Converts a position of the marker in Grid-Space.
		/// </summary>
		/// <param name="marker">
		/// The marker using the position to define the distance from the center of the panel.
		/// </param>
		/// <param name="pixelX">
		/// The x position of the maker in pixels.
		/// </param>
		/// <param name="pixelY">
		/// The y position of the marker in pixels.
		/// </param>
		/// <returns>
		/// A new point with the position in Grid-Space.
		/// </returns>
		private Point PixelsToGrid(FrameworkElement marker, double pixelX, double pixelY)
		{
			var markerRadiusX = marker.ActualWidth / 2;
			var markerRadiusY = marker.ActualHeight / 2;
			var radiusX = this.ActualWidth / 2;
			var radiusY = this.ActualHeight / 2;

			// Maps so that the marker's centre touches the edge at ±1. For example, with a control
			// 200 wide and a marker 20 wide, mouse x=190 gives (190-100)/90 = 1 and x=10 gives -1.
			var normalisedX = (pixelX - radiusX) / (radiusX - markerRadiusX);
			var normalisedY = (pixelY - radiusY) / (radiusY - markerRadiusY);

			// Converts to grid units. With Scale 2, the right edge gives 2.
			normalisedX *= this.Scale;
			normalisedY *= this.Scale;

			return new Point(normalisedX, normalisedY);
		}

		/// <summary>
		/// Constrains the X and Y values to a valid point with a sphere.
		/// </summary>
		/// <param name="gridX">
		/// The requested X position in GridSpace.
		/// </param>
		/// <param name="gridY">
		/// The requested Y position in GridSpace.
		/// </param>
		/// <returns>
		/// A new point with the x and y elements constrained to be within a cicle.
		/// </returns>
		private Point ConstrainToSphere(double gridX, double gridY)
		{
			var x = 0.0;
			var y = 0.0;

			//// check origin
			if (gridX != 0 || gridY != 0)
			{
				// The arguments to Atan2 are swapped, so Sin yields x and Cos yields y. The result
				// keeps the direction and caps the length at Scale. For example, (3,4) with Scale
				// 1 gives (0.6,0.8).
				var angle = Math.Atan2(gridX, gridY);
				var hypotenuse = Math.Sqrt(gridX * gridX + gridY * gridY);
				hypotenuse = Math.Min(this.Scale, hypotenuse);

				x = (Math.Sin(angle) * hypotenuse);
				y = (Math.Cos(angle) * hypotenuse);
			}

			return new Point(x, y);
		}

		/// <summary>
		/// GridToPixels converts a postion on the grid to a point within the control that puts the center of the marker at the coordinates.
		/// </summary>
		/// <param name="x">
		/// The X position in the grid.
		/// </param>
		/// <param name="y">
		/// The Y position in the grid.
		/// </param>
		/// <returns>
		/// A new point with the marker position within the control.
		/// </returns>
		private Point GridToPixels(FrameworkElement marker, double x, double y)
		{
			var gridWidth = this.ActualWidth;
			var gridHeight = this.ActualHeight;

			// Convert model space to normalised space [-1.0, 1.0]
			var normalisedX = x / this.Scale;
			var normalisedY = y / this.Scale;

			// Convert normaliased space to marker space [0.0, radius * 2.0]
			normalisedX *= (gridWidth - marker.ActualWidth) / 2;
			normalisedY *= (gridHeight - marker.ActualHeight) / 2;

			// Convert marker space to grid-widget space [0.0, widget width]
			normalisedX += gridWidth / 2;
			normalisedY += gridHeight / 2;

			return new Point(normalisedX, normalisedY);
		}

		/// <summary>
		/// Position all control child markers using their associated position in the grid view model.
		/// </summary>
		private void PositionMarkers()
		{
			if (this.m_Marker != null)
			{
				// Drawing uses the constrained point, so the corners of the square are unreachable
				// and a Position beyond the radius is drawn on the rim.
				var gridPosition = this.ConstrainToSphere(this.Position.X, this.Position.Y);
				var pixelPosition = this.GridToPixels(this.m_Marker, gridPosition.X, gridPosition.Y);
				this.SetPosition(this.m_Marker, pixelPosition.X, pixelPosition.Y);
			}

			if (this.m_CentreMarker != null)
			{
				// The centre marker always sits at grid origin (0,0).
				var pixelPosition = this.GridToPixels(this.m_CentreMarker, 0, 0);
				this.SetPosition(this.m_CentreMarker, pixelPosition.X, pixelPosition.Y);
			}
		}

		/// <summary>
		/// Position the marker within the control using its current position values.
		/// </summary>
		/// <param name="marker">
		/// The marker to position on the grid.
		/// </param>
		/// <param name="x">
		/// The x position in pixels.
		/// </param>
		/// <param name="y">
		/// The y position in pixels.
		/// </param>
		private void SetPosition(FrameworkElement marker, double x, double y)
		{
			// Center the marker around the given point
			x -= marker.ActualWidth / 2;
			y -= marker.ActualHeight / 2;

			// Only changed values are written, so calling this from ArrangeOverride does not
			// invalidate the parent's layout again needlessly. The markers must sit in a Canvas
			// for Left and Top to take effect.
			if (Canvas.GetLeft(marker) != x)
			{
				Canvas.SetLeft(marker, x);
			}

			if (Canvas.GetTop(marker) != y)
			{
				Canvas.SetTop(marker, y);
			}
		}

		/// <summary>
		/// Start dragging the marker.
		/// </summary>
		private void StartDrag()
		{
			// Capture keeps the drag going when the cursor leaves the control. IsDragging is set
			// from OnGotMouseCapture.
			this.CaptureMouse();
		}

		/// <summary>
		/// Update the position of the marker based on the current cursor position.
		/// </summary>
		private void DoDrag()
		{
			// Moves made with the left button held but without capture, such as a press that began
			// elsewhere, are ignored.
			if (this.IsMouseCaptured)
			{
				var mousePosition = Mouse.GetPosition(this);
				// Uses the moving marker's size, so this needs the marker part to be present in
				// the template.
				var gridPosition = this.PixelsToGrid(this.m_Marker, mousePosition.X, mousePosition.Y);
				var constainedPosition = this.ConstrainToSphere(gridPosition.X, gridPosition.Y);
				this.Position = new Vector2(constainedPosition.X, constainedPosition.Y);
			}
		}

		/// <summary>
		/// Stop dragging the marker.
		/// </summary>
		private void EndDrag()
		{
			if (this.IsMouseCaptured)
			{
				this.ReleaseMouseCapture();
			}
		}

		/// <summary>
		/// Handles the Loaded event of the control. The position of the control is adjusted based on its initial view model.
		/// </summary>
		/// <param name="sender">
		/// Source of the event.
		/// </param>
		/// <param name="e">
		/// Event raised when the control is Loaded.
		/// </param>
		private void Panel_Loaded(object sender, RoutedEventArgs e)
		{
			this.RefreshLayout();
		}

		private void Panel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (this.IsEnabled)
			{
				// The left button starts a drag and the right button recentres the marker.
				if ((e.ChangedButton == MouseButton.Left))
				{
					this.StartDrag();
				}
				else if (e.ChangedButton == MouseButton.Right)
				{
					this.Position = new Vector2(0, 0);
				}
			}
		}

		private void Panel_MouseMove(object sender, MouseEventArgs e)
		{
			if (this.IsEnabled && e.LeftButton == MouseButtonState.Pressed)
			{
				this.DoDrag();
			}
		}

		private void Panel_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (this.IsEnabled && e.ChangedButton == MouseButton.Left)
			{
				// Releasing capture raises OnLostMouseCapture, which clears IsDragging.
				this.EndDrag();
			}
		}

		protected override void OnGotMouseCapture(MouseEventArgs e)
		{
			base.OnGotMouseCapture(e);
			// IsDragging follows mouse capture, so losing capture any other way also ends the drag
			// state.
			this.IsDragging = true;
		}

		protected override void OnLostMouseCapture(MouseEventArgs e)
		{
			base.OnLostMouseCapture(e);
			this.IsDragging = false;
		}
	}
}
