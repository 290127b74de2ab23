/*
 * Provides a templated numeric editor that finds a Slider part and a NumericUpDown part and adds
 * its own input handling to them. The mouse wheel steps Value by SmallChange per notch, and a
 * middle click on the slider resets it to DefaultValue. In the text box, Up or Down steps by
 * SmallChange, or by LargeChange with Shift held. Value is coerced into Minimum..Maximum and
 * coerced again whenever either bound changes. When IsSelectionRangeEnabled is set, a changed
 * Value outside SelectionStart..SelectionEnd is assigned back inside that range. IsDragging
 * follows mouse capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garvelix.UI.Library.Extensions;

namespace Garvelix.UI.View.Controls
{
    [TemplatePart(Name = ms_PartSliderName, Type = typeof(Slider))]
    [TemplatePart(Name = ms_PartTextBoxName, Type = typeof(NumericUpDown))]
    public class EditSlider : UserControl
    {
        private const string ms_PartSliderName = "PART_Slider";
        private const string ms_PartTextBoxName = "PART_TextBox";

        /// <summary>
        /// The current template parts are kept so that OnApplyTemplate can detach handlers from the
        /// previous template's parts before attaching to the new ones.
        /// </summary>
        private Slider m_PartSlider;
        private NumericUpDown m_PartTextBox;

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(EditSlider), new PropertyMetadata(0.0, new PropertyChangedCallback(MinimumProperty_Changed)));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(EditSlider), new PropertyMetadata(100.0, new PropertyChangedCallback(MaximumProperty_Changed)));
        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(EditSlider), new PropertyMetadata(0.1));
        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(EditSlider), new PropertyMetadata(1.0));
        /// <summary>
        /// WPF runs the coerce callback before the change callback, so ValueProperty_Changed always
        /// sees a value already clamped to Minimum and Maximum.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(EditSlider), new PropertyMetadata(0.0, new PropertyChangedCallback(ValueProperty_Changed), new CoerceValueCallback(ValueProperty_CoerceValue)));
        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register("DefaultValue", typeof(double), typeof(EditSlider), new PropertyMetadata(0.0));
        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision", typeof(int), typeof(EditSlider), new PropertyMetadata(1));
        public static readonly DependencyProperty IsSelectionRangeEnabledProperty = DependencyProperty.Register("IsSelectionRangeEnabled", typeof(Boolean), typeof(EditSlider), new PropertyMetadata(false));
        public static readonly DependencyProperty SelectionStartProperty = DependencyProperty.Register("SelectionStart", typeof(double), typeof(EditSlider), new PropertyMetadata(0.0));
        public static readonly DependencyProperty UnitSymbolProperty = DependencyProperty.Register("UnitSymbol", typeof(String), typeof(EditSlider), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectionEndProperty = DependencyProperty.Register("SelectionEnd", typeof(double), typeof(EditSlider), new PropertyMetadata(0.0));
        public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register("IsDragging", typeof(bool), typeof(EditSlider), new PropertyMetadata(false));

        public EditSlider()
        {
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double SmallChange
        {
            get { return (double)GetValue(SmallChangeProperty); }
            set { SetValue(SmallChangeProperty, value); }
        }

        public double LargeChange
        {
            get { return (double)GetValue(LargeChangeProperty); }
            set { SetValue(LargeChangeProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double DefaultValue
        {
            get { return (double)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        public Boolean IsSelectionRangeEnabled
        {
            get { return (Boolean)GetValue(IsSelectionRangeEnabledProperty); }
            set { SetValue(IsSelectionRangeEnabledProperty, value); }
        }

        public double SelectionStart
        {
            get { return (double)GetValue(SelectionStartProperty); }
            set { SetValue(SelectionStartProperty, value); }
        }

        public String UnitSymbol
        {
            get { return (String)GetValue(UnitSymbolProperty); }
            set { SetValue(UnitSymbolProperty, value); }
        }

        public double SelectionEnd
        {
            get { return (double)GetValue(SelectionEndProperty); }
            set { SetValue(SelectionEndProperty, value); }
        }

        public Boolean IsDragging
        {
            get { return (Boolean)GetValue(IsDraggingProperty); }
            set { SetValue(IsDraggingProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            // Detaching first means a reapplied template leaves no handlers on discarded parts and
            // never subscribes the same part twice. A freshly built delegate still removes the old
            // one, because delegates compare by target and method.
            if (m_PartSlider != null)
            {
                m_PartSlider.MouseWheel -= new MouseWheelEventHandler(PartSlider_MouseWheel);
                m_PartSlider.MouseDown -= new MouseButtonEventHandler(PartSlider_MouseDown);
            }

            // A missing or differently typed part yields null, and its input handling is then not
            // attached, so a template may leave out either part.
            m_PartSlider = GetTemplateChild(ms_PartSliderName) as Slider;
            if (m_PartSlider != null)
            {
                m_PartSlider.MouseWheel += new MouseWheelEventHandler(PartSlider_MouseWheel);
                m_PartSlider.MouseDown += new MouseButtonEventHandler(PartSlider_MouseDown);
            }

            if (m_PartTextBox != null)
            {
                m_PartTextBox.PreviewKeyDown -= new KeyEventHandler(PartTextBox_PreviewKeyDown);
                m_PartTextBox.MouseWheel -= new MouseWheelEventHandler(PartTextBox_MouseWheel);
            }

            m_PartTextBox = GetTemplateChild(ms_PartTextBoxName) as NumericUpDown;
            if (m_PartTextBox != null)
            {
                m_PartTextBox.PreviewKeyDown += new KeyEventHandler(PartTextBox_PreviewKeyDown);
                m_PartTextBox.MouseWheel += new MouseWheelEventHandler(PartTextBox_MouseWheel);
            }
        }

        /// <summary>
        /// IsDragging is true from the moment this control's capture event fires until capture is
        /// lost.
        /// </summary>
        protected override void OnGotMouseCapture(MouseEventArgs e)
        {
            base.OnGotMouseCapture(e);
            IsDragging = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            IsDragging = false;
        }

        private void PartSlider_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel notch reports a Delta of 120, so every notch moves Value by one
            // SmallChange. For example, a Delta of -240 with SmallChange 0.1 gives -0.2. Marking
            // the event handled stops the wheel from also reaching enclosing elements such as a
            // ScrollViewer.
            Value += e.Delta / 120.0f * SmallChange;
            e.Handled = true;
        }

        private void PartSlider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The reset happens only on the middle button's press. DefaultValue still passes
            // through Value's coercion, so a default outside Minimum..Maximum ends up clamped.
            if (e.ChangedButton == MouseButton.Middle && e.ButtonState == MouseButtonState.Pressed)
            {
                Value = DefaultValue;
            }
        }

        private void PartTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Uses the same per-notch step as the slider, so the wheel behaves the same over
            // either part.
            Value += e.Delta / 120.0f * SmallChange;
            e.Handled = true;
        }

        private void PartTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up)
            {
                // Modifiers must equal Shift exactly, so Shift+Ctrl takes the SmallChange path.
                // The key is not marked handled, so it continues on to the NumericUpDown.
                if (Keyboard.Modifiers == ModifierKeys.Shift) Value += LargeChange;
                else Value += SmallChange;
            }
            else if (e.Key == Key.Down)
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift) Value -= LargeChange;
                else Value -= SmallChange;
            }
        }

        private static void MinimumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            EditSlider editSlider = (EditSlider)obj;
            // Re-coercing keeps Value inside the new bounds. WPF coerces from the last value set:
            // with Value set to 80, lowering Maximum to 50 shows 50, and raising it back to 100
            // restores 80.
            editSlider.CoerceValue(ValueProperty);
        }

        private static void MaximumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            EditSlider editSlider = (EditSlider)obj;
            editSlider.CoerceValue(ValueProperty);
        }

        private static void ValueProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            EditSlider editSlider = (EditSlider)obj;
            double value = (double)e.NewValue;

            if (editSlider.IsSelectionRangeEnabled == true)
            {
                if (value < editSlider.SelectionStart || value > editSlider.SelectionEnd)
                {
                    // Assigning Value inside its own change callback starts a nested set. The
                    // clamped value then lies in range, so the nested callback does nothing. For
                    // example, with selection 10..20 and bounds 0..100, setting 25 is coerced to
                    // 25 and then reassigned to 20. Only changes are checked, so a value set
                    // before the range was enabled stays until Value next changes.
                    editSlider.Value = value.Clamp(editSlider.SelectionStart, editSlider.SelectionEnd);
                }
            }
        }

        private static object ValueProperty_CoerceValue(DependencyObject obj, object value)
        {
            EditSlider editSlider = (EditSlider)obj;
            double newValue = (double)value;

            // Clamping reads the current Minimum and Maximum at coercion time, which is why their
            // change callbacks call CoerceValue.
            newValue = newValue.Clamp(editSlider.Minimum, editSlider.Maximum);

            return newValue;
        }
    }
}
