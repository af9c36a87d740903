namespace EvdeFen.Sql {

  /// <summary>The kind of statement a SqlParser holds.</summary>
  public enum StatementType {
    /// <summary>
    /// UNKNOWN comes first, so a StatementType that was never set reads as UNKNOWN.
    /// </summary>
    UNKNOWN,
    SELECT,
    INSERT,
    UPDATE,
    DELETE,
    UPSERT,
    CREATE,
    ALTER,
    DROP,
    CACHE,
    GETDELETED,
    REPLICATE
  }

  /// <summary>The kind of a literal value.</summary>
  public enum SqlValueType {
    NULL,
    STRING,
    NUMBER,
    BOOLEAN,
    DATETIME,
    PARAMETER
  }

  public enum SqlLogicalOperator {
    And,
    Or
  }

  /// <summary>The comparison operator of a SqlCriteria.</summary>
  public enum ComparisonType {
    EQUAL,
    NOT_EQUAL,
    GREATER_THAN,
    GREATER_THAN_OR_EQUAL,
    LESS_THAN,
    LESS_THAN_OR_EQUAL,
    LIKE,
    NOT_LIKE,
    IN,
    NOT_IN,
    IS,
    IS_NOT,
    BETWEEN,
    NOT_BETWEEN,
    EXISTS,
    CUSTOM
  }

  public enum JoinType {
    INNER,
    LEFT,
    RIGHT,
    FULL,
    CROSS,
    NATURAL
  }

  /// <summary>Order of an ORDER BY item; both spellings of the names are used by callers.</summary>
  public enum SortOrder {
    /// <summary>
    /// Asc and ASC share 0, and Desc and DESC share 1, so either spelling compares equal. Turning a
    /// value back into text may yield either name.
    /// </summary>
    Asc = 0,
    Desc = 1,
    ASC = 0,
    DESC = 1
  }

  /// <summary>The same sort orders under the names some callers use.</summary>
  public static class SqlOrder {
    /// <summary>
    /// These are constants, so they can be used in switch cases and attribute arguments.
    /// </summary>
    public const SortOrder Ascending = SortOrder.Asc;
    public const SortOrder Descending = SortOrder.Desc;
  }

  /// <summary>Kind of a token; Ident is 0 (callers compare Kind with 0).</summary>
  public enum TokenKind {
    /// <summary>
    /// Because Ident is 0, it is also the value of default(TokenKind) and of any field that was
    /// never set.
    /// </summary>
    Ident = 0,
    Str = 1,
    Number = 2,
    Param = 3,
    Symbol = 4,
    EOF = 5
  }

  /// <summary>The query type of a SQLQuery when the caller does not give one.</summary>
  public enum QUERY_TYPE {
    /// <summary>
    /// UNKNOWN is the only member and is -1, so default(QUERY_TYPE), which is 0, is not a named
    /// value.
    /// </summary>
    UNKNOWN = -1
  }

  /// <summary>The clause whose collection a SqlModifier is visiting.</summary>
  public enum CLAUSE_TYPE {
    NONE,
    COLUMNS,
    GROUPBY,
    ORDERBY
  }

  public enum SqlAlterOptions {
    ADD_COLUMN,
    ALTER_COLUMN,
    DROP_COLUMN,
    RENAME_TABLE
  }

  /// <summary>Direction code of a procedure parameter as the engine reads it (cast to int by callers).</summary>
  public enum ParameterDirection {
    /// <summary>
    /// SpParameterInfo.GetIsRequired compares its int direction against these numbers.
    /// </summary>
    Input = 0,
    Output = 1,
    InputOutput = 2
  }

  /// <summary>Bound of a window frame (ROWS BETWEEN ... AND ...).</summary>
  public enum WinFrameOptionType {
    UNBOUNDED_PRECEDING,
    PRECEDING,
    CURRENT_ROW,
    FOLLOWING,
    UNBOUNDED_FOLLOWING
  }

  /// <summary>The provider option keys a DbOptionBuilder holds values for.</summary>
  public enum DbOptions {
    /// <summary>
    /// Values follow position, so inserting a member renumbers every later one. This matters
    /// wherever the values are cast to int or stored.
    /// </summary>
    ADOOpsTableAliasAsPrefix,
    AllowListExtraColumns,
    AllowMultipleSchemas,
    CacheKeyProperties,
    CacheMetadataIndex,
    CacheMetadataProcedureParameters,
    CacheMetadataProcedures,
    CacheMetadataSchemas,
    CacheMetadataTableColumns,
    CacheMetadataTables,
    CatalogProperty,
    ColumnMetadata,
    CultureName,
    CustomizedSysTableColumns,
    CustomizedSysTables,
    CustomizedSysViewColumns,
    CustomizedSysViews,
    DDLCapabilities,
    DMLCapabilities,
    DataTypeMap,
    DefaultCatalog,
    Dialect,
    EnableEFAdvancedQuery,
    ExpandAsteriskColumn,
    FlexibleSchema,
    HasEmbeddedOAuthToken,
    IdTypes,
    IdentifierCloseQuote,
    IdentifierOpenQuote,
    IdentifierPattern,
    IgnoreNamespace,
    InitialEntityDataCacheColumns,
    IsBulkModeSupport,
    IsJoinSupport,
    IteratorMode,
    KeyProperties,
    KeywordCasingPolicy,
    MaximumRequestRetries,
    NameDateColumns,
    NormalizationOptions,
    NumericFunctions,
    ParseSql,
    PassToSource,
    PreferredCacheOptions,
    PreferredDateFormats,
    PreferredDateTimeFormats,
    QueryEvaluation,
    QueryPassthrough,
    QuerySlicer,
    ReplicationDateTimeColumnOOB,
    ReplicationMinFunction,
    ReplicationSkipTables,
    ReplicationSupportDeleted,
    ReplicationTimeCheckColumns,
    ReportsGMTTime,
    ResourceFile,
    ResultsIncludeSchema,
    RetryWaitTime,
    SQLCapabilityCriteria,
    SQLDialectCustomCompareOp,
    SchemaProperty,
    ServerSideFunctions,
    SortProcedures,
    SortTables,
    SourceResolvesFunctions,
    StringFunctions,
    SupportDDL,
    SupportNoTableQuery,
    SupportTransaction,
    SupportsAccessMultipleIdSelect,
    SupportsDateLiterals,
    SupportsMultipleCatalogs,
    SupportsMultipleSchemas,
    TableNameDelimiter,
    TimeDateFunctions,
    UseInternalName,
    UseNewResultSetPolicy,
    UseOAuth,
    UseVectorItemsInBatch,
    XAuthProperties
  }
}
