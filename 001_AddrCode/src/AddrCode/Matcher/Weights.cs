/*
 * Weights is a value-type score card for one candidate address match. It holds weight and
 * tie-breaker totals, range-match results, yes/no flags stored as bytes or bools, four ZIP+4 bytes
 * and a run of one-character DPV codes. Clear puts it in a neutral state. Set(ACCU_ADDR_REC, ...)
 * loads it from a matched record plus the caller's output index, type, DPV value, priority and md
 * index; it also reads static parser and city-state fields and adds the record's ZIP code to a
 * shared list. Copy moves fields between two instances by reference, and Set(Weights) takes over
 * only ten fields.
 */
using AddrCode.DataLayout;
using System;
using System.Linq;

namespace AddrCode.Matcher
{
    public struct Weights
    {
        /// <summary>
        /// The weight fields below are copied straight from the record fields of the same name by
        /// Set(ACCU_ADDR_REC, ...).
        /// </summary>
        public int nLastLineWeight;			// = 0;
        public int nFirmWeight;				// = 0;
        public int nAddrWeight;				// = 0;
        public int nUrbWeight;				// = 0;
        public int nTieBreakers;
        public int nSuffixWeight;			// = 0;
        public int nPreDirWeight;			// = 0;
        public int nPostDirWeight;			// = 0;
        public int nUnitWeigh;				// = 0;
        public int nComponentMatch;         // = 0; count total components that matches
        /// <summary>
        /// Loaded from the record's nInputPMatch field, whose name differs.
        /// </summary>
        public int nInputAddrPMatch;
        public int nInputZIP4Found;
        public int nMatchDiff;
        /// <summary>
        /// Filled from AddrMem.Get_ZipCode_Struct at the record's index, not from the record
        /// itself.
        /// </summary>
        public int nCS_LEVDis;
        /// <summary>
        /// Loaded from the record's perfectMatchWithInputZipcode.
        /// </summary>
        public byte nInputZipCode;			// = 0;
        /// <summary>
        /// index, mdIndex, type and DPV come from the caller's nindex, mindex, ntype and nDPV
        /// arguments, not from the record.
        /// </summary>
        public short index;					// = 0; // output index 
        public short mdIndex;				// = 0; // firm data md index for the default zip
        public byte type;					// = 0;
        public byte DPV;					// = 0;
        public byte recType;                // = 0;
        public byte BestRec;                // = 0;
        public byte secondaryNumberChanged; // = 0;
        public byte primaryNumberChanged;   // = 0;
        /// <summary>
        /// One of the ten fields that Set(Weights) carries over.
        /// </summary>
        public short pri_range_match;		// = 0;
        public byte firmData;				// = 0;
        public byte dropingFirstChar;		// = 0;
        public byte dualSuffix;		// = 0;
        
        public byte AlliasAddrDroppingComponents;      //it will be 1 when the primary name|number changes or any
                                                            //  other major change has been done by Natch2 with the Input Address!
        public double sec_range_match;		// = 0;
        public short addon_range_match;		// = 0;
        public byte sec_addr_notmatch_firmMatch;	// = 0;	
        public short MatchPriority;			// = 0;
        /// <summary>
        /// Set gives it the record's index cast to short, so an index above 32767 wraps to a
        /// negative value.
        /// </summary>
        public short cityindex;				// = 0; // We use these to track state information from the REF pre-loaded data. Either preferredcityindex OR zoneskipindex is loaded.
        /// <summary>
        /// InUnit and recType are written only by Set(ACCU_ADDR_REC, ...); Clear and Copy leave
        /// them unchanged.
        /// </summary>
        public byte InUnit;					// = 0;
        public byte Unique_Zipcode;			// = 0;
        public byte Equal_Weigh;			// = 0;
        public byte zipcodeClassificationCode; //  = 0;
        public byte Plus4_0;	        /* = null Determines the ZIP4 digits of the response -OR- can "temporarily" hold the */
        public byte Plus4_1;		/* House Number that has been separated by the Parser from the address | output Number*/
        public byte Plus4_2;
        public byte Plus4_3;
        public bool MultipleResponse;		// = false; // determines the Bit 31 value of UrbStreetNumber DWORD when MultipeResponse Flag is available.
        public bool blnkUrb;		        // = false; // Used to remember when the Urb field is already Blank.
        public byte UrbanIsValid;
        /// <summary>
        /// Loaded from the record's dropPreDir field.
        /// </summary>
        public byte dropPriDir;
        public byte reverseDirection;
        // for finance information
        public byte diffFinance;
        public byte aliasRecordFound;
        /// <summary>
        /// Holds only the first byte of the record's base_alt_code; UnitByte likewise holds the
        /// first byte of unit.
        /// </summary>
        public byte altBaseRecord;

