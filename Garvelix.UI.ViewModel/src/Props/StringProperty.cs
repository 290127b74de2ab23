namespace Garvelix.UI.ViewModel.Props
{
  using Garvelix.Services.Api;
  using System.Diagnostics;

  /// <summary>
  /// The concrete class for a string property
  /// </summary>
  [DebuggerDisplay("Label = {Label}, Value = {Value}")]
  public class StringProperty : BaseProperty
  {
    private string m_Value = string.Empty;
    private string m_DefaultValue = string.Empty;

    /// <summary>
    /// Initializes a new instance of the <see cref="StringProperty"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    /// <param name="propertyID">The property ID.</param>
    /// <param name="typeID">The type ID.</param>
    /// <param name="label">The label.</param>
    /// <param name="group">The group.</param>
    /// <param name="sortOrder">The sort order.</param>
    /// <param name="hasValue">if set to <c>true</c> [has value].</param>
    /// <param name="hasDefaultValue">if set to <c>true</c> [has default value].</param>
    /// <param name="value">The value.</param>
    /// <param name="defaultValue">The default value.</param>
    public StringProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, int sortOrder, bool hasValue, bool hasDefaultValue, string value, string defaultValue) : base(owner, propertyID, typeID, label, group, sortOrder, hasValue, hasDefaultValue)
    {
      // The constructor assigns the fields directly, so initial values raise no notification and
      // are never pushed to the engine.
      m_Value = value;
      m_DefaultValue = defaultValue;
    }

    /// <summary>
    /// Gets or sets the string value.
    /// </summary>
    /// <value>
    /// The string value.
    /// </value>
    public string Value
    {
      set
      {
        // An unchanged value returns early, so rebinding the same text sends no notification and
        // no engine call.
        if (m_Value != value)
        {
          m_Value = value;
          NotifyChanged("Value");
          // The engine is skipped while sync is suspended or before ApiManager is initialised;
          // such a change stays only in the view model and is not resent later.
          if (IsEngineSyncSuspended == false && ApiManager.IsInitialised)
          {
            ApiManager.SetStringProperty(ID, m_Value);
          }
        }
      }
      get
      {
        return m_Value;
      }
    }

    /// <summary>
    /// Gets or sets the default string value.
    /// </summary>
    /// <value>
    /// The default string value.
    /// </value>
    public string DefaultValue
    {
      // The default is kept for display and reset only; changing it never reaches the engine.
      set
      {
        if (m_DefaultValue != value)
        {
          m_DefaultValue = value;
          NotifyChanged("DefaultValue");
        }
      }
      get
      {
        return m_DefaultValue;
      }
    }
  }
}
