using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using EvdeFen.Internal.System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvdeFen.Internal.Services
{
    /// <summary>
    /// JSON parser (on Newtonsoft.Json). u parses a document: with a handler set (B) it reports the
    /// document as events, and with K(true) it keeps the document for path queries (Y, l, h) such as
    /// "/json/error/".
    /// </summary>
    internal class f
    {
        private bool keep = false;
        private B handler = null;
        private JToken root = null;
        private JToken current = null;

        public void K(bool keepDocument)
        {
            this.keep = keepDocument;
        }

        public void B(B handler)
        {
            this.handler = handler;
        }

        public void u(String text)
        {
            JToken document = Parse(text);
            // Empty text gives no document and so no events.
            if (this.handler != null && document != null)
            {
                this.Report("json", document);
            }
            // Without K(true) the document is dropped after the events, so Y is false and l
            // throws.
            this.root = this.keep ? document : null;
            this.current = this.root;
        }

        /// <summary>
        /// Whether the kept document has a node at the path.
        /// </summary>
        public bool Y(String path)
        {
            return Select(this.root, path) != null;
        }

        /// <summary>
        /// Moves to the node at the path.
        /// </summary>
        public void l(String path)
        {
            this.current = Select(this.root, path);
            if (this.current == null)
            {
                throw new AE("JSONError", "No node at [" + path + "].");
            }
        }

        /// <summary>
        /// The text of the current node: a value's text, or the JSON of an object or array.
        /// </summary>
        public String h()
        {
            // Before any l, this is the document root.
            return Text(this.current, false);
        }

        private void Report(String name, JToken token)
        {
            this.handler.T(name);
            if (token is JObject)
            {
                foreach (JProperty member in ((JObject)token).Properties())
                {
                    this.Report(member.Name, member.Value);
                }
            }
            else if (token is JArray)
            {
                foreach (JToken item in (JArray)token)
                {
                    this.Report("", item);
                }
            }
            else
            {
                // Token text is JSON, so a string value keeps its quotes.
                this.handler.V(token.ToString(Formatting.None));
            }
            this.handler.U(name);
        }

        /// <summary>
        /// The document in the text; empty text (such as the empty reply for a missing record) is no document: null.
        /// </summary>
        internal static JToken Parse(String text)
        {
            // Null or whitespace-only text is no document rather than an error.
            if (String.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(text ?? "")))
                {
                    // Dates stay as the text they were written as. Decimals keep digits such as
                    // 0.1 exactly instead of rounding them to a double.
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Decimal;
                    JToken document = JToken.ReadFrom(reader);
                    // Anything but comments after the document is rejected. For example, "{} {}"
                    // fails.
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            throw new AE("JSONError", "Text after the end of the JSON document.");
                        }
                    }
                    return document;
                }
            }
            catch (JsonException error)
            {
                throw new AE("JSONError", "Invalid JSON: " + error.Message);
            }
        }

        /// <summary>
        /// The nodes at a path like "/json/a/b/" or "/json/*" ("*" is every child), starting at the document.
        /// </summary>
        internal static List<JToken> SelectAll(JToken document, String path)
        {
            List<JToken> nodes = new List<JToken>();
            if (document == null)
            {
                return nodes;
            }
            // Empty steps are dropped, so "/json/error/" and "/json/error" select the same node.
            String[] steps = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            // A path must start at "json"; any other path selects nothing.
            if (steps.Length == 0 || !steps[0].Equals("json", StringComparison.OrdinalIgnoreCase))
            {
                return nodes;
            }
            nodes.Add(document);
            for (int i = 1; i < steps.Length; i++)
            {
                List<JToken> next = new List<JToken>();
                foreach (JToken node in nodes)
                {
                    if (steps[i] == "*")
                    {
                        // "*" on a plain value gives nothing.
                        if (node is JObject)
                        {
                            foreach (JProperty member in ((JObject)node).Properties())
                            {
                                next.Add(member.Value);
                            }
                        }
                        else if (node is JArray)
                        {
                            next.AddRange((JArray)node);
                        }
                    }
                    else if (node is JObject)
                    {
                        // Names are compared without case. A named step only passes through
                        // objects, so array items need "*".
                        JToken child = ((JObject)node).GetValue(steps[i], StringComparison.OrdinalIgnoreCase);
                        if (child != null)
                        {
                            next.Add(child);
                        }
                    }
                }
                nodes = next;
            }
            return nodes;
        }

        private static JToken Select(JToken document, String path)
        {
            List<JToken> nodes = SelectAll(document, path);
            return nodes.Count > 0 ? nodes[0] : null;
        }

        /// <summary>
        /// A value's text (null for JSON null); an object or array gives its JSON, or with textOnly its values joined by ",".
        /// </summary>
        internal static String Text(JToken token, bool textOnly)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            if (token is JValue)
            {
                // Strings come back without quotes; numbers and booleans come back as their JSON
                // text.
                return token.Type == JTokenType.String ? (String)token : token.ToString(Formatting.None);
            }
            if (!textOnly)
            {
                return token.ToString(Formatting.None);
            }
            List<String> texts = new List<String>();
            // Takes values at every depth and skips nulls. For example, {"a":[1,"x"],"b":null}
            // gives "1,x".
            foreach (JToken leaf in ((JContainer)token).Descendants())
            {
                if (leaf is JValue && leaf.Type != JTokenType.Null)
                {
                    texts.Add(Text(leaf, true));
                }
            }
            return String.Join(",", texts);
        }
    }
}
