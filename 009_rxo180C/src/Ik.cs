using System.Data.Common;

namespace rxo180C {
  /// <summary>
  /// Command base of ExcelCommand: keeps the last reader (U) and declares the parser and parameter
  /// hooks the command fills in.
  /// </summary>
  public abstract class Ik : DbCommand {
    /// <summary>
    /// Internal, so the command and its readers can share it without exposing it publicly.
    /// </summary>
    internal DbDataReader U;

    internal abstract EvdeFen.Sql.SqlParser GetSqlParser(string commandText);

    internal abstract EvdeFen.Sql.QueryParameterCollection DeriveParameters();
  }
}
