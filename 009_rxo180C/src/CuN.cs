/*
 * Represents a namespace declaration as a URI and prefix, written as xmlns="uri" or
 * xmlns:prefix="uri".
 */
namespace rxo180C {
    using System;
    internal class CuN : CIH {
        private string uri, prefix;
        public CuN() : this("", "") {}

        public CuN(string namespaceUri, string namespacePrefix) {
            uri = namespaceUri; 
            prefix = namespacePrefix;
        }
        public string C() {
            string C = uri;
            return C;
        }
        public string b() {
            string c = this.prefix;
            return c;
        }
        /// <summary>
        /// A string with no colon after its first character is equal when it is the URI; one with a
        /// colon is compared as prefix:string against prefix:uri, which holds only when the string
        /// is the URI itself.
        /// </summary>
        public override bool Equals(object other) {
            if (other is string) {
                string a = (string)other;
                if (a.IndexOf(":") > 0) {
                    return (this.prefix + ":" + a).Equals(this.prefix + ":" + uri);
                }

                return a.Equals(uri);
            }

            return base.Equals(other);
        }
        public override int GetHashCode() {
            int c = base.GetHashCode();
            return c;
        }
        public override string ToString() {
            Nkf s = new Nkf();
            s.WR("xmlns");
            // An empty prefix or "xmlns" gives the default form, while prefix "a" with uri "u"
            // gives xmlns:a="u".
            if (!this.prefix.Equals("xmlns") && !this.prefix.Equals(""))
            {
                s.WR(":" + this.prefix);
            }
            s.WR("=\"" + uri + "\"");
            string v = s.ToString();
            return v;
        }
        public override object Clone() {
            object c = MemberwiseClone();
            return c;
        }
    }
}
