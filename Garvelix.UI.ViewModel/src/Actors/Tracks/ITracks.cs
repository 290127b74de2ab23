/*
 * Exposes a collection of Track objects that raises change notifications.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Garvelix.UI.ViewModel.Actors.Tracks
{
	public interface ITracks
	{
		ObservableCollection<Track> Tracks { get; }
	}
}
