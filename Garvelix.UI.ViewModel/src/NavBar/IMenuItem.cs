/*
 * Describes one navigation-bar menu entry for binding: its label, images and image size, key text,
 * selection and check state, command, alignment, separator and Play Plus flags, and nested child
 * items, all with change notifications.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Garvelix.UI.ViewModel.NavBar
{
	public interface IMenuItem : INotifyPropertyChanged
	{
		string Label { get; }
		string NormalImage { get; }
		string HighlightImage { get; }
		
		double ImageWidth { get; }
		double ImageHeight { get; }
		
		string Keys { get; }
		
		bool IsSelected { get; }
		
		bool IsCheckable { get; }
		bool IsChecked { get; set; }
		
		ICommand Command { get; }
		
		bool IsRightAligned { get; }
		
		bool IsSeparator { get; }
		
		bool RequiresPlayPlus { get; }
		
		ObservableCollection<IMenuItem> Items { get; }
	}
}
