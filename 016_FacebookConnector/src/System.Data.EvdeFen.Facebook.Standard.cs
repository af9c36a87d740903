/*
 * Runs one read operation against a paged remote API: it gathers the query's columns, filters and
 * connection settings into `Params`, then fetches rows either once per target value or through the
 * base class's paged execution. `Execute` drives the whole flow. It picks up a continuation token
 * from the context, turns the parsed criteria into request parameters, and checks that a target
 * and access token are present. It then lets `ConfigureRelation` choose the `Operation` object and
 * any extra parameters for the current relation type. The fields `targets` and `nextPage` carry
 * state between the paging token, the relation handlers and the final fetch.
 */
namespace FacebookConnector
{
   /// <summary>
   /// Operation that serves both as the executable `IOperation` and as its own `IOperationInfo`
   /// description. It also takes result rows through `AddRow`, since `Execute` passes `this` to
   /// both `ProcessTargets` and `base.Execute`.
   /// </summary>
   internal class FacebookOperation2 : PagedQueryBase, IOperation, IOperationInfo
   {
      public FacebookOperation2()
      :
      base()
{
}
      
public
 string GetDescription()
      {
         // The six strings form one rsb:info element. It declares a single required input,
         // operationname, plus wildcard inputs, and the outputs id and a wildcard. The returned
         // text is whatever `builder.ToString()` yields after those calls.
         DescriptionBuilder builder = new
          DescriptionBuilder();
         builder.DQ(
         "<rsb:info                     desc='Performs a FacebookOps operation.'>");
         builder.DQ(
         "<input name='operationname'   desc='The name of the FacebookOps operation being performed.' required='true' />");
         builder.DQ(
         "<input name='*'               desc='Inputs may vary for various operations.' />");
         builder.DQ(
         "<output name='id'             desc='Id of the returned entity.' />");
         builder.DQ(
         "<output name='*'              desc='Entities may be returned with many values.' />");
         builder.DQ("</rsb:info>");
         string description = builder.ToString();
         return description;
      }
      
public
 void Execute(ParamSource input)
      {
         // `Initialize` must run first, because every later step reads `Context`, `Connection`,
         // `Params` or `QueryParser`, which it prepares from the input.
         this.Initialize(input);
         string authenticateAsPage;
         EvdeFen.Sql.SqlStatement statement;
         int index;
         KeyValueStore<string, string> criteria;
         // `ConnectionHelper.q` runs only when `ConnectionHelper.E` accepts the connection. It
         // runs before paging and parameter building, so those steps see its effect.
         if (ConnectionHelper.E(this.Connection))
         {
            ConnectionHelper.q(this.Context, this.Connection, this.Params);
         }
         // Paging is handled before the criteria are built. A token that carries a target list
         // fills `targets` here, and `targets` then stays non-null, so the `GetTargetValues`
         // lookup below is skipped.
         this.TryApplyNextPage(this.Params);
         authenticateAsPage = this.Connection.GetConnectionProperty("AuthenticateAsPage");
         // The columns must be loaded before the loop below and before `BuildCriteria`,
         // `SetAggregatePaths` and the breakdown helpers read `this.Columns`.
         this.LoadColumns();
         statement = this.QueryParser.GetStatement();
         for (index = 0;index < this.Columns.s();index += 1)
         {
            this.Params.Di(this.Columns.G(index));
         }
         // A defaultid input is passed on under "ID". `BuildCriteria` runs later and also passes
         // an `id[=]` filter value under "ID", so both calls can reach `Params` for one query.
         if (!StringUtil.wb(input.eo("defaultid")))
         {
            this.Params.rB("ID", input.eo("defaultid"));
         }
         this.TargetFields = this.Context.eJ();
         // Options are copied into `TargetFields` only when the PseudoColumns connection property
         // is exactly "*=*". Any other non-empty value leaves the fields as read from the context.
         if (!StringUtil.wb(this.Connection.GetConnectionProperty("PseudoColumns")) && this.Connection.GetConnectionProperty("PseudoColumns").Equals("*=*"))
         {
            PagedQueryBase.CopyOptions(this.TargetFields, this.Context, this.Params);
         }
         // `BuildCriteria` returns a map keyed as column[comparison], for example "target[=]". As
         // a side effect it fills the date range, ID and Fields parameters.
         criteria = this.BuildCriteria();
         if (criteria.ContainsKey("target[=]"))
         {
            this.TargetId = criteria.d("target[=]");
         }
         if (criteria.ContainsKey("searchterms[=]"))
         {
            this.SearchTerms = criteria.d("searchterms[=]");
         }
         // `ValidateTarget` reads `TargetId`, so it must come after the criteria have been
         // applied. `ApplySearchParameters` then sends `TargetId` and `SearchTerms` as request
         // parameters.
         this.ValidateTarget();
         this.ApplySearchParameters();
         if (this.targets == null)
         {
            // The target values come from the "groupid" filter for GroupMemberships and from
            // "target" otherwise. `GetTargetColumn` below must pick the same column, so both
            // places have to be changed together.
            this.targets = GetTargetValues(statement.GetTableName(), this.Features);
         }
         // `ConfigureRelation` may replace `Operation`, throw for a missing Id or target, or
         // append to `targets`. It must therefore run before the `targets.E()` test further down.
         this.ConfigureRelation(authenticateAsPage, criteria, this.targets, statement.GetColumns());
         ApplySubRepeatPath(input, criteria, this.Params, this.Features);
         this.SetAggregatePaths();
         // A row limit is sent only when the statement has no criteria or the connection turns off
         // supportenhancedsql. In those cases the limit is not pushed into the filters, so it has
         // to travel as "Limit".
         if (statement.GetCriteria() == null || !this.Connection.L("supportenhancedsql", true))
         {
            this.ApplyRowLimit();
            if (this.RowLimit > 0)
            {
               this.Params.rB("Limit", "" + this.RowLimit);
            }
         }
         // A Pagesize connection property leads to a second "Limit" call after the row limit. For
         // example, a row limit of 10 with Pagesize 100 passes "10" and then "100".
         if (!StringUtil.wb(this.Connection.GetConnectionProperty("Pagesize")))
         {
            this.Params.rB("Limit", "" + this.Connection.K("Pagesize", 0));
         }
         try
         {
            // A positive `targets.E()` runs `ProcessTargets` with the target column and the saved
            // `nextPage` token. Otherwise a single query runs through `base.Execute`, followed by
            // `FetchPages` for the remaining pages.
            if (this.targets.E() > 0)
            {
               this.ProcessTargets(this.targets, this, true, this.GetTargetColumn(statement.GetTableName()), criteria, this.nextPage);
            }
            else
            {
               base.Execute(this);
               this.FetchPages(criteria, this.Features);
            }
         }
         catch (WrappedException ex)
         {
            throw new WrappedException(ex);
         }
      }
      
protected internal
 bool TryApplyNextPage(EntityRecord parameters)
      {
         // The return value is true whenever the context holds a "rows@next" value, whichever of
         // the two paging forms it takes.
         bool applied = false;
         string nextUrl;
         bool result;
         if (!StringUtil.wb(this.Context.eo("rows@next")))
         {
            nextUrl = this.Context.eo("rows@next");
            // The two paging forms are told apart by "TargetList=". That form carries the
            // remaining target list and an optional NextPage token. The other form is a plain URL:
            // everything before the first '|' is passed on as "URL".
            if (!StringUtil.wb(nextUrl) && nextUrl.IndexOf("TargetList=") > -1)
            {
               // Anything from the first '|' on is dropped before the token is parsed. The check
               // is > 0, so a '|' at position 0 leaves the text unchanged.
               if (nextUrl.IndexOf('|') > 0)
               {
                  nextUrl = StringSlicer.t(nextUrl, 0, nextUrl.IndexOf('|'));
               }
               if (nextUrl.StartsWith("NextPage="))
               {
                  // The offsets 9 and `9 + nextPage.Length + 1` are the length of "NextPage=" and
                  // the ';' after the token. For "NextPage=abc;TargetList=1,2" they are 9 and 13,
                  // and 13 is where "TargetList=" starts.
                  this.nextPage = StringSlicer.t(nextUrl, 9, nextUrl.IndexOf(';'));
                  nextUrl = StringSlicer.I(nextUrl, 9 + this.nextPage.Length + 1);
               }
               // The target list is taken from after the first '=' of what remains. Because
               // `targets` is set here, `Execute` keeps this list instead of reading the filter
               // values again.
               this.targets = StringUtil.FD(StringUtil.l(StringSlicer.I(nextUrl, nextUrl.IndexOf('=') + 1), true, ','));
            }
            else
            {
               parameters.rB("URL", StringUtil.iB(nextUrl, "|")[0]);
            }
            applied = true;
         }
         result = applied;
         return result;
      }
      
private static
 ValueList<string> GetTargetValues(string tableName, FacebookQueryBuilder builder)
      {
         ValueList<string> values;
         // Only the GroupMemberships table is matched, after lowercasing. An empty or null table
         // name falls through to the "target" filter values.
         if (!StringUtil.wb(tableName) && tableName.ToLower().Equals("groupmemberships"))
         {
            values = builder.GetValuesFor("groupid");
         }
         else
         {
            values = builder.GetValuesFor("target");
         }
         return values;
      }
      
private static
 void ApplySubRepeatPath(ParamSource input, KeyValueStore<string, string> criteria, EntityRecord parameters, FacebookQueryBuilder builder)
      {
         string subRepeatPath = input.eo("SubRepeatPath");
         string columnName;
         ValueList<string> values;
         int index;
         string value;
         string snakeName;
         string resolvedPath;
         // Only a SubRepeatPath that contains "col." is rewritten. The 4 added to its index is the
         // length of "col.", so the column name starts right after the prefix and ends at the
         // first '/' after it.
         if (!StringUtil.wb(subRepeatPath) && subRepeatPath.IndexOf("col.") > -1)
         {
            columnName = StringSlicer.I(subRepeatPath, subRepeatPath.IndexOf("col.") + 4);
            if (columnName.IndexOf('/') > 0)
            {
               columnName = StringSlicer.t(columnName, 0, columnName.IndexOf('/'));
            }
            values = builder.GetValuesFor(columnName);
            // When the column has filter values, one SubRepeatPath is passed per value, with that
            // value's index. For "col.pageid/data" and the values A and B, both entries replace
            // "col.pageid" with the `ToSnakeCase` result for A and for B.
            if (values.E() > 0)
            {
               for (index = 0;index < values.E();index += 1)
               {
                  value = values.rm(index);
                  snakeName = PagedQueryBase.ToSnakeCase(value);
                  resolvedPath = subRepeatPath.Replace("col." + columnName, snakeName);
                  parameters.ii("SubRepeatPath", resolvedPath, index);
               }
            }
            else
            {
               // With no filter values, the column is resolved through `ResolveOption` from the
               // criteria and input options. The single resulting path is passed without an index.
               snakeName = PagedQueryBase.ToSnakeCase(PagedQueryBase.ResolveOption(columnName, criteria, input.ec()));
               subRepeatPath = subRepeatPath.Replace("col." + columnName, snakeName);
               parameters.rB("SubRepeatPath", subRepeatPath);
            }
         }
      }
      
private
 string GetTargetColumn(string tableName)
      {
         string column = "target";
         string result;
         // This must agree with `GetTargetValues`. `ProcessTargets` receives this column name
         // while iterating the values that `GetTargetValues` took from the same column.
         if (StringUtil.id(tableName, "GroupMemberships"))
         {
            column = "groupid";
         }
         result = column;
         return result;
      }
      
private
 void ValidateTarget()
      {
         string targetRequired = "";
         if (!StringUtil.wb(this.Context.eo("targetrequired")))
         {
            targetRequired = this.Context.eo("targetrequired");
         }
         // The access-token error is raised before the target check. A connection without a token
         // therefore fails with that message even when targetrequired is also unmet.
         if (StringUtil.wb(ConnectionHelper.s(this.Connection)))
         {
            throw LocalizedMessages.CreateException("OperationException", "The OAuth Access Token must be specified to perform this operation.");
         }
         // A target is demanded only when the context's targetrequired option is exactly "true". A
         // missing option leaves `targetRequired` as "", which never matches.
         if (targetRequired.Equals("true") && StringUtil.wb(this.TargetId))
         {
            throw LocalizedMessages.CreateException("OperationException", "A target must be specified to perform this operation.");
         }
      }
      
private
 KeyValueStore<string, string> BuildCriteria()
      {
         KeyValueStore<string, string> criteria = this.Features.BuildFilterMap(this.QueryParser.GetStatement(), this.QueryParameters, this.Columns, false);
         KeyEnumerator keys = criteria.A();
         string key;
         string value;
         string column;
         string comparison;
         string parameterName;
         KeyValueStore<string, string> result;
         // Each filter key is split into a column and a comparison. The index arguments pick out
         // the part before '[' and the part between '[' and ']', so "updatedtime[>=]" gives
         // updatedtime and >=.
         while (keys.DD())
         {
            key = (string)keys.De();
            value = criteria.d(key);
            column = StringSlicer.t(key, 0, key.IndexOf('['));
            comparison = StringSlicer.t(key, key.IndexOf('[') + 1, key.IndexOf(']'));
            // Any of the four time columns maps a lower bound (> or >=) to "Fromdatetime" and an
            // upper bound (< or <=) to "ToDateTime". For example, createdtime[>=] with a date
            // value passes that date as Fromdatetime.
            if (column.Equals("updatedtime") || column.Equals("createdtime") || column.Equals("starttime") || column.Equals("endtime"))
            {
               parameterName = "";
               if (comparison.Equals(">") || comparison.Equals(">="))
               {
                  parameterName = "Fromdatetime";
               }
               else if (comparison.Equals("<") || comparison.Equals("<="))
               {
                  parameterName = "ToDateTime";
               }
               this.Params.rB(parameterName, value);
            }
            else if (column.Equals("id") && comparison.Equals("="))
            {
               this.Params.rB("ID", value);
            }
            else if (column.Equals("target") && comparison.Equals("="))
            {
               this.TargetId = value;
            }
            else if (column.Equals("searchterms") && comparison.Equals("="))
            {
               this.SearchTerms = value;
            }
         }
         // The Fields parameter is built after the loop from the same criteria map. It therefore
         // reflects every filter, including the ones consumed above.
         this.Params.rB("Fields", this.Features.BuildFieldsParameter(this.QueryParser.GetStatement(), this.Columns, criteria, this.Context.ec()));
         result = criteria;
         return result;
      }
      
private
 void SetAggregatePaths()
      {
         EntityRecord options = this.Context.eJ();
         options.rB("query:table", this.QueryParser.GetStatement().GetTableName());
         options.rB("connectionobject", this.Connection.GetConnectionProperty("connectionobject"));
         for (int index = 0;index < this.Columns.s();index += 1)
         {
            // Only columns whose "other:aggregatexpath" metadata is set contribute a path. Each
            // one passes the path and its internal column name under the "#" keys, once per such
            // column.
            if (!StringUtil.wb(this.Columns.yh(index, "other:aggregatexpath")))
            {
               this.Params.rB("RelativeAggregateXPaths#", this.Columns.yh(index, "other:aggregatexpath"));
               this.Params.rB("RelativeAggregateXPathName#", this.Columns.yh(index, "other:internalcolumnname"));
            }
         }
      }
      
private
 void ApplySearchParameters()
      {
         string aggregateFormat;
         if (!StringUtil.wb(this.SearchTerms))
         {
            this.Params.rB("SearchTerms", this.SearchTerms);
         }
         if (!StringUtil.wb(this.TargetId))
         {
            this.Params.rB("Target", this.TargetId);
         }
         // AggregateFormat defaults to "xml". Otherwise it takes the connection property
         // lowercased, so "JSON" is sent as "json".
         aggregateFormat = "xml";
         if (!StringUtil.wb(this.Connection.GetConnectionProperty("AggregateFormat")))
         {
            aggregateFormat = this.Connection.GetConnectionProperty("AggregateFormat").ToLower();
         }
         this.Params.rB("AggregateFormat", aggregateFormat);
      }
      
private
 void ConfigureRelation(string authenticateAsPage, KeyValueStore<string, string> criteria, ValueList<string> targetValues, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
      {
         string relationType = "";
         if (!StringUtil.wb(this.Context.eo("RelationType")))
         {
            relationType = this.Context.eo("RelationType");
         }
         // The default `Operation` depends on the operation name: `IdSelector` for facebookSearch
         // and `AccountsQueryCommand` for everything else. The relation handlers below may then
         // replace it.
         if (!StringUtil.wb(this.Context.eo("operationname")) && this.Context.eo("operationname").Equals("facebookSearch"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            this.Operation = new AccountsQueryCommand();
         }
         // Most relation types are matched with `Equals`. conversations and conversationMessages
         // go through `StringUtil.id` instead. Only the first matching branch runs.
         if (relationType.Equals("adaccounts"))
         {
            this.CheckAdAccounts(criteria);
         }
         else if (relationType.Equals("authorized_adaccounts"))
         {
            this.ConfigureAuthorizedAdAccounts(criteria);
         }
         else if (relationType.Equals("adcreatives"))
         {
            this.CheckAdCreatives(criteria);
         }
         else if (relationType.Equals("adreportruns"))
         {
            this.ConfigureAdReportRuns(criteria);
         }
         else if (relationType.Equals("adreportschedules"))
         {
            this.ConfigureAdReportSchedules(criteria);
         }
         else if (relationType.Equals("ads"))
         {
            this.ConfigureAds(criteria);
         }
         else if (relationType.Equals("adsets"))
         {
            this.CheckAdSets(criteria);
         }
         else if (relationType.Equals("campaigns"))
         {
            this.CheckCampaigns(criteria);
         }
         else if (relationType.Equals("comments"))
         {
            this.CheckComments(criteria);
         }
         else if (StringUtil.id(relationType, "conversations"))
         {
            this.ConfigureConversations(criteria);
         }
         else if (StringUtil.id(relationType, "conversationMessages"))
         {
            this.ConfigureConversationMessages(criteria);
         }
         else if (relationType.Equals("events"))
         {
            this.ConfigureEvents(criteria);
         }
         else if (relationType.Equals("feed"))
         {
            this.ConfigureFeed(criteria);
         }
         else if (relationType.Equals("friends"))
         {
            this.ConfigureFriends(columns);
         }
         else if (relationType.Equals("groups"))
         {
            this.ConfigureGroups(criteria);
         }
         else if (relationType.Equals("inbox"))
         {
            this.CheckInbox(criteria);
         }
         else if (relationType.Equals("insights"))
         {
            // Insights have two handlers. Tables whose lowercased name starts with "adinsights"
            // get the ad-report configuration, and all others get the page-level one.
            if (this.QueryParser.GetStatement().GetTableName().ToLower().StartsWith("adinsights"))
            {
               this.ConfigureAdInsights(criteria);
            }
            else
            {
               this.ConfigureInsights(criteria);
            }
         }
         else if (relationType.Equals("leads"))
         {
            this.ConfigureLeads(criteria);
         }
         else if (relationType.Equals("likes"))
         {
            this.ConfigureLikes(criteria);
         }
         else if (relationType.Equals("members"))
         {
            this.ConfigureMembers(criteria, targetValues);
         }
         else if (relationType.Equals("messages"))
         {
            this.CheckMessages(criteria);
         }
         else if (relationType.Equals("newsfeed"))
         {
            this.ConfigureNewsFeed(authenticateAsPage, criteria);
         }
         else if (relationType.Equals("outbox"))
         {
            this.CheckOutbox(criteria);
         }
         else if (relationType.Equals("pages"))
         {
            this.ConfigurePages(criteria);
         }
         else if (relationType.Equals("photos"))
         {
            this.ConfigurePhotos(criteria);
         }
         else if (relationType.Equals("places"))
         {
            this.ConfigurePlaces(criteria);
         }
         else if (relationType.Equals("posts"))
         {
            this.ConfigurePosts(criteria);
         }
         else if (relationType.Equals("stats"))
         {
            this.CheckStats(criteria);
         }
         else if (relationType.Equals("users"))
         {
            this.ConfigureUsers(criteria);
         }
         else if (this.Operation is AccountsQueryCommand && criteria.ContainsKey("id[=]") && !criteria.ContainsKey("target[=]"))
         {
            this.Operation = new IdSelector();
         }
      }
      
private
 void CheckAdAccounts(KeyValueStore<string, string> criteria)
      {
         // An id[=] filter switches ad accounts to `IdSelector`. Without one, the default
         // operation stays and no target is demanded.
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
      }
      
private
 void ConfigureAuthorizedAdAccounts(KeyValueStore<string, string> criteria)
      {
         // The request fails only when there is neither a target nor an oauthclientid connection
         // property. With no target, the client id is appended to `targets`, so `Execute` takes
         // the `ProcessTargets` path.
         if (StringUtil.wb(this.TargetId) && StringUtil.wb(this.Connection.GetConnectionProperty("oauthclientid")))
         {
            throw LocalizedMessages.CreateException("OperationException", "A target must be specified to perform this operation.", "authorizedadaccounts");
         }
         if (StringUtil.wb(this.TargetId))
         {
            this.targets.Add(this.Connection.GetConnectionProperty("oauthclientid"));
         }
         if (!StringUtil.wb(this.Context.eo("business")))
         {
            this.Params.rB("business", this.Context.eo("business"));
         }
      }
      
private
 void CheckAdCreatives(KeyValueStore<string, string> criteria)
      {
         // Many relation types share this pattern, which these checks follow as well: an id[=]
         // filter selects `IdSelector`, and otherwise a target is mandatory.
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            if (StringUtil.wb(this.TargetId))
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "acreatives");
            }
         }
      }
      
private
 void CheckAdSets(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            if (StringUtil.wb(this.TargetId))
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "adsets");
            }
         }
      }
      
