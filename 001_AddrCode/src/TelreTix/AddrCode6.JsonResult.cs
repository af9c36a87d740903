/*
 * Turns one fixed-width address result record, held as raw bytes, into JSON text for AddrCode6.
 * GetJSONFormatResult works in two steps that must stay in this order. First it rewrites the
 * record in place, blanking bare double quotes and lone backslashes. Then it cuts each field out
 * at the offset and length held in the static layout AddrCode.DataLayout.DataLayout.dbfHdr and
 * appends it to a growing string as a "key": "value" pair. The multiAddress flag decides whether
 * the record is opened inside an Addr_Result array or written as a bare object.
 */
using System;
using System.Text;
using System.Management;
using System.Windows.Forms;
using Newtonsoft.Json;


//  Created from TelreTix COM DLL interface
namespace TelreTix
{
	public partial class AddrCode6 : iAddrCode6
	{
		/// <summary>
		/// Holds the nine ASCII bytes that may follow a backslash in a JSON escape: quote,
		/// backslash, slash, b, f, n, r, t and u. The cleaning loop looks up the byte after each
		/// backslash with Array.IndexOf, and a result of -1 means that backslash starts no escape.
		/// The backslash entry never matches there, because a doubled backslash is handled by the
		/// branch before the lookup. The field is static, so one array serves every instance and
		/// every call.
		/// </summary>
		private static readonly byte[] jsonEscapeChars = Encoding.ASCII.GetBytes("\"\\/bfnrtu");

