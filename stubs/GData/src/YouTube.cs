// Stand-in for Google.GData.YouTube, Google.YouTube and Google.GData.Extensions.MediaRss of the Google Data .NET client
// library, which no package registry serves: only the members Garvelix.Services' VideoUpload/YouTubeService calls, written from
// those calls. It talks HTTP to the server of Google.GData.Client.GDataRequestFactory.Server (a setting, this machine
// by default):
//   sign-in   POST accounts/ClientLogin, form Email, Passwd, service=youtube, source; the answer's lines are
//             key=value and the token is the value of Auth. Later requests send "Authorization: GoogleLogin auth=TOKEN"
//             and "X-GData-Key: key=DEVELOPERKEY".
//   feed      GET feeds/api/users/USER/uploads, an Atom feed whose link rel="http://schemas.google.com/g/2005#post"
//             gives the address uploads are posted to.
//   upload    POST to that address, multipart/related: the Atom entry (media:group with title, description,
//             keywords, a media:category per tag, yt:private when private), then the file; header Slug is its name.
//             An error status fails the upload with the server's answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Google.GData.Client;
using Google.GData.Extensions.MediaRss;
using Google.GData.YouTube;

namespace Google.GData.Extensions.MediaRss
{
	public class MediaCategory
	{
		public MediaCategory(string value, string scheme)
		{
			Value = value;
			Scheme = scheme;
		}

		public string Value { get; private set; }

		public string Scheme { get; private set; }
	}
}

namespace Google.GData.YouTube
{
	/// <summary>
	/// An entry to insert: its Atom XML, and the media sent with it.
	/// </summary>
	public class YouTubeEntry
	{
		static readonly XNamespace ms_Atom = "http://www.w3.org/2005/Atom";
		static readonly XNamespace ms_Media = "http://search.yahoo.com/mrss/";
		static readonly XNamespace ms_YouTube = "http://gdata.youtube.com/schemas/2007";

		public YouTubeEntry()
		{
			Categories = new List<MediaCategory>();
		}

		public string Title { get; set; }

		public string Description { get; set; }

		public string Keywords { get; set; }

		public List<MediaCategory> Categories { get; private set; }

		public bool Private { get; set; }

		public MediaFileSource MediaSource { get; set; }

		public XElement ToXml()
		{
			XElement group = new XElement(ms_Media + "group",
				new XElement(ms_Media + "title", Title),
				new XElement(ms_Media + "description", Description),
				new XElement(ms_Media + "keywords", Keywords));
			foreach (MediaCategory category in Categories)
			{
				group.Add(new XElement(ms_Media + "category", new XAttribute("scheme", category.Scheme), category.Value));
			}
			if (Private)
			{
				group.Add(new XElement(ms_YouTube + "private"));
			}
			return new XElement(ms_Atom + "entry", group);
		}
	}

	/// <summary>
	/// Signs in and uploads; an upload runs on its own thread, raising AsyncOperationProgress as
	/// the file is sent and AsyncOperationCompleted at the end (with Cancelled or Error).
	/// </summary>
	public class YouTubeService
	{
		class Upload
		{
			public volatile bool Cancelled;
			public volatile HttpWebRequest Request;
		}

		readonly string m_UserName;
		readonly string m_Password;
		readonly Dictionary<object, Upload> m_Uploads = new Dictionary<object, Upload>();

		public YouTubeService(string applicationName, string developerKey, string userName, string password)
		{
			RequestFactory = new GDataRequestFactory(applicationName, developerKey);
			m_UserName = userName;
			m_Password = password;
		}

		public event AsyncOperationProgressEventHandler AsyncOperationProgress;

		public event AsyncOperationCompletedEventHandler AsyncOperationCompleted;

		public GDataRequestFactory RequestFactory { get; private set; }

		/// <summary>
		/// Returns the token the server gives for the user's name and password, or null when its
		/// answer holds none; a refusal throws GDataRequestException.
		/// </summary>
		public string QueryAuthenticationToken()
		{
			string form = "Email=" + Uri.EscapeDataString(m_UserName ?? "") + "&Passwd=" + Uri.EscapeDataString(m_Password ?? "") +
				"&service=youtube&source=" + Uri.EscapeDataString(RequestFactory.ApplicationName ?? "");
			HttpWebRequest request = RequestFactory.CreateRequest("POST", new Uri(GDataRequestFactory.Server, "accounts/ClientLogin"));
			foreach (string line in GDataRequestFactory.GetResponse(request, "application/x-www-form-urlencoded", form).Split('\n'))
			{
				if (line.StartsWith("Auth="))
				{
					return line.Substring(5).Trim();
				}
			}
			return null;
		}

		public void SetAuthenticationToken(string token)
		{
			RequestFactory.AuthenticationToken = token;
		}

