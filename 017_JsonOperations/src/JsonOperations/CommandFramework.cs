using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace JsonOperations
{
	/// <summary>
	/// One operation of the provider: Describe gives its rsb:info text, Execute runs it on a
	/// context (inputs in, rows pushed out).
	/// </summary>
	internal interface ICommand
	{
		string Describe();
		void Execute(ICommandContext context);
	}

	/// <summary>
	/// Receives each row a nested command pushes (see ICommandContext.eA).
	/// </summary>
	internal interface IRowSink
	{
		void Finish(DataRow2 row);
	}

	/// <summary>
	/// Receives the rows the JSON engine (DocumentParser) cuts out of a document, a page at a time.
	/// </summary>
	internal interface IRowProcessor
	{
		void Initialize(ICommandContext context);
		void PushRows(ItemList<DataRow2> rows);
	}

	/// <summary>
	/// The context a command runs in: its inputs, the output row it fills and pushes, the
	/// connection it belongs to. Called under plain names and under short names
	/// (PO/Ph/Wr/We/PW/PV/Pd/Pm/Wb/Wh/eA/ei).
	/// </summary>
	internal interface ICommandContext
	{
		string GetInput(string name);
		string PO(string name);
		DataRow2 GetInputs();
		DataRow2 Ph();
		int GetInputCount(string name);
		string GetInputAt(string name, int index);
		string Wr(string name, int index);
		DataRow2 CreateOutput();
		DataRow2 PW();
		DataRow2 PV();
		void We(string name, string value);
		void Push();
		void PO();
		void Wb(string name, string message);
		string Pd(string uri);
		object Pm(string service);
		void Wh(ICommand command, DataRow2 inputs);
		void eA(ICommand command, DataRow2 inputs, IRowSink sink);
		DataRow2[] ei(string script, DataRow2 inputs, IRowSink sink);
		object PL(string name);
		object GetObject(string name);
		void SetObject(string name, object value);
		void SetOutput(string name, string value);
		void SetOutputAt(string name, string value, int index);
		ConnectionCore GetConnection();
	}

	/// <summary>
	/// The context commands run in. A nested context (eA) shares its parent's output row and
	/// hands each push to its sink; a top context collects the pushed rows.
	/// </summary>
	internal class CommandContext : ICommandContext
	{
		private readonly DataRow2 inputs;
		private readonly ConnectionCore connection;
		private readonly CommandContext parent;
		private readonly IRowSink sink;
		private DataRow2 current;
		internal readonly List<DataRow2> Rows = new List<DataRow2>();
		internal readonly List<string> Messages = new List<string>();
		internal SQLQueryInfo Query;

		internal CommandContext(ConnectionCore connection, DataRow2 inputs) : this(connection, inputs, null, null)
		{
		}

		private CommandContext(ConnectionCore connection, DataRow2 inputs, CommandContext parent, IRowSink sink)
		{
			this.connection = connection;
			this.inputs = inputs ?? new DataRow2();
			this.parent = parent;
			this.sink = sink;
			// Nested contexts see the parent's query.
			if (parent != null)
				this.Query = parent.Query;
		}

		public string GetInput(string name) { return inputs.PG(name); }
		public string PO(string name) { return inputs.PG(name); }
		public DataRow2 GetInputs() { return inputs; }
		public DataRow2 Ph() { return inputs; }
		public int GetInputCount(string name) { return inputs.PA(name); }
		public string GetInputAt(string name, int index) { return inputs.GetValueAt(name, index); }
		public string Wr(string name, int index) { return inputs.GetValueAt(name, index); }
		public ConnectionCore GetConnection() { return connection; }

		/// <summary>A value of the running query (e.g. "queryid"); null when the query set none.</summary>
		public object PL(string name)
		{
			object value;
			// Looks in this context's Variables first, then up the parent chain.
			return Variables.TryGetValue(name, out value) ? value : (parent != null ? parent.PL(name) : null);
		}

		public object GetObject(string name) { return PL(name); }

		public void SetObject(string name, object value)
		{
			// Setting null removes the local value, which lets a parent's value of the same name
			// show again.
			if (value == null)
				Variables.Remove(name);
			else
				Variables[name] = value;
		}

		public void SetOutput(string name, string value) { PW().Wj(name, value); }
		public void SetOutputAt(string name, string value, int index) { PW().ez(name, value, index); }

		/// <summary>
		/// Names are matched ignoring case.
		/// </summary>
		internal readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public DataRow2 PW()
		{
			// Nested contexts share the root's output row, created on first use.
			if (parent != null)
				return parent.PW();
			if (current == null)
				current = new DataRow2();
			return current;
		}

		public DataRow2 CreateOutput()
		{
			// Replaces the root's current row; values set before stay in the old row.
			if (parent != null)
				return parent.CreateOutput();
			current = new DataRow2();
			return current;
		}

		public DataRow2 PV() { return new DataRow2(); }

		public void We(string name, string value) { PW().AddValue(name, value); }

		public void PO() { Push(); }

		public void Push()
		{
			// With a sink, the row goes to the sink, and the root clears its row only if it is
			// still that row. A row the sink started with CreateOutput stays pending for the outer
			// context.
			if (sink != null)
			{
				DataRow2 row = PW();
				sink.Finish(row);
				Root().Reset(row);
				return;
			}
			if (parent != null)
			{
				parent.Push();
				return;
			}
			// A top context collects the row, and the next PW() starts a new one.
			Rows.Add(PW());
			current = null;
		}

		internal void PushPending()
		{
			// An empty pending row is not pushed.
			if (current != null && current.GetNames().Count > 0)
				Push();
		}

		private CommandContext Root() { return parent == null ? this : parent.Root(); }

		private void Reset(DataRow2 row)
		{
			if (current == row)
				current = null;
		}

		public void Wb(string name, string message)
		{
			// Messages collect at the root as "name: message".
			if (parent != null)
				parent.Wb(name, message);
			else
				Messages.Add(name + ": " + message);
		}

		/// <summary>Resolves a relative file path against the connection's Location.</summary>
		public string Pd(string uri)
		{
			// When OperationUtils.Op(uri) holds or there is no connection, uri comes back
			// unchanged.
			if (OperationUtils.Op(uri) || connection == null)
				return uri;
			return OperationUtils.ResolvePath(connection.B("Location"), uri);
		}

		public object Pm(string service)
		{
			// Only "language.service" is served. Without a connection, each call returns a new
			// empty store.
			if (service == "language.service")
				return connection != null ? connection.Store : new ConnectionStore();
			return null;
		}

		public void Wh(ICommand command, DataRow2 commandInputs)
		{
			// With no sink, the nested command's pushes go up to this context.
			command.Execute(new CommandContext(connection, commandInputs, this, null));
		}

		public void eA(ICommand command, DataRow2 commandInputs, IRowSink rowSink)
		{
			command.Execute(new CommandContext(connection, commandInputs, this, rowSink));
		}

		/// <summary>The attributes, inputs and outputs a schema script declares (rsb:info).</summary>
		public DataRow2[] ei(string script, DataRow2 commandInputs, IRowSink rowSink)
		{
			string path = Pd(script);
			if (!File.Exists(path))
				throw new OperationException("JSONProviderError", "The script " + script + " was not found.");
			return SchemaFile.Load(path).GetInfoRows();
		}
	}

	/// <summary>
	/// A row of named, possibly repeated values (an input set or an output item). Names keep
	/// their first-seen order and are matched ignoring case.
	/// </summary>
	internal class DataRow2
	{
		private readonly List<string> names = new List<string>();
		private readonly List<List<string>> values = new List<List<string>>();
		/// <summary>
		/// Maps a name to its position in names and values; the first spelling seen is kept.
		/// </summary>
		private readonly Dictionary<string, int> index = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		private string name = "*";
		private bool useVectorItems;

		private List<string> Slot(string key, bool create)
		{
			int i;
			if (index.TryGetValue(key, out i))
				return values[i];
			if (!create)
				return null;
			index[key] = names.Count;
			names.Add(key);
			List<string> list = new List<string>();
			values.Add(list);
			return list;
		}

		public string PG(string key)
		{
			List<string> list = Slot(key, false);
			// Gives the first value, or null when the name is absent or has no values.
			return list != null && list.Count > 0 ? list[0] : null;
		}

		public string GetValue(string key) { return PG(key); }

		public string GetValueAt(string key, int i)
		{
			List<string> list = Slot(key, false);
			return list != null && i < list.Count ? list[i] : null;
		}

		/// <summary>
		/// Replaces every value of the name with this one.
		/// </summary>
		public void Wj(string key, string value)
		{
			List<string> list = Slot(key, true);
			list.Clear();
			list.Add(value);
		}

		public void SetValue(string key, string value) { Wj(key, value); }

		public void AddValue(string key, string value) { Slot(key, true).Add(value); }

		/// <summary>
		/// Pads with nulls up to index i, so on an empty name ez("a","x",2) gives [null, null,
		/// "x"].
		/// </summary>
		public void ez(string key, string value, int i)
		{
			List<string> list = Slot(key, true);
			while (list.Count <= i)
				list.Add(null);
			list[i] = value;
		}

		public int PA(string key)
		{
			List<string> list = Slot(key, false);
			return list == null ? 0 : list.Count;
		}

		public int GetCount(string key) { return PA(key); }

		/// <summary>
		/// Looks up by column position as in names; an index out of range throws.
		/// </summary>
		public int PA(int column) { return values[column].Count; }

		public string Wi(int column, int i) { return i < values[column].Count ? values[column][i] : null; }

		/// <summary>Names to their column index.</summary>
		public ObjectDictionary Pn()
		{
			ObjectDictionary map = new ObjectDictionary();
			for (int i = 0; i < names.Count; i++)
				map.Y(names[i], i);
			return map;
		}

		public IList<string> GetNames() { return names; }

		public void Pj(DataRow2 other) { CopyFrom(other); }

		/// <summary>
		/// Each name of other replaces that name's values here; names found only here are kept.
		/// </summary>
		public void CopyFrom(DataRow2 other)
		{
			for (int i = 0; i < other.names.Count; i++)
			{
				List<string> list = Slot(other.names[i], true);
				list.Clear();
				list.AddRange(other.values[i]);
			}
		}

		public DataRow2 Clone()
		{
			DataRow2 copy = new DataRow2();
			copy.name = name;
			copy.CopyFrom(this);
			return copy;
		}

		public void SetName(string value) { name = value; }
		public void Pi(string value) { name = value; }
		public string GetName() { return name; }
		public void SetUseVectorItems(bool value) { useVectorItems = value; }
	}

	/// <summary>Hashtable with the short member names the operations call.</summary>
	internal class ObjectDictionary : Hashtable
	{
		/// <summary>
		/// Keys match ignoring case; Y and Put add or replace.
		/// </summary>
		public ObjectDictionary() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public void Y(object key, object value) { this[key] = value; }
		public void Put(object key, object value) { this[key] = value; }
		public object q(object key) { return this[key]; }
		public object Get(object key) { return this[key]; }
		public void S(object key) { Remove(key); }
		public int J() { return Count; }
		public KeyEnumerator R() { return new KeyEnumerator(base.Keys); }
		public new KeyEnumerator Keys() { return new KeyEnumerator(base.Keys); }
	}

	internal class KeyEnumerator
	{
		private readonly IEnumerator keys;
		private object current;

		public KeyEnumerator(ICollection keys)
		{
			// Keys are copied first, so the table can change while it is being enumerated.
			this.keys = new ArrayList(keys).GetEnumerator();
		}

		public bool db()
		{
			if (!keys.MoveNext())
				return false;
			current = keys.Current;
			return true;
		}

		public object de() { return current; }
		public bool MoveNext() { return db(); }
		public object GetCurrent() { return current; }
	}

	internal class ResultMap<K, V> : Dictionary<K, V>
	{
		/// <summary>
		/// String keys match ignoring case; other key types use default equality.
		/// </summary>
		public ResultMap() : base((IEqualityComparer<K>)(typeof(K) == typeof(string) ? (object)StringComparer.OrdinalIgnoreCase : EqualityComparer<K>.Default))
		{
		}

		public void t(K key, V value) { this[key] = value; }
		/// <summary>
		/// A missing key gives default(V) instead of throwing.
		/// </summary>
		public V S(K key) { V value; TryGetValue(key, out value); return value; }
		public V Get(K key) { return S(key); }
		public void F(K key) { Remove(key); }
	}

	internal class ColumnList<T> : List<T>
	{
		public int J() { return base.Count; }
		public T o(int i) { return this[i]; }
		public T Get(int i) { return this[i]; }
		public new int Count() { return base.Count; }
		public void AddAll(IEnumerable<T> items) { AddRange(items); }
	}

	internal class ItemList<T> : List<T>
	{
		public new RowEnumerator<T> GetEnumerator() { return new RowEnumerator<T>(this); }
		public RowEnumerator<T> D() { return new RowEnumerator<T>(this); }
	}

	internal class RowEnumerator<T> : IDisposable
	{
		private readonly List<T> items;
		private int position = -1;

		public RowEnumerator(List<T> items)
		{
			this.items = items;
		}

		// Current is a field so that get_Current() can be a method (JsonGetOperation calls it by that name).
		public T Current;

		public bool MoveNext()
		{
			// After the end, Current keeps the last item.
			if (++position >= items.Count)
				return false;
			Current = items[position];
			return true;
		}

		public T get_Current() { return Current; }
		public void Dispose() { }
	}

	internal class ObjectList : ArrayList
	{
		public int J() { return Count; }
		public object q(int i) { return this[i]; }
	}

	/// <summary>StringBuilder with the short names the operations call (dX append, D length).</summary>
	internal class PathBuilder
	{
		private readonly StringBuilder text = new StringBuilder();

		public PathBuilder dX(string value) { text.Append(value); return this; }
		public PathBuilder Append(string value) { text.Append(value); return this; }
		public int D() { return text.Length; }
		public int Length() { return text.Length; }
		public override string ToString() { return text.ToString(); }
	}

	/// <summary>An operation failed: code and message.</summary>
	internal class OperationException : Exception
	{
		public readonly string Code;

		public OperationException(string code, string message) : base(message)
		{
			Code = code;
		}

		public OperationException(string code, string message, Exception inner) : base(message, inner)
		{
			Code = code;
		}
	}

	/// <summary>Reading or fetching a document failed.</summary>
	internal class ReaderException : OperationException
	{
		public ReaderException(string message) : base("ReaderError", message)
		{
		}

		public ReaderException(Exception inner) : base("ReaderError", inner.Message, inner)
		{
		}
	}

	/// <summary>Per-connection store of named rows ("_connection" holds the connection's settings).</summary>
	internal class ConnectionStore
	{
		private readonly Dictionary<string, DataRow2> rows = new Dictionary<string, DataRow2>(StringComparer.OrdinalIgnoreCase);

		public DataRow2 On(string key)
		{
			DataRow2 row;
			rows.TryGetValue(key, out row);
			return row;
		}

		public void Set(string key, DataRow2 row) { rows[key] = row; }
	}

	/// <summary>Case-insensitive string comparisons and substrings.</summary>
	internal static class PathHelper
	{
		public static bool q(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// end is exclusive: o("abcdef", 1, 3) gives "bc".
		/// </summary>
		public static string o(string value, int start, int end) { return value.Substring(start, end - start); }
		public static string c(string value, int start) { return value.Substring(start); }
	}

	/// <summary>Bytes arriving from the transport turned into text (UTF-8, split sequences kept).</summary>
	internal class TextDecoder
	{
		/// <summary>
		/// The decoder holds a multi-byte sequence split across Append calls and emits the
		/// character when the rest arrives. A 3-byte character sent as 2+1 bytes appears after the
		/// second call.
		/// </summary>
		private readonly Decoder decoder = Encoding.UTF8.GetDecoder();
		private readonly StringBuilder pending = new StringBuilder();

		public void Append(byte[] data)
		{
			char[] chars = new char[decoder.GetCharCount(data, 0, data.Length)];
			int count = decoder.GetChars(data, 0, data.Length, chars, 0);
			pending.Append(chars, 0, count);
		}

		public string TakeText()
		{
			string text = pending.ToString();
			// Taking the text empties the buffer.
			pending.Length = 0;
			return text;
		}
	}

	internal interface IFileStream
	{
		int Read(byte[] buffer, int offset, int count);
		void Close();
	}

	internal interface IFileSystem
	{
		object Open(string path, string mode, bool append);
	}

	/// <summary>The local file system.</summary>
	internal class LocalFileSystem : IFileSystem
	{
		public object Open(string path, string mode, bool append)
		{
			// Any mode other than "r" opens for writing, truncating an existing file unless append
			// is set.
			if (mode == "r")
				return new LocalFileStream(new FileStream(path, FileMode.Open, FileAccess.Read));
			return new LocalFileStream(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write));
		}

		private sealed class LocalFileStream : IFileStream
		{
			private readonly Stream stream;

			public LocalFileStream(Stream stream)
			{
				this.stream = stream;
			}

			public int Read(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }
			public void Close() { stream.Close(); }
		}
	}

	/// <summary>
	/// Column data types inferred from values: a column keeps the widest type its values need
	/// (boolean, integer, long, double, datetime, else string).
	/// </summary>
	internal class ColumnTypes
	{
		private readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public void B(string column, string type) { types[column] = type; }

		public string t(string column)
		{
			string type;
			// Unknown columns and columns seen only with null values are "string".
			return types.TryGetValue(column, out type) && type != null ? type : "string";
		}

		/// <summary>Widens the column's type so it holds value; returns the type.</summary>
		public string t(string column, string value)
		{
			string known;
			bool has = types.TryGetValue(column, out known);
			// A null value records a new column without a type and never changes a known one.
			if (value == null)
			{
				if (!has)
					types[column] = null;
				return known ?? "string";
			}
			string type = Infer(value);
			if (has && known != null && known != type)
				type = Widen(known, type);
			types[column] = type;
			return type;
		}

		private static string Infer(string value)
		{
			int i;
			long l;
			double d;
			DateTime dt;
			// Only lower-case true and false count as boolean.
			if (value == "true" || value == "false")
				return "boolean";
			// Tried narrowest first: "123" is integer, "3000000000" long, "1e3" double.
			if (int.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
				return "integer";
			if (long.TryParse(value, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
				return "long";
			if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return "double";
			// Requires ten characters and a leading digit, so short numbers never reach the date
			// test. Values failing every test are string.
			if (value.Length >= 10 && char.IsDigit(value[0]) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dt))
				return "datetime";
			return "string";
		}

		private static string Widen(string a, string b)
		{
			string[] numbers = { "integer", "long", "double" };
			int ia = Array.IndexOf(numbers, a), ib = Array.IndexOf(numbers, b);
			// Numeric types widen to the wider one (integer and double give double). Any other
			// mix, including one with string, gives string.
			if (ia >= 0 && ib >= 0)
				return numbers[Math.Max(ia, ib)];
			return "string";
		}
	}

	/// <summary>The columns of the table a query reads, with the paths their values come from.</summary>
	internal class TableColumns
	{
		internal readonly EvdeFen.Sql.ColumnInfo[] Columns;

		public TableColumns(EvdeFen.Sql.ColumnInfo[] columns)
		{
			Columns = columns;
		}
	}
}
