// Stand-in for Google.GData.Client, the core of the Google Data .NET client library, which no package registry
// serves: only the members Garvelix.Services' VideoUpload/YouTubeService calls, written from those calls. Requests go over HTTP
// to the server named by the appSettings key "Google.GData.Server" (default http://127.0.0.1:8088/, this machine).
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Google.GData.Client
{
	public delegate void AsyncOperationProgressEventHandler(object sender, AsyncOperationProgressEventArgs e);

	public delegate void AsyncOperationCompletedEventHandler(object sender, AsyncOperationCompletedEventArgs e);

	public class AsyncOperationProgressEventArgs : ProgressChangedEventArgs
	{
		public AsyncOperationProgressEventArgs(int progressPercentage, object userState) : base(progressPercentage, userState) { }
	}

	public class AsyncOperationCompletedEventArgs : AsyncCompletedEventArgs
	{
		public AsyncOperationCompletedEventArgs(Exception error, bool cancelled, object userState) : base(error, cancelled, userState) { }
	}

	/// <summary>
	/// A request the server answered with an error status; ResponseString is the body it sent.
	/// </summary>
	public class GDataRequestException : Exception
	{
		public GDataRequestException(string message, string responseString, Exception innerException) : base(message, innerException)
		{
			ResponseString = responseString;
		}

		public string ResponseString { get; private set; }
	}

	/// <summary>
	/// A file on disk sent as the media part of an entry.
	/// </summary>
	public class MediaFileSource
	{
		public MediaFileSource(string fileName, string contentType)
		{
			FileName = fileName;
			ContentType = contentType;
		}

		public string FileName { get; private set; }

		public string ContentType { get; private set; }
	}

	/// <summary>
	/// A feed as the server lists it; Post is the address new entries are posted to.
	/// </summary>
	public class AtomFeed
	{
		static readonly XNamespace ms_Atom = "http://www.w3.org/2005/Atom";

		public AtomFeed(Uri address, string xml)
		{
			foreach (XElement link in XDocument.Parse(xml).Root.Elements(ms_Atom + "link"))
			{
				if ((string)link.Attribute("rel") == "http://schemas.google.com/g/2005#post")
				{
					Post = new Uri(address, (string)link.Attribute("href")).ToString();
				}
			}
		}

		public string Post { get; private set; }
	}

	public class Feed<T>
	{
		public Feed(AtomFeed atomFeed)
		{
			AtomFeed = atomFeed;
		}

		public AtomFeed AtomFeed { get; private set; }
	}

	/// <summary>
	/// Builds the service's HTTP requests: the server address, the timeout and the headers that
	/// carry the developer key and the authentication token.
	/// </summary>
	public class GDataRequestFactory
	{
		public GDataRequestFactory(string applicationName, string developerKey)
		{
			ApplicationName = applicationName;
			DeveloperKey = developerKey;
			Timeout = 100000;
		}

		public static Uri Server
		{
			get { return new Uri(ConfigurationManager.AppSettings["Google.GData.Server"] ?? "http://127.0.0.1:8088/"); }
		}

		/// <summary>
		/// Milliseconds a request may take, sending included.
		/// </summary>
		public int Timeout { get; set; }

		public string ApplicationName { get; private set; }

		public string DeveloperKey { get; private set; }

		public string AuthenticationToken { get; set; }

		public HttpWebRequest CreateRequest(string method, Uri address)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
			request.Method = method;
			request.Timeout = Timeout;
			request.ReadWriteTimeout = Timeout;
			request.UserAgent = ApplicationName;
			request.ServicePoint.Expect100Continue = false;
			request.Headers["X-GData-Key"] = "key=" + DeveloperKey;
			if (AuthenticationToken != null)
			{
				request.Headers["Authorization"] = "GoogleLogin auth=" + AuthenticationToken;
			}
			return request;
		}

		/// <summary>
		/// Sends the request (with the body, if any) and returns the response text; an error
		/// status throws GDataRequestException with the server's answer.
		/// </summary>
		public static string GetResponse(HttpWebRequest request, string contentType, string body)
		{
			try
			{
				if (body != null)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					request.ContentType = contentType;
					request.ContentLength = bytes.Length;
					using (Stream stream = request.GetRequestStream())
					{
						stream.Write(bytes, 0, bytes.Length);
					}
				}
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					return reader.ReadToEnd();
				}
			}
			catch (WebException e)
			{
				if (e.Response == null)
				{
					throw;
				}
				using (StreamReader reader = new StreamReader(e.Response.GetResponseStream()))
				{
					throw new GDataRequestException(e.Message, reader.ReadToEnd(), e);
				}
			}
		}
	}
}
