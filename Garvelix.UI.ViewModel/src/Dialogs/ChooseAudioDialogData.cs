using System;
using System.Collections.Generic;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs
{
	/// <summary>
	/// Provides data for the choose audio dialog box.
	/// </summary>
	public class ChooseAudioDialogData : BaseDialogData
	{
		#region Fields

		/// <summary>
		/// Backing store for the <see cref="Category"/> property.
		/// </summary>
		private NotifyMember<SoundCategory> m_Category;
		/// <summary>
		/// Backing store for the <see cref="Sound"/> property.
		/// </summary>
		private NotifyMember<SoundItem> m_Sound;
		/// <summary>
		/// Backing store for the <see cref="PreviewSound"/> property.
		/// </summary>
		private NotifyMember<Sound> m_PreviewSound;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialises an instance of the <see cref="ChooseAudioDialogData"/> class.
		/// </summary>
		public ChooseAudioDialogData()
		{
			// initialise properties
			m_Category = new NotifyMember<SoundCategory>(this, "Category", null, "Sounds");
			// Sound and PreviewSound start with no value, so nothing is selected and no preview is
			// loaded until the user picks an item.
			m_Sound = new NotifyMember<SoundItem>(this, "Sound");
			m_PreviewSound = new NotifyMember<Sound>(this, "PreviewSound");

			// add event handlers
			OKCommand = new DelegateCommand<SoundItem>(Choose, CanChoose);
			CancelCommand = new DelegateCommand(Cancel);

			// Only Sound has a change handler, because picking a sound is what triggers loading
			// its preview; changing Category does not clear Sound.
			m_Sound.Changed += new EventHandler<ChangedEventArgs<SoundItem>>(Sound_Changed);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the collection of categories.
		/// </summary>
		/// <value>The collection of categories.</value>
		public IEnumerable<SoundCategory> Categories
		{
			// Read on every access rather than cached, so the list reflects the database at the
			// time the binding asks for it.
			get { return GetVM().Database.SoundCategories; }
		}

		/// <summary>
		/// Gets or sets the selected category.
		/// </summary>
		/// <value>The selected category.</value>
		public SoundCategory Category
		{
			get { return m_Category.Value; }
			set { m_Category.Value = value; }
		}

		/// <summary>
		/// Gets the collection of sounds in the selected category.
		/// </summary>
		/// <value>The collection of sounds in the selected category.</value>
		public IEnumerable<SoundItem> Sounds
		{
			// Yields null rather than an empty list when no category is selected, so bound lists
			// must tolerate a null source.
			get
			{
				SoundCategory cat = Category;
				return (cat != null ? cat.Items : null);
			}
		}

		/// <summary>
		/// Gets or sets the selected sound.
		/// </summary>
		/// <value>The selected sound.</value>
		public SoundItem Sound
		{
			get { return m_Sound.Value; }
			set { m_Sound.Value = value; }
		}

		/// <summary>
		/// Gets the sound used to preview the selected sound.
		/// </summary>
		/// <value>The sound used to preview the selected sound.</value>
		public Sound PreviewSound
		{
			get { return m_PreviewSound.Value; }
			private set { m_PreviewSound.Value = value; }
		}

		/// <summary>
		/// Gets the command to confirm selection of a sound.
		/// </summary>
		/// <value>The command to confirm selection of a sound.</value>
		public ICommand OKCommand { get; private set; }
		/// <summary>
		/// Gets the command to cancel the dialog.
		/// </summary>
		/// <value>The command to cancel the dialog.</value>
		public ICommand CancelCommand { get; private set; }

		#endregion

		#region Events

		/// <summary>
		/// Occurs when a sound is chosen.
		/// </summary>
		public event EventHandler<EventArgs<SoundItem>> AudioChosen = delegate { };

		#endregion

		#region Methods

		/// <summary>
		/// A new selection replaces the preview only when its load callback runs, so PreviewSound
		/// keeps showing the previous sound until then.
		/// </summary>
		private void Sound_Changed(object sender, ChangedEventArgs<SoundItem> e)
		{
			SoundItem item = Sound;
			if (item != null)
			{
				// The preview is set from a callback, so if loads finish out of order, an earlier
				// selection's sound can overwrite a later one.
				GarvelixViewModel.Instance.Sounds.LoadFromPackage(item.Location, item.Label, s => PreviewSound = s);
			}
			else
			{
				PreviewSound = null;
			}
		}

		/// <summary>
		/// Called when <see cref="OKCommand"/> asks if it should execute.
		/// </summary>
		/// <param name="item">The data passed to the executing action.</param>
		/// <returns><c>true</c> if the action should run, otherwise <c>false</c>.</returns>
		private bool CanChoose(SoundItem item)
		{
			// OK stays disabled until a sound item is passed as the command parameter.
			return item != null;
		}

		/// <summary>
		/// Called when <see cref="OKCommand"/> is executed.
		/// </summary>
		/// <param name="item">The data passed to the executing action.</param>
		private void Choose(SoundItem item)
		{
			// Listeners are told before the dialog closes, so they still see this dialog's state.
			AudioChosen(this, new EventArgs<SoundItem>(item));
			CloseDialog();
		}

		/// <summary>
		/// Called when <see cref="CancelCommand"/> is executed.
		/// </summary>
		private void Cancel()
		{
			CloseDialog();
		}

		/// <summary>
		/// Called to create the dialog.
		/// </summary>
		/// <returns>The new dialog.</returns>
		protected override IDialog CreateDialog()
		{
			return GetVM().Dialogs.CreateChooseAudioDialog(this);
		}

		/// <summary>
		/// Called back when the dialog is hidden.
		/// </summary>
		protected override void OnDialogHidden()
		{
			base.OnDialogHidden();
			// Playback is stopped on hide as well as on close, so a preview never keeps playing
			// behind a hidden dialog.
			GlobalCommands.StopSound.Execute(null);
		}

		/// <summary>
		/// Called back when the dialog is closed.
		/// </summary>
		protected override void OnDialogClosed()
		{
			base.OnDialogClosed();
			GlobalCommands.StopSound.Execute(null);
		}

		#endregion
	}
}
