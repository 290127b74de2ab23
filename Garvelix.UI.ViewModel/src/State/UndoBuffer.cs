/*
 * Mirrors the API's undo and redo availability for the UI. The constructor subscribes to
 * ApiManager.OnUndoBufferChanged, which sets CanUndo and CanRedo. A change to either flag
 * refreshes the matching global command's can-execute state and raises Changed. Undo and Redo only
 * forward to the API once it is initialised.
 */
using System;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.Services.Api;

namespace Garvelix.UI.ViewModel.State
{
	public class UndoBuffer : BaseNotify
	{
		#region Data.

		private readonly NotifyMember<Boolean> m_CanUndo;
		private readonly NotifyMember<Boolean> m_CanRedo;

		#endregion

		#region Constructors.

		public UndoBuffer()
		{
			m_CanUndo = new NotifyMember<Boolean>(this, "CanUndo", false);
			m_CanRedo = new NotifyMember<Boolean>(this, "CanRedo", false);

			m_CanUndo.Changed += CanUndo_Changed;
			m_CanRedo.Changed += CanRedo_Changed;

			ApiManager.OnUndoBufferChanged += Api_OnUndoBufferChanged;
		}

		#endregion

		#region IUndoBuffer.

		public event EventHandler Changed = delegate { };

		public void Undo()
		{
			if (ApiManager.IsInitialised)
				ApiManager.Undo();
		}

		public void Redo()
		{
			if (ApiManager.IsInitialised)
				ApiManager.Redo();
		}

		public Boolean CanUndo
		{
			get { return m_CanUndo.Value; }
			// The private setter means only the API callback can change these flags.
			private set { m_CanUndo.Value = value; }
		}

		public Boolean CanRedo
		{
			get { return m_CanRedo.Value; }
			private set { m_CanRedo.Value = value; }
		}

		public DelegateCommand UndoCommand
		{
			get { return GlobalCommands.Undo; }
		}

		public DelegateCommand RedoCommand
		{
			get { return GlobalCommands.Redo; }
		}

		#endregion
	
		#region Event handlers.

		private void CanUndo_Changed(Object sender, ChangedEventArgs<Boolean> e)
		{
			UndoCommand.RaiseCanExecuteChanged();
			Changed(this, EventArgs.Empty);
		}

		private void CanRedo_Changed(Object sender, ChangedEventArgs<Boolean> e)
		{
			RedoCommand.RaiseCanExecuteChanged();
			Changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Each flag runs its own change handler, so one API notification can raise Changed twice.
		/// </summary>
		private void Api_OnUndoBufferChanged(Boolean canUndo, Boolean canRedo)
		{
			CanUndo = canUndo;
			CanRedo = canRedo;
		}

		#endregion
	}
}
