using System;
using System.Text.RegularExpressions;

namespace records
{
    public class AddressRange
    {
        // E.g. "200-B Loop Road" Austin TX 78768
        private static readonly Regex gridStyle_cSharp = new Regex("[a-zA-Z]*\\d+[a-zA-Z]\\d+");		// aka C#
        private static readonly Regex alpha_hyphen_numberPattern = new Regex("[a-zA-Z]+-+\\d+$");
        /**
		 * Test the input to see if it lies wihin the range establish by 
		 * Z4 low and Z4 high.  For some instances the input would have to
		 * be split since it may contain a pre-Dir, suffix and post-Dir.
		 * Single characters, alpha-alpha, or alphanumeric grid style address
		 * like: 200-CLW-1 according to the sample Austin TX file's elot.
		 * 
		 * @param input
		 * @param z4Lo
		 * @param z4Hi
		 * @return true if input norm matches z4Lo z4Hi
		 */
        public static bool testAddressRange(string input, string z4Lo, string z4Hi)
        {
            // Returns false on any null argument or when the three values do not share one of the
            // shapes tested below.
            bool a_test = false;
            bool isAlphaAlphaNumeric = false;

            if (input == null || z4Lo == null || z4Hi == null)
            {
                return a_test;
            }
            // The order of the checks matters: pure numbers, then pure letters, then mixed, then
            // hyphenated numbers, then letters-hyphen-number.
            if (Utility.isTrulyANumber(input) && Utility.isTrulyANumber(z4Lo) && Utility.isTrulyANumber(z4Hi))
            {
                a_test = testNumericAddressRange(input, z4Lo, z4Hi);
            }
            else if (Utility.isTrulyAlpha(input) && Utility.isTrulyAlpha(z4Lo) && Utility.isTrulyAlpha(z4Hi))
            {
                a_test = testAlphaAddressRange(input, z4Lo, z4Hi);
            }
            else if (Utility.isTrulyAlphNumeric(input) && Utility.isTrulyAlphNumeric(z4Lo) && Utility.isTrulyAlphNumeric(z4Hi))
            {
                bool gridStyleInput = gridStyle_cSharp.IsMatch(input);
                bool gridStyleLowZ4 = gridStyle_cSharp.IsMatch(z4Lo);

                if (gridStyleInput)
                {
                    if (gridStyleLowZ4)
                    {
                        a_test = testGridStyleAddress(input, z4Lo, z4Hi);
                    }
                    else
                    { // low Z4 isn't formatted grid-style
                        // A grid-style input can only match a grid-style low bound.
                        return false;
                    }
                }
                else
                {
                    a_test = testAlphaNumericAddressRange(input, z4Lo, z4Hi);
                }

            }
            else if (input.IndexOf("-") > 0 && Utility.isNumber(input)
                && z4Lo.IndexOf("-") > 0 && Utility.isNumber(z4Lo)
                && z4Hi.IndexOf("-") > 0 && Utility.isNumber(z4Hi))
            {
                a_test = testNumericAddressRange(Utility.returnNumbers(input), Utility.returnNumbers(z4Lo), Utility.returnNumbers(z4Hi));
            }
            else if (alpha_hyphen_numberPattern.IsMatch(input) && alpha_hyphen_numberPattern.IsMatch(z4Lo) && alpha_hyphen_numberPattern.IsMatch(z4Hi))
            {
                a_test = testAlpha_hyphen_number(input, z4Lo, z4Hi);
            }
            return a_test;
        }

        /// <summary>
        /// Values must have the same trimmed length; only the last character is compared against
        /// the bounds, e.g. "BC" lies between "BA" and "BZ".
        /// </summary>
        private static bool testAlphaAddressRange(string input, string z4Lo, string z4Hi)
        {
            bool retVal = false;
            int sizeInput = input.Trim().Length;
            int sizeZ4Lo = z4Lo.Trim().Length;

            if (sizeInput != sizeZ4Lo)
            {
                return retVal;
            }

            char keyChar, loChar, hiChar;
            if (sizeInput == 1)
            {
                keyChar = input[0];
                loChar = z4Lo[0];
                hiChar = z4Hi[0];
                if (loChar <= keyChar && keyChar <= hiChar)
                {
                    retVal = true;
                }
            }
            else if (sizeInput > 1)
            {
                keyChar = input[input.Length - 1];
                loChar = z4Lo[z4Lo.Length - 1];
                hiChar = z4Hi[z4Hi.Length - 1];
                if (loChar <= keyChar && keyChar <= hiChar)
                {
                    retVal = true;
                }
            }
            return retVal;
        }

