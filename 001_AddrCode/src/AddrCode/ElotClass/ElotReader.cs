using System;
using System.IO;
using System.Windows.Forms;
using log4net;

namespace AddrCode.ElotClass
{
    /**
  * ELOT RECORD LAYOUT
  * Zip5       CHAR(5)    5=Zip5 Char
  * Flag       CHAR(1)    41=A  44=D
  * Plus 2     NUM(2)
  * Plus 2+2   NUM(2)     added to get the higher and lower values when there is a range
  * Dp         NUM(2)     00=P.O. Box  nn=Typical usage  ..........useful for Apartment lookups
  * Sequence   NUM(2)     Only the first 2 ( use with Plus 2 or with Range
  * Sequence   NUM(4)     First 4  use with Plus 2+2
  * Sequence   NUM(3)+255 Only the first ex. 355=A
  * BLK Count  CHAR(1)    only with blocks
  * Route      CHAR(1)    only when we actually have route values
  * Route      NUM(3)     in BCD format NRRR, N=0..15 scar letter, RRR= Actual route 
  * Dp         NUM(2)     only when we have routes
  *                       this is above NOT used when we are getting default Usps Route
  * Default route NUM(2)  00=the normal record
  *                       when this is greater than 00 then it is telling us the default route
  * 
  * Seq Value  NUM(3)     This is the continuation of the sequence number but this usually
  *                       only happens when the Sequence field above exceeds 254
  * Seq Value  NUM(4)     For any records we have added newly created portions of the Elot
  *                       this could happen.
  *                       Ex. The Zips that were re-numbered in NYC a couple years ago the service
  *                           for those records were removed, so we have to add some Ranges without
  *                           the seqence values
  * Flag First Bit 
  *               0x80 01=Block Range  /  .................### not used anymore but kept for compatibility
  *               0x40 42=A  43=D
  *               0x20 04=+2  00=+0
  *               0x10 10=20range  00=2byte range/Usually for normal data except for when the sequence max 255
  *                                See Sequence below this Records have the same Zip4 range and dp, but the
  *                                This field is not used.  Use the flag above.
  *               0x08 08=Blocks/.........this is not used anymore, again but kept for compatibility
  *               0x04 02=KeepRoute/Usually for normal data except for when going beyound the 255 limit
  *        Last   0x02 01=NewZip  /  .................... not used anymore but kept for compatibility
  *        Last   0x01 0xFF=NewData / This is used so you know that you have reached a new section
  *                                   for lookup purposes
  *                                   
  *          
  * Example data
  * 94000 0034 99A0 0123 E0010 4233         
  * 94000 0034 999E 0041
  *       0200 99A0 0KLA
  *       0200 999E 0KLA
  * 94000 0034 99A2 0123 EDBD 4233
  * 94000 0000 9999 0123 E0010 4233 [KEEP A]
  * 
  * 0011 0x10 0x00 0x10 0x00 0x23 0x01 Two Byte Range Not + 2 not A or empty routes
  * 0011 0x02 0x00 0x20 0x00 0x23 0x01 Plus 2 Record  with 0x02=A 0x20=PLUS2 0x00=+00EXT
  * 0011 0x00 0x00 0x30 0x00 0x23 0x01 Plus 2 Record  with 0x00=D 0x30=PLUS2+100=2range +00EXT
  *            
  * 
  */

