/*
 * Formats a duration as clock text with optional leading hours and minutes and zero to three
 * fractional digits. Values that are not a TimeSpan are read as milliseconds. The static instances
 * are preset combinations, and durations over nine hours collapse to a fixed overflow string.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
namespace Garvelix.UI.View.Converters
{
    internal class TimeSpanToStringConverter : IValueConverter
    {
        public static readonly TimeSpanToStringConverter MMSSFFFormat     = new TimeSpanToStringConverter { TrimHours = true,  TrimMinutes = false, MillisecondsDigits = 2 };
        public static readonly TimeSpanToStringConverter hhmmSSFFFFormat  = new TimeSpanToStringConverter { TrimHours = true,  TrimMinutes = true,  MillisecondsDigits = 3 };
        public static readonly TimeSpanToStringConverter hhmmSSFFFormat   = new TimeSpanToStringConverter { TrimHours = true,  TrimMinutes = true,  MillisecondsDigits = 2 };
        public static readonly TimeSpanToStringConverter hhmmSSFormat     = new TimeSpanToStringConverter { TrimHours = true,  TrimMinutes = true,  MillisecondsDigits = 0 };
        public static readonly TimeSpanToStringConverter hhMMSSFormat     = new TimeSpanToStringConverter { TrimHours = true,  TrimMinutes = false, MillisecondsDigits = 0 };
        
        public bool TrimHours { get; set; }

        public bool TrimMinutes { get; set; }

        public int MillisecondsDigits { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a TimeSpan goes through Convert.ToInt32, so null becomes 0 ms
            // and text that is not a number throws.
            if (value is TimeSpan == false)
            {
                var number = System.Convert.ToInt32(value);
                value = TimeSpan.FromMilliseconds(number);
            }

            if (value is TimeSpan)
            {
                var timeSpan = (TimeSpan)value;

                // Anything past exactly nine hours, such as 9:00:00.001, prints the overflow text.
                if (timeSpan.TotalHours > 9)
                {
                    return "> 9:59:59";
                }

                var builder = new StringBuilder();

                // Hours appear when they are not trimmed or when at least one hour is present.
                // Later fields are zero-padded only when something comes before them. Example with
                // hhmmSSFFFormat: 75.5 s gives "1:15.50" and 4.2 s gives "4.20".
                if (!TrimHours || timeSpan.TotalHours >= 1)
                {
                    builder.Append((int)timeSpan.TotalHours);
                    builder.Append(":");
                }

                if (!TrimMinutes || timeSpan.TotalMinutes >= 1)
                {
                    builder.AppendFormat(builder.Length > 0 ? "{0:00}" : "{0}", timeSpan.Minutes);
                    builder.Append(":");
                }

                builder.AppendFormat(builder.Length > 0 ? "{0:00}" : "{0}", timeSpan.Seconds);

                if (MillisecondsDigits > 0)
                {
                    builder.Append(".");
                    // Milliseconds are padded to three digits and then cut, so digits are
                    // truncated rather than rounded: 987 ms with two digits gives "98".
                    // MillisecondsDigits must stay between 0 and 3 for Substring.
                    var subseconds = string.Format("{0:000}", timeSpan.Milliseconds);
                    builder.Append(subseconds.Substring(0, MillisecondsDigits));
                }

                return builder.ToString();

            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
