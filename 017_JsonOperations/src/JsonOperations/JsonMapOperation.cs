/*
 * Reads values from an already loaded JSON reader named by handle, using map:* inputs that pair
 * output names with paths. Each repeatelement path yields base nodes, and every map path is
 * resolved relative to each base node. In ITEM mode, the default, one row is pushed per base node.
 * In any other mode, each node's values are written at the node's index into the same outputs, and
 * a single row is pushed at the end.
 */
using System;

namespace JsonOperations
{
	internal class JsonMapOperation : ICommand
	{
		public string Describe()
		{
			string a = "<rsb:info desc='Get values from an Json document.'><input name='uri' desc='An Json file URI. ' /><input name='handle' desc='The handle of the specified JSON reader.' /><input name='map:*' desc='This set of inputs contains one or more mappings of an attribute name and an JsonPath that specifies the value or values to retrieve from the JSON document. For example, the attribute name map:item that has a value of /rss/channel/item will push an attribute named item with the value or values of the items returned from the JsonPath.' required='true'/><input name='repeatelement' desc='The JsonrePath to an element that is repeated in the document (for example, /rss/channel/item).'/><input name='repeatmode' desc='The push mode.' values='ITEM,ARRAY' def='ITEM'/><output name='*' desc='The elements and the attributes found within each item element.' /></rsb:info>";
			return a;
		}

		public void Execute(ICommandContext a)
		{
			JsonReaderWrapper b = JsonHandles.GetReader(a, a.GetInput("handle"));
			ObjectDictionary c = OperationUtils.GetPrefixedAttributes(a.GetInputs(), "map:*");
			ColumnList<JsonNode> d = new ColumnList<JsonNode>();
			int e;
			string g;
			bool h;
			int i;
			JsonNode k;
			string l;
			KeyEnumerator n;
			string o, p, q;
			// With no repeatelement input, or for an empty entry, a node with an empty path stands
			// in, so the map paths are used exactly as given.
			bool s = a.GetInputCount("repeatelement") <= 0;
			if (!s)
			{
				for(e = 0; e < a.GetInputCount("repeatelement"); e++)
				{
					g = OperationUtils.DefaultIfEmpty(a.GetInputAt("repeatelement", e), "");
					s = !OperationUtils.IsNullOrEmpty(g);
					if (!s)
					{
						d.Add(new JsonNode("", ""));
					}
					else
					{
						d.AddAll(JsonHandles.ListNodes(b, g));
					}
				}
			}
			else
			{
				d.Add(new JsonNode("", ""));
			}

			h = OperationUtils.EqualsIgnoreCase(OperationUtils.DefaultIfEmpty(a.GetInput("repeatmode"), "ITEM"), "ITEM");
			for(i = 0; i < d.Count(); i++)
			{
				k = d.Get(i);
				l = k.GetPath();
				// A slash is added only to a non-empty path that lacks one, so node
				// /rss/channel/item with map path title reads /rss/channel/item/title.
				s = OperationUtils.IsNullOrEmpty(l) || l.EndsWith("/");
				if (!s)
				{
					l += "/";
				}

				n = c.Keys();
				while(n.MoveNext())
				{
					o = (string)n.GetCurrent();
					p = (string)c.Get(o);
					q = JsonHandles.GetNodeValue(b, l + p);
					// ITEM mode leaves out null values. Other modes store an empty string so that
					// indexes stay aligned with the base nodes.
					s = !h;
					if (!s)
					{
						s = q == null;
						if (!s)
						{
							a.SetOutput(o, q);
						}
					}
					else
					{
						a.SetOutputAt(o, q == null ? "" : q, i);
					}
				}

				s = !h;
				if (!s)
				{
					a.Push();
				}
			}

			s = h;
			if (!s)
			{
				a.Push();
			}
		}

		public JsonMapOperation()
		{
		}
	}
}
