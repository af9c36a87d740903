using System;

namespace AddrCode.DataLayout
{
    /// <summary>
    /// Record layouts shared by the coder: the output field locations (dbfHdr), the input and
    /// result records, and the state of the current soundex/street block lookup.
    /// </summary>
    public static class DataLayout
    {
        /// <summary>
        /// ASCII space byte.
        /// </summary>
        public const byte SPACE = 0x20;

        /// <summary>
        /// Each member's value is its letter's character code (STREET is 'S', 83). A record-type
        /// byte can therefore be cast straight to this enum, but an unlisted letter also casts
        /// without error and matches none of the named cases.
        /// </summary>
        public enum ADDR_RECORD_TYPES
        {
            FIRM = 'F',
            GENEL_DELIVERY = 'G',
            HIGHRISE = 'H',
            HIGHRISE_DFLT = 'D',
            POBOX = 'P',
            ROUTE = 'R',
            STREET = 'S'
        }

        /// <summary>
        /// Start offset (Loc) and width (Len) of each output field, kept in pairs. All are static
        /// shorts, so one layout serves the whole process, every value is 0 until assigned, and the
        /// largest is 32767.
        /// </summary>
        public static class dbfHdr
        {
            public static short abctyLen;
            public static short abctyLoc;
            public static short actionLen;
            public static short actionLoc;
            public static short addon_highLen;
            public static short addon_highLoc;
            public static short addon_lowLen;
            public static short addon_lowLoc;
            public static short addonLen;
            public static short addonLoc;
            public static short adrkeyLen;
            public static short adrkeyLoc;
            public static short auto_zoneLen;
            public static short auto_zoneLoc;
            public static short baseLen;
            public static short baseLoc;
            public static short carr_rtLen;
            public static short carr_rtLoc;
            public static short congressLen;
            public static short congressLoc;
            public static short county_noLen;
            public static short county_noLoc;
            public static short countyLen;
            public static short countyLoc;
            public static short crisLen;
            public static short crisLoc;
            public static short dadl1Len;
            public static short dadl1Loc;
            public static short dadl2Len;
            public static short dadl2Loc;
            public static short dadl3Len;
            public static short dadl3Loc;
            public static short dbfTotal;
            public static short dctyaLen;
            public static short dctyaLoc;
            public static short dctysLen;
            public static short dctysLoc;
            public static short dlastLen;
            public static short dlastLoc;
            public static short dpbcLen;
            public static short dpbcLoc;
            public static short dprurbLen;
            public static short dprurbLoc;
            public static short dpv01_Len;
            public static short dpv01_Loc;
            public static short dpv02_Len;
            public static short dpv02_Loc;
            public static short dpv03_Len;
            public static short dpv03_Loc;
            public static short dpv04_Len;
            public static short dpv04_Loc;
            public static short dpv05_Len;
            public static short dpv05_Loc;
            public static short dpv_extendedLen;
            public static short dpv_extendedLoc;
            public static short dpva1Len;
            public static short dpva1Loc;
            public static short dpvaaLen;
            public static short dpvaaLoc;
            public static short dpvbbLen;
            public static short dpvbbLoc;
            public static short dpvccLen;
            public static short dpvccLoc;
            public static short dpvdn_Len;
            public static short dpvdn_Loc;
            public static short dpvf1Len;
            public static short dpvf1Loc;
            public static short dpvg1Len;
            public static short dpvg1Loc;
            public static short dpvhsaLen;
            public static short dpvhsaLoc;
            public static short dpvhscLen;
            public static short dpvhscLoc;
            public static short dpvhsfLen;
            public static short dpvhsfLoc;
            public static short dpvhsvLen;
            public static short dpvhsvLoc;
            public static short dpvhsxLen;
            public static short dpvhsxLoc;
            public static short dpvm1Len;
            public static short dpvm1Loc;
            public static short dpvm3Len;
            public static short dpvm3Loc;
            public static short dpvn1Len;
            public static short dpvn1Loc;
            public static short dpvnd_Len;
            public static short dpvnd_Loc;
            public static short dpvns_Len;
            public static short dpvns_Loc;
            public static short dpvp1Len;
            public static short dpvp1Loc;
            public static short dpvp3Len;
            public static short dpvp3Loc;
            public static short dpvpbLen;
            public static short dpvpbLoc;
            public static short dpvpo_Len;
            public static short dpvpo_Loc;
            public static short dpvr1Len;
            public static short dpvr1Loc;
            public static short dpvr7Len;
            public static short dpvr7Loc;
            public static short dpvrrLen;
            public static short dpvrrLoc;
            public static short dpvtaLen;
            public static short dpvtaLoc;
            public static short dpvu1Len;
            public static short dpvu1Loc;
            public static short dpvx1_Len;
            public static short dpvx1_Loc;
            public static short dpvx2_Len;
            public static short dpvx2_Loc;
            public static short dpvx3_Len;
            public static short dpvx3_Loc;
            public static short dpvx4_Len;
            public static short dpvx4_Loc;
            public static short dpvx5_Len;
            public static short dpvx5_Loc;
            public static short dpvx6_Len;
            public static short dpvx6_Loc;
            public static short dpvx7_Len;
            public static short dpvx7_Loc;
            public static short dstaaLen;
            public static short dstaaLoc;
            public static short dstasLen;
            public static short dstasLoc;
            public static short errorsLen;
            public static short errorsLoc;
            public static short fillerLen;
            public static short fillerLoc;
            public static short financeLen;
            public static short financeLoc;
            public static short foot00Len;
            public static short foot00Loc;
            public static short foot01Len;
            public static short foot01Loc;
            public static short foot02Len;
            public static short foot02Loc;
            public static short foot03Len;
            public static short foot03Loc;
            public static short foot04Len;
            public static short foot04Loc;
            public static short foot05Len;
            public static short foot05Loc;
            public static short footaLen;
            public static short footaLoc;
            public static short footbLen;
            public static short footbLoc;
            public static short footcLen;
            public static short footcLoc;
            public static short footdLen;
            public static short footdLoc;
            public static short footeLen;
            public static short footeLoc;
            public static short footfLen;
            public static short footfLoc;
            public static short footgLen;
            public static short footgLoc;
            public static short foothLen;
            public static short foothLoc;
            public static short footiLen;
            public static short footiLoc;
            public static short footjLen;
            public static short footjLoc;
            public static short footkLen;
            public static short footkLoc;
            public static short footlLen;
            public static short footlLoc;
            public static short footmLen;
            public static short footmLoc;
            public static short footnLen;
            public static short footnLoc;
            public static short footnotesLen;
            public static short footnotesLoc;
            public static short footoLen;
            public static short footoLoc;
            public static short footpLen;
            public static short footpLoc;
            public static short footqLen;
            public static short footqLoc;
            public static short footrLen;
            public static short footrLoc;
            public static short footsLen;
            public static short footsLoc;
            public static short foottLen;
            public static short foottLoc;
            public static short footuLen;
            public static short footuLoc;
            public static short footvLen;
            public static short footvLoc;
            public static short footwLen;
            public static short footwLoc;
            public static short footxLen;
            public static short footxLoc;
            public static short footyLen;
            public static short footyLoc;
            public static short footzLen;
            public static short footzLoc;
            public static short foreignidLen;
            public static short foreignidLoc;
            public static short iadl1Len;
            public static short iadl1Loc;
            public static short iadl2Len;
            public static short iadl2Loc;
            public static short iadl3Len;
            public static short iadl3Loc;
            public static short icountryLen;
            public static short icountryLoc;
            public static short ictyiLen;
            public static short ictyiLoc;
            public static short iprurbLen;
            public static short iprurbLoc;
            public static short istaiLen;
            public static short istaiLoc;
            public static short izipcLen;
            public static short izipcLoc;
            public static short lacs_indLen;
            public static short lacs_indLoc;
            public static short lacs_rcLen;
            public static short lacs_rcLoc;
            public static short lacsLen;
            public static short lacsLoc;
            public static short last_lineLen;
            public static short last_lineLoc;
            public static short lotcodeLen;
            public static short lotcodeLoc;
            public static short lotnumLen;
            public static short lotnumLoc;
            public static short miscLen;
            public static short miscLoc;
            public static short mpnumLen;
            public static short mpnumLoc;
            public static short msnumLen;
            public static short msnumLoc;
            public static short muniLen;
            public static short muniLoc;
            public static short par_pnameLen;
            public static short par_pnameLoc;
            public static short par_pnumLen;
            public static short par_pnumLoc;
            public static short par_predirLen;
            public static short par_predirLoc;
            public static short par_pstdirLen;
            public static short par_pstdirLoc;
            public static short par_snumLen;
            public static short par_snumLoc;
            public static short par_suffixLen;
            public static short par_suffixLoc;
            public static short par_sunitLen;
            public static short par_sunitLoc;
            public static short pmbnumLen;
            public static short pmbnumLoc;
            public static short pmbunitLen;
            public static short pmbunitLoc;
            public static short post_dirLen;
            public static short post_dirLoc;
            public static short postalcodeLen;
            public static short postalcodeLoc;
            public static short ppnamLen;
            public static short ppnamLoc;
            public static short ppnumLen;
            public static short ppnumLoc;
            public static short ppre1Len;
            public static short ppre1Loc;
            public static short ppre2Len;
            public static short ppre2Loc;
            public static short ppst1Len;
            public static short ppst1Loc;
            public static short ppst2Len;
            public static short ppst2Loc;
            public static short pre_dirLen;
            public static short pre_dirLoc;
            public static short prim_codeLen;
            public static short prim_codeLoc;
            public static short prim_highLen;
            public static short prim_highLoc;
            public static short prim_lowLen;
            public static short prim_lowLoc;
            public static short proteLen;
            public static short proteLoc;
            public static short psnum2Len;
            public static short psnum2Loc;
            public static short psnumLen;
            public static short psnumLoc;
            public static short psuf1Len;
            public static short psuf1Loc;
            public static short psuf2Len;
            public static short psuf2Loc;
            public static short punit2Len;
            public static short punit2Loc;
            public static short punitLen;
            public static short punitLoc;
            public static short rec_typeLen;
            public static short rec_typeLoc;
            public static short RecnumLen;
            public static short RecnumLoc;
            public static short respnLen;
            public static short respnLoc;
            public static short retccLen;
            public static short retccLoc;
            public static short sec_codeLen;
            public static short sec_codeLoc;
            public static short sec_highLen;
            public static short sec_highLoc;
            public static short sec_lowLen;
            public static short sec_lowLoc;
            public static short sec_nameLen;
            public static short sec_nameLoc;
            public static short stateLen;
            public static short stateLoc;
            public static short stelinkLen;
            public static short stelinkLoc;
            public static short str_nameLen;
            public static short str_nameLoc;
            public static short suffixLen;
            public static short suffixLoc;
            public static short unitLen;
            public static short unitLoc;
            public static short update_keyLen;
            public static short update_keyLoc;
            public static short urbanLen;
            public static short urbanLoc;
            public static short zip_codeLen;
            public static short zip_codeLoc;
            public static short zipcLen;
            public static short zipcLoc;
        }

