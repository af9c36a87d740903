/*
 * Scores how well a candidate record's street name matches the parsed input street name held in
 * the shared CParser.m_rAccuAddrRecord, working on 28-byte padded fields. CalculateStreetWeights
 * copies the input into a scratch buffer and measures it against the record's str_name with
 * AccuLevnDis.LD. It turns the distance into a percentage of the input length, then adjusts that
 * percentage through special cases: unique ZIPs, names starting with a digit, CALLE and AVE style
 * prefixes on records in state PR, dotted master names, dropped directionals, suffixes or units,
 * and one-byte insertions or removals. It rejects with -1, and on success leaves the score in
 * CParser.m_rAccuAddrRecord.PerCntMatch. Flags on that shared record steer the path, and
 * perfectAddressFound is also set here, so earlier calls change how later candidates are judged.
 */
namespace AddrCode.Matcher
{
    using System;
    using System.Text;
    using AddrCode;
    using ACommon;
    using DataLayout;
    using CParser = AddrCode.Parser.CAccuParser;

    partial class Matcher
    {
        /// <summary>
        /// The percentage used throughout is (inlen - lvdist) / inlen * 100, truncated to short
        /// where it is stored: inlen 10 with lvdist 2 gives 80, and with lvdist 1 gives 90. The
        /// record's str_name array can have letters blanked on the leading-digit path. The returns
        /// that test orgString[0] copy it back.
        /// </summary>
        static int CalculateStreetWeights(DataLayout.ACCU_ADDR_REC stack_record, short index)
        {
            // Working copy of the input name. Padding, dots, spaces and letters are edited here,
            // and those edits do not reach ppnam.
            byte[] testAddr = new byte[28];
            // Scratch buffer used to rebuild testAddr when one byte is inserted or two bytes are
            // collapsed into one.
            byte[] tmp_array = new byte[28];
            // Snapshot of str_name, taken only on the leading-digit path. Otherwise it stays
            // zero-filled, which is why each restore first checks orgString[0].
            byte[] orgString = new byte[28];
            // Distance from AccuLevnDis.LD between the compared spans, recomputed after the edits
            // to testAddr.
            int lvdist = 0;
            // Input length from CharArrayLen and the divisor of the percentages. Several branches
            // rewrite it to the record length or to an edited length.
            int inlen = 0;
            // len ends as the trimmed length of str_name (the last byte that is neither space nor
            // NUL, plus one). It stays 28 when the record name is blank.
            int i, len = 28;
            // The return value on success. No statement below assigns it, so a success returns 0
            // and callers read the score from CParser.m_rAccuAddrRecord.PerCntMatch.
            int PerCntMatch = 0;
            // Percentage saved from the input-length view when the input is shorter than 6. It is
            // added later to the record-length view.
            int calleDist = 0;

            // Short word counts
            short shortWords = 0, numericWords = 0, wordCount = 0, wordCountOrg = 0;
            // indx walks testAddr while i walks str_name, so the two can drift apart by one
            // position. storeLen holds the length of one record word.
            short indx, storeLen;
            // Counts positions where the bytes differ but the following bytes agree, with equal
            // lengths. A count of exactly 1 at the end of the name yields 95.
            byte aptFlag = 0;
            // Starts true and is cleared by the leading-digit tests. Later the collapse steps
            // reuse it to record whether a space took part in the edit.
            bool found_sname = true;
            // foundCalle marks a record name that opens with one of the listed prefixes. foundAve
            // marks input starting with CALLE, or with AVE and a space, and it is never reset to
            // false.
            bool foundCalle = false; 
            bool foundAve = false;
            // dotPresent tells whether the input has a period, and orgDotPresent whether a
            // master-street record has one. Together they gate the dot insertion step.
            bool dotPresent = false;
            bool orgDotPresent = false;
            bool flag = false;

            // Copies exactly 28 chars of ppnam as ASCII, so ppnam must hold at least 28 chars or
            // GetBytes throws.
            Encoding.ASCII.GetBytes(CParser.m_rAccuAddrRecord.ppnam, 0, 28, testAddr, 0);

            i = 0;
            // One pass over the input that counts word starts (a space followed by a non-space)
            // and classifies every byte. For input "12 MAIN" it finds 2 digits, 4 uppercase
            // letters and one word start.
            while (i < 28)
            {
                //check for wordcounts
                if (((i + 1) < 28) && (testAddr[i] == ' ') &&
                 (testAddr[i + 1] != ' '))
                    wordCount++;

                // The same word-start count over the record name, done on its raw bytes.
                if (((i + 1) < 28) &&
                 (stack_record.str_name[i] == ' ') &&
                 (stack_record.str_name[i + 1] != ' '))
                    wordCountOrg++;

                // NUL padding becomes a space so the input pads the same way as a space-padded
                // record.
                if (testAddr[i] == '\0')
                    testAddr[i] = (byte)' ';

                // shortWords counts uppercase letters, not words. More than five of them later
                // selects the plain score on the digit or master-name path.
                if ((testAddr[i] >= '0') && (testAddr[i] <= '9'))
                    numericWords++;
                else if ((testAddr[i] >= 'A') && (testAddr[i] <= 'Z'))
                    shortWords++;
                else if ((testAddr[i] == '.'))
                    dotPresent = true;

                i++;
            }


            // Scans str_name from the end for its last real byte to set len. For "MAIN ST"
            // followed by spaces, index 6 is found and len becomes 7.
            i = 27;
            while (i >= 0)
            {
                if ((stack_record.str_name[i] != ' ') &&
                    (stack_record.str_name[i] != '\0') &&
                    (stack_record.str_name[i] != 0))
                {
                    len = i + 1;

                    //Only compare period if there is masterstreetname
                    if ((stack_record.mMagSt[0] != 0x4) && (stack_record.mMagSt[0] != 0x0))
                    {
                        // The inner loop reuses i. The break that follows ends the outer loop, so
                        // the changed i is not used by the backward scan.
                        for (i = 0 ; i < len ; i++)
                        {
                            if (stack_record.str_name[i] == '.')
                            {
                                orgDotPresent = true;
                                break;
                            }
                        }
                    }

                    break;
                }

                i--;
            }


            // For a unique ZIP the names are not compared. Only a record whose addon_low starts
            // with "0001" is accepted, with the perfect weight, and every other record is
            // rejected.
            if (CParser.m_rAccuAddrRecord.defUniquezpcode == 1)
            {
                if ((stack_record.addon_low[0] == '0') && (stack_record.addon_low[1] == '0') && (stack_record.addon_low[2] == '0') && (stack_record.addon_low[3] == '1'))
                {
                    CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;
                    return PerCntMatch;
                }
                else
                    return -1;
            }

            // Both names start with a digit, as with numbered streets. This path may blank letters
            // in str_name, so the name is saved first.
            if ((stack_record.str_name[0] >= '0') && (stack_record.str_name[0] <= '9') && (testAddr[0] >= '0') && (testAddr[0] <= '9'))
            {
                Array.Copy(stack_record.str_name, 0, orgString, 0, 28);
                i = 0;
                while (i < 28)
                {
                    // && binds tighter than ||, so this is two tests. Either the input has a space
                    // followed by a non-NUL char, or the record has a space within its first 20
                    // bytes followed by bytes that checkDirec accepts. Either one clears
                    // found_sname.
                    if (((i + 1) < 28) &&
                     (CParser.m_rAccuAddrRecord.ppnam[i] == ' ') &&
                     (CParser.m_rAccuAddrRecord.ppnam[i + 1] != '\0') || ((i < 20) && (orgString[i] == ' ') && checkDirec(orgString, (i + 1))))
                    {
                        found_sname = false;
                        break;
                    }
                    i++;
                }

                // When neither test fired, each record letter that differs from ppnam at the same
                // position is blanked in the record. The input letter at that spot is blanked in
                // testAddr and set to NUL in ppnam, which is the shared record. Input "3RD"
                // against record "3ST" leaves "3" in both, so the letter endings stop counting
                // against the match.
                if (found_sname)
                {
                    i = 0;
                    while (i < 28)
                    {
                        if ((stack_record.str_name[i] >= 'A') && (stack_record.str_name[i] <= 'Z') && (CParser.m_rAccuAddrRecord.ppnam[i] != stack_record.str_name[i]))
                        {
                            stack_record.str_name[i] = (byte)' ';
                            if ((testAddr[i] >= 'A') && (testAddr[i] <= 'Z'))
                                testAddr[i] = (byte)' ';
                            if ((CParser.m_rAccuAddrRecord.ppnam[i] >= 'A') && (CParser.m_rAccuAddrRecord.ppnam[i] <= 'Z'))
                                CParser.m_rAccuAddrRecord.ppnam[i] = '\0';
                        }
                        i++;
                    }
                }
            }

            // Distance over the full 28 bytes of each name, padding included.
            lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);
            // inlen is measured on ppnam after the clearing above, not on testAddr.
            inlen = CAccuTools.CAccuTools.CharArrayLen(CParser.m_rAccuAddrRecord.ppnam);

