/*
 * Uploads a video file to Tudou using an OAuth access token, and keeps that token in Config
 * between runs. RequestAuthorisation opens the authorize page in a browser, and
 * StartAuthorisationMonitor starts a one-second timer that polls OAuthCodeScanner. Once a code
 * appears, the timer trades it for an access token, which is saved. UploadVideo then asks the API
 * for an upload URL and item code, and sends the file through one shared WebClient. Progress and
 * completion events update fields that callers read through GetUploadStatus. A finished upload is
 * registered with the site server under its item code.
 */
using Garvelix.Services.Api;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

namespace Garvelix.Services.VideoUpload
{
    public class TudouService : IVideoUploadService
    {
        /// <summary>
        /// The constructor is private, so instances come only from here, and each one loads any
        /// stored token from Config.
        /// </summary>
        public static IVideoUploadService Create()
        {
            return new TudouService();
        }

        /// <summary>
        /// Always returns false; access comes only from the browser authorisation and the token it
        /// yields.
        /// </summary>
        public bool Login(string usercode, string password)
        {
            return false;
        }

        /// <summary>
        /// Checks only that a token is present, not its expiry; IsAuthorised checks both.
        /// </summary>
        public bool IsLoggedIn()
        {
            return !String.IsNullOrEmpty(m_AccessToken);
        }

        public void RequestAuthorisation()
        {
            // Both servers come from Config, with defaults. The code that comes back is not
            // returned here; the timer picks it up through OAuthCodeScanner.
            string url = String.Format("{0}/oauth2/authorize?client_id={1}&redirect_uri={2}", Config.GetString(ms_ConfigSection, ms_ConfigApiServer, "https://api.tudou.com"), ms_AppKey, Config.GetString(ms_ConfigSection, ms_ConfigSiteServer, "http://www.studio-site.example") + "/tudouAuthorised.php");
            System.Diagnostics.Process.Start(url);
        }

        public void StartAuthorisationMonitor()
        {
            // Timer_Elapsed then runs every second on a pool thread until a code is found or the
            // monitor is stopped.
            m_Timer.Start();
        }

        public void StopAuthorisationMonitor()
        {
            m_Timer.Stop();
        }

        public bool IsAuthorised()
        {
            // Expiry is compared in local time, the same clock ParseAccessToken used to store it.
            if (!String.IsNullOrEmpty(m_AccessToken) && m_AccessTokenExpires > DateTime.Now)
            {
                return true;
            }

            return false;
        }

        public IEnumerable<string> GetCategories()
        {
            // Names are yielded in array order, so position n here is the name GetCategory(n)
            // returns.
            foreach (TudouChannel channel in m_Channels)
            {
                yield return channel.Name;
            }
        }

        public int GetNumberOfCategories()
        {
            return m_Channels.Length;
        }

        public string GetCategory(int category)
        {
            // Out-of-range indexes give null; for example, 16 with the 16 channels shown returns
            // null.
            if (category < 0 || category >= m_Channels.Length)
            {
                return null;
            }

            return m_Channels[category].Name;
        }

        public bool UploadVideo(string category, string title, string description, string keywords, string filename, bool isPrivate)
        {
            // The one WebClient takes one upload at a time, so a second while one is under way is
            // refused before the first's status and item are touched.
            if (!m_WebClient.IsBusy && !String.IsNullOrWhiteSpace(m_AccessToken) && m_AccessTokenExpires > DateTime.Now)
            {
                // Status is reset before the new upload. Success starts true, so polling before
                // completion reads as success.
                m_PercentageUploaded = 0;
                m_UploadSuccess = true;
                // Names must match exactly; an unknown category gives -1, which is sent as
                // channelId.
                TudouChannel channel = m_Channels.FirstOrDefault(c => c.Name == category);
                int channelID = (channel != null) ? channel.ChannelID : -1;
                // The title and keywords go into the query string as given.
                string requestUrl = Config.GetString(ms_ConfigSection, ms_ConfigApiServer, "http://api.tudou.com") + String.Format("/v6/video/upload_url?app_key={0}&access_token={1}&title={2}&tags={3}&channelId={4}", ms_AppKey, m_AccessToken, title, keywords, channelID);
                string uploadUrl;
                // On any failure, both outputs are null. The null uploadUrl is what stops the
                // upload, and m_ItemID is read later by the completion handler.
                RequestUploadUrl(requestUrl, out uploadUrl, out m_ItemID);
                if (uploadUrl != null)
                {
                    return StartUploadFile(uploadUrl, filename);
                }
            }

            return false;
        }

