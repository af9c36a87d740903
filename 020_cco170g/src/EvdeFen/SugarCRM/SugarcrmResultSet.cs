using System;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	// The rows of a SugarCRM operation, read by the result's columns (names ignore case).
	internal class SugarcrmResultSet : IResultSet
	{
		private ColumnInfo[] _columns;
		private ArrayList<HashMap<string, string>> _rows;
		private int _rowsAffected;
		/// <summary>
		/// -1 is before the first row and Count is after the last. GetValue needs a position
		/// between them.
		/// </summary>
		private int _position = -1;

		public SugarcrmResultSet(ColumnInfo[] columns, ArrayList<HashMap<string, string>> rows, int rowsAffected)
		{
			_columns = columns;
			_rows = rows;
			_rowsAffected = rowsAffected;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}

		public bool Previous()
		{
			return Absolute(_position - 1);
		}

		public bool Next()
		{
			return Absolute(_position + 1);
		}

		public bool Absolute(int row)
		{
			// Clamped: with 3 rows, Absolute(7) sets 3 and returns false, and Previous then
			// reaches row 2.
			_position = Math.Max(-1, Math.Min(row, _rows.Count));
			return _position >= 0 && _position < _rows.Count;
		}

		public void Close()
		{
			// After Close, Next keeps returning false.
			_position = _rows.Count;
		}

		public ColumnInfo[] GetMetadata()
		{
			return _columns;
		}

		public object GetValue(int columnIndex)
		{
			string name = _columns[columnIndex].GetColumnName();
			// Searched ignoring case, because row maps may be case-sensitive. A missing field
			// reads as null.
			foreach (var value in _rows[_position])
			{
				if (string.Equals(value.Key, name, StringComparison.OrdinalIgnoreCase))
				{
					return value.Value;
				}
			}
			return null;
		}

		public object GetValue(int columnIndex, int sqlType)
		{
			return GetValue(columnIndex);
		}

		public int GetColumnCount()
		{
			return _columns.Length;
		}

		public int GetRowsAffected()
		{
			return _rowsAffected;
		}
	}
}
