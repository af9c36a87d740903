/*
 * Translates a parsed SQL SELECT statement into an XML fetch query string. g writes the fetch
 * element and BuildEntity writes the main entity element. BuildEntityBody writes one table's
 * attributes, filter, orders and link entities, and BuildLinkEntity calls it again for each joined
 * table, so joined tables nest as link-entity elements. Column metadata comes in as the tables
 * map, keyed by lower-cased valid table name, and each column property is read from Ix.Uq by
 * property name. Js indexes the joins once per statement, and the same index is passed down every
 * level. BuildFilter stores the main table and its columns in instance fields before the recursive
 * BuildCondition and AppendCriteria read them, so that step must come first within a call.
 */
using System;
using System.Linq;
using System.Security;

using EvdeFen.Sql;

namespace brabetix
{
	using EvdeFen.Sql;

	/// <summary>
	/// Holds per-call state in filterMainTable and filterMainColumns, which BuildFilter overwrites
	/// for each entity it writes, so calls on one instance should not overlap.
	/// </summary>
	internal class HCC
	{
		/// <summary>
		/// Owner object.
		/// </summary>
		internal vR bnj = null;

		/// <summary>
		/// Main table of the statement whose filter is being built.
		/// </summary>
		private SqlTable filterMainTable = null;

		/// <summary>
		/// Column information of that main table.
		/// </summary>
		private Ix filterMainColumns = null;

		/// <summary>
		/// The owner is stored without a null check; AppendCriteria is the only code here that
		/// reads it, for the supportenhancedsql connection property.
		/// </summary>
		public HCC(vR owner)
		{
			bnj = owner;
		}

		/// <summary>
		/// Groups a statement's joins under the lower-cased table name M picks out of each join's
		/// condition. Joins with the same key share one collection in I, in their original order.
		/// BuildLinkEntities later looks a table up here to find the joins to nest under it.
		/// </summary>
		internal sealed class Js
		{
			/// <summary>
			/// Constructor
			/// </summary>
			/// <param name="table">SqlTable object</param>
			/// <param name="joins">SqlJoin collection</param>
			public Js(SqlTable table, SqlCollection<SqlJoin> joins)
			{
				r = table;
				foreach(SqlJoin join in joins)
				{
					string key = this.M(join);
					// The first join for a key creates its collection and later joins with that
					// key are appended to it, so sibling link entities keep the SQL order.
					if(this.I.ContainsKey(key))
					{
						this.I.J(key).Add(join);
					}
					else
					{
						SqlCollection<SqlJoin> sqlCollection = new SqlCollection<SqlJoin>();
						sqlCollection.Add(join);
						this.I.M(key, sqlCollection);
					}
				}
			}

			/// <summary>
			/// Get an array containing table name, table alias and column name of the joined table.
			/// </summary>
			/// <param name="tableName">Name of the table that is joined to</param>
			/// <param name="join">SqlJoin object</param>
			/// <param name="tables">Column information per table</param>
			/// <returns>String array of table name, table alias and source column name</returns>
			public string[] O(string tableName, SqlJoin join, CCa<string, Ix> tables)
			{
				string columnName = null;
				string joinedTableName = null;
				string joinedAlias = null;
				SqlCriteria sqlCriteria;

				// Only a comparison condition is examined. Any other condition leaves all three
				// values null, and the third element is then null because GetSourceColumnName
				// returns null for a null column name.
				if(join.GetCondition() is SqlCriteria)
				{
					sqlCriteria = (SqlCriteria)join.GetCondition();
					if(sqlCriteria.GetLeft() is SqlGeneralColumn)
					{
						SqlGeneralColumn leftColumn = (SqlGeneralColumn)sqlCriteria.GetLeft();
						if(!RO.sQ(leftColumn.GetTableName(), tableName))
						{
							columnName = leftColumn.GetColumnName();
							joinedTableName = leftColumn.GetTableName().ToLower();
							joinedAlias = leftColumn.GetTable().GetAlias();
						}
					}
					// The right side is tried only while RO.wX holds for the column name taken so
					// far, and when its test passes it replaces all three values set from the
					// left.
					if(RO.wX(columnName) && sqlCriteria.GetRight() is SqlGeneralColumn)
					{
						SqlGeneralColumn rightColumn = (SqlGeneralColumn)sqlCriteria.GetRight();
						if(!RO.sQ(rightColumn.GetTableName(), tableName))
						{
							columnName = rightColumn.GetColumnName();
							joinedTableName = rightColumn.GetTableName().ToLower();
							joinedAlias = rightColumn.GetTable().GetAlias().ToLower();
						}
					}
				}

				// The element order is fixed: BuildLinkEntity writes index 0 as the name
				// attribute, index 1 as alias and index 2 as from.
				string[] result = new string[3]
				{
					joinedTableName,
					joinedAlias,
					GetSourceColumnName(columnName, tables.J(joinedTableName))
				};

				return result;
			}

			/// <summary>
			/// Mirrors the first O on the same condition but keeps the side for which RO.sQ accepts
			/// tableName instead of rejecting it, and reads the source column from tableName's own
			/// metadata; BuildLinkEntity writes the result as the to attribute.
			/// </summary>
			public string w(string tableName, SqlJoin join, CCa<string, Ix> tables)
			{
				string columnName = null;
				SqlCriteria sqlCriteria;

				if(join.GetCondition() is SqlCriteria)
				{
					sqlCriteria = (SqlCriteria)join.GetCondition();
					if(sqlCriteria.GetLeft() is SqlGeneralColumn)
					{
						SqlGeneralColumn leftColumn = (SqlGeneralColumn)sqlCriteria.GetLeft();
						if(RO.sQ(leftColumn.GetTableName(), tableName))
						{
							columnName = leftColumn.GetColumnName();
						}
					}

					if(RO.wX(columnName) && sqlCriteria.GetRight() is SqlGeneralColumn)
					{
						SqlGeneralColumn rightColumn = (SqlGeneralColumn)sqlCriteria.GetRight();
						if(RO.sQ(rightColumn.GetTableName(), tableName))
						{
							columnName = rightColumn.GetColumnName();
						}
					}
				}

				// tableName.ToLower() throws on a null tableName, and M returns null for a join
				// whose condition is not a column comparison.
				string value = GetSourceColumnName(columnName, tables.J(tableName.ToLower()));
				return value;
			}

			/// <summary>
			/// Returns null rather than an empty collection when no join is keyed under the table;
			/// BuildLinkEntities treats that as no link entities.
			/// </summary>
			public SqlCollection<SqlJoin> O(string tableName)
			{
				SqlCollection<SqlJoin> result;

				if(I.ContainsKey(tableName.ToLower()))
				{
					result = I.J(tableName.ToLower());
				}
				else
				{
					result = null;
				}

				return result;
			}

