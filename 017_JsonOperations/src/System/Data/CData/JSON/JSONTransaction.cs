using System;
using System.Data;
using System.Data.Common;
using JsonOperations;

namespace System.Data.CData.JSON {
  /// <summary>
  /// Represents a transaction to be made in a data source.
  /// </summary>
  /// <remarks>
  /// <para>Constructing one of these objects directly is highly discouraged, call the JSONConnection.BeginTransaction 
  /// function to get a strongly typed transaction.</para> 
  /// </remarks>
  public class JSONTransaction : DbTransaction {
    private JSONConnection connection;
    private bool open;
    /// <summary>
    /// Only stored and reported back through IsolationLevel; this class does not enforce it.
    /// </summary>
    private IsolationLevel isolationLevel;

    /// <summary>
    /// Creates a transaction bound to the connection passed with the default isolation level.
    /// Never call this directly.
    /// Instead call <see cref="JSONConnection.BeginTransaction()"/>.
    /// </summary>
    /// <param name="connection">The connection to bind to.</param>
    public JSONTransaction(JSONConnection connection) 
      : this(connection, IsolationLevel.ReadCommitted) {
    }

    /// <summary>
    /// Creates a transaction bound to the connection with the specified isolation level.
    /// Never call this directly.
    /// Instead call <see cref="JSONConnection.BeginTransaction()"/>.
    /// </summary>
    /// <param name="connection">The connection to bind to.</param>
    /// <param name="isolationLevel">The isolation level of the transaction.</param>
    public JSONTransaction(JSONConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.open = true;
      this.isolationLevel = isolationLevel;
    }

    /// <summary>
    /// Gets the isolation level of the transaction.
    /// </summary>
    /// <value>
    /// The isolation level.
    /// </value>
    public override IsolationLevel IsolationLevel {
      get {
        return isolationLevel;
      }
    }

    /// <summary>
    /// Commits the transaction to the data source.
    /// </summary>
    public override void Commit() {
      // Commit and Rollback may each succeed only once per transaction; any second call throws.
      if(!open)
        throw new InvalidOperationException(LocalizedMessages.M("Transaction has already been committed or is not pending", new object[0]));

      // With a null connection the transaction is still marked finished, though nothing is sent.
      if(connection != null) 
        connection.CommitTransaction();
      // Cleared only after the connection call returns, so if CommitTransaction throws the
      // transaction stays open and can still be rolled back.
      open = false;
    }

    /// <summary>
    /// Rolls the transaction back to its previous known state.
    /// </summary>
    public override void Rollback() {
      if(!open)
        throw new InvalidOperationException(LocalizedMessages.M("Transaction has already been committed or is not pending", new object[0]));
      if(connection != null) 
        connection.RollbackTransaction();
      // As with Commit, stays open if RollbackTransaction throws.
      open = false;
    }

    protected override DbConnection DbConnection {
      get {
        return connection;
      }
    }

    /// <summary>
    /// Gets the <see cref="JSONConnection"/> connection object associated with the transaction.
    /// </summary>
    public new JSONConnection Connection {
      get {
        return connection;
      }      
    }

    /// <summary>
    /// Releases the unmanaged resources used by the JSONTransaction and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">If <b>true</b>, this method releases all resources held by any managed objects that 
    /// this JSONTransaction references.</param>
    protected override void Dispose(bool disposing) {
      // Disposing a transaction that was never committed rolls it back; disposing one already
      // finished does nothing.
      if(disposing) {
        if(open && null != this.Connection) {
          Rollback();
        }
      }
    }
  }
}
