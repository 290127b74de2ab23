/*
 * Declares the signatures that native code uses to call back into the managed ApiManager, covering
 * errors, lifecycle, properties, render layers, sounds, tracks, transport time and the undo
 * buffer. Every delegate marked with UnmanagedFunctionPointer can be turned into a native function
 * pointer called with the Cdecl convention. For those delegates, strings arrive as LPTStr, each
 * bool arrives as a four-byte Win32 BOOL by default, and enums arrive as their underlying
 * integers. The two Ex delegates carry an IEnumerable<string>, which cannot be marshalled, so they
 * can only be used between managed handlers. Any delegate instance handed to native code must stay
 * referenced for as long as native code may call it, or the garbage collector can reclaim it.
 */
using System;
using System.Collections.Generic;

using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Api {
	public static partial class ApiManager {
		#region Delegate type declarations

		/// <summary>
		/// Callback for a reported error, carrying the message, its ErrorID, a user string, a file
		/// name, a line number and a developer string. Each LPTStr argument is copied into a new
		/// managed string for the call, and [In] limits marshalling to the native-to-managed
		/// direction. A handler can therefore keep the strings after it returns, but it cannot send
		/// changes back. ErrorID crosses as its underlying integer, so the native enum must have
		/// the same width.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnErrorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string message, ErrorID errorID, [MarshalAs(UnmanagedType.LPTStr), In] string userString, [MarshalAs(UnmanagedType.LPTStr), In] string fileName, int lineNo, [MarshalAs(UnmanagedType.LPTStr), In] string developerString);

		/// <summary>
		/// Parameterless notifications like this one only need the calling convention to match.
		/// Under Cdecl the native caller, not the handler, removes the arguments from the stack.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnExitDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnFavouritesChangedDelegate();

		/// <summary>
		/// The value argument is present in every call, so hasValue is the only part of this
		/// signature that says whether value means anything. Native code must pass hasValue as a
		/// 32-bit BOOL, not a single byte.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnFloatPropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, float value);

		/// <summary>
		/// Native code supplies these fourteen arguments by position, so this list must match the
		/// native prototype exactly in order and type. Inserting or reordering a float here would
		/// silently shift min, max, value and defaultValue without any marshalling error.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnFloatPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, float min, float max, float value, float defaultValue, float unit0, float unit1, [MarshalAs(UnmanagedType.LPTStr), In] string unitSymbol);

		/// <summary>
		/// The slot index and duration cross as 32-bit ints and volume as a 32-bit float, matching
		/// the native int and float types.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnFoleySoundChangedDelegate(int index, [MarshalAs(UnmanagedType.LPTStr), In] string soundID, [MarshalAs(UnmanagedType.LPTStr), In] string label, float volume, int duration);

		/// <summary>
		/// Native form of the group callback, with the children IDs packed into the single string
		/// varChildrenIDs.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnGroupStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool isPermanent, [MarshalAs(UnmanagedType.LPTStr), In] string varChildrenIDs);
		/// <summary>
		/// Managed-only companion to the delegate above: it has no UnmanagedFunctionPointer
		/// attribute and takes the children as an IEnumerable&lt;string&gt; rather than one string.
		/// Native code cannot be handed an instance of this type.
		/// </summary>
		public delegate void OnGroupStateChangedExDelegate(string actorID, bool isPermanent, IEnumerable<string> childrenIDs);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnInitialiseDelegate();

		/// <summary>
		/// A null native pointer marshals to a null managed string, so handlers of string callbacks
		/// like this one may receive null.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnInputDelegate([MarshalAs(UnmanagedType.LPTStr), In] string input);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnIsValidatingChangedDelegate(bool isValidating);

		/// <summary>
		/// The licence dates arrive as plain strings rather than DateTime values, so any parsing or
		/// comparison is left to the handler. The typeID enum and the licenceType string are
		/// separate arguments and both are passed.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnLicenceChangedDelegate(bool initial, LicenceTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string userName, [MarshalAs(UnmanagedType.LPTStr), In] string startDate, [MarshalAs(UnmanagedType.LPTStr), In] string issuedDate, [MarshalAs(UnmanagedType.LPTStr), In] string endDate, [MarshalAs(UnmanagedType.LPTStr), In] string licenceType, [MarshalAs(UnmanagedType.LPTStr), In] string comment);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnLitModeChangedDelegate(bool isLitMode);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnMemoryChangedDelegate(bool isLowMemory);

		/// <summary>
		/// Private, so only ApiManager can name this type or create an instance of it. Outside code
		/// cannot register a handler for the button index through this delegate type.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void OnMessageBoxButtonClickDelegate(int index);

		/// <summary>
		/// time is an int and volume a float. Their order here must match the native prototype,
		/// because a reordered pair would still marshal without error.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnPlayingSoundChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string soundID, int time, float volume);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnPosedChangedDelegate(bool isPosed);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnPostInitialiseDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName);

		/// <summary>
		/// The title, text and cancel text are three independent strings. Any of them may be null
		/// if native code passes a null pointer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnProgressStartedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string title, [MarshalAs(UnmanagedType.LPTStr), In] string text, [MarshalAs(UnmanagedType.LPTStr), In] string cancelText);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnProgressStoppedDelegate();

		/// <summary>
		/// Reports a change in a property's animation state. initialPropertyID names a second
		/// property alongside propertyID.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnPropertyAnimationChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool isAnimated, [MarshalAs(UnmanagedType.LPTStr), In] string initialPropertyID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnPropertyDeletedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID);

		/// <summary>
		/// Four bools follow the ID, and each is a four-byte BOOL on the native side, so the native
		/// argument block is 16 bytes after the string pointer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnPropertyStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool isVisible, bool isEnabled, bool isReadOnly, bool isAnimatable);

		/// <summary>
		/// layerID and id are separate string arguments, and sortOrder is a 32-bit int.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerAddedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string layerID, [MarshalAs(UnmanagedType.LPTStr), In] string id, int sortOrder);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerLabelChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string layerID, [MarshalAs(UnmanagedType.LPTStr), In] string defaultLabelID, [MarshalAs(UnmanagedType.LPTStr), In] string userLabelID, bool isEditable);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerPropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, [MarshalAs(UnmanagedType.LPTStr), In] string layerID);

		/// <summary>
		/// Like every Spawned delegate here, this one begins with the same seven arguments:
		/// ownerID, propertyID, typeID, label, groupLabel, hasValue and hasDefaultValue. Only the
		/// tail differs, which here is a layer ID and a default ID.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, [MarshalAs(UnmanagedType.LPTStr), In] string layerID, [MarshalAs(UnmanagedType.LPTStr), In] string defaultID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerRemovedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string layerID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerRenderedChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string layerID, bool isRendered);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerSeparateShadowsChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string layerID, bool separateShadows);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRenderLayerVisibleChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string layerID, bool isVisible);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnRequestExitDelegate();

		/// <summary>
		/// colour crosses as an unsigned 32-bit value and is passed through unchanged. index is a
		/// 32-bit signed int.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnScenePaletteChangedDelegate(int index, uint colour);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSetChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, bool hasChanges);

		/// <summary>
		/// Native form of the set-loaded callback, with the history carried in a single string.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSetLoadedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, bool success, [MarshalAs(UnmanagedType.LPTStr), In] string history);
		/// <summary>
		/// Managed-only counterpart of OnSetLoadedDelegate that takes the history as an
		/// IEnumerable&lt;string&gt;. It has no calling-convention attribute and cannot be
		/// marshalled to native code.
		/// </summary>
		public delegate void OnSetLoadedExDelegate(string fileName, bool success, IEnumerable<string> history);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSetLoadingDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSetSavedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, bool success);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSetSavingDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSnappingChangedDelegate(bool isSnapping);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundPropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, [MarshalAs(UnmanagedType.LPTStr), In] string soundID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, [MarshalAs(UnmanagedType.LPTStr), In] string soundID, [MarshalAs(UnmanagedType.LPTStr), In] string defaultSoundID);

		/// <summary>
		/// Reports recording progress on each call as three values: whether recording is active, a
		/// float volume and an int duration.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundRecordingProgressDelegate(bool isRecording, float volume, int duration);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundRecordingStartedDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundRecordingStoppedDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundStartedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string soundID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundStoppedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string soundID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundTrackSoundAddedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID, [MarshalAs(UnmanagedType.LPTStr), In] string soundID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundTrackSoundRemovedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID, [MarshalAs(UnmanagedType.LPTStr), In] string soundID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnSoundTrackStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID, bool isEffect);

		/// <summary>
		/// hasValue and value are independent: value may be a non-null string while hasValue is
		/// false, or null when native code passes a null pointer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnStringPropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, [MarshalAs(UnmanagedType.LPTStr), In] string value);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnStringPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, [MarshalAs(UnmanagedType.LPTStr), In] string value, [MarshalAs(UnmanagedType.LPTStr), In] string defaultValue);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTestModeChangedDelegate(bool isTestMode);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTexturePropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, [MarshalAs(UnmanagedType.LPTStr), In] string textureID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTexturePropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, [MarshalAs(UnmanagedType.LPTStr), In] string textureID, [MarshalAs(UnmanagedType.LPTStr), In] string defaultTextureID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTickDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTickDispatcherDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTimePropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, int time);

		/// <summary>
		/// After the seven shared spawn arguments, time and defaultTime follow as 32-bit ints, the
		/// same type used by OnTimePropertyChangedDelegate.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTimePropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, int time, int defaultTime);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTrackDeletedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID);

		/// <summary>
		/// TrackTypeID crosses as its underlying integer. The three trailing flags are each a
		/// four-byte BOOL, in the fixed order isDurational, isReorderable, isOverlapping.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTrackSpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, [MarshalAs(UnmanagedType.LPTStr), In] string trackID, TrackTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool isDurational, bool isReorderable, bool isOverlapping);

		/// <summary>
		/// Carries the track's label, visibility, colour and default flag in one call, with colour
		/// as an unsigned 32-bit value like the palette callback.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTrackStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID, [MarshalAs(UnmanagedType.LPTStr), In] string label, bool isVisible, uint colour, bool isDefault);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTransportEndTimeChangedDelegate(int end);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTransportStartTimeChangedDelegate(int start);

		/// <summary>
		/// Both arguments are RecordingTypeID values, so one call carries the current state and the
		/// target state together.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTransportStateChangedDelegate(RecordingTypeID currentState, RecordingTypeID targetState);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnTransportTimeChangedDelegate(int currentTime);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnUndoBufferChangedDelegate(bool canUndo, bool canRedo);

		/// <summary>
		/// The vector arrives as three separate float arguments rather than a struct, so native
		/// code passes X, Y and Z in that order.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnVectorPropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, float valueX, float valueY, float valueZ);

		/// <summary>
		/// After the seven shared spawn arguments come twelve floats, four per axis in the order
		/// min, max, value, default, repeated for X, then Y, then Z. For example, defaultValueY is
		/// the eighth of those floats and the fifteenth argument overall. A shift of one position
		/// would misread every later axis.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnVectorPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, float minX, float maxX, float valueX, float defaultValueX, float minY, float maxY, float valueY, float defaultValueY, float minZ, float maxZ, float valueZ, float defaultValueZ);

		#endregion
	}
}
