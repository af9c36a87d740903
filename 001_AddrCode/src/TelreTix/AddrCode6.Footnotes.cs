/*
 * Pulls fixed-width text fields out of a byte record by slicing it at offsets and lengths taken
 * from DataLayout.dbfHdr and decoding each slice as ASCII. Each field has three forms. The plain
 * getter and the _AX getter both read the instance buffer outRec. The _ForMultiThread getter reads
 * a byte array the caller passes in instead. The footnote and rec_type getters return the string,
 * while the plain and _ForMultiThread address getters from pre_dir onward write it into a ref
 * parameter and leave returning it to the _AX form. Nothing here trims, validates or caches, so
 * outRec must be filled before the instance-buffer forms are called, and each result reflects the
 * buffer's bytes at the moment of the call.
 */
using System.Text;
using AddrCode.DataLayout;

namespace TelreTix
{
    public partial class AddrCode6 : iAddrCode6
    {
        /// <summary>
        /// Reads footiLen bytes of outRec starting at footiLoc. For example, with a location of 40
        /// and a length of 3 it decodes bytes 40, 41 and 42 into a three-character string. ASCII
        /// maps one byte to one char, so the result is always exactly footiLen characters long,
        /// whatever the field holds.
        /// </summary>
        public string AZGetFoot_I()
        {
            // Encoding.ASCII turns any byte above 127 into '?'. GetString throws
            // ArgumentOutOfRangeException if footiLoc plus footiLen runs past the end of outRec,
            // so the layout values and the record size must agree.
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footiLoc, DataLayout.dbfHdr.footiLen);
        }

