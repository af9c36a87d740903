/*
 * Picks one address record from the candidate stacks of m_RecordStack_2 and returns it, blanking
 * its ZIP+4, carrier route and DPV data when the match is not accepted. GetMatchRecord first
 * prunes the stacks. It then scores each stack in a fixed order, trying AccuAlternateAddress on
 * 'A' records (which can return at once) and writing one Weights slot per scored record with a
 * type tag and a VerifyDPV flag. AccuMatchingRule.MatchingRule picks a stack index and tag, the
 * record is reloaded, and a chain of checks decides the result. Retcc and other flags go to the
 * shared CAccuParser.m_rAccuAddrRecord, and the stacks are edited in place.
 */
namespace AddrCode.Matcher {
    using System;
    using System.Text;
    using AddrCode.DataLayout;
    using AddrCode.AddrMem;
    using AddrCode.Parser;
    using AddrCode.ElotClass;
    using AddrCode.Matching;

    using ACCU_ADDR_REC = AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC;
    using RecordData = AddrCode.DataLayout.DataLayout.RecordData;
    using AccuInputData = AddrCode.DataLayout.DataLayout.AccuInputData;
    using AccuMatchingData = AddrCode.DataLayout.DataLayout.AccuMatchingData;
    using AccuDPVData = AddrCode.DataLayout.DataLayout.AccuDPVData;
    using AddrCode.ACommon;
    using AddrCode.ErrorValues;

    internal partial class Matcher
    {
        /// <summary>
        /// Returns the chosen record, held in streetRecord, or in indicatorRecord on the highrise
        /// default path. inputData goes to Getmdinfo and to every VerifyDPV call. inDataInfo feeds
        /// AlternateAddress and the custMilitaryZP tests, and matchDataInfo is only handed on to
        /// MatchingRule. Besides the return value, the call writes Retcc, AlternateRecordFound,
        /// mixRecord, multiFinance, streetDefault and other fields of
        /// CAccuParser.m_rAccuAddrRecord. It also removes entries from m_RecordStack_2 when it
        /// prunes records.
        /// </summary>
        public static ACCU_ADDR_REC GetMatchRecord(RecordData inputData, AccuInputData inDataInfo, AccuMatchingData matchDataInfo)
        {
            // Before MatchingRule this becomes true only in the military street path. After
            // MatchingRule it is set again from the final VerifyDPV call (mode 1) on the chosen
            // record. It decides between the found branch, which decomposes the delivery point and
            // queries elot, and the not-found branch, which blanks addon_low.
            bool recordFound = false;
            bool alternacdresolved = false;
            // i and j are reused by nearly every loop below. After MatchingRule, i holds the
            // chosen position inside the stack named by md, not a slot number. The loops after
            // that point reuse i once the chosen record has been copied into streetRecord.
            Int32 i = 0, j = 0;
            // Count of filled tpWeights slots; each Set call writes slot w and advances it. In the
            // multiple-response branch w is reset and reused as the number of (index, type) pairs
            // collected in resPrimRange.
            Int16 w = 0;
            // Result of Getmdinfo for the record being scored. It is stored in the record's
            // mdIndex and in its slot, so the chosen record can get it back after being reloaded
            // from its stack.
            Int16 mdRecordIndex = 0;
            // Working copy: every stack entry is copied here before it is examined, and alternate
            // resolution edits it by ref. It is the record returned on most paths.
            ACCU_ADDR_REC streetRecord;
            streetRecord = new ACCU_ADDR_REC();
            streetRecord.Init();
            streetRecord.Clear();
            // Snapshot taken before AlternateAddress in the firm and highrise default passes, so
            // the unmodified record can be put back when the alternate is not used. Later it is
            // scratch space for the streetDefault scans.
            ACCU_ADDR_REC tempRecord;
            tempRecord = new ACCU_ADDR_REC();
            tempRecord.Init();
            tempRecord.Clear();

            // Starts cleared, and each pass uses it differently. The first street pass compares
            // each street's weights against it, and the highrise pass uses it as scratch while
            // looking for a perfect unit weight. The highrise default pass stores a resolved
            // alternate in it and may return it. The final checks use it to hold the next slot's
            // record for comparison.
            ACCU_ADDR_REC indicatorRecord;
            indicatorRecord = new ACCU_ADDR_REC();
            indicatorRecord.Init();
            indicatorRecord.Clear();
            // Filled from the found record's ZIP, addon, carrier route and DPB bytes and passed to
            // elot.QueryElot, whose sSequence supplies the record's elot bytes.
            TElotInquiryData qElotData = new TElotInquiryData();
            // One key object is shared by every VerifyDPV call in this method and passed by ref
            // each time.
            AccuDPVData dpvDataKey;
            dpvDataKey = new AccuDPVData();


            // Total candidates across all seven stacks. It sizes tpWeights and is decremented for
            // each record removed by the prune passes and for some skipped records. It is the
            // count handed to MatchingRule and bounds the slot loops after it. Convert.ToInt16
            // throws OverflowException above 32767.
            Int16 sumOfRecords = Convert.ToInt16(m_RecordStack_2.FirmCount + m_RecordStack_2.HighriseCount + m_RecordStack_2.HightDfltCount +
                                                 m_RecordStack_2.StreetCount + m_RecordStack_2.POBoxCount + m_RecordStack_2.RouteCount + m_RecordStack_2.GenDelCount);

            // With no candidates, error code 41 is added to Error_Warning_Codes but processing
            // continues. Every pass is skipped, MatchingRule gets a count of 0, and the later
            // sumOfRecords == 0 test can set DPVA1.
            if (sumOfRecords == 0)
                ErrorValues.SetErrorCodes(41, ref CAccuParser.m_rAccuAddrRecord.Error_Warning_Codes);

            // Respn keeps the count before any pruning. The alternate-display checks near the end
            // test Respn > 1 rather than the pruned sumOfRecords.
            CAccuParser.m_rAccuAddrRecord.Respn = sumOfRecords;
            // Type tag of the chosen record, set by MatchingRule or by the multiple-response
            // selection, and it uses the same bytes as the slot types. These are 0x46 firm, 0x48
            // highrise, 0x44 highrise default, 0x53 street, 0x52 route, 0x50 PO box and 0x47
            // general delivery, as the stack lookups below map them. 0x00 means nothing was
            // chosen.
            byte md = 0x00;
            // Set to 1 below when the city/state parse counted unique-ZIP input and sLLMId is 3.
            // It then forces VerifyDPV in the firm, highrise, highrise default and general
            // delivery passes, and in the street pass when there are at least two streets.
            byte ignoreSecondary = 0x00;          //if address line is coming from unique Z4 record.
            // Holds the five-byte ZIP of the street record at position 0 of the main street pass;
            // later streets are compared against it to set multiFinance. The sixth byte is not
            // written.
            byte[] lastZipCodeFinance = new byte[6];
            // Holds up to 14 entries of 32 bytes each: 28 bytes of urbanization followed by 4
            // bytes of carrier route. An entry is added once per distinct urbanization during the
            // street pass when urbanization input is valid. preStrCnt counts the entries, and
            // entry n starts at n * 32.
            byte[] preStr = new byte[480];
            Int16 preStrCnt = 0;
            // Set when the multiple-response collection accepts a record whose primary number is
            // all '0' digits and whose nAddrWeight is above 90. The selection step then takes the
            // first collected pair with a non-zero type.
            bool altrnad1 = false;
            // True when MatchingRule succeeded without multipleResponse and no two-address
            // verification was pending. In the not-found branch it selects Retcc 21 and sends the
            // record through the alternate-display checks, every path of which returns.
            bool alternatedisplay = false;
            // Set when a street slot's nLastLineWeight is rewritten to 110 because its ZIP differs
            // from the input ZIP. The loop after the scan then returns the first slot carrying
            // 110.
            bool lastLineChanged = false;
            // altrname is true while indicatorRecord holds an alternate stored by the highrise
            // default pass, and that pass returns indicatorRecord when it ends with altrname true.
            // altrstrchg is set by a store made while altrname is already true. From then on the
            // pass attempts no more alternates and skips those 'A' records.
            bool altrname = false;
            bool altrstrchg = false;
            // Counts firm and highrise default pairs among those collected in the
            // multiple-response branch; exactly one pair of either type decides the selection.
            Int16 firmCnt = 0, defaultCnt = 0;

            // Holds one Weights slot per candidate plus a spare, all cleared first. Example: 4
            // streets and 1 firm give sumOfRecords 5 and six slots. Slots beyond w stay cleared.
            // The spare keeps the tpWeights[i + 1] reads in the Puerto Rico part of the
            // same-address walk inside the array, even at the last counted slot.
            Weights[] tpWeights = new Weights[sumOfRecords + 1];
            for (w = 0; w < sumOfRecords + 1; w++)    tpWeights[w].Clear();
            w = 0;

            // Count street slots in the final walk by pattern. dPreBase counts slots perfect on
            // pre-direction and suffix only, dPostBase those perfect on suffix and post-direction
            // only, and dPostBaseNZ those perfect on both directions but not suffix. A single
            // winner in one pattern selects that record.
            Int16 dPreBase = 0;
            Int16 dPostBase = 0;
            Int16 dPostBaseNZ = 0;
            // Counts street slots that are perfect on every weight and have a valid ZIP+4. If
            // every slot is such a street the cleared record is returned, and if exactly one is,
            // that one is returned.
            Int16 ziXwrkCnt = 0;
            // Slot number of the best street-like candidate, -1 while there is none. It is set by
            // the reverse-direction scan or the main scan and read in the final walk.
            Int16 dmdIndex = -1;
            // Counts route or box slots whose last-line weight ties the next slot's, with a final
            // pair counting 2. If it reaches sumOfRecords the cleared record is returned.
            Int16 priWinRevCnt = 0;

            // Byte scratch list reused by several steps, so its first byte doubles as a phase
            // marker. It holds 1-based street positions in the first street pass, 0-based
            // positions in the prune passes, and (index, type) pairs in the multiple-response
            // branch. Values are stored with Convert.ToByte, which throws OverflowException above
            // 255.
            byte[] resPrimRange = new byte[500];
            // Holds the addon_low (bytes 0-3) and addon_high (bytes 4-7) of the last record
            // collected in the multiple-response branch. A record is collected only if both of its
            // addon values differ from these.
            byte[] check2PaddingChar = new byte[9];
            // Holds up to 50 five-byte ZIP codes of PO box records, gathered when no input ZIP was
            // given; resPrimNonZ4Cnt counts them. Two or more ZIPs make the method return without
            // choosing a box.
            byte[] resPrimRange4 = new byte[250];
            Int16 resPrimNonZ4Cnt = 0;
            // Five-byte debug line whose last byte is the DPV flag of the slot just filled. It is
            // written with crLF to AddrMem.iAZDebugFw[0] when AddrMem.m_Debug is 1.
            byte[] retLine = new byte[10];
            byte[] crLF = { 0x0D, 0x0A };
            // Smallest numeric addon_low among firm records with a perfect firm weight, 0 while
            // none is found. Firms whose addon equals it get nFirmWeight 110 before scoring.
            Int16 lowestFirmAddon = 0;
            // The static list of alternate nine-digit codes is reset on each call and refilled by
            // the multiple-response collection.
            DataLayout.streetInfo.nAltrNine = 0;
            // Number of street records when the main street pass starts. VerifyDPV is forced there
            // only when it is above 1 or when route records exist.
            int streetNameVarCnt = 0;
            // The six loops of this form only copy each stack entry into streetRecord and pass it
            // to CytaLixCommon.DebugInfo. They change no stack, and streetRecord is overwritten
            // before it is used.
            if (m_RecordStack_2.FirmCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.FirmCount)
                {
                    m_RecordStack_2.Firm[i].CopyTo(ref streetRecord);
                    CytaLixCommon.DebugInfo(streetRecord);
                    i++;
                }
            }

