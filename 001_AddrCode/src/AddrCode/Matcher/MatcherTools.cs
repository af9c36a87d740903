/*
 * Splits free-text address input into uppercase words and tests single words against two fixed
 * tables: compass directions and street-type suffixes. StringToWords breaks a string on spaces and
 * uppercases each piece. Its output then suits IsDirectionalWord and IsSuffixWord, which compare
 * case-sensitively against the all-uppercase entries. Both lookups scan a flat static array from
 * the start, so any entry counts as a match wherever it sits in the table. The class keeps no
 * state besides the two arrays, which none of these methods modify, so the methods can be called
 * in any order.
 */
using System;
using System.Collections.Generic;

namespace AddrCode.Matcher
{
    /// <summary>
    /// Every member is static, so callers use the class name directly and never need an instance.
    /// </summary>
    class MatcherTools
    {
        // Storage for the directional words.
        static string[] m_DirectionalWords =
        {
          "EAST","E",
          "NORTH","N",
          "NORTHEAST","NE",
          "NORTHWEST","NW",
          "SOUTH","S",
          "SOUTHEAST","SE",
          "SOUTHWEST","SW",
          "WEST","W"
        };

        // Storage for the suffix mappings.
        static string[] m_SuffixWords =
             {   
           "ALLEE","ALLEY","ALY",
           "ALLEY","ALLEY","ALY",
           "ALLY","ALLEY","ALY",
           "ALY","ALLEY","ALY",
           "ANEX","ANNEX","ANX",
           "ANNEX","ANNEX","ANX",
           "ANNX","ANNEX","ANX",
           "ANX","ANNEX","ANX",
           "ARC","ARCADE","ARC",
           "ARCADE","ARCADE","ARC",
           "AV","AVENUE","AVE",
           "AVE","AVENUE","AVE",
           "AVEN","AVENUE","AVE",
           "AVENU","AVENUE","AVE",
           "AVENUE","AVENUE","AVE",
           "AVN","AVENUE","AVE",
           "AVNUE","AVENUE","AVE",
           "BAYOO","BAYOU","BYU",
           "BAYOU","BAYOU","BYU",
           "BCH","BEACH","BCH",
           "BEACH","BEACH","BCH",
           "BEND","BEND","BND",
           "BND","BEND","BND",
           "BLF","BLUFF","BLF",
           "BLUF","BLUFF","BLF",
           "BLUFF","BLUFF","BLF",
           "BLUFFS","BLUFFS","BLFS",
           "BOT","BOTTOM","BTM",
           "BTM","BOTTOM","BTM",
           "BOTTM","BOTTOM","BTM",
           "BOTTOM","BOTTOM","BTM",
           "BLVD","BOULEVARD","BLVD",
           "BOUL","BOULEVARD","BLVD",
           "BOULEVARD","BOULEVARD","BLVD",
           "BOULV","BOULEVARD","BLVD",
           "BR","BRANCH","BR",
           "BRNCH","BRANCH","BR",
           "BRANCH","BRANCH","BR",
           "BRDGE","BRIDGE","BRG",
           "BRG","BRIDGE","BRG",
           "BRIDGE","BRIDGE","BRG",
           "BRK","BROOK","BRK",
           "BROOK","BROOK","BRK",
           "BROOKS","BROOKS","BRKS",
           "BURG","BURG","BG",
           "BURGS","BURGS","BGS",
           "BYP","BYPASS","BYP",
           "BYPA","BYPASS","BYP",
           "BYPAS","BYPASS","BYP",
           "BYPASS","BYPASS","BYP",
           "BYPS","BYPASS","BYP",
           "CAMP","CAMP","CP",
           "CP","CAMP","CP",
           "CMP","CAMP","CP",
           "CANYN","CANYON","CYN",
           "CANYON","CANYON","CYN",
           "CNYN","CANYON","CYN",
           "CAPE","CAPE","CPE",
           "CPE","CAPE","CPE",
           "CAUSEWAY","CAUSEWAY","CSWY",
           "CAUSWAY","CAUSEWAY","CSWY",
           "CSWY","CAUSEWAY","CSWY",
           "CEN","CENTER","CTR",
           "CENT","CENTER","CTR",
           "CENTER","CENTER","CTR",
           "CENTR","CENTER","CTR",
           "CENTRE","CENTER","CTR",
           "CNTER","CENTER","CTR",
           "CNTR","CENTER","CTR",
           "CTR","CENTER","CTR",
           "CENTERS","CENTERS","CTRS",
           "CIR","CIRCLE","CIR",
           "CIRC","CIRCLE","CIR",
           "CIRCL","CIRCLE","CIR",
           "CIRCLE","CIRCLE","CIR",
           "CRCL","CIRCLE","CIR",
           "CRCLE","CIRCLE","CIR",
           "CIRCLES","CIRCLES","CIRS",
           "CLF","CLIFF","CLF",
           "CLIFF","CLIFF","CLF",
           "CLFS","CLIFFS","CLFS",
           "CLIFFS","CLIFFS","CLFS",
           "CLB","CLUB","CLB",
           "CLUB","CLUB","CLB",
           "COMMON","COMMON","CMN",
           "COMMONS","COMMONS","CMNS",
           "COR","CORNER","COR",
           "CORNER","CORNER","COR",
           "CORNERS","CORNERS","CORS",
           "CORS","CORNERS","CORS",
           "COURSE","COURSE","CRSE",
           "CRSE","COURSE","CRSE",
           "COURT","COURT","CT",
           "CT","COURT","CT",
           "COURTS","COURTS","CTS",
           "CTS","COURTS","CTS",
           "COVE","COVE","CV",
           "CV","COVE","CV",
           "COVES","COVES","CVS",
           "CREEK","CREEK","CRK",
           "CRK","CREEK","CRK",
           "CRESCENT","CRESCENT","CRES",
           "CRES","CRESCENT","CRES",
           "CRSENT","CRESCENT","CRES",
           "CRSNT","CRESCENT","CRES",
           "CREST","CREST","CRST",
           "CROSSING","CROSSING","XING",
           "CRSSNG","CROSSING","XING",
           "XING","CROSSING","XING",
           "CROSSROAD","CROSSROAD","XRD",
           "CROSSROADS","CROSSROADS","XRDS",
           "CURVE","CURVE","CURV",
           "DALE","DALE","DL",
           "DL","DALE","DL",
           "DAM","DAM","DM",
           "DM","DAM","DM",
           "DIV","DIVIDE","DV",
           "DIVIDE","DIVIDE","DV",
           "DV","DIVIDE","DV",
           "DVD","DIVIDE","DV",
           "DR","DRIVE","DR",
           "DRIV","DRIVE","DR",
           "DRIVE","DRIVE","DR",
           "DRV","DRIVE","DR",
           "DRIVES","DRIVES","DRS",
           "EST","ESTATE","EST",
           "ESTATE","ESTATE","EST",
           "ESTATES","ESTATES","ESTS",
           "ESTS","ESTATES","ESTS",
           "EXP","EXPRESSWAY","EXPY",
           "EXPR","EXPRESSWAY","EXPY",
           "EXPRESS","EXPRESSWAY","EXPY",
           "EXPRESSWAY","EXPRESSWAY","EXPY",
           "EXPW","EXPRESSWAY","EXPY",
           "EXPY","EXPRESSWAY","EXPY",
           "EXT","EXTENSION","EXT",
           "EXTENSION","EXTENSION","EXT",
           "EXTN","EXTENSION","EXT",
           "EXTNSN","EXTENSION","EXT",
           "EXTS","EXTENSIONS","EXTS",
           "FALL","FALL","FALL",
           "FALLS","FALLS","FLS",
           "FLS","FALLS","FLS",
           "FERRY","FERRY","FRY",
           "FRRY","FERRY","FRY",
           "FRY","FERRY","FRY",
           "FIELD","FIELD","FLD",
           "FLD","FIELD","FLD",
           "FIELDS","FIELDS","FLDS",
           "FLDS","FIELDS","FLDS",
           "FLAT","FLAT","FLT",
           "FLT","FLAT","FLT",
           "FLATS","FLATS","FLTS",
           "FLTS","FLATS","FLTS",
           "FORD","FORD","FRD",
           "FRD","FORD","FRD",
           "FORDS","FORDS","FRDS",
           "FOREST","FOREST","FRST",
           "FORESTS","FOREST","FRST",
           "FRST","FOREST","FRST",
           "FORG","FORGE","FRG",
           "FORGE","FORGE","FRG",
           "FRG","FORGE","FRG",
           "FORGES","FORGES","FRGS",
           "FORK","FORK","FRK",
           "FRK","FORK","FRK",
           "FORKS","FORKS","FRKS",
           "FRKS","FORKS","FRKS",
           "FORT","FORT","FT",
           "FRT","FORT","FT",
           "FT","FORT","FT",
           "FREEWAY","FREEWAY","FWY",
           "FREEWY","FREEWAY","FWY",
           "FRWAY","FREEWAY","FWY",
           "FRWY","FREEWAY","FWY",
           "FWY","FREEWAY","FWY",
           "GARDEN","GARDEN","GDN",
           "GARDN","GARDEN","GDN",
           "GRDEN","GARDEN","GDN",
           "GRDN","GARDEN","GDN",
           "GARDENS","GARDENS","GDNS",
           "GDNS","GARDENS","GDNS",
           "GRDNS","GARDENS","GDNS",
           "GATEWAY","GATEWAY","GTWY",
           "GATEWY","GATEWAY","GTWY",
           "GATWAY","GATEWAY","GTWY",
           "GTWAY","GATEWAY","GTWY",
           "GTWY","GATEWAY","GTWY",
           "GLEN","GLEN","GLN",
           "GLN","GLEN","GLN",
           "GLENS","GLENS","GLNS",
           "GREEN","GREEN","GRN",
           "GRN","GREEN","GRN",
           "GREENS","GREENS","GRNS",
           "GROV","GROVE","GRV",
           "GROVE","GROVE","GRV",
           "GRV","GROVE","GRV",
           "GROVES","GROVES","GRVS",
           "HARB","HARBOR","HBR",
           "HARBOR","HARBOR","HBR",
           "HARBR","HARBOR","HBR",
           "HBR","HARBOR","HBR",
           "HRBOR","HARBOR","HBR",
           "HARBORS","HARBORS","HBRS",
           "HAVEN","HAVEN","HVN",
           "HVN","HAVEN","HVN",
           "HT","HEIGHTS","HTS",
           "HTS","HEIGHTS","HTS",
           "HIGHWAY","HIGHWAY","HWY",
           "HIGHWY","HIGHWAY","HWY",
           "HIWAY","HIGHWAY","HWY",
           "HIWY","HIGHWAY","HWY",
           "HWAY","HIGHWAY","HWY",
           "HWY","HIGHWAY","HWY",
           "HILL","HILL","HL",
           "HL","HILL","HL",
           "HILLS","HILLS","HLS",
           "HLS","HILLS","HLS",
           "HLLW","HOLLOW","HOLW",
           "HOLLOW","HOLLOW","HOLW",
           "HOLLOWS","HOLLOW","HOLW",
           "HOLW","HOLLOW","HOLW",
           "HOLWS","HOLLOW","HOLW",
           "INLT","INLET","INLT",
           "IS","ISLAND","IS",
           "ISLAND","ISLAND","IS",
           "ISLND","ISLAND","IS",
           "ISLANDS","ISLANDS","ISS",
           "ISLNDS","ISLANDS","ISS",
           "ISS","ISLANDS","ISS",
           "ISLE","ISLE","ISLE",
           "ISLES","ISLE","ISLE",
           "JCT","JUNCTION","JCT",
           "JCTION","JUNCTION","JCT",
           "JCTN","JUNCTION","JCT",
           "JUNCTION","JUNCTION","JCT",
           "JUNCTN","JUNCTION","JCT",
           "JUNCTON","JUNCTION","JCT",
           "JCTNS","JUNCTIONS","JCTS",
           "JCTS","JUNCTIONS","JCTS",
           "JUNCTIONS","JUNCTIONS","JCTS",
           "KEY","KEY","KY",
           "KY","KEY","KY",
           "KEYS","KEYS","KYS",
           "KYS","KEYS","KYS",
           "KNL","KNOLL","KNL",
           "KNOL","KNOLL","KNL",
           "KNOLL","KNOLL","KNL",
           "KNLS","KNOLLS","KNLS",
           "KNOLLS","KNOLLS","KNLS",
           "LK","LAKE","LK",
           "LAKE","LAKE","LK",
           "LKS","LAKES","LKS",
           "LAKES","LAKES","LKS",
           "LAND","LAND","LAND",
           "LANDING","LANDING","LNDG",
           "LNDG","LANDING","LNDG",
           "LNDNG","LANDING","LNDG",
           "LANE","LANE","LN",
           "LN","LANE","LN",
           "LGT","LIGHT","LGT",
           "LIGHT","LIGHT","LGT",
           "LIGHTS","LIGHTS","LGTS",
           "LF","LOAF","LF",
           "LOAF","LOAF","LF",
           "LCK","LOCK","LCK",
           "LOCK","LOCK","LCK",
           "LCKS","LOCKS","LCKS",
           "LOCKS","LOCKS","LCKS",
           "LDG","LODGE","LDG",
           "LDGE","LODGE","LDG",
           "LODG","LODGE","LDG",
           "LODGE","LODGE","LDG",
           "LOOP","LOOP","LOOP",
           "LOOPS","LOOP","LOOP",
           "MALL","MALL","MALL",
           "MNR","MANOR","MNR",
           "MANOR","MANOR","MNR",
           "MANORS","MANORS","MNRS",
           "MNRS","MANORS","MNRS",
           "MEADOW","MEADOW","MDW",
           "MDW","MEADOWS","MDWS",
           "MDWS","MEADOWS","MDWS",
           "MEADOWS","MEADOWS","MDWS",
           "MEDOWS","MEADOWS","MDWS",
           "MEWS","MEWS","MEWS",
           "MILL","MILL","ML",
           "MILLS","MILLS","MLS",
           "MISSN","MISSION","MSN",
           "MSSN","MISSION","MSN",
           "MOTORWAY","MOTORWAY","MTWY",
           "MNT","MOUNT","MT",
           "MT","MOUNT","MT",
           "MOUNT","MOUNT","MT",
           "MNTAIN","MOUNTAIN","MTN",
           "MNTN","MOUNTAIN","MTN",
           "MOUNTAIN","MOUNTAIN","MTN",
           "MOUNTIN","MOUNTAIN","MTN",
           "MTIN","MOUNTAIN","MTN",
           "MTN","MOUNTAIN","MTN",
           "MNTNS","MOUNTAINS","MTNS",
           "MOUNTAINS","MOUNTAINS","MTNS",
           "NCK","NECK","NCK",
           "NECK","NECK","NCK",
           "ORCH","ORCHARD","ORCH",
           "ORCHARD","ORCHARD","ORCH",
           "ORCHRD","ORCHARD","ORCH",
           "OVAL","OVAL","OVAL",
           "OVL","OVAL","OVAL",
           "OVERPASS","OVERPASS","OPAS",
           "PARK","PARK","PARK",
           "PRK","PARK","PARK",
           "PARKS","PARKS","PARK",
           "PARKWAY","PARKWAY","PKWY",
           "PARKWY","PARKWAY","PKWY",
           "PKWAY","PARKWAY","PKWY",
           "PKWY","PARKWAY","PKWY",
           "PKY","PARKWAY","PKWY",
           "PARKWAYS","PARKWAYS","PKWY",
           "PKWYS","PARKWAYS","PKWY",
           "PASS","PASS","PASS",
           "PASSAGE","PASSAGE","PSGE",
           "PATH","PATH","PATH",
           "PATHS","PATH","PATH",
           "PIKE","PIKE","PIKE",
           "PIKES","PIKE","PIKE",
           "PINE","PINE","PNE",
           "PINES","PINES","PNES",
           "PNES","PINES","PNES",
           "PL","PLACE","PL",
           "PLAIN","PLAIN","PLN",
           "PLN","PLAIN","PLN",
           "PLAINS","PLAINS","PLNS",
           "PLNS","PLAINS","PLNS",
           "PLAZA","PLAZA","PLZ",
           "PLZ","PLAZA","PLZ",
           "PLZA","PLAZA","PLZ",
           "POINT","POINT","PT",
           "PT","POINT","PT",
           "POINTS","POINTS","PTS",
           "PTS","POINTS","PTS",
           "PORT","PORT","PRT",
           "PRT","PORT","PRT",
           "PORTS","PORTS","PRTS",
           "PRTS","PORTS","PRTS",
           "PR","PRAIRIE","PR",
           "PRAIRIE","PRAIRIE","PR",
           "PRR","PRAIRIE","PR",
           "RAD","RADIAL","RADL",
           "RADIAL","RADIAL","RADL",
           "RADIEL","RADIAL","RADL",
           "RADL","RADIAL","RADL",
           "RAMP","RAMP","RAMP",
           "RANCH","RANCH","RNCH",
           "RANCHES","RANCH","RNCH",
           "RNCH","RANCH","RNCH",
           "RNCHS","RANCH","RNCH",
           "RAPID","RAPID","RPD",
           "RPD","RAPID","RPD",
           "RAPIDS","RAPIDS","RPDS",
           "RPDS","RAPIDS","RPDS",
           "REST","REST","RST",
           "RST","REST","RST",
           "RDG","RIDGE","RDG",
           "RDGE","RIDGE","RDG",
           "RIDGE","RIDGE","RDG",
           "RDGS","RIDGES","RDGS",
           "RIDGES","RIDGES","RDGS",
           "RIV","RIVER","RIV",
           "RIVER","RIVER","RIV",
           "RVR","RIVER","RIV",
           "RIVR","RIVER","RIV",
           "RD","ROAD","RD",
           "ROAD","ROAD","RD",
           "ROADS","ROADS","RDS",
           "RDS","ROADS","RDS",
           "ROUTE","ROUTE","RTE",
           "ROW","ROW","ROW",
           "RUE","RUE","RUE",
           "RUN","RUN","RUN",
           "SHL","SHOAL","SHL",
           "SHOAL","SHOAL","SHL",
           "SHLS","SHOALS","SHLS",
           "SHOALS","SHOALS","SHLS",
           "SHOAR","SHORE","SHR",
           "SHORE","SHORE","SHR",
           "SHR","SHORE","SHR",
           "SHOARS","SHORES","SHRS",
           "SHORES","SHORES","SHRS",
           "SHRS","SHORES","SHRS",
           "SKYWAY","SKYWAY","SKWY",
           "SPG","SPRING","SPG",
           "SPNG","SPRING","SPG",
           "SPRING","SPRING","SPG",
           "SPRNG","SPRING","SPG",
           "SPGS","SPRINGS","SPGS",
           "SPNGS","SPRINGS","SPGS",
           "SPRINGS","SPRINGS","SPGS",
           "SPRNGS","SPRINGS","SPGS",
           "SPUR","SPUR","SPUR",
           "SPURS","SPURS","SPUR",
           "SQ","SQUARE","SQ",
           "SQR","SQUARE","SQ",
           "SQRE","SQUARE","SQ",
           "SQU","SQUARE","SQ",
           "SQUARE","SQUARE","SQ",
           "SQRS","SQUARES","SQS",
           "SQUARES","SQUARES","SQS",
           "STA","STATION","STA",
           "STATION","STATION","STA",
           "STATN","STATION","STA",
           "STN","STATION","STA",
           "STRA","STRAVENUE","STRA",
           "STRAV","STRAVENUE","STRA",
           "STRAVEN","STRAVENUE","STRA",
           "STRAVENUE","STRAVENUE","STRA",
           "STRAVN","STRAVENUE","STRA",
           "STRVN","STRAVENUE","STRA",
           "STRVNUE","STRAVENUE","STRA",
           "STREAM","STREAM","STRM",
           "STREME","STREAM","STRM",
           "STRM","STREAM","STRM",
           "STREET","STREET","ST",
           "STRT","STREET","ST",
           "ST","STREET","ST",
           "STR","STREET","ST",
           "STREETS","STREETS","STS",
           "SMT","SUMMIT","SMT",
           "SUMIT","SUMMIT","SMT",
           "SUMITT","SUMMIT","SMT",
           "SUMMIT","SUMMIT","SMT",
           "TER","TERRACE","TER",
           "TERR","TERRACE","TER",
           "TERRACE","TERRACE","TER",
           "THROUGHWAY","THROUGHWAY","TRWY",
           "TRACE","TRACE","TRCE",
           "TRACES","TRACE","TRCE",
           "TRCE","TRACE","TRCE",
           "TRACK","TRACK","TRAK",
           "TRACKS","TRACK","TRAK",
           "TRAK","TRACK","TRAK",
           "TRK","TRACK","TRAK",
           "TRKS","TRACK","TRAK",
           "TRAFFICWAY","TRAFFICWAY","TRFY",
           "TRAIL","TRAIL","TRL",
           "TRAILS","TRAIL","TRL",
           "TRL","TRAIL","TRL",
           "TRLS","TRAIL","TRL",
           "TRAILER","TRAILER","TRLR",
           "TRLR","TRAILER","TRLR",
           "TRLRS","TRAILER","TRLR",
           "TUNEL","TUNNEL","TUNL",
           "TUNL","TUNNEL","TUNL",
           "TUNLS","TUNNEL","TUNL",
           "TUNNEL","TUNNEL","TUNL",
           "TUNNELS","TUNNEL","TUNL",
           "TUNNL","TUNNEL","TUNL",
           "TRNPK","TURNPIKE","TPKE",
           "TURNPIKE","TURNPIKE","TPKE",
           "TURNPK","TURNPIKE","TPKE",
           "UNDERPASS","UNDERPASS","UPAS",
           "UN","UNION","UN",
           "UNION","UNION","UN",
           "UNIONS","UNIONS","UNS",
           "VALLEY","VALLEY","VLY",
           "VALLY","VALLEY","VLY",
           "VLLY","VALLEY","VLY",
           "VLY","VALLEY","VLY",
           "VALLEYS","VALLEYS","VLYS",
           "VLYS","VALLEYS","VLYS",
           "VDCT","VIADUCT","VIA",
           "VIA","VIADUCT","VIA",
           "VIADCT","VIADUCT","VIA",
           "VIADUCT","VIADUCT","VIA",
           "VIEW","VIEW","VW",
           "VW","VIEW","VW",
           "VIEWS","VIEWS","VWS",
           "VWS","VIEWS","VWS",
           "VILL","VILLAGE","VLG",
           "VILLAG","VILLAGE","VLG",
           "VILLAGE","VILLAGE","VLG",
           "VILLG","VILLAGE","VLG",
           "VILLIAGE","VILLAGE","VLG",
           "VLG","VILLAGE","VLG",
           "VILLAGES","VILLAGES","VLGS",
           "VLGS","VILLAGES","VLGS",
           "VILLE","VILLE","VL",
           "VL","VILLE","VL",
           "VIS","VISTA","VIS",
           "VIST","VISTA","VIS",
           "VISTA","VISTA","VIS",
           "VST","VISTA","VIS",
           "VSTA","VISTA","VIS",
           "WALK","WALK","WALK",
           "WALKS","WALKS","WALK",
           "WALL","WALL","WALL",
           "WY","WAY","WAY",
           "WAY","WAY","WAY",
           "WAYS","WAYS","WAYS",
           "WELL","WELL","WL",
           "WELLS","WELLS","WLS",
           "WLS","WELLS","WLS"
        };

