using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;

using AddrCode.ACommon;

namespace AddrCode.Matcher
{
    class FirmLookup
    {
        /// <summary>
        /// These fields are static, so every lookup shares one loaded dictionary and one error
        /// state.
        /// </summary>
        public static string m_sErrorString = "";
        public static int m_nError = 0;

        // The file data
        public static byte[] firmData = new byte[1];

        // The first letter index, first char side
        public static byte[] fByteNdx_s1 = new byte[80];

        // The second letter index, first char side
        public static byte[] sByteNdx_s1 = new byte[3200];

        // The first letter index, second char side
        public static byte[] fByteNdx_2 = new byte[80];

        // The second letter index, second char side
        public static byte[] sByteNdx_2 = new byte[3200];

        //---------------------------------------------------------------
        // FetchFirmWords
        //
        // PURPOSE: To take in a firm name word, look up the matches in
        //          the firms file and return a list of the matches.
        public static int FetchFirmWords(List<string> WordList, string sInquiryWord)
        {
            byte[] cInquiryWord = new byte[28];
            // The 28-byte buffer limits the inquiry to 28 ASCII characters. Shorter words leave
            // zero bytes after their text.
            Encoding.ASCII.GetBytes(sInquiryWord, 0, sInquiryWord.Length, cInquiryWord, 0);

            UInt16 nInInitialLetterIndex = 0;
            UInt16 nInSecondLetterIndex = 0;

            // The firm file may store the same word more than once
            // for the same first letter and second letter.  We only need
            // to point to the first occurence, so initialize the loop
            // variable to the first occurence.
            UInt16 nFileIndex = 0;

            // Digits map to slots 0 to 9 and uppercase letters to 10 upward, so "B" gives 11. Each
            // slot is a two-byte offset, which is why every lookup doubles the slot number.
            if (System.Char.IsDigit((char)cInquiryWord[0]))
                nInInitialLetterIndex = (UInt16)(cInquiryWord[0] - '0');
            else if (System.Char.IsLetter((char)cInquiryWord[0]))
                nInInitialLetterIndex = (UInt16)(cInquiryWord[0] - 'A' + 10);
            else
                return m_nError;

            // A one-character word leaves the zero padding of cInquiryWord in this position, so it
            // falls through to slot 39 like any other non-alphanumeric character.
            if (System.Char.IsDigit((char)cInquiryWord[1]))
                nInSecondLetterIndex = (UInt16)(cInquiryWord[1] - '0');
            else if (System.Char.IsLetter((char)cInquiryWord[1]))
                nInSecondLetterIndex = (UInt16)(cInquiryWord[1] - 'A' + 10);
            else
                nInSecondLetterIndex = 39;  //  37 - '?'    38 - 'Number Marker'

            // A zero offset means no word starts with this character. The list is left untouched
            // and 0 is returned.
            if (System.BitConverter.ToUInt16(fByteNdx_s1, nInInitialLetterIndex * 2) == 0)
                return 0;
            // We're only looking for the index to the first word so
            // this is all we need
            nFileIndex = System.BitConverter.ToUInt16(fByteNdx_s1, nInInitialLetterIndex * 2);

            // The second index has one 80-byte row of 40 two-byte offsets per first character. For
            // "AB" the offset is read at 10 * 80 + 11 * 2 = 822.
            if (System.BitConverter.ToUInt16(sByteNdx_s1, nInInitialLetterIndex * 80 + nInSecondLetterIndex * 2) == 0)
                return 0;
            nFileIndex = System.BitConverter.ToUInt16(sByteNdx_s1, nInInitialLetterIndex * 80 + nInSecondLetterIndex * 2);

            // Check to see if there are any words in this range that
            // may start with a number and have to checked.  
            // This is always the last word in the range
            if (System.BitConverter.ToUInt16(sByteNdx_2, nInInitialLetterIndex * 80 + nInSecondLetterIndex * 2) != 0)
            {
                // When both index sides have an entry, the scan starts at the smaller offset so
                // that records from either side are visited.
                if (System.BitConverter.ToUInt16(sByteNdx_2, nInInitialLetterIndex * 80 + nInSecondLetterIndex * 2) < nFileIndex)
                    nFileIndex = System.BitConverter.ToUInt16(sByteNdx_2, nInInitialLetterIndex * 80 + nInSecondLetterIndex * 2);
            }

            bool foundFlag = false;

            bool bContinue;
            ushort recordCount = 0;
            int inputWordLength = sInquiryWord.Length;
            int fileSize = firmData.Length;
            char[] str = new char[255];
            int prop_count = 0;

            int searchListSize = WordList.Count;
            int matchCount = 0;

            // The caller's list size is taken before clearing, because the cut-off test below
            // compares the match count with it.
            WordList.Clear();

            for (bContinue = true; bContinue; )
            {
                // A record length byte of 255 still processes this record but ends the loop after
                // it.
                if (firmData[nFileIndex] < 255)
                    Encoding.ASCII.GetChars(firmData, nFileIndex, firmData[nFileIndex], str, 0);
                else
                    bContinue = false;

                prop_count = nFileIndex + 1;
                foundFlag = false;

                // while we are on a record that starts with our letters
                while (prop_count < nFileIndex + 1 + firmData[nFileIndex])
                {
                    // the property has vlength of inputWord and hence is a match
                    if (CytaLixCommon.CompareBytes(firmData, prop_count + 1, cInquiryWord, 0, inputWordLength) == 0
                        && CytaLixCommon.CompareBytes(firmData, prop_count + 1, cInquiryWord, 0, firmData[prop_count]) == 0
                        )
                    {
                        foundFlag = true;
                        break;
                    }

                    // skip to next property
                    prop_count = prop_count + firmData[prop_count] + 1;
                }

                if (foundFlag)
                {
                    // add all properties of the record to prop_list
                    prop_count = nFileIndex + 1;
                    while (prop_count < nFileIndex + 1 + firmData[nFileIndex])
                    {
                        WordList.Add(Encoding.ASCII.GetString(firmData, prop_count + 1, firmData[prop_count]));
                        prop_count = prop_count + firmData[prop_count] + 1;

                        matchCount++;
                    }
                } //if (fFlag)

                // Advance to the next record
                nFileIndex += (ushort)(firmData[nFileIndex] + 1);

                // Reaching exactly the end of the data ends the scan before any read past it.
                if (nFileIndex == fileSize)
                    break;

                // we can exit out of the loop if we pass the search string in the index
                if (firmData[nFileIndex + 2] > sInquiryWord[0] && firmData[nFileIndex + 2] != 'X')
                {
                    // found some matches for first pattern
                    if (searchListSize != 0 && matchCount < searchListSize)
                        matchCount = 0;

                    break;
                }

                // exit if there are no more records: this may happen if we exceed end of range  EE but nothing starts with EED
                else if (firmData[nFileIndex] == 0)
                    break;

                recordCount++;
            }

            // Success and "no match" both return 0, so callers tell them apart by the list
            // contents.
            return 0;
        }

