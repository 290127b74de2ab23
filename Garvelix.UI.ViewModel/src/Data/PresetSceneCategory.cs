namespace Garvelix.UI.ViewModel.Data
{
  /// <summary>
  /// Base class for item categories
  /// </summary>
  public class PresetSceneCategory : Category<PresetSceneItem>
  {
    /// <summary>
    /// Initialises a new instance of the <see cref="Garvelix.UI.ViewModel.Data.PresetSceneCategory"/> class.
    /// </summary>
    public PresetSceneCategory()
    {
    }
  }
}
