// Stand-in for SQL Server: writes the TDS reply tokens (ENVCHANGE, COLMETADATA, ROW, DONE,
// ERROR, RETURNSTATUS) into one reply message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>
	/// Stand-in for SQL Server: the column kinds a reply can carry and their TDS types.
	/// </summary>
	internal enum ColumnKind
	{
		Int32,
		Int64,
		Double,
		Bit,
		DateTime,
		Binary,
		String
	}

	/// <summary>
	/// Stand-in for SQL Server: builds a reply token stream.
	/// </summary>
	internal class TokenWriter
	{
		public const int DoneFinal = 0x0000;
		public const int DoneMore = 0x0001;
		public const int DoneError = 0x0002;
		public const int DoneCount = 0x0010;
		public const int DoneAttention = 0x0020;
		public const int CmdSelect = 0xC1;
		public const int CmdInsert = 0xC3;
		private const byte TokenDone = 0xFD;
		public const byte TokenDoneProc = 0xFE;
		public const byte TokenDoneInProc = 0xFF;
		private const int MaxNVarCharChars = 4000;

		/// <summary>
		/// Latin1_General, case-insensitive (LCID 0x0409, sort id 52).
		/// </summary>
		public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

		private readonly MemoryStream buffer = new MemoryStream();

		public byte[] ToArray()
		{
			return buffer.ToArray();
		}

		public void WriteByte(byte value)
		{
			buffer.WriteByte(value);
		}

		public void WriteBytes(byte[] value)
		{
			buffer.Write(value, 0, value.Length);
		}

		public void WriteUInt16(int value)
		{
			WriteBytes(BitConverter.GetBytes((ushort)value));
		}

		public void WriteUInt16BigEndian(int value)
		{
			WriteByte((byte)(value >> 8));
			WriteByte((byte)value);
		}

		public void WriteBVarChar(string value)
		{
			WriteByte((byte)value.Length);
			WriteBytes(Encoding.Unicode.GetBytes(value));
		}

		public void WriteEnvChange(byte type, string newValue, string oldValue)
		{
			WriteByte(0xE3);
			WriteUInt16(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
			WriteByte(type);
			WriteBVarChar(newValue);
			WriteBVarChar(oldValue);
		}

		public void WriteEnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
		{
			WriteByte(0xE3);
			WriteUInt16(1 + 1 + newValue.Length + 1 + oldValue.Length);
			WriteByte(type);
			WriteByte((byte)newValue.Length);
			WriteBytes(newValue);
			WriteByte((byte)oldValue.Length);
			WriteBytes(oldValue);
		}

		public void WriteDone(int status, int curCmd, long rowCount, byte token = TokenDone)
		{
			WriteByte(token);
			WriteUInt16(status);
			WriteUInt16(curCmd);
			WriteBytes(BitConverter.GetBytes(rowCount));
		}

		public void WriteReturnStatus(int value)
		{
			WriteByte(0x79);
			WriteBytes(BitConverter.GetBytes(value));
		}

		/// <summary>
		/// Severity 16 and above makes SqlClient throw a SqlException.
		/// </summary>
		public void WriteError(int number, string message, byte severity = 16)
		{
			string server = "SqlServerStandIn";
			WriteByte(0xAA);
			WriteUInt16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
			WriteBytes(BitConverter.GetBytes(number));
			WriteByte(1);
			WriteByte(severity);
			WriteUInt16(message.Length);
			WriteBytes(Encoding.Unicode.GetBytes(message));
			WriteBVarChar(server);
			WriteBVarChar("");
			// The line number is always 1, where SQL Server gives the line of the failing
			// statement.
			WriteBytes(BitConverter.GetBytes(1));
		}

		/// <summary>
		/// Strings longer than 4000 characters make their column nvarchar(max).
		/// </summary>
		public void WriteColumnMetadata(string[] names, ColumnKind[] kinds, List<object[]> rows)
		{
			WriteByte(0x81);
			WriteUInt16(names.Length);
			for (int i = 0; i < names.Length; i++)
			{
				WriteBytes(BitConverter.GetBytes(0));
				// Every column is flagged nullable whatever its schema, unlike SQL Server, which
				// reports each column's own nullability.
				WriteUInt16(0x0001 | 0x0008);
				switch (kinds[i])
				{
					case ColumnKind.Int32:
						WriteByte(0x26);
						WriteByte(4);
						break;
					case ColumnKind.Int64:
						WriteByte(0x26);
						WriteByte(8);
						break;
					case ColumnKind.Double:
						WriteByte(0x6D);
						WriteByte(8);
						break;
					case ColumnKind.Bit:
						WriteByte(0x68);
						WriteByte(1);
						break;
					case ColumnKind.DateTime:
						WriteByte(0x6F);
						WriteByte(8);
						break;
					case ColumnKind.Binary:
						WriteByte(0xA5);
						// Binary columns are always varbinary(max), whereas SQL Server sends the
						// column's declared length.
						WriteUInt16(0xFFFF);
						break;
					default:
						WriteByte(0xE7);
						WriteUInt16(isMax(rows, i) ? 0xFFFF : MaxNVarCharChars * 2);
						WriteBytes(Collation);
						break;
				}
				WriteBVarChar(names[i]);
			}
		}

		private static bool isMax(List<object[]> rows, int column)
		{
			foreach (object[] row in rows)
			{
				string value = row[column] as string;
				if (value != null && value.Length > MaxNVarCharChars)
				{
					return true;
				}
			}
			return false;
		}

		public void WriteRow(object[] values, ColumnKind[] kinds, bool[] maxColumns)
		{
			WriteByte(0xD1);
			for (int i = 0; i < values.Length; i++)
			{
				object value = values[i];
				bool isNull = value == null || value is DBNull;
				switch (kinds[i])
				{
					case ColumnKind.Int32:
						writeFixed(isNull ? null : BitConverter.GetBytes(Convert.ToInt32(value)));
						break;
					case ColumnKind.Int64:
						writeFixed(isNull ? null : BitConverter.GetBytes(Convert.ToInt64(value)));
						break;
					case ColumnKind.Double:
						writeFixed(isNull ? null : BitConverter.GetBytes(Convert.ToDouble(value)));
						break;
					case ColumnKind.Bit:
						writeFixed(isNull ? null : new byte[] { (byte)(Convert.ToInt64(value) != 0 ? 1 : 0) });
						break;
					case ColumnKind.DateTime:
						writeFixed(isNull ? null : dateTimeBytes(ValueConverter.ToDateTime(value)));
						break;
					case ColumnKind.Binary:
						writePlp(isNull ? null : (byte[])value);
						break;
					default:
						byte[] text = isNull ? null : Encoding.Unicode.GetBytes(ValueConverter.ToText(value));
						if (maxColumns[i])
						{
							writePlp(text);
						}
						else
						{
							WriteUInt16(text == null ? 0xFFFF : text.Length);
							if (text != null)
							{
								WriteBytes(text);
							}
						}
						break;
				}
			}
		}

		public static bool[] MaxColumns(List<object[]> rows, ColumnKind[] kinds)
		{
			bool[] result = new bool[kinds.Length];
			for (int i = 0; i < kinds.Length; i++)
			{
				result[i] = kinds[i] == ColumnKind.String && isMax(rows, i);
			}
			return result;
		}

		private void writeFixed(byte[] value)
		{
			WriteByte((byte)(value == null ? 0 : value.Length));
			if (value != null)
			{
				WriteBytes(value);
			}
		}

		private void writePlp(byte[] value)
		{
			if (value == null)
			{
				WriteBytes(BitConverter.GetBytes(ulong.MaxValue));
				return;
			}
			WriteBytes(BitConverter.GetBytes((ulong)value.Length));
			if (value.Length > 0)
			{
				WriteBytes(BitConverter.GetBytes(value.Length));
				WriteBytes(value);
			}
			WriteBytes(BitConverter.GetBytes(0));
		}

		/// <summary>
		/// DATETIME: days since 1900-01-01, then the time of day in 1/300 seconds.
		/// </summary>
		private static byte[] dateTimeBytes(DateTime value)
		{
			DateTime baseDate = new DateTime(1900, 1, 1);
			int days = (value.Date - baseDate).Days;
			uint ticks = (uint)Math.Round(value.TimeOfDay.TotalMilliseconds * 0.3);
			byte[] result = new byte[8];
			Buffer.BlockCopy(BitConverter.GetBytes(days), 0, result, 0, 4);
			Buffer.BlockCopy(BitConverter.GetBytes(ticks), 0, result, 4, 4);
			return result;
		}
	}
}
