namespace Garvelix.UI.ViewModel.Actors
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.Linq;

   using Garvelix.Services.Api;
   using Garvelix.UI.Library;
   using Garvelix.UI.Library.Extensions;
   using Garvelix.UI.ViewModel.Animation;
   using Garvelix.UI.ViewModel.Data;

   /// <summary>
   /// Defines all the actors that exist in the current film, along with all actions available to those actors.
   /// </summary>
   public class ActorManager : BaseNotify
   {
      #region fields

      private ObservableCollection<PhysicalActor> m_ChosenActors;
      private NotifyMember<Camera> m_InitialCamera;
      private NotifyMember<Camera> m_ActiveCamera;

      #endregion


      #region lifetime

      /// <summary>
      /// Constructor
      /// </summary>
      public ActorManager()
         : base()
      {
         this.AllActors = new ObservableCollection<Actor>();
         m_ChosenActors = new ObservableCollection<PhysicalActor>();
         this.Cameras = new ObservableCollection<Camera>();

         m_InitialCamera = new NotifyMember<Camera>(this, "InitialCamera");
         m_ActiveCamera = new NotifyMember<Camera>(this, "ActiveCamera");

         // Only the initial camera is forwarded to the engine on change. ActiveCamera changes stay
         // local to the view model.
         m_InitialCamera.Changed += InitialCamera_Changed;

         // These static handlers are never removed in the code shown, so ApiManager keeps this
         // instance alive. Creating a second manager would make each engine event update both.
         ApiManager.OnActorSpawned += Api_OnActorSpawned;
         ApiManager.OnActorInitialised += Api_OnActorInitialised;
         ApiManager.OnActorDeleted += Api_OnActorDeleted;
         ApiManager.OnChosenActorsChanged += Api_OnChosenActorsChanged;
         ApiManager.OnActorLabelChanged += Api_OnActorLabelChanged;
         ApiManager.OnActorChoosableStateChanged += Api_OnActorChoosableStateChanged;
         ApiManager.OnActorClipboardStateChanged += Api_OnActorClipboardStateChanged;
         ApiManager.OnActorGroupStateChanged += Api_OnActorGroupStateChanged;
         ApiManager.OnActorLockStateChanged += Api_OnActorLockStateChanged;
         ApiManager.OnActorCanResetChanged += Api_OnActorCanResetChanged;
         ApiManager.OnActorDrivingChanged += Api_OnActorDrivingChanged;
         ApiManager.OnActorFavouritesChanged += Api_OnActorFavouritesChanged;
         ApiManager.OnGroupStateChanged += Api_OnGroupStateChanged;
         ApiManager.OnCharacterEyePositionChanged += Api_OnCharacterEyePositionChanged;
         ApiManager.OnCharacterEyeSizeChanged += Api_OnCharacterEyeSizeChanged;
         ApiManager.OnCharacterHeadPositionChanged += Api_OnCharacterHeadPositionChanged;
         ApiManager.OnCharacterHeadSpeedChanged += Api_OnCharacterHeadSpeedChanged;
         ApiManager.OnCharacterHeadIsLockedChanged += Api_OnCharacterHeadIsLockedChanged;
         ApiManager.OnCharacterDialogueChanged += Api_OnCharacterDialogueChanged;
         ApiManager.OnCharacterInitialTalkingChanged += Api_OnCharacterInitialTalkingChanged;
         ApiManager.OnCharacterAnimationStateChanged += Api_OnCharacterAnimationStateChanged;
         ApiManager.OnCharacterActionStateChanged += Api_OnCharacterActionStateChanged;
         ApiManager.OnCharacterLocomotionChanged += Api_OnCharacterLocomotionChanged;
         ApiManager.OnCharacterAnimSetChanged += Api_OnCharacterAnimSetChanged;
         ApiManager.OnCharacterItemAttached += Api_OnCharacterItemAttached;
         ApiManager.OnCameraTrackChanged += Api_OnCameraTrackChanged;
         ApiManager.OnCameraRollChanged += Api_OnCameraRollChanged;
      }
      #endregion


      #region properties

      /// <summary>
      /// Gets all actors that exist in this film.
      /// </summary>
      public ObservableCollection<Actor> AllActors { get; private set; }

      /// <summary>
      /// Gets the actor with the specified ID
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <returns>The actor with the specified ID</returns>
      public Actor GetActor(string actorID)
      {
         // Returns the first match, or null when the ID is unknown. Callers rely on the null to
         // ignore events for actors they do not hold.
         return this.AllActors.FirstOrDefault(a => a.ID == actorID);
      }


      /// <summary>
      /// Selects all the actors that can currently be chosen.
      /// </summary>
      public void SelectAll()
      {
         // Calls are dropped until the engine is initialised, and the user gets no feedback.
         if (ApiManager.IsInitialised)
         {
            ApiManager.SelectAll();
         }
      }

      /// <summary>
      /// Deselects all chosen actors.
      /// </summary>
      public void SelectNone()
      {
         if (ApiManager.IsInitialised)
         {
            ApiManager.SelectNone();
         }
      }

      /// <summary>
      /// Sets the specified actor as chosen.
      /// </summary>
      /// <param name="actor">Actor</param>
      public void Select(Actor actor)
      {
         if (ApiManager.IsInitialised)
         {
            // A null actor is sent as an empty ID. The selection in the view model only changes
            // when the engine replies through OnChosenActorsChanged.
            ApiManager.SelectActor(actor != null ? actor.ID : string.Empty);
         }
      }


      /// <summary>
      /// Gets the first chosen actor in the view model.
      /// </summary>
      public PhysicalActor ChosenActor
      {
         get
         {
            // Returns null when nothing is chosen, instead of throwing.
            return m_ChosenActors.ElementAtOrDefault(0);
         }
      }

      /// <summary>
      /// Gets all the actors currently in the view model.
      /// </summary>
      public ObservableCollection<PhysicalActor> ChosenActors
      {
         get
         {
            return m_ChosenActors;
         }
      }

      /// <summary>
      /// Gets the environment being used in this script.
      /// </summary>
      public Actor Environment { get; private set; }

      #endregion


      #region camera

      /// <summary>
      /// Gets the max number of cameras required for this film.
      /// </summary>
      public int MaxCameras { get { return 4; } }
      /// <summary>
      /// Gets all cameras that can be used in this film.
      /// </summary>
      public ObservableCollection<Camera> Cameras { get; private set; }
      /// <summary>
      /// Gets or sets the camera value that will be used as the initial camera view when the film is started.
      /// </summary>
      public Camera InitialCamera
      {
         get
         {
            return m_InitialCamera.Value;
         }
         set
         {
            m_InitialCamera.Value = value;
         }
      }
      /// <summary>
      /// Gets the camera view that is currently being used.
      /// </summary>
      public Camera ActiveCamera
      {
         get
         {
            return m_ActiveCamera.Value;
         }
         set
         {
            // The outgoing camera is cleared before the new one is stored, so at most one camera
            // managed here has IsActive set. Assigning the same camera again leaves it active,
            // because it is cleared and then set again.
            if (m_ActiveCamera.Value != null) m_ActiveCamera.Value.IsActive = false;
            m_ActiveCamera.Value = value;
            if (m_ActiveCamera.Value != null) m_ActiveCamera.Value.IsActive = true;
         }
      }

      #endregion

      #region icon definitions

      /// <summary>
      /// Gets the icon for the specified actor type and item ID.
      /// </summary>
      /// <param name="typeID">Actor type ID</param>
      /// <param name="itemID">Item ID</param>
      /// <returns>The resource URI for the icon to show for the specified actor</returns>
      public static string GetActorIcon(ActorTypeID typeID, int itemID)
      {
         switch (typeID)
         {
            case ActorTypeID.Camera:
               return "/Resources/ActorTypes/Camera.png";
            case ActorTypeID.Character:
               return GetCharacterIcon(itemID);
            case ActorTypeID.ImportedCharacter:
               return "/Resources/ActorTypes/ImportedCharacter.png";
            case ActorTypeID.Effect:
               return GetEffectIcon(itemID);
            case ActorTypeID.Environment:
               return "/Resources/ActorTypes/Environment.png";
            case ActorTypeID.Light:
               return GetLightIcon(itemID);
            case ActorTypeID.Prop:
               return GetPropIcon(itemID);
            case ActorTypeID.Backdrop:
               return GetBackdropIcon(itemID);
            case ActorTypeID.CharacterItem:
            case ActorTypeID.CharacterSet:
            case ActorTypeID.CharacterEdit:
            case ActorTypeID.CharacterClothingStyle:
            case ActorTypeID.CharacterHairStyle:
            case ActorTypeID.CharacterHatStyle:
            case ActorTypeID.CharacterEyewearStyle:
            case ActorTypeID.CharacterBreastSize:
            case ActorTypeID.CharacterOutfit:
               // Character items have no icon of their own.
               return null;
            case ActorTypeID.Group:
               return "/Resources/ActorTypes/Group.png";
            case ActorTypeID.ImportedProp:
               return "/Resources/ActorTypes/ImportedProp.png";
            case ActorTypeID.SoundTrack:
               return "/Resources/ActorTypes/SoundTrack.png";
         }

         // Any type not handled above has no icon.
         return null;
      }

      /// <summary>
      /// Gets the default icon for a character with a specific item ID.
      /// </summary>
      /// <param name="styleID">Character style item ID</param>
      /// <returns>Icon</returns>
      public static string GetCharacterIcon(int styleID)
      {
         // Returns null when the style ID is not in the database. That also covers a database that
         // is not loaded yet, if the collection is empty.
         var style = GarvelixViewModel.Instance.Database.CharacterStyles.FirstOrDefault(s => s.ID == styleID);
         return style == null ? null : style.Icon;
      }
      /// <summary>
      /// Gets the default icon for a prop with a specific item ID.
      /// </summary>
      /// <param name="itemID">Prop item ID</param>
      /// <returns>Icon</returns>
      public static string GetPropIcon(int itemID)
      {
         var item = GarvelixViewModel.Instance.Database.PropItems.FirstOrDefault(i => i.ID == itemID);
         return item == null ? null : item.Icon;
      }
      /// <summary>
      /// Gets the default icon for a backdrop with a specific item ID.
      /// </summary>
      /// <param name="itemID">Backdrop item ID</param>
      /// <returns>Icon</returns>
      public static string GetBackdropIcon(int itemID)
      {
         var item = GarvelixViewModel.Instance.Database.BackdropItems.FirstOrDefault(i => i.ID == itemID);
         return item == null ? null : item.Icon;
      }
      /// <summary>
      /// Gets the default icon for an effect with a specific item ID.
      /// </summary>
      /// <param name="itemID">Effect item ID</param>
      /// <returns>Icon</returns>
      public static string GetEffectIcon(int itemID)
      {
         var item = GarvelixViewModel.Instance.Database.EffectItems.FirstOrDefault(i => i.ID == itemID);
         return item == null ? null : item.Icon;
      }
      /// <summary>
      /// Gets the default icon for a light with a specific item ID.
      /// </summary>
      /// <param name="itemID">Light item ID</param>
      /// <returns>Icon</returns>
      public static string GetLightIcon(int itemID)
      {
         var item = GarvelixViewModel.Instance.Database.LightItems.FirstOrDefault(i => i.ID == itemID);
         return item == null ? null : item.Icon;
      }

      #endregion

      #region events


      /// <summary>
      /// Raised when the current actor is changed.
      /// </summary>
      public event EventHandler<EventArgs<PhysicalActor>> ChosenActorChanged = delegate { };

      /// <summary>
      /// Raised when the collection of chosen actors is changed.
      /// </summary>
      public event EventHandler<EventArgs<IEnumerable<PhysicalActor>>> ChosenActorsChanged = delegate { };

      /// <summary>
      /// Raised when a new actor is spawned in the view model.
      /// </summary>
      public event EventHandler<EventArgs<Actor>> ActorSpawned = delegate { };

      /// <summary>
      /// Raised when an actor is deleted from the view model.
      /// </summary>
      public event EventHandler<EventArgs<Actor>> ActorDeleted = delegate { };


      /// <summary>
      /// Raised when an actor is added or removed to / from a group.
      /// </summary>
      public event EventHandler<EventArgs<Group>> ActorGroupChanged = delegate { };


      /// <summary>
      /// Raised when the camera view used at the start of the film is changed.
      /// </summary>
      public event EventHandler<EventArgs<Camera>> InitialCameraChanged = delegate { };

      /// <summary>
      /// Raised when the active camera view has changed.
      /// </summary>
      public event EventHandler<EventArgs<Camera>> ActiveCameraChanged = delegate { };

      #endregion

      #region spawn & delete

      /// <summary>
      /// Adds an actor to the list of all actors in the view model.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="typeID">Actor type ID</param>
      /// <param name="itemID">Actor item ID</param>
      /// <returns>The newly added actor</returns>
      public Actor AddActor(string actorID, ActorTypeID typeID, int itemID)
      {
         Actor actor = null;
         Camera camera = null;
         Character character = null;
         string icon = GetActorIcon(typeID, itemID);

         switch (typeID)
         {
            case ActorTypeID.Environment:
               actor = new Environment(actorID, typeID, icon);
               // A second environment replaces the reference here, while the earlier one stays in
               // AllActors.
               Environment = actor;
               break;
            case ActorTypeID.Character:
               character = new Character(actorID, typeID, itemID, icon);
               actor = character;
               break;
            case ActorTypeID.ImportedCharacter:
               character = new ImportedCharacter(actorID, typeID, itemID, icon);
               actor = character;
               break;
            case ActorTypeID.Camera:
               camera = new Camera(actorID, typeID, itemID, icon);
               // Cameras are added with no check against MaxCameras, and duplicate IDs are not
               // rejected anywhere in AddActor.
               this.Cameras.Add(camera);
               actor = camera;
               break;
            case ActorTypeID.Prop:
               actor = new Prop(actorID, typeID, itemID, icon);
               break;
            case ActorTypeID.Backdrop:
               actor = new Backdrop(actorID, typeID, itemID, icon);
               break;
            case ActorTypeID.ImportedProp:
               actor = new ImportedProp(actorID, typeID, itemID, icon);
               break;
            case ActorTypeID.Light:
               actor = new Light(actorID, typeID, itemID, icon);
               break;
            case ActorTypeID.Effect:
               actor = new Effect(actorID, typeID, itemID, icon);
               break;
            case ActorTypeID.CharacterItem:
            case ActorTypeID.CharacterSet:
            case ActorTypeID.CharacterEdit:
            case ActorTypeID.CharacterClothingStyle:
            case ActorTypeID.CharacterHairStyle:
            case ActorTypeID.CharacterHatStyle:
            case ActorTypeID.CharacterEyewearStyle:
            case ActorTypeID.CharacterBreastSize:
            case ActorTypeID.CharacterOutfit:
               // Character items get no icon from the table above, because GetActorIcon returns
               // null for all of these types.
               actor = CharacterItem.Create(actorID, typeID, itemID);
               break;
            case ActorTypeID.Group:
               actor = new Group(actorID, typeID, itemID, icon);
               break;
         }

         // Type IDs that have no case here produce no actor and are not added. A null result is
         // returned to the caller.
         if (actor != null)
         {
            this.AllActors.Add(actor);
         }

         return actor;
      }

      /// <summary>
      /// Removes an actor from the list of all actors in the view model.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <returns>The actor that is being removed</returns>
      public Actor RemoveActor(string actorID)
      {
         var actor = GetActor(actorID);
         if (actor != null)
         {
            this.AllActors.Remove(actor);

            switch (actor.TypeID)
            {
               case ActorTypeID.Camera:
                  // Every Camera type ID is created as a Camera in AddActor, which makes this cast
                  // hold.
                  this.Cameras.Remove((Camera)actor);
                  break;
               case ActorTypeID.Environment:
                  Environment = null;
                  break;
            }
            // Removal from the collections happens before OnDeleted and before the ActorDeleted
            // event, so handlers already see the actor gone from AllActors and Cameras.
            actor.OnDeleted();
            ActorDeleted.Invoke(this, new EventArgs<Actor>(actor));
         }

         return actor;
      }

      #endregion

      #region manager events

      private void InitialCamera_Changed(object sender, ChangedEventArgs<Camera> e)
      {
         var camera = e.Value;
         // Null cameras are never sent. The value is only pushed back to the engine when
         // ApiManager.IsSafeToRespond is true, so a camera set while that flag is false is not
         // echoed back to the engine.
         if (camera != null && ApiManager.IsSafeToRespond)
         {
            ApiManager.SetInitialCamera(camera.ID);
         }
      }

      #endregion

      #region api events

      //=======================================================================//
      //                              API EVENTS                               //
      //=======================================================================//

      /// <summary>
      /// Occurs when an actor is spawned.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="typeID">Actor type ID</param>
      /// <param name="itemID">Actor item ID</param>
      void Api_OnActorSpawned(string actorID, ActorTypeID typeID, int itemID)
      {
         AddActor(actorID, typeID, itemID);
      }

      /// <summary>
      /// Occurs when the initialisation flag for an actor in the 3D engine is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      void Api_OnActorInitialised(string actorID)
      {
         // An actor is added on spawn but only reported through ActorSpawned once the engine marks
         // it initialised. Listeners therefore never see an actor that has not been initialised.
         var actor = GetActor(actorID);
         if (actor != null)
         {
            actor.IsInitialised = true;
            ActorSpawned.Invoke(this, new EventArgs<Actor>(actor));
         }
      }

      /// <summary>
      /// Occurs when an actor is deleted.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      void Api_OnActorDeleted(string actorID)
      {
         RemoveActor(actorID);
      }

      /// <summary>
      /// Occurs when the chosen actors count is changed.
      /// </summary>
      /// <param name="actorIDs">Actor IDs</param>
      void Api_OnChosenActorsChanged(IEnumerable<string> actorIDs)
      {
         // The engine owns the selection. This list mirrors its reported IDs and never decides the
         // selection itself.
         var chosen = new List<PhysicalActor>();

         PhysicalActor actor;
         foreach (var id in actorIDs)
         {
            actor = GetActor(id) as PhysicalActor;
            if (actor != null)
            {
               chosen.Add(actor);
            }
         }

         // Actors that drop out of the selection are cleared first and the new set is flagged
         // afterwards, so an actor that stays chosen is never set to false in between.
         foreach (var c in m_ChosenActors)
         {
            if (!chosen.Contains(c))
            {
               c.IsChosen = false;
            }
         }

         // The list is rebuilt in the order the engine reported the IDs, and ChosenActor is always
         // the first of them. IDs that are unknown or do not name a PhysicalActor are silently
         // skipped, so the list can be shorter than the reported set, and empty.
         m_ChosenActors.Clear();
         m_ChosenActors.AddRange(chosen);

         foreach (var cam in m_ChosenActors)
         {
            cam.IsChosen = true;
         }

         // Both events are raised on every engine update, even when the selection did not change.
         // ChosenActor is null when nothing is chosen.
         ChosenActorChanged.Invoke(this, new EventArgs<PhysicalActor>(this.ChosenActor));
         ChosenActorsChanged.Invoke(this, new EventArgs<IEnumerable<PhysicalActor>>(this.ChosenActors));
      }

      /// <summary>
      /// Occurs when an actor's label fields are changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="defaultLabel">Default label</param>
      /// <param name="userLabel">User label</param>
      /// <param name="isEditable">Whether the user label is editable</param>
      void Api_OnActorLabelChanged(string actorID, string defaultLabel, string userLabel, bool isEditable)
      {
         var actor = GetActor(actorID);

         if (actor != null)
         {
            actor.DefaultLabel = defaultLabel;
            actor.UserLabel = userLabel;
            actor.IsLabelEditable = isEditable;
         }
      }

      /// <summary>
      /// Occurs when an actors choosable state is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="isChoosable">Whether the actor can be chosen</param>
      void Api_OnActorChoosableStateChanged(string actorID, bool isChoosable)
      {
         var actor = GetActor(actorID) as PhysicalActor;
         if (actor != null)
         {
            actor.IsChoosable = isChoosable;
         }
      }

      /// <summary>
      /// Occurs when an actor's clipboard state is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="canCut">Whether the actor can be cut or not</param>
      /// <param name="canCopy">Whether the actor can be copied or not</param>
      /// <param name="canDelete">Whether the actor can be deleted or not</param>
      void Api_OnActorClipboardStateChanged(string actorID, bool canCut, bool canCopy, bool canDelete)
      {
         var actor = GetActor(actorID);

         if (actor != null)
         {
            actor.CanCut = canCut;
            actor.CanCopy = canCopy;
            actor.CanDelete = canDelete;
         }
      }

      /// <summary>
      /// Occurs when the actor group state is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="isGroupable">Whether the actor can be grouped or not</param>
      /// <param name="canGroup">Whether the actor can be grouped with the last actor</param>
      /// <param name="canUngroup">Whether the actor can be removed from the group</param>
      void Api_OnActorGroupStateChanged(string actorID, bool isGroupable, bool canGroup, bool canUngroup)
      {
         var actor = GetActor(actorID) as PhysicalActor;
         if (actor != null)
         {
            actor.IsGroupable = isGroupable;
            actor.CanGroup = canGroup;
            actor.CanUngroup = canUngroup;
         }
      }

      /// <summary>
      /// Occurs when the actor lock state is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="isLockable">Whether the actor can be locked or not</param>
      /// <param name="isLocked">Whether the actor is locked or not</param>
      void Api_OnActorLockStateChanged(string actorID, bool isLockable, bool isLocked)
      {
         var actor = GetActor(actorID) as PhysicalActor;
         if (actor != null)
         {
            actor.IsLockable = isLockable;
            actor.IsLocked = isLocked;
         }
      }

      /// <summary>
      /// Occurs when the actor can reset flag is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="canReset">Whether the actor can reset to defaults</param>
      void Api_OnActorCanResetChanged(string actorID, bool canReset)
      {
         var actor = GetActor(actorID);
         if (actor != null)
         {
            actor.CanResetToDefaults = canReset;
         }
      }

      /// <summary>
      /// Occurs when the driving speeds for an actor are changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="movementSpeed">Current movement speed</param>
      /// <param name="rotationSpeed">Current rotation speed</param>
      /// <param name="accelTime">Current acceleration time</param>
      /// <param name="gravityScale">Current gravity scale</param>
      void Api_OnActorDrivingChanged(string actorID, float movementSpeed, float rotationSpeed, float accelTime, float gravityScale)
      {
         var actor = GetActor(actorID) as PhysicalActor;
         if (actor != null)
         {
            actor.IsDrivable = true;
            actor.DrivingMovementSpeed = movementSpeed;
            actor.DrivingRotationSpeed = rotationSpeed;
            actor.DrivingAccelTime = accelTime;
            actor.DrivingGravityScale = gravityScale;
         }
      }

      /// <summary>
      /// Occurs when the actor save and apply favourites status is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="canSaveFavourites">Whether the actor can have their actions saved</param>
      /// <param name="canApplyFavourites">Whether the actor can have actions applied</param>
      void Api_OnActorFavouritesChanged(string actorID, bool canSaveFavourites, bool canApplyFavourites)
      {
         var actor = GetActor(actorID);
         if (actor != null)
         {
            actor.CanSaveFavourites = canSaveFavourites;
            actor.CanApplyFavourites = canApplyFavourites;
         }
      }

      /// <summary>
      /// Occurs when the state of a group is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="isPermanent">Whether the group is permanent or not</param>
      /// <param name="childrenIDs">Children IDs</param>
      void Api_OnGroupStateChanged(string actorID, bool isPermanent, IEnumerable<string> childrenIDs)
      {
         var group = GetActor(actorID) as Group;
         if (group != null)
         {
            group.IsPermanent = isPermanent;

            PhysicalActor child;
            // Children are only added here and never removed, so a group only grows through this
            // handler. Unknown IDs, and IDs that are not a PhysicalActor, are skipped.
            foreach (var childID in childrenIDs)
            {
               child = GetActor(childID) as PhysicalActor;
               if (child != null)
               {
                  group.AddChild(child);
               }
            }

            // Raised on every update for a known group, even when no child was added.
            ActorGroupChanged.Invoke(this, new EventArgs<Group>(group));
         }
      }

      /// <summary>
      /// Occurs when the x,y position values for a characters eyes is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="x">X Position</param>
      /// <param name="y">Y Position</param>
      void Api_OnCharacterEyePositionChanged(string actorID, float x, float y)
      {
         var character = GetActor(actorID) as Character;
         if (character != null)
         {
            character.EyePosition = new Garvelix.UI.Library.Math.Vector2(x, y);
         }
      }

      /// <summary>
      /// Occurs when the eye size state is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="size">Size</param>
      void Api_OnCharacterEyeSizeChanged(string actorID, float size)
      {
         var character = GetActor(actorID) as Character;
         if (character != null)
         {
            character.EyeSize = size;
         }
      }

      /// <summary>
      /// Occurs when the x,y position value for a characters head is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="x">X Position</param>
      /// <param name="y">Y Position</param>
      void Api_OnCharacterHeadPositionChanged(string actorID, float x, float y)
      {
         var character = GetActor(actorID) as Character;
         if (character != null)
         {
            character.HeadPosition = new Garvelix.UI.Library.Math.Vector2(x, y);
         }
      }

      /// <summary>
      /// Occurs when the head speed is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="speed">Speed</param>
      void Api_OnCharacterHeadSpeedChanged(string actorID, float speed)
      {
         var character = GetActor(actorID) as Character;
         if (character != null)
         {
            character.HeadSpeed = speed;
         }
      }

      /// <summary>
      /// Occurs when the lock state for the head is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="isLocked">Whether the head is tracking the camera or an actor</param>
      void Api_OnCharacterHeadIsLockedChanged(string actorID, bool isLocked)
      {
         var character = GetActor(actorID) as Character;
         if (character != null)
         {
            character.IsHeadLocked = isLocked;
         }
      }

      /// <summary>
      /// Occurs when the dialogue for a character is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="soundTrackID">Sound track ID</param>
      /// <param name="isTalking">Whether the character is talking or not</param>
      void Api_OnCharacterDialogueChanged(string actorID, string soundTrackID, bool isTalking)
      {
         var character = GetActor(actorID) as Character;
         if (character != null)
         {
            // A null or unknown track ID, or a track that is not a SoundTrack, sets DialogueTrack
            // to null.
            character.DialogueTrack = GarvelixViewModel.Instance.Tracks.GetTrack(soundTrackID) as Garvelix.UI.ViewModel.Actors.Tracks.SoundTrack;
            character.IsTalking = isTalking;
         }
      }

      /// <summary>
      /// Occurs when the initial talking flag for a character is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="isTalking">Whether the character should talk at the start of the film</param>
      void Api_OnCharacterInitialTalkingChanged(string actorID, bool isTalking)
      {
         var character = GetActor(actorID) as Character;
         if (character != null)
         {
            character.InitialTalking = isTalking;
         }
      }

      /// <summary>
      /// Occurs when the animation mood and state information for a character is changed.
      /// </summary>
      /// <param name="characterID">Character ID</param>
      /// <param name="initialMoodID">Initial Mood ID</param>
      /// <param name="initialStateID">Initial State ID</param>
      /// <param name="currentAnimID">Current Animation ID</param>
      void Api_OnCharacterAnimationStateChanged(string characterID, int initialMoodID, int initialStateID, int currentAnimID)
      {
         var character = GetActor(characterID) as Character;
         if (character != null)
         {
            // Each lookup is only made when its list exists. An ID that is not in the list sets
            // the property to null, and a null list leaves the old value in place.
            if (character.AnimationMoods != null)
            {
               character.InitialMood = character.AnimationMoods.FirstOrDefault(m => m.ID == initialMoodID);
            }
            if (character.AnimationStates != null)
            {
               character.InitialState = character.AnimationStates.FirstOrDefault(s => s.ID == initialStateID);
            }
            if (character.AnimationDetails != null)
            {
               character.CurrentAnimationDetail = character.AnimationDetails.FirstOrDefault(i => i.ID == currentAnimID);
            }
         }
      }

      /// <summary>
      /// Occurs when an actions state for a character is changed.
      /// </summary>
      /// <param name="characterID">Character ID</param>
      /// <param name="index">Index of the action to update</param>
      /// <param name="action">Action</param>
      void Api_OnCharacterActionStateChanged(string characterID, int index, string action)
      {
         var character = GetActor(characterID) as Character;
         if (character != null)
         {
            // The engine can report an action at any index, so the list is padded with nulls until
            // the index exists. For example, with 2 actions and index 4, three nulls are added
            // (indexes 2, 3, 4) before the slot is written, and the gaps stay null until they are
            // reported.
            while (character.Actions.Count <= index)
            {
               character.Actions.Add(null);
            }

            // Writing only when the value differs avoids raising a collection replace notification
            // for an unchanged action.
            if (action != character.Actions[index])
            {
               character.Actions[index] = action;
            }
         }
      }

      /// <summary>
      /// Occurs when the locomotion state of a character is changed.
      /// </summary>
      /// <param name="characterID">Character ID</param>
      /// <param name="locomotionMode">Locomotion mode</param>
      /// <param name="isOnTheSpot">Whether the character is stationary</param>
      void Api_OnCharacterLocomotionChanged(string characterID, LocomotionMode locomotionMode, bool isOnTheSpot)
      {
         var character = GetActor(characterID) as Character;
         if (character != null)
         {
            character.LocomotionMode = locomotionMode;
            character.IsOnTheSpot = isOnTheSpot;
         }
      }

      /// <summary>
      /// Occurs when the animation set for an imported character is changed.
      /// </summary>
      /// <param name="characterID">Character ID</param>
      /// <param name="animIDs">Animation IDs</param>
      void Api_OnCharacterAnimSetChanged(string characterID, IEnumerable<string> animIDs)
      {
         var character = GetActor(characterID) as ImportedCharacter;
         if (character != null)
         {
            // The animation set is replaced as a whole in the order the engine gives, so stale
            // entries never survive. Each ID is parsed with the "file:" prefix.
            character.Animations.Clear();
            AnimButton anim;

            foreach (var id in animIDs)
            {
               anim = AnimButton.Parse("file:" + id);
               character.Animations.Add(anim);
            }
         }
      }

      /// <summary>
      /// Occurs when a character item is attached to or detached from a character.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="categoryID">Category item ID</param>
      /// <param name="characterID">Character ID</param>
      void Api_OnCharacterItemAttached(string actorID, int categoryID, string characterID)
      {
         var item = GetActor(actorID) as CharacterItem;
         var character = GetActor(characterID) as Character;
         // Nothing changes unless both IDs resolve to the expected types. Detaching is therefore
         // not shown as a null owner here.
         if (item != null && character != null)
         {
            item.CategoryID = categoryID;
            item.Owner = character;
         }
      }

      /// <summary>
      /// Occurs when the the initial and active camera views are changed.
      /// </summary>
      /// <param name="initialID">Initial camera ID</param>
      /// <param name="activeID">Active camera ID</param>
      void Api_OnCameraTrackChanged(string initialID, string activeID)
      {
         // An unknown or empty ID, or one that is not a Camera, leaves the property null. The
         // Changed handler does not echo a null back to the engine.
         this.InitialCamera = GetActor(initialID) as Camera;
         this.ActiveCamera = GetActor(activeID) as Camera;

         // These events are raised after both properties are updated, so handlers always see the
         // final pair of cameras, even when neither changed.
         InitialCameraChanged.Invoke(this, new EventArgs<Camera>(this.InitialCamera));
         ActiveCameraChanged.Invoke(this, new EventArgs<Camera>(this.ActiveCamera));
      }

      /// <summary>
      /// Occurs when the camera roll effect is changed.
      /// </summary>
      /// <param name="actorID">Actor ID</param>
      /// <param name="roll">-32768..32767 (equates to 0..360 degress)</param>
      void Api_OnCameraRollChanged(string actorID, int roll)
      {
         var camera = GetActor(actorID) as Camera;
         if (camera != null)
         {
            // Maps the signed 16-bit range onto a full turn: 65536 steps per 360 degrees, so 16384
            // gives 90, -16384 gives -90 and 32767 gives just under 180. The result keeps the sign
            // of the input, so negative rolls stay negative and are never wrapped into 0..360.
            camera.Roll = ((double)roll * 360) / 65536;
         }
      }

      #endregion
   }
}
