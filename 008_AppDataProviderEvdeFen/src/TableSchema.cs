/*
 * Caches, for one table, the schemas it appears under as SchemaSnapshot nodes, plus a state number
 * for how far that list has been filled. LoadSchemas replaces the whole list and sets state 3.
 * GetOrAddColumn adds or swaps in one snapshot and raises the state to 2 unless it is already 3.
 * RefreshColumns drops everything once this node's age passes maxAge, and otherwise lets each
 * snapshot expire its own tables, views and procedures. DatabaseSchema's void IsExpired is what
 * calls RefreshColumns.
 */
using EvdeFen.Sql;
using System;

namespace App.DataProvider.EvdeFen
{
    internal sealed class TableSchema : CachedSchemaBase
    {
        /// <summary>
        /// Written as 1, 2 or 3 in this class. Once it is 3, Normalize and GetOrAddColumn leave it
        /// unchanged; only RefreshColumns (to 1), LoadSchemas or SetState change it then.
        /// </summary>
        private int state;

        private string tableName;

        private ItemList<SchemaSnapshot> schemas;

        public TableSchema(string tableName, string databaseName, string ownerName) : base(databaseName, ownerName)
        {
            this.tableName = tableName;
            base.NormalizedName = CachedSchemaBase.Normalize(tableName);
            this.schemas = new ItemList<SchemaSnapshot>();
        }

        public void RefreshColumns(int maxAge)
        {
            // This is the inherited bool check on createdAt, which nothing here resets. Once the
            // node is past maxAge, every call clears the list again.
            bool flag = this.IsExpired(maxAge);
            if (flag)
            {
                this.schemas.Clear();
                this.state = 1;
            }
            else
            {
                for (int i = 0; i < this.schemas.d(); i++)
                {
                    this.schemas.kE(i).ClearExpired(maxAge);
                }
            }
        }

        public string GetTableName()
        {
            return this.tableName;
        }

        public new void Normalize(string schemaName)
        {
            bool flag = this.state != 3;
            if (flag)
            {
                // Sets state only: null gives 3 and a name gives 2. For example, state 1 becomes 2
                // after Normalize("dbo"), then 3 after Normalize(null).
                this.state = ((schemaName == null) ? 3 : 2);
            }
        }

        public void SetState(int value)
        {
            this.state = value;
        }

        public int GetState()
        {
            return this.state;
        }

        public SchemaSnapshot FindColumn(string schemaName)
        {
            bool flag = StringUtil.fx(schemaName);
            SchemaSnapshot result;
            if (flag)
            {
                result = null;
            }
            else
            {
                // Matches on the snapshot's NormalizedName. That is the upper-cased schema name
                // or, when the SchemaInfo has none, the owner name.
                string normalized = CachedSchemaBase.Normalize(schemaName);
                for (int i = 0; i < this.schemas.d(); i++)
                {
                    SchemaSnapshot snapshot = this.schemas.kE(i);
                    bool flag2 = normalized.Equals(snapshot.NormalizedName);
                    if (flag2)
                    {
                        result = snapshot;
                        return result;
                    }
                }
                result = null;
            }
            return result;
        }

        public ItemList<SchemaSnapshot> GetColumns()
        {
            return this.schemas;
        }

        public ItemList<SchemaInfo> GetSchemas(int maxAge)
        {
            // Returns null when this node is past maxAge. Snapshot-level ages are not checked
            // here.
            bool flag = this.IsExpired(maxAge);
            ItemList<SchemaInfo> result;
            if (flag)
            {
                result = null;
            }
            else
            {
                ItemList<SchemaInfo> list = new ItemList<SchemaInfo>();
                for (int i = 0; i < this.schemas.d(); i++)
                {
                    list.Add(this.schemas.kE(i).GetSchemaInfo());
                }
                result = list;
            }
            return result;
        }

        public void LoadSchemas(SchemaInfo[] schemaInfos)
        {
            this.schemas.Clear();
            this.state = 3;
            for (int i = 0; i < schemaInfos.Length; i++)
            {
                // Each snapshot gets this table's database and owner names, and falls back on the
                // owner name when its SchemaInfo has no schema name.
                this.schemas.Add(new SchemaSnapshot(schemaInfos[i], this.DatabaseName, base.OwnerName));
            }
        }

        public SchemaSnapshot GetOrAddColumn(string schemaName)
        {
            bool flag = StringUtil.fx(schemaName);
            SchemaSnapshot result;
            if (flag)
            {
                result = null;
            }
            else
            {
                int num = -1;
                string normalized = CachedSchemaBase.Normalize(schemaName);
                for (int i = 0; i < this.schemas.d(); i++)
                {
                    SchemaSnapshot snapshot = this.schemas.kE(i);
                    bool flag2 = normalized.Equals(snapshot.NormalizedName);
                    if (flag2)
                    {
                        num = i;
                        break;
                    }
                }
                bool flag3 = this.state != 3;
                if (flag3)
                {
                    this.state = 2;
                }
                // Every call that passes the fx check creates a new SchemaSnapshot, with a new
                // SchemaInfo built from this table name and schemaName. Anything loaded into an
                // earlier snapshot for the same name is not carried over. When a match was found
                // the new snapshot goes to schemas.B at that index; otherwise it is passed to Add.
                SchemaSnapshot created = new SchemaSnapshot(new SchemaInfo(this.tableName, schemaName, null), this.DatabaseName, base.OwnerName);
                bool flag4 = num > -1;
                if (flag4)
                {
                    this.schemas.B(num, created);
                }
                else
                {
                    this.schemas.Add(created);
                }
                result = created;
            }
            return result;
        }
    }
}
