namespace Garvelix.UI.ViewModel.Data
{
  using Garvelix.UI.Library;

  /// <summary>
  /// Base class for item categories
  /// </summary>
  public class AnimationCategory : Category<AnimationItem>
  {
    private NotifyMember<int> m_StyleID;
    private NotifyMember<int> m_MoodID;

    /// <summary>
    /// Initialises a new instance of the <see cref="Garvelix.UI.ViewModel.Data.AnimationCategory"/> class.
    /// </summary>
    public AnimationCategory()
    {
      // Both IDs start at -1, so a category reads as having no style or mood until one is
      // assigned.
      m_StyleID = new NotifyMember<int>(this, "StyleID", -1);
      m_MoodID = new NotifyMember<int>(this, "MoodID", -1);
    }

    /// <summary>Gets or sets the style ID.</summary>
    /// <value>The style ID.</value>
    public int StyleID
    {
      // Reads and writes go through NotifyMember, which raises the change notification for the
      // named property.
      get { return m_StyleID.Value; }
      set { m_StyleID.Value = value; }
    }

    /// <summary>Gets or sets the mood ID.</summary>
    /// <value>The mood ID.</value>
    public int MoodID
    {
      get { return m_MoodID.Value; }
      set { m_MoodID.Value = value; }
    }
  }
}