        /// <summary>
        /// Working result for one candidate address. It holds mixed value fields and reference
        /// arrays, so copies made by assignment share buffers; use CopyTo or Add when a separate
        /// copy is needed.
        /// </summary>
        public struct ACCU_ADDR_REC
        {
            public byte[] addon_high;
            public byte[] addon_low;
            public byte[] addon_ntl;
            public short addon_range_match;
            public byte aliasRecordFound;
            public byte[] base_alt_code;
            public byte[] carr_rt;
            public byte[] DPB;
            public char DPVA1;
            public char DPVAA;
            public char DPVBB;
            public char DPVCC;
            public char DPVF1;
            public char DPVG1;
            public char DPVhsa;
            public char DPVhsc;
            public char DPVhsf;
            public char DPVhsv;
            public char DPVhsx;
            public char DPVM1;
            public char DPVM3;
            public char DPVN1;
            public char DPVP1;
            public char DPVP3;
            public char DPVR1;
            public char DPVR7;
            public byte DPVRet;
            public char DPVRR;
            public char DPVU1;
            public byte dropingFirstChar;
            public byte dropPreDir;
            public byte dropSuffix;
            public byte[] elot;
            public byte[] finance;
            public char Foot05;
            public int fUsed;
            public short index;
            public byte inUnit;
            public int lacs_indicator;
            public byte[] lacs_returnCode;
            public byte[] lacs_status;
            public byte[] last_line;
            public short mdIndex;
            public byte[] mMagSt;
            public int nAddrWeight;
            public int nComponentMatch;
            public int nFirmWeight;
            public int nInputPMatch;
            public int nInputZIP4Found;
            public int nLastLineWeight;
            public int nPostDirWeight;
            public int nPreDirWeight;
            public int nSuffixWeight;
            public int nTieBreakers;
            public int nUnitWeigh;
            public int nUrbWeight;
            public byte perfectMatchWithInputZipcode;
            public byte[] post_dir;
            public byte[] pre_dir;
            public short pri_range_match;
            public int prim_alpha_range;
            public byte[] prim_code;
            public int prim_dash_range;
            /// <summary>
            /// prim_high, prim_low, sec_high and sec_low are char arrays. prim_in and sec_in are
            /// byte arrays of the same widths (10 and 8), so moving data between them needs an
            /// element-by-element conversion.
            /// </summary>
            public char[] prim_high;
            public byte[] prim_in;
            public char[] prim_low;
            public int primAlphaCharDrop;
            public byte primaryNumberChanged;
            public char r;
            public byte Rdi;
            public byte[] rec_type;
            public byte reverseDirection;
            public byte sec_addr_notmatch_firmMatch;
            public byte[] sec_code;
            public char[] sec_high;
            public byte[] sec_in;
            public char[] sec_low;
            public byte[] sec_name;
            public double sec_range_match;
            public byte secondaryNumberChanged;
            public byte[] sha_of_emdp;
            public byte[] state_abbrev;
            public byte[] str_ID;
            public byte[] str_name;
            public byte[] suffix;
            /// <summary>
            /// suite_returnCode and suite_status are sbyte arrays, unlike the byte arrays around
            /// them. They cannot be passed where a byte[] is expected, and byte values above 127
            /// read back as negative.
            /// </summary>
            public sbyte[] suite_returnCode;
            public sbyte[] suite_status;
            public char type;
            public byte[] unique_Zipcode;
            public byte[] unit;
            public byte UrbanIsValid;
            public byte[] urbanization;
            public int USPSAbrStreetName;
            public byte[] zip_code;
            public byte zipcodeClassificationCode;

