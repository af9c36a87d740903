/*
 * Decodes blocks of street data into the shared DataLayout.streetInfo, using the stream iAZCFs and
 * reader iAZCFr at index sndxInfo.tblNum. Each block holds a header, fixed 8-byte records, and
 * optional firm, street-index and multi-block sections. GetCompressDataOffset first sets the table
 * number and offset from a ZIP entry or AccuRev9 record. ReadBlock then pulls one block,
 * ReadBlock(type) pulls chained blocks until one matches, and ReadBlockBuffer scans blocks for a
 * primary range that matches the parsed house number. Each header's width comes from the bitInfo
 * left by the block before it, so blocks must be read in file order.
 */
using System;
using AddrCode.DataLayout;
using AddrCode.Parser;
using AddrCode.AddrMem;
using AddrCode.ACommon;


namespace AddrCode.DataDecom {
	public static partial class DataDecom {
		#region Variables



		#endregion

		#region Get Accurate Data Block

		/// <summary>
		/// Reads one block at the current position in a fixed order: the record count, count times
		/// 8 record bytes, one info byte, and then the sections that byte flags. Skipping any read
		/// leaves the reader inside the block. The loop body always returns, so one call reads at
		/// most one block and returns false at end of stream or on a count of 0.
		/// </summary>
		public static bool ReadBlock() {
			byte[] ndx_ByteBuff = new byte[4];
			bool bDone = false;

			while (!bDone) {
				if (AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Length != AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position) {
					Array.Clear(ndx_ByteBuff, 0, ndx_ByteBuff.Length);
					//Get Header
					if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 1)) {
						// With header bytes 0x05 0x01, BitConverter gives 261 on little-endian
						// hardware, so 2088 record bytes follow.
						AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 2);
						DataLayout.DataLayout.streetInfo.nRecords = BitConverter.ToUInt16(ndx_ByteBuff, 0);
					} else {
						AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);
						DataLayout.DataLayout.streetInfo.nRecords = ndx_ByteBuff[0];
					}

