using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.Library.Extensions;
using Garvelix.UI.ViewModel.Actors;
using Garvelix.UI.ViewModel.Choices;
using Garvelix.UI.ViewModel.RenderLayers;
using Garvelix.UI.ViewModel.View;
using Garvelix.UI.ViewModel.Dialogs.Editor;

namespace Garvelix.UI.ViewModel.Dialogs
{
	/// <summary>
	/// The view-model for the Render Layers dialog window.
	/// </summary>
	public class RenderLayersDialogData : BaseDialogData
	{
		#region Fields

		private ObservableCollection<ChoiceItem<RenderLayer>> m_Categories;
		private NotifyMember<RenderLayer> m_RenderLayer;
		private FilteredObservableCollection<Actor> m_Actors;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs the dialog data.
		/// </summary>
		public RenderLayersDialogData()
		{
			// The trailing "Actors" name is raised along with RenderLayer, so choosing a category
			// makes bindings re-read the filtered actor list.
			m_RenderLayer = new NotifyMember<RenderLayer>(this, "RenderLayer", null, "Actors");
			ChosenActors = new ObservableCollection<PhysicalActor>();

			// set up commands
			NewRenderLayerCommand = new DelegateCommand(CreateRenderLayer, () => CanCreateRenderLayer);
			DeleteRenderLayerCommand = new DelegateCommand(DeleteRenderLayer, () => CanDeleteRenderLayer);
			EditRenderLayerCommand = new DelegateCommand(EditRenderLayer, () => CanEditRenderLayer);

			// Any change to the chosen actors is pushed to the engine selection, including the
			// Clear and AddRange done when the engine reports a new selection.
			ChosenActors.CollectionChanged += ChosenActors_CollectionChanged;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The collection of categories (render layers).
		/// </summary>
		public ObservableCollection<ChoiceItem<RenderLayer>> Categories
		{
			get
			{
				// Built lazily on first read; reset to null when layers are reordered so that the
				// next read rebuilds it in the new order.
				if (m_Categories == null)
				{
					// note that we have to "hold" onto the render layer
					// while we're filling it due to the fact that a change
					// in the filter during filling would cause a NRE as
					// the actors collection may not be completely filled
					RenderLayer renderLayer = RenderLayer;

					// create list
					m_Categories = new ObservableCollection<ChoiceItem<RenderLayer>>();

					// add "all" category
					var allCategory = new ChoiceItem<RenderLayer>(Localise("CATEGORY_ALL"), null);
					// The "all" entry carries a null layer and is selected only when no layer is
					// chosen, matching the null-means-all rule of RenderLayer.
					allCategory.IsSelected = renderLayer == null;
					m_Categories.Add(allCategory);

					// add layers
					foreach (var layer in RenderLayers)
					{
						var category = new ChoiceItem<RenderLayer>(layer.Label, layer);
						category.IsSelected = layer == renderLayer;
						m_Categories.Add(category);
					}
				}

				return m_Categories;
			}
		}

		/// <summary>
		/// The underling render layers.
		/// </summary>
		public IEnumerable<RenderLayer> RenderLayers
		{
			get { return GetVM().RenderLayers.AllLayers; }
		}

		/// <summary>
		/// Current selected category / render layer. A
		/// <see langword="null"/> value indicates ALL.
		/// </summary>
		public RenderLayer RenderLayer
		{
			get { return m_RenderLayer.Value; }
			set
			{
				m_RenderLayer.Value = value;

				// re-apply the filter to the existing actor list
				if (m_Actors != null)
					m_Actors.Refresh();
			}
		}

		/// <summary>
		/// The filtered actors collection.
		/// </summary>
		public FilteredObservableCollection<Actor> Actors
		{
			get
			{
				if (m_Actors == null)
				{
					// Built once over the full actor list; later filter changes need Refresh
					// rather than a rebuild.
					m_Actors = new FilteredObservableCollection<Actor>(GetVM().Actors.AllActors, null);
					m_Actors.Filter += Actors_Filter;
				}

				return m_Actors;
			}
		}

		/// <summary>
		/// The chosen actors: actors selected from the scene.
		/// </summary>
		public ObservableCollection<PhysicalActor> ChosenActors
		{
			get;
			set;
		}

		/// <summary>
		/// Command to create a new render layer.
		/// </summary>
		public ICommand NewRenderLayerCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// Command to delete the current render layer.
		/// </summary>
		public ICommand DeleteRenderLayerCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// Command to edit the current render layer.
		/// </summary>
		public ICommand EditRenderLayerCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// Whether the render layers should be restored after
		/// loading is performed.
		/// </summary>
		protected override bool RestoreAfterLoading
		{
			get { return true; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Filters the passed item based on the filters.
		/// </summary>
		/// <param name="item">The item to filter.</param>
		private bool Actors_Filter(object item)
		{
			// we have to use a number of "as" operations rather than
			// "is" as we can no longer rely on ViewModel type information
			var actor = item as Actor;
			// An item can be both a Group and a PhysicalActor, so each cast is kept and each check
			// applies independently.
			var group = item as Group;
			var physical = item as PhysicalActor;

			// permanent groups only
			if (group != null && !group.IsPermanent)
				return false;

			// ungrouped only (for physical actors - group check
			// above will mean that all groups are ungrouped
			// anyway)
			if (physical != null && physical.IsGrouped)
				return false;

			// now only render-layer filtering remains
			return actor != null && actor.RenderLayer != null &&
				(RenderLayer == null || actor.RenderLayer == RenderLayer);
		}

		/// <summary>
		/// A change has occurred in the chosen actors.
		/// </summary>
		private void ChosenActors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// only when appropriate for ApiManager - updating the selected
			// actors for all other contexts causes issues
			if (!ApiManager.IsInitialised || ApiManager.IsInHandler)
				return;

			// filter out BasicStates, except for permanent groups
			var nonBasicStates = ChosenActors.Where(a => a.TypeID != ActorTypeID.BasicState || (a is Group && (a as Group).IsPermanent));

			// pass through selected actor IDs
			ApiManager.SelectActors(nonBasicStates.Select(a => a.ID));
		}

		/// <summary>
		/// Whether a new layer can be created.
		/// </summary>
		private bool CanCreateRenderLayer
		{
			get { return true; }
		}

		/// <summary>
		/// Creates a new layer.
		/// </summary>
		private void CreateRenderLayer()
		{
			// create render layer with a default name
			GetVM().RenderLayers.CreateLayer("New layer", null);
		}

		/// <summary>
		/// Whether the current layer can be deleted.
		/// </summary>
		private bool CanDeleteRenderLayer
		{
			get
			{
				// only deletable layers can be deleted
				var layer = RenderLayer;
				// A null layer stands for "all", which is not a real layer and so cannot be
				// deleted.
				return (layer != null) && layer.CanDelete;
			}
		}

		/// <summary>
		/// Attempts to delete the current layer.
		/// </summary>
		private void DeleteRenderLayer()
		{
			// simply remove the layer
			var layer = RenderLayer;
			// The categories list is not changed here; the LayerRemoved handler does that, and
			// only while the dialog is open.
			GetVM().RenderLayers.DeleteLayer(layer);
		}

		/// <summary>
		/// Whether the current layer can be edited.
		/// </summary>
		private bool CanEditRenderLayer
		{
			get { return (RenderLayer != null); }
		}

		/// <summary>
		/// Attempts to edit the current layer.
		/// </summary>
		private void EditRenderLayer()
		{
			if (CanEditRenderLayer)
			{
				// get dialog
				var dialog = GetVM().DialogStates.EditRenderLayer;
				dialog.RenderLayer = RenderLayer;

				// show it
				dialog.ShowDialog(true);
			}
		}

		/// <summary>
		/// Selected actors have changed.
		/// </summary>
		private void Actors_ChosenActorsChanged(object sender, EventArgs<IEnumerable<PhysicalActor>> e)
		{
			// update selection
			ChosenActors.Clear();
			// The full selection is replaced each time, so order and membership follow the engine
			// exactly.
			ChosenActors.AddRange(e.Value);
		}

		/// <summary>
		/// An actor group has changed.
		/// </summary>
		private void Actors_ActorGroupChanged(object sender, EventArgs<Group> e)
		{
			// refresh actor collection as the filter may have changed
			Actors.Refresh();
		}

		/// <summary>
		/// A new render layer has been added.
		/// </summary>
		private void RenderLayers_LayerAdded(object sender, EventArgs<RenderLayer> e)
		{
			// update category collection if created
			if (m_Categories != null)
			{
				var layer = e.Value;
				// New categories start unselected and go at the end; order is fixed up only when a
				// reorder event arrives.
				m_Categories.Add(new ChoiceItem<RenderLayer>(layer.Label, layer));
			}

			NotifyChanged(() => Categories);
		}

		/// <summary>
		/// A render layer has been removed.
		/// </summary>
		private void RenderLayers_LayerRemoved(object sender, EventArgs<RenderLayer> e)
		{
			// update category collection if created
			if (m_Categories != null)
			{
				var layer = e.Value;
				// The "all" entry has a null value and so is never matched, as long as the removed
				// layer is not null.
				var category = m_Categories.FirstOrDefault(c => c.Value == layer);
				if (category != null)
					m_Categories.Remove(category);
			}

			NotifyChanged(() => Categories);
		}

		/// <summary>
		/// A render layer has been changed.
		/// </summary>
		private void RenderLayers_LayerChanged(object sender, EventArgs<RenderLayer> e)
		{
			// update category collection if created
			if (m_Categories != null)
			{
				var layer = e.Value;
				var category = m_Categories.FirstOrDefault(c => c.Value == layer);
				if (category != null)
				{
					// Only the label is copied; the category keeps the same layer instance, so
					// selection is preserved.
					category.Label = layer.Label;
				}
			}

			NotifyChanged(() => Categories);
		}

		/// <summary>
		/// An actor has been assigned a different render layer.
		/// </summary>
		private void RenderLayers_ActorLayerChanged(object sender, EventArgs<Actor> e)
		{
			// refresh actors collection as the filter might have changed
			Actors.Refresh();
		}

		/// <summary>
		/// The layers have been reordered.
		/// </summary>
		private void RenderLayers_LayersReordered(object sender, EventArgs e)
		{
			// change categories since have to refresh order now -
			// destroy and refire binding
			m_Categories = null;
			// Clearing the cache before notifying makes bindings that re-read Categories get a
			// fresh list in the new order.
			NotifyChanged(() => Categories);
		}

		/// <summary>
		/// Creates the dialog.
		/// </summary>
		protected override IDialog CreateDialog()
		{
			// create relevant dialog
			return GetVM().Dialogs.CreateRenderLayersDialog(this);
		}

		/// <summary>
		/// Called once the dialog has been created.
		/// </summary>
		protected override void OnDialogCreated()
		{
			base.OnDialogCreated();

			// monitor actor data changes and stay in sync with API state
			GetVM().Actors.ChosenActorsChanged += Actors_ChosenActorsChanged;
			GetVM().Actors.ActorGroupChanged += Actors_ActorGroupChanged;

			// monitor rendering layer changes
			GetVM().RenderLayers.LayerAdded += RenderLayers_LayerAdded;
			GetVM().RenderLayers.LayerRemoved += RenderLayers_LayerRemoved;
			GetVM().RenderLayers.LayerChanged += RenderLayers_LayerChanged;
			GetVM().RenderLayers.ActorLayerChanged += RenderLayers_ActorLayerChanged;
			GetVM().RenderLayers.LayersReordered += RenderLayers_LayersReordered;
		}

		/// <summary>
		/// Called when the dialog is closed.
		/// </summary>
		protected override void OnDialogClosed()
		{
			// Every handler attached in OnDialogCreated must be removed here; a missing one would
			// keep calling into this object after close.
			base.OnDialogClosed();

			// stop monitoring
			GetVM().Actors.ChosenActorsChanged -= Actors_ChosenActorsChanged;
			GetVM().Actors.ActorGroupChanged -= Actors_ActorGroupChanged;
			GetVM().RenderLayers.LayerAdded -= RenderLayers_LayerAdded;
			GetVM().RenderLayers.LayerRemoved -= RenderLayers_LayerRemoved;
			GetVM().RenderLayers.LayerChanged -= RenderLayers_LayerChanged;
			GetVM().RenderLayers.ActorLayerChanged -= RenderLayers_ActorLayerChanged;
			GetVM().RenderLayers.LayersReordered -= RenderLayers_LayersReordered;
		}

		/// <summary>
		/// Localises the passed text.
		/// </summary>
		/// <param name="text">The text to localise.</param>
		private string Localise(string text)
		{
			// Every key here is looked up in the "UIRenderLayersDialog" section.
			return ApiManager.Localise("UIRenderLayersDialog", text, 4096);
		}

		#endregion
	}
}
