using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Garvelix.Services;
using Garvelix.Services.VideoUpload;
using Xunit;
using Video = VideoSiteServer.VideoSiteServer.Video;

namespace Garvelix.Tests
{
	/// <summary>
	/// The upload services as the program creates them, against the video sites' stand-in on this
	/// machine (the GData client's default address; Tudou's addresses set through Config).
	/// </summary>
	public class VideoUploadTests : IDisposable
	{
		const string ms_Server = "http://127.0.0.1:8088";
		const string ms_StudioSite = "http://127.0.0.1:8089";
		const int ms_UploadCancelled = 1;
		readonly string m_Directory = Path.Combine(Path.GetTempPath(), "GarvelixUpload" + Guid.NewGuid().ToString("N"));
		readonly VideoSiteServer.VideoSiteServer m_Site;
		readonly string m_Video;

		public VideoUploadTests()
		{
			m_Site = new VideoSiteServer.VideoSiteServer(ms_Server + "/", ms_StudioSite + "/", Path.Combine(m_Directory, "site"), new Dictionary<string, string> { { "ann", "secret" } });
			m_Video = Path.Combine(m_Directory, "movie.avi");
			File.WriteAllBytes(m_Video, Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray());
			// Config's UISettings.ini is in ../GarvelixGame/Config beside the program.
			Directory.CreateDirectory(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\GarvelixGame\Config")));
			Config.SetString("Tudou", "ApiServer", ms_Server);
			Config.SetString("Tudou", "SiteServer", ms_StudioSite);
			Config.SetString("Tudou", "AccessToken", null);
		}

		public void Dispose()
		{
			m_Site.Dispose();
			Directory.Delete(m_Directory, true);
		}

		static Tuple<int, bool, int> Status(IVideoUploadService service)
		{
			int percentage = 0, errorType = 0;
			bool success = false;
			service.GetUploadStatus(ref percentage, ref success, ref errorType);
			return Tuple.Create(percentage, success, errorType);
		}

		[Fact]
		public void YouTubeLoginChecksThePassword()
		{
			IVideoUploadService service = YouTubeService.Create();
			Assert.False(service.Login("ann", "wrong"));
			Assert.False(service.IsLoggedIn());
			Assert.True(service.Login("ann", "secret"));
			Assert.True(service.IsLoggedIn());
		}

		[Fact]
		public void YouTubeUploadReachesTheSite()
		{
			IVideoUploadService service = YouTubeService.Create();
			service.Login("ann", "secret");
			Assert.True(service.UploadVideo(service.GetCategory(0), "My film", "About it", "fun", m_Video, true));
			Assert.True(SpinWait.SpinUntil(() => Status(service).Equals(Tuple.Create(100, true, 0)), 10000));

			Video video = m_Site.Videos.Single();
			Assert.Equal("My film", video.Title);
			Assert.Equal("Film", video.Category);
			Assert.True(video.Private);
			Assert.Equal(File.ReadAllBytes(m_Video), File.ReadAllBytes(video.FileName));
		}

		[Fact]
		public void YouTubeUploadCancelledReportsCancelled()
		{
			File.WriteAllBytes(m_Video, new byte[8 << 20]);
			IVideoUploadService service = YouTubeService.Create();
			service.Login("ann", "secret");
			Assert.True(service.UploadVideo(service.GetCategory(0), "Long film", "", "", m_Video, false));
			service.CancelUpload();
			Assert.True(SpinWait.SpinUntil(() => Status(service).Equals(Tuple.Create(100, false, ms_UploadCancelled)), 10000));
			Assert.Empty(m_Site.Videos);
		}

		/// <summary>
		/// Signs in on the site as the browser would; it goes on to the page whose title holds the code.
		/// </summary>
		static string AuthorisationCode()
		{
			string page = new WebClient().UploadString(ms_Server + "/oauth2/authorize?client_id=key&redirect_uri=" + ms_StudioSite + "/tudouAuthorised.php",
				"user=ann&password=secret");
			return Regex.Match(page, "Code=([0-9a-f]+)").Groups[1].Value;
		}

		/// <summary>
		/// What the authorisation monitor does once OAuthCodeScanner (user32, Windows only) has read the code.
		/// </summary>
		static void Authorise(IVideoUploadService service, string code)
		{
			typeof(TudouService).GetField("m_AuthToken", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(service, code);
			typeof(TudouService).GetMethod("RequestAccessToken", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
		}

		/// <summary>
		/// Each upload is registered with the studio site once its file has come, the third as well:
		/// each RegisterVideo response is closed, so none keeps one of the studio site's two connections.
		/// </summary>
		[Fact]
		public void TudouAccessTokenIsKeptThroughConfigAndUploadsThreeTimes()
		{
			Authorise(TudouService.Create(), AuthorisationCode());
			IVideoUploadService service = TudouService.Create();
			Assert.True(service.IsAuthorised());

			for (int uploads = 1; uploads <= 3; uploads++)
			{
				Assert.True(service.UploadVideo(service.GetCategory(3), "Cartoon", "", "fun", m_Video, false));
				Assert.True(SpinWait.SpinUntil(() => m_Site.Videos.Length == uploads && m_Site.Videos.Count(v => v.Registered) == uploads, 10000));
			}
			Assert.All(m_Site.Videos, video =>
			{
				Assert.Equal("Cartoon", video.Title);
				Assert.Equal("9", video.Category);
				Assert.Equal(File.ReadAllBytes(m_Video), File.ReadAllBytes(video.FileName));
			});

			// Another upload while one is under way is refused; the one under way goes on to the end.
			File.WriteAllBytes(m_Video, new byte[64 << 20]);
			Assert.True(service.UploadVideo(service.GetCategory(3), "Long cartoon", "", "", m_Video, false));
			WebClient client = (WebClient)typeof(TudouService).GetField("m_WebClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
			Assert.True(SpinWait.SpinUntil(() => client.IsBusy, 10000));
			Assert.False(service.UploadVideo(service.GetCategory(3), "Cartoon again", "", "", m_Video, false));
			Assert.True(SpinWait.SpinUntil(() => m_Site.Videos.Count(v => v.Registered) == 4, 30000));
			Assert.Equal(4, m_Site.Videos.Length);
		}

		[Fact]
		public void TudouUploadFailsWithARefusedOrExpiredToken()
		{
			Config.SetString("Tudou", "AccessToken", "0123456789abcdef");
			Config.SetString("Tudou", "AccessExpiry", (DateTime.Now + TimeSpan.FromHours(1)).ToString());
			Assert.False(TudouService.Create().UploadVideo("动画", "Cartoon", "", "", m_Video, false));

			Authorise(TudouService.Create(), AuthorisationCode());
			Config.SetString("Tudou", "AccessExpiry", (DateTime.Now - TimeSpan.FromMinutes(1)).ToString());
			Assert.False(TudouService.Create().UploadVideo("动画", "Cartoon", "", "", m_Video, false));
			Assert.Empty(m_Site.Videos);
		}
	}
}
