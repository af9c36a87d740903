/*
 * Turns a parsed SQL statement into the separate clause strings of a relationship-based query:
 * select list, WHERE and HAVING text, GROUP BY, ORDER BY, table aliases, result column mappings,
 * and the date range of a GetDeleted request. Most public getters first call QualifyStatement. For
 * a select it runs once and fills the shared state: remaining criteria, table set, join flags, and
 * the matched relationships built from column metadata fetched through the connection. Joins then
 * split two ways: child-to-parent joins become dotted relationship paths on the base table, while
 * parent-to-child joins become sub-selects inside the column list. The column list is cached after
 * its first successful build.
 */
using System;
using System.Collections;
using EvdeFen.Sql;
using EvdeFen;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Data.SqlTypes;
using System.Security;
using System.Resources;
using System.Security.Permissions;
using System.Diagnostics;

namespace rfo170L {
	/// <summary>
	/// Wraps one statement and its connection. The fields below are filled lazily by
	/// QualifyStatement and are never reset, so each statement needs its own instance.
	/// </summary>
	internal class JcS : QS {
		/// <summary>
		/// Base table followed by every joined table, each unwrapped by N to its innermost table;
		/// set in QualifyStatement and used by l to decide whether Id columns are added for
		/// multi-table selects.
		/// </summary>
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> _tables;
		/// <summary>
		/// Cache of the select list built by l; once set, later calls return it without re-running
		/// any of l's checks.
		/// </summary>
		private string _columnsString = null;
		/// <summary>
		/// One matched relationship per join, in join order, produced by k during
		/// GenerateRelationshipInformation; column tokens, table join names and alias lists are all
		/// derived by scanning it.
		/// </summary>
		private ccY<JcY> _tableJoins = new ccY<JcY>();
		/// <summary>
		/// Right-hand values of WHERE conditions on pseudo columns, keyed by the column name as
		/// written; GetMatchedJoin reads the SFRealtionshipType entry to force a parent-to-child
		/// match.
		/// </summary>
		private cJJ<string, string> _pseudoColumnValues = new cJJ<string, string>();
		/// <summary>
		/// Lower-case names treated as pseudo columns: a WHERE condition on one is moved into
		/// _pseudoColumnValues, and a select column with such a name is skipped by l.
		/// </summary>
		private cJJ<string, string> _pseudoColumns = new cJJ<string, string>();
		/// <summary>
		/// Set once the select has at least one join; with it, column names everywhere are
		/// rewritten through GetColumnToken.
		/// </summary>
		private bool _hasJoins = false;
		/// <summary>
		/// Set for a non-empty GROUP BY; y only emits group field mappings when this and _hasJoins
		/// both hold.
		/// </summary>
		private bool _isGroupByQuery = false;
		/// <summary>
		/// Set only by an INNER join matched as parent-to-child; an outer join of that kind raises
		/// _parentToChildJoinCount but leaves this false.
		/// </summary>
		private bool _hasParentToChildJoin = false;
		private bool _isInnerChildToParentQuery = false;
		// For queries with joins, selecing too many columns on one
		// relationship causes an error. So condider it as child-to-parent
		// relationship if more than one child-to-parent reltionship
		// selected
		private int _parentToChildJoinCount = 0;
		/// <summary>
		/// Lower-cased child table name mapped to the relationship name placed after FROM in that
		/// child's sub-select; tables listed here are left out of the main WHERE and their columns
		/// move into the sub-select.
		/// </summary>
		private cJJ<string, string> _childRelationships = new cJJ<string, string>();
		// The starting table name in the query.
		private string _tableName = "";
		/// <summary>
		/// WHERE tree left after pseudo-column conditions and, with joins, equality join conditions
		/// were removed.
		/// </summary>
		private EvdeFen.Sql.SqlConditionNode _criteria = null;
		/// <summary>
		/// Guards the select path of QualifyStatement so it runs once; the GetDeleted path has no
		/// guard and re-reads the statement on every call.
		/// </summary>
		private bool _qualified = false;
		/// <summary>
		/// Bounds filled by SetGetDeletedDates from the &gt; / &gt;= and &lt; / &lt;= comparisons;
		/// both stay null until e or P triggers parsing.
		/// </summary>
		private string _deletedStartDate = null;
		private string _deletedEndDate = null;

		/// <summary>
		/// Used for every column metadata lookup and, for sub-queries, handed to the nested
		/// instance and asked for its function resolver.
		/// </summary>
		private EvdeFen.Sql.IDataConnection _connection = null;

		private EvdeFen.Sql.SqlStatement _statement = null;
		/// <summary>
		/// Same object as _statement when it is a select, otherwise null, so select-only paths in x
		/// and w can test it directly.
		/// </summary>
		private EvdeFen.Sql.SqlSelectStatement _selectStatement = null;

		public JcS(EvdeFen.Sql.IDataConnection conn, EvdeFen.Sql.SqlStatement stmt) {
			_connection = conn;
			_statement = stmt;
			if (stmt is EvdeFen.Sql.SqlSelectStatement) {
				// A non-select statement leaves _selectStatement null, which makes x and w return
				// empty strings.
				_selectStatement = (EvdeFen.Sql.SqlSelectStatement)stmt;
			}
		}

		/// <summary>
		/// Builds the WHERE text. Without parent-to-child joins the whole remaining criteria tree
		/// is rendered. With them, only conditions whose left column names the base table are kept,
		/// then each joined table that is not a child relationship adds its own conditions with
		/// AND; child-table conditions are rendered inside their sub-selects by l instead.
		/// isPreSqlCriteria makes conditions that cannot be expressed throw instead of being
		/// dropped.
		/// </summary>
		public string x(bool isPreSqlCriteria) {
			QualifyStatement();

			crZ criteriaString = new crZ();
			SqlConditionNode newCriteria = _criteria;

			// The statement's original criteria is tested, not _criteria, so a WHERE made only of
			// join conditions passes this test but renders nothing after those conditions were
			// removed.
			if (_selectStatement != null && _selectStatement.GetCriteria() != null) {
				if (_hasJoins && _parentToChildJoinCount > 0) {
					// Hack to select from parent-to-child tables
					// Need to get criteria referring only to parent table
					Jcr newCriteriaForParentTable = GetCriteriaForTable(_tableName, (EvdeFen.Sql.SqlExpression)_criteria);
					if (newCriteriaForParentTable != null) {
						this.GenerateCriteriaString(newCriteriaForParentTable.h, criteriaString, _selectStatement, false, isPreSqlCriteria);
					}

					SqlCollectionEnum<EvdeFen.Sql.SqlJoin> iter = _selectStatement.GetJoins().GetEnumerator();
					{
						for (; iter.MoveNext();) {
							SqlJoin join = (SqlJoin)iter.Current;
							string joinTableName = join.GetTableName();

							// Child tables are keyed in lower case, hence the lowered lookup;
							// their conditions belong to the sub-select built in l.
							if (_childRelationships.ContainsKey(joinTableName.ToLower()))
								continue;

							// Need to get criteria referring only to
							// joined table.
							newCriteriaForParentTable = GetCriteriaForTable(joinTableName, (EvdeFen.Sql.SqlExpression)_criteria);
							if (newCriteriaForParentTable != null) {
								// A separator is needed only when earlier tables already produced
								// text; e.g. base gives (Name = 'A') and a joined table gives
								// (Type = 'B'), combined as (Name = 'A') AND (Type = 'B').
								if (criteriaString.J() > 0)
									criteriaString.FV(" AND ");
								this.GenerateCriteriaString(newCriteriaForParentTable.h, criteriaString, _selectStatement, false, isPreSqlCriteria);
							}
						}
					}
				} else {
					this.GenerateCriteriaString(newCriteria, criteriaString, _selectStatement, false, isPreSqlCriteria);
				}
			}
			string whereClause = criteriaString.ToString();
			return whereClause;
		}

		/// <summary>
		/// Builds the HAVING text from the select's having tree, or an empty string when there is
		/// none. A single comparison goes to GenerateHavingCriteria, which needs a one-parameter
		/// aggregate on its left side.
		/// </summary>
		public string w() {
			QualifyStatement();

			crZ havingBuilder = new crZ();
			if (_selectStatement != null && _selectStatement.GetHavingClause() != null) {
				BuildCriteriaString(_selectStatement.GetHavingClause(), havingBuilder, _selectStatement, true, true, false);
			}
			string having = havingBuilder.ToString();
			return having;
		}

