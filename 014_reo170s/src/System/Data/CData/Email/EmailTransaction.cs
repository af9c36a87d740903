/*
 * Transaction that forwards commit or rollback to its connection and can end only once. A flag set
 * on creation and cleared by Commit or Rollback makes any second call throw, and disposing a
 * still-open transaction rolls it back.
 */
using System;

namespace System.Data.CData.Email {
  public class EmailTransaction : Common.DbTransaction {
    private EmailConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;
    
    /// <summary>
    /// Defaults to ReadCommitted; the level is only stored and reported here, not passed to the
    /// connection.
    /// </summary>
    public EmailTransaction(EmailConnection connection)
      : this(connection, IsolationLevel.ReadCommitted) {
    }

    public EmailTransaction(EmailConnection connection, IsolationLevel isolationLevel){
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    public override IsolationLevel IsolationLevel { 
      get { return isolationLevel; }
    }

    public override void Commit() {
      if (!open) {
        throw new InvalidOperationException(Localizer.Format("Transaction has already been committed or is not pending"));
      }
      // A null connection skips the call but still ends the transaction, so the next Commit or
      // Rollback throws.
      if (connection != null) {
        connection.CommitTransaction();
      }
      open = false;
    }

    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException(Localizer.Format("Transaction has already been committed or is not pending"));
      }
      if (connection != null) {
        connection.RollbackTransaction();
      }
      open = false;
    }

    protected override Common.DbConnection DbConnection { 
      get { return connection; }
    }

    public EmailConnection Connection {
      get { return connection;}
    }

    /// <summary>
    /// Rolls back only on explicit disposal with the transaction still open and a connection
    /// present; after Commit or Rollback, or from a finalizer, nothing happens.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (open && null != Connection) {
          Rollback();
        }
      }
    }
  }
}
