/*
 * Runs a query against a paged remote API and turns each returned item into an output row.
 * Configure must run first: it pulls the connection, parsed SQL, parameters and throttle and retry
 * settings from the context. Execute or ProcessTargets then sends the request into Results,
 * optionally waiting first on a per-connection usage percentage. FetchPages then filters rows by
 * date, maps columns through their internal names and writes a "rows@next" resume marker. Results,
 * Params, SharedValues and RowLimit are instance state shared by these steps, while throttleStates
 * is one static store for all instances.
 */
namespace FacebookConnector
{
    internal abstract class PagedQueryBase
    {
        /// <summary>
        /// Filled by Configure from the context's "query" entry; LoadColumns, ApplyRowLimit,
        /// TryMapFields and Execute all read it, so they need Configure to have run first.
        /// </summary>
        protected internal EvdeFen.Sql.SqlParser QueryParser;
        protected internal EvdeFen.Sql.QueryParameterCollection QueryParameters;
        /// <summary>
        /// Replaced with a fresh builder on every Configure call, so builder settings never carry
        /// over between configurations.
        /// </summary>
        protected internal FacebookQueryBuilder Features;
        /// <summary>
        /// Null until LoadColumns runs, and TryMapFields and FetchPages both index into it, so
        /// LoadColumns must come before either.
        /// </summary>
        protected internal ColumnSet Columns;

        /// <summary>
        /// The flag passed to Configure does not change anything Configure does.
        /// </summary>
        protected internal void Initialize(ParamSource context)
        {
            Configure(context, true);
        }

        protected internal void Configure(ParamSource context, bool initialize)
        {
            // Context and Connection are set before anything else because every later line reads
            // settings through Connection or the context.
            Context = context;
            Features = new FacebookQueryBuilder();
            Connection = (ApiConnection)(context.ex("connection"));
            QueryParser = (EvdeFen.Sql.SqlParser)context.ex("query");
            QueryParameters = (EvdeFen.Sql.QueryParameterCollection)context.ex("parameters");
            Params = context.eJ();
            // The current field values are passed as fallbacks, so missing properties keep the
            // initial defaults of 10 seconds and 95 percent.
            throttleSeconds = Connection.K("ThrottleSeconds", throttleSeconds);
            throttleMaxPercent = StringUtil.H(Connection.GetConnectionProperty("ThrottleMaxPercent"), throttleMaxPercent);
            // Sets up how error messages and codes are found in "json" responses, using the path
            // lists in ApiPaths and "EQUALS" matching.
            StringUtil.I(Params, ApiPaths.ErrorMessagePaths, ApiPaths.ErrorCodePaths, ApiPaths.DuplicateErrorCodePaths, ApiPaths.ErrorCodeValues, "EQUALS", (string[])null, (string[])null, "json");
            ConnectionHelper.E(context, Params);
            StringUtil.GE(context.ec(), Params, false);
            // Get the Fetch Configuration from the connection
            SearchTerms = ConnectionHelper.t(context, Connection);
            TargetId = ConnectionHelper.n(context, Connection);

            // The "SupportEnhancedSQL" parameter falls back to true here.
            Features.SetSupportEnhancedSql(StringUtil.s(Params.eZ("SupportEnhancedSQL"), true));
            // Get the Retry Configuration from the connection
            maxRequestRetries = Connection.K("MaximumRequestRetries", maxRequestRetries);
            retryWaitTime = Connection.K("RetryWaitTime", retryWaitTime);
        }

        public static string EnsureTrailingSlash(string path)
        {
            if (!StringUtil.wb(path))
            {
                int slashCount = 0;
                foreach (char ch in path.ToCharArray())
                {
                    if (ch == '/')
                    {
                        slashCount++;
                    }
                }
                if (slashCount == 2 && !path.EndsWith("/"))
                {
                    path += "/";
                }
            }
            return path;
        }

