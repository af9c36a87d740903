/*
 * Ranks pairs of candidate match weights for an address when PO Box records are involved,
 * returning 1 when the first candidate is better, -1 when the second is, and 0, -2 or -3 when
 * neither can be chosen. CompareStreetWithPOBox decides on last-line weight alone and, on a tie,
 * marks the shared parsed record for verification. ComparePOBoxWithPOBox walks a long cascade of
 * weights, range-match codes, record types and DPV flags, consulting the parsed record, the
 * matcher's record stack and the last-line data. The boolean helpers test whether street
 * components scored exactly Weight1_Perfect.
 */
using System;
using AddrCode.Matcher;
using AddrCode.Parser;
using AddrCode.ACommon;
using AddrCode.AddrMem;

namespace AddrCode.Matching.AccuMatchingRule
{
    public static partial class AccuMatchingRule
    {
        /// <summary>
        /// The score every component test treats as a full match; also the bar that both last-line
        /// weights must fall below for the sLLMId == 3 rule.
        /// </summary>
        public const int Weight1_Perfect = 100;

        /// <summary>
        /// Only nLastLineWeight decides: 100 against 90 returns 1, 90 against 100 returns -1. On a
        /// tie no winner is chosen, the parsed record is flagged and 0 is returned.
        /// </summary>
        public static int CompareStreetWithPOBox(Weights Weight1, Weights Weight2, int type)
        {
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else
            {
                //signal PO Box is there, need verification for the PO Box
                CAccuParser.m_rAccuAddrRecord.multiAddrNeedsToVerify = true;
                // Stores each candidate's index and type as chars in the first four slots of
                // addr1trash so the later verification can tell which two candidates tied; readers
                // must cast them back to numbers.
                CAccuParser.m_rAccuAddrRecord.addr1trash[0] = (char)Weight1.index;
                CAccuParser.m_rAccuAddrRecord.addr1trash[1] = (char)Weight1.type;
                CAccuParser.m_rAccuAddrRecord.addr1trash[2] = (char)Weight2.index;
                CAccuParser.m_rAccuAddrRecord.addr1trash[3] = (char)Weight2.type;
                return 0;
            }
        }

