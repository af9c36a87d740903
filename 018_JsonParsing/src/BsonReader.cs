/*
 * Reads BSON bytes pushed in chunks and reports each element to the handler as events, without
 * building a tree. Read runs the ReadNext state machine until a step lacks bytes. SavePending then
 * keeps every unread byte in pendingBytes, and the read helpers drain those before the new chunk,
 * so a value may straddle two Read calls. Each element gives OnNameWithType, then OnStringValue,
 * then OnName. A document or array instead gets its OnName when its terminating zero arrives,
 * using the name saved on contextStack, and after a top-level document the reader returns to
 * BEGIN.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JsonParsing {    internal class BsonBinaryReader {
        /// <summary>
        /// Value states are READ_VALUE_BASE plus the BSON type byte. For example, MaxKey 127 gives
        /// 4223 and MinKey 255 gives 4351.
        /// </summary>
        const int BEGIN = 1;
        const int END_DOCUMENT = 2;
        const int READ_TYPE = 3;
        const int READ_ELEMENT_NAME = 4;
        const int READ_VALUE_BASE = 4096;
        const int READ_DOUBLE = 4097;
        const int READ_STRING = 4098;
        const int READ_DOCUMENT = 4099;
        const int READ_ARRAY = 4100;
        const int READ_BINARY_TYPE = 4101;
        const int READ_UNDEFINED = 4102;
        const int READ_OBJECT_ID = 4103;
        const int READ_BOOLEAN = 4104;
        const int READ_DATETIME = 4105;
        const int READ_NULL = 4106;
        const int READ_REGULAR_EXPRESSION = 4107;
        const int READ_DB_POINTER = 4108;
        const int READ_JS_CODE = 4109;
        const int READ_SYMBOL = 4110;
        const int READ_JS_CODE_W_SCOPE = 4111;
        const int READ_INT32 = 4112;
        const int READ_TIMESTAMP = 4113;
        const int READ_INT64 = 4114;
        const int READ_DECIMAL128 = 4115;
        const int READ_MAXKEY = 4223;
        const int READ_MINKEY = 4351;
        const int READ_CSTRING = 69631;

        const int TYPE_DOCUMENT = 3;
        const int SUBTYPE_UUID = 4;

        /// <summary>
        /// Receives every event. It may be null, in which case the On... methods do nothing.
        /// </summary>
        private IBsonHandler handler;
        /// <summary>
        /// Holds the name and type of each open document or array so OnName can report it when that
        /// container closes. InitialContext at the bottom marks the top-level document.
        /// </summary>
        private ContextStack contextStack;
        /// <summary>
        /// One state object is reused element after element. Each new type byte overwrites its
        /// Name, Size and Type, so a container's name must be copied onto contextStack before its
        /// children overwrite it.
        /// </summary>
        private BsonElementState current;
        /// <summary>
        /// Holds a regular expression's pattern until its options string has also been read.
        /// </summary>
        private string[] pairValues = new string[2];
        /// <summary>
        /// The caller's current chunk. bufferEnd is inclusive, so bufferEnd - bufferPos + 1 bytes
        /// remain unread.
        /// </summary>
        protected internal byte[] buffer;
        protected internal int bufferStart;
        protected internal int bufferEnd;
        protected internal int bufferPos;
        /// <summary>
        /// Bytes left unread by earlier Read calls, consumed from pendingPos onward before anything
        /// in buffer.
        /// </summary>
        protected internal byte[] pendingBytes;
        protected internal int pendingPos;
        protected internal int readState;

        public BsonBinaryReader(IBsonHandler d) {
            handler = d;

            pendingBytes = new byte[0];
            pendingPos = 0;
            readState = BEGIN;
            contextStack = new ContextStack();
            current = new BsonElementState();
        }

        /// <summary>
        /// Each call continues the same byte stream. With startPos 10 and length 5, bufferEnd is
        /// 14. Bytes not consumed when ReadNext stops are copied out by SavePending, so the next
        /// call does not depend on buff's contents.
        /// </summary>
        public void Read(byte[] buff, int startPos, int length) {
            buffer = buff;
            bufferStart = startPos;
            bufferEnd = (startPos + length) - 1;
            bufferPos = startPos;

            while (ReadNext()) { }
            SavePending();
        }

        /// <summary>
        /// Subtype is written only when a binary value is read. Later elements in the same state
        /// object do not clear it.
        /// </summary>
        public int GetCurrentSubtype() {
            if (current != null)
                return current.Subtype;
            else
                return -1;
        }

        public int GetCurrentType() {
            if (current != null)
                return current.Type;
            else
                return TYPE_DOCUMENT;
        }

        protected internal virtual void OnStringValue(string d) {
            if (handler != null) handler.oW(d);
        }

        protected internal virtual void OnName(string d) {
            if (handler != null) handler.ot(d);
        }

        protected internal virtual void OnTypedValue(int d, string e) {
            if (handler != null) handler.jf(d, e);
        }

        protected internal virtual void OnNameWithType(string d, int e) {
            if (handler != null) handler.jQ(d, e);
        }

        /// <summary>
        /// Performs one step and returns true if it made progress. False means the step needs more
        /// bytes than remain; the state and read positions are then left so the same step is
        /// retried on the next Read.
        /// </summary>
        bool ReadNext() {
            switch (readState) {
                case READ_TYPE:
                    if (!HasBytes(1))
                        return false;

                    // A non-zero byte starts a new element, and zero ends the innermost open
                    // document or array.
                    byte tt = ReadByte();
                    if (tt > 0) {
                        current.Name = null;
                        current.Size = -1;
                        current.Type = tt;
                        readState = READ_ELEMENT_NAME;
                        break;
                    }

                    // Popping InitialContext means the top-level document has just ended.
                    // Otherwise the popped state becomes current and supplies the closing
                    // container's name.
                    if ((current = contextStack.Pop()) == contextStack.InitialContext) {
                        readState = END_DOCUMENT;
                        goto case END_DOCUMENT;
                    }

                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case END_DOCUMENT:
                    OnName(null);
                    // OnName(null) closes the top-level document. InitialContext is pushed back so
                    // the stack is never empty, and BEGIN lets concatenated documents be read one
                    // after another.
                    current = new BsonElementState(); contextStack.Push(contextStack.InitialContext); readState = BEGIN; break;

                case READ_ELEMENT_NAME:
                    // FindCStringLength does not move the read positions. -1 means no terminating
                    // zero has arrived yet, so the step waits for more bytes.
                    int anchorPos = bufferPos, anchordlPos = pendingPos;
                    int nameLen = FindCStringLength();
                    if (nameLen == -1 || !HasBytes(nameLen)) {
                        bufferPos = anchorPos;
                        pendingPos = anchordlPos;
                        return false;
                    }

                    current.Name = ReadString(nameLen);
                    OnNameWithType(current.Name, current.Type);
                    // The value state is the type byte plus READ_VALUE_BASE. For example, type 2
                    // gives 4098, READ_STRING. A type with no matching case makes ReadNext
                    // throw.
                    readState = READ_VALUE_BASE + current.Type;

                    // A copy is pushed because current is overwritten by the child elements. The
                    // copy's Name is what OnName reports when the zero byte closes this container.
                    if (readState == READ_DOCUMENT || readState == READ_ARRAY) {
                        var newEM = new BsonElementState();
                        newEM.Name = current.Name;
                        newEM.Type = current.Type;
                        contextStack.Push(newEM);
                    }
                    break;

                case READ_OBJECT_ID:
                    if (!HasBytes(12)) {
                        return false;
                    }

                    // An ObjectId is always 12 bytes with no length prefix.
                    var v = ReadObjectId();
                    OnStringValue(v);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_STRING:
                case READ_JS_CODE:
                case READ_SYMBOL:
                    if (!HasBytes(4)) {
                        return false;
                    }
                    // The anchors record the position before the length prefix, so the prefix is
                    // re-read if the string itself is incomplete.
                    anchorPos = bufferPos;
                    anchordlPos = pendingPos;
                    // The length counts the terminating zero, so "hi" has length 3 and at least 1
                    // is required. ReadString consumes all 3 bytes but passes 2 onward.
                    nameLen = ReadInt32();
                    if (nameLen < 1)
                        throw new ParseException("The BSON message is invalid.");

                    if (!HasBytes(nameLen)) {
                        bufferPos = anchorPos;
                        pendingPos = anchordlPos;
                        return false;
                    }

                    string strV = ReadString(nameLen);
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_CSTRING:
                    // Reads a value with no length prefix, up to and including its zero
                    // terminator.
                    nameLen = FindCStringLength();
                    if (nameLen == -1 || !HasBytes(nameLen)) {
                        return false;
                    }

                    strV = ReadString(nameLen);
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_BINARY_TYPE:
                    // Five bytes cover the int32 length and the subtype byte. The data length
                    // excludes the subtype, so 0 is accepted here, unlike for strings.
                    if (!HasBytes(5)) {
                        return false;
                    }
                    anchorPos = bufferPos;
                    anchordlPos = pendingPos;
                    nameLen = ReadInt32();
                    byte subtype = ReadByte();
                    if (nameLen < 0)
                        throw new ParseException("The BSON message is invalid.");

                    if (!HasBytes(nameLen)) {
                        bufferPos = anchorPos;
                        pendingPos = anchordlPos;
                        return false;
                    }

                    // Subtype 4 goes through EncodingHelper.gi. Every other subtype goes through
                    // EncodingHelper.hu with the name ISO-8859-1.
                    if (subtype == SUBTYPE_UUID) {
                        strV = EncodingHelper.gi(ReadBytes(nameLen));
                    }
                    else {
                        strV = EncodingHelper.hu(ReadBytes(nameLen), "ISO-8859-1");
                    }

                    // Stored so GetCurrentSubtype reports it during and after the value event that
                    // follows.
                    current.Subtype = subtype;
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_BOOLEAN:
                    if (!HasBytes(1))
                        return false;

                    byte anchorTt = ReadByte();
                    // Any non-zero byte counts as true.
                    if (anchorTt == 0)
                        strV = JsonMarkupParser.FalseLiteral;
                    else
                        strV = JsonMarkupParser.TrueLiteral;

                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_UNDEFINED:
                    // Undefined, null, MaxKey and MinKey carry no bytes after the name, so no
                    // HasBytes check is needed and the value is reported as null.
                    OnStringValue(null);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_INT32:
                    if (!HasBytes(4)) {
                        return false;
                    }

                    // string.Concat with one int yields its decimal text; -5 gives "-5".
                    strV = string.Concat(ReadInt32());
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_INT64:
                    if (!HasBytes(8)) {
                        return false;
                    }

                    strV = string.Concat(ReadInt64());
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_DECIMAL128:
                    if (!HasBytes(16)) {
                        return false;
                    }

                    byte[] valB = ReadBytes(16);
                    // The 16 bytes are split into two 64-bit halves read at offsets 0 and 8 and
                    // passed to ByteConverter.C. The reported text is the ToString of its result.
                    Int64 lV = ByteConverter.b(valB, 0), hV = ByteConverter.b(valB, 8);

                    object decimalValue = ByteConverter.C(lV, hV);
                    OnStringValue(decimalValue.ToString());
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_DOUBLE:
                    if (!HasBytes(8)) {
                        return false;
                    }
                    // Invariant culture keeps '.' as the decimal separator whatever the machine's
                    // locale.
                    strV = ReadDouble().ToString(CultureInfo.InvariantCulture);
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_TIMESTAMP:
                    if (!HasBytes(8)) {
                        return false;
                    }

                    long low = ReadInt32(), high = ReadInt32();
                    // The low half is the increment, an ordinal within the second, and is not a
                    // time; the high half, the seconds, is scaled by 1000 to milliseconds.
                    strV = high * 1000 + "";
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_DATETIME:
                    if (!HasBytes(8)) {
                        return false;
                    }

                    // The 64-bit value is passed on as plain decimal text, with no date
                    // formatting.
                    long longV = ReadInt64();
                    strV = string.Concat(longV);
                    OnStringValue(strV);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_NULL:
                    OnStringValue(null);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_MAXKEY:
                case READ_MINKEY:
                    OnStringValue(null);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_DB_POINTER:
                    if (!HasBytes(4)) {
                        return false;
                    }

                    anchorPos = bufferPos;
                    anchordlPos = pendingPos;
                    // A DB pointer is a length-prefixed string followed by a 12-byte ObjectId.
                    // Both are skipped, and only a null value is reported.
                    nameLen = ReadInt32();
                    if (nameLen < 1)
                        throw new ParseException("The BSON message is invalid.");

                    if (!HasBytes(nameLen + 12)) {
                        bufferPos = anchorPos;
                        pendingPos = anchordlPos;
                        return false;
                    }

                    ReadBytes(nameLen + 12);
                    OnStringValue(null);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_JS_CODE_W_SCOPE:
                    if (!HasBytes(4))
                        return false;

                    anchorPos = bufferPos;
                    anchordlPos = pendingPos;
                    nameLen = ReadInt32();

                    // The int32 length covers the whole value, including these 4 bytes, so nameLen
                    // - 4 bytes remain. A length of 30 skips 26 more bytes.
                    if (nameLen < 4)
                        throw new ParseException("The BSON message is invalid.");

                    if (!HasBytes(nameLen - 4)) {
                        bufferPos = anchorPos;
                        pendingPos = anchordlPos;
                        return false;
                    }

                    ReadBytes(nameLen - 4);
                    OnStringValue(null);
                    OnName(current.Name);
                    readState = READ_TYPE;
                    break;

                case READ_REGULAR_EXPRESSION:
                    // The two zero-terminated strings are read in separate steps. The first waits
                    // in pairValues[0] with readState unchanged, and once both exist they are
                    // reported together, so pattern "ab" and options "i" give "ab,i".
                    nameLen = FindCStringLength();
                    if (nameLen == -1 || !HasBytes(nameLen)) {
                        return false;
                    }

                    strV = ReadString(nameLen);

                    if (pairValues[0] == null) {
                        pairValues[0] = strV;
                    }
                    else {
                        pairValues[1] = strV;
                    }

                    if (pairValues[0] != null && pairValues[1] != null) {
                        OnStringValue(pairValues[0] + "," + pairValues[1]);
                        OnName(current.Name);
                        pairValues[0] = null;
                        pairValues[1] = null;
                        readState = READ_TYPE;
                    }

                    break;

                case BEGIN:
                    if (!HasBytes(1))
                        return false;

                    // One byte is enough to commit to a new document, and OnNameWithType fires
                    // once here. If fewer than 4 length bytes follow, the step later resumes at
                    // READ_DOCUMENT without repeating the event.
                    current.Type = TYPE_DOCUMENT;
                    OnNameWithType(null, TYPE_DOCUMENT);
                    readState = READ_DOCUMENT;
                    goto case READ_DOCUMENT;

                case READ_DOCUMENT:
                case READ_ARRAY:
                    if (!HasBytes(4))
                        return false;

                    // The length is stored but not used to find the end; the zero type byte does
                    // that.
                    int len = ReadInt32();
                    current.Size = len;
                    readState = READ_TYPE;

                    break;

                default:
                    // Reached by a type byte with no case; type 20 gives state 4116.
                    throw new ParseException("The BSON message is invalid.");
            }

            return true;
        }

        /// <summary>
        /// Counts unread leftover bytes plus unread chunk bytes. 2 pending bytes with bufferPos 8
        /// and bufferEnd 9 give 4, enough for d = 4 but not for 5.
        /// </summary>
        bool HasBytes(int d) {
            int dataRemainCnt = pendingBytes.Length - pendingPos;
            bool isEnough = d <= (dataRemainCnt + (bufferEnd - bufferPos + 1));
            return isEnough;
        }

        /// <summary>
        /// Joins the unread tail of pendingBytes with the unread tail of buffer into a new array
        /// and resets pendingPos. After Read returns, nothing depends on positions inside the
        /// caller's array.
        /// </summary>
        void SavePending() {
            int remainCnt = bufferEnd - bufferPos + 1;
            int dataRemainCnt = pendingBytes.Length - pendingPos;

            byte[] newbuff = new byte[remainCnt + dataRemainCnt];

            int cpPos = 0;

            if (dataRemainCnt > 0) {
                Array.Copy(pendingBytes, pendingBytes.Length - dataRemainCnt, newbuff, 0, dataRemainCnt);
                cpPos += dataRemainCnt;
            }

            Array.Copy(buffer, bufferPos, newbuff, cpPos, remainCnt);

            pendingBytes = newbuff;
            pendingPos = 0;
        }

        /// <summary>
        /// Every reader below takes from pendingBytes while any remain, then from buffer.
        /// </summary>
        byte ReadByte() {
            int dataRemainCnt = pendingBytes.Length - pendingPos;

            if (dataRemainCnt > 0) {
                Byte result = pendingBytes[pendingPos];
                pendingPos++;
                return result;
            }
            else {
                Byte result = buffer[bufferPos];
                bufferPos++;
                return result;
            }
        }

        int ReadInt32() {
            int dataRemainCnt = pendingBytes.Length - pendingPos;

            // With any leftover bytes the value may straddle both arrays, so ReadBytes assembles
            // it. Otherwise it is read in place from buffer.
            if (dataRemainCnt > 0) {
                var tmpb = ReadBytes(4);
                var result = ByteConverter.h(tmpb, 0);
                return result;
            }
            else {
                var result = ByteConverter.h(buffer, bufferPos);
                bufferPos = bufferPos + 4;
                return result;
            }
        }

        Int64 ReadInt64() {
            int dataRemainCnt = pendingBytes.Length - pendingPos;

            if (dataRemainCnt > 0) {
                var tmpb = ReadBytes(8);
                var result = ByteConverter.S(tmpb, 0);
                return result;
            }
            else {
                var result = ByteConverter.S(buffer, bufferPos);
                bufferPos = bufferPos + 8;
                return result;
            }
        }

        double ReadDouble() {
            var tmpb = ReadBytes(8);
            var result = ByteConverter.q(tmpb);
            return result;
        }

        /// <summary>
        /// Copies d bytes: first up to all remaining pending bytes, then the rest from buffer. With
        /// 3 pending and d = 8, 3 come from pendingBytes and 5 from buffer.
        /// </summary>
        byte[] ReadBytes(int d) {
            int dataRemainCnt = pendingBytes.Length - pendingPos;

            byte[] result = new byte[d];

            if (dataRemainCnt > 0) {
                int useCnt = d;
                if (useCnt > dataRemainCnt) {
                    useCnt = dataRemainCnt;
                }

                Array.Copy(pendingBytes, pendingPos, result, 0, useCnt);
                pendingPos += useCnt;

                var returnCnt = useCnt;
                useCnt = d - useCnt;

                if (useCnt > 0) {
                    Array.Copy(buffer, bufferPos, result, returnCnt, useCnt);
                    bufferPos += useCnt;
                }
            }
            else {
                Array.Copy(buffer, bufferPos, result, 0, d);
                bufferPos += d;
            }

            return result;
        }

        /// <summary>
        /// Consumes d bytes but hands only d - 1 to ByteConverter.C, leaving out the zero
        /// terminator counted in d.
        /// </summary>
        string ReadString(int d) {
            int dataRemainCnt = pendingBytes.Length - pendingPos;

            if (dataRemainCnt > 0) {
                var tmpb = ReadBytes(d);

                var v = ByteConverter.C(tmpb, 0, d - 1, BsonConvert.Utf8);
                return v;
            }
            else {
                var v = ByteConverter.C(buffer, bufferPos, d - 1, BsonConvert.Utf8);
                bufferPos = bufferPos + d;
                return v;
            }
        }

        /// <summary>
        /// Returns the length including the terminating zero, scanning pending bytes first and then
        /// buffer without consuming anything. The bytes 'a','b',0 give 3, and -1 means no zero has
        /// arrived yet.
        /// </summary>
        int FindCStringLength() {
            int idx = 1, i = pendingPos;
            while (i < pendingBytes.Length) {
                if (pendingBytes[i] == 0)
                    return idx;
                else {
                    i++;
                    idx++;
                }
            }

            i = bufferPos;
            while (i <= bufferEnd) {
                if (buffer[i] == 0)
                    return idx;
                else {
                    i++;
                    idx++;
                }
            }

            return -1;
        }

        /// <summary>
        /// The 12 bytes go through EncodingHelper.m, and its output is decoded as ASCII text.
        /// </summary>
        string ReadObjectId() {
            int dataRemainCnt = pendingBytes.Length - pendingPos;

            byte[] buff;
            if (dataRemainCnt > 0) {
                buff = ReadBytes(12);
                buff = EncodingHelper.m(buff, 0, buff.Length, false);
            }
            else {
                buff = EncodingHelper.m(buffer, bufferPos, 12, false);
                bufferPos += 12;
            }

            string t = Encoding.ASCII.GetString(buff);
            return t;
        }

        /// <summary>
        /// A stack kept on a LinkedList whose bottom is InitialContext. ReadNext pushes
        /// InitialContext back each time it is popped, so Pop never meets an empty list.
        /// </summary>
        sealed class ContextStack {
            public BsonElementState InitialContext;
            LinkedList<BsonElementState> items;

            public ContextStack() {
                InitialContext = new BsonElementState();
                InitialContext.Type = TYPE_DOCUMENT;

                items = new LinkedList<BsonElementState>();
                items.AddLast(InitialContext);
            }

            public BsonElementState Pop() {
                BsonElementState lValue = items.Last.Value;
                items.RemoveLast();
                return lValue;
            }

            public void Push(BsonElementState d) {
                items.AddLast(d);
            }
        }

        /// <summary>
        /// Name, Type, Subtype and Size of the element being read. Size holds a document's or
        /// array's declared length.
        /// </summary>
        sealed class BsonElementState {
            public string Name;
            public int Type;
            public int Subtype;
            public int Size;

            public BsonElementState() { }
        }
    }}
