namespace dcp170D
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	/// <summary>
	/// A table of the database file: its definition page (columns) and its rows on the data pages
	/// its usage map names.
	/// </summary>
	internal sealed class GNQ
	{
		/// <summary>
		/// Column entries start at this offset, after one 12-byte entry per real index (see the
		/// constructor).
		/// </summary>
		private const int ColumnsStart = 63;
		private const int ColumnEntrySize = 25;

		private readonly GNN database;
		private readonly string name;
		private readonly int definitionPage;
		private readonly NNI<GdQ> columns = new NNI<GdQ>();
		private readonly NNI<GGk> indexes = new NNI<GGk>();
		private int usedPagesMap;
		private int varColumns;

		/// <summary>Reads the table definition page.</summary>
		internal GNQ(GNN database, string name, int definitionPage)
		{
			this.database = database;
			this.name = name;
			this.definitionPage = definitionPage;
			byte[] page = database.ReadPage(definitionPage);
			if (page[0] != 0x02) throw new GNB("Page " + definitionPage + " is not a table definition.");
			// Only a definition with zero at offset 4 is read, so every column entry and name must
			// be on this one page.
			if (GNN.GetI32(page, 4) != 0) throw new GNB("Table definitions over several pages are not supported.");
			varColumns = GNN.GetU16(page, 0x2B);
			int count = GNN.GetU16(page, 0x2D);
			int realIndexes = GNN.GetI32(page, 0x33);
			usedPagesMap = GNN.GetI32(page, 0x37);
			// Column entries follow the real-index entries: with 2 real indexes they start at 63 +
			// 2 * 12 = 87.
			int position = ColumnsStart + realIndexes * 12;
			for (int i = 0; i < count; i++, position += ColumnEntrySize)
			{
				GdQ column = new GdQ();
				column.Type = GNX.Of(page[position]);
				column.ColNum = GNN.GetU16(page, position + 5);
				column.VarIndex = GNN.GetU16(page, position + 7);
				column.Flags = page[position + 15];
				column.FixedOffset = GNN.GetU16(page, position + 21);
				column.Length = GNN.GetU16(page, position + 23);
				if (column.Type == GNX.r)
				{
					column.Precision = page[position + 11];
					column.Scale = page[position + 12];
				}
				columns.Add(column);
			}
			// Names follow the last column entry in the same order as the entries: a 2-byte byte
			// length, then UTF-16 bytes. This must run before the sort below, or names would land
			// on the wrong columns.
			foreach (GdQ column in columns)
			{
				int length = GNN.GetU16(page, position);
				column.Name = Encoding.Unicode.GetString(page, position + 2, length);
				position += 2 + length;
			}
			// Index is the position in ColNum order. Encode and xF take values in that order, so
			// this sort must come after the names are read.
			columns.Sort((a, b) => a.ColNum.CompareTo(b.ColNum));
			for (int i = 0; i < columns.Count; i++) columns[i].Index = i;
		}

		/// <summary>Writes a new table definition page; columns are name, type pairs.</summary>
		internal static GNQ Define(GNN database, string name, int page, bool system, int usedMap, int freeMap, object[] definition)
		{
			byte[] buffer = new byte[GNN.PageSize];
			// The definition alternates name and type, so a trailing odd element is ignored.
			int count = definition.Length / 2, vars = 0, fixedOffset = 0;
			buffer[0] = 0x02;
			buffer[1] = 0x01;
			buffer[2] = (byte)'V';
			buffer[3] = (byte)'C';
			buffer[0x28] = (byte)(system ? 0x53 : 0x4E);
			GNN.PutU16(buffer, 0x29, count);
			GNN.PutU16(buffer, 0x2D, count);
			GNN.PutI32(buffer, 0x37, usedMap);
			GNN.PutI32(buffer, 0x3B, freeMap);
			int position = ColumnsStart;
			for (int i = 0; i < count; i++, position += ColumnEntrySize)
			{
				GNX type = (GNX)definition[2 * i + 1];
				buffer[position] = type.Code;
				GNN.PutU16(buffer, position + 5, i);
				// VarIndex numbers the variable columns 0, 1, 2 in definition order; a fixed
				// column gets 0 and never uses it.
				GNN.PutU16(buffer, position + 7, type.Variable ? vars : 0);
				GNN.PutU16(buffer, position + 9, i);
				if (type == GNX.bpl || type == GNX.P) GNN.PutU16(buffer, position + 11, 0x0409);
				buffer[position + 15] = (byte)(type.Variable ? 0x02 : 0x03);
				// Fixed columns are packed in definition order: sizes 4 then 8 give offsets 0 and
				// 4, and the next starts at 12.
				GNN.PutU16(buffer, position + 21, type.Variable ? 0 : fixedOffset);
				// Length is in bytes. For bpl, 510 bytes is 255 UTF-16 characters, the limit
				// EncodeVariable enforces.
				GNN.PutU16(buffer, position + 23, type == GNX.bpl ? 510 : type == GNX.bpk ? 255 : type.FixedSize);
				if (type.Variable) vars++;
				else fixedOffset += type.FixedSize;
			}
			GNN.PutU16(buffer, 0x2B, vars);
			for (int i = 0; i < count; i++)
			{
				byte[] text = Encoding.Unicode.GetBytes((string)definition[2 * i]);
				// Names are written after all entries in entry order, which is the layout the
				// constructor reads back.
				GNN.PutU16(buffer, position, text.Length);
				text.CopyTo(buffer, position + 2);
				position += 2 + text.Length;
			}
			if (position > GNN.PageSize) throw new GNB("Table definition of '" + name + "' does not fit one page.");
			GNN.PutI32(buffer, 8, position - 8);
			database.WritePage(page, buffer);
			// The definition is read back through the constructor, so the returned table reflects
			// the bytes just written.
			return new GNQ(database, name, page);
		}

		/// <summary>A cursor factory for the table.</summary>
		public CursorSource mV() { return new CursorSource(this); }

		internal sealed class CursorSource
		{
			private readonly GNQ table;
			internal CursorSource(GNQ table) { this.table = table; }
			/// <summary>A cursor over the rows the table holds now.</summary>
			public Gdk C() { return new Gdk(table.ReadRows()); }
		}

		public NNI<GdQ> Gy() { return columns; }

		/// <summary>The column of that name; throws when there is none.</summary>
		public GdQ xI(string columnName)
		{
			GdQ column = Vx(columnName, false);
			if (column == null) throw new sH("Column '" + columnName + "' does not exist in the table '" + name + "'");
			return column;
		}

		/// <summary>The column of that name (ignoring case), or null.</summary>
		public GdQ Vx(string columnName, bool exact)
		{
			foreach (GdQ column in columns)
				if (exact ? column.Name == columnName : NHk.X(column.Name, columnName)) return column;
			return null;
		}

		public string Gt() { return name; }

		public NNI<GGk> GZ() { return indexes; }

		/// <summary>The row count of the table definition.</summary>
		public int mK() { return GNN.GetI32(database.ReadPage(definitionPage), 0x10); }

		/// <summary>Adds the rows (values by column position); returns them.</summary>
		public NNI<object[]> xF(NNI<object[]> rows)
		{
			foreach (object[] values in rows) Insert(Encode(values));
			return rows;
		}

		/// <summary>Writes the row's values back in its place (or elsewhere when it no longer fits its page).</summary>
		public void xx(GNs row)
		{
			database.CheckWritable();
			object[] values = new object[columns.Count];
			// Values are fetched by column name but placed by Index, the order Encode expects.
			foreach (GdQ column in columns) values[column.Index] = row.aZ(column.Name);
			byte[] data = Encode(values);
			byte[] buffer = database.ReadPage(row.Page);
			NNI<byte[]> rows;
			NNI<int> flags;
			GNN.ReadSlots(buffer, out rows, out flags);
			byte[] old = rows[row.Slot];
			rows[row.Slot] = data;
			// LayoutDataPage returns false when the rows no longer fit the page; the row then
			// moves.
			if (GNN.LayoutDataPage(buffer, rows, flags))
			{
				database.WritePage(row.Page, buffer);
				return;
			}
			// When moving, the old bytes are restored and the slot is marked deleted, so the page
			// keeps a consistent layout. Insert adds 1 to the row count, so the -1 before it
			// leaves the count unchanged.
			rows[row.Slot] = old;
			flags[row.Slot] |= 0x4000;
			GNN.LayoutDataPage(buffer, rows, flags);
			database.WritePage(row.Page, buffer);
			AddRowCount(-1);
			int[] place = Insert(data);
			// The caller's row now points at its new place, so later xx or xG calls reach the
			// moved copy.
			row.Page = place[0];
			row.Slot = place[1];
		}

		/// <summary>Marks the row deleted.</summary>
		public void xG(GNs row)
		{
			database.CheckWritable();
			byte[] buffer = database.ReadPage(row.Page);
			// The slot table starts at offset 14 with 2 bytes per slot: slot 3 is at offset 20.
			// Bit 0x4000 marks a deleted slot.
			int slot = GNN.GetU16(buffer, 14 + 2 * row.Slot);
			// A row already marked deleted returns here, so the row count is not lowered twice.
			if ((slot & 0x4000) != 0) return;
			GNN.PutU16(buffer, 14 + 2 * row.Slot, slot | 0x4000);
			database.WritePage(row.Page, buffer);
			AddRowCount(-1);
		}

		/// <summary>Adds a row given by column name (engine use: catalog entries).</summary>
		internal void InsertRow(IDictionary<string, object> values)
		{
			object[] row = new object[columns.Count];
			// An unknown name throws from xI before anything is written.
			foreach (KeyValuePair<string, object> pair in values) row[xI(pair.Key).Index] = pair.Value;
			Insert(Encode(row));
		}

		/// <summary>The live rows in page and slot order.</summary>
		internal NNI<GNs> ReadRows()
		{
			NNI<GNs> result = new NNI<GNs>();
			foreach (int page in database.MapPages(usedPagesMap))
			{
				byte[] buffer = database.ReadPage(page);
				// Mapped pages that are not data pages (type 0x01) owned by this definition page
				// are skipped.
				if (buffer[0] != 0x01 || GNN.GetI32(buffer, 4) != definitionPage) continue;
				NNI<byte[]> rows;
				NNI<int> flags;
				GNN.ReadSlots(buffer, out rows, out flags);
				for (int slot = 0; slot < rows.Count; slot++)
				{
					// Any nonzero flag skips the slot, not only the deleted bit.
					if (flags[slot] != 0) continue;
					GNs row = Decode(rows[slot]);
					row.Page = page;
					// Slot is the position in the page's slot list, which is what xx and xG
					// address.
					row.Slot = slot;
					result.Add(row);
				}
			}
			return result;
		}

		private int[] Insert(byte[] data)
		{
			database.CheckWritable();
			NNI<int> pages = database.MapPages(usedPagesMap);
			// Only the last mapped page is tried, so free space on earlier pages is not reused.
			int page = pages.Count == 0 ? -1 : pages[pages.Count - 1];
			byte[] buffer = page < 0 ? null : database.ReadPage(page);
			// The free space at offset 2 must hold the row plus its 2-byte slot entry.
			if (buffer == null || GNN.GetU16(buffer, 2) < data.Length + 2)
			{
				page = database.AllocatePage();
				buffer = new byte[GNN.PageSize];
				GNN.InitDataPage(buffer, definitionPage);
				database.WritePage(page, buffer);
				database.MapAdd(usedPagesMap, page);
			}
			NNI<byte[]> rows;
			NNI<int> flags;
			GNN.ReadSlots(buffer, out rows, out flags);
			rows.Add(data);
			flags.Add(0);
			// Even an empty new page can be too small for the row; that case throws here.
			if (!GNN.LayoutDataPage(buffer, rows, flags)) throw new GNB("The row is too long for a page.");
			database.WritePage(page, buffer);
			AddRowCount(1);
			return new int[] { page, rows.Count - 1 };
		}

		private void AddRowCount(int delta)
		{
			byte[] buffer = database.ReadPage(definitionPage);
			// The row count at offset 0x10 is read, changed and written back on every insert or
			// delete.
			GNN.PutI32(buffer, 0x10, GNN.GetI32(buffer, 0x10) + delta);
			database.WritePage(definitionPage, buffer);
		}

		//
		// Row format: column count, fixed data, variable data, variable offsets (last first),
		// variable count, null mask (a set bit is a value; for booleans the value itself).
		//

		private GNs Decode(byte[] row)
		{
			GNs values = new GNs();
			int count = GNN.GetU16(row, 0);
			// One mask bit per column, rounded up: 10 columns need 2 bytes.
			int maskSize = (count + 7) / 8;
			int maskStart = row.Length - maskSize;
			// The variable-column count is the 2 bytes just before the mask.
			int vars = varColumns > 0 ? GNN.GetU16(row, maskStart - 2) : 0;
			foreach (GdQ column in columns)
			{
				// A ColNum at or past the row's stored column count reads as unset (null), so rows
				// stored with fewer columns still decode.
				bool set = column.ColNum < count && (row[maskStart + column.ColNum / 8] & (1 << (column.ColNum % 8))) != 0;
				object value = null;
				// For booleans the mask bit is the value, so it is never null.
				if (column.Type == GNX.d) value = set;
				else if (set && !column.Type.Variable) value = ReadFixed(column.Type, row, 2 + column.FixedOffset);
				else if (set && column.VarIndex < vars)
				{
					// Offsets are stored last first below the count: var i starts at
					// maskStart-4-2i, and its end is the next entry down (var i+1's start, or the
					// end marker).
					int start = GNN.GetU16(row, maskStart - 4 - 2 * column.VarIndex);
					int end = GNN.GetU16(row, maskStart - 6 - 2 * column.VarIndex);
					value = ReadVariable(column.Type, row, start, end - start);
				}
				values[column.Name] = value;
			}
			return values;
		}

		private static object ReadFixed(GNX type, byte[] row, int offset)
		{
			if (type == GNX.Y) return row[offset];
			if (type == GNX.n) return BitConverter.ToInt16(row, offset);
			if (type == GNX.bpi || type == GNX.S) return BitConverter.ToInt32(row, offset);
			// Currency is stored scaled by 10000: 123456 reads as 12.3456.
			if (type == GNX.J) return BitConverter.ToInt64(row, offset) / 10000m;
			if (type == GNX.L) return BitConverter.ToSingle(row, offset);
			if (type == GNX.x) return BitConverter.ToDouble(row, offset);
			if (type == GNX.bpj) return new GNo.pD(BitConverter.ToDouble(row, offset));
			if (type == GNX.e) return BitConverter.ToInt64(row, offset);
			throw new GNB("Unsupported fixed column type " + type);
		}

		private static object ReadVariable(GNX type, byte[] row, int start, int length)
		{
			if (type == GNX.bpl) return ReadText(row, start, length);
			if (type == GNX.P || type == GNX.bpm)
			{
				// A memo or OLE value needs a 12-byte header; anything shorter reads as null.
				if (length < 12) return null;
				int header = GNN.GetI32(row, start);
				// The high bit marks data stored inline after the header; the low 30 bits give its
				// size.
				if ((header & unchecked((int)0x80000000)) == 0) throw new GNB("Memo and OLE values stored on other pages are not supported.");
				int size = header & 0x3FFFFFFF;
				if (type == GNX.P) return ReadText(row, start + 12, size);
				byte[] data = new byte[size];
				Array.Copy(row, start + 12, data, 0, size);
				return data;
			}
			byte[] bytes = new byte[length];
			Array.Copy(row, start, bytes, 0, length);
			return bytes;
		}

		/// <summary>UCS-2 text, or the compressed form (FF FE, then one byte per char until a 0 switches).</summary>
		private static string ReadText(byte[] row, int start, int length)
		{
			// In compressed form, FF FE 41 42 reads as "AB". A 0 byte switches between one and two
			// bytes per char, and an odd trailing byte in two-byte mode is dropped.
			if (length >= 2 && row[start] == 0xFF && row[start + 1] == 0xFE)
			{
				StringBuilder text = new StringBuilder();
				bool compressed = true;
				for (int i = start + 2; i < start + length;)
				{
					if (row[i] == 0) { compressed = !compressed; i++; continue; }
					if (compressed) { text.Append((char)row[i]); i++; }
					else if (i + 1 < start + length) { text.Append((char)(row[i] | (row[i + 1] << 8))); i += 2; }
					else break;
				}
				return text.ToString();
			}
			return Encoding.Unicode.GetString(row, start, length);
		}

		private byte[] Encode(object[] values)
		{
			// The fixed area reaches the end of the furthest fixed column; gaps and null columns
			// stay zero.
			int fixedSize = 0;
			foreach (GdQ column in columns)
				if (!column.Type.Variable) fixedSize = Math.Max(fixedSize, column.FixedOffset + column.Type.FixedSize);
			int maskSize = (columns.Count + 7) / 8;
			byte[] mask = new byte[maskSize];
			byte[] fixedData = new byte[fixedSize];
			byte[][] varData = new byte[varColumns][];
			foreach (GdQ column in columns)
			{
				object value = values[column.Index];
				// XI values are unwrapped through U() before being typed.
				if (value is XI) value = ((XI)value).U();
				if (column.Type == GNX.d)
				{
					// Only a true boolean sets its bit, so null and false both read back as false.
					if (value != null && ToBoolean(value)) mask[column.ColNum / 8] |= (byte)(1 << (column.ColNum % 8));
					continue;
				}
				// Null and DBNull leave the bit clear and write no data.
				if (value == null || value is DBNull) continue;
				mask[column.ColNum / 8] |= (byte)(1 << (column.ColNum % 8));
				if (column.Type.Variable) varData[column.VarIndex] = EncodeVariable(column, value);
				else EncodeFixed(column.Type, value).CopyTo(fixedData, column.FixedOffset);
			}
			List<byte> row = new List<byte>();
			row.AddRange(BitConverter.GetBytes((ushort)columns.Count));
			row.AddRange(fixedData);
			// The extra entry marks the end of the last variable value, so each length is next
			// start minus start. A null variable value gets length 0.
			int[] offsets = new int[varColumns + 1];
			for (int i = 0; i < varColumns; i++)
			{
				offsets[i] = row.Count;
				if (varData[i] != null) row.AddRange(varData[i]);
			}
			offsets[varColumns] = row.Count;
			// Offsets are written last first, the order Decode reads them in.
			for (int i = varColumns; i >= 0; i--) row.AddRange(BitConverter.GetBytes((ushort)offsets[i]));
			row.AddRange(BitConverter.GetBytes((ushort)varColumns));
			row.AddRange(mask);
			return row.ToArray();
		}

		private static bool ToBoolean(object value)
		{
			if (value is bool) return (bool)value;
			string text = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			decimal number;
			// Text accepted by Xz.NV counts as true, and so does any number that parses as
			// nonzero.
			return Xz.NV(text, false) || (decimal.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number) && number != 0);
		}

		private static byte[] EncodeFixed(GNX type, object value)
		{
			System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;
			if (type == GNX.Y) return new byte[] { Convert.ToByte(value, invariant) };
			if (type == GNX.n) return BitConverter.GetBytes(Convert.ToInt16(value, invariant));
			if (type == GNX.bpi) return BitConverter.GetBytes(Convert.ToInt32(value, invariant));
			// The cast truncates after scaling by 10000: 1.23456 is stored as 12345.
			if (type == GNX.J) return BitConverter.GetBytes((long)(Convert.ToDecimal(value, invariant) * 10000m));
			if (type == GNX.L) return BitConverter.GetBytes(Convert.ToSingle(value, invariant));
			if (type == GNX.x) return BitConverter.GetBytes(Convert.ToDouble(value, invariant));
			if (type == GNX.e) return BitConverter.GetBytes(Convert.ToInt64(value, invariant));
			if (type == GNX.bpj)
			{
				// Dates are stored as the OLE Automation date double.
				double days = value is GNo.pD ? ((GNo.pD)value).Days
					: (value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value, invariant), invariant)).ToOADate();
				return BitConverter.GetBytes(days);
			}
			throw new GNB("Writing columns of type " + type + " is not supported.");
		}

		private static byte[] EncodeVariable(GdQ column, object value)
		{
			// bpk values must already be byte[]; no length check is made here.
			if (column.Type == GNX.bpk) return (byte[])value;
			byte[] data = value is byte[] ? (byte[])value : Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
			if (column.Type == GNX.bpl)
			{
				// The limit is in bytes: a 510-byte column takes at most 255 UTF-16 characters.
				if (data.Length > column.Length) throw new sH("Value too long for column '" + column.Name + "'");
				return data;
			}
			byte[] memo = new byte[12 + data.Length];
			// The high bit marks the data as inline, as ReadVariable requires.
			GNN.PutI32(memo, 0, data.Length | unchecked((int)0x80000000));
			data.CopyTo(memo, 12);
			return memo;
		}
	}
}
