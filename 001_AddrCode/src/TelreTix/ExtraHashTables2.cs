/*
 * Answers per-address yes/no flags and one-byte codes by looking up a record's `sha_of_emdp` bytes
 * in five data files under `AddrMem.m_ExtraLocation`. The constructor preloads the three flag
 * files (`dph.hsn`, `dph.hsu`, `dph.hsy`) into memory streams and sets `active`. Each flag query
 * goes through `testFlagForFile` to `Clks10C0_modified`, which tests nine bits picked from the
 * key. The two code queries go through `testBitsForFile` to `dphs40c1`, which opens `dph.hsr` or
 * `dph.hsz` from disk on every call. `closeResources` releases the preloaded streams; flag queries
 * made after it return false through the caught exception.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using AddrCode.AccuDPV;
using AddrCode.ACommon;
using AddrCode.CAccuTools;
using AddrCode.DataLayout;
using AddrCode.AddrMem;
using TelreTix.records;

namespace TelreTix
{
	public class ExtraHashTables2 : ExtraHashTableInterface
	{
		/// <summary>
		/// Used for logging my errors and debug information
		/// 
		/// </summary>
		private static readonly ILog log;

		private const string DPH_HSN = "dph.hsn";

		private const string DPH_HSY = "dph.hsy";

		private const string DPH_HSU = "dph.hsu";

		private const string DPH_HSR = "dph.hsr";

		private const string DPH_HSZ = "dph.hsz";

		private MemoryStream dph_hsn_memStream;

		private MemoryStream dph_hsy_memStream;

		private MemoryStream dph_hsu_memStream;

		/// <summary>
		/// Holds the result of `initExtraHashTables2`; it is true only when all three flag files
		/// were found and loaded without an exception.
		/// </summary>
		public bool active = false;


		private FileStream dph_hsn_stream = null;
		private FileStream dph_hsy_stream = null;
		private FileStream dph_hsu_stream = null;

		static ExtraHashTables2()
		{
			log = null;
			log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		}

		public ExtraHashTables2()
		{
			// A missing file does not throw here; it leaves `active` false, so callers should
			// check `isActive()` before querying.
			active = this.initExtraHashTables2();
		}

		public bool doorNotAccessibleFlag(ref DataLayout.ACCU_ADDR_REC rec)
		{
			bool testForFlagOn = this.testFlagForFile(ref rec, ExtraHashTables2.DPH_HSN);
			return testForFlagOn;
		}

		public bool nonDeliveryDaysFlag(ref DataLayout.ACCU_ADDR_REC rec)
		{
			bool testForFlagOn = this.testFlagForFile(ref rec, ExtraHashTables2.DPH_HSY);
			return testForFlagOn;
		}

		public bool nonSecureLocationFlag(ref DataLayout.ACCU_ADDR_REC rec)
		{
			bool testForFlagOn = this.testFlagForFile(ref rec, ExtraHashTables2.DPH_HSU);
			return testForFlagOn;
		}

		/// <summary>
		/// Always returns false and writes an Info log line on every call.
		/// </summary>
		public bool poBoxThrowBackFlag(ref DataLayout.ACCU_ADDR_REC rec)
		{
			ExtraHashTables2.log.Info("ExtraHashTables2 =>  PO BOX Throw Back is not implemented ");
			return false;
		}

		public byte noStatsReasonCode(ref DataLayout.ACCU_ADDR_REC rec)
		{
            byte b = this.testBitsForFile(ref rec, ExtraHashTables2.DPH_HSR);
			return b;
		}

		public byte nonDeliveryDays(ref DataLayout.ACCU_ADDR_REC rec)
		{
			byte b = this.testBitsForFile(ref rec, ExtraHashTables2.DPH_HSZ);
            return b;
		}

		/// <summary>
		/// Loads files in the order `hsn`, `hsu`, `hsy`, and each is read fully into its own
		/// `MemoryStream`. If a later file is missing, the earlier ones stay loaded but the method
		/// returns false.
		/// </summary>
		private bool initExtraHashTables2()
		{
			string path = "";
			bool active = false;
			bool result;
			try
			{
				// `m_ExtraLocation` is joined directly to the file name, so it must already end
				// with a path separator.
				if (AddrMem.m_ExtraLocation == null || AddrMem.m_ExtraLocation.Trim().Length == 0)
				{
					ExtraHashTables2.log.Info("ExtraHashTables2_initExtraHashTables2()  AddrCode.AddrMem.AddrMem.m_ExtraLocation is null or blank ");
					result = false;
				}
				else
				{
					
                    path = AddrMem.m_ExtraLocation + ExtraHashTables2.DPH_HSN;
					if (!File.Exists(path))
					{
						ExtraHashTables2.log.Info("ExtraHashTables2_initExtraHashTables2()  File Does Not Exist => " + path);
						result = false;
					}
					else
					{
						this.dph_hsn_stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
						active = true;
						this.dph_hsn_memStream = new MemoryStream();
						this.dph_hsn_memStream.SetLength(this.dph_hsn_stream.Length);
						// The memory stream's buffer is sized to the file length first, so the
						// file bytes can be read straight into `GetBuffer()`.
						this.dph_hsn_stream.Read(this.dph_hsn_memStream.GetBuffer(), 0, (int)this.dph_hsn_stream.Length);
						
                        path = AddrMem.m_ExtraLocation + ExtraHashTables2.DPH_HSU;
						if (!File.Exists(path))
						{
							ExtraHashTables2.log.Info("ExtraHashTables2_initExtraHashTables2()  File Does Not Exist => " + path);
							result = false;
							return result;
						}

						this.dph_hsu_stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
						active = true;
						this.dph_hsu_memStream = new MemoryStream();
						this.dph_hsu_memStream.SetLength(this.dph_hsu_stream.Length);
						this.dph_hsu_stream.Read(this.dph_hsu_memStream.GetBuffer(), 0, (int)this.dph_hsu_stream.Length);
						
                        path = AddrMem.m_ExtraLocation + ExtraHashTables2.DPH_HSY;
						if (!File.Exists(path))
						{

							ExtraHashTables2.log.Info("ExtraHashTables2_initExtraHashTables2()  File Does Not Exist => " + path);
							result = false;
							return result;
						}

						this.dph_hsy_stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
						active = true;
						this.dph_hsy_memStream = new MemoryStream();
						this.dph_hsy_memStream.SetLength(this.dph_hsy_stream.Length);
						this.dph_hsy_stream.Read(this.dph_hsy_memStream.GetBuffer(), 0, (int)this.dph_hsy_stream.Length);
						
                        result = active;
					}
				}
			}
			catch (Exception ex)
			{
				ExtraHashTables2.log.Error("ExtraHashTables2_initExtraHashTables2() => " + ex.Message);
                return false;
			}
			finally
			{
				// Runs on every exit, including the early returns and the catch. Only the file
				// handles are released; the memory copies stay loaded for lookups.
				if (this.dph_hsn_stream != null)
				{
					this.dph_hsn_stream.Close();
					this.dph_hsn_stream = null;
				}
				
                if (this.dph_hsy_stream != null)
				{
					this.dph_hsy_stream.Close();
					this.dph_hsy_stream = null;
				}
				
                if (this.dph_hsu_stream != null)
				{
					this.dph_hsu_stream.Close();
					this.dph_hsu_stream = null;
				}
			}
			return result;
		}

		private bool testFlagForFile(ref DataLayout.ACCU_ADDR_REC rec, string file_type)
		{
			bool testIsOn = false;
			bool testForFlagOn;
			if (file_type == null || file_type.Trim().Length == 0)
			{
				testForFlagOn = false;
			}
			else
			{
				// Only the three preloaded flag files are accepted; any other name is logged at
				// Debug level and read as "flag off".
				if (!file_type.Equals(ExtraHashTables2.DPH_HSN) && !file_type.Equals(ExtraHashTables2.DPH_HSY) && !file_type.Equals(ExtraHashTables2.DPH_HSU))
				{
					ExtraHashTables2.log.Debug("ExtraHashTables22.testFlagForFile() file_type => " + file_type + " inputs == " + CAccuTools.getInputs());
					ExtraHashTables2.log.Debug("Allowed filetypes => [dph.hsn, dph.hsy, dph.hsu]");
					testForFlagOn = false;
				}
				else
				{
					testIsOn = this.Clks10C0_modified(rec.sha_of_emdp, file_type);
					testForFlagOn = testIsOn;
				}
			}
			return testForFlagOn;
		}

		private byte testBitsForFile(ref DataLayout.ACCU_ADDR_REC rec, string file_type)
		{
			byte bits = 0;
			byte testResult;
			if (file_type == null || file_type.Trim().Length == 0)
			{
				testResult = 0;
			}
			else
			{
				// `hsr` and `hsz` are not preloaded; their lookups open the file for each call in
				// `dphs40c1`.
				if (!file_type.Equals(ExtraHashTables2.DPH_HSR) && !file_type.Equals(ExtraHashTables2.DPH_HSZ))
				{
					ExtraHashTables2.log.Debug("ExtraHashTables2.testBitsForFile() file_type => " + file_type + " inputs == " + CAccuTools.getInputs());
					ExtraHashTables2.log.Debug("Allowed filetypes => [dph.hsr, dph.hsz]");
					testResult = 0;
				}
				else
				{
					// A `noStatsReasonCode` lookup runs only when `rec.DPVhsx` is 'Y', and
					// otherwise returns 0. `nonDeliveryDays` has no such gate.
					if (file_type.Equals(ExtraHashTables2.DPH_HSR) && !rec.DPVhsx.Equals('Y'))
					{
						ExtraHashTables2.log.Debug("ExtraHashTables2.testBitsForFile() DPVhsx => " + rec.DPVhsx + " inputs == " + CAccuTools.getInputs());
						ExtraHashTables2.log.Debug("rec.DPVhsx must == 'Y'");
						testResult = 0;
					}
					else
					{
						bits = this.dphs40c1(rec.sha_of_emdp, file_type);
						testResult = bits;
					}
				}
			}
			return testResult;
		}
		
        /// <summary>
        /// Makes nine probes into the selected memory stream and returns true only if every probed
        /// bit is on. It stops with false at the first bit that is off, and also returns false on
        /// any exception, such as a null stream after `closeResources`.
        /// </summary>
        private bool Clks10C0_modified(byte[] inData, string file_type)
        {
            byte[] one = new byte[1];
            byte[] Long = new byte[4];
            byte[] Three = new byte[1];
            byte[] TwentyNine = new byte[4];
            int Value;
            long lDPVLength = 0;
            bool lValue = false;
            bool lDPHValue = false;
            bool lDPYValue = false;
            try
            {
                if (file_type.Equals(DPH_HSU))
                {
                    lDPVLength = dph_hsu_memStream.Length;
                    lValue = true;
                }
                else if (file_type.Equals(DPH_HSY))
                {
                    lDPVLength = dph_hsy_memStream.Length;
                    lDPYValue = true;
                }
                else if (file_type.Equals(DPH_HSN))
                {
                    lDPVLength = dph_hsn_memStream.Length;
                    lDPHValue = true;
                }
                else
                    return false;
                ulong[] SHA_INT = new ulong[1];
                byte[] bytes = new byte[8];
                long num;
                long thisBit;
                bool outValue = false;
                int SeekValue = 0;
                // Probe i takes the 4 key bytes starting at offset 2*i, so the nine windows
                // overlap and read key bytes 0 through 19.
                for (int i = 0, j = 0; i < 9; i++, j += 2)
                {
                    Buffer.BlockCopy(inData, j, Long, 0, 4);
                    // `Three` and `TwentyNine` are both derived from the same 4-byte window;
                    // `Three[0]` gives the bit number and `TwentyNine` gives the byte offset.
                    AccuDPV.ShaHashTable3Bites(ref Three, Long);
                    AccuDPV.ShaHashTable29Bites(ref TwentyNine, Long);
                    SeekValue = (Long[0] << 24) + (Long[1] << 16) + (Long[2] << 8) + (Long[3]);
                    SeekValue &= (int)lDPVLength - 1;

                    Value = Three[0];
                    // Zero-extends the 4 bytes to 8 so they can be read as a `ulong` and passed to
                    // `byteReverse`.
                    Buffer.BlockCopy(TwentyNine, 0, bytes, 0, 4);
                    bytes[4] = (byte)0;
                    bytes[5] = (byte)0;
                    bytes[6] = (byte)0;
                    bytes[7] = (byte)0;
                    num = BitConverter.ToInt64(bytes, 0);
                    SHA_INT[0] = BitConverter.ToUInt64(bytes, 0);
                    ExtraHashTables2.byteReverse(SHA_INT, 1);
                    bytes = BitConverter.GetBytes(SHA_INT[0]);
                    thisBit = BitConverter.ToInt64(bytes, 0);

                    if(SeekValue != thisBit)
                        SeekValue = 1;

                    // Masking with length-1 keeps the offset inside the stream only when the
                    // length is a power of two. Example: with length 1024 and `thisBit`
                    // 0x78563412, the offset is 0x78563412 & 0x3FF = 0x012 = 18.
                    long lj = lDPVLength - 1 & thisBit;
                    if (lDPHValue)
                    {
                        dph_hsn_memStream.Seek(0, SeekOrigin.Begin);
                        dph_hsn_memStream.Seek(lj, SeekOrigin.Begin);
                        dph_hsn_memStream.Read(one, 0, 1);
                    }
                    else if (lDPYValue)
                    {
                        dph_hsy_memStream.Seek(0, SeekOrigin.Begin);
                        dph_hsy_memStream.Seek(lj, SeekOrigin.Begin);
                        dph_hsy_memStream.Read(one, 0, 1);
                    }
                    else if (lValue)
                    {
                        dph_hsu_memStream.Seek(0, SeekOrigin.Begin);
                        dph_hsu_memStream.Seek(lj, SeekOrigin.Begin);
                        dph_hsu_memStream.Read(one, 0, 1);
                    }

                    if (CytaLixCommon.BitIsOn(one, Value))
                    {
                        outValue = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return outValue;
            }
            catch(Exception ex)
            {
                log.Debug("ExtraHashTables2.Clks10C0() " + ex.Message + " " + CAccuTools.getInputs());
                log.Debug("ExtraHashTables2.Clks10C0() " + ex.StackTrace + "\r\n");
                string x = ex.Message;

                return false;
            }
        }

		/// <summary>
		/// Reverses the low four bytes of each of the first `nLongs` entries and drops the high
		/// four. Example: 0x12345678 becomes the bytes [78 56 34 12], which are swapped to [12 34
		/// 56 78] and read back as 0x78563412.
		/// </summary>
		public static void byteReverse(ulong[] L, int nLongs)
		{
			byte[] temp = new byte[1];
			byte[] bytes = new byte[4];
			ulong num;
			int i = 0;
			while (true)
			{
				// Decrements before testing, so the loop runs exactly `nLongs` times, and not at
				// all for zero or a negative count.
				int num2 = nLongs - 1;
				nLongs = num2;
				if (num2 < 0)
				{
					break;
				}
				num = L[i];
				bytes = BitConverter.GetBytes(num);
				temp[0] = bytes[0];
				bytes[0] = bytes[3];
				bytes[3] = temp[0];
				temp[0] = bytes[1];
				bytes[1] = bytes[2];
				bytes[2] = temp[0];
				L[i] = BitConverter.ToUInt32(bytes, 0);
				i++;
			}
		}

		/// <summary>
		/// After this call, flag queries return false through the caught exception, and
		/// `isActive()` reports false.
		/// </summary>
		public void setActiveFalse()
		{
			this.active = false;
			this.closeResources();
		}
		
        public bool isActive()
		{
			return this.active;
		}

		public void closeResources()
		{
			if (this.dph_hsn_memStream != null)
			{
				this.dph_hsn_memStream.Close();
				this.dph_hsn_memStream = null;
			}
			if (this.dph_hsy_memStream != null)
			{
				this.dph_hsy_memStream.Close();
				this.dph_hsy_memStream = null;
			}
			if (this.dph_hsu_memStream != null)
			{
				this.dph_hsu_memStream.Close();
				this.dph_hsu_memStream = null;
			}
		}

		/// <summary>
		/// Reads one byte from `dph.hsr` or `dph.hsz`, repeating with the key window moved one byte
		/// later while the byte read is 255. On an exception it returns the last byte read, or 0 if
		/// none was read.
		/// </summary>
		private byte dphs40c1(byte[] sha_in, string file_type)
		{
			byte bits = 0;
			int lValue = 255;
			uint lSeek = 0;
			long len = 0;
			FileStream fs = null;
			string dph_file = "";
			byte result;
			try
			{
				
                if (file_type.Equals(DPH_HSR))
				{
					dph_file = AddrMem.m_ExtraLocation + ExtraHashTables2.DPH_HSR;
					fs = new FileStream(dph_file, FileMode.Open, FileAccess.Read, FileShare.Read);
					len = fs.Length;
				}
				else if (file_type.Equals(DPH_HSZ))
				{
					dph_file = AddrMem.m_ExtraLocation + ExtraHashTables2.DPH_HSZ;
					fs = new FileStream(dph_file, FileMode.Open, FileAccess.Read, FileShare.Read);
					len = fs.Length;
				}

                
                int i = 0;
				// `ReadByte` returns -1 past the end of the file, and the cast turns that into
				// 255, so an offset beyond the file also moves on to the next window. If the
				// window runs past the end of `sha_in`, the exception ends the loop.
				while (lValue == 255)
				{
					if (file_type.Equals(ExtraHashTables2.DPH_HSR))
					{
						// For `hsr` the offset is 4 key bytes read big-endian and then divided by
						// 8. For example, 00 00 01 00 is 256, which gives offset 32.
						lSeek = (uint)(((uint)sha_in[i] << 24) + ((uint)sha_in[i + 1] << 16) + ((uint)sha_in[i + 2] << 8) + (uint)sha_in[i + 3]);
					}
					else
					{
						// For `hsz` the offset is 3 key bytes read big-endian with no division.
						// For example, 01 02 03 gives offset 66051.
						lSeek = (uint)(((uint)sha_in[i] << 16) + ((uint)sha_in[i + 1] << 8) + (uint)sha_in[i + 2]);
					}

                    if (file_type.Equals(ExtraHashTables2.DPH_HSR))
					{
						lSeek /= 8u;
					}
					fs.Seek((long)lSeek, SeekOrigin.Begin);
					bits = (byte)fs.ReadByte();
					lValue = (int)bits;
					i++;
				}

                
				result = bits;

			}
			catch (Exception ex)
			{
				ExtraHashTables2.log.Error("ExtraHashTables2_dphs40c1() " + ex.Message);
                ExtraHashTables2.log.Error("ExtraHashTables2_dphs40c1() " + ex.Message + " " + CAccuTools.getInputs());
				ExtraHashTables2.log.Debug("ExtraHashTables2_dphs40c1() " + ex.StackTrace + "\r\n");
                
				result = bits;
			}
			finally
			{
				// The file is closed after each lookup, so no handle to `hsr` or `hsz` stays open
				// between calls.
				if (fs != null)
				{
					fs.Close();
					fs = null;
				}
			}
            return result;
		}

	}
}