            /// <summary>
            /// Allocates every array at its fixed width; default(ACCU_ADDR_REC) has all arrays
            /// null. Clear zeroes in place, so these widths hold until a field is reassigned, for
            /// example zip_code 5, str_name 28, sec_name 40 and sha_of_emdp 20.
            /// </summary>
            public void Init()
            {
                addon_high = new byte[4];
                addon_low = new byte[4];
                addon_ntl = new byte[4];
                addon_range_match = default(short);
                aliasRecordFound = default(byte);
                base_alt_code = new byte[1];
                carr_rt = new byte[4];
                DPB = new byte[3];
                DPVA1 = default(char);
                DPVAA = default(char);
                DPVBB = default(char);
                DPVCC = default(char);
                DPVF1 = default(char);
                DPVG1 = default(char);
                DPVhsa = default(char);
                DPVhsc = default(char);
                DPVhsf = default(char);
                DPVhsv = default(char);
                DPVhsx = default(char);
                DPVM1 = default(char);
                DPVM3 = default(char);
                DPVN1 = default(char);
                DPVP1 = default(char);
                DPVP3 = default(char);
                DPVR1 = default(char);
                DPVR7 = default(char);
                DPVRet = default(byte);
                DPVRR = default(char);
                DPVU1 = default(char);
                dropingFirstChar = default(byte);
                dropPreDir = default(byte);
                dropSuffix = default(byte);
                elot = new byte[5];
                finance = new byte[6];
                Foot05 = default(char);
                fUsed = default(int);
                index = default(short);
                inUnit = default(byte);
                lacs_indicator = default(int);
                lacs_returnCode = new byte[2];
                lacs_status = new byte[1];
                last_line = new byte[6];
                mdIndex = default(short);
                mMagSt = new byte[1];
                nAddrWeight = default(int);
                nComponentMatch = default(int);
                nFirmWeight = default(int);
                nInputPMatch = default(int);
                nInputZIP4Found = default(int);
                nLastLineWeight = default(int);
                nPostDirWeight = default(int);
                nPreDirWeight = default(int);
                nSuffixWeight = default(int);
                nTieBreakers = default(int);
                nUnitWeigh = default(int);
                nUrbWeight = default(int);
                perfectMatchWithInputZipcode = default(byte);
                post_dir = new byte[2];
                pre_dir = new byte[2];
                pri_range_match = default(short);
                prim_alpha_range = default(int);
                prim_code = new byte[1];
                prim_dash_range = default(int);
                prim_high = new char[10];
                prim_in = new byte[10];
                prim_low = new char[10];
                primAlphaCharDrop = default(int);
                primaryNumberChanged = default(byte);
                r = default(char);
                Rdi = default(byte);
                rec_type = new byte[1];
                reverseDirection = default(byte);
                sec_addr_notmatch_firmMatch = default(byte);
                sec_code = new byte[1];
                sec_high = new char[8];
                sec_in = new byte[8];
                sec_low = new char[8];
                sec_name = new byte[40];
                sec_range_match = default(double);
                secondaryNumberChanged = default(byte);
                sha_of_emdp = new byte[20];
                state_abbrev = new byte[2];
                str_ID = new byte[4];
                str_name = new byte[28];
                suffix = new byte[4];
                suite_returnCode = new sbyte[2];
                suite_status = new sbyte[1];
                type = default(char);
                unique_Zipcode = new byte[5];
                unit = new byte[4];
                UrbanIsValid = default(byte);
                urbanization = new byte[28];
                USPSAbrStreetName = default(int);
                zip_code = new byte[5];
                zipcodeClassificationCode = default(byte);
            }

