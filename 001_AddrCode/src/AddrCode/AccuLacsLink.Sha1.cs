/*
 * Looks up a four-digit add-on for a nine-digit ZIP in memory-loaded tables, and hashes
 * fixed-length records. GetLCDData parses the five-digit ZIP and uses the zipidx offset table to
 * pick a 478-byte record from zzp4. It turns that record's sub-indexes into a start position in
 * the LacsMatchKey memory file, then scans that file's 6-byte entries for the big-endian form of
 * the nine-digit number. EMPD receives either the found add-on or the input digits. CreateSha1 and
 * CreateRdiSha1 hash a prefix of a caller buffer into shaOut, and AccuOtLayout gives the field
 * offsets and lengths of a fixed-width record.
 */
using System;
using System.IO;
using System.Text;
using AddrCode.AddrMem;
using AddrCode.CAccuTools;
using AddrCode.ACommon;
using AddrCode.AccuDPV;
using TelreTix;

using System.Security.Cryptography;
using log4net;

namespace AddrCode
{
    public partial class AccuLacsLink
    {
        //examples: EMPD code for match
        //811 914935801000148100952700000159RRT00J1XX
        //862 850097555050088615051306                - original code, ziplcd.dat - no hit, zpluszip.dat also no hit, 
        //862 850097555050088625051306               - modified code change - last digit from 1 to 2, ziplcd.dat - no hit, zpluszip.dat two hits