            if (m_RecordStack_2.HighriseCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.HighriseCount)
                {
                    m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);
                    CytaLixCommon.DebugInfo(streetRecord);
                    i++;
                }
            }
            if (m_RecordStack_2.HightDfltCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.HightDfltCount)
                {
                    m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                    CytaLixCommon.DebugInfo(streetRecord);
                    i++;
                }
            }

            // First street pass, run only with two or more streets. It drops a street whose pre-
            // or post-direction weight is 9 when a Remove_Rec entry has the same finance number
            // and street name and a direction weight from 10 to 74. It also sets mixRecord and
            // lists streets whose nLastLineWeight is 21 for removal afterwards.
            if (m_RecordStack_2.StreetCount > 1)
            {
                i = 0;
                j = 0;
                while (i < m_RecordStack_2.StreetCount)
                {
                    m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                    // An alias street makes DPV confirmation required. That flag forces VerifyDPV
                    // for every later record in the firm, highrise, highrise default and street
                    // passes, not just for this one.
                    if (streetRecord.aliasRecordFound == 1)
                        CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired = true;
                    
                    bool removedStreet = false;
                    if ((streetRecord.nPostDirWeight == 9 || streetRecord.nPreDirWeight == 9) && AddrMem.rmID > 0)
                    {
                        int rmIdx = 0;
                        while (rmIdx < AddrMem.rmID)
                        {
                            // Finance number is compared over 6 bytes and street name over 28.
                            // Only the Remove_Rec direction weight must fall in 10..74, while the
                            // street's own weight must be 9.
                            if (CytaLixCommon.CompareBytes(streetRecord.finance, 0, AddrMem.Remove_Rec[rmIdx].FinanceNumber, 0, 6) == 0 &&
                               CytaLixCommon.CompareBytes(streetRecord.str_name, 0, AddrMem.Remove_Rec[rmIdx].str_name, 0, 28) == 0 &&
                               ((AddrMem.Remove_Rec[rmIdx].nPostDirWeigh >= 10 && AddrMem.Remove_Rec[rmIdx].nPostDirWeigh < 75) ||
                               (AddrMem.Remove_Rec[rmIdx].nPreDirWeigh >= 10 && AddrMem.Remove_Rec[rmIdx].nPreDirWeigh < 75)))
                            {
                                // streetRecord still holds the removed entry, so Removemdinfo gets
                                // the right record. i is decremented here and incremented at the
                                // removedStreet check, so the same position, where the next record
                                // sits after RemoveAt, is examined again.
                                m_RecordStack_2.RemoveAt((Int16)i, m_RecordStack_2.StreetCount, 'S');
                                Removemdinfo(streetRecord);
                                sumOfRecords--;
                                removedStreet = true;
                                i--;
                                break;
                            }
                            else
                            {
                                rmIdx++;
                                continue;
                            }
                        }
                    }
                    if (removedStreet)
                    {
                        i++;
                        continue;
                    }
                    // indicatorRecord is still in its cleared state here. mixRecord is therefore
                    // set as soon as any street has a pre-direction, post-direction, suffix or
                    // unit weight that differs from the cleared values. A set mixRecord turns off
                    // both perfect-weight prune passes below.
                    if (((streetRecord.nPreDirWeight != indicatorRecord.nPreDirWeight) ||
                         (streetRecord.nPostDirWeight != indicatorRecord.nPostDirWeight)) ||
                         (streetRecord.nSuffixWeight != indicatorRecord.nSuffixWeight)     ||
                         (streetRecord.nUnitWeigh != indicatorRecord.nUnitWeigh))
                        CAccuParser.m_rAccuAddrRecord.mixRecord = true;

                    // Positions are stored 1-based so that 0 can mean an empty entry. Example:
                    // with streets at 0..4 and the ones at 1 and 3 weighted 21, the list is {2,
                    // 4}.
                    if (streetRecord.nLastLineWeight == 21)
                        resPrimRange[j++] = Convert.ToByte(i + 1);

                    i++;
                }

                // Removes the listed streets one at a time. Each removal shifts later entries
                // down, so every later stored position is decremented. Example: {2, 4} removes
                // index 1 and the list becomes {2, 3}; the next step removes index 2, which is the
                // former fourth street.
                if (j > 0)
                {
                    i = 0;
                    while (i < j)
                    {
                        if (resPrimRange[i] != 0)
                        {
                            m_RecordStack_2.Street[resPrimRange[i] - 1].CopyTo(ref streetRecord);
                            m_RecordStack_2.RemoveAt((Int16)(resPrimRange[i] - 1), m_RecordStack_2.StreetCount, 'S');
                            Removemdinfo(streetRecord);
                            sumOfRecords--;

                            for (Int16 shiftIdx = (Int16)(i + 1); shiftIdx < j; shiftIdx++)
                            {
                                if (resPrimRange[shiftIdx] != 0)
                                    resPrimRange[shiftIdx] = Convert.ToByte(resPrimRange[shiftIdx] - 1);
                            }
                        }
                        i++;
                    }
                    i = 0;
                    j = 0;
                    // Cleared so the later passes that use this buffer and its first-byte markers
                    // start from zero.
                    Array.Clear(resPrimRange, 0, resPrimRange.Length);
                }
            }

            if (m_RecordStack_2.RouteCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.RouteCount)
                {
                    m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                    CytaLixCommon.DebugInfo(streetRecord);
                    i++;
                }
            }

            if (m_RecordStack_2.POBoxCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.POBoxCount)
                {
                    m_RecordStack_2.POBox[i].CopyTo(ref streetRecord);
                    CytaLixCommon.DebugInfo(streetRecord);
                    i++;
                }
            }

            if (m_RecordStack_2.GenDelCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.GenDelCount)
                {
                    m_RecordStack_2.GenDel[i].CopyTo(ref streetRecord);
                    CytaLixCommon.DebugInfo(streetRecord);
                    i++;
                }
            }

            // Reset on every call and set only when the city/state parse counted unique ZIP input
            // and sLLMId is 3. The multiple-response branch reads it to take the first non-unique
            // confirmed record at once.
            CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4 = false;
            if ((AccuCityStateParse.AccuCityStateParse.inUnZpCount > 0) && (inputData.sLLMId == 3))
            {
                ignoreSecondary = 0x01;
                CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4 = true;
            }

            // Perfect-weight prune of highrise defaults, skipped for Puerto Rico or mixed records.
            // Phase one lists records with nAddrWeight at least Weight1_Perfect and a perfect last
            // line; the first listing overwrites the 0xFF marker. After the last record, if the
            // marker changed, i becomes -1 and the marker 0xFE, restarting the loop in phase two,
            // which removes every imperfect record. If no record was perfect, nothing is removed.
            if ((m_RecordStack_2.HightDfltCount > 1) && (CAccuParser.PuertoRico != true) &&
                    (CAccuParser.m_rAccuAddrRecord.mixRecord == false))
            {
                i = 0;
                j = 0;
                // Example: records A (perfect), B and C (perfect). Phase one stores 0 and 2 and
                // the marker is no longer 0xFF, so phase two removes B, leaving A and C.
                resPrimRange[0] = 0xFF;
                while (i < m_RecordStack_2.HightDfltCount)
                {
                    m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                    if (resPrimRange[0] != 0xFE)
                    {
                        if ((streetRecord.nAddrWeight >= Weight1_Perfect) && (streetRecord.nLastLineWeight == Weight1_Perfect))
                            resPrimRange[j++] = Convert.ToByte(i);

                        if ((i + 1 >= m_RecordStack_2.HightDfltCount) && (resPrimRange[0] != 0xFF))
                        {
                            i = -1;
                            resPrimRange[0] = 0xFE;
                        }
                    }
                    else
                    {
                        // Removemdinfo is called before RemoveAt while streetRecord still holds
                        // this record. i-- keeps the loop at the position the next record moves
                        // into.
                        if ((streetRecord.nLastLineWeight != Weight1_Perfect) || (streetRecord.nAddrWeight < Weight1_Perfect))
                        {
                            Removemdinfo(streetRecord);
                            m_RecordStack_2.RemoveAt((Int16)i, m_RecordStack_2.HightDfltCount, 'D');
                            i--;
                            sumOfRecords--;
                        }
                    }
                    i++;
                }
            }

            // Same two-phase prune for streets. With several unmixed streets, imperfect streets
            // are dropped whenever at least one perfect street exists.
            if ((m_RecordStack_2.StreetCount > 1) &&
                (CAccuParser.PuertoRico != true) &&
                (CAccuParser.m_rAccuAddrRecord.mixRecord == false))
            {
                i = 0;
                j = 0;
                resPrimRange[0] = 0xFF;
                while (i < m_RecordStack_2.StreetCount)
                {
                    m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                    if (resPrimRange[0] != 0xFE)
                    {
                        if ((streetRecord.nAddrWeight >= Weight1_Perfect) && (streetRecord.nLastLineWeight == Weight1_Perfect))
                            resPrimRange[j++] = Convert.ToByte(i);

                        if ((i + 1 >= m_RecordStack_2.StreetCount) && (resPrimRange[0] != 0xFF))
                        {
                            i = -1;
                            resPrimRange[0] = 0xFE;
                        }
                    }
                    else
                    {
                        if ((streetRecord.nLastLineWeight != Weight1_Perfect) || (streetRecord.nAddrWeight < Weight1_Perfect))
                        {
                            Removemdinfo(streetRecord);
                            m_RecordStack_2.RemoveAt((Int16)i, m_RecordStack_2.StreetCount, 'S');
                            i--;
                            sumOfRecords--;
                        }
                    }
                    i++;
                }
            }

            // For Puerto Rico the firm stack is passed to ReCalcLVDistance before scoring. The
            // highrise, default and street passes do the same with their own stack letter.
            if ((CAccuParser.PuertoRico == true) && (m_RecordStack_2.FirmCount > 0))
            {
                ReCalcLVDistance('F');
            }
            // Finds the lowest addon among perfect-weight firms whose addon_low does not start
            // with 0x4E or a space. The four bytes are parsed with Int16.Parse, which throws
            // FormatException if they are not digits. Example: addons 0123 and 0045 give 45. A
            // parsed value of 0 leaves the marker at 0, so the next qualifying firm replaces it.
            if (CAccuParser.m_rAccuAddrRecord.firmAddressCnt > 1)
            {
                i = 0;
                while (i < m_RecordStack_2.FirmCount)
                {
                    m_RecordStack_2.Firm[i].CopyTo(ref streetRecord);
                    if (streetRecord.addon_low[0] != 0x4E && streetRecord.addon_low[0] != 0x20
                        && streetRecord.nFirmWeight == Weight1_Perfect)
                    {
                        if (lowestFirmAddon == 0)
                        {
                            lowestFirmAddon = Int16.Parse(System.Text.Encoding.ASCII.GetString(streetRecord.addon_low, 0, 4));
                        }
                        else if (Int16.Parse(System.Text.Encoding.ASCII.GetString(streetRecord.addon_low, 0, 4)) <
                                                lowestFirmAddon)
                            lowestFirmAddon = Int16.Parse(System.Text.Encoding.ASCII.GetString(streetRecord.addon_low, 0, 4));
                    }
                    i++;
                }
            }

            // Firm scoring pass. Each firm is copied into tempRecord, gets its md index, and has
            // nFirmWeight raised to 110 if its addon is the lowest one found above. 'A' records
            // with a non-blank addon go through alternate resolution. The rest get a slot unless
            // the final else excludes them.
            if (m_RecordStack_2.FirmCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.FirmCount)
                {
                    m_RecordStack_2.Firm[i].CopyTo(ref streetRecord);
                    streetRecord.CopyTo(ref tempRecord);
                    mdRecordIndex = Getmdinfo(streetRecord, inputData);
                    streetRecord.mdIndex = mdRecordIndex;

                    if (CAccuParser.m_rAccuAddrRecord.firmAddressCnt > 1)
                    {
                        if (streetRecord.addon_low[0] != 0x4E && streetRecord.addon_low[0] != 0x20
                            && lowestFirmAddon != 0)
                        {
                            if (Int16.Parse(System.Text.Encoding.ASCII.GetString(streetRecord.addon_low, 0, 4)) == lowestFirmAddon)
                                streetRecord.nFirmWeight = 110;
                        }
                    }
                    // For an 'A' record, a street-name mismatch skips the firm without a slot. A
                    // match calls AlternateAddress, which edits streetRecord by ref.
                    if ((streetRecord.base_alt_code[0] == 0x41) && streetRecord.addon_low[0] != 0x20)
                    {
                        if (CompareStreetName(streetRecord.str_name, streetRecord) == true)
                        {                            
                            alternacdresolved = AccuAlternateAddress.AlternateAddress(ref streetRecord, inDataInfo);
                            if (alternacdresolved == true)
                            {
                                // With a unit in the parsed input, the alternate is returned only
                                // when its unit weight is perfect; without a unit it is returned
                                // at once. Either way the suite return code and status are blanked
                                // and AlternateRecordFound is set. A resolved alternate with an
                                // imperfect unit weight falls through to scoring as
                                // AlternateAddress left it.
                                if ((CAccuParser.m_rAccuAddrRecord.punit[0] != ' ') && (CAccuParser.m_rAccuAddrRecord.punit[0] != 0))
                                {
                                    if (streetRecord.nUnitWeigh == Weight1_Perfect)
                                    {
                                        streetRecord.suite_returnCode[0] = 0x20;
                                        streetRecord.suite_returnCode[1] = 0x20;
                                        streetRecord.suite_status[0] = 0x20;
                                        CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                        return streetRecord;
                                    }
                                }
                                else
                                {
                                    streetRecord.suite_returnCode[0] = 0x20;
                                    streetRecord.suite_returnCode[1] = 0x20;
                                    streetRecord.suite_status[0] = 0x20;
                                    CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                    return streetRecord;
                                }
                            }
                            else
                            {
                                // Failed resolution restores the snapshot. The snapshot was taken
                                // before the 110 firm weight was applied, so the lowest-addon
                                // boost is applied again.
                                tempRecord.CopyTo(ref streetRecord);
                                if (CAccuParser.m_rAccuAddrRecord.firmAddressCnt > 1)
                                {
                                    if (streetRecord.addon_low[0] != 0x4E && streetRecord.addon_low[0] != 0x20 && lowestFirmAddon != 0)
                                    {
                                        if (Int16.Parse(System.Text.Encoding.ASCII.GetString(streetRecord.addon_low, 0, 4)) == lowestFirmAddon)
                                            streetRecord.nFirmWeight = 110;
                                    }
                                }
                            }
                        }
                        else
                        {
                            i++;
                            continue;
                        }
                    }
                    // DPV is checked only when secondary data is ignored, for Puerto Rico, for
                    // alias records, or when confirmation is required. The slot records flag 0x59
                    // when VerifyDPV (mode 0) succeeds and 0x4E otherwise. The slot's index is the
                    // position in the firm stack, which the lookup after MatchingRule uses with
                    // tag 0x46.
                    if ((ignoreSecondary == 1) || (CAccuParser.PuertoRico == true) || (streetRecord.aliasRecordFound == 1) || (CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired == true))
                    {
                        if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                        {
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x46, 0x59, 0, mdRecordIndex);
                        }
                        else
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x46, 0x4e, 0, mdRecordIndex);
                    }
                    else
                    {
                        // Without a DPV check, a firm gets a slot only if it is not an 'A' record
                        // and its addon is not blank, or if it is the only candidate overall.
                        // Other firms are left out of matching without decrementing sumOfRecords.
                        if (((streetRecord.base_alt_code[0] != 0x41) && (streetRecord.addon_low[0] != 0x20)) ||
                            (sumOfRecords == 1))
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x46, 0x4e, 0, mdRecordIndex);
                    }

                    i++;
                }
            }

            if ((CAccuParser.PuertoRico == true) && (m_RecordStack_2.HighriseCount > 0))
            {
                ReCalcLVDistance('H');
            }

            // Highrise scoring pass. Alternate resolution is tried only when sec_range_match is
            // not 3.0, the street name matches, alternates are not switched off and no suite data
            // was found. Every highrise that is not skipped gets a slot tagged 0x48, with DPV
            // checked under the same four conditions as firms.
            if (m_RecordStack_2.HighriseCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.HighriseCount)
                {
                    m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);

                    mdRecordIndex = Getmdinfo(streetRecord, inputData);
                    streetRecord.mdIndex = mdRecordIndex;
                    if ((streetRecord.base_alt_code[0] == 0x41) && (streetRecord.addon_low[0] != 0x20) &&
                        (streetRecord.sec_range_match != 3.0))
                    {
                        if ((CompareStreetName(streetRecord.str_name, streetRecord) == true) &&
                            (CAccuParser.m_rAccuAddrRecord.AlternateRecordOff == 0) &&
                            (CAccuParser.m_rAccuAddrRecord.suite_data_found == 0))
                        {
                            alternacdresolved = AccuAlternateAddress.AlternateAddress(ref streetRecord, inDataInfo);
                            if (alternacdresolved == true)
                            {
                                if ((CAccuParser.m_rAccuAddrRecord.punit[0] != ' ') && (CAccuParser.m_rAccuAddrRecord.punit[0] != 0))
                                {
                                    // Looks for any highrise with a perfect unit weight, using
                                    // indicatorRecord as scratch; j ends at that position or at
                                    // HighriseCount. indicatorRecord is left holding a highrise
                                    // record, which the highrise default pass later reads through
                                    // its addon_high test.
                                    j = 0;
                                    while (j < m_RecordStack_2.HighriseCount)
                                    {
                                        m_RecordStack_2.Highrise[j].CopyTo(ref indicatorRecord);
                                        if (indicatorRecord.nUnitWeigh >= Weight1_Perfect)
                                            break;
                                        j++;
                                    }

                                    // The alternate is returned when its own unit weight is
                                    // perfect, or when no highrise has a perfect unit weight.
                                    // Otherwise the stack entry is reloaded and scored normally.
                                    if (((streetRecord.nUnitWeigh == Weight1_Perfect) || (j == m_RecordStack_2.HighriseCount)) &&
                                        (streetRecord.sec_range_match != 3.0))
                                    {
                                        streetRecord.suite_returnCode[0] = 0x20;
                                        streetRecord.suite_returnCode[1] = 0x20;
                                        streetRecord.suite_status[0] = 0x20;
                                        CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                        return streetRecord;
                                    }
                                    m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);
                                }
                                else
                                {
                                    streetRecord.suite_returnCode[0] = 0x20;
                                    streetRecord.suite_returnCode[1] = 0x20;
                                    streetRecord.suite_status[0] = 0x20;
                                    CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                    return streetRecord;
                                }
                            }
                            else
                            {
                                m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);
                            }
                        }
                        else if (CAccuParser.m_rAccuAddrRecord.suite_data_found == 0)
                        {
                            // Reached when the alternate was not attempted and no suite data was
                            // found, so the record is skipped without a slot. With suite data
                            // found, the record is scored unchanged.
                            i++;
                            continue;
                        }
                    }

                    if ((ignoreSecondary == 1) || (CAccuParser.PuertoRico == true) || (streetRecord.aliasRecordFound == 1) || (CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired == true))
                    {
                        if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                        {
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x48, 0x59, 0, mdRecordIndex);
                        }
                        else
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x48, 0x4e, 0, mdRecordIndex);
                    }
                    else
                        tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x48, 0x4e, 0, mdRecordIndex);


                    i++;
                }
            }

          if ((CAccuParser.PuertoRico == true) && (m_RecordStack_2.HightDfltCount > 0))
            {
                ReCalcLVDistance('D');
            }

          // Highrise default scoring pass; alternates are tried here only when there are no street
          // or highrise records. A resolved alternate is returned at once when it is the only
          // default. With several defaults, the first alternate is kept in indicatorRecord and the
          // unmodified record is restored from tempRecord and scored. indicatorRecord is returned
          // after the loop.
          if (m_RecordStack_2.HightDfltCount >= 1)
            {
                i = 0;
                while (i < m_RecordStack_2.HightDfltCount)
                {
                    m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);

                    mdRecordIndex = Getmdinfo(streetRecord, inputData);
                    streetRecord.mdIndex = mdRecordIndex;
                    // Snapshot taken after mdIndex is set, so restoring from tempRecord keeps the
                    // md index. The highrise and street passes reload from the stack instead.
                    streetRecord.CopyTo(ref tempRecord);

                    if ((streetRecord.base_alt_code[0] == 0x41) && (streetRecord.addon_low[0] != 0x20) &&
                        (m_RecordStack_2.StreetCount == 0) && (m_RecordStack_2.HighriseCount == 0))
                    {
                        // Because && binds tighter than ||, the alternate is tried in two cases.
                        // One is a name match with no second stored alternate and nComponentMatch
                        // 0. The other is Puerto Rico input where this is the only default, with
                        // nComponentMatch 0, nAddrWeight from 80 to Weight1_Perfect, no second
                        // stored alternate, alternates on and no suite data.
                        if ((CompareStreetName(streetRecord.str_name, streetRecord) == true) && 
                            (altrstrchg == false) && (streetRecord.nComponentMatch == 0)
                            || ((m_RecordStack_2.HightDfltCount == 1) && (streetRecord.nComponentMatch == 0)
                            && (streetRecord.nAddrWeight >= 80) && (streetRecord.nAddrWeight <= Weight1_Perfect)
                                && (altrstrchg == false) && (CAccuParser.m_rAccuAddrRecord.AlternateRecordOff == 0) && 
                                (CAccuParser.m_rAccuAddrRecord.suite_data_found == 0) && CAccuParser.PuertoRico))
                        {
                            alternacdresolved = AccuAlternateAddress.AlternateAddress(ref streetRecord, inDataInfo);
                            if (alternacdresolved == true)
                            {
                                if ((CAccuParser.m_rAccuAddrRecord.punit[0] != ' ') && (CAccuParser.m_rAccuAddrRecord.punit[0] != 0))
                                {
                                    // A '#' as the first unit character is accepted the same as a
                                    // perfect unit weight.
                                    if ((streetRecord.nUnitWeigh == Weight1_Perfect) || (CAccuParser.m_rAccuAddrRecord.punit[0] == '#'))
                                    {
                                        streetRecord.suite_returnCode[0] = 0x20;
                                        streetRecord.suite_returnCode[1] = 0x20;
                                        streetRecord.suite_status[0] = 0x20;
                                        if (m_RecordStack_2.HightDfltCount == 1)
                                        {
                                            CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                            return streetRecord;
                                        }
                                        // A blank indicatorRecord.addon_high (0 or space) means
                                        // nothing is stored yet. The alternate then goes into
                                        // indicatorRecord and streetRecord reverts to the snapshot
                                        // for scoring; a store made while altrname is true sets
                                        // altrstrchg. If something is stored and this alternate
                                        // differs in addon_low (4 bytes) or street name (28
                                        // bytes), the snapshot is restored and altrname is
                                        // cleared. A matching alternate stays in streetRecord and
                                        // is scored.
                                        if ((indicatorRecord.addon_high[0] == 0) || (indicatorRecord.addon_high[0] == 0x20))
                                        {
                                            streetRecord.CopyTo(ref indicatorRecord);
                                            tempRecord.CopyTo(ref streetRecord);
                                            if (altrname)
                                                altrstrchg = true;
                                            altrname = true;
                                        }
                                        else if (((indicatorRecord.addon_high[0] != 0) && (indicatorRecord.addon_high[0] != 0x20))
                                                 &&
                                             (CytaLixCommon.CompareBytes(streetRecord.addon_low, 0, indicatorRecord.addon_low, 0, 4) != 0 ||
                                              CytaLixCommon.CompareBytes(streetRecord.str_name, 0, indicatorRecord.str_name, 0, 28) != 0))
                                        {
                                            tempRecord.CopyTo(ref streetRecord);
                                            altrname = false;
                                        }
                                    }
                                    else
                                    {
                                        // Imperfect unit weight: Puerto Rico input restores the
                                        // snapshot, and other input reloads the stack entry.
                                        if (CAccuParser.PuertoRico)
                                            tempRecord.CopyTo(ref streetRecord);
                                        else    
                                            m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                                    }
                                }
                                else if ((streetRecord.sec_range_match != 0) || ((i + 1 >= m_RecordStack_2.HightDfltCount) ||
                                    (i + 1 < m_RecordStack_2.HightDfltCount && m_RecordStack_2.HightDflt[i + 1].base_alt_code[0] == 0x20)))
                                {
                                    // Without a parsed unit, the alternate is kept only when
                                    // sec_range_match is non-zero, this is the last default, or
                                    // the next default's base_alt_code is a space. The same
                                    // store-or-return steps as above then run; otherwise the stack
                                    // entry is reloaded.
                                    streetRecord.suite_returnCode[0] = 0x20;
                                    streetRecord.suite_returnCode[1] = 0x20;
                                    streetRecord.suite_status[0] = 0x20;
                                    if (m_RecordStack_2.HightDfltCount == 1)
                                    {
                                        CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                        return streetRecord;
                                    }
                                    if ((indicatorRecord.addon_high[0] == 0) || (indicatorRecord.addon_high[0] == 0x20))
                                    {
                                        streetRecord.CopyTo(ref indicatorRecord);
                                        tempRecord.CopyTo(ref streetRecord);
                                        if (altrname)
                                            altrstrchg = true;
                                        altrname = true;
                                    }
                                    else if (((indicatorRecord.addon_high[0] != 0) && (indicatorRecord.addon_high[0] != 0x20))
                                             &&
                                        (CytaLixCommon.CompareBytes(streetRecord.addon_low, 0, indicatorRecord.addon_low, 0, 4) != 0 ||
                                        CytaLixCommon.CompareBytes(streetRecord.str_name, 0, indicatorRecord.str_name, 0, 28) != 0))
                                    {
                                        tempRecord.CopyTo(ref streetRecord);
                                        altrname = false;
                                    }
                                }
                                else
                                    m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                            }
                            else
                            {
                                m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                            }
                        }
                        else
                        {
                            // Records that do not qualify for an alternate attempt are skipped
                            // without a slot.
                            i++;
                            continue;
                        }
                    }
                    else if (m_RecordStack_2.StreetCount != 0)
                    {

                        // When streets exist, a default is skipped if CytaLixCommon.CompareZeros
                        // over its ten prim_low bytes returns 0.
                        if (CytaLixCommon.CompareZeros(streetRecord.prim_low, 0, 10) == 0)
                        {
                            i++;
                            continue;
                        }
                    }
                    // When PO box records are present, no default reaching this point gets a slot,
                    // and each one reduces sumOfRecords by one.
                    if (m_RecordStack_2.POBoxCount > 0)
                    {
                        i++;
                        sumOfRecords--;
                        continue;
                    }

                    if ((ignoreSecondary == 1) || (CAccuParser.PuertoRico == true) || (streetRecord.aliasRecordFound == 1)|| (CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired == true))
                    {
                        if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                        {
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x44, 0x59, 0, mdRecordIndex);
                        }
                        else
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x44, 0x4e, 0, mdRecordIndex);
                    }
                    else
                        tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x44, 0x4e, 0, mdRecordIndex);

                    i++;
                }

                // Returns the stored alternate instead of any scored record; MatchingRule is not
                // called on this path.
                if (altrname == true)
                {
                    CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                    return indicatorRecord;
                }
            }

            // Street scoring pass. For a military ZIP at most one street gets a slot. Otherwise
            // every street that is not skipped gets one, tagged 0x53.
            if (m_RecordStack_2.StreetCount >= 1)
            {
                if (inDataInfo.custMilitaryZP == 1)
                {
                    // Scans from the last street to the first and keeps only the first one
                    // VerifyDPV confirms, giving it fifth Set argument 0x4 and flag 0x59; if none
                    // is confirmed, no street gets a slot. recordFound set here makes the
                    // single-response branch copy the md index back from the matching slot.
                    i = m_RecordStack_2.StreetCount - 1;
                    while (i >= 0)
                    {
                        m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                        CytaLixCommon.DebugInfo(streetRecord);
                        if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                        {
                            // mdRecordIndex is computed for the confirmed street before its slot
                            // is filled.
                            mdRecordIndex = Getmdinfo(streetRecord, inputData);
                            streetRecord.mdIndex = mdRecordIndex;
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x53, 0x59, 0x4, mdRecordIndex);
                            recordFound = true;
                            break;
                        }
                        i--;
                    }
                }
                else
                {

                    if (CAccuParser.PuertoRico == true)
                    {
                        ReCalcLVDistance('S');
                    }

                    i = 0;
                    // Taken before the loop, so skips inside it do not change the count the DPV
                    // test uses.
                    streetNameVarCnt = m_RecordStack_2.StreetCount;
                    while (i < m_RecordStack_2.StreetCount)
                    {
                        bool aliasCheck = false;
                        m_RecordStack_2.Street[i].CopyTo(ref streetRecord);

                        mdRecordIndex = Getmdinfo(streetRecord, inputData);
                        streetRecord.mdIndex = mdRecordIndex;

                        // For alias addresses, a record with rec_type 0x53 is not sent through
                        // alternate resolution.
                        if (CAccuParser.m_rAccuAddrRecord.aliasAddr == true)
                        {
                            if (streetRecord.rec_type[0] == 0x53)
                            {
                                aliasCheck = true;
                            }
                        }

                        // Alternate handling is as in the firm pass, but nComponentMatch must be
                        // 0. A resolved alternate is returned when no unit was parsed or when its
                        // unit weight is perfect; otherwise the stack entry is reloaded. A name
                        // mismatch skips the record.
                        if ((streetRecord.base_alt_code[0] == 0x41) && (streetRecord.addon_low[0] != 0x20) &&
                            (streetRecord.nComponentMatch == 0) && (aliasCheck == false))
                        {
                            if (CompareStreetName(streetRecord.str_name, streetRecord))
                            {
                                alternacdresolved = AccuAlternateAddress.AlternateAddress(ref streetRecord, inDataInfo);

                                if (alternacdresolved == true)
                                {
                                    if ((CAccuParser.m_rAccuAddrRecord.punit[0] != ' ') && (CAccuParser.m_rAccuAddrRecord.punit[0] != 0))
                                    {
                                        if (streetRecord.nUnitWeigh == Weight1_Perfect)
                                        {
                                            streetRecord.suite_returnCode[0] = 0x20;
                                            streetRecord.suite_returnCode[1] = 0x20;
                                            streetRecord.suite_status[0] = 0x20;
                                            CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                            return streetRecord;
                                        }
                                        m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                                    }
                                    else
                                    {
                                        streetRecord.suite_returnCode[0] = 0x20;
                                        streetRecord.suite_returnCode[1] = 0x20;
                                        streetRecord.suite_status[0] = 0x20;
                                        CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                        return streetRecord;
                                    }
                                }
                                else
                                    m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                            }
                            else
                            {
                                i++;
                                continue;
                            }
                        }

                        // Base records (base_alt_code a space) whose primary number is all '0'
                        // digits get no slot, and sumOfRecords is not reduced for them.
                        if (((streetRecord.prim_low[0] == 0x30) && (streetRecord.prim_low[1] == 0x30) &&
                            (streetRecord.prim_low[2] == 0x30) && (streetRecord.prim_low[3] == 0x30) &&
                            (streetRecord.prim_low[4] == 0x30) && (streetRecord.prim_low[5] == 0x30) &&
                            (streetRecord.prim_low[6] == 0x30) && (streetRecord.prim_low[7] == 0x30) &&
                            (streetRecord.prim_low[8] == 0x30) && (streetRecord.prim_low[9] == 0x30)) &&
                            (streetRecord.base_alt_code[0] == 0x20))
                        {
                            i++;
                            continue;
                        }

                        // The ZIP of the record at position 0 is remembered. When an input ZIP
                        // exists and a later street has a different ZIP, multiFinance is set.
                        // Example: streets in ZIPs A, A and B with an input ZIP set it at the
                        // third street.
                        if (i == 0)
                            System.Array.Copy(streetRecord.zip_code, 0, lastZipCodeFinance, 0, 5);
                        else 
                        if ((AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0) && (AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0x20) &&
                                CytaLixCommon.CompareBytes(lastZipCodeFinance, 0, streetRecord.zip_code, 0, 5) != 0)
                            CAccuParser.m_rAccuAddrRecord.multiFinance = 1;

                        CytaLixCommon.DebugInfo(streetRecord);

                        // As in the default pass, when PO box records are present no street gets a
                        // slot, and each one reduces sumOfRecords.
                        if (m_RecordStack_2.POBoxCount > 0)
                        {
                            i++;
                            sumOfRecords--;
                            continue;
                        }

                        // && binds tighter than ||, so DPV is checked in two cases. One is when
                        // one of the four flags is set and the pass started with at least two
                        // streets; the other is whenever route records exist. Example: one street,
                        // no routes and DPVConfirmRequired set still give flag 0x4E without a
                        // VerifyDPV call.
                        if (((ignoreSecondary == 1) || (CAccuParser.PuertoRico == true) ||(streetRecord.aliasRecordFound == 1) || (CAccuParser.m_rAccuAddrRecord.DPVConfirmRequired == true)) && (streetNameVarCnt>1) || m_RecordStack_2.RouteCount>0)
                        {
                            if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                            {
                                // A confirmed street whose component match dropped its
                                // pre-direction or its suffix still gets flag 0x4E.
                                if (streetRecord.nComponentMatch >= 1 && (streetRecord.dropPreDir == 1 || streetRecord.dropSuffix == 1))
                                {
                                    tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x53, 0x4e, 0, mdRecordIndex);
                                }
                                else
                                {
                                    tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x53, 0x59, 0, mdRecordIndex);
                                }
                                // With urbanization input and nUrbWeight -6, the record's
                                // urbanization and carrier route are appended to preStr unless
                                // that urbanization is already listed. The unconfirmed branch
                                // below repeats the same steps.
                                if (AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == 1 ||
                                    AccuCityStateParse.AccuCityStateParse.inUrbanValid == 1)
                                {
                                    if (streetRecord.nUrbWeight == -6)
                                    {
                                        if (preStrCnt > 0)
                                        {
                                            j = 0;
                                            while (j < preStrCnt)
                                            {
                                                if (CytaLixCommon.CompareBytes(streetRecord.urbanization, 0, preStr, j * 32, 28) == 0)
                                                {
                                                    break;
                                                }
                                                j++;
                                            }
                                            // j equals preStrCnt only when the scan found no
                                            // match. The j < 14 test caps the list at 14 entries,
                                            // though the buffer could hold 15.
                                            if ((j >= preStrCnt) && (j < 14))
                                            {
                                                System.Array.Copy(streetRecord.urbanization, 0, preStr, preStrCnt * 32, 28);
                                                System.Array.Copy(streetRecord.carr_rt, 0, preStr, preStrCnt * 32 + 28, 4);
                                                preStrCnt++;
                                            }
                                        }
                                        else if (preStrCnt == 0)
                                        {
                                            System.Array.Copy(streetRecord.urbanization, 0, preStr, preStrCnt * 32, 28);
                                            System.Array.Copy(streetRecord.carr_rt, 0, preStr, preStrCnt * 32 + 28, 4);
                                            preStrCnt++;
                                        }
                                    }

                                }

                            }
                            else
                            {
                                tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x53, 0x4e, 0, mdRecordIndex);
                                if (AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == 1 ||
                                    AccuCityStateParse.AccuCityStateParse.inUrbanValid == 1)
                                {
                                    if (streetRecord.nUrbWeight == -6)
                                    {
                                        if (preStrCnt > 0)
                                        {
                                            j = 0;
                                            while (j < preStrCnt)
                                            {
                                                if (CytaLixCommon.CompareBytes(streetRecord.urbanization, 0, preStr, j * 32, 28) == 0)
                                                {
                                                    break;
                                                }
                                                j++;
                                            }
                                            if ((j >= preStrCnt) && (j < 14))
                                            {
                                                System.Array.Copy(streetRecord.urbanization, 0, preStr, preStrCnt * 32, 28);
                                                System.Array.Copy(streetRecord.carr_rt, 0, preStr, preStrCnt * 32 + 28, 4);
                                                preStrCnt++;
                                            }
                                        }
                                        else if (preStrCnt == 0)
                                        {
                                            System.Array.Copy(streetRecord.urbanization, 0, preStr, preStrCnt * 32, 28);
                                            System.Array.Copy(streetRecord.carr_rt, 0, preStr, preStrCnt * 32 + 28, 4);
                                            preStrCnt++;
                                        }
                                    }

                                }
                            }
                            // Debug output; the last byte is the DPV flag just written to slot w -
                            // 1.
                            if (AddrMem.m_Debug == 1)
                            {
                                retLine[0] = 0x44;
                                retLine[1] = 0x50;
                                retLine[2] = 0x56;
                                retLine[3] = 0x3A;
                                retLine[4] = tpWeights[w - 1].DPV;
                                AddrMem.iAZDebugFw[0].Write(retLine, 0, 5);
                                AddrMem.iAZDebugFw[0].Write(crLF, 0, 2);
                            }
                        }
                        else
                        {
                            // No DPV check was made, so this slot carries flag 0x4E.
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x53, 0x4e, 0, mdRecordIndex);
                        }
                        i++;
                    }
                }
            }

            // Route handling. With several routes and sLLMId 3, a two-phase prune like the one for
            // streets removes routes whose primary number is all '0' digits. This happens only
            // when at least one route has a non-zero primary.
            if (m_RecordStack_2.RouteCount >= 1)
            {
                if (m_RecordStack_2.RouteCount > 1 && 3 == AddrMem.recData.sLLMId)
                {
                    i = 0;
                    j = 0;
                    resPrimRange[0] = 0xFF;
                    while (i < m_RecordStack_2.RouteCount)
                    {
                        m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                        if (resPrimRange[0] != 0xFE)
                        {
                            // A route with a non-zero primary is listed, while a zero primary only
                            // sets byte 49 to 0x31. The first listing replaces the 0xFF marker,
                            // and that change starts phase two after the last route.
                            if ((streetRecord.prim_low[0] != '0') || (streetRecord.prim_low[1] != '0') ||
                                (streetRecord.prim_low[2] != '0') || (streetRecord.prim_low[3] != '0') ||
                                (streetRecord.prim_low[4] != '0') || (streetRecord.prim_low[5] != '0') ||
                                (streetRecord.prim_low[6] != '0') || (streetRecord.prim_low[7] != '0') ||
                                (streetRecord.prim_low[8] != '0') || (streetRecord.prim_low[9] != '0'))
                                resPrimRange[j++] = Convert.ToByte(i);
                            else
                                resPrimRange[49] = 0x31;

                            if ((i + 1 >= m_RecordStack_2.RouteCount) && (resPrimRange[0] != 0xFF))
                            {
                                i = -1;
                                resPrimRange[0] = 0xFE;
                            }
                        }
                        else if (((streetRecord.prim_low[0] == 0x30) && (streetRecord.prim_low[1] == 0x30) &&
                            (streetRecord.prim_low[2] == 0x30) && (streetRecord.prim_low[3] == 0x30) &&
                            (streetRecord.prim_low[4] == 0x30) && (streetRecord.prim_low[5] == 0x30) &&
                            (streetRecord.prim_low[6] == 0x30) && (streetRecord.prim_low[7] == 0x30) &&
                            (streetRecord.prim_low[8] == 0x30) && (streetRecord.prim_low[9] == 0x30)))
                        {
                            Removemdinfo(streetRecord);
                            m_RecordStack_2.RemoveAt((Int16)i, m_RecordStack_2.RouteCount, 'R');
                            i--;
                            sumOfRecords--;
                        }
                        i++;
                    }
                }

                // Route scoring. When more than one route remains, base routes with an all-zero
                // primary are skipped. Every scored route is checked with VerifyDPV and tagged
                // 0x52.
                i = 0;
                while (i < m_RecordStack_2.RouteCount)
                {
                    m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                    mdRecordIndex = Getmdinfo(streetRecord, inputData);
                    streetRecord.mdIndex = mdRecordIndex;

                    if (((streetRecord.prim_low[0] == 0x30) && (streetRecord.prim_low[1] == 0x30) &&
                        (streetRecord.prim_low[2] == 0x30) && (streetRecord.prim_low[3] == 0x30) &&
                        (streetRecord.prim_low[4] == 0x30) && (streetRecord.prim_low[5] == 0x30) &&
                        (streetRecord.prim_low[6] == 0x30) && (streetRecord.prim_low[7] == 0x30) &&
                        (streetRecord.prim_low[8] == 0x30) && (streetRecord.prim_low[9] == 0x30)) &&
                        (streetRecord.base_alt_code[0] == 0x20) && (m_RecordStack_2.RouteCount > 1))
                    {
                        i++;
                        continue;
                    }

                    // The inner if/else is the whole body of this if, so a non-'A' route, or an
                    // 'A' route with a blank addon, goes straight to the DPV check. A resolved
                    // alternate is returned without any unit test.
                    if ((streetRecord.base_alt_code[0] == 0x41) && (streetRecord.addon_low[0] != 0x20))
                        if (CompareStreetName(streetRecord.str_name, streetRecord) == true)
                        {
                            alternacdresolved = AccuAlternateAddress.AlternateAddress(ref streetRecord, inDataInfo);

                            if (alternacdresolved == true)
                            {
                                streetRecord.suite_returnCode[0] = 0x20;
                                streetRecord.suite_returnCode[1] = 0x20;
                                streetRecord.suite_status[0] = 0x20;
                                CAccuParser.m_rAccuAddrRecord.AlternateRecordFound = 1;
                                return streetRecord;
                            }
                            else
                                m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                        }
                        else
                        {
                            i++;
                            continue;
                        }
                    if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                    {
                        tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x52, 0x59, 0, mdRecordIndex);
                    }
                    else
                        tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x52, 0x4e, 0, mdRecordIndex);

                    if (AddrMem.m_Debug == 1)
                    {
                        retLine[0] = 0x44;
                        retLine[1] = 0x50;
                        retLine[2] = 0x56;
                        retLine[3] = 0x3A;
                        retLine[4] = tpWeights[w - 1].DPV;
                        AddrMem.iAZDebugFw[0].Write(retLine, 0, 5);
                        AddrMem.iAZDebugFw[0].Write(crLF, 0, 2);
                    }
                    i++;
                }
            }


            // PO box handling. With several boxes and sLLMId 3, zero-primary boxes are pruned as
            // for routes. When no input ZIP was given, the distinct box ZIPs are gathered in the
            // same loop.
            if (m_RecordStack_2.POBoxCount >= 1)
            {
                if (m_RecordStack_2.POBoxCount > 1 && 3 == AddrMem.recData.sLLMId)
                {
                    i = 0;
                    j = 0;
                    resPrimRange[0] = 0xFF;
                    while (i < m_RecordStack_2.POBoxCount)
                    {
                        m_RecordStack_2.POBox[i].CopyTo(ref streetRecord);
                        if (resPrimRange[0] != 0xFE)
                        {
                            if ((streetRecord.prim_low[0] != '0') || (streetRecord.prim_low[1] != '0') ||
                                (streetRecord.prim_low[2] != '0') || (streetRecord.prim_low[3] != '0') ||
                                (streetRecord.prim_low[4] != '0') || (streetRecord.prim_low[5] != '0') ||
                                (streetRecord.prim_low[6] != '0') || (streetRecord.prim_low[7] != '0') ||
                                (streetRecord.prim_low[8] != '0') || (streetRecord.prim_low[9] != '0'))
                                resPrimRange[j++] = Convert.ToByte(i);
                            else
                                resPrimRange[49] = 0x31;

                            if ((i + 1 >= m_RecordStack_2.POBoxCount) && (resPrimRange[0] != 0xFF))
                            {
                                i = -1;
                                resPrimRange[0] = 0xFE;
                            }
                        }
                        else if (((streetRecord.prim_low[0] == 0x30) && (streetRecord.prim_low[1] == 0x30) &&
                            (streetRecord.prim_low[2] == 0x30) && (streetRecord.prim_low[3] == 0x30) &&
                            (streetRecord.prim_low[4] == 0x30) && (streetRecord.prim_low[5] == 0x30) &&
                            (streetRecord.prim_low[6] == 0x30) && (streetRecord.prim_low[7] == 0x30) &&
                            (streetRecord.prim_low[8] == 0x30) && (streetRecord.prim_low[9] == 0x30)))
                        {
                            Removemdinfo(streetRecord);
                            m_RecordStack_2.RemoveAt((Int16)i, m_RecordStack_2.POBoxCount, 'P');
                            i--;
                            sumOfRecords--;
                        }

                        // The ZIP step runs after i is advanced but still reads streetRecord, the
                        // record copied at the top of this iteration, even if it was just removed.
                        // Because phase two restarts the loop, boxes are visited twice, and the
                        // list search catches the repeats.
                        i++;

                        if ((AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0x20) || (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0x00))
                        {
                            // The first ZIP is taken unconditionally. Later ZIPs are added only
                            // for a box with a non-zero primary and a ZIP not yet listed. Example:
                            // boxes with non-zero primaries in ZIPs A, A and B give two entries.
                            if (resPrimNonZ4Cnt == 0)
                            {
                                Array.Copy(streetRecord.zip_code, 0, resPrimRange4, resPrimNonZ4Cnt * 5, 5);
                                resPrimNonZ4Cnt++;
                            }
                            else
                            {
                                Int16 zipIdx = 0;
                                while (zipIdx < resPrimNonZ4Cnt)
                                {
                                    if (CytaLixCommon.CompareBytes(streetRecord.zip_code, 0, resPrimRange4, zipIdx * 5, 5) == 0)
                                    {
                                        break;
                                    }
                                    zipIdx++;
                                }
                                if (!((streetRecord.prim_low[0] == '0') && (streetRecord.prim_low[1] == '0') &&
                                    (streetRecord.prim_low[2] == '0') && (streetRecord.prim_low[3] == '0') &&
                                    (streetRecord.prim_low[4] == '0') && (streetRecord.prim_low[5] == '0') &&
                                    (streetRecord.prim_low[6] == '0') && (streetRecord.prim_low[7] == '0') &&
                                    (streetRecord.prim_low[8] == '0') && (streetRecord.prim_low[9] == '0')) &&
                                    (zipIdx >= resPrimNonZ4Cnt))
                                {
                                    Array.Copy(streetRecord.zip_code, 0, resPrimRange4, resPrimNonZ4Cnt * 5, 5);
                                    resPrimNonZ4Cnt++;
                                }
                            }
                        }
                    }

                    // With two or more distinct ZIPs, the method returns the last box copied
                    // without calling MatchingRule or scoring general delivery records. Carrier
                    // route, DPV data, addon, record type and lacs fields are cleared, and the
                    // first bytes of prim_in and str_name are zeroed.
                    if (resPrimNonZ4Cnt > 1)
                    {
                        Array.Clear(streetRecord.carr_rt, 0, 4);
                        streetRecord.ClearDPV();
                        streetRecord.DPVA1 = '1';
                        streetRecord.addon_low[0] = 0x20;
                        streetRecord.addon_low[1] = 0x20;
                        streetRecord.addon_low[2] = 0x20;
                        streetRecord.addon_low[3] = 0x20;
                        streetRecord.rec_type[0] = 0x20;
                        streetRecord.prim_in[0] = 0;
                        streetRecord.str_name[0] = 0;
                        streetRecord.lacs_indicator = 0x20;
                        streetRecord.lacs_status[0] = 0x20;
                        sumOfRecords = 0;
                        return streetRecord;
                    }
                }

                // PO box scoring. A box whose primary is all '0' digits and whose unique_Zipcode
                // does not start with 0x55 gets no slot. If it is the only box, its carrier route,
                // DPV data and addon are cleared and sumOfRecords becomes 0, so MatchingRule is
                // called with a count of 0.
                i = 0;
                while (i < m_RecordStack_2.POBoxCount)
                {
                    m_RecordStack_2.POBox[i].CopyTo(ref streetRecord);
                    mdRecordIndex = Getmdinfo(streetRecord, inputData);
                    streetRecord.mdIndex = mdRecordIndex;

                    if (((streetRecord.prim_low[0] == 0x30) && (streetRecord.prim_low[1] == 0x30) &&
                        (streetRecord.prim_low[2] == 0x30) && (streetRecord.prim_low[3] == 0x30) &&
                        (streetRecord.prim_low[4] == 0x30) && (streetRecord.prim_low[5] == 0x30) &&
                        (streetRecord.prim_low[6] == 0x30) && (streetRecord.prim_low[7] == 0x30) &&
                        (streetRecord.prim_low[8] == 0x30) && (streetRecord.prim_low[9] == 0x30)) && (streetRecord.unique_Zipcode[0] != 0x55))
                    {
                        i++;
                        if (m_RecordStack_2.POBoxCount == 1)
                        {
                            Array.Clear(streetRecord.carr_rt, 0, 4);
                            streetRecord.ClearDPV();
                            streetRecord.DPVA1 = '1';
                            streetRecord.addon_low[0] = 0x20;
                            streetRecord.addon_low[1] = 0x20;
                            streetRecord.addon_low[2] = 0x20;
                            streetRecord.addon_low[3] = 0x20;
                            sumOfRecords = 0;
                        }
                    }
                    else
                    {
                        // This test holds for every box in this loop, since POBoxCount is positive
                        // here, so each scored box goes through VerifyDPV.
                        if (((3 == AddrMem.recData.sLLMId) || (m_RecordStack_2.POBoxCount > 0)))
                        {
                            if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                            {
                                // Only unique-ZIP boxes (0x55) reach this point with an all-zero
                                // primary, and they keep flag 0x4E even when DPV confirms them.
                                if (((streetRecord.prim_low[0] == 0x30) && (streetRecord.prim_low[1] == 0x30) &&
                                    (streetRecord.prim_low[2] == 0x30) && (streetRecord.prim_low[3] == 0x30) &&
                                    (streetRecord.prim_low[4] == 0x30) && (streetRecord.prim_low[5] == 0x30) &&
                                    (streetRecord.prim_low[6] == 0x30) && (streetRecord.prim_low[7] == 0x30) &&
                                    (streetRecord.prim_low[8] == 0x30) && (streetRecord.prim_low[9] == 0x30)))
                                {
                                    tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x50, 0x4e, 0, mdRecordIndex);
                                }
                                else
                                {
                                    tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x50, 0x59, 0, mdRecordIndex);
                                }
                            }
                            else
                            {
                                tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x50, 0x4e, 0, mdRecordIndex);

                            }
                            if (AddrMem.m_Debug == 1)
                            {
                                retLine[0] = 0x44;
                                retLine[1] = 0x50;
                                retLine[2] = 0x56;
                                retLine[3] = 0x3A;
                                retLine[4] = tpWeights[w - 1].DPV;
                                AddrMem.iAZDebugFw[0].Write(retLine, 0, 5);
                                AddrMem.iAZDebugFw[0].Write(crLF, 0, 2);
                            }
                        }
                        else
                        {
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x50, 0x4e, 0, mdRecordIndex);
                        }
                        i++;
                    }
                }
            }

            // General delivery records are checked by DPV only when ignoreSecondary is 1. This
            // loop skips no record, and each one gets a slot tagged 0x47.
            if (m_RecordStack_2.GenDelCount >= 1)
            {
                for (i = 0; i < m_RecordStack_2.GenDelCount; i++)
                {
                    m_RecordStack_2.GenDel[i].CopyTo(ref streetRecord);
                    mdRecordIndex = Getmdinfo(streetRecord, inputData);
                    streetRecord.mdIndex = mdRecordIndex;

                    if (ignoreSecondary == 1)
                    {
                        if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 0) == true)
                        {
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x47, 0x59, 0, mdRecordIndex);
                        }
                        else
                            tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x47, 0x4e, 0, mdRecordIndex);
                    }
                    else
                        tpWeights[w++].Set(streetRecord, Convert.ToInt16(i), 0x47, 0x4e, 0, mdRecordIndex);
                }
            }
            // MatchingRule gets the filled slots and the current count and returns, through i and
            // md, the stack position and type tag of its choice; it returns false when nothing
            // qualifies. The branch below is picked by multipleResponse and multiAddrNeedsToVerify
            // on the shared record.
            if (Matching.AccuMatchingRule.AccuMatchingRule.MatchingRule(tpWeights, sumOfRecords, ref i, ref md, inDataInfo, matchDataInfo) == true)
            {
                // Multiple-response handling. Every slot marked MultipleResponse, other than 'A'
                // slots, is reloaded from its stack and rechecked with VerifyDPV mode 1. The
                // confirmed slots are collected as (index, type) pairs so that one record can be
                // picked.
                if (CAccuParser.m_rAccuAddrRecord.multipleResponse)
                {
                    bool buildResp;
                    i = 0;
                    w = 0;
                    j = 0;
                    buildResp = false;
                    for (; i < sumOfRecords; i++)
                    {
                        if (tpWeights[i].MultipleResponse && tpWeights[i].altBaseRecord != 0x41)
                        {
                            if (tpWeights[i].type == 0x46)
                            {
                                m_RecordStack_2.Firm[tpWeights[i].index].CopyTo(ref streetRecord);
                                streetRecord.mdIndex = tpWeights[i].mdIndex;
                            }
                            else if (tpWeights[i].type == 0x48)
                            {
                                m_RecordStack_2.Highrise[tpWeights[i].index].CopyTo(ref streetRecord);
                                streetRecord.mdIndex = tpWeights[i].mdIndex;
                            }
                            else if (tpWeights[i].type == 0x44)
                            {
                                m_RecordStack_2.HightDflt[tpWeights[i].index].CopyTo(ref streetRecord);
                                streetRecord.mdIndex = tpWeights[i].mdIndex;
                            }
                            else if (tpWeights[i].type == 0x53)
                            {
                                m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                streetRecord.mdIndex = tpWeights[i].mdIndex;
                            }
                            else if (tpWeights[i].type == 0x52)
                            {
                                m_RecordStack_2.Route[tpWeights[i].index].CopyTo(ref streetRecord);
                                streetRecord.mdIndex = tpWeights[i].mdIndex;
                            }
                            else if (tpWeights[i].type == 0x50)
                            {
                                m_RecordStack_2.POBox[tpWeights[i].index].CopyTo(ref streetRecord);
                                streetRecord.mdIndex = tpWeights[i].mdIndex;
                            }
                            else if (tpWeights[i].type == 0x47)
                            {
                                m_RecordStack_2.GenDel[tpWeights[i].index].CopyTo(ref streetRecord);
                                streetRecord.mdIndex = tpWeights[i].mdIndex;
                            }
                            
                            if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1) == true)
                            {
                                // When the input line came from unique ZIP+4 data, the first
                                // confirmed record without a unique ZIP is taken at once. md is
                                // assigned before i because i must still name the slot while md is
                                // read.
                                if (CAccuParser.m_rAccuAddrRecord.InputAddressLineTakenFromUniqueZPlus4 && (streetRecord.unique_Zipcode[0] != 0x55))
                                {
                                    md = Convert.ToByte(tpWeights[i].type);
                                    i = Convert.ToByte(tpWeights[i].index);
                                    buildResp = true;
                                    break;
                                }

                                // A confirmed record is collected only if its addon_low and
                                // addon_high both differ from those of the last collected record.
                                // The j < 50 test allows at most 25 pairs.
                                if (CytaLixCommon.CompareBytes(streetRecord.addon_low, 0, check2PaddingChar, 0, 4) != 0 &&
                                    CytaLixCommon.CompareBytes(streetRecord.addon_high, 0, check2PaddingChar, 4, 4) != 0)
                                {
                                    if (j < 50)
                                    {
                                        // A record with an all-zero primary is collected only when
                                        // nAddrWeight is above 90, and altrnad1 is then set. Its
                                        // ZIP and addon_low are also added as a nine-byte entry to
                                        // streetInfo.altrNineDigit, up to 54 entries.
                                        if ((streetRecord.prim_low[0] == '0') && (streetRecord.prim_low[1] == '0') &&
                                            (streetRecord.prim_low[2] == '0') && (streetRecord.prim_low[3] == '0') &&
                                            (streetRecord.prim_low[4] == '0') && (streetRecord.prim_low[5] == '0') &&
                                            (streetRecord.prim_low[6] == '0') && (streetRecord.prim_low[7] == '0') &&
                                            (streetRecord.prim_low[8] == '0') && (streetRecord.prim_low[9] == '0'))
                                        {
                                            if (streetRecord.nAddrWeight > 90)
                                            {
                                                resPrimRange[j++] = Convert.ToByte(tpWeights[i].index);
                                                resPrimRange[j++] = Convert.ToByte(tpWeights[i].type);
                                                w++;
                                                if (DataLayout.streetInfo.nAltrNine < 54)
                                                {
                                                    System.Array.Copy(streetRecord.zip_code, 0, DataLayout.streetInfo.altrNineDigit, DataLayout.streetInfo.nAltrNine * 9, 5);
                                                    System.Array.Copy(streetRecord.addon_low, 0, DataLayout.streetInfo.altrNineDigit, DataLayout.streetInfo.nAltrNine * 9 + 5, 4);
                                                    DataLayout.streetInfo.nAltrNine++;
                                                }
                                                altrnad1 = true;
                                            }
                                        }
                                        else
                                        {
                                            resPrimRange[j++] = Convert.ToByte(tpWeights[i].index);
                                            resPrimRange[j++] = Convert.ToByte(tpWeights[i].type);
                                            w++;
                                        }
                                    }
                                    // Two-record case with lowerPlus4, run at the second slot
                                    // before check2PaddingChar is updated. CompareBytesFORLCD
                                    // compares this addon_low with the stored one; a result of 1
                                    // drops the second pair and 2 moves it into the first
                                    // position. w is then set to 1 whatever the result. Positions
                                    // 0-1 hold the first pair and 2-3 the second.
                                    if (CAccuParser.m_rAccuAddrRecord.lowerPlus4 == 1 && (sumOfRecords == 2) && (i == 1) && !CAccuParser.PuertoRico)
                                    {
                                        if (CytaLixCommon.CompareBytesFORLCD(streetRecord.addon_low, 0, check2PaddingChar, 0, 4) == 1)
                                        {
                                            resPrimRange[2] = 0;
                                            resPrimRange[3] = 0;
                                        }
                                        else
                                        if (CytaLixCommon.CompareBytesFORLCD(streetRecord.addon_low, 0, check2PaddingChar, 0, 4) == 2)
                                        {
                                            resPrimRange[0] = resPrimRange[2];
                                            resPrimRange[1] = resPrimRange[3];
                                            resPrimRange[2] = 0;
                                            resPrimRange[3] = 0;

                                        }
                                        w = 1;
                                    }
                                    System.Array.Copy(streetRecord.addon_low, 0, check2PaddingChar, 0, 4);
                                    System.Array.Copy(streetRecord.addon_high, 0, check2PaddingChar, 4, 4);
                                }
                            }
                        }
                    }
                    // Selection among collected pairs, in priority order: exactly one firm (Retcc
                    // 31), else exactly one highrise default (Retcc 32), else the first pair with
                    // a non-zero type when altrnad1 is set (Retcc 31), else the only pair (Retcc
                    // 31), else md 0x00 with Retcc 22. Example: pairs (3, 0x46) and (0, 0x53) give
                    // firmCnt 1, so i = 3 and md = 0x46.
                    if (buildResp == false)
                    {
                        i = 0;
                        while (i < w)
                        {
                            // Pair n has its stack index at byte n * 2 and its type at byte n * 2
                            // + 1.
                            if (resPrimRange[i * 2 + 1] == 0x46)
                                firmCnt++;
                            else if (resPrimRange[i * 2 + 1] == 0x44)
                                defaultCnt++;
                            i++;
                        }
                        if (firmCnt == 1)
                        {
                            j = 0;
                            while (j < w)
                            {
                                if (resPrimRange[j * 2 + 1] == 0x46)
                                {
                                    i = resPrimRange[j * 2];
                                    md = resPrimRange[j * 2 + 1];
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 31;
                                    break;
                                }
                                j++;
                            }
                        }
                        else if (defaultCnt == 1)
                        {
                            j = 0;
                            while (j < w)
                            {
                                if (resPrimRange[j * 2 + 1] == 0x44)
                                {
                                    i = resPrimRange[j * 2];
                                    md = resPrimRange[j * 2 + 1];
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 32;
                                    break;
                                }
                                j++;
                            }
                        }
                        else if (altrnad1)
                        {
                            j = 0;
                            while (j < w)
                            {
                                if (resPrimRange[j * 2 + 1] != 0x00)
                                {
                                    i = resPrimRange[j * 2];
                                    md = resPrimRange[j * 2 + 1];
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 31;
                                    break;
                                }
                                j++;
                            }
                        }
                        else if (w == 1)
                        {
                            i = resPrimRange[0];
                            md = resPrimRange[1];
                            CAccuParser.m_rAccuAddrRecord.Retcc = 31;
                        }
                        else
                        {
                            md = 0x00;
                            CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                        }
                    }
                }

                // Two-address verification. addr1trash holds two (index, type) pairs in elements
                // 0-3; the first is loaded and DPV-checked, then the second. If only the second
                // passes, it stays in streetRecord. If the first passes, the first is reloaded and
                // wins; if neither passes, Retcc becomes 22 and the record is reformatted. The
                // flag and the ten elements of addr1trash are then cleared.
                if (CAccuParser.m_rAccuAddrRecord.multiAddrNeedsToVerify == true)
                {
                    i = CAccuParser.m_rAccuAddrRecord.addr1trash[0];
                    md = (byte)CAccuParser.m_rAccuAddrRecord.addr1trash[1];
                    if (md == 0x46)
                    {
                        m_RecordStack_2.Firm[i].CopyTo(ref streetRecord);
                        // A lone firm with a unique ZIP (0x55) and no customer ZIP gets addon_low
                        // set to the ASCII digits 0001. The same rule is applied each time a firm
                        // is loaded below.
                        if (sumOfRecords == 1)
                        {
                            if ((streetRecord.unique_Zipcode[0] == 0x55) && (AddrMem.inDataInfo.custZipCode == 0))
                            {
                                streetRecord.addon_low[0] = 0x30;
                                streetRecord.addon_low[1] = 0x30;
                                streetRecord.addon_low[2] = 0x30;
                                streetRecord.addon_low[3] = 0x31;
                            }
                        }
                    }
                    else if (md == 0x48)
                        m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);
                    else if (md == 0x44)
                    {
                        m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x53)
                    {
                        m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x52)
                    {
                        m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x50)
                    {
                        m_RecordStack_2.POBox[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x47)
                        m_RecordStack_2.GenDel[i].CopyTo(ref streetRecord);
                    if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1) == true)
                        recordFound = true;
                    else
                        recordFound = false;

                    i = CAccuParser.m_rAccuAddrRecord.addr1trash[2];
                    md = (byte)CAccuParser.m_rAccuAddrRecord.addr1trash[3];

                    if (md == 0x46)
                    {
                        m_RecordStack_2.Firm[i].CopyTo(ref streetRecord);
                        if (sumOfRecords == 1)
                        {
                            if ((streetRecord.unique_Zipcode[0] == 0x55) && (AddrMem.inDataInfo.custZipCode == 0))
                            {
                                streetRecord.addon_low[0] = 0x30;
                                streetRecord.addon_low[1] = 0x30;
                                streetRecord.addon_low[2] = 0x30;
                                streetRecord.addon_low[3] = 0x31;
                            }
                        }
                    }
                    else if (md == 0x48)
                        m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);
                    else if (md == 0x44)
                    {
                        m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x53)
                    {
                        m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x52)
                    {
                        m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x50)
                    {
                        m_RecordStack_2.POBox[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x47)
                        m_RecordStack_2.GenDel[i].CopyTo(ref streetRecord);
                    if (AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1) == true && recordFound == false)
                    {
                        recordFound = true;
                    }
                    else if (recordFound == true)
                    {
                        // Here the first record wins. A highrise default with blank secondary and
                        // unit, or a route with a blank primary, sets Retcc 32. prim_in (up to 10
                        // bytes) and sec_in (up to 8) are then copied to ppnumA and psnumA up to
                        // the first space, whose position becomes the length.
                        i = CAccuParser.m_rAccuAddrRecord.addr1trash[0];
                        md = (byte)CAccuParser.m_rAccuAddrRecord.addr1trash[1];
                        if (md == 0x46)
                        {
                            m_RecordStack_2.Firm[i].CopyTo(ref streetRecord);
                            if (sumOfRecords == 1)
                            {
                                if ((streetRecord.unique_Zipcode[0] == 0x55) && (AddrMem.inDataInfo.custZipCode == 0))
                                {
                                    streetRecord.addon_low[0] = 0x30;
                                    streetRecord.addon_low[1] = 0x30;
                                    streetRecord.addon_low[2] = 0x30;
                                    streetRecord.addon_low[3] = 0x31;
                                }
                            }
                        }
                        else if (md == 0x48)
                            m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);
                        else if (md == 0x44)
                        {
                            m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                            if (((streetRecord.sec_low[0] == ' ') || (streetRecord.sec_low[0] == 0)) &&
                            ((streetRecord.unit[0] == ' ') || (streetRecord.unit[0] == 0)))
                            {
                                CAccuParser.m_rAccuAddrRecord.Retcc = 32;
                            }
                        }
                        else if (md == 0x53)
                        {
                            m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                        }
                        else if (md == 0x52)
                        {
                            m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                            if (streetRecord.prim_low[0] == ' ' || streetRecord.prim_low[0] == 0)
                                CAccuParser.m_rAccuAddrRecord.Retcc = 32;
                        }
                        else if (md == 0x50)
                        {
                            m_RecordStack_2.POBox[i].CopyTo(ref streetRecord);
                        }
                        else if (md == 0x47)
                            m_RecordStack_2.GenDel[i].CopyTo(ref streetRecord);

                        // If no space occurs in the ten bytes, all ten are copied and ppnumAlen is
                        // left unchanged. The sec_in loop below does the same with eight bytes.
                        i = 0;
                        while (i < 10)
                        {
                            if (((char)streetRecord.prim_in[i] != ' '))
                                CAccuParser.m_rAccuAddrRecord.ppnumA[i] = streetRecord.prim_in[i];
                            else
                            {
                                CAccuParser.m_rAccuAddrRecord.ppnumAlen = Convert.ToByte(i);
                                break;
                            }
                            i++;
                        }
                        i = 0;
                        while (i < 8)
                        {
                            if (((char)streetRecord.sec_in[i] != ' '))
                                CAccuParser.m_rAccuAddrRecord.psnumA[i] = streetRecord.sec_in[i];
                            else
                            {
                                CAccuParser.m_rAccuAddrRecord.psnumAlen = Convert.ToByte(i);
                                break;
                            }
                            i++;
                        }
                    }
                    else
                    {
                        CAccuParser.m_rAccuAddrRecord.Retcc = 22;
                        recordFound = false;
                        CassProcess.CassProcess.ReFormatRecord();
                    }
                    CAccuParser.m_rAccuAddrRecord.multiAddrNeedsToVerify = false;
                    Array.Clear(CAccuParser.m_rAccuAddrRecord.addr1trash, 0, 10);
                }
                else
                {
                    // Single-response path: the chosen record is loaded from the stack named by
                    // md. Setting alternatedisplay here sends a not-found result through the
                    // alternate-display checks later.
                    if (!CAccuParser.m_rAccuAddrRecord.multipleResponse)
                        alternatedisplay = true;
                    if (md == 0x46)
                    {
                        m_RecordStack_2.Firm[i].CopyTo(ref streetRecord);
                        if (sumOfRecords == 1)
                        {
                            if ((streetRecord.unique_Zipcode[0] == 0x55) && (AddrMem.inDataInfo.custZipCode == 0))
                            {
                                streetRecord.addon_low[0] = 0x30;
                                streetRecord.addon_low[1] = 0x30;
                                streetRecord.addon_low[2] = 0x30;
                                streetRecord.addon_low[3] = 0x31;
                            }
                        }
                    }
                    else if (md == 0x48)
                        m_RecordStack_2.Highrise[i].CopyTo(ref streetRecord);
                    else if (md == 0x44)
                    {
                        m_RecordStack_2.HightDflt[i].CopyTo(ref streetRecord);
                        // A highrise default with no secondary and no unit sets Retcc 0 when its
                        // primary is all '0' digits, and 32 otherwise.
                        if (((streetRecord.sec_low[0] == ' ') || (streetRecord.sec_low[0] == 0)) &&
                        ((streetRecord.unit[0] == ' ') || (streetRecord.unit[0] == 0)))
                        {
                            if (((streetRecord.prim_low[0] == 0x30) && (streetRecord.prim_low[1] == 0x30) &&
                                (streetRecord.prim_low[2] == 0x30) && (streetRecord.prim_low[3] == 0x30) &&
                                (streetRecord.prim_low[4] == 0x30) && (streetRecord.prim_low[5] == 0x30) &&
                                (streetRecord.prim_low[6] == 0x30) && (streetRecord.prim_low[7] == 0x30) &&
                                (streetRecord.prim_low[8] == 0x30) && (streetRecord.prim_low[9] == 0x30)))
                                CAccuParser.m_rAccuAddrRecord.Retcc = 0;
                            else
                                CAccuParser.m_rAccuAddrRecord.Retcc = 32;
                        }
                    }
                    else if (md == 0x53)
                    {
                        m_RecordStack_2.Street[i].CopyTo(ref streetRecord);
                    }
                    else if (md == 0x52)
                    {
                        m_RecordStack_2.Route[i].CopyTo(ref streetRecord);
                        if (streetRecord.prim_low[0] == ' ' || streetRecord.prim_low[0] == 0)
                            CAccuParser.m_rAccuAddrRecord.Retcc = 32;
                    }
                    else if (md == 0x50)
                    {
                        m_RecordStack_2.POBox[i].CopyTo(ref streetRecord);

                    }
                    else if (md == 0x47)
                        m_RecordStack_2.GenDel[i].CopyTo(ref streetRecord);
                    else if (md == 0x00)
                        recordFound = false;

                    // recordFound can only be true here after the military street path. This
                    // copies that street's md index back from the slot with the same stack index
                    // and type.
                    if (recordFound == true)
                    {
                        for (Int16 slotIdx = 0; slotIdx < tpWeights.Length; slotIdx++)
                        {
                            if (tpWeights[slotIdx].index == i && tpWeights[slotIdx].type == md)
                            {
                                streetRecord.mdIndex = tpWeights[slotIdx].mdIndex;
                                break;
                            }
                        }
                    }
                    // Final DPV check (mode 1), made unless nothing was chosen.
                    // ValidatePuertoRicoAddress can still reject a Puerto Rico street that is not
                    // an alias, which clears its DPV data and carrier route.
                    if (md != 0x00 && AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1) == true)
                    {
                        recordFound = true;
                        if (CAccuParser.PuertoRico && md == 0x53)
                        {
                            if (streetRecord.aliasRecordFound == 0)
                            {
                                if (ValidatePuertoRicoAddress(streetRecord.str_name, tpWeights, i, sumOfRecords, m_RecordStack_2.StreetCount, streetRecord.urbanization) == false)
                                {
                                    recordFound = false;
                                    streetRecord.ClearDPV();
                                    Array.Clear(streetRecord.carr_rt, 0, 4);
                                }
                            }
                        }

                    }
                    else
                    {
                        // On failure with reformat set, the record is reformatted unless mList1 is
                        // 3 and mList2 is 1, in which case the branch only resets i. The primary
                        // and secondary numbers are then copied to ppnumA and psnumA as in the
                        // two-address path.
                        if (CAccuParser.m_rAccuAddrRecord.reformat == true)
                        {
                            if (CAccuParser.m_rAccuAddrRecord.mList1 == 0x03 && CAccuParser.m_rAccuAddrRecord.mList2 == 0x01)
                                i = 0;
                            else
                                CassProcess.CassProcess.ReFormatRecord();

                            i = 0;
                            while (i < 10)
                            {
                                if ((char)streetRecord.prim_in[i] != ' ')
                                    CAccuParser.m_rAccuAddrRecord.ppnumA[i] = streetRecord.prim_in[i];
                                else
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppnumAlen = Convert.ToByte(i);
                                    break;
                                }
                                i++;
                            }
                            i = 0;
                            while (i < 8)
                            {
                                if ((char)streetRecord.sec_in[i] != ' ')
                                    CAccuParser.m_rAccuAddrRecord.psnumA[i] = streetRecord.sec_in[i];
                                else
                                {
                                    CAccuParser.m_rAccuAddrRecord.psnumAlen = Convert.ToByte(i);
                                    break;
                                }
                                i++;
                            }
                        }
                        recordFound = false;
                    }
                }
            }
            else
            {
                // MatchingRule found nothing. Pending two-address state is cleared, and a
                // requested reformat runs once with the reformat flag reset.
                recordFound = false;
                CAccuParser.m_rAccuAddrRecord.multiAddrNeedsToVerify = false;
                Array.Clear(CAccuParser.m_rAccuAddrRecord.addr1trash, 0, 10);
                if (CAccuParser.m_rAccuAddrRecord.reformat == true)
                {
                    CassProcess.CassProcess.ReFormatRecord();
                    CAccuParser.m_rAccuAddrRecord.reformat = false;
                }
            }
            // A found record other than general delivery (rec_type 0x47), outside military input,
            // whose primary is all '0' digits, is turned into not-found. DPV data is cleared,
            // DPVA1 becomes '1' and the addon is blanked; the carrier route is cleared only for
            // 'A' records.
            if (recordFound == true)
            {
                if (streetRecord.rec_type[0] != 0x47 && inDataInfo.custMilitaryZP == 0 && ((streetRecord.prim_low[0] == '0') &&
                                       (streetRecord.prim_low[1] == '0') &&
                                       (streetRecord.prim_low[2] == '0') &&
                                       (streetRecord.prim_low[3] == '0') &&
                                       (streetRecord.prim_low[4] == '0') &&
                                       (streetRecord.prim_low[5] == '0') &&
                                       (streetRecord.prim_low[6] == '0') &&
                                       (streetRecord.prim_low[7] == '0') &&
                                       (streetRecord.prim_low[8] == '0') &&
                                       (streetRecord.prim_low[9] == '0')))
                {
                    recordFound = false;
                    if (streetRecord.base_alt_code[0] == 'A')
                        Array.Clear(streetRecord.carr_rt, 0, 4);
                    streetRecord.ClearDPV();
                    streetRecord.DPVA1 = '1';
                    streetRecord.addon_low[0] = 0x20;
                    streetRecord.addon_low[1] = 0x20;
                    streetRecord.addon_low[2] = 0x20;
                    streetRecord.addon_low[3] = 0x20;
                }
            }
            if (recordFound == true)
            {
                // DPDecomp runs on the found record with its type tag before the ZIP, addon,
                // carrier route and DPB bytes are read as ASCII. The elot query therefore uses the
                // record as DPDecomp leaves it.
                DeliveryPoint.DeliveryPoint.DPDecomp(ref streetRecord, md);

                qElotData.sZip5 = Encoding.ASCII.GetString(streetRecord.zip_code, 0, 5);
                qElotData.sZip4 = Encoding.ASCII.GetString(streetRecord.addon_low, 0, 4);
                qElotData.sRoute = Encoding.ASCII.GetString(streetRecord.carr_rt, 0, 4);
                qElotData.sDp = Encoding.ASCII.GetString(streetRecord.DPB, 0, 2);

                // Retcc becomes 31 unless an earlier step already set 32.
                if (CAccuParser.m_rAccuAddrRecord.Retcc != 32)
                    CAccuParser.m_rAccuAddrRecord.Retcc = 31;

                // Because && binds tighter than ||, this runs when the found record is not a firm,
                // streets exist and there are no highrise defaults. It also needs either highrises
                // with no firms, or firms. It then decides streetDefault from the highrises, or
                // from the firms if there are no highrises, and sets Retcc 32 when streetDefault
                // ends as 1.
                if (((streetRecord.rec_type[0] != 0x46) && ((m_RecordStack_2.HightDfltCount == 0) && (m_RecordStack_2.FirmCount == 0) && (m_RecordStack_2.HighriseCount != 0) ||
                    (m_RecordStack_2.HightDfltCount == 0) && (m_RecordStack_2.FirmCount != 0))) && m_RecordStack_2.StreetCount != 0)
                {
                    if (m_RecordStack_2.HighriseCount != 0)
                    {
                        for (i = 0; i < m_RecordStack_2.HighriseCount; i++)
                        {
                            m_RecordStack_2.Highrise[i].CopyTo(ref tempRecord);
                            // A highrise whose sec_range_match is not 1.0 sets streetDefault to 1,
                            // but only if the found record is a street. The first highrise with
                            // 1.0 resets it to 0 and stops the scan. If neither happens,
                            // streetDefault keeps its earlier value.
                            if (tempRecord.sec_range_match != 1.0)
                            {
                                if (streetRecord.rec_type[0] == 0x53)
                                    CAccuParser.m_rAccuAddrRecord.streetDefault = 1;
                            }
                            else
                            {
                                CAccuParser.m_rAccuAddrRecord.streetDefault = 0;
                                break;
                            }
                        }
                    }
                    else if (m_RecordStack_2.FirmCount != 0)
                    {
                        for (i = 0; i < m_RecordStack_2.FirmCount; i++)
                        {
                            m_RecordStack_2.Firm[i].CopyTo(ref tempRecord);
                            // streetDefault stays 1 only while every firm matches the primary
                            // range with pri_range_match 1 and has a non-blank sec_low. The first
                            // firm that does not resets it to 0 and stops the scan.
                            if (tempRecord.pri_range_match == 1 && ((tempRecord.sec_low[0] != ' ') && (tempRecord.sec_low[0] != 0)))
                                CAccuParser.m_rAccuAddrRecord.streetDefault = 1;
                            else
                            {
                                CAccuParser.m_rAccuAddrRecord.streetDefault = 0;
                                break;
                            }
                        }
                    }
                    if(CAccuParser.m_rAccuAddrRecord.streetDefault == 1)
                        CAccuParser.m_rAccuAddrRecord.Retcc = 32;
                }

                // QueryElot fills qElotData.sSequence, and its first five characters become the
                // elot bytes. A shorter sequence gets a fixed five-byte value instead.
                elot.QueryElot(qElotData);
                if (qElotData.sSequence.Length >= 5)
                    Encoding.ASCII.GetBytes(qElotData.sSequence, 0, 5, streetRecord.elot, 0);
                else
                {
                    streetRecord.elot[0] = 0x30;
                    streetRecord.elot[1] = 0x30;
                    streetRecord.elot[2] = 0x30;
                    streetRecord.elot[3] = 0x30;
                    streetRecord.elot[4] = 0x44;
                }
                // A found route with an all-zero primary ends with Retcc 32, overriding the 31 set
                // above.
                if (streetRecord.rec_type[0] == 0x52 && ((streetRecord.prim_low[0] == '0') &&
                                       (streetRecord.prim_low[1] == '0') &&
                                       (streetRecord.prim_low[2] == '0') &&
                                       (streetRecord.prim_low[3] == '0') &&
                                       (streetRecord.prim_low[4] == '0') &&
                                       (streetRecord.prim_low[5] == '0') &&
                                       (streetRecord.prim_low[6] == '0') &&
                                       (streetRecord.prim_low[7] == '0') &&
                                       (streetRecord.prim_low[8] == '0') &&
                                       (streetRecord.prim_low[9] == '0')))
                    CAccuParser.m_rAccuAddrRecord.Retcc = 32;
            }
            
            // Not-found branch: the addon is blanked first. The checks below either return a
            // record with ZIP+4, carrier route and DPV data cleared, or fall through to the
            // disambiguation of several slots.
            if (recordFound == false)
            {
                streetRecord.addon_low[0] = 0x20;
                streetRecord.addon_low[1] = 0x20;
                streetRecord.addon_low[2] = 0x20;
                streetRecord.addon_low[3] = 0x20;

                // When USPSAbrStreetName is 1, the street name is space-filled from
                // CytaLixCommon.Accuspaces and overwritten with the parsed name and suffix, and
                // the carrier route is cleared.
                if (streetRecord.USPSAbrStreetName == 1)
                {
                    Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, streetRecord.str_name.Length, streetRecord.str_name, 0);
                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0, streetRecord.str_name, 0, CAccuParser.m_rAccuAddrRecord.ppnam_parse_len);
                    System.Array.Copy(CAccuParser.m_rAccuAddrRecord.psuf1_parse, 0, streetRecord.suffix, 0, 4);
                    Array.Clear(streetRecord.carr_rt, 0, 4);
                }
                // Retcc becomes 21 for alternate display unless it is 22, and also whenever it is
                // still 0.
                if (alternatedisplay && CAccuParser.m_rAccuAddrRecord.Retcc != 22)
                    CAccuParser.m_rAccuAddrRecord.Retcc = 21;
                else if (CAccuParser.m_rAccuAddrRecord.Retcc == 0)
                    CAccuParser.m_rAccuAddrRecord.Retcc = 21;
                // DPVM3 is set to '1' for a primary-range match of 2 or 3 where an alphabetic
                // character was dropped and sec_range_match is 0.
                if (((streetRecord.pri_range_match == 2) || (streetRecord.pri_range_match == 3)) && (streetRecord.primAlphaCharDrop == 1)
                    && (streetRecord.sec_range_match == 0))
                    streetRecord.DPVM3 = '1';
                // An 'A' record with an all-zero primary is returned with its carrier route and
                // DPV data cleared and DPVA1 '1'; its addon is already blank.
                if (streetRecord.base_alt_code[0] == 'A' && streetRecord.rec_type[0] != 0x47 && inDataInfo.custMilitaryZP == 0 && ((streetRecord.prim_low[0] == '0') &&
                                                   (streetRecord.prim_low[1] == '0') &&
                                                   (streetRecord.prim_low[2] == '0') &&
                                                   (streetRecord.prim_low[3] == '0') &&
                                                   (streetRecord.prim_low[4] == '0') &&
                                                   (streetRecord.prim_low[5] == '0') &&
                                                   (streetRecord.prim_low[6] == '0') &&
                                                   (streetRecord.prim_low[7] == '0') &&
                                                   (streetRecord.prim_low[8] == '0') &&
                                                   (streetRecord.prim_low[9] == '0')))
                {
                    Array.Clear(streetRecord.carr_rt, 0, 4);
                    streetRecord.ClearDPV();
                    streetRecord.DPVA1 = '1';
                    return streetRecord;
                }
                // This covers alternate display where a record with rec_type 0x48 was chosen under
                // tag 0x44 and is the only default, with no highrises. A suite return code of two
                // 0x30 bytes is blanked and Retcc becomes 0.
                if (alternatedisplay == true && streetRecord.rec_type[0] == 0x48 && md == 0x44)
                {
                    if (m_RecordStack_2.HighriseCount == 0 && m_RecordStack_2.HightDfltCount == 1)
                    {
                        if (streetRecord.suite_returnCode[0] == 0x30 && streetRecord.suite_returnCode[1] == 0x30)
                        {
                            streetRecord.suite_returnCode[0] = 0x20;
                            streetRecord.suite_returnCode[1] = 0x20;
                            streetRecord.suite_status[0] = 0x20;
                            CAccuParser.m_rAccuAddrRecord.Retcc = 0;
                        }
                    }
                }

                // With no candidates left, DPVA1 is set to '1' and processing continues.
                if (sumOfRecords == 0)
                {
                    streetRecord.DPVA1 = '1';
                }

                // The early returns below share one pattern: the carrier route and DPV data are
                // cleared, DPVA1 becomes '1' and the addon is blanked. This one fires for an alias
                // record that has a carrier route outside alternate display.
                if (streetRecord.aliasRecordFound == 1 && alternatedisplay == false && (streetRecord.carr_rt[0] != 0x20 && streetRecord.carr_rt[0] != 0 ))
                {
                    Array.Clear(streetRecord.carr_rt, 0, 4);
                    streetRecord.ClearDPV();
                    streetRecord.DPVA1 = '1';
                    streetRecord.addon_low[0] = 0x20;
                    streetRecord.addon_low[1] = 0x20;
                    streetRecord.addon_low[2] = 0x20;
                    streetRecord.addon_low[3] = 0x20;
                    return streetRecord;
                }
                // A street name found in the alias table ends with the same cleared record.
                if (CAccuParser.m_rAccuAddrRecord.streetNameFoundInAliasTable == 1)
                {
                    Array.Clear(streetRecord.carr_rt, 0, 4);
                    streetRecord.ClearDPV();
                    streetRecord.DPVA1 = '1';
                    streetRecord.addon_low[0] = 0x20;
                    streetRecord.addon_low[1] = 0x20;
                    streetRecord.addon_low[2] = 0x20;
                    streetRecord.addon_low[3] = 0x20;
                    return streetRecord;
                }
                // Clears the result when the only candidate matched with components and has
                // nAddrWeight below 90 or nLastLineWeight below 85. It also clears it when the
                // first slot's address weight is 0. Example: one record with weights 88 and 100
                // and nComponentMatch 1 is cleared.
                if ((sumOfRecords == 1 &&
                    ((streetRecord.nAddrWeight < 90 ||
                    streetRecord.nLastLineWeight < 85) &&
                    streetRecord.nComponentMatch != 0))
                    || tpWeights[0].nAddrWeight == 0)
                {
                    Array.Clear(streetRecord.carr_rt, 0, 4);
                    streetRecord.ClearDPV();
                    streetRecord.DPVA1 = '1';
                    streetRecord.addon_low[0] = 0x20;
                    streetRecord.addon_low[1] = 0x20;
                    streetRecord.addon_low[2] = 0x20;
                    streetRecord.addon_low[3] = 0x20;
                    return streetRecord;
                }

                // Puerto Rico rule: a lone candidate with an address weight below 75 is cleared.
                // So is any candidate below perfect whose primary number was changed.
                if ((sumOfRecords == 1 &&
                    CAccuParser.PuertoRico == true &&
                    streetRecord.nAddrWeight < 75) || (CAccuParser.PuertoRico == true && streetRecord.nAddrWeight < Weight1_Perfect && streetRecord.primaryNumberChanged == 1))
                {
                    Array.Clear(streetRecord.carr_rt, 0, 4);
                    streetRecord.ClearDPV();
                    streetRecord.DPVA1 = '1';
                    streetRecord.addon_low[0] = 0x20;
                    streetRecord.addon_low[1] = 0x20;
                    streetRecord.addon_low[2] = 0x20;
                    streetRecord.addon_low[3] = 0x20;
                    return streetRecord;
                }
                // Alternate-display checks; every path inside returns streetRecord.
                if (alternatedisplay == true)
                {
                    // This applies when the address has several ZIPs and no input ZIP was given.
                    // The result is cleared if a slot has the same address weight but fewer
                    // matched components, if the record is weak, or if multiComponent is set. A
                    // weak record has components matched and an address weight below 90 or a
                    // last-line weight below 85. Otherwise DPVBB is blanked after the name check
                    // below.
                    if (AccuCityStateParse.AccuCityStateParse.addressZipCodeCount > 1 &&
                        (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0x20 || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0x00))
                    {
                        for (i = 0; i < sumOfRecords; i++)
                        {
                            if (streetRecord.nComponentMatch > tpWeights[i].nComponentMatch && streetRecord.nAddrWeight == tpWeights[i].nAddrWeight)
                                break;
                        }
                        if (i < sumOfRecords || ((streetRecord.nAddrWeight < 90 || streetRecord.nLastLineWeight < 85) && streetRecord.nComponentMatch != 0) ||
                            CAccuParser.m_rAccuAddrRecord.multiComponent == 1)
                        {
                            Array.Clear(streetRecord.carr_rt, 0, 4);
                            streetRecord.ClearDPV();
                            streetRecord.DPVA1 = '1';
                            streetRecord.addon_low[0] = 0x20;
                            streetRecord.addon_low[1] = 0x20;
                            streetRecord.addon_low[2] = 0x20;
                            streetRecord.addon_low[3] = 0x20;
                        }
                        else
                        {
                            // A secondary number without a unit identifier requires the parsed
                            // street name to equal the record's 28-byte name; otherwise the
                            // cleared record is returned.
                            if (CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID == 1)
                            {
                                if (CytaLixCommon.CompareBytes(CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0, streetRecord.str_name, 0, 28) != 0)
                                {
                                    Array.Clear(streetRecord.carr_rt, 0, 4);
                                    streetRecord.ClearDPV();
                                    streetRecord.DPVA1 = '1';
                                    streetRecord.addon_low[0] = 0x20;
                                    streetRecord.addon_low[1] = 0x20;
                                    streetRecord.addon_low[2] = 0x20;
                                    streetRecord.addon_low[3] = 0x20;
                                    return streetRecord;
                                }
                            }
                            streetRecord.DPVBB = ' ';
                        }
                        return streetRecord;
                    }
                    // When the address does not have several ZIPs, the result is cleared if
                    // multiComponent is set. It is also cleared if Respn is above 1 and any
                    // pre-direction, suffix or post-direction weight is imperfect.
                    if (CAccuParser.m_rAccuAddrRecord.multiComponent == 1 ||
                       (CAccuParser.m_rAccuAddrRecord.Respn > 1 && (streetRecord.nPreDirWeight != Weight1_Perfect ||
                    streetRecord.nSuffixWeight != Weight1_Perfect ||
                    streetRecord.nPostDirWeight != Weight1_Perfect)))
                    {

                        Array.Clear(streetRecord.carr_rt, 0, 4);
                        streetRecord.ClearDPV();
                        streetRecord.DPVA1 = '1';
                        streetRecord.addon_low[0] = 0x20;
                        streetRecord.addon_low[1] = 0x20;
                        streetRecord.addon_low[2] = 0x20;
                        streetRecord.addon_low[3] = 0x20;
                    }
                    else
                    {
                        if (CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID == 1)
                        {
                            if (CytaLixCommon.CompareBytes(CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0, streetRecord.str_name, 0, 28) != 0)
                            {
                                Array.Clear(streetRecord.carr_rt, 0, 4);
                                streetRecord.ClearDPV();
                                streetRecord.DPVA1 = '1';
                                streetRecord.addon_low[0] = 0x20;
                                streetRecord.addon_low[1] = 0x20;
                                streetRecord.addon_low[2] = 0x20;
                                streetRecord.addon_low[3] = 0x20;
                                return streetRecord;
                            }

                        }

                        // When Retcc is 22 and Respn is above 1, the Matcher's own VerifyDPV is
                        // run on each slot. The first slot flagged 0x4E changes Retcc to 21.
                        if (CAccuParser.m_rAccuAddrRecord.Respn > 1 && CAccuParser.m_rAccuAddrRecord.Retcc == 22)
                        {
                            for (i = 0; i < sumOfRecords; i++)
                            {
                                VerifyDPV(ref tpWeights[i]);
                                if (tpWeights[i].DPV == 0x4E)
                                {
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 21;
                                    break;
                                }
                            }
                        }
                        streetRecord.DPVBB = ' ';
                    }
                    return streetRecord;
                }
                // Outside alternate display, the result is cleared for an 'A' record in multiple
                // response, for urbanization input or urbanization in the street name, for several
                // address ZIPs, or for multiComponent.
                if ((CAccuParser.m_rAccuAddrRecord.multipleResponse == true && streetRecord.base_alt_code[0] == 0x41)
                    || ((AccuCityStateParse.AccuCityStateParse.inUrbanValid == 1 || CAccuParser.m_rAccuAddrRecord.urbInStreetName ||
                        AccuCityStateParse.AccuCityStateParse.inPRUrbanValid == 1 || AccuCityStateParse.AccuCityStateParse.addressZipCodeCount > 1)
                    || CAccuParser.m_rAccuAddrRecord.multiComponent == 1))
                {
                    Array.Clear(streetRecord.carr_rt, 0, 4);
                    streetRecord.ClearDPV();
                    streetRecord.DPVA1 = '1';
                    streetRecord.addon_low[0] = 0x20;
                    streetRecord.addon_low[1] = 0x20;
                    streetRecord.addon_low[2] = 0x20;
                    streetRecord.addon_low[3] = 0x20;
                    return streetRecord;
                }
                // For multiple response without an input ZIP, two consecutive street slots with
                // different ZIPs clear and return the first of them. The loop loads street slots
                // into streetRecord and indicatorRecord and does not reload the chosen record if
                // no pair differs.
                if (CAccuParser.m_rAccuAddrRecord.multipleResponse == true &&
                    (AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0x20 || AccuCityStateParse.AccuCityStateParse.inZipCode[0] == 0x00))
                {
                    for (i = 0; i < sumOfRecords; i++)
                    {
                        if (tpWeights[i].type == 0x53)
                        {
                            m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                            if ((i + 1) < sumOfRecords)
                            {
                                if (tpWeights[i + 1].type == 0x53)
                                {
                                    m_RecordStack_2.Street[tpWeights[i + 1].index].CopyTo(ref indicatorRecord);
                                    if (CytaLixCommon.CompareBytes(streetRecord.zip_code, 0, indicatorRecord.zip_code, 0, 5) != 0)
                                    {
                                        Array.Clear(streetRecord.carr_rt, 0, 4);
                                        streetRecord.ClearDPV();
                                        streetRecord.DPVA1 = '1';
                                        streetRecord.addon_low[0] = 0x20;
                                        streetRecord.addon_low[1] = 0x20;
                                        streetRecord.addon_low[2] = 0x20;
                                        streetRecord.addon_low[3] = 0x20;
                                        return streetRecord;
                                    }
                                }
                            }
                        }
                    }
                }
                // For an alias record among several streets, the first street slot followed by a
                // street slot with a different 28-byte name is returned as loaded. Both loops use
                // i, so the inner loop runs once over all slots and ends the outer loop too.
                if (streetRecord.aliasRecordFound == 1 && m_RecordStack_2.StreetCount > 1)
                {
                    for (i = 0; i < sumOfRecords; i++)
                    {
                        for (i = 0; i < sumOfRecords; i++)
                        {

                            if (tpWeights[i].type == 0x53)
                            {
                                m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                if ((i + 1) < sumOfRecords && tpWeights[i + 1].type == 0x53)
                                {
                                    m_RecordStack_2.Street[tpWeights[i + 1].index].CopyTo(ref indicatorRecord);
                                    if (CytaLixCommon.CompareBytes(streetRecord.str_name, 0, indicatorRecord.str_name, 0, 28) != 0)
                                    {
                                        return streetRecord;
                                    }
                                }
                            }
                        }
                    }
                }
                // Several candidates remain, so the slots are examined to pick one street, route
                // or box record. Each pick is rebuilt with UpdateDPVData, an addon_ntl fallback
                // for a blank addon and a final VerifyDPV.
                if (sumOfRecords > 1)
                {

                    // With reverseDirection 1, a street, box or route slot qualifies if it is
                    // perfect on all weights, does not drop its primary direction, and its
                    // reverseDirection is not 5. The last qualifying slot with reverseDirection 0
                    // wins; otherwise the first with 1 wins. Example: qualifying slots 0 (1), 2
                    // (0) and 3 (0) give dmdIndex 3.
                    if (CAccuParser.m_rAccuAddrRecord.reverseDirection == 1)
                    {
                        for (i = 0; i < sumOfRecords; i++)
                        {
                            if ((tpWeights[i].type == 0x53) || (tpWeights[i].type == 0x50) || (tpWeights[i].type == 0x52))
                            {
                                if ((tpWeights[i].nPreDirWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nSuffixWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nPostDirWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nLastLineWeight == Weight1_Perfect) &&
                                    (tpWeights[i].dropPriDir == 0) && (tpWeights[i].reverseDirection != 5) && (tpWeights[i].nAddrWeight == Weight1_Perfect))
                                {
                                    if (tpWeights[i].reverseDirection == 0)
                                        dmdIndex = Convert.ToInt16(i);
                                    else if (tpWeights[i].reverseDirection == 1 && dmdIndex == -1)
                                        dmdIndex = Convert.ToInt16(i);
                                }
                            }
                        }
                        // The winner is loaded from the stack its type names. A DPV result of 0x4E
                        // blanks the addon; otherwise FindElot runs, and Retcc 21 becomes 31 on
                        // 0x59. If nothing qualified, dmdIndex stays -1 for the main scan.
                        if (dmdIndex != -1)
                        {
                            if (tpWeights[dmdIndex].type == 0x52)
                                m_RecordStack_2.Route[tpWeights[dmdIndex].index].CopyTo(ref streetRecord);
                            else if (tpWeights[dmdIndex].type == 0x50)
                                m_RecordStack_2.POBox[tpWeights[dmdIndex].index].CopyTo(ref streetRecord);
                            else
                                m_RecordStack_2.Street[tpWeights[dmdIndex].index].CopyTo(ref streetRecord);
                            UpdateDPVData(ref streetRecord, tpWeights, dmdIndex);

                            // addon_ntl replaces a blank addon_low before VerifyDPV, and the same
                            // step comes before each later VerifyDPV in the disambiguation.
                            if ((streetRecord.addon_low[0] == 0x20) &&
                                ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                System.Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                            AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                            if (streetRecord.DPVRet == 0x4e)
                            {
                                streetRecord.addon_low[0] = 0x20;
                                streetRecord.addon_low[1] = 0x20;
                                streetRecord.addon_low[2] = 0x20;
                                streetRecord.addon_low[3] = 0x20;
                            }
                            else
                            {
                                FindElot(ref streetRecord);
                                if (CAccuParser.m_rAccuAddrRecord.Retcc == 21 && streetRecord.DPVRet == 0x59)
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 31;
                            }
                            return streetRecord;
                        }
                    }
                    // Main scan over all slots. It counts fully perfect street slots with a valid
                    // ZIP+4 and route or box slots that tie the next slot's last-line weight. It
                    // also returns some records at once and chooses dmdIndex as the best
                    // street-like candidate.
                    for (i = 0; i < sumOfRecords; i++)
                    {
                        if ((tpWeights[i].type == 0x53) || (tpWeights[i].type == 0x50) || (tpWeights[i].type == 0x52))
                        {
                            if ((tpWeights[i].nPreDirWeight == Weight1_Perfect) &&
                                (tpWeights[i].nSuffixWeight == Weight1_Perfect) &&
                                (tpWeights[i].nPostDirWeight == Weight1_Perfect) &&
                                (tpWeights[i].nLastLineWeight == Weight1_Perfect) &&
                                (tpWeights[i].dropPriDir == 0) && (tpWeights[i].reverseDirection != 5) && (tpWeights[i].nAddrWeight == Weight1_Perfect) && tpWeights[i].InvalidZp4 == false &&
                                tpWeights[i].type == 0x53)
                            {
                                ++ziXwrkCnt;
                            }
                            else if (tpWeights[i].type == 0x50 || tpWeights[i].type == 0x52)
                            {
                                // A route or box that ties the next slot's last line adds 1, or 2
                                // when the pair is the last two slots, so a full run of ties
                                // reaches sumOfRecords. Example: two box slots with equal
                                // last-line weights give priWinRevCnt 2, equal to sumOfRecords. A
                                // tied slot with pri_range_match 1 is returned at once.
                                if ((i + 1) < sumOfRecords && tpWeights[i].nLastLineWeight == tpWeights[i + 1].nLastLineWeight)
                                {
                                    if ((i + 2) == sumOfRecords)
                                        priWinRevCnt += 2;
                                    else
                                        priWinRevCnt++;

                                    if (tpWeights[i].pri_range_match == 1)
                                    {
                                        md = tpWeights[i].type;
                                        if (md == 0x52)
                                            m_RecordStack_2.Route[tpWeights[i].index].CopyTo(ref streetRecord);
                                        else if (md == 0x50)
                                            m_RecordStack_2.POBox[tpWeights[i].index].CopyTo(ref streetRecord);

                                        UpdateDPVData(ref streetRecord, tpWeights, i);
                                        if ((streetRecord.addon_low[0] == 0x20) &&
                                            ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                            Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                        AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                        if (streetRecord.DPVRet == 0x4e)
                                        {
                                            streetRecord.addon_low[0] = 0x20;
                                            streetRecord.addon_low[1] = 0x20;
                                            streetRecord.addon_low[2] = 0x20;
                                            streetRecord.addon_low[3] = 0x20;
                                        }
                                        else
                                        {
                                            FindElot(ref streetRecord);
                                        }
                                        return streetRecord;
                                    }
                                }
                            }
                            // A slot with address weight 110 is loaded from the Street stack by
                            // its index and returned after the DPV steps.
                            if (tpWeights[i].nAddrWeight >= 60 && tpWeights[i].nAddrWeight == 110)
                            {
                                m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                UpdateDPVData(ref streetRecord, tpWeights, i);
                                if ((streetRecord.addon_low[0] == 0x20) &&
                                    ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                    System.Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                if (streetRecord.DPVRet == 0x4e)
                                {
                                    streetRecord.addon_low[0] = 0x20;
                                    streetRecord.addon_low[1] = 0x20;
                                    streetRecord.addon_low[2] = 0x20;
                                    streetRecord.addon_low[3] = 0x20;
                                }
                                else
                                {
                                    FindElot(ref streetRecord);
                                }
                                return streetRecord;
                            }
                            // A dmdIndex candidate needs a suffix weight of Weight1_Perfect. Its
                            // pre-direction must be perfect or -30 with ppst1 present, and its
                            // post-direction perfect or -30 with ppre1 present. Its last-line and
                            // address weights must be at least 60, with no dropped primary
                            // direction. The first candidate is kept and replaced only by one with
                            // a higher address weight and no lower last-line weight.
                            if (((tpWeights[i].nPreDirWeight == Weight1_Perfect) ||
                                 (tpWeights[i].nPreDirWeight == -30 &&
                                 (CAccuParser.m_rAccuAddrRecord.ppst1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.ppst1[0] != 0))) &&
                                (tpWeights[i].nSuffixWeight == Weight1_Perfect)
                                &&
                                ((tpWeights[i].nPostDirWeight == Weight1_Perfect) ||
                                (tpWeights[i].nPostDirWeight == -30
                                && (CAccuParser.m_rAccuAddrRecord.ppre1[0] != ' ' && CAccuParser.m_rAccuAddrRecord.ppre1[0] != 0)))
                                &&
                                ((tpWeights[i].nLastLineWeight >= 60) &&
                                (tpWeights[i].dropPriDir == 0)) &&
                                (tpWeights[i].nAddrWeight >= 60))
                            {
                                if (dmdIndex != -1)
                                {
                                    if ((tpWeights[i].nAddrWeight > tpWeights[dmdIndex].nAddrWeight) &&
                                        (tpWeights[i].nLastLineWeight >= tpWeights[dmdIndex].nLastLineWeight))
                                    {
                                        dmdIndex = Convert.ToInt16(i);
                                    }
                                }
                                else
                                    dmdIndex = Convert.ToInt16(i);
                            }
                        }
                    }
                    // The cleared record is returned when every slot is a fully perfect street,
                    // when every slot is a tied route or box, or when several urbanizations were
                    // found.
                    if (ziXwrkCnt == sumOfRecords || priWinRevCnt == sumOfRecords || CAccuParser.m_rAccuAddrRecord.multiUrbFound == true)
                    {
                        Array.Clear(streetRecord.carr_rt, 0, 4);
                        streetRecord.ClearDPV();
                        streetRecord.DPVA1 = '1';
                        streetRecord.addon_low[0] = 0x20;
                        streetRecord.addon_low[1] = 0x20;
                        streetRecord.addon_low[2] = 0x20;
                        streetRecord.addon_low[3] = 0x20;
                        return streetRecord;
                    }
                    // Exactly one fully perfect street with a valid ZIP+4 is returned. When DPVRet
                    // is not 0x4E, Retcc 21 becomes 31.
                    if (ziXwrkCnt == 1)
                    {
                        for (i = 0; i < sumOfRecords; i++)
                        {
                            if (tpWeights[i].type == 0x53)
                            {
                                if ((tpWeights[i].nPreDirWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nSuffixWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nPostDirWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nLastLineWeight == Weight1_Perfect) &&
                                    (tpWeights[i].dropPriDir == 0) && (tpWeights[i].reverseDirection != 5) && (tpWeights[i].nAddrWeight == Weight1_Perfect) && tpWeights[i].InvalidZp4 == false)
                                {
                                    m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                    UpdateDPVData(ref streetRecord, tpWeights, i);
                                    if ((streetRecord.addon_low[0] == 0x20) &&
                                        ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                        Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                    AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                    if (streetRecord.DPVRet == 0x4e)
                                    {
                                        streetRecord.addon_low[0] = 0x20;
                                        streetRecord.addon_low[1] = 0x20;
                                        streetRecord.addon_low[2] = 0x20;
                                        streetRecord.addon_low[3] = 0x20;
                                    }
                                    else
                                    {
                                        FindElot(ref streetRecord);
                                        if (CAccuParser.m_rAccuAddrRecord.Retcc == 21)
                                            CAccuParser.m_rAccuAddrRecord.Retcc = 31;
                                    }
                                    return streetRecord;
                                }
                            }
                        }
                    }
                    // Final walk in slot order. The first route or box with a perfect last line is
                    // returned. The street at dmdIndex is returned unless it dropped a
                    // pre-direction or several urbanizations were found. Other street slots are
                    // counted into the three direction patterns.
                    i = 0;
                    while (i < sumOfRecords)
                    {
                        if ((tpWeights[i].type == 0x52) || (tpWeights[i].type == 0x50))
                        {
                            // The first route or box with a perfect last line returns the record
                            // of this slot.
                            if (tpWeights[i].nLastLineWeight == Weight1_Perfect)
                            {
                                if (tpWeights[i].type == 0x52)
                                    m_RecordStack_2.Route[tpWeights[i].index].CopyTo(ref streetRecord);
                                else
                                    m_RecordStack_2.POBox[tpWeights[i].index].CopyTo(ref streetRecord);
                                UpdateDPVData(ref streetRecord, tpWeights, i);
                                if ((streetRecord.addon_low[0] == 0x20) &&
                                    ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                    Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                if (streetRecord.DPVRet == 0x4e)
                                {
                                    streetRecord.addon_low[0] = 0x20;
                                    streetRecord.addon_low[1] = 0x20;
                                    streetRecord.addon_low[2] = 0x20;
                                    streetRecord.addon_low[3] = 0x20;
                                }
                                else
                                {
                                    FindElot(ref streetRecord);
                                }
                                return streetRecord;
                            }
                        }
                        if (tpWeights[i].type == 0x53)
                        {
                            // The type test above makes md 0x53 here, so the Street branch of this
                            // lookup is the one taken.
                            if (dmdIndex != -1 && i == dmdIndex)
                            {
                                md = tpWeights[i].type;
                                if (md == 0x46)
                                    m_RecordStack_2.Firm[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x48)
                                    m_RecordStack_2.Highrise[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x44)
                                    m_RecordStack_2.HightDflt[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x53)
                                    m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x52)
                                    m_RecordStack_2.Route[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x50)
                                    m_RecordStack_2.POBox[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x47)
                                    m_RecordStack_2.GenDel[tpWeights[i].index].CopyTo(ref streetRecord);
                                if (streetRecord.dropPreDir != 1 && CAccuParser.m_rAccuAddrRecord.multiUrbFound == false)
                                {
                                    UpdateDPVData(ref streetRecord, tpWeights, i);

                                    if ((streetRecord.addon_low[0] == 0x20) &&
                                        ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                        Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                    AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                    if (streetRecord.DPVRet == 0x4e)
                                    {
                                        streetRecord.addon_low[0] = 0x20;
                                        streetRecord.addon_low[1] = 0x20;
                                        streetRecord.addon_low[2] = 0x20;
                                        streetRecord.addon_low[3] = 0x20;
                                    }
                                    else
                                    {
                                        FindElot(ref streetRecord);
                                    }
                                    return streetRecord;
                                }

                            }
                            else if ((tpWeights[i].nPreDirWeight == Weight1_Perfect) &&
                                     (tpWeights[i].nSuffixWeight == Weight1_Perfect) &&
                                     (tpWeights[i].nPostDirWeight != Weight1_Perfect)
                                     && (tpWeights[i].nLastLineWeight >= 60) && (tpWeights[i].nAddrWeight > 80))
                            {
                                // The dropPreDir tests in this chain read streetRecord, which
                                // holds whatever record was last loaded, not slot i's record.
                                if (streetRecord.dropPreDir == 0)
                                    dPreBase++;
                            }
                            else if ((tpWeights[i].nPreDirWeight != Weight1_Perfect) &&
                                     (tpWeights[i].nSuffixWeight == Weight1_Perfect) &&
                                     (tpWeights[i].nPostDirWeight == Weight1_Perfect)
                                     && (tpWeights[i].nLastLineWeight >= 60) && (tpWeights[i].nAddrWeight > 80))
                            {
                                if (streetRecord.dropPreDir == 0)
                                    dPostBase++;
                            }
                            else if ((tpWeights[i].nPreDirWeight == Weight1_Perfect) &&
                                     (tpWeights[i].nSuffixWeight != Weight1_Perfect) &&
                                     (tpWeights[i].nPostDirWeight == Weight1_Perfect)
                                     && (tpWeights[i].nLastLineWeight >= 60) && (tpWeights[i].nAddrWeight > 80))
                            {
                                if (streetRecord.dropPreDir == 0)
                                    dPostBaseNZ++;
                                // Unless sLLMId is 1, a street in the no-suffix pattern with a
                                // perfect last line and a ZIP different from the input ZIP gets
                                // nLastLineWeight 110 in its slot. This also sets lastLineChanged.
                                if (AddrMem.recData.sLLMId != 1)
                                {
                                    if (tpWeights[i].nLastLineWeight == Weight1_Perfect)
                                    {
                                        if (tpWeights[i].type == 0x53)
                                        {
                                            m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                            if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0x20 && AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0x00)
                                            {
                                                if (CytaLixCommon.CompareBytes(streetRecord.zip_code, 0, AccuCityStateParse.AccuCityStateParse.inZipCode, 0, 5) != 0)
                                                {
                                                    tpWeights[i].nLastLineWeight = 110;
                                                    lastLineChanged = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        i++;
                    }
                    // Returns the first slot marked 110 above, loaded from the Street stack.
                    if (lastLineChanged)
                    {
                        i = 0;
                        while (i < sumOfRecords)
                        {
                            if (tpWeights[i].nLastLineWeight == 110)
                            {
                                m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                UpdateDPVData(ref streetRecord, tpWeights, i);
                                if ((streetRecord.addon_low[0] == 0x20) &&
                                    ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                    Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                if (streetRecord.DPVRet == 0x4e)
                                {
                                    streetRecord.addon_low[0] = 0x20;
                                    streetRecord.addon_low[1] = 0x20;
                                    streetRecord.addon_low[2] = 0x20;
                                    streetRecord.addon_low[3] = 0x20;
                                }
                                else
                                {
                                    FindElot(ref streetRecord);
                                }
                                return streetRecord;
                            }
                            i++;
                        }
                    }

                    // A unique pattern decides: one pre-base and no post-base, one post-base and
                    // no pre-base, or neither with exactly one no-suffix street. The first street
                    // slot matching one of the three patterns is returned. Example: dPreBase 1 and
                    // dPostBase 0 return the slot that is perfect on pre-direction and suffix but
                    // not on post-direction.
                    if ((dPreBase == 1 && dPostBase == 0)
                        || (dPreBase == 0 && dPostBase == 1)
                        || (dPreBase == 0 && dPostBase == 0 && dPostBaseNZ == 1))
                    {
                        i = 0;
                        while (i < sumOfRecords)
                        {
                            if (tpWeights[i].type == 0x53)
                            {
                                if ((tpWeights[i].nPreDirWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nSuffixWeight == Weight1_Perfect) &&
                                    (tpWeights[i].nPostDirWeight != Weight1_Perfect)
                                     && (tpWeights[i].nLastLineWeight >= 60) && (tpWeights[i].nAddrWeight > 80))
                                {
                                    m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                    UpdateDPVData(ref streetRecord, tpWeights, i);
                                    if ((streetRecord.addon_low[0] == 0x20) &&
                                    ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                        Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                    AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                    if (streetRecord.DPVRet == 0x4e)
                                    {
                                        streetRecord.addon_low[0] = 0x20;
                                        streetRecord.addon_low[1] = 0x20;
                                        streetRecord.addon_low[2] = 0x20;
                                        streetRecord.addon_low[3] = 0x20;
                                    }
                                    else
                                    {
                                        FindElot(ref streetRecord);     
                                    }
                                    return streetRecord;
                                }
                                else if ((tpWeights[i].nPreDirWeight != Weight1_Perfect) &&
                                (tpWeights[i].nSuffixWeight == Weight1_Perfect) &&
                                (tpWeights[i].nPostDirWeight == Weight1_Perfect)
                                    && (tpWeights[i].nLastLineWeight >= 60) && (tpWeights[i].nAddrWeight > 80))
                                {
                                    m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                    UpdateDPVData(ref streetRecord, tpWeights, i);
                                    if ((streetRecord.addon_low[0] == 0x20) &&
                                        ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                        Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                    AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                    if (streetRecord.DPVRet == 0x4e)
                                    {
                                        streetRecord.addon_low[0] = 0x20;
                                        streetRecord.addon_low[1] = 0x20;
                                        streetRecord.addon_low[2] = 0x20;
                                        streetRecord.addon_low[3] = 0x20;
                                    }
                                    else
                                    {
                                        FindElot(ref streetRecord);
                                    }
                                    return streetRecord;

                                }
                                else if (dPostBaseNZ == 1 && (tpWeights[i].nPreDirWeight == Weight1_Perfect) &&
                                (tpWeights[i].nSuffixWeight != Weight1_Perfect) &&
                                (tpWeights[i].nPostDirWeight == Weight1_Perfect)
                                    && (tpWeights[i].nLastLineWeight >= 60) && (tpWeights[i].nAddrWeight > 80))
                                {
                                    m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                    UpdateDPVData(ref streetRecord, tpWeights, i);
                                    if ((streetRecord.addon_low[0] == 0x20) &&
                                        ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                        Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                    AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                    if (streetRecord.DPVRet == 0x4e)
                                    {
                                        streetRecord.addon_low[0] = 0x20;
                                        streetRecord.addon_low[1] = 0x20;
                                        streetRecord.addon_low[2] = 0x20;
                                        streetRecord.addon_low[3] = 0x20;
                                    }
                                    else
                                    {
                                        FindElot(ref streetRecord);
                                    }
                                    return streetRecord;
                                }
                            }
                            i++;
                        }
                    }
                    // When CheckSameAddress reports the slots alike, adjacent pairs are walked.
                    // The first pair equal on pre-direction, suffix, post-direction and last-line
                    // weights gives the record of its first slot. That record is DPV-checked and
                    // kept by the break; if CheckSameAddress is false, the cleared record is
                    // returned.
                    if (CheckSameAddress(tpWeights, sumOfRecords))
                    {
                        i = 0;
                        while (i < sumOfRecords)
                        {
                            if (((i + 1) < sumOfRecords) && ((tpWeights[i].nPreDirWeight == tpWeights[i + 1].nPreDirWeight) &&
                                (tpWeights[i].nSuffixWeight == tpWeights[i + 1].nSuffixWeight) &&
                                (tpWeights[i].nPostDirWeight == tpWeights[i + 1].nPostDirWeight) &&
                                (tpWeights[i].nLastLineWeight == tpWeights[i + 1].nLastLineWeight)))
                            {
                                if (CAccuParser.m_rAccuAddrRecord.multiUrbFound == true)
                                    System.Array.Clear(streetRecord.carr_rt, 0, 4);
                                md = tpWeights[i].type;
                                if (md == 0x46)
                                    m_RecordStack_2.Firm[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x48)
                                    m_RecordStack_2.Highrise[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x44)
                                    m_RecordStack_2.HightDflt[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x53)
                                    m_RecordStack_2.Street[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x52)
                                    m_RecordStack_2.Route[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x50)
                                    m_RecordStack_2.POBox[tpWeights[i].index].CopyTo(ref streetRecord);
                                else if (md == 0x47)
                                    m_RecordStack_2.GenDel[tpWeights[i].index].CopyTo(ref streetRecord);
                                if ((streetRecord.addon_low[0] == 0x20) &&
                                    ((streetRecord.addon_ntl[0] != ' ') && (streetRecord.addon_ntl[0] != 0x00)))
                                    System.Array.Copy(streetRecord.addon_ntl, 0, streetRecord.addon_low, 0, 4);
                                AccuDPV.AccuDPV.VerifyDPV(ref streetRecord, inputData, ref dpvDataKey, 1);
                                if (streetRecord.DPVRet == 0x4e)
                                {
                                    streetRecord.addon_low[0] = 0x20;
                                    streetRecord.addon_low[1] = 0x20;
                                    streetRecord.addon_low[2] = 0x20;
                                    streetRecord.addon_low[3] = 0x20;
                                }
                                else
                                {
                                    FindElot(ref streetRecord);
                                }
                                // Retcc 21 becomes 31 on DPV confirmation. The walk then ends, and
                                // the method returns through the final return.
                                if (CAccuParser.m_rAccuAddrRecord.Retcc == 21 && streetRecord.DPVRet == 0x59)
                                    CAccuParser.m_rAccuAddrRecord.Retcc = 31;
                                break;
                            }
                            else
                            {
                                // A pair differing in a direction or suffix weight clears the
                                // carrier route and addon and sets DPVA1 to '1' with the other
                                // three DPV flags blank. It then stops the walk.
                                if (((i + 1) < sumOfRecords) && ((tpWeights[i].nPreDirWeight != tpWeights[i + 1].nPreDirWeight) ||
                                                                 (tpWeights[i].nSuffixWeight != tpWeights[i + 1].nSuffixWeight) ||
                                                                 (tpWeights[i].nPostDirWeight != tpWeights[i + 1].nPostDirWeight)))
                                {
                                    Array.Clear(streetRecord.carr_rt, 0, 4);
                                    streetRecord.DPVA1 = '1';
                                    streetRecord.DPVAA = ' ';
                                    streetRecord.DPVBB = ' ';
                                    streetRecord.DPVM3 = ' ';
                                    streetRecord.addon_low[0] = 0x20;
                                    streetRecord.addon_low[1] = 0x20;
                                    streetRecord.addon_low[2] = 0x20;
                                    streetRecord.addon_low[3] = 0x20;
                                    break;
                                }
                                // For Puerto Rico, tpWeights[i + 1] is read even at the last
                                // counted slot, and the spare slot keeps that read inside the
                                // array. The result is cleared and the walk stops in two cases.
                                // One is urbanization input with both urbanization weights between
                                // 1 and 59; the other is GetUbranName returning false.
                                if (CAccuParser.PuertoRico)
                                {
                                    if (AddrMem.inData.iprurbLen > 0 && (tpWeights[i].nUrbWeight > 0 && tpWeights[i].nUrbWeight < 60)
                                        && (tpWeights[i + 1].nUrbWeight > 0 && tpWeights[i + 1].nUrbWeight < 60))
                                    {
                                        Array.Clear(streetRecord.carr_rt, 0, 4);
                                        streetRecord.ClearDPV();
                                        streetRecord.DPVA1 = '1';
                                        streetRecord.addon_low[0] = 0x20;
                                        streetRecord.addon_low[1] = 0x20;
                                        streetRecord.addon_low[2] = 0x20;
                                        streetRecord.addon_low[3] = 0x20;
                                        break;
                                    }
                                    else
                                        if (!GetUbranName(tpWeights, i, i + 1))
                                        {
                                            Array.Clear(streetRecord.carr_rt, 0, 4);
                                            streetRecord.ClearDPV();
                                            streetRecord.DPVA1 = '1';
                                            streetRecord.addon_low[0] = 0x20;
                                            streetRecord.addon_low[1] = 0x20;
                                            streetRecord.addon_low[2] = 0x20;
                                            streetRecord.addon_low[3] = 0x20;
                                            break;
                                        }
                                }

                            }
                            i++;
                        }
                    }
                    else
                    {
                        // CheckSameAddress returned false, so the cleared record is returned.
                        Array.Clear(streetRecord.carr_rt, 0, 4);
                        streetRecord.ClearDPV();
                        streetRecord.DPVA1 = '1';
                        streetRecord.addon_low[0] = 0x20;
                        streetRecord.addon_low[1] = 0x20;
                        streetRecord.addon_low[2] = 0x20;
                        streetRecord.addon_low[3] = 0x20;
                        return streetRecord;
                    }
                }
            }
            // Reached when no earlier return fired. The record returned is the found record, one
            // left by the disambiguation loops, or the record last loaded.
            return streetRecord;
        }
    }
}
