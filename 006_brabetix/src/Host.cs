using System;
using System.Text;

namespace brabetix
{
    /// <summary>Formatter of an item (HCB getdisplayvalue, HCK getcommitvalue): Xn its info text, ja formats the item.</summary>
    internal interface CLv
    {
        string Xn();
        string ja(CIx item, string[] parameters);
    }

    /// <summary>Formatter of an attribute's values (CzI yuidatepicker): oD its info text, DD formats the values by the parameters.</summary>
    internal interface xs
    {
        string oD();
        string DD(string[] values, string[] parameters);
    }

    /// <summary>The host's output: W the text written out, P its content type.</summary>
    internal class CIB
    {
        internal readonly StringBuilder W = new StringBuilder();
        internal string P;
    }

    /// <summary>
    /// Writer of a feed of entries to the host's output (CLa: the OData service document). The host sets m, the
    /// service root, and Y, the OData version (CLs). The first entry (u) writes the head (XB(title)) and sets the
    /// content type (XR); UR writes an entry into axn and XY hands axn on to the output; Xg ends the feed (XG), and a
    /// writer whose output is one document (XB() true) writes its head even when no entry came.
    /// </summary>
    internal abstract class CLw
    {
        protected internal CDB axn = new CDB();
        protected internal string m = "";
        protected internal int Y = CLs.w;
        protected internal bool e;

        public abstract void UR(CIB context, CUR entry);

        protected internal virtual bool XB() { return false; }
        protected internal virtual string XR(CIB context) { return "text/plain"; }
        protected internal virtual void XB(string title) { }
        protected internal virtual void XG() { }

        protected internal void u(CIB context)
        {
            // The content type is set before the head is written, so the host has it before any
            // text.
            context.P = XR(context);
            XB(m);
            // Marks the head as written; Xg checks it so that the head is never written twice and
            // so it knows whether to end the feed.
            e = true;
        }

        protected internal void XY(CIB context)
        {
            context.W.Append(axn.ToString());
            axn.d(0);
        }

        public void Xg(CIB context)
        {
            // With no entry and a one-document writer, the head is written here so the output is
            // still a whole document. The end (XG) follows only once a head is written, so a feed
            // with no head gets no end either.
            if (!e && XB())
                u(context);
            if (e)
                XG();
            XY(context);
        }
    }

    /// <summary>OData versions of an output (CLw.Y): axg 2.0, r 3.0, w 4.0.</summary>
    internal static class CLs
    {
        public const int axg = 2;
        public const int r = 3;
        public const int w = 4;
    }

    /// <summary>JSON text: i escapes a string's content.</summary>
    internal static class CLx
    {
        public static string i(string s)
        {
            // Null gives an empty string, not the JSON literal null.
            if (s == null) return "";
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>Text tests of the host: w compares ignoring case.</summary>
    internal static class CFe
    {
        public static bool w(string a, string b) { return RO.sQ(a, b); }
    }

    /// <summary>
    /// Page resources of the HTML formatters: s gives the tags that load the comma-separated YUI paths as "css" or
    /// "javascript" (under the site root A), "jquery" the jQuery script, "clearBody" the script that puts the YUI
    /// sam skin class on the page body (the skin CSS applies under it).
    /// </summary>
    internal static class CzU
    {
        public static string A = "";

        public static string s(string resources, string kind)
        {
            StringBuilder sb = new StringBuilder();
            // "jquery" and "clearBody" ignore the resources. The kind is compared ignoring case.
            if (RO.sQ(kind, "jquery"))
                return "<script type='text/javascript' src='" + A + "/jquery.js'></script>\r\n";
            if (RO.sQ(kind, "clearBody"))
                return "<script type='text/javascript'>document.body.className += ' yui-skin-sam';</script>\r\n";
            foreach (string path in RO.sN(resources, ","))
            {
                if (RO.sQ(kind, "css"))
                    sb.Append("<link rel='stylesheet' type='text/css' href='").Append(A).Append(path.Trim()).Append("'/>\r\n");
                else
                    sb.Append("<script type='text/javascript' src='").Append(A).Append(path.Trim()).Append("'></script>\r\n");
            }
            return sb.ToString();
        }
    }

    /// <summary>Node of the host's XML tree (XMLAttribute, XMLElement, XMLNamespace).</summary>
    internal abstract class CKL : ICloneable
    {
        public abstract object Clone();
    }

    /// <summary>Value table an XML tree's elements share (XMLElement.ValueTable), kept for the host's reader.</summary>
    internal sealed class CBJ
    {
    }

    /// <summary>A path of element steps (a/b[2]/..): e gives the next step, d tells whether one is left.</summary>
    internal sealed class CDH
    {
        private readonly string[] steps;
        private int next;

        public CDH(string path)
        {
            // Empty steps are dropped, so "/a//b/" gives the steps a and b.
            steps = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Past the last step this gives "" rather than throwing; test d() first.
        /// </summary>
        public string e() { return next < steps.Length ? steps[next++] : ""; }
        public bool d() { return next < steps.Length; }
    }
}
