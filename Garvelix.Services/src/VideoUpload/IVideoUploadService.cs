/*
 * Covers login or authorisation with a monitor that can be started and stopped, category listing,
 * and a single upload. UploadVideo returns only a bool, and GetUploadStatus and CancelUpload take
 * no ID; status reports progress, success and an int error code through ref parameters.
 */
using System.Collections.Generic;

namespace Garvelix.Services.VideoUpload
{
    /// <summary>
    /// Values are implicit, running from NoError at 0 to TooShort at 8; with no access modifier,
    /// the enum is internal to this assembly.
    /// </summary>
    enum UploadErrorType
    {
        NoError,
        UploadCancelled,
        RequiredFieldMissing,
        Deprecated,
        InvalidFieldFormat,
        InvalidValue,
        InvalidCharacter,
        TooLong,
        TooShort
    };

    public interface IVideoUploadService
    {
        bool Login(string username, string password);
        bool IsLoggedIn();
        void RequestAuthorisation();
        void StartAuthorisationMonitor();
        void StopAuthorisationMonitor();
        bool IsAuthorised();
        IEnumerable<string> GetCategories();
        int GetNumberOfCategories();
        string GetCategory(int category);

        bool UploadVideo(string category,
                             string title,
                             string description,
                             string keywords,
                             string filename,
                             bool isPrivate);
        void GetUploadStatus(ref int percentage,
                             ref bool success,
                             ref int UploadErrorType);
        void CancelUpload();
    }
}
