namespace dcp170D
{
	using System;
	using System.Runtime;
	using EvdeFen.Sql;

	// 
	// <summary>
	// ResultSet implementation of .MDB file.
	// </summary>
	// 
	internal sealed class GXz : IResultSet
	{
		/// <summary>
		/// Pseudo-column name that returns the whole current row object instead of a field value;
		/// it bypasses table lookup.
		/// </summary>
		internal static string G = "_!row!_";
		private GNQ table;
		private Gdk cursor;
		private EvdeFen.Sql.ColumnInfo[] metadata;
		private GNs currentRow;
		private string[] columnNames;
		private Gdo position;
		private TB converter;
		
		// 
		// <summary>
		// Query constructor.
		// </summary>
		// <param name="table"> the table </param>
		// <param name="columns"> SQL columns </param>
		// <param name="converter"> value converter </param>
		// 
		public GXz(GNQ table, NNI<string[]> columns, TB converter)
		{
			this.converter = converter;
			// Resolution runs before the cursor is made; an unknown column throws and no cursor is
			// created.
			ResolveColumns(table, columns);
			cursor = table.mV().C();
		}
		
		private void ResolveColumns(GNQ table, NNI<string[]> columns)
		{
			NNI<string> names = new NNI<string>();
			
			string[] column;
			string name;
			GdQ field, namedField;
			
			using (NHH<string[]> enumerator = columns.A())
			{
				while (enumerator.MoveNext())
				{
					column = enumerator.Current;
					name = column[0];
					if (name.Equals("*"))
					{
						using (NHH<GdQ> fields = table.Gy().A())
						{
							while (fields.MoveNext())
							{
								field = fields.Current;
								// Fields that map to SQL type 13 and are exactly of kind GNX.S are
								// left out of the column list.
								if (E(field.Fj()) == 13)
								{
									if (field.Fj().Equals(GNX.S))
									{
										continue;
									}
								}
								
								names.Add(field.bd());
							}
						}
					}
					else
					{
						// The row pseudo-column is accepted by name without a table lookup.
						if (NHk.X(name, G))
						{
							names.Add(name);
							continue;
						}
						
						// Looked up by the requested name, but the name stored is the field's own,
						// from bd().
						namedField = table.Vx(name, false);
						if (namedField == null)
						{
							throw new Exception("Column '" + name + "' does not exist in the table '" + table.Gt() + "'");
						}
						
						if (E(namedField.Fj()) == 13)
						{
							if (namedField.Fj().Equals(GNX.S))
							{
								continue;
							}
						}
						names.Add(namedField.bd());
					}
				}
			}
			
			// Set only after every column is resolved; a non-null table marks the set as open.
			this.table = table;
			columnNames = names.X();
		}
		
		// 
		// <summary>
		// Moves to the previous row. Backward movement is not supported.
		// </summary>
		// <returns>always false</returns>
		// 
		public bool Previous()
		{
			bool result;
			
			if (this.table == null)
			{
				result = false;
			}
			else
			{
				result = false;
			}

			return result;
		}
		
		// 
		// <summary>
		// Moves to the next row.
		// </summary>
		// <returns>true if a new row was read, false if not.</returns>
		// 
		public bool Next()
		{
			bool result;
			
			if (this.table == null)
			{
				result = false;
			}
			else
			{
				// The cursor is repositioned to the saved position before each read, then the new
				// position is saved, so reads resume from the last row.
				cursor.Fb(position);
				currentRow = cursor.ah();
				position = cursor.Fr();
				// A null row means the end has been reached.
				result = !(currentRow == null);
			}
			
			return result;
		}
		
		// 
		// <summary>
		// Moves to the specified row. Only -1 (before the first row) is handled.
		// </summary>
		// <param name="row"> rows to move from start point </param>
		// <returns>always false</returns>
		// 
		public bool Absolute(int row)
		{
			bool result;
			
			// Only -1 rewinds to before the first row; the result is false in all cases.
			if (row == -(1))
			{
				cursor.Fe();
				position = cursor.Fr();
			}
			
			result = false;
			
			return result;
		}
		
		// 
		// <summary>
		// Closes this result set
		// </summary>
		// 
		public void Close()
		{
			this.table = null;
		}
		
