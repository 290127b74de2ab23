/*
 * Edits a TimeSpan through up to four templated integer text boxes for hours, minutes, seconds and
 * milliseconds, plus up and down repeat buttons. Time is the master value: it is cut down to a
 * multiple of Precision milliseconds and clamped between MinimumTime and MaximumTime. Its change
 * callback then copies its components into Hours, Minutes, Seconds and Milliseconds and raises the
 * bubbling TimeChanged event. Edits flow the other way through two-way bindings from each text box
 * to its component property, whose callback rebuilds Time in SyncTimeFromHMSms, and the
 * m_IsUpdatingTime flag stops that rebuild while Time is being copied out. Keyboard, wheel and
 * button input works only after OnApplyTemplate has found and hooked the parts.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;

namespace Garvelix.UI.View.Controls
{
    /// <summary>
    /// The template names its parts with these keys. Each part is optional, because OnApplyTemplate
    /// skips any part it cannot find or whose type does not match.
    /// </summary>
    [TemplatePart(Name = ms_PartHoursName, Type = typeof(IntegerTextBox))]
    [TemplatePart(Name = ms_PartMinutesName, Type = typeof(IntegerTextBox))]
    [TemplatePart(Name = ms_PartSecondsName, Type = typeof(IntegerTextBox))]
    [TemplatePart(Name = ms_PartMillisecondsName, Type = typeof(IntegerTextBox))]
    [TemplatePart(Name = ms_PartUpButtonName, Type = typeof(RepeatButton))]
    [TemplatePart(Name = ms_PartDownButtonName, Type = typeof(RepeatButton))]
    public class TimeBox : Control
    {
        /// <summary>
        /// TimeChanged Routed Event Args
        /// </summary>
        public class TimeChangedRoutedEventArgs : RoutedEventArgs
        {
            /// <summary>
            /// Gets or sets the new time.
            /// </summary>
            /// <value>The new time.</value>
            public TimeSpan NewTime { get; set; }

            /// <summary>
            /// Gets or sets the old time.
            /// </summary>
            /// <value>The old time.</value>
            public TimeSpan OldTime { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="T:TimeChangedRoutedEventArgs"/> class.
            /// </summary>
            /// <param name="routedEvent">The routed event.</param>
            public TimeChangedRoutedEventArgs(RoutedEvent routedEvent)
                : base(routedEvent)
            {
            }
        }

        /// <summary>
        /// TimeChanged Routed Event Handler
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="TimeBox.TimeChangedRoutedEventArgs"/> instance containing the event data.</param>
        public delegate void TimeChangedEventHandler(object sender, TimeChangedRoutedEventArgs e);

        #region Private Member Fields
        /// <summary>
        /// OnApplyTemplate looks up the template parts under these names, so they must match the
        /// Name values used in the control template.
        /// </summary>
        private const string ms_PartHoursName = "PART_Hours";
        private const string ms_PartMinutesName = "PART_Minutes";
        private const string ms_PartSecondsName = "PART_Seconds";
        private const string ms_PartMillisecondsName = "PART_Milliseconds";
        private const string ms_PartUpButtonName = "PART_UpButton";
        private const string ms_PartDownButtonName = "PART_DownButton";

        public static readonly DependencyProperty MinimumTimeProperty;
        public static readonly DependencyProperty MaximumTimeProperty;
        public static readonly DependencyProperty TimeProperty;
        public static readonly DependencyProperty HoursProperty;
        public static readonly DependencyProperty MinutesProperty;
        public static readonly DependencyProperty SecondsProperty;
        public static readonly DependencyProperty MillisecondsProperty;
        public static readonly DependencyProperty IsReadOnlyProperty;
        public static readonly DependencyProperty PrecisionProperty;
        /// <summary>
        /// The event bubbles, so ancestor elements also receive TimeChanged. It is raised only from
        /// TimeProperty_Changed.
        /// </summary>
        public static readonly RoutedEvent TimeChangedEvent;

        /// <summary>
        /// The field that the up and down buttons act on. OnApplyTemplate sets a default, and
        /// TextBox_GotFocus replaces it whenever a field gains focus.
        /// </summary>
        private IntegerTextBox m_SelectedTextBox;
        private IntegerTextBox m_HoursTextBox;
        private IntegerTextBox m_MinutesTextBox;
        private IntegerTextBox m_SecondsTextBox;
        private IntegerTextBox m_MillisecondsTextBox;
        private RepeatButton m_IncrementButton;
        private RepeatButton m_DecrementButton;

        /// <summary>
        /// True while TimeProperty_Changed copies Time into the component properties.
        /// SyncTimeFromHMSms checks it so that half-updated components are not written back into
        /// Time. It is set and cleared only through BeginUpdateTime and EndUpdateTime.
        /// </summary>
        private bool m_IsUpdatingTime;
        #endregion

        #region Construction
        /// <summary>
        /// Initializes the <see cref="TimeBox"/> class.
        /// </summary>
        static TimeBox()
        {
            // MinimumTime defaults to zero. Its callback pushes the new per-field minimums to the
            // text boxes and then re-coerces Time.
            MinimumTimeProperty = DependencyProperty.Register(
                "MinimumTime",
                typeof(TimeSpan),
                typeof(TimeBox),
                new UIPropertyMetadata(
                    TimeSpan.Zero,
                    MinimumTimeProperty_Changed));

            MaximumTimeProperty = DependencyProperty.Register(
                "MaximumTime",
                typeof(TimeSpan),
                typeof(TimeBox),
                new UIPropertyMetadata(
                    // Default is one hour - one millisecond.
                    new TimeSpan(0, 0, 59, 59, 999),
                    MaximumTimeProperty_Changed));

            // Time has both a change callback and a coerce callback. Every value set passes
            // through TimeProperty_CoerceValue before it is stored, including values from the
            // buttons, the wheel and the component properties.
            TimeProperty = DependencyProperty.Register(
                "Time",
                typeof(TimeSpan),
                typeof(TimeBox),
                new UIPropertyMetadata(
                    // Default is zero.
                    new TimeSpan(0, 0, 0),
                    TimeProperty_Changed,
                    TimeProperty_CoerceValue));

            // Each of the four component properties starts at 0. Each has a callback that updates
            // its text box and rebuilds Time.
            HoursProperty = DependencyProperty.Register(
                "Hours",
                typeof(int),
                typeof(TimeBox),
                new UIPropertyMetadata(
                    0,
                    HoursProperty_Changed));

            MinutesProperty = DependencyProperty.Register(
                "Minutes",
                typeof(int),
                typeof(TimeBox),
                new UIPropertyMetadata(
                    0,
                    MinutesProperty_Changed));

            SecondsProperty = DependencyProperty.Register(
                "Seconds",
                typeof(int),
                typeof(TimeBox),
                new UIPropertyMetadata(
                    0,
                    SecondsProperty_Changed));

            MillisecondsProperty = DependencyProperty.Register(
                "Milliseconds",
                typeof(int),
                typeof(TimeBox),
                new UIPropertyMetadata(
                    0,
                    MillisecondsProperty_Changed));

            // IsReadOnly has no callback. The input handlers below test each text box's own
            // IsReadOnly property, not this one.
            IsReadOnlyProperty = DependencyProperty.Register(
                "IsReadOnly",
                typeof(bool),
                typeof(TimeBox),
                new PropertyMetadata(false));


            // Precision is the step in milliseconds used by coercion, the millisecond buttons and
            // the wheel; the default of 1 keeps whole milliseconds. It has no change callback, so
            // a new Precision affects Time only at the next set or coercion.
            PrecisionProperty = DependencyProperty.Register(
                "Precision",
                typeof(int),
                typeof(TimeBox),
                new PropertyMetadata(1));


            TimeChangedEvent = EventManager.RegisterRoutedEvent(
                "TimeChanged",
                RoutingStrategy.Bubble,
                typeof(TimeChangedEventHandler),
                typeof(TimeBox));

            // Points the default style lookup at the TimeBox type, so the theme style for TimeBox
            // supplies the template and its parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeBox), new FrameworkPropertyMetadata(typeof(TimeBox)));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the minimum time.
        /// </summary>
        /// <value>The minimum time.</value>
        public TimeSpan MinimumTime
        {
            get
            {
                return (TimeSpan)GetValue(MinimumTimeProperty);
            }

            set
            {
                SetValue(MinimumTimeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the maximum time.
        /// </summary>
        /// <value>The maximum time.</value>
        public TimeSpan MaximumTime
        {
            get
            {
                return (TimeSpan)GetValue(MaximumTimeProperty);
            }

            set
            {
                SetValue(MaximumTimeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the time of day.
        /// </summary>
        /// <value>The time of day.</value>
        public TimeSpan Time
        {
            get
            {
                return (TimeSpan)GetValue(TimeProperty);
            }

            set
            {
                SetValue(TimeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the hours.
        /// </summary>
        /// <value>The hours.</value>
        public int Hours
        {
            get
            {
                return (int)GetValue(HoursProperty);
            }

            set
            {
                SetValue(HoursProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the minutes.
        /// </summary>
        /// <value>The minutes.</value>
        public int Minutes
        {
            get
            {
                return (int)GetValue(MinutesProperty);
            }

            set
            {
                SetValue(MinutesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the seconds.
        /// </summary>
        /// <value>The seconds.</value>
        public int Seconds
        {
            get
            {
                return (int)GetValue(SecondsProperty);
            }

            set
            {
                SetValue(SecondsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the milliseconds.
        /// </summary>
        /// <value>The milliseconds.</value>
        public int Milliseconds
        {
            get
            {
                return (int)GetValue(MillisecondsProperty);
            }

            set
            {
                SetValue(MillisecondsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether the time is readonly.
        /// </summary>
        /// <value>Whether the time is readonly.</value>
        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }

            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the display precision.
        /// </summary>
        /// <value>The precision.</value>
        public int Precision
        {
            get
            {
                return (int)GetValue(PrecisionProperty);
            }

            set
            {
                SetValue(PrecisionProperty, value);
            }
        }
        #endregion
        #region Overridden Public Methods
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Unhook PART_Hours events.
            if (m_HoursTextBox != null)
            {
                // The handlers are removed from the previous parts first. Without this,
                // re-applying a template would leave an old part still editing this control, or
                // would hook the same part twice.
                m_HoursTextBox.PreviewKeyDown -= new KeyEventHandler(this.TextBox_PreviewKeyDown);
                m_HoursTextBox.PreviewKeyUp -= new KeyEventHandler(this.TextBox_PreviewKeyUp);
                m_HoursTextBox.MouseWheel -= new MouseWheelEventHandler(this.TextBox_MouseWheel);
                m_HoursTextBox.GotFocus -= new RoutedEventHandler(this.TextBox_GotFocus);
                m_HoursTextBox.LostFocus -= new RoutedEventHandler(this.TextBox_LostFocus);
            }

            // Unhook PART_Minutes events.
            if (m_MinutesTextBox != null)
            {
                m_MinutesTextBox.PreviewKeyDown -= new KeyEventHandler(this.TextBox_PreviewKeyDown);
                m_MinutesTextBox.PreviewKeyUp -= new KeyEventHandler(this.TextBox_PreviewKeyUp);
                m_MinutesTextBox.MouseWheel -= new MouseWheelEventHandler(this.TextBox_MouseWheel);
                m_MinutesTextBox.GotFocus -= new RoutedEventHandler(this.TextBox_GotFocus);
                m_MinutesTextBox.LostFocus -= new RoutedEventHandler(this.TextBox_LostFocus);
            }

            // Unhook PART_Seconds events.
            if (m_SecondsTextBox != null)
            {
                m_SecondsTextBox.PreviewKeyDown -= new KeyEventHandler(this.TextBox_PreviewKeyDown);
                m_SecondsTextBox.PreviewKeyUp -= new KeyEventHandler(this.TextBox_PreviewKeyUp);
                m_SecondsTextBox.MouseWheel -= new MouseWheelEventHandler(this.TextBox_MouseWheel);
                m_SecondsTextBox.GotFocus -= new RoutedEventHandler(this.TextBox_GotFocus);
                m_SecondsTextBox.LostFocus -= new RoutedEventHandler(this.TextBox_LostFocus);
            }

            // Unhook PART_Milliseconds events.
            if (m_MillisecondsTextBox != null)
            {
                m_MillisecondsTextBox.PreviewKeyDown -= new KeyEventHandler(this.TextBox_PreviewKeyDown);
                m_MillisecondsTextBox.PreviewKeyUp -= new KeyEventHandler(this.TextBox_PreviewKeyUp);
                m_MillisecondsTextBox.MouseWheel -= new MouseWheelEventHandler(this.TextBox_MouseWheel);
                m_MillisecondsTextBox.GotFocus -= new RoutedEventHandler(this.TextBox_GotFocus);
                m_MillisecondsTextBox.LostFocus -= new RoutedEventHandler(this.TextBox_LostFocus);
            }

            // Unhook PART_UpButton events.
            if (m_IncrementButton != null)
                m_IncrementButton.Click -= new RoutedEventHandler(IncrementButton_Click);

            // Unhook PART_DownButton events.
            if (m_DecrementButton != null)
                m_DecrementButton.Click -= new RoutedEventHandler(DecrementButton_Click);

            // Fetch PART_Hours from the template.
            m_HoursTextBox = GetTemplateChild(ms_PartHoursName) as IntegerTextBox;
            // Each field takes its limits from the matching component of MinimumTime and
            // MaximumTime. With the default maximum of 0:59:59.999, the hours box gets minimum 0
            // and maximum 0.
            if (m_HoursTextBox != null)
            {
                // Set properties.
                m_HoursTextBox.Minimum = MinimumTime.Hours;
                m_HoursTextBox.Maximum = MaximumTime.Hours;

                // Hook events.
                HookTextBox(m_HoursTextBox);

                // Establish binding.
                Binding hoursBinding = new Binding("Hours");
                // The two-way binding keeps the text box's Value and the Hours property mirrored.
                // Typed and arrow-key changes therefore reach HoursProperty_Changed and, from
                // there, Time.
                hoursBinding.Source = this;
                hoursBinding.Mode = BindingMode.TwoWay;
                m_HoursTextBox.SetBinding(IntegerTextBox.ValueProperty, hoursBinding);

                // Default the selected control to PART_Hours.
                m_SelectedTextBox = m_HoursTextBox;
            }

            // Fetch PART_Minutes from the template.
            m_MinutesTextBox = GetTemplateChild(ms_PartMinutesName) as IntegerTextBox;
            // Hours, minutes and seconds each overwrite m_SelectedTextBox when found, so the last
            // of them present becomes the default target for the buttons. When all three are
            // present, that target is seconds.
            if (m_MinutesTextBox != null)
            {

                // Set properties.
                m_MinutesTextBox.Minimum = MinimumTime.Minutes;
                m_MinutesTextBox.Maximum = MaximumTime.Minutes;

                // Hook events.
                HookTextBox(m_MinutesTextBox);

                // Establish binding.
                Binding minutesBinding = new Binding("Minutes");
                minutesBinding.Source = this;
                minutesBinding.Mode = BindingMode.TwoWay;
                m_MinutesTextBox.SetBinding(IntegerTextBox.ValueProperty, minutesBinding);

                // Default the selected control to PART_Minutes.
                m_SelectedTextBox = m_MinutesTextBox;
            }

            // Fetch PART_Seconds from the template.
            m_SecondsTextBox = GetTemplateChild(ms_PartSecondsName) as IntegerTextBox;
            if (m_SecondsTextBox != null)
            {
                // Set properties.
                m_SecondsTextBox.Minimum = MinimumTime.Seconds;
                m_SecondsTextBox.Maximum = MaximumTime.Seconds;

                // Hook events.
                HookTextBox(m_SecondsTextBox);

                // Establish binding.
                Binding secondsBinding = new Binding("Seconds");
                secondsBinding.Source = this;
                secondsBinding.Mode = BindingMode.TwoWay;
                m_SecondsTextBox.SetBinding(IntegerTextBox.ValueProperty, secondsBinding);

                // Default the selected control to PART_Seconds.
                m_SelectedTextBox = m_SecondsTextBox;
            }

            // Fetch PART_Milliseconds from the template.
            m_MillisecondsTextBox = GetTemplateChild(ms_PartMillisecondsName) as IntegerTextBox;
            if (m_MillisecondsTextBox != null)
            {
                // Set properties.
                m_MillisecondsTextBox.Minimum = MinimumTime.Milliseconds;
                m_MillisecondsTextBox.Maximum = MaximumTime.Milliseconds;

                // Hook events.
                HookTextBox(m_MillisecondsTextBox);

                // Establish binding.
                Binding millisecondsBinding = new Binding("Milliseconds");
                millisecondsBinding.Source = this;
                millisecondsBinding.Mode = BindingMode.TwoWay;
                m_MillisecondsTextBox.SetBinding(IntegerTextBox.ValueProperty, millisecondsBinding);

                // Default the selected control to PART_Milliseconds if no other part was found.
                if (m_SelectedTextBox == null)
                {
                    m_SelectedTextBox = m_MillisecondsTextBox;
                }
            }

            // Fetch PART_UpButton from the template.
            m_IncrementButton = GetTemplateChild(ms_PartUpButtonName) as RepeatButton;
            // A repeat button raises Click repeatedly while held, so the click handlers step Time
            // once per repeat.
            if (m_IncrementButton != null)
                m_IncrementButton.Click += new RoutedEventHandler(IncrementButton_Click);

            // Fetch PART_DownButton from the template.
            m_DecrementButton = GetTemplateChild(ms_PartDownButtonName) as RepeatButton;
            if (m_DecrementButton != null)
                m_DecrementButton.Click += new RoutedEventHandler(DecrementButton_Click);
        }

        /// <summary>
        /// Attaches the five input handlers to one field. OnApplyTemplate removes the same set from
        /// the old parts before it hooks the new ones.
        /// </summary>
        private void HookTextBox(TextBox textBox)
        {
            // Hook events.
            textBox.PreviewKeyDown += new KeyEventHandler(this.TextBox_PreviewKeyDown);
            textBox.PreviewKeyUp += new KeyEventHandler(this.TextBox_PreviewKeyUp);
            textBox.MouseWheel += new MouseWheelEventHandler(this.TextBox_MouseWheel);
            textBox.GotFocus += new RoutedEventHandler(this.TextBox_GotFocus);
            textBox.LostFocus += new RoutedEventHandler(this.TextBox_LostFocus);
        }

        /// <summary>
        /// Removes the handlers that HookTextBox adds. Delegate removal matches on target and
        /// method, so new delegate instances detach the earlier ones.
        /// </summary>
        private void UnhookTextBox(TextBox textBox)
        {
            // Unhook events.
            textBox.PreviewKeyDown -= new KeyEventHandler(this.TextBox_PreviewKeyDown);
            textBox.PreviewKeyUp -= new KeyEventHandler(this.TextBox_PreviewKeyUp);
            textBox.MouseWheel -= new MouseWheelEventHandler(this.TextBox_MouseWheel);
            textBox.GotFocus -= new RoutedEventHandler(this.TextBox_GotFocus);
            textBox.LostFocus -= new RoutedEventHandler(this.TextBox_LostFocus);
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Occurs when the time is changed.
        /// </summary>
        public event TimeChangedEventHandler TimeChanged
        {
            // Handlers are stored by the routed event system through AddHandler, so TimeChanged
            // can also be handled on any ancestor as it bubbles.
            add { AddHandler(TimeChangedEvent, value); }
            remove { RemoveHandler(TimeChangedEvent, value); }
        }

        /// <summary>
        /// Raises the <see cref="E:TimeChanged"/> event.
        /// </summary>
        /// <param name="newTime">The new time.</param>
        /// <param name="oldTime">The old time.</param>
        private void OnTimeChanged(TimeSpan newTime, TimeSpan oldTime)
        {
            // Builds the args with both values and raises them from this control. It is called
            // only after the components have been updated, so handlers see Hours through
            // Milliseconds that match the new Time.
            TimeChangedRoutedEventArgs e = new TimeChangedRoutedEventArgs(TimeChangedEvent);
            e.NewTime = newTime;
            e.OldTime = oldTime;
            RaiseEvent(e);
        }
        #endregion

        #region Navigation Methods
        /// <summary>
        /// Returns the field to the left for Left-arrow navigation, or null for hours or an unknown
        /// box. Only the step from milliseconds to seconds checks that the target is Visible. The
        /// steps to minutes and to hours return the stored field, which is null when that part is
        /// missing.
        /// </summary>
        private IntegerTextBox GetPreviousTextBox(IntegerTextBox textBox)
        {
            IntegerTextBox prevTextBox = null;

            if (textBox == m_MillisecondsTextBox)
            {
                prevTextBox = m_SecondsTextBox;
            }
            else if (textBox == m_SecondsTextBox)
            {
                prevTextBox = m_MinutesTextBox;
                return prevTextBox;
            }
            else if (textBox == m_MinutesTextBox)
            {
                prevTextBox = m_HoursTextBox;
                return prevTextBox;
            }

            if (prevTextBox != null && prevTextBox.Visibility == Visibility.Visible)
            {
                return prevTextBox;
            }

            return null;
        }

        /// <summary>
        /// Returns the field to the right, or null for milliseconds. Only the step from hours to
        /// minutes checks that the target is Visible. The minutes-to-seconds and
        /// seconds-to-milliseconds steps return the stored field, which is null when the part is
        /// missing. The null returned for milliseconds is what stops TextBox_PreviewKeyUp from
        /// advancing past it.
        /// </summary>
        private IntegerTextBox GetNextTextBox(IntegerTextBox textBox)
        {
            IntegerTextBox nextTextBox = null;

            if (textBox == m_HoursTextBox)
            {
                nextTextBox = m_MinutesTextBox;
            }
            else if (textBox == m_MinutesTextBox)
            {
                nextTextBox = m_SecondsTextBox;
                return nextTextBox;
            }
            else if (textBox == m_SecondsTextBox)
            {
                nextTextBox = m_MillisecondsTextBox;
                return nextTextBox;
            }

            if (nextTextBox != null && nextTextBox.Visibility == Visibility.Visible)
            {
                return nextTextBox;
            }

            return null;
        }
        #endregion

        #region Control EventHandlers
        /// <summary>
        /// Manages changes for the <see cref="P:Time"/> property.
        /// </summary>
        /// <param name="sender">The <see cref="DependencyObject"/> firing events.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void TimeProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs after coercion, with the stored value. Each component is set only when it
            // differs, and BeginUpdateTime comes first so the component callbacks skip
            // SyncTimeFromHMSms. Otherwise, going from 0:01:59 to 0:02:00, setting Minutes to 2
            // while Seconds is still 59 would rebuild 0:02:59 and overwrite the new Time.
            TimeBox timeBox = (TimeBox)sender;
            TimeSpan newTime = (TimeSpan)e.NewValue;
            TimeSpan oldTime = (TimeSpan)e.OldValue;

            if (timeBox.m_IsUpdatingTime == false)
            {
                // Always mirror the Time in the Hours, Minutes and Seconds properties.
                timeBox.BeginUpdateTime();
                if (timeBox.Hours != newTime.Hours)
                {
                    timeBox.Hours = newTime.Hours;
                }
                if (timeBox.Minutes != newTime.Minutes)
                {
                    timeBox.Minutes = newTime.Minutes;
                }
                if (timeBox.Seconds != newTime.Seconds)
                {
                    timeBox.Seconds = newTime.Seconds;
                }
                if (timeBox.Milliseconds != newTime.Milliseconds)
                {
                    timeBox.Milliseconds = newTime.Milliseconds;
                }
                // The flag is cleared before the event, so a handler that sets a component
                // rebuilds Time normally.
                timeBox.EndUpdateTime();

                // Fire TimeChanged event.
                timeBox.OnTimeChanged(timeBox.Time, oldTime);
            }
        }

        /// <summary>
        /// Ensures the <see cref="P:Time"/> property falls in line with the range defined the by the <see cref="P:MinimumTime"/> and <see cref="P:MaximumTime"/> properties as well as adjusting for any rounding imposed by the <see cref="P:Precision"/> property.
        /// </summary>
        /// <param name="sender">The <see cref="DependencyObject"/> firing events.</param>
        /// <param name="value">The value to coerce.</param>
        /// <returns>The coerced value.</returns>
        private static object TimeProperty_CoerceValue(DependencyObject sender, object value)
        {
            // Truncates to a multiple of Precision, then clamps. With Precision 10, 1234.567 ms
            // minus 1234.567 % 10 (which is 4.567) gives 1230 ms; with the default of 1, only the
            // sub-millisecond part is dropped. Negative totals move toward zero, because % keeps
            // the sign. Precision must be non-zero, since % 0 yields NaN and
            // TimeSpan.FromMilliseconds throws on NaN.
            TimeBox timeBox = (TimeBox)sender;
            TimeSpan time = (TimeSpan)value;

            // Apply precision to the time value.
            TimeSpan coercedTime = TimeSpan.FromMilliseconds(time.TotalMilliseconds - time.TotalMilliseconds % timeBox.Precision);

            // A clamped result is the bound itself and is not re-rounded to Precision. For
            // example, the default maximum 0:59:59.999 stays as it is even with Precision 10.
            if (coercedTime < timeBox.MinimumTime)
            {
                return timeBox.MinimumTime;
            }

            if (coercedTime > timeBox.MaximumTime)
            {
                return timeBox.MaximumTime;
            }

            return coercedTime;
        }

        /// <summary>
        /// Keeps each field's Minimum equal to the matching component of MinimumTime; for example,
        /// MinimumTime 1:30:00 gives the hours field minimum 1 and the minutes field minimum 30. It
        /// then re-coerces Time, so a value now below the minimum moves up to it. If that changes
        /// the stored value, TimeProperty_Changed updates the components and raises TimeChanged.
        /// </summary>
        private static void MinimumTimeProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBox timeBox = (TimeBox)sender;

            if (timeBox.m_HoursTextBox != null)
            {
                timeBox.m_HoursTextBox.Minimum = timeBox.MinimumTime.Hours;
            }
            if (timeBox.m_MinutesTextBox != null)
            {
                timeBox.m_MinutesTextBox.Minimum = timeBox.MinimumTime.Minutes;
            }
            if (timeBox.m_SecondsTextBox != null)
            {
                timeBox.m_SecondsTextBox.Minimum = timeBox.MinimumTime.Seconds;
            }
            if (timeBox.m_MillisecondsTextBox != null)
            {
                timeBox.m_MillisecondsTextBox.Minimum = timeBox.MinimumTime.Milliseconds;
            }

            // Update Time value after Minimum value has changed.
            timeBox.CoerceValue(TimeBox.TimeProperty);
        }

        /// <summary>
        /// Works like MinimumTimeProperty_Changed for the upper bound. It updates each field's
        /// Maximum from the matching component and re-coerces Time, so lowering MaximumTime below
        /// the current Time pulls Time down to it.
        /// </summary>
        private static void MaximumTimeProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBox timeBox = (TimeBox)sender;

            if (timeBox.m_HoursTextBox != null)
            {
                timeBox.m_HoursTextBox.Maximum = timeBox.MaximumTime.Hours;
            }

            if (timeBox.m_MinutesTextBox != null)
            {
                timeBox.m_MinutesTextBox.Maximum = timeBox.MaximumTime.Minutes;
            }

            if (timeBox.m_SecondsTextBox != null)
            {
                timeBox.m_SecondsTextBox.Maximum = timeBox.MaximumTime.Seconds;
            }

            if (timeBox.m_MillisecondsTextBox != null)
            {
                timeBox.m_MillisecondsTextBox.Maximum = timeBox.MaximumTime.Milliseconds;
            }

            // Update Time value after Maximum value has changed.
            timeBox.CoerceValue(TimeBox.TimeProperty);
        }

        /// <summary>
        /// Pushes Hours into its field in addition to what the two-way binding does. It then asks
        /// SyncTimeFromHMSms to rebuild Time from all four components.
        /// </summary>
        private static void HoursProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBox timeBox = (TimeBox)sender;

            if (timeBox.m_HoursTextBox != null)
            {
                timeBox.m_HoursTextBox.Value = timeBox.Hours;
            }

            // Don't sync the time from the hours when we're manually updating it.
            timeBox.SyncTimeFromHMSms();
        }

        /// <summary>
        /// Follows the same pattern as HoursProperty_Changed, for the minutes field.
        /// </summary>
        private static void MinutesProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBox timeBox = (TimeBox)sender;

            if (timeBox.m_MinutesTextBox != null)
            {
                timeBox.m_MinutesTextBox.Value = timeBox.Minutes;
            }

            // Don't sync the time from the minutes when we're manually updating it.
            timeBox.SyncTimeFromHMSms();
        }

        private static void SecondsProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBox timeBox = (TimeBox)sender;

            if (timeBox.m_SecondsTextBox != null)
            {
                timeBox.m_SecondsTextBox.Value = timeBox.Seconds;
            }

            // Don't sync the time from the seconds when we're manually updating it.
            timeBox.SyncTimeFromHMSms();
        }

        /// <summary>
        /// Follows the same pattern as HoursProperty_Changed, for the milliseconds field.
        /// </summary>
        private static void MillisecondsProperty_Changed(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimeBox timeBox = (TimeBox)sender;

            if (timeBox.m_MillisecondsTextBox != null)
            {
                timeBox.m_MillisecondsTextBox.Value = timeBox.Milliseconds;
            }

            // Don't sync the time from the milliseconds when we're manually updating it.
            timeBox.SyncTimeFromHMSms();
        }

        /// <summary>
        /// Records the focused field as the target of the up and down buttons, and selects its text
        /// so that typing replaces the whole value.
        /// </summary>
        private void TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            m_SelectedTextBox = (IntegerTextBox)sender;
            m_SelectedTextBox.SelectAll();
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Up and Down change the field's Value by one. Because Value is bound to the component
        /// property, the change passes through the component callback into Time and its coercion,
        /// with no Precision scaling even in the milliseconds field. Left and Right move focus to
        /// the neighbouring field only at the edge of the text or when the field is read-only.
        /// Otherwise the key is left unhandled, so the caret moves normally.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            IntegerTextBox selectedTextBox = sender as IntegerTextBox;
            if (selectedTextBox != null)
            {
                if (!selectedTextBox.IsReadOnly)
                {
                    if (e.Key == Key.Up)
                    {
                        // Commit runs before the step, as it does in the button handlers, so any
                        // pending text is taken into Value first.
                        selectedTextBox.Commit();
                        ++selectedTextBox.Value;
                        selectedTextBox.SelectAll();
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Down)
                    {
                        selectedTextBox.Commit();
                        --selectedTextBox.Value;
                        selectedTextBox.SelectAll();
                        e.Handled = true;
                    }
                }

                if (e.Key == Key.Left)
                {
                    if (selectedTextBox.CaretIndex == 0 || selectedTextBox.IsReadOnly)
                    {
                        IntegerTextBox prevTextBox = GetPreviousTextBox(selectedTextBox);
                        if (prevTextBox != null)
                        {
                            prevTextBox.Focus();
                            e.Handled = true;
                        }
                    }
                }
                else if (e.Key == Key.Right)
                {
                    // GetLineLength(0) is the length of the single line of text, so this tests
                    // that the caret is at the end.
                    if (selectedTextBox.CaretIndex == selectedTextBox.GetLineLength(0) || selectedTextBox.IsReadOnly)
                    {
                        IntegerTextBox nextTextBox = GetNextTextBox(selectedTextBox);
                        if (nextTextBox != null)
                        {
                            nextTextBox.Focus();
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances after two characters. On any key release in an editable field whose caret sits
        /// at index 2, focus moves to the next field. The milliseconds field has no next field, so
        /// typing there never leaves it.
        /// </summary>
        private void TextBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            IntegerTextBox selectedTextBox = sender as IntegerTextBox;
            if (selectedTextBox != null)
            {
                if (!selectedTextBox.IsReadOnly)
                {
                    if (selectedTextBox.CaretIndex == 2)
                    {
                        IntegerTextBox nextTextBox = GetNextTextBox(selectedTextBox);
                        if (nextTextBox != null)
                        {
                            nextTextBox.Focus();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steps Time by whole wheel notches of 120 delta units, in the unit of the field under the
        /// mouse: delta 120 adds one unit, -240 subtracts two, and 60 truncates to 0, so nothing
        /// changes. The milliseconds field steps by notches times Precision. Because the step goes
        /// through Time, it carries across fields, so one notch on seconds at 0:00:59 gives
        /// 0:01:00. Coercion clamps the result.
        /// </summary>
        private void TextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            IntegerTextBox selectedTextBox = sender as IntegerTextBox;
            if (selectedTextBox != null)
            {
                if (!selectedTextBox.IsReadOnly)
                {
                    selectedTextBox.Commit();

                    if (selectedTextBox == m_MillisecondsTextBox)
                    {
                        Time = Time.Add(TimeSpan.FromMilliseconds((int)((float)e.Delta / 120f) * Precision));
                    }
                    else if (selectedTextBox == m_SecondsTextBox)
                    {
                        Time = Time.Add(TimeSpan.FromSeconds((int)((float)e.Delta / 120f)));
                    }
                    else if (selectedTextBox == m_MinutesTextBox)
                    {
                        Time = Time.Add(TimeSpan.FromMinutes((int)((float)e.Delta / 120f)));
                    }
                    else if (selectedTextBox == m_HoursTextBox)
                    {
                        Time = Time.Add(TimeSpan.FromHours((int)((float)e.Delta / 120f)));
                    }

                    selectedTextBox.SelectAll();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Steps Time down by one unit of the field last focused, or by Precision milliseconds for
        /// the milliseconds field, and then reselects its text. Subtracting through Time borrows
        /// across fields, so 0:01:00 minus one second is 0:00:59. Coercion stops at MinimumTime, so
        /// at the minimum a click has no effect.
        /// </summary>
        private void DecrementButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_SelectedTextBox != null && !m_SelectedTextBox.IsReadOnly)
            {
                m_SelectedTextBox.Commit(); // Just incase we have any uncommitted text still sitting in our TextBoxes.

                if (m_SelectedTextBox == m_MillisecondsTextBox)
                {
                    Time = Time.Subtract(TimeSpan.FromMilliseconds(Precision));
                }
                else if (m_SelectedTextBox == m_SecondsTextBox)
                {
                    Time = Time.Subtract(TimeSpan.FromSeconds(1));
                }
                else if (m_SelectedTextBox == m_MinutesTextBox)
                {
                    Time = Time.Subtract(TimeSpan.FromMinutes(1));
                }
                else if (m_SelectedTextBox == m_HoursTextBox)
                {
                    Time = Time.Subtract(TimeSpan.FromHours(1));
                }
                m_SelectedTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Mirrors DecrementButton_Click. It adds one unit of the selected field, carrying into
        /// higher fields and stopping at MaximumTime. Nothing happens if no field was found in the
        /// template or if the field is read-only.
        /// </summary>
        private void IncrementButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_SelectedTextBox != null && !m_SelectedTextBox.IsReadOnly)
            {
                m_SelectedTextBox.Commit(); // Just incase we have any uncommitted text still sitting in our TextBoxes.

                if (m_SelectedTextBox == m_MillisecondsTextBox)
                {
                    Time = Time.Add(TimeSpan.FromMilliseconds(Precision));
                }
                else if (m_SelectedTextBox == m_SecondsTextBox)
                {
                    Time = Time.Add(TimeSpan.FromSeconds(1));
                }
                else if (m_SelectedTextBox == m_MinutesTextBox)
                {
                    Time = Time.Add(TimeSpan.FromMinutes(1));
                }
                else if (m_SelectedTextBox == m_HoursTextBox)
                {
                    Time = Time.Add(TimeSpan.FromHours(1));
                }
                m_SelectedTextBox.SelectAll();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the flag that makes SyncTimeFromHMSms skip its work. It must be paired with
        /// EndUpdateTime; otherwise component edits would stop reaching Time.
        /// </summary>
        private void BeginUpdateTime()
        {
            m_IsUpdatingTime = true;
        }

        private void EndUpdateTime()
        {
            m_IsUpdatingTime = false;
        }

        /// <summary>
        /// Rebuilds Time from the four component properties and assigns it only when it differs,
        /// which avoids a redundant set. The TimeSpan constructor carries overflowing components.
        /// So, with MaximumTime raised above the result, Minutes 75 with Hours 0 gives 1:15:00, and
        /// TimeProperty_Changed then writes Hours 1 and Minutes 15 back.
        /// </summary>
        private void SyncTimeFromHMSms()
        {
            if (m_IsUpdatingTime == false)
            {
                TimeSpan newTimeOfDay = new TimeSpan(0, Hours, Minutes, Seconds, Milliseconds);
                if (Time != newTimeOfDay)
                {
                    Time = newTimeOfDay;
                }
            }
        }
        #endregion
    }
}
