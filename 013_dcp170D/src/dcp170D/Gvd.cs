namespace dcp170D
{
	using System;
	using System.Runtime;
	using System.Data;
	using EvdeFen.Sql;
	
	//
	// An implementation of IResultSet which normalizes results. Each column's metadata is:
	// CatalogName = the target catalog's name 
	// SchemaName = the target schema's name
	// TableName = the target table's name
	// TableAlias = the same with TableName
	// ColumnName = the column's alias
	// ColumnAlias = the column's alias
	// 
	// If a ColumnAlias is duplicated, numbering is automatically applied.
	//
	internal sealed class Gvd : IResultSet
	{
		private EvdeFen.Sql.IResultSet inner;
		private string tableName;
		
		private EvdeFen.Sql.ColumnInfo[] metadata;
		
		public Gvd(string tableName, EvdeFen.Sql.IResultSet inner)
		{
			this.tableName = tableName;
			this.inner = inner;
		}
		
		// 
		// <summary>
		// move the cursor to a previous row
		// </summary>
		// <returns> true if the move was successful, false otherwise </returns>
		// 
		public bool Previous()
		{
			bool result = inner.Previous();
			
			return result;
		}
		
		// 
		// <summary>
		// move the cursor to a next row
		// </summary>
		// <returns> true if the move was successful, false otherwise </returns>
		// 
		public bool Next()
		{
			bool result = inner.Next();
			
			return result;
		}
		
		// 
		// <summary>
		// move the cursor to an specified row
		// </summary>
		// <param name="row"> rows to move from a start point </param>
		// <returns> true if the move was successful, false otherwise </returns>
		// 
		public bool Absolute(int row)
		{
			bool result = inner.Absolute(row);
			
			return result;
		}
		
		// 
		// <summary>
		// close this result set
		// </summary>
		// 
		public void Close()
		{
			inner.Close();
		}
		
		// 
		// <summary>
		// Get metadata
		// </summary>
		// <returns> metadata </returns>
		// 
		public ColumnInfo[] GetMetadata()
		{
			if (metadata != null)
			{
				return metadata;
			}
			
			// Rewrites the wrapped set's array in place, so the wrapped set's own cached metadata
			// is changed as well.
			metadata = inner.GetMetadata();
			NGN<string, string> aliases = new NGN<string, string>();
			int suffix = 1;
			
			for (int index = 0; index < metadata.Length; index++)
			{
				EvdeFen.Sql.ColumnInfo column = metadata[index];
				string catalog = column.GetCatalogName();
				string schema = column.GetSchemaName();
				string table = tableName;
				string tableAlias = table;
				string alias = column.GetColumnAlias();
				// Duplicates are detected by table alias plus alias, compared case-insensitively.
				string key = column.GetTableAlias() + "." + alias;
				key = key.ToLower();
				
				if (aliases.ContainsKey(key))
				{
					// A single counter is shared by all duplicates. For example, columns a, a, b,
					// b become a, a1, b, b2.
					alias = alias + (suffix++);
				}
				
				// The key is stored under the original alias, so a renamed column cannot collide
				// with a later exact match.
				aliases.H(key, column.GetColumnName());
				
				string qualifiedName = Xz.Nz("[{0}][{1}]", new string[]{table, alias});
				bool isOwnedByDB = column.GetIsOwnedByDB();
				bool isHidden = column.GetIsHidden();
				bool isNullable = column.GetIsNullable();
				bool isKey = column.GetIsKey();
				string description = column.GetDescription();
				string reference = column.GetReference();
				int dataType = column.GetDataType();
				int columnSize = column.GetColumnSize();
				int precision = column.GetPrecision();
				int scale = column.GetScale();
				string dataTypeName = column.GetDataTypeName();
				bool isDbGenerated = column.GetIsDbGenerated();
				bool isReadonly = column.GetIsReadonly();
				bool isAutoIncrement = column.GetIsAutoIncrement();
				metadata[index] = new EvdeFen.Sql.ColumnInfo(index, qualifiedName, catalog, schema, table, tableAlias, alias, alias, dataType, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, column.GetExtraInfo());
			}
			
			return metadata;
		}
		
		// 
		// <summary>
		// Get the value of a column in the current row as an <code>Object</code>.
		// </summary>
		// <param name="index"> the first column is 0, the second is 1, ... </param>
		// <returns> the column value </returns>
		// 
		public Object GetValue(int index)
		{
			Object value = inner.GetValue(index);
			
			return value;
		}
		
		// 
		// <summary>
		// Get the value of an index column in the current row,
		// converted to the return type.
		// </summary>
		// <param name="index"> column index </param>
		// <param name="returnType"> The target return type. </param>
		// <returns> the column value </returns>
		// 
		public Object GetValue(int index, int returnType)
		{
			Object value = inner.GetValue(index, returnType);
			
			return value;
		}
		
		// 
		// <summary>
		// Get the number of data columns in every row
		// </summary>
		// <returns> the number of columns </returns>
		// 
		public int GetColumnCount()
		{
			int count = inner.GetColumnCount();
			
			return count;
		}
		
		// 
		// <summary>
		// Get the number of rows the fetcher has.
		// </summary>
		// <returns> The number of rows the fetcher has. </returns>
		// 
		public int GetRowsAffected()
		{
			int count = inner.GetRowsAffected();
			
			return count;
		}
		
		// 
		// <summary>
		// Passes the paging information manager on to the wrapped result set.
		// </summary>
		// <param name="watcher"> the paging information manager </param>
		// 
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
			inner.AddNextPageWatcher(watcher);
		}
	}
}
