using System;
using System.IO;
using AddrCode.DataLayout;
using TelreTix.records;

namespace AddrCode.AddrMem
{
    /// <summary>
    /// Process-wide state of the coder: the open data files, the locations read from the
    /// configuration and the record being coded.
    /// </summary>
    public static class AddrMem
    {
        /// <summary>
        /// A street record dropped by the matcher (same finance number and street name with a
        /// weak directional), so later candidates of the same street are passed over.
        /// </summary>
        public struct REMOVE_REC
        {
            public byte[] FinanceNumber;
            public byte[] str_name;
            public int nPostDirWeigh;
            public int nPreDirWeigh;

            /// <summary>
            /// The arrays are allocated on first use and only zeroed after that, so a reset record
            /// keeps its buffers. FinanceNumber is 6 bytes and str_name is 28.
            /// </summary>
            public void Reset()
            {
                if (FinanceNumber == null) FinanceNumber = new byte[6];
                if (str_name == null) str_name = new byte[28];
                Array.Clear(FinanceNumber, 0, FinanceNumber.Length);
                Array.Clear(str_name, 0, str_name.Length);
                nPostDirWeigh = 0;
                nPreDirWeigh = 0;
            }
        }

        // locations from the configuration file
        public static string m_sDataLocation = "";
        public static string m_LotLocation = "";
        public static string m_EWSLocation = "";
        public static string m_DPVLocation = "";
        public static string m_LacsLocation = "";
        public static string m_SuiteLocation = "";
        public static string m_ExtraLocation = "";
        public static string m_CanadaDataLocation = "";
        public static string m_SystemLocation = "";
        public static string m_WorkLocation = "";
        public static string m_Stage1FileLocation = "";
        public static string m_AddrDatPath = "";
        public static string m_outputFile = "";
        public static string canadaDLL_location = "";
        public static int m_Debug;
        public static int m_Stage1;
        public static int m_abbrValue;
        public static int m_mixedCaseValue;
        public static int m_R777Value;
        public static int m_z4ChangeValue;
        public static bool logging_enabled;
        public static bool lacs_sha256;
        public static bool canada_process_ok;

        // output
        public static int seperatorChar;
        public static int outputFileNameGiven;

        // the record being coded
        public static DataLayout.DataLayout.ACCU_INREC inData = NewInRec();
        public static DataLayout.DataLayout.AccuInputData inDataInfo;
        public static DataLayout.DataLayout.RecordData recData;
        public static AddressInputs addressInputs;
        /// <summary>
        /// Both tables are fixed at 100 entries, so any index used into them must stay below 100.
        /// </summary>
        public static DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] Get_ZipCode_Struct = NewZipStructs(100);
        public static REMOVE_REC[] Remove_Rec = NewRemoveRecs(100);
        public static int rmID;
        public static int recCnt;
        public static int iteration;
        public static int noMerging;
        public static int blocksearchCnt;
        public static byte[] zp4data = new byte[4];
        public static byte[] defUniqueZipcode = new byte[5];
        public static byte[] validUrbanPrefix = new byte[4];

        // national tables: iAZCFs[tblNum] are the street tables, iAZCassFs[] the CASS files
        public static FileStream[] iAZCFs = new FileStream[10];
        public static BinaryReader[] iAZCFr = new BinaryReader[10];
        public static FileStream[] iAZCassFs = new FileStream[10];
        public static BinaryReader[] iAZCassFr = new BinaryReader[10];
        public static FileStream[] iAZDebugFs = new FileStream[2];
        public static BinaryWriter[] iAZDebugFw = new BinaryWriter[2];
        public static FileStream[] iAZZ4ChangeFs = new FileStream[2];
        public static BinaryReader[] iAZZ4ChangeFr = new BinaryReader[2];

        // tables loaded at open
        /// <summary>ABR first-character table: 4 bytes (1-based index, offset) for each of 39 characters.</summary>
        public static byte[] abr_firstByteNdx = new byte[39 * 4];
        /// <summary>
        /// These start as empty arrays rather than null, so Length reads 0 until the tables are
        /// loaded.
        /// </summary>
        public static byte[] abr_secondThirdByteNdx = new byte[0];
        public static byte[] sSuffixTable = new byte[0];
        public static byte[] gd_bit_hdr = new byte[4];
        public static byte[] gp_bit_hdr = new byte[4];

        private static DataLayout.DataLayout.ACCU_INREC NewInRec()
        {
            DataLayout.DataLayout.ACCU_INREC r = new DataLayout.DataLayout.ACCU_INREC();
            r.Init();
            return r;
        }

        private static DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] NewZipStructs(int n)
        {
            DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] a = new DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[n];
            // The elements are structs, so init() must run on the array slot itself. Running it on
            // a foreach copy would leave the slot unset.
            for (int i = 0; i < n; i++) a[i].init();
            return a;
        }

        private static REMOVE_REC[] NewRemoveRecs(int n)
        {
            REMOVE_REC[] a = new REMOVE_REC[n];
            // Reset on the array slot for the same reason, so each entry gets its own buffers.
            for (int i = 0; i < n; i++) a[i].Reset();
            return a;
        }
    }
}
