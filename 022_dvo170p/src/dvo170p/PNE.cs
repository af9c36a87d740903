using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace dvo170p
{
	/// <summary>A keyword's run-time object: Jf runs it, JS writes it as code.</summary>
	internal interface PvQ
	{
		void Jf(PNE d);
		void JS(PlN d);
	}

	/// <summary>A keyword that takes over some of its child keywords (rsb:first, rsb:else, ...).</summary>
	internal interface Pvt
	{
		void lO(PdY d);
	}

	/// <summary>A keyword that calls an operation.</summary>
	internal interface tt
	{
	}

	internal delegate void PRQ(PNE d);
	internal delegate bool PRP(IM d, PNE m);

	/// <summary>The file a script node comes from: bnu is its path, bnv its folder.</summary>
	internal sealed class PdF
	{
		internal string bnu;
		internal string bnv;
	}

	/// <summary>An attribute of a script node.</summary>
	internal sealed class PdP
	{
		private readonly string name, value;
		public PdP(string name, string value)
		{
			this.name = name;
			this.value = value;
		}
		public string y() { return name; }
		public string s() { return value; }
	}

	/// <summary>A script node: its keyword name, attributes (bms), children, parent and run-time object (bmu).</summary>
	internal sealed class PdY
	{
		internal string name;
		internal PdF bmv;
		internal int Q;
		internal PCk bms = new PCk();
		internal PvQ bmu;
		internal PdY parent;
		internal PCk children = new PCk();

		public PCk s() { return children; }
		public PdY o() { return parent; }
		/// <summary>Takes a child out of the normal run order (its keyword handles it).</summary>
		public void j(PdY child) { children.Remove(child); }

		internal string Attr(string attr)
		{
			foreach (PdP a in bms)
			{
				if (PAM.I(a.y(), attr))
					return a.s();
			}
			return null;
		}
	}

	/// <summary>
	/// An attribute value that may hold [item.attr] or [attr] references, read from the context's
	/// items when evaluated; "| filter" parts after a name are ignored.
	/// </summary>
	internal sealed class PRE
	{
		/// <summary>
		/// Only innermost brackets match, so "[a[b]]" resolves "[b]" and leaves the outer brackets
		/// as text.
		/// </summary>
		private static readonly Regex reference = new Regex(@"\[([^\[\]]+)\]");
		private readonly string text;
		public PRE(string text, PdY node) { this.text = text ?? ""; }
		public bool b() { return reference.IsMatch(text); }
		public string k(PNE d)
		{
			// With no running script, or no reference in the text, the text is returned unchanged.
			if (d == null || !b())
				return text;
			return reference.Replace(text, delegate (Match m)
			{
				// For example, "[_input.name | upper]" reads name of the _input item; the filter
				// part is dropped.
				string name = m.Groups[1].Value.Split('|')[0].Trim();
				// An unknown item or attribute becomes "", never the bracketed text.
				return d.Value(name) ?? "";
			});
		}
		public override string ToString() { return text; }
	}

	/// <summary>Settings of a script run: g is the auth token, U the root folder, O the caller.</summary>
	internal sealed class PlS
	{
		internal string g;
		internal string U;
		internal object O;
		/// <summary>
		/// This is a shallow copy, so O refers to the same caller object in both.
		/// </summary>
		public static PlS o(PlS from)
		{
			PlS copy = new PlS();
			copy.g = from.g;
			copy.U = from.U;
			copy.O = from.O;
			return copy;
		}
	}

	/// <summary>Per-call HTTP settings of rsb:call (op, user, password, token, method, auth, headers, proxy).</summary>
	internal sealed class PUo
	{
		internal string o, B, n, D, F, Q, G, h, e;
		internal int M, u, f, I;
	}

	/// <summary>A parsed attribute reference "item.attr#": t the whole name, W the attribute, m qualified, H indexed.</summary>
	internal sealed class Plj
	{
		internal string t, W;
		internal bool m, H;
	}

	/// <summary>A feed formatter (rsb:call format=...).</summary>
	internal interface PUl
	{
		string OW(PNZ d, object m);
		string Je();
		string JN(PNZ d);
	}

	/// <summary>An item handed to a formatter.</summary>
	internal sealed class PNZ
	{
		internal readonly PRl item;
		public PNZ(PRl item) { this.item = item; }
	}

	/// <summary>rsb:call's remote (return/diff) call. No remote script server is part of this provider, so it refuses.</summary>
	internal sealed class PRk
	{
		public static int j = 0, D = 1;
		internal int G, p;
		internal string O;
		internal bool bch;
		private readonly string op;
		public PRk(string folder, string op) { this.op = op; }
		/// <summary>
		/// This always throws, so a remote rsb:call fails at run time.
		/// </summary>
		public void k(PNE d) { throw new IM("rsb:call", "The operation " + op + " cannot be called remotely: no script server is configured."); }
		public int I() { return 0; }
		public PRl F(int index) { return null; }
	}

	/// <summary>A loaded operation of rsb:call: Oz runs it on the context's input item and hands each row to the running call.</summary>
	internal sealed class PvU
	{
		private readonly PN op;
		public PvU(PN op) { this.op = op; }
		public void Oz(PNE d, bool unused)
		{
			// Only the innermost running call receives rows. With no call on the stack, rows are
			// dropped.
			Pvh call = d.call.Count > 0 ? d.call.Peek() : null;
			// Under a caller, the operation shares its connection and statement. Standalone, it
			// runs with neither.
			PvS context = d.caller != null ? d.caller.Child(d.L()) : new PvS(d.L());
			context.sink = delegate (PNk row)
			{
				if (call != null)
					call.Bg(d, PRl.F(row, false));
			};
			PvS.Run(op, context);
		}
	}

	/// <summary>
	/// A running script: the item stacks (input tU/D, output tQ/F, meta tE/P, calls tj/o), the
	/// named items (X/D, table w()), and the rows it pushes (tk).
	/// </summary>
	internal sealed class PNE
	{
		internal PvS caller;
		internal PlS bdp = new PlS();
		internal PAl bdo = new PAl();
		internal readonly Stack<Pvh> call = new Stack<Pvh>();
		private readonly Stack<PRl> inputs = new Stack<PRl>();
		private readonly Stack<PRl> outputs = new Stack<PRl>();
		private readonly Stack<PRl> metas = new Stack<PRl>();
		private readonly Items items = new Items();
		private readonly PRl input;
		internal readonly List<PNk> pushed = new List<PNk>();
		internal string method;
		internal int line;
		private int counter;
		private readonly Stack<PUo> calls = new Stack<PUo>();

		internal sealed class Items : Dictionary<string, PRl>
		{
			/// <summary>
			/// Item names ignore case, so [_INPUT.x] and [_input.x] read the same item.
			/// </summary>
			public Items() : base(StringComparer.OrdinalIgnoreCase) { }
			public void h(string name, PRl item) { this[name] = item; }
			public void R(string name) { if (name != null) Remove(name); }
		}

		public PNE(PvS caller, PRl input, string method)
		{
			this.caller = caller;
			this.input = input;
			this.method = method;
			// Registering the input as "_input" lets scripts reference [_input.attr].
			items.h("_input", input);
			e.h("_mirorel", new PRj());
		}

		/// <summary>Objects of the run (e.g. "_mirorel", the user it runs for).</summary>
		internal PAl e = new PAl();
		internal string bdy { get { return method; } }
		internal PRl Q { get { return input; } }
		internal PvS q() { return caller; }
		/// <summary>A new run with the same caller, another input item and method.</summary>
		internal PNE o(PvS runCaller, PRl runInput, string runMethod) { return new PNE(runCaller, runInput, runMethod); }
		/// <summary>The request item, and named HTTP items ("" the headers, "_response" the response).</summary>
		internal PRl I() { return X("_request"); }
		/// <summary>
		/// An empty name means the headers item.
		/// </summary>
		internal PRl I(string name) { return X(name.Length == 0 ? "_headers" : name); }

		public void s() { }
		public void tc(int line) { this.line = line; }
		public Items w() { return items; }
		/// <summary>
		/// X creates a missing item on first use. D below returns null instead, so lookups through
		/// D never add items.
		/// </summary>
		public PRl X(string name)
		{
			PRl item;
			if (!items.TryGetValue(name, out item))
			{
				item = new PRl(name);
				items.h(name, item);
			}
			return item;
		}
		public PRl D(string name)
		{
			PRl item;
			return items.TryGetValue(name, out item) ? item : null;
		}
		/// <summary>
		/// Names are unique per run only, e.g. "tmp1", "tmp2".
		/// </summary>
		public string tt(string prefix) { return prefix + (++counter); }
		/// <summary>
		/// With an empty stack the run's input is current. The output falls back to the current
		/// input, so rsb:set and rsb:push then act on the input item.
		/// </summary>
		public PRl L() { return inputs.Count > 0 ? inputs.Peek() : input; }
		public PRl b() { return outputs.Count > 0 ? outputs.Peek() : L(); }
		public PRl R() { return metas.Count > 0 ? metas.Peek() : X("_meta"); }
		public void tU(PRl item) { inputs.Push(item); }
		public void tQ(PRl item) { outputs.Push(item); }
		public void tE(PRl item) { metas.Push(item); }
		public void tj(Pvh c) { call.Push(c); }
		/// <summary>
		/// These pops throw InvalidOperationException on an empty stack, so every push must be
		/// paired. Only k tolerates an extra pop.
		/// </summary>
		public void D() { inputs.Pop(); }
		public void F() { outputs.Pop(); }
		public void P() { metas.Pop(); }
		public void o() { call.Pop(); }
		public void j(PUo settings) { calls.Push(settings); }
		public void k(PUo settings) { if (calls.Count > 0) calls.Pop(); }
		public PvR n() { return null; }
		/// <summary>No feed formatters are installed, so a format name finds none.</summary>
		public PUl F(string format) { return null; }
		/// <summary>Pushes a copy of an item as a row of the script.</summary>
		public void tk(PRl item) { pushed.Add(item.Copy()); }
		public void tl(PRl item) { tk(item); }

		/// <summary>Reads "item.attr" or "attr" (from the current output item, then the input item).</summary>
		internal string Value(string name)
		{
			// The name is read as "item.attr" only when a dot follows at least one character. If
			// no such item exists, the whole name, dot included, is read as a plain attribute. For
			// example, "x.y" with no item x reads attribute "x.y".
			int dot = name.IndexOf('.');
			if (dot > 0)
			{
				PRl item = D(name.Substring(0, dot));
				if (item != null)
					return item.lg(name.Substring(dot + 1));
			}
			return b().lg(name) ?? L().lg(name);
		}

		/// <summary>Runs the children of a node in order.</summary>
		internal void Children(PdY node)
		{
			// The loop runs over a snapshot, so a keyword that takes a child out (PdY.j) while
			// running does not break the loop. Plain elements without a keyword are skipped.
			foreach (PdY child in new List<object>(node.s().ToArray()).ConvertAll(o => (PdY)o))
			{
				if (child.bmu != null)
					child.bmu.Jf(this);
			}
		}
	}

	/// <summary>rsb:script: the root runs every child; a method block runs only for its method.</summary>
	internal sealed class PCP : PvQ
	{
		private readonly PdY node;
		public PCP(PdY node) { this.node = node; }
		public void Jf(PNE d)
		{
			string method = node.Attr("method");
			// A block without a method attribute runs for every method.
			if (method == null || PAM.I(method, d.method))
				d.Children(node);
		}
		public void JS(PlN d) { d.D("rsb:script"); }
	}

	/// <summary>rsb:set attr="[item.]name" value="...": sets an attribute of the current item.</summary>
	internal sealed class SetKeyword : PvQ
	{
		private readonly PdY node;
		public SetKeyword(PdY node) { this.node = node; }
		public void Jf(PNE d)
		{
			string attr = new PRE(node.Attr("attr"), node).k(d);
			string value = new PRE(node.Attr("value") ?? "", node).k(d);
			// "item.attr" writes to the named item, creating it if needed. A bare name writes to
			// the current output item. A missing value sets "".
			int dot = attr.IndexOf('.');
			if (dot > 0)
				d.X(attr.Substring(0, dot)).Qm(attr.Substring(dot + 1), value);
			else
				d.b().Qm(attr, value);
		}
		public void JS(PlN d) { d.D("rsb:set"); }
	}

	/// <summary>rsb:push: pushes the current output item.</summary>
	internal sealed class PushKeyword : PvQ
	{
		/// <summary>
		/// The output item is not cleared after pushing, so the next rsb:set builds on this row's
		/// values.
		/// </summary>
		public void Jf(PNE d) { d.tk(d.b()); }
		public void JS(PlN d) { d.D("rsb:push"); }
	}

	/// <summary>rsb:throw code="..." desc="...".</summary>
	internal sealed class ThrowKeyword : PvQ
	{
		private readonly PdY node;
		public ThrowKeyword(PdY node) { this.node = node; }
		public void Jf(PNE d) { throw new IM(new PRE(node.Attr("code") ?? "", node).k(d), new PRE(node.Attr("desc") ?? "", node).k(d)); }
		public void JS(PlN d) { d.D("rsb:throw"); }
	}

	/// <summary>A keyword whose children run when it runs: rsb:first (PNI), rsb:last (Pgl), rsb:else (PRW), rsb:finally (PNY), rsb:info.</summary>
	internal class BlockKeyword : PvQ
	{
		protected readonly PdY node;
		public BlockKeyword(PdY node) { this.node = node; }
		public virtual void Jf(PNE d)
		{
			if (node != null)
				d.Children(node);
		}
		public void JS(PlN d) { d.D(node == null ? "" : node.name); }
	}

	internal sealed class PNI : BlockKeyword { public PNI(PdY node) : base(node) { } }
	internal sealed class Pgl : BlockKeyword { public Pgl(PdY node) : base(node) { } }
	internal sealed class PRW : BlockKeyword { public PRW(PdY node) : base(node) { } }
	internal sealed class PNY : BlockKeyword { public PNY(PdY node) : base(node) { } }

	/// <summary>rsb:catch code="...": handles an operation error whose code matches (or any, with "*").</summary>
	internal sealed class Pvj : BlockKeyword
	{
		private IM error;
		private bool handled;
		public Pvj(PdY node) : base(node) { }
		public void o(IM ex) { error = ex; }
		public override void Jf(PNE d)
		{
			string code = node.Attr("code") ?? "*";
			// "*" (or no code) matches any error.
			handled = code == "*" || PAM.I(code, error == null ? null : error.code);
			if (handled)
			{
				// The error is recorded before the children run, so they can read [_error.code]
				// and [_error.message].
				d.X("_error").Qm("code", error.code);
				d.X("_error").Qm("message", error.Message);
				d.Children(node);
			}
		}
		public bool lO() { return handled; }
	}

	/// <summary>A parsed script file: its tree, its rsb:info columns and inputs, and a run.</summary>
	internal sealed class PdR
	{
		private readonly PdY root;

		private PdR(PdY root) { this.root = root; }

		public static PdR Load(string path)
		{
			if (!File.Exists(path))
				throw new IM("rsb:script", "The script " + path + " does not exist.");
			XmlDocument document = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading a script.
			document.XmlResolver = null;
			try
			{
				document.Load(path);
			}
			catch (XmlException ex)
			{
				// Parse errors are rethrown as IM so the message names the script.
				throw new IM("rsb:script", "The script " + path + " is not valid XML: " + ex.Message);
			}
			PdF file = new PdF();
			file.bnu = Path.GetFullPath(path);
			file.bnv = Path.GetDirectoryName(file.bnu);
			return new PdR(Build(document.DocumentElement, null, file));
		}

		private static PdY Build(XmlElement element, PdY parent, PdF file)
		{
			PdY node = new PdY();
			node.name = element.Name;
			node.parent = parent;
			node.bmv = file;
			foreach (XmlAttribute attribute in element.Attributes)
			{
				// Namespace declarations are not keyword attributes, so Attr never sees them.
				if (!attribute.Name.StartsWith("xmlns"))
					node.bms.Add(new PdP(attribute.Name, attribute.Value));
			}
			// rsb:script exists before its children (rsb:restrict checks it is at the top); other
			// keywords are made after theirs, so they see them.
			bool script = PAM.I(node.name, "rsb:script");
			if (script)
				node.bmu = Keyword(node);
			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
					node.children.Add(Build((XmlElement)child, node, file));
			}
			if (!script)
				node.bmu = Keyword(node);
			// The children run through a snapshot because lO may take a child out of the list.
			if (node.bmu is Pvt)
			{
				foreach (PdY child in new List<object>(node.children.ToArray()).ConvertAll(o => (PdY)o))
					((Pvt)node.bmu).lO(child);
			}
			return node;
		}

		/// <summary>The run-time object of a keyword; plain elements (attr, input, output) have none.</summary>
		private static PvQ Keyword(PdY node)
		{
			// Keyword names are matched regardless of case. Unknown names get no run-time object
			// and are skipped by Children.
			switch (node.name.ToLower())
			{
				case "rsb:script": return new PCP(node);
				case "rsb:set": return new SetKeyword(node);
				case "rsb:call": return new Pvh(node);
				case "rsb:push": return new PushKeyword();
				case "rsb:throw": return new ThrowKeyword(node);
				case "rsb:first": return new PNI(node);
				case "rsb:last": return new Pgl(node);
				case "rsb:else": return new PRW(node);
				case "rsb:finally": return new PNY(node);
				case "rsb:catch": return new Pvj(node);
				case "rsb:restrict": return new PCQ(node);
				default: return null;
			}
		}

		/// <summary>The script's rsb:info: one item per attr (info:type output) and input (info:type input).</summary>
		public PNk[] Info()
		{
			List<PNk> result = new List<PNk>();
			foreach (PdY info in root.s())
			{
				if (!PAM.I(info.name, "rsb:info"))
					continue;
				foreach (PdY child in info.s())
				{
					PNk item = new PNk();
					// Only elements named "input" are inputs. Everything else under rsb:info is
					// described as an output column.
					item.Qm("info:type", PAM.I(child.name, "input") ? "input" : "output");
					foreach (PdP attribute in child.bms)
						item.Qm(attribute.y(), attribute.s());
					// This is set after the copied attributes, so the name wins over any explicit
					// info:name or columnname.
					item.Qm("info:name", child.Attr("name"));
					item.Qm("columnname", child.Attr("name"));
					result.Add(item);
				}
			}
			return result.ToArray();
		}

		/// <summary>Runs the script for a method (GET, POST, MERGE, DELETE) and returns the rows it pushes.</summary>
		public List<PNk> Run(PvS caller, PNk input, string method)
		{
			PRl item = new PRl("_input");
			// The caller's values are copied into a fresh "_input" item, so the script cannot
			// change the caller's PNk.
			item.lm(input);
			PNE context = new PNE(caller, item, method);
			// Relative paths in the script resolve against the script's own folder.
			context.bdp.U = root.bmv.bnv;
			// The root element must be a keyword, normally rsb:script. A plain root has no
			// run-time object to start.
			root.bmu.Jf(context);
			return context.pushed;
		}
	}

	/// <summary>Script helpers for the keywords.</summary>
	internal static class Plh
	{
		/// <summary>The operations rsb:call can name.</summary>
		private static readonly Dictionary<string, Type> operations = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ "xmlGet", typeof(XmlGet) },
			{ "xmlGetColumns", typeof(XmlGetColumns) },
			{ "xmlOpen", typeof(XmlOpen) },
			{ "xmlSet", typeof(XmlSet) },
			{ "xmlClose", typeof(YQE) },
			{ "xmlDOMSearch", typeof(YQf) },
			{ "xmlDOMGet", typeof(YQX) }
		};

		public static bool c(string value) { return string.IsNullOrEmpty(value); }

		public static int w(string value)
		{
			int result;
			// Text that is not a number reads as 0. Use cY to tell "0" from bad input.
			return int.TryParse(value, out result) ? result : 0;
		}

		public static bool cY(string value)
		{
			int result;
			return int.TryParse(value, out result);
		}

		/// <summary>An item name without its brackets and blanks.</summary>
		public static string cn(string name) { return (name ?? "").Trim().Trim('[', ']').Trim(); }

		public static PCk am(string list, string separator)
		{
			PCk result = new PCk();
			foreach (string part in oU.u(list, true, (separator ?? ",").ToCharArray(), true, true))
				result.Add(part);
			return result;
		}

		public static Plj cs(string reference)
		{
			if (c(reference))
				return null;
			Plj parsed = new Plj();
			parsed.t = reference;
			// For example, "item.attr#" gives m true, H true and W "attr#". A leading dot, as in
			// ".x", is not qualified.
			parsed.m = reference.IndexOf('.') > 0;
			parsed.H = reference.EndsWith("#");
			parsed.W = parsed.m ? reference.Substring(reference.IndexOf('.') + 1) : reference;
			return parsed;
		}

		/// <summary>An item's attributes as a sorted query string.</summary>
		public static string A(PNk item)
		{
			List<string> pairs = new List<string>();
			PCk names = item.Qr("*", true);
			for (int i = 0; i < names.o(); i++)
				pairs.Add(oU.PE((string)names.j(i)) + "=" + oU.PE(item.lg((string)names.j(i))));
			// The ordinal sort makes two items with the same attributes give the same string,
			// whatever order they were set in.
			pairs.Sort(StringComparer.Ordinal);
			return string.Join("&", pairs.ToArray());
		}

		public static string F(string value) { return oU.PE(value); }

		/// <summary>Loads the operation rsb:call names.</summary>
		public static PvU R(PNE d, string folder, string op)
		{
			Type type;
			// A null or unlisted name throws IM. Names ignore case, so "XMLGET" finds XmlGet.
			if (op == null || !operations.TryGetValue(op, out type))
				throw new IM("rsb:call", "Unknown operation " + op + ".");
			// Each call builds a new operation instance, so no state is shared between calls.
			return new PvU((PN)Activator.CreateInstance(type));
		}

		public static string V(string path) { return Path.GetDirectoryName(path); }
		public static string aa(PNE d, string value) { return value; }
		public static string cQ(string path) { return (path ?? "").Replace('\\', '/'); }
		/// <summary>
		/// Text that is not valid Base64 throws FormatException.
		/// </summary>
		public static string cr(string base64) { return Encoding.UTF8.GetString(Convert.FromBase64String(base64)); }
	}

	/// <summary>Writes keywords as code (script compilation); D reports a keyword the writer cannot write.</summary>
	internal abstract class PlN
	{
		protected readonly StringBuilder code = new StringBuilder();
		/// <summary>
		/// Every keyword's JS ends here, so writing any keyword throws IM.
		/// </summary>
		public void D(string keyword) { throw new IM("rsb:compile", keyword + " cannot be compiled by this writer."); }
		public void u(string name) { }
		public string s() { return "context"; }
		public override string ToString() { return code.ToString(); }
	}

	/// <summary>Writes C#.</summary>
	internal sealed class Plg : PlN
	{
		private int indent;
		public Plg P(PdY node) { code.Append("// line " + node.Q); return this; }
		public Plg G() { code.AppendLine(); code.Append(new string(' ', indent * 2)); return this; }
		public Plg k(string text) { code.Append(text); return this; }
		public Plg k() { code.Append(";"); return G(); }
		public Plg M(string type, params object[] args)
		{
			code.Append("new ").Append(type).Append("(");
			for (int i = 0; i < args.Length; i++)
				code.Append(i > 0 ? ", " : "").Append(args[i] == null ? "null" : args[i] is string ? "\"" + args[i] + "\"" : args[i].ToString());
			code.Append(")");
			return this;
		}
		public Plg F(int level) { indent += level; return this; }
		public Plg u() { indent++; return this; }
		/// <summary>
		/// The indent is reduced before the new line, so the closing line is already outdented.
		/// </summary>
		public Plg c() { indent--; return G(); }
		public void T() { }
		public Plg E() { code.Append(s()); return this; }
		public string I() { return s(); }
		public string V(string name) { return name; }
		public string R(string name) { return name; }
		public string u(string type, object[] args)
		{
			// The code only grows, so the current length yields a new name each call. For example,
			// at length 40 the name is "init40".
			string name = "init" + code.Length;
			code.Append("var " + name + " = ");
			M(type, args);
			return name;
		}
	}

	/// <summary>Writes JavaScript calls.</summary>
	internal sealed class PlC : PlN
	{
		public PlC k(string text) { code.Append(text); return this; }
		public PlC k() { code.AppendLine(";"); return this; }
	}

	/// <summary>Writes Java calls.</summary>
	internal sealed class PlA : PlN
	{
		public PlA k(string text) { code.Append(text); return this; }
		public PlA k() { code.AppendLine(";"); return this; }
	}
}
