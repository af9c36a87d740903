using System.Xml;
using System.Xml.Linq;

namespace JsonParsing {    /// <summary>
    /// Builds an XML fragment from values given by path ("/a/b[1]/c": element c of the second b
    /// under a). p chooses whether an XML declaration is written, i whether the output is indented;
    /// D starts over.
    /// </summary>
    internal sealed class bW {
        private XElement root = new XElement("root");
        private bool declaration, indent;

        public void D() {
            root = new XElement("root");
        }

        public void p(bool writeDeclaration) {
            declaration = writeDeclaration;
        }

        public void i(bool indented) {
            indent = indented;
        }

        public void b(string path, string value) {
            XElement node = root;
            // Empty segments are dropped, so "/a//b/" is the same path as "a/b".
            foreach (string segment in path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries)) {
                int bracket = segment.IndexOf('[');
                string name = XmlConvert.EncodeName(bracket < 0 ? segment : segment.Substring(0, bracket));
                // The last character of the segment is taken as the closing bracket: "b[1]" gives
                // index 1, the second b.
                int index = bracket < 0 ? 0 : int.Parse(segment.Substring(bracket + 1, segment.Length - bracket - 2));
                var children = new System.Collections.Generic.List<XElement>(node.Elements(name));
                // Missing siblings are created up to the index, so writing b[2] first also makes
                // b[0] and b[1].
                while (children.Count <= index) {
                    var child = new XElement(name);
                    node.Add(child);
                    children.Add(child);
                }
                node = children[index];
            }
            // Setting Value replaces any child elements of the node, and null is written as empty
            // text.
            node.Value = value ?? "";
        }

        public override string ToString() {
            // Fragment conformance lets several top-level elements be written without a single
            // root.
            var settings = new XmlWriterSettings { OmitXmlDeclaration = !declaration, Indent = indent, ConformanceLevel = ConformanceLevel.Fragment };
            var text = new System.Text.StringBuilder();
            using (var writer = XmlWriter.Create(text, settings)) {
                // The root wrapper itself is never written, only its children.
                foreach (XElement child in root.Elements())
                    child.WriteTo(writer);
            }
            return text.ToString();
        }
    }}
