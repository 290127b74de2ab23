/*
 * Lets view models show, hide and close a dialog, read its state and data context, and receive its
 * lifecycle events.
 */
using System;

namespace Garvelix.UI.ViewModel.View
{
	public interface IDialog
	{
		object DataContext { get; }
		
		void Show();
		void Hide();
		void Close();
		
		bool IsModal { get; set; }
		bool IsVisible { get; }
		bool IsUserClosed { get; }
		bool IsClosable { get; set; }
		
		string GetPassword();
		
		event EventHandler Shown;
		event EventHandler Hidden;
		event EventHandler Closed;
		event EventHandler PasswordChanged;
	}
}
