using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;

using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.NavBar;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.ViewModel.Props;
using Garvelix.UI.ViewModel.RenderLayers;

namespace Garvelix.UI.ViewModel.Actors
{
	/// <summary>
	/// Base class for all movable (have transform) ViewModel Actor items.
	/// </summary>
	[DebuggerDisplay($"Label = {{{nameof(Label)}}}, TypeID = {{{nameof(TypeID)}}}, ItemID = {{{nameof(ItemID)}}}, ID = {{{nameof(ID)}}}")]
	public abstract class Actor :
		BaseActor,
		IProperties,
		ITracks
	{
		/// <summary>
		/// Shared by every actor and built once, when the type is first initialised; its commands
		/// are global rather than per actor.
		/// </summary>
		public static IEnumerable<IMenuItem> NoActorContextMenuCommands = new[]
		{
			CreateContextMenuItem("SELECT_ALL", GlobalCommands.SelectAll, "Edit/SelectAll"),
			CreateContextMenuItem("SELECT_NONE", GlobalCommands.SelectNone, "Edit/SelectNone"),
			Separator.Instance,
			CreateContextMenuItem("UNDO", GlobalCommands.Undo, "UndoBlack"),
			CreateContextMenuItem("REDO", GlobalCommands.Redo, "RedoBlack"),
			Separator.Instance,
			CreateContextMenuItem("PASTE", GlobalCommands.Paste, "Edit/Paste"),
			Separator.Instance,
			CreateContextMenuItem("EDIT_ENVIRONMENT", GlobalCommands.ShowEditEnvironmentDialog, "Edit/Environment"),
		};

		/// <summary>
		/// Gets the type identifier.
		/// </summary>
		/// <value>
		/// The type identifier.
		/// </value>
		public ActorTypeID TypeID { get { return m_TypeID; } }
		private ActorTypeID m_TypeID;

		/// <summary>
		/// Gets the item identifier.
		/// </summary>
		/// <value>
		/// The item identifier.
		/// </value>
		public int ItemID { get { return m_ItemID; } }
		private int m_ItemID = -1;

		/// <summary>
		/// Gets or sets whether this Actor's timeline should be expanded to
		/// show its tracks.
		/// </summary>
		public bool IsTimelineExpanded
		{
			get { return m_IsTimelineExpanded.Value; }
			set { m_IsTimelineExpanded.Value = value; }
		}
		private NotifyMember<bool> m_IsTimelineExpanded;

		/// <summary>
		/// Gets the tracks that this Actor has on the timeline.
		/// </summary>
		public ObservableCollection<Track> Tracks { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this Actor can show an edit dialog.
		/// </summary>
		public virtual bool CanShowEditDialog { get { return true; } }

		/// <summary>
		/// This hides the base class field of the same name, and CanResetToDefaults reads the base
		/// field, so this one is never read through that property.
		/// </summary>
		private readonly NotifyMember<bool> m_CanResetToDefaults;

		/// <summary>
		/// Shows the edit dialog for this Actor.
		/// </summary>
		public void ShowEditDialog()
		{
			if(ApiManager.IsInitialised)
			{
				ApiManager.EditActor(ID);
			}
		}

		/// <summary>
		/// Gets or sets whether it's possible to edit this Actor's label.
		/// </summary>
		public bool IsLabelEditable { get; set; }

		/// <summary>
		/// Cuts this Actor.
		/// </summary>
		public void Cut()
		{
			if(ApiManager.IsInitialised)
			{
				ApiManager.CutActor(ID);
			}
		}

		/// <summary>
		/// Copies this Actor.
		/// </summary>
		public void Copy()
		{
			if(ApiManager.IsInitialised)
			{
				ApiManager.CopyActor(ID);
			}
		}

		/// <summary>
		/// Deletes this Actor.
		/// </summary>
		public void Delete()
		{
			if(ApiManager.IsInitialised)
			{
				ApiManager.DeleteActor(ID);
			}
		}

		private readonly NotifyMember<bool> m_CanCut;

		/// <summary>
		/// Gets or sets a <see cref="Boolean"/> value indicating whether a
		/// user interface element that represents this Actor can provide
		/// its cut command.
		/// </summary>
		public virtual bool CanCut { get { return m_CanCut.Value; } set { m_CanCut.Value = value; } }

		private readonly NotifyMember<bool> m_CanCopy;

		/// <summary>
		/// Gets or sets a <see cref="Boolean"/> value indicating whether a 
		/// user interface element that represents this Actor can provide
		/// its copy command.
		/// </summary>
		public virtual bool CanCopy { get { return m_CanCopy.Value; } set { m_CanCopy.Value = value; } }

		private readonly NotifyMember<bool> m_CanDelete;

		/// <summary>
		/// Gets or sets a <see cref="Boolean"/> value indicating whether a
		/// user interface element that represents this Actor can provide
		/// its delete command.
		/// </summary>
		public override bool CanDelete { get { return m_CanDelete.Value; } set { m_CanDelete.Value = value; } }

		/// <summary>
		/// Gets or sets a <see cref="Boolean" /> value indicating whether a
		/// user interface element that repesents this Actor can provide
		/// its SaveFavourites command.
		/// </summary>
		public bool CanSaveFavourites { get; set; }

		/// <summary>
		/// Gets or sets a <see cref="Boolean" /> value indicating whether a
		/// user interface element that represents this Actor can provide its
		/// ApplyFavourites command.
		/// </summary>
		public bool CanApplyFavourites { get; set; }

		/// <summary>
		/// Gets a value indicating whether this instance has
		/// <see cref="Favourite"/> values to apply, or it supports the saving
		/// of current properties as <see cref="Favourite"/>s.
		/// </summary>
		/// <value>
		///   <see langword="true" /> if this instance has Favourites to apply
		///   or supports the saving of properties to favourites; otherwise,
		///   <see langword="false" />. 
		/// </value>
		/// <remarks>
		/// This causes the Favourites menu to be enabled if any Actor in the
		/// scene supports Favourites.
		/// </remarks>
		public bool HasFavourites { get { return (this.CanSaveFavourites || this.CanApplyFavourites); } }

		/// <summary>
		/// Gets an observable collection of <see cref="Favourite"/> values for the current <see cref="Actor"/>.
		/// </summary>
		public FilteredObservableCollection<Favourite> Favourites
		{
			get
			{
				// Each read builds a new filtered view over the shared favourites list, so
				// bindings get a fresh collection rather than a cached one.
				var favourites = GarvelixViewModel.Instance.Favourites.Favourites;
				return new FilteredObservableCollection<Favourite>(favourites)
				{
					Filter = f =>
					{
						// A favourite matches only when both TypeID and ItemID equal this actor's
						// values; ItemID is -1 unless the constructor sets another value.
						return f.TypeID == this.TypeID && f.ItemID == this.ItemID;
					}
				};
			}
		}

		/// <summary>
		/// Applies the supplied <see cref="Favourite"/> to the current Actor.
		/// </summary>
		/// <param name="favourite">The <see cref="Favourite"/> to apply.</param>
		public void ApplyFavourite(Favourite favourite)
		{
			// CanApplyFavourites is checked here too, so the method does nothing even if called
			// directly while applying is disabled.
			if(this.CanApplyFavourites && ApiManager.IsInitialised && !ApiManager.IsInHandler)
			{
				// The favourite parameter is dereferenced here, so a null favourite throws once
				// the guard has passed.
				ApiManager.ApplyFavourite(this.ID, favourite.ID);
			}
		}

		/// <summary>
		/// Gets or sets the render layer the actor is on
		/// </summary>
		public RenderLayer RenderLayer { get { return m_RenderLayer.Value; } set { if (value != null) { var rlm = GarvelixViewModel.Instance.RenderLayers; rlm.SetActorRenderLayer(this, value); } } }
		/// <summary>
		/// The setter never writes this member. The value changes only when the render layer
		/// manager calls OnRenderLayerChanged, and a null assignment is ignored.
		/// </summary>
		private NotifyMember<RenderLayer> m_RenderLayer;

		/// <summary>
		/// Gets the command which shows an edit dialog for this Actor.
		/// </summary>
		public ICommand ShowEditDialogCommand { get; private set; }

		/// <summary>
		/// Gets the command that resets this Actor to its default values.
		/// </summary>
		public ICommand ResetToDefaultsCommand { get; private set; }

		/// <summary>
		/// Gets the command which handles the Cut action on this Actor.
		/// </summary>
		public ICommand CutCommand { get; private set; }

		/// <summary>
		/// Gets the command which handles the Copy action on this Actor.
		/// </summary>
		public ICommand CopyCommand { get; private set; }

		/// <summary>
		/// Gets the command which handles the Delete action on this Actor.
		/// </summary>
		public ICommand DeleteCommand { get; private set; }

		/// <summary>
		/// Gets the edit menu buttons based on the commands that are permitted.  
		/// Should be overridden by subclasses.
		/// </summary>
		public virtual IEnumerable<ICommand> EditCommands
		{
			get
			{
				// A new array is built on every read, so IsVisible of the delete button reflects
				// CanDelete at that moment and does not update later.
				return new ICommand[]
				{
					new ButtonCommand()
					{
						Label = "BUTTON_RESET_TO_DEFAULTS",
						Command = this.ResetToDefaultsCommand,
						IsPrimary = true,
					},
					new ButtonCommand()
					{
						Label = "BUTTON_DELETE",
						Command = this.DeleteCommand,
						IsPrimary = true,
						IsVisible = this.CanDelete,
					},
				};
			}
		}

		/// <summary>
		/// Gets the commands available to an Actor right-click context menu.  
		/// Should be overridden by sub-classes.
		/// </summary>
		public virtual IEnumerable<IMenuItem> ContextMenuCommands
		{
			get
			{
				// A new set of items is built on each read, wrapping this actor's own command
				// instances.
				return new[]
				{
					CreateContextMenuItem("CUT", this.CutCommand, "Edit/Cut"),
					CreateContextMenuItem("COPY", this.CopyCommand, "Edit/Copy"),
					CreateContextMenuItem("DELETE", this.DeleteCommand, "Edit/Delete"),
				};
			}
		}

		/// <summary>
		/// Called by the render layer when it changes to update views container of this Actor.
		/// </summary>
		/// <param name="layer">The new layer.</param>
		public void OnRenderLayerChanged(RenderLayer layer)
		{
			// This is the only write to the render layer value, and it raises change notification
			// for RenderLayer.
			m_RenderLayer.Value = layer;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Actor"/> class.
		/// </summary>
		/// <param name="actorID">The unique ID of this Actor (supplied by the Core ApiManager).</param>
		/// <param name="typeID">The type identifier.</param>
		/// <param name="itemID">The item identifier.</param>
		/// <param name="icon">The icon to show with this Actor in the UI.</param>
		protected Actor(string actorID, ActorTypeID typeID, int itemID, string icon)
			: base(actorID, icon)
		{
			m_TypeID = typeID;
			m_ItemID = itemID;

			this.Tracks = new ObservableCollection<Track>();

			// Only the field declared on this class is initialised here; the base constructor has
			// already set its own.
			m_CanResetToDefaults = new NotifyMember<bool>(this, nameof(CanResetToDefaults), false);
			m_CanCut = new NotifyMember<bool>(this, nameof(CanCut), false);
			m_CanCopy = new NotifyMember<bool>(this, nameof(CanCopy), false);
			m_CanDelete = new NotifyMember<bool>(this, nameof(CanDelete), false);

			m_IsTimelineExpanded = new NotifyMember<bool>(this,
			                                              () => this.IsTimelineExpanded,
			                                              true);
			m_RenderLayer = new NotifyMember<RenderLayer>(this, () => this.RenderLayer);

			// initialize the commands

			this.ShowEditDialogCommand = new DelegateCommand(this.ShowEditDialog,
			                                                 () => this.CanShowEditDialog);

			// Each command's can-execute check reads the matching Can property, so toggling that
			// flag enables or disables the command.
			this.ResetToDefaultsCommand = new DelegateCommand(this.ResetToDefaults,
			                                                  () => this.CanResetToDefaults);

			this.CutCommand    = new DelegateCommand(this.Cut, () => this.CanCut);
			this.CopyCommand   = new DelegateCommand(this.Copy, () => this.CanCopy);

			this.DeleteCommand = new DelegateCommand(this.Delete, () => this.CanDelete);
		}

		/// <summary>
		/// Attempts to get the amount of time (in UI time units)
		/// the camera will take to move from its current position
		/// to this Actor (ignoring any applicable multipliers).
		/// </summary>
		/// <returns>
		/// The amount of time that the camera will take move to
		/// this Actor, or 0 if this time is not known or if this
		/// Actor isn't affected by the camera.
		/// </returns>
		protected virtual int GetPathDisplayTime()
		{
			// Zero means the time is unknown or the camera does not affect this actor.
			return(0);
		}

		/// <summary>
		/// Creates a context menu sub menu.
		/// </summary>
		/// <param name="name">The suffix of the Label reference (might be null).</param>
		/// <param name="image">The image basename (might be null).</param>
		/// <returns>An instance of <see cref="IMenuItem"/>.</returns>
		protected static IMenuItem CreateContextMenuSubMenu(string name, string image = null)
		{
			// A null or empty name gives no label, and a null or empty image gives no image. For
			// example, image "Edit/Cut" becomes "/Resources/NavBar/Edit/Cut.png".
			var newItem = new Menu()
			{
				Label           = string.IsNullOrEmpty(name)  ? null : "[UIActorContextMenu]ITEM_" + name,
				NormalImage     = string.IsNullOrEmpty(image) ? null : $"/Resources/NavBar/{image}.png",
				HighlightImage  = string.IsNullOrEmpty(image) ? null : $"/Resources/NavBar/{image}.png",
				ImageHeight     = 16.0d,
				ImageWidth      = 16.0d,
			};
			return (newItem);
		}

		/// <summary>
		/// Creates a context menu item.
		/// </summary>
		/// <param name="name">The suffix of the Label reference (might be null).</param>
		/// <param name="command">the command (might be null).</param>
		/// <param name="image">The image basename (might be null).</param>
		/// <returns>An instance of <see cref="IMenuItem"/>.</returns>
		protected static IMenuItem CreateContextMenuItem(string name, ICommand command, string image)
		{
			// For example, name "CUT" gives the label key "[UIActorContextMenu]ITEM_CUT" and the
			// shortcut key "[UIActorContextMenu]KEYS_CUT". Normal and highlight images share one
			// path.
			var newItem = new MenuItem()
			{
				Label           = string.IsNullOrEmpty(name)  ? null : "[UIActorContextMenu]ITEM_" + name,
				Keys            = string.IsNullOrEmpty(name)  ? null : "[UIActorContextMenu]KEYS_" + name,
				NormalImage     = string.IsNullOrEmpty(image) ? null : $"/Resources/NavBar/{image}.png",
				HighlightImage  = string.IsNullOrEmpty(image) ? null : $"/Resources/NavBar/{image}.png",
				ImageHeight     = 16.0d,
				ImageWidth      = 16.0d,
				Command         = command,
			};
			return (newItem);
		}

		/// <summary>
		/// Creates a togglable context menu item.
		/// </summary>
		/// <param name="item1">The first menu item (might be null).</param>
		/// <param name="item2">The alternative menu item (might be null).</param>
		/// <returns>An instance of <see cref="IMenuItem"/>.</returns>
		protected static IMenuItem CreateTogglableContextMenuItem(IMenuItem item1, IMenuItem item2)
		{
			return new TogglableMenuItem(item1, item2);
		}
	}
}