		/// <summary>
		/// Builds the select list once and caches it. Columns are gathered first, then rendered one
		/// by one: constants are dropped, formulas go through o, and plain columns become
		/// join-qualified names, deduplicated on their lower-cased form. Columns of parent-to-child
		/// child tables are held back and later emitted as one sub-select per child relationship.
		/// With no columns the result is "*"; when columns exist but none produce text, it throws.
		/// </summary>
		public string l() {
			QualifyStatement();

			if (_columnsString != null) {
				return _columnsString;
			}

			crZ ci = new crZ();
			SqlCollection<EvdeFen.Sql.SqlColumn> cc = _statement.GetColumns();
			// The statement is cast to a select without a type check, so l is only usable for
			// select statements.
			SqlCollection<EvdeFen.Sql.SqlExpression> dd = ((EvdeFen.Sql.SqlSelectStatement)_statement).GetGroupBy();
			ccY<EvdeFen.Sql.SqlColumn> renameList = new ccY<EvdeFen.Sql.SqlColumn>();
			if (cc != null) {
				// allWildcard starts true only without GROUP BY and is cleared by any wildcard
				// column or any formula whose upper-cased name is in Jce.a.
				bool allWildcard = dd.Size() == 0;
				cJJ<string, string> tableTable = new cJJ<string, string>();
				for (SqlCollectionEnum<EvdeFen.Sql.SqlColumn> iter = cc.GetEnumerator(); iter.MoveNext();) {
					EvdeFen.Sql.SqlColumn column = iter.Current;

					renameList.Add(column);

					string tableName = column.GetTableName();
					if (tableName != null) {
						tableTable.P(tableName, tableName);
					}

					if (column is EvdeFen.Sql.SqlFormulaColumn) {
						string columnName = ((EvdeFen.Sql.SqlFormulaColumn)column).GetColumnName().ToUpper();
						foreach (string function in Jce.a)
							if (function.Equals(columnName)) {
								allWildcard = false;
								break;
							}
					} else if (column is EvdeFen.Sql.SqlWildcardColumn) {
						allWildcard = false;
					}
				}
				// With several tables and no such column, an Id column per table is queued, e.g.
				// Contact joined to Account adds Contact.Id and Account.Id after the selected
				// columns.
				if (allWildcard && _tables.Size() > 1) {
					{
						for (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlTable> iter = _tables.GetEnumerator(); iter.MoveNext();) {
							EvdeFen.Sql.SqlTable table = iter.Current;
							renameList.Add(new EvdeFen.Sql.SqlGeneralColumn(table, "Id"));
						}
					}
				}
			}
			if (_statement is EvdeFen.Sql.SqlSelectStatement && renameList.g() > 0) {
				ccY<string> selectRenameList = new ccY<string>();
				crr colFields = new crr();
				int fieldIndex = 1;
				{
					for (crG<EvdeFen.Sql.SqlColumn> iter = renameList.A(); iter.MoveNext();) {
						EvdeFen.Sql.SqlColumn column = iter.get_Current();
						if (column is EvdeFen.Sql.SqlConstantColumn) {
							continue;
						}
						if (column is EvdeFen.Sql.SqlFormulaColumn) {
							EvdeFen.Sql.SqlFormulaColumn formulaColumn = (EvdeFen.Sql.SqlFormulaColumn)column;
							// Formula columns render straight into ci through o, including their
							// own leading comma, and skip deduplication.
							this.o(_statement, formulaColumn, ci, false);
							continue;
						}
						Jct build = new Jct();
						build.g = column.GetColumnName();
						if (_hasJoins) {
							// Without joins the bare column name is used; with joins the token's g
							// value carries the relationship path built by GetColumnToken.
							build = this.GetColumnToken(column);
						}

						string cfield2 = build.g.ToLower();
						// Duplicates are found on the lower-cased rendered name, so Name and name,
						// or two aliases resolving to the same path, appear once; pseudo columns
						// never appear.
						if (colFields.Contains(cfield2) || _pseudoColumns.ContainsKey(cfield2)) {
							continue;
						}

						colFields.Add(cfield2);

						if (_hasJoins) {
							// A column whose leading table segment is a child of a parent-to-child
							// join is held for that child's sub-select rather than the main list.
							if (_parentToChildJoinCount > 0 && _childRelationships.ContainsKey(GetTableNameFromColumn(build.g))) {
								selectRenameList.Add(build.g);
								continue;
							}
						}
						if (ci.J() > 0) {
							ci.FV(",");
						}
						ci.FV(build.g);
						// Under GROUP BY with joins, a column whose table name passes the check
						// gets a trailing alias from GetGroupFieldName, e.g. Account_Name for
						// Account.Name; fieldIndex moves on only after the check against
						// "GroupField" + fieldIndex.
						if (((EvdeFen.Sql.SqlSelectStatement)_statement).GetGroupBy() != null && ((EvdeFen.Sql.SqlSelectStatement)_statement).GetGroupBy().Size() > 0 && !po.eX(column.GetTableName()) && _hasJoins) {
							String fieldName = GetGroupFieldName(column.GetTableName() + "_" + column.GetColumnName(), fieldIndex);
							if (po.ey(fieldName, "GroupField" + fieldIndex)) {
								fieldIndex++;
							}
							ci.FV(" " + fieldName);
						}
					}
				}

				// With exactly one join, A gives the join column on the non-base side; when it was
				// not already selected it is added, into the child sub-select for a
				// parent-to-child join, otherwise appended once an INNER join linking the token's
				// two tables is found.
				SqlColumn criteriaColumn = A();
				if (criteriaColumn != null && _statement != null && ((EvdeFen.Sql.SqlSelectStatement)_statement).GetJoins() != null && ((EvdeFen.Sql.SqlSelectStatement)_statement).GetJoins().Size() > 0) {
					Jct build = this.GetColumnToken(criteriaColumn);
					if (!colFields.Contains(build.g.ToLower())) {
						if (_parentToChildJoinCount > 0 && _childRelationships.ContainsKey(GetTableNameFromColumn(build.g))) {
							selectRenameList.Add(build.g);
						} else {
							SqlCollection<EvdeFen.Sql.SqlJoin> joins = ((EvdeFen.Sql.SqlSelectStatement)_statement).GetJoins();
							{
								for (SqlCollectionEnum<EvdeFen.Sql.SqlJoin> iter = joins.GetEnumerator(); iter.MoveNext();) {
									EvdeFen.Sql.SqlJoin join = iter.Current;
									EvdeFen.Sql.SqlCriteria joinCriteria = (EvdeFen.Sql.SqlCriteria)join.GetCondition();
									string joinLeftName = joinCriteria.GetResolvedLeftName();
									string joinRightName = joinCriteria.GetResolvedRightName();
									string joinLeftTable = (po.V(joinLeftName.ToLower(), false, "."))[0];
									string joinRightTable = (po.V(joinRightName.ToLower(), false, "."))[0];
									// Both table names of the token are compared lower-cased
									// against the table part of each resolved join side; only
									// INNER joins qualify and the first match stops the search.
									if ((joinLeftTable.Equals(build.N.ToLower()) || joinRightTable.Equals(build.N.ToLower())) && (joinLeftTable.Equals(build.A.ToLower()) || joinRightTable.Equals(build.A.ToLower())) && join.GetJoinType() == EvdeFen.Sql.JoinType.INNER) {
										// For joins
										ci.FV(",").FV(build.g);
										break;
									}
								}
							}
						}
					}
				}

				// Reached when columns were given but none produced text, e.g. a select of
				// constant columns only.
				if (ci.J() == 0) {
					throw new mw("InvalidJoin", "You must select at least one column from each of the join tables. No column from " + _tableName + " was selected.");
				}
				// Each child relationship gets a sub-select: its held-back columns whose
				// lower-cased name starts with the child table, FROM base table dot relationship
				// name, then the child's own WHERE and ORDER BY, e.g. ( SELECT Contact.Name FROM
				// Account.Contacts WHERE ... ) for a relationship named Contacts.
				if (_parentToChildJoinCount > 0) {
					crQ iter = _childRelationships.M();
					{
						for (; iter.FF();) {
							string childTable = (string)iter.FW();
							if (selectRenameList.g() > 0) {
								if (ci.J() > 0) {
									ci.FV(",");
								}
								ci.FV(" ( SELECT ");
								int c = 0;
								for (crG<string> iter2 = selectRenameList.A(); iter2.MoveNext();) {
									String enCol = iter2.get_Current();
									if (enCol.ToLower().StartsWith(childTable)) {
										if (c++ > 0) {
											ci.FV(", ");
										}
										ci.FV(enCol);
									}
								}
								ci.FV(" FROM " + _tableName + "." + _childRelationships.U(childTable));
								// Child conditions are rendered with isPreSqlCriteria false, so
								// ones that cannot be expressed are dropped rather than rejected
								// here.
								Jcr criteriaForChildTable = GetCriteriaForTable(childTable, (EvdeFen.Sql.SqlExpression)_criteria);

								crZ criteriaString2 = new crZ();
								if (criteriaForChildTable != null) {
									this.GenerateCriteriaString(criteriaForChildTable.h, criteriaString2, (EvdeFen.Sql.SqlSelectStatement)_statement, false, false);
								}
								string criteriaWhere = criteriaString2.ToString();
								if (criteriaWhere.Length > 2) {
									criteriaWhere = crd.l(criteriaWhere, 1, criteriaWhere.Length - 1);
									ci.FV(" WHERE " + criteriaWhere);
								}
								// GetOrderBy keeps only sort columns whose token belongs to this
								// child table.
								string sortOrder = GetOrderBy(childTable);
								if (!sortOrder.Equals("")) {
									ci.FV(" ORDER BY " + sortOrder);
								}
								ci.FV(" ) ");
							}
						}
					}
				}

				// GROUP BY with a parent-to-child join is rejected only after the list is built;
				// the throw happens before the cache is set, so a later call repeats the work and
				// throws again.
				if (_hasJoins && dd != null && dd.Size() > 0) {
					if (_parentToChildJoinCount > 0) {
						throw new mw("InvalidQuery", "GROUP BY clause cannot be used with parent-to-child relationship (join) queries. Switch the order of tables in your query to use the child-to-parent relationship.");
					}
				}
			}
			if (ci.J() == 0) {
				ci.FV("*");
			}
			// Once cached, later calls skip every check above, including the InvalidJoin and GROUP
			// BY errors.
			_columnsString = ci.ToString();
			string columns = _columnsString;
			return columns;
		}

		/// <summary>
		/// ORDER BY text for the base table only; with joins, sort columns whose token belongs to
		/// another table are left out.
		/// </summary>
		public string J() {
			QualifyStatement();

			string orderBy = GetOrderBy(_tableName);
			return orderBy;
		}

		/// <summary>
		/// For a GetDeleted statement the bounds are parsed on first demand, or again while the
		/// start is still empty; any other statement returns whatever was stored, normally null.
		/// </summary>
		public string e() {
			if (_statement is EvdeFen.Sql.SqlGetDeletedStatement) {
				if (_deletedStartDate == null || _deletedStartDate.Equals("")) {
					QualifyStatement();
					// One parse fills both bounds when the criteria hold both, so calling e then P
					// parses once.
					SetGetDeletedDates(_criteria, this.GetColumnsInfo(null, null, _statement.GetTableName()));
				}
			}
			string startDate = _deletedStartDate;
			return startDate;
		}

		/// <summary>
		/// Mirrors e for the upper bound, reparsing while the end is still null or empty.
		/// </summary>
		public string P() {
			if (_statement is EvdeFen.Sql.SqlGetDeletedStatement) {
				if (_deletedEndDate == null || _deletedEndDate.Equals("")) {
					QualifyStatement();

					SetGetDeletedDates(_criteria, this.GetColumnsInfo(null, null, _statement.GetTableName()));
				}
			}
			string endDate = _deletedEndDate;
			return endDate;
		}

		//
		// Method : getGroupBy
		// Purpose: Used in generating the Group By Clause SOQL.
		//
		public string U() {
			QualifyStatement();

			string groupBy = "";
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupByExpressions = ((EvdeFen.Sql.SqlSelectStatement)_statement).GetGroupBy();
			if (groupByExpressions != null) {
				for (int i = 0; i < groupByExpressions.Size(); i++) {
					if (groupByExpressions.Get(i) is EvdeFen.Sql.SqlGeneralColumn) {
						EvdeFen.Sql.SqlGeneralColumn groupColumn = (EvdeFen.Sql.SqlGeneralColumn)groupByExpressions.Get(i);
						string columnName = groupColumn.GetColumnName();
						if (_hasJoins) {
							columnName = this.GetColumnToken(groupColumn).g;
						} else {
							columnName = groupColumn.GetColumnName();
						}
						if (groupBy.Equals("")) {
							groupBy = groupBy + columnName;
						} else {
							groupBy = groupBy + ", " + columnName;
						}
					} else if (groupByExpressions.Get(i) is EvdeFen.Sql.SqlFormulaColumn) {
						bool isDateFunction = false;
						// The full name is compared, not the bare function name, against each
						// entry of Jce.b.
						string formulaName = ((SqlFormulaColumn)groupByExpressions.Get(i)).GetFullName().ToUpper();
						for (int j = 0; j < Jce.b.Length; j++) {
							if (Jce.b[j].Equals(formulaName)) {
								isDateFunction = true;
								break;
							}
						}
						if (!isDateFunction) {
							throw JmH.d("500", "Only date aggregate functions are allowed as grouping expressions.");
						}
						crZ formula = new crZ();
						this.GenerateFormula(formula, (EvdeFen.Sql.SqlFormulaColumn)groupByExpressions.Get(i));
						if (groupBy.Equals("")) {
							groupBy += formula.ToString();
						} else {
							groupBy = groupBy + "," + formula.ToString();
						}
					}
				}
			}
			string result = groupBy;
			return result;
		}

