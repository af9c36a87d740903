using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using rho170n;

namespace EvdeFen.ApacheHBase
{
	/// <summary>An element of named properties (the inputs of a request).</summary>
	internal interface IHqElement
	{
		string GetPropertyString(string name);
		void SetProperty(string name, string value);
		void AddProperty(string name, string value);
	}

	/// <summary>A table and its columns, as the filter builder and the SELECT operation read them.</summary>
	internal class Entity
	{
		private readonly string name;
		private readonly ColumnInfo[] columns;

		public Entity(string name, ColumnInfo[] columns)
		{
			this.name = name;
			this.columns = columns;
		}

		public string GetName() { return name; }

		public bool ContainsFieldName(string fieldName) { return GetColumn(fieldName) != null; }

		/// <summary>The column's name as the table spells it.</summary>
		public string GetFieldName(string fieldName)
		{
			ColumnInfo column = GetColumn(fieldName);
			// Falls back to the given name when no column matches; a match returns the table's
			// spelling, so "rowkey" gives "RowKey" when the table has a RowKey column.
			return column == null ? fieldName : column.GetColumnName();
		}

		public ColumnInfo GetColumn(string fieldName)
		{
			foreach (ColumnInfo column in columns)
			{
				// Names match ordinally and case-insensitively; of columns differing only in case,
				// the first wins.
				if (string.Equals(column.GetColumnName(), fieldName, StringComparison.OrdinalIgnoreCase))
					return column;
			}
			return null;
		}

		public ColumnInfo[] GetColumns() { return columns; }
	}

	internal static class StringFunctions
	{
		public static string IfNull(string value, string defaultValue) { return value ?? defaultValue; }
		public static bool IsNullOrEmpty(string value) { return string.IsNullOrEmpty(value); }
		/// <summary>Splits at the separator; null gives no parts.</summary>
		public static string[] Split(string value, string separator) { return value == null ? new string[0] : value.Split(new string[] { separator }, StringSplitOptions.None); }
		public static string[] Sort(string[] values) { return RG.TW(values); }
		public static string Replace(string value, string from, string to) { return value.Replace(from, to); }
		public static string StringToBase64(string value) { return RG.TC(value); }
		/// <summary>
		/// The invariant culture keeps the digits and minus sign the same on every machine.
		/// </summary>
		public static string IntToStr(int value) { return value.ToString(global::System.Globalization.CultureInfo.InvariantCulture); }
		/// <summary>
		/// Always "True" or "False", whatever the culture.
		/// </summary>
		public static string BoolToStr(bool value) { return value ? "True" : "False"; }
	}

	internal class CSException : Exception
	{
		public CSException(string source, string message) : base(message) { Source = source; }
	}

	internal class CSQueryException : Exception
	{
		public CSQueryException(string message) : base(message) { }
	}

	internal static class ExceptionUtils
	{
		public static string GetExceptionText(Exception e) { return IXM.J(e); }
	}

	internal static class ApacheHBaseUtils
	{
		public static bool CompareStrs(string a, string b) { return Ild.A(a, b); }
	}

	internal static class ApacheHBaseConstants
	{
		public const string ROWID = "RowKey";
		/// <summary>The select-list name BuildColumns leaves out of a scanner's columns (lower case): the row key, which is no cell.</summary>
		public const string PARENTSTAR = "rowkey";
		public const string AUTHSCHEME = "authscheme";

		/// <summary>The service address (http://server:port/) of a module's inputs.</summary>
		public static string GetBaseUrl(ApacheHBaseModuleImpl module) { return HBaseRestCore.GetServiceUrl(module.Inputs); }
	}

	/// <summary>A stored procedure of the provider.</summary>
	internal interface IProcedure
	{
		string GetSchemaInfo();
		void Execute(ApacheHBaseModuleImpl moduleInfo);
	}

