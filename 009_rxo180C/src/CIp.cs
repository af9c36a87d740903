/*
 * Represents an XML attribute by local name, namespace URI, prefix and value, matched by qualified
 * or plain name and written out as name="value".
 */
namespace rxo180C {
    using System;
    internal class CIp : CIH {
        private string localName, namespaceUri, prefix, value;

        public CIp(string name, string uri, string attributePrefix, string attributeValue) {
            this.localName = name; this.namespaceUri = uri; this.prefix = attributePrefix; this.value = attributeValue;
        }
        public CIp() {
            this.localName = ""; this.namespaceUri = ""; this.prefix = ""; this.value = "";
        }
        public void h(string uri) {
            this.namespaceUri = uri;
        }
        public string E() {
            string c = prefix;
            return c;
        }
        /// <summary>
        /// A name with a colon after its first character must equal prefix:localName, otherwise
        /// only the local name is compared, so "x:id" matches only when the prefix is x.
        /// </summary>
        public bool F(string name) {
            if (name.IndexOf(":") > 0) {
                return name.Equals(prefix + ":" + localName);
            }

            return name.Equals(localName);
        }
        /// <summary>
        /// Strings compare through F, and two CIp values are equal when namespace and local name
        /// match, whatever their prefix and value.
        /// </summary>
        public override bool Equals(object other) {
            if (other is string) {
                return F((string)other);
            }
            if (other is CIp) {
                CIp a = (CIp) other;
                return namespaceUri.Equals(a.namespaceUri) && localName.Equals(a.localName);
            }

            return base.Equals(other);
        }
        public override int GetHashCode() {
            int c = base.GetHashCode();
            return c;
        }
        public override string ToString() {
            Nkf S = new Nkf();
            if (prefix.Length > 0) {
                S.WR(prefix + ":");
            }
            // Single quotes are chosen when a double quote appears at index 1 or later in the
            // value; otherwise double quotes wrap it.
            char o = value.IndexOf("\"") > 0 ? '\'' : '"';
            S.WR(localName + "=" + o + value + o);

            return S.ToString();
        }
        public override object Clone() {
            object c = this.MemberwiseClone();
            return c;
        }
    }
}
