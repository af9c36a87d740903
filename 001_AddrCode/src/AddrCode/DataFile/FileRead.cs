/*
 * Reads an input file through one shared, static, chunked buffer, either as fixed-size records or
 * as tab-separated lines. OpenInputFile must be called first: it opens the stream and reader,
 * sizes inRec and loads the first chunk through ReadData. The ReadBuffer overloads then take bytes
 * from inRec at recPos and refill it when recPos reaches the end of the chunk. Close releases the
 * stream. Because every member is static, only one input file can be open at a time, and all
 * callers share the read position.
 */
using System;

using System.IO;

using AddrCode.DataLayout;
using AddrCode.ErrorValues;


namespace AddrCode.DataFile
{
    public class FileRead
    {
        public static FileStream iFs;
        public static BinaryReader iFr;
        /// <summary>
        /// Holds the current chunk. ReadData replaces this array, and its Length is the number of
        /// bytes actually read, which can be less than max_buff_size on the final chunk.
        /// </summary>
        public static byte[] inRec = new byte[1];
        public static int max_buff_size = 0;
        public static int max_record = 0;
        /// <summary>
        /// Sets the byte count that the fixed-record ReadBuffer copies per call. The tab-separated
        /// overload uses its own ref parameter of the same name instead of this field.
        /// </summary>
        public static int recSize = 0;
        public static int recPos = 0;


        /// <summary>
        /// Copies the next recSize bytes into rec and returns false only when the chunk is used up
        /// and the stream is at its end. The fixed-size OpenInputFile makes each chunk a whole
        /// number of records, so a record never spans two chunks.
        /// </summary>
        public static bool ReadBuffer(ref byte[] rec)
        {
            if (recPos == inRec.Length)
            {
                if (iFs.Length != iFs.Position)
                    ReadData();
                else
                    return false;

                recPos = 0;
            }

            Array.Copy(inRec, recPos, rec, 0, recSize);
            recPos += recSize;

            return true;
        }