		/// <summary>
		/// True only for upsert statements; the qualify step only changes state for select and
		/// GetDeleted statements.
		/// </summary>
		public bool d() {
			QualifyStatement();
			bool isUpsert;
			if (_statement is EvdeFen.Sql.SqlUpsertStatement) {
				isUpsert = true;
			} else {
				isUpsert = false;
			}
			return isUpsert;
		}

		/// <summary>
		/// For a select with exactly one join, returns the side of the join condition whose full
		/// name does not start with the base table name, e.g. base Contact and ON Contact.AccountId
		/// = Account.Id gives Account.Id. Zero or several joins, or a join without a single
		/// comparison as condition, give null.
		/// </summary>
		public SqlColumn A() {
			SqlColumn result = null;
			if (_statement is EvdeFen.Sql.SqlSelectStatement) {
				SqlCollection<SqlJoin> joins = ((EvdeFen.Sql.SqlSelectStatement)_statement).GetJoins();
				if ((_statement is EvdeFen.Sql.SqlSelectStatement) && joins != null && joins.Size() == 1) {
					SqlJoin join = joins.Get(0);
					if (join.GetCondition() == null) {
						RemoveJoinCriteria(_statement.GetCriteria(), joins);
					}
					if (join.GetCondition() != null && (join.GetCondition() is EvdeFen.Sql.SqlCriteria)) {
						EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)join.GetCondition();
						// Both sides are cast to columns, so a join condition comparing with a
						// literal fails here.
						SqlColumn first = (SqlColumn)criteria.GetLeft();
						SqlColumn second = (SqlColumn)criteria.GetRight();
						string name = _statement.GetTableName();
						if (first.GetFullName().ToLower().StartsWith(name.ToLower())) {
							result = second;
						} else {
							result = first;
						}
					}
				}
			}
			SqlColumn joinColumn = result;
			return joinColumn;
		}

		/// <summary>
		/// Lists each table once in first-seen order as name=alias, followed for parent-to-child
		/// joins by the relationship name on its own. For child-to-parent joins the joined side is
		/// recorded under the relationship name, e.g. Contact c joined to Account a via
		/// relationship Account gives "Contact=c,Account=a".
		/// </summary>
		public string r() {
			QualifyStatement();

			ccY<string> tables = new ccY<string>();
			cJJ<string, string> pairs = new cJJ<string, string>();

			for (crG<JcY> iter = _tableJoins.A(); iter.MoveNext();) {
				JcY pair = iter.get_Current();
				string other = pair.N.GetName();
				string me = pair.x.GetName();
				if (!pair.R) {
					other = pair.U;
				}
				if (!pairs.ContainsKey(me)) {
					pairs.P(me, me + "=" + pair.x.GetAlias());
					tables.Add(me);
				}
				if (!pairs.ContainsKey(other)) {
					pairs.P(other, other + "=" + pair.N.GetAlias());
					tables.Add(other);
				}
				if (pair.R) {
					string childName = pair.f;
					if (!pairs.ContainsKey(childName)) {
						pairs.P(childName, childName);
						tables.Add(childName);
					}
				}
			}
			crZ sb = new crZ();
			{
				for (crG<string> iter = tables.A(); iter.MoveNext();) {
					string elem = iter.get_Current();
					if (sb.J() > 0) {
						sb.FV(",");
					}
					sb.FV(pairs.U(elem));
				}
			}
			string tableAliases = sb.ToString();
			return tableAliases;
		}

		/// <summary>
		/// Reports whether any INNER parent-to-child join was matched; qualifying first makes the
		/// flag valid on the first call.
		/// </summary>
		public bool o() {
			QualifyStatement();
			bool hasParentToChildJoin = _hasParentToChildJoin;
			return hasParentToChildJoin;
		}

		/// <summary>
		/// Reports whether any INNER child-to-parent join was matched.
		/// </summary>
		public bool b() {
			QualifyStatement();
			bool isInnerChildToParentQuery = _isInnerChildToParentQuery;
			return isInnerChildToParentQuery;
		}

		//
		// Method : getColumns
		// Purpose: Gets the column name mappings to be used with the SOQL results.
		//
		public string y() {
			QualifyStatement();
			int groupFieldIndex = 1;
			ccY<string> mapped = new ccY<string>();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = _statement.GetColumns();
			// A statement without a column collection yields an empty mapping string rather than
			// failing.
			columns = columns == null ? new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>() : columns;
			crZ str = new crZ();
			EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> iter = columns.GetEnumerator();
			{
				for (; iter.MoveNext();) {
					EvdeFen.Sql.SqlColumn column = iter.Current;
					if (column is EvdeFen.Sql.SqlConstantColumn) {
						continue;
					}
					if (column is EvdeFen.Sql.SqlFormulaColumn) {
						str.FV(QQ.h((EvdeFen.Sql.SqlFormulaColumn)column) + "=" + column.GetAlias() + ";");
					}
					if (!mapped.Contains(column.GetFullName())) {
						if (_hasJoins) {
							if (!po.eX(column.GetTableName())) {
								string name = this.GetColumnToken(column).g.ToLower();
								if (name.Contains("owner.")) {
									str.FV(crd.J(name, name.IndexOf("owner")) + "=" + column.GetTable().GetAlias() + "." + column.GetColumnName() + ";");
								} else if (name.Contains("who.")) {
									str.FV(crd.J(name, name.IndexOf("who")) + "=" + column.GetTable().GetAlias() + "." + column.GetColumnName() + ";");
								} else if (name.Contains("what.")) {
									str.FV(crd.J(name, name.IndexOf("what")) + "=" + column.GetTable().GetAlias() + "." + column.GetColumnName() + ";");
								}
								mapped.Add(column.GetFullName());
							}
						}
						// groupFieldIndex advances in step with l's fieldIndex, since both walk
						// the columns in the same order under the same checks.
						if (_isGroupByQuery && _hasJoins) {
							EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = ((EvdeFen.Sql.SqlSelectStatement)_statement).GetGroupBy();
							if (groupBy != null && groupBy.Size() > 0 && !po.eX(column.GetTableName())) {
								string groupByName = this.GetGroupFieldName(column.GetTableName() + "_" + column.GetColumnName(), groupFieldIndex);
								str.FV(groupByName + "=" + column.GetTable().GetAlias() + "." + column.GetColumnName() + ";");
								if (po.ey(groupByName, "GroupField" + groupFieldIndex)) {
									groupFieldIndex++;
								}
								mapped.Add(column.GetFullName());
							}
						}
					}
				}
			}
			string mappings = str.ToString().ToLower();
			return mappings;
		}

		/// <summary>
		/// Collects values of columns written as relationship__r.field, formatted as
		/// &lt;name&gt;value&lt;/name&gt; with the name passed through po.eF and keyed by dest. The
		/// test requires the first dot to be the one right after __r: for "account__r.name" "__r."
		/// starts at 7, the dot is at 10 (7 + 3), and text follows the dot.
		/// </summary>
		public cJJ<string, string> Z() {
			cJJ<string, string> relatedValues = new cJJ<string, string>();
			for (int i = 0; i < _statement.GetColumns().Size(); i++) {
				String cName = _statement.GetColumns().Get(i).GetColumnName().ToLower();
				if (cName.IndexOf("__r.") > 0 && cName.IndexOf("__r.") + 3 == cName.IndexOf(".") && cName.Length > cName.IndexOf(".") + 1) {
					string dest = crd.l(cName, 0, cName.IndexOf('.'));
					cName = crd.J(cName, dest.Length + 1);
					string value = "";
					// A value expression that is missing or fails to evaluate is swallowed and
					// leaves the value empty, so that column adds nothing.
					try {
						value = _statement.GetColumns().Get(i).GetValueExpr().Evaluate().GetValueAsString("");
					} catch (Exception) {
					}
					if (!value.Equals("")) {
						relatedValues.P(dest, string.Format("<{0}>{1}</{0}>", po.eF(cName), value));
					}
				}
			}
			cJJ<string, string> result = relatedValues;
			return result;
		}

		//
		// Gets the column definitions of create table statements
		//
		public EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> lw() {
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> collection;
			if (_statement is EvdeFen.Sql.SqlCreateTableStatement) {
				try {
					EvdeFen.Sql.SqlCreateTableStatement createTableStatement = (EvdeFen.Sql.SqlCreateTableStatement)this._statement;
					collection = createTableStatement.GetColumnDefinitions();
				} catch (Exception ex) {
					throw new mu("Create table exception: " + po.mr(ex));
				}
			} else {
				collection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
			}

			SqlCollection<EvdeFen.Sql.SqlColumnDefinition> result = collection;
			return result;
		}

		//
		// Gets the column definitions of alter table statements
		//
		public EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> ll() {
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> collection;
			if (_statement is EvdeFen.Sql.SqlAlterTableStatement) {
				try {
					EvdeFen.Sql.SqlAlterTableStatement alterTableStatement = (EvdeFen.Sql.SqlAlterTableStatement)this._statement;
					collection = alterTableStatement.GetAlterTableAction().GetColumnDefinitions();
				} catch (Exception ex) {
					throw new mu("Alter table exception: " + po.mr(ex));
				}
			} else {
				collection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
			}

			SqlCollection<EvdeFen.Sql.SqlColumnDefinition> result = collection;
			return result;
		}

		/// <summary>
		/// Unlike ll, a statement that is not ALTER TABLE throws instead of returning a default.
		/// </summary>
		public EvdeFen.Sql.SqlAlterOptions lJ() {
			EvdeFen.Sql.SqlAlterOptions result;
			if (_statement is EvdeFen.Sql.SqlAlterTableStatement) {
				EvdeFen.Sql.SqlAlterTableStatement alterTableStatement = (EvdeFen.Sql.SqlAlterTableStatement)this._statement;
				result = alterTableStatement.GetAlterTableAction().GetAlterOption();
			} else {
				throw new mu("Invalid statement type");
			}

			return result;
		}

		//
		// Gets an extra info value of a column as an array.
		//
		private string[] GetExtraInfoArray(EvdeFen.Sql.ColumnInfo columnInfo, string infoName) {
			string[] result = new string[0];

			if (Joi.k(columnInfo, infoName) != null) {
				result = po.ej(Joi.k(columnInfo, infoName), false);
			}

			string[] values = result;
			return values;
		}

		//
		// Method : getNestedTable
		// Recurse down the nested join tables to find the inner-most
		// table.
		//
		public static EvdeFen.Sql.SqlTable N(EvdeFen.Sql.SqlTable table) {
			EvdeFen.Sql.SqlTable sqlTable;
			if (table.IsNestedJoinTable()) {
				sqlTable = N(table.GetNestedJoin());
			} else {
				sqlTable = table;
			}

			EvdeFen.Sql.SqlTable innerTable = sqlTable;
			return innerTable;
		}

