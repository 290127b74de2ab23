/*
 * Declares the delegate types through which ApiManager and native code call each other. Each
 * attributed delegate fixes the cdecl calling convention and how its arguments are marshalled, so
 * the native function it stands for must match its parameter order, widths and convention exactly.
 * Strings go out as LPTStr, text comes back through a preallocated StringBuilder paired with its
 * length, and enums cross as their underlying integer. The private delegates can be named only
 * inside ApiManager; the public ones, mostly On... notifications, can be named by other code too.
 * Three Ex delegates carry no marshalling attributes and take sequences instead of one string, so
 * they are for managed use only.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Garvelix.Services.Api {
	public static partial class ApiManager {
		#region Delegate type declarations

		/// <summary>
		/// No arguments and no result. The Cdecl attribute takes effect only when an instance is
		/// bound to a native function pointer or handed to native code as one.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void AbortMakeVideoDelegate();

		/// <summary>
		/// The result is an enum, which crosses as its underlying integer, so the native side must
		/// return a value of the same width. A number with no named member still arrives, cast to
		/// LicenceActivationResult.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate LicenceActivationResult ActivateLicenceDelegate([MarshalAs(UnmanagedType.LPTStr), In] string code);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void AddSoundEventDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID, [MarshalAs(UnmanagedType.LPTStr), In] string soundID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ApplyActorProfileDelegate(int profileID, [MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ApplyFavouriteDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, int favouriteID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int CacheActorProfileDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		/// <summary>
		/// soundID is an in/out buffer. The caller passes a StringBuilder together with its
		/// capacity as soundIDLength, so new StringBuilder(64) goes in as the pair (builder, 64),
		/// and the ID is read from the builder after the call. durationMs and status are only
		/// written by the native side. The bool result is marshalled by default as a 4-byte Win32
		/// BOOL.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool CacheSoundByFileNameDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In, Out] StringBuilder soundID, int soundIDLength, out float durationMs, out int status);

		/// <summary>
		/// Same buffer rule as CacheSoundByFileNameDelegate, with loadIfNotFound placed before the
		/// buffer. Arguments cross by position, so adding or reordering a parameter here has to be
		/// mirrored in the native signature.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool CacheSoundByLocationDelegate([MarshalAs(UnmanagedType.LPTStr), In] string location, [MarshalAs(UnmanagedType.LPTStr), In] string label, bool loadIfNotFound, [MarshalAs(UnmanagedType.LPTStr), In, Out] StringBuilder soundID, int soundIDLength, out float durationMs, out int status);

		/// <summary>
		/// The texture ID comes back the same way as the sound IDs above: textureIDLength must
		/// match the capacity of the textureID builder.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool CacheTextureByFileNameDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, [MarshalAs(UnmanagedType.LPTStr), In, Out] StringBuilder textureID, int textureIDLength);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CancelProgressDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CancelUploadVideoDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CheckLicenceDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int CheckSetBlockTimeDelegate([MarshalAs(UnmanagedType.LPTStr), In] string blockID, int time, int oldTime);

		/// <summary>
		/// guid is a 32-bit unsigned value, not a System.Guid. IsVideoCodecCompatibleDelegate takes
		/// the codec in the same uint form.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool ConfigureVideoCodecDelegate(uint guid);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ConsoleCommandDelegate([MarshalAs(UnmanagedType.LPTStr), In] string command);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CopyActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int CreateCuePointDelegate(int time);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CreateRenderLayerDelegate([MarshalAs(UnmanagedType.LPTStr), In] string id, [MarshalAs(UnmanagedType.LPTStr), In] string joinedActorIDs);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CreateSoundTrackDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void CutActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		/// <summary>
		/// Public, unlike the command delegates around it, so code outside ApiManager can create
		/// instances of it. packID is an int, the same form InstallContentPackDelegate,
		/// GetContentPackLicenceTypeDelegate and OnContentPackStateChangedDelegate take.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void DeclareContentPackDelegate(int packID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string iconUrl);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void DeleteActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void DeleteBlockDelegate([MarshalAs(UnmanagedType.LPTStr), In] string blockID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void DeleteCuePointDelegate(int cuePointID);

		/// <summary>
		/// ActorTypeID is passed by value as its underlying integer. GetNextFavouriteDelegate hands
		/// the type back as a plain ref int instead, so moving between the two forms takes a cast.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void DeleteFavouriteDelegate(ActorTypeID typeID, int favouriteID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void DeleteRenderLayerDelegate([MarshalAs(UnmanagedType.LPTStr), In] string layerID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void DeleteSoundTrackDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void EditActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ExitDelegate();

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void FixBlockTeleportDelegate([MarshalAs(UnmanagedType.LPTStr), In] string blockID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void FixTrackTeleportsDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate ContentPackLicence GetContentPackLicenceTypeDelegate(int packID);

		/// <summary>
		/// Returns a raw IntPtr, which the marshaller does not convert. What it points to, and who
		/// releases it, is decided on the native side.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate IntPtr GetFavouritesDelegate();

		/// <summary>
		/// Takes the name of an array rather than a buffer, so nothing comes back through this
		/// call's own arguments. InitIntArrayDelegate and InitStringArrayDelegate take names of the
		/// same kind, together with a length.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void GetInUseTextureIDsDelegate([MarshalAs(UnmanagedType.LPTStr), In] string arrayName);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate LicenceTypeID GetLicenceLevelDelegate();

		/// <summary>
		/// typeID and favouriteID are ref, so each carries a value in and may come back changed.
		/// label comes back as a raw IntPtr, which the caller turns into a string itself. isLocked
		/// and isExcluded are single bytes rather than the 4-byte BOOL used for bool elsewhere, so
		/// the native side writes one byte each and the caller compares it against zero.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool GetNextFavouriteDelegate(ref int typeID, ref int favouriteID, out IntPtr label, out byte isLocked, out byte isExcluded);

		/// <summary>
		/// All five values are out, so the native side writes every one and nothing is passed in.
		/// Each bool crosses as a 4-byte BOOL by default, and languageID is an unsigned 32-bit
		/// value.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void GetOptionsDelegate(out bool canDirectX11, out bool isDirectX11, out float volume, out bool isMouseInverted, out uint languageID);

		/// <summary>
		/// Both values are ints written by the native side; the call takes no input.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void GetProgressDelegate(out int percentage, out int fadeValue);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void GetRenderingOptionsDelegate(out bool isAntiAliased, out bool isCompositeRenderingSupported, out bool hasDepthPass);

		/// <summary>
		/// Two independent buffers, each followed by its own capacity. plainTextLength describes
		/// plainText and signatureLength describes signature, so each length must match the builder
		/// just before it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool GetRenderPaymentRequestDelegate([MarshalAs(UnmanagedType.LPTStr), In, Out] StringBuilder plainText, int plainTextLength, [MarshalAs(UnmanagedType.LPTStr), In, Out] StringBuilder signature, int signatureLength);

		/// <summary>
		/// Like CacheTextureByFileNameDelegate, but width and height come between the file name and
		/// the output buffer. As before, textureIDLength must match the builder's capacity.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool GetSetTextureIDDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, int width, int height, [MarshalAs(UnmanagedType.LPTStr), In, Out] StringBuilder textureID, int textureIDLength);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate int GetSoundDurationByLocationDelegate([MarshalAs(UnmanagedType.LPTStr), In] string location);

		/// <summary>
		/// Passes three array names, in the order label, guid, isConfigurable. Because the names
		/// are all strings, swapping two of them still compiles and still marshals.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void GetVideoCodecsDelegate([MarshalAs(UnmanagedType.LPTStr), In] string labelArrayName, [MarshalAs(UnmanagedType.LPTStr), In] string guidArrayName, [MarshalAs(UnmanagedType.LPTStr), In] string isConfigurableArrayName);

		/// <summary>
		/// Six array names, all strings, so their order (id, label, width, height, isPremium,
		/// isWatermarkFreePremium) is kept by position alone.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void GetVideoFormatsDelegate([MarshalAs(UnmanagedType.LPTStr), In] string idArrayName, [MarshalAs(UnmanagedType.LPTStr), In] string labelArrayName, [MarshalAs(UnmanagedType.LPTStr), In] string widthArrayName, [MarshalAs(UnmanagedType.LPTStr), In] string heightArrayName, [MarshalAs(UnmanagedType.LPTStr), In] string isPremiumArrayName, [MarshalAs(UnmanagedType.LPTStr), In] string isWatermarkFreePremiumArrayName);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void GroupActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ImportAseDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, bool useIDTexture, bool hasOcclusion, bool mapAlphaToOpacity, bool mapAlphaToOpacityMask, bool mapAlphaToEmissive, bool isTwoSided);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ImportAseCharacterAttachmentDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, int categoryID, [MarshalAs(UnmanagedType.LPTStr), In] string fileName);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ImportCharacterAnimationDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, [MarshalAs(UnmanagedType.LPTStr), In] string fileName);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ImportFbxDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, bool useAbsoluteSpawning, bool useAutoGrouping, bool abortOnErrors);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void ImportFbxCharacterAttachmentDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, int categoryID, [MarshalAs(UnmanagedType.LPTStr), In] string fileName);

		/// <summary>
		/// Public, so code outside ApiManager can supply it. It takes an array name and a length,
		/// the same kind of name GetInUseTextureIDsDelegate, GetVideoCodecsDelegate and
		/// GetVideoFormatsDelegate pass.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void InitIntArrayDelegate([MarshalAs(UnmanagedType.LPTStr), In] string name, int length);

		/// <summary>
		/// Same parameters as InitIntArrayDelegate, yet a distinct type. A lambda converts to
		/// either one, so only the delegate type chosen decides which of the two it becomes.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void InitStringArrayDelegate([MarshalAs(UnmanagedType.LPTStr), In] string name, int length);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void InstallContentPackDelegate(int packID);

		/// <summary>
		/// FeatureTypeID crosses as its underlying integer, and the answer comes back as a 4-byte
		/// BOOL.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool IsFeatureLicencedDelegate(FeatureTypeID featureID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool IsRenderPurchasedDelegate();

		/// <summary>
		/// Takes the codec value in the same uint form as ConfigureVideoCodecDelegate, plus a width
		/// and height as ints.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool IsVideoCodecCompatibleDelegate(uint guid, int width, int height);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void LoadOnlineSetDelegate(int setID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void LoadSetDelegate([MarshalAs(UnmanagedType.LPTStr), In] string fileName, bool canCancel);

		/// <summary>
		/// The looked-up text comes back in buffer, whose capacity must be passed as bufferLength.
		/// The result is a bool, marshalled as a 4-byte BOOL.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate bool LocaliseDelegate([MarshalAs(UnmanagedType.LPTStr), In] string sectionID, [MarshalAs(UnmanagedType.LPTStr), In] string stringID, [MarshalAs(UnmanagedType.LPTStr), In, Out] StringBuilder buffer, int bufferLength);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void LockActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void LogDelegate([MarshalAs(UnmanagedType.LPTStr), In] string text);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void LookAtActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void MoveToActorDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		/// <summary>
		/// First of the public On... notification shapes, each taking the affected ID first and
		/// plain values after it. An In LPTStr argument reaches a managed handler as a new managed
		/// string, so the handler may keep it after returning. If an instance is handed to native
		/// code as a function pointer, a managed reference to it must be held for as long as native
		/// code may call it, or the garbage collector can reclaim it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorCanResetChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool canReset);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorChoosableStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool isChoosable);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorClipboardStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool canCut, bool canCopy, bool canDelete);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorDeletedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorDoubleClickedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		/// <summary>
		/// Four floats follow the actor ID and cross by position, so their order must match the
		/// native caller exactly.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorDrivingChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, float movementSpeed, float rotationSpeed, float accelTime, float gravityScale);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorFavouritesChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool canSaveFavourite, bool canApplyFavourite);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorGroupStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool isGroupable, bool canGroup, bool canUngroup);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorInitialisedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorLabelChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, [MarshalAs(UnmanagedType.LPTStr), In] string defaultLabel, [MarshalAs(UnmanagedType.LPTStr), In] string userLabel, bool isEditable);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorLockStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool isLockable, bool isLocked);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorRenderLayerChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, [MarshalAs(UnmanagedType.LPTStr), In] string renderLayerID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorRightClickedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		/// <summary>
		/// typeID crosses as ActorTypeID's underlying integer, and itemID as a plain int.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnActorSpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, ActorTypeID typeID, int itemID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnBlockDeletedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string blockID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnBlockSpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string trackID, [MarshalAs(UnmanagedType.LPTStr), In] string blockID);

		/// <summary>
		/// colour crosses unchanged as 32 unsigned bits, and typeID as BlockTypeID's integer. The
		/// two bools are 4-byte BOOLs.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnBlockStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string blockID, BlockTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, bool isVisible, uint colour, bool isFixAvailable);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnBlockTimeChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string blockID, int time, int duration, int desiredDuration);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnBoolPropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, bool value);

		/// <summary>
		/// Every spawned-property shape shares these first five parameters and the two has-flags.
		/// Each then adds its value and default in its own type: bool here, a choices string with
		/// indices for choice properties, and uint for colours.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnBoolPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, bool value, bool defaultValue);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCameraRollChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string cameraID, int roll);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCameraTextureChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string cameraID, [MarshalAs(UnmanagedType.LPTStr), In] string textureID, int width, int height);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCameraTrackChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string initialID, [MarshalAs(UnmanagedType.LPTStr), In] string activeID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterActionStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, int index, [MarshalAs(UnmanagedType.LPTStr), In] string actionID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterAnimationStateChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, int initialMoodID, int initialStateID, int currentAnimID);

		/// <summary>
		/// varAnimIDs arrives as one string. OnCharacterAnimSetChangedExDelegate below takes the
		/// same actorID with the IDs as a sequence.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterAnimSetChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, [MarshalAs(UnmanagedType.LPTStr), In] string varAnimIDs);
		/// <summary>
		/// No UnmanagedFunctionPointer and no MarshalAs: IEnumerable&lt;string&gt; has no native
		/// form, so this shape can only be used with managed handlers.
		/// </summary>
		public delegate void OnCharacterAnimSetChangedExDelegate(string actorID, IEnumerable<string> animIDs);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterDialogueChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, [MarshalAs(UnmanagedType.LPTStr), In] string dialogueTrackID, bool isTalking);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterEyePositionChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, float x, float y);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterEyeSizeChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, float size);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterHeadIsLockedChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool isLocked);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterHeadPositionChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, float x, float y);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterHeadSpeedChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, float speed);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterInitialTalkingChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, bool isTalking);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterItemAttachedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, int categoryID, [MarshalAs(UnmanagedType.LPTStr), In] string characterID);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCharacterLocomotionChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID, LocomotionMode locomotionMode, bool isOnTheSpot);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnChoicePropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, int selectedIndex);

		/// <summary>
		/// The choices arrive as one string, varChoices, followed by the selected and default
		/// indices as ints.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnChoicePropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, [MarshalAs(UnmanagedType.LPTStr), In] string varChoices, int selectedIndex, int defaultSelectedIndex);
		/// <summary>
		/// Same parameters as OnChoicePropertySpawnedDelegate, except that the choices are a
		/// sequence of strings. With no marshalling attributes, it is for managed handlers only.
		/// </summary>
		public delegate void OnChoicePropertySpawnedExDelegate(string ownerID, string propertyID, PropertyTypeID typeID, string label, string groupLabel, bool hasValue, bool hasDefaultValue, IEnumerable<string> choices, int selectedIndex, int defaultSelectedIndex);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnChosenActorChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		/// <summary>
		/// All chosen actor IDs arrive together as one string, varActorIDs.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnChosenActorsChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string varActorIDs);
		/// <summary>
		/// Carries the chosen actor IDs as a sequence. Like the other Ex shapes, it has no native
		/// form.
		/// </summary>
		public delegate void OnChosenActorsChangedExDelegate(IEnumerable<string> actorIDs);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnClipboardChangedDelegate(bool canCut, bool canCopy, bool canPaste);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnColourPropertyChangedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string propertyID, bool hasValue, uint value);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnColourPropertySpawnedDelegate([MarshalAs(UnmanagedType.LPTStr), In] string ownerID, [MarshalAs(UnmanagedType.LPTStr), In] string propertyID, PropertyTypeID typeID, [MarshalAs(UnmanagedType.LPTStr), In] string label, [MarshalAs(UnmanagedType.LPTStr), In] string groupLabel, bool hasValue, bool hasDefaultValue, uint value, uint defaultValue);

		/// <summary>
		/// Two enums cross as their underlying integers ahead of the version string, so each must
		/// keep its width on both sides.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnContentPackStateChangedDelegate(int packID, ContentPackInstalledState installedState, ContentPackUpdateState updateState, [MarshalAs(UnmanagedType.LPTStr), In] string version);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnCountdownTickDelegate(int seconds);

		/// <summary>
		/// index and colour cross as an int and a 32-bit unsigned value.
		/// OnDirectTexturePaletteChangedDelegate uses the same index with a texture ID in place of
		/// the colour.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnDirectColourPaletteChangedDelegate(int index, uint colour);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnDirectorDrivingChangedDelegate(bool isDirectorLocked, bool isRotationLocked);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnDirectTexturePaletteChangedDelegate(int index, [MarshalAs(UnmanagedType.LPTStr), In] string textureID);

		/// <summary>
		/// Same parameters as the private EditActorDelegate, but public. The two are distinct
		/// delegate types, so an instance of one can't be assigned to a variable of the other.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void OnEditActorRequestDelegate([MarshalAs(UnmanagedType.LPTStr), In] string actorID);

		#endregion
	}
}
