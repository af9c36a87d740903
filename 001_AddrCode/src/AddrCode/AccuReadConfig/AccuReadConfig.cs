/*
 * Loads a sectioned configuration file and copies its CONFIG, SYSTEM and MISC values into static
 * AddrMem fields that the rest of the program reads. An absent key leaves its field as it was,
 * except DEBUG and STAGE1, which fall back to 0. Canada processing is enabled only when rcode.fsc
 * exists in CANADADATADIR and the file named by SYSTEM CANADADLL exists, and that flag is
 * recomputed on every call.
 */
using System;
using System.IO;
using System.Windows.Forms;

using AddrCode.AccuConfiguration;
using AddrCode.AddrMem;

namespace AddrCode.AccuReadConfig {
	public class AccuReadConfig {
		public static void ReadConfigFile(string cfgFile) {
			StreamReader sr = new StreamReader(cfgFile);
			Configuration configuration = new Configuration(sr);
			sr.Close();

			//Place GeoLink files here
			if (configuration.FindValue("CONFIG", "NATIONAL"))
				AddrMem.AddrMem.m_sDataLocation = configuration.GetValue("CONFIG", "NATIONAL");
			
			if (configuration.FindValue("CONFIG", "LOT"))
				AddrMem.AddrMem.m_LotLocation = configuration.GetValue("CONFIG", "LOT");

			if (configuration.FindValue("CONFIG", "EWS"))
				AddrMem.AddrMem.m_EWSLocation = configuration.GetValue("CONFIG", "EWS");

			if (configuration.FindValue("CONFIG", "DPV"))
				AddrMem.AddrMem.m_DPVLocation = configuration.GetValue("CONFIG", "DPV");

			if (configuration.FindValue("CONFIG", "LACSLINK"))
				AddrMem.AddrMem.m_LacsLocation = configuration.GetValue("CONFIG", "LACSLINK");
			
			if (configuration.FindValue("CONFIG", "SUITELINK"))
				AddrMem.AddrMem.m_SuiteLocation = configuration.GetValue("CONFIG", "SUITELINK");

			//GeoCode Logging
			if (configuration.FindValue("CONFIG", "LOGGINGENABLED")) {
				// Only the exact string 1 turns logging on; values such as true, yes or 01 turn it
				// off.
				if ("1".Equals(configuration.GetValue("CONFIG", "LOGGINGENABLED"))) {
					AddrMem.AddrMem.logging_enabled = true;
				}
				else {
					AddrMem.AddrMem.logging_enabled = false;
				}
			}

			//Place CASS files here
			if (configuration.FindValue("CONFIG", "EXTRA")) {
				AddrMem.AddrMem.m_ExtraLocation = configuration.GetValue("CONFIG", "EXTRA");
			}

			string canadaDLL_location = null;
			bool dataExists = false;
			bool dllExists = false;

			//Setup Canada Directory information and check Data for RCODE file
			if (configuration.FindValue("CONFIG", "CANADADATADIR")) {
				string tempDirectory = configuration.GetValue("CONFIG", "CANADADATADIR");
				AddrMem.AddrMem.m_CanadaDataLocation = tempDirectory;
				// Only the existence of rcode.fsc is checked. When CANADADATADIR is absent,
				// dataExists stays false, so Canada processing ends up disabled below.
				FileInfo testFile = new FileInfo(Path.Combine(tempDirectory, "rcode.fsc"));

				//Does the file exist?
				if (testFile.Exists) {
					dataExists = true;
				}

			}

			if (configuration.FindValue("SYSTEM", "OUTPUT")) {
				AddrMem.AddrMem.m_SystemLocation = configuration.GetValue("SYSTEM", "OUTPUT");
				// For an OUTPUT of C:\run\addr.out on Windows, m_AddrDatPath becomes C:\run\.
				FileInfo systemFile = new FileInfo(AddrMem.AddrMem.m_SystemLocation);
				// This takes the directory of the OUTPUT file and adds a trailing directory separator.
				AddrMem.AddrMem.m_AddrDatPath = systemFile.DirectoryName.ToString() + Path.DirectorySeparatorChar;
			}

			if (configuration.FindValue("MISC", "CASS_STAGE1"))
				AddrMem.AddrMem.m_Stage1FileLocation = configuration.GetValue("MISC", "CASS_STAGE1");
			// Int16.Parse throws on a non-numeric value or one outside -32768 to 32767. The load
			// then stops part way, and fields set before this line keep their new values.
			if (configuration.FindValue("MISC", "DEBUG"))
				AddrMem.AddrMem.m_Debug = Int16.Parse(configuration.GetValue("MISC", "DEBUG"));
			else
				AddrMem.AddrMem.m_Debug = 0;

			if (configuration.FindValue("MISC", "STAGE1"))
				AddrMem.AddrMem.m_Stage1 = Int16.Parse(configuration.GetValue("MISC", "STAGE1"));
			else
				AddrMem.AddrMem.m_Stage1 = 0;

			if (configuration.FindValue("SYSTEM", "CANADADLL")) {
				canadaDLL_location = configuration.GetValue("SYSTEM", "CANADADLL");
				AddrMem.AddrMem.canadaDLL_location = canadaDLL_location;

				//Check to make sure DLL Exists
				FileInfo testFile = new FileInfo(canadaDLL_location);

				//This is all there is to check for canada validity
				if (testFile.Exists) {
					dllExists = true;
				}
			}

			// A present data directory with a missing DLL leaves canada_process_ok false, even if
			// an earlier load had set it true.
			if (dataExists && dllExists) {
				AddrMem.AddrMem.canada_process_ok = true;
			}
			else {
				AddrMem.AddrMem.canada_process_ok = false;
			}
		}
	}
}