            /// <summary>
            /// Arrays are zeroed in place and keep their widths, so a record that shares arrays
            /// with another through plain assignment clears both. The null checks let this run on a
            /// record that never went through Init, which then still has null arrays and will fail
            /// in CopyTo.
            /// </summary>
            public void Clear()
            {
                if (addon_high != null) Array.Clear(addon_high, 0, addon_high.Length);
                if (addon_low != null) Array.Clear(addon_low, 0, addon_low.Length);
                if (addon_ntl != null) Array.Clear(addon_ntl, 0, addon_ntl.Length);
                addon_range_match = default(short);
                aliasRecordFound = default(byte);
                if (base_alt_code != null) Array.Clear(base_alt_code, 0, base_alt_code.Length);
                if (carr_rt != null) Array.Clear(carr_rt, 0, carr_rt.Length);
                if (DPB != null) Array.Clear(DPB, 0, DPB.Length);
                DPVA1 = default(char);
                DPVAA = default(char);
                DPVBB = default(char);
                DPVCC = default(char);
                DPVF1 = default(char);
                DPVG1 = default(char);
                DPVhsa = default(char);
                DPVhsc = default(char);
                DPVhsf = default(char);
                DPVhsv = default(char);
                DPVhsx = default(char);
                DPVM1 = default(char);
                DPVM3 = default(char);
                DPVN1 = default(char);
                DPVP1 = default(char);
                DPVP3 = default(char);
                DPVR1 = default(char);
                DPVR7 = default(char);
                DPVRet = default(byte);
                DPVRR = default(char);
                DPVU1 = default(char);
                dropingFirstChar = default(byte);
                dropPreDir = default(byte);
                dropSuffix = default(byte);
                if (elot != null) Array.Clear(elot, 0, elot.Length);
                if (finance != null) Array.Clear(finance, 0, finance.Length);
                Foot05 = default(char);
                fUsed = default(int);
                index = default(short);
                inUnit = default(byte);
                lacs_indicator = default(int);
                if (lacs_returnCode != null) Array.Clear(lacs_returnCode, 0, lacs_returnCode.Length);
                if (lacs_status != null) Array.Clear(lacs_status, 0, lacs_status.Length);
                if (last_line != null) Array.Clear(last_line, 0, last_line.Length);
                mdIndex = default(short);
                if (mMagSt != null) Array.Clear(mMagSt, 0, mMagSt.Length);
                nAddrWeight = default(int);
                nComponentMatch = default(int);
                nFirmWeight = default(int);
                nInputPMatch = default(int);
                nInputZIP4Found = default(int);
                nLastLineWeight = default(int);
                nPostDirWeight = default(int);
                nPreDirWeight = default(int);
                nSuffixWeight = default(int);
                nTieBreakers = default(int);
                nUnitWeigh = default(int);
                nUrbWeight = default(int);
                perfectMatchWithInputZipcode = default(byte);
                if (post_dir != null) Array.Clear(post_dir, 0, post_dir.Length);
                if (pre_dir != null) Array.Clear(pre_dir, 0, pre_dir.Length);
                pri_range_match = default(short);
                prim_alpha_range = default(int);
                if (prim_code != null) Array.Clear(prim_code, 0, prim_code.Length);
                prim_dash_range = default(int);
                if (prim_high != null) Array.Clear(prim_high, 0, prim_high.Length);
                if (prim_in != null) Array.Clear(prim_in, 0, prim_in.Length);
                if (prim_low != null) Array.Clear(prim_low, 0, prim_low.Length);
                primAlphaCharDrop = default(int);
                primaryNumberChanged = default(byte);
                r = default(char);
                Rdi = default(byte);
                if (rec_type != null) Array.Clear(rec_type, 0, rec_type.Length);
                reverseDirection = default(byte);
                sec_addr_notmatch_firmMatch = default(byte);
                if (sec_code != null) Array.Clear(sec_code, 0, sec_code.Length);
                if (sec_high != null) Array.Clear(sec_high, 0, sec_high.Length);
                if (sec_in != null) Array.Clear(sec_in, 0, sec_in.Length);
                if (sec_low != null) Array.Clear(sec_low, 0, sec_low.Length);
                if (sec_name != null) Array.Clear(sec_name, 0, sec_name.Length);
                sec_range_match = default(double);
                secondaryNumberChanged = default(byte);
                if (sha_of_emdp != null) Array.Clear(sha_of_emdp, 0, sha_of_emdp.Length);
                if (state_abbrev != null) Array.Clear(state_abbrev, 0, state_abbrev.Length);
                if (str_ID != null) Array.Clear(str_ID, 0, str_ID.Length);
                if (str_name != null) Array.Clear(str_name, 0, str_name.Length);
                if (suffix != null) Array.Clear(suffix, 0, suffix.Length);
                if (suite_returnCode != null) Array.Clear(suite_returnCode, 0, suite_returnCode.Length);
                if (suite_status != null) Array.Clear(suite_status, 0, suite_status.Length);
                type = default(char);
                if (unique_Zipcode != null) Array.Clear(unique_Zipcode, 0, unique_Zipcode.Length);
                if (unit != null) Array.Clear(unit, 0, unit.Length);
                UrbanIsValid = default(byte);
                if (urbanization != null) Array.Clear(urbanization, 0, urbanization.Length);
                USPSAbrStreetName = default(int);
                if (zip_code != null) Array.Clear(zip_code, 0, zip_code.Length);
                zipcodeClassificationCode = default(byte);
            }

            /// <summary>
            /// Resets only the DPV flags, DPVRet and sha_of_emdp. Address, range and weight fields
            /// keep their values, so a record can be rechecked without losing its match.
            /// </summary>
            public void ClearDPV()
            {
                DPVA1 = default(char);
                DPVAA = default(char);
                DPVBB = default(char);
                DPVCC = default(char);
                DPVF1 = default(char);
                DPVG1 = default(char);
                DPVhsa = default(char);
                DPVhsc = default(char);
                DPVhsf = default(char);
                DPVhsv = default(char);
                DPVhsx = default(char);
                DPVM1 = default(char);
                DPVM3 = default(char);
                DPVN1 = default(char);
                DPVP1 = default(char);
                DPVP3 = default(char);
                DPVR1 = default(char);
                DPVR7 = default(char);
                DPVRet = default(byte);
                DPVRR = default(char);
                DPVU1 = default(char);
                // This is a new 20-byte array rather than Array.Clear. Any record that shared the
                // old array through plain struct assignment keeps its hash bytes, and the width is
                // restored to 20 even if the field had been reassigned.
                sha_of_emdp = new byte[20];
            }

            /// <summary>Takes a copy of src into this slot.</summary>
            public void Add(ACCU_ADDR_REC src)
            {
                // src arrives by value and CopyTo clones each array, so this record ends up owning
                // its buffers. This mutates this, so calling Add on a struct copy (for example a
                // value read back from a list or a property) changes only that copy.
                src.CopyTo(ref this);
            }

