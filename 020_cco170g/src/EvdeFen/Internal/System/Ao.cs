using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using EvdeFen.Internal.Services;

namespace EvdeFen.Internal.System
{
    /// <summary>
    /// Text, JSON, file and lock helpers of the operation runtime.
    /// </summary>
    internal static class Ao
    {
        /// <summary>
        /// Whether the text is null or empty.
        /// </summary>
        public static bool fC(String value)
        {
            return String.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Reads a true/false (also yes/no, 1/0) value; empty or unknown gives the default.
        /// </summary>
        public static bool yp(String value, bool defaultValue)
        {
            if (fC(value))
            {
                return defaultValue;
            }
            // Ignores case and surrounding spaces, so " Yes " gives true.
            switch (value.Trim().ToLowerInvariant())
            {
                case "true": case "yes": case "1": return true;
                case "false": case "no": case "0": return false;
                default: return defaultValue;
            }
        }

        /// <summary>
        /// Splits the text at the separator, trimming the parts if asked; null gives null.
        /// </summary>
        public static String[] B(String value, bool trim, String separator)
        {
            if (value == null)
            {
                return null;
            }
            // The whole separator string is matched, and empty parts are kept: "a,,b" at "," gives
            // three parts.
            String[] parts = value.Split(new String[] { separator }, StringSplitOptions.None);
            if (trim)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    parts[i] = parts[i].Trim();
                }
            }
            return parts;
        }

        /// <summary>
        /// Copies every attribute of source into target; an attribute target already has is kept unless overwrite.
        /// </summary>
        public static void Yo(lHs source, lHs target, bool overwrite)
        {
            foreach (String name in source.OC("*"))
            {
                // Names come from OC, so source.OT never gives null here and Qd never removes a
                // target attribute.
                if (overwrite || target.OT(name) == null)
                {
                    target.Qd(name, source.OT(name));
                }
            }
        }

        public static String py(String format, params Object[] args)
        {
            // The invariant culture keeps 1.5 as "1.5" on every machine.
            return String.Format(CultureInfo.InvariantCulture, format, args);
        }

        /// <summary>
        /// Escapes the text for a JSON string, in quotes if asked.
        /// </summary>
        public static String yj(String value, bool quote)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value ?? "")
            {
                switch (c)
                {
                    case '"': escaped.Append("\\\""); break;
                    case '\\': escaped.Append("\\\\"); break;
                    case '\n': escaped.Append("\\n"); break;
                    case '\r': escaped.Append("\\r"); break;
                    case '\t': escaped.Append("\\t"); break;
                    case '\b': escaped.Append("\\b"); break;
                    case '\f': escaped.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            escaped.Append("\\u" + ((int)c).ToString("x4"));
                        }
                        else
                        {
                            escaped.Append(c);
                        }
                        break;
                }
            }
            return quote ? "\"" + escaped + "\"" : escaped.ToString();
        }

        /// <summary>
        /// Resolves the JSON escapes of a token's text; null gives null.
        /// </summary>
        public static String fn(String value)
        {
            // Text with no backslash is returned as it is, without copying.
            if (value == null || value.IndexOf('\\') < 0)
            {
                return value;
            }
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // A lone backslash at the very end is kept as a literal backslash.
                if (c != '\\' || i + 1 >= value.Length)
                {
                    text.Append(c);
                    continue;
                }
                char e = value[++i];
                switch (e)
                {
                    case 'n': text.Append('\n'); break;
                    case 'r': text.Append('\r'); break;
                    case 't': text.Append('\t'); break;
                    case 'b': text.Append('\b'); break;
                    case 'f': text.Append('\f'); break;
                    case 'u':
                        if (i + 4 < value.Length)
                        {
                            text.Append((char)Convert.ToInt32(value.Substring(i + 1, 4), 16));
                            i += 4;
                        }
                        break;
                    // Any other escaped character stands for itself, so "\/" gives "/" and "\""
                    // gives a quote.
                    default: text.Append(e); break;
                }
            }
            return text.ToString();
        }

        public static String ym(String value, String defaultValue)
        {
            return value ?? defaultValue;
        }

        /// <summary>
        /// URL-encodes a query value.
        /// </summary>
        public static String fY(String value)
        {
            // Null is encoded as "", and a space becomes "%20".
            return Uri.EscapeDataString(value ?? "");
        }

        public static String r(String folder, String file)
        {
            return Path.Combine(folder, file);
        }

        /// <summary>
        /// Writes (or appends) the text to the file.
        /// </summary>
        public static void s(lIV request, String text, String path, bool append)
        {
            try
            {
                if (append)
                {
                    File.AppendAllText(path, text);
                }
                else
                {
                    File.WriteAllText(path, text);
                }
            }
            catch (IOException error)
            {
                throw new AE("IOError", "Failed to write [" + path + "]: " + error.Message);
            }
        }

        /// <summary>
        /// Reads the file's text.
        /// </summary>
        public static String A(String path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException error)
            {
                throw new AE("IOError", "Failed to read [" + path + "]: " + error.Message);
            }
        }

        /// <summary>
        /// Takes the lock of a file by creating path.lock; returns the lock's path, or "" when another holder has it.
        /// </summary>
        public static String D(Object owner, String path)
        {
            String lockPath = path + ".lock";
            try
            {
                // CreateNew fails if the file exists, so of two callers only one can create it.
                // The lock file stays until it is deleted, for example with K.
                using (new FileStream(lockPath, FileMode.CreateNew, FileAccess.Write))
                {
                }
                return lockPath;
            }
            catch (IOException)
            {
                return "";
            }
        }

        /// <summary>
        /// The file's last write time on the lMk.l clock, 0 when it does not exist.
        /// </summary>
        public static long o(String path)
        {
            // Milliseconds since 0001-01-01 UTC, so lMk.l() minus this gives the file's age in ms.
            // A missing file gives 0, which makes its age very large.
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks / TimeSpan.TicksPerMillisecond : 0;
        }

        /// <summary>
        /// Deletes the file, if there is one.
        /// </summary>
        public static void K(String path)
        {
            // Null or empty is ignored, so the result of a failed D can be passed here safely.
            if (!fC(path) && File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Waits on the handle for the given milliseconds.
        /// </summary>
        public static void o(Object waitHandle, int milliseconds, bool interruptible)
        {
            // Monitor.Wait needs the caller to hold the object's lock. It returns early when
            // another thread pulses the same object.
            lock (waitHandle)
            {
                Monitor.Wait(waitHandle, milliseconds);
            }
        }

        /// <summary>
        /// The error's message and stack trace.
        /// </summary>
        public static String CK(Exception error)
        {
            // A stack trace is null for an exception that was never thrown, leaving only the
            // message and a newline.
            return error.Message + Environment.NewLine + error.StackTrace;
        }
    }
}
