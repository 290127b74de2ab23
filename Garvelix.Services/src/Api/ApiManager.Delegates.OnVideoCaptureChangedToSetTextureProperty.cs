/*
 * Declares the delegate signatures that ApiManager uses at its native boundary. Each is marked for
 * conversion to or from an unmanaged cdecl function pointer, so an instance can be handed to
 * native code, or a native address can be wrapped and called as a delegate. Strings are declared
 * LPTStr and [In], so they cross as null-terminated platform-width character pointers (wide
 * characters on Windows) and travel one way only. bool parameters and returns use the default
 * 4-byte BOOL marshaling, enums cross as their underlying integers, and handles and buffers pass
 * as raw IntPtr. Every parameter list, type and order must match the native function exactly,
 * because the runtime cannot detect a mismatch and the other side would simply read wrong values.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelix.Services.Api
{
    public static partial class ApiManager
    {
        /// <summary>
        /// Public, so code outside ApiManager can create an instance. Any instance turned into a
        /// function pointer must stay referenced from managed code for as long as native code may
        /// call it, since the pointer alone does not keep the delegate from being
        /// garbage-collected.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnVideoCaptureChangedDelegate(bool isCapturing, [MarshalAs(UnmanagedType.LPTStr),In] string textureID);

        /// <summary>
        /// Three values cross by value: an int, an unsigned 32-bit integer and a BOOL. The void
        /// return means the caller gets nothing back.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnVideoFormatChangedDelegate(int formatID, UInt32 codecGuid, bool isWatermarked);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnVideoUploadCompletedDelegate(bool success);

        /// <summary>
        /// All four flags are positional bools, so swapping two of them on either side still
        /// compiles and only shows up as values landing in the wrong parameter.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnVisibilityChangedDelegate(bool areCamerasVisible, bool areLightsVisible, bool areEffectsVisible, bool areInvisibleVisible);

        /// <summary>
        /// PropertyTypeID crosses as its underlying integer, so its numeric values must agree with
        /// the native enumeration. A null string in any of the four text slots reaches the other
        /// side as a null pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnVoidPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr),In] string ownerID, [MarshalAs(UnmanagedType.LPTStr),In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr),In] string label, [MarshalAs(UnmanagedType.LPTStr),In] string groupLabel);

        /// <summary>
        /// Private nested delegate types like this one can be named only from ApiManager's own
        /// partial parts, so changing one affects only that class and the native function it
        /// matches.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void PasteDelegate();

        /// <summary>
        /// Each ID is marshaled as a temporary native string that lives only for the duration of
        /// the call. Native code has to copy the text if it keeps it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void PlayCharacterActionDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, [MarshalAs(UnmanagedType.LPTStr),In] string actionID);

        /// <summary>
        /// The int result is returned unchanged to the managed caller. Nothing in this signature
        /// constrains which values it may take.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PlayDelegate();

        /// <summary>
        /// This shares its two leading IDs with PlayCharacterActionDelegate, but the trailing BOOL
        /// makes the two types incompatible, and one cannot be bound to the other's native
        /// function.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void PreviewCharacterActionDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, [MarshalAs(UnmanagedType.LPTStr),In] string actionID, bool forceState);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void PreviewSoundDelegate([MarshalAs(UnmanagedType.LPTStr),In] string soundID);

        /// <summary>
        /// countdownSeconds is a plain int with no range enforced here, so zero or negative values
        /// reach the other side as given. The int result comes back the same way.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int RecordDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int countdownSeconds);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void RedoDelegate();

        /// <summary>
        /// hWindow is passed through untouched as IntPtr; the marshaler neither checks nor owns the
        /// handle. Only a width and a continuity flag accompany it, with no height.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void RegisterCameraViewportSizeDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int width, bool isContinuous, IntPtr hWindow);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ReleaseCharacterHeadPositionDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID);

        /// <summary>
        /// ActorTypeID crosses as its underlying integer, ahead of an int ID and a label string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void RenameFavouriteDelegate(ActorTypeID typeID, int favouriteID, [MarshalAs(UnmanagedType.LPTStr),In] string label);

        /// <summary>
        /// Both arguments are opaque IntPtr values, so nothing is converted or copied and the
        /// addresses cross exactly as given.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void RenderCameraViewportDelegate(IntPtr hWindow, IntPtr hViewport);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void RequestSoundWaveDataDelegate([MarshalAs(UnmanagedType.LPTStr),In] string soundID);

        /// <summary>
        /// Public. pData is a raw address and the marshaler copies nothing, so the receiver gets
        /// only the pointer and dataSize and must read any bytes through that pointer while it is
        /// still valid. numChannels and sampleRate arrive as plain ints.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetSoundWaveDataDelegate([MarshalAs(UnmanagedType.LPTStr),In] string soundID, int numChannels, int sampleRate, IntPtr pData, int dataSize);

        /// <summary>
        /// Takes one string named command, marshaled like every other string here. No reply comes
        /// back through this signature.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void RequestTextureDataDelegate([MarshalAs(UnmanagedType.LPTStr),In] string command);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ResetActorToDefaultsDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ResetAllTracksDelegate();

        /// <summary>
        /// This differs from ResetAllTracksDelegate only by its trackID argument; the two must not
        /// be confused when binding native entry points.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ResetTrackDelegate([MarshalAs(UnmanagedType.LPTStr),In] string trackID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SaveFavouriteDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, [MarshalAs(UnmanagedType.LPTStr),In] string label);

        /// <summary>
        /// canCancel crosses as a 4-byte BOOL after the file name string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SaveSetDelegate([MarshalAs(UnmanagedType.LPTStr),In] string fileName, bool canCancel);

        /// <summary>
        /// isLast is sent as a BOOL with each actor ID.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SelectActorDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, bool isLast);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SelectAllDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SelectNoneDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetActiveCameraDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetIsPosedDelegate(bool isPosed);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetIsSnappingDelegate(bool isSnapping);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetIsValidatingDelegate(bool isValidating);

        /// <summary>
        /// The four floats follow the ID in a fixed order and cross as 32-bit values, so any double
        /// on the managed side is narrowed before the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetActorDrivingDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, float movementSpeed, float rotationSpeed, float accelTime, float gravityScale);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetActorLabelDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, [MarshalAs(UnmanagedType.LPTStr),In] string label);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetActorRenderLayerDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, [MarshalAs(UnmanagedType.LPTStr),In] string renderLayerID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetBlockTimeDelegate([MarshalAs(UnmanagedType.LPTStr),In] string blockID, int time);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetBoolPropertyDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, bool value);

        /// <summary>
        /// roll and displayPathTime are both int, so any fractional value must be rounded by the
        /// caller before the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCameraRollDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int roll, int displayPathTime);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCamerasVisibleDelegate(bool isVisible);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCanProcessMouseWheelDelegate(bool isAllowed);

        /// <summary>
        /// The int index sits between the two strings, so the argument order is string, int,
        /// string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterActionButtonDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int index, [MarshalAs(UnmanagedType.LPTStr),In] string actionID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterAttachmentItemDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int itemID);

        /// <summary>
        /// categoryID and itemID are adjacent ints, so transposing them compiles without complaint.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterAttachmentPropDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int categoryID, int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterDialogueTrackDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, [MarshalAs(UnmanagedType.LPTStr),In] string soundTrackID);

        /// <summary>
        /// x and y cross as 32-bit floats, in that order, after the actor ID.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterEyePositionDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, float x, float y);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterEyeSizeDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, float size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterHeadPositionDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, float x, float y);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterHeadSpeedDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, float speed);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterInitialMoodDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int moodID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterInitialStateDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, int stateID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterInitialTalkingDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, bool isTalking);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterIsTalkingDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, bool isTalking);

        /// <summary>
        /// LocomotionMode crosses as its underlying integer, followed by a BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCharacterLocomotionModeDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, LocomotionMode locomotionMode, bool isOnTheSpot);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetChoicePropertyDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, int value);

        /// <summary>
        /// colour is an unsigned 32-bit packed value. This signature fixes only its width, not how
        /// channels are laid out within it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetColourPropertyDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, UInt32 colour);

        /// <summary>
        /// Both values are ints, with the ID first and the time second.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCuePointDelegate(int cuePointID, int time);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetCurrentTimeDelegate(int time);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetDirectColourPaletteDelegate(int index, UInt32 colour);

        /// <summary>
        /// DirectLevel and DirectAction both cross as their underlying integers, so their numeric
        /// values must agree with the native definitions.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetDirectDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, DirectLevel level, DirectAction action);

        /// <summary>
        /// Both textureID and colour are always passed, whatever isColour holds. The BOOL sits
        /// between the int index and the string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetDirectTexturePaletteDelegate(int index, bool isColour, [MarshalAs(UnmanagedType.LPTStr),In] string textureID, UInt32 colour);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetDirectorDrivingDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID, bool isDirectorLocked, bool isRotationLocked);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetEffectsVisibleDelegate(bool isVisible);

        /// <summary>
        /// Public, with a single string argument that may be null and then arrives as a null
        /// pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetEmptyTextureIDDelegate([MarshalAs(UnmanagedType.LPTStr),In] string textureID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetEndTimeDelegate(int time);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetFloatPropertyDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, float value);

        /// <summary>
        /// The int result goes back to the managed caller unchanged.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetFoleySoundDelegate(int index, [MarshalAs(UnmanagedType.LPTStr),In] string soundID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetInitialCameraDelegate([MarshalAs(UnmanagedType.LPTStr),In] string actorID);

        /// <summary>
        /// Public. The array is identified by a name string, and a single int element is sent for
        /// each call with its index.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetIntArrayItemDelegate([MarshalAs(UnmanagedType.LPTStr),In] string name, int index, int item);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetInvisibleVisibleDelegate(bool isVisible);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetLightsVisibleDelegate(bool isVisible);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetLitModeDelegate(bool isLitMode);

        /// <summary>
        /// percentage is a plain int with no range enforced by the signature.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetModalFadeDelegate(bool isModal, int percentage);

        /// <summary>
        /// Two BOOLs, a float volume and an unsigned 32-bit languageID cross in this exact order.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetOptionsDelegate(bool isDirectX11, float volume, bool isMouseInverted, UInt32 languageID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetPropertyIsAnimatedDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, bool isAnimated);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetPropertyIsDraggingDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, bool isDragging);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetRenderLayerLabelDelegate([MarshalAs(UnmanagedType.LPTStr),In] string layerID, [MarshalAs(UnmanagedType.LPTStr),In] string label);

        /// <summary>
        /// Takes a single string named joinedLayerID rather than a list, so everything it carries
        /// must fit in one marshaled string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetRenderLayerOrderDelegate([MarshalAs(UnmanagedType.LPTStr),In] string joinedLayerID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetRenderLayerPropertyDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, [MarshalAs(UnmanagedType.LPTStr),In] string layerID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetRenderLayerRenderedDelegate([MarshalAs(UnmanagedType.LPTStr),In] string layerID, bool isRendered);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetRenderLayerSeparateShadowsDelegate([MarshalAs(UnmanagedType.LPTStr),In] string layerID, bool separateShadows);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetRenderLayerVisibleDelegate([MarshalAs(UnmanagedType.LPTStr),In] string layerID, bool isVisible);

        /// <summary>
        /// The bool result is read from a 4-byte BOOL, so any nonzero native value becomes true and
        /// only zero becomes false.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool SetRenderPaymentResponseDelegate([MarshalAs(UnmanagedType.LPTStr),In] string plainText, [MarshalAs(UnmanagedType.LPTStr),In] string signatureText);

        /// <summary>
        /// Two BOOLs, each marshaled as 4 bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetRenderingOptionsDelegate(bool isAntiAliased, bool hasDepthPass);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetScenePaletteDelegate(int index, UInt32 colour);

        /// <summary>
        /// Two strings come first, then an int startTime and a float volume.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetSoundTrackDelegate([MarshalAs(UnmanagedType.LPTStr),In] string trackID, [MarshalAs(UnmanagedType.LPTStr),In] string soundID, int startTime, float volume);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetSoundVolumeDelegate([MarshalAs(UnmanagedType.LPTStr),In] string soundID, float volume);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetStartTimeDelegate(int time);

        /// <summary>
        /// Public, with the same shape as SetIntArrayItemDelegate except that the item is a string,
        /// marshaled as a temporary native copy.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetStringArrayItemDelegate([MarshalAs(UnmanagedType.LPTStr),In] string name, int index, [MarshalAs(UnmanagedType.LPTStr),In] string item);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetStringPropertyDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, [MarshalAs(UnmanagedType.LPTStr),In] string value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetTestModeDelegate(bool isTestMode);

        /// <summary>
        /// Public. pData is a raw pointer, and the signature carries format, width and height but
        /// no byte count. The BOOL and colour trail the buffer arguments.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetTextureDataDelegate([MarshalAs(UnmanagedType.LPTStr),In] string textureID, TextureFormat format, int width, int height, IntPtr pData, bool isColour, UInt32 colour);

        /// <summary>
        /// This carries the same isColour, textureID and colour tail as
        /// SetDirectTexturePaletteDelegate, but the target is identified by a property ID string
        /// instead of an int index.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetTexturePropertyDelegate([MarshalAs(UnmanagedType.LPTStr),In] string propertyID, bool isColour, [MarshalAs(UnmanagedType.LPTStr),In] string textureID, UInt32 colour);
    }
}
