using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.View.Converters
{
    /// <summary>
    /// Looks up a localised string based on an ID
    /// </summary>
    public class LocalisationConverter : DependencyObject, IValueConverter
    {
        public LocalisationConverter()
        {
            // Default buffer size handed to ApiManager.Localise for the looked-up string.
            BufferLength = 4096;
        }

        /// <summary>
        /// Section ID to use when attempting to localise
        /// </summary>
        public string SectionID
        {
            get { return (string)GetValue(SectionIDProperty); }
            set { SetValue(SectionIDProperty, value); }
        }
        public static readonly DependencyProperty SectionIDProperty = DependencyProperty.Register("SectionID", typeof(string), typeof(LocalisationConverter));

        /// <summary>
        /// Gets or sets the length of the buffer
        /// </summary>
        public int BufferLength { get; set; }

        /// <summary>
        /// Shared instance without a SectionID, so it only localises IDs that carry an inline
        /// [SectionID] prefix.
        /// </summary>
        public static readonly LocalisationConverter Instance = new LocalisationConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                string uid = value.ToString();

                // Skipped in the designer and before the API is up, so the raw ID is shown
                // instead.
                if (!string.IsNullOrEmpty(uid) && !Utilities.IsInDesignMode && ApiManager.IsInitialised)
                {
                    // Splits ID into SectionID and StringID
                    // Can override section id with inline section id. ie: [SectionID]StringID
                    Match m = ms_Regex.Match(uid);

                    if (m.Success)
                    {
                        string sectionID = m.Groups["SectionID"].Value;
                        string stringID = m.Groups["StringID"].Value;
                        if (string.IsNullOrWhiteSpace(sectionID))
                        {
                            sectionID = SectionID;
                        }

                        // Need a section id to lookup
                        if (string.IsNullOrWhiteSpace(sectionID))
                        {
                            // With neither inline nor configured section the raw ID is returned
                            // unchanged.
                            return value;
                        }

                        return ApiManager.Localise(sectionID, stringID, BufferLength);
                    }
                }
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Optional leading [Section] then the rest: "[Menu]Open" gives section Menu and ID Open,
        /// while "Open" gives an empty section and ID Open.
        /// </summary>
        private static Regex ms_Regex = new Regex(@"(\[(?<SectionID>.*?)\])?(?<StringID>.*)");
    }
}