            /// <summary>
            /// Plain assignment of this struct copies only the array references, so two records
            /// would share every buffer. Cloning gives dst its own arrays of the same widths, and
            /// later writes to either record stay separate. Every array must be non-null, so the
            /// source needs Init first or Clone throws. dst's old arrays are replaced rather than
            /// overwritten, so any other holder of them keeps the old bytes.
            /// </summary>
            public void CopyTo(ref ACCU_ADDR_REC dst)
            {
                dst.addon_high = (byte[])addon_high.Clone();
                dst.addon_low = (byte[])addon_low.Clone();
                dst.addon_ntl = (byte[])addon_ntl.Clone();
                dst.addon_range_match = addon_range_match;
                dst.aliasRecordFound = aliasRecordFound;
                dst.base_alt_code = (byte[])base_alt_code.Clone();
                dst.carr_rt = (byte[])carr_rt.Clone();
                dst.DPB = (byte[])DPB.Clone();
                dst.DPVA1 = DPVA1;
                dst.DPVAA = DPVAA;
                dst.DPVBB = DPVBB;
                dst.DPVCC = DPVCC;
                dst.DPVF1 = DPVF1;
                dst.DPVG1 = DPVG1;
                dst.DPVhsa = DPVhsa;
                dst.DPVhsc = DPVhsc;
                dst.DPVhsf = DPVhsf;
                dst.DPVhsv = DPVhsv;
                dst.DPVhsx = DPVhsx;
                dst.DPVM1 = DPVM1;
                dst.DPVM3 = DPVM3;
                dst.DPVN1 = DPVN1;
                dst.DPVP1 = DPVP1;
                dst.DPVP3 = DPVP3;
                dst.DPVR1 = DPVR1;
                dst.DPVR7 = DPVR7;
                dst.DPVRet = DPVRet;
                dst.DPVRR = DPVRR;
                dst.DPVU1 = DPVU1;
                dst.dropingFirstChar = dropingFirstChar;
                dst.dropPreDir = dropPreDir;
                dst.dropSuffix = dropSuffix;
                dst.elot = (byte[])elot.Clone();
                dst.finance = (byte[])finance.Clone();
                dst.Foot05 = Foot05;
                dst.fUsed = fUsed;
                dst.index = index;
                dst.inUnit = inUnit;
                dst.lacs_indicator = lacs_indicator;
                dst.lacs_returnCode = (byte[])lacs_returnCode.Clone();
                dst.lacs_status = (byte[])lacs_status.Clone();
                dst.last_line = (byte[])last_line.Clone();
                dst.mdIndex = mdIndex;
                dst.mMagSt = (byte[])mMagSt.Clone();
                dst.nAddrWeight = nAddrWeight;
                dst.nComponentMatch = nComponentMatch;
                dst.nFirmWeight = nFirmWeight;
                dst.nInputPMatch = nInputPMatch;
                dst.nInputZIP4Found = nInputZIP4Found;
                dst.nLastLineWeight = nLastLineWeight;
                dst.nPostDirWeight = nPostDirWeight;
                dst.nPreDirWeight = nPreDirWeight;
                dst.nSuffixWeight = nSuffixWeight;
                dst.nTieBreakers = nTieBreakers;
                dst.nUnitWeigh = nUnitWeigh;
                dst.nUrbWeight = nUrbWeight;
                dst.perfectMatchWithInputZipcode = perfectMatchWithInputZipcode;
                dst.post_dir = (byte[])post_dir.Clone();
                dst.pre_dir = (byte[])pre_dir.Clone();
                dst.pri_range_match = pri_range_match;
                dst.prim_alpha_range = prim_alpha_range;
                dst.prim_code = (byte[])prim_code.Clone();
                dst.prim_dash_range = prim_dash_range;
                dst.prim_high = (char[])prim_high.Clone();
                dst.prim_in = (byte[])prim_in.Clone();
                dst.prim_low = (char[])prim_low.Clone();
                dst.primAlphaCharDrop = primAlphaCharDrop;
                dst.primaryNumberChanged = primaryNumberChanged;
                dst.r = r;
                dst.Rdi = Rdi;
                dst.rec_type = (byte[])rec_type.Clone();
                dst.reverseDirection = reverseDirection;
                dst.sec_addr_notmatch_firmMatch = sec_addr_notmatch_firmMatch;
                dst.sec_code = (byte[])sec_code.Clone();
                dst.sec_high = (char[])sec_high.Clone();
                dst.sec_in = (byte[])sec_in.Clone();
                dst.sec_low = (char[])sec_low.Clone();
                dst.sec_name = (byte[])sec_name.Clone();
                dst.sec_range_match = sec_range_match;
                dst.secondaryNumberChanged = secondaryNumberChanged;
                dst.sha_of_emdp = (byte[])sha_of_emdp.Clone();
                dst.state_abbrev = (byte[])state_abbrev.Clone();
                dst.str_ID = (byte[])str_ID.Clone();
                dst.str_name = (byte[])str_name.Clone();
                dst.suffix = (byte[])suffix.Clone();
                dst.suite_returnCode = (sbyte[])suite_returnCode.Clone();
                dst.suite_status = (sbyte[])suite_status.Clone();
                dst.type = type;
                dst.unique_Zipcode = (byte[])unique_Zipcode.Clone();
                dst.unit = (byte[])unit.Clone();
                dst.UrbanIsValid = UrbanIsValid;
                dst.urbanization = (byte[])urbanization.Clone();
                dst.USPSAbrStreetName = USPSAbrStreetName;
                dst.zip_code = (byte[])zip_code.Clone();
                dst.zipcodeClassificationCode = zipcodeClassificationCode;
            }
        }

        /// <summary>
        /// Input record. Each text buffer has a companion Len kept apart from the array, and a Len
        /// larger than the buffer width would reach past the array. idpbLen and izip4Len have no
        /// buffer in this struct.
        /// </summary>
        public struct ACCU_INREC
        {
            public byte[] foreignid;
            public short foreignidLen;
            public byte[] iadl1;
            public short iadl1Len;
            public byte[] iadl2;
            public short iadl2Len;
            public byte[] iadl3;
            public short iadl3Len;
            public byte[] icountry;
            public short icountryLen;
            public byte[] ictyi;
            public short ictyiLen;
            public int idpbLen;
            public byte[] iprurb;
            public short iprurbLen;
            public byte[] istai;
            public short istaiLen;
            public int izip4Len;
            public byte[] izipc;
            public short izipcLen;
            public short RecLen;
            public byte[] RecNumber;

