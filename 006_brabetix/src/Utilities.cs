using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using EvdeFen.Sql;

namespace brabetix
{
    /// <summary>Static helpers of the runtime (text tests, formatting, parsing, escaping, files).</summary>
    internal static class RO
    {
        public static bool wX(string s) { return string.IsNullOrEmpty(s); }
        public static bool sQ(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
        /// <summary>Fills {0}, {1}, ... of a format with the values.</summary>
        public static string so(string format, params string[] args)
        {
            if (format == null) return null;
            // Only {digits} placeholders are replaced, and one with no matching argument stays as
            // written: so("{0}-{2}", "a") gives "a-{2}".
            return System.Text.RegularExpressions.Regex.Replace(format, @"\{(\d+)\}", m =>
            {
                int i = int.Parse(m.Groups[1].Value);
                return args != null && i < args.Length ? args[i] : m.Value;
            });
        }
        public static bool K(string s, bool def)
        {
            // Accepts true/false and yes/no in any case, and 1/0, after trimming; anything else
            // gives def.
            if (wX(s)) return def;
            s = s.Trim();
            if (sQ(s, "true") || s == "1" || sQ(s, "yes")) return true;
            if (sQ(s, "false") || s == "0" || sQ(s, "no")) return false;
            return def;
        }
        public static int x(string s, int def)
        {
            int v;
            // Invariant culture, surrounding blanks and a leading sign allowed: " -42 " gives -42,
            // while "4.2" or "1,000" gives def.
            return !wX(s) && int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }
        public static int wO(string s) { return x(s, 0); }
        /// <summary>
        /// Tells only whether the trimmed text is a whole number in long range, read with the
        /// current culture.
        /// </summary>
        public static bool ww(string s) { long v; return !wX(s) && long.TryParse(s.Trim(), out v); }
        public static string fM(Exception ex) { return ex == null ? "" : ex.Message; }
        /// <summary>The name an object reports its errors under (its class name).</summary>
        public static string Of(object o) { return o == null ? "" : o.GetType().Name; }
        /// <summary>Parses a date (invariant culture, then the current one).</summary>
        public static DateTime fB(string s)
        {
            DateTime d;
            // Invariant culture is tried first. Text it cannot read goes to the current culture,
            // which throws when that fails too, including for null.
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            return DateTime.Parse(s, CultureInfo.CurrentCulture);
        }
        /// <summary>Formats a date by a .NET format pattern.</summary>
        public static string Df(DateTime d, string format) { return d.ToString(format, CultureInfo.InvariantCulture); }
        public static string[] sN(string s, string sep)
        {
            // Null gives an empty array; an empty string gives one empty element, and empty
            // entries are kept.
            if (s == null) return new string[0];
            return s.Split(new string[] { sep }, StringSplitOptions.None);
        }
        public static string ss(string s, string def) { return wX(s) ? def : s; }
        /// <summary>Escapes text for XML.</summary>
        public static string wg(string s) { return s == null ? null : System.Security.SecurityElement.Escape(s); }
        /// <summary>Turns XML entities back into text.</summary>
        public static string wB(string s) { return s == null ? null : System.Net.WebUtility.HtmlDecode(s); }
        /// <summary>A (dotted) column name as the service writes it in a result: lower case.</summary>
        public static string wR(string s) { return s == null ? null : s.ToLowerInvariant(); }
        public static string wq(string s) { return s; }
        /// <summary>A simple name: characters other than letters, digits and _ become _.</summary>
        public static string wd(string s)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder();
            // Letters and digits are tested by Unicode category, so accented letters stay: "a-b c"
            // gives "a_b_c".
            foreach (char c in s) sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            return sb.ToString();
        }
        public static string wL(string s) { return s ?? ""; }
        public static string d(string s, string from, string to) { return s == null ? null : s.Replace(from, to); }
        /// <summary>
        /// Empty or unreadable text gives def.
        /// </summary>
        public static Js sU(string s, Js def) { Js v = Js.R(s, false, true); return v ?? def; }
        public static byte[] fk(string s) { return s == null ? null : Encoding.UTF8.GetBytes(s); }
        public static bool A(string path) { return !wX(path) && File.Exists(path); }
        public static void O(object factory, string text, string path) { File.WriteAllText(path, text); }
        public static void L(string text, string path) { File.WriteAllText(path, text ?? ""); }
        public static string DU(byte[] bytes, string encoding) { return Encoding.GetEncoding(encoding).GetString(bytes); }
        /// <summary>
        /// Copies the connection-level HTTP settings (timeout, proxy, firewall, SSL) of the factory store into the
        /// request settings when the request does not set them itself.
        /// </summary>
        public static void r(object factory, CIx settings, bool overwrite)
        {
            CIx from = factory as CIx;
            // Only a CIx factory is copied from, and copying a store onto itself is skipped.
            if (from == null || settings == null || ReferenceEquals(from, settings)) return;
            foreach (string key in new string[] { "timeout", "sslservercert", "proxyserver", "proxyport", "proxyuser", "proxypassword", "proxy_server", "proxy_port", "logfile", "verbosity", "connectionid" })
            {
                string v = from.Cn(key);
                // A key the factory lacks (null) is never copied. Without overwrite, a request
                // value counts as set unless Cn gives null, so an empty value is kept.
                if (v != null && (overwrite || settings.Cn(key) == null))
                    settings.Wl(key, v);
            }
        }
    }

