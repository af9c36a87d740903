using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Runtime.Serialization.Json;

namespace System.Data.CData.DynamicsCRM.Services {
/// <summary>
/// Token-service look-ups of the sign-in handlers (FormAuthProvider, GetOnlineSTSUrl): the endpoints a
/// WS-MetadataExchange reply lists, and the token endpoint of a federation service.
/// </summary>
internal static class RSBHttpCore {
  /// <summary>
  /// Adds every user-name endpoint (address ending in usernamemixed, the ones that take the user and password
  /// the sign-in sends) of the metadata to endpoints: its address, and as value the token service it belongs to
  /// (the address up to its trust segment). True when one was found.
  /// </summary>
  public static bool ParseMexEndpoints(string mex, Hashtable endpoints) {
    // LoadXml throws XmlException on malformed text. Matching by local-name() works whatever
    // namespace prefixes the metadata uses.
    XmlDocument doc = new XmlDocument();
    doc.LoadXml(mex);
    foreach (XmlNode port in doc.SelectNodes("//*[local-name()='port']")) {
      // The WS-Addressing address is preferred; the port's address location is the fallback.
      XmlNode address = port.SelectSingleNode(".//*[local-name()='EndpointReference']/*[local-name()='Address']");
      string url = address != null ? address.InnerText.Trim() : null;
      if (url == null) {
        XmlNode location = port.SelectSingleNode("*[local-name()='address']/@location");
        url = location == null ? null : location.Value.Trim();
      }
      // A trailing '/' is ignored for the suffix check. An address already present keeps its first
      // value.
      if (url == null || !url.TrimEnd('/').EndsWith("usernamemixed", StringComparison.OrdinalIgnoreCase) || endpoints.ContainsKey(url))
        continue;
      int trust = url.IndexOf("/trust", StringComparison.OrdinalIgnoreCase);
      endpoints[url] = trust > 0 ? url.Substring(0, trust + "/trust".Length) : url;
    }
    // Entries the caller added beforehand also count.
    return endpoints.Count > 0;
  }

  /// <summary>
  /// The token endpoint for a federation sign-in: of the user-name endpoints the federation service's metadata
  /// lists, the one on the host of authUrl (else the first); authUrl itself when it lists none.
  /// </summary>
  public static string GetFederationTokenUrl(string authUrl, string mex) {
    Hashtable endpoints = new Hashtable();
    if (!ParseMexEndpoints(mex, endpoints))
      return authUrl;
    // authUrl and every endpoint must be absolute, else Uri throws UriFormatException. If several
    // endpoints are on that host, Hashtable order decides which one is returned.
    string host = new Uri(authUrl).Host;
    string first = null;
    foreach (string url in endpoints.Keys) {
      if (string.Equals(new Uri(url).Host, host, StringComparison.OrdinalIgnoreCase))
        return url;
      // Hashtable order is not fixed, so the fallback takes the ordinally smallest address and
      // gives the same answer every time.
      if (first == null || string.CompareOrdinal(url, first) < 0)
        first = url;
    }
    return first;
  }
}

/// <summary>
/// Reads a JSON text by path: the root is /json, then member names (/json/NameSpaceType). GetText gives the
/// selected value as JSON text: a string quoted, with its backslashes doubled.
/// </summary>
internal sealed class JsonPathReader {
  private string input;
  private XmlDocument dom;
  private XmlNode selected;

  public void SetBuildDom(bool build) {
  }

  public void SetInput(string text) {
    input = text;
  }

  /// <summary>
  /// Max quotas keep the reader's size limits from rejecting long replies.
  /// </summary>
  public void Parse() {
    byte[] bytes = Encoding.UTF8.GetBytes(input ?? "");
    using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(bytes, XmlDictionaryReaderQuotas.Max)) {
      dom = new XmlDocument();
      dom.Load(reader);
    }
  }

  public void SetPath(string path) {
    // The first segment stands for the root and is not compared. Parse must have run first.
    selected = dom.DocumentElement;
    string[] parts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
    for (int i = 1; i < parts.Length && selected != null; i++) {
      XmlNode next = null;
      foreach (XmlNode child in selected.ChildNodes) {
        XmlElement e = child as XmlElement;
        // A member whose name is not a valid XML name carries it in an item attribute. Names are
        // compared case-sensitively, and the first match wins.
        if (e != null && (e.GetAttribute("item") == parts[i] || (e.GetAttribute("item") == "" && e.LocalName == parts[i]))) {
          next = e;
          break;
        }
      }
      selected = next;
    }
    if (selected == null)
      throw new InvalidOperationException("The path " + path + " is not in the document.");
  }

  public string GetText() {
    XmlElement e = (XmlElement)selected;
    // A string a"b\c comes back as "a\"b\\c". Numbers and booleans come back bare.
    if (e.GetAttribute("type") == "string")
      return "\"" + e.InnerText.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    return e.InnerText;
  }
}
}
