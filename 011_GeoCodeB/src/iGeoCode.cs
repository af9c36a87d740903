/*
 * Resolves postal codes to 32-character geocode records. Six- or seven-character codes that start
 * with a letter go to iCanadaGeoCode. Nine-digit ZIP+4 codes are looked up in a .dat file, using a
 * whole-file offset table read from the matching .idx file. Open must run first: it sets up the
 * Canada lookup, loads the index into memory and keeps the .dat stream open, and LoadRecords and
 * both DataLookUp methods seek in that stream. For each five-digit ZIP, LoadRecords reads a block
 * of 31-byte records plus two sorted lookup tables keyed on the +4 digits, and caches them until a
 * different ZIP arrives. The TORDARIX_ methods wrap the native iGeoCd calls and share one inquiry
 * struct between calls.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using GeoCodeB;

/// <summary>
/// Looks up a ZIP+4 in the .dat/.idx pair, or sends Canadian codes to iCanadaGeoCode. The TORDARIX_
/// methods instead go through the native geocoder handle.
/// </summary>
public class iGeoCode
{
    /// <summary>
    /// Static, so every instance shares these streams. Slot 0 holds the open .dat file, slot 1 is
    /// used only briefly while the index is read.
    /// </summary>
    public static FileStream[] iAZGeoFs = new FileStream[13];
    public static BinaryReader[] iAZGeoFr = new BinaryReader[13];

    /// <summary>
    /// Width in bytes of each HighPlus4 entry for the loaded ZIP: 4 when the block header flag byte
    /// is 1, otherwise 3.
    /// </summary>
    public short largeData = 0;
    /// <summary>
    /// ZIP whose block is currently loaded; 0 means nothing is cached, and it is reset to 0 after
    /// any failed load or exception so the next call reloads.
    /// </summary>
    public int zpcode = 0;
    public int HowManyKeys = 0;
    public int HowManyPlus4 = 0;
    public Int16 HowManyLowPlus4 = 0;
    public Int16 HowManyHighPlus4 = 0;

    private iCanadaGeoCode icanadaGeoCode = null;
    private Regex allNumbers_regex = new Regex(@"^\d+$");
    private Regex alphabet_regex = new Regex("^[A-Za-z]{1}");

    /// <summary>
    /// Shared by all TORDARIX_ methods: INQUIRY/MIDPOINT set its zip_code, and RECORD/SCROLL
    /// overwrite its nested record.
    /// </summary>
    private iGeoCd.TagInquiryAgc pInquiry = new iGeoCd.TagInquiryAgc();
    private iGeoCd.TagOpenAgc azpath = new iGeoCd.TagOpenAgc();

    /// <summary>
    /// Whole .idx file, four bytes per ZIP: the entry for ZIP z starts at byte (z - 1) * 4.
    /// </summary>
    public byte[] zpindex = new byte[1];
    public byte[] inRec = new byte[1];
    public byte[] Plus4 = new byte[1];

    /// <summary>
    /// Entries of 3 bytes each: a high-pair value (first two digits of the +4), then a UInt16 count
    /// of HighPlus4 entries in that group.
    /// </summary>
    public byte[] LowPlus4 = new byte[1];
    /// <summary>
    /// Entries of largeData bytes each: a low-pair value (last two digits of the +4), then a
    /// 1-based record number in the remaining 2 or 3 bytes.
    /// </summary>
    public byte[] HighPlus4 = new byte[1];
    public iGeoCode(){}

    public int TORDARIX_CLOSE(int hAccuhnd)
    {
        return iGeoCd.agc_close(hAccuhnd);
    }
    public int TORDARIX_OPEN(string pszPath)
    {
        azpath.datapath = pszPath;
        byte[] pszErr = new byte[256];

        // The 256-byte buffer is all zeros, so errormsg starts as 255 NUL characters. The native
        // call may write a message into azpath, but this method returns only the handle.
        pszErr[255] = (byte)'\0';
        azpath.errormsg = Encoding.ASCII.GetString(pszErr, 0, 255);

        int res = iGeoCd.agc_open(ref azpath);
        
        return res;
    }
    /// <summary>
    /// The int returned by agc_inquiry is discarded; the count is read from the struct the call
    /// filled.
    /// </summary>
    public int TORDARIX_INQUIRY(int hAccuhnd, string zipcode)
    {
        pInquiry.zip_code = zipcode;
        iGeoCd.agc_inquiry(hAccuhnd, ref pInquiry);

        return pInquiry.record_count;
    }
    public int TORDARIX_MIDPOINT(int hAccuhnd, string zipcode)
    {
        pInquiry.zip_code = zipcode;
        iGeoCd.agc_midpoint(hAccuhnd, ref pInquiry);

        return pInquiry.record_count;
    }
    public int TORDARIX_RECORD(int hAccuhnd, int recnum, ref string outData)
    {
        // Overwrites pInquiry.record, so the output reflects only the latest RECORD or SCROLL
        // call.
        int retvalue = iGeoCd.agc_record(hAccuhnd, ref (pInquiry.record), recnum);

        // Comma-separated output. Order is zip, latitude_from, latitude_to, longitude_from,
        // longitude_to, then text fields and side_flag. D10 zero-pads each coordinate to ten
        // digits, so 123 prints as 0000000123. The FIPS codes and the decimal and degree
        // sub-structs are not emitted.
        string rec = String.Format("{0},{1,-10:D10},{2,-10:D10},{3,-10:D10},{4,-10:D10},{5},{6},{7},{8},{9},{10},{11},{12},{13}", pInquiry.record.zip_code1, pInquiry.record.latitude_from, pInquiry.record.latitude_to, pInquiry.record.longitude_from, pInquiry.record.longitude_to, pInquiry.record.state_abbrev, pInquiry.record.county_name, pInquiry.record.tlid, pInquiry.record.carrier_route, pInquiry.record.pmsa_code, pInquiry.record.cmsa_code, pInquiry.record.tract_number, pInquiry.record.block_number, pInquiry.record.side_flag);
        outData = rec;

        return retvalue;
    }
    public void TORDARIX_DATE(int hAccuhnd, ref string outData)
    {
        // The native call receives no length, so this buffer's capacity is the only room it has.
        StringBuilder pszdate = new StringBuilder(7);
        iGeoCd.agc_date(hAccuhnd, pszdate);
        outData = pszdate.ToString();
    }
    public void TORDARIX_VERSION(int hAccuhnd, ref string s_version)
    {
        StringBuilder version = new StringBuilder(50);
        // The handle argument is not passed; version text comes from the DLL itself, limited to 50
        // characters.
        iGeoCd.agc_version(version, 50);
        s_version = version.ToString();
    }
    public int TORDARIX_SCROLL_FIRST(int hAccuhnd, string inData, ref string outData)
    {
        StringBuilder start_pos = new StringBuilder(11);
        start_pos.Append(inData);
        int retvalue = iGeoCd.agc_scroll_first(hAccuhnd, ref (pInquiry.record), start_pos);

        string rec = String.Format("{0},{1,-10:D10},{2,-10:D10},{3,-10:D10},{4,-10:D10},{5},{6},{7},{8},{9},{10},{11},{12},{13}", pInquiry.record.zip_code1, pInquiry.record.latitude_from, pInquiry.record.latitude_to, pInquiry.record.longitude_from, pInquiry.record.longitude_to, pInquiry.record.state_abbrev, pInquiry.record.county_name, pInquiry.record.tlid, pInquiry.record.carrier_route, pInquiry.record.pmsa_code, pInquiry.record.cmsa_code, pInquiry.record.tract_number, pInquiry.record.block_number, pInquiry.record.side_flag);
        outData = rec;

        return retvalue;
    }
    public int TORDARIX_SCROLL_NEXT(int hAccuhnd, ref string outData)
    {
        int retvalue = iGeoCd.agc_scroll_next(hAccuhnd, ref (pInquiry.record));

        string rec = String.Format("{0},{1,-10:D10},{2,-10:D10},{3,-10:D10},{4,-10:D10},{5},{6},{7},{8},{9},{10},{11},{12},{13}", pInquiry.record.zip_code1, pInquiry.record.latitude_from, pInquiry.record.latitude_to, pInquiry.record.longitude_from, pInquiry.record.longitude_to, pInquiry.record.state_abbrev, pInquiry.record.county_name, pInquiry.record.tlid, pInquiry.record.carrier_route, pInquiry.record.pmsa_code, pInquiry.record.cmsa_code, pInquiry.record.tract_number, pInquiry.record.block_number, pInquiry.record.side_flag);
        outData = rec;

        return retvalue;
    }

    //-----------------------------------------> Other def methods

    public bool Open(string filePath)
    {
        // filePath is a base name without extension: ".dat" and ".idx" are appended to it. The
        // Canada data is expected in a "Canada" folder beside it. Returns false if either file is
        // missing.
        int len = filePath.Length;
        FileInfo fi = new FileInfo(filePath);
        DirectoryInfo di = fi.Directory;
        string canadaDir = Path.Combine(di.FullName, "Canada");

        // Created before the file checks, so DataLookUp can call isActive on it even when the
        // Canadian data is absent.
        icanadaGeoCode = new iCanadaGeoCode(canadaDir);
        bool isCanadaActive = icanadaGeoCode.isActive();

        if (!isCanadaActive)
        {
        }

        string AZpath = filePath + ".dat";
        isCanadaActive = File.Exists(AZpath);
        if (!isCanadaActive)
        {
            return false;
        }
        iAZGeoFs[0] = new FileStream(AZpath, FileMode.Open, FileAccess.Read, FileShare.Read);
        iAZGeoFr[0] = new BinaryReader(iAZGeoFs[0]);

        AZpath = filePath + ".idx";
        isCanadaActive = File.Exists(AZpath);
        if (!isCanadaActive)
        {
            return false;
        }

        iAZGeoFs[1] = new FileStream(AZpath, FileMode.Open, FileAccess.Read, FileShare.Read);
        iAZGeoFr[1] = new BinaryReader(iAZGeoFs[1]);

        // The entire index is held in memory, so its stream is closed right away, while the .dat
        // stream stays open for LoadRecords.
        zpindex = new byte[(int)iAZGeoFs[1].Length];
        zpindex = iAZGeoFr[1].ReadBytes((int)iAZGeoFs[1].Length);

        iAZGeoFr[1].Close();
        iAZGeoFs[1].Close();
        return true;
    }
    public void Close()
    {
        // Closes only the .dat reader and stream; the index was closed in Open.
        iAZGeoFr[0].Close();
        iAZGeoFs[0].Close();
    }
    /// <summary>
    /// Returns true with a 32-character record in outputData on a hit. A failed ZIP load or a
    /// failed +4 search blanks outputData, while the length, zero-ZIP and high-group misses leave
    /// it unchanged. A null inData skips the Canada branch and then throws, which the catch turns
    /// into false.
    /// </summary>
    public bool DataLookUp(string inData, ref string outputData)
    {
        try
        {
            if (inData != null)
            {
                inData = inData.Trim();
            }

            // Canada lookup applies only when the trimmed text has length 6 or 7 and starts with a
            // letter; "K1A 0B1" becomes "K1A0B1" before the call.
            if (icanadaGeoCode.isActive() && inData != null && (inData.Length == 6 || inData.Length == 7) && isCanadaFormat(inData))
            {
                if (inData.Length == 7)
                {
                    inData = inData.Replace(" ", "");
                }
                
                outputData = icanadaGeoCode.canadaGeoCodeLookupAX(inData);
                return true;
            }

            ushort i = 0;
            int j = 0;
            byte[] blankRecTemp = new byte[32];
            byte[] breakup = {(byte)'\r', (byte)'\n'};

            for (i = 0; i < 32;i++ )
            {
                blankRecTemp[i] = (byte)' ';
            }

            // The first nine characters must be ZIP+4 digits: for "123456789", zipD is 12345, the
            // high pair is 67 and the low pair is 89. Non-digits make Parse throw, which lands in
            // the catch.
            if (inData.Length < 9)
                return false;

            int zipD = int.Parse(inData.Substring(0, 5));

            if (zipD == 0)
                return false;

            // The cached tables are reused while consecutive lookups share a ZIP; only a change
            // triggers a disk read.
            if (zipD != zpcode)
            {
                zpcode = zipD;
                bool good = LoadRecords();

                if (!good)
                {
                    zpcode = 0;
                    outputData = Encoding.ASCII.GetString(blankRecTemp, 0, 32);
                    return false;
                }
            }

            byte[] plusFourTemp = new byte[4];
            byte[] plusFourBig = new byte[1];
            byte[] plusFourSmall = new byte[1];

            ushort numHigh = (ushort)0;
            ushort numHigh_sum = (ushort)0;
            int searchResult = 0;

            i = 0;
            j = 0;

            plusFourTemp = BitConverter.GetBytes(int.Parse(inData.Substring(5, 4)));
            plusFourBig[0] = Convert.ToByte(Int16.Parse(inData.Substring(5, 2)));
            plusFourSmall[0] = Convert.ToByte(Int16.Parse(inData.Substring(7, 2)));

            numHigh = 0;
            // Walks the sorted high-pair groups, summing their counts. On a match, numHigh_sum is
            // the group's first HighPlus4 index and numHigh is one past its last. Example: entries
            // (10, 5) and (67, 3) with target 67 give the range 5 to 8.
            for (i = 0; i < (LowPlus4.Length / 3); i++)
            {
                if (plusFourBig[0] == LowPlus4[i*3])
                {
                    numHigh_sum = numHigh;
                    numHigh = BitConverter.ToUInt16(LowPlus4, i * 3 + 1);
                    numHigh = (ushort) (numHigh + numHigh_sum);
                    break;
                }
                else
                {
                    numHigh = (ushort) (numHigh + BitConverter.ToUInt16(LowPlus4, i * 3 + 1));
                    // Groups are in ascending order, so passing the target value proves it is
                    // absent.
                    if (LowPlus4[i*3] > plusFourBig[0])
                    {
                        return false;
                    }
                }
            }
            // A high byte past the last entry is absent too.
            if (i == LowPlus4.Length / 3)
                return false;

            while (numHigh_sum < numHigh)
            {
                // Entries are located by multiplying the index by largeData, since each entry is 3
                // or 4 bytes.
                if (plusFourSmall[0] == HighPlus4[numHigh_sum * largeData])
                {
                    Array.Clear(plusFourTemp, 0, plusFourTemp.Length);
                    // Copies the 2- or 3-byte record number into a zeroed 4-byte buffer so ToInt32
                    // reads it with zero upper bytes.
                    Array.Copy(HighPlus4, (numHigh_sum * largeData) +1, plusFourTemp, 0, largeData - 1);

                    searchResult = BitConverter.ToInt32(plusFourTemp ,0);
                    // Record numbers are 1-based; subtracting one gives the index, and multiplying
                    // by 31 gives the byte offset in inRec.
                    searchResult--;
                    // The 31-byte record becomes 32 bytes: the first 7 bytes, a space at position
                    // 7, then the remaining 24 bytes.
                    Array.Copy(inRec, (searchResult * 31), blankRecTemp, 0, 7);
                    blankRecTemp[7] = 32;
                    Array.Copy(inRec, (searchResult * 31) + 7, blankRecTemp, 8, 24);
                    for (i = 0; i < 32; i++)
                    {
                        if (blankRecTemp[i] == 0)
                            blankRecTemp[i] = (byte)' ';
                    }

                    outputData = Encoding.ASCII.GetString(blankRecTemp, 0, 32);
                    return true;
                }
                else
                {
                    // Low pairs inside a group are sorted, so an entry larger than the target ends
                    // the search early.
                    if (HighPlus4[numHigh_sum * largeData] > plusFourSmall[0])
                    {
                        outputData = Encoding.ASCII.GetString(blankRecTemp, 0, 32);
                        return false;
                    }
                }
                numHigh_sum++;
            }
            outputData = Encoding.ASCII.GetString(blankRecTemp, 0, 32);
            return false;

        }
        catch (Exception ex)
        {
            String error = ex.Message.ToString();
            zpcode = 0;
            return false;
        }
    }
    /// <summary>
    /// Same lookup as DataLookUp, but returns the record text directly, and every miss, error or
    /// bad input yields 32 spaces.
    /// </summary>
    public string DataLookUp_AX(string inData)
    {
        try
        {
            if (inData != null)
            {
                inData = inData.Trim();
            }

            // Unlike DataLookUp, this tests inData for null first, so a null input falls through
            // to the Length check below and reaches the catch.
            if (inData != null && (inData.Length == 6 || inData.Length == 7) && icanadaGeoCode.isActive() && isCanadaFormat(inData))
            {   
                if (inData.Length == 7)
                {
                    inData = inData.Replace(" ", "");
                }
                string canada = icanadaGeoCode.canadaGeoCodeLookupAX(inData);
               
                return canada;
            }

            ushort i = 0;
            int j = 0;
            byte[] blankRecTemp = new byte[32];
            byte[] breakup = { (byte)'\r', (byte)'\n' };
            
            for (i = 0; i < 32; i++)
            {
                blankRecTemp[i] = (byte)' ';
            }

            if (inData.Length < 9)
                return Encoding.ASCII.GetString(blankRecTemp, 0, 32);

            int zipD = int.Parse(inData.Substring(0, 5));

            if (zipD == 0)
                return Encoding.ASCII.GetString(blankRecTemp, 0, 32);

            if (zipD != zpcode)
            {
                zpcode = zipD;
                bool good = LoadRecords();

                if (!good)
                {
                    zpcode = 0;
                    string retEr = Encoding.ASCII.GetString(blankRecTemp, 0, 32);
                return retEr;
                }
            }

            byte[] plusFourTemp = new byte[4];
            byte[] plusFourBig = new byte[1];
            byte[] plusFourSmall = new byte[1];

            ushort numHigh = (ushort)0;
            ushort numHigh_sum = (ushort)0;
            int searchResult = 0;

            i = 0;
            j = 0;

            plusFourTemp = BitConverter.GetBytes(int.Parse(inData.Substring(5, 4)));
            plusFourBig[0] = Convert.ToByte(Int16.Parse(inData.Substring(5, 2)));
            plusFourSmall[0] = Convert.ToByte(Int16.Parse(inData.Substring(7, 2)));

            numHigh = 0;
            // Same range search as DataLookUp: it sums group counts until the high pair matches,
            // and stops once a larger group value appears.
            for (i = 0; i < (LowPlus4.Length / 3); i++)
            {
                if (plusFourBig[0] == LowPlus4[i * 3])
                {
                    numHigh_sum = numHigh;
                    numHigh = (ushort)BitConverter.ToUInt16(LowPlus4, i * 3 + 1);
                    numHigh += numHigh_sum;
                    break;
                }
                else
                {
                    numHigh += (ushort)BitConverter.ToUInt16(LowPlus4, i * 3 + 1);
                    if (LowPlus4[i * 3] > plusFourBig[0])
                    {
                        return Encoding.ASCII.GetString(blankRecTemp, 0, 32);
                    }
                }
            }
            if (i == LowPlus4.Length / 3)
                return Encoding.ASCII.GetString(blankRecTemp, 0, 32);

            while (numHigh_sum < numHigh)
            {
                if (plusFourSmall[0] == HighPlus4[numHigh_sum * largeData])
                {
                    Array.Clear(plusFourTemp, 0, plusFourTemp.Length);
                    Array.Copy(HighPlus4, (numHigh_sum * largeData) + 1, plusFourTemp, 0, largeData - 1);

                    searchResult = BitConverter.ToInt32(plusFourTemp, 0);
                    searchResult--;
                    Array.Copy(inRec, (searchResult * 31), blankRecTemp, 0, 7);
                    blankRecTemp[7] = 32;
                    Array.Copy(inRec, (searchResult * 31) + 7, blankRecTemp, 8, 24);
                    for (i = 0; i < 32; i++)
                    {
                        if (blankRecTemp[i] == 0)
                            blankRecTemp[i] = (byte)' ';
                    }
                    return Encoding.ASCII.GetString(blankRecTemp, 0, 32);;
                }
                else
                {
                    if (HighPlus4[numHigh_sum * largeData] > plusFourSmall[0])
                    {
                        return Encoding.ASCII.GetString(blankRecTemp, 0, 32);
                    }
                }
                numHigh_sum++;
            }
            return Encoding.ASCII.GetString(blankRecTemp, 0, 32);
        }
        catch (Exception ex)
        {
            string error = ex.Message.ToString();
            zpcode = 0;
            // Rebuilds the blank result here because the try block's buffer is out of scope in the
            // catch.
            ushort i = 0;
            byte[] blankRecTemp = new byte[32];

            for (i = 0; i < 32; i++)
            {
                blankRecTemp[i] = (byte)' ';
            }
            return Encoding.ASCII.GetString(blankRecTemp, 0, 32);
        }
    }
    public bool LoadRecords()
    {
        byte[] temp = new byte[4];

        // Reads this ZIP's 4-byte offset into the .dat file. An offset of 0 means no data. An
        // offset of 1 stands for position 0, since 0 is already taken as the empty marker.
        Array.Copy(zpindex, (zpcode - 1) * 4, temp, 0, 4);
        uint offsetN = BitConverter.ToUInt32(temp, 0);

        if (offsetN == 0)
            return false;

        if (offsetN == 1)
            offsetN = 0;

        this.HowManyKeys = 0;
        this.HowManyPlus4 = 0;
        largeData = 0;
        iAZGeoFs[0].Seek(0, SeekOrigin.Begin);
        iAZGeoFs[0].Seek(offsetN, SeekOrigin.Begin);

        // Header word: the low three bytes are the record count, and byte 3 sets the entry width.
        // It is cleared before ToInt32 so only the count remains.
        iAZGeoFr[0].Read(temp, 0, 4);
        if (temp[3] == 1)
            largeData = 4;
        else
            largeData = 3;

        temp[3] = 0;
        this.HowManyKeys = BitConverter.ToInt32(temp, 0);
        iAZGeoFr[0].Read(temp, 0, 4);
        // Second header word: two Int16 counts, for the LowPlus4 groups and for the HighPlus4
        // entries.
        HowManyLowPlus4 = BitConverter.ToInt16(temp, 0);
        HowManyHighPlus4 = BitConverter.ToInt16(temp, 2);

        // The body follows the header in this order: records, then low-pair groups, then high-pair
        // entries. The three reads must keep this order.
        inRec = new byte[HowManyKeys * 31];
        inRec = iAZGeoFr[0].ReadBytes(HowManyKeys * 31);

        LowPlus4 = new byte[HowManyLowPlus4 * 3];
        LowPlus4 = iAZGeoFr[0].ReadBytes(HowManyLowPlus4 * 3);
        HighPlus4 = new byte[HowManyHighPlus4 * largeData];
        HighPlus4 = iAZGeoFr[0].ReadBytes(HowManyHighPlus4 * largeData);

        return true;
    }
    public bool isCanadaFormat(string test_this)
    {
        bool isCanada = false;

        // All-digit text is never Canadian. Otherwise only the first character is tested, so any
        // text starting with a letter counts as Canadian.
        if (allNumbers_regex.IsMatch(test_this))
        {
            isCanada = false;
        }else
            if (alphabet_regex.IsMatch(test_this))
            {
                isCanada = true;
            }

        return isCanada;

    }
}
