/*
 * Carries the outcome of one download across the native boundary: a return code, MIME type, file
 * name, and a data pointer with its byte count.
 */
using System;
using System.Runtime.InteropServices;

namespace Garvelix.Services.File
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class DownloadResult
    {
        public int DownloadReturnCode;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string MimeType;

        public int DataSize;

        public IntPtr Data;

        [MarshalAs(UnmanagedType.LPTStr)]
        public string Filename;
    }
}