        /// <summary>
        /// Reports whether sWord equals any string in m_SuffixWords. The table is written in rows
        /// of three: a spelling that may appear in input, the full street type, and its short form.
        /// The scan ignores that layout and walks the flat array, so a variant, a full name or an
        /// abbreviation all match. For example, "AVN", "AVENUE" and "AVE" each return true.
        /// Matching is exact and case-sensitive, so "Ave" returns false unless it was uppercased
        /// first, as StringToWords does.
        /// </summary>
        public static bool IsSuffixWord(string sWord)
        {
            // Starts false, so a word that appears nowhere in the table returns false.
            bool blnWordFound;
            blnWordFound = false;

            // Linear scan over the whole table. Words that repeat across rows, such as "AVENUE",
            // do no harm because the first hit ends the search.
            foreach (string sWordPresent in m_SuffixWords)
            {
                // String.CompareTo is a culture-sensitive, case-sensitive comparison that returns
                // 0 only for equal strings. A null sWord sorts before every string, so it never
                // yields 0, and the method returns false rather than throwing.
                if (sWordPresent.CompareTo(sWord) == 0)
                {
                    blnWordFound = true;
                    // The first match settles the answer, so the remaining entries need not be
                    // checked.
                    break;
                }
            }
            return blnWordFound;
        }

