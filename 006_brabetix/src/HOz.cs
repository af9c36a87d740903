/*
 * Rewrites a SUM formula column whose single argument is a value expression into COUNT over a
 * wildcard column of the same table, keeping the original alias. Columns of any other shape pass
 * through unchanged.
 */
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using EvdeFen.Sql;
namespace brabetix
{
	internal class HOz : SqlModifier
	{
		protected internal override SqlColumn Visit(SqlColumn b)
		{
			if (!(b is SqlFormulaColumn))
				return b;
			SqlFormulaColumn formula = (SqlFormulaColumn)b;
			if (!RO.sQ(formula.GetColumnName(), "SUM"))
				return b;
			if (formula.GetParameters() == null || formula.GetParameters().Size() != 1)
				return b;
			SqlExpression parameter = formula.GetParameters().Get(0);
			if (!(parameter is SqlValueExpression))
				return b;
			SqlValueExpression value = (SqlValueExpression)parameter;
			// Only an argument for which RO.x returns 1 is rewritten; any other value throws
			// rather than being passed through.
			if (1 != RO.x(value.GetParameterValueAsString(), 0))
				throw HRQ.A("", RO.so("The parameters of aggregate function {0} is invalid.", new string[] { value.GetParameterValueAsString() }), new object[0]);
			SqlCollection<SqlExpression> countParameters = new SqlCollection<SqlExpression>();
			countParameters.Add(new SqlWildcardColumn(b.GetTable()));
			SqlFormulaColumn countColumn = new SqlFormulaColumn("COUNT", b.GetAlias(), countParameters);
			SqlColumn result = countColumn;
			return result;
		}
	}
}
