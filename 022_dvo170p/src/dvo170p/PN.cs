using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace dvo170p
{
	/// <summary>An operation: p() describes its inputs and outputs, e() runs it.</summary>
	internal interface PN
	{
		string p();
		void e(PvS context);
	}

	/// <summary>Receives the rows an XML reader (YA) splits from a document, a page at a time.</summary>
	internal interface PE
	{
		void vp(PvS context);
		void vB(PPN<PNk> items);
	}

	/// <summary>Receives each row an operation run through PvS.Bx pushes.</summary>
	internal interface gE
	{
		void QB(PNk row);
	}

	/// <summary>Receives the body of an HTTP response as it arrives (Ph).</summary>
	internal interface PY
	{
		void v(int e, long f, int g, byte[] h);
		void d(int e);
	}

	/// <summary>Base of the operations that read a resource over HTTP or from a file.</summary>
	internal abstract class Po
	{
	}

	/// <summary>
	/// The context an operation runs in: its input item (lO), the output item it fills (lQ) and
	/// pushes (lJ), and where pushed rows go: a callback, a collecting list, or nowhere.
	/// </summary>
	internal class PvS
	{
		internal PNk input;
		internal PNk output = new PNk();
		internal List<PNk> results = new List<PNk>();
		internal Action<PNk> sink;
		internal vg connection;
		internal YQt statement;
		internal List<string> messages = new List<string>();

		public PvS(PNk input)
		{
			// A null input becomes an empty item, so input readers never need a null check.
			this.input = input ?? new PNk();
		}

		/// <summary>A context for a nested operation, sharing this one's connection and statement.</summary>
		internal PvS Child(PNk childInput)
		{
			// The child shares the connection and statement but not the sink, results or messages.
			// Rows pushed with no sink set land in the child's own results.
			PvS child = new PvS(childInput);
			child.connection = connection;
			child.statement = statement;
			return child;
		}

		public string lJ(string name) { return input.lg(name); }

		/// <summary>Pushes the output item, then clears it for the next row.</summary>
		public void lJ()
		{
			PNk row = output.Copy();
			if (sink != null)
				sink(row);
			else
				results.Add(row);
			output.lr("*");
		}

		public object lt(string name) { return input.lt(name); }
		public void Qi(string name, object value) { input.Qi(name, value); }
		public int li(string name) { return input.lx(name); }
		public string Qp(string name, int index) { return input.QS(name, index); }
		public PNk lO() { return input; }
		public PNk lQ() { return output; }
		public PNk li() { return new PNk(); }
		public PvS lY() { return this; }
		public void QB(string name, string value) { output.Qm(name, value); }
		public void QU(string name, string value) { output.Qm(name, value); }
		public void Bg(string name, string value, int index) { output.Bz(name, value, index); }

		/// <summary>Records a message of the operation (e.g. a file it wrote).</summary>
		public void Qv(string title, string message) { messages.Add(title + ": " + message); }

		private static readonly System.Text.RegularExpressions.Regex inputDefault = new System.Text.RegularExpressions.Regex(
			@"<input\s+name=['""]?([^'""\s/>]+)['""]?(?:[^>]*?)\sdefault=['""]([^'""]*)['""]");

		/// <summary>Runs an operation, first giving each input its rsb:info declares a default for that default when it has no value.</summary>
		internal static void Run(PN op, PvS context)
		{
			foreach (System.Text.RegularExpressions.Match m in inputDefault.Matches(op.p() ?? ""))
			{
				// Names ending in "#" or "*" are skipped. Only inputs that are absent (Kv < 0) get
				// a default, so an input set to "" keeps "". The regex needs name before default
				// inside one input tag.
				if (!m.Groups[1].Value.EndsWith("#") && !m.Groups[1].Value.EndsWith("*") && context.input.Kv(m.Groups[1].Value) < 0)
					context.input.Qm(m.Groups[1].Value, m.Groups[2].Value);
			}
			op.e(context);
		}

		/// <summary>Runs an operation that fills this context's output item; each row it pushes goes to the callback.</summary>
		public void Bx(PN op, PNk opInput, gE callback)
		{
			PvS child = Child(opInput);
			// The child fills the caller's own output item. The item is cleared after each push,
			// so the callback must copy a row it keeps.
			child.output = output;
			child.sink = delegate (PNk row) { callback.QB(row); };
			Run(op, child);
		}

		/// <summary>Runs an operation for its effect; the rows it pushes are dropped.</summary>
		public void QO(PN op, PNk opInput)
		{
			PvS child = Child(opInput);
			// This sink swallows rows, so nothing accumulates in the child's results either.
			child.sink = delegate (PNk row) { };
			Run(op, child);
		}

		/// <summary>
		/// Runs a script (.rsb/.rsd) from the connection's Location and returns the rows it pushes;
		/// with "@info" in the input, returns the script's column and parameter descriptions instead.
		/// </summary>
		public virtual PNk[] BS(string script, PNk scriptInput, PvS caller)
		{
			// With no connection the Location is null, and the script path is built from the name
			// alone.
			string location = connection == null ? null : connection.GetConnectionProperty("Location");
			PdR parsed = PdR.Load(oU.A(location, script));
			// "@info" returns the description without running the script.
			if (scriptInput.Kv("@info") >= 0)
				return parsed.Info();
			// The run gets a copy, so the script cannot change the caller's item. Without
			// "@method" the script runs as GET.
			PNk runInput = scriptInput.Copy();
			return parsed.Run(this, runInput, scriptInput.lg("@method") ?? "GET").ToArray();
		}
	}

	/// <summary>
	/// Base of the provider's operation handlers: F() takes the context, its input item (M), the
	/// connection (bov) and the statement (bow).
	/// </summary>
	internal abstract class YQN
	{
		internal PvS h;
		internal PNk M;
		internal vg bov;
		internal YQt bow;
		internal YQM box;
		/// <summary>Rows kept for paged reads, by iterator id ("connectionid:queryid").</summary>
		internal static YQM.Cache g = new YQM.Cache();

		protected void F(PvS input)
		{
			h = input;
			M = input.lO();
			bov = input.connection;
			bow = input.statement;
		}

		/// <summary>Drops the paged reads of a connection.</summary>
		internal static void I(PNk parameters)
		{
			g.y(parameters.lg("connectionid"));
		}

		/// <summary>Pushes the rows kept for a paged read.</summary>
		internal static void L(PvS h, PNk parameters, YQM rows)
		{
			// This drains every kept row, then ends the read, so a second call pushes nothing.
			while (rows.lW())
			{
				h.lQ().lm(rows.Next());
				h.lJ();
			}
			rows.le();
		}

		/// <summary>
		/// Reads the rows of a table: each column's XPath becomes an element map of the XML get
		/// operation, so the rows come back with the columns' names. With paging, the rows are kept
		/// under the iterator id and the first page is pushed.
		/// </summary>
		internal static void I(PvS h, gY columns, PNk parameters, gE handler, bool pushAll)
		{
			// This works on a copy so the caller's parameters gain no element maps. Paths and
			// names are added pair by pair in column order, so the i-th path belongs to the i-th
			// name.
			PNk input = parameters.Copy();
			for (int i = 0; i < columns.D(); i++)
			{
				string xpath = oU.nF(columns.BW(i, "other:xPath"), columns.L(i));
				input.Qz("elementmappath", xpath);
				input.Qz("elementmapname", columns.L(i));
			}
			Read(h, new XmlGet(), input, handler, pushAll, parameters.lg("iteratorid"));
		}

		/// <summary>Runs a stored procedure script (with the statement's inputs, not the GET handler's reading options) and pushes its output columns.</summary>
		internal static void I(PvS h, PNk[] columns, PNk parameters, gE handler, bool pushAll)
		{
			PNk input = parameters.Copy();
			// These options steer the GET read, not the procedure, so they are removed before the
			// script sees its inputs.
			foreach (string option in new string[] { "@info", "iteratorid", "usevectoritems", "getallrepeatelementtags", "pushrowsnext" })
				input.lr(option);
			// The script is looked up by the statement's original name plus ".rsb".
			PNk[] rows = h.BS(h.statement.GetOriginal() + ".rsb", input, h);
			foreach (PNk row in rows)
			{
				foreach (PNk column in columns)
				{
					// Column descriptions from Info carry both keys. Others may have only
					// info:name.
					string name = column.lg("columnname") ?? column.lg("info:name");
					h.QB(name, row.lg(name));
				}
				// The same output item goes to the handler for every row and is not cleared. A
				// column missing from a later row is overwritten with that row's value, possibly
				// null.
				handler.QB(h.lQ());
			}
		}

		private static void Read(PvS h, PN op, PNk input, gE handler, bool pushAll, string iteratorId)
		{
			// With pushAll, rows stream straight to the handler and nothing is kept under the
			// iterator id.
			if (pushAll)
			{
				h.Bx(op, input, handler);
				return;
			}
			YQM rows = new YQM();
			PvS child = h.Child(input);
			// All rows are gathered in memory before the first one is pushed.
			child.sink = delegate (PNk row) { rows.Add(row); };
			PvS.Run(op, child);
			// A read without an iterator id is kept under "0".
			g.D(iteratorId ?? "0", rows);
			L(h, input, rows);
		}
	}

	/// <summary>Rows kept for a paged read: lW() tells whether any are left, le() ends the read.</summary>
	internal class YQM
	{
		private readonly Queue<PNk> rows = new Queue<PNk>();
		internal void Add(PNk row) { rows.Enqueue(row); }
		internal PNk Next() { return rows.Dequeue(); }
		public bool lW() { return rows.Count > 0; }
		public void le() { rows.Clear(); }

		internal class Cache : PPf<string, YQM>
		{
			/// <summary>Removes the reads of one connection (ids "connectionid:queryid").</summary>
			public new void y(string connectionId)
			{
				// The keys are snapshotted because removing while enumerating the live collection
				// throws.
				List<string> ids = new List<string>(Keys);
				foreach (string id in ids)
				{
					// The trailing ":" keeps connection "1" from dropping "12:3". A null
					// connection id matches "0:".
					if (id.StartsWith((connectionId ?? "0") + ":"))
						Remove(id);
				}
			}
		}
	}
}
