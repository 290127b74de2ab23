/*
 * Previews the Sound held as the panel's DataContext. Play(sound) swaps the context, and the
 * DataContextChanged handler stops the old playback, then starts the new one when AutoPlay is set.
 * Playing and stopping both go through commands and are skipped in design mode or before
 * ApiManager is initialised. Hiding or unloading the panel stops playback.
 */
using System.Windows;
using Garvelix.UI.ViewModel.Commands;
using System.Windows.Controls;
using Garvelix.UI.Library;
using Garvelix.UI.ViewModel.Media;
using Garvelix.Services.Api;

namespace Garvelix.UI.View.Dialogs.Panels
{
	/// <summary>
	/// Interaction logic for PreviewSoundPanel.xaml
	/// </summary>
	public partial class PreviewSoundPanel : UserControl
	{
		public static readonly DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(PreviewSoundPanel), new PropertyMetadata(false));
		public Sound Sound { get { return DataContext as Sound; } }
		public bool AutoPlay
		{
			get { return (bool)GetValue(AutoPlayProperty); }
			set { SetValue(AutoPlayProperty, value); }
		}

		public PreviewSoundPanel()
		{
			this.InitializeComponent();
		}

		public void Play(Sound sound)
		{
			if (Sound != sound)
			{
				this.DataContext = sound;

				// With AutoPlay on, playing is left to Panel_DataContextChanged, so the sound
				// starts only once.
				if (!AutoPlay)
				{
					this.Play();
				}
			}
			else
			{
				// Setting the same DataContext again raises no change event, so replaying the
				// current sound has to call Play here.
				this.Play();
			}
		}

		public void Play()
		{
			var sound = Sound;
			if (sound != null && !Utilities.IsInDesignMode && ApiManager.IsInitialised)
			{
				sound.PlayCommand.Execute(null);
			}
		}

		public void Stop()
		{
			// Stopping needs no current Sound, because it goes through the global StopSound
			// command.
			if (!Utilities.IsInDesignMode && ApiManager.IsInitialised)
			{
				GlobalCommands.StopSound.Execute(null);
			}
		}

		private void Panel_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Stop runs first, so the previous sound does not keep playing when the context
			// changes, including a change to null.
			this.Stop();
			var sound = Sound;
			if (sound != null && AutoPlay)
			{
				this.Play();
			}
		}

		private void Panel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// NewValue is the new IsVisible value. Only becoming hidden stops playback; becoming
			// visible again does not restart it.
			if (!(bool)e.NewValue)
			{
				this.Stop();
			}
		}

		private void Panel_Unloaded(object sender, RoutedEventArgs e)
		{
			this.Stop();
		}
	}
}
