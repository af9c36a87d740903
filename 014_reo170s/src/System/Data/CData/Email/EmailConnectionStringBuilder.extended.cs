/*
 * Converts the builder's typed settings to a connection string and back. The getter emits
 * documented keys first, then hidden ones, and only keys that have a value. The setter re-escapes
 * the incoming pairs through the provider's parser and builder, then hands the result to the base
 * class.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Data.CData.Email;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace System.Data.CData.Email
{
	public partial class EmailConnectionStringBuilder : DbConnectionStringBuilder
	{
        /// <summary>
        /// Gets or sets the connection string associated with the builder.
        /// </summary>
        /// <value>The connection string built from the current property values.</value>
        public new string ConnectionString
        {
            get
            {
                var builder = new global::CData.Email.Common.EscapedStringBuilder();
                foreach (string k in Keys)
                {
                    string keyToLower = k.ToLowerInvariant();
                    object value;
                    // ShouldSerialize limits output to keys held in the base dictionary, so
                    // defaults that were never set are left out. TryGetValue strips spaces, so
                    // "auto cache" matches "autocache".
                    if (ShouldSerialize(keyToLower) && TryGetValue(keyToLower, out value))
                    {
                        // Invariant culture keeps booleans as True or False whatever the current
                        // locale.
                        builder.Append(keyToLower, this[keyToLower] == null ? null : Convert.ToString(this[keyToLower], System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
                // Hidden keys follow the documented ones in fixed list order, and only after
                // TrySetValue has stored them.
                foreach (string k in ProviderUndocumentedPropertyList)
                {
                    string keyToLower = k.ToLowerInvariant();
                    if (UndocumentedProperties.ContainsKey(keyToLower))
                    {
                        builder.Append(keyToLower, UndocumentedProperties[keyToLower]);
                    }
                }
                return builder.ToString();
            }
            set
            {
                // Null or empty input skips the parser.
                if (String.IsNullOrEmpty(value))
                {
                    base.ConnectionString = value;
                }
                else
                {
                    var parser = new global::CData.Email.Common.EscapedStringParser(value);
                    var emptyBuilder = new global::CData.Email.Common.EscapedStringBuilder();
                    var keyvalue = parser.Advance();
                    // Advance returns null once the input is used up.
                    while (keyvalue != null)
                    {
                        emptyBuilder.Append(keyvalue.Key, keyvalue.Value);
                        keyvalue = parser.Advance();
                    }
                    base.ConnectionString = emptyBuilder.ToString();
                }
            }
        }
    }
}
