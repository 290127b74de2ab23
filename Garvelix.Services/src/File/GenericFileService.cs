/*
 * Lets the engine fetch data over HTTP in two ways and unzip archives. DownloadData blocks and
 * returns the body in unmanaged memory that stays valid until the next call. StartFileDownload
 * writes a file on a background thread and returns an ID, which the caller polls for percentage,
 * completion or error, may cancel, and hands back through EndFileDownload. The ID table is shared
 * between the caller's thread and Find, and every access locks on the table itself. Each
 * download's progress lives in its own Download object, which only its thread writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using Ionic.Zip;

namespace Garvelix.Services.File
{
    /// <summary>
    /// Downloads over HTTP, each file download on its own thread and known by the ID that
    /// StartFileDownload returns, and unzips with DotNetZip.
    /// </summary>
    public class GenericFileService
        : IFileService
    {
        #region Public Methods

        public static IFileService Create()
        {
            return new GenericFileService();
        }

        public void DownloadData(string url, out DownloadResult result)
        {
            // A fresh result means a failure leaves every field except DownloadReturnCode at its
            // default.
            result = new DownloadResult();

            // The engine reads the bytes through the pointer after this call returns, so the last
            // download's bytes are held until the next call.
            Marshal.FreeHGlobal(m_Data);
            m_Data = IntPtr.Zero;

            // Nothing is thrown to the native caller: an HTTP error answer gives its status code,
            // any other failure 0.
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (MemoryStream memory = new MemoryStream())
                {
                    // The whole body is buffered in memory, so its size is known only once the
                    // copy ends.
                    stream.CopyTo(memory);
                    byte[] bytes = memory.ToArray();

                    m_Data = Marshal.AllocHGlobal(bytes.Length);
                    Marshal.Copy(bytes, 0, m_Data, bytes.Length);

                    result.DownloadReturnCode = (int)response.StatusCode;
                    result.MimeType = response.ContentType;
                    result.DataSize = bytes.Length;
                    result.Data = m_Data;
                    // LocalPath comes from the final URI after any redirect and has no query, so a
                    // path ending in /packs/list.xml gives list.xml.
                    result.Filename = Path.GetFileName(response.ResponseUri.LocalPath);
                }
            }
            catch (Exception e)
            {
                HttpWebResponse response = (e as WebException)?.Response as HttpWebResponse;
                // A 404 answer gives 404, while a name lookup failure or a timeout has no response
                // and gives 0.
                result.DownloadReturnCode = response != null ? (int)response.StatusCode : 0;
            }
        }

        public int StartFileDownload(string url, string fileName)
        {
            Download download = new Download();
            int downloadID;

            lock (m_Downloads)
            {
                // IDs start at 1 and grow by one on each call, so 0 is never handed out. The entry
                // is added before the thread starts, so a poll straight after the return finds it.
                downloadID = ++m_LastDownloadID;
                m_Downloads.Add(downloadID, download);
            }

            // The thread holds the Download object itself, so it keeps updating it even after
            // EndFileDownload drops the entry.
            Thread thread = new Thread(() => Run(download, url, fileName));
            thread.IsBackground = true;
            thread.Name = "GarvelixFileDownload" + downloadID;
            thread.Start();

            return downloadID;
        }

        public int GetFileDownloadPercentage(int downloadID)
        {
            Download download = Find(downloadID);
            // An unknown or ended ID reads as 0 percent, not complete and not in error.
            return download != null ? download.Percentage : 0;
        }

        public bool IsFileDownloadComplete(int downloadID)
        {
            Download download = Find(downloadID);
            return download != null && download.IsComplete;
        }

        public bool IsFileDownloadError(int downloadID)
        {
            Download download = Find(downloadID);
            return download != null && download.IsError;
        }

        public void CancelFileDownload(int downloadID)
        {
            Download download = Find(downloadID);
            if (download != null)
            {
                // Aborting the request ends a read that is waiting on the server.
                download.IsCancelled = true;
                download.Request?.Abort();
            }
        }

        public void EndFileDownload(int downloadID)
        {
            lock (m_Downloads)
            {
                // This only forgets the ID, and removing an unknown ID does nothing.
                m_Downloads.Remove(downloadID);
            }
        }

        public bool UnzipFileToFolder(string inputFile, string outputFolder)
        {
            try
            {
                using (ZipFile zip = ZipFile.Read(inputFile))
                {
                    // Files already in outputFolder are overwritten. Any exception, such as from a
                    // missing or unreadable archive, makes the method return false.
                    zip.ExtractAll(outputFolder, ExtractExistingFileAction.OverwriteSilently);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Clients mustn't be able to create a file service directly.
        /// </summary>
        GenericFileService()
        {
        }

        #region Downloads

        /// <summary>
        /// Reads under the same lock as the writers, since a Dictionary can't be read while it is
        /// being changed. Gives null when the ID is absent.
        /// </summary>
        Download Find(int downloadID)
        {
            lock (m_Downloads)
            {
                Download download;
                m_Downloads.TryGetValue(downloadID, out download);
                return download;
            }
        }

        /// <summary>
        /// Runs on the download's own thread: writes the answer into fileName (creating its
        /// folder), counting the percentage from the answer's length. A cancelled or failed
        /// download leaves no file behind.
        /// </summary>
        void Run(Download download, string url, string fileName)
        {
            try
            {
                // GetFullPath comes first so that a bare name such as data.zip still yields the
                // current folder and not an empty directory name.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));

                // The request is stored before the blocking GetResponse, so CancelFileDownload can
                // abort it even while the connection is still being made.
                download.Request = WebRequest.Create(url);

                using (WebResponse response = download.Request.GetResponse())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = new FileStream(fileName, FileMode.Create))
                {
                    // ContentLength is -1 when the server sends no length; the percentage then
                    // stays at 0 until 100 is set after the loop.
                    long length = response.ContentLength;
                    long received = 0;
                    byte[] buffer = new byte[64 * 1024];
                    int count;

                    while (!download.IsCancelled && (count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, count);
                        received += count;

                        // For example, 32768 bytes received of 65536 gives 50. The product is
                        // taken in long, so large files don't overflow it.
                        if (length > 0)
                            download.Percentage = (int)(received * 100 / length);
                    }
                }

                // A cancel seen by the loop ends it without an exception, and this check keeps
                // such a download from reading as complete.
                if (!download.IsCancelled)
                {
                    download.Percentage = 100;
                    download.IsComplete = true;
                }
            }
            catch (Exception)
            {
                // An abort from CancelFileDownload arrives here as an exception, and it counts as
                // an error only if no cancel was asked for.
                download.IsError = !download.IsCancelled;
            }

            // Errors from the delete are swallowed, so the thread ends quietly.
            if (!download.IsComplete)
            {
                try
                {
                    System.IO.File.Delete(fileName);
                }
                catch (Exception)
                {
                }
            }
        }

        class Download
        {
            /// <summary>
            /// These fields are volatile because the download thread writes them while the caller's
            /// thread reads them without a lock.
            /// </summary>
            public volatile WebRequest Request;
            public volatile int Percentage;
            public volatile bool IsComplete;
            public volatile bool IsError;
            public volatile bool IsCancelled;
        }

        #endregion

        /// <summary>
        /// Maps each live download ID to its state, and is also the lock object for every access.
        /// </summary>
        Dictionary<int, Download> m_Downloads = new Dictionary<int, Download>();
        int m_LastDownloadID;
        /// <summary>
        /// Unmanaged copy of the last DownloadData body, freed at the start of the next call.
        /// </summary>
        IntPtr m_Data;
    }
}
