/*
 * Ranks two candidate address matches against each other by walking a long, fixed cascade of tests
 * over their `Matcher.Weights`: last-line and address weights first, then street length,
 * urbanization, firm, unit and secondary-number states, DPV, primary-range match and finally
 * completeness. The first test that decides returns, so the order of the blocks is part of the
 * ranking and moving one changes results. The tests also read shared parser and memory state
 * (`CAccuParser.m_rAccuAddrRecord`, `AddrMem.AddrMem`, the input ZIP and
 * `Matcher.m_RecordStack_2`), so those must already hold the current input and candidates. A
 * return of 1 favours Weight1 and -1 favours Weight2. The values 0, -2, -3 and -4 come from
 * particular branches, and the -2 branches also set `MultipleResponse` on both weights.
 */
using System;

using AddrCode.Parser;

namespace AddrCode.Matching.AccuMatchingRule
{
    public static partial class AccuMatchingRule
    {
        /// <summary>
        /// Both weights are passed by ref because some branches write back into them. `type`
        /// selects between the type-1 and other variants of the firm, unit and secondary-number
        /// tests further down.
        /// </summary>
        public static int CompareHighRiseDefaultWithStreet(ref Matcher.Weights Weight1, ref Matcher.Weights Weight2, int type)
        {
            // The first four tests settle clear gaps. For example, a last-line weight of 100
            // against 90 with an address weight of at least Weight2's and fewer than 2 component
            // matches gives 1. An address weight of 55 against 80 gives -1 through the under-60
            // test, while 70 against 80 falls through to the later blocks.
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight && Weight1.nAddrWeight >= Weight2.nAddrWeight && Weight1.nComponentMatch < 2)
                return 1;
            else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight && Weight2.AllPrimaryZero == 0)
                return -1;
            else if (Weight1.nAddrWeight > Weight2.nAddrWeight && Weight1.nComponentMatch < Weight2.nComponentMatch)
                return 1;
            else if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
                return -1;
            else
            {
                // Weight2's address weight is at or above Weight1_Perfect and higher than
                // Weight1's. Weight1 stays in the running only when it is itself at
                // Weight1_Perfect with a perfect suffix, which requires Weight2 to be above
                // perfect, such as 110; otherwise Weight2 wins.
                if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight2.nAddrWeight >= Weight1_Perfect)
                {
                    if (Weight1.nAddrWeight == Weight1_Perfect && Weight1.nSuffixWeight == Weight1_Perfect)
                        Weight1.nAddrWeight = Weight1_Perfect;
                    else
                        return -1;
                }
                else
                {
                    // An address weight of exactly 110 that beats Weight2 wins outright. The one
                    // exception is when Weight1's suffix is imperfect and Weight2 is perfect in
                    // both address and suffix.
                    if (Weight1.nAddrWeight > Weight2.nAddrWeight && Weight1.nAddrWeight == 110)
                    {
                        if (Weight1.nAddrWeight == 110 && Weight1.nSuffixWeight != Weight1_Perfect && (Weight2.nAddrWeight == Weight1_Perfect && Weight2.nSuffixWeight == Weight1_Perfect))
                            return -1;

                        return 1;
                    }

                    // if the input primary is the same and there is a match in LastLine, then its likely a multi-match result
                    if (AddrMem.AddrMem.recData.sLLMId == 1 && Weight1.nLastLineWeight == Weight1_Perfect && Weight2.nLastLineWeight == Weight1_Perfect && Weight1.nAddrWeight == Weight1_Perfect && Weight1.nComponentMatch > 1 && Weight2.nAddrWeight < Weight1_Perfect && Weight2.nComponentMatch == 0 && Weight1.DPV == Weight2.DPV)
                        return -1;

                    // A strictly better perfect address wins when its street length equals the
                    // parsed street-name length and every other component weight (last line,
                    // suffix, pre-direction and post-direction) ties with Weight2's.
                    if (Weight1.nAddrWeight > Weight2.nAddrWeight && Weight1.nAddrWeight == Weight1_Perfect && Weight1.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len && Weight1.nLastLineWeight == Weight2.nLastLineWeight && Weight1.nSuffixWeight == Weight2.nSuffixWeight && Weight1.nPreDirWeight == Weight2.nPreDirWeight && Weight1.nPostDirWeight == Weight2.nPostDirWeight)
                    {
                        return 1;
                    }
                }

