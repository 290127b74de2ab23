/*
 * Code-behind for a camera cuts dialog whose list filter accepts Camera items by their label.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.View.Dialogs.Direct
{
	/// <summary>
	/// Interaction logic for DirectCameraCutsDialog.xaml
	/// </summary>
	public partial class DirectCameraCutsDialog : BaseDirectDialog
	{
		public DirectCameraCutsDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Rejects items that are not Camera; a null or empty filter passes every camera.
		/// </summary>
		private bool ListPanel_Filter(object obj, string filter)
		{
			Camera item = obj as Camera;
			if (item != null)
			{
				if(string.IsNullOrEmpty(filter))
				{
					return true;
				}
				
				// Compares the uppercased label with the filter as given, so a lowercase filter
				// finds nothing.
				if (item.Label.ToUpper().Contains(filter))
				{
					return true;
				}
			}

			return false;
		}
	}
}
