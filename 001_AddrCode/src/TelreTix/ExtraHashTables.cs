/*
 * Answers per-address yes/no flags and one-byte codes by probing binary lookup files found under
 * AddrMem.m_ExtraLocation, keyed by the hash bytes in ACCU_ADDR_REC.sha_of_emdp. The constructor
 * opens the four flag files once and keeps their streams; if any is missing, it closes what was
 * opened and the object stays inactive. Flag queries go through testFlagForFile, which checks the
 * file name, then Clks10C0_modified, which makes nine bit probes and reports true only if all are
 * set. Code queries go through testBitsForFile and dphs40c1, which open the file for that call
 * only and read one byte at a hash-derived offset.
 */
using log4net;
using System;
using System.IO;
using System.Reflection;
using TelreTix.records;
using AddrCode.AccuDPV;
using AddrCode.ACommon;
using AddrCode.AddrMem;
using AddrCode.CAccuTools;
using ACCU_ADDR_REC = AddrCode.DataLayout.DataLayout.ACCU_ADDR_REC;

namespace TelreTix {
  public class ExtraHashTables : ExtraHashTableInterface {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// These are the file names appended to AddrMem.m_ExtraLocation; the first four are held open
    /// for the object's lifetime, and the last two are opened on each lookup.
    /// </summary>
    private const string DPH_HSN = "dph.hsn";

    private const string DPH_HSY = "dph.hsy";

    private const string DPH_HSU = "dph.hsu";

    private const string DPH_HST = "dph.hst";

    private const string DPH_HSR = "dph.hsr";

    private const string DPH_HSZ = "dph.hsz";

    /// <summary>
    /// Set only by the constructor and setActiveFalse; the lookup methods never read it, so callers
    /// check isActive first.
    /// </summary>
    private bool active = false;

    /// <summary>
    /// Handles for the four flag files, opened by initExtraHashTables and kept until
    /// closeResources; each reader wraps the stream declared just before it.
    /// </summary>
    private FileStream dph_hsn_stream;

    private BinaryReader dph_hsn_bReader;

    private FileStream dph_hsy_stream;

    private BinaryReader dph_hsy_bReader;

    private FileStream dph_hsu_stream;

    private BinaryReader dph_hsu_bReader;

    private FileStream dph_hst_stream;

    private BinaryReader dph_hst_bReader;

    /// <summary>
    /// A failed load can leave earlier files open, so they are closed here and the object reports
    /// inactive.
    /// </summary>
    public ExtraHashTables() {
      active = initExtraHashTables();
      if (!active)
        closeResources();
    }

    /// <summary>
    /// Each flag accessor passes the record's hash to testFlagForFile with its file name; an
    /// unknown or unreadable file gives false, not an exception.
    /// </summary>
    public bool doorNotAccessibleFlag(ref ACCU_ADDR_REC rec) {
      return testFlagForFile(ref rec, "dph.hsn");
    }

    public bool nonDeliveryDaysFlag(ref ACCU_ADDR_REC rec) {
      return testFlagForFile(ref rec, "dph.hsy");
    }

    public bool nonSecureLocationFlag(ref ACCU_ADDR_REC rec) {
      return testFlagForFile(ref rec, "dph.hsu");
    }

    public bool poBoxThrowBackFlag(ref ACCU_ADDR_REC rec) {
      return testFlagForFile(ref rec, "dph.hst");
    }

    /// <summary>
    /// The two code accessors return the byte found by dphs40c1, or 0 when the request is rejected
    /// or fails.
    /// </summary>
    public byte noStatsReasonCode(ref ACCU_ADDR_REC rec) {
      return testBitsForFile(ref rec, "dph.hsr");
    }

    public byte nonDeliveryDays(ref ACCU_ADDR_REC rec) {
      return testBitsForFile(ref rec, "dph.hsz");
    }

