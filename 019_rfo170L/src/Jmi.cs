/*
 * Turns delimited text into rows: JmY runs character arrays through a state machine (field start,
 * inside quotes, after a quote inside quotes, after a carriage return, after a line feed, after
 * spaces or tabs) and calls its handler's pL once per completed field and pK once per row end. Jmi
 * is such a handler. It collects fields into currentRow, takes the first completed row as column
 * names, and queues later rows in pendingRows for the result set. Text may arrive over several J
 * calls, and a field that straddles two calls is held in buffer until it is emitted. Parser state
 * persists between calls, so s is needed to close a final row that lacks a trailing line break.
 */
using rfo170L;
using System;
namespace rfo170L
{
    /// <summary>
    /// Represents a CSV handler for reading and writing CSV resultsets.
    /// </summary>
    internal class Jmi : Jmc
    {
        /// <summary>
        /// Represents the (default) comma separated value.
        /// </summary>
        public static int f = 0;
        /// <summary>
        /// Represents the pipe “|” separated value.
        /// </summary>
        public static int Q = 1;
        /// <summary>
        /// Mode value for which pL replaces every occurrence of delimiter in a data field with a
        /// comma.
        /// </summary>
        public static int bvc = 2;
        private cQo resultSet;
        private System.Exception error;
        /// <summary>
        /// Fields of the row being read; pK replaces it with a fresh list after each row end.
        /// </summary>
        private crH<object> currentRow;
        /// <summary>
        /// Data rows waiting to be passed on; FlushRows empties it once its count equals batchSize.
        /// </summary>
        private crH<crH<object>> pendingRows;
        /// <summary>
        /// Built by pK from the first row, mapping each header field to its zero-based position.
        /// </summary>
        private crt columns;
        private string delimiter;
        /// <summary>
        /// Compared with f, Q and bvc in pL to choose how data fields are stored.
        /// </summary>
        private int mode;
        private int batchSize;
        /// <summary>
        /// When false, pK discards data rows with no fields, such as the one a blank line produces.
        /// </summary>
        private bool includeEmptyRows = false;
        /// <summary>
        /// Set once the first row has been taken as the header; it switches both pL and pK to data
        /// handling.
        /// </summary>
        private bool headerRead = false;

        /// <summary>
        /// Passes each queued row, in queue order, to FF on the object from resultSet.Wj(), calling
        /// resultSet.WD() after each one. It then starts an empty queue so that no row is passed
        /// twice.
        /// </summary>
        private void FlushRows()
        {
            for (int m = 0; m < this.pendingRows.A(); m++)
            {
                this.resultSet.Wj().FF(this.pendingRows.FE(m));
                this.resultSet.WD();
            }
            this.pendingRows = new crH<crH<object>>();
            return;
        }

        /// <summary>
        /// Handles individual strings. This method will be executed per field read from
        /// the underlying data source.
        /// </summary>
        /// <param name="data">Will either contain ONLY the column name, or the column
        /// value.</param>
        public void pL(string data)
        {
            // Header fields are stored verbatim whatever the mode; only data fields are
            // transformed.
            if (this.headerRead)
            {
                if (this.mode == Jmi.f)
                {
                    this.currentRow.Add(data);
                }
                else
                {
                    if (this.mode == Jmi.Q)
                    {
                        this.currentRow.Add(po.ad(po.eh(data, delimiter)));
                    }
                    else
                    {
                        // A mode matching none of the three values adds nothing, so the field is
                        // left out of the row.
                        if (this.mode == Jmi.bvc)
                        {
                            // Example with delimiter "|": the field "a|b" is stored as "a,b".
                            this.currentRow.Add(data.Replace(delimiter, ","));
                        }
                    }
                }
            }
            else
            {
                this.currentRow.Add(data);
            }
            return;
        }