			/// <summary>
			/// Computes the grouping key from the condition column whose table name RO.sQ rejects
			/// against the join's own table name, trying the left side first. The key is null when
			/// the condition is not an SqlCriteria or neither side qualifies.
			/// </summary>
			public string M(SqlJoin join)
			{
				string joinedTableName = null;
				string tableName = join.GetTableName();
				SqlCriteria sqlCriteria;

				if(join.GetCondition() is SqlCriteria)
				{
					sqlCriteria = (SqlCriteria)join.GetCondition();
					if(sqlCriteria.GetLeft() is SqlGeneralColumn)
					{
						SqlGeneralColumn leftColumn = (SqlGeneralColumn)sqlCriteria.GetLeft();
						if(!RO.sQ(leftColumn.GetTableName(), tableName))
						{
							joinedTableName = leftColumn.GetTableName().ToLower();
						}
					}
					if(RO.wX(joinedTableName) && sqlCriteria.GetRight() is SqlGeneralColumn)
					{
						SqlGeneralColumn rightColumn = (SqlGeneralColumn)sqlCriteria.GetRight();
						if(!RO.sQ(rightColumn.GetTableName(), tableName))
						{
							joinedTableName = rightColumn.GetTableName().ToLower();
						}
					}
				}

				string result = joinedTableName;
				return result;
			}

			/// <summary>
			/// A null column name or missing metadata yields null instead of an exception.
			/// Otherwise the SourceColumnName property is lower-cased, so the metadata must supply
			/// it.
			/// </summary>
			private string GetSourceColumnName(string columnName, Ix columns)
			{
				string result;

				if(columnName == null || columns == null)
				{
					result = null;
				}
				else
				{
					result = columns.Uq(columnName, "SourceColumnName").ToLower();
				}

				return result;
			}

			public SqlTable r = null;

			/// <summary>
			/// Keyed by M's result; filled only by the constructor and read through O.
			/// </summary>
			public CCa<string, SqlCollection<SqlJoin>> I = new CCa<string, SqlCollection<SqlJoin>>();
		}

		/// <summary>
		/// Entry point. The output is the fetch element wrapping one entity element, with CRLF line
		/// breaks.
		/// </summary>
		public string g(SqlSelectStatement statement, CCa<string, Ix> tables, IFunctionResolver resolver, bool convertOptionValues)
		{
			CDB builder = new CDB();
			// The opening tag is left unclosed so the aggregate attribute can be appended before
			// it is closed.
			builder.mI("<fetch version=\"1.0\" output-format=\"xml-platform\" mapping=\"logical\" distinct=\"false\"");

			// flag is true for a non-aggregate query, so the branch below runs only when
			// IsAggregateQuery finds a GROUP BY or a server-side function in the select list.
			bool flag = !IsAggregateQuery(statement, resolver);
			if(!flag)
			{
				builder.mI(" aggregate=\"true\"");
			}

			builder.mI(">").mI("\r\n");
			builder.mI(BuildEntity(statement, tables, resolver, convertOptionValues)).mI("\r\n");
			builder.mI("</fetch>");

			string result = builder.ToString();
			return result;
		}

