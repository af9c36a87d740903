/*
 * Collects shared strings, either added directly or built from XML element events. OnStartElement
 * and OnEndElement must receive "si", "r", "t" and "rPh" events in document order, with the
 * current element's attributes readable through the SourceRecords given to SetSource. The text of
 * each entry is joined from its "t" elements, while run properties go into the entry's formats
 * dictionary under the name plus the run index. ToXml writes only the joined text of each entry,
 * not its formatting.
 */
using System;
using System.Xml;

namespace App.DataProvider.EvdeFen
{
	internal sealed partial class SharedStringTable
	{
		private SourceRecords xmlstrs = null;

		/// <summary>
		/// Parse state: no formatting, inside a run, or inside phonetic text; "t" content is
		/// skipped while phonetic text is open.
		/// </summary>
		private int st = STNOFormating;
		private const int XMLFORMATING = 2;
		private const int RPHONETIC = 1;
		private const int STNOFormating = 0;

		private SharedStringEntry item = null;
		/// <summary>
		/// Run index inside the current "si": it starts at -1 and rises with each "r", or with each
		/// "t" outside runs.
		/// </summary>
		private int count = 0;
		private EntryList arL = null;
		/// <summary>
		/// Code page handed to entries created after SetCodePage; entries that already exist keep
		/// their own.
		/// </summary>
		private int codePage = 0;
		
		public SharedStringTable()
		{
			arL = new EntryList();			
		}
		
		public SharedStringEntry GetEntry(int index)
		{
			return (SharedStringEntry)arL.Get(index);
		}

		public int AddEntry(string text)
		{
			SharedStringEntry i = new SharedStringEntry(codePage);
			i.text = text;
			i.rawtext = text;
			// The returned index is the entry's position, which GetEntry takes back.
			int index = arL.GetCount();
			arL.Add(i);
			return index;
		}
		
		public void SetCodePage(int codePage)
		{
			this.codePage = codePage;
		}

		public string ToXml()
		{
			TextBuffer sb = new TextBuffer();
			sb.Append("<sst xmlns=" + '"' + "http://schemas.openxmlformats.org/spreadsheetml/2006/main" + '"');
			// uniqueCount is the entry count, and each text is escaped but written without run
			// formatting.
			sb.Append(XmlText.Format(" uniqueCount=" + '"' + "{0}" + '"' + ">", arL.GetCount()));
			for (int i = 0; i < arL.GetCount(); i++)
			{
				sb.Append("<si><t>");
				SharedStringEntry si = (SharedStringEntry)arL.Get(i);
				sb.Append(XmlText.Escape(si.text));
				sb.Append("</t></si>");
			}
			sb.Append("</sst>");
			return sb.GetText();
		}

		public void Reset()
		{
			// Only the entries are cleared, so the code page and the attribute source stay as they
			// are.
			arL.Clear();
		}

		public void SetSource(SourceRecords xmldata)
		{
			// Only the first source is kept and later calls are ignored; Attribute needs it set
			// before any formatting element arrives.
			if (xmlstrs == null)
				xmlstrs = xmldata;
		}

		protected internal void OnStartElement(string name)
		{
			if (name.Equals("si"))
			{
				item = new SharedStringEntry(codePage);
				count = -1;
				st = STNOFormating;
			}
			else
				if (name.Equals("rPh"))
					st = RPHONETIC;
				else
					if (name.Equals("r"))
					{
						st = XMLFORMATING;
						count++;
					}
					else
						if (name.Equals("t"))
							if (st == STNOFormating)
								count++;
			// Inside a run, for example <r><rPr><b/></rPr><t>A</t></r><r><t>B</t></r> stores
			// b_0=true, t_0=A and t_1=B, and on close the entry's text is "AB" with count "1".
			if (st == XMLFORMATING)
			{
				if (name.Equals("rFont") || name.Equals("charset") || name.Equals("family") || name.Equals("shadow") || name.Equals("condense") ||
					name.Equals("extend") || name.Equals("sz") || name.Equals("vertAlign") || name.Equals("scheme"))
				{
					string val = Attribute("val");
					if (val != null)
						DictionaryUtil.Set(item.formats, name + "_" + count, Attribute("val"));
				}
				else
				{
					if (name.Equals("b") || name.Equals("i") || name.Equals("strike") || name.Equals("outline"))
					{
						string val = Attribute("val");
						// A toggle with no val attribute counts as "true", and an underline with
						// none counts as "single".
						DictionaryUtil.Set(item.formats, name + "_" + count, (val == null ? "true" : val));
					}
					else
					{
						if (name.Equals("color"))
						{
							string val = Attribute("rgb");
							if (val != null)
								DictionaryUtil.Set(item.formats, "color_rgb_" + count, val);
						}
						else
						{
							if (name.Equals("u"))
							{
								string val = Attribute("val");
								DictionaryUtil.Set(item.formats, name + "_" + count, (val == null ? "single" : val));
							}
						}
					}
				}
			}
		}

		protected internal void OnEndElement(string name, string text)
		{
			// Needs a matching "si" start, because the entry is created there and added to the
			// list here.
			if (name.Equals("si"))
			{
				DictionaryUtil.Set(item.formats, "count", count.ToString());
				arL.Add(item);
				item = null;
				st = STNOFormating;
			}
			else
				if (name.Equals("t"))
				{
					if (st == STNOFormating || st == XMLFORMATING)
					{
						// Text from every run is joined in order, and each piece is also stored
						// under t_ plus its run index.
						if (item.text == null)
							item.text = XmlText.Unescape(text);
						else
							item.text += XmlText.Unescape(text);
						DictionaryUtil.Set(item.formats, "t_" + count, XmlText.Unescape(text));
					}
				}
				else
					if (name.Equals("r"))
					{
						st = STNOFormating;
					}
				else
						if (name.Equals("rPh"))
					{
						st = STNOFormating;
					}
		}

		private string Attribute(string name)
		{
			// Scans all attributes, so when a name appears more than once the last value wins; a
			// missing name gives null.
			int C = xmlstrs.GetCount();
			string v = null;
			for (int i = 0; i < C; i++)
			{
				if (name.Equals(xmlstrs.GetName(i)))
					v = xmlstrs.GetValue(i);
			}
			return v;
		}
	}
}
