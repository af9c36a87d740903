/*
 * Holds shared static match state and answers questions about it. The main piece is a record stack
 * of candidate address records grouped by kind: firm, highrise, highrise default, street, route,
 * PO box and general delivery. SetElotFileLocation opens the elot reader and re-initializes the
 * stack. The count methods summarize the stack. The verify and fetch methods locate one candidate
 * from a Weights entry, using its type code to pick the stack array and its index to pick the
 * entry, and copy it into an ACCU_ADDR_REC. That record is then compared with parser output or
 * checked through AccuDPV.
 */
using System;
using log4net;

using AddrCode.DataLayout;
using AddrCode.Parser;
using AddrCode.AddrMem;
using AddrCode.DataLayout.File;
using System.Windows;
using AddrCode.ElotClass;
using AddrCode.ACommon;
using AddrCode.AccuDPV;

/* --------------------------------------------
 * umatch.c
 * - manages matches as they happen
 * --------------------------------------------
*/

namespace AddrCode.Matcher
{
    // ---------------------------------------------------------------
    // Contains all the code/data to match operations
    // ---------------------------------------------------------------
    internal partial class Matcher 
    {
        // ---------------------------------------------------------------
        // Constants used to set weight level quality in 
        // the WeightMatch variable.
        // ---------------------------------------------------------------
        public const int Weight1_Better		= 1;
        public const int Weight1_Equal		= 0;
        public const int Weight1_Worse		= -1;
        /// <summary>
        /// Exact address weight a street candidate must have before GetMatchCountWithStreetAddress
        /// counts it.
        /// </summary>
        public const int      Weight1_Perfect		= 100;

        // ---------------------------------------------------------------
        // common declarations
        // ---------------------------------------------------------------
        private static readonly ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        // debug
        private static DataLayout.DataLayout.RecordData m_RecordDataWork = new DataLayout.DataLayout.RecordData();
        
        // ---------------------------------------------------------------
        // Matching data
        // ---------------------------------------------------------------
        public static RecordStack_2     m_RecordStack_2 = new RecordStack_2();
	    private static Weights m_BestAddrWeight = new Weights();
        // ---------------------------------------------------------------
        // Error Handling
        // ---------------------------------------------------------------
        public static string m_sErrorString = "";
        public static int m_nError = 0;
        // ---------------------------------------------------------------
        // Match results for DLL
        // ---------------------------------------------------------------
        public static int m_match = 0;
        // ---------------------------------------------------------------
        //  records.
        // ---------------------------------------------------------------
        public static byte[] m_DataInfo = new byte[500];
        public static Int16 mdiSize = 0; // %% size of m_DataInfo
        // Support multi returns for GetMatchRecord
        public static Int16 multiRecord = 0; // number of matches for multireturns
        
        // PrescanCustRec changed detection
        public static bool fFirmTableIsReady = false;

        // elot class
        public static ElotReader elot = new ElotReader();
        
        /// <summary>
        /// Set elot files path.
        /// </summary>
        public static void SetElotFileLocation(string rsElotDataFile, string rsElotIndexFile)
        {
            // The elot files are opened first, and then the record stack is re-initialized through
            // Init.
            elot.OpenElot(rsElotDataFile, rsElotIndexFile);
            m_RecordStack_2.Init();
        }

        /// <summary>
        /// Close elot files.
        /// </summary>
        public static void CloseElotFile()
        {
            // Closes through the same ElotReader instance that SetElotFileLocation opened; the
            // record stack is left as it is.
            elot.CloseElot();
        }

