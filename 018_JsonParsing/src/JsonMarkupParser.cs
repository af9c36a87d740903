/*
 * Parses JSON text, including unquoted names and shell-style calls such as ObjectId(...) and
 * ISODate(...), into a tree of BsonElement nodes. ParseFrom feeds characters one at a time to
 * Scan, a state machine that gathers raw value text in saveVal. Scan tracks quotes, parentheses
 * and slash-delimited literals, so ',' '}' and ']' end a value only outside them. A '{' or '['
 * inside a value is handed to a new parser starting at that position, which moves scanCpos past
 * the closing bracket. GetSchemaValue then gives each raw value a DT_ type code based on its text.
 */
using System;

namespace JsonParsing {    /// <summary>
    ///Represents a JavaScript Object Notation (JSON) parser.
    /// </summary>
    // refer to http://www.json.org/
    internal sealed class JsonMarkupParser {
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string ObjectIdLiteral = "ObjectId";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string IsoDateLiteral = "ISODate";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string TimestampLiteral = "Timestamp";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string NumberLongLiteral = "NumberLong";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string NumberIntLiteral = "NumberInt";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string BinDataLiteral = "BinData";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string NullLiteral = "null";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string UndefinedLiteral = "UNDEFINED";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string TrueLiteral = "true";
        /// Represents the JavaScript Object Notation (JSON) for functions
        public static string FalseLiteral = "false";

        /// <summary>
        /// Kept so TryReadValue can start a child parser on the same text.
        /// </summary>
        string inputString;
        /// <summary>
        /// Created on the first '{' or '[' seen in STATE_CHILD. It stays null if the scanned text
        /// holds neither, and GetContainer then returns null.
        /// </summary>
        BsonElement container = null;
        /// <summary>
        /// Passed unchanged to child parsers and to GetSchemaValue.
        /// </summary>
        int level;

        int state = 0;// NONE:0, CHILD:101, M_NAME:201, M_NAME_T:202, M_COLON:302, M_VALUE:401, M_COMMA:501
        /// <summary>
        /// A nested object or array already parsed by a child parser. When set, it is used instead
        /// of the gathered text once the value ends.
        /// </summary>
        object pendingValue = null;

        public JsonMarkupParser(int level) {
            this.level = level;
        }

        public BsonElement GetContainer() {
            BsonElement variable = container;
            return variable;
        }

        /// <summary>
        /// After ParseFrom, this is the index just past the character that ended this parser's
        /// object or array, or the input length if it never ended.
        /// </summary>
        public int GetPosition() {
            int variable = scanCpos;
            return variable;
        }

        public void ParseString(string json) {
            ParseFrom(json, 0);
        }

        /// <summary>
        /// Scanning stops at the end of the string or as soon as this parser's own closing bracket
        /// is processed. The rest is left for a caller that continues from GetPosition.
        /// </summary>
        public void ParseFrom(string json, int s) {
            state = STATE_CHILD;
            inputString = json;
            int length = json.Length;

            scanCpos = s;
            while (scanCpos < length && state != STATE_END) {
                char c = json[scanCpos];
                ProcessChar(c);
                scanCpos++;
            }
        }

        /// <summary>
        /// Scan next character.
        /// </summary>
        /// <param name="c">The character.</param>
        protected internal void ProcessChar(char c) {
            Scan(c);
        }

