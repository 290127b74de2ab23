/*
 * Holds a property whose value is one render layer picked from the view model's shared layer list,
 * tracking a selected and a default layer by matching their IDs. Setting SelectedLayer sends the
 * new layer ID to the engine through ApiManager, unless engine sync is suspended, the API is not
 * initialised, or the new value is null. OnChanged takes engine-side updates instead, resolving
 * the ID and raising a change notification.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.RenderLayers;

namespace Garvelix.UI.ViewModel.Props
{
    /// <summary>
    /// A property that is set to a render layer e.g. actor or prop rendering layer
    /// </summary>
    [DebuggerDisplay("Label = {Label}, SelectedLayer = {SelectedLayer}")]
    public class RenderLayerProperty : BaseProperty
    {
        private RenderLayer m_SelectedLayer;
        private RenderLayer m_DefaultLayer;

        /// <summary>
        /// Initialises a new instance of the Garvelix.UI.ViewModel.Props.RenderLayerProperty class.
        /// </summary>
        /// <param name="owner">
        /// The view model to this property is for
        /// </param>
        public RenderLayerProperty(IProperties owner, string propertyID, PropertyTypeID typeID, string label, PropertyGroup group, int sortOrder, bool hasValue, bool hasDefaultValue,
             string selectedID, string defaultID) :
             base(owner, propertyID, typeID, label, group, sortOrder, hasValue, hasDefaultValue)
        {
            // An ID that matches no layer, including null, leaves the field null.
            m_SelectedLayer = Layers.FirstOrDefault(l => l.ID == selectedID); 
            m_DefaultLayer = Layers.FirstOrDefault(l => l.ID == defaultID);
        }

        /// <summary>
        /// Read again from the singleton view model on every access, so each ID lookup sees the
        /// current layer set.
        /// </summary>
        public IEnumerable<RenderLayer> Layers { get { return GarvelixViewModel.Instance.RenderLayers.AllLayers; } }

        public RenderLayer SelectedLayer
        {
            get { return m_SelectedLayer; }
            set { if (m_SelectedLayer != value)
                {
                    m_SelectedLayer = value;
                    // A null selection is stored locally but never sent to the engine.
                    if (!IsEngineSyncSuspended && ApiManager.IsInitialised && m_SelectedLayer != null)
                    {
                       ApiManager.SetRenderLayerProperty(ID, m_SelectedLayer.ID);
                    }
                }
            }
        }

        public RenderLayer DefaultLayer
        {
            get { return m_DefaultLayer; }
            set
            {
                // Changing the default only updates the field: nothing is sent to the engine and
                // no change notification is raised.
                if (m_DefaultLayer != value)
                {
                    m_DefaultLayer = value;
                }
            }
        }

        internal void OnChanged(bool hasValue, string layerID)
        {
            HasValue = hasValue;
            // Writing the field instead of going through the setter means a value reported by the
            // engine is not sent back through ApiManager.
            m_SelectedLayer = Layers.FirstOrDefault(l => l.ID == layerID);
            NotifyChanged(() => SelectedLayer);
        }
    }
}
