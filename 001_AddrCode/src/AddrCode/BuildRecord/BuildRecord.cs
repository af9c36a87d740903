using System;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.Parser;

namespace AddrCode.BuildRecord
{
    /// <summary>
    /// Writes the coded result into the output record at the template's field locations
    /// (DataLayout.dbfHdr). A field the template does not hold has length 0 and is passed over.
    /// UpdateParseInfo has already blanked the record and laid the parsed fields into it.
    /// </summary>
    public static class BuildRecord
    {
        /// <summary>The DPV flag tables (door not accessible, non-secure, throwback, non-delivery days), when open.</summary>
        public static TelreTix.records.ExtraHashTableInterface ExtraFlags;

        public static void UpdateRecord(DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.ACCU_INREC inRec, DataLayout.DataLayout.AccuMatchingData md, ref byte[] outRec, DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] zipStruct, DataLayout.DataLayout.AccuInputData info)
        {
            // A record whose arrays were never set is initialized first, so the field reads below
            // do not meet null.
            if (rec.zip_code == null) rec.Init();
            // A blank or NUL first add-on character counts as not coded. Every block guarded by
            // coded then writes nothing, and the parsed input is used instead.
            bool coded = rec.addon_low[0] != ' ' && rec.addon_low[0] != 0;
            string zip = Text(rec.zip_code);
            string addon = coded ? Text(rec.addon_low) : "";

            // input fields
            Put(outRec, DataLayout.DataLayout.dbfHdr.RecnumLoc, DataLayout.DataLayout.dbfHdr.RecnumLen, Text(inRec.RecNumber, inRec.RecLen));
            Put(outRec, DataLayout.DataLayout.dbfHdr.iadl1Loc, DataLayout.DataLayout.dbfHdr.iadl1Len, Text(inRec.iadl1, inRec.iadl1Len));
            Put(outRec, DataLayout.DataLayout.dbfHdr.iadl2Loc, DataLayout.DataLayout.dbfHdr.iadl2Len, Text(inRec.iadl2, inRec.iadl2Len));
            Put(outRec, DataLayout.DataLayout.dbfHdr.iadl3Loc, DataLayout.DataLayout.dbfHdr.iadl3Len, Text(inRec.iadl3, inRec.iadl3Len));
            Put(outRec, DataLayout.DataLayout.dbfHdr.ictyiLoc, DataLayout.DataLayout.dbfHdr.ictyiLen, Text(inRec.ictyi, inRec.ictyiLen));
            Put(outRec, DataLayout.DataLayout.dbfHdr.istaiLoc, DataLayout.DataLayout.dbfHdr.istaiLen, Text(inRec.istai, inRec.istaiLen));
            Put(outRec, DataLayout.DataLayout.dbfHdr.izipcLoc, DataLayout.DataLayout.dbfHdr.izipcLen, Text(inRec.izipc, inRec.izipcLen));
            Put(outRec, DataLayout.DataLayout.dbfHdr.iprurbLoc, DataLayout.DataLayout.dbfHdr.iprurbLen, Text(inRec.iprurb, inRec.iprurbLen));
            Put(outRec, DataLayout.DataLayout.dbfHdr.foreignidLoc, DataLayout.DataLayout.dbfHdr.foreignidLen, Text(inRec.foreignid, inRec.foreignidLen));
            Put(outRec, DataLayout.DataLayout.dbfHdr.icountryLoc, DataLayout.DataLayout.dbfHdr.icountryLen, Text(inRec.icountry, inRec.icountryLen));

            // delivery address line: the matched record's parts, else the parsed parts
            string line;
            if (coded)
            {
                // the house and unit numbers are the input's unless the match changed them
                CAccuParser.AccuAddrRecord p = CAccuParser.m_rAccuAddrRecord;
                // The house and unit numbers fall back to the parsed ones when the match left them
                // empty.
                string prim = Text(rec.prim_in).Length > 0 ? Text(rec.prim_in) : Text(p.ppnumA);
                string sec = Text(rec.sec_in).Length > 0 ? Text(rec.sec_in) : Text(p.psnumA);
                // A parsed unit word is used only when there is a secondary number, so a unit
                // without a number is dropped.
                string unit = Text(rec.unit).Length > 0 ? Text(rec.unit) : (sec.Length > 0 ? Chars(p.punit) : "");
                line = Join(prim, Text(rec.pre_dir), Text(rec.str_name), Text(rec.suffix), Text(rec.post_dir), unit, sec);
            }
            else
            {
                CAccuParser.AccuAddrRecord p = CAccuParser.m_rAccuAddrRecord;
                string name = Chars(p.ppnam);
                // A PO box keeps only name and number, as in "PO BOX 12". Rural and highway routes
                // get "BOX" between, so RR 2 with number 5 becomes "RR 2 BOX 5".
                if (name == "PO BOX")
                    line = Join(name, Text(p.ppnumA));
                else if (name.StartsWith("RR ") || name.StartsWith("HC "))
                    line = Join(name, "BOX", Text(p.ppnumA));
                else
                    line = Join(Text(p.ppnumA), Chars(p.ppre1), name, Chars(p.psuf1), Chars(p.ppst1), Chars(p.punit), Text(p.psnumA));
            }
            Put(outRec, DataLayout.DataLayout.dbfHdr.dadl1Loc, DataLayout.DataLayout.dbfHdr.dadl1Len, line);
            Put(outRec, DataLayout.DataLayout.dbfHdr.dadl2Loc, DataLayout.DataLayout.dbfHdr.dadl2Len, Text(inRec.iadl2, inRec.iadl2Len).ToUpperInvariant());
            Put(outRec, DataLayout.DataLayout.dbfHdr.dadl3Loc, DataLayout.DataLayout.dbfHdr.dadl3Len, Text(inRec.iadl3, inRec.iadl3Len).ToUpperInvariant());

            // last line
            string city = AddrMem.AddrMem.recData.sCity ?? "";
            string state = AddrMem.AddrMem.recData.sState ?? "";
            // The matched city and state replace the recData ones only if rec.index falls inside
            // zipStruct and that entry's city has a nonzero first byte.
            if (coded && zipStruct != null && rec.index >= 0 && rec.index < zipStruct.Length && zipStruct[rec.index].output_cityst != null && zipStruct[rec.index].output_cityst[0] != 0)
            {
                city = Text(zipStruct[rec.index].output_cityst);
                state = Text(zipStruct[rec.index].output_State);
            }
            Put(outRec, DataLayout.DataLayout.dbfHdr.dctysLoc, DataLayout.DataLayout.dbfHdr.dctysLen, city);
            // The abbreviated city is cut to 13 characters, so "SAN FRANCISCO BAY" gives "SAN
            // FRANCISCO".
            Put(outRec, DataLayout.DataLayout.dbfHdr.dctyaLoc, DataLayout.DataLayout.dbfHdr.dctyaLen, city.Length > 13 ? city.Substring(0, 13) : city);
            Put(outRec, DataLayout.DataLayout.dbfHdr.dstasLoc, DataLayout.DataLayout.dbfHdr.dstasLen, state);
            Put(outRec, DataLayout.DataLayout.dbfHdr.dstaaLoc, DataLayout.DataLayout.dbfHdr.dstaaLen, state);
            Put(outRec, DataLayout.DataLayout.dbfHdr.abctyLoc, DataLayout.DataLayout.dbfHdr.abctyLen, city.Length > 13 ? city.Substring(0, 13) : city);
            Put(outRec, DataLayout.DataLayout.dbfHdr.zipcLoc, DataLayout.DataLayout.dbfHdr.zipcLen, zip);
            Put(outRec, DataLayout.DataLayout.dbfHdr.addonLoc, DataLayout.DataLayout.dbfHdr.addonLen, addon);
            // Empty parts are skipped, so this gives "AUSTIN TX 78701-1234", or "AUSTIN TX 78701"
            // when there is no add-on.
            Put(outRec, DataLayout.DataLayout.dbfHdr.dlastLoc, DataLayout.DataLayout.dbfHdr.dlastLen, Join(city, state, zip + (addon.Length > 0 ? "-" + addon : "")));
            Put(outRec, DataLayout.DataLayout.dbfHdr.dprurbLoc, DataLayout.DataLayout.dbfHdr.dprurbLen, coded ? Text(rec.urbanization) : "");

            // delivery point, route, lot, LACSLink, RDI, DPV
            if (coded)
            {
                Put(outRec, DataLayout.DataLayout.dbfHdr.dpbcLoc, DataLayout.DataLayout.dbfHdr.dpbcLen, Text(rec.DPB));
                Put(outRec, DataLayout.DataLayout.dbfHdr.crisLoc, DataLayout.DataLayout.dbfHdr.crisLen, Text(rec.carr_rt));
                Put(outRec, DataLayout.DataLayout.dbfHdr.lotnumLoc, DataLayout.DataLayout.dbfHdr.lotnumLen, Text(rec.elot, 4));
                // The lot number is the first four elot bytes and the lot code is the rest. For
                // example, "0123A" gives "0123" and "A".
                Put(outRec, DataLayout.DataLayout.dbfHdr.lotcodeLoc, DataLayout.DataLayout.dbfHdr.lotcodeLen, rec.elot.Length > 4 ? Text(rec.elot, 5).Substring(Math.Min(4, Text(rec.elot, 5).Length)) : "");
                // Only Y or N is written, so any other RDI value leaves the field blank.
                if (rec.Rdi == 'Y' || rec.Rdi == 'N')
                    Put(outRec, DataLayout.DataLayout.dbfHdr.fillerLoc, DataLayout.DataLayout.dbfHdr.fillerLen, ((char)rec.Rdi).ToString());
            }
            Put(outRec, DataLayout.DataLayout.dbfHdr.lacs_rcLoc, DataLayout.DataLayout.dbfHdr.lacs_rcLen, Text(rec.lacs_returnCode));
            // The indicator is written only when it is above a space.
            if (rec.lacs_indicator > ' ')
                Put(outRec, DataLayout.DataLayout.dbfHdr.lacs_indLoc, DataLayout.DataLayout.dbfHdr.lacs_indLen, ((char)rec.lacs_indicator).ToString());
            // PutChar writes nothing for a space or control character, so a DPV field left unset
            // stays blank.
            PutChar(outRec, DataLayout.DataLayout.dbfHdr.dpva1Loc, DataLayout.DataLayout.dbfHdr.dpva1Len, rec.DPVA1);
            PutChar(outRec, DataLayout.DataLayout.dbfHdr.dpvaaLoc, DataLayout.DataLayout.dbfHdr.dpvaaLen, rec.DPVAA);
            PutChar(outRec, DataLayout.DataLayout.dbfHdr.dpvbbLoc, DataLayout.DataLayout.dbfHdr.dpvbbLen, rec.DPVBB);
            PutChar(outRec, DataLayout.DataLayout.dbfHdr.dpvccLoc, DataLayout.DataLayout.dbfHdr.dpvccLen, rec.DPVCC);
            PutChar(outRec, DataLayout.DataLayout.dbfHdr.dpvn1Loc, DataLayout.DataLayout.dbfHdr.dpvn1Len, rec.DPVN1);
            PutChar(outRec, DataLayout.DataLayout.dbfHdr.dpvm1Loc, DataLayout.DataLayout.dbfHdr.dpvm1Len, rec.DPVM1);
            PutChar(outRec, DataLayout.DataLayout.dbfHdr.dpvr7Loc, DataLayout.DataLayout.dbfHdr.dpvr7Len, rec.DPVR7);
            // The four flags need a coded record, DPVA1 of Y and an active flag table.
            // DeliveryPointSha takes rec by ref and runs first, and the flag lookups read rec
            // after it.
            if (coded && rec.DPVA1 == 'Y' && ExtraFlags != null && ExtraFlags.isActive())
            {
                AccuDPV.AccuDPV.DeliveryPointSha(ref rec, AddrMem.AddrMem.recData);
                Put(outRec, DataLayout.DataLayout.dbfHdr.dpvdn_Loc, DataLayout.DataLayout.dbfHdr.dpvdn_Len, ExtraFlags.doorNotAccessibleFlag(ref rec) ? "Y" : "N");
                Put(outRec, DataLayout.DataLayout.dbfHdr.dpvns_Loc, DataLayout.DataLayout.dbfHdr.dpvns_Len, ExtraFlags.nonSecureLocationFlag(ref rec) ? "Y" : "N");
                Put(outRec, DataLayout.DataLayout.dbfHdr.dpvpo_Loc, DataLayout.DataLayout.dbfHdr.dpvpo_Len, ExtraFlags.poBoxThrowBackFlag(ref rec) ? "Y" : "N");
                Put(outRec, DataLayout.DataLayout.dbfHdr.dpvnd_Loc, DataLayout.DataLayout.dbfHdr.dpvnd_Len, ExtraFlags.nonDeliveryDaysFlag(ref rec) ? "Y" : "N");
            }

            // the matched record itself
            if (coded)
            {
                Put(outRec, DataLayout.DataLayout.dbfHdr.zip_codeLoc, DataLayout.DataLayout.dbfHdr.zip_codeLen, zip);
                Put(outRec, DataLayout.DataLayout.dbfHdr.rec_typeLoc, DataLayout.DataLayout.dbfHdr.rec_typeLen, Text(rec.rec_type));
                Put(outRec, DataLayout.DataLayout.dbfHdr.carr_rtLoc, DataLayout.DataLayout.dbfHdr.carr_rtLen, Text(rec.carr_rt));
                Put(outRec, DataLayout.DataLayout.dbfHdr.pre_dirLoc, DataLayout.DataLayout.dbfHdr.pre_dirLen, Text(rec.pre_dir));
                Put(outRec, DataLayout.DataLayout.dbfHdr.str_nameLoc, DataLayout.DataLayout.dbfHdr.str_nameLen, Text(rec.str_name));
                Put(outRec, DataLayout.DataLayout.dbfHdr.suffixLoc, DataLayout.DataLayout.dbfHdr.suffixLen, Text(rec.suffix));
                Put(outRec, DataLayout.DataLayout.dbfHdr.post_dirLoc, DataLayout.DataLayout.dbfHdr.post_dirLen, Text(rec.post_dir));
                Put(outRec, DataLayout.DataLayout.dbfHdr.prim_lowLoc, DataLayout.DataLayout.dbfHdr.prim_lowLen, Text(rec.prim_low));
                Put(outRec, DataLayout.DataLayout.dbfHdr.prim_highLoc, DataLayout.DataLayout.dbfHdr.prim_highLen, Text(rec.prim_high));
                Put(outRec, DataLayout.DataLayout.dbfHdr.prim_codeLoc, DataLayout.DataLayout.dbfHdr.prim_codeLen, Text(rec.prim_code));
                Put(outRec, DataLayout.DataLayout.dbfHdr.sec_nameLoc, DataLayout.DataLayout.dbfHdr.sec_nameLen, Text(rec.sec_name));
                Put(outRec, DataLayout.DataLayout.dbfHdr.unitLoc, DataLayout.DataLayout.dbfHdr.unitLen, Text(rec.unit));
                Put(outRec, DataLayout.DataLayout.dbfHdr.sec_lowLoc, DataLayout.DataLayout.dbfHdr.sec_lowLen, Text(rec.sec_low));
                Put(outRec, DataLayout.DataLayout.dbfHdr.sec_highLoc, DataLayout.DataLayout.dbfHdr.sec_highLen, Text(rec.sec_high));
                Put(outRec, DataLayout.DataLayout.dbfHdr.sec_codeLoc, DataLayout.DataLayout.dbfHdr.sec_codeLen, Text(rec.sec_code));
                Put(outRec, DataLayout.DataLayout.dbfHdr.addon_lowLoc, DataLayout.DataLayout.dbfHdr.addon_lowLen, Text(rec.addon_low));
                Put(outRec, DataLayout.DataLayout.dbfHdr.addon_highLoc, DataLayout.DataLayout.dbfHdr.addon_highLen, Text(rec.addon_high));
                Put(outRec, DataLayout.DataLayout.dbfHdr.financeLoc, DataLayout.DataLayout.dbfHdr.financeLen, Text(rec.finance));
                Put(outRec, DataLayout.DataLayout.dbfHdr.last_lineLoc, DataLayout.DataLayout.dbfHdr.last_lineLen, Text(rec.last_line));
            }

            // result codes
            Put(outRec, DataLayout.DataLayout.dbfHdr.retccLoc, DataLayout.DataLayout.dbfHdr.retccLen, CAccuParser.m_rAccuAddrRecord.Retcc.ToString());
            Put(outRec, DataLayout.DataLayout.dbfHdr.respnLoc, DataLayout.DataLayout.dbfHdr.respnLen, CAccuParser.m_rAccuAddrRecord.Respn.ToString());
            Put(outRec, DataLayout.DataLayout.dbfHdr.footnotesLoc, DataLayout.DataLayout.dbfHdr.footnotesLen, Text(CAccuParser.m_rAccuAddrRecord.Error_Warning_Codes));
        }

