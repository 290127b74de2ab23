/*
 * Adds directing behaviour to a dialog that is tied to one preparation mode and one direct mode;
 * OnUIModeChanged shows it only while the view model is in the matching mode. It keeps the actor
 * directed for its DirectedActorType in sync with the view model in both directions. It lists the
 * directables of that type through a filtered collection, copies transport state into bindable
 * flags and forwards NumPad keys as indexes. Subscriptions to input, directed-actor and transport
 * events are added in OnDialogCreated and removed in OnDialogClosed, alongside those of the base
 * class.
 */
namespace Garvelix.UI.ViewModel.Dialogs.Direct
{
	using System;
	using System.Linq;
	using System.Windows.Input;
	using Garvelix.UI.Library;
	using Garvelix.UI.ViewModel.Actors;
	using Garvelix.UI.ViewModel.Commands;
	using Garvelix.UI.ViewModel.Interfaces;
	using Garvelix.UI.ViewModel.State;
	using Garvelix.Services.Api;

	public abstract class BaseDirectDialogData : BaseDialogData
	{
		#region Initialization

		/// <summary>
		/// The constructor reads the abstract DirectedActorType, and that override runs before the
		/// derived constructor body, so it must not depend on fields set there. IsStopped starts
		/// true and the other transport flags start false until the first transport state change.
		/// </summary>
		public BaseDirectDialogData(UIModes prepareMode, UIModes directMode)
		{
			m_PrepareMode = prepareMode;
			m_DirectMode = directMode;

			m_IsStopped = new NotifyMember<bool>(this, "IsStopped", value: true);
			m_IsRecording = new NotifyMember<bool>(this, "IsRecording");
			m_IsPlaying = new NotifyMember<bool>(this, "IsPlaying");
			m_IsCountdown = new NotifyMember<bool>(this, "IsCountdown");

			// The filter keeps non-null items that are directable for this dialog's type.
			// RefreshActors reapplies it.
			DirectableActors = new FilteredObservableCollection<IDirectable>(GetVM().DirectedActor.AllDirectables, DirectableActors_Filter);
			m_DirectedActor = new NotifyMember<IDirectable>(this, "DirectedActor", value: GetVM().DirectedActor.GetDirectedActor(DirectedActorType));
			m_DirectedActor.Changed += DirectedActor_Changed;
		}

		public abstract DirectedActorTypeID DirectedActorType { get; }

		#endregion

		#region Public Properties

		public UIModes PrepareMode
		{
			get { return m_PrepareMode; }
		}

		public UIModes DirectMode
		{
			get { return m_DirectMode; }
		}

		public bool IsStopped
		{
			get { return m_IsStopped.Value; }
			private set { m_IsStopped.Value = value; }
		}

		public bool IsRecording
		{
			get { return m_IsRecording.Value; }
			private set { m_IsRecording.Value = value; }
		}

		public bool IsPlaying
		{
			get { return m_IsPlaying.Value; }
			private set { m_IsPlaying.Value = value; }
		}

		public bool IsCountdown
		{
			get { return m_IsCountdown.Value; }
			private set { m_IsCountdown.Value = value; }
		}

		public FilteredObservableCollection<IDirectable> DirectableActors { get; private set; }

		public IDirectable DirectedActor
		{
			get
			{
				return m_DirectedActor.Value;
			}
			// A null value is stored locally but not pushed to the view model, so clearing the
			// selection here leaves the view model's directed actor for this type unchanged.
			set
			{
				if (value != null)
				{
					GetVM().DirectedActor.SetDirectedActor(DirectedActorType, value);
				}

				m_DirectedActor.Value = value;
			}
		}

		public bool IsPreparing
		{ 
			get { return GetVM().Mode.IsPreparing; }
		}

		public bool IsDirecting
		{ 
			get { return GetVM().Mode.IsDirecting; }
		}

		#endregion

		#region ICommands

		public ICommand ShowCreateCharactersDialogCommand
		{
			get { return GlobalCommands.ShowCreateCharactersDialog; }
		}

		public ICommand ShowCreatePropsDialogCommand
		{
			get { return GlobalCommands.ShowCreatePropsDialog; }
		}

		public ICommand CreateCameraCommand
		{
			get { return GlobalCommands.CreateCamera; }
		}

		public ICommand ShowPrepareAudioDialogCommand
		{
			get { return GlobalCommands.PrepareAudio; }
		}

		#endregion

		#region Protected Methods

		protected void RefreshActors()
		{
			DirectableActors.Refresh();
		}

		#endregion

		#region Overrideable methods

		/// <summary>
		/// While preparing, the dialog shows only if the mode equals PrepareMode. Otherwise, while
		/// directing, it shows only if the mode equals DirectMode. In any other case it is hidden.
		/// For example, with PrepareMode A and a new mode A while preparing, show is true.
		/// </summary>
		protected override void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
		{
			bool show = false;

			if (mode.IsPreparing)
			{
				show = (PrepareMode == mode.Mode);
			}
			else if (GarvelixViewModel.Instance.Mode.IsDirecting)
			{
				show = (DirectMode == mode.Mode);
			}

			if (show)
			{
				ShowDialog();
			}
			else
			{
				HideDialog();
			}
			// IsPreparing and IsDirecting are read live from the view model, so their change
			// notification has to be raised here.
			NotifyChanged("IsPreparing", "IsDirecting");
		}

