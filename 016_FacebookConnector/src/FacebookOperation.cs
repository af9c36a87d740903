using System;

using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// stored procedure used to create any Target.
  /// </summary>
  /// 
  internal class FacebookOperation : PagedQueryBase, IOperation, IOperationInfo {
    ///<summary>
    ///  Returns XML or the procedure.  Used to generate the aggregate information for this stored procedure.
    ///</summary>
    ///
    public string GetDescription() {
      DescriptionBuilder sb = new DescriptionBuilder();
      sb.DQ("<rsb:info                     desc='Performas a " + "Facebook" + "Ops operation.'>");
      sb.DQ("<input name='*'               desc='There may be many inputs specified for many different column names.' />");
      sb.DQ("<output name='id'             desc='Id of the returned entity.' />");
      sb.DQ("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.DQ("</rsb:info>");
      return sb.ToString();
    }
    ///<summary>
    ///  Runs the stored procedure.
    ///</summary>
    ///
    ///<param name="procedureParams">
    ///  Parameter information for the procedure.  Specifying all XML params ensures that the results are 
    ///  properly updated as output parameters.
    ///</param>
    public void Execute(ParamSource procedureParams) {
      Initialize(procedureParams);

      if (ConnectionHelper.E(Connection)) {
        ConnectionHelper.q(Context, Connection, Params);
      }

      LoadColumns();
      // The target and token checks run before Target is written back. For adreportschedules,
      // Target is then overwritten with accountid, which ValidateTarget has already required to be
      // non-empty.
      ValidateTarget(Context, Connection);
      // Set the Target input that may have been manipulated by the binders
      Params.rB("Target", base.TargetId);

      // Facebook expects the Target to be the AdAccountId when scheduling reports
      if ("adreportschedules".Equals(procedureParams.eo("relationtype")))
      {
        Params.rB("target", procedureParams.eo("accountid"));
      }

      // The request is sent only when the fields map. FetchAll still runs either way, so already
      // collected rows are always flushed.
      if (TryMapFields()) {
        try {
          // Send the request, passing this instance to collect the returned rows.
          this.SendRequest(new OperationCommand(), Params, this);
        }
        catch (WrappedException ex) {
          throw new WrappedException(ex);
        }
      }

      this.FetchAll();
    }

    private void ValidateTarget(ParamSource procedureParams, ApiConnection jdbcConnection) {
      //used for actions
      bool targetRequired = false;
      if (!String.IsNullOrEmpty(procedureParams.eo("targetrequired"))) {
        targetRequired = StringUtil.s(procedureParams.eo("targetrequired"), false);
      }

      //get the target value from context (target would be one of accountid, pageid, default)
      string targetId = ConnectionHelper.n(procedureParams, jdbcConnection);

      // defaulttarget is used only when no target was resolved from the context.
      if (String.IsNullOrEmpty(targetId) && !String.IsNullOrEmpty(procedureParams.eo("defaulttarget"))) {
        targetId = procedureParams.eo("defaulttarget");
      }

      // The access token is checked before the target, so a missing token is reported first.
      if (String.IsNullOrEmpty(ConnectionHelper.s(jdbcConnection))) {
        throw LocalizedMessages.CreateException("InsertOperationException", "The OAuth Access Token must be specified to perform this operation.", new object[0]);
      }

      if (targetRequired  && String.IsNullOrEmpty(targetId)) {
        throw LocalizedMessages.CreateException("InsertOperationException", "A target must be specified to perform this operation.", new object[0]);
      }

      if ("adreportschedules".Equals(procedureParams.eo("relationtype")))
      {
        //check whether we are trying to schedule the report
        if (String.IsNullOrEmpty(procedureParams.eo("accountid")))
        {
          throw LocalizedMessages.CreateException("InsertOperationException", "You must specify an AdAccountId to schedule a report.", new object[0]);
        }
      }



    }
    public void AddRow(EntityRecord record) {
      ResultItem row = ((IRowAdapter)record).K();
      Results.Add(row);
    }
  }
  /// <summary>
  /// Helper class to preserve the access tokens between calls to stored procedures having to 
  /// retrieve the access token for a target (currently done for instagram pages)
  /// </summary>
  internal class AccessTokenCache {
    /// <summary>
    /// The lock serialises refreshes only. Lookups in ResolveAccessToken read the dictionaries
    /// after the lock has been released.
    /// </summary>
    private object syncRoot = new object();
    //expiry of the cached tokens, in minutes since 1970-01-01 (UTC)
    private long expiresAt = 0L;

    /// <summary>
    /// Page access tokens, keyed by the lowercased user name of the page.
    /// </summary>
    private KeyValueStore<string, string> userTokens = new KeyValueStore<string, string>();
    /// <summary>
    /// Page access tokens, keyed by the page id. 
    /// </summary>
    private KeyValueStore<string, string> pageTokens = new KeyValueStore<string, string>();

    public AccessTokenCache() {
    }

    public void ResolveAccessToken(ParamSource procedureParams, EntityRecord record) {
      // ensure cached user token
      RefreshTokens(procedureParams, record);

      string target = record.eZ("target");
      if (!String.IsNullOrEmpty(target)) {
        // A match on the lowercased user name is tried first. Otherwise the page id is used, and
        // for a compound id only the part before the first underscore counts, e.g. 1234_4567 ->
        // 1234.
        if (userTokens.ContainsKey(target.ToLower())) {
          record.rB("AccessToken", userTokens.d(target.ToLower()));
        }
        else {
          // We may have a compount Id. Ex: 1234_4567
          if (target.IndexOf('_') > -1) {
            // The part before the underscore is the page id, which the access tokens were collected for.
            target = target.Substring(0, target.IndexOf('_'));
          }

          if (pageTokens.ContainsKey(target)) {
            record.rB("AccessToken", pageTokens.d(target));
          }
        }
      }
    }

    private void RefreshTokens(ParamSource procedureParams, EntityRecord record) {
      lock (syncRoot) {
        // expiresAt stays 0 until the first load, so the first call always refreshes.
        string temp = AccessTokenCache.GetCacheState(expiresAt);
        if (temp.Equals( "old")) {
          // Load the accounts of the current user with their ids, user names and access tokens.
          LanguageService languageService = (LanguageService)procedureParams.eh("language.service");
          string relationType = record.eZ("RelationType");
          string target = record.eZ("Target");
          string url = record.eZ("URL");
          string fields = record.eZ("Fields");

          // The caller's record is borrowed for the accounts request. Its Fields, RelationType,
          // Target and URL are saved above and restored after paging.
          record.rB("Fields", "username,id,access_token");
          record.rB("RelationType", "accounts");
          record.rB("Target", "me");
          // The expiry is set to two hours from now in minutes since the epoch. With the 5-minute
          // margin in GetCacheState, a load at minute M is reused until just before M+115.
          long newExpiresAt = (long)System.TimeSpan.FromTicks((System.DateTime.UtcNow.AddHours((double)2)).Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes;

          EntityRecord[] retVal = ((IRequestExecutor)procedureParams).Tk(new AccountsQueryCommand(), record);
          bool paging = true;

          while (paging) {
            string nextPageUrl = "";
            for (int i = 0; i < retVal.Length; i++) {
              EntityRecord page = retVal[i];
              string name = page.eZ("username");
              string at = page.eZ("access_token");
              string id = page.eZ("id");

              // Pages without a user name are still indexed by id below.
              if (!String.IsNullOrEmpty(name)) {
                name = name.ToLower();
                userTokens.P(name, at);
              }
              pageTokens.P(id, at);
              // If several rows of a batch carry a Nextpage, the last non-empty one is followed.
              if (!String.IsNullOrEmpty(page.eZ("Nextpage"))) {
                nextPageUrl = page.eZ("Nextpage");
              }
            }

            // Paging ends on the first batch that has no Nextpage.
            if (nextPageUrl.Equals("")) {
              paging = false;
              break;
            }
            else {
              // the page has more, rerun with those params
              record.rB("URL", nextPageUrl);
              retVal = ((IRequestExecutor)procedureParams).Tk(new AccountsQueryCommand(), record);
            }
          }

          // Reset these values back in case they changed during execution.
          record.rB("Fields", fields);
          record.rB("Target", target);
          record.rB("RelationType", relationType);
          record.rB("URL", url);
          expiresAt = newExpiresAt;
        }
      }
    }
    /// <summary>
    /// Returns "new" only when more than 5 minutes remain before pLon. A value of 0, exactly 5
    /// minutes left, or an expired value all give "old".
    /// </summary>
    public static string GetCacheState(long pLon) {
      string retVal = "old";
      if (pLon == 0) {
        return retVal;
      }
      long minutes = (long)System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes;
      if (((pLon - minutes) > 5)) {
        retVal = "new";
      }
      else {
        retVal = "old";
      }
      return retVal;
    }
  }
  /// <summary>
  /// Query rewriter that splits queries on Pages by Id.
  /// </summary>
  internal class PagesQuerySplitter : QueryRewriterBase {
    public SQLQuery[] Split(ApiConnection connection, SQLQuery q) {
      SQLQuery[] retVal = SplitById(q);
      return retVal;
    }
    /// <summary>
    /// This service checks multiple ids from table,Id IN("1", "2") or "where Id=1 or Id=2" to multiple selects
    /// This is because facebook does not return errors per id in status section in multi get syntax
    /// </summary>
    private SQLQuery[] SplitById(SQLQuery q) {
      // Anything other than a SELECT on Pages with Id criteria is returned unchanged as a single
      // query.
      SQLQuery[] retVal = new SQLQuery[] { q };
      SqlParser parser = q.GetQuery();
      if (parser.GetStatementType() == StatementType.SELECT) {
        string table = q.GetQuery().GetStatement().GetTableName();
        if (StringUtil.id(table, "Pages")) {
          SqlQueryStatement query = q.GetQuery().GetSelect();
          if (query.GetCriteria() != null) {
            ValueList<string> idList = new ValueList<string>();
            ColumnMetadata.yS(query.GetCriteria(), idList, "Id");
            // With no Id values found, the original query is kept.
            if (idList.E() > 0) {
              retVal = new SQLQuery[idList.E()];
              for (int i = 0; i < idList.E(); i++) {
                // Each id becomes its own query with single quotes doubled, and a null id becomes
                // ''. For example, Id IN ('1','2') yields two queries, one per id.
                retVal[i] = new SQLQuery(EvdeFen.Sql.SqlParser.Parse("SELECT * FROM " + table + " WHERE Id='" + (idList.rm(i) ?? "").Replace("'", "''") + "'"), 1);
              }
            }
          }
        }
      }
      return retVal;
    }
  }
}
