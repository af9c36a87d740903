using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using EvdeFen.Sql;

namespace brabetix
{
    /// <summary>The Log event of a connection: a line of the protocol trace.</summary>
    public delegate void vJ(object sender, string message);

    /// <summary>Type editor of the About property.</summary>
    public class Htm : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }
        protected object Q(int page, ITypeDescriptorContext context, IServiceProvider provider, object value) { return value; }
    }

    /// <summary>
    /// Connection base of the provider: the inner connection m with its properties and engine, the Log event o,
    /// the pool E of open inner connections, the connection test (v), config commands (u), schema collections (e)
    /// and the last result (O).
    /// </summary>
    public abstract class LO : System.Data.Common.DbConnection
    {
        internal vR m = new vR();
        internal vJ o;
        /// <summary>
        /// Static, so one pool is shared by every connection of the process.
        /// </summary>
        internal static Pool E = new Pool();

        protected LO()
        {
            // o is read when each line arrives, so handlers added after construction still get
            // lines; with none, the line is dropped.
            m.log = delegate (object target, string line) { if (o != null) o(target, line); };
        }

        internal virtual string GetDataSourceProductName() { return null; }
        internal virtual string GetDataSourceProductVersion() { return null; }

        public override void Open()
        {
            m.Open();
            // Added only after m.Open returns; a failed open leaves nothing in the pool.
            E.Add(m);
        }

        public override void Close()
        {
            // Close on a connection that is not open does nothing.
            if (m.e())
                E.ReleaseConn(m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        /// <summary>The inner connection (for the pool).</summary>
        internal vR K() { return m; }

        /// <summary>Throws when the connection is open: its settings cannot change then.</summary>
        internal void y()
        {
            if (m != null && m.e())
                throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
        }

        /// <summary>Signs in and asks the service for its version; opens the connection for the test when needed.</summary>
        internal void v()
        {
            // The prior state is kept so that a connection opened only for the test is closed
            // again in finally, even when the test throws. One that was already open stays open.
            bool wasOpen = m.e();
            if (!wasOpen)
                Open();
            try
            {
                m.Test();
            }
            catch (Exception ex)
            {
                throw Htx.r(ex);
            }
            finally
            {
                if (!wasOpen)
                    Close();
            }
        }

        /// <summary>A config command: "name" reads a connection property, "name=value" sets it.</summary>
        internal string u(CKQ cfg)
        {
            // A null value reads; an empty string is a value and sets the property.
            if (cfg.Value == null)
                return m.GetConnectionProperty(cfg.Name);
            m.SetConnectionProperty(cfg.Name, cfg.Value);
            return cfg.Value;
        }

        /// <summary>The information of the last call (LastResultInfo rows).</summary>
        internal Hashtable O()
        {
            // Names match ignoring case; a later row's value overwrites an earlier one of the same
            // name.
            Hashtable result = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (CIx row in m.w().i("LastResultInfo"))
                for (int i = 0; i < row.Count; i++)
                    result[row.Name(i)] = row.Value(i);
            return result;
        }

        /// <summary>A schema collection: MetaDataCollections, Tables, Columns or Procedures (restrictions catalog, schema, name).</summary>
        internal DataTable e(string collection, string[] restrictions)
        {
            // A missing restriction is null, so fewer than three restrictions, or none, are
            // allowed.
            Func<int, string> restriction = i => restrictions != null && restrictions.Length > i ? restrictions[i] : null;
            DataTable table = new DataTable(collection);
            // The list of collections is answered without opening the connection.
            if (RO.sQ(collection, LG.E))
            {
                table.Columns.Add("CollectionName");
                table.Columns.Add("NumberOfRestrictions", typeof(int));
                foreach (string name in new string[] { "Tables", "Columns", "Procedures" })
                    table.Rows.Add(name, 3);
                return table;
            }
            if (!m.e())
                Open();
            if (RO.sQ(collection, "Tables"))
            {
                table.Columns.Add("TABLE_CATALOG");
                table.Columns.Add("TABLE_SCHEMA");
                table.Columns.Add("TABLE_NAME");
                table.Columns.Add("TABLE_TYPE");
                table.Columns.Add("DESCRIPTION");
                foreach (TableInfo info in m.GetTables(restriction(0), restriction(1), restriction(2)))
                    table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType(), info.GetRemark());
            }
            else if (RO.sQ(collection, "Columns"))
            {
                table.Columns.Add("TABLE_CATALOG");
                table.Columns.Add("TABLE_SCHEMA");
                table.Columns.Add("TABLE_NAME");
                table.Columns.Add("COLUMN_NAME");
                table.Columns.Add("DATA_TYPE");
                table.Columns.Add("ORDINAL_POSITION", typeof(int));
                table.Columns.Add("IS_KEY", typeof(bool));
                table.Columns.Add("IS_READONLY", typeof(bool));
                table.Columns.Add("DESCRIPTION");
                // Checked before any call to the service, so a missing table name never reaches
                // GetColumns.
                if (RO.wX(restriction(2)))
                    throw new ArgumentException("The Columns collection needs a table name (restriction 3).");
                foreach (ColumnInfo column in m.GetColumns(restriction(0), restriction(1), restriction(2)))
                    table.Rows.Add(column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), column.GetColumnName(), column.GetDataTypeName(), column.GetOrdinal() + 1, column.GetIsKey(), column.GetIsReadonly(), column.GetDescription());
            }
            else if (RO.sQ(collection, "Procedures"))
            {
                table.Columns.Add("SPECIFIC_CATALOG");
                table.Columns.Add("SPECIFIC_SCHEMA");
                table.Columns.Add("SPECIFIC_NAME");
                foreach (SpInfo info in m.GetProcedures(restriction(0), restriction(1), restriction(2)))
                    table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName());
            }
            else
                throw new ArgumentException("The schema collection " + collection + " is not supported.");
            return table;
        }

        /// <summary>The open inner connections; releasing one closes it.</summary>
        internal sealed class Pool
        {
            private readonly List<vR> open = new List<vR>();
            internal void Add(vR connection) { lock (open) open.Add(connection); }
            internal void ReleaseConn(vR connection)
            {
                // Only the removal holds the lock; closing happens outside it, so a slow close
                // does not block other threads using the pool.
                lock (open) open.Remove(connection);
                connection.Close();
            }
            internal void ClearAll()
            {
                List<vR> all;
                // The list is copied under the lock because ReleaseConn removes from it. The live
                // list cannot be looped over while it changes.
                lock (open) all = new List<vR>(open);
                foreach (vR connection in all) ReleaseConn(connection);
            }
        }
    }
}
