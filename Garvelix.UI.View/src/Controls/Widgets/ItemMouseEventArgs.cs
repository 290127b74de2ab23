/*
 * Event data that pairs an item with the mouse button event that acted on it; both are set once by
 * the constructor and are read-only afterwards.
 */
namespace Garvelix.UI.View.Controls.Widgets
{
	using System;
	using Garvelix.UI.Library.Math;
	using System.Windows.Input;

	public class ItemMouseEventArgs : EventArgs
	{
		public ItemMouseEventArgs(object item, MouseButtonEventArgs mouse)
		{
			Item = item;
			Mouse = mouse;
		}

		public object Item
		{
			get;
			private set;
		}

		public MouseButtonEventArgs Mouse
		{
			get;
			private set;
		}
	}
}
