using System;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	// The fields of a module (from LISTCOLUMNS), by position or by name (ignoring case).
	internal class SugarcrmModuleInfo
	{
		/// <summary>
		/// Indexes are not checked; one outside 0..count-1 throws IndexOutOfRangeException.
		/// </summary>
		private ColumnInfo[] _columns;

		public SugarcrmModuleInfo(ColumnInfo[] columns)
		{
			_columns = columns;
		}

		public int getColumnCount()
		{
			return _columns.Length;
		}

		public string getFieldNameForColumn(int index)
		{
			return _columns[index].GetColumnName();
		}

		public int getFieldTypeForColumn(int index)
		{
			return _columns[index].GetDataType();
		}

		public string getFieldColumnExtraInfo(int index, string key)
		{
			return _columns[index].GetExtraInfo(key);
		}

		// The field of that name, or null.
		public ColumnInfo getFieldForName(string name)
		{
			// Linear search in field order. If two names differ only in case, the first one wins.
			foreach (ColumnInfo column in _columns)
			{
				if (string.Equals(column.GetColumnName(), name, StringComparison.OrdinalIgnoreCase))
				{
					return column;
				}
			}
			return null;
		}
	}
}
