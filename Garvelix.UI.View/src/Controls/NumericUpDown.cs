/*
 * Implements a spin-box control whose double Value is held between Minimum and Maximum. Coercion
 * clamps every Value assignment, and a change to Minimum or Maximum re-runs that clamp so an
 * existing Value follows a narrowed range. Each effective Value change raises the bubbling
 * ValueChanged routed event with the old and new values. When the template is applied, the control
 * finds its text box and two repeat buttons by part name, binds the text box two-way to Value, and
 * steps Value by Increment when either button is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// These attributes declare the part names and visual states a template is expected to provide;
    /// OnApplyTemplate copes with any part being absent by null-checking each lookup.
    /// </summary>
    [TemplatePart(Name = ms_PartTextBoxName, Type = typeof(DoubleTextBox))]
    [TemplatePart(Name = ms_PartIncrementButtonName, Type = typeof(global::System.Windows.Controls.Primitives.RepeatButton))]
    [TemplatePart(Name = ms_PartDecrementButtonName, Type = typeof(global::System.Windows.Controls.Primitives.RepeatButton))]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Unfocused")]
    [TemplateVisualState(GroupName = "FocusStates", Name = "Focused")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "Disabled")]
    public class NumericUpDown : MuControl
    {
        #region Template Parts

        const string ms_PartTextBoxName = "PART_TextBox";
        const string ms_PartIncrementButtonName = "PART_IncrementButton";
        const string ms_PartDecrementButtonName = "PART_DecrementButton";

        #endregion

        #region "Dependency Properties"

        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty MinimumProperty;
        public static readonly DependencyProperty MaximumProperty;
        public static readonly DependencyProperty IncrementProperty;
        public static readonly DependencyProperty PrecisionProperty;
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty UnitSymbolProperty;

        #endregion

        #region "Property Change Handlers"

        static NumericUpDown()
        {
            // Initialise property changed events.
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(NumericUpDown),
                new UIPropertyMetadata(string.Empty, TextProperty_Changed));
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(0.0, MinimumProperty_Changed));
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(100.0, MaximumProperty_Changed));
            IncrementProperty = DependencyProperty.Register("Increment", typeof(double), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(1.0));
            PrecisionProperty = DependencyProperty.Register("Precision", typeof(int), typeof(NumericUpDown),
                new PropertyMetadata(1));
            // Registering ValueProperty_Coerce here makes the clamp run on every set and on each
            // explicit CoerceValue call.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(NumericUpDown),
                new FrameworkPropertyMetadata(0.0, ValueProperty_Changed, ValueProperty_Coerce));
            UnitSymbolProperty = DependencyProperty.Register("UnitSymbol", typeof(string), typeof(NumericUpDown),
                new PropertyMetadata(null));

            // Because the event bubbles, a containing element can handle ValueChanged for any
            // NumericUpDown beneath it.
            ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(NumericUpDown));

            // Points the default style key at this type, so the theme style keyed by NumericUpDown
            // is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static void TextProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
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

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public int Precision
        {
            get { return (int)GetValue(PrecisionProperty); }
            set { SetValue(PrecisionProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string UnitSymbol
        {
            get { return (string)GetValue(UnitSymbolProperty); }
            set { SetValue(UnitSymbolProperty, value); }
        }

        static void MinimumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var numericupdown = (NumericUpDown)obj;
            // Re-clamps the current Value against the new Minimum; without this, a raised Minimum
            // would leave Value below it until the next set.
            numericupdown.CoerceValue(ValueProperty);
        }

        static void MaximumProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var numericupdown = (NumericUpDown)obj;
            // Same re-clamp, here against a changed Maximum.
            numericupdown.CoerceValue(ValueProperty);
        }

        /// <summary>
        /// WPF calls this only when the effective, coerced value actually differs, so clamping 150
        /// to 100 while Value is already 100 raises no event.
        /// </summary>
        static void ValueProperty_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var numericupdown = (NumericUpDown)obj;
            var evtArgs = new RoutedPropertyChangedEventArgs<double>
                ((double)args.OldValue, (double)args.NewValue, NumericUpDown.ValueChangedEvent);

            numericupdown.RaiseEvent(evtArgs);
        }

        static object ValueProperty_Coerce(DependencyObject obj, object value)
        {
            var numericupdown = (NumericUpDown)obj;

            // Clamps into [Minimum, Maximum]: with the defaults 0 and 100, 150 becomes 100 and -5
            // becomes 0. If Minimum exceeds Maximum the outer Max wins, so the result is Minimum.
            return Math.Max(
                numericupdown.Minimum,
                Math.Min(numericupdown.Maximum, (double)value));
        }

        #endregion

        #region "Events"

        public static readonly RoutedEvent ValueChangedEvent;

        #endregion

        #region "Template Members"

        DoubleTextBox m_TextBox;
        global::System.Windows.Controls.Primitives.RepeatButton m_IncrementButton;
        global::System.Windows.Controls.Primitives.RepeatButton m_DecrementButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            m_TextBox = GetTemplateChild(ms_PartTextBoxName) as DoubleTextBox;
            m_IncrementButton = GetTemplateChild(ms_PartIncrementButtonName) as global::System.Windows.Controls.Primitives.RepeatButton;
            m_DecrementButton = GetTemplateChild(ms_PartDecrementButtonName) as global::System.Windows.Controls.Primitives.RepeatButton;

            if (m_TextBox != null)
            {
                // The binding source is this control itself, so changes to the text box's Value
                // flow back to this Value and pass through the same clamp.
                var binding = new Binding("Value");
                binding.Source = this;
                binding.Mode = BindingMode.TwoWay;
                m_TextBox.SetBinding(DoubleTextBox.ValueProperty, binding);
            }

            if (m_IncrementButton != null)
                m_IncrementButton.Click += new RoutedEventHandler(IncrementButton_Click);
            if (m_DecrementButton != null)
                m_DecrementButton.Click += new RoutedEventHandler(DecrementButton_Click);

            UpdateStates(false);
        }

        void IncrementButton_Click(object sender, RoutedEventArgs e)
        {
            var tmpVal = Value + Increment;
            // The step is taken only when the result stays in range, so it never lands on a
            // clamped value. With Value 99.5, Increment 1 and Maximum 100, 100.5 is out of range
            // and the click does nothing.
            if (tmpVal <= Maximum && tmpVal >= Minimum)
                Value += Increment;
        }

        void DecrementButton_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the increment check: with Value 0.5, Increment 1 and Minimum 0, -0.5 is
            // rejected and Value stays 0.5.
            var tmpVal = Value - Increment;
            if (tmpVal <= Maximum && tmpVal >= Minimum)
                Value -= Increment;
        }

        #endregion
    }
}
