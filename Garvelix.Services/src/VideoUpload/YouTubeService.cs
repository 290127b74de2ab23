/*
 * Implements the video upload service on the GData YouTube API. Login builds the request,
 * subscribes the progress and completion handlers, raises the timeout and fetches the auth token,
 * whose presence is what IsLoggedIn reports. UploadVideo starts an asynchronous insert under a
 * fixed user-state token and returns at once. The event handlers then write the percentage,
 * success and error fields, which callers poll through GetUploadStatus. CancelUpload cancels by
 * the same token. Categories are exposed by index and long name, and uploads convert the long name
 * back to the short name.
 */
using System;
using System.Collections.Generic;

using Google.YouTube;
using Google.GData.Extensions;
using Google.GData.Extensions.MediaRss;
using Google.GData.Client;
using Google.GData.YouTube;

namespace Garvelix.Services.VideoUpload
{
	public class YouTubeService : IVideoUploadService
	{
		/// <summary>
		/// Passed to YouTubeRequestSettings in Login.
		/// </summary>
		private const string ms_DeveloperKey = "YOUR_DEVELOPER_KEY";
		/// <summary>
		/// User-state token tying InsertAsync, CancelAsync and the OnCompleted check to the same
		/// upload.
		/// </summary>
		private const string m_UploadToken = "GarvelixVideoUpload";

		/// <summary>
		/// Null until Login first runs, and UploadVideo and CancelUpload do nothing while it is
		/// null. It is set even when authentication then fails.
		/// </summary>
		private YouTubeRequest m_YTRequest;
		/// <summary>
		/// Null means not logged in. It is reset to null when the token query throws.
		/// </summary>
		private string m_YTAuthToken;

		/// <summary>
		/// Written by the event handlers and UploadVideo, and read only through GetUploadStatus.
		/// </summary>
		private int m_PercentageUploaded;
		private bool m_UploadSuccess;
		/// <summary>
		/// Written only in OnCompleted.
		/// </summary>
		private UploadErrorType m_ErrorType;

		public static IVideoUploadService Create()
		{
			return new YouTubeService();
		}


		/// <summary>
		/// Each call replaces the request and subscribes the handlers on the new request's Service.
		/// An exception from the token query is swallowed and reported as false.
		/// </summary>
		public bool Login( string usercode, string password )
		{
			var Settings = new YouTubeRequestSettings("Garvelix", "",
				ms_DeveloperKey, usercode, password);
			m_YTRequest = new YouTubeRequest(Settings);
			
			m_YTRequest.Service.AsyncOperationProgress += OnProgress;
			m_YTRequest.Service.AsyncOperationCompleted += OnCompleted;

			// Upload timeout increased to 1 hour
			((GDataRequestFactory)m_YTRequest.Service.RequestFactory).Timeout = 3600000;
						
			try
			{
				m_YTAuthToken = m_YTRequest.Service.QueryAuthenticationToken();
				// The token is applied to the service only when the query returned one.
				if (m_YTAuthToken != null)
					m_YTRequest.Service.SetAuthenticationToken( m_YTAuthToken );
			}
			catch
			{
				m_YTAuthToken = null;
			}

			// Yes, the result is the opposite of whether the auth token is null.
			return m_YTAuthToken != null;
		}

		public bool SetAccessToken( string token )
		{
			// Not used for YouTube.
			return false;
		}

		public bool IsLoggedIn()
		{
			return m_YTAuthToken != null;
		}

		public void RequestAuthorisation()
		{
			// Not used for YouTube.
		}

		public void StartAuthorisationMonitor()
		{
			// Not used for YouTube.
		}

		public void StopAuthorisationMonitor()
		{
			// Not used for YouTube.
		}

		public bool IsAuthorised()
		{
			// Not used for YouTube.
			return false;
		}

		class YTCategory
		{
			public string ShortName;
			public string LongName;

			public YTCategory( string shortName, string longName )
			{
				ShortName = shortName;
				LongName = longName;
			}
		}

		/// <summary>
		/// Array order defines the index used by GetCategory, from 0 for "Film &amp; Animation" to
		/// 14 for "Science &amp; Technology".
		/// </summary>
		private YTCategory[] m_Categories = new YTCategory[]
		{
			new YTCategory( "Film", "Film & Animation" ),
			new YTCategory( "Autos", "Cars & Vehicles" ),
			new YTCategory( "Music", "Music" ),
			new YTCategory( "Animals", "Animals & Pets" ),
			new YTCategory( "Sports", "Sport" ),
			new YTCategory( "Travel", "Travel & Events" ),
			new YTCategory( "Games", "Gaming" ),
			new YTCategory( "Comedy", "Comedy" ),
			new YTCategory( "People", "People & Blogs" ),
			new YTCategory( "News", "News & Politics" ),
			new YTCategory( "Entertainment", "Entertainment" ),
			new YTCategory( "Education", "Education" ),
			new YTCategory( "Howto", "Howto & Style" ),
			new YTCategory( "Nonprofit", "Non-profits & Activism" ),
			new YTCategory( "Tech", "Science & Technology" ),
		};

		public IEnumerable<string> GetCategories()
		{
			foreach ( YTCategory cat in m_Categories )
			{
				yield return cat.LongName;
			}
		}

		public int GetNumberOfCategories()
		{
			return m_Categories.Length;
		}


		/// <summary>
		/// Any index outside 0 to 14 returns null; for example, 15 is past the 15 entries.
		/// </summary>
		public string GetCategory( int category )
		{
			if (category < 0 || category >= m_Categories.Length)
				return null;

			return m_Categories[category].LongName;
		}

