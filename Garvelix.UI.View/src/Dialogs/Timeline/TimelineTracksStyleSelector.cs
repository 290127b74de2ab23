/*
 * Picks a style for timeline track items. A Track owned by a Character with the Speech type ID
 * gets the Speech style. Every other item, including non-tracks, gets null, which leaves the
 * container without a selected style.
 */
using System.Windows;
using System.Windows.Controls;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;

namespace Garvelix.UI.View.Dialogs.Timeline
{
    public class TimelineTracksStyleSelector : StyleSelector
    {
        public Style Speech { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            Track track = item as Track;

            if (track != null)
            {
                Character character = track.Owner as Character;

                if (character != null && track.TypeID == TrackTypeID.Speech)
                {
                    return Speech;
                }
            }

            return null;
        }
    }
}