        private void Scan(char c) {
            bool[] handled;
            object av;

            switch (state) {
                case STATE_CHILD:
                    if (IsWhiteSpace(c))
                        return;

                    // Any other character before the first '{' or '[' is skipped without error.
                    if (c == '{') {
                        state = STATE_F_M_NAME;
                        ApplyParentJSON();
                    }
                    else if (c == '[') {
                        state = STATE_M_COMMA;
                        ApplyParentAJSON();
                    }
                    break;

                case STATE_M_COMMA:
                    if (IsWhiteSpace(c))
                        return;

                    // A ']' right after '[' closes an empty array, which has no item.
                    if (c == ']' && container.b.g() == 0) {
                        state = STATE_END;
                        return;
                    }

                    // TakeValue starts a fresh accumulator, and the goto hands this same character
                    // to STATE_N_M_COMMA as the item's first character.
                    state = STATE_N_M_COMMA;
                    TakeValue();
                    goto case STATE_N_M_COMMA;

                case STATE_N_M_COMMA:
                    handled = new bool[1];
                    // As for member values, the quote state is taken before this character updates
                    // it, and a bracket or ',' inside a quoted string is plain text.
                    bool inItemQuotation = quoteChar != '\0';
                    av = null;
                    if (!inItemQuotation)
                        av = TryReadValue(c, handled);
                    if (handled[0])
                    {
                        pendingValue = av;
                        return;
                    }

                    if (IsQuotationOrDoubleQuotation(c)) {
                        if (quoteChar == '\0') {
                            quoteChar = c;
                        }
                        else if (quoteChar == c && !nextIsEscapeCharacter) {
                            quoteChar = '\0';
                        }
                    }
                    else if (c == '(' && !inItemQuotation) {
                        scanInFunctionBracket += 1;
                    }
                    else if (c == ')' && !inItemQuotation) {
                        scanInFunctionBracket -= 1;
                    }
                    // A backslash inside quotes escapes the next character, so an escaped quote does
                    // not close the string.
                    nextIsEscapeCharacter = inItemQuotation && c == '\\' && !nextIsEscapeCharacter;

                    if (c == ',' && scanInFunctionBracket == 0 && !inItemQuotation) {
                        state = STATE_M_COMMA;
                        // AddArrayItem names the item. A nested container parsed earlier takes
                        // precedence over any whitespace gathered after it.
                        AddArrayItem(pendingValue == null ? TakeValue() : pendingValue);
                        pendingValue = null;
                    }
                    else if (c == ']' && scanInFunctionBracket == 0 && !inItemQuotation) {
                        state = STATE_END;
                        AddArrayItem(pendingValue == null ? TakeValue() : pendingValue);
                        pendingValue = null;
                    }
                    else {
                        AppendChar(c);
                    }
                    break;

                case STATE_F_M_NAME:
                    if (IsWhiteSpace(c))
                        return;

                    // The opening quote is not appended, so a quoted name's text lies strictly
                    // between its quotes.
                    if (IsQuotationOrDoubleQuotation(c)) {
                        state = STATE_F_M_NAME_T;
                        quoteChar = c;
                        TakeValue();
                    }
                    else if (c == '}') {
                        state = STATE_END;
                    }
                    else {
                        // Unquoted names run up to the first ':' and may keep trailing spaces,
                        // which ApplyValue trims. { a : 1 } names the member "a".
                        state = STATE_F_M_NAME_T;
                        quoteChar = '\0';
                        TakeValue();
                        goto case STATE_F_M_NAME_T;
                    }
                    break;

                case STATE_F_M_NAME_T:
                    // Only the quote that opened the name closes it, so 'it"s' keeps its double
                    // quote.
                    if (IsQuotationOrDoubleQuotation(c) && c == quoteChar) {
                        mName = TakeValue();
                        state = STATE_M_COLON;
                        quoteChar = '\0';
                    }
                    else if (IsColon(c) && quoteChar == '\0') {
                        // The goto lets STATE_M_COLON consume this colon, since an unquoted name
                        // has no closing quote to end it.
                        mName = TakeValue();
                        state = STATE_M_COLON;
                        goto case STATE_M_COLON;
                    }
                    else {
                        AppendChar(c);
                    }
                    break;

                case STATE_M_COLON:
                    if (IsWhiteSpace(c))
                        return;

                    // After a quoted name, only whitespace may come before ':'. Anything else
                    // throws a ParseException whose message begins "Invalid JSON markup. Expects a
                    // colon.".
                    if (IsColon(c))
                        state = STATE_M_VALUE;
                    else
                        ThrowMarkupException("Expects a colon.");
                    break;

                case STATE_M_VALUE:
                    if (IsWhiteSpace(c))
                        return;

                    // A value starting with '/' is a slash-delimited literal. scanInJSFunction
                    // makes STATE_NEW_M_VALUE copy it verbatim up to its closing unescaped '/', so
                    // ',' and '}' inside it do not end the value.
                    if (c == '/')
                        scanInJSFunction = 1;

                    state = STATE_NEW_M_VALUE;
                    TakeValue();
                    goto case STATE_NEW_M_VALUE;

                case STATE_NEW_M_VALUE:
                    if (scanInJSFunction == 0) {
                        handled = new bool[1];
                        // The quote state is read before this character changes it. The opening
                        // quote therefore counts as outside and the closing quote as inside, and
                        // both quotes stay in the text GetSchemaValue sees.
                        bool inQuotation = quoteChar != '\0';
                        av = null;
                        if (!inQuotation)
                            av = TryReadValue(c, handled);

                        if (handled[0])
                        {
                            pendingValue = av;
                            return;
                        }

                        if (IsQuotationOrDoubleQuotation(c)) {
                            if (quoteChar == '\0') {
                                quoteChar = c;
                            }
                            else if (quoteChar == c && !nextIsEscapeCharacter) {
                                quoteChar = '\0';
                            }
                        }
                        else if (c == '(' && !inQuotation) {
                            scanInFunctionBracket += 1;
                        }
                        else if (c == ')' && !inQuotation) {
                            scanInFunctionBracket -= 1;
                        }
                        nextIsEscapeCharacter = inQuotation && c == '\\' && !nextIsEscapeCharacter;

                        // ',' moves to the next member and '}' ends the object, but only at
                        // parenthesis depth 0 and outside quotes. In Timestamp(1, 5) the comma
                        // stays part of the value text.
                        if (c == ',' && scanInFunctionBracket == 0 && !inQuotation) {
                            state = STATE_F_M_NAME;
                            ApplyValue(mName, pendingValue == null ? TakeValue() : pendingValue);
                            pendingValue = null;
                        }
                        else if (c == '}' && scanInFunctionBracket == 0 && !inQuotation) {
                            state = STATE_END;
                            ApplyValue(mName, pendingValue == null ? TakeValue() : pendingValue);
                            pendingValue = null;
                        }
                        else {
                            AppendChar(c);
                        }
                    }
                    else {
                        // Inside a slash literal, state 1 means only the opening '/' has been read
                        // and 2 means the body. In /a\/b/ the escaped '/' is kept, and the last
                        // '/' sets the state back to 0.
                        AppendChar(c);
                        if (scanInJSFunction == 2) {
                            if (!nextIsEscapeCharacter && c == '/')
                                scanInJSFunction = 0;

                            if (c == '\\')
                                nextIsEscapeCharacter = !nextIsEscapeCharacter;
                            else
                                nextIsEscapeCharacter = false;
                        }
                        // Checked after the closing test, so the opening '/' itself, seen in state
                        // 1, cannot end the literal.
                        if (scanInJSFunction == 1)
                            scanInJSFunction = 2;
                    }
                    break;
            }
        }

