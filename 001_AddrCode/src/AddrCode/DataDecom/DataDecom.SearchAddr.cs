/*
 * Runs a fixed ladder of street-name lookups for one parsed address. Each rung tries a different
 * variant of the working name in CAccuParser.m_rAccuAddrRecord.ppnam: the name as parsed, the
 * prepared alternatives ppnam1, ppnam2 and ppnam4 to ppnam7, direction words spelled out or
 * stripped, suffix or unit text dropped, doubled letters collapsed, or trailing words cut.
 * Candidates generally go to RetrieveSoundxData first. On a true result the candidate is copied
 * into ppnam, GetComData runs, and ppnam is restored from the ppnam8 backup so the next rung
 * starts from the same text. Record fields such as ppre1, psuf1, punit and the drop flags, and the
 * strings in AddrMem.AddrMem.recData, are changed around those calls and then put back from a
 * local four-char buffer or the sholdPreDir and sholdSuffix strings. The loop stops with true as
 * soon as searchingSuiteLink is set after a step, and otherwise returns false through the default
 * case once step 9 has run.
 */
using System;
using System.Linq;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.Matching.AccuABRAddresses;
using AddrCode.Matcher;
using AddrCode.AccuCityStateParse;
using System.Xml.Linq;
using AddrCode.TelreTixTools;
using AddrCode.CAccuTools;
using AddrCode.Parser;
using AddrCode.AddrMem;

namespace AddrCode.DataDecom
{
    public static partial class DataDecom
    {
        /// <summary>
        /// Matches are not returned directly. The method's effect comes from the GetComData calls
        /// and the record fields it changes, and the Matcher.Matcher counters are read between
        /// steps to decide whether some later fallbacks still run. inDataInfo and index are passed
        /// unchanged to every RetrieveSoundxData, GetComData and GetStdSndxData call. bLoop is not
        /// cleared anywhere in the method. The result is therefore true only when the
        /// searchingSuiteLink test after a step breaks the loop, and false when the step counter
        /// runs off the end into the default case.
        /// </summary>
        public static bool SearchAddr(DataLayout.DataLayout.AccuInputData inDataInfo, short index)
        {
            bool bLoop = true;
            // i is the step number and starts at step 0. It is passed as the second argument to
            // every RetrieveSoundxData call and written to searchCnt at the top of steps 0 to 8.
            // Inside a step, a lookup made after i has been incremented therefore carries the next
            // step's number rather than its own.
            short i = 0;
            // Four-char scratch buffer reused across steps. In the direction step it holds the
            // record's two ppre1 chars while ppre1 is blanked. In steps 4, 5 and 7 it holds the
            // four chars of psuf1 or punit while that field is emptied. Saved values are copied
            // back from it to the record and the buffer is then zeroed, so that a later step that
            // restores from it does not put back stale text.
            char[] ppre1 = new char[4];
            // Receives three bytes from a matching defUniqueZipcode entry in step 8 and is then
            // passed by ref to GetStdSndxData. Only the first three of its ten bytes are written
            // here.
            byte[] ppre1_parse = new byte[10];
            // Holds the two ppst1 chars as bytes while step 6 blanks ppst1 around a GetComData
            // call made with dualDir set.
            byte[] post1Parse = new byte[10];
            byte[] ppnum = new byte[9];
            byte[] ppure1 = { 32, 32, 32, 32 };
            byte[] ppure2 = { 32, 32, 32, 32, 32, 32, 32, 32 };
            // A space followed by a NUL. When appended with CharArrayCat it adds one space between
            // two name parts. In step 4, for example, it separates ppnam4 from the secondary
            // number that follows it.
            char[] empty = new char[2] { ' ', '\0' };
            // iLoop is used for forward and backward scans over the 28-char name arrays. jLoop is
            // reset before each use and serves as a loop index, a write position, a word count or
            // a scan position, depending on the step. Neither variable carries a meaningful value
            // from one step to the next.
            int iLoop = 0;
            int jLoop = 0;
            // j counts the spaces seen while step 6 scans a name backwards to cut it down by
            // words.
            int j = 0;

            //Repeat the search by removing pre dir, postdirection, suffix
            CAccuParser.m_rAccuAddrRecord.searchCnt = 0;

            // Each pass runs the step selected by i. A break inside a case leaves only the switch,
            // not this loop, so control still reaches the searchingSuiteLink test at the bottom
            // after each step.
            while (bLoop)
            {
                // Cases normally advance i by one. Step 0 can jump straight to 9. Steps 3 and 4
                // clamp i after their work so that the following step still runs even if a branch
                // advanced i more than once.
                switch (i)
                {
                    // Steps 0 to 8 each write their own number to searchCnt before any lookup.
                    // Step 9 leaves searchCnt unchanged, so after a jump from step 0 it still
                    // reads 0.
                    case 0: //Search with full address
                        //Pass the index value
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        //Copy entire street name from input to work string
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                        // ppnam8 holds the name as it was when the step began. The restore lines
                        // later in the step copy from it, so a candidate swapped into ppnam for
                        // one lookup does not carry into the next step.
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);
                        //For the first time around, retrieve data based on the entire address
                        //If there is a match, then perform standard and secondary data search.
                        //Otherwise, move to he next search
                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam, i, inDataInfo, index) == false)
                        {
                            // A miss on the full name falls through to step 1 by default. Step 9
                            // is chosen instead when streetInfo.PerfectStreetNameIsFound is 1 and
                            // one of two cases applies. The first is a ppnam that starts with RR,
                            // HC, PO B or BUZON. The second is a name whose ppre1 and ppst1 are
                            // both blank and whose streetNameStartWithSingleCharacter is not 1.
                            // Either way steps 1 to 8 are skipped.
                            i = 1;
                            // && binds tighter than ||, so each prefix is a separate alternative:
                            // ppnam starting with RR, or with HC, or with PO B, or with BUZON. The
                            // direct reads reach ppnam[4], which the 28-char name arrays used
                            // throughout this method cover.
                            if (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'R' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'R' || CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'H' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'C' ||
                                CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'P' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'B' ||
                                CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'B' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'U' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'Z' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'N')
                            {
                                if (DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound == 1)
                                    i = 9;
                            }
                            else if ((CAccuParser.m_rAccuAddrRecord.ppre1[0] == ' ' || CAccuParser.m_rAccuAddrRecord.ppre1[0] == 0) && (CAccuParser.m_rAccuAddrRecord.ppst1[0] == ' ' || CAccuParser.m_rAccuAddrRecord.ppst1[0] == 0) && CAccuParser.m_rAccuAddrRecord.streetNameStartWithSingleCharacter != 1)
                            {
                                // Blank here means a space or a NUL in the first char. This method
                                // uses that test throughout for empty fixed-width fields.
                                if (DataLayout.DataLayout.streetInfo.PerfectStreetNameIsFound == 1)
                                    i = 9;
                            }
                        }
                        else if (GetComData(inDataInfo, index))
                        {
                            // A hit on the full name runs GetComData, but its return value does
                            // not change the path. Both outcomes move on to step 1, so the variant
                            // searches still run after a full-name hit.
                            i++;
                        }
                        else
                            i++;
                        // Copies ppnam back from the copy taken at the top of the step. The name
                        // leaves this step as it entered, whatever the calls above did with the
                        // record.
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                        break;

                    // Steps 1, 2, 4, 5, 6 and 8 follow one pattern. The prepared alternative is
                    // skipped when it is empty or equal to ppnam over 28 chars. Otherwise it is
                    // looked up, and on a hit it is swapped into ppnam around GetComData and then
                    // replaced by the ppnam8 backup.
                    case 1: //delete pre direction - move to 2nd byte position 
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        // A non-zero CharArrayComp over 28 chars means ppnam1 and ppnam differ,
                        // and ppnam1[0] != 0 rejects an empty alternative. If either test fails,
                        // the step only advances i.
                        if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam1, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam1[0] != 0)
                        {
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);

