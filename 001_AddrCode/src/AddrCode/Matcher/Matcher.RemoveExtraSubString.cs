/*
 * Strips honorifics, connector words and business or agency designators from an upper-case record
 * string so that differently worded names reduce to a common core. It trims the text and then
 * applies a fixed series of ordinal, case-sensitive String.Replace calls, and the result is
 * written back through the ref parameter. Patterns match anywhere in the text, not only as whole
 * words, so the order of the calls decides which form of a word is removed.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using log4net;
using System.Windows.Forms;

namespace AddrCode.Matcher
{
    partial class Matcher
    {
        /// <summary>
        ///This function clean up the records, to Remove record strings with										
        /// </summary>
        /// <param name="sRecordstring"></param>
        private static void RemoveExtraSubString(ref string sRecordstring)
        {
            // The work is done on a local copy and assigned back only at the end, so if a call
            // throws (a null input throws at Trim), the caller's variable keeps its original
            // value.
            String tmpsRecordsting = "";
            tmpsRecordsting = sRecordstring;

            // Trim runs only here, so spaces left where a word is removed later are not trimmed
            // again. An empty input passes through every step and comes back empty.
            tmpsRecordsting = tmpsRecordsting.Trim();
            // Matching is case-sensitive, so only upper-case text is affected: "the " is left as
            // it is, while "THE ACME" becomes "ACME".
            tmpsRecordsting = tmpsRecordsting.Replace("THE ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("OF ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("BY ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("ALSO ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("AT ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("FOR ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("I.E ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("ETC ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("AND CO", "");
            tmpsRecordsting = tmpsRecordsting.Replace("IN CARE OF", "");

            tmpsRecordsting = tmpsRecordsting.Replace("ET AL", "");
            tmpsRecordsting = tmpsRecordsting.Replace("ET AL", "");

            tmpsRecordsting = tmpsRecordsting.Replace("ATTENTION ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("ATTN: ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MR ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MRS ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MISS ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MS ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("SIR ", "");
            tmpsRecordsting = tmpsRecordsting.Replace("DR ", "");
            // Abbreviations are removed in pairs: the form with spaces on both sides handles a
            // word in the middle, and the form without a trailing space catches it at the end. For
            // example, "SMITH DDS" contains no " DDS " and becomes "SMITH" at the next step.
            tmpsRecordsting = tmpsRecordsting.Replace(" PHD ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" DDS ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" DDS", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" RN ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" RN", "");

            tmpsRecordsting = tmpsRecordsting.Replace("ADMINISTRATION", "");
            tmpsRecordsting = tmpsRecordsting.Replace("ADMN", "");

            tmpsRecordsting = tmpsRecordsting.Replace("AGENCY", "");
            tmpsRecordsting = tmpsRecordsting.Replace("AGCY ", "");

            tmpsRecordsting = tmpsRecordsting.Replace("BRANCH", "");
            tmpsRecordsting = tmpsRecordsting.Replace("BRNCH ", "");
            // Bare short forms such as " BR" also match the start of a longer word that follows a
            // space, so these calls come after the longer spellings in each group.
            tmpsRecordsting = tmpsRecordsting.Replace(" BR ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" BR", "");

            tmpsRecordsting = tmpsRecordsting.Replace("CENTER", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" CTR ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" CTR", "");

            tmpsRecordsting = tmpsRecordsting.Replace(" OFC ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" OFC", "");
            tmpsRecordsting = tmpsRecordsting.Replace("OFFICE ", "");

            tmpsRecordsting = tmpsRecordsting.Replace("COMPANY", "");

            // The full word goes first. If " CORP" ran before "CORPORATION", "ACME CORPORATION"
            // would become "ACMEORATION". With this order, "ACME CORP" loses " CORP" and becomes
            // "ACME".
            tmpsRecordsting = tmpsRecordsting.Replace("CORPORATION", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" CORP ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" CORP", "");

            tmpsRecordsting = tmpsRecordsting.Replace(" CO ", "");
            // A trailing " CO" is cut by length instead of being replaced, so words such as "
            // COUNTY" elsewhere in the string are left intact. For example, "ACME CO" has length
            // 7, and Substring(0, 4) returns "ACME".
            if (tmpsRecordsting.EndsWith(" CO", StringComparison.Ordinal))
                tmpsRecordsting = tmpsRecordsting.Substring(0, tmpsRecordsting.Length - 3);

            tmpsRecordsting = tmpsRecordsting.Replace("DIVISION", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" DIV ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" DIV", "");

            tmpsRecordsting = tmpsRecordsting.Replace("ENTERPRISE", "");
            tmpsRecordsting = tmpsRecordsting.Replace("ENTRPRS ", "");

            tmpsRecordsting = tmpsRecordsting.Replace("GOVERNMENT ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" GOVT ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" GOVT", "");

            tmpsRecordsting = tmpsRecordsting.Replace(" GROUP ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" GROUP", "");
            tmpsRecordsting = tmpsRecordsting.Replace("GROUP", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" GRP ", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" GRP", "");

            tmpsRecordsting = tmpsRecordsting.Replace("HEADQUARTERS", "");
            tmpsRecordsting = tmpsRecordsting.Replace("HDQTRS", "");

            tmpsRecordsting = tmpsRecordsting.Replace("INCORPORATED", "");
            // "INC" is removed wherever it appears, including inside a longer word, because this
            // pattern has no surrounding spaces.
            tmpsRecordsting = tmpsRecordsting.Replace("INC", "");

            tmpsRecordsting = tmpsRecordsting.Replace("LABORATORY", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" LAB ", "");

            tmpsRecordsting = tmpsRecordsting.Replace("LIMITED", "");
            tmpsRecordsting = tmpsRecordsting.Replace("LTD", "");

            tmpsRecordsting = tmpsRecordsting.Replace("MANAGEMENT", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MGMT", "");

            tmpsRecordsting = tmpsRecordsting.Replace("MANUFACTURER", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MANUFACTURING", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MFR", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MFG", "");

            tmpsRecordsting = tmpsRecordsting.Replace("MUNICIPAL", "");
            tmpsRecordsting = tmpsRecordsting.Replace("MNCPL", "");

            tmpsRecordsting = tmpsRecordsting.Replace("NATIONAL", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" NATL ", "");

            tmpsRecordsting = tmpsRecordsting.Replace("PARTNERSHIP", "");
            tmpsRecordsting = tmpsRecordsting.Replace("PRTNRSHP", "");

            tmpsRecordsting = tmpsRecordsting.Replace("SYSTEM", "");
            tmpsRecordsting = tmpsRecordsting.Replace(" SYS ", "");

            // The caller's string is replaced only once, after all the removals have run.
            sRecordstring = tmpsRecordsting;
        }

              

    }
   }
