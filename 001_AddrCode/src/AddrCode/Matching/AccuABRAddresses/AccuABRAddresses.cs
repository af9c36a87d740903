using System;
using System.IO;
using System.Linq;

using AddrCode.Parser;
using AddrCode.AddrMem;
using AddrCode.ErrorValues;
using AddrCode.DataDecom;
using AddrCode.USPS.ACohFiles;
using AddrCode.USPS.Zip4;
using AddrCode.USPS.LACS;
using AddrCode.USPS.CityDelivery;
using AddrCode.Matcher;

namespace AddrCode.Matching.AccuABRAddresses
{
    /// <summary>
    /// Static helpers for retrying a street lookup with the abbreviated street name found in the
    /// abr.dat abbreviation file.
    /// </summary>
    public static class AccuABRAddresses
    {
        /// <summary>
        /// Returns true only when a record's full name equals the first 28 characters of
        /// inStreetName and the lookup retried with its abbreviation finds matches. On success
        /// ppnam holds the abbreviation, ppnam8 the prior name, and USPSAbbrStreetName is 1.
        /// </summary>
        public static bool CheckAbrRecord(char[] inStreetName)
        {
            // Each name character maps to a table slot: digits 0-9 to 0-9, letters A-Z to 10-35,
            // blank to 38. Example: 'C' is slot 12.
            ushort firstChar = 0;
            ushort secondChar = 0;
            ushort thirdChar = 0;
            ushort firstoffset = 0;
            ushort firstNdx = 0;
            ushort secondoffset = 0;
            ushort secondNdx = 0;
            ushort thirdNdx = 0;
            ushort ndx = 0;

            char[] streetname = new char [28];


            for (short i = 0; i < 28; i++)
            {
                // inStreetName must have at least 28 elements. Zeros become blanks so the copy
                // compares equal to the blank-padded 28-character name field of a record.
                if (inStreetName[i] == '\0')
                    streetname[i] = ' ';
                else
                    streetname[i] = inStreetName[i];
            }

            //
            //  If the first byte is blank mark the position as such.
            // 
            if (inStreetName[0] == ' ' || inStreetName[0] == '\0')
                return false;
            else if (CheckValidChar(inStreetName, 0))
            {
                //
                //  Get the index position according to the first byte.
                //
                if (Char.IsDigit(inStreetName[0]))
                    firstChar = (ushort)(inStreetName[0] - '0');
                else if (inStreetName[0] == ' ')
                    firstChar = 38;
                else if (Char.IsLetter(inStreetName[0]))
                    firstChar = (ushort)(inStreetName[0] - 'A' + 10);

                //
                //  Four bytes for Each Record.
                //
                firstChar *= 4;
                //
                //  Get the first index from the table.
                //
                firstNdx = BitConverter.ToUInt16(AddrMem.AddrMem.abr_firstByteNdx, firstChar);
                // First-byte entries are stored one-based, and zero means no record starts with
                // this character.
                if (firstNdx > 0)
                    firstNdx--;
                else
                    return false;

                //
                //  If 2nd character in street name is '\0', then we don't need to compare with ABR.
                //  So return false.
                //
                if (!CheckValidChar(inStreetName, 1))
                    return false;
                else
                {
                    //
                    //  Using 2nd region table.
                    //
                    firstoffset = BitConverter.ToUInt16(AddrMem.AddrMem.abr_firstByteNdx, firstChar + 2);
                    // The stored offset includes the length of the first-byte table. Subtracting
                    // it makes it relative to abr_secondThirdByteNdx.
                    if (firstoffset > 0)
                        firstoffset -= (ushort)AddrMem.AddrMem.abr_firstByteNdx.Length;


                    //
                    //  Check the second byte of the Street name.
                    //  If the secone byte is a digit or character or blank get the position in table.
                    //
                    if (Char.IsDigit(inStreetName[1]))
                        secondChar = (ushort)(inStreetName[1] - '0');
                    else if (inStreetName[1] == ' ')
                        secondChar = 38;
                    else if (Char.IsLetter(inStreetName[1]))
                        secondChar = (ushort)(inStreetName[1] - 'A' + 10);

                    //
                    //  Get the index from the second region table and check each bytes in it.
                    //
                    secondNdx = BitConverter.ToUInt16(AddrMem.AddrMem.abr_secondThirdByteNdx, firstoffset + secondChar * 42);
                    // Each second-character block is 42 bytes: a 2-byte index, then one byte per
                    // third-character slot. Example: 'B' (slot 11) starts at firstoffset + 462.
                    if (secondNdx > 0)
                        secondNdx--;
                    else
                        return false;

                    //
                    //  If the thrid byte of the street name is '\0', return false.
                    //  Because we don't need to check with the third char.
                    //
                    if (!CheckValidChar(inStreetName, 2))
                        return false;
                    else
                    {
                        //
                        //  Check the third byte of the Street name.
                        //  If the second byte is a digit or character or blank get the position in table.
                        //
                        if (Char.IsDigit(inStreetName[2]))
                            thirdChar = (ushort)(inStreetName[2] - '0');
                        else if (inStreetName[2] == ' ')
                            thirdChar = 38;
                        else if (Char.IsLetter(inStreetName[2]))
                            thirdChar = (ushort)(inStreetName[2] - 'A' + 10);

                        //
                        //  Get the index from the thrid region table and check each bytes in it.
                        //
                        thirdNdx = AddrMem.AddrMem.abr_secondThirdByteNdx[firstoffset + secondChar * 42 + 2 + thirdChar];
                        // A zero third-byte entry is not rejected; it adds nothing to the sum.
                        if (thirdNdx > 0)
                            thirdNdx--;

                        //
                        //  Using the index from all region tables, get the final index to look in the abr.dat file.
                        //
                        ndx = (ushort)(firstNdx + secondNdx + thirdNdx);

                        AddrMem.AddrMem.iAZCassFs[(short)EAZDataFile.AZABR].Seek(0, SeekOrigin.Begin);
                        // Records are 59 characters long, so record ndx starts at ndx * 59.
                        // Example: ndx 3 is at 177.
                        AddrMem.AddrMem.iAZCassFs[(short)EAZDataFile.AZABR].Seek(ndx * 59, SeekOrigin.Begin);
                        // The buffer holds a block of 50 records.
                        char[] readbuf = new char[50 * 59];
                        byte[] TmpStrLng = new byte[10];					//Used to store converted long to text for StringBuilder
                        short m = 0;
                        bool bDone = false;
                        readbuf = AddrMem.AddrMem.iAZCassFr[(short)EAZDataFile.AZABR].ReadChars(50 * 59);
                        // An empty read means the computed position is at or past the end of the
                        // file.
                        if (readbuf.Length == 0)
                            return false;
                        //
                        //  Compare the Street name with abr.dat file record.
                        //
                        while (!bDone)
                        {
                            if (m * 59 + 57 > readbuf.Length)
                                return false;
                            //
                            //  If the streetname greater than abr.dat record, no point of checking or return false.
                            //
                            if (readbuf[m * 59] > inStreetName[0])
                                return false;

                            if (readbuf[m * 59 + 1] > inStreetName[1])
                                return false;

                            if (readbuf[m * 59 + 1] >= inStreetName[1] && readbuf[m * 59 + 2] > inStreetName[2])
                                return false;

                            // Characters 0-27 of a record hold the full street name, and
                            // characters 29-56 hold its abbreviation.
                            if (ACommon.CytaLixCommon.CompareChars(streetname, 0, readbuf, m * 59, 28) == 0)
                            {
                                // The current name is saved in ppnam8 before ppnam is replaced, so
                                // it can be restored if the retry fails.
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam8);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam8, CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                Array.Copy(readbuf, m * 59 + 29, CAccuParser.m_rAccuAddrRecord.ppnam, 0, 28);
                                CAccuParser.m_rAccuAddrRecord.USPSAbbrStreetName = 1;

                                // The street lookup is rerun with the abbreviated name; a non-zero
                                // match count keeps the abbreviation.
                                if (DataDecom.DataDecom.RetrieveSoundxData(CAccuParser.m_rAccuAddrRecord.ppnam, 1, AddrMem.AddrMem.inDataInfo, 1))
                                {
                                    DataDecom.DataDecom.GetComData(AddrMem.AddrMem.inDataInfo, 7);
                                    if (Matcher.Matcher.GetMatchCountWithStreetAddress() != 0)
                                        return true;
                                }
                                // No matches: the flag and the original name are restored before
                                // the scan goes on.
                                CAccuParser.m_rAccuAddrRecord.USPSAbbrStreetName = 0;
                                CAccuTools.CAccuTools.ClearCharArray(CAccuParser.m_rAccuAddrRecord.ppnam);
                                CAccuTools.CAccuTools.CharArrayCat(CAccuParser.m_rAccuAddrRecord.ppnam, CAccuParser.m_rAccuAddrRecord.ppnam8);
                            }
                            // Record 49 is the last one in the block, so the next 50 are read
                            // unless the file is exhausted.
                            if (m == 49)
                            {
                                if (AddrMem.AddrMem.iAZCassFs[(short)EAZDataFile.AZABR].Length == AddrMem.AddrMem.iAZCassFs[(short)EAZDataFile.AZABR].Position)
                                    return false;

                                readbuf = AddrMem.AddrMem.iAZCassFr[(short)EAZDataFile.AZABR].ReadChars(50 * 59);
                                m = -1;
                            }
                            m++;
                        }
                        return true;
                    }
                }
            }
            else
                return false;
        }
        public static bool CheckValidChar(char[] inStreetName, short pos)
        {
            if ((inStreetName[pos] >= 'A' && inStreetName[pos] <= 'Z') ||
                (inStreetName[pos] >= '0' && inStreetName[pos] <= '9') ||
                inStreetName[pos] == ' ')
                return true;
            else
                return false;
        }
    }
}