        /// <summary>
        /// Get match count over firm, highrise, highrise default, route,
        /// PO box and general delivery matches (street matches are not counted).
        /// </summary>
        /// <returns></returns>
        public static int GetMatchCount()
        {
            // Counts every candidate kind except streets. sc is held at 0 so the formula below
            // matches GetMatchCountWithStreetAddress.
            int
                fc = m_RecordStack_2.FirmCount,
                hc = m_RecordStack_2.HighriseCount,
                hdc = m_RecordStack_2.HightDfltCount,
                sc = 0;                             // NOTE: no streeet address count

            int
                rc = m_RecordStack_2.RouteCount,    // RR
                pc = m_RecordStack_2.POBoxCount,    // PO BOX
                gc = m_RecordStack_2.GenDelCount,   // GEND DEL
                ret = 0;

            // If any single kind has exactly one candidate, the result is 1 whatever the other
            // kinds hold. For example, FirmCount 1 with RouteCount 3 returns 1, not 4.
            if (fc == 1 || hc == 1 || hdc == 1 || sc == 1 || rc == 1 || pc == 1 || gc == 1)
            {
                ret = 1;
            }
            else
            {
                // This branch is reached only when every kind has 0 or at least 2 candidates. For
                // example, Firm 2 plus POBox 3 gives 5, and all zero gives 0.
                ret = fc + hc + hdc + sc;
                ret += rc + pc + gc;
            }

            return ret;
        }

        /// <summary>
        /// Works like GetMatchCount, except that streets contribute 0 or 1. Streets contribute 1
        /// only when at least one street candidate has a perfect address weight and a last-line
        /// weight of at least 85.
        /// </summary>
        public static int GetMatchCountWithStreetAddress()
        {
            int
                fc = m_RecordStack_2.FirmCount,
                hc = m_RecordStack_2.HighriseCount,
                hdc = m_RecordStack_2.HightDfltCount,
                sc = 0;                             // NOTE: no streeet address count

            // Calculate the Street address exist count for special
            // EDDM rules - only counting street matches
            if (m_RecordStack_2.StreetCount>0)
            {
                // Streets start uncounted. This assignment repeats the initializer, so sc stays 0
                // when no street candidate qualifies.
                sc = 0;
                // The scan stops at the first qualifying street, so several perfect street
                // candidates still add only 1.
                for (int i = 0; i < m_RecordStack_2.StreetCount; i++)
                {
                    // Both conditions must hold. For example, weights of 100 and 84 fail, while
                    // 100 and 85 pass.
                    if (
                        (m_RecordStack_2.Street[i].nAddrWeight == Weight1_Perfect) &&
                        (m_RecordStack_2.Street[i].nLastLineWeight >= 85)
                       )
                    {
                        // Setting sc to 1 triggers the single-match rule below. For example, Firm
                        // 2 plus one qualifying street returns 1, while Firm 2 with no qualifying
                        // street returns 2.
                        sc = 1;
                        break;
                    }
                }
            }


            int
                rc = m_RecordStack_2.RouteCount,
                pc = m_RecordStack_2.POBoxCount,
                gc = m_RecordStack_2.GenDelCount,
                ret =0;

            if (fc == 1 || hc == 1 || hdc == 1 || sc == 1 || rc == 1 || pc == 1 || gc == 1)
            {
                ret = 1;
            }
            else
            {
                ret = fc + hc + hdc + sc;
                ret += rc + pc + gc;
            }

            return ret;
        }
                
        /// <summary>
        /// Get match record count.
        /// </summary>
        /// <returns></returns>
        public static short GetNumberofMatchRecord()
        {
            // Plain total of all seven kinds, streets included, with no collapse to 1. The int sum
            // is cast to short.
            return
                (short)(
                    m_RecordStack_2.FirmCount       + 
                    m_RecordStack_2.HighriseCount   + 
                    m_RecordStack_2.HightDfltCount  +    
                    m_RecordStack_2.StreetCount     +
                    m_RecordStack_2.POBoxCount      +
                    m_RecordStack_2.RouteCount      +
                    m_RecordStack_2.GenDelCount
                );
        }

