using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.Props
{
	/// <summary>
	/// Provides a property that contains an <see cref="System.Boolean"/> value.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Label = {Label}, Value = {Value}")]
	public class BoolProperty : BaseProperty
	{
		#region Fields

		/// <summary>
		/// The value shown by the property.
		/// </summary>
		private bool? m_Value = false;
		/// <summary>
		/// The default value.
		/// </summary>
		private bool? m_DefaultValue = false;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialises a new instance of the <see cref="BoolProperty"/> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="propertyID">The property identifier.</param>
		/// <param name="typeID">The type identifier.</param>
		/// <param name="label">The label.</param>
		/// <param name="group">The group.</param>
		/// <param name="sortOrder">The sort order.</param>
		/// <param name="hasValue">if set to <c>true</c> has a value.</param>
		/// <param name="hasDefaultValue">if set to <c>true</c> has a default value.</param>
		/// <param name="value">The value.</param>
		/// <param name="defaultValue">The default value.</param>
		public BoolProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, int sortOrder, bool hasValue, bool hasDefaultValue, bool value, bool defaultValue)
			: base(owner, propertyID, typeID, label, group, sortOrder, hasValue, hasDefaultValue)
		{
			// A null value means the property has no value, as opposed to false.
			if (hasValue)
				this.m_Value = value;

			else m_Value = null;

			if (hasDefaultValue)
				this.m_DefaultValue = defaultValue;

			else m_DefaultValue = null;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public bool? Value
		{
			set
			{
				// Setting the same value does nothing, so there is no notification and no engine
				// call.
				if (m_Value != value)
				{
					m_Value = value;

					NotifyChanged("Value");

					if (!IsEngineSyncSuspended && ApiManager.IsInitialised && m_Value.HasValue)
					{
						// Reaching the engine with null would throw, because .Value is read on a
						// null bool?.
						ApiManager.SetBoolProperty(this.ID, m_Value.Value);
					}
				}
			}

			get
			{
				return m_Value;
			}
		}

		/// <summary>
		/// Gets or sets the default value for the property.
		/// </summary>
		/// <value>The default value.</value>
		public bool? DefaultValue
		{
			set
			{
				// The default value is kept only in the view model and is never sent to the
				// engine.
				if (m_DefaultValue != value)
				{
					m_DefaultValue = value;
					NotifyChanged("DefaultValue");
				}
			}
			get { return m_DefaultValue; }
		}

		#endregion
	}
}
