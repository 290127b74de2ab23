using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        /// <summary>
        /// True if the APIManager class has been registered with the Garvelix native layer.
        /// </summary>
        public static bool IsRegistered { get; private set; }

        /// <summary>
        /// True if the application has been started and initialised.
        /// </summary>
        public static bool IsInitialised { get; private set; }

        /// <summary>
        /// True if inside a delegate called from the Garvelix native side.
        /// </summary>
        public static bool IsInFromGarvelix { get { return ms_InFromCount > 0; } }

        /// <summary>
        /// True if inside a call to the Garvelix native dll.
        /// </summary>
        public static bool IsInToGarvelix { get; private set; }

        /// <summary>
        /// True if inside an event handler called by the other side of the call stack.
        /// </summary>
        public static bool IsInHandler { get { return IsInFromGarvelix || IsInToGarvelix; } }

        /// <summary>
        /// True if inside the Garvelix input handler.
        /// </summary>
        public static bool IsInInputHandler { get { return ms_IsInInput; } }

        /// <summary>
        /// True if it is safe to respond to Garvelix.  It is safe to respond to Garvelix once
        /// initialised, unless we are in a non-input event handler.
        /// </summary>
        public static bool IsSafeToRespond
        {
            get
            {
                // Safe once initialised, and then only outside any call across the boundary,
                // except while the input handler is active. For example, inside a non-input
                // callback ms_InFromCount is 1, so this returns false.
                if (IsInitialised && (!IsInHandler || IsInInputHandler))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Must be called at the start of an event handler.
        /// </summary>
        public static void EnterFrom(bool isInput = false)
        {
            // A count rather than a flag, so nested callbacks stack. If the engine calls back
            // twice before either returns, the count goes 0 to 1 to 2, and IsInFromGarvelix stays
            // true until both matching ExitFrom calls have run.
            ms_InFromCount += 1;
            // The input flag is a plain bool, not a count, so leaving any nested input handler
            // clears it even if an outer input handler is still running.
            if (isInput)
                ms_IsInInput = true;
        }

        /// <summary>
        /// Must be called at the end of an event handler.
        /// </summary>
        public static void ExitFrom(bool isInput = false)
        {
            // Every EnterFrom must be paired with an ExitFrom on all paths, including exceptions.
            // A missed exit leaves the count above zero, and IsSafeToRespond then stays false from
            // then on.
            ms_InFromCount -= 1;
            if (isInput)
                ms_IsInInput = false;
        }

        #region Garvelix DLL Import

        /// <summary>
        /// Sends a bunch of delegate implementations and function pointers to
        /// the Garvelix API (Garvelix.dll).  This method must be called to
        /// complete initialisation of the APIManager class.
        /// </summary>
        public static void Register()
        {
            // Both structures are passed by ref: the engine receives ms_FromGarvelix and fills in
            // ms_ToGarvelix. The ms_ToGarvelix members called below are only usable after this call
            // returns.
            RegisterApiService(ref ms_FromGarvelix, ref ms_ToGarvelix);
            // Set only after the native call returns, so if RegisterApiService throws, the class
            // stays unregistered.
            IsRegistered = true;
        }

        #endregion

        #region API Functions

        /// <summary>
        /// Sets whether a render layer is visible.
        /// </summary>
        public static void SetRenderLayerVisible(string layerID, bool isVisible)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetRenderLayerVisible(layerID, isVisible));
        }

        /// <summary>
        /// Sets whether a render layer is rendered.
        /// </summary>
        public static void SetRenderLayerRendered(string layerID, bool isRendered)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetRenderLayerRendered(layerID, isRendered));
        }

        /// <summary>
        /// Sets whether a render layer's shadows can be applied independently.
        /// </summary>
        public static void SetRenderLayerSeparateShadows(string layerID, bool separateShadows)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetRenderLayerSeparateShadows(layerID, separateShadows));
        }

        /// <summary>
        /// Sets the order that render layers are displayed.
        /// </summary>
        public static void SetRenderLayerOrder(IEnumerable<string> layerIDs)
        {
            // The IDs are joined with '|' into one string, for example "a", "b", "c" becomes
            // "a|b|c". An ID that itself contains '|' cannot be told apart from two IDs. A null
            // sequence is sent as null, and an empty one as an empty string.
            var joinedIDs = (layerIDs == null) ? null : String.Join("|", layerIDs);
            // The string is joined now, so changing the caller's collection after this call does
            // not affect what is sent.
            EnqueueEvent(() => ms_ToGarvelix.m_SetRenderLayerOrder(joinedIDs));
        }

        /// <summary>
        /// Sets the actor to use as a camera if there is none on entering Simple Edit.
        /// </summary>
        public static void SetInitialCamera(string actorID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetInitialCamera(actorID));
        }

        /// <summary>
        /// Sets the actor used as the active camera.
        /// </summary>
        public static void SetActiveCamera(string actorID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetActiveCamera(actorID));
        }

        /// <summary>
        /// Tells the engine to make room (at least) for the new viewport size.
        /// </summary>
        public static void RegisterCameraViewportSize(string actorID, int width, bool isContinuous,
            IntPtr hWindow)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_RegisterCameraViewportSize(
                actorID, width, isContinuous, hWindow));
        }

        /// <summary>
        /// Tells the engine that one of the viewport sizes is no longer needed.
        /// </summary>
        public static void UnregisterCameraViewportSize(string actorID, int width, bool isContinuous,
            IntPtr hWindow)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_UnregisterCameraViewportSize(actorID, width, isContinuous, hWindow));
        }

        /// <summary>
        /// Renders the camera viewport.  This must be called to update the rendering after display settings are changed.
        /// </summary>
        public static void RenderCameraViewport(IntPtr hWindow, IntPtr hViewport)
        {
            // This one is called from the WinForms GUI thread handlers so does not need EnqueueEvent.
            ms_ToGarvelix.m_RenderCameraViewport(hWindow, hViewport);
        }

        /// <summary>
        /// Sets the roll angle (from -90 to +90) of the specified camera.
        /// </summary>
        public static void SetCameraRoll(string actorID, int roll, int displayPathTime)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetCameraRoll(actorID, roll, displayPathTime));
        }

        /// <summary>
        /// Resets all tracks for an actor to their default values.
        /// </summary>
        public static void ResetActorToDefaults(string actorID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_ResetActorToDefaults(actorID));
        }

        /// <summary>
        /// Starts or stops dragging of a property.
        /// </summary>
        public static void SetPropertyIsDragging(string propertyID, bool isDragging)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetPropertyIsDragging(propertyID, isDragging));
        }


        /// <summary>
        /// Sets whether a property is animated.
        /// </summary>
        public static void SetPropertyIsAnimated(string propertyID, bool isAnimated)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetPropertyIsAnimated(propertyID, isAnimated));
        }

        /// <summary>
        /// Sets the value of a Bool property.
        /// </summary>
        public static void SetBoolProperty(string propertyID, bool value)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetBoolProperty(propertyID, value));
        }

        /// <summary>
        /// Sets the value of a Choice property.
        /// </summary>
        public static void SetChoiceProperty(string propertyID, int value)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetChoiceProperty(propertyID, value));
        }

        /// <summary>
        /// Sets the value of a Colour property.
        /// </summary>
        public static void SetColourProperty(string propertyID, UInt32 colour)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetColourProperty(propertyID, colour));
        }

        /// <summary>
        /// Sets the value of a Float property.
        /// </summary>
        public static void SetFloatProperty(string propertyID, float value)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetFloatProperty(propertyID, value));
        }

        /// <summary>
        /// Sets the value of a Render Layer property.
        /// </summary>
        public static void SetRenderLayerProperty(string propertyID, string layerID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetRenderLayerProperty(propertyID, layerID));
        }

        /// <summary>
        /// Sets the value of a String property.
        /// </summary>
        public static void SetStringProperty(string propertyID, string value)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetStringProperty(propertyID, value));
        }

        /// <summary>
        /// Sets the value of a Texture property.
        /// </summary>
        public static void SetTextureProperty(string propertyID, bool isColour,
            string textureID, UInt32 colour)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetTextureProperty(propertyID,
                isColour, textureID, colour));
        }

        /// <summary>
        /// Sets the value of a Time property (in msecs).
        /// </summary>
        public static void SetTimeProperty(string propertyID, int time)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetTimeProperty(propertyID, time));
        }

        /// <summary>
        /// Sets the value of a Vector property.
        /// </summary>
        public static void SetVectorProperty(string propertyID, float x, float y, float z)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetVectorProperty(propertyID, x, y, z));
        }

        /// <summary>
        /// Applies a Void properties.
        /// </summary>
        public static void SetVoidProperty(string propertyID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetVoidProperty(propertyID));
        }

        /// <summary>
        /// Resets a track to its default value.
        /// </summary>
        public static void ResetTrack(string trackID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_ResetTrack(trackID));
        }

        /// <summary>
        /// Resets all tracks to their default values.
        /// </summary>
        public static void ResetAllTracks()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_ResetAllTracks());
        }

        /// <summary>
        /// Fixes the teleports in a given track.
        /// </summary>
        public static void FixTrackTeleports(string trackID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_FixTrackTeleports(trackID));
        }

        /// <summary>
        /// Deletes a choreography block.
        /// </summary>
        public static void DeleteBlock(string blockID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_DeleteBlock(blockID));
        }

        /// <summary>
        /// Checks if a new start time is allowed for the given block (i.e. it doesn't overlap
        /// with any other block).  Returns false if not allowed and true if allowed.  A block has
        /// an immutable end time.  This cannot be an event handler.
        /// </summary>
        public static int CheckSetBlockTime(string blockID, int time, int oldTime)
        {
            // This is called directly rather than queued, because the caller needs the answer
            // straight away. It must run where a direct call into the engine is allowed.
            return ms_ToGarvelix.m_CheckSetBlockTime(blockID, time, oldTime);
        }

        /// <summary>
        /// Sets a new start time for the given block.  A block has
        /// an immutable end time.  This is an asynchronous event.
        /// </summary>
        public static void SetBlockTime(string blockID, int time)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetBlockTime(blockID, time));
        }

        /// <summary>
        /// Fixes the teleports in a given block.
        /// </summary>
        public static void FixBlockTeleport(string blockID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_FixBlockTeleport(blockID));
        }

        /// <summary>
        ///  Locks or unlocks a director for manipulation by the force.
        /// </summary>
        public static void SetDirectorDriving(string actorID, bool isDirectorLocked, bool isRotationLocked)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetDirectorDriving(actorID, isDirectorLocked, isRotationLocked));
        }

        /// <summary>
        /// Sets the colour of a palette for access from a scene tint and (re-)applies the current scene.
        /// </summary>
        public static void SetScenePalette(int index, uint colour)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetScenePalette(index, colour));
        }

        /// <summary>
        /// Sets the colour of a direct colour palette slot.
        /// </summary>
        public static void SetDirectColourPalette(int index, uint colour)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetDirectColourPalette(index, colour));
        }

        /// <summary>
        /// Sets the input mode of a direct texture palette slot.
        /// </summary>
        public static void SetDirectTexturePalette(int index, bool isColour, string textureID, uint colour)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetDirectTexturePalette(index, isColour, textureID, colour));
        }

        /// <summary>
        /// Gets a list of favourite part labels for the given actor type ID.
        /// </summary>
        public static void GetFavourites(Action<ActorTypeID, int, int, string, bool, bool> callback)
        {
            EnqueueEvent(() =>
                {
                    // The returned pointer is not used. The call appears to start the enumeration
                    // that the m_GetNextFavourite loop below reads.
                    IntPtr gotFavourites = ms_ToGarvelix.m_GetFavourites();
                    if (callback != null)
                    {
                        // The loop ends only when m_GetNextFavourite returns false. With a null
                        // callback the enumeration is never read.
                        while (true)
                        {
                            int typeID = 0;
                            int favID = 0;
                            IntPtr labelPtr = IntPtr.Zero;
                            byte locked = 0;
                            byte excluded = 0;

                            if (!ms_ToGarvelix.m_GetNextFavourite(ref typeID, ref favID, out labelPtr, out locked, out excluded))
                                break;

                            // The label is copied into a managed string straight away, before the
                            // next call can reuse the native buffer it points to.
                            string label = Marshal.PtrToStringUni(labelPtr);
                            // favID is passed in both of the callback's two int arguments.
                            callback((ActorTypeID)typeID, favID, favID, label, locked != 0, excluded != 0);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Spawns a favourite part for an actor type.
        /// </summary>
        public static void SpawnFavourite(ActorTypeID typeID, int favouriteID, string label)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SpawnFavourite(typeID, favouriteID, label));
        }

        /// <summary>
        /// Saves an actor into favourites.
        /// </summary>
        public static void SaveFavourite(string actorID, string label)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SaveFavourite(actorID, label));
        }

        /// <summary>
        /// Renames a favourite.
        /// </summary>
        public static void RenameFavourite(ActorTypeID typeID, int favouriteID, string label)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_RenameFavourite(typeID, favouriteID, label));
        }

        /// <summary>
        /// Deletes a favourite.
        /// </summary>
        public static void DeleteFavourite(ActorTypeID typeID, int favouriteID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_DeleteFavourite(typeID, favouriteID));
        }

        /// <summary>
        /// Applies a favourite on an actor's part.
        /// </summary>
        public static void ApplyFavourite(string actorID, int favouriteID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_ApplyFavourite(actorID, favouriteID));
        }

        /// <summary>
        /// Installs the specified content pack.
        /// </summary>
        public static void InstallContentPack(int packID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_InstallContentPack(packID));
        }

        /// <summary>
        /// Uninstalls the specified content pack.
        /// </summary>
        public static void UninstallContentPack(int packID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_UninstallContentPack(packID));
        }

        /// <summary>
        /// Gets the licence type of the specified content pack.
        /// </summary>
        public static void GetContentPackLicenceType(int packID, Action<ContentPackLicence> callback)
        {
            EnqueueEvent(() =>
            {
                var licenceType = ms_ToGarvelix.m_GetContentPackLicenceType(packID);
                if (callback != null)
                    callback(licenceType);
            });
        }

        /// <summary>
        /// Cuts an actor and copies it in the copy buffer.
        /// </summary>
        public static void CutActor(string actorID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_CutActor(actorID));
        }

        /// <summary>
        /// Copies an actor in the copy buffer.
        /// </summary>
        public static void CopyActor(string actorID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_CopyActor(actorID));
        }

        /// <summary>
        /// Pastes an actor in the copy buffer.
        /// </summary>
        public static void Paste()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_Paste());
        }

        /// <summary>
        /// Undoes an Operation.
        /// </summary>
        public static void Undo()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_Undo());
        }

        /// <summary>
        /// Redoes an Operation.
        /// </summary>
        public static void Redo()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_Redo());
        }

        /// <summary>
        /// Caches a sound by file name.
        /// </summary>
        public static void CacheSoundByFileName(string fileName, string label, Action<string, int, double> callback)
        {
            EnqueueEvent(() =>
            {
                // Sound IDs longer than the 256-character capacity cannot be returned in full. The
                // capacity is passed so the native side knows how much it may write.
                StringBuilder soundID = new StringBuilder(256);
                int status = 0;
                float durationMs;

                // The callback runs only on success. On failure the caller hears nothing, so it
                // cannot tell a failure apart from a request still waiting in the queue.
                if (ms_ToGarvelix.m_CacheSoundByFileName(fileName, label,
                            soundID, soundID.Capacity, out durationMs, out status))
                {
                    var soundIDStr = soundID.ToString();
                    if (callback != null)
                        callback(soundIDStr, status, durationMs);
                }
            });
        }

        /// <summary>
        /// Caches a sound by location (retrieving it by its label when it was
        /// cached earlier by name).
        /// </summary>
        public static void CacheSoundByLocation(string location, string label, bool loadIfNotFound, Action<string, int, double> callback)
        {
            EnqueueEvent(() =>
            {
                StringBuilder soundID = new StringBuilder(256);
                int status = 0;
                float durationMs;

                // As with CacheSoundByFileName, a failed lookup produces no callback at all.
                if (ms_ToGarvelix.m_CacheSoundByLocation(location, label, loadIfNotFound,
                            soundID, soundID.Capacity, out durationMs, out status))
                {
                    var soundIDStr = soundID.ToString();
                    if (callback != null)
                        callback(soundIDStr, status, durationMs);
                }
            });
        }

        /// <summary>
        /// Uncaches a cached sound.
        /// </summary>
        public static void UncacheSound(string soundID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_UncacheSound(soundID));
        }

        /// <summary>
        /// Plays a sound for preview in Sound Edit.
        /// </summary>
        public static void PreviewSound(string soundID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_PreviewSound(soundID));
        }

        /// <summary>
        /// Stops a sound preview for Sound Edit.
        /// </summary>
        public static void StopSound()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StopSound());
        }

        /// <summary>
        /// Sets the volume of a sound.
        /// </summary>
        public static void SetSoundVolume(string soundID, float volume)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetSoundVolume(soundID, volume));
        }

        /// <summary>
        /// Requests the sound's WAVE data chunk on SoundWaveUpdate.
        /// </summary>
        public static void RequestSoundWaveData(string soundID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_RequestSoundWaveData(soundID));
        }

        /// <summary>
        /// Gets the sound duration (in msecs) for a location, or 0 if unable to find it.  Checks
        /// the server if not in cache.  No errors are written to the Garvelix log.
        /// </summary>
        public static int GetSoundDurationByLocation(string location)
        {
            // This is a direct, synchronous call that may reach the server when the sound is not
            // cached, so the calling thread waits on it.
            return ms_ToGarvelix.m_GetSoundDurationByLocation(location);
        }

        /// <summary>
        /// Starts sound recording for a voiceover.
        /// </summary>
        public static void StartSoundRecording()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StartSoundRecording());
        }

        /// <summary>
        /// Stops sound recording for a voiceover.
        /// </summary>
        public static void StopSoundRecording(Action<string> callback)
        {
            EnqueueEvent(() =>
            {
                StringBuilder soundID = new StringBuilder(256);
                // The return value is ignored, so the callback always runs. It may receive an
                // empty ID if nothing was written.
                ms_ToGarvelix.m_StopSoundRecording(soundID, soundID.Capacity);
                if (callback != null)
                {
                    string soundIDStr = soundID.ToString();
                    callback(soundIDStr);
                }
            });
        }

        /// <summary>
        /// Creates a void sound track for background sounds.
        /// </summary>
        public static void CreateSoundTrack()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_CreateSoundTrack());
        }

        /// <summary>
        /// Deletes a sound track.
        /// </summary>
        public static void DeleteSoundTrack(string trackID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_DeleteSoundTrack(trackID));
        }

        /// <summary>
        /// Sets a sound track for track ID 'trackID' to sound ID 'soundID' with start time
        /// 'time' and a volume from 0.0 to 1.0.
        /// </summary>
        public static void SetSoundTrack(string trackID, string soundID, int startTime, float volume)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetSoundTrack(trackID, soundID, startTime, volume));
        }

        /// <summary>
        /// Adds a new sound event to sound track 'trackID' for sound ID 'soundID'.
        /// </summary>
        public static void AddSoundEvent(string trackID, string soundID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_AddSoundEvent(trackID, soundID));
        }

        /// <summary>
        /// Sets a custom foley sound for item 'index'.
        /// </summary>
        public static void SetFoleySound(int index, string soundID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetFoleySound(index, soundID));
        }

        /// <summary>
        /// Cancels a progress shown for render settings.
        /// </summary>
        public static void CancelProgress()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_CancelProgress());
        }

        /// <summary>
        /// Gets render progress stats.  The "percentage" value is 0 to 100 for progress.  The
        /// "fadeValue" is -1 to 1 for fade progress.
        /// </summary>
        public static void GetProgress(out int percentage, out int fadeValue)
        {
            // Not a real queue event.
            ms_ToGarvelix.m_GetProgress(out percentage, out fadeValue);
        }

        /// <summary>
        /// Locks an actor for driving in the Garvelix application.
        /// </summary>
        public static void StartDriving(bool isLocked)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StartDriving(isLocked));
        }

        /// <summary>
        /// Unlocks an actor for driving in the Garvelix application.
        /// </summary>
        public static void StopDriving()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StopDriving());
        }

        /// <summary>
        /// Sets the level and content of a pop-up direction.
        /// </summary>
        public static void SetDirect(string actorID, DirectLevel level, DirectAction action)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetDirect(actorID, level, action));
        }

        /// <summary>
        /// Toggles recording for the specified actor.
        /// </summary>
        public static void Record(string actorID)
        {
            // Always passes RecordAction.All; this method offers no way to record only some
            // actions.
            EnqueueEvent(() => ms_ToGarvelix.m_Record(actorID, (int)RecordAction.All));
        }

        /// <summary>
        /// Toggles playing camera animation from start time to end time.
        /// </summary>
        public static void Play()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_Play());
        }

        /// <summary>
        /// Stops playing or recording.
        /// </summary>
        public static void Stop()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_Stop());
        }

        /// <summary>
        /// Sets the start time in msecs.
        /// </summary>
        public static void SetStartTime(int time)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetStartTime(time));
        }

        /// <summary>
        /// Sets the end time in msecs.
        /// </summary>
        public static void SetEndTime(int time)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetEndTime(time));
        }

        /// <summary>
        /// Sets the current time in msecs.
        /// </summary>
        public static void SetCurrentTime(int time)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetCurrentTime(time));
        }

        /// <summary>
        /// Creates a new cue point and returns the new cue point ID.
        /// </summary>
        public static void CreateCuePoint(int time, Action<int> callback = null)
        {
            EnqueueEvent(() =>
            {
                // The new ID is only known once the queue runs, so callers that need it must pass
                // a callback.
                var cuePointID = ms_ToGarvelix.m_CreateCuePoint(time);

                if (callback != null)
                    callback(cuePointID);
            });
        }

        /// <summary>
        /// Deletes a cue point.
        /// </summary>
        public static void DeleteCuePoint(int cuePointID)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_DeleteCuePoint(cuePointID));
        }

        /// <summary>
        /// Sets the time for a cue point.
        /// </summary>
        public static void SetCuePoint(int cuePointID, int time)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetCuePoint(cuePointID, time));
        }

        /// <summary>
        /// Starts a countdown.
        /// </summary>
        public static void StartCountdown(int seconds)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StartCountdown(seconds));
        }

        /// <summary>
        /// Stops a countdown.
        /// </summary>
        public static void StopCountdown()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StopCountdown());
        }

        /// <summary>
        /// Starts recording control GUI video while the app output continues.
        /// </summary>
        public static void StartVideoCapture()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StartVideoCapture());
        }

        /// <summary>
        /// Stops recording control GUI video.  The final video frame may be delayed up to 5 seconds.
        /// </summary>
        public static void StopVideoCapture()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StopVideoCapture());
        }

        /// <summary>
        /// Sets up rendering in the Garvelix application while the control GUI outputs progress.
        /// </summary>
        public static void SetupMakeVideo(bool isSetup)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_SetupMakeVideo(isSetup));
        }

        /// <summary>
        /// Starts rendering video in the Garvelix application to ourput file 'fileName'.
        /// </summary>
        public static void StartMakeVideo(string fileName)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StartMakeVideo(fileName));
        }

        /// <summary>
        /// Aborts rendering video in the Garvelix application.
        /// </summary>
        public static void AbortMakeVideo()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_AbortMakeVideo());
        }

        /// <summary>
        /// Starts video upload to YouTube.
        /// </summary>
        public static void StartUploadVideo(string category, string title, string description,
            string keywords, string fileName, bool isPrivate)
        {
            EnqueueEvent(() => ms_ToGarvelix.m_StartUploadVideo(
                category, title, description, keywords, fileName, isPrivate));
        }

        /// <summary>
        /// Cancels video upload to YouTube.
        /// </summary>
        public static void CancelUploadVideo()
        {
            EnqueueEvent(() => ms_ToGarvelix.m_CancelUploadVideo());
        }

        /// <summary>
        /// Gets a PayPal purchase plain data and signature.
        /// </summary>
        public static void GetRenderPaymentRequest(Action<string, string> callback)
        {
            EnqueueEvent(() =>
            {
                // Each buffer holds up to 1024 characters; longer payment data cannot be returned
                // in full.
                StringBuilder plainText = new StringBuilder(1024);
                StringBuilder signature = new StringBuilder(1024);

                if (ms_ToGarvelix.m_GetRenderPaymentRequest(plainText, plainText.Capacity,
                            signature, signature.Capacity))
                {
                    if (callback != null)
                        callback(plainText.ToString(), signature.ToString());
                }
            });
        }

        /// <summary>
        /// Sets the plain data and signature for a PayPal purchase.
        /// </summary>
        public static void SetRenderPaymentResponse(string plainText, string signature)
        {
            // This is called directly and is not queued, unlike most requests, so it runs at once
            // on the calling thread.
            ms_ToGarvelix.m_SetRenderPaymentResponse(plainText, signature);
        }

        /// <summary>
        /// Gets whether Render has been purchased.
        /// </summary>
        public static bool IsRenderPurchased()
        {
            // The licence and purchase queries from here on are direct calls whose results return
            // synchronously, so they bypass the queue order.
            return ms_ToGarvelix.m_IsRenderPurchased();
        }

        /// <summary>
        /// Forces an interactive check of the licence from the control GUI, which otherwise gets
        /// called every 24 hours.
        /// </summary>
        public static void CheckLicence()
        {
            ms_ToGarvelix.m_CheckLicence();
        }

        /// <summary>
        /// Validates a licence code.
        /// </summary>
        public static LicenceActivationResult ActivateLicence(string code)
        {
            return ms_ToGarvelix.m_ActivateLicence(code);
        }

        /// <summary>
        /// Gets the level of licence.
        /// </summary>
        public static LicenceTypeID GetLicenceLevel()
        {
            return ms_ToGarvelix.m_GetLicenceLevel();
        }

        /// <summary>
        /// Checks if a feature is licenced.
        /// </summary>
        public static bool IsFeatureLicenced(FeatureTypeID featureID)
        {
            return ms_ToGarvelix.m_IsFeatureLicenced(featureID);
        }

        #endregion

        /// <summary>
        /// Every request that goes through here is deferred until RunEventQueue drains the queue.
        /// Callers get no result directly; results come back through the callbacks given to the
        /// request methods.
        /// </summary>
        private static void EnqueueEvent(Action action)
        {
            // The lock is held only for the Enqueue itself, so callers on other threads wait only
            // for that short step. A drain on this thread already holds the lock re-entrantly, so
            // enqueueing from inside a queued delegate does not deadlock.
            lock (ms_EventQueue)
                ms_EventQueue.Enqueue(action);
        }

        /// <summary>
        /// Runs every queued request in order on the calling thread, with IsInToGarvelix set for the
        /// whole drain. Because IsInHandler is then true, IsSafeToRespond reads false for anything
        /// reached from inside a queued call, unless the input handler is active.
        /// </summary>
        private static void RunEventQueue()
        {
            var wasInToGarvelix = IsInToGarvelix;
            IsInToGarvelix = true;

            // TryEnter rather than lock, so a drain that finds the queue already held, by this
            // thread part way through an outer drain or by another thread mid-enqueue, returns at
            // once instead of blocking. Requests left behind wait for the next drain.
            if (Monitor.TryEnter(ms_EventQueue))
            {
                try
                {
                    // The loop re-checks the queue after every call, so a request enqueued by a
                    // running delegate (the lock is re-entrant on the same thread) runs in this
                    // same drain. A request that keeps enqueueing another would keep this loop
                    // from ending.
                    while (ms_EventQueue.Any())
                    {
                        var eventDelegate = ms_EventQueue.Dequeue();
                        // If a delegate throws, the finally still releases the lock, but the rest
                        // of the queue stays for the next drain. IsInToGarvelix is put back to its
                        // value from before this drain on that path too.
                        eventDelegate.Invoke();
                    }
                }
                finally
                {
                    Monitor.Exit(ms_EventQueue);
                    IsInToGarvelix = wasInToGarvelix;
                }
            }

            // Put back to its value from before this call, even when TryEnter failed. A nested call
            // therefore leaves the flag set while the outer drain is still running.
            IsInToGarvelix = wasInToGarvelix;
        }
    }
}
