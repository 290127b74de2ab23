/*
 * Declares static events through which scene changes are broadcast to any subscriber. Because they
 * are field-like events, only code within ApiManager can raise them, while other code can only add
 * or remove handlers. A handler list stays null until something subscribes, so raising an event
 * must tolerate null. Being static, each event keeps its subscribers reachable for the life of the
 * process unless they unsubscribe.
 */
namespace Garvelix.Services.Api
{
	//
	// Holds a list of all API functions whose implementations can be set at 
	// runtime.
	//
	public static partial class ApiManager
	{
		public static event OnTestModeChangedDelegate OnTestModeChanged;

		public static event OnIsValidatingChangedDelegate OnIsValidatingChanged;

		public static event OnPosedChangedDelegate OnPosedChanged;

		public static event OnSnappingChangedDelegate OnSnappingChanged;

		public static event OnLitModeChangedDelegate OnLitModeChanged;

		public static event OnVisibilityChangedDelegate OnVisibilityChanged;

		public static event OnDirectorDrivingChangedDelegate OnDirectorDrivingChanged;

		public static event OnSetChangedDelegate OnSetChanged;

		public static event OnSetSavingDelegate OnSetSaving;

		public static event OnSetSavedDelegate OnSetSaved;

		public static event OnSetLoadingDelegate OnSetLoading;

		public static event OnSetLoadedExDelegate OnSetLoaded;

		/// <summary>
		/// Dialog requests are events here, so one request reaches every attached handler in turn,
		/// or none at all if nothing is subscribed.
		/// </summary>
		public static event ShowMessageBoxExDelegate ShowMessageBox;

		public static event ShowImportObjectDialogDelegate ShowImportObjectDialog;

		public static event OnTransportStateChangedDelegate OnTransportStateChanged;

		public static event OnTransportTimeChangedDelegate OnTransportTimeChanged;

		public static event OnTransportStartTimeChangedDelegate OnTransportStartTimeChanged;

		public static event OnTransportEndTimeChangedDelegate OnTransportEndTimeChanged;

		public static event OnRenderLayerAddedDelegate OnRenderLayerAdded;

		public static event OnRenderLayerRemovedDelegate OnRenderLayerRemoved;

		public static event OnRenderLayerLabelChangedDelegate OnRenderLayerLabelChanged;

		public static event OnRenderLayerVisibleChangedDelegate OnRenderLayerVisibleChanged;

		public static event OnRenderLayerRenderedChangedDelegate OnRenderLayerRenderedChanged;

		public static event OnRenderLayerSeparateShadowsChangedDelegate OnRenderLayerSeparateShadowsChanged;

		public static event OnActorSpawnedDelegate OnActorSpawned;

		public static event OnActorInitialisedDelegate OnActorInitialised;

		public static event OnActorDeletedDelegate OnActorDeleted;
	}
}
