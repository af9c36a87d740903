/*
 * Keeps one process-wide error number and message in static fields, and appends error codes as
 * comma-separated ASCII text to caller byte buffers. SetErrorNum and GetErrorNum store and read
 * the number. SetErrorString maps a number to a message, and GetErrorString hands that message
 * back only once one has been set. SetErrorCodes finds where the buffer's text ends at its first
 * zero byte and writes the new code there.
 */
using System.Text;
using System;
using AddrCode.AddrMem;

namespace AddrCode.ErrorValues
{
    public static class ErrorValues
    {
        /// <summary>
        /// Static, so every caller reads and overwrites the same value.
        /// </summary>
        public static int m_nError = 0;
        /// <summary>
        /// Stays null until SetErrorString is first called.
        /// </summary>
        public static string m_sError;

        public static int GetErrorNum()
        {
            return ErrorValues.m_nError;
        }

        public static void SetErrorNum(int nError)
        {
            ErrorValues.m_nError = nError;
        }

        /***************************************************************************/
        /*
         *  Function: GetErrorString
         *  Description: This function Gets the error string value
         */
        public static void GetErrorString(ref string pszErrorStr)
        {
            // When no message has been set, the caller's string is left as it was.
            if (!String.IsNullOrEmpty(ErrorValues.m_sError))
                pszErrorStr = ErrorValues.m_sError;
        }

        /***************************************************************************/
        /*
         *  Function: SetErrorCodes
         *  Description: 
         *
         *	It sets the error number in the Error String
         */
        public static void SetErrorCodes(byte Error,
                                  ref byte[] ErrorData)
        {
            short i = 0;

            /* find the first ZERO   */

            for (i = 0; i < 256; i++)
            {
                if (ErrorData[i] == 0)
                {
                    break;
                }
            }

            // A separator goes in only when the buffer already holds text. For example, "5"
            // followed by code 7 becomes "5,7", while an empty buffer just becomes "7".
            if (i != 0)
            {
                ErrorData[i++] = (byte)',';
            }

            if (Error == 110 ||
                Error == 111 ||
                Error == 112 ||
                Error == 113 ||
                Error == 114 ||
                Error == 115 ||
                Error == 116 ||
                Error == 117
            )
            {
                // Codes 110 to 117 get an extra leading "1", so 112 is written as "1112".
                string sTmp = String.Format("{0}{1}", "1", Error);
                Encoding.ASCII.GetBytes(sTmp, 0, sTmp.Length, ErrorData, i);
            }
            else
            {
                string sTmp = String.Format("{0}", Error);
                // Only the digits are copied, with no zero after them. A later call finds the end
                // of the text only if the byte after these digits is already zero.
                Encoding.ASCII.GetBytes(sTmp, 0, sTmp.Length, ErrorData, i);
            }
        }

        /***************************************************************************/
        /*
         *  Function: SetErrorString
         *  Description: 
         *
         *	It sets the error number in the Error String
         */
        public static void SetErrorString(int nError)
        {
            // Any number not listed gets "Unknown Error Found". m_nError is not touched here.
            switch (nError)
            {
                case 1:
                    ErrorValues.m_sError=("Directory Not Found"); break;
                case 2:
                    ErrorValues.m_sError="File Not Found"; break;
                case 22:
                    ErrorValues.m_sError="AZADR.DAT File Not Found"; break;
                case 21:
                    ErrorValues.m_sError="AZCASS.DAT File Not Found"; break;
                case 24:
                    ErrorValues.m_sError="AZT1MEM.DAT File Not Found"; break;
                case 25:
                    ErrorValues.m_sError="AZDATA.DAT File Not Found"; break;
                case 27:
                    ErrorValues.m_sError="AZPR.DAT File Not Found"; break;
                case 26:
                    ErrorValues.m_sError="AZALIAS.DAT File Not Found"; break;
                case 28:
                    ErrorValues.m_sError="AZCS.DAT File Not Found"; break;
                case 29:
                    ErrorValues.m_sError="StSndxTbl File Not Found"; break;
                case 200:
                    ErrorValues.m_sError="Zero Byte File Size"; break;
                case 201:
                    ErrorValues.m_sError="File Open Failed"; break;
                case 202:
                    ErrorValues.m_sError="HardDisk is Full"; break;
                case 211:
                    ErrorValues.m_sError="Record size is not matching with File size"; break;
                default:
                    ErrorValues.m_sError="Unknown Error Found"; break;
            }

        }   //SetErrorString
    }
}