    /// <summary>String helpers: M substring(start,end), v substring(start), K split, b equals ignoring case.</summary>
    internal static class CDy
    {
        /// <summary>
        /// end is exclusive, so M("abcdef", 1, 3) gives "bc"; an end below start throws.
        /// </summary>
        public static string M(string s, int start, int end) { return s.Substring(start, end - start); }
        public static string v(string s, int start) { return s.Substring(start); }
        public static string[] K(string s, string sep) { return RO.sN(s, sep); }
        public static bool b(string a, string b) { return RO.sQ(a, b); }
    }

    /// <summary>The message of an exception.</summary>
    internal static class CKN
    {
        public static string K(Exception ex) { return RO.fM(ex); }
    }

    /// <summary>Error of the runtime with a code (r() the message, i() the code).</summary>
    internal class JI : Exception
    {
        private readonly string code;
        public JI(string code, string message) : base(message) { this.code = code; }
        public JI(string code, string message, Exception inner) : base(message, inner) { this.code = code; }
        public string r() { return Message; }
        public string i() { return code; }
    }

    /// <summary>Language of the messages (g sets it, T the current one).</summary>
    internal static class JQ
    {
        public static string T = "en";
        public static void g(string language) { T = language; }
        public static JI I(CI translator, string code, string message, object[] args)
        {
            // With no args the message is used verbatim; with args its braces are format items.
            return new JI(code, args == null || args.Length == 0 ? message : string.Format(message, args));
        }
    }

    /// <summary>Errors of the ADO.NET layer: b(code) by number, r(ex) wraps.</summary>
    internal static class Htx
    {
        public static Exception b(int code)
        {
            switch (code)
            {
                case 200: return new InvalidOperationException("Transactions are not supported.");
                case 201: return new InvalidOperationException("The connection is not open.");
                default: return new InvalidOperationException("Error " + code + ".");
            }
        }
        public static Exception r(Exception ex)
        {
            // Data-access, argument and operation errors pass through unchanged; anything else is
            // wrapped, keeping its message and inner exception.
            if (ex is System.Data.Common.DbException || ex is ArgumentException || ex is InvalidOperationException) return ex;
            return new System.Data.CData.DynamicsCRM.DynamicsCRMException(ex.Message, ex);
        }
    }

    /// <summary>Log file writer: K(file) the logger of a file, A(level, text), m(level, format, args).</summary>
    internal sealed class Ha
    {
        private static readonly Hashtable loggers = new Hashtable();
        private readonly string file;
        private Ha(string file) { this.file = file; }
        public static Ha K(string file)
        {
            lock (loggers)
            {
                // There is one logger per file name, so its lock serializes all writes to that
                // file within the process.
                Ha h = (Ha)loggers[file];
                if (h == null) loggers[file] = h = new Ha(file);
                return h;
            }
        }
        public void A(int level, string text)
        {
            lock (this)
                File.AppendAllText(file, DateTime.Now.ToString("s") + " [" + level + "] " + text + Environment.NewLine);
        }
        public void m(int level, string format, params string[] args) { A(level, RO.so(format, args)); }
    }

