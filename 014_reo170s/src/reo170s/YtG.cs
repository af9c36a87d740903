using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace reo170s
{
	/// <summary>An operation: its description and its run.</summary>
	internal interface IX
	{
		string b();
		void ff(Iee context);
	}

	/// <summary>Receives each row an inner operation pushes.</summary>
	internal interface qM
	{
		void vr(IUs row);
	}

	/// <summary>
	/// An item of named values (names ignore case). A name may hold several values by index:
	/// cb reads the first, qe one by index, cf counts them; qr sets a single value, fH one by index.
	/// </summary>
	internal sealed class IUs
	{
		internal readonly List<KeyValuePair<string, List<string>>> items = new List<KeyValuePair<string, List<string>>>();

		private List<string> Find(string name) {
			foreach (KeyValuePair<string, List<string>> item in items) {
				if (Irc.k(item.Key, name)) return item.Value;
			}
			return null;
		}
		public string cb(string name) {
			List<string> values = Find(name);
			// Absent names, empty lists and null entries all read as "", so this cannot tell a
			// missing value from an empty one; cf can.
			return values == null || values.Count == 0 ? "" : (values[0] ?? "");
		}
		public int cf(string name) {
			List<string> values = Find(name);
			if (values == null) return 0;
			// A lone empty value counts as none. After qr(name, "") this gives 0, while fH(name,
			// "", 2) on a new name gives 3.
			return values.Count == 1 && string.IsNullOrEmpty(values[0]) ? 0 : values.Count;
		}
		public string qe(string name, int index) {
			List<string> values = Find(name);
			return values == null || index >= values.Count ? "" : (values[index] ?? "");
		}
		public void qr(string name, string value) {
			List<string> values = Find(name);
			if (values == null) {
				items.Add(new KeyValuePair<string, List<string>>(name, new List<string> { value }));
			} else {
				// Drops every indexed value, so cf is at most 1 afterwards.
				values.Clear();
				values.Add(value);
			}
		}
		public void fH(string name, string value, int index) {
			List<string> values = Find(name);
			if (values == null) {
				values = new List<string>();
				items.Add(new KeyValuePair<string, List<string>>(name, values));
			}
			while (values.Count <= index) values.Add("");
			values[index] = value;
		}
		/// <summary>Removes a name; "prefix:*" removes every name with that prefix, null removes all.</summary>
		public void cm(string name) {
			if (name == null) { items.Clear(); return; }
			if (name.Length == 0) return;
			// A trailing star makes it a prefix match that ignores case, so "*" alone removes
			// every name.
			bool prefix = name.EndsWith("*");
			string start = prefix ? name.Substring(0, name.Length - 1) : name;
			items.RemoveAll(item => prefix ? item.Key.StartsWith(start, StringComparison.OrdinalIgnoreCase) : Irc.k(item.Key, name));
		}
		public IUs Copy() {
			IUs copy = new IUs();
			foreach (KeyValuePair<string, List<string>> item in items) {
				// Each value list is copied, so later changes to the source row leave the copy
				// intact.
				copy.items.Add(new KeyValuePair<string, List<string>>(item.Key, new List<string>(item.Value)));
			}
			return copy;
		}
	}

	/// <summary>
	/// The context an operation runs in: its input (to), the row it is writing (vG, tv), pushing the row (tr),
	/// and running an inner operation whose rows come back through a callback (fJ).
	/// </summary>
	internal sealed class Iee
	{
		internal IDataConnection U;
		internal SqlParser parser;
		internal string action;
		internal IUs input;
		internal IUs row = new IUs();
		internal Action<IUs> push;
		internal readonly List<IUs> rows = new List<IUs>();

		internal Iee(IDataConnection connection, SqlParser parser, string action, IUs input) {
			U = connection;
			this.parser = parser;
			this.action = action;
			this.input = input;
		}

		public string to(string name) { return input.cb(name); }
		public void vG(string name, string value) { row.qr(name, value); }
		public IUs tv() { return row; }
		public void tr() {
			// Inside fJ the live row goes to the callback and is not cleared, so the callback must
			// copy whatever it keeps.
			if (push != null) {
				push(row);
			} else {
				// At top level each pushed row is stored as a copy and then emptied, so the next
				// row starts with no leftover values.
				rows.Add(row.Copy());
				row.cm(null);
			}
		}
		public void fJ(IX operation, IUs operationInput, qM callback) {
			Iee inner = new Iee(U, parser, action, operationInput);
			// The inner operation writes into the caller's row, so values set before the call stay
			// in every row it pushes.
			inner.row = row;
			inner.push = r => callback.vr(r);
			operation.ff(inner);
		}
	}

	/// <summary>Base of the table operations: the context, its input and the inner operation they pick.</summary>
	internal class YtG
	{
		/// <summary>Extra-info key of a column's category ("basic": searchable on any server, "imap": IMAP only).</summary>
		public static string Y = "other:category";
		protected internal string a = "IMAP";
		protected internal IUs c;
		protected internal Iee I;
		protected internal IDataConnection U;
		protected internal SqlParser t;
		protected internal Ud V;
		protected internal string w = "";
		protected internal IX B;
		protected internal string X = "Get";

		protected internal void O(Iee context) {
			I = context;
			c = context.input;
			U = context.U;
			t = context.parser;
			X = context.action;
			// An empty Protocol property means IMAP.
			a = nL.Dp(U.GetConnectionProperty("Protocol"), "IMAP");
		}

		/// <summary>Hands the connection settings on to the inner operation's input (values given in the query win).</summary>
		protected internal void E() {
			foreach (string name in new string[] { "Server", "Port", "User", "Password", "SMTPServer", "SMTPPort", "Timeout", "SSLServerCert" }) {
				// Only fills a name that the query left empty and that the connection does set.
				if (nL.Xp(c.cb(name)) && !nL.Xp(U.GetConnectionProperty(name))) {
					c.qr(name, U.GetConnectionProperty(name));
				}
			}
		}
	}
}