private
 void ConfigureAdReportRuns(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            // A scheduledreportid[=] filter takes precedence over any target. It becomes
            // `TargetId` and is sent under the lowercase "target" key. Without it, the existing
            // target is sent, and with neither the call throws.
            if (criteria.ContainsKey("scheduledreportid[=]"))
            {
               this.TargetId = criteria.d("scheduledreportid[=]");
               this.Params.rB("target", this.TargetId);
            }
            else
            {
               if (!StringUtil.wb(this.TargetId))
               {
                  this.Params.rB("target", this.TargetId);
               }
               else
               {
                  throw LocalizedMessages.CreateException("OperationException", "You must specify a ScheduledReportId to retrieve scheduled report runs.");
               }
            }
         }
      }
      
private
 void ConfigureAdReportSchedules(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            // Schedules have no alternative filter: without an id[=] filter, the target is
            // required and is sent under the lowercase "target" key.
            if (!StringUtil.wb(this.TargetId))
            {
               this.Params.rB("target", this.TargetId);
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "You must specify an AdAccountId to retrieve scheduled reports.");
            }
         }
      }
      
private
 void ConfigureAds(KeyValueStore<string, string> criteria)
      {
         KeyEnumerator keys;
         string key;
         string value;
         string column;
         string comparison;
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            if (StringUtil.wb(this.TargetId))
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "ads");
            }
         }
         // This runs whether or not an id filter was found. An updatedtime lower bound (> or >=)
         // is passed as "UpdatedSince".
         keys = criteria.A();
         while (keys.DD())
         {
            key = (string)keys.De();
            value = criteria.d(key);
            column = StringSlicer.t(key, 0, key.IndexOf('['));
            comparison = StringSlicer.t(key, key.IndexOf('[') + 1, key.IndexOf(']'));
            if (column.Equals("updatedtime") && (comparison.Equals(">") || comparison.Equals(">=")))
            {
               this.Params.rB("UpdatedSince", value);
            }
         }
      }
      
