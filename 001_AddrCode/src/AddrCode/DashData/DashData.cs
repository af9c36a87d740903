/*
 * Classifies the first ten bytes of a field and splits them around a dash into a CDashData. A
 * first pass flags uppercase letters, digits and a dash. Only when a dash is seen does a second
 * pass copy the characters before it into bDashData and those after it into aDashData. That pass
 * drops spaces, nulls and leading zeros, counts the digits and letters after the dash, and stores
 * both lengths.
 */
using System;
using AddrCode.DataLayout;
using TelreTix;

namespace AddrCode.DashData
{
    public static class DashData
    {
       /****************************************************************\
		                    SplitDashData
		\****************************************************************/
        public static void splitDashData(ref DataLayout.DataLayout.CDashData cdata, byte[] data)
        {
            Int16 i = 0;
            int j = 0;
            int L = 0;

            bool dashTest = false;
            cdata.Init();

            cdata.Clear();

            for (i = 0; i < data.Length; i++)                            
            {
                // Only ASCII A to Z, digits and '-' set flags, so lowercase and other bytes are
                // ignored, and the scan stops after index 9, so at most ten bytes count.
                if (data[i] >= 65 && data[i] <= 90) cdata.alpha = 1;     
                else if (data[i] >= 48 && data[i] <= 57) cdata.numeric = 1;
                else if (data[i] == 45) cdata.DashChar = 1;             
                               
                if (i == 9)                    
                    break;                                             
            }

            if (cdata.alpha == 1 && cdata.numeric == 1) cdata.alphanumeric = 1;   
           
            if (cdata.DashChar == 1)
            {

                for (i = 0; i < data.Length; i++)
                {
                    // A second dash only sets dashTest again and is never copied.
                    if (data[i] == 45)   
                    {
                        dashTest = true;
                    }
                  
                    else if (dashTest == false)
                    {
                        // Leading zeros are skipped while j is still 0, so "012-5" gives "12"
                        // before the dash; a zero that is the last byte or is followed by a null
                        // is kept.
                        if (j == 0 && data[i] == 48 && (i + 1 < data.Length && data[i + 1] != 0)) continue;  // if number 012

                        if ((data[i] != 32 && data[i] != 0)) cdata.bDashData[j++] = data[i];
                    }
                    else if (dashTest)
                    {                        
                         if (L == 0 && data[i] == 48 && (i + 1 < data.Length && data[i + 1] != 0))           // if number 012
                        {
                            // L stays 0, so every leading zero after the dash is dropped ("3-005"
                            // gives "5") and ZeroAfterDash records the drop; the i == 9 test is
                            // repeated here because continue skips the one below.
                            L = 0;
                            cdata.ZeroAfterDash = 1;
                            if (i == 9)
                                break;
                            continue;
                        }

                        if (data[i] != 32 && data[i] != 0) cdata.aDashData[L++] = data[i];
                        // Dropped leading zeros are not counted, because continue bypasses these
                        // counters.
                        if (data[i] >= 48 && data[i] <= 57) 
                                    cdata.numericAfterDash++;
                        else if (data[i] >= 65 && data[i] <= 90) cdata.alphaAfterDash++;

                       
                    }

                    if (i == 9)             // If it is too big                         
                        break;

                }

                // bLen and aLen are set only when a dash was found.
                cdata.bLen = (byte)j;
                cdata.aLen = (byte)L;

                
            }
        }
    }
}
