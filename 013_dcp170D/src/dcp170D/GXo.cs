/*
 * Serves a fixed three-column table named mdbDefinedViews (Id, Name, Query) as a forward and
 * backward scrollable result set. The constructor turns the requested column list into positions
 * in allColumns, builds and caches metadata for that selection, then copies matching database
 * entries into in-memory rows. Each stored row keeps all three values, and GetValue maps an output
 * ordinal to a stored position through selectedColumns. The cursor starts before the first row at
 * -1.
 */
namespace dcp170D
{
	using System;
	using System.Runtime;
	using System.Data;
	using EvdeFen.Sql;
	
	internal class GXo : IResultSet
	{
		private NHv<NHv<Object>> rows = null;	// the real rows
		
		private EvdeFen.Sql.ColumnInfo[] metadata = null;
		private int[] selectedColumns = null;
		
		/// <summary>
		/// Builds one master column definition. If cH.o throws, the type name stays "UNKNOWN".
		/// </summary>
		private static EvdeFen.Sql.ColumnInfo CreateColumn(int ordinal, string name, int dataType)
		{
			string format = "[{0}][{1}]";
			string qualifiedName = Xz.Nz(format, new string[] {"mdbDefinedViews", name});
			string typeName = "UNKNOWN";
			try
			{
				typeName = cH.o(dataType, "");
			}
			catch (Exception)
			{
				// ignore
			}
			
			EvdeFen.Sql.ColumnInfo column = new EvdeFen.Sql.ColumnInfo(ordinal, qualifiedName, "EvdeFen", "Access", "mdbDefinedViews", "mdbDefinedViews", name, name, dataType, -1, 0, 0, typeName, true, true, false, true, true, false, false, "", "", null);
			return column;
		}
		
		//
		// Columns
		//
		public static int g = 0;
		/// <summary>
		/// g, H and R are the positions of Id, Name and Query in allColumns, and also in every row
		/// built by LoadRows.
		/// </summary>
		public static int H = 1;
		public static int R = 2;
		
		private static EvdeFen.Sql.ColumnInfo[] allColumns = new EvdeFen.Sql.ColumnInfo[]
		{
				CreateColumn(g, "Id", 11),
				CreateColumn(H, "Name", 16),
				CreateColumn(R, "Query", 16),
		};
		
		// Manage current row.
		private int currentRow = -(1);
		/// <summary>
		/// Looked up by column position in GetMetadata, one per column of allColumns.
		/// </summary>
		private static string[] descriptions = new string[]{"Uid", "Name of query", "Query sentence"};
		
		/// <summary>
		/// ResolveColumns must run before GetMetadata, because GetMetadata reads selectedColumns
		/// and caches its result in metadata.
		/// </summary>
		public GXo(GNN database, NNI<string[]> columns)
		{
			selectedColumns = ResolveColumns(columns);
			this.metadata = GetMetadata();
			
			LoadRows(database);
		}
		
		/// <summary>
		/// A "*" expands in place to all three positions and duplicates are kept. For example, the
		/// names Name, * give [1, 0, 1, 2]. An unknown name throws.
		/// </summary>
		private int[] ResolveColumns(NNI<string[]> columns)
		{
			NNI<int> indexes = new NNI<int>();
			
			string[] column;
			string name;
			int k;
			int index;
			int[] result;
			
			using (NHH<string[]> enumerator = columns.A())
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					name = column[0];
					if (name.Equals("*"))
					{
						for (k = 0; k < allColumns.Length; k++)
						{
							indexes.Add(k);
						}
					}
					else
					{
						index = FindColumn(name);
						if (index < 0 || index >= allColumns.Length)
						{
							throw new Exception("Column '" + name + "' not found in table 'mdbDefinedViews'");
						}
						
						indexes.Add(index);
					}
				}
			}
			
			result = indexes.X();
			
