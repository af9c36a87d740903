/*
 * Checks whether a nine-digit ASCII code is covered by two binary index files by walking their
 * nested layout. LoadTable opens both files into shared static streams and keeps the tail of the
 * second file in memory; it must run before any search, and CloseTable releases the files.
 * Reverse9Search maps the five-digit prefix to a block offset, takes further offsets from that
 * tail, and hands each one to SearchData. SearchData reads the block from the first file and tests
 * the last four digits against sector lists, MultiSectorReverse9Lkp and POBoxReverse9Lkp. Searches
 * move the shared stream positions, so overlapping searches would disturb each other.
 */
using System;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.CAccuTools;
using System.IO;

namespace AddrCode.Reverse9lkp
{
    /// <summary>
    /// All members are static, so the open tables are process-wide and only one set exists at a
    /// time.
    /// </summary>
    public class Reverse9lookup
    {
        /// <summary>
        /// Assigned once in the static constructor; every catch block in the class writes to it at
        /// Debug level.
        /// </summary>
        private static readonly log4net.ILog log = null;

        /// <summary>
        /// Slot 0 holds the stream for IDX.20, which SearchData and its helpers read; slot 1 holds
        /// IDX.21, whose first 500000 bytes are indexed directly by the five-digit prefix. Both
        /// slots stay null until LoadTable opens them.
        /// </summary>
        public static FileStream[] iFsRevlkS = new FileStream[2];
        /// <summary>
        /// Readers over the streams at the same index in iFsRevlkS; reading through a reader
        /// advances the same stream that the Seek calls on iFsRevlkS position.
        /// </summary>
        public static BinaryReader[] iFsRevlkR = new BinaryReader[2];
        /// <summary>
        /// Copy of IDX.21 from byte 500000 to the end, scanned by GetNextoffset as 7-byte records
        /// made of a 3-byte prefix key and a 4-byte offset. The one-byte initial array, together
        /// with Rev9ExtLen 0, makes GetNextoffset find nothing before LoadTable runs.
        /// </summary>
        public static byte[] Rev9ExtData = new byte[1];
        /// <summary>
        /// Number of valid bytes in Rev9ExtData; GetNextoffset stops scanning at this bound, not at
        /// the array length.
        /// </summary>
        public static int Rev9ExtLen=0;
        
        /// <summary>
        /// Runs before the class is first used, so log is set before any method can reach its catch
        /// block.
        /// </summary>
        static Reverse9lookup()
        {
            log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }
        
