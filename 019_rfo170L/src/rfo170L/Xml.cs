using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace rfo170L {
	/// <summary>
	/// Reads records out of an XML reply. Paths are element names from the root ("/a/b/c"); their
	/// prefixes and case are not compared. With a mapping (path → name), the mapped elements give
	/// the values; without one, each leaf below a record gives a value named by its path below the
	/// record joined with "_". Each record goes to the callback (OR) or is pushed (WD).
	/// </summary>
	internal class Jx {
		protected cQo item;
		private cG callback;
		private crt mapping;
		private string recordPath;
		private ccY<cSp> records = new ccY<cSp>();

		public Jx(cQo item) { this.item = item; }

		public void U(cG callback) { this.callback = callback; }
		/// <summary>The namespace prefix of the reply's record fields (prefixes are not compared here).</summary>
		public void o(string prefix) {}

		/// <summary>Sets the mapping for i/k (names, flag unused).</summary>
		public void a(crt mapping, ccY<string> names, bool flag) { this.mapping = mapping; recordPath = null; }
		/// <summary>Sets the mapping and the record path for i/k.</summary>
		public void d(crt mapping, string path, bool flag) { this.mapping = mapping; recordPath = path; }
		/// <summary>Reads a reply into records (k gives them).</summary>
		public void i(string response) {
			// The list is replaced on each call, so k gives only the last reply's records.
			records = new ccY<cSp>();
			Read(Load(response), mapping, recordPath, r => { cSp copy = new cSp(); copy.FG(r); records.Add(copy); });
		}
		public ccY<cSp> k() { return records; }

		/// <summary>Reads the records at path and hands each on.</summary>
		public void r(string response, crt mapping, string path, bool flag) {
			XmlDocument document = Load(response);
			ccY<cSp> all = new ccY<cSp>();
			Read(document, mapping, path, Emit);
			if (callback != null) callback.OK(all);
		}
		public void y(string response, string path) { r(response, null, path, false); }

		private void Emit(cSp record) {
			cSp row = item.Wj();
			// Cleared first, so no value of the previous record stays on the row.
			row.Clear();
			row.FG(record);
			// With a callback, the callback decides whether the row is pushed.
			if (callback != null) callback.OR(item);
			else item.WD();
		}

		protected virtual XmlDocument Load(string response) {
			XmlDocument document = new XmlDocument();
			document.LoadXml(response);
			return document;
		}

		internal static string[] Steps(string path) {
			List<string> steps = new List<string>();
			foreach (string step in path.Split('/')) {
				if (step.Length == 0) continue;
				int colon = step.IndexOf(':');
				// The prefix is dropped: "soapenv:Body" becomes "Body". Empty steps from leading,
				// trailing or doubled slashes are skipped.
				steps.Add(colon >= 0 ? step.Substring(colon + 1) : step);
			}
			return steps.ToArray();
		}

		internal static List<XmlElement> Select(XmlNode from, string[] steps, int start) {
			List<XmlElement> found = new List<XmlElement>();
			// When every step is used up, the node itself is the match. The document node is not
			// an element, so an empty path from the document finds nothing.
			if (start == steps.Length) { if (from is XmlElement) found.Add((XmlElement)from); return found; }
			foreach (XmlNode child in from.ChildNodes) {
				// Every matching child is followed, so repeated elements all give matches, in
				// document order.
				if (child is XmlElement && string.Equals(child.LocalName, steps[start], StringComparison.OrdinalIgnoreCase))
					found.AddRange(Select(child, steps, start + 1));
			}
			return found;
		}

		private static bool IsNil(XmlElement element) {
			foreach (XmlAttribute attribute in element.Attributes)
				if (attribute.LocalName == "nil" && attribute.Value == "true") return true;
			return false;
		}

		private static void Leaves(XmlElement element, string prefix, cSp record) {
			bool hasChildren = false;
			foreach (XmlNode child in element.ChildNodes) {
				if (!(child is XmlElement)) continue;
				hasChildren = true;
				XmlElement e = (XmlElement)child;
				bool leaf = true;
				// An element with only text or attributes is a leaf.
				foreach (XmlNode grand in e.ChildNodes) if (grand is XmlElement) { leaf = false; break; }
				// A nil leaf gives null rather than its empty text. A nested leaf is named by its
				// path, as in <Owner><Name> giving "Owner_Name".
				if (leaf) record.Ad(prefix + e.LocalName, IsNil(e) ? null : e.InnerText);
				else Leaves(e, prefix + e.LocalName + "_", record);
			}
			if (!hasChildren && prefix.Length == 0) return;
		}

		private static void Read(XmlDocument document, crt mapping, string path, Action<cSp> emit) {
			string[] recordSteps = path == null ? null : Steps(path);
			List<XmlElement> nodes = recordSteps == null ? new List<XmlElement>() : Select(document, recordSteps, 0);
			foreach (XmlElement node in nodes) {
				cSp record = new cSp();
				if (mapping == null) {
					Leaves(node, "", record);
				} else {
					foreach (System.Collections.DictionaryEntry entry in mapping) {
						string[] steps = Steps((string)entry.Key);
						// Only the step count is compared against the record path. A key with more
						// steps is matched below each record by the steps after that count; for
						// example, the record path "/a/b/records" and the key "/a/b/records/Id"
						// give "Id".
						if (steps.Length <= recordSteps.Length) continue;
						string[] below = new string[steps.Length - recordSteps.Length];
						Array.Copy(steps, recordSteps.Length, below, 0, below.Length);
						foreach (XmlElement value in Select(node, below, 0)) record.Ad((string)entry.Value, value.InnerText);
					}
				}
				emit(record);
			}
			if (mapping != null) {
				// Mapped values outside the records (a fault, or a reply read without a record path)
				// make one record of their own.
				cSp rest = new cSp();
				foreach (System.Collections.DictionaryEntry entry in mapping) {
					string[] steps = Steps((string)entry.Key);
					// Keys below the record path were already read per record. Every other key is
					// read once against the whole document; with no record path, that means all
					// keys.
					if (recordSteps != null && steps.Length > recordSteps.Length && Prefix(recordSteps, steps)) continue;
					foreach (XmlElement value in Select(document, steps, 0)) rest.Ad((string)entry.Value, value.InnerText);
				}
				if (rest.WV().Length > 0) emit(rest);
			}
			// Only a path that ends in "records" under some parent gets the page check. For
			// example, ".../result/records" checks the elements at ".../result".
			if (recordSteps != null && recordSteps.Length > 1 && string.Equals(recordSteps[recordSteps.Length - 1], "records", StringComparison.OrdinalIgnoreCase)) {
				// A query reply that is not done carries the locator of the next page: it goes out as
				// a row of its own (rows@next) after the records.
				string[] resultSteps = new string[recordSteps.Length - 1];
				Array.Copy(recordSteps, resultSteps, resultSteps.Length);
				foreach (XmlElement result in Select(document, resultSteps, 0)) {
					// The indexer matches the qualified name; the fallback matches the local name
					// in any case.
					XmlElement done = result["done"] ?? FirstChild(result, "done");
					XmlElement locator = FirstChild(result, "queryLocator");
					// The locator must be present, non-nil and non-empty. done must be missing or
					// exactly "true"; "True" counts as not done.
					if (locator != null && !IsNil(locator) && locator.InnerText.Length > 0 && (done == null || done.InnerText != "true")) {
						cSp marker = new cSp();
						marker.TH("rows@next", locator.InnerText);
						emit(marker);
					}
				}
			}
		}

		private static bool Prefix(string[] prefix, string[] steps) {
			for (int i = 0; i < prefix.Length; i++)
				if (!string.Equals(prefix[i], steps[i], StringComparison.OrdinalIgnoreCase)) return false;
			return true;
		}

		private static XmlElement FirstChild(XmlElement parent, string name) {
			foreach (XmlNode child in parent.ChildNodes)
				if (child is XmlElement && string.Equals(child.LocalName, name, StringComparison.OrdinalIgnoreCase)) return (XmlElement)child;
			return null;
		}
	}

	/// <summary>Reads records out of a JSON reply, as Jx does for XML (the JSON root is the path root).</summary>
	internal class cb : Jx {
		public cb(cQo item) : base(item) {}
		/// <summary>
		/// a clears the record path, so a reply read this way gives at most one record: the mapped
		/// values found anywhere.
		/// </summary>
		public void B(crt mapping, ccY<string> names, bool flag) { a(Rooted(mapping), names, flag); }
		public void c(string response) { i(response); }
		public ccY<cSp> h() { return k(); }

		private static crt Rooted(crt mapping) {
			crt rooted = new crt();
			// The JSON reader wraps the document in an element named "root". For example,
			// "/items/Id" becomes "/root/items/Id".
			foreach (System.Collections.DictionaryEntry entry in mapping) rooted.N("/root" + entry.Key, entry.Value);
			return rooted;
		}

		protected override XmlDocument Load(string response) {
			// Max quotas put no size limits on the reader.
			using (XmlDictionaryReader reader = System.Runtime.Serialization.Json.JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(response), XmlDictionaryReaderQuotas.Max)) {
				XmlDocument document = new XmlDocument();
				document.Load(reader);
				return document;
			}
		}
	}

	/// <summary>
	/// An XML document with a current node: QN loads, Qt tells whether a path exists, Qs moves to
	/// it ("/[n]" steps are child positions from 1), o is the text, J the markup, y the name,
	/// v the child count, h the current path.
	/// </summary>
	internal class JNw {
		private XmlDocument document = new XmlDocument();
		private XmlNode current;
		private string currentPath = "";

		public void QN(string text) { document.LoadXml(text); current = document.DocumentElement; currentPath = "/" + current.LocalName; }
		public bool Qt(string path) { return Find(path) != null; }
		public void Qs(string path) {
			XmlNode node = Find(path);
			// current and currentPath are left unchanged when the path is missing.
			if (node == null) throw new mw("xpath", "The path " + path + " was not found.");
			current = node;
			// The path is stored as given, not normalized.
			currentPath = path;
		}
		public string o() { return current == null ? null : current.InnerText; }
		public string J() { return current == null ? null : current.OuterXml; }
		public string y() { return current == null ? null : current.LocalName; }
		/// <summary>
		/// Needs a current node: before QN this throws.
		/// </summary>
		public int v() { int count = 0; foreach (XmlNode child in current.ChildNodes) if (child is XmlElement) count++; return count; }
		public string h() { return currentPath; }

		private XmlNode Find(string path) {
			XmlNode node = document;
			foreach (string step in path.Split('/')) {
				if (step.Length == 0) continue;
				XmlNode next = null;
				if (step.StartsWith("[") && step.EndsWith("]")) {
					// Counts element children only, from 1. A position of 0 or past the end finds
					// nothing, and a step that is not a number makes int.Parse throw.
					int position = int.Parse(step.Substring(1, step.Length - 2)), seen = 0;
					foreach (XmlNode child in node.ChildNodes) if (child is XmlElement && ++seen == position) { next = child; break; }
				} else {
					// Only the first child with that local name is followed, compared without
					// case.
					string name = step.IndexOf(':') >= 0 ? step.Substring(step.IndexOf(':') + 1) : step;
					foreach (XmlNode child in node.ChildNodes)
						if (child is XmlElement && string.Equals(child.LocalName, name, StringComparison.OrdinalIgnoreCase)) { next = child; break; }
				}
				if (next == null) return null;
				node = next;
			}
			return node;
		}
	}

	/// <summary>
	/// Element events of an XML reader (f): T starts an element, X ends it, Om gives text; P/U/l are
	/// the attributes of the element being started. N takes text, J reads it through; s/h read a
	/// value by path (as JNw).
	/// </summary>
	internal class JNQ {
		private JH handler;
		private StringBuilder text = new StringBuilder();
		private XmlReader reader;
		private JNw document;
		public void M(JH handler) { this.handler = handler; }
		public void r(bool flag) {}
		public void w(bool flag) {}
		public void e(string setting) {}
		public void N(string chunk) { text.Append(chunk); }
		public void J() {
			string content = text.ToString();
			text.Length = 0;
			// Without a handler the text is loaded for s and h instead of raised as events.
			if (handler == null) { document = new JNw(); document.QN(content); return; }
			using (reader = XmlReader.Create(new StringReader(content))) {
				while (reader.Read()) {
					if (reader.NodeType == XmlNodeType.Element) {
						bool empty = reader.IsEmptyElement;
						handler.T(reader.NamespaceURI, reader.Name, reader.LocalName, empty);
						// A self-closing element gets both T and X, so the handler always sees
						// balanced pairs.
						if (empty) handler.X(reader.NamespaceURI, reader.Name, reader.LocalName, true);
					} else if (reader.NodeType == XmlNodeType.EndElement) {
						handler.X(reader.NamespaceURI, reader.Name, reader.LocalName, false);
					} else if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA) {
						handler.Om(reader.Value);
					}
				}
			}
			// Cleared so that P reports 0 outside the element events. U and l read the reader, so
			// they only work during T.
			reader = null;
		}
		public int P() { return reader == null ? 0 : reader.AttributeCount; }
		/// <summary>
		/// Moving back to the element keeps the read loop where it was.
		/// </summary>
		public string U(int index) { reader.MoveToAttribute(index); string name = reader.LocalName; reader.MoveToElement(); return name; }
		public string l(int index) { return reader.GetAttribute(index); }
		public void s(string path) { document.Qs(path); }
		public string h() { return document.o(); }
	}

	/// <summary>The element events JNQ hands on.</summary>
	internal interface JH {
		void T(string uri, string name, string qualifiedName, bool empty);
		void X(string uri, string name, string qualifiedName, bool empty);
		void Om(string characters);
	}

	/// <summary>The status events of the HTTP client (certificates, headers); none is raised here.</summary>
	internal interface f {}

	/// <summary>The transfer events of the HTTP client (cQ.y): O gives received data.</summary>
	internal interface l {
		void O(int kind, long position, int length, byte[] data);
	}

	/// <summary>A relationship being read (Jmw): element name (B), the name it maps to (Q), aggregate (j).</summary>
	internal class JmQ {
		public string B;
		public string Q;
		public bool j;
	}

	/// <summary>Decodes received bytes as UTF-8 text (c takes bytes, l gives the text so far).</summary>
	internal class mi {
		/// <summary>
		/// The Decoder keeps an incomplete UTF-8 sequence between calls, so a character split
		/// across two chunks is decoded when the rest arrives.
		/// </summary>
		private Decoder decoder = Encoding.UTF8.GetDecoder();
		private StringBuilder pending = new StringBuilder();
		public void c(byte[] data) {
			char[] chars = new char[Encoding.UTF8.GetMaxCharCount(data.Length)];
			int count = decoder.GetChars(data, 0, data.Length, chars, 0);
			pending.Append(chars, 0, count);
		}
		/// <summary>
		/// Gives the text and clears it.
		/// </summary>
		public string l() { string result = pending.ToString(); pending.Length = 0; return result; }
	}
}