        /// <summary>
        /// Same linear scan as IsSuffixWord, but over m_DirectionalWords. That table holds the
        /// eight compass directions as full-word and abbreviation pairs, so "NORTHEAST" and "NE"
        /// both return true. Matching is case-sensitive, so "ne" or "North" return false unless
        /// uppercased first. Single letters such as "E" or "W" are entries too, so any one-letter
        /// word equal to one of them counts as directional.
        /// </summary>
        public static bool IsDirectionalWord(string sWord)
        {
            // False until an entry matches; a word not among the sixteen entries leaves it false.
            bool blnWordFound = false;

            foreach (string sWordPresent in m_DirectionalWords)
            {
                // Exact, case-sensitive equality through CompareTo. A null word never compares
                // equal, so the result is false.
                if (sWordPresent.CompareTo(sWord) == 0)
                {
                    blnWordFound = true;
                    // Stops at the first equal entry.
                    break;
                }
            }
            return blnWordFound;
        }

       /// <summary>
       /// Splits sString on the space character and appends each non-empty word, uppercased, to the
       /// end of WordList. Entries already in WordList are kept, so callers wanting a fresh list
       /// must clear it first. Only ' ' separates words: a tab or other whitespace stays inside the
       /// word it touches. Leading spaces, trailing spaces and runs of spaces never produce empty
       /// words. A null sString throws when Length is read, and a null WordList throws on the first
       /// Add.
       /// </summary>
       public static void StringToWords(List<string> WordList, string sString)
        {
            int lngEndPosition;
            int lngWordStart, lngWordEnd, i;

            // Index of the last character; for an empty string this is -1.
            lngEndPosition = sString.Length - 1;
            lngWordStart = 0;
            lngWordEnd = 0;

            i = 0;

            // With an empty string the exit flag is set before the loop, so WordList is left
            // unchanged and the body never runs.
            bool blnExitLoop = (lngEndPosition >= 0 ? false : true);
            // Each pass skips any spaces, marks where the next word starts and scans to its end,
            // then adds it. Trace for "  main st" (last index 8): the first pass skips indices 0
            // and 1, reads 2 to 5 and adds "MAIN", stopping at the space at 6. The second pass
            // starts at 7, reads 7 to 8 and adds "ST". It then ends because i has reached 9, past
            // the last index.
            while (!blnExitLoop)
            {
                while (i <= lngEndPosition && sString[i] == ' ') i++;

                // Test for a word
                lngWordStart = i;
                
                while (i <= lngEndPosition && sString[i] != ' ') i++;
                // The scan stops on the first space or one past the end, so the word's last
                // character sits at i - 1. If no characters were read, which happens when only
                // trailing spaces remained, lngWordEnd comes out one less than lngWordStart.
                lngWordEnd = i - 1;

                // Keeps empty words out of the list. For "AB  " (last index 3), the second pass
                // skips the spaces to i = 4, giving a start of 4 and an end of 3, so nothing is
                // added.
                if (lngWordStart <= lngWordEnd)
                {
                    // Length is end minus start plus one, because both positions are inclusive.
                    // For "MAIN" at indices 2 to 5 that is 4 characters.
                    string sWord = sString.Substring(lngWordStart, lngWordEnd - lngWordStart + 1);
                    // ToUpper uses the current culture. Uppercasing here is what lets the words
                    // match the uppercase tables, whose lookups compare case-sensitively.
                    sWord = sWord.ToUpper();
                    WordList.Add(sWord);
                    sWord = null;
                }

                // Ends the outer loop once the scan has passed the last character. This happens
                // either after a word that ran to the end of the string or after trailing spaces
                // were skipped.
                if (i > lngEndPosition) blnExitLoop = true;
                // Steps over the space that ended the word; the leading-space loop would skip it
                // anyway. After the exit flag is set, the extra step has no effect because the
                // loop does not run again.
                i++;
            } 
        }
    }
}
