namespace dcp170D
{
	using System;
	using System.Runtime;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data.Common;
	using EvdeFen.Sql;
	
	//
	// Checks whether a query is supported and collects its columns and target table.
	//
	internal class GXM : Bk, IQueryEvaluationResult
	{
		// Target query
		private SQLQuery query;
		
		public GXM()
		{
		}
		
		/// <summary>Get analysis result of a specified statement</summary>
		protected internal override IQueryEvaluationResult Il(SqlQueryStatement statement)
		{
			// The evaluator itself serves as the evaluation result; the statement argument is not
			// inspected.
			IQueryEvaluationResult result = this;
			
			return result;
		}
		
		/// <summary>Get resultset's metadata</summary>
		/// <returns>result info</returns>
		public ResultInfo GetResultInfo()
		{
			ResultInfo result = ResultInfo.None;
			
			return result;
		}
		
		/// <summary>Native SQL conversion is not available; always returns null.</summary>
		/// <return>executable query</return>
		public SQLQuery GetExecutableQuery()
		{
			SQLQuery result = null;
			
			return result;
		}
		
		/// <summary>Constructor.</summary>
		/// <param name="query">target query</param>
		public GXM(SQLQuery query)
		{
			this.query = query;
		}
		
		/// <summary>Validate a target query</summary>
		public void R()
		{
			// Checks run in order: statement kind first, then joins, then ordering; the first
			// failure throws.
			SqlStatement statement = query.GetQuery().GetStatement();
			
			// Check query type
			if (statement == null || !(statement is SqlSelectStatement || statement is SqlInsertStatement || statement is SqlUpdateStatement || statement is SqlDeleteStatement))
			{
				throw new Exception("Only SELECT and simple UPDATE, INSERT, DELETE statements are supported");
			}
			
			// Check query type. Joins are not supported
			if (statement.IsJoinQuery())
			{
				throw new Exception("Joins are not supported");
			}
			
			// Check SELECT options
			if (statement is SqlSelectStatement && ((SqlSelectStatement) statement).GetOrderBy() != null && ((SqlSelectStatement) statement).GetOrderBy().Size() > 0)
			{
				throw new Exception("Not supported SELECT statement");
			}
		}
		
		/// <summary>Collect the columns of the target query</summary>
		/// <param name="columns">receives column name and alias pairs</param>
		/// <param name="expressions">expressions corresponding to the columns</param>
		/// <returns>target table name</returns>
		public string C(NNI<string[]> columns, NNI<SqlExpression> expressions)
		{
			SqlStatement statement = query.GetQuery().GetStatement();
			System.Collections.Generic.IList<SqlColumn> sqlColumns = statement.GetColumns();
			
			// Both lists are the caller's, filled in step.
			foreach (SqlColumn column in sqlColumns)
			{
				// Each entry is a two-element pair of column name then alias; consumers read
				// element 0 as the name.
				columns.Add(new string[]{column.GetColumnName(), column.GetAlias()});
				expressions.Add(column.GetExpr());
			}

			string tableName = statement.GetTableName();

			return tableName;
		}
		
		/// <summary>Retrieve unsupported elements in SQL statement to evaluate query by query processor.</summary>
		/// <returns>unsupported SQL elements</returns>
		public NNI<Object> GetUnsupportedElements()
		{
			NNI<Object> result = null;
			
			return result;
		}
	}
}
