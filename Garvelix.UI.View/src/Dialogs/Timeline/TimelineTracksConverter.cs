/*
 * A one-way value converter that picks between two track collections by a boolean: false yields
 * Tracks and true yields DirectingTracks. Deriving from Freezable lets both collections be held as
 * dependency properties on the converter, and CreateInstanceCore supplies the fresh instance that
 * Freezable needs for cloning.
 */
using System;
using System.Windows;
using System.Windows.Data;

using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Actors.Tracks;

namespace Garvelix.UI.View.Dialogs.Timeline
{
    public class TimelineTracksConverter : Freezable, IValueConverter
    {
        public FilteredObservableCollection<Track> Tracks
        {
            get { return (FilteredObservableCollection<Track>)GetValue(TracksProperty); }
            set { SetValue(TracksProperty, value); }
        }

        public static readonly DependencyProperty TracksProperty =
            DependencyProperty.Register("Tracks", typeof(FilteredObservableCollection<Track>), typeof(TimelineTracksConverter),
                new UIPropertyMetadata(null));

        public FilteredObservableCollection<Track> DirectingTracks
        {
            get { return (FilteredObservableCollection<Track>)GetValue(DirectingTracksProperty); }
            set { SetValue(DirectingTracksProperty, value); }
        }

        public static readonly DependencyProperty DirectingTracksProperty =
            DependencyProperty.Register("DirectingTracks", typeof(FilteredObservableCollection<Track>), typeof(TimelineTracksConverter),
                new UIPropertyMetadata(null));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed straight to bool, so a null value throws NullReferenceException
            // and a non-bool value throws InvalidCastException.
            bool isDirecting = (bool)value;

            if (!isDirecting)
                return this.Tracks;

            return this.DirectingTracks;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack always throws, so the converter only works in bindings that never write
            // back to the source.
            throw new NotSupportedException();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TimelineTracksConverter();
        }
    }
}