        private static bool testNumericAddressRange(string input, string z4Lo, string z4Hi)
        {
            bool retVal = false;
            int low = int.Parse(z4Lo);
            int high = int.Parse(z4Hi);
            int key = int.Parse(input);

            if (low <= key && key <= high)
            {
                retVal = true;
            }
            return retVal;
        }

        private static bool testAlphaNumericAddressRange(string input, string z4Lo, string z4Hi)
        {
            bool retVal = false;
            string value = input;

            //  Have to account for these
            //  11) W65TH     W 65TH
            //  12) W9       
            //  13) 1STAVE   

            string alpha = Utility.returnAlpha(value);
            string num = Utility.returnNumbers(value);

            // Hyphenated values and values without letters are rejected before the last letter is
            // read.
            if (value.IndexOf('-') > -1 || (alpha != null && alpha.Length == 0))
            {
                return retVal;
            }
            char suffix = alpha[alpha.Length - 1];

            if (value == null || alpha == null || num == null)
            {
                return retVal;
            }

            string icIfs = null;
            string icIfsAlpha = null;
            string icIfsNum = null;

            string oc1Ofs = null;
            string oc1OfsAlpha = null;
            string oc1OfsNum = null;

            // Letters at the start are treated as a prefix and letters at the end as a suffix;
            // both must have the same form as the low bound.
            bool inputIsSandwiched = value.StartsWith(alpha);
            bool inputIsSuffixed = value.EndsWith(alpha);

            icIfs = z4Lo;
            icIfsAlpha = Utility.returnAlpha(icIfs);
            icIfsNum = Utility.returnNumbers(icIfs);

            oc1Ofs = z4Hi;
            oc1OfsAlpha = Utility.returnAlpha(oc1Ofs);
            oc1OfsNum = Utility.returnNumbers(oc1Ofs);

            bool AinCIsSandwiched = z4Lo.StartsWith(icIfsAlpha);
            bool AinCIsSuffixed = z4Lo.EndsWith(icIfsAlpha);

            if (icIfs == null || icIfsAlpha == null || icIfsNum == null
                || oc1Ofs == null || oc1OfsAlpha == null || oc1OfsNum == null)
            {
                return retVal;
            }

            if (inputIsSandwiched && AinCIsSandwiched)
            { // do Prefixed test

                if (alpha.Length != icIfsAlpha.Length)
                {
                    return retVal;
                }

                // *Check* to see if their prefxes match up
                if (alpha.Equals(icIfsAlpha))
                {
                    // if they do then take the numeric portions and test for range
                    int iInput = int.Parse(num);
                    int iIcIfs = int.Parse(icIfsNum);
                    int iOc1Ofs = int.Parse(oc1OfsNum);
                    if (iIcIfs <= iInput && iOc1Ofs >= iInput)
                    {
                        retVal = true;
                    }
                }
            }
            else if (inputIsSuffixed && AinCIsSuffixed)
            { // do Suffixed test

                // Could be 100A  or 100AA
                if (alpha.Length > 1)
                {		// 9-9424-RA vs 9-9424-RG Match
                    string partOfAlpha = alpha.Substring(0, alpha.Length - 1);
                    if (alpha.Length != icIfsAlpha.Length
                        || !icIfsAlpha.StartsWith(partOfAlpha))
                    {
                        return retVal;
                    }
                }

                char lastCharIfs = icIfsAlpha[icIfsAlpha.Length - 1];
                char lastCharOfs = oc1OfsAlpha[oc1OfsAlpha.Length - 1];


                int iInput = int.Parse(num);		// 128
                int iIcIfs = int.Parse(icIfsNum);	// 106
                int iOc1Ofs = int.Parse(oc1OfsNum);	// 106

                // Could be 100A  or 100AA
                if (lastCharIfs == suffix && lastCharOfs == suffix)
                {
                    if (iIcIfs <= iInput && iOc1Ofs >= iInput)
                    {
                        retVal = true;
                    }
                }
                else if (iInput == iIcIfs && iInput == iOc1Ofs)
                {
                    // Dangerous, Alpha check above checks for Left/Right adresses
                    // but if add ranges as non-usps-format usually R.R. addresses
                    if (lastCharIfs <= suffix && lastCharOfs >= suffix)
                        retVal = true;
                }
            }

            return retVal;
        }

