namespace Garvelix.UI.ViewModel.State
{
    /// <summary>
    /// Process input and execute the corresponding actions.
    /// </summary>
    public class InputManager
        : Library.BaseNotify
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public InputManager()
        {
            // The handler is attached to a static event and never detached, so the event keeps
            // this instance alive; each new instance adds one more handler, and each one runs
            // every action again.
            Services.Api.ApiManager.OnInput += new Services.Api.ApiManager.OnInputDelegate(Api_OnInput);
        }
        
        /// <summary>
        /// Called by the Api whenever a keyboard or mouse event occurs.
        /// </summary>
        /// <param name="input"></param>
        void Api_OnInput(string input)
        {
            #region Global

            // You can add any keys you want to override here, however you might want to do that by ApiManager.ConsoleCommand to avoid bypassing any checks.
            switch (input)
            {
                case "Help": Help(); break;
                // Quit is consumed here with no action, so it does not run anything in this class.
                case "Quit": break;
                case "LookAt": LookAt(); break;
                case "MoveTo": MoveTo(); break;
                case "Screenshot": Screenshot(); break;
                case "LargeScreenshot": LargeScreenshot(); break;
                case "TestMode": TestMode(); break;
                case "NewScene": NewScene(); break;
                case "OpenScene": OpenScene(); break;
                case "SaveScene": SaveScene(); break;
                case "SaveSceneAs": SaveSceneAs(); break;
                case "DeleteSelected": DeleteSelected(); break;
                case "Undo": Undo(); break;
                case "Redo": Redo(); break;
                case "Cut": Cut(); break;
                case "Copy": Copy(); break;
                case "Paste": Paste(); break;
                case "Group": Group(); break;
                case "Ungroup": Ungroup(); break;
                case "Lock": Lock(); break;
                case "Unlock": Unlock(); break;
                case "SelectAll": SelectAll(); break;
                case "SelectNone": SelectNone(); break;
                case "EditChosen": EditChosen(); break;
                case "SceneDialog": SceneDialog(); break;
                case "Timeline": Timeline(); break;
                case "ToggleUnlitMode": ToggleUnlitMode(); break;

                // Escape is handled directly rather than through a command, so no CanExecute check
                // applies to it.
                case "Escape": Escape(); break;
            }

            #endregion
        }

        #region Global

        /// <summary>
        /// Gets the ViewModel.
        /// </summary>
        /// <returns></returns>
        GarvelixViewModel GetVM()
        {
            return GarvelixViewModel.Instance;
        }

        /// <summary>
        /// Show more information.
        /// </summary>
        void Help()
        {
            if (GarvelixViewModel.Instance.IsChinese)
            {
                // Process.Start with a URL opens it in the default shell handler; it throws if no
                // handler is registered.
                System.Diagnostics.Process.Start("http://help-cn.example/Help");
            }
            else
            {
                System.Diagnostics.Process.Start("http://help.example/Help");
            }
        }

        /// <summary>
        /// Look at the chosen actor.
        /// </summary>
        void LookAt()
        {
            this.ExecuteCommand(Commands.GlobalCommands.LookAtChosenActor);
        }

        /// <summary>
        /// Move to the chosen actor.
        /// </summary>
        void MoveTo()
        {
            this.ExecuteCommand(Commands.GlobalCommands.MoveToChosenActor);
        }

        /// <summary>
        /// Capture the current frame.
        /// </summary>
        void Screenshot()
        {
            // Console commands are sent only after the Api is initialised; before that, the key
            // press is dropped.
            if (Services.Api.ApiManager.IsInitialised)
            {
                Services.Api.ApiManager.ConsoleCommand("shot");
            }
        }

        /// <summary>
        /// Capture a large image tiled over several frames.
        /// </summary>
        void LargeScreenshot()
        {
            // The tiled capture needs three things at once: the Api is initialised, the transport
            // is stopped, and the feature is licensed. If any one fails, the press is ignored with
            // no feedback.
            if (Services.Api.ApiManager.IsInitialised)
            {
                if (GetVM().Transport.IsStopped)
                {
                    if (Services.Api.ApiManager.IsFeatureLicenced(Services.Api.FeatureTypeID.LargeScreenshot))
                    {
                        // Both numeric arguments are passed to the console exactly as written
                        // here.
                        Services.Api.ApiManager.ConsoleCommand("tiledshot 8 256");
                    }
                }
            }
        }

