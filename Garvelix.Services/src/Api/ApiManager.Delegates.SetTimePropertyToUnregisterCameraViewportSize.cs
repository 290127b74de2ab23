/*
 * Declares the delegate signatures that ApiManager uses for its interop entry points. They cover
 * property setters, spawning scene items, countdowns, driving, sound and video recording, uploads,
 * caching, undo and actor locking. Every delegate except ShowMessageBoxExDelegate carries
 * UnmanagedFunctionPointer with the cdecl convention, so it can be bound to or from a native
 * function pointer whose caller cleans up the stack. Strings cross as LPTStr, whose character
 * width depends on the platform, and bools cross as 4-byte Win32 BOOL values. The declarations
 * hold no state and need no call order.
 */
namespace Garvelix.Services.Api
{
    using Garvelix.Services.Data;
    using Garvelix.Services.Data.Character;
    using Garvelix.Services.Data.Prop;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    public static partial class ApiManager
    {
        /// <summary>
        /// propertyID is marked In only, so the marshaller copies it into native memory and copies
        /// no changes back; the same holds for every In string below.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetTimePropertyDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string propertyID, int time);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetVectorPropertyDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string propertyID, float x, float y, float z);

        /// <summary>
        /// isWatermarked travels as a full 4-byte BOOL, so the native side reads an int holding 0
        /// or 1 rather than a single byte.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetVideoFormatDelegate(int videoFormatID, uint codecGUID, [MarshalAs(UnmanagedType.Bool)] bool isWatermarked);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SetVoidPropertyDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string propertyID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetupMakeVideoDelegate([MarshalAs(UnmanagedType.Bool)] bool isSetup);

        /// <summary>
        /// This delegate is public, unlike most here, so code outside ApiManager can name this
        /// signature.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ShowImportObjectDialogDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string fileName);

        /// <summary>
        /// Button labels travel as one string in varButtonLabels, whereas the Ex form below takes
        /// them as a sequence.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ShowMessageBoxDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string title, [In, MarshalAs(UnmanagedType.LPTStr)] string message, [In, MarshalAs(UnmanagedType.LPTStr)] string varButtonLabels, int defaultIndex, int cancelIndex);

        /// <summary>
        /// This delegate has no UnmanagedFunctionPointer attribute, and its generic
        /// IEnumerable&lt;string&gt; parameter cannot be marshalled, so this signature serves
        /// managed callers only.
        /// </summary>
        public delegate void ShowMessageBoxExDelegate(string title, string message, IEnumerable<string> buttonLabels, int defaultIndex, int cancelIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnBackdropDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnCameraDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnCharacterDelegate(int styleID, [In, MarshalAs(UnmanagedType.LPTStr)] string profile);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnEffectDelegate(int effectID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnFavouriteDelegate(ActorTypeID typeID, int favouriteID, [In, MarshalAs(UnmanagedType.LPTStr)] string label);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnLightDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnOnlinePropDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnPropDelegate(int itemID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SpawnTextDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string text, [MarshalAs(UnmanagedType.Bool)] bool isGrouped);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StartCountdownDelegate(int seconds);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StartDrivingDelegate([MarshalAs(UnmanagedType.Bool)] bool isLocked);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int StartMakeVideoDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string fileName);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StartSoundRecordingDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int StartUploadVideoDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string category, [In, MarshalAs(UnmanagedType.LPTStr)] string title, [In, MarshalAs(UnmanagedType.LPTStr)] string description, [In, MarshalAs(UnmanagedType.LPTStr)] string keywords, [In, MarshalAs(UnmanagedType.LPTStr)] string fileName, [MarshalAs(UnmanagedType.Bool)] bool isPrivate);

        /// <summary>
        /// The bool return has no MarshalAs, so default marshalling applies, which for a delegate
        /// return value also reads a 4-byte BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool StartVideoCaptureDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StopCountdownDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int StopDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StopDrivingDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StopSoundDelegate();

        /// <summary>
        /// buffer is marshalled both ways, so native code writes characters into it and they are
        /// copied back into the StringBuilder. bufferLength is passed separately to tell the native
        /// side how many characters it may write, so the builder's capacity must be at least that
        /// many.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StopSoundRecordingDelegate([In, Out, MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, int bufferLength);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StopVideoCaptureDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void StoreActorProfileDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string actorID, int profileID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UncacheActorProfileDelegate(int profileID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UncacheSoundDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string soundID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UncacheTextureDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string textureID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UndoDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UngroupActorDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string actorID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UninstallContentPackDelegate(int packID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UnlockActorDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string actorID);

        /// <summary>
        /// hWindow is an IntPtr, so the handle crosses unchanged as a pointer-sized value; width
        /// crosses as an int and isContinuous as a 4-byte BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void UnregisterCameraViewportSizeDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string actorID, int width, [MarshalAs(UnmanagedType.Bool)] bool isContinuous, IntPtr hWindow);
    }
}