private
 void ConfigureAdInsights(KeyValueStore<string, string> criteria)
      {
         KeyValueStore<string, ValueList<string> > breakdownMap;
         ValueList<string> breakdowns;
         ValueList<string> actionBreakdowns;
         string breakdownList;
         string actionBreakdownList;
         ValueList<string> selectedBreakdowns;
         string dateStart;
         string dateEnd;
         TokenBuffer parser;
         TokenBuffer since;
         TokenBuffer until;
         string timeInterval;
         string extraParameters;
         DescriptionBuilder statuses;
         string[] statusValues;
         ValueList<string> statusFilterValues;
         string filter;
         // Ad insights always need a target. Without one the call throws, with "reportstats" as
         // the message argument.
         if (!StringUtil.wb(this.TargetId))
         {
            this.Operation = new BreakdownSelector();
            // The returned map holds up to two lists under "breakdowns" and "action_breakdowns".
            // Either may be absent, which is why each list is null-checked before it is iterated.
            breakdownMap = this.Features.GetBreakdownColumns(this.QueryParser.GetStatement(), this.Columns);
            breakdowns = breakdownMap.d("breakdowns");
            actionBreakdowns = breakdownMap.d("action_breakdowns");
            breakdownList = "";
            actionBreakdownList = "";
            selectedBreakdowns = new ValueList<string>();
            if (breakdowns != null)
            {
               using (StringEnumerator<string> breakdownEnumerator = breakdowns.U())
               {
                  while (breakdownEnumerator.MoveNext())
                  {
                     string breakdown = breakdownEnumerator.get_Current();
                     selectedBreakdowns.Add(breakdown);
                     // The names are joined with commas and no spaces. For example, the breakdowns
                     // age and gender give "age,gender". Both kinds are also collected into
                     // `selectedBreakdowns` for validation.
                     breakdownList += breakdownList.Length > 0 ? "," + breakdown : breakdown;
                  }
               }
            }
            if (actionBreakdowns != null)
            {
               using (StringEnumerator<string> actionEnumerator = actionBreakdowns.U())
               {
                  while (actionEnumerator.MoveNext())
                  {
                     string actionBreakdown = actionEnumerator.get_Current();
                     selectedBreakdowns.Add(actionBreakdown);
                     actionBreakdownList += actionBreakdownList.Length > 0 ? "," + actionBreakdown : actionBreakdown;
                  }
               }
            }
            // Validation runs before any parameter for this request is passed, so an unsupported
            // combination stops the operation early.
            this.ValidateBreakdowns(selectedBreakdowns);
            this.StoreInsightsOptions(criteria);
            dateStart = "";
            dateEnd = "";
            // For the start date, the strict ">" filter is preferred over ">=", and for the end
            // date "<" over "<=". Both kinds of bound are sent as the same date, with no day added
            // or removed.
            if (criteria.ContainsKey("datestart[>]"))
            {
               dateStart = criteria.d("datestart[>]");
            }
            else
            {
               if (criteria.ContainsKey("datestart[>=]"))
               {
                  dateStart = criteria.d("datestart[>=]");
               }
            }
            if (criteria.ContainsKey("dateend[<]"))
            {
               dateEnd = criteria.d("dateend[<]");
            }
            else
            {
               if (criteria.ContainsKey("dateend[<=]"))
               {
                  dateEnd = criteria.d("dateend[<=]");
               }
            }
            if (!StringUtil.wb(dateStart))
            {
               try
               {
                  parser = new TokenBuffer();
                  since = parser.h(dateStart, false, true);
                  // With no end date, `until` falls back to `TokenBuffer.P()`. Both dates are
                  // formatted as yyyy-MM-dd inside the TimeInterval JSON-like string. Any parse
                  // failure is rethrown as a `WrappedException`.
                  until = !StringUtil.wb(dateEnd) ? parser.h(dateEnd, false, true) : TokenBuffer.P();
                  timeInterval = "{'since':'" + since.P("yyyy-MM-dd") + "', 'until':'" + until.P("yyyy-MM-dd") + "'}";
                  this.Params.rB("TimeInterval", timeInterval);
               }
               catch (System.Exception ex)
               {
                  throw new WrappedException(StringUtil.XR(ex));
               }

            }
            else
            {
               // DatePreset is sent only when no start date was given, so an explicit time range
               // wins over a preset.
               if (criteria.ContainsKey("datepreset[=]"))
               {
                  this.Params.rB("DatePreset", criteria.d("datepreset[=]"));
               }
            }
            extraParameters = "";
            extraParameters += this.Features.BuildSortParameter(this.QueryParser.GetStatement(), this.Columns);
            extraParameters += this.Features.BuildFiltersJson(this.QueryParser.GetStatement(), this.QueryParameters, this.Columns);
            statuses = new DescriptionBuilder();
            // Statuses come from an adeffectivestatus[=] filter if one is present, and otherwise
            // from the builder's values for that column. Each status is upper-cased and quoted,
            // with a comma passed to `DQ` once `statuses.Y()` is positive.
            if (criteria.ContainsKey("adeffectivestatus[=]"))
            {
               statusValues = StringUtil.iq(criteria.d("adeffectivestatus[=]"), true);
               foreach (string status in statusValues)
               {
                  if (statuses.Y() > 0)
                  {
                     statuses.DQ(",");
                  }
                  statuses.DQ("'" + status.ToUpper() + "'");
               }
            }
            else
            {
               statusFilterValues = this.Features.GetValuesFor("adeffectivestatus");
               if (statusFilterValues != null && statusFilterValues.E() > 0)
               {
                  using (StringEnumerator<string> statusEnumerator = statusFilterValues.U())
                  {
                     while (statusEnumerator.MoveNext())
                     {
                        string status = statusEnumerator.get_Current();
                        if (statuses.Y() > 0)
                        {
                           statuses.DQ(",");
                        }
                        statuses.DQ("'" + status.ToUpper() + "'");
                     }
                  }
               }
            }
            // The Filter parameter is built only when at least one status was written. It
            // restricts ad.effective_status with an IN list of those quoted values.
            if (statuses.Y() > 0)
            {
               filter = "[{'field':'ad.effective_status','operator':'IN','value':[" + statuses.ToString() + "]}]";
               this.Params.rB("Filter", filter);
            }
            // Both breakdown lists and ExtraUrlParameters are passed even when empty. The three
            // optional filters after them are sent only when present.
            this.Params.rB("ActionBreakdowns", actionBreakdownList);
            this.Params.rB("Breakdowns", breakdownList);
            this.Params.rB("ExtraUrlParameters", extraParameters);
            if (criteria.ContainsKey("timeincrement[=]"))
            {
               this.Params.rB("TimeIncrement", criteria.d("timeincrement[=]"));
            }
            if (criteria.ContainsKey("level[=]"))
            {
               this.Params.rB("Level", criteria.d("level[=]"));
            }
            if (criteria.ContainsKey("actionattributionwindows[=]"))
            {
               this.Params.rB("ActionAttributionWindows", criteria.d("actionattributionwindows[=]"));
            }
         }
         else
         {
            throw LocalizedMessages.CreateException("OperationException", "A target must be specified to perform this operation.", "reportstats");
         }
      }
      
