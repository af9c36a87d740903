using EvdeFen.Sql;
using System;

using Utils = rfo170L.Jhe;

namespace rfo170L
{
    /// <summary>
    /// Extends the QueryEvaluation class in order to implement custom query evaluations.
  /// </summary>
  internal class JcG : tu
  {        

        #region QueryEvaluation

        /// <summary>
        /// Evaluates whether a column is supported.
        /// </summary>
        /// <param name="column">The column to evaluate.</param>
        /// <returns>Whether the column is supported.</returns>
        protected internal override bool Tm(SqlColumn column)
        {
            try
            {
                // Formula columns are test-translated first; if that throws mw, the column is
                // reported unsupported through TY and base.Tm is never consulted.
                if (column is SqlFormulaColumn)
                {
                    evaluator.o(query, (SqlFormulaColumn)column, new crZ(), true);
                }
                return base.Tm(column);
            }
            catch (mw)
            {
                TY(column);
                return false;
            }
        }

        /// <summary>
        /// Evaluates whether a join is supported.
        /// </summary>
        /// <param name="join">The join to evaluate.</param>
        /// <returns>Whether the join is supported.</returns>
        protected internal override bool TT(SqlJoin join)
        {
            try
            {
                ti _expResolver = (ti)arh.GetFunctionResolver();
                string joinCond = evaluator.b(_expResolver, query);

                evaluator.o();
                evaluator.b();

                // A join condition that comes back as "*" cannot be pushed down, so it is routed
                // into the same mw path that reports the join as unsupported.
                if (joinCond.Equals("*"))
                    throw new mw("", "invalid_join");

                evaluator.l();
                return true;
            }
            catch (mw)
            {
                return false;
            }
        }

        /// <summary>
        /// The custom evaluation for functions.
        /// </summary>
        /// <param name="f">The function node.</param>
        /// <returns>Whether the function is supported.</returns>
        protected internal override bool TQ(SqlExpression f)
        {
            try
            {
                // Only whether U throws matters; a call that returns normally means the function
                // is supported.
                evaluator.U();
                return true;
            }
            catch (mw)
            {
                TY(f);
                return false;
            }
        }

        bool isExpressionsEvaluated = false;
        bool isExpressionsSupported = false;

        /// <summary>
        /// The custom evaluation for expressions.
        /// </summary>
        /// <param name="e">The expression node.</param>
        /// <returns>Whether the expression is supported.</returns>
        protected internal override bool TG(SqlExpression e)
        {
            // The expression check runs once per statement and its result is reused for every
            // later expression; TX resets the flag so each new statement is checked again.
            if (!isExpressionsEvaluated)
            {
                JcS eval = new JcS(arh, query);
                try
                {
                    // Any exception, not only mw, marks expressions as unsupported, so an
                    // unexpected failure in the evaluator falls back to client-side evaluation
                    // instead of failing the query.
                    eval.x(true);
                    isExpressionsSupported = true;
                }
                catch (Exception)
                {
                    isExpressionsSupported = false;
                }
                finally
                {
                    isExpressionsEvaluated = true;
                }
            }
            return isExpressionsSupported;
        }


        JcS evaluator = null;
        SqlQueryStatement query = null;

        /// <summary>
        /// The custom evaluation for the SqlQueryStatement. This is called after all other evaluations for a "select" query.
  /// </summary>
  /// <param name="statement">The statement.</param>
  /// <returns>The result of the query evaluation, and what types of query execution methods can be used.</returns>
  protected internal override IQueryEvaluationResult TX(SqlQueryStatement statement)
        {
            // TX runs before the per-node checks for each select, so the cached expression result
            // and the evaluator must be reset here, or a previous statement's answers would leak
            // into this one.
            isExpressionsEvaluated = false;
            query = statement;
            evaluator = new JcS(arh, statement);
            IQueryEvaluationResult res = base.TX(statement);
            return res;
        }

        #endregion
    }
}