		/// <summary>
		/// Selects the new directed actor only when it is a choosable PhysicalActor. The old actor
		/// is not used here, and a null new actor does nothing.
		/// </summary>
		protected virtual void OnDirectedActorChanged(IDirectable directable, IDirectable oldDirectable)
		{
			var actor = directable as PhysicalActor;
			if ((actor != null) && (actor.IsChoosable))
			{
				GetVM().Actors.Select(actor);
			}
		}

		protected virtual void OnNumpadInput(String input, int index)
		{
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Input is handled only while the dialog is visible. The six-character NumPad prefix is
		/// stripped, so NumPad7 becomes 7, which maps to index 0.
		/// </summary>
		private void ApiManager_OnInput(String input)
		{
			if (IsVisible)
			{
				if (input.StartsWith("NumPad"))
				{
					String numPadInput = input.Substring(6);
					int index = GetNumPadIndex(numPadInput);
					if (index >= 0)
					{
						OnNumpadInput(numPadInput, index);
					}
				}
			} // if (IsVisible)
		}

		/// <summary>
		/// The keys follow the keypad rows from top to bottom: 7 gives 0, 5 gives 4 and 3 gives 8.
		/// The key 0, or any other key not in the string, gives -1, and the caller ignores it.
		/// </summary>
		protected virtual int GetNumPadIndex(String input)
		{
			const String keys = "789456123";
			return keys.IndexOf(input);
		}

		private void Transport_StateChanged(object sender, EventArgs e)
		{
			OnTransportStateChanged(GetVM().Transport.State);
		}

		/// <summary>
		/// The flags are copied from the transport on every change. The state argument is not used
		/// here. IsCountdown follows the pending-record state.
		/// </summary>
		protected virtual void OnTransportStateChanged(RecordingTypeID state)
		{
			IsStopped = GetVM().Transport.IsStopped;
			IsRecording = GetVM().Transport.IsRecording;
			IsPlaying = GetVM().Transport.IsPlaying;
			IsCountdown = GetVM().Transport.IsPendingRecord;
		}

		/// <summary>
		/// Reacts only to changes for this dialog's actor type. It stores the view model's actor
		/// directly rather than going through the DirectedActor setter, which would write it back
		/// to the view model.
		/// </summary>
		private void DirectedActor_DirectedActorChanged(object sender, EventArgs<DirectedActorTypeID> e)
		{
			if (e.Value == DirectedActorType)
			{
				m_DirectedActor.Value = GetVM().DirectedActor.GetDirectedActor(DirectedActorType);
			}
		}

		private bool DirectableActors_Filter(IDirectable directable)
		{
			return (directable != null) && (directable.IsDirectable(DirectedActorType));
		}

		private void DirectedActor_Changed(object sender, ChangedEventArgs<IDirectable> e)
		{
			OnDirectedActorChanged(e.Value, e.OldValue);
		}

		#endregion

		#region Dialog Override

		/// <summary>
		/// Calls OnDirectedActorChanged once for the current actor, so it is selected as soon as
		/// the dialog exists. Later changes arrive through the events subscribed below.
		/// </summary>
		protected override void OnDialogCreated()
		{
			base.OnDialogCreated();
			OnDirectedActorChanged(DirectedActor, null);
			
			ApiManager.OnInput += ApiManager_OnInput;

			var vm = GetVM();

			vm.DirectedActor.DirectedActorChanged += DirectedActor_DirectedActorChanged;

			vm.Transport.StateChanged += Transport_StateChanged;
			
		}

		/// <summary>
		/// Acts only when ApiManager.IsSafeToRespond is true. A choosable physical directed actor
		/// is chosen; otherwise the actor selection is cleared.
		/// </summary>
		protected override void OnDialogShown()
		{
			base.OnDialogShown();

			var actor = DirectedActor as PhysicalActor;
			if (ApiManager.IsSafeToRespond)
			{
				if ((actor != null) && (actor.IsChoosable))
				{
					actor.Choose();
				}
				else
				{
					GetVM().Actors.SelectNone();
				}
			}
		}

		/// <summary>
		/// When the user closes the dialog while its own prepare or direct mode is active, the mode
		/// is reset to None so the UI leaves that mode.
		/// </summary>
		protected override void OnDialogHidden()
		{
			base.OnDialogHidden();
			if (IsDialogUserClosed)
			{
				var mode = GetVM().Mode.Mode;
				if ((mode == PrepareMode) || (mode == DirectMode))
				{
					GetVM().Mode.Mode = UIModes.None;
				}
			}
		}

		/// <summary>
		/// Passes null as the new actor, which this class's OnDirectedActorChanged ignores.
		/// Overrides receive the current actor as the old one.
		/// </summary>
		protected override void OnDialogClosed()
		{
			base.OnDialogClosed();
			OnDirectedActorChanged(null, DirectedActor);

			ApiManager.OnInput -= ApiManager_OnInput;

			var vm = GetVM();

			vm.DirectedActor.DirectedActorChanged -= DirectedActor_DirectedActorChanged;

			vm.Transport.StateChanged -= Transport_StateChanged;
		}

		#endregion

		#region Member Variables

		private UIModes m_PrepareMode;
		private UIModes m_DirectMode;
		private NotifyMember<bool> m_IsStopped;
		private NotifyMember<bool> m_IsRecording;
		private NotifyMember<bool> m_IsPlaying;
		private NotifyMember<bool> m_IsCountdown;
		private NotifyMember<IDirectable> m_DirectedActor;

		#endregion
	}
}