        //---------------------------------------------------------------
        // Open
        //
        // PURPOSE: To open the Firm file, read it's contents into memory
        //          and close the file.
        public static int Open(string sFirmWordFile)
        {
            FileStream file_stream = new FileStream(sFirmWordFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader file_binary = new BinaryReader(file_stream);

            // Read in the first four bytes.  This represents the size of the file
            byte[] fSize = new byte[4];
            int nFileSize = 0;
            fSize = file_binary.ReadBytes(4);

            // The first four bytes hold the data size, and that size includes those bytes, because
            // reading restarts at offset 0.
            nFileSize = System.BitConverter.ToInt32(fSize, 0);

            // Setup to read in the entire file into this data block
            firmData = new byte[nFileSize];

            // Reposition the file position to the beginning
            file_stream.Seek(0, SeekOrigin.Begin);

            // Read in the whole file
            firmData = file_binary.ReadBytes(nFileSize);


            // Read in the "fByteNdx_s1"
            fByteNdx_s1 = file_binary.ReadBytes(80);

            // Read in the "sByteNdx_s1"
            sByteNdx_s1 = file_binary.ReadBytes(3200);

            // Read in the "fByteNdx_2"
            fByteNdx_2 = file_binary.ReadBytes(80);

            // Read in the "sByteNdx_2"
            sByteNdx_2 = file_binary.ReadBytes(3200);

            file_stream.Close();
            file_binary.Close();

            return m_nError;
        }

        //---------------------------------------------------------------
        // Open2
        //
        // PURPOSE: To return the current error state.
        public static int Open2(string sFirmWordFile)
        {
            return m_nError;
        }

        //---------------------------------------------------------------
        // CompareFirmWords
        //
        // PURPOSE: To compare the Firm File against the DLL's compiled
        //          version and verify the integrity of the Firm File.
        private static int CompareFirmWords(string sFirmWordFile)
        {
            int nResult = 0;

            FileStream file_stream = new FileStream(sFirmWordFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            StreamReader file_reader = new StreamReader(file_stream);

            nResult = FirmTable.CompareFirmWords(file_reader);

            file_reader.Close();
            file_stream.Close();

            return nResult;
        } // CompareFirmWords
    }
}
