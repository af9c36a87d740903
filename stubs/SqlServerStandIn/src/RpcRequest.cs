// Stand-in for SQL Server: reads an RPC request (sp_executesql with its parameters) and the
// TDS parameter values SqlClient sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
	/// <summary>
	/// Stand-in for SQL Server: one RPC request. Only sp_executesql (procedure id 10) is served.
	/// </summary>
	internal class RpcRequest
	{
		private const int ProcIdExecuteSql = 10;
		private readonly BinaryReader reader;
		private readonly int end;
		private string procName;
		private int procId = -1;

		public RpcRequest(byte[] message, int offset)
		{
			reader = new BinaryReader(new MemoryStream(message, offset, message.Length - offset), Encoding.Unicode);
			end = message.Length - offset;
		}

		public void Execute(SqliteBackend backend, TokenWriter reply)
		{
			int nameLength = reader.ReadUInt16();
			if (nameLength == 0xFFFF)
			{
				procId = reader.ReadUInt16();
			}
			else
			{
				procName = readChars(nameLength);
			}
			reader.ReadUInt16();
			// Any other procedure gets error 2812, which SQL Server raises only for a procedure
			// that does not exist.
			if (procId != ProcIdExecuteSql && !"sp_executesql".Equals(procName, StringComparison.OrdinalIgnoreCase))
			{
				reply.WriteError(2812, "The SQL Server stand-in runs only sp_executesql, not " + (procName ?? "procedure id " + procId) + ".");
				reply.WriteDone(TokenWriter.DoneError, 0, 0, TokenWriter.TokenDoneProc);
				return;
			}
			string statement = null;
			Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			int index = 0;
			try
			{
				while (reader.BaseStream.Position < end)
				{
					string name = readChars(reader.ReadByte());
					// The status byte is skipped, so output parameters are never sent back, as SQL
					// Server would send them.
					reader.ReadByte();
					object value = readValue();
					if (index == 0)
					{
						statement = (string)value;
					}
					else if (index > 1)
					{
						parameters[name] = value;
					}
					index++;
				}
			}
			catch (NotSupportedException exc)
			{
				reply.WriteError(50000, exc.Message);
				reply.WriteDone(TokenWriter.DoneError, 0, 0, TokenWriter.TokenDoneProc);
				return;
			}
			backend.Execute(statement, parameters, reply, true);
		}

		private string readChars(int count)
		{
			return Encoding.Unicode.GetString(reader.ReadBytes(count * 2));
		}

		/// <summary>
		/// Reads TYPE_INFO and the value that follows it, as a value SQLite can bind.
		/// </summary>
		private object readValue()
		{
			byte type = reader.ReadByte();
			switch (type)
			{
				case 0x1F: return null;
				case 0x30: return (long)reader.ReadByte();
				case 0x32: return (long)reader.ReadByte();
				case 0x34: return (long)reader.ReadInt16();
				case 0x38: return (long)reader.ReadInt32();
				case 0x7F: return reader.ReadInt64();
				case 0x3B: return (double)reader.ReadSingle();
				case 0x3E: return reader.ReadDouble();
				case 0x3A: return readDateTime(4);
				case 0x3D: return readDateTime(8);
				case 0x3C: return readMoney(8);
				case 0x7A: return readMoney(4);
				// INTN, BITN, FLTN, MONEYN, DATETIMN, GUID: a length byte in TYPE_INFO and before the value.
				case 0x26:
				case 0x68:
				case 0x6D:
				case 0x6E:
				case 0x6F:
				case 0x24:
					reader.ReadByte();
					return readByteLengthValue(type, reader.ReadByte());
				case 0x6A:
				case 0x6C:
					reader.ReadByte();
					reader.ReadByte();
					return readDecimal(reader.ReadByte(), reader.ReadByte());
				case 0x28:
					return readDate2('D', 0, reader.ReadByte());
				case 0x29:
				case 0x2A:
				case 0x2B:
					byte scale = reader.ReadByte();
					return readDate2(type == 0x29 ? 'T' : type == 0x2A ? 'S' : 'O', scale, reader.ReadByte());
				case 0xA5:
				case 0xAD:
				case 0xA7:
				case 0xAF:
				case 0xE7:
				case 0xEF:
					return readUShortLengthValue(type);
				case 0x22:
				case 0x23:
				case 0x63:
					reader.ReadInt32();
					if (type != 0x22)
					{
						reader.ReadBytes(5);
					}
					int length = reader.ReadInt32();
					return length == -1 ? null : toValue(type, reader.ReadBytes(length));
				default:
					throw new NotSupportedException("The SQL Server stand-in does not take parameters of TDS type 0x" + type.ToString("X2") + (type == 0xF3 ? " (table-valued parameter)" : "") + ".");
			}
		}

		private object readByteLengthValue(byte type, int length)
		{
			if (length == 0)
			{
				return null;
			}
			switch (type)
			{
				case 0x24: return new Guid(reader.ReadBytes(16)).ToString().ToUpperInvariant();
				case 0x6D: return length == 4 ? reader.ReadSingle() : reader.ReadDouble();
				case 0x6E: return readMoney(length);
				case 0x6F: return readDateTime(length);
				default:
					byte[] bytes = reader.ReadBytes(length);
					long result = 0;
					for (int i = length - 1; i >= 0; i--)
					{
						result = (result << 8) | bytes[i];
					}
					// Sign-extend INT2/INT4 values; INT1 and BIT are unsigned.
					if (length == 2) return (long)(short)result;
					if (length == 4) return (long)(int)result;
					return result;
			}
		}

		private object readUShortLengthValue(byte type)
		{
			int maxLength = reader.ReadUInt16();
			if (type != 0xA5 && type != 0xAD)
			{
				reader.ReadBytes(5);
			}
			if (maxLength != 0xFFFF)
			{
				int length = reader.ReadUInt16();
				return length == 0xFFFF ? null : toValue(type, reader.ReadBytes(length));
			}
			ulong total = reader.ReadUInt64();
			if (total == ulong.MaxValue)
			{
				return null;
			}
			MemoryStream data = new MemoryStream();
			for (int chunk = reader.ReadInt32(); chunk != 0; chunk = reader.ReadInt32())
			{
				data.Write(reader.ReadBytes(chunk), 0, chunk);
			}
			return toValue(type, data.ToArray());
		}

		/// <summary>
		/// NVARCHAR, NCHAR and NTEXT are UTF-16; VARCHAR, CHAR and TEXT use the Latin1 code page
		/// of the collation this stand-in announces; binary types stay bytes.
		/// </summary>
		private static object toValue(byte type, byte[] bytes)
		{
			switch (type)
			{
				case 0xE7:
				case 0xEF:
				case 0x63:
					return Encoding.Unicode.GetString(bytes);
				case 0xA7:
				case 0xAF:
				case 0x23:
					return Encoding.GetEncoding(1252).GetString(bytes);
				default:
					return bytes;
			}
		}

		private DateTime readDateTime(int length)
		{
			DateTime baseDate = new DateTime(1900, 1, 1);
			if (length == 4)
			{
				int days = reader.ReadUInt16();
				int minutes = reader.ReadUInt16();
				return baseDate.AddDays(days).AddMinutes(minutes);
			}
			int day = reader.ReadInt32();
			uint ticks = reader.ReadUInt32();
			return baseDate.AddDays(day).AddMilliseconds(Math.Round(ticks / 0.3));
		}

		private double readMoney(int length)
		{
			long value = length == 4 ? reader.ReadInt32() : ((long)reader.ReadInt32() << 32) | reader.ReadUInt32();
			return value / 10000.0;
		}

		private object readDecimal(byte scale, int length)
		{
			if (length == 0)
			{
				return null;
			}
			bool positive = reader.ReadByte() == 1;
			byte[] bytes = reader.ReadBytes(length - 1);
			decimal value = 0;
			for (int i = bytes.Length - 1; i >= 0; i--)
			{
				value = value * 256 + bytes[i];
			}
			for (int i = 0; i < scale; i++)
			{
				value /= 10;
			}
			// Decimals come back as double, so digits past about 15 are lost. SQL Server keeps up
			// to 38.
			return (double)(positive ? value : -value);
		}

		/// <summary>
		/// DATE ('D'), TIME ('T'), DATETIME2 ('S') and DATETIMEOFFSET ('O'): time in 10^-scale
		/// seconds, then days since 0001-01-01, then the offset in minutes (the value is UTC).
		/// </summary>
		private object readDate2(char kind, byte scale, int length)
		{
			if (length == 0)
			{
				return null;
			}
			long time = 0;
			if (kind != 'D')
			{
				byte[] timeBytes = reader.ReadBytes(length - (kind == 'T' ? 0 : 3) - (kind == 'O' ? 2 : 0));
				for (int i = timeBytes.Length - 1; i >= 0; i--)
				{
					time = (time << 8) | timeBytes[i];
				}
				for (int i = scale; i < 7; i++)
				{
					time *= 10;
				}
				if (kind == 'T')
				{
					return TimeSpan.FromTicks(time).ToString("c", CultureInfo.InvariantCulture);
				}
			}
			byte[] d = reader.ReadBytes(3);
			DateTime value = new DateTime(1, 1, 1).AddDays(d[0] | (d[1] << 8) | (d[2] << 16)).AddTicks(time);
			if (kind == 'O')
			{
				reader.ReadInt16();
			}
			return value;
		}
	}
}
