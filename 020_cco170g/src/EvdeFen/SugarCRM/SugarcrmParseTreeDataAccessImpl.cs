using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	// Turns a parsed statement on a module into the EXECUTEOPERATION call: SELECT gets the records
	// (WHERE as the filter, ORDER BY, LIMIT/OFFSET, following next_offset to the last page),
	// INSERT creates a record, UPDATE and DELETE change the record named by WHERE Id = value.
	// The query's parameters are bound to its markers first.
	internal class SugarcrmParseTreeDataAccessImpl : ProxyIDataAccess
	{
		private const string ExecuteOperation = "MELMETRO.SUGARCRMADOOPS.EXECUTEOPERATION";

		private Connection _conn;

		public SugarcrmParseTreeDataAccessImpl(IDataAccess next) : base(next)
		{
		}

		public override void SetConnection(IDataConnection connection)
		{
			// Kept here because operations run on the Connection itself. It is still passed on so
			// lower layers use the same connection.
			_conn = (Connection)connection;
			base.SetConnection(connection);
		}

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			SqlParser parser = query.GetQuery();
			SqlStatement statement = parser == null ? null : parser.GetStatement();
			if (statement == null)
			{
				throw new SugarcrmException("SugarCRMError", "Unsupported statement: [" + query + "].");
			}
			// Bound before any builder reads the statement, so the filter and postdata hold the
			// values and not the markers.
			parser.BindParameters(parameters);

			// Goes through the chain, so any cache below is used. The module name then comes from
			// the reply, in its own spelling.
			TableInfo[] tables = GetTables("", "", statement.GetTableName());
			if (tables.Length == 0)
			{
				throw new SugarcrmException("SugarCRMError", "Unknown module: [" + statement.GetTableName() + "].");
			}
			string module = tables[0].GetTableName();
			ColumnInfo[] columns = GetColumns("", "", module);
			SugarcrmModuleInfo moduleInfo = new SugarcrmModuleInfo(columns);
			SugarcrmQueryBuilder builder = new SugarcrmQueryBuilder(moduleInfo, _conn.GetConnectionProperty("Locale"));

			HashMap<string, string> values = new HashMap<string, string>();
			values.put("module", module);
			switch (parser.GetStatementType())
			{
				case StatementType.SELECT:
					return Select(parser, builder, values, columns, maxRows);
				case StatementType.INSERT:
					values.put("method", "POST");
					values.put("postdata", builder.buildValuesString(parser));
					break;
				case StatementType.UPDATE:
					values.put("method", "PUT");
					values.put("id", GetId(statement.GetCriteria()));
					values.put("postdata", builder.buildUpdateString(parser));
					break;
				case StatementType.DELETE:
					string id = GetId(statement.GetCriteria());
					values.put("method", "DELETE");
					values.put("id", id);
					// JSONEscape is called with quote false, so the quotes around the id are
					// written here.
					values.put("postdata", "{\"id\":\"" + CoreUtils.JSONEscape(id, false) + "\"}");
					break;
				default:
					throw new SugarcrmException("SugarCRMError", "Unsupported statement: [" + query + "].");
			}
			// Set for every write, never for SELECT.
			values.put("singleValuedResponse", "true");
			ArrayList<HashMap<string, string>> rows = _conn.ExecuteOperation(ExecuteOperation, values).getResults();
			// Rows affected is the number of rows the call returned.
			return new SugarcrmResultSet(columns, rows, rows.Count);
		}

		private IResultSet Select(SqlParser parser, SugarcrmQueryBuilder builder, HashMap<string, string> values, ColumnInfo[] columns, int maxRows)
		{
			SqlQueryStatement select = parser.GetSelect();
			values.put("filter", builder.buildFilterString(parser));
			values.put("order_by", builder.buildOrderString(parser));
			// LIMIT wins over maxRows; a value of 0 or less in both means no cap. With no LIMIT
			// and maxRows 50, the cap is 50.
			int limit = select.GetLimit() > 0 ? select.GetLimit() : maxRows;
			if (limit > 0)
			{
				values.put("max_num", ConvertUtils.ConvertIntToString(limit));
			}
			if (select.GetOffset() > 0)
			{
				values.put("offset", ConvertUtils.ConvertIntToString(select.GetOffset()));
			}

			ArrayList<HashMap<string, string>> rows = new ArrayList<HashMap<string, string>>();
			while (true)
			{
				ArrayList<HashMap<string, string>> page = _conn.ExecuteOperation(ExecuteOperation, values).getResults();
				rows.AddRange(page);
				// The next offset comes from the last row of the page. A page with no token ends
				// the paging.
				string next = page.Count > 0 ? page[page.Count - 1].get("rows@next") : null;
				if (CoreUtils.IsNullOrWhiteSpace(next) || (limit > 0 && rows.Count >= limit))
				{
					break;
				}
				// The token replaces the starting offset for the next page.
				values.put("offset", next);
			}
			if (limit > 0 && rows.Count > limit)
			{
				// Pages can pass the cap. With limit 30 and pages of 20, 40 rows are fetched and
				// 10 are dropped.
				rows.RemoveRange(limit, rows.Count - limit);
			}

			List<ColumnInfo> resultColumns = new List<ColumnInfo>();
			// SELECT * keeps every field in module order. Otherwise the fields follow the select
			// list, renumbered from 0.
			if (select.IsAsteriskQuery())
			{
				resultColumns.AddRange(columns);
			}
			else
			{
				SugarcrmModuleInfo moduleInfo = new SugarcrmModuleInfo(columns);
				foreach (SqlColumn column in select.GetColumns())
				{
					ColumnInfo field = moduleInfo.getFieldForName(column.GetColumnName());
					if (field == null)
					{
						throw new SugarcrmException("SugarCRMError", "Unknown column: [" + column.GetColumnName() + "].");
					}
					resultColumns.Add(new ColumnInfo(resultColumns.Count, field));
				}
			}
			// -1 because a SELECT reports no affected row count.
			return new SugarcrmResultSet(resultColumns.ToArray(), rows, -1);
		}

		// The value of the WHERE Id = value condition that names the record.
		private string GetId(SqlConditionNode criteria)
		{
			// Accepts Id = value or value = Id, with the name in any case. Anything but a single =
			// comparison on Id throws.
			SqlCriteria crit = criteria as SqlCriteria;
			if (crit != null && crit.GetOperatorAsString().Equals("="))
			{
				SqlColumn column = (crit.GetLeft() as SqlColumn) ?? (crit.GetRight() as SqlColumn);
				SqlExpression value = crit.GetLeft() is SqlColumn ? crit.GetRight() : crit.GetLeft();
				if (column != null && column.GetColumnName().Equals("id", StringComparison.OrdinalIgnoreCase))
				{
					return value.Evaluate().GetValueAsString("");
				}
			}
			throw new SugarcrmException("SugarCRMError", "UPDATE and DELETE need the condition WHERE Id = value.");
		}
	}
}