namespace rfo170L {
	/// <summary>Events of a file reader (JNp): z gives the bytes read.</summary>
	internal interface Jmr {
		void mm(int code, bool[] flags);
		void pC(int code);
		void L(string name, int start, int length, string value, bool[] flags);
		void mG(string[] names, bool[] flags);
		void mQ(int code, string[] values);
		void z(byte[] data, string name, long position, int length);
	}

	/// <summary>Reads a file (t) and hands its bytes to the events (l() runs it; l(setting) takes a setting).</summary>
	internal class JNp {
		private Jmr events;
		private string path;
		public JNp(Jmr events) { this.events = events; }
		public void t(string path) { this.path = path; }
		public void l(string setting) {}
		public void l() {
			// The whole file is read into memory and handed on as one block starting at position
			// 0.
			byte[] data = System.IO.File.ReadAllBytes(path);
			events.z(data, System.IO.Path.GetFileName(path), 0, data.Length);
		}
	}
}

namespace rfo170L {
	/// <summary>JSON events: C enters the value of a key, Y leaves it, D gives a value as its JSON text (strings quoted).</summary>
	internal interface cJ {
		void D(string value);
		void C(string key);
		void Y(string key);
	}

	/// <summary>Further JSON events (array items): none are raised here.</summary>
	internal interface cc {
		void L(string text);
		void D(int index, string text);
		void I(string text);
	}