			return result;
		}
		
		/// <summary>
		/// Returns the first position whose name matches under NHk.X, or -1 when none does.
		/// </summary>
		private int FindColumn(string name)
		{
			int index = 0;
			
			foreach (EvdeFen.Sql.ColumnInfo column in allColumns)
			{
				if (NHk.X(name, column.GetColumnName()))
				{
					return index;
				}
				
				index++;
			}
			
			return -(1);
		}
		
		/// <summary>
		/// Skips entries whose cZ() is not GAc.k or whose dj() is true. Every kept row holds all
		/// three values whatever columns were selected.
		/// </summary>
		private void LoadRows(GNN database)
		{
			rows = new NHv<NHv<Object>>();
			
			NNI<GcM> entries = database.ae();
			GcM entry;
			NHv<Object> row;
			
			using (NHH<GcM> enumerator = entries.A())
			{
				while (enumerator.MoveNext())
				{
					entry = enumerator.Current;
					if (!entry.cZ().Equals(GAc.k) || entry.dj())
					{
						continue;
					}
					
					row = new NHv<Object>();
					row.Add(entry.dK());
					row.Add(entry.cl());
					row.Add(entry.dV());
					rows.Add(row);
				}
			}
		}
		
		// Check current row value range.
		private bool IsOnRow()
		{
			bool result = currentRow >= 0 && currentRow < rows.R();
			
			return result;
		}
		
		/// <summary>
		/// Stops at -1. Stepping back from row 0 lands on -1 and returns false.
		/// </summary>
		public bool Previous()
		{
			bool result;
			
			if (currentRow >= 0)
			{
				currentRow--;
			}
			
			result = IsOnRow();
			
			return result;
		}
		
		/// <summary>
		/// Stops one past the last row. With two rows, successive calls go to 0 (true), then 1
		/// (true), then 2 (false), and stay at 2.
		/// </summary>
		public bool Next()
		{
			bool result;
			
			if (currentRow < rows.R())
			{
				currentRow++;
			}
			
			result = IsOnRow();
			
			return result;
		}
		
		/// <summary>
		/// Only -1 moves the cursor. Any other value leaves it in place and just reports whether it
		/// is on a row.
		/// </summary>
		public bool Absolute(int row)
		{
			bool result;
			
			if (row == -(1))
			{
				currentRow = -(1);
			}
			
			result = IsOnRow();
			
			return result;
		}
		
		public void Close()
		{
		}
		
		/// <summary>
		/// Ordinals follow the output order, while the type and description are looked up by the
		/// source position in allColumns.
		/// </summary>
		public ColumnInfo[] GetMetadata()
		{
			if (metadata != null)
			{
				return metadata;
			}

			string catalog = "EvdeFen";
			string schema = "Access";
			string table = "mdbDefinedViews";
			int columnSize = -(1);
			int precision = -(1);
			int scale = 0;
			bool isDbGenerated = false;
			bool isOwnedByDB = false;
			bool isHidden = false;
			bool isNullable = false;
			bool isReadonly = true;
			bool isKey = false;
			bool isAutoIncrement = false;
			string reference = null;

			EvdeFen.Sql.ColumnInfo[] result = new EvdeFen.Sql.ColumnInfo[selectedColumns.Length];
			
			for (int ordinal = 0; ordinal < selectedColumns.Length; ordinal++)
			{
				int index = selectedColumns[ordinal];
				EvdeFen.Sql.ColumnInfo source = allColumns[index];

				string columnName = source.GetColumnName();
				string qualifiedName = Xz.Nz("[{0}][{1}]", new string[]{table, columnName});
				int dataType = source.GetDataType();
				string dataTypeName = source.GetDataTypeName();
				string description = descriptions[index];

				result[ordinal] = new EvdeFen.Sql.ColumnInfo(ordinal, qualifiedName, catalog, schema, table, table, columnName, columnName, dataType, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, null);
			}
			
			metadata = result;
			
			return metadata;
		}
		
		public Object GetValue(int index)
		{
			Object value;
			
			// An out-of-range index returns null instead of throwing.
			if (index < 0 || index >= selectedColumns.Length)
			{
				value = null;
			}
			else
			{
				// Metadata is indexed by the output ordinal, like the values.
				value = GetValue(index, GetMetadata()[index].GetDataType());
			}
			
			return value;
		}
		
		public Object GetValue(int index, int returnType)
		{
			NHv<Object> row;
			Object value;
			
			// Off a row, or with a bad index, this returns a boxed false, and returnType is not
			// used.
			if (currentRow < 0 || currentRow >= rows.R())
			{
				value = false;
			}
			else
			{
				if (index < 0 || index >= selectedColumns.Length)
				{
					value = false;
				}
				else
				{
					row = rows.v(currentRow);
					// With selection [2, 0], index 0 reads stored element 2, the Query value.
					value = row.v(selectedColumns[index]);
				} 
			}
			
			return value;
		}
		
		public int GetColumnCount()
		{
			int count = selectedColumns.Length;
			
			return count;
		}
		
		/// <summary>
		/// Reports the total number of loaded rows, not a count of changes.
		/// </summary>
		public int GetRowsAffected()
		{
			int count = rows.R();
			
			return count;
		}
		
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}
	}
}