        /// <summary>
        /// Verify DPV
        /// </summary>
        /// <param name="weight1"></param>
        /// <returns></returns>
        public static bool VerifyDPV(ref Weights weight1)
        {
            // Init and then Clear give a blank record. If the type code matches no branch below,
            // that blank record is what AccuDPV receives.
            DataLayout.DataLayout.ACCU_ADDR_REC rec =
                new DataLayout.DataLayout.ACCU_ADDR_REC();
            rec.Init();
            rec.Clear();

            DataLayout.DataLayout.AccuDPVData acrec =
                new DataLayout.DataLayout.AccuDPVData();

            // The type code chooses the stack array and weight1.index chooses the entry. The index
            // must lie within that kind's stored candidates.
            if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE)
                m_RecordStack_2.Highrise[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE_DFLT)
                m_RecordStack_2.HightDflt[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.STREET)
                m_RecordStack_2.Street[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.ROUTE)
                m_RecordStack_2.Route[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.POBOX)
                m_RecordStack_2.POBox[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.GENEL_DELIVERY)
                m_RecordStack_2.GenDel[weight1.index].CopyTo(ref rec);

            // The copied record goes to AccuDPV together with the shared AddrMem record data, a
            // fresh AccuDPVData and 0.
            if(AccuDPV.AccuDPV.VerifyDPV(ref rec,
                AddrMem.AddrMem.recData, ref acrec, 0))
            {
                // On success, DPV is set to 89, and DPVhsx and DPVRet are read back from rec,
                // which the call received by ref. Because weight1 is passed by ref, the caller
                // sees all three fields.
                weight1.DPV = 89;
                weight1.DPVhsx = rec.DPVhsx;
                weight1.DPVRet = rec.DPVRet;
                return true;
            }
            else
            {
                // On failure only DPV changes, to 78; DPVhsx and DPVRet keep whatever the caller's
                // Weights already held.
                weight1.DPV = 78;
                return false;
            }
        }

