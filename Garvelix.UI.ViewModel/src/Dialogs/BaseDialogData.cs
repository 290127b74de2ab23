/*
 * Wraps a dialog that is created on first use and ties its lifetime to view-model and API events.
 * ShowDialog builds the dialog through CreateDialog, hooks its Shown, Hidden and Closed events and
 * calls OnDialogCreated, which subscribes to UI mode changes and set loading events. When the
 * dialog closes, OnDialogClosed removes those subscriptions and Dialog is cleared, so the next
 * ShowDialog builds a fresh dialog. Loading a set hides the dialog. If RestoreAfterLoading is true
 * and the dialog was visible, it is shown again once loading finishes. Derived classes react
 * through the virtual On methods.
 */
namespace Garvelix.UI.ViewModel.Dialogs
{
	using System;
	using System.Collections.Generic;
	using Garvelix.UI.Library;
	using Garvelix.UI.ViewModel.Commands;
	using Garvelix.UI.ViewModel.State;
	using Garvelix.UI.ViewModel.View;
	using Garvelix.Services.Api;

	public abstract class BaseDialogData : BaseNotify
	{
		#region Initialization

		public BaseDialogData()
		{

		}

		protected abstract IDialog CreateDialog();

		#endregion

		#region Public Properties

		public IDialog Dialog { get; protected set; }

		/// <summary>
		/// Reports false when no dialog exists, giving the same result as IsDialogVisible.
		/// </summary>
		public bool IsVisible
		{
			get
			{
				IDialog dialog = Dialog;
				return (dialog == null) ? false : dialog.IsVisible;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// With createIfNull false and no current dialog, nothing is created or shown. If
		/// CreateDialog returns null, Dialog stays null and the call does nothing. Handlers are
		/// attached only in the branch that runs while Dialog is null, so each created dialog is
		/// hooked once.
		/// </summary>
		public virtual void ShowDialog(bool createIfNull = true)
		{
			var dialog = Dialog;
			if (dialog == null)
			{
				if (createIfNull)
				{
					dialog = CreateDialog();
					Dialog = dialog;

					if (dialog != null)
					{
						dialog.Shown += Dialog_Shown;
						dialog.Hidden += Dialog_Hidden;
						dialog.Closed += Dialog_Closed;

						OnDialogCreated();
					}
				}
			}

			if (dialog != null)
			{
				dialog.Show();
			}
		}

		public void HideDialog()
		{
			var dialog = Dialog;
			if (dialog != null)
			{
				dialog.Hide();
			}
		}

		public void CloseDialog()
		{
			var dialog = Dialog;
			if (dialog != null)
			{
				dialog.Close();
			}
		}

		public bool IsDialogVisible
		{
			get
			{
				var dialog = Dialog;
				return (dialog != null) && (dialog.IsVisible);
			}
		}

		/// <summary>
		/// False when no dialog exists. Derived classes read it while the dialog is hiding to tell
		/// a user close from a programmatic hide.
		/// </summary>
		public bool IsDialogUserClosed
		{
			get
			{
				var dialog = Dialog;
				return (dialog != null) && (dialog.IsUserClosed);
			}
		}

		#endregion

		#region Protected Properties

		/// <summary>
		/// Derived classes return true so that a dialog visible when a set load begins is shown
		/// again after the load.
		/// </summary>
		protected virtual bool RestoreAfterLoading
		{
			get { return false; }
		}

		#endregion

		#region Protected Methods

		protected GarvelixViewModel GetVM()
		{
			return GarvelixViewModel.Instance;
		}

		#endregion

		#region Event Handlers

		private void Mode_UIModeChanged(object sender, ChangedEventArgs<UIModes> e)
		{
			OnUIModeChanged(e.OldValue, e.Value, GetVM().Mode);
		}

		private void ApiManager_OnSetLoading(String fileName)
		{
			OnSetLoading(fileName);
		}

		private void ApiManager_OnSetLoaded(String fileName, bool success, IEnumerable<String> history)
		{
			OnSetLoaded(fileName, success, history);
		}

		private void Dialog_Shown(object sender, EventArgs e)
		{
			OnDialogShown();
		}

		private void Dialog_Hidden(object sender, EventArgs e)
		{
			OnDialogHidden();
		}

		/// <summary>
		/// OnDialogClosed runs while Dialog still refers to the closing dialog. Clearing it
		/// afterwards makes the next ShowDialog create and hook a new one.
		/// </summary>
		private void Dialog_Closed(object sender, EventArgs e)
		{
			OnDialogClosed();
			Dialog = null;
		}

		#endregion

		#region Overrideable Methods

		protected virtual void OnUIModeChanged(UIModes oldMode, UIModes newMode, UIMode mode)
		{
		}

		/// <summary>
		/// The flag is set before HideDialog because visibility must be read while the dialog is
		/// still shown. The dialog is hidden on every load, whether or not it will be restored.
		/// </summary>
		protected virtual void OnSetLoading(String fileName)
		{
			if (RestoreAfterLoading && IsDialogVisible)
			{
				m_IsHiddenWhileLoading = true;
			}

			HideDialog();
		}

		/// <summary>
		/// Reshows only a dialog hidden by OnSetLoading. Success and history are not consulted
		/// here, so the dialog is restored even after a failed load.
		/// </summary>
		protected virtual void OnSetLoaded(String fileName, bool success, IEnumerable<String> history)
		{
			if (m_IsHiddenWhileLoading)
			{
				m_IsHiddenWhileLoading = false;
				ShowDialog();
			}
		}

		/// <summary>
		/// Each subscription made here is removed in OnDialogClosed. The delegates built for
		/// removal compare equal to the ones added because they wrap the same instance method on
		/// the same object.
		/// </summary>
		protected virtual void OnDialogCreated()
		{
			var vm = GetVM();
			vm.Mode.UIModeChanged += Mode_UIModeChanged;
			
			ApiManager.OnSetLoading += new ApiManager.OnSetLoadingDelegate(ApiManager_OnSetLoading);
			ApiManager.OnSetLoaded += new ApiManager.OnSetLoadedExDelegate(ApiManager_OnSetLoaded);
		}

		protected virtual void OnDialogShown()
		{
		}

		protected virtual void OnDialogHidden()
		{
		}

		protected virtual void OnDialogClosed()
		{
			var vm = GetVM();
			vm.Mode.UIModeChanged -= Mode_UIModeChanged;
			
			ApiManager.OnSetLoading -= new ApiManager.OnSetLoadingDelegate(ApiManager_OnSetLoading);
			ApiManager.OnSetLoaded -= new ApiManager.OnSetLoadedExDelegate(ApiManager_OnSetLoaded);
		}

		#endregion

		#region Member Variables

		/// <summary>
		/// Set when a load hid a visible dialog that should come back. Cleared when OnSetLoaded
		/// shows it again.
		/// </summary>
		private bool m_IsHiddenWhileLoading;

		#endregion
	}
}
