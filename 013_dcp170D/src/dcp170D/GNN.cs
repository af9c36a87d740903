namespace dcp170D
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	//
	// The .mdb file engine: reads and writes the pages of a Jet 4 database file (page size 4096)
	// for what the data-access layer uses: the database definition page, the MSysObjects catalog,
	// table definition pages, data pages with row offsets, usage maps kept inline on page 1, and
	// saved queries kept in MSysQueries. Indexes, long (multi-page) memo values and encrypted
	// databases are not handled.
	//

	/// <summary>A database file by path.</summary>
	internal sealed class NHG
	{
		internal readonly string Path;
		public NHG(string path) { Path = path; }
		public override string ToString() { return Path; }
	}

	/// <summary>Error of the file engine (the file cannot be opened as a database, or a page is wrong).</summary>
	internal sealed class GNB : IOException
	{
		public GNB(string message) : base(message) { }
	}

	/// <summary>Values as the engine stores them.</summary>
	internal static class GNo
	{
		/// <summary>A date/time column value: days since 1899-12-30 (OLE automation date).</summary>
		internal sealed class pD
		{
			private readonly double days;
			public pD(double days) { this.days = days; }
			/// <summary>
			/// NaN is the no-value marker and gives null. 0 is 1899-12-30 and 1.5 is 1899-12-31
			/// 12:00. DateTime.FromOADate throws for values outside its range.
			/// </summary>
			public DateTime? k() { return double.IsNaN(days) ? (DateTime?)null : DateTime.FromOADate(days); }
			public double Days { get { return days; } }
			/// <summary>
			/// Round-trip ("o") format, or an empty string for NaN.
			/// </summary>
			public override string ToString() { return k().HasValue ? k().Value.ToString("o") : ""; }
		}
	}

	/// <summary>Column data types of Jet 4 (type code, fixed size, and for text the maximum bytes and bytes per char).</summary>
	internal sealed class GNX
	{
		public static readonly GNX d = new GNX(0x01, "BOOLEAN", 0, false);
		public static readonly GNX Y = new GNX(0x02, "BYTE", 1, false);
		public static readonly GNX n = new GNX(0x03, "INT", 2, false);
		public static readonly GNX bpi = new GNX(0x04, "LONG", 4, false);
		public static readonly GNX J = new GNX(0x05, "MONEY", 8, false);
		public static readonly GNX L = new GNX(0x06, "FLOAT", 4, false);
		public static readonly GNX x = new GNX(0x07, "DOUBLE", 8, false);
		public static readonly GNX bpj = new GNX(0x08, "SHORT_DATE_TIME", 8, false);
		public static readonly GNX bpk = new GNX(0x09, "BINARY", 0, true);
		public static readonly GNX bpl = new GNX(0x0A, "TEXT", 0, true);
		public static readonly GNX bpm = new GNX(0x0B, "OLE", 0, true);
		public static readonly GNX P = new GNX(0x0C, "MEMO", 0, true);
		public static readonly GNX r = new GNX(0x10, "NUMERIC", 17, false);
		public static readonly GNX S = new GNX(0x12, "COMPLEX_TYPE", 4, false);
		public static readonly GNX e = new GNX(0x13, "BIG_INT", 8, false);
		/// <summary>
		/// Of looks types up only in this array, so a new type must be added here as well.
		/// </summary>
		private static readonly GNX[] all = { d, Y, n, bpi, J, L, x, bpj, bpk, bpl, bpm, P, r, S, e };

		internal readonly byte Code;
		internal readonly int FixedSize;
		internal readonly bool Variable;
		private readonly string name;

		private GNX(byte code, string name, int fixedSize, bool variable)
		{
			Code = code;
			this.name = name;
			FixedSize = fixedSize;
			Variable = variable;
		}

		internal static GNX Of(byte code)
		{
			foreach (GNX type in all)
				if (type.Code == code) return type;
			throw new GNB("Unsupported column type 0x" + code.ToString("x2"));
		}

		/// <summary>The largest value in bytes (text 255 chars, memo and OLE 1 GB).</summary>
		public int U() { return this == bpl ? 510 : this == bpk ? 255 : Variable ? 0x3FFFFFFF : FixedSize; }

		/// <summary>Bytes per unit: 2 for text (UCS-2), else 1.</summary>
		public int M() { return this == bpl || this == P ? 2 : 1; }

		public override string ToString() { return name; }
	}

	/// <summary>Kinds of catalog objects.</summary>
	internal sealed class GAc
	{
		public static readonly GAc N = new GAc(1, "Table");
		public static readonly GAc k = new GAc(5, "Query");
		internal readonly int Code;
		private readonly string name;
		private GAc(int code, string name) { Code = code; this.name = name; }
		/// <summary>
		/// Codes other than 1 and 5 get a new instance named Object. Equals compares only Code, so
		/// such instances still match by code.
		/// </summary>
		internal static GAc Of(int code) { return code == 5 ? k : code == 1 ? N : new GAc(code, "Object"); }
		public override bool Equals(object other) { return other is GAc && ((GAc)other).Code == Code; }
		public override int GetHashCode() { return Code; }
		public override string ToString() { return name; }
	}

	/// <summary>A catalog (MSysObjects) entry: id, name, kind, flags; for a saved query its SQL.</summary>
	internal sealed class GcM
	{
		private readonly GNN database;
		internal readonly int Id;
		internal readonly string Name;
		internal readonly GAc Kind;
		internal readonly int Flags;

		internal GcM(GNN database, int id, string name, GAc kind, int flags)
		{
			this.database = database;
			Id = id;
			Name = name;
			Kind = kind;
			Flags = flags;
		}

		public GAc cZ() { return Kind; }
		/// <summary>True for system and temporary objects.</summary>
		public bool dj() { return (Flags & unchecked((int)0x80000002)) != 0 || Name.StartsWith("~") || Name.StartsWith("MSys", StringComparison.OrdinalIgnoreCase); }
		public int dK() { return Id; }
		public string cl() { return Name; }
		/// <summary>The SQL of a saved query, rebuilt from its MSysQueries rows.</summary>
		public string dV() { return database.QueryText(Id); }
	}

	/// <summary>An index of a table and its columns (read-only description).</summary>
	internal sealed class GGk
	{
		private readonly bool primary;
		private readonly bool unique;
		private readonly NNI<GNc> columns;
		internal GGk(bool primary, bool unique, NNI<GNc> columns) { this.primary = primary; this.unique = unique; this.columns = columns; }
		public bool xa() { return primary; }
		public bool xt() { return unique; }
		public NNI<GNc> xG() { return columns; }
	}

	/// <summary>A column of an index.</summary>
	internal sealed class GNc
	{
		private readonly string name;
		internal GNc(string name) { this.name = name; }
		public string xc() { return name; }
	}

	/// <summary>A column of a table definition.</summary>
	internal sealed class GdQ
	{
		internal string Name;
		internal GNX Type;
		internal int Index;
		internal int ColNum;
		internal int VarIndex;
		internal int FixedOffset;
		internal int Length;
		internal byte Flags;
		internal int Precision;
		internal int Scale;

		public string bd() { return Name; }
		public GNX Fj() { return Type; }
		public int bZ() { return Index; }
		public bool by() { return Type.Variable; }
		public int FN() { return Length; }
		public int FI() { return Precision; }
		public int FO() { return Scale; }
		public bool bl() { return (Flags & 0x04) != 0; }
		/// <summary>Read-only columns: none that this engine writes (calculated columns are not handled).</summary>
		public bool Fb() { return false; }
	}

	/// <summary>A row: column name to value, with the page and slot it was read from.</summary>
	internal sealed class GNs : Dictionary<string, object>
	{
		internal int Page;
		internal int Slot;
		/// <summary>
		/// Keys ignore case. The indexer throws KeyNotFoundException for a column the row lacks,
		/// and ?? only covers a stored null; aZ gives null instead.
		/// </summary>
		internal GNs() : base(StringComparer.OrdinalIgnoreCase) { }
		/// <summary>The stored value as is.</summary>
		public object aZ(string name) { object value; return TryGetValue(name, out value) ? value : null; }
	}

	/// <summary>A position of a cursor.</summary>
	internal sealed class Gdo
	{
		internal readonly int Index;
		internal Gdo(int index) { Index = index; }
	}

	/// <summary>A cursor over the rows of a table, read when the cursor is made.</summary>
	internal sealed class Gdk
	{
		private readonly NNI<GNs> rows;
		private int index = -1;
		internal Gdk(NNI<GNs> rows) { this.rows = rows; }
		/// <summary>Before the first row.</summary>
		public void Fe() { index = -1; }
		public Gdo Fr() { return new Gdo(index); }
		/// <summary>
		/// A null position puts the cursor before the first row.
		/// </summary>
		public void Fb(Gdo position) { index = position == null ? -1 : position.Index; }
		/// <summary>The next row, or null at the end.</summary>
		public GNs ah()
		{
			// The index stops at Count, so every call after the last row gives null. With two
			// rows, calls give row 0, row 1, null, null.
			if (index < rows.Count) index++;
			return index < rows.Count ? rows[index] : null;
		}
	}

	/// <summary>Opens and creates database files.</summary>
	internal static class GNG
	{
		/// <summary>The database of the file, opened read-only when asked; null when the file does not exist.</summary>
		public static GNN T(GXN log, NHG file, bool readOnly)
		{
			// A missing file gives null, not an exception. Other open failures become GNB carrying
			// the path and the message.
			if (!File.Exists(file.Path)) return null;
			FileStream stream;
			try
			{
				// Both modes share ReadWrite, so other handles may read and write the file while
				// it is open.
				stream = readOnly ? new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
					: new FileStream(file.Path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
			}
			catch (Exception ex)
			{
				throw new GNB("Cannot open " + file.Path + ": " + ex.Message);
			}
			try
			{
				return new GNN(stream, readOnly, log);
			}
			catch
			{
				// The stream is closed when the header check fails, so the handle does not stay
				// open.
				stream.Dispose();
				throw;
			}
		}

		/// <summary>Creates a new empty database file (catalog and query tables only).</summary>
		public static GNN Create(string path)
		{
			// CreateNew throws IOException when the file already exists.
			FileStream stream = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite);
			byte[] header = new byte[GNN.PageSize];
			// GNN's constructor requires byte 0 to be 0, the 15-character signature at offset 4,
			// and byte 0x14 to be 1. These writes let the new file pass that check.
			header[1] = 1;
			Encoding.ASCII.GetBytes("Standard Jet DB").CopyTo(header, 4);
			header[0x14] = 1; // Jet 4
			// The header block at 0x18 is stored RC4-encoded with the fixed format key; in clear
			// it holds the sort order, code page 0 and database key 0 (no page encryption).
			byte[] clear = new byte[128];
			// Offsets into the block are header offsets minus 0x18, so 0x3A lands at 0x22.
			GNN.PutU16(clear, 0x3A - 0x18, 0x0409);
			// The OADate takes 8 bytes from 0x72 - 0x18 = 0x5A, ending at 0x62, inside the
			// 128-byte block.
			BitConverter.GetBytes(DateTime.Now.ToOADate()).CopyTo(clear, 0x72 - 0x18);
			// RC4 is symmetric, so the same call decodes the block.
			GNN.Rc4(new byte[] { 0xC7, 0xDA, 0x39, 0x6B }, clear);
			clear.CopyTo(header, 0x18);
			stream.Write(header, 0, header.Length);
			// Page 1 is the map page. AddMapRow reads it, so it must exist as an empty data page
			// before any table is created.
			byte[] maps = new byte[GNN.PageSize];
			GNN.InitDataPage(maps, 0);
			stream.Write(maps, 0, maps.Length);
			stream.Flush();
			// Passing creating skips loading MSysObjects, which does not exist yet;
			// CreateSystemTables sets it.
			GNN database = new GNN(stream, false, null, true);
			database.CreateSystemTables();
			return database;
		}
	}

	/// <summary>An open database file.</summary>
	internal sealed class GNN
	{
		internal const int PageSize = 4096;
		private const int MapPage = 1;
		/// <summary>
		/// 64 bytes of map bits cover 64 × 8 = 512 pages (2 MB), the file limit AllocatePage
		/// enforces.
		/// </summary>
		private const int MapBytes = 64;
		/// <summary>
		/// Saved queries take ids from here up. This keeps them above every table id, since table
		/// ids are page numbers below 512.
		/// </summary>
		private const int QueryIdBase = 0x00F00000;

		private FileStream file;
		private readonly bool readOnly;
		private readonly GXN log;
		private GNQ objects;
		private readonly NGN<string, GNQ> tables = new NGN<string, GNQ>(StringComparer.OrdinalIgnoreCase);

		internal GNN(FileStream file, bool readOnly, GXN log) : this(file, readOnly, log, false) { }

		internal GNN(FileStream file, bool readOnly, GXN log, bool creating)
		{
			this.file = file;
			this.readOnly = readOnly;
			this.log = log;
			byte[] header = new byte[PageSize];
			file.Position = 0;
			// A read shorter than a page counts as not a database.
			if (file.Read(header, 0, PageSize) < PageSize || header[0] != 0 || Encoding.ASCII.GetString(header, 4, 15) != "Standard Jet DB")
				throw new GNB("The file is not an Access database: " + file.Name);
			if (header[0x14] != 1)
				throw new GNB("Only Jet 4 (Access 2000-2003) database files are supported: " + file.Name);
			if (!creating)
				objects = new GNQ(this, "MSysObjects", 2);
		}

		/// <summary>True when the file is open read-only.</summary>
		public bool am() { return readOnly; }

		/// <summary>Closes the file.</summary>
		public void aF()
		{
			// Calling this again does nothing; ReadPage afterwards throws GNB.
			if (file != null) file.Dispose();
			file = null;
		}

		/// <summary>The file format.</summary>
		public string xu() { return "V2000"; }

		/// <summary>The names of the user tables.</summary>
		public NNI<string> aS()
		{
			NNI<string> names = new NNI<string>();
			foreach (GcM entry in ae())
				if (entry.cZ().Equals(GAc.N) && !entry.dj()) names.Add(entry.cl());
			return names;
		}

		/// <summary>The table of that name, or null.</summary>
		public GNQ Fd(string name)
		{
			GNQ table = tables.T(name);
			if (table != null) return table;
			foreach (GcM entry in ae())
			{
				if (entry.cZ().Equals(GAc.N) && NHk.X(entry.cl(), name))
				{
					// A table's id is its definition page, and the mask keeps the low 24 bits. For
					// example, id 0x01000005 opens page 5.
					table = new GNQ(this, entry.cl(), entry.dK() & 0xFFFFFF);
					// The table is cached under the name as asked, and the cache ignores case.
					tables.H(name, table);
					return table;
				}
			}
			return null;
		}

		/// <summary>The catalog entries (MSysObjects rows).</summary>
		public NNI<GcM> ae()
		{
			NNI<GcM> entries = new NNI<GcM>();
			foreach (GNs row in objects.ReadRows())
			{
				// A null Name becomes "", and a null number becomes 0.
				entries.Add(new GcM(this, Convert.ToInt32(row["Id"] ?? 0), (string)row["Name"] ?? "",
					GAc.Of(Convert.ToInt32(row["Type"] ?? 0)), Convert.ToInt32(row["Flags"] ?? 0)));
			}
			return entries;
		}

		/// <summary>SELECT text of a saved query, rebuilt from its MSysQueries rows (tables, columns, criteria).</summary>
		internal string QueryText(int id)
		{
			GNQ queries = Fd("MSysQueries");
			// Null when MSysQueries is missing or no attribute-5 row names a table.
			if (queries == null) return null;
			NNI<string> from = new NNI<string>();
			NNI<string> columns = new NNI<string>();
			string where = null;
			foreach (GNs row in queries.ReadRows())
			{
				if (Convert.ToInt32(row["ObjectId"] ?? 0) != id) continue;
				int attribute = Convert.ToInt32(row["Attribute"] ?? 0);
				string expression = (string)row["Expression"];
				string name1 = (string)row["Name1"];
				string name2 = (string)row["Name2"];
				// Only attributes 5 (table), 6 (column) and 8 (criteria) are read. The 0 and 255
				// rows CreateQuery writes are skipped, and a later 8 row replaces an earlier one.
				// For example, rows 5 "Orders", 6 "Id" and 8 "Id > 3" give SELECT Id FROM [Orders]
				// WHERE Id > 3;
				if (attribute == 5) from.Add("[" + name1 + "]" + (Xz.Nb(name2) ? "" : " AS [" + name2 + "]"));
				else if (attribute == 6) columns.Add(expression + (Xz.Nb(name1) ? "" : " AS [" + name1 + "]"));
				else if (attribute == 8) where = expression;
			}
			if (from.Count == 0) return null;
			return "SELECT " + (columns.Count == 0 ? "*" : string.Join(", ", columns.ToArray())) + " FROM " + string.Join(", ", from.ToArray())
				+ (where == null ? "" : " WHERE " + where) + ";";
		}

		//
		// Creating tables and saved queries
		//

		internal void CreateSystemTables()
		{
			// MSysObjects must be made first. While objects is still null, it becomes its own
			// catalog and records itself; MSysQueries is then recorded in it.
			objects = CreateTableDefinition("MSysObjects", true, new object[] {
				"Id", GNX.bpi, "ParentId", GNX.bpi, "Name", GNX.bpl, "Type", GNX.n, "DateCreate", GNX.bpj,
				"DateUpdate", GNX.bpj, "Flags", GNX.bpi, "LvProp", GNX.bpm, "Database", GNX.P, "Connect", GNX.P, "ForeignName", GNX.bpl });
			CreateTableDefinition("MSysQueries", true, new object[] {
				"Attribute", GNX.Y, "Expression", GNX.P, "Flag", GNX.n, "LvExtra", GNX.bpm, "Name1", GNX.bpl,
				"Name2", GNX.bpl, "ObjectId", GNX.bpi, "Order", GNX.bpk });
		}

		/// <summary>Creates a user table; columns are given as name, type pairs.</summary>
		internal GNQ CreateTable(string name, params object[] columns)
		{
			if (Fd(name) != null) throw new GNB("Table '" + name + "' already exists.");
			return CreateTableDefinition(name, false, columns);
		}

		private GNQ CreateTableDefinition(string name, bool system, object[] columns)
		{
			// Each table takes a definition page and two map rows on page 1. A map row needs 69
			// bytes plus a 2-byte slot, so (4096 - 14) / 71 = 57 rows fit. That allows at most 28
			// tables, counting the two system tables.
			CheckWritable();
			int page = AllocatePage();
			int usedMap = AddMapRow();
			int freeMap = AddMapRow();
			GNQ table = GNQ.Define(this, name, page, system, usedMap, freeMap, columns);
			if (objects == null) objects = table;
			DateTime now = DateTime.Now;
			// Id is the definition page, which Fd reads back through the 24-bit mask. Type 1 is
			// GAc.N, and the 0x80000002 flags make dj() true for system tables, which keeps them
			// out of aS.
			objects.InsertRow(new Dictionary<string, object> {
				{ "Id", page }, { "ParentId", 0x0F000001 }, { "Name", name }, { "Type", 1 }, { "DateCreate", now },
				{ "DateUpdate", now }, { "Flags", system ? unchecked((int)0x80000002) : 0 } });
			return table;
		}

		/// <summary>Saves a SELECT query over one table: its columns (none for all) and criteria.</summary>
		internal void CreateQuery(string name, string table, string[] columns, string criteria)
		{
			// The new id is one past the highest catalog id and never below QueryIdBase. With ids
			// 2, 3 and 0x00F00000, it is 0x00F00001.
			int id = QueryIdBase;
			foreach (GcM entry in ae())
				if (entry.dK() >= id) id = entry.dK() + 1;
			DateTime now = DateTime.Now;
			objects.InsertRow(new Dictionary<string, object> {
				{ "Id", id }, { "ParentId", 0x0F000002 }, { "Name", name }, { "Type", 5 }, { "DateCreate", now },
				{ "DateUpdate", now }, { "Flags", 0 } });
			// MSysQueries must exist, since Fd returns null without it.
			GNQ queries = Fd("MSysQueries");
			// Rows are written in the order 0, 5, one 6 per column, 8, then 255. No columns (or
			// null) leaves no 6 rows, which QueryText reads as *.
			queries.InsertRow(new Dictionary<string, object> { { "ObjectId", id }, { "Attribute", 0 }, { "Flag", 1 } });
			queries.InsertRow(new Dictionary<string, object> { { "ObjectId", id }, { "Attribute", 5 }, { "Name1", table } });
			foreach (string column in columns ?? new string[0])
				queries.InsertRow(new Dictionary<string, object> { { "ObjectId", id }, { "Attribute", 6 }, { "Expression", column } });
			if (!Xz.Nb(criteria))
				queries.InsertRow(new Dictionary<string, object> { { "ObjectId", id }, { "Attribute", 8 }, { "Expression", criteria } });
			queries.InsertRow(new Dictionary<string, object> { { "ObjectId", id }, { "Attribute", 255 } });
		}

		//
		// Pages
		//

		internal void CheckWritable()
		{
			if (readOnly) throw new GNB("The database file is open read-only.");
		}

		internal byte[] ReadPage(int page)
		{
			if (file == null) throw new GNB("The database file is closed.");
			byte[] buffer = new byte[PageSize];
			// The long cast keeps page × 4096 from overflowing int past 2 GB.
			file.Position = (long)page * PageSize;
			if (file.Read(buffer, 0, PageSize) < PageSize) throw new GNB("Page " + page + " is past the end of the file.");
			return buffer;
		}

		internal void WritePage(int page, byte[] buffer)
		{
			CheckWritable();
			file.Position = (long)page * PageSize;
			file.Write(buffer, 0, PageSize);
			file.Flush();
		}

		internal int AllocatePage()
		{
			// The next page number is the current page count, so a 12288-byte file gives page 3.
			// Writing the zero page grows the file, so the next call gets page 4.
			int page = (int)(file.Length / PageSize);
			if (page >= MapBytes * 8) throw new GNB("The database file is full for this engine (" + page + " pages).");
			WritePage(page, new byte[PageSize]);
			return page;
		}

		/// <summary>Adds an empty usage map (inline, from page 0) on the map page; returns its row pointer.</summary>
		private int AddMapRow()
		{
			// A map row is byte 0 for the type (0, inline), bytes 1-4 for the start page, then 64
			// bitmap bytes. All zero means an empty map starting at page 0.
			byte[] map = new byte[5 + MapBytes];
			byte[] buffer = ReadPage(MapPage);
			NNI<byte[]> rows;
			NNI<int> flags;
			ReadSlots(buffer, out rows, out flags);
			rows.Add(map);
			flags.Add(0);
			if (!LayoutDataPage(buffer, rows, flags)) throw new GNB("No room for another table.");
			WritePage(MapPage, buffer);
			// The pointer is page << 8 | slot, so slot 3 on page 1 gives 0x103. Slots above 255 do
			// not fit.
			return (MapPage << 8) | (rows.Count - 1);
		}

		/// <summary>The pages a usage map marks.</summary>
		internal NNI<int> MapPages(int pointer)
		{
			byte[] map = ReadRow(pointer);
			NNI<int> pages = new NNI<int>();
			if (map[0] != 0) throw new GNB("Only inline usage maps are supported.");
			int start = GetI32(map, 1);
			// Bit i marks page start + i. Bit 2 of byte 5 is start + 2, and bit 0 of byte 6 is
			// start + 8.
			for (int i = 0; i < (map.Length - 5) * 8; i++)
				if ((map[5 + i / 8] & (1 << (i % 8))) != 0) pages.Add(start + i);
			return pages;
		}

		/// <summary>Marks a page in a usage map.</summary>
		internal void MapAdd(int pointer, int page)
		{
			int mapPage = pointer >> 8, slot = pointer & 0xFF;
			byte[] buffer = ReadPage(mapPage);
			NNI<byte[]> rows;
			NNI<int> flags;
			ReadSlots(buffer, out rows, out flags);
			byte[] map = rows[slot];
			// The page must lie between start and start + 511, since the map has no bits beyond
			// that.
			int bit = page - GetI32(map, 1);
			map[5 + bit / 8] |= (byte)(1 << (bit % 8));
			// The row keeps its size, so the layout still fits and the result can be ignored.
			LayoutDataPage(buffer, rows, flags);
			WritePage(mapPage, buffer);
		}

		private byte[] ReadRow(int pointer)
		{
			NNI<byte[]> rows;
			NNI<int> flags;
			ReadSlots(ReadPage(pointer >> 8), out rows, out flags);
			return rows[pointer & 0xFF];
		}

		internal static void InitDataPage(byte[] buffer, int owner)
		{
			Array.Clear(buffer, 0, buffer.Length);
			buffer[0] = 0x01;
			buffer[1] = 0x01;
			// Free space at offset 2 is the page size minus the 14-byte header. The owner goes at
			// offset 4.
			PutU16(buffer, 2, PageSize - 14);
			PutI32(buffer, 4, owner);
		}

		/// <summary>The rows of a data page in slot order, with their slot flags (0x4000 deleted, 0x8000 moved).</summary>
		internal static void ReadSlots(byte[] buffer, out NNI<byte[]> rows, out NNI<int> flags)
		{
			rows = new NNI<byte[]>();
			flags = new NNI<int>();
			int count = GetU16(buffer, 12);
			int end = PageSize;
			for (int i = 0; i < count; i++)
			{
				int slot = GetU16(buffer, 14 + 2 * i);
				// The low 13 bits are the row offset and the top 3 the flags. A row runs up to the
				// start of the previous slot's row, or the page end for slot 0. Rows must
				// therefore lie in descending order, as LayoutDataPage writes them: offsets 4080
				// then 4000 give rows of 16 and 80 bytes.
				int start = slot & 0x1FFF;
				// A non-descending offset gives an empty row instead of a negative length.
				byte[] row = new byte[Math.Max(0, end - start)];
				Array.Copy(buffer, start, row, 0, row.Length);
				rows.Add(row);
				flags.Add(slot & 0xE000);
				end = start;
			}
		}

		/// <summary>Lays the rows out from the end of the page, keeping slot numbers; false when they do not fit.</summary>
		internal static bool LayoutDataPage(byte[] buffer, NNI<byte[]> rows, NNI<int> flags)
		{
			// The total is 14 header bytes, 2 per slot, and the row bytes. Three 69-byte rows use
			// 227, leaving 3869 free.
			int used = 14 + 2 * rows.Count;
			foreach (byte[] row in rows) used += row.Length;
			if (used > PageSize) return false;
			// Bytes 0-13 (type and owner) are kept, and everything after them is rebuilt.
			Array.Clear(buffer, 14, PageSize - 14);
			PutU16(buffer, 2, PageSize - used);
			PutU16(buffer, 12, rows.Count);
			int end = PageSize;
			for (int i = 0; i < rows.Count; i++)
			{
				int start = end - rows[i].Length;
				Array.Copy(rows[i], 0, buffer, start, rows[i].Length);
				// Flags go back into the top bits, so deleted and moved marks survive a relayout.
				// Offsets below 4096 fit in the 13 bits.
				PutU16(buffer, 14 + 2 * i, start | flags[i]);
				end = start;
			}
			return true;
		}

		internal static int GetU16(byte[] buffer, int offset) { return buffer[offset] | (buffer[offset + 1] << 8); }
		/// <summary>
		/// The 16-bit helpers are little-endian by hand. The 32-bit ones use BitConverter, which
		/// follows the machine's byte order.
		/// </summary>
		internal static int GetI32(byte[] buffer, int offset) { return BitConverter.ToInt32(buffer, offset); }
		internal static void PutU16(byte[] buffer, int offset, int value) { buffer[offset] = (byte)value; buffer[offset + 1] = (byte)(value >> 8); }
		internal static void PutI32(byte[] buffer, int offset, int value) { BitConverter.GetBytes(value).CopyTo(buffer, offset); }

		/// <summary>RC4 in place (the database header block is stored with it).</summary>
		internal static void Rc4(byte[] key, byte[] data)
		{
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++) s[i] = (byte)i;
			for (int i = 0, j = 0; i < 256; i++)
			{
				// The key must be non-empty, or i % key.Length divides by zero.
				j = (j + s[i] + key[i % key.Length]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
			}
			for (int n = 0, i = 0, j = 0; n < data.Length; n++)
			{
				i = (i + 1) & 0xFF;
				j = (j + s[i]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
				data[n] ^= s[(s[i] + s[j]) & 0xFF];
			}
		}
	}
}
