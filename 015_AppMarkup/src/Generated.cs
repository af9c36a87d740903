// STAND-INS (compile only): types and members that only code nothing in the part starts uses
// (009: the formula engine CMV, the chart/comment/style part writers Cxz/CommentsVmlHandler/CfG/
// ExportCellTable, the SSH/PKCS key readers and EC classes, the replication status store's own
// connection, local file and connection keys (Me), the retry wrapper Mx;
// 015: the session cursor sys_identity reads when no results are held). Each member is typed from its
// callers and throws NotSupportedException if it is ever reached; the types on the jobs' paths are
// written out in the other files of this folder.
#pragma warning disable
namespace App.Markup {
  internal partial class ColumnQueryOptions {
    /// <summary>
    /// The constructors accept any arguments and keep none.
    /// </summary>
    public ColumnQueryOptions(params object[] a) { }
    /// <summary>
    /// Reading any of these properties throws NotSupportedException, while setting one is accepted
    /// and has no effect.
    /// </summary>
    public dynamic IncludeExtraInfo { get { throw new System.NotSupportedException("ColumnQueryOptions.IncludeExtraInfo"); } set { } }
    public dynamic ResolveReferences { get { throw new System.NotSupportedException("ColumnQueryOptions.ResolveReferences"); } set { } }
    public dynamic ShowApiCallColumn { get { throw new System.NotSupportedException("ColumnQueryOptions.ShowApiCallColumn"); } set { } }
    public dynamic UseCache { get { throw new System.NotSupportedException("ColumnQueryOptions.UseCache"); } set { } }
  }
  internal partial class IExcelSession {
    public IExcelSession(params object[] a) { }
    /// <summary>
    /// Query always throws NotSupportedException.
    /// </summary>
    public dynamic Query(params object[] a) { throw new System.NotSupportedException("IExcelSession.Query"); }
  }
  internal partial class ResultSetDataAccess {
    public ResultSetDataAccess(params object[] a) { }
  }
}
