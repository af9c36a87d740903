using System;
using System.Collections.Generic;
using System.IO;

namespace gardelio.Data
{
	/// <summary>
	/// A table kept in a file, &lt;folder&gt;/&lt;name&gt;.odt: its columns, then its rows. The rows are
	/// cached in memory and written back on Flush, MakeReadOnlyShareable, ReplaceWith and
	/// Dispose; opening a table whose file exists reads its rows back unless overwrite is set.
	/// The file stays open with the access and sharing asked for, so a read-only table can't
	/// be changed and others can't write to it meanwhile. Every mode caches all rows, so the
	/// mode, memory priority and cache size change nothing here.
	/// </summary>
	public class OnDriveTable : VariableTable
	{
		public enum PrioritiesForMemory
		{
			None,
			Balanced,
			High
		}

		public enum StorageDataType
		{
			String,
			Integer,
			Double,
			DateTime,
			Boolean
		}

		private const string FileExtension = ".odt";
		private const int FormatVersion = 1;
		private readonly string fileName;
		private FileStream stream;
		private FileAccess access;
		private bool dirty;
		private bool disposed;

		public OnDriveTable(string folder, string name, FileAccess access, FileShare share, bool overwrite, bool createFolder,
			OperationModes mode, bool temporary, PrioritiesForMemory priority, int cacheSize = 0) : base(name)
		{
			folder = IO.IOHelper.NormalizePath(folder);
			if (createFolder && !Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			fileName = Path.Combine(folder, name + FileExtension);
			ToDeleteFilesAfterClosing = temporary;
			if (overwrite && File.Exists(fileName))
			{
				File.Delete(fileName);
			}
			open(access, share);
			if (stream.Length > 0)
			{
				read();
			}
			else if (access != FileAccess.Read)
			{
				dirty = true;
				Flush();
			}
		}

		/// <summary>
		/// The file the rows are kept in.
		/// </summary>
		public string FileName
		{
			get { return fileName; }
		}

		public bool ToDeleteFilesAfterClosing { get; set; }

		public static Type ToType(StorageDataType type)
		{
			switch (type)
			{
				case StorageDataType.Integer:
					return typeof(int);
				case StorageDataType.Double:
					return typeof(double);
				case StorageDataType.DateTime:
					return typeof(DateTime);
				case StorageDataType.Boolean:
					return typeof(bool);
				default:
					return typeof(string);
			}
		}

		private void open(FileAccess access, FileShare share)
		{
			if (stream != null)
			{
				stream.Dispose();
			}
			this.access = access;
			stream = new FileStream(fileName, access == FileAccess.Read ? FileMode.Open : FileMode.OpenOrCreate, access, share);
		}

		protected override void CheckWritable()
		{
			if (disposed || access == FileAccess.Read)
			{
				throw new InvalidOperationException("table " + Name + " is not writable");
			}
		}

		protected override void Changed()
		{
			dirty = true;
		}

		public void MakeWritable()
		{
			open(FileAccess.ReadWrite, FileShare.Read);
		}

		/// <summary>
		/// Writes the rows and reopens the file read-only, shared for reading.
		/// </summary>
		public void MakeReadOnlyShareable()
		{
			Flush();
			open(FileAccess.Read, FileShare.Read);
		}

		/// <summary>
		/// Takes the columns and rows of another table and writes them to this table's file,
		/// reopened with the given access and sharing.
		/// </summary>
		public void ReplaceWith(OnDriveTable other, FileAccess access, FileShare share, bool disposeOther)
		{
			// A table read again under this table's name holds the same file: it keeps it open
			// only for reading, so this table can write it.
			if (other.fileName == fileName)
			{
				other.open(FileAccess.Read, FileShare.ReadWrite);
			}
			open(FileAccess.ReadWrite, FileShare.Read);
			copyFrom(other);
			Flush();
			open(access, share);
			if (disposeOther)
			{
				other.Dispose();
			}
		}

		/// <summary>
		/// Writes the cached rows to the file when they changed since the last write.
		/// </summary>
		public void Flush()
		{
			if (!dirty || access == FileAccess.Read)
			{
				return;
			}
			stream.SetLength(0);
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(FormatVersion);
			writer.Write(columns.Count);
			for (int i = 0; i < columns.Count; i++)
			{
				writer.Write(columns[i]);
				writer.Write(columnTypes[i].FullName);
				writer.Write(columnNullable[i]);
			}
			writer.Write(rows.Count);
			foreach (object[] row in rows)
			{
				foreach (object value in row)
				{
					writeValue(writer, value);
				}
			}
			writer.Flush();
			stream.Flush();
			dirty = false;
		}

		private void read()
		{
			stream.Position = 0;
			BinaryReader reader = new BinaryReader(stream);
			if (reader.ReadInt32() != FormatVersion)
			{
				throw new InvalidDataException(fileName + " is not a table file");
			}
			int columnCount = reader.ReadInt32();
			for (int i = 0; i < columnCount; i++)
			{
				columns.Add(reader.ReadString());
				columnTypes.Add(Type.GetType(reader.ReadString()) ?? typeof(string));
				columnNullable.Add(reader.ReadBoolean());
			}
			int rowCount = reader.ReadInt32();
			for (int r = 0; r < rowCount; r++)
			{
				object[] row = new object[columnCount];
				for (int c = 0; c < columnCount; c++)
				{
					row[c] = readValue(reader);
				}
				rows.Add(row);
			}
			dirty = false;
		}

		// Each value is written after a one-byte tag naming its type.
		private static void writeValue(BinaryWriter writer, object value)
		{
			if (value == null || value is DBNull)
			{
				writer.Write((byte)0);
			}
			else if (value is int)
			{
				writer.Write((byte)1);
				writer.Write((int)value);
			}
			else if (value is long)
			{
				writer.Write((byte)2);
				writer.Write((long)value);
			}
			else if (value is double || value is float || value is decimal)
			{
				writer.Write((byte)3);
				writer.Write(Convert.ToDouble(value));
			}
			else if (value is bool)
			{
				writer.Write((byte)4);
				writer.Write((bool)value);
			}
			else if (value is DateTime)
			{
				writer.Write((byte)5);
				writer.Write(((DateTime)value).ToBinary());
			}
			else
			{
				writer.Write((byte)6);
				writer.Write(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		private static object readValue(BinaryReader reader)
		{
			switch (reader.ReadByte())
			{
				case 0:
					return null;
				case 1:
					return reader.ReadInt32();
				case 2:
					return reader.ReadInt64();
				case 3:
					return reader.ReadDouble();
				case 4:
					return reader.ReadBoolean();
				case 5:
					return DateTime.FromBinary(reader.ReadInt64());
				default:
					return reader.ReadString();
			}
		}

		/// <summary>
		/// Writes the rows and closes the file; deletes it when ToDeleteFilesAfterClosing.
		/// </summary>
		public override void Dispose()
		{
			if (disposed)
			{
				return;
			}
			if (!ToDeleteFilesAfterClosing)
			{
				Flush();
			}
			stream.Dispose();
			disposed = true;
			if (ToDeleteFilesAfterClosing && File.Exists(fileName))
			{
				File.Delete(fileName);
			}
		}
	}
}