private
 void ValidateBreakdowns(ValueList<string> selectedBreakdowns)
      {
         bool valid = false;
         string[] combinationColumns;
         // An empty selection is valid. Otherwise the selection must match one of
         // `ApiPaths.BreakdownCombinations` exactly in size and contain every column listed in
         // that combination.
         if (selectedBreakdowns.E() == 0)
         {
            valid = true;
         }
         else
         {
            foreach (string combination in ApiPaths.BreakdownCombinations)
            {
               combinationColumns = StringUtil.iq(combination, true);
               // For example, a selection of age alone fails a two-column combination at this
               // length check, while age with gender passes a combination listing those two
               // columns.
               if (selectedBreakdowns.E() == combinationColumns.Length)
               {
                  valid = true;
                  foreach (string column in combinationColumns)
                  {
                     if (!selectedBreakdowns.Contains(column))
                     {
                        valid = false;
                        break;
                     }
                  }
                  if (valid)
                  {
                     break;
                  }
               }
            }
         }
         if (!valid)
         {
            throw LocalizedMessages.CreateException("OperationException", "Only certain breakdown columns may be selected togther. To see a list of the breakdowns that may be selected at the same time, see: https://developers.facebook.com/docs/marketing-api/insights/breakdowns/");
         }
      }
      