		private string BuildEntity(SqlSelectStatement statement, CCa<string, Ix> tables, IFunctionResolver resolver, bool convertOptionValues)
		{
			CDB builder = new CDB();
			// The joins are indexed once here, and the same Js is passed through every nested
			// BuildEntityBody and BuildLinkEntity call.
			HCC.Js joins = new HCC.Js(statement.GetTable(), statement.GetJoins());
			// The entity name is the lower-cased valid name, the same form GetTableColumns uses as
			// the metadata key.
			string entityName = statement.GetTable().GetValidName().ToLower();

			builder.mI("<entity name=\"").mI(entityName).mI("\">").mI("\r\n");
			builder.mI(BuildEntityBody(statement.GetTable(), joins, statement, tables, resolver, convertOptionValues));

			builder.mI("</entity>");

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Writes the four sections in a fixed order: attributes, filter, orders, then link
		/// entities. A section for which RO.wX holds is left out. It recurses through
		/// BuildLinkEntities and BuildLinkEntity, so the nesting of the output follows the chain of
		/// joins.
		/// </summary>
		private string BuildEntityBody(SqlTable table, HCC.Js joins, SqlSelectStatement statement, CCa<string, Ix> tables, IFunctionResolver resolver, bool convertOptionValues)
		{
			CDB builder = new CDB();

			string attributes = BuildAttributes(statement, tables, resolver, table);
			if(!RO.wX(attributes))
			{
				builder.mI(attributes).mI("\r\n");
			}

			// The whole WHERE clause is passed for every table. AppendCriteria drops comparisons
			// whose column belongs elsewhere, but BuildCondition still writes the and/or wrapper
			// elements, so an entity can receive a filter with no condition in it.
			string filter = this.BuildFilter(table, statement, tables, convertOptionValues);
			if(!RO.wX(filter))
			{
				builder.mI(filter).mI("\r\n");
			}

			string orders = BuildOrders(statement, table, tables);
			if(!RO.wX(orders))
			{
				builder.mI(orders).mI("\r\n");
			}

			string linkEntities = BuildLinkEntities(table, joins, statement, tables, resolver, convertOptionValues);
			if(!RO.wX(linkEntities))
			{
				builder.mI(linkEntities).mI("\r\n");
			}
			string result = builder.ToString();

			return result;
		}

		/// <summary>
		/// Builds the attribute elements of the selected columns.
		/// </summary>
		private string BuildAttributes(SqlSelectStatement statement, CCa<string, Ix> tables, IFunctionResolver resolver, SqlTable table)
		{
			// Aggregate status is recomputed for each table so that wildcard and selected columns
			// both know whether to add groupby.
			bool isAggregate = IsAggregateQuery(statement, resolver);
			CDB builder = new CDB();
			bool hasWildcard = false;
			// The first pass looks at wildcards only. Any wildcard sets hasWildcard, which turns
			// off the second pass for this table.
			foreach(SqlColumn sqlColumn in statement.GetColumns())
			{
				if(sqlColumn is SqlWildcardColumn)
				{
					hasWildcard = true;

					SqlTable columnTable = sqlColumn.GetTable();

					// A wildcard qualified with another table's alias is skipped here and the scan
					// goes on; hasWildcard is already true, so explicitly named columns
					// for this table are not emitted either.
					if(columnTable != null && !RO.sQ(columnTable.GetAlias(), table.GetAlias()))
					{
						continue;
					}

					// A wildcard that is unqualified, or whose alias passes RO.sQ against this
					// table's, expands to every column in this table's metadata. tables.J is
					// called here without the ContainsKey check GetTableColumns makes.
					Ix columns = tables.J(table.GetValidName().ToLower());

					for(int i = 0; i < columns.K(); i++)
					{
						// Columns that BuildColumnAttribute rejects come back empty and are left
						// out of the output.
						string attribute = BuildColumnAttribute(statement, table, sqlColumn, columns.P(i), columns, isAggregate);
						if(!RO.wX(attribute))
						{
							if(builder.Q() > 0)
							{
								builder.mI("\r\n").mI(attribute);
							}
							else
							{
								builder.mI(attribute);
							}
						}
					}
				}
			}
			// With no wildcard, each selected column is considered. A qualified column is written
			// when RO.sQ accepts its table's valid name against this table's. An unqualified
			// column is written only for the statement's main table.
			if(!hasWildcard)
			{
				foreach(SqlColumn sqlColumn in statement.GetColumns())
				{
					if(builder.Q() > 0)
					{
						builder.mI("\r\n");
					}

					SqlTable columnTable = sqlColumn.GetTable();
					if(columnTable == null || RO.sQ(columnTable.GetValidName(), table.GetValidName()))
					{
						if(columnTable != null || RO.sQ(statement.GetTable().GetValidName(), table.GetValidName()))
						{
							builder.mI(BuildSelectedColumnAttribute(statement, sqlColumn, table, resolver, tables, isAggregate));
						}
					}
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Reads the column's ExtraCombineKey property, splits it with RO.sN on commas, and writes
		/// one extra attribute element per key, each preceded by CRLF.
		/// </summary>
		private string BuildExtraCombineKeyAttributes(SqlSelectStatement statement, SqlColumn column, SqlTable defaultTable, string columnName, Ix columns)
		{
			CDB builder = new CDB();

			string key = columns.Uq(columnName, "ExtraCombineKey");

			string[] keys = RO.sN(key, ",");
			int j = 0;

			while(j < keys.Length)
			{
				key = keys[j];
				// Outside a join the alias is ExtraCombineKey_ followed by the key, and keys for
				// which RO.wX holds are skipped. In a join query every key is written, with an
				// alias built from the format {0}.ExtraCombineKey_{1} using the table name and the
				// key.
				if(!statement.IsJoinQuery())
				{
					if(!RO.wX(key))
					{
						string alias = "ExtraCombineKey_" + key;
						builder.mI("\r\n").mI("<attribute name=\"").mI(key).mI("\" alias=\"").mI(alias).mI("\"/>");
					}
				}
				else
				{
					// An unqualified column falls back to the table whose attributes are being
					// written.
					SqlTable sqlTable = (column.GetTable() != null) ? column.GetTable() : defaultTable;

					string format = "{0}.ExtraCombineKey_{1}";
					string[] args = new string[2]
					{
						sqlTable.GetName(),
						key
					};

					string alias = RO.so(format, args);

					builder.mI("\r\n").mI("<attribute name=\"").mI(key).mI("\" alias=\"").mI(alias).mI("\"/>");
				}

				j++;
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Get the attribute definition of a column of a wildcard selection.
		/// </summary>
		/// <param name="statement">SqlSelectStatement object</param>
		/// <param name="table">SqlTable object</param>
		/// <param name="column">SqlColumn object</param>
		/// <param name="columnInfo">column information</param>
		/// <param name="columns">column information of the table</param>
		/// <param name="isAggregate">true for an aggregate query</param>
		/// <returns>column definition</returns>
		private string BuildColumnAttribute(SqlSelectStatement statement, SqlTable table, SqlColumn column, ColumnInfo columnInfo, Ix columns, bool isAggregate)
		{
			string item = columnInfo.GetColumnName();
			CDB builder = new CDB();

			string sourceColumnName = columns.Uq(item, "sourceColumnName");
			string internalColumnName = columns.Uq(item, "internalcolumnname");
			string dataType = columns.Uq(item, "DataSourceDataType");

			// A column missing either its source column name or its data source type produces an
			// empty string, which drops it from the wildcard expansion.
			if(!(sourceColumnName == null) && !(dataType == null))
			{
				string referenceName = columns.Uq(item, "referenceName");

				// A reference column is written only when its referenceName passes RO.sQ against
				// id or ids. Any other reference column returns an empty string and is dropped.
				if(!RO.wX(referenceName))
				{
					if(!(RO.sQ(referenceName, "id") || RO.sQ(referenceName, "ids")))
					{
						return "";
					}

					builder.mI("<attribute name=\"").mI(sourceColumnName).mI("\"");
				}
				else
				{
					builder.mI("<attribute name=\"").mI(sourceColumnName).mI("\"");
				}
				// In an aggregate query every wildcard column is grouped and aliased with its
				// internal column name.
				if(isAggregate)
				{
					builder.mI(" groupby=\"true\" alias=\"").mI(internalColumnName).mI("\"");
				}
				if(!RO.wX(columnInfo.GetExtraInfo("MappingAttribute")))
				{
					builder.mI(" alias=\"").mI(item.ToLower()).mI("\"");
				}

				builder.mI("/>");

				// Extra combine key attributes follow the column's own element as sibling
				// attribute elements.
				string extraCombineKey = columns.Uq(item, "ExtraCombineKey");
				if(!RO.wX(extraCombineKey))
				{
					string extraAttributes = BuildExtraCombineKeyAttributes(statement, column, table, item, columns);
					if(!RO.wX(extraAttributes))
					{
						builder.mI(extraAttributes);
					}
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Writes the attribute element for one selected column. A server-side function call is
		/// unwrapped to its single argument, and the function name becomes the aggregate attribute.
		/// A column not found in metadata, or lacking a source name or data type, yields an empty
		/// string.
		/// </summary>
		private string BuildSelectedColumnAttribute(SqlStatement statement, SqlColumn column, SqlTable ownerTable, IFunctionResolver resolver, CCa<string, Ix> tables, bool isAggregate)
		{
			SqlTable mainTable = statement.GetTable();
			SqlColumn targetColumn = column;
			string functionName = null;

			if(column is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)column;
				if(resolver.IsServerSideFunction(sqlFormulaColumn.GetTableName(), sqlFormulaColumn.GetColumnName()))
				{
					// A server-side function must have exactly one argument; none, or several,
					// throws JI.
					if(sqlFormulaColumn.GetParameters() == null || sqlFormulaColumn.GetParameters().Size() != 1)
					{
						throw new JI("", "The count of the parameters must be 1.");
					}

					SqlExpression parameter = sqlFormulaColumn.GetParameters().Get(0);
					functionName = sqlFormulaColumn.GetColumnName();

					if(RO.sQ("count_distinct", functionName) && parameter is SqlWildcardColumn)
					{
						throw new JI("", "* is invalid for the COUNT_DISTINCT function.");
					}

					if(parameter is SqlWildcardColumn)
					{
						Ix mainColumns = GetTableColumns(tables, mainTable);
						for(int k = 0; k < mainColumns.K(); k++)
						{
							if(mainColumns.PS(k))
							{
								targetColumn = new SqlGeneralColumn(mainColumns.Q(k));
								break;
							}
						}
					}
					else
					{
						// Only a plain column or * is accepted as the argument of a server-side
						// function; any other expression throws.
						if(!(parameter is SqlGeneralColumn))
						{
							throw HRQ.A("", "The parameters of aggregate function is invalid.", new object[0]);
						}

						targetColumn = (SqlGeneralColumn)parameter;
					}
				}
			}

			SqlTable targetTable = targetColumn.GetTable();
			// When GetResolvedColumn returns a column it replaces the target; a null result keeps
			// the current target.
			SqlColumn resolvedColumn = statement.GetResolvedColumn((targetTable == null) ? null : targetTable.GetAlias(), targetColumn.GetAlias());
			if(resolvedColumn != null)
			{
				targetColumn = resolvedColumn;
			}

			CDB builder = new CDB();

			if(targetColumn != null)
			{
				SqlTable sqlTable = targetColumn.GetTable();
				// An unqualified column is looked up in the main table's metadata.
				if(sqlTable == null)
				{
					sqlTable = mainTable;
				}

				Ix columns = GetTableColumns(tables, sqlTable);

				string columnName = targetColumn.GetColumnName();
				if(columns != null && columns.y(columnName))
				{
					string sourceColumnName = columns.Uq(columnName, "sourcecolumnname");
					string internalColumnName = columns.Uq(columnName, "internalcolumnname");
					string dataType = columns.Uq(columnName, "DataSourceDataType");

					if(sourceColumnName != null && dataType != null)
					{
						string attributeName = sourceColumnName;
						builder.mI("<attribute name=\"").mI(attributeName).mI("\"");

						// For a function, the alias comes from the select-list column and is
						// lower-cased, so that column needs an alias. count_distinct becomes
						// countcolumn with distinct set; any other function name is written as the
						// aggregate value unchanged.
						if(functionName != null)
						{
							string functionAlias = column.GetAlias();
							builder.mI(" alias=\"").mI(functionAlias.ToLower()).mI("\"");
							if(RO.sQ("count_distinct", functionName))
							{
								builder.mI(" aggregate=\"countcolumn\" distinct=\"true\"");
							}
							else
							{
								builder.mI(" aggregate=\"").mI(functionName).mI("\"");
							}

							builder.mI("/>");
						}
						else
						{
							// Alias precedence: the column's own alias first. Next, the metadata
							// column name when MappingAttribute is set. Next, in a join query, the
							// table alias and source attribute name joined by the format {0}.{1}.
							// Otherwise no alias.
							string alias = (targetColumn.HasAlias()) ? targetColumn.GetAlias() : null;

							if(!RO.wX(alias))
							{
								builder.mI(" alias=\"").mI(alias.ToLower()).mI("\"");
							}
							else
							{
								if(!RO.wX(columns.Uq(columnName, "MappingAttribute")))
								{
									alias = columnName;
									builder.mI(" alias=\"").mI(alias.ToLower()).mI("\"");
								}
								else
								{
									if(statement.IsJoinQuery())
									{
										alias = RO.so("{0}.{1}", new string[2]
										{
											sqlTable.GetAlias().ToLower(),
											attributeName
										});

										builder.mI(" alias=\"").mI(alias.ToLower()).mI("\"");
									}
								}
							}

							// Grouped columns get groupby, and datetime columns also get
							// fiscal-period date grouping. When no alias was chosen above, the
							// internal column name becomes the alias.
							if(isAggregate)
							{
								builder.mI(" groupby=\"true\"");
								if(RO.sQ(dataType, "datetime"))
								{
									builder.mI(" dategrouping=\"fiscal-period\"");
								}
								if(RO.wX(alias))
								{
									builder.mI(" alias=\"").mI(internalColumnName.ToLower()).mI("\"");
								}
							}

							builder.mI("/>");

							string extraCombineKey = columns.Uq(columnName, "ExtraCombineKey");
							if(!RO.wX(extraCombineKey))
							{
								// The cast to SqlSelectStatement throws for any other statement
								// kind; the only caller here passes a select statement.
								string extraAttributes = BuildExtraCombineKeyAttributes((SqlSelectStatement)statement, column, ownerTable, columnName, columns);
								if(!RO.wX(extraAttributes))
								{
									builder.mI(extraAttributes);
								}
							}
						}
					}
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Writes one order element per ORDER BY item that is a plain column belonging to the table
		/// being written. Items that are other expressions are skipped.
		/// </summary>
		private string BuildOrders(SqlSelectStatement statement, SqlTable table, CCa<string, Ix> tables)
		{
			CDB builder = new CDB();
			if(statement.GetOrderBy().Size() > 0)
			{
				for(int i = 0; i < statement.GetOrderBy().Size(); i++)
				{
					SqlOrderSpec sqlOrderSpec = statement.GetOrderBy().Get(i);
					SqlExpression expr = sqlOrderSpec.GetExpr();
					if(expr is SqlGeneralColumn)
					{
						SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)expr;

						SqlTable sqlTable = sqlGeneralColumn.GetTable();
						if(sqlTable == null)
						{
							sqlTable = statement.GetTable();
						}

						// Metadata comes from the table being written, not from the column's own
						// table, and a table without metadata writes no orders.
						Ix columns = GetTableColumns(tables, table);

						if(columns == null)
						{
							continue;
						}
						// An order column is kept only when RO.sQ accepts its table's valid name
						// against this table's; an unqualified column was given the main table
						// just above.
						if(!(sqlTable == null) || !RO.sQ(table.GetValidName(), statement.GetTable().GetValidName()))
						{
							if(!RO.sQ(sqlTable.GetValidName(), table.GetValidName()))
							{
								continue;
							}
						}

						// With GROUP BY, only items matched by IsGroupedColumn are ordered, and
						// they are referenced by alias; other items are dropped. Without GROUP BY,
						// the order uses the metadata SourceColumnName of the column
						// ResolveColumnName finds. ASC writes descending false and any other order
						// writes true.
						if(statement.GetGroupBy().Size() > 0)
						{
							if(IsGroupedColumn(statement.GetGroupBy(), sqlOrderSpec))
							{
								builder.mI("<order alias=\"").mI(sqlGeneralColumn.GetColumnName()).mI("\" descending=\"").mI((sqlOrderSpec.GetOrder() == SortOrder.ASC) ? "false\"" : "true\"").mI("/>").mI("\r\n");
							}
						}
						else
						{
							string attribute = columns.Uq(ResolveColumnName(statement, sqlGeneralColumn, columns), "SourceColumnName");

							builder.mI("<order attribute=\"").mI(attribute).mI("\" descending=\"").mI((sqlOrderSpec.GetOrder() == SortOrder.ASC) ? "false\"" : "true\"").mI("/>").mI("\r\n");
						}
					}
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Sets filterMainTable and filterMainColumns before BuildCondition so that AppendCriteria
		/// can tell where an unqualified column belongs; the fields keep these values after the
		/// call. A statement without a WHERE clause gives an empty string.
		/// </summary>
		private string BuildFilter(SqlTable table, SqlSelectStatement statement, CCa<string, Ix> tables, bool convertOptionValues)
		{
			CDB builder = new CDB();
			if(statement.GetCriteria() != null)
			{
				filterMainTable = statement.GetTable();
				filterMainColumns = GetTableColumns(tables, filterMainTable);
				string conditions = BuildCondition(statement.GetCriteria(), tables, table, convertOptionValues);
				if(!RO.wX(conditions))
				{
					builder.mI("<filter>").mI("\r\n");
					builder.mI(conditions);
					builder.mI("</filter>");
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Walks the WHERE tree recursively. An and/or node becomes a nested filter element around
		/// its two sides, a comparison goes to AppendCriteria with its fetch operator, and NOT is
		/// pushed down until it reaches a single comparison.
		/// </summary>
		private string BuildCondition(SqlExpression expression, CCa<string, Ix> tables, SqlTable table, bool convertOptionValues)
		{
			CDB builder = new CDB();

			if(expression is SqlCondition)
			{
				SqlCondition sqlCondition = (SqlCondition)expression;

				string logicalOperator = "";

				// A logic operator other than And or Or leaves the type attribute empty.
				switch(sqlCondition.GetLogicOp())
				{
				case SqlLogicalOperator.And:
					logicalOperator = "and";
					break;
				case SqlLogicalOperator.Or:
					logicalOperator = "or";
					break;
				}

				bool wrapInFilter = true;
				if(wrapInFilter)
				{
					builder.mI("<filter type=\"" + logicalOperator + "\">\r\n");
				}

				// A child that yields nothing is omitted, but the wrapper element is still written
				// around what remains.
				if(sqlCondition.GetLeft() != null)
				{
					string inner = BuildCondition(sqlCondition.GetLeft(), tables, table, convertOptionValues);
					if(!RO.wX(inner))
					{
						builder.mI(inner);
					}
				}

				if(sqlCondition.GetRight() != null)
				{
					string inner = BuildCondition(sqlCondition.GetRight(), tables, table, convertOptionValues);
					if(!RO.wX(inner))
					{
						builder.mI(inner);
					}
				}

				if(wrapInFilter)
				{
					builder.mI("</filter>\r\n");
				}
			}
			else
			{
				if(expression is SqlCriteria)
				{
					SqlCriteria sqlCriteria = (SqlCriteria)expression;

					// The operator text is upper-cased so that lower-case keywords such as like
					// still match. An operator not listed leaves fetchOperator empty, and
					// BuildConditionElement then writes an empty operator attribute.
					string operatorText = sqlCriteria.GetOperatorAsString().ToUpper();
					string fetchOperator = "";

					if(operatorText.Equals("="))
					{
						fetchOperator = "eq";
					}
					else
					{
						if(operatorText.Equals(">="))
						{
							fetchOperator = "ge";
						}
						else
						{
							if(operatorText.Equals("<>") || operatorText.Equals("!="))
							{
								fetchOperator = "ne";
							}
							else
							{
								if(operatorText.Equals("<="))
								{
									fetchOperator = "le";
								}
								else
								{
									if(operatorText.Equals("<"))
									{
										fetchOperator = "lt";
									}
									else
									{
										if(operatorText.Equals(">"))
										{
											fetchOperator = "gt";
										}
										else
										{
											if(operatorText.Equals("LIKE"))
											{
												fetchOperator = "like";
											}
											else
											{
												if(operatorText.Equals("NOT LIKE"))
												{
													fetchOperator = "not-like";
												}
												else
												{
													if(operatorText.Equals("IN"))
													{
														fetchOperator = "in";
													}
													else
													{
														if(operatorText.Equals("NOT IN"))
														{
															fetchOperator = "not-in";
														}
														else
														{
															if(operatorText.Equals("BETWEEN"))
															{
																fetchOperator = "between";
															}
															else
															{
																if(operatorText.Equals("NOT BETWEEN"))
																{
																	fetchOperator = "not-between";
																}
																else
																{
																	if(operatorText.Equals("BEGINSWITH"))
																	{
																		fetchOperator = "begins-with";
																	}
																	else
																	{
																		if(operatorText.Equals("NOT BEGINSWITH"))
																		{
																			fetchOperator = "not-begin-with";
																		}
																		else
																		{
																			if(operatorText.Equals("ENDSWITH"))
																			{
																				fetchOperator = "ends-with";
																			}
																			else
																			{
																				if(operatorText.Equals("NOT ENDSWITH"))
																				{
																					fetchOperator = "not-end-with";
																				}
																				else
																				{
																					// IS maps to null and IS NOT to not-null whatever
																					// the right side holds.
																					if(operatorText.Equals("IS"))
																					{
																						fetchOperator = "null";
																					}
																					else
																					{
																						if(operatorText.Equals("IS NOT"))
																						{
																							fetchOperator = "not-null";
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
										}
									}
								}
							}
						}
					}
					AppendCriteria(builder, sqlCriteria, table, fetchOperator, GetTableColumns(tables, table), convertOptionValues);
				}
				else if(expression is SqlConditionNot && ((SqlConditionNot)expression).GetCondition() is SqlCondition)
				{
					// NOT around a group is written as the other operator over the negated operands:
					// NOT (a AND b) as NOT a OR NOT b, and NOT (a OR b) as NOT a AND NOT b.
					SqlCondition group = (SqlCondition)((SqlConditionNot)expression).GetCondition();
					builder.mI(BuildCondition(new SqlCondition(new SqlConditionNot(group.GetLeft()),
						group.GetLogicOp() == SqlLogicalOperator.And ? SqlLogicalOperator.Or : SqlLogicalOperator.And,
						new SqlConditionNot(group.GetRight())), tables, table, convertOptionValues));
				}
				else if(expression is SqlConditionNot && ((SqlConditionNot)expression).GetCondition() is SqlConditionNot)
				{
					// NOT NOT a is a.
					builder.mI(BuildCondition(((SqlConditionNot)((SqlConditionNot)expression).GetCondition()).GetCondition(), tables, table, convertOptionValues));
				}
				else if(expression is SqlConditionNot)
				{
					SqlConditionNot sqlConditionNot = (SqlConditionNot)expression;

					// The cast assumes NOT wraps a single comparison; NOT around an AND/OR group or
					// around another NOT is handled above.
					SqlCriteria negatedCriteria = (SqlCriteria)sqlConditionNot.GetCondition();

					// Each operator maps to its complement, so NOT (a >= 5) becomes a lt 5 and NOT
					// (a IS NULL) becomes not-null. AppendCriteria still reads the original
					// operator text, which BuildConditionElement relies on for LIKE patterns.
					string operatorText = negatedCriteria.GetOperatorAsString().ToUpper();
					string fetchOperator = "";
					if(operatorText.Equals("="))
					{
						fetchOperator = "ne";
					}
					else
					{
						if(operatorText.Equals(">="))
						{
							fetchOperator = "lt";
						}
						else
						{
							if(operatorText.Equals("<>") || operatorText.Equals("!="))
							{
								fetchOperator = "eq";
							}
							else
							{
								if(operatorText.Equals("<="))
								{
									fetchOperator = "gt";
								}
								else
								{
									if(operatorText.Equals("<"))
									{
										fetchOperator = "ge";
									}
									else
									{
										if(operatorText.Equals(">"))
										{
											fetchOperator = "le";
										}
										else
										{
											if(operatorText.Equals("LIKE"))
											{
												fetchOperator = "not-like";
											}
											else
											{
												if(operatorText.Equals("NOT LIKE"))
												{
													fetchOperator = "like";
												}
												else
												{
													if(operatorText.Equals("IN"))
													{
														fetchOperator = "not-in";
													}
													else
													{
														if(operatorText.Equals("NOT IN"))
														{
															fetchOperator = "in";
														}
														else
														{
															if(operatorText.Equals("BETWEEN"))
															{
																fetchOperator = "not-between";
															}
															else
															{
																if(operatorText.Equals("NOT BETWEEN"))
																{
																	fetchOperator = "between";
																}
																else
																{
																	if(operatorText.Equals("BEGINSWITH"))
																	{
																		fetchOperator = "not-begin-with";
																	}
																	else
																	{
																		if(operatorText.Equals("NOT BEGINSWITH"))
																		{
																			fetchOperator = "begins-with";
																		}
																		else
																		{
																			if(operatorText.Equals("ENDSWITH"))
																			{
																				fetchOperator = "not-end-with";
																			}
																			else
																			{
																				if(operatorText.Equals("NOT ENDSWITH"))
																				{
																					fetchOperator = "ends-with";
																				}
																				else
																				{
																					if(operatorText.Equals("IS"))
																					{
																						fetchOperator = "not-null";
																					}
																					else
																					{
																						if(operatorText.Equals("IS NOT"))
																						{
																							fetchOperator = "null";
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
										}
									}
								}
							}
						}
					}
					AppendCriteria(builder, negatedCriteria, table, fetchOperator, GetTableColumns(tables, table), convertOptionValues);
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Generates the actual constraint/condition statement.
		/// </summary>
		/// <param name="builder">Target builder</param>
		/// <param name="criteria">SqlCriteria object</param>
		/// <param name="table">Table the condition belongs to</param>
		/// <param name="comparisonOperator">Fetch operator</param>
		/// <param name="columns">Column information of the table</param>
		/// <param name="convertOptionValues">True to convert option set values</param>
		private void AppendCriteria(CDB builder, SqlCriteria criteria, SqlTable table, string comparisonOperator, Ix columns, bool convertOptionValues)
		{
			// operatorName keeps the SQL text, while comparisonOperator may be rewritten below.
			string operatorName = criteria.GetOperatorAsString().ToUpper();
			// Only comparisons with a plain column on the left are written. A literal on the left,
			// as in 5 = col, writes nothing.
			if(!(criteria.GetLeft() is SqlGeneralColumn))
			{
				return;
			}

			SqlGeneralColumn leftColumn = (SqlGeneralColumn)criteria.GetLeft();
			// A column qualified with an alias that RO.sQ rejects against this table's belongs to
			// another entity and is skipped here.
			if(leftColumn.GetTable() != null && !RO.sQ(leftColumn.GetTable().GetAlias(), table.GetAlias()))
			{
				return;
			}
			// An unqualified column is skipped when this table is not the main table (per RO.sQ on
			// aliases) and filterMainColumns.y accepts the name, leaving the condition to the main
			// entity's own pass.
			if(leftColumn.GetTable() == null && filterMainTable != null && !RO.sQ(filterMainTable.GetAlias(), table.GetAlias())
				&& filterMainColumns != null && filterMainColumns.y(leftColumn.GetColumnName()))
			{
				return;
			}

			string dataType = "text";
			string values = "";
			string extraCombineKey = "";
			string sourceColumnName = "";
			string columnName = leftColumn.GetColumnName();

			// A column that columns.y does not accept is skipped without error.
			if(!columns.y(columnName))
			{
				return;
			}

			sourceColumnName = columns.Uq(columnName, "sourcecolumnname");
			string referenceName = columns.Uq(columnName, "ReferenceName");
			string sourceDataType = columns.Uq(columnName, "DataSourceDataType");

			// A reference column whose ReferenceName is not id is never filtered. When RO.K gives
			// false for the supportenhancedsql connection property the call throws, telling the
			// user to use the _id column; otherwise the comparison is dropped.
			if(!RO.wX(referenceName) && !RO.sQ(referenceName, "id"))
			{
				if(!RO.K(bnj.GetConnectionProperty("supportenhancedsql"), false))
				{
					throw HRQ.A("CoreException", "The EntityReference column '{0}' must specified as '{0}_id' column. ", new object[]
					{
						sourceColumnName
					});
				}
				return;
			}

			extraCombineKey = columns.Uq(columnName, "ExtraCombineKey");
			// A column with an extra combine key keeps only eq, ne, null and not-null; any other
			// operator, such as gt, is coerced to eq.
			if(!RO.wX(extraCombineKey))
			{
				if(!(comparisonOperator.Equals("not-null") || comparisonOperator.Equals("null") || comparisonOperator.Equals("ne") || comparisonOperator.Equals("eq")))
				{
					comparisonOperator = "eq";
				}
			}
			values = columns.Uq(columnName, "values");
			if(sourceDataType != null && sourceDataType.Length > 0)
			{
				dataType = sourceDataType.ToLower();
			}

			string value;
			try
			{
				// Evaluation errors on the right side are rethrown as JI with a message from
				// CKN.K(ex).
				value = criteria.GetRight().Evaluate().GetValueAsString((string)null);
			}
			catch(Exception ex)
			{
				throw new JI("", CKN.K(ex));
			}

			if(value != null)
			{
				// The value is XML-escaped here because it is later written raw into an attribute;
				// for example a<b becomes a&lt;b. The IN branch escapes each list item separately
				// with SecurityElement.Escape instead.
				value = value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
			}

			// A null value or the text NULL (as RO.sQ matches it) turns eq into null and ne into
			// not-null, so col = NULL becomes a null test. Other operators are left as they are.
			if(value == null || RO.sQ("NULL", value))
			{
				if("eq".Equals(comparisonOperator))
				{
					comparisonOperator = "null";
				}
				else
				{
					if("ne".Equals(comparisonOperator))
					{
						comparisonOperator = "not-null";
					}
				}
			}

			// A combined value is split with RO.sN on HOU.C and must give exactly two parts;
			// otherwise nothing is written. The first part is compared against the column itself,
			// the second against the extraCombineKey column using extraCombineType, both inside an
			// and filter.
			if(!RO.wX(extraCombineKey) && !comparisonOperator.Equals("null") && !comparisonOperator.Equals("not-null"))
			{
				if(RO.wX(value))
				{
					return;
				}

				string[] parts = RO.sN(value, HOU.C);
				if(parts.Length != 2)
				{
					return;
				}

				builder.mI("<filter type=\"and\" >").mI("\r\n");
				string firstValue = parts[0];
				string firstDataType = columns.Uq(columnName, "datasourcedatatype");
				string firstCondition = BuildConditionElement(sourceColumnName, firstDataType, criteria, comparisonOperator, operatorName, convertOptionValues, values, firstValue);
				builder.mI(firstCondition).mI("\r\n");
				string secondValue = parts[1];
				string secondColumnName = columns.Uq(columnName, "extraCombineKey");
				string secondDataType = columns.Uq(columnName, "extraCombineType");
				string secondCondition = BuildConditionElement(secondColumnName, secondDataType, criteria, comparisonOperator, operatorName, convertOptionValues, values, secondValue);
				builder.mI(secondCondition).mI("\r\n");
				builder.mI("</filter>\r\n");
			}
			else
			{
				string condition = BuildConditionElement(sourceColumnName, dataType, criteria, comparisonOperator, operatorName, convertOptionValues, values, value);

				builder.mI(condition).mI("\r\n");
			}
		}

		/// <summary>
		/// Generates the actual constraint/condition statement.
		/// </summary>
		/// <param name="fieldName"></param>
		/// <param name="dataType"></param>
		/// <param name="condition"></param>
		/// <param name="comparisonOperator"></param>
		/// <param name="operatorName"></param>
		/// <param name="isOutput"></param>
		/// <param name="optionValues"></param>
		/// <param name="fieldValue"></param>
		/// <returns></returns>
		private string BuildConditionElement(string fieldName, string dataType, SqlCriteria condition, string comparisonOperator, string operatorName, bool isOutput, string optionValues, string fieldValue)
		{
			CDB builder = new CDB();

			// null and not-null conditions carry no value attribute.
			if(comparisonOperator.Equals("null") || comparisonOperator.Equals("not-null"))
			{
				builder.mI(RO.so("<condition attribute=\"{0}\" operator=\"{1}\"/>", new string[]
				{
					fieldName,
					comparisonOperator
				}));
			}
			else
			{
				// IN and NOT IN write one value element per list item. A right side that is not an
				// expression list writes nothing for these operators.
				if(comparisonOperator.Equals("in") || comparisonOperator.Equals("not-in"))
				{
					SqlExpression right = condition.GetRight();
					if(right is SqlExpressionList)
					{
						builder.mI(RO.so("<condition attribute=\"{0}\" operator=\"{1}\">\r\n", new string[]
						{
							fieldName,
							comparisonOperator
						}));

						SqlExpression[] exprList = ((SqlExpressionList)right).GetExprList();
						for(int index = 0; index < exprList.Length; index++)
						{
							SqlExpression sqlExpression = exprList[index];
							string value;
							try
							{
								value = sqlExpression.Evaluate().GetValueAsString("");
							}
							catch(Exception ex)
							{
								throw new JI("", CKN.K(ex));
							}

							// Option-set types (picklist, status and state) go through HOU.Y only
							// when isOutput, which receives the convertOptionValues flag, is true.
							// The result is then escaped with SecurityElement.Escape.
							if((RO.sQ("picklist", dataType) || RO.sQ("status", dataType) || RO.sQ("state", dataType)) && isOutput)
							{
								value = HOU.Y(fieldName, dataType, value, optionValues, null);
							}
							builder.mI(RO.so("<value>{0}</value>", new string[]
							{
								SecurityElement.Escape(value)
							})).mI("\r\n");
						}

						builder.mI("</condition>");
					}
				}
				else
				{
					// A datetime value is reformatted with the yyyy-MM-dd'T'HH:mm:ss pattern, and
					// a Z is always appended after formatting.
					if(RO.sQ("datetime", dataType))
					{
						string format = "yyyy-MM-dd'T'HH:mm:ss";
						brabetix.Js date = brabetix.Js.R(fieldValue, false, true).N();
						fieldValue = date.nm(format) + "Z";
					}
					else
					{
						if((RO.sQ("picklist", dataType) || RO.sQ("status", dataType) || RO.sQ("state", dataType)) && isOutput)
						{
							fieldValue = HOU.Y(fieldName, dataType, fieldValue, optionValues, null);
						}
					}

					// LIKE patterns are narrowed: a single leading % becomes ends-with, a single
					// trailing % becomes begins-with, and the % is removed. For example, LIKE
					// '%son' gives ends-with son, and a lone '%' gives ends-with with an empty
					// value. A pattern such as '%a%' stays like. A negated LIKE arrives here with
					// comparisonOperator not-like and takes the not-like branch.
					if(operatorName.Equals("LIKE") || (operatorName.Equals("NOT LIKE") && RO.sQ("like", comparisonOperator)))
					{
						if(RO.sQ("not-like", comparisonOperator))
						{
							if(fieldValue.StartsWith("%") && fieldValue.LastIndexOf("%") == 0)
							{
								comparisonOperator = "not-end-with";
								fieldValue = fieldValue.Replace("%", "");
							}
							else
							{
								if(fieldValue.EndsWith("%") && fieldValue.IndexOf("%") == fieldValue.Length - 1)
								{
									comparisonOperator = "not-begin-with";
									fieldValue = fieldValue.Replace("%", "");
								}
								else
								{
									comparisonOperator = "not-like";
								}
							}
						}
						else
						{
							if(fieldValue.StartsWith("%") && fieldValue.LastIndexOf("%") == 0)
							{
								comparisonOperator = "ends-with";
								fieldValue = fieldValue.Replace("%", "");
							}
							else
							{
								if(fieldValue.EndsWith("%") && fieldValue.IndexOf("%") == fieldValue.Length - 1)
								{
									comparisonOperator = "begins-with";
									fieldValue = fieldValue.Replace("%", "");
								}
								else
								{
									comparisonOperator = "like";
								}
							}
						}
					}
					else
					{
						// A plain NOT LIKE follows the same rule with negated operators, so NOT
						// LIKE 'ab%' gives not-begin-with ab.
						if(operatorName.Equals("NOT LIKE"))
						{
							if(fieldValue.StartsWith("%") && fieldValue.LastIndexOf("%") == 0)
							{
								comparisonOperator = "not-end-with";
								fieldValue = fieldValue.Replace("%", "");
							}
							else
							{
								if(fieldValue.EndsWith("%") && fieldValue.IndexOf("%") == fieldValue.Length - 1)
								{
									comparisonOperator = "not-begin-with";
									fieldValue = fieldValue.Replace("%", "");
								}
								else
								{
									comparisonOperator = "not-like";
								}
							}
						}
					}

					// A boolean value becomes 1 or 0 according to Hzv.i(fieldValue).
					if(dataType.Equals("boolean"))
					{
						fieldValue = (Hzv.i(fieldValue) ? "1" : "0");
					}

					// fieldValue is inserted as it is; AppendCriteria has already XML-escaped it
					// before this call.
					builder.mI(RO.so("<condition attribute=\"{0}\" operator=\"{1}\" value=\"{2}\"/>", new string[]
					{
						fieldName,
						comparisonOperator,
						fieldValue
					}));
				}
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// 是否使用聚合
		/// </summary>
		/// <param name="statement"></param>
		/// <param name="resolver"></param>
		/// <returns></returns>
		private static bool IsAggregateQuery(SqlSelectStatement statement, IFunctionResolver resolver)
		{
			// A GROUP BY, or any selected column that is or wraps a server-side function, makes
			// the query aggregate. A null statement is not aggregate.
			if(statement != null && statement.GetGroupBy().Size() > 0)
			{
				return true;
			}
			if(statement != null)
			{
				foreach(SqlColumn sqlColumn in statement.GetColumns())
				{
					if(ContainsServerSideFunction(sqlColumn, resolver))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// True if the expression or any of its parameters is a server side function.
		/// </summary>
		/// <param name="expression"></param>
		/// <param name="resolver"></param>
		/// <returns></returns>
		private static bool ContainsServerSideFunction(SqlExpression expression, IFunctionResolver resolver)
		{
			// Recurses into formula parameters, so a server-side function nested as an argument of
			// another function still counts. Expressions that are not formulas never count.
			if(expression is SqlFormulaColumn)
			{
				SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)expression;

				if(resolver.IsServerSideFunction(sqlFormulaColumn.GetTableName(), sqlFormulaColumn.GetColumnName()))
				{
					return true;
				}

				foreach(SqlExpression sqlExpression in sqlFormulaColumn.GetParameters())
				{
					if(ContainsServerSideFunction(sqlExpression, resolver))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Get column info of the given table
		/// </summary>
		/// <param name="tables"></param>
		/// <param name="table"></param>
		/// <returns></returns>
		private static Ix GetTableColumns(CCa<string, Ix> tables, SqlTable table)
		{
			// The key is built the same way as in BuildEntity and BuildAttributes. A null table or
			// an unknown key gives null.
			if(table != null)
			{
				string key = table.GetValidName().ToLower();
				if(tables.ContainsKey(key))
				{
					return tables.J(key);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the alias when columns.y accepts it. Otherwise it returns the column name of the
		/// first selected column whose alias passes RO.sQ, or an empty string when none does;
		/// BuildOrders passes the result straight to Uq.
		/// </summary>
		private string ResolveColumnName(SqlStatement statement, SqlColumn column, Ix columns)
		{
			string result = "";
			string alias = column.GetAlias();

			if(!columns.y(alias))
			{
				foreach(SqlColumn sqlColumn in statement.GetColumns())
				{
					if(RO.sQ(sqlColumn.GetAlias(), alias))
					{
						result = sqlColumn.GetColumnName();
						break;
					}
				}
			}
			else
			{
				result = alias;
			}

			return result;
		}

		/// <summary>
		/// True if matches any of group by columns.
		/// </summary>
		/// <param name="groupBy">Group by expression collection</param>
		/// <param name="orderSpec">SqlOrderSpec object</param>
		/// <returns>True if groupBy contains a SqlGeneralColumn equal to orderSpec</returns>
		private static bool IsGroupedColumn(SqlCollection<SqlExpression> groupBy, SqlOrderSpec orderSpec)
		{
			bool result = false;
			// Only plain GROUP BY columns can match, and the first match ends the scan.
			string resolvedColumnName = orderSpec.GetResolvedColumnName();

			foreach(SqlExpression sqlExpression in groupBy)
			{
				if(sqlExpression is SqlGeneralColumn &&
					RO.sQ(resolvedColumnName, ((SqlGeneralColumn)sqlExpression).GetColumnName()))
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Looks up the joins keyed under this table's GetName, where most lookups here use
		/// GetValidName, and writes a link entity for each. Each link entity builds the joined
		/// table's body, which looks up that table's own joins, so a chain of joins nests one level
		/// per table.
		/// </summary>
		private string BuildLinkEntities(SqlTable table, HCC.Js joins, SqlSelectStatement statement, CCa<string, Ix> tables, IFunctionResolver resolver, bool convertOptionValues)
		{
			CDB builder = new CDB();
			SqlCollection<SqlJoin> sqlCollection = joins.O(table.GetName());
			if(sqlCollection == null)
			{
				return "";
			}

			foreach(SqlJoin joinColumn in sqlCollection)
			{
				builder.mI(this.BuildLinkEntity(joins, joinColumn, tables, statement, resolver, convertOptionValues));
			}

			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Generates Intersect entity for a specified SqlJoin.
		/// </summary>
		/// <param name="joins">The HCC.Js object</param>
		/// <param name="join">The SqlJoin object</param>
		/// <param name="tables">Column information per table</param>
		/// <param name="statement">SqlSelectStatement object</param>
		/// <param name="resolver">Function resolver</param>
		/// <param name="convertOptionValues">True to convert option set values</param>
		/// <returns>Intersect entity statements</returns>
		private string BuildLinkEntity(HCC.Js joins, SqlJoin join, CCa<string, Ix> tables, SqlSelectStatement statement, IFunctionResolver resolver, bool convertOptionValues)
		{
			CDB builder = new CDB();
			JoinType joinType = join.GetJoinType();

			// joinedTableName is M's key. w and O apply opposite RO.sQ tests against it on the
			// same condition, so the to and from attributes come from different sides of the join
			// condition.
			string joinedTableName = joins.M(join);
			string toColumn = joins.w(joinedTableName, join, tables);
			string[] linkInfo = joins.O(joinedTableName, join, tables);

			// These attributes use single quotes, unlike the double-quoted elements elsewhere, and
			// none of these values is escaped before insertion.
			builder.mI("<link-entity from='").mI(linkInfo[2]).mI("' intersect='true' name='")
				.mI(linkInfo[0]).mI("' to='").mI(toColumn).mI("' visible='true'")
				.mI(" alias='")
				.mI(linkInfo[1]).mI("'");

			// INNER and NATURAL joins become plain link entities and LEFT becomes link-type outer;
			// any other join type throws with its SQL name.
			if(joinType == JoinType.INNER || joinType == JoinType.NATURAL)
			{
				builder.mI(">").mI("\r\n");
			}
			else
			{
				if(joinType == JoinType.LEFT)
				{
					builder.mI(" link-type='outer'>").mI("\r\n");
				}
				else
				{
					throw HRQ.A("", "{0} JOIN is not supported in the current version.", new object[]
					{
						join.GetJoinTypeAsString()
					});
				}
			}

			// The joined table's body reuses the same joins index, statement, metadata and flags,
			// which is where the recursion continues.
			string body = BuildEntityBody(join.GetTable(), joins, statement, tables, resolver, convertOptionValues);
			builder.mI(body);
			builder.mI("</link-entity>\r\n");

			string result = builder.ToString();
			return result;
		}
	}
}
