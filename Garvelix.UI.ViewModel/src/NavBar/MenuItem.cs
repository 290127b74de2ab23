/*
 * Holds a navigation-bar menu entry's label, images, shortcut keys, selection and check state,
 * command and alignment as bindable values. Each property except RequiresPlayPlus reads and writes
 * a NotifyMember created in the constructor. Subclasses can override the virtual members, for
 * example to report a separator or supply child Items, which this class leaves false and null.
 */
namespace Garvelix.UI.ViewModel.NavBar
{
	using System.Collections.ObjectModel;
	using System.Diagnostics;
	using System.Windows.Input;
	using Garvelix.UI.Library;
	using Garvelix.UI.ViewModel.Commands;

	[DebuggerDisplay("Label = {Label}")]
	public class MenuItem : BaseNotify, IMenuItem
	{
		public MenuItem()
		{
			m_Label = new NotifyMember<string>(this, "Label");
			// NormalImage is given the HighlightImage name as an extra argument, because the
			// HighlightImage getter falls back to the normal image.
			m_NormalImage = new NotifyMember<string>(this, "NormalImage", null, "HighlightImage");
			m_HighlightImage = new NotifyMember<string>(this, "HighlightImage");
			// Images default to 32 by 32.
			m_ImageWidth = new NotifyMember<double>(this, "ImageWidth", 32.0);
			m_ImageHeight = new NotifyMember<double>(this, "ImageHeight", 32.0);
			m_Keys = new NotifyMember<string>(this, "Keys");
			m_IsSelected = new NotifyMember<bool>(this, "IsSelected");
			m_IsCheckable = new NotifyMember<bool>(this, "IsCheckable");
			m_IsChecked = new NotifyMember<bool>(this, "IsChecked");
			m_Command = new NotifyMember<ICommand>(this, "Command");
			m_IsRightAligned = new NotifyMember<bool>(this, "IsRightAligned");
		}

		public virtual string Label
		{
			get { return m_Label.Value; }
			set { m_Label.Value = value; }
		}

		public virtual string NormalImage
		{
			get { return m_NormalImage.Value; }
			set { m_NormalImage.Value = value; }
		}

		public virtual string HighlightImage
		{
			// Falls back to the normal image when no highlight image is set, so an item with a
			// single image still shows it when highlighted. Setting HighlightImage to null
			// restores this fallback.
			get { return m_HighlightImage.Value ?? m_NormalImage.Value; }
			set { m_HighlightImage.Value = value; }
		}

		public double ImageWidth
		{
			get { return m_ImageWidth.Value; }
			set { m_ImageWidth.Value = value; }
		}

		public double ImageHeight
		{
			get { return m_ImageHeight.Value; }
			set { m_ImageHeight.Value = value; }
		}

		public virtual string Keys
		{
			get { return m_Keys.Value; }
			set { m_Keys.Value = value; }
		}

		public bool IsSelected
		{
			get { return m_IsSelected.Value; }
			set { m_IsSelected.Value = value; }
		}

		public bool IsCheckable
		{
			get { return m_IsCheckable.Value; }
			set { m_IsCheckable.Value = value; }
		}

		public bool IsChecked
		{
			get { return m_IsChecked.Value; }
			set { m_IsChecked.Value = value; }
		}

		public ICommand Command
		{
			get { return m_Command.Value; }
			set { m_Command.Value = value; }
		}

		public bool IsRightAligned
		{
			get { return m_IsRightAligned.Value; }
			set { m_IsRightAligned.Value = value; }
		}

		/// <summary>
		/// False for an ordinary item; overrides can report a separator.
		/// </summary>
		public virtual bool IsSeparator
		{
			get { return false; }
		}

		/// <summary>
		/// A plain auto-property, so unlike the other properties it raises no change notification
		/// by itself.
		/// </summary>
		public bool RequiresPlayPlus { get; set; }

		/// <summary>
		/// Null here; overrides can return child items.
		/// </summary>
		public virtual ObservableCollection<IMenuItem> Items
		{
			get { return null; }
		}

		/// <summary>
		/// Returns the label, which is null until one is set.
		/// </summary>
		public override string ToString()
		{
			return m_Label.Value;
		}

		#region Member Variables

		private NotifyMember<string> m_Label;
		private NotifyMember<string> m_NormalImage;
		private NotifyMember<string> m_HighlightImage;
		private NotifyMember<double> m_ImageWidth;
		private NotifyMember<double> m_ImageHeight;
		private NotifyMember<string> m_Keys;
		private NotifyMember<bool> m_IsSelected;
		private NotifyMember<bool> m_IsCheckable;
		private NotifyMember<bool> m_IsChecked;
		private NotifyMember<ICommand> m_Command;
		private NotifyMember<bool> m_IsRightAligned;

		#endregion
	}
}
