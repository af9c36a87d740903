/*
 * Reads the 32-byte field descriptors of a dBase-style header in outhdr and, for each field name
 * it recognises, records in the shared DataLayout.DataLayout.dbfHdr where that field starts and
 * how wide it is within an output record. A running offset, sOutLoc, is passed from descriptor to
 * descriptor in header order, so each recognised field begins where the previous recognised one
 * ended. When AddrMem says an output file name was given, a separator character is set and the
 * caller passes flag true, the same pass also writes a line of quoted field names to sprFw and
 * widens each field by three to make room for its quotes and separator. After the scan, the record
 * total is read from the header and, when an output file name was given, replaced by the summed
 * width.
 */
using System;
using System.Text;

namespace AddrCode.DataFile
{
	using AddrMem = AddrCode.AddrMem.AddrMem;

	public static partial class DbaseWrite
	{
		/// <summary>
		/// outhdr is the raw header buffer and len is how many of its bytes to scan. flag only
		/// gates the title output and the width changes that go with it. Nothing is returned; every
		/// result is written into dbfHdr. A descriptor whose name matches no branch is passed over
		/// without moving sOutLoc, so its width is not counted in any later offset.
		/// </summary>
		public static void updateOutLocation(byte[] outhdr, int len, bool flag)
		{
			//No for skipping first line 32
			int jj=32;
			// Start offset of the next recognised field. It begins at 1 for the fixed layout,
			// leaving position 0 ahead of the first field, which is the single byte that comes
			// before the fields in a dBase record.
			short sOutLoc = 1;
			// Copy of the starting byte count. len is counted down inside the loop, so the stop
			// test at the bottom compares the next descriptor's end against this fixed value
			// instead.
			short slen = (short)len;

			// When an output file name was given, offsets count from 0, so the first recognised
			// field is placed at the very start of the record.
			if(AddrMem.outputFileNameGiven == 1)
				sOutLoc = 0;
			// Each pass handles one 32-byte descriptor; jj starts past the 32-byte main header.
			// For len = 96, the descriptors at 32 and 64 are read: after the second one jj is 96,
			// and 96 + 32 > 96 ends the loop. A len of zero or less runs no pass and leaves every
			// Loc/Len pair as it was.
			while (len > 0)
			{
				// The first 11 bytes of a dBase field descriptor are the name area, so jj + 0
				// through jj + 10 hold the field name and its padding.
				string sValPosStr = Encoding.ASCII.GetString(outhdr,jj,11);
				// Each branch decodes the same 11 bytes again and compares them with one literal
				// name. The first branch that matches runs, and the others are not tried for this
				// descriptor.
				if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"RECNUM")==0)
				{
					// The width is the 16-bit value in the two bytes at offset 16 of the
					// descriptor, the offset where a dBase field descriptor keeps the field
					// length; BitConverter reads them in the machine's byte order.
					DataLayout.DataLayout.dbfHdr.RecnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					// Loc is assigned before sOutLoc moves, so it marks where this field starts,
					// not where it ends.
					DataLayout.DataLayout.dbfHdr.RecnumLoc = sOutLoc;

					// All three must hold for a title to be written: a file name was given, a
					// separator character is set, and the caller passed flag true. If any one is
					// false, nothing is written and the width stays as read.
					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						// Opening quote of this field's column title. Titles go out in descriptor
						// order, one for each recognised field, and together form one line of
						// names.
						sprFw.Write('"');
						// Copies RECNUM's 6 name bytes straight from the descriptor. In every
						// branch the count written equals the length of the name tested, so none
						// of the padding after the name reaches the title line.
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						// A separator follows every title, including the last one written. The
						// line is ended after the loop with CR LF.
						sprFw.Write((char)AddrMem.seperatorChar);

						// Three extra characters for each field, two quotes and one separator, are
						// added to the width so that later Loc values leave room for them.
						// Example: a width of 10 becomes 13.
						DataLayout.DataLayout.dbfHdr.RecnumLen += 3;
					}
					// Moves past this field. Example: in the fixed layout, RECNUM at 1 with width
					// 10 moves sOutLoc to 11; with titles, RECNUM at 0 with width 13 moves it to
					// 13. Because of the cast to short, a running sum past 32767 wraps to a
					// negative value.
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.RecnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"IADL1")==0)
				{
					// IADL1 is handled like RECNUM. Continuing the example, a width of 50 read
					// here puts IADL1 at 11 in the fixed layout, or at 13 with titles, where its
					// width grows to 53.
					DataLayout.DataLayout.dbfHdr.iadl1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.iadl1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// The five letters of IADL1 become the title. The quote writes on either
						// side wrap it, so the line receives "IADL1" and then the separator.
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.iadl1Len += 3;
					}
					// In the running example sOutLoc goes from 11 to 61 in the fixed layout, or
					// from 13 to 66 when titles were written.
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.iadl1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"IADL2")==0)
				{
					// IADL2 fills its own pair, iadl2Len and iadl2Loc. A second descriptor with
					// the same name would overwrite both and still move sOutLoc forward a second
					// time.
					DataLayout.DataLayout.dbfHdr.iadl2Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.iadl2Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.iadl2Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.iadl2Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ICTYI")==0)
				{
					// When titles are written, ICTYI's stored width is the descriptor value plus
					// 3. A width of 28 is kept as 31, and the next recognised field starts 31
					// positions later.
					DataLayout.DataLayout.dbfHdr.ictyiLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.ictyiLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.ictyiLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.ictyiLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ISTAI")==0)
				{
					DataLayout.DataLayout.dbfHdr.istaiLen =
						BitConverter.ToInt16(outhdr, jj+16);
					// istaiLoc is the offset reached after every earlier recognised descriptor. An
					// unrecognised descriptor placed before ISTAI adds nothing to this value.
					DataLayout.DataLayout.dbfHdr.istaiLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.istaiLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.istaiLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"IZIPC")==0)
				{
					DataLayout.DataLayout.dbfHdr.izipcLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.izipcLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Five bytes, the letters of IZIPC, are copied between the two separately
						// written quotes.
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.izipcLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.izipcLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"IPRURB")==0)
				{
					DataLayout.DataLayout.dbfHdr.iprurbLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.iprurbLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Six bytes are copied because IPRURB has six letters. A count shorter
						// than the name would cut the title short in the output line.
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.iprurbLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.iprurbLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"IADL3")==0)
				{
					// The IADL3 test comes after IPRURB, but names are compared whole. Branch
					// order only decides how many comparisons run before a match, not which branch
					// matches.
					DataLayout.DataLayout.dbfHdr.iadl3Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.iadl3Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.iadl3Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.iadl3Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DADL3")==0)
				{
					DataLayout.DataLayout.dbfHdr.dadl3Len =
						BitConverter.ToInt16(outhdr, jj+16);
					// dadl3Loc is set before the +3 below, so that adjustment changes only how far
					// the next field is pushed, not where DADL3 itself starts.
					DataLayout.DataLayout.dbfHdr.dadl3Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dadl3Len += 3;
					}
					// Example: with sOutLoc at 120 and a width of 50, DADL1 sits at 120 and the
					// next field at 170, or at 173 when its title was written.
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dadl3Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DADL1")==0)
				{
					// DADL2's offset depends only on the recognised descriptors before it, so its
					// descriptor may appear anywhere in the header.
					DataLayout.DataLayout.dbfHdr.dadl1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dadl1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dadl1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dadl1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DADL2")==0)
				{
					DataLayout.DataLayout.dbfHdr.dadl2Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dadl2Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dadl2Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dadl2Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DLAST")==0)
				{
					DataLayout.DataLayout.dbfHdr.dlastLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dlastLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dlastLen += 3;
					}
					// After this step sOutLoc equals dlastLoc plus dlastLen, possibly widened,
					// which is where the next recognised field will be placed.
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dlastLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPRURB")==0)
				{
					DataLayout.DataLayout.dbfHdr.dprurbLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dprurbLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Six bytes for the six letters of DPRURB, the same count used for IPRURB
						// earlier.
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dprurbLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dprurbLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DCTYS")==0)
				{
					// dctysLen holds the raw descriptor width unless a title was written. In that
					// case the stored value already includes the three extra characters.
					DataLayout.DataLayout.dbfHdr.dctysLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dctysLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dctysLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dctysLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DSTAS")==0)
				{
					DataLayout.DataLayout.dbfHdr.dstasLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dstasLoc = sOutLoc;

					// Titles are written only when flag is true. A call with flag false still
					// fills dstasLen and dstasLoc but writes nothing to sprFw.
					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dstasLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dstasLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DCTYA")==0)
				{
					// DCTYA and DCTYS are different names, each with its own dbfHdr pair; the
					// whole-name comparison keeps them apart.
					DataLayout.DataLayout.dbfHdr.dctyaLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dctyaLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dctyaLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dctyaLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ABCTY")==0)
				{
					// ABCTY's width, like every width here, comes only from bytes jj + 16 and jj +
					// 17 of its own descriptor; no other descriptor affects it.
					DataLayout.DataLayout.dbfHdr.abctyLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.abctyLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.abctyLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.abctyLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DSTAA")==0)
				{
					DataLayout.DataLayout.dbfHdr.dstaaLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dstaaLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dstaaLen += 3;
					}
					// Example: DSTAA at 300 with a width of 2 moves sOutLoc to 302, or to 305 when
					// its title was written.
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dstaaLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ZIPC")==0)
				{
					DataLayout.DataLayout.dbfHdr.zipcLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.zipcLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// ZIPC has four letters, so four bytes are written. The ZIP_CODE branch
						// further down is a separate name and fills zip_codeLen and zip_codeLoc.
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.zipcLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.zipcLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ADDON")==0)
				{
					// Only the exact name ADDON matches here. ADDON_LOW and ADDON_HIGH are tested
					// much later and fill their own pairs.
					DataLayout.DataLayout.dbfHdr.addonLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.addonLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.addonLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.addonLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPBC")==0)
				{
					DataLayout.DataLayout.dbfHdr.dpbcLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpbcLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Four bytes for DPBC. The title, with its quotes and separator, takes 7
						// characters of the output line, while the field width grows by 3.
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpbcLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpbcLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"CRIS")==0)
				{
					// With titles enabled, a CRIS width of 1 is stored as 4, so the following
					// field starts 4 positions after crisLoc.
					DataLayout.DataLayout.dbfHdr.crisLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.crisLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.crisLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.crisLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"COUNTY")==0 &&
				         (int)outhdr[jj+6]!=0x5F) // _ is for perm city_state
				{
					// The extra test on byte jj + 6 skips this branch when the seventh character
					// of the name is an underscore, as in COUNTY_NO, leaving such names to later
					// branches. COUNTY fills county_noLen and county_noLoc, while the COUNTY_NO
					// branch below fills countyLen and countyLoc.
					DataLayout.DataLayout.dbfHdr.county_noLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.county_noLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Six bytes, COUNTY's own length, are written. Byte jj + 6, which the
						// guard tested, is not part of the title.
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.county_noLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.county_noLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"RESPN")==0)
				{
					// RESPN's width and start go into respnLen and respnLoc. Example: at 410 with
					// width 1, the next field starts at 411, or at 414 with titles.
					DataLayout.DataLayout.dbfHdr.respnLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.respnLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.respnLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.respnLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"RETCC")==0)
				{
					DataLayout.DataLayout.dbfHdr.retccLen =
						BitConverter.ToInt16(outhdr, jj+16);
					// retccLoc is fixed here, before the width is widened. A later RETCC
					// descriptor, if any, would replace it with a larger offset.
					DataLayout.DataLayout.dbfHdr.retccLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.retccLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.retccLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ADRKEY")==0)
				{
					DataLayout.DataLayout.dbfHdr.adrkeyLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.adrkeyLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// ADRKEY is six letters, so six bytes go into the title between the quote
						// writes.
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.adrkeyLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.adrkeyLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"AUTO_ZONE")==0)
				{
					DataLayout.DataLayout.dbfHdr.auto_zoneLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.auto_zoneLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Nine bytes cover AUTO_ZONE, underscore included; the name is compared
						// with its underscore, so AUTO and ZONE alone would not match.
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.auto_zoneLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.auto_zoneLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"LOTNUM")==0)
				{
					// LOTNUM and LOTCODE are separate branches. Example: LOTNUM at 500 with width
					// 4 places a following LOTCODE at 504, or at 507 with titles.
					DataLayout.DataLayout.dbfHdr.lotnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.lotnumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.lotnumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.lotnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"LOTCODE")==0)
				{
					DataLayout.DataLayout.dbfHdr.lotcodeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.lotcodeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Seven bytes for LOTCODE.
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.lotcodeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.lotcodeLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"LACS_RC")==0)
				{
					// LACS_RC, LACS_IND and the plain LACS tested later are three distinct names,
					// each with its own pair.
					DataLayout.DataLayout.dbfHdr.lacs_rcLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.lacs_rcLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.lacs_rcLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.lacs_rcLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"LACS_IND")==0)
				{
					DataLayout.DataLayout.dbfHdr.lacs_indLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.lacs_indLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Eight bytes for LACS_IND, the longest of the three LACS names.
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.lacs_indLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.lacs_indLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PPNUM")==0)
				{
					// PPNUM fills ppnumLen and ppnumLoc. A width of 10 with titles is stored as
					// 13.
					DataLayout.DataLayout.dbfHdr.ppnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.ppnumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.ppnumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.ppnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PSNUM")==0)
				{
					// PSNUM2 has its own branch later; exact comparison keeps it from matching
					// here.
					DataLayout.DataLayout.dbfHdr.psnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.psnumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.psnumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.psnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PROTE")==0)
				{
					DataLayout.DataLayout.dbfHdr.proteLen =
						BitConverter.ToInt16(outhdr, jj+16);
					// proteLoc is the offset after all recognised descriptors before it. Example:
					// 600 with width 1 leaves sOutLoc at 601, or 604 with titles.
					DataLayout.DataLayout.dbfHdr.proteLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.proteLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.proteLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PUNIT")==0)
				{
					// PUNIT is matched only as the whole name; PUNIT2 further down fills punit2Len
					// and punit2Loc.
					DataLayout.DataLayout.dbfHdr.punitLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.punitLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.punitLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.punitLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PPRE1")==0)
				{
					// PPRE1 and PPRE2 below are adjacent in this chain, but their offsets follow
					// the order of their descriptors in the header, not the order of these
					// branches.
					DataLayout.DataLayout.dbfHdr.ppre1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.ppre1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.ppre1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.ppre1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PPRE2")==0)
				{
					DataLayout.DataLayout.dbfHdr.ppre2Len =
						BitConverter.ToInt16(outhdr, jj+16);
					// ppre2Loc takes the current running offset. If PPRE2's descriptor came before
					// PPRE1's, this offset would be smaller than ppre1Loc.
					DataLayout.DataLayout.dbfHdr.ppre2Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.ppre2Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.ppre2Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PSUF1")==0)
				{
					// PSUF1 fills psuf1Len and psuf1Loc. A width of 2 moves the running offset by
					// 2, or by 5 with titles.
					DataLayout.DataLayout.dbfHdr.psuf1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.psuf1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.psuf1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.psuf1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PSUF2")==0)
				{
					DataLayout.DataLayout.dbfHdr.psuf2Len =
						BitConverter.ToInt16(outhdr, jj+16);
					// Five bytes for PSUF2; the digit is part of the name and of the title.
					DataLayout.DataLayout.dbfHdr.psuf2Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.psuf2Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.psuf2Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PPST1")==0)
				{
					// PPST1's width is kept as read unless all three title conditions hold.
					DataLayout.DataLayout.dbfHdr.ppst1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.ppst1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.ppst1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.ppst1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PPST2")==0)
				{
					DataLayout.DataLayout.dbfHdr.ppst2Len =
						BitConverter.ToInt16(outhdr, jj+16);
					// Example: PPST2 at 700 with width 2 leaves the next field at 702 in the fixed
					// layout.
					DataLayout.DataLayout.dbfHdr.ppst2Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.ppst2Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.ppst2Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PPNAM")==0)
				{
					// PPNAM fills ppnamLen and ppnamLoc. A width of 28 becomes 31 when its title
					// is written.
					DataLayout.DataLayout.dbfHdr.ppnamLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.ppnamLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.ppnamLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.ppnamLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"MPNUM")==0)
				{
					// MPNUM and MSNUM below are separate names. Each advances the offset by its
					// own width.
					DataLayout.DataLayout.dbfHdr.mpnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.mpnumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.mpnumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.mpnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"MSNUM")==0)
				{
					DataLayout.DataLayout.dbfHdr.msnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					// msnumLoc is the offset reached after MPNUM and every other recognised field
					// before it in the header.
					DataLayout.DataLayout.dbfHdr.msnumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.msnumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.msnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PMBUNIT")==0)
				{
					DataLayout.DataLayout.dbfHdr.pmbunitLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.pmbunitLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Seven bytes for PMBUNIT.
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.pmbunitLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.pmbunitLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PMBNUM")==0)
				{
					DataLayout.DataLayout.dbfHdr.pmbnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.pmbnumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// PMBNUM's six letters are written. With titles enabled, a width of 8 is
						// stored as 11.
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.pmbnumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.pmbnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTNOTES")==0)
				{
					// FOOTNOTES is tested before FOOTA through FOOTZ, but exact comparison means
					// it never takes one of their descriptors.
					DataLayout.DataLayout.dbfHdr.footnotesLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footnotesLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Nine bytes cover the full name FOOTNOTES.
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footnotesLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footnotesLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"STELINK")==0)
				{
					DataLayout.DataLayout.dbfHdr.stelinkLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.stelinkLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Seven bytes for STELINK. stelinkLoc marks the start of the field, before
						// the +3 for its title.
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.stelinkLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.stelinkLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PUNIT2")==0)
				{
					// PUNIT2 fills punit2Len and punit2Loc. Six bytes are written because the
					// digit is part of the name.
					DataLayout.DataLayout.dbfHdr.punit2Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.punit2Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.punit2Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.punit2Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PSNUM2")==0)
				{
					// PSNUM2 is kept apart from PSNUM by whole-name comparison. Example: a width
					// of 8 moves the offset by 8, or 11 with titles.
					DataLayout.DataLayout.dbfHdr.psnum2Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.psnum2Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.psnum2Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.psnum2Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTA")==0)
				{
					// FOOTA through FOOTZ each fill their own pair in the same way. Example: FOOTA
					// at 800 with width 2 ends at 802, or at 805 with titles.
					DataLayout.DataLayout.dbfHdr.footaLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footaLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footaLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footaLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTB")==0)
				{
					// footbLoc follows FOOTA's end when FOOTA's descriptor comes just before, so
					// in the titled example it would be 805.
					DataLayout.DataLayout.dbfHdr.footbLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footbLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footbLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footbLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTC")==0)
				{
					// FOOTC's width is read from this descriptor only; a missing FOOTB descriptor
					// would simply leave footbLen and footbLoc unset by this call.
					DataLayout.DataLayout.dbfHdr.footcLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footcLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footcLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footcLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTD")==0)
				{
					// Five bytes for FOOTD, one title among the FOOT* letters.
					DataLayout.DataLayout.dbfHdr.footdLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footdLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footdLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footdLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTE")==0)
				{
					// footeLen gets the descriptor value, plus 3 when its title is written.
					DataLayout.DataLayout.dbfHdr.footeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footeLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTF")==0)
				{
					// FOOTF fills footfLen and footfLoc. Example: sOutLoc 900 and width 2 give
					// footfLoc 900 and a next start of 902.
					DataLayout.DataLayout.dbfHdr.footfLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footfLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footfLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footfLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTG")==0)
				{
					// footgLoc records the running offset before FOOTG's width is added.
					DataLayout.DataLayout.dbfHdr.footgLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footgLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footgLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footgLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTH")==0)
				{
					// With titles, FOOTH's line entry is "FOOTH" and the separator, and its width
					// grows by those three characters.
					DataLayout.DataLayout.dbfHdr.foothLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foothLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foothLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foothLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTI")==0)
				{
					// FOOTI fills footiLen and footiLoc. A width of 2 is stored as 5 when titles
					// are written.
					DataLayout.DataLayout.dbfHdr.footiLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footiLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footiLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footiLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTJ")==0)
				{
					// FOOTJ's offset depends only on the recognised fields whose descriptors come
					// before it.
					DataLayout.DataLayout.dbfHdr.footjLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footjLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footjLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footjLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTK")==0)
				{
					// Five bytes for FOOTK.
					DataLayout.DataLayout.dbfHdr.footkLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footkLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footkLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footkLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTL")==0)
				{
					// footlLoc is set from sOutLoc as it stands when this descriptor is reached.
					DataLayout.DataLayout.dbfHdr.footlLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footlLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footlLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footlLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTM")==0)
				{
					// Example: FOOTM at 950 with width 2 ends at 952, so a following recognised
					// field starts there in the fixed layout.
					DataLayout.DataLayout.dbfHdr.footmLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footmLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footmLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footmLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTN")==0)
				{
					// FOOTN must match exactly, which keeps it apart from the nine-letter
					// FOOTNOTES tested earlier.
					DataLayout.DataLayout.dbfHdr.footnLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footnLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footnLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footnLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTO")==0)
				{
					// FOOTO fills footoLen and footoLoc. A duplicate FOOTO descriptor would
					// replace both values.
					DataLayout.DataLayout.dbfHdr.footoLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footoLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footoLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footoLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTP")==0)
				{
					// footpLen includes the three title characters only when the title line is
					// being written.
					DataLayout.DataLayout.dbfHdr.footpLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footpLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footpLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footpLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTQ")==0)
				{
					// Five bytes for FOOTQ.
					DataLayout.DataLayout.dbfHdr.footqLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footqLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footqLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footqLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTR")==0)
				{
					// FOOTR's offset moves sOutLoc by its width. Example: 1000 with width 2
					// becomes 1002.
					DataLayout.DataLayout.dbfHdr.footrLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footrLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footrLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footrLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTS")==0)
				{
					// footsLoc takes the current running offset, before FOOTS's own width is
					// added.
					DataLayout.DataLayout.dbfHdr.footsLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footsLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footsLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footsLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTT")==0)
				{
					// FOOTT fills foottLen and foottLoc.
					DataLayout.DataLayout.dbfHdr.foottLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foottLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foottLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foottLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTU")==0)
				{
					// With titles enabled, FOOTU's width of 2 becomes 5, and the next recognised
					// field starts 5 positions after footuLoc.
					DataLayout.DataLayout.dbfHdr.footuLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footuLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footuLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footuLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTV")==0)
				{
					// FOOTV follows the same steps as the other FOOT* names.
					DataLayout.DataLayout.dbfHdr.footvLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footvLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footvLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footvLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTW")==0)
				{
					// footwLoc is set before the +3 below, so the widening affects only where
					// later fields start.
					DataLayout.DataLayout.dbfHdr.footwLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footwLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footwLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footwLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTX")==0)
				{
					// Five bytes for FOOTX.
					DataLayout.DataLayout.dbfHdr.footxLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footxLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footxLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footxLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTY")==0)
				{
					// FOOTY fills footyLen and footyLoc. Example: sOutLoc 1100 with width 2 gives
					// a next start of 1102.
					DataLayout.DataLayout.dbfHdr.footyLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footyLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footyLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footyLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOTZ")==0)
				{
					// FOOTZ is the last of the lettered FOOT names; the numbered FOOT00 to FOOT05
					// follow.
					DataLayout.DataLayout.dbfHdr.footzLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.footzLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.footzLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.footzLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOT00")==0)
				{
					// FOOT00 has six characters, so six bytes are written, one more than the
					// lettered FOOT names.
					DataLayout.DataLayout.dbfHdr.foot00Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foot00Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foot00Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foot00Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOT01")==0)
				{
					// FOOT01 fills foot01Len and foot01Loc. A width of 2 is stored as 5 with
					// titles.
					DataLayout.DataLayout.dbfHdr.foot01Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foot01Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foot01Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foot01Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOT02")==0)
				{
					// foot02Loc is the running offset when this descriptor is reached.
					DataLayout.DataLayout.dbfHdr.foot02Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foot02Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foot02Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foot02Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOT03")==0)
				{
					// Six bytes for FOOT03.
					DataLayout.DataLayout.dbfHdr.foot03Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foot03Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foot03Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foot03Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOT04")==0)
				{
					// FOOT04's offset depends only on the recognised descriptors before it in the
					// header.
					DataLayout.DataLayout.dbfHdr.foot04Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foot04Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foot04Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foot04Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOOT05")==0)
				{
					// FOOT05 is the last numbered FOOT name. Example: at 1200 with width 2, the
					// next field starts at 1202, or 1205 with titles.
					DataLayout.DataLayout.dbfHdr.foot05Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foot05Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foot05Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foot05Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FILLER")==0)
				{
					// FILLER is recognised like any other name, so its width is counted in sOutLoc
					// and appears as a column title.
					DataLayout.DataLayout.dbfHdr.fillerLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.fillerLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.fillerLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.fillerLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ZIP_CODE")==0)
				{
					// ZIP_CODE has its own pair, separate from ZIPC and IZIPC.
					DataLayout.DataLayout.dbfHdr.zip_codeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.zip_codeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Eight bytes cover ZIP_CODE with its underscore.
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.zip_codeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.zip_codeLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"UPDATE_KEY")==0)
				{
					// UPDATE_KEY is ten characters, so ten bytes are written, the longest title
					// count in this method.
					DataLayout.DataLayout.dbfHdr.update_keyLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.update_keyLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 10);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.update_keyLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.update_keyLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ACTION")==0)
				{
					// ACTION fills actionLen and actionLoc. A width of 1 becomes 4 with titles.
					DataLayout.DataLayout.dbfHdr.actionLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.actionLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.actionLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.actionLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"REC_TYPE")==0)
				{
					// REC_TYPE is eight characters long. Example: at 1300 with width 1, the next
					// field starts at 1301.
					DataLayout.DataLayout.dbfHdr.rec_typeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.rec_typeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.rec_typeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.rec_typeLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"CARR_RT")==0)
				{
					// Seven bytes for CARR_RT.
					DataLayout.DataLayout.dbfHdr.carr_rtLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.carr_rtLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.carr_rtLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.carr_rtLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PRE_DIR")==0)
				{
					// PRE_DIR and POST_DIR are separate names, each placed by the order of its
					// descriptor in the header.
					DataLayout.DataLayout.dbfHdr.pre_dirLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.pre_dirLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.pre_dirLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.pre_dirLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"STR_NAME")==0)
				{
					// str_nameLoc is the offset reached after every earlier recognised field. A
					// wide field here moves all later ones by its full width.
					DataLayout.DataLayout.dbfHdr.str_nameLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.str_nameLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.str_nameLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.str_nameLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"SUFFIX")==0)
				{
					// SUFFIX fills suffixLen and suffixLoc. PAR_SUFFIX, tested later, is a
					// different name.
					DataLayout.DataLayout.dbfHdr.suffixLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.suffixLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.suffixLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.suffixLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"POST_DIR")==0)
				{
					// Eight bytes cover POST_DIR.
					DataLayout.DataLayout.dbfHdr.post_dirLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.post_dirLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.post_dirLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.post_dirLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PRIM_LOW")==0)
				{
					// PRIM_LOW, PRIM_HIGH and PRIM_CODE are three exact names. Example: PRIM_LOW
					// at 1400 with width 10 places the next field at 1410.
					DataLayout.DataLayout.dbfHdr.prim_lowLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.prim_lowLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.prim_lowLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.prim_lowLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PRIM_HIGH")==0)
				{
					// Nine bytes for PRIM_HIGH.
					DataLayout.DataLayout.dbfHdr.prim_highLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.prim_highLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.prim_highLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.prim_highLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PRIM_CODE")==0)
				{
					// PRIM_CODE fills prim_codeLen and prim_codeLoc. A width of 1 is stored as 4
					// with titles.
					DataLayout.DataLayout.dbfHdr.prim_codeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.prim_codeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.prim_codeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.prim_codeLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"SEC_NAME")==0)
				{
					// SEC_NAME has eight characters, so eight bytes are written.
					DataLayout.DataLayout.dbfHdr.sec_nameLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.sec_nameLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.sec_nameLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.sec_nameLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"UNIT")==0)
				{
					// UNIT matches only that four-letter name, so PUNIT, PUNIT2 and PAR_UNIT are
					// never taken here.
					DataLayout.DataLayout.dbfHdr.unitLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.unitLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.unitLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.unitLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"SEC_LOW")==0)
				{
					// SEC_LOW, SEC_HIGH and SEC_CODE follow the same pattern as the PRIM names.
					DataLayout.DataLayout.dbfHdr.sec_lowLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.sec_lowLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.sec_lowLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.sec_lowLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"SEC_HIGH")==0)
				{
					// Eight bytes for SEC_HIGH.
					DataLayout.DataLayout.dbfHdr.sec_highLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.sec_highLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.sec_highLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.sec_highLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"SEC_CODE")==0)
				{
					// sec_codeLoc is fixed before the +3, so the title characters are counted
					// after this field, not before it.
					DataLayout.DataLayout.dbfHdr.sec_codeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.sec_codeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.sec_codeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.sec_codeLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ADDON_LOW")==0)
				{
					// ADDON_LOW is a separate name from ADDON, so both can appear and each gets
					// its own offset.
					DataLayout.DataLayout.dbfHdr.addon_lowLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.addon_lowLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.addon_lowLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.addon_lowLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ADDON_HIGH")==0)
				{
					// Ten bytes for ADDON_HIGH.
					DataLayout.DataLayout.dbfHdr.addon_highLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.addon_highLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 10);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.addon_highLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.addon_highLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"BASE")==0)
				{
					// BASE fills baseLen and baseLoc. Example: at 1500 with width 1, the next
					// field starts at 1501.
					DataLayout.DataLayout.dbfHdr.baseLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.baseLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.baseLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.baseLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"LACS")==0)
				{
					// LACS matches only the four-letter name. LACS_RC and LACS_IND were tested
					// earlier.
					DataLayout.DataLayout.dbfHdr.lacsLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.lacsLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.lacsLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.lacsLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FINANCE")==0)
				{
					// Seven bytes for FINANCE.
					DataLayout.DataLayout.dbfHdr.financeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.financeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 7);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.financeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.financeLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"STATE")==0)
				{
					// STATE fills stateLen and stateLoc. A width of 2 is stored as 5 with titles.
					DataLayout.DataLayout.dbfHdr.stateLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.stateLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.stateLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.stateLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"COUNTY_NO")==0)
				{
					// COUNTY_NO reaches this branch because the COUNTY branch skipped it on its
					// underscore. It fills countyLen and countyLoc.
					DataLayout.DataLayout.dbfHdr.countyLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.countyLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Nine bytes cover COUNTY_NO.
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.countyLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.countyLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"CONGRESS")==0)
				{
					// CONGRESS has eight characters. Example: at 1600 with width 2, the next field
					// starts at 1602.
					DataLayout.DataLayout.dbfHdr.congressLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.congressLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.congressLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.congressLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"MUNI")==0)
				{
					// MUNI fills muniLen and muniLoc.
					DataLayout.DataLayout.dbfHdr.muniLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.muniLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.muniLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.muniLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"URBAN")==0)
				{
					// Five bytes for URBAN.
					DataLayout.DataLayout.dbfHdr.urbanLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.urbanLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.urbanLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.urbanLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"LAST_LINE")==0)
				{
					// LAST_LINE is nine characters. Its width is added to the running offset like
					// any other field.
					DataLayout.DataLayout.dbfHdr.last_lineLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.last_lineLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.last_lineLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.last_lineLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVHSA")==0)
				{
					// DPVHSA, DPVHSC, DPVHSF, DPVHSV and DPVHSX are five exact names, each with
					// its own pair.
					DataLayout.DataLayout.dbfHdr.dpvhsaLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvhsaLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvhsaLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvhsaLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVHSC")==0)
				{
					// dpvhscLoc takes the running offset before DPVHSC's width is added.
					DataLayout.DataLayout.dbfHdr.dpvhscLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvhscLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvhscLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvhscLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVHSF")==0)
				{
					// Six bytes for DPVHSF.
					DataLayout.DataLayout.dbfHdr.dpvhsfLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvhsfLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvhsfLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvhsfLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVHSV")==0)
				{
					// DPVHSV fills dpvhsvLen and dpvhsvLoc. A width of 1 becomes 4 with titles.
					DataLayout.DataLayout.dbfHdr.dpvhsvLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvhsvLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvhsvLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvhsvLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVHSX")==0)
				{
					// Example: DPVHSX at 1700 with width 1 places the next field at 1701 in the
					// fixed layout.
					DataLayout.DataLayout.dbfHdr.dpvhsxLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvhsxLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvhsxLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvhsxLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVAA")==0)
				{
					// DPVAA and DPVA1 below differ only in the last character; whole-name
					// comparison keeps them apart.
					DataLayout.DataLayout.dbfHdr.dpvaaLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvaaLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvaaLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvaaLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVA1")==0)
				{
					// Five bytes for DPVA1.
					DataLayout.DataLayout.dbfHdr.dpva1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpva1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpva1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpva1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVBB")==0)
				{
					// DPVBB fills dpvbbLen and dpvbbLoc.
					DataLayout.DataLayout.dbfHdr.dpvbbLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvbbLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvbbLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvbbLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVCC")==0)
				{
					// dpvccLoc is the offset reached after every earlier recognised descriptor.
					DataLayout.DataLayout.dbfHdr.dpvccLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvccLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvccLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvccLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVN1")==0)
				{
					// DPVN1 fills dpvn1Len and dpvn1Loc. A width of 1 is stored as 4 with titles.
					DataLayout.DataLayout.dbfHdr.dpvn1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvn1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvn1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvn1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVM1")==0)
				{
					// DPVM1 and DPVM3 are separate names, each with its own pair.
					DataLayout.DataLayout.dbfHdr.dpvm1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvm1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvm1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvm1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVM3")==0)
				{
					// Five bytes for DPVM3.
					DataLayout.DataLayout.dbfHdr.dpvm3Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvm3Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvm3Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvm3Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVP1")==0)
				{
					// DPVP1 and DPVP3 follow the same pattern as DPVM1 and DPVM3.
					DataLayout.DataLayout.dbfHdr.dpvp1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvp1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvp1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvp1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVP3")==0)
				{
					// Example: DPVP3 at 1800 with width 1 moves the running offset to 1801, or
					// 1804 with titles.
					DataLayout.DataLayout.dbfHdr.dpvp3Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvp3Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvp3Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvp3Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVRR")==0)
				{
					// DPVRR fills dpvrrLen and dpvrrLoc.
					DataLayout.DataLayout.dbfHdr.dpvrrLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvrrLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvrrLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvrrLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVR1")==0)
				{
					// dpvr1Loc is set before the width change. DPVR7 further down has its own
					// pair.
					DataLayout.DataLayout.dbfHdr.dpvr1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvr1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvr1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvr1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVF1")==0)
				{
					// Five bytes for DPVF1.
					DataLayout.DataLayout.dbfHdr.dpvf1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvf1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvf1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvf1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVG1")==0)
				{
					// DPVG1 fills dpvg1Len and dpvg1Loc. A width of 1 becomes 4 with titles.
					DataLayout.DataLayout.dbfHdr.dpvg1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvg1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvg1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvg1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVU1")==0)
				{
					// DPVU1's offset depends only on the recognised fields whose descriptors come
					// before it.
					DataLayout.DataLayout.dbfHdr.dpvu1Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvu1Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvu1Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvu1Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"MISC")==0)
				{
					// MISC fills miscLen and miscLoc; four bytes form its title.
					DataLayout.DataLayout.dbfHdr.miscLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.miscLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 4);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.miscLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.miscLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ERRORS")==0)
				{
					// ERRORS has six characters. Example: at 1900 with width 4, the next field
					// starts at 1904.
					DataLayout.DataLayout.dbfHdr.errorsLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.errorsLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 6);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.errorsLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.errorsLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PAR_PNUM")==0)
				{
					// The PAR_ names each fill their own pair. PAR_PNUM writes eight bytes.
					DataLayout.DataLayout.dbfHdr.par_pnumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.par_pnumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.par_pnumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.par_pnumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PAR_PNAME")==0)
				{
					// Nine bytes for PAR_PNAME.
					DataLayout.DataLayout.dbfHdr.par_pnameLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.par_pnameLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.par_pnameLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.par_pnameLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PAR_PREDIR")==0)
				{
					// PAR_PREDIR is ten characters, so its title uses ten bytes.
					DataLayout.DataLayout.dbfHdr.par_predirLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.par_predirLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 10);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.par_predirLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.par_predirLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PAR_SUFFIX")==0)
				{
					// PAR_SUFFIX is distinct from SUFFIX earlier; each keeps its own offset.
					DataLayout.DataLayout.dbfHdr.par_suffixLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.par_suffixLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 10);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.par_suffixLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.par_suffixLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PAR_PSTDIR")==0)
				{
					// par_pstdirLoc takes the running offset before this field's width is added.
					DataLayout.DataLayout.dbfHdr.par_pstdirLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.par_pstdirLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 10);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.par_pstdirLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.par_pstdirLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PAR_SNUM")==0)
				{
					// PAR_SNUM fills par_snumLen and par_snumLoc. A width of 8 becomes 11 with
					// titles.
					DataLayout.DataLayout.dbfHdr.par_snumLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.par_snumLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.par_snumLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.par_snumLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"PAR_UNIT")==0)
				{
					// The descriptor name PAR_UNIT fills the pair named par_sunit.
					DataLayout.DataLayout.dbfHdr.par_sunitLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.par_sunitLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						// Eight bytes for PAR_UNIT.
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.par_sunitLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.par_sunitLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"FOREIGNID")==0)
				{
					// FOREIGNID has nine characters. Example: at 2000 with width 20, the next
					// field starts at 2020.
					DataLayout.DataLayout.dbfHdr.foreignidLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.foreignidLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 9);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.foreignidLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.foreignidLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"ICOUNTRY")==0)
				{
					// ICOUNTRY fills icountryLen and icountryLoc.
					DataLayout.DataLayout.dbfHdr.icountryLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.icountryLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 8);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.icountryLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.icountryLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"POSTALCODE")==0)
				{
					// Ten bytes for POSTALCODE.
					DataLayout.DataLayout.dbfHdr.postalcodeLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.postalcodeLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 10);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.postalcodeLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.postalcodeLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVR7")==0)
				{
					// DPVR7 fills dpvr7Len and dpvr7Loc, separate from DPVR1 earlier.
					DataLayout.DataLayout.dbfHdr.dpvr7Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvr7Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvr7Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvr7Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVPB")==0)
				{
					// DPVPB is placed at the current running offset. A width of 1 is stored as 4
					// with titles.
					DataLayout.DataLayout.dbfHdr.dpvpbLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvpbLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvpbLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvpbLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPV_EXTEND")==0)
				{
					// The descriptor name DPV_EXTEND fills the pair named dpv_extended. Ten bytes,
					// the full name, are written.
					DataLayout.DataLayout.dbfHdr.dpv_extendedLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpv_extendedLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 10);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpv_extendedLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpv_extendedLen);
				}

				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVTA")==0)
				{
					// DPVTA fills dpvtaLen and dpvtaLoc.
					DataLayout.DataLayout.dbfHdr.dpvtaLen =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvtaLoc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvtaLen += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvtaLen);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVDN")==0)
				{
					// From here on the pairs are named with an underscore before Len and Loc, as
					// in dpvdn_Len; they are set the same way.
					DataLayout.DataLayout.dbfHdr.dpvdn_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvdn_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvdn_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvdn_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVNS")==0)
				{
					// DPVNS and DPVND below differ in the last letter, and each has its own pair.
					DataLayout.DataLayout.dbfHdr.dpvns_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvns_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvns_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvns_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVND")==0)
				{
					// Example: DPVND at 2100 with width 1 moves the offset to 2101, or to 2104
					// with titles.
					DataLayout.DataLayout.dbfHdr.dpvnd_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvnd_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvnd_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvnd_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVX1")==0)
				{
					// DPVX1 through DPVX7 are seven exact names, each filling its own dpvx?_ pair.
					DataLayout.DataLayout.dbfHdr.dpvx1_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvx1_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvx1_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvx1_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVX2")==0)
				{
					// dpvx2_Loc takes the running offset before DPVX2's width is added.
					DataLayout.DataLayout.dbfHdr.dpvx2_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvx2_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvx2_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvx2_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVX3")==0)
				{
					// Five bytes for DPVX3.
					DataLayout.DataLayout.dbfHdr.dpvx3_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvx3_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvx3_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvx3_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVX4")==0)
				{
					// DPVX4 fills dpvx4_Len and dpvx4_Loc. A width of 1 becomes 4 with titles.
					DataLayout.DataLayout.dbfHdr.dpvx4_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvx4_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvx4_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvx4_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVX5")==0)
				{
					// DPVX5's offset depends only on the recognised descriptors before it.
					DataLayout.DataLayout.dbfHdr.dpvx5_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvx5_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
 							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvx5_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvx5_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVX6")==0)
				{
					// DPVX6 fills dpvx6_Len and dpvx6_Loc.
					DataLayout.DataLayout.dbfHdr.dpvx6_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvx6_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvx6_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvx6_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVX7")==0)
				{
					// Example: DPVX7 at 2200 with width 1 leaves the next field at 2201.
					DataLayout.DataLayout.dbfHdr.dpvx7_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvx7_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvx7_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvx7_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPV01")==0)
				{
					// DPV01 through DPV05 each fill a dpv0?_ pair in the same way.
					DataLayout.DataLayout.dbfHdr.dpv01_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpv01_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpv01_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpv01_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPV02")==0)
				{
					// dpv02_Loc is set before the +3, so the title characters push only the later
					// fields.
					DataLayout.DataLayout.dbfHdr.dpv02_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpv02_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpv02_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpv02_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPV03")==0)
				{
					// Five bytes for DPV03.
					DataLayout.DataLayout.dbfHdr.dpv03_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpv03_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpv03_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpv03_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPV04")==0)
				{
					// DPV04 fills dpv04_Len and dpv04_Loc.
					DataLayout.DataLayout.dbfHdr.dpv04_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpv04_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpv04_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpv04_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPV05")==0)
				{
					// DPV05's width moves the running offset. A width of 1 moves it by 4 when its
					// title is written.
					DataLayout.DataLayout.dbfHdr.dpv05_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpv05_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpv05_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpv05_Len);
				}
				else if (String.Compare(Encoding.ASCII.GetString(outhdr,jj,11),"DPVPO")==0)
				{
					// DPVPO is the last name tested. A descriptor that does not match it or any
					// earlier name leaves sOutLoc unchanged.
					DataLayout.DataLayout.dbfHdr.dpvpo_Len =
						BitConverter.ToInt16(outhdr, jj+16);
					DataLayout.DataLayout.dbfHdr.dpvpo_Loc = sOutLoc;

					if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
					{
						sprFw.Write('"');
						sprFw.Write(outhdr, jj, 5);
						sprFw.Write('"');
						if (AddrMem.seperatorChar > 0)
							sprFw.Write((char)AddrMem.seperatorChar);
						else
							sprFw.Write('\t');

						DataLayout.DataLayout.dbfHdr.dpvpo_Len += 3;
					}
					sOutLoc = (short)(sOutLoc + DataLayout.DataLayout.dbfHdr.dpvpo_Len);
				}

				// Steps to the next descriptor and counts its 32 bytes off len.
				jj+=32;
				len-=32;
				// Stops when the next 32-byte descriptor would end past slen. With slen = 100, the
				// descriptors at 32 and 64 are read; then jj is 96, 128 > 100 ends the loop, and
				// the 4 trailing bytes are never read as a descriptor.
				if (jj+32>slen)
					break;
			}
			// Ends the title line with CR LF under the same three conditions that wrote the
			// titles, so no line ending is written when no titles were.
			if (AddrMem.outputFileNameGiven == 1 && AddrMem.seperatorChar > 0 && flag)
			{
				sprFw.Write('\r');
				sprFw.Write('\n');
			}
			// Two bytes for each record's line ending are added whenever a file name was given and
			// flag is true; unlike the titles, this does not depend on the separator. In the
			// running example, 66 becomes 68.
			if (AddrMem.outputFileNameGiven == 1 && flag)
				sOutLoc += 2;   // reclen
			// The record length is read from offset 10 of the header, where a dBase header stores
			// it in two bytes.
			DataLayout.DataLayout.dbfHdr.dbfTotal =
				BitConverter.ToInt16(outhdr, 10); // reclen
			// When a file name was given, the computed width replaces the header value whenever
			// they differ, so dbfTotal matches the Loc/Len layout built above, including the +3
			// for each field and the +2 line ending when they applied. Without a file name, the
			// header's own record length is kept.
			if (AddrMem.outputFileNameGiven == 1 &&
			    DataLayout.DataLayout.dbfHdr.dbfTotal != sOutLoc)
				DataLayout.DataLayout.dbfHdr.dbfTotal = sOutLoc;
		}


	}
}
