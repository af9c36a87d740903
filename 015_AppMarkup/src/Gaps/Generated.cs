// STAND-INS (compile only): types and members that only code nothing in the part starts uses
// (009: the formula engine CMV, the chart/comment/style part writers Cxz/CommentsVmlHandler/CfG/
// ExportCellTable, the SSH/PKCS key readers and EC classes, the replication status store Me/Mx;
// 015: the sys_querystats/sys_syncstatus/sys_identity sources). Each member is typed from its
// callers and throws NotSupportedException if it is ever reached; the types on the jobs' paths are
// written out in the other files of this folder.
#pragma warning disable
namespace App.Markup {
  internal partial class ColumnQueryOptions {
    public ColumnQueryOptions(params object[] a) { }
    public dynamic IncludeExtraInfo { get { throw new System.NotSupportedException("ColumnQueryOptions.IncludeExtraInfo"); } set { } }
    public dynamic ResolveReferences { get { throw new System.NotSupportedException("ColumnQueryOptions.ResolveReferences"); } set { } }
    public dynamic ShowApiCallColumn { get { throw new System.NotSupportedException("ColumnQueryOptions.ShowApiCallColumn"); } set { } }
    public dynamic UseCache { get { throw new System.NotSupportedException("ColumnQueryOptions.UseCache"); } set { } }
  }
  internal partial class IExcelSession {
    public IExcelSession(params object[] a) { }
    public dynamic Query(params object[] a) { throw new System.NotSupportedException("IExcelSession.Query"); }
  }
  internal partial class LastOperationStatus {
    public LastOperationStatus(params object[] a) { }
    public dynamic GetBatchName(params object[] a) { throw new System.NotSupportedException("LastOperationStatus.GetBatchName"); }
    public dynamic GetParser(params object[] a) { throw new System.NotSupportedException("LastOperationStatus.GetParser"); }
    public dynamic GetResults(params object[] a) { throw new System.NotSupportedException("LastOperationStatus.GetResults"); }
    public dynamic GetTable(params object[] a) { throw new System.NotSupportedException("LastOperationStatus.GetTable"); }
  }
  internal partial class QueryStatisticsEntry {
    public QueryStatisticsEntry(params object[] a) { }
    public dynamic AffectedRows { get { throw new System.NotSupportedException("QueryStatisticsEntry.AffectedRows"); } set { } }
    public dynamic ConnectionId { get { throw new System.NotSupportedException("QueryStatisticsEntry.ConnectionId"); } set { } }
    public dynamic Id { get { throw new System.NotSupportedException("QueryStatisticsEntry.Id"); } set { } }
    public dynamic IsRunning { get { throw new System.NotSupportedException("QueryStatisticsEntry.IsRunning"); } set { } }
    public dynamic Sql { get { throw new System.NotSupportedException("QueryStatisticsEntry.Sql"); } set { } }
    public dynamic StartTime { get { throw new System.NotSupportedException("QueryStatisticsEntry.StartTime"); } set { } }
  }
  internal partial class QueryStatisticsTable {
    public QueryStatisticsTable(params object[] a) { }
    public static dynamic Get(params object[] a) { throw new System.NotSupportedException("QueryStatisticsTable.Get"); }
  }
  internal partial class ReplicateStatisticsTable {
    public ReplicateStatisticsTable(params object[] a) { }
    public dynamic GetAffectedRows(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetAffectedRows"); }
    public dynamic GetDestination(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetDestination"); }
    public dynamic GetInfo(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetInfo"); }
    public static dynamic GetInstance(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetInstance"); }
    public dynamic GetLastModTime(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetLastModTime"); }
    public dynamic GetLastRunTime(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetLastRunTime"); }
    public dynamic GetOther(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetOther"); }
    public dynamic GetQuery(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetQuery"); }
    public dynamic GetReplicateId(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetReplicateId"); }
    public dynamic GetSource(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetSource"); }
    public dynamic GetStatus(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.GetStatus"); }
    public dynamic Next(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.Next"); }
    public dynamic Open(params object[] a) { throw new System.NotSupportedException("ReplicateStatisticsTable.Open"); }
  }
  internal partial class ResultSetDataAccess {
    public ResultSetDataAccess(params object[] a) { }
  }
}
