using System;

namespace dvo170p
{
	/// <summary>
	/// The web request a script runs for. Scripts run by this provider are never served by a web
	/// server, so there is no current request.
	/// </summary>
	internal static class PZW
	{
		/// <summary>
		/// Always null, so every caller must handle having no request.
		/// </summary>
		public static PNl F() { return null; }
	}

	/// <summary>A web request: its user (i), URL (y), role check (p) and response (b).</summary>
	internal abstract class PNl
	{
		public abstract string i();
		public abstract PNp y();
		public abstract bool p(string role);
		public abstract PNq b();
	}

	/// <summary>A request URL: header/query values (m, Q), full path (T), base path (D), query (A), address (P), method (X).</summary>
	internal abstract class PNp
	{
		public abstract string m(string name);
		public abstract string Q(string name);
		public abstract string A();
		public abstract string P();
		public abstract string X();
		public abstract string T();
		public abstract string D();
	}

	/// <summary>A response: f sets its status.</summary>
	internal abstract class PNq
	{
		public abstract void f(int code, string description);
	}

	/// <summary>Names of the inputs and outputs of the authorization scripts rsb:restrict calls.</summary>
	internal static class Plt
	{
		public const string D = "user";
		public const string C = "role";
		public const string O = "url";
		public const string Y = "method";
		public const string x = "file";
		public const string N = "authtoken";
		public const string R = "users";
		public const string t = "roles";
		public const string b = "success";
		public const string A = "message";
		public const string S = "detail";
		public const string G = "password";
		public const string e = "scheme";
		public const string i = "tokeninpath";
		public const string V = "x-authtoken";
		public const string U = "authtoken";
	}

	/// <summary>The authorization scripts rsb:restrict runs: O authorizes a user for a file, v logs a user in.</summary>
	internal static class PNS
	{
		public const string O = "authorize.rsb";
		public const string v = "login.rsb";
	}

	/// <summary>The user a script runs for.</summary>
	internal sealed class PRj
	{
		internal string R;
	}

	/// <summary>Keyword placement checks.</summary>
	internal static class Pgo
	{
		/// <summary>A keyword that must sit in a script needs a parent node.</summary>
		public static void o(PdY parent)
		{
			if (parent == null)
				throw new IM("rsb:script", "The keyword must be inside rsb:script.");
		}
	}

	/// <summary>
	/// Runs scripts for a running script (rsb:restrict's authorization scripts): BS reads them
	/// from the script's folder; a script that is not installed gives no rows.
	/// </summary>
	internal sealed class PvX : PvS
	{
		private readonly PNE script;

		public PvX(PNE script) : base(script.L())
		{
			this.script = script;
			// The script runs on its caller's connection, or on none when there is no caller.
			connection = script.caller == null ? null : script.caller.connection;
		}

		public override PNk[] BS(string name, PNk scriptInput, PvS caller)
		{
			string path = oU.A(script.bdp.U, name);
			// A missing script gives null, not an empty array.
			if (!System.IO.File.Exists(path))
				return null;
			// The input is copied so the called script cannot change the caller's item. Only its
			// own attributes are passed, not linked ones. These scripts always run as GET.
			return PdR.Load(path).Run(this, scriptInput.Copy(), "GET").ToArray();
		}
	}
}