		/// <summary>
		/// Builds the JSON text for one fixed-width result record. Each field is cut from outRec at
		/// the offset and length given by DataLayout.dbfHdr, decoded as ASCII, trimmed and written
		/// as a quoted string. outRec is changed in place by the quote-blanking pass below, so the
		/// caller's buffer no longer holds the original bytes afterwards. It must be at least as
		/// long as the largest Loc plus Len in the layout, or Encoding.ASCII.GetString throws
		/// ArgumentOutOfRangeException partway through and nothing is returned. The values are
		/// copied as they are; nothing here escapes them beyond blanking quotes and lone backslashes.
		/// </summary>
		private string GetJSONFormatResult(byte[] outRec, string recordid, bool multiAddress, Int16 moreAddresses)
		{
			// The backslash branch moves i forward inside the body, so the loop does not visit
			// every byte: the second byte of a doubled backslash is stepped over. For bytes 5C 5C
			// 78, i goes 0, then 1 inside the body, then 2 from the loop, and none of the three is
			// changed. Without that step, the second 5C would be seen as a lone backslash before
			// 78 and blanked, splitting the pair.
			int i;
			// Field values are placed between quote characters with no escaping, so a bare double
			// quote (0x22) inside a field would end the JSON string early. This pass replaces each
			// such byte with a space (0x20). A quote that already follows a backslash (0x5C) is
			// left alone, so an escaped \" passes through unchanged. For example, the bytes A B "
			// C become A B space C. A backslash that starts no escape is also replaced with a
			// space, so it cannot escape the closing quote of a field.
			for (i = 0; i < outRec.Length; i++)
			{
				// Only byte 0x22 enters this branch. Whether it is blanked depends on the byte
				// just before it, and that byte may belong to the previous field, because the pass
				// runs over the whole buffer and not field by field.
				if (outRec[i] == 0x22)
				{
					// Index 0 has no byte before it, so checking outRec[i - 1] here would read
					// outRec[-1] and throw IndexOutOfRangeException. A quote in the first byte of
					// the record is therefore always blanked.
					if (i == 0)
					{
						// The write goes straight into the caller's array. A space is used so that
						// the later Trim removes it whenever it lands at either end of a field.
						outRec[i] = 0x20;
					}
					else if ((outRec[i - 1]) != 0x5C)
					{
						// Reached for a quote whose preceding byte is anything but 0x5C. For
						// example, a field whose bytes are 22 41 42 43 22 (a quoted ABC), with no
						// backslash before it, becomes 20 41 42 43 20, and after Trim it is
						// written as ABC.
						outRec[i] = 0x20;
					}
				}
				else if (outRec[i] == 0x5C)
				{
					// Values hold the JSON text as it came in, so an escape (\\, \", \/, \b, \f,
					// \n, \r, \t, \u) is kept whole; only a lone backslash is blanked.
					if (i + 1 < outRec.Length && outRec[i + 1] == 0x5C)
						i++;
					else if (i + 1 == outRec.Length || Array.IndexOf(jsonEscapeChars, outRec[i + 1]) < 0)
						outRec[i] = 0x20;
				}
			}

			// Every later step appends to resp, so the output holds the keys in exactly the order
			// of the statements below. Moving a line moves its key in the JSON, whatever the Loc
			// values are.
			string resp = "";
			// When multiAddress is false, the text opens with {"Addr_Result":[{, so the record
			// becomes the first object in an array under that key. When it is true, only { is
			// written and the result is a bare object. In both cases this method writes only the
			// record's own closing brace, so with the wrapper the ] and } it opened are still open
			// when the string is returned.
			if (multiAddress != true)
				resp = "{" + '"' + "Addr_Result"  + '"' + ":" + "[" + "{";
			else
				resp = "{";

			// Each field line uses the eight-item format quote, key, quote, colon and space,
			// quote, value, quote, comma. The value is the slice of outRec from Loc for Len bytes,
			// decoded as ASCII (bytes above 0x7F become ?) and trimmed at both ends. For example,
			// with dadl3Len 10 and the slice 4D 41 49 4E 20 53 54 20 20 20, the text added is
			// "dadl3": "MAIN ST",. A Len of 0 gives an empty value.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dadl3", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dadl3Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dadl3Len).Trim(), '"', ",");
			// The output order is not the layout order: dadl3 is written before dadl1 and dadl2,
			// because only the order of these statements decides where a key appears.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dadl1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dadl1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dadl1Len).Trim(), '"', ",");
			// If a Loc plus Len runs past the end of outRec, the exception is thrown on that
			// field's line. The blanking pass has finished by then, so outRec stays changed even
			// though the call ends without a result.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dadl2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dadl2Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dadl2Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dlast", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dlastLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dlastLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dctys", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dctysLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dctysLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dstaa", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dstaaLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dstaaLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dctya", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dctyaLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dctyaLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "abcty", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.abctyLoc,AddrCode.DataLayout.DataLayout.dbfHdr.abctyLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "zipc", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.zipcLoc,AddrCode.DataLayout.DataLayout.dbfHdr.zipcLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "addon", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.addonLoc,AddrCode.DataLayout.DataLayout.dbfHdr.addonLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dpbc", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpbcLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpbcLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "cris", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.crisLoc,AddrCode.DataLayout.DataLayout.dbfHdr.crisLen).Trim(), '"', ",");
			// The key county_no reads the countyLoc and countyLen slot, and the next key,
			// county_name, reads county_noLoc and county_noLen. A change to either slot in the
			// layout shows up under the other key's partner name.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "county_no", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.countyLoc,AddrCode.DataLayout.DataLayout.dbfHdr.countyLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "county_name", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.county_noLoc,AddrCode.DataLayout.DataLayout.dbfHdr.county_noLen).Trim(), '"', ",");
			// Trim removes spaces, tabs and line breaks at the ends of a value, but not NUL bytes,
			// which are not whitespace. A slot padded with 0x00 keeps that padding in its value.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "respn", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.respnLoc,AddrCode.DataLayout.DataLayout.dbfHdr.respnLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "retcc", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.retccLoc,AddrCode.DataLayout.DataLayout.dbfHdr.retccLen).Trim(), '"', ",");
			// elot_num and elot_code read the lotnum and lotcode slots. The key text on each line
			// is a literal set apart from the slot it reads, so searching by key name does not
			// find the slot.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "elot_num", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.lotnumLoc,AddrCode.DataLayout.DataLayout.dbfHdr.lotnumLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "elot_code", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.lotcodeLoc,AddrCode.DataLayout.DataLayout.dbfHdr.lotcodeLen).Trim(), '"', ",");
			// LlkRc reads the lacs_rc slot, and LlkInd reads lacs_ind. The same lacs_ind slot is
			// read again further down for the key lacs, so those two keys carry the same trimmed
			// text.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "LlkRc", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.lacs_rcLoc,AddrCode.DataLayout.DataLayout.dbfHdr.lacs_rcLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "LlkInd", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.lacs_indLoc,AddrCode.DataLayout.DataLayout.dbfHdr.lacs_indLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "ppnum", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.ppnumLoc,AddrCode.DataLayout.DataLayout.dbfHdr.ppnumLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "psnum", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.psnumLoc,AddrCode.DataLayout.DataLayout.dbfHdr.psnumLen).Trim(), '"', ",");
			// The key prote is filled from the carr_rt slot. The nearby keys ppnum, psnum and
			// punit read slots of their own names.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "prote", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.carr_rtLoc,AddrCode.DataLayout.DataLayout.dbfHdr.carr_rtLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "punit", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.punitLoc,AddrCode.DataLayout.DataLayout.dbfHdr.punitLen).Trim(), '"', ",");
			// The three pairs ppre1/ppre2, psuf1/psuf2 and ppst1/ppst2 each read slots named the
			// same as their keys, one line per slot.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "ppre1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.ppre1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.ppre1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "ppre2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.ppre2Loc,AddrCode.DataLayout.DataLayout.dbfHdr.ppre2Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "psuf1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.psuf1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.psuf1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "psuf2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.psuf2Loc,AddrCode.DataLayout.DataLayout.dbfHdr.psuf2Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "ppst1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.ppst1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.ppst1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "ppst2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.ppst2Loc,AddrCode.DataLayout.DataLayout.dbfHdr.ppst2Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "ppnam", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.ppnamLoc,AddrCode.DataLayout.DataLayout.dbfHdr.ppnamLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "mpnum", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.mpnumLoc,AddrCode.DataLayout.DataLayout.dbfHdr.mpnumLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "msnum", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.msnumLoc,AddrCode.DataLayout.DataLayout.dbfHdr.msnumLen).Trim(), '"', ",");
			// The key pmb reads the pmbunit slot, while pmbnum reads the pmbnum slot of the same
			// name.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "pmb", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.pmbunitLoc,AddrCode.DataLayout.DataLayout.dbfHdr.pmbunitLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "pmbnum", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.pmbnumLoc,AddrCode.DataLayout.DataLayout.dbfHdr.pmbnumLen).Trim(), '"', ",");
			// JSON keys are case-sensitive, so the capital F in Footnotes and the mixed case of
			// stelnkInd are part of the output as written.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "Footnotes", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footnotesLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footnotesLen).Trim(), '"', ",");
			// The key is spelled stelnkInd, but the slot it reads is stelinkLoc and stelinkLen.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "stelnkInd", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.stelinkLoc,AddrCode.DataLayout.DataLayout.dbfHdr.stelinkLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "punit2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.punit2Loc,AddrCode.DataLayout.DataLayout.dbfHdr.punit2Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "psnum2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.psnum2Loc,AddrCode.DataLayout.DataLayout.dbfHdr.psnum2Len).Trim(), '"', ",");
			// The 26 keys A to Z, one per line, read the slots foota through footz in alphabetical
			// order. Each key is written as a single letter, with no prefix.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "A", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footaLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footaLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "B", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footbLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footbLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "C", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footcLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footcLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "D", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footdLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footdLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "E", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footeLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footeLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "F", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footfLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footfLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "G", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footgLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footgLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "H", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foothLoc,AddrCode.DataLayout.DataLayout.dbfHdr.foothLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "I", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footiLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footiLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "J", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footjLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footjLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "K", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footkLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footkLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "L", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footlLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footlLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "M", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footmLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footmLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "N", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footnLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footnLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "O", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footoLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footoLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "P", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footpLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footpLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "Q", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footqLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footqLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "R", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footrLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footrLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "S", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footsLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footsLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "T", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foottLoc,AddrCode.DataLayout.DataLayout.dbfHdr.foottLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "U", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footuLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footuLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "V", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footvLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footvLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "W", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footwLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footwLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "X", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footxLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footxLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "Y", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footyLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footyLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "Z", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.footzLoc,AddrCode.DataLayout.DataLayout.dbfHdr.footzLen).Trim(), '"', ",");
			// The keys 00 to 05 read foot00 through foot05. They are quoted strings like every
			// other key, so the leading zero is kept in the output.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "00", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foot00Loc,AddrCode.DataLayout.DataLayout.dbfHdr.foot00Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "01", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foot01Loc,AddrCode.DataLayout.DataLayout.dbfHdr.foot01Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "02", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foot02Loc,AddrCode.DataLayout.DataLayout.dbfHdr.foot02Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "03", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foot03Loc,AddrCode.DataLayout.DataLayout.dbfHdr.foot03Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "04", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foot04Loc,AddrCode.DataLayout.DataLayout.dbfHdr.foot04Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "05", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foot05Loc,AddrCode.DataLayout.DataLayout.dbfHdr.foot05Len).Trim(), '"', ",");
			// From rec_type to addon_high, each key matches the stem of the slot it reads.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "rec_type", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.rec_typeLoc,AddrCode.DataLayout.DataLayout.dbfHdr.rec_typeLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "pre_dir", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.pre_dirLoc,AddrCode.DataLayout.DataLayout.dbfHdr.pre_dirLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "str_name", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.str_nameLoc,AddrCode.DataLayout.DataLayout.dbfHdr.str_nameLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "suffix", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.suffixLoc,AddrCode.DataLayout.DataLayout.dbfHdr.suffixLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "post_dir", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.post_dirLoc,AddrCode.DataLayout.DataLayout.dbfHdr.post_dirLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "sec_name", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.sec_nameLoc,AddrCode.DataLayout.DataLayout.dbfHdr.sec_nameLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "unit", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.unitLoc,AddrCode.DataLayout.DataLayout.dbfHdr.unitLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "sec_low", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.sec_lowLoc,AddrCode.DataLayout.DataLayout.dbfHdr.sec_lowLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "sec_high", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.sec_highLoc,AddrCode.DataLayout.DataLayout.dbfHdr.sec_highLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "sec_code", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.sec_codeLoc,AddrCode.DataLayout.DataLayout.dbfHdr.sec_codeLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "addon_low", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.addon_lowLoc,AddrCode.DataLayout.DataLayout.dbfHdr.addon_lowLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "addon_high", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.addon_highLoc,AddrCode.DataLayout.DataLayout.dbfHdr.addon_highLen).Trim(), '"', ",");
			// This is the second read of lacs_indLoc and lacs_indLen, after LlkInd. Reading a slot
			// twice is possible because GetString only reads outRec and changes nothing.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "lacs", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.lacs_indLoc,AddrCode.DataLayout.DataLayout.dbfHdr.lacs_indLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "finance", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.financeLoc,AddrCode.DataLayout.DataLayout.dbfHdr.financeLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "state", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.stateLoc,AddrCode.DataLayout.DataLayout.dbfHdr.stateLen).Trim(), '"', ",");
			// congress_dist reads the congress slot, and the next key, municipality, reads the
			// muni slot.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "congress_dist", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.congressLoc,AddrCode.DataLayout.DataLayout.dbfHdr.congressLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "municipality", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.muniLoc,AddrCode.DataLayout.DataLayout.dbfHdr.muniLen).Trim(), '"', ",");
			// DPVA, DPVC, DPVF, DPVV and DPVX read the dpvhsa, dpvhsc, dpvhsf, dpvhsv and dpvhsx
			// slots, in that order.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVA", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsaLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsaLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVC", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhscLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhscLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVF", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsfLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsfLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVV", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsvLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsvLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVX", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsxLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvhsxLen).Trim(), '"', ",");
			// Each key from DPVfoot_AA on takes the part after its underscore from the slot name:
			// DPVfoot_AA reads dpvaa, DPVfoot_A1 reads dpva1, and so on.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_AA", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvaaLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvaaLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_A1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpva1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpva1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_BB", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvbbLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvbbLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_CC", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvccLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvccLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_N1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvn1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvn1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_M1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvm1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvm1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_M3", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvm3Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvm3Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_P1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvp1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvp1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_P3", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvp3Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvp3Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_RR", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvrrLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvrrLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_R1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvr1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvr1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_F1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvf1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvf1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_G1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvg1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvg1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_U1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvu1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvu1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_R7", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvr7Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvr7Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_PB", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvpbLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvpbLen).Trim(), '"', ",");
			// From DPVfoot_DN through DPVfoot_05, the slot names carry an underscore before Loc
			// and Len, as in dpvdn_Loc and dpvdn_Len, unlike the DPVfoot slots above.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_DN", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvdn_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvdn_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_NS", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvns_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvns_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_PO", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvpo_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvpo_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_ND", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvnd_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvnd_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_X1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx1_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx1_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_X2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx2_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx2_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_X3", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx3_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx3_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_X4", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx4_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx4_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_X5", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx5_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx5_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_X6", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx6_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx6_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_X7", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx7_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpvx7_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_01", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpv01_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpv01_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_02", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpv02_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpv02_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_03", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpv03_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpv03_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_04", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpv04_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpv04_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "DPVfoot_05", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dpv05_Loc,AddrCode.DataLayout.DataLayout.dbfHdr.dpv05_Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "misc", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.miscLoc,AddrCode.DataLayout.DataLayout.dbfHdr.miscLen).Trim(), '"', ",");
			// irecid reads RecnumLoc and RecnumLen, the only slot names in this method that start
			// with a capital letter.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "irecid", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.RecnumLoc,AddrCode.DataLayout.DataLayout.dbfHdr.RecnumLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "foreignid", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.foreignidLoc,AddrCode.DataLayout.DataLayout.dbfHdr.foreignidLen).Trim(), '"', ",");
			// The keys from iadl1 to icountry read slots with the same names. dprurb, placed among
			// them, reads its own dprurb slot.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "iadl1", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Loc,AddrCode.DataLayout.DataLayout.dbfHdr.iadl1Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "iadl2", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Loc,AddrCode.DataLayout.DataLayout.dbfHdr.iadl2Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "ictyi", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLoc,AddrCode.DataLayout.DataLayout.dbfHdr.ictyiLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "istai", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.istaiLoc,AddrCode.DataLayout.DataLayout.dbfHdr.istaiLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "izipc", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.izipcLoc,AddrCode.DataLayout.DataLayout.dbfHdr.izipcLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "iprurb", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.iprurbLoc,AddrCode.DataLayout.DataLayout.dbfHdr.iprurbLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "dprurb", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.dprurbLoc,AddrCode.DataLayout.DataLayout.dbfHdr.dprurbLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "iadl3", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.iadl3Loc,AddrCode.DataLayout.DataLayout.dbfHdr.iadl3Len).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "icountry", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.icountryLoc,AddrCode.DataLayout.DataLayout.dbfHdr.icountryLen).Trim(), '"', ",");
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "postalcode", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.postalcodeLoc,AddrCode.DataLayout.DataLayout.dbfHdr.postalcodeLen).Trim(), '"', ",");
			// rdi is the last key and reads the filler slot. Its format ends with } instead of a
			// comma, which closes the record object without a trailing comma, as in "postalcode":
			// "A1B","rdi": "X"}. A key added after it must take the } and give this line a comma.
			resp = resp +  string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", '"', "rdi", '"', ": ", '"',Encoding.ASCII.GetString(outRec,AddrCode.DataLayout.DataLayout.dbfHdr.fillerLoc,AddrCode.DataLayout.DataLayout.dbfHdr.fillerLen).Trim(), '"', "}");

			// The returned text holds only ASCII characters, because every literal is ASCII and
			// every value comes from Encoding.ASCII. After the return, outRec still holds the
			// blanked bytes, not the ones it held on entry.
			return resp;
		}
	}
}
