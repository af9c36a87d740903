// STAND-IN (end of this file): AssemblyLicense, AssemblyLicenseCheck and LicensePolicy stand in for the missing
// licence classes; every licence check in them always refuses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;
using EvdeFen.Sql;

namespace System.Data.CData.Email
{
	public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);
	public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);

	/// <summary>Base of the provider's connection.</summary>
	public abstract class CommonConnection : Common.DbConnection
	{
	}

	/// <summary>Base of EmailCommand: the reader it keeps, its parser cache and its parameters as the SQL layer takes them.</summary>
	public abstract class ProviderDbCommand : DbCommand
	{
		protected DbDataReader _nativeReader;
		internal abstract SqlParser GetSqlParser(string commandText);
		internal abstract QueryParameterCollection DeriveParameters();
	}

	/// <summary>Unused reader handle of a connection.</summary>
	internal sealed class ProviderReader
	{
	}

	/// <summary>A statement of a command: parses the text, binds the parameters and runs it through the connection's data access chain.</summary>
	internal sealed class DAdoStatement
	{
		private readonly global::CData.Email.EmailCoreConnection connection;
		private readonly int commandType;
		private readonly string commandText;
		private readonly SqlParser parser;
		private int behavior;
		private IResultSet results;

		internal DAdoStatement(global::CData.Email.EmailCoreConnection connection, int commandType, string commandText) {
			this.connection = connection;
			this.commandType = commandType;
			this.commandText = commandText;
			// A stored-procedure name gets "EXEC " in front, so "GetMail" parses as "EXEC
			// GetMail". Text that already starts with EXEC, such as "EXECUTE x", is left as it is.
			string text = commandType == (int)CommandType.StoredProcedure && !commandText.TrimStart().StartsWith("EXEC", StringComparison.OrdinalIgnoreCase) ? "EXEC " + commandText : commandText;
			// Parsing happens once, here. The same parser and its bound parameters serve every
			// execution of this statement.
			parser = SqlParser.Parse(text);
		}

		internal void AttachAdoConnection(int behavior) { this.behavior = behavior; }
		internal SqlParser GetSqlParser() { return parser; }

		internal IResultSet ExecuteAdoStatement(QueryParameterCollection parameters) {
			// A parse failure is raised only when the parser produced no statement and the text is
			// not a procedure call.
			if (parser.failedParseException != null && parser.GetStatement() == null && !parser.IsStoredProcedure()) throw parser.failedParseException;
			// Parameters are bound before the query is built from the parser.
			if (parameters != null) parser.BindParameters(parameters);
			results = connection.internalConnection.access.ExecuteQuery(new SQLQuery(parser), parameters, -1);
			// The last result records the text the caller gave, without any added EXEC.
			connection.SetLastResult(commandText, results.GetRowsAffected());
			return results;
		}

		internal void ReleaseAdoResources() {
			// Results exist only after an execution, so release before execution does nothing.
			if (results != null) results.Close();
		}
	}

	/// <summary>Type mappings between ADO.NET and the SQL layer.</summary>
	internal static class ADOAttributes
	{
		internal static int ConvertCommandBehavior(CommandBehavior behavior) { return (int)behavior; }

		internal static DbType GetDbType(Type type) {
			// A null type maps to Object.
			if (type == null) return DbType.Object;
			switch (Type.GetTypeCode(type)) {
				case TypeCode.String: return DbType.String;
				case TypeCode.Int32: return DbType.Int32;
				case TypeCode.Int64: return DbType.Int64;
				case TypeCode.Int16: return DbType.Int16;
				case TypeCode.Boolean: return DbType.Boolean;
				case TypeCode.DateTime: return DbType.DateTime;
				case TypeCode.Decimal: return DbType.Decimal;
				case TypeCode.Double: return DbType.Double;
				case TypeCode.Single: return DbType.Single;
				case TypeCode.Byte: return DbType.Byte;
			}
			// byte[] and Guid have no TypeCode of their own, so they are tested after the switch.
			// Any other type maps to Object.
			return type == typeof(byte[]) ? DbType.Binary : type == typeof(Guid) ? DbType.Guid : DbType.Object;
		}

		internal static Type GetType(DbType type) {
			switch (type) {
				case DbType.Int32: return typeof(int);
				case DbType.Int64: return typeof(long);
				case DbType.Int16: return typeof(short);
				case DbType.Boolean: return typeof(bool);
				case DbType.DateTime: return typeof(DateTime);
				case DbType.Decimal: return typeof(decimal);
				case DbType.Double: return typeof(double);
				case DbType.Single: return typeof(float);
				case DbType.Byte: return typeof(byte);
				case DbType.Binary: return typeof(byte[]);
				case DbType.Guid: return typeof(Guid);
			}
			// Every DbType not listed, including String, Object and AnsiString, maps to string.
			return typeof(string);
		}
	}

	/// <summary>A date/time or time-span parameter value as the SQL layer reads it (as text).</summary>
	internal sealed class DateTimeEx
	{
		private readonly DateTime value;
		/// <summary>
		/// A ticks value of -1 marks the DateTime constructor as the one used. Any ticks of 0 or
		/// more select the time-span form.
		/// </summary>
		private readonly long ticks = -1;
		public DateTimeEx(DateTime value) { this.value = value; }
		public DateTimeEx(long ticks) { this.ticks = ticks; }
		public override string ToString() {
			// For example, 36000000000 ticks give "01:00:00". A date loses its fractional seconds
			// and Kind in this text.
			return ticks >= 0 ? new TimeSpan(ticks).ToString() : value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>The provider's options (the registry's option set).</summary>
	internal static class DbOptionsConfig
	{
		internal static DbOptionBuilder Instance { get { return reo170s.YIn.s; } }
	}

	internal static class ProviderConfiguration
	{
		/// <summary>
		/// Gives the same instance as DbOptionsConfig.Instance.
		/// </summary>
		internal static DbOptionBuilder Instance { get { return reo170s.YIn.s; } }
	}

	internal static class EString
	{
		/// <summary>
		/// The invariant culture formats 1.5 as "1.5" whatever the thread's culture is.
		/// </summary>
		internal static string formatSimple(string format, object argument) { return string.Format(CultureInfo.InvariantCulture, format, argument); }
	}

	internal static class Localizer
	{
		internal static string Format(string text) { return text; }
	}

	internal static class ProviderStrings
	{
		internal const string NotApplicable = "N/A";
	}

	internal static class StringUtils
	{
		internal static bool IsNullOrEmpty(string value) { return string.IsNullOrEmpty(value); }
	}

	internal static class ConnectionSchema
	{
		internal const string ProcedureParameters = "ProcedureParameters";
	}

	internal static class SchemaCollectionNames
	{
		internal const string MetaDataCollections = "MetaDataCollections";
	}

	internal sealed class ConfigurationRequest
	{
		internal readonly string Text;
		internal ConfigurationRequest(string text) { Text = text; }
	}

	/// <summary>Error of the provider, with a code.</summary>
	public class EmailException : DbException
	{
		private readonly int code;

		public EmailException(int code, string message, Exception inner) : base(message, inner) {
			this.code = code;
		}

		public override int ErrorCode { get { return code; } }

		private static string Message(int code) {
			switch (code) {
				case 200: return "The connection is already open.";
				case 201: return "The connection is not open.";
				case 240: return "The Connection property has not been set.";
			}
			// Codes without a message of their own give "Error <code>.".
			return "Error " + code + ".";
		}

		internal static EmailException getInstance(int code) { return new EmailException(code, Message(code), null); }
		internal static EmailException getInstance(int code, string message) { return new EmailException(code, message, null); }
		/// <summary>
		/// An existing EmailException is returned as it is, keeping its code. Anything else becomes
		/// code 500 with the original error as inner.
		/// </summary>
		internal static EmailException getInstance(Exception e) { return e as EmailException ?? new EmailException(500, e.Message, e); }
		internal static EmailException ExceptionWithCode(int code) { return getInstance(code); }
		internal static EmailException ExceptionWithConnection(Exception e) { return e as EmailException ?? new EmailException(500, e.Message, e); }
	}

	/// <summary>A parameter of an EmailCommand.</summary>
	public sealed class EmailParameter : DbParameter, ICloneable
	{
		private string name = "";
		private object value;
		private DbType dbType = DbType.Object;

		public EmailParameter() { }
		public EmailParameter(string name, DbType type) { this.name = name; dbType = type; }
		public EmailParameter(string name, object value) { this.name = name; this.value = value; }

		public override DbType DbType { get { return dbType; } set { dbType = value; } }
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		/// <summary>
		/// A null name is stored as "", so GetQueryName never sees null.
		/// </summary>
		public override string ParameterName { get { return name; } set { name = value ?? ""; } }
		public override string SourceColumn { get; set; } = "";
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override bool SourceColumnNullMapping { get; set; }
		public override object Value { get { return value; } set { this.value = value; } }
		public override int Size { get; set; }
		public override void ResetDbType() { dbType = DbType.Object; }

		/// <summary>The name as the query's markers use it (without @ or :).</summary>
		internal string GetQueryName() { return name.TrimStart('@', ':'); }

		object ICloneable.Clone() {
			// The copy is shallow: a reference-type Value is shared with the original.
			return MemberwiseClone();
		}
	}

	/// <summary>The parameters of an EmailCommand.</summary>
	public sealed class EmailParameterCollection : DbParameterCollection
	{
		private readonly List<EmailParameter> items = new List<EmailParameter>();

		public override int Count { get { return items.Count; } }
		public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
		/// <summary>
		/// Anything that is not an EmailParameter throws InvalidCastException.
		/// </summary>
		public override int Add(object value) { items.Add((EmailParameter)value); return items.Count - 1; }
		public EmailParameter Add(EmailParameter value) { items.Add(value); return value; }
		public EmailParameter Add(string name, object value) { return Add(new EmailParameter(name, value)); }
		public override void AddRange(Array values) { foreach (object value in values) Add(value); }
		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains(value as EmailParameter); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override int IndexOf(object value) { return items.IndexOf(value as EmailParameter); }
		public override int IndexOf(string parameterName) {
			// Names compare without leading '@' or ':' and ignoring case, so "@Id" finds a
			// parameter named ":id". No match gives -1.
			return items.FindIndex(p => string.Equals(p.GetQueryName(), (parameterName ?? "").TrimStart('@', ':'), StringComparison.OrdinalIgnoreCase));
		}
		public override void Insert(int index, object value) { items.Insert(index, (EmailParameter)value); }
		public override void Remove(object value) { items.Remove(value as EmailParameter); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		/// <summary>
		/// An unknown name gives index -1, so RemoveAt throws ArgumentOutOfRangeException. The
		/// name-based get and set fail the same way.
		/// </summary>
		public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { items[index] = (EmailParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (EmailParameter)value; }
	}

	/// <summary>The provider factory.</summary>
	public sealed class EmailProviderFactory : DbProviderFactory
	{
		public static readonly EmailProviderFactory Instance = new EmailProviderFactory();
		public override System.Data.Common.DbConnection CreateConnection() { return new EmailConnection(); }
		public override DbCommand CreateCommand() { return new EmailCommand(); }
		public override DbParameter CreateParameter() { return new EmailParameter(); }
		public override DbDataAdapter CreateDataAdapter() { return new EmailDataAdapter(); }
		public override DbCommandBuilder CreateCommandBuilder() { return new EmailCommandBuilder(); }
		public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new EmailConnectionStringBuilder(); }
	}

	/// <summary>Base of the data adapter: its batch size and the connection of its commands.</summary>
	public abstract class CommonDataAdapter : DbDataAdapter
	{
		/// <summary>
		/// A batch size of 1 means every row is sent on its own unless a caller changes it.
		/// </summary>
		private int batchSize = 1;
		protected int GetBatchSize() { return batchSize; }
		protected void SetBatchSize(int value) { batchSize = value; }
		protected abstract CommonConnection GetConnection();
	}

	/// <summary>Design-time editor of the About property: shows nothing and keeps the value.</summary>
	public class AboutTypeEditor : Drawing.Design.UITypeEditor
	{
		protected object BaseEdit(int kind, ITypeDescriptorContext context, IServiceProvider provider, object value) { return value; }
		/// <summary>
		/// With no edit style, the property grid shows no editor button, and BaseEdit returns the
		/// value unchanged.
		/// </summary>
		public override Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return Drawing.Design.UITypeEditorEditStyle.None; }
	}

	/// <summary>Licence stand-in: no key is ever granted.</summary>
	internal sealed class AssemblyLicense : License
	{
		private readonly byte[] key;
		internal AssemblyLicense(byte[] key) { this.key = key; }
		/// <summary>
		/// There is no key text, so LicenseKey is always null.
		/// </summary>
		public override string LicenseKey { get { return null; } }
		public override void Dispose() { }
	}

	/// <summary>Licence stand-in: refuses every key (nothing is checked, nothing passes).</summary>
	internal static class AssemblyLicenseCheck
	{
		/// <summary>
		/// Every call throws LicenseException and daysLeft is never set.
		/// </summary>
		internal static void runtimeKey(int product, Type type, string key, ref int daysLeft) {
			throw new LicenseException(type, null, "No licence is available for " + type.FullName + ".");
		}
		internal static string getLicenseKey(int product, Type type, ref int daysLeft) {
			throw new LicenseException(type, null, "No licence is available for " + type.FullName + ".");
		}
	}

	/// <summary>Licence stand-in: no policy is in force, and a policy key is never given.</summary>
	internal static class LicensePolicy
	{
		/// <summary>
		/// Always false, so the policy branch is never in force.
		/// </summary>
		internal static bool LicensePolicyEnabled() { return false; }
		internal static void runtimeKey(int product, Type type, string key, ref int daysLeft) {
			throw new LicenseException(type, null, "No licence is available for " + type.FullName + ".");
		}
		internal static string localKey(int product, Type type, ref int daysLeft) {
			throw new LicenseException(type, null, "No licence is available for " + type.FullName + ".");
		}
	}
}
