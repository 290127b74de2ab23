/*
 * Binds a label to an integer value by passing both to ChoiceItem.
 */
namespace Garvelix.UI.ViewModel.Choices
{
    public class IntChoiceItem : ChoiceItem<int>
    {
        #region Constructor

        public IntChoiceItem(string label, int value) : base(label, value)
        {
        }

        #endregion
    }
}
