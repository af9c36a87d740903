/*
 * Holds ASCII byte arrays that spell field names, all sharing the prefix AZSETQUERY_I followed by
 * a short suffix; only data is shown, with no behavior.
 */
namespace TelreTix
{
    /// <summary>
    /// Every field is a public, writable array created per instance, so changing one object's bytes
    /// leaves other instances untouched.
    /// </summary>
    public class input_address
    {
        /// <summary>
        /// Lengths vary with the suffix, from 16 bytes for the IADL, CTYI, STAI and ZIPC names to
        /// 21 for IFOREIGNID, so readers must use each array's Length rather than a fixed size.
        /// </summary>
        public byte[] AZSetQuery_irecid = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'R' ,(byte)'E',(byte)'C',(byte)'I',(byte)'D'};
        public byte[] AZSetQuery_iadl1 = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'A' ,(byte)'D',(byte)'L',(byte)'1'};
        public byte[] AZSetQuery_iadl2 = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'A' ,(byte)'D',(byte)'L',(byte)'2'};
        public byte[] AZSetQuery_iadl3 = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'A' ,(byte)'D',(byte)'L',(byte)'3'};
        public byte[] AZSetQuery_ictyi = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'C' ,(byte)'T',(byte)'Y',(byte)'I'};
        public byte[] AZSetQuery_istai = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'S' ,(byte)'T',(byte)'A',(byte)'I'};
        public byte[] AZSetQuery_izipc = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'Z' ,(byte)'I',(byte)'P',(byte)'C'};
        public byte[] AZSetQuery_iprurb = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'P' ,(byte)'R',(byte)'U',(byte)'R',(byte)'B'};
        public byte[] AZSetQuery_iforeignid = { (byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'F' ,(byte)'O',(byte)'R',(byte)'E',(byte)'I',(byte)'G',(byte)'N',(byte)'I',(byte)'D'};
        /// <summary>
        /// Though split over several source lines, this is one 19-byte array ending in ICOUNTRY;
        /// none of the arrays carries a terminating zero byte.
        /// </summary>
        public byte[] AZSetQuery_icountry = {(byte)'A' ,(byte)'Z',(byte)'S', (byte)'E' ,(byte)'T',(byte)'Q',(byte)'U',(byte)'E',(byte)'R',(byte)'Y',(byte)'_',(byte)'I',(byte)'C',
(byte)'O',(byte)'U',(byte)'N',(byte)'T',(byte)'R',(byte)'Y'

        };
    }
}
