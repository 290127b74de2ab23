/*
 * Turns a converter parameter that names a localised string into formatted text. The parameter is
 * split into an optional bracketed section ID and a string ID, and the section falls back to the
 * SectionID property. The text is fetched through ApiManager.Localise, and the bound values are
 * substituted into it with string.Format. An empty parameter, design mode or a missing section
 * returns the parameter text unchanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Garvelix.UI.ViewModel;
using Garvelix.UI.Library;
using System.Text.RegularExpressions;
using System.Globalization;
using Garvelix.Services.Api;

namespace Garvelix.UI.View.Converters
{
    public class LocalisationFormatConverter : DependencyObject, IMultiValueConverter
    {
        public LocalisationFormatConverter()
        {
            // BufferLength starts at 4096 and is passed unchanged as the last argument to
            // ApiManager.Localise.
            this.BufferLength = 4096;
        }

        #region "Dependency Properties"

        /// <summary>
        /// As a dependency property, SectionID can be set or bound in markup; it supplies the
        /// section whenever the parameter carries none.
        /// </summary>
        public static readonly DependencyProperty SectionIDProperty = DependencyProperty.Register("SectionID", typeof(string), typeof(LocalisationFormatConverter));

        #endregion

        #region "Property Accessors"

        public int BufferLength { get; set; }

        public string SectionID
        {
            get { return (string)GetValue(SectionIDProperty); }
            set { SetValue(SectionIDProperty, value); }
        }

        #endregion

        #region "Converter"

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var format = parameter.ToString();

            // We don't want to localise empty strings or strings in design mode. We also don't
            // want to localise strings in design mode because the API might not be initialised.
            if (string.IsNullOrEmpty(format) || Utilities.IsInDesignMode)
                return format;

            // With the pattern below, "[Dialogs]Title" gives SectionID "Dialogs" and StringID
            // "Title", while a plain "Title" leaves SectionID empty so the property is used.
            var match = ms_Regex.Match(format);
            if (match.Success)
            {
                var sectionID = match.Groups["SectionID"].Value;
                var stringID = match.Groups["StringID"].Value;

                if (string.IsNullOrWhiteSpace(sectionID))
                    sectionID = this.SectionID;
                if (string.IsNullOrWhiteSpace(sectionID))
                    return format;

                // Get localised string.
                var localised = ApiManager.Localise(sectionID, stringID, this.BufferLength);

                // Format localised string.
                return string.Format(localised, values);
            }

            return format;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { value };
        }

        #endregion

        #region "Members"

        static Regex ms_Regex = new Regex(@"(\[(?<SectionID>.*?)\])?(?<StringID>.*)");

        #endregion
    }
}