            /// <summary>
            /// Allocates the buffers at fixed widths, for example 100 bytes for each address line,
            /// 20 for izipc and 10 for istai. Reset keeps these widths.
            /// </summary>
            public void Init()
            {
                foreignid = new byte[40];
                foreignidLen = default(short);
                iadl1 = new byte[100];
                iadl1Len = default(short);
                iadl2 = new byte[100];
                iadl2Len = default(short);
                iadl3 = new byte[100];
                iadl3Len = default(short);
                icountry = new byte[40];
                icountryLen = default(short);
                ictyi = new byte[100];
                ictyiLen = default(short);
                idpbLen = default(int);
                iprurb = new byte[100];
                iprurbLen = default(short);
                istai = new byte[10];
                istaiLen = default(short);
                izip4Len = default(int);
                izipc = new byte[20];
                izipcLen = default(short);
                RecLen = default(short);
                RecNumber = new byte[10];
            }

            /// <summary>
            /// Zeroes buffers in place and sets every length, including idpbLen and izip4Len, back
            /// to 0. The null checks let it run before Init, but it allocates nothing.
            /// </summary>
            public void Reset()
            {
                if (foreignid != null) Array.Clear(foreignid, 0, foreignid.Length);
                foreignidLen = default(short);
                if (iadl1 != null) Array.Clear(iadl1, 0, iadl1.Length);
                iadl1Len = default(short);
                if (iadl2 != null) Array.Clear(iadl2, 0, iadl2.Length);
                iadl2Len = default(short);
                if (iadl3 != null) Array.Clear(iadl3, 0, iadl3.Length);
                iadl3Len = default(short);
                if (icountry != null) Array.Clear(icountry, 0, icountry.Length);
                icountryLen = default(short);
                if (ictyi != null) Array.Clear(ictyi, 0, ictyi.Length);
                ictyiLen = default(short);
                idpbLen = default(int);
                if (iprurb != null) Array.Clear(iprurb, 0, iprurb.Length);
                iprurbLen = default(short);
                if (istai != null) Array.Clear(istai, 0, istai.Length);
                istaiLen = default(short);
                izip4Len = default(int);
                if (izipc != null) Array.Clear(izipc, 0, izipc.Length);
                izipcLen = default(short);
                RecLen = default(short);
                if (RecNumber != null) Array.Clear(RecNumber, 0, RecNumber.Length);
            }
        }

        /// <summary>
        /// Text form of one record's fields. In default(RecordData) every string is null.
        /// </summary>
        public struct RecordData
        {
            public string sholdPreDir;
            public string sholdSuffix;
            public string sCity;
            public string sFinance;
            public string sFirmLine;
            public int sLLMId;
            public string sPostDir;
            public string sPreDir;
            public string sPrimaryHigh;
            public string sPrimaryLow;
            public string sRecType;
            public string sSecondaryHigh;
            public string sSecondaryLow;
            public string sState;
            public string sStreetName;
            public string sSuffix;
            public string sUnit;
            public string sUrb;
            public string sZipCode;

            /// <summary>
            /// Sets every string to "" rather than null, so after Clear, string calls and
            /// concatenation on these fields need no null test. sLLMId returns to 0.
            /// </summary>
            public void Clear()
            {
                sholdPreDir = "";
                sholdSuffix = "";
                sCity = "";
                sFinance = "";
                sFirmLine = "";
                sLLMId = default(int);
                sPostDir = "";
                sPreDir = "";
                sPrimaryHigh = "";
                sPrimaryLow = "";
                sRecType = "";
                sSecondaryHigh = "";
                sSecondaryLow = "";
                sState = "";
                sStreetName = "";
                sSuffix = "";
                sUnit = "";
                sUrb = "";
                sZipCode = "";
            }
        }

        /// <summary>
        /// Flags and counts taken from the input address; clearData sets every one to 0.
        /// </summary>
        public struct AccuInputData
        {
            public int custZipCode;
            public int custPrimaryAddrHasFraction;
            public int custSecUnitDesignator;
            public int custFirmAddr;
            public int custHC;
            public int custMilitaryZP;
            public int custPriDirAddr;
            public int custPrimaryAddrHasDash;
            public int custPrimaryAddrHasLeadingZero;
            public int custPstDirAddr;
            public int custRuralRoute;
            public int custSecondaryAddr1;
            public int custSecondaryAddr2;

            public void clearData()
            {
                custZipCode = 0;
                custPrimaryAddrHasFraction = 0;
                custSecUnitDesignator = 0;
                custFirmAddr = default(int);
                custHC = default(int);
                custMilitaryZP = default(int);
                custPriDirAddr = default(int);
                custPrimaryAddrHasDash = default(int);
                custPrimaryAddrHasLeadingZero = default(int);
                custPstDirAddr = default(int);
                custRuralRoute = default(int);
                custSecondaryAddr1 = default(int);
                custSecondaryAddr2 = default(int);
            }
        }

        /// <summary>
        /// Per-component match results; clearData sets every one to 0.
        /// </summary>
        public struct AccuMatchingData
        {
            public int firmAddrMatch;
            public int priDirMatch;
            public int primaryAddrMatch;
            public int pstDirMatch;
            public int secondaryAddrMatch1;
            public int smallTownMatch;
            public int zipmoveMatch;

            public void clearData()
            {
                firmAddrMatch = default(int);
                priDirMatch = default(int);
                primaryAddrMatch = default(int);
                pstDirMatch = default(int);
                secondaryAddrMatch1 = default(int);
                smallTownMatch = default(int);
                zipmoveMatch = default(int);
            }
        }

        /// <summary>
        /// Buffers for one sector read, with fixed widths: sector_blk 512 bytes, sector_hdr 32,
        /// sector_sndxID 64, nineDigit 9.
        /// </summary>
        public struct AccuRev9
        {
            public int fileNum;
            public byte[] hdrFlag;
            public byte[] howManySectors;
            public byte[] lastTwoDigitOfZipcode;
            public byte[] nineDigit;
            public int offset;
            public byte[] sector;
            public byte[] sector_blk;
            public byte[] sector_hdr;
            public byte[] sector_sndxID;
            public int singleRec;

