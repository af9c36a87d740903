/*
 * Works like a four-input formatter. Xn publishes rsb:info metadata for the required inputs
 * propertyname, propertytype, propertyvalue and propertyvalues. ja reads each of them by name from
 * the resolver and returns HOU.Y of the four values, with null as a fifth argument. Any exception
 * raised there is rewrapped as JI.
 */
using System;
using EvdeFen.Sql;

namespace brabetix
{
    internal class HCK: CLv
    {
        internal static char[] B;

        #region CLv Members

        public String Xn()
        {
            string strResult = "<rsb:info title='[item.* | getcommitvalue()]' desc='Return the commit value from the display value of the property.'><input name='propertyname' desc='propertyname' required='true' /><input name='propertytype' desc='propertytype' required='true' /><input name='propertyvalue' desc='propertyvalue' required='true' /><input name='propertyvalues' desc='propertyvalues' required='true' /><output desc='Return the commit value from the display value of the property.' xs:type='double'/></rsb:info>";
            return strResult;
        }

        public String ja(CIx ciResolver, String[] omTokens)
        {
            try
            {
                String propertyname = ciResolver.Cn("propertyname");
                String propertytype = ciResolver.Cn("propertytype");
                String propertyvalue = ciResolver.Cn("propertyvalue");
                String propertyvalues = ciResolver.Cn("propertyvalues");

                // The trailing null fills HOU.Y's fifth argument; nothing for that slot is read
                // from the resolver.
                return HOU.Y(propertyname, propertytype, propertyvalue, propertyvalues, null);
            }
            catch (Exception ex)
            {
                throw new JI(RO.Of(this), RO.fM(ex));
            }
        }
        #endregion
    }
}
