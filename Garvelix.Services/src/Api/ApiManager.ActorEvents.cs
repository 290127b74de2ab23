/*
 * Exposes static change-notification events on ApiManager for actor state, chosen actors, groups,
 * cameras and character properties. Each event's add and remove accessors combine or detach a
 * handler on a matching static delegate field of ApiManager, so a subscription goes straight into
 * that field's invocation list. Code that invokes one of those fields calls the handlers added
 * here in the order they were added.
 */
namespace Garvelix.Services.Api {
	public static partial class ApiManager {
		/// <summary>
		/// If the backing field is null, adding a handler makes the field hold just that handler.
		/// Adding the same handler twice gives it two entries, so it runs twice per invocation and
		/// needs two removals.
		/// </summary>
		public static event OnActorLabelChangedDelegate OnActorLabelChanged {
			add { ms_OnActorLabelChanged += value; }
			// Removing a handler that was never added leaves the field unchanged. Removing the
			// last handler sets the field back to null.
			remove { ms_OnActorLabelChanged -= value; }
		}
		public static event OnActorChoosableStateChangedDelegate OnActorChoosableStateChanged {
			add { ms_OnActorChoosableStateChanged += value; }
			remove { ms_OnActorChoosableStateChanged -= value; }
		}
		public static event OnActorClipboardStateChangedDelegate OnActorClipboardStateChanged {
			add { ms_OnActorClipboardStateChanged += value; }
			remove { ms_OnActorClipboardStateChanged -= value; }
		}
		public static event OnActorGroupStateChangedDelegate OnActorGroupStateChanged {
			add { ms_OnActorGroupStateChanged += value; }
			remove { ms_OnActorGroupStateChanged -= value; }
		}
		public static event OnActorLockStateChangedDelegate OnActorLockStateChanged {
			add { ms_OnActorLockStateChanged += value; }
			remove { ms_OnActorLockStateChanged -= value; }
		}
		public static event OnActorRenderLayerChangedDelegate OnActorRenderLayerChanged {
			add { ms_OnActorRenderLayerChanged += value; }
			remove { ms_OnActorRenderLayerChanged -= value; }
		}
		public static event OnActorCanResetChangedDelegate OnActorCanResetChanged {
			add { ms_OnActorCanResetChanged += value; }
			remove { ms_OnActorCanResetChanged -= value; }
		}

		/// <summary>
		/// This single chosen actor event has its own backing field, separate from the next one. A
		/// handler added here is therefore not in the list for the plural event.
		/// </summary>
		public static event OnChosenActorChangedDelegate OnChosenActorChanged {
			add { ms_OnChosenActorChanged += value; }
			remove { ms_OnChosenActorChanged -= value; }
		}
		/// <summary>
		/// The public name has no Ex suffix, but handlers are stored in ms_OnChosenActorsChangedEx
		/// and use the OnChosenActorsChangedExDelegate signature.
		/// </summary>
		public static event OnChosenActorsChangedExDelegate OnChosenActorsChanged {
			add { ms_OnChosenActorsChangedEx += value; }
			remove { ms_OnChosenActorsChangedEx -= value; }
		}
		public static event OnActorDrivingChangedDelegate OnActorDrivingChanged {
			add { ms_OnActorDrivingChanged += value; }
			remove { ms_OnActorDrivingChanged -= value; }
		}
		public static event OnActorFavouritesChangedDelegate OnActorFavouritesChanged {
			add { ms_OnActorFavouritesChanged += value; }
			remove { ms_OnActorFavouritesChanged -= value; }
		}

		/// <summary>
		/// This uses the same Ex pairing: OnGroupStateChanged stores into ms_OnGroupStateChangedEx,
		/// which is a different field from the per-actor group event above.
		/// </summary>
		public static event OnGroupStateChangedExDelegate OnGroupStateChanged {
			add { ms_OnGroupStateChangedEx += value; }
			remove { ms_OnGroupStateChangedEx -= value; }
		}

		/// <summary>
		/// The camera events follow the same pattern, with one backing field each for track,
		/// texture and roll.
		/// </summary>
		public static event OnCameraTrackChangedDelegate OnCameraTrackChanged {
			add { ms_OnCameraTrackChanged += value; }
			remove { ms_OnCameraTrackChanged -= value; }
		}
		public static event OnCameraTextureChangedDelegate OnCameraTextureChanged {
			add { ms_OnCameraTextureChanged += value; }
			remove { ms_OnCameraTextureChanged -= value; }
		}
		public static event OnCameraRollChangedDelegate OnCameraRollChanged {
			add { ms_OnCameraRollChanged += value; }
			remove { ms_OnCameraRollChanged -= value; }
		}

		/// <summary>
		/// The character events each map one-to-one onto a same-named ms_ field.
		/// </summary>
		public static event OnCharacterInitialTalkingChangedDelegate OnCharacterInitialTalkingChanged {
			add { ms_OnCharacterInitialTalkingChanged += value; }
			remove { ms_OnCharacterInitialTalkingChanged -= value; }
		}
		public static event OnCharacterEyePositionChangedDelegate OnCharacterEyePositionChanged {
			add { ms_OnCharacterEyePositionChanged += value; }
			remove { ms_OnCharacterEyePositionChanged -= value; }
		}
		public static event OnCharacterEyeSizeChangedDelegate OnCharacterEyeSizeChanged {
			add { ms_OnCharacterEyeSizeChanged += value; }
			remove { ms_OnCharacterEyeSizeChanged -= value; }
		}
		public static event OnCharacterHeadPositionChangedDelegate OnCharacterHeadPositionChanged {
			add { ms_OnCharacterHeadPositionChanged += value; }
			remove { ms_OnCharacterHeadPositionChanged -= value; }
		}
		public static event OnCharacterHeadSpeedChangedDelegate OnCharacterHeadSpeedChanged {
			add { ms_OnCharacterHeadSpeedChanged += value; }
			remove { ms_OnCharacterHeadSpeedChanged -= value; }
		}
		public static event OnCharacterHeadIsLockedChangedDelegate OnCharacterHeadIsLockedChanged {
			add { ms_OnCharacterHeadIsLockedChanged += value; }
			remove { ms_OnCharacterHeadIsLockedChanged -= value; }
		}
		public static event OnCharacterAnimationStateChangedDelegate OnCharacterAnimationStateChanged {
			add { ms_OnCharacterAnimationStateChanged += value; }
			remove { ms_OnCharacterAnimationStateChanged -= value; }
		}
		public static event OnCharacterActionStateChangedDelegate OnCharacterActionStateChanged {
			add { ms_OnCharacterActionStateChanged += value; }
			remove { ms_OnCharacterActionStateChanged -= value; }
		}
		public static event OnCharacterDialogueChangedDelegate OnCharacterDialogueChanged {
			add { ms_OnCharacterDialogueChanged += value; }
			remove { ms_OnCharacterDialogueChanged -= value; }
		}
		/// <summary>
		/// Locomotion follows the same add and remove pairing as every other event in this file.
		/// </summary>
		public static event OnCharacterLocomotionChangedDelegate OnCharacterLocomotionChanged {
			add { ms_OnCharacterLocomotionChanged += value; }
			remove { ms_OnCharacterLocomotionChanged -= value; }
		}
	}
}