	/// <summary>Walks JSON text (f) and raises the events of cJ on the handler (r).</summary>
	internal class d {
		private cJ handler;
		private string text;
		private int position;
		public void a(bool flag) {}
		public void r(cJ handler) { this.handler = handler; }
		public void f(string json) { text = json ?? ""; position = 0; if (handler != null) Value(); }
		/// <summary>M selects a path (/json/key/...), p gives the JSON text of the value found there.</summary>
		public void M(string path) { selected = path; }
		/// <summary>
		/// Parses the text again with a path-matching handler, then restores the handler. The first
		/// value at the path wins.
		/// </summary>
		public string p() { PathValue finder = new PathValue(selected); cJ saved = handler; handler = finder; f(text); handler = saved; return finder.Found; }
		private string selected;

		private class PathValue : cJ {
			private string path;
			private List<string> keys = new List<string>();
			public string Found;
			public PathValue(string path) { this.path = path; }
			public void C(string key) { keys.Add(key); }
			public void Y(string key) { keys.RemoveAt(keys.Count - 1); }
			/// <summary>
			/// Array items add no key, so every item of an array under "a" matches "/json/a"; the
			/// first one is kept.
			/// </summary>
			public void D(string value) { if (Found == null && string.Equals("/json/" + string.Join("/", keys), path, StringComparison.OrdinalIgnoreCase)) Found = value; }
		}