		public void InsertAsync(Uri feedUri, YouTubeEntry entry, object userState)
		{
			Upload upload = new Upload();
			lock (m_Uploads)
			{
				m_Uploads[userState] = upload;
			}
			Thread thread = new Thread(() =>
			{
				Exception error = null;
				try
				{
					Insert(feedUri, entry, userState, upload);
				}
				catch (Exception e)
				{
					error = e;
				}
				lock (m_Uploads)
				{
					m_Uploads.Remove(userState);
				}
				AsyncOperationCompletedEventHandler completed = AsyncOperationCompleted;
				if (completed != null)
				{
					completed(this, new AsyncOperationCompletedEventArgs(upload.Cancelled ? null : error, upload.Cancelled, userState));
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Stops the upload started with this userState; it then completes as cancelled.
		/// </summary>
		public void CancelAsync(object userState)
		{
			Upload upload;
			lock (m_Uploads)
			{
				m_Uploads.TryGetValue(userState, out upload);
			}
			if (upload != null)
			{
				upload.Cancelled = true;
				HttpWebRequest request = upload.Request;
				if (request != null)
				{
					request.Abort();
				}
			}
		}

		void Insert(Uri feedUri, YouTubeEntry entry, object userState, Upload upload)
		{
			const string boundary = "END_OF_PART";
			byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Type: application/atom+xml; charset=UTF-8\r\n\r\n" +
				entry.ToXml() + "\r\n--" + boundary + "\r\nContent-Type: " + entry.MediaSource.ContentType + "\r\n\r\n");
			byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
			using (FileStream file = File.OpenRead(entry.MediaSource.FileName))
			{
				HttpWebRequest request = RequestFactory.CreateRequest("POST", feedUri);
				request.ContentType = "multipart/related; boundary=" + boundary;
				request.ContentLength = head.Length + file.Length + tail.Length;
				request.AllowWriteStreamBuffering = false;
				request.Headers["Slug"] = Path.GetFileName(entry.MediaSource.FileName);
				upload.Request = request;

				long sent = 0;
				int percentage = 0;
				byte[] buffer = new byte[64 * 1024];
				using (Stream stream = request.GetRequestStream())
				{
					stream.Write(head, 0, head.Length);
					for (int read; (read = file.Read(buffer, 0, buffer.Length)) > 0; )
					{
						if (upload.Cancelled)
						{
							request.Abort();
							return;
						}
						stream.Write(buffer, 0, read);
						sent += read;
						int newPercentage = (int)(sent * 100 / request.ContentLength);
						AsyncOperationProgressEventHandler progress = AsyncOperationProgress;
						if (newPercentage != percentage && progress != null)
						{
							progress(this, new AsyncOperationProgressEventArgs(newPercentage, userState));
						}
						percentage = newPercentage;
					}
					stream.Write(tail, 0, tail.Length);
				}
				GDataRequestFactory.GetResponse(request, null, null);
			}
		}
	}
}

namespace Google.YouTube
{
	public class YouTubeRequestSettings
	{
		/// <summary>
		/// The client ID is not used by this stand-in.
		/// </summary>
		public YouTubeRequestSettings(string applicationName, string client, string developerKey, string userName, string password)
		{
			ApplicationName = applicationName;
			DeveloperKey = developerKey;
			UserName = userName;
			Password = password;
		}

		public string ApplicationName { get; private set; }

		public string DeveloperKey { get; private set; }

		public string UserName { get; private set; }

		public string Password { get; private set; }
	}

	public class YouTubeRequest
	{
		public YouTubeRequest(YouTubeRequestSettings settings)
		{
			Service = new YouTubeService(settings.ApplicationName, settings.DeveloperKey, settings.UserName, settings.Password);
		}

		public YouTubeService Service { get; private set; }

		/// <summary>
		/// Fetches the user's uploads feed from the server.
		/// </summary>
		public Feed<Video> GetVideoFeed(string user)
		{
			Uri address = new Uri(GDataRequestFactory.Server, "feeds/api/users/" + Uri.EscapeDataString(user) + "/uploads");
			string xml = GDataRequestFactory.GetResponse(Service.RequestFactory.CreateRequest("GET", address), null, null);
			return new Feed<Video>(new AtomFeed(address, xml));
		}
	}

	/// <summary>
	/// A video to upload; its fields are kept in its YouTubeEntry.
	/// </summary>
	public class Video
	{
		public Video()
		{
			YouTubeEntry = new YouTubeEntry();
		}

		public YouTubeEntry YouTubeEntry { get; private set; }

		public string Title { get { return YouTubeEntry.Title; } set { YouTubeEntry.Title = value; } }

		public string Description { get { return YouTubeEntry.Description; } set { YouTubeEntry.Description = value; } }

		public string Keywords { get { return YouTubeEntry.Keywords; } set { YouTubeEntry.Keywords = value; } }

		public List<MediaCategory> Tags { get { return YouTubeEntry.Categories; } }
	}
}
