using System;
using System.Collections.Generic;

namespace gardelio.Data
{
	/// <summary>
	/// Read access to a table by row and column.
	/// </summary>
	public interface ITable2CoordsMapper
	{
		int RecordCount { get; }
		int ColumnCount { get; }
		object GetData(int row, int col);
		string[] GetColumnNames();
	}

	public enum OperationModes
	{
		None,
		OnDriveFullCaching
	}

	/// <summary>
	/// A table of named columns whose rows grow as cells are set: SetData on a row past the last
	/// one adds the rows up to it. Values are kept as they are given.
	/// </summary>
	public abstract class VariableTable : ITable2CoordsMapper, IDisposable
	{
		/// <summary>
		/// The four lists stay in step: column i's name, type and nullability, with each row
		/// holding one cell per column.
		/// </summary>
		protected List<string> columns = new List<string>();
		protected List<Type> columnTypes = new List<Type>();
		protected List<bool> columnNullable = new List<bool>();
		protected List<object[]> rows = new List<object[]>();

		protected VariableTable(string name)
		{
			Name = name;
		}

		public string Name { get; protected set; }

		public int RecordCount
		{
			get { return rows.Count; }
		}

		public int ColumnCount
		{
			get { return columns.Count; }
		}

		/// <summary>
		/// Adds a column; a column that is not nullable stores its type's empty value for null.
		/// </summary>
		public void AddField(string name, Type type, bool nullable)
		{
			CheckWritable();
			columns.Add(name);
			columnTypes.Add(type);
			columnNullable.Add(nullable);
			// Existing rows get the new column's empty value, keeping every row as wide as
			// columns.
			for (int i = 0; i < rows.Count; i++)
			{
				object[] row = rows[i];
				Array.Resize(ref row, columns.Count);
				row[columns.Count - 1] = emptyValue(columns.Count - 1);
				rows[i] = row;
			}
			Changed();
		}

		public void AddField(string name, OnDriveTable.StorageDataType type)
		{
			AddField(name, OnDriveTable.ToType(type), true);
		}

		public void AddFields(string[] names)
		{
			foreach (string name in names)
			{
				AddField(name, typeof(string), true);
			}
		}

		public string GetColumnName(int col)
		{
			return columns[col];
		}

		public string[] GetColumnNames()
		{
			return columns.ToArray();
		}

		public Type GetColumnType(int col)
		{
			return columnTypes[col];
		}

		/// <summary>
		/// The column of that name, compared without case, or -1.
		/// </summary>
		public int GetColumnIndex(string name)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				// When two names differ only in case, the first one wins.
				if (string.Equals(columns[i], name, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		private int columnOf(string fieldName)
		{
			int col = GetColumnIndex(fieldName);
			if (col < 0)
			{
				throw new ArgumentException("no field " + fieldName + " in table " + Name);
			}
			return col;
		}

		public object GetData(int row, int col)
		{
			return rows[row][col];
		}

		public object GetData(int row, string fieldName)
		{
			return GetData(row, columnOf(fieldName));
		}

		public void SetData(object value, int row, int col)
		{
			CheckWritable();
			// Only the column is checked. A negative row throws from the list indexer.
			if (col < 0 || col >= columns.Count)
			{
				throw new ArgumentOutOfRangeException("col");
			}
			// Example: with 3 rows, setting row 5 adds rows 3, 4 and 5, each filled with empty
			// values.
			while (rows.Count <= row)
			{
				object[] added = new object[columns.Count];
				for (int c = 0; c < added.Length; c++)
				{
					added[c] = emptyValue(c);
				}
				rows.Add(added);
			}
			// Null becomes the column's empty value. Other values are stored without conversion to
			// the column type.
			rows[row][col] = value ?? emptyValue(col);
			Changed();
		}

		public void SetData(object value, int row, string fieldName)
		{
			SetData(value, row, columnOf(fieldName));
		}

		/// <summary>
		/// Removes every row, and the columns too unless keepFields.
		/// </summary>
		public void Clear(bool keepFields)
		{
			CheckWritable();
			rows.Clear();
			if (!keepFields)
			{
				columns.Clear();
				columnTypes.Clear();
				columnNullable.Clear();
			}
			Changed();
		}

		/// <summary>
		/// Orders the rows by the comparator; rows it finds equal keep their order.
		/// </summary>
		public void Sort(RowsComparator comparator)
		{
			// Row numbers are sorted rather than rows, because the comparator reads the
			// still-unchanged rows by index.
			List<int> order = new List<int>();
			for (int i = 0; i < rows.Count; i++)
			{
				order.Add(i);
			}
			order.Sort((a, b) =>
			{
				int result = comparator.Compare(a, b);
				// Breaking ties by original index makes the sort stable, which List.Sort alone is
				// not.
				return result != 0 ? result : a.CompareTo(b);
			});
			List<object[]> sorted = new List<object[]>();
			foreach (int i in order)
			{
				sorted.Add(rows[i]);
			}
			// No CheckWritable call here. On a read-only on-drive table, Flush never writes the
			// new order.
			rows = sorted;
			Changed();
		}

		/// <summary>
		/// Takes the columns and rows of another table (copies of the rows).
		/// </summary>
		protected void copyFrom(VariableTable other)
		{
			columns = new List<string>(other.columns);
			columnTypes = new List<Type>(other.columnTypes);
			columnNullable = new List<bool>(other.columnNullable);
			rows = new List<object[]>();
			foreach (object[] row in other.rows)
			{
				// Rows are cloned so that later edits of either table don't reach the other. The
				// cell values themselves are shared.
				rows.Add((object[])row.Clone());
			}
			Changed();
		}

		// Null, or for a column that is not nullable its type's empty value.
		private object emptyValue(int col)
		{
			if (columnNullable[col])
			{
				return null;
			}
			// Example: a non-nullable int column gives 0, a string column gives "", and other
			// reference types give null.
			return columnTypes[col] == typeof(string) ? "" : (columnTypes[col].IsValueType ? Activator.CreateInstance(columnTypes[col]) : null);
		}

		protected virtual void CheckWritable()
		{
		}

		protected virtual void Changed()
		{
		}

		public virtual void Dispose()
		{
		}
	}

	/// <summary>
	/// A table kept in memory only; nothing of it is written, so there is nothing to delete.
	/// </summary>
	public class InMemoryTable : VariableTable
	{
		private readonly bool readOnly;

		public InMemoryTable(string name, bool readOnly, bool temporary) : base(name)
		{
			this.readOnly = readOnly;
		}

		protected override void CheckWritable()
		{
			if (readOnly)
			{
				throw new InvalidOperationException("table " + Name + " is read-only");
			}
		}
	}

	public abstract class RowsComparator
	{
		/// <summary>
		/// Takes row numbers and returns negative, zero or positive, like IComparer.
		/// </summary>
		public abstract int Compare(int rowA, int rowB);
	}

	/// <summary>
	/// Orders final results by group number (column 1), then data source (column 3), then the
	/// record's row in its source (column 5).
	/// </summary>
	public class FinalResultRowsComparator : RowsComparator
	{
		private readonly VariableTable table;

		public FinalResultRowsComparator(VariableTable table)
		{
			this.table = table;
		}

		public override int Compare(int rowA, int rowB)
		{
			foreach (int col in new[] { 1, 3, 5 })
			{
				// Each column is read as an int, with a null converting to 0.
				int result = Convert.ToInt32(table.GetData(rowA, col)).CompareTo(Convert.ToInt32(table.GetData(rowB, col)));
				if (result != 0)
				{
					return result;
				}
			}
			return 0;
		}
	}
}
