using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;
using AddrCode.AddrMem;
using TelreTix.records;

namespace TelreTix
{
    /// <summary>
    /// Start and end of the coder: reads the configuration, opens the data and the output
    /// template, and closes them again.
    ///
    /// The national data folder (NATIONAL) holds the street tables IDX.0 - IDX.9 (iAZCFs, one
    /// per table number of the city-state entries), the street name file IDX.11 and street
    /// index IDX.16 (iAZCassFs[1] and [6]), the ABR records IDX.12 and their index IDX.13, the
    /// city-state table IDX.22, the alias table IDX.23,
    /// the suffix table IDX.24 (6-byte rows, the abbreviation at offset 2), the add-on table
    /// IDX.25 (20-byte rows, zp4data), the ZIP move list zipmove.dat, the reverse ZIP+4 tables
    /// IDX.20/IDX.21 and the ZIP+4 change tables IDX.27-29.
    /// </summary>
    public partial class AddrCode6 : iAddrCode6
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(AddrCode6));

        /// <summary>The result record of the last address coded, laid out as the template.</summary>
        private byte[] outRec = new byte[1];
        /// <summary>The Canadian validator loaded from the CANADADLL file, when there is one.</summary>
        private dynamic canada;
        private input_address iadr = new input_address();
        /// <summary>The first character of a JSON value (anything but blanks, quotes and separators).</summary>
        private static readonly Regex extractData_regex = new Regex("[^\\s:\",{}\\[\\]]");
        /// <summary>The DPV extra flag tables (file based) when EXTRA is set.</summary>
        private ExtraHashTableInterface extraHashTables;
        private bool elotOpened;

        /// <summary>
        /// Reads the INI file and opens the data it names. Returns 0 when the output template
        /// and the city-state table could be opened, otherwise the error number (ErrorValues).
        /// </summary>
        public int AZOpen(string configFile)
        {
            // Closing first lets a repeated AZOpen release the streams of the previous open
            // instead of overwriting their slots.
            AZClose();
            AddrCode.AccuReadConfig.AccuReadConfig.ReadConfigFile(configFile);
            string dataDir = AddrMem.m_sDataLocation;

            // output layout from the template header
            if (!File.Exists(AddrMem.m_SystemLocation))
                return SetError(2);
            AddrMem.outputFileNameGiven = 0;
            AddrMem.seperatorChar = 0;
            AddrCode.DataFile.DbaseWrite.Init_SingleAddr_outLocation();
            // The record length comes from the header that Init_SingleAddr_outLocation has just
            // read; Init_Rec re-sizes it if that length later differs.
            outRec = new byte[AddrCode.DataLayout.DataLayout.dbfHdr.dbfTotal];

            // national street tables
            for (int i = 0; i < AddrMem.iAZCFs.Length; i++)
            {
                string f = dataDir + "IDX." + i;
                // A missing table leaves its slot null, and opening goes on.
                if (!File.Exists(f)) continue;
                AddrMem.iAZCFs[i] = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.Read);
                AddrMem.iAZCFr[i] = new BinaryReader(AddrMem.iAZCFs[i]);
            }
            // Slot i maps to "IDX.1" + i, so slot 2 is IDX.12 and slot 6 is IDX.16; slot 0 is
            // never opened here and stays null.
            for (int i = 1; i < AddrMem.iAZCassFs.Length; i++)
            {
                string f = dataDir + "IDX.1" + i;
                if (!File.Exists(f)) continue;
                AddrMem.iAZCassFs[i] = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.Read);
                AddrMem.iAZCassFr[i] = new BinaryReader(AddrMem.iAZCassFs[i]);
            }
            // IDX.22 is required, but the street tables opened above stay open after this return
            // until the next AZOpen or AZClose.
            if (!File.Exists(dataDir + "IDX.22"))
                return SetError(3);
            AddrCode.AccuCityStateLkp.AccuCityStateLkp.Load(dataDir + "IDX.22");
            AddrCode.AccuAliasRecordLookup.AccuAliasRecordLookup.Load(dataDir + "IDX.23");
            // ReadAll yields an empty array for a missing file, so these tables are zero-length,
            // never null.
            AddrMem.sSuffixTable = ReadAll(dataDir + "IDX.24");
            AddrMem.zp4data = ReadAll(dataDir + "IDX.25");
            // ABR: the street name abbreviation records are IDX.12 (iAZCassFs[2]); IDX.13 holds the
            // first-character table (39 x 4 bytes) followed by the second/third-character table.
            byte[] abr = ReadAll(dataDir + "IDX.13");
            AddrMem.abr_firstByteNdx = new byte[39 * 4];
            // A file shorter than 156 bytes fills only its own length; the rest of the
            // first-character table stays zero.
            Array.Copy(abr, 0, AddrMem.abr_firstByteNdx, 0, Math.Min(abr.Length, AddrMem.abr_firstByteNdx.Length));
            // The length never goes below zero; a 200-byte IDX.13 gives a 44-byte
            // second/third-character table.
            AddrMem.abr_secondThirdByteNdx = new byte[Math.Max(0, abr.Length - AddrMem.abr_firstByteNdx.Length)];
            if (abr.Length > AddrMem.abr_firstByteNdx.Length)
                Array.Copy(abr, AddrMem.abr_firstByteNdx.Length, AddrMem.abr_secondThirdByteNdx, 0, AddrMem.abr_secondThirdByteNdx.Length);
            AddrCode.Matching.CytaLixMoveMatching.CytaLixMoveMatching.Load(dataDir + "zipmove.dat");
            AddrCode.DataDecom.DataDecom.Init();
            // The reverse lookup is loaded only when both of its files exist.
            if (File.Exists(dataDir + "IDX.20") && File.Exists(dataDir + "IDX.21"))
                AddrCode.Reverse9lkp.Reverse9lookup.LoadTable();
            AddrCode.CaltetoZ4Change.Open();

            // early warning, DPV, LACSLink, SuiteLink, eLOT
            AddrCode.Matching.AccuEarlyWarningSystem.AccuEarlyWarningSystem.Load(AddrMem.m_EWSLocation);
            AddrCode.AccuDPV.AccuDPV.Open(AddrMem.m_DPVLocation);
            if (AddrMem.m_LacsLocation.Length > 0 && File.Exists(AddrMem.m_LacsLocation + "llkhdr01.dat"))
            {
                ShaType sha = new ShaType();
                sha.readLacsLinkHeader();
                AddrMem.lacs_sha256 = sha.isLacsSha256();
                AddrCode.AccuLacsLink.AccuLacsMem();
                // the RDI files found beside the LACSLink tables are kept only under the RDI licence
                if (checkRDIlicense(AddrMem.m_LacsLocation, 1) < 0)
                {
                    for (int i = 9; i <= 10; i++) CloseSlot(AddrCode.AccuLacsLink.MemFiles, AddrCode.AccuLacsLink.MemFilesR, i);
                    AddrCode.AccuLacsLink.Rdi = 0x00;
                }
            }
            if (AddrMem.m_ExtraLocation.Length > 0)
                extraHashTables = new ExtraHashTables();
            // This is set on every open, to the new tables or to null when EXTRA is empty.
            AddrCode.BuildRecord.BuildRecord.ExtraFlags = extraHashTables;
            if (AddrMem.m_LotLocation.Length > 0 && File.Exists(AddrMem.m_LotLocation + "elot.dat") && File.Exists(AddrMem.m_LotLocation + "elot.idx"))
            {
                AddrCode.Matcher.Matcher.SetElotFileLocation(AddrMem.m_LotLocation + "elot.dat", AddrMem.m_LotLocation + "elot.idx");
                // AZClose checks this flag, so it closes the eLOT files only when they were set
                // here.
                elotOpened = true;
            }
            else
                AddrCode.Matcher.Matcher.m_RecordStack_2.Init();

            // Canadian validator
            if (AddrMem.canada_process_ok)
                canada = LoadCanada(AddrMem.canadaDLL_location, AddrMem.m_CanadaDataLocation);
            // Missing optional data (DPV, LACSLink, eLOT, Canada) does not change the result.
            return 0;
        }

        /// <summary>Closes every file AZOpen opened.</summary>
        public void AZClose()
        {
            // CloseSlot skips null slots, so this can run before anything was opened, as AZOpen
            // does.
            for (int i = 0; i < AddrMem.iAZCFs.Length; i++) CloseSlot(AddrMem.iAZCFs, AddrMem.iAZCFr, i);
            for (int i = 0; i < AddrMem.iAZCassFs.Length; i++) CloseSlot(AddrMem.iAZCassFs, AddrMem.iAZCassFr, i);
            for (int i = 0; i < AddrMem.iAZZ4ChangeFs.Length; i++) CloseSlot(AddrMem.iAZZ4ChangeFs, AddrMem.iAZZ4ChangeFr, i);
            for (int i = 0; i < 2; i++) CloseSlot(AddrCode.Reverse9lkp.Reverse9lookup.iFsRevlkS, AddrCode.Reverse9lkp.Reverse9lookup.iFsRevlkR, i);
            for (int i = 0; i < AddrCode.AccuLacsLink.MemFiles.Length; i++) CloseSlot(AddrCode.AccuLacsLink.MemFiles, AddrCode.AccuLacsLink.MemFilesR, i);
            for (int i = 0; i < AddrCode.AccuLacsLink.iFsClks.Length; i++) CloseSlot(AddrCode.AccuLacsLink.iFsClks, AddrCode.AccuLacsLink.iFsClksR, i);
            AddrCode.AccuLacsLink.Rdi = 0x00;
            AddrCode.AccuDPV.AccuDPV.Close();
            if (extraHashTables != null) extraHashTables.closeResources();
            extraHashTables = null;
            AddrCode.BuildRecord.BuildRecord.ExtraFlags = null;
            if (elotOpened) AddrCode.Matcher.Matcher.CloseElotFile();
            elotOpened = false;
            canada = null;
        }

        /// <summary>
        /// Makes the result record ready for the next address: sized to the template and blank.
        /// </summary>
        private void Init_Rec()
        {
            if (outRec == null || outRec.Length != AddrCode.DataLayout.DataLayout.dbfHdr.dbfTotal)
                outRec = new byte[AddrCode.DataLayout.DataLayout.dbfHdr.dbfTotal];
            // Every byte is set to SPACE, so fields that are never written come out blank.
            for (int i = 0; i < outRec.Length; i++) outRec[i] = AddrCode.DataLayout.DataLayout.SPACE;
        }

        private static int SetError(int n)
        {
            AddrCode.ErrorValues.ErrorValues.m_nError = n;
            AddrCode.ErrorValues.ErrorValues.SetErrorString(n);
            // The number is returned so callers can pass it straight back as their own result.
            return n;
        }

        private static byte[] ReadAll(string f)
        {
            return File.Exists(f) ? File.ReadAllBytes(f) : new byte[0];
        }

        private static void CloseSlot(FileStream[] fs, BinaryReader[] br, int i)
        {
            // The reader is closed before its stream. Closing a reader also closes the stream, and
            // the later Close is then a no-op.
            if (br[i] != null) br[i].Close();
            if (fs[i] != null) fs[i].Close();
            br[i] = null;
            fs[i] = null;
        }

        /// <summary>
        /// Loads the validator assembly and creates its first public type that has the methods
        /// this class calls (getActive, validateCanadianAddress), handing it the data folder.
        /// </summary>
        private static object LoadCanada(string dll, string dataDir)
        {
            try
            {
                Assembly a = Assembly.LoadFrom(dll);
                // Only the first exported type that has both methods is used.
                foreach (Type t in a.GetExportedTypes())
                {
                    if (t.GetMethod("getActive") == null || t.GetMethod("validateCanadianAddress") == null) continue;
                    ConstructorInfo c = t.GetConstructor(new[] { typeof(string) });
                    // The data folder is passed when there is a one-string constructor. Otherwise
                    // the type is created with no arguments, and if that fails it is caught below.
                    return c != null ? c.Invoke(new object[] { dataDir }) : Activator.CreateInstance(t);
                }
            }
            catch (Exception e)
            {
                // Any load or creation failure is logged at Debug level and gives null.
                log.Debug("LoadCanada() " + e.Message);
            }
            return null;
        }
    }
}
