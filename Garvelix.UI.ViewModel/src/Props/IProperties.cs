/*
 * Exposes a full property collection alongside a filtered collection of BaseProperty items.
 */
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Props
{
	public interface IProperties
	{
		TrulyObservableCollection<BaseProperty> AllProperties { get; }
		FilteredObservableCollection<BaseProperty> Properties { get; }
	}
}
