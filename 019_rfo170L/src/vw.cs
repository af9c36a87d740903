/*
 * Implements an abstract database connection. It keeps a property map, opens and closes an
 * underlying IDataAccess, and answers metadata requests for catalogs, schemas, tables, views,
 * columns, indexes and procedures. Opening with b runs Initialize, which expands embedded
 * settings, loads files and defaults, sets up logging and data access, and then fills in the
 * default catalog and schema by calling this class's own metadata methods. Most metadata lookups
 * follow one path: check a per-kind caching flag, try metadataCache, otherwise query the data
 * access (wrapped in rY when cachemetadata is set, and in cy for tables and views), rewrite names
 * for upper-casing and catalog/schema suppression, and store the result back. Closing with f
 * disconnects, and tZ then resets the property map and every lazily built member, so a reopened
 * instance starts empty. The nested cy merges listings with the Tables/Views properties, and BD
 * splits a %-pattern into a mode and text.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Text;
using EvdeFen.Sql;

namespace rfo170L {

	internal abstract class vw : IDataConnection, vv, vQ {
		public abstract Qx XQ();
		public vw() : this(null) {}
		/// <summary>
		/// Process-wide lock shared by every instance in this class: lj takes it around the id
		/// counter, and c and GetProcedureParameters take it so that index and parameter lookups
		/// run one at a time across connections.
		/// </summary>
		public static object m = new object();
		/// <summary>
		/// Next id that lj hands out. It is static and starts at 1, so the first connection built
		/// in the process gets id "1", the second "2", and so on.
		/// </summary>
		private static long connectionCounter = 1;
		/// <summary>
		/// Built lazily by tf or ConnectDataAccess and cleared by tZ, so reopening after a close
		/// creates a new data access instead of reusing the old one.
		/// </summary>
		private IDataAccess dataAccessInstance;
		public int aoe = -1;
		/// <summary>
		/// Property store. Keys written through r pass through po.eI and lose all whitespace, and o
		/// looks keys up through po.eI. t(prefix), tD, ApplyValueModes, LoadRuntimeSettings and
		/// LoadDynamicPropertyDefaults touch raw keys directly. Values may be non-string objects:
		/// GetConnectionProperty reads them as null and h leaves them out.
		/// </summary>
		private cJJ<string, object> connectionProperties = new cJJ<string, object>();
		private Qa metadataCache;
		private ILogger connectionLogger;
		private rH connectionMetadata;
		private QG connectionHelper;
		private Sb settings = new Sb();
		private string eventSinkId = Se.N();
		/// <summary>
		/// Set once in the constructor from lj. It tags every logged line and is what o returns for
		/// the _userconnection name.
		/// </summary>
		private string connectionId = null;
		private HS cacheFactory;
		/// <summary>
		/// Becomes true only as the last step of Initialize. Until then GetCatalogName and
		/// GetSchemaName apply their fallbacks, and SetConnectionProperty accepts any name.
		/// </summary>
		private bool isOpen = false;
		/// <summary>
		/// Read only by InitializeLogger, so a sink attached through v(mH) after open has no effect
		/// until the next open.
		/// </summary>
		private mH logSink = null;
		private we logListener = null;
		/// <summary>
		/// Default modes; ApplyValueModes replaces them from the emptyvaluemode and nullvaluemode
		/// properties during Initialize.
		/// </summary>
		internal wa aoo = wa.G;
		internal wa aop = wa.I;
		private xm customState;
		private DbOption dbOption;
		private ti functionResolver = new ti();
		private bool stateFlag = false;
		/// <summary>
		/// Closed and cleared by l, which f calls before anything else when closing.
		/// </summary>
		private wH pendingHandle = null;
		/// <summary>
		/// The two converters are built on first use by tw and tg and cleared by tZ, so a reopen
		/// rebuilds them with the current settings.
		/// </summary>
		private St secondaryConverter;
		private St primaryConverter;

		/// <summary>
		/// The id is taken before anything else so that any log line from later setup carries it.
		/// The metadata cache is created with this connection as its owner before settings.i
		/// receives the connection string; the parameterless constructor passes null here.
		/// </summary>
		public vw(string connectionString) {
			this.connectionId = lj();
			metadataCache = new Qa(this);
			settings.i(connectionString);
		}

		/// <summary>
		/// The catalog comes from the configured catalog property, falling back to "catalog".
		/// Before opening, a missing value falls back to the configured default and then to
		/// "EvdeFen". After opening it can be empty, but never null.
		/// </summary>
		public string GetCatalogName() {
			string catalogProperty = Jce.bsz.GetConfigAsString(DbOptions.CatalogProperty);
			string catalog;
			if (po.eX(catalogProperty)) {
				catalog = GetConnectionProperty("catalog");
			} else {
				catalog = GetConnectionProperty(catalogProperty);
			}
			// The test is true only while the connection is closed and no catalog was found, which
			// covers the call from ApplyDefaultCatalogAndSchema during Initialize.
			if (!(isOpen || catalog != null)) {
				string defaultCatalog = Jce.bsz.GetConfigAsString(DbOptions.DefaultCatalog);
				if (!po.eX(defaultCatalog)) {
					catalog = defaultCatalog;
				} else {
					catalog = "EvdeFen";
				}
			}
			if (po.eX(catalog)) {
				catalog = "";
			}
			// Upper-casing is the last step, so configured and fallback values alike come back
			// upper-cased when UpperCaseIdentifiers is true, e.g. a catalog property of "Sales"
			// returns "SALES".
			if (tu()) {
				catalog = catalog.ToUpper();
			}
			string result = catalog;
			return result;
		}

		/// <summary>
		/// Schema resolution starts with tK, which is non-empty only under AllowMultipleSchemas.
		/// Otherwise it reads the configured schema property name, or "schema" itself. While
		/// closed, a null result becomes the fixed schema literal. Unlike the catalog, an open
		/// connection can return null here, and upper-casing skips null.
		/// </summary>
		public string GetSchemaName() {
			string schema = tK();
			if (!(schema != null && schema.Length > 0)) {
				string schemaProperty = Jce.bsz.GetConfigAsString(DbOptions.SchemaProperty);
				if (po.eX(schemaProperty)) {
					schema = GetConnectionProperty("schema");
				} else {
					schema = GetConnectionProperty(schemaProperty);
				}
			}
			if (!(isOpen || schema != null)) {
				schema = "Salesforce";
			}
			if (tu() && schema != null) {
				schema = schema.ToUpper();
			}
			string result = schema;
			return result;
		}

		public bool t() {
			bool open = this.isOpen;
			return open;
		}

		/// <summary>
		/// Removes each stored property whose key starts with prefix, compared against the stored,
		/// already normalized key. When po.eX(prefix) is true, every key is removed.
		/// </summary>
		protected internal void t(string prefix) {
			crQ iter = connectionProperties.M();
			while (iter.FF()) {
				string key = (string)iter.FW();
				if (po.eX(prefix) || key.StartsWith(prefix)) {
					connectionProperties.t(key);
				}
			}
		}

		/// <summary>
		/// Any failure from Close is swallowed so that closing the connection continues; the field
		/// is cleared in either case.
		/// </summary>
		protected internal void l() {
			if (pendingHandle != null) {
				try {
					pendingHandle.Close();
				} catch (Exception) {
				}
				pendingHandle = null;
			}
		}

		//----------------------------------------------------------------------------------------

		public virtual void b() {
			crZ message = new crZ();
			string editionName = settings.f();
			try {
				Initialize();
			} catch (Exception e) {
				message.FV("Failed to open Salesforce connection. Version: [17.0.6656.0].");
				if (!po.eX(editionName)) {
					message.FV(" Edition: [" + editionName + "].");
				}
				Kp(message.ToString(), 0);
				Kp("Connection String: " + h(false, true), 0);
				throw new mw("ConnectionException", cko.J(e));
			}
			message.FV(Sw.w("Opened {0} connection. Version: {1}.", new object[] { "Salesforce", "17.0.6656.0" }));
			if (!po.eX(editionName)) {
				message.FV(" ").FV(Sw.w("Edition: [{0}].", new object[] { editionName }));
			}
			Kp(message.ToString(), 1);
			Kp(Sw.w("Connection String: {0}", new object[] { h(false, true) }), 1);
			if (b("ConnectOnOpen", false)) {
				v();
			}
		}

		/// <summary>
		/// Closes the connection. The pending handle goes first. Only an open connection is
		/// disconnected and reset through tZ, and DisconnectDataAccess swallows its own errors, so
		/// a wrapped mw comes mainly from tZ. The logger is dropped after the "Closed" message so
		/// that this message still reaches it; an SQ logger gets k() called first.
		/// </summary>
		public virtual void f() {
			l();
			try {
				if (isOpen) {
					DisconnectDataAccess();
					this.tZ();
				}
			} catch (Exception e) {
				Kp("Failed to close Salesforce connection. " + po.mr(e), 1);
				throw new mw("ConnectionException", cko.J(e));
			}
			Kp(Sw.w("Closed {0} connection.", new object[] { "Salesforce" }), 1);
			if (connectionLogger != null) {
				if (connectionLogger is SQ) {
					((SQ)connectionLogger).k();
				}
				connectionLogger = null;
			}
		}

		/// <summary>
		/// Connection test through the data access. An mw passes through unchanged; any other
		/// exception, including the one raised when tf returned null, is wrapped as mw.
		/// </summary>
		public void v() {
			IDataAccess dataAccess = tf();
			try {
				dataAccess.TestConnection();
			} catch (mw e) {
				throw e;
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
		}

		//----------------------------------------------------------------------------------------

		public string[] g() {
			string[] schemaArray = null;
			if (this.b("cachemetadata", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataSchemas, true))) {
				metadataCache.q();
				schemaArray = metadataCache.N();
			}
			if (schemaArray == null) {
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) {
					try {
						schemaArray = tf().GetCatalogs();
					} catch (Exception e) {
						Kp(Sw.w("Error: {0}", new object[] { po.mr(e) }), 1);
						throw e;
					}
				} else {
					string[] array = new string[1];
					array[0] = GetCatalogName();
					schemaArray = array;
				}
				// The computed list is handed to metadataCache.v whether or not caching is
				// enabled.
				metadataCache.v(schemaArray);
			}

			string[] result = schemaArray;
			return result;
		}

		/// <summary>
		/// Schema list. Under SupportsMultipleSchemas it tries the cache, then the data access, and
		/// caches per catalog. Otherwise it builds a single SchemaInfo and ignores catalogName.
		/// </summary>
		public SchemaInfo[] J(string catalogName) {
			SchemaInfo[] schemas = null;
			if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) {
				try {
					IDataAccess dataAccess = tf();
					if (this.b("cachemetadataschema", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataSchemas, true))) {
						metadataCache.q();
						schemas = metadataCache.y(catalogName);
					}
					if (schemas == null) {
						schemas = dataAccess.GetSchemas(catalogName);
						if (this.b("cachemetadataschema", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataSchemas, true))) {
							// A null catalog returns schemas from every catalog, so they are
							// grouped before caching. Catalog names are keyed upper-cased, so
							// "Sales" and "SALES" share one key. Each group then collects the
							// schemas whose catalog po.ey matches to it, and metadataCache.x
							// receives that group.
							if (catalogName == null) {
								cJJ<string, string> catalogs = new cJJ<string, string>();
								SchemaInfo[] allSchemas = schemas;
								int index = 0;
								while (index < allSchemas.Length) {
									SchemaInfo schemaInfo = allSchemas[index];
									string catalog = schemaInfo.GetCatalogName();
									if (catalog != null) {
										catalogs.P(catalog.ToUpper(), catalog);
									}
									index++;
								}
								crQ catalogIter = catalogs.M();
								while (catalogIter.FF()) {
									string currentCatalog = catalogs.U((string)catalogIter.FW());
									ccY<SchemaInfo> catalogSchemas = new ccY<SchemaInfo>();
									SchemaInfo[] candidates = schemas;
									int position = 0;
									while (position < candidates.Length) {
										SchemaInfo candidate = candidates[position];
										string catalog = candidate.GetCatalogName();
										if (catalog != null && po.ey(catalog, currentCatalog)) {
											catalogSchemas.Add(candidate);
										}
										position++;
									}
									metadataCache.x(currentCatalog, catalogSchemas.c());
								}
							} else {
								metadataCache.x(catalogName, schemas);
							}
						}
					}
				} catch (Exception e) {
					Kp(Sw.w("Error: {0}", new object[] { po.mr(e) }), 1);
					throw e;
				}
			} else {
				string schema;
				// The single-schema branch uses GetSchemaName only when AllowMultipleSchemas is
				// set; otherwise it uses the fixed schema literal, paired with the connection's
				// own catalog.
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.AllowMultipleSchemas, false)) {
					schema = GetSchemaName();
				} else {
					schema = "Salesforce";
				}
				SchemaInfo[] array = new SchemaInfo[1];
				array[0] = new SchemaInfo(GetCatalogName(), schema, null);
				schemas = array;
			}

			SchemaInfo[] result = schemas;
			return result;
		}

		/// <summary>
		/// The cache lookup key uses the requested catalog and schema only when the config supports
		/// several of them; otherwise it substitutes the connection's own catalog and schema. On a
		/// miss, QueryTables and the cache store both receive the raw arguments.
		/// </summary>
		public virtual TableInfo[] GetTables(string catalogName, string schemaName, string tableName) {
			TableInfo[] tables = null;
			if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
				metadataCache.q();
				string catalog = null;
				string schema = null;
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) {
					catalog = catalogName;
				} else {
					catalog = GetCatalogName();
				}
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) {
					schema = schemaName;
				} else {
					schema = GetSchemaName();
				}
				tables = metadataCache.J(new SchemaInfo(catalog, schema, null), tableName, Gp.j);
			}
			if (tables == null) {
				tables = QueryTables(catalogName, schemaName, tableName);
				if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
					metadataCache.Q(catalogName, schemaName, tableName, tables, Gp.j);
				}
			}

			TableInfo[] result = tables;
			return result;
		}

		/// <summary>
		/// Same flow as GetTables, with Gp.k as the kind and QueryViews as the source.
		/// </summary>
		public virtual TableInfo[] GetViews(string catalogName, string schemaName, string tableName) {
			TableInfo[] views = null;
			if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
				metadataCache.q();
				string catalog = null;
				string schema = null;
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) {
					catalog = catalogName;
				} else {
					catalog = GetCatalogName();
				}
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) {
					schema = schemaName;
				} else {
					schema = GetSchemaName();
				}
				views = metadataCache.J(new SchemaInfo(catalog, schema, null), tableName, Gp.k);
			}
			if (views == null) {
				views = QueryViews(catalogName, schemaName, tableName);
				if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
					metadataCache.Q(catalogName, schemaName, tableName, views, Gp.k);
				}
			}

			TableInfo[] result = views;
			return result;
		}

		/// <summary>
		/// Column lookup under a per-table lock from Qa.g. It tries the cache first; otherwise it
		/// fetches, groups by table, normalizes names, caches each group, and returns the group for
		/// the requested table. An empty or unmatched result throws rather than returning an empty
		/// array. The cache-hit path logs at level 4 and the fetch path at level 1.
		/// </summary>
		public virtual ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executed column schema query: [{0}],", new object[] { tableName }));
			long timer = crc.w();
			int logLevel = 1;
			try {
				lock (Qa.g(tableName)) {
					bool useLocalAccess = false;
					ColumnInfo[] result = null;
					ColumnInfo[] allResults = null;
					metadataCache.q();
					if (this.b("cachemetadatatablecolumns", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTableColumns, true))) {
						result = metadataCache.c(CreateSqlTable(catalogName, schemaName, tableName));
					}

					if (result == null) {
						Kp(Sw.w("Executing column schema query: [{0}].", new object[] { tableName }), 2);
						if (!po.eX(tableName)) {
							// Go.c picks a local rl data access instead of the connection's own.
							// Columns obtained that way are kept out of the metadata cache by the
							// check further down.
							useLocalAccess = Go.c(tableName);
						}
						if (useLocalAccess) {
							IDataAccess dataAccess = new rl();
							dataAccess.SetConnection(this);
							result = dataAccess.GetColumns(catalogName, schemaName, tableName);
						} else {
							IDataAccess dataAccess = this.tf();
							// cachemetadata (default false) wraps the data access in rY together
							// with this connection.
							if (this.b("cachemetadata", false)) {
								dataAccess = new rY(this, dataAccess);
							}
							result = dataAccess.GetColumns(catalogName, schemaName, tableName);
						}

						ccY<ColumnInfo[]> arrayOfArrays = new ccY<ColumnInfo[]>();
						// With AllowListExtraColumns, one fetch may cover several tables. Rows are
						// grouped by lower-cased table name, and ordinals restart at 0 when a new
						// group appears. For contiguous rows Account, Account, Contact this gives
						// Account ordinals 0 and 1 and Contact ordinal 0.
						if (Jce.bsz.GetConfigAsBoolean(DbOptions.AllowListExtraColumns)) {
							cJJ<string, ccY<ColumnInfo>> colHash = new cJJ<string, ccY<ColumnInfo>>();
							int ordinal = 0;
							foreach(ColumnInfo ci in result) {
								string tName = ci.GetTableName();
								// A row without its own table name is grouped under the
								// requested table name.
								if (po.eX(tName)) {
									tName = tableName;
								}
								string tableNameKey = tName.ToLower();
								ccY<ColumnInfo> cList;
								if (colHash.ContainsKey(tableNameKey)) {
									cList = colHash.U(tableNameKey);
								} else {
									cList = new ccY<ColumnInfo>();
									colHash.P(tableNameKey, cList);
									ordinal = 0;
								}
								cList.Add(new ColumnInfo(ordinal++, ci));
							}
							crQ colIter = colHash.M();
							while (colIter.FF()) {
								ccY<ColumnInfo> tableColumns = colHash.U((string)colIter.FW());
								arrayOfArrays.Add(tableColumns.c());
							}
						} else {
							arrayOfArrays.Add(result);
						}

						crG<ColumnInfo[]> ge = arrayOfArrays.A();
						try {
							while (ge.MoveNext()){
								ColumnInfo[] arrayOfResults = ge.get_Current();
								bool upperCase = this.tu();
								bool returnCatalog = this.b("ReturnCatalog", true);
								bool returnSchema = this.b("ReturnSchema", true);
								// A rewritten copy is built only when upper-casing is on or
								// catalog/schema suppression is requested. ReturnCatalog=false
								// nulls the catalog and ReturnSchema=false nulls the schema; every
								// other field is copied unchanged.
								if (upperCase || !returnCatalog || !returnSchema) {
									ccY<ColumnInfo> columns = new ccY<ColumnInfo>();
									foreach(ColumnInfo columnInfo in arrayOfResults) {
										string catalog = columnInfo.GetCatalogName();
										string schema = columnInfo.GetSchemaName();
										string table = columnInfo.GetTableName();
										string column = columnInfo.GetColumnName();
										if (!returnCatalog) {
											catalog = null;
										}
										if (!returnSchema) {
											schema = null;
										}
										if (upperCase) {
											catalog = ApplyIdentifierCase(catalog);
											schema = ApplyIdentifierCase(schema);
											table = ApplyIdentifierCase(table);
											column = ApplyIdentifierCase(column);
										}
										ColumnInfo newColumn = new ColumnInfo(columnInfo.GetOrdinal(), columnInfo.GetId(),
											catalog, schema, table, column, columnInfo.GetDataType(),
											columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(),
											columnInfo.GetDataTypeName(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(),
											columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(),
											columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), columnInfo.GetExtraInfo());
										columns.Add(newColumn);
									}
									arrayOfResults = columns.r(typeof(ColumnInfo));
								}
								// Picks the group to return. It checks the first row's
								// InternalTableName extra info against tableName first, then the
								// group's table name (or tableName itself when that name is
								// empty). The first match wins. A null tableName matches nothing,
								// which ends in the exception below.
								string internalName = null;
								string passedName = null;
								if (arrayOfResults.Length > 0) {
									internalName = arrayOfResults[0].GetTableName();
									passedName = arrayOfResults[0].GetExtraInfo("InternalTableName");
								}
								if (po.eX(internalName)) {
									internalName = tableName;
								}
								if (allResults == null && tableName != null) {
									if (po.ey(passedName, tableName)) {
										internalName = arrayOfResults[0].GetTableName();
										allResults = arrayOfResults;
									} else {
										if (po.ey(internalName, tableName)) {
											allResults = arrayOfResults;
										}
									}
								}
								// Each group is cached under its own table name, and only when
								// nothing is cached there yet and the rows did not come from the
								// local rl access.
								if (!useLocalAccess && this.b("cachemetadatatablecolumns", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTableColumns, true))) {
									if (metadataCache.c(CreateSqlTable(catalogName, schemaName, internalName)) == null) {
										metadataCache.i(CreateSqlTable(catalogName, schemaName, internalName), arrayOfResults);
									}
								}
							}
						} finally {
							if (ge != null) {
								((IDisposable)ge).Dispose();
							}
						}
					} else {
						// A cache hit returns the cached array directly and logs at the quieter
						// level 4.
						allResults = result;
						logLevel = 4;
						Kp(Sw.w("Executing column schema query: [{0}].", new object[] { tableName }), logLevel);
					}
					if (allResults == null || allResults.Length <= 0) {
						throw SS.r("ConnectionException", "Unable to retrieve columns for table [{0}].", new object[] { tableName });
					}

					long tempTimer = crc.w();
					// The logged count is the size of the raw fetch or cache hit, which may span
					// several tables, not the size of the returned group.
					logEntry.FV(" ").FV(Sw.w("Success: {0} results ({1} ms).", new object[] { result.Length, (tempTimer - timer) }));
					Kp(logEntry.ToString(), logLevel);

					return allResults;
				}
			} catch(Exception e) {
				logEntry.FV(" ").FV(Sw.w("Error: {0}", new object[] { po.mr(e) }));
				Kp(logEntry.ToString(), 1);
				throw e;
			}
		}

		/// <summary>
		/// Index list, built under the shared static lock m. Key columns from l become synthetic
		/// primary-key entries. Indexes from the data access are then added, except those on a
		/// column that a key entry already covers.
		/// </summary>
		public virtual IndexInfo[] c(string catalogName, string schemaName, string tableName) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executed indexes schema query: [{0}],", new object[] { tableName }));
			long timer = crc.w();
			try {
				lock (m) {
					IndexInfo[] results = null;
					if (this.b("cachemetadataindex", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataIndex, true))) {
						metadataCache.q();
						results = metadataCache.s(CreateSqlTable(catalogName, schemaName, tableName));
					}
					if (results == null) {
						ccY<string> columnList = new ccY<string>();
						ccY<IndexInfo> indexList = new ccY<IndexInfo>();
						rJ primaryKeys = l(catalogName, schemaName, tableName);
						int keyOrdinal = 0;
						crG<ColumnInfo> keyColumns = primaryKeys.h().A();
						try {
							while (keyColumns.MoveNext()) {
								ColumnInfo column = keyColumns.get_Current();
								// Referenced but non-key columns from l are skipped. Each key
								// column becomes a unique primary entry named after the
								// upper-cased table, with sort order "A" and ordinals counting
								// from 1; e.g. key columns Id and Code on table acct give
								// ACCT_PRIMARYKEY with ordinals 1 and 2.
								if (column.GetIsKey()) {
									IndexInfo index = new IndexInfo(column.GetCatalogName(),
											column.GetSchemaName(),
											column.GetTableName(),
											(column.GetTableName().ToUpper() + "_PRIMARYKEY"),
											column.GetColumnName(),
											true,
											true,
											3,
											"A",
											++keyOrdinal,
											null);
									// Column names are stored lower-cased so that the duplicate
									// test below ignores case: an index on "ID" is dropped when
									// key column "Id" exists.
									columnList.Add(column.GetColumnName().ToLower());
									indexList.Add(index);
								}
							}
						} finally {
							if (keyColumns != null) {
								((IDisposable)keyColumns).Dispose();
							}
						}
						IDataAccess dataAccess = this.tf();
						if (this.b("cachemetadata", false)) {
							dataAccess = new rY(this, dataAccess);
						}
						try {
							// A Gw raised by GetIndexes is swallowed, so the key-derived entries
							// are still returned; any other exception reaches the outer catch.
							IndexInfo[] results2 = dataAccess.GetIndexes(catalogName, schemaName, tableName);
							foreach (IndexInfo indexInfo2 in results2) {
								if (!columnList.Contains(indexInfo2.GetColumnName().ToLower())) {
									indexList.Add(indexInfo2);
								}
							}
						} catch (Gw) {
						}
						results = indexList.r(typeof(IndexInfo));
						bool upperCase = this.tu();
						bool returnCatalog = this.b("ReturnCatalog", true);
						bool returnSchema = this.b("ReturnSchema", true);
						if (upperCase || !returnCatalog || !returnSchema) {
							ccY<IndexInfo> indexes = new ccY<IndexInfo>();
							foreach(IndexInfo indexInfo in results) {
								string catalog = indexInfo.GetCatalogName();
								string schema = indexInfo.GetSchemaName();
								string table = indexInfo.GetTableName();
								string column = indexInfo.GetColumnName();
								if (!returnCatalog) {
									catalog = null;
								}
								if (!returnSchema) {
									schema = null;
								}
								if (upperCase) {
									catalog = ApplyIdentifierCase(catalog);
									schema = ApplyIdentifierCase(schema);
									table = ApplyIdentifierCase(table);
									column = ApplyIdentifierCase(column);
								}
								IndexInfo index = new IndexInfo(catalog,
									schema, table, indexInfo.GetIndexName(),
									column, indexInfo.GetIsprimary(), indexInfo.GetIsUnique(),
									indexInfo.GetType(), indexInfo.GetSortOrder(), indexInfo.GetOrdinal(), null);
								indexes.Add(index);
							}
							results = indexes.r(typeof(IndexInfo));
						}
						// The result is cached only when the slot is still empty, so an entry
						// already stored for that table is kept.
						if (this.b("cachemetadataindex", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataIndex, true))) {
							if (metadataCache.s(CreateSqlTable(catalogName, schemaName, tableName)) == null) {
								metadataCache.g(CreateSqlTable(catalogName, schemaName, tableName), results);
							}
						}
					}

					long tempTimer = crc.w();
					logEntry.FV(" ").FV(Sw.w("Success: {0} results ({1} ms).", new object[] { results.Length, (tempTimer - timer) }));
					Kp(logEntry.ToString(), 1);

					return results;
				}
			} catch(Exception e) {
				logEntry.FV(" ").FV(Sw.w("Error: {0}", new object[] { po.mr(e) }));
				Kp(logEntry.ToString(), 1);
				throw e;
			}
		}

		/// <summary>
		/// Delegates straight to QueryProcedures, which handles caching and name rewriting. Unlike
		/// U, it applies no name filter.
		/// </summary>
		public virtual SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) {
			SpInfo[] result = QueryProcedures(catalogName, schemaName, procedureName);
			return result;
		}

		/// <summary>
		/// Parameter lookup under lock m. It tries the cache, otherwise fetches through the data
		/// access (wrapped in rY under cachemetadata), rewrites names like the other metadata
		/// methods, and stores the result when the cache slot is empty.
		/// </summary>
		public virtual SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executed procedure parameters schema query: [{0}].", new object[] { procedureName }));
			long timer = crc.w();
			try {
				lock (m) {
					SpParameterInfo[] result = null;
					if (this.b("cachemetadataprocedureparameters", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataProcedureParameters, true))) {
						metadataCache.q();
						result = metadataCache.h(CreateSqlTable(catalogName, schemaName, procedureName));
					}
					if (result == null) {
						IDataAccess dataAccess = this.tf();
						if (this.b("cachemetadata", false)) {
							dataAccess = new rY(this, dataAccess);
						}
						ccY<SpParameterInfo> parameterList = new ccY<SpParameterInfo>();
						result = dataAccess.GetProcedureParameters(catalogName, schemaName, procedureName);
						bool upperCase = this.tu();
						bool returnCatalog = this.b("ReturnCatalog", true);
						bool returnSchema = this.b("ReturnSchema", true);
						if (upperCase || !returnCatalog || !returnSchema) {
							foreach(SpParameterInfo parameterInfo in result) {
								string catalog = parameterInfo.GetCatalogName();
								string schema = parameterInfo.GetSchemaName();
								string procedure = parameterInfo.GetProcedureName();
								string parameter = parameterInfo.GetParameterName();
								if (!returnCatalog) {
									catalog = null;
								}
								if (!returnSchema) {
									schema = null;
								}
								if (upperCase) {
									catalog = ApplyIdentifierCase(catalog);
									schema = ApplyIdentifierCase(schema);
									procedure = ApplyIdentifierCase(procedure);
									parameter = ApplyIdentifierCase(parameter);
								}
								SpParameterInfo newParameter = new SpParameterInfo(parameterInfo.GetOrdinal(),
									parameterInfo.GetId(), ApplyIdentifierCase(catalog),
									schema, procedure, parameter,
									parameterInfo.GetParamType(),
									parameterInfo.GetDataType(),
									parameterInfo.GetColumnSize(), parameterInfo.GetPrecision(), parameterInfo.GetScale(),
									parameterInfo.GetIsNullable(), parameterInfo.GetDataTypeName(), parameterInfo.GetDescription(),
									parameterInfo.GetExtraInfo());
								parameterList.Add(newParameter);
							}
							result = parameterList.r(typeof(SpParameterInfo));
						}
						if (this.b("cachemetadataprocedureparameters", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataProcedureParameters, true))) {
							if (metadataCache.h(CreateSqlTable(catalogName, schemaName, procedureName)) == null) {
								metadataCache.b(CreateSqlTable(catalogName, schemaName, procedureName), result);
							}
						}
					}

					long tempTimer = crc.w();
					logEntry.FV(" ").FV(Sw.w("Success: {0} results ({1} ms).", new object[] { result.Length, (tempTimer - timer) }));
					Kp(logEntry.ToString(), 1);

					return result;
				}
			} catch(Exception e) {
				logEntry.FV(" ").FV(Sw.w("Error: {0}", new object[] { po.mr(e) }));
				Kp(logEntry.ToString(), 1);
				throw e;
			}
		}

		/// <summary>
		/// Table listing; BD patterns in the names are applied by ListTablesFiltered, and hidden
		/// tables are excluded.
		/// </summary>
		public br v(string catalogName, string schemaName, string tableName) {
			br result = ListTablesFiltered(catalogName, schemaName, tableName, Gp.j, false);
			return result;
		}

		public br f(string catalogName, string schemaName, string tableName) {
			br result = ListTablesFiltered(catalogName, schemaName, tableName, Gp.k, false);
			return result;
		}

		/// <summary>
		/// Procedure listing with the level-3 "Executing" log enabled.
		/// </summary>
		public bx e(string catalogName, string schemaName, string procedureName) {
			bx result = U(catalogName, schemaName, procedureName, true);
			return result;
		}

		/// <summary>
		/// With a procedure name this returns that procedure's parameters. Without one, it lists
		/// every procedure through e and concatenates their parameters, one recursive call per
		/// procedure.
		/// </summary>
		public bv s(string catalogName, string schemaName, string procedureName) {
			if (!po.eX(procedureName)) {
				try {
					return B(catalogName, schemaName, procedureName, true);
				} catch (Exception e) {
					throw new mw("ConnectionException", cko.J(e));
				}
			} else {
				bx spList = this.e(catalogName, schemaName, null);
				bv result = new bv();
				for (int i = 0; i < spList.M(); i++) {
					string catalog = spList.s(i);
					string schema = spList.o(i);
					string procedure = spList.U(i);
					bv addList = s(catalog, schema, procedure);
					result.s(addList);
				}
				return result;
			}
		}

		public Sc M(string catalogName, string schemaName, string tableName) {
			Sc result = this.f(catalogName, schemaName, tableName, true);
			return result;
		}

		/// <summary>
		/// A null tableName becomes "" before Go.v maps it. When the mapping yields a name, columns
		/// come from J with hidden columns filtered. Otherwise the columns of every listed table
		/// and view are concatenated, one recursive call per entry.
		/// </summary>
		public Sc f(string catalogName, string schemaName, string tableName, bool includePseudo) {
			tableName = tableName != null ? tableName : "";
			string resolvedName = Go.v(tableName);
			if (!po.eX(resolvedName)) {
				try {
					return J(catalogName, schemaName, resolvedName, false, includePseudo);
				} catch (Exception e) {
					throw new mw("ConnectionException", cko.J(e));
				}
			} else {
				br tableList = new br();
				tableList.s(this.v(catalogName, schemaName, null));
				tableList.s(this.f(catalogName, schemaName, null));
				Sc result = new Sc();
				for (int i = 0; i < tableList.M(); i++) {
					string catalog = tableList.t(i);
					string schema = tableList.o(i);
					string table = tableList.k(i);
					Sc addList = this.f(catalog, schema, table, includePseudo);
					result.s(addList);
				}
				return result;
			}
		}

		/// <summary>
		/// Index container. A single mapped name goes through c; without one, the indexes of every
		/// listed table (views excluded) are combined before result.s() runs on the whole set.
		/// </summary>
		public te J(string catalogName, string schemaName, string tableName) {
			tableName = tableName != null ? tableName : "";
			string resolvedName = Go.v(tableName);
			te result = new te();
			if (!po.eX(resolvedName)) {
				try {
					IndexInfo[] temp = this.c(catalogName, schemaName, resolvedName);
					result = new te(temp);
				} catch (Exception e) {
					throw new mw("ConnectionException", cko.J(e));
				}
			} else {
				br tableList = new br();
				tableList.s(this.v(catalogName, schemaName, null));
				for (int i = 0; i < tableList.M(); i++) {
					string catalog = tableList.t(i);
					string schema = tableList.o(i);
					string table = tableList.k(i);
					te addTc = this.J(catalog, schema, table);
					result.s(addTc);
				}
			}
			result.s();
			return result;
		}

		/// <summary>
		/// Collects key-like columns: those flagged as keys plus those with a reference. A
		/// reference must contain a dot, as in "Account.Id"; a bare "Id" throws a
		/// ConnectionException.
		/// </summary>
		public rJ l(string catalogName, string schemaName, string tableName) {
			Sc cteColumns = this.M(catalogName, schemaName, tableName);
			ccY<ColumnInfo> primaryKeys = new ccY<ColumnInfo>();
			for(int i = 0; i < cteColumns.M(); i++) {
				ColumnInfo column = cteColumns.d(i);
				bool isKey = column.GetIsKey();
				string reference = column.GetReference();
				bool hasReference = !po.eX(reference);
				if (hasReference && !(reference.IndexOf('.') > -1)) {
					throw SS.r("ConnectionException", "Reference [{0}] does not contain table name and column name.", new object[] { reference });
				}
				if (isKey || hasReference) {
					primaryKeys.Add(column);
				}
			}
			rJ result = new rJ(primaryKeys.r(typeof(ColumnInfo)));
			return result;
		}

		public QG w() {
			// When connectionHelper is null, a new QG is built on each call and is not stored.
			return (connectionHelper != null) ? connectionHelper : new QG(this);
		}

		//----------------------------------------------------------------------------------------

		public IDataAccess f(bool useShared) {
			if (cacheFactory == null) {
				cacheFactory = new HS(connectionLogger);
			}
			string drvcache = this.tH().v();
			if (po.eX(drvcache))
				throw SS.r("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
			string consStrCache = this.tH().y();
			if (po.eX(consStrCache))
				throw SS.r("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
			crt options = new crt();
			SetOption(options, "convertdatetimetogmt", GetConnectionProperty("convertdatetimetogmt"));
			SetOption(options, "DateTimeStringFormat", GetConnectionProperty("DateTimeStringFormat"));
			SetOption(options, "BooleanAsBit", GetConnectionProperty("BooleanAsBit"));
			SetOption(options, "QueryPassthrough", GetConnectionProperty(SH.R));
			SetOption(options, "ignoretypeerrors", GetConnectionProperty("ignoretypeerrors"));
			SetOption(options, "providername", drvcache);
			SetOption(options, "connectionstring", consStrCache);
			SetOption(options, "commandtimeout", GetConnectionProperty("cachecommandtimeout"));
			// lK parses c(false). The two identifier-case options are passed only when metaInfo.J
			// and metaInfo.y are set.
			fH metaInfo = lK();
			SetOption(options, "TableNameMaxSize", (metaInfo.V).ToString());
			SetOption(options, "ReplaceInvalidDatesWithNull", (metaInfo.i).ToString());
			SetOption(options, "BytesPerCharacter", (metaInfo.P).ToString());
			if (metaInfo.J) {
				SetOption(options, "StoresLowerCaseIdentifiers", (metaInfo.o).ToString());
			}
			if (metaInfo.y) {
				SetOption(options, "StoresUpperCaseIdentifiers", (metaInfo.avw).ToString());
			}
			// The cacheschema property becomes the cache's schema; when it is null, SetOption
			// leaves the key out.
			SetOption(options, "schema", GetConnectionProperty("cacheschema"));
			if (useShared) {
				return cacheFactory.s(drvcache, options);
			} else {
				return cacheFactory.M(drvcache, options);
			}
		}

		//----------------------------------------------------------------------------------------

		public cJJ<string, Sc> k(SqlStatement stmt) {
			if (stmt != null) {
				cJJ<string, Sc> outCols = new cJJ<string, Sc>();
				CollectStatementColumns(stmt, outCols);
				return outCols;
			} else {
				return new cJJ<string, Sc>();
			}
		}

		public rH P() {
			return connectionMetadata;
		}

		//------------------------------------------------------------

		public ccY<string> ListConnectionPropertyNames() {
			ccY<string> result = new ccY<string>();
			crQ iterResults = connectionProperties.M();
			while (iterResults.FF()) {
				string name = (string)iterResults.FW();
				result.Add(name);
			}
			return result;
		}

		/// <summary>
		/// Before open, any property can be set. After open, only a null name or a name starting
		/// with "_" gets through; any other name is ignored without error.
		/// </summary>
		public void SetConnectionProperty(string name, string value) {
			if (!t() || name == null || name.StartsWith("_")) {
				this.r(name, value);
			}
		}

		/// <summary>
		/// Values that are not strings read as null here, even when o returns an object.
		/// </summary>
		public string GetConnectionProperty(string name) {
			object obj = this.o(name);
			if (obj is string) {
				return (string)obj;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Stored values win. For unstored names, po.eB selects two computed cases: _userconnection
		/// returns the connection id, and _defaultlocation returns Location or, when that is empty,
		/// crm(tE()).t(), with any error from that step ignored.
		/// </summary>
		public object o(string name) {
			string key = po.eI(name);
			if (connectionProperties.ContainsKey(key)) {
				return connectionProperties.U(key);
			} else {
				if (po.eB("_userconnection", name)) {
					return this.connectionId;
				} else if (po.eB("_defaultlocation", name)) {
					string result = GetConnectionProperty("Location");
					if (result == null || result.Length <= 0) {
						try {
							result = new crm(this.tE()).t();
						} catch (Exception) {
						}
					}
					return result;
				} else {
					return null;
				}
			}
		}

		/// <summary>
		/// Boolean property read used for every per-connection flag in this class. po.em parses the
		/// value against the default, and an mw from it also yields the default, e.g.
		/// b("ReturnSchema", true) is true when unset.
		/// </summary>
		public bool b(string name, bool defaultValue) {
			try {
				return po.em(GetConnectionProperty(name), defaultValue);
			} catch (mw) {
				return defaultValue;
			}
		}

		/// <summary>
		/// Integer counterpart of b: po.ee parses with the default, and an mw gives the default
		/// back.
		/// </summary>
		public int e(string name, int defaultValue) {
			try {
				return po.ee(GetConnectionProperty(name), defaultValue);
			} catch (mw) {
				return defaultValue;
			}
		}

		//------------------------------------------------------------

		public void g(bool value) {
			this.stateFlag = value;
		}

		public bool x() {
			return this.stateFlag;
		}

		public void v(mH sink) {
			logSink = sink;
		}

		/// <summary>
		/// Sends every message to the connection logger, tagged with the connection id, whatever
		/// the level. The listener gets it only when level is -1 or at most tI(); e.g. with
		/// Verbosity 2, level 1 is forwarded and level 3 is not. Any exception inside is swallowed,
		/// so logging cannot break the caller.
		/// </summary>
		public void Kp(string message, int level) {
			try {
				ILogger logger = GetLogger();
				if (logger != null) {
					logger.Log(level, "", "[Connection: {0}]\t{1}", new string[]{connectionId, message});
				}
				if (logListener != null) {
					if (level != -1 && level > tI())
						return;
					logListener.j(message);
				}
			} catch (Exception) {
			}
		}

		//------------------------------------------------------------

		public void Z() {
			IDataAccess ia = tf();
			try {
				ia.BeginTransaction();
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
		}

		public void tS() {
			IDataAccess ia = tf();
			try {
				ia.CommitTransaction();
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
		}

		public void tt() {
			IDataAccess ia = tf();
			try {
				ia.RollbackTransaction();
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
		}

		public void h(int isolationLevel) {
			IDataAccess ia = tf();
			try {
				ia.SetIsolationLevel(isolationLevel);
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
		}

		//------------------------------------------------------------------------------------------

		public bool tl() {
			bool handlesSql = this.b(SH.R, false);
			if (!handlesSql) {
				handlesSql = !Jce.bsz.GetConfigAsBoolean(DbOptions.ParseSql, true);
			}
			return handlesSql;
		}

		public Sb tb() {
			return settings;
		}

		/// <summary>
		/// Lazy data access through tv. A construction error is logged at level 1 and null is
		/// returned, and the next call tries again because the field stays null.
		/// </summary>
		public virtual IDataAccess tf() {
			if (dataAccessInstance == null) {
				try {
					dataAccessInstance = tv();
				} catch(Exception e) {
					Kp(po.mr(e), 1);
				}
			}

			return dataAccessInstance;
		}

		/// <summary>
		/// supportenhancedsql=true requests the EnhancedQuery option kind; otherwise Default.
		/// </summary>
		public virtual IDataAccess tv() {
			DataAccessOptions d;
			if (this.b("supportenhancedsql", false)) {
				d = DataAccessOptions.EnhancedQuery;
			} else {
				d = DataAccessOptions.Default;
			}
			return N(d);
		}

		/// <summary>
		/// CacheQuery builds fp directly. Other kinds go through Jce.k, with the type from
		/// settings.o() substituted when one is set. Errors there are logged at level 0 and give
		/// null; a non-null result is bound to this connection before it is returned.
		/// </summary>
		public IDataAccess N(DataAccessOptions options) {
			IDataAccess result = null;
			if (options == DataAccessOptions.CacheQuery) {
				result = new fp(this, null);
			} else {
				Type type = this.tb().o();
				if (type != null) {
					options = (new DataAccessOptions(options.OptionType, type));
				}
				try {
					result = Jce.k(options);
				} catch(Exception e) {
					Kp(po.mr(e), 0);
				}
			}
			if (result != null) {
				result.SetConnection(this);
			}
			return result;
		}

		//------------------------------------------------------------------------------------------

		public string ta() {
			return this.connectionId;
		}

		public IFunctionResolver GetFunctionResolver() {
			return this.functionResolver;
		}

		public ILogger GetLogger() {
			return this.connectionLogger;
		}

		public void RegisterFunction(IFunction function) {
			this.functionResolver.l(function);
		}

		public IFunction ResolveFunction(string name) {
			IFunction function = this.functionResolver.ResolveFunction(name);
			return function;
		}

		/// <summary>
		/// A new evaluator on each call: the configured QueryEvaluation object passed through the
		/// type rfo170L.tu's TI, or a fresh tu, bound to this connection in both cases.
		/// </summary>
		public IQueryEvaluation tO() {
			IQueryEvaluation result = rfo170L.tu.TI((IQueryEvaluation)Jce.bsz.GetConfigAsObject(DbOptions.QueryEvaluation));
			if (result == null) {
				result = new tu();
			}
			result.SetConnection(this);
			return result;
		}

		//------------------------------------------------------------------------------------------

		public St tg() {
			if (primaryConverter == null) {
				primaryConverter = St.t(this);
				primaryConverter.f(settings.h());
			}
			return primaryConverter;
		}

		public St tw() {
			if (secondaryConverter == null) {
				secondaryConverter = St.d(this);
				secondaryConverter.f(settings.k());
			}
			return secondaryConverter;
		}

		public xm tY() {
			return this.customState;
		}

		public void i(xm state) {
			this.customState = state;
		}

		//---------------------------------------------------------------------------------

		internal Qa tH() {
			return metadataCache;
		}

		/// <summary>
		/// Identifier quoting for rebuilt SQL. The SQLite options are the default unless both quote
		/// strings are configured; in that case the template wraps the name, e.g. quotes [ and ]
		/// give "[{0}]", with "@" passed as well.
		/// </summary>
		internal RebuildOptions tP() {
			RebuildOptions result = RebuildOptions.SQLite;
			string openQuote = Jce.bsz.GetConfigAsString(DbOptions.IdentifierOpenQuote, null);
			string closeQuote = Jce.bsz.GetConfigAsString(DbOptions.IdentifierCloseQuote, null);
			if (!(openQuote == null || closeQuote == null)) {
				result = new RebuildOptions(openQuote + "{0}" + closeQuote, "@", true, false, true, false, false);
			}
			return result;
		}

		/// <summary>
		/// Starts at 15 and keeps that value whenever JNd.P throws on the Timeout property.
		/// </summary>
		internal int tQ() {
			int timeout = 15;
			try{
				timeout = JNd.P(GetConnectionProperty("Timeout"));
			} catch(Exception){
			}
			return timeout;
		}

		/// <summary>
		/// Path resolution, tried in order: values for which po.eX or po.eB is true are returned
		/// unchanged; then MapServerPath; then the path under the current directory if po.d accepts
		/// it (with checkDirectory) or po.eL does; otherwise the path under the executing
		/// assembly's folder. Any exception gives null.
		/// </summary>
		public string A(string path, bool checkDirectory) {
			try {
				if (po.eX(path)) {
					return path;
				}
				if (po.eB(path)) {
					return path;
				}
				string result = MapServerPath(path);
				if (result != null) {
					return result;
				}
				result = po.c(Directory.GetCurrentDirectory(), path);
				if (checkDirectory && po.d(result)) {
					return result;
				}
				if (po.eL(result)) {
					return result;
				}
				return Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString(), path);
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Normalizes through md.d, and for a path starting with '~' asks MapServerPath; when no
		/// mapping is available, the normalized path is kept.
		/// </summary>
		internal static string BQ(string path) {
			if (path == null || path.Length <= 0) {
				return path;
			}
			path = md.d(path);
			if (path[0] == '~') {
				string result = MapServerPath(path);
				if (result != null) {
					path = result;
				}
			}
			return path;
		}

		/// <summary>
		/// Location property passed through BQ, with "" in place of null.
		/// </summary>
		public string tx() {
			string location = GetConnectionProperty("Location");
			location = BQ(location);
			string result = location == null ? "" : location;
			return result;
		}

		/// <summary>
		/// Data location. Under multiple schemas, or when the default schema is null or crd.P
		/// matches it to the fixed schema literal, this is Location itself. Otherwise the schema
		/// name is joined to Location through po.c.
		/// </summary>
		internal string tC() {
			if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas)) {
				return this.tx();
			} else {
				string defaultSchema = GetSchemaName();
				if (defaultSchema == null || crd.P(defaultSchema, "Salesforce")) {
					return this.tx();
				} else {
					return po.c(this.tx(), defaultSchema);
				}
			}
		}

		/// <summary>
		/// Non-empty only under AllowMultipleSchemas, where it reads schema and falls back to
		/// profile. Otherwise it returns "", which makes GetSchemaName consult the schema property.
		/// </summary>
		internal string tK() {
			String schema;
			if (Jce.bsz.GetConfigAsBoolean(DbOptions.AllowMultipleSchemas)) {
				schema = GetConnectionProperty("schema");
				if (schema == null || schema.Length <= 0) {
					schema = GetConnectionProperty("profile");
				}
			} else {
				schema = "";
			}
			return schema;
		}

		internal string tj() {
			string s = GetConnectionProperty("Logfile");
			s = BQ(s);
			string result = s == null ? "" : s;
			return result;
		}

		/// <summary>
		/// Verbosity, defaulting to 1 when the property is absent or empty or when po.ee throws mw;
		/// e.g. "3" gives 3.
		/// </summary>
		internal int tI() {
			int i = 1;
			try {
				String verbosityString = GetConnectionProperty("Verbosity");
				if (verbosityString != null && !verbosityString.Equals("")) {
					i = po.ee(GetConnectionProperty("Verbosity"), 1);
				}
			} catch (mw) {
				i = 1;
			}
			return i;
		}

		internal bool tu() {
			return this.b("UpperCaseIdentifiers", false);
		}

		/// <summary>
		/// Reads defaultcolumnsize, using "2000" when unset or empty, and converts it through
		/// QQ.an.
		/// </summary>
		internal int tm() {
			string columnSize = GetConnectionProperty("defaultcolumnsize");
			if (columnSize == null || columnSize.Length <= 0) {
				columnSize = "2000";
			}
			return QQ.an(columnSize);
		}

		/// <summary>
		/// Expands three properties holding embedded settings text, in the order other,
		/// applicationsettings, profilesettings, writing each parsed pair through r. The values are
		/// cast to string, so a non-string value there throws.
		/// </summary>
		internal void tD() {
			if (connectionProperties.ContainsKey("other")) {
				w((string)connectionProperties.U("other"));
			}
			if (connectionProperties.ContainsKey("applicationsettings")) {
				w((string)connectionProperties.U("applicationsettings"));
			}
			if (connectionProperties.ContainsKey("profilesettings")) {
				w((string)connectionProperties.U("profilesettings"));
			}
		}

		/// <summary>
		/// Parses text with QQ.P and writes each key/value through r, so catalog/schema mirroring
		/// and key normalization apply.
		/// </summary>
		internal void w(string text) {
			crt parsed = QQ.P(text);
			crQ iter = parsed.t();
			while (iter.FF()) {
				string key = (string)iter.FW();
				this.r(key, (string)parsed.t(key));
			}
		}

		internal string tR() {
			return eventSinkId;
		}

		public string c(bool cacheKeyOnly) {
			string result = h(cacheKeyOnly, false);
			return result;
		}

		/// <summary>
		/// Serializes properties as key="value" pairs sorted by key and joined by ';'. Inner quotes
		/// are doubled, so a"b becomes "a""b". Non-string values and connectionobject are skipped;
		/// with cacheKeyOnly, so are keys starting with "_" and keys IsCacheKeyProperty rejects.
		/// With maskSecrets, cacheconnection goes through po.ay and every other value through po.U.
		/// </summary>
		public string h(bool cacheKeyOnly, bool maskSecrets) {
			crZ result = new crZ();
			crp tempRows = new crp();
			crQ iterResults = connectionProperties.M();
			while (iterResults.FF()) {
				string key = (string)iterResults.FW();
				tempRows.Add(key);
			}
			tempRows.Sort();
			for (int index = 0; index < tempRows.t(); index++) {
				string key = (string)tempRows.g(index);
				object tempObj = connectionProperties.U(key);
				if (!(tempObj is string)) {
					continue;
				}
				string tempValue = (string)tempObj;
				if (key.Equals("connectionobject")) {
					continue;
				} else if (cacheKeyOnly && key.StartsWith("_")) {
					continue;
				} else if (cacheKeyOnly && !IsCacheKeyProperty(key)) {
					continue;
				} else {
					if (maskSecrets) {
						if (key.ToLower().Equals("cacheconnection")) {
							tempValue = po.ay(tempValue, false);
						} else {
							tempValue = po.U(key, tempValue, JNG.o());
						}
					}
					tempValue = "\"" + tempValue.Replace("\"", "\"\"") + "\"";
					if (result.J() > 0) {
						result.FV(";");
					}
					result.FV(po.am("{0}={1}", new string[] { key, tempValue }));
				}
			}
			return result.ToString();
		}

		public string tE() {
			return metadataCache.l();
		}

		/// <summary>
		/// Single-table lookup returning one TableInfo, optionally searching views too. A name
		/// found among both tables and views throws. The cache is tried first; a miss falls back to
		/// QueryTables/QueryViews, whose unfiltered results are cached, with hidden entries removed
		/// unless includeHidden.
		/// </summary>
		internal TableInfo q(string catalogName, string schemaName, string tableName, bool includeViews, bool includeHidden) {
			bool cacheHit = false;
			br tables = new br();
			br views = new br();
			if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
				cacheHit = true;
				metadataCache.q();
				string catalog = null;
				string schema = null;
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) {
					catalog = catalogName;
				} else {
					catalog = GetCatalogName();
				}
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) {
					schema = schemaName;
				} else {
					schema = GetSchemaName();
				}
				SchemaInfo si = new SchemaInfo(catalog, schema, null);
				TableInfo[] cachedTables = metadataCache.J(si, tableName, Gp.j);
				if (cachedTables != null) {
					if (!includeHidden) {
						ccY<TableInfo> visibleTables = new ccY<TableInfo>();
						for (int x = 0; x < cachedTables.Length; x++) {
							if (cachedTables[x].GetIsHidden()) {
								continue;
							}
							visibleTables.Add(cachedTables[x]);
						}
						tables = new br(visibleTables.c());
					} else {
						tables = new br(cachedTables);
					}
				} else if (!tables.e(tableName)) {
					cacheHit = false;
				}
				if (includeViews) {
					TableInfo[] cachedViews = metadataCache.J(si, tableName, Gp.k);
					if (cachedViews != null) {
						if (!includeHidden) {
							ccY<TableInfo> visibleTables = new ccY<TableInfo>();
							for (int x = 0; x < cachedViews.Length; x++) {
								if (cachedViews[x].GetIsHidden()) {
									continue;
								}
								visibleTables.Add(cachedViews[x]);
							}
							views = new br(visibleTables.c());
						} else {
							views = new br(cachedViews);
						}
					} else {
						// When views are not cached but the cached table list already holds the
						// name, the table is returned without querying views.
						if (tables.e(tableName)) {
							TableInfo add = tables.l(tableName);
							return add;
						}
						cacheHit = false;
					}
				}
				if (tables.e(tableName) && views.e(tableName)) {
					throw SS.r("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { tableName });
				}
				if (tables.e(tableName)) {
					TableInfo add = tables.l(tableName);
					return add;
				} else if (views.e(tableName)) {
					TableInfo add = views.l(tableName);
					return add;
				}
			}
			// cacheHit stays true only when the cache path ran and no miss cleared it; when
			// caching is off it stays false and the data access is queried.
			if (!cacheHit) {
				try {
					TableInfo[] fetchedTables = QueryTables(catalogName, schemaName, tableName);
					if (!includeHidden) {
						ccY<TableInfo> visibleTables = new ccY<TableInfo>();
						for (int x = 0; x < fetchedTables.Length; x++) {
							if (fetchedTables[x].GetIsHidden()) {
								continue;
							}
							visibleTables.Add(fetchedTables[x]);
						}
						tables = new br(visibleTables.c());
					} else {
						tables = new br(fetchedTables);
					}
					TableInfo[] fetchedViews = null;
					if (includeViews) {
						fetchedViews = QueryViews(catalogName, schemaName, tableName);
						if (!includeHidden) {
							ccY<TableInfo> visibleViews = new ccY<TableInfo>();
							for (int x = 0; x < fetchedViews.Length; x++) {
								if (fetchedViews[x].GetIsHidden()) {
									continue;
								}
								visibleViews.Add(fetchedViews[x]);
							}
							views = new br(visibleViews.c());
						} else {
							views = new br(fetchedViews);
						}
					}
					if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
						metadataCache.Q(catalogName, schemaName, tableName, fetchedTables, Gp.j);
						if (includeViews) {
							metadataCache.Q(catalogName, schemaName, tableName, fetchedViews, Gp.k);
						}
					}
				} catch(Exception e) {
					throw new mw("ConnectionException", cko.J(e));
				}
			}

			if (tables.e(tableName) && views.e(tableName)) {
				throw SS.r("ListTables", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[] { tableName });
			}
			// The table wins when present; otherwise the result is whatever views.l yields for the
			// name.
			if (tables.e(tableName)) {
				TableInfo add = tables.l(tableName);
				return add;
			} else {
				TableInfo add = views.l(tableName);
				return add;
			}
		}

		/// <summary>
		/// Listing for one kind (Gp.j tables, Gp.k views). The cache comes first. On a miss, the
		/// data access is queried once per schema from ResolveSchemas, and the concatenation is
		/// cached before filtering. Cached arrays skip the hidden and name filter. Sorting depends
		/// on the SortTables config.
		/// </summary>
		internal br M(string catalogName, string schemaName, string tableName, Gp tableType, bool includeHidden) {
			TableInfo[] array = null;
			if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
				metadataCache.q();
				string catalog = null;
				string schema = null;
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) {
					catalog = catalogName;
				} else {
					catalog = GetCatalogName();
				}
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) {
					schema = schemaName;
				} else {
					schema = GetSchemaName();
				}
				array = metadataCache.J(new SchemaInfo(catalog, schema, null), tableName, tableType);
			}
			if (array == null) {
				ccY<SchemaInfo> schemaList = ResolveSchemas(catalogName, schemaName);
				br addList = new br();
				try {
					crG<SchemaInfo> gs = schemaList.A();
					try {
						while (gs.MoveNext()) {
							SchemaInfo schemaInfo = gs.get_Current();
							if (tableType == Gp.k) {
								addList.s(new br(QueryViews(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), tableName)));
							} else {
								addList.s(new br(QueryTables(schemaInfo.GetCatalogName(), schemaInfo.GetSchemaName(), tableName)));
							}
						}
					} finally {
						if (gs != null) {
							((IDisposable)gs).Dispose();
						}
					}
					array = addList.f();
				} catch(Exception e) {
					throw new mw("ConnectionException", cko.J(e));
				}
				if (this.b("cachemetadatatable", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataTables, true))) {
					metadataCache.Q(catalogName, schemaName, tableName, array, tableType);
				}
				// The filter is skipped only when hidden tables are wanted and no name is given,
				// since nothing would be removed. Otherwise it drops hidden entries (unless
				// includeHidden) and keeps names that crd.P matches to tableName.
				if (!(includeHidden && tableName == null)) {
					ccY<TableInfo> filtered = new ccY<TableInfo>();
					foreach (TableInfo tableInfo in array) {
						if (!includeHidden && tableInfo.GetIsHidden()) {
							continue;
						}
						if (!(tableName == null || crd.P(tableName, tableInfo.GetTableName()))) {
							continue;
						}
						filtered.Add(tableInfo);
					}
					array = filtered.r(typeof (TableInfo));
				}
			}
			br sorted = new br(array);
			if (Jce.bsz.GetConfigAsBoolean(DbOptions.SortTables, true)) {
				sorted.s();
			}
			return sorted;
		}

		/// <summary>
		/// keepAll together with includePseudo returns every column. Otherwise hidden columns are
		/// dropped, and so are columns whose IsPseudoColumn extra info po.em reads as true, unless
		/// includePseudo is set.
		/// </summary>
		internal Sc J(string catalogName, string schemaName, string tableName, bool keepAll, bool includePseudo) {
			ColumnInfo[] columns;
			try {
				columns = GetColumns(catalogName, schemaName, tableName);
				if (!(keepAll && includePseudo)) {
					ccY<ColumnInfo> visibleColumns = new ccY<ColumnInfo>();
					foreach (ColumnInfo pci in columns) {
						if ((includePseudo
							|| !po.em(pci.GetExtraInfo("IsPseudoColumn"), false))
							&& !pci.GetIsHidden()) {
							visibleColumns.Add(pci);
						}
					}
					columns = visibleColumns.r(typeof(ColumnInfo));
				}
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
			return new Sc(columns);
		}

		/// <summary>
		/// Procedure listing. With a name, only procedures that crd.P matches to it are kept; a
		/// null name keeps them all. Sorting follows SortProcedures, and the log line is written at
		/// level 3 only when log is true.
		/// </summary>
		internal bx U(string catalogName, string schemaName, string procedureName, bool log) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executing procedure schema query: [{0}],", new object[] { procedureName }));
			if (log) {
				this.Kp(logEntry.ToString(), 3);
			}
			SpInfo[] temp;
			try {
				temp = QueryProcedures(catalogName, schemaName, procedureName);
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
			if (temp != null && procedureName != null) {
				ccY<SpInfo> procedureList = new ccY<SpInfo>();
				foreach (SpInfo prInfo in temp) {
					if (procedureName != null && !crd.P(procedureName, prInfo.GetProcedureName())) {
						continue;
					}
					procedureList.Add(prInfo);
				}
				temp = procedureList.r(typeof (SpInfo));
			}
			bx result = new bx(temp);
			if (Jce.bsz.GetConfigAsBoolean(DbOptions.SortProcedures, true)) {
				result.s();
			}
			return result;
		}

		internal bv B(string catalogName, string schemaName, string procedureName, bool log) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executed procedure parameters schema query: [{0}].", new object[] { procedureName }));
			try {
				SpParameterInfo[] pps = GetProcedureParameters(catalogName, schemaName, procedureName);
				return new bv(pps);
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
		}

		/// <summary>
		/// Splits a LIKE-style pattern. V is 0 for null or "%" (no filter), 4 for %x%, 2 for x%, 3
		/// for %x and 1 for a literal; only a literal also goes to w, the exact name callers pass
		/// to the query. y holds the pattern after the crd step and po.ec. E.g. "%acc%" gives V 4
		/// and w null; "Acc" gives V 1 and w "Acc".
		/// </summary>
		internal sealed class BD {
			public int V;
			public string w = null;
			public string y;
			public BD(string pattern) {
				if (pattern == null) {
					V = 0;
				} else if (pattern.Equals("%")) {
					V = 0;
				} else if (pattern.StartsWith("%") && pattern.EndsWith("%")) {
					V = 4;
					pattern = crd.l(pattern, 1, pattern.Length - 1);
				} else if (pattern.EndsWith("%")) {
					V = 2;
					pattern = crd.l(pattern, 0, pattern.Length - 1);
				} else if (pattern.StartsWith("%")) {
					V = 3;
					pattern = crd.J(pattern, 1);
				} else {
					V = 1;
					w = pattern;
				}

				if (pattern != null) {
					pattern = po.ec(pattern);
				}
				y = pattern;
			}
		}

		/// <summary>
		/// DbOption is built once from Jce.bsz and kept until tZ clears it; Initialize needs it
		/// before LoadDynamicPropertyDefaults reads it.
		/// </summary>
		protected internal virtual DbOption tn() {
			if (dbOption == null) {
				dbOption = Jce.bsz.Build();
			}
			return dbOption;
		}

		//---------------------------------------------------------------------------------

		internal void tZ() {
			rH metaData = P();
			if (metaData != null) {
				metaData.k();
			}
			metadataCache.e();
			if (cacheFactory != null) {
				cacheFactory.o();
			}
			YN.d(this);
			connectionProperties = new cJJ<string, object>();
			isOpen = false;
			this.dataAccessInstance = null;
			primaryConverter = null;
			secondaryConverter = null;
			dbOption = null;
			cacheFactory = null;
		}

		internal void y(rH metadata) {
			connectionMetadata = metadata;
		}

		/// <summary>
		/// When Location is set and po.d rejects its po.ev form, the open fails; the message shows
		/// Location as it was given.
		/// </summary>
		internal void lS() {
			string location = this.tx();
			if (!po.eX(location)) {
				string canonical = po.ev(location);
				if (!po.d(canonical)) {
					throw SS.r("ConnectionException", "The file or the folder provided in the connection string does not exist. Location: {0}", new object[] { location });
				}
			}
		}

		/// <summary>
		/// The order matters. Embedded settings are expanded first so later steps see them, and the
		/// location is checked before anything connects. DbOption exists before
		/// LoadDynamicPropertyDefaults reads it, and data access connects before
		/// ApplyDefaultCatalogAndSchema queries metadata. isOpen is set last, so the catalog/schema
		/// fallbacks stay active throughout.
		/// </summary>
		private void Initialize() {
			tD();

			settings.d(GetCurrentCulture());
			settings.l(GetConfiguredCulture());

			lS();

			dbOption = tn();
			LoadRuntimeSettings();
			LoadDynamicPropertyDefaults();
			metadataCache.i();
			metadataCache.q(true);
			ApplyValueModes();
			InitializeLogger();
			ConnectDataAccess();
			ApplyDefaultCatalogAndSchema();
			metadataCache.d();
			ApplyCustomFunctionSetting();
			isOpen = true;
		}

		/// <summary>
		/// Closes and then passes the connection to vG.q.ReleaseConn when that is set. If f throws,
		/// the release is skipped; a failure in the release itself is wrapped as a CoreException
		/// mw.
		/// </summary>
		public void XG() {
			f();
			this.isOpen = false;
			try {
				if (vG.q != null) {
					vG.q.ReleaseConn(this);
				}
			} catch (Exception e) {
				throw new mw("CoreException", po.mr(e));
			}
		}

		/// <summary>
		/// Stores a property under its normalized key: po.eI first, then all whitespace removed. A
		/// key matching the configured catalog or schema property name is also stored as catalog or
		/// schema. uid and pwd are mirrored to user and password by comparing the raw name exactly.
		/// A null value stores nothing, but metadataCache.q(false) runs either way.
		/// </summary>
		public void r(string name, object value) {
			string key = po.eI(name);
			key = po.I(key, "\\s+", "");
			if (this.connectionProperties == null)
				this.connectionProperties = new cJJ<string, object>();
			if (value != null) {
				String catProp = Jce.bsz.GetConfigAsString(DbOptions.CatalogProperty);
				String schemaProp = Jce.bsz.GetConfigAsString(DbOptions.SchemaProperty);
				if (!po.eX(catProp) && po.ey(key, catProp)) {
					this.connectionProperties.P("catalog", value);
				} else if (!po.eX(schemaProp) && po.ey(key, schemaProp)) {
					this.connectionProperties.P("schema", value);
				}
				this.connectionProperties.P(key, value);
				if (name.Equals("uid")) {
					this.connectionProperties.P("user", value);
				}
				if (name.Equals("pwd")) {
					this.connectionProperties.P("password", value);
				}
			}
			metadataCache.q(false);
		}

		/// <summary>
		/// Only literal components (BD mode 1) narrow the query itself. Wildcard components are
		/// applied afterwards through list.f with their mode and text; e.g. table "Acc%" fetches
		/// all tables, then mode 2 filters them on TableName.
		/// </summary>
		private br ListTablesFiltered(string catalogName, string schemaName, string tableName, Gp tableType, bool includeHidden) {
			vw.BD catalogPattern = new vw.BD(catalogName);
			vw.BD schemaPattern = new vw.BD(schemaName);
			vw.BD tablePattern = new vw.BD(tableName);
			br list = M(catalogPattern.w, schemaPattern.w, tablePattern.w, tableType, includeHidden);
			if (catalogPattern.V != 0) {
				list.f(catalogPattern.V, catalogPattern.y, "CatalogName");
			}
			if (schemaPattern.V != 0) {
				list.f(schemaPattern.V, schemaPattern.y, "SchemaName");
			}
			if (tablePattern.V != 0) {
				list.f(tablePattern.V, tablePattern.y, "TableName");
			}
			return list;
		}

		/// <summary>
		/// In single-catalog mode with no catalog property, the first catalog from g() is stored as
		/// catalog. Likewise, in single-schema mode the first schema from J is stored as schema.
		/// Both go through r, which has no open-state check.
		/// </summary>
		private void ApplyDefaultCatalogAndSchema() {
			if (this.GetConnectionProperty("catalog") == null && !Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) {
				string[] catalogs = g();
				if (catalogs != null && catalogs.Length > 0) {
					this.r("catalog", catalogs[0]);
				}
			}
			if (this.GetConnectionProperty("schema") == null && !Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) {
				SchemaInfo[] schemas = this.J(this.GetCatalogName());
				if (schemas != null && schemas.Length > 0) {
					this.r("schema", schemas[0].GetSchemaName());
				}
			}
		}


		private void InitializeLogger() {
			try {
				connectionLogger = null;
				string logFile = this.ResolveLogFilePath();
				int verbosity = this.tI();
				if (po.eX(logFile) && logSink != null) {
					logFile = "SINKEVENT://" + this.tR();
				}
				if (logFile != null && logFile.Length > 0) {
					if (logSink != null) {
						this.r("logfile", logFile);
						int sinkVerbosity = po.ee(GetConnectionProperty("Verbosity"), 3);
						if (sinkVerbosity < 3) {
							sinkVerbosity = 3;
						}
						this.r("verbosity", po.ek(sinkVerbosity));
					}
					Jd logTarget = Jd.t(logFile, verbosity, this.GetMaxLogFileSize());
					if (logSink != null) {
						logTarget.b(logSink);
					}
					string target = logTarget.U();
					connectionLogger = new SQ(target, verbosity);
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// A relative Logfile is joined to the base directory through po.c; a rooted one is used as
		/// given.
		/// </summary>
		private string ResolveLogFilePath() {
			string logFile = this.tj();
			if (logFile != null && logFile.Length > 0) {
				string baseDirectory = this.GetBaseDirectory();
				if (!Path.IsPathRooted(logFile)) {
					logFile = po.c(baseDirectory, logFile);
				}
			}
			return logFile;
		}

		private string GetBaseDirectory() {
			string location = this.tx();
			if (location != null) {
				return location;
			}
			return Directory.GetCurrentDirectory();
		}

		private System.Globalization.CultureInfo GetCurrentCulture() {
			string str = "Current";

			System.Globalization.CultureInfo cultureVar = St.tI(str);

			return cultureVar;
		}

		/// <summary>
		/// The culture property wins; when po.eX is true for it, the CultureName config is used.
		/// </summary>
		private System.Globalization.CultureInfo GetConfiguredCulture() {
			string cultureName = this.GetConnectionProperty("culture");
			if (po.eX(cultureName)) {
				cultureName = Jce.bsz.GetConfigAsString(DbOptions.CultureName);
			}
			return St.tO(cultureName);
		}

		private string GetMaxLogFileSize() {
			string maxSize = GetConnectionProperty("maxlogfilesize");
			return maxSize;
		}

		/// <summary>
		/// runtimesettings names a file. When crm's U() check fails, the open fails. The loops
		/// locate the first and last non-whitespace characters, which bound the crd.l call.
		/// Newlines then become ';', so lines a=1 and b=2 parse as "a=1;b=2", and each pair goes
		/// through r.
		/// </summary>
		private void LoadRuntimeSettings() {
			string str = (string)this.connectionProperties.U("runtimesettings");
			if (str == null || str.Length <= 0)
				return;
			crm cr = new crm(str);
			if (!cr.U()) {
				throw SS.r("ConnectionException", "Loading runtime settings failed. The file specified does not exist. File: {0}.", new object[] { str });
			}
			String content = po.h(str);
			int index = 0;
			for (index = 0; index < content.Length; index++) {
				if (char.IsWhiteSpace(content[index])) {
					continue;
				}
				break;
			}
			int end;
			for (end = content.Length - 1; end > index; end--) {
				if (char.IsWhiteSpace(content[end])) {
					continue;
				}
				break;
			}
			content = crd.l(content, index, end + 1).Replace("\r\n", "\n").Replace("\n", ";");
			crt parsed = QQ.P(content);
			crQ iter = parsed.t();
			while (iter.FF()) {
				string key = (string)iter.FW();
				this.r(key, (string)parsed.t(key));
			}
		}

		/// <summary>
		/// Runs only when the DbOption declares dynamic properties. Each entry from lH names a
		/// property, lower-cased with whitespace removed. A property not yet present gets its
		/// info:default, or "", stored directly, bypassing r's catalog/schema mirroring.
		/// </summary>
		private void LoadDynamicPropertyDefaults() {
			if (!this.dbOption.GetHasDynamicProperty()) {
				return;
			}
			ccY<cSp> results = this.lH();
			crG<cSp> gt = results.A();
			while (gt.MoveNext()) {
				cSp drive = gt.get_Current();
				string key = drive.FO("info:name");
				if (key != null) {
					key = po.I(key.ToLower(), "\\s+", "");
					if (!connectionProperties.ContainsKey(key)) {
						string defaultValue = drive.FO("info:default");
						connectionProperties.P(key, defaultValue == null ? "" : defaultValue);
					}
				}
			}
		}

		/// <summary>
		/// Loads the sys_connect.rsd entries through bc. An mw during loading yields an empty list,
		/// and entries whose info:type po.ey matches SUMMARY are left out.
		/// </summary>
		internal ccY<cSp> lH() {
			ccY<cSp> result = null;
			try {
				bc table = new bc(null);
				table.SetConnection(this);
				result = table.s("sys_connect.rsd", true);
			} catch (mw) {
			}
			ccY<cSp> result2 = new ccY<cSp>();
			if (result != null) {
				crG<cSp> gu = result.A();
				while (gu.MoveNext()) {
					cSp drive = gu.get_Current();
					string temp = drive.FO("info:type");
					if (!po.ey("SUMMARY", temp)) {
						result2.Add(drive);
					}
				}
			}
			return result2;
		}

		/// <summary>
		/// Creates the data access through tv when none exists yet and connects it. Unlike tf,
		/// failures here are not swallowed: they are logged at level 0 and rethrown as mw with an
		/// empty code, which aborts Initialize.
		/// </summary>
		private void ConnectDataAccess() {
			crZ message = new crZ();
			message.FV("Executed connect: ");
			long start = crc.w();
			try {
				if (dataAccessInstance == null) {
					dataAccessInstance = this.tv();
				}
				dataAccessInstance.Connect();
			} catch(Exception e) {
				message.FV(" Error: " + po.mr(e));
				Kp(message.ToString(), 0);
				throw new mw("", cko.J(e));
			}
			long end = crc.w();
			message.FV("Success: (" + (end - start) + " ms)");
			Kp(message.ToString(), 4);
		}

		/// <summary>
		/// Errors are logged at level 0 and swallowed, so f still goes on to tZ and the connection
		/// state is reset.
		/// </summary>
		private void DisconnectDataAccess() {
			crZ message = new crZ();
			message.FV("Executed sys_disconnect: ");
			long start = crc.w();
			IDataAccess dataAccess;
			try {
				dataAccess = tf();
				dataAccess.Disconnect();
			} catch (Exception e) {
				message.FV(" Error: " + po.mr(e));
				Kp(message.ToString(), 0);
				return;
			}
			long end = crc.w();
			message.FV("Success: (" + (end - start) + " ms)");
			Kp(message.ToString(), 4);
		}

		/// <summary>
		/// The counter is static, so the increment runs under the shared lock m to keep ids unique
		/// across threads.
		/// </summary>
		internal static string lj() {
			string r = "";
			lock (m) {
				r = "".ToString() + connectionCounter++;
			}
			return r;
		}

		/// <summary>
		/// Upper-cases only when UpperCaseIdentifiers is on and po.eX is false for the identifier,
		/// e.g. "acct" becomes "ACCT"; otherwise the value returns as given.
		/// </summary>
		private string ApplyIdentifierCase(string identifier) {
			String result = identifier;
			if (tu() && !po.eX(identifier)) {
				result = identifier.ToUpper();
			}
			return result;
		}

		/// <summary>
		/// Custom functions are allowed only when allowcustomfunctions is true; the default is
		/// false.
		/// </summary>
		private void ApplyCustomFunctionSetting() {
			this.functionResolver.b(this.b("allowcustomfunctions", false));
		}

		/// <summary>
		/// Raw keys are read and their values cast to string before wa.k and wa.q convert them; a
		/// missing key keeps the field's default.
		/// </summary>
		private void ApplyValueModes() {
			if (this.connectionProperties.ContainsKey("emptyvaluemode")) {
				this.aoo = (wa.k((string)this.connectionProperties.U("emptyvaluemode")));
			}
			if (this.connectionProperties.ContainsKey("nullvaluemode")) {
				this.aop = (wa.q((string)this.connectionProperties.U("nullvaluemode")));
			}
		}

		/// <summary>
		/// With CacheKeyProperties configured, a key counts when its lower-cased name appears in
		/// that configured string. Without it, every key counts except schemacacheduration and
		/// other.
		/// </summary>
		private bool IsCacheKeyProperty(string name) {
			bool isKey = false;
			string cacheKeyProperties = Jce.bsz.GetConfigAsString(DbOptions.CacheKeyProperties);
			if (!po.eX(cacheKeyProperties)) {
				if (cacheKeyProperties.IndexOf(name.ToLower()) != -1) {
					isKey = true;
				}
			} else {
				if (!(name.ToLower().Equals("schemacacheduration") || name.ToLower().Equals("other"))) {
					isKey = true;
				}
			}
			return isKey;
		}

		/// <summary>
		/// Concatenates the columns of every collected table in map order. A name/alias pair that
		/// Sc.A already finds throws cko with "Duplicate column name".
		/// </summary>
		private Sc MergeColumns(cJJ<string, Sc> columnsByTable) {
			Sc curKeyValue = new Sc();
			crQ iter = columnsByTable.M();
			while (iter.FF()){
				string tKey = iter.FW().ToString();
				Sc curColumns = columnsByTable.U(tKey);
				for (int curIndex = 0; curIndex < curColumns.M(); curIndex++) {
					ColumnInfo ctsCol = curColumns.d(curIndex);
					if (!curKeyValue.A(ctsCol.GetColumnName(), ctsCol.GetColumnAlias())) {
						curKeyValue.f(ctsCol);
					} else {
						throw new cko("Duplicate column name '" + ctsCol.GetColumnName() + "'");
					}
				}
			}
			return curKeyValue;
		}

		/// <summary>
		/// Resolves a select list to ColumnInfo. An unqualified wildcard takes the statement
		/// table's columns, or all collected tables merged when that table is absent. A qualified
		/// wildcard takes its table. Named columns are looked up in the statement table, or, when
		/// qualified, through GetResolvedTableName and GetResolvedColumn. Unmatched columns are
		/// dropped, and a wildcard replaces select instead of appending.
		/// </summary>
		private Sc ResolveSelectColumns(SqlStatement statement, cJJ<string, Sc> columnsByTable) {
			Sc select = new Sc();
			SqlCollection<SqlColumn> selectCols = statement.GetColumns();
			foreach (SqlColumn column in selectCols) {
				if (column is SqlWildcardColumn) {
					SqlTable cteTable = column.GetTable();
					if (cteTable == null) {
						String tableName = statement.GetTableName();
						if (!columnsByTable.ContainsKey(tableName.ToLower())) {
							select = MergeColumns(columnsByTable);
						} else {
							select = columnsByTable.U(tableName.ToLower());
						}
					} else {
						if (columnsByTable.ContainsKey(cteTable.GetName().ToLower())) {
							select = columnsByTable.U(cteTable.GetName().ToLower());
						}
					}
				} else {
					SqlTable cteTable = column.GetTable();
					if (cteTable == null) {
						SqlTable statementTable = statement.GetTable();
						if (statementTable != null) {
							if (columnsByTable.ContainsKey(statementTable.GetName().ToLower())) {
								Sc tableColumns = columnsByTable.U(statementTable.GetName().ToLower());
								if (tableColumns.A(column.GetColumnName(), column.GetAlias())) {
									select.f(tableColumns.r(column.GetColumnName(), column.GetAlias()));
								}
							}
						}
					} else {
						String s = statement.GetResolvedTableName(cteTable.GetName());
						if (columnsByTable.ContainsKey(s.ToLower())) {
							Sc cteCols = columnsByTable.U(s.ToLower());
							if (cteCols.A(statement.GetResolvedColumn(s, column.GetColumnName()).GetColumnName(), column.GetAlias())) {
								select.f(cteCols.r(statement.GetResolvedColumn(s, column.GetColumnName()).GetColumnName(), column.GetAlias()));
							}
						}
					}
				}
			}
			return select;
		}

		/// <summary>
		/// CTEs come first: each is resolved recursively and stored under its lower-cased name, so
		/// later references find it. Then come join tables, FROM tables and the statement table.
		/// hasMultiple is set for more than one FROM table or any join, e.g. FROM a JOIN b marks
		/// both.
		/// </summary>
		private void CollectStatementColumns(SqlStatement stmt, cJJ<string, Sc> outCols) {
			if (stmt.GetWithClause() != null) {
				foreach (SqlTable cteTable in stmt.GetWithClause()) {
					if (cteTable.GetQuery() != null) {
						this.CollectStatementColumns(cteTable.GetQuery(), outCols);
						outCols.P(cteTable.GetValidName().ToLower(), this.ResolveSelectColumns(cteTable.GetQuery(), outCols));
					}
				}
			}
			bool hasMultiple = false;
			SqlCollection<SqlJoin> stmtJoins = null;
			SqlCollection<SqlTable> stmtTables = null;
			if (stmt is SqlQueryStatement) {
				stmtJoins = ((SqlQueryStatement)stmt).GetJoins();
				if (stmt is SqlSelectStatement)
					stmtTables = ((SqlSelectStatement)stmt).GetTables();
			}
			if ((stmtTables != null && stmtTables.Size() > 1) || (stmtJoins != null && stmtJoins.Size() > 0)) {
				hasMultiple = true;
			}
			if (stmtJoins != null) {
				foreach (SqlJoin join in stmtJoins) {
					if (join.GetTable() != null)
						this.CollectTableColumns(join.GetTable(), outCols, hasMultiple);
				}
			}
			if (stmtTables != null) {
				foreach (SqlTable stmtTable in stmtTables) {
					this.CollectTableColumns(stmtTable, outCols, hasMultiple);
				}
			}
			if (stmt.GetTable() != null) this.CollectTableColumns(stmt.GetTable(), outCols, hasMultiple);
		}

		/// <summary>
		/// Derived tables, joins and nested joins recurse. A plain named table (no table-valued
		/// function) fetches columns once per lower-cased name through f(..., true) and Sc.h with
		/// the PseudoColumns property. In multi-table statements those columns pass through
		/// ToJoinColumns.
		/// </summary>
		private void CollectTableColumns(SqlTable table, cJJ<string, Sc> outCols, bool multipleTables) {
			if (table.GetQuery() != null) {
				this.CollectStatementColumns(table.GetQuery(), outCols);
				outCols.P(table.GetValidName().ToLower(), this.ResolveSelectColumns(table.GetQuery(), outCols));
			}
			if (table.GetJoin() != null) {
				SqlTable joinedTable = table.GetJoin().GetTable();
				if (joinedTable != null) {
					this.CollectTableColumns(joinedTable, outCols, multipleTables);
				}
			}
			if (table.GetNestedJoin() != null) {
				SqlTable nestedTable = table.GetNestedJoin();
				if (nestedTable != null) {
					this.CollectTableColumns(nestedTable, outCols, multipleTables);
				}
			}
			if (table.GetTableValueFunction() == null) {
				if (!po.eX(table.GetName())) {
					string key = table.GetValidName().ToLower();
					if (!outCols.ContainsKey(key)) {
						string pseudoCols = GetConnectionProperty("PseudoColumns");
						Sc tableColumns = this.f(table.GetCatalog(), table.GetSchema(), table.GetName(), true).h(table.GetName(), false, pseudoCols);
						if (multipleTables) {
							tableColumns = ToJoinColumns(tableColumns);
						}
						outCols.P(key, tableColumns);
					}
				}
			}
		}

		/// <summary>
		/// The data access is wrapped twice: in rY under cachemetadata, and then in cy, which
		/// reconciles the result with the Tables property. Names are rewritten like the other
		/// metadata. The "Executing" line goes out at level 2 and the result at level 1.
		/// </summary>
		private TableInfo[] QueryTables(string catalogName, string schemaName, string tableName) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executed table schema query: Table: [{0}],", new object[] { tableName }));
			long timer = crc.w();
			try {
				Kp(Sw.w("Executing table schema query: [{0}].", new object[] { tableName }), 2);
				IDataAccess dataAccess = this.tf();
				if (this.b("cachemetadata", false)) {
					dataAccess = new rY(this, dataAccess);
				}
				dataAccess = new vw.cy(dataAccess, this);
				ccY<TableInfo> results = new ccY<TableInfo>();
				TableInfo[] result = dataAccess.GetTables(catalogName, schemaName, tableName);
				bool upperCase = this.tu();
				bool returnCatalog = this.b("ReturnCatalog", true);
				bool returnSchema = this.b("ReturnSchema", true);
				if (upperCase || !returnCatalog || !returnSchema) {
					foreach(TableInfo tableInfo in result) {
						string catalog = tableInfo.GetCatalogName();
						string schema = tableInfo.GetSchemaName();
						string name = tableInfo.GetTableName();
						if (!returnCatalog) {
							catalog = null;
						}
						if (!returnSchema) {
							schema = null;
						}
						if (upperCase) {
							catalog = ApplyIdentifierCase(catalog);
							schema = ApplyIdentifierCase(schema);
							name = ApplyIdentifierCase(name);
						}
						TableInfo newTable = new TableInfo(catalog, schema, name, tableInfo.GetTableType(), tableInfo.GetProperties(), tableInfo.GetRemark(), tableInfo.GetIsHidden(), tableInfo.GetExtraInfo());
						results.Add(newTable);
					}
					result = results.r(typeof(TableInfo));
				}

				long tempTimer = crc.w();
				logEntry.FV(" ").FV(Sw.w("Success: {0} results ({1} ms).", new object[] { result.Length, (tempTimer - timer) }));
				Kp(logEntry.ToString(), 1);
				return result;
			} catch (Exception e) {
				logEntry.FV(" ").FV(Sw.w("Error: {0}", new object[] { po.mr(e) }));
				Kp(logEntry.ToString(), 1);
				throw e;
			}
		}

		/// <summary>
		/// Same as QueryTables for views, with the Views property applied by cy and no level-2
		/// "Executing" line.
		/// </summary>
		private TableInfo[] QueryViews(string catalogName, string schemaName, string tableName) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executed table schema query: Table: [{0}],", new object[] { tableName }));
			long timer = crc.w();
			try {
				IDataAccess dataAccess = this.tf();
				if (this.b("cachemetadata", false)) {
					dataAccess = new rY(this, dataAccess);
				}
				dataAccess = new vw.cy(dataAccess, this);
				ccY<TableInfo> results = new ccY<TableInfo>();
				TableInfo[] result = null;
				result = dataAccess.GetViews(catalogName, schemaName, tableName);
				bool upperCase = this.tu();
				bool returnCatalog = this.b("ReturnCatalog", true);
				bool returnSchema = this.b("ReturnSchema", true);
				if (upperCase || !returnCatalog || !returnSchema) {
					foreach(TableInfo tableInfo in result) {
						string catalog = tableInfo.GetCatalogName();
						string schema = tableInfo.GetSchemaName();
						string name = tableInfo.GetTableName();
						if (!returnCatalog) {
							catalog = null;
						}
						if (!returnSchema) {
							schema = null;
						}
						if (upperCase) {
							catalog = ApplyIdentifierCase(catalog);
							schema = ApplyIdentifierCase(schema);
							name = ApplyIdentifierCase(name);
						}
						TableInfo newTable = new TableInfo(catalog, schema, name, tableInfo.GetTableType(), tableInfo.GetProperties(), tableInfo.GetRemark(), tableInfo.GetIsHidden(), tableInfo.GetExtraInfo());
						results.Add(newTable);
					}
					result = results.r(typeof(TableInfo));
				}

				long tempTimer = crc.w();
				logEntry.FV(" ").FV(Sw.w("Success: {0} results ({1} ms).", new object[] { result.Length, (tempTimer - timer) }));
				Kp(logEntry.ToString(), 1);
				return result;
			} catch (Exception e) {
				logEntry.FV(" ").FV(Sw.w("Error: {0}", new object[] { po.mr(e) }));
				Kp(logEntry.ToString(), 1);
				throw e;
			}
		}

		/// <summary>
		/// Procedure listing. It tries the cache first, keyed like the table lookups. Otherwise it
		/// fetches through the data access, wrapped in rY under cachemetadata, rewrites names, and
		/// caches with the raw arguments.
		/// </summary>
		private SpInfo[] QueryProcedures(string catalogName, string schemaName, string procedureName) {
			crZ logEntry = new crZ();
			logEntry.FV(Sw.w("Executed procedure schema query: [{0}],", new object[] { procedureName }));
			long timer = crc.w();
			try {
				IDataAccess dataAccess = this.tf();
				SpInfo[] result = null;
				if (this.b("cachemetadataprocedures", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataProcedures, true))) {
					metadataCache.q();
					string catalog = null;
					string schema = null;
					if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false)) {
						catalog = catalogName;
					} else {
						catalog = GetCatalogName();
					}
					if (Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false)) {
						schema = schemaName;
					} else {
						schema = GetSchemaName();
					}
					result = metadataCache.q(new SchemaInfo(catalog, schema, null), procedureName);
				}
				if (result == null) {
					if (this.b("cachemetadata", false)) {
						dataAccess = new rY(this, dataAccess);
					}
					ccY<SpInfo> results = new ccY<SpInfo>();
					result = dataAccess.GetProcedures(catalogName, schemaName, procedureName);
					bool upperCase = this.tu();
					bool returnCatalog = this.b("ReturnCatalog", true);
					bool returnSchema = this.b("ReturnSchema", true);
					if (upperCase || !returnCatalog || !returnSchema) {
						foreach(SpInfo spInfo in result) {
							string catalog = spInfo.GetCatalogName();
							string schema = spInfo.GetSchemaName();
							string name = spInfo.GetProcedureName();
							if (!returnCatalog) {
								catalog = null;
							}
							if (!returnSchema) {
								schema = null;
							}
							if (upperCase) {
								catalog = ApplyIdentifierCase(catalog);
								schema = ApplyIdentifierCase(schema);
								name = ApplyIdentifierCase(name);
							}
							SpInfo procedure = new SpInfo(catalog, schema, name, spInfo.GetProcedureType(), spInfo.GetDescription(), spInfo.GetExtraInfo());
							results.Add(procedure);
						}
						result = results.r(typeof(SpInfo));
					}
					if (this.b("cachemetadataprocedures", Jce.bsz.GetConfigAsBoolean(DbOptions.CacheMetadataProcedures, true))) {
						// Under caching, a null result is stored as an empty array, so the cache
						// holds an empty list rather than null.
						if (result == null) {
							result = new SpInfo[0];
						}
						metadataCache.I(catalogName, schemaName, procedureName, result);
					}
				}

				long tempTimer = crc.w();
				logEntry.FV(" ").FV(Sw.w("Success: {0} results ({1} ms).", new object[] { result.Length, (tempTimer - timer) }));
				Kp(logEntry.ToString(), 1);
				return result;
			} catch (Exception e) {
				logEntry.FV(" ").FV(Sw.w("Error: {0}", new object[] { po.mr(e) }));
				Kp(logEntry.ToString(), 1);
				throw e;
			}
		}

		/// <summary>
		/// Null parts are replaced with the connection defaults so that cache keys line up: (null,
		/// null, "Acct") becomes (GetCatalogName(), GetSchemaName(), "Acct").
		/// </summary>
		private SqlTable CreateSqlTable(string catalogName, string schemaName, string tableName) {
			string catalog = catalogName;
			if (catalog == null) {
				catalog = this.GetCatalogName();
			}
			string schema = schemaName;
			if (schema == null) {
				schema = this.GetSchemaName();
			}
			SqlTable sqlTable = new SqlTable(catalog, schema, tableName);
			return sqlTable;
		}

		/// <summary>
		/// Expands a catalog/schema request into the SchemaInfo entries to query. Under multiple
		/// catalogs or schemas, null parts first default to the catalog/schema properties and are
		/// then enumerated through g() and J(). E.g. with only multiple catalogs, a null catalog
		/// and g() returning A and B gives (A, schema) and (B, schema). Single mode returns one
		/// entry with the arguments as given.
		/// </summary>
		private ccY<SchemaInfo> ResolveSchemas(string catalogName, string schemaName) {
			string[] catalogs = null;
			ccY<SchemaInfo> result = new ccY<SchemaInfo>();
			bool multipleCatalogs = Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false);
			bool multipleSchemas = Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false);
			if (multipleCatalogs && catalogName == null && !po.eX(GetConnectionProperty("catalog"))) {
				catalogName = GetConnectionProperty("catalog");
			}
			if (multipleSchemas && schemaName == null && !po.eX(GetConnectionProperty("schema"))) {
				schemaName = GetConnectionProperty("schema");
			}
			try {
				if (multipleCatalogs && multipleSchemas) {
					catalogs = catalogName != null ? new string[] { catalogName } : this.g();
					if (catalogs != null && catalogs.Length > 0) {
						if (schemaName == null) {
							foreach (string catalog in catalogs) {
								SchemaInfo[] catalogSchemas = this.J(catalog);
								if (catalogSchemas != null) {
									foreach (SchemaInfo addSchema in catalogSchemas) {
										result.Add(addSchema);
									}
								}
							}
						} else {
							foreach (string catalog in catalogs) {
								result.Add(new SchemaInfo(catalog, schemaName, null));
							}
						}
					}
				} else if (multipleCatalogs || multipleSchemas) {
					if (multipleCatalogs && !multipleSchemas) {
						if (catalogName == null) {
							catalogs = this.g();
							for (int index = 0; catalogs != null && index < catalogs.Length; index++) {
								result.Add(new SchemaInfo(catalogs[index], schemaName, null));
							}
						} else {
							result.Add(new SchemaInfo(catalogName, schemaName, null));
						}
					}
					else if (!multipleCatalogs && multipleSchemas) {
						if (schemaName == null) {
							SchemaInfo[] allSchemas = this.J(null);
							if (allSchemas != null) {
								foreach (SchemaInfo addSchema in allSchemas) {
									result.Add(addSchema);
								}
							}
						} else {
							result.Add(new SchemaInfo(catalogName, schemaName, null));
						}
					}
				} else {
					result.Add(new SchemaInfo(catalogName, schemaName, null));
				}
			} catch (Exception e) {
				throw new mw("ConnectionException", cko.J(e));
			}
			return result;
		}

		/// <summary>
		/// Parses the unmasked property string c(false) through fH.f; any failure gives a default
		/// fH.
		/// </summary>
		public fH lK() {
			fH result;
			try {
				result = fH.f(this.c(false));
			} catch(Exception) {
				result = new fH();
			}
			return result;
		}

		/// <summary>
		/// Rebuilds each column with its ordinal equal to its position, the reference cleared,
		/// table and column aliases carried over, and a fixed set of boolean flags in place of the
		/// original ones.
		/// </summary>
		private static Sc ToJoinColumns(Sc source) {
			ccY<ColumnInfo> newColumns = new ccY<ColumnInfo>();
			if (source != null) {
				for (int index = 0; index < source.M(); index++) {
					ColumnInfo col = source.w(index);
					ColumnInfo newCol = new ColumnInfo(index, col.GetId(),
						col.GetCatalogName(), col.GetSchemaName(),
						col.GetTableName(), col.GetTableAlias(),
						col.GetColumnName(), col.GetColumnAlias(), col.GetDataType(),
					col.GetColumnSize(), col.GetPrecision(),  col.GetScale(), col.GetDataTypeName(),
					false, false, false,
					true, false, false, false,
					col.GetDescription(), null, col.GetExtraInfo());
					newColumns.Add(newCol);
				}
			}
			return new Sc(newColumns.c());
		}

		/// <summary>
		/// Keys are lower-cased. A null value removes any existing key instead of storing null,
		/// e.g. SetOption(o, "BooleanAsBit", null) drops "booleanasbit".
		/// </summary>
		private static void SetOption(crt options, string name, string value) {
			string key = name.ToLower();
			if (value == null) {
				if (options.ContainsKey(key)) {
					options.d(key);
					return;
				}
				return;
			}
			options.N(key, value);
		}

		/// <summary>
		/// Uses reflection throughout. It takes the last loaded assembly whose name starts with
		/// System.Web, builds the HttpContext type name from the runtime's major.minor version and
		/// that assembly's public key token in hex, reads Current.Server and calls MapPath. A bare
		/// file name goes under ~/app_data/, e.g. "log.txt" becomes "~/app_data/log.txt". No such
		/// assembly, no current context or any error gives null.
		/// </summary>
		private static string MapServerPath(string path) {
			try {
				System.Reflection.Assembly webAssembly = null;
				System.Reflection.Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for (int index = 0; index < assemblies.Length; index++) {
					if (assemblies[index].FullName.StartsWith("System.Web")) {
						webAssembly = assemblies[index];
					}
				}
				if (webAssembly == (Assembly)null) {
					return null;
				}
				byte[] publicKeyToken = webAssembly.GetName().GetPublicKeyToken();
				StringBuilder publicKeyStr = new StringBuilder();
				for (int index = 0; index < publicKeyToken.Length; index++) {
					publicKeyStr.Append(publicKeyToken[index].ToString("x2"));
				}
				String httpMapPath =
					"System.Web.HttpContext, System.Web, Version=" + Environment.Version.Major + "."
					+ Environment.Version.Minor + ".0.0, Culture=neutral, PublicKeyToken=" + publicKeyStr.ToString();
				Type t = Type.GetType(httpMapPath);
				if (t == (Type)null) {
					return path;
				}
				PropertyInfo pi = t.GetProperty("Current");
				Object temp = pi.GetValue(null, null);
				if (temp == null) {
					return null;
				}
				Type type1 = temp.GetType();
				if (type1 == (Type) null) {
					return null;
				}
				PropertyInfo pi2 = type1.GetProperty("Server");
				if (pi2 == (PropertyInfo) null) {
					return null;
				}
				Object temp2 = pi2.GetValue(temp, null);
				if (temp2 == null) {
					return null;
				}
				Type type2 = temp2.GetType();
				MethodInfo mi = type2.GetMethod("MapPath");
				if (!(path.Contains("/") || path.Contains("\\"))) {
					path = "~/app_data/" + path;
				}
				try {
					return mi.Invoke(temp2, new object[] { path }) as string;
				}
				catch (Exception e) {
					if (e.InnerException != (Exception) null) {
						throw e.InnerException;
					} else {
						throw e;
					}
				}
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Data access proxy that passes calls through to the wrapped instance, except table and
		/// view listings, which it reconciles with the owner's Tables and Views properties.
		/// </summary>
		internal sealed class cy : ProxyIDataAccess {
			private vw owner;

			public cy(IDataAccess inner, vw connection): base(inner) {
				this.owner = connection;
			}

			public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) {
				TableInfo[] result = g(catalogName, schemaName, tableName, Gp.j);
				return result;
			}

			public override TableInfo[] GetViews(string catalogName, string schemaName, string tableName) {
				TableInfo[] result = g(catalogName, schemaName, tableName, Gp.k);
				return result;
			}

			/// <summary>
			/// With Tables/Views unset, the inner listing returns as it is, with null as empty.
			/// Otherwise each comma entry is tokenized into catalog, schema and name parts, and it
			/// is requested when its catalog and schema parts are empty or match the connection's.
			/// "*" keeps the whole inner listing. E.g. Tables "Account,Contact" over an inner
			/// listing of Account and Lead gives the existing Account plus a new Contact.
			/// </summary>
			public TableInfo[] g(string catalogName, string schemaName, string tableName, Gp tableType) {
				br addList;
				if (tableType == Gp.j) {
					TableInfo[] defs = _next.GetTables(catalogName, schemaName, tableName);
					addList = new br((defs == null) ? (new TableInfo[0]) : (defs));
				} else {
					TableInfo[] defs = _next.GetViews(catalogName, schemaName, tableName);
					addList = new br((defs == null) ? (new TableInfo[0]) : (defs));
				}
				string configured;
				if (tableType == Gp.j) {
					configured = this.owner.GetConnectionProperty("Tables");
				} else {
					configured = this.owner.GetConnectionProperty("Views");
				}
				if (po.eX(configured)) {
					return addList.f();
				}
				bool multipleCatalogs = Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleCatalogs, false);
				bool multipleSchemas = Jce.bsz.GetConfigAsBoolean(DbOptions.SupportsMultipleSchemas, false);
				// In single catalog/schema mode the owner's names are used, upper-cased when
				// configured, so entries are compared against those rather than the arguments.
				string catalog = multipleCatalogs ? catalogName : this.owner.ApplyIdentifierCase(this.owner.GetCatalogName());
				string schema = multipleSchemas ? schemaName : this.owner.ApplyIdentifierCase(this.owner.GetSchemaName());
				String[] entries = po.Q(configured, true, ',', true, true);
				ccY<SqlTable> requested = new ccY<SqlTable>();
				bool includeAll = false;
				foreach (String entry in entries) {
					if (entry.Equals("*")) {
						includeAll = true;
					} else {
						SqlTokenizer tokenizer = new SqlTokenizer(entry);
						String[] parts = uc.e(tokenizer);
						if (po.eX(parts[0]) || po.ey(parts[0], catalog)) {
							if (po.eX(parts[1]) || po.ey(parts[1], schema)) {
								requested.Add(new SqlTable(catalog, schema, parts[2], parts[2]));
							}
						}
					}
				}
				br resultList = new br();
				if (includeAll) {
					resultList.s(addList);
				}
				crG<SqlTable> gv = requested.A();
				try {
					while (gv.MoveNext()) {
						SqlTable temp = gv.get_Current();
						String name = owner.ApplyIdentifierCase(temp.GetName());
						TableInfo entryInfo = null;
						// A requested name already in the inner listing reuses its TableInfo, or
						// is skipped when "*" has already added it. An unknown name gets a new
						// TABLE or VIEW entry that is not hidden.
						int index = addList.y(catalog, schema, name);
						if (index > -1) {
							TableInfo existing = addList.w(index);
							if (includeAll)
								continue;
							entryInfo = existing;
						}
						if (entryInfo == null) {
							if (tableType == Gp.j) {
								entryInfo = new TableInfo(catalog, schema, name, "TABLE", null, null, false, null);
							} else {
								entryInfo = new TableInfo(catalog, schema, name, "VIEW", null, null, false, null);
							}
						}
						resultList.f(entryInfo);
					}
				} finally {
					if (gv != null) {
						((IDisposable)gv).Dispose();
					}
				}
				return resultList.f();
			}
		}
	}

}
