/*
 * Turns the WHERE clause of a parsed SQL statement into a tree of HBase REST filter objects, each
 * of which writes itself out as JSON. ApacheHBaseAttributeBuilder walks the criteria recursively.
 * It combines AND/OR branches into ApacheHBaseSearch lists and turns each column comparison into a
 * row-key, prefix or single-column-value filter. The same walk records equality values per column
 * and, when a result holder was set beforehand, marks it Partial. ApacheHBaseQueryEvaluation runs
 * that walk against the table schema only to check whether a SELECT can be pushed down, and it
 * discards the filter it builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;

using EvdeFen.Sql;
using EvdeFen.ApacheHBase.System;
using System.Data.CData.ApacheHBase;
using StatementType = EvdeFen.Sql.StatementType;



namespace EvdeFen.ApacheHBase.Schema.Resolution.Resolvers
{
	internal class ApacheHBaseAttributeBuilder : SqlQueryBuilder
	{
		/// <summary>
		/// Set by setQueryResultsInfo before building; while it is null, createAttribute skips the
		/// partial-result marking.
		/// </summary>
		private ApacheHBaseQueryResult queryResults = null;

		public void setQueryResultsInfo(ApacheHBaseQueryResult results)
		{
			queryResults = results;
		}

		/// <summary>
		/// Walks the criteria with validation on and no entity, so the AND/OR column rules are
		/// enforced and column names are used as written. Equality and IN values are gathered per
		/// column into a map, and only the row-id entry is split on commas. Example: rowid = 'a' OR
		/// rowid = 'b' records "a,b" and returns ["a", "b"].
		/// </summary>
		public String[] AttributesUsed(SqlStatement tableStmt, QueryParameterCollection parms)
		{
			Hashtable attributesMap = new Hashtable();
			BuildAttributes(tableStmt.GetCriteria(), false, parms, null, null, attributesMap, true);
			string[] attributesFound = StringFunctions.Split((string)attributesMap[ApacheHBaseConstants.ROWID], ",");

			return attributesFound;
		}

		/// <summary>
		/// Adds each selected column to the attributes table, mapped through the entity when it has
		/// a field for it. It then emits every key of the table, including keys that were there
		/// before the call, as a "columns" property. SELECT * adds nothing.
		/// </summary>
		public void BuildColumns(SqlQueryStatement stmt, Entity entity, IHqElement element, Hashtable attributes)
		{
			if(stmt.GetColumns() != null && !stmt.IsAsteriskQuery())
			{
				SqlCollection<SqlColumn> colls = stmt.GetColumns();

				for(int idx = 0; idx < colls.Size(); idx++)
				{
					if(colls.Get(idx) is SqlWildcardColumn)
					{
						// A wildcard anywhere in the list stops the method here, so columns
						// collected from earlier positions stay in the table but no "columns"
						// properties are added.
						return;
					}

					if(colls.Get(idx).GetColumnName().ToLower().Equals(ApacheHBaseConstants.PARENTSTAR))
					{
						continue;
					}

					string columnName = colls.Get(idx).GetColumnName();

					if(entity != null && entity.ContainsFieldName(columnName))
					{
						columnName = entity.GetFieldName(colls.Get(idx).GetColumnName());
					}

					if(!attributes.ContainsKey(columnName))
					{
						attributes.Add(columnName, "");
					}
				}

				// With a TABLE property the keys are sorted first; otherwise they come out in
				// Hashtable enumeration order, which is unspecified.
				if(!String.IsNullOrEmpty(element.GetPropertyString("TABLE")))
				{
					string[] columnList = new string[attributes.Count];
					int colCnt = 0;

					foreach(string key in attributes.Keys)
					{
						columnList[colCnt] = key;
						colCnt += 1;
					}

					columnList = StringFunctions.Sort(columnList);

					foreach(string key in columnList)
					{
						element.AddProperty("columns", key);
					}
				}
				else
				{
					foreach(string key in attributes.Keys)
					{
						element.AddProperty("columns", key);
					}
				}
			}
		}

		/// <summary>
		/// Builds the filter tree without the AND/OR validation and without collecting row-key
		/// values. With an entity, an unknown column throws, and filtered non-row-id columns are
		/// added to a non-empty attributes table.
		/// </summary>
		public ApacheHBaseSearchAttributes BuildRequest(SqlStatement stmt, QueryParameterCollection parms, Entity entity, Hashtable attributes)
		{
			ApacheHBaseSearchAttributes request = BuildAttributes(stmt.GetCriteria(), false, parms, entity, attributes, null, false);

			return request;
		}


		/// <summary>
		/// Recursive core: returns null for a null or unsupported expression, an ApacheHBaseSearch
		/// for AND/OR, and a leaf filter, or a list for IN, for a single comparison. The not flag
		/// is passed by value, so a NOT affects only its own subtree.
		/// </summary>
		private ApacheHBaseSearchAttributes BuildAttributes(SqlExpression expr, Boolean not, QueryParameterCollection parms, Entity entity, Hashtable attributes, Hashtable rowkeyAttributes, bool validate)
		{
			ApacheHBaseSearchAttributes returnAttribs = null;

			if(expr != null)
			{
				if(expr is SqlConditionNot)
				{
					// NOT never becomes a filter of its own; it is pushed down, flipping leaf
					// operators and swapping AND/OR below it.
					not = true;
					expr = ((SqlConditionNot)expr).GetCondition();
				}

				if(expr is SqlCondition)
				{
					SqlCondition condition = (SqlCondition)expr;
					// The left subtree is built first, so rowkeyAttributes receives values in
					// left-to-right order.
					ApacheHBaseSearchAttributes leftAttribs = BuildAttributes(condition.GetLeft(), not, parms, entity, attributes, rowkeyAttributes, validate);

					// Finds the two comparisons that touch this operator: the rightmost leaf of
					// the left side here and the leftmost leaf of the right side below. Their
					// column names drive the validation.
					SqlExpression pExpr = condition.GetLeft();

					while(pExpr is SqlCondition)
					{
						pExpr = ((SqlCondition)pExpr).GetRight();
					}

					if(pExpr is SqlConditionNot)
					{
						pExpr = ((SqlConditionNot)pExpr).GetCondition();
					}

					string leftColumn = "";

					if(((SqlCriteria)pExpr).GetLeft() is SqlColumn)
					{
						leftColumn = ((SqlCriteria)pExpr).GetResolvedLeftName();
					}
					else if(((SqlCriteria)pExpr).GetRight() is SqlColumn)
					{
						leftColumn = ((SqlCriteria)pExpr).GetResolvedRightName();
					}

					SqlExpression rExpr = condition.GetRight();

					while(rExpr is SqlCondition)
					{
						rExpr = ((SqlCondition)rExpr).GetLeft();
					}

					if(rExpr is SqlConditionNot)
					{
						rExpr = ((SqlConditionNot)rExpr).GetCondition();
					}

					string rightColumn = "";

					if(((SqlCriteria)rExpr).GetLeft() is SqlColumn)
					{
						rightColumn = ((SqlCriteria)rExpr).GetResolvedLeftName();
					}
					else if(((SqlCriteria)rExpr).GetRight() is SqlColumn)
					{
						rightColumn = ((SqlCriteria)rExpr).GetResolvedRightName();
					}

					ApacheHBaseSearch search = new ApacheHBaseSearch();

					switch(condition.GetLogicOp())
					{
						case SqlLogicalOperator.And:
							// The same column under two different non-equality operators is
							// rejected. a > 1 AND a < 5 throws, while a = 1 AND a > 0 and a > 1
							// AND a > 2 pass.
							if(validate)
							{
								if(rightColumn.Length > 0 && leftColumn.ToLower().Equals(rightColumn.ToLower()))
								{
									String leftOp = ((SqlCriteria)pExpr).GetOperatorAsString();
									String rightOp = ((SqlCriteria)rExpr).GetOperatorAsString();

									if(!leftOp.Equals(rightOp) && !leftOp.Equals("=") && !rightOp.Equals("="))
									{
										throw new CSException("ApacheHBaseAttributeBuilder", "Invalid use of AND operator.  An AND cannot be performed on the same column using the specified operators: " + leftColumn + " AND " + rightColumn);
									}
								}
							}

							// Operator code 0 means MUST_PASS_ALL and 1 means MUST_PASS_ONE. Under
							// NOT, AND becomes 1 and OR becomes 0, following De Morgan's laws.
							search.SetOperator(not ? 1 : 0);
							break;
						case SqlLogicalOperator.Or:
							if(validate)
							{
								// OR is allowed only between comparisons on the same column,
								// compared ignoring case, so a = 1 OR b = 2 throws.
								if(!leftColumn.ToLower().Equals(rightColumn.ToLower()))
								{
									throw new CSException("ApacheHBaseAttributeBuilder", "Invalid use of OR operator.  An OR cannot be performed on different columns: " + leftColumn + " OR " + rightColumn);
								}
							}

							search.SetOperator(not ? 0 : 1);
							break;
						default:
							throw new CSException("ApacheHBaseAttributeBuilder", "Invalid logical operator.  Only the AND and OR operators are supported.");
					}

					// AddAttribute drops null children, so a branch that produced no filter simply
					// disappears from the list.
					search.AddAttribute(leftAttribs);

					ApacheHBaseSearchAttributes rightAttribs = BuildAttributes(condition.GetRight(), not, parms, entity, attributes, rowkeyAttributes, validate);

					search.AddAttribute(rightAttribs);
					returnAttribs = search;
				}
				else if(expr is SqlCriteria)
				{
					SqlCriteria criteria = (SqlCriteria)expr;
					SqlColumn column = null;
					SqlExpression value = null;

					// The column may sit on either side of the comparison; the other side is taken
					// as the value.
					if(criteria.GetLeft() is SqlColumn)
					{
						column = (SqlColumn)criteria.GetLeft();
						value = criteria.GetRight();
					}
					else if(criteria.GetRight() is SqlColumn)
					{
						column = (SqlColumn)criteria.GetRight();
						value = criteria.GetLeft();
					}
					else
					{
						// We can't handle a condition where both left and right are parameters (?)
						return returnAttribs;
					}

					String columnName = column.GetColumnName();

					// With an entity, the name must match one of its fields and is replaced by the
					// mapped field name. Without an entity the name is kept as written.
					if(entity != null && entity.ContainsFieldName(columnName))
					{
						columnName = entity.GetFieldName(columnName);
					}
					else if(entity != null)
					{
						throw new CSException("ApacheHBaseAttributeBuilder", "'" + columnName + "' is not a valid column.");
					}

					String oper = criteria.GetOperatorAsString();

					// IN becomes a set of equality tests. NOT IN becomes equality tests with not
					// set, which turns each one into NOT_EQUAL.
					if(oper.ToUpper().Equals("IN"))
					{
						oper = "=";
					}
					else if(oper.ToUpper().Equals("NOT IN"))
					{
						oper = "=";
						not = true;
					}

					String valueString = "";

					if(value is SqlExpressionList)
					{
						// Handle IN/NOT IN queries
						SqlExpressionList exprList = (SqlExpressionList)value;

						StringBuilder inValues = new StringBuilder();
						ApacheHBaseSearchAttributes tmpRequest = null;
						ApacheHBaseSearch request = null;

						// Two or more values are wrapped in one ApacheHBaseSearch, using
						// MUST_PASS_ONE for IN and MUST_PASS_ALL for NOT IN. A single value is
						// returned as its own filter, and an empty list yields null.
						if(exprList.GetExprList().Length > 1)
						{
							request = new ApacheHBaseSearch();

							if(not)
							{
								request.SetOperator(0);
							}
							else
							{
								request.SetOperator(1);
							}
						}

						for(int k = 0; k < exprList.GetExprList().Length; k++)
						{
							SqlValue val;
							try
							{
								val = exprList.GetExprList()[k].Evaluate();
							}
							catch(Exception e)
							{
								throw new CSException("ApacheHBaseAttributeBuilder", ExceptionUtils.GetExceptionText(e));
							}

							valueString = val.GetValueAsString("");

							tmpRequest = createAttribute(expr, columnName, valueString, oper, not, attributes);

							if(request != null)
							{
								request.AddAttribute(tmpRequest);
							}

							// Trimmed values are joined with commas, so a IN ('x', 'y') records
							// "x,y" for column a.
							if(inValues.Length > 0)
							{
								inValues.Append(",");
							}

							inValues.Append(valueString.Trim());
						}

						// Only positive equality is recorded, so !=, NOT IN and negated equality
						// add no row-key values.
						if(!not && oper.Equals("="))
						{
							addToAttributes(rowkeyAttributes, columnName, inValues.ToString());
						}

						if(request != null)
						{
							returnAttribs = request;
						}
						else
						{
							returnAttribs = tmpRequest;
						}
					}
					else
					{
						try
						{
							// Both evaluation failures and errors from createAttribute are
							// rewrapped as CSException.
							SqlValue val = value.Evaluate();
							valueString = val.GetValueAsString("");

							if(!not && oper.Equals("="))
							{
								addToAttributes(rowkeyAttributes, columnName, valueString);
							}

							returnAttribs = createAttribute(expr, columnName, valueString, oper, not, attributes);
						}
						catch(Exception e)
						{
							throw new CSException("ApacheHBaseAttributeBuilder", ExceptionUtils.GetExceptionText(e));
						}
					}
				}
				else
				{
					returnAttribs = null;
				}
			}

			return returnAttribs;
		}

		/// <summary>
		/// Picks the leaf filter type from the column and from '%' wildcards in the value. It
		/// returns null when no wildcard applies and the operator maps to NO_OP.
		/// </summary>
		private ApacheHBaseSearchAttributes createAttribute(SqlExpression expr, string columnName, string value, string oper, bool not, Hashtable attributes)
		{
			ApacheHBaseSearchAttributes attrib;

			// Row-id comparisons become row-key filters. A trailing % alone becomes a PrefixFilter
			// on the value minus that character, ignoring both operator and not: 'abc%' gives
			// prefix abc.
			if(ApacheHBaseUtils.CompareStrs(columnName, ApacheHBaseConstants.ROWID))
			{
				// A leading % means ends-with, which is only available here as a substring test.
				// All % are stripped, the operator is ignored, and not picks EQUAL or NOT_EQUAL.
				// '%abc' therefore also matches keys that merely contain abc, so the result is
				// flagged partial; '%abc%' is a real contains and is not flagged.
				if(value.StartsWith("%"))
				{
					// We need a comparison that ends with, Substring handles this
					if(queryResults != null && !value.EndsWith("%"))
					{
						// Partial result set, since were doing a contains instead of a equals comparison
						queryResults.resultInfo = ResultInfo.Partial;
					}

					value = StringFunctions.Replace(value, "%", "");
					ApacheHBaseSearchRowKey request = new ApacheHBaseSearchRowKey(value);
					request.SetFilterType("SubstringComparator");
					request.SetOperator(not ? GetOperator("!=") : GetOperator("="));

					attrib = request;
				}
				else if(value.EndsWith("%"))
				{
					// We need a startswith comparison
					attrib = new ApacheHBaseSearchPrefix(value.Substring(0, value.Length - 1));
				}
				else if(!(GetOperator(oper).Equals("NO_OP")))
				{
					ApacheHBaseSearchRowKey request = new ApacheHBaseSearchRowKey(value);
					request.SetFilterType("BinaryComparator");
					// For a negated comparison the operator is flipped by GetNotOperator, so NOT
					// rowid > 'k' becomes LESS_OR_EQUAL.
					request.SetOperator(not ? GetNotOperator(oper) : GetOperator(oper));

					attrib = request;
				}
				else
				{
					attrib = null;
				}
			}
			else
			{
				// A missing column is added with a null value only when the table already has
				// entries; an empty table stays empty.
				if(attributes != null)
				{
					if(attributes.Count > 0)
					{
						if(!attributes.ContainsKey(columnName))
						{
							attributes[columnName] = null;
						}
					}
				}

				// A % anywhere in the value turns the test into a substring match with every %
				// removed, so 'a%b' looks for "ab". The operator is ignored except for NOT.
				if(value.IndexOf('%') >= 0)
				{
					value = StringFunctions.Replace(value, "%", "");
					ApacheHBaseSearchValue request = new ApacheHBaseSearchValue();
					request.SetColumnName(columnName);
					request.SetOperator(not ? GetOperator("!=") : GetOperator("="));
					request.SetPassIfMissing(true);
					request.SetFilterType("SubstringComparator");
					request.SetQueryConditionDescription(value);

					attrib = request;
				}
				else if(!(GetOperator(oper).Equals("NO_OP")))
				{
					ApacheHBaseSearchValue request = new ApacheHBaseSearchValue();
					request.SetColumnName(columnName);
					request.SetOperator(not ? GetNotOperator(oper) : GetOperator(oper));
					request.SetPassIfMissing(true);
					request.SetFilterType("BinaryComparator");
					request.SetQueryConditionDescription(value);

					attrib = request;
				}
				else
				{
					attrib = null;
				}
			}

			return attrib;
		}

		/// <summary>
		/// Keeps one comma-separated list per column: recording 1 and then 2 for column a leaves
		/// "1,2". A null table makes this a no-op.
		/// </summary>
		private void addToAttributes(Hashtable ht, string columnName, string val)
		{
			if(ht != null)
			{
				string key = columnName;

				if(ht.ContainsKey(key))
				{
					string curVal = (string)ht[key];
					ht.Remove(key);
					ht[key] = curVal + "," + val;
				}
				else
				{
					ht[key] = val;
				}
			}
		}

		/// <summary>
		/// Maps a SQL comparison string, matched exactly, to an HBase compare-operator name; any
		/// other string gives "NO_OP".
		/// </summary>
		private string GetOperator(string qlOperator)
		{
			string returnVal;

			if(qlOperator.Equals("="))
			{
				returnVal = "EQUAL";
			}
			else if(qlOperator.Equals(">"))
			{
				returnVal = "GREATER";
			}
			else if(qlOperator.Equals(">="))
			{
				returnVal = "GREATER_OR_EQUAL";
			}
			else if(qlOperator.Equals("<"))
			{
				returnVal = "LESS";
			}
			else if(qlOperator.Equals("<="))
			{
				returnVal = "LESS_OR_EQUAL";
			}
			else if(qlOperator.Equals("!="))
			{
				returnVal = "NOT_EQUAL";
			}
			else
			{
				returnVal = "NO_OP";
			}

			return returnVal;
		}

		private string GetNotOperator(string qlOperator)
		{
			// Operators are stored as negation pairs at indices 2n and 2n+1, so idx ^ 1 selects
			// the partner. ">" at 2 becomes "<=" at 3, and "=" at 0 becomes "!=" at 1. An operator
			// not in the table passes through unchanged.
			string[] operators = { "=", "!=", ">", "<=", ">=", "<" };
			int idx = Array.IndexOf(operators, qlOperator);

			return GetOperator(idx >= 0 ? operators[idx ^ 1] : qlOperator);
		}

	}

	internal abstract class ApacheHBaseSearchAttributes
	{
		/// <summary>
		/// Holds the comparison value, or the page size, that each subclass writes into its JSON.
		/// </summary>
		internal string queryConditionDescription;

		public abstract string ToJSONString();

		public ApacheHBaseSearchAttributes()
		{
		}

		public void SetQueryConditionDescription(string queryConditionDescription)
		{
			this.queryConditionDescription = queryConditionDescription;
		}
	}

	internal sealed class ApacheHBaseSearch : ApacheHBaseSearchAttributes
	{
		internal IList<ApacheHBaseSearchAttributes> attrs;
		internal int oper;

		public ApacheHBaseSearch()
		{
			attrs = new List<ApacheHBaseSearchAttributes>();
			oper = 0;		// AND
		}

		public void AddAttribute(ApacheHBaseSearchAttributes attrib)
		{
			if(attrib != null)
			{
				attrs.Add(attrib);
			}
		}

		public void SetOperator(int oper)
		{
			this.oper = oper;
		}

		public string GetOperator()
		{
			string returnVal;

			if(oper == 1)
			{
				returnVal = "MUST_PASS_ONE";
			}
			else
			{
				returnVal = "MUST_PASS_ALL";
			}

			return returnVal;
		}

		/// <summary>
		/// Two or more children produce a FilterList carrying the operator. A single child is
		/// emitted alone and the operator is dropped; no children give an empty string.
		/// </summary>
		public override string ToJSONString()
		{
			StringBuilder sb = new StringBuilder();

			if(attrs.Count > 1)
			{
				sb.Append("{\"type\":\"FilterList\",\"op\":\"").Append(GetOperator()).Append("\",\"filters\":[");
			}

			for(int i = 0;i < attrs.Count;i++)
			{
				sb.Append(attrs[i].ToJSONString());

				if(i < attrs.Count - 1)
				{
					sb.Append(",");
				}
			}

			if(attrs.Count > 1)
			{
				sb.Append("]}");
			}

			string returnVal = sb.ToString();
			return returnVal;
		}
	}

	internal sealed class ApacheHBaseSearchPage : ApacheHBaseSearchAttributes
	{
		public ApacheHBaseSearchPage(int pageSize)
		{
			this.SetQueryConditionDescription(StringFunctions.IntToStr(pageSize));
		}

		public override string ToJSONString()
		{
			// The page size is written as a JSON string, not a number.
			string returnVal = "{\"type\":\"PageFilter\",\"value\":\"" + this.queryConditionDescription + "\"}";

			return returnVal;
		}
	}

	internal sealed class ApacheHBaseSearchPrefix : ApacheHBaseSearchAttributes
	{
		public ApacheHBaseSearchPrefix(string value)
		{
			this.SetQueryConditionDescription(value);
		}

		public override string ToJSONString()
		{
			string returnVal = "{\"type\":\"PrefixFilter\",\"value\":\"" + StringFunctions.StringToBase64(this.queryConditionDescription) + "\"}";

			return returnVal;
		}
	}


	internal sealed class ApacheHBaseSearchRowKey : ApacheHBaseSearchAttributes
	{
		internal string op;
		internal string filterType;

		public ApacheHBaseSearchRowKey(string value)
		{
			this.SetQueryConditionDescription(value);
		}

		public void SetOperator(string oper)
		{
			this.op = oper;
		}

		public void SetFilterType(string filterType)
		{
			this.filterType = filterType;
		}

		public override string ToJSONString()
		{
			string returnVal = "{\"type\":\"RowFilter\",\"op\":\"" + this.op + "\",\"comparator\":{\"type\":\"" + this.filterType + "\",\"value\":\"" + this.GetConditionValue() + "\"}}";

			return returnVal;
		}

		private string GetConditionValue()
		{
			string returnVal;

			// Substring and regex comparators take the plain text; any other comparator gets the
			// value passed through StringToBase64.
			if(this.filterType == "SubstringComparator" || this.filterType == "RegexStringComparator")
			{
				returnVal = this.queryConditionDescription;
			}
			else
			{
				returnVal = StringFunctions.StringToBase64(this.queryConditionDescription);
			}

			return returnVal;
		}
	}

	internal sealed class ApacheHBaseSearchValue : ApacheHBaseSearchAttributes
	{
		internal string columnFamilyName;
		internal string columnQualifierName;
		internal string filterType;

		internal string op;
		internal bool passIfMissing = true;
		internal bool latestOnly = true;


		public ApacheHBaseSearchValue()
		{
		}

		public void SetColumnName(string colName)
		{
			// A name with no colon sets only the family and leaves the qualifier null.
			String[] colParts = StringFunctions.Split(colName, ":");
			columnFamilyName = colParts[0];

			if(colParts.Length > 1)
			{
				columnQualifierName = colParts[1];
			}
		}

		public void SetOperator(string oper)
		{
			this.op = oper;
		}

		public void SetPassIfMissing(bool passIfMissing)
		{
			this.passIfMissing = passIfMissing;
		}

		public void SetFilterType(string filterType)
		{
			this.filterType = filterType;
		}

		public override string ToJSONString()
		{
			// Unlike the row-key filter, only SubstringComparator gets plain text here. Every
			// other comparator value, as well as the family and the qualifier, goes through
			// StringToBase64.
			string returnVal = "{\"type\":\"SingleColumnValueFilter\",\"op\":\"" + op + "\",\"family\":\"" + StringFunctions.StringToBase64(columnFamilyName) + "\",\"qualifier\":\"" + StringFunctions.StringToBase64(columnQualifierName) + "\",\"ifMissing\":" + StringFunctions.BoolToStr(passIfMissing).ToLower() + ",\"latestVersion\":" + StringFunctions.BoolToStr(latestOnly).ToLower() + ",\"comparator\":{\"type\":\"" + filterType + "\",\"value\":\"" + (filterType.Equals("SubstringComparator") ? this.queryConditionDescription : StringFunctions.StringToBase64(this.queryConditionDescription)) + "\"}}";

			return returnVal;
		}
	}

	internal class ApacheHBaseQueryResult : IQueryEvaluationResult
	{
		/// <summary>
		/// For a fully supported SELECT, CanExecute leaves this unassigned unless createAttribute
		/// sets Partial.
		/// </summary>
		public ResultInfo resultInfo;

		public SQLQuery GetExecutableQuery()
		{
			return null;
		}

		public ResultInfo GetResultInfo()
		{
			return resultInfo;
		}

		public IList<object> GetUnsupportedElements()
		{
			return unsupportedElements;
		}

		public IList<object> unsupportedElements;
	}

	internal class ApacheHBaseQueryEvaluation : IQueryEvaluation
	{
		private ApacheHBaseConnection connection;

		/// <summary>
		/// Runs the generic SQL support check first. A fully supported SELECT is then resolved
		/// against its table schema and its WHERE clause built into filters, only to surface errors
		/// and partial results; the filter tree is thrown away. SetConnection must be called before
		/// this path is reached.
		/// </summary>
		public IQueryEvaluationResult CanExecute(SQLQuery query)
		{
			IQueryEvaluationResult returnRes;
			ApacheHBaseQueryResult evalResult = new ApacheHBaseQueryResult();
			ApacheHBaseSupportedSQLEvaluation queryEval = new ApacheHBaseSupportedSQLEvaluation();

			ResultInfo resInfo = queryEval.CanExecute(query).GetResultInfo();

			if(resInfo == ResultInfo.Full && query.GetQuery().GetStatementType() == StatementType.SELECT)
			{
				SqlQueryStatement select = query.GetQuery().GetSelect();
				IDictionary<string, Entity> tables;
				Entity table;

				try
				{
					tables = connection.GetTables(select);
					// The lookup uses the lowercased table name. A missing entry, like any other
					// schema error, is rethrown as CSQueryException.
					table = tables[select.GetTableName().ToLower()];
				}
				catch(Exception e)
				{
					throw new CSQueryException("Get table schema failed, " + ExceptionUtils.GetExceptionText(e));
				}

				ApacheHBaseAttributeBuilder filterBuilder = new ApacheHBaseAttributeBuilder();
				filterBuilder.setQueryResultsInfo(evalResult);
				Hashtable attributes = new Hashtable();

				// The attributes table starts empty, so no columns are recorded. The call matters
				// only for the exceptions it can throw and for marking evalResult Partial.
				filterBuilder.BuildRequest(select, null, table, attributes);
			}
			else
			{
				// Partial or no support, or a statement other than SELECT, is reported with the
				// generic result as it stands.
				evalResult.resultInfo = resInfo;
			}

			returnRes = evalResult;
			return returnRes;
		}

		public IDataConnection GetConnection()
		{
			IDataConnection returnVal = connection;
			return returnVal;
		}

		public void SetConnection(IDataConnection connection)
		{
			// The cast throws InvalidCastException for any other connection type.
			this.connection = (ApacheHBaseConnection)connection;
		}
	}
}
