using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>An operation: R gives its rsb:info, V runs it on a call item.</summary>
	internal interface cm {
		string R();
		void V(cQo item);
	}

	/// <summary>Receives the rows an operation pushes.</summary>
	internal interface Sk {
		void TO(cSp row);
	}

	/// <summary>Receives the records a parser (Jx) reads: OR for each record, OK for all of them.</summary>
	internal interface cG {
		void OR(cQo item);
		void OK(ccY<cSp> records);
	}

	/// <summary>Calls an operation with rows going to a sink.</summary>
	internal interface cQc {
		void KH(cm op, cSp input, Sk sink);
	}

	/// <summary>A row as a table: FQ, FF (values by position), FW (names to positions), q (a copy).</summary>
	internal interface cSH {
		void FQ(bool clear);
		void FF(IList values);
		void FW(crt positions);
		cQt q();
	}

	/// <summary>A copy of a row: g reads a value.</summary>
	internal class cQt {
		private crt values = new crt();
		/// <summary>
		/// This is a snapshot of each name's first value. Later changes to the row do not show
		/// here.
		/// </summary>
		internal cQt(cSp row) { foreach (string name in row.WV()) values.N(name, row.FO(name)); }
		public string g(string name) { return (string)values.t(name); }
		public crt N() { return values; }
	}

	/// <summary>
	/// A record of named values (names ignore case, keep their order; a name may hold several
	/// values). TH sets a value, or adds one when the name ends with '#'.
	/// </summary>
	internal class cSp : cSH {
		private List<string> names = new List<string>();
		/// <summary>
		/// Lookups ignore case, while the names list keeps the first spelling and the insertion
		/// order.
		/// </summary>
		private Dictionary<string, List<string>> values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
		private string filter;

		private List<string> Values(string name, bool create) {
			List<string> list;
			// A list is created and its name recorded only when create is true. Otherwise a
			// missing name gives null.
			if (!values.TryGetValue(name, out list) && create) {
				list = new List<string>();
				values[name] = list;
				names.Add(name);
			}
			return list;
		}
		public void TH(string name, string value) {
			if (name == null) return;
			// TH("a#","1") then TH("a#","2") leaves a holding 1 and 2. A following TH("a","3")
			// leaves only 3.
			if (name.EndsWith("#")) { Values(name.Substring(0, name.Length - 1), true).Add(value); return; }
			List<string> list = Values(name, true);
			list.Clear();
			list.Add(value);
		}
		/// <summary>Adds a value to a name.</summary>
		public void Ad(string name, string value) { Values(name, true).Add(value); }
		/// <summary>Sets the value at a position.</summary>
		public void OO(string name, string value, int index) {
			List<string> list = Values(name, true);
			while (list.Count <= index) list.Add(null);
			list[index] = value;
		}
		/// <summary>
		/// A null name gives null here, where the other readers would throw.
		/// </summary>
		public string FO(string name) { List<string> list = name == null ? null : Values(name, false); return list != null && list.Count > 0 ? list[0] : null; }
		public int FX(string name) { List<string> list = Values(name, false); return list == null ? 0 : list.Count; }
		public string TE(string name, int index) { List<string> list = Values(name, false); return list != null && index < list.Count ? list[index] : null; }
		public string[] WV() { return names.ToArray(); }
		/// <summary>The names matching a wildcard pattern.</summary>
		public string[] FT(string pattern) {
			System.Text.RegularExpressions.Regex match = new System.Text.RegularExpressions.Regex(po.ec(pattern), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			return names.FindAll(n => match.IsMatch(n)).ToArray();
		}
		/// <summary>Copies every value of another record.</summary>
		public void FG(cSp other) {
			foreach (string name in other.names) {
				List<string> list = Values(name, true);
				list.Clear();
				// The values of shared names are replaced, not merged. Names only this record has
				// are kept.
				list.AddRange(other.values[name]);
			}
		}
		/// <summary>Names the outputs the row is declared to carry (a pattern; null for any).</summary>
		public void Fm(string pattern) { filter = pattern; }
		/// <summary>Whether the row holds a value other than the paging marker rows@next.</summary>
		public bool WB() { return names.Exists(n => !n.Equals("rows@next", StringComparison.OrdinalIgnoreCase)); }
		public void Clear() { names.Clear(); values.Clear(); }
		/// <summary>
		/// Names are removed ignoring case so the list stays in step with the dictionary.
		/// </summary>
		public bool Remove(string name) { if (!values.Remove(name)) return false; names.RemoveAll(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)); return true; }

		private IList positional;
		public void FQ(bool clear) { if (clear) Clear(); }
		public void FF(IList row) { positional = row; }
		/// <summary>Names the positional values given with FF.</summary>
		public void FW(crt positions) {
			if (positions == null || positional == null) return;
			foreach (DictionaryEntry entry in positions) {
				int index = (int)entry.Value;
				// positions maps each name to an index. Out-of-range or null values are skipped.
				// The positional values are then dropped, so a second FW needs a new FF.
				if (index < positional.Count && positional[index] != null) TH((string)entry.Key, (string)positional[index]);
			}
			positional = null;
		}
		public cQt q() { return new cQt(this); }
	}

	/// <summary>
	/// The item of one operation call: its input record (Wp), its current output row (Wj), the sink
	/// that receives the rows it pushes (WD) and the attributes of the call (Wa, e.g. "connection").
	/// A call made from it (KH, TO, E, TT) shares its attributes.
	/// </summary>
	internal class cQo : cQc {
		private cSp input;
		private cSp output;
		private Sk sink;
		private crt attributes;

		public cQo(cSp input, Sk sink, cSp output, crt attributes) {
			// Nulls are replaced so that Wp, Wj and Wa never work on null.
			this.input = input ?? new cSp();
			this.sink = sink;
			this.output = output ?? new cSp();
			this.attributes = attributes ?? new crt();
		}
		public cSp Wp() { return input; }
		public cSp Wj() { return output; }
		public string WY(string name) { return input.FO(name); }
		public int WD(string name) { return input.FX(name); }
		public string Xz(string name, int index) { return input.TE(name, index); }
		public void TR(string name, string value) { output.TH(name, value); }
		public void KE(string name, string value, int index) { output.OO(name, value, index); }
		/// <summary>Pushes the current row to the sink and starts a new one.</summary>
		public void WD() {
			// Without a sink the row is dropped. The same row object is cleared and reused either
			// way, so a sink that keeps rows must copy them.
			if (sink != null) sink.TO(output);
			output.Clear();
		}
		/// <summary>Pushes the current row (the title and text describe it).</summary>
		public void TK(string title, string text) { WD(); }
		public cSp WS() { return new cSp(); }
		public object Wa(string name) { return attributes.t(name); }
		public void Wa(string name, object value) { attributes.N(name, value); }
		/// <summary>
		/// The child call shares this call's output row, so values it sets appear in this row.
		/// </summary>
		public void KH(cm op, cSp input, Sk sink) { op.V(new cQo(input, sink, output, attributes)); }
		public void E(cm op, cSp input, Sk sink, cSp output) { op.V(new cQo(input, sink, output, attributes)); }
		/// <summary>Calls an operation whose rows go out as rows of this call.</summary>
		public void TO(cm op, cSp input) { op.V(new cQo(input, sink, output, attributes)); }
		/// <summary>Calls an operation and returns its rows.</summary>
		public cSp[] TT(cm op, cSp input) {
			Sr rows = new Sr();
			// The child gets a fresh output row so this call's row is left untouched.
			op.V(new cQo(input, rows, new cSp(), attributes));
			return rows.rows.ToArray();
		}
	}

	/// <summary>A sink that keeps copies of the rows it receives.</summary>
	internal class Sr : Sk {
		internal List<cSp> rows = new List<cSp>();
		/// <summary>
		/// The copy is needed because cQo.WD clears the row right after pushing it.
		/// </summary>
		public void TO(cSp row) { cSp copy = new cSp(); copy.FG(row); rows.Add(copy); }
	}

	/// <summary>
	/// Base of the Salesforce calls (Jcd): the call item (a), the values (q) and attachment (r) of the
	/// last reply, the shared text of the SSL outputs (o).
	/// </summary>
	internal class ct {
		protected internal cQo a;
		protected internal crp q;
		protected internal byte[] r;
		/// <summary>Whether replies are read as they come (streamed).</summary>
		protected internal bool streamed;
		protected internal void g(bool streamed) { this.streamed = streamed; }
		/// <summary>Ends the call.</summary>
		protected internal void M() {}
	}
}