    private bool initExtraHashTables() {
      string str = "";
      bool opened = false;
      bool flag;
      try {
        // Paths are built by plain concatenation, so m_ExtraLocation must already end with a
        // directory separator.
        if (AddrMem.m_ExtraLocation == null || AddrMem.m_ExtraLocation.Trim().Length == 0) {
          log.Warn((object)"ExtraHashTables_initExtraHashTables()  AddrCode.AddrMem.AddrMem.m_ExtraLocation is null or blank ");
          flag = false;
          return flag;
        }
        // Files open in the order hsn, hsu, hsy, hst; the first missing one returns false with the
        // earlier ones still open, and the constructor then closes them.
        str = AddrMem.m_ExtraLocation + "dph.hsn";
        if (!File.Exists(str)) {
          log.Warn((object)("ExtraHashTables_initExtraHashTables()  File Does Not Exist => " + str));
          return false;
        }
        dph_hsn_stream = new FileStream(str, FileMode.Open, FileAccess.Read, FileShare.Read);
        dph_hsn_bReader = new BinaryReader(dph_hsn_stream);
        opened = true;
        str = AddrMem.m_ExtraLocation + "dph.hsu";
        if (!File.Exists(str)) {
          log.Warn((object)("ExtraHashTables_initExtraHashTables()  File Does Not Exist => " + str));
          flag = false;
          return flag;
        }
        dph_hsu_stream = new FileStream(str, FileMode.Open, FileAccess.Read, FileShare.Read);
        dph_hsu_bReader = new BinaryReader(dph_hsu_stream);
        opened = true;
        str = AddrMem.m_ExtraLocation + "dph.hsy";
        if (!File.Exists(str)) {
          log.Warn((object)("ExtraHashTables_initExtraHashTables()  File Does Not Exist => " + str));
          flag = false;
          return flag;
        }
        dph_hsy_stream = new FileStream(str, FileMode.Open, FileAccess.Read, FileShare.Read);
        dph_hsy_bReader = new BinaryReader(dph_hsy_stream);
        opened = true;
        str = AddrMem.m_ExtraLocation + "dph.hst";
        if (!File.Exists(str)) {
          log.Warn((object)("ExtraHashTables_initExtraHashTables()  File Does Not Exist => " + str));
          flag = false;
          return flag;
        }
        dph_hst_stream = new FileStream(str, FileMode.Open, FileAccess.Read, FileShare.Read);
        dph_hst_bReader = new BinaryReader(dph_hst_stream);
        opened = true;
      }
      catch (Exception ex) {
        log.Error((object)("ExtraHashTables_initExtraHashTables() => " + ex.Message));
        flag = false;
        return flag;
      }
      // Reached only after all four files opened, so opened is true here.
      return opened;
    }

    private bool testFlagForFile(ref ACCU_ADDR_REC rec, string file_type) {
      bool flag = false;
      if (file_type == null || file_type.Trim().Length == 0)
        return false;
      // Only the four held-open files are accepted; dph.hsr and dph.hsz go through testBitsForFile
      // instead.
      if (!file_type.Equals("dph.hsn") && !file_type.Equals("dph.hsy") && !file_type.Equals("dph.hsu") && !file_type.Equals("dph.hst")) {
        log.Debug((object)("ExtraHashTables.testFlagForFile() file_type => " + file_type + " inputs == " + CAccuTools.getInputs()));
        log.Debug((object)"Allowed filetypes => [dph.hsn, dph.hsy, dph.hsu, dph.hst]");
        return false;
      }
      flag = Clks10C0_modified(rec.sha_of_emdp, file_type);
      return flag;
    }

    private byte testBitsForFile(ref ACCU_ADDR_REC rec, string file_type) {
      byte b = 0;
      if (file_type == null || file_type.Trim().Length == 0)
        return 0;
      if (!file_type.Equals("dph.hsr") && !file_type.Equals("dph.hsz")) {
        log.Debug((object)("ExtraHashTables.testBitsForFile() file_type => " + file_type + " inputs == " + CAccuTools.getInputs()));
        log.Debug((object)"Allowed filetypes => [dph.hsr, dph.hsz]");
        return 0;
      }
      // For dph.hsr the lookup runs only when the record's DPVhsx is 'Y'; dph.hsz has no such
      // gate.
      if (file_type.Equals("dph.hsr") && !rec.DPVhsx.Equals('Y')) {
        log.Debug((object)("ExtraHashTables.testBitsForFile() DPVhsx => " + rec.DPVhsx + " inputs == " + CAccuTools.getInputs()));
        log.Debug((object)"rec.DPVhsx must == 'Y'");
        return 0;
      }
      b = dphs40c1(rec.sha_of_emdp, file_type);
      return b;
    }

