/*
 * Returns the text stored under a six-character postal code in gzip-compressed JSON files kept in
 * one data directory. The constructor checks that a fixed list of files exists and records the
 * outcome in a flag that isActive reports. Each lookup normalizes the code and picks one of 99
 * segment fields by the code's first one or two characters. On first use it loads, decompresses
 * and parses that segment's file, then returns the value stored under the full code, or an empty
 * string. Loaded segments stay in their fields for the life of the instance, so later lookups with
 * the same prefix read only memory.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Text;
using System.IO.Compression;

namespace GeoCodeB
{
    /// <summary>
    /// One instance serves one data directory. Its state is that directory, 99 lazily filled
    /// segment fields and the active flag. Nothing in the class resets a segment once it is loaded,
    /// so memory use grows with each distinct prefix looked up, up to all 99 parsed files held at
    /// once.
    /// </summary>
    class iCanadaGeoCode
    {

        #region "DataMembers"

        /// <summary>
        /// Holds the data directory as a FileInfo even though it names a folder. Only its FullName
        /// is read, as the base for Path.Combine in both validation and loading. A relative path is
        /// resolved against the process working directory when the FileInfo is created, so a later
        /// change of working directory doesn't move where files are read from.
        /// </summary>
        FileInfo geocode_data_dir;
        /// <summary>
        /// Each of these 99 fields caches the parsed content of one segment file and starts null,
        /// which means "not loaded yet". getGeo fills a field on the first lookup whose prefix maps
        /// to it. Turning the underscore in the field name into a dot gives the file name, so
        /// A0_json is read from A0.json.
        /// </summary>
        JObject A0_json = null;
        JObject B0_json = null;
        JObject C0_json = null;
        /// <summary>
        /// The E, G, H, J, K, L, N, T and V families have ten fields each, one per digit in the
        /// code's second position. A code starting E7 therefore loads only E7.json, not every E
        /// file at once.
        /// </summary>
        JObject E0_json = null;
        JObject E1_json = null;
        JObject E2_json = null;
        JObject E3_json = null;
        JObject E4_json = null;
        JObject E5_json = null;
        JObject E6_json = null;
        JObject E7_json = null;
        JObject E8_json = null;
        JObject E9_json = null;
        JObject G0_json = null;
        JObject G1_json = null;
        JObject G2_json = null;
        JObject G3_json = null;
        JObject G4_json = null;
        JObject G5_json = null;
        JObject G6_json = null;
        JObject G7_json = null;
        JObject G8_json = null;
        JObject G9_json = null;
        JObject H0_json = null;
        JObject H1_json = null;
        JObject H2_json = null;
        JObject H3_json = null;
        JObject H4_json = null;
        JObject H5_json = null;
        JObject H6_json = null;
        JObject H7_json = null;
        JObject H8_json = null;
        JObject H9_json = null;
        JObject J0_json = null;
        JObject J1_json = null;
        JObject J2_json = null;
        JObject J3_json = null;
        JObject J4_json = null;
        JObject J5_json = null;
        JObject J6_json = null;
        JObject J7_json = null;
        JObject J8_json = null;
        JObject J9_json = null;
        JObject K0_json = null;
        JObject K1_json = null;
        JObject K2_json = null;
        JObject K3_json = null;
        JObject K4_json = null;
        JObject K5_json = null;
        JObject K6_json = null;
        JObject K7_json = null;
        JObject K8_json = null;
        JObject K9_json = null;
        JObject L0_json = null;
        JObject L1_json = null;
        JObject L2_json = null;
        JObject L3_json = null;
        JObject L4_json = null;
        JObject L5_json = null;
        JObject L6_json = null;
        JObject L7_json = null;
        JObject L8_json = null;
        JObject L9_json = null;
        /// <summary>
        /// M, like A, B, C, P, R, S, X and Y, has a single field that covers every code starting
        /// with that letter, whatever its second character. The trailing 0 only forms part of the
        /// file name.
        /// </summary>
        JObject M0_json = null;
        JObject N0_json = null;
        JObject N1_json = null;
        JObject N2_json = null;
        JObject N3_json = null;
        JObject N4_json = null;
        JObject N5_json = null;
        JObject N6_json = null;
        JObject N7_json = null;
        JObject N8_json = null;
        JObject N9_json = null;
        JObject P0_json = null;
        JObject R0_json = null;
        JObject S0_json = null;
        JObject T0_json = null;
        JObject T1_json = null;
        JObject T2_json = null;
        JObject T3_json = null;
        JObject T4_json = null;
        JObject T5_json = null;
        JObject T6_json = null;
        JObject T7_json = null;
        JObject T8_json = null;
        JObject T9_json = null;
        JObject V0_json = null;
        JObject V1_json = null;
        JObject V2_json = null;
        JObject V3_json = null;
        JObject V4_json = null;
        JObject V5_json = null;
        JObject V6_json = null;
        JObject V7_json = null;
        JObject V8_json = null;
        JObject V9_json = null;
        JObject X0_json = null;
        JObject Y0_json = null;
        /// <summary>
        /// Lists the 18 files the constructor looks for: one per single-letter prefix, plus one
        /// file from each digit family. For E that file is E1.json; for the other families it is
        /// the 0 file. Segments such as G3 or V9 have no entry here, so the constructor's check
        /// tells nothing about whether their files exist.
        /// </summary>
        string[] datafileNames = { "A0.json", "B0.json", "C0.json", "E1.json", "G0.json", "H0.json", "J0.json",
                                   "K0.json", "L0.json", "M0.json", "N0.json", "P0.json", "R0.json", "S0.json",
                                   "T0.json", "V0.json", "X0.json", "Y0.json"};

        /// <summary>
        /// Set from the validation result in the constructor and afterwards only read by isActive.
        /// getGeo never consults it, so lookups still run on an instance whose check failed and
        /// throw if the needed file is absent.
        /// </summary>
        private bool active = false;

        #endregion



        //--------------------===============-------------
        #region "Constructor"
        public iCanadaGeoCode(string data_directory_path)
        {
            // Stores the directory and runs the file check straight away, so isActive is
            // meaningful as soon as construction returns. No segment is read or parsed here; all
            // of that is deferred to the first lookup for each prefix. A null path makes the
            // FileInfo constructor throw ArgumentNullException before any check runs.
            geocode_data_dir = new FileInfo(data_directory_path);
            // On a missing file, this assignment and the one inside validateDataFiles both write
            // false. On success only this line sets true, because the field starts false and the
            // loop never sets it.
            active = validateDataFiles();
        }


        /// <summary>
        /// Walks datafileNames in order and stops at the first name with no file in the directory,
        /// returning false; if every name is present it returns true. Only existence is tested. A
        /// file that is present but empty, not gzip data, or not a JSON object passes here and
        /// fails later, at its first lookup, inside getGeoDataSegment.
        /// </summary>
        bool validateDataFiles()
        {
            // Starts true so that a loop finishing without a miss reports success; only a missing
            // file changes it.
            bool valid = true;
            string directory = geocode_data_dir.FullName;
            try
            {
                // Example: if the third name, C0.json, is absent, the loop checks A0.json and
                // B0.json, finds the miss at index 2 and breaks. The remaining 15 names are never
                // tested.
                for (var i = 0; i < datafileNames.Length; i++)
                {
                    // Paths are joined with the platform separator, so the folder also works under Mono.
                    if (!File.Exists(Path.Combine(directory, datafileNames[i])))
                    {
                        valid = false;
                        // Writes the flag directly as well as through the return value, so the
                        // flag is cleared even when this method is called somewhere other than the
                        // constructor.
                        active = false;
                        break;
                    }
                }
                return valid;
            }
            catch (Exception e)
            {
                // Any exception raised while checking leaves this method and therefore the
                // constructor, so no instance is created in that case.
                throw e; ;
            }
        }
        #endregion

        //--------------------===============-------------

        string getGeo(string postalcode)
        {
            // Normalizes the code, routes it through a single else-if chain to one segment by
            // prefix, loads that segment on first use, and returns the stored value or an empty
            // string. The empty string stands for every non-result: null or blank input, the wrong
            // length, an unrouted prefix, and a code absent from its segment. A caller can't tell
            // these cases apart from the return value. Failures while loading or parsing a segment
            // are thrown instead.
            string geo = "";
            // Stays null unless GetValue finds the exact key. That is what leaves geo empty for an
            // unknown code.
            JToken token = null;

            // Trim is applied only for this test. An input of nothing but spaces returns here,
            // while leading or trailing spaces around a real code survive until the Replace below
            // removes them.
            if (postalcode == null || postalcode.Trim().Length == 0) // By Declaration, the parameters must be entered.
                return geo;

            // Only the space character is removed. A tab or other whitespace inside the text
            // stays, so "abc", a tab and "def" passes the blank test, keeps length 7 and returns
            // empty at the next check.
            postalcode = postalcode.Replace(" ", "");
            // Example: " abc def " is not blank, loses its three spaces and becomes "abcdef" with
            // length 6, so it continues. Any six characters pass; no letter-digit pattern is
            // checked, so "ABCDEF" reaches the A branch and simply misses its key. Five
            // characters, such as "abcde", return empty.
            if (postalcode.Length != 6)  // A valid Canadian postalcode is always 6 characters long
                return geo;

            // Upper-casing makes both routing and the key lookup case-insensitive for the caller.
            // Keys in the data files must therefore be upper-case with no space, because GetValue
            // matches property names exactly.
            postalcode = postalcode.ToUpper();
            // The try covers routing, loading and lookup. Anything thrown inside a branch reaches
            // the catch at the end, which prints it and rethrows, so no value is returned in that
            // case.
            try
            {
                // Branches are tested top to bottom and each one returns, so exactly one runs per
                // call. Each letter is handled either by a single-letter test or by ten
                // letter-digit tests, never both. Reordering tests across different letters
                // therefore never changes which segment a code reaches.
                if (postalcode.StartsWith("A"))  // All Newfoundland postalcodes
                {
                    // A non-null field means an earlier call on this instance already parsed the
                    // segment, so no file is touched. Null means the segment was never loaded or
                    // its earlier load threw, because the assignment below happens only when
                    // getGeoDataSegment returns.
                    if (A0_json != null)
                        token = A0_json.GetValue(postalcode);
                    else
                    {
                        // The literal passed is the field's own name, which getGeoDataSegment
                        // turns into "A0.json". A field stays paired with its file only while this
                        // literal matches it. If the load throws, the field keeps null and the
                        // next A code retries the file.
                        A0_json = getGeoDataSegment("A0_json");
                        token = A0_json.GetValue(postalcode);
                    }
                    // GetValue returns null when the segment has no property with this exact key.
                    // This is the usual outcome for a well-formed code that the file doesn't list,
                    // and geo then stays empty.
                    if (token != null)
                    {
                        // For a JSON string value, ToString yields the bare text without quotes.
                        // If the stored value were an object or array, its JSON text would be
                        // returned instead, so the shape of the result follows the data file.
                        geo = token.ToString();
                    }
                    // An empty geo at this point means the code was routed to A0.json but not
                    // found there. Returning keeps every later test from running.
                    return geo;
                }
                else if (postalcode.StartsWith("B"))   // All Nova Scotia postalcodes
                {
                    // Same load-once pattern as the A branch, using B0_json. Every B code,
                    // whatever its second character, is answered from the single file B0.json.
                    if (B0_json != null)
                        token = B0_json.GetValue(postalcode);
                    else
                    {
                        // On this first B lookup the whole file is decompressed and parsed before
                        // the one key is read. Later B lookups on the same instance skip that work
                        // entirely.
                        B0_json = getGeoDataSegment("B0_json");
                        token = B0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("C"))   // All Prince Edward Island postalcodes
                {
                    // C codes use C0.json. That name is in datafileNames, so its presence was
                    // confirmed at construction, although its contents were not read then.
                    if (C0_json != null)
                        token = C0_json.GetValue(postalcode);
                    else
                    {
                        C0_json = getGeoDataSegment("C0_json");
                        token = C0_json.GetValue(postalcode);
                    }
                    // A miss here doesn't fall back to any other segment; a C code is only ever
                    // looked up in C0.json.
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }

                else if (postalcode.StartsWith("E0")) // All New Brunswich postalcodes
                {
                    // The E family is split by its second character, and only E0 through E9 are
                    // tested. A code whose second character is a letter, such as "EAB123", matches
                    // none of them, fails every later test too and ends in the final else with an
                    // empty result.
                    if (E0_json != null)
                        token = E0_json.GetValue(postalcode);
                    else
                    {
                        // E0.json isn't in datafileNames, so whether it exists is first discovered
                        // here. A missing file makes OpenRead throw, and that exception reaches
                        // the caller through getGeoDataSegment and this method's catch.
                        E0_json = getGeoDataSegment("E0_json");
                        token = E0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E1")) // All New Brunswich postalcodes
                {
                    // E1 is the only E segment whose file the constructor checks. An instance
                    // reporting active is therefore known to have E1.json, but not the other nine
                    // E files.
                    if (E1_json != null)
                        token = E1_json.GetValue(postalcode);
                    else
                    {
                        E1_json = getGeoDataSegment("E1_json");
                        token = E1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E2")) // All New Brunswich postalcodes
                {
                    // Example: "e2q 0q0" becomes "E2Q0Q0", fails the E0 and E1 tests and matches
                    // here. It is then looked up in E2.json, which is read from disk only on the
                    // first E2 lookup that loads successfully.
                    if (E2_json != null)
                        token = E2_json.GetValue(postalcode);
                    else
                    {
                        E2_json = getGeoDataSegment("E2_json");
                        token = E2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E3")) // All New Brunswich postalcodes
                {
                    if (E3_json != null)
                        token = E3_json.GetValue(postalcode);
                    else
                    {
                        // The cost of opening, decompressing and parsing E3.json falls on
                        // whichever E3 call comes first. Every later E3 call is a single property
                        // read on the cached object.
                        E3_json = getGeoDataSegment("E3_json");
                        token = E3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E4")) // All New Brunswich postalcodes
                {
                    if (E4_json != null)
                        token = E4_json.GetValue(postalcode);
                    else
                    {
                        E4_json = getGeoDataSegment("E4_json");
                        token = E4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E5")) // All New Brunswich postalcodes
                {
                    if (E5_json != null)
                        token = E5_json.GetValue(postalcode);
                    else
                    {
                        // As in every branch, the field is assigned only after getGeoDataSegment
                        // returns a parsed object. A corrupt E5.json therefore leaves E5_json
                        // null, and the next E5 lookup repeats the failing read.
                        E5_json = getGeoDataSegment("E5_json");
                        token = E5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E6")) // All New Brunswich postalcodes
                {
                    if (E6_json != null)
                        token = E6_json.GetValue(postalcode);
                    else
                    {
                        E6_json = getGeoDataSegment("E6_json");
                        token = E6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E7")) // All New Brunswich postalcodes
                {
                    if (E7_json != null)
                        token = E7_json.GetValue(postalcode);
                    else
                    {
                        E7_json = getGeoDataSegment("E7_json");
                        token = E7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E8")) // All New Brunswich postalcodes
                {
                    if (E8_json != null)
                        token = E8_json.GetValue(postalcode);
                    else
                    {
                        // The string passed must be exactly "E8_json". Passing another segment's
                        // name would load that other file into E8_json, and E8 codes would then be
                        // looked up in the wrong data.
                        E8_json = getGeoDataSegment("E8_json");
                        token = E8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("E9")) // All New Brunswich postalcodes
                {
                    if (E9_json != null)
                        token = E9_json.GetValue(postalcode);
                    else
                    {
                        E9_json = getGeoDataSegment("E9_json");
                        token = E9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G0")) // All Quebec postalcodes
                {
                    // The ten G segments follow the same digit split as E. G0.json is the only one
                    // the constructor checks, so a lookup for G1 through G9 is the first point at
                    // which their files are opened.
                    if (G0_json != null)
                        token = G0_json.GetValue(postalcode);
                    else
                    {
                        G0_json = getGeoDataSegment("G0_json");
                        token = G0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G1")) // All Quebec postalcodes
                {
                    if (G1_json != null)
                        token = G1_json.GetValue(postalcode);
                    else
                    {
                        // Decompression and parsing run only on this first G1 lookup. Later G1
                        // calls are plain reads of the cached object.
                        G1_json = getGeoDataSegment("G1_json");
                        token = G1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G2")) // All Quebec postalcodes
                {
                    if (G2_json != null)
                        token = G2_json.GetValue(postalcode);
                    else
                    {
                        G2_json = getGeoDataSegment("G2_json");
                        token = G2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G3")) // All Quebec postalcodes
                {
                    if (G3_json != null)
                        token = G3_json.GetValue(postalcode);
                    else
                    {
                        G3_json = getGeoDataSegment("G3_json");
                        token = G3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G4")) // All Quebec postalcodes
                {
                    if (G4_json != null)
                        token = G4_json.GetValue(postalcode);
                    else
                    {
                        G4_json = getGeoDataSegment("G4_json");
                        token = G4_json.GetValue(postalcode);
                    }
                    // Whether a G4 code is found depends only on G4.json, since each digit has its
                    // own cached object.
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G5")) // All Quebec postalcodes
                {
                    if (G5_json != null)
                        token = G5_json.GetValue(postalcode);
                    else
                    {
                        G5_json = getGeoDataSegment("G5_json");
                        token = G5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G6")) // All Quebec postalcodes
                {
                    if (G6_json != null)
                        token = G6_json.GetValue(postalcode);
                    else
                    {
                        G6_json = getGeoDataSegment("G6_json");
                        token = G6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G7")) // All Quebec postalcodes
                {
                    if (G7_json != null)
                        token = G7_json.GetValue(postalcode);
                    else
                    {
                        G7_json = getGeoDataSegment("G7_json");
                        token = G7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G8")) // All Quebec postalcodes
                {
                    if (G8_json != null)
                        token = G8_json.GetValue(postalcode);
                    else
                    {
                        G8_json = getGeoDataSegment("G8_json");
                        token = G8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("G9")) // All Quebec postalcodes
                {
                    if (G9_json != null)
                        token = G9_json.GetValue(postalcode);
                    else
                    {
                        G9_json = getGeoDataSegment("G9_json");
                        token = G9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H0")) // All Quebec postalcodes
                {
                    // H codes also route on their first two characters. The cached object for one
                    // digit is never consulted for another, so an H1 code is not found even if
                    // H0.json happens to contain it.
                    if (H0_json != null)
                        token = H0_json.GetValue(postalcode);
                    else
                    {
                        H0_json = getGeoDataSegment("H0_json");
                        token = H0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H1")) // All Quebec postalcodes
                {
                    if (H1_json != null)
                        token = H1_json.GetValue(postalcode);
                    else
                    {
                        H1_json = getGeoDataSegment("H1_json");
                        token = H1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H2")) // All Quebec postalcodes
                {
                    if (H2_json != null)
                        token = H2_json.GetValue(postalcode);
                    else
                    {
                        // Once loaded, H2_json stays in memory alongside every other loaded
                        // segment until the instance is dropped; nothing in the class sets it back
                        // to null.
                        H2_json = getGeoDataSegment("H2_json");
                        token = H2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H3")) // All Quebec postalcodes
                {
                    if (H3_json != null)
                        token = H3_json.GetValue(postalcode);
                    else
                    {
                        H3_json = getGeoDataSegment("H3_json");
                        token = H3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H4")) // All Quebec postalcodes
                {
                    if (H4_json != null)
                        token = H4_json.GetValue(postalcode);
                    else
                    {
                        H4_json = getGeoDataSegment("H4_json");
                        token = H4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H5")) // All Quebec postalcodes
                {
                    if (H5_json != null)
                        token = H5_json.GetValue(postalcode);
                    else
                    {
                        H5_json = getGeoDataSegment("H5_json");
                        token = H5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H6")) // All Quebec postalcodes
                {
                    if (H6_json != null)
                        token = H6_json.GetValue(postalcode);
                    else
                    {
                        H6_json = getGeoDataSegment("H6_json");
                        token = H6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H7")) // All Quebec postalcodes
                {
                    if (H7_json != null)
                        token = H7_json.GetValue(postalcode);
                    else
                    {
                        H7_json = getGeoDataSegment("H7_json");
                        token = H7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H8")) // All Quebec postalcodes
                {
                    if (H8_json != null)
                        token = H8_json.GetValue(postalcode);
                    else
                    {
                        H8_json = getGeoDataSegment("H8_json");
                        token = H8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("H9")) // All Quebec postalcodes
                {
                    if (H9_json != null)
                        token = H9_json.GetValue(postalcode);
                    else
                    {
                        H9_json = getGeoDataSegment("H9_json");
                        token = H9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J0")) // All Quebec postalcodes
                {
                    // J0 through J9 mirror the H layout. Because the chain tests prefixes in
                    // sequence, a J0 code matches on the 34th test, after 33 failed comparisons
                    // for A, B, C and the E, G and H families.
                    if (J0_json != null)
                        token = J0_json.GetValue(postalcode);
                    else
                    {
                        J0_json = getGeoDataSegment("J0_json");
                        token = J0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J1")) // All Quebec postalcodes
                {
                    if (J1_json != null)
                        token = J1_json.GetValue(postalcode);
                    else
                    {
                        J1_json = getGeoDataSegment("J1_json");
                        token = J1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J2")) // All Quebec postalcodes
                {
                    if (J2_json != null)
                        token = J2_json.GetValue(postalcode);
                    else
                    {
                        J2_json = getGeoDataSegment("J2_json");
                        token = J2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J3")) // All Quebec postalcodes
                {
                    if (J3_json != null)
                        token = J3_json.GetValue(postalcode);
                    else
                    {
                        // After this load J3_json holds the parsed file. It answers only codes
                        // whose first two characters are J3.
                        J3_json = getGeoDataSegment("J3_json");
                        token = J3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J4")) // All Quebec postalcodes
                {
                    if (J4_json != null)
                        token = J4_json.GetValue(postalcode);
                    else
                    {
                        J4_json = getGeoDataSegment("J4_json");
                        token = J4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J5")) // All Quebec postalcodes
                {
                    if (J5_json != null)
                        token = J5_json.GetValue(postalcode);
                    else
                    {
                        J5_json = getGeoDataSegment("J5_json");
                        token = J5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J6")) // All Quebec postalcodes
                {
                    if (J6_json != null)
                        token = J6_json.GetValue(postalcode);
                    else
                    {
                        J6_json = getGeoDataSegment("J6_json");
                        token = J6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J7")) // All Quebec postalcodes
                {
                    if (J7_json != null)
                        token = J7_json.GetValue(postalcode);
                    else
                    {
                        J7_json = getGeoDataSegment("J7_json");
                        token = J7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J8")) // All Quebec postalcodes
                {
                    if (J8_json != null)
                        token = J8_json.GetValue(postalcode);
                    else
                    {
                        J8_json = getGeoDataSegment("J8_json");
                        token = J8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("J9")) // All Quebec postalcodes
                {
                    if (J9_json != null)
                        token = J9_json.GetValue(postalcode);
                    else
                    {
                        J9_json = getGeoDataSegment("J9_json");
                        token = J9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K0")) // All Ontario and Quebec postalcodes
                {
                    // K codes split on the digit like the other families. The returned value is
                    // whatever string K0.json maps the key to; nothing here parses or formats it,
                    // so any change in the file format reaches callers unchanged.
                    if (K0_json != null)
                        token = K0_json.GetValue(postalcode);
                    else
                    {
                        K0_json = getGeoDataSegment("K0_json");
                        token = K0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K1")) // All Ontario and Quebec postalcodes
                {
                    if (K1_json != null)
                        token = K1_json.GetValue(postalcode);
                    else
                    {
                        K1_json = getGeoDataSegment("K1_json");
                        token = K1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K2")) // All Ontario and Quebec postalcodes
                {
                    if (K2_json != null)
                        token = K2_json.GetValue(postalcode);
                    else
                    {
                        // Like every non-zero digit segment, K2.json is not in the constructor's
                        // list, so its absence shows up only as an exception from this call.
                        K2_json = getGeoDataSegment("K2_json");
                        token = K2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K3")) // All Ontario and Quebec postalcodes
                {
                    if (K3_json != null)
                        token = K3_json.GetValue(postalcode);
                    else
                    {
                        K3_json = getGeoDataSegment("K3_json");
                        token = K3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K4")) // All Ontario and Quebec postalcodes
                {
                    if (K4_json != null)
                        token = K4_json.GetValue(postalcode);
                    else
                    {
                        K4_json = getGeoDataSegment("K4_json");
                        token = K4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K5")) // All Ontario and Quebec postalcodes
                {
                    if (K5_json != null)
                        token = K5_json.GetValue(postalcode);
                    else
                    {
                        K5_json = getGeoDataSegment("K5_json");
                        token = K5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K6")) // All Ontario and Quebec postalcodes
                {
                    if (K6_json != null)
                        token = K6_json.GetValue(postalcode);
                    else
                    {
                        K6_json = getGeoDataSegment("K6_json");
                        token = K6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K7")) // All Ontario and Quebec postalcodes
                {
                    if (K7_json != null)
                        token = K7_json.GetValue(postalcode);
                    else
                    {
                        K7_json = getGeoDataSegment("K7_json");
                        token = K7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K8")) // All Ontario and Quebec postalcodes
                {
                    if (K8_json != null)
                        token = K8_json.GetValue(postalcode);
                    else
                    {
                        K8_json = getGeoDataSegment("K8_json");
                        token = K8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("K9")) // All Ontario and Quebec postalcodes
                {
                    if (K9_json != null)
                        token = K9_json.GetValue(postalcode);
                    else
                    {
                        K9_json = getGeoDataSegment("K9_json");
                        token = K9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L0")) // All Ontario postalcodes
                {
                    // Adding a two-character segment takes three things: a field named after it, a
                    // branch here with the same literal plus "_json", and a file of that name in
                    // the data directory. Adding it to datafileNames as well makes the constructor
                    // check that file.
                    if (L0_json != null)
                        token = L0_json.GetValue(postalcode);
                    else
                    {
                        L0_json = getGeoDataSegment("L0_json");
                        token = L0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L1")) // All Ontario postalcodes
                {
                    if (L1_json != null)
                        token = L1_json.GetValue(postalcode);
                    else
                    {
                        L1_json = getGeoDataSegment("L1_json");
                        token = L1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L2")) // All Ontario postalcodes
                {
                    if (L2_json != null)
                        token = L2_json.GetValue(postalcode);
                    else
                    {
                        L2_json = getGeoDataSegment("L2_json");
                        token = L2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L3")) // All Ontario postalcodes
                {
                    if (L3_json != null)
                        token = L3_json.GetValue(postalcode);
                    else
                    {
                        L3_json = getGeoDataSegment("L3_json");
                        // A code such as "L3Q0Q0" lands here and nowhere else. A miss returns
                        // empty even if another L file holds the same key.
                        token = L3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L4")) // All Ontario postalcodes
                {
                    if (L4_json != null)
                        token = L4_json.GetValue(postalcode);
                    else
                    {
                        L4_json = getGeoDataSegment("L4_json");
                        token = L4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L5")) // All Ontario postalcodes
                {
                    if (L5_json != null)
                        token = L5_json.GetValue(postalcode);
                    else
                    {
                        L5_json = getGeoDataSegment("L5_json");
                        token = L5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L6")) // All Ontario postalcodes
                {
                    if (L6_json != null)
                        token = L6_json.GetValue(postalcode);
                    else
                    {
                        L6_json = getGeoDataSegment("L6_json");
                        token = L6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L7")) // All Ontario postalcodes
                {
                    if (L7_json != null)
                        token = L7_json.GetValue(postalcode);
                    else
                    {
                        L7_json = getGeoDataSegment("L7_json");
                        token = L7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L8")) // All Ontario postalcodes
                {
                    if (L8_json != null)
                        token = L8_json.GetValue(postalcode);
                    else
                    {
                        L8_json = getGeoDataSegment("L8_json");
                        token = L8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("L9")) // All Ontario postalcodes
                {
                    if (L9_json != null)
                        token = L9_json.GetValue(postalcode);
                    else
                    {
                        L9_json = getGeoDataSegment("L9_json");
                        token = L9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("M")) // All Ontario postalcodes
                {
                    // M is tested as a single letter, and only an M0 field exists. Codes starting
                    // M1 through M9 are therefore also answered from M0.json.
                    if (M0_json != null)
                        token = M0_json.GetValue(postalcode);
                    else
                    {
                        M0_json = getGeoDataSegment("M0_json");
                        token = M0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N0")) // All Ontario postalcodes
                {
                    // N returns to two-character tests. The M test above can't capture N codes
                    // because the first letters differ, so moving N above or below M changes
                    // nothing.
                    if (N0_json != null)
                        token = N0_json.GetValue(postalcode);
                    else
                    {
                        N0_json = getGeoDataSegment("N0_json");
                        token = N0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N1")) // All Ontario postalcodes
                {
                    if (N1_json != null)
                        token = N1_json.GetValue(postalcode);
                    else
                    {
                        N1_json = getGeoDataSegment("N1_json");
                        token = N1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N2")) // All Ontario postalcodes
                {
                    if (N2_json != null)
                        token = N2_json.GetValue(postalcode);
                    else
                    {
                        N2_json = getGeoDataSegment("N2_json");
                        token = N2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N3")) // All Ontario postalcodes
                {
                    if (N3_json != null)
                        token = N3_json.GetValue(postalcode);
                    else
                    {
                        N3_json = getGeoDataSegment("N3_json");
                        token = N3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N4")) // All Ontario postalcodes
                {
                    if (N4_json != null)
                        token = N4_json.GetValue(postalcode);
                    else
                    {
                        // N4.json is read and parsed here in full the first time any N4 code is
                        // requested. Its entire content then stays cached for the rest of the
                        // instance's life.
                        N4_json = getGeoDataSegment("N4_json");
                        token = N4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N5")) // All Ontario postalcodes
                {
                    if (N5_json != null)
                        token = N5_json.GetValue(postalcode);
                    else
                    {
                        N5_json = getGeoDataSegment("N5_json");
                        token = N5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N6")) // All Ontario postalcodes
                {
                    if (N6_json != null)
                        token = N6_json.GetValue(postalcode);
                    else
                    {
                        N6_json = getGeoDataSegment("N6_json");
                        token = N6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N7")) // All Ontario postalcodes
                {
                    if (N7_json != null)
                        token = N7_json.GetValue(postalcode);
                    else
                    {
                        N7_json = getGeoDataSegment("N7_json");
                        token = N7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N8")) // All Ontario postalcodes
                {
                    if (N8_json != null)
                        token = N8_json.GetValue(postalcode);
                    else
                    {
                        N8_json = getGeoDataSegment("N8_json");
                        token = N8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("N9")) // All Ontario postalcodes
                {
                    if (N9_json != null)
                        token = N9_json.GetValue(postalcode);
                    else
                    {
                        N9_json = getGeoDataSegment("N9_json");
                        token = N9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("P")) // All Ontario postalcodes
                {
                    // P, like R, S, X and Y, keeps one file per letter. A first lookup for any P
                    // code parses all of that letter's data in one step.
                    if (P0_json != null)
                        token = P0_json.GetValue(postalcode);
                    else
                    {
                        P0_json = getGeoDataSegment("P0_json");
                        token = P0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("R")) // All Manitoban postalcodes
                {
                    // R0.json is loaded in full on the first R lookup. If it is present but holds
                    // invalid JSON, JObject.Parse throws, and every later R lookup reads and fails
                    // again, because the field stays null.
                    if (R0_json != null)
                        token = R0_json.GetValue(postalcode);
                    else
                    {
                        R0_json = getGeoDataSegment("R0_json");
                        token = R0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("S")) // All Saskatachan postalcodes
                {
                    // An S code whose key is missing from S0.json returns empty, exactly as an
                    // unrouted prefix would.
                    if (S0_json != null)
                        token = S0_json.GetValue(postalcode);
                    else
                    {
                        S0_json = getGeoDataSegment("S0_json");
                        token = S0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T0")) // These are all Alberta postalcodes
                {
                    // T0 through T9 follow the digit split. Of the ten T files, only T0.json is in
                    // the constructor's list.
                    if (T0_json != null)
                        token = T0_json.GetValue(postalcode);
                    else
                    {
                        T0_json = getGeoDataSegment("T0_json");
                        token = T0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T1")) // These are all Alberta postalcodes
                {
                    if (T1_json != null)
                        token = T1_json.GetValue(postalcode);
                    else
                    {
                        T1_json = getGeoDataSegment("T1_json");
                        token = T1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T2")) // These are all Alberta postalcodes
                {
                    if (T2_json != null)
                        token = T2_json.GetValue(postalcode);
                    else
                    {
                        T2_json = getGeoDataSegment("T2_json");
                        token = T2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T3")) // These are all Alberta postalcodes
                {
                    if (T3_json != null)
                        token = T3_json.GetValue(postalcode);
                    else
                    {
                        T3_json = getGeoDataSegment("T3_json");
                        token = T3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T4")) // These are all Alberta postalcodes
                {
                    if (T4_json != null)
                        token = T4_json.GetValue(postalcode);
                    else
                    {
                        // Loading T4 doesn't load its neighbours. A T5 code later still triggers
                        // its own read of T5.json.
                        T4_json = getGeoDataSegment("T4_json");
                        token = T4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T5")) // These are all Alberta postalcodes
                {
                    if (T5_json != null)
                        token = T5_json.GetValue(postalcode);
                    else
                    {
                        T5_json = getGeoDataSegment("T5_json");
                        token = T5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T6")) // These are all Alberta postalcodes
                {
                    if (T6_json != null)
                        token = T6_json.GetValue(postalcode);
                    else
                    {
                        T6_json = getGeoDataSegment("T6_json");
                        token = T6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T7")) // These are all Alberta postalcodes
                {
                    if (T7_json != null)
                        token = T7_json.GetValue(postalcode);
                    else
                    {
                        T7_json = getGeoDataSegment("T7_json");
                        token = T7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T8")) // These are all Alberta postalcodes
                {
                    if (T8_json != null)
                        token = T8_json.GetValue(postalcode);
                    else
                    {
                        T8_json = getGeoDataSegment("T8_json");
                        token = T8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("T9")) // These are all Alberta postalcodes
                {
                    if (T9_json != null)
                        token = T9_json.GetValue(postalcode);
                    else
                    {
                        T9_json = getGeoDataSegment("T9_json");
                        token = T9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V0")) // All BC postalcodes
                {
                    // V0 through V9 form the last digit family. A V0 code is the 88th test,
                    // reached after 87 earlier prefixes have failed.
                    if (V0_json != null)
                        token = V0_json.GetValue(postalcode);
                    else
                    {
                        V0_json = getGeoDataSegment("V0_json");
                        token = V0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V1")) // All BC postalcodes
                {
                    if (V1_json != null)
                        token = V1_json.GetValue(postalcode);
                    else
                    {
                        V1_json = getGeoDataSegment("V1_json");
                        token = V1_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V2")) // All BC postalcodes
                {
                    if (V2_json != null)
                        token = V2_json.GetValue(postalcode);
                    else
                    {
                        V2_json = getGeoDataSegment("V2_json");
                        token = V2_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V3")) // All BC postalcodes
                {
                    if (V3_json != null)
                        token = V3_json.GetValue(postalcode);
                    else
                    {
                        V3_json = getGeoDataSegment("V3_json");
                        token = V3_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V4")) // All BC postalcodes
                {
                    if (V4_json != null)
                        token = V4_json.GetValue(postalcode);
                    else
                    {
                        V4_json = getGeoDataSegment("V4_json");
                        token = V4_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V5")) // All BC postalcodes
                {
                    if (V5_json != null)
                        token = V5_json.GetValue(postalcode);
                    else
                    {
                        V5_json = getGeoDataSegment("V5_json");
                        token = V5_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V6")) // All BC postalcodes
                {
                    if (V6_json != null)
                        token = V6_json.GetValue(postalcode);
                    else
                    {
                        // The first V6 lookup pays for the load; V6_json then answers all V6 codes
                        // directly.
                        V6_json = getGeoDataSegment("V6_json");
                        token = V6_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V7")) // All BC postalcodes
                {
                    if (V7_json != null)
                        token = V7_json.GetValue(postalcode);
                    else
                    {
                        V7_json = getGeoDataSegment("V7_json");
                        token = V7_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V8")) // All BC postalcodes
                {
                    if (V8_json != null)
                        token = V8_json.GetValue(postalcode);
                    else
                    {
                        V8_json = getGeoDataSegment("V8_json");
                        token = V8_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("V9")) // All BC postalcodes
                {
                    if (V9_json != null)
                        token = V9_json.GetValue(postalcode);
                    else
                    {
                        V9_json = getGeoDataSegment("V9_json");
                        token = V9_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("X")) //  postalcodes for NT (X0E,X0A,X0B,X0C), NU(X0A), CN_North(X1A)
                {
                    // Every X code, whatever its second character, goes to X0.json.
                    if (X0_json != null)
                        token = X0_json.GetValue(postalcode);
                    else
                    {
                        X0_json = getGeoDataSegment("X0_json");
                        token = X0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else if (postalcode.StartsWith("Y")) // All Yukon postalcodes
                {
                    // Y is the 99th and last test, so a code reaching it has already failed every
                    // other prefix.
                    if (Y0_json != null)
                        token = Y0_json.GetValue(postalcode);
                    else
                    {
                        Y0_json = getGeoDataSegment("Y0_json");
                        token = Y0_json.GetValue(postalcode);
                    }
                    if (token != null)
                    {
                        geo = token.ToString();
                    }
                    return geo;
                }
                else  // This case is probably not achievable !
                {
                    // Reached by a normalized code whose first character is a letter outside A, B,
                    // C, E, G, H, J, K, L, M, N, P, R, S, T, V, X and Y, such as D or Z. It is
                    // also reached by a leading digit, as in "1ABCDE", or by a digit-family letter
                    // followed by a non-digit, as in "GAA111". No file is read in that case.
                    return geo;
                }
            }
            catch (Exception e)
            {
                // The stack trace goes to standard output before the exception leaves. A segment
                // failure is printed twice: once in getGeoDataSegment and again here.
                Console.WriteLine(e.StackTrace);
                throw e;
            }
        }
        //--------------------===============-------------

        JObject getGeoDataSegment(string what_file)
        {
            // Maps a field-name literal to its file, decompresses it and parses it into a JObject.
            // It returns null without touching the disk when the argument is null or has no
            // underscore. Every call in getGeo passes a literal with an underscore, so from there
            // it either returns a parsed object or throws.
            JObject data_stream = null;
            if (what_file == null || !what_file.Contains("_"))
                return data_stream;
            try
            {
                // Replace changes every underscore, so "A0_json" becomes "A0.json"; a name with
                // two underscores would get two dots.
                string file_name = what_file.Replace("_", ".");
                // The file is resolved under the directory fixed at construction, not under the
                // working directory at call time.
                FileInfo fi = new FileInfo(Path.Combine(geocode_data_dir.FullName, file_name));
                string dataJSON = deCompressFile(fi);
                // JObject.Parse needs the top-level JSON to be an object. An array or malformed
                // text throws JsonReaderException, which is printed and rethrown below.
                data_stream = JObject.Parse(dataJSON);
            }
            catch (Exception e)
            {
                // Any read, decompression or parse failure is printed and propagated. The caller's
                // field assignment then never happens, which keeps the segment unloaded.
                Console.WriteLine(e.StackTrace);
                throw e;
            }
            return data_stream;
        }

        /// <summary>
        /// Reads a gzip file fully into memory and returns its decompressed bytes as one string.
        /// Although the segment files carry a .json extension, their bytes must be gzip data. A
        /// plain JSON file makes GZipStream throw InvalidDataException on the first read.
        /// </summary>
        string deCompressFile(FileInfo fileInfo)
        {
            // Stays empty only if the try throws, and then the rethrow means it is never returned.
            string rawJSON = "";
            // Declared outside the using blocks so the finally can close it, whether both streams
            // were disposed normally or an exception occurred.
            MemoryStream ms = null;
            try
            {
                // OpenRead throws FileNotFoundException when the file is absent. This is where a
                // segment file missing from the directory is first detected.
                using (FileStream originalFileStream = fileInfo.OpenRead())
                {
                    ms = new MemoryStream();

                    // Disposing the GZipStream at the end of its using also closes the FileStream
                    // beneath it. The outer using then disposes that stream again, with no further
                    // effect.
                    using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                    {
                        // Each read copies at most 4096 bytes. The whole decompressed file still
                        // accumulates in the MemoryStream, so for a moment the data exists as the
                        // stream buffer, a copied array from ToArray and a UTF-16 string at once.
                        byte[] buffer = new byte[4096];
                        int numRead;
                        // Read returns 0 only at the end of the decompressed data, which ends the
                        // loop. Before that it may return fewer than 4096 bytes, which is why
                        // numRead, not buffer.Length, is written.
                        while ((numRead = decompressionStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            ms.Write(buffer, 0, numRead);
                        }

                        // The bytes are decoded as UTF-8, so names with accented letters come
                        // through intact.
                        rawJSON = Encoding.UTF8.GetString(ms.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // ms is null only when OpenRead or the first using failed before the MemoryStream
                // was created.
                if (ms != null)
                {
                    ms.Close();
                }
            }
            return rawJSON;
        }
        //--------------------===============-------------
        public bool isActive()
        {
            // Reports the outcome of the constructor's file check. Nothing after the constructor
            // changes it, even if files are later added or removed or a segment fails to load.
            return active;
        }

        /// <summary>
        /// Public entry that hands back the lookup value. It behaves exactly like
        /// canadaGeoCodeLookup below and differs only in how the result reaches the caller.
        /// </summary>
        public string canadaGeoCodeLookupAX(string postalcode)
        {
            return getGeo(postalcode);
        }

        /// <summary>
        /// Writes the result into the caller's variable instead of returning it. If getGeo throws,
        /// the assignment never happens and result keeps whatever value the caller had put in it.
        /// </summary>
        public void canadaGeoCodeLookup(string postalcode, ref string result)
        {
            result = getGeo(postalcode);
        }
    }
}
