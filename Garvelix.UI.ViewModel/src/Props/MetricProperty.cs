/*
 * Float property whose base Minimum, Maximum, Value and DefaultValue hold normalised values, while
 * the Actual members expose engine units. The mapping is linear: normalised = (actual − Unit0) /
 * (Unit1 − Unit0). With Unit0 = 0 and Unit1 = 200, an actual 50 becomes 0.25, and 0.25 maps back
 * to 50. Engine values go in and out through ActualValue, so the conversion happens at both edges.
 */
using System;
using System.Windows;
using System.Diagnostics;

using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.ViewModel.Props
{
    [DebuggerDisplay("Label = {Label}, Value = {Value}")]
    public class MetricProperty : FloatProperty
    {
        #region Construction

        public MetricProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, bool hasValue, bool hasDefaultValue, double min, double max, double value, double defaultValue, double unit0, double unit1, string symbol)
            : base(owner, propertyID, typeID, label, group, owner.AllProperties.Count, hasValue, hasDefaultValue, ConvertActualToMetric(min, unit0, unit1), ConvertActualToMetric(max, unit0, unit1), ConvertActualToMetric(value, unit0, unit1), ConvertActualToMetric(defaultValue, unit0, unit1))
        {
            Unit0 = unit0;
            Unit1 = unit1;
            m_Symbol = symbol;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each Actual setter converts back to normalised form before storing, so the base
        /// notification and clamping logic work in normalised units.
        /// </summary>
        public double ActualMinimum { get { return ConvertMetricToActual(Minimum); } set { Minimum = ConvertActualToMetric(value); } }

        public double ActualMaximum { get { return ConvertMetricToActual(Maximum); } set { Maximum = ConvertActualToMetric(value); } }

        public double ActualValue { get { return ConvertMetricToActual(Value); } set { Value = ConvertActualToMetric(value); } }

        public double ActualDefaultValue { get { return ConvertMetricToActual(DefaultValue); } set { DefaultValue = ConvertActualToMetric(value); } }

        public double Unit0 { get; private set; }

        public double Unit1 { get; private set; }

        /// <summary>
        /// Raises the Symbol notification only when the text actually changes.
        /// </summary>
        public string Symbol { set { if (m_Symbol != value) { m_Symbol = value; NotifyChanged("Symbol"); } } get { return m_Symbol; } }

        #endregion

        #region Methods

        protected override void SyncValueFromEngineValue()
        {
            // EngineValue is in actual units, so it is assigned through ActualValue to be
            // normalised before storage.
            ActualValue = EngineValue;
        }

        protected override void SendValueToEngine()
        {
            // Nothing is sent while engine sync is suspended or the API is not initialised, and a
            // value equal to EngineValue is not sent again; the double is narrowed to float for
            // the call.
            if (!IsEngineSyncSuspended && ApiManager.IsInitialised)
            {
                var v = ActualValue;
                if (v != EngineValue)
                    ApiManager.SetFloatProperty(ID, (float)v);
            }
        }

        static private double ConvertMetricToActual(double value, double unit0, double unit1)
        {
            return value * (unit1 - unit0) + unit0;
        }

        static private double ConvertActualToMetric(double value, double unit0, double unit1)
        {
            // If Unit0 equals Unit1, this double division yields infinity or NaN rather than
            // throwing.
            return (value - unit0) / (unit1 - unit0);
        }

        private double ConvertMetricToActual(double value)
        {
            return ConvertMetricToActual(value, Unit0, Unit1);
        }

        private double ConvertActualToMetric(double value)
        {
            return ConvertActualToMetric(value, Unit0, Unit1);
        }

        #endregion

        #region Private members

        string m_Symbol;

        #endregion
    }
}
