namespace Garvelix.UI.ViewModel.NavBar
{
  /// <summary>
  /// Separator represents a divider between MenuItems on the Menu Bar.
  /// </summary>
  [System.Diagnostics.DebuggerDisplay("Label = {Label}")]
  public class Separator : MenuItem
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public Separator()
    {   
    }

    /// <summary>
    /// Gets whether this MenuItem is a Separator;
    /// </summary>
    public override bool IsSeparator { get { return true; } }

    /// <summary>
    /// Shared Singleton instance.
    /// </summary>
    public static Separator Instance = new Separator();
  }
}