        /// <summary>
        /// On '{' or '[', starts a child parser at this same character, then sets scanCpos one
        /// before the child's position so ParseFrom's increment lands just past the closing
        /// bracket. A child ending on '}' at index 9 reports 10, scanCpos becomes 9, and scanning
        /// resumes at 10.
        /// </summary>
        protected internal object TryReadValue(char c, bool[] handled) {
            if (c == '{' || c == '[') {
                // Discards any text gathered so far for the value, since the nested container
                // replaces it.
                TakeValue();

                var js = new JsonMarkupParser(level);
                js.ParseFrom(inputString, scanCpos);
                scanCpos = js.GetPosition() - 1;
                handled[0] = true;

                var jObj = js.GetContainer();
                if (c == '{')
                    jObj.H = DT_OBJECT;
                else
                    jObj.H = DT_ARRAY;

                return jObj;
            }
            else {
                handled[0] = false;
                return null;
            }
        }

        /// <summary>
        /// Throws the markup exception.
        /// </summary>
        /// <param name="message">The message.</param>
        private void ThrowMarkupException(string message) {
            throw new ParseException("Invalid JSON markup. " + message);
        }

        private void ApplyParentJSON() {
            container = new BsonElement();
            container.H = DT_OBJECT;
        }

        private void ApplyParentAJSON() {
            container = new BsonElement();
            container.H = DT_ARRAY;
        }

        /// <summary>
        /// Names that are empty after trimming are dropped without error, so {"": 1} yields an
        /// object with no members.
        /// </summary>
        private void ApplyValue(string name, object value) {
            name = name == null ? "" : name.Trim();
            if (name.Length > 0) {
                BsonElement schemaVal = GetSchemaValue(name, value, level);
                schemaVal.C = container;
                container.b.Add(schemaVal);
            }
        }

        private void AddArrayItem(object value) {
            // Items are named with the text of container.b.g(), taken before the item is added.
            string m_name = string.Concat(container.b.g());
            BsonElement schemaVal = GetSchemaValue(m_name, value, level);
            schemaVal.C = container;
            container.b.Add(schemaVal);
        }

        #region Current scan status values

        const int STATE_CHILD = 101;
        const int STATE_F_M_NAME = 201;
        const int STATE_F_M_NAME_T = 202;
        const int STATE_M_COLON = 302;
        const int STATE_M_VALUE = 401;
        const int STATE_NEW_M_VALUE = 402;
        const int STATE_M_COMMA = 501;
        const int STATE_N_M_COMMA = 502;
        const int STATE_END = 102;