        /// <summary>
        /// Toggle test mode.
        /// </summary>
        void TestMode()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ToggleTestMode);
        }

        #region Scene

        /// <summary>
        /// Start a new scene.
        /// </summary>
        void NewScene()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ShowNewSceneDialog);
        }

        /// <summary>
        /// Open a scene.
        /// </summary>
        void OpenScene()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ShowOpenSceneDialog);
        }

        /// <summary>
        /// Save the current scene.
        /// </summary>
        void SaveScene()
        {
            this.ExecuteCommand(Commands.GlobalCommands.SaveSet);
        }

        /// <summary>
        /// Save scene as.
        /// </summary>
        void SaveSceneAs()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ShowSaveSceneAsDialog);
        }

        /// <summary>
        /// Delete the chosen actor.
        /// </summary>
        void DeleteSelected()
        {
            this.ExecuteCommand(Commands.GlobalCommands.DeleteChosenActor);
        }

        #endregion

        #region Edit

        /// <summary>
        /// Undo the last edit action.
        /// </summary>
        void Undo()
        {
            this.ExecuteCommand(Commands.GlobalCommands.Undo);
        }

        /// <summary>
        /// Redo the last edit action.
        /// </summary>
        void Redo()
        {
            this.ExecuteCommand(Commands.GlobalCommands.Redo);
        }

        /// <summary>
        /// Cut the chosen actor.
        /// </summary>
        void Cut()
        {
            this.ExecuteCommand(Commands.GlobalCommands.CutChosenActor);
        }

        /// <summary>
        /// Copy the chosen actor.
        /// </summary>
        void Copy()
        {
            this.ExecuteCommand(Commands.GlobalCommands.CopyChosenActor);
        }

        /// <summary>
        /// Paste the previously cut or copied actor.
        /// </summary>
        void Paste()
        {
            this.ExecuteCommand(Commands.GlobalCommands.Paste);
        }

        /// <summary>
        /// Group the chosen actors.
        /// </summary>
        void Group()
        {
            this.ExecuteCommand(Commands.GlobalCommands.GroupChosenActor);
        }

        /// <summary>
        /// Ungroup the chosen actors.
        /// </summary>
        void Ungroup()
        {
            this.ExecuteCommand(Commands.GlobalCommands.UngroupChosenActor);
        }

        /// <summary>
        /// Lock the chosen actor.
        /// </summary>
        void Lock()
        {
            this.ExecuteCommand(Commands.GlobalCommands.LockChosenActor);
        }

        /// <summary>
        /// Unlock the chosen actor.
        /// </summary>
        void Unlock()
        {
            this.ExecuteCommand(Commands.GlobalCommands.UnlockChosenActor);
        }

        /// <summary>
        /// Select all characters and environment pieces.
        /// </summary>
        void SelectAll()
        {
            this.ExecuteCommand(Commands.GlobalCommands.SelectAll);
        }

        /// <summary>
        /// Deselect all characters and environment pieces.
        /// </summary>
        void SelectNone()
        {
            this.ExecuteCommand(Commands.GlobalCommands.SelectNone);
        }

        #endregion

        #region Window

        /// <summary>
        /// Edit the chosen actor (character or environment).
        /// </summary>
        void EditChosen()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ShowEditChosenActorDialog);
        }

        /// <summary>
        /// Show the scene dialog box.
        /// </summary>
        void SceneDialog()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ShowSceneDialog);
        }

        /// <summary>
        /// Toggle the timeline.
        /// </summary>
        void Timeline()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ToggleTimeline);
        }

        /// <summary>
        /// Toggle between lit and unlit mode.
        /// </summary>
        void ToggleUnlitMode()
        {
            this.ExecuteCommand(Commands.GlobalCommands.ToggleLitMode);
        }

        #endregion

        /// <summary>
        /// Stop a pending recording.
        /// </summary>
        void Escape()
        {
            // Stop is called only while a recording is pending, so Escape never stops playback or
            // an active recording.
            if (Services.Api.ApiManager.IsInitialised)
            {
                if (this.GetVM().Transport.IsPendingRecord)
                {
                    this.GetVM().Transport.Stop();
                }
            }
        }
        #endregion

        /// <summary>
        /// Executes a command if it can be executed.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameter"></param>
        void ExecuteCommand(System.Windows.Input.ICommand command, object parameter = null)
        {
            // The command must not be null. A null command throws NullReferenceException here.
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
