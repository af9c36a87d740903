/*
 * Ranks candidate address records against each other and scores how well a candidate's street
 * suffix matches the parsed input. CompareAddress and CompareAddressWeights walk the same ladder
 * of tests, one on ACCU_ADDR_REC and one on Weights: last-line weight, address weight, firm and
 * secondary-range rules, unit weight, tie breakers, primary range, and whether the suffix and both
 * directionals are all perfect. Each returns 1 when Weight1 ranks ahead, -1 when Weight2 does, and
 * 0 when neither does. WeighSuffix reads and rewrites the shared parser record
 * CAccuParser.m_rAccuAddrRecord, so calls against it see each other's changes.
 */
using System;

using AddrCode.DataLayout;
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.Parser;

namespace AddrCode.Matcher
{
    partial class Matcher
    {
        /// <summary>
        /// validUrbanPrefix is a run of length-prefixed entries: a count byte, then that many
        /// bytes. A count byte equal to a space ends the list. The street name matches an entry
        /// only when its leading bytes equal the entry and the byte right after them is a space, so
        /// the prefix must be a whole word. streetName therefore needs at least count+1 bytes.
        /// </summary>
        public static Boolean FindStreetPrefix(Byte[] streetName)
        {

            Int16 nLoop = 0;
            while (nLoop < AddrMem.AddrMem.validUrbanPrefix.Length)
            {
                if (AddrMem.AddrMem.validUrbanPrefix[nLoop] == ' ')
                    break;
                if (CytaLixCommon.CompareBytes(AddrMem.AddrMem.validUrbanPrefix, nLoop + 1, streetName, 0, AddrMem.AddrMem.validUrbanPrefix[nLoop]) == 0 &&
                    streetName[AddrMem.AddrMem.validUrbanPrefix[nLoop]] == ' ')
                    return true;
                // Skips the count byte and the entry body. For example, a count of 3 at index 0
                // puts the next count byte at index 4.
                nLoop += (Int16)(AddrMem.AddrMem.validUrbanPrefix[nLoop]+1);
            }
            return false;
        }
        public static Boolean checkDirec(Byte[] data, Int32 pos)
        {
            Byte[] direc = new Byte[10];
            // Copies exactly six bytes from pos, so data must hold pos+6 bytes. The last four
            // bytes of the ten-byte buffer stay zero.
            Array.Copy(data, pos, direc, 0, 6);
            if (ACommon.CytaLixCommon.CheckDirectional(direc))
                return true;
            return false;
        }
        /// <summary>
        /// Each test returns as soon as the two records differ on it, so earlier weights always
        /// outrank later ones. A lower address weight costs Weight1 the comparison only when it is
        /// below 60. When it is 60 or more, the comparison falls through to the urbanization weight
        /// and later tests. For example, 70 against 95 does not decide it here.
        /// </summary>
        public static Int32 CompareAddress(DataLayout.DataLayout.ACCU_ADDR_REC Weight1, DataLayout.DataLayout.ACCU_ADDR_REC Weight2, Int32 type)
        {
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            if (Weight1.nLastLineWeight < Weight2.nLastLineWeight)
                return -1;
            if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
                return -1;
            if (Weight1.nAddrWeight < Weight2.nAddrWeight && (Weight1.nAddrWeight < 60 && Weight2.nAddrWeight > 80))
                return -1;
            if (Weight1.nUrbWeight > Weight2.nUrbWeight)
                return 1;
            if (Weight1.nUrbWeight < Weight2.nUrbWeight)
                return -1;


            // Applies when Weight1's firm weight is at least Weight2's and Weight1 has the
            // stronger secondary-range result (1 against 0, 1 or 2, or 2 against 0). Inside, the
            // secondary and addon ranges both being 1 returns -1, and any other case returns 1.
            // Type 1 takes that branch only for an 'F' record set against a non-'H' one. Type 2
            // takes it only when both records agree on CheckAddressComponents. Otherwise Weight1
            // loses outright if its firm weight is lower, below 60, and Weight2 holds the stronger
            // secondary-range result.
            if (Weight1.nFirmWeight >= Weight2.nFirmWeight && ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 ||
                Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2) || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0)))
            {
                // Any type other than 1 or 2 skips both firm sub-rules and falls through to the
                // unit-weight test.
                if (type == 1)
                {
                    if(Weight1.rec_type[0] == 'F' && Weight2.rec_type[0] != 'H')
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        return 1;
                    }
                }
                else if (type == 2)
                    if (CheckAddressComponents(Weight1) == CheckAddressComponents(Weight2))
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        return 1;
                    }
            }
            else if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 && ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 ||
                Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2) || Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0)))
                return -1;

            // Unit weight is compared only when Weight1 matched the secondary range exactly or
            // Weight2 matched it as 2. Under type 1, a lower unit weight loses at once. A higher
            // unit weight wins under every type.
            if (Weight1.sec_range_match == 1 || Weight2.sec_range_match == 2)
            {
                if (Weight1.nUnitWeigh < Weight2.nUnitWeigh)
                {
                    if (type != 1)
                    {
                        if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                        {
                            return 1;
                        }
                    }
                    else
                        return -1;
                }
                if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                    return 1;
            }
            // Fewer tie breakers ranks higher: 2 against 5 returns 1.
            if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                return 1;
            if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                return -1;

            // A smaller primary-range value wins only when both records have the same all-perfect
            // status for suffix and directionals. Otherwise the decision continues below.
            if (Weight1.pri_range_match < Weight2.pri_range_match)
            {
                if (Matcher.CheckAddressComponents(Weight1) == Matcher.CheckAddressComponents(Weight2))
                    return 1;
            }

            // A stronger secondary-range result decides outright for type 1. For other types it
            // decides only when Weight1 is an 'F' record with a nonzero firm weight.
            if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2) || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
            {
                if (type != 1)
                {
                    if (Weight1.type == 'F' && Weight1.nFirmWeight != 0)
                        return 1;
                }
                else
                    return 1;
            }


            // With equal component status, types other than 1 can still decide on the record type
            // and unit weight. The test <= 'H' compares character codes, so 'F' (70) and 'H' (72)
            // both pass and 'S' (83) does not. Anything undecided here ties at 0.
            if (Matcher.CheckAddressComponents(Weight1) == Matcher.CheckAddressComponents(Weight2))
            {
                if (type != 1)
                {
                    if (Weight1.type == 'F' && Weight1.nFirmWeight == 0)
                        return 0;
                    if (Weight1.type == 'F' && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                        if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                            return 1;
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
                return 0;
            }
            // When component status differs, the record whose suffix and both directionals are
            // perfect wins.
            if (Matcher.CheckAddressComponents(Weight1))
                return 1;
            if (Matcher.CheckAddressComponents(Weight2))
                return -1;
            return 0;
        }

        /// <summary>
        /// Works like CompareAddress but on Weights, with these differences. A lower last-line
        /// weight loses only when Weight1's is above 90 and Weight2 matched a primary range. There
        /// is no urbanization step. A lower unit weight is ignored when Weight2's unit weight is 0.
        /// Any secondary-range match beats none before tie breakers are reached.
        /// </summary>
        public static Int32 CompareAddressWeights(Weights Weight1, Weights Weight2, Int32 type)
        {
            if (Weight1.nLastLineWeight > Weight2.nLastLineWeight)
                return 1;
            // When Weight1's last-line weight is lower but this test does not return, the
            // comparison goes on to the address weight. For example, 85 against 100 falls through.
            if (Weight1.nLastLineWeight < Weight2.nLastLineWeight && Weight2.pri_range_match != 0 && Weight1.nLastLineWeight > 90)
                return -1;
            if (Weight1.nAddrWeight > Weight2.nAddrWeight)
                return 1;
            if (Weight1.nAddrWeight < Weight2.nAddrWeight && Weight1.nAddrWeight < 60)
                return -1;

            if (Weight1.nFirmWeight >= Weight2.nFirmWeight && ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 ||
                Weight2.sec_range_match == 1 || Weight2.sec_range_match == 2) || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0)))
            {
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
                    if (CheckComponents(Weight1) == CheckComponents(Weight2))
                    {
                        if (Weight1.sec_range_match == 1 && Weight1.addon_range_match == 1)
                            return -1;
                        return 1;
                    }
            }
            else if (Weight1.nFirmWeight < Weight2.nFirmWeight && Weight1.nFirmWeight < 60 && ((Weight2.sec_range_match == 1 && (Weight1.sec_range_match == 0 ||
                Weight2.sec_range_match == 1 || Weight1.sec_range_match == 2) || Weight2.sec_range_match == 2 && Weight1.sec_range_match == 0)))
                return -1;

            if (Weight1.sec_range_match == 1 || Weight2.sec_range_match == 2)
            {
                // The extra check on Weight2's unit weight stops a zero unit weight on Weight2
                // from counting as a lead over Weight1.
                if (Weight1.nUnitWeigh < Weight2.nUnitWeigh && Weight2.nUnitWeigh != 0)
                {
                    if (type != 1)
                    {
                        if (Weight1.sec_range_match == 0 && Weight2.sec_range_match == 0 && Weight1.nFirmWeight == 0 && Weight2.nFirmWeight == 0)
                        {
                            return 1;
                        }
                    }
                    else
                        return -1;
                }
                if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                    return 1;
            }
            // Any nonzero secondary-range result (1 or 2) against 0 wins here, ahead of the
            // tie-breaker counts.
            if (Weight1.sec_range_match != 0 && Weight2.sec_range_match == 0)
                return 1;
            if (Weight1.nTieBreakers < Weight2.nTieBreakers)
                return 1;
            if (Weight1.nTieBreakers > Weight2.nTieBreakers)
                return -1;

            if (Weight1.pri_range_match < Weight2.pri_range_match)
            {
                if (Matcher.CheckComponents(Weight1) == Matcher.CheckComponents(Weight2))
                    return 1;
            }

            if ((Weight1.sec_range_match == 1 && (Weight2.sec_range_match == 0 || Weight2.sec_range_match == 2) || Weight1.sec_range_match == 2 && Weight2.sec_range_match == 0))
            {
                if (type != 1)
                {
                    if (Weight1.type == 'F' && Weight1.nFirmWeight != 0)
                        return 1;
                }
                else
                    return 1;
            }


            if (Matcher.CheckComponents(Weight1) == Matcher.CheckComponents(Weight2))
            {
                if (type != 1)
                {
                    if (Weight1.type == 'F' && Weight1.nFirmWeight == 0)
                        return 0;
                    if (Weight1.type == 'F' && Weight1.nFirmWeight >= Weight2.nFirmWeight)
                        if (Weight1.nUnitWeigh > Weight2.nUnitWeigh)
                            return 1;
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
                return 0;
            }
            if (Matcher.CheckComponents(Weight1))
                return 1;
            if (Matcher.CheckComponents(Weight2))
                return -1;
            return 0;
        }
        /// <summary>
        /// Holds true only when the suffix, pre-directional and post-directional weights all equal
        /// Weight1_Perfect. Used as the component-equality test in CompareAddress.
        /// </summary>
        public static Boolean CheckAddressComponents(DataLayout.DataLayout.ACCU_ADDR_REC CurWeight)
        {
            if (CurWeight.nSuffixWeight == Weight1_Perfect && CurWeight.nPreDirWeight == Weight1_Perfect && CurWeight.nPostDirWeight == Weight1_Perfect)
                return true;
            return false;
        }

        /// <summary>
        /// Same rule as CheckAddressComponents, applied to a Weights value for
        /// CompareAddressWeights.
        /// </summary>
        public static Boolean CheckComponents(Weights CurWeight)
        {
            if (CurWeight.nSuffixWeight == Weight1_Perfect && CurWeight.nPreDirWeight == Weight1_Perfect && CurWeight.nPostDirWeight == Weight1_Perfect)
                return true;
            return false;
        }

        /// <summary>
        /// Returns true when any directional or suffix weight is negative. WeighSuffix stores a
        /// mismatched suffix as a negative weight.
        /// </summary>
        public static Boolean validComponents(DataLayout.DataLayout.ACCU_ADDR_REC stack_record)
        {
            if (stack_record.nPreDirWeight < 0 || stack_record.nPostDirWeight < 0 || stack_record.nSuffixWeight < 0)
                return true;
            return false;
        }
        /// <summary>
        /// Returns Weight1_Perfect only when the last-line, address, unit, suffix and both
        /// directional weights are all perfect, and -1 otherwise.
        /// </summary>
        private static Int32 CompareAllComponents(Weights Weight1)
        {
            if (Weight1.nLastLineWeight == Weight1_Perfect && Weight1.nPreDirWeight == Weight1_Perfect && Weight1.nAddrWeight == Weight1_Perfect && Weight1.nSuffixWeight == Weight1_Perfect && Weight1.nPostDirWeight == Weight1_Perfect && Weight1.nUnitWeigh == Weight1_Perfect)
                return Weight1_Perfect;
            return -1;
        }
        /// <summary>
        /// Scores the suffix into CurrentWeight through a first-match cascade. A perfect score
        /// comes from an exact string match, a four- or three-byte match against psuf1, or a
        /// trailing 'S' plural form. When the parser's dropSuffix or dualSuffix flags are set, a
        /// match against psuf2 also scores perfect. On return without an early exit, any suffix
        /// weight that is neither perfect nor zero sets DPVConfirmRequired on the shared parser
        /// record.
        /// </summary>
        private static void WeighSuffix (ref DataLayout.DataLayout.RecordData inputData,ref Weights CurrentWeight, DataLayout.DataLayout.ACCU_ADDR_REC stack_record)
        {
            // Turns NUL bytes in both parsed suffix fields into spaces, so the byte comparisons
            // below treat unset and blank alike. This step writes to the shared parser record.
            if (CAccuParser.m_rAccuAddrRecord.psuf1[0] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf1[0] = ' ';
            if (CAccuParser.m_rAccuAddrRecord.psuf1[1] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf1[1] = ' ';
            if (CAccuParser.m_rAccuAddrRecord.psuf1[2] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf1[2] = ' ';
            if (CAccuParser.m_rAccuAddrRecord.psuf1[3] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf1[3] = ' ';

            if (CAccuParser.m_rAccuAddrRecord.psuf2[0] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf2[0] = ' ';
            if (CAccuParser.m_rAccuAddrRecord.psuf2[1] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf2[1] = ' ';
            if (CAccuParser.m_rAccuAddrRecord.psuf2[2] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf2[2] = ' ';
            if (CAccuParser.m_rAccuAddrRecord.psuf2[3] == 0)
                CAccuParser.m_rAccuAddrRecord.psuf2[3] = ' ';
            // The string comparison ignores case. The byte branches after it test the candidate's
            // four-byte suffix against psuf1 from strictest to loosest. For example, psuf1 "AB  "
            // and a candidate "ABS " match through the third-byte 'S' rule.
            if (String.Compare(inputData.sSuffix, m_RecordDataWork.sSuffix, true) == 0)
            {
                CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
            }
            else if (stack_record.suffix[0] != ' '
                && (stack_record.suffix[0] == CAccuParser.m_rAccuAddrRecord.psuf1[0] && stack_record.suffix[1] == CAccuParser.m_rAccuAddrRecord.psuf1[1] && stack_record.suffix[2] == CAccuParser.m_rAccuAddrRecord.psuf1[2]
                && stack_record.suffix[3] == CAccuParser.m_rAccuAddrRecord.psuf1[3]))
                CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
            else if (stack_record.suffix[0] != ' '
            && (stack_record.suffix[0] == CAccuParser.m_rAccuAddrRecord.psuf1[0] && stack_record.suffix[1] == CAccuParser.m_rAccuAddrRecord.psuf1[1] && stack_record.suffix[2] == CAccuParser.m_rAccuAddrRecord.psuf1[2]))
                CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
            else if (stack_record.suffix[0] != ' '
             && (stack_record.suffix[0] == CAccuParser.m_rAccuAddrRecord.psuf1[0] && stack_record.suffix[1] == CAccuParser.m_rAccuAddrRecord.psuf1[1] && stack_record.suffix[2] == 'S' && CAccuParser.m_rAccuAddrRecord.psuf1[2] == ' '))
                CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
            else if (CAccuParser.m_rAccuAddrRecord.dropSuffix
                && (stack_record.suffix[0] == CAccuParser.m_rAccuAddrRecord.psuf1[0] && stack_record.suffix[1] == CAccuParser.m_rAccuAddrRecord.psuf1[1] && stack_record.suffix[2] == CAccuParser.m_rAccuAddrRecord.psuf1[2]
                && stack_record.suffix[3] == CAccuParser.m_rAccuAddrRecord.psuf1[3]))
                CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
			else if (CAccuParser.m_rAccuAddrRecord.dropSuffix && stack_record.suffix[0] != ' ' && stack_record.suffix[0] != 0
                && (stack_record.suffix[0] == CAccuParser.m_rAccuAddrRecord.psuf2[0] && stack_record.suffix[1] == CAccuParser.m_rAccuAddrRecord.psuf2[1] && stack_record.suffix[2] == CAccuParser.m_rAccuAddrRecord.psuf2[2]
                && stack_record.suffix[3] == CAccuParser.m_rAccuAddrRecord.psuf2[3]))
            {
                // A match against the second parsed suffix also sets dualSuffix on CurrentWeight,
                // so callers can see which suffix matched.
                CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
                CurrentWeight.dualSuffix = 1;
            }
            else if (CAccuParser.m_rAccuAddrRecord.dualSuffix && stack_record.suffix[0] != ' ' && stack_record.suffix[0] != 0 && (stack_record.suffix[0] == CAccuParser.m_rAccuAddrRecord.psuf2[0] 
				&& stack_record.suffix[1] == CAccuParser.m_rAccuAddrRecord.psuf2[1] && stack_record.suffix[2] == CAccuParser.m_rAccuAddrRecord.psuf2[2]
                && stack_record.suffix[3] == CAccuParser.m_rAccuAddrRecord.psuf2[3]) ||
                (stack_record.suffix[0] == CAccuParser.m_rAccuAddrRecord.psuf2[0]
				&& stack_record.suffix[1] == CAccuParser.m_rAccuAddrRecord.psuf2[1] && stack_record.suffix[2] == 'S'
                && CAccuParser.m_rAccuAddrRecord.psuf2[2] == ' '))
            {
                // Given how && and || group in this condition, the trailing 'S' alternative on
                // psuf2 is tested without the dualSuffix flag or the non-blank check.
                CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
                CurrentWeight.dualSuffix = 1;
            }
            else if (CAccuParser.m_rAccuAddrRecord.dropSuffix &&
                (stack_record.suffix[0] != CAccuParser.m_rAccuAddrRecord.psuf1[0] || stack_record.suffix[1] != CAccuParser.m_rAccuAddrRecord.psuf1[1] || stack_record.suffix[2] != CAccuParser.m_rAccuAddrRecord.psuf1[2]
                || stack_record.suffix[3] != CAccuParser.m_rAccuAddrRecord.psuf1[3]))
                CurrentWeight.nSuffixWeight = 5;
            else if (CAccuParser.m_rAccuAddrRecord.psuf1[0] == 'A' && CAccuParser.m_rAccuAddrRecord.psuf1[1] == 'P' && CAccuParser.m_rAccuAddrRecord.psuf1[2] == 'T' && CAccuParser.m_rAccuAddrRecord.psuf1[3] == 'S')
                CurrentWeight.nSuffixWeight = 5;
            else if (inputData.sSuffix != "")
            {
                // When the input has a secondary number with no unit identifier and the work
                // record has no suffix, the suffix scores perfect only if the address weight is
                // perfect and the street name carries a suffix. Either way the method returns,
                // which skips the DPV flag.
                if (CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID == 1 && m_RecordDataWork.sSuffix == "")
                {
                    if (CurrentWeight.nAddrWeight == Matcher.Weight1_Perfect && CAccuParser.m_rAccuAddrRecord.streetNameHasSuffix == 1)
						 CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
                    return;
                }
                // A mismatch here only raises the component-mismatch count, and nSuffixWeight
                // keeps whatever value the caller passed in.
                CurrentWeight.nComponentMatch++;
            }
            else if (m_RecordDataWork.sSuffix[0] != ' ' && m_RecordDataWork.sSuffix[0] != 0)
            {
                // Reached only when the input suffix is empty. m_RecordDataWork.sSuffix must be
                // non-empty, because indexing [0] on an empty string throws. If psuf1 is blank and
                // the first four bytes of the parsed secondary number equal the candidate's
                // suffix, those bytes are treated as the suffix.
                if (CAccuParser.m_rAccuAddrRecord.psuf1[0] == ' ' && CAccuParser.m_rAccuAddrRecord.psnumA[0] != ' ' && CAccuParser.m_rAccuAddrRecord.psnumA[0] != 0)
                {
                    if (CAccuParser.m_rAccuAddrRecord.psnumA[0] == stack_record.suffix[0] && CAccuParser.m_rAccuAddrRecord.psnumA[1] == stack_record.suffix[1]
                        && CAccuParser.m_rAccuAddrRecord.psnumA[2] == stack_record.suffix[2] && CAccuParser.m_rAccuAddrRecord.psnumA[3] == stack_record.suffix[3])
                    {
                        // Moves the four bytes into psuf1, clears all eight bytes of psnumA and
                        // four bytes of punit, and empties the stored secondary low value. Later
                        // steps then no longer see a secondary number.
                        Array.Copy(CAccuParser.m_rAccuAddrRecord.psnumA, 0, CAccuParser.m_rAccuAddrRecord.psuf1,0,4);
                        Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumA,0,8);
                        Array.Clear(CAccuParser.m_rAccuAddrRecord.punit,0,4);

                        CurrentWeight.nSuffixWeight = Matcher.Weight1_Perfect;
                        AddrMem.AddrMem.recData.sSecondaryLow = "";
                        return;
                    }
                }
                
                // Stores the negated first suffix byte as the weight. For example, 'S' (83) gives
                // -83, and validComponents treats any negative value as a mismatch. A NUL first
                // byte gives 0, which does not set the DPV flag.
                CurrentWeight.nSuffixWeight = (stack_record.suffix[0] * -1);
                CurrentWeight.nComponentMatch = CurrentWeight.nComponentMatch + 1;
            }
            //dpv confirm required
            if (CurrentWeight.nSuffixWeight != Matcher.Weight1_Perfect && CurrentWeight.nSuffixWeight != 0)
                CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired = true;
        }
       

    }
}
