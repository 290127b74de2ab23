namespace Garvelix.UI.ViewModel.Data
{
    /// <summary>
    /// Represents a category of props.
    /// </summary>
    public class PropCategory : Category<PropItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropCategory"/> class.
        /// </summary>
        public PropCategory()
        {
        }
    }
}
