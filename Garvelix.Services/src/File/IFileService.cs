/*
 * Fetches URL data into an out DownloadResult, runs file downloads tracked by the int ID
 * StartFileDownload returns, and unzips files into folders.
 */
namespace Garvelix.Services.File
{
	public interface IFileService
	{
		void DownloadData(string url, out DownloadResult result);

		int StartFileDownload(string url, string fileName);

		int GetFileDownloadPercentage(int downloadID);

		bool IsFileDownloadComplete(int downloadID);

		bool IsFileDownloadError(int downloadID);

		void CancelFileDownload(int downloadID);

		void EndFileDownload(int downloadID);

		bool UnzipFileToFolder(string inputFile, string outputFolder);
	}
}