	/// <summary>
	/// The module a procedure runs in: the connection, the inputs (GetPropertyString) and the
	/// outputs (SetOutput; UpdateAffectedRows pushes them as a row).
	/// </summary>
	internal class ApacheHBaseModuleImpl
	{
		private readonly object connection;
		private readonly IqM context;
		internal readonly Isu Inputs;

		public ApacheHBaseModuleImpl(object connection, Isu inputs, IqM context)
		{
			this.connection = connection;
			Inputs = inputs;
			this.context = context;
		}

		/// <summary>
		/// The name "connection", in any case, gives the connection object; all other names read
		/// the inputs.
		/// </summary>
		public object GetProperty(string name) { return string.Equals(name, "connection", StringComparison.OrdinalIgnoreCase) ? connection : Inputs.Hf(name); }
		public string GetPropertyString(string name) { return Inputs.Hf(name); }
		public void SetOutput(string name, string value) { context.lz(name, value); }
		public void UpdateAffectedRows() { context.Hc(); }
	}

	/// <summary>Base of the procedures: SetupModuleInfo takes the module as input and output.</summary>
	internal abstract class ApacheHBaseProcedure
	{
		protected internal ApacheHBaseModuleImpl moduleInfo;
		protected internal ApacheHBaseModuleImpl output;

		protected void SetupModuleInfo(ApacheHBaseModuleImpl moduleInfo)
		{
			this.moduleInfo = moduleInfo;
			// Inputs and outputs are the same module, so outputs go to the context it was built
			// with.
			this.output = moduleInfo;
		}
	}

	/// <summary>A REST request of a procedure, sent with the module's inputs through the operations' HTTP client.</summary>
	internal class ApacheHBaseRestRequest
	{
		private readonly IF http;
		private string method = "GET";

		public ApacheHBaseRestRequest(ApacheHBaseModuleImpl module)
		{
			http = new IF(module.Inputs, null);
		}

		public void SetRequestUri(string url) { http.v(url); }
		/// <summary>
		/// Upper-cased so that "delete" or "Post" match below; a null method throws here.
		/// </summary>
		public void SetRequestMethod(string requestMethod) { method = requestMethod.ToUpperInvariant(); }

		public void ExecuteRequest()
		{
			try
			{
				// Only DELETE and POST have their own calls; every other method, PUT included,
				// goes through T().
				if (method == "DELETE")
					http.n();
				else if (method == "POST")
					http.w();
				else
					http.T();
			}
			finally
			{
				// P() runs whether or not the request throws.
				http.P();
			}
		}
	}

	/// <summary>What the source runs itself: one table's SELECT without joins, grouping, ordering or aggregates; any other statement whole.</summary>
	internal class ApacheHBaseSupportedSQLEvaluation : IQueryEvaluationResult
	{
		private ResultInfo info;

		public ApacheHBaseSupportedSQLEvaluation CanExecute(SQLQuery query)
		{
			// Reset on each call, so an earlier Partial does not carry over; statements other than
			// SELECT stay Full.
			info = ResultInfo.Full;
			SqlSelectStatement select = query.GetQuery().GetStatement() as SqlSelectStatement;
			if (select == null)
				return this;
			// Any of these needs more than one plain table read, so the result is only Partial.
			if (select.IsJoinQuery() || select.IsDistinct() || select.GetUnion() != null || select.GetHavingClause() != null
				|| (select.GetGroupBy() != null && select.GetGroupBy().Size() > 0) || (select.GetOrderBy() != null && select.GetOrderBy().Size() > 0))
				info = ResultInfo.Partial;
			foreach (SqlColumn column in select.GetColumns())
			{
				// Any formula column, aggregates included, also makes the result Partial.
				if (column is SqlFormulaColumn)
					info = ResultInfo.Partial;
			}
			return this;
		}

		public SQLQuery GetExecutableQuery() { return null; }
		public ResultInfo GetResultInfo() { return info; }
	}
}