        /// <summary>
        /// Indicates that we have completed a single row (likely by reaching a
        /// Carriage Return and/or NewLine character within the underlying string).
        /// </summary>
        public void pK()
        {
            try
            {
                // The first row to end, even an empty one, becomes the header. Each of its fields
                // is registered in columns with its index, so the header "id,name" maps id to 0
                // and name to 1.
                if (!this.headerRead)
                {
                    this.columns = new crt();
                    for (int m = 0; m < this.currentRow.A(); m++)
                    {
                        this.columns.N(this.currentRow.FE(m), m);
                    }
                    // FQ(true) and FW(columns) are called on the object from resultSet.Wj() before
                    // any data row is passed on.
                    this.resultSet.Wj().FQ(true);
                    this.resultSet.Wj().FW(this.columns);
                    this.headerRead = true;
                }
                else
                {
                    if (this.currentRow.A() > 0 || includeEmptyRows)
                    {
                        this.pendingRows.Add(this.currentRow);
                        // Rows are handed on in batches: with batchSize 3, the first two rows wait
                        // and the third triggers FlushRows for all three. Fewer rows than a full
                        // batch stay queued here.
                        if (this.pendingRows.A() == this.batchSize)
                        {
                            this.FlushRows();
                        }
                    }
                }
                // A fresh list is required because a queued data row keeps a reference to the old
                // one; reusing it would alter rows already waiting.
                this.currentRow = new crH<object>();
            }
            catch (System.Exception ex)
            {
                // A failure is kept in error as an mw built from the exception rather than
                // reaching the parser. The reset at the end of the try is skipped, so currentRow
                // still holds that row's fields.
                this.error = new mw("CSVHandler", po.mr(ex));
            }
        }
    }

    /// <summary>
    /// Represents a CSV Parser to handle and encapsulate individual text data during a stream of character data.
    /// </summary>
    internal class JmY
    {
        /// <summary>
        /// Represents the key to handling delimited text.
        /// </summary>
        public readonly char j;
        /// <summary>
        /// Creates a new instance of the CSVParser class.
        /// </summary>
        /// <param name="h">A CSV handler to respond to encapsulated string values upon commas, new lines,
        /// and cases where data is quoted.</param>
        public JmY(Jmc h) : this(h, ',')
        {
        }

        /// <summary>
        /// Creates a new instance of the CSVParser class, for a defined delimiter.
        /// </summary>
        /// <param name="h">A CSV handler to respond to encapsulated string values upon the defined delimiter, new lines,
        /// and cases where data is quoted.</param>
        public JmY(Jmc h, char n) : this(h, n, true)
        {
        }
        /// <summary>
        /// Index in chars where the current field's not-yet-carried characters begin.
        /// </summary>
        private int fieldStart = 0;
        /// <summary>
        /// Number of characters from fieldStart that belong to the field, not counting
        /// pendingWhitespace.
        /// </summary>
        private int fieldLength = 0;
        /// <summary>
        /// Spaces or tabs seen in state O. They join the field only if more text follows or
        /// whitespace is kept.
        /// </summary>
        private int pendingWhitespace = 0;
        /// <summary>
        /// Count of whitespace characters at the end of the text carried in buffer, so trimming can
        /// still remove them.
        /// </summary>
        private int bufferedWhitespace = 0;
        private int state = 1;
        /// <summary>
        /// True when the constructor's q is false; spaces and tabs around unquoted fields are then
        /// kept instead of trimmed.
        /// </summary>
        private bool keepWhitespace = false;
        /// <summary>
        /// True while buffer holds part of the current field.
        /// </summary>
        private bool hasBuffered = false;
        /// <summary>
        /// Set when a quoted field was emitted because whitespace followed its closing quote. The
        /// next delimiter or line end then only resets instead of emitting the field again.
        /// </summary>
        private bool quotedEmitted = false;
        private Jmc handler = null;
        private crZ buffer = new crZ();

