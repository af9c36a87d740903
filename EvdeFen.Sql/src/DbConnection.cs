using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace EvdeFen.Sql {

  /// <summary>
  /// Names the class of a provider assembly that carries a DbConnection's engine connection: a
  /// class with a constructor (EvdeFen.Sql.DbConnection owner).
  /// </summary>
  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class DataConnectionTypeAttribute : Attribute {
    private readonly Type _type;

    public DataConnectionTypeAttribute(Type type) {
      _type = type;
    }

    public Type Type {
      get { return _type; }
    }
  }

  /// <summary>A configuration message sent to a connection's engine (text of the form name=value).</summary>
  public class ConfigMessage {
    private readonly string _text;

    public ConfigMessage(string text) {
      _text = text;
    }

    public string GetText() {
      return _text;
    }

    public override string ToString() {
      return _text;
    }
  }

  /// <summary>A log line raised by a connection.</summary>
  public class LogEventArgs : EventArgs {
    private readonly int _level;
    private readonly string _message;

    public LogEventArgs(int level, string message) {
      _level = level;
      _message = message;
    }

    public int Level {
      get { return _level; }
    }

    public string Message {
      get { return _message; }
    }
  }

  /// <summary>
  /// Base of a provider's ADO.NET connection. The work is done by the provider's engine
  /// connection (<see cref="conn"/>), created from the class the provider assembly names with
  /// [assembly: DataConnectionType(typeof(X))]; this base passes open, close, schema and
  /// configuration calls on to it.
  /// </summary>
  public abstract class DbConnection : System.Data.Common.DbConnection {

    public delegate void LogHandler(object sender, LogEventArgs e);

    /// <summary>The engine connection of the provider.</summary>
    internal dynamic conn;

    /// <summary>The handlers of the provider's Log event.</summary>
    protected internal LogHandler m_LogEvent;

    /// <summary>Handlers of the sync events (typed by the provider).</summary>
    protected internal Delegate SchemaTransform;
    protected internal Delegate RowTransform;

    protected DbConnection() {
      // The attribute is looked up on the assembly of the derived provider class, not of this
      // base, so each provider names its own engine class.
      object[] attributes = GetType().Assembly.GetCustomAttributes(typeof(DataConnectionTypeAttribute), false);
      if (attributes.Length == 0) {
        throw new InvalidOperationException("The assembly of " + GetType().FullName + " names no DataConnectionType.");
      }
      // Only the first attribute is used. The named class needs a public constructor taking this
      // connection, or Activator throws here.
      conn = Activator.CreateInstance(((DataConnectionTypeAttribute)attributes[0]).Type, new object[] { this });
    }

    /// <summary>The engine connection (as the provider's own type).</summary>
    internal dynamic Connection {
      get { return conn; }
    }

    /// <summary>The engine connection's options object.</summary>
    internal dynamic J {
      get { return conn; }
    }

    /// <summary>A statement of the engine for the command text.</summary>
    internal dynamic K(int commandType, string text) {
      return conn.CreateStatement(commandType, text);
    }

    internal virtual string GetDataSourceProductName() {
      // This is the derived provider class's name, not "DbConnection".
      return GetType().Name;
    }

    internal virtual string GetDataSourceProductVersion() {
      // This is the provider assembly's version.
      return GetType().Assembly.GetName().Version.ToString();
    }

    /// <summary>Raises the Log event.</summary>
    protected internal void OnLog(int level, string message) {
      // The handler is copied first so that one removed after the null check is not called as
      // null.
      LogHandler handler = m_LogEvent;
      if (handler != null) {
        handler(this, new LogEventArgs(level, message));
      }
    }

    public override void Open() {
      conn.Open();
    }

    public override void Close() {
      conn.Close();
    }

    /// <summary>Disposing an open connection closes it (so the engine saves buffered changes).</summary>
    protected override void Dispose(bool disposing) {
      // The engine is closed only on explicit disposal; when conn is null or closed, only the base
      // dispose runs.
      if (disposing && conn != null && conn.IsOpen()) {
        Close();
      }
      base.Dispose(disposing);
    }

    protected string Config(ConfigMessage message) {
      return conn.Config(message);
    }

    /// <summary>
    /// This guards options that may only change before Open.
    /// </summary>
    protected void EnsureConnectionIsClosed() {
      if (conn.IsOpen()) {
        throw new InvalidOperationException("The operation is not allowed while the connection is open.");
      }
    }

    protected Hashtable GetLastResultInternal() {
      return conn.GetLastResult();
    }

    protected void TestConnectionInternal() {
      conn.TestConnection();
    }

    protected DataTable GetSchemaInternal(string collection, string[] restrictions) {
      return conn.GetSchema(collection, restrictions);
    }
  }
}