namespace EvdeFen.Core
{
	internal static class CommonFuncs
	{
		/// <summary>Hands the connection's Custom Headers (lines of "Name: value") to the request inputs.</summary>
		public static void SetCustomHeaders(EvdeFen.ApacheHBase.IHqElement inputs, IDataConnection connection)
		{
			string headers = connection.GetConnectionProperty("CustomHeaders");
			// A missing or empty setting leaves "customheaders" unset on the inputs.
			if (!string.IsNullOrEmpty(headers))
				inputs.SetProperty("customheaders", headers);
		}
	}
}

namespace EvdeFen.ApacheHBase.Core
{
	/// <summary>The values a connection property's drop-down offers.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class CandidateValueAttribute : Attribute
	{
		public CandidateValueAttribute(string values) { Values = values; }
		public string Values { get; private set; }
	}

	/// <summary>Marks a connection property shown in the designer's short list.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class MyBrowsableAttribute : Attribute
	{
	}

	/// <summary>A name and value of a connection string.</summary>
	internal sealed class NameValue
	{
		public string Name;
		public string Value;
	}

	/// <summary>Reads the name=value pairs of a connection string (values may be quoted with ' or ").</summary>
	internal sealed class ConnStringParser
	{
		private readonly string text;
		private int position;

		/// <summary>
		/// Null text reads as empty, so Next returns null at once.
		/// </summary>
		public ConnStringParser(string text) { this.text = text ?? ""; }

		public NameValue Next()
		{
			while (position < text.Length)
			{
				int eq = text.IndexOf('=', position);
				// Text with no further '=' ends the reading; a trailing fragment without one
				// yields no pair.
				if (eq < 0)
					return null;
				// Strips spaces and any leading semicolons left from the previous pair: " ;
				// Port=8080" gives the name "Port".
				string name = text.Substring(position, eq - position).Trim().TrimStart(';').Trim();
				position = eq + 1;
				// Leading blanks are skipped so that a quote after "= " still opens a quoted
				// value.
				while (position < text.Length && char.IsWhiteSpace(text[position]))
					position++;
				StringBuilder value = new StringBuilder();
				if (position < text.Length && (text[position] == '\'' || text[position] == '"'))
				{
					char quote = text[position++];
					while (position < text.Length)
					{
						if (text[position] == quote)
						{
							// A doubled quote inside a quoted value stands for one quote: 'it''s'
							// gives it's.
							if (position + 1 < text.Length && text[position + 1] == quote)
							{
								value.Append(quote);
								position += 2;
								continue;
							}
							position++;
							break;
						}
						value.Append(text[position++]);
					}
					// Anything after the closing quote up to the next ';' is dropped, so 'a' b;X=1
					// gives the value a.
					int end = text.IndexOf(';', position);
					position = end < 0 ? text.Length : end + 1;
				}
				else
				{
					// Unquoted values end at the next ';' and are trimmed, so they cannot hold a
					// ';'; such a value has to be quoted.
					int end = text.IndexOf(';', position);
					value.Append((end < 0 ? text.Substring(position) : text.Substring(position, end - position)).Trim());
					position = end < 0 ? text.Length : end + 1;
				}
				// A pair with an empty name, as in "=x;Server=h", is skipped and reading goes on
				// with the next pair.
				if (name.Length > 0)
					return new NameValue { Name = name, Value = value.ToString() };
			}
			return null;
		}
	}

	/// <summary>Writes name=value pairs as a connection string.</summary>
	internal sealed class ConnStringWriter
	{
		private readonly StringBuilder text = new StringBuilder();

		/// <summary>
		/// A null value is written as empty; the library quotes and escapes the value where
		/// connection string syntax needs it.
		/// </summary>
		public void Add(string name, string value) { DbConnectionStringBuilder.AppendKeyValuePair(text, name, value ?? ""); }
		public string Build() { return text.ToString(); }
	}
}
