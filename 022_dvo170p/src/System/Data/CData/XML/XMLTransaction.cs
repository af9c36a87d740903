/*
 * Tracks one pending transaction on an XMLConnection. Commit and Rollback forward to the
 * connection, and only the first of them succeeds, after which the transaction is closed.
 * Disposing a still-open transaction rolls it back. The isolation level is stored and reported but
 * is not passed to the connection here.
 */
using System;
using System.Data;
using System.Data.Common;
namespace System.Data.CData.XML {
  //
  // Summary
  //
  // Represents a local transaction of the data source.
  public class XMLTransaction : DbTransaction {
    private XMLConnection connection;
    private bool open;
    private IsolationLevel isolationLevel;
    public XMLTransaction(XMLConnection connection) : this(connection,
                                                           IsolationLevel.ReadCommitted) {}
    public XMLTransaction(XMLConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }
    public override IsolationLevel IsolationLevel {
      get { return isolationLevel; }
    }
    public override void Commit() {
      // A second Commit or Rollback, in any combination, throws. With a null connection the
      // transaction is still marked closed without calling anything.
      if (!open) {
        throw new InvalidOperationException(dvo170p.gC.T("Transaction has already been committed or is not pending", new object[0]));
      }
      if (connection != null) {
        connection.CommitTransaction();
      }
      open = false;
    }
    public override void Rollback() {
      if (!open) {
        throw new InvalidOperationException(dvo170p.gC.T("Transaction has already been committed or is not pending", new object[0]));
      }
      if (connection != null) {
        connection.RollbackTransaction();
      }
      open = false;
    }
    protected override DbConnection DbConnection {
      get { return connection; }
    }
    public XMLConnection Connection {
      get { return connection; }
    }
    protected override void Dispose(bool disposing) {
      if (disposing) {
        // The null check means a transaction built without a connection is not rolled back on
        // dispose and stays marked open.
        if (open && null != Connection) {
          Rollback();
        }
      }
    } // protected void Dispose (disposing As Boolean)
  }
}
