using System.Diagnostics;
using System.Windows.Input;

using Garvelix.Services.Api;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Interfaces;
using Garvelix.UI.ViewModel.Presets;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
	[DebuggerDisplay($"Favourite = {{{nameof(Favourite)}}}, Label = {{{nameof(Label)}}}")]
	public class RenameFavouriteDialogData : BaseDialogData
	{
		/// <summary>
		/// Gets or sets the <see cref="Favourite"/> to rename.
		/// </summary>
		public Favourite Favourite { get { return m_Favourite.Value; } set { m_Favourite.Value = value; } }
		private NotifyMember<Favourite> m_Favourite;

		/// <summary>
		/// Gets or sets the new name the <see cref="Favourite"/> will be given.
		/// </summary>
		public string Label { get { return m_Label.Value; } set { m_Label.Value = value; } }
		private NotifyMember<string> m_Label;

		/// <summary>
		/// Gets the command to rename the <see cref="Favourite"/>.
		/// </summary>
		public ICommand RenameCommand { get; private set; }

		/// <summary>
		/// Gets the command to cancel the renaming operation.
		/// </summary>
		public ICommand CancelCommand { get; private set; }

		private bool CanRename
		{
			get
			{
				var favourite = this.Favourite;
				// Requires an editable favourite and a label holding at least one non-whitespace
				// character.
				if(favourite != null && favourite.IsEditable && !string.IsNullOrWhiteSpace(this.Label))
				{
					return true;
				}
				else
				{
					return (false);
				}
			}
		}

		private void Rename()
		{
			var favourite = this.Favourite;
			// The same conditions are checked again because the command can be invoked without a
			// prior can-execute check.
			if(favourite != null && this.Favourite.IsEditable && !string.IsNullOrWhiteSpace(this.Label))
			{
				// The label is passed exactly as typed, including any leading or trailing
				// whitespace.
				ApiManager.RenameFavourite(favourite.TypeID, favourite.ID, this.Label);
			}
			// The dialog closes even when nothing was renamed.
			this.CloseDialog();
		}

		private void Cancel()
		{
			this.CloseDialog();
		}

		///<inheritdoc />
		public RenameFavouriteDialogData()
		{
			// Both members start as their type's default, so renaming stays disabled until a
			// favourite and a label are supplied.
			m_Favourite = new NotifyMember<Favourite>(this, nameof(Favourite));
			m_Label     = new NotifyMember<string>(this, nameof(Label));

			this.RenameCommand = new DelegateCommand(this.Rename, () => this.CanRename);
			this.CancelCommand = new DelegateCommand(this.Cancel);
		}

		///<inheritdoc />
		protected override IDialog CreateDialog()
		{
			return GetVM().Dialogs.CreateRenameFavouriteDialog(this);
		}
	}
}
