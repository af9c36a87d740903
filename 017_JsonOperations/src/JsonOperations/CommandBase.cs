using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvdeFen.Sql;

namespace JsonOperations
{
	/// <summary>
	/// The base of the provider commands (test connection, disconnect, sys tables, sys table
	/// columns, get, create schema): o(context) loads the inputs (P), the context (S), the
	/// connection (r) and the query (N); o(context, columns, inputs, sink) reads the rows of the
	/// JSON document for the table's columns.
	/// </summary>
	internal class CommandBase
	{
		/// <summary>
		/// Shared by all commands and connections; entries live until F or CloseConnection removes
		/// them.
		/// </summary>
		internal static readonly IteratorStore O = new IteratorStore();

		protected internal DataRow2 P;
		protected internal ICommandContext S;
		protected internal ConnectionCore r;
		protected internal SQLQueryInfo N;
		protected internal bool a;
		protected internal RowIterator bov;
		protected internal int W;

		protected void o(ICommandContext context)
		{
			S = context;
			P = context.GetInputs();
			r = context.GetConnection();
			CommandContext own = context as CommandContext;
			// N stays null for contexts other than CommandContext.
			N = own != null ? own.Query : null;
		}

		/// <summary>Drops the iterators left open for the connection named by the inputs.</summary>
		internal static void F(DataRow2 inputs)
		{
			O.CloseConnection(inputs.PG("connectionid"));
		}

		/// <summary>
		/// Reads the document's rows (JsonRequestOperation) and pushes each, as the table's columns
		/// (a column's value found at its other:xPath), through the sink. With paging on, the rows
		/// are kept in an iterator (P "iteratorid") and handed out a page at a time.
		/// </summary>
		protected void o(ICommandContext context, object columns, DataRow2 inputs, IRowSink sink)
		{
			// With paging on (a), the mapper gets no sink and keeps every row, so the whole
			// document is read before the first page goes out.
			ColumnMapper mapper = new ColumnMapper(context, columns as TableColumns, a ? null : sink);
			context.eA(new JsonRequestOperation(), inputs, mapper);
			if (a)
			{
				bov = new RowIterator(context, mapper.Kept, sink, OperationUtils.S(inputs.PG("pagesize"), 1000));
				// Stored before the first page so later calls find it by iteratorid. An iterator
				// already under that id is replaced.
				O.Put(inputs.PG("iteratorid"), bov);
				l(inputs);
			}
		}

		/// <summary>Pushes the iterator's next page; W is the number of rows pushed.</summary>
		protected void l(DataRow2 inputs)
		{
			W = bov.PushPage();
		}

		private sealed class ColumnMapper : IRowSink
		{
			private readonly ICommandContext context;
			private readonly TableColumns columns;
			private readonly IRowSink sink;
			internal readonly List<DataRow2> Kept = new List<DataRow2>();

			public ColumnMapper(ICommandContext context, TableColumns columns, IRowSink sink)
			{
				this.context = context;
				this.columns = columns;
				this.sink = sink;
			}

			public void Finish(DataRow2 row)
			{
				DataRow2 mapped = row;
				if (columns != null)
				{
					mapped = new DataRow2();
					foreach (ColumnInfo column in columns.Columns)
					{
						string path = column.GetExtraInfo("other:xPath");
						// An xPath like from/name maps to the flattened key from_name. Without
						// one, the column name is the key.
						string key = OperationUtils.Op(path) ? column.GetColumnName() : path.Replace("/", "_");
						mapped.AddValue(column.GetColumnName(), row.PG(key));
					}
				}
				if (sink == null)
				{
					// Kept rows are cloned so later changes to the row passed in do not reach the
					// page.
					Kept.Add(mapped.Clone());
					return;
				}
				// CreateOutput starts a fresh output row, and PW() returns that same row to the
				// sink.
				context.CreateOutput().CopyFrom(mapped);
				sink.Finish(context.PW());
			}
		}
	}

	/// <summary>Rows of a paged query, handed out a page at a time.</summary>
	internal class RowIterator
	{
		private readonly ICommandContext context;
		private readonly List<DataRow2> rows;
		private readonly IRowSink sink;
		private readonly int pageSize;
		private int position;
		private bool closed;

		internal RowIterator(ICommandContext context, List<DataRow2> rows, IRowSink sink, int pageSize)
		{
			this.context = context;
			this.rows = rows;
			this.sink = sink;
			this.pageSize = pageSize;
		}

		/// <summary>Whether rows are left.</summary>
		public bool PT() { return !closed && position < rows.Count; }

		/// <summary>
		/// Closing makes PT false, so PushPage pushes nothing more.
		/// </summary>
		public void Pf() { closed = true; }

		internal int PushPage()
		{
			int pushed = 0;
			// Stops at pageSize rows or when no rows are left, returning 0 once closed or
			// exhausted.
			while (pushed < pageSize && PT())
			{
				context.CreateOutput().CopyFrom(rows[position++]);
				sink.Finish(context.PW());
				pushed++;
			}
			return pushed;
		}
	}