                            // Only the alternative is looked up here. ppnam itself is left alone
                            // until RetrieveSoundxData returns true.
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam1, i, inDataInfo, index) == false)
                            {
                                // On a miss, ppnam is restored even though it was not swapped, so
                                // both outcomes leave the step with ppnam equal to the backup.
                                i++;
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                            }
                            else
                            {
                                // use address component with PreDir removed
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam1);

                                // The return value of GetComData is ignored here. The step is
                                // finished whether or not that call succeeded.
                                GetComData(inDataInfo, index);

                                // When CAccuParser.PuertoRico is set and puerto_Rico_Multi_Sndx is
                                // above zero, each stored (cmoffset, cmlength) pair up to that
                                // count is loaded into comOffset and compresslength, and
                                // GetComData runs again for it. Example: with a count of 3 and
                                // pairs (a, b), (c, d), (0, 0), two extra GetComData calls run and
                                // the loop stops at the third pair.
                                if (CAccuParser.PuertoRico)
                                {
                                    if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                    {
                                        for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                        {
                                            // comOffset and compresslength are shared sndxInfo
                                            // fields. They are overwritten with each pair and keep
                                            // the last pair loaded once the loop ends.
                                            DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                            DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                            // A pair that is zero in both fields ends the list
                                            // early, even when the count is larger.
                                            if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                            {
                                                break;
                                            }
                                            GetComData(inDataInfo, index);
                                        }
                                        // The first ten entries of both arrays and the count are
                                        // reset after use, so pairs left from this lookup are not
                                        // replayed after a later one. Array.Clear with a length of
                                        // 10 throws if either array holds fewer than ten elements.
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                        DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                    }
                                }
                                // ppnam is restored and i advanced only after the extra calls, so
                                // all of the work for a ppnam1 hit stays inside step 1.
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                i++;
                            }
                        }
                        else
                            i++;
                        break;

                    case 2: //delete gender /suffix (USPS and CA eLOTs)
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        //Gender /Suffix comparison
                        if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam2, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam2[0] != 0)
                        {
                            // This is the same guard as in step 1, with ppnam2 as the alternative.
                            // The backup is refreshed only when the alternative will actually be
                            // tried.
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);
                            //Retrieve with original address removing type 4 and suffix data
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam2, i, inDataInfo, index) == false)
                            {
                                // On a miss, a ppnam2 ending in S ends the step at once. Otherwise
                                // the last char of a copy is overwritten with S and that spelling
                                // is tried. For ppnam2 "OAKLAND" the retry is "OAKLANS", not
                                // "OAKLANDS". The ppnam2[0] != 0 guard above keeps the last-char
                                // index from being taken on an empty array.
                                if (CAccuParser.m_rAccuAddrRecord.ppnam2[CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam2) - 1] == 'S')
                                {
                                    i++;
                                    // ppnam was not swapped on this path, so no restore is needed
                                    // before the step ends.
                                    break;
                                }
                                else
                                {
                                    // tppnam is the general scratch candidate throughout this
                                    // method. It is cleared before each reuse because CharArrayCat
                                    // appends after any text already present.
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam2);
                                    CAccuParser.m_rAccuAddrRecord.tppnam[CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.tppnam) - 1] = 'S';
                                    // A hit on the S spelling gets the same handling as a hit on
                                    // ppnam2 itself: the swap, GetComData, the PuertoRico
                                    // follow-up calls and the restore.
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        i++;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        // Miss on the S spelling. ppnam is restored from ppnam8
                                        // although only tppnam changed, and the step ends with i
                                        // advanced once.
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        break;
                                    }
                                    else
                                    {
                                        // Hit on the S spelling. tppnam replaces ppnam for
                                        // GetComData and for the PuertoRico follow-up calls, and
                                        // ppnam8 is copied back only after both.
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                        if (CAccuParser.PuertoRico)
                                        {
                                            // The follow-up loop runs over whatever pairs sndxInfo
                                            // holds at this point, then clears them and the count.
                                            if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                            {
                                                for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                                {
                                                    DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                                    DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                                    if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                                    {
                                                        break;
                                                    }
                                                    GetComData(inDataInfo, index);
                                                }
                                                Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                                Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                                DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                            }
                                        }
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        i++;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // Direct hit on ppnam2. The name is swapped in, GetComData and the
                                // PuertoRico follow-up run, and then a second spelling may be
                                // tried as well before the step ends.
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam2);

                                GetComData(inDataInfo, index);
                                if (CAccuParser.PuertoRico)
                                {
                                    // This is the same follow-up over the sndxInfo pairs, here
                                    // after the direct ppnam2 hit and before the optional S
                                    // spelling.
                                    if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                    {
                                        for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                        {
                                            DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                            DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                            if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                            {
                                                break;
                                            }
                                            GetComData(inDataInfo, index);
                                        }
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                        DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                    }
                                }

                                // After a hit, the extra S spelling is tried only for a ppnam2
                                // longer than six chars that does not already end in S.
                                // "RIVERSIDE" (9 chars, ending in E) also tries "RIVERSIDS". "OAK"
                                // (3 chars) and "MEADOWS" (ends in S) skip it.
                                if (CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam2) > 6)
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.ppnam2[CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam2) - 1] != 'S')
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam2);
                                        CAccuParser.m_rAccuAddrRecord.tppnam[CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.tppnam) - 1] = 'S';
                                        // Both outcomes here restore ppnam, advance i once and
                                        // break on their own. The shared restore after this block
                                        // is reached only when the S spelling was not applicable.
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            i++;
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            break;
                                        }
                                        else
                                        {
                                            // A second hit in this step. GetComData runs again,
                                            // now with the S spelling in ppnam, after having
                                            // already run once for ppnam2.
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                            GetComData(inDataInfo, index);
                                            if (CAccuParser.PuertoRico)
                                            {
                                                // Same PuertoRico follow-up, run against the pairs
                                                // present after the S-spelling hit.
                                                if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                                {
                                                    for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                                    {
                                                        DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                                        DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                                        if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                                        {
                                                            break;
                                                        }
                                                        GetComData(inDataInfo, index);
                                                    }
                                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                                    DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                                }
                                            }
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            i++;
                                            break;
                                        }
                                    }
                                }
                                // Reached when the S spelling did not apply. ppnam is restored and
                                // i advanced once.
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                i++;
                            }
                        }
                        else
                            i++;

                        break;

                    // The direction step works on the predirection in ppre1 and on direction words
                    // at the start of ppnam. It blanks ppre1 and sPreDir while spelled-out,
                    // single-letter and stripped forms are looked up, then restores them, so those
                    // lookups run with the direction removed from the record. sholdPreDir is
                    // cleared first so that a value left from an earlier call cannot be restored
                    // here.
                    case 3: //delete direction
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        AddrMem.AddrMem.recData.sholdPreDir = "";
                        // With dirlkp off, only two kinds of name go on to the predirection
                        // handling below: a name starting with a spelled direction word, or a name
                        // with a single-letter ppre1 and a non-digit first char. Any other name
                        // gets the single-letter check in the else branch and then ends the step.
                        if (CAccuParser.m_rAccuAddrRecord.dirlkp == false) //For USPS V5, the Directional parse is turned off. So, there will be data removal
                        {
                            // The four word tests check only the prefix, so names such as
                            // "EASTGATE" or "NORTHRIDGE" qualify as well.
                            if ((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'A' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T') ||
                                (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T') ||
                                (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'N' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'R' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H') ||
                                (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'U' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H') ||
                                ((CAccuParser.m_rAccuAddrRecord.ppre1[0] >= 'A' && CAccuParser.m_rAccuAddrRecord.ppre1[0] <= 'Z') && (CAccuParser.m_rAccuAddrRecord.ppre1[1] == ' ')) && !(char.IsDigit(CAccuParser.m_rAccuAddrRecord.ppnam[0])))
                            {
                                //Pre Dir case
                                CWordId pWord = new CWordId();
                                // Scans down from index 27 for the last non-NUL char and copies
                                // the name up to it into pWord.caInput, setting cLen to that
                                // length. Example: "NORTH AVE" gives cLen 9. An all-NUL ppnam
                                // leaves pWord as constructed.
                                for (iLoop = 27; iLoop >= 0; iLoop--)
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.ppnam[iLoop] != 0)
                                    {
                                        System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam, 0, pWord.caInput, 0, iLoop + 1);
                                        pWord.cLen = (byte)(iLoop + 1);
                                        break;
                                    }
                                }
                                //We cannot remove the PreDir plus the street name that is a suffix word (e.g., NORTH AVE)
                                //WE will keep the original, albeit with a non-suffix PostDir
                                if (!CTelreTixTools.IsSuffixWord(ref pWord))
                                {
                                    // DirectionWithNonSuffixName is set when the whole name is not
                                    // a suffix word, and every exit from this step resets it to 0.
                                    // DirectionOnlyIsInvalid is set in both branches whenever
                                    // psuf1 is non-blank, and step 4 clears it at its start.
                                    CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 1;
                                    if (CAccuParser.m_rAccuAddrRecord.psuf1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.psuf1[0] != 0)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.DirectionOnlyIsInvalid = 1;
                                    }
                                }
                                else if (CAccuParser.m_rAccuAddrRecord.psuf1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.psuf1[0] != 0)
                                {
                                    CAccuParser.m_rAccuAddrRecord.DirectionOnlyIsInvalid = 1;
                                }
                                jLoop = 0;
                            }
                            else
                            {
                                // Handles a single direction letter left at the front of ppnam
                                // with no parsed ppre1, for example "N MAIN". ppre1[0] becomes N,
                                // tppnam becomes "MAIN" (the name from index 2), and that
                                // candidate is looked up. ppre1[0] is set back to a space
                                // afterwards, whether or not the lookup hit.
                                if ((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' ') || (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' ') || (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'N' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' ') || (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' '))
                                    if (CAccuParser.m_rAccuAddrRecord.ppre1[0] == ' ' || CAccuParser.m_rAccuAddrRecord.ppre1[0] == 0)
                                        if (CAccuParser.m_rAccuAddrRecord.ppnam[2] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[2] != 0)
                                        {
                                            //A single letter Pre Dir left in the street name is recognized here
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);

                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = CAccuParser.m_rAccuAddrRecord.ppnam[0];
                                            // CharArraySubCopy takes the chars from index 2 to the
                                            // end of ppnam, which drops the letter and the space
                                            // after it.
                                            CAccuTools.CAccuTools.CharArraySubCopy(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam, 2, CAccuParser.m_rAccuAddrRecord.ppnam.Length - 2);

                                            // A hit swaps tppnam in for GetComData while ppre1[0]
                                            // still holds the letter, then restores ppnam from
                                            // ppnam8 and empties tppnam. A miss leaves ppnam
                                            // untouched.
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);

                                                GetComData(inDataInfo, index);

                                                //Restore the street name
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                            }

                                            // Undoes the temporary ppre1[0] on both outcomes. A
                                            // space is written rather than a NUL, so ppre1 reads
                                            // as blank again.
                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ' ';
                                        }

                                // This branch ends the step here. With dirlkp off, the
                                // predirection handling below is reached only through the
                                // direction-word and single-letter test above.
                                i++;
                                CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 0;
                                break;
                            }
                        }
                        // A parsed predirection is present. Its two chars are saved in the local
                        // buffer, ppre1 and sPreDir are blanked, dropPreDir is set, and the old
                        // sPreDir is parked in sholdPreDir. Each branch below puts these back once
                        // its lookups are done.
                        if (CAccuParser.m_rAccuAddrRecord.ppre1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.ppre1[0] != 0 && CAccuParser.m_rAccuAddrRecord.ppre1[0] != 0)
                        {
                            ppre1[0] = CAccuParser.m_rAccuAddrRecord.ppre1[0];
                            ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppre1[1];

                            CAccuParser.m_rAccuAddrRecord.dropPreDir = true;

                            // Both chars are set to spaces rather than NULs, so the blank tests
                            // later in this method, which accept either, treat ppre1 as empty.
                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ' ';
                            CAccuParser.m_rAccuAddrRecord.ppre1[1] = ' ';

                            AddrMem.AddrMem.recData.sholdPreDir = AddrMem.AddrMem.recData.sPreDir;
                            AddrMem.AddrMem.recData.sPreDir = "";

                            // With preDirPartOfStreetName set, "NO " is put in front of the name
                            // and tried, so "MAIN" gives "NO MAIN". A hit runs GetComData with
                            // that candidate and then restores ppnam. A miss only clears tppnam.
                            if (CAccuParser.m_rAccuAddrRecord.preDirPartOfStreetName == 1)
                            {
                                //Add NO with the same street name
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                CAccuParser.m_rAccuAddrRecord.tppnam[0] = 'N';
                                CAccuParser.m_rAccuAddrRecord.tppnam[1] = 'O';
                                CAccuParser.m_rAccuAddrRecord.tppnam[2] = ' ';
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);

                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                {
                                    // ppnam8 is set from ppnam just before the swap, so the
                                    // restore two lines below puts back the name this step is
                                    // working on.
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);

                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                    GetComData(inDataInfo, index);
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                }
                                else
                                {
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                }
                            }
                            // When no suffix was parsed, the whole name is checked with
                            // IsSuffixWord, and if it qualifies its four-char abbreviation goes
                            // into psuf1. This runs before ppnam3 is built, and psuf1 keeps the
                            // value after the step ends, since nothing here restores it.
                            if (CAccuParser.m_rAccuAddrRecord.psuf1[0] == 0 || CAccuParser.m_rAccuAddrRecord.psuf1[0] == ' ')
                            {
                                //Take the suffix from the street name when none was parsed
                                CWordId pWord = new CWordId();
                                // Same backwards scan as above. 28 - 1 is the last index of the
                                // 28-char name.
                                for (iLoop = 28 - 1; iLoop >= 0; iLoop--)
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.ppnam[iLoop] != 0)
                                    {
                                        System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam, 0, pWord.caInput, 0, iLoop + 1);
                                        pWord.cLen = (byte)(iLoop + 1);
                                        break;
                                    }
                                }
                                //Perl check the standard address
                                if (CTelreTixTools.IsSuffixWord(ref pWord))
                                {
                                    // Exactly four chars of caAbbrev are copied, the fixed width
                                    // that this method uses for every write to psuf1.
                                    System.Array.Copy(pWord.caAbbrev, 0, CAccuParser.m_rAccuAddrRecord.psuf1, 0, 4);
                                }
                            }

                            // ppnam3 becomes the spelled-out form of the saved predirection: E
                            // gives EAST, W gives WEST, N gives NORTH and S gives SOUTH. For
                            // two-letter directions the second word is appended only when
                            // streetNameHasDirection is 0, so NE gives NORTHEAST. Otherwise the
                            // second word may replace the first, under the conditions given at
                            // each case.
                            if (ppre1[0] == 'E')
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'E';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'A';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'S';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                            }
                            else if (ppre1[0] == 'W')
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'W';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'E';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'S';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                            }
                            else if (ppre1[0] == 'N')
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'N';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'O';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'R';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[4] = 'H';

                                // Second letter E: streetNameHasDirection 0 gives NORTHEAST. Any
                                // other value resets ppnam3 to EAST alone.
                                if (ppre1[1] == 'E')
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.streetNameHasDirection == 0)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[5] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[6] = 'A';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[7] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[8] = 'T';
                                    }
                                    else
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'A';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                                    }
                                }
                                else if (ppre1[1] == 'W')
                                {
                                    // Second letter W: streetNameHasDirection 0 gives NORTHWEST.
                                    // Otherwise WEST replaces NORTH only when ppnam_parse_len is 1
                                    // or 4, and with any other length ppnam3 stays NORTH.
                                    if (CAccuParser.m_rAccuAddrRecord.streetNameHasDirection == 0)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[5] = 'W';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[6] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[7] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[8] = 'T';
                                    }
                                    else if (CAccuParser.m_rAccuAddrRecord.ppnam_parse_len == 1 || CAccuParser.m_rAccuAddrRecord.ppnam_parse_len == 4)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'W';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                                    }
                                }
                            }
                            else if (ppre1[0] == 'S')
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'S';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'O';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'U';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                                CAccuParser.m_rAccuAddrRecord.ppnam3[4] = 'H';

                                // S uses the same two outcomes with the conditions placed
                                // differently. SE falls back to EAST only when ppnam_parse_len is
                                // 1 or 4, while SW falls back to WEST whenever
                                // streetNameHasDirection is non-zero.
                                if (ppre1[1] == 'E')
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.streetNameHasDirection == 0)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[5] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[6] = 'A';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[7] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[8] = 'T';
                                    }
                                    else if (CAccuParser.m_rAccuAddrRecord.ppnam_parse_len == 1 || CAccuParser.m_rAccuAddrRecord.ppnam_parse_len == 4)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'A';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                                    }
                                }
                                else if (ppre1[1] == 'W')
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.streetNameHasDirection == 0)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[5] = 'W';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[6] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[7] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[8] = 'T';
                                    }
                                    else
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[0] = 'W';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[1] = 'E';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[2] = 'S';
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[3] = 'T';
                                    }
                                }
                            }
                            // tppnam is built as ppnam3, then a space if dirlkp is set, then the
                            // current ppnam. Example: saved N with ppnam "MAIN" gives ppnam3
                            // "NORTH" and tppnam "NORTH MAIN" with dirlkp on, or "NORTHMAIN" with
                            // it off. A saved letter other than E, W, N or S leaves ppnam3 holding
                            // whatever it held before.
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);

                            // The space from empty is added only when dirlkp is set. With dirlkp
                            // off, the word and the name are joined with no separator.
                            if (CAccuParser.m_rAccuAddrRecord.dirlkp) CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, empty);

                            // The backup is taken here, before any candidate is swapped into
                            // ppnam, and the restores in the rest of this branch copy from it.
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);

                            // tppnam gets the unmodified ppnam appended, while ppnam3 itself keeps
                            // only the direction word for the first lookup.
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);

                            //if pre dir standard and organization address is the same, there is no need 
                            //to query again
                            if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam3, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam3[0] != 0 && CheckStreetName())
                            {
                                // On misses, lookups run in this order: the spelled word alone in
                                // ppnam3, then the word plus the name in tppnam, then the bare
                                // letter, then the word glued to the name, then a form built from
                                // ppnam4. CheckStreetName() must also pass. If it fails, the
                                // letter-only fallback further down is used instead.
                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam3, i, inDataInfo, index) == false)
                                {
                                    // Both the word alone and the word plus name missed. i
                                    // advances once, and the letter forms below run under the next
                                    // step's number.
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        i++;
                                        if (ppre1[0] != 0)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                            // tppnam now holds only the saved direction letter,
                                            // for example "N".
                                            CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[0];
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                // The next candidate glues the spelled word to the
                                                // name with no space, for example "NORTHMAIN".
                                                // Unlike tppnam above, no space is added here even
                                                // when dirlkp is on.
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);

                                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                                {
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                    CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[0];

                                                    // If ppnam4 begins with E or W followed by a space,
                                                    // the candidate is ppnam from index 2 (25 chars).
                                                    // Otherwise it is the saved letter followed by
                                                    // ppnam4. In the E or W case a hit sets ppre1 to the
                                                    // saved letter plus ppnam4[0], giving a two-letter
                                                    // direction such as NE for the GetComData call.
                                                    if ((CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'W') && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ')
                                                    {
                                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                        System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 25);
                                                    }
                                                    else
                                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam4);

                                                    // This is the last lookup in the miss chain. Only a
                                                    // hit here, or on the bare letter, leads to a
                                                    // GetComData call in this branch.
                                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                                    {
                                                        if ((CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'W') && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ')
                                                        {
                                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                                            CAccuParser.m_rAccuAddrRecord.ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppnam4[0];
                                                        }
                                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                        // The matched candidate is copied into ppnam for
                                                        // GetComData, and ppnam8 is copied back straight
                                                        // afterwards.
                                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                        GetComData(inDataInfo, index);

                                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                GetComData(inDataInfo, index);
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            }
                                            // Whatever matched, ppre1, dropPreDir and sPreDir go
                                            // back to their values from before the step, and the
                                            // local buffer is zeroed. A two-letter direction set
                                            // just above for GetComData is overwritten by this
                                            // restore.
                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                            CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                            CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                            AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                            Array.Clear(ppre1, 0, 2);

                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        }
                                        // This exit advances i only once for the whole chain of
                                        // misses.
                                        CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 0;
                                        break;
                                    }
                                    // The word-plus-name candidate hit and is swapped into ppnam
                                    // for GetComData. The letter forms are still tried afterwards.
                                    // Because i is advanced first, their lookups pass the next
                                    // step's number.
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                    GetComData(inDataInfo, index);

                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    i++;
                                    if (ppre1[0] != 0)
                                    {
                                        // tppnam is cut down to the saved letter alone, such as N,
                                        // as the first letter form.
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                        CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[0];
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                            {
                                                // After a second miss, the candidate becomes ppnam
                                                // from index 2 or the letter plus ppnam4, chosen by
                                                // the same E-or-W test as above. After that, ppnam3
                                                // glued to the name is tried as well, whatever that
                                                // lookup returned.
                                                CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[0];
                                                if ((CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'W') && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ')
                                                {
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 25);
                                                }
                                                else
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam4);

                                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                                {
                                                    if ((CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'W') && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ')
                                                    {
                                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppnam4[0];
                                                    }
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                    GetComData(inDataInfo, index);
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                                }
                                                // After the letter forms, the spelled word glued to
                                                // the name, such as "NORTHMAIN", is tried regardless
                                                // of how the letter forms did.
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                                {
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                    GetComData(inDataInfo, index);
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                                }
                                            }
                                            // Closes the letter-miss path by putting ppre1,
                                            // sPreDir and dropPreDir back to their values from
                                            // before the step, zeroing the buffer and restoring
                                            // ppnam.
                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                            CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                            Array.Clear(ppre1, 0, 2);
                                            AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        }
                                        else
                                        {
                                            // The bare letter hit. GetComData runs with it, and
                                            // then tppnam, which still holds the letter, is looked
                                            // up once more. A miss on that lookup moves on to the
                                            // glued word-plus-name candidate.
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                            GetComData(inDataInfo, index);
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                                {
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                    GetComData(inDataInfo, index);
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                                }
                                            }
                                            // Same restore as on the letter-miss path, so both
                                            // letter outcomes leave the record as it was before
                                            // the step.
                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                            CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                            Array.Clear(ppre1, 0, 2);
                                            AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        }
                                        // The buffer is zeroed again after both letter outcomes,
                                        // so a later restore from it in this pass writes NULs.
                                        Array.Clear(ppre1, 0, 2);
                                    }
                                    CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 0;
                                    break;
                                }
                                // The spelled word alone in ppnam3 hit. It is swapped in for
                                // GetComData, and then the word plus name is tried. A miss there
                                // runs the letter forms and the two name checks below, while a hit
                                // continues at the rebuild of ppnam3 further down.
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                GetComData(inDataInfo, index);

                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                {
                                    // The word plus name missed after the word alone hit. i
                                    // advances once here, and the letter forms that follow pass
                                    // the advanced value.
                                    i++;
                                    if (ppre1[0] != 0)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                        CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[0];
                                        // If the letter alone misses on both tries, only the glued
                                        // word-plus-name candidate remains to be tried.
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                                {
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                    GetComData(inDataInfo, index);
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                                }
                                            }
                                            // Restores the fields after the letter misses. The
                                            // restores that follow this if/else repeat the same
                                            // fields, so both letter outcomes reach the name
                                            // checks below in the same state.
                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                            CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                            AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        }
                                        else
                                        {
                                            // The letter alone hit, so GetComData runs with it
                                            // before the glued candidate is considered.
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                            GetComData(inDataInfo, index);
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                                {
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                    GetComData(inDataInfo, index);
                                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                                }
                                            }
                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                            CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                            AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        }
                                        // These restores run for both letter outcomes, so ppre1,
                                        // sPreDir, dropPreDir and ppnam are in a known state
                                        // before the two extra checks that follow.
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        Array.Clear(ppre1, 0, 2);
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);

                                        // If ppnam itself begins with a single direction letter
                                        // and a space, the rest of the name is looked up as well.
                                        // "E MAIN" gives "MAIN".
                                        if ((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' ') || (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' ') || (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'N' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' ') ||
                                            (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == ' '))
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            // Copies 26 chars from index 2 of ppnam8, the
                                            // remainder of a 28-char array.
                                            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam8, 2, CAccuParser.m_rAccuAddrRecord.ppnam, 0, 26);

                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam, i, inDataInfo, index))
                                                GetComData(inDataInfo, index);
                                        }

                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                    //Direction word with the single letter direction following it (e.g., NORTH W ...)
                                    if (((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'A' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[5] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[5] != 0) ||
                                        (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[5] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[5] != 0) ||
                                        (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'N' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'R' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H' && CAccuParser.m_rAccuAddrRecord.ppnam[5] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[6] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[6] != 0) ||
                                        (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'U' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H' && CAccuParser.m_rAccuAddrRecord.ppnam[5] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[6] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[6] != 0)) &&
                                        (CAccuParser.m_rAccuAddrRecord.ppre1[1] == ' ' || CAccuParser.m_rAccuAddrRecord.ppre1[1] == 0))
                                    {
                                        // Applies to a name such as "EAST MAIN" when ppre1[1] is
                                        // blank. ppre1 becomes the parsed letter plus the first
                                        // letter of the word, so a parsed S gives S and E. ppnam
                                        // becomes the text after the word, and ppre1 is put back
                                        // after the lookup.
                                        ppre1[0] = CAccuParser.m_rAccuAddrRecord.ppre1[0];
                                        ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppre1[1];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppnam[0];
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        // ppnam8[4] is H only for NORTH and SOUTH, whose text
                                        // starts at index 6. EAST and WEST have a space at index
                                        // 4, and their text starts at index 5.
                                        if (CAccuParser.m_rAccuAddrRecord.ppnam8[4] == 'H')
                                            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam8, 6, CAccuParser.m_rAccuAddrRecord.ppnam, 0, 22);
                                        else
                                            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam8, 5, CAccuParser.m_rAccuAddrRecord.ppnam, 0, 23);
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam, i, inDataInfo, index))
                                            GetComData(inDataInfo, index);
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        Array.Clear(ppre1, 0, 2);
                                    }
                                    // Ends the step with ppnam restored and
                                    // DirectionWithNonSuffixName cleared, after i was advanced
                                    // once above.
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 0;
                                    break;
                                }
                                // Both the spelled word alone and the word plus name hit. After
                                // GetComData with the word plus name, ppnam3 is rebuilt. With
                                // ppnam4 non-empty it becomes the letter followed by ppnam4.
                                // Otherwise the current ppnam is appended to the word, so NORTH
                                // with MAIN becomes "NORTHMAIN".
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                GetComData(inDataInfo, index);
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);

                                // CharArrayLen of ppnam4 decides which rebuild is used. An empty
                                // ppnam4 leaves the spelled word in place as the prefix.
                                if (CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam4) > 0)
                                {
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                    CAccuParser.m_rAccuAddrRecord.ppnam3[0] = ppre1[0];
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam3, CAccuParser.m_rAccuAddrRecord.ppnam4);
                                }
                                else
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam3, CAccuParser.m_rAccuAddrRecord.ppnam);

                                // A miss on the rebuilt ppnam3 cuts it down to the letter and
                                // tries tppnam, which still holds the word plus name. If that
                                // misses too, the letter glued to the name, such as "NMAIN", is
                                // tried. If it hits, the letter alone in ppnam3 is tried instead.
                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam3, i, inDataInfo, index) == false)
                                {
                                    i++;
                                    if (ppre1[0] != 0)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam3);
                                        CAccuParser.m_rAccuAddrRecord.ppnam3[0] = ppre1[0];
                                        // tppnam still holds the word-plus-name text from above at
                                        // this point. Only ppnam3 was changed to the letter.
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                GetComData(inDataInfo, index);
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            }
                                        }
                                        else if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam3, i, inDataInfo, index) == true)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                            GetComData(inDataInfo, index);
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        }
                                        // Restores the predirection fields and zeroes the buffer
                                        // before this exit, which advances i once.
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        Array.Clear(ppre1, 0, 2);
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                    CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 0;
                                    break;
                                }
                                // The rebuilt ppnam3 hit. dropPreDir is cleared only for this
                                // GetComData call and set again afterwards, so the call runs with
                                // the predirection counted as kept while the rest of the step
                                // still treats it as dropped.
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                GetComData(inDataInfo, index);
                                CAccuParser.m_rAccuAddrRecord.dropPreDir = true;
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                i++;
                                // The letter candidate uses the second saved letter when there is
                                // one. Saved NE tries E, and saved N tries N.
                                if (ppre1[0] != 0)
                                {
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    if (ppre1[1] != ' ' && ppre1[1] != 0)
                                        CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[1];
                                    else
                                        CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[0];
                                    // As on the other letter paths, a miss leads to the letter
                                    // glued to the name, followed by a full restore of the
                                    // predirection fields.
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                GetComData(inDataInfo, index);
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            }
                                        }
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                    else
                                    {
                                        // On a letter hit with a two-letter saved direction, only
                                        // ppre1[0] is put back before GetComData. The call sees
                                        // the first letter while ppre1[1] stays a space.
                                        if (ppre1[1] != ' ' && ppre1[1] != 0)
                                        {
                                            CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        }
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                GetComData(inDataInfo, index);
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            }
                                        }
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                    // A final guarded restore that also zeroes the buffer. The
                                    // ppnam4 handling below reads ppre1 from this buffer.
                                    if (ppre1[0] != 0 && ppre1[0] != ' ')
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        Array.Clear(ppre1, 0, 2);
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                }
                                // When ppnam4 starts with a single direction letter and a space,
                                // ppre1[1] takes that letter and the rest of ppnam4 from index 2
                                // is tried. On a hit dropPreDir is cleared only around GetComData.
                                // ppre1 is then set from the local buffer on both outcomes.
                                if ((CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'N' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'W' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'S') && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ')
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppnam4[0];
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    // Copies the 26 chars from index 2 to the end of ppnam4,
                                    // dropping the letter and its space.
                                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam4, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 26);
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    }
                                    else
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        GetComData(inDataInfo, index);
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = true;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    }
                                }
                            }
                            else
                            {
                                // Reached when ppnam3 equals ppnam, when ppnam3 is empty, or when
                                // CheckStreetName() fails. Only the letter forms run: first the
                                // letter alone, then the spelled word glued to the name. The saved
                                // direction is restored afterwards.
                                if (ppre1[0] != 0)
                                {
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    CAccuParser.m_rAccuAddrRecord.tppnam[0] = ppre1[0];
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                GetComData(inDataInfo, index);
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            }
                                        }
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                    else
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                GetComData(inDataInfo, index);
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                            }
                                        }
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                    if (ppre1[0] != 0 && ppre1[0] != ' ')
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        Array.Clear(ppre1, 0, 2);
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    }
                                }
                                // If dropPreDir is still set at this point, sPreDir is put back
                                // from sholdPreDir. This covers the case where no letter was saved
                                // and the restores above did not run.
                                if (CAccuParser.m_rAccuAddrRecord.dropPreDir)
                                {
                                    AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                }
                                // This path advances i once before the ppnam4 check, so that
                                // lookup passes the next step's number.
                                i++;
                                // This is the same ppnam4 direction-letter handling as in the
                                // branch above, run here after the letter-only fallback.
                                if ((CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'N' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'W' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'S') && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ')
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppnam4[0];
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam4, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 26);
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    }
                                    else
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        GetComData(inDataInfo, index);
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = true;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    }
                                }
                            }
                        }
                        else
                        {
                            //Street name starting with a full direction word
                            if ((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'A' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T') ||
                                (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'E' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T') ||
                                (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'N' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'R' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H') ||
                                (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'S' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'U' && CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H'))
                            {
                                // With no parsed predirection but a name that begins with a
                                // direction word, the word's first letter is used as the
                                // predirection. ppre1 becomes that letter and a space, sPreDir
                                // becomes the same single letter, and dropPreDir is set. The
                                // previous ppre1 and sPreDir are parked in the local buffer and in
                                // sholdPreDir.
                                ppre1[0] = CAccuParser.m_rAccuAddrRecord.ppre1[0];
                                ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppre1[1];
                                AddrMem.AddrMem.recData.sholdPreDir = AddrMem.AddrMem.recData.sPreDir;
                                CAccuParser.m_rAccuAddrRecord.ppre1[0] = CAccuParser.m_rAccuAddrRecord.ppnam[0];
                                CAccuParser.m_rAccuAddrRecord.ppre1[1] = ' ';
                                // Turns ppnam[0] into a one-char ASCII string. GetBytes with index
                                // 0 and count 1 reads only that char.
                                AddrMem.AddrMem.recData.sPreDir = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(CAccuParser.m_rAccuAddrRecord.ppnam, 0, 1), 0, 1);
                                CAccuParser.m_rAccuAddrRecord.dropPreDir = true;

                                // ppnam3 becomes the text after the direction word. EAST and WEST
                                // are cut at index 5 when a space follows the word and at 4 when
                                // none does. NORTH and SOUTH are cut at 6 or 5. "EAST MAIN" gives
                                // "MAIN", "EASTGATE" gives "GATE" and "NORTHRIDGE" gives "RIDGE".
                                if (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W')
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.ppnam[4] != ' ')
                                        CAccuTools.CAccuTools.CharArraySubCopy(CAccuParser.m_rAccuAddrRecord.ppnam3, CAccuParser.m_rAccuAddrRecord.ppnam, 4, CAccuParser.m_rAccuAddrRecord.ppnam.Length - 4);
                                    else
                                        CAccuTools.CAccuTools.CharArraySubCopy(CAccuParser.m_rAccuAddrRecord.ppnam3, CAccuParser.m_rAccuAddrRecord.ppnam, 5, CAccuParser.m_rAccuAddrRecord.ppnam.Length - 5);
                                }
                                else
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.ppnam[5] != ' ')
                                        CAccuTools.CAccuTools.CharArraySubCopy(CAccuParser.m_rAccuAddrRecord.ppnam3, CAccuParser.m_rAccuAddrRecord.ppnam, 5, CAccuParser.m_rAccuAddrRecord.ppnam.Length - 5);
                                    else
                                        CAccuTools.CAccuTools.CharArraySubCopy(CAccuParser.m_rAccuAddrRecord.ppnam3, CAccuParser.m_rAccuAddrRecord.ppnam, 6, CAccuParser.m_rAccuAddrRecord.ppnam.Length - 6);
                                }

                                // The stripped name is looked up only if it differs from ppnam, is
                                // non-empty and passes CheckStreetName(). On a miss, ppre1,
                                // sPreDir, dropPreDir, DirectionWithNonSuffixName and ppnam are
                                // put back, and the step ends with i advanced once.
                                if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam3, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam3[0] != 0 && CheckStreetName())
                                {
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam3, i, inDataInfo, index) == false)
                                    {
                                        i++;
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                        Array.Clear(ppre1, 0, 2);
                                        if (CAccuParser.m_rAccuAddrRecord.dropPreDir)
                                            AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 0;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        break;
                                    }
                                    // On a hit, GetComData runs with the stripped name in ppnam
                                    // and the word's letter in ppre1. The original ppre1, sPreDir
                                    // and dropPreDir are then restored.
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam3);
                                    GetComData(inDataInfo, index);
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                    CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    Array.Clear(ppre1, 0, 2);
                                    AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                    CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                    i++;
                                }
                                else
                                {
                                    // The stripped name was not usable, so only the restores run
                                    // before i advances.
                                    CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                    CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    if (CAccuParser.m_rAccuAddrRecord.dropPreDir)
                                        AddrMem.AddrMem.recData.sPreDir = AddrMem.AddrMem.recData.sholdPreDir;
                                    Array.Clear(ppre1, 0, 2);
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    i++;
                                }
                                // This ppnam4 direction-letter check runs after both outcomes
                                // above, with ppre1 taken from the buffer that was just zeroed.
                                if ((CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'N' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'W' || CAccuParser.m_rAccuAddrRecord.ppnam4[0] == 'S') && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ')
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppnam4[0];
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam4, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 26);
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    }
                                    else
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = false;
                                        GetComData(inDataInfo, index);
                                        CAccuParser.m_rAccuAddrRecord.dropPreDir = true;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                        CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    }
                                }
                            }
                            else
                                i++;
                        }

                        // Cleared on this fall-through exit, just as it is on the early exits of
                        // this step.
                        CAccuParser.m_rAccuAddrRecord.DirectionWithNonSuffixName = 0;

                        // Clamps i to 4 so that step 4 comes next even if a branch above advanced
                        // i more than once.
                        if (i > 4)
                            i = 4;

                        break;

                    case 4://Retry in case PreDir is also part of Street name deleting Suffix with /Middle type
                        // DirectionOnlyIsInvalid, which may have been set by the direction step,
                        // is cleared before the suffix and unit searches.
                        if (CAccuParser.m_rAccuAddrRecord.DirectionOnlyIsInvalid == 1)
                            CAccuParser.m_rAccuAddrRecord.DirectionOnlyIsInvalid = 0;

                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        // ppnam4 is the alternative for this step, with the usual empty-or-equal
                        // guard. When ppType4[0] is S, psuf1 is saved in the buffer and emptied.
                        // When it is U, punit is saved and emptied further down, after its own
                        // lookups.
                        if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam4, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam4[0] != 0)
                        {
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam4);
                            CAccuParser.m_rAccuAddrRecord.streetNameHasSuffix = 1;

                            if (CAccuParser.m_rAccuAddrRecord.ppType4[0] == 'S')
                            {
                                // CharArrayCopy is given the destination first. The restore later
                                // in this step copies the buffer back with the arguments reversed.
                                // The four NUL writes then empty psuf1, and dropSuffix stays set
                                // until the restore.
                                CAccuTools.CAccuTools.CharArrayCopy(ppre1, CAccuParser.m_rAccuAddrRecord.psuf1);
                                CAccuParser.m_rAccuAddrRecord.psuf1[0] = '\0';
                                CAccuParser.m_rAccuAddrRecord.psuf1[1] = '\0';
                                CAccuParser.m_rAccuAddrRecord.psuf1[2] = '\0';
                                CAccuParser.m_rAccuAddrRecord.psuf1[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropSuffix = true;
                                // sholdSuffix is emptied when the suffix is saved. The later
                                // restore of sSuffix runs only when sholdSuffix is non-empty.
                                AddrMem.AddrMem.recData.sholdSuffix = "";
                            }
                            // For U the alternative is tried at once. If that misses and the name
                            // started with a single character, that character may become a
                            // secondary number, and the alternative is retried without its first
                            // two chars.
                            if (CAccuParser.m_rAccuAddrRecord.ppType4[0] == 'U')
                            {
                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                {
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                    GetComData(inDataInfo, index);
                                }
                                else if (CAccuParser.m_rAccuAddrRecord.streetNameStartWithSingleCharacter == 1)
                                {
                                    //Secondary address moved to Street Name Line (e.g., E #14 850)
                                    if (CAccuParser.m_rAccuAddrRecord.psnumAlen == 0)
                                    {
                                        //Directionals can be accepted. So, go ahead and parse.
                                        if ((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W') && (CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'N' || CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'S'))
                                        {
                                            jLoop = 0;
                                        }
                                        else
                                        {
                                            //No secondary number without unit. Add it.
                                            CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID = 1;
                                            // Unless the name starts with E or W and
                                            // ppre1_parse[0] is N or S, the first char of the
                                            // saved name becomes a one-char psnumA and
                                            // secondaryNumberWithoutUnitID is set.
                                            CAccuParser.m_rAccuAddrRecord.psnumA[0] = (byte)CAccuParser.m_rAccuAddrRecord.ppnam8[0];
                                            CAccuParser.m_rAccuAddrRecord.psnumAlen = 1;
                                        }
                                    }

                                    // Array.Copy within one array handles the overlap. It shifts
                                    // tppnam left by two so that a leading letter and its space
                                    // are dropped: "E 850" becomes "850". Indexes 26 and 27 keep
                                    // their old values.
                                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.tppnam, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 26);
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                    }
                                }
                                // punit is saved and emptied only after the U lookups above, so
                                // those lookups ran with punit still in place.
                                CAccuTools.CAccuTools.CharArrayCopy(ppre1, CAccuParser.m_rAccuAddrRecord.punit);
                                CAccuParser.m_rAccuAddrRecord.punit[0] = '\0';
                                CAccuParser.m_rAccuAddrRecord.punit[1] = '\0';
                                CAccuParser.m_rAccuAddrRecord.punit[2] = '\0';
                                CAccuParser.m_rAccuAddrRecord.punit[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropUnit = true;
                                // When psnumA is non-blank, the candidate becomes ppnam4, a space
                                // and the ASCII chars of the whole psnumA array. "MAIN" with
                                // psnumA "14" gives "MAIN 14". GetChars decodes every byte, so
                                // trailing zero bytes become NUL chars.
                                if (CAccuParser.m_rAccuAddrRecord.psnumA[0] != 32 && CAccuParser.m_rAccuAddrRecord.psnumA[0] != 0)
                                {
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam4);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, empty);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, Encoding.ASCII.GetChars(CAccuParser.m_rAccuAddrRecord.psnumA));
                                }
                            }
                            // This is the main lookup of the step, on ppnam4 or the candidate just
                            // built. On a miss a series of further candidates is tried, each
                            // leading to GetComData on a hit, and the step then ends.
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                            {
                                //Handle Secondary direction with Street Name i.e., E 1201 
                                if (CAccuParser.m_rAccuAddrRecord.streetNameStartWithSingleCharacter == 1)
                                {
                                    //Secondary address moved to Street Name Line (e.g., E #14 850)
                                    if (CAccuParser.m_rAccuAddrRecord.psnumAlen == 0)
                                    {
                                        //Directionals can be accepted. So, go ahead and parse.
                                        if ((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' || CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W') && (CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'N' || CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'S'))
                                        {
                                            jLoop = 0;
                                        }
                                        else
                                        {
                                            //No secondary number without unit. Add it.
                                            CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID = 1;
                                            if (CAccuParser.m_rAccuAddrRecord.streetNameStartWithSingleCharacter == 1)
                                                CAccuParser.m_rAccuAddrRecord.psnumA[0] = (byte)CAccuParser.m_rAccuAddrRecord.ppnam2[0];
                                            else
                                                CAccuParser.m_rAccuAddrRecord.psnumA[0] = (byte)CAccuParser.m_rAccuAddrRecord.ppnam8[0];
                                            CAccuParser.m_rAccuAddrRecord.psnumAlen = 1;
                                        }
                                    }
                                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.tppnam, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 26);

                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);

                                        GetComData(inDataInfo, index);
                                    }
                                }
                                // Applies when the four chars saved in the buffer differ from the
                                // start of ppnam4 but share its first char. The candidate is the
                                // current ppnam followed directly by the buffer text, with no
                                // space between. When IsSuffixWord accepts that text, its standard
                                // form is used instead of the raw text.
                                if ((CAccuTools.CAccuTools.CharArrayComp(ppre1, 0, CAccuParser.m_rAccuAddrRecord.ppnam4, 0, 4) != 0) && (ppre1[0] == CAccuParser.m_rAccuAddrRecord.ppnam4[0]))
                                {
                                    //There is no direction or it is same. Handling only different Postdirection
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);

                                    //Check the Suffix Word
                                    CWordId pWord = new CWordId();
                                    // cLen becomes the number of chars before the first NUL in
                                    // caInput, scanning at most 28. If no NUL is found, cLen keeps
                                    // its initial value.
                                    CAccuTools.CAccuTools.CharArrayCat(pWord.caInput, ppre1);
                                    for (jLoop = 0; jLoop < 28; jLoop++)
                                    {
                                        if (pWord.caInput[jLoop] == 0)
                                        {
                                            pWord.cLen = (byte)jLoop;
                                            break;
                                        }
                                    }
                                    // The standard form replaces the raw saved text only when
                                    // IsSuffixWord accepts it. Otherwise the buffer text is
                                    // appended unchanged.
                                    if (CTelreTixTools.IsSuffixWord(ref pWord))
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, pWord.caStandard);
                                    else
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, ppre1);

                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                    }
                                    else
                                    {
                                        //If the character before post dir is a letter (e.g., '14M W')
                                        if (char.IsLetter(CAccuParser.m_rAccuAddrRecord.ppnam4[0]) && CAccuParser.m_rAccuAddrRecord.ppnam4[1] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam4[2] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam4[2] != 0)
                                        {
                                            // Copies the 26 chars from index 2 of ppnam4, dropping
                                            // the leading letter and its space.
                                            System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam4, 2, CAccuParser.m_rAccuAddrRecord.tppnam, 0, 26);
                                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                            {
                                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                                GetComData(inDataInfo, index);
                                            }
                                        }
                                    }
                                }
                                //Non-supported cases of combination
                                else if (char.IsLetter(CAccuParser.m_rAccuAddrRecord.tppnam[0]) && char.IsLetter(CAccuParser.m_rAccuAddrRecord.tppnam[1]) && CAccuParser.m_rAccuAddrRecord.tppnam[2] == ' ' && char.IsLetter(CAccuParser.m_rAccuAddrRecord.tppnam[3]))
                                {
                                    // Removes the space from a two-letters, space, letter pattern
                                    // by shifting indexes 3 to 27 down by one: "AB CDE" becomes
                                    // "ABCDE". Index 27 keeps its old value.
                                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.tppnam, 3, CAccuParser.m_rAccuAddrRecord.tppnam, 2, 25);
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                    }
                                }
                                // With a single-character start, ppnam2, a space and a direction
                                // are tried. The direction is ppst1 when postDirectionBeforeSuffix
                                // is 1, and the buffer text otherwise.
                                if (CAccuParser.m_rAccuAddrRecord.streetNameStartWithSingleCharacter == 1)
                                {
                                    //Secondary address moved to Street Name Line (e.g., E #14 Street Rd NW)
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam2);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, empty);
                                    if (CAccuParser.m_rAccuAddrRecord.postDirectionBeforeSuffix == 1)
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppst1);
                                    else
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, ppre1);
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                    }
                                }
                                // This candidate is tried only while
                                // Matcher.Matcher.GetMatchCount() is still 0. It is the original
                                // name from ppnam8, a space and ppst1.
                                if (CAccuParser.m_rAccuAddrRecord.postDirectionBeforeSuffix == 1 && Matcher.Matcher.GetMatchCount() == 0)
                                {
                                    //Handle STREET ROAD SW
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, empty);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppst1);
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                        GetComData(inDataInfo, index);
                                    }
                                }
                                // After the miss-path lookups, i advances and the saved suffix or
                                // unit is copied back from the buffer, which is then zeroed.
                                i++;

                                if (CAccuParser.m_rAccuAddrRecord.ppType4[0] == 'S')
                                {
                                    // Restores psuf1 and clears dropSuffix. sSuffix is taken from
                                    // sholdSuffix only when sholdSuffix is non-empty.
                                    CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.psuf1, ppre1);
                                    ppre1[0] = '\0';
                                    ppre1[1] = '\0';
                                    ppre1[2] = '\0';
                                    ppre1[3] = '\0';
                                    CAccuParser.m_rAccuAddrRecord.dropSuffix = false;

                                    if (AddrMem.AddrMem.recData.sholdSuffix != "")
                                        AddrMem.AddrMem.recData.sSuffix = AddrMem.AddrMem.recData.sholdSuffix;
                                }
                                if (CAccuParser.m_rAccuAddrRecord.ppType4[0] == 'U')
                                {
                                    CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.punit, ppre1);
                                    ppre1[0] = '\0';
                                    ppre1[1] = '\0';
                                    ppre1[2] = '\0';
                                    ppre1[3] = '\0';
                                    CAccuParser.m_rAccuAddrRecord.dropUnit = false;
                                }
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                break;
                            }

                            // On a hit the candidate is swapped into ppnam. It stays there through
                            // the PuertoRico follow-up calls and the postdirection retry below,
                            // and ppnam is restored only after those.
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                            GetComData(inDataInfo, index);

                            if (CAccuParser.PuertoRico)
                            {
                                if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                {
                                    for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                    {
                                        DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                        DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                        if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                        {
                                            break;
                                        }
                                        GetComData(inDataInfo, index);
                                    }
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                    DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                }
                            }
                            // If no perfect address was found and ppst1 is a single letter, a
                            // space and the spelled direction are appended to the candidate in
                            // ppnam. "MAIN" with ppst1 N gives "MAIN NORTH". A letter other than
                            // E, W, N or S appends only the space, since tppnam stays empty.
                            if (CAccuParser.m_rAccuAddrRecord.perfectAddressFound == 0 && CAccuParser.m_rAccuAddrRecord.ppst1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.ppst1[0] != 0 &&
                                (CAccuParser.m_rAccuAddrRecord.ppst1[1] == ' ' || CAccuParser.m_rAccuAddrRecord.ppst1[1] == 0))
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                if (CAccuParser.m_rAccuAddrRecord.ppst1[0] == 'E')
                                {
                                    CAccuParser.m_rAccuAddrRecord.tppnam[0] = 'E';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[1] = 'A';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[2] = 'S';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[3] = 'T';
                                }
                                else if (CAccuParser.m_rAccuAddrRecord.ppst1[0] == 'W')
                                {
                                    CAccuParser.m_rAccuAddrRecord.tppnam[0] = 'W';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[1] = 'E';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[2] = 'S';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[3] = 'T';
                                }
                                else if (CAccuParser.m_rAccuAddrRecord.ppst1[0] == 'N')
                                {
                                    CAccuParser.m_rAccuAddrRecord.tppnam[0] = 'N';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[1] = 'O';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[2] = 'R';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[3] = 'T';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[4] = 'H';
                                }
                                else if (CAccuParser.m_rAccuAddrRecord.ppst1[0] == 'S')
                                {
                                    CAccuParser.m_rAccuAddrRecord.tppnam[0] = 'S';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[1] = 'O';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[2] = 'U';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[3] = 'T';
                                    CAccuParser.m_rAccuAddrRecord.tppnam[4] = 'H';
                                }
                                // This appends to ppnam directly, which still holds the candidate
                                // from the hit above rather than the original name.
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, empty);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam, i, inDataInfo, index))
                                    GetComData(inDataInfo, index);
                            }

                            // The restore from ppnam8 and the i advance happen only after every
                            // follow-up on the hit path.
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                            i++;

                            // Restores the suffix or unit as on the miss path. For U, punit is
                            // copied back only when secondaryDatainStreetName is 0, but the buffer
                            // is zeroed and dropUnit cleared either way.
                            if (CAccuParser.m_rAccuAddrRecord.ppType4[0] == 'S')
                            {
                                CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.psuf1, ppre1);
                                ppre1[0] = '\0';
                                ppre1[1] = '\0';
                                ppre1[2] = '\0';
                                ppre1[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropSuffix = false;
                                if (AddrMem.AddrMem.recData.sholdSuffix != "")
                                    AddrMem.AddrMem.recData.sSuffix = AddrMem.AddrMem.recData.sholdSuffix;
                            }
                            if (CAccuParser.m_rAccuAddrRecord.ppType4[0] == 'U')
                            {
                                if (CAccuParser.m_rAccuAddrRecord.secondaryDatainStreetName == 0)
                                    CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.punit, ppre1);

                                ppre1[0] = '\0';
                                ppre1[1] = '\0';
                                ppre1[2] = '\0';
                                ppre1[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropUnit = false;
                            }
                        }
                        /////////////////////////////////////////////////////////////////////
                        //Deleting Suffix with /Middle type
                        /////////////////////////////////////////////////////////////////////

                        if (CAccuParser.m_rAccuAddrRecord.SuffixNameWithSingleChar == true && !CAccuParser.PuertoRico)
                        {
                            // Runs whether or not the ppnam4 block above ran, except when
                            // PuertoRico is set. tppnam becomes the single char after a space when
                            // that char ends the name. For ppnam "MAIN A", the space at index 4
                            // has a NUL at index 6, so tppnam is "A".
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);

                            for (jLoop = 0; jLoop < 28; jLoop++)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.ppnam[jLoop] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[jLoop + 2] == 0)
                                {
                                    CAccuParser.m_rAccuAddrRecord.tppnam[0] = CAccuParser.m_rAccuAddrRecord.ppnam[jLoop + 1];
                                    break;
                                }
                            }
                            // psuf1 takes the abbreviation of the first word in m_WordList1 whose
                            // wType is 3. With no such word, psuf1 keeps its current value.
                            foreach (CWordId pWord in CAccuParser.m_WordList1)
                            {
                                if (pWord.wType == 3)
                                {
                                    CAccuParser.m_rAccuAddrRecord.psuf1[0] = pWord.caAbbrev[0];
                                    CAccuParser.m_rAccuAddrRecord.psuf1[1] = pWord.caAbbrev[1];
                                    CAccuParser.m_rAccuAddrRecord.psuf1[2] = pWord.caAbbrev[2];
                                    CAccuParser.m_rAccuAddrRecord.psuf1[3] = pWord.caAbbrev[3];
                                    break;
                                }
                            }

                            // A miss advances i, empties psuf1 and leaves the step. On a hit,
                            // GetComData runs with the one-char name, with
                            // SuffixNameWithSingleChar false and suffixSwitchWithSingleChar true.
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                            {
                                i++;
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.psuf1);
                                if (i > 5)
                                    i = 5;
                                break;
                            }

                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                            // The two flags are flipped only for the GetComData call and set back
                            // right after it. psuf1 is emptied afterwards rather than restored.
                            CAccuParser.m_rAccuAddrRecord.SuffixNameWithSingleChar = false;
                            CAccuParser.m_rAccuAddrRecord.suffixSwitchWithSingleChar = true;
                            GetComData(inDataInfo, index);

                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.psuf1);
                            CAccuParser.m_rAccuAddrRecord.SuffixNameWithSingleChar = true;
                            CAccuParser.m_rAccuAddrRecord.suffixSwitchWithSingleChar = false;
                            i++;
                        }
                        else
                            i++;
                        // Step 4 can advance i twice, once in the ppnam4 block and once in the
                        // single-char block. Starting from 4, i reaches 6 and is set back to 5
                        // here, so step 5 is not skipped.
                        if (i > 5)
                            i = 5;
                        break;

                    case 5: //Search the original with the Middle type and Type5 removed
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        // When streetNameHasExtraChars is 1, a copy of ppnam with doubled letters
                        // collapsed is tried first. Of each pair of equal neighbours one char is
                        // kept and the next skipped. "ROOSEVELT" becomes "ROSEVELT", "MILL"
                        // becomes "MIL", and "MILLL" becomes "MILL" because only pairs are
                        // collapsed.
                        if (CAccuParser.m_rAccuAddrRecord.streetNameHasExtraChars == 1)
                        {
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                            jLoop = 0;
                            for (iLoop = 0; iLoop < CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam); iLoop++)
                            {
                                // iLoop + 1 < 28 keeps the look-ahead inside the 28-char array
                                // when the name fills it.
                                if (iLoop + 1 < 28 && CAccuParser.m_rAccuAddrRecord.ppnam[iLoop] == CAccuParser.m_rAccuAddrRecord.ppnam[iLoop + 1])
                                {
                                    CAccuParser.m_rAccuAddrRecord.tppnam[jLoop++] = CAccuParser.m_rAccuAddrRecord.ppnam[iLoop];
                                    iLoop++;
                                }
                                else
                                    CAccuParser.m_rAccuAddrRecord.tppnam[jLoop++] = CAccuParser.m_rAccuAddrRecord.ppnam[iLoop];
                            }
                            // A hit swaps the collapsed name in for one GetComData call and
                            // restores the original straight afterwards.
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                GetComData(inDataInfo, index);
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                            }
                        }
                        // The backup is taken after the collapsed-letter attempt has restored
                        // ppnam, so the restores in the rest of this step return to the name
                        // without collapsing.
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);
                        if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam5, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam5[0] != 0)
                        {
                            // ppType5 decides which field is emptied during the ppnam5 lookup, as
                            // ppType4 does in step 4. S saves and clears psuf1 and sets
                            // dropSuffix. U saves and clears punit and sets dropUnit.
                            if (CAccuParser.m_rAccuAddrRecord.ppType5[0] == 'S')
                            {
                                CAccuTools.CAccuTools.CharArrayCopy(ppre1, CAccuParser.m_rAccuAddrRecord.psuf1);
                                CAccuParser.m_rAccuAddrRecord.psuf1[0] = '\0';
                                CAccuParser.m_rAccuAddrRecord.psuf1[1] = '\0';
                                CAccuParser.m_rAccuAddrRecord.psuf1[2] = '\0';
                                CAccuParser.m_rAccuAddrRecord.psuf1[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropSuffix = true;
                            }
                            if (CAccuParser.m_rAccuAddrRecord.ppType5[0] == 'U')
                            {
                                CAccuTools.CAccuTools.CharArrayCopy(ppre1, CAccuParser.m_rAccuAddrRecord.punit);
                                CAccuParser.m_rAccuAddrRecord.punit[0] = '\0';
                                CAccuParser.m_rAccuAddrRecord.punit[1] = '\0';
                                CAccuParser.m_rAccuAddrRecord.punit[2] = '\0';
                                CAccuParser.m_rAccuAddrRecord.punit[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropUnit = true;
                            }
                            // On a miss, the saved field is copied back and the step ends. On a
                            // hit, GetComData runs with ppnam5 and the same restore follows.
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam5, i, inDataInfo, index) == false)
                            {
                                i++;
                                if (CAccuParser.m_rAccuAddrRecord.ppType5[0] == 'S')
                                {
                                    CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.psuf1, ppre1);
                                    ppre1[0] = '\0';
                                    ppre1[1] = '\0';
                                    ppre1[2] = '\0';
                                    ppre1[3] = '\0';
                                    CAccuParser.m_rAccuAddrRecord.dropSuffix = false;
                                }
                                if (CAccuParser.m_rAccuAddrRecord.ppType5[0] == 'U')
                                {
                                    CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.punit, ppre1);
                                    ppre1[0] = '\0';
                                    ppre1[1] = '\0';
                                    ppre1[2] = '\0';
                                    ppre1[3] = '\0';
                                    CAccuParser.m_rAccuAddrRecord.dropUnit = false;
                                }
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                break;
                            }

                            // The backup is refreshed just before the swap. ppnam has not changed
                            // since the copy above, so it holds the same text.
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam5);
                            GetComData(inDataInfo, index);

                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                            i++;
                            if (CAccuParser.m_rAccuAddrRecord.ppType5[0] == 'S')
                            {
                                CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.psuf1, ppre1);
                                ppre1[0] = '\0';
                                ppre1[1] = '\0';
                                ppre1[2] = '\0';
                                ppre1[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropSuffix = false;
                            }
                            if (CAccuParser.m_rAccuAddrRecord.ppType5[0] == 'U')
                            {
                                CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.punit, ppre1);
                                ppre1[0] = '\0';
                                ppre1[1] = '\0';
                                ppre1[2] = '\0';
                                ppre1[3] = '\0';
                                CAccuParser.m_rAccuAddrRecord.dropUnit = false;
                            }
                        }
                        else
                            i++;
                        // Both outcomes end with ppnam restored from ppnam8.
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                        break;

                    case 6: //Single and double direction - with on the first char and with two
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        // The backup taken here is the copy that every exit of step 6 restores
                        // from.
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);

                        // UnusedStreetName is converted with Convert.ToChar. When it is neither 0
                        // nor 32 (space), that char and a space are put in front of the name and
                        // tried. Before that, if ppnam is longer than five chars and its text from
                        // length minus 3 matches psuf1, four chars starting there are cleared in
                        // ppnam itself.
                        if (CAccuParser.m_rAccuAddrRecord.UnusedStreetName != 0 && CAccuParser.m_rAccuAddrRecord.UnusedStreetName != 32)
                        {
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                            CAccuParser.m_rAccuAddrRecord.tppnam[0] = Convert.ToChar(CAccuParser.m_rAccuAddrRecord.UnusedStreetName);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, empty);
                            if (CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam) > 5)
                            {
                                // Example: ppnam "OAK AVE" (7 chars) with psuf1 "AVE" compares
                                // from index 4, matches, and clears indexes 4 to 7, leaving "OAK
                                // ". With UnusedStreetName K the candidate is "K OAK ". ppnam is
                                // restored only on a hit or at the end of the step, so on a miss
                                // the ppnam6 comparison below sees the shortened name.
                                if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam) - 3, CAccuParser.m_rAccuAddrRecord.psuf1, 0, CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.psuf1)) == 0)
                                    System.Array.Clear(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam) - 3, 4);
                            }
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam);
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == true)
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.tppnam);
                                GetComData(inDataInfo, index);

                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);

                            }
                        }
                        // ppnam6 is tried next. With dualDir set, ppre1 and ppst1 are saved,
                        // cleared in full, and ppre1[0] is set to the first char of ppnam before
                        // ppnam6 is swapped in. Both are restored after GetComData.
                        if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam6, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam6[0] != 0)
                        {
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam6, i, inDataInfo, index) == true)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.dualDir == true)
                                {
                                    ppre1[0] = CAccuParser.m_rAccuAddrRecord.ppre1[0];
                                    ppre1[1] = CAccuParser.m_rAccuAddrRecord.ppre1[1];
                                    // post1Parse holds the two ppst1 chars as bytes. The casts
                                    // back to char at the restore give the same values for chars
                                    // below 256.
                                    post1Parse[0] = (byte)CAccuParser.m_rAccuAddrRecord.ppst1[0];
                                    post1Parse[1] = (byte)CAccuParser.m_rAccuAddrRecord.ppst1[1];
                                    Array.Clear(CAccuParser.m_rAccuAddrRecord.ppre1, 0, CAccuParser.m_rAccuAddrRecord.ppre1.Length);
                                    Array.Clear(CAccuParser.m_rAccuAddrRecord.ppst1, 0, CAccuParser.m_rAccuAddrRecord.ppst1.Length);
                                    CAccuParser.m_rAccuAddrRecord.ppre1[0] = CAccuParser.m_rAccuAddrRecord.ppnam[0];
                                }
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam6);
                                GetComData(inDataInfo, index);
                                // The direction fields are restored straight after GetComData,
                                // before the PuertoRico follow-up calls run.
                                if (CAccuParser.m_rAccuAddrRecord.dualDir == true)
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppre1[0] = ppre1[0];
                                    CAccuParser.m_rAccuAddrRecord.ppre1[1] = ppre1[1];
                                    CAccuParser.m_rAccuAddrRecord.ppst1[0] = (char)post1Parse[0];
                                    CAccuParser.m_rAccuAddrRecord.ppst1[1] = (char)post1Parse[1];
                                }
                                if (CAccuParser.PuertoRico)
                                {
                                    if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                    {
                                        for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                        {
                                            DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                            DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                            if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                            {
                                                break;
                                            }
                                            GetComData(inDataInfo, index);
                                        }
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                        DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                    }
                                }
                            }
                            // When ppType6[0] is X and Matcher.Matcher.GetNumberofMatchRecord() is
                            // non-zero, the step ends here. The exception is when
                            // secondaryNumberWithoutUnitID is non-zero and GetMatchCount() is 0,
                            // in which case the word-cutting fallback below may still run.
                            if (CAccuParser.m_rAccuAddrRecord.ppType6[0] == 'X' && Matcher.Matcher.GetNumberofMatchRecord() != 0)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID == 0 || Matcher.Matcher.GetMatchCount() != 0)
                                {
                                    i++;
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    break;
                                }
                            }
                            //Handle special case
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            // ppnam is restored before the fallback, so the word cut below starts
                            // from the name as it was at the top of the step.
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                            // The word-cutting fallback runs only when
                            // secondaryNumberWithoutUnitID is 1, streetNameHasSuffixAndData is 0,
                            // nothing has been counted as matched, and neither perfect flag is
                            // set.
                            if (CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID == 1 && CAccuParser.m_rAccuAddrRecord.streetNameHasSuffixAndData == 0 && Matcher.Matcher.GetMatchCount() == 0 && CAccuParser.m_rAccuAddrRecord.PerfectStreetNameFound == 0 && CAccuParser.m_rAccuAddrRecord.perfectAddressFound == 0)
                            {
                                //Count the directionals and cut the street name back by as many words
                                //Exit if there are highway, route, county or private road words
                                jLoop = 0;
                                j = 0;
                                // jLoop gains one for each word in m_WordList1 whose pType is 1 or
                                // 2. jLoop -1 is the give-up value: it is set when a word's
                                // abbreviation starts with HWY, RTE or CNTY, or its input starts
                                // with PRIVA.
                                foreach (CWordId pWord in CAccuParser.m_WordList1)
                                {
                                    if (pWord.pType == 1)
                                        jLoop++;
                                    if (pWord.pType == 2)
                                        jLoop++;
                                    //Exit for PR addresses
                                    if (pWord.caAbbrev[0] == 'H' && pWord.caAbbrev[1] == 'W' && pWord.caAbbrev[2] == 'Y')
                                    {
                                        jLoop = -1;
                                        break;
                                    }
                                    if (pWord.caAbbrev[0] == 'R' && pWord.caAbbrev[1] == 'T' && pWord.caAbbrev[2] == 'E')
                                    {
                                        jLoop = -1;
                                        break;
                                    }

                                    if (pWord.caAbbrev[0] == 'C' && pWord.caAbbrev[1] == 'N' && pWord.caAbbrev[2] == 'T' && pWord.caAbbrev[3] == 'Y')
                                    {
                                        jLoop = -1;
                                        break;
                                    }

                                    if (pWord.caInput[0] == 'P' && pWord.caInput[1] == 'R' && pWord.caInput[2] == 'I' && pWord.caInput[3] == 'V' && pWord.caInput[4] == 'A')
                                    {
                                        jLoop = -1;
                                        break;
                                    }
                                }
                                // Giving up restores ppnam and ends the step with i advanced once.
                                if (jLoop == -1)
                                {
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    i++;
                                    break;
                                }
                                // Walks ppnam down from index 27, counting spaces in j. At the
                                // space where j equals the count, ppnam is cut to the chars before
                                // that space. "MAIN ST N" with a count of 1 becomes "MAIN ST", and
                                // with 2 becomes "MAIN". If the count is never reached, reaching
                                // index 0 after seeing a space keeps only the first word, so a
                                // count of 0 also gives "MAIN". A name with no spaces stays whole.
                                for (iLoop = 27; iLoop >= 0; iLoop--)
                                {
                                    if (CAccuParser.m_rAccuAddrRecord.ppnam[iLoop] == ' ')
                                    {
                                        j++;
                                        if (j == jLoop && iLoop > 0)
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                            Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam8, 0, CAccuParser.m_rAccuAddrRecord.ppnam, 0, iLoop);
                                            break;
                                        }
                                    }
                                    else if (iLoop == 0 && j > 0)
                                    {
                                        //Supporting UNIT H U STREET RD 
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        // Copies ppnam8 up to its first space, keeping only the
                                        // first word.
                                        for (jLoop = 0; jLoop < 28; jLoop++)
                                        {
                                            if (CAccuParser.m_rAccuAddrRecord.ppnam8[jLoop] == ' ')
                                            {
                                                break;
                                            }
                                            CAccuParser.m_rAccuAddrRecord.ppnam[jLoop] = CAccuParser.m_rAccuAddrRecord.ppnam8[jLoop];
                                        }
                                    }
                                }
                                // A miss restores ppnam and ends the step. A hit runs GetComData
                                // with the cut name, which stays in ppnam until the restore at the
                                // end of the step.
                                if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam, i, inDataInfo, index) == false)
                                {
                                    i++;
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                    break;
                                }
                                GetComData(inDataInfo, index);
                                if (CAccuParser.PuertoRico)
                                {
                                    if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                    {
                                        for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                        {
                                            DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                            DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                            if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                            {
                                                break;
                                            }
                                            GetComData(inDataInfo, index);
                                        }
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                        Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                        DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                    }
                                }
                            }
                            // i advances once after the hit and its follow-up calls.
                            i++;
                        }
                        else if (CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID == 1 && Matcher.Matcher.GetMatchCount() == 0 && CAccuParser.m_rAccuAddrRecord.PerfectStreetNameFound == 0 && CAccuParser.m_rAccuAddrRecord.perfectAddressFound == 0)
                        {
                            //Count the directionals and cut the street name back by as many words
                            //Exit if there are highway, county or private road words
                            jLoop = 0;
                            // This is the same word-cutting search, used when ppnam6 was not
                            // tried. It has no streetNameHasSuffixAndData condition and no RTE
                            // exit.
                            j = 0;
                            foreach (CWordId pWord in CAccuParser.m_WordList1)
                            {
                                if (pWord.pType == 1)
                                    jLoop++;
                                if (pWord.pType == 2)
                                    jLoop++;
                                //Exit for PR addresses
                                if (pWord.caAbbrev[0] == 'H' && pWord.caAbbrev[1] == 'W' && pWord.caAbbrev[2] == 'Y')
                                {
                                    jLoop = -1;
                                    break;
                                }
                                if (pWord.caAbbrev[0] == 'C' && pWord.caAbbrev[1] == 'N' && pWord.caAbbrev[2] == 'T' && pWord.caAbbrev[3] == 'Y')
                                {
                                    jLoop = -1;
                                    break;
                                }

                                if (pWord.caInput[0] == 'P' && pWord.caInput[1] == 'R' && pWord.caInput[2] == 'I' && pWord.caInput[3] == 'V' && pWord.caInput[4] == 'A')
                                {
                                    jLoop = -1;
                                    break;
                                }
                            }
                            // Same give-up handling: ppnam is restored and i advanced before
                            // leaving.
                            if (jLoop == -1)
                            {
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                i++;
                                break;
                            }
                            // Same backward space count as above, cutting ppnam to the words
                            // before the space that matches the count.
                            for (iLoop = 27; iLoop >= 0; iLoop--)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.ppnam[iLoop] == ' ')
                                {
                                    j++;
                                    if (j == jLoop && iLoop > 0)
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam8, 0, CAccuParser.m_rAccuAddrRecord.ppnam, 0, iLoop);
                                        break;
                                    }
                                }
                                else if (iLoop == 0 && j > 0)
                                {
                                    //Supporting UNIT H U STREET RD 
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                    for (jLoop = 0; jLoop < 28; jLoop++)
                                    {
                                        if (CAccuParser.m_rAccuAddrRecord.ppnam8[jLoop] == ' ')
                                        {
                                            break;
                                        }
                                        CAccuParser.m_rAccuAddrRecord.ppnam[jLoop] = CAccuParser.m_rAccuAddrRecord.ppnam8[jLoop];
                                    }
                                }
                            }
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam, i, inDataInfo, index) == false)
                            {
                                i++;
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                break;
                            }
                            GetComData(inDataInfo, index);
                            if (CAccuParser.PuertoRico)
                            {
                                if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                {
                                    for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                    {
                                        DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                        DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                        if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                        {
                                            break;
                                        }
                                        GetComData(inDataInfo, index);
                                    }
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                    DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                }
                            }
                            i++;
                        }
                        else
                            i++;
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                        break;

                    case 7: //Street name with a suffix word inside it
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);

                        // Runs only for names longer than eight chars, with no counted match and
                        // neither perfect flag set. It looks for a suffix word at the end of the
                        // last word by testing longer and longer tails: the last two chars, then
                        // three, and so on. The scan stops at a space, at index 0, or after ten
                        // tails.
                        if (CAccuTools.CAccuTools.CharArrayLen(CAccuParser.m_rAccuAddrRecord.ppnam) > 8 && Matcher.Matcher.GetMatchCount() == 0 && CAccuParser.m_rAccuAddrRecord.PerfectStreetNameFound == 0 && CAccuParser.m_rAccuAddrRecord.perfectAddressFound == 0)
                        {
                            CWordId pWord = new CWordId();

                            // iLoop ends on the last char that is neither a space nor a NUL, so
                            // trailing blanks are skipped.
                            for (iLoop = 27; iLoop >= 0; iLoop--)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.ppnam[iLoop] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[iLoop] != 0)
                                {
                                    break;
                                }
                            }
                            // jLoop starts one below the last char, so the first tail tested is
                            // two chars long.
                            jLoop = iLoop;
                            jLoop--;
                            int iCount = 0;
                            while (jLoop > 0)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.ppnam[jLoop] == ' ')
                                {
                                    i++;
                                    break;
                                }
                                // pWord.caInput gets ppnam from jLoop to iLoop. For "SUNSETBLVD"
                                // (iLoop 9) the tails are "VD", "LVD", "BLVD" and so on. If
                                // IsSuffixWord accepts "BLVD", tppnam becomes "SUNSET".
                                CAccuTools.CAccuTools.CharArraySubCopy(pWord.caInput, CAccuParser.m_rAccuAddrRecord.ppnam, jLoop, iLoop - jLoop + 1);
                                pWord.cLen = (byte)(iLoop - jLoop + 1);
                                //Perl check the standard address
                                if (CTelreTixTools.IsSuffixWord(ref pWord) && (CAccuParser.m_rAccuAddrRecord.psuf1[0] == ' ' || CAccuParser.m_rAccuAddrRecord.psuf1[0] == 0))
                                {
                                    // A tail of exactly LA is skipped, and the scan moves on to
                                    // the next longer tail. This path still counts toward the
                                    // ten-tail limit, but it stops early only at index 0.
                                    if (pWord.caInput[0] == 'L' && pWord.caInput[1] == 'A' && pWord.cLen == 2)
                                    {
                                        jLoop--;
                                        iCount++;
                                        if (jLoop == 0)
                                        {
                                            i++;
                                            break;
                                        }
                                        continue;
                                    }
                                    //Handle the suffix
                                    CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.tppnam);
                                    // tppnam takes the jLoop chars before the tail. psuf1 takes
                                    // the tail's four-char abbreviation after its old value has
                                    // been parked in the buffer.
                                    CAccuTools.CAccuTools.CharArraySubCopy(CAccuParser.m_rAccuAddrRecord.tppnam, CAccuParser.m_rAccuAddrRecord.ppnam, 0, jLoop);

                                    CAccuTools.CAccuTools.CharArrayCopy(ppre1, CAccuParser.m_rAccuAddrRecord.psuf1);
                                    CAccuTools.CAccuTools.CharArraySubCopy(CAccuParser.m_rAccuAddrRecord.psuf1, pWord.caAbbrev, 0, 4);
                                    CAccuParser.m_rAccuAddrRecord.streetNameHasSuffix = 1;

                                    // A miss puts psuf1 back. On a hit, GetComData runs with ppnam
                                    // unchanged, with dropSuffix set and psuf1 holding the tail's
                                    // abbreviation. The scan continues after a hit, so more than
                                    // one tail can lead to a GetComData call.
                                    if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.tppnam, i, inDataInfo, index) == false)
                                    {
                                        CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.psuf1, ppre1);
                                        ppre1[0] = '\0';
                                        ppre1[1] = '\0';
                                        ppre1[2] = '\0';
                                        ppre1[3] = '\0';
                                    }
                                    else
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam5);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam5, CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                        // ppnam5 serves here as temporary storage for ppnam and is
                                        // left empty afterwards, so its earlier content is gone
                                        // for later steps.
                                        CAccuParser.m_rAccuAddrRecord.dropSuffix = true;
                                        GetComData(inDataInfo, index);
                                        CAccuParser.m_rAccuAddrRecord.dropSuffix = false;
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam5);
                                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam5);
                                        CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.psuf1, ppre1);
                                        ppre1[0] = '\0';
                                        ppre1[1] = '\0';
                                        ppre1[2] = '\0';
                                        ppre1[3] = '\0';
                                    }
                                    // streetNameHasSuffix is set only while one tail is handled
                                    // and is reset to 0 before the next tail.
                                    CAccuParser.m_rAccuAddrRecord.streetNameHasSuffix = 0;
                                }

                                // After each tail is tested, suffix word or not, the tail grows by
                                // one char. Ten tails or reaching index 0 ends the scan with i
                                // advanced once.
                                jLoop--;
                                iCount++;
                                if (iCount == 10 || jLoop == 0)
                                {
                                    i++;
                                    break;
                                }
                            }
                        }
                        else
                            i++;

                        // The restore runs after the scan, or straight away when the length and
                        // match conditions failed.
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                        break;


                    case 8: //Single and double direction - with on the first char and with two
                        CAccuParser.m_rAccuAddrRecord.searchCnt = Convert.ToByte(i);

                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);

                        // ppnam7 is tried with the same guard and swap as the earlier
                        // alternatives. A miss ends the step at once and skips the inUniqueZipCode
                        // check below. After a hit, ppnam still holds ppnam7 when that check reads
                        // it.
                        if (CAccuTools.CAccuTools.CharArrayComp(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam7, 28) != 0 && CAccuParser.m_rAccuAddrRecord.ppnam7[0] != 0)
                        {
                            if (RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam7, i, inDataInfo, index) == false)
                            {
                                i++;
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                                break;
                            }
                            CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam7);
                            GetComData(inDataInfo, index);
                            if (CAccuParser.PuertoRico)
                            {
                                if (DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx > 0)
                                {
                                    for (jLoop = 0; jLoop < DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx; jLoop++)
                                    {
                                        DataLayout.DataLayout.sndxInfo.comOffset = DataLayout.DataLayout.sndxInfo.cmoffset[jLoop];
                                        DataLayout.DataLayout.sndxInfo.compresslength = DataLayout.DataLayout.sndxInfo.cmlength[jLoop];

                                        if (DataLayout.DataLayout.sndxInfo.comOffset == 0 && DataLayout.DataLayout.sndxInfo.compresslength == 0)
                                        {
                                            break;
                                        }
                                        GetComData(inDataInfo, index);
                                    }
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmoffset, 0, 10);
                                    Array.Clear(DataLayout.DataLayout.sndxInfo.cmlength, 0, 10);
                                    DataLayout.DataLayout.sndxInfo.puerto_Rico_Multi_Sndx = 0;
                                }
                            }
                        }
                        // i is advanced before the inUniqueZipCode check, so a lookup there does
                        // not change which step runs next.
                        i++;
                        // Runs when inUniqueZipCode equals 85 and inZipCode[0] is neither space
                        // nor NUL. On the first defUniqueZipcode entry whose first three bytes
                        // match inZPCode, GetStdSndxData and GetComData run with defUniquezpcode
                        // set to 1 for those two calls only.
                        if (AccuCityStateParse.AccuCityStateParse.inUniqueZipCode == 85 && AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 32 && AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0)
                        {
                            // defUniqueZipcode is read in six-byte entries: three bytes compared
                            // with inZPCode[0..2], then three bytes copied into ppre1_parse. Reads
                            // reach jLoop + 5, so the array length is expected to be a multiple of
                            // six.
                            for (jLoop = 0; jLoop < AddrMem.AddrMem.defUniqueZipcode.Length; jLoop = jLoop + 6)
                            {
                                if (AddrMem.AddrMem.defUniqueZipcode[jLoop] == AccuCityStateParse.AccuCityStateParse.inZPCode[0] && AddrMem.AddrMem.defUniqueZipcode[jLoop + 1] == AccuCityStateParse.AccuCityStateParse.inZPCode[1] && AddrMem.AddrMem.defUniqueZipcode[jLoop + 2] == AccuCityStateParse.AccuCityStateParse.inZPCode[2])
                                {
                                    CAccuParser.m_rAccuAddrRecord.defUniquezpcode = 1;
                                    ppre1_parse[0] = AddrMem.AddrMem.defUniqueZipcode[jLoop + 3];
                                    ppre1_parse[1] = AddrMem.AddrMem.defUniqueZipcode[jLoop + 4];
                                    ppre1_parse[2] = AddrMem.AddrMem.defUniqueZipcode[jLoop + 5];
                                    // Encoding.ASCII.GetBytes takes the first 28 chars of ppnam,
                                    // so ppnam must hold at least 28 elements. Chars outside ASCII
                                    // become '?'.
                                    GetStdSndxData(ref ppre1_parse, Encoding.ASCII.GetBytes(CAccuParser.m_rAccuAddrRecord.ppnam, 0, 28), inDataInfo, index);
                                    GetComData(inDataInfo, index);
                                    // The flag is cleared right after the two calls, and the loop
                                    // stops at the first matching entry.
                                    CAccuParser.m_rAccuAddrRecord.defUniquezpcode = 0;
                                    break;
                                }
                            }
                        }
                        // ppnam is restored here for both the ppnam7-hit path and the path where
                        // ppnam7 was skipped.
                        CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                        CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                        break;

                    case 9:
                        // Runs after step 8 or directly after a jump from step 0. If
                        // Matcher.Matcher.GetMatchCountWithStreetAddress() is 0,
                        // AccuABRAddresses.CheckAbrRecord is given the current ppnam, and the
                        // record field on the next line is set to 0.
                        if (Matcher.Matcher.GetMatchCountWithStreetAddress() == 0)
                        {
                            Matching.AccuABRAddresses.AccuABRAddresses.CheckAbrRecord(CAccuParser.m_rAccuAddrRecord.ppnam);
                            CAccuParser.m_rAccuAddrRecord.USPSAbbrStreetName = 0;
                        }
                        // Advancing past 9 sends the next pass to the default case.
                        i++;
                        break;

                    default:
                        // Reached once i passes 9. The loop did not stop on searchingSuiteLink, so
                        // false is returned.
                        return false;
                }
                // Checked after each step, including steps left early with break. Once it is set,
                // the remaining steps are skipped and the method returns true.
                if (CAccuParser.m_rAccuAddrRecord.searchingSuiteLink)
                    break;
            }
            // True here means the search stopped early on searchingSuiteLink rather than running
            // out of steps.
            return true;
        }
    }
}