        /// <summary>
        /// Each part is trimmed and empty parts are dropped, so parts are joined by exactly one
        /// space.
        /// </summary>
        private static string Join(params string[] parts)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string p in parts)
            {
                string t = p.Trim();
                if (t.Length == 0) continue;
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(t);
            }
            return sb.ToString();
        }

        private static string Text(char[] c)
        {
            // NULs become spaces before the trim, so trailing NULs do not reach the output.
            return c == null ? "" : new string(c).Replace('\0', ' ').Trim();
        }

        private static string Text(byte[] b)
        {
            return b == null ? "" : Text(b, b.Length);
        }

        /// <summary>
        /// Reads up to the first NUL and never past len or the array end, so "AB\0CD" gives "AB".
        /// </summary>
        private static string Text(byte[] b, int len)
        {
            if (b == null || len <= 0) return "";
            len = Math.Min(len, b.Length);
            int n = 0;
            while (n < len && b[n] != 0) n++;
            return Encoding.ASCII.GetString(b, 0, n).Trim();
        }

        private static string Chars(char[] c)
        {
            return CAccuTools.CAccuTools.CharArrayToString(c).Trim();
        }

        private static void PutChar(byte[] outRec, short loc, short len, char c)
        {
            if (c > ' ') Put(outRec, loc, len, c.ToString());
        }

        /// <summary>Writes s blank padded into the field; cut at the field width.</summary>
        private static void Put(byte[] outRec, short loc, short len, string s)
        {
            if (len <= 0 || loc < 0) return;
            // With a separator set and an output file name given, three bytes of each field are
            // left unwritten; a 10-byte field takes 7. A field of 3 bytes or fewer then gets
            // nothing.
            int width = AddrMem.AddrMem.seperatorChar != 0 && AddrMem.AddrMem.outputFileNameGiven == 1 ? len - 3 : len;
            for (int i = 0; i < width && loc + i < outRec.Length; i++)
                outRec[loc + i] = i < s.Length ? (byte)s[i] : (byte)' ';
        }
    }
}
