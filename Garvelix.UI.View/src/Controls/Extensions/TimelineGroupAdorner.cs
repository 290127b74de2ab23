/*
 * Floating box drawn over an element: a white, black-bordered panel of fixed size whose content
 * comes from a data template bound to the given data context. Setting LeftOffset or TopOffset
 * stores the point shifted by half the box size so the box centres on it, then asks the adorner
 * layer to refresh. GetDesiredTransform appends that shift after the layer's own transform.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Garvelix.UI.View.Controls.Extensions
{
	public class TimelineGroupAdorner : Adorner
	{
	    private readonly double m_XCenter;
		private readonly double m_YCenter;
		private readonly Border m_Child;

		/// <summary>
		/// These hold the top-left corner, not the centre: with width 80, setting LeftOffset to 200
		/// stores 160, and the getter then returns 160.
		/// </summary>
		private double m_LeftOffset;
		private double m_TopOffset;
		private double m_Scale = 1;

		public TimelineGroupAdorner(UIElement owner, object dataContext, DataTemplate template,
			double width, double height) : base(owner)
		{
			m_Child = new Border
				{
					Width = width,
					Height = height,
					Background = Brushes.White,
					BorderBrush = Brushes.Black,
					BorderThickness = new Thickness(1),
					Child = (FrameworkElement)template.LoadContent(),
					DataContext = dataContext
				};

			m_XCenter = m_Child.Width / 2;
			m_YCenter = m_Child.Height / 2;
		}

		#region User Properties

		public double LeftOffset
		{
			get { return m_LeftOffset; }
			set
			{
				m_LeftOffset = value - m_XCenter;
				UpdatePosition();
			}
		}

		public double TopOffset
		{
			get { return m_TopOffset; }
			set
			{
				m_TopOffset = value - m_YCenter;
				UpdatePosition();
			}
		}

		public double Scale
		{
			get { return m_Scale; }
		}

		#endregion

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}
		 
		/// <summary>
		/// The single child is returned for any index, matching VisualChildrenCount of 1.
		/// </summary>
		protected override Visual GetVisualChild(int index)
		{
			return m_Child;
		}

		protected override Size MeasureOverride(Size finalSize)
		{
			m_Child.Measure(finalSize);
			return m_Child.DesiredSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			// The child is arranged at the origin at its desired size; its position on screen
			// comes from the translation in GetDesiredTransform.
			m_Child.Arrange(new Rect(m_Child.DesiredSize));
			return finalSize;
		}

		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			GeneralTransformGroup result = new GeneralTransformGroup
				{
					Children = 
					{
						base.GetDesiredTransform(transform),
						new TranslateTransform(m_LeftOffset, m_TopOffset)
					}
				};

			return result;
		}

		private void UpdatePosition()
		{
			// Parent is null until the adorner is in a layer, and then no refresh is requested.
			var layer = (AdornerLayer)Parent;
			if (layer != null)
			{
				layer.Update(AdornedElement);
			}
		}
	}
}
