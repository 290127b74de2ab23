/*
 * Observable list of ViewBase items that raises change notifications as items are added or
 * removed.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Garvelix.UI.View.Controls
{
	public class ViewCollection : ObservableCollection<ViewBase>
	{
		
	}
}
