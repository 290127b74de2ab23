/*
 * Static facade over the ms_ToGarvelix function table, adding event subscription, lifecycle
 * handlers and about a hundred wrappers around its calls. Wrappers come in two kinds. Some call
 * ms_ToGarvelix at once, including every wrapper that returns a value or fills out parameters. The
 * rest wrap the call in a closure and hand it to EnqueueEvent; ApiManager_OnTick drains that queue
 * through RunEventQueue. Calls that yield lists pass string keys to the native side and then read
 * the matching arrays back from ArrayManager. The results go to the caller through a callback, so
 * the keys passed and the keys read must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

//----------------------------------------------------------------------------------------------------------------
// ApiManager Helpers
//----------------------------------------------------------------------------------------------------------------
namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        //-------------------------------------------------------------------------------------------------------------
        // Events
        //-------------------------------------------------------------------------------------------------------------
        public static event OnFoleySoundChangedDelegate OnFoleySoundChanged { add { OnFoleySoundChangedDelegate oldHandler; OnFoleySoundChangedDelegate currentHandler = ms_OnFoleySoundChanged; do { oldHandler = currentHandler; OnFoleySoundChangedDelegate newHandler = (OnFoleySoundChangedDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnFoleySoundChangedDelegate>(ref ms_OnFoleySoundChanged, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { OnFoleySoundChangedDelegate oldHandler; OnFoleySoundChangedDelegate currentHandler = ms_OnFoleySoundChanged; do { oldHandler = currentHandler; OnFoleySoundChangedDelegate newHandler = (OnFoleySoundChangedDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnFoleySoundChangedDelegate>(ref ms_OnFoleySoundChanged, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        /// <summary>
        /// Every event here uses the same lock-free accessor pattern. It reads the current
        /// delegate, builds a combined or reduced copy with Delegate.Combine or Delegate.Remove,
        /// and swaps it in with Interlocked.CompareExchange only if the field still holds the value
        /// it read. If another thread changed the field in between, the exchange returns that newer
        /// value and the loop retries. Concurrent add and remove calls therefore never lose a
        /// subscriber. Removing a handler that was never added leaves the list as it was.
        /// </summary>
        public static event OnProgressStartedDelegate OnProgressStarted { add { OnProgressStartedDelegate oldHandler; OnProgressStartedDelegate currentHandler = ms_OnProgressStarted; do { oldHandler = currentHandler; OnProgressStartedDelegate newHandler = (OnProgressStartedDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnProgressStartedDelegate>(ref ms_OnProgressStarted, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { OnProgressStartedDelegate oldHandler; OnProgressStartedDelegate currentHandler = ms_OnProgressStarted; do { oldHandler = currentHandler; OnProgressStartedDelegate newHandler = (OnProgressStartedDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnProgressStartedDelegate>(ref ms_OnProgressStarted, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        /// <summary>
        /// Same compare-and-swap accessor as the events above, backed by ms_OnProgressStopped; the
        /// cast back to the event's delegate type is needed because Delegate.Combine and
        /// Delegate.Remove return plain Delegate.
        /// </summary>
        public static event OnProgressStoppedDelegate OnProgressStopped { add { OnProgressStoppedDelegate oldHandler; OnProgressStoppedDelegate currentHandler = ms_OnProgressStopped; do { oldHandler = currentHandler; OnProgressStoppedDelegate newHandler = (OnProgressStoppedDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnProgressStoppedDelegate>(ref ms_OnProgressStopped, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { OnProgressStoppedDelegate oldHandler; OnProgressStoppedDelegate currentHandler = ms_OnProgressStopped; do { oldHandler = currentHandler; OnProgressStoppedDelegate newHandler = (OnProgressStoppedDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnProgressStoppedDelegate>(ref ms_OnProgressStopped, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        /// <summary>
        /// Accessor pattern as above on ms_OnCountdownTick. Adding null goes through
        /// Delegate.Combine, which returns the existing list, so the swap succeeds without changing
        /// anything.
        /// </summary>
        public static event OnCountdownTickDelegate OnCountdownTick { add { OnCountdownTickDelegate oldHandler; OnCountdownTickDelegate currentHandler = ms_OnCountdownTick; do { oldHandler = currentHandler; OnCountdownTickDelegate newHandler = (OnCountdownTickDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnCountdownTickDelegate>(ref ms_OnCountdownTick, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { OnCountdownTickDelegate oldHandler; OnCountdownTickDelegate currentHandler = ms_OnCountdownTick; do { oldHandler = currentHandler; OnCountdownTickDelegate newHandler = (OnCountdownTickDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnCountdownTickDelegate>(ref ms_OnCountdownTick, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        public static event OnVideoCaptureChangedDelegate OnVideoCaptureChanged { add { OnVideoCaptureChangedDelegate oldHandler; OnVideoCaptureChangedDelegate currentHandler = ms_OnVideoCaptureChanged; do { oldHandler = currentHandler; OnVideoCaptureChangedDelegate newHandler = (OnVideoCaptureChangedDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnVideoCaptureChangedDelegate>(ref ms_OnVideoCaptureChanged, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { OnVideoCaptureChangedDelegate oldHandler; OnVideoCaptureChangedDelegate currentHandler = ms_OnVideoCaptureChanged; do { oldHandler = currentHandler; OnVideoCaptureChangedDelegate newHandler = (OnVideoCaptureChangedDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnVideoCaptureChangedDelegate>(ref ms_OnVideoCaptureChanged, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        public static event OnVideoUploadCompletedDelegate OnVideoUploadCompleted { add { OnVideoUploadCompletedDelegate oldHandler; OnVideoUploadCompletedDelegate currentHandler = ms_OnVideoUploadCompleted; do { oldHandler = currentHandler; OnVideoUploadCompletedDelegate newHandler = (OnVideoUploadCompletedDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnVideoUploadCompletedDelegate>(ref ms_OnVideoUploadCompleted, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { OnVideoUploadCompletedDelegate oldHandler; OnVideoUploadCompletedDelegate currentHandler = ms_OnVideoUploadCompleted; do { oldHandler = currentHandler; OnVideoUploadCompletedDelegate newHandler = (OnVideoUploadCompletedDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnVideoUploadCompletedDelegate>(ref ms_OnVideoUploadCompleted, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        /// <summary>
        /// Unlike its neighbours this event's name is not prefixed with On, but its accessors work
        /// exactly the same way over ms_DeclareContentPack.
        /// </summary>
        public static event DeclareContentPackDelegate DeclareContentPack { add { DeclareContentPackDelegate oldHandler; DeclareContentPackDelegate currentHandler = ms_DeclareContentPack; do { oldHandler = currentHandler; DeclareContentPackDelegate newHandler = (DeclareContentPackDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<DeclareContentPackDelegate>(ref ms_DeclareContentPack, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { DeclareContentPackDelegate oldHandler; DeclareContentPackDelegate currentHandler = ms_DeclareContentPack; do { oldHandler = currentHandler; DeclareContentPackDelegate newHandler = (DeclareContentPackDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<DeclareContentPackDelegate>(ref ms_DeclareContentPack, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        public static event OnContentPackStateChangedDelegate OnContentPackStateChanged { add { OnContentPackStateChangedDelegate oldHandler; OnContentPackStateChangedDelegate currentHandler = ms_OnContentPackStateChanged; do { oldHandler = currentHandler; OnContentPackStateChangedDelegate newHandler = (OnContentPackStateChangedDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnContentPackStateChangedDelegate>(ref ms_OnContentPackStateChanged, newHandler, oldHandler); }while(currentHandler != oldHandler); } remove { OnContentPackStateChangedDelegate oldHandler; OnContentPackStateChangedDelegate currentHandler = ms_OnContentPackStateChanged; do { oldHandler = currentHandler; OnContentPackStateChangedDelegate newHandler = (OnContentPackStateChangedDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnContentPackStateChangedDelegate>(ref ms_OnContentPackStateChanged, newHandler, oldHandler); }while(currentHandler != oldHandler); } }
        /// <summary>
        /// Last of the events; an edit to the pattern must be repeated in every accessor, since
        /// each one carries its own copy of the loop.
        /// </summary>
        public static event OnLicenceChangedDelegate OnLicenceChanged { add { OnLicenceChangedDelegate oldHandler; OnLicenceChangedDelegate currentHandler = ms_OnLicenceChanged; do { oldHandler = currentHandler; OnLicenceChangedDelegate newHandler = (OnLicenceChangedDelegate)Delegate.Combine(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnLicenceChangedDelegate>(ref ms_OnLicenceChanged, newHandler, oldHandler); }while(currentHandler != oldHandler);} remove { OnLicenceChangedDelegate oldHandler; OnLicenceChangedDelegate currentHandler = ms_OnLicenceChanged; do { oldHandler = currentHandler; OnLicenceChangedDelegate newHandler = (OnLicenceChangedDelegate)Delegate.Remove(oldHandler, value); currentHandler = Interlocked.CompareExchange<OnLicenceChangedDelegate>(ref ms_OnLicenceChanged, newHandler, oldHandler); }while(currentHandler != oldHandler);} }

        
        //------------------------------------------------------------------------------------------------------------
        // ApiManager::OnInitialise
        // Marks the api manager as initialised
        //------------------------------------------------------------------------------------------------------------
        private static void ApiManager_OnInitialise()
        {
            // Only IsInitialised is set here; IsRegistered is left as it is.
            IsInitialised = true;
        }

        //------------------------------------------------------------------------------------------------------------
        // ApiManager::OnExit
        // Resets the initialised and registered state
        //------------------------------------------------------------------------------------------------------------
        private static void ApiManager_OnExit()
        {
            // Both flags are cleared together, so after an exit IsRegistered stays false until
            // code outside this method sets it again, even if ApiManager_OnInitialise runs first.
            IsInitialised = false;
            IsRegistered = false;
        }

        //------------------------------------------------------------------------------------------------------------
        // ApiManager::OnTick
        // Runs all events that are waiting to be run
        //------------------------------------------------------------------------------------------------------------
        private static void ApiManager_OnTick()
        {
            // The tick handler does nothing but drain the queue. Every wrapper below that goes
            // through EnqueueEvent depends on this handler being called to reach ms_ToGarvelix at
            // all.
            RunEventQueue();
        }

        //-------------------------------------------------------------------------------------------------------------
        // Interface Functions
        //-------------------------------------------------------------------------------------------------------------
        public static void ConsoleCommand(string command) { ms_ToGarvelix.m_ConsoleCommand(command); }
        /// <summary>
        /// ConsoleCommand and Exit call through at once rather than queueing, so they run on the
        /// caller's thread ahead of any work still waiting in the queue.
        /// </summary>
        public static void Exit() { ms_ToGarvelix.m_Exit(); }
        /// <summary>
        /// Called directly, unlike the other Set methods that follow, most of which are queued.
        /// </summary>
        public static void SetCanProcessMouseWheel(bool isAllowed) { ms_ToGarvelix.m_SetCanProcessMouseWheel(isAllowed); }
        /// <summary>
        /// Queued: isModal and percentage are captured by the closure, so the values passed now are
        /// the ones used when the queue runs.
        /// </summary>
        public static void SetModalFade(bool isModal, int percentage) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetModalFade(isModal, percentage); }); }
        /// <summary>
        /// Formats on the managed side and passes ms_ToGarvelix.m_Log one finished string.
        /// </summary>
        public static void Log(string format, params object[] args)
        {
            // If there are no args, log the format and return directly
            if (args == null || args.Length == 0)
            {
                // With no arguments the format is logged verbatim and never parsed. Log("50%
                // {done}") prints as written, whereas the same text with any argument would make
                // String.Format throw on the unmatched braces.
                ms_ToGarvelix.m_Log(format);
                return;
            }

            // Otherwise format the string
            ms_ToGarvelix.m_Log(String.Format(format, args));
        }
        /// <summary>
        /// Synchronous lookup that returns a string through a caller-sized buffer. The builder's
        /// Capacity (256 by default) is passed as the buffer length, and the result is null when
        /// the native call reports failure. Unlike Localise, no minimum is enforced, so a small
        /// size gives a small buffer.
        /// </summary>
        public static string CacheTextureByFileName(string fileName, int size = 256) { var strBuilder = new StringBuilder(size); if (ms_ToGarvelix.m_CacheTextureByFileName(fileName, strBuilder, strBuilder.Capacity)) { return strBuilder.ToString(); } return null; }
        /// <summary>
        /// Queued, so the texture is released only when the queue is drained, after any calls
        /// queued before it.
        /// </summary>
        public static void UncacheTexture(string textureID) { EnqueueEvent(delegate { ms_ToGarvelix.m_UncacheTexture(textureID); }); }
        /// <summary>
        /// The native call is told to store its result under the key "textureIDs", which is then
        /// read back from ArrayManager; the two literals must match. The native call and the array
        /// read still happen when callback is null; only the final invocation is skipped.
        /// </summary>
        public static void GetInUseTextureIDs(Action<string[]> callback) { EnqueueEvent(delegate { ms_ToGarvelix.m_GetInUseTextureIDs("textureIDs"); string[] textureIDs = ArrayManager.GetStringArray("textureIDs").ToArray(); if (callback != null) { callback(textureIDs); } }); }
        /// <summary>
        /// Direct call with no result here; any data it produces does not come back through this
        /// method.
        /// </summary>
        public static void RequestTextureData(string textureID) { ms_ToGarvelix.m_RequestTextureData(textureID); }
        /// <summary>
        /// The requested size is raised to at least 4096 before the buffer is built. Localise(a, b,
        /// 100) still allocates 4096 characters, while a size of 8192 is kept as given. Returns
        /// null when the native lookup reports failure.
        /// </summary>
        public static string Localise(string sectionID, string stringID, int size = 4096) { size = Math.Max(size, 4096); var strBuilder = new StringBuilder(size); if (ms_ToGarvelix.m_Localise(sectionID, stringID, strBuilder, strBuilder.Capacity)) { return strBuilder.ToString(); } return null; }
        public static void OnMessageBoxButtonClick(int index) { EnqueueEvent(delegate { ms_ToGarvelix.m_OnMessageBoxButtonClick(index); }); }
        /// <summary>
        /// Six parallel arrays are fetched under the keys named in the native call, and each is
        /// copied with ToArray before the callback. Index i of every array describes the same
        /// format, so ids[0], labels[0], widths[0] and so on belong together, assuming the native
        /// side fills them to equal length.
        /// </summary>
        public static void GetVideoFormats(Action<int[], string[], int[], int[], bool[], bool[]> callback) { EnqueueEvent(delegate { ms_ToGarvelix.m_GetVideoFormats("id", "label", "width", "height", "isPremium", "isWatermarkFreePremium"); int[] ids = ArrayManager.GetIntArray("id").ToArray(); string[] labels = ArrayManager.GetStringArray("label").ToArray(); int[] widths = ArrayManager.GetIntArray("width").ToArray(); int[] heights = ArrayManager.GetIntArray("height").ToArray(); bool[] isPremiums = ArrayManager.GetBoolArray("isPremium").ToArray(); bool[] isWatermarkFreePremiums = ArrayManager.GetBoolArray("isWatermarkFreePremium").ToArray(); if (callback != null) { callback(ids, labels, widths, heights, isPremiums, isWatermarkFreePremiums); } }); }
        /// <summary>
        /// The native call receives the keys in the order label, guid, isConfigurable, but the
        /// callback gets guids first; the keys, not the positions, tie the arrays together. The
        /// guid array is stored as int and turned into uint[] through an object cast. The runtime
        /// accepts this between same-sized integer arrays and keeps the bits, so an int of -1 reads
        /// as 4294967295.
        /// </summary>
        public static void GetVideoCodecs(Action<uint[], string[], bool[]> callback) { EnqueueEvent(delegate { ms_ToGarvelix.m_GetVideoCodecs("label", "guid", "isConfigurable"); uint[] guids = (uint[])(object)ArrayManager.GetIntArray("guid").ToArray(); string[] labels = ArrayManager.GetStringArray("label").ToArray(); bool[] isConfigurables = ArrayManager.GetBoolArray("isConfigurable").ToArray(); if (callback != null) { callback(guids, labels, isConfigurables); } }); }
        /// <summary>
        /// Direct call, so the format takes effect before any queued work runs.
        /// </summary>
        public static void SetVideoFormat(int formatID, uint guid, bool isWatermarked) { ms_ToGarvelix.m_SetVideoFormat(formatID, guid, isWatermarked); }
        /// <summary>
        /// Compatibility check and codec configuration return their answers to the caller, so they
        /// cannot be queued and always run at once.
        /// </summary>
        public static bool IsVideoCodecCompatible(uint guid, int width, int height) { return ms_ToGarvelix.m_IsVideoCodecCompatible(guid, width, height); }
        public static bool ConfigureVideoCodec(uint guid) { return ms_ToGarvelix.m_ConfigureVideoCodec(guid); }
        /// <summary>
        /// The setter is queued while GetOptions below reads at once. A GetOptions call made right
        /// after SetOptions, before the next tick, can still see the old values.
        /// </summary>
        public static void SetOptions(bool isDirectX11, float volume, bool isMouseInverted, uint languageID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetOptions(isDirectX11, volume, isMouseInverted, languageID); }); }
        /// <summary>
        /// All five out values come straight from the native call; canDirectX11 can only be read,
        /// since SetOptions takes no matching argument.
        /// </summary>
        public static void GetOptions(out bool canDirectX11, out bool isDirectX11, out float volume, out bool isMouseInverted, out uint languageID) { ms_ToGarvelix.m_GetOptions(out canDirectX11, out isDirectX11, out volume, out isMouseInverted, out languageID); }
        /// <summary>
        /// Queued like SetOptions, so GetRenderingOptions can report old values until the queue is
        /// drained.
        /// </summary>
        public static void SetRenderingOptions(bool isAntiAliased, bool hasDepthPass) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetRenderingOptions(isAntiAliased, hasDepthPass); }); }
        /// <summary>
        /// isCompositeRenderingSupported can only be read; SetRenderingOptions has no matching
        /// parameter.
        /// </summary>
        public static void GetRenderingOptions(out bool isAntiAliased, out bool isCompositeRenderingSupported, out bool hasDepthPass) { ms_ToGarvelix.m_GetRenderingOptions(out isAntiAliased, out isCompositeRenderingSupported, out hasDepthPass); }
        /// <summary>
        /// From here on most state setters and scene commands are queued, so they run in the order
        /// they were called, on whichever thread drains the queue.
        /// </summary>
        public static void SetTestMode(bool isTestMode) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetTestMode(isTestMode); }); }
        public static void SetIsValidating(bool isValidating) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetIsValidating(isValidating); }); }
        public static void SetLitMode(bool isLitMode) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetLitMode(isLitMode); }); }
        public static void SetCamerasVisible(bool isVisible) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCamerasVisible(isVisible); }); }
        public static void SetLightsVisible(bool isVisible) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetLightsVisible(isVisible); }); }
        public static void SetEffectsVisible(bool isVisible) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetEffectsVisible(isVisible); }); }
        public static void SetInvisibleVisible(bool isVisible) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetInvisibleVisible(isVisible); }); }
        public static void SetIsPosed(bool isPosed) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetIsPosed(isPosed); }); }
        public static void SetIsSnapping(bool isSnapping) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetIsSnapping(isSnapping); }); }
        /// <summary>
        /// Set loading is queued like the spawn and edit calls below it. Commands queued after
        /// LoadOnlineSet or LoadSet are handed on after it, in call order.
        /// </summary>
        public static void LoadOnlineSet(int setID) { EnqueueEvent(delegate { ms_ToGarvelix.m_LoadOnlineSet(setID); }); }
        /// <summary>
        /// canCancel defaults to false here but SaveSet requires it explicitly.
        /// </summary>
        public static void LoadSet(string fileName, bool canCancel = false) { EnqueueEvent(delegate { ms_ToGarvelix.m_LoadSet(fileName, canCancel); }); }
        public static void SaveSet(string fileName, bool canCancel) { EnqueueEvent(delegate { ms_ToGarvelix.m_SaveSet(fileName, canCancel); }); }
        /// <summary>
        /// A 256-character buffer is filled by the native call when the queue runs. The callback
        /// fires only when that call reports success, so on failure the caller is not told at all.
        /// </summary>
        public static void GetSetTextureID(string fileName, int width, int height, Action<string> callback) { EnqueueEvent(delegate { var textureID = new StringBuilder(256); if (ms_ToGarvelix.m_GetSetTextureID(fileName, width, height, textureID, textureID.Capacity)) { var result = textureID.ToString(); if (callback != null) { callback(result); } } }); }
        /// <summary>
        /// Spawn calls take only ids or a profile string and return nothing; the caller gets no
        /// handle to the spawned actor from these methods.
        /// </summary>
        public static void SpawnCharacter(int styleID, string profile) { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnCharacter(styleID, profile); }); }
        public static void SpawnProp(int itemID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnProp(itemID); }); }
        public static void SpawnOnlineProp(int itemID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnOnlineProp(itemID); }); }
        public static void SpawnBackdrop(int itemID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnBackdrop(itemID); }); }
        public static void SpawnCamera() { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnCamera(); }); }
        public static void SpawnLight(int itemID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnLight(itemID); }); }
        public static void SpawnEffect(int itemID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnEffect(itemID); }); }
        /// <summary>
        /// isGrouped is captured with the text and passed on unchanged.
        /// </summary>
        public static void SpawnText(string text, bool isGrouped) { EnqueueEvent(delegate { ms_ToGarvelix.m_SpawnText(text, isGrouped); }); }
        /// <summary>
        /// All six import flags are captured at call time and passed in the same order to the
        /// native import.
        /// </summary>
        public static void ImportAse(string filename, bool useIDTexture, bool hasOcclusion, bool mapAlphaToOpacity, bool mapAlphaToOpacityMask, bool mapAlphaToEmissive, bool isTwoSided) { EnqueueEvent(delegate { ms_ToGarvelix.m_ImportAse(filename, useIDTexture, hasOcclusion, mapAlphaToOpacity, mapAlphaToOpacityMask, mapAlphaToEmissive, isTwoSided); }); }
        /// <summary>
        /// Queued like the ASE import; the file name is captured when this is called.
        /// </summary>
        public static void ImportFbx(string filename, bool useAbsoluteSpawning, bool useAutoGrouping, bool abortOnErrors) { EnqueueEvent(delegate { ms_ToGarvelix.m_ImportFbx(filename, useAbsoluteSpawning, useAutoGrouping, abortOnErrors); }); }
        /// <summary>
        /// The parameterless overload forwards String.Empty, not null, unlike GroupActor and the
        /// other actor methods below whose optional id defaults to null.
        /// </summary>
        public static void DeleteActor() { DeleteActor(String.Empty); }
        public static void DeleteActor(string actorID) { EnqueueEvent(delegate { ms_ToGarvelix.m_DeleteActor(actorID); }); }
        public static void SetActorLabel(string actorID, string label) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetActorLabel(actorID, label); }); }
        /// <summary>
        /// A single selection passes true as the second argument, the same value SelectActors sends
        /// on its final call.
        /// </summary>
        public static void SelectActor(string actorID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SelectActor(actorID, true); }); }
        /// <summary>
        /// actorIDs is enumerated only when the queued delegate runs, not when SelectActors is
        /// called, so changes made to the collection before the next tick are seen. Each id is sent
        /// with false, then one last call with a null id and true. For ["a", "b"] the native side
        /// gets (a, false), (b, false), (null, true).
        /// </summary>
        public static void SelectActors(IEnumerable<string> actorIDs) { EnqueueEvent(delegate { foreach (var actorID in actorIDs) { ms_ToGarvelix.m_SelectActor(actorID, false); } ms_ToGarvelix.m_SelectActor(null, true); }); }
        public static void SelectAll() { EnqueueEvent(delegate { ms_ToGarvelix.m_SelectAll(); }); }
        public static void SelectNone() { EnqueueEvent(delegate { ms_ToGarvelix.m_SelectNone(); }); }
        /// <summary>
        /// With no argument actorID is null and is passed through as null; the same default applies
        /// to the ungroup, lock, unlock, render-layer, look-at and move-to calls.
        /// </summary>
        public static void GroupActor(string actorID = null) { EnqueueEvent(delegate { ms_ToGarvelix.m_GroupActor(actorID); }); }
        public static void UngroupActor(string actorID = null) { EnqueueEvent(delegate { ms_ToGarvelix.m_UngroupActor(actorID); }); }
        public static void LockActor(string actorID = null) { EnqueueEvent(delegate { ms_ToGarvelix.m_LockActor(actorID); }); }
        public static void UnlockActor(string actorID = null) { EnqueueEvent(delegate { ms_ToGarvelix.m_UnlockActor(actorID); }); }
        /// <summary>
        /// Both ids default to null and are forwarded as given.
        /// </summary>
        public static void SetActorRenderLayer(string actorID = null, string renderLayerID = null) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetActorRenderLayer(actorID, renderLayerID); }); }
        public static void LookAtActor(string actorID = null) { EnqueueEvent(delegate { ms_ToGarvelix.m_LookAtActor(actorID); }); }
        public static void MoveToActor(string actorID = null) { EnqueueEvent(delegate { ms_ToGarvelix.m_MoveToActor(actorID); }); }
        public static void EditActor(string actorID) { EnqueueEvent(delegate { ms_ToGarvelix.m_EditActor(actorID); }); }
        /// <summary>
        /// The native call returns an int profile id inside the queued delegate, and the callback,
        /// if present, receives it then. Nothing is returned to the caller directly.
        /// </summary>
        public static void CacheActorProfile(string actorID, Action<int> callback) { EnqueueEvent(delegate { int profileID = ms_ToGarvelix.m_CacheActorProfile(actorID); if (callback != null) { callback(profileID); } }); }
        /// <summary>
        /// Takes the id earlier delivered through CacheActorProfile's callback.
        /// </summary>
        public static void UncacheActorProfile(int profileID) { EnqueueEvent(delegate { ms_ToGarvelix.m_UncacheActorProfile(profileID); }); }
        /// <summary>
        /// StoreActorProfile and ApplyActorProfile take the same two values in opposite order:
        /// actor then profile here, profile then actor in the next method.
        /// </summary>
        public static void StoreActorProfile(string actorID, int profileID) { EnqueueEvent(delegate { ms_ToGarvelix.m_StoreActorProfile(actorID, profileID); }); }
        public static void ApplyActorProfile(int profileID, string actorID) { EnqueueEvent(delegate { ms_ToGarvelix.m_ApplyActorProfile(profileID, actorID); }); }
        /// <summary>
        /// All four driving values are captured together and passed in one native call.
        /// </summary>
        public static void SetActorDriving(string actorID, float movementSpeed, float rotationSpeed, float accelTime, float gravityScale) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetActorDriving(actorID, movementSpeed, rotationSpeed, accelTime, gravityScale); }); }
        public static void SetCharacterDialogueTrack(string actorID, string soundTrackID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterDialogueTrack(actorID, soundTrackID); }); }
        /// <summary>
        /// Two talking setters share a signature: the first sets the initial state and the second
        /// the current one, each through its own native entry.
        /// </summary>
        public static void SetCharacterInitialTalking(string actorID, bool isTalking) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterInitialTalking(actorID, isTalking); }); }
        public static void SetCharacterIsTalking(string actorID, bool isTalking) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterIsTalking(actorID, isTalking); }); }
        /// <summary>
        /// Eye and head setters pass coordinates and sizes through unchanged; no clamping or range
        /// check is done here.
        /// </summary>
        public static void SetCharacterEyePosition(string actorID, float x, float y) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterEyePosition(actorID, x, y); }); }
        public static void SetCharacterEyeSize(string actorID, float size) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterEyeSize(actorID, size); }); }
        public static void SetCharacterHeadPosition(string actorID, float x, float y) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterHeadPosition(actorID, x, y); }); }
        public static void SetCharacterHeadSpeed(string actorID, float speed) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterHeadSpeed(actorID, speed); }); }
        /// <summary>
        /// Queued like the other head calls, so a release queued after SetCharacterHeadPosition
        /// reaches the native side after it.
        /// </summary>
        public static void ReleaseCharacterHeadPosition(string actorID) { EnqueueEvent(delegate { ms_ToGarvelix.m_ReleaseCharacterHeadPosition(actorID);}); }
        /// <summary>
        /// The LocomotionMode value is passed to the native call as is.
        /// </summary>
        public static void SetCharacterLocomotionMode(string actorID, LocomotionMode locomotionMode, bool isOnTheSpot) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterLocomotionMode(actorID, locomotionMode, isOnTheSpot); }); }
        public static void SetCharacterAttachmentItem(string actorID, int itemID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterAttachmentItem(actorID, itemID); }); }
        /// <summary>
        /// Attachment calls that take a categoryID forward it with the item or file, while
        /// SetCharacterAttachmentItem above passes only the item id.
        /// </summary>
        public static void SetCharacterAttachmentProp(string actorID, int categoryID, int itemID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterAttachmentProp(actorID, categoryID, itemID); }); }
        public static void ImportAseCharacterAttachment(string actorID, int categoryID, string fileName) { EnqueueEvent(delegate { ms_ToGarvelix.m_ImportAseCharacterAttachment(actorID, categoryID, fileName); }); }
        public static void ImportFbxCharacterAttachment(string actorID, int categoryID, string fileName) { EnqueueEvent(delegate { ms_ToGarvelix.m_ImportFbxCharacterAttachment(actorID, categoryID, fileName); }); }
        public static void SetCharacterInitialState(string actorID, int stateID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterInitialState(actorID, stateID); }); }
        public static void SetCharacterInitialMood(string actorID, int moodID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterInitialMood(actorID, moodID); }); }
        /// <summary>
        /// PlayCharacterAction and PreviewCharacterAction both take an action id string; only the
        /// preview passes a forceState flag.
        /// </summary>
        public static void PlayCharacterAction(string actorID, string actionID) { EnqueueEvent(delegate { ms_ToGarvelix.m_PlayCharacterAction(actorID, actionID); }); }
        public static void PreviewCharacterAction(string actorID, string actionID, bool forceState) { EnqueueEvent(delegate { ms_ToGarvelix.m_PreviewCharacterAction(actorID, actionID, forceState); }); }
        /// <summary>
        /// index picks which action button slot receives actionID; it is forwarded without bounds
        /// checks.
        /// </summary>
        public static void SetCharacterActionButton(string actorID, int index, string actionID) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetCharacterActionButton(actorID, index, actionID); }); }
        public static void ImportCharacterAnimation(string actorID, string fileName) { EnqueueEvent(delegate { ms_ToGarvelix.m_ImportCharacterAnimation(actorID, fileName); }); }
        /// <summary>
        /// The ids are joined with "|" at call time, before queueing, unlike SelectActors, which
        /// enumerates later. ["a", "b"] becomes "a|b", an empty sequence becomes an empty string,
        /// and a null sequence is passed as null. Ids containing "|" would be indistinguishable
        /// after joining.
        /// </summary>
        public static void CreateRenderLayer(string id, IEnumerable<string> actorIDs) { string joinedActorIDs = actorIDs != null ? string.Join("|", actorIDs) : null; EnqueueEvent(delegate { ms_ToGarvelix.m_CreateRenderLayer(id, joinedActorIDs); }); }
        /// <summary>
        /// Layer deletion and relabelling are queued and reach the native side in call order after
        /// CreateRenderLayer.
        /// </summary>
        public static void DeleteRenderLayer(string layerID) { EnqueueEvent(delegate { ms_ToGarvelix.m_DeleteRenderLayer(layerID); }); }
        public static void SetRenderLayerLabel(string layerID, string label) { EnqueueEvent(delegate { ms_ToGarvelix.m_SetRenderLayerLabel(layerID, label); }); }
    }
}
