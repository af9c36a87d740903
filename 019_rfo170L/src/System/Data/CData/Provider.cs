using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Text;
using EvdeFen.Sql;
using System.Data.CData;

namespace System.Data.CData {
	/// <summary>The language of the provider's messages.</summary>
	internal static class Localization {
		internal static string Language = "en";
		public static void SetLanguage(string language) { Language = language; }
	}

	/// <summary>The provider's errors: by code, or an inner error wrapped as a DbException.</summary>
	internal static class ProviderExceptions {
		public static Exception Create(int code) {
			switch (code) {
				case 200: return new ProviderException(code, "The connection is already open.");
				case 201: return new ProviderException(code, "The connection is not open.");
				case 203: return new ProviderException(code, "The requested schema collection is not supported.");
				// Any code without its own message gets a generic one, e.g. 42 gives "Error 42.".
				default: return new ProviderException(code, "Error " + code + ".");
			}
		}
		public static Exception Wrap(Exception e) {
			// A DbException passes through unchanged so its own code survives. Anything else
			// becomes code 500, and when e is an rfo170L.mw its code field goes into Code.
			if (e is DbException) return e;
			rfo170L.mw inner = e as rfo170L.mw;
			return new ProviderException(500, e.Message, inner == null ? null : inner.code, e);
		}
	}

	/// <summary>An error of the provider; Code is the Salesforce/engine code when there is one.</summary>
	public class ProviderException : DbException {
		public string Code { get; private set; }
		/// <summary>
		/// Only this constructor passes the int code on to the base, where ErrorCode reads it.
		/// </summary>
		public ProviderException(int code, string message) : base(message, code) {}
		/// <summary>
		/// Here the int code is not stored; Code holds the string code and InnerException the
		/// cause.
		/// </summary>
		public ProviderException(int code, string message, string errorCode, Exception inner) : base(message, inner) { Code = errorCode; }
	}

	/// <summary>Stand-in for the licence key check: no key verification is part of this build, so every check refuses.</summary>
	internal static class LicenseKeys {
		public static void Validate(int product, Type type, string key, ref int daysLeft) {
			// Always throws, so no key passes and daysLeft is never written.
			throw new LicenseException(type, null, "No valid licence was found for " + type.FullName + ".");
		}
		public static string GetRuntimeKey(int product, Type type, ref int isValid) {
			throw new LicenseException(type, null, "No valid licence was found for " + type.FullName + ".");
		}
	}

	/// <summary>Stand-in for the licence service: there is no licence service, so it is not available and refuses.</summary>
	internal static class LicenseService {
		public static bool IsAvailable() { return false; }
		public static void Validate(int product, Type type, string key, ref int daysLeft) {
			throw new LicenseException(type, null, "No licence service is available.");
		}
		public static string GetLicenseKey(int product, Type type, ref int isValid) {
			throw new LicenseException(type, null, "No licence service is available.");
		}
	}

	/// <summary>Stand-in licence object: it carries the key bytes it was given and grants nothing.</summary>
	internal sealed class ProviderLicense : License {
		private readonly byte[] key;
		public ProviderLicense(byte[] key) { this.key = key; }
		public override string LicenseKey { get { return null; } }
		public override void Dispose() {}
	}

	/// <summary>Names of the schema collections.</summary>
	internal static class SchemaCollections {
		public const string Default = "MetaDataCollections";
	}

	/// <summary>A config command "name" (reads) or "name=value" (sets).</summary>
	internal sealed class ProviderConfig {
		internal readonly string Name;
		internal readonly string Value;
		public ProviderConfig(string command) {
			// Only the first '=' splits: "a=b=c" gives Name "a" and Value "b=c". Without '=' Value
			// stays null, which ApplyConfig treats as a read; "a=" gives an empty Value, which
			// sets.
			int eq = command.IndexOf('=');
			Name = (eq < 0 ? command : command.Substring(0, eq)).Trim();
			Value = eq < 0 ? null : command.Substring(eq + 1).Trim();
		}
	}

	/// <summary>A key=value pair of a connection string.</summary>
	internal sealed class Token {
		public string key;
		public string val;
	}