        /// <summary>
        /// Takes the same slice as AZGetFoot_I, but from outputRec rather than the outRec field, so
        /// a thread holding its own record does not depend on what another call last left in the
        /// instance buffer. A null outputRec makes GetString throw ArgumentNullException.
        /// </summary>
        public string AZGetFoot_I_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footiLoc, DataLayout.dbfHdr.footiLen);
        }

        /// <summary>
        /// Its body matches AZGetFoot_I exactly, so for the same state of outRec the two return the
        /// same string.
        /// </summary>
        public string AZGetFoot_I_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footiLoc, DataLayout.dbfHdr.footiLen);
        }

        /// <summary>
        /// Uses the footj offset and length. Like every getter here, it returns the full-width
        /// slice untouched, so a caller comparing it with a shorter value has to trim it first.
        /// </summary>
        public string AZGetFoot_J()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footjLoc, DataLayout.dbfHdr.footjLen);
        }

        /// <summary>
        /// Each _ForMultiThread getter depends only on its argument and the layout values; it
        /// neither reads nor writes outRec.
        /// </summary>
        public string AZGetFoot_J_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footjLoc, DataLayout.dbfHdr.footjLen);
        }

        public string AZGetFoot_J_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footjLoc, DataLayout.dbfHdr.footjLen);
        }

        /// <summary>
        /// A footkLen of zero yields an empty string rather than an error, as long as footkLoc is
        /// not past the end of the array.
        /// </summary>
        public string AZGetFoot_K()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footkLoc, DataLayout.dbfHdr.footkLen);
        }

        public string AZGetFoot_K_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footkLoc, DataLayout.dbfHdr.footkLen);
        }

        public string AZGetFoot_K_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footkLoc, DataLayout.dbfHdr.footkLen);
        }

        /// <summary>
        /// The letter in the name only selects which Loc/Len pair from dbfHdr is used; the decoding
        /// step is the same in every footnote getter.
        /// </summary>
        public string AZGetFoot_L()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footlLoc, DataLayout.dbfHdr.footlLen);
        }

        public string AZGetFoot_L_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footlLoc, DataLayout.dbfHdr.footlLen);
        }

        public string AZGetFoot_L_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footlLoc, DataLayout.dbfHdr.footlLen);
        }

        public string AZGetFoot_M()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footmLoc, DataLayout.dbfHdr.footmLen);
        }

        /// <summary>
        /// Passing a buffer shorter than the layout expects throws here just as it would for
        /// outRec, because the bounds come from dbfHdr, not from outputRec's own length.
        /// </summary>
        public string AZGetFoot_M_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footmLoc, DataLayout.dbfHdr.footmLen);
        }

        public string AZGetFoot_M_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footmLoc, DataLayout.dbfHdr.footmLen);
        }

        public string AZGetFoot_N()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footnLoc, DataLayout.dbfHdr.footnLen);
        }

        public string AZGetFoot_N_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footnLoc, DataLayout.dbfHdr.footnLen);
        }

        public string AZGetFoot_N_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footnLoc, DataLayout.dbfHdr.footnLen);
        }

        /// <summary>
        /// Reads footoLen bytes at footoLoc from outRec; the result keeps any spaces or other
        /// filler bytes the record stores in the field.
        /// </summary>
        public string AZGetFoot_O()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footoLoc, DataLayout.dbfHdr.footoLen);
        }

        public string AZGetFoot_O_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footoLoc, DataLayout.dbfHdr.footoLen);
        }

        public string AZGetFoot_O_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footoLoc, DataLayout.dbfHdr.footoLen);
        }

        public string AZGetFoot_P()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footpLoc, DataLayout.dbfHdr.footpLen);
        }

        public string AZGetFoot_P_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footpLoc, DataLayout.dbfHdr.footpLen);
        }

        public string AZGetFoot_P_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footpLoc, DataLayout.dbfHdr.footpLen);
        }

        /// <summary>
        /// Same slice-and-decode step on the footq offset and length; a record filled with a
        /// different layout would yield misaligned text with no error.
        /// </summary>
        public string AZGetFoot_Q()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footqLoc, DataLayout.dbfHdr.footqLen);
        }

        public string AZGetFoot_Q_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footqLoc, DataLayout.dbfHdr.footqLen);
        }

        public string AZGetFoot_Q_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footqLoc, DataLayout.dbfHdr.footqLen);
        }

        public string AZGetFoot_R()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footrLoc, DataLayout.dbfHdr.footrLen);
        }

        public string AZGetFoot_R_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footrLoc, DataLayout.dbfHdr.footrLen);
        }

        public string AZGetFoot_R_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footrLoc, DataLayout.dbfHdr.footrLen);
        }

        public string AZGetFoot_S()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footsLoc, DataLayout.dbfHdr.footsLen);
        }

        public string AZGetFoot_S_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footsLoc, DataLayout.dbfHdr.footsLen);
        }

        public string AZGetFoot_S_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footsLoc, DataLayout.dbfHdr.footsLen);
        }

        /// <summary>
        /// If two fields' ranges overlap in the layout, their getters return overlapping text,
        /// since each slice is taken on its own from the same buffer.
        /// </summary>
        public string AZGetFoot_T()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foottLoc, DataLayout.dbfHdr.foottLen);
        }

        public string AZGetFoot_T_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.foottLoc, DataLayout.dbfHdr.foottLen);
        }

        public string AZGetFoot_T_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foottLoc, DataLayout.dbfHdr.foottLen);
        }

        public string AZGetFoot_U()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footuLoc, DataLayout.dbfHdr.footuLen);
        }

        public string AZGetFoot_U_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footuLoc, DataLayout.dbfHdr.footuLen);
        }

        public string AZGetFoot_U_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footuLoc, DataLayout.dbfHdr.footuLen);
        }

        /// <summary>
        /// Reads the footv field from outRec; like its neighbours, it does no bounds check of its
        /// own and relies on GetString to reject an out-of-range slice.
        /// </summary>
        public string AZGetFoot_V()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footvLoc, DataLayout.dbfHdr.footvLen);
        }

        public string AZGetFoot_V_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footvLoc, DataLayout.dbfHdr.footvLen);
        }

        public string AZGetFoot_V_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footvLoc, DataLayout.dbfHdr.footvLen);
        }

        public string AZGetFoot_W()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footwLoc, DataLayout.dbfHdr.footwLen);
        }

        public string AZGetFoot_W_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footwLoc, DataLayout.dbfHdr.footwLen);
        }

        public string AZGetFoot_W_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footwLoc, DataLayout.dbfHdr.footwLen);
        }

        /// <summary>
        /// Decodes the footx slice of outRec. Calling it before the record has been loaded returns
        /// whatever bytes the buffer currently holds.
        /// </summary>
        public string AZGetFoot_X()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footxLoc, DataLayout.dbfHdr.footxLen);
        }

        public string AZGetFoot_X_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footxLoc, DataLayout.dbfHdr.footxLen);
        }

        public string AZGetFoot_X_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footxLoc, DataLayout.dbfHdr.footxLen);
        }

        public string AZGetFoot_Y()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footyLoc, DataLayout.dbfHdr.footyLen);
        }

        public string AZGetFoot_Y_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footyLoc, DataLayout.dbfHdr.footyLen);
        }

        public string AZGetFoot_Y_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footyLoc, DataLayout.dbfHdr.footyLen);
        }

        public string AZGetFoot_Z()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footzLoc, DataLayout.dbfHdr.footzLen);
        }

        public string AZGetFoot_Z_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.footzLoc, DataLayout.dbfHdr.footzLen);
        }

        public string AZGetFoot_Z_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.footzLoc, DataLayout.dbfHdr.footzLen);
        }

        /// <summary>
        /// The numbered footnotes use the same three-form pattern as the lettered ones, reading the
        /// foot00Loc and foot00Len pair.
        /// </summary>
        public string AZGetFoot_00()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot00Loc, DataLayout.dbfHdr.foot00Len);
        }

        public string AZGetFoot_00_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.foot00Loc, DataLayout.dbfHdr.foot00Len);
        }

        public string AZGetFoot_00_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot00Loc, DataLayout.dbfHdr.foot00Len);
        }

        public string AZGetFoot_01()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot01Loc, DataLayout.dbfHdr.foot01Len);
        }

        public string AZGetFoot_01_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.foot01Loc, DataLayout.dbfHdr.foot01Len);
        }

        public string AZGetFoot_01_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot01Loc, DataLayout.dbfHdr.foot01Len);
        }

        public string AZGetFoot_02()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot02Loc, DataLayout.dbfHdr.foot02Len);
        }

        public string AZGetFoot_02_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.foot02Loc, DataLayout.dbfHdr.foot02Len);
        }

        public string AZGetFoot_02_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot02Loc, DataLayout.dbfHdr.foot02Len);
        }

        /// <summary>
        /// Reads foot03 from outRec at the offset and length given by dbfHdr; the text is not
        /// parsed, even though the field name ends in digits.
        /// </summary>
        public string AZGetFoot_03()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot03Loc, DataLayout.dbfHdr.foot03Len);
        }

        public string AZGetFoot_03_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.foot03Loc, DataLayout.dbfHdr.foot03Len);
        }

        public string AZGetFoot_03_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot03Loc, DataLayout.dbfHdr.foot03Len);
        }

        public string AZGetFoot_04()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot04Loc, DataLayout.dbfHdr.foot04Len);
        }

        public string AZGetFoot_04_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.foot04Loc, DataLayout.dbfHdr.foot04Len);
        }

        public string AZGetFoot_04_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot04Loc, DataLayout.dbfHdr.foot04Len);
        }

        /// <summary>
        /// foot05 is the last footnote field; it follows the same pattern as the others.
        /// </summary>
        public string AZGetFoot_05()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot05Loc, DataLayout.dbfHdr.foot05Len);
        }

        public string AZGetFoot_05_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.foot05Loc, DataLayout.dbfHdr.foot05Len);
        }

        public string AZGetFoot_05_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.foot05Loc, DataLayout.dbfHdr.foot05Len);
        }

        /// <summary>
        /// Returns rec_typeLen characters from outRec at rec_typeLoc as text, not parsed, so any
        /// comparison against a code value is left to the caller.
        /// </summary>
        public string AZGetCharAddr_rec_type()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.rec_typeLoc, DataLayout.dbfHdr.rec_typeLen);
        }

        /// <summary>
        /// Reads rec_type from the caller's buffer instead of outRec, so it can be used on a record
        /// other than the one last loaded into the instance.
        /// </summary>
        public string AZGetCharAddr_rec_type_ForMultiThread(byte[] outputRec)
        {
            return Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.rec_typeLoc, DataLayout.dbfHdr.rec_typeLen);
        }

        public string AZGetCharAddr_rec_type_AX()
        {
            return Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.rec_typeLoc, DataLayout.dbfHdr.rec_typeLen);
        }

        /// <summary>
        /// Writes the decoded slice into spre_dir instead of returning it, so whatever the caller
        /// passed in is discarded. If GetString throws, the assignment never happens and spre_dir
        /// keeps its previous value.
        /// </summary>
        public void AZGetAddr_pre_dir(ref string spre_dir)
        {
            spre_dir = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.pre_dirLoc, DataLayout.dbfHdr.pre_dirLen);
        }

        /// <summary>
        /// Takes both the ref target and the record buffer; the slice comes from outputRec, and
        /// outRec is not touched.
        /// </summary>
        public void AZGetAddr_pre_dir_ForMultiThread(ref string spre_dir, byte[] outputRec)
        {
            spre_dir = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.pre_dirLoc, DataLayout.dbfHdr.pre_dirLen);
        }

        /// <summary>
        /// Gives a return-value form of AZGetAddr_pre_dir, reading the same outRec slice.
        /// </summary>
        public string AZGetAddr_pre_dir_AX()
        {
            var spre_dir = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.pre_dirLoc, DataLayout.dbfHdr.pre_dirLen);
            return spre_dir;
        }

        /// <summary>
        /// str_nameLen is used as the exact character count, so a name shorter than the field comes
        /// back with the rest of the field's bytes still attached.
        /// </summary>
        public void AZGetAddr_str_name(ref string sstr_name)
        {
            sstr_name = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.str_nameLoc, DataLayout.dbfHdr.str_nameLen);
        }

        /// <summary>
        /// Like the other ref getters, this overwrites sstr_name only after decoding succeeds, here
        /// from outputRec.
        /// </summary>
        public void AZGetAddr_str_name_ForMultiThread(ref string sstr_name, byte[] outputRec)
        {
            sstr_name = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.str_nameLoc, DataLayout.dbfHdr.str_nameLen);
        }

        public string AZGetAddr_str_name_AX()
        {
            var sstr_name = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.str_nameLoc, DataLayout.dbfHdr.str_nameLen);
            return sstr_name;
        }

        /// <summary>
        /// Copies the suffix field of outRec into ssuffix at its full width, str_name being handled
        /// the same way.
        /// </summary>
        public void AZGetAddr_suffix(ref string ssuffix)
        {
            ssuffix = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.suffixLoc, DataLayout.dbfHdr.suffixLen);
        }

        public void AZGetAddr_suffix_ForMultiThread(ref string ssuffix, byte[] outputRec)
        {
            ssuffix = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.suffixLoc, DataLayout.dbfHdr.suffixLen);
        }

        public string AZGetAddr_suffix_AX()
        {
            var ssuffix = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.suffixLoc, DataLayout.dbfHdr.suffixLen);
            return ssuffix;
        }

        /// <summary>
        /// Reads post_dir at post_dirLoc for post_dirLen bytes from outRec and assigns it to the
        /// ref argument.
        /// </summary>
        public void AZGetAddr_post_dir(ref string spost_dir)
        {
            spost_dir = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.post_dirLoc, DataLayout.dbfHdr.post_dirLen);
        }

        public void AZGetAddr_post_dir_ForMultiThread(ref string spost_dir, byte[] outputRec)
        {
            spost_dir = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.post_dirLoc, DataLayout.dbfHdr.post_dirLen);
        }

        public string AZGetAddr_post_dir_AX()
        {
            var spost_dir = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.post_dirLoc, DataLayout.dbfHdr.post_dirLen);
            return spost_dir;
        }

        /// <summary>
        /// Writes the sec_name slice of outRec into ssec_name; the decoded length is always
        /// sec_nameLen.
        /// </summary>
        public void AZGetAddr_sec_name(ref string ssec_name)
        {
            ssec_name = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_nameLoc, DataLayout.dbfHdr.sec_nameLen);
        }

        public void AZGetAddr_sec_name_ForMultiThread(ref string ssec_name, byte[] outputRec)
        {
            ssec_name = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.sec_nameLoc, DataLayout.dbfHdr.sec_nameLen);
        }

        public string AZGetAddr_sec_name_AX()
        {
            var ssec_name = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_nameLoc, DataLayout.dbfHdr.sec_nameLen);
            return ssec_name;
        }

        /// <summary>
        /// Decodes the unit field from outRec into sunit; a zero unitLen would give an empty
        /// string.
        /// </summary>
        public void AZGetAddr_unit(ref string sunit)
        {
            sunit = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.unitLoc, DataLayout.dbfHdr.unitLen);
        }

        public void AZGetAddr_unit_ForMultiThread(ref string sunit, byte[] outputRec)
        {
            sunit = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.unitLoc, DataLayout.dbfHdr.unitLen);
        }

        public string AZGetAddr_unit_AX()
        {
            var sunit = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.unitLoc, DataLayout.dbfHdr.unitLen);
            return sunit;
        }

        /// <summary>
        /// Returns sec_low as raw text; nothing here converts it to a number or checks it against
        /// sec_high, so any range test is done by the caller.
        /// </summary>
        public void AZGetAddr_sec_low(ref string ssec_low)
        {
            ssec_low = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_lowLoc, DataLayout.dbfHdr.sec_lowLen);
        }

        public void AZGetAddr_sec_low_ForMultiThread(ref string ssec_low, byte[] outputRec)
        {
            ssec_low = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.sec_lowLoc, DataLayout.dbfHdr.sec_lowLen);
        }

        public string AZGetAddr_sec_low_AX()
        {
            var ssec_low = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_lowLoc, DataLayout.dbfHdr.sec_lowLen);
            return ssec_low;
        }

        /// <summary>
        /// sec_high is read on its own, separately from sec_low, so the two can reflect different
        /// buffer states if outRec changes between the calls.
        /// </summary>
        public void AZGetAddr_sec_high(ref string ssec_high)
        {
            ssec_high = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_highLoc, DataLayout.dbfHdr.sec_highLen);
        }

        public void AZGetAddr_sec_high_ForMultiThread(ref string ssec_high, byte[] outputRec)
        {
            ssec_high = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.sec_highLoc, DataLayout.dbfHdr.sec_highLen);
        }

        public string AZGetAddr_sec_high_AX()
        {
            var ssec_high = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_highLoc, DataLayout.dbfHdr.sec_highLen);
            return ssec_high;
        }

        /// <summary>
        /// Writes sec_code from outRec into ssec_code using the sec_codeLoc and sec_codeLen layout
        /// pair.
        /// </summary>
        public void AZGetAddr_sec_code(ref string ssec_code)
        {
            ssec_code = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_codeLoc, DataLayout.dbfHdr.sec_codeLen);
        }

        public void AZGetAddr_sec_code_ForMultiThread(ref string ssec_code, byte[] outputRec)
        {
            ssec_code = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.sec_codeLoc, DataLayout.dbfHdr.sec_codeLen);
        }

        public string AZGetAddr_sec_code_AX()
        {
            var ssec_code = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.sec_codeLoc, DataLayout.dbfHdr.sec_codeLen);
            return ssec_code;
        }

        /// <summary>
        /// addon_low is the last field in this group; it is read with the same offset-and-length
        /// slicing as every field above.
        /// </summary>
        public void AZGetAddr_addon_low(ref string saddon_low)
        {
            saddon_low = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.addon_lowLoc, DataLayout.dbfHdr.addon_lowLen);
        }

        /// <summary>
        /// Reads addon_low from outputRec, so a thread that passes its own record gets that
        /// record's value, whatever outRec holds.
        /// </summary>
        public void AZGetAddr_addon_low_ForMultiThread(ref string saddon_low, byte[] outputRec)
        {
            saddon_low = Encoding.ASCII.GetString(outputRec, DataLayout.dbfHdr.addon_lowLoc, DataLayout.dbfHdr.addon_lowLen);
        }

        /// <summary>
        /// Return-value twin of AZGetAddr_addon_low, reading the same slice of outRec.
        /// </summary>
        public string AZGetAddr_addon_low_AX()
        {
            var saddon_low = Encoding.ASCII.GetString(outRec, DataLayout.dbfHdr.addon_lowLoc, DataLayout.dbfHdr.addon_lowLen);
            return saddon_low;
        }
    }
}
