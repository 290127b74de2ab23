using System;
using System.Diagnostics;

using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.Props;
using Garvelix.UI.ViewModel.State;

namespace Garvelix.UI.ViewModel.Actors
{
	/// <summary>
	/// Base class for all types of ViewModel Actors.
	/// </summary>
	[DebuggerDisplay($"Label = {{{nameof(Label)}}}, ID = {{{nameof(ID)}}}")]
	public abstract class BaseActor :
		BaseNotify,
		IProperties,
		IDirectable
	{
		/// <summary>
		/// The record of a method that listens to Deleted events.
		/// </summary>
		public event EventHandler Deleted = delegate { };

		/// <summary>
		/// Gets or sets whether this Actor has finished its initialisation phase.
		/// </summary>
		//
		// This allows us to not call certain commands until after this is
		// finished.  For example, the Title actor doesn't create its
		// Properties until after it has been constructed.
		public bool IsInitialised { get; set; } = false;

		/// <summary>
		/// Gets the ID used by the engine to identify this Actor.
		/// </summary>
		public string ID => m_ID;
		/// <summary>
		/// Set once in the constructor and never changed, so every engine call uses the same ID for
		/// this actor's whole lifetime.
		/// </summary>
		private string m_ID;

		/// <summary>
		/// Gets the Actor's default label (the label built into the engine).
		/// </summary>
		public string DefaultLabel { get { return m_DefaultLabel.Value; } set { m_DefaultLabel.Value = value; } }
		private NotifyMember<string> m_DefaultLabel;

		/// <summary>
		/// Gets the label the user has set for this Actor, or <c>null</c> if
		/// they have not set one (in this case <see cref="DefaultLabel" />
		/// is used instead).
		/// </summary>
		public string UserLabel
		{
			get
			{
				return m_UserLabel.Value;
			}
			set
			{
				m_UserLabel.Value = value;
				// The engine is only told of the new label outside an API handler, so a label
				// change that arrives from the engine is stored without being sent straight back
				// to it.
				if (ApiManager.IsInitialised && !ApiManager.IsInHandler)
				{
					ApiManager.SetActorLabel(ID, m_UserLabel.Value);
				}
			}
		}
		private NotifyMember<string> m_UserLabel;

		/// <summary>
		/// Gets the currently effective label to show in the UI for this
		/// Actor.
		/// </summary>
		public string Label
		{
			get
			{
				// A null, empty or whitespace-only user label falls back to the default, so
				// clearing the user label shows the engine's label again.
				return string.IsNullOrWhiteSpace(UserLabel) ?
				       DefaultLabel :
				       UserLabel;
			}
		}

		/// <summary>
		/// Gets or sets the full path to the icon used in the UI to represent
		/// this Actor.
		/// </summary>
		public string Icon { get { return m_Icon.Value; } set { m_Icon.Value = value; } }
		private NotifyMember<string> m_Icon;

		/// <summary>
		/// Gets or sets a <see cref="Boolean"/> value indicating whether a
		/// user interface element that represents this Actor can provide
		/// its delete command.
		/// </summary>
		public virtual bool CanDelete { get { return false; } set {} }

		/// <summary>
		/// Gets or sets the <see cref="Boolean"/> value indicating whether
		/// this Actor can be displayed in the timeline.
		/// </summary>
		public bool TimelineVisibility
		{
			get { return m_TimelineVisibility.Value; }
			set { m_TimelineVisibility.Value = value; }
		}
		private NotifyMember<bool> m_TimelineVisibility;

		/// <summary>
		/// Gets or sets the <see cref="Boolean"/> value indicating whether
		/// this Actor can be directed by the user in the director.
		/// </summary>
		public bool DirectorVisibility
		{
			get { return m_DirectorVisibility.Value; }
			set { m_DirectorVisibility.Value = value; }
		}
		private NotifyMember<bool> m_DirectorVisibility;

		/// <summary>
		/// Gets a value indicating whether this instance is directable for the
		/// specified type identifier.
		/// </summary>
		/// <param name="typeID">The type identifier.</param>
		/// <returns>
		///   <see langword="true" /> if this instance is directable for the
		///   specified directed actor type; otherwise <see langword="false" />.
		/// </returns>
		public abstract bool IsDirectable(DirectedActorTypeID typeID);

		/// <summary>
		/// Called when this Actor has been deleted.
		/// </summary>
		public virtual void OnDeleted()
		{
			// The event is initialised with an empty delegate, so raising it never needs a null
			// check.
			Deleted(this, EventArgs.Empty);
		}

		/// <summary>
		/// Gets a <see cref="TrulyObservableCollection{T}" /> of this Actor's
		/// <see cref="BaseProperty"/> items in their raw state.
		/// </summary>
		/// <remarks>
		/// <para>You don't need to worry about this unless you are implementing
		///  a new <see cref="IProperties" />.  In which case you should not 
		/// use the set method and should access <see cref="AllProperties" /> 
		/// every time you populate your <see cref="Properties" /> collection 
		/// instead of maintaining your own separate collection (which will get 
		/// stale).</para>
		/// </remarks>
		public TrulyObservableCollection<BaseProperty> AllProperties {
			get;
			private set;
		}

		/// <summary>
		/// Gets a <see cref="FilteredObservableCollection{T}" /> of this
		/// Actor's <see cref="BaseProperty" /> items.
		/// </summary>
		public FilteredObservableCollection<BaseProperty> Properties {
			get;
			private set;
		}

		/// <summary>
		/// Resets the Actor to its default (factory) values.
		/// </summary>
		public void ResetToDefaults()
		{
			// Before the API manager is initialised the reset does nothing and raises no error.
			if(ApiManager.IsInitialised)
			{
				ApiManager.ResetActorToDefaults(ID);
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="Boolean"/> value indicating whether a
		/// user interface element that represents this Actor can provide
		/// its ResetToDefaults command.
		/// </summary>
		public bool CanResetToDefaults
		{
			get { return m_CanResetToDefaults.Value; }
			set { m_CanResetToDefaults.Value = value; }
		}
		private NotifyMember<bool> m_CanResetToDefaults;

		/// <summary>
		/// Raised in response to <see cref="AllProperties"/> raising ItemPropertyChanged.
		/// </summary>
		private void AllProperties_ItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Other property changes are ignored, because the filter reads nothing but IsVisible.
			if(e.PropertyName == nameof(BaseProperty.IsVisible))
			{
				this.Properties.Refresh();
			}
		}

		/// <summary>
		/// Raised by the properties filter to determine which properties are visible or not.
		/// </summary>
		/// <param name="property">A typed <c>object</c> indicating the property to evaluate.</param>
		/// <returns>
		///   <c>true</c> if <paramref name="property"/> is not <c>null</c>
		///   and the <see cref="BaseProperty.IsVisible"/> is <c>true</c>
		///   otherwise returns false.
		/// </returns>
		private bool Properties_Filter(BaseProperty property)
		{
			return property != null && property.IsVisible;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseActor" /> class.
		/// </summary>
		/// <param name="actorID">The unique ID of this Actor (supplied by the Core ApiManager).</param>
		/// <param name="icon">The icon to show with this Actor in the UI.</param>
		protected BaseActor(string actorID, string icon)
		{
			// The ID is stored before any notify member is created, so nothing built afterwards
			// sees it unset.
			m_ID = actorID;
			
			// Both label members also raise change notification for Label, because Label is
			// derived from them and has no backing member of its own.
			m_DefaultLabel = new NotifyMember<string>(this, nameof(DefaultLabel), null, nameof(Label));
			m_UserLabel = new NotifyMember<string>(this, nameof(UserLabel), null, nameof(Label));
			m_Icon = new NotifyMember<string>(this, nameof(Icon), icon);

			this.AllProperties = new TrulyObservableCollection<BaseProperty>();
			// Properties is a filtered view over AllProperties; only non-null items whose
			// IsVisible is true pass through.
			this.Properties = new FilteredObservableCollection<BaseProperty>(this.AllProperties, this.Properties_Filter);
			// The filter is re-run only when an item's IsVisible changes, so any other property a
			// filter depended on would not refresh the view.
			this.AllProperties.ItemPropertyChanged += this.AllProperties_ItemPropertyChanged;

			m_CanResetToDefaults = new NotifyMember<bool>(this, nameof(CanResetToDefaults), false);

			// Directing is off by default, while timeline display is on by default.
			m_DirectorVisibility = new NotifyMember<bool>(this,
			                                              () => this.DirectorVisibility,
			                                              false);
			m_TimelineVisibility = new NotifyMember<bool>(this,
			                                              () => this.TimelineVisibility,
			                                              true);
		}

		/// <summary>
		/// Gets the actual <see cref="IDirectable"/> to be sent to the director when this Actor has been selected for Directing.
		/// </summary>
		/// <returns>An <see cref="IDirectable"/> to be sent to the director when this Actor has been selected for Directing.</returns>
		public virtual IDirectable GetFudgedActualDirectable()
		{
			// we want most things just to return themselves.
			return this;
		}

		/// <summary>
		/// Returns a <see cref="string"/> that represents this <see cref="BaseActor"/>.
		/// </summary>
		/// <returns>A <see cref="string"/> that represents this <see cref="BaseActor"/>.</returns>
		public override string ToString()
		{
			return this.Label;
		}
	}
}
