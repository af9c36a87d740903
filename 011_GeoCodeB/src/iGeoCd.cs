/*
 * Declares the managed side of the native ACCUGC.DLL geocoder: the sequential structs that native
 * calls read and write, and the P/Invoke entry points that use them. A caller opens the data with
 * agc_open and gets back an integer handle. It passes that handle to the inquiry, record, scroll
 * and date calls, then releases it with agc_close. Inquiry and midpoint fill a TagInquiryAgc in
 * place, and the record and scroll calls fill the TagDataAgc nested inside it, so one struct can
 * carry a whole session.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

/// <summary>
/// AutoDual makes the runtime generate a COM dual interface from this class's public members, so
/// COM clients can reach the type.
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
public class iGeoCd
{
    /// <summary>
    /// Passed by ref to agc_open: the caller supplies datapath, and the native side can write into
    /// errormsg before returning.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TagOpenAgc
    {
        /// <summary>
        /// ByValTStr with SizeConst 256 marshals each string as a fixed 256-character buffer stored
        /// inline in the struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string datapath;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string errormsg;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct TagDataAgc
    {
        /// <summary>
        /// Sequential layout with fixed-size inline strings must match the native record byte for
        /// byte. Reordering, resizing or inserting any field shifts every field after it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string zip_code1;
        /// <summary>
        /// C# long is 64 bits wide, so each of these four coordinates takes eight bytes in the
        /// marshaled layout.
        /// </summary>
        public long latitude_from;
        public long longitude_from;
        public long latitude_to;
        public long longitude_to;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string state_abbrev;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string county_name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 3)]
        public string state_fips;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string county_fips;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string tlid;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string carrier_route;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string pmsa_code;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string cmsa_code;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
        public string tract_number;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string block_number;
        public char side_flag;
        /// <summary>
        /// Both nested structs are embedded inline at the end of the record, not referenced through
        /// pointers.
        /// </summary>
        public TagDecimalLocationAgc dec_latlong;
        public TagDegreesLocationAgc deg_latlong;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct TagDecimalLocationAgc
    {
        public Double latitude_from;
        public Double longitude_from;
        public Double latitude_to;
        public Double longitude_to;
    }
    /// <summary>
    /// One angle split into three integer parts; TagDegreesLocationAgc holds four of these in the
    /// same order as the decimal fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TagDegreesAgc
    {
        public int degrees;
        public int minutes;
        public int seconds;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct TagDegreesLocationAgc
    {
        public TagDegreesAgc latitude_from;
        public TagDegreesAgc longitude_from;
        public TagDegreesAgc latitude_to;
        public TagDegreesAgc longitude_to;
    }
    /// <summary>
    /// zip_code is the input to agc_inquiry and agc_midpoint, and record_count is read back after
    /// the call. record is the buffer that agc_record and the scroll calls overwrite.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TagInquiryAgc
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string zip_code;
        public int match_level;
        public int record_count;
        public TagDataAgc record;
    }
    [StructLayout(LayoutKind.Sequential)]
    public struct TagStartingPosAgc
    {
        /// <summary>
        /// A single 11-character inline buffer; scroll_first in this class takes its start position
        /// as a StringBuilder instead.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string start_pos;
    }
    #region DLL functions
    // Open geocoder data file
    // returns   module handle if success
    //         -1L if cannot open
    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_open", CallingConvention = CallingConvention.Cdecl)]
    public static extern int agc_open(ref TagOpenAgc pszdatapath);
    // Close geocoder data file
    // returns    0 if success
    //         -1 if error encountered during close
    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_close")]
    public static extern int agc_close(int hAccuhnd);
    // Return the effective date of the information
    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_date")]
    public static extern void agc_date(int hAccuhnd, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszdate);

    // Return the data file version 
    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_version")]
    public static extern void agc_version([MarshalAs(UnmanagedType.LPStr)] StringBuilder version, int len);

    /// <summary>
    /// agc_open, agc_inquiry and agc_midpoint declare Cdecl, while the other imports use the
    /// platform default calling convention.
    /// </summary>
    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_inquiry", CallingConvention = CallingConvention.Cdecl)]
    public static extern int agc_inquiry(int hAccuhnd, ref TagInquiryAgc pInquiry);

    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_midpoint", CallingConvention = CallingConvention.Cdecl)]
    public static extern int agc_midpoint(int hAccuhnd, ref TagInquiryAgc pInquiry);

    /// <summary>
    /// Fills pDataAgc with the record numbered recnum from the open handle's current result.
    /// </summary>
    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_record")]
    public static extern int agc_record(int hAccuhnd, ref TagDataAgc pDataAgc, int recnum);

    /// <summary>
    /// Positions a scan at start_pos and returns the first record into pDataAgc; agc_scroll_next
    /// then continues from that position.
    /// </summary>
    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_scroll_first")]
    public static extern int agc_scroll_first(int hAccuhnd, ref TagDataAgc pDataAgc, [MarshalAs(UnmanagedType.LPStr)] StringBuilder start_pos);

    [DllImport("ACCUGC.DLL", CharSet = CharSet.Auto, EntryPoint = "agc_scroll_next")]
    public static extern int agc_scroll_next(int hAccuhnd, ref TagDataAgc pDataAgc);
    #endregion
   
}
