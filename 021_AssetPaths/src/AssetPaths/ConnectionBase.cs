// STAND-IN: LicenseKeyValidator, AlternateLicenseValidator, RuntimeLicenseContext and TwitterConnectionLicense in this
// file stand in for the missing licence classes; every licence check in them always refuses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.ComponentModel;
using System.Data.CData.Twitter;

namespace AssetPaths
{
	/// <summary>
	/// Base of the provider's DbConnection: holds the core (properties, open state, query running),
	/// the log handlers and the pool entry; the derived class fills the core's properties on Open.
	/// </summary>
	public abstract class ConnectionBase : System.Data.Common.DbConnection
	{
		public delegate void CDataLogEventHandler(object sender, CDataLogEventArgs args);

		internal CDataLogEventHandler logHandlers;
		internal DataConnection core;

		protected ConnectionBase() {
			// A core exists from construction, so properties can be set before Open.
			core = new DataConnection(this);
		}

		internal abstract string GetDataSourceProductName();
		internal abstract string GetDataSourceProductVersion();

		/// <summary>A new connection string starts from a fresh core; an open connection refuses it.</summary>
		protected internal void OnConnectionStringChanging() {
			// Error 202 while open. Otherwise the old core and every property set on it are
			// dropped.
			if (core != null && core.IsOpen())
				throw ProviderErrors.FromCode(202);
			core = new DataConnection(this);
		}

		internal void RaiseLog(string message) {
			// Copied to a local, so a handler removed on another thread between the check and the
			// call is never invoked as null.
			CDataLogEventHandler handlers = logHandlers;
			if (handlers != null)
				handlers(this, new CDataLogEventArgs(message));
		}

		public override void Open() {
			core.Open();
			// The connection joins the pool only after the core opened without throwing. Add
			// ignores duplicates, so reopening does not list it twice.
			ConnectionPool.Add(this);
		}

		public override void Close() {
			// Close goes through the pool, which removes the connection and closes its core.
			ConnectionPool.ReleaseConn(this);
		}

		protected override void Dispose(bool disposing) {
			// Only an open core is closed, so disposing a closed connection leaves the pool
			// untouched.
			if (disposing && core.IsOpen())
				Close();
			base.Dispose(disposing);
		}

		protected internal ConnectionBase GetPooledConnection() { return this; }

		protected internal Hashtable RetrieveLastResult() { return core.GetLastResult(); }

		/// <summary>Opens a closed connection for the test and closes it again.</summary>
		protected internal void RunConnectionTest() {
			// A connection that was already open stays open. One opened here is closed even when
			// the call throws.
			bool wasOpen = core.IsOpen();
			if (!wasOpen)
				Open();
			try {
				int rowsAffected;
				core.Execute("EXEC GetRemainingRequests Resources='application'", null, CommandType.Text, out rowsAffected);
			} finally {
				if (!wasOpen)
					Close();
			}
		}

		internal string ApplyConfig(ConfigArguments args) {
			foreach (KeyValuePair<string, string> pair in args.Values)
				core.SetConnectionProperty(pair.Key, pair.Value);
			return "";
		}

		/// <summary>Tables, Columns and Procedures from the script catalog.</summary>
		protected internal DataTable BuildSchema(string collection, string[] restrictions) {
			// Only the third restriction, the table name, filters; the others are ignored.
			string restriction = restrictions != null && restrictions.Length > 2 ? restrictions[2] : null;
			DataTable result = new DataTable(collection);
			ScriptCatalog catalog = ScriptCatalog.GetTwitter();
			if (TextHelper.Lg(collection, DbMetaDataCollectionNames.Tables) || TextHelper.Lg(collection, DbMetaDataCollectionNames.Procedures)) {
				bool tables = TextHelper.Lg(collection, DbMetaDataCollectionNames.Tables);
				result.Columns.Add(tables ? "TABLE_NAME" : "ROUTINE_NAME", typeof(string));
				foreach (string name in catalog.ListScriptNames()) {
					// Tables come from ".RSD" scripts and procedures from ".RSB", matched
					// case-sensitively. The rsb:info title wins; otherwise the name loses its
					// four-character extension, so "Tweets.RSD" gives "Tweets".
					if (name.EndsWith(tables ? ".RSD" : ".RSB")) {
						string title = Title(catalog.GetScript(name)) ?? name.Substring(0, name.Length - 4);
						if (restriction == null || TextHelper.Lg(restriction, title))
							result.Rows.Add(title);
					}
				}
			} else if (TextHelper.Lg(collection, DbMetaDataCollectionNames.Columns)) {
				result.Columns.Add("TABLE_NAME", typeof(string));
				result.Columns.Add("COLUMN_NAME", typeof(string));
				result.Columns.Add("DATA_TYPE", typeof(string));
				result.Columns.Add("IS_KEY", typeof(bool));
				// Columns reuse the Tables listing, so the same table restriction applies.
				// Input-only columns are left out.
				foreach (DataRow table in BuildSchema(DbMetaDataCollectionNames.Tables, restrictions).Rows) {
					TwitterScript script = TwitterScript.GetTable((string)table[0]);
					foreach (ScriptColumn column in script.Columns)
						if (!column.IsInput)
							result.Rows.Add(table[0], column.Name, column.Type, column.IsKey);
				}
			} else {
				throw ProviderErrors.FromCode(203, collection);
			}
			return result;
		}

