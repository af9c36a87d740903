/*
 * Holds an attribute with an optional prefix, a value, and a separate text that ToString prints.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    class QualifiedAttribute : CloneableBase
    {
        private string localName;
        private string value;
        private string prefix;
        private string text;

        public QualifiedAttribute(string localName, string value, string prefix, string text)
        {
            this.localName = localName;
            this.value = value;
            this.prefix = prefix;
            this.text = text;
        }

        public QualifiedAttribute()
        {
            localName = "";
            value = "";
            prefix = "";
            text = "";
        }

        public void SetValue(string value)
        {
            this.value = value;
        }

        public string GetPrefix()
        {
            return prefix;
        }

        public bool MatchesName(string qualifiedName)
        {
            // A colon after the first character makes the name qualified, and it is compared
            // against prefix:localName. Otherwise only localName is compared, so "id" matches an
            // attribute with any prefix, while ":id" (colon at index 0) is compared whole against
            // localName.
            if (qualifiedName.IndexOf(":") > 0)
            {
                return qualifiedName.Equals(prefix + ":" + localName);
            }
            return qualifiedName.Equals(localName);
        }

        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                return MatchesName((string)obj);
            }
            QualifiedAttribute other = obj as QualifiedAttribute;
            if (other != null)
            {
                // Two attributes are equal when value and localName match; prefix and text are
                // ignored. A string argument is matched through MatchesName instead.
                return value.Equals(other.value) && localName.Equals(other.localName);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            if (prefix.Length > 0)
            {
                builder.AV(prefix + ":");
            }
            // ToString prints text, not value, so SetValue does not change its output. Text
            // containing a double quote is wrapped in single quotes: localName "id" with text a"b
            // gives id='a"b'. A non-empty prefix also contributes the prefix and a colon.
            char quote = text.IndexOf("\"") >= 0 ? '\'' : '"';
            builder.AV(localName + "=" + quote + text + quote);
            return builder.ToString();
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }
    }
}
