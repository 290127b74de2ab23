using System.Diagnostics;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Choices
{
	/// <summary>
	/// A simple choice with a label, an optional icon and a value.
	/// </summary>
	[DebuggerDisplay($"Label = {{{nameof(Label)}}}, Value = {{{nameof(Value)}}}")]
	public class ChoiceItem<T>
		: BaseNotify
	{
		/// <summary>
		/// Gets or sets the path to an image for this choice.
		/// </summary>
		public string Icon { get { return m_Icon.Value; } set { m_Icon.Value = value; } }
		/// <summary>
		/// Null when the two-argument constructor is used.
		/// </summary>
		private NotifyMember<string> m_Icon;

		/// <summary>
		/// Gets or sets the label for this choice.
		/// </summary>
		public string Label { get { return m_Label.Value; } set { m_Label.Value = value; } }
		private NotifyMember<string> m_Label;

		/// <summary>
		/// Gets or sets the choice value.
		/// </summary>
		public T Value { get { return m_Value.Value; } set { m_Value.Value = value; } }
		private NotifyMember<T> m_Value;

		/// <summary>
		/// Gets or sets a value indicating whether this item is selected.
		/// </summary>
		public bool IsSelected { get { return m_IsSelected.Value; } set { m_IsSelected.Value = value; } }
		private NotifyMember<bool> m_IsSelected;

		///<inheritdoc/>
		public ChoiceItem(string label, string icon, T value)
		{
			// IsSelected always starts false, whatever the other arguments are.
			m_Icon = new NotifyMember<string>(this, nameof(Icon), icon);
			m_Label = new NotifyMember<string>(this, nameof(Label), label);
			m_Value = new NotifyMember<T>(this, nameof(Value), value);
			m_IsSelected = new NotifyMember<bool>(this, nameof(IsSelected), false);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChoiceItem{T}"/> class.
		/// </summary>
		/// <param name="label">The label.</param>
		/// <param name="value">The value.</param>
		public ChoiceItem(string label, T value)
			: this(label, null, value)
		{
		}

		///<inheritdoc />
		public override string ToString()
		{
			// Returns the label directly, which may be null if no label was given.
			return m_Label.Value;
		}
	}

	// allow this to be used in XAML files
	/// <summary>
	/// A <see langword="class"/> for use in XAML to represent a string <see cref="ChoiceItem{T}"/>. 
	/// </summary>
	public class StringChoiceItem : ChoiceItem<string>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="StringChoiceItem"/> class.
		/// </summary>
		/// <param name="label">The label.</param>
		/// <param name="value">The value.</param>
		public StringChoiceItem(string label, string value)
			: base (label, value) { }
	}
}
