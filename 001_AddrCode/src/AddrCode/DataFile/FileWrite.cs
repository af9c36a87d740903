/*
 * Collects fixed-size records in one shared static buffer and writes them to a file through a
 * BinaryWriter in large chunks. OpenOutputFile must run first to create the file and size the
 * buffer. WriteBuffer then appends records, and Close writes any remainder and closes both
 * streams.
 */
using System;
using System.IO;

namespace AddrCode.DataFile
{
    public static class FileWrite
    {
        public static FileStream oFs;
        public static BinaryWriter oFw;

        static public Byte[] outRec = new Byte[1];
        static public int max_buff_size = 0;
        static public int outRecSize = 0;
        static public int recPos;

        public static void WriteBuffer(Byte[] rec)
        {
            // The buffer is flushed before copying, so a full buffer is written only when the next
            // record arrives.
            if( recPos == max_buff_size ){
                WriteData();
                Array.Clear(outRec, 0, outRec.Length);
                recPos = 0;
            }
            
            Array.Copy(rec, 0, outRec, recPos, outRecSize);
            recPos += outRecSize;
        }

        public static void WriteData()
        {
            oFw.Write(outRec, 0, recPos);
        }
        public static void WriteData( Byte[] rec, int len )
        {
            oFw.Write(rec, 0, len);
        }
        public static void WriteData(Byte[] rec, int pos, int len)
        {
            oFw.Write(rec, pos, len);
        }

        public static void OpenOutputFile( String OutputFileName, int outRecordSize)
        {
            oFs = new FileStream(OutputFileName, FileMode.Create,
                FileAccess.Write, FileShare.None);
            oFw = new BinaryWriter(oFs);

            outRecSize = outRecordSize;
            // Rounds 50000 down to whole records: 120-byte records give 50000 / 120 = 416, then
            // 416 * 120 = 49920.
            max_buff_size = 50000 / outRecordSize * outRecordSize;
            outRec = new Byte[max_buff_size + outRecordSize];

            recPos = 0;
        }

        public static void Close()
        {
            if (recPos > 0)
            {
                WriteData();
                recPos = 0;
            }
            oFs.Close();
            oFw.Close();
        }
    }
}
