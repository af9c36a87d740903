/*
 * Scores how well the pre-direction, post-direction and unit of a parsed input address agree with
 * a candidate record, writing each score into a Weights value passed by reference. Each method
 * compares inputData with the shared work record m_RecordDataWork, and falls back to the raw
 * character fields of stack_record and of the parser's static m_rAccuAddrRecord. Along the way
 * they write back into inputData and into that parser record: blank padding, reformat,
 * reverseDirection, Retcc and DPVConfirmRequired. Exact agreement scores Weight1_Perfect, a
 * half-matching direction scores 75, and other mismatches get fixed or negative codes while
 * nComponentMatch counts them. WeighPstDir reads nPreDirWeight, so a post-direction hit can only
 * cancel a pre-direction penalty once WeighPreDir has run on the same Weights.
 */
using System;

namespace AddrCode.Matcher
{
    internal partial class Matcher
    {
        /// <summary>
        /// Sets nPreDirWeight by comparing the input pre-direction with m_RecordDataWork.sPreDir.
        /// When one side is empty it falls back to the parser's ppre1 bytes and the stack_record
        /// direction bytes, and mismatches also raise nComponentMatch. It may return early, which
        /// skips the final DPVConfirmRequired step. Traced cases: input "N" against record "NE"
        /// gives 75. Input "N" against "SE" gives 21 plus one mismatch. Empty input against record
        /// "W" gives -40 plus one mismatch.
        /// </summary>
        private static void WeighPreDir(ref AddrCode.DataLayout.DataLayout.RecordData inputData, ref Weights CurrentWeight, AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record)//INPUT/OUTPUT
        {
            bool NonAlpha = false;

            // NUL bytes in ppre1 become spaces, so an unset parser direction compares equal to
            // blank (32) direction bytes in stack_record in the fallback tests further down.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0] == 0)
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0] = ' ';

            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1] == 0)
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1] = ' ';

            // Special case for when no pre-direction was parsed, the primary number was changed by
            // dropping a trailing letter, and the record flags primAlphaCharDrop as 1: the dropped
            // letter may be the record's pre-direction.
            if ((inputData.sPreDir == "") && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.primaryNumberChanged && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.primaryNumberHasTrailingAlpha && (stack_record.primAlphaCharDrop == 1))
            {
                Int16 i = 0;

                // NonAlpha is set if any of the first ten ppnam characters is something other than
                // a digit, NUL or space; the loop keeps scanning after a hit, which does not
                // change the result.
                for (i = 0; i < 10; i++)
                {
                    if (((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] < '0') || (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] > '9')) &&
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] != ' '))
                        NonAlpha = true;
                }

                if (!NonAlpha)
                {
                    // Only a street name made of digits and blanks gets here, and reformat is
                    // cleared at this point even if no letter matches below.
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = false;

                    // When ppnam starts with the same two characters as ppnam_parse, each
                    // uppercase letter among the first ten ppnam_parse characters is tried against
                    // the first pre_dir byte; for example ppnam_parse "5N" with record pre_dir "N"
                    // matches at index 1.
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[0]) &&
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[1]))
                    {

                        for (i = 0; i < 10; i++)
                        {
                            if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[i] >= 'A') && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[i] <= 'Z'))
                            {
                                if (stack_record.pre_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[i])
                                {
                                    // A hit scores perfect and marks the direction as reversed in
                                    // both the weights and the parser record, then returns at
                                    // once, so the DPVConfirmRequired check at the end is not
                                    // reached.
                                    CurrentWeight.nPreDirWeight = Weight1_Perfect;
                                    CurrentWeight.reverseDirection = 1;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = false;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reverseDirection = 1;
                                    return;
                                }
                            }
                        }
                    }

                    // The same letter search runs against the parsed primary number; a hit here
                    // leaves CurrentWeight.reverseDirection at 0 while still setting the parser
                    // record's reverseDirection to 1.
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[0]) &&
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[1]))
                    {
                        for (i = 0; i < 10; i++)
                        {
                            if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[i] >= 'A') && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[i] <= 'Z'))
                            {
                                if (stack_record.pre_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[i])
                                {
                                    CurrentWeight.nPreDirWeight = Weight1_Perfect;
                                    CurrentWeight.reverseDirection = 0;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reverseDirection = 1;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = false;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // string.Compare with ignoreCase true, so "n" equals "N", and two empty values also
            // count as a perfect match.
            if (string.Compare(inputData.sPreDir, m_RecordDataWork.sPreDir, true) == 0)
            {
                CurrentWeight.nPreDirWeight = Weight1_Perfect;
            }
            else if ((inputData.sPreDir.Length == 1) && (m_RecordDataWork.sPreDir.Length > 1))
            {
                // A single-letter input against a two-letter record direction scores 75 when the
                // letter is one half of it, e.g. "E" against "NE" or "SE"; any other letter counts
                // one mismatch.
                if ((inputData.sPreDir == "N") && ((m_RecordDataWork.sPreDir == "NE") || (m_RecordDataWork.sPreDir == "NW")))
                    CurrentWeight.nPreDirWeight = 75;
                else if ((inputData.sPreDir == "S") && ((m_RecordDataWork.sPreDir == "SE") || (m_RecordDataWork.sPreDir == "SW")))
                    CurrentWeight.nPreDirWeight = 75;
                else if ((inputData.sPreDir == "E") && ((m_RecordDataWork.sPreDir == "NE") || (m_RecordDataWork.sPreDir == "SE")))
                    CurrentWeight.nPreDirWeight = 75;
                else if ((inputData.sPreDir == "W") && ((m_RecordDataWork.sPreDir == "SW") || (m_RecordDataWork.sPreDir == "NW")))
                    CurrentWeight.nPreDirWeight = 75;
                else if (inputData.sPreDir != "")
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }
                else if ((m_RecordDataWork.sPreDir[0] != ' ') && (m_RecordDataWork.sPreDir[0] != (Char)0))
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }

                // Without a half match, the record value picks a fixed code: NE 11, SE 21, NW 12,
                // SW 22, and any other value 5; e.g. input "N" against "SE" ends at 21.
                if (CurrentWeight.nPreDirWeight != 75)
                {
                    if (m_RecordDataWork.sPreDir == "NE")
                        CurrentWeight.nPreDirWeight = 11;
                    else if (m_RecordDataWork.sPreDir == "SE")
                        CurrentWeight.nPreDirWeight = 21;
                    else if (m_RecordDataWork.sPreDir == "NW")
                        CurrentWeight.nPreDirWeight = 12;
                    else if (m_RecordDataWork.sPreDir == "SW")
                        CurrentWeight.nPreDirWeight = 22;
                    else
                        CurrentWeight.nPreDirWeight = 5;
                }

            }
            else if ((inputData.sPreDir.Length == 1) && (m_RecordDataWork.sPreDir.Length == 1))
            {
                // Two different single letters (equal ones were already caught by the compare
                // above) count one mismatch, get weight 9 and set Retcc to 22.
                if (inputData.sPreDir != "")
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                }
                else if ((m_RecordDataWork.sPreDir[0] != ' ') && (m_RecordDataWork.sPreDir[0] != (Char)0))
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                }

                CurrentWeight.nPreDirWeight = 9;

                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 22;
            }
            else if ((inputData.sPreDir.Length > 1) && (m_RecordDataWork.sPreDir.Length >= 1))
            {
                if ((inputData.sPreDir == "NE") && ((m_RecordDataWork.sPreDir == "N") || (m_RecordDataWork.sPreDir == "E")))
                    CurrentWeight.nPreDirWeight = 75;
                else if ((inputData.sPreDir == "NW") && ((m_RecordDataWork.sPreDir == "N") || (m_RecordDataWork.sPreDir == "W")))
                    CurrentWeight.nPreDirWeight = 75;
                else if ((inputData.sPreDir == "SW") && ((m_RecordDataWork.sPreDir == "S") || (m_RecordDataWork.sPreDir == "W")))
                    CurrentWeight.nPreDirWeight = 75;
                else if ((inputData.sPreDir == "SE") && ((m_RecordDataWork.sPreDir == "S") || (m_RecordDataWork.sPreDir == "E")))
                    CurrentWeight.nPreDirWeight = 75;
                else if (inputData.sPreDir != "")
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }
                else if ((m_RecordDataWork.sPreDir[0] != ' ') && (m_RecordDataWork.sPreDir[0] != (Char)0))
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }

                if (CurrentWeight.nPreDirWeight != 75)
                {
                    if (m_RecordDataWork.sPreDir == "NE")
                        CurrentWeight.nPreDirWeight = 11;
                    else if (m_RecordDataWork.sPreDir == "SE")
                        CurrentWeight.nPreDirWeight = 21;
                    else if (m_RecordDataWork.sPreDir == "NW")
                        CurrentWeight.nPreDirWeight = 12;
                    else if (m_RecordDataWork.sPreDir == "SW")
                        CurrentWeight.nPreDirWeight = 22;
                    else if (m_RecordDataWork.sPreDir == "N")
                        CurrentWeight.nPreDirWeight = 10;
                    else if (m_RecordDataWork.sPreDir == "S")
                        CurrentWeight.nPreDirWeight = 20;
                    else if (m_RecordDataWork.sPreDir == "E")
                        CurrentWeight.nPreDirWeight = 30;
                    else if (m_RecordDataWork.sPreDir == "W")
                        CurrentWeight.nPreDirWeight = 40;
                    else
                        CurrentWeight.nPreDirWeight = 5;
                }

            }
            else if ((stack_record.pre_dir[0] != 32) && ((stack_record.pre_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0]) && (stack_record.pre_dir[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1])))
                CurrentWeight.nPreDirWeight = Weight1_Perfect;
            else if ((stack_record.post_dir[0] != 32) && ((stack_record.post_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0]) && (stack_record.post_dir[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1])))
                CurrentWeight.nPreDirWeight = Weight1_Perfect;
            else if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dropPreDir) && ((stack_record.pre_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0]) && (stack_record.pre_dir[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1])))
                CurrentWeight.nPreDirWeight = Weight1_Perfect;
            else if (inputData.sPreDir != "")
            {
                // Reached when one side is empty and the record's pre_dir or post_dir bytes did
                // not match both ppre1 characters; those matches, and a pre_dir match under
                // dropPreDir even when blank, score perfect instead. An input direction with no
                // record direction only counts a mismatch and leaves the weight as it was.
                CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
            }
            else if ((m_RecordDataWork.sPreDir[0] != ' ') && (m_RecordDataWork.sPreDir[0] != (Char)0))
            {
                // The record has a direction the input lacks: the negative of the record's code is
                // stored, e.g. -30 for "E", and a mismatch is counted; a value not listed leaves
                // the weight unchanged.
                if (m_RecordDataWork.sPreDir == "NE")
                    CurrentWeight.nPreDirWeight = -11;
                else if (m_RecordDataWork.sPreDir == "SE")
                    CurrentWeight.nPreDirWeight = -21;
                else if (m_RecordDataWork.sPreDir == "NW")
                    CurrentWeight.nPreDirWeight = -12;
                else if (m_RecordDataWork.sPreDir == "SW")
                    CurrentWeight.nPreDirWeight = -22;
                else if (m_RecordDataWork.sPreDir == "N")
                    CurrentWeight.nPreDirWeight = -10;
                else if (m_RecordDataWork.sPreDir == "S")
                    CurrentWeight.nPreDirWeight = -20;
                else if (m_RecordDataWork.sPreDir == "E")
                    CurrentWeight.nPreDirWeight = -30;
                else if (m_RecordDataWork.sPreDir == "W")
                    CurrentWeight.nPreDirWeight = -40;

                CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
            }
            // Any weight that is neither perfect nor zero flags the parser record for DPV
            // confirmation, including 75, 9, the fixed codes and the negative codes.
            if (CurrentWeight.nPreDirWeight != Weight1_Perfect && CurrentWeight.nPreDirWeight != 0)
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired = true;
        }
        /// <summary>
        /// Mirrors WeighPreDir for the post-direction, using nPostDirWeight,
        /// m_RecordDataWork.sPostDir and ppst1, with three additions. A Puerto Rico step can move a
        /// trailing street-name letter into the input post-direction. A single-letter mismatch can
        /// be rescued when the record street name ends in that letter, which also raises
        /// nAddrWeight. A record pre_dir matching ppst1 can lift a negative nPreDirWeight to
        /// perfect.
        /// </summary>
        private static void WeighPstDir(ref AddrCode.DataLayout.DataLayout.RecordData inputData, ref Weights CurrentWeight, AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record)//INPUT/OUTPUT
        {
            bool NonAlpha = false;

            // ppst1 gets the same NUL-to-space padding as ppre1 in WeighPreDir, so blank direction
            // bytes compare equal in the fallback tests.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0] == 0)
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0] = ' ';

            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[1] == 0)
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[1] = ' ';

            if ((inputData.sPreDir == "") && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.primaryNumberChanged && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.primaryNumberHasTrailingAlpha && (stack_record.primAlphaCharDrop == 1))
            {
                Int16 i = 0;

                // This is the same digit-only test as in WeighPreDir, except that it stops at the
                // first character that is not a digit, NUL or space.
                for (i = 0; i < 10; i++)
                {
                    if (((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] < '0') || (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] > '9')) &&
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[i] != ' '))
                    {
                        NonAlpha = true;
                        break;
                    }
                }

                if (!NonAlpha)
                {
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = false;

                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[0]) &&
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[1]))
                    {

                        // Letters in ppnam_parse are tried against the first post_dir byte; unlike
                        // the pre-direction case, a hit here sets CurrentWeight.reverseDirection
                        // to 0.
                        for (i = 0; i < 10; i++)
                        {
                            if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[i] >= 'A') && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[i] <= 'Z'))
                            {
                                if (stack_record.post_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[i])
                                {
                                    CurrentWeight.nPostDirWeight = Weight1_Perfect;
                                    CurrentWeight.reverseDirection = 0;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reverseDirection = 1;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = false;
                                    return;
                                }
                            }
                        }
                    }

                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[0]) &&
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[1]))
                    {
                        // The parsed primary number is searched over its first eight characters
                        // only, and a hit here sets CurrentWeight.reverseDirection to 1.
                        for (i = 0; i < 8; i++)
                        {
                            if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[i] >= 'A') && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[i] <= 'Z'))
                            {
                                if (stack_record.post_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[i])
                                {
                                    CurrentWeight.nPostDirWeight = Weight1_Perfect;
                                    CurrentWeight.reverseDirection = 1;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reverseDirection = 1;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = false;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            // In this case the input has no post-direction but the record does, and ppnam ends in
            // the record's post_dir letter. That letter becomes inputData.sPostDir and is
            // overwritten with NUL in ppnam, so the comparison below can score it perfect.
            if (AddrCode.Parser.CAccuParser.PuertoRico)
            {
                if ((inputData.sPostDir == "") && m_RecordDataWork.sPostDir != "" && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.PRDirectionID == 1)
                {
                    //DirectionID is 1 if we have an unknown P or N as the last character of the street name
                    if (stack_record.post_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[AddrCode.CAccuTools.CAccuTools.CharArrayLen(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam) - 1])
                    {
                        inputData.sPostDir = System.Text.Encoding.ASCII.GetString(stack_record.post_dir, 0, 1);
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[AddrCode.CAccuTools.CAccuTools.CharArrayLen(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam) - 1] = '\0';
                    }
                }
            }

            // This is a case-insensitive comparison, so two empty post-directions also score
            // perfect.
            if (string.Compare(inputData.sPostDir, m_RecordDataWork.sPostDir, true) == 0)
            {
                CurrentWeight.nPostDirWeight = Weight1_Perfect;
            }
            else if ((inputData.sPostDir != "") && (m_RecordDataWork.sPostDir != ""))
            {
                // Both sides have a post-direction and they differ, so the length combination
                // chooses the rule, as in WeighPreDir.
                if ((inputData.sPostDir.Length == 1) && (m_RecordDataWork.sPostDir.Length > 1))
                {
                    if ((inputData.sPostDir == "N") && ((m_RecordDataWork.sPostDir == "NE") || (m_RecordDataWork.sPostDir == "NW")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if ((inputData.sPostDir == "S") && ((m_RecordDataWork.sPostDir == "SE") || (m_RecordDataWork.sPostDir == "SW")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if ((inputData.sPostDir == "E") && ((m_RecordDataWork.sPostDir == "NE") || (m_RecordDataWork.sPostDir == "SE")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if ((inputData.sPostDir == "W") && ((m_RecordDataWork.sPostDir == "SW") || (m_RecordDataWork.sPostDir == "NW")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if (inputData.sPostDir != "")
                    {
                        CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                    }
                    else if ((m_RecordDataWork.sPostDir[0] != ' ') && (m_RecordDataWork.sPostDir[0] != (Char)0))
                    {
                        CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                    }

                    if (CurrentWeight.nPostDirWeight != 75)
                    {
                        if (m_RecordDataWork.sPostDir == "NE")
                            CurrentWeight.nPostDirWeight = 11;
                        else if (m_RecordDataWork.sPostDir == "SE")
                            CurrentWeight.nPostDirWeight = 21;
                        else if (m_RecordDataWork.sPostDir == "NW")
                            CurrentWeight.nPostDirWeight = 12;
                        else if (m_RecordDataWork.sPostDir == "SW")
                            CurrentWeight.nPostDirWeight = 22;
                        else
                            CurrentWeight.nPostDirWeight = 5;
                    }

                }
                else if ((inputData.sPostDir.Length == 1) && (m_RecordDataWork.sPostDir.Length == 1))
                {
                    Boolean appendFlag = false;

                    // If the address weight is not yet perfect, the last non-blank character of
                    // str_name is found by scanning back from index 28. When that character stands
                    // alone after a space and equals ppst1[0], nAddrWeight becomes perfect and
                    // appendFlag is set. For example, str_name "MAIN N" with ppst1 "N " matches.
                    // The scan stops at the first non-blank character either way.
                    if (CurrentWeight.nAddrWeight < Weight1_Perfect)
                    {
                        for (Int16 i = 28; i >= 0; i--)
                        {
                            if ((stack_record.str_name[i] != 32) && (stack_record.str_name[i] != (Char)0))
                            {
                                if ((i > 0) && (stack_record.str_name[i - 1] == 32))
                                {
                                    if (stack_record.str_name[i] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0])
                                    {
                                        CurrentWeight.nAddrWeight = Weight1_Perfect;
                                        appendFlag = true;
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }

                    // The post-direction scores perfect when appendFlag is set, or when the record
                    // has no pre_dir and a post_dir equal to both ppre1 characters, so a direction
                    // the parser took as a pre-direction still matches.
                    if ((stack_record.post_dir[0] != 32) && (stack_record.pre_dir[0] == 32) && ((stack_record.post_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0]) && (stack_record.post_dir[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1])) || appendFlag)
                    {
                        CurrentWeight.nPostDirWeight = Weight1_Perfect;
                    }
                    else if (inputData.sPostDir != "")
                    {
                        CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                    }
                    else if ((m_RecordDataWork.sPostDir[0] != ' ') && (m_RecordDataWork.sPostDir[0] != (Char)0))
                    {
                        CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                    }

                    // Any single-letter outcome short of perfect is fixed at weight 9 with Retcc
                    // 22.
                    if (CurrentWeight.nPostDirWeight != Weight1_Perfect)
                    {
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                        CurrentWeight.nPostDirWeight = 9;
                    }
                }
                else if ((inputData.sPostDir.Length > 1) && (m_RecordDataWork.sPostDir.Length >= 1))
                {
                    // A two-letter input scores 75 for a half match, otherwise it gets the same
                    // code table as in WeighPreDir; e.g. "SE" against "W" gives 40 plus one
                    // mismatch.
                    if ((inputData.sPostDir == "NE") && ((m_RecordDataWork.sPostDir == "N") || (m_RecordDataWork.sPostDir == "E")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if ((inputData.sPostDir == "NW") && ((m_RecordDataWork.sPostDir == "N") || (m_RecordDataWork.sPostDir == "W")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if ((inputData.sPostDir == "SW") && ((m_RecordDataWork.sPostDir == "S") || (m_RecordDataWork.sPostDir == "W")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if ((inputData.sPostDir == "SE") && ((m_RecordDataWork.sPostDir == "S") || (m_RecordDataWork.sPostDir == "E")))
                        CurrentWeight.nPostDirWeight = 75;
                    else if (inputData.sPostDir != "")
                    {
                        CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                    }
                    else if ((m_RecordDataWork.sPostDir[0] != ' ') && (m_RecordDataWork.sPostDir[0] != (Char)0))
                    {
                        CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                    }

                    if (CurrentWeight.nPostDirWeight != 75)
                    {
                        if (m_RecordDataWork.sPostDir == "NE")
                            CurrentWeight.nPostDirWeight = 11;
                        else if (m_RecordDataWork.sPostDir == "SE")
                            CurrentWeight.nPostDirWeight = 21;
                        else if (m_RecordDataWork.sPostDir == "NW")
                            CurrentWeight.nPostDirWeight = 12;
                        else if (m_RecordDataWork.sPostDir == "SW")
                            CurrentWeight.nPostDirWeight = 22;
                        else if (m_RecordDataWork.sPostDir == "N")
                            CurrentWeight.nPostDirWeight = 10;
                        else if (m_RecordDataWork.sPostDir == "S")
                            CurrentWeight.nPostDirWeight = 20;
                        else if (m_RecordDataWork.sPostDir == "E")
                            CurrentWeight.nPostDirWeight = 30;
                        else if (m_RecordDataWork.sPostDir == "W")
                            CurrentWeight.nPostDirWeight = 40;
                        else
                            CurrentWeight.nPostDirWeight = 5;
                    }

                }
                else if (inputData.sPostDir != "")
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }
                else if ((m_RecordDataWork.sPostDir[0] != ' ') && (m_RecordDataWork.sPostDir[0] != (Char)0))
                {
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }
            }
            else if ((stack_record.post_dir[0] != 32) && ((stack_record.post_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0]) && (stack_record.post_dir[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[1])))
                CurrentWeight.nPostDirWeight = Weight1_Perfect;
            else if ((stack_record.pre_dir[0] != 32) && ((stack_record.pre_dir[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0]) && (stack_record.pre_dir[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[1])))
            {
                // One side is empty, and the record's post_dir or pre_dir equals both ppst1
                // characters. A hit in the pre_dir also turns a negative nPreDirWeight, left by an
                // earlier pre-direction weighing, into perfect.
                CurrentWeight.nPostDirWeight = Weight1_Perfect;

                if (CurrentWeight.nPreDirWeight < 0)
                    CurrentWeight.nPreDirWeight = Weight1_Perfect;
            }
            else if (inputData.sPostDir != "")
            {
                // The input has a post-direction but the record has none, so only a mismatch is
                // counted.
                CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
            }
            else if ((m_RecordDataWork.sPostDir[0] != ' ') && (m_RecordDataWork.sPostDir[0] != (Char)0))
            {
                // The record has a post-direction missing from the input, so the negative of its
                // code is stored and a mismatch is counted, as in WeighPreDir.
                if (m_RecordDataWork.sPostDir == "NE")
                    CurrentWeight.nPostDirWeight = -11;
                else if (m_RecordDataWork.sPostDir == "SE")
                    CurrentWeight.nPostDirWeight = -21;
                else if (m_RecordDataWork.sPostDir == "NW")
                    CurrentWeight.nPostDirWeight = -12;
                else if (m_RecordDataWork.sPostDir == "SW")
                    CurrentWeight.nPostDirWeight = -22;
                else if (m_RecordDataWork.sPostDir == "N")
                    CurrentWeight.nPostDirWeight = -10;
                else if (m_RecordDataWork.sPostDir == "S")
                    CurrentWeight.nPostDirWeight = -20;
                else if (m_RecordDataWork.sPostDir == "E")
                    CurrentWeight.nPostDirWeight = -30;
                else if (m_RecordDataWork.sPostDir == "W")
                    CurrentWeight.nPostDirWeight = -40;

                CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
            }

            // If there is something that will make us change from good to at least possibly ambiguous, change to possibly ambiguous
            if (CurrentWeight.nPostDirWeight != Weight1_Perfect && CurrentWeight.nPostDirWeight != 0)
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired = true;

        }
        /// <summary>
        /// Sets nUnitWeigh from the input unit against m_RecordDataWork.sUnit and the record's
        /// four-character unit field. When the parser's rebuild flag is set, inputData.sUnit may
        /// first be refilled from punit, or from psnumA when that matches the record unit. Perfect
        /// matches score Weight1_Perfect, and a bare "#" scores 15 or 5 depending on whether the
        /// record has a sec_low value. Other mismatches raise nComponentMatch.
        /// </summary>
        private static void WeighUnit(ref AddrCode.DataLayout.DataLayout.RecordData inputData, ref Weights CurrentWeight, AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC stack_record)//INPUT/OUTPUT
        {
            Int16 i = 0;

            // The first branch handles an input without a unit when there is nothing to rebuild
            // one from: either the parser is not rebuilding, or punit is blank and the record unit
            // does not start like psnumA.
            if ((inputData.sUnit == "") &&
                (!AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.rebuild ||
                    ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] == 0 || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] == ' ')
                    && stack_record.unit[0] != AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA[0])))
            {
                if ((inputData.sUnit != "") && (!AddrCode.ACommon.CytaLixCommon.CheckDesc(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit, 1)) && (m_RecordDataWork.sUnit == ""))
                {
                    CurrentWeight.nUnitWeigh = 10;
                }
                else if ((inputData.sUnit != "") && (inputData.sUnit == "#") && (m_RecordDataWork.sUnit != ""))
                {
                    if ((stack_record.sec_low[0] != 0) && (stack_record.sec_low[0] != ' '))
                        CurrentWeight.nUnitWeigh = 15;
                    else
                        CurrentWeight.nUnitWeigh = 5;
                }
                else if ((inputData.sUnit != "") || (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.secondaryNumberChanged))
                {
                    // An input unit, or a secondary number the parser changed, counts one mismatch
                    // without setting a weight.
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }
                else if (m_RecordDataWork.sUnit != "")
                {
                    // When only the record has a unit, the weight is -5 and one mismatch is
                    // counted.
                    CurrentWeight.nUnitWeigh = -5;
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
                }
            }
            else
            {
                // To rebuild from punit, the loop finds the last character that is neither NUL nor
                // space, and inputData.sUnit becomes punit up to and including it. For example,
                // punit "12B " stops at index 2 and gives "12B". The index stays at 0 or above
                // because punit[0] is known to be non-blank.
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.rebuild && ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] != 32)))
                {
                    for (i = 3; i >= 0; i--)
                    {
                        if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[i] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[i] != ' '))
                        {
                            break;
                        }
                    }

                    inputData.sUnit = System.Text.ASCIIEncoding.ASCII.GetString(System.Text.ASCIIEncoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit, 0, 4), 0, i + 1);
                }
                else if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.rebuild && ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] == 0) || (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] == 32)) && (stack_record.unit[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA[0]))
                {
                    // psnumA is used instead when punit is blank and the record unit's first two
                    // characters equal psnumA's, with trailing NULs and spaces trimmed the same
                    // way.
                    if ((stack_record.unit[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA[0]) && (stack_record.unit[1] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA[1]))
                    {
                        for (i = 3; i >= 0; i--)
                        {
                            if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA[i] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA[i] != 32))
                            {
                                break;
                            }
                        }

                        inputData.sUnit = System.Text.ASCIIEncoding.ASCII.GetString(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA, 0, i + 1);
                    }
                }

                // With an input unit present, NULs in punit become spaces, so the four-character
                // test below can match a record unit that holds spaces.
                if (inputData.sUnit.Length > 0)
                {
                    for (i = 0; i < 4; i++)
                    {
                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[i] == 0)
                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[i] = ' ';
                    }
                }

                // The unit scores perfect when all four punit characters equal the record unit,
                // and otherwise when the strings match case-insensitively.
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] == stack_record.unit[0] && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[1] == stack_record.unit[1] &&
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[2] == stack_record.unit[2] && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[3] == stack_record.unit[3])
                {
                    CurrentWeight.nUnitWeigh = Weight1_Perfect;
                }
                else if (string.Compare(inputData.sUnit, m_RecordDataWork.sUnit, true) == 0)
                {
                    CurrentWeight.nUnitWeigh = Weight1_Perfect;
                }
                else if ((inputData.sUnit != "") && (!AddrCode.ACommon.CytaLixCommon.CheckDesc(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit, 1)) && (m_RecordDataWork.sUnit == ""))
                {
                    // When the input has a unit, the record has none and CheckDesc returns false
                    // for punit, the weight is 10, or 15 for a bare "#" when the record's sec_low
                    // starts with a real character.
                    if ((inputData.sUnit == "#") && ((stack_record.sec_low[0] != 0) && (stack_record.sec_low[0] != ' ')))
                        CurrentWeight.nUnitWeigh = 15;
                    else
                        CurrentWeight.nUnitWeigh = 10;
                }
                else if ((inputData.sUnit != "") && (inputData.sUnit == "#") && (m_RecordDataWork.sUnit != ""))
                {
                    // A bare "#" against a record unit scores 15 when sec_low is set, and 5
                    // otherwise.
                    if ((stack_record.sec_low[0] != 0) && (stack_record.sec_low[0] != ' '))
                        CurrentWeight.nUnitWeigh = 15;
                    else
                        CurrentWeight.nUnitWeigh = 5;
                }
                else if (inputData.sUnit != "")
                {

                    // Any other input unit mismatch only counts one mismatch. A record unit with
                    // no input unit also counts one, but here it gets no -5 weight as in the first
                    // branch.
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;

                }
                else if (m_RecordDataWork.sUnit != "")
                    CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
            }

        }

    }
}
