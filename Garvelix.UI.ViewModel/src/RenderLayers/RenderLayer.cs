/*
 * Holds the view-model state of one render layer: its IDs, its labels, its visibility, render and
 * shadow flags, its sort order and its actors. The public setters change the local value and pass
 * it on through ApiManager keyed by ID. The internal On... methods apply incoming values directly,
 * without calling ApiManager. Label is computed from UserLabel and DefaultLabel, both of which are
 * created with "Label" as an extra property name. The actor list rejects duplicates and
 * camera-direction actors, and its add and remove events fire only when the list actually changes.
 */
using System;
using System.Collections.Generic;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.RenderLayers
{
    #region RenderLayer

    /// <summary>Represents a single render layer. Only one RenderLayer object is ever created per distinct layer, and has a unique ID.</summary>
    public class RenderLayer : BaseNotify
    {
        /// <summary>
        /// Every ApiManager call in this class is keyed by this ID; Uid is only exposed.
        /// </summary>
        private readonly string m_ID;
        private readonly string m_Uid;

        private readonly NotifyMember<string> m_DefaultLabel;
        private readonly NotifyMember<string> m_UserLabel;
        private readonly NotifyMember<bool> m_IsVisible;
        private readonly NotifyMember<bool> m_IsRendered;
        private readonly NotifyMember<bool> m_HasSeparateShadows;

        private readonly List<Actor> m_Actors;
        private bool m_IsDeleting;
        private readonly NotifyMember<int> m_SortOrder;


        /// <summary>Creates a new RenderLayer.</summary>
        public RenderLayer(string id, string uid, bool canDelete, int sortOrder)
        {
            m_ID = id;
            m_Uid = uid;
            // Both labels start null, so Label returns null until OnLabelChanged supplies values.
            m_DefaultLabel = new NotifyMember<string>(this, () => DefaultLabel, null, "Label");
            m_UserLabel = new NotifyMember<string>(this, () => UserLabel, null, "Label");
            // Visibility, rendering and separate shadows all start true until the matching
            // On...Changed method sets them.
            m_IsVisible = new NotifyMember<bool>(this, () => IsVisible, true);
            m_IsRendered = new NotifyMember<bool>(this, () => IsRendered, true);
            m_HasSeparateShadows = new NotifyMember<bool>(this, () => HasSeparateShadows, true);
            m_Actors = new List<Actor>();
            m_SortOrder = new NotifyMember<int>(this, () => SortOrder, sortOrder);
            // CanRename is not set here, so it stays false and the UserLabel setter ignores writes
            // until OnLabelChanged runs.
            CanDelete = canDelete;
        }

        /// <summary>Gets the ID of the render layer.</summary>
        public string ID
        {
            get { return m_ID; }
        }

        /// <summary>Gets the Uid of the render layer.</summary>
        public string Uid
        {
            get { return m_Uid; }
        }

        /// <summary>Gets the default label of the layer.</summary>
        public string DefaultLabel
        {
            get { return m_DefaultLabel.Value; }
        }

        public string UserLabel
        {
            get { return m_UserLabel.Value; }
            set
            {
                // Drops the write when renaming is not allowed or the value is unchanged, so
                // ApiManager is called only for a real rename.
                if (CanRename && m_UserLabel.Value != value)
                {
                    m_UserLabel.Value = value;
                    ApiManager.SetRenderLayerLabel(ID, m_UserLabel.Value);
                }
            }
        }

        public string Label
        {
            get
            {
                // A user label made only of whitespace counts as unset: UserLabel "  " with
                // DefaultLabel "Layer 1" gives "Layer 1".
                if (!string.IsNullOrWhiteSpace(UserLabel))
                {
                    return UserLabel;
                }
                else
                {
                    return DefaultLabel;
                }
            }
        }

        /// <summary>Gets a value indicating whether this layer can be renamed.</summary>
        public bool CanRename { get; private set; }

        /// <summary>Gets and sets a value indicating whether the layers appear in the production.</summary>
        public bool IsVisible
        {
            get { return m_IsVisible.Value; }
            set
            {
                // Unlike UserLabel there is no equality check, so every set calls ApiManager, even
                // with the current value.
                m_IsVisible.Value = value;
                ApiManager.SetRenderLayerVisible(ID, m_IsVisible.Value);
            }
        }

        public bool IsRendered
        {
            get { return m_IsRendered.Value; }
            set
            {
                m_IsRendered.Value = value;
                ApiManager.SetRenderLayerRendered(ID, m_IsRendered.Value);
            }
        }

        public bool HasSeparateShadows
        {
            get { return m_HasSeparateShadows.Value; }
            set
            {
                m_HasSeparateShadows.Value = value;
                ApiManager.SetRenderLayerSeparateShadows(ID, m_HasSeparateShadows.Value);
            }
        }

        public int SortOrder
        {
            get { return m_SortOrder.Value; }
        }

        public bool CanDelete { get; private set; }

        public bool IsDeleting
        {
            get { return m_IsDeleting; }
        }

        /// <summary>Gets all the actors in the layer.</summary>
        public IEnumerable<Actor> Actors
        {
            // Returns the live list, so callers enumerate the current contents rather than a
            // snapshot.
            get { return m_Actors; }
        }

        /// <summary>
        /// Starting with an empty delegate lets the event be raised without a null check, even
        /// after all handlers are removed.
        /// </summary>
        private EventHandler<EventArgs<Actor>> m_ActorAdded = delegate { };
        /// <summary>Occurs when an actor is added to the layer.</summary>
        public event EventHandler<EventArgs<Actor>> ActorAdded
        {
            add { m_ActorAdded += value; }
            remove { m_ActorAdded -= value; }
        }

        private EventHandler<EventArgs<Actor>> m_ActorRemoved = delegate { };
        /// <summary>Occurs when an actor is removed from the layer.</summary>
        public event EventHandler<EventArgs<Actor>> ActorRemoved
        {
            add { m_ActorRemoved += value; }
            remove { m_ActorRemoved -= value; }
        }

        /// <summary>
        /// Writes the backing members directly, bypassing the UserLabel setter, so there is no
        /// CanRename check and no ApiManager call.
        /// </summary>
        internal void OnLabelChanged(string defaultLabel, string userLabel, bool canRename)
        {
            m_DefaultLabel.Value = defaultLabel;
            m_UserLabel.Value = userLabel;
            this.CanRename = canRename;
        }

        internal void OnIsVisibleChanged(bool isVisible)
        {
            m_IsVisible.Value = isVisible;
        }

        internal void OnIsRenderedChanged(bool isRendered)
        {
            m_IsRendered.Value = isRendered;
        }

        internal void OnHasSeparateShadowsChanged(bool separateShadows)
        {
            m_HasSeparateShadows.Value = separateShadows;
        }

        internal void OnActorAdded(Actor actor)
        {
            // Camera-direction actors never enter the list, and repeats are ignored, so ActorAdded
            // fires at most once per actor while it stays in the layer.
            if ((actor.TypeID != ActorTypeID.CameraDirection) && (!m_Actors.Contains(actor)))
            {
                m_Actors.Add(actor);
                m_ActorAdded(this, new EventArgs<Actor>(actor));
            }
        }

        internal void OnActorRemoved(Actor actor)
        {
            // Removing an actor that is not in the list does nothing and raises no event.
            if (m_Actors.Contains(actor))
            {
                m_Actors.Remove(actor);
                m_ActorRemoved(this, new EventArgs<Actor>(actor));
            }
        }

        internal void OnSortOrderChanged(int newSortOrder)
        {
            m_SortOrder.Value = newSortOrder;
        }

        /// <summary>
        /// Only sets the flag; no notification is raised and the actors stay in place.
        /// </summary>
        internal void MarkForDeletion()
        {
            m_IsDeleting = true;
        }
    }

    #endregion
}
