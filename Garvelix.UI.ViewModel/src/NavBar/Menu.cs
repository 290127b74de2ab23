/*
 * Menu item that holds its child items in its own observable collection, created once per
 * instance, so bound views see additions and removals.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Garvelix.UI.ViewModel.NavBar
{
    [DebuggerDisplay("Label = {Label}")]
    public class Menu : MenuItem
    {
        private readonly ObservableCollection<IMenuItem> m_Items = new ObservableCollection<IMenuItem>();

        public Menu()
        {
        }

        public override ObservableCollection<IMenuItem> Items
        {
            get { return m_Items; }
        }
    }
}
