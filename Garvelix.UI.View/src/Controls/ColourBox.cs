/*
 * Shows a bindable Colour and lets the user drag colours out of it and drop colours onto it. When
 * AllowDrag is true, preview mouse presses and moves go to a DragHelper, which watches for a drag
 * gesture and raises DragStarted. The control answers DragStarted by dragging its current colour.
 * A drop is taken only when the helper finds a colour in the data: its RGB is copied into the
 * existing Colour, or a new Colour is made when there is none. The DragStarted handler is attached
 * only while the control is loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Garvelix.UI.View.Helpers;
using Garvelix.UI.ViewModel.Media;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.View.Dialogs;

namespace Garvelix.UI.View.Controls
{
	public class ColourBox : UserControl
	{
		/// <summary>
		/// Binds two-way by default, so a Colour created in OnDrop flows back to the bound source
		/// without an explicit Mode.
		/// </summary>
		public static readonly DependencyProperty ColourProperty = DependencyProperty.Register("Colour", typeof(Colour), typeof(ColourBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register("ClickCommand", typeof(ICommand), typeof(ColourBox), new PropertyMetadata(null));
		/// <summary>
		/// Gates only outgoing drags; drops are governed separately by AllowDrop.
		/// </summary>
		public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register("AllowDrag", typeof(bool), typeof(ColourBox), new UIPropertyMetadata(true));

		private DragHelper m_DragHelper;

		public ColourBox()
		{
			m_DragHelper = new DragHelper(this);

			Loaded += new RoutedEventHandler(ColourBox_Loaded);
			Unloaded += new RoutedEventHandler(ColourBox_Unloaded);

			// Needed for OnDragOver and OnDrop to be raised at all.
			AllowDrop = true;
			AllowDrag = true;
		}

		public Colour Colour
		{
			get
			{
				return (Colour)GetValue(ColourProperty);
			}
			set
			{
				SetValue(ColourProperty, value);
			}
		}

		public ICommand ClickCommand
		{
			get
			{
				return (ICommand)GetValue(ClickCommandProperty);
			}
			set
			{
				SetValue(ClickCommandProperty, value);
			}
		}

		public bool AllowDrag
		{
			get
			{
				return (bool)GetValue(AllowDragProperty);
			}
			set
			{
				SetValue(AllowDragProperty, value);
			}
		}

		#region Event Handling
		/// <summary>
		/// Paired with the removal in Unloaded; removal with a new delegate works because delegates
		/// with the same target and method compare equal.
		/// </summary>
		private void ColourBox_Loaded(object sender, RoutedEventArgs e)
		{
			m_DragHelper.DragStarted += new EventHandler(DragHelper_DragStarted);
		}

		private void ColourBox_Unloaded(object sender, RoutedEventArgs e)
		{
			m_DragHelper.DragStarted -= new EventHandler(DragHelper_DragStarted);
		}

		protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			base.OnPreviewMouseDown(e);

			// Preview (tunnelling) overrides let the helper see presses and moves before child
			// elements can handle them.
			if (AllowDrag)
			{
				m_DragHelper.MouseDown(e);
			}
		}

		protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
		{
			base.OnPreviewMouseMove(e);

			if (AllowDrag)
			{
				m_DragHelper.MouseMove(e);
			}
		}

		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);

			// With no colour in the data the cursor shows no-drop; otherwise the effects offered
			// by the source are left unchanged.
			if (!m_DragHelper.IsColourPresent(e.Data))
			{
				e.Effects = DragDropEffects.None;
			}
		}

		protected override void OnDrop(DragEventArgs e)
		{
			base.OnDrop(e);

			if (m_DragHelper.IsColourPresent(e.Data))
			{
				Color droppedColor = m_DragHelper.GetColour(e.Data);
				Colour newColor = new Colour(droppedColor);

				if (Colour != null)
				{
					// Can't simply replace the value as we'd lose the binding.
					Colour.Rgb = newColor.Rgb;
				}
				else
				{
					// Just have to construct a new colour here.
					Colour = newColor;
				}
			}
		}

		private void DragHelper_DragStarted(object sender, EventArgs e)
		{
			Colour colour = Colour;
			// A null Colour means a detected drag gesture starts no drag.
			if (colour != null)
			{
				m_DragHelper.StartDragColour(colour.Color);
			}
		}
		#endregion
	}
}
