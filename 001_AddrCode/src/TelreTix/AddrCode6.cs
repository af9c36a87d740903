/*
 * Turns raw address strings into the fixed byte records that the shared address engine reads, runs
 * the engine and returns or stores its results. AZGetRDI opens two RDI resource files after a
 * license check, keeping them in slots 9 and 10 of AccuLacsLink's shared file tables. It then
 * packs a ZIP, ZIP+4 and delivery point into an ACCU_ADDR_REC for RdiXc0. Both AZSetAddrBlock
 * overloads trim, space-collapse and clamp each field into a new ACCU_INREC, install it as
 * AddrMem.inData and call AddrProcess, which fills outRec; the country overload can instead send
 * the record to the canada validator. AZProcessJSONAddr repeats this for each address read from a
 * JSON request and joins the formatted results, and because AddrMem.inData, AccuLacsLink.Rdi and
 * m_mixedCaseValue are static, calls depend on what earlier calls left there.
 */
using System;
using System.IO;
using System.Text;
using AddrCode.AddrMem;
using AddrCode.CassProcess;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AddrCode.CAccuTools;
using log4net;

namespace TelreTix
{
    public partial class AddrCode6 : TelreTix.iAddrCode6
    {
        /// <summary>
        /// Returns the byte RdiXc0 leaves in rdiData.Rdi, 0x20 (space) when no lookup runs, or 69
        /// when the license check fails. A lookup needs input_zipcode of exactly 5 characters,
        /// input_zip4 of exactly 4 whose first character is not a space; input_dpb is used only
        /// when it is exactly 2 characters. Any string argument that is reached must not be null,
        /// since its Length is read unguarded. Example: ("12345", "    ", "01") copies the ZIP and
        /// delivery point, but addon_low[0] stays a space, so the result is 0x20.
        /// </summary>
        public byte AZGetRDI( string rdiPath, string input_zipcode, string input_zip4, string input_dpb )
        {
            // strLength and principalBegin are reused for each field: strLength ends at the index
            // of the last character that is neither space nor NUL (−1 for a blank field), and
            // principalBegin walks from 0 up to it.
            short strLength = 0;
            short principalBegin = 0;
            short extraSpacesHit = 0;
            string rdi_nm;
            int rc_rdi;

            // *****
            // Load a consistent amount of R-Files (RDI) based upon license file
            // *****
            if ( AddrCode.AccuLacsLink.Rdi != 1 )
            {

                // *****
                // Check CassLib license for RDI access
                // *****
                rc_rdi = checkRDIlicense( rdiPath, 1 );
                // A negative result aborts before any file is opened and leaves Rdi unchanged, so
                // the check runs again on the next call.
                if ( rc_rdi < 0 )
                {
                    // Returned before rdiData exists, so no lookup is attempted on a license
                    // failure.
                    return 69;
                }

                // The hs9 name is preferred and R9 is tried only when it is absent; the second
                // file below uses the same fallback.
                rdi_nm = rdiPath + "rts.hs9";	// Initially search for rts.hs9 RDI file
                if ( !File.Exists( rdi_nm ) )	// Now attempt to find R9 RDI file
                    rdi_nm = rdiPath + "R9";
                // Rdi = 2 marks the files as missing; because the loading block is entered
                // whenever Rdi is not 1, a later call repeats the license check and the file
                // search.
                if ( !File.Exists( rdi_nm ) ) 				// On error opening RDI resource file, disable action
                {
                    AddrCode.AccuLacsLink.Rdi = 2;
                }
                else
                {
                    // Opened read-only with FileShare.Read so other readers can still open the
                    // file; the stream and its BinaryReader stay open in slot 9 of the shared
                    // tables for later lookups.
                    AddrCode.AccuLacsLink.MemFiles[9] = new FileStream( rdi_nm, FileMode.Open, FileAccess.Read, FileShare.Read );
                    AddrCode.AccuLacsLink.MemFilesR[9] = new BinaryReader( AddrCode.AccuLacsLink.MemFiles[9] );
                    // Setting 1 keeps this loading block from running on later calls.
                    AddrCode.AccuLacsLink.Rdi = 1;	// RDI okay
                }

                // The second file decides the final Rdi: if the first was found but this one is
                // missing, Rdi ends at 2, and if only this one exists, Rdi ends at 1.
                rdi_nm = rdiPath + "rts.hs11";	// Initially search for rts.hs11 RDI file
                if ( !File.Exists( rdi_nm ) )	// Now attempt to find R11 RDI file
                    rdi_nm = rdiPath + "R11";

                if ( !File.Exists( rdi_nm ) ) 				// On error opening RDI resource file, disable action
                {
                    AddrCode.AccuLacsLink.Rdi = 2;
                }
                else
                {

                    // Slot 10 holds the second file, paired with slot 9 above.
                    AddrCode.AccuLacsLink.MemFiles[10] = new FileStream( rdi_nm, FileMode.Open, FileAccess.Read, FileShare.Read );
                    AddrCode.AccuLacsLink.MemFilesR[10] = new BinaryReader( AddrCode.AccuLacsLink.MemFiles[10] );
                    AddrCode.AccuLacsLink.Rdi = 1;	// RDI okay
                }
            }

            // Process RDI
            AddrCode.DataLayout.DataLayout.ACCU_INREC inData = new AddrCode.DataLayout.DataLayout.ACCU_INREC();
            // rdiData receives the packed ZIP, ZIP+4 and delivery point and, after RdiXc0, the
            // answer; the ACCU_INREC above serves only for its izipcLen, izip4Len and idpbLen
            // write counters.
            AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC rdiData = new AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC();
            rdiData.Init();

            // *****
            // RDI
            // Check to see if values were passed in or if the input string was set. //
            // Note that all string must be terminated in a delimiter (0x20, 0x00 (nul)) //
            // Copy ZIP code as characters and no spaces. //
            // *****

            rdiData.Rdi = (byte)0x20;
            // Pre-filling addon_low[0] with a space is what later shows whether any ZIP+4
            // character was copied; a blank ZIP+4 leaves it untouched and skips the lookup.
            rdiData.addon_low[0] = (byte)0x20;

            // Any other combination of lengths skips all packing and returns 0x20 without a
            // lookup.
            if ( input_zipcode.Length == 5 && input_zip4.Length == 4 )
            {
                // ZIP code
                strLength = (short)( input_zipcode.Length - 1 );
                // Walks back over trailing spaces and NULs; "123  " gives strLength 2, so three
                // characters are copied.
                while ( strLength >= 0 )
                {
                    if ( input_zipcode[strLength] != ' ' && input_zipcode[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                // Copies the kept characters, writing at inData.izipcLen; a space is dropped when
                // the byte written just before it is also a space, so "1  23" is stored as "1 23"
                // with izipcLen 4.
                while ( principalBegin < ( strLength + 1 ) )
                {
                    // The first character is always copied, even a space, because there is no
                    // earlier byte to compare it with.
                    if ( principalBegin > 0 )
                    {
                        // The comparison uses the last byte written, not the previous input
                        // character, which is what collapses a run of any length; the (byte) cast
                        // keeps only the low 8 bits of each char.
                        if ( rdiData.zip_code[inData.izipcLen - 1] == (byte)0x20 && input_zipcode[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            rdiData.zip_code[inData.izipcLen++] = (byte)input_zipcode[principalBegin];
                    }
                    else
                        rdiData.zip_code[inData.izipcLen++] = (byte)input_zipcode[principalBegin];

                    principalBegin++;
                }

                // ZIP+4
                strLength = (short)( input_zip4.Length - 1 );
                // ZIP+4 is trimmed and collapsed the same way into addon_low, counted by izip4Len.
                while ( strLength >= 0 )
                {
                    if ( input_zip4[strLength] != ' ' && input_zip4[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        if ( rdiData.addon_low[inData.izip4Len - 1] == (byte)0x20 && input_zip4[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            rdiData.addon_low[inData.izip4Len++] = (byte)input_zip4[principalBegin];
                    }
                    else
                        rdiData.addon_low[inData.izip4Len++] = (byte)input_zip4[principalBegin];

                    principalBegin++;
                }

                // Delivery Point
                if ( input_dpb.Length == 2 )
                {
                    // The delivery point is optional: any length other than 2 leaves DPB as Init
                    // set it and does not stop the lookup.
                    strLength = (short)( input_dpb.Length - 1 );
                    while ( strLength >= 0 )
                    {
                        if ( input_dpb[strLength] != ' ' && input_dpb[strLength] != '\0' )
                            break;
                        strLength--;
                    }

                    principalBegin = 0;
                    while ( principalBegin < ( strLength + 1 ) )
                    {
                        if ( principalBegin > 0 )
                        {
                            if ( rdiData.DPB[inData.idpbLen - 1] == (byte)0x20 && input_dpb[principalBegin] == ' ' )
                                extraSpacesHit = 1;
                            else
                                rdiData.DPB[inData.idpbLen++] = (byte)input_dpb[principalBegin];
                        }
                        else
                            rdiData.DPB[inData.idpbLen++] = (byte)input_dpb[principalBegin];

                        principalBegin++;
                    }
                }

                // ZIP+4 present, perform RDI inquiry
                if ( rdiData.addon_low[0] != (byte)0x20 )
                {
                    // RdiXc0 takes rdiData by ref, and its answer is read back from rdiData.Rdi.
                    AddrCode.AccuLacsLink.RdiXc0( ref rdiData );
                }
            }

            // If RdiXc0 was not called, this is the 0x20 set before packing.
            return rdiData.Rdi;
        }


        /// <summary>
        /// Loads one address into the shared input record and runs AddrProcess on it, which fills
        /// outRec; the method always returns true, so failures show only as exceptions. Every
        /// argument except urbanization is dereferenced without a null check. Fields under their
        /// limit (100 for address lines, city and urbanization, 20 for state and ZIP) are
        /// trailing-trimmed, and address lines and city also have space runs collapsed; longer
        /// values are copied raw and cut at a fixed count.
        /// </summary>
        public bool AZSetAddrBlock( string addressLine1, string addressLine2, string addressLine3, string city, string state, string zipcode, string urbanization )
        {

            short strLength = 0;
            short principalBegin = 0;
            short extraSpacesHit = 0;
            short principalBeginCopy = 0;

            // The record is built locally and installed into AddrMem.inData only after every field
            // is filled, so a throw part way through leaves the shared record reset rather than
            // half-written.
            AddrCode.DataLayout.DataLayout.ACCU_INREC input = new AddrCode.DataLayout.DataLayout.ACCU_INREC();
            input.Init();
            input.Reset();

            // Init runs only while iadl1 is still null, so the shared buffers are allocated once
            // and merely reset on later calls.
            if ( AddrCode.AddrMem.AddrMem.inData.iadl1 == null ) AddrCode.AddrMem.AddrMem.inData.Init();
            AddrCode.AddrMem.AddrMem.inData.Reset();

            // address line 1
            if ( addressLine1.Length < 100 )
            {
                // An all-blank line ends with strLength at −1 and copies nothing, leaving iadl1Len
                // at its reset value.
                strLength = (short)( addressLine1.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine1[strLength] != ' ' && addressLine1[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    // Runs of spaces become one: "MAIN   ST" is written as "MAIN ST" with iadl1Len
                    // 7, while a single leading space is kept because the first character is
                    // copied unconditionally.
                    if ( principalBegin > 0 )
                    {
                        if ( input.iadl1[input.iadl1Len - 1] == AddrCode.DataLayout.DataLayout.SPACE && addressLine1[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            input.iadl1[input.iadl1Len++] = (byte)addressLine1[principalBegin];
                    }
                    else
                        input.iadl1[input.iadl1Len++] = (byte)addressLine1[principalBegin];

                    principalBegin++;
                }
            }
            else
            {
                // For 100 or more characters no collapsing is done; if the last non-blank index is
                // above 100 it is clamped to 99. Example: 150 characters of text give index 149,
                // clamped to 99, so 100 bytes are copied.
                strLength = (short)( addressLine1.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine1[strLength] != ' ' && addressLine1[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                // Encoding.ASCII writes '?' for characters outside ASCII, unlike the (byte) cast
                // used for shorter lines.
                Encoding.ASCII.GetBytes( addressLine1, 0, strLength + 1, input.iadl1, 0 );
                input.iadl1Len = (short)( strLength + 1 );
            }


            // address line 2
            if ( addressLine2.Length < 100 )
            {
                strLength = (short)( addressLine2.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine2[strLength] != ' ' && addressLine2[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        if ( input.iadl2[input.iadl2Len - 1] == AddrCode.DataLayout.DataLayout.SPACE && addressLine2[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            input.iadl2[input.iadl2Len++] = (byte)addressLine2[principalBegin];
                    }
                    else
                        input.iadl2[input.iadl2Len++] = (byte)addressLine2[principalBegin];

                    principalBegin++;
                }
            }
            else
            {
                strLength = (short)( addressLine2.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine2[strLength] != ' ' && addressLine2[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( addressLine2, 0, strLength + 1, input.iadl2, 0 );
                input.iadl2Len = (short)( strLength + 1 );
            }

            // city 
            if ( city.Length < 100 )
            {

                // The city is handled differently: it is first copied whole into ictyi and then
                // compacted in place.
                strLength = (short)( city.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( city[strLength] != ' ' && city[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( city, 0, strLength + 1, input.ictyi, 0 );
                // ictyiLen restarts at 0 because it now counts only the bytes the compaction
                // keeps.
                input.ictyiLen = 0;
                // principalBegin reads and principalBeginCopy writes; the write index never passes
                // the read index, so the in-place copy never overwrites a byte not yet read.
                principalBegin = 0;
                principalBeginCopy = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        // A space is skipped when the byte before it in ictyi is also a space;
                        // e.g. "  ST  LOUIS" compacts to "ST LOUIS" with ictyiLen 8, and bytes
                        // past ictyiLen keep leftover input.
                        if ( input.ictyi[principalBegin - 1] == AddrCode.DataLayout.DataLayout.SPACE && input.ictyi[principalBegin] == AddrCode.DataLayout.DataLayout.SPACE )
                            extraSpacesHit = 1;
                        else
                        {
                            input.ictyi[principalBeginCopy++] = input.ictyi[principalBegin];
                            input.ictyiLen++;
                        }
                    }
                    else
                    {
                        // Unlike the address lines, a space at index 0 is dropped instead of kept.
                        if ( input.ictyi[principalBegin] != AddrCode.DataLayout.DataLayout.SPACE )
                        {
                            input.ictyi[principalBeginCopy++] = input.ictyi[principalBegin];
                            input.ictyiLen++;
                        }
                    }

                    principalBegin++;
                }
            }
            else
            {

                // Long city values are not compacted and are clamped like the address lines.
                strLength = (short)( city.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( city[strLength] != ' ' && city[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( city, 0, strLength + 1, input.ictyi, 0 );
                input.ictyiLen = (short)( strLength + 1 );
            }


            // state
            if ( state.Length < 20 )
            {
                // A state under 20 characters is trailing-trimmed and copied with no space
                // collapsing; a longer one is cut to 20 bytes when its last non-blank index is
                // above 20.
                strLength = (short)( state.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( state[strLength] != ' ' && state[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( state, 0, strLength + 1, input.istai, 0 );
                input.istaiLen = (short)( strLength + 1 );
            }
            else
            {
                strLength = (short)( state.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( state[strLength] != ' ' && state[strLength] != '\0' )
                    {
                        if ( strLength > 20 )
                        {
                            strLength = 19;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( state, 0, strLength + 1, input.istai, 0 );
                input.istaiLen = (short)( strLength + 1 );
            }

            // zipcode
            if ( zipcode.Length < 20 )
            {
                // A ZIP under 20 characters is copied whole after trimming; otherwise it is cut to
                // 10 bytes when the last non-blank index exceeds 10, so a 25-character ZIP ending
                // in text gives index 24, clamped to 9.
                strLength = (short)( zipcode.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( zipcode[strLength] != ' ' && zipcode[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( zipcode, 0, strLength + 1, input.izipc, 0 );
                input.izipcLen = (short)( strLength + 1 );
            }
            else
            {
                strLength = (short)( zipcode.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( zipcode[strLength] != ' ' && zipcode[strLength] != '\0' )
                    {
                        if ( strLength > 10 )
                        {
                            strLength = 9;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( zipcode, 0, strLength + 1, input.izipc, 0 );
                input.izipcLen = (short)( strLength + 1 );
            }

            // urbanization (a null value counts as empty)
            if ( urbanization == null ) urbanization = "";
            if ( urbanization.Length < 100 )
            {
                if ( urbanization != null )
                {
                    // Trim removes whitespace at both ends, so leading blanks never reach iprurb
                    // in this overload; NUL is not whitespace, so the loop below still strips
                    // trailing NULs.
                    urbanization = urbanization.Trim();
                }
                strLength = (short)( urbanization.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( urbanization[strLength] != ' ' && urbanization[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( urbanization, 0, strLength + 1, input.iprurb, 0 );
                input.iprurbLen = (short)( strLength + 1 );
            }
            else
            {
                // Values of 100 or more characters skip the Trim and are clamped like the address
                // lines.
                strLength = (short)( urbanization.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( urbanization[strLength] != ' ' && urbanization[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( urbanization, 0, strLength + 1, input.iprurb, 0 );
                input.iprurbLen = (short)( strLength + 1 );
            }

            // address line 3
            if ( addressLine3.Length < 100 )
            {
                strLength = (short)( addressLine3.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine3[strLength] != ' ' && addressLine3[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        if ( input.iadl3[input.iadl3Len - 1] == AddrCode.DataLayout.DataLayout.SPACE && addressLine3[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            input.iadl3[input.iadl3Len++] = (byte)addressLine3[principalBegin];
                    }
                    else
                        input.iadl3[input.iadl3Len++] = (byte)addressLine3[principalBegin];

                    principalBegin++;
                }
            }
            else
            {
                strLength = (short)( addressLine3.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine3[strLength] != ' ' && addressLine3[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( addressLine3, 0, strLength + 1, input.iadl3, 0 );
                input.iadl3Len = (short)( strLength + 1 );
            }

            // Init_Rec runs first, then the finished record becomes AddrMem.inData immediately
            // before AddrProcess is called.
            Init_Rec();
            AddrCode.AddrMem.AddrMem.inData = input;
            // Results arrive in outRec by ref; the true returned below does not reflect what
            // processing found.
            AddrCode.CassProcess.CassProcess.AddrProcess( ref outRec );

            return true;
        }
        /// <summary>
        /// Same field handling as the first overload with two differences: urbanization is neither
        /// null-checked nor trimmed, and country is stored in icountry and can route the record to
        /// the canada validator instead of AddrProcess.
        /// </summary>
        public bool AZSetAddrBlock( string addressLine1, string addressLine2, string addressLine3, string city, string state, string zipcode, string urbanization, string country )
        {

            short strLength = 0;
            short principalBegin = 0;
            short extraSpacesHit = 0;
            short principalBeginCopy = 0;

            AddrCode.DataLayout.DataLayout.ACCU_INREC input = new AddrCode.DataLayout.DataLayout.ACCU_INREC();
            input.Init();
            input.Reset();

            if ( AddrCode.AddrMem.AddrMem.inData.iadl1 == null ) AddrCode.AddrMem.AddrMem.inData.Init();
            AddrCode.AddrMem.AddrMem.inData.Reset();

            // address line 1
            if ( addressLine1.Length < 100 )
            {
                strLength = (short)( addressLine1.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine1[strLength] != ' ' && addressLine1[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        if ( input.iadl1[input.iadl1Len - 1] == AddrCode.DataLayout.DataLayout.SPACE && addressLine1[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            input.iadl1[input.iadl1Len++] = (byte)addressLine1[principalBegin];
                    }
                    else
                        input.iadl1[input.iadl1Len++] = (byte)addressLine1[principalBegin];

                    principalBegin++;
                }
            }
            else
            {
                strLength = (short)( addressLine1.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine1[strLength] != ' ' && addressLine1[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( addressLine1, 0, strLength + 1, input.iadl1, 0 );
                input.iadl1Len = (short)( strLength + 1 );
            }


            // address line 2
            if ( addressLine2.Length < 100 )
            {
                strLength = (short)( addressLine2.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine2[strLength] != ' ' && addressLine2[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        if ( input.iadl2[input.iadl2Len - 1] == AddrCode.DataLayout.DataLayout.SPACE && addressLine2[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            input.iadl2[input.iadl2Len++] = (byte)addressLine2[principalBegin];
                    }
                    else
                        input.iadl2[input.iadl2Len++] = (byte)addressLine2[principalBegin];

                    principalBegin++;
                }
            }
            else
            {
                strLength = (short)( addressLine2.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine2[strLength] != ' ' && addressLine2[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( addressLine2, 0, strLength + 1, input.iadl2, 0 );
                input.iadl2Len = (short)( strLength + 1 );
            }

            // city 
            if ( city.Length < 100 )
            {
                strLength = (short)( city.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( city[strLength] != ' ' && city[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( city, 0, strLength + 1, input.ictyi, 0 );
                input.ictyiLen = 0;
                principalBegin = 0;
                principalBeginCopy = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        if ( input.ictyi[principalBegin - 1] == AddrCode.DataLayout.DataLayout.SPACE && input.ictyi[principalBegin] == AddrCode.DataLayout.DataLayout.SPACE )
                            extraSpacesHit = 1;
                        else
                        {
                            input.ictyi[principalBeginCopy++] = input.ictyi[principalBegin];
                            input.ictyiLen++;
                        }
                    }
                    else
                    {
                        if ( input.ictyi[principalBegin] != AddrCode.DataLayout.DataLayout.SPACE )
                        {
                            input.ictyi[principalBeginCopy++] = input.ictyi[principalBegin];
                            input.ictyiLen++;
                        }
                    }

                    principalBegin++;
                }
            }
            else
            {
                strLength = (short)( city.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( city[strLength] != ' ' && city[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( city, 0, strLength + 1, input.ictyi, 0 );
                input.ictyiLen = (short)( strLength + 1 );
            }


            // state
            if ( state.Length < 20 )
            {
                strLength = (short)( state.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( state[strLength] != ' ' && state[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( state, 0, strLength + 1, input.istai, 0 );
                input.istaiLen = (short)( strLength + 1 );
            }
            else
            {
                strLength = (short)( state.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( state[strLength] != ' ' && state[strLength] != '\0' )
                    {
                        if ( strLength > 20 )
                        {
                            strLength = 19;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( state, 0, strLength + 1, input.istai, 0 );
                input.istaiLen = (short)( strLength + 1 );
            }

            // zipcode
            if ( zipcode.Length < 20 )
            {
                strLength = (short)( zipcode.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( zipcode[strLength] != ' ' && zipcode[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( zipcode, 0, strLength + 1, input.izipc, 0 );
                input.izipcLen = (short)( strLength + 1 );
            }
            else
            {
                strLength = (short)( zipcode.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( zipcode[strLength] != ' ' && zipcode[strLength] != '\0' )
                    {
                        if ( strLength > 10 )
                        {
                            strLength = 9;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( zipcode, 0, strLength + 1, input.izipc, 0 );
                input.izipcLen = (short)( strLength + 1 );
            }

            // urbanization
            if ( urbanization.Length < 100 )
            {
                strLength = (short)( urbanization.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( urbanization[strLength] != ' ' && urbanization[strLength] != '\0' )
                        break;
                    strLength--;
                }
                Encoding.ASCII.GetBytes( urbanization, 0, strLength + 1, input.iprurb, 0 );
                input.iprurbLen = (short)( strLength + 1 );
            }
            else
            {
                strLength = (short)( urbanization.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( urbanization[strLength] != ' ' && urbanization[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( urbanization, 0, strLength + 1, input.iprurb, 0 );
                input.iprurbLen = (short)( strLength + 1 );
            }

            // address line 3
            if ( addressLine3.Length < 100 )
            {
                strLength = (short)( addressLine3.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine3[strLength] != ' ' && addressLine3[strLength] != '\0' )
                        break;
                    strLength--;
                }

                principalBegin = 0;
                while ( principalBegin < ( strLength + 1 ) )
                {
                    if ( principalBegin > 0 )
                    {
                        if ( input.iadl3[input.iadl3Len - 1] == AddrCode.DataLayout.DataLayout.SPACE && addressLine3[principalBegin] == ' ' )
                            extraSpacesHit = 1;
                        else
                            input.iadl3[input.iadl3Len++] = (byte)addressLine3[principalBegin];
                    }
                    else
                        input.iadl3[input.iadl3Len++] = (byte)addressLine3[principalBegin];

                    principalBegin++;
                }
            }
            else
            {
                strLength = (short)( addressLine3.Length - 1 );
                while ( strLength >= 0 )
                {
                    if ( addressLine3[strLength] != ' ' && addressLine3[strLength] != '\0' )
                    {
                        if ( strLength > 100 )
                        {
                            strLength = 99;
                        }
                        break;
                    }
                    strLength--;
                }
                Encoding.ASCII.GetBytes( addressLine3, 0, strLength + 1, input.iadl3, 0 );
                input.iadl3Len = (short)( strLength + 1 );
            }
            // A supplied country is padded to at least 30 characters and copied at its full
            // length; "CA" becomes "CA" plus 28 spaces, with icountryLen 30. A null country leaves
            // icountry as reset.
            if ( country != null )
            {
                country = country.PadRight(30, ' ');
                // country; padded to a length of 30
                Encoding.ASCII.GetBytes( country, 0, country.Length, input.icountry, 0 );
                input.icountryLen = (short)( country.Length );
            }

            // The stored bytes keep their original case; only the local copy used for the Canadian
            // test is upper-cased and trimmed, so " can " matches "CAN".
            if ( country != null )
            {
                country = country.ToUpper().Trim();
            }
            else
            {
                country = "";
            }
            // Canadian handling needs all of these: a country equal to CA, CAN or CANADA, the
            // canada_process_ok flag set, a non-null canada object and getActive() returning true;
            // otherwise the AddrProcess path below is taken.
            if ( !country.Equals( "" ) && AddrCode.AddrMem.AddrMem.canada_process_ok && canada != null && canada.getActive() && ( "CA".Equals( country ) || "CAN".Equals( country ) || "CANADA".Equals( country ) ) )
            {
                try
                {
                    // outRec is blanked to spaces before the validator sees it, and the array it
                    // returns replaces outRec; on this branch AddrMem.inData is not replaced and
                    // stays in the reset state from the start of the call.
                    Init_Rec();
                    for ( strLength = 0; strLength < outRec.Length; strLength++ )
                    {
                        outRec[strLength] = AddrCode.DataLayout.DataLayout.SPACE;
                    }
                    outRec = canada.validateCanadianAddress( input, outRec );
                }
                catch ( Exception ex )
                {
                    // Errors are logged at debug level with message and stack trace and then
                    // rethrown to the caller.
                    log.Debug( "AZSetAddrBlock(country overload) Message Canada Hook " + ex.Message );
                    log.Debug( "AZSetAddrBlock(country overload) StackTrace Canada Hook " + ex.StackTrace + "\r\n" );
                    throw ex;
                }
            }
            else
            {
                // Same AddrProcess path as the first overload.
                Init_Rec();
                AddrCode.AddrMem.AddrMem.inData = input;
                AddrCode.CassProcess.CassProcess.AddrProcess( ref outRec );
            }
            return true;
        }       

        /// <summary>
        /// Processes every address in a JSON request and returns the formatted results joined into
        /// one string, or "ERROR" if anything throws. RetrieveJSONAddressInfo supplies each address
        /// and sets keepProcessing, so the loop runs at least once and stops when keepProcessing is
        /// 0 or below. Output is built and decoded as ASCII.
        /// </summary>
        public string AZProcessJSONAddr( string JSONInData )
        {
            try
            {
                // i is passed by ref to RetrieveJSONAddressInfo on every pass, carrying its state
                // from one address to the next.
                int i = 0;
                short j, keepProcessing = 1;
                bool ReturningMultipleAddresses = false;
                AddrCode.DataLayout.DataLayout.ACCU_INREC InputData = new AddrCode.DataLayout.DataLayout.ACCU_INREC();
                // One 5000-byte result buffer is reused for every address in the request.
                byte[] AddressResult = new byte[5000];
                string result;
                InputData.Init();
                int numberOfAddresses = 0;

                // Allocates the shared record's buffers on first use, as in AZSetAddrBlock.
                if ( AddrCode.AddrMem.AddrMem.inData.iadl1 == null ) AddrCode.AddrMem.AddrMem.inData.Init();

                string addressLine1 = "";       // Address Line 1
                string addressLine2 = "";       // Address Line 2
                string addressLine3 = "";       // Address Line 3
                string city = "";               // City
                string state = "";              // State
                string zipcode = "";            // ZIP
                string urbanization = "";       // Urbanization
                string country = "";            // Country
                string clientID = "";           // Input Client ID
                string serialNumber = "";           // Input Serial Number
                string mixedCase = "";          // 1 if mixedCase is desired;  0 if not

                numberOfAddresses = RetrieveJSONAddressCount( JSONInData );
                // Collects each formatted result plus commas and closing characters; it is read
                // back through GetBuffer at the end.
                MemoryStream CaltetoResultCopyJSON = new MemoryStream();
                byte[] resultBytes;
                while ( keepProcessing > 0 )
                {
                    // Fills the address fields, clientID, serialNumber and mixedCase from the
                    // request and updates i and keepProcessing by ref.
                    RetrieveJSONAddressInfo( ref addressLine1, ref addressLine2, ref addressLine3, ref city, ref state, ref zipcode, ref urbanization, ref country,
                        ref i, JSONInData, ref keepProcessing, ref clientID, ref serialNumber, ref mixedCase );
                    // Both the local and the shared records are reset for each address, so no
                    // field carries over from the previous one.
                    InputData.Reset();
                    AddrCode.AddrMem.AddrMem.inData.Reset();

                    // SetAddressFields builds InputData from the extracted strings instead of the
                    // inline field copying done in AZSetAddrBlock.
                    SetAddressFields( addressLine1, addressLine2, addressLine3, city, state, zipcode, urbanization, country, clientID, serialNumber, ref InputData );

                    bool isIt = false;
                    if ( "1".Equals( mixedCase ) )
                    {
                        isIt = true;
                    }
                    else
                    {
                        isIt = false;
                    }
                    if ( isIt )
                    {
                        // Once an address asks for mixed case, m_mixedCaseValue stays 1 for the
                        // remaining addresses in this request; nothing in the loop sets it back,
                        // and only the finally block clears it.
                        AddrCode.AddrMem.AddrMem.m_mixedCaseValue = 1;
                    }
                    if ( serialNumber != null )
                    {
                        serialNumber = serialNumber.ToUpper().Trim();
                    }
                    else
                    {
                        serialNumber = "";
                    }
                    // The Canadian branch also requires the hook to be enabled, present and
                    // active; otherwise InputData becomes the shared record and AddrProcess fills
                    // AddressResult.
                    if ( !serialNumber.Equals( "" ) && AddrCode.AddrMem.AddrMem.canada_process_ok && canada != null && canada.getActive() && ( "CA".Equals( serialNumber ) || "CAN".Equals( serialNumber ) || "CANADA".Equals( serialNumber ) ) )
                    {
                        try
                        {
                            // AddressResult is blanked to spaces before validation, with the short
                            // j counting up to its 5000-byte length.
                            for ( j = 0; j < AddressResult.Length; j++ )
                            {
                                AddressResult[j] = AddrCode.DataLayout.DataLayout.SPACE;
                            }
                            // Any exception here is logged and rethrown, then caught by the outer
                            // handler, so the whole request returns "ERROR".
                            AddressResult = canada.validateCanadianAddress( InputData, AddressResult );
                        }
                        catch ( Exception ex )
                        {
                            log.Debug( "AZProcessJSONAddr() Message Canada Hook " + ex.Message );
                            log.Debug( "AZProcessJSONAddr() StackTrace Canada Hook " + ex.StackTrace + "\r\n" );
                            throw ex;
                        }
                    }
                    else
                    {
                        AddrCode.AddrMem.AddrMem.inData = InputData;
                        // InputData is installed as the shared record immediately before
                        // AddrProcess, which receives AddressResult by ref.
                        AddrCode.CassProcess.CassProcess.AddrProcess( ref AddressResult );
                    }

                    // ReturningMultipleAddresses is false for the first address and true for every
                    // later one; GetJSONFormatResult also receives country and the current
                    // keepProcessing.
                    result = GetJSONFormatResult( AddressResult, country, ReturningMultipleAddresses, keepProcessing );

                    resultBytes = System.Text.Encoding.ASCII.GetBytes( result );
                    CaltetoResultCopyJSON.Write( resultBytes, 0, resultBytes.Length );

                    // The flag flips only after a first address that has more following it; a
                    // single-address request passes false throughout.
                    if ( ( keepProcessing > 0 ) && ( !ReturningMultipleAddresses ) )
                        ReturningMultipleAddresses = true;

                    // A comma separates results only while more addresses follow, so no trailing
                    // comma is written. Example: if the first call leaves keepProcessing at 1 and
                    // the second at 0, the output is first,second]}.
                    if ( keepProcessing > 0 )
                    {
                        CaltetoResultCopyJSON.WriteByte( (byte) ',' );
                    }
                }
                // Only closing characters are appended here: ']' always, '}' only when
                // keepProcessing ended at exactly 0, so a negative value ends the output with ']'.
                CaltetoResultCopyJSON.WriteByte( (byte) ']' );
                if ( keepProcessing == 0 )
                {
                    CaltetoResultCopyJSON.WriteByte( (byte) '}' );
                }

                // GetBuffer can return more bytes than were written, so decoding is limited to the
                // stream's Length.
                result = System.Text.Encoding.ASCII.GetString( CaltetoResultCopyJSON.GetBuffer(), 0, (int) CaltetoResultCopyJSON.Length );

                return result;
            }
            catch ( Exception ex )
            {
                // Any failure, including a rethrown Canada error, is logged with
                // CAccuTools.getInputs() and turned into the string "ERROR" instead of an
                // exception; the finally block then clears the mixed-case flag.
                log.Debug( "AZProcessJSONAddr() " + ex.Message + " " + AddrCode.CAccuTools.CAccuTools.getInputs() );
                log.Debug( "AZProcessJSONAddr() " + ex.StackTrace + "\r\n" );

                return "ERROR";
            }
            finally { AddrCode.AddrMem.AddrMem.m_mixedCaseValue = 0; }
        }
    }
}