        /// <summary>
        /// Because both weights are passed by ref, the resets of mdIndex and Equal_Weigh and the
        /// MultipleResponse flags set here reach the caller. Besides 1, -1 and 0, it returns -2 for
        /// the Puerto Rico multiple-response case and -3 when both candidates are DPV 'Y' and
        /// cannot be separated.
        /// </summary>
        public static int ComparePOBoxWithPOBox(ref Weights Weight1, ref Weights Weight2, int type)
        {
            // Last-line weight decides first, then address weight. Note the asymmetry: a lower
            // address weight loses only when it is under 60, so 80 against 90 falls through to the
            // urbanization checks instead of returning -1.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            else if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)     //if the address has a low weight
                return -1;
            else if (Weight1.nUrbWeight > Weight2.nUrbWeight)                                   // check with urbanization weight
                return 1;
            else if (Weight1.nUrbWeight < Weight2.nUrbWeight)                                   // check with urbanization weight
                return -1;
            else if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0      //checking the firm weight
                && ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2))
                || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0)))    
            {
                // In the firm branch, if no inner condition returns, control falls through to the
                // unit-weight checks below rather than ending the comparison. For type 1, a firm
                // record 'F' beats a non-'H' record, but loses when its secondary and addon ranges
                // both matched.
                if (type == 1)
                {
                    if (Weight1.recType == 'F' && Weight2.recType != 'H')
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        return 1;
                    }
                }
                else if (type == 2)
                {
                    // For type 2, the firm rule applies only when both candidates have the same
                    // CheckComp outcome.
                    if (CheckComp(Weight1) == CheckComp(Weight2))
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        return 1;
                    }
                }
            }
            else if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 && //checking the firm weight
                ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)) 
                || (Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0)))   
                    return -1;

            #region 10/28/2009 acc3 bugzilla #55
            // Unit weight counts only when the first candidate's secondary range matched (code 1)
            // or the second's is code 2. A higher unit weight wins; a lower one loses outright
            // only for type 1.
            if (Weight1.sec_range_match == 1 || Weight2.sec_range_match == 2)
            {
                if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                {
                    if (type == 1)
                        return -1;
                    else
                    {
//10/6/2009: error to stop the matching for transfer data: match case#76
                        if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                        {
                            return 1;
                        }
                    }
                }
                else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                    return 1;
            }
            #endregion
            // A smaller nTieBreakers count is better: 1 against 2 returns 1.
            if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                return 1;
            else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                return -1;
            else if (Weight1.pri_range_match > Weight2.pri_range_match && Weight2.pri_range_match == 1)
            {
                // The second candidate's primary range code is 1 and the first's is higher, so the
                // second wins.
                return -1;
            }
            else if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match == 1)
            {
//10/6/2009 bugzilla issue 37
                if (Weight1.mdIndex == 1)
                    Weight1.mdIndex = 0;
                // Before the first candidate wins on its primary range code of 1, mdIndex and
                // Equal_Weigh are reset to 0 only when they hold 1. The reset is visible to the
                // caller through ref.
                if (Weight1.Equal_Weigh == 1)
                    Weight1.Equal_Weigh = 0;
                return 1;
            }
            else if (Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2)
                || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0)                    // check with Secondary array
            {
                // A better secondary-range code wins outright for type 1. For other types it wins
                // only for a firm record with a non-zero firm weight; otherwise the cascade
                // continues.
                if (type == 1)
                    return 1;
                else
                {
                    if (Weight1.type == 'F' && Weight1.nFirmWeight != 0)
                        return 1;
                }
            }
            // nMatchDiff is compared only when both share the same mdIndex; the smaller difference
            // wins, so 2 against 5 returns 1.
            if (Weight1.nMatchDiff != Weight2.nMatchDiff && Weight1.mdIndex == Weight2.mdIndex)
            {
                if (Weight1.nMatchDiff < Weight2.nMatchDiff)
                    return 1;
                else
                    return -1;
            }
            else if (CheckComp(Weight1) == CheckComp(Weight2))
            {
                // Both candidates have the same CheckComp outcome here. For non-type-1
                // comparisons, record type and unit weight are weighed first.
                if (type != 1)
                {
                    if (Weight1.type == 'F' && Weight1.nFirmWeight == 0)
                        return 0;
                    if (Weight1.type == 'F' && Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                        return 1;
                    // The <= 'H' tests compare character codes, so they hold for 'F' and 'H' as
                    // well as any code below 'H'.
                    if (Weight1.type <= 'H' && Weight2.type == 'S')
                    {
                        if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                            return 1;
                    }
                    else if (Weight1.type <= 'H' && Weight2.type <= 'H')
                    {
                        if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                        {
                            if (type != 1)
                            {
                                if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                    return 1;
                                return -1;
                            }
                            return -1;
                        }
                        if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                            return 1;
                    }
                }

                #region 11/4/2009 bugzilla issue 50
                // A zip classification code of 1 beats 0.
                if (Weight1.zipcodeClassificationCode == 1 && Weight2.zipcodeClassificationCode == 0)
                    return 1;
                else if (Weight1.zipcodeClassificationCode == 0 && Weight2.zipcodeClassificationCode == 1)
                    return -1;
                else if (Weight1.nCS_LEVDis == Weight2.nCS_LEVDis && CAccuParser.PuertoRico)
                {
                    // In Puerto Rico, an equal nCS_LEVDis leaves the choice open, so both
                    // candidates are flagged for a multiple response and -2 is returned.
                    Weight1.MultipleResponse = true;
                    Weight2.MultipleResponse = true;
                    return -2;
                }
                else if (Weight1.DPV == 'Y' && Weight2.DPV == 'N')
                    return 1;
                else if (Weight1.DPV == 'N' && Weight2.DPV == 'Y')
                    return -1;
                else if (Weight1.DPV == 'Y' && Weight2.DPV == 'Y')
                {
                    // When both are DPV 'Y' and of the same record type 'R' or 'P', their stack
                    // entries are fetched by index. When the first six finance bytes agree, the
                    // first wins if CompareStreetData on the four-char addon_low returns 2 or 0,
                    // and loses otherwise.
                    if (Weight1.recType == 'R' && Weight2.recType == 'R')
                    {
                        if (CytaLixCommon.CompareBytes(Matcher.Matcher.m_RecordStack_2.Route[Weight1.index].finance, 0,
                                                            Matcher.Matcher.m_RecordStack_2.Route[Weight2.index].finance, 0, 6) == 0)
                        {
                            if (CytaLixCommon.CompareStreetData(Matcher.Matcher.m_RecordStack_2.Route[Weight1.index].addon_low, 0,
                                                            Matcher.Matcher.m_RecordStack_2.Route[Weight2.index].addon_low, 0, 4) == 2)
                                return 1;
                            else if (CytaLixCommon.CompareStreetData(Matcher.Matcher.m_RecordStack_2.Route[Weight1.index].addon_low, 0,
                                                            Matcher.Matcher.m_RecordStack_2.Route[Weight2.index].addon_low, 0, 4) == 0)
                                return 1;
                            else
                                return -1;
                        }
                    }
                    else if (Weight1.recType == 'P' && Weight2.recType == 'P')
                    {
                        // Same test as for route records, but against the PO Box entries of the
                        // record stack.
                        if (CytaLixCommon.CompareBytes(Matcher.Matcher.m_RecordStack_2.POBox[Weight1.index].finance, 0,
                                                            Matcher.Matcher.m_RecordStack_2.POBox[Weight2.index].finance, 0, 6) == 0)
                        {
                            if (CytaLixCommon.CompareStreetData(Matcher.Matcher.m_RecordStack_2.POBox[Weight1.index].addon_low, 0,
                                                            Matcher.Matcher.m_RecordStack_2.POBox[Weight2.index].addon_low, 0, 4) == 2)
                                return 1;
                            else if (CytaLixCommon.CompareStreetData(Matcher.Matcher.m_RecordStack_2.POBox[Weight1.index].addon_low, 0,
                                                            Matcher.Matcher.m_RecordStack_2.POBox[Weight2.index].addon_low, 0, 4) == 0)
                                return 1;
                            else
                                return -1;
                        }
                    }
                    // Reached when the record types differ, are neither 'R' nor 'P', or the
                    // finance bytes differ; -3 reports two DPV-confirmed candidates that could not
                    // be ranked.
                    return -3;
                }
                #endregion

                #region code for bugsnap #23 & #38
                else if (AddrMem.AddrMem.recData.sLLMId == 3 && (Weight1.nLastLineWeight < Weight1_Perfect && Weight2.nLastLineWeight < Weight1_Perfect))
                    return -1;
                else if (Weight1.nCS_LEVDis > Weight2.nCS_LEVDis)
                    return 1;
                else
                    return -1;
                #endregion
            }
            else //for multiple firm record give preference to DPV Y block
            {
                #region 11/4/2009 bugzilla issue 50
                // Here the CheckComp outcomes differ. DPV 'Y' is preferred first; then, when
                // sLLMId is 3 and neither last-line weight reaches Weight1_Perfect, the second
                // candidate is kept.
                if (Weight1.DPV == 'Y' && Weight2.DPV == 'N')
                    return 1;
                else if (Weight1.DPV == 'N' && Weight2.DPV == 'Y')
                    return -1;
                else if (Weight1.DPV == 'Y' && Weight2.DPV == 'Y')
                    return -3;
                else if (AddrMem.AddrMem.recData.sLLMId == 3 && (Weight1.nLastLineWeight < Weight1_Perfect && Weight2.nLastLineWeight < Weight1_Perfect))
                    return -1;
                #endregion
                
                // Because the outcomes differ in this branch, exactly one of the two calls is
                // true, and the candidate with all direction and suffix components perfect wins.
                if (CheckComp(Weight1))
                    return 1;
                if (CheckComp(Weight2))
                    return -1;
                else
                    return 0;
            }
        }

        /// <summary>
        /// True only when suffix, pre-direction and post-direction all equal Weight1_Perfect; the
        /// address weight itself is not considered.
        /// </summary>
        public static bool CheckComp(Weights CurWeight)
        {
            if (CurWeight.nSuffixWeight == Weight1_Perfect
                && CurWeight.nPreDirWeight == Weight1_Perfect
                && CurWeight.nPostDirWeight == Weight1_Perfect)
                return true;
            return false;
        }
        /// <summary>
        /// Same as CheckComp on one array entry, but the address weight must also be
        /// Weight1_Perfect.
        /// </summary>
        public static bool CheckComponents(Weights[] CurWeight, int index)
        {
            if (CurWeight[index].nAddrWeight == Weight1_Perfect
                && CurWeight[index].nSuffixWeight == Weight1_Perfect && CurWeight[index].nPreDirWeight == Weight1_Perfect
                && CurWeight[index].nPostDirWeight == Weight1_Perfect)
                return true;
            return false;
        }
        /// <summary>
        /// Stricter than CheckComponents: the unit weight must also equal Weight1_Perfect.
        /// </summary>
        public static bool CheckExactMatch(Weights CurWeight)
        {
            if (CurWeight.nAddrWeight == Weight1_Perfect
                && CurWeight.nSuffixWeight == Weight1_Perfect && CurWeight.nPreDirWeight == Weight1_Perfect
                && CurWeight.nPostDirWeight == Weight1_Perfect && CurWeight.nUnitWeigh == Weight1_Perfect)
                return true;
            return false;
        }
        /// <summary>
        /// Matching Requirement Rule
        /// </summary>
        public static bool CheckStreetRecordValidation(Weights[] CurWeight, int index, Int16 limit)
        {
            // Scans the first limit entries, skipping the candidate itself; limit must not exceed
            // the array length. The candidate is rejected if any other street record 'S' is
            // perfect on all components, or if its own primary range code is not 1 while another
            // street record with DPV 'Y' has code 1.
            for (int i = 0; i < limit; i++)
            {
                if (i != index)
                {
                    if (CurWeight[i].type == 'S' && CheckComponents(CurWeight, i))
                        return false;
                    if (CurWeight[index].pri_range_match != 1 && (CurWeight[i].DPV == 'Y' && CurWeight[i].type == 'S' && CurWeight[i].pri_range_match == 1))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Requires an address weight of Weight1_Perfect, then checks only the components present
        /// in the parsed input. A component counts as absent when its first char is a space or NUL.
        /// For example, a blank psuf1 lets a suffix weight of 50 still pass, while a filled psuf1
        /// with that weight returns false.
        /// </summary>
        private static bool FindExactMatch(Weights[] CurWeight, int index)
        {
            if (CurWeight[index].nAddrWeight == Weight1_Perfect)
            {
                if (CAccuParser.m_rAccuAddrRecord.psuf1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.psuf1[0] != 0)
                {
                    if (CurWeight[index].nSuffixWeight < Weight1_Perfect)
                        return false;
                }
                if (CAccuParser.m_rAccuAddrRecord.ppre1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.ppre1[0] != 0)
                {
                    if (CurWeight[index].nPreDirWeight < Weight1_Perfect)
                        return false;
                }
                if (CAccuParser.m_rAccuAddrRecord.ppst1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.ppst1[0] != 0)
                {
                    if (CurWeight[index].nPostDirWeight < Weight1_Perfect)
                        return false;
                }
                return true;
            }
            return false;
        }
    }
}