                // When both addresses are at least perfect but their street lengths differ, the
                // one closer to the parsed street name is preferred. If neither side decides,
                // control falls through to the later tests.
                if (Weight1.nAddrWeight >= Weight1_Perfect && Weight2.nAddrWeight >= Weight1_Perfect && Weight1.streetLen != Weight2.streetLen)
                {
                    // With lengths one apart, the candidate whose length equals the parsed length
                    // wins. For example, a parsed name of length 4 and candidates of length 4 and
                    // 5 give 1. If neither length equals the parsed one, this block does not
                    // decide.
                    if (Math.Abs(Weight1.streetLen - Weight2.streetLen) == 1)
                    {
                        if (Weight1.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len)
                        {
                            return 1;
                        }
                        else if (Weight2.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len)
                        {
                            return -1;
                        }
                    }
                    else if (Math.Abs(Weight1.streetLen - Weight2.streetLen) > 1)
                    {
                        // The candidates' stored street names are byte arrays, so they are decoded
                        // as ASCII and trimmed before being compared with the trimmed parsed name.
                        string str1 = System.Text.Encoding.ASCII.GetString(Matcher.Matcher.m_RecordStack_2.Street[Weight1.index].str_name).Trim();
                        string str2 = System.Text.Encoding.ASCII.GetString(Matcher.Matcher.m_RecordStack_2.Street[Weight2.index].str_name).Trim();
                        string originalStreetName = CAccuTools.CAccuTools.CharArrayToString(CAccuParser.m_rAccuAddrRecord.ppnam).Trim();

                        // An exact name match wins only if it does not have the lower address
                        // weight. If it does, the component-match count is tried next: an exact
                        // match wins when its component-match count is not higher than the other
                        // candidate's.
                        if (originalStreetName.Equals(str1) && Weight1.nAddrWeight >= Weight2.nAddrWeight)
                        {
                            return 1;
                        }
                        else if (originalStreetName.Equals(str2) && Weight2.nAddrWeight >= Weight1.nAddrWeight)
                        {
                            return -1;
                        }
                        else if (originalStreetName.Equals(str1) && Weight1.nComponentMatch <= Weight2.nComponentMatch)
                        {
                            return 1;
                        }
                        else if (originalStreetName.Equals(str2) && Weight2.nComponentMatch <= Weight1.nComponentMatch)
                        {
                            return -1;
                        }
                    }
                }

                // Urbanization weights take part only for Puerto Rico input. A weight of 60 or
                // more that beats the other side decides. Both at -10 is reported as a multi-match
                // with -3.
                if (CAccuParser.PuertoRico)
                {
                    if (Weight1.nUrbWeight > Weight2.nUrbWeight && Weight1.nUrbWeight >= 60) return 1;
                    if (Weight1.nUrbWeight < Weight2.nUrbWeight && Weight2.nUrbWeight >= 60) return -1;

                    if (Weight1.nUrbWeight == -10 && Weight2.nUrbWeight == -10) return -3; //multi match

                    // With no urbanization in the input, equal address weights where both
                    // urbanization weights are 0 give a multi-match. Otherwise a 0 weight beats a
                    // -5 weight.
                    if (AddrMem.AddrMem.inData.iprurbLen == 0 && Weight1.nAddrWeight == Weight2.nAddrWeight && Weight1.nUrbWeight == 0 && Weight2.nUrbWeight == 0) return -3; //multi match
                    if (AddrMem.AddrMem.inData.iprurbLen == 0 && Weight1.nUrbWeight == 0 && Weight2.nUrbWeight == -5) return 1;
                    if (AddrMem.AddrMem.inData.iprurbLen == 0 && Weight1.nUrbWeight == -5 && Weight2.nUrbWeight == 0) return -1;
                }

                // When the street name was found in the alias table, Weight1 loses if its address
                // weight is under 85, whatever Weight2 holds.
                if (CAccuParser.m_rAccuAddrRecord.streetNameFoundInAliasTable == 1)
                {
                    if (Weight1.nAddrWeight < 85) return -1;
                }

