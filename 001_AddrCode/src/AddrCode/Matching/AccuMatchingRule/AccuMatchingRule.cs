/*
 * Ranks two candidate address-match records, each described by a Matcher.Weights, and returns 1
 * when the first ranks higher, -1 when the second does, 0 for a tie, and -3 or the directionals
 * code from MatchingRules.CompareResult for special outcomes. Each of the three routines walks a
 * fixed ladder of tests and returns at the first test that separates the pair. The ladder runs
 * from last-line, address and urbanization weights to directional and suffix conflicts, firm
 * weight, secondary range match, unique ZIP+4 and DPV flags, tie breakers, and finally record type
 * and unit weight. The variants differ in the order of these tests and in extra checks on add-on
 * records, input ZIP+4, exact matches and suite matches. All of them read static parser state in
 * CAccuParser.m_rAccuAddrRecord and in the AccuCityStateParse input ZIP buffers, so that state
 * must be filled for the current input before any comparison runs. CompareFirmWithFirm also writes
 * the two Plus4 scratch buffers there.
 */
using AddrCode.Parser;
using AddrCode.Temp;
using AddrCode.ACommon;
namespace AddrCode.Matching.AccuMatchingRule
{
    public static partial class AccuMatchingRule
    {
        /// <summary>
        /// The type argument selects variants of the later steps. Type 2 enables an early
        /// firm-and-secondary shortcut. Type 1 lets a better secondary range match win outright and
        /// makes a lower unit weight lose. Other values take the record-type tie-break path.
        /// </summary>
        public static int CompareFirmWithFirm(Matcher.Weights Weight1, Matcher.Weights Weight2, int type)
        {
            // Coarse weights decide on any difference, with one exception: a lower address weight
            // only loses when it is under 60. For example, address weights 70 against 90 skip the
            // -1 and go on to the urbanization test.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            else if ((Weight1.nAddrWeight < Weight2.nAddrWeight) && (Weight1.nAddrWeight < 60))
                return -1;
            else if (Weight1.nUrbWeight > Weight2.nUrbWeight)
                return 1;
            else if (Weight1.nUrbWeight < Weight2.nUrbWeight)
                return -1;
            else if (Weight1.nFirmWeight < 110 && Weight2.nFirmWeight == 110)
                return -1;
            else if (Weight1.nFirmWeight == 110 && Weight2.nFirmWeight != 110)
                return 1;
            else if (Weight1.nFirmWeight == 110 && Weight2.nFirmWeight == 110)
            {
                // Both firm weights are 110 here. Weight1 loses if its AllPrimaryZero is 1 against
                // 0, or if it has no secondary range match while Weight2 has one. Every other pair
                // returns 1, so for two 110 firms the argument order settles the remaining cases.
                if ((Weight1.AllPrimaryZero == 1) && (Weight2.AllPrimaryZero == 0))
                    return -1;
                else if ((Weight1.sec_range_match == 0) && (Weight2.sec_range_match != 0))
                    return -1;
                else
                    return 1;
            }
            else
            {
                // The unique ZIP+4 flag belongs to the current input, not to either weight record.
                // Any path through the branches below that does not return continues to the
                // directional tests.
                if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                {
                    // Both candidates are fully DPV confirmed and neither carries the
                    // all_plus4_within_cm_in_same_zip_valid_secondary marker, so primary range
                    // match decides. A smaller nonzero value wins (2 against 5 returns 1), and a
                    // nonzero value beats zero. Equal values go to unit weight, with equal unit
                    // weights going to Weight1. Anything else returns -1.
                    if ((Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full) &&
                        (Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                    {
                        if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                            return 1;
                        else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                            return 1;
                        else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                            return 1;
                        else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                            return 1;
                        else
                            return -1;
                    }
                    else if ((Weight1.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full)
                            && (Weight2.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full)
                            && ((CAccuParser.m_rAccuAddrRecord.allFirmRecords == (int)MatchingRules.AllReturnedCMRecords.AllRecords_areFirmRecords) ||
                            (CAccuParser.m_rAccuAddrRecord.allFirmRecords == (int)MatchingRules.AllReturnedCMRecords.AllRecords_areNonFirmRecords)))
                    {
                        // Both candidates carry the unique-ZIP marker and are fully confirmed, and
                        // the returned records are all firm or all non-firm, so the plus-4 codes
                        // break the tie. The four digits of each candidate are copied into the
                        // shared Plus4_1 and Plus4_2 arrays so the byte comparer can read them,
                        // and these arrays are overwritten each time this branch runs.
                        CAccuParser.m_rAccuAddrRecord.Plus4_1[0] = Weight1.Plus4_0;
                        CAccuParser.m_rAccuAddrRecord.Plus4_1[1] = Weight1.Plus4_1;
                        CAccuParser.m_rAccuAddrRecord.Plus4_1[2] = Weight1.Plus4_2;
                        CAccuParser.m_rAccuAddrRecord.Plus4_1[3] = Weight1.Plus4_3;
                        CAccuParser.m_rAccuAddrRecord.Plus4_2[0] = Weight2.Plus4_0;
                        CAccuParser.m_rAccuAddrRecord.Plus4_2[1] = Weight2.Plus4_1;
                        CAccuParser.m_rAccuAddrRecord.Plus4_2[2] = Weight2.Plus4_2;
                        CAccuParser.m_rAccuAddrRecord.Plus4_2[3] = Weight2.Plus4_3;
                        // Compares four bytes from offset 0 of each array. Weight1 wins unless the
                        // comparer reports Record1_Primary_Plus4_Is_Greater, so equal plus-4 codes
                        // also go to Weight1.
                        if (CytaLixCommon.CompareAlphaBytesData(CAccuParser.m_rAccuAddrRecord.Plus4_1, 0, CAccuParser.m_rAccuAddrRecord.Plus4_2, 0, 4) != (int)MatchingRules.CompareResult.Record1_Primary_Plus4_Is_Greater)
                            return 1;
                        else
                            return -1;
                    }
                    else if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == (int)'\x0020' || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == '\0')
                    {
                        // The input ZIP starts with a space or NUL, meaning no ZIP was given. A
                        // candidate without the unique-ZIP marker is preferred, and Weight1 is
                        // checked first. When both carry the marker, nothing returns here and the
                        // directional tests decide.
                        if (Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary)
                            return 1;
                        else if ((Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary))
                            return -1;
                    }
                    else
                    {
                        // With an input ZIP present, Weight1 wins if it lacks the marker and is
                        // fully confirmed. Weight2 wins on the same terms when Weight1 has the
                        // marker. A primaries-only Weight1 against a marked, fully confirmed
                        // Weight2 yields -3. All other combinations fall through.
                        if (Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary && Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full)
                            return 1;
                        else if ((Weight1.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (
                            Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary && Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                            return -1;
                        else if ((Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_primaries_only) && (
                                 Weight2.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary && Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                            return -3;
                    }
                }

                // Both predirectional weights are negative but different while address weights
                // tie, so the candidates disagree on a directional and the caller gets the
                // directionals code instead of an ordering. For example, -5 against -10 with
                // address weights 80 and 80 returns that code. Postdirectional and suffix weights
                // are checked the same way.
                if (Weight1.nPreDirWeight < 0 && Weight2.nPreDirWeight < 0 && Weight1.nPreDirWeight != Weight2.nPreDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                    return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
                else if (Weight1.nPostDirWeight < 0 && Weight2.nPostDirWeight < 0 && Weight1.nPostDirWeight != Weight2.nPostDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                    return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
                else if (Weight1.nSuffixWeight < 0 && Weight2.nSuffixWeight < 0 && Weight1.nSuffixWeight != Weight2.nSuffixWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                    return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
                else
                {
                    // Weight1 has a positive firm weight at least as large as Weight2's and a
                    // secondary match of 1 against 0, 1 or 2, or of 2 against 0. Only type 2 acts
                    // on this, returning 1 when CheckComp gives the same answer for both.
                    // Otherwise the firm-weight tests follow.
                    if (
                            ((Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0) &&
                            ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2)) ||
                            (Weight1.sec_range_match == 2 && (Weight2.sec_range_match == 0))))
                       )
                    {
                        if (type == 2)
                        {
                            if (CheckComp(Weight1) == CheckComp(Weight2))
                            {
                                return 1;
                            }
                        }
                    }

                    // A firm weight must be 60 or more to win outright by being higher: 80 against
                    // 70 returns 1, but 50 against 40 continues. A Weight1 under 60 that does not
                    // exceed Weight2 loses when Weight2 has secondary match 1, or 2 against
                    // Weight1's 0. Equal positive firm weights are then settled by the larger
                    // secondary match.
                    if (Weight1.nFirmWeight > Weight2.nFirmWeight && Weight1.nFirmWeight >= 60)
                        return 1;
                    else if ((Weight1.nFirmWeight <= Weight2.nFirmWeight) && (Weight1.nFirmWeight < 60) &&
                            ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)) ||
                            (Weight2.sec_range_match == 2 && (Weight1.sec_range_match == 0))))
                        return -1;
                    else if (Weight1.nFirmWeight < Weight2.nFirmWeight && (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0))
                        return -1;
                    else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight1.sec_range_match > Weight2.sec_range_match)
                        return 1;
                    else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight2.sec_range_match > Weight1.sec_range_match)
                        return -1;
                    else
                    {
                        // Unit weight is compared when Weight1 has secondary match 1 or Weight2
                        // has 2. A lower Weight1 unit weight returns -1 for type 1; for other
                        // types it continues to the tie breakers unless the all-zero condition
                        // below holds.
                        if ((Weight1.sec_range_match == 1) || (Weight2.sec_range_match == 2))
                        {
                            if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                            {
                                if (type == 1)
                                    return -1;
                                else if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                {
                                    return 1;
                                }
                            }
                            else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                            {
                                // A higher Weight1 unit weight wins at once, for example 20
                                // against 10.
                                return 1;
                            }
                        }

                        // Fewer tie breakers ranks higher: 2 against 5 returns 1, and 5 against 2
                        // returns -1.
                        if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                            return 1;
                        else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                            return -1;
                        else
                        {
                            // With equal tie breakers, a smaller primary range match wins only
                            // when CheckComp agrees for both. If CheckComp disagrees, the
                            // CheckComp test at the end decides instead.
                            if (Weight1.pri_range_match < Weight2.pri_range_match)
                            {
                                if (CheckComp(Weight1) == CheckComp(Weight2))
                                    return 1;
                            }

                            // Secondary match 1 beats 0 or 2, and 2 beats 0. Type 1 returns 1 on
                            // that alone. Other types also require Weight1 to be a FIRM_RECORD
                            // with a nonzero firm weight, otherwise the record-type tests follow.
                            if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2))
                                || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
                            {
                                if (type != 1)
                                {
                                    if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight != 0)
                                        return 1;
                                }
                                else
                                    return 1;
                            }

                            // If CheckComp agrees for both, record types settle the pair for types
                            // other than 1, and anything still undecided is a tie. If CheckComp
                            // disagrees, the candidate for which it returns true wins.
                            if (CheckComp(Weight1) == CheckComp(Weight2))
                            {
                                if (type != 1)
                                {
                                    // A firm-record Weight1 with zero firm weight ties
                                    // immediately. One whose firm weight is at least Weight2's
                                    // wins only with a strictly higher unit weight; otherwise the
                                    // group tests below still apply.
                                    if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight == 0)
                                        return 0;
                                    else if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                                    {
                                        if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                            return 1;
                                    }

                                    // The <= tests rely on the numeric order of recordType and
                                    // treat every value up to PRIMARY_KEY_RECORD as one group. A
                                    // record from that group beats a TOMBSTONE_RECORD when its
                                    // unit weight is not lower.
                                    if (Weight1.type <= (int)recordType.PRIMARY_KEY_RECORD && Weight2.type == (int)recordType.TOMBSTONE_RECORD)
                                    {
                                        if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                        {
                                            return 1;
                                        }
                                    }
                                    else if (Weight1.type <= (int)recordType.PRIMARY_KEY_RECORD && Weight2.type <= (int)recordType.PRIMARY_KEY_RECORD)
                                    {
                                        // Between two records of that group, unit weight decides:
                                        // higher returns 1 and lower returns -1. For types other
                                        // than 1, a lower unit weight still returns 1 when both
                                        // secondary matches and both firm weights are zero. Equal
                                        // unit weights reach the tie below.
                                        if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                                        {
                                            if (type == 1)
                                                return -1;
                                            else if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                            {
                                                return 1;
                                            }
                                            return -1;
                                        }
                                        else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                        {
                                            return 1;
                                        }
                                    }
                                }
                                // Reached for type 1 and whenever the record-type rules leave the
                                // pair undecided.
                                return 0;
                            }
                            else if (CheckComp(Weight1))
                                return 1;
                            else if (CheckComp(Weight2))
                                return -1;
                            else
                                return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same ladder as CompareFirmWithFirm in a different order. Directional and suffix
        /// conflicts are tested right after the coarse weights, and the firm-weight tests come
        /// before the unique ZIP+4 tests. Add-on record kinds, the input ZIP+4, CheckExactMatch and
        /// firmData join the checks. A nonzero sec_addr_notmatch_firmMatch on Weight1 blocks
        /// several of its firm-based wins.
        /// </summary>
        public static int CompareFirmWithHighRiseDefault(Matcher.Weights Weight1, Matcher.Weights Weight2, int type)
        {
            // A lower address weight loses only under 60, so 70 against 90 continues to the
            // urbanization test.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            else if ((Weight1.nAddrWeight < Weight2.nAddrWeight) && (Weight1.nAddrWeight < 60))
                return -1;
            else if (Weight1.nUrbWeight > Weight2.nUrbWeight)
                return 1;
            else if (Weight1.nUrbWeight < Weight2.nUrbWeight)
                return -1;
            else if (Weight1.nPreDirWeight < 0 && Weight2.nPreDirWeight < 0 && Weight1.nPreDirWeight != Weight2.nPreDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
            else if (Weight1.nPostDirWeight < 0 && Weight2.nPostDirWeight < 0 && Weight1.nPostDirWeight != Weight2.nPostDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
            else if (Weight1.nSuffixWeight < 0 && Weight2.nSuffixWeight < 0 && Weight1.nSuffixWeight != Weight2.nSuffixWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
            else
            {
                // Uses the same better-or-equal firm and secondary condition as
                // CompareFirmWithFirm. Type 1 returns 1 only when Weight1's recType is the firm
                // kind, Weight2's is not the high-rise primary kind, and
                // sec_addr_notmatch_firmMatch is 0. Type 2 needs CheckComp to agree and that flag
                // to be 0.
                if (
                            ((Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0) &&
                            ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2)) ||
                            (Weight1.sec_range_match == 2 && (Weight2.sec_range_match == 0))))
                       )
                {
                    if (type == 1)
                    {
                        if (Weight1.recType == (int)Declare.AccuRecordType.AccuFirmRecord && Weight2.recType != (int)Declare.AccuRecordType.AccuHirisePrimaryRecord)
                        {
                            if (Weight1.sec_addr_notmatch_firmMatch == 0)
                                return 1;
                        }
                    }
                    else if (type == 2)
                    {
                        if (CheckComp(Weight1) == CheckComp(Weight2))
                        {
                            if (Weight1.sec_addr_notmatch_firmMatch == 0)
                            {
                                return 1;
                            }
                        }
                    }
                }

                // When the input carries a ZIP+4 (its first byte is nonzero), a Weight1 with inzp4
                // equal to 1 wins. Only Weight1 is tested, so Weight2's inzp4 plays no part in
                // this step.
                if (AccuCityStateParse.AccuCityStateParse.inZip4[0] != 0)
                {
                    if (Weight1.inzp4 == 1)
                        return 1;
                }

                // When both firm weights equal Weight1_Perfect, a Weight1 whose alt base record is
                // not ADDON2 beats an ADDON2 Weight2. An ADDON2 Weight1 loses to a Weight2 that is
                // not ADDON1 when CheckComp agrees.
                if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == Weight1_Perfect)
                {
                    if ((Weight1.altBaseRecord != (int)recordType.NON_FIRM_ADDON2_RECORD) && (Weight2.altBaseRecord == (int)recordType.NON_FIRM_ADDON2_RECORD))
                        return 1;
                    else if ((Weight1.altBaseRecord == (int)recordType.NON_FIRM_ADDON2_RECORD) && (Weight2.altBaseRecord != (int)recordType.NON_FIRM_ADDON1_RECORD)
                        && (CheckComp(Weight1) == CheckComp(Weight2)))
                        return -1;
                }


                // Weight1 wins if its firm weight is 60 or more, higher than Weight2's, and
                // sec_addr_notmatch_firmMatch is 0. A lower, sub-60 Weight1 loses to a better
                // Weight2 secondary, and a lower firm weight loses when neither has a secondary
                // match. Equal positive firm weights go by secondary match. Two Weight1_Perfect
                // values, or Weight1_Perfect against 0, go to Weight1.
                if (Weight1.nFirmWeight > Weight2.nFirmWeight && Weight1.nFirmWeight >= 60 && Weight1.sec_addr_notmatch_firmMatch == 0)
                    return 1;
                else if ((Weight1.nFirmWeight < Weight2.nFirmWeight) && (Weight1.nFirmWeight < 60) &&
                        ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)) ||
                        (Weight2.sec_range_match == 2 && (Weight1.sec_range_match == 0))))
                    return -1;
                else if (Weight1.nFirmWeight < Weight2.nFirmWeight && (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0))
                    return -1;
                else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight1.sec_range_match > Weight2.sec_range_match)
                    return 1;
                else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight2.sec_range_match > Weight1.sec_range_match)
                    return -1;
                else if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == Weight1_Perfect)
                    return 1;
                else if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == 0)
                    return 1;
                else
                {
                    // These unique ZIP+4 tests see only pairs the firm weights left open. When the
                    // pair is not both unmarked and fully confirmed, several rules apply in order.
                    // First, a fully confirmed Weight1 passing CheckExactMatch wins. Next,
                    // firmData 0 beats 1. After that, the marker and DPV rules from
                    // CompareFirmWithFirm apply, including the -3 result.
                    if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                    {
                        // When both are unmarked and fully confirmed, Weight1 wins with a smaller
                        // nonzero primary match, a nonzero match against zero, or an equal match
                        // with a unit weight not lower. Otherwise, with no input ZIP, the unmarked
                        // candidate is preferred. With an input ZIP, firmData 0 against 1 returns
                        // 1 and every other case returns -1.
                        if ((Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary)
                                && (Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full) &&
                            (Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary)
                                && (Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                        {
                            if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                                return 1;
                            else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                                return 1;
                            else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                return 1;

                            // A missing input ZIP with both candidates marked leaves this block
                            // without a result, and control continues at the unit-weight step.
                            if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == (int)'\x0020' || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == '\0')
                            {
                                if (Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary)
                                    return 1;
                                else if ((Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary))
                                    return -1;
                            }
                            else
                            {
                                if (Weight1.firmData == 0 && Weight2.firmData == 1)
                                    return 1;
                                else if (Weight1.firmData == 1 && Weight2.firmData == 0)
                                    return -1;
                                else return -1;
                            }
                        }
                        else if ((Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full) && CheckExactMatch(Weight1)) 
                            return 1;
                        else if (Weight1.firmData == 0 && Weight2.firmData == 1)
                            return 1;
                        else if (Weight1.firmData == 1 && Weight2.firmData == 0)
                            return -1;
                        else if (Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary 
                            && Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full)
                            return 1;
                        else if ((Weight1.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (
                                Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary 
                                && Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                            return -1;
                        else if ((Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_primaries_only) && (
                                 Weight2.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary && Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                            return -3;

                    }
                    // Works like the unit-weight step in CompareFirmWithFirm; undecided pairs go
                    // on to the tie breakers.
                    if ((Weight1.sec_range_match == 1) || (Weight2.sec_range_match == 2))
                    {
                        if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                        {
                            if (type == 1)
                                return -1;
                            else if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                            {
                                return 1;
                            }
                        }
                        else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                        {
                            return 1;
                        }
                    }
                    // Fewer tie breakers wins; equal counts fall through to primary range match,
                    // secondary match and record type.
                    if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                        return 1;
                    else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                        return -1;
                    else
                    {
                        if (Weight1.pri_range_match < Weight2.pri_range_match)
                        {
                            if (CheckComp(Weight1) == CheckComp(Weight2))
                                return 1;
                        }

                        // When the better-secondary condition does not hold, a Weight1 with
                        // secondary match 3 and sec_addr_notmatch_firmMatch 1 returns -1.
                        if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2))
                           || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
                        {
                            if (type != 1)
                            {
                                if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight != 0)
                                    return 1;
                            }
                            else
                                return 1;
                        }
                        else if (Weight1.sec_range_match == 3 && Weight1.sec_addr_notmatch_firmMatch == 1)
                            return -1;

                        if (CheckComp(Weight1) == CheckComp(Weight2))
                        {
                            if (type != 1)
                            {
                                if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight == 0)
                                    return 0;
                                else if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                                {
                                    // A firm-record Weight1 whose firm weight is at least
                                    // Weight2's wins with a unit weight not lower. With a lower
                                    // unit weight it still wins at a firm weight of 60 or more and
                                    // loses below that. For example, 70 against 70 with units 10
                                    // against 20 returns 1, while 50 against 50 returns -1.
                                    if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                        return 1;
                                    else
                                    {
                                        if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight >= 60)
                                            return 1;
                                        else return -1;
                                    }
                                }

                                // Applies the same group ordering as CompareFirmWithFirm, again
                                // relying on the numeric order of recordType.
                                if (Weight1.type <= (int)recordType.PRIMARY_KEY_RECORD && Weight2.type == (int)recordType.TOMBSTONE_RECORD)
                                {
                                    if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                    {
                                        return 1;
                                    }
                                }
                                else if (Weight1.type <= (int)recordType.PRIMARY_KEY_RECORD && Weight2.type <= (int)recordType.PRIMARY_KEY_RECORD)
                                {
                                    if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                                    {
                                        if (type == 1)
                                            return -1;
                                        else if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                        {
                                            return 1;
                                        }

                                        return -1;
                                    }
                                    else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                    {
                                        return 1;
                                    }
                                }
                            }
                            // Tie for type 1 and for pairs that neither record type nor unit
                            // weight separate.
                            return 0;
                        }
                        else if (CheckComp(Weight1))
                            return 1;
                        else if (CheckComp(Weight2))
                            return -1;
                        else
                            return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Also ranks add-on record kinds early and weighs suite-link matches. Secondary match
        /// values 1.5 and 1.2 are folded into 1 first, then the coarse, directional and suffix
        /// tests are repeated before the firm, secondary, unit-weight, unique ZIP+4 and record-type
        /// steps.
        /// </summary>
        public static int CompareFirmWithHighRise(Matcher.Weights Weight1, Matcher.Weights Weight2, int type)
        {
            // The comparisons against 1.5 and 1.2 mean sec_range_match can hold fractional values.
            // Folding them into 1 lets every later == 1 test treat them as a plain match.
            if (Weight1.sec_range_match == 1.5 || Weight1.sec_range_match == 1.2)
                Weight1.sec_range_match = 1;
            if (Weight2.sec_range_match == 1.5 || Weight2.sec_range_match == 1.2)
                Weight2.sec_range_match = 1;
            // After the coarse and directional tests, an ADDON2 alt base record loses to an ADDON1
            // one when CheckComp agrees. An ADDON1 Weight1 beats an ADDON2 Weight2 without a
            // CheckComp test.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            else if ((Weight1.nAddrWeight < Weight2.nAddrWeight) && (Weight1.nAddrWeight < 60))
                return -1;
            else if (Weight1.nUrbWeight > Weight2.nUrbWeight)
                return 1;
            else if (Weight1.nUrbWeight < Weight2.nUrbWeight)
                return -1;
            else if (Weight1.nPreDirWeight < 0 && Weight2.nPreDirWeight < 0 && Weight1.nPreDirWeight != Weight2.nPreDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
            else if (Weight1.nPostDirWeight < 0 && Weight2.nPostDirWeight < 0 && Weight1.nPostDirWeight != Weight2.nPostDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
            else if (Weight1.nSuffixWeight < 0 && Weight2.nSuffixWeight < 0 && Weight1.nSuffixWeight != Weight2.nSuffixWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                return (int)MatchingRules.CompareResult.Djist_rCAccuAddrRecord_Directionals;
            else if (Weight1.altBaseRecord == (int)recordType.NON_FIRM_ADDON2_RECORD && Weight2.altBaseRecord == (int)recordType.NON_FIRM_ADDON1_RECORD && CheckComp(Weight1) == CheckComp(Weight2))
                return -1;
            else if (Weight1.altBaseRecord == (int)recordType.NON_FIRM_ADDON1_RECORD && Weight2.altBaseRecord == (int)recordType.NON_FIRM_ADDON2_RECORD)
                return 1;
            else
            {
                // The shortcut condition is wider than in the other variants. It accepts a firm
                // weight that is nonzero rather than positive. It also accepts equal firm weights
                // when both have secondary match 1 and both carry the unique-ZIP marker. The type
                // 1 and type 2 rules that follow are the same as in
                // CompareFirmWithHighRiseDefault.
                if (
                            ((Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight != 0) &&
                            ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2)) ||
                            (Weight1.sec_range_match == 2 && (Weight2.sec_range_match == 0))))

                        || (Weight1.nFirmWeight == Weight2.nFirmWeight && (
                            Weight1.sec_range_match == 1 && Weight2.sec_range_match == 1 && Weight1.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary &&
                            Weight2.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary))
                       )
                {
                    if (type == 1)
                    {
                        if (Weight1.recType == (int)Declare.AccuRecordType.AccuFirmRecord && Weight2.recType != (int)Declare.AccuRecordType.AccuHirisePrimaryRecord)
                        {
                            if (Weight1.sec_addr_notmatch_firmMatch == 0)
                                return 1;
                        }
                    }
                    else if (type == 2)
                    {
                        if (CheckComp(Weight1) == CheckComp(Weight2))
                        {
                            if (Weight1.sec_addr_notmatch_firmMatch == 0)
                            {
                                return 1;
                            }
                        }
                    }
                }

                // An input ZIP+4 together with a Weight1 inzp4 of 1 wins, as in the default
                // variant.
                if (AccuCityStateParse.AccuCityStateParse.inZip4[0] != 0)
                {
                    if (Weight1.inzp4 == 1)
                        return 1;
                }


                // Weight1 loses when its firm weight equals Weight2's or exceeds it by exactly 10,
                // and Weight2 has secondary match 1, or 2 against Weight1's 0. For example, 80
                // against 70 with Weight2 at secondary 1 returns -1, while 90 against 70 moves on.
                // Next, a Weight1 with no suite link and no secondary match loses to a
                // suite-linked Weight2 that has one.
                if ((Weight1.nFirmWeight == Weight2.nFirmWeight || (Weight1.nFirmWeight == Weight2.nFirmWeight + 10)) &&
                        ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)) ||
                        (Weight2.sec_range_match == 2 && (Weight1.sec_range_match == 0))))
                    return -1;
                else if (Weight1.suiteLinkMatch == false && Weight2.suiteLinkMatch == true && Weight2.sec_range_match != 0 && Weight1.sec_range_match == 0)
                    return -1;
                else if (Weight1.nFirmWeight > Weight2.nFirmWeight && Weight1.nFirmWeight >= 60 && Weight1.sec_addr_notmatch_firmMatch == 0)
                    return 1;
                else if ((Weight1.nFirmWeight < Weight2.nFirmWeight) && (Weight1.nFirmWeight < 60) &&
                        ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 || Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2)) ||
                        (Weight2.sec_range_match == 2 && (Weight1.sec_range_match == 0))))
                    return -1;
                else if (Weight1.nFirmWeight < Weight2.nFirmWeight && (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0))
                    return -1;


                else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight1.sec_range_match > Weight2.sec_range_match)
                    return 1;
                else if (Weight1.nFirmWeight == Weight2.nFirmWeight && Weight1.nFirmWeight > 0 && Weight2.sec_range_match > Weight1.sec_range_match)
                    return -1;
                else if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == 0)
                    return 1;
                else
                {

                    // Only pairs the firm ladder above leaves open reach this point; two
                    // Weight1_Perfect values are not settled by that ladder here. In this variant
                    // the unit-weight step runs before the unique ZIP+4 tests.
                    if ((Weight1.sec_range_match == 1) || (Weight2.sec_range_match == 2))
                    {
                        if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                        {
                            if (type == 1)
                                return -1;
                            else if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                            {
                                return 1;
                            }
                        }
                        else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                        {
                            return 1;
                        }
                    }

                    // Uses the unique ZIP+4 rules of the default variant with one difference. When
                    // both candidates are unmarked and fully confirmed but primary match does not
                    // decide, firmData alone settles the pair without looking at the input ZIP: 0
                    // against 1 returns 1, and every other case returns -1.
                    if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                    {
                        if ((Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full)
                            && (Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                        {
                            if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                                return 1;
                            else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                                return 1;
                            else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                return 1;
                            else
                            {
                                if (Weight1.firmData == 0 && Weight2.firmData == 1)
                                    return 1;
                                else if (Weight1.firmData == 1 && Weight2.firmData == 0)
                                    return -1;
                                else return -1;
                            }
                        }
                        else if ((Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full) && CheckExactMatch(Weight1))
                            return 1;
                        else if (Weight1.firmData == 0 && Weight2.firmData == 1)
                            return 1;
                        else if (Weight1.firmData == 1 && Weight2.firmData == 0)
                            return -1;
                        else if (Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary && Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full)
                            return 1;
                        else if ((Weight1.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight2.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary 
                            && Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                            return -1;
                        else if ((Weight1.Unique_Zipcode != (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary) && (Weight1.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_primaries_only) && (
                                 Weight2.Unique_Zipcode == (int)MatchingRules.ChkUniqueZipcode.all_plus4_within_cm_in_same_zip_valid_secondary && Weight2.DPV == (int)MatchingRules.FinalFlag.DPV_Conf_full))
                            return -3;

                    }
                    // Fewer tie breakers wins; equal counts go to primary range match, secondary
                    // match and record type.
                    if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                        return 1;
                    else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                        return -1;
                    else
                    {
                        if (Weight1.pri_range_match < Weight2.pri_range_match)
                        {
                            if (CheckComp(Weight1) == CheckComp(Weight2))
                                return 1;
                        }

                        // Here secondary match 1 also beats 3. When this condition does not hold,
                        // a Weight1 with secondary match 3 and sec_addr_notmatch_firmMatch 1
                        // returns -1.
                        if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2 || Weight2.sec_range_match == 3))
                            || (Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
                        {
                            if (type != 1)
                            {
                                if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight != 0)
                                    return 1;
                            }
                            else
                                return 1;
                        }
                        else if (Weight1.sec_range_match == 3 && Weight1.sec_addr_notmatch_firmMatch == 1)
                            return -1;

                        // If CheckComp disagrees, the candidate for which it returns true wins.
                        if (CheckComp(Weight1) == CheckComp(Weight2))
                        {
                            if (type != 1)
                            {
                                if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight == 0)
                                    return 0;
                                else if (Weight1.type == (int)recordType.FIRM_RECORD && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                                {
                                    // A firm-record Weight1 whose firm weight is at least
                                    // Weight2's wins on a higher unit weight or, failing that, on
                                    // a firm weight of 60 or more. Below 60 it does not lose
                                    // outright but goes on to the group tests.
                                    if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                        return 1;
                                    else
                                    {
                                        if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight >= 60)
                                            return 1;
                                    }
                                }

                                // Record types up to PRIMARY_KEY_RECORD beat a TOMBSTONE_RECORD
                                // when their unit weight is not lower. Between two such records
                                // unit weight decides, as in the other variants.
                                if (Weight1.type <= (int)recordType.PRIMARY_KEY_RECORD && Weight2.type == (int)recordType.TOMBSTONE_RECORD)
                                {
                                    if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                    {
                                        return 1;
                                    }
                                }
                                else if (Weight1.type <= (int)recordType.PRIMARY_KEY_RECORD && Weight2.type <= (int)recordType.PRIMARY_KEY_RECORD)
                                {
                                    if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                                    {
                                        if (type == 1)
                                            return -1;
                                        else if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                        {
                                            return 1;
                                        }

                                        return -1;
                                    }
                                    else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                    {
                                        return 1;
                                    }
                                }
                            }
                            // Tie for type 1 and for pairs that neither record type nor unit
                            // weight separate.
                            return 0;
                        }
                        else if (CheckComp(Weight1))
                            return 1;
                        else if (CheckComp(Weight2))
                            return -1;
                        else
                            return 0;
                    }
                }
            }
        }
    }
}
