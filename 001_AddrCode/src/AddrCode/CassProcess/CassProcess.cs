using System;
using System.IO;
using System.Text;
using TelreTix.records;
using AddrCode;
using AddrCode.ACommon;
using AddrCode.AccuAliasRecordLookup;
using AddrCode.AccuCityStateLkp;
using AddrCode.AccuCityStateParse;
using AddrCode.AddrMem;
using AddrCode.BuildRecord;
using AddrCode.CAccuTools;
using AddrCode.DataDecom;
using AddrCode.DataFile;
using AddrCode.DataLayout;
using AddrCode.Matcher;
using AddrCode.Matching;
using System.Reflection;

namespace AddrCode.CassProcess
{
    /// <summary>
    /// Static entry points and helpers for address correction. The class holds no data of its own
    /// apart from the logger; every per-record value is kept in static fields of other classes.
    /// Because of that, two of its methods must never run at the same time, or they would overwrite
    /// each other's parse and match state.
    /// </summary>
    public static  class CassProcess
    {
        #region "----- private variable -------"
        /// <summary>
        /// Logger named after this class. Failed records are written to it at Debug level, each
        /// with the exception message, CAccuTools.getInputs() and the stack trace.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        #region "----- public static method -----"
        /// <summary>
        /// Corrects every record in the named input file and writes exactly one output record per
        /// input record through DbaseWrite, which is set up from the same filename. An abbrFlag of
        /// 1 sets AddrMem.m_abbrValue to 1; any other value sets it to 0. An exception inside a
        /// record does not stop the run: it is logged and replaced by a fallback record. The method
        /// returns true after the input ends and the output, debug and input streams are closed.
        /// </summary>
        public static  Boolean DataProcess(string filename, short abbrFlag)
        {
            string inputFile = "";
            // inRecFile receives each raw record from FileRead.ReadBuffer. Its first three bytes
            // are also checked for a header line on the first record.
            Byte[] inRecFile = new Byte[602];
            Byte[] templine = new Byte[602];
            char[] tempOutRec = new char[602];
            Byte[] sendbnk = new Byte[2];
            Byte[] startTime = new Byte[9];
            // sendbnk starts as CR LF. It is written after each raw record in the debug stream,
            // and the catch block overwrites it with other bytes.
            sendbnk[0] = 0x0d;
            sendbnk[1] = 0x0a;
            // oldParser is set once a zip-move lookup has changed the record's ZIP. The later
            // zip-move branches test it, so FindZipMove is not called again for that record after
            // a change.
            Boolean oldParser = false;
            inputFile = filename;
            // cntZipCode is the number of finance areas AccuZ4CityState found. zipIndex is the
            // area being searched, and matchCnt counts the areas tried so far. A search pass is
            // over when matchCnt reaches cntZipCode.
            int cntZipCode = 0;
            int zipIndex = 0;
            int matchCnt = 0;

            // recordTime holds the elapsed milliseconds for a record as text; it is copied into
            // the output's errors field.
            string recordTime = "                ";
            TimeSpan startTimespan = DateTime.Now.TimeOfDay;
            // The input must be opened before the loop calls FileRead.ReadBuffer. DbaseWrite.Init
            // prepares the output from the same filename, and both are closed after the loop.
            DataFile.FileRead.OpenInputFile(inputFile);
            // localCorrData holds the correction for the current record. FindZipMove can change it
            // before the search through its ref parameter; GetMatchRecord then replaces it
            // completely after the search.
            DataLayout.DataLayout.ACCU_ADDR_REC localCorrData = new DataLayout.DataLayout.ACCU_ADDR_REC();
            localCorrData.Init();
            DbaseWrite.Init(filename);
            // outRec is the fixed-width output record, dbfTotal bytes long as given by the layout
            // header. UpdateParseInfo and UpdateRecord write fields into it at the dbfHdr offsets.
            Byte[] outRec = new Byte[ DataLayout.DataLayout.dbfHdr.dbfTotal];
            //set up for cytalix
            AddrCode.AddrMem.AddrMem.inDataInfo.clearData();
            // Only the exact value 1 turns abbreviation on; 0, 2 or a negative value all leave
            // m_abbrValue at 0.
            if (abbrFlag == 1)
                AddrCode.AddrMem.AddrMem.m_abbrValue = 1;
            else
                AddrCode.AddrMem.AddrMem.m_abbrValue = 0;
            // inData is initialised once here. Inside the loop it is only Reset before each read.
            AddrCode.AddrMem.AddrMem.inData.Init();
            
            // localMatchData is shared by FindZipMove, GetMatchRecord, EWSCheck and UpdateRecord.
            // It is cleared at the start of every record so one record's zip-move result does not
            // carry over to the next.
            DataLayout.DataLayout.AccuMatchingData localMatchData = new DataLayout.DataLayout.AccuMatchingData();
            localMatchData.clearData();
            // townShipData is passed to EWSCheck for every record. It is cleared once here, not
            // per record.
            DataLayout.DataLayout.AccuEWS townShipData = new DataLayout.DataLayout.AccuEWS();
            townShipData.clearData();
            int ret;
            bool done = false;
            // duldx is a scratch index. It finds the last used position of a fixed-width char
            // array before that array is turned into a string.
            Int16 duldx = 0;
            // mod keeps the first three bytes of output_zipcode from before a zip-move lookup so
            // that a change can be detected afterwards. It is declared outside the loop, so it
            // keeps its value from one record to the next.
            Byte[] mod = new Byte[3];
            // Init resets the shared lookup and match state once before the first record. The
            // per-record resets are done inside the loop.
            Init();
            AddrCode.AddrMem.AddrMem.recCnt = 0;
            // One iteration per input record. When ReadBuffer reports the end, done is set, but
            // that iteration still runs to the end and writes a record; the loop stops only after
            // it.
            while (!done)
            {
                try
                {
                    // Timing starts before the read, so each record's elapsed time includes
                    // reading, parsing, searching and building the output.
                    startTimespan = DateTime.Now.TimeOfDay;
                    
                    // inData is reset before each read so that fields from a longer previous
                    // record cannot remain in a shorter one.
                    AddrCode.AddrMem.AddrMem.inData.Reset();
                    // In separator mode a new buffer of dbfTotal bytes is made for every record.
                    // updateOutData receives outRec by ref, so this guarantees each record starts
                    // again from a fixed-width buffer, whatever that call left in the variable.
                    if (AddrCode.AddrMem.AddrMem.seperatorChar != 0)
                    {
                        outRec = new Byte[DataLayout.DataLayout.dbfHdr.dbfTotal];
                    }
                    // ReadBuffer fills inRecFile and the parsed fields of inData. A false return
                    // marks the end of input.
                    if (!FileRead.ReadBuffer(ref inRecFile, ref cntZipCode, ref AddrCode.AddrMem.AddrMem.inData))
                        done = true;
             
                    // Header check on the first record only: recCnt is still 0 here because it is
                    // incremented further down. A record whose first three bytes are the ASCII
                    // letters REC, all upper case or all lower case, is dropped. inData and the
                    // buffer are cleared and the next record is read in its place, so the header
                    // gets no output line.
                    if (AddrCode.AddrMem.AddrMem.recCnt == 0 && ((inRecFile[0] == 0x52 && inRecFile[1] == 0x45 && inRecFile[2] == 0x43) || (inRecFile[0] == 0x72 && inRecFile[1] == 0x65 && inRecFile[2] == 0x63)))
                    {
                        AddrCode.AddrMem.AddrMem.inData.Reset();
                        Array.Clear(inRecFile, 0, inRecFile.Length);
                        if (!FileRead.ReadBuffer(ref inRecFile, ref cntZipCode, ref AddrCode.AddrMem.AddrMem.inData))
                            done = true;
                    }
                    // A new AddressInputs is built from the record just read. It must come after
                    // the read and the header check, or it would describe the dropped header.
                    AddrCode.AddrMem.AddrMem.addressInputs = new AddressInputs(AddrCode.AddrMem.AddrMem.inData); 
                    // Per-record resets. After the increment, recCnt is 1 for the first real
                    // record, and that number becomes AddressInfo.recordnumber.
                    AddrCode.AddrMem.AddrMem.inDataInfo.clearData();
                    localMatchData.clearData();
                    AddrCode.AddrMem.AddrMem.rmID = 0;
                    AddrCode.AddrMem.AddrMem.recCnt++;
                    // With debugging on, RecLen bytes of inData.RecNumber are copied to the debug
                    // stream, followed by the two bytes in sendbnk. BuildRec later adds the parsed
                    // fields after them.
                    if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                    {
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.AddrMem.AddrMem.inData.RecNumber, 0, (int)AddrCode.AddrMem.AddrMem.inData.RecLen);
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(sendbnk, 0, 2);
                    }
                    AddrCode.DataLayout.DataLayout.AddressInfo.recordnumber = AddrCode.AddrMem.AddrMem.recCnt;
                    // zipIndex and cntZipCode start again at zero; AccuZ4CityState sets cntZipCode
                    // through its ref parameter.
                    zipIndex = 0;
                    cntZipCode = 0;
                    // Splits the last line of inData into AccuCityStateParse.inCity, inState and
                    // inZipCode. The lookup on the next line and BuildRec both read those fields.
                    AddrCode.AccuCityStateParse.AccuCityStateParse.ParseLastLine(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                    // Looks up the parsed city, state and ZIP. It fills Get_ZipCode_Struct with
                    // the candidate finance areas, sets cntZipCode to how many it found, and
                    // updates recData and inDataInfo. With cntZipCode 0 the search loop below does
                    // not run at all.
                    AddrCode.AccuCityStateLkp.AccuCityStateLkp.AccuZ4CityState(AddrCode.AccuCityStateParse.AccuCityStateParse.inCity, AddrCode.AccuCityStateParse.AccuCityStateParse.inState, AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, 0, ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, ref cntZipCode, ref AddrCode.AddrMem.AddrMem.recData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                    // oldParser is cleared so this record may try a zip-move lookup even if the
                    // previous record changed its ZIP.
                    oldParser = false;
                    // Parses the street line into CAccuParser.m_rAccuAddrRecord. In this class
                    // SetAddress is always followed by Copy, and aliasAddr is cleared so a new
                    // record starts outside the alias branch.
                    AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr = false;
                    // Blanks outRec and writes the parsed components into it. The output therefore
                    // shows the parse even when no match is found, and UpdateRecord writes over it
                    // later.
                    UpdateParseInfo(ref outRec);
                    // financeCnt is stored as a byte, so the count is written only when it is
                    // below 256; a count of 256 or more leaves the field's previous value.
                    if (cntZipCode < 256) AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.financeCnt = Convert.ToByte(cntZipCode);
                    // Fills the recData strings from the parse. SearchAddr and GetMatchRecord
                    // compare candidates against those strings.
                    BuildRec();
                    // Decompression and matcher state from the previous record is cleared before
                    // the first area is searched. iteration, matchCnt and noMerging are also reset
                    // here.
                    DataDecom.DataDecom.Clear();
                    Matcher.Matcher.InitMatch();
                    AddrCode.AddrMem.AddrMem.iteration = 0;
                    matchCnt = 0;
                    AddrCode.AddrMem.AddrMem.noMerging = 0;
                    // When all five bytes of the first area's finance number are zero, the
                    // city/state lookup produced no usable area. The zip-move lookup is then tried
                    // before any search, but only if the first three input ZIP bytes are nonzero
                    // and the first is not a space.
                    if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[0] == 0 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[1] == 0 &&
                        AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[2] == 0 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[3] == 0 &&
                        AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[4] == 0)
                    {
                        if (AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0 && AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[1] != 0 &&
                            AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[2] != 0 && AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 32)
                        {
                            // The five ZIP characters are parsed as an integer and stored as its
                            // four BitConverter bytes. For example, the text 12345 becomes the
                            // bytes of the int 12345, not the ASCII digits. Text that is not a
                            // number throws FormatException, and the catch block turns the record
                            // into a fallback line.
                            AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, 0, 5)));
                            //ZipMove module calall here
                            ////// Zipmove change - Bug 630 /////////
                            Matching.CytaLixMoveMatching.CytaLixMoveMatching.FindZipMove(AddrCode.AddrMem.AddrMem.inData, ref localMatchData, AddrCode.AddrMem.AddrMem.inDataInfo, ref localCorrData,
                                ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct);
                            // If the first three bytes of output_zipcode now differ from mod, the
                            // counters restart, oldParser is set and DataDecom is cleared. The
                            // search then runs over the areas the zip move produced, and the later
                            // zip-move branches are skipped.
                            if (CytaLixCommon.CompareBytes(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3) != 0)
                            {
                                matchCnt = 0;
                                zipIndex = 0;
                                oldParser = true;
                                DataDecom.DataDecom.Clear();
                            }
                        }
                    }
           