        public byte UnitByte;
        public byte dropSuffix;
        /// <summary>
        /// Set makes this 1 only when the first ten bytes of prim_low are all the character '0'.
        /// </summary>
        public byte AllPrimaryZero;    
        /// <summary>
        /// firmNameFound, suiteLinkMatch and InvalidZp4 are only ever set to true by Set, so a
        /// false value depends on an earlier Clear.
        /// </summary>
        public bool firmNameFound;
        public bool suiteLinkMatch;    
        public bool InvalidZp4;        
            
        /// <summary>
        /// Set makes this 1 when the record's first four addon bytes equal the input ZIP+4 and 0
        /// when they differ. It is left untouched when no input ZIP+4 was given.
        /// </summary>
        public byte inzp4;
        /// <summary>
        /// Length of the street name without trailing spaces and NULs, counted within its first 28
        /// bytes.
        /// </summary>
        public byte streetLen;

        /// <summary>
        /// Holds the first byte of state_abbrev only; suffixChar likewise holds the first byte of
        /// the record's suffix.
        /// </summary>
        public byte stateID;

        public byte suffixChar;           

        //4.3 
        public byte DPVRet;
        /// <summary>
        /// One-character DPV codes, copied one to one from the record fields of the same name.
        /// </summary>
        public char DPVAA;
        public char DPVA1;
        public char DPVBB;
        public char DPVCC;
        public char DPVN1;
        public char DPVM1;
        public char DPVM3;
        public char DPVP1;
        public char DPVP3;
        public char DPVRR;
        public char DPVR1;
        public char DPVF1;
        public char DPVG1;
        public char DPVU1;
        public char DPVhsa;
        public char DPVhsc;
        public char DPVhsf;
        public char DPVhsx;
        public char DPVhsv;

        /// <summary>
        /// Call this before Set(ACCU_ADDR_REC, ...) whenever a false or 0 is expected in fields
        /// that Set only raises (firmData, firmNameFound, suiteLinkMatch, InvalidZp4). The same
        /// applies to inzp4, streetLen and AlliasAddrDroppingComponents, which Set can leave
        /// untouched.
        /// </summary>
        public void Clear()
        {
            nLastLineWeight = 0;
            nFirmWeight = 0;
            nAddrWeight = 0;
            nUrbWeight = 0;
            nTieBreakers = 0;
            nSuffixWeight = 0;
            nPreDirWeight = 0;
            nPostDirWeight = 0;
            nUnitWeigh = 0;
            nComponentMatch = 0;
            nInputAddrPMatch = 0;
            nInputZIP4Found = 0;
            pri_range_match = 0;
            sec_range_match = 0;
            addon_range_match = 0;
            sec_addr_notmatch_firmMatch = 0;
            dropingFirstChar = 0;
            dualSuffix = 0;
            nInputZipCode = 0;
            AlliasAddrDroppingComponents = 0;
            index = 0;
            type = 0;
            DPV = 0;
            firmData = 0;
            cityindex = 0;
            MatchPriority = 0;
            Unique_Zipcode = 0;
            Equal_Weigh = 0;
            mdIndex = 0;
            Plus4_0 = 0;
            Plus4_1 = 0;
            Plus4_2 = 0;
            Plus4_3 = 0;
            dropPriDir = 0;
            reverseDirection = 0;
            MultipleResponse = false;
            blnkUrb = false;
            nCS_LEVDis = 0;
            
            primaryNumberChanged = 0;
            secondaryNumberChanged = 0;
            zipcodeClassificationCode = 0;

            aliasRecordFound = 0;
            altBaseRecord = 0;
            UnitByte = 0;
            dropSuffix = 0;
            AllPrimaryZero = 0;

            firmNameFound = false;
            suiteLinkMatch = false;
            InvalidZp4 = false;
            UrbanIsValid = 0;
            diffFinance = 0;

            inzp4 = 0;
            streetLen = 0;
            stateID = 0;

            // suffixChar, DPVRet and every DPV code use a space (0x20) as their empty value rather
            // than 0, so a cleared code reads as blank.
            suffixChar = 0x20;           

            //4.3 DPV Clear
            DPVRet = 0x20;
            DPVAA = ' ';
            DPVA1 = ' ';
            DPVBB = ' ';
            DPVCC = ' ';
            DPVN1 = ' ';
            DPVM1 = ' ';
            DPVM3 = ' ';
            DPVP1 = ' ';
            DPVP3 = ' ';
            DPVRR = ' ';
            DPVR1 = ' ';
            DPVF1 = ' ';
            DPVG1 = ' ';
            DPVU1 = ' ';
            DPVhsa = ' ';
            DPVhsc = ' ';
            DPVhsf = ' ';
            DPVhsx = ' ';
            DPVhsv = ' ';
        }