        /// <summary>
        /// The CarriageReturn character.
        /// </summary>
        public readonly char w = '\r';

        /// <summary>
        /// The NewLine character.
        /// </summary>
        public readonly char u = '\n';
        /// <summary>
        /// Array from the latest J call; fieldStart and fieldLength index into it.
        /// </summary>
        private char[] chars = null;
        /// <summary>
        /// Index of the character being parsed, used to place StartField after delimiters, quotes
        /// and line breaks.
        /// </summary>
        private int position = -1;

        /// <summary>
        /// The Quotation mark character.
        /// </summary>
        public readonly char Y = '"';

        /// <summary>
        /// The state for starting a new field.
        /// </summary>
        public readonly int L = 1;

        /// <summary>
        /// The state for parsing a quoted field.
        /// </summary>
        public readonly int N = 2;
        /// <summary>
        /// A follows a quote inside a quoted field (either the closing quote or the first of a
        /// doubled pair), g follows a carriage return, and c follows a line feed.
        /// </summary>
        public readonly int A = 3;
        public readonly int g = 4;
        public readonly int c = 5;

        /// <summary>
        /// A state for certain parsing circumstances.
        /// </summary>
        public readonly int O = 6;

        /// <summary>
        /// Creates a new instance of the CSVParser class, for a defined delimiter and as to whether surrounding
        /// whitespace is trimmed.
        /// </summary>
        /// <param name="h">A CSV handler to respond to encapsulated string values upon the defined delimiter, new lines,
        /// and cases where data is quoted.</param>
        public JmY(Jmc h, char n, bool q)
        {
            j = n;
            this.handler = h;
            // keepWhitespace inverts q, so both shorter constructors, which pass true, trim
            // whitespace.
            keepWhitespace = !q;
        }

        /// <summary>
        /// Instructs the CSVParser to parse a char array.
        /// </summary>
        public void J(char[] h, int n, int q)
        {
            // Parses q characters of h starting at index n. Any unfinished field is then handed to
            // buffer, so a field split between calls is completed by the next one.
            chars = h;
            this.position = n;
            for (; this.position < n + q; this.position++)
            {
                this.ParseChar(h[this.position]);
            }
            int y = 0;
            // When the field has text, the carried tail's whitespace is just pendingWhitespace;
            // otherwise pendingWhitespace adds to whitespace already carried. For example, a chunk
            // ending in "ab  " (fieldLength 2, pendingWhitespace 2) gives y = 4 and
            // bufferedWhitespace = 2.
            if (this.fieldLength > 0)
            {
                y = this.fieldLength;
                bufferedWhitespace = 0;
            }

            if (pendingWhitespace > 0)
            {
                y += pendingWhitespace;
                bufferedWhitespace += pendingWhitespace;
            }
            if (y > 0)
            {
                this.buffer.OT(chars, this.fieldStart, y);
                hasBuffered = true;
            }
            pendingWhitespace = 0;
            // The next array's part of the field starts at its index 0, so the segment restarts
            // there.
            this.fieldStart = 0;
            this.fieldLength = 0;
            return;
        }

        /// <summary>
        /// Instructs the parser to move to a new field.
        /// </summary>
        public void M()
        {
            // Returns to state L and clears all per-field data, discarding any partly read field.
            state = L;
            this.fieldStart = 0;
            this.ResetField();
            return;
        }

        /// <summary>
        /// Instructs the parser to move to a new row.
        /// </summary>
        public void s()
        {
            // Unless the last character was a line break, a line feed is fed so the final field is
            // emitted and pK is called for the last row. The parser is then reset for new input.
            if (state != g && state != this.c)
            {
                this.ParseChar('\n');
            }
            this.M();
            return;
        }

        /// <summary>
        /// Clears the carried text and counters; fieldStart is left to the caller, which sets it
        /// with StartField.
        /// </summary>
        private void ResetField()
        {
            if (hasBuffered)
            {
                this.buffer.d(0);
                hasBuffered = false;
            }
            bufferedWhitespace = 0;
            pendingWhitespace = 0;
            this.fieldLength = 0;
            quotedEmitted = false;
            return;
        }

