using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using EvdeFen.Internal.System;

namespace EvdeFen.Internal.Services
{
    /// <summary>
    /// HTTP client (on HttpWebRequest). The settings give "timeout" (seconds, 0 none) and "user" and
    /// "password" for basic authentication. l(url), f(url), v(url) and y(url) send GET, POST, PUT and
    /// DELETE; a reply with an error status raises AE, and its body (Fg), status (FJ) and content type
    /// (Fd) can still be read until FR resets the client.
    /// </summary>
    internal class lt
    {
        private String user;
        private String password;
        private int timeout = 60;
        private bool followRedirects = false;
        private List<KeyValuePair<String, String>> headers = new List<KeyValuePair<String, String>>();
        private String contentType = null;
        private String body = null;
        private HttpWebResponse response = null;
        private String responseText = "";
        private String status = "";

        public lt(lHs settings)
        {
            this.user = settings.OT("user");
            this.password = settings.OT("password");
            int seconds;
            // A missing or non-integer "timeout" keeps the 60-second default.
            if (Int32.TryParse(settings.OT("timeout"), out seconds))
            {
                this.timeout = seconds;
            }
        }

        /// <summary>
        /// Sets the user for basic authentication; null sends none.
        /// </summary>
        public void B(String user)
        {
            this.user = user;
        }

        /// <summary>
        /// Adds a request header.
        /// </summary>
        public void l(String name, String value)
        {
            // Headers add up over every send until FR clears them.
            this.headers.Add(new KeyValuePair<String, String>(name, value));
        }

        public void M(String contentType)
        {
            this.contentType = contentType;
        }

        /// <summary>
        /// Sets the request body.
        /// </summary>
        public void S(String body)
        {
            this.body = body;
        }

        /// <summary>
        /// Whether redirects are followed.
        /// </summary>
        public void D(bool follow)
        {
            this.followRedirects = follow;
        }

        public void l(String url)
        {
            this.Send("GET", url);
        }

        public void f(String url)
        {
            this.Send("POST", url);
        }

        public void v(String url)
        {
            this.Send("PUT", url);
        }

        public void y(String url)
        {
            this.Send("DELETE", url);
        }

        /// <summary>
        /// The reply's body.
        /// </summary>
        public String Fg()
        {
            return this.responseText;
        }

        /// <summary>
        /// The reply's status, as "404 Not Found"; "" before a reply.
        /// </summary>
        public String FJ()
        {
            return this.status;
        }

        /// <summary>
        /// The reply's content type (without parameters), or null.
        /// </summary>
        public String Fd()
        {
            if (this.response == null || this.response.ContentType == null)
            {
                return null;
            }
            // "application/json; charset=utf-8" gives "application/json".
            return this.response.ContentType.Split(';')[0].Trim();
        }

        /// <summary>
        /// Whether the client holds no reply.
        /// </summary>
        public bool FZ()
        {
            return this.response == null;
        }

        /// <summary>
        /// Releases the reply and clears the request's headers and body.
        /// </summary>
        public void FR()
        {
            if (this.response != null)
            {
                this.response.Close();
                this.response = null;
            }
            this.headers.Clear();
            this.body = null;
        }

        private void Send(String method, String url)
        {
            HttpWebRequest request;
            try
            {
                // The cast is inside the try, so a scheme that does not give an HttpWebRequest is
                // also reported as an invalid URL.
                request = (HttpWebRequest)WebRequest.Create(url);
            }
            catch (Exception error)
            {
                throw new AE("HTTPError", "Invalid URL [" + url + "]: " + error.Message);
            }
            request.Method = method;
            request.AllowAutoRedirect = this.followRedirects;
            // Any value of 0 or less means no timeout; 30 gives 30000 ms.
            request.Timeout = this.timeout > 0 ? this.timeout * 1000 : global::System.Threading.Timeout.Infinite;
            foreach (KeyValuePair<String, String> header in this.headers)
            {
                // A header set twice keeps its last value.
                request.Headers[header.Key] = header.Value;
            }
            // Set after the custom headers, so it replaces any Authorization header added with l.
            // A null password is sent as empty: user "a" gives "Basic YTo=", the Base64 of "a:".
            if (!Ao.fC(this.user))
            {
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.user + ":" + this.password));
            }
            if (this.contentType != null)
            {
                request.ContentType = this.contentType;
            }
            // Cleared first, so a failure with no reply leaves both empty.
            this.responseText = "";
            this.status = "";
            try
            {
                if (this.body != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(this.body);
                    // The length counts UTF-8 bytes, not characters: "é" counts 2.
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                this.Read((HttpWebResponse)request.GetResponse());
            }
            catch (WebException error)
            {
                // No reply at all, for example a timeout or refused connection, so there is no
                // status to report.
                if (error.Response == null)
                {
                    throw new AE("HTTPError", error.Message);
                }
                // The error reply is read before throwing, so the caller can still read its body
                // and status.
                this.Read((HttpWebResponse)error.Response);
                throw new AE("HTTPError", "HTTP error: " + this.status);
            }
        }

        private void Read(HttpWebResponse reply)
        {
            // The reply stays open until FR closes it; Fd and FZ depend on it.
            this.response = reply;
            this.status = (int)reply.StatusCode + " " + reply.StatusDescription;
            // The body is always decoded as UTF-8, whatever charset the reply gives.
            using (StreamReader reader = new StreamReader(reply.GetResponseStream(), Encoding.UTF8))
            {
                this.responseText = reader.ReadToEnd();
            }
        }
    }
}
