// Stand-in for the video sites the program uploads to, which can't be had: YouTube, as Garvelix.Services' YouTubeService reaches
// it through the Google Data client stand-in (stubs/GData), and Tudou with the studio site's pages that Garvelix.Services'
// TudouService calls. A small HTTP server on this machine: it checks sign-ins against the accounts it is given and
// hands out tokens, receives uploads, stores each file in its folder (as the video's ID and the file's extension) and
// answers with the new video's ID or an error.
//   YouTube
//     POST accounts/ClientLogin          form Email, Passwd: "Auth=TOKEN"; a wrong login is 403 Error=BadAuthentication
//     GET  feeds/api/users/USER/uploads  (header Authorization: GoogleLogin auth=TOKEN) an Atom feed whose post link
//                                        is the same address
//     POST feeds/api/users/USER/uploads  multipart/related, the Atom entry then the file: 201 and an Atom entry with
//                                        the ID; 400 and a yt:validation error "required" when the title or the
//                                        category is missing
//   Tudou
//     GET  oauth2/authorize              a sign-in form; posted with a right user and password it goes on to
//                                        redirect_uri?code=CODE (hex, good once)
//     POST oauth2/access_token           form code: JSON access_token, expires_in (an hour)
//     GET  v6/video/upload_url           access_token, title, tags, channelId: JSON uploadUrl, itemCode
//     POST upload/ITEMCODE               multipart/form-data with the file: JSON itemCode
//   the studio site, on an address of its own (the real one is another host than the video site)
//     GET  tudouAuthorised.php?code=     the page whose title the program reads the code from
//     GET  RegisterVideo?ItemID=         marks the uploaded item registered
//   Tudou's refusals are JSON error_code and error_info; an unknown address or item is 404.
//
//   mono VideoSiteServer.exe [folder] [user:password ...]
//     (listens on http://127.0.0.1:8088/, the studio site's pages on http://127.0.0.1:8089/)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace VideoSiteServer
{
	public class VideoSiteServer : IDisposable
	{
		/// <summary>
		/// A video as the site holds it; a Tudou item has no FileName until its file comes.
		/// </summary>
		public class Video
		{
			public string ID;
			public string Title;
			public string Category;
			public bool Private;
			public string FileName;
			public bool Registered;
		}

		/// <summary>
		/// What a token or code stands for: whose it is, and until when.
		/// </summary>
		class Grant
		{
			public string User;
			public DateTime Expires;
		}

		const string ms_Prefix = "http://127.0.0.1:8088/";
		const string ms_SitePrefix = "http://127.0.0.1:8089/";
		const string ms_CategoryScheme = "http://gdata.youtube.com/schemas/2007/categories.cat";
		const int ms_InvalidCode = 1;
		const int ms_InvalidToken = 2;
		static readonly XNamespace ms_Atom = "http://www.w3.org/2005/Atom";
		static readonly XNamespace ms_Media = "http://search.yahoo.com/mrss/";
		static readonly XNamespace ms_YouTube = "http://gdata.youtube.com/schemas/2007";
		static readonly TimeSpan ms_TokenLife = TimeSpan.FromHours(1);

		readonly HttpListener m_Listener = new HttpListener();
		readonly int m_SitePort;
		readonly string m_Folder;
		readonly IDictionary<string, string> m_Accounts;
		readonly Dictionary<string, Grant> m_Sessions = new Dictionary<string, Grant>();
		readonly Dictionary<string, Grant> m_Codes = new Dictionary<string, Grant>();
		readonly Dictionary<string, Grant> m_Tokens = new Dictionary<string, Grant>();
		readonly Dictionary<string, Video> m_Videos = new Dictionary<string, Video>();

		public static void Main(string[] args)
		{
			string folder = args.Length > 0 ? args[0] : "Videos";
			Dictionary<string, string> accounts = args.Skip(1).Select(a => a.Split(new[] { ':' }, 2))
				.ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "");
			new VideoSiteServer(ms_Prefix, ms_SitePrefix, folder, accounts);
			Console.WriteLine("Video sites stand-in listening on " + ms_Prefix + " and " + ms_SitePrefix + ", storing uploads in " + Path.GetFullPath(folder));
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Starts answering on the prefix (e.g. "http://127.0.0.1:8088/") and the studio site's pages on the
		/// site's prefix, on another port (e.g. "http://127.0.0.1:8089/"), storing uploads in the folder and
		/// signing in the accounts (user name, password).
		/// </summary>
		public VideoSiteServer(string prefix, string sitePrefix, string folder, IDictionary<string, string> accounts)
		{
			m_SitePort = new Uri(sitePrefix).Port;
			m_Folder = folder;
			m_Accounts = accounts;
			Directory.CreateDirectory(folder);
			m_Listener.Prefixes.Add(prefix);
			m_Listener.Prefixes.Add(sitePrefix);
			m_Listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>
		/// The videos whose files have come, in no order.
		/// </summary>
		public Video[] Videos
		{
			get { lock (m_Videos) return m_Videos.Values.Where(v => v.FileName != null).ToArray(); }
		}

		public void Dispose()
		{
			m_Listener.Close();
		}

		void Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try
					{
						Answer(context);
					}
					catch (Exception e)
					{
						// A sender that went away, such as a cancelled upload, is not answered.
						try { Reply(context, 500, "text/plain", e.Message); } catch (Exception) { }
					}
				});
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string[] parts = path.Split('/');
			bool site = context.Request.Url.Port == m_SitePort;
			if (site && path == "tudouAuthorised.php")
				Reply(context, 200, "text/html", "<html><head><title>Garvelix Tudou Code=" + HttpUtility.HtmlEncode(context.Request.QueryString["code"]) +
					"</title></head><body>Authorised.</body></html>");
			else if (site && path == "RegisterVideo")
				Register(context);
			else if (site)
				Reply(context, 404, "text/plain", "Not found");
			else if (path == "accounts/ClientLogin")
				ClientLogin(context);
			else if (parts.Length == 5 && path.StartsWith("feeds/api/users/") && parts[4] == "uploads")
				Uploads(context, parts[3]);
			else if (path == "oauth2/authorize")
				Authorise(context);
			else if (path == "oauth2/access_token")
				AccessToken(context);
			else if (path == "v6/video/upload_url")
				UploadUrl(context);
			else if (parts.Length == 2 && parts[0] == "upload")
				ReceiveItem(context, parts[1]);
			else
				Reply(context, 404, "text/plain", "Not found");
		}

		#region YouTube

		void ClientLogin(HttpListenerContext context)
		{
			NameValueCollection form = ReadForm(context.Request);
			if (!SignIn(form["Email"], form["Passwd"]))
				Reply(context, 403, "text/plain", "Error=BadAuthentication\n");
			else
				Reply(context, 200, "text/plain", "Auth=" + Issue(m_Sessions, form["Email"], DateTime.MaxValue) + "\n");
		}

		/// <summary>
		/// The user's uploads feed: listed (only its post link) or posted to.
		/// </summary>
		void Uploads(HttpListenerContext context, string user)
		{
			string authorization = context.Request.Headers["Authorization"] ?? "";
			string holder = authorization.StartsWith("GoogleLogin auth=") ? Holder(m_Sessions, authorization.Substring(17)) : null;
			if (holder == null || (user != "default" && user != holder))
			{
				Reply(context, 401, "text/plain", "Token invalid");
				return;
			}
			if (context.Request.HttpMethod == "GET")
			{
				Reply(context, 200, "application/atom+xml", new XElement(ms_Atom + "feed", new XElement(ms_Atom + "link",
					new XAttribute("rel", "http://schemas.google.com/g/2005#post"), new XAttribute("href", context.Request.Url.AbsolutePath))).ToString());
				return;
			}

			List<KeyValuePair<string, byte[]>> parts = ReadParts(context.Request);
			XElement group = XElement.Parse(Encoding.UTF8.GetString(parts[0].Value)).Element(ms_Media + "group");
			Video video = new Video
			{
				Title = (string)group.Element(ms_Media + "title"),
				Category = group.Elements(ms_Media + "category").Where(c => (string)c.Attribute("scheme") == ms_CategoryScheme)
					.Select(c => c.Value).FirstOrDefault(),
				Private = group.Element(ms_YouTube + "private") != null,
			};
			string missing = String.IsNullOrEmpty(video.Title) ? "media:title" : String.IsNullOrEmpty(video.Category) ? "media:category" : null;
			if (missing != null)
			{
				Reply(context, 400, "application/vnd.google.gdata.error+xml", new XElement("errors", new XElement("error",
					new XElement("domain", "yt:validation"), new XElement("code", "required"),
					new XElement("location", new XAttribute("type", "xpath"), "media:group/" + missing + "/text()"))).ToString());
				return;
			}
			Store(video, context.Request.Headers["Slug"], parts[1].Value);
			Reply(context, 201, "application/atom+xml", new XElement(ms_Atom + "entry", new XElement(ms_Atom + "id", video.ID),
				new XElement(ms_Atom + "title", video.Title)).ToString());
		}

		#endregion

		#region Tudou

		/// <summary>
		/// The sign-in form posts back to its own address, which carries client_id and redirect_uri.
		/// </summary>
		void Authorise(HttpListenerContext context)
		{
			if (context.Request.HttpMethod == "GET")
			{
				Reply(context, 200, "text/html", "<html><head><title>Tudou</title></head><body><form method=\"post\">User <input name=\"user\"> " +
					"Password <input name=\"password\" type=\"password\"> <input type=\"submit\" value=\"Authorise\"></form></body></html>");
				return;
			}
			NameValueCollection form = ReadForm(context.Request);
			if (!SignIn(form["user"], form["password"]))
			{
				Reply(context, 403, "text/plain", "Wrong user or password");
				return;
			}
			context.Response.Redirect(context.Request.QueryString["redirect_uri"] + "?code=" + Issue(m_Codes, form["user"], DateTime.MaxValue));
			context.Response.Close();
		}

		void AccessToken(HttpListenerContext context)
		{
			string code = ReadForm(context.Request)["code"] ?? "";
			string user;
			lock (m_Codes)
			{
				user = Holder(m_Codes, code);
				m_Codes.Remove(code);
			}
			if (user == null)
				Refuse(context, ms_InvalidCode, "invalid authorisation code");
			else
				Reply(context, 200, "application/json", "{\"access_token\":\"" + Issue(m_Tokens, user, DateTime.Now + ms_TokenLife) +
					"\",\"expires_in\":" + (int)ms_TokenLife.TotalSeconds + "}");
		}

		/// <summary>
		/// Makes an item for the video and gives the address its file is sent to.
		/// </summary>
		void UploadUrl(HttpListenerContext context)
		{
			NameValueCollection query = context.Request.QueryString;
			string user = Holder(m_Tokens, query["access_token"]);
			if (user == null)
			{
				Refuse(context, ms_InvalidToken, "invalid or expired access token");
				return;
			}
			Video video = new Video { ID = NewKey(), Title = query["title"], Category = query["channelId"] };
			lock (m_Videos)
				m_Videos[video.ID] = video;
			Reply(context, 200, "application/json", "{\"uploadUrl\":\"" + new Uri(context.Request.Url, "/upload/" + video.ID) +
				"\",\"itemCode\":\"" + video.ID + "\"}");
		}

		void ReceiveItem(HttpListenerContext context, string itemCode)
		{
			Video video;
			lock (m_Videos)
				m_Videos.TryGetValue(itemCode, out video);
			if (video == null || video.FileName != null)
			{
				Reply(context, 404, "text/plain", "No such item");
				return;
			}
			KeyValuePair<string, byte[]> part = ReadParts(context.Request)[0];
			Store(video, Regex.Match(part.Key, "filename=\"([^\"]*)\"").Groups[1].Value, part.Value);
			Reply(context, 200, "application/json", "{\"itemCode\":\"" + video.ID + "\"}");
		}

		void Register(HttpListenerContext context)
		{
			Video video;
			lock (m_Videos)
				m_Videos.TryGetValue(context.Request.QueryString["ItemID"] ?? "", out video);
			if (video == null || video.FileName == null)
			{
				Reply(context, 404, "text/plain", "No such item");
				return;
			}
			video.Registered = true;
			Reply(context, 200, "text/plain", "OK");
		}

		static void Refuse(HttpListenerContext context, int errorCode, string errorInfo)
		{
			Reply(context, 200, "application/json", "{\"error_code\":" + errorCode + ",\"error_info\":\"" + errorInfo + "\"}");
		}

		#endregion

		bool SignIn(string user, string password)
		{
			string right;
			return user != null && m_Accounts.TryGetValue(user, out right) && right == password;
		}

		static string NewKey()
		{
			return Guid.NewGuid().ToString("N");
		}

		static string Issue(Dictionary<string, Grant> grants, string user, DateTime expires)
		{
			string key = NewKey();
			lock (grants)
				grants[key] = new Grant { User = user, Expires = expires };
			return key;
		}

		/// <summary>
		/// Whose the token or code is, or null when it is unknown or has expired.
		/// </summary>
		static string Holder(Dictionary<string, Grant> grants, string key)
		{
			Grant grant;
			lock (grants)
				grants.TryGetValue(key ?? "", out grant);
			return (grant != null && grant.Expires > DateTime.Now) ? grant.User : null;
		}

		void Store(Video video, string fileName, byte[] content)
		{
			video.ID = video.ID ?? NewKey();
			string path = Path.Combine(m_Folder, video.ID + Path.GetExtension(fileName ?? ""));
			File.WriteAllBytes(path, content);
			lock (m_Videos)
			{
				video.FileName = path;
				m_Videos[video.ID] = video;
			}
		}

		static NameValueCollection ReadForm(HttpListenerRequest request)
		{
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
				return HttpUtility.ParseQueryString(reader.ReadToEnd());
		}

		/// <summary>
		/// The parts of a multipart body: each one's header lines, and its content.
		/// </summary>
		static List<KeyValuePair<string, byte[]>> ReadParts(HttpListenerRequest request)
		{
			byte[] body;
			using (MemoryStream memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				body = memory.ToArray();
			}
			byte[] boundary = Encoding.ASCII.GetBytes("--" + Regex.Match(request.ContentType, "boundary=\"?([^\";]+)").Groups[1].Value);
			byte[] blank = Encoding.ASCII.GetBytes("\r\n\r\n");
			List<KeyValuePair<string, byte[]>> parts = new List<KeyValuePair<string, byte[]>>();
			for (int start = IndexOf(body, boundary, 0), next; start >= 0; start = next)
			{
				next = IndexOf(body, boundary, start + boundary.Length);
				int content = IndexOf(body, blank, start);
				if (next < 0 || content < 0 || content > next)
					break;
				string headers = Encoding.UTF8.GetString(body, start + boundary.Length, content - start - boundary.Length);
				content += blank.Length;
				// The line break before the next boundary belongs to the boundary.
				byte[] part = new byte[next - 2 - content];
				Array.Copy(body, content, part, 0, part.Length);
				parts.Add(new KeyValuePair<string, byte[]>(headers, part));
			}
			return parts;
		}

		static int IndexOf(byte[] data, byte[] value, int from)
		{
			for (int i = from; i <= data.Length - value.Length; i++)
			{
				int j = 0;
				while (j < value.Length && data[i + j] == value[j])
					j++;
				if (j == value.Length)
					return i;
			}
			return -1;
		}

		static void Reply(HttpListenerContext context, int status, string contentType, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType + "; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