    private bool Clks10C0_modified(byte[] inData, string file_type) {
      byte[] array1 = new byte[1];
      byte[] array2 = new byte[4];
      byte[] array3 = new byte[1];
      byte[] array4 = new byte[4];
      long num1 = 0L;
      FileStream currentStream;
      BinaryReader currentReader;
      try {
        if (file_type.Equals("dph.hsu")) {
          currentStream = dph_hsu_stream;
          currentReader = dph_hsu_bReader;
          // num1 - 1 is later ANDed with the hash value, which keeps every offset below the file
          // length; this equals a modulo only when the length is a power of two.
          num1 = currentStream.Length;
        } else if (file_type.Equals("dph.hsy")) {
          currentStream = dph_hsy_stream;
          currentReader = dph_hsy_bReader;
          num1 = currentStream.Length;
        } else if (file_type.Equals("dph.hsn")) {
          currentStream = dph_hsn_stream;
          currentReader = dph_hsn_bReader;
          num1 = currentStream.Length;
        } else {
          if (!file_type.Equals("dph.hst"))
            return false;
          currentStream = dph_hst_stream;
          currentReader = dph_hst_bReader;
          num1 = currentStream.Length;
        }
        ulong[] numArray = new ulong[1];
        bool flag = false;
        int index1 = 0;
        // Nine probes use overlapping 4-byte windows at offsets 0, 2, ..., 16, so inData needs at
        // least 20 bytes; from each window one helper gives num5, the bit tested, and the other
        // gives the bytes that pick the offset.
        for (int index2 = 0; index2 < 9; ++index2, index1 += 2) {
          Array.Copy((Array) inData, index1, (Array) array2, 0, 4);
          AccuDPV.ShaHashTable3Bites(ref array3, array2);
          AccuDPV.ShaHashTable29Bites(ref array4, array2);
          int num5 = (int) array3[0];
          byte[] bytes1 = BitConverter.GetBytes(numArray[0]);
          // The 4 offset bytes fill the low half of a 64-bit value with the high half zeroed;
          // byteReverse then swaps their order, e.g. bytes 01 02 03 04, read as 0x04030201 on a
          // little-endian machine, become 0x01020304.
          Array.Copy((Array) array4, 0, (Array) bytes1, 0, 4);
          bytes1[4] = (byte) 0;
          bytes1[5] = (byte) 0;
          bytes1[6] = (byte) 0;
          bytes1[7] = (byte) 0;
          numArray[0] = BitConverter.ToUInt64(bytes1, 0);
          byteReverse(numArray, 1);
          byte[] bytes2 = BitConverter.GetBytes(numArray[0]);
          long num7 = BitConverter.ToInt64(bytes2, 0);
          // E.g. a file of 0x100000 bytes gives the mask 0xFFFFF, so 0x01020304 probes offset
          // 0x020304.
          long num8 = num1 - 1L & num7;
          currentStream.Seek(0L, SeekOrigin.Begin);
          currentStream.Seek(num8, SeekOrigin.Begin);
          currentReader.Read(array1, 0, 1);
          // All nine bits must be set for true; the first clear bit returns false at once, and a
          // null stream or read error also ends in false through the catch.
          if (CytaLixCommon.BitIsOn(array1, num5))
            flag = true;
          else
            return false;
        }
        return flag;
      } catch (Exception ex) {
        log.Debug((object)("ExtraHashTables.Clks10C0_modified() " + ex.Message + " " + CAccuTools.getInputs()));
        log.Debug((object)("ExtraHashTables.Clks10C0_modified() " + ex.StackTrace + "\r\n"));
        return false;
      }
    }

    /// <summary>
    /// Only the low 4 bytes of each of the first nLongs entries are swapped (0 with 3, 1 with 2);
    /// ToUInt32 drops the high 4 bytes, so every result fits in 32 bits.
    /// </summary>
    private static void byteReverse(ulong[] L, int nLongs) {
      byte[] numArray = new byte[1];
      for (int index1 = 0; --nLongs >= 0; ++index1) {
        byte[] bytes1 = BitConverter.GetBytes(L[index1]);
        numArray[0] = bytes1[0];
        bytes1[0] = bytes1[3];
        bytes1[3] = numArray[0];
        numArray[0] = bytes1[1];
        bytes1[1] = bytes1[2];
        bytes1[2] = numArray[0];
        L[index1] = BitConverter.ToUInt32(bytes1, 0);
      }
    }