        /// <summary>
        /// Throttle state is looked up by Connection.WB(), so all queries that share that key also
        /// share one usage window. If the stored usage is at least throttleMaxPercent, the call
        /// sleeps one second at a time until the yf difference from WindowStart reaches
        /// throttleSeconds. It then opens a new window with usage reset to 0 before sending.
        /// </summary>
        protected internal void ExecuteThrottled(IOperation operation, EntityRecord parameters, IOperationInfo info)
        {
            ConnectionHelper.C(Context, Connection, parameters);
            ThrottleState state = null;
            if (throttleStates.Contains(Connection.WB()))
            {
                // The entry read here is the same object kept in the static store, so the updates
                // below are seen by later calls for this connection.
                state = throttleStates.d(Connection.WB());
                if (state.UsagePercent >= throttleMaxPercent)
                {
                    while (TokenBuffer.P().yf() - state.WindowStart.yf() < throttleSeconds)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    state.WindowStart = TokenBuffer.P();
                    state.UsagePercent = 0;
                }
            }
            else
            {
                // A connection seen for the first time gets a window starting now and usage 0, so
                // its first request never waits.
                state = new ThrottleState();
                state.WindowStart = TokenBuffer.P();
                throttleStates.P(Connection.WB(), state);
            }
            // SendRequest clears or creates Results, so the usage read below always comes from
            // this response alone.
            this.SendRequest(operation, parameters, info);
            if (Results.K() > 0)
            {
                ResultItem first = (ResultItem)(Results.b(0));
                string percent = first.Y("throttlepercent");
                if (!StringUtil.wb(percent))
                {
                    // The reported fraction is scaled to a percentage: a "throttlepercent" of 0.97
                    // is stored as 97, which meets the default limit of 95 and makes the next call
                    // wait.
                    state.UsagePercent = StringUtil.H(percent, (double)0) * 100;
                }
            }
        }

        protected internal void SendRequest(IOperation operation, EntityRecord parameters, IOperationInfo info)
        {
            // Reusing and clearing the list means anything holding the old Results reference also
            // sees it emptied.
            if (Results == null)
            {
                Results = new ResultList();
            }
            else
            {
                Results.Clear();
            }
            ConnectionHelper.C(Context, Connection, parameters);
            // When Context is null, the request is skipped and Results stays empty.
            if (Context != null)
            {
                ((IRequestExecutor)(Context)).l(operation, parameters, info, Context.eJ());
            }
        }

        /// <summary>
        /// RowLimit is only set when filters can be pushed down and the parsed SELECT has a
        /// positive limit. Otherwise it keeps its value, and 0 means no limit in FetchPages.
        /// </summary>
        protected internal void ApplyRowLimit()
        {
            if (Features.CanPushDownFilters())
            {
                if (QueryParser.GetSelect().GetLimit() > 0)
                {
                    RowLimit = QueryParser.GetSelect().GetLimit();
                }
            }
        }

        /// <summary>
        /// Column metadata is looked up by the statement table's catalog, schema and name, and it
        /// replaces any earlier Columns.
        /// </summary>
        public void LoadColumns()
        {
            // Get the column names from the specified table.
            EvdeFen.Sql.SqlStatement statement = QueryParser.GetStatement();
            EvdeFen.Sql.SqlTable table = statement.GetTable();
            EvdeFen.Sql.ColumnInfo[] columnInfos = ColumnMetadata.f(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());
            Columns = new ColumnSet(columnInfos);
        }

