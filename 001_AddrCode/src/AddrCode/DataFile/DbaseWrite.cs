/*
 * Buffers records and writes them to a .dbf output file that begins as a copy of a template file,
 * with an optional mode that writes to a caller-named file instead. Init must run first: it opens
 * the output, loads the template into outHeader, and sizes outRec. WriteBuffer then fills outRec
 * and flushes it through WriteData whenever it reaches max_buff_size. Close flushes what is left
 * and, for the template-copy output, patches the record count near the start of the file. All
 * state is held in static fields, so only one output file can be open at a time.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using AddrCode.AddrMem;
using AddrCode.DataLayout;

namespace AddrCode.DataFile
{
    public static partial class DbaseWrite
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public static FileStream sprFs;
        public static BinaryWriter sprFw;
        /// <summary>
        /// Holds the template file's bytes, and ohdrSize holds its length; Close subtracts that
        /// length from the file length so that only record bytes are counted.
        /// </summary>
        public static byte[] outHeader = new byte[1];
        public static int ohdrSize = 0;

        public static byte[] outRec = new byte[1];
        /// <summary>
        /// recPos is how many bytes of outRec are filled; max_buff_size is the point at which the
        /// next WriteBuffer call flushes.
        /// </summary>
        public static int max_buff_size = 0, outRecSize = 0, recPos = 0;

        public static void WriteBuffer(byte[] rec)
        {
            // The flush comes before the copy. In fixed-width mode recPos and max_buff_size are
            // both multiples of dbfTotal, so any record that passes this check fits exactly in
            // what is left of outRec.
            if (recPos >= max_buff_size)
            {
                WriteData();
                Array.Clear(outRec, 0, outRec.Length);
                recPos = 0;
            }

            // Fixed-width mode copies exactly dbfTotal bytes, so rec must be at least that long.
            // Delimited mode copies the whole rec, whatever its length.
            if (AddrMem.AddrMem.seperatorChar == 0)
            {
                Array.Copy(rec, 0, outRec, recPos, DataLayout.DataLayout.dbfHdr.dbfTotal);
                recPos += DataLayout.DataLayout.dbfHdr.dbfTotal;
            }
            else
            {
                Array.Copy(rec, 0, outRec, recPos, rec.Length);
                recPos += rec.Length;
            }
        }

        public static void WriteData()
        {
            sprFw.Write(outRec, 0, recPos);
        }

        public static void Close()
        {
            if (recPos > 0)
            {
                WriteData();
                recPos = 0;
            }

            if (AddrMem.AddrMem.outputFileNameGiven == 0)
            {
                byte[] fSize = new byte[4];
                // Counts whole records after the header. For example, a 32,770-byte file with a
                // 770-byte header and dbfTotal 100 gives 320.
                int tot = (int)(sprFs.Length - ohdrSize);
                tot = tot / DataLayout.DataLayout.dbfHdr.dbfTotal;
                fSize = BitConverter.GetBytes(tot);

                sprFw.Seek(0, SeekOrigin.Begin);
                sprFw.Seek(4, SeekOrigin.Begin);
                // Overwrites the 32-bit record-count field at offset 4 of the dBase header that
                // was copied from the template.
                sprFw.Write(fSize, 0, 4);
            }
            sprFs.Close();
            sprFw.Close();
        }

        public static void Init(string filename)
        {
            String tempFile = AddrCode.AddrMem.AddrMem.m_SystemLocation;
            String fn = "";
            int pos = 0;
            FileInfo file, file2;

            // -- Build output file name
            if (AddrCode.AddrMem.AddrMem.outputFileNameGiven == 0 || AddrCode.AddrMem.AddrMem.m_outputFile.Length <= 0)
            {
                file = new FileInfo(filename);
                pos = file.Name.IndexOf('.');
                AddrCode.AddrMem.AddrMem.m_WorkLocation = file.Directory + Path.DirectorySeparatorChar.ToString();
                if (pos > 0)
                    fn = AddrCode.AddrMem.AddrMem.m_WorkLocation + file.Name.Substring(0, pos) + ".dbf";
                else
                    fn = AddrCode.AddrMem.AddrMem.m_WorkLocation + file.Name + ".dbf";

                if (File.Exists(fn))
                    File.Delete(fn);

                File.Copy(tempFile, fn, true);
                sprFs = new FileStream(fn, FileMode.Open, FileAccess.Write, FileShare.Read);
                sprFw = new BinaryWriter(sprFs);
                // Positions the stream after the copied header, so records are appended to it.
                sprFs.Seek(sprFs.Length, SeekOrigin.Begin);
            }
            else
            {
                if (AddrCode.AddrMem.AddrMem.m_outputFile.Length > 0)
                {
                    file = new FileInfo(AddrCode.AddrMem.AddrMem.m_outputFile);
                    // The named file keeps its own directory only when a separator appears after
                    // its first character; otherwise it goes in the input file's directory.
                    if (AddrCode.AddrMem.AddrMem.m_outputFile.IndexOf(Path.DirectorySeparatorChar) > 0)
                        AddrCode.AddrMem.AddrMem.m_WorkLocation = file.Directory + Path.DirectorySeparatorChar.ToString();
                    else
                    {
                        file2 = new FileInfo(filename);
                        AddrCode.AddrMem.AddrMem.m_WorkLocation = file2.Directory + Path.DirectorySeparatorChar.ToString();
                    }
                    fn = AddrCode.AddrMem.AddrMem.m_WorkLocation + file.Name;
                    if (File.Exists(fn))
                        File.Delete(fn);
                    sprFs = new FileStream(fn, FileMode.Create, FileAccess.Write, FileShare.Read);
                    sprFw = new BinaryWriter(sprFs);
                }
            }

            FileStream fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader br = new BinaryReader(fs);
            outHeader = new byte[fs.Length];
            outHeader = br.ReadBytes((int)fs.Length);
            ohdrSize = (int)fs.Length;
            fs.Close();
            br.Close();

            FileInfo info = new FileInfo(filename);
            pos = info.Name.IndexOf('.');

            if (AddrCode.AddrMem.AddrMem.m_Debug == 1)
            {
                // The debug .dre file takes the input's base name and sits in the same work
                // location as the output.
                filename = AddrCode.AddrMem.AddrMem.m_WorkLocation + (pos > 0 ? info.Name.Substring(0, pos) : info.Name) + ".dre";
                AddrCode.AddrMem.AddrMem.iAZDebugFs[0] = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.Read);
                AddrCode.AddrMem.AddrMem.iAZDebugFw[0] = new BinaryWriter(AddrCode.AddrMem.AddrMem.iAZDebugFs[0]);
            }

            updateOutLocation(outHeader, ohdrSize, true);

            // Uses the largest multiple of dbfTotal that is no more than 50000; for example,
            // dbfTotal 300 gives 166 × 300 = 49,800.
            max_buff_size = (50000 / DataLayout.DataLayout.dbfHdr.dbfTotal) * DataLayout.DataLayout.dbfHdr.dbfTotal;
            outRec = new byte[max_buff_size];
            // In delimited mode the array keeps its full size but the flush threshold is lowered,
            // which leaves slack in outRec for records copied at rec.Length instead of dbfTotal.
            if (AddrCode.AddrMem.AddrMem.seperatorChar != 0)
            {
                if (max_buff_size > 8000)
                    max_buff_size = max_buff_size - 6000;
                else if (max_buff_size > 2000)
                    max_buff_size = max_buff_size - 500;
            }
        }

        /// <summary>
        /// Reloads the template and sizes outRec like Init, but opens no output stream, applies no
        /// delimited-mode threshold cut, and passes false to updateOutLocation.
        /// </summary>
        public static void Init_SingleAddr_outLocation()
        {
            String tempFile = AddrCode.AddrMem.AddrMem.m_SystemLocation;

            FileStream fs = new FileStream(tempFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader br = new BinaryReader(fs);
            outHeader = new byte[fs.Length];
            outHeader = br.ReadBytes((int)fs.Length);
            ohdrSize = (int)fs.Length;
            fs.Close();
            br.Close();

            updateOutLocation(outHeader, ohdrSize, false);

            max_buff_size = (50000 / DataLayout.DataLayout.dbfHdr.dbfTotal) * DataLayout.DataLayout.dbfHdr.dbfTotal;
            outRec = new byte[max_buff_size];
        }

    }
}
