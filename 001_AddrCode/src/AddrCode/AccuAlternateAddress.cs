/*
 * Looks up an address record by its nine-digit ZIP+4 key and fills tempStack from the matching
 * data. Both methods build the key in a fresh AccuRev9 and then call Reverse9Search,
 * GetCompressDataOffset, GetStdSndxData and a fill routine in that order. They return false at the
 * first step that fails. AlternateAddress also retries with alternate keys held in the shared
 * streetInfo.
 */
using System;

using AddrCode.DataDecom;
using AddrCode.DataFile;
using AddrCode.DataLayout;
using AddrCode.ErrorValues;
using AddrCode.Parser;
using AddrCode.Reverse9lkp;

using AddrCode.AccuCityStateParse;

namespace AddrCode
{
    public class AccuAlternateAddress
    {
        public AccuAlternateAddress()
        {
        }

        /// <summary>
        /// Returns true once GetAlternateData succeeds for the record's own key or for an alternate
        /// key. When none succeeds after the first lookup, it resets streetInfo.nAltrNine to 0.
        /// </summary>
        public static bool AlternateAddress(ref DataLayout.DataLayout.ACCU_ADDR_REC tempStack,DataLayout.DataLayout.AccuInputData inDataInfo)
        {
            byte[] zip = new byte[4];
            int i = 0;
            DataLayout.DataLayout.AccuRev9 Rev9 = new DataLayout.DataLayout.AccuRev9();
            Rev9.Init();

            Rev9.clear();
            // The key holds the ZIP in bytes 0-4 and the add-on in bytes 5-8, the same nine-byte
            // form as each alternate entry.
            Array.Copy(tempStack.zip_code, 0, Rev9.nineDigit, 0, 5);
            Array.Copy(tempStack.addon_low, 0, Rev9.nineDigit, 5, 4);

            // The inner if is the body of this one, so the record is rejected only when
            // inUniqueZipCode is 85 and the add-on is exactly 0001.
            if (AccuCityStateParse.AccuCityStateParse.inUniqueZipCode == 85)
            if (tempStack.addon_low[0] == '0' &&
                tempStack.addon_low[1] == '0' &&
                tempStack.addon_low[2] == '0' &&
                tempStack.addon_low[3] == '1')
                return false;
        

            if (CAccuParser.PuertoRico == false)
            if (tempStack.nComponentMatch != 0)
                return false;

            if (Reverse9lookup.Reverse9Search(ref Rev9) == 0)
                return false;

            
            DataDecom.DataDecom.GetCompressDataOffset(Rev9, inDataInfo);
            // Rev9.dataOffset found in Reverse9search()
            DataDecom.DataDecom.GetStdSndxData(Rev9);
           
           
            if (DataDecom.DataDecom.GetAlternateData(ref tempStack, Rev9, inDataInfo,0) == true)
                return true;

            // A count of 0 or 1 leaves nothing past entry 0, which the loop below never reads.
            if (DataLayout.DataLayout.streetInfo.nAltrNine <= 1)
            {
                DataLayout.DataLayout.streetInfo.nAltrNine = 0;
                return false;
            }

            Rev9.clear();
            int cnt = DataLayout.DataLayout.streetInfo.nAltrNine;
            // Entry i starts at byte i*9, so entry 2 takes its ZIP from bytes 18-22 and its add-on
            // from bytes 23-26. A key that Reverse9Search cannot find is skipped and does not end
            // the search.
            for (i=1; i < cnt; i++)
            {
                Array.Copy(DataLayout.DataLayout.streetInfo.altrNineDigit,i*9, Rev9.nineDigit, 0, 5);
                Array.Copy(DataLayout.DataLayout.streetInfo.altrNineDigit, i*9+5, Rev9.nineDigit, 5, 4);
               
                // rev9search failed, no file SSN exist
                if (Reverse9lookup.Reverse9Search(ref Rev9) == 0)
                    continue;

                DataDecom.DataDecom.GetCompressDataOffset(Rev9, inDataInfo);
                // Rev9.dataOffset found in Reverse9search()
                DataDecom.DataDecom.GetStdSndxData(Rev9);

                if (DataDecom.DataDecom.GetAlternateData(ref tempStack, Rev9, inDataInfo,0) == true)
                    return true;
            }

            DataLayout.DataLayout.streetInfo.nAltrNine = 0;
            return false;
        }

        public static bool ZP4Address(ref DataLayout.DataLayout.ACCU_ADDR_REC tempStack, DataLayout.DataLayout.AccuInputData inDataInfo)
        {
            DataLayout.DataLayout.AccuRev9 Rev9 = new DataLayout.DataLayout.AccuRev9();
            Rev9.Init();

            Rev9.clear();
            
            // An input ZIP whose first byte is 0 or a space counts as absent, and the record's
            // zip_code is used instead. The add-on always comes from inZip4.
            if (AccuCityStateParse.AccuCityStateParse.inZipCode[0] != 0 && AccuCityStateParse.AccuCityStateParse.inZipCode[0] != ' ')
                Array.Copy(AccuCityStateParse.AccuCityStateParse.inZipCode, 0, Rev9.nineDigit, 0, 5);
            else
                Array.Copy(tempStack.zip_code, 0, Rev9.nineDigit, 0, 5);
            
            Array.Copy(AccuCityStateParse.AccuCityStateParse.inZip4, 0, Rev9.nineDigit, 5, 4);

            // rev9search failed, no file SSN exist
            if (Reverse9lookup.Reverse9Search(ref Rev9) == 0)
                return false;

            DataDecom.DataDecom.GetCompressDataOffset(Rev9, inDataInfo);
            // Rev9.dataOffset found in Reverse9search()
            DataDecom.DataDecom.GetStdSndxData(Rev9);

            if (DataDecom.DataDecom.GetZP4Data(ref tempStack, Rev9, inDataInfo, 0) == true)
                return true;

            return false;
        }
    }
}
