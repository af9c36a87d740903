/*
 * Pushes one output row per JSON node matched by jsonpath, each row carrying the node's path, name
 * and kind. The reader comes from a named handle, from a reader stored in the context under _json,
 * or from a handle registered here for a uri or text input. While rows are pushed, _json points at
 * the reader in use, and it is restored to its earlier value afterwards.
 */
using System;

namespace JsonOperations
{
	internal class JsonLoopOperation : ICommand
	{
		public string Describe()
		{
			string a = "<rsb:info desc='Loop from an JSON document.'><input name='uri' desc='An Json file URI. ' /><input name='handle' desc='The handle of the specified JSON reader.' /><input name='jsonpath' desc='The jsonpath of the specified segment.' required='true'/><output name='jsonpath' desc='The jsonpath that match the specified input.' /><output name='name' desc='The Name of the current element.' /><output name='type' desc='The data type of the current element' /></rsb:info>";
			return a;
		}

		public void Execute(ICommandContext a)
		{
			string b = a.GetInput("handle");
			ColumnList<JsonNode> c;
			int d;
			JsonNode e;
			object g;
			JsonReaderWrapper h;
			string i, l, n;
			bool o = OperationUtils.IsNullOrEmpty(b);
			if (!o)
			{
				// With a handle, nodes are listed straight from that reader, and _json is neither
				// read nor changed.
				c = JsonHandles.ListNodes(JsonHandles.GetReader(a, b), a.GetInput("jsonpath"));
				for(d = 0; d < c.Count(); d++)
				{
					e = c.Get(d);
					o = e == null;
					if (!o)
					{
						a.SetOutput("jsonpath", e.GetPath());
						a.SetOutput("name", e.GetName());
						a.SetOutput("type", e.GetKind());
						a.Push();
					}
				}
			}
			else
			{
				g = a.GetObject("_json");
				h = (JsonReaderWrapper)g;
				i = a.GetInput("uri");
				l = a.GetInput("text");
				o = OperationUtils.IsNullOrEmpty(i);
				if (!o)
				{
					// uri and text register a new handle (RegisterHandle given 1 for uri, 2 for
					// text) only when no reader is stored under _json; an existing stored reader
					// takes precedence over both.
					o = !(h == null);
					if (!o)
					{
						b = JsonHandles.RegisterHandle(a, 1);
						h = JsonHandles.GetReader(a, b);
					}
				}
				else
				{
					o = OperationUtils.IsNullOrEmpty(l);
					if (!o)
					{
						o = !(h == null);
						if (!o)
						{
							b = JsonHandles.RegisterHandle(a, 2);
							h = JsonHandles.GetReader(a, b);
						}
					}
					else
					{
						o = !(h == null);
						if (!o)
						{
							throw new OperationException("DOMSearch", "Unable to find Json object, make sure the file has been loaded.");
						}
					}
				}

				try
				{
					// n, the reader's current string value, is read only when a stored reader is
					// reused (b null), and it becomes the base for a relative jsonpath.
					n = b == null ? h.GetStringValue() : null;
					c = JsonHandles.ListNodes(h, CombinePath(n, a.GetInput("jsonpath")));
					a.SetObject("_json", h);
					try
					{
						for(d = 0; d < c.Count(); d++)
						{
							e = c.Get(d);
							o = e == null;
							if (!o)
							{
								a.SetOutput("jsonpath", e.GetPath());
								a.SetOutput("name", e.GetName());
								a.SetOutput("type", e.GetKind());
								a.Push();
							}

							// The reader's source is reset to n after every node and again in
							// finally, whether or not the node was pushed.
							o = n == null;
							if (!o)
							{
								h.SetSource(n);
							}
						}
					}
					finally
					{
						o = n == null;
						if (!o)
						{
							h.SetSource(n);
						}

						a.SetObject("_json", g);
					}
				}
				finally
				{
					// ReleaseHandle runs whenever b is non-null, which includes handles registered
					// above.
					o = b == null;
					if (!o)
					{
						JsonHandles.ReleaseHandle(b);
					}
				}
			}
		}

		/// <summary>
		/// Joins a base and a path with exactly one slash. An empty part yields the other, and a
		/// path starting with / is returned unchanged. For example, ('/a','b') and ('/a/','b') both
		/// give '/a/b', while ('/a','/b') gives '/b'.
		/// </summary>
		private string CombinePath(string a, string b)
		{
			string c;
			bool d = !OperationUtils.IsNullOrEmpty(a);
			if (!d)
			{
				c = b;
			}
			else
			{
				d = !OperationUtils.IsNullOrEmpty(b);
				if (!d)
				{
					c = a;
				}
				else
				{
					d = !b.StartsWith("/");
					if (!d)
					{
						c = b;
					}
					else
					{
						d = a.EndsWith("/");
						if (!d)
						{
							c = a + "/" + b;
						}
						else
						{
							c = a + b;
						}
					}
				}
			}

			return c;
		}

		public JsonLoopOperation()
		{
		}
	}
}