        /// <summary>
        /// Builds the "FieldType#", "FieldName#" and "Fieldvalue#" entries in Params for each
        /// column that has a parameter value. Target, accountid and id columns (any letter case)
        /// are skipped, and so is any column flagged by lV. Returns false only when a linked video
        /// was uploaded, which stops the mapping at that column.
        /// </summary>
        protected internal bool TryMapFields()
        {
            bool mediaAttached = false;
            for (int index = 0; index < Columns.s(); index++)
            {
                bool skip = Columns.lV(index) || Columns.G(index).ToLower().Equals("target") || Columns.G(index).ToLower().Equals("accountid") || Columns.G(index).ToLower().Equals("id");
                if (skip)
                {
                    continue;
                }
                string columnName = Columns.G(index);
                string fieldName = Columns.yh(index, "other:internalcolumnname");
                string fieldValue = Params.eZ(columnName);
                // Columns with no parameter value add no field entries at all.
                if (Params.eZ(columnName) == null)
                {
                    continue;
                }
                Params.rB("FieldType#", FieldTypes.j(Columns.n(index)));
                // Post-specific rewriting applies only when the first column matches "Posts". At
                // most one media item is attached, because mediaAttached is set by either the Link
                // or the ObjectId branch.
                if (StringUtil.id(Columns.I(0), "Posts"))
                {
                    // A Link is uploaded only on INSERT with the "UploadLinkedMedia" connection
                    // property on. A "notlocalmedia" result leaves the field name and value
                    // unchanged.
                    if (StringUtil.id(columnName, "Link") && QueryParser.GetStatementType() == EvdeFen.Sql.StatementType.INSERT && StringUtil.s(Connection.GetConnectionProperty("UploadLinkedMedia"), false) && !mediaAttached)
                    {
                        string mediaId = UploadLinkedMedia(Params.eZ(columnName));
                        if (!StringUtil.wb(mediaId))
                        {
                            if (StringUtil.id(mediaId, "video"))
                            {
                                return false;
                            }
                            if (!StringUtil.id("notlocalmedia", mediaId))
                            {
                                fieldName = "attached_media";
                                // The media id is wrapped as a one-item JSON array. Id 123 gives
                                // [{"media_fbid":"123"}] under the "attached_media" field.
                                fieldValue = "[{\"media_fbid\":\"" + mediaId + "\"}]";
                                mediaAttached = true;
                                if (StringUtil.wb(Params.eZ("Target")))
                                {
                                    // A post with attached media is sent with target "me" when the
                                    // wb check on the "Target" parameter holds.
                                    Params.rB("Target", "me");
                                }
                            }
                        }
                    }
                    else if (StringUtil.id(columnName, "ObjectId") && !mediaAttached)
                    {
                        fieldName = "attached_media";
                        // An ObjectId value is wrapped the same way, so ObjectId 456 becomes
                        // [{"media_fbid":"456"}].
                        fieldValue = "[{\"media_fbid\":\"" + fieldValue + "\"}]";
                        mediaAttached = true;
                    }
                }
                Params.rB("FieldName#", fieldName);
                Params.rB("Fieldvalue#", fieldValue);
            }
            return true;
        }

        /// <summary>
        /// Returns one of three things: "notlocalmedia" when the source is not a local file,
        /// "video" after a video upload (no id comes back), or the "Id" of the first uploaded
        /// record.
        /// </summary>
        private string UploadLinkedMedia(string source)
        {
            string mediaType = MediaUploadOperation.ResolveMediaType(source);
            string result;
            if (StringUtil.id("notlocalmedia", mediaType))
            {
                result = "notlocalmedia";
            }
            else
            {
                EntityRecord uploadParams = Context.eJ();
                // The upload parameters start from a copy of Params and then get the source and
                // resolved media type.
                StringUtil.GE(Params, uploadParams, false);
                uploadParams.rB("Source", source);
                uploadParams.rB("MediaType", mediaType);
                if (StringUtil.id(mediaType, "videos"))
                {
                    // Video uploads take their title, description, caption and target from the
                    // context's message, description, caption and target values.
                    uploadParams.rB("Title", Context.eo("message"));
                    uploadParams.rB("Description", Context.eo("description"));
                    uploadParams.rB("Caption", Context.eo("caption"));
                    uploadParams.rB("Target", Context.eo("target"));
                    Context.Tr((IOperation)new MediaUploadOperation(), uploadParams);
                    result = "video";
                }
                else
                {
                    // Non-video media is uploaded with published set to "False", so it can be
                    // attached to a post later.
                    uploadParams.rB("published", false.ToString());
                    EntityRecord[] uploaded = Context.Tk((IOperation)new MediaUploadOperation(), uploadParams);
                    string mediaId = "";
                    // With no uploaded records the id stays "".
                    if (uploaded.Length > 0)
                    {
                        mediaId = uploaded[0].eZ("Id");
                    }
                    result = mediaId;
                }
            }
            return result;
        }