            // With a dropped pre-directional, a parsed psuf1 value and a record name that
            // CheckDirectional accepts, any score short of 100 percent is rejected.
            if (CParser.m_rAccuAddrRecord.dropPreDir)
            {
                if ((CParser.m_rAccuAddrRecord.psuf1_parse[0] != ' ') && (CParser.m_rAccuAddrRecord.psuf1_parse[0] != '\0'))
                    if (CytaLixCommon.CheckDirectional(stack_record.str_name))
                        if (((double)((inlen - lvdist) / (double)inlen) * 100) < 100)
                            return -1;
            }


            // An empty input is rejected here. When the directional test above runs with inlen 0,
            // a positive lvdist gives negative infinity, which is below 100 and rejects there. 0/0
            // gives NaN, which fails that comparison and reaches this return.
            if (inlen <= 0)
            {
                return -1;
            }

            // foundAve raises the rejection threshold of the next test from 60 to 75.
            if (CParser.m_rAccuAddrRecord.ppnam[0] == 'C' && CParser.m_rAccuAddrRecord.ppnam[1] == 'A' && CParser.m_rAccuAddrRecord.ppnam[2] == 'L' && CParser.m_rAccuAddrRecord.ppnam[3] == 'L' && CParser.m_rAccuAddrRecord.ppnam[4] == 'E'
                    || CParser.m_rAccuAddrRecord.ppnam[0] == 'A' && CParser.m_rAccuAddrRecord.ppnam[1] == 'V' && CParser.m_rAccuAddrRecord.ppnam[2] == 'E' && CParser.m_rAccuAddrRecord.ppnam[3] == ' ')
                foundAve = true;

