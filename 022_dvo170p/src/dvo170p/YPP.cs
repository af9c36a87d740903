using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace dvo170p
{
	/// <summary>
	/// Open XML documents and writers, by handle (xmlOpen / xmlSet / xmlClose / xmlDOMSearch /
	/// xmlDOMGet). Mode 1 reads a URI, 2 writes to a file, 3 reads XML text.
	/// </summary>
	internal static class YPP
	{
		/// <summary>
		/// Handles are shared by every caller in the process, so all access to this table is
		/// locked.
		/// </summary>
		private static readonly Dictionary<string, object> handles = new Dictionary<string, object>();
		private static int counter;

		public static string D(int mode, string source, string schemaFile, PvS context)
		{
			object opened;
			// Mode 2 opens a writer. Mode 3 parses the source as XML text. Any other mode reads
			// the source as a URI.
			if (mode == 2)
				opened = new YPR(oU.o(source));
			else
				opened = new YPo(mode == 3 ? source : Read(context, source), source);
			// The document is read and parsed outside the lock. The counter is only incremented
			// under it, so handles are unique: "xmlhandle1", "xmlhandle2" and so on.
			lock (handles)
			{
				string handle = "xmlhandle" + (++counter);
				handles[handle] = opened;
				return handle;
			}
		}

		/// <summary>The text at a URI: a local file, or the body of an HTTP GET.</summary>
		private static string Read(PvS context, string uri)
		{
			if (uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || uri.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				Ph http = new Ph(context.lO());
				http.s(uri);
				http.X("GET");
				return http.b();
			}
			// The file bytes are decoded as UTF-8. A UTF-8 byte order mark survives as U+FEFF,
			// which YPo trims before parsing.
			return Encoding.UTF8.GetString(File.ReadAllBytes(oU.A(context.lJ("filelocation"), oU.o(uri))));
		}

		/// <summary>Releases a handle; a writer is closed.</summary>
		public static void F(string handle)
		{
			// A null or unknown handle is ignored, so closing the same handle twice does nothing.
			if (handle == null)
				return;
			object opened;
			lock (handles)
			{
				if (!handles.TryGetValue(handle, out opened))
					return;
				// The handle is removed under the lock and the writer is closed outside it.
				handles.Remove(handle);
			}
			if (opened is YPR)
				((YPR)opened).k();
		}

		/// <summary>The document of a handle; without a handle, the context's uri or text is read.</summary>
		public static YPo F(PvS context, string handle)
		{
			if (oU.Pd(handle))
			{
				string uri = context.lJ("uri");
				if (!oU.Pd(uri))
					return new YPo(Read(context, uri), uri);
				if (!oU.Pd(context.lJ("text")))
					return new YPo(context.lJ("text"), context.lJ("text"));
				throw new IM("XML", "A handle, URI or Text must be supplied.");
			}
			return (YPo)Get(handle);
		}

		/// <summary>The writer of a handle; without a handle, a writer to the context's uri.</summary>
		public static YPR I(PvS context, string handle)
		{
			// This writer is not registered under any handle, so the caller must close it.
			if (oU.Pd(handle))
				return new YPR(oU.o(context.lJ("uri")));
			return (YPR)Get(handle);
		}

		private static object Get(string handle)
		{
			lock (handles)
			{
				object opened;
				if (!handles.TryGetValue(handle, out opened))
					throw new IM("XML", "Invalid handle " + handle + ".");
				return opened;
			}
		}

		/// <summary>The absolute paths (e.g. /rss[1]/channel[1]/item[2]) of the nodes an XPath matches.</summary>
		public static PCZ<string> M(YPo document, string xpath)
		{
			PCZ<string> paths = new PCZ<string>();
			foreach (XmlNode node in document.Select(xpath))
				paths.Add(YPo.PathOf(node));
			return paths;
		}

		/// <summary>The text of the first node an XPath matches, or null.</summary>
		public static string c(YPo document, string xpath)
		{
			foreach (XmlNode node in document.Select(xpath))
				return node is XmlAttribute ? node.Value : node.InnerText;
			return null;
		}

		/// <summary>Writes names and values as elements (1), end elements (2), attributes (3), text (4), CDATA (5), comments (6) or raw XML (7).</summary>
		public static void D(YPR writer, int type, PCZ<string> names, PCZ<string> values, PCZ<string> namespaces)
		{
			XmlWriter w = writer.writer;
			int count = Math.Max(names.Count, values.Count);
			// An end element ignores names and values and closes exactly one open element per
			// call.
			if (type == 2)
			{
				w.WriteEndElement();
				return;
			}
			// At least one item is written, so a call with no names or values still writes once,
			// using null values.
			for (int i = 0; i < Math.Max(count, 1); i++)
			{
				// A shorter names, values or namespaces list is padded with null.
				string name = i < names.Count ? names[i] : null;
				string value = i < values.Count ? values[i] : null;
				string ns = i < namespaces.Count ? namespaces[i] : null;
				switch (type)
				{
					case 1:
						// A null value leaves the element open for later content, to be closed by
						// a type 2 call. A value writes the whole element.
						if (value == null)
							w.WriteStartElement(name, ns);
						else
							w.WriteElementString(name, ns, value);
						break;
					case 3:
						w.WriteAttributeString(name, ns, value);
						break;
					case 4:
						w.WriteString(value ?? "");
						break;
					case 5:
						w.WriteCData(value ?? "");
						break;
					case 6:
						w.WriteComment(value ?? "");
						break;
					case 7:
						w.WriteRaw(value ?? "");
						break;
				}
			}
		}
	}

	/// <summary>An open document with a current node path (Kg/dH) for relative searches.</summary>
	internal class YPo
	{
		private readonly XmlDocument document = new XmlDocument();
		private readonly string source;
		private string current = "/";

		public YPo(string xml, string source)
		{
			this.source = source;
			document.XmlResolver = null;
			try
			{
				document.LoadXml(xml.TrimStart('\uFEFF'));
			}
			catch (XmlException ex)
			{
				throw new IM("XML", "The document is not valid XML: " + ex.Message);
			}
		}

		/// <summary>Whether the document was read from this URI or text.</summary>
		public bool dC(string from) { return source == from; }
		public string Kg() { return current; }
		public void dH(string path) { current = path; }

		internal XmlNodeList Select(string xpath)
		{
			try
			{
				// Absolute XPaths, and any XPath while the current path is "/", run on the
				// document. Relative ones run from the current node, falling back to the document
				// when the current path matches nothing.
				XmlNode at = current == "/" || xpath.StartsWith("/") ? document : document.SelectSingleNode(current) ?? document;
				return at.SelectNodes(xpath);
			}
			catch (System.Xml.XPath.XPathException ex)
			{
				throw new IM("XML", "Invalid XPath '" + xpath + "': " + ex.Message);
			}
		}

		internal static string PathOf(XmlNode node)
		{
			// An attribute is named after its element. For example, /a[1]/@id.
			if (node is XmlAttribute)
				return PathOf(((XmlAttribute)node).OwnerElement) + "/@" + node.Name;
			if (node == null || node.NodeType == XmlNodeType.Document)
				return "";
			// The index is 1-based and counts earlier siblings of the same type and name. For
			// example, the third item element is item[3].
			int index = 1;
			for (XmlNode sibling = node.PreviousSibling; sibling != null; sibling = sibling.PreviousSibling)
			{
				if (sibling.NodeType == node.NodeType && sibling.Name == node.Name)
					index++;
			}
			return PathOf(node.ParentNode) + "/" + node.Name + "[" + index + "]";
		}
	}

	/// <summary>An XML writer to a file; k() closes it.</summary>
	internal class YPR
	{
		internal readonly XmlWriter writer;

		public YPR(string path)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// XmlWriter.Create on a path creates the file, or overwrites an existing one.
			writer = XmlWriter.Create(path, settings);
		}

		public void k()
		{
			writer.Close();
		}
	}
}
