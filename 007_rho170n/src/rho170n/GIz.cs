using System;
using System.Collections.Generic;
using System.IO;
using Google.Protobuf;

namespace rho170n
{
	/// <summary>Reads protobuf fields from bytes, handing on to Google.Protobuf's CodedInputStream.</summary>
	internal sealed class GIJ
	{
		private readonly CodedInputStream input;

		/// <summary>
		/// Null bytes read as empty, so the first Tag is 0.
		/// </summary>
		public GIJ(byte[] bytes) { input = new CodedInputStream(bytes ?? new byte[0]); }

		/// <summary>The next field's tag, 0 at the end.</summary>
		public uint Tag() { return input.ReadTag(); }
		public GIo Bytes() { return GIo.n(input.ReadBytes().ToByteArray()); }
		public string Text() { return input.ReadString(); }
		public long Long() { return input.ReadInt64(); }
		public void Skip() { input.SkipLastField(); }
	}

	/// <summary>Writes raw bytes of a protobuf message to a stream.</summary>
	internal sealed class GIq
	{
		private readonly Stream output;
		public GIq(Stream output) { this.output = output; }
		public void v(byte[] bytes, int offset, int count) { output.Write(bytes, offset, count); }
	}

	/// <summary>The HBase REST TableList message: repeated string name = 1. h() gives the parser, I parses, Y lists the names.</summary>
	internal sealed class GIH
	{
		private static readonly GIH parser = new GIH();
		private readonly List<string> names = new List<string>();

		public static GIH h() { return parser; }
		public IList<string> Y() { return names; }

		public GIH I(byte[] bytes)
		{
			// Parsing fills a new message, so the shared parser instance stays empty and can be
			// reused.
			GIH message = new GIH();
			GIJ input = GIo.n(bytes ?? new byte[0]).Y();
			uint tag;
			while ((tag = input.Tag()) != 0)
			{
				// tag >> 3 is the field number; the low three bits hold the wire type, which Skip
				// uses for the last tag.
				if (tag >> 3 == 1)
					message.names.Add(input.Text());
				else
					input.Skip();
			}
			return message;
		}
	}

	/// <summary>
	/// The HBase REST CellSet message: repeated Row rows = 1; Row { bytes key = 1; repeated Cell
	/// values = 2; }; Cell { bytes row = 1; bytes column = 2; int64 timestamp = 3; bytes data = 4; }.
	/// J() gives the parser, I parses, Y lists the rows.
	/// </summary>
	internal sealed class GIz
	{
		private static readonly GIz parser = new GIz();
		private readonly List<Row> rows = new List<Row>();

		public static GIz J() { return parser; }
		public IList<Row> Y() { return rows; }

		public GIz I(byte[] bytes)
		{
			GIz message = new GIz();
			GIJ input = GIo.n(bytes ?? new byte[0]).Y();
			uint tag;
			while ((tag = input.Tag()) != 0)
			{
				// Each row is a length-delimited field, parsed from its own bytes.
				if (tag >> 3 == 1)
					message.rows.Add(Row.Parse(input.Bytes()));
				else
					input.Skip();
			}
			return message;
		}

		/// <summary>A row: h() is the key, u() the cells.</summary>
		internal sealed class Row
		{
			private GIo key = GIo.J();
			private readonly List<Cell> cells = new List<Cell>();

			public GIo h() { return key; }
			public IList<Cell> u() { return cells; }

			internal static Row Parse(GIo bytes)
			{
				Row row = new Row();
				GIJ input = bytes.Y();
				uint tag;
				while ((tag = input.Tag()) != 0)
				{
					// A repeated key field keeps the last value, as protobuf does for single
					// fields.
					if (tag >> 3 == 1)
						row.key = input.Bytes();
					else if (tag >> 3 == 2)
						row.cells.Add(Cell.Parse(input.Bytes()));
					else
						input.Skip();
				}
				return row;
			}
		}

		/// <summary>A cell: h() is the column (family:qualifier), X() the value.</summary>
		internal sealed class Cell
		{
			private GIo column = GIo.J();
			private GIo data = GIo.J();
			private long timestamp;

			public GIo h() { return column; }
			public GIo X() { return data; }

			internal static Cell Parse(GIo bytes)
			{
				Cell cell = new Cell();
				GIJ input = bytes.Y();
				uint tag;
				while ((tag = input.Tag()) != 0)
				{
					switch (tag >> 3)
					{
						// Field 1, the row key repeated in each cell, is skipped; the timestamp is
						// read but has no accessor.
						case 2: cell.column = input.Bytes(); break;
						case 3: cell.timestamp = input.Long(); break;
						case 4: cell.data = input.Bytes(); break;
						// Unknown fields are skipped, so messages with added fields still parse.
						default: input.Skip(); break;
					}
				}
				return cell;
			}
		}
	}
}