		private static string Title(string script) {
			// The title must be word characters only: title="Tweets" matches, while a title with
			// spaces or dashes does not and the script name is used.
			System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(script ?? "", "rsb:info title=\"(\\w+)\"");
			return match.Success ? match.Groups[1].Value : null;
		}

		/// <summary>The open connections; releasing one closes its core.</summary>
		public static class ConnectionPool
		{
			private static readonly List<ConnectionBase> open = new List<ConnectionBase>();

			internal static void Add(ConnectionBase connection) {
				lock (open) {
					if (!open.Contains(connection))
						open.Add(connection);
				}
			}

			public static void ReleaseConn(ConnectionBase connection) {
				lock (open)
					open.Remove(connection);
				// The core is closed outside the lock, and it is closed even when the connection
				// was not in the list.
				connection.core.Close();
			}

			public static void ClearAll() {
				ConnectionBase[] all;
				lock (open)
					all = open.ToArray();
				foreach (ConnectionBase connection in all)
					ReleaseConn(connection);
			}
		}
	}

	public class CDataLogEventArgs : EventArgs
	{
		public readonly string Message;

		public CDataLogEventArgs(string message) { Message = message; }
	}

	/// <summary>"name=value;name=value" arguments of Connection.Config.</summary>
	internal sealed class ConfigArguments
	{
		public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public ConfigArguments(string config) {
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = config ?? "";
			foreach (string key in builder.Keys)
				Values[key] = Convert.ToString(builder[key]);
		}
	}

	internal static class ProviderErrors
	{
		private static readonly Dictionary<int, string> messages = new Dictionary<int, string> {
			{ 200, "The connection is already open." },
			{ 201, "The connection is not open." },
			{ 202, "The connection string cannot be changed while the connection is open." },
			{ 203, "The schema collection '{0}' is not supported." },
		};

		public static TwitterException FromCode(int code, params object[] args) {
			// The code must be in the table; any other code throws KeyNotFoundException.
			return new TwitterException(code, string.Format(messages[code], args));
		}

		public static Exception Wrap(Exception ex) {
			// Provider exceptions pass through unchanged. Any other is wrapped with code -1,
			// keeping the original as the inner exception.
			if (ex is DbException)
				return ex;
			return new TwitterException(-1, ex.Message, ex);
		}
	}

	internal static class ProviderResources
	{
		public static string Language;

		public static void Initialize(string language) { Language = language; }
	}

	/// <summary>Provider facts; SupportTransaction is off (Twitter has no transactions).</summary>
	internal sealed class ProviderSettings
	{
		public static readonly ProviderSettings Current = new ProviderSettings();

		private readonly Dictionary<EvdeFen.Sql.DbOptions, bool> options = new Dictionary<EvdeFen.Sql.DbOptions, bool>();

		public bool GetConfigAsBoolean(EvdeFen.Sql.DbOptions option, bool defaultValue) {
			bool value;
			// An option that was never set gives the caller's default.
			return options.TryGetValue(option, out value) ? value : defaultValue;
		}
	}

	/// <summary>Design-time editor base of the About property.</summary>
	public class DbProviderServicesTypeEditor : UITypeEditor
	{
		public object EditValue(int kind, ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return value;
		}
	}

	/// <summary>
	/// Licence stand-ins: no key is made or accepted, every check refuses. Under Mono the connection
	/// skips them, as its constructor says.
	/// </summary>
	internal static class LicenseKeyValidator
	{
		public static void Validate(int product, Type type, string key, ref int daysLeft) {
			throw new LicenseException(type, null, "No licence for this product.");
		}

		public static string Validate(int product, Type type, ref int position) {
			throw new LicenseException(type, null, "No licence for this product.");
		}
	}

	internal static class AlternateLicenseValidator
	{
		public static bool IsActive() { return false; }

		public static void Validate(int product, Type type, string key, ref int daysLeft) {
			throw new LicenseException(type, null, "No licence for this product.");
		}

		public static string RetrieveKey(int product, Type type, ref int position) {
			throw new LicenseException(type, null, "No licence for this product.");
		}
	}

	internal sealed class RuntimeLicenseContext : LicenseContext
	{
		public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }

		public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly) { return null; }
	}

	internal sealed class TwitterConnectionLicense : License
	{
		public TwitterConnectionLicense(byte[] key) {
			throw new LicenseException(typeof(TwitterConnectionLicense), null, "No licence for this product.");
		}

		public override string LicenseKey { get { return null; } }

		public override void Dispose() { }
	}
}

namespace System.Data.CData.Twitter
{
	/// <summary>An error of the provider or of the Twitter service (the message tells which).</summary>
	public class TwitterException : DbException
	{
		public TwitterException(int code, string message) : base(message, code) { }

		public TwitterException(int code, string message, Exception inner) : base(message, inner) { }
	}
}