		private void Skip() { while (position < text.Length && char.IsWhiteSpace(text[position])) position++; }
		private void Value() {
			Skip();
			if (position >= text.Length) return;
			char c = text[position];
			if (c == '{') {
				position++;
				for (Skip(); position < text.Length && text[position] != '}'; Skip()) {
					if (text[position] == ',') { position++; continue; }
					string key = String();
					// Only the quotes are removed; escapes stay as written.
					key = key.Substring(1, key.Length - 2);
					Skip();
					// The next character is taken to be ':' and is not checked.
					position++; // ':'
					handler.C(key);
					Value();
					handler.Y(key);
				}
				position++;
			} else if (c == '[') {
				position++;
				for (Skip(); position < text.Length && text[position] != ']'; Skip()) {
					if (text[position] == ',') { position++; continue; }
					Value();
				}
				position++;
			} else if (c == '"') {
				handler.D(String());
			} else {
				int start = position;
				while (position < text.Length && ",}] \t\r\n".IndexOf(text[position]) < 0) position++;
				handler.D(text.Substring(start, position - start));
			}
		}
		private string String() {
			int start = position++;
			while (position < text.Length && text[position] != '"') position += text[position] == '\\' ? 2 : 1;
			position++;
			return text.Substring(start, position - start);
		}
	}

	/// <summary>Column names: A makes a label a valid column name.</summary>
	internal static class JG {
		/// <summary>A CSV field: quoted (quotes doubled) when it holds a comma, quote or line break.</summary>
		public static string e(string value) { return value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\""; }
		/// <summary>
		/// Each run of other characters becomes one "_": "Account Name (2)" gives
		/// "Account_Name_2_". null stays null.
		/// </summary>
		public static string A(string label) { return label == null ? null : System.Text.RegularExpressions.Regex.Replace(label.Trim(), "[^A-Za-z0-9_]+", "_"); }
	}
}
