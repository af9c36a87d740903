/*
 * Ranks two candidate address matches for a high-rise input, each scored as a Weights record,
 * using three comparison methods that extend the static partial class AccuMatchingRule. The three
 * pairings are high-rise against high-rise default, high-rise against street, and high-rise
 * default against another high-rise default. Each method returns 1 to prefer Weight1, -1 to prefer
 * Weight2 and 0 for a tie, plus the special codes -2, -3 and -4 that the caller must handle. The
 * rules cascade in a fixed order: last-line, address, urbanization and firm weights come first,
 * then secondary and unit weights, tie-breakers, ZIP and DPV codes, and finally CheckComp. Several
 * steps read shared static state (CAccuParser.m_rAccuAddrRecord, CAccuParser.PuertoRico,
 * AccuCityStateParse.inZipCode and AddrMem.AddrMem input data), so the current record must be
 * parsed before any comparison runs. The type argument switches between two rule sets, 1 and 2.
 */
using System;
using System.Text;
using AddrCode.Matcher;
using System.Data;
using AddrCode.Parser;
using AddrCode.FormOut;
using AddrCode.AccuCityStateParse;
using AddrCode.TelreTixTools;
using AddrCode.Cass;
using AddrCode.CassParsing;
using AddrCode.AddrMem;
using AddrCode.DBPool;
using AddrCode.Tracing;