		//
		// Method : getMatchedQP
		// Builds the relation between the two tables using either the relation shetween the two, or
		// if none is found, validates the criteria compares the fields, then validates the referencesTo entry for the two tables
		// Looks up the sf_metadata table to find the relation ship
		//
		private JcY GetMatchedJoin(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlTable joinedTable, EvdeFen.Sql.SqlCriteria joinCriteria, EvdeFen.Sql.JoinType joinType) {
			JcY sfTablesJoin = new JcY();
			string tableOne = table.GetName();
			string tableTwo = joinedTable.GetName();
			sfTablesJoin.K = false;
			sfTablesJoin.L = joinType;
			sfTablesJoin.x = table;
			sfTablesJoin.N = joinedTable;

			// Get the sf_metadata information
			crH<string> tables = new crH<string>();
			tables.Add(tableOne);
			tables.Add(tableTwo);
			cJJ<string, EvdeFen.Sql.ColumnInfo[]> metadata = GetColumnsInfoTable(null, null, tables);
			EvdeFen.Sql.ColumnInfo[] tableOneMetadata = metadata.U(tableOne.ToLower());
			EvdeFen.Sql.ColumnInfo[] tableTwoMetadata = metadata.U(tableTwo.ToLower());
			// Table-level child lists are read from the first ColumnInfo of each table only.
			string[] tableOneChildTablesArray = this.GetExtraInfoArray(tableOneMetadata[0], "childtables");
			string[] tableTwoChildTablesArray = this.GetExtraInfoArray(tableTwoMetadata[0], "childtables");
			string[] tableOneChildTablesRelatedFieldArray = this.GetExtraInfoArray(tableOneMetadata[0], "childtableRelatedFields");
			string[] tableTwoChildTablesRelatedFieldArray = this.GetExtraInfoArray(tableTwoMetadata[0], "childtableRelatedFields");
			string[] tableOneRelationshipName = this.GetExtraInfoArray(tableOneMetadata[0], "RelationshipNames");
			string[] tableTwoRelationshipName = this.GetExtraInfoArray(tableTwoMetadata[0], "RelationshipNames");
			// childtables and RelationshipNames must line up by index, because position h in one
			// names the relationship of position h in the other.
			if (tableOneChildTablesArray.Length != tableOneRelationshipName.Length || tableTwoChildTablesArray.Length != tableTwoRelationshipName.Length) {
				throw new mw("InternalError", "Unable to get the child tables and the relationship necessary to execute a join query.");
			}

			// get the reference to columns from the metadata
			cJJ<string, string> tableOneChildTablesRelatedFields = new cJJ<string, string>();
			cJJ<string, string> tableTwoChildTablesRelatedFields = new cJJ<string, string>();
			int h;
			for (h = 0; h < tableOneChildTablesRelatedFieldArray.Length; h++) {
				tableOneChildTablesRelatedFields.P(tableOneChildTablesRelatedFieldArray[h], tableOneChildTablesArray[h]);
			}
			for (h = 0; h < tableTwoChildTablesRelatedFieldArray.Length; h++) {
				tableTwoChildTablesRelatedFields.P(tableTwoChildTablesRelatedFieldArray[h], tableTwoChildTablesArray[h]);
			}

			// get the joined relational column
			string tableRelationshipType = _pseudoColumnValues.U("SFRealtionshipType");
			EvdeFen.Sql.SqlColumn criteriaTableColumn = null;
			EvdeFen.Sql.SqlColumn criteriaJoinedTableColumn = null;
			string criteriaColumnName = null;
			if (joinCriteria != null) {
				EvdeFen.Sql.SqlColumn left;
				EvdeFen.Sql.SqlColumn right;
				{
					left = (EvdeFen.Sql.SqlColumn)joinCriteria.GetLeft();
					right = (EvdeFen.Sql.SqlColumn)joinCriteria.GetRight();
					// The side whose table name equals table one exactly (case-sensitive) becomes
					// criteriaTableColumn; when neither side matches, only the referenceto and
					// child-list steps run.
					if (tableOne.Equals(left.GetTableName())) {
						criteriaTableColumn = left;
						criteriaJoinedTableColumn = right;
					} else if (tableOne.Equals(right.GetTableName())) {
						criteriaTableColumn = right;
						criteriaJoinedTableColumn = left;
					}
				}
			}
			if (criteriaTableColumn != null) {
				criteriaColumnName = criteriaTableColumn.GetColumnName();
				for (h = 0; h < tableTwoChildTablesRelatedFieldArray.Length; h++) {
					// Child-to-parent through the condition: table two lists table one as a child
					// via the base column; relationshipName and namepointing then come from table
					// one's matching column. The outer break stops at the first related-field
					// match even if no column matched.
					if (criteriaColumnName.Equals(tableTwoChildTablesRelatedFieldArray[h]) && crd.P(tableOne, tableTwoChildTablesArray[h])) {
						EvdeFen.Sql.ColumnInfo[] columnsInfo = metadata.U(tableOne.ToLower());
						for (int p = 0; p < columnsInfo.Length; p++) {
							EvdeFen.Sql.ColumnInfo columnInfo = columnsInfo[p];
							if (!crd.P(criteriaColumnName, columnInfo.GetColumnName())) {
								continue;
							}
							sfTablesJoin.K = true;
							sfTablesJoin.U = Joi.k(columnInfo, "relationshipName");
							sfTablesJoin.g = po.em(Joi.k(columnInfo, "namepointing"), false);
							sfTablesJoin.R = false;
							break;
						}
						break;
					}
				}
				// Parent-to-child through the condition: table one lists table two as a child via
				// the joined column and has a relationship name at that position.
				if (sfTablesJoin.U == null) {
					string joinedColumnName = criteriaJoinedTableColumn.GetColumnName();
					for (h = 0; h < tableOneChildTablesRelatedFieldArray.Length; h++) {
						if (joinedColumnName.Equals(tableOneChildTablesRelatedFieldArray[h]) && crd.P(tableTwo, tableOneChildTablesArray[h]) && !po.eX(tableOneRelationshipName[h])) {
							sfTablesJoin.K = true;
							sfTablesJoin.f = tableOneRelationshipName[h];
							sfTablesJoin.R = true;
							break;
						}
					}
				}
			}
			if (sfTablesJoin.U == null && sfTablesJoin.f == null) {
				EvdeFen.Sql.ColumnInfo[] columnsInfo2 = metadata.U(tableOne.ToLower());
				for (int p = 0; p < columnsInfo2.Length; p++) {
					EvdeFen.Sql.ColumnInfo columnInfo2 = columnsInfo2[p];
					string cltoColumnName = Joi.k(columnInfo2, "referenceto");
					// Rows are skipped unless the condition column, when there is one, is this row
					// and its referenceto text contains table two's lower-cased name.
					if (!(criteriaColumnName == null || crd.P(criteriaColumnName, columnInfo2.GetColumnName())) || po.eX(cltoColumnName) || !cltoColumnName.ToLower().Contains(tableTwo.ToLower())) {
						continue;
					}
					sfTablesJoin.U = Joi.k(columnInfo2, "relationshipName");
					sfTablesJoin.g = po.em(Joi.k(columnInfo2, "namepointing"), false);
					sfTablesJoin.K = true;
					sfTablesJoin.R = false;
					break;
				}

				// compare the related fields
				if (sfTablesJoin.U == null || (tableRelationshipType != null && crd.P(tableRelationshipType, "ParentToChild"))) {
					sfTablesJoin.U = null;
					for (h = 0; h < tableOneChildTablesArray.Length; h++) {
						string childTable = tableOneChildTablesArray[h].Trim();
						if (crd.P(childTable, tableTwo) && !tableOneRelationshipName[h].Trim().Equals("")) {
							sfTablesJoin.f = tableOneRelationshipName[h].Trim();
							sfTablesJoin.K = true;
							sfTablesJoin.R = true;
							break;
						}
					}
				}
			}

			return sfTablesJoin;
		}

		//
		// Method : getSFSqlColumnToken
		// Purpose: Gets the TKn object that represents the different parts of the column
		//
		private Jct GetColumnToken(EvdeFen.Sql.SqlColumn column) {
			// Plain form used everywhere in this class; the mapping text h includes the
			// relationship prefix.
			Jct sfColumn = GetColumnToken(column, false);
			return sfColumn;
		}

		//
		// Method : _getSFSqlColumnToken2
		// Purpose: Gets an object that represents the various portions of the column
		//
		private Jct GetColumnToken(EvdeFen.Sql.SqlColumn column, bool useColumnNameOnly) {
			Jct sfColumn = new Jct();
			sfColumn.A = column.GetTableName();
			// The default alias is the base table's, so a column without a table object is matched
			// as belonging to the base table.
			string aliasName = _statement.GetResolvedTable(_tableName).GetAlias();
			if (sfColumn.A == null) {
				sfColumn.A = _tableName;
			}
			sfColumn.F = column.GetColumnName();
			sfColumn.N = "";
			sfColumn.g = sfColumn.A + "." + sfColumn.F;
			if (column.GetTable() != null) {
				aliasName = column.GetTable().GetAlias();
			}
			string columnName = column.GetColumnName();

			{
				for (crG<JcY> iter = _tableJoins.A(); iter.MoveNext();) {
					JcY sffstmp = iter.get_Current();

					if (crd.P(aliasName, sffstmp.x.GetAlias())) {
						sfColumn.g = GetTableJoinName(sffstmp, _tableName) + "." + columnName;
						sfColumn.h = columnName + "=" + sffstmp.x.GetName() + "_" + columnName;
						sfColumn.N = sffstmp.x.GetName();
					}

					if (crd.P(aliasName, sffstmp.N.GetAlias())) {
						if (sffstmp.R) {
							sfColumn.g = sffstmp.N.GetName() + "." + columnName;
							sfColumn.h = sffstmp.f + "_records_" + columnName + "=" + sffstmp.N.GetName() + "_" + columnName;
							sfColumn.N = sffstmp.N.GetName();
						} else {
							// The join's g flag, set from the namepointing metadata entry,
							// restricts the fields reachable through the relationship to the fixed
							// list in CheckColumnAvailableForXRef.
							if (sffstmp.g) {
								this.CheckColumnAvailableForXRef(columnName, sffstmp.U, _tableName);
							}
							sfColumn.g = GetTableJoinName(sffstmp, _tableName) + "." + sffstmp.U + "." + columnName;
							if (useColumnNameOnly) {
								sfColumn.h = columnName + "=" + sffstmp.N.GetName() + "_" + columnName;
							} else {
								sfColumn.h = sffstmp.U + "_" + columnName + "=" + sffstmp.N.GetName() + "_" + columnName;
							}
							// Child-to-parent columns report the base side's table in N, so
							// GetOrderBy treats them as sorting the base table.
							sfColumn.N = sffstmp.x.GetName();
						}
					}
				}
			}

			return sfColumn;
		}

