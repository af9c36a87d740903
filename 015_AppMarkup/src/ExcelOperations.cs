/*
 * Holds process-wide Excel command setup: a factory that stacks data-access layers, and a static
 * constructor that sets driver options, pairs operation names with command types, and registers a
 * SQL dialect processor and an RTF custom type. Static field initializers run before the static
 * constructor, so OperationTypes and OptionBuilder already exist when it fills them.
 */
using System;
using EvdeFen.Sql;

namespace App.Markup {
internal class ExcelOperations {
  public ExcelOperations() {}

  public static TypeMap<string, Type> OperationTypes = new TypeMap<string, Type>();
  public static TypeMap<string, Type> FallbackTypes = null;

   public static IDataAccess CreateDataAccess(IDataConnection connection, DataAccessOptions options) {
    IDataAccess result;
    // Each layer wraps the one built before it, so calls enter at LoggingDataAccess and reach
    // BaseDataAccess last; EnhancedQuery adds ResultSetDataAccess between logging and caching.
    if (options == DataAccessOptions.EnhancedQuery) {
      IDataAccess baseAccess = new BaseDataAccess(connection, null);
      IDataAccess caching = new CachingDataAccess(connection, baseAccess);
      IDataAccess resultSet = new ResultSetDataAccess(connection, caching);
      IDataAccess logging = new LoggingDataAccess(connection, resultSet);
      result = logging;
    }
    else {
      IDataAccess baseAccess = new BaseDataAccess(connection, null);
      IDataAccess caching = new CachingDataAccess(connection, baseAccess);
      IDataAccess logging = new LoggingDataAccess(connection, caching);
      result = logging;
    }
    return result;
  }

  public static DbOptionBuilder OptionBuilder = new DbOptionBuilder();
  static ExcelOperations() {
    OptionBuilder.Config(DbOptions.TableNameDelimiter, "=#");
    // ExecuteOperationCommand reads UseInternalName to decide whether internal column names serve
    // as cell names.
    OptionBuilder.Config(DbOptions.UseInternalName, true);
    OptionBuilder.Config(DbOptions.SortTables, false);
    OptionBuilder.Config(DbOptions.ReportsGMTTime, false);
    OptionBuilder.Config(DbOptions.NormalizationOptions,
    NormalizationOption.DEFAULT_NORMALIZATIONS);
    OptionBuilder.Config(DbOptions.KeywordCasingPolicy, new string[]{ "CREATE" });
    OptionBuilder.Config(DbOptions.IdTypes, new string[]{ "ExcelFile" });
    OptionBuilder.Config(DbOptions.IsBulkModeSupport, true);
    OptionBuilder.Config(DbOptions.UseNewResultSetPolicy, true);
    OptionBuilder.Config(DbOptions.UseVectorItemsInBatch, true);

       // Each operation name is passed to OperationTypes.g together with a command class of this
       // namespace, for example the LISTTABLES name with ListTablesCommand.
       OperationTypes.g("MELMETRO.EXCELOPS.CREATE", typeof(CreateCommand));
       OperationTypes.g("MELMETRO.EXCELADOOPS.CREATE", typeof(CreateAdoCommand));
       OperationTypes.g("MELMETRO.EXCELADOOPS.EXECUTEOPERATION", typeof(ExecuteOperationCommand));
       OperationTypes.g("MELMETRO.EXCELADOOPS.TESTCONNECTION", typeof(TestConnectionCommand));
       OperationTypes.g("MELMETRO.EXCELADOOPS.CLOSECONNECTION", typeof(CloseConnectionCommand));
       OperationTypes.g("MELMETRO.EXCELADOOPS.LISTTABLES", typeof(ListTablesCommand));
       OperationTypes.g("MELMETRO.EXCELADOOPS.LISTCOLUMNS", typeof(ListColumnsCommand));
       OperationTypes.g("MELMETRO.EXCELADOOPS.SELECT", typeof(SelectCommand));

    SqlParser.RegisterDialectProcessor(new DialectProcessor());
    // The RTF type name matches the RTF formula that SelectCommand accepts in a select list.
    CustomTypes.W(new CustomTypeInfo("RTF", 16, 1, 1));
  }
}
}