        protected internal virtual void FetchAll()
        {
            FetchPages(null, null);
        }

        /// <summary>
        /// Streams the rows already in Results to the output. A "rows@next" value of the form
        /// "&lt;page&gt;|&lt;count&gt;" carries on the row count from earlier pages; for example
        /// "abc|25" starts rowCount at 25, so RowLimit applies across pages. A marker with no '|'
        /// after its first character starts the count at 0.
        /// </summary>
        protected internal virtual void FetchPages(KeyValueStore<string, string> options, FacebookQueryBuilder builder)
        {
            int rowCount = 0;
            bool noResumeMarker = StringUtil.wb(Context.eo("rows@next")) || !(Context.eo("rows@next").IndexOf("|") > 0);
            if (!noResumeMarker)
            {
                rowCount = int.Parse(StringUtil.iB(Context.eo("rows@next"), "|")[1]);
            }
            TokenBuffer dateParser = new TokenBuffer();
            // Context values take precedence over Params for both date bounds.
            string fromText = Context.eo("fromdatetime") == null ? Params.eZ("fromdatetime") : Context.eo("fromdatetime");
            string toText = Context.eo("todatetime") == null ? Params.eZ("todatetime") : Context.eo("todatetime");
            TokenBuffer fromDate = null;
            TokenBuffer toDate = null;
            // Target and search terms go into SharedValues, which are copied into every output row
            // below.
            if (!StringUtil.wb(TargetId))
            {
                SharedValues.P("target", TargetId);
            }
            if (!StringUtil.wb(SearchTerms))
            {
                SharedValues.P("searchterms", SearchTerms);
            }
            if (!StringUtil.wb(fromText))
            {
                fromDate = dateParser.h(fromText, false, true);
            }
            if (!StringUtil.wb(toText))
            {
                toDate = dateParser.h(toText, false, true);
            }
            // With no TargetFields the placeholder name list is never used, because the write loop
            // below is also guarded by TargetFields.
            string[] targetFieldNames = new string[1] { "" };
            if (TargetFields != null)
            {
                targetFieldNames = TargetFields.em();
            }
            for (int index = 0; index < Results.K(); index++)
            {
                ResultItem row = (ResultItem)(Results.b(index));
                // "updated_time" is used when the wb check on "created_time" holds, so a row's
                // date comes from one of the two fields.
                string timestamp = row.Y("created_time");
                if (StringUtil.wb(timestamp))
                {
                    timestamp = row.Y("updated_time");
                }
                if (!StringUtil.wb(timestamp))
                {
                    if (fromDate != null && timestamp != null)
                    {
                        TokenBuffer rowDate = dateParser.Y(timestamp);
                        if (fromDate.b(rowDate) > 0)
                        {
                            continue;
                        }
                    }
                    if (toDate != null && timestamp != null)
                    {
                        TokenBuffer rowDate = dateParser.Y(timestamp);
                        if (toDate.b(rowDate) < 0)
                        {
                            continue;
                        }
                    }
                }
                // Each column's value is read through its internal column name. Columns with no
                // internal name are left untouched in the row.
                for (int column = 0; column < Columns.s(); column++)
                {
                    string internalName = Columns.yh(column, "other:internalcolumnname");
                    if (StringUtil.wb(internalName))
                    {
                        continue;
                    }
                    // An internal name containing "col." is a template: a prefix, then "col.",
                    // then an option name, then an optional suffix starting at the option's first
                    // '_'. For example, "col.metric_total" has option "metric" and suffix
                    // "_total".
                    if (internalName.IndexOf("col.") > -1)
                    {
                        string suffix = "";
                        string prefix = internalName.IndexOf("col.") == 0 ? "" : StringSlicer.t(internalName, 0, internalName.IndexOf("col."));
                        string optionName = StringSlicer.I(internalName, internalName.IndexOf("col.") + 4);
                        if (optionName.IndexOf('_') > -1)
                        {
                            suffix = StringSlicer.I(optionName, optionName.IndexOf('_'));
                            optionName = StringSlicer.t(optionName, 0, optionName.IndexOf('_'));
                        }
                        // When the builder has values for the option, the first value whose
                        // snake-cased name gives a filled field wins, and that value is written
                        // back under the option name. With value "PageFans" the candidate is
                        // "page_fans_total".
                        if (builder != null && builder.GetValuesFor(optionName).E() > 0)
                        {
                            ValueList<string> values = builder.GetValuesFor(optionName);
                            using (StringEnumerator<string> enumerator = values.U())
                            {
                                while (enumerator.MoveNext())
                                {
                                    string value = enumerator.Current;
                                    string candidate = string.Concat(prefix, ToSnakeCase(value), suffix);
                                    if (!StringUtil.wb(row.Y(candidate)))
                                    {
                                        internalName = candidate;
                                        row.Tm(optionName, value);
                                        break;
                                    }
                                }
                            }
                        }
                        else if (options != null)
                        {
                            // Without builder values, the name is built from the query option or
                            // its default, as chosen by ResolveOption.
                            internalName = string.Concat(prefix, ToSnakeCase(ResolveOption(optionName, options, Params)), suffix);
                        }
                    }
                    string cellValue = row.Y(internalName);
                    // For column types 5, 6 and 17, values that pass the wI check are rebuilt
                    // through TokenBuffer.E. Types 5 and 6 get two parts joined by a space; type
                    // 17 gets one.
                    if ((Columns.n(column) == 6 || Columns.n(column) == 5) && !StringUtil.wb(cellValue) && StringUtil.wI(cellValue))
                    {
                        TokenBuffer date = TokenBuffer.E((long)StringUtil.K(cellValue, 0), true);
                        cellValue = string.Concat(date.G(), " ", date.d());
                    }
                    else if (Columns.n(column) == 17 && !StringUtil.wb(cellValue) && StringUtil.wI(cellValue))
                    {
                        TokenBuffer date = TokenBuffer.E((long)StringUtil.K(cellValue, 0), true);
                        cellValue = date.P("");
                    }
                    row.Tm(Columns.G(column), cellValue);
                }
                if (TargetFields != null)
                {
                    for (int field = 0; field < targetFieldNames.Length; field++)
                    {
                        Context.TS(targetFieldNames[field], TargetFields.eZ(targetFieldNames[field]));
                    }
                }
                ResultItem outputRow = ((IRowAdapter)(Context.eu())).K();
                outputRow.v(row.I());
                rowCount++;
                // The resume marker is written only while the limit is not reached. With RowLimit
                // 50, the 50th row leaves "rows@next" unchanged, and the loop then stops.
                if (!StringUtil.wb(outputRow.n("Nextpage", 1)))
                {
                    bool hasMoreRows = true;
                    if (RowLimit > 0 && RowLimit - rowCount <= 0)
                    {
                        hasMoreRows = false;
                    }
                    if (hasMoreRows)
                    {
                        Context.TS("rows@next", outputRow.n("Nextpage", 1) + "|" + rowCount);
                    }
                }
                // Every shared value (target, search terms, per-target keys) is copied into each
                // row before it is emitted.
                KeyEnumerator keys = SharedValues.A();
                while (keys.DD())
                {
                    string key = (string)keys.De();
                    Context.TS(key, SharedValues.d(key));
                }
                Context.ea();
                if (RowLimit > 0 && rowCount >= RowLimit)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Each of the nine option names in ForwardedOptionNames is written into both records with
        /// the same value, but only when the wb check on the source value does not hold.
        /// </summary>
        public static void CopyOptions(EntityRecord target, ParamSource source, EntityRecord copy)
        {
            for (int index = 0; index < ForwardedOptionNames.Length; index++)
            {
                string name = ForwardedOptionNames[index];
                if (!StringUtil.wb(source.eo(name)))
                {
                    target.rB(name, source.eo(name));
                    copy.rB(name, source.eo(name));
                }
            }
        }

        /// <summary>
        /// Requests one target at a time until one returns rows, then emits those rows through
        /// FetchPages and returns. Targets that return nothing are dropped and the loop moves on.
        /// The last row's "Nextpage" is rewritten to hold the next page and the remaining targets,
        /// so a later call can resume.
        /// </summary>
        protected internal void ProcessTargets(ValueList<string> targets, IOperationInfo info, bool paging, string targetKey, KeyValueStore<string, string> options, string url)
        {
            while (0 < targets.E())
            {
                string target = targets.rm(0);
                Results.Clear();
                TargetId = target;
                Params.rB("target", target);
                // The URL is cleared first, so a URL from an earlier target never leaks into this
                // request.
                Params.Di("URL");
                if (!StringUtil.wb(url))
                {
                    Params.rB("URL", url);
                }
                bool hasNextPage = true;
                string nextPage = "";
                ResultList collected = new ResultList();
                SharedValues.P(targetKey, target);
                Execute(info);

                if (Results.K() > 0)
                {
                    foreach (object item in Results)
                    {
                        collected.Add(item);
                    }
                    nextPage = ((ResultItem)(Results.b(Results.K() - 1))).n("Nextpage", 1);
                    // Paging stops when paging is off, when the wb check on the next page holds,
                    // or when the next page equals the URL just requested, which stops the same
                    // page being asked for again.
                    if (!paging || StringUtil.wb(nextPage) || url != null && url.Equals(nextPage))
                    {
                        hasNextPage = false;
                    }
                    else
                    {
                        hasNextPage = true;
                    }
                }
                else
                {
                    hasNextPage = false;
                }
                // The front target stays in the list while it still has pages, so the resume list
                // includes it.
                if (StringUtil.wb(nextPage) || !paging)
                {
                    targets.RemoveAt(0);
                }
                if (collected.K() > 0)
                {
                    Results = collected;
                    // With no targets left, the resume field is removed and the output ends here.
                    // Otherwise, remaining targets B and C with next page p2 give
                    // "NextPage=p2;TargetList=B,C".
                    if (targets.E() == 0)
                    {
                        ((ResultItem)(Results.b(Results.K() - 1))).ew("Nextpage");
                    }
                    else
                    {
                        ((ResultItem)(Results.b(Results.K() - 1))).Tm("Nextpage", (hasNextPage ? "NextPage=" + nextPage + ";" : "") + "TargetList=" + this.JoinTargets(targets));
                    }
                    FetchPages(options, Features);
                    return;
                }
            }
        }

        private string JoinTargets(ValueList<string> targets)
        {
            // Targets are joined with commas, and no comma goes before the first one: A, B, C
            // gives "A,B,C".
            DescriptionBuilder builder = new DescriptionBuilder();
            using (StringEnumerator<string> enumerator = targets.U())
            {
                while (enumerator.MoveNext())
                {
                    string target = enumerator.Current;
                    builder.DQ(string.Concat(builder.Y() > 0 ? "," : "", target));
                }
            }
            return builder.ToString();
        }

        protected internal void Execute(IOperationInfo info)
        {
            // Only tables whose lowercased name starts with "adinsights" go through the usage
            // throttle.
            if (QueryParser.GetStatement().GetTableName().ToLower().StartsWith("adinsights"))
            {
                ExecuteThrottled(Operation, Params, info);
            }
            else
            {
                this.SendRequest(Operation, Params, info);
            }
        }

        /// <summary>
        /// Lowercases the name and puts '_' before each uppercase letter after the first character.
        /// It may also put one before the first digit, but only if no '_' was added just before it.
        /// For example, "PageFans" gives "page_fans", "Post2Day" gives "post_2_day" and "aB1" gives
        /// "a_b1". Digits after the first are never separated.
        /// </summary>
        public static string ToSnakeCase(string name)
        {
            string result;
            if (StringUtil.wb(name))
            {
                result = "";
            }
            else
            {
                string lower = name.ToLower();
                DescriptionBuilder builder = new DescriptionBuilder(name.Length);
                int lastSeparator = -1;
                bool digitSeen = false;
                for (int index = 0; index < name.Length; index++)
                {
                    char ch = name[index];
                    bool noSeparator;
                    if (index == 0)
                    {
                        noSeparator = true;
                    }
                    else if (ch >= 'A' && ch <= 'Z')
                    {
                        noSeparator = false;
                    }
                    else if (!digitSeen && ch >= '0' && ch <= '9')
                    {
                        digitSeen = true;
                        noSeparator = lastSeparator >= index - 1;
                    }
                    else
                    {
                        noSeparator = true;
                    }
                    if (!noSeparator)
                    {
                        builder.DQ("_");
                        lastSeparator = index;
                    }
                    builder.DQ(lower[index]);
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Looks in options under the lowercased name plus "[=]", so "Period" checks "period[=]".
        /// When that key is missing, the value falls back to the parameter named "Perioddefault".
        /// </summary>
        public static string ResolveOption(string name, KeyValueStore<string, string> options, EntityRecord parameters)
        {
            string value = "";
            if (options.ContainsKey(name.ToLower() + "[=]"))
            {
                value = options.d(name.ToLower() + "[=]");
            }
            else
            {
                value = parameters.eZ(name + "default");
            }
            return value;
        }
        /// <summary>
        /// Filled by SendRequest and read by ExecuteThrottled, FetchPages and ProcessTargets.
        /// ProcessTargets may replace the whole list.
        /// </summary>
        protected internal ResultList Results = new ResultList();
        protected internal ParamSource Context = null;
        protected internal EntityRecord Params = null;
        protected internal ApiConnection Connection = null;
        /// <summary>
        /// Entries here are copied into every output row by FetchPages.
        /// </summary>
        protected internal KeyValueStore<string, string> SharedValues = new KeyValueStore<string, string>();
        protected internal EntityRecord TargetFields = null;
        protected internal IOperation Operation = null;
        protected internal string TargetId = "";
        protected internal string SearchTerms = "";
        /// <summary>
        /// 0 means no row limit.
        /// </summary>
        protected internal int RowLimit = 0;
        private double throttleMaxPercent = 95;
        private int maxRequestRetries = 5;
        private int retryWaitTime = 0;
        private int throttleSeconds = 10;

        protected PagedQueryBase()
        {
        }
        protected internal static string[] ForwardedOptionNames = new string[9] { "Target", "Period", "FromDateTime", "ToDateTime", "offset", "Mailbox", "Distance", "TaggedUser", "LocationUser" };
        /// <summary>
        /// Static, so throttle windows are shared by every query in the process, keyed by the
        /// connection's WB value.
        /// </summary>
        private static KeyValueStore<string, ThrottleState> throttleStates = new KeyValueStore<string, ThrottleState>();

        /// <summary>
        /// Holds one connection's usage window: when it started and the last usage percentage
        /// reported.
        /// </summary>
        internal sealed class ThrottleState
        {

            public TokenBuffer WindowStart = null;
            public double UsagePercent = 0;

            public ThrottleState()
            {
            }
        }
    }
}