        /// <summary>
        /// Reads one newline-ended line into rec and splits it on tabs into the first ten fields of
        /// inData. recSize returns the raw byte count, including tabs, carriage return and newline.
        /// Within each field, leading spaces are dropped, runs of spaces collapse to one, and
        /// carriage returns are ignored. Characters past a field's capacity are dropped. Fields
        /// after the tenth are copied into rec but not into inData.
        /// </summary>
        public static bool ReadBuffer(ref byte[] rec, ref int recSize, ref DataLayout.DataLayout.ACCU_INREC inData)
        {
            if (recPos == inRec.Length)
            {
                if (iFs.Length != iFs.Position)
                    ReadData();
                else
                    return false;

                recPos = 0;
            }

            // Set when the newline is seen. The newline byte is still copied into rec and counted
            // before the loop ends.
            Boolean tabend = false;

            Byte space = 0;
            Int16 Recpos = 0,
            Itabcount = 0,
                colPos = 0;

            // Counts this line's bytes from zero, and Reset clears inData's fields and lengths so
            // that nothing is kept from the previous line.
            recSize = 0;
            inData.Reset();

            while (tabend == false)
            {
                if (inRec[recPos] == '\n')
                    tabend = true;

                rec[Recpos++] = inRec[recPos];
                recSize++;
                // Tabs, newlines and carriage returns never go into a field: only a tab changes
                // field state, and the newline only ends the loop.
                if (inRec[recPos] != '\t' && inRec[recPos] != '\n' && inRec[recPos] != '\u000D')
                {
                    switch (Itabcount)
                    {
                        case 0:	// RecNumber
                            // Writing stops once colPos + 1 reaches the array length, so one slot
                            // is always left unused. For a 10-byte field, at most 9 characters are
                            // stored.
                            if (inData.RecNumber.Length > colPos + 1)
                                if (colPos > 0)
                            {
                                    // A space right after a stored space is skipped. For example,
                                    // 'A  B' is stored as 'A B' with a length of 3.
                                    if (inData.RecNumber[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                    space = 1;
                                    else
                                    {
                                        inData.RecNumber[colPos++] = inRec[recPos];
                                        inData.RecLen++;
                                    }
                            }
                            else
                            {
                                // With nothing stored yet, spaces are skipped, so the field starts
                                // at its first non-space byte.
                                if (inRec[recPos] != ' ')
                                {
                                    inData.RecNumber[colPos++] = inRec[recPos];
                                    inData.RecLen++;
                                }
                            }
                            break;
                        case 1:
                            if (inData.iadl1.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.iadl1[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.iadl1[colPos++] = inRec[recPos];
                                        inData.iadl1Len++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.iadl1[colPos++] = inRec[recPos];
                                    inData.iadl1Len++;
                                }
                            break;
                        case 2:
                            if (inData.iadl2.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.iadl2[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.iadl2[colPos++] = inRec[recPos];
                                        inData.iadl2Len++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.iadl2[colPos++] = inRec[recPos];
                                    inData.iadl2Len++;
                                }
                            break;
                        case 3:
                            if (inData.ictyi.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.ictyi[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.ictyi[colPos++] = inRec[recPos];
                                        inData.ictyiLen++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.ictyi[colPos++] = inRec[recPos];
                                    inData.ictyiLen++;
                                }
                            break;
                        case 4:
                            if (inData.istai.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.istai[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.istai[colPos++] = inRec[recPos];
                                        inData.istaiLen++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.istai[colPos++] = inRec[recPos];
                                    inData.istaiLen++;
                                }
                            break;
                        case 5:
                            if (inData.izipc.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.izipc[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.izipc[colPos++] = inRec[recPos];
                                        inData.izipcLen++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.izipc[colPos++] = inRec[recPos];
                                    inData.izipcLen++;
                                }
                            break;
                        case 6:
                            if (inData.iprurb.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.iprurb[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.iprurb[colPos++] = inRec[recPos];
                                        inData.iprurbLen++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.iprurb[colPos++] = inRec[recPos];
                                    inData.iprurbLen++;
                                }
                            break;
                        case 7:
                            if (inData.iadl3.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.iadl3[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.iadl3[colPos++] = inRec[recPos];
                                        inData.iadl3Len++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.iadl3[colPos++] = inRec[recPos];
                                    inData.iadl3Len++;
                                }
                            break;
                        case 8:
                            if (inData.foreignid.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.foreignid[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.foreignid[colPos++] = inRec[recPos];
                                        inData.foreignidLen++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.foreignid[colPos++] = inRec[recPos];
                                    inData.foreignidLen++;
                                }
                            break;
                        case 9:
                            if (inData.icountry.Length > colPos + 1)
                                if (colPos > 0)
                                {
                                    if (inData.icountry[colPos - 1] == ' ' && inRec[recPos] == ' ')
                                        space = 1;
                                    else
                                    {
                                        inData.icountry[colPos++] = inRec[recPos];
                                        inData.icountryLen++;
                                    }
                                }
                                else if (inRec[recPos] != ' ')
                                {
                                    inData.icountry[colPos++] = inRec[recPos];
                                    inData.icountryLen++;
                                }
                            break;
                    }
                }
                else
                {
                    // At a tab, a trailing stored space is taken off the field's length but stays
                    // in the array. For example, 'AB ' leaves iadl1Len at 2. Only a tab triggers
                    // this trim, so the field ended by the newline keeps its counted length.
                    if (inRec[recPos] == '\t')
                    {
                        switch (Itabcount)
                        {
                            case 0:
                                if (colPos > 0 && inData.RecNumber[colPos - 1] == ' ')
                                    inData.RecLen--;
                                break;
                            case 1:
                                if (colPos > 0 && inData.iadl1[colPos - 1] == ' ')
                                    inData.iadl1Len--;
                                break;
                            case 2:
                                if (colPos > 0 && inData.iadl2[colPos - 1] == ' ')
                                    inData.iadl2Len--;
                                break;
                            case 3:
                                if (colPos > 0 && inData.ictyi[colPos - 1] == ' ')
                                    inData.ictyiLen--;
                                break;
                            case 4:
                                if (colPos > 0 && inData.istai[colPos - 1] == ' ')
                                    inData.istaiLen--;
                                break;
                            case 5:
                                if (colPos > 0 && inData.izipc[colPos - 1] == ' ')
                                    inData.izipcLen--;
                                break;
                            case 6:
                                if (colPos > 0 && inData.iprurb[colPos - 1] == ' ')
                                    inData.iprurbLen--;
                                break;
                            case 7:
                                if (colPos > 0 && inData.iadl3[colPos - 1] == ' ')
                                    inData.iadl3Len--;
                                break;
                            case 8:
                                if (colPos > 0 && inData.foreignid[colPos - 1] == ' ')
                                    inData.foreignidLen--;
                                break;
                            case 9:
                                if (colPos > 0 && inData.icountry[colPos - 1] == ' ')
                                    inData.icountryLen--;
                                break;
                        }
                        // Moves to the next field and restarts the column. Two tabs in a row leave
                        // the field between them empty.
                        colPos = 0;
                        Itabcount++;
                    }
                }

                recPos++;

                // Refills inRec as soon as the last byte of the chunk is used, so a line can span
                // two chunks. If the stream is already at its end, it returns false even though
                // part of the line has been copied.
                if (recPos == inRec.Length)
                {
                    if (iFs.Length != iFs.Position)
                        ReadData();
                    else
                        return false;
                    recPos = 0;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads up to max_buff_size bytes at the current stream position. At the end of the file
        /// the array comes back shorter, and the ReadBuffer checks against inRec.Length cope with
        /// that.
        /// </summary>
        public static void ReadData()
        {
            inRec = iFr.ReadBytes(max_buff_size);
        }

        /// <summary>
        /// Opens the file for fixed-size records. For example, a 120000-byte file with RecordSize
        /// 100 gives 1200 records. Since the file is larger than 50000 bytes, max_record is 500 and
        /// each chunk is 50000 bytes. A 3000-byte file gives a single 3000-byte chunk.
        /// </summary>
        public static void OpenInputFile(string InputFileName, int RecordSize)
        {
            Int64 length = 0, slength = 0;

            iFs = new FileStream(InputFileName,
                                 // Don't overwrite or create a new file. 
                                 FileMode.Open,
                                 FileAccess.Read,
                                 FileShare.Read);

            iFr = new BinaryReader(iFs);

            slength = iFs.Length;

            recSize = (Int16)RecordSize;
            if (slength > 0)
            {
                length = (Int32)slength / RecordSize;
                // The file length must be an exact multiple of RecordSize. If it is not, the
                // method sets error 211 and returns with the stream open but no buffer sized or
                // read.
                if (length * RecordSize != slength)
                {
                    ErrorValues.ErrorValues.SetErrorNum(211);
                    ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                    return;
                }

                if (slength > (Int32)50000)
                    max_record = (Int32)50000 / RecordSize;
                else
                    max_record = (Int32)length;

                // A whole number of records per chunk keeps record boundaries aligned with chunk
                // boundaries across refills.
                max_buff_size = max_record * RecordSize;

                inRec = new Byte[max_buff_size];
                recPos = 0;
                ReadData();
            }
            else
            {
                // An empty file sets error 200 and leaves inRec as it was, with the stream still
                // open.
                ErrorValues.ErrorValues.SetErrorNum(200);
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                length = 0;
            }
        }
        /// <summary>
        /// Opens the file for the tab-separated reader. The chunk size is the file length capped at
        /// 50000 bytes, with no record alignment, because lines may cross chunk boundaries.
        /// </summary>
        public static void OpenInputFile(string InputFileName)
        {
            Int64 length = 0;

            iFs = new FileStream(InputFileName,
                                 // Don't overwrite or create a new file. 
                                 FileMode.Open,
                                 FileAccess.Read,
                                 FileShare.Read);

            iFr = new BinaryReader(iFs);

            length = iFs.Length;

            // Set to zero because this mode does not use a fixed record size. The tab-separated
            // ReadBuffer reports each line's size through its own parameter.
            recSize = 0;
            if (length > 0)
            {
                if (length > (Int32)50000)
                    max_buff_size = 50000;
                else
                    max_buff_size = (Int32)length;

                inRec = new Byte[max_buff_size];
                recPos = 0;
                ReadData();
            }
            else
            {
                ErrorValues.ErrorValues.SetErrorNum(200);
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
            }
        }
        /// <summary>
        /// Closes the stream and then the reader that wraps it. The static fields keep their
        /// values, so OpenInputFile must be called again before any further ReadBuffer call.
        /// </summary>
        public static void Close()
        {
            iFs.Close();
            iFr.Close();
        }
    }
}