        /************************************************************************\
                               GetLCDData(byte[] zp, int index, byte[] EMPD)
        \************************************************************************/
        public static bool GetLCDData(byte[] zp, int index, byte[] EMPD)
        {
            // zipidx holds the location of the LCD Delivery Point Code
            // zzp4 holds the LCD Delivery Point Data

            int i = index;
            // result is reused three times: first it holds the five-digit ZIP, then the record's
            // base entry number, and finally a byte offset into the match-key file.
            long result = 0;
            byte[] tempData = new byte[6];
            byte[] ub32 = new byte[4];
            byte[] ub32Base36 = new byte[4];
            byte[] tmpNum = new byte[4];
            byte[] numbers = new byte[9];
            string tmpString;
            bool bFoundMatchFlag = false;


            // One zzp4 record is 478 bytes: five ASCII digits at 0, a 32-bit base entry number at
            // 5, a ten-entry ushort table at 9 and a 10-by-10 ushort table at 29.
            byte[] LacsEMPD = new byte[478];
            byte[] tmpVal = new byte[2];
            byte[] tmpVal2 = new byte[4];
            ushort loc1 = 0;

            ushort index1oe, index1os, index2os, index2oe;

            long sRU = 0;
            long sLocation = 0;
            long lacsRecCount = 0;
            long ldpCode = 0;
            int ret = 0;

            try
            {
                i = index;
                // verify that the data contains numbers
                for (i = index; i < index + 9; i++)
                {
                    // Any byte outside ASCII '0' to '9' in the nine positions rejects the input
                    // before any table lookup; if zp is shorter than index + 9, the exception is
                    // caught below and false is returned.
                    if (zp[i] < 0x30 || zp[i] > 0x39) return false;
                }

                //reset threeByte suffix on Id 01- temp measurement for display
                if (index != 0)
                {
                    // threeByteData is class-level and is cleared only when index is nonzero; a
                    // call with index 0 leaves its earlier content in place.
                    threeByteData[0] = 0x00;
                    threeByteData[1] = 0x00;
                    threeByteData[2] = 0x00;
                }

                // check to see if the zipcode field contains leading blanks
                if (zp[index] != 0x20)
                {
                    Array.Copy(zp, index, numbers, 0, 9);
                }
                else
                {
                    if (zp[i] >= 0x30 && zp[i] <= 0x39)
                    {
                        numbers[8] = zp[i];
                        numbers[7] = zp[i - 1];
                        numbers[6] = zp[i - 2];
                        numbers[5] = zp[i - 3];
                        numbers[4] = zp[i - 5];
                        numbers[3] = zp[i - 6];
                        numbers[2] = zp[i - 7];
                        numbers[1] = zp[i - 8];
                        numbers[0] = zp[i - 9];
                    }
                }

                // For the input "850097555" the first five digits give 85009.
                result = Int32.Parse(System.Text.Encoding.ASCII.GetString(numbers, 0, 5));
                // zipidx holds one ushort per ZIP, read at byte offset ZIP*2-1, so 85009 reads
                // bytes 170017 and 170018; the stored value is one-based, hence the decrement, and
                // multiplying by 478 gives the record's byte offset in zzp4.
                loc1 = BitConverter.ToUInt16(zipidx, ((int)(result * 2)) - 1);
                loc1--;
                sRU = loc1 * 478;

                Array.Copy(zzp4, sRU, LacsEMPD, 0, 478);


                sLocation = 0;
                // A zero first byte means there is no record for this ZIP, so the search is
                // skipped and EMPD gets the input digits.
                if (LacsEMPD[sLocation] != 0)
                {

                    ldpCode = Int32.Parse(System.Text.Encoding.ASCII.GetString(LacsEMPD, (int)sLocation, 5));
                    // The nine digits as one integer always fit in 32 bits, since 999999999 is
                    // below 2^31.
                    lacsRecCount = Int32.Parse(System.Text.Encoding.ASCII.GetString(numbers, 0, 9));

                    // BitConverter gives little-endian bytes on usual platforms, and the swap
                    // below reverses the low four so tmpNum starts with the big-endian form used
                    // by the match-key entries; for example, 850097555 = 0x32AB7593 becomes 32 AB
                    // 75 93.
                    tmpNum = BitConverter.GetBytes(lacsRecCount);

                    //switch bytes to compare
                    tmpVal[0] = tmpNum[0];
                    tmpVal[1] = tmpNum[1];
                    tmpNum[0] = tmpNum[3];
                    tmpNum[1] = tmpNum[2];
                    tmpNum[2] = tmpVal[1];
                    tmpNum[3] = tmpVal[0];

                    // This is the base entry number of the first match-key entry for the ZIP; zero
                    // or a negative value skips the scan and leaves the input digits in EMPD.
                    result = BitConverter.ToInt32(LacsEMPD, (int)sLocation + 5);

                    if (result > 0)
                    {
                        // The sixth digit, the first of the add-on, selects one of ten ushorts
                        // stored at bytes 9 to 28.
                        byte last_secondary = (byte)(numbers[5] - '0');
                        // calculate index to ending byte of string matching secondary number
                        // first index is in LacsEMPD from 9-29
                        // where loc of index can be zero or some value
                        index1oe = BitConverter.ToUInt16(LacsEMPD, (int)(sLocation + 9 + last_secondary * 2));

                        // The seventh digit picks a column and the sixth a row of a 10-by-10
                        // ushort table starting at byte 29; digits 5 and 7 read offset 29 + 14 +
                        // 100 = 143, and the largest offset, 29 + 18 + 180 = 227, ends at byte
                        // 228, inside the record.
                        byte last_pmb = (byte)(numbers[6] - '0');
                        // second index is from 29-70
                        // where loc of index can be zero or smoe value
                        index2oe = BitConverter.ToUInt16(LacsEMPD, (int)(sLocation + 9 + 20 + last_pmb * 2 + last_secondary * 20));

                        //find beginning of sort strings
                        if (index2oe > 0)
                            result = result + (index2oe - 2);
                        else if (index1oe > 0)
                            result = result + (index1oe - 2);

                        // The two-digit index wins over the one-digit one, each stored 2 above its
                        // entry offset, and with both zero the scan starts at the base;
                        // multiplying by 6 turns the entry number into a byte position, so base
                        // 1000 with index2oe 12 gives entry 1010, byte 6060.
                        result = result * 6;
                        //adder: look to speed up search times

                        //search lacs-MatchKey file
                        MemFiles[(int)luData.LacsMatchKey].Seek(result, System.IO.SeekOrigin.Begin);

                        // Entries are read one after another from the start position; the loop
                        // ends on a match, on a compare result of 2, or when the match-key stream
                        // position reaches its length.
                        while (!bFoundMatchFlag)
                        {
                            MemFilesR[(int)luData.LacsMatchKey].Read(tempData, 0, 6);

                            // Only the first 4 bytes of an entry are compared with the big-endian
                            // nine-digit number; bytes 4 and 5 carry the add-on.
                            if ((ret = CytaLixCommon.CompareBytesData(tempData, 0, tmpNum, 0, 4)) == 0)
                            {
                                // Bytes 4 and 5 are swapped into tmpVal so that BitConverter reads
                                // them as a big-endian 16-bit value.
                                tmpVal[0] = tempData[5];
                                tmpVal[1] = tempData[4];
                                lacsRecCount = BitConverter.ToUInt16(tmpVal, 0);

                                // D4 pads with zeros, so 52 becomes "0052" and the add-on fills
                                // EMPD positions 5 to 8.
                                tmpString = string.Format("{0,-4:D4}", lacsRecCount);  // make sure there are 0's in front of the number

                                // EMPD keeps the input's five-digit ZIP and takes the found
                                // add-on.
                                Array.Copy(numbers, 0, EMPD, 0, 5);
                                Encoding.ASCII.GetBytes(tmpString, 0, 4, EMPD, 5);

                                bFoundMatchFlag = true;
                            }
                            else if (ret == 2)
                                break;

                            result = result + 6;
                            if (MemFiles[(int)luData.LacsMatchKey].Position == MemFiles[(int)luData.LacsMatchKey].Length)
                                break;
                        }

                    }
                }

                // With no match, EMPD gets the nine input digits unchanged, so callers see the
                // same layout either way.
                if (!bFoundMatchFlag)
                {
                    Array.Copy(numbers, 0, EMPD, 0, 5);
                    Array.Copy(numbers, 5, EMPD, 5, 4);
                }

            }
            catch (Exception error)
            {
                // Any exception, such as an offset outside zipidx, zzp4 or zp, is logged with the
                // current inputs and makes the method return false; true means only that no
                // exception occurred, not that a match was found.
                log.Debug("GetLCDData() " + error.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("GetLCDData() " + error.StackTrace + "\r\n");
                string debugime = error.Message;
                return false;
            }
            return true;
        }
        /****************************** End of GetLCDData ***********************/
        /************************************************************************\
                               byteReverse(ulong[] L, int nLongs)
        \************************************************************************/
        public static void byteReverse(ulong[] L, int nLongs)
        {
            //bytes ordering..
            byte[] tmpbyteData = new byte[1];
            byte[] tmp = new byte[4];
            ulong tmpLL;
            int index = 0;

            // The first nLongs elements are processed in place; a count of zero or less changes
            // nothing.
            while ((--nLongs) >= 0)
            {
                tmpLL = L[index];
                // Only the low four of the eight bytes are swapped, and ToUInt32 reads back just
                // those, so each element becomes its low 32 bits byte-reversed with the upper 32
                // bits cleared; for example, 0x11223344 becomes 0x44332211 on a little-endian
                // machine.
                tmp = BitConverter.GetBytes(tmpLL);

                tmpbyteData[0] = tmp[0];
                tmp[0] = tmp[3];
                tmp[3] = tmpbyteData[0];

                tmpbyteData[0] = tmp[1];
                tmp[1] = tmp[2];
                tmp[2] = tmpbyteData[0];

                L[index] = BitConverter.ToUInt32(tmp, 0);
                index++;
            }
        }

        /// <summary>
        /// Holds a bit count split into high and low halves, five words A to E and a count of
        /// partial-block bytes, which is the shape of SHA-1 running state.
        /// </summary>
        public struct shaType {
            public ulong highBitcount;
            public ulong lowBitcount;
            public ulong A;
            public ulong B;
            public ulong C;
            public ulong D;
            public ulong E;
            public int nBytesPartial;
        }
        
        /************************************************************************\
                               CreateSha1(byte[] EMPD, byte[] shaOut, int type)
        \************************************************************************/
        public static void CreateSha1(byte[] EMPD, byte[] shaOut, int type)
        {
            byte[] tmpbyteData = new byte[8];
            byte[] buffer = new byte[55];

            try
            {
                // Exactly 55 bytes are hashed whatever EMPD's length; a shorter EMPD throws, the
                // exception is logged, and shaOut is left untouched.
                Array.Copy(EMPD, 0, buffer, 0, 55);
                if (AddrMem.AddrMem.lacs_sha256)
                {
                    // The SHA-256 digest is 32 bytes, and only its first 20 are kept, so shaOut
                    // has the SHA-1 digest length on both paths and must hold at least 20 bytes.
                    var hash = TelreTix.ShaType.getSHA256(buffer);

                    Array.Copy(hash, 0, shaOut, 0, 20);

                }
                else
                {
                    // The three calls take no state argument, so AccuDPV holds the hashing state
                    // between them and they must run in this order.
                    AccuDPV.AccuDPV.shaInit();
                    AccuDPV.AccuDPV.shaUpdate(buffer, 55);
                    AccuDPV.AccuDPV.shaFinish(shaOut);
                }
            }
            catch (Exception error)
            {
                log.Debug("CreateSha1() " + error.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("CreateSha1() " + error.StackTrace + "\r\n");
                string debugime = error.Message;
            }
        }
        /****************************** End of CreateSha1 ***********************/

        /************************************************************************\
                               CreateRdiSha1(byte[] EMPD, byte[] shaOut)
        \************************************************************************/
        public static void CreateRdiSha1(byte[] EMPD, byte[] shaOut, int size)
        {
            byte[] tmpbyteData = new byte[8];
            byte[] buffer = new byte[55];

            try
            {
                // size may be at most 55, the buffer length; a larger or negative size throws
                // here, is logged, and leaves shaOut unchanged, and unlike CreateSha1 this method
                // always takes the AccuDPV path.
                Array.Copy(EMPD, 0, buffer, 0, size);
                AccuDPV.AccuDPV.shaInit();
                AccuDPV.AccuDPV.shaUpdate(buffer, (ulong)size);
                AccuDPV.AccuDPV.shaFinish(shaOut);

            }
            catch (Exception error)
            {
                log.Debug("CreateRdiSha1() " + error.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("CreateRdiSha1() " + error.StackTrace + "\r\n");
                string debugime = error.Message;

            }
        }
        /****************************** End of CreateRdiSha1 ***********************/
        public struct AccuOtLayout
        {
            /// <summary>
            /// From otRecNumLoc on, each offset is the previous offset plus its length, so 18 + 8
            /// gives 26 for otResponseLoc, and otFiller2 ends at 218 + 37 = 255.
            /// </summary>
            public static short otLicLoc = 0;
            public static short otLicLen = 18;
            public static short otShutdownLoc = 17;
            public static short otShutdownLen = 1;
            public static short otRecNumLoc = 18;
            public static short otRecNumLen = 8;
            public static short otResponseLoc = 26;
            public static short otResponseLen = 1;
            public static short otAddressLoc = 27;
            public static short otAddressLen = 50;
            public static short otTwelveLoc = 77;
            public static short otTwelveLen = 12;
            public static short otPrimaryLoc = 89;
            public static short otPrimaryLen = 10;
            public static short otPreDirLoc = 99;
            public static short otPreDirLen = 2;
            public static short otStreetLoc = 101;
            public static short otStreetLen = 28;
            public static short otSuffixLoc = 129;
            public static short otSuffixLen = 4;
            public static short otPostDirLoc = 133;
            public static short otPostDirLen = 2;
            public static short otAbrevLoc = 135;
            public static short otAbrevLen = 4;
            public static short otSecyLoc = 139;
            public static short otSecyLen = 8;
            public static short otMoveLoc = 147;
            public static short otMoveLen = 1;
            public static short otCityLoc = 148;
            public static short otCityLen = 28;
            public static short otStateLoc = 176;
            public static short otStateLen = 2;
            public static short otFlagLoc = 178;
            public static short otFlagLen = 2;
            public static short otCrrtLoc = 180;
            public static short otCrrtLen = 4;
            public static short otMoveDateLoc = 184;
            public static short otMoveDateLen = 6;
            public static short otUrbanLoc = 190;
            public static short otUrbanLen = 28;
            public static short otFiller2Loc = 218;
            public static short otFiller2Len = 37;
            /// <summary>
            /// These static fields have no initializer and are 0 unless assigned.
            /// </summary>
            public static short otMidCharLoc;
            public static short otMidCharLen;
            public static short otGenderLoc;
            public static short otGenderLen;
            public static short otdfgLoc;
            public static short otdfgLen;
            public static short otDMALoc;
            public static short otDMALen;
            public static short otRecSize;
        }
    }
}
