using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using EvdeFen.Sql;

namespace AssetPaths
{
	/// <summary>
	/// Insertion-ordered map used by the catalogs and caches: L adds or replaces (two arguments) or
	/// removes (one argument), U reads (default when absent), H walks the keys, g counts.
	/// </summary>
	internal class AliasDictionary<K, V>
	{
		private readonly Dictionary<K, V> items = new Dictionary<K, V>();
		private readonly List<K> order = new List<K>();

		public void L(K key, V value) {
			// Replacing a value keeps the key's first position in the order.
			if (!items.ContainsKey(key))
				order.Add(key);
			items[key] = value;
		}

		public void L(K key) {
			// The key is taken out of the order only when it was present.
			if (items.Remove(key))
				order.Remove(key);
		}

		public V U(K key) {
			V value;
			// A null key gives the default instead of the exception Dictionary would throw.
			return key != null && items.TryGetValue(key, out value) ? value : default(V);
		}

		public bool ContainsKey(K key) { return key != null && items.ContainsKey(key); }

		public bool ContainsValue(V value) { return items.ContainsValue(value); }

		public int g() { return items.Count; }

		public void Clear() { items.Clear(); order.Clear(); }

		/// <summary>
		/// The cursor walks a copy of the keys, so entries may be removed while walking.
		/// </summary>
		public Cursor H() { return new Cursor(order.ToArray()); }
	}

	/// <summary>Forward-only walk over a snapshot: Op moves on, Ou gives the current item.</summary>
	internal sealed class Cursor
	{
		private readonly IList items;
		/// <summary>
		/// Op must be called before the first Ou, since the position starts before the first item.
		/// </summary>
		private int position = -1;

		public Cursor(IList items) { this.items = items; }

		public bool Op() { position++; return position < items.Count; }

		public object Ou() { return items[position]; }
	}

	/// <summary>Growable list: M counts, U and I give the items as an array.</summary>
	internal class ItemList<T> : List<T>
	{
		public int M() { return Count; }

		public T[] U() { return ToArray(); }

		public T[] I(Type elementType) { return ToArray(); }
	}

	internal class ItemCollector<T> : List<T>
	{
	}

	/// <summary>The cached columns not yet matched by a source column.</summary>
	internal sealed class ColumnTracker
	{
		private readonly List<ColumnInfo> columns;

		/// <summary>
		/// A null array gives an empty tracker.
		/// </summary>
		public ColumnTracker(ColumnInfo[] columns) { this.columns = new List<ColumnInfo>(columns ?? new ColumnInfo[0]); }

		public void Remove(ColumnInfo column) { columns.Remove(column); }

		public ColumnInfo[] RemainingColumns() { return columns.ToArray(); }
	}

	internal static class TextHelper
	{
		public static bool IsEmpty(string value) { return string.IsNullOrEmpty(value); }

		public static bool IsNullOrEmpty(string value) { return string.IsNullOrEmpty(value); }

		public static bool lV(string value) { return string.IsNullOrEmpty(value); }

		/// <summary>Equality ignoring case; two nulls are equal.</summary>
		public static bool Lg(string first, string second) {
			// A null compared with a non-null value is unequal.
			return first == null ? second == null : string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		public static string lu(string value) { return value == null ? null : value.ToUpperInvariant(); }

		public static string JV(string format, string[] args) { return string.Format(format, (object[])args); }

		public static string GetErrorMessage(Exception e) { return e == null ? "" : e.Message; }

		public static string jj(Exception e) { return GetErrorMessage(e); }

		public static string DescribeError(Exception e) { return GetErrorMessage(e); }

		public static long ToLong(object value, long defaultValue) {
			long result;
			// Anything whose text is not a whole long gives the default, null included; "12.5"
			// does too.
			return value != null && long.TryParse(value.ToString(), out result) ? result : defaultValue;
		}
	}

	internal static class StringHelper
	{
		public static bool H(string first, string second) { return TextHelper.Lg(first, second); }
	}

	/// <summary>String builder whose Append/Oc calls chain.</summary>
	internal sealed class SqlTextBuilder
	{
		private readonly StringBuilder builder = new StringBuilder();

		public SqlTextBuilder Append(object value) { builder.Append(value); return this; }

		public SqlTextBuilder Oc(object value) { builder.Append(value); return this; }

		public int GetLength() { return builder.Length; }

		public override string ToString() { return builder.ToString(); }
	}

	internal static class MessageFormatter
	{
		public static string Format(string format, object[] args) { return string.Format(format, args); }

		public static string g(string format, object[] args) { return string.Format(format, args); }
	}

	internal static class StringFormatter
	{
		public static string Format(string format, object[] args) { return string.Format(format, args); }
	}

	internal static class ErrorFactory
	{
		public static Exception CreateException(string code, string message, object[] args) {
			// Formatting is skipped when there are no arguments, so braces in the message stay
			// literal.
			return new OperationException(args == null || args.Length == 0 ? message : string.Format(message, args));
		}

		public static Exception n(string code, string message, object[] args) { return CreateException(code, message, args); }
	}

	/// <summary>Cache database type names of the DbType codes the column infos carry.</summary>
	internal static class DataTypeMapper
	{
		public static string GetTypeName(int dataType) {
			// Byte and Int16 widen to INTEGER. Any type not listed, String included, maps to
			// VARCHAR.
			switch ((System.Data.DbType)dataType) {
				case System.Data.DbType.Boolean: return "BOOLEAN";
				case System.Data.DbType.Byte:
				case System.Data.DbType.Int16:
				case System.Data.DbType.Int32: return "INTEGER";
				case System.Data.DbType.Int64: return "BIGINT";
				case System.Data.DbType.Single:
				case System.Data.DbType.Double: return "REAL";
				case System.Data.DbType.Decimal: return "DECIMAL";
				case System.Data.DbType.Date:
				case System.Data.DbType.DateTime: return "DATETIME";
				case System.Data.DbType.Binary: return "BLOB";
				default: return "VARCHAR";
			}
		}
	}

	/// <summary>Milliseconds since the epoch.</summary>
	internal static class Clock
	{
		public static long A() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
	}

	/// <summary>
	/// Row progress counter of a running cache job: f tells whether the job may go on, L adds rows.
	/// </summary>
	internal sealed class ProgressCounter
	{
		public long Rows;
		public bool Cancelled;
	}

	internal static class fk
	{
		/// <summary>
		/// A job goes on until Cancelled is set.
		/// </summary>
		public static bool f(ProgressCounter counter) { return !counter.Cancelled; }

		public static void L(ProgressCounter counter, long rows) { counter.Rows += rows; }
	}

	internal class OperationException : Exception
	{
		public OperationException(string message) : base(message) { }
	}

	internal static class FunctionRegistry
	{
		public static void Register(IFunction function) { EvdeFen.Sql.FunctionRegistry.Register(function); }
	}

	internal static class DbMetaDataCollectionNames
	{
		public const string Tables = "Tables";
		public const string Columns = "Columns";
		public const string Procedures = "Procedures";
		public const string ProcedureParameters = "ProcedureParameters";
	}
}
