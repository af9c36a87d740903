/*
 * Reports column metadata for one SugarCRM table. handle stores the operation data, reads and
 * lowercases the requested table name, lists the connection's tables and passes them to
 * handleResults. That method queries the matching table's field URL over REST and maps each
 * returned field to a column type, size, precision and scale. Each column is written as operation
 * values on the shared _data and emitted with HandleResults before the next column overwrites
 * them, so handleResults relies on _data and _tableName being set by handle first.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	// Implements behavior for listing columns
	internal class SugarcrmListColumns : CoreOperationProcessorWithHandler, SugarcrmInterface
	{
		/// <summary>
		/// Numeric type codes written to the datatype and systemdatatype outputs; the boolean,
		/// date, datetime and double codes have the same values in SugarcrmQueryBuilder.
		/// </summary>
		private const int DataTypeLong = 1;
		private const int DataTypeBoolean = 3;
		private const int DataTypeDate = 5;
		private const int DataTypeDateTime = 6;
		private const int DataTypeDecimal = 7;
		private const int DataTypeDouble = 8;
		private const int DataTypeInteger = 11;
		private const int DataTypeNVarChar = 16;

		private WSOperationData _data = null;
		
		public string execute()
		{
			string result = "";
			return result;
		}	
		
		/*
		   First request - fetch arguments from WS operation data
		*/
		public void handle(WSOperationData data)
		{
			_data = data;
			
			_setUpService(_data);
			
			// Lowercased so that handleResults can match table names without regard to case.
			_tableName = _data.getOperationValue("tableName").ToLower();
			
			bool isBlankTableName = CoreUtils.IsNullOrWhiteSpace(_tableName);
			if (!isBlankTableName)
			{
				_serviceInfo.putExtraInfo("tablename", _tableName);
			}
			
			Connection conn = (Connection)data.getInteractionValue("connection");		
			TableInfo[] tables;
			try
			{
				tables = conn.GetTables("", "");
				handleResults(tables);
			}
			catch (Exception e)
			{
				// Every failure is rewrapped here with the original stack trace as text, including
				// the SugarcrmException raised inside handleResults.
				throw new SugarcrmException("", CommonUtils.GetStackTraceAsString(e));
			}
		}
		
		/*
		   Capitalizes the first character and every lowercase letter that follows an underscore.
		*/
		private string makePrettyPrint(string s)
		{
			char[] inputChars = s.ToCharArray();
			// Starting prev at '_' makes the first character count as following an underscore, so
			// "first_name" becomes "First_Name"; underscores stay, and only a-z are changed, by
			// subtracting 32 to reach the ASCII upper-case letter.
			char prev = '_';
			
			for(int i = 0;  i < inputChars.Length; i++)
			{
				char c = inputChars[i];
				
				bool isUpper = !(c < 'a' || c > 'z') && (prev == '_');
				if (isUpper)
				{
					c = ((char)(c - 32));
				}
				
				prev = (inputChars[i] = c);
			}

			string pretty = new string(inputChars);
			
			return pretty;
		}
		
		
		/*
		   Handle results
		*/
		void handleResults(TableInfo[] tables)
		{
			for(int i = 0;i<tables.Length;i++)
			{
				string table = tables[i].GetTableName();

				// Only a table whose name equals _tableName when case is ignored is described;
				// tables with a null name are skipped.
				bool isDesiredTable = table != null && table.ToLower().Equals(_tableName);
				if(isDesiredTable)
				{
					SugarcrmRESTQuery restQuery = new SugarcrmRESTQuery(_data);
					
					ArrayList<string> fields = new ArrayList<string>();
					
					FilterItem filterItem = new FilterItem();				
					fields.Add("/json/*");
					
					restQuery.setQuery(filterItem, fields, true);
					restQuery.setUrl(tables[i].GetExtraInfo("fields"));
					var restResult = restQuery.query();
					
					// A table that returns no fields is treated as an error, not as an empty
					// column list.
					if (restResult.size() < 1 )
					{
						throw new SugarcrmException("SugarCRMError", "Failed to get metadata for ["+ table+ "]");
					}
					
					foreach (var cinfo in restResult)
					{
						string columnName=CoreUtils.JSONUnescape(cinfo.get("name"));
						string dataType=CoreUtils.JSONUnescape(cinfo.get("datatype")).ToLower();
						string description=CoreUtils.JSONUnescape(cinfo.get("description"));
						// When these values are missing, a column defaults to not read-only and
						// nullable, and its size defaults to 255.
						bool isReadOnly=CoreUtils.ConvertObjectToBool(cinfo.get("isReadOnly"),false);
						bool isNullable=CoreUtils.ConvertObjectToBool(cinfo.get("isNullable"),true);
						int columnSize=CoreUtils.ConvertObjectToInt(cinfo.get("columnsize"),255);
						

						int prec = 0;
						int scale = 0;
						string relatedId = "";
						
						//datatype mapped from sugarcrm
						int systemDataType = DataTypeNVarChar;
						
						// team_name and email are checked by name first, so they get size 1000 and
						// stay NVarChar whatever their datatype says.
						if(columnName.ToLower().Equals("team_name"))
						{
							columnSize = 1000;					
						}
						else
						{
							if(columnName.ToLower().Equals("email"))
							{
								columnSize = 1000; 
							}
							else
							{
								if(dataType.Equals("bool"))
								{
									systemDataType = DataTypeBoolean;
								} 
								else if(dataType.Equals("currency"))
								{
									prec = columnSize = 18;
									scale = 2;
									systemDataType = DataTypeDouble;
								}
								else if(dataType.Equals("date"))
								{
									systemDataType = DataTypeDate;
								}
								else if(dataType.Equals("datetime"))
								{
									systemDataType = DataTypeDateTime;
								}
								else if(dataType.Equals("decimal"))
								{
									// For example, a "decimal" field leaves with precision 20,
									// scale 4, size 20 and type code 7.
									prec = columnSize = 20;
									scale = 4; 
									systemDataType = DataTypeDecimal;
								}
								else if(dataType.Equals("float"))
								{
									prec = columnSize = 18;
									scale = 18;
									systemDataType = DataTypeDouble;
								}
								else if(dataType.Equals("fullname"))
								{
									columnSize = 510;	
								}
								else if(dataType.Equals("int") || dataType.Equals("short"))
								{
									systemDataType = DataTypeInteger;
								}
								else if(dataType.Equals("text") || dataType.Equals("html") || dataType.Equals("longtext") || dataType.Equals("json") || dataType.Equals("function") || dataType.Equals("file"))
								{
									columnSize = 65535;
								}
								else if(dataType.Equals("long"))
								{
									systemDataType = DataTypeLong;
								}
								else if(dataType.Equals("relate"))
								{
		
									// The id_name of a relate field is stored as other:relatedId,
									// which SugarcrmQueryBuilder later uses to refuse filters on
									// that column.
									relatedId=cinfo.get("id_name");
									
								}
							}
						}
						
						_data.putOperationValue("columnname", makePrettyPrint(columnName));
						_data.putOperationValue("datatype", ConvertUtils.ConvertIntToString(systemDataType));
						_data.putOperationValue("systemdatatype", ConvertUtils.ConvertIntToString(systemDataType));
						// Only a column named id, in any case, is marked as the key.
						_data.putOperationValue("IsKey", columnName.ToLower().Equals("id") ? "true" : "false"); 
						// Concatenating a bool gives "True" or "False", with an upper-case first
						// letter.
						_data.putOperationValue("IsNullable", ""+isNullable);
						_data.putOperationValue("ColumnSize", ""+columnSize);
						_data.putOperationValue("NumericScale", ""+scale);
						_data.putOperationValue("NumericPrecision", ""+prec);
						_data.putOperationValue("IsReadOnly", ""+isReadOnly);
						_data.putOperationValue("Description", description);	
						_data.putOperationValue("other:relatedId", (relatedId != null) ? relatedId : "");
						

						/* We are loading column metadata for a specific table, namely the one we focused on in the above condition branch */
						_data.HandleResults();
						
					}
				}			
			}
		}

		private string _tableName = "";
	}
}
