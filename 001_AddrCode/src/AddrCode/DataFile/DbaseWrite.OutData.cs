/*
 * Turns one fixed-width record held in a byte array into a single delimited text line, replacing
 * the caller's array through the ref parameter. For each field in the DataLayout.dbfHdr layout,
 * taken in the fixed order of the blocks below, updateOutData slices that field out of outRec by
 * its Loc and Len values. It drops trailing spaces and zero bytes, wraps what is left in double
 * quotes and appends AddrMem.seperatorChar. After the last field it appends a carriage return and
 * line feed and swaps outRec for an exact-size copy of the built line. The layout values must be
 * set and must fall inside outRec before the call; any exception is logged and leaves outRec as it
 * was.
 */
using System;
namespace AddrCode.DataFile {
    using AddrCode.DataLayout;
    using AddrCode.AddrMem;
    public static partial class DbaseWrite {
            /// <summary>
            /// Reads every field from the incoming outRec and only assigns outRec at the very end,
            /// so the source bytes stay intact while the line is built. The caller sees either the
            /// full new line or, on any exception, its original array. Bytes are copied without any
            /// text encoding step, so whatever single-byte values the record holds pass through
            /// unchanged.
            /// </summary>
            public static void updateOutData(ref byte[] outRec)
            {
                // Every failure in the body ends in the catch below rather than in the caller.
                // Examples are a Loc or Len that reaches past outRec, or output that outgrows tmp.
                try
                {
                    // The scratch buffer is twice the input length. Each field adds two quote
                    // bytes and one separator byte to at most its own length, and the line end
                    // adds two more. A 100-byte record gives 200 bytes of room, so the copied text
                    // plus all fixed bytes must fit in that, or a write past the end throws and is
                    // caught.
                    byte[] tmp = new byte[outRec.Length * 2];
                    // tmpLen is both the next write position in tmp and, at the end, the exact
                    // length of the finished line.
                    int tmpLen = 0;
                    // i is the scan index shared by all field loops; each for statement resets it,
                    // and inside a match it is reused as the offset of the last kept byte.
                    int i = 0;

                    //RECNUM
                    tmp[tmpLen++] = (byte)'\"';
                    // Scans from the field's last byte back to its first and stops at the first
                    // byte that is neither a space (0x20) nor a zero byte, so only trailing
                    // padding is dropped. With RecnumLoc 0 and RecnumLen 6 holding '1','2','3','
                    // ',' ',' ', the scan starts at index 5 and stops at index 2.
                    for (i = DataLayout.dbfHdr.RecnumLoc + DataLayout.dbfHdr.RecnumLen - 1; i >= DataLayout.dbfHdr.RecnumLoc; i--)
                    {
                        // Both space and zero count as padding, so a field of zeros and a field of
                        // spaces both give an empty pair of quotes. Leading padding is never
                        // examined and stays in the output.
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            // Turns the absolute index into an offset within the field; in the
                            // example above 2 minus 0 leaves 2, so the kept length is i + 1 = 3.
                            i -= DataLayout.dbfHdr.RecnumLoc;
                            // Copies from the field start, not from the match, so leading and
                            // inner spaces survive; tmpLen then advances by the same 3 bytes,
                            // giving "123" between the quotes.
                            Array.Copy(outRec, DataLayout.dbfHdr.RecnumLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            // Leaves the loop after the first content byte from the right. Without
                            // it the scan would go on from the altered index and could copy bytes
                            // a second time.
                            break;
                        }
                    }
                    // The closing quote is written even when no byte was copied, so an all-blank
                    // field shows as two adjacent quotes.
                    tmp[tmpLen++] = (byte)'\"';
                    // The separator follows every field, the last one included; its value comes
                    // from AddrMem.seperatorChar and is cast to a single byte.
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //IADL1
                    tmp[tmpLen++] = (byte)'\"';
                    // Same trailing-trim scan for IADL1, which becomes the second quoted column.
                    // If iadl1Len were 4 over bytes 'M','A','I','N' with no padding, the first
                    // test at the last byte matches, i becomes 3 and all 4 bytes are copied.
                    for (i = DataLayout.dbfHdr.iadl1Loc + DataLayout.dbfHdr.iadl1Len - 1; i >= DataLayout.dbfHdr.iadl1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.iadl1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.iadl1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //IADL2
                    tmp[tmpLen++] = (byte)'\"';
                    // Third column. A field made only of zero bytes never matches the test, so the
                    // loop runs down past iadl2Loc and ends, and the column is written as an empty
                    // quoted value.
                    for (i = DataLayout.dbfHdr.iadl2Loc + DataLayout.dbfHdr.iadl2Len - 1; i >= DataLayout.dbfHdr.iadl2Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.iadl2Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.iadl2Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ICTYI
                    tmp[tmpLen++] = (byte)'\"';
                    // For ICTYI a value with an inner space such as 'A',' ','B',' ' of length 4
                    // keeps that space: the scan stops at offset 2 and copies 3 bytes, giving A,
                    // space, B.
                    for (i = DataLayout.dbfHdr.ictyiLoc + DataLayout.dbfHdr.ictyiLen - 1; i >= DataLayout.dbfHdr.ictyiLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.ictyiLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.ictyiLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ISTAI
                    tmp[tmpLen++] = (byte)'\"';
                    // ISTAI with istaiLen 2: for bytes 'X',0 the scan skips the zero at offset 1,
                    // stops at offset 0 and copies one byte.
                    for (i = DataLayout.dbfHdr.istaiLoc + DataLayout.dbfHdr.istaiLen - 1; i >= DataLayout.dbfHdr.istaiLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.istaiLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.istaiLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //IZIPC
                    tmp[tmpLen++] = (byte)'\"';
                    // IZIPC uses the same bounds arithmetic: the start index is izipcLoc +
                    // izipcLen - 1, so a field at 40 of length 10 is scanned from 49 down to 40
                    // inclusive.
                    for (i = DataLayout.dbfHdr.izipcLoc + DataLayout.dbfHdr.izipcLen - 1; i >= DataLayout.dbfHdr.izipcLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.izipcLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.izipcLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //IPRURB
                    tmp[tmpLen++] = (byte)'\"';
                    // If iprurbLen is 0, the start index is one below iprurbLoc and the loop
                    // condition fails at once. The column is then an empty pair of quotes and
                    // outRec is not read.
                    for (i = DataLayout.dbfHdr.iprurbLoc + DataLayout.dbfHdr.iprurbLen - 1; i >= DataLayout.dbfHdr.iprurbLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.iprurbLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.iprurbLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //IADL3
                    tmp[tmpLen++] = (byte)'\"';
                    // Leading padding is kept here too. Bytes ' ',' ','7' in a 3-byte IADL3 stop
                    // the scan at offset 2 and copy all 3 bytes, so the column holds two spaces
                    // followed by 7.
                    for (i = DataLayout.dbfHdr.iadl3Loc + DataLayout.dbfHdr.iadl3Len - 1; i >= DataLayout.dbfHdr.iadl3Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.iadl3Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.iadl3Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DADL3
                    tmp[tmpLen++] = (byte)'\"';
                    // The column order is fixed by the order of these blocks, not by where each
                    // field sits inside outRec, so moving a block moves its column in the output
                    // line.
                    for (i = DataLayout.dbfHdr.dadl3Loc + DataLayout.dbfHdr.dadl3Len - 1; i >= DataLayout.dbfHdr.dadl3Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dadl3Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dadl3Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DADL1
                    tmp[tmpLen++] = (byte)'\"';
                    // A dadl1Loc or dadl1Len that reaches past the end of outRec makes the first
                    // indexed read throw. The catch logs it, and outRec keeps its original
                    // contents because the final reassignment never runs.
                    for (i = DataLayout.dbfHdr.dadl1Loc + DataLayout.dbfHdr.dadl1Len - 1; i >= DataLayout.dbfHdr.dadl1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dadl1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dadl1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DADL2
                    tmp[tmpLen++] = (byte)'\"';
                    // Worked case for DADL2: dadl2Loc 300, dadl2Len 5, bytes 'S','T',' ',' ',' '.
                    // The scan visits 304, 303 and 302 and stops at 301; 301 minus 300 is 1, so 2
                    // bytes are copied and tmpLen grows by 2.
                    for (i = DataLayout.dbfHdr.dadl2Loc + DataLayout.dbfHdr.dadl2Len - 1; i >= DataLayout.dbfHdr.dadl2Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dadl2Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dadl2Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DLAST
                    tmp[tmpLen++] = (byte)'\"';
                    // DLAST is trimmed by the same rule. When the field's last byte is content,
                    // the whole field length is copied after a single comparison.
                    for (i = DataLayout.dbfHdr.dlastLoc + DataLayout.dbfHdr.dlastLen - 1; i >= DataLayout.dbfHdr.dlastLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dlastLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dlastLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPRURB
                    tmp[tmpLen++] = (byte)'\"';
                    // Each field costs three fixed bytes in tmp, two quotes and a separator, on
                    // top of its trimmed text. By DPRURB, the thirteenth column, that overhead
                    // alone is 39 bytes.
                    for (i = DataLayout.dbfHdr.dprurbLoc + DataLayout.dbfHdr.dprurbLen - 1; i >= DataLayout.dbfHdr.dprurbLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dprurbLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dprurbLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DCTYS
                    tmp[tmpLen++] = (byte)'\"';
                    // Each block only reads outRec and writes tmp, so DCTYS is read the same way
                    // no matter what the columns before it held.
                    for (i = DataLayout.dbfHdr.dctysLoc + DataLayout.dbfHdr.dctysLen - 1; i >= DataLayout.dbfHdr.dctysLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dctysLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dctysLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DSTAS
                    tmp[tmpLen++] = (byte)'\"';
                    // For DSTAS with length 2 holding ' ','Q', the last byte matches at once and
                    // both bytes are copied, so the leading space appears inside the quotes.
                    for (i = DataLayout.dbfHdr.dstasLoc + DataLayout.dbfHdr.dstasLen - 1; i >= DataLayout.dbfHdr.dstasLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dstasLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dstasLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DCTYA
                    tmp[tmpLen++] = (byte)'\"';
                    // When the scan finds nothing, i ends at dctyaLoc - 1 and the copy is skipped.
                    // That leftover value is never used, because the next loop reassigns i.
                    for (i = DataLayout.dbfHdr.dctyaLoc + DataLayout.dbfHdr.dctyaLen - 1; i >= DataLayout.dbfHdr.dctyaLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dctyaLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dctyaLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ABCTY
                    tmp[tmpLen++] = (byte)'\"';
                    // ABCTY: the test compares raw byte values, so tab, carriage return and any
                    // control byte other than zero count as content and stop the trim.
                    for (i = DataLayout.dbfHdr.abctyLoc + DataLayout.dbfHdr.abctyLen - 1; i >= DataLayout.dbfHdr.abctyLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.abctyLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.abctyLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DSTAA
                    tmp[tmpLen++] = (byte)'\"';
                    // DSTAA sits after ABCTY and before ZIPC. With a 3-byte field 'N','Y',0 the
                    // zero at offset 2 is dropped and the column holds the 2 bytes N and Y.
                    for (i = DataLayout.dbfHdr.dstaaLoc + DataLayout.dbfHdr.dstaaLen - 1; i >= DataLayout.dbfHdr.dstaaLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dstaaLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dstaaLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ZIPC
                    tmp[tmpLen++] = (byte)'\"';
                    // ZIPC: a value '1','2','3','4','5' followed by four spaces over length 9 is
                    // scanned from offset 8 down to offset 4 and copied as 5 bytes.
                    for (i = DataLayout.dbfHdr.zipcLoc + DataLayout.dbfHdr.zipcLen - 1; i >= DataLayout.dbfHdr.zipcLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.zipcLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.zipcLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ADDON
                    tmp[tmpLen++] = (byte)'\"';
                    // ADDON shows the empty case: four spaces produce no copy, so the column text
                    // is just the opening and closing quote.
                    for (i = DataLayout.dbfHdr.addonLoc + DataLayout.dbfHdr.addonLen - 1; i >= DataLayout.dbfHdr.addonLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.addonLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.addonLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPBC
                    tmp[tmpLen++] = (byte)'\"';
                    // For DPBC, Array.Copy takes dpbcLoc as the source start and i + 1 as the
                    // count. Here i has just been turned from an absolute position into a field
                    // offset; mixing the two would copy from the wrong place.
                    for (i = DataLayout.dbfHdr.dpbcLoc + DataLayout.dbfHdr.dpbcLen - 1; i >= DataLayout.dbfHdr.dpbcLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpbcLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpbcLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //CRIS
                    tmp[tmpLen++] = (byte)'\"';
                    // CRIS: every byte before the last content byte is copied, even zeros, because
                    // a zero is skipped only when it trails.
                    for (i = DataLayout.dbfHdr.crisLoc + DataLayout.dbfHdr.crisLen - 1; i >= DataLayout.dbfHdr.crisLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.crisLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.crisLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //COUNTY_NO
                    tmp[tmpLen++] = (byte)'\"';
                    // COUNTY_NO with length 3 and bytes '0','4','1': the digit zero is byte 0x30,
                    // not the zero byte, so it is kept and all 3 bytes are copied.
                    for (i = DataLayout.dbfHdr.county_noLoc + DataLayout.dbfHdr.county_noLen - 1; i >= DataLayout.dbfHdr.county_noLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.county_noLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.county_noLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //RESPN
                    tmp[tmpLen++] = (byte)'\"';
                    // RESPN: tmpLen after this column equals its value before the opening quote
                    // plus the trimmed length plus 3. For example, 120 plus 1 plus 3 gives 124.
                    for (i = DataLayout.dbfHdr.respnLoc + DataLayout.dbfHdr.respnLen - 1; i >= DataLayout.dbfHdr.respnLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.respnLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.respnLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //RETCC
                    tmp[tmpLen++] = (byte)'\"';
                    // RETCC: a one-byte field is checked exactly once. A space or zero there gives
                    // an empty column, and any other byte gives a one-byte column.
                    for (i = DataLayout.dbfHdr.retccLoc + DataLayout.dbfHdr.retccLen - 1; i >= DataLayout.dbfHdr.retccLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.retccLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.retccLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ADRKEY
                    tmp[tmpLen++] = (byte)'\"';
                    // ADRKEY: for a 10-byte field whose last content byte sits at adrkeyLoc + 6,
                    // the loop makes 4 checks (offsets 9 down to 6) and copies 7 bytes.
                    for (i = DataLayout.dbfHdr.adrkeyLoc + DataLayout.dbfHdr.adrkeyLen - 1; i >= DataLayout.dbfHdr.adrkeyLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.adrkeyLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.adrkeyLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //AUTO_ZONE
                    tmp[tmpLen++] = (byte)'\"';
                    // AUTO_ZONE follows the same steps. No block reads the result of another
                    // except through the running tmpLen, so each trims its field on its own.
                    for (i = DataLayout.dbfHdr.auto_zoneLoc + DataLayout.dbfHdr.auto_zoneLen - 1; i >= DataLayout.dbfHdr.auto_zoneLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.auto_zoneLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.auto_zoneLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //LOTNUM
                    tmp[tmpLen++] = (byte)'\"';
                    // LOTNUM: with lotnumLoc 500 and lotnumLen 4 holding '0','0','1','2', the scan
                    // stops at 503 at once, i becomes 3, and 4 bytes are copied with their leading
                    // zero digits intact.
                    for (i = DataLayout.dbfHdr.lotnumLoc + DataLayout.dbfHdr.lotnumLen - 1; i >= DataLayout.dbfHdr.lotnumLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.lotnumLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.lotnumLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //LOTCODE
                    tmp[tmpLen++] = (byte)'\"';
                    // LOTCODE: if the field holds only zero bytes, such as 0,0, the loop falls
                    // through and writes an empty column, the same as for spaces.
                    for (i = DataLayout.dbfHdr.lotcodeLoc + DataLayout.dbfHdr.lotcodeLen - 1; i >= DataLayout.dbfHdr.lotcodeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.lotcodeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.lotcodeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //LACS_RC
                    tmp[tmpLen++] = (byte)'\"';
                    // LACS_RC: the bytes from lacs_rcLoc up to and including the last content byte
                    // go out unchanged, so 'A',' ','1' of length 3 keeps its middle space.
                    for (i = DataLayout.dbfHdr.lacs_rcLoc + DataLayout.dbfHdr.lacs_rcLen - 1; i >= DataLayout.dbfHdr.lacs_rcLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.lacs_rcLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.lacs_rcLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //LACS_IND
                    tmp[tmpLen++] = (byte)'\"';
                    // LACS_IND: any mix of trailing spaces and zeros, such as 'Y',' ',0,' ', is
                    // stripped as one run because each of those bytes fails the test; only Y is
                    // copied.
                    for (i = DataLayout.dbfHdr.lacs_indLoc + DataLayout.dbfHdr.lacs_indLen - 1; i >= DataLayout.dbfHdr.lacs_indLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.lacs_indLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.lacs_indLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PPNUM
                    tmp[tmpLen++] = (byte)'\"';
                    // Each block writes its quotes and separator unconditionally, so every column
                    // keeps its position in the line, empty or not. The column count never changes
                    // with the content.
                    for (i = DataLayout.dbfHdr.ppnumLoc + DataLayout.dbfHdr.ppnumLen - 1; i >= DataLayout.dbfHdr.ppnumLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.ppnumLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.ppnumLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PSNUM
                    tmp[tmpLen++] = (byte)'\"';
                    // PSNUM: 'A',' ' of length 2 skips one trailing space and copies 1 byte; the
                    // same bytes reversed, ' ','A', copy 2.
                    for (i = DataLayout.dbfHdr.psnumLoc + DataLayout.dbfHdr.psnumLen - 1; i >= DataLayout.dbfHdr.psnumLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.psnumLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.psnumLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PROTE
                    tmp[tmpLen++] = (byte)'\"';
                    // PROTE: 'N' followed by five spaces in a 6-byte field scans five padding
                    // bytes, stops at offset 0 and copies one byte.
                    for (i = DataLayout.dbfHdr.proteLoc + DataLayout.dbfHdr.proteLen - 1; i >= DataLayout.dbfHdr.proteLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.proteLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.proteLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PUNIT
                    tmp[tmpLen++] = (byte)'\"';
                    // PUNIT: the copy length is at most punitLen, because the match can be no
                    // later than the field's last byte. An i + 1 equal to punitLen means the field
                    // had no trailing padding.
                    for (i = DataLayout.dbfHdr.punitLoc + DataLayout.dbfHdr.punitLen - 1; i >= DataLayout.dbfHdr.punitLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.punitLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.punitLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PPRE1
                    tmp[tmpLen++] = (byte)'\"';
                    // PPRE1: for ppre1Len 2 holding 'N',' ', one space is skipped and one byte is
                    // copied, so the output has no fixed width for this column.
                    for (i = DataLayout.dbfHdr.ppre1Loc + DataLayout.dbfHdr.ppre1Len - 1; i >= DataLayout.dbfHdr.ppre1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.ppre1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.ppre1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PPRE2
                    tmp[tmpLen++] = (byte)'\"';
                    // PPRE2 repeats the pattern. During the scan i is an absolute index into
                    // outRec, and it becomes field-relative only inside the match branch.
                    for (i = DataLayout.dbfHdr.ppre2Loc + DataLayout.dbfHdr.ppre2Len - 1; i >= DataLayout.dbfHdr.ppre2Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.ppre2Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.ppre2Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PSUF1
                    tmp[tmpLen++] = (byte)'\"';
                    // PSUF1: for a 4-byte field 'A','V','E',0 the trailing zero is dropped and 3
                    // bytes are copied. With the quotes and separator, tmpLen grows by 6.
                    for (i = DataLayout.dbfHdr.psuf1Loc + DataLayout.dbfHdr.psuf1Len - 1; i >= DataLayout.dbfHdr.psuf1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.psuf1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.psuf1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PSUF2
                    tmp[tmpLen++] = (byte)'\"';
                    // PSUF2 is written directly after PSUF1. When both are blank, the line holds
                    // two empty quoted columns, each followed by the separator.
                    for (i = DataLayout.dbfHdr.psuf2Loc + DataLayout.dbfHdr.psuf2Len - 1; i >= DataLayout.dbfHdr.psuf2Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.psuf2Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.psuf2Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PPST1
                    tmp[tmpLen++] = (byte)'\"';
                    // PPST1: the scan costs one comparison per trailing padding byte plus one, so
                    // a field with content in its last byte needs a single comparison.
                    for (i = DataLayout.dbfHdr.ppst1Loc + DataLayout.dbfHdr.ppst1Len - 1; i >= DataLayout.dbfHdr.ppst1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.ppst1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.ppst1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PPST2
                    tmp[tmpLen++] = (byte)'\"';
                    // PPST2: nothing is added beyond the trimmed text and the field is not padded
                    // back out, so the width of this column in the output depends on the data.
                    for (i = DataLayout.dbfHdr.ppst2Loc + DataLayout.dbfHdr.ppst2Len - 1; i >= DataLayout.dbfHdr.ppst2Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.ppst2Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.ppst2Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PPNAM
                    tmp[tmpLen++] = (byte)'\"';
                    // PPNAM: 'M','A','I','N',' ','S','T' in a 10-byte field with three trailing
                    // spaces is cut at offset 6. That gives 7 bytes, with the inner space kept.
                    for (i = DataLayout.dbfHdr.ppnamLoc + DataLayout.dbfHdr.ppnamLen - 1; i >= DataLayout.dbfHdr.ppnamLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.ppnamLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.ppnamLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //MPNUM
                    tmp[tmpLen++] = (byte)'\"';
                    // MPNUM: the record content alone decides the length copied; mpnumLen only
                    // bounds the scan and is never written to the output.
                    for (i = DataLayout.dbfHdr.mpnumLoc + DataLayout.dbfHdr.mpnumLen - 1; i >= DataLayout.dbfHdr.mpnumLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.mpnumLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.mpnumLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //MSNUM
                    tmp[tmpLen++] = (byte)'\"';
                    // MSNUM: 0x20 and 0 are the only padding values, here and in every other block
                    // of this method.
                    for (i = DataLayout.dbfHdr.msnumLoc + DataLayout.dbfHdr.msnumLen - 1; i >= DataLayout.dbfHdr.msnumLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.msnumLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.msnumLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PMBUNIT
                    tmp[tmpLen++] = (byte)'\"';
                    // PMBUNIT: with pmbunitLen 4 and bytes ' ',' ',' ','B', the last byte matches
                    // immediately, so all 4 bytes are copied, leading spaces included.
                    for (i = DataLayout.dbfHdr.pmbunitLoc + DataLayout.dbfHdr.pmbunitLen - 1; i >= DataLayout.dbfHdr.pmbunitLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.pmbunitLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.pmbunitLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PMBNUM
                    tmp[tmpLen++] = (byte)'\"';
                    // Once PMBNUM is written, 46 columns have been emitted, so 138 bytes of tmp
                    // are quotes and separators before any field text is counted.
                    for (i = DataLayout.dbfHdr.pmbnumLoc + DataLayout.dbfHdr.pmbnumLen - 1; i >= DataLayout.dbfHdr.pmbnumLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.pmbnumLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.pmbnumLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTNOTES
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTNOTES: the output columns are marked only by the quotes and separators.
                    // The trimmed length of this field does not change where later fields are read
                    // from in outRec.
                    for (i = DataLayout.dbfHdr.footnotesLoc + DataLayout.dbfHdr.footnotesLen - 1; i >= DataLayout.dbfHdr.footnotesLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footnotesLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footnotesLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //STELINK
                    tmp[tmpLen++] = (byte)'\"';
                    // STELINK: with stelinkLoc 700 and length 8, an all-space field makes 8
                    // comparisons, from index 707 down to 700, and then the empty column is
                    // closed.
                    for (i = DataLayout.dbfHdr.stelinkLoc + DataLayout.dbfHdr.stelinkLen - 1; i >= DataLayout.dbfHdr.stelinkLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.stelinkLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.stelinkLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PUNIT2
                    tmp[tmpLen++] = (byte)'\"';
                    // PUNIT2 reads its own punit2Loc and punit2Len, so it is trimmed separately
                    // from PUNIT.
                    for (i = DataLayout.dbfHdr.punit2Loc + DataLayout.dbfHdr.punit2Len - 1; i >= DataLayout.dbfHdr.punit2Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.punit2Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.punit2Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PSNUM2
                    tmp[tmpLen++] = (byte)'\"';
                    // PSNUM2: for a field of 5 zero bytes, i ends at psnum2Loc - 1 after five
                    // comparisons and nothing is copied.
                    for (i = DataLayout.dbfHdr.psnum2Loc + DataLayout.dbfHdr.psnum2Len - 1; i >= DataLayout.dbfHdr.psnum2Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.psnum2Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.psnum2Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTA
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTA begins the FOOT blocks, which run from FOOTA through FOOTZ and then
                    // FOOT00 through FOOT05. Each is trimmed and quoted separately with the same
                    // steps.
                    for (i = DataLayout.dbfHdr.footaLoc + DataLayout.dbfHdr.footaLen - 1; i >= DataLayout.dbfHdr.footaLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footaLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footaLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTB
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTB: for a 2-byte field 'B','1' the first test at footbLoc + 1 matches, i
                    // becomes 1, and both bytes are copied.
                    for (i = DataLayout.dbfHdr.footbLoc + DataLayout.dbfHdr.footbLen - 1; i >= DataLayout.dbfHdr.footbLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footbLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footbLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTC
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTC: a 2-byte field ' ','C' keeps its leading space because only trailing
                    // bytes are tested.
                    for (i = DataLayout.dbfHdr.footcLoc + DataLayout.dbfHdr.footcLen - 1; i >= DataLayout.dbfHdr.footcLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footcLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footcLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTD
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTD: 'D',0 copies one byte; 0,'D' copies two, the leading zero byte
                    // included, since only trailing zeros are dropped.
                    for (i = DataLayout.dbfHdr.footdLoc + DataLayout.dbfHdr.footdLen - 1; i >= DataLayout.dbfHdr.footdLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footdLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footdLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTE
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTE: when the field is blank, tmp gains exactly 3 bytes for this column:
                    // the two quotes and the separator.
                    for (i = DataLayout.dbfHdr.footeLoc + DataLayout.dbfHdr.footeLen - 1; i >= DataLayout.dbfHdr.footeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTF
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTF: footfLoc and footfLen come from the shared DataLayout.dbfHdr, so a
                    // layout change there moves what this block reads without any edit here.
                    for (i = DataLayout.dbfHdr.footfLoc + DataLayout.dbfHdr.footfLen - 1; i >= DataLayout.dbfHdr.footfLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footfLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footfLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTG
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTG: because of the break, the match branch runs at most once per field,
                    // so each column is filled by one Array.Copy call or none.
                    for (i = DataLayout.dbfHdr.footgLoc + DataLayout.dbfHdr.footgLen - 1; i >= DataLayout.dbfHdr.footgLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footgLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footgLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTH
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTH: with foothLen 3 and bytes 'H',' ',0, the scan passes offsets 2 and 1,
                    // stops at 0, and copies one byte.
                    for (i = DataLayout.dbfHdr.foothLoc + DataLayout.dbfHdr.foothLen - 1; i >= DataLayout.dbfHdr.foothLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foothLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foothLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTI
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTI: the bytes copied are the same values found in outRec; no case change
                    // or character mapping happens.
                    for (i = DataLayout.dbfHdr.footiLoc + DataLayout.dbfHdr.footiLen - 1; i >= DataLayout.dbfHdr.footiLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footiLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footiLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTJ
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTJ: if footjLen reached past the end of outRec after footjLoc, the first
                    // read at the field's end would throw and the catch would abandon the whole
                    // line.
                    for (i = DataLayout.dbfHdr.footjLoc + DataLayout.dbfHdr.footjLen - 1; i >= DataLayout.dbfHdr.footjLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footjLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footjLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTK
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTK: inside the branch the copy count i + 1 is always at least 1, since
                    // the loop guarantees i is at least footkLoc before the subtraction.
                    for (i = DataLayout.dbfHdr.footkLoc + DataLayout.dbfHdr.footkLen - 1; i >= DataLayout.dbfHdr.footkLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footkLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footkLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTL
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTL: an all-padding field and a field of length 0 give the same output,
                    // two quotes followed by the separator.
                    for (i = DataLayout.dbfHdr.footlLoc + DataLayout.dbfHdr.footlLen - 1; i >= DataLayout.dbfHdr.footlLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footlLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footlLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTM
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTM: scanning right to left makes the first hit the last content byte, so
                    // a single match decides the length without tracking hits across the whole
                    // field.
                    for (i = DataLayout.dbfHdr.footmLoc + DataLayout.dbfHdr.footmLen - 1; i >= DataLayout.dbfHdr.footmLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footmLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footmLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTN
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTN: a field 'N','O',' ','N','E' with no trailing padding copies all 5
                    // bytes after the first comparison.
                    for (i = DataLayout.dbfHdr.footnLoc + DataLayout.dbfHdr.footnLen - 1; i >= DataLayout.dbfHdr.footnLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footnLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footnLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTO
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTO: after the closing quote, tmpLen points at the byte that will hold the
                    // separator, and the post-increment write then moves past it.
                    for (i = DataLayout.dbfHdr.footoLoc + DataLayout.dbfHdr.footoLen - 1; i >= DataLayout.dbfHdr.footoLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footoLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footoLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTP
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTP: three blank columns in a row, such as FOOTO, FOOTP and FOOTQ, appear
                    // as three empty quoted pairs, each followed by the separator.
                    for (i = DataLayout.dbfHdr.footpLoc + DataLayout.dbfHdr.footpLen - 1; i >= DataLayout.dbfHdr.footpLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footpLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footpLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTQ
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTQ: with footqLoc 900, footqLen 2 and bytes 'Q',' ', the scan tests 901
                    // then 900, so i - 900 = 0 and one byte is copied.
                    for (i = DataLayout.dbfHdr.footqLoc + DataLayout.dbfHdr.footqLen - 1; i >= DataLayout.dbfHdr.footqLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footqLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footqLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTR
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTR: this block appends the trimmed length plus 3 bytes, which lies
                    // between 3 and footrLen + 3.
                    for (i = DataLayout.dbfHdr.footrLoc + DataLayout.dbfHdr.footrLen - 1; i >= DataLayout.dbfHdr.footrLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footrLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footrLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTS
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTS: a last byte such as 0xA0 is kept, because the test treats only 0x20
                    // and 0 as padding.
                    for (i = DataLayout.dbfHdr.footsLoc + DataLayout.dbfHdr.footsLen - 1; i >= DataLayout.dbfHdr.footsLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footsLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footsLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTT
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTT: the content is whatever bytes lie between foottLoc and the last
                    // content byte; the method does not check them against any character set.
                    for (i = DataLayout.dbfHdr.foottLoc + DataLayout.dbfHdr.foottLen - 1; i >= DataLayout.dbfHdr.foottLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foottLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foottLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTU
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTU: for a 4-byte field 'U',' ','2',' ' the scan stops at offset 2 and
                    // copies 3 bytes, keeping the inner space.
                    for (i = DataLayout.dbfHdr.footuLoc + DataLayout.dbfHdr.footuLen - 1; i >= DataLayout.dbfHdr.footuLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footuLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footuLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTV
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTV: after this block tmpLen has moved past the separator, ready for the
                    // opening quote of FOOTW.
                    for (i = DataLayout.dbfHdr.footvLoc + DataLayout.dbfHdr.footvLen - 1; i >= DataLayout.dbfHdr.footvLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footvLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footvLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTW
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTW: with footwLen 1 the loop starts and stops at footwLoc, so it makes
                    // exactly one comparison.
                    for (i = DataLayout.dbfHdr.footwLoc + DataLayout.dbfHdr.footwLen - 1; i >= DataLayout.dbfHdr.footwLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footwLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footwLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTX
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTX: the copy lands in tmp at tmpLen, right after the opening quote, and
                    // tmpLen advances in the same statement so the closing quote goes after the
                    // text.
                    for (i = DataLayout.dbfHdr.footxLoc + DataLayout.dbfHdr.footxLen - 1; i >= DataLayout.dbfHdr.footxLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footxLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footxLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTY
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTY: 'Y',0,0,0 copies one byte and skips three zero bytes; ' ',' ',' ','Y'
                    // copies all four.
                    for (i = DataLayout.dbfHdr.footyLoc + DataLayout.dbfHdr.footyLen - 1; i >= DataLayout.dbfHdr.footyLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footyLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footyLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOTZ
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOTZ is the last lettered column; the numbered FOOT00 to FOOT05 blocks that
                    // follow use the same steps with their own locations.
                    for (i = DataLayout.dbfHdr.footzLoc + DataLayout.dbfHdr.footzLen - 1; i >= DataLayout.dbfHdr.footzLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.footzLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.footzLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOT00
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOT00: for foot00Loc 1200 and foot00Len 2 holding '0','0' (digit bytes
                    // 0x30), nothing is trimmed and both digits are copied.
                    for (i = DataLayout.dbfHdr.foot00Loc + DataLayout.dbfHdr.foot00Len - 1; i >= DataLayout.dbfHdr.foot00Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foot00Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foot00Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOT01
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOT01: the digit '0' and the zero byte differ, and only the zero byte
                    // counts as padding, so a numeric field '1','0','0' stays 100.
                    for (i = DataLayout.dbfHdr.foot01Loc + DataLayout.dbfHdr.foot01Len - 1; i >= DataLayout.dbfHdr.foot01Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foot01Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foot01Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOT02
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOT02: a blank field here still contributes its quotes and separator, so
                    // FOOT03 stays in the same column position.
                    for (i = DataLayout.dbfHdr.foot02Loc + DataLayout.dbfHdr.foot02Len - 1; i >= DataLayout.dbfHdr.foot02Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foot02Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foot02Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOT03
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOT03: i is left at the match offset after break, but the next block's for
                    // statement overwrites it before any use.
                    for (i = DataLayout.dbfHdr.foot03Loc + DataLayout.dbfHdr.foot03Len - 1; i >= DataLayout.dbfHdr.foot03Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foot03Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foot03Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOT04
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOT04: with bytes ' ',0 the zero at the end and the space before it are
                    // both skipped, giving an empty column.
                    for (i = DataLayout.dbfHdr.foot04Loc + DataLayout.dbfHdr.foot04Len - 1; i >= DataLayout.dbfHdr.foot04Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foot04Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foot04Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOOT05
                    tmp[tmpLen++] = (byte)'\"';
                    // FOOT05 is the last of the FOOT blocks; with length 3 and '5',' ',' ' it
                    // copies one byte.
                    for (i = DataLayout.dbfHdr.foot05Loc + DataLayout.dbfHdr.foot05Len - 1; i >= DataLayout.dbfHdr.foot05Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foot05Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foot05Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FILLER
                    tmp[tmpLen++] = (byte)'\"';
                    // FILLER is emitted like any other column; if its bytes are all spaces or
                    // zeros, it becomes an empty quoted value.
                    for (i = DataLayout.dbfHdr.fillerLoc + DataLayout.dbfHdr.fillerLen - 1; i >= DataLayout.dbfHdr.fillerLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.fillerLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.fillerLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ZIP_CODE
                    tmp[tmpLen++] = (byte)'\"';
                    // ZIP_CODE is read from its own zip_codeLoc, separately from ZIPC and IZIPC
                    // earlier in the line, so the three columns can differ.
                    for (i = DataLayout.dbfHdr.zip_codeLoc + DataLayout.dbfHdr.zip_codeLen - 1; i >= DataLayout.dbfHdr.zip_codeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.zip_codeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.zip_codeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //UPDATE_KEY
                    tmp[tmpLen++] = (byte)'\"';
                    // UPDATE_KEY: for a 12-byte key whose last 2 bytes are spaces, the scan makes
                    // 3 comparisons and copies 10 bytes.
                    for (i = DataLayout.dbfHdr.update_keyLoc + DataLayout.dbfHdr.update_keyLen - 1; i >= DataLayout.dbfHdr.update_keyLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.update_keyLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.update_keyLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ACTION
                    tmp[tmpLen++] = (byte)'\"';
                    // ACTION: a one-byte field is copied as one byte unless that byte is a space
                    // or zero.
                    for (i = DataLayout.dbfHdr.actionLoc + DataLayout.dbfHdr.actionLen - 1; i >= DataLayout.dbfHdr.actionLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.actionLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.actionLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //REC_TYPE
                    tmp[tmpLen++] = (byte)'\"';
                    // REC_TYPE: for bytes 'A','B' in a 2-byte field both are kept; for 'A',' '
                    // only A is kept.
                    for (i = DataLayout.dbfHdr.rec_typeLoc + DataLayout.dbfHdr.rec_typeLen - 1; i >= DataLayout.dbfHdr.rec_typeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.rec_typeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.rec_typeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //CARR_RT
                    tmp[tmpLen++] = (byte)'\"';
                    // CARR_RT: 'C','0','0','1' of length 4 keeps the digit zeros, which are 0x30
                    // bytes, and copies all 4.
                    for (i = DataLayout.dbfHdr.carr_rtLoc + DataLayout.dbfHdr.carr_rtLen - 1; i >= DataLayout.dbfHdr.carr_rtLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.carr_rtLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.carr_rtLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PRE_DIR
                    tmp[tmpLen++] = (byte)'\"';
                    // PRE_DIR: a blank PRE_DIR gives an empty column between CARR_RT and STR_NAME;
                    // the column is never dropped.
                    for (i = DataLayout.dbfHdr.pre_dirLoc + DataLayout.dbfHdr.pre_dirLen - 1; i >= DataLayout.dbfHdr.pre_dirLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.pre_dirLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.pre_dirLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //STR_NAME
                    tmp[tmpLen++] = (byte)'\"';
                    // STR_NAME: a 28-byte field holding 'O','A','K' and 25 trailing spaces makes
                    // 26 comparisons, from offset 27 down to offset 2, and copies 3 bytes.
                    for (i = DataLayout.dbfHdr.str_nameLoc + DataLayout.dbfHdr.str_nameLen - 1; i >= DataLayout.dbfHdr.str_nameLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.str_nameLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.str_nameLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //SUFFIX
                    tmp[tmpLen++] = (byte)'\"';
                    // SUFFIX: 'S','T',0,0 of length 4 drops the two zero bytes and copies 2.
                    for (i = DataLayout.dbfHdr.suffixLoc + DataLayout.dbfHdr.suffixLen - 1; i >= DataLayout.dbfHdr.suffixLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.suffixLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.suffixLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //POST_DIR
                    tmp[tmpLen++] = (byte)'\"';
                    // POST_DIR: with post_dirLen 2 and ' ','N', the leading space is kept and both
                    // bytes are copied.
                    for (i = DataLayout.dbfHdr.post_dirLoc + DataLayout.dbfHdr.post_dirLen - 1; i >= DataLayout.dbfHdr.post_dirLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.post_dirLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.post_dirLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PRIM_LOW
                    tmp[tmpLen++] = (byte)'\"';
                    // PRIM_LOW: leading zero digits such as '0','0','1','0' are kept, because
                    // trimming acts only on trailing bytes and digit 0 is not a zero byte.
                    for (i = DataLayout.dbfHdr.prim_lowLoc + DataLayout.dbfHdr.prim_lowLen - 1; i >= DataLayout.dbfHdr.prim_lowLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.prim_lowLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.prim_lowLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PRIM_HIGH
                    tmp[tmpLen++] = (byte)'\"';
                    // PRIM_HIGH is copied separately from PRIM_LOW; nothing here compares the two.
                    for (i = DataLayout.dbfHdr.prim_highLoc + DataLayout.dbfHdr.prim_highLen - 1; i >= DataLayout.dbfHdr.prim_highLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.prim_highLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.prim_highLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //PRIM_CODE
                    tmp[tmpLen++] = (byte)'\"';
                    // PRIM_CODE: a single-byte field whose byte is 0 is treated the same as a
                    // space and gives an empty column.
                    for (i = DataLayout.dbfHdr.prim_codeLoc + DataLayout.dbfHdr.prim_codeLen - 1; i >= DataLayout.dbfHdr.prim_codeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.prim_codeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.prim_codeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //SEC_NAME
                    tmp[tmpLen++] = (byte)'\"';
                    // SEC_NAME: 'A','P','T',' ' of length 4 skips one space and copies 3 bytes,
                    // adding 6 to tmpLen with the quotes and separator.
                    for (i = DataLayout.dbfHdr.sec_nameLoc + DataLayout.dbfHdr.sec_nameLen - 1; i >= DataLayout.dbfHdr.sec_nameLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.sec_nameLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.sec_nameLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //UNIT
                    tmp[tmpLen++] = (byte)'\"';
                    // UNIT: a value that fills the field to its last byte is copied in full after
                    // one comparison, and i - unitLoc then equals unitLen - 1.
                    for (i = DataLayout.dbfHdr.unitLoc + DataLayout.dbfHdr.unitLen - 1; i >= DataLayout.dbfHdr.unitLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.unitLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.unitLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //SEC_LOW
                    tmp[tmpLen++] = (byte)'\"';
                    // SEC_LOW: trailing spaces are removed, so equal values padded to different
                    // lengths in the record come out with the same text.
                    for (i = DataLayout.dbfHdr.sec_lowLoc + DataLayout.dbfHdr.sec_lowLen - 1; i >= DataLayout.dbfHdr.sec_lowLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.sec_lowLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.sec_lowLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //SEC_HIGH
                    tmp[tmpLen++] = (byte)'\"';
                    // SEC_HIGH and SEC_LOW are separate columns; when SEC_HIGH is blank its column
                    // is empty even if SEC_LOW has content.
                    for (i = DataLayout.dbfHdr.sec_highLoc + DataLayout.dbfHdr.sec_highLen - 1; i >= DataLayout.dbfHdr.sec_highLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.sec_highLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.sec_highLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //SEC_CODE
                    tmp[tmpLen++] = (byte)'\"';
                    // SEC_CODE: with sec_codeLoc 1400 and length 1 holding 'H', the loop tests
                    // index 1400 once, i becomes 0, and one byte is copied.
                    for (i = DataLayout.dbfHdr.sec_codeLoc + DataLayout.dbfHdr.sec_codeLen - 1; i >= DataLayout.dbfHdr.sec_codeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.sec_codeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.sec_codeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ADDON_LOW
                    tmp[tmpLen++] = (byte)'\"';
                    // ADDON_LOW: '0','0','0','1' is kept whole, since none of its bytes is 0x20 or
                    // 0.
                    for (i = DataLayout.dbfHdr.addon_lowLoc + DataLayout.dbfHdr.addon_lowLen - 1; i >= DataLayout.dbfHdr.addon_lowLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.addon_lowLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.addon_lowLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ADDON_HIGH
                    tmp[tmpLen++] = (byte)'\"';
                    // ADDON_HIGH: a field of four zero bytes ends the loop at addon_highLoc - 1
                    // and contributes only the quote pair and separator.
                    for (i = DataLayout.dbfHdr.addon_highLoc + DataLayout.dbfHdr.addon_highLen - 1; i >= DataLayout.dbfHdr.addon_highLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.addon_highLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.addon_highLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //BASE
                    tmp[tmpLen++] = (byte)'\"';
                    // BASE: a field with text and a trailing zero byte, such as 'B',0, copies only
                    // B, so the zero byte never reaches the output line.
                    for (i = DataLayout.dbfHdr.baseLoc + DataLayout.dbfHdr.baseLen - 1; i >= DataLayout.dbfHdr.baseLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.baseLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.baseLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //LACS
                    tmp[tmpLen++] = (byte)'\"';
                    // LACS is a separate column from LACS_RC and LACS_IND earlier in the line and
                    // reads its own lacsLoc and lacsLen.
                    for (i = DataLayout.dbfHdr.lacsLoc + DataLayout.dbfHdr.lacsLen - 1; i >= DataLayout.dbfHdr.lacsLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.lacsLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.lacsLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FINANCE
                    tmp[tmpLen++] = (byte)'\"';
                    // FINANCE: a 6-digit value with no padding copies 6 bytes after a single
                    // comparison at financeLoc + 5.
                    for (i = DataLayout.dbfHdr.financeLoc + DataLayout.dbfHdr.financeLen - 1; i >= DataLayout.dbfHdr.financeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.financeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.financeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //STATE
                    tmp[tmpLen++] = (byte)'\"';
                    // STATE: with stateLen 2 and ' ',' ', the loop makes 2 comparisons and writes
                    // an empty column.
                    for (i = DataLayout.dbfHdr.stateLoc + DataLayout.dbfHdr.stateLen - 1; i >= DataLayout.dbfHdr.stateLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.stateLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.stateLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //COUNTY
                    tmp[tmpLen++] = (byte)'\"';
                    // COUNTY: 'A','B',' ',' ',' ' in a 5-byte field is cut after offset 1, copying
                    // 2 bytes.
                    for (i = DataLayout.dbfHdr.countyLoc + DataLayout.dbfHdr.countyLen - 1; i >= DataLayout.dbfHdr.countyLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.countyLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.countyLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //CONGRESS
                    tmp[tmpLen++] = (byte)'\"';
                    // CONGRESS: '0','7' keeps both digit bytes, while '7',' ' keeps only 7, so
                    // left and right padding in the record give different column text.
                    for (i = DataLayout.dbfHdr.congressLoc + DataLayout.dbfHdr.congressLen - 1; i >= DataLayout.dbfHdr.congressLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.congressLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.congressLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //MUNI
                    tmp[tmpLen++] = (byte)'\"';
                    // MUNI: when muniLoc + muniLen equals outRec.Length, the last field byte is
                    // the last byte of outRec, which is still a valid read.
                    for (i = DataLayout.dbfHdr.muniLoc + DataLayout.dbfHdr.muniLen - 1; i >= DataLayout.dbfHdr.muniLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.muniLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.muniLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //URBAN
                    tmp[tmpLen++] = (byte)'\"';
                    // URBAN: the scan never reads past urbanLoc + urbanLen - 1, so trailing
                    // padding is removed even when the next field in outRec starts right after it.
                    for (i = DataLayout.dbfHdr.urbanLoc + DataLayout.dbfHdr.urbanLen - 1; i >= DataLayout.dbfHdr.urbanLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.urbanLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.urbanLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //LAST_LINE
                    tmp[tmpLen++] = (byte)'\"';
                    // LAST_LINE: the scan stops at the first content byte from the right, so its
                    // cost depends on the trailing padding, not on the text length.
                    for (i = DataLayout.dbfHdr.last_lineLoc + DataLayout.dbfHdr.last_lineLen - 1; i >= DataLayout.dbfHdr.last_lineLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.last_lineLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.last_lineLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVHSA
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVHSA begins the DPV-named columns, each handled by the same trim, quote
                    // and separator steps with its own location and length.
                    for (i = DataLayout.dbfHdr.dpvhsaLoc + DataLayout.dbfHdr.dpvhsaLen - 1; i >= DataLayout.dbfHdr.dpvhsaLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvhsaLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvhsaLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVHSC
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVHSC: a 1-byte field holding 'Y' gives the column Y; holding a space, it
                    // gives an empty column.
                    for (i = DataLayout.dbfHdr.dpvhscLoc + DataLayout.dbfHdr.dpvhscLen - 1; i >= DataLayout.dbfHdr.dpvhscLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvhscLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvhscLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVHSF
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVHSF: with dpvhsfLoc 1600 and length 2 holding 'F',' ', the scan tests
                    // 1601 then 1600 and copies one byte.
                    for (i = DataLayout.dbfHdr.dpvhsfLoc + DataLayout.dbfHdr.dpvhsfLen - 1; i >= DataLayout.dbfHdr.dpvhsfLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvhsfLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvhsfLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVHSV
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVHSV: the copy starts at dpvhsvLoc wherever the scan stopped, so the
                    // column always begins with the field's first byte.
                    for (i = DataLayout.dbfHdr.dpvhsvLoc + DataLayout.dbfHdr.dpvhsvLen - 1; i >= DataLayout.dbfHdr.dpvhsvLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvhsvLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvhsvLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVHSX
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVHSX: an empty value here still produces its pair of quotes, which keeps
                    // DPVAA in the next column position.
                    for (i = DataLayout.dbfHdr.dpvhsxLoc + DataLayout.dbfHdr.dpvhsxLen - 1; i >= DataLayout.dbfHdr.dpvhsxLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvhsxLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvhsxLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVAA
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVAA: 'A','A' over 2 bytes copies 2; 'A',' ' copies 1.
                    for (i = DataLayout.dbfHdr.dpvaaLoc + DataLayout.dbfHdr.dpvaaLen - 1; i >= DataLayout.dbfHdr.dpvaaLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvaaLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvaaLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVA1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVA1: the number of bytes copied is the offset of the last content byte
                    // plus one, so an offset of 0 copies 1 byte.
                    for (i = DataLayout.dbfHdr.dpva1Loc + DataLayout.dbfHdr.dpva1Len - 1; i >= DataLayout.dbfHdr.dpva1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpva1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpva1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVBB
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVBB: a 3-byte field with content only in its middle byte, ' ','B',' ',
                    // copies 2 bytes: the leading space and B.
                    for (i = DataLayout.dbfHdr.dpvbbLoc + DataLayout.dbfHdr.dpvbbLen - 1; i >= DataLayout.dbfHdr.dpvbbLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvbbLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvbbLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVCC
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVCC: the test joins its two checks with AND, so a byte is padding only if
                    // it equals 0x20 or 0, and every other value ends the scan.
                    for (i = DataLayout.dbfHdr.dpvccLoc + DataLayout.dbfHdr.dpvccLen - 1; i >= DataLayout.dbfHdr.dpvccLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvccLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvccLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVN1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVN1: with length 1 and byte 'N', the loop makes one comparison, i becomes
                    // 0 and one byte is copied; tmpLen grows by 4 in total.
                    for (i = DataLayout.dbfHdr.dpvn1Loc + DataLayout.dbfHdr.dpvn1Len - 1; i >= DataLayout.dbfHdr.dpvn1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvn1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvn1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVM1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVM1: when the field is blank, tmpLen after the separator is exactly 3 more
                    // than before the opening quote.
                    for (i = DataLayout.dbfHdr.dpvm1Loc + DataLayout.dbfHdr.dpvm1Len - 1; i >= DataLayout.dbfHdr.dpvm1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvm1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvm1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVM3
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVM3 reads dpvm3Loc and dpvm3Len, which must point inside outRec like every
                    // other field, or the read throws into the catch.
                    for (i = DataLayout.dbfHdr.dpvm3Loc + DataLayout.dbfHdr.dpvm3Len - 1; i >= DataLayout.dbfHdr.dpvm3Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvm3Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvm3Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVP1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVP1: ' ',' ','P' in a 3-byte field copies all three bytes, including the
                    // two leading spaces.
                    for (i = DataLayout.dbfHdr.dpvp1Loc + DataLayout.dbfHdr.dpvp1Len - 1; i >= DataLayout.dbfHdr.dpvp1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvp1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvp1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVP3
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVP3: 'P',0,' ' drops the trailing space and zero and copies one byte.
                    for (i = DataLayout.dbfHdr.dpvp3Loc + DataLayout.dbfHdr.dpvp3Len - 1; i >= DataLayout.dbfHdr.dpvp3Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvp3Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvp3Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVRR
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVRR: for dpvrrLoc 1800 and length 4 with 'R','R',' ',' ', the scan checks
                    // 1803 and 1802, stops at 1801, and copies 2 bytes.
                    for (i = DataLayout.dbfHdr.dpvrrLoc + DataLayout.dbfHdr.dpvrrLen - 1; i >= DataLayout.dbfHdr.dpvrrLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvrrLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvrrLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVR1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVR1: a blank field writes nothing between the quotes, but the separator
                    // still follows, so DPVF1 keeps its place.
                    for (i = DataLayout.dbfHdr.dpvr1Loc + DataLayout.dbfHdr.dpvr1Len - 1; i >= DataLayout.dbfHdr.dpvr1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvr1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvr1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVF1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVF1: when the field has no trailing padding, the first comparison matches
                    // and the loop body runs once.
                    for (i = DataLayout.dbfHdr.dpvf1Loc + DataLayout.dbfHdr.dpvf1Len - 1; i >= DataLayout.dbfHdr.dpvf1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvf1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvf1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVG1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVG1: with 0x20 at every position the column is empty; with any other byte
                    // at the last position, the whole field is copied.
                    for (i = DataLayout.dbfHdr.dpvg1Loc + DataLayout.dbfHdr.dpvg1Len - 1; i >= DataLayout.dbfHdr.dpvg1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvg1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvg1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVU1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVU1: the copied bytes go into tmp directly after the opening quote written
                    // just before this loop.
                    for (i = DataLayout.dbfHdr.dpvu1Loc + DataLayout.dbfHdr.dpvu1Len - 1; i >= DataLayout.dbfHdr.dpvu1Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvu1Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvu1Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVR7
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVR7: for 'R',' ','7' of length 3, the last byte matches, i becomes 2 and 3
                    // bytes are copied, inner space included.
                    for (i = DataLayout.dbfHdr.dpvr7Loc + DataLayout.dbfHdr.dpvr7Len - 1; i >= DataLayout.dbfHdr.dpvr7Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvr7Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvr7Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVPB
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVPB: after the break, control goes straight to the closing quote, and the
                    // lower-index bytes of the field are not examined.
                    for (i = DataLayout.dbfHdr.dpvpbLoc + DataLayout.dbfHdr.dpvpbLen - 1; i >= DataLayout.dbfHdr.dpvpbLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvpbLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvpbLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //MISC
                    tmp[tmpLen++] = (byte)'\"';
                    // MISC keeps the spaces between words and loses only the spaces or zeros after
                    // the last content byte.
                    for (i = DataLayout.dbfHdr.miscLoc + DataLayout.dbfHdr.miscLen - 1; i >= DataLayout.dbfHdr.miscLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.miscLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.miscLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ERRORS
                    tmp[tmpLen++] = (byte)'\"';
                    // ERRORS: for 'E','1',' ','E','2',' ',' ' of length 7, the scan stops at
                    // offset 4 and copies 5 bytes.
                    for (i = DataLayout.dbfHdr.errorsLoc + DataLayout.dbfHdr.errorsLen - 1; i >= DataLayout.dbfHdr.errorsLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.errorsLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.errorsLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //FOREIGNID
                    tmp[tmpLen++] = (byte)'\"';
                    // FOREIGNID: for foreignidLen 10 and a 7-byte value followed by 3 zero bytes,
                    // the scan skips the zeros and copies 7 bytes.
                    for (i = DataLayout.dbfHdr.foreignidLoc + DataLayout.dbfHdr.foreignidLen - 1; i >= DataLayout.dbfHdr.foreignidLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.foreignidLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.foreignidLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //ICOUNTRY
                    tmp[tmpLen++] = (byte)'\"';
                    // ICOUNTRY: a fully blank ICOUNTRY gives an empty column between FOREIGNID and
                    // POSTALCODE.
                    for (i = DataLayout.dbfHdr.icountryLoc + DataLayout.dbfHdr.icountryLen - 1; i >= DataLayout.dbfHdr.icountryLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.icountryLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.icountryLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //POSTALCODE
                    tmp[tmpLen++] = (byte)'\"';
                    // POSTALCODE: in 'A','1','B',' ','2','C','3' the inner space is kept, because
                    // the scan stops at the last content byte, offset 6, and copies 7 bytes.
                    for (i = DataLayout.dbfHdr.postalcodeLoc + DataLayout.dbfHdr.postalcodeLen - 1; i >= DataLayout.dbfHdr.postalcodeLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.postalcodeLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.postalcodeLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPV_EXTENDED
                    tmp[tmpLen++] = (byte)'\"';
                    // DPV_EXTENDED: with length 2, ' ',' ' becomes an empty column after two
                    // comparisons.
                    for (i = DataLayout.dbfHdr.dpv_extendedLoc + DataLayout.dbfHdr.dpv_extendedLen - 1; i >= DataLayout.dbfHdr.dpv_extendedLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpv_extendedLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpv_extendedLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVTA
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVTA: the block reads no other field, so a blank DPVTA has no effect on how
                    // DPVDN_ and later columns are filled.
                    for (i = DataLayout.dbfHdr.dpvtaLoc + DataLayout.dbfHdr.dpvtaLen - 1; i >= DataLayout.dbfHdr.dpvtaLoc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvtaLoc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvtaLoc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVDN_
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVDN_: with dpvdn_Loc 2000 and dpvdn_Len 3 holding 'D',' ',0, the scan
                    // tests 2002 and 2001, stops at 2000, and copies one byte.
                    for (i = DataLayout.dbfHdr.dpvdn_Loc + DataLayout.dbfHdr.dpvdn_Len - 1; i >= DataLayout.dbfHdr.dpvdn_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvdn_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvdn_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVNS_
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVNS_: a field whose last byte is content is copied whole, all dpvns_Len
                    // bytes, on the first comparison.
                    for (i = DataLayout.dbfHdr.dpvns_Loc + DataLayout.dbfHdr.dpvns_Len - 1; i >= DataLayout.dbfHdr.dpvns_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvns_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvns_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVND_
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVND_: a trailing run such as 0,' ',0 is skipped as one, since each byte in
                    // it is padding.
                    for (i = DataLayout.dbfHdr.dpvnd_Loc + DataLayout.dbfHdr.dpvnd_Len - 1; i >= DataLayout.dbfHdr.dpvnd_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvnd_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvnd_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVX1
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVX1 reads dpvx1_Loc and dpvx1_Len and starts the DPVX1 to DPVX5 run, each
                    // trimmed the same way.
                    for (i = DataLayout.dbfHdr.dpvx1_Loc + DataLayout.dbfHdr.dpvx1_Len - 1; i >= DataLayout.dbfHdr.dpvx1_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvx1_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvx1_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVX2
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVX2: for length 4 with 'X','2',' ',' ', two comparisons skip the spaces,
                    // the third stops at offset 1, and 2 bytes go out.
                    for (i = DataLayout.dbfHdr.dpvx2_Loc + DataLayout.dbfHdr.dpvx2_Len - 1; i >= DataLayout.dbfHdr.dpvx2_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvx2_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvx2_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVX3
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVX3: the branch subtracts dpvx3_Loc from i before the copy, so the count
                    // is the field offset plus one and never more than dpvx3_Len.
                    for (i = DataLayout.dbfHdr.dpvx3_Loc + DataLayout.dbfHdr.dpvx3_Len - 1; i >= DataLayout.dbfHdr.dpvx3_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvx3_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvx3_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVX4
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVX4: an all-zero DPVX4 gives an empty quoted column, and nothing in the
                    // line shows whether the blank came from spaces or zeros.
                    for (i = DataLayout.dbfHdr.dpvx4_Loc + DataLayout.dbfHdr.dpvx4_Len - 1; i >= DataLayout.dbfHdr.dpvx4_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvx4_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvx4_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPVX5
                    tmp[tmpLen++] = (byte)'\"';
                    // DPVX5: ' ','5' of length 2 copies both bytes, keeping the leading space.
                    for (i = DataLayout.dbfHdr.dpvx5_Loc + DataLayout.dbfHdr.dpvx5_Len - 1; i >= DataLayout.dbfHdr.dpvx5_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvx5_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvx5_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPV_01
                    tmp[tmpLen++] = (byte)'\"';
                    // DPV_01 starts the numbered DPV_ columns, read from dpv01_Loc and dpv01_Len
                    // with the same steps.
                    for (i = DataLayout.dbfHdr.dpv01_Loc + DataLayout.dbfHdr.dpv01_Len - 1; i >= DataLayout.dbfHdr.dpv01_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpv01_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpv01_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPV_02
                    tmp[tmpLen++] = (byte)'\"';
                    // DPV_02: with length 1, '2' gives a one-byte column and a zero byte gives an
                    // empty one.
                    for (i = DataLayout.dbfHdr.dpv02_Loc + DataLayout.dbfHdr.dpv02_Len - 1; i >= DataLayout.dbfHdr.dpv02_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpv02_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpv02_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPV_03
                    tmp[tmpLen++] = (byte)'\"';
                    // DPV_03: tmpLen grows by exactly the trimmed length here, so after the loop
                    // it points at where the closing quote goes.
                    for (i = DataLayout.dbfHdr.dpv03_Loc + DataLayout.dbfHdr.dpv03_Len - 1; i >= DataLayout.dbfHdr.dpv03_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpv03_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpv03_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPV_04
                    tmp[tmpLen++] = (byte)'\"';
                    // DPV_04: for dpv04_Loc 2100 and length 3 with '4',' ',' ', the scan reaches
                    // 2100 on its third comparison and copies one byte.
                    for (i = DataLayout.dbfHdr.dpv04_Loc + DataLayout.dbfHdr.dpv04_Len - 1; i >= DataLayout.dbfHdr.dpv04_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpv04_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpv04_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPV_05
                    tmp[tmpLen++] = (byte)'\"';
                    // DPV_05: as in every block, the scan begins at the last byte of the field and
                    // moves toward its first byte.
                    for (i = DataLayout.dbfHdr.dpv05_Loc + DataLayout.dbfHdr.dpv05_Len - 1; i >= DataLayout.dbfHdr.dpv05_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpv05_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpv05_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    //DPV_PO
                    tmp[tmpLen++] = (byte)'\"';
                    // DPV_PO is the last column; like the others it is followed by the separator,
                    // so the line ends with a separator just before the line break.
                    for (i = DataLayout.dbfHdr.dpvpo_Loc + DataLayout.dbfHdr.dpvpo_Len - 1; i >= DataLayout.dbfHdr.dpvpo_Loc; i--)
                    {
                        if (outRec[i] != 0x20 && outRec[i] != 0)
                        {
                            i -= DataLayout.dbfHdr.dpvpo_Loc;
                            Array.Copy(outRec, DataLayout.dbfHdr.dpvpo_Loc, tmp, tmpLen, i + 1); tmpLen += i + 1;
                            break;
                        }
                    }
                    tmp[tmpLen++] = (byte)'\"';
                    tmp[tmpLen++] = (byte)AddrMem.seperatorChar;

                    // A carriage return and line feed end the line. With 153 columns at 3 fixed
                    // bytes each, the line holds 459 bytes of quotes and separators plus these 2,
                    // on top of the trimmed field text.
                    tmp[tmpLen++] = 0x0d;
                    tmp[tmpLen++] = 0x0a;
                    // outRec is replaced by a new array of exactly tmpLen bytes, and through ref
                    // the caller's variable now points at it instead of the original record.
                    outRec = new byte[tmpLen];
                    // Copies only the filled part of tmp and leaves out the unused tail past
                    // tmpLen.
                    Array.Copy(tmp, 0, outRec, 0, tmpLen);
                }
                catch (Exception e)
                {
                    // On any exception the method logs and returns normally, so the call itself
                    // does not show that the line was not built; outRec still holds the original
                    // record. The message adds CAccuTools.CAccuTools.getInputs() for context.
                    log.Debug("updateOutData() " + e.Message + " " + CAccuTools.CAccuTools.getInputs() );
                    // The stack trace goes out as a second debug entry, ending with a carriage
                    // return and line feed in the message text.
                    log.Debug("updateOutData() " + e.StackTrace + "\r\n");
                }
            }
    }
}