		//
		// Method : _columnNameAvailableForXRef
		// Purpose: Checks wheter the column is available for Xref
		//
		private void CheckColumnAvailableForXRef(string columnName, string relationshipName, string tableName) {
			columnName = columnName.ToLower();
			// Names are lower-cased before comparison, so the check ignores case and the error
			// shows the lowered name.
			bool isAvailable = columnName.Equals("alias") || columnName.Equals("email") || columnName.Equals("firstname") || columnName.Equals("isactive") || columnName.Equals("lastname") || columnName.Equals("lastreferencedate") || columnName.Equals("lastvieweddate") || columnName.Equals("name") || columnName.Equals("nameoralias") || columnName.Equals("phone") || columnName.Equals("profileid") || columnName.Equals("recordtypeid") || columnName.Equals("title") || columnName.Equals("type") || columnName.Equals("userroleid") || columnName.Equals("username");
			if (!isAvailable) {
				throw new mu("The column " + columnName + " is not available for the relationship " + relationshipName + " on table " + tableName + ".");
			}
		}

		//
		// Method : _getTableJoinName
		// Purpose: Gets the Sql string that puts together all the different parts of the column
		//
		private string GetTableJoinName(JcY tableJoin, string tableName) {
			string tableJoinName = tableJoin.x.GetName();
			if (!crd.P(tableName, tableJoinName)) {
				{
					{
						for (crG<JcY> iter = _tableJoins.A(); iter.MoveNext();) {
							JcY parser = iter.get_Current();
							if (parser.N.GetName().ToLower().Equals(tableJoinName.ToLower()) && parser.U != null) {
								tableJoinName = parser.U;
								break;
							}
						}
					}
				}
			}
			string joinName = tableJoinName;
			return joinName;
		}

		//
		// Method : _generateRelationshipInformation
		// Purpose: Gates the realtionship information for the joined tables.
		//
		private void GenerateRelationshipInformation(EvdeFen.Sql.SqlSelectStatement statement) {
			EvdeFen.Sql.SqlTable table = N(statement.GetTable());
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins = statement.GetJoins();

			for (int h = 0; h < joins.Size(); h++) {
				EvdeFen.Sql.JoinType joinType = joins.Get(h).GetJoinType();
				JcY sfTablesJoin = this.k(table, joins.Get(h));

				if (sfTablesJoin.R) {
					if (joinType == EvdeFen.Sql.JoinType.INNER) {
						_hasParentToChildJoin = true;
					}
					// A parent-to-child match counts for any join type and records the child under
					// its lower-cased table name with the relationship name.
					_parentToChildJoinCount++;
					_childRelationships.P(sfTablesJoin.N.GetName().ToLower(), sfTablesJoin.f);
				} else {
					if (joinType == EvdeFen.Sql.JoinType.INNER) {
						_isInnerChildToParentQuery = true;
					}
				}
				_tableJoins.Add(sfTablesJoin);
			}
		}

		/// <summary>
		/// A missing ON condition is allowed and leaves matching to metadata alone; a compound
		/// condition or a FULL join throws before any metadata lookup, and no matching relationship
		/// throws InvalidJoin.
		/// </summary>
		public JcY k(EvdeFen.Sql.SqlTable baseTable, EvdeFen.Sql.SqlJoin join) {
			EvdeFen.Sql.SqlTable table = N(join.GetTable());
			EvdeFen.Sql.SqlConditionNode joinCriteria = join.GetCondition();
			EvdeFen.Sql.JoinType joinType = join.GetJoinType();
			EvdeFen.Sql.SqlCriteria jCriteria = null;
			if (joinCriteria != null) {
				if (joinCriteria is EvdeFen.Sql.SqlCriteria) {
					jCriteria = (EvdeFen.Sql.SqlCriteria)joinCriteria;
				} else {
					throw new mw("InvalidJoin", "Only one criteria may be specified for a join condition.");
				}
			}
			if (joinType == EvdeFen.Sql.JoinType.FULL) {
				throw new mw("InvalidJoin", "Salesforce does not support FULL joins. There is no valid relationship from table " + baseTable.GetName() + " to " + table.GetName() + " for the join condition specified in the query.");
			}

			// get the related table and the relationship between them
			JcY relStmt = this.GetMatchedJoin(baseTable, table, jCriteria, joinType);
			if (!relStmt.K) {
				throw new mw("InvalidJoin", "Salesforce allows you to join based on a relationship between tables. There is no valid relationship from table " + baseTable.GetName() + " to " + table.GetName() + " for the join condition specified in the query.");
			}
			return relStmt;
		}

		//
		// Method : _qualifyStmt
		// Purpose: Seperates the joins, while component and order by clauses
		//
		private void QualifyStatement() {
			if (_statement is EvdeFen.Sql.SqlSelectStatement) {
				if (!_qualified) {
					SqlSelectStatement stmt = (SqlSelectStatement)this._statement;
					_criteria = ExtractPseudoColumnCriteria((EvdeFen.Sql.SqlExpression)stmt.GetCriteria());
					_tableName = _statement.GetTableName();
					_tables = this.GetTableSet(_statement);
					if (stmt.GetJoins() != null && stmt.GetJoins().Size() > 0) {
						_hasJoins = true;
						EvdeFen.Sql.SqlConditionNode newCriteria = stmt.GetCriteria();
						_criteria = RemoveJoinCriteria(newCriteria, stmt.GetJoins());
						GenerateRelationshipInformation((EvdeFen.Sql.SqlSelectStatement)this._statement);
					}
					if (stmt != null && stmt.GetGroupBy() != null && stmt.GetGroupBy().Size() > 0) {
						_isGroupByQuery = true;
					}
					_qualified = true;
				}
			} else if (_statement is EvdeFen.Sql.SqlGetDeletedStatement) {
				// GetDeleted statements only get their table and raw criteria; no join or
				// pseudo-column handling applies.
				_tableName = _statement.GetTableName();
				_criteria = _statement.GetCriteria();
			}
		}

		//
		// Method : getTableSet
		// Purpose: Gets all the tables included in the SqlSelectStatement
		//
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> GetTableSet(EvdeFen.Sql.SqlStatement statement) {
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> toReturn = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
			if (statement.GetTable() != null) {
				toReturn.Add(N(statement.GetTable()));
			}
			if (statement is EvdeFen.Sql.SqlSelectStatement) {
				SqlCollection<EvdeFen.Sql.SqlJoin> joins = ((EvdeFen.Sql.SqlSelectStatement)statement).GetJoins();
				{
					for (SqlCollectionEnum<EvdeFen.Sql.SqlJoin> iter = joins.GetEnumerator(); iter.MoveNext();) {
						EvdeFen.Sql.SqlJoin oj = iter.Current;
						EvdeFen.Sql.SqlTable toJoin = N(oj.GetTable());
						if (toJoin != null) {
							toReturn.Add(toJoin);
						}
					}
				}
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tableSet = toReturn;
			return tableSet;
		}

		//
		//To get the order by clause
		//
		private string GetOrderBy(string tableName) {
			crZ orderByString = new crZ();
			if (_statement != null) {
				SqlSelectStatement stmt = (SqlSelectStatement)_statement;
				if (stmt.GetOrderBy() != null) {
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> specs = stmt.GetOrderBy();
					for (SqlCollectionEnum<EvdeFen.Sql.SqlOrderSpec> c = specs.GetEnumerator(); c.MoveNext();) {
						EvdeFen.Sql.SqlOrderSpec spec = c.Current;
						// Every sort expression is cast to a column, so sorting by a non-column
						// expression fails here.
						EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)spec.GetExpr();
						if (column is EvdeFen.Sql.SqlFormulaColumn) {
							crZ formula = new crZ();
							this.GenerateFormula(formula, (EvdeFen.Sql.SqlFormulaColumn)column);
							if (orderByString.J() > 0) {
								orderByString.FV(",");
							}
							orderByString.FV(formula.ToString());
							if (spec.GetOrder() == EvdeFen.Sql.SortOrder.Desc) {
								orderByString.FV(" DESC");
							}
						} else {
							string columnName = column.GetColumnName();
							if (_hasJoins) {
								Jct columnInfo = this.GetColumnToken(column);
								if (columnInfo.N.ToLower().Equals(tableName.ToLower())) {
									columnName = columnInfo.g;
								} else {
									columnName = "";
								}
							}
							if (!columnName.Equals("")) {
								if (orderByString.J() > 0) {
									orderByString.FV(", ");
								}
								orderByString.FV(columnName);
								orderByString.FV(" " + (spec.GetOrder() == EvdeFen.Sql.SortOrder.Asc ? "ASC" : "DESC"));
							}
						}
						if (spec.HasNulls()) {
							orderByString.FV(" NULLS " + (spec.IsNullsFirst() ? "FIRST" : "LAST"));
						}
					}
				}
			}
			string toReturn = orderByString.ToString();
			return toReturn;
		}

