/*
 * Reads fields out of a fixed-width ASCII result record. Each getter slices bytes at the offset
 * and length held in the matching Loc and Len members of dbfHdr, decodes them as ASCII and trims
 * the text. Most fields have six getter forms. The ref form, the _AX form, the _S form and the
 * _S_AX form all read the instance buffer outRec, while the _ForMultiThread forms read a byte
 * array the caller passes in. The outRec-based getters share one buffer, so their results reflect
 * whatever record was last written into outRec, and that buffer must be filled before they are
 * called. The respn and retcc getters parse their fields as short numbers instead of returning
 * text.
 */
using System;
using System.Text;
using AddrCode.DataLayout;
using static AddrCode.DataLayout.DataLayout;
using System.Windows.Forms;

namespace TelreTix
{
	/// <summary>
    /// This Class interface is used for Getting the Output parameters from 
    /// the Matched record and thereby getting the geocodes of the 
    /// corresponding address.
	/// </summary>
	public partial class AddrCode6 : iAddrCode6
	{
        /// <summary>
        /// Writes the trimmed dadl3 text into the caller's variable. The slice runs from dadl3Loc
        /// through dadl3Loc + dadl3Len - 1; for example, with a location of 40 and a length of 6,
        /// bytes 40 to 45 holding "AB12  " yield "AB12". GetString throws if outRec is null or the
        /// slice runs past its end.
        /// </summary>
        public void AZGetResult_dadl3(ref string sdadl3)
		{
            // Trim strips spaces and other whitespace at both ends but not NUL bytes, so a field
            // padded with zeros keeps them as '\0' characters. Bytes above 0x7F decode as '?'.
            sdadl3 = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl3Loc,(int)dbfHdr.dadl3Len).Trim();          
		}