                // Because && binds tighter than ||, the secondary-state part reads as: Weight1
                // matched its secondary and Weight2 has no match, a match or an invalid secondary;
                // or Weight1 is invalid and Weight2 has no match. This applies only when Weight1
                // has a positive firm weight at least as large as Weight2's.
                if (Weight1.nFirmWeight >= Weight2.nFirmWeight && Weight1.nFirmWeight > 0 &&
                    (Weight1.sec_range_match == (int)CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH &&
                    (Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH ||
                    Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH ||
                    Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.INVALID_SECONDARY_NUMBER) ||
                    Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.INVALID_SECONDARY_NUMBER
                    && Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH))
                {
                    if (type == 1)
                    {
                        // For type 1, Weight1 wins when its record type is 0x46 and Weight2's is
                        // not 0x48. However, a Weight1 that matched both the secondary number and
                        // the add-on range returns -1 instead.
                        if (Weight1.recType == 0x46 && Weight2.recType != 0x48)
                        {
                            if (Weight1.sec_range_match == (int)CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH && Weight1.addon_range_match == 1)
                                return -1;

                            return 1;
                        }
                    }
                    else if (type == 2)
                    {
                        // For type 2, the same result is given when both candidates agree on
                        // `CheckComp`, and it is subject to the same secondary and add-on
                        // exception.
                        if (CheckComp(Weight1) == CheckComp(Weight2))
                        {
                            if (Weight1.sec_range_match == (int)CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH && Weight1.addon_range_match == 1)
                                return -1;

                            return 1;
                        }
                    }
                }
                else
                {
                    // This is the mirror of the firm test. A Weight1 with a lower firm weight
                    // under 60 loses when Weight2 holds the stronger secondary state.
                    if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 &&
                        (Weight2.sec_range_match == (int)CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH &&
                        (Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH ||
                        Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH ||
                        Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.INVALID_SECONDARY_NUMBER) ||
                        Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.INVALID_SECONDARY_NUMBER &&
                        Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH))
                        return -1;

