/*
 * Keeps the UI's list of render layers in step with ApiManager. Requests to create, delete,
 * reassign or reorder go out through ApiManager, while the list and each layer's state change only
 * when ApiManager's callbacks arrive, after which a matching event is raised. Actor membership is
 * kept both ways: each layer is told of actors added or removed, and each actor is told its
 * current layer, which is cleared when the actor is deleted. All subscriptions are made in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Actors;

namespace Garvelix.UI.ViewModel.RenderLayers
{
    public class RenderLayerManager : BaseNotify
    {
        #region Events

        /// <summary>
        /// Events start with an empty handler so they can be raised without a null check.
        /// </summary>
        public event EventHandler<EventArgs<RenderLayer>> LayerAdded = (a, b) => { };

        public event EventHandler<EventArgs<RenderLayer>> LayerRemoved = (a, b) => { };

        public event EventHandler<EventArgs<RenderLayer>> LayerChanged = (a, b) => { };

        public event EventHandler<EventArgs<Actor>> ActorLayerChanged = (a, b) => { };

        public event EventHandler<System.EventArgs> LayersReordered = (a, b) => { };

        #endregion

        /// <summary>
        /// This list is exposed read-only through AllLayers and changed only by the add and remove
        /// callbacks.
        /// </summary>
        private readonly ObservableCollection<RenderLayer> m_AllLayers = new ObservableCollection<RenderLayer>();

        public RenderLayerManager(ActorManager actors)
        {
            actors.ActorDeleted += Actors_ActorDeleted;

            ApiManager.OnRenderLayerAdded += ApiManager_OnRenderLayerAdded;
            ApiManager.OnRenderLayerRemoved += ApiManager_OnRenderLayerRemoved;
            ApiManager.OnRenderLayerLabelChanged += ApiManager_OnRenderLayerLabelChanged;
            ApiManager.OnRenderLayerVisibleChanged += ApiManager_OnRenderLayerShownChanged;
            ApiManager.OnRenderLayerSeparateShadowsChanged += ApiManager_OnRenderLayerSeparateShadowsChanged;
            ApiManager.OnActorRenderLayerChanged += ApiManager_OnActorRenderLayerChanged;
        }

        public IEnumerable<RenderLayer> AllLayers
        {
            get { return m_AllLayers; }
        }

        public RenderLayer GetLayerByID(string id)
        {
            // Returns null for an unknown ID. Every callback below relies on this and ignores IDs
            // it does not hold.
            return m_AllLayers.FirstOrDefault(l => l.ID == id);
        }

        public void CreateLayer(string id, IEnumerable<Actor> actors)
        {
            // A null actor list is passed on as null rather than as an empty list.
            if (actors != null)
            {
                IEnumerable<string> actorIDs = actors.Select(a => a.ID);
                ApiManager.CreateRenderLayer(id, actorIDs);
            }
            else
            {
                ApiManager.CreateRenderLayer(id, null);
            }
        }

        public void DeleteLayer(RenderLayer layer)
        {
            if (layer != null)
            {
                // The layer is marked before the request so that, until the removal callback
                // arrives, SetActorRenderLayer refuses to move actors into it.
                layer.MarkForDeletion();
                ApiManager.DeleteRenderLayer(layer.ID);
            }
        }

        public void SetActorRenderLayer(Actor actor, RenderLayer layer)
        {
            if (actor != null &&
                layer != null &&
                layer.IsDeleting == false)
            {
                ApiManager.SetActorRenderLayer(actor.ID, layer.ID);
            }
        }

        public void ReorderLayers(IEnumerable<RenderLayer> layers, int newIndex)
        {
            // Moved layers keep their previous relative order, and the remaining layers are the
            // rest of AllLayers sorted by SortOrder. Example: with A0 B1 C2 D3 E4, moving [E] to 1
            // leaves A at 0; at B (old order 1, which is at least 1) E gets 1 and B gets 2; then C
            // gets 3 and D gets 4.
            var newLayers = layers.OfType<RenderLayer>().OrderBy(x => x.SortOrder).ToList();
            var oldLayers = AllLayers.OfType<RenderLayer>().OrderBy(x => x.SortOrder).Except(newLayers).ToList();

            bool reorderedLayers = false;
            int fixedSortOrder = 0;
            for (int i = 0; i < oldLayers.Count; i++)
            {
                var layer = oldLayers[i];
                var index = layer.SortOrder;

                // The comparison uses each remaining layer's old SortOrder. The moved block is
                // inserted once, before the first layer at or past newIndex, and fixedSortOrder
                // then shifts that layer and every later one by the block's size.
                if (reorderedLayers == false && index >= newIndex)
                {
                    for (int j = 0; j < newLayers.Count; j++)
                    {
                        var reorderedLayer = newLayers[j];
                        reorderedLayer.OnSortOrderChanged(j + i);
                        ++fixedSortOrder;
                    }

                    reorderedLayers = true;
                }

                layer.OnSortOrderChanged(i + fixedSortOrder);
            }

            // If no remaining layer reaches newIndex, the moved layers go after all the remaining
            // ones. For example, moving [A] from A0 B1 C2 to 5 gives B0 C1 A2.
            if (reorderedLayers == false)
            {
                int index = oldLayers.Count;
                for (int j = 0; j < newLayers.Count; j++)
                {
                    var reorderedLayer = newLayers[j];
                    reorderedLayer.OnSortOrderChanged(j + index);
                }
            }

            // The full order is sent as IDs sorted by the updated SortOrder, and only then is
            // LayersReordered raised.
            var allLayers = AllLayers.OrderBy(l => l.SortOrder);
            var layerIDs = allLayers.Select(l => l.ID);
            ApiManager.SetRenderLayerOrder(layerIDs);
            LayersReordered(this, System.EventArgs.Empty);
        }

        private void ApiManager_OnRenderLayerAdded(string layerID, string id, int sortOrder)
        {
            // The first layer added can't be deleted and every later one can.
            bool canDelete = m_AllLayers.Count > 0;
            var layer = new RenderLayer(layerID, id, canDelete, sortOrder);
            m_AllLayers.Add(layer);

            LayerAdded(this, new EventArgs<RenderLayer>(layer));
        }

        private void ApiManager_OnRenderLayerRemoved(string layerID)
        {
            var layer = GetLayerByID(layerID);
            if (layer != null)
            {
                m_AllLayers.Remove(layer);

                LayerRemoved(this, new EventArgs<RenderLayer>(layer));
            }
        }

        private void ApiManager_OnRenderLayerLabelChanged(string layerID, string defaultLabel, string userLabel, bool canRename)
        {
            var layer = GetLayerByID(layerID);
            if (layer != null)
            {
                // The label, visibility and shadow callbacks each update the layer and then raise
                // LayerChanged for it.
                layer.OnLabelChanged(defaultLabel, userLabel, canRename);

                LayerChanged(this, new EventArgs<RenderLayer>(layer));
            }
        }

        private void ApiManager_OnRenderLayerShownChanged(string layerID, bool isShown)
        {
            var layer = GetLayerByID(layerID);
            if (layer != null)
            {
                layer.OnIsVisibleChanged(isShown);

                LayerChanged(this, new EventArgs<RenderLayer>(layer));
            }
        }

        private void ApiManager_OnRenderLayerSeparateShadowsChanged(string layerID, bool separateShadow)
        {
            var layer = GetLayerByID(layerID);
            if (layer != null)
            {
                layer.OnHasSeparateShadowsChanged(separateShadow);

                LayerChanged(this, new EventArgs<RenderLayer>(layer));
            }
        }

        private void ApiManager_OnActorRenderLayerChanged(string actorID, string layerID)
        {
            // The actor is looked up through the view model singleton, and an unknown actor ID
            // makes this callback do nothing.
            var instance = GarvelixViewModel.Instance;
            var actorManager = instance.Actors;
            var actor = actorManager.GetActor(actorID);

            if (actor != null)
            {
                var previousLayer = actor.RenderLayer;
                if (previousLayer != null)
                {
                    previousLayer.OnActorRemoved(actor);
                }

                // An unknown layer ID leaves the actor with no layer: it is removed from the old
                // one, and OnRenderLayerChanged receives null.
                var currentLayer = GetLayerByID(layerID);
                if (currentLayer != null)
                {
                    currentLayer.OnActorAdded(actor);
                }

                actor.OnRenderLayerChanged(currentLayer);

                ActorLayerChanged(this, new EventArgs<Actor>(actor));
            }
        }

        /// <summary>
        /// Detaches a deleted actor from its layer and clears the actor's layer reference. No
        /// ApiManager call is made and no ActorLayerChanged event is raised.
        /// </summary>
        private void Actors_ActorDeleted(object sender, EventArgs<Actor> e)
        {
            var actor = e.Value;
            if (actor != null)
            {
                var layer = actor.RenderLayer;
                if (layer != null)
                {
                    layer.OnActorRemoved(actor);
                }

                actor.OnRenderLayerChanged(null);
            }
        }
    }
}