        private static bool testGridStyleAddress(string input, string z4Lo, string z4Hi)
        {
            bool retVal = false;

            return retVal;
        }

        private static bool testDigitsHyphenDigitsAddressRange(string input, string z4Lo, string z4Hi)
        {
            bool retVal = false;
            int low = int.Parse(z4Lo);
            int high = int.Parse(z4Hi);
            int key = int.Parse(input);

            if (low <= key && key <= high)
            {
                retVal = true;
            }
            return retVal;
        }

        private static bool testAlpha_hyphen_number(string input, string z4Lo, string z4Hi)
        {
            /*
             *  Make sure the the records start out being the same format.
             *  Check for a index of '-' in the proper places.
             *  example:  R- 100  to R-399
             */
            bool retVal = false;
            // All three values must have their hyphen at the same position and the same letters
            // before comparing the numbers, e.g. R-150 in R-100..R-399.
            int iIfIndexHyphen = input.IndexOf("-");
            int iZ4LoIndexHyphen = z4Lo.IndexOf("-");
            int iZ4HiIndexHyphen = z4Hi.IndexOf("-");
            if (iZ4LoIndexHyphen != iIfIndexHyphen || iZ4HiIndexHyphen != iIfIndexHyphen)
            {
                return retVal;
            }

            string ifAlpha = Utility.returnAlpha(input);
            string ifNum = Utility.returnNumbers(input);
            string ofLoAlpha = Utility.returnAlpha(z4Lo);
            string ofLoNum = Utility.returnNumbers(z4Lo);
            string ofHiAlpha = Utility.returnAlpha(z4Hi);
            string ofHiNum = Utility.returnNumbers(z4Hi);

            if (!ifAlpha.Equals(ofLoAlpha) || !ifAlpha.Equals(ofHiAlpha))
            {
                return retVal;
            }

            int iIf = int.Parse(ifNum);
            int iLo = int.Parse(ofLoNum);
            int iHi = int.Parse(ofHiNum);
            if (iLo <= iIf && iIf <= iHi)
            {
                retVal = true;
            }

            return retVal;
        }
        /*
         * DVD 4 does not implement these constants any more, they are in Z4Range I.E. "P", "B", "O", "E"
         */
        public static string testOddOrEvenPrimNum(string input)
        {
            string result = "";
            if (input == null || input.Trim().Length == 0)
            {
                return result;
            }
            string val = input;

            // 121 MEADOWVIEW DRIVE is: PRIM-NAME NUM PRE-DIR TYP-CD
            // doing this do deal with batch outputs..being sure that
            // just the address lines are addressed..not city, etc
            int spaceIndex = val.IndexOf(" ");
            if (spaceIndex != -1)
            {
                val = val.Substring(0, spaceIndex);
            }
            int chkOddEven = 0;

            if (Utility.isNumber(val))
            {
                spaceIndex = val.IndexOf("-");
                if (spaceIndex != -1)
                {
                    // For a hyphenated number only the final character is checked, e.g. "12-7" is
                    // odd.
                    val = val.Substring(val.Length - 1);
                }
                try
                {
                    chkOddEven = int.Parse(val) % 2;
                }
                catch (Exception) { }
                if (chkOddEven == 0)
                {
                    result = "E";
                }
                else
                {
                    result = "O";
                }
            }
            else
            {
                if (Utility.isAlpha(val))
                {
                    result = "B";
                }
                else
                {		// not a number, not alpha, check the last number
                    // W4273205  now has a valid Z4Range
                    for (int i = val.Length - 1; i >= 0; i--)
                    {
                        char ch = val[i];
                        if (ch >= '0' && ch <= '9')
                        {
                            // A digit character's code has the same parity as the digit, since '0'
                            // is 48.
                            chkOddEven = ch % 2;
                            if (chkOddEven == 0)
                            {
                                result = "E";	// there are some '0' that came in as 48
                            }
                            else
                            {
                                result = "O";
                            }
                            break;
                        }
                    }
                }
            }
            return result;
        }

    }
}