		/// <summary>
		/// Returns true once the asynchronous insert has started, not when the upload finishes; the
		/// outcome arrives later through GetUploadStatus. It returns false if Login was never
		/// called or any step before the insert throws.
		/// </summary>
		public bool UploadVideo( string category, string title, string description, string keywords, string filename, bool isPrivate )
		{
			if (m_YTRequest != null)
			{
				try
				{
					// The feed's Post link gives the URI the new entry is inserted at.
					Feed<Video> videoFeed = m_YTRequest.GetVideoFeed ("default");
					// Progress and success are reset before the insert, so a poll during the
					// upload starts from 0 and true.
					m_PercentageUploaded = 0;
					m_UploadSuccess = true;

					// Create a new Video entry
					Video newVideo = new Video ();
					newVideo.Title = title; 
					// The category's long name is mapped to its short name; a name not in the
					// table gives null.
					newVideo.Tags.Add( new MediaCategory( FindShortName( category ), "http://gdata.youtube.com/schemas/2007/categories.cat" ) );
							
					newVideo.Keywords = keywords;
					newVideo.Description = description + "\n\nCreated and Uploaded by Garvelix";
					newVideo.YouTubeEntry.Private = isPrivate;
					newVideo.Tags.Add( new MediaCategory( "Garvelix", "http://gdata.youtube.com/schemas/2007/developertags.cat" ) );
					newVideo.Tags.Add( new MediaCategory( "Application", "http://gdata.youtube.com/schemas/2007/developertags.cat" ) );

					// Set the upload source to be the file on disk, and specify
					// what content-type it is.
					newVideo.YouTubeEntry.MediaSource = new MediaFileSource (filename, "video/x-msvideo");

                    m_YTRequest.Service.InsertAsync(new Uri(videoFeed.AtomFeed.Post), newVideo.YouTubeEntry, m_UploadToken);

					return true;
				}
				catch ( Exception )
				{
					m_UploadSuccess = false;
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the current fields into the caller's references, with the error type as its
		/// enum's integer value.
		/// </summary>
		public void GetUploadStatus( ref int Percentage, ref bool Success, ref int UploadErrorType )
		{
			Percentage = m_PercentageUploaded;
			Success = m_UploadSuccess;
			UploadErrorType = (int)m_ErrorType;
		}

		/// <summary>
		/// Any exception from the cancel call is ignored.
		/// </summary>
		public void CancelUpload()
		{
			if (m_YTRequest != null)
			{
				try
				{
					m_YTRequest.Service.CancelAsync( m_UploadToken );
				}
				catch (Exception)
				{
				}
			}
		}

		private void OnProgress( object sender, AsyncOperationProgressEventArgs e )
		{
			m_PercentageUploaded = e.ProgressPercentage;
		}

		/// <summary>
		/// A token match sets the percentage to 100 and success or cancellation. Any error then
		/// forces success to false, whatever the token. Only validation errors get a specific type;
		/// any other error leaves m_ErrorType as the branch above set it, for example NoError for
		/// an uncancelled upload.
		/// </summary>
		private void OnCompleted( object sender, AsyncOperationCompletedEventArgs e )
		{
			if (e.UserState.ToString () == m_UploadToken)
			{
				m_PercentageUploaded = 100;

				if (e.Cancelled)
				{
					m_UploadSuccess = false;
					m_ErrorType = UploadErrorType.UploadCancelled;
				}
				else
				{
					m_UploadSuccess = true;
					m_ErrorType = UploadErrorType.NoError;
				}
			}

			if (e.Error != null)
			{
				GDataRequestException ex = e.Error as GDataRequestException;
				// The response is lowercased before matching. The first code found in the order
				// below wins, so a response holding both "required" and "too_long" gives
				// RequiredFieldMissing.
				if ( ex != null && ex.ResponseString != null && ex.ResponseString.ToLower().IndexOf( "<domain>yt:validation</domain>" ) != -1 )
				{
					if ( ex.ResponseString.ToLower().IndexOf( "<code>required</code>" ) != -1 )
						m_ErrorType = UploadErrorType.RequiredFieldMissing;
					else if ( ex.ResponseString.ToLower().IndexOf( "<code>deprecated</code>" ) != -1 )
						m_ErrorType = UploadErrorType.Deprecated;
					else if ( ex.ResponseString.ToLower().IndexOf( "<code>invalid_format</code>" ) != -1 )
						m_ErrorType = UploadErrorType.InvalidFieldFormat;
					else if ( ex.ResponseString.ToLower().IndexOf( "<code>invalid_value</code>" ) != -1 )
						m_ErrorType = UploadErrorType.InvalidValue;
					else if ( ex.ResponseString.ToLower().IndexOf( "<code>invalid_character</code>" ) != -1 )
						m_ErrorType = UploadErrorType.InvalidCharacter;
					else if ( ex.ResponseString.ToLower().IndexOf( "<code>too_long</code>" ) != -1 )
						m_ErrorType = UploadErrorType.TooLong;
					else if ( ex.ResponseString.ToLower().IndexOf( "<code>too_short</code>" ) != -1 )
						m_ErrorType = UploadErrorType.TooShort;
				}

				m_UploadSuccess = false;
			}

		}

		/// <summary>
		/// Linear, case-sensitive exact match on the long name, returning null when nothing
		/// matches.
		/// </summary>
		private string FindShortName( string LongName )
		{
			for (int i = 0; i < m_Categories.Length; i++)
			{
				if (m_Categories[i].LongName == LongName)
					return m_Categories[i].ShortName;
			}
			return null;
		}
	}
}
