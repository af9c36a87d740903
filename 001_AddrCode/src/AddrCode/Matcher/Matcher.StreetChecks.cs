/*
 * Holds three static checks used in address matching, which read the shared parser record and
 * street data held in static fields. One decides whether the last word of the parsed street name
 * equals the parsed secondary number and, if it does, clears the suffix in the shared match
 * record. Another counts directional flags in the alternate-data entries of a given street ID. The
 * third returns the input house number when it falls inside a record's low-to-high range. None of
 * them calls another or needs another to run first.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.CAccuTools;
using AddrCode.DataLayout;
using AddrCode.Parser;
using log4net;

namespace AddrCode.Matcher
{
    /// <summary>
    /// Address matching classifications
    /// </summary>
    partial class Matcher
    {
        #region Street Name Has Secondary Addresss

        /// <summary>
        /// Scans ppnam backwards from index 26 to measure its last word. It returns true only when
        /// that word is at most 8 characters, is preceded by a space and matches psnumA. For "MAIN
        /// ST 5B" with psnumA starting "5B", the word length is 2 at the space and the compare
        /// succeeds. A one-word or all-blank name ends the loop and returns false.
        /// </summary>
        private static bool StreetNameHasSecdID()
        {
            // i2ndlen counts characters of the last word, while iLen2nd only flags that a
            // non-blank has been seen; trailing blanks still bump i2ndlen, but the first non-blank
            // resets it to 1.
            Int16 iNameRev = 0, i2ndlen = 0, iLen2nd = 0;
            bool found = false;

            for (iNameRev = 26; iNameRev >= 0; iNameRev--)
            {
                // Trailing spaces and zero bytes are skipped while iLen2nd is 0. The first
                // non-blank character sets the word length to 1 and sets iLen2nd, so later
                // characters increase it through the else branch.
                if (
                    ((CAccuParser.m_rAccuAddrRecord.ppnam[iNameRev] != 32)
                       && (CAccuParser.m_rAccuAddrRecord.ppnam[iNameRev] != 0))
                            && (iLen2nd == 0))
                {
                    i2ndlen = 1;
                    iLen2nd = 1;
                }
                else
                {
                    // Reached at the space just before the last word; iNameRev + 1 is read only
                    // once iLen2nd is set, so index 27 is never read.
                    if ((iLen2nd != 0) && (CAccuParser.m_rAccuAddrRecord.ppnam[iNameRev] == 32)
                        && (CAccuParser.m_rAccuAddrRecord.ppnam[iNameRev + 1] != 32))
                    {
                        if (i2ndlen > 8) return false;  //a secondary identifier longer than 8 is part of the street name

                        // The word's bytes start right after that space and span i2ndlen
                        // characters.
                        if ((CytaLixCommon.CompareBytes(CAccuParser.m_rAccuAddrRecord.psnumA, 0,
                                                       Encoding.ASCII.GetBytes(
                                                           CAccuParser.m_rAccuAddrRecord.ppnam, iNameRev + 1, i2ndlen),
                                                       0, i2ndlen) == 0))
                        {
                            AddrMem.AddrMem.recData.sSuffix = "";
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                        i2ndlen++;
                }
            }
            return found;
        }

        #endregion
        #region FindMultiPostDirection
        // Accept search for pre/post directional only or Pre/Post directional not both
        private static bool FindMultiPostDirectional(DataLayout.DataLayout.ACCU_ADDR_REC stack_record, short type) //type=1 pre_direction,  type=2 post_direction
        {
            // altrData holds, per street, a 3-byte ID, a count byte and that many 3-byte entries;
            // the for-iterator steps over the ID, reads the count, then skips the count byte and
            // entries, so an ID with count 2 advances i by 3 + 1 + 6 = 10.
            Int32 i = 0, j = 0, numToMatch = 0;
            Int16 count = 0;

            for (i = 0; i < DataLayout.DataLayout.streetInfo.nAltSize; i += 3, j = i, numToMatch = DataLayout.DataLayout.streetInfo.altrData[j], i++, i += (numToMatch * 3))
            {
                // Only the first record whose ID matches is examined, then the loop breaks.
                if (CytaLixCommon.CompareBytes(stack_record.str_ID, 0, DataLayout.DataLayout.streetInfo.altrData, i, 3) == 0)
                {
                    j = i + 3;
                    numToMatch = DataLayout.DataLayout.streetInfo.altrData[j];
                    j++;

                    while (numToMatch > 0)
                    {
                        // Type 0, 1 or 2 tests byte 0, 1 or 2 of each entry; any other type counts
                        // nothing.
                        if (type == 2)
                        {
                            if (DataLayout.DataLayout.streetInfo.altrData[j + 2] != 0)
                            {
                                count++;
                            }
                        }
                        else if (type == 1)
                        {
                            if (DataLayout.DataLayout.streetInfo.altrData[j + 1] != 0)
                            {
                                count++;
                            }
                        }
                        else if (type == 0)
                        {
                            if (DataLayout.DataLayout.streetInfo.altrData[j] != 0)
                            {
                                count++;
                            }
                        }

                        // jump to next one
                        j += 3;
                        numToMatch -= 1;
                    }
                    break;
                }
            }

            // nAltSize 7 is exactly one record with one entry (3 + 1 + 3), so a single flagged
            // entry there also fails; an unmatched ID leaves count at 0 and returns true.
            if (count > 1) return false;        // multiple pre/post direcioanls found
            // Street can only have pre-directional OR post-directional and overlap should be matched
            else if (DataLayout.DataLayout.streetInfo.nAltSize == 7 && count == 1) return false;
            else return true;       // One or none found
        }
        #endregion
        #region Number Comparision/ CalcMatchNumber
        /// <summary>
        /// Returns the input when it lies within the low and high bounds inclusive, otherwise an
        /// empty string; "120" with bounds "100" and "198" returns "120", "250" returns empty. The
        /// ref parameters are never reassigned.
        /// </summary>
        static string CalcMatchNumber(ref string sInputNumber, ref string sRecHigh, ref string sRecLow)
        {
            Regex onlyDigits = new Regex(@"^\d+$");
            string matchedNumber = string.Empty;

            int inum = 0;

            try
            {
                // Null or non-digit input returns empty before any range check.
                if(sInputNumber!=null && onlyDigits.IsMatch(sInputNumber))//if alhpanumeric is found Format exception will be thrown
                    inum = int.Parse(sInputNumber);
                else
                {
                    return matchedNumber;
                }
            }
            catch (System.Exception e)
            {
                log.Debug("CalcMatchNumber() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("CalcMatchNumber() " + e.StackTrace + "\r\n");
                // Only a FormatException takes the number from the first four bytes of ppnumN; an
                // OverflowException from a long digit string leaves inum at 0.
                if (e is FormatException)
                {
                    inum = BitConverter.ToInt32(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumN, 0);
                }
            }

            // Convert.ToInt32 maps a null bound to 0 and throws on non-numeric text, which nothing
            // here catches.
            int rechigh = Convert.ToInt32(sRecHigh);
            int reclow = Convert.ToInt32(sRecLow);

            if (inum <= rechigh && inum >= reclow)
            {
                matchedNumber = string.Copy(sInputNumber);
            }
            return matchedNumber;
        }
        #endregion
    }
}
