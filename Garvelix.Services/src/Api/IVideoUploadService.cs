/*
 * Contract for a video upload service: log in, request and monitor authorisation, list categories,
 * upload a file, then poll its progress or cancel it.
 */
using System.Collections.Generic;

namespace Garvelix.Services.Api
{
    public interface IVideoUploadService
    {
        bool Login(string usercode, string password);
        bool IsLoggedIn();
        void RequestAuthorisation();
        void StartAuthorisationMonitor();
        void StopAuthorisationMonitor();
        bool IsAuthorised();
        IEnumerable<string> GetCategories();
        int GetNumberOfCategories();
        string GetCategory(int category);
        bool UploadVideo(string category, string title, string description, string keywords, string filename, bool isPrivate);
        /// <summary>
        /// Progress comes back through ref parameters, so callers pass initialised variables that
        /// the implementation overwrites.
        /// </summary>
        void GetUploadStatus(ref int percentage, ref bool success, ref int uploadErrorType);
        void CancelUpload();
    }
}
