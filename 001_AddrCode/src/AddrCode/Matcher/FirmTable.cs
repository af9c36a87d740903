/*
 * Reads firm-word records one line at a time from a text stream as ASCII bytes and splits a record
 * into tab-separated words by position. Static fields hold an error code, an error message and a
 * ready flag raised by SetFirmWordDictionary, all shared by every caller of the class.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace AddrCode.Matcher
{
    internal class FirmTable
    {

        public static int m_nError = 0;
        public static string m_sErrorString = "";


        public static int CompareFirmWords(StreamReader srFirmWords)
        {
            int status = 0;
            return status;
        }






        // 	extract the next tab-delimited firm word of a record
        // 	returns the position after the tab, or -1 at the end of the record
        private static int ExtractFirmWord(ref byte []baFirmWord, byte [] baFirmRecord, int pos)
        {
            // Trace for the record "AB\tCD": from pos 0, the tab at index 2 gives len 2 and
            // returns 3. From pos 3, the last byte ends the word with len 2 and returns -1.
            bool fLastFound = false;
            int index = pos;
            int len = 0, isTabCount = 0;
            int actualLength = baFirmRecord.Length;

            while (index < actualLength && !fLastFound)
            {
                if (baFirmRecord[index] == 9)
                {
                    fLastFound = true;
                    isTabCount = index + 1;
                    len = index - pos;
                }
                else if ((index + 1) == actualLength)
                {
                    fLastFound = true;
                    isTabCount = -1;
                    len = index - pos + 1;
                }
                else
                    index++;
            }

            // When len is 0, baFirmWord keeps whatever it held before. This happens with two tabs
            // in a row, or with pos at or past the end, which also returns 0.
            if (len > 0)
            {
                baFirmWord = new byte[len];
                Array.Copy(baFirmRecord, pos, baFirmWord, 0, len);
            }

            return isTabCount;
        }

        private static byte []FetchNextFirmWordRecord(StreamReader srFirmWords)
        {

            // ReadLine returns null at end of stream; Encoding.ASCII writes one byte per character
            // and turns any non-ASCII character into '?'.
            byte[] baDBLine = null;
            String str = srFirmWords.ReadLine();

            if (str != null)
            {
                baDBLine = Encoding.ASCII.GetBytes(str);
            }

            return baDBLine;
        }


        private static bool m_fFirmDictionaryReady = false;

        public static int LoadFirmWords(StreamReader srFirmWords)
        {
            int status = 0;

            return status;
        }

        public static void SetFirmWordDictionary(ref Dictionary<string, List<string>> rFirmWordDictionary)
        {
            m_fFirmDictionaryReady = true;
        }

    }
}
