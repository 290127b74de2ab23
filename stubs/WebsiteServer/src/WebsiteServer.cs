// Stand-in for the Garvelix website server, which can't be had: a small HTTP server on this
// machine that answers the SOAP calls of the program's clients (WebService.ApplicationService
// and GarvelixCNService.soapPortClient) from a data file it is given (see Website.xml).
// It compares versions, checks logins against its accounts and keeps the session cookie, returns
// easter-egg URLs and serves the online prop and set lists, the content packs and the price table.
// As a licence server it always refuses: no key is ever found, and nothing changes that.
//
//   mono WebsiteServer.exe Website.xml [http://127.0.0.1:8731/]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace WebsiteServer
{
    public class WebsiteServer : IDisposable
    {
        static readonly XNamespace ms_Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace ms_Service = "http://tempuri.org/";
        /// <summary>
        /// The refusal of a licence request: ActivationRequestResult.CantFindDetails.
        /// </summary>
        const int ms_CantFindDetails = 1;

        readonly XElement m_Data;
        readonly HttpListener m_Listener = new HttpListener();
        readonly HashSet<string> m_Sessions = new HashSet<string>();

        public static void Main(string[] args)
        {
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:8731/";
            new WebsiteServer(args.Length > 0 ? args[0] : "Website.xml", prefix);
            Console.WriteLine("Website stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Loads the data file and starts answering on the prefix (e.g. "http://127.0.0.1:8731/").
        /// </summary>
        public WebsiteServer(string dataFile, string prefix)
        {
            m_Data = XElement.Load(dataFile);
            m_Listener.Prefixes.Add(prefix);
            m_Listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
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
                XElement body;
                try
                {
                    context.Response.StatusCode = 200;
                    body = Answer(context);
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    body = new XElement(ms_Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message));
                }
                byte[] reply = Encoding.UTF8.GetBytes(new XElement(ms_Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", ms_Soap),
                    new XElement(ms_Soap + "Body", body)).ToString(SaveOptions.DisableFormatting));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Answers one call: the first element of the SOAP body names the method, its children are
        /// the arguments. The answer is "{Method}Response" holding "{Method}Result" and the out values.
        /// </summary>
        XElement Answer(HttpListenerContext context)
        {
            XElement call = XElement.Load(context.Request.InputStream).Element(ms_Soap + "Body").Elements().First();
            string method = call.Name.LocalName;
            Func<string, string> arg = name => call.Elements().Where(e => e.Name.LocalName == name).Select(e => e.Value).FirstOrDefault();
            Cookie session = context.Request.Cookies["Session"];

            XElement latest = m_Data.Element("Version");
            Version latestVersion = new Version((string)latest.Attribute("Number"));
            object result;
            var outs = new List<XElement>();
            switch (method)
            {
                case "ValidatedVersion":
                    bool current = new Version(arg("version")) >= latestVersion;
                    result = current;
                    outs.Add(new XElement("mandatory", !current && (bool)latest.Attribute("Mandatory")));
                    outs.Add(new XElement("releaseDate", (DateTime)latest.Attribute("ReleaseDate")));
                    outs.Add(new XElement("url", (string)latest.Attribute("URL")));
                    break;
                case "IsNewVersionAvailable":
                    result = latestVersion > new Version(arg("appVersion"));
                    outs.Add(new XElement("url", (string)latest.Attribute("URL")));
                    break;
                case "LoginFunction":
                    bool known = m_Data.Elements("Account").Any(a => (string)a.Attribute("UserName") == arg("userName")
                        && (string)a.Attribute("Password") == arg("password"));
                    if (known)
                    {
                        string id = Guid.NewGuid().ToString("N");
                        lock (m_Sessions) m_Sessions.Add(id);
                        context.Response.AppendCookie(new Cookie("Session", id, "/"));
                    }
                    result = known;
                    break;
                case "LogoffFunction":
                    lock (m_Sessions) result = session != null && m_Sessions.Remove(session.Value);
                    break;
                case "GetEasterEggURL":
                    result = m_Data.Elements("EasterEgg").Where(e => (string)e.Attribute("ID") == arg("easterEggID"))
                        .Select(e => (string)e.Attribute("URL")).FirstOrDefault() ?? "";
                    break;
                case "GetOnlinePropData":
                case "GetOnlineSetData":
                    result = m_Data.Element(method.Substring(3)).Elements();
                    break;
                case "GetContentPacks":
                    result = m_Data.Element("ContentPacks").Elements()
                        .Where(pack => arg("includeHidden") == "true" || (bool)pack.Element("IsVisible"));
                    break;
                case "GetPaymentInformation":
                    result = m_Data.Element("PaymentInformation").Elements();
                    break;
                case "GetLicenceFile":
                case "CheckActivationCode":
                    result = ms_CantFindDetails;
                    outs.Add(new XElement("licenceData", ""));
                    break;
                default:
                    throw new InvalidOperationException("Unknown method " + method);
            }
            var response = new XElement(method + "Response", new XElement(method + "Result", result), outs);
            // The data file's elements are written without a namespace; on the wire they are in the service's.
            foreach (XElement e in response.DescendantsAndSelf())
            {
                e.Name = ms_Service + e.Name.LocalName;
            }
            return response;
        }
    }
}
