/*
 * Turns the WHERE and ORDER BY of a parsed SELECT into IMAP search and sort strings. j must supply
 * the table first. l then hands a SELECT to ParseSelect, which walks the criteria tree with
 * BuildSearch. That pass records each criterion that passes its checks in conditions and collects
 * Id values into w; the count mode, sort keys and limit are derived afterwards. T, x, p, W and C
 * read back the search string, Id list, sort string, count mode and limit. Each stays at its
 * initial value until l has parsed a SELECT.
 */
using System;
namespace reo170s
{
       using System.Data.CData.Email;
       using EvdeFen.Sql;
    internal class Yta : ea
       {
           public sealed class Tz
          {
               public string a;

               public string m;

               public ColumnInfo p;

               public ComparisonType I;
           }

           /// <summary>
           /// Holds the values of Id criteria using = or IN, joined with commas; x returns its
           /// text.
           /// </summary>
           internal Irv w = new Irv();
           /// <summary>
           /// Receives every criterion that passes the two early returns in BuildSearch, including
           /// Id criteria and criteria that end up writing no term; GetCountMode counts these
           /// entries.
           /// </summary>
           private IIG<Tz> conditions = new IIG<Tz>();
           private Ud table = null;
           private string searchCriteria = null;
           /// <summary>
           /// Stays -1 until ParseSelect stores the statement's limit.
           /// </summary>
           private int limit = -1;
           private string sortCriteria = null;
           private string countMode = null;
           public Yta()
          {
          }

           /// <summary>
           /// Must be called before l, because BuildSort and BuildSearch both resolve columns
           /// through table.
           /// </summary>
           public void j(Ud value)
          {
               table = value;
          }

           public int C()
          {
               int result = limit;
               return result;
          }

           public string p()
          {
               string result = sortCriteria;
               return result;
          }

           public string W()
          {
               string result = countMode;
               return result;
          }

           public string T()
          {
               string result = searchCriteria;
               return result;
          }

           public string x()
          {
               string result = w.ToString();
               return result;
          }

           /// <summary>
           /// Any statement type other than SELECT leaves all results at their initial values.
           /// </summary>
           public void l(SqlParser parser)
          {
               StatementType type = parser.GetStatementType();
               bool test = !(type == StatementType.SELECT);
               if (!test)
              {
                   ParseSelect(parser.GetSelect());
              }
          }

           private void ParseSelect(SqlQueryStatement statement)
          {
               Irv search = new Irv();
               bool test = statement.GetCriteria() == null;
               if (!test)
              {
                   // With no WHERE clause, search stays empty and T later returns null.
                   BuildSearch(statement.GetCriteria(), search, true);
              }

               // An empty search becomes null rather than an empty string, so callers can tell "no
               // criteria" apart from a real search string.
               searchCriteria = search.V() == 0 ? null : search.ToString();
               // GetCountMode must run after BuildSearch, since it decides from the conditions
               // that BuildSearch has just recorded.
               countMode = GetCountMode(statement);
               BuildSort(statement);
               limit = statement.GetLimit();
          }

           /// <summary>
           /// Only ORDER BY items that are plain columns resolved by table.Q, and whose name Irc.k
           /// matches to date, to, from, cc, subject or size, become sort keys. Every other item is
           /// skipped without error.
           /// </summary>
           private void BuildSort(SqlQueryStatement statement)
          {
               string sort = null;
               foreach (SqlOrderSpec spec in statement.GetOrderBy())
              {
                   bool test = !(spec.GetExpr() is SqlGeneralColumn);
                   if (!test)
                  {
                       SqlGeneralColumn column = (SqlGeneralColumn)spec.GetExpr();
                       ColumnInfo info = null;
                       try
                      {
                           // An nY thrown by table.Q is swallowed; info stays null and the column
                           // is skipped.
                           info = table.Q(column.GetColumnName());
                      }

                       catch (nY)
                      {
                      }

                       test = info == null;
                       if (!test)
                      {
                           string name = info.GetColumnName();
                           test = !Irc.k(name, "date") && !Irc.k(name, "to") && !Irc.k(name, "from") && !Irc.k(name, "cc") && !Irc.k(name, "subject") && !Irc.k(name, "size");
                           if (!test)
                          {
                               // An order value of 0 adds no prefix and any other value adds
                               // "REVERSE "; keys are joined by single spaces. For example, date
                               // with order 0 followed by subject with a nonzero order gives "DATE
                               // REVERSE SUBJECT". sort starts as null, and in C# null plus a
                               // string is just that string.
                               string prefix = (int)spec.GetOrder() == 0 ? "" : "REVERSE ";
                               sort += string.IsNullOrEmpty(sort) ? prefix + name.ToUpper() : " " + prefix + name.ToUpper();
                          }
                      }
                  }
              }

               // Stays null when no ORDER BY item qualified.
               sortCriteria = sort;
          }

