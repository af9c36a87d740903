using System;
using AddrCode.Matcher;
using AddrCode.DataLayout;

namespace AddrCode.Matching.AccuMatchingRule
{
    /// <summary>
    /// The constants the Compare rules use and the rule that picks the best candidate.
    /// </summary>
    public static partial class AccuMatchingRule
    {
        /// <summary>
        /// These constants hold the plain numbers their names give. Changing one alters every rule
        /// that compares a weight against it.
        /// </summary>
        public const int ZERO = 0;
        public const int ZERO_VALUE = 0;
        public const int ONE = 1;
        public const int FIVE = 5;
        public const int MINUS_FIVE = -5;
        public const int MINUS_SIX = -6;
        public const int THRESHOLD_110 = 110;
        public const int CONSTANT_INT_VALUE_1 = 1;
        public const int CONSTANT_INT_VALUE_220 = 220;
        public const byte SPACE = 0x20;

        public static class CommonConstants
        {
            public const int THRESHOLD_60 = 60;
            public const int THRESHOLD_80 = 80;
            public const int THRESHOLD_85 = 85;
        }

        /// <summary>Record type codes as held in Weights.type.</summary>
        public enum recordType
        {
            /// <summary>
            /// Each member's value is the character code of its letter, so a type byte holding 'F'
            /// equals (byte)recordType.FIRM_RECORD.
            /// </summary>
            FIRM_RECORD = 'F',
            PRIMARY_KEY_RECORD = 'H',
            NON_FIRM_ADDON1_RECORD = 'P',
            NON_FIRM_ADDON2_RECORD = 'R',
            TOMBSTONE_RECORD = 'S'
        }

        public static class Declare
        {
            public enum AccuRecordType
            {
                AccuFirmRecord = 'F',
                AccuHirisePrimaryRecord = 'H'
            }
        }

        public static class MatchingRules
        {
            public enum AllReturnedCMRecords
            {
                AllRecords_areNonFirmRecords = 0,
                AllRecords_areFirmRecords = 1
            }

            public enum ChkUniqueZipcode
            {
                none = 0,
                all_plus4_within_cm_in_same_zip_valid_secondary = 1
            }

            public enum CompareResult
            {
                Equal = 0,
                Record1_Primary_Plus4_Is_Greater = 1,
                Record2_Primary_Plus4_Is_Greater = 2,
                Djist_rCAccuAddrRecord_Directionals = 3
            }

            public enum FinalFlag
            {
                DPV_Not_Conf = 0,
                DPV_Conf_full = 1,
                DPV_Conf_primaries_only = 2
            }
        }

        /// <summary>
        /// Compares two candidates by their record types with the matching Compare rule:
        /// above 0 when w1 wins, below 0 when w2 wins, 0 for a tie.
        /// </summary>
        private static int CompareCandidates(ref Weights w1, ref Weights w2)
        {
            char t1 = (char)w1.type, t2 = (char)w2.type;
            // The key is the two type letters joined, w1's first. A pair not listed below, such as
            // 'F' with 'P', falls through to the weight sum.
            switch ("" + t1 + t2)
            {
                case "FF": return CompareFirmWithFirm(w1, w2, 0);
                case "FD": return CompareFirmWithHighRiseDefault(w1, w2, 0);
                // Mirrored pairs swap the arguments and negate the result, so the sign still
                // refers to w1.
                case "DF": return -CompareFirmWithHighRiseDefault(w2, w1, 0);
                case "FH": return CompareFirmWithHighRise(w1, w2, 0);
                case "HF": return -CompareFirmWithHighRise(w2, w1, 0);
                case "FS": return CompareFirmWithStreet(w1, w2, 0);
                case "SF": return -CompareFirmWithStreet(w2, w1, 0);
                // These pairs pass the array entries by ref, so whatever the rule writes into them
                // lands in tpWeights.
                case "HH": return CompareHighRiseWithHighRise(ref w1, ref w2, 0);
                case "HD": return CompareHighRiseWithHighRiseDefault(w1, w2, 0);
                case "DH": return -CompareHighRiseWithHighRiseDefault(w2, w1, 0);
                case "HS": return CompareHighRiseWithStreet(ref w1, ref w2, 0);
                case "SH": return -CompareHighRiseWithStreet(ref w2, ref w1, 0);
                case "DD": return CompareHighRiseDefaultWithHighRiseDefault(w1, w2, 0);
                case "DS": return CompareHighRiseDefaultWithStreet(ref w1, ref w2, 0);
                case "SD": return -CompareHighRiseDefaultWithStreet(ref w2, ref w1, 0);
                // This result is passed on unchanged. Its -2 and -3 therefore read as w2 winning,
                // and only its 0 reads as a tie.
                case "SS": return CompareStreetWithStreet(ref w1, ref w2, 0);
                case "SP": return CompareStreetWithPOBox(w1, w2, 0);
                case "PS": return -CompareStreetWithPOBox(w2, w1, 0);
                case "PP": return ComparePOBoxWithPOBox(ref w1, ref w2, 0);
            }
            // Fallback: the larger sum of the three weights wins. Example: 90 + 100 + 0 = 190
            // against 80 + 100 + 10 = 190 gives 0, a tie.
            int s1 = w1.nLastLineWeight + w1.nAddrWeight + w1.nUnitWeigh;
            int s2 = w2.nLastLineWeight + w2.nAddrWeight + w2.nUnitWeigh;
            return s1.CompareTo(s2);
        }

        /// <summary>
        /// Picks the best of the candidates: index is set to the winner and md to its record
        /// type. False when two candidates stay tied at the top (a multiple response).
        /// </summary>
        public static bool MatchingRule(Weights[] tpWeights, int sumOfRecords, ref int index, ref byte md, DataLayout.DataLayout.AccuInputData inDataInfo, DataLayout.DataLayout.AccuMatchingData matchDataInfo)
        {
            // With no candidates, index and md are left unchanged.
            if (sumOfRecords <= 0) return false;
            int best = 0;
            bool tie = false;
            // Each candidate is compared only with the current best, so the result can depend on
            // array order. sumOfRecords must not exceed the array length. Example: if 1 ties 0 and
            // 2 then beats 0, the winner is 2 and the tie is cleared.
            for (int j = 1; j < sumOfRecords; j++)
            {
                int r = CompareCandidates(ref tpWeights[best], ref tpWeights[j]);
                if (r < 0) { best = j; tie = false; }
                else if (r == 0) tie = true;
            }
            // index and md are written even when a tie makes the method return false.
            index = best;
            md = tpWeights[best].type;
            return !tie;
        }
    }
}
