/*
 * Reads four data-set header files and records, per header, whether it declares SHA-256, and
 * supplies SHA-1 and truncated SHA-256 digests. The constructor reads the RDI, SuiteLink, DPV and
 * LACSLink headers in that order, building each path from a directory held in AddrMem, and sets
 * one flag per header for the getters to return. A missing header file leaves its flag false,
 * while an empty or short first line makes the read, and so the constructor, throw. Both static
 * hash methods return 20-byte arrays.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using AddrCode.AddrMem;

namespace TelreTix
{
    /// <summary>
    /// Holds the four flags only; the static hash methods share no state with an instance.
    /// </summary>
    internal class ShaType
    {
        private static readonly log4net.ILog
       log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region Variables, Constructors, Getters, and Setters
        // all sha dat headers default to false, only changed if file exists and sha-256 is present in the header
        private bool rdi_sha256 = false;
        private bool dpv_sha256 = false;
        private bool suite_sha256 = false;
        private bool lacs_sha256 = false;

        public ShaType()
        {

            // Any exception from these reads propagates out of the constructor, so no instance is
            // created when a present header is malformed.
            readRdiHeader();
            readSuiteLinkHeader();
            readDpvLinkHeader();
            readLacsLinkHeader();
        }

        public bool isRdiSha256() { return rdi_sha256; }
        public bool isDpvSha256() { return dpv_sha256; }
        public bool isSuiteSha256() { return suite_sha256; }
        public bool isLacsSha256() { return lacs_sha256; }
        #endregion  // Variables, Constructors and Getters
        
        // read header file to determine if sha-256 is present
        public void readRdiHeader()
        {
            // Resetting first means a repeated call reports the file as it is now, not a stale
            // true.
            rdi_sha256 = false;
            StreamReader reader = null;
            string rdi_file = AddrMem.m_LacsLocation + "cdhdr01.dat";
            try
            {
                if (File.Exists(rdi_file))
                {
                    reader = new StreamReader(rdi_file);
                    // ReadLine returns null for an empty file, so the Substring below then throws
                    // and the catch block logs and rethrows.
                    string header = reader.ReadLine();

                    // Takes zero-based characters 72 through 78; a first line shorter than 79
                    // characters throws ArgumentOutOfRangeException.
                    header = header.Substring(72, 7);
                    // The comparison is ordinal and case-sensitive, so a lowercase "sha-256"
                    // leaves the flag false.
                    if ("SHA-256".Equals(header))
                    {
                        rdi_sha256 = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs only at debug level, then rethrows so the caller still sees the failure.
                log.Debug("readRdiHeader() " + ex.StackTrace + "\r\n");
                throw ex;
            }
            finally
            {
                // The finally block closes the file whether the read succeeded or threw.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }


        // read link header file to determine if sha-256 is present
        public void readSuiteLinkHeader()
        {
            suite_sha256 = false;
            StreamReader reader = null;
            string suite_file = AddrMem.m_SuiteLocation + "dvdhdr01.dat";

            try
            {
                if (File.Exists(suite_file))
                {
                    reader = new StreamReader(suite_file);
                    string header = reader.ReadLine();

                    // Uses the same fixed field position and value as the RDI header check.
                    header = header.Substring(72, 7);
                    if ("SHA-256".Equals(header))
                    {
                        suite_sha256 = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("readSuiteLinkHeader() " + ex.StackTrace + "\r\n");
                throw ex;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        // read link header file to determine if sha-256 is present
        public void readLacsLinkHeader()
        {
            lacs_sha256 = false;
            StreamReader reader = null;
            string lacs_file = AddrMem.m_LacsLocation + "llkhdr01.dat";

            try
            {
                if (File.Exists(lacs_file))
                {
                    reader = new StreamReader(lacs_file);
                    string header = reader.ReadLine();

                    // Uses the same 7-character field at offset 72 as the other headers.
                    header = header.Substring(72, 7);
                    if ("SHA-256".Equals(header))
                    {
                        lacs_sha256 = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("readLacsLinkHeader() " + ex.StackTrace + "\r\n");
                throw ex;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        // read link header file to determine if sha-256 is present
        public void readDpvLinkHeader()
        {
            dpv_sha256 = false;
            StreamReader reader = null;
            string dpv_file = AddrMem.m_DPVLocation + "dvdhdr01.dat";
            try
            {
                if (File.Exists(dpv_file))
                {
                    reader = new StreamReader(dpv_file);
                    string header = reader.ReadLine();

                    // Uses the same field position as the other headers; on a throw, dpv_sha256
                    // stays false.
                    header = header.Substring(72, 7);
                    if ("SHA-256".Equals(header))
                    {
                        dpv_sha256 = true;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("readDpvLinkHeader() " + ex.StackTrace + "\r\n");
                throw ex;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        // sha-160 bit conversion
        public static byte[] getSHA1(byte[] input)
        {
            SHA1 sha1 = null;
            try
            {
                // Each call creates its own hasher, so concurrent callers share no hash state.
                sha1 = SHA1.Create();
                // Yields a 20-byte digest; a null input throws and is logged and rethrown.
                byte[] hashOfInput = sha1.ComputeHash(input);
                return hashOfInput;
            }
            catch (Exception ex)
            {
                log.Debug("getSHA1() " + ex.Message);
                log.Debug("getSHA1() " + ex.StackTrace + "\r\n");
                throw ex;
            }
            finally
            {
                if (sha1 != null)
                {
                    // Clear releases the hasher's resources even when hashing threw.
                    sha1.Clear();
                    sha1 = null;
                }
            }
        }

        // sha-256 bit conversion, truncated to the first 20 bytes
        public static byte[] getSHA256(byte[] input)
        {
            SHA256 sha256 = null;
            try
            {
                sha256 = SHA256.Create();
                byte[] hashOfInput = sha256.ComputeHash(input);
                // SHA-256 produces 32 bytes; resizing to 20 keeps bytes 0 through 19 and drops the
                // last 12, giving the same length as the getSHA1 result.
                Array.Resize(ref hashOfInput, 20);
                return hashOfInput;
            }
            catch (Exception ex)
            {
                log.Debug("getSHA256() " + ex.Message);
                log.Debug("getSHA256() " + ex.StackTrace + "\r\n");
                throw ex;
            }
            finally
            {
                if (sha256 != null)
                {
                    // Clear releases the hasher after the truncated copy has been made.
                    sha256.Clear();
                    sha256 = null;
                }
            }
        }
    }
}
