/*
 * Reads single fixed-width fields out of a result record held as a byte array, finding each field
 * by an offset and length pair from dbfHdr and decoding its bytes as ASCII. Each field can be read
 * at least three ways: a form that reads the instance buffer outRec into a ref string, a
 * _ForMultiThread form that reads a buffer the caller passes in, and an _AX form that reads outRec
 * and returns the string. The forms that read outRec return whatever record that buffer holds when
 * they are called. The _ForMultiThread forms leave outRec alone and depend only on the array they
 * are given. Most accessors trim the decoded text, but the lot code, mpnum, stelink and all
 * footnote accessors return the raw padded field, and the ppnum accessors return a value only when
 * the mpnum field starts blank.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using log4net;
using System.Text;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;

using dbfHdr = AddrCode.DataLayout.DataLayout.dbfHdr;

namespace TelreTix
{
    public partial class AddrCode6 : iAddrCode6
    {
        #region for AXLOT ftn
        /// <summary>
        /// Reads the lot-number field from the caller's buffer outputRec instead of outRec.
        /// outputRec must hold at least lotnumLoc + lotnumLen bytes, or GetString throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void AZGetResult_elot_num_ForMultiThread(ref string slot_num, byte[] outputRec)
        {
            // Encoding.ASCII turns any byte above 0x7F into '?'. Trim then strips leading and
            // trailing whitespace, so a field of all spaces becomes an empty string.
            slot_num = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.lotnumLoc, (int)dbfHdr.lotnumLen)).Trim();
        }

        /// <summary>
        /// Reads the same lot-number field from the instance buffer outRec, so the result depends
        /// on what outRec holds at the time of the call.
        /// </summary>
        public String AZGetResult_elot_num_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lotnumLoc, (int)dbfHdr.lotnumLen)).Trim();
            return s;
        }

        // Get the lot number after parsing value
        public String AZGetResult_elot_num_S()
        {
            // Returns exactly the same string as AZGetResult_elot_num_AX, because both read outRec
            // at the same offset and length and both trim.
            return ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lotnumLoc, (int)dbfHdr.lotnumLen)).Trim();
        }

        /// <summary>
        /// Return-value form of the lot-number read for a buffer the caller owns. A null outputRec
        /// makes GetString throw ArgumentNullException.
        /// </summary>
        public String AZGetResult_elot_num_S_ForMultiThread(byte[] outputRec)
        {
            return ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.lotnumLoc, (int)dbfHdr.lotnumLen)).Trim();
        }

        public String AZGetResult_elot_num_S_AX()
        {
            return ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lotnumLoc, (int)dbfHdr.lotnumLen)).Trim();
        }
        // Get the lot code after parsing value
        public String AZGet_elot_code()
        {
            // The lot code is not trimmed, so the result is always lotcodeLen characters long and
            // keeps any padding spaces or zero bytes.
            return ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lotcodeLoc, (int)dbfHdr.lotcodeLen));
        }

        /// <summary>
        /// Untrimmed lot code read from the caller's buffer, so it is lotcodeLen characters like
        /// the outRec form.
        /// </summary>
        public String AZGet_elot_code_ForMultiThread(byte[] outputRec)
        {
            return ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.lotcodeLoc, (int)dbfHdr.lotcodeLen));
        }

        /// <summary>
        /// Returns the same untrimmed text as AZGet_elot_code.
        /// </summary>
        public String AZGet_elot_code_AX()
        {
            return ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lotcodeLoc, (int)dbfHdr.lotcodeLen));
        }

        /// <summary>
        /// Overwrites slacs_rc with the trimmed lacs_rc field of outRec, whatever value the caller
        /// passed in.
        /// </summary>
        public void AZGetLlkRc(ref string slacs_rc)
        {
            slacs_rc = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lacs_rcLoc, (int)dbfHdr.lacs_rcLen)).Trim();
        }

        /// <summary>
        /// Reads lacs_rc from outputRec, so several records can be decoded side by side without
        /// touching outRec.
        /// </summary>
        public void AZGetLlkRc_ForMultiThread(ref string slacs_rc, byte[] outputRec)
        {
            slacs_rc = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.lacs_rcLoc, (int)dbfHdr.lacs_rcLen)).Trim();
        }

        /// <summary>
        /// Return-value form of AZGetLlkRc over outRec.
        /// </summary>
        public String AZGetLlkRc_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lacs_rcLoc, (int)dbfHdr.lacs_rcLen)).Trim();
            return s;
        }

        /// <summary>
        /// Overwrites slacs_indc with the trimmed lacs_ind field of outRec.
        /// </summary>
        public void AZGetLlkInd(ref string slacs_indc)
        {
            slacs_indc = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lacs_indLoc, (int)dbfHdr.lacs_indLen)).Trim();
        }

        /// <summary>
        /// Same lacs_ind read over a buffer the caller supplies.
        /// </summary>
        public void AZGetLlkInd_ForMultiThread(ref string slacs_indc, byte[] outputRec)
        {
            slacs_indc = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.lacs_indLoc, (int)dbfHdr.lacs_indLen)).Trim();
        }

        /// <summary>
        /// Return-value form of AZGetLlkInd over outRec.
        /// </summary>
        public String AZGetLlkInd_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.lacs_indLoc, (int)dbfHdr.lacs_indLen)).Trim();
            return s;
        }
        #endregion

        /// <summary>
        /// Gives the ppnum field only when the first byte of the mpnum field is a space or a zero
        /// byte. For example, if mpnum begins with '4' (0x34), sppnum becomes "" and the ppnum
        /// bytes are never read. Only that one byte is tested, so an mpnum that begins with a space
        /// and has digits later still lets ppnum through.
        /// </summary>
        public void AZGetResult_ppnum(ref string sppnum)
        {
            // The byte is compared with the char ' ', and both are widened to int, so the test is
            // byte == 32 or byte == 0.
            if ((outRec[(int)dbfHdr.mpnumLoc] == ' ') || (outRec[(int)dbfHdr.mpnumLoc] == 0))
                sppnum = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppnumLoc, (int)dbfHdr.ppnumLen)).Trim();
            else
                sppnum = "";
        }

        /// <summary>
        /// Applies the same first-byte rule to outputRec. mpnum and ppnum come from that one
        /// buffer, so the test and the value always describe the same record.
        /// </summary>
        public void AZGetResult_ppnum_ForMultiThread(ref string sppnum, byte[] outputRec)
        {
            if ((outputRec[(int)dbfHdr.mpnumLoc] == ' ') || (outputRec[(int)dbfHdr.mpnumLoc] == 0))
                sppnum = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.ppnumLoc, (int)dbfHdr.ppnumLen)).Trim();
            else
                sppnum = "";
        }

        /// <summary>
        /// Return-value form of the ppnum rule over outRec.
        /// </summary>
        public String AZGetResult_ppnum_AX()
        {
            // s starts out empty, so the else branch below only restates that default.
            String s = "";
            if ((outRec[(int)dbfHdr.mpnumLoc] == ' ') || (outRec[(int)dbfHdr.mpnumLoc] == 0))
                s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppnumLoc, (int)dbfHdr.ppnumLen)).Trim();
            else
                s = "";
            // Returns "" whenever mpnum starts with anything other than a space or a zero byte.
            return s;
        }

        /// <summary>
        /// Overwrites spsnum with the trimmed psnum field of outRec.
        /// </summary>
        public void AZGetResult_psnum(ref string spsnum)
        {
            spsnum = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psnumLoc, (int)dbfHdr.psnumLen)).Trim();
        }

        /// <summary>
        /// psnum read from the caller's buffer.
        /// </summary>
        public void AZGetResult_psnum_ForMultiThread(ref string spsnum, byte[] outputRec)
        {
            spsnum = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.psnumLoc, (int)dbfHdr.psnumLen)).Trim();
        }

        /// <summary>
        /// Return-value form of the psnum read over outRec.
        /// </summary>
        public String AZGetResult_psnum_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psnumLoc, (int)dbfHdr.psnumLen)).Trim();
            return s;
        }

        /// <summary>
        /// sprote is filled from the field at carr_rtLoc and carr_rtLen, trimmed.
        /// </summary>
        public void AZGetResult_prote(ref string sprote)
        {
            sprote = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.carr_rtLoc, (int)dbfHdr.carr_rtLen)).Trim();
        }

        /// <summary>
        /// carr_rt field read from outputRec into sprote.
        /// </summary>
        public void AZGetResult_prote_ForMultiThread(ref string sprote, byte[] outputRec)
        {
            sprote = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.carr_rtLoc, (int)dbfHdr.carr_rtLen)).Trim();
        }

        /// <summary>
        /// Return-value form over outRec of the same carr_rt field.
        /// </summary>
        public String AZGetResult_prote_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.carr_rtLoc, (int)dbfHdr.carr_rtLen)).Trim();
            return s;
        }

        /// <summary>
        /// Overwrites spunit with the trimmed punit field of outRec.
        /// </summary>
        public void AZGetResult_punit(ref string spunit)
        {
            spunit = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.punitLoc, (int)dbfHdr.punitLen)).Trim();
        }

        /// <summary>
        /// punit read from the caller's buffer.
        /// </summary>
        public void AZGetResult_punit_ForMultiThread(ref string spunit, byte[] outputRec)
        {
            spunit = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.punitLoc, (int)dbfHdr.punitLen)).Trim();
        }

        /// <summary>
        /// Return-value form of the punit read.
        /// </summary>
        public String AZGetResult_punit_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.punitLoc, (int)dbfHdr.punitLen)).Trim();
            return s;
        }

        /// <summary>
        /// ppre1 and ppre2 are separate fields with their own offsets, and each is trimmed on its
        /// own.
        /// </summary>
        public void AZGetResult_ppre1(ref string sppre1)
        {
            sppre1 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppre1Loc, (int)dbfHdr.ppre1Len)).Trim();
        }

        public void AZGetResult_ppre1_ForMultiThread(ref string sppre1, byte[] outputRec)
        {
            // ppre1 read from outputRec.
            sppre1 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.ppre1Loc, (int)dbfHdr.ppre1Len)).Trim();
        }

        public String AZGetResult_ppre1_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppre1Loc, (int)dbfHdr.ppre1Len)).Trim();
            return s;
        }

        /// <summary>
        /// Trimmed ppre2 field of outRec.
        /// </summary>
        public void AZGetResult_ppre2(ref string sppre2)
        {
            sppre2 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppre2Loc, (int)dbfHdr.ppre2Len)).Trim();
        }

        /// <summary>
        /// ppre2 read from the caller's buffer.
        /// </summary>
        public void AZGetResult_ppre2_ForMultiThread(ref string sppre2, byte[] outputRec)
        {
            sppre2 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.ppre2Loc, (int)dbfHdr.ppre2Len)).Trim();
        }

        public String AZGetResult_ppre2_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppre2Loc, (int)dbfHdr.ppre2Len)).Trim();
            return s;
        }

        /// <summary>
        /// psuf1 follows the same trimmed pattern at the psuf1 offset.
        /// </summary>
        public void AZGetResult_psuf1(ref string spsuf1)
        {
            spsuf1 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psuf1Loc, (int)dbfHdr.psuf1Len)).Trim();
        }

        /// <summary>
        /// psuf1 read from outputRec.
        /// </summary>
        public void AZGetResult_psuf1_ForMultiThread(ref string spsuf1, byte[] outputRec)
        {
            spsuf1 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.psuf1Loc, (int)dbfHdr.psuf1Len)).Trim();
        }

        public String AZGetResult_psuf1_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psuf1Loc, (int)dbfHdr.psuf1Len)).Trim();
            return s;
        }

        /// <summary>
        /// Trimmed psuf2 field of outRec.
        /// </summary>
        public void AZGetResult_psuf2(ref string spsuf2)
        {
            spsuf2 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psuf2Loc, (int)dbfHdr.psuf2Len)).Trim();
        }

        /// <summary>
        /// psuf2 read from the caller's buffer.
        /// </summary>
        public void AZGetResult_psuf2_ForMultiThread(ref string spsuf2, byte[] outputRec)
        {
            spsuf2 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.psuf2Loc, (int)dbfHdr.psuf2Len)).Trim();
        }

        public String AZGetResult_psuf2_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psuf2Loc, (int)dbfHdr.psuf2Len)).Trim();
            return s;
        }

        /// <summary>
        /// Trimmed ppst1 field of outRec.
        /// </summary>
        public void AZGetResult_ppst1(ref string sppst1)
        {
            sppst1 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppst1Loc, (int)dbfHdr.ppst1Len)).Trim();
        }

        /// <summary>
        /// ppst1 read from outputRec.
        /// </summary>
        public void AZGetResult_ppst1_ForMultiThread(ref string sppst1, byte[] outputRec)
        {
            sppst1 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.ppst1Loc, (int)dbfHdr.ppst1Len)).Trim();
        }

        public String AZGetResult_ppst1_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppst1Loc, (int)dbfHdr.ppst1Len)).Trim();
            return s;
        }

        /// <summary>
        /// Trimmed ppst2 field of outRec.
        /// </summary>
        public void AZGetResult_ppst2(ref string sppst2)
        {
            sppst2 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppst2Loc, (int)dbfHdr.ppst2Len)).Trim();
        }

        /// <summary>
        /// ppst2 read from the caller's buffer.
        /// </summary>
        public void AZGetResult_ppst2_ForMultiThread(ref string sppst2, byte[] outputRec)
        {
            sppst2 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.ppst2Loc, (int)dbfHdr.ppst2Len)).Trim();
        }

        public String AZGetResult_ppst2_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppst2Loc, (int)dbfHdr.ppst2Len)).Trim();
            return s;
        }


        /// <summary>
        /// Trimmed ppnam field. Unlike ppnum, it is read with no check on mpnum.
        /// </summary>
        public void AZGetResult_ppnam(ref string sppnam)
        {
            sppnam = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppnamLoc, (int)dbfHdr.ppnamLen)).Trim();
        }

        /// <summary>
        /// ppnam read from outputRec.
        /// </summary>
        public void AZGetResult_ppnam_ForMultiThread(ref string sppnam, byte[] outputRec)
        {
            sppnam = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.ppnamLoc, (int)dbfHdr.ppnamLen)).Trim();
        }

        /// <summary>
        /// Return-value form of the ppnam read over outRec.
        /// </summary>
        public String AZGetResult_ppnam_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.ppnamLoc, (int)dbfHdr.ppnamLen)).Trim();
            return s;
        }
 
        /// <summary>
        /// mpnum is left untrimmed, so a blank field comes back as mpnumLen spaces, or zero
        /// characters, rather than as an empty string. A caller testing for emptiness must trim it
        /// or check its first character, as the ppnum accessors do on the raw byte.
        /// </summary>
        public void AZGetResult_mpnum(ref string mpnum)
        {
            mpnum = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.mpnumLoc, (int)dbfHdr.mpnumLen));
        }

        /// <summary>
        /// Untrimmed mpnum from the caller's buffer.
        /// </summary>
        public void AZGetResult_mpnum_ForMultiThread(ref string mpnum, byte[] outputRec)
        {
            mpnum = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.mpnumLoc, (int)dbfHdr.mpnumLen));
        }

        /// <summary>
        /// Return-value form of the untrimmed mpnum read.
        /// </summary>
        public String AZGetResult_mpnum_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.mpnumLoc, (int)dbfHdr.mpnumLen));
            return s;
        }
        
        /// <summary>
        /// msnum is trimmed, unlike mpnum.
        /// </summary>
        public void AZGetResult_msnum(ref string smsnum)
        {
            smsnum = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.msnumLoc, (int)dbfHdr.msnumLen)).Trim();
        }

        /// <summary>
        /// msnum read from outputRec.
        /// </summary>
        public void AZGetResult_msnum_ForMultiThread(ref string smsnum, byte[] outputRec)
        {
            smsnum = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.msnumLoc, (int)dbfHdr.msnumLen)).Trim();
        }

        public String AZGetResult_msnum_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.msnumLoc, (int)dbfHdr.msnumLen)).Trim();
            return s;
        }
        
        /// <summary>
        /// spmb is filled from the field at pmbunitLoc and pmbunitLen, trimmed.
        /// </summary>
        public void AZGetResult_pmb(ref string spmb)
        {
            spmb = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.pmbunitLoc, (int)dbfHdr.pmbunitLen)).Trim();
        }

        /// <summary>
        /// pmbunit field read from the caller's buffer.
        /// </summary>
        public void AZGetResult_pmb_ForMultiThread(ref string spmb, byte[] outputRec)
        {
            spmb = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.pmbunitLoc, (int)dbfHdr.pmbunitLen)).Trim();
        }

        public String AZGetResult_pmb_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.pmbunitLoc, (int)dbfHdr.pmbunitLen)).Trim();
            return s;
        }

        /// <summary>
        /// Trimmed pmbnum field of outRec, a separate field from pmbunit.
        /// </summary>
        public void AZGetResult_pmbnum(ref string spmbnum)
        {
            spmbnum = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.pmbnumLoc, (int)dbfHdr.pmbnumLen)).Trim();
        }
        /// <summary>
        /// pmbnum read from outputRec.
        /// </summary>
        public void AZGetResult_pmbnum_ForMultiThread(ref string spmbnum, byte[] outputRec)
        {
            spmbnum = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.pmbnumLoc, (int)dbfHdr.pmbnumLen)).Trim();
        }
        /// <summary>
        /// Return-value form of the pmbnum read.
        /// </summary>
        public String AZGetResult_pmbnum_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.pmbnumLoc, (int)dbfHdr.pmbnumLen)).Trim();
            return s;
        }
        #region Footnotes
        /// <summary>
        /// Returns the whole footnotes area untrimmed, one character per byte. Index i in the
        /// string therefore matches byte footnotesLoc + i in the record.
        /// </summary>
        public String AZGetFootnotes()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footnotesLoc, (int)dbfHdr.footnotesLen);
        }
        /// <summary>
        /// Untrimmed footnotes area read from the caller's buffer.
        /// </summary>
        public String AZGetFootnotes_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footnotesLoc, (int)dbfHdr.footnotesLen);
        }
        /// <summary>
        /// Same untrimmed footnotes read as AZGetFootnotes.
        /// </summary>
        public String AZGetFootnotes_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footnotesLoc, (int)dbfHdr.footnotesLen);
        }
        #endregion
        /// <summary>
        /// Reads no record: stelinkfoot is always set to a single space.
        /// </summary>
        public void AZGetResult_stelnkfoot(ref string stelinkfoot)
        {
            stelinkfoot = " ";
        }
        /// <summary>
        /// outputRec is accepted but not read, and the result is always a single space.
        /// </summary>
        public void AZGetResult_stelnkfoot_ForMultiThread(ref string stelinkfoot, byte[] outputRec)
        {
            stelinkfoot = " ";
        }
        /// <summary>
        /// Returns a single space whatever outRec holds.
        /// </summary>
        public String AZGetResult_stelnkfoot_AX()
        {
            string s = " ";
            return s;
        }
        /// <summary>
        /// The stelink field is returned untrimmed, so its length is always stelinkLen.
        /// </summary>
        public void AZGetResult_stelnkInd(ref string stelinkInd)
        {
            stelinkInd = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.stelinkLoc, (int)dbfHdr.stelinkLen));
        }
        /// <summary>
        /// Untrimmed stelink field from outputRec.
        /// </summary>
        public void AZGetResult_stelnkInd_ForMultiThread(ref string stelinkInd, byte[] outputRec)
        {
            stelinkInd = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.stelinkLoc, (int)dbfHdr.stelinkLen));
        }
        
        /// <summary>
        /// Return-value form of the untrimmed stelink read.
        /// </summary>
        public String AZGetResult_stelnkInd_AX()
        {
            string s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.stelinkLoc, (int)dbfHdr.stelinkLen));
            return s;
        }
        
        /// <summary>
        /// Trimmed punit2 field, stored apart from punit.
        /// </summary>
        public void AZGetResult_punit2(ref string spunit2)
        {
            spunit2 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.punit2Loc, (int)dbfHdr.punit2Len)).Trim();
        }

        /// <summary>
        /// punit2 read from the caller's buffer.
        /// </summary>
        public void AZGetResult_punit2_ForMultiThread(ref string spunit2, byte[] outputRec)
        {
            spunit2 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.punit2Loc, (int)dbfHdr.punit2Len)).Trim();
        }

        public String AZGetResult_punit2_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.punit2Loc, (int)dbfHdr.punit2Len)).Trim();
            return s;
        }

        /// <summary>
        /// Trimmed psnum2 field, stored apart from psnum.
        /// </summary>
        public void AZGetResult_psnum2(ref string spsnum2)
        {
            spsnum2 = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psnum2Loc, (int)dbfHdr.psnum2Len)).Trim();
        }

        /// <summary>
        /// psnum2 read from outputRec.
        /// </summary>
        public void AZGetResult_psnum2_ForMultiThread(ref string spsnum2, byte[] outputRec)
        {
            spsnum2 = ((String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.psnum2Loc, (int)dbfHdr.psnum2Len)).Trim();
        }

        /// <summary>
        /// Return-value form of the psnum2 read over outRec.
        /// </summary>
        public String AZGetResult_psnum2_AX()
        {
            String s;
            s = ((String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.psnum2Loc, (int)dbfHdr.psnum2Len)).Trim();
            return s;
        }
        #region Footnote columns
        /// <summary>
        /// The eight footnote column accessors, A through H, each return their raw field untrimmed
        /// and differ only in the dbfHdr offset and length they use.
        /// </summary>
        public String AZGetFoot_A()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footaLoc, (int)dbfHdr.footaLen);
        }
        /// <summary>
        /// Column A read from the caller's buffer.
        /// </summary>
        public String AZGetFoot_A_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footaLoc, (int)dbfHdr.footaLen);
        }
        public String AZGetFoot_A_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footaLoc, (int)dbfHdr.footaLen);
        }
        /// <summary>
        /// Column B, untrimmed, from outRec.
        /// </summary>
        public String AZGetFoot_B()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footbLoc, (int)dbfHdr.footbLen);
        }
        /// <summary>
        /// Column B read from outputRec.
        /// </summary>
        public String AZGetFoot_B_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footbLoc, (int)dbfHdr.footbLen);
        }
        public String AZGetFoot_B_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footbLoc, (int)dbfHdr.footbLen);
        }
        /// <summary>
        /// Column C, untrimmed.
        /// </summary>
        public String AZGetFoot_C()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footcLoc, (int)dbfHdr.footcLen);
        }
        /// <summary>
        /// Column C read from the caller's buffer.
        /// </summary>
        public String AZGetFoot_C_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footcLoc, (int)dbfHdr.footcLen);
        }
        public String AZGetFoot_C_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footcLoc, (int)dbfHdr.footcLen);
        }
        /// <summary>
        /// Column D, untrimmed.
        /// </summary>
        public String AZGetFoot_D()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footdLoc, (int)dbfHdr.footdLen);
        }
        /// <summary>
        /// Column D read from outputRec.
        /// </summary>
        public String AZGetFoot_D_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footdLoc, (int)dbfHdr.footdLen);
        }
        public String AZGetFoot_D_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footdLoc, (int)dbfHdr.footdLen);
        }
        /// <summary>
        /// Column E, untrimmed.
        /// </summary>
        public String AZGetFoot_E()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footeLoc, (int)dbfHdr.footeLen);
        }
        public String AZGetFoot_E_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footeLoc, (int)dbfHdr.footeLen);
        }
        public String AZGetFoot_E_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footeLoc, (int)dbfHdr.footeLen);
        }
        /// <summary>
        /// Column F, untrimmed.
        /// </summary>
        public String AZGetFoot_F()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footfLoc, (int)dbfHdr.footfLen);
        }
        /// <summary>
        /// Column F read from the caller's buffer.
        /// </summary>
        public String AZGetFoot_F_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footfLoc, (int)dbfHdr.footfLen);
        }
        public String AZGetFoot_F_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footfLoc, (int)dbfHdr.footfLen);
        }
        /// <summary>
        /// Column G, untrimmed.
        /// </summary>
        public String AZGetFoot_G()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footgLoc, (int)dbfHdr.footgLen);
        }
        public String AZGetFoot_G_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.footgLoc, (int)dbfHdr.footgLen);
        }
        public String AZGetFoot_G_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.footgLoc, (int)dbfHdr.footgLen);
        }
        /// <summary>
        /// Column H, untrimmed.
        /// </summary>
        public String AZGetFoot_H()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.foothLoc, (int)dbfHdr.foothLen);
        }
        /// <summary>
        /// Column H read from outputRec, which must reach at least foothLoc + foothLen bytes.
        /// </summary>
        public String AZGetFoot_H_ForMultiThread(byte[] outputRec)
        {
            return (String)Encoding.ASCII.GetString(outputRec, (int)dbfHdr.foothLoc, (int)dbfHdr.foothLen);
        }
        /// <summary>
        /// Return-value form of column H over outRec.
        /// </summary>
        public String AZGetFoot_H_AX()
        {
            return (String)Encoding.ASCII.GetString(outRec, (int)dbfHdr.foothLoc, (int)dbfHdr.foothLen);
        }
        #endregion
    }
}