    /// <summary>
    /// Read/write lock of the login cache and the cache itself: Q/t take and release a read lock, f/g a write
    /// lock; v(key) reads and K(key, data) stores the login data of a url;user;password.
    /// </summary>
    internal sealed class sz
    {
        private static readonly sz one = new sz();
        /// <summary>
        /// Recursion is allowed, so a thread may take the lock again, and each entry needs its own
        /// release.
        /// </summary>
        private readonly System.Threading.ReaderWriterLockSlim rw = new System.Threading.ReaderWriterLockSlim(System.Threading.LockRecursionPolicy.SupportsRecursion);
        private readonly Hashtable cache = new Hashtable();
        public static sz s() { return one; }
        public void Q() { rw.EnterReadLock(); }
        /// <summary>
        /// The lock is released only when held, so calling t or g without it does nothing instead
        /// of throwing.
        /// </summary>
        public void t() { if (rw.IsReadLockHeld) rw.ExitReadLock(); }
        public void f() { rw.EnterWriteLock(); }
        public void g() { if (rw.IsWriteLockHeld) rw.ExitWriteLock(); }
        /// <summary>
        /// The cache has its own lock, independent of the read/write lock above.
        /// </summary>
        public CIx v(string key) { lock (cache) return (CIx)cache[key]; }
        public void K(string key, CIx data) { lock (cache) cache[key] = data; }
    }

    /// <summary>Creates an empty option store.</summary>
    internal static class sx
    {
        public static CIx O() { return new CIx(); }
    }

    /// <summary>Date value of the runtime (ticks, UTC): L() now, R parses, M the largest date, nm formats.</summary>
    internal sealed class Js
    {
        private readonly DateTime value;
        public Js() : this(DateTime.UtcNow.Ticks) { }
        public Js(long ticks) { value = new DateTime(ticks, DateTimeKind.Utc); }
        public long f() { return value.Ticks; }
        public static Js L() { return new Js(); }
        /// <summary>The largest date the service accepts.</summary>
        public static Js M(string s, bool local) { return new Js(new DateTime(9999, 12, 31, 23, 59, 59, DateTimeKind.Utc).Ticks); }
        public static Js R(string s, bool local, bool lenient)
        {
            DateTime d;
            // Text without a zone is taken as UTC and text with one is converted to UTC; empty or
            // unreadable text gives null.
            if (RO.wX(s) || !DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out d))
                return null;
            return new Js(d.Ticks);
        }
        /// <summary>Formats with a Java-style pattern (quoted literals in ').</summary>
        public Js N() { return this; }
        public string h(string pattern, bool utc) { return nm(pattern); }
        public string nm(string pattern)
        {
            if (RO.wX(pattern)) pattern = "yyyy-MM-dd'T'HH:mm:ss";
            // An empty pattern gives the ISO form with T and seconds and no zone. Other quoted
            // literals are also taken literally by the .NET formatter.
            return value.ToString(pattern.Replace("'T'", "\\T"), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Global options of the provider.</summary>
    internal static class HOv
    {
        public static readonly DbOptionBuilder S = new DbOptionBuilder();
    }

    /// <summary>Names of the schema collections.</summary>
    internal static class LG
    {
        public const string E = "MetaDataCollections";
    }

    /// <summary>Functions registered for every connection.</summary>
    internal static class PG
    {
        public static void A(IFunction function) { FunctionRegistry.Register(function); }
    }

    /// <summary>A config command "name" or "name=value".</summary>
    internal sealed class CKQ
    {
        internal readonly string Name;
        internal readonly string Value;
        public CKQ(string command)
        {
            int i = command == null ? -1 : command.IndexOf('=');
            // Name and value are trimmed around the first =, so "a = b=c" gives a and "b=c".
            // Without =, the whole command is the untrimmed name and Value is null.
            Name = i < 0 ? command : command.Substring(0, i).Trim();
            Value = i < 0 ? null : command.Substring(i + 1).Trim();
        }
    }
}