            // The low-score branch. It is entered when the score is under 60, under 75 with
            // foundAve, or under 70 for a record in state PR while perfectAddressFound is 0. For
            // example, inlen 9 with lvdist 3 gives 66.7, which enters only through the foundAve or
            // PR tests.
            if (((double)((inlen - lvdist) / (double)inlen) * 100 < 60)           ||
                      ((foundAve && (((double)((inlen - lvdist) / (double)inlen) * 100) < 75))) || 
                   (((stack_record.state_abbrev[0] == 'P') &&
                      (stack_record.state_abbrev[1] == 'R') &&
                      (((double)((inlen - lvdist) / (double)inlen) * 100) < 70)) && CParser.m_rAccuAddrRecord.perfectAddressFound == 0))
            {
                // The prefix handling runs only for PR records with no perfect address yet. Other
                // records that reach this branch go straight to the record-length rescoring below.
                if ((stack_record.state_abbrev[0] == 'P') &&
                        (stack_record.state_abbrev[1] == 'R') &&
                        (CParser.m_rAccuAddrRecord.perfectAddressFound == 0))
                {
                    // When calleWithSingleChar is set and no alias record was found, the first 8
                    // bytes of both names must match exactly.
                    if ((CParser.m_rAccuAddrRecord.calleWithSingleChar == 1) &&
                           (CParser.m_rAccuAddrRecord.aliasRecordFound == false))
                    {
                        if (CytaLixCommon.CompareBytes(stack_record.str_name, 0, testAddr, 0, 8) != 0)
                            return -1;
                    }

                    // The record name starts with CALLE, AVE, EXT, COND or RES followed by a
                    // space, or FindStreetPrefix accepts it.
                    if (((stack_record.str_name[0] == 'C') && (stack_record.str_name[1] == 'A') && (stack_record.str_name[2] == 'L') &&
                         (stack_record.str_name[3] == 'L') && (stack_record.str_name[4] == 'E') && (stack_record.str_name[5] == ' ')) ||
                        ((stack_record.str_name[0] == 'A') && (stack_record.str_name[1] == 'V') && (stack_record.str_name[2] == 'E') &&
                         (stack_record.str_name[3] == ' ')) ||
                        ((stack_record.str_name[0] == 'E') && (stack_record.str_name[1] == 'X') && (stack_record.str_name[2] == 'T') &&
                         (stack_record.str_name[3] == ' ')) ||
                        ((stack_record.str_name[0] == 'C') && (stack_record.str_name[1] == 'O') && (stack_record.str_name[2] == 'N') &&
                         (stack_record.str_name[3] == 'D') && (stack_record.str_name[4] == ' ')) ||
                        ((stack_record.str_name[0] == 'R') && (stack_record.str_name[1] == 'E') && (stack_record.str_name[2] == 'S') &&
                         (stack_record.str_name[3] == ' ')) || FindStreetPrefix(stack_record.str_name))
                    {
                        foundCalle = true;
                        if ((CParser.m_rAccuAddrRecord.ppnam[0] == 'C') && (CParser.m_rAccuAddrRecord.ppnam[1] == 'A') && (CParser.m_rAccuAddrRecord.ppnam[2] == 'L') && (CParser.m_rAccuAddrRecord.ppnam[3] == 'L') && (CParser.m_rAccuAddrRecord.ppnam[4] == 'E') || (CParser.m_rAccuAddrRecord.ppnam[0] == 'A') && (CParser.m_rAccuAddrRecord.ppnam[1] == 'V') && (CParser.m_rAccuAddrRecord.ppnam[2] == 'E') && (CParser.m_rAccuAddrRecord.ppnam[3] == ' '))
                            foundAve = true;
                    }

                    // Walks the record name space by space. With both flags set, it looks for the
                    // record's next word anywhere after input position 1. With only foundCalle, it
                    // looks for it at the start of the input. With neither, it stops at the first
                    // space, so the rescoring below drops the record's first word.
                    i = 0;
                    while (i < 28)
                    {
                        if (stack_record.str_name[i] == ' ')
                        {
                            if (foundCalle && foundAve)
                            {
                                // Only a following word that does not start with a digit is tried.
                                // storeLen becomes its length, counted up to the next space or the
                                // field end.
                                if (((i + 1) < 28) && (stack_record.str_name[i + 1] != ' ') &&
                                      ((stack_record.str_name[i + 1] < '0') || (stack_record.str_name[i + 1] > '9')))
                                {
                                    indx = (short)(i + 1);
                                    for (; indx < 28; indx++)
                                    {
                                        if (stack_record.str_name[indx] == ' ')
                                        {
                                            break;
                                        }
                                    }

                                    storeLen = (short)(indx - (i + 1));
                                    indx = 1;
                                    // Each input space from position 1 on marks a candidate word
                                    // start at indx + 1. The length guard keeps that word inside
                                    // the 28 bytes.
                                    for (; indx < 28; indx++)
                                    {
                                        if (((indx + 1) < 28) &&
                                         (testAddr[indx] == ' '))
                                        {
                                            if ((storeLen + (indx + 1)) < 29)
                                            {
                                                // The input word must equal the record word and end
                                                // at a space or at the field end, so "LUNA" does not
                                                // match inside "LUNAR".
                                                if ((CytaLixCommon.CompareBytes(testAddr, indx + 1, stack_record.str_name, i + 1, storeLen) == 0) &&
                                                           (((indx + 1 + storeLen) == 28) || (testAddr[indx + 1 + storeLen] == ' ')))
                                                {
                                                    // The distance covers only the two matched words,
                                                    // while the divisor stays the whole input length.
                                                    lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, indx + 1, storeLen, stack_record.str_name, i + 1, storeLen);
                                                    if (((double)((inlen - lvdist) / (double)inlen) * 100) > 80)
                                                    {
                                                        // When two more bytes exist on both sides, the two
                                                        // bytes after each word must agree. Take record
                                                        // "CALLE LUNA" and input "AVE LUNA": i is 5,
                                                        // storeLen 4 and indx 3. Record bytes 11 and 12 and
                                                        // input bytes 9 and 10 are all padding spaces, so
                                                        // the score becomes 80. Any difference sets 0 and
                                                        // rejects.
                                                        if ((i + 1 + storeLen + 2 < 28) &&
                                                         (indx + 1 + storeLen + 2 < 28))
                                                        {
                                                            if ((stack_record.str_name[i + 1 + storeLen + 1] == testAddr[indx + 1 + storeLen + 1]) &&
                                                                   (stack_record.str_name[i + 1 + storeLen + 2] == testAddr[indx + 1 + storeLen + 2]))
                                                            {
                                                                CParser.m_rAccuAddrRecord.PerCntMatch = 80;
                                                                if (orgString[0] != '\0')
                                                                    Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                                                return PerCntMatch;
                                                            }
                                                            else
                                                            {
                                                                CParser.m_rAccuAddrRecord.PerCntMatch = 0;
                                                                return -1;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Near the field end the plain percentage is kept,
                                                            // but a perfect weight is lowered to 80, so this
                                                            // path does not report a full match.
                                                            CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                                                            if (CParser.m_rAccuAddrRecord.PerCntMatch == Weight1_Perfect)
                                                                CParser.m_rAccuAddrRecord.PerCntMatch = 80;
                                                            if (orgString[0] != '\0')
                                                                Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                                            return PerCntMatch;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (foundCalle)
                            {
                                // With only foundCalle, the record word after the space must open
                                // the input. The indx loop always enters at indx 0, and the
                                // comparison does not depend on indx, so every pass repeats the
                                // same test.
                                if (((i + 1) < 28) && (stack_record.str_name[i + 1] != ' ') &&
                                      ((stack_record.str_name[i + 1] < '0') || (stack_record.str_name[i + 1] > '9')))
                                {
                                    indx = (short)(i + 1);
                                    for (; indx < 28; indx++)
                                    {
                                        if (stack_record.str_name[indx] == ' ')
                                        {
                                            break;
                                        }
                                    }

                                    storeLen = (short)(indx - (i + 1));
                                    indx = 0;
                                    for (; indx < 28; indx++)
                                    {
                                        if (((indx + 1) < 28) &&
                                         (testAddr[indx] == ' ') || (indx == 0))
                                        {
                                            if ((storeLen + (indx + 1)) < 29)
                                            {
                                                // Take record "CALLE LUNA" and input "LUNA":
                                                // storeLen is 4 and testAddr[4] is a space. The
                                                // bytes after both words (record 11, input 5) are
                                                // spaces, so PerCntMatch becomes 220. A difference
                                                // there rejects without resetting PerCntMatch.
                                                if ((CytaLixCommon.CompareBytes(testAddr, 0, stack_record.str_name, i + 1, storeLen) == 0) &&
                                                           (testAddr[storeLen] == ' '))
                                                {
                                                    lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, storeLen, stack_record.str_name, i + 1, storeLen);

                                                    if (((double)((inlen - lvdist) / (double)inlen) * 100) > 80)
                                                    {
                                                        if ((i + 1 + storeLen + 1 < 28) && (storeLen + 1 < 28))
                                                        {
                                                            if (stack_record.str_name[i + 1 + storeLen + 1] == testAddr[storeLen + 1])
                                                            {
                                                                CParser.m_rAccuAddrRecord.PerCntMatch = 220;
                                                                if (orgString[0] != '\0')
                                                                    Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                                                return PerCntMatch;
                                                            }
                                                            else
                                                                return -1;
                                                        }
                                                        else
                                                        {
                                                            CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                                                            if (CParser.m_rAccuAddrRecord.PerCntMatch == Weight1_Perfect)
                                                                CParser.m_rAccuAddrRecord.PerCntMatch = 80;
                                                            if (orgString[0] != '\0')
                                                                Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                                            return PerCntMatch;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With neither flag set, the scan stops at the record's first
                                // space, so the comparison below skips the record's first word.
                                break;
                            }

                            // Two spaces in a row mean the rest of the record is padding. i is
                            // reset to 0 before leaving, so the comparison below starts at record
                            // offset 1.
                            if ((stack_record.str_name[i] == ' ') && (stack_record.str_name[i + 1] == ' '))
                            {
                                i = 0;
                                break;
                            }
                        }

                        i++;
                    }

                    if (i < 28)
                    {
                        // Compares the start of the input with the record from i + 1 on, both over
                        // 28 - (i + 1) bytes. When neither flag is set, a record "X LUNA" breaks
                        // at i 1, so the input is compared with "LUNA" over 26 bytes.
                        lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28 - (i + 1), stack_record.str_name, i + 1, 28 - (i + 1));

                        if (((double)((inlen - lvdist) / (double)inlen) * 100) > 60)
                        {
                            CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                            // Above 60 the score is kept. Unless the record starts with CALLE, a
                            // perfect score is lowered by 20, so a match on a later word ranks
                            // below a full-name match.
                            if ((stack_record.str_name[0] != 'C') || (stack_record.str_name[1] != 'A') || (stack_record.str_name[2] != 'L') || (stack_record.str_name[3] != 'L') || (stack_record.str_name[4] != 'E'))
                            {
                                if (CParser.m_rAccuAddrRecord.PerCntMatch == Weight1_Perfect)
                                {
                                    CParser.m_rAccuAddrRecord.PerCntMatch = (short)(CParser.m_rAccuAddrRecord.PerCntMatch - 20);
                                }
                            }

                            if (orgString[0] != '\0')
                                Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                            return PerCntMatch;
                        }
                        else
                        {
                            // When urbInStreetName is set, the iprurb text is appended after one
                            // space and the whole fields are compared again. This happens only if
                            // the result fits in 27 bytes: inlen 6 and iprurbLen 4 give 11, with
                            // the space at 6 and the text at 7 to 10.
                            if (CParser.m_rAccuAddrRecord.urbInStreetName)
                            {
                                if ((AddrMem.AddrMem.inData.iprurbLen + inlen + 1) < 28)
                                {
                                    testAddr[inlen] = (byte)' ';
                                    Array.Copy(AddrMem.AddrMem.inData.iprurb, 0, testAddr, inlen + 1, AddrMem.AddrMem.inData.iprurbLen); inlen = inlen + 1 + AddrMem.AddrMem.inData.iprurbLen;
                                    lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);

                                    if (((double)((inlen - lvdist) / (double)inlen) * 100) > 60)
                                    {
                                        CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);

                                        if (orgString[0] != '\0')
                                            Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                        return PerCntMatch;
                                    }
                                }
                            }
                        }
                    }
                }

                // inlen here is still the input length, or the extended one from the step above.
                // For short inputs its percentage is kept in calleDist.
                if (inlen < 6)
                    calleDist = (short)((double)((inlen - lvdist) / (double)inlen) * 100);

                // From here the score is measured against the record. The distance is taken over
                // the full fields, and inlen becomes the trimmed record length, so below 50
                // percent of the record name the candidate is rejected.
                lvdist = AccuLevnDistance.AccuLevnDis.LD(stack_record.str_name, 0, 28, testAddr, 0, 28);

                i = 27;
                while (i >= 0)
                {
                    if ((stack_record.str_name[i] != '\0') && (stack_record.str_name[i] != ' '))
                    {
                        inlen = i + 1;
                        break;
                    }

                    i--;
                }

                if (((double)((inlen - lvdist) / (double)inlen) * 100) < 50)
                    return -1;

                // For a record name shorter than 6, the two percentages are added while their sum
                // stays under the perfect weight. Otherwise the record-length score alone is used.
                // The two inlen < 6 tests measure different lengths (first the input, here the
                // record), so calleDist can be 0 at this point.
                if (inlen < 6)
                {
                    if ((calleDist + (short)((double)((inlen - lvdist) / (double)inlen) * 100)) < Weight1_Perfect)
                        CParser.m_rAccuAddrRecord.PerCntMatch = (short)(calleDist + (short)((double)((inlen - lvdist) / (double)inlen) * 100));
                    else
                        CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                }
                else
                    CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);

                if (orgString[0] != '\0')
                    Array.Copy(orgString, 0, stack_record.str_name, 0, 28);

                // Input starting with CALLE or AVE must reach 80 even after this rescoring.
                if ((CParser.m_rAccuAddrRecord.PerCntMatch < 80) && foundAve)
                    return -1;

                return PerCntMatch;
            }

            // Input starting with a digit, or a record with a non-blank mMagSt, is scored here
            // only when nothing was dropped from the input. Otherwise it continues to the drop
            // handling below.
            if (((CParser.m_rAccuAddrRecord.ppnam[0] >= '0') && (CParser.m_rAccuAddrRecord.ppnam[0] <= '9')) || ((stack_record.mMagSt[0] != ' ') && (stack_record.mMagSt[0] != '\0')))
            {
                if ((CParser.m_rAccuAddrRecord.dropPreDir == false) && (CParser.m_rAccuAddrRecord.dropSuffix == false) && (CParser.m_rAccuAddrRecord.dropUnit == false))
                {
                    // With USPSAbbrStreetName set, equal first inlen bytes give the perfect weight
                    // directly.
                    if ((CParser.m_rAccuAddrRecord.USPSAbbrStreetName == 1) && (CytaLixCommon.CompareBytes(testAddr, 0, stack_record.str_name, 0, inlen) == 0))
                    {
                        CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;
                        if (orgString[0] != '\0')
                            Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                        return PerCntMatch;
                    }
                    else if (shortWords > 5)
                    {
                        // More than five uppercase letters in the input keep the plain percentage
                        // and skip the dot check.
                        CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                        if (orgString[0] != '\0')
                            Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                        return PerCntMatch;
                    }
                    else if ((stack_record.mMagSt[0] != 0x4) && (((double)((inlen - lvdist) / (double)inlen) * 100) < 100))
                    {
                        // For a record with mMagSt other than 0x4 scoring under 100, only the dot
                        // repair can still succeed. Every other case in this block ends at the -1
                        // below.
                        if (orgDotPresent && !dotPresent)
                        {
                            i = 0;
                            // Within the record's length, where the record has a period and the
                            // input does not, an input space at that spot becomes a period; any
                            // other byte is shifted right to make room. Input "NMAIN" against
                            // record "N.MAIN" becomes "N.MAIN", and inlen goes from 5 to 6.
                            while (i < len)
                            {
                                if (testAddr[i] != stack_record.str_name[i])
                                {
                                    if ((stack_record.str_name[i] == '.'))
                                    {
                                        if (testAddr[i] == ' ')
                                            testAddr[i] = (byte)'.';
                                        else
                                        {
                                            // Array.Copy handles overlapping source and
                                            // destination ranges, so the right shift inside
                                            // testAddr keeps the moved bytes intact.
                                            Array.Copy(testAddr, i, testAddr, i + 1, inlen - i);
                                            testAddr[i] = (byte)'.';
                                            inlen += 1;
                                        }
                                    }
                                }
                                i++;
                            }
                            lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);
                            // Only an exact 100 after the repair is accepted.
                            if (((double)((inlen - lvdist) / (double)inlen) * 100) == 100)
                            {
                                CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;
                                return PerCntMatch;
                            }
                        }
                        return -1;
                    }
                    else
                    {
                        CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);

                        if (orgString[0] != '\0')
                            Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                        return PerCntMatch;
                    }
                }
            }

            // Reached when a directional, suffix or unit was dropped, the score is at least 70 but
            // not perfect, and the lengths differ by at most one. The last clause is a negation
            // that holds when inlen equals len, len + 1 or len - 1.
            if (((CParser.m_rAccuAddrRecord.dropPreDir == true) || (CParser.m_rAccuAddrRecord.dropSuffix == true) || (CParser.m_rAccuAddrRecord.dropUnit == true)) && (((short)((double)((inlen - lvdist) / (double)inlen) * 100) >= 70) && ((short)((double)((inlen - lvdist) / (double)inlen) * 100) != Weight1_Perfect)) && !((inlen + 1 != len) && (len + 1 != inlen) && (inlen != len)))
            {
                // When the input is longer, its spaces are removed to join the words. The scan
                // stops at the first double space or a space in the last byte, and inlen becomes
                // that position.
                if (inlen > len)
                {
                    // Take input "MC DONALD" (inlen 9) against record "MCDONALD" (len 8). The
                    // space at 2 is removed by shifting left, the scan restarts, and the double
                    // space now at 8 sets inlen to 8.
                    i = 0;
                    while (i < 28)
                    {
                        if ((((i + 1) < 28) &&
                         ((testAddr[i] == ' ') && (testAddr[i + 1] == ' '))) || (((i + 1) == 28) && (testAddr[i] == ' ')))
                        {
                            inlen = i;
                            break;
                        }
                        else if (testAddr[i] == ' ')
                        {
                            Array.Copy(testAddr, i + 1, testAddr, i, (27 - i));
                            i = 0;
                        }
                        i++;
                    }
                }
                else
                {
                    // The record has an S right after the input's length. One missing space is
                    // inserted where the record has a space and the input already shows the
                    // record's next byte. Then an S is appended if the lengths still differ: input
                    // "ELM ST" (6) against record "ELM STS" (7) becomes "ELM STS" with inlen 7.
                    if (stack_record.str_name[inlen] == 'S')
                    {
                        indx = 0;
                        i = 0;
                        while (i < 28)
                        {
                            if (testAddr[indx] == stack_record.str_name[i])
                            {
                                //do nothing if this is not the case
                            }
                            else if ((testAddr[indx] != ' ') && (stack_record.str_name[i] == ' ') && (testAddr[indx] == stack_record.str_name[i + 1]))
                            {
                                // The right shift opens the gap for the space, and inlen grows
                                // with it.
                                Array.Copy(testAddr, indx, testAddr, indx + 1, inlen - indx);
                                testAddr[indx] = (byte)' ';
                                inlen++;
                                break;
                            }
                            i++;
                            indx++;
                        }

                        if (inlen != len)
                        {
                            testAddr[inlen] = (byte)'S';
                            inlen++;
                        }
                    }
                    else if (inlen == len)
                    {
                        // With equal lengths, the first input space that sits against a record
                        // letter is removed, then a trailing S is copied from the record. Input "O
                        // NEAL" against record "ONEALS" becomes "ONEAL" and then "ONEALS", with
                        // inlen back at 6.
                        i = 0;
                        while (i < 28)
                        {
                            if (testAddr[i] == stack_record.str_name[i])
                                testAddr[i] = stack_record.str_name[i];
                            else if ((testAddr[i] == ' ') && (stack_record.str_name[i] != ' '))
                            {
                                Array.Copy(testAddr, i + 1, testAddr, i, (27 - i));
                                inlen--;
                                break;
                            }
                            i++;
                        }
                        if ((stack_record.str_name[inlen] == 'S') && (testAddr[inlen] != 'S'))
                        {
                            testAddr[inlen] = (byte)'S';
                            inlen++;
                        }
                    }
                }

                // The edited input is scored against the record over the full fields, using inlen
                // as adjusted above.
                lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);

                CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);

                if (orgString[0] != '\0')
                    Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                return PerCntMatch;
            }

            // The high-score branch, entered at 90 or more by the input length. A length gap of
            // one is closed by editing testAddr before the final score below.
            if ((short)((double)((inlen - lvdist) / (double)inlen) * 100) >= 90)
            {
                if (stack_record.str_name[inlen] == 'S')
                    CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;
                else
                {
                    if (inlen != len)
                    {
                        if (((inlen + 1) == len) || ((len + 1) == inlen))
                        {
                            indx = 0;
                            i = 0;
                            while (i < 28)
                            {
                                if (testAddr[indx] == stack_record.str_name[i])
                                {
                                    //do nothing as characters are matching
                                }
                                else if ((testAddr[indx] != stack_record.str_name[i]) && (inlen + 1 == len))
                                {
                                    // When the input is one shorter and its byte equals the
                                    // record's next byte, the record byte is inserted. Input
                                    // "MAPLE" against record "MAPPLE" mismatches at 3, where input
                                    // L equals record byte 4, so P is inserted and inlen becomes
                                    // 6.
                                    if ((indx + 1) < 28)
                                    {
                                        if (testAddr[indx] == stack_record.str_name[i + 1])
                                        {
                                            if ((testAddr[indx] == ' ') && (testAddr[indx + 1] == ' '))
                                            {
                                                break;
                                            }
                                            // tmp_array is first filled from
                                            // CytaLixCommon.Accuspaces. The prefix and the shifted
                                            // tail of 26 - indx bytes are copied over it, so its
                                            // last byte keeps that fill.
                                            Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, tmp_array, 0);
                                            Array.Copy(testAddr, 0, tmp_array, 0, indx);
                                            Array.Copy(testAddr, indx, tmp_array, indx + 1, 28 - (indx + 2));
                                            tmp_array[indx] = (byte)stack_record.str_name[i];
                                            Array.Copy(tmp_array, 0, testAddr, 0, 28);
                                            inlen = len;

                                            break;
                                        }
                                        else
                                            break;
                                    }
                                }
                                else if ((testAddr[indx] != stack_record.str_name[i]) && (len + 1 == inlen))
                                {
                                    // When the input is one longer and its next byte equals the
                                    // record byte, the two input bytes at indx are replaced by the
                                    // record byte. Input "MAPPLE" against record "MAPLE" becomes
                                    // "MAPLE", with inlen 5.
                                    if ((i + 1) < 28)
                                    {
                                        if (testAddr[indx + 1] == stack_record.str_name[i])
                                        {
                                            if ((stack_record.str_name[i] == ' ') && (stack_record.str_name[i + 1] == ' '))
                                            {
                                                break;
                                            }

                                            Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, tmp_array, 0);
                                            Array.Copy(testAddr, 0, tmp_array, 0, indx);
                                            Array.Copy(testAddr, indx + 2, tmp_array, indx + 1, 28 - (indx + 2));
                                            tmp_array[indx] = (byte)stack_record.str_name[i];
                                            Array.Copy(tmp_array, 0, testAddr, 0, 28);
                                            inlen = len;

                                            break;
                                        }
                                        else
                                            break;
                                    }
                                }

                                i++;
                                indx++;
                            }

                            lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);
                        }
                    }
                }

                // The final score for this branch, which replaces any value stored earlier in it.
                CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);

                if (CParser.m_rAccuAddrRecord.PerCntMatch == Weight1_Perfect)
                {
                    // For a perfect score in PuertoRico mode, a record whose prim_low is not ten
                    // '0' characters sets perfectAddressFound. That turns off the PR cases of the
                    // low-score branch for later candidates. Ten '0' characters leave the flag as
                    // it was.
                    if (CParser.PuertoRico)
                    {
                        if ((stack_record.prim_low[0] == '0') && (stack_record.prim_low[1] == '0') &&
                                    (stack_record.prim_low[2] == '0') && (stack_record.prim_low[3] == '0') &&
                                    (stack_record.prim_low[4] == '0') && (stack_record.prim_low[5] == '0') &&
                                    (stack_record.prim_low[6] == '0') && (stack_record.prim_low[7] == '0') &&
                                    (stack_record.prim_low[8] == '0') && (stack_record.prim_low[9] == '0'))
                            indx = 0;
                        else
                            CParser.m_rAccuAddrRecord.perfectAddressFound = 1;
                    }
                }
                else if ((CParser.m_rAccuAddrRecord.calleWithSingleChar == 1) &&
                    (CParser.m_rAccuAddrRecord.aliasRecordFound == false))
                {
                    // When the first 8 bytes differ, the record is accepted as perfect only if its
                    // post_dir byte equals the input byte at offset 6, and is rejected otherwise.
                    // When they agree, the plain score stands.
                    if (CytaLixCommon.CompareBytes(stack_record.str_name, 0, testAddr, 0, 8) != 0)
                    {
                        if (stack_record.post_dir[0] == testAddr[6])
                            CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;
                        else
                            return -1;
                    }
                    else
                        CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                }
                else
                {
                    // The outer test holds for any lengths. The inner one limits the walk to names
                    // of equal length or differing by one.
                    if ((inlen != len) ||
                        ((inlen == len)))
                    {
                        if (((inlen + 1) == len) || ((len + 1) == inlen) || (inlen == len))
                        {
                            indx = 0;
                            i = 0;
                            // Besides the insert and collapse repairs, this walk counts single
                            // substitutions in aptFlag. If "WASHINGTON" and "WASHINGTIN", both 10
                            // long, reach it: the mismatch at 8 is followed by matching N bytes,
                            // so aptFlag is 1. At index 10 both hold padding spaces, so 95 is
                            // returned.
                            while (i < 28)
                            {
                                if (testAddr[indx] == stack_record.str_name[i])
                                {
                                    if (((len == inlen) && (i == len)) && (aptFlag == 1))
                                    {
                                        CParser.m_rAccuAddrRecord.PerCntMatch = 95; if (orgString[0] != '\0')
                                            Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                        return PerCntMatch;
                                    }
                                }
                                else if ((testAddr[indx] == 'S') && (stack_record.str_name[i] == ' '))
                                {
                                    // An input S where the record has a space, or a record S where
                                    // the input has a space, is given the perfect weight.
                                    CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;
                                    if (orgString[0] != '\0')
                                        Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                    return PerCntMatch;
                                }
                                else if ((stack_record.str_name[i] == 'S') && (testAddr[indx] == ' '))
                                {
                                    CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;

                                    if (orgString[0] != '\0')
                                        Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                    return PerCntMatch;
                                }
                                else if ((testAddr[indx] != stack_record.str_name[i]) && (inlen + 1 == len))
                                {
                                    //Added this check for "AVE M/AVE M1/AVE M10" - two characters different case - changed below
                                    //by adding ' ' to testAddr index
                                    if ((indx + 1) < 28)
                                    {
                                        if (testAddr[indx] == stack_record.str_name[i + 1])
                                        {
                                            if ((testAddr[indx] == ' ') && (testAddr[indx + 1] == ' '))
                                            {
                                                break;
                                            }
                                            Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, tmp_array, 0);
                                            Array.Copy(testAddr, 0, tmp_array, 0, indx);
                                            Array.Copy(testAddr, indx, tmp_array, indx + 1, 28 - (indx + 2));
                                            tmp_array[indx] = (byte)stack_record.str_name[i];
                                            Array.Copy(tmp_array, 0, testAddr, 0, 28);
                                            inlen = len;

                                            break;
                                        }
                                        else
                                            break;
                                    }
                                }
                                else if ((testAddr[indx] != stack_record.str_name[i]) && (len + 1 == inlen))
                                {
                                    if ((i + 1) < 28)
                                    {
                                        if (testAddr[indx + 1] == stack_record.str_name[i])
                                        {
                                            if ((stack_record.str_name[i] == ' ') && (stack_record.str_name[i + 1] == ' '))
                                            {
                                                break;
                                            }

                                            // found_sname now records whether either byte of the
                                            // collapsed pair is a space, and a perfect result from
                                            // collapsing two letters is capped at 90. Input "EL
                                            // MONTE" against "ELMONTE" keeps a perfect result,
                                            // while "MAPPLE" against "MAPLE" is capped at 90.
                                            found_sname = false;
                                            if ((testAddr[indx] == ' ') || (stack_record.str_name[i] == ' '))
                                                found_sname = true;

                                            Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, tmp_array, 0);
                                            Array.Copy(testAddr, 0, tmp_array, 0, indx);
                                            Array.Copy(testAddr, indx + 2, tmp_array, indx + 1, 28 - (indx + 2));
                                            tmp_array[indx] = (byte)stack_record.str_name[i];
                                            Array.Copy(tmp_array, 0, testAddr, 0, 28);
                                            inlen = len;
                                            lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);

                                            CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);

                                            if (CParser.m_rAccuAddrRecord.PerCntMatch == Weight1_Perfect && !found_sname)
                                                CParser.m_rAccuAddrRecord.PerCntMatch = 90;
                                            if (orgString[0] != '\0')
                                                Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                            return PerCntMatch;
                                        }
                                        else
                                            break;
                                    }
                                }
                                else if ((((indx + 1) < 28) && (testAddr[indx + 1] == stack_record.str_name[i + 1])) && (inlen == len))
                                {
                                    // A substitution: the bytes differ here but agree at the next
                                    // position, with equal lengths.
                                    aptFlag++;
                                }
                                i++;
                                indx++;
                            }
                            lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);
                        }
                    }
                    // Final score when the walk returned nothing, computed from testAddr and inlen
                    // as the walk left them.
                    CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                }
            }
            else if (CParser.m_rAccuAddrRecord.calleWithSingleChar == 1 &&
                CParser.m_rAccuAddrRecord.aliasRecordFound == false)
            {
                // The same 8-byte and post_dir rule as in the high-score branch, applied here to
                // scores under 90.
                if (CytaLixCommon.CompareBytes(stack_record.str_name, 0, testAddr, 0, 8) != 0)
                {
                    if (stack_record.post_dir[0] == testAddr[6])
                        CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;
                    else
                        return -1;
                }
                else
                    CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
            }
            else
            {
                // Scores under 90 with lengths differing by exactly one get the same repairs. Here
                // an input S against a record space counts as perfect only at position len - 1,
                // and a record S against an input space only at position inlen - 1.
                if (inlen != len)
                {
                    if (((inlen + 1) == len) || ((len + 1) == inlen))
                    {
                        indx = 0;
                        i = 0;
                        while (i < 28)
                        {
                            if (testAddr[indx] == stack_record.str_name[i])
                            {
                                //do nothing as characters are matching
                            }
                            else if ((testAddr[indx] == 'S') && (stack_record.str_name[i] == ' ') && ((indx + 1) == len))
                            {
                                CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;

                                if (orgString[0] != '\0')
                                    Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                return PerCntMatch;
                            }
                            else if ((stack_record.str_name[i] == 'S') && (testAddr[indx] == ' ') && ((i + 1) == inlen))
                            {
                                CParser.m_rAccuAddrRecord.PerCntMatch = Weight1_Perfect;

                                if (orgString[0] != '\0')
                                    Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                return PerCntMatch;
                            }
                            else if ((testAddr[indx] != stack_record.str_name[i]) && (inlen + 1 == len))
                            {
                                //Added this check for "AVE M/AVE M1/AVE M10" - two characters different case - changed below
                                //by adding ' ' to testAddr index
                                if ((indx + 1) < 28)
                                {
                                    if (testAddr[indx] == stack_record.str_name[i + 1])
                                    {
                                        if ((testAddr[indx] == ' ') && (testAddr[indx + 1] == ' '))
                                        {
                                            break;
                                        }
                                        // The insertion rebuild matches the high-score branch:
                                        // prefix, inserted record byte, then the tail shifted
                                        // right by one.
                                        Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, tmp_array, 0);
                                        Array.Copy(testAddr, 0, tmp_array, 0, indx);
                                        Array.Copy(testAddr, indx, tmp_array, indx + 1, 28 - (indx + 2));
                                        tmp_array[indx] = (byte)stack_record.str_name[i];
                                        Array.Copy(tmp_array, 0, testAddr, 0, 28);
                                        inlen = len;
                                        flag = true;

                                        break;
                                    }
                                    else
                                        break;
                                }
                            }
                            else if ((testAddr[indx] != stack_record.str_name[i]) && (len + 1 == inlen))
                            {
                                if ((i + 1) < 28)
                                {
                                    if (testAddr[indx + 1] == stack_record.str_name[i])
                                    {
                                        if ((stack_record.str_name[i] == ' ') && (stack_record.str_name[i + 1] == ' '))
                                        {
                                            break;
                                        }
                                        // The same space test and 90 cap as in the high-score
                                        // walk, applied after collapsing two input bytes into one.
                                        found_sname = false;
                                        if ((testAddr[indx] == ' ') || (stack_record.str_name[i] == ' '))
                                            found_sname = true;
                                        Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, tmp_array, 0);
                                        Array.Copy(testAddr, 0, tmp_array, 0, indx);
                                        Array.Copy(testAddr, indx + 2, tmp_array, indx + 1, 28 - (indx + 2));
                                        tmp_array[indx] = (byte)stack_record.str_name[i];
                                        Array.Copy(tmp_array, 0, testAddr, 0, 28);
                                        inlen = len;
                                        lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);
                                        CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
                                        if (CParser.m_rAccuAddrRecord.PerCntMatch == Weight1_Perfect && !found_sname)
                                            CParser.m_rAccuAddrRecord.PerCntMatch = 90;

                                        if (orgString[0] != '\0')
                                            Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
                                        return PerCntMatch;
                                    }
                                    else
                                        break;
                                }
                            }

                            i++;
                            indx++;
                        }
                        lvdist = AccuLevnDistance.AccuLevnDis.LD(testAddr, 0, 28, stack_record.str_name, 0, 28);
                    }
                }
                // Final score for this branch, computed from testAddr and inlen as the walk left
                // them.
                CParser.m_rAccuAddrRecord.PerCntMatch = (short)((double)((inlen - lvdist) / (double)inlen) * 100);
            }

            // The fall-through exit puts back any letters blanked on the leading-digit path, then
            // returns the local PerCntMatch.
            if (orgString[0] != '\0')
                Array.Copy(orgString, 0, stack_record.str_name, 0, 28);
            return PerCntMatch;
        }             
    }
}
