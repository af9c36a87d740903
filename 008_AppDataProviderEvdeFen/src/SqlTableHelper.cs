/*
 * Builds single SQL statements through SqlBuilder and runs them on a provider: drop a table,
 * rename it, delete all of its rows, or copy rows with INSERT … SELECT *. It also offers name
 * comparison and column lookup. Each statement method runs one query and closes any result set in
 * a finally block, so an error from ExecuteQuery reaches the caller after the cleanup. Errors from
 * Close are ignored everywhere except in RenameTable, where they propagate.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen
{
	internal sealed class SqlTableHelper
	{
		/// <summary>
		/// When caseSensitive is true, the names are compared with string.Equals and two nulls
		/// count as equal; otherwise the result comes from StringUtil.lu.
		/// </summary>
		public static bool NamesEqual(string first, string second, bool caseSensitive)
		{
			bool result;
			bool flag = !caseSensitive;
			if (!flag)
			{
				result = first == null ? second == null : first.Equals(second);
			}
			else
			{
				result = StringUtil.lu(first, second);
			}
			return result;
		}

		/// <summary>
		/// Returns the position of the first matching column, or -1 when none matches. For example,
		/// columns [Id, Name] with "Name" give 1.
		/// </summary>
		public static int FindColumnIndex(ColumnInfo[] columns, string columnName, bool caseSensitive)
		{
			int num = 0;
			foreach (ColumnInfo columnInfo in columns)
			{
				bool flag = SqlTableHelper.NamesEqual(columnName, columnInfo.GetColumnName(), caseSensitive);
				if (flag)
				{
					return num;
				}
				num++;
			}
			return -1;
		}

		public static void DropTable(BaseProvider provider, SqlTable table)
		{
			SqlDropStatement sqlDropStatement = new SqlDropStatement(null);
			sqlDropStatement.SetTable(table);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlDropStatement);
			SQLQuery query = new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1);
			IResultSet iresultSet = null;
			try
			{
				iresultSet = provider.ExecuteQuery(query, new QueryParameterCollection(), 0);
			}
			finally
			{
				bool flag = iresultSet != null;
				if (flag)
				{
					try
					{
						iresultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public static void RenameTable(BaseProvider provider, SqlTable table, SqlTable newTable)
		{
			SqlAlterTableStatement sqlAlterTableStatement = new SqlAlterTableStatement(null);
			// Only the name of newTable is used, because a fresh SqlTable is built from GetName()
			// alone.
			ReNameTableAction reNameTableAction = new ReNameTableAction(new SqlTable(newTable.GetName()));
			sqlAlterTableStatement.SetAlterTableAction(reNameTableAction);
			sqlAlterTableStatement.SetTable(table);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlAlterTableStatement);
			SQLQuery query = new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1);
			IResultSet iresultSet = null;
			try
			{
				iresultSet = provider.ExecuteQuery(query, new QueryParameterCollection(), 0);
			}
			finally
			{
				bool flag = iresultSet != null;
				if (flag)
				{
					// This Close call is not wrapped, so a failure here propagates, unlike in the
					// other helpers.
					iresultSet.Close();
				}
			}
		}

		public static void DeleteAllRows(BaseProvider provider, SqlTable table)
		{
			// A delete statement with no condition removes every row of the table.
			SqlDeleteStatement sqlDeleteStatement = new SqlDeleteStatement(null);
			sqlDeleteStatement.SetTable(table);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlDeleteStatement);
			SQLQuery query = new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1);
			IResultSet iresultSet = null;
			try
			{
				iresultSet = provider.ExecuteQuery(query, new QueryParameterCollection(), 0);
			}
			finally
			{
				bool flag = iresultSet != null;
				if (flag)
				{
					try
					{
						iresultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		public static void CopyTable(BaseProvider provider, SqlTable source, SqlTable target)
		{
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(null);
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			// The wildcard selects every source column, so the target must accept them in the
			// source's column order.
			columns.Add(new SqlWildcardColumn());
			sqlSelectStatement.SetColumns(columns);
			sqlSelectStatement.SetTable(source);
			SqlInsertStatement sqlInsertStatement = new SqlInsertStatement(null);
			sqlInsertStatement.SetTable(target);
			sqlInsertStatement.SetSelect(sqlSelectStatement);
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			sqlBuilder.SetStatement(sqlInsertStatement);
			SQLQuery query = new SQLQuery(SqlParser.Parse(sqlBuilder.Build()), 1);
			IResultSet iresultSet = null;
			try
			{
				iresultSet = provider.ExecuteQuery(query, new QueryParameterCollection(), 0);
			}
			finally
			{
				bool flag = iresultSet != null;
				if (flag)
				{
					try
					{
						iresultSet.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