        /// <summary>
        /// Copies fields that are written from WebClient event threads; the error type is passed as
        /// its int value.
        /// </summary>
        public void GetUploadStatus(ref int percentage, ref bool success, ref int uploadErrorType)
        {
            percentage = m_PercentageUploaded;
            success = m_UploadSuccess;
            uploadErrorType = (int) m_ErrorType;
        }

        public void CancelUpload()
        {
            // The completion handler then sees Cancelled and records UploadCancelled.
            m_WebClient.CancelAsync();
        }

        private static string ms_AppKey = "YOUR_TUDOU_APP_KEY";
        private const string ms_ConfigSection = "Tudou";
        private const string ms_ConfigAccessToken = "AccessToken";
        private const string ms_ConfigAccessExpires = "AccessExpiry";
        // The sites' addresses (scheme and host), which a run on this machine points at the stand-in.
        private const string ms_ConfigApiServer = "ApiServer";
        private const string ms_ConfigSiteServer = "SiteServer";
        /// <summary>
        /// This one client carries every upload; its IsBusy flag is what refuses overlapping
        /// uploads.
        /// </summary>
        private WebClient m_WebClient;
        private int m_PercentageUploaded;
        private bool m_UploadSuccess;
        private UploadErrorType m_ErrorType;
        private string m_ItemID;
        private System.Timers.Timer m_Timer;
        private string m_AccessToken;
        private DateTime m_AccessTokenExpires;
        /// <summary>
        /// This is the authorisation code from OAuthCodeScanner; it is posted to exchange it for
        /// the access token.
        /// </summary>
        private string m_AuthToken;

        /// <summary>
        /// Pairs a display name with the numeric channel ID sent as channelId in the upload
        /// request.
        /// </summary>
        private class TudouChannel
        {
            public int ChannelID;
            public string Name;

            public TudouChannel(int channelID, string name)
            {
                ChannelID = channelID;
                Name = name;
            }
        }

        /// <summary>
        /// Array order defines the category indexes; the IDs are not contiguous, so an index is
        /// never an ID.
        /// </summary>
        private TudouChannel[] m_Channels = new TudouChannel[]
        {
            new TudouChannel(1, "娱乐"),
            new TudouChannel(3, "乐活"),
            new TudouChannel(5, "搞笑"),
            new TudouChannel(9, "动画"),
            new TudouChannel(10, "游戏"),
            new TudouChannel(14, "音乐"),
            new TudouChannel(15, "体育"),
            new TudouChannel(21, "科技"),
            new TudouChannel(22, "电影"),
            new TudouChannel(25, "教育"),
            new TudouChannel(26, "汽车"),
            new TudouChannel(28, "纪录片"),
            new TudouChannel(29, "热点"),
            new TudouChannel(30, "电视剧"),
            new TudouChannel(31, "综艺"),
            new TudouChannel(32, "风尚")
        };

        /// <summary>
        /// ReadConfig runs first, so a stored, unexpired token makes IsAuthorised true without a
        /// new browser round. The timer is created here but not started.
        /// </summary>
        private TudouService()
        {
            ReadConfig();
            m_WebClient = new WebClient();
            m_WebClient.UploadProgressChanged += new UploadProgressChangedEventHandler(WebClient_UploadProgressChanged);
            m_WebClient.UploadFileCompleted += new UploadFileCompletedEventHandler(WebClient_UploadFileCompleted);

            m_Timer = new System.Timers.Timer();
            m_Timer.Interval = TimeSpan.FromSeconds(1.0).TotalMilliseconds;
            m_Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }

        private void WebClient_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            // Float division scaled to percent; for example, 512 of 2048 bytes sent gives 25.
            m_PercentageUploaded = (int) (((float) e.BytesSent / (float) e.TotalBytesToSend) * 100.0f);
        }

        private void WebClient_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            // This is set to 100 even on cancel or error, so callers must check success as well.
            m_PercentageUploaded = 100;

            // If the user cancelled then there'll be no confirmation we're done.
            if (e.Cancelled)
            {
                m_UploadSuccess = false;
                m_ErrorType = UploadErrorType.UploadCancelled;
            }
            else
            {
                m_UploadSuccess = true;
                m_ErrorType = UploadErrorType.NoError;
                // Only an upload that arrived is registered; a failed one is reported below.
                if (e.Error == null)
                {
                    SendUploadComplete(m_ItemID);
                }
            }

            // A transfer error overrides the success set above; no registration was sent for it.
            if (e.Error != null)
            {
                m_UploadSuccess = false;
            }
        }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Scan returns null until a code is available, so each tick simply tries again.
            string authToken = OAuthCodeScanner.Scan();

            if (authToken != null)
            {
                // The timer stops before the exchange so later ticks don't scan again. The
                // exchange runs on this timer thread.
                m_Timer.Stop();
                m_AuthToken = authToken;
                RequestAccessToken();
            }
        }

        /// <summary>
        /// Any exception from the request or the parsing ends here with both outputs null and false
        /// returned.
        /// </summary>
        private bool RequestUploadUrl(string url, out string uploadUrl, out string itemID)
        {
            bool success;

            try
            {
                string response = SendUploadRequest(url);
                uploadUrl = ParseUploadUrl(response);
                itemID = ParseItemID(response);
                success = true;
            }
            catch (Exception)
            {
                uploadUrl = null;
                itemID = null;
                success = false;
            }

            return success;
        }

        private string SendUploadRequest(string url)
        {
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
            // A non-success HTTP status throws here, which RequestUploadUrl catches.
            WebResponse response = request.GetResponse();
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private string ParseUploadUrl(string response)
        {
            if (!String.IsNullOrWhiteSpace(response))
            {
                // Matches "uploadUrl":"…" in the raw JSON text instead of deserialising it. The
                // value ends at the next quote and is returned exactly as written.
                Regex regex = new Regex("\"uploadUrl\":\"(?<url>[^\"]*)\"");
                Match match = regex.Match(response);
                if (match.Success)
                {
                    return match.Groups["url"].Value;
                }
            }

            return null;
        }

        private string ParseItemID(string response)
        {
            if (!String.IsNullOrWhiteSpace(response))
            {
                // Same text match for itemCode; null if the field is absent.
                Regex regex = new Regex("\"itemCode\":\"(?<itemID>[^\"]*)\"");
                Match match = regex.Match(response);
                if (match.Success)
                {
                    return match.Groups["itemID"].Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true once the thread is started, not when the upload ends; the outcome arrives
        /// through the WebClient events.
        /// </summary>
        private bool StartUploadFile(string url, string filename)
        {
            ThreadStart startUpload = () =>
            {
                m_WebClient.UploadFileAsync(new Uri(url), filename);
            };

            Thread uploadThread = new Thread(startUpload);
            uploadThread.Start();
            uploadThread.IsBackground = true;

            return true;
        }

        private void SendUploadComplete(string itemID)
        {
            // Runs on its own background thread so the completion handler isn't held up. Errors
            // are swallowed and do not change m_UploadSuccess.
            ThreadStart sendUpload = () =>
            {
                try
                {
                    // The site server is called with the Tudou item code as ItemID.
                    string completeUrl = Config.GetString(ms_ConfigSection, ms_ConfigSiteServer, "http://studio-site.example") + String.Format("/RegisterVideo?ItemID={0}", itemID);
                    WebRequest request = WebRequest.Create(completeUrl);
                    request.GetResponse().Close();
                    // Don't actually bother reading the response, no need.
                }
                catch (Exception)
                {
                }
            };

            Thread uploadThread = new Thread(sendUpload);
            uploadThread.Name = "SendUploadComplete Thread";
            uploadThread.IsBackground = true;
            uploadThread.Start();
        }

        private void RequestAccessToken()
        {
            string ms_AppSecret = "YOUR_TUDOU_APP_SECRET";
            string requestUrl = Config.GetString(ms_ConfigSection, ms_ConfigApiServer, "https://api.tudou.com") + "/oauth2/access_token";
            // Form fields for the code exchange: the authorisation code plus the app's client id
            // and secret.
            string postData = String.Format("code={0}&client_id={1}&client_secret={2}", m_AuthToken, ms_AppKey, ms_AppSecret);

            WebRequest request = WebRequest.Create(requestUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // The length is counted in characters, which equals bytes only while the posted text
            // is single-byte.
            request.ContentLength = postData.Length;

            using (Stream requestStream = request.GetRequestStream())
            {
                using (StreamWriter writer = new StreamWriter(requestStream))
                {
                    writer.Write(postData);
                }
            }

            WebResponse response = request.GetResponse();
            using (Stream responseStream = response.GetResponseStream())
            {
                using (StreamReader reader = new StreamReader(responseStream))
                {
                    string result = reader.ReadToEnd();
                    ParseAccessToken(result);
                }
            }
        }

        /// <summary>
        /// Data contract whose member names match the JSON keys of the token response. Keys that
        /// are absent keep their defaults, so a missing error_code reads as 0.
        /// </summary>
        [System.Runtime.Serialization.DataContractAttribute]
        public class TudouGetAcessData
        {
            [System.Runtime.Serialization.DataMemberAttribute]
            public string access_token;
            [System.Runtime.Serialization.DataMemberAttribute]
            public int expires_in;
            [System.Runtime.Serialization.DataMemberAttribute]
            public int uid;
            [System.Runtime.Serialization.DataMemberAttribute]
            public int error_code;
            [System.Runtime.Serialization.DataMemberAttribute]
            public string error_info;
        }

        private void ParseAccessToken(string response)
        {
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TudouGetAcessData));
            MemoryStream streamToDeserialize = new MemoryStream(Encoding.ASCII.GetBytes(response));
            TudouGetAcessData data = (TudouGetAcessData) serializer.ReadObject(streamToDeserialize);

            // An error_code of 0 counts as success. For example, expires_in 86400 puts the expiry
            // one day from now, and both values are saved.
            if (data.error_code == 0)
            {
                m_AccessToken = data.access_token;
                m_AccessTokenExpires = DateTime.Now + TimeSpan.FromSeconds(data.expires_in);
                WriteConfig();
            }
        }

        private void WriteConfig()
        {
            Config.SetString(ms_ConfigSection, ms_ConfigAccessToken, m_AccessToken);
            // The expiry is stored with DateTime.ToString in the current culture, which ReadConfig
            // parses back with TryParse.
            Config.SetString(ms_ConfigSection, ms_ConfigAccessExpires, m_AccessTokenExpires.ToString());
        }

        private void ReadConfig()
        {
            m_AccessToken = Config.GetString(ms_ConfigSection, ms_ConfigAccessToken, null);
            // A missing or unparsable expiry leaves DateTime.MinValue, so a stored token alone
            // never counts as authorised.
            m_AccessTokenExpires = DateTime.MinValue;
            DateTime.TryParse(Config.GetString(ms_ConfigSection, ms_ConfigAccessExpires, null), out m_AccessTokenExpires);
        }
    }
}