    /// <summary>
    /// Summary description for Elot
    /// </summary>
    internal class ElotReader
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);    // log4net logger

        public const int EErr_File_Not_Found = -1;
        public const int EErr_Invalid_Path = -2;
        public const int EErr_System_Not_Ready = -3;
        public const int EErr_Not_In_Sync = -4;
        public const int EErr_Unknown = -1000;

        private byte[] m_baIndexBuffer;
        private string m_sElotDataFile = "";
        private string m_sElotIndexFile = "";

        private string m_sIndexHeaderRecord = "";
        private string m_sDataHeaderRecord = "";
        private string m_sElotDataDate = "";
        private string m_sElotIndexDate = "";
        private byte[] m_baDataBuffer = new byte[m_nDataReadSize];
        private long m_nIndexStartValue = 0;
        private long m_nIndexEndValue = 0;
        private string m_sCurrentZip5 = "";
        private string m_sCurrentPlus2 = "";
        private TElotRecordData m_FirstBlockRecord;
        private int m_nIndexHeaderSize = 0;
        private int m_nDataHeaderSize = 0;
        private int m_nDataBufferSize = 0;
        private int m_nDataBufferPosition = 0;
        private string m_sErrorString = "";
        private int m_nErrorNum = 0;
        private bool m_fSystemReady = false;
        private FileStream m_fsElotData;
        private FileStream m_fsElotIndex;
        private BinaryReader m_brElotData;
        private BinaryReader m_brElotIndex;

        private const int m_nIndexReadSize = 400000;
        private const int m_nDataReadSize = 10240;
        // Largest header plus record: flag 1, block count 1, Zip4 range 2, DP 1, sequence 2,
        // route 2, DP 1.
        private const int m_nMaxRecordSize = 10;

        const byte Bit_Flag_Block_Start = 0x80;
        const byte Bit_Flag_Ascending_Value = 0x40;
        const byte Bit_Flag_Plus2_Range = 0x20;
        const byte Bit_Flag_Sequence_Lg = 0x10;
        const byte Bit_Flag_Sequence_255 = 0x08;
        const byte Bit_Flag_Block_Sequence_Lg = 0x04;
        const byte Bit_Flag_Keep_Route = 0x02;
        const byte Bit_Flag_New_Zip7 = 0x01;

        /// <summary>
        /// Statistic fields
        /// </summary>
        public UInt64 m_nLookupCount = 0;
        public UInt64 m_nFetchCount = 0;
        
        public void CloseElot()
        {
            m_brElotData.Close();
            m_fsElotData.Close();
            m_brElotIndex.Close();
            m_fsElotIndex.Close();
            m_baDataBuffer = null;
            m_baIndexBuffer = null;
            m_nIndexStartValue = 0;
            m_nIndexEndValue = 0;
            m_nLookupCount = 0;
            m_nFetchCount = 0;
            m_nIndexHeaderSize = 0;
            m_nDataHeaderSize = 0;
            m_nDataBufferSize = 0;
            m_nDataBufferPosition = 0;
            m_sCurrentPlus2 = null;
            m_sCurrentZip5 = null;
            m_sDataHeaderRecord = null;
            m_sIndexHeaderRecord = null;
            m_sElotDataDate = null;
            m_sElotIndexDate = null;
            m_sElotDataFile = null;
            m_sElotIndexFile = null;
            m_sErrorString = null;
            m_fSystemReady = false;
        }
        public int GetErrorNum()
        {
            return m_nErrorNum;
        }
        public string GetErrorString()
        {
            return m_sErrorString;
        }
        /// <summary>
        /// Returns 0 on success, otherwise one of the EErr codes; queries are refused until this
        /// succeeds.
        /// </summary>
        public int OpenElot(ref string rsElotDataFile, ref string rsElotIndexFile)
        {
            int nResult = 0;  // Assume success

            SetFileLocations(ref rsElotDataFile, ref rsElotIndexFile);

            try
            {
                m_fsElotData = new FileStream(rsElotDataFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                m_fsElotIndex = new FileStream(rsElotIndexFile, FileMode.Open, FileAccess.Read, FileShare.Read);

                m_brElotData = new BinaryReader(m_fsElotData);
                m_brElotIndex = new BinaryReader(m_fsElotIndex);


                /* READ HEADER RECORDS */
                LoadHeaderFields();


                // -4 Data and Index files are not from the same date
                if (m_sElotDataDate.CompareTo(m_sElotIndexDate) != 0)
                {
                    SetErrorNum(EErr_Not_In_Sync);
                    SetErrorString("Data and Index files are not in sync");
                    nResult = GetErrorNum();
                }
            }
            catch (Exception e)
            {
                log.Debug("OpenElot() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("OpenElot() " + e.StackTrace + "\r\n");

                /* -2 Invalid path - check whether data file dd/mm/ccyy spathway exists */
                if (e is ArgumentException)
                {
                    SetErrorNum(EErr_Invalid_Path);
                }
                /* -1 Data file was not found using the supplied path */
                else if (e is FileNotFoundException)
                {
                    SetErrorNum(EErr_File_Not_Found);
                }
                else
                {
                    SetErrorNum(EErr_Unknown);
                }
                SetErrorString(e.ToString());

                nResult = GetErrorNum();
            }

            if (nResult == 0)
                m_fSystemReady = true;

            return nResult;
        }
        public int OpenElot(string sElotDataFile, string sElotIndexFile)
        {
            return (OpenElot(ref sElotDataFile, ref sElotIndexFile));
        }
        /// <summary>
        /// Returns 1 when found, 0 when not, or a negative error code if the files are not open.
        /// </summary>
        public int QueryElot(TElotInquiryData rQuery)
        {
            bool fFound = false;

            if (!m_fSystemReady)
            {
                SetErrorNum(EErr_System_Not_Ready);
                SetErrorString("eLOT System Not Ready");
                return (GetErrorNum());
            }


            fFound = FindMatch(rQuery);


            return (fFound == true ? 1 : 0);
        }
        /// <summary>
        /// Fixed layout: Zip5 at 0, Zip4 at 5, DP at 9, route at 11 (4 chars); a 5-character
        /// sequence is written back at 15, so the buffer must hold at least 20 bytes.
        /// </summary>
        public int QueryElot(ref byte[] rbaQueryData)
        {
            TElotInquiryData rQuery = new TElotInquiryData();
            int nResult = 0;

            rQuery.sZip5 = System.Text.Encoding.ASCII.GetString(rbaQueryData, 0, 5);
            rQuery.sZip4 = System.Text.Encoding.ASCII.GetString(rbaQueryData, 5, 4);
            rQuery.sDp = System.Text.Encoding.ASCII.GetString(rbaQueryData, 9, 2);
            rQuery.sRoute = System.Text.Encoding.ASCII.GetString(rbaQueryData, 11, 4);

            nResult = QueryElot(rQuery);
            if (nResult == 1)
            {
                // Only a five-character sequence, four digits plus A or D, is copied into the
                // buffer.
                if (rQuery.sSequence.Length == 5)
                {
                    System.Text.Encoding.ASCII.GetBytes(rQuery.sSequence, 0, 5, rbaQueryData, 15);
                }
            }
            return nResult;
        }


        private void BcdToAscii(ref string sNumber, ref string sBcd, int index, int count)
        {
            int i = index;
            int j = 0;
            int iLimit = ((count / 2) + index);
            char[] aChar = new char[count];

            while (i < iLimit && j < count)
            {
                if (j % 2 == 0)
                {
                    aChar[j] = (char)((sBcd[i] >> 4) + '0');
                }
                else
                {
                    aChar[j] = (char)((sBcd[i] & 0x0F) + '0');
                    i++;
                }
                j++;
            }
            sNumber = new string(aChar);
        }
        /// <summary>
        /// Unpacks count bytes starting at index into 2*count digit characters, high nibble first;
        /// e.g. bytes 0x01 0x23 give "0123".
        /// </summary>
        private void BcdToAscii(ref string sNumber, ref byte[] bcd, int index, int count)
        {
            int i = index;
            int j = 0;
            int iLimit = ((count / 2) + index);
            int iCount = count * 2;
            char[] aChar = new char[iCount];

            while (i <= iLimit && j < iCount)
            {
                if (j % 2 == 0)
                {
                    aChar[j] = (char)((bcd[i] >> 4) + '0');
                }
                else
                {
                    aChar[j] = (char)((bcd[i] & 0x0F) + '0');
                    i++;
                }
                j++;
            }
            sNumber = new string(aChar);
        }
        /// <summary>
        /// The index holds one 4-byte data offset per Zip5 plus the first two Zip4 digits; e.g.
        /// 94000-0034 gives (0034 + 940000000) / 100 * 4 plus the header size.
        /// </summary>
        private long CalculateDataOffset(TElotInquiryData rQuery)
        {
            long nDataOffset = 0;
            long index = 0;
            int nZip5 = Convert.ToInt32(rQuery.sZip5);
            int nZip4 = Convert.ToInt32(rQuery.sZip4);

            /* OFFSET */
            index = ((nZip4 + (nZip5 * 10000)) / 100) * 4 + m_nIndexHeaderSize;

            /* LOAD INDEX */
            if (index < m_nIndexStartValue || index > m_nIndexEndValue)
            {
                m_brElotIndex.BaseStream.Position = index;
                m_baIndexBuffer = m_brElotIndex.ReadBytes(m_nIndexReadSize);
                m_nIndexStartValue = index;
                // Ends 4 bytes before the buffer end so a whole 4-byte entry can always be read.
                m_nIndexEndValue = m_nIndexStartValue + (m_baIndexBuffer.Length - 4);
            }

            index -= m_nIndexStartValue;
            nDataOffset = BitConverter.ToInt32(m_baIndexBuffer, (int)index);

            return nDataOffset;
        }
        /// <summary>
        /// Decodes one record at the current buffer position and advances past it; the fields read
        /// depend on the header flags.
        /// </summary>
        private int FetchRecord(TElotRecordHeader rHeader, TElotRecordData rRecord)
        {
            int nResult = 0;

            if (rHeader.fIsBlock)
            {
                rHeader.nBlockRecordCurrent++;
            }

            // A full record is read for non-block data or the first record of a block; later block
            // records store only DP and sequence.
            if (!rHeader.fIsBlock || rHeader.nBlockRecordCurrent == 1)
            {
                // Zip4 bounds are built as the two leading digits of the query plus the stored
                // two-digit extension.
                rRecord.sZip5 = m_sCurrentZip5;
                rRecord.sZip4Low = m_sCurrentPlus2;
                rRecord.sZip4High = m_sCurrentPlus2;

                if (rHeader.fPlus2Range)
                {
                    int nTemp = 0;

                    nTemp = m_baDataBuffer[m_nDataBufferPosition];
                    rRecord.sZip4Low += nTemp.ToString("D2");
                    m_nDataBufferPosition++;

                    nTemp = m_baDataBuffer[m_nDataBufferPosition];
                    rRecord.sZip4High += nTemp.ToString("D2");
                    m_nDataBufferPosition++;
                }
                else
                {
                    int nTemp = 0;

                    nTemp = m_baDataBuffer[m_nDataBufferPosition];
                    rRecord.sZip4Low += nTemp.ToString("D2");
                    rRecord.sZip4High += nTemp.ToString("D2");
                    m_nDataBufferPosition++;
                }

                /* DP High */
                rRecord.sDpHigh = m_baDataBuffer[m_nDataBufferPosition].ToString("D2");
                m_nDataBufferPosition++;

                if (rHeader.fSequenceLg)
                {
                    rRecord.sSequence = (BitConverter.ToUInt16(m_baDataBuffer, m_nDataBufferPosition)).ToString("D4");
                    m_nDataBufferPosition += 2;
                }
                else
                {
                    int nTemp = 0;

                    nTemp = m_baDataBuffer[m_nDataBufferPosition];
                    if (rHeader.fSequence255)
                        nTemp += 255;
                    rRecord.sSequence = nTemp.ToString("D4");
                    m_nDataBufferPosition++;
                }
                if (rHeader.fFlagIsA)
                    rRecord.sSequence += "A";
                else
                    rRecord.sSequence += "D";

                if (rHeader.fHaveRoute)
                {
                    string sNumber = "";
                    int nTemp = 0;
                    int nTemp2 = 0;

                    // The high nibble of the route picks a letter: 15 gives 'R', otherwise 0 gives
                    // 'A', 1 gives 'B' and so on; the remaining three digits follow.
                    nTemp = m_baDataBuffer[m_nDataBufferPosition] >> 4;
                    if (nTemp == 15)
                        nTemp = 0x52;
                    else
                        nTemp += 0x41;
                    BcdToAscii(ref sNumber, ref m_baDataBuffer, m_nDataBufferPosition, 2);
                    rRecord.sRoute = ((char)nTemp).ToString();
                    rRecord.sRoute += sNumber.Substring(1, 3);
                    m_nDataBufferPosition += 2;


                    nTemp2 = m_baDataBuffer[m_nDataBufferPosition];
                    rRecord.sDpLow = nTemp2.ToString("D2");
                    m_nDataBufferPosition++;

                    // 11-16-05 clear out the DefRoute variable if we have a regular Route
                    // 12-19-05 571.... VA  39503
                    // 02-21-06 87130..87137 NM  23004
                    rRecord.sDefRoute = "";
                    // 11-21-06 WHEN WE READ A RECORD WITH A VALID ROUTE WE MUST PRESUME THAT
                    // THIS DEFAULT ROUTE VALUE WILL NOT BE VALID ANY LONGER.
                    // BECAUSE IF THIS FIELD IS < 1 THEN WE SHOULD SKIP IT WHEN DETERMINING
                    // WHICH ROUTE TO USE, WE MUST REMOVE THIS DATA BECAUSE IF THIS WAS ONE OF THE
                    // RECORDS FIRST READ IT WOULD BE VALID DATA WE JUST READ
                }
                else
                {
                    int nTemp = 0;

                    nTemp = m_baDataBuffer[m_nDataBufferPosition];
                    rRecord.sDefRoute = nTemp.ToString("D2");
                    m_nDataBufferPosition++;
                }

                if (rHeader.fIsBlock)
                    m_FirstBlockRecord = rRecord;
            }
            else
            {
                rRecord.Copy(m_FirstBlockRecord);

                /* DP High */
                if (rHeader.fHaveRoute)
                {
                    rRecord.sDpLow = (m_baDataBuffer[m_nDataBufferPosition]).ToString("D2");
                    m_nDataBufferPosition++;
                }
                rRecord.sDpHigh = m_baDataBuffer[m_nDataBufferPosition].ToString("D2");
                m_nDataBufferPosition++;

                if (rHeader.fBlockSequenceLg)
                {
                    rRecord.sSequence = (BitConverter.ToUInt16(m_baDataBuffer, m_nDataBufferPosition)).ToString("D4");
                    m_nDataBufferPosition += 2;
                }
                else
                {
                    int nTemp = 0;

                    nTemp = m_baDataBuffer[m_nDataBufferPosition];
                    rRecord.sSequence = nTemp.ToString("D4");
                    m_nDataBufferPosition++;
                }
                if (rHeader.fFlagIsA)
                    rRecord.sSequence += "A";
                else
                    rRecord.sSequence += "D";
            }
            return nResult;
        }
        /// <summary>
        /// Loads the data starting at the offset, then reads the first header and record; returns
        /// -1 if nothing could be read.
        /// </summary>
        private int FetchRecordFirst(TElotRecordHeader rHeader, TElotRecordData rRecord, long nDataOffset)
        {
            int nResult = 0;

            if (LoadDataBlock(nDataOffset) == -1)
                return -1;
            FetchRecordHeader(rHeader);
            FetchRecord(rHeader, rRecord);

            return nResult;
        }
        private int FetchRecordHeader(TElotRecordHeader rHeader)
        {
            int nResult = 0;

            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_Block_Start) == Bit_Flag_Block_Start)
                rHeader.fIsBlock = true;
            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_Ascending_Value) == Bit_Flag_Ascending_Value)
                rHeader.fFlagIsA = true;
            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_Plus2_Range) == Bit_Flag_Plus2_Range)
                rHeader.fPlus2Range = true;
            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_Sequence_Lg) == Bit_Flag_Sequence_Lg)
                rHeader.fSequenceLg = true;
            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_Sequence_255) == Bit_Flag_Sequence_255)
                rHeader.fSequence255 = true;
            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_Block_Sequence_Lg) == Bit_Flag_Block_Sequence_Lg)
                rHeader.fBlockSequenceLg = true;
            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_Keep_Route) == Bit_Flag_Keep_Route)
                rHeader.fHaveRoute = true;
            if ((m_baDataBuffer[m_nDataBufferPosition] & Bit_Flag_New_Zip7) == Bit_Flag_New_Zip7)
                rHeader.fNewZip7 = true;
            // The flag byte is consumed; a block header is followed by a one-byte record count.
            m_nDataBufferPosition++;

            if (rHeader.fIsBlock)
            {
                rHeader.nBlockRecordCount = m_baDataBuffer[m_nDataBufferPosition];
                rHeader.nBlockRecordCurrent = 0;
                m_nDataBufferPosition++;
            }
            return nResult;
        }
        private int FetchRecordNext(TElotRecordHeader rHeader, TElotRecordData rRecord)
        {
            int nResult = 0;

            // Refills the buffer, keeping any unread bytes, when fewer than a whole record remain
            // before its end; a failed read ends the scan with -1.
            int nLeft = m_nDataBufferSize - m_nDataBufferPosition;
            if (!(m_nDataBufferPosition < m_nDataBufferSize)
                || (nLeft < m_nMaxRecordSize && m_brElotData.BaseStream.Position < m_brElotData.BaseStream.Length))
            {
                if (nLeft > 0)
                    m_brElotData.BaseStream.Position -= nLeft;
                if (LoadNextDataBlock() != 0)
                    return -1;
                m_nDataBufferSize = m_baDataBuffer.Length;
                m_nDataBufferPosition = 0;
            }

            // A new header is read after a plain record or once every record of a block has been
            // read.
            if (!rHeader.fIsBlock || rHeader.nBlockRecordCurrent >= rHeader.nBlockRecordCount)
            {
                rHeader.clear();
                FetchRecordHeader(rHeader);
                // A set new-section bit marks the end of the records for this lookup.
                if (rHeader.fNewZip7)
                    return -1;
            }
            FetchRecord(rHeader, rRecord);

            return nResult;
        }
        /// <summary>
        /// Scans records from the indexed offset, collects up to 128 range matches, then picks one
        /// by route.
        /// </summary>
        private bool FindMatch(TElotInquiryData rQuery)
        {
            bool fResult = false;
            long nDataOffset = 0;
            int nCount = 0;
            int nMatchMax = 128;
            int nMatchIndex = 0;
            int nInputDp = 0;
            int nInputPlus2 = 0;
            int nDbPlus2Low = 0;
            int nDbPlus2High = 0;
            int nDbDpLow = 0;
            int nDbDpHigh = 0;
            string defaultRoute = "";
            bool fMatch = false;
            TElotRecordData[] aMatches = new TElotRecordData[nMatchMax];

            nInputPlus2 = System.Convert.ToInt32(rQuery.sZip4);
            nInputDp = System.Convert.ToInt32(rQuery.sDp);

            TElotRecordData CurrentRecord = new TElotRecordData();
            TElotRecordHeader CurrentRecordHeader = new TElotRecordHeader();

            m_sCurrentZip5 = rQuery.sZip5;
            m_sCurrentPlus2 = (rQuery.sZip4).Substring(0, 2);

            /* CALCULATE OFFSET */
            nDataOffset = CalculateDataOffset(rQuery);
            if (nDataOffset == -1)
            {
                return false;
            }

            m_nLookupCount++;
            FetchRecordFirst(CurrentRecordHeader, CurrentRecord, nDataOffset);

            /* START LIST */
            do
            {
                m_nFetchCount++;
                nDbPlus2Low = System.Convert.ToInt32(CurrentRecord.sZip4Low);
                nDbPlus2High = System.Convert.ToInt32(CurrentRecord.sZip4High);
                nDbDpHigh = System.Convert.ToInt32(CurrentRecord.sDpHigh);
                if(CurrentRecord.sDpLow.Length>0)
                    nDbDpLow = System.Convert.ToInt32(CurrentRecord.sDpLow);
                else
                    nDbDpLow = -1;

                /* PLUS 2 MATCHES */
                if (nDbPlus2Low <= nInputPlus2 && nInputPlus2 <= nDbPlus2High && nCount < nMatchMax)
                {
                    fMatch = false;

                    /* 
                     * 12-19-05 
                     * go check the default route 
                     * Is this record's defroute set
                     * Then if they input a Route does this record have a matching route of def route
                     * if either of those two things are true we have to skip this record by getting the next one
                     */
                    if (rQuery.sRoute.Length > 3)
                        defaultRoute = (rQuery.sRoute).Substring(2, 2);
                    // A record with a default route is skipped unless the query route's third and
                    // fourth characters equal that default.
                    if (CurrentRecord.sDefRoute.Length > 0
                        && !(rQuery.sRoute.Length > 3 && rQuery.sRoute.Substring(2, 2) == CurrentRecord.sDefRoute))
                    {
                        // In a do-while, continue still runs the loop condition, so the next
                        // record is fetched; CurrentRecord is not renewed here.
                        continue;
                    }

                    // A DP low of -1 means the record had no route data, so only the upper DP
                    // bound applies.
                    if (nDbDpLow >= 0)
                    {
                        /* DP MATCH */
                        if (nDbDpLow <= nInputDp && nInputDp <= nDbDpHigh)
                            fMatch = true;
                    }
                    else
                    {
                        /* NO ROUTE DATA */
                        if (nInputDp <= nDbDpHigh)
                        {
                            // A record without route data is accepted only as the first match.
                            if (nCount == 0)
                                fMatch = true;
                        }
                    }

                    if (fMatch == true && nCount < nMatchMax)
                    {
                        aMatches[nCount] = CurrentRecord;
                        nCount++;
                    }
                }

                CurrentRecord = new TElotRecordData();
            } while (FetchRecordNext(CurrentRecordHeader, CurrentRecord) == 0);
            /* END LIST */

            /* FIND BEST FILE MATCH */
            if (nCount == 1)
            {
                /* SINGLE MATCH FOUND */
                fResult = true;
            }
            else if (nCount > 1)
            {
                int i = 0;
                int j = 0;
                int nDefaultRouteIndex = -1;

                // With several matches, a single exact route match wins; otherwise the last match
                // without a route is used; otherwise nothing is returned.
                for (i = 0; i < nCount; i++)
                {
                    if (aMatches[i].sRoute.Length == 0)
                    {
                        nDefaultRouteIndex = i;
                    }
                    else if (rQuery.sRoute.CompareTo(aMatches[i].sRoute) == 0)
                    {
                        nMatchIndex = i;
                        j++;
                    }
                }
                if (j == 1)
                {
                    /* ROUTE MATCH FOUND */
                    fResult = true;
                }
                else if (nDefaultRouteIndex >= 0)
                {
                    fResult = true;
                    nMatchIndex = nDefaultRouteIndex;
                }
            }
            if (fResult == true)
            {
                rQuery.sSequence = aMatches[nMatchIndex].sSequence;
            }

            return fResult;
        }
        /// <summary>
        /// Seeks the data file to the offset and fills the buffer from there, resetting the read
        /// position.
        /// </summary>
        private int LoadDataBlock(long nDataOffset)
        {
            int nResult = 0;

            /* Start Fill Buffer */
            m_brElotData.BaseStream.Position = nDataOffset;
            nResult = LoadNextDataBlock();
            m_nDataBufferSize = m_baDataBuffer.Length;
            m_nDataBufferPosition = 0;

            return nResult;
        }
        private void LoadHeaderFields()
        {
            // Saves and restores both stream positions so reading the headers does not move the
            // readers.
            long nPos = m_brElotData.BaseStream.Position;
            long nPos2 = m_brElotIndex.BaseStream.Position;

            m_brElotData.BaseStream.Position = 0;
            m_brElotIndex.BaseStream.Position = 0;

            // The first two bytes of each file give the header length; the header is then reread
            // whole from the start.
            m_nDataHeaderSize = m_brElotData.ReadInt16();
            m_nIndexHeaderSize = m_brElotIndex.ReadInt16();

            m_brElotData.BaseStream.Position = 0;
            m_brElotIndex.BaseStream.Position = 0;

            m_sDataHeaderRecord = new string(m_brElotData.ReadChars(m_nDataHeaderSize));
            m_sIndexHeaderRecord = new string(m_brElotIndex.ReadChars(m_nIndexHeaderSize));

            // The 8 characters after the length field hold the file date used for the sync check.
            m_sElotDataDate = m_sDataHeaderRecord.Substring(2, 8);
            m_sElotIndexDate = m_sIndexHeaderRecord.Substring(2, 8);

            m_brElotData.BaseStream.Position = nPos;
            m_brElotIndex.BaseStream.Position = nPos2;
        }
        private int LoadNextDataBlock()
        {
            int nResult = 0;
            // Reads at most 10240 bytes; an empty read marks end of file.
            m_baDataBuffer = m_brElotData.ReadBytes(m_nDataReadSize);

            /* CHECK FOR EOF */
            if (m_baDataBuffer.Length < 1)
                nResult = -1;

            return nResult;
        }
        private void SetErrorString(string sErrorString)
        {
            m_sErrorString = sErrorString;
        }
        private void SetErrorNum(int nErrorNum)
        {
            m_nErrorNum = nErrorNum;
        }
        private void SetFileLocations(ref string rsElotDataFile, ref string rsElotIndexFile)
        {
            m_sElotDataFile = rsElotDataFile;
            m_sElotIndexFile = rsElotIndexFile;
        }
    }
}