        /// <summary>
        /// Ignores the instance it is called on and copies Source into Dest field by field. The ref
        /// parameters avoid copying the whole struct on each call.
        /// </summary>
        public void Copy(ref Weights Source, ref Weights Dest)
        {
            Dest.nLastLineWeight = Source.nLastLineWeight;
            Dest.nFirmWeight = Source.nFirmWeight;
            Dest.nAddrWeight = Source.nAddrWeight;
            Dest.nUrbWeight = Source.nUrbWeight;
            Dest.nTieBreakers = Source.nTieBreakers;
            Dest.nSuffixWeight = Source.nSuffixWeight;
            Dest.nPreDirWeight = Source.nPreDirWeight;
            Dest.nPostDirWeight = Source.nPostDirWeight;
            Dest.nUnitWeigh = Source.nUnitWeigh;
            Dest.nComponentMatch = Source.nComponentMatch;
            Dest.nInputAddrPMatch = Source.nInputAddrPMatch;
            Dest.nInputZIP4Found = Source.nInputZIP4Found;
            Dest.nInputZipCode = Source.nInputZipCode;
            Dest.pri_range_match = Source.pri_range_match;
            Dest.sec_range_match = Source.sec_range_match;
            Dest.addon_range_match = Source.addon_range_match;
            Dest.sec_addr_notmatch_firmMatch = Source.sec_addr_notmatch_firmMatch;
            Dest.dropingFirstChar = Source.dropingFirstChar;
            Dest.index = Source.index;
            Dest.type = Source.type;
            Dest.DPV = Source.DPV;
            Dest.firmData = Source.firmData;
            Dest.cityindex = Source.cityindex;
            Dest.MatchPriority = Source.MatchPriority;
            Dest.Unique_Zipcode = Source.Unique_Zipcode;
            Dest.Equal_Weigh = Source.Equal_Weigh;
            Dest.mdIndex = Source.mdIndex;
            Dest.Plus4_0 = Source.Plus4_0;
            Dest.Plus4_1 = Source.Plus4_1;
            Dest.Plus4_2 = Source.Plus4_2;
            Dest.Plus4_3 = Source.Plus4_3;
            Dest.dropPriDir = Source.dropPriDir;
            Dest.reverseDirection = Source.reverseDirection;
            Dest.MultipleResponse = Source.MultipleResponse;
            Dest.blnkUrb = Source.blnkUrb;
            Dest.nCS_LEVDis = Source.nCS_LEVDis;
            Dest.primaryNumberChanged = Source.primaryNumberChanged;
            Dest.secondaryNumberChanged = Source.secondaryNumberChanged;
            Dest.zipcodeClassificationCode = Source.zipcodeClassificationCode;
            Dest.aliasRecordFound = Source.aliasRecordFound;
            Dest.altBaseRecord = Source.altBaseRecord;
            Dest.UnitByte = Source.UnitByte;
            Dest.dropSuffix = Source.dropSuffix;
            Dest.dualSuffix = Source.dualSuffix;
            Dest.AlliasAddrDroppingComponents = Source.AlliasAddrDroppingComponents;
            Dest.AllPrimaryZero = Source.AllPrimaryZero;
            Dest.firmNameFound = Source.firmNameFound;
            Dest.suiteLinkMatch = Source.suiteLinkMatch;
            Dest.InvalidZp4 = Source.InvalidZp4;
            Dest.UrbanIsValid = Source.UrbanIsValid;
            Dest.diffFinance = Source.diffFinance;
            Dest.inzp4 = Source.inzp4;
            Dest.streetLen = Source.streetLen;
            Dest.stateID = Source.stateID;
            Dest.suffixChar = Source.suffixChar;

            // 4.3
            Dest.DPVRet = Source.DPVRet;
            Dest.DPVAA = Source.DPVAA;
            Dest.DPVA1 = Source.DPVA1;
            Dest.DPVBB = Source.DPVBB;
            Dest.DPVCC = Source.DPVCC;
            Dest.DPVN1 = Source.DPVN1;
            Dest.DPVM1 = Source.DPVM1;
            Dest.DPVM3 = Source.DPVM3;
            Dest.DPVP1 = Source.DPVP1;
            Dest.DPVP3 = Source.DPVP3;
            Dest.DPVRR = Source.DPVRR;
            Dest.DPVR1 = Source.DPVR1;
            Dest.DPVF1 = Source.DPVF1;
            Dest.DPVG1 = Source.DPVG1;
            Dest.DPVU1 = Source.DPVU1;
            Dest.DPVhsa = Source.DPVhsa;
            Dest.DPVhsc = Source.DPVhsc;
            Dest.DPVhsf = Source.DPVhsf;
            Dest.DPVhsx = Source.DPVhsx;
            Dest.DPVhsv = Source.DPVhsv;
        }