private
 void StoreInsightsOptions(KeyValueStore<string, string> criteria)
      {
         // These values go to `SharedValues`, separately from the Params calls made elsewhere.
         // actioncollection reaches only `SharedValues`, and two keys keep capitalised names
         // there.
         if (criteria.ContainsKey("datepreset[=]"))
         {
            this.SharedValues.P("datepreset", criteria.d("datepreset[=]"));
         }
         if (criteria.ContainsKey("timeincrement[=]"))
         {
            this.SharedValues.P("timeincrement", criteria.d("timeincrement[=]"));
         }
         if (criteria.ContainsKey("level[=]"))
         {
            this.SharedValues.P("level", criteria.d("level[=]"));
         }
         if (criteria.ContainsKey("actionattributionwindows[=]"))
         {
            this.SharedValues.P("ActionAttributionWindows", criteria.d("actionattributionwindows[=]"));
         }
         if (criteria.ContainsKey("actioncollection[=]"))
         {
            this.SharedValues.P("ActionCollection", criteria.d("actioncollection[=]"));
         }
      }
      
private
 void CheckCampaigns(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            if (StringUtil.wb(this.TargetId))
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "campaigns");
            }
         }
      }
      
private
 void CheckComments(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            if (StringUtil.wb(this.TargetId))
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "comments");
            }
         }
      }
      