		// 
		// <summary>
		// Get SQL type equivalent of parameter DAFieldType
		// </summary>
		// <param name="fieldType"> </param>
		// <returns> SQL type of parameter </returns>
		// 
		internal static int E(GNX fieldType)
		{
			int result;
			
			if (fieldType.Equals(GNX.bpk))
			{
				result = 1;
			}
			else
			{
				if (fieldType.Equals(GNX.Y))
				{
					result = 2;
				}
				else
				{
					if (fieldType.Equals(GNX.d))
					{
						result = 3;
					}
					else
					{
						if (fieldType.Equals(GNX.bpj))
						{
							result = 6;
						}
						else
						{
							if (fieldType.Equals(GNX.x))
							{
								result = 8;
							}
							else
							{
								if (fieldType.Equals(GNX.L))
								{
									result = 15;
								}
								else
								{
									if (fieldType.Equals(GNX.bpi))
									{
										result = 11;
									}
									else
									{
										if (fieldType.Equals(GNX.e))
										{
											result = 12;
										}
										else
										{
											if (fieldType.Equals(GNX.J))
											{
												result = 7;
											}
											else
											{
												if (fieldType.Equals(GNX.r))
												{
													result = 7;
												}
												else
												{
													if (fieldType.Equals(GNX.bpl) || fieldType.Equals(GNX.P))
													{
														result = 16;
													}
													else
													{
														if (fieldType.Equals(GNX.bpm) || fieldType.Equals(GNX.S))
														{
															result = 13;
														}
														else
														{
															result = -(99);
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			
			return result;
		}
		
		// 
		// <summary>
		// Constructs the metadata of the resultset
		// </summary>
		// <returns> metadata </returns>
		// 
		public ColumnInfo[] GetMetadata()
		{
			if (metadata != null)
			{
				return metadata;
			}
			else
			{
				if (this.table == null)
				{
					return null;
				}
			}
			
			NNI<GGk> indexes = this.table.GZ();
			GGk primary = null;
			GGk fallback = null;
			
			using (NHH<GGk> indexEnumerator = indexes.A())
			{
				while (indexEnumerator.MoveNext())
				{
					GGk index = indexEnumerator.Current;
					// The first index for which xa() is true wins at once; otherwise the last
					// index for which xt() is true is used.
					if (index.xa())
					{
						primary = index;
						break;
					}
					if (index.xt())
					{
						fallback = index;
					}
				}
			}
			
			if (primary == null)
			{
				primary = fallback;
			}
			NGN<string, GNc> keyColumns = new NGN<string, GNc>();
			
			if (primary != null)
			{
				using (NHH<GNc> keyEnumerator = primary.xG().A())
				{
					while (keyEnumerator.MoveNext())
					{
						GNc keyColumn = keyEnumerator.Current;
						// Keyed in lower case so that key detection is case-insensitive.
						keyColumns.H(keyColumn.xc().ToLower(), keyColumn);
					}
				}
			}
			
			metadata = new EvdeFen.Sql.ColumnInfo[columnNames.Length];
			int ordinal = 0;
			
			foreach (string name in columnNames)
			{
				GdQ field = NHk.X(name, G) ? null : this.table.xI(name);
				string catalog = "EvdeFen";
				string schema = "Access";
				string tableName = this.table.Gt();
				string tableAlias = tableName;
				string qualifiedName = Xz.Nz("[{0}][{1}]", new string[]{tableName, name});
				string columnAlias = name;
				bool isOwnedByDB = true;
				bool isHidden = false;
				bool isNullable = true;
				bool isKey = false;
				string description = null;
				string reference = null;
				
				int dataType;
				int columnSize;
				int precision;
				int scale;
				bool isDbGenerated;
				string dataTypeName;
				bool isReadonly;
				bool isAutoIncrement;
				bool isAutoNumber;
				if (field != null)
				{
					dataType = E(field.Fj());
					if ((dataType == 16) || (dataType == 13))
					{
						// For types 16 and 13, when by() is true the size is U() divided by M(),
						// with 1 used when M() is 0 to avoid division by zero. For example, a U()
						// of 510 with an M() of 2 gives 255.
						columnSize = field.by() ? field.Fj().U() / (field.Fj().M() == 0 ? 1 : field.Fj().M()) : field.FN();
					}
					else
					{
						if (dataType == 1)
						{
							columnSize = field.FN();
						}
						else
						{
							columnSize = cH.q(dataType);
						}
					}
					
					if (dataType == 13)
					{
						// Type 13 is reported as type 1, after its size has been worked out under
						// 13.
						dataType = 1;
					}
					
					precision = field.FI();
					scale = field.FO();
					// Tested after type 13 has become 1, so neither type can be flagged as
					// autonumber.
					isAutoNumber = field.bl() && !(dataType == 1);
					dataTypeName = isAutoNumber ? "Autonumber" : field.Fj().ToString();
					isDbGenerated = isAutoNumber;
					isReadonly = field.Fb();
					isAutoIncrement = isAutoNumber;
					isKey = keyColumns.ContainsKey(name.ToLower());
				}
				else
				{
					// Only the row pseudo-column reaches here; it is reported as read-only and
					// generated, with the untyped code -99.
					dataType = -(99);
					columnSize = 0;
					precision = 0;
					scale = 0;
					dataTypeName = "Not specified";
					isDbGenerated = true;
					isReadonly = true;
					isAutoIncrement = false;
				}
				
				metadata[ordinal] = new EvdeFen.Sql.ColumnInfo(ordinal, qualifiedName, catalog, schema, tableName, tableAlias, name, columnAlias, dataType, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, null);
				ordinal++;
			}
			
			return metadata;
		}
		
		// 
		// <summary>
		// Get the value of a column in the current row.
		// Value is automatically converted.
		// </summary>
		// <param name="index"> the first column is 0, the second is 1, ... </param>
		// <returns> the column value; null if the result set is closed </returns>
		// 
		public Object GetValue(int index)
		{
			Object value;
			
			if (this.table == null)
			{
				value = null;
			}
			else
			{
				value = GetValue(index, GetMetadata()[index].GetDataType());
			}
			
			return value;
		}
		
		// 
		// <summary>
		// get value and convert to return type
		// </summary>
		// <param name="index"> </param>
		// <param name="returnType"> </param>
		// <returns> value </returns>
		// 
		public Object GetValue(int index, int returnType)
		{
			string columnName = columnNames[index];
			GdQ field;
			Object rawValue;
			System.Nullable<System.DateTime> date;
			
			if (NHk.X(columnName, G))
			{
				// The row object itself is returned, without conversion.
				return currentRow;
			}
			
			if (!currentRow.ContainsKey(columnName))
			{
				return null;
			}
			
			// Type 1 reads the value through aZ, unconverted, and fields of kind GNX.S read as
			// null.
			if (returnType == 1)
			{
				field = this.table.xI(columnName);
				if (field.Fj().Equals(GNX.S))
				{
					return null;
				}
				
				return currentRow.aZ(columnName);
			}
			
			rawValue = currentRow[columnName];
			if (rawValue == null)
			{
				return null;
			}
			
			if (returnType == -99)
			{
				return rawValue;
			}
			
			if (rawValue is GNo.pD)
			{
				// Date values are turned into an XI built from ticks; an empty date gives null.
				date = ((GNo.pD) rawValue).k();
				
				if (!date.HasValue)
				{
					return null;
				}
				
				rawValue = new XI(date.Value.Ticks);
			}
			
			EvdeFen.Sql.ColumnInfo column = GetMetadata()[index];
			
			// Convert rawValue to target data type
			string text = System.Convert.ToString(rawValue, converter.H());
			return converter.g(text, returnType, column.GetScale());
		}
		
		// 
		// <summary>
		// Get the number of data columns in every row
		// </summary>
		// <returns> the number of columns </returns>
		// 
		public int GetColumnCount()
		{
			int count = this.table == null ? 0 : columnNames.Length;
			
			return count;
		}
		
		// 
		// <summary>
		// Get the number of rows fetched.
		// </summary>
		// <returns> the number of rows fetched </returns>
		// 
		public int GetRowsAffected()
		{
			int count;
			
			if (this.table == null)
			{
				count = 0;
			}
			else
			{
				// Reports the table's count from mK(), not the number of rows read.
				count = this.table.mK();
			}
			
			return count;
		}
		
		// 
		// <summary>
		// Paging is not used by this result set.
		// </summary>
		// <param name="watcher"> the paging information manager </param>
		// 
		public void AddNextPageWatcher(INextPageWatcher watcher)
		{
		}
	}
}
