/*
 * Tests GenericFileService's threaded downloads, its one-call DownloadData and its zip extraction,
 * and also the content-pack download that goes through XmlDataService. Downloads run on another
 * thread, so each test starts one and then polls with SpinWait.SpinUntil for up to 10 seconds. The
 * ManualResetEvent holds back the second half of /slow, which lets a test catch a download halfway
 * through. Every test instance has its own temp folder and its own listener port.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Garvelix.Services.Data;
using Garvelix.Services.File;
using Xunit;

namespace Garvelix.Tests
{
	/// <summary>
	/// The file service as the engine and XmlDataService's content-pack download use it, against an
	/// HTTP server on 127.0.0.1 that the test starts: /ContentPack.exe answers bytes, /slow answers
	/// half of them and waits, anything else is not found.
	/// </summary>
	public class FileServiceTests : IDisposable
	{
		readonly string m_Directory = Path.Combine(Path.GetTempPath(), "GarvelixFiles" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The 300000 seeded random bytes are the expected file contents, and /slow stops after
		/// 150000 of them.
		/// </summary>
		readonly byte[] m_Served = new byte[300000];
		/// <summary>
		/// This starts unset. Only the /slow responder waits on it, and a test or Dispose sets it.
		/// </summary>
		readonly ManualResetEvent m_Release = new ManualResetEvent(false);
		readonly HttpListener m_Listener = new HttpListener();
		readonly string m_Url;
		readonly IFileService m_Service = GenericFileService.Create();

		public FileServiceTests()
		{
			new Random(9).NextBytes(m_Served);
			Directory.CreateDirectory(m_Directory);

			// Binding to port 0 lets the system pick a free port. The port is read, then released
			// so that HttpListener can take it.
			var socket = new TcpListener(IPAddress.Loopback, 0);
			socket.Start();
			m_Url = "http://127.0.0.1:" + ((IPEndPoint)socket.LocalEndpoint).Port + "/";
			socket.Stop();
			m_Listener.Prefixes.Add(m_Url);
			m_Listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			// This is set before closing, so a responder waiting on /slow goes on at once instead
			// of waiting out its 20 seconds.
			m_Release.Set();
			m_Listener.Close();
			Directory.Delete(m_Directory, true);
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = m_Listener.GetContext(); }
				catch (Exception) { return; }
				// Each request is answered on a pool thread, so a held /slow reply doesn't stop
				// the next request from being accepted.
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				string path = context.Request.Url.AbsolutePath;
				if (path == "/ContentPack.exe" || path == "/slow")
				{
					response.ContentType = "application/octet-stream";
					// The full length is declared for /slow too, so after the first half the
					// client sees 50% and not a finished download.
					response.ContentLength64 = m_Served.Length;
					int half = path == "/slow" ? m_Served.Length / 2 : m_Served.Length;
					response.OutputStream.Write(m_Served, 0, half);
					response.OutputStream.Flush();
					if (half < m_Served.Length)
					{
						// This waits at most 20000 ms for the release and then sends the rest. Any
						// exception from a connection the client has already dropped ends in the
						// empty catch.
						m_Release.WaitOne(20000);
						response.OutputStream.Write(m_Served, half, m_Served.Length - half);
					}
				}
				else
				{
					// Any other path, such as /missing.exe, gets a 404 with no body.
					response.StatusCode = 404;
				}
				response.Close();
			}
			catch (Exception)
			{
			}
		}

		[Fact]
		public void DownloadsCompleteWithTheServedBytes()
		{
			string fileName = Path.Combine(m_Directory, "new/ContentPack.exe");
			// This returns an ID at once. The folder "new" doesn't exist yet, so the byte check
			// below shows that the service creates it.
			int id = m_Service.StartFileDownload(m_Url + "ContentPack.exe", fileName);
			Assert.True(SpinWait.SpinUntil(() => m_Service.IsFileDownloadComplete(id), 10000));
			Assert.Equal(100, m_Service.GetFileDownloadPercentage(id));
			Assert.False(m_Service.IsFileDownloadError(id));
			Assert.Equal(m_Served, File.ReadAllBytes(fileName));
			m_Service.EndFileDownload(id);

			DownloadResult result;
			// Data points at DataSize bytes, which Marshal.Copy copies into a managed array. The
			// Filename here matches the last segment of the URL.
			m_Service.DownloadData(m_Url + "ContentPack.exe", out result);
			byte[] data = new byte[result.DataSize];
			Marshal.Copy(result.Data, data, 0, result.DataSize);
			Assert.Equal(new object[] { 200, "application/octet-stream", "ContentPack.exe" }, new object[] { result.DownloadReturnCode, result.MimeType, result.Filename });
			Assert.Equal(m_Served, data);
		}

		[Fact]
		public void MissingUrlReportsAnError()
		{
			string fileName = Path.Combine(m_Directory, "missing.exe");
			int id = m_Service.StartFileDownload(m_Url + "missing.exe", fileName);
			// A 404 shows up as an error. The download is not marked complete, and no file is left
			// behind.
			Assert.True(SpinWait.SpinUntil(() => m_Service.IsFileDownloadError(id), 10000));
			Assert.False(m_Service.IsFileDownloadComplete(id));
			Assert.False(File.Exists(fileName));

			DownloadResult result;
			m_Service.DownloadData(m_Url + "missing.exe", out result);
			// The 404 status is passed through, with no data.
			Assert.Equal(new object[] { 404, 0 }, new object[] { result.DownloadReturnCode, result.DataSize });
		}

		[Fact]
		public void CancelledDownloadStops()
		{
			string fileName = Path.Combine(m_Directory, "slow.exe");
			int id = m_Service.StartFileDownload(m_Url + "slow", fileName);
			// This waits for half of the 300000 bytes, which is all /slow sends before the
			// release.
			Assert.True(SpinWait.SpinUntil(() => m_Service.GetFileDownloadPercentage(id) >= 50, 10000));
			m_Service.CancelFileDownload(id);
			// The cancel comes before the release, so the rest of the body arrives at a download
			// that has already been told to stop.
			m_Release.Set();

			// The partly written file goes once the download's thread has stopped.
			Assert.True(SpinWait.SpinUntil(() => !File.Exists(fileName), 10000));
			// A cancelled download counts as neither complete nor an error.
			Assert.False(m_Service.IsFileDownloadComplete(id));
			Assert.False(m_Service.IsFileDownloadError(id));
		}

		[Fact]
		public void UnzipFileToFolderExtractsAZip()
		{
			string zipFileName = Path.Combine(m_Directory, "pack.zip");
			// The entry path holds folder "2", which extraction must recreate under "out".
			using (ZipArchive zip = new ZipArchive(File.Create(zipFileName), ZipArchiveMode.Create))
			using (StreamWriter writer = new StreamWriter(zip.CreateEntry("2/ContentPack.xml").Open()))
			{
				writer.Write("<ContentPack ID='2' />");
			}

			Assert.True(m_Service.UnzipFileToFolder(zipFileName, Path.Combine(m_Directory, "out")));
			Assert.Equal("<ContentPack ID='2' />", File.ReadAllText(Path.Combine(m_Directory, "out/2/ContentPack.xml")));
			// A zip file that doesn't exist makes the call return false.
			Assert.False(m_Service.UnzipFileToFolder(Path.Combine(m_Directory, "none.zip"), m_Directory));
		}

		[Fact]
		public void ContentPackDownloadThroughTheDataServiceCompletes()
		{
			// The file service registered as the program's start does it.
			Engine.RegisterFileService(GenericFileService.Create());
			// DownloadUrl points at the test server. Pack 2 is listed, but it has no folder yet.
			File.WriteAllText(Path.Combine(m_Directory, "Content.xml"),
				"<Data><ContentPacks><ContentPack ID='2' Name='Extra' DownloadUrl='" + m_Url + "ContentPack.exe' /></ContentPacks></Data>");
			IDataService data = XmlDataService.Create(m_Directory);

			Assert.True(data.StartContentPackDownload(2));
			Assert.True(data.IsContentPackInstalling(2));
			Assert.True(SpinWait.SpinUntil(() => data.IsContentPackDownloadComplete(2), 10000));
			Assert.Equal(100, data.GetContentPackDownloadPercentage(2));
			Assert.False(data.IsContentPackDownloadError(2));
			// The data service saves the download as ContentPack.exe inside the pack's own folder,
			// here "2".
			Assert.Equal(m_Served, File.ReadAllBytes(Path.Combine(m_Directory, "2/ContentPack.exe")));

			data.EndContentPackDownload(2);
			// Ending the download clears the installing state that the start set.
			Assert.False(data.IsContentPackInstalling(2));
		}
	}
}