                    // If neither firm test decided and both firm weights are perfect, Weight1 is
                    // kept.
                    if (Weight1.nFirmWeight == Weight1_Perfect && Weight2.nFirmWeight == Weight1_Perfect)
                        return 1;
                }

                // When the input primary number ends in a letter and no unit was parsed (the first
                // unit character is NUL or a space), a Weight1 of type 0x44 yields to a Weight2 of
                // type 0x53.
                if (Weight1.type == 0x44 && Weight2.type == 0x53 && CAccuParser.m_rAccuAddrRecord.primaryNumberHasTrailingAlpha && (CAccuParser.m_rAccuAddrRecord.punit[0] == 0 || CAccuParser.m_rAccuAddrRecord.punit[0] == ' '))
                {
                    return -1;
                }

                // Between two perfect addresses, `altBaseRecord` values of 0x41 and 0x42 decide
                // the order: Weight1 wins if it is not 0x41 and Weight2 is, and also when both are
                // 0x41.
                if (Weight1.nAddrWeight == Weight1_Perfect && Weight2.nAddrWeight == Weight1_Perfect)
                {
                    if (Weight1.altBaseRecord != 0x41 && Weight2.altBaseRecord == 0x41) return 1;
                    if (Weight1.altBaseRecord == 0x41 && Weight2.altBaseRecord == 0x41) return 1;
                    if (Weight1.altBaseRecord == 0x41 && Weight2.altBaseRecord != 0x42) return -1;
                }

                // Only the first of these three component checks whose condition holds is tested,
                // in the order pre-direction, post-direction, then suffix. The condition is that
                // both candidates have negative, unequal weights for that component while their
                // address weights are equal. It returns -4 unless either side has exactly one
                // component match.
                if (Weight1.nPreDirWeight < 0 && Weight2.nPreDirWeight < 0 && Weight1.nPreDirWeight != Weight2.nPreDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                {
                    if (Weight1.nComponentMatch != 1 && Weight2.nComponentMatch != 1)
                        return -4;
                }
                else if (Weight1.nPostDirWeight < 0 && Weight2.nPostDirWeight < 0 && Weight1.nPostDirWeight != Weight2.nPostDirWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                {
                    if (Weight1.nComponentMatch != 1 && Weight2.nComponentMatch != 1)
                        return -4;
                }
                else if (Weight1.nSuffixWeight < 0 && Weight2.nSuffixWeight < 0 && Weight1.nSuffixWeight != Weight2.nSuffixWeight && Weight1.nAddrWeight == Weight2.nAddrWeight)
                {
                    if (Weight1.nComponentMatch != 1 && Weight2.nComponentMatch != 1)
                        return -4;
                }

                // Unit weights are compared when Weight1 matched its secondary or Weight2's
                // secondary is invalid. In that case the higher unit weight wins, and for type 1 a
                // lower Weight1 unit weight loses.
                if (Weight1.sec_range_match == (int)CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH || Weight2.sec_range_match == (int)CAccuLink.CAccuLink.States.INVALID_SECONDARY_NUMBER)
                {
                    if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                    {
                        if (type != 1)
                        {
                            if (Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH &&
                                Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH &&
                                Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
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
                }

                // The `>` test depends on the numeric order of `CAccuLink.States`. Any state above
                // SECONDARY_NUMBER_NOMATCH, when backed by a suite-link match, beats a Weight1
                // with no secondary match. A negative Weight1 unit weight loses outright.
                if (Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH &&
                    Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH)
                    return -1;
                else if (Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH && 
                    (Weight2.sec_range_match > (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH && Weight2.suiteLinkMatch))
                    return -1;
                else if (Weight1.nUnitWeigh < 0)
                    return -1;
                else
                {
                    // `VerifyDPV` runs on a local built from Weight1 with `Copy`, not on the ref
                    // parameter itself, and only that local's DPVRet and DPVhsx are read here.
                    Matcher.Weights tmpWeight1 = default(Matcher.Weights);
                    tmpWeight1.Copy(ref Weight1, ref tmpWeight1);
                    Matcher.Matcher.VerifyDPV(ref tmpWeight1);
                    
                    if (tmpWeight1.DPVRet == 'D' && tmpWeight1.DPVhsx == 'N')
                    {
                        return -1;
                    }
                    else
                    {
                        // These tests apply only when the input address line was taken from a
                        // unique ZIP+4.
                        if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4)
                        {
                            // When both candidates are non-unique, DPV-confirmed and complete,
                            // primary-range match alone decides. A lower positive value wins, as
                            // does a nonzero value against 0, and a tie goes to the higher or
                            // equal unit weight. Tracing through: 1 against 2 gives 1, 2 against 0
                            // gives 1, and 0 against 2 gives -1.
                            if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y' && CheckComp(Weight1) && CheckComp(Weight2))
                            {
                                if (Weight1.pri_range_match < Weight2.pri_range_match && Weight1.pri_range_match > 0)
                                    return 1;
                                else if (Weight1.pri_range_match != 0 && Weight2.pri_range_match == 0)
                                    return 1;
                                else if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                    return 1;

                                return -1;
                            }

                            // When the input ZIP is blank (its first character is a space or NUL),
                            // the first complete candidate without a unique ZIP is taken, with
                            // Weight1 checked before Weight2.
                            if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == ' ' || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0)
                            {
                                if (CheckComp(Weight1) && CheckComp(Weight2))
                                {
                                    if (Weight1.Unique_Zipcode != 'U') return 1;
                                    if (Weight2.Unique_Zipcode != 'U') return -1;
                                }
                            }
                            else
                            {
                                // When an input ZIP is present, a non-unique, DPV-confirmed
                                // candidate is preferred. A non-unique Weight1 that fails DPV
                                // against a unique, confirmed Weight2 gives a multi-match.
                                if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'Y')
                                    return 1;
                                else if (Weight1.Unique_Zipcode == 'U' && Weight2.Unique_Zipcode != 'U' && Weight2.DPV == 'Y')
                                    return -1;
                                else if (Weight1.Unique_Zipcode != 'U' && Weight1.DPV == 'N' && Weight2.Unique_Zipcode == 'U' && Weight2.DPV == 'Y')
                                    return -3;
                            }
                        }

                        // A `pri_range_match` of 0 loses to values 1 and 2, and a value of 3 loses
                        // to 1. For example, 0 against 1 gives -1, while 0 against 3 falls
                        // through. A value of 2 beats 3 only when the customer primary address has
                        // a fraction.
                        if (Weight1.pri_range_match == 0 && Weight2.pri_range_match < 3)
                            return -1;
                        else if (Weight1.pri_range_match < 3 && Weight2.pri_range_match == 0)
                            return 1;
                        else if (Weight1.pri_range_match == 3 && Weight2.pri_range_match == 1)
                            return -1;
                        else if (Weight1.pri_range_match == 3 && Weight2.pri_range_match == 2 && AddrMem.AddrMem.inDataInfo.custPrimaryAddrHasFraction == 1)
                            return -1;
                        else if (Weight1.pri_range_match == 2 && AddrMem.AddrMem.inDataInfo.custPrimaryAddrHasFraction == 1 && Weight2.pri_range_match == 3)
                            return 1;
                        else if (Weight1.pri_range_match == 1 && Weight2.pri_range_match == 2 &&
                                Weight1.nAddrWeight >= Weight2.nAddrWeight &&
                                Weight1.nLastLineWeight >= Weight2.nLastLineWeight &&
                                Weight1.nSuffixWeight >= Weight2.nSuffixWeight &&
                                Weight1.nPreDirWeight >= Weight2.nPreDirWeight &&
                                Weight1.nPostDirWeight >= Weight2.nPostDirWeight)
                        {
                            return 1;
                        }
                        else if (Weight1.nLastLineWeight < Weight2.nLastLineWeight && Weight2.nLastLineWeight >= Weight1_Perfect && Weight1.nAddrWeight <= Weight2.nAddrWeight)
                            return -1;
                        else if (Weight1.pri_range_match == 1 && Weight2.pri_range_match == 3)
                            return 1;

                        // The lower tie-breaker count wins, and equal counts go on to the
                        // component checks.
                        if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                            return 1;
                        else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                            return -1;

                        // Between two perfect addresses, a candidate with no component matches
                        // that dropped its suffix beats one with component matches. A candidate
                        // with two or more component matches loses to one with fewer than two.
                        if (Weight1.nAddrWeight == Weight1_Perfect && Weight2.nAddrWeight == Weight1_Perfect
                            && Weight1.nComponentMatch != 0 && Weight2.nComponentMatch == 0 && Weight2.dropSuffix == 1)
                            return -1;
                        else if (Weight1.nAddrWeight == Weight1_Perfect && Weight2.nAddrWeight == Weight1_Perfect
                            && Weight1.nComponentMatch >= 2 && Weight2.nComponentMatch < 2)
                            return -1;
                        else if (Weight1.nAddrWeight == Weight1_Perfect && Weight2.nAddrWeight == Weight1_Perfect && Weight1.nComponentMatch == 0 && Weight1.dropSuffix == 1 && Weight2.nComponentMatch != 0)
                            return 1;
                        else
                        {
                            // The two completeness flags are kept for the final choice, which is
                            // made when the suffix and direction weights do not all tie.
                            bool comp1 = false, comp2 = false;
                            comp1 = CheckComp(Weight1);
                            comp2 = CheckComp(Weight2);

                            // A lower primary-range match wins when the unit weight is positive
                            // and not lower, as long as completeness agrees or Weight1 is
                            // complete.
                            if (Weight1.pri_range_match < Weight2.pri_range_match)
                            {
                                if (CheckComp(Weight1) == CheckComp(Weight2) || comp1)
                                {
                                    if (Weight1.nUnitWeigh >= Weight2.nUnitWeigh && Weight1.nUnitWeigh > 0)
                                        return 1;
                                }
                            }

                            // When Weight1 holds the better secondary state and both sides agree
                            // on completeness, type 1 returns 1. Other types require a Weight1 of
                            // type 0x46 with a nonzero firm weight.
                            if (Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_MATCH &&
                                (Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH ||
                                Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.INVALID_SECONDARY_NUMBER) ||
                                Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.INVALID_SECONDARY_NUMBER &&
                                Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH)
                            {
                                if (CheckComp(Weight1) == CheckComp(Weight2))
                                {
                                    if (type != 1)
                                    {
                                        if (Weight1.type == 0x46 && Weight1.nFirmWeight != 0)
                                            return 1;
                                    }
                                    else
                                        return 1;
                                }
                            }

                            // Once suffix and both direction weights tie, type and unit weight
                            // decide. For types other than 1, a Weight1 of type 0x46 with no firm
                            // weight returns 0.
                            if (Weight1.nSuffixWeight == Weight2.nSuffixWeight && Weight1.nPreDirWeight == Weight2.nPreDirWeight && Weight1.nPostDirWeight == Weight2.nPostDirWeight)
                            {
                                if (type != 1)
                                {
                                    if (Weight1.type == 0x46 && Weight1.nFirmWeight == 0)
                                        return 0;
                                    if (Weight1.type == 0x46 && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                                    {
                                        if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                            return 1;
                                    }
                                    // Any record type up to 0x48 beats a 0x53 when its positive
                                    // unit weight is not lower. A perfect-address 0x44 beats a
                                    // 0x53 regardless of unit weight.
                                    if (Weight1.type <= 0x48 && Weight2.type == 0x53)
                                    {
                                        if (Weight1.nUnitWeigh > 0 && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                        {
                                            return 1;
                                        }
                                        if (Weight1.type == 0x44 && Weight2.type == 0x53 && Weight1.nAddrWeight == Weight1_Perfect)
                                            return 1;
                                    }
                                    else if (Weight1.type <= 0x48 && Weight2.type <= 0x48)
                                    {
                                        // Between two types up to 0x48, the higher unit weight
                                        // wins.
                                        if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                                        {
                                            if (type != 1)
                                            {
                                                if (Weight1.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH && 
                                                    Weight2.sec_range_match == (int) CAccuLink.CAccuLink.States.SECONDARY_NUMBER_NOMATCH &&
                                                    Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                                                {
                                                    return 1;
                                                }

                                                return -1;
                                            }

                                            return -1;
                                        }
                                        else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                        {
                                            return 1;
                                        }
                                    }
                                }

                                // As the last step here, equal component-match counts keep Weight1
                                // and otherwise the lower count wins. For example, 1 against 2
                                // gives 1.
                                if (Weight1.nComponentMatch == Weight2.nComponentMatch)
                                    return 1;
                                else if (Weight1.nComponentMatch > Weight2.nComponentMatch)
                                    return -1;
                                else if (Weight1.nComponentMatch < Weight2.nComponentMatch)
                                    return 1;

                                return 0;
                            }
                            else if (comp1)
                                return 1;
                            else if (comp2)
                                return -1;
                            else
                            {
                                // For Puerto Rico input, a 0x53 Weight1 with a DPV-confirmed side
                                // is a multi-match. Otherwise a record type other than 0x53 wins,
                                // checking Weight1 first, which at this point is always 0x53 when
                                // Weight2 is reached.
                                if (CAccuParser.PuertoRico)
                                {
                                    if (Weight1.type == 0x53 && Weight1.DPV == 'Y')
                                    {
                                        Weight1.MultipleResponse = true;
                                        Weight2.MultipleResponse = true;
                                        return -2;
                                    }
                                    else if (Weight1.type == 0x53 && Weight2.DPV == 'Y')
                                    {
                                        Weight1.MultipleResponse = true;
                                        Weight2.MultipleResponse = true;
                                        return -2;
                                    }
                                    else if (Weight1.type != 0x53)
                                    {
                                        return 1;
                                    }
                                    else if (Weight2.type != 0x53)
                                    {
                                        return -1;
                                    }
                                    else
                                    {
                                        Weight1.MultipleResponse = true;
                                        Weight2.MultipleResponse = true;
                                        return -2;
                                    }
                                }
                                else
                                {
                                    // Outside Puerto Rico, two incomplete candidates are both
                                    // flagged through the ref parameters and reported as a
                                    // multi-match.
                                    Weight1.MultipleResponse = true;
                                    Weight2.MultipleResponse = true;
                                    return -2;      //multi match
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
