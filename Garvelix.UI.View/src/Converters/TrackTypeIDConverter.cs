/*
 * Maps a TrackTypeID value to the string held in the converter property of the same name, so each
 * track type gets its own content. Every other input gives an empty string.
 */
using System;
using System.Windows.Data;

using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.View.Converters
{
    /// <summary>
    /// Maps track type IDs to button content
    /// </summary>
    public class TrackTypeIDConverter : IValueConverter
    {
        /// <summary>
        /// These strings are set on the converter instance. An unset one is null, so a matched
        /// track type then yields null rather than the empty string returned for unmatched input.
        /// </summary>
        public string Camera { get; set; }
        public string CharacterAction { get; set; }
        public string CharacterMove { get; set; }
        public string EyeDirection { get; set; }
        public string EyeSize { get; set; }
        public string HeadDirection { get; set; }
        public string ObjectMove { get; set; }
        public string Property { get; set; }
        public string Sound { get; set; }
        public string Speech { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or a value of any other type skips the switch and falls through to the
            // empty string.
            if (value is Garvelix.Services.Api.TrackTypeID)
            {
                switch ((Garvelix.Services.Api.TrackTypeID)value)
                {
                    case TrackTypeID.Camera:
                        return Camera; 

                    case TrackTypeID.CharacterAction:
                        return CharacterAction;

                    case TrackTypeID.CharacterMove:
                        return CharacterMove;

                    case TrackTypeID.EyeDirection:
                        return EyeDirection;

                    case TrackTypeID.EyeSize:
                        return EyeSize;

                    case TrackTypeID.HeadDirection:
                        return HeadDirection;

                    case TrackTypeID.ObjectMove:
                        return ObjectMove;

                    case TrackTypeID.Property:
                        return Property;

                    case TrackTypeID.Sound:
                        return Sound;

                    case TrackTypeID.Speech:
                        return Speech;

                    // A TrackTypeID value without a case here also ends with the empty string.
                    default: break;
                }
            }

            return "";
        }

        /// <summary>
        /// Only the forward mapping is supported; ConvertBack always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
