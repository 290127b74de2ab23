namespace Garvelix.Services.Api {
	public static partial class ApiManager {
		/// <summary>
		/// Each event forwards subscriptions to a static delegate field declared elsewhere in this
		/// partial class; because these are custom accessors, raising must go through that field,
		/// not the event name.
		/// </summary>
		public static event OnActorLabelChangedDelegate OnActorLabelChanged {
			// Delegate += builds a new combined delegate, so handlers already snapshotted by a
			// raise are unaffected by a later add; this accessor takes no lock, so concurrent adds
			// from other threads can lose one another.
			add { je += value; }
			// Removing a handler that was never added leaves the field unchanged. With duplicates,
			// only the last matching registration is removed.
			remove { je -= value; }
		}
		public static event OnActorChoosableStateChangedDelegate OnActorChoosableStateChanged {
			add { jf += value; }
			remove { jf -= value; }
		}
		public static event OnActorClipboardStateChangedDelegate OnActorClipboardStateChanged {
			add { jg += value; }
			remove { jg -= value; }
		}
		public static event OnActorGroupStateChangedDelegate OnActorGroupStateChanged {
			add { jh += value; }
			remove { jh -= value; }
		}
		public static event OnActorLockStateChangedDelegate OnActorLockStateChanged {
			add { ji += value; }
			remove { ji -= value; }
		}
		public static event OnActorRenderLayerChangedDelegate OnActorRenderLayerChanged {
			add { jj += value; }
			remove { jj -= value; }
		}
		public static event OnActorCanResetChangedDelegate OnActorCanResetChanged {
			add { jk += value; }
			remove { jk -= value; }
		}

		/// <summary>
		/// Static events keep every subscriber reachable for the life of the application, so
		/// objects that subscribe here stay alive until they remove their handler.
		/// </summary>
		public static event OnChosenActorChangedDelegate OnChosenActorChanged {
			add { jl += value; }
			remove { jl -= value; }
		}
		/// <summary>
		/// This event uses its own delegate type and backing field, separate from the single-choice
		/// event above, so subscribing to one does not deliver the other.
		/// </summary>
		public static event OnChosenActorsChangedExDelegate OnChosenActorsChanged {
			add { jm += value; }
			remove { jm -= value; }
		}
		public static event OnActorDrivingChangedDelegate OnActorDrivingChanged {
			add { jn += value; }
			remove { jn -= value; }
		}
		public static event OnActorFavouritesChangedDelegate OnActorFavouritesChanged {
			add { jo += value; }
			remove { jo -= value; }
		}

		public static event OnGroupStateChangedExDelegate OnGroupStateChanged {
			add { jp += value; }
			remove { jp -= value; }
		}

		public static event OnCameraTrackChangedDelegate OnCameraTrackChanged {
			add { jq += value; }
			remove { jq -= value; }
		}
		public static event OnCameraTextureChangedDelegate OnCameraTextureChanged {
			add { jr += value; }
			remove { jr -= value; }
		}
		public static event OnCameraRollChangedDelegate OnCameraRollChanged {
			add { js += value; }
			remove { js -= value; }
		}

		public static event OnCharacterInitialTalkingChangedDelegate OnCharacterInitialTalkingChanged {
			add { jt += value; }
			remove { jt -= value; }
		}
		public static event OnCharacterEyePositionChangedDelegate OnCharacterEyePositionChanged {
			add { ju += value; }
			remove { ju -= value; }
		}
		public static event OnCharacterEyeSizeChangedDelegate OnCharacterEyeSizeChanged {
			add { jv += value; }
			remove { jv -= value; }
		}
		public static event OnCharacterHeadPositionChangedDelegate OnCharacterHeadPositionChanged {
			add { jw += value; }
			remove { jw -= value; }
		}
		public static event OnCharacterHeadSpeedChangedDelegate OnCharacterHeadSpeedChanged {
			add { jx += value; }
			remove { jx -= value; }
		}
		public static event OnCharacterHeadIsLockedChangedDelegate OnCharacterHeadIsLockedChanged {
			add { jy += value; }
			remove { jy -= value; }
		}
		public static event OnCharacterAnimationStateChangedDelegate OnCharacterAnimationStateChanged {
			add { jz += value; }
			remove { jz -= value; }
		}
		public static event OnCharacterActionStateChangedDelegate OnCharacterActionStateChanged {
			add { ka += value; }
			remove { ka -= value; }
		}
		public static event OnCharacterDialogueChangedDelegate OnCharacterDialogueChanged {
			add { kb += value; }
			remove { kb -= value; }
		}
		public static event OnCharacterLocomotionChangedDelegate OnCharacterLocomotionChanged {
			add { kc += value; }
			remove { kc -= value; }
		}

		static OnActorLabelChangedDelegate je;
		static OnActorChoosableStateChangedDelegate jf;
		static OnActorClipboardStateChangedDelegate jg;
		static OnActorGroupStateChangedDelegate jh;
		static OnActorLockStateChangedDelegate ji;
		static OnActorRenderLayerChangedDelegate jj;
		static OnActorCanResetChangedDelegate jk;
		static OnChosenActorChangedDelegate jl;
		static OnChosenActorsChangedExDelegate jm;
		static OnActorDrivingChangedDelegate jn;
		static OnActorFavouritesChangedDelegate jo;
		static OnGroupStateChangedExDelegate jp;
		static OnCameraTrackChangedDelegate jq;
		static OnCameraTextureChangedDelegate jr;
		static OnCameraRollChangedDelegate js;
		static OnCharacterInitialTalkingChangedDelegate jt;
		static OnCharacterEyePositionChangedDelegate ju;
		static OnCharacterEyeSizeChangedDelegate jv;
		static OnCharacterHeadPositionChangedDelegate jw;
		static OnCharacterHeadSpeedChangedDelegate jx;
		static OnCharacterHeadIsLockedChangedDelegate jy;
		static OnCharacterAnimationStateChangedDelegate jz;
		static OnCharacterActionStateChangedDelegate ka;
		static OnCharacterDialogueChangedDelegate kb;
		static OnCharacterLocomotionChangedDelegate kc;
	}
}