        const int DT_NUMBER = 1;
        const int DT_STRING = 2;
        const int DT_OBJECT = 3;
        const int DT_ARRAY = 4;
        const int DT_BINDATA = 5;
        const int DT_OBJECT_ID = 7;
        const int DT_BOOLEAN = 8;
        const int DT_DATE = 9;
        const int DT_NULL = 10;
        const int DT_NUMBER_INT = 16;
        const int DT_TIMESTAMP = 17;
        const int DT_NUMBER_LONG = 18;

        //current scanned char. value of currently scanned char will be '\0', quotation start or quotation end.
        char quoteChar = '\0';

        /// <summary>
        /// Name of the member whose value is being scanned. It is set when the name ends and used
        /// when ',' or '}' ends the value.
        /// </summary>
        string mName = null;
        /// <summary>
        /// 0 outside a slash literal, 1 just after its opening '/', 2 inside its body.
        /// </summary>
        int scanInJSFunction = 0;
        /// <summary>
        /// Depth of open parentheses outside quotes, so commas inside call arguments do not end a
        /// value.
        /// </summary>
        int scanInFunctionBracket = 0;
        /// <summary>
        /// Index of the character being scanned. It is a field so TryReadValue can move it past a
        /// nested container.
        /// </summary>
        int scanCpos = 0;
        /// <summary>
        /// Whether the previous character was an unpaired backslash; two backslashes in a row
        /// cancel each other.
        /// </summary>
        bool nextIsEscapeCharacter = false;
        TextAccumulator saveVal = null;

        /// <summary>
        /// Only space, tab, newline, carriage return and form feed are skipped. Other Unicode
        /// spaces are kept as value text.
        /// </summary>
        private static bool IsWhiteSpace(char c) {
            bool isWhiteSpace = c == ' '
                || c == '\t'
                || c == '\n'
                || c == '\r'
                || c == '\f';

            return isWhiteSpace;
        }

        private static bool IsQuotation(char c) {
            bool isQuotation = c == '\'';
            return isQuotation;
        }

        private static bool IsDoubleQuotation(char c) {
            bool isQuotation = c == '"';
            return isQuotation;
        }

        private static bool IsColon(char c) {
            bool isColon = c == ':';
            return isColon;
        }

        private static bool IsQuotationOrDoubleQuotation(char c) {
            bool isQuot = IsQuotation(c) || IsDoubleQuotation(c);

            return isQuot;
        }

        /// <summary>
        /// Returns the text gathered since the previous call, or null on the very first call, and
        /// always starts a fresh accumulator. Every state that appends calls it first, so
        /// AppendChar never meets a null saveVal.
        /// </summary>
        private string TakeValue() {
            string result = null;
            if (saveVal != null) {
                result = saveVal.ToString();
            }

            saveVal = new TextAccumulator();
            return result;
        }

        private void AppendChar(char c) {
            saveVal.Xs(c);
        }