        private void StartField(int h)
        {
            this.fieldStart = h;
            this.fieldLength = 0;
            return;
        }

        /// <summary>
        /// Passes buffer.J() less bufferedWhitespace to buffer.d, so trailing carried whitespace is
        /// not emitted. A difference of zero means the carried text was all whitespace, so
        /// hasBuffered is cleared.
        /// </summary>
        private void DropBufferedWhitespace()
        {
            if (bufferedWhitespace > 0)
            {
                int h = this.buffer.J() - bufferedWhitespace;
                this.buffer.d(this.buffer.J() - bufferedWhitespace);
                if (h == 0)
                {
                    hasBuffered = false;
                }
                bufferedWhitespace = 0;
            }
            return;
        }

        /// <summary>
        /// The field's text is the carried buffer text, if any, followed by the current segment;
        /// after the handler receives it, all per-field state is cleared.
        /// </summary>
        private void EmitField()
        {
            string h = new string(chars, this.fieldStart, this.fieldLength);
            this.handler.pL(!hasBuffered ? h : this.buffer.ToString() + h);
            this.ResetField();
            return;
        }

        /// <summary>
        /// Processes one character. Inside quotes (state N) only a quote is special; delimiters,
        /// whitespace and line breaks become part of the field.
        /// </summary>
        private void ParseChar(char h)
        {
            // Example with trimming: for "a ,b" the space moves to state O with pendingWhitespace
            // 1. At the comma, "a" is emitted without it, because pendingWhitespace was never
            // added to fieldLength.
            if (h == j && state != N)
            {
                if (state == O)
                {
                    if (keepWhitespace)
                    {
                        this.fieldLength += pendingWhitespace;
                    }
                    else if (this.fieldLength == 0)
                    {
                        this.DropBufferedWhitespace();
                    }
                }
                // quotedEmitted means the quoted field already went to pL when whitespace followed
                // its closing quote, so emitting now would pass it twice.
                if (state == O && quotedEmitted)
                {
                    this.ResetField();
                }
                else
                {
                    this.EmitField();
                }
                this.StartField(this.position + 1);
                state = L;
            }
            else
            {
                if (h == Y)
                {
                    // A quote inside a quoted field may end it or be the first of a doubled quote;
                    // state A waits for the next character to decide.
                    if (state == N)
                    {
                        state = A;
                    }
                    else
                    {
                        // Doubled quote: the segment plus one character (the first quote of the
                        // pair) goes to buffer, and reading resumes after the second quote. The
                        // field "a""b" thus yields a"b.
                        if (state == A)
                        {
                            this.buffer.OT(chars, this.fieldStart, this.fieldLength + 1);
                            hasBuffered = true;
                            bufferedWhitespace = 0;
                            {
                                this.StartField(this.position + 1);
                            }
                            state = N;
                        }
                        else
                        {
                            // A quote opens a quoted field only when nothing has been read for the
                            // field yet; otherwise, as in ab"c, it is kept as a literal character.
                            if (state == L || state == g || state == this.c)
                            {
                                if (this.fieldLength > 0 || hasBuffered)
                                {
                                    this.fieldLength++;
                                }
                                else
                                {
                                    this.StartField(this.position + 1);
                                    state = N;
                                }
                            }
                            else
                            {
                                // After whitespace, a quote is literal if whitespace is kept or
                                // the field already has non-whitespace text. Otherwise the leading
                                // whitespace is discarded and a quoted field starts, so a space
                                // before "x" still yields x.
                                if (state == O)
                                {
                                    if (keepWhitespace || this.fieldLength > 0 || (hasBuffered && bufferedWhitespace != this.buffer.J()))
                                    {
                                        this.fieldLength += pendingWhitespace + 1;
                                        state = L;
                                    }
                                    else
                                    {
                                        this.ResetField();
                                        this.StartField(this.position + 1);
                                        state = N;
                                    }
                                    pendingWhitespace = 0;
                                    quotedEmitted = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (state != N && (h == ' ' || h == '\t'))
                    {
                        // Whitespace right after a closing quote emits the quoted field at once,
                        // and quotedEmitted stops the following delimiter or line end from
                        // emitting it again.
                        if (state == A)
                        {
                            this.EmitField();
                            this.StartField(this.position);
                            quotedEmitted = true;
                        }
                        pendingWhitespace++;
                        state = O;
                    }
                    else
                    {
                        if ((h == u || h == w) && state != N)
                        {
                            // In L or A a line end completes the field. In g or c nothing is
                            // emitted, so a blank line gives a pK with no fields.
                            if (state == L || state == A)
                            {
                                this.EmitField();
                            }
                            else
                            {
                                if (state == O)
                                {
                                    if (quotedEmitted)
                                    {
                                        this.ResetField();
                                    }
                                    else if (keepWhitespace)
                                    {
                                        this.fieldLength += pendingWhitespace;
                                        this.EmitField();
                                    }
                                    else
                                    {
                                        // With trimming, a field holding only whitespace emits
                                        // nothing. So "a, " followed by a line end yields one
                                        // field, while "a," yields an empty second field from
                                        // state L.
                                        if (this.fieldLength == 0)
                                        {
                                            this.DropBufferedWhitespace();
                                        }
                                        if (this.fieldLength > 0 || hasBuffered)
                                        {
                                            this.EmitField();
                                        }
                                    }
                                    this.DropBufferedWhitespace();
                                    pendingWhitespace = 0;
                                }
                            }
                            // A line feed directly after a carriage return does not call pK again,
                            // so "\r\n" ends one row while "\n\r" ends two.
                            if (!(h == u && state == g))
                            {
                                this.handler.pK();
                            }
                            this.StartField(this.position + 1);
                            // Remembering the last line-break character lets the CRLF pair be
                            // recognised and lets s avoid adding an extra row.
                            if (h == w)
                            {
                                state = g;
                            }
                            if (h == u)
                            {
                                state = this.c;
                            }
                        }
                        else
                        {
                            if (state == O)
                            {
                                // The field so far is only whitespace: trimming drops it by
                                // restarting the segment at this character, while keeping adds it
                                // to the field.
                                if (this.fieldLength == 0 && (!hasBuffered || bufferedWhitespace == this.buffer.J()))
                                {
                                    if (keepWhitespace)
                                    {
                                        this.fieldLength += pendingWhitespace;
                                    }
                                    else
                                    {
                                        this.StartField(this.position);
                                        this.ResetField();
                                    }
                                }
                                else
                                {
                                    // Whitespace between text is kept: for "a b",
                                    // pendingWhitespace 1 is added to fieldLength 1, and counting
                                    // this character makes the field "a b".
                                    this.fieldLength += pendingWhitespace;
                                }
                                pendingWhitespace = 0;
                                quotedEmitted = false;
                                state = L;
                            }
                            else
                            {
                                // The first non-whitespace character after a line break starts an
                                // unquoted field.
                                if (state == g || state == this.c)
                                {
                                    state = L;
                                }
                                else
                                {
                                    // Only a delimiter, a quote, whitespace or a line break may
                                    // follow a closing quote. Any other character throws, and the
                                    // exception leaves J to its caller.
                                    if (state == A)
                                    {
                                        throw new System.Exception("Unexpected character after the end of quoted string.");
                                    }
                                }
                            }
                            // Counts this character into the current segment; inside quotes this
                            // also covers delimiters, whitespace and line breaks.
                            this.fieldLength++;
                        }
                    }
                }
            }
            return;
        }
    }
}
