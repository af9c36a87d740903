using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace dvo170p
{
	/// <summary>
	/// Splits an XML document into rows. The text arrives in chunks (R) and is parsed when it ends
	/// (A). Each node matched by a repeat element XPath becomes a row: its element maps (XPath →
	/// name, relative to the row or absolute), and with getAll every leaf element and attribute
	/// under it, named by its path from the row joined with the path delimiter. Rows go to the
	/// consumer a page at a time. Absolute element maps are also kept as document results (Z()).
	/// </summary>
	internal class YA
	{
		public static string C = "xml";

		private readonly PvS context;
		private readonly StringBuilder text = new StringBuilder();
		private PE consumer;
		private int pageSize = 1000;
		private bool ended;
		private bool vectorItems;
		private string pushPrefix = "";
		private bool outputPrefix;
		private bool pushOrder;
		private bool pushIfMissingSubRepeat = true;
		private bool pushRepeatText = true;
		private bool pathNames;
		private bool leadingDelimiter;
		private char delimiter = '/';
		private bool indexParentNodes = true;
		private string aggregateFormat = "xml";
		private string fieldDelimiter = ",";
		private PAl arrayMap = new PAl();
		private PAl aggregates = new PAl();
		private PAl delimited = new PAl();
		private PAl elementMap = new PAl();
		private PPN<string> repeatElements = new PPN<string>();
		private PPN<string> subRepeatElements = new PPN<string>();
		private bool getAll = true;
		private readonly PPf<string, PCZ<string>> results = new PPf<string, PCZ<string>>();

		public YA(PvS context) { this.context = context; }

		public void RO(PE consumer) { this.consumer = consumer; }
		/// <summary>
		/// A size of zero or less falls back to the default page of 1000 rows.
		/// </summary>
		public void Rx(int size) { pageSize = size > 0 ? size : 1000; }
		public void L(bool useVector) { vectorItems = useVector; }
		public void w(string prefix) { pushPrefix = prefix; }
		public void q(bool output) { outputPrefix = output; }
		public void Rm(bool order) { pushOrder = order; }
		public void RB(bool push) { pushIfMissingSubRepeat = push; }
		public void Z(PAl map) { arrayMap = map; }
		public void Ra(PAl map) { aggregates = map; }
		public void RL(string format) { aggregateFormat = format; }
		public void RR(PAl map) { delimited = map; }
		public void Rt(string separator) { fieldDelimiter = separator; }
		public void y(bool index) { indexParentNodes = index; }
		public void E(PPN<string> paths) { subRepeatElements = paths; }
		/// <summary>Whether a repeat element without child elements pushes its own text.</summary>
		public void s(bool pushText) { pushRepeatText = pushText; }
		/// <summary>Names leaf values by their whole path from the row rather than by '/'.</summary>
		public void n(bool byPath) { pathNames = byPath; }
		public void RK(char separator) { delimiter = separator; }
		/// <summary>Starts every path name with the delimiter.</summary>
		public void j(bool leading) { leadingDelimiter = leading; }

		public void s(PAl map, PPN<string> repeat, bool all)
		{
			elementMap = map;
			repeatElements = repeat;
			getAll = all;
		}

		public PPf<string, PCZ<string>> Z() { return results; }

		/// <summary>Takes the next chunk of the document.</summary>
		public void R(string chunk)
		{
			// Chunks that arrive after A() are dropped, so the parsed text is exactly what came
			// before the end.
			if (!ended)
				text.Append(chunk);
		}

		/// <summary>The document has ended: parse it and push its rows. Later calls do nothing.</summary>
		public void A()
		{
			// The flag is set before parsing, so a document that fails to parse still counts as
			// ended and a second A() does not retry.
			if (ended)
				return;
			ended = true;
			XmlDocument document = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			document.XmlResolver = null;
			try
			{
				// A leading byte order mark is trimmed, because LoadXml rejects it as text before
				// the root element.
				document.LoadXml(text.ToString().TrimStart('\uFEFF'));
			}
			catch (XmlException ex)
			{
				throw new IM("XMLGetOps", "The document is not valid XML: " + ex.Message);
			}
			// With no repeat element paths, the whole document ("/") becomes a single row.
			PPN<string> paths = repeatElements.Count == 0 ? new PPN<string> { "/" } : repeatElements;
			PPN<PNk> page = new PPN<PNk>();
			int order = 0;
			foreach (string path in paths)
			{
				foreach (XmlNode node in Select(document, oU.nF(path, "/")))
				{
					foreach (PNk row in Rows(document, node))
					{
						// The order is 0-based and runs across all repeat paths and sub-repeat
						// rows. For example, 3 matches of the first path and 2 of the second are
						// numbered 0 to 4.
						if (pushOrder)
							row.Qm("repeatelementorder", oU.PM(order));
						order++;
						page.Add(row);
						// Full pages are pushed as they fill. For example, 2500 rows with a page
						// size of 1000 go out as 1000, 1000 and then 500 at the end.
						if (page.Count >= pageSize)
						{
							Push(page);
							page = new PPN<PNk>();
						}
					}
				}
			}
			// An empty page is never pushed, so a document with no matching rows sends nothing to
			// the consumer.
			if (page.Count > 0)
				Push(page);
			PAY names = elementMap.u();
			while (names.Kv())
			{
				string xpath = (string)names.KB();
				// Only absolute XPaths become document results; relative ones only make sense
				// against a row node.
				if (!xpath.StartsWith("/"))
					continue;
				PCZ<string> found = new PCZ<string>();
				foreach (XmlNode match in Select(document, xpath))
					found.Add(Text(match));
				// An XPath that matches nothing leaves no entry in the results.
				if (found.P() > 0)
					results.D((string)elementMap.s(xpath), found);
			}
		}

		private void Push(PPN<PNk> page)
		{
			// Without a consumer the rows are discarded, but the document results are still
			// collected.
			if (consumer != null)
				consumer.vB(page);
		}

		/// <summary>Evaluates an XPath; a malformed one is an operation error.</summary>
		private static XmlNodeList Select(XmlNode node, string xpath)
		{
			try
			{
				return node.SelectNodes(xpath);
			}
			catch (XPathException ex)
			{
				throw new IM("XMLGetOps", "Invalid XPath '" + xpath + "': " + ex.Message);
			}
		}

		private static string Text(XmlNode node)
		{
			// An attribute gives its value; any other node gives InnerText, which concatenates all
			// descendant text.
			return node is XmlAttribute ? node.Value : node.InnerText;
		}

		/// <summary>One row per sub-repeat match, or the row itself when none is given.</summary>
		private IEnumerable<PNk> Rows(XmlDocument document, XmlNode node)
		{
			// This is an iterator, so the sub-repeat XPaths run, and can fail, while A()
			// enumerates the rows.
			if (subRepeatElements.Count == 0)
			{
				yield return Row(document, node, null);
				yield break;
			}
			bool any = false;
			foreach (string subPath in subRepeatElements)
			{
				foreach (XmlNode sub in Select(node, subPath))
				{
					any = true;
					yield return Row(document, node, sub);
				}
			}
			// A node with no sub-repeat match yields one plain row, or no row at all when
			// pushIfMissingSubRepeat is off.
			if (!any && pushIfMissingSubRepeat)
				yield return Row(document, node, null);
		}

		private PNk Row(XmlDocument document, XmlNode node, XmlNode sub)
		{
			PNk row = new PNk();
			row.lz(vectorItems);
			if (getAll)
			{
				// The row node's leaves skip the sub-repeat subtree. The sub's own leaves are
				// named from its path under the row node. For example, the sub item/tags/tag gets
				// the prefix "tags/tag".
				AddLeaves(row, node, "", sub);
				if (sub != null)
					AddLeaves(row, sub, Path(node, sub), null);
			}
			// Every map is evaluated against the row node, not the sub-repeat node, so each
			// sub-repeat row repeats the same mapped values.
			Map(row, node, elementMap, false, null);
			Map(row, node, arrayMap, false, null);
			Map(row, node, delimited, false, fieldDelimiter);
			Map(row, node, aggregates, true, null);
			return row;
		}

		private void Map(PNk row, XmlNode node, PAl map, bool aggregate, string join)
		{
			PAY names = map.u();
			while (names.Kv())
			{
				string xpath = (string)names.KB();
				string name = Name((string)map.s(xpath));
				List<string> found = new List<string>();
				// Absolute XPaths run on the owner document. The document itself has no
				// OwnerDocument, hence the fallback to the node.
				foreach (XmlNode match in Select(xpath.StartsWith("/") ? node.OwnerDocument ?? node : node, xpath))
					found.Add(aggregate ? match.OuterXml : Text(match));
				// A map entry with no matches adds nothing to the row.
				if (found.Count == 0)
					continue;
				row.lr(name);
				// Delimited maps join every match into one value. For example, matches "a" and "b"
				// with "," give "a,b".
				if (join != null)
					row.Qm(name, string.Join(join, found.ToArray()));
				else
				{
					foreach (string value in found)
						row.Qz(name, value);
				}
			}
		}

		private string Name(string name)
		{
			return outputPrefix ? pushPrefix + name : name;
		}

		/// <summary>The path of a descendant relative to a row node, joined by the delimiter.</summary>
		private string Path(XmlNode root, XmlNode node)
		{
			List<string> parts = new List<string>();
			// The walk stops at the row node, which is itself excluded. For example, the path from
			// item to item/tags/tag is "tags/tag".
			for (XmlNode n = node; n != null && n != root; n = n.ParentNode)
				parts.Insert(0, n.Name);
			return string.Join(delimiter.ToString(), parts.ToArray());
		}

		private string Join(string prefix, string name)
		{
			// For example, prefix "a" and name "b" with '/' give "a/b", and "/a/b" when the
			// leading delimiter is on. An empty prefix gives just the name.
			string path = prefix.Length == 0 ? name : prefix + delimiter + name;
			if (!pathNames && !leadingDelimiter)
				return path;
			return leadingDelimiter && !path.StartsWith(delimiter.ToString()) ? delimiter + path : path;
		}

		/// <summary>Adds the attributes and leaf elements under a node (the sub-repeat subtree is left to its own row).</summary>
		private void AddLeaves(PNk row, XmlNode node, string prefix, XmlNode skip)
		{
			if (node.Attributes != null)
			{
				foreach (XmlAttribute attribute in node.Attributes)
				{
					// Namespace declarations, and any attribute whose name starts with "xmlns",
					// are not row values.
					if (attribute.Name.StartsWith("xmlns"))
						continue;
					row.Qz(Name(Join(prefix, "@" + attribute.Name)), attribute.Value);
				}
			}
			bool hasElements = false;
			foreach (XmlNode child in node.ChildNodes)
			{
				// Only element children count; text, comments and CDATA do not.
				if (child.NodeType != XmlNodeType.Element)
					continue;
				// This is set before the skip check, so a node whose only element is the
				// sub-repeat node still counts as having elements and does not push its own text.
				hasElements = true;
				if (child == skip)
					continue;
				string path = Join(prefix, child.Name);
				bool leaf = true;
				// A child is a leaf when none of its own children are elements.
				foreach (XmlNode grandChild in child.ChildNodes)
					leaf &= grandChild.NodeType != XmlNodeType.Element;
				if (leaf)
				{
					row.Qz(Name(path), child.InnerText);
					// A leaf's attributes are named under its path. For example, price with a
					// currency attribute gives "price/@currency".
					if (child.Attributes != null && child.Attributes.Count > 0)
						AddLeaves(row, child, path, null);
				}
				else
					AddLeaves(row, child, path, null);
			}
			// Only a top-level row node (empty prefix) with no element children pushes its own
			// text, named by its element name.
			if (!hasElements && prefix.Length == 0 && pushRepeatText && node.NodeType == XmlNodeType.Element && node.InnerText.Length > 0)
				row.Qz(Name(Join("", node.Name)), node.InnerText);
		}
	}
}
