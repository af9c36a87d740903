/*
 * Serves fixed provider metadata from static members: SQL operation names, comparison operators,
 * named setting values and a table of connection property descriptions. Most answers are literals
 * or shared static fields, built on first request where a cache field exists. The lookups for node
 * id, license status and license key pass through to LicenseNative and LicenseManager. Nothing
 * here needs a call order; the two cached members fill themselves on first use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace App.Markup
{
	/// <summary>
	/// Holds only static members, so every caller in the process shares the same cached values and
	/// public fields.
	/// </summary>
	internal sealed class ProviderSettings
	{
		/// <summary>
		/// Returns one comma-separated string of operation names, built on the first call and
		/// reused afterwards.
		/// </summary>
		public static string GetSqlOperationNames()
		{
			object obj = ProviderSettings.syncRoot;
			string result;
			// The lock on syncRoot lets only one thread test and fill the cache at a time, so
			// concurrent first callers see one stored string.
			lock (obj)
			{
				bool flag = ProviderSettings.cachedSqlOperationNames == null;
				if (flag)
				{
					// Every name, including the last, is followed by a comma, so splitting on
					// commas yields a final empty entry.
					ProviderSettings.cachedSqlOperationNames = "assignedid,limit,select,insert,update,delete,bulkinsert,bulkupdate,bulkdelete,";
				}
				result = ProviderSettings.cachedSqlOperationNames;
			}
			return result;
		}

		/// <summary>
		/// Builds the four ordering operators on first call and returns the cached array after
		/// that; unlike the operation names, this runs without the lock.
		/// </summary>
		public static string[] GetComparisonOperators()
		{
			bool flag = ProviderSettings.cachedComparisonOperators == null;
			if (flag)
			{
				// The array is cached and handed out directly, so a caller that writes into it
				// changes what later callers receive.
				ProviderSettings.cachedComparisonOperators = new List<string>
				{
					">",
					"<",
					">=",
					"<="
				}.ToArray();
			}
			return ProviderSettings.cachedComparisonOperators;
		}

		/// <summary>
		/// Gives a new zero-length array on each call rather than a shared instance.
		/// </summary>
		public static string[] CreateEmptyStringArray()
		{
			return new List<string>().ToArray();
		}

		/// <summary>
		/// Maps a setting name, matched case-insensitively through TextHelper2.EqualsIgnoreCase, to
		/// its value by testing names in a fixed order; an unknown name, for example "Foo", falls
		/// through every test and yields null.
		/// </summary>
		public static string GetSettingValue(string c)
		{
			string result;
			bool flag = TextHelper2.EqualsIgnoreCase("Product", c);
			if (flag)
			{
				result = ProviderSettings.ProductName;
			}
			else
			{
				flag = TextHelper2.EqualsIgnoreCase("Version", c);
				if (flag)
				{
					// This literal has the same text as the VersionString field; changing one does
					// not change the other.
					result = "19.0.7160.0";
				}
				else
				{
					flag = TextHelper2.EqualsIgnoreCase("Datasource", c);
					if (flag)
					{
						result = ProviderSettings.DataSourceName;
					}
					else
					{
						flag = TextHelper2.EqualsIgnoreCase("NodeId", c);
						if (flag)
						{
							// Node id, license status and license key are computed by the native
							// and license helpers on each request, not cached here.
							result = LicenseNative.GetNodeId();
						}
						else
						{
							flag = TextHelper2.EqualsIgnoreCase("HelpURL", c);
							if (flag)
							{
								result = "https://help.example/RXE/ado/default.htm";
							}
							else
							{
								flag = TextHelper2.EqualsIgnoreCase("License", c);
								if (flag)
								{
									result = LicenseManager.DescribeLicenseStatus();
								}
								else
								{
									flag = TextHelper2.EqualsIgnoreCase("Location", c);
									if (flag)
									{
										// Reports the file path of the assembly holding this code.
										result = Assembly.GetExecutingAssembly().Location;
									}
									else
									{
										flag = TextHelper2.EqualsIgnoreCase("Environment", c);
										if (flag)
										{
											// Reports the version of the runtime in use, not the
											// provider's own version.
											result = Environment.Version.ToString();
										}
										else
										{
											flag = TextHelper2.EqualsIgnoreCase("DataSyncVersion", c);
											if (flag)
											{
												result = "Starter";
											}
											else
											{
												flag = TextHelper2.EqualsIgnoreCase("DataSyncCategory", c);
												if (flag)
												{
													result = "Source";
												}
												else
												{
													flag = TextHelper2.EqualsIgnoreCase("AppCfg", c);
													if (flag)
													{
														// A recognised name whose value is an empty string,
														// which callers can tell apart from the null given
														// for unknown names.
														result = "";
													}
													else
													{
														flag = TextHelper2.EqualsIgnoreCase("DefaultLocation", c);
														if (flag)
														{
															// Returns the same unexpanded %APPDATA% path used as
															// the default for the Location property below.
															result = ProviderSettings.GetDefaultSchemaLocation();
														}
														else
														{
															flag = TextHelper2.EqualsIgnoreCase("SNO", c);
															if (flag)
															{
																// Any exception while reading the key is swallowed
																// and reported as null, the same result as an
																// unknown name.
																try
																{
																	result = LicenseManager.GetCachedLicenseKey();
																}
																catch (Exception)
																{
																	result = null;
																}
															}
															else
															{
																// Final fallback reached only when none of the
																// recognised names match.
																result = null;
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a fresh ConnectionPropertyList on each call from one flat string array rather
		/// than from per-property objects.
		/// </summary>
		public static ConnectionPropertyList GetConnectionPropertyMetadata()
		{
			// Entries come in blocks of ten per property: display name, description, type,
			// comma-separated allowed values, default, category, a flag, an empty field, another
			// flag, and the key with spaces removed. With 39 properties that is 390 strings, and
			// adding or removing a property must add or remove exactly ten, in this order, to keep
			// later blocks aligned. The first flag is "true" only for the file-location property.
			// Defaults such as "100MB" or "600" are stored as text even when numeric.
			return new ConnectionPropertyList(new List<string>
			{
				"Allow Formula",
				"Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.",
				"bool",
				"",
				"true",
				"Data",
				"false",
				"",
				"false",
				"AllowFormula",
				"Auto Cache",
				"Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .",
				"bool",
				"",
				"false",
				"Caching",
				"false",
				"",
				"false",
				"AutoCache",
				"Buffer Changes",
				"Indicates whether to hold changes to the data in memory until the connection is closed.",
				"bool",
				"",
				"true",
				"Connection",
				"false",
				"",
				"false",
				"BufferChanges",
				"Cache Connection",
				"The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.",
				"string",
				"",
				"",
				"Caching",
				"false",
				"",
				"false",
				"CacheConnection",
				"Cache Location",
				"Specifies the path to the cache when caching to a file.",
				"string",
				"",
				"%APPDATA%\\CData\\Excel Data Provider",
				"Caching",
				"false",
				"",
				"false",
				"CacheLocation",
				"Cache Metadata",
				"This property determines whether or not to cache the table metadata to a file store.",
				"bool",
				"",
				"false",
				"Caching",
				"false",
				"",
				"false",
				"CacheMetadata",
				"Cache Provider",
				"The name of the provider to be used to cache data.",
				"string",
				"",
				"",
				"Caching",
				"false",
				"",
				"false",
				"CacheProvider",
				"Cache Tolerance",
				"The tolerance for stale data in the cache specified in seconds when using AutoCache .",
				"string",
				"",
				"600",
				"Caching",
				"false",
				"",
				"false",
				"CacheTolerance",
				"Connection Life Time",
				"The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.",
				"string",
				"",
				"0",
				"",
				"false",
				"",
				"false",
				"ConnectionLifeTime",
				"Define Tables",
				"Map Excel ranges to table names.",
				"string",
				"",
				"",
				"Connection",
				"false",
				"",
				"false",
				"DefineTables",
				"Empty Value Mode",
				"Indicates whether to read the empty values as empty or as null.",
				"string",
				"ReadAsEmpty,ReadAsNull",
				"ReadAsEmpty",
				"Data",
				"false",
				"",
				"false",
				"EmptyValueMode",
				"Excel File",
				"The location of an Excel file.",
				"string",
				"",
				"",
				"Connection",
				"true",
				"",
				"false",
				"ExcelFile",
				"Has Cross Sheet References",
				"Indicates how cross sheet references are handled.",
				"bool",
				"",
				"false",
				"Data",
				"false",
				"",
				"false",
				"HasCrossSheetReferences",
				"Header",
				"Indicates whether the first row should be used as a column header.",
				"string",
				"",
				"true",
				"Connection",
				"false",
				"",
				"false",
				"Header",
				"Ignore Calc Error",
				"Indicates whether to ignore errors that occurred during the calculation.",
				"bool",
				"",
				"false",
				"Data",
				"false",
				"",
				"false",
				"IgnoreCalcError",
				"Location",
				"A path to the directory that contains the schema files defining tables, views, and stored procedures.",
				"string",
				"",
				"%APPDATA%\\CData\\Excel Data Provider\\Schema",
				"Schema",
				"false",
				"",
				"false",
				"Location",
				"Logfile",
				"A path to the log file.",
				"string",
				"",
				"",
				"Logging",
				"false",
				"",
				"false",
				"Logfile",
				"Max Log File Size",
				"A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.",
				"string",
				"",
				"100MB",
				"Logging",
				"false",
				"",
				"false",
				"MaxLogFileSize",
				"Max Rows",
				"Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.",
				"string",
				"",
				"-1",
				"",
				"false",
				"",
				"false",
				"MaxRows",
				"Null Value Mode",
				"Indicates whether to read empty cells as null or as empty.",
				"string",
				"ReadAsNull,ReadAsEmpty",
				"ReadAsNull",
				"Data",
				"false",
				"",
				"false",
				"NullValueMode",
				"Offline",
				"Use offline mode to get the data from the cache instead of the live source.",
				"bool",
				"",
				"false",
				"Caching",
				"false",
				"",
				"false",
				"Offline",
				"Orientation",
				"Indicates whether the data in Excel is laid out horizontally or vertically.",
				"string",
				"Horizontal,Vertical",
				"Vertical",
				"Connection",
				"false",
				"",
				"false",
				"Orientation",
				"Other",
				"These hidden properties are used only in specific use cases.",
				"string",
				"",
				"",
				"",
				"false",
				"",
				"false",
				"Other",
				"Pool Idle Timeout",
				"The allowed idle time for a connection before it is closed.",
				"string",
				"",
				"",
				"",
				"false",
				"",
				"false",
				"PoolIdleTimeout",
				"Pool Max Size",
				"The maximum connections in the pool.",
				"string",
				"",
				"100",
				"",
				"false",
				"",
				"false",
				"PoolMaxSize",
				"Pool Min Size",
				"The minimum number of connections in the pool.",
				"string",
				"",
				"1",
				"",
				"false",
				"",
				"false",
				"PoolMinSize",
				"Pool Wait Time",
				"The max seconds to wait for an available connection.",
				"string",
				"",
				"",
				"",
				"false",
				"",
				"false",
				"PoolWaitTime",
				"Pseudo Columns",
				"This property indicates whether or not to include pseudo columns as columns to the table.",
				"string",
				"",
				"",
				"",
				"false",
				"",
				"false",
				"PseudoColumns",
				"Readonly",
				"You can use this property to enforce read-only access to Excel from the provider.",
				"bool",
				"",
				"false",
				"",
				"false",
				"",
				"false",
				"Readonly",
				"Recalculate",
				"Indicates whether to recalculate all formulas when data is read.",
				"bool",
				"",
				"true",
				"Data",
				"false",
				"",
				"false",
				"Recalculate",
				"Row Scan Depth",
				"Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.",
				"string",
				"",
				"15",
				"",
				"false",
				"",
				"false",
				"RowScanDepth",
				"RTK",
				"The runtime key used for licensing.",
				"string",
				"",
				"",
				"",
				"false",
				"",
				"false",
				"RTK",
				"Show Empty Rows",
				"Indicates whether or not the empty rows should be pushed.",
				"bool",
				"",
				"false",
				"",
				"false",
				"",
				"false",
				"ShowEmptyRows",
				"Support Enhanced SQL",
				"This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.",
				"bool",
				"",
				"true",
				"",
				"false",
				"",
				"false",
				"SupportEnhancedSQL",
				"Tables",
				"This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.",
				"string",
				"",
				"",
				"Schema",
				"false",
				"",
				"false",
				"Tables",
				"Type Detection Scheme",
				"Determines how the provider detects the data types of columns.",
				"string",
				"None,RowScan,ColumnFormat",
				"ColumnFormat",
				"",
				"false",
				"",
				"false",
				"TypeDetectionScheme",
				"Use Connection Pooling",
				"This property enables connection pooling.",
				"bool",
				"",
				"False",
				"",
				"false",
				"",
				"false",
				"UseConnectionPooling",
				"Verbosity",
				"The verbosity level that determines the amount of detail included in the log file.",
				"string",
				"",
				"1",
				"Logging",
				"false",
				"",
				"false",
				"Verbosity",
				"Views",
				"Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.",
				"string",
				"",
				"",
				"Schema",
				"false",
				"",
				"false",
				"Views"
			}.ToArray());
		}

		/// <summary>
		/// Passes straight through to LicenseManager.GetLicense and adds no default values of its
		/// own.
		/// </summary>
		public static LicenseInfo GetDefaultConfiguration()
		{
			return LicenseManager.GetLicense();
		}

		/// <summary>
		/// The %APPDATA% token is returned as is; nothing here expands the environment variable.
		/// </summary>
		private static string GetDefaultSchemaLocation()
		{
			return "%APPDATA%\\CData\\Excel Data Provider\\Schema";
		}

		/// <summary>
		/// Public, non-readonly static fields, so any code in the process can reassign them and
		/// every later reader sees the new value.
		/// </summary>
		public static string BuildNumber = "7160";

		public static string DataSourceName = "Excel";

		public static string ProductCode = "RXREA";

		public static string ProviderInvariantName = "System.Data.CData.Excel";

		public static string FrameworkName = "ADO.NET Provider .NET 4.0";

		/// <summary>
		/// Stays null until GetComparisonOperators first runs.
		/// </summary>
		private static string[] cachedComparisonOperators;

		/// <summary>
		/// Holds the same text as the "Version" literal returned by GetSettingValue, but the two
		/// are not linked.
		/// </summary>
		public static string VersionString = "19.0.7160.0";

		public static string ProductName = "CData ADO.NET Provider for Excel 2019";

		/// <summary>
		/// Stays null until GetSqlOperationNames first runs under syncRoot.
		/// </summary>
		private static string cachedSqlOperationNames;

		/// <summary>
		/// Guards only the operation-name cache; the comparison-operator cache is filled without
		/// it.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// Mutable public switch with no reader among these members; its effect depends on code
		/// elsewhere.
		/// </summary>
		public static bool IsEnabled = true;
	}

}
