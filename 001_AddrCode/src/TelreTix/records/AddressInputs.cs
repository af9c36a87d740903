using System;
using System.Text;
using AddrCode.DataLayout;

namespace TelreTix.records
{
    /// <summary>
    /// The input fields of the record being coded, as text, for the log lines.
    /// </summary>
    public class AddressInputs
    {
        public string recnum, adl1, adl2, adl3, city, state, zip, urb;

        public AddressInputs(DataLayout.ACCU_INREC inRec)
        {
            recnum = Field(inRec.RecNumber, inRec.RecLen);
            adl1 = Field(inRec.iadl1, inRec.iadl1Len);
            adl2 = Field(inRec.iadl2, inRec.iadl2Len);
            adl3 = Field(inRec.iadl3, inRec.iadl3Len);
            city = Field(inRec.ictyi, inRec.ictyiLen);
            state = Field(inRec.istai, inRec.istaiLen);
            zip = Field(inRec.izipc, inRec.izipcLen);
            urb = Field(inRec.iprurb, inRec.iprurbLen);
        }

        /// <summary>
        /// Decodes the first len bytes as ASCII. A len past the array end is cut to the array
        /// length, and a negative len or a null array gives "".
        /// </summary>
        private static string Field(byte[] data, int len)
        {
            if (data == null) return "";
            return Encoding.ASCII.GetString(data, 0, Math.Max(0, Math.Min(len, data.Length)));
        }

        /// <summary>
        /// One line with the fields in constructor order, each written as decoded.
        /// </summary>
        public override string ToString()
        {
            return "rec=" + recnum + " adl1=" + adl1 + " adl2=" + adl2 + " adl3=" + adl3 + " city=" + city + " state=" + state + " zip=" + zip + " urb=" + urb;
        }
    }
}
