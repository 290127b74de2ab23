/*
 * Defines FromGarvelix, a sequential-layout object that starts with its own marshalled size and a
 * start marker, holds one delegate per incoming notification, and ends with an end marker, so it
 * can be marshalled as a flat block whose delegate fields become unmanaged function pointers.
 * Apart from the four ArrayManager entries, each delegate is an anonymous method that calls
 * EnterFrom, hands its arguments either to a static ms_ handler through ?.Invoke or to a static
 * ApiManager method, and then calls ExitFrom. Parameters named var... are turned into string
 * arrays through ArrayManager.GetStringArray before being handed on. Field initializers cannot
 * reference the instance, so every member these callbacks reach is static and shared by all
 * FromGarvelix objects. The field order is the layout: adding, removing or moving a field shifts
 * the offset of every field after it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Garvelix3D = Garvelix.Services.Api;

namespace Garvelix.Services.Api
{
	public static partial class ApiManager
	{
		/// <summary>
		/// The data directly passed from Garvelix explicitly to the Engine.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		public class FromGarvelix
		{
			/// <summary>
			/// Marshal.SizeOf measures the unmanaged layout, not the managed object. Each delegate
			/// field counts as one pointer and Pack = 4 caps alignment at 4 bytes. In a 64-bit
			/// process the total is 4 for this int, plus 4 for the start marker, plus 8 per
			/// delegate, plus 4 for the end marker; in a 32-bit process each delegate adds 4
			/// instead. Declared first, the size sits at offset 0 of the block.
			/// </summary>
			public int m_Size = Marshal.SizeOf(typeof(FromGarvelix));
			
			/// <summary>
			/// Declared second, so it sits at offset 4, right after the size. m_EndMarker is the
			/// last field, so both ends of the block hold known constants that can be compared
			/// after marshalling. The two constants hold the same four bytes in opposite order.
			/// </summary>
			public uint m_StartMarker = 0xAABBCCDD;

			// Basic functionality
			
			public InitStringArrayDelegate m_InitStringArray = ArrayManager.InitStringArray;
			/// <summary>
			/// The four array entries are method groups bound straight to ArrayManager. They are
			/// the only delegates in this class that run without the EnterFrom/ExitFrom bracket, so
			/// whatever EnterFrom sets up is not in place while they run.
			/// </summary>
			public SetStringArrayItemDelegate m_SetStringArrayItem = ArrayManager.SetStringArrayItem;
			/// <summary>
			/// The int array pair mirrors the string pair. No handler in this class converts an int
			/// array; every var... parameter below goes through GetStringArray.
			/// </summary>
			public InitIntArrayDelegate m_InitIntArray = ArrayManager.InitIntArray;
			public SetIntArrayItemDelegate m_SetIntArrayItem = ArrayManager.SetIntArrayItem;

			/// <summary>
			/// Initialisation runs ApiManager_OnInitialise before it raises ms_OnInitialise, so
			/// subscribers are called only after ApiManager's own step has returned. Swapping the
			/// two lines would reach subscribers before that step has run.
			/// </summary>
			public OnInitialiseDelegate m_OnInitialise = delegate
			                                             {
															// Every wrapper opens with EnterFrom and closes with
															// ExitFrom in straight-line code with no
															// try/finally, so ExitFrom runs only when everything
															// between them returns normally. A new entry should
															// keep the same pairing around its body.
															EnterFrom();
			                                             	ApiManager_OnInitialise();
			                                             	// ?.Invoke reads the static delegate once and skips
			                                             	// the call when nothing is subscribed, so a missing
			                                             	// subscriber is a silent no-op rather than a
			                                             	// NullReferenceException. EnterFrom and ExitFrom
			                                             	// still run either way.
			                                             	ms_OnInitialise?.Invoke();
			                                             	ExitFrom();
			                                             };
			/// <summary>
			/// Post-initialisation has no ApiManager_ step of its own. fileName goes to
			/// ms_OnPostInitialise exactly as received; null or empty values are not checked here.
			/// </summary>
			public OnPostInitialiseDelegate m_OnPostInitialise = delegate(string fileName)
			                                                     {
																	EnterFrom();
			                                                     	ms_OnPostInitialise?.Invoke(fileName);
			                                                     	ExitFrom();
			                                                     };
			
			/// <summary>
			/// Exit reverses the initialise order. Subscribers of ms_OnExit run first and
			/// ApiManager_OnExit runs last, so every subscriber is called before ApiManager's exit
			/// step.
			/// </summary>
			public OnExitDelegate m_OnExit = delegate
			                                 {
												EnterFrom();
			                                 	ms_OnExit?.Invoke();
												// Moving this call above the Invoke would run
												// ApiManager's exit step before the subscribers,
												// which is the opposite of the order initialisation
												// uses.
												ApiManager_OnExit();
												ExitFrom();
			                                 };
		
			/// <summary>
			/// Tick follows the initialise order, ApiManager_OnTick before ms_OnTick, so on each
			/// call subscribers run after ApiManager's per-tick step for that same call.
			/// </summary>
			public OnTickDelegate m_OnTick = delegate
			                                 {
												EnterFrom();
			                                 	ApiManager_OnTick();
			                                 	ms_OnTick?.Invoke();
			                                 	ExitFrom();
			                                 };
			
			/// <summary>
			/// A separate tick entry that has only a subscriber step and no ApiManager_ call. It is
			/// independent of m_OnTick, and neither of the two calls the other.
			/// </summary>
			public OnTickDispatcherDelegate m_OnTickDispatcher = delegate
			                                                     {
																	EnterFrom();
			                                                     	ms_OnTickDispatcher?.Invoke();
			                                                     	ExitFrom();
			                                                     };

			/// <summary>
			/// Only raises ms_OnRequestExit. Unlike m_OnExit, it does not call ApiManager_OnExit,
			/// so nothing is torn down on this path.
			/// </summary>
			public OnRequestExitDelegate m_OnRequestExit = delegate
			                                               {
																EnterFrom();
																ms_OnRequestExit?.Invoke();
																ExitFrom();
			                                               };

			/// <summary>
			/// Raw input text is forwarded unchanged to ms_OnInput.
			/// </summary>
			public OnInputDelegate m_OnInput = delegate(string input)
			                                   {
													// This is the only entry that passes true to
													// EnterFrom and ExitFrom. Both calls use the same
													// argument, keeping the matched pairing that every
													// other wrapper keeps with no argument.
													EnterFrom(true);
			                                   		ms_OnInput?.Invoke(input);
													ExitFrom(true);
			                                   };
			
			
			/// <summary>
			/// The texture ID is passed through as a string with no lookup here. Any meaning of an
			/// empty ID belongs to the ms_SetEmptyTextureID subscriber.
			/// </summary>
			public SetEmptyTextureIDDelegate m_SetEmptyTextureID = delegate(string textureID)
			                                                       {
																		EnterFrom();
			                                                       	ms_SetEmptyTextureID?.Invoke(textureID);
			                                                       	ExitFrom();
			                                                       };
			
			/// <summary>
			/// The seven arguments reach ms_SetTextureData in the order they arrive.
			/// </summary>
			public SetTextureDataDelegate m_SetTextureData = delegate(string textureID, Garvelix3D.TextureFormat format, int width, int height, IntPtr pData, bool isColour, uint colour)
			                                                 {
																EnterFrom();
			                                                 	// pData is forwarded as a raw IntPtr; this wrapper
			                                                 	// neither reads nor copies the memory behind it.
			                                                 	// width, height, format, isColour and colour are
			                                                 	// likewise forwarded untouched.
			                                                 	ms_SetTextureData?.Invoke(textureID, format, width, height, pData, isColour, colour);
			                                                 	ExitFrom();
			                                                 }; 
			
			/// <summary>
			/// All six error fields, including fileName and line, pass through without checks or
			/// formatting.
			/// </summary>
			public OnErrorDelegate m_OnError = delegate(string message, Garvelix3D.ErrorID errorID, string userString, string fileName, int line, string developerString)
			                                   {								
													EnterFrom();
													// Errors use the same ?.Invoke path as other
													// notifications, so an error with no ms_OnError
													// subscriber is dropped silently.
													ms_OnError?.Invoke(message, errorID, userString, fileName, line, developerString);
													ExitFrom();
			                                   };
			
			
			/// <summary>
			/// The wrapper keeps no copy of isLowMemory. A subscriber that needs the last reported
			/// state has to store it itself.
			/// </summary>
			public OnMemoryChangedDelegate m_OnMemoryChangedD = delegate(bool isLowMemory)
			                                                    {
																	EnterFrom();
			                                                    	ms_OnMemoryChanged?.Invoke(isLowMemory);
			                                                    	ExitFrom();
			                                                    };
			
			// State functionality
			public OnVideoFormatChangedDelegate m_OnVideoFormatChanged = delegate(int formatID, uint codecGuid, bool isWatermarked)
			                                                             {
																			// formatID, codecGuid and isWatermarked pass through
																			// untouched. codecGuid is a uint here, so no Guid
																			// conversion takes place.
																			EnterFrom();
			                                                             	ms_OnVideoFormatChanged?.Invoke(formatID, codecGuid, isWatermarked);
			                                                             	ExitFrom();
			                                                             };
			/// <summary>
			/// From this entry on, many wrappers call a static ApiManager method such as
			/// OnTestModeChanged directly instead of a nullable ms_ delegate. Such calls have no
			/// null check and always run inside the bracket.
			/// </summary>
			public OnTestModeChangedDelegate m_OnTestModeChanged = delegate(bool isTestMode)
			                                                       {
																		EnterFrom();
			                                                       	OnTestModeChanged(isTestMode);
			                                                       	ExitFrom();
			                                                       };
			
			/// <summary>
			/// Same direct-call shape as test mode; isValidating goes to OnIsValidatingChanged
			/// unchanged.
			/// </summary>
			public OnIsValidatingChangedDelegate m_OnIsValidatingChanged = delegate(bool isValidating)
			                                                               {
																				EnterFrom();
			                                                               	OnIsValidatingChanged(isValidating);
			                                                               	ExitFrom();
			                                                               };
			
			/// <summary>
			/// The posed, snapping and lit-mode entries below each forward a single flag to the
			/// matching ApiManager method.
			/// </summary>
			public OnPosedChangedDelegate m_OnPosedChanged = delegate(bool isPosed)
			                                                 {
																EnterFrom();
			                                                 	OnPosedChanged(isPosed);
			                                                 	ExitFrom();
			                                                 };
			
			public OnSnappingChangedDelegate m_OnSnappingChanged = delegate(bool isSnapping)
			                                                       {
																		EnterFrom();
			                                                       	OnSnappingChanged(isSnapping);
			                                                       	ExitFrom();
			                                                       };
			
			public OnLitModeChangedDelegate m_OnLitModeChanged = delegate(bool isLitMode)
			                                                     {
																	EnterFrom();
			                                                     	OnLitModeChanged(isLitMode);
			                                                     	ExitFrom();
			                                                     };
			
			/// <summary>
			/// Four bools forwarded in declaration order. Because every argument is a bool,
			/// swapping two of them would still compile, so the order here must match
			/// OnVisibilityChanged's parameters.
			/// </summary>
			public OnVisibilityChangedDelegate m_OnVisibilityChanged = delegate(bool areCamerasVisible, bool areLightsVisible, bool areEffectsVisible, bool areInvisibleVisible)
			                                                           {
																			EnterFrom();
			                                                           	OnVisibilityChanged(areCamerasVisible, areLightsVisible, areEffectsVisible, areInvisibleVisible);
			                                                           	ExitFrom();
			                                                           };
			
			/// <summary>
			/// Two bools again; isDirectorLocked comes first and isRotationLocked second, matching
			/// the call below.
			/// </summary>
			public OnDirectorDrivingChangedDelegate m_OnDirectorDrivingChanged = delegate(bool isDirectorLocked, bool isRotationLocked)
			                                                                     {
																					EnterFrom();
			                                                                     	OnDirectorDrivingChanged(isDirectorLocked, isRotationLocked);
			                                                                     	ExitFrom();
			                                                                     };
			
			
			/// <summary>
			/// fileName and hasChanges reach OnSetChanged together, so a single call reports both
			/// which set changed and whether it now has changes.
			/// </summary>
			public OnSetChangedDelegate m_OnSetChanged = delegate(string fileName, bool hasChanges)
			                                             {
															EnterFrom();
			                                             	OnSetChanged(fileName, hasChanges);
			                                             	ExitFrom();
			                                             };
			
			/// <summary>
			/// Saving, saved, loading and loaded arrive as separate entries. Nothing here pairs
			/// them, so OnSetSaved runs even if no OnSetSaving came before it.
			/// </summary>
			public OnSetSavingDelegate m_OnSetSaving = delegate(string fileName)
			                                           {
															EnterFrom();
			                                           	OnSetSaving(fileName);
			                                           	ExitFrom();
			                                           };
			
			/// <summary>
			/// success is forwarded as received; a failed save still goes through OnSetSaved, with
			/// false.
			/// </summary>
			public OnSetSavedDelegate m_OnSetSaved = delegate(string fileName, bool success)
			                                         {
															EnterFrom();
			                                         	OnSetSaved(fileName, success);
			                                         	ExitFrom();
			                                         };
			
			public OnSetLoadingDelegate m_OnSetLoading = delegate(string fileName)
			                                             {
															EnterFrom();
			                                             	OnSetLoading(fileName);
			                                             	ExitFrom();
			                                             };
			
			/// <summary>
			/// Loaded is the only set entry that carries an array handle.
			/// </summary>
			public OnSetLoadedDelegate m_OnSetLoaded = delegate(string fileName, bool success, string varHistory)
			                                           {
															EnterFrom();
			                                           	// varHistory is converted by
			                                           	// ArrayManager.GetStringArray before OnSetLoaded
			                                           	// runs. The conversion happens inside the bracket
			                                           	// and whether success is true or false.
			                                           	OnSetLoaded(fileName, success, ArrayManager.GetStringArray(varHistory));
															ExitFrom();
			                                           };
			
			/// <summary>
			/// Button labels arrive as a var... string and are converted before ShowMessageBox is
			/// called.
			/// </summary>
			public ShowMessageBoxDelegate m_ShowMessageBox = delegate(string title, string message, string varButtonLabels, int defaultIndex, int cancelIndex)
			                                                {
																EnterFrom();
			                                                 	// defaultIndex and cancelIndex are not checked
			                                                 	// against the converted array. For example, three
			                                                 	// labels with cancelIndex 5 reach ShowMessageBox as
			                                                 	// 3 labels and 5.
			                                                 	ShowMessageBox(title, message, ArrayManager.GetStringArray(varButtonLabels), defaultIndex, cancelIndex);
			                                                 	ExitFrom();
			                                                };
			
			/// <summary>
			/// Only the file name is forwarded; the dialog is handled by ShowImportObjectDialog.
			/// </summary>
			public ShowImportObjectDialogDelegate m_ShowImportObjectDialog = delegate(string fileName)
			                                                                 {
																				EnterFrom();
			                                                                 	ShowImportObjectDialog(fileName);
			                                                                 	ExitFrom();
			                                                                 };
			
			// Recording
			public OnTransportStateChangedDelegate m_OnTransportStateChanged = delegate(Garvelix3D.RecordingTypeID currentState, Garvelix3D.RecordingTypeID targetState)
			                                                                   {
																					// currentState and targetState share the type
																					// RecordingTypeID, so swapping them would compile.
																					// Keep the order, current first, to match
																					// OnTransportStateChanged.
																					EnterFrom();
			                                                                   	OnTransportStateChanged(currentState, targetState);
			                                                                   	ExitFrom();
			                                                                   };
			
			public OnTransportTimeChangedDelegate m_OnTransportTimeChanged = delegate(int currentTime)
			                                                                 {
																				EnterFrom();
			                                                                 	// The current time is an int forwarded unchanged,
			                                                                 	// with no conversion of units here.
			                                                                 	OnTransportTimeChanged(currentTime);
			                                                                 	ExitFrom();
			                                                                 };
			
			/// <summary>
			/// Start and end times come through separate entries, so nothing here checks that start
			/// is at most end. For example, start 500 and end 100 are both forwarded as given.
			/// </summary>
			public OnTransportStartTimeChangedDelegate m_OnTransportStartTimeChanged = delegate(int start)
			                                                                           {
																							EnterFrom();
			                                                                           	OnTransportStartTimeChanged(start);
			                                                                           	ExitFrom();
			                                                                           };
			
			/// <summary>
			/// End time follows the same pattern as the start time above.
			/// </summary>
			public OnTransportEndTimeChangedDelegate m_OnTransportEndTimeChanged = delegate(int end)
			                                                                         {
																						EnterFrom();
			                                                                         	OnTransportEndTimeChanged(end);
			                                                                         	ExitFrom();
			                                                                         };
			
			// Render Layers
			
			public OnRenderLayerAddedDelegate m_OnRenderLayerAdded = delegate(string actorID, string id, int sortOrder)
			                                                         {
																		// sortOrder is forwarded as received; no ordering
																		// among layers is computed or kept here.
																		EnterFrom();
			                                                         	OnRenderLayerAdded(actorID, id, sortOrder);
			                                                         	ExitFrom();
			                                                         };
			
			public OnRenderLayerRemovedDelegate m_OnRenderLayerRemoved = delegate(string actorID)
			                                                             {
																			// Removal carries only actorID, and the layer's
																			// other data is not looked up here.
																			EnterFrom();
			                                                             	OnRenderLayerRemoved(actorID);
			                                                             	ExitFrom();
			                                                             };
			
			public OnRenderLayerLabelChangedDelegate m_OnRenderLayerLabelChanged = delegate(string actorID, string defaultLabel, string userLabel, bool isEditable)
			                                                                       {
																						// Both labels and the isEditable flag pass to
																						// OnRenderLayerLabelChanged in the same order as the
																						// actor label entry further down.
																						EnterFrom();
			                                                                       	OnRenderLayerLabelChanged(actorID, defaultLabel, userLabel, isEditable);
			                                                                       	ExitFrom();
			                                                                       };
			
			public OnRenderLayerVisibleChangedDelegate m_OnRenderLayerVisibleChanged = delegate(string actorID, bool isVisible)
			                                                                           {
																							// The visible, rendered and separate-shadows entries
																							// each pair actorID with one bool for the matching
																							// ApiManager method.
																							EnterFrom();
			                                                                           	OnRenderLayerVisibleChanged(actorID, isVisible);
			                                                                           	ExitFrom();
			                                                                           };
			
			public OnRenderLayerRenderedChangedDelegate m_OnRenderLayerRenderedChanged = delegate(string actorID, bool isRendered)
			                                                                             {
																							// isRendered is a separate flag from isVisible
																							// above; each arrives through its own entry.
																							EnterFrom();
			                                                                             	OnRenderLayerRenderedChanged(actorID, isRendered);
			                                                                             	ExitFrom();
			                                                                             };
			
			public OnRenderLayerSeparateShadowsChangedDelegate m_OnRenderLayerSeparateShadowsChanged = delegate(string actorID, bool separateShadows)
			                                                                                           {
																											// separateShadows goes to
																											// OnRenderLayerSeparateShadowsChanged unchanged.
																											EnterFrom();
			                                                                                           	OnRenderLayerSeparateShadowsChanged(actorID, separateShadows);
																										ExitFrom();
			                                                                                           };
			
			
			// Actors
			
			public OnActorSpawnedDelegate m_OnActorSpawned = delegate(string actorID, Garvelix3D.ActorTypeID typeID, int itemID)
			                                                 {
																// Spawn, initialise and delete arrive as three
																// separate entries. Nothing here enforces that
																// order, and each one only forwards what it
																// receives.
																EnterFrom();
			                                                 	// typeID and itemID are forwarded with actorID, so
			                                                 	// OnActorSpawned gets the type at spawn time without
			                                                 	// any lookup.
			                                                 	OnActorSpawned(actorID, typeID, itemID);
			                                                 	ExitFrom();
			                                                 };
			
			public OnActorInitialisedDelegate m_OnActorInitialised = delegate(string actorID)
			                                                         {
																		// Initialisation carries only actorID; it is a
																		// separate call that comes after any spawn
																		// notification for the same actor.
																		EnterFrom();
			                                                         	OnActorInitialised(actorID);
			                                                         	ExitFrom();
			                                                         };
			
			public OnActorDeletedDelegate m_OnActorDeleted = delegate(string actorID)
			                                                 {
																// Deletion carries only actorID; this wrapper does
																// not check that the actor was spawned.
																EnterFrom();
			                                                 	OnActorDeleted(actorID);
			                                                 	ExitFrom();
			                                                 };
			
			/// <summary>
			/// Unlike spawn, initialise and delete above, this entry and the actor-state entries
			/// after it go to ms_ delegates through ?.Invoke. With no subscriber, they are dropped.
			/// </summary>
			public OnActorLabelChangedDelegate m_OnActorLabelChanged = delegate(string actorID, string defaultLabel, string userLabel, bool isEditable)
			                                                           {
																			EnterFrom();
			                                                           	ms_OnActorLabelChanged?.Invoke(actorID, defaultLabel, userLabel, isEditable);
			                                                           	ExitFrom();
			                                                           };
			
			public OnActorChoosableStateChangedDelegate m_OnActorChoosableStateChanged = delegate(string actorID, bool isChoosable)
			                                                                             {
																							EnterFrom();
			                                                                             	// One bool per call; the actor's other states come
			                                                                             	// through their own entries.
			                                                                             	ms_OnActorChoosableStateChanged?.Invoke(actorID, isChoosable);
			                                                                             	ExitFrom();
			                                                                             };
			public OnActorClipboardStateChangedDelegate m_OnActorClipboardStateChanged = delegate(string actorID, bool canCut, bool canCopy, bool canDelete)
			                                                                             {
																							EnterFrom();
			                                                                             	// canCut, canCopy and canDelete are all bools in a
			                                                                             	// fixed order; keep it matching
			                                                                             	// ms_OnActorClipboardStateChanged.
			                                                                             	ms_OnActorClipboardStateChanged?.Invoke(actorID, canCut, canCopy, canDelete);
			                                                                             	ExitFrom();
																							
			                                                                             };
			
			public OnActorGroupStateChangedDelegate m_OnActorGroupStateChanged = delegate(string actorID, bool isGroupable, bool canGroup, bool canUngroup)
			                                                                     {
																					EnterFrom();
			                                                                     	// Three bools follow actorID: isGroupable, canGroup
			                                                                     	// and canUngroup, in that order.
			                                                                     	ms_OnActorGroupStateChanged?.Invoke(actorID, isGroupable, canGroup, canUngroup);
			                                                                     	ExitFrom();
			                                                                     };
			
			public OnActorLockStateChangedDelegate m_OnActorLockStateChanged = delegate(string actorID, bool isLockable, bool isLocked)
			                                                                   {
																					EnterFrom();
			                                                                   	// isLockable and isLocked arrive together, so a
			                                                                   	// subscriber sees both in one call.
			                                                                   	ms_OnActorLockStateChanged?.Invoke(actorID, isLockable, isLocked);
			                                                                   	ExitFrom();
			                                                                   };
			
			public OnActorRenderLayerChangedDelegate m_OnActorRenderLayerChanged = delegate(string actorID, string renderLayerID)
			                                                                       {
																						EnterFrom();
			                                                                       	// Both IDs are strings, so swapping actorID and
			                                                                       	// renderLayerID would compile silently.
			                                                                       	ms_OnActorRenderLayerChanged?.Invoke(actorID, renderLayerID);
			                                                                       	ExitFrom();
			                                                                       };
			
			public OnActorCanResetChangedDelegate m_OnActorCanResetChanged = delegate(string actorID, bool canReset)
			                                                                 {
																				EnterFrom();
			                                                                 	// canReset is forwarded alone for the given actor.
			                                                                 	ms_OnActorCanResetChanged?.Invoke(actorID, canReset);
			                                                                 	ExitFrom();
			                                                                 };
			
			/// <summary>
			/// A single chosen actor is wrapped in a one-element array and raised on the same
			/// ms_OnChosenActorsChangedEx as the multi-actor entry below, so subscribers handle one
			/// shape. For example, "A" becomes { "A" }.
			/// </summary>
			public OnChosenActorChangedDelegate m_OnChosenActorChanged = delegate(string actorID)
			                                                             {
																			EnterFrom();
			                                                             	// A null actorID becomes a one-element array that
			                                                             	// holds null, not an empty array.
			                                                             	ms_OnChosenActorsChangedEx?.Invoke(new string[] { actorID });
			                                                             	ExitFrom();
			                                                             };
			
			/// <summary>
			/// The multi-actor entry converts its var... handle with GetStringArray and raises the
			/// same event as the single-actor entry above.
			/// </summary>
			public OnChosenActorsChangedDelegate m_OnChosenActorsChanged = delegate(string varActorIDs)
			                                                               {
																				EnterFrom();
			                                                               	// Both chosen-actor paths end here, so a subscriber
			                                                               	// cannot tell which entry raised the event.
			                                                               	ms_OnChosenActorsChangedEx?.Invoke(ArrayManager.GetStringArray(varActorIDs));
			                                                               	ExitFrom();
			                                                               };
			
			/// <summary>
			/// Four floats follow actorID: movementSpeed, rotationSpeed, accelTime, gravityScale.
			/// Since all are floats, reordering would compile, so the order must match the ms_
			/// handler.
			/// </summary>
			public OnActorDrivingChangedDelegate m_OnActorDrivingChanged = delegate(string actorID, float movementSpeed, float rotationSpeed, float accelTime, float gravityScale)
			                                                               {
																				EnterFrom();
			                                                               	ms_OnActorDrivingChanged?.Invoke(actorID, movementSpeed, rotationSpeed, accelTime, gravityScale);
			                                                               	ExitFrom();
			                                                               };
			
			/// <summary>
			/// The two favourite flags are forwarded together for one actor.
			/// </summary>
			public OnActorFavouritesChangedDelegate m_OnActorFavouritesChanged = delegate(string actorID, bool canSaveFavourite, bool canApplyFavourite)
			                                                                     {
																					EnterFrom();
			                                                                     	ms_OnActorFavouritesChanged?.Invoke(actorID, canSaveFavourite, canApplyFavourite);
			                                                                     	ExitFrom();
			                                                                     };
			
			/// <summary>
			/// The group's children arrive as a var... handle and are converted before subscribers
			/// see them.
			/// </summary>
			public OnGroupStateChangedDelegate m_OnGroupStateChanged = delegate(string actorID, bool isPermanent, string varChildrenIDs)
			                                                           {
																			EnterFrom();
			                                                           	// The converted children array is passed to
			                                                           	// ms_OnGroupStateChangedEx alongside isPermanent.
			                                                           	ms_OnGroupStateChangedEx?.Invoke(actorID, isPermanent, ArrayManager.GetStringArray(varChildrenIDs));
			                                                           	ExitFrom();
			                                                           };
			
			/// <summary>
			/// initialID and activeID are both strings and are forwarded in that order.
			/// </summary>
			public OnCameraTrackChangedDelegate m_OnCameraTrackChanged = delegate(string initialID, string activeID)
			                                                             {
																			EnterFrom();
			                                                             	ms_OnCameraTrackChanged?.Invoke(initialID, activeID);
			                                                             	ExitFrom();
			                                                             };
			
			/// <summary>
			/// The camera's texture ID comes with width and height, forwarded as received.
			/// </summary>
			public OnCameraTextureChangedDelegate m_OnCameraTextureChanged = delegate(string cameraID, string textureID, int width, int height)
			                                                                 {
																				EnterFrom();
			                                                                 	ms_OnCameraTextureChanged?.Invoke(cameraID, textureID, width, height);
			                                                                 	ExitFrom();
			                                                                 };
			
			/// <summary>
			/// roll is an int here, so a subscriber gets whole units only.
			/// </summary>
			public OnCameraRollChangedDelegate m_OnCameraRollChanged = delegate(string cameraID, int roll)
			                                                           {
																			EnterFrom();
			                                                           	ms_OnCameraRollChanged?.Invoke(cameraID, roll);
			                                                           	ExitFrom();
			                                                           };
			
			/// <summary>
			/// The character entries below mostly follow the same ms_ pattern; the anim-set and
			/// item-attached entries call ApiManager methods directly.
			/// </summary>
			public OnCharacterInitialTalkingChangedDelegate m_OnCharacterInitialTalkingChanged = delegate(string actorID, bool isTalking)
			                                                                                     {
																									EnterFrom();
			                                                                                     	ms_OnCharacterInitialTalkingChanged?.Invoke(actorID, isTalking);
			                                                                                     	ExitFrom();
			                                                                                     };
			
			/// <summary>
			/// x comes before y and both are floats, so swapping them would compile; keep the order
			/// matching the handler.
			/// </summary>
			public OnCharacterEyePositionChangedDelegate m_OnCharacterEyePositionChanged = delegate(string actorID, float x, float y)
			                                                                               {
																							EnterFrom();
			                                                                               	ms_OnCharacterEyePositionChanged?.Invoke(actorID, x, y);
			                                                                               	ExitFrom();
			                                                                               };
			
			/// <summary>
			/// Eye size is one float per call.
			/// </summary>
			public OnCharacterEyeSizeChangedDelegate m_OnCharacterEyeSizeChanged = delegate(string actorID, float size)
			                                                                       {
																						EnterFrom();
			                                                                       	ms_OnCharacterEyeSizeChanged?.Invoke(actorID, size);
			                                                                       	ExitFrom();
			                                                                       };
			
			/// <summary>
			/// Head position uses the same x-then-y float order as eye position above.
			/// </summary>
			public OnCharacterHeadPositionChangedDelegate m_OnCharacterHeadPositionChanged = delegate(string actorID, float x, float y)
			                                                                                 {
																								EnterFrom();
			                                                                                 	ms_OnCharacterHeadPositionChanged?.Invoke(actorID, x, y);
			                                                                                 	ExitFrom();
			                                                                                 };
			
			/// <summary>
			/// Head speed is one float per call.
			/// </summary>
			public OnCharacterHeadSpeedChangedDelegate m_OnCharacterHeadSpeedChanged = delegate(string actorID, float speed)
			                                                                           {
																							EnterFrom();
			                                                                           	ms_OnCharacterHeadSpeedChanged?.Invoke(actorID, speed);
			                                                                           	ExitFrom();
			                                                                           };
			
			/// <summary>
			/// The head lock flag is forwarded alone.
			/// </summary>
			public OnCharacterHeadIsLockedChangedDelegate m_OnCharacterHeadIsLockedChanged = delegate(string actorID, bool isLocked)
			                                                                                 {
																								EnterFrom();
			                                                                                 	ms_OnCharacterHeadIsLockedChanged?.Invoke(actorID, isLocked);
			                                                                                 	ExitFrom();
			                                                                                 };
			
			/// <summary>
			/// Three ints follow actorID: initialMoodID, initialStateID, currentAnimID. Because all
			/// are ints, keep their order matching the handler.
			/// </summary>
			public OnCharacterAnimationStateChangedDelegate m_OnCharacterAnimationStateChanged = delegate(string actorID, int initialMoodID, int initialStateID, int currentAnimID)
			                                                                                     {
																									EnterFrom();
			                                                                                     	ms_OnCharacterAnimationStateChanged?.Invoke(actorID, initialMoodID, initialStateID, currentAnimID);
			                                                                                     	ExitFrom();
			                                                                                     };
			
			/// <summary>
			/// index and actionID travel together; the index is not checked here.
			/// </summary>
			public OnCharacterActionStateChangedDelegate m_OnCharacterActionStateChanged = delegate(string actorID, int index, string actionID)
			                                                                               {
																							EnterFrom();
			                                                                               	ms_OnCharacterActionStateChanged?.Invoke(actorID, index, actionID);
			                                                                               	ExitFrom();
			                                                                               };
			
			/// <summary>
			/// dialogueTrackID and isTalking are forwarded with the actor.
			/// </summary>
			public OnCharacterDialogueChangedDelegate m_OnCharacterDialogueChanged = delegate(string actorID, string dialogueTrackID, bool isTalking)
			                                                                         {
																						EnterFrom();
			                                                                         	ms_OnCharacterDialogueChanged?.Invoke(actorID, dialogueTrackID, isTalking);
			                                                                         	ExitFrom();
			                                                                         };
			
			/// <summary>
			/// locomotionMode is an enum value passed through with isOnTheSpot.
			/// </summary>
			public OnCharacterLocomotionChangedDelegate m_OnCharacterLocomotionChanged = delegate(string actorID, Garvelix3D.LocomotionMode locomotionMode, bool isOnTheSpot)
			                                                                             {
																							EnterFrom();
			                                                                             	ms_OnCharacterLocomotionChanged?.Invoke(actorID, locomotionMode, isOnTheSpot);
			                                                                             	ExitFrom();
			                                                                             };
			
			/// <summary>
			/// Anim IDs arrive as a var... handle and are converted before
			/// OnCharacterAnimSetChanged is called directly, with no null check on the target.
			/// </summary>
			public OnCharacterAnimSetChangedDelegate m_OnCharacterAnimSetChanged = delegate(string actorID, string varAnimIDs)
			                                                                       {
			                                                                       		EnterFrom();
			                                                                       		// The conversion runs inside the bracket, before the
			                                                                       		// handler.
			                                                                       		OnCharacterAnimSetChanged(actorID, ArrayManager.GetStringArray(varAnimIDs));
			                                                                       		ExitFrom();
			                                                                       };
			
			/// <summary>
			/// categoryID and characterID go to OnCharacterItemAttached in the order received.
			/// </summary>
			public OnCharacterItemAttachedDelegate m_OnCharacterItemAttached = delegate(string actorID, int categoryID, string characterID)
			                                                                   {
																					EnterFrom();
			                                                                   	OnCharacterItemAttached(actorID, categoryID, characterID);
			                                                                   	ExitFrom();
			                                                                   };
			
			// Tracks

			
			public OnTrackSpawnedDelegate m_OnTrackSpawned = delegate(string actorID, string trackID, Garvelix3D.TrackTypeID typeID, string groupLabel, bool isDurational, bool isReorderable, bool isOverlapping)
			                                               {
																// Three bools follow groupLabel: isDurational,
																// isReorderable, isOverlapping. Swapping any two of
																// them would compile, so keep this order.
																EnterFrom();
			                                               	OnTrackSpawned(actorID, trackID, typeID, groupLabel, isDurational, isReorderable, isOverlapping);
			                                               	ExitFrom();
			                                               };
			
			public OnTrackDeletedDelegate m_OnTrackDeleted = delegate(string trackID)
			                                               {
																// Track deletion carries only trackID.
																EnterFrom();
			                                               	OnTrackDeleted(trackID);
			                                               	ExitFrom();
			                                               };
			
			/// <summary>
			/// colour is a uint forwarded untouched, together with the label, visibility and
			/// isDefault flag.
			/// </summary>
			public OnTrackStateChangedDelegate m_OnTrackStateChanged = delegate(string trackID, string label, bool isVisible, uint colour, bool isDefault)
			                                                        	{
			                                                        		EnterFrom();
			                                                        		OnTrackStateChanged(trackID, label, isVisible, colour, isDefault);
			                                                        		ExitFrom();
			                                                        	};

			/// <summary>
			/// isEffect is the only sound-track state forwarded here.
			/// </summary>
			public OnSoundTrackStateChangedDelegate m_OnSoundTrackStateChanged = delegate(string trackID, bool isEffect)
			                                                        	{
			                                                        		EnterFrom();
			                                                        		OnSoundTrackStateChanged(trackID, isEffect);
			                                                        		ExitFrom();
			                                                        	};
			
			
			/// <summary>
			/// The added and removed sound entries both take (trackID, soundID) and call different
			/// ApiManager methods; the two bodies must not be swapped.
			/// </summary>
			public OnSoundTrackSoundAddedDelegate m_OnSoundTrackSoundAdded = delegate(string trackID, string soundID)
			                                                                 	{
			                                                                 		EnterFrom();
			                                                                 		OnSoundTrackSoundAdded(trackID, soundID);
																					ExitFrom();
			                                                                 	};
			
			public OnSoundTrackSoundRemovedDelegate m_OnSoundTrackSoundRemovedChanged = delegate(string trackID, string soundID)
			                                                                            {
			                                                                            	// Removal calls OnSoundTrackSoundRemoved with the
			                                                                            	// same two strings.
			                                                                            	EnterFrom();
			                                                                            	OnSoundTrackSoundRemoved(trackID, soundID);
																							ExitFrom();
			                                                                            };
			
			// Blocks
			
			public OnBlockSpawnedDelegate m_OnBlockSpawned = delegate(string trackID, string blockID)
			                                               {
																// A block spawn names its track first and then the
																// block ID.
																EnterFrom();
			                                               	OnBlockSpawned(trackID, blockID);
			                                               	ExitFrom();
			                                               };
			
			public OnBlockDeletedDelegate m_OnBlockDeleted = delegate(string blockID)
			                                                 {
																// Block deletion carries only blockID.
																EnterFrom();
			                                                 	OnBlockDeleted(blockID);
			                                                 	ExitFrom();
			                                                 };
			
			public OnBlockTimeChangedDelegate m_OnBlockTimeChanged = delegate(string blockID, int time, int duration, int desiredDuration)
			                                                         {
																		// Three ints follow blockID: time, duration,
																		// desiredDuration. duration and desiredDuration may
																		// differ; both are forwarded unchanged.
																		EnterFrom();
			                                                         	OnBlockTimeChanged(blockID, time, duration, desiredDuration);
			                                                         	ExitFrom();
			                                                         };
			
			public OnBlockStateChangedDelegate m_OnBlockStateChanged = delegate(string blockID, Garvelix3D.BlockTypeID typeID, string label, bool isVisible, uint colour, bool isFixAvailable)
			                                                         {
			                                                         	// typeID, label, isVisible, colour and
			                                                         	// isFixAvailable go through in this order.
			                                                         	EnterFrom();
			                                                         	OnBlockStateChanged(blockID, typeID, label, isVisible, colour, isFixAvailable);
			                                                         	ExitFrom();
			                                                         };
			
			// Properties

			
			public OnBoolPropertySpawnedDelegate m_OnBoolPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, bool value, bool defaultValue)
			                                                             {
																			// Property spawn entries call ApiManager methods
																			// directly. hasValue and hasDefaultValue travel with
																			// the values themselves; the wrapper forwards value
																			// and defaultValue even when those flags are false.
																			EnterFrom();
			                                                             	OnBoolPropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, value, defaultValue);
			                                                             	ExitFrom();
			                                                             };
			
			public OnChoicePropertySpawnedDelegate m_OnChoicePropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string varChoices, int selectedIndex, int defaultSelectedIndex)
			                                                                 {
																				// Choices arrive as a var... handle and are
																				// converted inside the bracket.
																				EnterFrom();
			                                                                 	// selectedIndex and defaultSelectedIndex are not
			                                                                 	// checked against the converted array's length.
			                                                                 	OnChoicePropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, ArrayManager.GetStringArray(varChoices), selectedIndex, defaultSelectedIndex);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnColourPropertySpawnedDelegate m_OnColourPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, uint value, uint defaultValue)
			                                                                 {
																				// Colour values are uints forwarded as received.
																				EnterFrom();
			                                                                 	OnColourPropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, value, defaultValue);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnFloatPropertySpawnedDelegate m_OnFloatPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, float min, float max, float value, float defaultValue, float metricUnit0, float metricUnit1, string metric)
			                                                               {
																				// Nothing here clamps value into [min, max]. For
																				// example, min 0, max 1 and value 5 reach
																				// OnFloatPropertySpawned as 0, 1 and 5.
																				EnterFrom();
			                                                               	// Fourteen arguments, eight of them floats in a row;
			                                                               	// the order min, max, value, defaultValue,
			                                                               	// metricUnit0, metricUnit1 must match the handler,
			                                                               	// because a swap would compile.
			                                                               	OnFloatPropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, min, max, value, defaultValue, metricUnit0, metricUnit1, metric);
			                                                               	ExitFrom();
			                                                               };
			
			public OnRenderLayerPropertySpawnedDelegate m_OnRenderLayerPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string layerID, string defaultID)
			                                                                               {
																								// layerID and defaultID are forwarded as strings,
																								// with no check that the layer exists.
																								EnterFrom();
			                                                                               	OnRenderLayerPropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, layerID, defaultID);
			                                                                               	ExitFrom();
			                                                                               };
			
			public OnSoundPropertySpawnedDelegate m_OnSoundPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string soundID, string defaultSoundID)
			                                                                 {
																				// soundID and defaultSoundID pass through as
																				// strings.
																				EnterFrom();
			                                                                 	OnSoundPropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, soundID, defaultSoundID);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnStringPropertySpawnedDelegate m_OnStringPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string value, string defaultValue)
			                                                                 {
																				// String value and default are forwarded as given,
																				// including null.
																				EnterFrom();
			                                                                 	OnStringPropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, value, defaultValue);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnTexturePropertySpawnedDelegate m_OnTexturePropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, string textureID, string defaultTextureID)
			                                                                   {
																					// textureID and defaultTextureID pass through as
																					// strings.
																					EnterFrom();
			                                                                   	OnTexturePropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, textureID, defaultTextureID);
			                                                                   	ExitFrom();
			                                                                   };
			
			public OnTimePropertySpawnedDelegate m_OnTimePropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, int value, int defaultValue)
			                                                               {
																				// Time values are ints forwarded unchanged.
																				EnterFrom();
			                                                               	OnTimePropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, value, defaultValue);
			                                                               	ExitFrom();
			                                                               };
			
			public OnVectorPropertySpawnedDelegate m_OnVectorPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, float minX, float maxX, float valueX, float defaultValueX, float minY, float maxY, float valueY, float defaultValueY, float minZ, float maxZ, float valueZ, float defaultValueZ)
			                                                                 {
																				// The twelve floats are grouped per axis, each as
																				// min, max, value and default for X, then Y, then Z.
																				EnterFrom();
			                                                                 	// Keep this argument order aligned with
			                                                                 	// OnVectorPropertySpawned; all twelve are floats, so
			                                                                 	// any shuffle would compile silently.
			                                                                 	OnVectorPropertySpawned(actorID, propertyID, typeID, label, groupLabel, hasValue, hasDefaultValue, minX, maxX, valueX, defaultValueX, minY, maxY, valueY, defaultValueY, minZ, maxZ, valueZ, defaultValueZ);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnVoidPropertySpawnedDelegate m_OnVoidPropertySpawned = delegate(string actorID, string propertyID, Garvelix3D.PropertyTypeID typeID, string label, string groupLabel)
			                                                               {
																				// The void property entry carries no value, only
																				// identity and labels.
																				EnterFrom();
			                                                               	OnVoidPropertySpawned(actorID, propertyID, typeID, label, groupLabel);
			                                                               	ExitFrom();
			                                                               };
			
			public OnPropertyDeletedDelegate m_OnPropertyDeleted = delegate(string propertyID)
			                                                       {
																		// Deletion carries only propertyID.
																		EnterFrom();
			                                                       	OnPropertyDeleted(propertyID);
			                                                       	ExitFrom();
			                                                       };
			
			public OnPropertyStateChangedDelegate m_OnPropertyStateChanged = delegate(string propertyID, bool isVisible, bool isEnabled, bool isReadOnly, bool isAnimatable)
			                                                                 {
																				// Four bools in a fixed order: isVisible, isEnabled,
																				// isReadOnly, isAnimatable.
																				EnterFrom();
			                                                                 	OnPropertyStateChanged(propertyID, isVisible, isEnabled, isReadOnly, isAnimatable);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnPropertyAnimationChangedDelegate m_OnPropertyAnimationChanged = delegate(string propertyID, bool isAnimated, string initialPropertyID)
			                                                                         {
																						// initialPropertyID comes alongside isAnimated for
																						// the same property.
																						EnterFrom();
			                                                                         	OnPropertyAnimationChanged(propertyID, isAnimated, initialPropertyID);
			                                                                         	ExitFrom();
			                                                                         };
			
			public OnBoolPropertyChangedDelegate m_OnBoolPropertyChanged = delegate(string propertyID, bool hasValue, bool value)
			                                                               {
																				// Property change entries go to ms_ delegates
																				// through ?.Invoke, unlike the spawn, delete, state
																				// and animation entries above, which call ApiManager
																				// methods directly. With no subscriber, a change is
																				// dropped.
																				EnterFrom();
			                                                               	ms_OnBoolPropertyChanged?.Invoke(propertyID, hasValue, value);
			                                                               	ExitFrom();
			                                                               };
			
			public OnChoicePropertyChangedDelegate m_OnChoicePropertyChanged = delegate(string propertyID, bool hasValue, int selectedIndex)
			                                                                   {
																					EnterFrom();
			                                                                   	// The index is forwarded without a range check.
			                                                                   	ms_OnChoicePropertyChanged?.Invoke(propertyID, hasValue, selectedIndex);
			                                                                   	ExitFrom();
			                                                                   };
			
			public OnColourPropertyChangedDelegate m_OnColourPropertyChanged = delegate(string propertyID, bool hasValue, uint selectedIndex)
			                                                                   {
																					EnterFrom();
			                                                                   	// The third argument is a uint colour value
			                                                                   	// forwarded unchanged.
			                                                                   	ms_OnColourPropertyChanged?.Invoke(propertyID, hasValue, selectedIndex);
			                                                                   	ExitFrom();
			                                                                   };
			
			public OnFloatPropertyChangedDelegate m_OnFloatPropertyChanged = delegate(string propertyID, bool hasValue, float value)
			                                                                 {
																				EnterFrom();
			                                                                 	// The float value is not clamped here.
			                                                                 	ms_OnFloatPropertyChanged?.Invoke(propertyID, hasValue, value);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnRenderLayerPropertyChangedDelegate m_OnRenderLayerPropertyChanged = delegate(string propertyID, bool hasValue, string layerID)
			                                                                             {
																							EnterFrom();
			                                                                             	// layerID is forwarded as a string.
			                                                                             	ms_OnRenderLayerPropertyChanged?.Invoke(propertyID, hasValue, layerID);
			                                                                             	ExitFrom();
			                                                                             };
			
			public OnSoundPropertyChangedDelegate m_OnSoundPropertyChanged = delegate(string propertyID, bool hasValue, string value)
			                                                                 {
																				EnterFrom();
			                                                                 	// The sound value is a string ID.
			                                                                 	ms_OnSoundPropertyChanged?.Invoke(propertyID, hasValue, value);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnStringPropertyChangedDelegate m_OnStringPropertyChanged = delegate(string propertyID, bool hasValue, string value)
			                                                                 {
																				EnterFrom();
			                                                                 	// The string value is forwarded as given.
			                                                                 	ms_OnStringPropertyChanged?.Invoke(propertyID, hasValue, value);
			                                                                 	ExitFrom();
			                                                                 };
			
			public OnTexturePropertyChangedDelegate m_OnTexturePropertyChanged = delegate(string propertyID, bool hasValue, string value)
			                                                                   {
																					EnterFrom();
			                                                                   	// The texture value is a string ID.
			                                                                   	ms_OnTexturePropertyChanged?.Invoke(propertyID, hasValue, value);
			                                                                   	ExitFrom();
			                                                                   };
			
			public OnTimePropertyChangedDelegate m_OnTimePropertyChanged = delegate(string propertyID, bool hasValue, int value)
			                                                               {
																				EnterFrom();
			                                                               	// The time value is an int, forwarded unchanged.
			                                                               	ms_OnTimePropertyChanged?.Invoke(propertyID, hasValue, value);
			                                                               	ExitFrom();
			                                                               };
			
			public OnVectorPropertyChangedDelegate m_OnVectorPropertyChanged = delegate(string propertyID, bool hasValue, float valueX, float valueY, float valueZ)
			                                                                   {
																					EnterFrom();
			                                                                   	// X, Y and Z follow hasValue in axis order.
			                                                                   	ms_OnVectorPropertyChanged?.Invoke(propertyID, hasValue, valueX, valueY, valueZ);
			                                                                   	ExitFrom();
			                                                                   };
			
			
			// Palettes
			
			public OnScenePaletteChangedDelegate m_OnScenePaletteChanged = delegate(int index, uint colour)
			                                                               {
																				// Palette entries pair an index with a uint colour
																				// or a texture ID; the index is not range-checked
																				// here.
																				EnterFrom();
			                                                               	ms_OnScenePaletteChanged?.Invoke(index, colour);
			                                                               	ExitFrom();
			                                                               };
			
			public OnDirectColourPaletteChangedDelegate m_OnDirectColourPaletteChanged = delegate(int index, uint colour)
			                                                                             {
																							// Same shape as the scene palette, raised on its own
																							// handler.
																							EnterFrom();
			                                                                             	ms_OnDirectColourPaletteChanged?.Invoke(index, colour);
			                                                                             	ExitFrom();
			                                                                             };
			public OnDirectTexturePaletteChangedDelegate m_OnDirectTexturePaletteChanged = delegate(int index, string textureID)
			                                                                               {
																							// This palette entry carries a texture ID instead of
																							// a colour.
																							EnterFrom();
			                                                                               	ms_OnDirectTexturePaletteChanged?.Invoke(index, textureID);
			                                                                               	ExitFrom();
			                                                                               };
			
			public OnFavouritesChangedDelegate m_OnFavouritesChanged = delegate
			                                                     	{
																		// A parameterless notification; subscribers get no
																		// detail of what changed.
																		EnterFrom();
			                                                     		ms_OnFavouritesChanged?.Invoke();
			                                                     		ExitFrom();
			                                                     	};
			
			
			// Sounds
			
			public OnSoundStartedDelegate m_OnSoundStarted = delegate(string soundID)
			                                                 {
																// Sound start and stop carry only soundID.
																EnterFrom();
			                                                 	ms_OnSoundStarted?.Invoke(soundID);
			                                                 	ExitFrom();
			                                                 };
			
			public OnSoundStoppedDelegate m_OnSoundStopped = delegate(string soundID)
			                                                 {
																// The stop entry mirrors the start entry.
																EnterFrom();
			                                                 	ms_OnSoundStopped?.Invoke(soundID);
			                                                 	ExitFrom();
			                                                 };
			
			public OnPlayingSoundChangedDelegate m_OnPlayingSoundChanged = delegate(string soundID, int time, float volume)
			                                                               {
																				// time and volume are forwarded for the playing
																				// sound.
																				EnterFrom();
			                                                               	ms_OnPlayingSoundChanged?.Invoke(soundID, time, volume);
			                                                               	ExitFrom();
			                                                               };
			
			public SetSoundWaveDataDelegate m_SetSoundWaveData = delegate(string soundID, int numChannels, int sampleRate, IntPtr pData, int dataSize)
			                                                     {
																	EnterFrom();
			                                                     	// pData and dataSize are forwarded together as
			                                                     	// received; the wrapper does not read the buffer or
			                                                     	// check dataSize against numChannels or sampleRate.
			                                                     	ms_SetSoundWaveData?.Invoke(soundID, numChannels, sampleRate, pData, dataSize);
			                                                     	ExitFrom();
			                                                     };
			
			
			public OnSoundRecordingStartedDelegate m_OnSoundRecordingStarted = delegate
			                                                      		{
																			// Recording start and stop carry no arguments, while
																			// progress carries isRecording, volume and duration.
																			EnterFrom();
			                                                      			ms_OnSoundRecordingStarted?.Invoke();
			                                                      			ExitFrom();
			                                                      		};
			
			public OnSoundRecordingProgressDelegate m_OnSoundRecordingProgress = delegate(bool isRecording, float volume, int duration)
			                                                                  	{
																					// Each progress call is forwarded on its own; no
																					// values are accumulated here.
																					EnterFrom();
			                                                                  		ms_OnSoundRecordingProgress?.Invoke(isRecording, volume, duration);
			                                                                  		ExitFrom();
			                                                                  	};
			
			public OnSoundRecordingStoppedDelegate m_OnSoundRecordingStopped = delegate
			                                                   	{
																	// The stop entry mirrors the start entry, with no
																	// arguments.
																	EnterFrom();
			                                                   		ms_OnSoundRecordingStopped?.Invoke();
			                                                   		ExitFrom();
			                                                   	};
			
			
			// Editing / Clipboard
			
			public OnClipboardChangedDelegate m_OnClipboardChanged = delegate(bool canCut, bool canCopy, bool canPaste)
			                                                         {
																		// canCut, canCopy and canPaste are three bools in a
																		// fixed order.
																		EnterFrom();
			                                                         	ms_OnClipboardChanged?.Invoke(canCut, canCopy, canPaste);
			                                                         	ExitFrom();
			                                                         };
			
			public OnUndoBufferChangedDelegate m_OnUndoBufferChanged = delegate(bool canUndo, bool canRedo)
			                                                           {
																			// canUndo comes before canRedo.
																			EnterFrom();
			                                                           	ms_OnUndoBufferChanged?.Invoke(canUndo, canRedo);
			                                                           	ExitFrom();
			                                                           };
			
			public OnEditActorRequestDelegate m_OnEditActorRequest = delegate(string actorID)
			                                                         {
																		// The edit request carries only actorID.
																		EnterFrom();
			                                                         	ms_OnEditActorRequest?.Invoke(actorID);
			                                                         	ExitFrom();
			                                                         };
			
			// TOUCH
			public OnActorRightClickedDelegate m_OnActorRightClickedRequest = delegate(string actorID)
			                                                                  {
																				// The right-click and double-click entries each
																				// forward only actorID to their ms_ handlers.
																				EnterFrom();
			                                                                  	ms_OnActorRightClicked?.Invoke(actorID);
			                                                                  	ExitFrom();
			                                                                  };
			
			public OnActorDoubleClickedDelegate m_OnActorDoubleClickedRequest = delegate(string actorID)
			                                                                    {
																					EnterFrom();
			                                                                    	// Same pattern as right-click, on its own handler.
			                                                                    	ms_OnActorDoubleClicked?.Invoke(actorID);
			                                                                    	ExitFrom();
			                                                                    };
			// END TOUCH
			
			
			
			public OnFoleySoundChangedDelegate m_OnFoleySoundChanged = delegate(int index, string soundID, string label, float volume, int duration)
			                                                          {
																		// index, soundID, label, volume and duration pass
																		// through in order.
																		EnterFrom();
			                                                          	ms_OnFoleySoundChanged?.Invoke(index, soundID, label, volume, duration);
			                                                          	ExitFrom();
			                                                          };

			public OnProgressStartedDelegate m_OnProgressStarted = delegate(string title, string text, string cancelText)
			                                                       {
																		// title, text and cancelText are three strings, so
																		// their order must match ms_OnProgressStarted.
																		EnterFrom();
			                                                       	ms_OnProgressStarted?.Invoke(title, text, cancelText);
			                                                       	ExitFrom();
			                                                       };
			
			public OnProgressStoppedDelegate m_OnProgressStopped = delegate
			                                                       {
																		// The progress-stopped entry carries no arguments.
																		EnterFrom();
			                                                       	ms_OnProgressStopped?.Invoke();
			                                                       	ExitFrom();
			                                                       };
			
			public OnCountdownTickDelegate m_OnCountdownTick = delegate(int seconds)
			                                                   {
																	// seconds is forwarded as an int, with no check on
																	// its sign.
																	EnterFrom();
			                                                   	ms_OnCountdownTick?.Invoke(seconds);
			                                                   	ExitFrom();
			                                                   };
			
			
			public OnVideoCaptureChangedDelegate m_OnVideoCaptureChanged = delegate(bool isCapturing, string textureID)
			                                                               {
																				EnterFrom();
																				// Only calls whose textureID differs from "" count
																				// toward the collection; a null textureID also
																				// differs from "" and so counts.
																				if (textureID != "")
																				{
																					// Workaround found for what is anomolous behaviour of some GC.
																					// Forcing GC every 6 frames to mitigate the issue
																					if (++m_gcCounter > MaxTimesBeforeGC)
																					{
																						// m_gcCounter is pre-incremented and compared with
																						// MaxTimesBeforeGC. Starting from 0, the first
																						// collection happens on the call that raises it to
																						// MaxTimesBeforeGC + 1, and the reset to 0 makes
																						// every later cycle the same length. Because field
																						// initializers cannot use the instance, the counter
																						// is static and shared across instances.
																						GC.Collect();
																						m_gcCounter = 0;
																					}
																				}
																				
			                                                               	// Subscribers are notified after any forced
			                                                               	// collection, still inside the bracket, and for
			                                                               	// every call, including those with textureID equal
			                                                               	// to "".
			                                                               	ms_OnVideoCaptureChanged?.Invoke(isCapturing, textureID);
			                                                               	ExitFrom();
			                                                               };
			
			public OnVideoUploadCompletedDelegate m_OnVideoUploadCompleted = delegate(bool success)
			                                                               {
																				// success is forwarded alone.
																				EnterFrom();
			                                                               	ms_OnVideoUploadCompleted?.Invoke(success);
			                                                               	ExitFrom();
			                                                               };
			
			
			public DeclareContentPackDelegate m_DeclareContentPack = delegate(int packID, string label, string iconUrl)
			                                                         {
																		// packID, label and iconUrl pass through; iconUrl is
																		// not fetched or checked here.
																		EnterFrom();
			                                                         	ms_DeclareContentPack?.Invoke(packID, label, iconUrl);
			                                                         	ExitFrom();
			                                                         };
			
			public OnContentPackStateChangedDelegate m_OnContentPackStateChanged = delegate(int packID, Garvelix3D.ContentPackInstalledState installedStatus, Garvelix3D.ContentPackUpdateState updateStatus, string version)
			                                                                       {
																						// Installed and update states are separate enums,
																						// forwarded together with version.
																						EnterFrom();
			                                                                       	ms_OnContentPackStateChanged?.Invoke(packID, installedStatus, updateStatus, version);
			                                                                       	ExitFrom();
			                                                                       };

			public OnLicenceChangedDelegate m_OnLicenceChanged = delegate(bool initial, Garvelix3D.LicenceTypeID typeID, string userName, string startDate, string issuedDate, string endDate, string licenceType, string comment)
			                                                     {
			                                                        // All eight licence fields pass through unchanged;
			                                                        // the dates are strings and are not parsed here.
			                                                        EnterFrom();
			                                                      		ms_OnLicenceChanged?.Invoke(initial, typeID, userName, startDate, issuedDate, endDate, licenceType, comment);
			                                                      		ExitFrom();
			                                                     	};

			
			/// <summary>
			/// The last field of the layout. Any new entry belongs before it, so the end marker
			/// stays at the end of the block and its offset grows by one pointer size per added
			/// delegate.
			/// </summary>
			public uint m_EndMarker = 0xDDCCBBAA;
		}
	}
}