	/// <summary>Reads the key=value pairs of a connection string (values may be quoted with ' or ").</summary>
	internal sealed class ConnectionStringParser {
		private readonly string text;
		private int position;
		public ConnectionStringParser(string text) { this.text = text ?? ""; }
		public Token get_next_token() {
			while (position < text.Length && (text[position] == ';' || char.IsWhiteSpace(text[position]))) position++;
			if (position >= text.Length) return null;
			// The key runs to the next '=', so a key cannot contain '='. A trailing fragment with
			// no '=' throws.
			int eq = text.IndexOf('=', position);
			if (eq < 0) throw new ArgumentException("Format of the initialization string does not conform to specification starting at index " + position + ".");
			Token token = new Token();
			token.key = text.Substring(position, eq - position).Trim();
			position = eq + 1;
			while (position < text.Length && text[position] == ' ') position++;
			if (position < text.Length && (text[position] == '\'' || text[position] == '"')) {
				char quote = text[position++];
				StringBuilder value = new StringBuilder();
				while (position < text.Length) {
					if (text[position] == quote) {
						// A doubled quote stands for one quote character: 'it''s' reads as it's.
						// An unclosed quote takes the rest of the text.
						if (position + 1 < text.Length && text[position + 1] == quote) { value.Append(quote); position += 2; continue; }
						position++;
						break;
					}
					value.Append(text[position++]);
				}
				token.val = value.ToString();
				// Anything between the closing quote and the next ';' is dropped.
				int end = text.IndexOf(';', position);
				position = end < 0 ? text.Length : end + 1;
			} else {
				int end = text.IndexOf(';', position);
				if (end < 0) end = text.Length;
				// Unquoted values are trimmed and end at the first ';', so they cannot contain
				// one.
				token.val = text.Substring(position, end - position).Trim();
				// At the end of the text this puts position one past Length, which the next call
				// still reads as finished.
				position = end + 1;
			}
			return token;
		}
	}

	/// <summary>Pairs written back as a connection string (values quoted when they hold ; ' or ").</summary>
	internal sealed class TokenCollection {
		private readonly List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
		public void Add(string key, string value) { pairs.Add(new KeyValuePair<string, string>(key, value)); }
		public override string ToString() {
			StringBuilder result = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in pairs) {
				if (result.Length > 0) result.Append(';');
				string value = pair.Value ?? "";
				// Leading or trailing spaces also force quoting, since the parser trims unquoted
				// values. Example: a;b is written "a;b" and say "x" as "say ""x""". A null value
				// is written empty.
				if (value.IndexOfAny(new char[] { ';', '\'', '"' }) >= 0 || value.Trim() != value)
					value = "\"" + value.Replace("\"", "\"\"") + "\"";
				result.Append(pair.Key).Append('=').Append(value);
			}
			return result.ToString();
		}
	}
}

namespace CData.Internal {
	public delegate void LogEventHandler(object sender, LogEventArgs e);
	public delegate void SyncTransformEventHandler(object sender, EventArgs e);

	/// <summary>A log line of the connection.</summary>
	public class LogEventArgs : EventArgs {
		public string Message { get; private set; }
		public LogEventArgs(string message) { Message = message; }
	}

	/// <summary>The options every connection of the provider shares.</summary>
	internal sealed class Configuration {
		public static DbOptionBuilder Settings { get { return rfo170L.Jce.bsz; } }
	}

	/// <summary>
	/// The engine of a connection: the engine connection (rfo170L.vw) with its properties, state,
	/// logger and transactions. A connection string value set before Open reaches the engine
	/// connection at Open.
	/// </summary>
	internal sealed class Engine : ILogger {
		/// <summary>
		/// Each Engine owns a new engine connection, which ResetEngine relies on to drop earlier
		/// settings.
		/// </summary>
		internal rfo170L.vw connection = new rfo170L.SalesforceDataConnection();
		private DbConnectionProvider logger;
		private int isolationLevel;
		public int LicenseWarningLevel;