            public void Init()
            {
                fileNum = default(int);
                hdrFlag = new byte[1];
                howManySectors = new byte[2];
                lastTwoDigitOfZipcode = new byte[2];
                nineDigit = new byte[9];
                offset = default(int);
                sector = new byte[2];
                sector_blk = new byte[512];
                sector_hdr = new byte[32];
                sector_sndxID = new byte[64];
                singleRec = default(int);
            }

            /// <summary>
            /// Zeroes in place and keeps widths; the null checks let it run before Init.
            /// </summary>
            public void clear()
            {
                fileNum = default(int);
                if (hdrFlag != null) Array.Clear(hdrFlag, 0, hdrFlag.Length);
                if (howManySectors != null) Array.Clear(howManySectors, 0, howManySectors.Length);
                if (lastTwoDigitOfZipcode != null) Array.Clear(lastTwoDigitOfZipcode, 0, lastTwoDigitOfZipcode.Length);
                if (nineDigit != null) Array.Clear(nineDigit, 0, nineDigit.Length);
                offset = default(int);
                if (sector != null) Array.Clear(sector, 0, sector.Length);
                if (sector_blk != null) Array.Clear(sector_blk, 0, sector_blk.Length);
                if (sector_hdr != null) Array.Clear(sector_hdr, 0, sector_hdr.Length);
                if (sector_sndxID != null) Array.Clear(sector_sndxID, 0, sector_sndxID.Length);
                singleRec = default(int);
            }
        }

        /// <summary>
        /// aDashData and bDashData are 10 bytes each, and aLen and bLen are byte counts for them,
        /// kept apart from the arrays.
        /// </summary>
        public struct CDashData
        {
            public byte[] aDashData;
            public byte aLen;
            public int alpha;
            public int alphaAfterDash;
            public int alphanumeric;
            public byte[] bDashData;
            public byte bLen;
            public int DashChar;
            public int numeric;
            public int numericAfterDash;
            public int ZeroAfterDash;

            public void Init()
            {
                aDashData = new byte[10];
                aLen = default(byte);
                alpha = default(int);
                alphaAfterDash = default(int);
                alphanumeric = default(int);
                bDashData = new byte[10];
                bLen = default(byte);
                DashChar = default(int);
                numeric = default(int);
                numericAfterDash = default(int);
                ZeroAfterDash = default(int);
            }

            /// <summary>
            /// Zeroes both buffers and all counts without reallocating; the null checks let it run
            /// before Init.
            /// </summary>
            public void Clear()
            {
                if (aDashData != null) Array.Clear(aDashData, 0, aDashData.Length);
                aLen = default(byte);
                alpha = default(int);
                alphaAfterDash = default(int);
                alphanumeric = default(int);
                if (bDashData != null) Array.Clear(bDashData, 0, bDashData.Length);
                bLen = default(byte);
                DashChar = default(int);
                numeric = default(int);
                numericAfterDash = default(int);
                ZeroAfterDash = default(int);
            }
        }

        /// <summary>
        /// There is no clear method, so calling init again is the way to reset; it replaces every
        /// array with a new zeroed one.
        /// </summary>
        public struct ACCU_ZIPCODE_STRUCT
        {
            public byte Input_City_Data;
            public int InputCity_InputZipcode_PLL_SAME;
            public int output_citylen;
            public byte[] output_cityst;
            public byte output_citytype;
            public byte[] output_compressbytes;
            public byte[] output_financenum;
            public int output_LevDis;
            public byte[] output_prfdctyst;
            public byte[] output_State;
            public byte[] output_zipcode;

            /// <summary>
            /// Allocates the output buffers; output_cityst is 28 bytes, the same width as str_name
            /// and urbanization in ACCU_ADDR_REC.
            /// </summary>
            public void init()
            {
                Input_City_Data = default(byte);
                InputCity_InputZipcode_PLL_SAME = default(int);
                output_citylen = default(int);
                output_cityst = new byte[28];
                output_citytype = default(byte);
                output_compressbytes = new byte[2];
                output_financenum = new byte[6];
                output_LevDis = default(int);
                output_prfdctyst = new byte[6];
                output_State = new byte[2];
                output_zipcode = new byte[4];
            }
        }

        public struct AccuEWS
        {

            public void clearData()
            {
            }
        }

        public struct AccuDPVData
        {
        }

        /// <summary>Character class of each byte value: 2 digit, 1 letter, 0 other.</summary>
        public static readonly byte[] CharId_Table = BuildCharIdTable();

        /// <summary>
        /// A new byte array starts all zero, so every value not set below, including all bytes 0x80
        /// to 0xFF, counts as "other". For example, '7' maps to 2, 'q' to 1 and '-' to 0.
        /// </summary>
        private static byte[] BuildCharIdTable()
        {
            byte[] t = new byte[256];
            for (int c = '0'; c <= '9'; c++) t[c] = 2;
            // c + 32 is the matching lower-case letter ('A' + 32 = 'a'), so both cases get class
            // 1.
            for (int c = 'A'; c <= 'Z'; c++) { t[c] = 1; t[c + 32] = 1; }
            return t;
        }

        /// <summary>
        /// Static state for the current soundex lookup. It belongs to no instance, so every lookup
        /// in the process reads and writes the same fields.
        /// </summary>
        public static class sndxInfo
        {
            public static byte[] cmlength = new byte[10];
            public static byte[] cmoffset = new byte[10];
            public static int comOffset;
            /// <summary>
            /// compresslength, dataOffset, financelength, financeNumber and sndxOffset are
            /// unsigned, so they cannot hold negative values, unlike the int counts beside them.
            /// </summary>
            public static uint compresslength;
            public static uint dataOffset;
            public static uint financelength;
            public static uint financeNumber;
            public static byte[] finNum = new byte[6];
            public static int fndx;
            public static int howManyUniqueLastTwoDigit;
            /// <summary>
            /// inPLLKey is 600 bytes and inPLLKeyCnt is kept apart from it.
            /// </summary>
            public static byte[] inPLLKey = new byte[600];
            public static int inPLLKeyCnt;
            public static byte[] lastBlkOffset = new byte[4];
            public static int militaryAddr;
            public static int nBlockSize;
            public static int nBytesRead;
            public static int puerto_Rico_Multi_Sndx;
            public static uint sndxOffset;
            public static int tblNum;

