/*
 * Makes an EvdeFen table's schema match the incoming columns before rows are written.
 * ResolveColumns reads the words CREATE, DROP and ALTER from the connection's DDLCapabilities to
 * decide whether it may drop, alter or create the table, logging each operation it skips, and then
 * re-reads the columns after any change. RunWithSchemaSync may delete existing rows first, then
 * passes the result set to a TableUpdater.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen
{
	internal sealed class TableSchemaSynchronizer : TableSyncBase
	{
		public TableSchemaSynchronizer(EvdeFenConnection connection, ILogger logger) : base(connection, logger, 2)
		{
		}

		protected internal override ColumnInfo[] ResolveColumns(TableSyncBase.SyncState v, SqlTable text, ColumnInfo[] columns, QueryOptions text2)
		{
			// A null text3 allows all three operations; otherwise each operation needs its word in
			// the string. For example, "CREATE,DROP" allows dropping and creating but not
			// altering.
			DbOption dbOption = this.Y.GetDbOption();
			string text3 = StringUtil.fm(dbOption.DDLCapabilities);
			bool flag = text3 == null || text3.Contains("CREATE");
			bool flag2 = text3 == null || text3.Contains("DROP");
			bool flag3 = text3 == null || text3.Contains("ALTER");
			ColumnInfo[] array;
			// A failed column lookup is treated the same as a table with no columns, which is
			// taken to mean the table does not exist.
			try
			{
				array = this.Y.GetColumns(text.GetCatalog(), text.GetSchema(), text.GetName());
			}
			catch (Exception)
			{
				array = null;
			}
			bool flag4 = array != null && array.Length > 0;
			bool flag5 = false;
			bool flag6 = flag4;
			if (flag6)
			{
				// With option 1 set and both DROP and CREATE allowed, the table is dropped, and the create branch
				// below then runs as for a new table.
				bool flag7 = text2.u(1);
				if (flag7)
				{
					bool flag8 = flag2 && flag;
					if (flag8)
					{
						this.DropTable(text);
						flag4 = false;
					}
					else
					{
						this.u(BaseProvider.ako, "", "Skipped table dropping operation.", null);
					}
				}
			}
			bool flag9 = flag4;
			if (flag9)
			{
				bool flag10 = flag3;
				if (flag10)
				{
					bool flag11 = this.B(text, columns, array, text2);
					if (flag11)
					{
						flag5 = true;
					}
				}
				else
				{
					this.u(BaseProvider.ako, "", "Skipped table schema alteration operation.", null);
				}
			}
			else
			{
				bool flag12 = flag;
				if (flag12)
				{
					text = this.S(text, columns);
					flag5 = true;
					v.ala = true;
				}
				else
				{
					this.u(BaseProvider.ako, "", "Skipped table creation operation.", null);
				}
			}
			// After a successful alteration or creation, the columns are read again so the caller
			// sees the table's actual schema.
			bool flag13 = flag5;
			if (flag13)
			{
				array = this.Y.GetColumns(text.GetCatalog(), text.GetSchema(), text.GetName());
			}
			// When no columns were found and CREATE is not allowed, the caller's own columns are
			// returned as they are.
			bool flag14 = (array == null || array.Length == 0) && !flag;
			if (flag14)
			{
				array = columns;
			}
			ColumnInfo[] array2 = array;
			return array2;
		}

		protected internal override SyncResult RunWithSchemaSync(IResultSet text, SqlTable table, QueryOptions options)
		{
			UpdaterBase updater = new TableUpdater(this.Y, this.Y.akr.GetLogger());
			// Rows are deleted only when options.K(1) is true and G.ala does not mark the table as
			// just created.
			bool flag = !options.K(1) || this.G.ala;
			if (!flag)
			{
				this.TruncateTable(this.G, table);
			}
			return updater.U(text, table, this.G.x, options);
		}

		private void TruncateTable(TableSyncBase.SyncState v, SqlTable text)
		{
			try
			{
				SqlTableHelper.DeleteAllRows(this.Y, text);
				// j is set only after the delete succeeded. A failure is logged and rethrown,
				// which stops the sync.
				v.j = true;
				this.u(BaseProvider.akp, "", "Truncated the table '{0}'.", new string[]
				{
					text.GetFullName('[', ']')
				});
			}
			catch (Exception ex)
			{
				this.u(BaseProvider.P, "", "Unable to truncate the table '{0}'. Error: {1}", new string[]
				{
					text.GetFullName('[', ']'),
					StringUtil.oj(ex)
				});
				throw ex;
			}
		}

		private void DropTable(SqlTable table)
		{
			try
			{
				SqlTableHelper.DropTable(this.Y, table);
				this.Y.d(BaseProvider.akp, "Dropped the table {0}.", new string[]
				{
					table.GetFullName('[', ']')
				});
			}
			catch (Exception ex)
			{
				this.Y.d(BaseProvider.ako, "Unable to drop the table: {0}. Error: {1}", new string[]
				{
					table.GetFullName('[', ']'),
					StringUtil.oj(ex)
				});
				// Rethrowing stops ResolveColumns before the create step that would otherwise
				// follow the drop.
				throw ex;
			}
		}
	}
}