private
 void ConfigureConversations(KeyValueStore<string, string> criteria)
      {
         // Unlike the other checks, this one tests the target[=] filter key rather than
         // `TargetId`. A target selects `AccountsQueryCommand` even when an id filter is also
         // present.
         if (criteria.ContainsKey("target[=]"))
         {
            this.Operation = new AccountsQueryCommand();
         }
         else
         {
            if (criteria.ContainsKey("id[=]"))
            {
               this.Operation = new IdSelector();
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "conversations");
            }
         }
      }
      
private
 void ConfigureConversationMessages(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("target[=]"))
         {
            this.Operation = new AccountsQueryCommand();
         }
         else
         {
            if (criteria.ContainsKey("id[=]"))
            {
               this.Operation = new IdSelector();
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "conversation messages");
            }
         }
      }
      
private
 void ConfigureEvents(KeyValueStore<string, string> criteria)
      {
         // An Id or search terms select `IdSelector` with Type "events". Otherwise, when there is
         // no target but the connection has a token, "me" is sent as the target. If a target
         // exists, the default operation is kept.
         if (criteria.ContainsKey("id[=]") || !StringUtil.wb(this.SearchTerms))
         {
            this.Params.rB("Type", "events");
            this.Operation = new IdSelector();
         }
         else if (StringUtil.wb(this.TargetId))
         {
            if (!StringUtil.wb(ConnectionHelper.s(this.Connection)))
            {
               this.Params.rB("Target", "me");
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "events");
            }
         }
      }
      