        /// <summary>
        /// Copies only the four main weights, nTieBreakers, cityindex, index, type, mdIndex and
        /// pri_range_match; every other field keeps its current value. NewWeight arrives as a copy,
        /// so the caller's instance is not changed.
        /// </summary>
        public void Set(Weights NewWeight)
        {
            nLastLineWeight = NewWeight.nLastLineWeight;
            nFirmWeight = NewWeight.nFirmWeight;
            nAddrWeight = NewWeight.nAddrWeight;
            nUrbWeight = NewWeight.nUrbWeight;
            nTieBreakers = NewWeight.nTieBreakers;
            cityindex = NewWeight.cityindex;
            index = NewWeight.index;
            type = NewWeight.type;
            mdIndex = NewWeight.mdIndex;
            pri_range_match = NewWeight.pri_range_match;
        }

        /// <summary>
        /// Fields are filled from the record first, then from the arguments, then from static
        /// parser and city-state fields. The last block appends to
        /// AccuCityStateParse.addressZipCode, so each call can grow that shared list.
        /// </summary>
        public void Set(DataLayout.DataLayout.ACCU_ADDR_REC MatchRecord, short nindex, byte ntype, byte nDPV, short mPriority, short mindex)
        {
            nLastLineWeight = MatchRecord.nLastLineWeight;
            nFirmWeight = MatchRecord.nFirmWeight;
            nAddrWeight = MatchRecord.nAddrWeight;
            nUrbWeight = MatchRecord.nUrbWeight;
            nTieBreakers = MatchRecord.nTieBreakers;
            nSuffixWeight = MatchRecord.nSuffixWeight;
            nPreDirWeight = MatchRecord.nPreDirWeight;
            nPostDirWeight = MatchRecord.nPostDirWeight;
            nUnitWeigh = MatchRecord.nUnitWeigh;
            nUrbWeight = MatchRecord.nUrbWeight;
            nComponentMatch = MatchRecord.nComponentMatch;
            pri_range_match = MatchRecord.pri_range_match;
            sec_range_match = MatchRecord.sec_range_match;
            addon_range_match = MatchRecord.addon_range_match;
            nInputAddrPMatch = MatchRecord.nInputPMatch;
            nInputZIP4Found = MatchRecord.nInputZIP4Found;
            sec_addr_notmatch_firmMatch = MatchRecord.sec_addr_notmatch_firmMatch;
            primaryNumberChanged = MatchRecord.primaryNumberChanged;
            secondaryNumberChanged = MatchRecord.secondaryNumberChanged;
            aliasRecordFound = MatchRecord.aliasRecordFound;
            altBaseRecord = MatchRecord.base_alt_code[0];
            nInputZipCode = MatchRecord.perfectMatchWithInputZipcode;
            UnitByte = MatchRecord.unit[0];
            dropSuffix = MatchRecord.dropSuffix;
            dropingFirstChar = MatchRecord.dropingFirstChar;
            // Example: prim_low "0000000000" gives 1, while "0000000120" gives 0; only the first
            // ten bytes are checked.
            if (MatchRecord.prim_low[0] == '0' &&
                MatchRecord.prim_low[1] == '0' &&
                MatchRecord.prim_low[2] == '0' &&
                MatchRecord.prim_low[3] == '0' &&
                MatchRecord.prim_low[4] == '0' &&
                MatchRecord.prim_low[5] == '0' &&
                MatchRecord.prim_low[6] == '0' &&
                MatchRecord.prim_low[7] == '0' &&
                MatchRecord.prim_low[8] == '0' &&
                MatchRecord.prim_low[9] == '0')
                AllPrimaryZero = 1;
            else AllPrimaryZero = 0;

            // A leading space or NUL marks the urbanization as blank.
            if (MatchRecord.urbanization[0] != 0x20 && MatchRecord.urbanization[0] != 0x00)
                blnkUrb = false;
            else blnkUrb = true;

            // firmData is only ever raised here, and only for a record that has a secondary name
            // and zero firm weight.
            if (MatchRecord.sec_name[0] != 0x20 && MatchRecord.sec_name[0] != 0 && MatchRecord.nFirmWeight == 0)
                firmData = 1;

            // Uses MatchRecord.index as the key into the ZIP code table; cityindex below stores
            // the same index.
            nCS_LEVDis = AddrMem.AddrMem.Get_ZipCode_Struct[MatchRecord.index].output_LevDis;

            MatchPriority = mPriority;
            index = nindex;
            type = ntype;
            DPV = nDPV;
            InUnit = MatchRecord.inUnit;
            Unique_Zipcode = MatchRecord.unique_Zipcode[0];
            stateID = MatchRecord.state_abbrev[0];
            suffixChar = MatchRecord.suffix[0];
            mdIndex = mindex;
            Plus4_0 = MatchRecord.addon_low[0];
            Plus4_1 = MatchRecord.addon_low[1];
            Plus4_2 = MatchRecord.addon_low[2];
            Plus4_3 = MatchRecord.addon_low[3];
            cityindex = (short)MatchRecord.index;

            zipcodeClassificationCode = MatchRecord.zipcodeClassificationCode;

            if (MatchRecord.sec_name[0] != 0x20 && MatchRecord.sec_name[0] != 0)
                firmNameFound = true;

            // Outside a SuiteLink search flagged on the parser's shared record, an 'A' suite
            // return code and its status are blanked on the record. As a result, suiteLinkMatch
            // can only become true while that search runs.
            if (!Parser.CAccuParser.m_rAccuAddrRecord.searchingSuiteLink && MatchRecord.suite_returnCode[0] == 'A')
            {
                MatchRecord.suite_returnCode[0] = 0x20;
                MatchRecord.suite_status[0] = 0x20;
            }
            if (MatchRecord.suite_returnCode[0] == 'A') suiteLinkMatch = true;

            // An 'N' in the first addon byte marks the ZIP+4 as invalid.
            if (MatchRecord.addon_low[0] == 'N')
                InvalidZp4 = true;
            UrbanIsValid = MatchRecord.UrbanIsValid;
            // Only alias records take the parser's value; for other records the field keeps what
            // it held.
            if (MatchRecord.aliasRecordFound == 1)
                AlliasAddrDroppingComponents = Parser.CAccuParser.m_rAccuAddrRecord.AlliasAddrDroppingComponents;

            recType = MatchRecord.rec_type[0];
            dropPriDir = MatchRecord.dropPreDir;
            reverseDirection = MatchRecord.reverseDirection;

            // Any multiFinance value other than 1 gives 0.
            if (Parser.CAccuParser.m_rAccuAddrRecord.multiFinance == 1)
                diffFinance = 1;
            else
                diffFinance = 0;


            DPVRet = MatchRecord.DPVRet;
            DPVAA = MatchRecord.DPVAA;
            DPVA1 = MatchRecord.DPVA1;
            DPVBB = MatchRecord.DPVBB;
            DPVCC = MatchRecord.DPVCC;
            DPVN1 = MatchRecord.DPVN1;
            DPVM1 = MatchRecord.DPVM1;
            DPVM3 = MatchRecord.DPVM3;
            DPVP1 = MatchRecord.DPVP1;
            DPVP3 = MatchRecord.DPVP3;
            DPVRR = MatchRecord.DPVRR;
            DPVR1 = MatchRecord.DPVR1;
            DPVF1 = MatchRecord.DPVF1;
            DPVG1 = MatchRecord.DPVG1;
            DPVU1 = MatchRecord.DPVU1;
            DPVhsa = MatchRecord.DPVhsa;
            DPVhsc = MatchRecord.DPVhsc;
            DPVhsf = MatchRecord.DPVhsf;
            DPVhsx = MatchRecord.DPVhsx;
            DPVhsv = MatchRecord.DPVhsv;

            // An inZip4[0] of 0 means no input ZIP+4 and leaves inzp4 as it was; otherwise the
            // first four bytes of addon_low are compared, and a CompareBytes result of 0 sets it
            // to 1.
            if (AccuCityStateParse.AccuCityStateParse.inZip4[0] != 0)
            {
                if (ACommon.CytaLixCommon.CompareBytes(MatchRecord.addon_low, 0, AccuCityStateParse.AccuCityStateParse.inZip4, 0, 4) == 0)
                    inzp4 = 1;
                else
                    inzp4 = 0;
            }

            short j;
            // Scans str_name back from byte 27 to the last byte that is neither a space nor NUL.
            // "MAIN" followed by spaces gives 4, and an all-blank name leaves streetLen unchanged.
            for (j = 27; j >= 0; j--)
            {
                if (MatchRecord.str_name[j] != 0x20 && MatchRecord.str_name[j] != 0x00)
                {
                    streetLen = (byte)(j + 1);
                    break;
                }
            }   

            // addressZipCode holds addressZipCodeCount five-byte ZIP codes back to back; the first
            // one is stored without a search.
            if(AccuCityStateParse.AccuCityStateParse.addressZipCodeCount == 0)
            {
                Array.Copy(MatchRecord.zip_code, 0, AccuCityStateParse.AccuCityStateParse.addressZipCode, 0, 5);
                AccuCityStateParse.AccuCityStateParse.addressZipCodeCount++;
            }else
            {
                // Example: with 12345 and 67890 stored (count 2), a record ZIP of 67890 stops at j
                // = 1 and adds nothing. A ZIP of 11111 runs j to 2 and is copied to offset 10,
                // making the count 3.
                for (j = 0; j < AccuCityStateParse.AccuCityStateParse.addressZipCodeCount; j++)
                {
                    if (ACommon.CytaLixCommon.CompareBytes(MatchRecord.zip_code, 0, AccuCityStateParse.AccuCityStateParse.addressZipCode, j*5, 5) == 0)
                        break;
                }

                if (j >= AccuCityStateParse.AccuCityStateParse.addressZipCodeCount)
                {
                    Array.Copy(MatchRecord.zip_code, 0, AccuCityStateParse.AccuCityStateParse.addressZipCode, j*5, 5);
                    AccuCityStateParse.AccuCityStateParse.addressZipCodeCount++;
                }
            }
        }
    }
}
