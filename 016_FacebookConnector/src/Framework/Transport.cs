using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FacebookConnector {
  /// <summary>
  /// One HTTP exchange of an operation (GET, POST, DELETE) on HttpWebRequest. The input GraphURL,
  /// when set, replaces the scheme and host of graph.facebook.com and graph-video.facebook.com.
  /// </summary>
  internal class UploadRequest {
    /// <summary>
    /// Only URLs that start with one of these prefixes, compared ignoring case, are rewritten by
    /// GraphURL.
    /// </summary>
    private static readonly string[] GraphHosts = { "https://graph.facebook.com/", "https://graph-video.facebook.com/" };

    private EntityRecord inputs;
    private string contentType = null;
    private byte[] body = null;
    private string responseText = "";
    private ParameterBag headers = new ParameterBag();
    /// <summary>
    /// Send clears this when an exchange starts. It becomes true again when the exchange completes,
    /// fails with a WebException or is interrupted, or when O() is called.
    /// </summary>
    private bool closed = true;
    private bool readErrorBodies = false;
    private IDataSink sink = null;
    private bool interrupted = false;

    public UploadRequest(EntityRecord inputs) { this.inputs = inputs ?? new EntityRecord(); }

    public void C(bool readErrors) { readErrorBodies = readErrors; }

    public void t(string type) { contentType = type; }

    /// <summary>
    /// A null text becomes an empty body, so a POST or DELETE still sends Content-Length 0.
    /// </summary>
    public void n(string text) { body = Encoding.UTF8.GetBytes(text ?? ""); }

    public void q(byte[] content) { body = content; }

    public void U(IDataSink dataSink) { sink = dataSink; }

    /// <summary>Stops the transfer the sink is reading.</summary>
    public void M() { interrupted = true; }

    public ParameterBag s() { return headers; }

    public string H() { return responseText; }

    public bool I() { return closed; }

    public void O() { closed = true; }

    public string L(string url) { return Send("GET", url); }

    public string E(string url) { return Send("POST", url); }

    public string R(string url) { return Send("DELETE", url); }

    private string Rewrite(string url) {
      string graphUrl = inputs.eZ("GraphURL");
      if (!StringUtil.wb(graphUrl)) {
        foreach (string host in GraphHosts) {
          if (url.StartsWith(host, StringComparison.OrdinalIgnoreCase)) {
            return graphUrl.TrimEnd('/') + "/" + url.Substring(host.Length);
          }
        }
      }
      return url;
    }

    private string Send(string method, string url) {
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Rewrite(url));
      request.Method = method;
      // The timeout is in seconds, 60 by default. 30 gives 30000 ms, and zero or less waits
      // without limit.
      int timeout = (int)StringUtil.K(inputs.eZ("timeout"), 60);
      request.Timeout = timeout > 0 ? timeout * 1000 : System.Threading.Timeout.Infinite;
      closed = false;
      // Headers of an earlier exchange are dropped. After a failed exchange the bag stays empty.
      headers.Clear();
      HttpWebResponse response;
      try {
        // The body stays set across calls and goes out with every POST and DELETE. A GET never
        // sends it.
        if (body != null && method != "GET") {
          request.ContentType = contentType;
          request.ContentLength = body.Length;
          using (Stream stream = request.GetRequestStream()) {
            stream.Write(body, 0, body.Length);
          }
        }
        response = (HttpWebResponse)request.GetResponse();
      } catch (WebException ex) {
        closed = true;
        HttpWebResponse error = ex.Response as HttpWebResponse;
        // With no response at all (name lookup, connection, timeout), the code is empty and the
        // message is the transport's.
        if (error == null) {
          throw new FacebookException("", ex.Message, ex);
        }
        // The error body is kept so H() returns it after the exception.
        using (StreamReader reader = new StreamReader(error.GetResponseStream(), Encoding.UTF8)) {
          responseText = reader.ReadToEnd();
        }
        // A JSON error at the error paths wins. Otherwise the status gives the code, e.g. "404"
        // with the message "404 Not Found".
        throw JsonResultProcessor.ErrorOf(responseText, inputs) ?? new FacebookException(((int)error.StatusCode).ToString(), (int)error.StatusCode + " " + error.StatusDescription);
      }
      using (response) {
        foreach (string name in response.Headers.AllKeys) {
          // Names are stored lower-cased, so look them up in lower case.
          headers.s(name.ToLowerInvariant(), response.Headers[name]);
        }
        using (Stream stream = response.GetResponseStream()) {
          if (sink != null) {
            byte[] buffer = new byte[4096];
            // The sink sees only this first read: at most 4096 bytes, possibly fewer, with the
            // declared length (-1 when the server sends none).
            int read = stream.Read(buffer, 0, buffer.Length);
            sink.DetectMediaKind(1, response.ContentLength, read, buffer);
            // This is checked once, after the sink had the first chunk, so an M() call made from
            // DetectMediaKind ends the exchange here.
            if (interrupted) {
              closed = true;
              throw new WrappedException("Interrupted.");
            }
          }
          using (StreamReader reader = new StreamReader(stream, Encoding.UTF8)) {
            responseText = reader.ReadToEnd();
          }
        }
      }
      closed = true;
      return responseText;
    }
  }

  /// <summary>
  /// Reads a Graph API JSON reply into rows: each item at the row path becomes an output row of the
  /// operation's context, its fields flattened with '_' (from/name gives from_name).
  /// </summary>
  internal class JsonResultProcessor {
    public const int acv = 1;

    private ParamSource input;
    private IOperationHandler handler = null;
    private int mode = 0;
    private string aggregateFormat = "xml";
    private ParameterBag relativePaths = new ParameterBag();
    private ParameterBag outputMappings = new ParameterBag();
    private ValueList<string> aggregateFields = new ValueList<string>();

    public JsonResultProcessor(ParamSource input) { this.input = input; }

    public void K(IOperationHandler rowHandler) { handler = rowHandler; }

    public void n(int parseMode) { mode = parseMode; }

    public void O(string format) { aggregateFormat = format; }

    public void s(ParameterBag paths) { relativePaths = paths; }

    public void b(ParameterBag mappings) { outputMappings = mappings; }

    public void H(ValueList<string> fields) { aggregateFields = fields; }

    /// <summary>The error a reply carries at the error paths, or null.</summary>
    public static FacebookException ErrorOf(string response, EntityRecord inputs) {
      // A reply that is not JSON is no error here, and the caller falls back to the HTTP status.
      // Paths start at the json wrapper, e.g. /json/error/message.
      JToken root;
      try {
        root = Parse(response);
      } catch (JsonException) {
        return null;
      }
      // Paths from the inputs replace the ApiPaths defaults only when they give at least one path.
      string[] messagePaths = StringUtil.iq(inputs == null ? null : inputs.eZ("ErrorMessagePaths"), true);
      if (messagePaths.Length == 0) {
        messagePaths = ApiPaths.ErrorMessagePaths;
      }
      string[] codePaths = StringUtil.iq(inputs == null ? null : inputs.eZ("ErrorCodePaths"), true);
      if (codePaths.Length == 0) {
        codePaths = ApiPaths.ErrorCodePaths;
      }
      string message = null;
      foreach (string path in messagePaths) {
        JToken token = Select(root, path);
        if (token != null && token.Type != JTokenType.Null) {
          // Messages found at several paths are joined with spaces.
          message = message == null ? token.ToString() : message + " " + token.ToString();
        }
      }
      // Without a message there is no error, even if a code is present.
      if (message == null) {
        return null;
      }
      string code = "";
      foreach (string path in codePaths) {
        JToken token = Select(root, path);
        // The first code path that exists gives the code.
        if (token != null) {
          code = token.ToString();
          break;
        }
      }
      return new FacebookException(code, message);
    }

    private static JToken Parse(string response) {
      JObject root = new JObject();
      // A reply for which StringUtil.wb holds is read as {}, giving no error and no rows.
      JsonTextReader reader = new JsonTextReader(new StringReader(StringUtil.wb(response) ? "{}" : response));
      // Date-like strings stay text exactly as sent instead of becoming DateTime values.
      reader.DateParseHandling = DateParseHandling.None;
      // Wrapping under "json" lets a path name a top-level array or scalar, which an object walk
      // could not reach otherwise.
      root["json"] = JToken.ReadFrom(reader);
      return root;
    }

    private static JToken Select(JToken root, string path) {
      JToken token = root;
      // Empty segments are dropped, so "/json//data" equals "/json/data" and an empty path returns
      // the root. Only objects are walked; a path through an array or scalar gives null.
      foreach (string part in path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries)) {
        JObject obj = token as JObject;
        if (obj == null) {
          return null;
        }
        token = obj[part];
        if (token == null) {
          return null;
        }
      }
      return token;
    }

    /// <summary>Reads a list reply: rows at groupByPaths[0], the mapped paths added to each row.</summary>
    public void c(string response, ParameterBag fieldMappings, ValueList<string> groupByPaths, bool push) {
      // Without a group-by path the whole document is the row path: one row, or one per element of
      // a top-level array.
      Read(response, fieldMappings, groupByPaths.E() > 0 ? groupByPaths.rm(0) : "/json");
    }

    /// <summary>Reads a write reply: one row at basePath.</summary>
    public void R(string response, ParameterBag errorPaths, string basePath, bool push) {
      Read(response, errorPaths, basePath);
    }

    private void Read(string response, ParameterBag mappings, string rowPath) {
      // An error reply throws before any row is produced.
      FacebookException error = ErrorOf(response, input.ec());
      if (error != null) {
        throw error;
      }
      JToken root;
      try {
        root = Parse(response);
      } catch (JsonException) {
        throw LocalizedMessages.CreateException("", "Error parsing response data.");
      }
      JToken rows = Select(root, rowPath);
      // A missing row path gives no rows and no error.
      if (rows == null) {
        return;
      }
      // A single object at the row path counts as a one-row list.
      IEnumerable<JToken> items = rows is JArray ? (IEnumerable<JToken>)rows : new JToken[] { rows };
      foreach (JToken item in items) {
        Flatten(item, "");
        foreach (string field in aggregateFields) {
          // Only fields under the row path apply, read relative to the item. With row path
          // /json/data, /json/data/tags selects /tags from each item into column "tags".
          if (field.StartsWith(rowPath + "/")) {
            AddAggregate(Select(item, field.Substring(rowPath.Length)), field.Substring(field.LastIndexOf('/') + 1));
          }
        }
        foreach (string path in relativePaths.Keys) {
          if (path.StartsWith(rowPath + "/")) {
            AddAggregate(Select(item, path.Substring(rowPath.Length)), (string)relativePaths.F(path));
          }
        }
        foreach (ParameterBag bag in new ParameterBag[] { mappings, outputMappings }) {
          foreach (string path in bag == null ? new List<string>() : new List<string>(bag.Keys)) {
            // These paths are read from the whole document, not the item, so every row gets the
            // same value. Objects and arrays are skipped.
            JToken value = Select(root, path);
            if (value != null && !(value is JContainer)) {
              input.TS((string)bag.F(path), value.ToString());
            }
          }
        }
        if (handler != null) {
          handler.AddResult(input);
        } else {
          input.ea();
        }
      }
    }

    private void AddAggregate(JToken token, string name) {
      if (token == null) {
        return;
      }
      // For name "tags" and [1,2], json gives [1,2]; any other format gives
      // <tags><row>1</row><row>2</row></tags>.
      if (StringUtil.id(aggregateFormat, "json")) {
        input.TS(name, token.ToString(Formatting.None));
      } else {
        input.TS(name, JsonConvert.DeserializeXNode("{\"row\":" + token.ToString(Formatting.None) + "}", name).ToString(SaveOptions.DisableFormatting));
      }
    }

    /// <summary>
    /// {"from":{"name":"A"},"tags":["x","y"]} sets from_name=A and tags=x,y. Objects inside an
    /// array flatten under the array's own prefix, an empty array sets nothing, a scalar with no
    /// name is ignored, and JSON null sets null.
    /// </summary>
    private void Flatten(JToken token, string name) {
      if (token is JObject) {
        foreach (JProperty property in ((JObject)token).Properties()) {
          Flatten(property.Value, name.Length == 0 ? property.Name : name + "_" + property.Name);
        }
      } else if (token is JArray) {
        List<string> scalars = new List<string>();
        foreach (JToken element in (JArray)token) {
          if (element is JContainer) {
            Flatten(element, name);
          } else {
            scalars.Add(element.ToString());
          }
        }
        if (scalars.Count > 0) {
          input.TS(name, string.Join(",", scalars.ToArray()));
        }
      } else if (name.Length > 0) {
        input.TS(name, token.Type == JTokenType.Null ? null : token.Type == JTokenType.Date ? ((DateTime)token).ToString("yyyy-MM-dd'T'HH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture) : token.ToString());
      }
    }
  }

  /// <summary>Collects bytes of a multipart body.</summary>
  internal class BufferWriter {
    private MemoryStream buffer = new MemoryStream();

    public void yp(byte[] data, int offset, int count) { buffer.Write(data, offset, count); }

    public byte[] j() { return buffer.ToArray(); }
  }

  internal class LocalFile {
    internal string Path;

    public LocalFile(string path) { Path = path; }

    /// <summary>
    /// The length is read from the file system on each call.
    /// </summary>
    public long K() { return new FileInfo(Path).Length; }
  }

  internal class FileReader {
    private LocalFile file;

    public FileReader(LocalFile file) { this.file = file; }

    /// <summary>Fills the buffer from the start of the file.</summary>
    public int eg(byte[] buffer) {
      using (FileStream stream = File.OpenRead(file.Path)) {
        int total = 0;
        int read;
        // Read may return fewer bytes than asked, so this loops until the buffer is full or the
        // file ends. A shorter file returns its length, an empty one 0.
        while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0) {
          total += read;
        }
        return total;
      }
    }
  }
}