        /// <summary>
        /// Takes the same slice as the ref form but from outputRec, so it never reads the shared
        /// outRec. The passed buffer must follow the same dbfHdr layout, or the offsets point at
        /// the wrong bytes.
        /// </summary>
        public void AZGetResult_dadl3_ForMultiThread(ref string sdadl3, byte[] outputRec)
        {
            sdadl3 = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dadl3Loc, (int)dbfHdr.dadl3Len).Trim();
        }

		/// <summary>
		/// Returns the value instead of writing a ref argument; for the same outRec contents it
		/// gives exactly what AZGetResult_dadl3 writes.
		/// </summary>
		public string AZGetResult_dadl3_AX()
		{
            string sdadl3 = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl3Loc,(int)dbfHdr.dadl3Len).Trim();
            return sdadl3;
		}

		/// <summary>
		/// Gives the same result as the _AX form, since both read outRec at the dadl3 offsets.
		/// </summary>
		public string AZGetResult_dadl3_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl3Loc,(int)dbfHdr.dadl3Len).Trim();
		}
        /// <summary>
        /// Returns the dadl3 text from the supplied buffer. A field made up only of spaces comes
        /// back as an empty string, not null.
        /// </summary>
        public string AZGetResult_dadl3_S_ForMultiThread(byte[] outputRec)
        {
          return  Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dadl3Loc, (int)dbfHdr.dadl3Len).Trim();
        }
		  /// <summary>
		  /// Same slice and result as AZGetResult_dadl3_S.
		  /// </summary>
		  public string AZGetResult_dadl3_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl3Loc,(int)dbfHdr.dadl3Len).Trim();
		}

        /// <summary>
        /// The dadl1 getters follow the dadl3 pattern with dadl1Loc and dadl1Len. A field of only
        /// spaces returns an empty string.
        /// </summary>
        public void AZGetResult_dadl1(ref string sdadl1)
		{
            sdadl1 = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl1Loc,(int)dbfHdr.dadl1Len).Trim();
		}
        /// <summary>
        /// Reads from outputRec only; passing outRec itself gives the same result as
        /// AZGetResult_dadl1.
        /// </summary>
        public void AZGetResult_dadl1_ForMultiThread(ref string sdadl1,byte[] outputRec)
        {
            sdadl1 = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dadl1Loc, (int)dbfHdr.dadl1Len).Trim();
        }

		public string AZGetResult_dadl1_AX()
		{
            string sdadl1 = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl1Loc,(int)dbfHdr.dadl1Len).Trim();
			return sdadl1;
		}

		public string AZGetResult_dadl1_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl1Loc,(int)dbfHdr.dadl1Len).Trim();
		}
        /// <summary>
        /// Throws if outputRec is shorter than dadl1Loc + dadl1Len.
        /// </summary>
        public string AZGetResult_dadl1_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dadl1Loc, (int)dbfHdr.dadl1Len).Trim();
        }
		public string AZGetResult_dadl1_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl1Loc,(int)dbfHdr.dadl1Len).Trim();
		}

        /// <summary>
        /// Uses dadl2Loc and dadl2Len. None of the six dadl2 getters hard-codes a position, so
        /// changing those header members moves all of them together.
        /// </summary>
        public void AZGetResult_dadl2(ref string sdadl2)
		{
            sdadl2 = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl2Loc,(int)dbfHdr.dadl2Len).Trim();		
		}
        /// <summary>
        /// Works from the caller's buffer, so concurrent callers that each pass their own array
        /// don't share outRec.
        /// </summary>
        public void AZGetResult_dadl2_ForMultiThread(ref string sdadl2, byte[] outputRec)
        {
            sdadl2 = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dadl2Loc, (int)dbfHdr.dadl2Len).Trim();		
        }

		public string AZGetResult_dadl2_AX()
		{
            string sdadl2 = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl2Loc,(int)dbfHdr.dadl2Len).Trim();
			return sdadl2;
		}

		public string AZGetResult_dadl2_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl2Loc,(int)dbfHdr.dadl2Len).Trim();
		}
        public string AZGetResult_dadl2_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dadl2Loc, (int)dbfHdr.dadl2Len).Trim();
        }
		public string AZGetResult_dadl2_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dadl2Loc,(int)dbfHdr.dadl2Len).Trim();
		}

        /// <summary>
        /// The dlast field has only the ref, multithread and _AX forms; there is no _S variant.
        /// </summary>
        public void AZGetResult_dlast(ref string sdlast)
		{
            sdlast = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dlastLoc,(int)dbfHdr.dlastLen).Trim();		
		}
        /// <summary>
        /// Same slice as AZGetResult_dlast, taken from outputRec.
        /// </summary>
        public void AZGetResult_dlast_ForMultiThread(ref string sdlast,byte[] outputRec)
        {
            sdlast = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dlastLoc, (int)dbfHdr.dlastLen).Trim();
        }
		public string AZGetResult_dlast_AX()
		{
           string sdlast = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dlastLoc,(int)dbfHdr.dlastLen).Trim();
			return sdlast;
		}

        /// <summary>
        /// Slices the dprurb field from outRec; like dlast, it offers only three forms.
        /// </summary>
        public void AZGetResult_dprurb(ref string sdprurb)
		{
			sdprurb = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dprurbLoc,(int)dbfHdr.dprurbLen).Trim();		
		}
        public void AZGetResult_dprurb_ForMultiThread(ref string sdprurb, byte[] outputRec)
        {
            sdprurb = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dprurbLoc, (int)dbfHdr.dprurbLen).Trim();
        }
		public string AZGetResult_dprurb_AX()
		{
            string sdprurb = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dprurbLoc,(int)dbfHdr.dprurbLen).Trim();
			return sdprurb;
		}

        /// <summary>
        /// The dctys getters read dctysLoc and dctysLen and trim the result the same way as the
        /// other text fields.
        /// </summary>
        public void AZGetResult_dctys(ref string sdctys)
		{
            sdctys = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctysLoc,(int)dbfHdr.dctysLen).Trim();		
		}
        public void AZGetResult_dctys_ForMultiThread(ref string sdctys, byte[]outputRec)
        {
            sdctys = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dctysLoc, (int)dbfHdr.dctysLen).Trim();
        }

		public string AZGetResult_dctys_AX()
		{
            string sdctys = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctysLoc,(int)dbfHdr.dctysLen).Trim();
			return sdctys;
		}

		public string AZGetResult_dctys_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctysLoc,(int)dbfHdr.dctysLen).Trim();
		}
        public string AZGetResult_dctys_S_ForMultiThread(byte[]outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dctysLoc, (int)dbfHdr.dctysLen).Trim();
        }
		public string AZGetResult_dctys_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctysLoc,(int)dbfHdr.dctysLen).Trim();
		}

        /// <summary>
        /// The dstaa getters read the field described by dstasLoc and dstasLen. The method names
        /// and the header member names differ, so a search for one will not find the other.
        /// </summary>
        public void AZGetResult_dstaa(ref string sdstas)
		{
            sdstas = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dstasLoc,(int)dbfHdr.dstasLen).Trim();		
		}
        /// <summary>
        /// Uses the dstas offsets on the passed buffer, matching AZGetResult_dstaa.
        /// </summary>
        public void AZGetResult_dstaa_ForMultiThread(ref string sdstas, byte[] outputRec)
        {
            sdstas = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dstasLoc, (int)dbfHdr.dstasLen).Trim();

        }
		public string AZGetResult_dstaa_AX()
		{
            string sdstaa = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dstasLoc,(int)dbfHdr.dstasLen).Trim();
			return sdstaa;
		}
		public string AZGetResult_dstaa_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dstasLoc,(int)dbfHdr.dstasLen).Trim();
		}
        public string AZGetResult_dstaa_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dstasLoc, (int)dbfHdr.dstasLen).Trim();

        }
		public string AZGetResult_dstaa_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dstasLoc,(int)dbfHdr.dstasLen).Trim();
		}

        /// <summary>
        /// The dctya getters slice dctyaLoc and dctyaLen from outRec or from the passed buffer.
        /// </summary>
        public void AZGetResult_dctya(ref string sdctya)
		{
            sdctya = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctyaLoc,(int)dbfHdr.dctyaLen).Trim();		
		}
        public void AZGetResult_dctya_ForMultiThread(ref string sdctya, byte[] outputRec)
        {
            sdctya = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dctyaLoc, (int)dbfHdr.dctyaLen).Trim();
        }
		public string AZGetResult_dctya_AX()
		{
            string sdctya = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctyaLoc,(int)dbfHdr.dctyaLen).Trim();
			return sdctya;
		}

		public string AZGetResult_dctya_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctyaLoc,(int)dbfHdr.dctyaLen).Trim();
		}
        public string AZGetResult_dctya_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dctyaLoc, (int)dbfHdr.dctyaLen).Trim();
        }
		public string AZGetResult_dctya_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dctyaLoc,(int)dbfHdr.dctyaLen).Trim();
		}

        /// <summary>
        /// The abcty getters read abctyLoc and abctyLen; trailing spaces in the fixed-width field
        /// are removed.
        /// </summary>
        public void AZGetResult_abcty(ref string sabcty)
		{
            sabcty = Encoding.ASCII.GetString(outRec,(int)dbfHdr.abctyLoc,(int)dbfHdr.abctyLen).Trim();		
		}
        public void AZGetResult_abcty_ForMultiThread(ref string sabcty, byte[] outputRec)
        {
            sabcty = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.abctyLoc, (int)dbfHdr.abctyLen).Trim();
        }
		public string AZGetResult_abcty_AX()
		{
            string sabcty = Encoding.ASCII.GetString(outRec,(int)dbfHdr.abctyLoc,(int)dbfHdr.abctyLen).Trim();
			return sabcty;
		}
		public string AZGetResult_abcty_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.abctyLoc,(int)dbfHdr.abctyLen).Trim();
		}
        public string AZGetResult_abcty_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.abctyLoc, (int)dbfHdr.abctyLen).Trim();
        }
		public string AZGetResult_abcty_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.abctyLoc,(int)dbfHdr.abctyLen).Trim();
		}

        /// <summary>
        /// The result is text, not a number, so leading zeros survive; a field holding "01234"
        /// returns "01234".
        /// </summary>
        public void AZGetResult_zipc(ref string sizipc)
		{
            sizipc = Encoding.ASCII.GetString(outRec,(int)dbfHdr.zipcLoc,(int)dbfHdr.zipcLen).Trim();
		}
        /// <summary>
        /// Same zipc slice taken from outputRec.
        /// </summary>
        public void AZGetResult_zipc_ForMultiThread(ref string sizipc, byte[] outputRec)
        {
            sizipc = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.zipcLoc, (int)dbfHdr.zipcLen).Trim();
        }

		public string AZGetResult_zipc_AX()
		{
            string sizipc = Encoding.ASCII.GetString(outRec,(int)dbfHdr.zipcLoc,(int)dbfHdr.zipcLen).Trim();
			return sizipc;
		}

		public string AZGetResult_zipc_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.zipcLoc,(int)dbfHdr.zipcLen).Trim();
		}
        public string AZGetResult_zipc_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.zipcLoc, (int)dbfHdr.zipcLen).Trim();
        }
		public string AZGetResult_zipc_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.zipcLoc,(int)dbfHdr.zipcLen).Trim();
		}

        /// <summary>
        /// An addon field that is all spaces returns an empty string. Callers that need to tell
        /// "absent" from "present" must check for that.
        /// </summary>
        public void AZGetResult_addon(ref string saddon)
		{
            saddon = Encoding.ASCII.GetString(outRec,(int)dbfHdr.addonLoc,(int)dbfHdr.addonLen).Trim();
		}
        /// <summary>
        /// Reads addonLoc and addonLen from the caller's buffer instead of outRec.
        /// </summary>
        public void AZGetResult_addon_ForMultiThread(ref string saddon, byte[] outputRec)
        {
            saddon = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.addonLoc, (int)dbfHdr.addonLen).Trim();
        }
        public string AZGetResult_addon_AX()
		{
            string saddon = Encoding.ASCII.GetString(outRec,(int)dbfHdr.addonLoc,(int)dbfHdr.addonLen).Trim();
			return saddon;
		}

		public string AZGetResult_addon_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.addonLoc,(int)dbfHdr.addonLen).Trim();
		}
        public string AZGetResult_addon_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.addonLoc, (int)dbfHdr.addonLen).Trim();
        }
		public string AZGetResult_addon_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.addonLoc,(int)dbfHdr.addonLen).Trim();
		}

        /// <summary>
        /// The dpbc getters slice dpbcLoc and dpbcLen and trim the result.
        /// </summary>
        public void AZGetResult_dpbc(ref string sdpbc)
		{
            sdpbc = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dpbcLoc,(int)dbfHdr.dpbcLen).Trim();
		}
        public void AZGetResult_dpbc_ForMultiThread(ref string sdpbc, byte[] outputRec)
        {
            sdpbc = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dpbcLoc, (int)dbfHdr.dpbcLen).Trim();
        }
        public string AZGetResult_dpbc_AX()
		{
            string sdpbc = Encoding.ASCII.GetString(outRec,(int)dbfHdr.dpbcLoc,(int)dbfHdr.dpbcLen).Trim();
			return sdpbc;
		}

		public string AZGetResult_dpbc_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dpbcLoc,(int)dbfHdr.dpbcLen).Trim();
		}
        public string AZGetResult_dpbc_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.dpbcLoc, (int)dbfHdr.dpbcLen).Trim();
        }
		public string AZGetResult_dpbc_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.dpbcLoc,(int)dbfHdr.dpbcLen).Trim();
		}

        /// <summary>
        /// The cris getters read crisLoc and crisLen; every form trims in the same way.
        /// </summary>
        public void AZGetResult_cris(ref string scris)
		{
            scris = Encoding.ASCII.GetString(outRec,(int)dbfHdr.crisLoc,(int)dbfHdr.crisLen).Trim();
		}
        public void AZGetResult_cris_ForMultiThread(ref string scris, byte[] outputRec)
        {
            scris = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.crisLoc, (int)dbfHdr.crisLen).Trim();
        }
		public string AZGetResult_cris_AX()
		{
            string scris = Encoding.ASCII.GetString(outRec,(int)dbfHdr.crisLoc,(int)dbfHdr.crisLen).Trim();
			return scris;
		}

		public string AZGetResult_cris_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.crisLoc,(int)dbfHdr.crisLen).Trim();
		}
        public string AZGetResult_cris_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.crisLoc, (int)dbfHdr.crisLen).Trim();
        }
		public string AZGetResult_cris_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.crisLoc,(int)dbfHdr.crisLen).Trim();
		}

        /// <summary>
        /// The county_no getters read countyLoc and countyLen. The county_name getters below read
        /// county_noLoc and county_noLen, so the header member names don't line up with the method
        /// names.
        /// </summary>
        public void AZGetAddr_county_no(ref string scounty_no)
		{
            scounty_no= Encoding.ASCII.GetString(outRec,(int)dbfHdr.countyLoc,(int)dbfHdr.countyLen).Trim();
		}
        public void AZGetAddr_county_no_ForMultiThread(ref string scounty_no, byte[] outputRec)
        {
            scounty_no = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.countyLoc, (int)dbfHdr.countyLen).Trim();
        }
		public string AZGetAddr_county_no_AX()
		{
            string scounty_no = Encoding.ASCII.GetString(outRec,(int)dbfHdr.countyLoc,(int)dbfHdr.countyLen).Trim();
			return scounty_no;
		}

		public string AZGetAddr_county_no_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.countyLoc,(int)dbfHdr.countyLen).Trim();
		}
        public string AZGetAddr_county_no_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.countyLoc, (int)dbfHdr.countyLen).Trim();
        }
		public string AZGetAddr_county_no_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.countyLoc,(int)dbfHdr.countyLen).Trim();
		}

        /// <summary>
        /// Reads the slice at county_noLoc and county_noLen and trims it.
        /// </summary>
        public void AZGetAddr_county_name(ref string scounty_name)
		{
            scounty_name = Encoding.ASCII.GetString(outRec,(int)dbfHdr.county_noLoc,(int)dbfHdr.county_noLen).Trim();		
		}
        /// <summary>
        /// Same county_noLoc slice taken from outputRec.
        /// </summary>
        public void AZGetAddr_county_name_ForMultiThread(ref string scounty_name, byte[] outputRec)
        {
            scounty_name = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.county_noLoc, (int)dbfHdr.county_noLen).Trim();
        }
		public string AZGetAddr_county_name_AX()
		{
            string scounty_name = Encoding.ASCII.GetString(outRec,(int)dbfHdr.county_noLoc,(int)dbfHdr.county_noLen).Trim();
			return scounty_name;
		}

		public string AZGetAddr_county_name_S()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.county_noLoc,(int)dbfHdr.county_noLen).Trim();
		}
        public string AZGetAddr_county_name_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, (int)dbfHdr.county_noLoc, (int)dbfHdr.county_noLen).Trim();
        }
		public string AZGetAddr_county_name_S_AX()
		{
            return Encoding.ASCII.GetString(outRec,(int)dbfHdr.county_noLoc,(int)dbfHdr.county_noLen).Trim();
		}

        /// <summary>
        /// The rdi getters slice the field at fillerLoc and fillerLen. Only the ref, multithread
        /// and _AX forms exist.
        /// </summary>
        public void AZGetAddr_rdi(ref string rdi)
		{
            rdi = Encoding.ASCII.GetString(outRec, (int)dbfHdr.fillerLoc, (int)dbfHdr.fillerLen).Trim();
		}
        public void AZGetAddr_rdi_ForMultiThread(ref string rdi, byte[] outputRec)
        {
            rdi = Encoding.ASCII.GetString(outputRec, (int)dbfHdr.fillerLoc, (int)dbfHdr.fillerLen).Trim();
        }
		public string AZGetAddr_rdi_AX()
		{
            string rdi = Encoding.ASCII.GetString(outRec, (int)dbfHdr.fillerLoc, (int)dbfHdr.fillerLen).Trim();
			return rdi;
		}

		/// <summary>
		/// Returns the respn field as a short. A first byte that is a space or NUL gives 0 without
		/// parsing; otherwise the whole field is parsed. With a length of 2, the bytes "07" give 7,
		/// and "7 " also gives 7, because short.Parse accepts surrounding whitespace.
		/// </summary>
		public short AZGet_respn()
		{
			// Only the first byte is tested, so a field that starts with a space returns 0 even if
			// later bytes hold digits. A leading digit followed by NUL bytes passes the test and
			// makes short.Parse throw FormatException.
			if (outRec[(int)dbfHdr.respnLoc] == ' ' || outRec[(int)dbfHdr.respnLoc] == '\0')
			    return 0;
			else
				return short.Parse(Encoding.ASCII.GetString(outRec, (int)dbfHdr.respnLoc, (int)dbfHdr.respnLen));
		}
        /// <summary>
        /// Applies the same blank test and parse to a caller's buffer. Values above 32767 or below
        /// -32768 throw OverflowException.
        /// </summary>
        public short AZGet_respn_ForMultiThread(byte[] outputRec)
        {
            if (outputRec[(int)dbfHdr.respnLoc] == ' ' || outputRec[(int)dbfHdr.respnLoc] == '\0')
                return 0;
            else
                return short.Parse(Encoding.ASCII.GetString(outputRec, (int)dbfHdr.respnLoc, (int)dbfHdr.respnLen));
        }
		/// <summary>
		/// Returns the same value as AZGet_respn for the same outRec contents.
		/// </summary>
		public short AZGet_respn_AX()
		{
			if (outRec[(int)dbfHdr.respnLoc] == ' ' || outRec[(int)dbfHdr.respnLoc] == '\0')
				return 0;
			else
				return short.Parse(Encoding.ASCII.GetString(outRec, (int)dbfHdr.respnLoc, (int)dbfHdr.respnLen));
		}

		/// <summary>
		/// Parses retcc the same way as respn. A space or NUL first byte gives 0; otherwise
		/// short.Parse reads retccLen bytes using the current culture's number format.
		/// </summary>
		public short AZGet_retcc()
		{
			// Returning 0 for a blank field means a blank field and a literal "0" can't be told
			// apart by the caller.
			if (outRec[(int)dbfHdr.retccLoc] == ' ' || outRec[(int)dbfHdr.retccLoc] == '\0')
				return 0;
			else
				return short.Parse(Encoding.ASCII.GetString(outRec, (int)dbfHdr.retccLoc, (int)dbfHdr.retccLen));
		}
        /// <summary>
        /// Same test and parse on outputRec, leaving outRec untouched.
        /// </summary>
        public short AZGet_retcc_ForMultiThread(byte[] outputRec)
        {
            if (outputRec[(int)dbfHdr.retccLoc] == ' ' || outputRec[(int)dbfHdr.retccLoc] == '\0')
                return 0;
            else
                return short.Parse(Encoding.ASCII.GetString(outputRec, (int)dbfHdr.retccLoc, (int)dbfHdr.retccLen));
        }
		/// <summary>
		/// Identical to AZGet_retcc.
		/// </summary>
		public short AZGet_retcc_AX()
		{
			if (outRec[(int)dbfHdr.retccLoc] == ' ' || outRec[(int)dbfHdr.retccLoc] == '\0')
				return 0;
			else
				return short.Parse(Encoding.ASCII.GetString(outRec, (int)dbfHdr.retccLoc, (int)dbfHdr.retccLen));
		}

        /// <summary>
        /// Writes the trimmed text at lotnumLoc and lotnumLen into slot_num. This field has no
        /// return-value or multithread form, so it reads outRec only.
        /// </summary>
        public void AZGetResult_elot_num(ref string slot_num)
		{
			slot_num = Encoding.ASCII.GetString(outRec, (int)dbfHdr.lotnumLoc, (int)dbfHdr.lotnumLen).Trim();		
		}
	}
}
