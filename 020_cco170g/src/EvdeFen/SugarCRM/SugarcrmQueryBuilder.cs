/*
 * Turns a parsed SQL statement into the JSON fragments of a SugarCRM REST request: a filter from
 * the WHERE clause, field/value pairs for INSERT and UPDATE, and a sort list from ORDER BY.
 * parseWhere walks the condition tree recursively and writes each comparison into an AND list or
 * an OR list. mapValues looks up each column's type in the module info so that
 * convertValueBasedOnType can normalize dates, doubles and booleans. The filter, values and update
 * builders return an empty string when no module info was given or when nothing was produced.
 */
using System;
using System.Globalization;
using System.Text;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	internal class SugarcrmQueryBuilder : SqlQueryBuilder
	{
		private const int DataTypeBoolean = 3;
		private const int DataTypeDate = 5;
		private const int DataTypeDateTime = 6;
		private const int DataTypeDouble = 8;

		/// <summary>
		/// Culture name used to read double values; when it is blank, the current culture is used
		/// instead.
		/// </summary>
		private string _locale = null; 
		private SugarcrmModuleInfo _moduleInfo = null;
		
		public SugarcrmQueryBuilder(SugarcrmModuleInfo module, string locale)
		{
			_moduleInfo = module;
			_locale = locale;
		}
		
		
		public string buildFilterString(SqlParser parser)
		{
			if ( _moduleInfo == null )
			{
				return "";
			}
			
			StringBuilder result = new StringBuilder();
			
			StringBuilder andFilterBuilder=new StringBuilder();
			StringBuilder orFilterBuilder=new StringBuilder();		
			
			if ( parser != null && parser.GetSelect() != null && parser.GetSelect().GetCriteria() != null )
			{
				SqlConditionNode criteria = parser.GetSelect().GetCriteria();
				// The root's own operator picks the starting list: a top-level OR fills the $or
				// list, and anything else, including a single comparison, fills $and.
				parseWhere(criteria, andFilterBuilder, orFilterBuilder, criteria is SqlCondition && ((SqlCondition)criteria).GetLogicOp() == SqlLogicalOperator.Or, _moduleInfo);
			}
						
			if ( andFilterBuilder.Length > 0 )
			{
				result.Append("\"$and\":[" + andFilterBuilder.ToString() + "]");
			}
		
			if ( orFilterBuilder.Length > 0 )
			{
				if ( result.Length > 0  )
				{
					result.Append(",");
				}
				result.Append("\"$or\":[" + orFilterBuilder.ToString() + "]");
			}
			
			// For example, WHERE a = 1 AND b = 2 gives
			// "filter":[{"$and":[{"b":{"$equals":"2"}},{"a":{"$equals":"1"}}]}], with the right
			// side first because parseWhere visits it before the left.
			return result.Length > 0 ? "\"filter\":[{" + result.ToString() + "}]" : "";		
		}
		

		public string buildValuesString(SqlParser parser)
		{
			if ( _moduleInfo == null )
			{
				return "";
			}
			
			
			StringBuilder insertSb= new StringBuilder();
			
			if ( parser != null && parser.GetInsert() != null && parser.GetInsert().GetColumns() != null)
			{
				// Passing true drops blank values from an INSERT, while UPDATE keeps them so that
				// a field can be set to empty.
				mapValues(insertSb, _moduleInfo, parser.GetInsert().GetColumns(), true);
			}

			return insertSb.Length > 0 ? "{" + insertSb.ToString() + "}" : "";
		}
		
		public string buildUpdateString(SqlParser parser)
		{
			if ( _moduleInfo == null )
			{
				return "";
			}
			
			
			StringBuilder updateSb= new StringBuilder();
			
			if ( parser != null && parser.GetUpdate() != null && parser.GetUpdate().GetColumns() != null)
			{
				mapValues(updateSb, _moduleInfo, parser.GetUpdate().GetColumns(), false);
			}
			
			return updateSb.Length > 0 ? "{" + updateSb.ToString() + "}" : "";
		}
		
		public string buildOrderString(SqlParser parser)
		{
			StringBuilder orderBuilder = new StringBuilder();
			foreach (SqlOrderSpec orderColumn in parser.GetSelect().GetOrderBy())
			{
				if ( orderBuilder.Length > 0 )
				{
					orderBuilder.Append(",");
				}
				// ORDER BY Name DESC, id becomes "name:DESC,id:ASC"; any order other than
				// Ascending is written as DESC.
				orderBuilder.Append(orderColumn.GetOrder() == SqlOrder.Ascending?orderColumn.GetResolvedColumnName().ToLower() + ":ASC":orderColumn.GetResolvedColumnName().ToLower() + ":DESC");
			}
			return orderBuilder.ToString();
		}

		
		
		/// <summary>
		/// Recursive worker for buildFilterString: isInOrCondition tells which list the current
		/// level belongs to, and each comparison is appended, comma-separated, to andFilterBuilder
		/// or orFilterBuilder accordingly.
		/// </summary>
		void parseWhere(SqlConditionNode node, StringBuilder andFilterBuilder, StringBuilder orFilterBuilder, bool isInOrCondition, SugarcrmModuleInfo moduleInfo)
		{
		
			
			if ( node == null )
			{
				return;
			}
			
			if ( node is SqlCondition  )
			{
				SqlCondition sqlCondition = (SqlCondition)node;
				bool isOrCondition = false;
				switch ( sqlCondition.GetLogicOp())
				{
				case SqlLogicalOperator.And:
					isOrCondition = false;
					break;
					
				case SqlLogicalOperator.Or:
					isOrCondition = true;
					break;
				}
				
				// A group under the other operator, such as "a AND b" in "a AND b OR c", is built
				// apart and added to the enclosing list as one filter, so it keeps its meaning.
				if ( isOrCondition != isInOrCondition )
				{
					StringBuilder groupBuilder = new StringBuilder();
					// For a AND b OR c under an OR root, c goes straight into the $or list and the
					// AND side yields {"$and":[b,a]}, giving "$or":[c,{"$and":[b,a]}]. Passing
					// groupBuilder as both lists works because inside the group every comparison
					// uses the group's own operator.
					parseWhere(sqlCondition.GetRight(), groupBuilder, groupBuilder, isOrCondition, moduleInfo);
					parseWhere(sqlCondition.GetLeft(), groupBuilder, groupBuilder, isOrCondition, moduleInfo);
					StringBuilder listBuilder = isInOrCondition ? orFilterBuilder : andFilterBuilder;
					if ( groupBuilder.Length > 0 )
					{
						if ( listBuilder.Length > 0 )
						{
							listBuilder.Append(",");
						}
						listBuilder.Append("{\"" + (isOrCondition ? "$or" : "$and") + "\":[" + groupBuilder.ToString() + "]}");
					}
					return;
				}
				
				// When the operator matches the enclosing level, the children are flattened into
				// the current lists without a new group.
				parseWhere(sqlCondition.GetRight(), andFilterBuilder, orFilterBuilder, isOrCondition, moduleInfo);
				parseWhere(sqlCondition.GetLeft(), andFilterBuilder, orFilterBuilder, isOrCondition, moduleInfo);
			}
			
			else
			{
			SqlCriteria crit = (SqlCriteria)node;
			
			string operatorText = crit.GetOperatorAsString();

			SqlColumn column;
			SqlExpression valueExpr;
			
			string columnName;
			string value = "";
			
			string condition = "";
			
			if ( crit.GetLeft() is SqlColumn )
			{
				column = (SqlColumn)crit.GetLeft();
				valueExpr = crit.GetRight();
				columnName = column.GetColumnName().ToLower();
			}
			else if ( crit.GetRight() is SqlColumn )
			{
				column = (SqlColumn)crit.GetRight();
				valueExpr = crit.GetLeft();
				columnName = column.GetColumnName().ToLower();
			}
			else
			{
				// A comparison with no column on either side, such as 1 = 1, adds no filter.
				return;
			}
			
			bool shouldWrapValueInQuotes = true;
			
			if (operatorText.Equals("IN") || operatorText.Equals("NOT IN") )
			{
				shouldWrapValueInQuotes = false;
				
				condition = operatorText.Equals("IN") ? "$in" : "$not_in";
				StringBuilder inValues = new StringBuilder();
				
				// IN values are joined into a JSON array of strings, so the array itself is not
				// quoted again; a NULL item becomes an empty string.
				SqlExpressionList exprList = (SqlExpressionList)valueExpr;
				for(int i=0; i < exprList.GetExprList().Length; i++)
				{
					string quotedInValue = "";
					SqlValue paramValue=null;
					try {
						paramValue = exprList.GetExprList()[i].Evaluate();
					}
					catch (Exception e)
					{
						throw new SugarcrmException("", CommonUtils.GetStackTraceAsString(e));
					}
							
					if (paramValue.GetValueType() == SqlValueType.NULL)
					{
						quotedInValue = "";
					}
					else
					{
						quotedInValue = paramValue.GetValueAsString("").Trim();
					}
					
					// For date columns, each IN value is normalized through the date path of
					// convertValueBasedOnType.
					if (moduleInfo.getFieldForName(columnName).GetDataType() == DataTypeDate)
					{
						quotedInValue = convertValueBasedOnType(quotedInValue, DataTypeDateTime);
					}

					if ( inValues.Length > 0 )
					{
						inValues.Append(",");
					}
					
					inValues.Append("\""+CoreUtils.JSONEscape(quotedInValue,false)+"\"");
				}
				
				value = "["+inValues.ToString()+"]";
			}
			else
			{
				SqlValue paramValue = null;
				try
				{
					paramValue = valueExpr.Evaluate();
				}
				catch (Exception e)
				{
					throw new SugarcrmException("", CommonUtils.GetStackTraceAsString(e));
				}
				value = paramValue.GetValueAsString("");						
							
				if (operatorText.Equals("="))
				{
					condition="$equals";
				}
				else if (operatorText.Equals("<>") || operatorText.Equals("!=") )
				{
					condition = "$not_equals";
				}
				else if (operatorText.Equals(">="))
				{
					condition = "$gte";
				}
				else if (operatorText.Equals("<="))
				{
					condition = "$lte";
				}
				else if (operatorText.Equals("<"))
				{
					condition = "$lt";
				}
				else if (operatorText.Equals(">"))
				{
					condition = "$gt";
				}
				else if (operatorText.Equals("LIKE"))
				{
					// LIKE is mapped by where % appears: '%abc%' becomes $contains, '%abc' becomes
					// $ends, 'abc%' becomes $starts and 'abc' becomes $equals, and every % is then
					// removed from the value.
					if (value.StartsWith("%") && value.EndsWith("%") )
					{
						condition = "$contains";	
					}
					else if ( value.StartsWith("%") )
					{
						condition = "$ends";	
					}
					else if (value.EndsWith("%"))
					{
						condition = "$starts";	
					}
					else
					{
						condition = "$equals";
					}
					value = value.Replace("%", "");
				}
				else if (operatorText.Equals("IS"))
				{
					// IS and IS NOT are read as IS NULL and IS NOT NULL; the value is cleared here
					// and then sent as an empty string by the blank check below.
					value = "";
					condition = "$is_null";
				}
				else if (operatorText.Equals("IS NOT"))
				{
					value = "";
					condition = "$not_null";
				}

				else
				{
					throw new SugarcrmException("QueryItemImplException", "Unrecognised operator in WHERE clause: '" + operatorText + "'.");
				}
			}
				
			// Blank values are sent as the JSON literal "" and are not quoted a second time.
			if ( CoreUtils.IsNullOrWhiteSpace(value))
			{	
				value="\"\"";
				shouldWrapValueInQuotes = false;
			}
				
				
			// A column that carries other:relatedId from the column listing is a relate field, and
			// a filter on it is refused with a message naming its id column.
			for (int i = 0; i < _moduleInfo.getColumnCount(); i++)
			{
					if (_moduleInfo.getFieldNameForColumn(i) != null &&  
						_moduleInfo.getFieldNameForColumn(i).ToLower().Equals(columnName))
					{
						//found this column. if it has "other:relatedId" it's a relate field
						if (!CoreUtils.IsNullOrWhiteSpace(_moduleInfo.getFieldColumnExtraInfo(i, "other:relatedId")))
						{
							throw new SugarcrmException("SugarCRMException", CoreUtils.Format("SugarCRM does not support filtering related fields by anything other than id.  Use [{0}] instead of [{1}] in the WHERE clause.", _moduleInfo.getFieldColumnExtraInfo(i, "other:relatedId"), columnName));
						}					
					}
			}
				
			if ( !isInOrCondition )
			{
				if ( andFilterBuilder.Length > 0)
				{
					andFilterBuilder.Append(",");
				}

				// Each comparison becomes {"column":{"$op":value}}, with the column name
				// lowercased and escaped for JSON.
				andFilterBuilder.Append("{\"" + CoreUtils.JSONEscape(columnName, false) + "\":{\""+condition+"\":" + (shouldWrapValueInQuotes ? "\""+CoreUtils.JSONEscape(value, false)+"\"": value) + "}}");
			}
			else
			{
				if ( orFilterBuilder.Length > 0)
				{
					orFilterBuilder.Append(",");
				}

				orFilterBuilder.Append("{\""+CoreUtils.JSONEscape(columnName,false)+"\":{\""+condition+"\":" + (shouldWrapValueInQuotes ? "\""+CoreUtils.JSONEscape(value, false)+"\"" : value) + "}}");
			}
			} //if node instance of sqlcondition
		}
		
		/*
		  Convert value as needed before adding to SugarCRM request payload.	  
		     - Make booleans "true" or "false"
		     - Normalize dates
		     - Make doubles culture invariant
		  @param value - the value to adapt for SugarCRM
		  @param dataType - the data type to adapt as
		  @return - the value, adapted
		*/
		string convertValueBasedOnType(string value, int dataType)
		{
			string converted = value;
			
			if (dataType == DataTypeDate || dataType == DataTypeDateTime)
			{
				try
				{
					// Dates and datetimes are parsed and reformatted the same way, and a parse
					// failure becomes a SugarcrmException that names the value.
					TimeStamp ts = TimeStamp.ParseTimeStamp(converted, false, true);
					converted = ts.getDate("", false);
				}
				catch (Exception)
				{
					throw new SugarcrmException("Error", "Failed parsing date value ["+value+"]");
				}
			}
			else if (dataType == DataTypeDouble)
			{
				if (!CoreUtils.IsNullOrWhiteSpace(_locale))
				{
					// For example, with locale de-DE the text 1,5 becomes 1.5; a parse failure
					// here is not caught and surfaces as double.Parse's own exception.
					converted = double.Parse(converted, CultureInfo.GetCultureInfo(_locale)).ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					converted = double.Parse(converted, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);		
				}
			}
			else if (dataType == DataTypeBoolean)
			{
				try
				{
					bool boolValue = CoreUtils.ConvertObjectToBool(value,false);
					// Booleans are sent as lowercase true or false.
					converted = boolValue ? "true" : "false";
				}
				catch (Exception)
				{
					throw new SugarcrmException("Error", "Failed parsing boolean value ["+value+"]");
				}
			}
			
			return converted;
		}
		
		/*
		   Take a sqlvalue, determine type and insert into Json string builder in a way that SugarCRM will understand it
		*/
		void mapValues(StringBuilder sb, SugarcrmModuleInfo moduleInfo, SqlCollection<SqlColumn> columns, bool removeEmpty)
		{
			foreach (SqlColumn column in columns)
			{
				//Don't set formula columns.
				if(column is SqlFormulaColumn)
				{
					continue;
				}
				
				string columnName= column.GetColumnName();
				// -99 matches no type code, so a column missing from the module info has its value
				// passed through unconverted.
				int columnType = -99;


				SqlValue paramValue;
				try
				{
					paramValue = column.GetValueExpr().Evaluate();
				}
				catch (Exception e)
				{
					throw new SugarcrmException("", CommonUtils.GetStackTraceAsString(e));
				}
				
				string originalValue = paramValue.GetValueAsString("");
				
				for (int i = 0; i < moduleInfo.getColumnCount(); i++)
				{
					if ( moduleInfo.getFieldNameForColumn(i) != null &&  
						 moduleInfo.getFieldNameForColumn(i).ToLower().Equals(columnName.ToLower()))
					{
						columnType = moduleInfo.getFieldTypeForColumn(i);
						break;
					}
				}
				
				// The skip happens before the comma is added, so a dropped column leaves no empty
				// slot in the list.
				if ( removeEmpty && CoreUtils.IsNullOrWhiteSpace(originalValue) )
				{
					continue;
				}
				
				if(sb.Length > 0)
				{
					sb.Append(",");		
				}
				
				
				// NULL or blank values are sent as an empty string and are not converted.
				if ( paramValue.GetValueType().Equals(SqlValueType.NULL) || CoreUtils.IsNullOrWhiteSpace(originalValue))
				{
					sb.Append("\""+CoreUtils.JSONEscape(columnName.ToLower(),false)+"\": \"\"");
				}
				else
				{
					sb.Append("\""+CoreUtils.JSONEscape(columnName.ToLower(),false)+"\":\"" + CoreUtils.JSONEscape(convertValueBasedOnType(originalValue, columnType),false) + "\"");
				}
			}
		}
		

	}
}