private
 void ConfigureFeed(KeyValueStore<string, string> criteria)
      {
         // Feed reads fall back to "me" when there is no target but an access token is available.
         // Otherwise the request fails.
         if (StringUtil.wb(this.TargetId))
         {
            if (!StringUtil.wb(ConnectionHelper.s(this.Connection)))
            {
               this.Params.rB("Target", "me");
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
            }
         }
      }
      
private
 void ConfigureFriends(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns)
      {
         foreach (EvdeFen.Sql.SqlColumn column in columns)
         {
            // Only the first COUNT formula column matters: it switches the request to summary
            // mode. It reads total_count from /json/summary as a single static "count" value and
            // ignores the individual friend rows.
            if (column is EvdeFen.Sql.SqlFormulaColumn && StringUtil.id("COUNT", column.GetColumnName()))
            {
               this.Params.rB("Summary", "total_count");
               this.Params.rB("ItemXPath", "/json/summary");
               this.Params.ii("StaticXPath", "/json/summary/total_count", 0);
               this.Params.ii("StaticName", "count", 0);
               break;
            }
         }
      }
      
private
 void ConfigureGroups(KeyValueStore<string, string> criteria)
      {
         // This follows the same rules as events, but with Type "groups".
         if (criteria.ContainsKey("id[=]") || !StringUtil.wb(this.SearchTerms))
         {
            this.Params.rB("Type", "groups");
            this.Operation = new IdSelector();
         }
         else if (StringUtil.wb(this.TargetId))
         {
            if (!StringUtil.wb(ConnectionHelper.s(this.Connection)))
            {
               this.Params.rB("Target", "me");
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "groups");
            }
         }
      }
      
private
 void CheckInbox(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
      }
      
private
 void ConfigureInsights(KeyValueStore<string, string> criteria)
      {
         // An id filter here selects `SearchConnector` rather than `IdSelector`. Without an id, a
         // target is required.
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new SearchConnector();
         }
         else if (StringUtil.wb(this.TargetId))
         {
            throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "insights");
         }
      }
      
private
 void ConfigureLeads(KeyValueStore<string, string> criteria)
      {
         string extraParameters;
         KeyValueStore<string, string> filters;
         KeyEnumerator keys;
         string key;
         string value;
         string column;
         string comparison;
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            if (StringUtil.wb(this.TargetId))
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "leads");
            }
         }
         extraParameters = "";
         // The filter map is built again here from the statement and columns rather than read from
         // `criteria`. The createdtime bounds become start_time and end_time query string parts.
         filters = this.Features.BuildFilterMap(this.QueryParser.GetStatement(), this.QueryParameters, this.Columns, false);
         keys = filters.A();
         while (keys.DD())
         {
            key = (string)keys.De();
            value = filters.d(key);
            column = StringSlicer.t(key, 0, key.IndexOf('['));
            comparison = StringSlicer.t(key, key.IndexOf('[') + 1, key.IndexOf(']'));
            if (StringSlicer.M(column, "createdtime"))
            {
               if (comparison.Equals(">") || comparison.Equals(">="))
               {
                  // For example, createdtime >= X and < Y append "&start_time=" and "&end_time="
                  // with each value converted through `StringUtil.z(...).yf()`. ExtraUrlParameters
                  // is passed even when no bound is present.
                  extraParameters = extraParameters + "&start_time=" + StringUtil.z(value, (TokenBuffer)null).yf();
               }
               if (comparison.Equals("<") || comparison.Equals("<="))
               {
                  extraParameters = extraParameters + "&end_time=" + StringUtil.z(value, (TokenBuffer)null).yf();
               }
            }
         }
         this.Params.rB("ExtraUrlParameters", extraParameters);
      }
      
private
 void ConfigureLikes(KeyValueStore<string, string> criteria)
      {
         if (StringUtil.wb(this.TargetId))
         {
            if (!StringUtil.wb(ConnectionHelper.s(this.Connection)))
            {
               this.Params.rB("Target", "me");
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
            }
         }
      }
      