            /// <summary>
            /// Arrays are zeroed and never replaced, so references to cmlength, finNum, inPLLKey
            /// and the others taken earlier still point at the live buffers. inPLLKeyCnt returns to
            /// 0 with inPLLKey.
            /// </summary>
            public static void Clear()
            {
                Array.Clear(cmlength, 0, cmlength.Length);
                Array.Clear(cmoffset, 0, cmoffset.Length);
                comOffset = default(int);
                compresslength = default(uint);
                dataOffset = default(uint);
                financelength = default(uint);
                financeNumber = default(uint);
                Array.Clear(finNum, 0, finNum.Length);
                fndx = default(int);
                howManyUniqueLastTwoDigit = default(int);
                Array.Clear(inPLLKey, 0, inPLLKey.Length);
                inPLLKeyCnt = default(int);
                Array.Clear(lastBlkOffset, 0, lastBlkOffset.Length);
                militaryAddr = default(int);
                nBlockSize = default(int);
                nBytesRead = default(int);
                puerto_Rico_Multi_Sndx = default(int);
                sndxOffset = default(uint);
                tblNum = 0;
            }
        }

        /// <summary>
        /// Process-wide state for the current street block. Its six 65536-byte buffers (384 KiB
        /// together) are allocated when the class is first touched and then reused across lookups.
        /// </summary>
        public static class streetInfo
        {
            /// <summary>
            /// The 65536-byte buffers altrData, compData, firmData, stImData, streetBlock and
            /// streetData keep their contents across Clear.
            /// </summary>
            public static byte[] altrData = new byte[65536];
            public static byte[] altrNineDigit = new byte[9];
            public static byte[] bitInfo = new byte[4];
            public static byte[] compData = new byte[65536];
            public static byte[] firmData = new byte[65536];
            public static byte[] infoData = new byte[64];
            public static int nAltrNine;
            public static int nAltSize;
            public static int nblockCnt;
            public static int nBlockSize;
            public static int nContCongData;
            public static int nFirmRec;
            public static int nFirmSize;
            public static int nNextBlock;
            public static int nRecords;
            public static int nStartRec;
            public static int nstblkSize;
            public static int nSTIMRec;
            /// <summary>
            /// nStInfoSize is a ushort (0 to 65535) and sets the size SetStreetDataValue requests
            /// for streetData.
            /// </summary>
            public static ushort nStInfoSize;
            public static int nStRecSize;
            /// <summary>
            /// Clear leaves this flag as it is, so it holds its last value until assigned again.
            /// </summary>
            public static int PerfectStreetNameIsFound;
            public static int primaryAlpha;
            public static int primaryDash;
            public static byte[] stImData = new byte[65536];
            public static byte[] streetBlock = new byte[65536];
            public static byte[] streetData = new byte[65536];

            /// <summary>Resets the counts and sizes; the byte buffers (bitInfo above all) are kept.</summary>
            public static void Clear()
            {
                nAltrNine = default(int);
                nAltSize = default(int);
                nblockCnt = default(int);
                nBlockSize = default(int);
                nContCongData = default(int);
                nFirmRec = default(int);
                nFirmSize = default(int);
                nNextBlock = default(int);
                nRecords = default(int);
                nStartRec = default(int);
                nstblkSize = default(int);
                nSTIMRec = default(int);
                nStInfoSize = default(ushort);
                nStRecSize = default(int);
                primaryAlpha = default(int);
                primaryDash = default(int);
            }

            /// <summary>Makes streetData large enough for the nStInfoSize bytes about to be read.</summary>
            public static void SetStreetDataValue()
            {
                // Grows only: a larger array replaces the old one and starts zeroed, with nothing
                // carried over, and a smaller request keeps the current buffer. nStInfoSize is a
                // ushort, so a request never exceeds 65535 bytes.
                if (streetData.Length < nStInfoSize)
                    streetData = new byte[nStInfoSize];
            }
        }

        public static class sndxTblInfo
        {
            public static byte[] indexTbl = new byte[64];
            public static int nSndxLen;
            public static byte[] sndxData = new byte[64];
            public static ushort sndxtbl_sndxData_len;

            /// <summary>
            /// Zeroes the 64-byte buffers in place and resets both lengths.
            /// </summary>
            public static void Clear()
            {
                Array.Clear(indexTbl, 0, indexTbl.Length);
                nSndxLen = default(int);
                Array.Clear(sndxData, 0, sndxData.Length);
                sndxtbl_sndxData_len = default(ushort);
            }
        }

        public static class AddressInfo
        {
            public static int addon_range_match;
            public static int highRise_default;
            public static byte[] highRise_default_Plus4 = new byte[4];
            public static byte[] pri_Num_Addr = new byte[4];
            public static int pri_range_match;
            public static int prim_perfect_match;
            public static int primaryData;
            public static int recordnumber;
            public static int sec_range_match;
            public static int secondaryData;

            /// <summary>
            /// Resets every field of AddressInfo, the same set secAddrClear resets, so either call
            /// leaves the class fully cleared.
            /// </summary>
            public static void primAddrClear()
            {
                addon_range_match = default(int);
                highRise_default = default(int);
                Array.Clear(highRise_default_Plus4, 0, highRise_default_Plus4.Length);
                Array.Clear(pri_Num_Addr, 0, pri_Num_Addr.Length);
                pri_range_match = default(int);
                prim_perfect_match = default(int);
                primaryData = default(int);
                recordnumber = default(int);
                sec_range_match = default(int);
                secondaryData = default(int);
            }

            /// <summary>
            /// Resets the same fields as primAddrClear, primary ones included.
            /// </summary>
            public static void secAddrClear()
            {
                addon_range_match = default(int);
                highRise_default = default(int);
                Array.Clear(highRise_default_Plus4, 0, highRise_default_Plus4.Length);
                Array.Clear(pri_Num_Addr, 0, pri_Num_Addr.Length);
                pri_range_match = default(int);
                prim_perfect_match = default(int);
                primaryData = default(int);
                recordnumber = default(int);
                sec_range_match = default(int);
                secondaryData = default(int);
            }
        }

    }
}