    /// <summary>
    /// Afterwards the flag streams are null, so flag queries reach the catch in Clks10C0_modified
    /// and return false.
    /// </summary>
    public void setActiveFalse() {
      active = false;
      closeResources();
    }

    public bool isActive() {
      return active;
    }

    /// <summary>
    /// Each handle is nulled after closing, so a repeat call does nothing further.
    /// </summary>
    public void closeResources() {
      if (dph_hsn_stream != null) {
        dph_hsn_stream.Close();
        dph_hsn_stream = (FileStream) null;
      }
      if (dph_hsn_bReader != null) {
        dph_hsn_bReader.Close();
        dph_hsn_bReader = (BinaryReader) null;
      }
      if (dph_hsy_stream != null) {
        dph_hsy_stream.Close();
        dph_hsy_stream = (FileStream) null;
      }
      if (dph_hsy_bReader != null) {
        dph_hsy_bReader.Close();
        dph_hsy_bReader = (BinaryReader) null;
      }
      if (dph_hsu_stream != null) {
        dph_hsu_stream.Close();
        dph_hsu_stream = (FileStream) null;
      }
      if (dph_hsu_bReader != null) {
        dph_hsu_bReader.Close();
        dph_hsu_bReader = (BinaryReader) null;
      }
      if (dph_hst_stream != null) {
        dph_hst_stream.Close();
        dph_hst_stream = (FileStream) null;
      }
      if (dph_hst_bReader == null)
        return;
      dph_hst_bReader.Close();
      dph_hst_bReader = (BinaryReader) null;
    }

    /// <summary>
    /// Unlike the flag files, the code file is opened and then closed within each call, in the
    /// finally block.
    /// </summary>
    private byte dphs40c1(byte[] sha_in, string file_type) {
      byte num = 0;
      int num1 = 255;
      string path = "";
      FileStream stream = null;
      BinaryReader reader = null;
      try {
        if (file_type.Equals("dph.hsr")) {
          path = AddrMem.m_ExtraLocation + "dph.hsr";
          stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
          reader = new BinaryReader(stream);
        } else if (file_type.Equals("dph.hsz")) {
          path = AddrMem.m_ExtraLocation + "dph.hsz";
          stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
          reader = new BinaryReader(stream);
        }
        // While the byte read is 255, each pass moves the hash window one byte to the right and
        // probes again; the first other value is returned.
        for (int index = 0; num1 == (int) byte.MaxValue; ++index) {
          // dph.hsz takes a 24-bit big-endian offset from three bytes; dph.hsr takes 32 bits from
          // four bytes and divides by 8. E.g. bytes 00 01 02 give offset 258 for dph.hsz, and 00
          // 00 01 00 give 256 / 8 = 32 for dph.hsr.
          long nb = !file_type.Equals("dph.hsr") ? (long) (uint) ((int) sha_in[index] << 16) + (long) (uint) ((int) sha_in[index + 1] << 8) + (long) sha_in[index + 2] : (long) (uint) ((int) sha_in[index] << 24) + (long) (uint) ((int) sha_in[index + 1] << 16) + (long) (uint) ((int) sha_in[index + 2] << 8) + (long) sha_in[index + 3];
          if (file_type.Equals("dph.hsr"))
            nb /= 8L;
          stream.Seek(nb, SeekOrigin.Begin);
          num = reader.ReadByte();
          num1 = (int) num;
        }
        return num;
      } catch (Exception ex) {
        // On any error, such as a missing file or a read past the end, this logs and returns the
        // last byte read, or 0 if none was read.
        log.Error((object)("ExtraHashTables_dphs40c1() " + ex.Message));
        log.Error((object)("ExtraHashTables_dphs40c1() " + ex.Message + " " + CAccuTools.getInputs()));
        log.Debug((object)("ExtraHashTables_dphs40c1() " + ex.StackTrace + "\r\n"));
      } finally {
        if (stream != null) {
          stream.Close();
          stream = (FileStream) null;
        }
        if (reader != null) {
          reader.Close();
          reader = (BinaryReader) null;
        }
      }
      return num;
    }
  }
}
