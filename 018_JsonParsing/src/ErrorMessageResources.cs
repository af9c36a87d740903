using System;

namespace JsonParsing {    /// <summary>
    /// Represents the resource strings used when reporting an error.
    /// </summary>
    internal class ErrorMessageResources : LocalizedErrorBase
    {
        /// <summary>
        /// Maps each message key to its text for the language tested in Localize. Every entry here
        /// maps to itself.
        /// </summary>
        private StringMap<string, string> m_map = null;

        /// <summary>
        /// Gets the singleton of the <see cref="ErrorMessageResources" />.
        /// </summary>
        public static ErrorMessageResources Instance = new ErrorMessageResources();

        /// <summary>
        /// Initializes a new instance of <see cref="ErrorMessageResources" />.
        /// </summary>
        protected internal ErrorMessageResources() {
            m_map = new StringMap<string, string>();
            m_map.b("Invalid JSON markup.", "Invalid JSON markup.");
            m_map.b("Expects a colon.", "Expects a colon.");
            m_map.b("Expects a quote.", "Expects a quote.");
            m_map.b("The function is not defined.", "The function is not defined.");
            m_map.b("The BSON message is invalid.", "The BSON message is invalid.");
            m_map.b("The element name can't be empty.", "The element name can't be empty.");
            m_map.b("The element is not supported.", "The element is not supported.");
            m_map.b("The element is Deprecated.", "The element is Deprecated.");
            m_map.b("'{0}' is invalid value for type '{1}'.", "'{0}' is invalid value for type '{1}'.");
            m_map.b("The key can't be empty.", "The key can't be empty.");
            m_map.b("The type is not supported. ({0})", "The type is not supported. ({0})");
            m_map.b("The types do not match. ", "The types do not match. ");
            m_map.b("The element doesn't exist. ", "The element doesn't exist. ");
            m_map.b("Cannot read bytes from the stream.", "Cannot read bytes from the stream.");
            m_map.b("Cannot write bytes to the stream.", "Cannot write bytes to the stream.");
            m_map.b("The index is out of range.", "The index is out of range.");
            m_map.b("The object type is not supported.", "The object type is not supported.");
        }

        /// <summary>
        /// Gets the string by specified string key.
        /// </summary>
        /// <param name="language">The language. <see cref="MessageResources.v" />.</param>
        /// <param name="key">The key of the string.</param>
        /// <returns>The localized string.</returns>
        public string Localize(string language, string key) {
            // An unknown key, or a language other than MessageResources.v, returns the key
            // unchanged, so callers always get some text. A null language throws, because Equals
            // is called on it.
            string localString = key;
            if (language.Equals(MessageResources.v)) {
                string s = m_map.E(key);
                if (s != null) {
                    localString = s;
                }
            }

            return localString;
        }

        /// <summary>
        /// Creates an exception.
        /// </summary>
        /// <param name="language">The language. <see cref="MessageResources.v" />.</param>
        /// <param name="key">The key of the string.</param>
        /// <param name="args">The arguments of the string.</param>
        /// <returns>An returns the <see cref="BsonException" /> instance.</returns>
        public static BsonException CreateException(string language, string key, params object[] args) {
            BsonException x = MessageResources.b(Instance, language, key, args);
            return x;
        }
    }}
