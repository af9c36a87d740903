using System;

namespace System.Data.CData.Excel {
  /// <summary>
  /// A transaction on an ExcelConnection; Commit and Rollback go to the connection.
  /// </summary>
  public class ExcelTransaction : Common.DbTransaction {
    private ExcelConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;

    public ExcelTransaction(ExcelConnection connection)
      : this(connection, IsolationLevel.ReadCommitted) {
    }

    public ExcelTransaction(ExcelConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      // A transaction can be finished once, by either Commit or Rollback; a second call throws.
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }

    public override void Commit() {
      if (!open) {
        throw new InvalidOperationException("Transaction has already been committed or is not pending");
      }
      // Without a connection, Commit only marks the transaction finished.
      if (connection != null) {
        connection.CommitTransaction();
      }
      // The transaction counts as finished only after the connection call returns. If that call
      // throws, it stays pending and Dispose tries a rollback.
      open = false;
    }

    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException("Transaction has already been committed or is not pending");
      }
      if (connection != null) {
        connection.RollbackTransaction();
      }
      open = false;
    }

    protected override Common.DbConnection DbConnection {
      get { return connection; }
    }

    public new ExcelConnection Connection {
      get { return connection; }
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        // Disposing a pending transaction rolls it back; a finished one is left as it is.
        if (open && null != Connection) {
          Rollback();
        }
      }
    }
  }
}