           /// <summary>
           /// Recursive: a condition node builds each child into its own fresh buffer and then
           /// combines them into output, while a criterion leaf writes at most one term. topLevel
           /// is true only for the root call from ParseSelect.
           /// </summary>
           private void BuildSearch(SqlExpression expression, Irv output, bool topLevel)
          {
               bool test = !(expression is SqlCondition);
               string[] parts;
               if (!test)
              {
                   SqlCondition condition = (SqlCondition)expression;
                   Irv left = new Irv();
                   Irv right = new Irv();
                   BuildSearch(condition.GetLeft(), left, false);
                   BuildSearch(condition.GetRight(), right, false);
                   test = !(condition.GetLogicOp() == SqlLogicalOperator.Or);
                   if (!test)
                  {
                       // An OR is written only when left.V() and right.V() are both positive;
                       // otherwise the OR node writes nothing, and both of its sides are dropped.
                       // For example, Subject = 'a' OR Size > 100 gives "OR (SUBJECT …) (LARGER
                       // 100)".
                       test = left.V() <= 0 || !(right.V() > 0);
                       if (!test)
                      {
                           test = output.V() <= 0;
                           if (!test)
                          {
                               output.cP(" ");
                          }

                           Irv target = output;
                           parts = new string[5];
                           parts[0] = "OR (";
                           parts[1] = left.ToString();
                           parts[2] = ") (";
                           parts[3] = right.ToString();
                           parts[4] = ")";
                           target.cP(string.Concat(parts));
                      }

                       else
                      {
                           return;
                      }
                  }

                   else
                  {
                       // Any other logical operator writes left, then a space only when both sides
                       // have content, then right. IMAP reads search keys placed side by side as
                       // all being required, so Subject = 'a' AND Size > 100 gives "SUBJECT …
                       // LARGER 100".
                       output.cP(left.ToString());
                       test = left.V() <= 0 || !(right.V() > 0);
                       if (!test)
                      {
                           output.cP(" ");
                      }

                       output.cP(right.ToString());
                  }
              }

               else
              {
                   test = !(expression is SqlCriteria);
                   if (!test)
                  {
                       SqlCriteria criterion = (SqlCriteria)expression;
                       qY operand = new qY();
                       qY column = new qY();
                       // When eX.L returns false, the criterion is neither recorded nor written.
                       test = eX.L(criterion, column, operand, table, criterion.GetOperator(), null);
                       if (!test)
                      {
                           return;
                      }

                       // The criterion is also dropped when nL.Xp holds for operand.N and the
                       // operand has no list, or a list whose C() is zero.
                       test = !nL.Xp(operand.N) || operand.mH() != null && operand.mH().C() != 0;
                       if (!test)
                      {
                           return;
                      }

                       Tz item = new Tz();
                       item.a = column.mL();
                       item.p = column.mY();
                       item.I = criterion.GetOperator();
                       item.m = operand.mL();
                       conditions.Add(item);
                       // Id criteria never write to output. Only = and IN add their values to w,
                       // comma separated. For example, Id IN (3, 5) gives "3,5", and a later Id =
                       // 7 extends it to "3,5,7"; any other operator on Id adds nothing.
                       test = !item.a.Equals("Id");
                       if (!test)
                      {
                           test = item.I == ComparisonType.EQUAL || item.I == ComparisonType.IN;
                           if (!test)
                          {
                               return;
                          }

                           test = operand.mH() == null || !(operand.mH().C() > 0);
                           if (!test)
                          {
                               IsW<string> values = operand.mH().x();
                               try
                              {
                                   while (values.MoveNext())
                                  {
                                       string value = values.Current;
                                       w.cP(w.V() == 0 ? value : string.Concat(",", value));
                                  }
                              }

                               finally
                              {
                                   // The enumerator is disposed in the finally block, so it is
                                   // released even when the loop throws.
                                   test = values == null;
                                   if (!test)
                                  {
                                       ((IDisposable)values).Dispose();
                                  }
                              }
                          }

                           else
                          {
                               // With no value list, the single value m is used, and skipped when
                               // nL.Xp holds for it.
                               test = nL.Xp(item.m);
                               if (!test)
                              {
                                   w.cP(w.V() == 0 ? item.m : string.Concat(",", item.m));
                              }
                          }
                      }

                       else
                      {
                           string term = "";
                           // The branch below is chosen by the operator text from
                           // GetOperatorAsString, not by the ComparisonType stored in item.I.
                           string op = ((SqlCriteria)expression).GetOperatorAsString();
                           test = !Irc.k(op, "LIKE");
                           if (!test)
                          {
                               // For LIKE, m is passed through nL.P with "%" and "" before any
                               // term is built from it.
                               item.m = nL.P(item.m, "%", "");
                          }

                           // The column's extra info under YtG.Y decides the path. A column that
                           // nL.Dm marks as neither imap nor basic writes nothing, through the
                           // return in the final else.
                           bool isImap = nL.Dm(item.p.GetExtraInfo(YtG.Y), "imap");
                           bool isBasic = nL.Dm(item.p.GetExtraInfo(YtG.Y), "basic");
                           test = !isBasic && !isImap;
                           if (!test)
                          {
                               // A basic column with =, != or LIKE gives "NOT " for != only, then
                               // "BODY " for MessageBody or the upper-cased column name plus a
                               // space, then nL.RE of the value. For example, Subject != 'x' gives
                               // "NOT SUBJECT " followed by nL.RE("x"). All other cases fall to
                               // the chain below, which matches by column name.
                               test = !isBasic || !ContainsOperator(basicOperators, op);
                               if (!test)
                              {
                                   test = !op.Equals("!=");
                                   if (!test)
                                  {
                                       term += "NOT ";
                                  }

                                   test = !nL.Dm(item.a, "MessageBody");
                                   if (!test)
                                  {
                                       term += "BODY ";
                                  }

                                   else
                                  {
                                       term = string.Concat(term, item.a.ToUpper(), " ");
                                  }

                                   term += nL.RE(item.m);
                              }

                               else
                              {
                                   test = !nL.Dm(item.a, "Flags") || !ContainsOperator(equalityOperators, op);
                                   if (!test)
                                  {
                                       // The allowed Flags come from the column's "values" extra
                                       // info. The upper-cased value is written only when it is in
                                       // that list; otherwise term stays "" or "NOT ".
                                       string[] flagValues = nL.Dq(item.p.GetExtraInfo("values"), ",");
                                       test = !op.Equals("!=");
                                       if (!test)
                                      {
                                           term += "NOT ";
                                      }

                                       test = !ContainsOperator(flagValues, item.m.ToUpper());
                                       if (!test)
                                      {
                                           term += item.m.ToUpper();
                                      }
                                  }

                                   else
                                  {
                                       test = !nL.Dm(item.a, "Labels") || !ContainsOperator(equalityOperators, op);
                                       if (!test)
                                      {
                                           test = !op.Equals("!=");
                                           if (!test)
                                          {
                                               term += "NOT ";
                                          }

                                           // Labels write X-GM-LABELS with the value quoted
                                           // exactly as given, preceded by "NOT " for !=.
                                           term = string.Concat(term, "X-GM-LABELS \"", item.m, "\"");
                                      }

                                       else
                                      {
                                           test = !nL.Dm(item.a, "Date") || !ContainsOperator(dateOperators, op);
                                           if (!test)
                                          {
                                               // The date is formatted with the pattern dd-MMM-yyyy
                                               // before quoting; = gives ON.
                                               string date = ne.n(item.m, false, true).MM("dd-MMM-yyyy");
                                               test = !op.Equals("!=");
                                               if (!test)
                                              {
                                                   term = string.Concat(term, "NOT ON \"", date, "\"");
                                              }

                                               else
                                              {
                                                   test = !op.Equals("=");
                                                   if (!test)
                                                  {
                                                       term = string.Concat(term, "ON \"", date, "\"");
                                                  }

                                                   else
                                                  {
                                                       // Both < and <= give OR (BEFORE d) (ON d), and both
                                                       // > and >= give OR (SINCE d) (ON d), so strict and
                                                       // non-strict comparisons alike include the given
                                                       // day.
                                                       test = !op.Contains("<") && !op.Contains("<=");
                                                       string prefix;
                                                       if (!test)
                                                      {
                                                           prefix = term;
                                                           parts = new string[6];
                                                           parts[0] = prefix;
                                                           parts[1] = "OR (BEFORE \"";
                                                           parts[2] = date;
                                                           parts[3] = "\") (ON \"";
                                                           parts[4] = date;
                                                           parts[5] = "\")";
                                                           term = string.Concat(parts);
                                                      }

                                                       else
                                                      {
                                                           test = !op.Contains(">") && !op.Contains(">=");
                                                           if (!test)
                                                          {
                                                               prefix = term;
                                                               parts = new string[6];
                                                               parts[0] = prefix;
                                                               parts[1] = "OR (SINCE \"";
                                                               parts[2] = date;
                                                               parts[3] = "\") (ON \"";
                                                               parts[4] = date;
                                                               parts[5] = "\")";
                                                               term = string.Concat(parts);
                                                          }
                                                      }
                                                  }
                                              }
                                          }

                                           else
                                          {
                                               test = !nL.Dm(item.a, "Size") || !ContainsOperator(sizeOperators, op);
                                               if (!test)
                                              {
                                                   // Size passes only < and >: < writes SMALLER and >
                                                   // writes LARGER, each followed by the value as
                                                   // given.
                                                   test = !op.Equals("<");
                                                   if (!test)
                                                  {
                                                       term = string.Concat(term, "SMALLER ", item.m);
                                                  }

                                                   else
                                                  {
                                                       term = string.Concat(term, "LARGER ", item.m);
                                                  }
                                              }

                                               else
                                              {
                                                   test = !nL.Dm(item.a, "HasAttachments") || !op.Equals("=");
                                                   if (!test)
                                                  {
                                                       string hasAttachments = item.m;
                                                       // HasAttachments is handled only with =; a value
                                                       // that Irc.k matches to "true" asks for
                                                       // has:attachment, and any other value, including
                                                       // "false", asks for -has:attachment.
                                                       test = !Irc.k(hasAttachments, "true");
                                                       if (!test)
                                                      {
                                                           term += "X-GM-RAW \"has:attachment\"";
                                                      }

                                                       else
                                                      {
                                                           term += "X-GM-RAW \"-has:attachment\"";
                                                      }
                                                  }

                                                   else
                                                  {
                                                       // Attachments with = or LIKE write an X-GM-RAW
                                                       // filename: search on the value.
                                                       test = !nL.Dm(item.a, "Attachments") || !ContainsOperator(attachmentOperators, op);
                                                       if (!test)
                                                      {
                                                           test = !op.Equals("!=");
                                                           if (!test)
                                                          {
                                                               term = string.Concat(term, "X-GM-RAW \"-filename:", item.m, "\"");
                                                          }

                                                           else
                                                          {
                                                               term = string.Concat(term, "X-GM-RAW \"filename:", item.m, "\"");
                                                          }
                                                      }

                                                       else
                                                      {
                                                           // ThreadId and MsgId with = or != write X-GM-THRID
                                                           // or X-GM-MSGID with the quoted value, preceded by
                                                           // "NOT " for !=.
                                                           test = !nL.Dm(item.a, "ThreadId") || !ContainsOperator(gmailIdOperators, op);
                                                           if (!test)
                                                          {
                                                               test = !op.Equals("!=");
                                                               if (!test)
                                                              {
                                                                   term += "NOT ";
                                                              }

                                                               term = string.Concat(term, "X-GM-THRID \"", item.m, "\"");
                                                          }

                                                           else
                                                          {
                                                               test = !nL.Dm(item.a, "MsgId") || !ContainsOperator(gmailIdOperators, op);
                                                               if (!test)
                                                              {
                                                                   test = !op.Equals("!=");
                                                                   if (!test)
                                                                  {
                                                                       term += "NOT ";
                                                                  }

                                                                   term = string.Concat(term, "X-GM-MSGID \"", item.m, "\"");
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

                           else
                          {
                               return;
                          }

                           // A space goes before the term only when output already has content,
                           // its last character is neither '(' nor ' ', and this is not the
                           // top-level call. When no branch above matched, term is still "" and is
                           // appended as it is.
                           test = output.V() <= 0;
                           if (!test)
                          {
                               test = (output.Q(output.V() - 1) == '(' || output.Q(output.V() - 1) == ' ') ? true : topLevel;
                               if (!test)
                              {
                                   output.cP(" ");
                              }
                          }

                           output.cP(term);
                      }
                  }
              }
          }

           /// <summary>
           /// Scans the array in order and returns true on the first entry that Irc.k matches to
           /// op; an empty array gives false.
           /// </summary>
           private static bool ContainsOperator(string[] operators, string op)
           {
               int index = 0;
               while (index < operators.Length)
              {
                   string candidate = operators[index];
                   bool test = !Irc.k(candidate, op);
                   if (!test)
                  {
                       bool found = true;
                       return found;
                  }

                   index++;
              }

               return false;
          }

           /// <summary>
           /// Returns "ALLMAIL" for COUNT(Id) or COUNT(*) when no condition was recorded. It
           /// returns "UNREAD" when the only condition's value passes nL.Dm with "RECENT". Every
           /// other case gives null, including two or more conditions. For example, SELECT COUNT(*)
           /// gives ALLMAIL, while WHERE Id = 5 records m = "5", which fails the RECENT test and
           /// gives null.
           /// </summary>
           private string GetCountMode(SqlQueryStatement statement)
          {
               bool test = conditions.C() <= 1;
               if (!test)
              {
                   return null;
              }

               Tz recent = null;
               test = !(conditions.C() == 1);
               if (!test)
              {
                   recent = conditions.qJ(0);
                   test = nL.Dm(recent.m, "RECENT");
                   if (!test)
                  {
                       return null;
                  }
              }

               foreach (SqlColumn column in statement.GetColumns())
              {
                   test = !(column is SqlFormulaColumn);
                   if (!test)
                  {
                       // "COUNT" is matched with string.Equals, which is ordinal and
                       // case-sensitive; the parameter name is likewise compared with == to
                       // exactly "Id".
                       test = !"COUNT".Equals(column.GetColumnName());
                       if (!test)
                      {
                           test = !(((SqlFormulaColumn)column).GetParameters().Size() == 1);
                           if (!test)
                          {
                               SqlExpression parameter = ((SqlFormulaColumn)column).GetParameters().Get(0);
                               test = (!(parameter is SqlGeneralColumn) || !(((SqlGeneralColumn)parameter).GetColumnName() == "Id")) && !(parameter is SqlWildcardColumn);
                               if (!test)
                              {
                                   test = !(recent == null);
                                   if (!test)
                                  {
                                       // recent is null only when there were zero conditions,
                                       // because a single condition that failed the RECENT test
                                       // has already returned null.
                                       return "ALLMAIL";
                                  }

                                   return "UNREAD";
                              }
                          }
                      }
                  }
              }

               return null;
          }

           /// <summary>
           /// These operator tables are filled once by the static constructor and read only through
           /// ContainsOperator in BuildSearch.
           /// </summary>
           private static string[] basicOperators;
           private static string[] equalityOperators;
           private static string[] attachmentOperators;
           private static string[] gmailIdOperators;
           private static string[] dateOperators;
           private static string[] sizeOperators;
           /// <summary>
           /// Each table gets its own new array, so editing one list cannot change another;
           /// equalityOperators and gmailIdOperators hold the same two entries in separate arrays.
           /// </summary>
           static Yta()
          {
               string[] operators = new string[3];
               operators[0] = "=";
               operators[1] = "!=";
               operators[2] = "LIKE";
               basicOperators = operators;
               operators = new string[2];
               operators[0] = "=";
               operators[1] = "!=";
               equalityOperators = operators;
               operators = new string[2];
               operators[0] = "=";
               operators[1] = "LIKE";
               attachmentOperators = operators;
               operators = new string[2];
               operators[0] = "=";
               operators[1] = "!=";
               gmailIdOperators = operators;
               operators = new string[5];
               operators[0] = "=";
               operators[1] = "<";
               operators[2] = "<=";
               operators[3] = ">";
               operators[4] = ">=";
               dateOperators = operators;
               operators = new string[2];
               operators[0] = "<";
               operators[1] = ">";
               sizeOperators = operators;
          }
      }
}
