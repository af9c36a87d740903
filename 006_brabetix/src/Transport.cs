using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace brabetix
{
    /// <summary>
    /// SOAP client of the Organization service: one method per service action (om Create, oV Execute, oF Delete,
    /// oI Retrieve, op Update, oq RetrieveMultiple, oH ExecuteMultiple); the reply text goes to the parser bpd.
    /// g gives the on-premise client (HLU), i the plain one (HLI); F sends one request over HTTP.
    /// </summary>
    internal abstract class HLL
    {
        /// <summary>The request settings.</summary>
        protected internal CIx R;
        /// <summary>The parser of the replies.</summary>
        protected internal HFD bpd;
        /// <summary>Verbosity of the log.</summary>
        protected internal int bpe;
        /// <summary>The log file.</summary>
        protected internal string Q;

        /// <summary>
        /// Log file and verbosity are read once here, so later changes to the settings do not reach
        /// this client; verbosity falls back to 1 when it is unset or not a whole number.
        /// </summary>
        protected internal HLL(CIx connection, HFD httpClient)
        {
            R = connection;
            bpd = httpClient;
            Q = connection.Cn("logfile");
            bpe = RO.x(connection.Cn("verbosity"), 1);
        }

        public abstract void om(string url, string soap);
        public abstract void oV(string url, string soap);
        public abstract void oF(string url, string soap);
        public abstract void oI(string url, string soap);
        public abstract void op(string url, string soap);
        public abstract void oq(string url, string soap);
        public abstract void oH(string url, string soap);

        public static HLL g(CIx settings, HFD http) { return new HLU(settings, http); }
        public static HLL i(CIx settings, HFD http) { return new HLI(settings, http); }

        /// <summary>True when the transport itself secures the messages (https), so no message security is added.</summary>
        public static bool f(string url) { return url != null && url.StartsWith("https://", StringComparison.OrdinalIgnoreCase); }

        /// <summary>
        /// Posts a request and gives back the reply text; with a handler the reply is handed to it as one chunk and
        /// an error the handler caught is thrown. A reply with an HTTP error status throws the SOAP fault's reason.
        /// </summary>
        public static string F(CIx settings, HHx proxy, string url, string body, string contentType, HLG handle, string logfile, int verbosity)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            // A null content type falls back to SOAP 1.2 with UTF-8, which matches the UTF-8 bytes
            // written below.
            request.ContentType = contentType ?? "application/soap+xml; charset=utf-8";
            // The timeout setting is in seconds; 0, a negative value or unreadable text leaves the
            // framework default. For example, 30 becomes 30000 ms.
            int timeout = settings == null ? 0 : RO.x(settings.Cn("timeout"), 0);
            if (timeout > 0) request.Timeout = timeout * 1000;
            // No proxy is used, whatever the system default is.
            request.Proxy = null;
            string user = settings == null ? null : settings.Cn("user");
            string password = settings == null ? null : settings.Cn("password");
            string scheme = settings == null ? null : settings.Cn("authscheme");
            // Basic credentials go only with a non-empty user and an authscheme other than none
            // (in any case). A null password turns into an empty one, so user u gives the pair
            // "u:".
            if (!RO.wX(user) && !RO.sQ(scheme, "none"))
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
            // A null body is sent as zero bytes. ContentLength must be the byte count, not the
            // character count, because UTF-8 can take several bytes for one character.
            byte[] data = Encoding.UTF8.GetBytes(body ?? "");
            request.ContentLength = data.Length;
            // The POST line is logged only when there is a log file and verbosity is 2 or more.
            if (!RO.wX(logfile) && verbosity >= 2)
                Ha.K(logfile).A(2, "[Connection: " + (settings == null ? "" : settings.Cn("connectionid")) + "] POST " + url);
            string text;
            int status;
            try
            {
                // The body is written and its stream closed before GetResponse, which completes
                // the exchange.
                using (Stream s = request.GetRequestStream())
                    s.Write(data, 0, data.Length);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    status = (int)response.StatusCode;
                    text = Read(response);
                }
            }
            catch (WebException ex)
            {
                // A WebException with no response (resolution, connection, timeout) has no status
                // to read, so it becomes a CoreException carrying the framework message.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response == null)
                    throw new JI("CoreException", ex.Message, ex);
                // An error status still carries a body, usually a SOAP fault, so it is read in
                // order to report its reason below.
                status = (int)response.StatusCode;
                text = Read(response);
                response.Close();
            }
            // Status 400 and above fails even though a body arrived. When HHs.M gives nothing or
            // hands the text back unchanged, the message falls back to status and raw body, as in
            // "HTTP 500: ...".
            if (status >= 400)
            {
                string fault = HHs.M(text);
                throw new JI("CoreException", RO.wX(fault) || fault == text ? "HTTP " + status + ": " + text : fault);
            }
            if (handle != null)
            {
                byte[] reply = Encoding.UTF8.GetBytes(text);
                // The reply goes as one chunk of the response (1), then the transfer of the response ends (1).
                handle.D(1, 0, reply.Length, reply);
                // K is checked only after m and F, so the handler always sees the end of the reply
                // before a recorded error is thrown.
                handle.m(1);
                handle.F(0);
                if (handle.K != null)
                    throw handle.K;
            }
            // The text is returned even when a handler has already consumed it.
            return text;
        }

        /// <summary>Gets a document (the WSDL and metadata the token-service look-ups read) and gives back its text.</summary>
        public static string G(CIx settings, string url)
        {
            // This is a plain GET without credentials. An error status comes out as the
            // WebException itself, not as a CoreException as in F.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Proxy = null;
            int timeout = settings == null ? 0 : RO.x(settings.Cn("timeout"), 0);
            if (timeout > 0) request.Timeout = timeout * 1000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                return Read(response);
        }

        private static string Read(HttpWebResponse response)
        {
            // Replies are read as UTF-8 whatever charset the server declares.
            using (StreamReader r = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                return r.ReadToEnd();
        }
    }

    /// <summary>SOAP 1.2 envelope pieces of the Organization service: l the envelope start with its header, t the action, b the token times.</summary>
    internal static class HLv
    {
        private const string Contracts = "http://schemas.microsoft.com/xrm/2011/Contracts/Services/IOrganizationService/";

        /// <summary>
        /// The uri is the contract prefix with the action name appended, for example the prefix
        /// followed by Execute.
        /// </summary>
        public static string t(string action, bool multiple) { return Contracts + action; }

        /// <summary>The envelope start and header of a request (action, caller to impersonate, message id, target).</summary>
        public static string l(CIx settings, string callerId, string action, string url, bool multiple)
        {
            return Header(t(action, multiple), callerId, url);
        }

        /// <summary>The envelope start and header for an action uri.</summary>
        internal static string Header(string actionUri, string callerId, string url)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<soap:Envelope xmlns:soap=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <soap:Header>\n");
            sb.Append("    <a:Action soap:mustUnderstand=\"1\">").Append(actionUri).Append("</a:Action>\n");
            // The caller header is added only for a non-empty caller id, and it is escaped so that
            // markup in it cannot break the envelope.
            if (!RO.wX(callerId))
                sb.Append("    <MSCRMCallerID xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts\">").Append(RO.wg(callerId)).Append("</MSCRMCallerID>\n");
            // A new uuid on every call gives each message its own id.
            sb.Append("    <a:MessageID>urn:uuid:").Append(Guid.NewGuid()).Append("</a:MessageID>\n");
            // The address is escaped, since an & in a url query would otherwise make the header
            // invalid XML.
            sb.Append("    <a:To soap:mustUnderstand=\"1\">").Append(RO.wg(url)).Append("</a:To>\n");
            // The envelope is left open: the body the caller appends must close soap:Envelope.
            sb.Append("  </soap:Header>");
            return sb.ToString();
        }

        /// <summary>Now and now + 1 hour, as yyyy-MM-ddTHH:mm:ssZ (the created and expires times of a token).</summary>
        public static string[] b()
        {
            // Both times come from one read of the clock, so expires is exactly one hour after
            // created. The literal Z is right only because UtcNow is used; a created time of
            // 23:30:00Z gives 00:30:00Z on the next day.
            DateTime now = DateTime.UtcNow;
            return new string[] { now.ToString("yyyy-MM-dd'T'HH:mm:ss") + "Z", now.AddHours(1).ToString("yyyy-MM-dd'T'HH:mm:ss") + "Z" };
        }
    }

    /// <summary>
    /// Message security of the on-premise path: O gives the request envelope (header for the action xmlns and the
    /// url, then the body), Q reads a reply. Messages to an https url are secured by the transport; this runtime
    /// signs in with basic credentials, so the body is sent and read as it is on both paths.
    /// </summary>
    internal sealed class HHx
    {
        private readonly string soap, url, xmlns;
        public HHx(string securityUrl, string user, string password, string url, string xmlns, string soap, bool isBasic, string connectionId, string logfile, int verbosity, string serverVersion)
        {
            this.soap = soap;
            this.url = url;
            this.xmlns = xmlns;
        }
        /// <summary>
        /// The header takes xmlns as its action uri and has no caller id. soap must hold the body
        /// together with the closing envelope tag.
        /// </summary>
        public string O() { return HLv.Header(xmlns, null, url) + soap; }
        /// <summary>
        /// Replies come back unchanged.
        /// </summary>
        public string Q(string xml) { return xml; }
    }

    /// <summary>
    /// HTTP client of the on-premise sign-in: e() signs in at the organization service of the settings' crmurl
    /// with the user and password (basic), c() gives the security data url;user;password;expires;token.
    /// e(url)/w(type)/J(config) serve the negotiate exchange; x() tells whether it is closed, M() closes it.
    /// </summary>
    internal sealed class CU
    {
        private readonly CIx settings;
        private readonly string id;
        private string url;
        private string contentType = "application/soap+xml; charset=utf-8";
        private string token;
        private readonly Hashtable config = new Hashtable(StringComparer.OrdinalIgnoreCase);
        private bool closed;

        public CU(CIx settings, string id)
        {
            this.settings = settings;
            this.id = id;
        }
        public void w(string type) { contentType = type; }
        public void e(string url) { this.url = url; }
        public void e()
        {
            // A url set earlier by e(url) wins; otherwise the organization service path is
            // appended to crmurl.
            url = url ?? (settings.Cn("crmurl") + "/XRMServices/2011/Organization.svc");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            request.Proxy = null;
            int timeout = RO.x(settings.Cn("timeout"), 0);
            if (timeout > 0) request.Timeout = timeout * 1000;
            // Unlike F, user and password are entity-decoded before encoding, so &amp; in the
            // stored user is sent as &.
            string user = RO.wB(settings.Cn("user"));
            if (!RO.wX(user))
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + RO.wB(settings.Cn("password"))));
            try
            {
                // A reply without X-Session-Token stores an empty token.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    token = response.Headers["X-Session-Token"] ?? "";
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                // Only the status code and description are reported; the reply body is not read.
                throw new JI("CoreException", response == null ? ex.Message : "HTTP " + (int)response.StatusCode + " " + response.StatusDescription);
            }
        }
        public string c()
        {
            // The fields are joined by ; without escaping. The expiry is one hour from this call,
            // not from the sign-in.
            return settings.Cn("crmurl") + ";" + settings.Cn("user") + ";" + settings.Cn("password") + ";" + HLv.b()[1] + ";" + token;
        }
        public string J(string configLine)
        {
            // Only the first = splits, so "a=b=c" stores value "b=c" under a, and names match
            // ignoring case. A line without = is a lookup, which gives "" when the name is unknown
            // or the line is null.
            int i = configLine == null ? -1 : configLine.IndexOf('=');
            if (i >= 0) { config[configLine.Substring(0, i)] = configLine.Substring(i + 1); return ""; }
            return (string)config[configLine ?? ""] ?? "";
        }
        public bool x() { return closed; }
        public void M() { closed = true; }
    }

    /// <summary>
    /// XML reader of the runtime. With a handler (L) Lw parses the text and calls the handler per element start
    /// (S), text (DC) and element end (o), Q/y/s giving the current element's attributes. Without one, Lw loads
    /// the text and K/LP select a path of local names (/Envelope/Body/...), M gives the text and A the inner XML
    /// of the selection, Q/y/s its attributes.
    /// </summary>
    internal sealed class Hta
    {
        private HFD handler;
        private readonly System.Collections.Generic.List<string[]> attributes = new System.Collections.Generic.List<string[]>();
        private XmlDocument document;
        private XmlNode selected;

        public void L(HFD handler) { this.handler = handler; }
        public void P(bool on) { }
        public void v(bool on) { }
        public void LL(string config) { }
        /// <summary>
        /// The attributes belong to the last element start or K selection; each of these replaces
        /// the list.
        /// </summary>
        public int Q() { return attributes.Count; }
        public string y(int i) { return attributes[i][0]; }
        public string s(int i) { return attributes[i][1]; }

        public void Lw(string text)
        {
            if (handler == null)
            {
                document = new XmlDocument();
                // Without a handler the text is only loaded; selection happens later through K and
                // LP.
                document.LoadXml(text);
                return;
            }
            XmlReaderSettings rs = new XmlReaderSettings();
            // A DOCTYPE is skipped instead of refused, so such a reply still parses and its
            // entities are not expanded.
            rs.DtdProcessing = DtdProcessing.Ignore;
            using (XmlReader r = XmlReader.Create(new StringReader(text), rs))
            {
                while (r.Read())
                {
                    switch (r.NodeType)
                    {
                        case XmlNodeType.Element:
                            // An empty element such as <a/> produces no EndElement node, so its
                            // end is raised right after its start.
                            bool empty = r.IsEmptyElement;
                            string ns = r.NamespaceURI, name = r.Name, local = r.LocalName;
                            // Attributes are gathered before S so the handler can read them
                            // through Q/y/s during that call. MoveToElement puts the reader back
                            // on the element so that Read continues after it.
                            attributes.Clear();
                            if (r.MoveToFirstAttribute())
                            {
                                do { attributes.Add(new string[] { r.LocalName, r.Value }); } while (r.MoveToNextAttribute());
                                r.MoveToElement();
                            }
                            handler.S(ns, name, local, false);
                            if (empty)
                                handler.o(ns, name, local, false);
                            break;
                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            // Text is passed on XML-escaped, so a < in the reply reaches DC as
                            // &lt;. Whitespace-only text between elements is a Whitespace node and
                            // is not passed on.
                            handler.DC(RO.wg(r.Value));
                            break;
                        case XmlNodeType.EndElement:
                            handler.o(r.NamespaceURI, r.Name, r.LocalName, false);
                            break;
                    }
                }
            }
        }

        private static string ToXPath(string path)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                sb.Append("/*[local-name()='").Append(part).Append("']");
            return sb.ToString();
        }
        /// <summary>
        /// Tests a path without touching the selection; false before any load.
        /// </summary>
        public bool LP(string path) { return document != null && document.SelectSingleNode(ToXPath(path)) != null; }
        public void K(string path)
        {
            // A missing path, or no loaded document, leaves the selection null and throws.
            selected = document == null ? null : document.SelectSingleNode(ToXPath(path));
            if (selected == null) throw new JI("CoreException", "The path " + path + " is not in the document.");
            attributes.Clear();
            if (selected.Attributes != null)
                foreach (XmlAttribute a in selected.Attributes)
                    attributes.Add(new string[] { a.LocalName, a.Value });
        }
        public string M() { return selected == null ? null : selected.InnerText; }
        public string A() { return selected == null ? null : selected.InnerXml; }
    }
}
