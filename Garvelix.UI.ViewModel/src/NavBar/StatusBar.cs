/*
 * Exposes the shared transport's current time and playback commands to the status bar without
 * holding any state of its own. Every member reaches the singleton view model through GetVM on
 * each access, so it always reflects whatever Transport currently holds. The class raises no
 * change notifications of its own.
 */
namespace Garvelix.UI.ViewModel.NavBar
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using Garvelix.Services.Api;

    public class StatusBar
    {
        public StatusBar()
        {
            // Subscribing to the static event lets ApiManager hold a reference to this instance
            // for as long as the subscription stands.
            ApiManager.OnInitialise += this.Api_OnInitialise;
        }

        public TimeSpan CurrentTime
        {
            get
            {
                return this.GetVM().Transport.CurrentTime;
            }

            set
            {
                // Negative times are ignored and leave the transport unchanged, while zero is
                // accepted; setting minus one second does nothing.
                if (value >= TimeSpan.Zero)
                {
                    this.GetVM().Transport.CurrentTime = value;
                }
            }
        }

        /// <summary>
        /// Each command getter reads Transport again on every access instead of caching the
        /// command.
        /// </summary>
        public ICommand ToggleRecordCommand
        {
            get
            {
                return this.GetVM().Transport.ToggleRecordCommand;
            }
        }

        public ICommand TogglePlayCommand
        {
            get
            {
                return this.GetVM().Transport.TogglePlayCommand;
            }
        }

        public ICommand StopCommand
        {
            get
            {
                return this.GetVM().Transport.StopCommand;
            }
        }

        public ICommand JumpToStartCommand
        {
            get
            {
                return this.GetVM().Transport.JumpToStartCommand;
            }
        }

        public ICommand JumpToEndCommand
        {
            get
            {
                return this.GetVM().Transport.JumpToEndCommand;
            }
        }

        public ICommand JumpToPreviousCommand
        {
            get
            {
                return this.GetVM().Transport.JumpToPreviousCommand;
            }
        }

        public ICommand JumpToNextCommand
        {
            get
            {
                return this.GetVM().Transport.JumpToNextCommand;
            }
        }

        protected GarvelixViewModel GetVM()
        {
            return GarvelixViewModel.Instance;
        }

        private void Api_OnInitialise()
        {
        }
    }
}