		public bool IsConnected() { return connection.t(); }
		/// <summary>
		/// A missing or non-numeric timeout property falls back to 60.
		/// </summary>
		public int GetConnectionTimeout() { return po(connection.GetConnectionProperty("timeout"), 60); }
		private static int po(string value, int defaultValue) { int result; return int.TryParse(value, out result) ? result : defaultValue; }
		public void SetLogger(DbConnectionProvider target) { logger = target; }
		public void SetSyncTransformer(DbConnectionProvider target) {}
		public void SetIsolationLevel(int level) { isolationLevel = level; }
		public void BeginTransaction() { connection.tf().BeginTransaction(); }
		public void CommitTransaction() { connection.tf().CommitTransaction(); }
		public void RollbackTransaction() { connection.tf().RollbackTransaction(); }
		public string GetConnectionProperty(string name) { return connection.GetConnectionProperty(name); }
		public void SetConnectionProperty(string name, string value) { connection.SetConnectionProperty(name, value); }
		public void SetConnectionPropertyValue(string name, object value) { connection.r(name, value); }
		public void Open() {
			connection.b();
		}
		/// <summary>
		/// On an engine that is not connected this does nothing, so repeated calls are allowed.
		/// </summary>
		public void Close() { if (connection.t()) connection.f(); }
		public void Log(int level, string category, string message) { Log(level, category, message, null); }
		public void Log(int level, string category, string message, string[] arguments) {
			// Without a logger the message is dropped. With arguments, message is a composite
			// format string, and a stray brace makes string.Format throw FormatException.
			if (logger != null) logger.OnLog(arguments == null ? message : string.Format(message, arguments));
		}
	}

	/// <summary>The connections that are open (released on ClearPool).</summary>
	internal sealed class ConnectionPool {
		public static ConnectionPool DefaultPool = new ConnectionPool();
		private readonly List<object> open = new List<object>();
		internal void Add(object connection) { lock (open) open.Add(connection); }
		public void ReleaseConn(object connection) {
			// Close runs outside the lock, so other Add and ReleaseConn calls are not held up
			// while it runs.
			lock (open) open.Remove(connection);
			Engine engine = connection as Engine;
			if (engine != null) engine.Close();
		}
		public void ClearAll() {
			List<object> all;
			// Works on a copy, because ReleaseConn removes entries from the list being walked.
			lock (open) all = new List<object>(open);
			foreach (object connection in all) ReleaseConn(connection);
		}
	}

	/// <summary>
	/// The connection core of the provider: its Engine, open/close, the connection test, config
	/// commands, the last result and the schema collections.
	/// </summary>
	public abstract class DbConnectionProvider : System.Data.Common.DbConnection {
		internal Engine engine = new Engine();
		internal LogEventHandler amr;
		internal SyncTransformEventHandler ams;
		internal SyncTransformEventHandler amt;
		internal Hashtable lastResult = new Hashtable(StringComparer.OrdinalIgnoreCase);

		internal Engine Engine { get { return engine; } }
		internal abstract string GetDataSourceProductName();
		internal abstract string GetDataSourceProductVersion();

		internal void OnLog(string message) { if (amr != null) amr(this, new LogEventArgs(message)); }

		/// <summary>A new engine, so the settings of an earlier connection string do not carry over.</summary>
		internal void ResetEngine() {
			// The replaced engine is closed first so its connection is not left open; any pool
			// entry for it stays until ReleaseConn or ClearAll.
			if (engine.IsConnected()) engine.Close();
			engine = new Engine();
		}

		public override void Open() {
			// The engine joins the pool only after Open returns; a failed open adds nothing.
			engine.Open();
			ConnectionPool.DefaultPool.Add(engine);
		}

		public override void Close() {
			// The pool removes the engine and closes it, and an engine that is not connected is
			// left as it is.
			ConnectionPool.DefaultPool.ReleaseConn(engine);
		}

		protected override void Dispose(bool disposing) {
			// Only a connected engine is closed on dispose.
			if (disposing && engine.IsConnected()) Close();
			base.Dispose(disposing);
		}

		internal object GetPoolConnection() { return engine; }

		/// <summary>Opens the connection if needed and runs the source's connection test.</summary>
		internal void TestConnectionCore() {
			// Restores the earlier state: a connection opened only for the test is closed again in
			// finally, even when the test throws.
			bool wasOpen = engine.IsConnected();
			try {
				if (!wasOpen) Open();
				engine.connection.v();
			} catch (DbException) {
				throw;
			} catch (Exception e) {
				throw ProviderExceptions.Wrap(e);
			} finally {
				if (!wasOpen) Close();
			}
		}

		internal Hashtable GetLastResultCore() { return lastResult; }

		internal string ApplyConfig(ProviderConfig config) {
			// A null Value means a read: the current property is returned and nothing is set.
			if (config.Value == null) return engine.GetConnectionProperty(config.Name);
			engine.SetConnectionProperty(config.Name, config.Value);
			return config.Value;
		}