		/// <summary>
		/// Renders one aggregate with its QQ.h text appended, adding a leading comma when the
		/// builder already has text. COUNT() and COUNT(*) become COUNT(Id), and COUNT(DISTINCT x)
		/// becomes COUNT_DISTINCT(x) unless keepDistinct is set; any other function inside COUNT
		/// throws. The parameter list is changed in place, so later renderings of the same column
		/// see COUNT(Id).
		/// </summary>
		public void o(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.SqlFormulaColumn formulaColumn, crZ builder, bool keepDistinct) {
			if (builder.J() > 0) {
				builder.FV(",");
			}
			string name = formulaColumn.GetColumnName();
			if ("COUNT".Equals(name.ToUpper())) {
				if (formulaColumn.GetParameters().Size() == 0) {
					// in case count is being requested it has to
					// be converted to count(Id)
					formulaColumn.GetParameters().Add(new EvdeFen.Sql.SqlGeneralColumn("Id"));
				} else if (formulaColumn.GetParameters().Size() == 1) {
					EvdeFen.Sql.SqlExpression param = formulaColumn.GetParameters().Get(0);
					if (param is EvdeFen.Sql.SqlWildcardColumn) {
						formulaColumn.GetParameters().Clear();
						formulaColumn.GetParameters().Add(new EvdeFen.Sql.SqlGeneralColumn("Id"));
					} else if (param is EvdeFen.Sql.SqlFormulaColumn) {
						// SELECT COUNT(DISTINCT Id) FROM Account becomes
						// 'SELECT COUNT_DISTINCT(ID) FROM Account';
						EvdeFen.Sql.SqlFormulaColumn distinctParam = (EvdeFen.Sql.SqlFormulaColumn)param;
						if ("DISTINCT".Equals(distinctParam.GetColumnName().ToUpper())) {
							if (!keepDistinct) {
								name = "COUNT_DISTINCT";
								formulaColumn.GetParameters().Clear();
								if (distinctParam.GetParameters().Size() > 0) {
									EvdeFen.Sql.SqlExpression field = distinctParam.GetParameters().Get(0);
									formulaColumn.GetParameters().Add(field);
								} else {
									// COUNT(DISTINCT) with nothing inside falls back to Id.
									formulaColumn.GetParameters().Add(new EvdeFen.Sql.SqlGeneralColumn("Id"));
								}
							}
						} else {
							throw new mw("Distinct", distinctParam.GetColumnName() + " cannot be used with COUNT, only DISTINCT is allowed.");
						}
					}
				}
			}
			bool firstParam = true;

			// A MINDATE function is written as MIN.
			if (crd.P(name, "MINDATE")) {
				builder.FV("MIN" + "(");
			} else {
				builder.FV(name + "(");
			}

			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> params2 = formulaColumn.GetParameters();

			{
				for (EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlExpression> iter1 = params2.GetEnumerator(); iter1.MoveNext();) {
					EvdeFen.Sql.SqlExpression parameter = iter1.Current;
					// Parameters must be columns, except a DISTINCT formula inside COUNT that
					// keepDistinct left in place.
					if (!((parameter is EvdeFen.Sql.SqlColumn) || (formulaColumn.GetColumnName().ToUpper().Equals("COUNT") && parameter is EvdeFen.Sql.SqlFormulaColumn && ((EvdeFen.Sql.SqlFormulaColumn)parameter).GetColumnName().ToUpper().Equals("DISTINCT")))) {
						throw new mu("Only column names may be specified as inputs for server side formulas.");
					}
					EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)parameter;
					if (column is EvdeFen.Sql.SqlFormulaColumn) {
						builder.FV(column.GetColumnName() + "(");
						this.o(statement, (EvdeFen.Sql.SqlFormulaColumn)column, builder, keepDistinct);
						builder.FV(")");
					} else {
						if (!firstParam) {
							builder.FV(",");
						} else {
							firstParam = false;
						}
						string columnName = column.GetColumnName();
						if (_hasJoins) {
							// With joins each parameter becomes its join-qualified name.
							columnName = this.GetColumnToken(column).g;
						}
						builder.FV(columnName);
					}
				}
			}
			builder.FV(") ");
			builder.FV(QQ.h(formulaColumn));
		}

		// this method seperates out those parts of the criteria connected by an AND or an OR to apply to each table in the join
		// only processes the part related to the parent table
		private Jcr GetCriteriaForTable(string tableName, EvdeFen.Sql.SqlExpression expression) {
			Jcr apply2Table2;
			if (expression == null) {
				apply2Table2 = null;
			} else {
				Jcr apply2Table = new Jcr();
				apply2Table.A = tableName;

				if (expression is EvdeFen.Sql.SqlCondition) {
					EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
					Jcr lef = GetCriteriaForTable(tableName, condition.GetLeft());
					Jcr righ = GetCriteriaForTable(tableName, condition.GetRight());
					if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And) {
						if (lef == null || !lef.A.Equals(tableName)) {
							// left is not valid, check right:
							if (righ != null && righ.A.Equals(tableName)) {
								apply2Table = righ;
							} else {
								apply2Table = null;
							}
						} else if (righ == null || !righ.A.Equals(tableName)) {
							// only left is valid
							apply2Table = lef;
						} else {
							// both are valid
							// Can only use 'and' operator
							apply2Table.h = new EvdeFen.Sql.SqlCondition(lef.h, EvdeFen.Sql.SqlLogicalOperator.And, righ.h);
						}
					} else if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or) {
						if (lef == null && righ == null) {
							apply2Table = null;
						} else {
							if (lef == null || righ == null) {
								throw new mw("InvalidJoinCriteria", "You cannot use the OR operator between conditions of two different tables.");
							}
							apply2Table.h = new EvdeFen.Sql.SqlCondition(lef.h, EvdeFen.Sql.SqlLogicalOperator.Or, righ.h);
						}
					}
				} else {
					// A leaf counts only when its left side is a general column whose table name
					// matches.
					EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
					if (IsCriteriaForTable(tableName, criteria)) {
						apply2Table.h = criteria;
					} else {
						apply2Table = null;
					}
				}
				apply2Table2 = apply2Table;
			}

			return apply2Table2;
		}

		// Removes the criteria that are part of the join conditions
		private EvdeFen.Sql.SqlConditionNode RemoveJoinCriteria(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joins) {
			EvdeFen.Sql.SqlConditionNode sqlCriteriaNode;
			if (expression == null) {
				sqlCriteriaNode = null;
			} else if (expression is EvdeFen.Sql.SqlCondition) {
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
				if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And) {
					SqlConditionNode left = RemoveJoinCriteria(condition.GetLeft(), joins);
					SqlConditionNode right = RemoveJoinCriteria(condition.GetRight(), joins);
					if (left == null) {
						sqlCriteriaNode = right;
					} else if (right == null) {
						sqlCriteriaNode = left;
					} else {
						sqlCriteriaNode = new EvdeFen.Sql.SqlCondition(left, EvdeFen.Sql.SqlLogicalOperator.And, right);
					}
				} else {
					sqlCriteriaNode = (EvdeFen.Sql.SqlConditionNode)expression;
				}
			} else if (expression is EvdeFen.Sql.SqlConditionNot) {
				sqlCriteriaNode = (EvdeFen.Sql.SqlConditionNode)expression;
			} else {
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
				if (IsExpressionPartOfJoin(criteria, _tables, joins)) {
					sqlCriteriaNode = null;
				} else {
					sqlCriteriaNode = criteria;
				}
			}

			EvdeFen.Sql.SqlConditionNode newExpr = sqlCriteriaNode;
			return newExpr;
		}

		// Removes the criteria on pseudo columns and stores their values
		private EvdeFen.Sql.SqlConditionNode ExtractPseudoColumnCriteria(EvdeFen.Sql.SqlExpression expression) {
			SqlConditionNode newExpr;
			if (expression == null) {
				newExpr = null;
			} else if (expression is EvdeFen.Sql.SqlCondition) {
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
				if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And) {
					SqlConditionNode left = ExtractPseudoColumnCriteria(condition.GetLeft());
					SqlConditionNode right = ExtractPseudoColumnCriteria(condition.GetRight());
					if (left == null) {
						newExpr = right;
					} else if (right == null) {
						newExpr = left;
					} else {
						newExpr = new EvdeFen.Sql.SqlCondition(left, EvdeFen.Sql.SqlLogicalOperator.And, right);
					}
				} else {
					newExpr = (EvdeFen.Sql.SqlConditionNode)expression;
				}
			} else if (expression is EvdeFen.Sql.SqlConditionNot) {
				newExpr = (EvdeFen.Sql.SqlConditionNode)expression;
			} else {
				try {
					EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
					EvdeFen.Sql.SqlColumn columnCriteria = (EvdeFen.Sql.SqlColumn)criteria.GetLeft();
					string columnName = columnCriteria.GetColumnName();
					string valueCriteria = criteria.GetRight().Evaluate().GetValueAsString(null);
					if (_pseudoColumns.ContainsKey(columnName.ToLower())) {
						_pseudoColumnValues.P(columnName, valueCriteria);
						newExpr = null;
					} else {
						newExpr = criteria;
					}
				} catch (Exception e) {
					throw new mu(cko.J(e));
				}
			}
			EvdeFen.Sql.SqlConditionNode newExpr2 = newExpr;
			return newExpr2;
		}

		/// <summary>
		/// Only a general column on the left can tie a comparison to a table; formulas and literals
		/// on the left never match.
		/// </summary>
		private static bool IsCriteriaForTable(string tableName, EvdeFen.Sql.SqlCriteria criteria) {
			bool retVal = false;
			if (criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) {
				EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft();
				string cTableName = column.GetTableName();
				if (crd.P(cTableName, tableName)) {
					retVal = true;
				}
			}
			bool isForTable = retVal;
			return isForTable;
		}

		/// <summary>
		/// True for Column = Column equality without a parameter on the right, when metadata is
		/// found for both tables and either one is a join table. Metadata errors surface here as
		/// mu.
		/// </summary>
		private bool IsExpressionPartOfJoin(EvdeFen.Sql.SqlCriteria criteria, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlJoin> joinList) {
			bool partOfJoin = false;
			EvdeFen.Sql.ComparisonType operator2 = criteria.GetOperator();
			if (operator2 == EvdeFen.Sql.ComparisonType.EQUAL) {
				EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
				EvdeFen.Sql.SqlExpression right = criteria.GetRight();
				if (left is EvdeFen.Sql.SqlGeneralColumn && right is EvdeFen.Sql.SqlGeneralColumn) {
					if (!criteria.IsRightParameter()) {
						try {
							EvdeFen.Sql.ColumnInfo[] leftColumns = null;
							EvdeFen.Sql.ColumnInfo[] rightColumns = null;
							string leftTable = ((EvdeFen.Sql.SqlGeneralColumn)left).GetTableName();
							string rightTable = ((EvdeFen.Sql.SqlGeneralColumn)right).GetTableName();
							if (leftTable != null) {
								leftColumns = GetColumnsInfo(null, null, leftTable);
							}
							if (rightTable != null) {
								rightColumns = GetColumnsInfo(null, null, rightTable);
							}
							if (leftColumns != null && rightColumns != null) {
								for (SqlCollectionEnum<EvdeFen.Sql.SqlJoin> iter = joinList.GetEnumerator(); iter.MoveNext();) {
									SqlJoin joins = iter.Current;
									if (leftTable.Equals(joins.GetTableName()) || rightTable.Equals(joins.GetTableName())) {
										partOfJoin = true;
									}
								}
							}
						} catch (Exception e) {
							throw new mu(cko.J(e));
						}
					}
				}
			}

			return partOfJoin;
		}

		//
		// Method : _generateCriteriaString
		// Purpose: Generates the Sql string for the passed criteria node
		//
		private void GenerateCriteriaString(EvdeFen.Sql.SqlConditionNode node, crZ builder, EvdeFen.Sql.SqlSelectStatement statement, bool negate, bool isPreSqlCriteria) {
			BuildCriteriaString(node, builder, statement, negate, false, isPreSqlCriteria);
		}

		/// <summary>
		/// AND/OR nodes render both sides separately, wrap them in parentheses and drop the
		/// operator when one side is empty, e.g. (A) AND nothing gives ((A)). A NOT over a single
		/// comparison reaches it as negate; nested nodes are always rendered through
		/// GenerateCriteriaString as WHERE leaves.
		/// </summary>
		private void BuildCriteriaString(EvdeFen.Sql.SqlConditionNode node, crZ builder, EvdeFen.Sql.SqlSelectStatement statement, bool negate, bool isHaving, bool isPreSqlCriteria) {
			if (node == null) {
				return;
			}
			if (node is EvdeFen.Sql.SqlCondition) {
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
				crZ conditionString = new crZ();
				crZ left = new crZ();
				crZ right = new crZ();
				this.GenerateCriteriaString((EvdeFen.Sql.SqlConditionNode)condition.GetLeft(), left, statement, false, isPreSqlCriteria);
				this.GenerateCriteriaString((EvdeFen.Sql.SqlConditionNode)condition.GetRight(), right, statement, false, isPreSqlCriteria);
				string op = "";
				if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And) {
					op = "AND";
				} else if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or) {
					op = "OR";
				}
				op = left.J() == 0 || right.J() == 0 ? "" : " " + op + " ";
				if (left.J() != 0 || right.J() != 0) {
					conditionString.FV("(").FV(left).FV(op).FV(right).FV(")");
				}
				if (condition.GetLogicOp() != EvdeFen.Sql.SqlLogicalOperator.Or || !po.eX(op)) {
					builder.FV(conditionString);
				}
			} else if (node is EvdeFen.Sql.SqlConditionNot) {
				EvdeFen.Sql.SqlConditionNot conditionNot = (EvdeFen.Sql.SqlConditionNot)node;
				this.GenerateCriteriaString((EvdeFen.Sql.SqlConditionNode)conditionNot.GetCondition(), builder, statement, true, isPreSqlCriteria);
			} else {
				EvdeFen.Sql.SqlCriteria criteria3 = (EvdeFen.Sql.SqlCriteria)node;
				if (!isHaving) {
					this.GenerateCriterion(criteria3, builder, negate, isPreSqlCriteria);
				} else {
					this.GenerateHavingCriteria(criteria3, builder);
				}
			}
		}

		/// <summary>
		/// Emits name(column) op value, e.g. HAVING COUNT(Id) &gt; 5 gives COUNT(Id) &gt; 5; with
		/// joins the column is join-qualified. IS and IS NOT become = null and != null, and the
		/// right value is written unquoted.
		/// </summary>
		private void GenerateHavingCriteria(EvdeFen.Sql.SqlCriteria criteria, crZ builder) {
			EvdeFen.Sql.SqlExpression expression = criteria.GetLeft();
			if (expression is EvdeFen.Sql.SqlFormulaColumn) {
				string functionName = ((EvdeFen.Sql.SqlFormulaColumn)expression).GetColumnName();
				builder.FV(functionName);
				builder.FV("(");
				string columnName = "";
				if (((EvdeFen.Sql.SqlFormulaColumn)expression).GetParameters().Size() == 1) {
					EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn)((EvdeFen.Sql.SqlFormulaColumn)expression).GetParameters().Get(0);
					columnName = column.GetColumnName();
					if (_hasJoins) {
						Jct columnToken = this.GetColumnToken(column);
						columnName = columnToken.g;
					}
				} else {
					throw new mw("sql:having", "The HAVING clause can only have aggregate funtions with one parameter in criteria.");
				}
				builder.FV(columnName);
				builder.FV(")");
			} else {
				throw new mw("sql:having", "The HAVING clause can only have aggregate functions in the criteria.");
			}
			string operator2 = criteria.GetOperatorAsString();
			if (operator2.Equals("IS")) {
				builder.FV(" = null ");
			} else if (operator2.Equals("IS NOT")) {
				builder.FV(" != null ");
			} else {
				builder.FV(" ");
				builder.FV(criteria.GetOperatorAsString());
				builder.FV(" ");
				try {
					builder.FV(criteria.GetRight().Evaluate().GetValueAsString(""));
				} catch (Exception e) {
					throw new mw("sql:having", cko.J(e));
				}
			}
		}

		/// <summary>
		/// Writes name(p1, p2, ...) recursively; a parameter that is neither a formula, a general
		/// column nor a value expression adds no text but still gets its separator.
		/// </summary>
		private void GenerateFormula(crZ builder, EvdeFen.Sql.SqlFormulaColumn formulaColumn) {
			string name = formulaColumn.GetColumnName();
			builder.FV(name + "(");
			for (int c = 0; c < formulaColumn.GetParameters().Size(); c++) {
				if (c > 0) {
					builder.FV(", ");
				}
				this.AddFormulaParameter(formulaColumn.GetParameters().Get(c), builder);
			}
			builder.FV(")");
		}

		//
		// Method : _addSFTableNameReference
		// Purpose: Adds references to special SF sql functions such as category and recordtype
		//
		private void AddFormulaParameter(EvdeFen.Sql.SqlExpression parameter, crZ builder) {
			if (parameter is EvdeFen.Sql.SqlFormulaColumn) {
				GenerateFormula(builder, (EvdeFen.Sql.SqlFormulaColumn)parameter);
			} else if (parameter is EvdeFen.Sql.SqlGeneralColumn) {
				string osColumnName = ((EvdeFen.Sql.SqlGeneralColumn)parameter).GetColumnName();
				if (_hasJoins) {
					Jct columnToken = this.GetColumnToken((EvdeFen.Sql.SqlColumn)parameter);
					osColumnName = columnToken.g;
				}
				builder.FV(osColumnName);
			} else if (parameter is EvdeFen.Sql.SqlValueExpression) {
				builder.FV(((EvdeFen.Sql.SqlValueExpression)parameter).GetParameterValueAsString());
			}
		}

		/// <summary>
		/// Renders one comparison as (left op value). The left is a supported function, a
		/// join-qualified column or a plain column; an unsupported function or a left named
		/// description renders nothing, or throws when isPreSqlCriteria is set. The value format
		/// follows the column type from int_dstype metadata, defaulting to string, or to number for
		/// functions other than tolabel.
		/// </summary>
		private void GenerateCriterion(EvdeFen.Sql.SqlCriteria criteria, crZ builder, bool negate, bool isPreSqlCriteria) {
			if (criteria == null) {
				return;
			}
			string nameLeft = criteria.GetResolvedLeftName();
			Jct columnToken = null;
			EvdeFen.Sql.ColumnInfo[] columnInfo = null;
			bool isFunction = false;
			bool isColumn = true;
			string functionName = null;
			EvdeFen.Sql.ColumnInfo matchedColumn = null;
			EvdeFen.Sql.SqlExpression expression = criteria.GetLeft();
			if (expression is EvdeFen.Sql.SqlFormulaColumn) {
				crZ sb = new crZ();
				this.GenerateFormula(sb, (EvdeFen.Sql.SqlFormulaColumn)expression);
				if (this.IsSupportedFunction((EvdeFen.Sql.SqlFormulaColumn)expression)) {
					functionName = ((EvdeFen.Sql.SqlFormulaColumn)expression).GetColumnName();
					nameLeft = sb.ToString();
					isFunction = true;
				} else {
					isColumn = false;
				}
			} else {
				if (_hasJoins) {
					columnToken = this.GetColumnToken((EvdeFen.Sql.SqlColumn)criteria.GetLeft());
					string tableName = columnToken.A;
					nameLeft = columnToken.g;
					columnInfo = this.GetColumnsInfo(null, null, tableName);
				} else {
					nameLeft = criteria.GetResolvedLeftName();
					columnInfo = this.GetColumnsInfo(null, null, _statement.GetTableName());
				}
			}
			if (crd.P(nameLeft, "description")) {
				// no criteria is generated on the 'description' field
				builder = new crZ();
				isColumn = false;
			}
			if (!isColumn) {
				if (isPreSqlCriteria) {
					throw new mw("Evaluation", "The specified criteria cannot be supported by SOQL.");
				}
				return;
			}
			builder.FV("(");
			string operator2 = criteria.GetOperatorAsString();
			// Negation is expressed only for LIKE (NOT prefix), IN (becomes NOT IN) and IS / IS
			// NOT (swapped null tests); other operators are written unchanged under negate.
			if (operator2.Equals("LIKE") && negate) {
				builder.FV("NOT ");
			}
			if ((operator2.Equals("IN") || operator2.Equals("NOT IN")) && negate) {
				operator2 = "NOT IN";
			}
			builder.FV(nameLeft);
			if (operator2.Equals("IS")) {
				if (!negate) {
					builder.FV(" = null ");
				} else {
					builder.FV(" != null ");
				}
			} else if (operator2.Equals("IS NOT")) {
				if (negate) {
					builder.FV(" = null ");
				} else {
					builder.FV(" != null ");
				}
			} else {
				string dataType = (isFunction && (!po.ey(functionName, "tolabel")) ? "number" : "string");
				bool isInList = false;
				bool isSubQuery = false;
				string value = null;
				if (!isFunction) {
					string columnName = nameLeft;
					if (columnToken != null) {
						// Metadata is matched on the bare column name from the token, not on the
						// qualified name.
						columnName = columnToken.F;
					}
					for (int h = 0; h < columnInfo.Length; h++) {
						EvdeFen.Sql.ColumnInfo info = columnInfo[h];
						if (info.GetColumnName() != null && po.ey(info.GetColumnName(), columnName)) {
							string dsType = Joi.k(info, "int_dstype");
							if (dsType != null) {
								dataType = dsType.ToLower();
							}
							matchedColumn = info;
							break;
						}
					}
					dataType = dataType.ToLower();
					try {
						EvdeFen.Sql.SqlExpression expr = criteria.GetRight();
						// A sub-query on the right is rendered by a nested JcS as (SELECT ... FROM
						// table WHERE ...), with the select list from subQuery.b, and forces IN
						// with string handling whatever operator was written.
						if (expr is EvdeFen.Sql.SqlSubQueryExpression) {
							EvdeFen.Sql.SqlQueryStatement query = ((EvdeFen.Sql.SqlSubQueryExpression)expr).GetQuery();
							if (query is EvdeFen.Sql.SqlSelectStatement) {
								JcS subQuery = new JcS(_connection, (EvdeFen.Sql.SqlSelectStatement)query);
								ti resolver = (ti)((vw)_connection).GetFunctionResolver();
								string where = subQuery.x(isPreSqlCriteria);
								value = "(SELECT " + subQuery.b(resolver, query) + " FROM " + query.GetTableName();
								if (where != null && !where.Equals("")) {
									value += " WHERE " + subQuery.x(isPreSqlCriteria);
								}
								value += ")";
								operator2 = "IN";
								dataType = "string";
								isSubQuery = true;
							}
						}
						if (value == null) {
							// Dates are read through the date-specific string form so they can be
							// parsed and reformatted below.
							if (dataType.EndsWith("datetime") || dataType.EndsWith("date")) {
								value = criteria.GetRight().Evaluate().GetDateTimeValueAsString("", false).Trim();
							} else {
								value = criteria.GetRight().Evaluate().GetValueAsString("").Trim();
							}
						}
					} catch (Exception e) {
						throw new mw("", cko.J(e));
					}
					// IN lists: numbers are written bare, other values quoted with any '' replaced
					// by \' inside parentheses, e.g. ('a','b'). Date columns get no parentheses;
					// each item becomes name = value joined by OR, or name != value joined by AND
					// for NOT IN.
					if ((crd.P(operator2, "IN") || crd.P(operator2, "NOT IN")) && !isSubQuery) {
						isInList = true;
						bool isDate = dataType.EndsWith("datetime") || dataType.EndsWith("date");
						bool isNotIn = crd.P(operator2, "NOT IN");
						crZ list = new crZ();
						crZ items = new crZ();
						if (!isDate) {
							list.FV("(");
						}
						try {
							if (criteria.GetRight() is EvdeFen.Sql.SqlExpressionList) {
								EvdeFen.Sql.SqlExpressionList sql = (EvdeFen.Sql.SqlExpressionList)criteria.GetRight();
								EvdeFen.Sql.SqlExpression[] expressions = sql.GetExprList();
								for (int h = 0; h < expressions.Length; h++) {
									EvdeFen.Sql.SqlExpression item = expressions[h];
									string itemValue = ((EvdeFen.Sql.SqlValueExpression)item).Evaluate().GetValueAsString("");
									if (isDate) {
										AppendDateComparison(items, dataType, itemValue, isNotIn, nameLeft);
									} else {
										if (items.J() > 0) {
											items.FV(",");
										}
										if (EvdeFen.Sql.SqlValueType.NUMBER == ((EvdeFen.Sql.SqlValueExpression)item).Evaluate().GetValueType()) {
											items.FV(itemValue);
										} else {
											items.FV(EvdeFen.Sql.SqlTokenizer.Quote(new EvdeFen.Sql.SqlToken(itemValue, EvdeFen.Sql.TokenKind.Str)).Replace("''", "\\'"));
										}
									}
								}
								list.FV(items.ToString());
							} else if (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn) {
								// A column on the right of IN is rejected.
								throw new mu("The right criteria is a general column which does not supported in this version.");
							} else {
								String singleValue = ((EvdeFen.Sql.SqlValueExpression)criteria.GetRight()).Evaluate().GetValueAsString("");
								if (isDate) {
									AppendDateComparison(items, dataType, singleValue, isNotIn, nameLeft);
									list.FV(items);
								} else {
									if (EvdeFen.Sql.SqlValueType.NUMBER == ((EvdeFen.Sql.SqlValueExpression)criteria.GetRight()).Evaluate().GetValueType()) {
										list.FV(singleValue);
									} else {
										list.FV(EvdeFen.Sql.SqlTokenizer.Quote(new EvdeFen.Sql.SqlToken(singleValue, EvdeFen.Sql.TokenKind.Str)).Replace("''", "\\'"));
									}
								}
							}
							if (!isDate) {
								list.FV(")");
							}
							value = list.ToString();
						} catch (Exception e) {
							throw new mw("", cko.J(e));
						}
					}
				} else {
					try {
						value = criteria.GetRight().Evaluate().GetValueAsString("").Trim();
					} catch (Exception e) {
						throw new mw("", cko.J(e));
					}
				}
				// Multi-picklist columns (sf_type multipicklist) turn IN and = into includes, NOT
				// IN and != into excludes; a single = or != value is wrapped in parentheses
				// further down.
				if ((operator2.Equals("IN") || operator2.Equals("NOT IN") || operator2.Equals("=") || operator2.Equals("!=")) && matchedColumn != null) {
					string sfType = matchedColumn.GetExtraInfo("sf_type");
					if (!po.eX(sfType) && sfType.Equals("multipicklist")) {
						// Salesforce can handle only includes and excludes as operator for multiple picklist
						operator2 = (operator2.Equals("IN") || operator2.Equals("=") ? "includes" : "excludes");
					}
				}
				builder.FV(" ").FV(operator2).FV(" ");
				if (dataType.EndsWith("string") || dataType.EndsWith("id")) {
					if (!isInList && !isSubQuery) {
						// An empty string value is written as ''; other scalar string values are
						// quoted the same way as list items.
						if (po.eX(value)) {
							value = "''";
						} else {
							value = EvdeFen.Sql.SqlTokenizer.Quote(new EvdeFen.Sql.SqlToken(value, EvdeFen.Sql.TokenKind.Str)).Replace("''", "\\'");
						}
					}
					// the value of the right argument of IN/NOT IN, INCLUDE/EXCLUDE is a list of Strings
					// and the list is enclosed in parenthesis
					string originalOperator = criteria.GetOperatorAsString();
					if ((operator2.Equals("includes") || (operator2.Equals("excludes"))) && (originalOperator.Equals("=") || originalOperator.Equals("!="))) {
						value = '(' + value + ')';
					}
					builder.FV(value);
				} else if (dataType.EndsWith("datetime") || dataType.EndsWith("date")) {
					if (isInList) {
						builder.c(builder.k("(") + 1, builder.J(), "");
					} else {
						String dateValue = "";
						try {
							// Datetime uses the parser's default format and date uses yyyy-MM-dd;
							// a value that fails to parse is written as given.
							mY date = mY.V(value, false, true);
							if (dataType.EndsWith("datetime")) { // dateTime
								dateValue = date.v("");
							} else if (dataType.EndsWith("date")) { // date
								dateValue = date.v("yyyy-MM-dd");
							}
						} catch (Exception) {
						}
						if (!dateValue.Equals("")) {
							value = dateValue;
						}
					}
					builder.FV(value);
				} else if (dataType.EndsWith("boolean")) {
					if (isInList) {
						throw new mw("SFSQL", "The IN and NOT IN operators are supported with only string and number columns.");
					}
					// Boolean columns accept only a single value, written as true or false.
					builder.FV(po.em(value, false) ? "true" : "false");
				} else {
					builder.FV(value);
				}
			}
			builder.FV(")");
		}

		/// <summary>
		/// A formula is supported when its name matches an entry of Jce.a.
		/// </summary>
		private bool IsSupportedFunction(EvdeFen.Sql.SqlFormulaColumn formulaColumn) {
			bool isColumn = false;
			foreach (string name in Jce.a) {
				if (po.ey(name, formulaColumn.GetColumnName())) {
					isColumn = true;
					break;
				}
			}
			return isColumn;
		}

		/// <summary>
		/// Adds one name = value term (name != value for NOT IN), joined by OR for IN and AND for
		/// NOT IN so NOT IN excludes every value. Only an mw failure from the parser is swallowed,
		/// keeping the value as written; empty values add nothing.
		/// </summary>
		private void AppendDateComparison(crZ builder, string dataType, string value, bool isNotIn, string columnName) {
			string formatted = "";
			try {
				mY date = mY.V(value, false, true);
				if (dataType.EndsWith("datetime")) // dateTime
				{
					formatted = date.v("");
				} else if (dataType.EndsWith("date")) // date
				{
					formatted = date.v("yyyy-MM-dd");
				}
			} catch (mw) {
			}
			if (!formatted.Equals("")) {
				value = formatted;
			}
			if (!po.eX(value)) {
				if (builder.J() > 0) {
					builder.FV(isNotIn ? " AND " : " OR ");
				}
				builder.FV(columnName).FV(isNotIn ? " != " : " = ").FV(value);
			}
		}

		// Sets the date range of a GetDeleted query
		private void SetGetDeletedDates(EvdeFen.Sql.SqlConditionNode node, EvdeFen.Sql.ColumnInfo[] columnsInfo) {
			if (node == null) return;
			if (node is EvdeFen.Sql.SqlCondition) {
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)node;
				// The left side is processed before the operator check, so its bounds are already
				// stored when an OR is rejected.
				SetGetDeletedDates((EvdeFen.Sql.SqlConditionNode)condition.GetLeft(), columnsInfo);

				// its default to "and"
				switch (condition.GetLogicOp()) {
				case EvdeFen.Sql.SqlLogicalOperator.And:
					break;
				case EvdeFen.Sql.SqlLogicalOperator.Or:
					throw new mw("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
				}
				SetGetDeletedDates((EvdeFen.Sql.SqlConditionNode)condition.GetRight(), columnsInfo);
			} else {
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)node;
				string cName = criteria.GetResolvedLeftName();
				string op = criteria.GetOperatorAsString();
				string[] timeCheckCols = Jce.bsz.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationDateTimeColumnOOB);
				bool isValidTimeCol = false;
				if (timeCheckCols != null) {
					for (int h = 0; h < timeCheckCols.Length; h++) {
						if (po.ey(cName, timeCheckCols[h])) {
							isValidTimeCol = true;
							break;
						}
					}
				}
				if (isValidTimeCol && (op.Equals("<") || op.Equals(">") || op.Equals("<=") || op.Equals(">="))) {
					string valueCriteria = null;
					string paramVal = "";
					try {
						valueCriteria = criteria.GetRight().Evaluate().GetValueAsString(null);
					} catch (Exception e) {
						throw new mw("", cko.J(e));
					}
					try {
						mY date = mY.V(valueCriteria, false, true);
						paramVal = date.v("");
					} catch (Exception) {
					}
					if (op.Equals("<") || op.Equals("<=")) {
						_deletedEndDate = paramVal;
					}
					if (op.Equals(">") || op.Equals(">=")) {
						_deletedStartDate = paramVal;
					}
				} else {
					throw new mw("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
				}
			}
		}

		// _getTableName
		private string GetTableNameFromColumn(string columnName) {
			// end is the first dot's position, or the full length when there is no dot or the dot
			// is first; e.g. for Contact.Name end is 7.
			int end = columnName.IndexOf(".") > 0 ? columnName.IndexOf(".") : columnName.Length;
			string col = columnName.ToLower();
			string res = crd.l(col, 0, end);
			return res;
		}

		/// <summary>
		/// Names longer than 25 characters become GroupField plus n, e.g. Account_Name (12) stays,
		/// OpportunityLineItem_UnitPrice (29) becomes GroupField1 for n = 1.
		/// </summary>
		private string GetGroupFieldName(string name, int n) {
			string replaceName;
			if (name.Length > 25) {
				replaceName = "GroupField" + n;
			} else {
				replaceName = name;
			}

			string fieldName = replaceName;
			return fieldName;
		}

		//
		// Gets the column information of a table.
		//
		private EvdeFen.Sql.ColumnInfo[] GetColumnsInfo(string catalog, string schema, string tableName) {
			crH<string> tableSet = new crH<string>();
			tableSet.Add(tableName);
			cJJ<string, EvdeFen.Sql.ColumnInfo[]> tableHash = GetColumnsInfoTable(catalog, schema, tableSet);
			EvdeFen.Sql.ColumnInfo[] columnInfo = tableHash.U(tableName.ToLower());
			return columnInfo;
		}

		// Gets the column information of the tables, keyed by lower case table name
		private cJJ<string, EvdeFen.Sql.ColumnInfo[]> GetColumnsInfoTable(string catalog, string schema, crH<string> tables) {
			try {
				cJJ<string, EvdeFen.Sql.ColumnInfo[]> tableHash = new cJJ<string, EvdeFen.Sql.ColumnInfo[]>();
				System.Collections.IEnumerator iterator = tables.GetEnumerator();
				{
					for (; iterator.MoveNext();) {
						string tableName = (string)iterator.Current;
						if (tableName != null && tableName.Length > 0) {
							EvdeFen.Sql.ColumnInfo[] columnsInfo = QQ.U(_connection, catalog, schema, tableName);
							tableHash.P(tableName.ToLower(), columnsInfo);
						}
					}
				}
				cJJ<string, EvdeFen.Sql.ColumnInfo[]> result = tableHash;
				return result;
			} catch (Exception e) {
				throw new mw("", cko.J(e));
			}
		}
	}

}
