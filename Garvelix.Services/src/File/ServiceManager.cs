/*
 * Hands an IFileService to unmanaged code as a table of function pointers. Setting Service stores
 * the service, wraps each of its eight methods in a Cdecl delegate inside a Callbacks block, and
 * passes that block to the native RegisterFileService. Native code then calls back into the
 * service through those pointers. The block is kept in a static field so the delegates stay alive
 * for as long as native code may call them.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Garvelix.Services.File
{
    public static class ServiceManager
    {
        /// <summary>
        /// Written into both the header and the footer of the callback block.
        /// </summary>
        const int ms_MagicNumber = 0x46494C45;

        [DllImport("Garvelix",
                   CallingConvention = CallingConvention.Cdecl,
                   CharSet = CharSet.Unicode,
                   EntryPoint = "RegisterFileService")]
        static extern void RegisterFileService([MarshalAs(UnmanagedType.LPStruct)] Callbacks callbacks);

        public static IFileService Service
        {
            get { return ms_Service; }
            set
            {
                // The value must not be null, as each of its methods is read to build the
                // callbacks.
                ms_Service = value;

                ms_Callbacks = new Callbacks()
                {
                    DownloadData = value.DownloadData,
                    StartFileDownload = value.StartFileDownload,
                    GetFileDownloadPercentage = value.GetFileDownloadPercentage,
                    IsFileDownloadComplete = value.IsFileDownloadComplete,
                    IsFileDownloadError = value.IsFileDownloadError,
                    CancelFileDownload = value.CancelFileDownload,
                    EndFileDownload = value.EndFileDownload,
                    UnzipFileToFolder = value.UnzipFileToFolder
                };

                // Each set registers a fresh block, and the previous one is dropped from the
                // static field once replaced.
                RegisterFileService(ms_Callbacks);
            }
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DownloadDataDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string url, out DownloadResult result);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int StartFileDownloadDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string url, [In, MarshalAs(UnmanagedType.LPTStr)] string fileName);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int GetFileDownloadPercentageDelegate(int downloadID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool IsFileDownloadCompleteDelegate(int downloadID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool IsFileDownloadErrorDelegate(int downloadID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void CancelFileDownloadDelegate(int downloadID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void EndFileDownloadDelegate(int downloadID);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate bool UnzipFileToFolderDelegate([In, MarshalAs(UnmanagedType.LPTStr)] string inputFile, [In, MarshalAs(UnmanagedType.LPTStr)] string outputFile);

        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        class Callbacks
        {
            /// <summary>
            /// Size counts the delegates as native function pointers. With Pack = 4 it is 4 + 4 + 8
            /// × 8 + 4 = 76 bytes in a 64-bit process, and 4 + 4 + 8 × 4 + 4 = 44 in a 32-bit one.
            /// </summary>
            public int Size = Marshal.SizeOf(typeof(Callbacks));
            public UInt32 Header = ms_MagicNumber;

            /// <summary>
            /// The order of these fields is the order in which native code reads the pointers, so
            /// it must not change.
            /// </summary>
            public DownloadDataDelegate DownloadData;
            public StartFileDownloadDelegate StartFileDownload;
            public GetFileDownloadPercentageDelegate GetFileDownloadPercentage;
            public IsFileDownloadCompleteDelegate IsFileDownloadComplete;
            public IsFileDownloadErrorDelegate IsFileDownloadError;
            public CancelFileDownloadDelegate CancelFileDownload;
            public EndFileDownloadDelegate EndFileDownload;
            public UnzipFileToFolderDelegate UnzipFileToFolder;

            public UInt32 Footer = ms_MagicNumber;
        }

        static IFileService ms_Service;
        static Callbacks ms_Callbacks;
    }
}
