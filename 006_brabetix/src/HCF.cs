/*
 * Splits an UPDATE or UPSERT into up to three queries by grouping its SET columns on the
 * datasourcedatatype that each column's table mapping gives: State or Status first, then Owner,
 * then every other mapped column. A query that does not parse, any other statement type, and an
 * update that carries a SELECT come back alone and unchanged. Each group becomes a new query,
 * built from a clone of the parsed statement that keeps only that group's columns. Failures while
 * mapping tables or rebuilding SQL surface as JI with the "CoreException" code and only the
 * original message.
 */
using System;
using System.Web;

using EvdeFen.Sql;

using brabetix;

namespace brabetix {
	internal class HCF : Pa {
		public EvdeFen.Sql.SQLQuery[] UE(vR vars, EvdeFen.Sql.SQLQuery query) {
			EvdeFen.Sql.SqlParser sqlParser = query.GetQuery();
			if (sqlParser == null) {
				return new EvdeFen.Sql.SQLQuery[] { query };
			}
			EvdeFen.Sql.StatementType stmtType = sqlParser.GetStatementType();
			if (stmtType != EvdeFen.Sql.StatementType.UPDATE && stmtType != EvdeFen.Sql.StatementType.UPSERT) {
				return new EvdeFen.Sql.SQLQuery[] { query };
			}
			if (sqlParser.GetUpdate().GetSelect() != null) {
				return new EvdeFen.Sql.SQLQuery[] { query };
			}
			CCU<EvdeFen.Sql.SQLQuery> splitQueries = new CCU<EvdeFen.Sql.SQLQuery>();
			CCa<string, Ix> tableMapping;
			try {
				tableMapping = vars.w(sqlParser.GetStatement());
			} catch (Exception ex) {
				throw new JI("CoreException", ex.Message);
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> editableColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> ownerColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> readonlyColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlParser.GetStatement().GetColumns();
			for (int i = 0; i < columns.Size(); i++) {
				EvdeFen.Sql.SqlColumn column = columns.Get(i);
				// A column without its own table belongs to the statement's target table. The name
				// is lowercased before lookup, so the mapping keys from vars.w are matched in
				// lower case.
				string tableName = column.GetTable() == null ? sqlParser.GetStatement().GetTableName() : column.GetTableName();
				// Columns whose table has no mapping are dropped from every split query; they are
				// sent only when no column has a mapping and the query comes back unchanged.
				if (!tableMapping.ContainsKey(tableName.ToLower())) {
					continue;
				}
				Ix map = tableMapping.J(tableName.ToLower());
				string type = map.Uq(column.GetColumnName(), "datasourcedatatype");
				// The checks run in this order, so each column lands in exactly one group. For
				// example, three columns typed State, Owner and String give three queries, in the
				// order state, owner, rest.
				if (RO.sQ(type, "State") || RO.sQ(type, "Status")) {
					editableColumns.Add(column);
					continue;
				}
				if (RO.sQ(type, "Owner")) {
					ownerColumns.Add(column);
					continue;
				}
				readonlyColumns.Add(column);
			}
			// The three blocks differ only in the column set. Each clones the statement, keeps
			// that group's columns, builds SQL with parameter values resolved, parses it again and
			// wraps it in a new query with 1 as the second argument.
			if (editableColumns.Size() > 0) {
				try {
					EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
					sqlBuilder.GetBuildOptions().SetResolveParameterValues(true);
					EvdeFen.Sql.SqlStatement newStatement = (EvdeFen.Sql.SqlStatement) sqlParser.GetStatement().Clone();
					newStatement.SetColumns(editableColumns);
					splitQueries.Add(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build(newStatement)), 1));
				} catch (Exception ex) {
					throw new JI("CoreException", ex.Message);
				}
			}
			if (ownerColumns.Size() > 0) {
				try {
					EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
					sqlBuilder.GetBuildOptions().SetResolveParameterValues(true);
					EvdeFen.Sql.SqlStatement newStatement = (EvdeFen.Sql.SqlStatement) sqlParser.GetStatement().Clone();
					newStatement.SetColumns(ownerColumns);
					splitQueries.Add(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build(newStatement)), 1));
				} catch (Exception ex) {
					throw new JI("CoreException", ex.Message);
				}
			}
			if (readonlyColumns.Size() > 0) {
				try {
					EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
					sqlBuilder.GetBuildOptions().SetResolveParameterValues(true);
					EvdeFen.Sql.SqlStatement newStatement = (EvdeFen.Sql.SqlStatement) sqlParser.GetStatement().Clone();
					newStatement.SetColumns(readonlyColumns);
					splitQueries.Add(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build(newStatement)), 1));
				} catch (Exception ex) {
					throw new JI("CoreException", ex.Message);
				}
			}
			// If no column matched a mapped table, the query comes back unchanged.
			return splitQueries.t() == 0 ? new EvdeFen.Sql.SQLQuery[] { query } : splitQueries.h();
		}
	}
}
