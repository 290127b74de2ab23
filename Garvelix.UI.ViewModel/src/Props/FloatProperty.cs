namespace Garvelix.UI.ViewModel.Props
{
  using Garvelix.Services.Api;
  using Garvelix.UI.Library;
  using Garvelix.UI.Library.Extensions;
  using System.Diagnostics;

  /// <summary>
  /// The concrete class for a float property
  /// </summary>
  [DebuggerDisplay("Label = {Label}, Value = {Value}")]
  public class FloatProperty : BaseProperty
  {
    private double m_Minimum;
    private double m_Maximum;
    private double m_EngineValue;
    private double m_Value;
    private double m_DefaultValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="FloatProperty"/> class.
    /// </summary>
    /// <param name="owner">The owner.</param>
    /// <param name="propertyID">The property ID.</param>
    /// <param name="typeID">The type ID.</param>
    /// <param name="label">The label.</param>
    /// <param name="group">The group.</param>
    /// <param name="sortOrder">The sort order.</param>
    /// <param name="hasValue">if set to <c>true</c> [has value].</param>
    /// <param name="hasDefaultValue">if set to <c>true</c> [has default value].</param>
    /// <param name="min">The min.</param>
    /// <param name="max">The max.</param>
    /// <param name="value">The value.</param>
    /// <param name="defaultValue">The default value.</param>
    public FloatProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, int sortOrder, bool hasValue, bool hasDefaultValue, double min, double max, double value, double defaultValue) : base(owner, propertyID, typeID, label, group, sortOrder, hasValue, hasDefaultValue)
    {
      // Value and EngineValue start equal, so SendValueToEngine skips the first send until the
      // value differs from what the engine reported.
      m_Minimum = min;
      m_Maximum = max;
      m_EngineValue = value;
      m_Value = value;
      m_DefaultValue = defaultValue;
    }

    /// <summary>
    /// Gets or sets the minimum value.
    /// </summary>
    /// <value>
    /// The minimum value.
    /// </value>
    public double Minimum
    {
      set
      {
        if (m_Minimum != value)
        {
          m_Minimum = value;
          // SmallChange and LargeChange are derived from the range, so both are re-notified
          // whenever a bound moves.
          NotifyChanged("Minimum", "SmallChange", "LargeChange");
        }
      }
      get
      {
        return m_Minimum;
      }
    }

    /// <summary>
    /// Gets or sets the maximum value.
    /// </summary>
    /// <value>
    /// The maximum value.
    /// </value>
    public double Maximum
    {
      set
      {
        if (m_Maximum != value)
        {
          m_Maximum = value;
          NotifyChanged("Maximum", "SmallChange", "LargeChange");
        }
      }
      get
      {
        return m_Maximum;
      }
    }

    /// <summary>
    /// Gets the small change.
    /// </summary>
    /// <value>
    /// The small change.
    /// </value>
    public double SmallChange
    {
      // One hundredth of the range; for example Minimum 0 and Maximum 50 give 0.5.
      get { return ((Maximum - Minimum) / 100); }
    }

    /// <summary>
    /// Gets the large change.
    /// </summary>
    /// <value>
    /// The large change.
    /// </value>
    public double LargeChange
    {
      // One tenth of the range; the same 0 to 50 range gives 5.
      get { return ((Maximum - Minimum) / 10); }
    }

    /// <summary>
    /// Gets or sets the engine value.
    /// This is the float value for the engine.
    /// </summary>
    /// <value>
    /// The engine value.
    /// </value>
    public virtual double EngineValue
    {
      set
      {
        // Setting the engine value also copies it into Value, which clamps it to the range.
        if (m_EngineValue != value)
        {
          m_EngineValue = value;
          NotifyChanged("EngineValue");
          SyncValueFromEngineValue();
        }
      }
      get
      {
        return m_EngineValue;
      }
    }

    /// <summary>
    /// Gets or sets the float value.
    /// </summary>
    /// <value>
    /// The float value.
    /// </value>
    public double Value
    {
      set
      {
        // Clamping comes before the comparison, so an out-of-range input that clamps to the
        // current value changes nothing and notifies nothing.
        value = MathExtensions.Clamp(value, m_Minimum, m_Maximum);
        if (m_Value != value)
        {
          m_Value = value;
          NotifyChanged("Value");
          // Runs only after a real change; SendValueToEngine then suppresses the echo when the
          // value equals the engine's.
          SendValueToEngine();
        }
      }
      get
      {
        return m_Value;
      }
    }

    /// <summary>
    /// Gets or sets the default float value.
    /// </summary>
    /// <value>
    /// The default float value.
    /// </value>
    public double DefaultValue
    {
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

    /// <summary>
    /// Synchronises the value from engine value.
    /// </summary>
    protected virtual void SyncValueFromEngineValue()
    {
      // Going through the Value setter applies clamping, so an engine value outside Minimum and
      // Maximum is stored clamped while EngineValue keeps the raw number.
      Value = EngineValue;
    }

    /// <summary>
    /// Sends the value to the engine.
    /// </summary>
    protected virtual void SendValueToEngine()
    {
      // Sending only when m_Value differs from m_EngineValue stops a value that came from the
      // engine being written straight back.
      if (IsEngineSyncSuspended == false && ApiManager.IsInitialised && m_Value != m_EngineValue)
      {
        // The engine takes a float, so the double is narrowed and may lose precision.
        ApiManager.SetFloatProperty(ID, (float)m_Value);
      }
    }
  }
}