	/// <summary>The open iterators, by "connectionid:queryid".</summary>
	internal class IteratorStore
	{
		private readonly Dictionary<string, RowIterator> iterators = new Dictionary<string, RowIterator>();

		public RowIterator S(string id)
		{
			RowIterator iterator;
			// A null or unknown id gives null.
			lock (iterators)
				return id != null && iterators.TryGetValue(id, out iterator) ? iterator : null;
		}

		internal void Put(string id, RowIterator iterator)
		{
			// A null id is stored under the empty string.
			lock (iterators)
				iterators[id ?? ""] = iterator;
		}

		public void F(string id)
		{
			lock (iterators)
			{
				RowIterator iterator;
				if (id != null && iterators.TryGetValue(id, out iterator))
				{
					iterator.Pf();
					iterators.Remove(id);
				}
			}
		}

		internal void CloseConnection(string connectionId)
		{
			lock (iterators)
			{
				// Keys are copied first because F removes entries. F's nested lock on the same
				// object is allowed since C# locks are reentrant.
				foreach (string id in new List<string>(iterators.Keys))
				{
					// Ids are "connectionid:queryid". A null connection id matches the "0:"
					// prefix.
					if (id.StartsWith((connectionId ?? "0") + ":"))
						F(id);
				}
			}
		}
	}

	/// <summary>The statement a command runs (N): the parsed SQL, or a stored procedure call.</summary>
	internal class SQLQueryInfo
	{
		private readonly SqlParser parser;
		private readonly string procedure;

		internal SQLQueryInfo(SqlParser parser, string procedure)
		{
			this.parser = parser;
			this.procedure = procedure;
		}

		public bool IsStoredProcedure() { return procedure != null; }
		public ExecInfo GetExec() { return procedure == null ? null : new ExecInfo(procedure); }
		public string GetOriginal() { return procedure ?? parser.GetOriginal(); }
		public SqlStatement GetStatement() { return parser.GetStatement(); }
		/// <summary>
		/// Without a parser the type is UNKNOWN.
		/// </summary>
		public StatementType GetStatementType() { return parser == null ? StatementType.UNKNOWN : parser.GetStatementType(); }
	}

	internal class ExecInfo
	{
		private readonly SqlTable table;

		internal ExecInfo(string name)
		{
			table = new SqlTable(name);
		}

		public SqlTable GetTable() { return table; }
	}

	/// <summary>Looks up a table's columns through the connection.</summary>
	internal static class Cy
	{
		public static ColumnInfo[] H(IDataConnection connection, string catalog, string schema, string table)
		{
			return connection.GetColumns(catalog, schema, table);
		}
	}

	/// <summary>
	/// An .rsd schema file (rsb:script) as CreateSchemaCommand writes it: the columns (rsb:info
	/// attr: name, xs:type, readonly, other:xPath, other:valueFormat), the inputs and outputs it
	/// declares, and the document it reads (rsb:set uri and RepeatElement).
	/// </summary>
	internal class SchemaFile
	{
		internal readonly List<DataRow2> Attributes = new List<DataRow2>();
		private readonly List<DataRow2> infoRows = new List<DataRow2>();
		internal string Uri;
		internal string RepeatElement;
		internal string Title;

		internal static SchemaFile Load(string path)
		{
			SchemaFile schema = new SchemaFile();
			XmlDocument document = new XmlDocument();
			document.Load(path);
			// Visits all elements in document order, so a later info title overrides an earlier
			// one.
			foreach (XmlElement element in document.GetElementsByTagName("*"))
			{
				if (element.LocalName == "info" && element.HasAttribute("title"))
					schema.Title = element.GetAttribute("title");
				if (element.ParentNode != null && element.ParentNode.LocalName == "info" && (element.LocalName == "attr" || element.LocalName == "input" || element.LocalName == "output"))
				{
					DataRow2 row = new DataRow2();
					foreach (XmlAttribute attribute in element.Attributes)
						row.Wj(attribute.Name, attribute.Value);
					// info:type records whether the row came from attr, input or output; only attr
					// rows also go to Attributes.
					row.Wj("info:type", element.LocalName);
					schema.infoRows.Add(row);
					if (element.LocalName == "attr")
						schema.Attributes.Add(row);
				}
				else if (element.LocalName == "set" && element.ParentNode == document.DocumentElement)
				{
					// Only set elements directly under the root element count.
					string attr = element.GetAttribute("attr");
					// A doubled backslash in the uri value becomes a single one.
					if (PathHelper.q(attr, "uri"))
						schema.Uri = element.GetAttribute("value").Replace(@"\\", @"\");
					else if (PathHelper.q(attr, "RepeatElement"))
						schema.RepeatElement = element.GetAttribute("value");
				}
			}
			return schema;
		}

		internal DataRow2[] GetInfoRows() { return infoRows.ToArray(); }
	}
}
