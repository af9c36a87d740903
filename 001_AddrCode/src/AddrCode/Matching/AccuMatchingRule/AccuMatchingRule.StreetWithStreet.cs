/*
 * Ranks two scored street candidates for the same input address by walking a long, strictly
 * ordered chain of rules over their Weights fields and shared parser state, and returns the
 * verdict as an int. In mirrored rule pairs, 1 goes with Weight1 holding the stronger value and -1
 * with Weight2. A result of -2 comes with MultipleResponse set on both candidates, and a few tie
 * rules return -3 or 0. Both candidates are passed by ref because some rules change them:
 * VerifyDPV can rewrite DPV, and MultipleResponse and reverseDirection can be set for the caller
 * to see. Rules also read and sometimes write static state on CAccuParser.m_rAccuAddrRecord,
 * AddrMem, AccuCityStateParse and Matcher.m_RecordStack_2, so that state must hold the current
 * input before the call.
 */
using System;
using System.Text;
using AddrCode.Parser;
using AddrCode.Matcher;
using AddrCode.AddrMem;
using AddrCode.CAccuTools;
using AddrCode.CommonMethods;
using AddrCode.AccuWeightsCalculator;
using AddrCode.ACommon;
using AddrCode.Log;
using AddrCode.MemoryManagement;
using AddrCode.UnicodeHandling;
namespace AddrCode.Matching.AccuMatchingRule
{
    public static partial class AccuMatchingRule
    {
        /// <summary>
        /// Compares Weight1 with Weight2. The first rule whose condition holds decides, so moving a
        /// branch changes results: an earlier, broader test hides a later, narrower one. The type
        /// argument picks a case in the firm switch (1 tests recType, 2 tests CheckComp), and
        /// several unit-weight checks run only when type is not 1. Any other type value matches no
        /// switch case. Weight1.index and Weight2.index must be valid positions in
        /// Matcher.m_RecordStack_2.Street, because some rules read stored suffix and last_line
        /// bytes from there.
        /// </summary>
        public static int CompareStreetWithStreet(ref Weights Weight1, ref Weights Weight2, int type)
        {
            // Puerto Rico inputs go through nUrbWeight-based rules first, grouped by DPV pairing.
            // If no branch in the Y/N group or the Y/Y group matches, control falls through to the
            // general rules below. The N/Y group returns on every path.
            if (CAccuParser.PuertoRico)
            {
                // Weight1 has DPV 'Y' and Weight2 has 'N'. First, UrbanIsValid equal to 1 on only
                // one side decides. Then, when iprurbLen is 0 and both address weights are
                // Weight1_Perfect, nUrbWeight values 0, MINUS_FIVE and FIVE are compared. Example:
                // iprurbLen 0, nUrbWeight 0 against MINUS_FIVE, equal CheckComp and both addresses
                // perfect returns -1, even though only Weight1 has DPV 'Y'.
                if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                {
                    if ((Weight1.UrbanIsValid == 1) && (Weight2.UrbanIsValid != 1))
                        return 1;
                    else if ((Weight1.UrbanIsValid != 1) && (Weight2.UrbanIsValid == 1))
                        return -1;
                    else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nUrbWeight == 0) && (Weight2.nUrbWeight == 0) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect)))
                        return 1;
                    else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nUrbWeight == 0) && (Weight2.nUrbWeight == MINUS_FIVE) && (CheckComp(Weight1) == CheckComp(Weight2)) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect)))
                        return -1;
                    else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == 0) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect)))
                        return 1;
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == 0) && (AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == 0) && (Weight1.nUrbWeight == FIVE) && (Weight2.nUrbWeight == FIVE) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect)))
                        return 1;
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) && (Weight1.nUrbWeight == MINUS_SIX) && (Weight2.nUrbWeight == MINUS_SIX) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect)))
                    {
                        // With inUrbanValid set, two perfect addresses that both have nUrbWeight
                        // MINUS_SIX keep Weight1. The next rule keeps Weight1 for a MINUS_FIVE
                        // pair only when both address weights equal CONSTANT_INT_VALUE_220.
                        return 1;
                    }
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) && (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_FIVE) && ((Weight1.nAddrWeight == CONSTANT_INT_VALUE_220) && (Weight2.nAddrWeight == CONSTANT_INT_VALUE_220)))
                    {
                        return 1;
                    }
                    else if ((AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == CONSTANT_INT_VALUE_1) && (((Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_SIX) || (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_FIVE) || (Weight1.nUrbWeight == MINUS_SIX) && (Weight2.nUrbWeight == MINUS_FIVE)) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))))
                    {
                        // When inPRUrbanValid is set, two perfect addresses with nUrbWeight pairs
                        // (MINUS_FIVE, MINUS_SIX), (MINUS_FIVE, MINUS_FIVE) or (MINUS_SIX,
                        // MINUS_FIVE) keep Weight2, even though only Weight1 has DPV 'Y'. Later
                        // rules in this group require inUrbanValid: both nUrbWeight values
                        // strictly between ZERO and 60 favour Weight1, and negative values with
                        // equal CheckComp favour Weight2.
                        return -1;
                    }
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) && (Weight1.nUrbWeight > ZERO) && (Weight1.nUrbWeight < 60) && (Weight2.nUrbWeight > ZERO) && (Weight2.nUrbWeight < 60))
                        return 1;
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) && (Weight1.nUrbWeight < ZERO) && (Weight2.nUrbWeight < ZERO) && (CheckComp(Weight1) == CheckComp(Weight2)))
                        return -1;
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) && (Weight1.nUrbWeight < ZERO) && (Weight2.nUrbWeight > ZERO) && (CheckComp(Weight1) == CheckComp(Weight2)))
                        return -1;
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) && (Weight1.nUrbWeight == Weight1_Perfect))
                        return 1;
                    else if ((AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == CONSTANT_INT_VALUE_1) && (CAccuParser.m_rAccuAddrRecord.urbInStreetName == true) && (Weight1.nUrbWeight == MINUS_SIX) && (Weight2.nUrbWeight == MINUS_SIX) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect)))
                    {
                        // The MINUS_SIX pair left out of the earlier pairing rule is caught here
                        // only when urbInStreetName is true. If that is false, the Y/N group ends
                        // without a return and the general rules decide.
                        return -1;
                    }
                }
                else if ((Weight1.DPV == 'N') && (Weight2.DPV == 'Y'))
                {
                    // Weight1 has DPV 'N' and Weight2 has 'Y'. Weight1 can win through the
                    // UrbanIsValid split, or when iprurbLen is 0 and, on two perfect addresses, it
                    // has nUrbWeight MINUS_FIVE against Weight2's 0. Every other case ends in -1,
                    // so the Weight2 with DPV 'Y' is kept by default.
                    if ((Weight1.UrbanIsValid == 1) && (Weight2.UrbanIsValid != 1))
                        return 1;
                    else if ((Weight1.UrbanIsValid != 1) && (Weight2.UrbanIsValid == 1))
                        return -1;
                    else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nUrbWeight == 0) && (Weight2.nUrbWeight == MINUS_FIVE) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))
                        return -1;
                    else if ((AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == CONSTANT_INT_VALUE_1) && (((Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_SIX) || (Weight1.nUrbWeight == MINUS_SIX) && (Weight2.nUrbWeight == MINUS_SIX) || (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_FIVE) || (Weight1.nUrbWeight == MINUS_SIX) && (Weight2.nUrbWeight == MINUS_FIVE)) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))))
                    {
                        return -1;
                    }
                    else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == 0) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect)))
                        return 1;
                    else
                        return -1;
                }
                else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y'))
                {
                    // Both have DPV 'Y'. When inUrbanValid is set or urbInStreetName is true, a
                    // Weight1 nUrbWeight above FIVE and below 60 returns -1. The later
                    // multiple-response rule uses >= FIVE, so after this branch it can only match
                    // an nUrbWeight equal to FIVE. Example: nUrbWeight 30 returns -1 here.
                    if ((((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) || (CAccuParser.m_rAccuAddrRecord.urbInStreetName == true)) &&
                        (Weight1.nUrbWeight > FIVE) && (Weight1.nUrbWeight < 60)))
                    {
                        return -1;
                    }
                    else if ((AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == CONSTANT_INT_VALUE_1) && (((Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_SIX) || (Weight1.nUrbWeight == MINUS_SIX) && (Weight2.nUrbWeight == MINUS_SIX) || (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_FIVE) || (Weight1.nUrbWeight == MINUS_SIX) && (Weight2.nUrbWeight == MINUS_FIVE)) && ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))))
                    {
                        // The MINUS_FIVE/MINUS_SIX pairings on two perfect addresses cannot be
                        // separated. Both candidates are flagged MultipleResponse through their
                        // ref parameters, and the shared parser record gets multipleResponse true
                        // and Retcc 22 before -2 is returned.
                        Weight1.MultipleResponse = true;
                        Weight2.MultipleResponse = true;
                        CAccuParser.m_rAccuAddrRecord.multipleResponse = Weight1.MultipleResponse = Weight2.MultipleResponse = true;
                        CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                        return -2;
                    }
                    else if (((AccuCityStateParse.AccuCityStateParse.inUrbanValid == CONSTANT_INT_VALUE_1) || (CAccuParser.m_rAccuAddrRecord.urbInStreetName == true)) &&
                        (Weight1.nUrbWeight >= FIVE) && (Weight1.nUrbWeight < 60))
                    {
                        Weight1.MultipleResponse = true;
                        Weight2.MultipleResponse = true;
                        CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                        CAccuParser.m_rAccuAddrRecord.multipleResponse = true;
                        return -2;
                    }
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == 0) && (CAccuParser.m_rAccuAddrRecord.urbInStreetName == false)
                        && (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight != MINUS_FIVE) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))
                    {
                        // With inUrbanValid 0 and urbInStreetName false, two perfect addresses
                        // where only one side has nUrbWeight MINUS_FIVE are split in favour of
                        // that side.
                        return 1;
                    }
                    else if ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == 0) && (CAccuParser.m_rAccuAddrRecord.urbInStreetName == false)
                        && (Weight1.nUrbWeight != MINUS_FIVE) && (Weight2.nUrbWeight == MINUS_FIVE) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))
                    {
                        return -1;
                    }
                    else if (AddrMem.AddrMem.inData.iprurbLen == 0)
                    {
                        // When iprurbLen is 0, two perfect addresses that both have nUrbWeight 0
                        // are split by which one has a perfect last line. If both or neither have
                        // one, control leaves the Puerto Rico block and the general rules below
                        // decide.
                        if ((Weight1.nUrbWeight == 0) && (Weight2.nUrbWeight == 0)
                            && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))
                        {
                            if (Weight1.nLastLineWeight == Weight1_Perfect)
                                return 1;
                            else if (Weight2.nLastLineWeight == Weight1_Perfect)
                                return -1;
                        }
                    }
                }
            }
            // Exactly one candidate has aliasRecordFound 1. When neither has DPV 'Y', both are
            // checked again, and the alias Weight1 wins only if the result is a Y/N pair;
            // otherwise -1 is returned. For every other DPV pairing the alias Weight1 returns 1.
            if ((Weight1.aliasRecordFound == 1) && (Weight2.aliasRecordFound == 0))
            {
                if ((Weight1.DPV == 'N') && (Weight2.DPV == 'N'))
                {
                    // VerifyDPV takes each candidate by ref and may rewrite its DPV field, so the
                    // DPV values read afterwards, here and by the caller, can differ from the ones
                    // passed in.
                    Matcher.Matcher.VerifyDPV(ref Weight1);
                    Matcher.Matcher.VerifyDPV(ref Weight2);
                    if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                        return 1;
                    else
                        return -1;
                }
                else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                    return 1;
                else
                    return 1;
            }
            else if ((Weight1.aliasRecordFound == 0) && (Weight2.aliasRecordFound == 1))
            {
                // Mirror case where only Weight2 has aliasRecordFound 1. With DPV 'Y' on both,
                // Weight2 is kept when none of its pre-direction, post-direction, suffix or
                // address weights is lower than Weight1's, its AlliasAddrDroppingComponents is 0,
                // and it has no more components or a better last line. Otherwise Weight1 wins with
                // an address weight at least as high plus fewer or equal components or a better
                // last line. The third check only adds the case where nComponentMatch is at most 1
                // with a last line at least as good.
                if ((Weight1.DPV == 'N') && (Weight2.DPV == 'N'))
                {
                    Matcher.Matcher.VerifyDPV(ref Weight1);
                    Matcher.Matcher.VerifyDPV(ref Weight2);
                    if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                        return 1;
                    else
                        return -1;
                }
                else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                    return 1;
                else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight2.nPreDirWeight >= Weight1.nPreDirWeight) && (Weight2.nPostDirWeight >= Weight1.nPostDirWeight) && (Weight2.nSuffixWeight >= Weight1.nSuffixWeight) && (Weight2.nAddrWeight >= Weight1.nAddrWeight) 
                    && (Weight2.AlliasAddrDroppingComponents == 0) && ((Weight2.nComponentMatch <= Weight1.nComponentMatch) || (Weight2.nLastLineWeight > Weight1.nLastLineWeight)))
                    return -1;
                else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nAddrWeight >= Weight2.nAddrWeight) && ((Weight1.nComponentMatch <= Weight2.nComponentMatch) || (Weight1.nLastLineWeight > Weight2.nLastLineWeight)))
                    return 1;
                else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nAddrWeight >= Weight2.nAddrWeight) && ((Weight1.nComponentMatch <= Weight2.nComponentMatch) || ((Weight1.nComponentMatch <= 1) && (Weight1.nLastLineWeight >= Weight2.nLastLineWeight)) || (Weight1.nLastLineWeight > Weight2.nLastLineWeight)))
                    return 1;
                else
                    return -1;
            }
            else if ((Weight1.aliasRecordFound == 1) && (Weight2.aliasRecordFound == 1) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (CheckComp(Weight1) == CheckComp(Weight2)))
            {
                // Both have aliasRecordFound 1, equal address weights and the same CheckComp
                // result, so no rule here separates them. Both are flagged MultipleResponse
                // through ref and -2 is returned. Unlike the Puerto Rico Y/Y tie, Retcc and the
                // record's multipleResponse are not touched.
                Weight1.MultipleResponse = true;
                Weight2.MultipleResponse = true;
                return -2;
            }
            else
            {
                // When streetNameFoundInAliasTable is 1, a Weight1 address weight under 85 returns
                // -1 at once, whatever Weight2 scored.
                if (CAccuParser.m_rAccuAddrRecord.streetNameFoundInAliasTable == 1)
                {
                    if (Weight1.nAddrWeight < 85)
                        return -1;
                }
                // Rules for recData.sLLMId values 1, 3 and 2 come first. Under 1 and 3, with equal
                // address weights and component counts, a perfect last line on one side decides.
                // Under 1, when both last lines and Weight1's address are perfect and Weight2 has
                // an imperfect address and no components, Weight1 wins with at most one component
                // and loses with more. Under 3, among perfect addresses, a stateID differing from
                // inState[1] loses while Weight1's last line is at least Weight2's, and a last
                // line of 21 loses to a perfect one. Under 2, the higher last line wins when
                // address and components tie.
                if ((AddrMem.AddrMem.recData.sLLMId == 1) && (Weight1.nComponentMatch == 0) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight != Weight1_Perfect) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (Weight1.nComponentMatch == Weight2.nComponentMatch))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 1) && (Weight1.nLastLineWeight != Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (Weight1.nComponentMatch == Weight2.nComponentMatch))
                    return -1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 1) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch <= 1) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight2.nComponentMatch == 0) && (Weight1.DPV == Weight2.DPV))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 1) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch > 1) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight2.nComponentMatch == 0) && (Weight1.DPV == Weight2.DPV))
                    return -1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 1) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch == 0) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight2.nComponentMatch == 0) && (Weight1.DPV == Weight2.DPV))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 3) && (Weight1.nLastLineWeight != Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (Weight1.nComponentMatch == Weight2.nComponentMatch))
                    return -1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 3) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight != Weight1_Perfect) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (Weight1.nComponentMatch == Weight2.nComponentMatch))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 3) && (Weight1.stateID != AccuCityStateParse.AccuCityStateParse.inState[1]) && (Weight1.nLastLineWeight >= Weight2.nLastLineWeight) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.DPV == Weight2.DPV))
                    return -1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 3) && (Weight2.stateID != AccuCityStateParse.AccuCityStateParse.inState[1]) && (Weight1.nLastLineWeight >= Weight2.nLastLineWeight) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.DPV == Weight2.DPV))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 3) && (Weight1.nLastLineWeight > Weight2.nLastLineWeight) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight != Weight1_Perfect) && (Weight1.DPV == Weight2.DPV))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 3) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == 21) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.DPV == Weight2.DPV))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 3) && (Weight1.nLastLineWeight == 21) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.DPV == Weight2.DPV))
                    return -1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 2) && (Weight1.nLastLineWeight > Weight2.nLastLineWeight) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (Weight1.nComponentMatch == Weight2.nComponentMatch))
                    return 1;
                else if ((AddrMem.AddrMem.recData.sLLMId == 2) && (Weight1.nLastLineWeight < Weight2.nLastLineWeight) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (Weight1.nComponentMatch == Weight2.nComponentMatch))
                    return -1;
                else if ((Weight1.nLastLineWeight == 85) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch != 0) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight2.nComponentMatch == 0) && (Weight1.DPV == Weight2.DPV))
                {
                    if (((Weight1.nLastLineWeight < Weight2.nLastLineWeight) && (Weight1.nComponentMatch > Weight2.nComponentMatch)))
                        return -1;
                    else
                        return 1;
                }
                else if ((Weight1.nLastLineWeight == 85) && (Weight2.nLastLineWeight == Weight1_Perfect) && (AddrMem.AddrMem.recData.sLLMId == 1) && (Weight1.nAddrWeight == Weight1_Perfect) 
                    && (Weight1.nComponentMatch != 0) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight2.nComponentMatch != 0) && (Weight1.DPV == Weight2.DPV))
                {
                    return -1;
                }
                else if ((Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == 85) && (AddrMem.AddrMem.recData.sLLMId == 1) && (Weight1.nAddrWeight == Weight1_Perfect)
                    && (Weight1.nComponentMatch != 0) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight2.nComponentMatch != 0) && (Weight1.DPV == Weight2.DPV))
                {
                    return 1;
                }
                else if ((Weight1.nLastLineWeight == 85) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch == 0) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight1.DPV == Weight2.DPV))
                    return 1;
                else if ((Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == 85) && (Weight1.nAddrWeight < Weight1_Perfect) && (Weight1.nComponentMatch == 0) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight2.nComponentMatch != 0) && (Weight1.DPV == Weight2.DPV))
                {
                    if ((Weight1.nAddrWeight >= CommonConstants.THRESHOLD_80))
                        return 1;
                    else
                        return -1;
                }
                else if ((Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == 85) && (Weight1.nAddrWeight < Weight1_Perfect) && (Weight2.nComponentMatch == 0) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.DPV == Weight2.DPV))
                    return -1;
                else if ((Weight1.stateID != Weight2.stateID) && (Weight1.stateID == AccuCityStateParse.AccuCityStateParse.inState[1]) && (Weight1.nAddrWeight >= CommonConstants.THRESHOLD_60) && (Weight2.nAddrWeight != Weight1_Perfect))
                    return 1;
                else if ((Weight1.nLastLineWeight >= Weight2.nLastLineWeight) && (Weight1.nAddrWeight > Weight2.nAddrWeight) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch == 0) && (Weight2.nComponentMatch == 0))
                    return 1;
                else if ((Weight1.nLastLineWeight > Weight2.nLastLineWeight) && (Weight1.nComponentMatch < Weight2.nComponentMatch))
                    return 1;
                else if ((Weight1.nLastLineWeight < Weight2.nLastLineWeight) && (Weight1.nComponentMatch > Weight2.nComponentMatch))
                    return -1;
                else if ((Weight1.nLastLineWeight > Weight2.nLastLineWeight) && (Weight1.diffFinance == 0) && (Weight2.diffFinance == 1) && (Weight1.nAddrWeight > Weight2.nAddrWeight) && (Weight1.nComponentMatch <= 1))
                {
                    // This rule is reached only after the state rule and the last-line against
                    // component trade-offs have passed. In the state rule, a Weight1 whose stateID
                    // equals inState[1] and differs from Weight2's, with an address weight of at
                    // least THRESHOLD_60, beats an imperfect Weight2. In the trade-offs, a better
                    // last line with fewer components wins and the reverse loses. Here Weight1 has
                    // the better last line, diffFinance 0 against Weight2's 1, a higher address
                    // weight and at most one component.
                    return 1;
                }
                else
                {
                    // When both addresses are perfect, several checks can decide. A base record
                    // with altBaseRecord other than 'A' beats an 'A' one when neither has
                    // components. A dropped suffix loses when component counts are equal. When
                    // street lengths differ by exactly one, the candidate whose streetLen equals
                    // ppnam_parse_len wins. Example: parsed length 8, Weight1.streetLen 8 and
                    // Weight2.streetLen 9 returns 1. If none of these applies, control continues
                    // below.
                    if ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))
                    {
                        if ((Weight1.altBaseRecord != 'A') && (Weight2.altBaseRecord == 'A') && ((Weight1.nComponentMatch == 0) && (Weight2.nComponentMatch == 0)))
                        {
                            return 1;
                        }
                        else if ((Weight1.altBaseRecord == 'A') && (Weight2.altBaseRecord != 'A') && ((Weight1.nComponentMatch == 0) && (Weight2.nComponentMatch == 0)))
                        {
                            return -1;
                        }
                        else if ((Weight1.dropSuffix == 1) && (Weight2.dropSuffix == 0) && (Weight1.nComponentMatch == Weight2.nComponentMatch))
                            return -1;
                        else if ((Weight1.dropSuffix == 0) && (Weight2.dropSuffix == 1) && (Weight2.nComponentMatch == Weight1.nComponentMatch))
                            return 1;
                        else if ((Weight1.streetLen != Weight2.streetLen) && (Weight1.streetLen + 1 == Weight2.streetLen) && (Weight1.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len))
                            return 1;
                        else if ((Weight1.streetLen != Weight2.streetLen) && (Weight2.streetLen + 1 == Weight1.streetLen) && (Weight2.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len))
                            return -1;
                    }
                    // Address-weight rules. A higher Weight1 address with fewer components wins,
                    // and a lower Weight1 address under 60 loses. When Weight2's address reaches
                    // Weight1_Perfect and Weight1's is lower, Weight1 can win only through the
                    // suffix checks inside this branch; otherwise -1 is returned.
                    if ((Weight1.nAddrWeight > Weight2.nAddrWeight) && (Weight1.nComponentMatch < Weight2.nComponentMatch))
                        return 1;
                    else if ((Weight1.nAddrWeight < Weight2.nAddrWeight) && (Weight1.nAddrWeight < 60))
                    {
                        return -1;
                    }
                    else if ((Weight1.nAddrWeight < Weight2.nAddrWeight) && (Weight2.nAddrWeight >= Weight1_Perfect))
                    {
                        // This branch assigns a value and returns nothing, so control leaves the
                        // address-weight chain and goes on to the Puerto Rico rules and the firm
                        // rules.
                        if (((Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nSuffixWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == ZERO)))
                            Weight1.nAddrWeight = Weight1_Perfect;
                        else if ((Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Weight1.nSuffixWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == ZERO) && (Matcher.Matcher.VerifyStreetAndDPV(Weight1) == true) && (Matcher.Matcher.VerifyStreetAndDPV(Weight2) == false))
                        {
                            // Both candidates are passed to VerifyStreetAndDPV. With equal last
                            // lines, a perfect Weight1 suffix against a ZERO Weight2 suffix wins
                            // only if Weight1 passes that check and Weight2 fails it.
                            return 1;
                        }
                        else if ((Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Weight1.nSuffixWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == 5) && (CAccuParser.m_rAccuAddrRecord.dualSuffix == true) && (Weight1.dropSuffix == 0) && (Weight2.dropSuffix == 1))
                        {
                            // dualSuffix case: Weight1 kept its suffix and Weight2 dropped it. The
                            // input's psuf1 is compared with Weight1's stored suffix bytes from
                            // m_RecordStack_2, read as ASCII and trimmed. A blank input suffix or
                            // a mismatch returns -1, and an exact match returns 1.
                            string suffix = CAccuTools.CAccuTools.CharArrayToString(CAccuParser.m_rAccuAddrRecord.psuf1);
                            string parsedData = System.Text.Encoding.ASCII.GetString(Matcher.Matcher.m_RecordStack_2.Street[Weight1.index].suffix);
                            if (parsedData != null)
                                parsedData = parsedData.Trim();
                            if ((suffix == null) || (suffix.Trim().Length == 0))
                                return -1;
                            else if (suffix.Equals(parsedData) == true)
                                return 1;
                            else
                                return -1;
                        }
                        else
                            return -1;
                    }
                    else
                    {
                        // A Weight1 address at THRESHOLD_110 that is above Weight2's wins, unless
                        // its suffix is imperfect while Weight2 has a perfect address and suffix.
                        // A perfect Weight1 address above Weight2's also wins when its streetLen
                        // equals ppnam_parse_len and the last-line, suffix and both direction
                        // weights tie.
                        if ((Weight1.nAddrWeight > Weight2.nAddrWeight) && (Weight1.nAddrWeight == THRESHOLD_110))
                        {
                            if ((Weight1.nAddrWeight == THRESHOLD_110) && (Weight1.nSuffixWeight != Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == Weight1_Perfect))
                                return -1;
                            else
                                return 1;
                        }
                        else if ((Weight1.nAddrWeight > Weight2.nAddrWeight) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len) && (Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Weight1.nSuffixWeight == Weight2.nSuffixWeight) && (Weight1.nPreDirWeight == Weight2.nPreDirWeight) && (Weight1.nPostDirWeight == Weight2.nPostDirWeight))
                        {
                            return 1;
                        }
                    }
                    // Puerto Rico nUrbWeight tie rules. An nUrbWeight of at least 70 that is
                    // higher than the other side's decides. Three cases return -3: both at -10;
                    // both at 0 with iprurbLen 0 and equal address weights; both positive with
                    // pri_range_match 1. When iprurbLen is 0, nUrbWeight 0 beats MINUS_FIVE.
                    if (CAccuParser.PuertoRico)
                    {
                        if ((Weight1.nUrbWeight > Weight2.nUrbWeight) && (Weight1.nUrbWeight >= 70))
                            return 1;
                        else if ((Weight1.nUrbWeight < Weight2.nUrbWeight) && (Weight2.nUrbWeight >= 70))
                            return -1;
                        else if ((Weight1.nUrbWeight == -10) && (Weight2.nUrbWeight == -10))
                            return -3;
                        else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nAddrWeight == Weight2.nAddrWeight) && (Weight1.nUrbWeight == 0) && (Weight2.nUrbWeight == 0))
                            return -3;
                        else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nUrbWeight == 0) && (Weight2.nUrbWeight == MINUS_FIVE))
                            return -1;
                        else if ((AddrMem.AddrMem.inData.iprurbLen == 0) && (Weight1.nUrbWeight == MINUS_FIVE) && (Weight2.nUrbWeight == 0))
                            return 1;
                        else if ((Weight1.nUrbWeight > 0) && (Weight2.nUrbWeight > 0) && (Weight1.pri_range_match == 1) && (Weight2.pri_range_match == 1))
                            return -3;
                    }
                    // Firm rules apply when Weight1's nFirmWeight is positive and not below
                    // Weight2's, and Weight1's sec_range_match is 1, or 2 against Weight2's 0.
                    // Case 1 decides only when Weight1.recType is 'F' and Weight2's is not 'H'.
                    // Case 2 decides only when both CheckComp results agree. In either case, a
                    // Weight1 with sec_range_match and addon_range_match both 1 returns -1, and
                    // any other returns 1. Otherwise break leaves the switch and the direction
                    // rules run.
                    if ((Weight1.nFirmWeight >= Weight2.nFirmWeight) && (Weight1.nFirmWeight > 0) && 
                        (((Weight1.sec_range_match == 1) && ((Weight2.sec_range_match == 0) || (Weight2.sec_range_match == 1) || (Weight2.sec_range_match == 2))) || ((Weight1.sec_range_match == 2) && (Weight2.sec_range_match == 0))))
                    {
                        switch (type)
                        {
                            case 1:
                                {
                                    if ((Weight1.recType == 'F') && (Weight2.recType != 'H'))
                                    {
                                        if ((Weight1.sec_range_match == 1) && (Weight1.addon_range_match == 1))
                                            return -1;
                                        else
                                            return 1;
                                    }
                                    break;
                                }
                            case 2:
                                {
                                    if (CheckComp(Weight1) == CheckComp(Weight2))
                                    {
                                        if ((Weight1.sec_range_match == 1) && (Weight1.addon_range_match == 1))
                                            return -1;
                                        else
                                            return 1;
                                    }
                                    break;
                                }
                        }
                    }
                    else if ((Weight1.nFirmWeight < Weight2.nFirmWeight) && (Weight1.nFirmWeight < 60) &&
                        (((Weight2.sec_range_match == (float)1) && ((Weight1.sec_range_match == 0) || (Weight2.sec_range_match == 1) || (Weight1.sec_range_match == (float)2))) ||
                        ((Weight2.sec_range_match == (float)2) && (Weight1.sec_range_match == 0))))
                    {
                        // Mirror firm case: Weight2's nFirmWeight is higher and Weight1's is under
                        // 60, while Weight2's sec_range_match is 1, or 2 against Weight1's 0.
                        return -1;
                    }
                    // Both pre-direction weights are negative, they differ in that weight or in
                    // component count, and the address weights are equal. DPV decides first.
                    // Branches that match nothing fall through to the perfect-field rules after
                    // this chain.
                    if ((Weight1.nPreDirWeight < 0) && (Weight2.nPreDirWeight < 0) && 
                        ((Weight1.nPreDirWeight != Weight2.nPreDirWeight) || (Weight1.nComponentMatch != Weight2.nComponentMatch)) && 
                        (Weight1.nAddrWeight == Weight2.nAddrWeight))
                    {
                        if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                        {
                            // Weight1 has DPV 'Y' and Weight2 'N'. Example: component counts 1 and
                            // 3 return 1, counts 2 and 0 return -1, and counts 0 and 1 match none
                            // of these tests and fall through.
                            if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 1)
                                return 1;
                            if (Weight1.nComponentMatch == Weight2.nComponentMatch)
                                return 1;
                            if (Weight1.nComponentMatch >= 2)
                                return -1;
                        }
                        else if ((Weight1.DPV == 'N') && (Weight2.DPV == 'Y'))
                        {
                            // Weight1 has DPV 'N' and Weight2 'Y'. Weight1 wins only with one
                            // component against two or more, and loses with two or more. Counts of
                            // 1 and 1 fall through.
                            if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2)
                                return 1;
                            if (Weight1.nComponentMatch >= 2)
                                return -1;
                        }
                        else
                        {
                            // Equal DPV on both sides. Among DPV 'Y' pairs, one component beats
                            // two or more. A candidate with perfect post-direction, suffix and
                            // pre-direction weights beats one whose post-direction or suffix is
                            // imperfect. After that, the component-count rules repeat for any DPV
                            // pairing.
                            if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2))
                                return 1;
                            if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nComponentMatch >= 2 && Weight2.nComponentMatch == 1))
                                return -1;
                            if ((Weight1.nPostDirWeight == Weight1_Perfect) && (Weight1.nSuffixWeight == Weight1_Perfect) && (Weight1.nPreDirWeight == Weight1_Perfect)
                                && ((Weight2.nPostDirWeight != Weight1_Perfect) || (Weight2.nSuffixWeight != Weight1_Perfect)))
                                return 1;
                            if ((Weight2.nPostDirWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == Weight1_Perfect) && (Weight2.nPreDirWeight == Weight1_Perfect)
                                && ((Weight1.nPostDirWeight != Weight1_Perfect) || (Weight1.nSuffixWeight != Weight1_Perfect)))
                                return -1;
                            if (Weight1.nComponentMatch >= 2 && Weight2.nComponentMatch == 1)
                                return -1;
                            if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2)
                                return 1;
                            // The pre-direction weights still differ and both have diffFinance 0,
                            // so Weight2 is kept. When both have exactly one component, the shared
                            // parser record is also marked with multiComponent (char)1 and Retcc
                            // 22 before returning.
                            if ((Weight1.nPreDirWeight != Weight2.nPreDirWeight) && (Weight1.diffFinance == 0) && (Weight2.diffFinance == 0))
                            {
                                if ((Weight1.nComponentMatch == 1 && Weight2.nComponentMatch == 1 && Weight1.nPreDirWeight != Weight2.nPreDirWeight) && (Weight1.diffFinance == 0) && (Weight2.diffFinance == 0))
                                {
                                    CAccuParser.m_rAccuAddrRecord.multiComponent = (char)1;
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                                }
                                return -1;
                            }
                        }
                    }
                    else if ((Weight1.nPostDirWeight < 0) && (Weight2.nPostDirWeight < 0) && 
                        ((Weight1.nPostDirWeight != Weight2.nPostDirWeight) || (Weight1.nComponentMatch != Weight2.nComponentMatch)) && 
                        (Weight1.nAddrWeight == Weight2.nAddrWeight))
                    {
                        // Same pattern, keyed on negative post-direction weights. The
                        // perfect-field checks here test pre-direction and suffix instead of
                        // post-direction.
                        if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                        {
                            if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 1)
                                return 1;
                            if (Weight1.nComponentMatch == Weight2.nComponentMatch)
                                return 1;
                            if (Weight1.nComponentMatch >= 2)
                                return -1;
                        }
                        else
                        {
                            // Unlike the pre-direction rules, a DPV 'N' Weight1 against a DPV 'Y'
                            // Weight2 always returns here: 1 only with one component against two
                            // or more, and -1 otherwise.
                            if ((Weight1.DPV == 'N') && (Weight2.DPV == 'Y'))
                            {
                                if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2)
                                    return 1;
                                return -1;
                            }
                            else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2))
                                return 1;
                            else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nComponentMatch >= 2 && Weight2.nComponentMatch == 1))
                                return -1;
                            if ((Weight1.nPreDirWeight == Weight1_Perfect) && (Weight1.nSuffixWeight == Weight1_Perfect) && ((Weight2.nPreDirWeight != Weight1_Perfect) || (Weight2.nSuffixWeight != Weight1_Perfect)))
                                return 1;
                            if ((Weight2.nPreDirWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == Weight1_Perfect) && ((Weight1.nPreDirWeight != Weight1_Perfect) || (Weight1.nSuffixWeight != Weight1_Perfect)))
                                return -1;
                            if (Weight1.nComponentMatch >= 2 && Weight2.nComponentMatch == 1)
                                return -1;
                            if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2)
                                return 1;
                            // The post-direction weights still differ and both have diffFinance 0,
                            // so Weight2 is kept. When both have one component, the record gets
                            // multiComponent (char)1 and Retcc 22.
                            if ((Weight1.nPostDirWeight != Weight2.nPostDirWeight) && (Weight1.diffFinance == 0) && (Weight2.diffFinance == 0))
                            {
                                if ((Weight1.nComponentMatch == 1 && Weight2.nComponentMatch == 1 && Weight1.nPostDirWeight != Weight2.nPostDirWeight) && (Weight1.diffFinance == 0) && (Weight2.diffFinance == 0))
                                {
                                    CAccuParser.m_rAccuAddrRecord.multiComponent = (char)1;
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                                }
                                return -1;
                            }
                        }
                    }
                    else if ((Weight1.nSuffixWeight < 0) && (Weight2.nSuffixWeight < 0) && ((Weight1.nSuffixWeight != Weight2.nSuffixWeight) || (Weight1.nComponentMatch != Weight2.nComponentMatch)) && (Weight1.nAddrWeight == Weight2.nAddrWeight))
                    {
                        // Both suffix weights are negative. Both mixed-DPV cases always return
                        // here. A Weight1 with DPV 'Y' against a Weight2 with 'N' loses when
                        // component counts differ, unless Weight1 has one and Weight2 at least
                        // one. Example: counts 2 and 1 return -1.
                        if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'N'))
                        {
                            if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 1)
                                return 1;
                            if (Weight1.nComponentMatch == Weight2.nComponentMatch)
                                return 1;
                            return -1;
                        }
                        else if ((Weight1.DPV == 'N') && (Weight2.DPV == 'Y'))
                        {
                            if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2)
                                return 1;
                            return -1;
                        }
                        else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2))
                            return 1;
                        else if ((Weight1.DPV == 'Y') && (Weight2.DPV == 'Y') && (Weight1.nComponentMatch >= 2 && Weight2.nComponentMatch == 1))
                            return -1;
                        if (Weight1.nComponentMatch >= 2 && Weight2.nComponentMatch == 1)
                            return -1;
                        if (Weight1.nComponentMatch == 1 && Weight2.nComponentMatch >= 2)
                            return 1;
                        // The suffix weights still differ and both have diffFinance 0, so Weight2
                        // is kept. When each has one component, the record is also marked with
                        // multiComponent (char)1 and Retcc 22.
                        if ((Weight1.nSuffixWeight != Weight2.nSuffixWeight) && (Weight1.diffFinance == 0) && (Weight2.diffFinance == 0))
                        {
                            if ((Weight1.nComponentMatch == 1 && Weight2.nComponentMatch == 1 && Weight1.nSuffixWeight != Weight2.nSuffixWeight) && (Weight1.diffFinance == 0) && (Weight2.diffFinance == 0))
                            {
                                CAccuParser.m_rAccuAddrRecord.multiComponent = (char)1;
                                CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                            }
                            return -1;
                        }
                    }
                    // Perfect-field rules. A candidate with perfect pre-direction and suffix
                    // weights beats one without, provided the DPV values agree or Weight1 has DPV
                    // 'Y'. If Weight2 at the same time has perfect post-direction and suffix while
                    // Weight1 does not, Weight1 wins only with an address of at least
                    // Weight1_Perfect and a perfect last line against Weight2's imperfect address.
                    // The later branches repeat this for the post-direction/suffix and
                    // post-direction/pre-direction pairs, and Weight2 can win them only when the
                    // DPV values agree.
                    if ((Weight1.nPreDirWeight == Weight1_Perfect) && (Weight1.nSuffixWeight == Weight1_Perfect) && ((Weight2.nPreDirWeight != Weight1_Perfect) || 
                        (Weight2.nSuffixWeight != Weight1_Perfect)) && ((Weight1.DPV == Weight2.DPV) || (Weight1.DPV == 'Y')))
                    {
                        if ((Weight2.nPostDirWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == Weight1_Perfect) && ((Weight1.nPostDirWeight != Weight1_Perfect) || 
                            (Weight1.nSuffixWeight != Weight1_Perfect)) && (Weight1.DPV == Weight2.DPV))
                        {
                            if ((Weight1.nAddrWeight >= Weight1_Perfect) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect))
                                return 1;
                            else
                                return -1;
                        }
                        else
                            return 1;
                    }
                    else if ((Weight2.nPreDirWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == Weight1_Perfect) && ((Weight1.nPreDirWeight != Weight1_Perfect) || 
                        (Weight1.nSuffixWeight != Weight1_Perfect)) && (Weight1.DPV == Weight2.DPV))
                    {
                        // Here Weight2 is the one with complete fields, yet a Weight1 with a
                        // perfect address and last line against Weight2's imperfect address still
                        // returns 1.
                        if ((Weight1.nAddrWeight >= Weight1_Perfect) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect))
                            return 1;
                        else
                            return -1;
                    }
                    else if ((Weight1.nPostDirWeight == Weight1_Perfect) && (Weight1.nSuffixWeight == Weight1_Perfect) && ((Weight2.nPostDirWeight != Weight1_Perfect) || 
                        (Weight2.nSuffixWeight != Weight1_Perfect)) && ((Weight1.DPV == Weight2.DPV) || (Weight1.DPV == 'Y')))
                    {
                        return 1;
                    }
                    else if ((Weight2.nPostDirWeight == Weight1_Perfect) && (Weight2.nSuffixWeight == Weight1_Perfect) && ((Weight1.nPostDirWeight != Weight1_Perfect) || 
                        (Weight1.nSuffixWeight != Weight1_Perfect)) && (Weight1.DPV == Weight2.DPV))
                    {
                        if ((Weight1.nAddrWeight >= Weight1_Perfect) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect))
                            return 1;
                        else
                            return -1;
                    }
                    else if ((Weight1.nPostDirWeight == Weight1_Perfect) && (Weight1.nPreDirWeight == Weight1_Perfect) && ((Weight2.nPostDirWeight != Weight1_Perfect) || (Weight2.nPreDirWeight != Weight1_Perfect)) && ((Weight1.DPV == Weight2.DPV) || (Weight1.DPV == 'Y')))
                    {
                        return 1;
                    }
                    else if ((Weight2.nPostDirWeight == Weight1_Perfect) && (Weight2.nPreDirWeight == Weight1_Perfect) && 
                        ((Weight1.nPostDirWeight != Weight1_Perfect) || (Weight1.nPreDirWeight != Weight1_Perfect)) && 
                        (Weight1.DPV == Weight2.DPV))
                    {
                        if ((Weight1.nAddrWeight >= Weight1_Perfect) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect))
                            return 1;
                        else
                            return -1;
                    }
                    else if ((Weight1.reverseDirection == 0) && (Weight2.reverseDirection == 1))
                    {
                        // Weight1 has reverseDirection 0 and Weight2 has 1. Weight2's
                        // reverseDirection is set to 5 through its ref parameter, so in any later
                        // comparison the 0/1 reverseDirection rules no longer match that
                        // candidate.
                        Weight2.reverseDirection = (byte)5;
                        return 1;
                    }
                    else if ((Weight1.reverseDirection == 1) && (Weight2.reverseDirection == 0) && (Weight1.nPreDirWeight == Weight2.nPreDirWeight) && (Weight1.nPostDirWeight == Weight2.nPostDirWeight) && (Weight1.nSuffixWeight == Weight2.nSuffixWeight))
                        return -1;
                    else if ((Weight1.reverseDirection == 0) && (Weight2.reverseDirection == 1) && (Weight1.nPreDirWeight == Weight2.nPreDirWeight) && (Weight1.nPostDirWeight == Weight2.nPostDirWeight) && (Weight1.nSuffixWeight == Weight2.nSuffixWeight))
                        return 1;
                    else if ((Weight1.InvalidZp4 == false) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight < Weight1_Perfect) && (Weight1.nComponentMatch == 0))
                        return 1;
                    else if ((Weight1.InvalidZp4 == false) && (Weight2.InvalidZp4 == true))
                        return 1;
                    else if ((Weight2.InvalidZp4 == false) && (Weight1.InvalidZp4 == true))
                        return -1;
                    else if ((Weight1.suiteLinkMatch == false) && (Weight2.suiteLinkMatch == true))
                        return -1;
                    else if ((Weight1.suiteLinkMatch == true) && (Weight2.suiteLinkMatch == false))
                        return 1;
                    else if ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch != 0) && (Weight2.nComponentMatch == 0) && (Weight2.dropSuffix == 1))
                    {
                        // This rule is reached after the ZIP-related rules, where InvalidZp4 false
                        // beats true, and after the suiteLinkMatch rules, where true beats false.
                        // Here both addresses are perfect, and a Weight2 with no components that
                        // dropped its suffix beats a Weight1 with components. The next rule
                        // mirrors this one.
                        return -1;
                    }
                    else if ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch == 0) && (Weight1.dropSuffix == 1) && (Weight2.nComponentMatch != 0))
                    {
                        return 1;
                    }
                    else if ((Weight1.nAddrWeight >= Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Weight1.dropSuffix == 1) && (CAccuParser.m_rAccuAddrRecord.dualSuffix == true))
                        return 1;
                    else
                    {
                        // Final tie-breaking. The CheckComp results are cached in saveTemp1 and
                        // saveTemp2 for the rules below that read them. When Weight1's
                        // sec_range_match is 1 or Weight2's is 2, a higher Weight1 nUnitWeigh
                        // returns 1, and a lower one returns -1 for type 1. In other cases control
                        // continues.
                        bool saveTemp1 = false;
                        bool saveTemp2 = false;
                        saveTemp1 = CheckComp(Weight1);
                        saveTemp2 = CheckComp(Weight2);
                        if ((Weight1.sec_range_match == 1) || (Weight2.sec_range_match == 2))
                        {
                            if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                            {
                                if (type != 1)
                                {
                                    if ((Weight1.sec_range_match == 0) && (Weight2.sec_range_match == 0) && (Weight1.nFirmWeight == 0) && (Weight2.nFirmWeight == 0))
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

                        // Fewer tie-breakers wins. Example: Weight1 nTieBreakers 2 against
                        // Weight2's 3 returns 1. Only an exact tie lets the remaining rules run.
                        if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                            return 1;
                        else if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                            return -1;
                        else
                        {
                            // When custPrimaryAddrHasFraction is 1, the lower pri_range_match
                            // wins, but only if both CheckComp results agree. Otherwise the rules
                            // continue.
                            if (AddrMem.AddrMem.inDataInfo.custPrimaryAddrHasFraction == 1)
                            {
                                if (Weight1.pri_range_match < Weight2.pri_range_match)
                                {

                                    if (CheckComp(Weight1) == CheckComp(Weight2))
                                    {
                                        return 1;
                                    }
                                }
                                else if (Weight2.pri_range_match < Weight1.pri_range_match)
                                {
                                    if (CheckComp(Weight1) == CheckComp(Weight2))
                                    {
                                        return -1;
                                    }
                                }
                            }
                            // This rule applies when the input address line came from a unique
                            // ZIP+4 and both candidates pass CheckComp. Two candidates with DPV
                            // 'Y' and Unique_Zipcode not 'U' are ranked by lower pri_range_match,
                            // then by nUnitWeigh, with Weight1 winning a tie. Example:
                            // pri_range_match 1 and 1 with unit weights 40 and 40 returns 1.
                            if ((CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4 == true) && (saveTemp1 == true) && (saveTemp2 == true))
                            {
                                if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                                {
                                    if (Weight1.pri_range_match < Weight2.pri_range_match)
                                        return 1;
                                    if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                        return 1;
                                    else
                                        return -1;
                                }
                                else if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == ' ' || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == ZERO_VALUE)
                                {
                                    // When the first input ZIP character is blank or ZERO_VALUE,
                                    // only Unique_Zipcode decides and DPV is ignored. If both are
                                    // 'U', control continues. Otherwise a non-'U' Weight1 with DPV
                                    // 'Y' wins, and a non-'U' Weight1 with DPV 'N' against a 'U'
                                    // Weight2 with DPV 'Y' returns -3.
                                    if ((Weight1.Unique_Zipcode != 'U'))
                                        return 1;
                                    else if ((Weight2.Unique_Zipcode != 'U'))
                                        return -1;

                                }
                                else if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y'))
                                    return 1;
                                else if ((Weight1.Unique_Zipcode == 'U') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                                    return -1;
                                else if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'N') && (Weight2.Unique_Zipcode == 'U') && (Weight2.DPV == 'Y'))
                                    return -3;

                            }
                            // Outside Puerto Rico, a Weight1 with DPV 'Y' and a lower
                            // pri_range_match wins when both CheckComp results agree.
                            if ((CAccuParser.PuertoRico == false) && (Weight1.pri_range_match < Weight2.pri_range_match) && (CheckComp(Weight1) == CheckComp(Weight2)))
                            {

                                if ((Weight1.DPV == 'Y'))
                                {
                                    return 1;
                                }
                            }

                            // A Weight1 sec_range_match of 1 against 0 or 2, or of 2 against 0,
                            // wins outright for type ONE. For other types it wins only when
                            // Weight1.type is 'F' with a nonzero nFirmWeight. After that,
                            // sec_range_match 0 against 1 loses and 1 against 0 wins for every
                            // type.
                            if (((Weight1.sec_range_match == 1) && ((Weight2.sec_range_match == (float)ZERO) || (Weight2.sec_range_match == 2))) || ((Weight1.sec_range_match == (float)2) && (Weight2.sec_range_match == (float)ZERO)))
                            {
                                if (type != (float)ONE)
                                {
                                    if (((Weight1.type == 'F') && (Weight1.nFirmWeight != ZERO)))
                                        return 1;
                                }
                                else
                                    return 1;
                            }
                            if ((Weight1.sec_range_match == (float)ZERO) && (Weight2.sec_range_match == (float)1))
                                return -1;
                            else if ((Weight1.sec_range_match == 1) && (Weight2.sec_range_match == (float)ZERO))
                                return 1;
                            else if ((Weight1.nSuffixWeight == Weight2.nSuffixWeight) && (Weight1.nPreDirWeight == Weight2.nPreDirWeight) && (Weight1.nPostDirWeight == Weight2.nPostDirWeight))
                            {
                                // The suffix and both direction weights tie. When type is not 1
                                // and both type values are at most 72, a higher Weight1 nUnitWeigh
                                // returns 1. A lower one returns -1, unless both sec_range_match
                                // and both firm weights are 0, which returns 1.
                                if (type != 1)
                                {
                                    if ((Weight1.type <= 72) && (Weight2.type <= 72))
                                    {
                                        if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                                        {
                                            if (type != 1)
                                            {
                                                if ((Weight1.sec_range_match == 0) && (Weight2.sec_range_match == 0) && (Weight1.nFirmWeight == 0) && (Weight2.nFirmWeight == 0))
                                                {
                                                    return 1;
                                                }
                                            }

                                            return -1;
                                        }
                                        else if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                                        {
                                            return 1;
                                        }
                                    }
                                }
                                // Same unique-ZIP+4 ranking as the earlier rule, without the
                                // blank-ZIP case.
                                if ((CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4 == true) && (saveTemp1 == true) && (saveTemp2 == true))
                                {
                                    if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                                    {
                                        if (Weight1.pri_range_match < Weight2.pri_range_match)
                                            return 1;
                                        if (Weight1.pri_range_match == Weight2.pri_range_match && Weight1.nUnitWeigh >= Weight2.nUnitWeigh)
                                            return 1;
                                        else
                                            return -1;
                                    }
                                    else if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'Y'))
                                        return 1;
                                    else if ((Weight1.Unique_Zipcode == 'U') && (Weight2.Unique_Zipcode != 'U') && (Weight2.DPV == 'Y'))
                                        return -1;
                                    else if ((Weight1.Unique_Zipcode != 'U') && (Weight1.DPV == 'N') && (Weight2.Unique_Zipcode == 'U') && (Weight2.DPV == 'Y'))
                                        return -3;
                                }

                                // In Puerto Rico the result is always decided here. A candidate
                                // with type 'S' and DPV 'Y' wins. Two such candidates are ranked
                                // by lower pri_range_match, and equal values flag both
                                // MultipleResponse and return -2. When neither qualifies, -3 is
                                // returned.
                                if (CAccuParser.PuertoRico)
                                {
                                    if ((Weight1.type == 'S') && (Weight1.DPV == 'Y') && (Weight2.type == 'S') && (Weight2.DPV == 'Y'))
                                    {
                                        if (Weight1.pri_range_match < Weight2.pri_range_match)
                                            return 1;
                                        else if (Weight1.pri_range_match > Weight2.pri_range_match)
                                            return -1;
                                        else
                                        {

                                            Weight1.MultipleResponse = true;
                                            Weight2.MultipleResponse = true;
                                            return -2;
                                        }
                                    }
                                    else if ((Weight1.type == 'S') && (Weight1.DPV == 'Y'))
                                        return 1;
                                    else if ((Weight2.type == 'S') && (Weight2.DPV == 'Y'))
                                        return -1;
                                    else
                                        return -3;
                                }
                                else if ((Weight1.dropPriDir == 0) && (Weight2.dropPriDir == 1))
                                    return 1;
                                else if ((CAccuParser.m_rAccuAddrRecord.PerfectStreetNameFound == 1) && (Weight1.nAddrWeight < Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect))
                                {
                                    // Outside Puerto Rico, a Weight1 with dropPriDir 0 beats a
                                    // Weight2 with dropPriDir 1. When PerfectStreetNameFound is 1
                                    // but neither address is perfect, -1 is returned.
                                    return -1;
                                }
                                else if ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight < Weight1_Perfect) && (Weight1.nComponentMatch <= Weight2.nComponentMatch))
                                    return 1;
                                else if ((Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Matcher.Matcher.VerifyStreetAndDPV(Weight1) == true) && (Matcher.Matcher.VerifyStreetAndDPV(Weight2) == false))
                                {

                                    // A Weight1 with a perfect address and last line against a
                                    // Weight2 that is imperfect in both wins if it has no more
                                    // components. Then, with equal last lines, the candidate that
                                    // passes VerifyStreetAndDPV while the other fails wins.
                                    return 1;
                                }
                                else if ((Weight1.nComponentMatch == CONSTANT_INT_VALUE_1) && (Weight2.nComponentMatch == CONSTANT_INT_VALUE_1) && (Weight1.suffixChar != Weight2.suffixChar) && Weight1.suffixChar != SPACE && Weight1.suffixChar != ZERO_VALUE && Weight2.suffixChar != SPACE && Weight2.suffixChar != ZERO_VALUE)
                                {
                                    // Both candidates have one component and different suffixChar
                                    // values that are neither SPACE nor ZERO_VALUE. The input's
                                    // psuf1 is compared with each candidate's stored suffix bytes
                                    // read as ASCII, and Weight1 is checked first. The first exact
                                    // match wins, and 0 is returned when neither matches.
                                    String suffix = CAccuTools.CAccuTools.CharArrayToString(CAccuParser.m_rAccuAddrRecord.psuf1);
                                    String parsedSuffix1 = System.Text.Encoding.ASCII.GetString(Matcher.Matcher.m_RecordStack_2.Street[Weight1.index].suffix);
                                    String parsedSuffix2 = System.Text.Encoding.ASCII.GetString(Matcher.Matcher.m_RecordStack_2.Street[Weight2.index].suffix);
                                    if (suffix.Equals(parsedSuffix1) == true)
                                    {
                                        return 1;
                                    }
                                    else if (suffix.Equals(parsedSuffix2) == true)
                                    {
                                        return -1;
                                    }
                                    else
                                        return 0;



                                }
                                else if ((Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Matcher.Matcher.VerifyStreetAndDPV(Weight1) == false) && (Matcher.Matcher.VerifyStreetAndDPV(Weight2) == true))
                                {

                                    return -1;
                                }
                                else if ((Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nSuffixWeight == Weight2.nSuffixWeight) && (Weight1.nPreDirWeight == Weight2.nPreDirWeight) && (Weight1.nPostDirWeight == Weight2.nPostDirWeight) && (Weight1.nComponentMatch == 0) && (Weight2.nComponentMatch == 0))
                                {
                                    // Both last lines and Weight1's address are perfect, the other
                                    // field weights tie and neither has components. If the first 6
                                    // bytes of the two stored last lines differ, the table
                                    // Get_ZipCode_Struct is scanned to map each to a city through
                                    // output_prfdctyst. The candidate whose city equals
                                    // recData.sCity wins.
                                    byte[] last_line1 = Matcher.Matcher.m_RecordStack_2.Street[Weight1.index].last_line;
                                    byte[] last_line2 = Matcher.Matcher.m_RecordStack_2.Street[Weight2.index].last_line;
                                    string city1 = String.Empty;
                                    string city2 = String.Empty;
                                    bool flag1 = false;
                                    bool flag2 = false;
                                    string reqCity = AddrMem.AddrMem.recData.sCity;
                                    if (CytaLixCommon.CompareBytes(last_line1, 0, last_line2, 0, 6) != ZERO)
                                    {
                                        for (int k = 0, len = AddrMem.AddrMem.Get_ZipCode_Struct.Length; k < len; k++)
                                        {
                                            if (flag1 == false && CytaLixCommon.CompareBytes(last_line1, 0, AddrMem.AddrMem.Get_ZipCode_Struct[k].output_prfdctyst, 0, 6) == ZERO)
                                            {
                                                city1 = System.Text.Encoding.ASCII.GetString(AddrMem.AddrMem.Get_ZipCode_Struct[k].output_cityst, 0, AddrMem.AddrMem.Get_ZipCode_Struct[k].output_citylen);
                                                flag1 = true;
                                            }
                                            if (flag2 == false && CytaLixCommon.CompareBytes(last_line2, 0, AddrMem.AddrMem.Get_ZipCode_Struct[k].output_prfdctyst, 0, 6) == ZERO)
                                            {
                                                city2 = System.Text.Encoding.ASCII.GetString(AddrMem.AddrMem.Get_ZipCode_Struct[k].output_cityst, 0, AddrMem.AddrMem.Get_ZipCode_Struct[k].output_citylen);
                                                flag2 = true;
                                            }
                                            // The scan stops at an entry whose output_financenum
                                            // starts with ZERO, even if no city has been found
                                            // yet. If neither city equals sCity, or the table runs
                                            // out first, the street-length and Plus4 rules below
                                            // decide.
                                            if ((flag1 == true && flag2 == true) || AddrMem.AddrMem.Get_ZipCode_Struct[k].output_financenum[0] == ZERO)
                                            {
                                                if (city1.Equals(reqCity) == true)
                                                {
                                                    return 1;
                                                }
                                                else if (city2.Equals(reqCity) == true)
                                                {
                                                    return -1;
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    // When street lengths differ, Weight1 wins only if its
                                    // streetLen equals ppnam_parse_len; otherwise Weight2 is kept
                                    // whatever its length.
                                    if (Weight1.streetLen != Weight2.streetLen)
                                    {
                                        if (Weight1.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len)
                                            return 1;
                                        else
                                            return -1;
                                    }
                                    // Plus4 digits. Identical digits return 1. Weight1 digits each
                                    // at least Weight2's return -1, and any other mix returns 1.
                                    // Example: 5,2,0,1 against 5,1,0,0 returns -1, and 5,1,0,0
                                    // against 5,2,0,1 returns 1.
                                    if (Weight1.Plus4_0 == Weight2.Plus4_0 && Weight1.Plus4_1 == Weight2.Plus4_1 && Weight1.Plus4_2 == Weight2.Plus4_2 && Weight1.Plus4_3 == Weight2.Plus4_3)
                                        return 1;
                                    if (Weight1.Plus4_0 >= Weight2.Plus4_0 && Weight1.Plus4_1 >= Weight2.Plus4_1 && Weight1.Plus4_2 >= Weight2.Plus4_2 && Weight1.Plus4_3 >= Weight2.Plus4_3)
                                        return -1;
                                    return 1;
                                }
                                else if ((Weight1.nLastLineWeight < CommonConstants.THRESHOLD_80) && (Weight2.nLastLineWeight < Weight1_Perfect))
                                {
                                    // A Weight1 last line below CommonConstants.THRESHOLD_80, with
                                    // Weight2's also imperfect, returns -1. So does a Weight1 with
                                    // more than CONSTANT_INT_VALUE_1 components.
                                    return -1;
                                }
                                else if (Weight1.nComponentMatch > CONSTANT_INT_VALUE_1)
                                    return -1;
                                // When both pass CheckComp and both addresses are perfect, fewer
                                // components wins. Then, with no components on either side and
                                // differing diffFinance, the candidate whose last line reaches
                                // THRESHOLD_85 while the other's does not wins.
                                if (CheckComp(Weight1) && CheckComp(Weight2))
                                {
                                    if ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect))
                                    {
                                        if (Weight1.nComponentMatch > Weight2.nComponentMatch)
                                        {
                                            return -1;
                                        }
                                        else if(Weight2.nComponentMatch > Weight1.nComponentMatch)
                                        {
                                            return 1;
                                        }
                                    }
                                }
                                if(CheckComp(Weight1) && CheckComp(Weight2))
                                {
                                    if((Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch == 0) && (Weight2.nComponentMatch == 0) && (Weight1.diffFinance != Weight2.diffFinance))
                                    {
                                        if (Weight1.nLastLineWeight >= CommonConstants.THRESHOLD_85 && Weight2.nLastLineWeight < CommonConstants.THRESHOLD_85)
                                        {
                                            return 1;
                                        }
                                        else if (Weight2.nLastLineWeight >= CommonConstants.THRESHOLD_85 && Weight1.nLastLineWeight < CommonConstants.THRESHOLD_85)
                                        {
                                            return -1;
                                        }
                                    }
                                }

                                // No rule separated the two candidates. Both are flagged
                                // MultipleResponse through ref and -2 is returned. The parser
                                // record's Retcc is not changed on this path.
                                Weight1.MultipleResponse = true;
                                Weight2.MultipleResponse = true;
                                return -2;
                            }
                            else if ((Weight1.nAddrWeight == Weight1_Perfect) && (Weight1.nComponentMatch <= 1) && (Weight2.nAddrWeight != Weight1_Perfect) && ((Weight2.nComponentMatch > 0) || (Weight2.nSuffixWeight == 5)))
                                return 1;
                            else if ((Weight1.nAddrWeight != Weight1_Perfect) && (Weight1.nComponentMatch >= 1) && (Weight2.nAddrWeight == Weight1_Perfect) && (Weight2.nComponentMatch <= 1))
                                return -1;
                            else if ((Weight1.nAddrWeight > Weight2.nAddrWeight) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nAddrWeight < Weight1_Perfect) && (Weight1.nComponentMatch <= 1) && (Weight1.streetLen == CAccuParser.m_rAccuAddrRecord.ppnam_parse_len) && (Weight1.nLastLineWeight == Weight2.nLastLineWeight))
                            {
                                // The field weights differ. A perfect address with at most one
                                // component beats an imperfect one that has components or a suffix
                                // weight of 5, and the mirror case loses. A perfect Weight1
                                // address wins when its streetLen equals ppnam_parse_len and the
                                // last lines tie.
                                return 1;
                            }
                            else if (saveTemp1 == true)
                                return 1;
                            else if (saveTemp2 == true)
                                return -1;
                            else
                            {
                                // The cached CheckComp results decide first, with Weight1 checked
                                // before Weight2. Only when both fail do the fallback rules run.
                                // In Puerto Rico, two candidates with type 'S' and DPV 'Y' are
                                // flagged MultipleResponse and return -2. An 'S' Weight1 returns 1
                                // when Weight2 has DPV 'Y', an 'S' Weight2 with DPV 'Y' returns
                                // -1, and anything else returns -3.
                                if (CAccuParser.PuertoRico)
                                {
                                    if ((Weight1.type == 'S') && (Weight1.DPV == 'Y') && (Weight2.type == 'S') && (Weight2.DPV == 'Y'))
                                    {
                                        Weight1.MultipleResponse = true;
                                        Weight2.MultipleResponse = true;
                                        return -2;
                                    }
                                    else if ((Weight1.type == 'S') && (Weight2.DPV == 'Y'))
                                        return 1;
                                    else if ((Weight2.type == 'S') && (Weight2.DPV == 'Y'))
                                        return -1;
                                    else
                                        return -3;
                                }
                                else if ((Weight1.dropPriDir == 0) && (Weight2.dropPriDir == 1))
                                    return 1;
                                else if ((Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Matcher.Matcher.VerifyStreetAndDPV(Weight1) == true) && (Matcher.Matcher.VerifyStreetAndDPV(Weight2) == false))
                                    return 1;
                                else if ((Weight1.nLastLineWeight == Weight2.nLastLineWeight) && (Matcher.Matcher.VerifyStreetAndDPV(Weight1) == false) && (Matcher.Matcher.VerifyStreetAndDPV(Weight2) == true))
                                    return -1;
                                else if ((Weight1.nLastLineWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nAddrWeight == Weight1_Perfect) && (Weight2.nLastLineWeight == Weight1_Perfect) && (Weight1.nSuffixWeight == Weight2.nSuffixWeight) && (Weight1.nPreDirWeight == Weight2.nPreDirWeight) && (Weight1.nPostDirWeight == Weight2.nPostDirWeight) && (Weight1.nComponentMatch == 0) && (Weight2.nComponentMatch == 0))
                                    if (Weight1.Plus4_0 >= Weight2.Plus4_0 && Weight1.Plus4_1 >= Weight2.Plus4_1 && Weight1.Plus4_2 >= Weight2.Plus4_2 && Weight1.Plus4_3 >= Weight2.Plus4_3)
                                        return -1;
                                    else
                                        return 1;
                                else
                                {
                                    // Outside Puerto Rico, after the dropPriDir,
                                    // VerifyStreetAndDPV and Plus4 rules have failed to decide,
                                    // both candidates are flagged MultipleResponse and -2 is
                                    // returned.
                                    Weight1.MultipleResponse = true;
                                    Weight2.MultipleResponse = true;
                                    return -2;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
