namespace Garvelix.UI.ViewModel.Choices
{
    /// <summary>
    /// Represents a boolean choice item, which can be used to set actor flags.
    /// </summary>
    public class BoolChoiceItem : ChoiceItem<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoolChoiceItem"/> class.
        /// </summary>
        /// <param name="label">The label of the item.</param>
        /// <param name="value">The boolean value.</param>
        public BoolChoiceItem(string label, bool value)
            : base(label, value)
        {
        }
    }
}