        /// <summary>
        /// Opens both index files from AddrMem.m_sDataLocation, which is joined to the file name by
        /// plain concatenation, so that value must end with its own path separator. A failure such
        /// as a missing file is only logged; slots not yet filled stay null, and a later
        /// Reverse9Search then throws because it has no catch of its own.
        /// </summary>
        public static void LoadTable()
        {
            try
            {
                String tablename = "IDX.20"; 
                // FileShare.Read lets other readers open the same file while this stream holds it.
                iFsRevlkS[0] = new FileStream(AddrMem.AddrMem.m_sDataLocation + tablename, FileMode.Open, FileAccess.Read, FileShare.Read);
                iFsRevlkR[0] = new BinaryReader(iFsRevlkS[0]);
                tablename = "IDX.21";
                iFsRevlkS[1] = new FileStream(AddrMem.AddrMem.m_sDataLocation + tablename, FileMode.Open, FileAccess.Read, FileShare.Read);
                iFsRevlkR[1] = new BinaryReader(iFsRevlkS[1]);
                // The region before byte 500000 is the direct-access table: one 5-byte entry per
                // five-digit prefix, so prefixes 0 through 99999 fill exactly 100000 × 5 = 500000
                // bytes. Everything after that region is loaded into memory.
                Rev9ExtData = new byte[iFsRevlkS[1].Length - 500000];
                iFsRevlkS[1].Seek(500000, SeekOrigin.Begin);
                Rev9ExtData = iFsRevlkR[1].ReadBytes((int)iFsRevlkS[1].Length - 500000);
                // Matches the length of the array just read when ReadBytes returned the whole
                // tail.
                Rev9ExtLen = (int)iFsRevlkS[1].Length - 500000;
            }
            catch (Exception e)
            {
                // Logged at Debug level, so the failure is visible only when that level is enabled
                // in the log4net configuration.
                log.Debug("LoadTable() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("LoadTable() " + e.StackTrace + "\r\n");
            }
        }
        
        /// <summary>
        /// Closes both streams and readers, which LoadTable must have opened; a slot left null by a
        /// failed load makes this loop throw NullReferenceException.
        /// </summary>
        public static void CloseTable()
        {
            for (short i = 0; i < 2; i++)
            {
                iFsRevlkS[i].Close();
                iFsRevlkR[i].Close();
            }
        }
        
        /// <summary>
        /// Returns the IDX.20 block offset at which SearchData found the code in rv.nineDigit, or 0
        /// when no candidate block matched. The first nine bytes of rv.nineDigit must be ASCII
        /// digits; otherwise a Parse call throws FormatException, which this method does not catch.
        /// </summary>
        public static int Reverse9Search(ref DataLayout.DataLayout.AccuRev9 rv)
        {
            int zip5 = 0;
            short zip4 = 0;
            short deliveryp = 0;
            // Reused first for the 4-byte offset and then for the single count byte.
            byte[] data = new byte[4];
            int offset1 = 0;
            int lkpSize = 0;
            int pos = 0;

            // Characters 0-4 form the prefix that indexes IDX.21; for example "70123" selects the
            // entry at byte 70123 × 5 = 350615.
            zip5 = int.Parse(System.Text.Encoding.ASCII.GetString(rv.nineDigit, 0, 5));
            zip4 = short.Parse(System.Text.Encoding.ASCII.GetString(rv.nineDigit, 5, 2));
            deliveryp = short.Parse(System.Text.Encoding.ASCII.GetString(rv.nineDigit, 7, 2));
            iFsRevlkS[1].Seek(0, SeekOrigin.Begin);
            // Each entry is a 4-byte offset into IDX.20 in BitConverter's machine byte order,
            // followed by one count byte.
            iFsRevlkS[1].Seek(zip5 * 5, SeekOrigin.Begin);
            iFsRevlkR[1].Read(data, 0, 4);
            offset1 = BitConverter.ToInt32(data, 0);
            // The count byte holds an ASCII digit: '3' (0x33) minus '0' gives 3 extra offsets to
            // try from Rev9ExtData. A zero byte leaves lkpSize at 0, so only the primary block is
            // searched.
            iFsRevlkR[1].Read(data, 0, 1);
            if (data[0] != 0)
                lkpSize = (short)(data[0] - '0');
            // The primary block is tried first; SearchData catches its own exceptions, so a bad
            // block yields false here rather than an exception.
            if (SearchData(offset1, rv.nineDigit, ref rv))
                return offset1;
            else
            {
                // pos is the scan position inside Rev9ExtData; GetNextoffset moves it past each
                // match, so successive calls return successive records for the same prefix.
                pos = 0;
                while (lkpSize > 0)
                {
                    // A 0 result means the scan reached Rev9ExtLen without another record. The
                    // count still goes down, so the loop ends after at most lkpSize calls either
                    // way.
                    offset1 = GetNextoffset(rv.nineDigit, ref pos);
                    lkpSize--;
                    if (offset1 != 0)
                    {
                        if (SearchData(offset1, rv.nineDigit, ref rv))                           
                            return offset1;
                    }
                }
            }
            // Neither the primary block nor any extra offset matched.
            return 0;
        }

        /// <summary>
        /// Runs the same lookup on every 14-byte record of rev9zxrld.dat in turn, copying the first
        /// nine bytes of each record into nineDigit, which the caller supplies and which must hold
        /// at least 9 bytes. Returns the offset for the first record that matches. Returns 0 when
        /// the file runs out with no match or when an exception is logged.
        /// </summary>
        public static int Reverse9Search_DEBUG(byte[] nineDigit, ref DataLayout.DataLayout.AccuRev9 rv)
        {
            try
            {
                int zip5 = 0;
                Int16 zip4 = 0;
                Int16 deliveryp = 0;
                byte[] data = new byte[4];
                int offset1 = 0;
                int lkpSize = 0;
                int pos = 0;
                // rev9zxrld.dat is read as back-to-back 14-byte records until the stream position
                // reaches the stream length.
                FileStream revSfs = new FileStream(AddrMem.AddrMem.m_sDataLocation + "rev9zxrld.dat", FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader revSbr = new BinaryReader(revSfs);

                // for debugging only
                FileStream misfs = new FileStream(AddrMem.AddrMem.m_sDataLocation + "missrev9.dat", FileMode.Create, FileAccess.Write, FileShare.Read);
                // FileMode.Create on the line above truncates missrev9.dat on each call, so the
                // file holds only the misses of this run.
                BinaryWriter misbr = new BinaryWriter(misfs);
                byte[] recx9 = new byte[14];                     

                while(revSfs.Position != revSfs.Length)
                {                    
                    // ReadBytes returns fewer than 14 bytes only for a short final record; if
                    // fewer than 9 remain, Array.Copy throws and the catch ends the run.
                    recx9 = revSbr.ReadBytes(14);                   

                    Array.Copy(recx9, 0, nineDigit, 0, 9);
                    zip5 = int.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 0, 5));
                    zip4 = Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 5, 2));
                    deliveryp = Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 7, 2));
                    iFsRevlkS[1].Seek(0, SeekOrigin.Begin);
                    iFsRevlkS[1].Seek(zip5 * 5, SeekOrigin.Begin);
                    iFsRevlkR[1].Read(data, 0, 4);
                    offset1 = BitConverter.ToInt32(data, 0);
                    iFsRevlkR[1].Read(data, 0, 1);
                    // When this byte is 0, lkpSize keeps its previous value, but the previous
                    // record's loop has already counted it down to 0 or below.
                    if (data[0] != 0)
                        lkpSize = (short)(data[0] - '0');
                    if (SearchData(offset1, nineDigit, ref rv))
                    {
                        return offset1;
                    }
                    // With no extra offsets, the record counts as a miss as soon as its primary
                    // block fails.
                    if (lkpSize == 0)
                    {
                        misbr.Write(recx9,0,14);
                    }
                    pos = 0;
                    while (lkpSize > 0)
                    {
                        offset1 = GetNextoffset(nineDigit, ref pos);
                        lkpSize--;
                        if (offset1 != 0)
                        {
                            if (SearchData(offset1, nineDigit, ref rv))
                            {
                                return offset1;
                            }
                            // Only the search at the last extra offset records the miss; if that
                            // last offset is 0, nothing is written for the record.
                            if (lkpSize == 0)
                            {
                                misbr.Write(recx9, 0, 14);
                            }
                        }
                    }                     
                }
                revSbr.Close();
                revSfs.Close();
                // Closing the writer flushes the collected misses to missrev9.dat.
                misbr.Close();
                misfs.Close();
                return 0;

            }
            catch (Exception e)
            {
                // Any failure, including a parse error on a record that holds non-digit bytes,
                // ends the whole run with 0.
                log.Debug("Reverse9Search_DEBUG() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("Reverse9Search_DEBUG() " + e.StackTrace + "\r\n");
                string error = e.Message.ToString();
                return 0;
            }
        }

        /// <summary>
        /// Seeks IDX.20 to offset and decodes the block there. Returns true when the last four
        /// digits of nineDigit are covered by a multi-sector range, a POBox entry or a sector
        /// record in that block. Fills rv with the header fields and, for sector records, with
        /// sector_hdr, sector_sndxID and sector_blk. Any exception is logged and becomes false.
        /// </summary>
        public static bool SearchData(int offset, byte[] nineDigit, ref DataLayout.DataLayout.AccuRev9 rv)
        {
            try
            {
                byte[] data = new byte[4];
                // Working buffer that holds the header, then the sector directory, then the chosen
                // sector's data; GetBlockofData may replace it with a larger array through its ref
                // parameter.
                byte[] blockdata = new byte[20000];
                int blocksize = 0;
                int pos = 0;
                int i = 0;
                short j = 0;
                byte[] deliveryp = new byte[1];
                byte[] zip4 = new byte[1];
                byte[] blksndxid = new byte[100];
                short secblk = 0;
                short sndxid = 0;
                int posNew = 0;
                byte[] multisectorData = new byte[1];
                int multisectorSize = 0;
                byte[] POBoxData = new byte[1];
                int POBoxSize = 0;
                int posOld = 0;
                int dataSize = 0;

                // Here characters 5-6 go into deliveryp and 7-8 into zip4, the opposite of the
                // naming in Reverse9Search. The sector directory is keyed on the first pair and
                // the value lists are matched against the second; for example "701231207" gives
                // deliveryp 12 and zip4 7.
                deliveryp[0] = Convert.ToByte(Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 5, 2)));
                zip4[0] = Convert.ToByte(Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 7, 2)));

                // rv.sector is set before any read, so it reports the searched key even on a miss.
                rv.sector[0] = deliveryp[0];
                iFsRevlkS[0].Seek(0, SeekOrigin.Begin);
                iFsRevlkS[0].Seek(offset, SeekOrigin.Begin);

                // The block header is 8 bytes: fileNum (1), offset (4), lastTwoDigitOfZipcode (1),
                // hdrFlag (1) and one more byte at index 7. That last byte is the multi-sector
                // count when flag bit 4 is on, the first POBox length byte when only bit 5 is on,
                // and otherwise the sector count.
                blocksize = 8;
                GetBlockofData(ref blockdata, pos, ref blocksize);
                rv.fileNum = blockdata[pos]; pos++;
                Array.Copy(blockdata, pos, data, 0, 4);
                pos += 4;
                rv.offset = BitConverter.ToInt32(data, 0);
                rv.lastTwoDigitOfZipcode[0] = blockdata[pos]; pos++;
                rv.hdrFlag[0] = blockdata[pos]; pos++;
                // Flag bit 4 on: data[0] entries of 17 bytes each follow and are read straight
                // from the file; for example a count of 3 reads 51 bytes for
                // MultiSectorReverse9Lkp.
                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 4))
                {
                    data[0] = blockdata[pos]; pos++;
                    if (multisectorData.Length < data[0] * 17)
                        multisectorData = new byte[data[0] * 17];
                    pos = 0;
                    multisectorSize = data[0] * 17;
                    GetBlockofData(ref multisectorData, pos, ref multisectorSize);
                    // Unless a POBox section follows (bit 5) or the sector section is absent (bit
                    // 6), the next file byte is the sector count. It is read into blockdata[0],
                    // where the sector section expects it with pos 0.
                    blocksize = 1;
                    if ((!CytaLixCommon.BitIsOn(rv.hdrFlag, 5)) && (!CytaLixCommon.BitIsOn(rv.hdrFlag, 6)))
                    {
                        pos = 0;
                        GetBlockofData(ref blockdata, pos, ref blocksize);
                    }

                    // multisectorSize is 0 when the count byte was 0, which skips the test; near
                    // the end of the file GetBlockofData may shorten it.
                    if (multisectorSize > 0)
                    {
                        if (MultiSectorReverse9Lkp(multisectorData, multisectorSize, nineDigit, ref rv))
                            return true;
                    }

                }
                // Flag bit 5 on: a 2-byte length follows, then that many POBox bytes. With bit 4
                // on, both length bytes come fresh from the file. Without bit 4, the first length
                // byte was already read as header byte 7, so it is moved to blockdata[0] and only
                // the second byte is read, into blockdata[1].
                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 5))
                {
                    if (CytaLixCommon.BitIsOn(rv.hdrFlag, 4))
                    {
                        blocksize = 2;
                        pos = 0;
                    }
                    else
                    {
                        blocksize = 1;
                        blockdata[0] = blockdata[7];
                        pos = 1;
                    }

                    GetBlockofData(ref blockdata, pos, ref blocksize);
                    // The length uses BitConverter's byte order; for example bytes 0x2C 0x01 give
                    // 300 on a little-endian machine.
                    POBoxSize = BitConverter.ToUInt16(blockdata, 0);
                    pos = 0;
                    if (POBoxData.Length < POBoxSize)
                        POBoxData = new byte[POBoxSize];
                    GetBlockofData(ref POBoxData, pos, ref POBoxSize);
                    // As in the multi-sector branch, the sector count byte is read here when a
                    // sector section follows, leaving pos 0 on it.
                    if (!CytaLixCommon.BitIsOn(rv.hdrFlag, 6))
                    {
                        blocksize = 1;
                        pos = 0;
                        GetBlockofData(ref blockdata, pos, ref blocksize);
                    }

                    if (POBoxSize > 0)
                    {
                        if (POBoxReverse9Lkp(POBoxData, POBoxSize, nineDigit))
                            return true;
                    }

                }
                // Flag bit 6 off: a sector section follows. On entry pos points at the sector
                // count, which is either header index 7 or index 0 after one of the branches above
                // re-read it.
                if (!CytaLixCommon.BitIsOn(rv.hdrFlag, 6))
                {
                    #region
                    rv.howManySectors[0] = blockdata[pos]; pos++;
                    // The directory has one entry per sector, a 1-byte key and a 1-byte start (2
                    // bytes with flag bit 1), followed by an end value of 1 byte (2 with flag bit
                    // 3). For example, 3 sectors with both bits off need 3 × 2 + 1 = 7 bytes; with
                    // both bits on, 3 × 3 + 2 = 11.
                    if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                        blocksize = rv.howManySectors[0] * 3;
                    else
                        blocksize = rv.howManySectors[0] * 2;
                    if (CytaLixCommon.BitIsOn(rv.hdrFlag, 3))
                        blocksize += 2;
                    else
                        blocksize += 1;
                    pos = 0;
                    GetBlockofData(ref blockdata, pos, ref blocksize);

                    // Walks every entry without stopping early, so afterwards pos always sits on
                    // the trailing end value, and a later matching key replaces an earlier one. On
                    // a key match, posNew is that entry's start and dataSize is the next entry's
                    // start minus it. A match on the last entry leaves dataSize 0, and the end
                    // value settles it below.
                    while (j < rv.howManySectors[0])
                    {
                        if (deliveryp[0] == blockdata[pos++])
                        {
                            if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                            {
                                posNew = (Int16)BitConverter.ToInt16(blockdata, pos);
                                pos += 2;
                            }
                            else
                                posNew = blockdata[pos++];
                            j++;
                            // Calculate RecSize
                            if (j < rv.howManySectors[0])
                            {
                                // pos + 1 skips the next entry's key byte to reach its start
                                // value. A start of 1 stands for the beginning of the data area,
                                // so its size is the next start in full.
                                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                                {
                                    if (posNew != 1)
                                        dataSize = (Int16)BitConverter.ToInt16(blockdata, pos + 1) - posNew;
                                    else
                                        dataSize = (Int16)BitConverter.ToInt16(blockdata, pos + 1);
                                }
                                else
                                {
                                    if (posNew != 1)
                                        dataSize = blockdata[pos + 1] - posNew;
                                    else
                                        dataSize = blockdata[pos + 1];
                                }
                            }
                        }
                        else
                        {
                            pos++;
                            if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                                pos++;
                            j++;
                        }
                    }

                    // posNew stays 0 when no key matched deliveryp, so the block holds no sector
                    // for this code.
                    if (posNew == 0)
                        return false;
                    rv.singleRec = 0;
                    // Example with 1-byte values, starts 1, 12 and 30 and end value 45: the first
                    // entry gives start 1 and size 12, the second gives start 12 and size 30 - 12
                    // = 18, and the last gets its size here as 45 - 30 = 15.
                    if (dataSize == 0)
                    {
                        if (!CytaLixCommon.BitIsOn(rv.hdrFlag, 3))
                        {
                            dataSize = blockdata[pos] - posNew;
                            pos += posNew;
                        }
                        else
                        {
                            dataSize = (Int16)BitConverter.ToInt16(blockdata, pos) - posNew;
                            pos += posNew;
                        }
                    }
                    else
                    {
                        if (CytaLixCommon.BitIsOn(rv.hdrFlag, 2))
                            pos += posNew;
                        else
                            pos += posNew;
                    }
                    // A start of 1 becomes a relative seek of 0. The seek counts from the stream
                    // position left after the directory and its end value, so in the example above
                    // the first sector's data begins right after the directory and the second's 12
                    // bytes past it.
                    if (posNew == 1)
                        pos--;
                    if (posNew == 1)
                        posNew--;
                    MoveFilePointer(posNew);
                    pos = 0;
                    // Reads dataSize bytes of sector data to the start of blockdata; pos then
                    // walks it record by record.
                    GetBlockofData(ref blockdata, pos, ref dataSize);
                    posOld = pos;
                    j = 0;
                    // Each record opens with a header byte. Header bit 0 marks a record that
                    // matches on its own; any other record carries a list of one-byte values
                    // compared with zip4.
                    while (pos < dataSize)
                    {
                        rv.sector_hdr[0] = blockdata[pos++];
                        secblk = 0;
                        sndxid = 0;
                        rv.sector_blk[0] = 0;
                        rv.sector_sndxID[0] = 0;
                        rv.sector_sndxID[1] = 0;

                        // Header bit 0 on: the record's identifier and block fields are copied
                        // into rv, singleRec becomes 1, and the search succeeds without looking at
                        // zip4.
                        if (CytaLixCommon.BitIsOn(rv.sector_hdr, 0))
                        {
                            #region
                            if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 1))
                            {
                                // Header bits 3, 5, 6 and 7 encode the block number 1-13, tested
                                // from the largest combination down so the first one that fits
                                // wins; for example bits 3, 5 and 7 give 3, not 8. With none of
                                // these bits on, secblk stays 0 and the block number is read from
                                // the byte after the identifier.
                                if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 1;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                                    secblk = 2;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 5))
                                    secblk = 3;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                                    secblk = 4;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 5;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                   CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                                   CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 6;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                                    secblk = 7;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 8;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 9;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3))
                                    secblk = 10;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5))
                                    secblk = 11;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                                    secblk = 12;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 13;

                                // Header bit 4 selects a 2-byte identifier for rv.sector_sndxID;
                                // otherwise one byte is read and the second is set to 0.
                                if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 4))
                                {
                                    rv.sector_sndxID[0] = blockdata[pos]; pos++;
                                    rv.sector_sndxID[1] = 0;
                                }
                                else
                                {
                                    Array.Copy(blockdata, pos, rv.sector_sndxID, 0, 2);
                                    pos += 2;
                                }
                                if (secblk == 0)
                                    rv.sector_blk[0] = blockdata[pos++];
                                else
                                    rv.sector_blk[0] = Convert.ToByte(secblk);

                            }
                            else
                            {
                                // Header bit 1 on: only the identifier follows, with no block
                                // number.
                                if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 4))
                                {
                                    rv.sector_sndxID[0] = blockdata[pos]; pos++;
                                    rv.sector_sndxID[1] = 0;
                                }
                                else
                                {
                                    Array.Copy(blockdata, pos, rv.sector_sndxID, 0, 2);
                                    pos += 2;
                                }
                            }

                            rv.singleRec = 1;
                            return true;
                            #endregion
                        }

                        // The same bit table gives the length of the value list, 1-13. When no
                        // combination fits, sndxid stays 0 and the length comes from a byte that
                        // follows the identifier and the block field.
                        if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 1;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                            sndxid = 2;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 5))
                            sndxid = 3;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                            sndxid = 4;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 5;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                           CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                           CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 6;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                            sndxid = 7;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 8;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 9;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 3))
                            sndxid = 10;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5))
                            sndxid = 11;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                            sndxid = 12;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 13;

                        if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 4))
                        {
                            rv.sector_sndxID[0] = blockdata[pos]; pos++;
                            rv.sector_sndxID[1] = 0;
                        }
                        else
                        {
                            Array.Copy(blockdata, pos, rv.sector_sndxID, 0, 2);
                            pos += 2;
                        }

                        // Header bit 1 off: a block-number byte follows the identifier.
                        if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 1))
                            rv.sector_blk[0] = blockdata[pos++];

                        if (sndxid == 0)
                            sndxid = blockdata[pos++];
                        // The values are consumed from blockdata even when none match, so the next
                        // record starts right after them.
                        Array.Copy(blockdata, pos, blksndxid, 0, sndxid);
                        pos += sndxid;
                        i = 0;
                        // A value equal to zip4 matches. A value of 100 or more after the first
                        // value marks a run covering the integers above the previous value up to
                        // previous + value - 100. For example, values 20 and 105 cover 21 through
                        // 25, so zip4 23 matches because 20 + 105 - 100 = 25 ≥ 23 > 20.
                        for (; i < sndxid; i++)
                        {
                            if (zip4[0] == blksndxid[i])
                                return true; 
                            if (blksndxid[i] >= 100)
                                if (i > 0)
                                    if ((((blksndxid[i - 1] + blksndxid[i]) - 100) >= zip4[0]) && (zip4[0] > blksndxid[i - 1]))
                                        return true;
                        }

                    }
                    
                    // No sector record matched, so the multi-sector and POBox data read earlier
                    // from the header are tested again before giving up.
                    if (multisectorSize > 0)
                    {
                        if (MultiSectorReverse9Lkp(multisectorData, multisectorSize, nineDigit, ref rv))
                            return true;
                    }
                    if (POBoxSize > 0)
                    {
                        return POBoxReverse9Lkp(POBoxData, POBoxSize, nineDigit);
                    }
                    #endregion
                    return false;
                }
                // Sector section absent (bit 6 on): with a POBox section, its result is the
                // answer; otherwise the block cannot match.
                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 5))
                {
                    return POBoxReverse9Lkp(POBoxData, POBoxSize, nineDigit);
                }
            }

            catch (Exception e)
            {
                // Parse errors on non-digit input, reads past a buffer's end and streams that were
                // never opened all end here and yield false.
                log.Debug("SearchData() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("SearchData() " + e.StackTrace + "\r\n");
                string error = e.Message.ToString();
            }

            return false;
        }

        /// <summary>
        /// Decodes a block like SearchData, but reads up to 20000 bytes of it in a single call and
        /// takes each section from that buffer. A sector hit counts only when the identifier equals
        /// dx1[9] and dx1[10], or when identifier byte 0 plus 1 equals dx1[9] and byte 1 equals
        /// dx1[10]; dx1 therefore needs at least 11 bytes. Multi-sector and POBox matches skip that
        /// identifier check.
        /// </summary>
        public static bool SearchData_DEBUG(int offset, byte[] nineDigit, ref DataLayout.DataLayout.AccuRev9 rv, byte[] dx1)
        {
            try
            {
                byte[] data = new byte[4];
                byte[] blockdata = new byte[20000];
                int blocksize = 0;
                int pos = 0;
                int i = 0;
                short j = 0;
                byte[] deliveryp = new byte[1];
                byte[] zip4 = new byte[1];
                byte[] blksndxid = new byte[100];
                short secblk = 0;
                short sndxid = 0;
                int posNew = 0;
                byte[] multisectorData = new byte[1];
                int multisectorSize = 0;
                byte[] POBoxData = new byte[1];
                int POBoxSize = 0;
                int posOld = 0;
                int dataSize = 0;

                deliveryp[0] = Convert.ToByte(Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 5, 2)));
                zip4[0] = Convert.ToByte(Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 7, 2)));

                rv.sector[0] = deliveryp[0];

                iFsRevlkS[0].Seek(0, SeekOrigin.Begin);
                iFsRevlkS[0].Seek(offset, SeekOrigin.Begin);

                // The whole block is read in one call, and each section below is taken from this
                // buffer, so the offsets below stay relative to it.
                blocksize = 20000;
                GetBlockofData(ref blockdata, pos, ref blocksize);
                rv.fileNum = blockdata[pos]; pos++;
                Array.Copy(blockdata, pos, data, 0, 4);
                pos += 4;
                rv.offset = BitConverter.ToInt32(data, 0);
                rv.lastTwoDigitOfZipcode[0] = blockdata[pos]; pos++;
                rv.hdrFlag[0] = blockdata[pos]; pos++;
                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 4))
                {
                    data[0] = blockdata[pos]; pos++;
                    // The 17-byte entries are copied out of the buffer already read, and pos moves
                    // past them, so the sections that follow are read in place.
                    multisectorData = new byte[data[0] * 17];
                    multisectorSize = data[0] * 17;
                    Array.Copy(blockdata, pos, multisectorData, 0, multisectorSize);
                    pos += multisectorSize;
                    blocksize = 1;
                    if (multisectorSize > 0)
                    {
                        if (MultiSectorReverse9Lkp(multisectorData, multisectorSize, nineDigit, ref rv))
                            return true;
                    }
                }
                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 5))
                {
                    // The 2-byte POBox length sits at pos in the buffer, with its entries right
                    // after it.
                    POBoxSize = BitConverter.ToUInt16(blockdata, pos);
                    pos += 2;
                    POBoxData = new byte[POBoxSize];
                    Array.Copy(blockdata, pos, POBoxData, 0, POBoxSize);
                    pos += POBoxSize;
                    if (POBoxSize > 0)
                    {
                        if (POBoxReverse9Lkp(POBoxData, POBoxSize, nineDigit))
                            return true;
                    }
                }
                if (!CytaLixCommon.BitIsOn(rv.hdrFlag, 6))
                {
                    #region
                    // pos now points at the sector count inside the single buffer, and the
                    // directory is read in place right after it.
                    rv.howManySectors[0] = blockdata[pos]; pos++;
                    if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                        blocksize = rv.howManySectors[0] * 3;
                    else
                        blocksize = rv.howManySectors[0] * 2;
                    if (CytaLixCommon.BitIsOn(rv.hdrFlag, 3))
                        blocksize += 2;
                    else
                        blocksize += 1;
                    
                    while (j < rv.howManySectors[0])
                    {
                        if (deliveryp[0] == blockdata[pos++])
                        {
                            if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                            {
                                posNew = (Int16)BitConverter.ToInt16(blockdata, pos);
                                pos += 2;
                            }
                            else
                                posNew = blockdata[pos++];
                            j++;
                            // Calculate RecSize
                            if (j < rv.howManySectors[0])
                            {
                                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                                {
                                    if (posNew != 1)
                                        dataSize = (Int16)BitConverter.ToInt16(blockdata, pos + 1) - posNew;
                                    else
                                        dataSize = (Int16)BitConverter.ToInt16(blockdata, pos + 1);
                                }
                                else
                                {
                                    if (posNew != 1)
                                        dataSize = blockdata[pos + 1] - posNew;
                                    else
                                        dataSize = blockdata[pos + 1];
                                }
                            }
                        }
                        else
                        {
                            pos++;
                            if (CytaLixCommon.BitIsOn(rv.hdrFlag, 1))
                                pos++;
                            j++;
                        }
                    }
                    
                    if (posNew == 0)
                        return false;
                    
                    if (dataSize == 0)
                    {
                        if (!CytaLixCommon.BitIsOn(rv.hdrFlag, 3))
                        {
                            dataSize = blockdata[pos] - posNew;
                            pos += posNew;
                        }
                        else
                        {
                            dataSize = (Int16)BitConverter.ToInt16(blockdata, pos) - posNew;
                            pos += posNew;
                        }
                    }
                    else
                    {
                        if (CytaLixCommon.BitIsOn(rv.hdrFlag, 2))
                            pos += posNew;
                        else
                            pos += posNew;
                    }
                    if (posNew == 1)
                        pos--;

                    // The sector data is located inside the buffer: pos moves from the directory's
                    // end value by posNew, or by posNew - 1 for a start of 1, and adding pos turns
                    // dataSize into an end index.
                    dataSize += pos;
                    posOld = pos;
                    j = 0;
                    while (pos < dataSize)
                    {
                        rv.sector_hdr[0] = blockdata[pos++];
                        secblk = 0;
                        sndxid = 0;
                        rv.sector_blk[0] = 0;
                        rv.sector_sndxID[0] = 0;
                        rv.sector_sndxID[1] = 0;

                        if (CytaLixCommon.BitIsOn(rv.sector_hdr, 0))
                        {
                            #region
                            if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 1))
                            {
                                // This variant's table uses only header bits 5, 6 and 7 for block
                                // numbers 1-6, with the first fitting combination winning; for
                                // example bits 5 and 7 give 2.
                                if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                                    secblk = 1;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                   CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 2;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 3;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5))
                                    secblk = 4;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                                    secblk = 5;
                                else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                                    secblk = 6;

                                if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 4))
                                {
                                    rv.sector_sndxID[0] = blockdata[pos]; pos++;
                                    rv.sector_sndxID[1] = 0;
                                }
                                else
                                {
                                    Array.Copy(blockdata, pos, rv.sector_sndxID, 0, 2);
                                    pos += 2;
                                }
                                if (secblk == 0)
                                    rv.sector_blk[0] = blockdata[pos++];
                                else
                                    rv.sector_blk[0] = Convert.ToByte(secblk);

                            }
                            else
                            {
                                if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 4))
                                {
                                    rv.sector_sndxID[0] = blockdata[pos]; pos++;
                                    rv.sector_sndxID[1] = 0;
                                }
                                else
                                {
                                    Array.Copy(blockdata, pos, rv.sector_sndxID, 0, 2);
                                    pos += 2;
                                }
                            }

                            // A single-record hit is accepted only for an identifier equal to
                            // dx1[9..10], or one whose first byte is one below dx1[9].
                            if (((rv.sector_sndxID[0] == dx1[9]) && (rv.sector_sndxID[1] == dx1[10])) || ((rv.sector_sndxID[0] + 1 == dx1[9]) && (rv.sector_sndxID[1] == dx1[10])))
                            {
                                return true;
                            }
                            return false;
                            #endregion
                        }

                        // The value-list length comes from bits 5, 6 and 7 alone, 1-6; 0 means a
                        // length byte follows.
                        if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                                    CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                            sndxid = 1;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 2;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6) &&
                            CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 3;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 5))
                            sndxid = 4;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 6))
                            sndxid = 5;
                        else if (CytaLixCommon.BitIsOn(rv.sector_hdr, 7))
                            sndxid = 6;


                        if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 4))
                        {
                            rv.sector_sndxID[0] = blockdata[pos]; pos++;
                            rv.sector_sndxID[1] = 0;
                        }
                        else
                        {
                            Array.Copy(blockdata, pos, rv.sector_sndxID, 0, 2);
                            pos += 2;
                        }

                        if (!CytaLixCommon.BitIsOn(rv.sector_hdr, 1))
                            rv.sector_blk[0] = blockdata[pos++];

                        if (sndxid == 0)
                            sndxid = blockdata[pos++];
                        Array.Copy(blockdata, pos, blksndxid, 0, sndxid);
                        pos += sndxid;
                        i = 0;
                        for (; i < sndxid; i++)
                        {
                            // A zip4 match ends the search either way: true for an accepted
                            // identifier, false otherwise, without trying later records.
                            if (zip4[0] == blksndxid[i])
                            {
                                if (((rv.sector_sndxID[0] == dx1[9]) && (rv.sector_sndxID[1] == dx1[10])) || ((rv.sector_sndxID[0] + 1 == dx1[9]) && (rv.sector_sndxID[1] == dx1[10])))
                                {
                                    return true;
                                }
                                return false;
                            }
                            if (blksndxid[i] >= 100)
                                if (i > 0)
                                    if ((((blksndxid[i - 1] + blksndxid[i]) - 100) >= zip4[0]) && (zip4[0] > blksndxid[i - 1]))
                                    {
                                        if (((rv.sector_sndxID[0] == dx1[9]) && (rv.sector_sndxID[1] == dx1[10])) || ((rv.sector_sndxID[0] + 1 == dx1[9]) && (rv.sector_sndxID[1] == dx1[10])))
                                        {
                                            return true;
                                        }
                                        return false;
                                    }
                        }
                    }

                    // Reached only when no record's value list held zip4.
                    if (multisectorSize > 0)
                    {
                        if (MultiSectorReverse9Lkp(multisectorData, multisectorSize, nineDigit, ref rv))
                            return true;
                    }
                   if (POBoxSize > 0)
                    {
                        return POBoxReverse9Lkp(POBoxData, POBoxSize, nineDigit);
                    }
                    #endregion
                    return false;
                }
                if (CytaLixCommon.BitIsOn(rv.hdrFlag, 5))
                {
                    return POBoxReverse9Lkp(POBoxData, POBoxSize, nineDigit);
                }
            }

            catch (Exception e)
            {
                log.Debug("SearchData_DEBUG() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("SearchData_DEBUG() " + e.StackTrace + "\r\n");
                string error = e.Message.ToString();
            }

            return false;
        }

        /// <summary>
        /// Walks 17-byte entries and reads four two-digit ASCII fields at offsets 5, 7, 9 and 11 of
        /// each: a start key, a start value, an end key and an end value. Returns true when the
        /// code's key (characters 5-6) equals the start key and its value (characters 7-8) runs
        /// from the start value to 99, or when the key equals the end key and the value runs from 0
        /// to the end value.
        /// </summary>
        public static bool MultiSectorReverse9Lkp(byte[] multiSectorData, int multiSectorSize, byte[] nineDigit, ref DataLayout.DataLayout.AccuRev9 rv)
        {
            byte[] zip5 = new byte[4];
            byte[] data = new byte[4];
            short zip5_1 = 0;
            short zip4_1 = 0;
            short zip5_2 = 0;
            short zip4_2 = 0;
            short zip4 = 0;
            short deliveryp = 0;
            short i = 0;

            zip4 = Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 5, 2));
            deliveryp = Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 7, 2));
            while (i < multiSectorSize)
            {
                // A non-digit byte in any field throws FormatException to the caller, whose catch
                // in SearchData turns it into false.
                zip5_1 = Int16.Parse(System.Text.Encoding.ASCII.GetString(multiSectorData, i + 5, 2));
                zip4_1 = Int16.Parse(System.Text.Encoding.ASCII.GetString(multiSectorData, i + 7, 2));
                zip5_2 = Int16.Parse(System.Text.Encoding.ASCII.GetString(multiSectorData, i + 9, 2));
                zip4_2 = Int16.Parse(System.Text.Encoding.ASCII.GetString(multiSectorData, i + 11, 2));
                // For example, entry fields 12, 40, 13 and 05 match the pairs 12/57 and 13/03 but
                // not 12/30. When the start and end keys are equal, the else means only the first
                // test is made.
                if (zip4 == zip5_1)
                {
                    if (deliveryp >= zip4_1 && deliveryp <= 99)
                    {
                        return true;
                    }
                }
                else if (zip4 == zip5_2)
                {
                    if (deliveryp >= 0 && deliveryp <= zip4_2)
                    {
                        return true;
                    }
                }
                i += 17;
            }
            return false;
        }

        /// <summary>
        /// Walks variable-length entries of raw byte values. Each entry starts with a type byte, a
        /// key and a value; type 3 adds an end value (4 bytes in all), type 4 adds a second key and
        /// an end value (5 bytes), and any other type is 3 bytes. Characters 5-6 of nineDigit are
        /// compared with keys and characters 7-8 with values.
        /// </summary>
        public static bool POBoxReverse9Lkp(byte[] POBoxData, int POBoxSize, byte[] nineDigit)
        {
            byte[] zip5 = new byte[4];
            byte[] data = new byte[4];
            Boolean SectorZipFound = false;
            short secblk = 0;
            short zip4 = 0;
            short deliveryp = 0;
            short zip4_1 = 0;
            short zip5_1 = 0;
            short zip4_2 = 0;
            short count = 0;

            deliveryp = Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 5, 2));

            zip4 = Int16.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 7, 2));
            while (count < POBoxSize)
            {
                SectorZipFound = false;
                secblk = POBoxData[count++];
                zip5_1 = POBoxData[count++];
                zip4_2 = POBoxData[count++];
                // Any entry type matches exactly when both its key and its value equal the code's.
                if (deliveryp == zip5_1)
                {
                    SectorZipFound = true;
                    if (zip4 == zip4_2)
                        return true;
                }
                // Type 3 is a value range on one key; for example, bytes 3, 12, 40, 55 match key
                // 12 with values 40 through 55.
                if (secblk == 3)
                {
                    zip4_1 = POBoxData[count++];
                    if (SectorZipFound)
                    {
                        if (zip4 >= zip4_2 && zip4 <= zip4_1)
                            return true;
                    }
                }
                else if (secblk == 4)
                {
                    // Type 4 is a range that crosses into the next key; for example, bytes 4, 12,
                    // 90, 13, 10 match key 12 with values 90-99 and key 13 with values 0-10.
                    if (SectorZipFound)
                    {
                        if (zip4 >= zip4_2 && zip4 <= 99)
                            return true;
                    }
                    SectorZipFound = false;
                    zip5_1 = POBoxData[count++];
                    zip4_1 = POBoxData[count++];
                    if (deliveryp == zip5_1)
                        SectorZipFound = true;
                    if (SectorZipFound)
                    {
                        if (zip4 >= 0 && zip4 <= zip4_1)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves IDX.20 forward by pos bytes from its current position; SearchData uses it to skip
        /// from the end of the sector directory to the chosen sector's data. Always returns true.
        /// </summary>
        public static bool MoveFilePointer(int pos)
        {
            iFsRevlkS[0].Seek(pos, SeekOrigin.Current);
            return true;
        }

        /// <summary>
        /// Reads len bytes from IDX.20's current position into data, starting at index pos. When no
        /// more than len bytes remain, len is set to the remaining count and only those bytes are
        /// read, and callers see the shorter length through the ref. At end of file it returns
        /// false, reads nothing and leaves len and data unchanged; the callers in this class do not
        /// check the result.
        /// </summary>
        public static bool GetBlockofData(ref byte[] data, int pos, ref int len)
        {
            if (iFsRevlkS[0].Length == iFsRevlkS[0].Position)
                return false;
            if ((iFsRevlkS[0].Length - iFsRevlkS[0].Position) > len)
            {
                // Only this branch grows data: it replaces the caller's array through the ref
                // parameter with one sized to len, without counting pos.
                if (data.Length < len)
                    data = new byte[len];
                iFsRevlkR[0].Read(data, pos, len);
                return true;
            }
            len = (int)(iFsRevlkS[0].Length - iFsRevlkS[0].Position);
            iFsRevlkR[0].Read(data, pos, len);
            return true;

        }

        /// <summary>
        /// Scans Rev9ExtData from pos in 7-byte steps for the next record whose first 3 bytes equal
        /// the first 3 bytes of the prefix in BitConverter form, and returns that record's 4-byte
        /// offset, or 0 once the scan reaches Rev9ExtLen. pos is left just past the match, so the
        /// next call resumes after it. For example, 70123 is 0x0111EB, stored as bytes EB 11 01 00
        /// on a little-endian machine, so records that start with EB 11 01 match.
        /// </summary>
        public static int GetNextoffset(byte[] nineDigit, ref int pos)
        {
            byte[] zip5 = new byte[4];
            int offset = 0;
            zip5 = BitConverter.GetBytes(Int32.Parse(System.Text.Encoding.ASCII.GetString(nineDigit, 0, 5)));
           
            while(pos < Rev9ExtLen)
            {
                // A record counts as a match when CytaLixCommon.CompareBytes returns 0 for the 3
                // key bytes.
                if (CytaLixCommon.CompareBytes(zip5, 0, Rev9ExtData, pos, 3) == 0)
                {
                    Array.Clear(zip5, 0, zip5.Length);
                    Array.Copy(Rev9ExtData, pos + 3, zip5, 0, 4);
                    offset = BitConverter.ToInt32(zip5, 0);
                    pos = pos + 7;
                    return offset;
                }
                pos = pos + 7;
            }
            return offset;
        }

        /// <summary>
        /// Returns true without using rv.
        /// </summary>
        public static bool RetrieveData(DataLayout.DataLayout.AccuRev9 rv)
        {
            return true;
        }
    }
}
