using System;
using System.Windows.Input;
using Garvelix.UI.Library;
using Garvelix.UI.Library.Commands;
using Garvelix.UI.ViewModel.Actors.Tracks;
using Garvelix.UI.ViewModel.Commands;
using Garvelix.UI.ViewModel.Data;
using Garvelix.UI.ViewModel.Dialogs.File;
using Garvelix.UI.ViewModel.Media;
using Garvelix.UI.ViewModel.View;

namespace Garvelix.UI.ViewModel.Dialogs.Editor
{
	/// <summary>
	/// Provides data for the edit audio dialog box.
	/// </summary>
	public class EditAudioDialogData : BaseDialogData
	{
		#region Fields

		/// <summary>
		/// Backing store for the <see cref="Sound"/> property.
		/// </summary>
		private NotifyMember<Sound> m_Sound;

		#endregion

		#region Constructor

		/// <summary>
		/// Initialises an instance of the <see cref="EditAudioDialogData"/> class.
		/// </summary>
		/// <param name="sound">The initial sound.</param>
		public EditAudioDialogData(Sound sound)
		{
			// initialise object
			m_Sound = new NotifyMember<Sound>(this, "Sound", sound);

			// initialise commands
			ChooseCommand = new DelegateCommand(Choose);
			// Each source command first stops playback, so a preview never overlaps the next
			// dialog or the newly loaded sound.
			ImportCommand = new DelegateCommand(Import);
			RecordCommand = new DelegateCommand(Record);
			// The can-execute check reads the current sound, so Empty is disabled once the track
			// has no sound.
			EmptyCommand = new DelegateCommand(Empty, () => CanEmpty);
			OKCommand = new DelegateCommand(OK);
			CancelCommand = new DelegateCommand(Cancel);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the sound.
		/// </summary>
		/// <value>The sound.</value>
		public Sound Sound
		{
			get { return m_Sound.Value; }
		}

		/// <summary>
		/// Gets the command to choose an audio file.
		/// </summary>
		/// <value>The command to choose an audio file.</value>
		public ICommand ChooseCommand { get; private set; }
		/// <summary>
		/// Gets the command to import an audio file.
		/// </summary>
		/// <value>The command to import an audio file.</value>
		public ICommand ImportCommand { get; private set; }
		/// <summary>
		/// Gets the command to record audio.
		/// </summary>
		/// <value>The command to record audio.</value>
		public ICommand RecordCommand { get; private set; }
		/// <summary>
		/// Gets the command to empty the track.
		/// </summary>
		/// <value>The command to empty the track.</value>
		public ICommand EmptyCommand { get; private set; }
		/// <summary>
		/// Gets the command to apply changes.
		/// </summary>
		/// <value>The command to apply changes.</value>
		public ICommand OKCommand { get; private set; }
		/// <summary>
		/// Gets the command to discard changes.
		/// </summary>
		/// <value>The command to discard changes.</value>
		public ICommand CancelCommand { get; private set; }

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the audio is confirmed.
		/// </summary>
		public event EventHandler<EventArgs<Sound>> Completed = delegate { };

		#endregion

		#region Methods

		/// <summary>
		/// Called when <see cref="ChooseCommand"/> is executed.
		/// </summary>
		private void Choose()
		{
			// The chooser is modal; the picked item loads asynchronously into Sound through the
			// callback, and a null item leaves the current sound untouched.
			GlobalCommands.StopSound.Execute(null);

			ChooseAudioDialogData dialogData = new ChooseAudioDialogData();
			dialogData.AudioChosen += (sender, e) =>
			{
				SoundItem item = e.Value;
				if (item != null)
				{
					// load sound
					GarvelixViewModel.Instance.Sounds.LoadFromPackage(item.Location, item.Label, s => m_Sound.Value = s);
				}
			};
			dialogData.ShowDialog(true);
		}

		/// <summary>
		/// Called when <see cref="ImportCommand"/> is executed.
		/// </summary>
		private void Import()
		{
			GlobalCommands.StopSound.Execute(null);

			OpenFileDialogData dialogData = new OpenFileDialogData
			{
				Filters = new[]
				{
					FileDialogData.GetLocalisedFilter("UIEditAudioDialog", "FILEFILTER_SOUND", "*.wav", "*.mp3", "*.avi"),
					FileDialogData.GetLocalisedFilter("UIEditAudioDialog", "FILEFILTER_AUDIO", "*.wav", "*.mp3"),
					FileDialogData.GetLocalisedFilter("UIEditAudioDialog", "FILEFILTER_VIDEO", "*.avi"),
					FileDialogData.GetLocalisedFilter("UIEditAudioDialog", "FILEFILTER_ALL", "*.*")
				},
				OpenCommand = new DelegateCommand<string>(ImportFromFile)
			};
			// ImportFromFile runs once for each file path the open dialog confirms.
			dialogData.ShowDialog();
		}

		private void ImportFromFile(string fileName)
		{
			GlobalCommands.StopSound.Execute(null);
			// Sound is replaced only when the load calls back, so a failed load leaves the
			// previous sound in place.
			GarvelixViewModel.Instance.Sounds.LoadFromFile(fileName, s => m_Sound.Value = s);
		}

		/// <summary>
		/// Called when <see cref="RecordCommand"/> is executed.
		/// </summary>
		private void Record()
		{
			GlobalCommands.StopSound.Execute(null);

			RecordAudioDialogData dialogData = new RecordAudioDialogData();
			dialogData.Picked += RecordAudioDialog_Picked;
			dialogData.ShowDialog(true);
		}

		/// <summary>
		/// True only while a sound is present; Empty resets Sound to null.
		/// </summary>
		private bool CanEmpty
		{
			get { return m_Sound.Value != null;}
		}

		/// <summary>
		/// Called when <see cref="EmptyCommand"/> is executed.
		/// </summary>
		private void Empty()
		{
			GlobalCommands.StopSound.Execute(null);
			m_Sound.Value = null;
		}

		/// <summary>
		/// Called when <see cref="OKCommand"/> is executed.
		/// </summary>
		private void OK()
		{
			// The dialog closes before Completed is raised, so handlers run with the dialog
			// already gone and receive the sound, which may be null after Empty.
			GlobalCommands.StopSound.Execute(null);
			CloseDialog();
			Completed(this, new EventArgs<Sound>(m_Sound.Value));
		}

		/// <summary>
		/// Called when <see cref="CancelCommand"/> is executed.
		/// </summary>
		private void Cancel()
		{
			GlobalCommands.StopSound.Execute(null);
			CloseDialog();
		}

		/// <summary>
		/// Called when <see cref="RecordAudioDialogData.Picked"/> is raised.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The data associated with the event.</param>
		private void RecordAudioDialog_Picked(object sender, EventArgs<Sound> e)
		{
			// A recorded sound replaces the current one outright, without a load step.
			m_Sound.Value = e.Value;
		}

		/// <summary>
		/// Called when a track is deleted.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The data associated with the event.</param>
		private void Tracks_TrackDeleted(object sender, EventArgs<Track> e)
		{
			// The dialog closes only when the deleted track holds this dialog's sound; an empty
			// dialog never matches, because a null sound is excluded.
			SoundTrack track = e.Value as SoundTrack;
			if (track != null && track.Sound == m_Sound.Value && track.Sound != null)
			{
				// close the dialog
				CloseDialog();
			}
		}

		/// <summary>
		/// Called to create the dialog.
		/// </summary>
		/// <returns>The new dialog.</returns>
		protected override IDialog CreateDialog()
		{
			return GetVM().Dialogs.CreateEditAudioDialog(this);
		}

		/// <summary>
		/// Called back when the dialog has been created.
		/// </summary>
		protected override void OnDialogCreated()
		{
			base.OnDialogCreated();
			// Subscribed on create and removed on close, so the global track list does not keep a
			// closed dialog alive or closing it again.
			GetVM().Tracks.TrackDeleted += Tracks_TrackDeleted;
		}

		/// <summary>
		/// Called back when the dialog has been closed.
		/// </summary>
		protected override void OnDialogClosed()
		{
			base.OnDialogClosed();
			GetVM().Tracks.TrackDeleted -= Tracks_TrackDeleted;
		}

		#endregion
	}
}