                    // When the parser has set mList2 to 100, the whole search and all its
                    // fallbacks are skipped and Retcc is set to 10 instead. GetMatchRecord still
                    // runs afterwards.
                    if (!(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.mList2 == 100))
                    {
                        // Searches the candidate areas one by one. Several fallback branches below
                        // set matchCnt and zipIndex back to zero, which runs the whole search
                        // again with changed parse data.
                        while (matchCnt < cntZipCode)
                        {
                            // Locates the compressed data for area zipIndex. If it is not found,
                            // the loop ends at once and none of the fallbacks below run for this
                            // record.
                            if (!DataDecom.DataDecom.GetCompressDataOffset(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, Convert.ToInt16(zipIndex), AddrCode.AddrMem.AddrMem.inDataInfo))
                            {
                                break;
                            }

                            // Searches the located area for the parsed address and keeps the
                            // candidates for GetMatchRecord.
                            DataDecom.DataDecom.SearchAddr(AddrCode.AddrMem.AddrMem.inDataInfo, Convert.ToInt16(zipIndex));
                            matchCnt++;
                            // GetNextfinance moves zipIndex to the next area. A return value of 0
                            // means there is no further area, so matchCnt is set to cntZipCode to
                            // end the pass; otherwise DataDecom is cleared for the next area. For
                            // example, with cntZipCode 3, areas are searched until three have been
                            // tried or GetNextfinance returns 0, whichever comes first.
                            if (matchCnt != 0)
                            {
                                if (AccuCityStateLkp.AccuCityStateLkp.GetNextfinance(ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, ref zipIndex) == 0)
                                    matchCnt = (Int16)cntZipCode;
                                else
                                    DataDecom.DataDecom.Clear();
                            }
                            // dualAddrProcessing is set while the second street of a dual address
                            // is being searched. It is cleared here once that pass has used up
                            // every area.
                            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrProcessing && matchCnt >= cntZipCode)
                                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrProcessing = false;
                            // Once a pass is over, a record flagged as a dual address, as having
                            // extra data in the address, or as a dual address line takes these
                            // fallbacks. The alias lookup comes first; after that comes a re-parse
                            // or a switch to the second street.
                            if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddr || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.extraDataInAddr || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrLine) && matchCnt >= cntZipCode)
                            {  // check noMerging; 
                                // The alias lookup is tried only while the record is not yet an
                                // alias address.
                                if (matchCnt >= cntZipCode && !AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr)
                                {
                                    // aliasRecordFound is cleared before CheckAliasRecords tests
                                    // for an alias of the parsed street, and GetAliasRecord then
                                    // loads it. When nMatchRecords is 0, the record is marked as
                                    // an alias address, so a later pass no longer takes this
                                    // branch.
                                    AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = false;
                                    if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.CheckAliasRecords())
                                    {
                                        AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.GetAliasRecord();
                                        if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.nMatchRecords == 0)
                                        {
                                            AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = true;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr = true;
                                        }
                                        // The search starts again from the first area using the
                                        // name now in ppnam, and recData.sStreetName is set to
                                        // that name.
                                        matchCnt = 0;
                                        zipIndex = 0;
                                        // Finds the last nonzero character among the 28 characters
                                        // of ppnam. Trailing zeros are left out but trailing
                                        // spaces are kept; an all-zero name gives duldx -1 and an
                                        // empty string.
                                        duldx = 27;
                                        for (; duldx >= 0; duldx--)
                                        {
                                            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[duldx] != 0)
                                                break;
                                        }
                                        AddrCode.AddrMem.AddrMem.recData.sStreetName = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1), 0, duldx + 1);
                                        AddrCode.AddrMem.AddrMem.recData.sStreetName.Trim();
                                        // Clears the first 100 soundex IDs kept by DataDecom and
                                        // the first character of each of the seven alternate
                                        // names, ppnam1 to ppnam7, so nothing from the earlier
                                        // pass is reused. aliasRecordFound is also set on the
                                        // parser record.
                                        Array.Clear(DataDecom.DataDecom.preSndxID, 0, 100);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam3[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam4[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam5[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam6[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam7[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasRecordFound = true;
                                    }
                
                                    else if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duname[0] == 0)
                                    {
                                        if (AddrCode.AddrMem.AddrMem.noMerging == 1 || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrLine)
                                        {
                                            // noMerging is set to 1 here and is reset only at the
                                            // start of the next record.
                                            AddrCode.AddrMem.AddrMem.noMerging = 1;
                                            // The line is parsed again from inData. dualAddr is
                                            // cleared and suiteLink and reformat are set between
                                            // SetAddress and Copy; then the counters restart and
                                            // BuildRec refreshes recData for the new pass.
                                            AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddr = false;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.suiteLink = true;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = true;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                                            matchCnt = 0;
                                            zipIndex = 0;
                                            BuildRec();
                                            DataDecom.DataDecom.Clear();

                                        }
                                        else if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.extraDataInAddr)
                                        {
                                            AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.extraDataInAddr = false;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddr = false;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.suiteLink = true;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = true;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                                            matchCnt = 0;
                                            zipIndex = 0;
                                            BuildRec();
                                            DataDecom.DataDecom.Clear();
                                        }
                                    }
                                    else
                                    {
                                        // Switches to the second street of a dual address. All
                                        // soundex IDs are cleared, dualAddrProcessing and reformat
                                        // are set, and the search starts again from the first
                                        // area. The first primary number is moved to ppnum1, and
                                        // ppnum is refilled from dupnum, or from duppnumA when
                                        // dupnum is empty or starts with a space.
                                        Array.Clear(DataDecom.DataDecom.preSndxID, 0, DataDecom.DataDecom.preSndxID.Length);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrProcessing = true;
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = true;
                                        matchCnt = 0;
                                        zipIndex = 0;
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1);
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum);
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum);
                                        if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum[0] == 0) || (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum[0] == ' '))
                                            CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duppnumA);
                                        else
                                        {
                                            CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum);
                                            // If the parsed primary number begins with a letter,
                                            // ppnum_parse is cleared and refilled from the first
                                            // ten characters of the new ppnum.
                                            if (char.IsLetter((char)(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[0])))
                                            {
                                                Array.Clear(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0, 10);
                                                Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0);
                                            }
                                            // When the first psnumAlen bytes of psnumA equal those
                                            // of the new ppnum_parse, psnumA is cleared and its
                                            // length set to 0, so the same text is not kept as a
                                            // secondary number as well.
                                            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen > 0)
                                            {
                                                if (CytaLixCommon.CompareBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen) == 0)
                                                {
                                                    Array.Clear(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA, 0, (int)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen);
                                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                                                }
                                            }
                                        }
                                        // BuildWordDec works on the first 10 characters of ppnum
                                        // and writes ppnumdesc, ppnum1, ppnum1Type and ppre1
                                        // through its ref parameters.
                                        TelreTixTools.CTelreTixTools.BuildWordDec(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 10, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumdesc, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1Type, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord);
                                        // The second street name, duname, becomes ppnam, and
                                        // duname and dupnum are emptied. A later pass then finds
                                        // duname empty and takes the re-parse branch above
                                        // instead.
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duname);
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duname);
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum);
                                        // For Puerto Rico the alternate names get prefixed forms
                                        // of the new street: ppnam1 becomes CALLE and a space
                                        // followed by ppnam, and ppnam2 becomes AVE and a space
                                        // followed by ppnam.
                                        if (AddrCode.Parser.CAccuParser.PuertoRico)  //Scenario PR 00927
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1);
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[0] = 'C';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[1] = 'A';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[2] = 'L';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[3] = 'L';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[4] = 'E';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[5] = ' ';
                                            CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam);
                                            CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2);
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[0] = 'A';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[1] = 'V';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[2] = 'E';
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[3] = ' ';
                                            CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam);
                                        }
                                        // dualAddr is cleared. BuildRec is not called in this
                                        // branch, so recData's primary number, street name and
                                        // secondary number are rebuilt here from the swapped
                                        // fields.
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddr = false;
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = true;
                                        AddrCode.AddrMem.AddrMem.recData.sPrimaryLow = "";
                                        // sPrimaryLow keeps the empty value set just above when
                                        // the new ppnum starts with a space or zero. Otherwise it
                                        // runs up to the last nonzero of ppnum's ten characters.
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != ' ' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != 0)
                                        {
                                            duldx = 9;
                                            for (; duldx >= 0; duldx--)
                                            {
                                                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[duldx] != 0)
                                                    break;
                                            }
                                            AddrCode.AddrMem.AddrMem.recData.sPrimaryLow = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, duldx + 1), 0, duldx + 1);
                                            AddrCode.AddrMem.AddrMem.recData.sPrimaryLow.Trim();
                                        }
                                        AddrCode.AddrMem.AddrMem.recData.sStreetName = "";
                                        // The new street name is copied to sStreetName and, as
                                        // ASCII, to the 28 bytes of ppnam_parse, which are cleared
                                        // first.
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] != ' ' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] != 0)
                                        {
                                            duldx = 27;
                                            for (; duldx >= 0; duldx--)
                                            {
                                                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[duldx] != 0)
                                                    break;
                                            }
                                            AddrCode.AddrMem.AddrMem.recData.sStreetName = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1), 0, duldx + 1);
                                            AddrCode.AddrMem.AddrMem.recData.sStreetName.Trim();
                                            Array.Clear(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0, 28);
                                            Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0);
                                        }
                                        AddrCode.AddrMem.AddrMem.recData.sSecondaryLow = "";
                                        // The secondary number is taken from dupsnum up to its
                                        // last character that is neither zero nor a space, at most
                                        // 8 characters. BuildWordDec then fills psnumdesc and
                                        // psnum1 from it.
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[0] != ' ' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[0] != 0)
                                        {
                                            duldx = 7;
                                            for (; duldx >= 0; duldx--)
                                            {
                                                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[duldx] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[duldx] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[duldx] != ' ')
                                                    break;
                                            }
                                            AddrCode.AddrMem.AddrMem.recData.sSecondaryLow = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum, 0, duldx + 1), 0, duldx + 1);
                                            AddrCode.AddrMem.AddrMem.recData.sSecondaryLow.Trim();

                                            TelreTixTools.CTelreTixTools.BuildWordDec(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum, 8, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumdesc, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1Type, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord);
                                        }
                                        // A pre-directional on the second street replaces ppre1,
                                        // and its first two characters are copied to ppre1_parse;
                                        // when there is none, ppre1 is emptied.
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPreDir[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPreDir[0] != ' ')
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1);
                                            CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPreDir);
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0];
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[1] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1];
                                        }
                                        else
                                            CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1);
                                        // The post-directional is handled the same way: duPstDir
                                        // replaces ppst1 and fills ppst1_parse, and otherwise
                                        // ppst1 is emptied.
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPstDir[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPstDir[0] != ' ')
                                        {
                                            CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1);
                                            CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPstDir);
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[0] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0];
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[1] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[1];
                                        }
                                        else
                                            CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1);
                                    }
                                }
                            }
                            else
                            {
                                // All other records also try the alias lookup first once a pass is
                                // over. If CheckAliasRecords finds no alias, and no zip move has
                                // changed the ZIP yet, FindZipMove is tried next.
                                if (matchCnt >= cntZipCode && !AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr)
                                {
                                    AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = false;
                                    if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.CheckAliasRecords())
                                    {
                                        AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.GetAliasRecord();
                                        if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.nMatchRecords == 0)
                                        {
                                            AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = true;
                                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr = true;
                                        }
                                        matchCnt = 0;
                                        zipIndex = 0;
                                        duldx = 27;
                                        for (; duldx >= 0; duldx--)
                                        {
                                            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[duldx] != 0)
                                                break;
                                        }
                                        AddrCode.AddrMem.AddrMem.recData.sStreetName = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1), 0, duldx + 1);
                                        AddrCode.AddrMem.AddrMem.recData.sStreetName.Trim();
                                        Array.Clear(DataDecom.DataDecom.preSndxID, 0, 100);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam3[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam4[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam5[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam6[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam7[0] = '\0';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasRecordFound = true;
                                    }
                                    else if (matchCnt >= cntZipCode && !oldParser)
                                    {
                                        // The first three ZIP bytes are saved in mod before
                                        // FindZipMove, so the comparison after it shows whether
                                        // the record was moved to another ZIP.
                                        Array.Copy(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3);
                                        //ZipMove module calall here
                                        ////// Zipmove change - Bug 630 /////////
                                        Matching.CytaLixMoveMatching.CytaLixMoveMatching.FindZipMove(AddrCode.AddrMem.AddrMem.inData, ref localMatchData, AddrCode.AddrMem.AddrMem.inDataInfo, ref localCorrData,
                                            ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct);
                                        // A changed ZIP restarts the search over the new areas and
                                        // sets oldParser. An unchanged ZIP leaves matchCnt at
                                        // cntZipCode, so the loop ends.
                                        if (CytaLixCommon.CompareBytes(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3) != 0)
                                        {
                                            matchCnt = 0;
                                            zipIndex = 0;
                                            oldParser = true;
                                            DataDecom.DataDecom.Clear();
                                        }
                                    }
                                }
                                else if (matchCnt >= cntZipCode && !oldParser)
                                {
                                    Array.Copy(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3);
                                    //ZipMove module calall here
                                    ////// Zipmove change - Bug 630 /////////
                                    Matching.CytaLixMoveMatching.CytaLixMoveMatching.FindZipMove(AddrCode.AddrMem.AddrMem.inData, ref localMatchData, AddrCode.AddrMem.AddrMem.inDataInfo, ref localCorrData,
                                        ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct);
                                    if (CytaLixCommon.CompareBytes(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3) != 0)
                                    {
                                        matchCnt = 0;
                                        zipIndex = 0;
                                        oldParser = true;
                                        DataDecom.DataDecom.Clear();
                                    }
                                }
                            }
                        }
                    }
                    else
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 10;
                   
                    // GetMatchRecord picks the correction from the candidates gathered in all
                    // passes and returns it as the new localCorrData. It replaces anything
                    // FindZipMove left there.
                    localCorrData = AddrCode.Matcher.Matcher.GetMatchRecord(AddrCode.AddrMem.AddrMem.recData, AddrCode.AddrMem.AddrMem.inDataInfo, localMatchData);

                    // When the result's aliasRecordFound is 2, the original line is parsed again
                    // and the correction and its DPV fields are cleared.
                    if (localCorrData.aliasRecordFound == 2)
                    {
                        AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                        localCorrData.Clear();
                        localCorrData.ClearDPV();
                    }

                    // CheckLLK_StrName decides whether Dphs1Xc0 runs in mode 0 with the input ZIP.
                    // If it does not, the LACS indicator is set to N and both return-code bytes to
                    // the digit 0.
                    if (localCorrData.lacs_status[0] == 'L' && localCorrData.mdIndex == 0)    // lacs found incomplete match, need to check LLK
                    {
                        if (AccuLacsLink.CheckLLK_StrName(localCorrData))
                        {
                            AccuLacsLink.Dphs1Xc0(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, ref localCorrData, 0);
                        }
                        else
                        {
                            localCorrData.lacs_indicator = 'N';
                            localCorrData.lacs_returnCode[0] = (Byte)'0';
                            localCorrData.lacs_returnCode[1] = (Byte)'0';
                        }
                    }
                    // With no add-on and no LACS status of L, a result whose street name begins
                    // with RR copies its 28 bytes into ppnam_parse and ppnam. Dphs1Xc0 then runs
                    // in mode 1 if CheckLLK_InStrName accepts the input record.
                    if ((localCorrData.addon_low[0] == ' ' || localCorrData.addon_low[0] == '\0') && localCorrData.lacs_status[0] != 'L')
                    {
                        if (localCorrData.str_name[0] == 'R' && localCorrData.str_name[1] == 'R')
                        {
                            Array.Copy(localCorrData.str_name, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0, 28);
                            Encoding.ASCII.GetChars(localCorrData.str_name, 0, 28, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0);
                        }
                        if (AccuLacsLink.CheckLLK_InStrName(AddrCode.AddrMem.AddrMem.inData))
                        {
                            AccuLacsLink.Dphs1Xc0(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, ref localCorrData, 1);
                        }
                    }
                    // When at least one component matched and EWSCheck flags the address, the
                    // four-byte add-on fields become spaces. elot, rec_type and the four
                    // carrier-route bytes are zeroed, DPV is cleared, and DPVA1 and r are set to
                    // 1.
                    if (localCorrData.nComponentMatch != 0 && Matching.AccuEarlyWarningSystem.AccuEarlyWarningSystem.EWSCheck(AddrCode.AddrMem.AddrMem.inData, localCorrData, townShipData, ref localMatchData))
                    {
                        Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 4, localCorrData.addon_low, 0);
                        Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 4, localCorrData.addon_high, 0);
                        Array.Clear(localCorrData.elot, 0, localCorrData.elot.Length);
                        Array.Clear(localCorrData.rec_type, 0, localCorrData.rec_type.Length);
                        Array.Clear(localCorrData.carr_rt, 0, 4);
                        localCorrData.ClearDPV();
                        localCorrData.DPVA1 = '1';
                        localCorrData.r = '1';
                    }
                    // RdiXc0 runs whenever the first add-on byte is not a space; a zero byte also
                    // counts as not a space.
                    if (!(localCorrData.addon_low[0] == ' '))
                    {
                        AccuLacsLink.RdiXc0(ref localCorrData);
                    }
                    // Without a zip-move match and with an empty carrier route, the output ZIP
                    // becomes the first five input ZIP characters, or five spaces when izipcLen is
                    // under 5. For example, an input ZIP of 9 characters gives its first 5.
                    if (localMatchData.zipmoveMatch == 0 && (localCorrData.carr_rt[0] == ' ' || localCorrData.carr_rt[0] == '\0'))
                    {
                        if (AddrCode.AddrMem.AddrMem.inData.izipcLen >= 5)
                            Array.Copy(AddrCode.AddrMem.AddrMem.inData.izipc, 0, localCorrData.zip_code, 0, 5);
                        else
                            Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 5, localCorrData.zip_code, 0);
                    }
                    // A carrier route of R777 sets DPVR7 to 1. When m_R777Value is 0, both
                    // four-byte add-on fields are also set to spaces.
                    if (localCorrData.carr_rt[0] == 'R' && localCorrData.carr_rt[1] == '7' && localCorrData.carr_rt[2] == '7' && localCorrData.carr_rt[3] == '7')
                    {
                        localCorrData.DPVR7 = '1';
                        if (AddrCode.AddrMem.AddrMem.m_R777Value == 0)
                        {
                            localCorrData.addon_low[0] = (byte)' ';
                            localCorrData.addon_low[1] = (byte)' ';
                            localCorrData.addon_low[2] = (byte)' ';
                            localCorrData.addon_low[3] = (byte)' ';
                            localCorrData.addon_high[0] = (byte)' ';
                            localCorrData.addon_high[1] = (byte)' ';
                            localCorrData.addon_high[2] = (byte)' ';
                            localCorrData.addon_high[3] = (byte)' ';
                        }
                    }
                    // UpdateRecord writes the correction, the input and the match data into outRec
                    // at the layout offsets. It writes over the parse fields that UpdateParseInfo
                    // put there.
                    BuildRecord.BuildRecord.UpdateRecord(localCorrData, AddrCode.AddrMem.AddrMem.inData, localMatchData, ref outRec, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, AddrCode.AddrMem.AddrMem.inDataInfo);
                    // Only in fixed-width mode is the elapsed time put into the errors field. Text
                    // shorter than errorsLen is written whole, and longer text is cut to errorsLen
                    // characters. For example, 12 ms becomes the 2-character text 12 at errorsLoc.
                    if (AddrCode.AddrMem.AddrMem.seperatorChar == 0)
                    {
                        TimeSpan endTime = DateTime.Now.TimeOfDay;
                        TimeSpan duration = endTime - startTimespan;
                        recordTime = string.Format("{0}", duration.TotalMilliseconds);
                        recordTime.Trim();
                        if (recordTime.Length < DataLayout.DataLayout.dbfHdr.errorsLen)
                        {
                            if (AddrCode.AddrMem.AddrMem.seperatorChar != 0 && AddrCode.AddrMem.AddrMem.outputFileNameGiven == 1)
                                Encoding.ASCII.GetBytes(recordTime, 0, recordTime.Length, outRec, (DataLayout.DataLayout.dbfHdr.errorsLoc + 1));
                            else
                                Encoding.ASCII.GetBytes(recordTime, 0, recordTime.Length, outRec, (int)DataLayout.DataLayout.dbfHdr.errorsLoc);
                        }
                        else
                        {
                            if (AddrCode.AddrMem.AddrMem.seperatorChar != 0 && AddrCode.AddrMem.AddrMem.outputFileNameGiven == 1)
                                Encoding.ASCII.GetBytes(recordTime, 0, DataLayout.DataLayout.dbfHdr.errorsLen - 2, outRec, (DataLayout.DataLayout.dbfHdr.errorsLoc + 1));
                            else
                                Encoding.ASCII.GetBytes(recordTime, 0, (int)DataLayout.DataLayout.dbfHdr.errorsLen, outRec, (int)DataLayout.DataLayout.dbfHdr.errorsLoc);
                        }
                    }
                    // Every record is written, matched or not, so the output keeps one line per
                    // input line.
                    // With a separator the fixed-width record is turned into its delimited line first.
                    if (AddrCode.AddrMem.AddrMem.seperatorChar != 0) DbaseWrite.updateOutData(ref outRec);
                    // WriteBuffer appends the finished record to the output opened by
                    // DbaseWrite.Init.
                    DbaseWrite.WriteBuffer(outRec);
                }
                catch (Exception e)
                {
                    // An exception anywhere in the record is logged with the record's inputs and
                    // stack trace. An initialised, empty correction is then written through
                    // UpdateRecord, so the output still gets a line for the record.
                    log.Debug("DataProcess() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                    log.Debug("DataProcess() " + e.StackTrace + "\r\n");
                    localCorrData.Init();
                    BuildRecord.BuildRecord.UpdateRecord(localCorrData, AddrCode.AddrMem.AddrMem.inData, localMatchData, ref outRec, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, AddrCode.AddrMem.AddrMem.inDataInfo);
                    // The elapsed time goes into the errors field at errorsLoc in both modes. The
                    // nested try catches a write that falls outside outRec and logs errorsLoc and
                    // the buffer length instead.
                    TimeSpan endTime = DateTime.Now.TimeOfDay;
                    TimeSpan duration = endTime - startTimespan;
                    recordTime = string.Format("{0}", duration.TotalMilliseconds);
                    recordTime = recordTime.Trim();
  
                    try
                    {
                        if (recordTime.Length < DataLayout.DataLayout.dbfHdr.errorsLen)
                        {
                            Encoding.ASCII.GetBytes(recordTime, 0, recordTime.Length, outRec, (int)DataLayout.DataLayout.dbfHdr.errorsLoc);
                        }
                        else
                            Encoding.ASCII.GetBytes(recordTime, 0, (int)DataLayout.DataLayout.dbfHdr.errorsLen, outRec, (int)DataLayout.DataLayout.dbfHdr.errorsLoc);
                    }
                    catch (Exception)
                    {
                        log.Debug("2nd try => DataProcess() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                        log.Debug("2nd try => DataProcess()  dbfhdr.errorsLoc => " + DataLayout.DataLayout.dbfHdr.errorsLoc + " outRec.Length => " + outRec.Length);

                    }
                    // The fallback record is written straight to DbaseWrite without passing
                    // through updateOutData.
                    DbaseWrite.WriteBuffer(outRec);
                    if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                    {
                        // With debugging on, sendbnk is overwritten with the ASCII letters C and
                        // R, and those two bytes are written to the debug stream.
                        sendbnk[0] = 0x43;
                        sendbnk[1] = 0x52;
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(sendbnk, 0, 2);
                    }
                    // FormatException and every other exception both go on to the next read, since
                    // the continue and the end of the loop body lead to the same check. Only
                    // ReadBuffer returning false ends the run.
                    if (e is FormatException) continue;
                }
            }
            // The output is closed first, then the debug streams when debugging is on, and the
            // input last.
            DbaseWrite.Close();
            if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
            {
                AddrCode.AddrMem.AddrMem.iAZDebugFs[0].Close();
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Close();
            }
            FileRead.Close();
            return true;
        }



        /// <summary>
        /// Looks up the street held in the fixed layout of inData within its city and state,
        /// ignoring any ZIP. It visits every finance area found and passes each one's soundex and
        /// community data through DataDecom, using a buffer of the output record's length. Nothing
        /// is searched or matched, no output record is written here, and the method returns true.
        /// </summary>
        public static  Boolean StreetProcess(string filename, Byte[] inData)
        {
            string inputFile = "";
            Byte[] inRecFile = new Byte[602];
            Byte[] templine = new Byte[602];
            char[] tempOutRec = new char[602];
            Byte[] sendbnk = new Byte[2];
            Byte[] startTime = new Byte[9];
            sendbnk[0] = 0x0d;
            sendbnk[1] = 0x0a;
            Boolean oldParser = false;
            inputFile = filename;
            int cntZipCode = 0;
            int zipIndex = 0;
            int matchCnt = 0;

            string recordTime = "                ";
            DateTime startTimespan = DateTime.Now;

            DataLayout.DataLayout.ACCU_ADDR_REC localCorrData = new DataLayout.DataLayout.ACCU_ADDR_REC();
            localCorrData.Init();
            DbaseWrite.Init(filename);
            // outRec1 is dbfTotal bytes long and is handed to GetStreetComData for each area.
            Byte[] outRec1 = new Byte[DataLayout.DataLayout.dbfHdr.dbfTotal];

            //set up for cytalix
            AddrCode.AddrMem.AddrMem.m_Debug = 0;
            AddrCode.AddrMem.AddrMem.inDataInfo.clearData();
            DataLayout.DataLayout.AccuMatchingData localMatchData = new DataLayout.DataLayout.AccuMatchingData();
            localMatchData.clearData();
            DataLayout.DataLayout.AccuEWS townShipData = new DataLayout.DataLayout.AccuEWS();
            townShipData.clearData();
            int ret;
            bool done = false;
            Int16 duldx = 0;
            Byte[] mod = new Byte[3];
            // Init clears the zip-code, remove and match state before the single lookup.
            Init();
            AddrCode.AddrMem.AddrMem.recCnt = 0;
            // The body runs once: done is set at the start of the try, so even the continue after
            // a FormatException ends the loop.
            while (!done)
            {
                try
                {
                    startTimespan = DateTime.Now;
                    done = true;
                    AddrCode.AddrMem.AddrMem.inDataInfo.clearData();
                    localMatchData.clearData();
                    AddrCode.AddrMem.AddrMem.rmID = 0;
                    AddrCode.AddrMem.AddrMem.recCnt++;
                    AddrCode.DataLayout.DataLayout.AddressInfo.recordnumber = AddrCode.AddrMem.AddrMem.recCnt;
                    zipIndex = 0;
                    cntZipCode = 0;
                    // The inData layout read here is bytes 0-1 pre-directional, 2-29 street name,
                    // 30-33 suffix, 34-35 post-directional, 36-63 city and 64-65 state. City and
                    // state are copied one byte in, because byte 0 of inCity and inState holds the
                    // length.
                    Array.Copy(inData, 36, AddrCode.AccuCityStateParse.AccuCityStateParse.inCity, 1, 28);
                    Array.Copy(inData, 64, AddrCode.AccuCityStateParse.AccuCityStateParse.inState, 1, 2);
                    // Finds the last city byte that is neither a space nor zero. For example,
                    // AUSTIN padded to 28 bytes stops at index 5 and gives a length of 6; an
                    // all-blank city gives 0.
                    duldx = 27;
                    for (; duldx >= 0; duldx--)
                    {
                        if ((inData[(duldx + 36)] != 32) && ((inData[(duldx + 36)] != 0x00)))
                            break;
                    }
                    AddrCode.AccuCityStateParse.AccuCityStateParse.inCity[0] = Convert.ToByte(duldx + 1);
                    // The state length is always set to 2, whatever the two state bytes hold.
                    AddrCode.AccuCityStateParse.AccuCityStateParse.inState[0] = Convert.ToByte(2);
                    // The first five ZIP bytes are cleared, so AccuZ4CityState selects areas from
                    // city and state alone.
                    Array.Clear(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, 0, 5);
                    AddrCode.AccuCityStateLkp.AccuCityStateLkp.AccuZ4CityState(AddrCode.AccuCityStateParse.AccuCityStateParse.inCity, AddrCode.AccuCityStateParse.AccuCityStateParse.inState,
                        AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, 0, ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, ref cntZipCode, ref AddrCode.AddrMem.AddrMem.recData,
                        ref AddrCode.AddrMem.AddrMem.inDataInfo);
                    oldParser = false;
                    // The parser record is filled straight from inData instead of through
                    // SetAddress; Copy and BuildRec then run as they do after a parse.
                    Array.Copy(inData, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, 0, 2);
                    Array.Copy(inData, 2, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, 28);
                    Array.Copy(inData, 30, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1, 0, 4);
                    Array.Copy(inData, 34, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1, 0, 2);
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr = false;
                    BuildRec();
 
                    DataDecom.DataDecom.Clear();
                    Matcher.Matcher.InitMatch();
                    AddrCode.AddrMem.AddrMem.iteration = 0;
                    matchCnt = 0;

                    // Each area found for the city and state is visited in turn. There is no
                    // address search and no fallback here.
                    while (matchCnt < cntZipCode)
                    {
                        if (!DataDecom.DataDecom.GetCompressDataOffset(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, Convert.ToInt16(zipIndex), AddrCode.AddrMem.AddrMem.inDataInfo))
                        {
                            break;
                        }
                        //soundex
                        DataDecom.DataDecom.RetrieveSoundxData(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 1, AddrCode.AddrMem.AddrMem.inDataInfo, 1);

                        //community 
                        DataDecom.DataDecom.GetStreetComData(outRec1, AddrCode.AddrMem.AddrMem.inDataInfo, 1);
                    
                        matchCnt++;
                        if (matchCnt != 0)
                        {
                            // As in DataProcess, a return value of 0 from GetNextfinance ends the
                            // walk; otherwise DataDecom is cleared for the next area.
                            if (AccuCityStateLkp.AccuCityStateLkp.GetNextfinance(ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, ref zipIndex) == 0)
                                matchCnt = (Int16)cntZipCode;
                            else
                                DataDecom.DataDecom.Clear();
                        }
                    }
                }
                catch (Exception e)
                {

                    // Failures are logged with the inputs and stack trace. No record or timing is
                    // written, and the method still returns true after closing DbaseWrite.
                    log.Debug("StreetProcess() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                    log.Debug("StreetProcess() " + e.StackTrace + "\r\n");

                    localCorrData.Init();

                    DateTime endTime = DateTime.Now;
                    TimeSpan duration = endTime - startTimespan;


                    // Debugging was turned off at the start of this method, so this write happens
                    // only if another call switches it back on.
                    if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                    {
                        sendbnk[0] = 0x43;
                        sendbnk[1] = 0x52;
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(sendbnk, 0, 2);
                    }

                    if (e is FormatException) continue;
                }
            }
            // DbaseWrite is closed. The input file is not closed here because this method never
            // opens one.
            DbaseWrite.Close();
            if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
            {
                AddrCode.AddrMem.AddrMem.iAZDebugFs[0].Close();
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Close();
            }
            return true;
        }


        /// <summary>
        /// Corrects the one record already in AddrMem.inData and writes the result into the
        /// caller's outRec. It follows one iteration of DataProcess, with three differences:
        /// extraDataInAddr alone does not start the dual-address fallbacks, the early-warning reset
        /// also needs an add-on that is not blank, and no timing is written. It returns false after
        /// an exception, once an empty correction has been written into outRec.
        /// </summary>
        public static  Boolean AddrProcess(ref Byte[] outRec)
        {
            // AddressInputs is built from the record the caller placed in inData before anything
            // is reset.
            AddrCode.AddrMem.AddrMem.addressInputs = new AddressInputs(AddrCode.AddrMem.AddrMem.inData);
            Byte[] inRecFile = new Byte[602];
            Byte[] templine = new Byte[602];
            char[] tempOutRec = new char[602];
            Byte[] sendbnk = new Byte[2];
            Byte[] startTime = new Byte[9];
            sendbnk[0] = 0x0d;
            sendbnk[1] = 0x0a;
            Boolean oldParser = false;
            int cntZipCode = 0;
            int zipIndex = 0;
            string recordTime = "                ";
            int matchCnt = 0;

            DataLayout.DataLayout.ACCU_ADDR_REC localCorrData = new DataLayout.DataLayout.ACCU_ADDR_REC();
            localCorrData.Init();
            AddrCode.AddrMem.AddrMem.inDataInfo.clearData();
            DataLayout.DataLayout.AccuMatchingData localMatchData = new DataLayout.DataLayout.AccuMatchingData();
            localMatchData.clearData();
            DataLayout.DataLayout.AccuEWS townShipData = new DataLayout.DataLayout.AccuEWS();
            townShipData.clearData();
            int ret;
            bool done = false;
            Int16 duldx = 0;
            Byte[] mod = new Byte[3];
            // Init resets recCnt among other things, so recordnumber is always 1 for a record
            // handled here.
            Init();
            AddrCode.AddrMem.AddrMem.recCnt = 0;
            try
            {
                AddrCode.AddrMem.AddrMem.inDataInfo.clearData();
                localMatchData.clearData();
                AddrCode.AddrMem.AddrMem.rmID = 0;
                AddrCode.AddrMem.AddrMem.recCnt++;
                // With debugging on, a new file, temp123.dre, is created in m_WorkLocation for
                // this record; FileMode.Create replaces any earlier one. It must be open before
                // BuildRec runs, because BuildRec writes to it.
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    string temp1;
                    temp1 = AddrCode.AddrMem.AddrMem.m_WorkLocation + "temp123.dre";
                    AddrCode.AddrMem.AddrMem.iAZDebugFs[0] = new FileStream(temp1, FileMode.Create, FileAccess.Write, FileShare.Read);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0] = new BinaryWriter(AddrCode.AddrMem.AddrMem.iAZDebugFs[0]);
                }
                AddrCode.DataLayout.DataLayout.AddressInfo.recordnumber = AddrCode.AddrMem.AddrMem.recCnt;
                zipIndex = 0;
                cntZipCode = 0;
                // The same parsing and city/state lookup as in DataProcess, filling
                // AccuCityStateParse's fields and Get_ZipCode_Struct.
                AddrCode.AccuCityStateParse.AccuCityStateParse.ParseLastLine(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                AddrCode.AccuCityStateLkp.AccuCityStateLkp.AccuZ4CityState(AddrCode.AccuCityStateParse.AccuCityStateParse.inCity, AddrCode.AccuCityStateParse.AccuCityStateParse.inState, AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, 0, ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, ref cntZipCode, ref AddrCode.AddrMem.AddrMem.recData, ref AddrCode.AddrMem.AddrMem.inDataInfo);

                oldParser = false;

                // SetAddress and Copy parse the street line. UpdateParseInfo then blanks the
                // caller's outRec and writes the parse into it.
                AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr = false;
                UpdateParseInfo(ref outRec);
                // The finance count is stored in its byte field only when it is below 256.
                if (cntZipCode < 256)
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.financeCnt = Convert.ToByte(cntZipCode);
                BuildRec();
                DataDecom.DataDecom.Clear();
                Matcher.Matcher.InitMatch();
                AddrCode.AddrMem.AddrMem.iteration = 0;
                matchCnt = 0;


                AddrCode.AddrMem.AddrMem.noMerging = 0;
                // When the first finance number is all zeros and the input ZIP's first three bytes
                // are nonzero and the first is not a space, the zip-move lookup runs before the
                // search. int.Parse throws FormatException for a ZIP that is not a number, and
                // that sends the record to the catch block.
                if (AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[0] == 0 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[1] == 0 &&
                    AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[2] == 0 && AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[3] == 0 &&
                    AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_financenum[4] == 0)
                {
                    if (AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0 && AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[1] != 0 &&
                        AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[2] != 0 && AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 32)
                    {
                        AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode = BitConverter.GetBytes(int.Parse(Encoding.ASCII.GetString(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, 0, 5)));
                        //ZipMove module calall here
                        ////// Zipmove change - Bug 630 /////////
                        Matching.CytaLixMoveMatching.CytaLixMoveMatching.FindZipMove(AddrCode.AddrMem.AddrMem.inData, ref localMatchData, AddrCode.AddrMem.AddrMem.inDataInfo, ref localCorrData,
                            ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct);
                        // A changed ZIP restarts the counters and sets oldParser, so the later
                        // zip-move branches are skipped.
                        if (CytaLixCommon.CompareBytes(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3) != 0)
                        {
                            matchCnt = 0;
                            zipIndex = 0;
                            oldParser = true;
                            DataDecom.DataDecom.Clear();
                        }
                    }
                }

                // An mList2 of 100 skips the search and sets Retcc to 10.
                if (!(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.mList2 == 100))
                {
                    // The same area-by-area search as in DataProcess. Fallbacks set matchCnt and
                    // zipIndex to zero to run it again.
                    while (matchCnt < cntZipCode)
                    {
                        if (!DataDecom.DataDecom.GetCompressDataOffset(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, Convert.ToInt16(zipIndex), AddrCode.AddrMem.AddrMem.inDataInfo))
                        {
                            break;
                        }

                        DataDecom.DataDecom.SearchAddr(AddrCode.AddrMem.AddrMem.inDataInfo, Convert.ToInt16(zipIndex));
                        matchCnt++;
                        if (matchCnt != 0)
                        {
                            // A return value of 0 from GetNextfinance ends the pass by setting
                            // matchCnt to cntZipCode.
                            if (AccuCityStateLkp.AccuCityStateLkp.GetNextfinance(ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, ref zipIndex) == 0)
                                matchCnt = (Int16)cntZipCode;
                            else
                                DataDecom.DataDecom.Clear();
                        }
                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrProcessing && matchCnt >= cntZipCode)
                            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrProcessing = false;
                        // Here only dualAddr or dualAddrLine select the dual-address fallbacks. A
                        // record with extra data in the address but neither flag takes the alias
                        // and zip-move path below instead.
                        if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddr || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrLine) && matchCnt >= cntZipCode)
                        {  // check noMerging; 
                            if (matchCnt >= cntZipCode && !AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr)
                            {
                                AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = false;
                                // The alias lookup comes first. With nMatchRecords 0 the record
                                // becomes an alias address, and the search restarts with ppnam as
                                // the street name.
                                if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.CheckAliasRecords())
                                {
                                    AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.GetAliasRecord();
                                    if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.nMatchRecords == 0)
                                    {
                                        AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = true;
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr = true;
                                    }
                                    matchCnt = 0;
                                    zipIndex = 0;
                                    duldx = 27;
                                    for (; duldx >= 0; duldx--)
                                    {
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[duldx] != 0)
                                            break;
                                    }
                                    AddrCode.AddrMem.AddrMem.recData.sStreetName = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1), 0, duldx + 1);
                                    AddrCode.AddrMem.AddrMem.recData.sStreetName.Trim();
                                    Array.Clear(DataDecom.DataDecom.preSndxID, 0, 100);
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam3[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam4[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam5[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam6[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam7[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasRecordFound = true;
                                }
                                else if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duname[0] == 0)
                                {
                                    if (AddrCode.AddrMem.AddrMem.noMerging == 1 || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrLine)
                                    {
                                        AddrCode.AddrMem.AddrMem.noMerging = 1;
                                        AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddr = false;
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.suiteLink = true;
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = true;
                                        matchCnt = 0;
                                        zipIndex = 0;
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                                        BuildRec();
                                        DataDecom.DataDecom.Clear();
                                    }
                                }
                                else
                                {
                                    // Switch to the second street, as in DataProcess: the primary
                                    // number moves to ppnum1, ppnum is refilled from dupnum or
                                    // duppnumA, duname becomes the street, and the search
                                    // restarts.
                                    Array.Clear(DataDecom.DataDecom.preSndxID, 0, DataDecom.DataDecom.preSndxID.Length);
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddrProcessing = true;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = true;
                                    matchCnt = 0;
                                    zipIndex = 0;
                                    CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1);
                                    CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum);
                                    CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum);
                                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum[0] == 0) || (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum[0] == ' '))
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duppnumA);
                                    else
                                    {
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum);
                                        if (char.IsLetter((char)(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[0])))
                                        {
                                            Array.Clear(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0, 10);
                                            Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, 10, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0);
                                        }
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen > 0)
                                        {
                                            // psnumA is dropped when its first psnumAlen bytes
                                            // equal the new parsed primary number.
                                            if (CytaLixCommon.CompareBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen) == 0)
                                            {
                                                Array.Clear(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumA, 0, (int)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen);
                                                AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumAlen = 0;
                                            }
                                        }
                                    }
                                    TelreTixTools.CTelreTixTools.BuildWordDec(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 10, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumdesc, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1Type, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord);
                                    CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam);
                                    CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duname);
                                    CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duname);
                                    CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupnum);
                                    // For Puerto Rico, ppnam1 becomes CALLE and a space followed
                                    // by the street, and ppnam2 becomes AVE and a space followed
                                    // by the street.
                                    if (AddrCode.Parser.CAccuParser.PuertoRico)  //Scenario PR 00927
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[0] = 'C';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[1] = 'A';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[2] = 'L';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[3] = 'L';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[4] = 'E';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[5] = ' ';
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam);
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[0] = 'A';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[1] = 'V';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[2] = 'E';
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[3] = ' ';
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam);
                                    }
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dualAddr = false;
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.reformat = true;
                                    // recData's primary number, street name and secondary number
                                    // are rebuilt here from the swapped fields, because BuildRec
                                    // is not called in this branch.
                                    AddrCode.AddrMem.AddrMem.recData.sPrimaryLow = "";
                                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != ' ' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != 0)
                                    {
                                        duldx = 9;
                                        for (; duldx >= 0; duldx--)
                                        {
                                            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[duldx] != 0)
                                                break;
                                        }
                                        AddrCode.AddrMem.AddrMem.recData.sPrimaryLow = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, duldx + 1), 0, duldx + 1);
                                        AddrCode.AddrMem.AddrMem.recData.sPrimaryLow.Trim();
                                    }
                                    AddrCode.AddrMem.AddrMem.recData.sStreetName = "";
                                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] != ' ' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] != 0)
                                    {
                                        duldx = 27;
                                        for (; duldx >= 0; duldx--)
                                        {
                                            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[duldx] != 0)
                                                break;
                                        }
                                        AddrCode.AddrMem.AddrMem.recData.sStreetName = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1), 0, duldx + 1);
                                        AddrCode.AddrMem.AddrMem.recData.sStreetName.Trim();
                                        Array.Clear(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0, 28);
                                        Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0);
                                    }
                                    AddrCode.AddrMem.AddrMem.recData.sSecondaryLow = "";
                                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[0] != ' ' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[0] != 0)
                                    {
                                        duldx = 7;
                                        for (; duldx >= 0; duldx--)
                                        {
                                            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[duldx] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[duldx] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum[duldx] != ' ')
                                                break;
                                        }
                                        AddrCode.AddrMem.AddrMem.recData.sSecondaryLow = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum, 0, duldx + 1), 0, duldx + 1);
                                        AddrCode.AddrMem.AddrMem.recData.sSecondaryLow.Trim();

                                        TelreTixTools.CTelreTixTools.BuildWordDec(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.dupsnum, 8, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnumdesc, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum1Type, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, ref AddrCode.Parser.CAccuParser.m_rAccuAddrRecord);
                                    }
                                    // Second-address directionals replace ppre1 and ppst1 and
                                    // their parse bytes; a missing directional empties the field.
                                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPreDir[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPreDir[0] != ' ')
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1);
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPreDir);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0];
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[1] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[1];
                                    }
                                    else
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1);
                                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPstDir[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPstDir[0] != ' ')
                                    {
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1);
                                        CAccuTools.CAccuTools.CharArrayCat(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.duPstDir);
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[0] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0];
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[1] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[1];
                                    }
                                    else
                                        CAccuTools.CAccuTools.ClearCharArray(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1);
                                }
                            }
                        }
                        else
                        {
                            // Other records try the alias lookup and then FindZipMove once a pass
                            // is over. FindZipMove is skipped after a zip move has already changed
                            // the ZIP.
                            if (matchCnt >= cntZipCode && !AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr)
                            {
                                AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = false;
                                if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.CheckAliasRecords())
                                {
                                    AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.GetAliasRecord();
                                    if (AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.nMatchRecords == 0)
                                    {
                                        AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.aliasRecordFound = true;
                                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasAddr = true;
                                    }
                                    matchCnt = 0;
                                    zipIndex = 0;
                                    duldx = 27;
                                    for (; duldx >= 0; duldx--)
                                    {
                                        if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[duldx] != 0)
                                            break;
                                    }
                                    AddrCode.AddrMem.AddrMem.recData.sStreetName = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0, duldx + 1), 0, duldx + 1);
                                    AddrCode.AddrMem.AddrMem.recData.sStreetName.Trim();
                                    Array.Clear(DataDecom.DataDecom.preSndxID, 0, 100);
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam1[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam2[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam3[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam4[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam5[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam6[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam7[0] = '\0';
                                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.aliasRecordFound = true;
                                }
                                else if (matchCnt >= cntZipCode && !oldParser)
                                {
                                    // mod keeps the first three ZIP bytes from before FindZipMove,
                                    // so a change can be detected afterwards.
                                    Array.Copy(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3);
                                    //ZipMove module calall here
                                    ////// Zipmove change - Bug 630 /////////
                                    Matching.CytaLixMoveMatching.CytaLixMoveMatching.FindZipMove(AddrCode.AddrMem.AddrMem.inData, ref localMatchData, AddrCode.AddrMem.AddrMem.inDataInfo, ref localCorrData,
                                        ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct);
                                    if (CytaLixCommon.CompareBytes(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3) != 0)
                                    {
                                        matchCnt = 0;
                                        zipIndex = 0;
                                        oldParser = true;
                                        DataDecom.DataDecom.Clear();
                                    }
                                }
                            }
                            else if (matchCnt >= cntZipCode && !oldParser)
                            {
                                Array.Copy(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3);
                                //ZipMove module calall here
                                ////// Zipmove change - Bug 630 /////////
                                Matching.CytaLixMoveMatching.CytaLixMoveMatching.FindZipMove(AddrCode.AddrMem.AddrMem.inData, ref localMatchData, AddrCode.AddrMem.AddrMem.inDataInfo, ref localCorrData,
                                    ref AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct);
                                if (CytaLixCommon.CompareBytes(AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[0].output_zipcode, 0, mod, 0, 3) != 0)
                                {
                                    matchCnt = 0;
                                    zipIndex = 0;
                                    oldParser = true;
                                    DataDecom.DataDecom.Clear();
                                }
                            }
                        }
                    }
                }
                else
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Retcc = 10;
                // GetMatchRecord returns the chosen correction, which replaces localCorrData.
                localCorrData = AddrCode.Matcher.Matcher.GetMatchRecord(AddrCode.AddrMem.AddrMem.recData, AddrCode.AddrMem.AddrMem.inDataInfo, localMatchData);
                // An aliasRecordFound of 2 causes the original line to be parsed again and clears
                // the correction and its DPV fields.
                if (localCorrData.aliasRecordFound == 2)
                {
                    AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();
                    localCorrData.Clear();
                    localCorrData.ClearDPV();
                }
                // A LACS status of L with mdIndex 0 runs Dphs1Xc0 in mode 0 when CheckLLK_StrName
                // accepts the result. Otherwise the LACS indicator is set to N and the return code
                // to two 0 digits.
                if (localCorrData.lacs_status[0] == 'L' && localCorrData.mdIndex == 0)    // lacs found incomplete match, need to check LLK
                {
                    if (AccuLacsLink.CheckLLK_StrName(localCorrData))
                    {
                        AccuLacsLink.Dphs1Xc0(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, ref localCorrData, 0);
                    }
                    else
                    {
                        localCorrData.lacs_indicator = 'N';
                        localCorrData.lacs_returnCode[0] = (byte)'0';
                        localCorrData.lacs_returnCode[1] = (byte)'0';
                    }
                }
                // With no add-on and no LACS status of L, a result street beginning with RR is
                // copied into the parser's name fields, and Dphs1Xc0 runs in mode 1 if
                // CheckLLK_InStrName accepts the input.
                if ((localCorrData.addon_low[0] == ' ' || localCorrData.addon_low[0] == '\0') && localCorrData.lacs_status[0] != 'L')
                {
                    if (localCorrData.str_name[0] == 'R' && localCorrData.str_name[1] == 'R')
                    {
                        Array.Copy(localCorrData.str_name, 0, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse, 0, 28);
                        Encoding.ASCII.GetChars(localCorrData.str_name, 0, 28, AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0);
                    }
                    if (AccuLacsLink.CheckLLK_InStrName(AddrCode.AddrMem.AddrMem.inData))
                    {
                        AccuLacsLink.Dphs1Xc0(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, ref localCorrData, 1);
                    }
                }
                // Here the early-warning check runs only when the first add-on byte is neither a
                // space nor zero. When it flags the address, the add-on, elot, rec_type, carrier
                // route and DPV are reset, and DPVA1 and r are set to 1.
                if (localCorrData.nComponentMatch != 0 && (localCorrData.addon_low[0] != ' ') && localCorrData.addon_low[0] != '\0' && Matching.AccuEarlyWarningSystem.AccuEarlyWarningSystem.EWSCheck(AddrCode.AddrMem.AddrMem.inData, localCorrData, townShipData, ref localMatchData))
                {
                    Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 4, localCorrData.addon_low, 0);
                    Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 4, localCorrData.addon_high, 0);
                    Array.Clear(localCorrData.elot, 0, localCorrData.elot.Length);
                    Array.Clear(localCorrData.rec_type, 0, localCorrData.rec_type.Length);
                    Array.Clear(localCorrData.carr_rt, 0, 4);
                    localCorrData.ClearDPV();
                    localCorrData.DPVA1 = '1';
                    localCorrData.r = '1';
                }
                // RdiXc0 runs whenever the first add-on byte is not a space.
                if (!(localCorrData.addon_low[0] == ' '))
                {
                    AccuLacsLink.RdiXc0(ref localCorrData);
                }
                // Without a zip-move match and with an empty carrier route, the output ZIP is the
                // input's first five characters, or five spaces when the input ZIP is shorter.
                if (localMatchData.zipmoveMatch == 0 && (localCorrData.carr_rt[0] == ' ' || localCorrData.carr_rt[0] == '\0'))
                {
                    if (AddrCode.AddrMem.AddrMem.inData.izipcLen >= 5)
                        Array.Copy(AddrCode.AddrMem.AddrMem.inData.izipc, 0, localCorrData.zip_code, 0, 5);
                    else
                        Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 5, localCorrData.zip_code, 0);
                }
                // A carrier route of R777 sets DPVR7, and the add-on is blanked when m_R777Value
                // is 0.
                if (localCorrData.carr_rt[0] == 'R' && localCorrData.carr_rt[1] == '7' && localCorrData.carr_rt[2] == '7' && localCorrData.carr_rt[3] == '7')
                {
                    localCorrData.DPVR7 = '1';
                    if (AddrCode.AddrMem.AddrMem.m_R777Value == 0)
                    {
                        localCorrData.addon_low[0] = (byte)' ';
                        localCorrData.addon_low[1] = (byte)' ';
                        localCorrData.addon_low[2] = (byte)' ';
                        localCorrData.addon_low[3] = (byte)' ';
                        localCorrData.addon_high[0] = (byte)' ';
                        localCorrData.addon_high[1] = (byte)' ';
                        localCorrData.addon_high[2] = (byte)' ';
                        localCorrData.addon_high[3] = (byte)' ';
                    }
                }
                // The correction is written into the caller's outRec. Nothing is sent to
                // DbaseWrite here; the caller owns the record.
                BuildRecord.BuildRecord.UpdateRecord(localCorrData, AddrCode.AddrMem.AddrMem.inData, localMatchData, ref outRec, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, AddrCode.AddrMem.AddrMem.inDataInfo);
                // On an exception, the debug streams opened above are closed by the catch handler.
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFs[0].Close();
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Close();
                }
            }
            catch (Exception e)
            {
                // Logs the failure and closes the debug streams that exist. An empty correction is
                // then written into outRec, so the caller still receives a full record along with
                // the false result.
                log.Debug("AddrProcess() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("AddrProcess() " + e.StackTrace + "\r\n");
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    if (AddrCode.AddrMem.AddrMem.iAZDebugFw[0] != null)
                        AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Close();
                    if (AddrCode.AddrMem.AddrMem.iAZDebugFs[0] != null)
                        AddrCode.AddrMem.AddrMem.iAZDebugFs[0].Close();
                }
                localCorrData.Init();
                BuildRecord.BuildRecord.UpdateRecord(localCorrData, AddrCode.AddrMem.AddrMem.inData, localMatchData, ref outRec, AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct, AddrCode.AddrMem.AddrMem.inDataInfo);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes to filename the street entries listed under the numeric id. A 3-byte count and
        /// 6-byte entries are read from CASS stream 6, and each entry points to a length-prefixed
        /// street name in stream 1. Each written record is 46 bytes: pre-directional 2, street name
        /// 28, suffix 4, post-directional 2 and the id 10. int.Parse throws FormatException when id
        /// is not a number. The method returns true.
        /// </summary>
        public static  bool GetStreetData(string id, string filename)
        {
            int r = int.Parse(id);
            int ptr = 0, rmax = 0;
            Byte[] recData = new Byte[4];
            Byte[] streetName = new Byte[28];
            Byte[] sufx = new Byte[4];
            Byte[] presdir = new Byte[2];
            Byte[] postsdir = new Byte[2];
            Byte[] outrec = new Byte[6];
            Byte[] idcode = new Byte[10];

            // The id is written as ASCII into a 10-byte field and cut to 10 characters. Zero bytes
            // are then turned into spaces, so for example the id 123 becomes 123 followed by seven
            // spaces.
            if (id.Length < 10)
                Encoding.ASCII.GetBytes(id, 0, id.Length, idcode, 0);
            else
                Encoding.ASCII.GetBytes(id, 0, 10, idcode, 0);
            Int16 k = 0;
            for (; k < 10; k++)
            {
                if (idcode[k] == 0)
                    idcode[k] = 0x20;
            }
            // The output file is created or replaced; FileShare.Read lets others read it while it
            // is being written.
            FileStream os = new System.IO.FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);
            BinaryWriter binWriter = new System.IO.BinaryWriter(os);
            // Entry r starts at byte r*6, and the 3 bytes at offset 3 hold the count of entries
            // that follow. For example, id 5 seeks to 33, reads the count from bytes 33-35, and
            // leaves the stream at 36, the start of entry 6.
            AddrMem.AddrMem.iAZCassFs[6].Seek(0, System.IO.SeekOrigin.Begin);
            AddrMem.AddrMem.iAZCassFs[6].Seek(r * 6 + 3, System.IO.SeekOrigin.Begin);
            AddrMem.AddrMem.iAZCassFr[6].Read(recData, 0, 3);
            // Only three bytes are read into the 4-byte buffer, whose last byte stays zero, so
            // BitConverter reads a 3-byte value in the platform's byte order. ptr is read the same
            // way.
            rmax = BitConverter.ToInt32(recData, 0);
            r++;
            // Each pass reads the next 6-byte entry: bytes 0-2 are an offset into stream 1, byte 3
            // is a suffix index, and bytes 4 and 5 are directional codes.
            while (rmax > 0)
            {
                AddrMem.AddrMem.iAZCassFr[6].Read(outrec, 0, 6);
                r++;
                Array.Copy(outrec, 0, recData, 0, 3);
                ptr = BitConverter.ToInt32(recData, 0);
                AddrMem.AddrMem.iAZCassFs[1].Seek(0, System.IO.SeekOrigin.Begin);
                AddrMem.AddrMem.iAZCassFs[1].Seek(ptr, System.IO.SeekOrigin.Begin);
                // The byte at the offset is a length. Only entries where it is below 31 are
                // written and counted against rmax. The name read is that length minus 2 bytes,
                // into a buffer first filled with 28 spaces; for example, a length of 8 reads 6
                // characters and leaves 22 spaces.
                AddrMem.AddrMem.iAZCassFr[1].Read(recData, 0, 1);
                if (recData[0] < 31)
                {
                    Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 28, streetName, 0);
                    AddrMem.AddrMem.iAZCassFr[1].Read(streetName, 0, recData[0] - 2);
                    Array.Clear(recData, 0, recData.Length);
                    // A suffix index above 0 selects the 4 bytes at offset 2 of its 6-byte row in
                    // sSuffixTable; for example, index 3 gives bytes 20-23. Index 0 gives four
                    // spaces.
                    if (outrec[3] > 0)
                        Array.Copy(AddrMem.AddrMem.sSuffixTable, outrec[3] * 6 + 2, sufx, 0, 4);
                    else
                        Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 4, sufx, 0);
                    Array.Clear(recData, 0, recData.Length);
                    // Each directional code is placed alone in recData and expanded by
                    // DirectionalDecomp into a 2-byte field that starts as two spaces.
                    recData[0] = outrec[4];
                    presdir[0] = 0x20;
                    presdir[1] = 0x20;
                    DataDecom.DataDecom.DirectionalDecomp(recData, ref presdir);    //incorrect dir turns out to have default value
                    Array.Clear(recData, 0, recData.Length);
                    recData[0] = outrec[5];
                    postsdir[0] = 0x20;
                    postsdir[1] = 0x20;
                    DataDecom.DataDecom.DirectionalDecomp(recData, ref postsdir);
                    // The fields are written in the fixed order pre-directional, name, suffix,
                    // post-directional, id, with no separator or line end between records.
                    binWriter.Write(presdir, 0, 2);
                    binWriter.Write(streetName, 0, 28);
                    binWriter.Write(sufx, 0, 4);
                    binWriter.Write(postsdir, 0, 2);
                    binWriter.Write(idcode, 0, 10);
                    rmax--;
                }
            }
            // The file stream is closed before the writer that wraps it.
            os.Close();
            binWriter.Close();
            return true;
        }

        /// <summary>
        /// Fills outRec with spaces and then copies the parser's _parse fields to their dbfHdr
        /// positions, so the output shows the line as it was parsed. Only nonzero bytes are copied;
        /// a zero byte leaves the space that is already there.
        /// </summary>
        public static  void UpdateParseInfo(ref Byte[] outRec)
        {
            int idx, cntr;


            // add in defaults for fields no parsed in input.
            for (idx = 0; idx < outRec.Length; idx++)
                outRec[idx] = 0x20;

            // copy in data in from parser.
            for (idx = 0; idx < 10; idx++)
            {
                // Primary number: 10 bytes at ppnumLoc.
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[idx] != 0)
                    outRec[DataLayout.DataLayout.dbfHdr.ppnumLoc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum_parse[idx];
            }

            for (idx = 0; idx < 28; idx++)
            {
                // Street name: 28 bytes at ppnamLoc.
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[idx] != 0)
                    outRec[DataLayout.DataLayout.dbfHdr.ppnamLoc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[idx];
            }

            //set streetname to suffix which was found
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_suffix_parse_len > 0)
            {
                //move to place street name  (dont think there is character counts for parsing so it was count back to the 2 spaces after the street name)
                for (idx = 27; idx >= 0; idx--)
                {
                    // Finds the last street-name character that is neither zero nor a space and
                    // starts the suffix two places after it, leaving one space between them. For
                    // example, MAIN ends at index 3, so the suffix text starts at index 5.
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[idx] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_parse[idx] != ' '))
                    {
                        idx += 2;
                        break;
                    }
                }

                cntr = 0;
                for (; cntr < 28; cntr++, idx++)
                {
                    // Zero and space characters in the suffix are skipped but still move idx
                    // forward, so any gaps stay as spaces.
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_suffix_parse[cntr] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_suffix_parse[cntr] != ' '))
                        outRec[DataLayout.DataLayout.dbfHdr.ppnamLoc + idx] = (byte)(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_suffix_parse[cntr]);
                }
            }


            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] != 0)
            {
                // A one-letter pre-directional equal to the first letter of a street name that
                // begins with EAST, WEST, NORTH or SOUTH followed by a space is set to a space.
                // For example, pre-directional E with street EAST END gives a blank directional in
                // the output.
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] != 32 && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[1] == 32 || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[1] == 0) &&
                    AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] == AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0])
                {
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'E' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'E' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'A' &&
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[4] == ' ') ||
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'W' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'W' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'E' &&
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'S' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[4] == ' ') ||
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'N' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'N' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' &&
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'R' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H' &&
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[5] == ' ') || (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] == 'S' && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'S' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' &&
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[2] == 'U' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'T' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'H') &&
                        (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[5] == ' ')))
                    {
                        AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] = 32;
                    }
                }
                // The first byte is written whenever ppre1_parse[0] is nonzero, including after it
                // was set to a space above; the second byte only when it is nonzero.
                outRec[(int)DataLayout.DataLayout.dbfHdr.ppre1Loc] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[0];
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[1] != 0)
                    outRec[DataLayout.DataLayout.dbfHdr.ppre1Loc + 1] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1_parse[1];
            }

            // The second pre-directional comes from the char field ppre2, cast to bytes.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre2[0] != 0)
            {
                outRec[(int)DataLayout.DataLayout.dbfHdr.ppre2Loc] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre2[0];
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre2[1] != 0)
                    outRec[DataLayout.DataLayout.dbfHdr.ppre2Loc + 1] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre2[1];
            }

            // When no suffix was found inside the street name, psuf1_parse goes to the suffix
            // field. Otherwise psuf2_parse is written at that same psuf1Loc position.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_suffix_parse_len == 0)
            {
                for (idx = 0; idx < 4; idx++)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1_parse[idx] != 0)
                        outRec[DataLayout.DataLayout.dbfHdr.psuf1Loc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1_parse[idx];
                }
            }
            else if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam_suffix_parse_len != 0)
            {
                for (idx = 0; idx < 4; idx++)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf2_parse[idx] != 0)
                        outRec[DataLayout.DataLayout.dbfHdr.psuf1Loc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf2_parse[idx];
                }
            }
            else if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1_parse[0] == 32 || AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1_parse[0] == 0)
            {
                for (idx = 0; idx < 4; idx++)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf2_parse[idx] != 0)
                        outRec[DataLayout.DataLayout.dbfHdr.psuf2Loc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf2_parse[idx];
                }
            }

            // Post-directionals: ppst1_parse goes to ppst1Loc, and the char field ppst2 goes to
            // ppst2Loc; a second byte is written only when it is nonzero.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[0] != 0)
            {
                outRec[(int)DataLayout.DataLayout.dbfHdr.ppst1Loc] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[0];
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[1] != 0)
                    outRec[(int)DataLayout.DataLayout.dbfHdr.ppst1Loc + 1] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1_parse[1];
            }

            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst2[0] != 0)
            {
                outRec[(int)DataLayout.DataLayout.dbfHdr.ppst2Loc] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst2[0];
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst2[1] != 0)
                    outRec[(int)DataLayout.DataLayout.dbfHdr.ppst2Loc + 1] = (Byte)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst2[1];
            }

            // The secondary number (8 bytes) and unit (4 bytes) are written only when
            // secondaryNumberWithoutUnitID is 0.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.secondaryNumberWithoutUnitID == 0)
            {
                for (idx = 0; idx < 8; idx++)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum_parse[idx] != 0)
                        outRec[DataLayout.DataLayout.dbfHdr.psnumLoc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum_parse[idx];
                }

                for (idx = 0; idx < 4; idx++)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit_parse[idx] != 0)
                        outRec[DataLayout.DataLayout.dbfHdr.punitLoc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit_parse[idx];
                }
            }

            // When the first byte of punitx_parse is nonzero, all four of its bytes go to
            // punit2Loc, zero bytes included.
            for (idx = 0; idx < 4; idx++)
            {
                if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punitx_parse[0] != 0)
                    outRec[DataLayout.DataLayout.dbfHdr.punit2Loc + idx] = AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punitx_parse[idx];
            }
        }

        /// <summary>
        /// Turns the parser's fixed-width fields and AccuCityStateParse's city, state and ZIP into
        /// the recData strings used by the search. Each field is reset to an empty string and
        /// filled only when its first character is neither zero nor a space; the city instead
        /// depends on its length byte, and the urbanization only on iprurbLen. With debugging on,
        /// each field is also written to the debug stream followed by one space, and the record
        /// ends with CR LF.
        /// </summary>
        public static  void BuildRec()   // this subroutine is used to update recData which has parsed data in it.
        {
            Int16 rectLen = 0;
            // endbnk holds CR, LF and a space. Index 2 on its own separates fields in the debug
            // stream, and indices 0-1 end the record.
            Byte[] endbnk = new Byte[] { 13, 10, (Byte)' ' };


            AddrCode.AddrMem.AddrMem.recData.sCity = "";
            // inCity is length-prefixed: byte 0 holds the length and the text starts at byte 1.
            // For example, a length of 6 reads bytes 1-6, and a length of 0 leaves the city empty.
            if (AddrCode.AccuCityStateParse.AccuCityStateParse.inCity[0] > 0)
                AddrCode.AddrMem.AddrMem.recData.sCity = Encoding.ASCII.GetString(AddrCode.AccuCityStateParse.AccuCityStateParse.inCity, 1, AddrCode.AccuCityStateParse.AccuCityStateParse.inCity[0]);
            AddrCode.AddrMem.AddrMem.recData.sCity.Trim();

            AddrCode.AddrMem.AddrMem.recData.sState = "";
            // The state is read from bytes 1-2. Byte 0, which holds the length, is only checked
            // for being nonzero and not a space.
            if (AddrCode.AccuCityStateParse.AccuCityStateParse.inState[0] != 32 && AddrCode.AccuCityStateParse.AccuCityStateParse.inState[0] != 0)
                AddrCode.AddrMem.AddrMem.recData.sState = Encoding.ASCII.GetString(AddrCode.AccuCityStateParse.AccuCityStateParse.inState, 1, 2);
            AddrCode.AddrMem.AddrMem.recData.sState.Trim();

            AddrCode.AddrMem.AddrMem.recData.sZipCode = "";
            // The ZIP has no length byte: its five characters are read from index 0.
            if (AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 32 && AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0)
                AddrCode.AddrMem.AddrMem.recData.sZipCode = Encoding.ASCII.GetString(AddrCode.AccuCityStateParse.AccuCityStateParse.inZipCode, 0, 5);
            AddrCode.AddrMem.AddrMem.recData.sZipCode.Trim();

            AddrCode.AddrMem.AddrMem.recData.sPrimaryLow = "";

            // The primary number comes from ppnum up to its last nonzero character. When ppnum is
            // empty, it comes from ppnumA instead, up to its last character that is neither zero
            // nor a space.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[0] != ' ')
            {
                for (rectLen = 9; rectLen >= 0; rectLen--)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum[rectLen] != 0)
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sPrimaryLow = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, rectLen + 1), 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sPrimaryLow.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnum, 0, rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            else if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[0] != ' ' && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[0] != 0)
            {
                for (rectLen = 9; rectLen >= 0; rectLen--)
                {
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[rectLen] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA[rectLen] != ' '))
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sPrimaryLow = Encoding.ASCII.GetString(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA, 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sPrimaryLow.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnumA, 0, rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            AddrCode.AddrMem.AddrMem.recData.sPreDir = "";
            // The pre-directional is at most 2 characters; a trailing space or zero in the second
            // one is left out.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[0] != ' ')
            {
                for (rectLen = 1; rectLen >= 0; rectLen--)
                {
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[rectLen] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1[rectLen] != ' '))
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sPreDir = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, 0, rectLen + 1), 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sPreDir.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppre1, 0, rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            AddrCode.AddrMem.AddrMem.recData.sStreetName = "";
            // The street name runs up to the last nonzero of its 28 characters, so trailing spaces
            // stay in the string.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[0] != ' ')
            {
                for (rectLen = 27; rectLen >= 0; rectLen--)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam[rectLen] != 0)
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sStreetName =
                    Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0,
                                                                     rectLen + 1), 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sStreetName.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppnam, 0,
                                                                 rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            AddrCode.AddrMem.AddrMem.recData.sSuffix = "";
            // The suffix is at most 4 characters, with trailing spaces and zeros left out.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[0] != ' ')
            {
                for (rectLen = 3; rectLen >= 0; rectLen--)
                {
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[rectLen] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1[rectLen] != ' '))
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sSuffix =
                    Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1, 0,
                                                                     rectLen + 1), 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sSuffix.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psuf1, 0,
                                                                 rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            AddrCode.AddrMem.AddrMem.recData.sPostDir = "";
            // The post-directional is at most 2 characters, with trailing spaces and zeros left
            // out.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[0] != ' ')
            {
                for (rectLen = 1; rectLen >= 0; rectLen--)
                {
                    if ((AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[rectLen] != 0) && (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1[rectLen] != ' '))
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sPostDir =
                    Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1, 0,
                                                                     rectLen + 1), 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sPostDir.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.ppst1, 0,
                                                                 rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            AddrCode.AddrMem.AddrMem.recData.sUnit = "";
            // The unit is at most 4 characters, up to the last nonzero one.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[0] != ' ')
            {
                for (rectLen = 3; rectLen >= 0; rectLen--)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit[rectLen] != 0)
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sUnit =
                    Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit, 0,
                                                                     rectLen + 1), 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sUnit.Trim();

                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.punit, 0,
                                                                 rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            AddrCode.AddrMem.AddrMem.recData.sSecondaryLow = "";
            // The secondary number is at most 8 characters, up to the last nonzero one.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum[0] != ' ')
            {
                for (rectLen = 7; rectLen >= 0; rectLen--)
                {
                    if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum[rectLen] != 0)
                        break;
                }
                AddrCode.AddrMem.AddrMem.recData.sSecondaryLow =
                    Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum, 0,
                                                                     rectLen + 1), 0, rectLen + 1);
                AddrCode.AddrMem.AddrMem.recData.sSecondaryLow.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.psnum, 0,
                                                                 rectLen + 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            AddrCode.AddrMem.AddrMem.recData.sFirmLine = "";
            // The firm name is read as frmLen bytes of frname. In the debug stream it is preceded
            // by three spaces.
            if (AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.frname[0] != 0 && AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.frname[0] != ' ')
            {
                AddrCode.AddrMem.AddrMem.recData.sFirmLine =
                    Encoding.ASCII.GetString(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.frname, 0,
                                             (int)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.frmLen);
                AddrCode.AddrMem.AddrMem.recData.sFirmLine.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.frname, 0,
                                                                 (int)AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.frmLen);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            // The urbanization text is taken from the input record rather than the parser, and
            // sUrb is assigned only when iprurbLen is above zero.
            if (AddrCode.AddrMem.AddrMem.inData.iprurbLen > 0)
            {
                AddrCode.AddrMem.AddrMem.recData.sUrb = "";
                AddrCode.AddrMem.AddrMem.recData.sUrb = Encoding.ASCII.GetString(AddrCode.AddrMem.AddrMem.inData.iprurb, 0, (int)AddrCode.AddrMem.AddrMem.inData.iprurbLen);
                AddrCode.AddrMem.AddrMem.recData.sUrb.Trim();
                if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
                {
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(AddrCode.AddrMem.AddrMem.inData.iprurb, 0, (int)AddrCode.AddrMem.AddrMem.inData.iprurbLen);
                    AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 2, 1);
                }
            }
            // CR LF closes this record's line in the debug stream.
            if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
            {
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0].Write(endbnk, 0, 2);
            }
        }

        /// <summary>
        /// Resets the shared matching state: the first 100 Get_ZipCode_Struct entries, the first 25
        /// Remove_Rec entries, recData, the Matcher, and the counters noMerging, rmID, iteration,
        /// recCnt and blocksearchCnt. DataProcess, StreetProcess and AddrProcess each call it
        /// before their first record.
        /// </summary>
        public static  void Init()
        {
            for (short j = 0; j < 100; j++)
            {
                AddrCode.AddrMem.AddrMem.Get_ZipCode_Struct[j].init();
            }
            for (short i = 0; i < 25; i++)
            {
                AddrCode.AddrMem.AddrMem.Remove_Rec[i].Reset();
            }
            AddrCode.AddrMem.AddrMem.recData.Clear();
            AddrCode.Matcher.Matcher.InitMatch();
            AddrCode.AddrMem.AddrMem.noMerging = 0;
            AddrCode.AddrMem.AddrMem.rmID = 0;
            AddrCode.AddrMem.AddrMem.iteration = 0;
            AddrCode.AddrMem.AddrMem.recCnt = 0;
            AddrCode.AddrMem.AddrMem.blocksearchCnt = 0;
            AddrCode.AddrMem.AddrMem.recData.Clear();
            AddrCode.AddrMem.AddrMem.inDataInfo.clearData();
        }

        /// <summary>
        /// Parses AddrMem.inData again and rebuilds the recData strings from the new parse. outRec
        /// and the match state are not touched.
        /// </summary>
        public static  void ReFormatRecord()
        {
            AddrCode.Parser.CAccuParser.SetAddress(AddrCode.AddrMem.AddrMem.inData, ref AddrCode.AddrMem.AddrMem.inDataInfo);
            AddrCode.Parser.CAccuParser.m_rAccuAddrRecord.Copy();

            BuildRec();

            return;
        }
        #endregion
    }
}
