using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using EvdeFen.Sql;
using DbConnection = System.Data.Common.DbConnection;

namespace System.Data.CData.DynamicsCRM
{
    /// <summary>A SQL command on a Dynamics CRM connection: SELECT, INSERT, UPDATE, DELETE or EXEC of a stored procedure.</summary>
    public class DynamicsCRMCommand : DbCommand, ICloneable
    {
        private DynamicsCRMConnection connection;
        private DynamicsCRMTransaction transaction;
        private readonly DynamicsCRMParameterCollection parameters = new DynamicsCRMParameterCollection();

        public DynamicsCRMCommand() : this("", null) { }
        public DynamicsCRMCommand(string commandText) : this(commandText, null) { }
        /// <summary>
        /// Defaults are a 60 second timeout, plain text and no row refresh after an update. A null
        /// connection is allowed until the command runs.
        /// </summary>
        public DynamicsCRMCommand(string commandText, DynamicsCRMConnection connection)
        {
            CommandText = commandText;
            this.connection = connection;
            CommandTimeout = 60;
            CommandType = CommandType.Text;
            UpdatedRowSource = UpdateRowSource.None;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new DynamicsCRMConnection Connection { get { return connection; } set { connection = value; } }
        protected override DbConnection DbConnection { get { return connection; } set { connection = (DynamicsCRMConnection)value; } }
        public new DynamicsCRMParameterCollection Parameters { get { return parameters; } }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (DynamicsCRMTransaction)value; } }

        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new DynamicsCRMParameter(); }
        /// <summary>
        /// The copy shares the connection but gets new parameters holding only name and value.
        /// DbType, Direction and Size start at their defaults, and the transaction is not carried
        /// over.
        /// </summary>
        public object Clone()
        {
            DynamicsCRMCommand c = new DynamicsCRMCommand(CommandText, connection);
            foreach (DynamicsCRMParameter p in parameters) c.Parameters.Add(new DynamicsCRMParameter(p.ParameterName, p.Value));
            return c;
        }

        /// <summary>Fills the parameters from the @names of the command text.</summary>
        internal void FillDeriveParameters()
        {
            // Clearing first drops any values already set. Names are stored without the '@', and
            // IndexOf ignores case and '@', so "@Id = @id" gives one parameter, "Id".
            parameters.Clear();
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(CommandText ?? "", @"@(\w+)"))
                if (parameters.IndexOf(m.Groups[1].Value) < 0)
                    parameters.Add(new DynamicsCRMParameter(m.Groups[1].Value, null));
        }

        private brabetix.RowSet Run()
        {
            // A closed connection is opened here, so an execute needs only a connection to be set.
            // The license check runs after the open, on every call.
            if (connection == null)
                throw new InvalidOperationException("The command has no connection.");
            if (connection.State != ConnectionState.Open)
                connection.Open();
            connection.CheckLicense();
            QueryParameterCollection values = new QueryParameterCollection();
            // Leading '@' and ':' are cut, so "@id", ":id" and "id" reach the executor as the same
            // name. DBNull goes as null and DbType as its enum number.
            foreach (DynamicsCRMParameter p in parameters)
                values.Add(new QueryParameter(p.ParameterName.TrimStart('@', ':'), (int)p.DbType, p.Value == DBNull.Value ? null : p.Value));
            // A stored procedure call names each argument: procedure P with @a and @b becomes
            // "EXEC P a=@a, b=@b".
            string text = CommandType == CommandType.StoredProcedure ? "EXEC " + CommandText + " " + StoredProcedureArguments() : CommandText;
            try
            {
                return connection.m.Execute(text, values);
            }
            catch (DbException) { throw; }
            catch (Exception ex) { throw brabetix.Htx.r(ex); }
        }

        private string StoredProcedureArguments()
        {
            List<string> args = new List<string>();
            foreach (DynamicsCRMParameter p in parameters)
                args.Add(p.ParameterName.TrimStart('@') + "=@" + p.ParameterName.TrimStart('@'));
            return string.Join(", ", args.ToArray());
        }

        public override int ExecuteNonQuery()
        {
            brabetix.RowSet r = Run();
            // A negative affected count means none was reported, so the row count stands in: a
            // SELECT of 3 rows with affected -1 gives 3.
            return r.affected >= 0 ? r.affected : r.rows.Count;
        }
        public override object ExecuteScalar()
        {
            brabetix.RowSet r = Run();
            // An empty result gives null rather than DBNull. Otherwise this is the first column of
            // the first row, as stored.
            return r.rows.Count == 0 || r.columns.Count == 0 ? null : r.rows[0][0];
        }
        public new DynamicsCRMDataReader ExecuteReader() { return (DynamicsCRMDataReader)ExecuteDbDataReader(CommandBehavior.Default); }
        public new DynamicsCRMDataReader ExecuteReader(CommandBehavior behavior) { return (DynamicsCRMDataReader)ExecuteDbDataReader(behavior); }
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // Only a behavior exactly equal to CloseConnection hands the connection to the reader.
            // A combination with other flags compares unequal, and the connection then stays open
            // after Close.
            return new DynamicsCRMDataReader(Run(), behavior == CommandBehavior.CloseConnection ? connection : null);
        }
    }

    /// <summary>A parameter of a command (@name).</summary>
    public sealed class DynamicsCRMParameter : DbParameter
    {
        public DynamicsCRMParameter() { }
        public DynamicsCRMParameter(string name, object value) { ParameterName = name; Value = value; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        /// <summary>
        /// A new parameter keeps DbType's zero value, AnsiString, until this sets String.
        /// </summary>
        public override void ResetDbType() { DbType = DbType.String; }
    }

    /// <summary>The parameters of a command.</summary>
    public sealed class DynamicsCRMParameterCollection : DbParameterCollection
    {
        private readonly List<DynamicsCRMParameter> items = new List<DynamicsCRMParameter>();
        public DynamicsCRMParameter Add(DynamicsCRMParameter p) { items.Add(p); return p; }
        public DynamicsCRMParameter Add(string name, object value) { return Add(new DynamicsCRMParameter(name, value)); }
        /// <summary>
        /// Anything but a DynamicsCRMParameter throws InvalidCastException. The result is the new
        /// index.
        /// </summary>
        public override int Add(object value) { items.Add((DynamicsCRMParameter)value); return items.Count - 1; }
        public override void AddRange(Array values) { foreach (object o in values) Add(o); }
        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains(value as DynamicsCRMParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override int Count { get { return items.Count; } }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf(value as DynamicsCRMParameter); }
        public override int IndexOf(string name)
        {
            // The first match wins, ignoring case and leading '@'. A null name counts as empty,
            // and -1 means none matched.
            return items.FindIndex(p => string.Equals((p.ParameterName ?? "").TrimStart('@'), (name ?? "").TrimStart('@'), StringComparison.OrdinalIgnoreCase));
        }
        public override void Insert(int index, object value) { items.Insert(index, (DynamicsCRMParameter)value); }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override void Remove(object value) { items.Remove(value as DynamicsCRMParameter); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        /// <summary>
        /// An unknown name gives index -1, which List rejects with ArgumentOutOfRangeException. The
        /// name-based getter and setter behave the same way.
        /// </summary>
        public override void RemoveAt(string name) { items.RemoveAt(IndexOf(name)); }
        public override object SyncRoot { get { return items; } }
        protected override DbParameter GetParameter(int index) { return items[index]; }
        protected override DbParameter GetParameter(string name) { return items[IndexOf(name)]; }
        protected override void SetParameter(int index, DbParameter value) { items[index] = (DynamicsCRMParameter)value; }
        protected override void SetParameter(string name, DbParameter value) { items[IndexOf(name)] = (DynamicsCRMParameter)value; }
    }

    /// <summary>Reads the rows a command gave.</summary>
    public sealed class DynamicsCRMDataReader : DbDataReader
    {
        private readonly brabetix.RowSet set;
        private readonly DynamicsCRMConnection closeWith;
        /// <summary>
        /// -1 places the reader before the first row, so Read must be called before any value is
        /// taken.
        /// </summary>
        private int row = -1;
        private bool closed;

        internal DynamicsCRMDataReader(brabetix.RowSet set, DynamicsCRMConnection closeWith)
        {
            this.set = set;
            this.closeWith = closeWith;
        }

        /// <summary>
        /// Each call moves on, even past the end. Once it returns false it stays false.
        /// </summary>
        public override bool Read() { return ++row < set.rows.Count; }
        /// <summary>
        /// A run yields only one result set.
        /// </summary>
        public override bool NextResult() { return false; }
        /// <summary>
        /// The connection is closed only when the command passed it for CloseConnection. Each call
        /// closes it again.
        /// </summary>
        public override void Close() { closed = true; if (closeWith != null) closeWith.Close(); }
        public override bool IsClosed { get { return closed; } }
        public override int Depth { get { return 0; } }
        public override bool HasRows { get { return set.rows.Count > 0; } }
        /// <summary>
        /// Passed on as the set reports it, negative values included.
        /// </summary>
        public override int RecordsAffected { get { return set.affected; } }
        public override int FieldCount { get { return set.columns.Count; } }
        public override string GetName(int i) { return set.columns[i]; }
        /// <summary>
        /// The match ignores case and the first one wins. An unknown name throws
        /// IndexOutOfRangeException, as IDataRecord expects.
        /// </summary>
        public override int GetOrdinal(string name)
        {
            int i = set.columns.FindIndex(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }
        /// <summary>
        /// A row may hold fewer values than there are columns. With 3 columns and a row of 2
        /// values, GetValue(2) gives DBNull, as a stored null does.
        /// </summary>
        public override object GetValue(int i) { object v = i < set.rows[row].Length ? set.rows[row][i] : null; return v ?? DBNull.Value; }
        public override object this[int i] { get { return GetValue(i); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int GetValues(object[] values)
        {
            // Copies as many values as both sides allow: a 5-slot array and 3 columns copies 3 and
            // returns 3.
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }
        public override bool IsDBNull(int i) { return GetValue(i) == DBNull.Value; }
        /// <summary>
        /// Every column is reported as string, whatever value it holds. The typed getters below
        /// convert on demand.
        /// </summary>
        public override Type GetFieldType(int i) { return typeof(string); }
        public override string GetDataTypeName(int i) { return "string"; }
        /// <summary>
        /// The invariant culture makes "1.5" read the same under any locale. On DBNull, the numeric
        /// and date getters throw InvalidCastException.
        /// </summary>
        public override string GetString(int i) { return Convert.ToString(GetValue(i), CultureInfo.InvariantCulture); }
        public override bool GetBoolean(int i) { return brabetix.RO.K(GetString(i), false); }
        public override byte GetByte(int i) { return Convert.ToByte(GetValue(i), CultureInfo.InvariantCulture); }
        public override char GetChar(int i) { return GetString(i)[0]; }
        public override DateTime GetDateTime(int i) { return Convert.ToDateTime(GetValue(i), CultureInfo.InvariantCulture); }
        public override decimal GetDecimal(int i) { return Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture); }
        public override double GetDouble(int i) { return Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture); }
        public override float GetFloat(int i) { return Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture); }
        /// <summary>
        /// Parses the text form. Text that is not a GUID throws FormatException.
        /// </summary>
        public override Guid GetGuid(int i) { return new Guid(GetString(i)); }
        public override short GetInt16(int i) { return Convert.ToInt16(GetValue(i), CultureInfo.InvariantCulture); }
        public override int GetInt32(int i) { return Convert.ToInt32(GetValue(i), CultureInfo.InvariantCulture); }
        public override long GetInt64(int i) { return Convert.ToInt64(GetValue(i), CultureInfo.InvariantCulture); }
        public override long GetBytes(int i, long offset, byte[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
        public override long GetChars(int i, long offset, char[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
        public override DataTable GetSchemaTable()
        {
            DataTable t = new DataTable("SchemaTable");
            t.Columns.Add("ColumnName", typeof(string));
            t.Columns.Add("ColumnOrdinal", typeof(int));
            t.Columns.Add("ColumnSize", typeof(int));
            t.Columns.Add("DataType", typeof(Type));
            t.Columns.Add("AllowDBNull", typeof(bool));
            t.Columns.Add("IsKey", typeof(bool));
            t.Columns.Add("BaseColumnName", typeof(string));
            // Each column gets size -1 (unknown) and type string, is nullable and not a key, and
            // has its own name as base name.
            for (int i = 0; i < FieldCount; i++) t.Rows.Add(GetName(i), i, -1, typeof(string), true, false, GetName(i));
            return t;
        }
    }

    /// <summary>Handles the RowUpdating event of a DynamicsCRMDataAdapter.</summary>
    public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);

    /// <summary>Fills data tables from commands and writes changes back through the command builder's commands.</summary>
    public class DynamicsCRMDataAdapter : DbDataAdapter
    {
        public DynamicsCRMDataAdapter() { }
        public DynamicsCRMDataAdapter(DynamicsCRMCommand selectCommand) { SelectCommand = selectCommand; }
        public DynamicsCRMDataAdapter(string selectCommandText, DynamicsCRMConnection connection) : this(new DynamicsCRMCommand(selectCommandText, connection)) { }
        public DynamicsCRMDataAdapter(string selectCommandText, string connectionString) : this(selectCommandText, new DynamicsCRMConnection(connectionString)) { }

        public event RowUpdatingEventHandler RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            if (RowUpdating != null) RowUpdating(this, value);
        }
    }

    /// <summary>A transaction: the service has none, so commit and rollback go to the connection, which does what its options allow.</summary>
    public sealed class DynamicsCRMTransaction : DbTransaction
    {
        private readonly DynamicsCRMConnection connection;
        private readonly IsolationLevel level;
        public DynamicsCRMTransaction(DynamicsCRMConnection connection) : this(connection, IsolationLevel.Unspecified) { }
        /// <summary>
        /// The isolation level is only kept and reported; commit and rollback ignore it.
        /// </summary>
        public DynamicsCRMTransaction(DynamicsCRMConnection connection, IsolationLevel level) { this.connection = connection; this.level = level; }
        protected override DbConnection DbConnection { get { return connection; } }
        public override IsolationLevel IsolationLevel { get { return level; } }
        public override void Commit() { connection.CommitTransaction(); }
        public override void Rollback() { connection.RollbackTransaction(); }
    }

    /// <summary>Creates the provider's objects.</summary>
    public sealed class DynamicsCRMProviderFactory : DbProviderFactory
    {
        /// <summary>
        /// DbProviderFactories finds a factory through a public static field named Instance.
        /// </summary>
        public static readonly DynamicsCRMProviderFactory Instance = new DynamicsCRMProviderFactory();
        public override DbCommand CreateCommand() { return new DynamicsCRMCommand(); }
        public override DbCommandBuilder CreateCommandBuilder() { return new DynamicsCRMCommandBuilder(); }
        public override DbConnection CreateConnection() { return new DynamicsCRMConnection(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new DynamicsCRMConnectionStringBuilder(); }
        public override DbDataAdapter CreateDataAdapter() { return new DynamicsCRMDataAdapter(); }
        public override DbParameter CreateParameter() { return new DynamicsCRMParameter(); }
    }

    /// <summary>The error of a failed command.</summary>
    public sealed class DynamicsCRMException : DbException
    {
        public DynamicsCRMException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The choices of a connection property, comma separated, for the converter's drop-down.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class CandidateValueAttribute : Attribute
    {
        private readonly string value;
        public CandidateValueAttribute(string value) { this.value = value; }
        public string Value { get { return value; } }
    }

    /// <summary>Marks a property shown in the reduced view of the property grid.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class MyBrowsableAttribute : Attribute
    {
        public MyBrowsableAttribute() { }
        public int NamedInt { get; set; }
    }

    /// <summary>String converter offering a property's CandidateValue choices.</summary>
    public class DynamicsCRMConnectionStringBuilderConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType) { return true; }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType) { return true; }
        /// <summary>
        /// A string value converts to itself; any other value becomes null.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) { return value as string; }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) { return value as string; }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            CandidateValueAttribute attr = context == null || context.PropertyDescriptor == null ? null : (CandidateValueAttribute)context.PropertyDescriptor.Attributes[typeof(CandidateValueAttribute)];
            // Choices are split on ',' without trimming, so "A, B" yields "A" and " B". Without
            // the attribute, the base answer is used.
            return attr != null ? new StandardValuesCollection(attr.Value.Split(',')) : base.GetStandardValues(context);
        }
    }

    /// <summary>Orders the builder's properties in the property grid (the grid's alphabetical order wins).</summary>
    public class DynamicsCRMConnectionStringBuilderPropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) { return true; }
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
            // The listed names come first in this order, and the rest follow alphabetically.
            return pdc.Sort(new string[] { "AuthScheme", "CRMVersion", "Url", "User", "Password", "OrganizationName", "InternetFacingDeployment", "STSURL", "CallerId" });
        }
    }

    /// <summary>File picker of a path property.</summary>
    public class FileSelector : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (OpenFileDialog d = new OpenFileDialog())
            {
                d.FileName = value as string;
                // Cancelling keeps the old value. A non-string value opens the dialog with no file
                // name.
                return d.ShowDialog() == DialogResult.OK ? d.FileName : value;
            }
        }
    }

    /// <summary>Folder picker of a path property.</summary>
    public class FolderSelector : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (FolderBrowserDialog d = new FolderBrowserDialog())
            {
                d.SelectedPath = value as string;
                return d.ShowDialog() == DialogResult.OK ? d.SelectedPath : value;
            }
        }
    }

    /// <summary>One key=value of a connection string.</summary>
    internal sealed class CDataConnectionStringEntry
    {
        internal string Key;
        internal string Value;
    }

    /// <summary>Reads the key=value pairs of a connection string (values may be quoted with ' or ").</summary>
    internal sealed class CDataConnectionStringParser
    {
        private readonly string text;
        private int pos;
        public CDataConnectionStringParser(string text) { this.text = text ?? ""; }
        /// <summary>
        /// Returns the next entry, or null at the end. Remaining text with no '=' ends parsing and
        /// is dropped. Example: User = bob ; Password="p;w" gives User/bob, then Password/p;w.
        /// </summary>
        public CDataConnectionStringEntry GetNextKeyValue()
        {
            while (pos < text.Length && (text[pos] == ';' || char.IsWhiteSpace(text[pos]))) pos++;
            if (pos >= text.Length) return null;
            int eq = text.IndexOf('=', pos);
            if (eq < 0) { pos = text.Length; return null; }
            CDataConnectionStringEntry e = new CDataConnectionStringEntry();
            e.Key = text.Substring(pos, eq - pos).Trim();
            // Whitespace after '=' is skipped, so a quote is still taken as opening a quoted
            // value.
            pos = eq + 1;
            while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
            if (pos < text.Length && (text[pos] == '\'' || text[pos] == '"'))
            {
                char q = text[pos++];
                StringBuilder sb = new StringBuilder();
                while (pos < text.Length)
                {
                    if (text[pos] == q)
                    {
                        // A doubled quote stands for one: 'it''s' reads as it's.
                        if (pos + 1 < text.Length && text[pos + 1] == q) { sb.Append(q); pos += 2; continue; }
                        pos++;
                        break;
                    }
                    sb.Append(text[pos++]);
                }
                e.Value = sb.ToString();
                // Anything after the closing quote, up to the next ';', is dropped.
                int semi = text.IndexOf(';', pos);
                pos = semi < 0 ? text.Length : semi + 1;
            }
            else
            {
                int semi = text.IndexOf(';', pos);
                // An unquoted value ends at the first ';' and is trimmed, so it cannot hold a ';'.
                e.Value = (semi < 0 ? text.Substring(pos) : text.Substring(pos, semi - pos)).Trim();
                pos = semi < 0 ? text.Length : semi + 1;
            }
            return e;
        }
    }

    /// <summary>Writes key=value pairs as a connection string, quoting values that need it.</summary>
    internal sealed class CDataConnectionStringWriter
    {
        private readonly StringBuilder sb = new StringBuilder();
        public void Add(string key, string value)
        {
            // A null value leaves the key out altogether.
            if (value == null) return;
            if (sb.Length > 0) sb.Append(';');
            sb.Append(key).Append('=');
            // A value holding ';', a quote, or whitespace at either end is wrapped in '"' with
            // each inner '"' doubled, which the parser reads back: he"y;z becomes "he""y;z".
            if (value.IndexOfAny(new char[] { ';', '\'', '"' }) >= 0 || value.Trim() != value)
                sb.Append('"').Append(value.Replace("\"", "\"\"")).Append('"');
            else
                sb.Append(value);
        }
        public string GetConnectionString() { return sb.ToString(); }
    }
}
