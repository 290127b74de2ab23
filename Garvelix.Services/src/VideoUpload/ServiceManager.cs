/*
 * Hands an IVideoUploadService to unmanaged code as a table of function pointers. Setting Service
 * builds a Callbacks block of six Cdecl delegates over the service's login, category, upload,
 * status and cancel methods. It then passes that block to the native RegisterVideoUploadService.
 * The block stays in a static field so the function pointers native code holds remain valid.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelix.Services.VideoUpload
{
    public static class ServiceManager
    {
        const int ms_MagicNumber = 0x5655504C;

        /// <summary>
        /// No EntryPoint is given, so the native function is looked up by the method name
        /// RegisterVideoUploadService.
        /// </summary>
        [DllImport("Garvelix",
                   CallingConvention = CallingConvention.Cdecl,
                   CharSet = CharSet.Unicode)]
        static extern void RegisterVideoUploadService([MarshalAs(UnmanagedType.LPStruct)] Callbacks callbacks);

        public static IVideoUploadService Service
        {
            get { return ms_Service; }
            set
            {
                // The value must be non-null, since its six methods are read to fill the block.
                ms_Service = value;

                ms_Callbacks = new Callbacks()
                {
                    Login = value.Login,
                    GetNumberOfCategories = value.GetNumberOfCategories,
                    GetCategory = value.GetCategory,
                    UploadVideo = value.UploadVideo,
                    GetUploadStatus = value.GetUploadStatus,
                    CancelUpload = value.CancelUpload,
                };

                RegisterVideoUploadService(ms_Callbacks);
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool LoginDelegate([In, MarshalAs(UnmanagedType.LPTStr)]       string userName,
                                           [In, MarshalAs(UnmanagedType.LPTStr)]       string password);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetNumberOfCategoriesDelegate();

        /// <summary>
        /// The returned name crosses to native code as a platform-default string pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.LPTStr)]
        public delegate string GetCategoryDelegate(int category);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool UploadVideoDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string category,
                                                 [In, MarshalAs(UnmanagedType.LPTStr)] string title,
                                                 [In, MarshalAs(UnmanagedType.LPTStr)] string description,
                                                 [In, MarshalAs(UnmanagedType.LPTStr)] string keywords,
                                                 [In, MarshalAs(UnmanagedType.LPTStr)] string filename,
                                                 bool isPrivate);

        /// <summary>
        /// Native code passes three pointers, and the managed side writes progress, success and an
        /// error type back through them.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void GetUploadStatusDelegate(ref int progress, ref bool success, ref int uploadErrorType);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CancelUploadDelegate();

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        class Callbacks
        {
            /// <summary>
            /// With six function pointers, Size is 4 + 4 + 6 × 8 + 4 = 60 bytes in a 64-bit process
            /// and 4 + 4 + 6 × 4 + 4 = 36 in a 32-bit one.
            /// </summary>
            public int Size = Marshal.SizeOf(typeof(Callbacks));
            public UInt32 Header = ms_MagicNumber;

            public LoginDelegate Login;
            public GetNumberOfCategoriesDelegate GetNumberOfCategories;
            public GetCategoryDelegate GetCategory;
            public UploadVideoDelegate UploadVideo;
            public GetUploadStatusDelegate GetUploadStatus;
            public CancelUploadDelegate CancelUpload;

            public UInt32 Footer = ms_MagicNumber;
        }

        static IVideoUploadService ms_Service;
        static Callbacks ms_Callbacks;
    }
}