					//Read Address Data from file.
					DataLayout.DataLayout.streetInfo.compData = new byte[DataLayout.DataLayout.streetInfo.nRecords * 8];
					// compData is sized to exactly nRecords * 8 here, and ReadBlockBuffer relies
					// on that to locate the last record from compData.Length.
					AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.compData, 0, DataLayout.DataLayout.streetInfo.nRecords * 8);

					// The parser's primaryAlpha is only ever set to true here and never cleared,
					// so it stays true once any alpha block has been read.
					if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 5)) {
						DataLayout.DataLayout.streetInfo.primaryAlpha = 1;
						CAccuParser.m_rAccuAddrRecord.primaryAlpha = true;
					} else
						DataLayout.DataLayout.streetInfo.primaryAlpha = 0;

					if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 6))
						DataLayout.DataLayout.streetInfo.primaryDash = 1;
					else
						DataLayout.DataLayout.streetInfo.primaryDash = 0;

					AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.infoData, 0, 1);

					if (DataLayout.DataLayout.streetInfo.infoData[0] != 0) {
						if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 0)) {
							AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);
							DataLayout.DataLayout.streetInfo.nFirmRec = ndx_ByteBuff[0];

							Array.Clear(ndx_ByteBuff, 0, ndx_ByteBuff.Length);
							// The firm size is read into a zeroed buffer: two bytes when info bit
							// 4 is on, one byte when bit 5 is on, none otherwise. A single byte
							// 0x2A gives 42. With neither bit on, the size is 0 and no firm bytes
							// are read.
							if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 4))
								AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 2);
							else if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 5))
								AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);

							DataLayout.DataLayout.streetInfo.nFirmSize = BitConverter.ToUInt16(ndx_ByteBuff, 0);

							if (DataLayout.DataLayout.streetInfo.nFirmSize > 0) {
								// firmData only grows, so it can be longer than nFirmSize and
								// still hold bytes from an earlier block past that size.
								if (DataLayout.DataLayout.streetInfo.firmData.Length < DataLayout.DataLayout.streetInfo.nFirmSize)
									DataLayout.DataLayout.streetInfo.firmData = new byte[DataLayout.DataLayout.streetInfo.nFirmSize];
								AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.firmData, 0, DataLayout.DataLayout.streetInfo.nFirmSize);
							}
						}

						if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 1)) {
							ndx_ByteBuff[0] = 0;
							AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);
							DataLayout.DataLayout.streetInfo.nSTIMRec = ndx_ByteBuff[0];

							// Each street-index entry is two bytes, so a count of 7 reads 14
							// bytes.
							if (DataLayout.DataLayout.streetInfo.stImData.Length < DataLayout.DataLayout.streetInfo.nSTIMRec * 2)
								DataLayout.DataLayout.streetInfo.stImData = new byte[DataLayout.DataLayout.streetInfo.nSTIMRec * 2];
							AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.stImData, 0, DataLayout.DataLayout.streetInfo.nSTIMRec * 2);

						}

						// The next block's bitInfo byte is read now and replaces the current one,
						// which sets the header width for the next call. A two-byte block size
						// follows unless the new bitInfo has bit 4 on.
						if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 6)) //MultiBlock Flag is Set
						{
							DataLayout.DataLayout.streetInfo.nNextBlock = 1;
							DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
							DataLayout.DataLayout.streetInfo.nblockCnt = 0;

							if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4)) {
								ndx_ByteBuff = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
								DataLayout.DataLayout.streetInfo.nBlockSize = BitConverter.ToUInt16(ndx_ByteBuff, 0);
							} else
								DataLayout.DataLayout.streetInfo.nStartRec = 0;

						} else
							DataLayout.DataLayout.streetInfo.nNextBlock = 0;

					} else
						DataLayout.DataLayout.streetInfo.nNextBlock = 0;


					// nStartRec is reset for every block, whichever branch ran above.
					DataLayout.DataLayout.streetInfo.nStartRec = 0;

					if (DataLayout.DataLayout.streetInfo.nRecords > 0)
						return true;
					else
						return false;
				} else
					return false;
			}

			return true;
		}

		/// <summary>
		/// Reads blocks one after another until one matches Primary_Addr_Type: 1 needs
		/// primaryAlpha, 2 needs primaryDash, 3 accepts either, and any other value never matches.
		/// It returns false at end of stream or when a non-matching block has no multi-block flag.
		/// For type 2, an alpha-only block with that flag is passed over, and a dash block after it
		/// returns true.
		/// </summary>
		public static bool ReadBlock(byte Primary_Addr_Type) {
			byte[] ndx_ByteBuff = new byte[4];
			bool bDone = false;

			while (!bDone) {
				if (AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Length != AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position) {
					Array.Clear(ndx_ByteBuff, 0, ndx_ByteBuff.Length);
					//Get Header
					if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 1)) {
						AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 2);
						DataLayout.DataLayout.streetInfo.nRecords = BitConverter.ToUInt16(ndx_ByteBuff, 0);
					} else {
						AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);
						DataLayout.DataLayout.streetInfo.nRecords = ndx_ByteBuff[0];
					}

					// Unlike ReadBlock(), compData is reused when it is already large enough, so
					// its length can exceed nRecords * 8.
					if (DataLayout.DataLayout.streetInfo.compData.Length < DataLayout.DataLayout.streetInfo.nRecords * 8)
						DataLayout.DataLayout.streetInfo.compData = new byte[DataLayout.DataLayout.streetInfo.nRecords * 8];
					AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.compData, 0, DataLayout.DataLayout.streetInfo.nRecords * 8);

					if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 5)) {
						DataLayout.DataLayout.streetInfo.primaryAlpha = 1;
						CAccuParser.m_rAccuAddrRecord.primaryAlpha = true;
					} else
						DataLayout.DataLayout.streetInfo.primaryAlpha = 0;

					if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 6))
						DataLayout.DataLayout.streetInfo.primaryDash = 1;
					else
						DataLayout.DataLayout.streetInfo.primaryDash = 0;

					AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.infoData, 0, 1);

					if (DataLayout.DataLayout.streetInfo.infoData[0] != 0) {
						if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 0)) {
							AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);
							DataLayout.DataLayout.streetInfo.nFirmRec = ndx_ByteBuff[0];

							Array.Clear(ndx_ByteBuff, 0, ndx_ByteBuff.Length);
							if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 4))
								AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 2);
							else if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 5))
								AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);

							DataLayout.DataLayout.streetInfo.nFirmSize = BitConverter.ToUInt16(ndx_ByteBuff, 0);

							if (DataLayout.DataLayout.streetInfo.nFirmSize > 0) {
								if (DataLayout.DataLayout.streetInfo.firmData.Length < DataLayout.DataLayout.streetInfo.nFirmSize)
									DataLayout.DataLayout.streetInfo.firmData = new byte[DataLayout.DataLayout.streetInfo.nFirmSize];
								AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.firmData, 0, DataLayout.DataLayout.streetInfo.nFirmSize);
							}
						}

						if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 1)) {
							ndx_ByteBuff[0] = 0;
							AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(ndx_ByteBuff, 0, 1);
							DataLayout.DataLayout.streetInfo.nSTIMRec = ndx_ByteBuff[0];
							// The street data is always read in full, growing stImData when it is
							// too small, so the reads that follow stay aligned.
							if (DataLayout.DataLayout.streetInfo.stImData.Length < DataLayout.DataLayout.streetInfo.nSTIMRec * 2)
								DataLayout.DataLayout.streetInfo.stImData = new byte[DataLayout.DataLayout.streetInfo.nSTIMRec * 2];
							AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.stImData, 0, DataLayout.DataLayout.streetInfo.nSTIMRec * 2);

						}

						// Unlike ReadBlock(), this overload leaves nStartRec unchanged.
						if (CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.infoData, 6)) { //MultiBlock Flag is Set
							DataLayout.DataLayout.streetInfo.nNextBlock = 1;
							DataLayout.DataLayout.streetInfo.bitInfo = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(1);
							DataLayout.DataLayout.streetInfo.nblockCnt = 0;

							if (!CytaLixCommon.BitIsOn(DataLayout.DataLayout.streetInfo.bitInfo, 4)) {
								ndx_ByteBuff = AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].ReadBytes(2);
								DataLayout.DataLayout.streetInfo.nBlockSize = BitConverter.ToUInt16(ndx_ByteBuff, 0);
							}
						} else
							DataLayout.DataLayout.streetInfo.nNextBlock = 0;

					} else
						DataLayout.DataLayout.streetInfo.nNextBlock = 0;

					// A block that does not match but has nNextBlock set sends the loop round
					// again to read the following block.
					if (Primary_Addr_Type == 1) // Alpha Data Block
					{
						if (DataLayout.DataLayout.streetInfo.primaryAlpha == 1)
							return true;
					} else if (Primary_Addr_Type == 2)  // Dash Data Block
					{
						if (DataLayout.DataLayout.streetInfo.primaryDash == 1)
							return true;
					} else if (Primary_Addr_Type == 3) {
						if (DataLayout.DataLayout.streetInfo.primaryAlpha == 1 || DataLayout.DataLayout.streetInfo.primaryDash == 1)
							return true;
					}

					//Check for End of process.
					if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
						return false;
				} else
					return false;
			}

			return true;
		}

		/// <summary>
		/// For each block from ReadBlock(), scans the 8-byte records from last to first. The first
		/// record whose leading byte has bit 1 on is copied to streetData and passed to GetAddress.
		/// It returns true when GetAddress fails, when the house-number comparison gives 0 or 2, or
		/// after the last block. It returns false when ReadBlock() finds no block.
		/// </summary>
		public static bool ReadBlockBuffer() {
			bool bDone = false;
			bool bSpecialFound = false;
			byte[] streetData = new byte[8];
			byte[] bFlags = new byte[1];
			short index = 0;
			int retVal = 0;

			while (!bDone) {
				//Read Data Block from .su  
				if (!ReadBlock())
					return false;

				//Get Primary Range
				Array.Clear(streetData, 0, streetData.Length);
				Array.Copy(DataLayout.DataLayout.streetInfo.compData, 0, streetData, 0, 8);

				//Set location to the first potential special address
				index = (short)(DataLayout.DataLayout.streetInfo.compData.Length - 8);

				while (!bSpecialFound && index >= 0) {
					bFlags[0] = DataLayout.DataLayout.streetInfo.compData[index];
					if (CytaLixCommon.BitIsOn(bFlags, 1)) //Primary Block?
					{

						Array.Copy(DataLayout.DataLayout.streetInfo.compData, index, streetData, 0, 8);

						DataLayout.DataLayout.AddressInfo.primAddrClear();
						DataLayout.DataLayout.AddressInfo.secAddrClear();
						if (!GetAddress(streetData, ref index))
							return true;


						// A flagged record whose primaryData is not 1, or whose comparison gives
						// any other result, ends this block's scan and moves to the next block if
						// there is one.
						if (DataLayout.DataLayout.AddressInfo.primaryData == 1) { //Found a Special Range
							retVal = CytaLixCommon.CompareStreetData(CAccuParser.m_rAccuAddrRecord.ppnumN, 0, DataLayout.DataLayout.AddressInfo.pri_Num_Addr, 0, 4);
							if (retVal == 0)   // Found a Special Block
								return true;
							else if (retVal == 2)  // Should never go pass
								return true;
							else
								break;
						} else
							break;
					} else {
						// If no record has bit 1 set, index goes below zero and the search of
						// this block ends.
						index -= 8;
					}
				} //PRIMARY RANGE LOOP

				if (DataLayout.DataLayout.streetInfo.nNextBlock == 0)
					return true;
			} //StreetData Block Loop

			return false;
		}

		/// <summary>
		/// When recPos is 0 or has reached 15600, refills compData with 15600 bytes, or with
		/// compresslength bytes if that is smaller, and resets recPos to 0. A compresslength of
		/// 4000 reads 4000 bytes, so compData must already be at least that long. It returns false
		/// only when a refill is due and the stream is at its end.
		/// </summary>
		public static bool ReadBuffer() {

			if (recPos >= 15600 || recPos == 0) {
				//Check for last self block
				if (AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Length != AddrMem.AddrMem.iAZCFs[DataLayout.DataLayout.sndxInfo.tblNum].Position) {
					if (DataLayout.DataLayout.sndxInfo.compresslength > 15600)
						AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.compData, 0, 15600);
					else
						AddrMem.AddrMem.iAZCFr[DataLayout.DataLayout.sndxInfo.tblNum].Read(DataLayout.DataLayout.streetInfo.compData, 0, (int)DataLayout.DataLayout.sndxInfo.compresslength);
				} else
					return false;

				recPos = 0;

			}

			return true;
		}

		public static bool ReadRestofRecord() {
			return true;
		}
		#endregion

		#region GetOffsetCompresssData

		/// <summary>
		/// Loads the ZIP entry at indx into sndxInfo. It returns false when the first five bytes of
		/// output_financenum are all zero or when the finance number is rejected below. It also
		/// collects the six-byte output_prfdctyst keys of this entry and of every later entry up to
		/// index 99 that shares its first six finance bytes. ctyst_zip must therefore hold at least
		/// 100 entries.
		/// </summary>
		public static bool GetCompressDataOffset(DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] ctyst_zip, short indx, DataLayout.DataLayout.AccuInputData inDataInfo) {
			byte[] bData = new byte[4];
			int i = (int)indx + 1;
			int j = 0;

			if (ctyst_zip[indx].output_financenum[0] == 0 &&
				ctyst_zip[indx].output_financenum[1] == 0 &&
				ctyst_zip[indx].output_financenum[2] == 0 &&
				ctyst_zip[indx].output_financenum[3] == 0 &&
				ctyst_zip[indx].output_financenum[4] == 0)
				return false;

			Array.Copy(ctyst_zip[indx].output_financenum, 1, bData, 0, 4);
			// Byte 0 is the table number and bytes 1 to 4 are the offset. For 02 10 00 00 00,
			// tblNum is 2 and sndxOffset is 16 on little-endian hardware.
			DataLayout.DataLayout.sndxInfo.sndxOffset = BitConverter.ToUInt32(bData, 0);
			DataLayout.DataLayout.sndxInfo.tblNum = ctyst_zip[indx].output_financenum[0];

			//Added to activate military addresses
			if (CytaLixCommon.BitIsOn(ctyst_zip[indx].output_compressbytes, 0) && AddrMem.AddrMem.recData.sLLMId != 3) {
				AddrMem.AddrMem.inDataInfo.custMilitaryZP = 1;
				inDataInfo.custMilitaryZP = 1;
			} else {
				AddrMem.AddrMem.inDataInfo.custMilitaryZP = 0;
				inDataInfo.custMilitaryZP = 0;
			}

			//Added to activate military addresses
			if (CytaLixCommon.BitIsOn(ctyst_zip[indx].output_compressbytes, 0) && AddrMem.AddrMem.recData.sLLMId != 3)
				DataLayout.DataLayout.sndxInfo.militaryAddr = 1;
			else
				DataLayout.DataLayout.sndxInfo.militaryAddr = 0;


			// An offset of 1 is stored as 0, as the AccuRev9 overload also does.
			if (DataLayout.DataLayout.sndxInfo.sndxOffset == 1)
				DataLayout.DataLayout.sndxInfo.sndxOffset = 0;

			//Check for PR Zipcodes
			if (ctyst_zip[indx].output_State[0] == 80 && ctyst_zip[indx].output_State[1] == 82)
				CAccuParser.PuertoRico = true;
			else
				CAccuParser.PuertoRico = false;

			// GetFinanceData runs after tblNum and sndxOffset are set, and the finNum check below
			// reads sndxInfo after it has run.
			GetFinanceData(inDataInfo);

			Array.Copy(ctyst_zip[indx].output_prfdctyst, 0, DataLayout.DataLayout.sndxInfo.inPLLKey, 0, 6);
			j = 6;
			DataLayout.DataLayout.sndxInfo.inPLLKeyCnt = 1;

			// If entries 3 and 7 match entry 0, keys land at offsets 0, 6 and 12 of inPLLKey and
			// inPLLKeyCnt becomes 3. inPLLKey needs room for up to 100 keys.
			while (i < 100) {
				if (CytaLixCommon.CompareBytes(ctyst_zip[indx].output_financenum, 0, ctyst_zip[i].output_financenum, 0, 6) == 0) {
					Array.Copy(ctyst_zip[i].output_prfdctyst, 0, DataLayout.DataLayout.sndxInfo.inPLLKey, j, 6);
					j += 6;
					DataLayout.DataLayout.sndxInfo.inPLLKeyCnt++;
				}
				i++;
			}

			//Only use valid FinanceNumbers
			if (DataLayout.DataLayout.sndxInfo.finNum[0] == 48 &&
				DataLayout.DataLayout.sndxInfo.finNum[1] == 48 &&
				DataLayout.DataLayout.sndxInfo.finNum[2] == 48 &&
				DataLayout.DataLayout.sndxInfo.finNum[3] == 48 &&
				DataLayout.DataLayout.sndxInfo.finNum[4] == 48 &&
				DataLayout.DataLayout.sndxInfo.finNum[5] == 48)
				return false;

			// sndxInfo keeps the values set above whether the finance number is accepted or
			// rejected.
			return true;
		}

		/// <summary>
		/// Sets the table number and offset straight from the record and always returns true. It
		/// leaves the military flags, the Puerto Rico flag and the key list as earlier calls set
		/// them.
		/// </summary>
		public static bool GetCompressDataOffset(DataLayout.DataLayout.AccuRev9 rv, DataLayout.DataLayout.AccuInputData inDataInfo) {

			DataLayout.DataLayout.sndxInfo.sndxOffset = (uint)rv.offset;
			DataLayout.DataLayout.sndxInfo.tblNum = rv.fileNum;

			if (DataLayout.DataLayout.sndxInfo.sndxOffset == 1)
				DataLayout.DataLayout.sndxInfo.sndxOffset = 0;

			GetFinanceData(inDataInfo);

			return true;
		}


		#endregion

		#region Clear

		/// <summary>
		/// preSndxID is zeroed in place and keeps its current length, so it must not be null when
		/// this runs.
		/// </summary>
		public static void Clear() {
			DataLayout.DataLayout.sndxInfo.Clear();
			DataLayout.DataLayout.sndxTblInfo.Clear();
			DataLayout.DataLayout.streetInfo.Clear();
			// preSndxID starts at 100 bytes (DataDecom.cs); Init() enlarges it.
			Array.Clear(preSndxID, 0, preSndxID.Length);
			preSndxNdx = 0;
		}

		#endregion

		#region Initializer

		/// <summary>
		/// Replaces preSndxID with a new zeroed 20000-byte array, dropping its earlier contents. A
		/// later Clear keeps that size.
		/// </summary>
		public static void Init() {
			preSndxID = new byte[20000];
		}

		#endregion

	}// STREETDATA DATADECOM
} //ADDRCODE.DATADECOM
