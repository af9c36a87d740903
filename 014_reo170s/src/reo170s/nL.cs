using System;
using System.Collections.Generic;
using System.Globalization;
using EvdeFen.Sql;

namespace reo170s
{
	/// <summary>
	/// String helpers of the operations: empty tests, booleans, numbers, replace, split and IMAP quoting.
	/// </summary>
	internal static class nL
	{
		/// <summary>
		/// Whitespace is not empty.
		/// </summary>
		public static bool Xp(string value) { return string.IsNullOrEmpty(value); }
		/// <summary>
		/// The value is trimmed first. true/false are read ignoring case, as are 1, yes, on and 0,
		/// no, off. Anything else, such as "2", gives the default.
		/// </summary>
		public static bool s(string value, bool defaultValue) {
			bool result;
			if (Xp(value)) return defaultValue;
			if (bool.TryParse(value.Trim(), out result)) return result;
			if (value.Trim() == "1" || Dm(value.Trim(), "yes") || Dm(value.Trim(), "on")) return true;
			if (value.Trim() == "0" || Dm(value.Trim(), "no") || Dm(value.Trim(), "off")) return false;
			return defaultValue;
		}
		public static string Xt(int value) { return value.ToString(CultureInfo.InvariantCulture); }
		/// <summary>
		/// Trims and allows a sign. Null, non-numeric text and values outside int throw.
		/// </summary>
		public static int XO(string value) { return int.Parse(value.Trim(), CultureInfo.InvariantCulture); }
		public static bool Dm(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		/// <summary>
		/// Null passes through instead of throwing.
		/// </summary>
		public static string P(string value, string oldValue, string newValue) { return value == null ? null : value.Replace(oldValue, newValue); }
		public static string Rm(string value) { return value == null ? null : value.Trim(); }
		public static string Dp(string value, string defaultValue) { return Xp(value) ? defaultValue : value; }
		/// <summary>Splits on the separator, trimming the items and dropping empty ones.</summary>
		public static string[] Dq(string value, string separator) {
			List<string> items = new List<string>();
			if (!Xp(value)) {
				foreach (string item in value.Split(new string[] { separator }, StringSplitOptions.None)) {
					if (item.Trim().Length > 0) items.Add(item.Trim());
				}
			}
			return items.ToArray();
		}
		/// <summary>An IMAP quoted string.</summary>
		public static string RE(string value) { return "\"" + (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }
	}

	/// <summary>Comparisons and substrings.</summary>
	internal static class Irc
	{
		public static bool k(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		/// <summary>
		/// The end is exclusive, so Q("abcdef", 1, 4) gives "bcd".
		/// </summary>
		public static string Q(string value, int start, int end) { return value.Substring(start, end - start); }
		public static string x(string value, int start) { return value.Substring(start); }
	}

	/// <summary>Text builder.</summary>
	internal sealed class Irv
	{
		private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();
		public Irv cP(string value) { text.Append(value); return this; }
		public int V() { return text.Length; }
		public char Q(int index) { return text[index]; }
		public override string ToString() { return text.ToString(); }
	}

	/// <summary>Shared description blocks of the operations (none are needed to run them).</summary>
	internal static class cG
	{
		/// <summary>
		/// Gives "" for every protocol.
		/// </summary>
		public static string V(string protocol) { return ""; }
	}

	/// <summary>Dictionary with the registry's call form.</summary>
	internal sealed class IYU<K, T> : Dictionary<K, T>
	{
		/// <summary>
		/// Overwrites an existing key, where Add would throw.
		/// </summary>
		public void V(K key, T value) { this[key] = value; }
	}

	/// <summary>List with count and index calls.</summary>
	internal sealed class IIG<T> : List<T>
	{
		public int C() { return Count; }
		public T qJ(int index) { return this[index]; }
	}

	internal interface IsW<T> : IEnumerator<T> { }

	internal sealed class IsWList<T> : IsW<T>
	{
		private readonly IEnumerator<T> inner;
		public IsWList(IEnumerable<T> items) { inner = items.GetEnumerator(); }
		public T Current { get { return inner.Current; } }
		object System.Collections.IEnumerator.Current { get { return inner.Current; } }
		public bool MoveNext() { return inner.MoveNext(); }
		public void Reset() { inner.Reset(); }
		public void Dispose() { inner.Dispose(); }
	}

	/// <summary>The values of an IN list.</summary>
	internal sealed class qV
	{
		public readonly List<string> Items = new List<string>();
		public int C() { return Items.Count; }
		/// <summary>
		/// Walks the live list, so changing Items during the walk throws.
		/// </summary>
		public IsW<string> x() { return new IsWList<string>(Items); }
	}

	/// <summary>One side of a criterion: the column (name, metadata) or the value (text or list).</summary>
	internal sealed class qY
	{
		public string N;
		internal ColumnInfo column;
		internal qV list;
		public string mL() { return N; }
		public ColumnInfo mY() { return column; }
		public qV mH() { return list; }
	}

	/// <summary>Base of the query-information classes.</summary>
	internal class ea { }

	/// <summary>The parts of a message record.</summary>
	internal sealed class Iss : List<YIO> { }

	/// <summary>A table with its columns.</summary>
	internal sealed class Ud
	{
		public string Name;
		public ColumnInfo[] Columns;
		/// <summary>
		/// Null columns become an empty array, so Q can always loop.
		/// </summary>
		public Ud(string name, ColumnInfo[] columns) { Name = name; Columns = columns ?? new ColumnInfo[0]; }
		/// <summary>The column of that name (ignoring case); nY when there is none.</summary>
		public ColumnInfo Q(string columnName) {
			foreach (ColumnInfo column in Columns) {
				if (Irc.k(column.GetColumnName(), columnName)) return column;
			}
			throw new nY("EmailError", "Column not found: " + columnName);
		}
	}

	/// <summary>Statement helpers: the table of a statement and the sides of a criterion.</summary>
	internal static class eX
	{
		public static Ud Q(Iee context, string tableName) {
			return new Ud(tableName, context.U.GetColumns(null, null, tableName));
		}
		/// <summary>Fills column and operand from a "column op value" criterion; false when it has another form.</summary>
		public static bool L(SqlCriteria criterion, qY column, qY operand, Ud table, ComparisonType op, object unused) {
			SqlColumn left = criterion.GetLeft() as SqlColumn;
			if (left == null || left is SqlFormulaColumn) return false;
			try {
				column.column = table.Q(left.GetColumnName());
			} catch (nY) {
				return false;
			}
			column.N = column.column.GetColumnName();
			SqlExpression right = criterion.GetRight();
			if (right is SqlExpressionList) {
				operand.list = new qV();
				foreach (SqlExpression item in ((SqlExpressionList)right).GetExprList()) {
					if (!item.IsEvaluatable()) return false;
					// A list item that cannot be evaluated stops the read, leaving the earlier
					// items in the list.
					operand.list.Items.Add(item.Evaluate().GetValueAsString(""));
				}
				return true;
			}
			if (right == null || right is SqlColumn || !right.IsEvaluatable()) return false;
			SqlValue value = right.Evaluate();
			if (value.GetValueType() == SqlValueType.PARAMETER || value.GetValueType() == SqlValueType.NULL) return false;
			operand.N = value.GetValueAsString("");
			return true;
		}
	}

	/// <summary>Date parsing and formatting.</summary>
	internal sealed class ne
	{
		private readonly DateTime value;
		private ne(DateTime value) { this.value = value; }
		public static ne n(string text, bool utc, bool invariant) {
			// Parses with the invariant culture and throws on text it cannot read.
			return new ne(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces));
		}
		public string MM(string format) { return value.ToString(format, CultureInfo.InvariantCulture); }
	}

	/// <summary>Error of the provider runtime.</summary>
	internal class nY : Exception
	{
		public string Category;
		public nY(string category, string message) : base(message) { Category = category; }
	}

	/// <summary>Errors of the IMAP side of the operations.</summary>
	internal static class YYv
	{
		public static nY I(string category, string message, params object[] args) {
			// With no arguments the message is used as is, so braces in it need no escaping.
			return new nY(category, args == null || args.Length == 0 ? message : string.Format(message, args));
		}
	}

	/// <summary>Errors of the POP side of the operations.</summary>
	internal static class YIb
	{
		public static nY R(string category, string message, params object[] args) {
			// POP errors are built exactly like IMAP ones.
			return YYv.I(category, message, args);
		}
	}
}