        /// <summary>
        /// Loads the two weighted candidates the same way VerifyDPV does. Returns true exactly when
        /// the first five bytes of their zip_code fields agree. Neither Weights value is modified.
        /// </summary>
        public static bool VerifyZipAndDPV(Weights weight1, Weights weight2)
        {
            // Both records are blanked, so a type code that selects no array leaves that record's
            // zip_code as cleared bytes for the comparison.
            DataLayout.DataLayout.ACCU_ADDR_REC rec1 = new DataLayout.DataLayout.ACCU_ADDR_REC(),
                                                rec2 = new DataLayout.DataLayout.ACCU_ADDR_REC();
            rec1.Init(); rec1.Clear();
            rec2.Init(); rec2.Clear();

            DataLayout.DataLayout.AccuDPVData acrec =
                new DataLayout.DataLayout.AccuDPVData();

            if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref rec1);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref rec1);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE)
                m_RecordStack_2.Highrise[weight1.index].CopyTo(ref rec1);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE_DFLT)
                m_RecordStack_2.HightDflt[weight1.index].CopyTo(ref rec1);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.STREET)
                m_RecordStack_2.Street[weight1.index].CopyTo(ref rec1);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.ROUTE)
                m_RecordStack_2.Route[weight1.index].CopyTo(ref rec1);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.POBOX)
                m_RecordStack_2.POBox[weight1.index].CopyTo(ref rec1);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.GENEL_DELIVERY)
                m_RecordStack_2.GenDel[weight1.index].CopyTo(ref rec1);

            // The second candidate is selected by the same type-and-index rules as the first.
            if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight2.index].CopyTo(ref rec2);
            else if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight2.index].CopyTo(ref rec2);
            else if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE)
                m_RecordStack_2.Highrise[weight2.index].CopyTo(ref rec2);
            else if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE_DFLT)
                m_RecordStack_2.HightDflt[weight2.index].CopyTo(ref rec2);
            else if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.STREET)
                m_RecordStack_2.Street[weight2.index].CopyTo(ref rec2);
            else if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.ROUTE)
                m_RecordStack_2.Route[weight2.index].CopyTo(ref rec2);
            else if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.POBOX)
                m_RecordStack_2.POBox[weight2.index].CopyTo(ref rec2);
            else if (weight2.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.GENEL_DELIVERY)
                m_RecordStack_2.GenDel[weight2.index].CopyTo(ref rec2);

            // if not the same zip, skip
            if (CytaLixCommon.CompareBytes(rec1.zip_code, 0, rec2.zip_code, 0, 5) != 0)
                return false;

            // if all conditions are met, return true
            return true;
        }

        /// <summary>
        /// Compares a consonant key of the selected candidate's street name with one built from the
        /// parser's ppnam_parse. If the keys agree, it runs AccuDPV on the candidate. Each key
        /// drops the uppercase vowels, spaces and zero bytes, and skips a consonant equal to the
        /// last one kept. For example, MAIN ST becomes MNST, MILL becomes ML, and BOB becomes B.
        /// </summary>
        public static bool VerifyStreetAndDPV(Weights weight1)
        {
            // Both names are scanned over 28 bytes, so a key never exceeds 28 bytes. The
            // zero-filled tail past the key takes part in the length-based comparisons below.
            byte[] buf1 = new byte[28];
            byte[] buf2 = new byte[28];
            // j1 ends as the reference key length and j as the parsed key length.
            Int16 j1 = 0, j = 0,
                i1 = 0, i = 0;
            // flag8 records whether the parsed name contains a space followed by a non-space byte.
            // That choice decides which comparison rule is applied below.
            bool flag8 = false;

            DataLayout.DataLayout.ACCU_ADDR_REC rec =
                new DataLayout.DataLayout.ACCU_ADDR_REC();
            rec.Init();
            rec.Clear();

            DataLayout.DataLayout.AccuDPVData acrec =
                new DataLayout.DataLayout.AccuDPVData();

            // build reference street name
            if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE)
                m_RecordStack_2.Highrise[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE_DFLT)
                m_RecordStack_2.HightDflt[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.STREET)
                m_RecordStack_2.Street[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.ROUTE)
                m_RecordStack_2.Route[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.POBOX)
                m_RecordStack_2.POBox[weight1.index].CopyTo(ref rec);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.GENEL_DELIVERY)
                m_RecordStack_2.GenDel[weight1.index].CopyTo(ref rec);

            // Reference key from the stored candidate's str_name.
            j1 = 0;
            for (short m = 0; m < 28; m++)
            {
                // Skips ASCII A, E, I, O, U, space and zero. Every other byte is a candidate for
                // the key.
                if (rec.str_name[m] != 65 && rec.str_name[m] != 69 && rec.str_name[m] != 73 && rec.str_name[m] != 79 &&
                    rec.str_name[m] != 85 /*VOWELS*/ && rec.str_name[m] != 32 && rec.str_name[m] != 0)
                { //spaces handled by embedded logic
                    if (j1 > 0)
                    {
                        // The duplicate check looks only at the last kept byte. Vowels between two
                        // equal consonants therefore still let them collapse, as with BOB.
                        if (buf1[j1 - 1] == rec.str_name[m])
                        {
                        }//nop
                        else { buf1[j1++] = rec.str_name[m]; }
                    }
                    else
                    {
                        buf1[j1++] = rec.str_name[m];
                    }
                }
            }

            // build comparing street name
            j = 0;
            // Parsed key from the parser's ppnam_parse, built by the same rules as the reference
            // key.
            for (short m = 0; m < 28; m++)
            {
                if (Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] != 65 && Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] != 69 && Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] != 73 && Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] != 79 &&
                    Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] != 85 /*VOWELS*/ && Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] != 32 && Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] != 0)
                {   //spaces handled by embedded logic
                    if (j > 0)
                    {
                        if (buf2[j - 1] == Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m])
                        {
                        }//nop
                        else { buf2[j++] = Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m]; }
                    }
                    else
                    {
                        buf2[j++] = Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m];
                    }
                }
                else if (m < 27 && Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m] == 32 && Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[m + 1] != 32)
                {
                    // The check m < 27 keeps index m+1 inside the 28 bytes. For MAIN ST, the space
                    // at index 4 is followed by S, so flag8 becomes true. A single word followed
                    // only by spaces or zero bytes leaves it false.
                    flag8 = true;
                }
            }

            if (!flag8)
            {
                // For a single-word parsed name, the keys are compared over both lengths j and j1.
                // A parsed ML against a reference MLR agrees over 2 bytes but fails over 3, where
                // R meets a zero byte.
                if ((CytaLixCommon.CompareBytes((byte[])buf2, 0, (byte[])buf1, 0, j) != 0) ||
                (CytaLixCommon.CompareBytes((byte[])buf2, 0, (byte[])buf1, 0, j1) != 0))
                {
                    return false;
                }
                else
                {
                    // AccuDPV runs only after the names agree, using the same arguments as in
                    // VerifyDPV.
                    if (AccuDPV.AccuDPV.VerifyDPV(ref rec,
                        AddrMem.AddrMem.recData, ref acrec, 0))
                    {
                        // Only DPV is set here; DPVhsx and DPVRet are not copied as they are in
                        // VerifyDPV.
                        weight1.DPV = 89;

                        return true;
                    }
                    else
                        return false;
                }
            }
            else
            {
                // For a multi-word parsed name, only the parsed key's length j is compared. A
                // parsed ML therefore accepts a reference MLR, because its first 2 bytes agree.
                if (CytaLixCommon.CompareBytes((byte[])buf2, 0, (byte[])buf1, 0, j) != 0)
                {
                    return false;
                }
                else
                {
                    if (AccuDPV.AccuDPV.VerifyDPV(ref rec,
                        AddrMem.AddrMem.recData, ref acrec, 0))
                    {
                        // Same DPV assignment as the single-word branch.
                        weight1.DPV = 89;

                        return true;
                    }
                    else
                        return false;
                }
            }
        }

        /// <summary>
        /// Get match record from weight variable
        /// </summary>
        /// <param name="weight1"></param>
        /// <param name="MatchRecord"></param>
        /// <returns></returns>
        public static bool GetMatchRecordFromWeight(Weights weight1, ref DataLayout.DataLayout.ACCU_ADDR_REC MatchRecord)
        {
            // Copies the weighted candidate into the caller's MatchRecord, which is passed by ref.
            // It selects the candidate by type code and index, as the verify methods do. A type
            // code matching no kind returns false and leaves MatchRecord unchanged.
            byte[] buf1 = new byte[28];
            byte[] buf2 = new byte[28];
            Int16 j1 = 0, j = 0,
                i1 = 0, i = 0;
            bool flag8 = false;
            // get the match
            if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref MatchRecord);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.FIRM)
                m_RecordStack_2.Firm[weight1.index].CopyTo(ref MatchRecord);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE)
                m_RecordStack_2.Highrise[weight1.index].CopyTo(ref MatchRecord);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.HIGHRISE_DFLT)
                m_RecordStack_2.HightDflt[weight1.index].CopyTo(ref MatchRecord);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.STREET)
                m_RecordStack_2.Street[weight1.index].CopyTo(ref MatchRecord);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.ROUTE)
                m_RecordStack_2.Route[weight1.index].CopyTo(ref MatchRecord);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.POBOX)
                m_RecordStack_2.POBox[weight1.index].CopyTo(ref MatchRecord);
            else if (weight1.type == (byte)DataLayout.DataLayout.ADDR_RECORD_TYPES.GENEL_DELIVERY)
                m_RecordStack_2.GenDel[weight1.index].CopyTo(ref MatchRecord);
            else
                return false;

            // true means a candidate was copied. The caller must supply an index within that
            // kind's stored entries.
            return true;
        }
    }
}
