/*
 * Loads a set of data files from the directory in AddrMem.AddrMem.m_LacsLocation into static
 * state, and later releases them. AccuLacsMem reads several small index and data files whole into
 * static byte arrays, parses six integers from the street-name index, builds a fixed-width hint
 * table from a text list and copies one header field. It then opens the remaining files as streams
 * kept in MemFiles/MemFilesR and iFsClks/iFsClksR, and they stay open until AccuLacsClose.
 * AccuLacsClose closes those streams and must follow an AccuLacsMem that returned true. All lookup
 * state is static, so every instance and thread shares one loaded set.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Reflection;
using log4net;
using AddrCode.AddrMem;
using AddrCode.ErrorValues;

namespace AddrCode
{
    public partial class AccuLacsLink
    {

        /// <summary>
        /// One logger for the type, keyed on the declaring type of the enclosing member, which is
        /// AccuLacsLink.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These two buffers are per instance; every other field here is static and shared by all
        /// instances.
        /// </summary>
        public byte[] preclk = new byte[1];
        public byte[] businessName = new byte[40];


        /// <summary>
        /// Declared as ulong so they combine with the ulong working fields tempL, A to E and W
        /// without casts.
        /// </summary>
        public const ulong K1 = 0x5A827999;
        public const ulong K2 = 0x6ED9EBA1;
        public const ulong K3 = 0x8F1BBCDC;
        public const ulong K4 = 0xCA62C1D6;

        /// <summary>
        /// A fixed run of space characters. It is a public static array, so any caller that writes
        /// into it changes it for every user.
        /// </summary>
        public static char[] Accuspaces = {' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ' ,
            ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ' ,
            ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ' ,
            ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' ', ' '};

        /// <summary>
        /// AccuLacsMem resets this to 0, but only after a load in which every required file was
        /// found.
        /// </summary>
        public static int NCOAMode = 0;
        public static ulong tempL;
        public static ulong A, B, C, D, E;
        public static ulong[] W = new ulong[80];
        public static shaType sh = new shaType();
        public static byte[] PrimSecAdd = new byte[10];
        public static byte[] alphChr = new byte[2];
        public static byte[] data = new byte[8];
        public static byte[] tinData = new byte[212];
        public static byte[] ShaVal = new byte[8];
        public static byte[] exp_dsc = new byte[4];
        public static byte[] llk_str = new byte[1];
        public static byte[] LCD = new byte[1];
        public static byte[] zipidx = new byte[1];
        public static byte[] zzp4 = new byte[1];
        public static byte[] suf = new byte[1];
        public static byte[] hint = new byte[1];
        public static byte[] crd = new byte[1];
        public static byte[] lln = new byte[1];
        public static byte[] dsc = new byte[1];
        public static byte[] llk_hdr = new byte[11];
        /// <summary>
        /// The three block/offset pairs are filled from the first 24 bytes of llk_strname.idx, in
        /// the order A, A offset, B, B offset, C, C offset.
        /// </summary>
        public static int zipcode_BlockA = 0;
        public static int zipcode_BlockA_Offset = 0;
        public static int zipcode_BlockB = 0;
        public static int zipcode_BlockB_Offset = 0;
        public static int zipcode_BlockC = 0;
        public static int zipcode_BlockC_Offset = 0;
        public static int exp_pno_lo_1 = 0, exp_pno_hi_1 = 0;
        public static int exp_sno_lo_1 = 0, exp_sno_hi_1 = 0;
        public static long aol_val = 0, aoh_val;
        public static int Address = 0;
        public static int NCOADebug = 0;
        public static int one_out_1 = 0;
        public static int n_out_1 = 0;
        public static int one_out_2 = 0;
        public static int n_out_2 = 0;
        public static int one_out_3 = 0;
        public static int one_out_4 = 0;
        /// <summary>
        /// AccuLacsMem always opens slots 0 to 8. Slots 9 and 10 are opened only when their
        /// optional file exists, so they may stay null. Each reader in MemFilesR wraps the stream
        /// at the same index.
        /// </summary>
        public static FileStream[] MemFiles = new FileStream[11];
        public static BinaryReader[] MemFilesR = new BinaryReader[11];
        /// <summary>
        /// Seven streams: llk.hs1 to llk.hs6 in slots 0 to 5, then llk.hsa in slot 6. Each reader
        /// in iFsClksR wraps the stream at the same index.
        /// </summary>
        public static FileStream[] iFsClks = new FileStream[7];
        public static BinaryReader[] iFsClksR = new BinaryReader[7];
        public static byte[] partialBlock = new byte[64];
        public static byte[] threeByteData = new byte[3];
        public static byte[] hintData = new byte[2];
        public static byte[] dropFlag = new byte[1];
        public static byte[] dropNflag = new byte[1];
        public static byte[] returnCode = new byte[2];
        public static byte[] AnkRetCode = new byte[2];
        public static byte[] lookupType = new byte[1];
        public static byte[] DirFg = new byte[1];
        public static byte[] OneHalf = new byte[1];
        public static byte[] AddZero = new byte[1];
        public static byte[] zpCode = new byte[5];
        public static byte[] midName = new byte[2];
        public static byte[] genderFlag = new byte[1];
        public static byte[] middleName = new byte[20];
        public static byte[] genData = new byte[1];
        public static byte[] secNumExist = new byte[1];
        public static byte[] s_out_1 = new byte[10];
        public static byte[] s_out_2 = new byte[10];
        public static byte[] s_out_3 = new byte[10];
        public static byte[] s_out_4 = new byte[10];
        public static byte[] exp_four_lo = new byte[4];
        public static byte[] exp_four_lo_9 = new byte[4];
        public static byte[] exp_four_hi = new byte[4];
        public static byte[] exp_four_hi_9 = new byte[4];
        public static byte[] exp_pno_lo = new byte[10];
        public static byte[] exp_pno_hi = new byte[10];
        public static byte[] exp_pno_eob = new byte[1];
        public static byte[] exp_sno_lo = new byte[8];
        public static byte[] exp_sno_hi = new byte[8];
        public static byte[] exp_sno_eob = new byte[1];
        public static byte[] exp_ind_pre = new byte[2];
        public static byte[] exp_ind_nam = new byte[28];
        public static byte[] exp_ind_suf = new byte[4];
        public static byte[] exp_ind_pos = new byte[2];
        public static byte[] exp_crid = new byte[4];
        public static byte[] exp_lln = new byte[6];
        public static byte[] exp_rty = new byte[1];
        /// <summary>
        /// AccuLacsMem sets this from the optional R9 and R11 files to 0x01 or 0x02, whichever the
        /// later check produced. AccuLacsClose tries slots 9 and 10 only when it is 0x01.
        /// </summary>
        public static byte Rdi = 0x00;
        public static byte AZSetRdi = 0x00;
        public static byte[] valid_Primary_Range = new byte[10000];
        public static byte[] NickNameMatch = new byte[600];
        public static byte[] NCOALic = new byte[20];
        /// <summary>
        /// Set to 1000000 by AccuLacsMem, at the same point as NCOAMode.
        /// </summary>
        public static int fileOff = 0;

        /// <summary>
        /// Loads or opens the files in a fixed order and returns false at the first missing
        /// required file, after setting ErrorValues error 22 and its string. Fields assigned before
        /// that point keep their new values, and streams already opened stay open. Each file is
        /// checked with File.Exists just before use, so only a file missing at that moment gives
        /// false. Other I/O failures come out as exceptions from FileStream or BinaryReader.
        /// </summary>
        public static bool AccuLacsMem()
        {
            // m_LacsLocation is prefixed without a separator, so it must already end with one for
            // these names to resolve inside the directory.
            string fileName = AddrMem.AddrMem.m_LacsLocation + "llk_strname.idx";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            // FileShare.Read lets other readers open the same file while this stream exists, but
            // blocks writers.
            FileStream FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader stmBinR = new BinaryReader(FS);
            // The whole file is read at once. The file needs at least 24 bytes, because
            // BitConverter throws when fewer than four bytes remain at an offset.
            llk_str = new byte[FS.Length];
            llk_str = stmBinR.ReadBytes((int)FS.Length);
            // Each value is four bytes in the machine's byte order, so the offsets step by 4. For
            // example, bytes 8 to 11 give zipcode_BlockB.
            zipcode_BlockA = BitConverter.ToInt32(llk_str, 0);
            #pragma warning disable 0675
            zipcode_BlockA_Offset = BitConverter.ToInt32(llk_str, 4);
            #pragma warning restore 0675
            zipcode_BlockB = BitConverter.ToInt32(llk_str, 8);
            #pragma warning disable 0675
            zipcode_BlockB_Offset = BitConverter.ToInt32(llk_str, 12);
            #pragma warning restore 0675
            zipcode_BlockC = BitConverter.ToInt32(llk_str, 16);
            #pragma warning disable 0675
            zipcode_BlockC_Offset = BitConverter.ToInt32(llk_str, 20);
            #pragma warning restore 0675
            // The stream and reader can be closed at once because the whole content is already in
            // llk_str.
            FS.Close();
            stmBinR.Close();

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_czp.idx";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);
            // This uses the same whole-file pattern as above, so zipidx, zzp4, suf, crd and lln
            // each end up exactly the size of their file.
            zipidx = new byte[FS.Length];
            zipidx = stmBinR.ReadBytes((int)FS.Length);
            FS.Close();
            stmBinR.Close();
            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_zipz4.idx";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);
            zzp4 = new byte[FS.Length];
            zzp4 = stmBinR.ReadBytes((int)FS.Length);
            FS.Close();
            stmBinR.Close();
            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_suf.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);
            suf = new byte[FS.Length];
            suf = stmBinR.ReadBytes((int)FS.Length);
            FS.Close();
            stmBinR.Close();
            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_crd.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);
            crd = new byte[FS.Length];
            crd = stmBinR.ReadBytes((int)FS.Length);
            FS.Close();
            stmBinR.Close();
            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_lln.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);
            lln = new byte[FS.Length];
            lln = stmBinR.ReadBytes((int)FS.Length);
            FS.Close();
            stmBinR.Close();
            fileName = AddrMem.AddrMem.m_LacsLocation + "llkhdr01.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);

            // llkhdr01.dat is scanned as fixed 82-byte records until one starts with one of three
            // accepted three-byte prefixes. Bytes 18 to 28 of that record become llk_hdr, and the
            // scan stops. If no record matches, llk_hdr keeps its previous contents.
            byte[] testArray = new byte[82];
            while ((FS.Position != FS.Length))
            {
                // ReadBytes returns fewer than 82 bytes only when the remainder of the file is
                // shorter than a record.
                testArray = stmBinR.ReadBytes(82);
                if ((testArray[0] == 0x45 && testArray[1] == 0x4C && testArray[2] == 0x45) ||
                     (testArray[0] == 0x65 && testArray[1] == 0x6C && testArray[2] == 0x65) ||
                     (testArray[0] == 0x45 && testArray[1] == 0x6C && testArray[2] == 0x65)
                    )
                {
                    Array.Copy(testArray, 18, llk_hdr, 0, 11);
                    break;
                }
            }
            FS.Close();
            stmBinR.Close();

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_dsc.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);
            dsc = new byte[FS.Length];
            dsc = stmBinR.ReadBytes((int)FS.Length);
            FS.Close();
            stmBinR.Close();

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_hint.lst";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            FS = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            stmBinR = new BinaryReader(FS);
            // llk_hint.lst becomes a table of 8-byte slots, one per line. The first pass counts
            // '\n' bytes, and the table gets cnt+1 slots so that a last line without a newline
            // still has room.
            byte[] tempHint = new byte[FS.Length];
            tempHint = stmBinR.ReadBytes((int)FS.Length);
            short i_hint = 0;
            short cnt = 0;
            short col = 0;
            while (i_hint < tempHint.Length)
            {
                if (tempHint[i_hint] == '\n')
                    cnt++;
                i_hint++;
            }
            hint = new byte[(cnt + 1) * 8];
            i_hint = 0;
            // Pre-filling with spaces right-pads every line that is shorter than its 8-byte slot.
            for (; i_hint < (cnt + 1) * 8; i_hint++)
                hint[i_hint] = Convert.ToByte(' ');
            i_hint = 0;
            cnt = 0;
            col = 0;
            // Second pass: each byte other than '\n' goes to column col of slot cnt. For example,
            // 'AB\nCDE\n' gives cnt 2 and a 24-byte table of 'AB' plus six spaces, 'CDE' plus five
            // spaces, then eight spaces. A carriage return before '\n' is copied like any other
            // byte.
            while (i_hint < tempHint.Length)
            {
                if (tempHint[i_hint] == '\n')
                {
                    cnt++;
                    col = 0;
                }
                else
                {
                    hint[(cnt * 8) + col] = tempHint[i_hint];
                    col++;
                }
                i_hint++;
            }
            FS.Close();
            stmBinR.Close();

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hsl";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            // From here on, files are not read into memory. They are opened and left open in the
            // static arrays after return, until AccuLacsClose closes them.
            MemFiles[0] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[0] = new BinaryReader(MemFiles[0]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_strname.txt";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[1] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[1] = new BinaryReader(MemFiles[1]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_leftrite.txt";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[2] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[2] = new BinaryReader(MemFiles[2]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_lcd";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[3] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[3] = new BinaryReader(MemFiles[3]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hs1";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[0] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[0] = new BinaryReader(iFsClks[0]);
            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hs1";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[0] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[0] = new BinaryReader(iFsClks[0]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hs2";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[1] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[1] = new BinaryReader(iFsClks[1]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hs3";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[2] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[2] = new BinaryReader(iFsClks[2]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hs4";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[3] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[3] = new BinaryReader(iFsClks[3]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hs5";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[4] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[4] = new BinaryReader(iFsClks[4]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hs6";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[5] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[5] = new BinaryReader(iFsClks[5]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk.hsa";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            iFsClks[6] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            iFsClksR[6] = new BinaryReader(iFsClks[6]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_rv9.idx";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[4] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[4] = new BinaryReader(MemFiles[4]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_rv9.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[5] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[5] = new BinaryReader(MemFiles[5]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_pno.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[6] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[6] = new BinaryReader(MemFiles[6]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_sno.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[7] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[7] = new BinaryReader(MemFiles[7]);

            fileName = AddrMem.AddrMem.m_LacsLocation + "llk_nam.dat";
            if (File.Exists(fileName) == false)
            {
                ErrorValues.ErrorValues.m_nError = 22;
                ErrorValues.ErrorValues.SetErrorString(ErrorValues.ErrorValues.m_nError);
                return false;
            }
            MemFiles[8] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            MemFilesR[8] = new BinaryReader(MemFiles[8]);

            // R9 is optional and is tried under two names, the bare name first. When neither
            // exists, Rdi becomes 0x02 and slot 9 stays null, which is not treated as an error.
            fileName = AddrMem.AddrMem.m_LacsLocation + "R9";
            if (File.Exists(fileName) == false)
                fileName = AddrMem.AddrMem.m_LacsLocation + "rts.hs9";
            if (File.Exists(fileName) == false)
            {
                Rdi = 0x02;
            }
            else
            {
                MemFiles[9] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                MemFilesR[9] = new BinaryReader(MemFiles[9]);
                Rdi = 0x01;
            }
            // R11 is checked the same way and overwrites Rdi. For example, R9 present with R11
            // missing gives 0x02, and R9 missing with R11 present gives 0x01 with slot 9 null.
            fileName = AddrMem.AddrMem.m_LacsLocation + "R11";
            if (File.Exists(fileName) == false)
                fileName = AddrMem.AddrMem.m_LacsLocation + "rts.hs11";
            if (File.Exists(fileName) == false)
            {
                Rdi = 0x02;
            }
            else
            {
                MemFiles[10] = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                MemFilesR[10] = new BinaryReader(MemFiles[10]);
                Rdi = 0x01;
            }
            // Only a load in which every required file was found reaches this point, so a failed
            // load leaves fileOff and NCOAMode unchanged.
            fileOff = 1000000;
            NCOAMode = 0;
            return true;
        }

        /// <summary>
        /// Closes the streams opened by AccuLacsMem. Slots 0 to 8 of MemFiles and all seven iFsClks
        /// entries are closed without null checks. An earlier AccuLacsMem must therefore have
        /// returned true, or a null slot throws NullReferenceException. The arrays keep their
        /// references after closing.
        /// </summary>
        public static void AccuLacsClose()
        {
            MemFiles[1].Close();
            MemFilesR[1].Close();
            MemFiles[2].Close();
            MemFilesR[2].Close();
            MemFiles[3].Close();
            MemFilesR[3].Close();
            MemFiles[0].Close();
            MemFilesR[0].Close();

            iFsClks[0].Close();
            iFsClksR[0].Close();
            iFsClks[1].Close();
            iFsClksR[1].Close();
            iFsClks[2].Close();
            iFsClksR[2].Close();
            iFsClks[3].Close();
            iFsClksR[3].Close();
            iFsClks[4].Close();
            iFsClksR[4].Close();
            iFsClks[5].Close();
            iFsClksR[5].Close();
            iFsClks[6].Close();
            iFsClksR[6].Close();

            MemFiles[4].Close();
            MemFilesR[4].Close();
            MemFiles[5].Close();
            MemFilesR[5].Close();
            MemFiles[6].Close();
            MemFilesR[6].Close();
            MemFiles[7].Close();
            MemFilesR[7].Close();
            MemFiles[8].Close();
            MemFilesR[8].Close();
            // The optional slots are closed only when Rdi is 0x01. The null checks cover the case
            // of Rdi 0x01 with R9 absent and R11 present, which leaves slot 9 null.
            if (Rdi == 0x01)
            {
                if (MemFiles[9] != null)
                {
                    MemFiles[9].Close();
                    MemFilesR[9].Close();
                }
                if (MemFiles[10] != null)
                {
                    MemFiles[10].Close();
                    MemFilesR[10].Close();
                }
            }
        }
    }
}
