/*
 * Caches one database's table list as TableSchema nodes, guarded by a state number. LoadTables
 * replaces the list and sets state 3, and GetOrAddTable adds or swaps in single tables.
 * GetTableNames returns names only while the node is within maxAge and the state is 3. The void
 * IsExpired hides the base check: once the node's age passes maxAge it clears the tables and sets
 * state 1, and otherwise it passes maxAge down to each table's RefreshColumns. Lookups compare
 * upper-cased names.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    internal sealed class DatabaseSchema : CachedSchemaBase
    {
        /// <summary>
        /// Only the values 1, 2 and 3 are written in this class. State 3 gates GetTableNames, and
        /// once it is set MarkLoaded leaves it alone.
        /// </summary>
        private int state;

        private ItemList<TableSchema> tables;

        public DatabaseSchema(string databaseName, string ownerName) : base(databaseName, ownerName)
        {
            this.tables = new ItemList<TableSchema>();
        }

        public new void IsExpired(int maxAge)
        {
            bool flag = base.IsExpired(maxAge);
            if (flag)
            {
                // The base age runs from construction only, so once past maxAge every later call
                // clears the list again. Reloading does not restart the age.
                this.tables.Clear();
                this.state = 1;
            }
            else
            {
                for (int i = 0; i < this.tables.d(); i++)
                {
                    this.tables.kE(i).RefreshColumns(maxAge);
                }
            }
        }

        public TableSchema FindTable(string tableName)
        {
            bool flag = StringUtil.fx(tableName);
            TableSchema result;
            if (flag)
            {
                result = null;
            }
            else
            {
                string normalized = CachedSchemaBase.Normalize(tableName);
                for (int i = 0; i < this.tables.d(); i++)
                {
                    TableSchema table = this.tables.kE(i);
                    // The comparison uses Normalize output, so 'orders' finds a table built as
                    // 'Orders'.
                    bool flag2 = normalized.Equals(table.NormalizedName);
                    if (flag2)
                    {
                        result = table;
                        return result;
                    }
                }
                result = null;
            }
            return result;
        }

        public ItemList<TableSchema> GetTables()
        {
            return this.tables;
        }

        public string[] GetTableNames(int maxAge)
        {
            // base. is required here because this class's IsExpired(int) returns void and hides
            // the inherited bool check.
            bool flag = base.IsExpired(maxAge) || this.state != 3;
            string[] result;
            if (flag)
            {
                result = null;
            }
            else
            {
                ItemList<string> list = new ItemList<string>();
                for (int i = 0; i < this.tables.d(); i++)
                {
                    list.Add(this.tables.kE(i).GetTableName());
                }
                result = ((list.d() == 0) ? null : list.e());
            }
            return result;
        }

        public void MarkLoaded(string tableName)
        {
            bool flag = this.state != 3;
            if (flag)
            {
                // A null name sets state 3 and any other name sets 2. For example,
                // MarkLoaded("T1") on state 1 gives 2, and a later MarkLoaded(null) gives 3.
                this.state = ((tableName == null) ? 3 : 2);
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

        public void LoadTables(string[] tableNames)
        {
            this.tables.Clear();
            this.state = 3;
            for (int i = 0; i < tableNames.Length; i++)
            {
                this.tables.Add(new TableSchema(tableNames[i], this.DatabaseName, this.OwnerName));
            }
        }

        public TableSchema GetOrAddTable(string tableName)
        {
            bool flag = StringUtil.fx(tableName);
            TableSchema result;
            if (flag)
            {
                result = null;
            }
            else
            {
                int num = -1;
                string normalized = CachedSchemaBase.Normalize(tableName);
                for (int i = 0; i < this.tables.d(); i++)
                {
                    TableSchema table = this.tables.kE(i);
                    bool flag2 = normalized.Equals(table.NormalizedName);
                    if (flag2)
                    {
                        num = i;
                        break;
                    }
                }
                // Every call that passes the fx check builds a fresh TableSchema, so an earlier
                // node for the same name, and whatever it loaded, is not what the caller gets
                // back. When a match was found the new node goes to tables.B at that index;
                // otherwise it is passed to Add.
                TableSchema created = new TableSchema(tableName, this.DatabaseName, this.OwnerName);
                bool flag3 = num > -1;
                if (flag3)
                {
                    this.tables.B(num, created);
                }
                else
                {
                    this.tables.Add(created);
                }
                result = created;
            }
            return result;
        }
    }
}
