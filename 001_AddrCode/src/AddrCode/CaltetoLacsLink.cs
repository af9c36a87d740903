/*
 * Builds a one-line address from the parsed fields of CAccuParser.m_rAccuAddrRecord, and resolves
 * an address from a 20-byte hash input through in-memory index and data tables. Clks01C0 chains
 * 20-byte hash values and reads four-byte windows of them. It turns each window into one byte with
 * GetHashByteFromFiles until six usable bytes are collected, and it combines the first five into
 * the 11-character string q11. GetRvIdx finds the index entries for the first nine digits of q11,
 * expands the matching 22-byte records into outData, and uses GetAddressInfo to choose among them.
 * Clks01C0 then copies the chosen fields into rec and into the shared parser record. The three
 * larger methods log and swallow exceptions, so a failure leaves their output partly written
 * instead of raising an error.
 */
namespace AddrCode
{
    using System;
    using System.ServiceProcess;
    using System.Resources;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;
    using System.Text;
    using System.Runtime.Serialization.Json;
    using ACommon;
    using AddrMem;
    using log4net;
    using CAccuTools;
    using AddrCodeExceptionBlock;
    using Parser;
    using DataLayout;

    public partial class AccuLacsLink
    {

        /// <summary>
        /// Writes the address line into the caller's array in place. Box-style names (starting
        /// "RR", "HC" or "PO BOX") produce name, "BOX" and box number. Any other name produces
        /// primary number, predirectional, street name, suffix, postdirectional, then a secondary
        /// number or unit. Fields are separated by skipping one index, which leaves the space
        /// written beforehand. For example, primary "123", predirectional "N", name "MAIN" and
        /// suffix "ST" give "123 N MAIN ST".
        /// </summary>
        public static void BuildAddressLine(ref Byte[] Address)
        {
            // i walks the source fields; k is the next write position in Address and only ever
            // moves forward.
            Int16 i = 0;
            Int16 k = 0;
            Boolean done = false;

            try
            {
                // Filling with spaces first is what turns every skipped index (each bare k++) into
                // a separator. Address must be no longer than Accuspaces, or GetBytes throws
                // before anything is built.
                System.Text.Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, Address.Length, Address, 0);
                // Only the first two characters are tested for "RR" and "HC", so any name starting
                // with them takes this branch; "PO BOX" needs all six characters.
                if ((CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'R' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'R') ||
                    (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'H' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'C') ||
                    (CAccuParser.m_rAccuAddrRecord.ppnam[0] == 'P' && CAccuParser.m_rAccuAddrRecord.ppnam[1] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[2] == ' ' &&
                    CAccuParser.m_rAccuAddrRecord.ppnam[3] == 'B' && CAccuParser.m_rAccuAddrRecord.ppnam[4] == 'O' && CAccuParser.m_rAccuAddrRecord.ppnam[5] == 'X'))
                {
                    i = 0;

                    // Copies up to 28 name characters and drops NULs. A space is dropped when the
                    // character before it in ppnam is also a space, so runs of padding collapse to
                    // one.
                    while (i < 28)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.ppnam[i] != '\0')
                        {
                            if (i > 0)
                            {
                                // The test looks at ppnam[i - 1], not at the last byte written, so
                                // a space after a NUL is kept.
                                if (CAccuParser.m_rAccuAddrRecord.ppnam[i] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[i - 1] == ' ') {; } else
                                {
                                    Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.ppnam[i]);
                                }
                            }
                            else
                            {
                                Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.ppnam[i]);

                            }
                            done = true;
                        }
                        i++;
                    }
                    bool PO_Box_Found = false;
                    // "BOX" is added only when there is a box number to follow it, in ppnumA or
                    // else ppnum.
                    if ((CAccuParser.m_rAccuAddrRecord.ppnumA[0] != '\0' && CAccuParser.m_rAccuAddrRecord.ppnumA[0] != ' ') ||
                        (CAccuParser.m_rAccuAddrRecord.ppnum[0] != '\0' && CAccuParser.m_rAccuAddrRecord.ppnum[0] != ' '))
                    {
                        i = 0;
                        // Scans the written part for "BOX", so a name such as "PO BOX" is not
                        // given a second one. The reads at i + 1 and i + 2 may look past k into
                        // the prefilled spaces.
                        for (; i < k; i++)
                        {
                            if (Address[i] == (byte)('B') && Address[i + 1] == (byte)('O') && Address[i + 2] == (byte)('X'))
                                PO_Box_Found = true;
                        }
                        if (!PO_Box_Found)
                        {
                            // When the name is empty, k is 0 and Address[-1] throws, which the
                            // catch below logs and ends the method. For example, "RR" plus box
                            // number "5" gives "RR BOX 5".
                            if (Address[k - 1] != ' ')
                            {
                                Address[k++] = (byte)(' ');
                            }
                            Address[k++] = (byte)('B');
                            Address[k++] = (byte)('O');
                            Address[k++] = (byte)('X');
                        }
                    }
                    else
                        PO_Box_Found = false;
                    // Leaves one blank between the name part and the box number, but only if a
                    // name was written.
                    if (done) k++;
                    done = false;
                    i = 0;
                    
                    // Box number from ppnumA, skipping NULs and spaces anywhere in its ten
                    // characters. ppnum is used below only when ppnumA yields nothing.
                    for (; i < 10; i++)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.ppnumA[i] != '\0' && CAccuParser.m_rAccuAddrRecord.ppnumA[i] != ' ')
                        {
                            Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.ppnumA[i]);
                            done = true;
                        }
                    }
                    if (done) k++;
                    else
                    {
                        done = false;
                        i = 0;
                        for (; i < 10; i++)
                        {
                            if (CAccuParser.m_rAccuAddrRecord.ppnum[i] != '\0' && CAccuParser.m_rAccuAddrRecord.ppnum[i] != ' ')
                            {
                                Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.ppnum[i]);
                                done = true;
                            }
                        }
                        if (done) k++;
                    }
                }
                else
                {                    
                    // Street form: the primary number comes from ppnumA, with ppnum as the
                    // fallback, as in the box branch.
                    i = 0;

                    for (; i < 10; i++)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.ppnumA[i] != '\0' && CAccuParser.m_rAccuAddrRecord.ppnumA[i] != ' ')
                        {
                            Address[k++] = CAccuParser.m_rAccuAddrRecord.ppnumA[i];
                            done = true;
                        }
                    }
                    if (done) k++;
                    else
                    {
                        done = false;
                        i = 0;
                        for (; i < 10; i++)
                        {
                            if (CAccuParser.m_rAccuAddrRecord.ppnum[i] != '\0' && CAccuParser.m_rAccuAddrRecord.ppnum[i] != ' ')
                            {
                                Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.ppnum[i]);
                                done = true;
                            }
                        }
                        if (done) k++;
                    }


                    done = false;

                    // Predirectional takes at most two characters. The first is taken when
                    // ppre1_parse[0] is set; the second is taken from ppre1_parse[1] when ppre1[1]
                    // is set.
                    if (CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] != '\0' && CAccuParser.m_rAccuAddrRecord.ppre1_parse[0] != ' ')
                    {
                        Address[k++] = CAccuParser.m_rAccuAddrRecord.ppre1_parse[0];
                        done = true;
                    }
                    if (CAccuParser.m_rAccuAddrRecord.ppre1[1] != '\0' && CAccuParser.m_rAccuAddrRecord.ppre1[1] != ' ')
                    {
                        Address[k++] = CAccuParser.m_rAccuAddrRecord.ppre1_parse[1];
                    }
                    if (done) k++;
                    done = false;
                    i = 0;

                    // Street name, copied with the same NUL skipping and space collapsing as in
                    // the box branch.
                    while (i < 28)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.ppnam[i] != '\0')
                        {
                            if (i > 0)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.ppnam[i] == ' ' && CAccuParser.m_rAccuAddrRecord.ppnam[i - 1] == ' ') {; } else
                                {
                                    Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.ppnam[i]);
                                }
                            }
                            else
                            {
                                Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.ppnam[i]);

                            }
                            done = true;
                        }
                        i++;
                    }
                    // A gap is added only when the name did not already end in a copied space. A
                    // space-padded name keeps one trailing space from the collapse rule, so it
                    // gets no second blank.
                    if (done && (Address[k] == ' ' && Address[k - 1] != ' ')) k++;

                    done = false;
                    i = 0;
                    // Suffix of up to four characters, with blanks and NULs dropped.
                    for (; i < 4; i++)
                    {
                        if (CAccuParser.m_rAccuAddrRecord.psuf1_parse[i] != '\0' && CAccuParser.m_rAccuAddrRecord.psuf1_parse[i] != ' ')
                        {
                            Address[k++] = CAccuParser.m_rAccuAddrRecord.psuf1_parse[i];
                            done = true;
                        }
                    }
                    if (done) k++;
                    done = false;

                    // Postdirectional follows the same two-character rule as the predirectional:
                    // the first character from ppst1_parse[0], the second when ppst1[1] is set.
                    if (CAccuParser.m_rAccuAddrRecord.ppst1_parse[0] != '\0' && CAccuParser.m_rAccuAddrRecord.ppst1_parse[0] != ' ')
                    {
                        done = true;
                        Address[k++] = CAccuParser.m_rAccuAddrRecord.ppst1_parse[0];
                    }
                    if (CAccuParser.m_rAccuAddrRecord.ppst1[1] != '\0' && CAccuParser.m_rAccuAddrRecord.ppst1[1] != ' ')
                    {
                        Address[k++] = CAccuParser.m_rAccuAddrRecord.ppst1_parse[1];
                    }
                    if (done) k++;
                    done = false;

                   
                    // When psnumA holds a value, '#' and a blank are written, then the nonblank
                    // characters of the eight-character psnum. For example, "#" and "4B" give "#
                    // 4B".
                    if (CAccuParser.m_rAccuAddrRecord.psnumA[0] != '\0'
                        && CAccuParser.m_rAccuAddrRecord.psnumA[0] != ' ')
                    {
                        Address[k++] = (byte)'#';
                        k++;
                        i = 0;

                        for (; i < 8; i++)
                        {
                            if (CAccuParser.m_rAccuAddrRecord.psnum[i] != '\0'
                            && CAccuParser.m_rAccuAddrRecord.psnum[i] != ' ')
                            {
                                Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.psnum[i]);
                                done = true;
                            }
                        }
                    }
                   
                  
                    // The unit abbreviation in punit is written only when the '#' branch copied no
                    // characters. NULs are skipped but spaces are kept.
                    if (done) k++;
                    else
                        if (CAccuParser.m_rAccuAddrRecord.punit[0] != '\0' && CAccuParser.m_rAccuAddrRecord.punit[0] != ' ')
                    {
                        i = 0;
                        for (; i < 4; i++)
                        {
                            if (CAccuParser.m_rAccuAddrRecord.punit[i] != '\0')
                            {
                                Address[k++] = (byte)(CAccuParser.m_rAccuAddrRecord.punit[i]);
                                done = true;
                            }
                        }
                    }
                  
                    if (done) k++;
                    done = false;
                }
            }
            catch (Exception e)
            {
                // Logs the message with CAccuTools.getInputs() so the input record can be traced.
                // Address keeps whatever was written before the exception.
                log.Debug("BuildAddressLine() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("BuildAddressLine() " + e.StackTrace + "\r\n");
                string b = e.Message.ToString();
            }
        }

        /// <summary>
        /// Returns true when any of the first ten characters is 'A'. data must have at least ten
        /// elements, or the indexing throws; no exception handling applies here.
        /// </summary>
        public static bool CheckAlphaChar(char[] data)
        {
            for (Int16 i = 0; i < 10; i++)
            {
                if (data[i] == 'A') return true;
            }
            return false;
        }

        /// <summary>
        /// Derives six bytes from the hash chain started by inSha and converts the first five into
        /// the 11-character q11. It looks up q11 through GetRvIdx and fills rec and the parser
        /// record from the 1000-byte result. It returns false when a derived byte is 0 or the
        /// lookup reports "14", and true otherwise, including after a logged exception.
        /// </summary>
        public static bool Clks01C0(byte[] inSha, ref byte[] q11, ref DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            byte[] pa = new byte[20];
            byte[] pb = new byte[20]; 
            // pc holds the current pair of hashes back to back (pa then pb), 40 bytes, which
            // four-byte windows are cut from.
            byte[] pc = new byte[40];
            byte[] pd = new byte[4];
            byte[] pe = new byte[1];
            byte[] pf = new byte[17];
            byte[] pg = new byte[11];
            byte[] ph = new byte[6];
            byte[] pi = new byte[40];
            // pj receives the expanded output record from GetRvIdx; its fields sit at the
            // AccuOtLayout offsets.
            byte[] pj = new byte[1000];         
            double k, l, m, n, o, p, q;
            byte[] pr = new byte[18];
            ulong pn = 0;                    
            ulong pl;
            ulong pm;     
            double[] pk = new double[1];
            // pp collects the six accepted bytes, indexed by hintpempct.
            byte[] pp = new byte[8];
            byte[] pw = new byte[4];

            // Set after a 0xFF result so the next pass reads at the shifted index without calling
            // getindexValue again.
            bool firstpass = false;
            bool Indexedskip = false;
            string longstring = "";

            int pmpct = 0;
            // pmshaidx is the start of the next four-byte window in pc; hintIdxBytes and
            // hintpempct are passed as extra arguments to getindexValue and GetHashByteFromFiles.
            int pmshaidx = 1;
            int hintIdxBytes = 1;
            int hintpempct = 0;

            try
            {
                Array.Copy(inSha, 0, pa, 0, 20);

                // pb is derived from the first 20 bytes of inSha; inSha must hold at least 20
                // bytes.
                GetNewSha(pa, 20, ref pb);               

                Array.Copy(pa, 0, pc, 0, 20);
                Array.Copy(pb, 0, pc, 20, 20);

                for (pmpct = 1; pmpct <= 16; pmpct++, hintIdxBytes++)
                {
                    // A four-byte window starting at 37 would run past the 40-byte pc. The chain
                    // therefore moves on: pb becomes pa, a new pb is derived, and reading restarts
                    // at offset 17 with pmpct reset so the loop keeps running.
                    if (pmshaidx >= 37)
                    {
                        Array.Copy(pb, 0, pa, 0, 20);

                        GetNewSha(pa, 20, ref pb);


                        Array.Copy(pa, 0, pc, 0, 20);
                        Array.Copy(pb, 0, pc, 20, 20);
                        pmpct = 1;
                        pmshaidx = 17;
                    }

                    if (!firstpass)
                        getindexValue(ref pmshaidx, hintIdxBytes);

                    Array.Copy(pc, pmshaidx, pd, 0, 4);

                    // hintpempct (0 to 5) tells the lookup which of the six bytes is being
                    // fetched.
                    GetHashByteFromFiles(pd, ref pe, hintpempct);

                    // 0xFF means try the next offset. The counters are stepped back so that the
                    // loop's increments cancel and the retry counts as the same attempt.
                    if (pe[0] == 0xFF)
                    {
                        pmshaidx = pmshaidx + 1;
                        hintIdxBytes--;
                        pmpct--;
                        firstpass = true;
                    }
                    else
                    {
                        // A byte of 0 ends the whole lookup with false, leaving q11 and rec
                        // untouched.
                        if (pe[0] == 0) return false;
                        firstpass = false;
                        pp[hintpempct] = pe[0];

                        // After the sixth byte, one more byte is fetched with 6 as its position.
                        // Its window is also retried past 0xFF results.
                        if (hintpempct == 5)
                        {
                            pmshaidx += 4;

                            if (pmshaidx >= 37)
                            {
                                Array.Copy(pb, 0, pa, 0, 20);

                                GetNewSha(pa, 20, ref pb);

                                Array.Copy(pa, 0, pc, 0, 20);
                                Array.Copy(pb, 0, pc, 20, 20);
                                pmpct = 1;
                                pmshaidx = 17;
                            }

                            getindexValue(ref pmshaidx, 8);
                            // Indexedskip is never set, so this loop ends only through the break
                            // on a non-0xFF byte. It rolls the hash chain and restarts at offset 1
                            // whenever the index reaches 37.
                            while (!Indexedskip)
                            {
                                Array.Copy(pc, pmshaidx, pd, 0, 4);
                              
                                GetHashByteFromFiles(pd, ref pe, 6);
                             
                                if (pe[0] == 0xFF)
                                {
                                    pmshaidx = pmshaidx + 1;
                                }
                                else
                                {                                 
                                    break;
                                }
                                if (pmshaidx >= 37)
                                {
                                    Array.Copy(pb, 0, pa, 0, 20);

                                    GetNewSha(pa, 20, ref pb);

                                    Array.Copy(pa, 0, pc, 0, 20);
                                    Array.Copy(pb, 0, pc, 20, 20);
                                    pmshaidx = 1;
                                }
                            }
                            // The extra byte is kept in hintData; it does not join pp.
                            Array.Copy(pe, 0, hintData, 0, 1);                           
                           
                            
                            pm = 0;
                            pl = 4;

                            // pi takes pp[0..4] in order and pr takes them reversed. Only pi feeds
                            // the number below.
                            for (; pm < 5; pm++, pl--)
                            {
                                pi[pm] = pp[pm];
                                pr[pm] = pp[pl];                                
                            }

                            

                            pn = BitConverter.ToUInt64(pp, 0);

                            // l is the base 254, and m, n and o are its 2nd, 3rd and 4th powers.
                            k = 1;
                            l = 254;
                            m = (Math.Pow(l, 2.0));
                            n = m * (double)l;
                            o = n * (double)l;
                            p = o * (double)l;
                            q = p * (double)l;

                            // Reads pi[0..4] as base-254 digits, least significant first, each
                            // byte minus one. For example, {3, 2, 1, 1, 1} gives 2 + 1×254 = 256.
                            pn = (ulong)Math.Abs((((pi[0] - 1) * k) + ((pi[1] - 1) * l) + ((pi[2] - 1) * m) +
                                                  ((pi[3] - 1) * n) + ((pi[4] - 1) * o)));
                            // D11 pads to eleven digits, so 256 becomes "00000000256". Only the
                            // first eleven characters are copied into q11.
                            longstring = String.Format("{0,-11:D11}", pn);
                            Encoding.ASCII.GetBytes(longstring, 0, 11, q11, 0);

                            // pi is handed to GetRvIdx as its scratch result buffer, and its first
                            // four bytes are overwritten there.
                            GetRvIdx(ref pi, q11, ref pj);
                         
                            // "14" is the status GetRvIdx writes when several candidate records
                            // exist and none validate. The shared returnCode is checked too, and
                            // its value wins when both are set.
                            if ((pj[AccuOtLayout.otFlagLoc] == '1' && pj[AccuOtLayout.otFlagLoc + 1] == '4') || (returnCode[(0)] == '1' && returnCode[(1)] == '4'))
                            {
                                rec.lacs_returnCode[(0)] = pj[AccuOtLayout.otFlagLoc];
                                rec.lacs_returnCode[(1)] = pj[AccuOtLayout.otFlagLoc + 1];
                                if (returnCode[(0)] == '1' && returnCode[(1)] == '4')
                                {
                                    rec.lacs_returnCode[(0)] = returnCode[(0)];
                                    rec.lacs_returnCode[(1)] = returnCode[(1)];
                                }
                                return false;
                            }                                                        

                            // prim_low and prim_high both get the same 10-byte primary number from
                            // the output record.
                            Array.Copy(pj, (int)AccuOtLayout.otPrimaryLoc, rec.prim_low, 0, 10);
                            Array.Copy(pj, (int)AccuOtLayout.otPrimaryLoc, rec.prim_high, 0, 10);

                            pmpct = 0;
                            // Strips leading '0' characters from the 10-digit primary number
                            // before it goes into ppnumA, which is cleared first so a shorter number
                            // leaves none of the input's digits. When all ten are '0', ppnumA keeps its
                            // earlier contents.
                            for (; pmpct < 10; pmpct++)
                            {
                                if (pj[AccuOtLayout.otPrimaryLoc + pmpct] != '0')
                                {
                                    Array.Clear(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10);
                                    Array.Copy(pj, AccuOtLayout.otPrimaryLoc + pmpct, CAccuParser.m_rAccuAddrRecord.ppnumA, 0, 10 - pmpct);                                   
                                    break;
                                }
                            }

                            // Finds the last nonblank character of ppnumA to set its length and
                            // copy it into rec.prim_in. If ppnumA is all blank, neither changes.
                            pmpct = 9;
                            for (; pmpct >= 0; pmpct--)
                            {
                                if (CAccuParser.m_rAccuAddrRecord.ppnumA[pmpct] != ' ' && CAccuParser.m_rAccuAddrRecord.ppnumA[pmpct] != '\0')
                                {
                                    CAccuParser.m_rAccuAddrRecord.ppnumAlen = (short)(pmpct+1);
                                    Array.Clear(rec.prim_in,0,10);
                                    Array.Copy(CAccuParser.m_rAccuAddrRecord.ppnumA, 0, rec.prim_in, 0, CAccuParser.m_rAccuAddrRecord.ppnumAlen);
                                    break;
                                }
                            }

                            // prim_code and sec_code are set to 'B' on every successful path.
                            rec.prim_code[0] = (byte)'B';

                            // Each rec field gets a copy of its slice of pj at the AccuOtLayout
                            // offset and length.
                            Array.Copy(pj, (int)AccuOtLayout.otPreDirLoc, rec.pre_dir, 0, 2);
                            Array.Copy(pj, (int)AccuOtLayout.otStreetLoc, rec.str_name, 0, (int)AccuOtLayout.otStreetLen);
                            Array.Copy(pj, (int)AccuOtLayout.otSuffixLoc, rec.suffix, 0, (int)AccuOtLayout.otSuffixLen);
                            Array.Copy(pj, (int)AccuOtLayout.otPostDirLoc, rec.post_dir, 0, 2);
                            Array.Copy(pj, (int)AccuOtLayout.otAbrevLoc, rec.unit, 0, 4);
                            Array.Copy(pj, (int)AccuOtLayout.otSecyLoc, rec.sec_low, 0, (int)AccuOtLayout.otSecyLen);
                            Array.Copy(pj, (int)AccuOtLayout.otSecyLoc, rec.sec_high, 0, (int)AccuOtLayout.otSecyLen);

                            Array.Copy(pj, (int)AccuOtLayout.otCrrtLoc, rec.carr_rt, 0, (int)AccuOtLayout.otCrrtLen);
                          

                            // psnumx is emptied so no earlier secondary value survives this
                            // result.
                            Array.Clear(CAccuParser.m_rAccuAddrRecord.psnumx, 0, CAccuParser.m_rAccuAddrRecord.psnumx.Length); 
                            rec.rec_type[0] = pj[AccuOtLayout.otMoveLoc];

                            // Strips leading '0's from the 8-digit secondary the same way as the
                            // primary. Unlike ppnumA, psnumA is refilled with spaces rather than
                            // zeros. If all eight digits are '0', psnumA, sec_in and the unit
                            // fields are left as they were.
                            pmpct = 0;
                            for (; pmpct < 8; pmpct++)
                            {
                                if (pj[AccuOtLayout.otSecyLoc + pmpct] != '0')
                                {
                                    Encoding.ASCII.GetBytes(CytaLixCommon.Accuspaces, 0, 8, CAccuParser.m_rAccuAddrRecord.psnumA, 0);
                                    Array.Copy(pj, AccuOtLayout.otSecyLoc + pmpct, CAccuParser.m_rAccuAddrRecord.psnumA, 0, 8 - pmpct);
                                    Array.Copy(pj, AccuOtLayout.otSecyLoc + pmpct, rec.sec_in, 0, 8 - pmpct);
                                    // The trimmed secondary is also published as text in
                                    // AddrMem.recData.sSecondaryLow.
                                    AddrCode.AddrMem.AddrMem.recData.sSecondaryLow = System.Text.Encoding.ASCII.GetString(rec.sec_in, 0, 8 - pmpct);
                                    rec.sec_range_match = 2;
                                    // A NUL in the first kept position means the record has no
                                    // secondary, so the unit abbreviation is cleared in both rec
                                    // and the parser record.
                                    if (rec.sec_in[0] == '\0')
                                    {
                                        Array.Clear(rec.unit, 0, 4);
                                        Array.Clear(CAccuParser.m_rAccuAddrRecord.punit, 0, 4);
                                    }
                                    break;
                                }
                            }
                            rec.sec_code[0] = (byte)'B';

                            // q11 splits into five characters of zip_code, four of addon_low and
                            // addon_high, and two of DPB. For "00000000256" these are "00000",
                            // "0002" and "56".
                            Array.Copy(q11, 0, rec.zip_code, 0, 5);
                            Array.Copy(q11, 5, rec.addon_low, 0, 4);
                            Array.Copy(q11, 5, rec.addon_high, 0, 4);
                            Array.Copy(q11, 9, rec.DPB, 0, 2);

                            // A pending returnCode is passed on even on success.
                            if (returnCode[(0)] != ' ' && returnCode[(0)] != '\0')
                            {
                                rec.lacs_returnCode[(0)] = returnCode[(0)];
                                rec.lacs_returnCode[(1)] = returnCode[(1)];
                            }

                           
                            return true;
                        }
                        else
                        {
                            // Not yet six bytes: the next byte position is used, and the window
                            // moves past the four bytes just used.
                            hintpempct++;
                            pmshaidx += 4;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Debug("Clks01C0() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("Clks01C0() " + e.StackTrace + "\r\n");
                string z = e.Message;
            }
            // Reached after a logged exception (or if the loop ever ran out), and it reports true
            // like a successful lookup.
            return true;           
        }
        /// <summary>
        /// Finds the index entries for the first nine digits of q11 and expands each matching
        /// 22-byte record into outData. It judges them with GetAddressInfo, whose outcome is read
        /// from Address. It leaves outData holding the last chosen record, or flag "14" when
        /// several candidates all fail the full check. result is used as a four-byte scratch
        /// buffer.
        /// </summary>
        public static void GetRvIdx(ref byte[] result, byte[] q11, ref byte[] outData)
        {
            bool more = false;
            int fileOff = 0;
            UInt32 l_bin = 0;
            UInt32 pos, offs, z;
            byte[] temp = new byte[22];
            byte[] tempStore = new byte[22];
            byte[] t = new byte[1];
            bool Match_found = false;
            int fidx = 0;
            int Valid_address_Count = 0;

            byte[] idxBuffer = new byte[8000];
            byte[] zip5 = new byte[4];
            byte[] tZip = new byte[2];
            byte[] inData = new byte[11];
            byte[] z5 = new byte[4];
            byte[] z4 = new byte[2];
            byte[] zipIdx1_4 = new byte[478];
            int hwork;
            int[] hwork2 = new int[1];
            Int32 lwork;
            UInt16 locylui, locwrdlui, sectorDigit, segmentDigit;
            int indx = 0;
            // SD7_Output holds up to 100 matched 22-byte records; a 101st copy would throw and end
            // the method through the catch.
            byte[] SD7_Output = new byte[2200];
            int Match_count = 0;
            byte[] Address_Validation_Flags = new byte[50];
            try
            {
                Array.Copy(q11, 0, inData, 0, 11);
                // The first five characters of q11 must be digits, or Parse throws.
                int zi = Int32.Parse(Encoding.ASCII.GetString(inData, 0, 5));

                // Reads the two bytes at zi*2−1 of zipidx. A stored value n selects the 478-byte
                // record n−1 of zzp4.
                UInt16 zipidxdatalui = BitConverter.ToUInt16(zipidx, (zi * 2) - 1);
                zipidxdatalui--;
                Array.Copy(zzp4, zipidxdatalui * 478, zipIdx1_4, 0, 478);

                // A record whose first five bytes include a 0 is treated as empty, and the method
                // returns with outData unchanged.
                if (zipIdx1_4[0] != 0 && zipIdx1_4[1] != 0 && zipIdx1_4[2] != 0 && zipIdx1_4[3] != 0 && zipIdx1_4[4] != 0)
                {
                    lwork = Int32.Parse(Encoding.ASCII.GetString(zipIdx1_4, 0, 5));
                    // The first nine characters of q11 as an integer form the search key.
                    hwork2[0] = Int32.Parse(Encoding.ASCII.GetString(inData, 0, 9));

                    // Reverses the four bytes of the key, which gives big-endian order on a
                    // little-endian machine. For example, 123456789 (0x075BCD15) becomes 07 5B CD
                    // 15.
                    z5 = BitConverter.GetBytes(hwork2[0]);
                    z4[0] = z5[0];
                    z4[1] = z5[1];
                    z5[0] = z5[3];
                    z5[1] = z5[2];
                    z5[2] = z4[1];
                    z5[3] = z4[0];

                    // The base entry number for this record is stored at byte 253.
                    fileOff = BitConverter.ToInt32(zipIdx1_4, 253);

                    sectorDigit = (UInt16)(inData[5] - '0');
                    // The sixth digit selects one of ten 16-bit entries at 257. The sixth and
                    // seventh digits together select one of a 10×10 table at 277, laid out 20
                    // bytes per sixth digit.
                    locylui = BitConverter.ToUInt16(zipIdx1_4, 257 + (sectorDigit * 2));
                    segmentDigit = (UInt16)(inData[6] - '0');
                    locwrdlui = BitConverter.ToUInt16(zipIdx1_4, 257 + 20 + (segmentDigit * 2) + (sectorDigit * 20));

                    // The finer table wins when nonzero; otherwise the coarser one is used. Each
                    // stored value is offset by 2, and when both are 0 the base is used as is.
                    if (locwrdlui > 0)
                    {
                        fileOff = fileOff + (locwrdlui - 2);
                    }
                    else
                    if (locylui > 0)
                    {
                        fileOff = fileOff + (locylui - 2);
                    }

                    // Entries are 8 bytes, so the entry number becomes a byte offset. For example,
                    // base 100 with a table value of 5 gives (100 + 3) × 8 = 824.
                    fileOff = fileOff * 8;

                    if (fileOff == 0)
                    {
                        return;
                    }
                    
                    more = true;

                    // The search starts at the computed entry and reads up to 8000 bytes, which is
                    // 1000 entries.
                    MemFiles[4].Seek(fileOff, SeekOrigin.Begin);                
                    int cnt = (int)MemFilesR[4].Read(idxBuffer, 0, 8000);

                    fileOff = 0;
                    while (more)
                    {
                        // Compares the entry's first four bytes with the key. A result of 0 is
                        // handled as a match and 2 ends the scan; any other value moves on to the
                        // next entry.
                        hwork = CytaLixCommon.CompareBytesLCDData(idxBuffer, (int)fileOff, z5, 0, 4);

                        if (hwork == 0)
                        {
                            // The entry's second four bytes are a record number, reversed in the
                            // swap loop below: result[0] with result[3], then result[1] with
                            // result[2].
                            Array.Copy(idxBuffer, fileOff + 4, result, 0, 4);
                            l_bin = BitConverter.ToUInt32(result, 0);   

                            z = 3u;
                            pos = 0u;
                            for (; z > 1u; z--, pos ++)
                            {
                                t[0] = result[pos];
                                result[pos] = result[z];
                                result[z] = t[0];
                            }
                            l_bin = BitConverter.ToUInt32(result, 0);   
                            // Data records are 22 bytes each, so record n starts at 22 × n.
                            offs = (UInt32)((int)22 * l_bin);
                            
                            MemFiles[5].Seek(offs, SeekOrigin.Begin);
                            MemFiles[5].Read(temp, 0, 22);
                            
                            // Each match is expanded into outData and checked once without the
                            // full validation. The resulting Address value decides what is kept.
                            GetUnCompressAddress(temp, ref outData);
                            GetAddressInfo(q11, ref outData,false,false);
    						
                            // Address 1 queues the record for the checks after the scan; Address 2
                            // keeps only the latest such record as a fallback.
                            if (Address == 1)
                            {
                                Array.Copy(temp, 0, SD7_Output, Match_count* 22, 22);
                                Match_count++;                            
                            }
                            if (Address == 2)
                            {
                                Array.Copy(temp, 0, tempStore, 0, 22);                               
    							
                                Match_found = true;
                            }
                            fidx++;

                        }
                        else if (hwork == 2) more = false;
                        
                        // 7992 is the last 8-byte entry in the 8000-byte buffer. The next block is
                        // read from the stream's current position; -8 lets the step below land on
                        // its first entry.
                        if (fileOff >= 7992)
                        {
                            cnt = MemFilesR[4].Read(idxBuffer, 0, 8000);
                            fileOff = -8;
                        }
                        // Stops at the end of the index stream once the next entry would lie
                        // beyond the bytes last read.
                        if (MemFiles[4].Position == MemFiles[4].Length && fileOff + 8 >= cnt) more = false;
                        if (fidx > 2) fidx++;
                        // At the end of the run, a kept Address-2 record is expanded again and
                        // reported as 1. Without one, Address is set to 0. In both cases the
                        // queued matches are still processed below.
                        if (hwork == 2)
                        {                  
                            if (Match_found)
                            {
                                Array.Copy(tempStore, 0, temp, 0, 22);
                                GetUnCompressAddress(temp, ref outData);
                                GetAddressInfo(q11, ref outData, false,false);                    
                                        
                                if (Address == 2) Address = 1;

                                break;
                            }
                            else {
                                Address = 0;
                                break;
                            }
                        }
                        else
                            fileOff = fileOff + 8;
                    }
                }
                else
                {
                    return;
                }

                // With several queued matches, each is expanded into freshly blanked primary and
                // secondary fields and fully checked. The result is recorded as '0' or '1' (48 or
                // 49).
                if(Match_count > 1)
                {
                    for (indx = 0; indx < Match_count; indx++)
                    {
                        Array.Copy(SD7_Output, indx * 22, temp, 0, 22);
                        Encoding.ASCII.GetBytes(Accuspaces, 0, (int)AccuOtLayout.otPrimaryLen, outData, (int)AccuOtLayout.otPrimaryLoc);
                        Encoding.ASCII.GetBytes(Accuspaces, 0, (int)AccuOtLayout.otSecyLen, outData, (int)AccuOtLayout.otSecyLoc);
                        GetUnCompressAddress(temp, ref outData);

                        if (!GetAddressInfo(q11, ref outData, true, true))
                        {
                            Address_Validation_Flags[(int)indx] = 48;
                        }
                        else
                        {
                            Address_Validation_Flags[(int)indx] = 49;
                            Valid_address_Count = Valid_address_Count + 1;
                        }
                            
                    }
                    // 49 and 52 are the characters '1' and '4'. This is the "14" status that makes
                    // Clks01C0 return false.
                    if (Valid_address_Count == 0)
                    {
                        outData[AccuOtLayout.otFlagLoc] = 49;
                        outData[AccuOtLayout.otFlagLoc+1] = 52;
                        return;
                    }

                    // The passing records are expanded again in order, so outData ends with the
                    // last one that passed.
                    for (indx = 0; indx < Match_count; indx++)
                    {
                        if (Address_Validation_Flags[indx] == 49)
                        {
                            Array.Copy(SD7_Output, indx * 22, temp, 0, 22);
                            Encoding.ASCII.GetBytes(Accuspaces, 0, (int)AccuOtLayout.otPrimaryLen, outData, (int)AccuOtLayout.otPrimaryLoc);
                            Encoding.ASCII.GetBytes(Accuspaces, 0, (int)AccuOtLayout.otSecyLen, outData, (int)AccuOtLayout.otSecyLoc);
                            GetUnCompressAddress(temp, ref outData);
                            GetAddressInfo(q11, ref outData, true, true);
                        }
                            
                    }                
                }else
                if (Match_count == 1)
                {
                    // A single match gets the full check with the second flag false.
                    indx = 0;
                    Array.Copy(SD7_Output, indx * 22, temp, 0, 22);
                    Encoding.ASCII.GetBytes(Accuspaces, 0, (int)AccuOtLayout.otPrimaryLen, outData, (int)AccuOtLayout.otPrimaryLoc);
                    Encoding.ASCII.GetBytes(Accuspaces, 0, (int)AccuOtLayout.otSecyLen, outData, (int)AccuOtLayout.otSecyLoc);
                    GetUnCompressAddress(temp, ref outData);
                    GetAddressInfo(q11, ref outData, true, false);
                }
            }
            catch (Exception e)
            {
                // As in the other methods, the exception is logged with the inputs and swallowed,
                // and outData keeps whatever was written.
                log.Debug("GetRvIdx() " + e.Message + " " + CAccuTools.CAccuTools.getInputs());
                log.Debug("GetRvIdx() " + e.StackTrace + "\r\n");
                string b = e.Message.ToString();
            }
        }
    }        
}    
