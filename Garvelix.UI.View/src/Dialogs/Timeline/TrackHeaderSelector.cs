/*
 * Picks a header template for each timeline row: tracks owned by a CharacterItem get
 * CharacterPropertyTemplate, tracks with no owner get NonGroupedTemplate, and everything else,
 * including tracks with another owner, non-Track items and null, gets GroupedTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Actors.Tracks;

namespace Garvelix.UI.View.Dialogs.Timeline
{
	public class TrackHeaderSelector : DataTemplateSelector
	{		
		public DataTemplate NonGroupedTemplate { get; set; }
		public DataTemplate GroupedTemplate { get; set; }
		public DataTemplate CharacterPropertyTemplate { get; set; }

		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			Track track = item as Track;

			if (track != null && track.Owner != null && track.Owner is CharacterItem)
            {
               return CharacterPropertyTemplate;
            }
			else if (track != null && track.Owner == null)
			{
				return NonGroupedTemplate;
			}
			else
			{
				return GroupedTemplate;
			}
		}
	}
}