		/// <summary>A statement run on the engine: its result set.</summary>
		internal IResultSet Execute(string sql, QueryParameterCollection parameters, int maxRows) {
			if (!engine.IsConnected()) Open();
			SqlParser parser = new SqlParser(sql, null, EvdeFen.Sql.StatementType.UNKNOWN);
			// A statement the parser rejects still runs when it starts with EXEC, ignoring case
			// and leading whitespace, e.g. "  exec Foo".
			if (parser.failedParseException != null && !IsExec(sql)) throw parser.failedParseException;
			IResultSet result = engine.connection.tf().ExecuteQuery(new SQLQuery(parser), parameters, maxRows);
			// Replaced, not cleared, so a Hashtable returned earlier by GetLastResultCore keeps
			// its values. This happens only after the query returns; if it throws, the previous
			// result stays.
			lastResult = new Hashtable(StringComparer.OrdinalIgnoreCase);
			lastResult["RowsAffected"] = result.GetRowsAffected();
			return result;
		}

		private static bool IsExec(string sql) {
			string text = sql.TrimStart();
			return text.StartsWith("EXEC", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Tables, Columns, Procedures or MetaDataCollections; restrictions are catalog, schema, name.</summary>
		internal DataTable GetSchemaCore(string collection, string[] restrictions) {
			// Restrictions missing from a null or short array come through as null.
			Func<int, string> restriction = i => restrictions != null && restrictions.Length > i ? restrictions[i] : null;
			DataTable table = new DataTable(collection);
			// MetaDataCollections is answered without opening a connection.
			if (string.Equals(collection, SchemaCollections.Default, StringComparison.OrdinalIgnoreCase)) {
				table.Columns.Add("CollectionName");
				table.Columns.Add("NumberOfRestrictions", typeof(int));
				foreach (string name in new string[] { "Tables", "Columns", "Procedures" }) table.Rows.Add(name, 3);
				return table;
			}
			if (!engine.IsConnected()) Open();
			IDataAccess access = engine.connection.tf();
			if (string.Equals(collection, "Tables", StringComparison.OrdinalIgnoreCase)) {
				table.Columns.Add("TABLE_CATALOG");
				table.Columns.Add("TABLE_SCHEMA");
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("TABLE_TYPE");
				foreach (TableInfo info in engine.connection.GetTables(restriction(0), restriction(1), restriction(2)))
					table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType());
			} else if (string.Equals(collection, "Columns", StringComparison.OrdinalIgnoreCase)) {
				table.Columns.Add("TABLE_CATALOG");
				table.Columns.Add("TABLE_SCHEMA");
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("COLUMN_NAME");
				table.Columns.Add("DATA_TYPE");
				table.Columns.Add("ORDINAL_POSITION", typeof(int));
				table.Columns.Add("IS_KEY", typeof(bool));
				table.Columns.Add("IS_READONLY", typeof(bool));
				table.Columns.Add("DESCRIPTION");
				foreach (ColumnInfo column in engine.connection.GetColumns(restriction(0), restriction(1), restriction(2)))
					table.Rows.Add(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), column.GetDataTypeName(),
						column.GetOrdinal() + 1, column.GetIsKey(), column.GetIsReadonly(), column.GetDescription());
			} else if (string.Equals(collection, "Procedures", StringComparison.OrdinalIgnoreCase)) {
				table.Columns.Add("SPECIFIC_CATALOG");
				table.Columns.Add("SPECIFIC_SCHEMA");
				table.Columns.Add("SPECIFIC_NAME");
				foreach (SpInfo info in access.GetProcedures(restriction(0), restriction(1), restriction(2)))
					table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName());
			} else {
				// An unknown collection name is reported only after the connection has been
				// opened.
				throw ProviderExceptions.Create(203);
			}
			return table;
		}
	}

	/// <summary>Editor showing the About text.</summary>
	public class AboutTypeEditorBase : UITypeEditor {
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
		public object EditValueCore(int page, ITypeDescriptorContext context, IServiceProvider provider, object value) {
			// Shows the value's text in a modal box and returns the value unchanged, so the
			// property keeps its value.
			System.Windows.Forms.MessageBox.Show(Convert.ToString(value), "About");
			return value;
		}
	}
}