        /// <summary>
        /// Classifies raw value text in a fixed order: quoted string, call form, null, boolean,
        /// int, long, double, then plain string. "42" is DT_NUMBER_INT, "3000000000" overflows int
        /// and becomes DT_NUMBER_LONG, "1.5" becomes DT_NUMBER, and hello stays DT_STRING.
        /// </summary>
        private static BsonElement GetSchemaValue(string name, object value, int level) {
            BsonElement retV = new BsonElement();
            retV.p = name;

            // A nested container is returned itself, with the member name set on it, instead of
            // the new element made above.
            if (value is BsonElement) {
                var val = (BsonElement)value;
                val.p = name;
                return val;
            }
            else {
                // Trimming makes " 'x' " count as quoted, and "true\n" a literal. The number checks
                // below use the untrimmed value, so " 5" still reaches int.Parse, which accepts
                // surrounding whitespace by default.
                var val = ((string)value).Trim();
                if (JsonTokenHelper.IsQuoted(val)) {
                    retV.H = DT_STRING;
                    retV.U = JsonTokenHelper.Unquote(val);
                    return retV;
                }
                else {
                    string[] NameAndInput = new string[2];
                    if (JsonTokenHelper.TryParseFunctionCall(val, NameAndInput)) {
                        string funcName = NameAndInput[0], funcInput = NameAndInput[1];
                        // ObjectId, NumberLong and NumberInt keep their argument text as is.
                        // ISODate and Timestamp are converted to numbers, and their parse errors
                        // propagate to the caller.
                        if (funcName.Equals(ObjectIdLiteral)) {
                            retV.H = DT_OBJECT_ID;
                            retV.U = funcInput;
                        }
                        else if (funcName.Equals(IsoDateLiteral)) {
                            retV.H = DT_DATE;
                            retV.U = string.Concat(BsonConvert.ParseIsoDate(funcInput));
                        }
                        else if (funcName.Equals(TimestampLiteral)) {
                            retV.H = DT_TIMESTAMP;
                            retV.U = string.Concat(BsonConvert.ParseTimestamp(funcInput));
                        }
                        else if (funcName.Equals(NumberLongLiteral)) {
                            retV.H = DT_NUMBER_LONG;
                            retV.U = funcInput;
                        }
                        else if (funcName.Equals(BinDataLiteral)) {
                            retV.H = DT_BINDATA;
                            string[] args = StringUtil.u(funcInput, ",");
                            // args[0] must parse as an int, or a FormatException ends the parse.
                            // Only args[1], trimmed and unquoted, is stored.
                            int.Parse(args[0]);
                            retV.U = JsonTokenHelper.Unquote(args[1].Trim());
                        }
                        else if (funcName.Equals(NumberIntLiteral)) {
                            retV.H = DT_NUMBER_INT;
                            retV.U = funcInput;
                        }
                        else {
                            // Any other name in call form is an error rather than a string, so
                            // foo(1) throws.
                            throw new ParseException("The function is not defined.'" + funcName + "'");
                        }
                    }
                    else {
                        if (val.Equals(NullLiteral)) {
                            retV.H = DT_NULL;
                            retV.U = NullLiteral;
                            return retV;
                        }
                        else if (val.Equals(TrueLiteral) || val.Equals(FalseLiteral)) {
                            retV.H = DT_BOOLEAN;
                            retV.U = val;
                            return retV;
                        }
                        else {
                            bool isVal = false;
                            // Each try runs only while isVal is still false, so the first type
                            // that parses wins. A failure is caught and the next type is tried.
                            try {
                                if (!isVal) {
                                    int.Parse((string)value);
                                    retV.U = (string)value;
                                    retV.H = DT_NUMBER_INT;
                                    isVal = true;
                                }
                            }
                            catch (Exception) { }

                            try {
                                if (!isVal) {
                                    long.Parse((string)value);
                                    retV.U = (string)value;
                                    retV.H = DT_NUMBER_LONG;
                                    isVal = true;
                                }
                            }
                            catch (Exception) { }

                            try {
                                if (!isVal) {
                                    // The invariant number format means "1.5" parses regardless of
                                    // locale, and exponent forms such as "1e3" also count as
                                    // DT_NUMBER.
                                    double.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                                    retV.H = DT_NUMBER;
                                    retV.U = (string)value;
                                    isVal = true;
                                }
                            }
                            catch (Exception) { }

                            if (!isVal) {
                                retV.H = DT_STRING;
                                retV.U = (string)value;
                            }

                            return retV;
                        }
                    }
                }
            }

            return retV;
        }

        #endregion

        internal static class JsonTokenHelper {
            /// <summary>
            /// True for two or more characters that start and end with the same quote, single or
            /// double. 'a' qualifies, but 'a" does not.
            /// </summary>
            public static bool IsQuoted(string input) {
                if (input == null || input.Length < 2)
                    return false;

                char c = input[0];
                return (c == '\'' || c == '"') && c == input[input.Length - 1];
            }

            public static string Unquote(string input) {
                if (IsQuoted(input))
                    return StringUtil.b(input, 1, input.Length - 1);
                else
                    return input;
            }

            /// <summary>
            /// The argument span runs from the first '(' to the last ')'. When that span starts and
            /// ends with the same quote character, StringUtil.b is applied again with indices 1 and
            /// length - 1. For "ObjectId('5f')" the two indices are 8 and 13.
            /// </summary>
            public static bool TryParseFunctionCall(string input, string[] funcNameAndInput) {
                if (input == null)
                    return false;

                var endIdx = input.IndexOf("(");
                var lastIdx = input.LastIndexOf(")");

                // endIdx > 1 rejects a '(' at index 0 or 1. "(x)" and "a(x)" are therefore not
                // calls and fall through to the literal and number checks.
                if (endIdx > 1 && endIdx < lastIdx) {
                    funcNameAndInput[0] = StringUtil.b(input, 0, endIdx).Trim();
                    var stringInput = StringUtil.b(input, endIdx + 1, lastIdx).Trim();
                    if (stringInput.Length >= 2) {
                        char c = stringInput[0], eC = stringInput[stringInput.Length - 1];
                        if (c == eC && (c == '\'' || eC == '"'))
                            stringInput = StringUtil.b(stringInput, 1, stringInput.Length - 1);
                    }

                    funcNameAndInput[1] = stringInput;
                    return true;
                }
                else {
                    return false;
                }
            }
        }
    }}
