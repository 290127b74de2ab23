namespace Garvelix.UI.ViewModel.Data
{
  /// <summary>
  /// Base class for item categories
  /// </summary>
  public class TextureCategory : Category<TextureItem>
  {
    /// <summary>
    /// Initialises a new instance of the <see cref="Garvelix.UI.ViewModel.Data.TextureCategory"/> class.
    /// </summary>
    public TextureCategory()
    {
    }
  }
}