namespace AddrCode.Matching.AccuMatchingRule
{
    public static partial class AccuMatchingRule
    {
        /// <summary>
        /// Compares a high-rise candidate (Weight1) with a high-rise default candidate (Weight2).
        /// Both are taken by value, so the normalization below works on the values as passed.
        /// Whether the caller sees the change depends on how Weights is declared.
        /// </summary>
        static public int CompareHighRiseWithHighRiseDefault(Weights Weight1, Weights Weight2, int type)
        {
            // A secondary range match of 1.5 or 1.2 is folded to 1, because every later test
            // compares against whole values. For example, 1.5 becomes 1 and then satisfies the
            // sec_range_match == 1 checks in the firm and secondary rules.
            if (Weight1.sec_range_match == 1.5 || Weight1.sec_range_match == 1.2)
                Weight1.sec_range_match = 1;
            if (Weight2.sec_range_match == 1.5 || Weight2.sec_range_match == 1.2)
                Weight2.sec_range_match = 1;


            // The first weight that differs decides. Last-line weight wins or loses outright. A
            // higher address weight on Weight1 always wins, but a lower one loses only when it is
            // also below 60, so 70 vs 80 falls through while 50 vs 80 returns -1.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            else if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
                return -1;
            else if (Weight1.nUrbWeight > Weight2.nUrbWeight)
                return 1;
            else if (Weight1.nUrbWeight < Weight2.nUrbWeight)
                return -1;
            else if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0 &&
                (Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2)
                || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
            {
                // This point is reached only when Weight1 has a positive firm weight at least
                // equal to Weight2's, and Weight1's secondary match is 1 (against 0, 1 or 2) or 2
                // (against 0). For type 1, an 'F' recType beats any recType except 'H', unless
                // both its secondary and add-on ranges are 1, which gives -1 instead.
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
                    // For type 2, the firm rule applies only when CheckComp gives the same answer
                    // for both candidates. Any other type value, or an unmet inner condition,
                    // falls through to the later rules.
                    if (CheckComp(Weight1) == CheckComp(Weight2))
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        // When the parsed input's secondaryAddrType is 1 and Weight1's secondary
                        // match is above 2, Weight2 is preferred even though the firm rule
                        // otherwise favors Weight1.
                        if (CAccuParser.m_rAccuAddrRecord.secondaryAddrType == 1 && Weight1.sec_range_match > 2)
                            return -1;
                        return 1;
                    }
                }

            }
            else
            {
                // This mirrors the firm rule from Weight2's side, with the added condition that
                // Weight1's firm weight is below 60.
                if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 &&
                    (Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)
                    || Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0))
                    return -1;
                // A Weight1 with sec_addr_notmatch_firmMatch set to 1 loses at once when the firm
                // rule did not favor it.
                if (Weight1.sec_addr_notmatch_firmMatch == 1)
                    return -1;
            }
            // The secondary-unit block is entered when Weight1's secondary match is 1 or Weight2's
            // is 2. A CheckComp result that is false for Weight1 but true for Weight2 favors
            // Weight2. Next, a secondary match of 1 or 2 against none favors Weight1, and then
            // unit weights decide.
            if (Weight1.sec_range_match == 1 || Weight2.sec_range_match == 2)
            {
                if (!CheckComp(Weight1) && CheckComp(Weight2))
                    return -1;

                if ((Weight1.sec_range_match == 1 || Weight1.sec_range_match == 2) && Weight2.sec_range_match == 0)
                    return 1;

                // A lower unit weight on Weight1 returns -1 for type 1. For other types it returns
                // 1 only in the narrow case tested inside, and otherwise falls through.
                if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                {
                    if (!(type == 1))
                    {
                        if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                        {
                            return 1;
                        }
                    }
                    else
                        return -1;

                }
                else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                {
                    return 1;
                }
                else
                {
                    // When unit weights are equal, Weight1 wins only if its secondary match is 1
                    // and its suiteLinkMatch flag is set.
                    if (Weight1.sec_range_match == 1 && Weight1.suiteLinkMatch)
                        return 1;

                }

            }

            // When Weight1 has primaryNumberChanged or secondaryNumberChanged set to 1, a primary
            // range match of exactly 1 on only one side decides first. After that, any positive
            // secondary match on Weight1 against none on Weight2 favors Weight1.
            if (Weight1.primaryNumberChanged == 1 || Weight1.secondaryNumberChanged == 1)
            {
                if (Weight1.pri_range_match == 1 && Weight2.pri_range_match != 1)
                    return 1;
                if (Weight2.pri_range_match == 1 && Weight1.pri_range_match != 1)
                    return -1;
                if (Weight1.sec_range_match > 0 && Weight2.sec_range_match == 0)
                    return 1;
            }

            // Fewer tie-breakers is better, so 1 vs 3 returns 1. Only equal counts go on to the
            // detailed rules below.
            if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                return 1;
            else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                return -1;
            else
            {
                // This block runs when the global parsed record's
                // InputAddressLineTakenFromUniqueZPlus4 flag is set. It ranks the candidates by
                // their Unique_Zipcode and DPV codes.
                if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                {
                    // When both candidates are non-'U' with DPV 'Y', this branch always returns. A
                    // lower non-zero primary range match wins (1 vs 2 returns 1), then a non-zero
                    // against zero, then the component rules, and if nothing decides, the result
                    // is -1.
                    if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                    {
                        /* start for O2S6414077P1 3 nov 2006 */
                        if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                            return 1;
                        // Weight1 is also taken as the winner when its primary, secondary and
                        // component matches are complete and its directional and suffix weights
                        // are all at Weight1_Perfect.
                        if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                            return 1;
                        /* end for O2S6414077P1 */
                        if (Weight1.nComponentMatch == 1 && Weight1.sec_range_match != 0 && Weight1.nPreDirWeight == Weight1_Perfect && Weight1.nPostDirWeight == Weight1_Perfect && Weight1.nSuffixWeight == Weight1_Perfect)
                            return 1;
                        // A component match on Weight1 alone favors Weight2, and a component match
                        // on Weight2 alone favors Weight1.
                        if (Weight1.nComponentMatch > 0 && Weight2.nComponentMatch == 0)
                            return -1;
                        if (Weight1.nComponentMatch == 0 && Weight2.nComponentMatch > 0)
                            return 1;
                        /* start for O2S6411780P1 7 nov 2006 */
                        if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                            return 1;
                        return -1;
                        /* end for O2S6411780P1 */
                    }
                    // In the mixed cases, a non-'U' Weight1 with DPV 'Y' wins, and a 'U' Weight1
                    // loses to a non-'U' Weight2 with DPV 'Y'. A non-'U' Weight1 with DPV 'N'
                    // against a 'U' Weight2 with DPV 'Y' returns the separate code -3. Any other
                    // mix continues below.
                    if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
                        return 1;
                    if (Weight1.Unique_Zipcode == 'U' && (Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y'))
                        return -1;
                    /****** Start UCAT-426 15/07/2010 ******/
                    if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'N') && (Weight2.Unique_Zipcode == 'U') && (Weight2.DPV == 'Y'))
                        return -3;
                    /****** End UCAT-426 15/07/2010 ******/

                }
                // A lower primary range match value wins only when CheckComp agrees for both
                // candidates. For example, 1 vs 2 returns 1 when CheckComp is true for both, and
                // falls through when it differs.
                if (Weight1.pri_range_match < Weight2.pri_range_match)
                {
                    /* if condition for O2S6415564P1 2 dec 2006 */
                    if (CheckComp(Weight1) == CheckComp(Weight2))
                        return 1;
                }

                // Weight1 has the better secondary match here: 1 against 0 or 2, or 2 against 0.
                // Type 1 accepts that outright. Other types also need unit-weight support: a
                // non-zero unit weight at least equal to Weight2's, 0 against 10, a unit weight of
                // 15, or no secondary match on Weight2.
                if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2)) ||
                    (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
                {
                    if (!(type == 1))
                    {
                        /* start for ADD_3_0c_S_N15B4_4 */
                        if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh && Weight1.nUnitWeigh != 0)
                            return 1;
                        /* end for ADD_3_0c_S_N15B4_4 */
                        if (Weight1.nUnitWeigh == 0 && Weight2.nUnitWeigh == 10)
                            return 1;
                        if (Weight1.nUnitWeigh == 15)
                            return 1;
                        if (Weight2.sec_range_match == 0)
                            return 1;
                    }
                    else
                        return 1;
                }
                // This handles any positive secondary match against none. When secondaryAddrType
                // is not 1, the unit-weight tests apply as they are. When it is 1, they apply only
                // while Weight1's secondary match is at most 3.
                if (Weight1.sec_range_match > 0 && Weight2.sec_range_match == 0)
                {
                    if (!(CAccuParser.m_rAccuAddrRecord.secondaryAddrType == 1))
                    {
                        /* start for ADD_3_0c_S_N15B4_4 */
                        if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh && Weight1.nUnitWeigh != 0)
                            return 1;
                        /* end for ADD_3_0c_S_N15B4_4 */
                        if (Weight1.nUnitWeigh == 0 && Weight2.nUnitWeigh == 10)
                            return 1;
                    }
                    else if (Weight1.sec_range_match <= 3 && Weight2.sec_range_match == 0)
                    {
                        /* start for ADD_3_0c_S_N15B4_4 */
                        if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh && Weight1.nUnitWeigh != 0)
                            return 1;
                        /* end for ADD_3_0c_S_N15B4_4 */
                        if (Weight1.nUnitWeigh == 0 && Weight2.nUnitWeigh == 10)
                            return 1;
                    }
                }
                // A suite-link match on Weight1 with a non-zero unit weight wins over a candidate
                // that has no secondary match.
                if (Weight1.sec_range_match > 0 && Weight2.sec_range_match == 0)
                {
                    if (Weight1.suiteLinkMatch && Weight1.nUnitWeigh != 0)
                        return 1;
                }
                // This is the second unique ZIP+4 pass, reached after the earlier rules failed to
                // decide. The both-'Y' branch repeats the earlier one without the
                // perfect-components check.
                if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                {
                    if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                    {
                        /* start for O2S6414077P1 3 nov 2006 */
                        if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                            return 1;
                        if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                            return 1;
                        /* end for O2S6414077P1 */
                        if (Weight1.nComponentMatch > 0 && Weight2.nComponentMatch == 0)
                            return -1;
                        if (Weight1.nComponentMatch == 0 && Weight2.nComponentMatch > 0)
                            return 1;
                        /* start for O2S6411780P1 7 nov 2006 */
                        if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                            return 1;
                        return -1;
                        /* end for O2S6411780P1 */
                    }
                    // When the first character of inZipCode is a space or zero, only
                    // Unique_Zipcode is checked, and Weight1 is checked first. Two non-'U'
                    // candidates therefore give 1, and two 'U' candidates fall through.
                    if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == ' ' || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0)
                    {
                        /* start for ACE- on 06/04/2009__ */
                        if (Weight1.Unique_Zipcode != 'U')
                            return 1;
                        if (Weight2.Unique_Zipcode != 'U')
                            return -1;
                        /* end for ACE- on 06/04/2009__ */
                    }
                    else
                    {
                        if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
                            return 1;
                        if (Weight1.Unique_Zipcode == 'U' && (Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y'))
                            return -1;
                        /****** Start UCAT-426 15/07/2010 ******/
                        if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'N') && (Weight2.Unique_Zipcode == 'U') && (Weight2.DPV == 'Y'))
                            return -3;
                        /****** End UCAT-426 15/07/2010 ******/
                    }
                }

                // In the final ranking, agreeing CheckComp values lead to the type-letter and
                // unit-weight rules for types other than 1, and anything undecided ties. When
                // CheckComp differs, the side where it is true wins.
                if (CheckComp(Weight1) == CheckComp(Weight2))
                {
                    if (!(type == 1))
                    {
                        // A Weight1 of type 'F' with no firm weight forces a tie before any unit
                        // weights are compared.
                        if (Weight1.type == 'F' && Weight1.nFirmWeight == 0) return 0;
                        if (Weight1.type == 'F' && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                        {
                            if (Weight1.nUnitWeigh > Weight2.nUnitWeigh) return 1;
                        }
                        // Type letters are compared as characters, so <= 'H' covers 'F', 'H' and
                        // every lower letter. A Weight1 in that range against an 'S' Weight2 wins
                        // unless its unit weight is lower.
                        if (Weight1.type <= 'H' && Weight2.type == 'S')
                        {
                            if (!(Weight1.nUnitWeigh < Weight2.nUnitWeigh))
                            {
                                return 1;
                            }
                        }
                        else if (Weight1.type <= 'H' && Weight2.type <= 'H')
                        {
                            // When both type letters are at or below 'H', a lower unit weight
                            // returns -1, except that it returns 1 when neither candidate has a
                            // secondary or firm match. A higher unit weight wins unless Weight1's
                            // secondary match is 3.
                            if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                            {
                                if (!(type == 1))
                                {
                                    if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                    {
                                        return 1;
                                    }
                                    return -1;
                                }
                                else
                                    return -1;
                            }
                            else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh && Weight1.sec_range_match != 3)
                            {
                                return 1;
                            }
                        }
                    }
                    // Any case with agreeing CheckComp that is not decided above is a tie.
                    return 0;
                }
                else if (CheckComp(Weight1))
                    return 1;
                else if (CheckComp(Weight2))
                    return -1;
                else return 0;
            }
        }

        /// <summary>
        /// Compares a high-rise candidate (Weight1) with a street candidate (Weight2). Both are
        /// taken by ref, so the secondary range normalization and the MultipleResponse flags set on
        /// the -2 paths change the caller's values. The method returns 1, -1, 0, or the codes -2,
        /// -3 and -4.
        /// </summary>
        static public int CompareHighRiseWithStreet(ref Weights Weight1, ref Weights Weight2, int type)
        {
            // As in the high-rise/default comparison, a secondary match of 1.5 or 1.2 is folded to
            // 1, and through ref this is written back into the caller's weights.
            if (Weight1.sec_range_match == 1.5 || Weight1.sec_range_match == 1.2)
                Weight1.sec_range_match = 1;
            if (Weight2.sec_range_match == 1.5 || Weight2.sec_range_match == 1.2)
                Weight2.sec_range_match = 1;

            // This is the same leading cascade as the high-rise/default comparison, with one
            // difference: a lower urbanization weight on Weight1 loses only when Weight2's
            // urbanization weight is above 50. For example, 40 vs 45 falls through to the later
            // rules.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            else if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
                return -1;
            else if (Weight1.nUrbWeight > Weight2.nUrbWeight)
                return 1;
            else if (Weight1.nUrbWeight < Weight2.nUrbWeight && Weight2.nUrbWeight > 50)
                return -1;

            else if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0 &&
                            (Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2)
                            || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
            {
                // This is the firm rule as in the other comparisons. For type 2 it has no
                // secondaryAddrType check.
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
                    if (CheckComp(Weight1) == CheckComp(Weight2))
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        return 1;
                    }
                }
            }
            else if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 &&
                            (Weight2.sec_range_match == 1 &&
                            (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)
                     || Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0))
                return -1;


            // This handles directional and suffix conflicts. It applies when both candidates have
            // negative but different predirectional weights (then postdirectional, then suffix)
            // and their address weights are equal. Weight1 wins only if its component match is 1,
            // Weight2's is at least 1, and only Weight1 has a secondary match; otherwise -4 is
            // returned. For example, predirectional weights of -5 and -10 with no secondary on
            // either side give -4.
            if (Weight1.nPreDirWeight < 0 && Weight2.nPreDirWeight < 0 && Weight1.nPreDirWeight != Weight2.nPreDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
            {
                if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 1 &&
                    Weight1.sec_range_match != 0 && Weight2.sec_range_match == 0)
                    return 1;
                else return -4;
            }
            /* 10 nov 2006--for O2S6414077P1_1 */
            else if (Weight1.nPostDirWeight < 0 && Weight2.nPostDirWeight < 0 && Weight1.nPostDirWeight != Weight2.nPostDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
            {
                if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 1 &&
                    Weight1.sec_range_match != 0 && Weight2.sec_range_match == 0)
                    return 1;
                else return -4;
            }
            else if (Weight1.nSuffixWeight < 0 && Weight2.nSuffixWeight < 0 && Weight1.nSuffixWeight != Weight2.nSuffixWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
            {
                if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 1 &&
                    Weight1.sec_range_match != 0 && Weight2.sec_range_match == 0)
                    return 1;
                else return -4;
            }
            else if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == 0)
            {
                // A firm weight equal to Weight1_Perfect on Weight1 against zero on Weight2 wins
                // immediately, before any unit or tie-breaker checks.
                return 1;
            }
            else
            {
                // These unit-weight checks match the high-rise/default comparison, but without the
                // CheckComp split and the suiteLinkMatch step.
                if (Weight1.sec_range_match == 1 || Weight2.sec_range_match == 2)
                {
                    /*start SC_0cS_N14C4fix4 */
                    if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                    {
                        if (!(type == 1))
                        {
                            if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                            {
                                return 1;
                            }
                        }
                        else
                            return -1;
                    }
                    else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                    {
                        return 1;
                    }
                    /*end SC_0cS_N14C4fix4 */
                }
                // How a bare secondary match is treated depends on where the input carried its
                // secondary address. With secondaryAddrInAddress2 at 0 and CheckComp agreeing, a
                // positive secondary match against none favors Weight1.
                if ((CAccuParser.m_rAccuAddrRecord.secondaryAddrInAddress2 == 0) && (CheckComp(Weight1) == CheckComp(Weight2)))
                {
                    if ((Weight1.sec_range_match > 0) && (Weight2.sec_range_match == 0))
                    {
                        return 1;
                    }
                }
                else if (CAccuParser.m_rAccuAddrRecord.secondaryAddrInAddress2 == 1)
                {
                    //Handling the secondarry addr in addr2
                    String a = System.Text.Encoding.ASCII.GetString(AddrMem.AddrMem.inData.iadl1, 0, (Int32)AddrMem.AddrMem.inData.iadl1Len);
                    // This takes the last space-separated word of the first input address line
                    // (iadl1, read for iadl1Len bytes as ASCII). Split returns at least one
                    // element, so an empty line yields an empty word rather than no element.
                    String[] strAdl1 = a.Split(' ');
                    byte[] temp_Adl1 = System.Text.ASCIIEncoding.ASCII.GetBytes(strAdl1[strAdl1.Length - 1].ToString());
                    CWordId tempWordid_Adl1 = new CWordId();
                    // Array.Copy throws ArgumentException if the word is longer than the space
                    // left in caInput. cLen records the number of bytes copied.
                    Array.Copy(temp_Adl1, 0, tempWordid_Adl1.caInput, 0, temp_Adl1.Length);
                    tempWordid_Adl1.cLen = temp_Adl1.Length;
                    // The word record is passed by ref to MarkAsUnknownWord, and its vType is read
                    // afterwards. A vType of 1, together with Weight1 alone having a secondary
                    // match, makes Weight1 win.
                    CTelreTixTools.MarkAsUnknownWord(ref tempWordid_Adl1);
                    if (tempWordid_Adl1.vType == 1 && Weight1.sec_range_match > 0 && Weight2.sec_range_match == 0)
                    {
                        return 1;
                    }
                }
                else if (CAccuParser.m_rAccuAddrRecord.aliasRecordFound)
                {
                    if ((Weight1.sec_range_match > 0) && (Weight2.sec_range_match == 0))
                    {
                        return 1;
                    }
                }
                // Fewer tie-breakers wins here as well. Only equal counts reach the detailed
                // rules.
                if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                    return 1;
                else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                    return -1;
                else
                {
                    // A lower primary range match normally wins when CheckComp agrees, but a zero
                    // against a positive value loses first. For example, 0 vs 2 returns -1, and 1
                    // vs 2 with agreeing CheckComp returns 1.
                    if (Weight1.pri_range_match < Weight2.pri_range_match)
                    {
                        if (Weight1.pri_range_match == 0 && Weight2.pri_range_match > 0)
                            return -1;
                        if (CheckComp(Weight1) == CheckComp(Weight2))
                            return 1;
                    }
                    // With CheckComp agreeing, a better secondary match wins. Because of the >= 2
                    // test, a value of 3 against 0 also counts here.
                    if (CheckComp(Weight1) == CheckComp(Weight2))
                    {
                        if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2))
                                    || (Weight1.sec_range_match >= 2 && Weight2.sec_range_match == 0))
                        {
                            return 1;
                        }
                    }


                    // This unique ZIP+4 block follows the same rules as the second pass of the
                    // high-rise/default comparison, including the check for a blank first
                    // character of inZipCode.
                    if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                    {
                        if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                        {

                            /* start for O2S6414077P1_1 10 nov 2006 */
                            if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                                return 1;
                            if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                                return 1;
                            /* end for O2S6414077P1_1 */

                            if (Weight1.nComponentMatch > 0 && Weight2.nComponentMatch == 0)
                                return -1;
                            if (Weight1.nComponentMatch == 0 && Weight2.nComponentMatch > 0)
                                return 1;
                            /* start for O2S6411780P1 7 nov 2006 */
                            if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                return 1;
                            return -1;
                            /* end for O2S6411780P1 */
                        }
                        if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == ' ' || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0)
                        {
                            /* start for ACE- on 06/04/2009__ */
                            if (Weight1.Unique_Zipcode != 'U')
                                return 1;
                            if (Weight2.Unique_Zipcode != 'U')
                                return -1;
                            /* end for ACE- on 06/04/2009__ */

                        }
                        else
                        {
                            if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
                                return 1;
                            if (Weight1.Unique_Zipcode == 'U' && (Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y'))
                                return -1;
                            /****** Start UCAT-426 15/07/2010 ******/
                            if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'N') && (Weight2.Unique_Zipcode == 'U') && (Weight2.DPV == 'Y'))
                                return -3;
                            /****** End UCAT-426 15/07/2010 ******/
                        }
                    }
                    // When both address weights equal Weight1_Perfect, a candidate with a
                    // component match beats one with no component match that has dropSuffix set to
                    // 1, in either order.
                    if (Weight1.nAddrWeight == Weight1_Perfect && Weight2.nAddrWeight == Weight1_Perfect &&
                        Weight1.nComponentMatch != 0 && Weight2.nComponentMatch == 0 && Weight2.dropSuffix == 1)
                        return -1;
                    else if (Weight1.nAddrWeight == Weight1_Perfect && Weight2.nAddrWeight == Weight1_Perfect &&
                        Weight1.nComponentMatch == 0 && Weight1.dropSuffix == 1 && Weight2.nComponentMatch != 0)
                        return 1;
                    else
                    {
                        // Comp1 and Comp2 cache the CheckComp results. When the suffix and both
                        // directional weights are identical, the type-letter and unit-weight
                        // ranking applies. Otherwise the side whose CheckComp is true wins.
                        bool Comp1 = false;
                        bool Comp2 = false;
                        Comp1 = CheckComp(Weight1);
                        Comp2 = CheckComp(Weight2);
                        /* for SC02cS05c3fix1 on 7/22/2005 */
                        if (Weight1.nSuffixWeight == Weight2.nSuffixWeight && Weight1.nPreDirWeight == Weight2.nPreDirWeight && Weight1.nPostDirWeight == Weight2.nPostDirWeight)
                        {
                            if (!(type == 1))
                            {
                                // For types other than 1, a Weight1 of type 'F' with no firm
                                // weight ties. A Weight1 of type 'F' whose firm weight is at least
                                // Weight2's wins only with a higher unit weight.
                                if (Weight1.type == 'F' && Weight1.nFirmWeight == 0)
                                    return 0;
                                if (Weight1.type == 'F' && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                                {
                                    if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                        return 1;

                                }
                                if (Weight1.type <= 'H' && Weight2.type == 'S')
                                {
                                    if (!(Weight1.nUnitWeigh < Weight2.nUnitWeigh))
                                    {
                                        return 1;
                                    }
                                }
                                else if (Weight1.type <= 'H' && Weight2.type <= 'H')
                                {
                                    // Unlike the high-rise/default comparison, a higher unit
                                    // weight wins here even when Weight1's secondary match is 3.
                                    if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                                    {
                                        if (!(type == 1))
                                        {
                                            if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                            {
                                                return 1;
                                            }
                                            return -1;
                                        }
                                        else
                                            return -1;
                                    }
                                    else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                    {
                                        return 1;
                                    }
                                }
                            }
                            return 0;
                        }
                        else if (Comp1)
                            return 1;
                        else if (Comp2)
                        {
                            return -1;
                        }
                        else
                        {

                            // Nothing separates the candidates at this point, and CheckComp is
                            // false for both. For input flagged PuertoRico, a Weight1 of type 'S'
                            // gives a multiple response when either side has DPV 'Y'. Otherwise a
                            // non-'S' Weight1, and then a non-'S' Weight2, wins, and two 'S'
                            // candidates are a multiple response.
                            if (CAccuParser.PuertoRico)
                            {

                                if (Weight1.type == 'S' && Weight1.DPV == 'Y')
                                {
                                    Weight1.MultipleResponse = true;
                                    Weight2.MultipleResponse = true;
                                    return -2;
                                }
                                else if (Weight1.type == 'S' && Weight2.DPV == 'Y')
                                {
                                    Weight1.MultipleResponse = true;
                                    Weight2.MultipleResponse = true;
                                    return -2;
                                }
                                else if (Weight1.type != 'S')
                                    return 1;
                                else if (Weight2.type != 'S')
                                    return -1;
                                else
                                {
                                    Weight1.MultipleResponse = true;
                                    Weight2.MultipleResponse = true;
                                    return -2;
                                }
                            }
                            else
                            {
                                // Outside Puerto Rico, every such unresolved pair is a multiple
                                // response. Both flags are set through ref, so the caller's
                                // candidates carry them along with the -2 code.
                                Weight1.MultipleResponse = true;
                                Weight2.MultipleResponse = true;
                                return -2;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Compares two high-rise default candidates, taken by value. sec_range_match is used as
        /// passed, with no folding of 1.5 or 1.2. The method returns 1, -1, 0, or the codes -2, -3
        /// and -4, and it never sets MultipleResponse.
        /// </summary>
        static public int CompareHighRiseDefaultWithHighRiseDefault(Weights Weight1, Weights Weight2, int type)
        {
            // A higher last-line weight wins only when Weight1's AllPrimaryZero is 0, or when both
            // are 1. For example, if Weight1 has AllPrimaryZero 1 and Weight2 has 0, a higher
            // last-line weight does not return 1 and goes on to the address comparisons.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight && (Weight1.AllPrimaryZero == 0 || Weight1.AllPrimaryZero == 1 && Weight2.AllPrimaryZero == 1))
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            else if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
                return -1;
            else if (Weight1.nAddrWeight < Weight2.nAddrWeight && (Weight2.nAddrWeight >= Weight1_Perfect && CheckComp(Weight2)))
                return -1;
            else if (Weight1.nUrbWeight > Weight2.nUrbWeight)
                return 1;
            else if (Weight1.nUrbWeight < Weight2.nUrbWeight)
                return -1;
            else if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0 &&
                (Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 ||

        Weight2.sec_range_match == 2)
                || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
            {
                // This is the firm rule as in the other comparisons. For type 2 it has no
                // secondaryAddrType check.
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
                    if (CheckComp(Weight1) == CheckComp(Weight2))
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        return 1;
                    }
                }

            }
            else
            {
                // When the firm rule did not apply, the mirrored firm test can favor Weight2. A
                // perfect firm weight on Weight1 against zero on Weight2 then wins.
                if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 &&
                    (Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2) || Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0))
                    return -1;
                if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == 0)
                    return 1;
            }
            // Negative but different directional or suffix weights with equal address weights
            // always return -4 here. There is none of the secondary-match exception used in the
            // street comparison.
            if (Weight1.nPreDirWeight < 0 && Weight2.nPreDirWeight < 0 && Weight1.nPreDirWeight != Weight2.nPreDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return -4;
            else if (Weight1.nPostDirWeight < 0 && Weight2.nPostDirWeight < 0 && Weight1.nPostDirWeight != Weight2.nPostDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return -4;
            else if (Weight1.nSuffixWeight < 0 && Weight2.nSuffixWeight < 0 && Weight1.nSuffixWeight != Weight2.nSuffixWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return -4;
            else
            {
                // In the unique ZIP+4 block, firmData acts as a tie rule. When firmData is 0 for
                // Weight1 and 1 for Weight2, Weight1 wins, and the reverse case favors Weight2. In
                // the both-'Y' branch this check comes just before the final -1, and in the mixed
                // case it comes before the Unique_Zipcode and DPV checks.
                if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                {
                    if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                    {
                        /* start for O2S6414077P1 2 nov 2006 */
                        if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                            return 1;
                        if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                            return 1;
                        /* end for O2S6414077P1 */
                        if (Weight1.nComponentMatch > 0 && Weight2.nComponentMatch == 0)
                            return -1;
                        if (Weight1.nComponentMatch == 0 && Weight2.nComponentMatch > 0)
                            return 1;
                        /* start for O2S6411780P1 7 nov 2006 */
                        if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                            return 1;
                        /****** Start UCAT-426 15/07/2010 ******/
                        if (Weight1.firmData == 0 && Weight2.firmData == 1)
                            return 1;
                        if (Weight1.firmData == 1 && Weight2.firmData == 0)
                            return -1;
                        return -1;
                        /* end for O2S6411780P1 */
                    }

                    /****** Start UCAT-426 15/07/2010 ******/
                    if (Weight1.firmData == 0 && Weight2.firmData == 1)
                        return 1;
                    if (Weight1.firmData == 1 && Weight2.firmData == 0)
                        return -1;
                    /****** End UCAT-426 15/07/2010 ******/
                    if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
                        return 1;
                    if (Weight1.Unique_Zipcode == 'U' && (Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y'))
                        return -1;
                    /****** Start UCAT-426 15/07/2010 ******/
                    if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'N') && (Weight2.Unique_Zipcode == 'U') && (Weight2.DPV == 'Y'))
                        return -3;
                    /****** End UCAT-426 15/07/2010 ******/


                }
                // When both address weights equal Weight1_Perfect, an altBaseRecord of 'A' on
                // Weight2 only, or on both, favors Weight1. An 'A' on Weight1 loses to a Weight2
                // whose value is neither 'A' nor 'B', so 'A' against 'B' falls through.
                if (Weight1.nAddrWeight == Weight1_Perfect && Weight2.nAddrWeight == Weight1_Perfect)
                {
                    if (Weight1.altBaseRecord != 'A' && Weight2.altBaseRecord == 'A')
                        return 1;
                    if (Weight1.altBaseRecord == 'A' && Weight2.altBaseRecord == 'A')
                        return 1;
                    if (Weight1.altBaseRecord == 'A' && Weight2.altBaseRecord != 'B')
                        return -1;
                }
                // Here unit weight is compared before tie-breakers, the reverse of the order in
                // the other two methods. Tie-breakers are compared only when the unit weights are
                // equal.
                if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                {
                    return -1;
                }
                else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                {
                    return 1;
                }
                else if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                    return 1;
                else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                    return -1;
                else
                {
                    // A lower primary range match value wins when CheckComp agrees for both
                    // candidates.
                    if (Weight1.pri_range_match < Weight2.pri_range_match)
                    {
                        if (CheckComp(Weight1) == CheckComp(Weight2))
                            return 1;
                    }
                    // A better secondary match wins for type 1. For other types, Weight1 must also
                    // be type 'F' with a non-zero firm weight.
                    if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2)) ||
                      (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
                    {
                        if (!(type == 1))
                        {
                            if (Weight1.type == 'F' && Weight1.nFirmWeight != 0)
                                return 1;
                        }
                        else
                            return 1;
                    }
                    if (CheckComp(Weight1) == CheckComp(Weight2))
                    {
                        // custSecUnitDesignator in the input info selects the last rule. At 0,
                        // equal unit weights tie, or return -2 for PuertoRico input, and a
                        // negative weight against zero loses. At 1, a unit weight equal to
                        // Weight1_Perfect against one of 10 or less returns -1, and zero or less
                        // against Weight1_Perfect returns 1. Any other value falls to the final
                        // tie.
                        if (AddrMem.AddrMem.inDataInfo.custSecUnitDesignator == 0)
                        {
                            if (Weight1.nUnitWeigh == Weight2.nUnitWeigh)
                            {
                                if (CAccuParser.PuertoRico)
                                    return -2;
                                return 0;
                            }
                            else if (Weight1.nUnitWeigh < 0 && Weight2.nUnitWeigh == 0)
                                return -1;
                            else if (Weight1.nUnitWeigh == 0 && Weight2.nUnitWeigh < 0)
                                return 1;
                            /* start WDCx4M1 on 28/07/2006 TokenTest-807 */
                            return 0;
                        }
                        else if (AddrMem.AddrMem.inDataInfo.custSecUnitDesignator == 1)
                        {
                            if (Weight1.nUnitWeigh == Weight2.nUnitWeigh)
                                return 0;
                            else if (Weight1.nUnitWeigh == Weight1_Perfect && Weight2.nUnitWeigh <= 10)
                                return -1;
                            else if (Weight1.nUnitWeigh <= 0 && Weight2.nUnitWeigh == Weight1_Perfect)
                                return 1;
                            return 0;
                        }
                        /* end WDCx4M1 on 28/07/2006 TokenTest-807 */
                    }
                    else
                    {
                        // When CheckComp differs, the side where it is true wins. If neither
                        // applies, the comparison ends in a tie.
                        if (CheckComp(Weight1))
                            return 1;
                        if (CheckComp(Weight2))
                            return -1;
                    }
                    return 0;

                }
            }
        }
    }
}