private
 void ConfigureMembers(KeyValueStore<string, string> criteria, ValueList<string> targetValues)
      {
         // A groupid[=] filter overrides any existing target. Without a target, the request is
         // allowed only if group ids were found as target values; `Execute` then iterates those
         // values.
         if (criteria.ContainsKey("groupid[=]"))
         {
            this.TargetId = criteria.d("groupid[=]");
         }
         if (!StringUtil.wb(this.TargetId))
         {
            this.Params.rB("target", this.TargetId);
         }
         else if (targetValues == null || targetValues.E() == 0)
         {
            throw LocalizedMessages.CreateException("OperationException", "A GroupId must be specified to retrieve data from GroupMemberships.");
         }
         // `TargetId` is stored under "groupid" in `SharedValues` in every case that does not
         // throw, including the multi-group case where it is still empty.
         this.SharedValues.P("groupid", this.TargetId);
      }

private
 void CheckMessages(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else
         {
            if (StringUtil.wb(this.TargetId))
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "messages");
            }
         }
      }
      
private
 void ConfigureNewsFeed(string authenticateAsPage, KeyValueStore<string, string> criteria)
      {
         // When the connection authenticates as a page, the news feed is requested with the
         // relation type "feed".
         if (!StringUtil.wb(authenticateAsPage))
         {
            this.Params.rB("RelationType", "feed");
         }
      }
      
private
 void CheckOutbox(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
      }
      
private
 void ConfigurePages(KeyValueStore<string, string> criteria)
      {
         // The branches are tried in order. A parentid filter without an id lists that page's
         // global brand children. An id without search terms requests that page. With no search
         // terms and no target, the accounts relation is used.
         this.Params.rB("Type", "pages");
         if (criteria.ContainsKey("parentid[=]") && !criteria.ContainsKey("id[=]"))
         {
            this.Params.rB("Target", criteria.d("parentid[=]"));
            this.Params.rB("RelationType", "global_brand_children");
            this.Operation = new AccountsQueryCommand();
         }
         else if (criteria.ContainsKey("id[=]") && StringUtil.wb(this.SearchTerms))
         {
            this.Params.rB("ID", criteria.d("id[=]"));
         }
         else if ((!criteria.ContainsKey("searchterms[=]") || StringUtil.wb(this.SearchTerms)) && !criteria.Contains("target[=]") && StringUtil.wb(this.TargetId))
         {
            this.Params.rB("RelationType", "accounts");
            this.Operation = new AccountsQueryCommand();
         }
      }
      
private
 void ConfigurePhotos(KeyValueStore<string, string> criteria)
      {
         // Photos always use `AccountsQueryCommand`. With a target, that target's photos are
         // requested; otherwise the relation "photos/uploaded" is sent and no target is passed
         // here.
         this.Operation = new AccountsQueryCommand();
         if (!StringUtil.wb(this.TargetId))
         {
            this.Params.rB("Target", this.TargetId);
            this.Params.rB("RelationType", "photos");
         }
         else
         {
            this.Params.rB("RelationType", "photos/uploaded");
         }
      }
      
private
 void ConfigurePlaces(KeyValueStore<string, string> criteria)
      {
         this.Params.rB("Type", "pages");
         if (criteria.ContainsKey("id[=]") && StringUtil.wb(this.SearchTerms))
         {
            // The id from the filter is sent whenever an id filter exists and there are no search
            // terms.
            this.Params.rB("ID", criteria.d("id[=]"));
         }
      }
      
private
 void CheckStats(KeyValueStore<string, string> criteria)
      {
         if (criteria.ContainsKey("id[=]"))
         {
            this.Operation = new IdSelector();
         }
         else if (StringUtil.wb(this.TargetId))
         {
            throw LocalizedMessages.CreateException("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "stats");
         }
      }
      
private
 void ConfigurePosts(KeyValueStore<string, string> criteria)
      {
         // An id filter selects `IdSelector` with Type "users". Without a target, the token
         // fallback targets "me" and switches to published_posts when AuthenticateAsPage is set.
         if (criteria.ContainsKey("id[=]"))
         {
            this.Params.rB("Type", "users");
            this.Operation = new IdSelector();
         }
         else if (StringUtil.wb(this.TargetId))
         {
            if (!StringUtil.wb(ConnectionHelper.s(this.Connection)))
            {
               this.Params.rB("Target", "me");
               if (!StringUtil.wb(this.Connection.GetConnectionProperty("AuthenticateAsPage")))
               {
                  this.Params.rB("RelationType", "published_posts");
               }
            }
            else
            {
               throw LocalizedMessages.CreateException("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
            }
         }
      }
      
private
 void ConfigureUsers(KeyValueStore<string, string> criteria)
      {
         // An Id or search terms only set Type "users" and keep the default operation. Otherwise,
         // with a token, the user "me" is requested through "ID".
         if (criteria.ContainsKey("id[=]") || !StringUtil.wb(this.SearchTerms))
         {
            this.Params.rB("Type", "users");
         }
         else if (!StringUtil.wb(ConnectionHelper.s(this.Connection)))
         {
            this.Params.rB("ID", "me");
         }
         else
         {
            throw LocalizedMessages.CreateException("OperationException", "Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
         }
      }
      
public
 void AddRow(EntityRecord record)
      {
         // The record must implement `IRowAdapter`; otherwise the cast throws
         // `InvalidCastException`. The converted item is appended to `Results` in arrival order.
         ResultItem item = ((IRowAdapter) record)

 .K();
         this.Results.Add(item);
      }
      /// <summary>
      /// `targets` stays null until `TryApplyNextPage` reads a paging token or `Execute` loads the
      /// filter values. `ConfigureAuthorizedAdAccounts` can append to it.
      /// </summary>
      private ValueList<string> targets = null;
      /// <summary>
      /// `nextPage` holds the NextPage token from a "TargetList=" paging value and is handed to
      /// `ProcessTargets`. It stays null when no such token exists.
      /// </summary>
      private string nextPage = null;
   }
   
}
