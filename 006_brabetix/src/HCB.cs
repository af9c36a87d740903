/*
 * Formats a property value for the rsb layer. Xn returns rsb:info metadata that declares three
 * required inputs and a double output. ja reads those three inputs by name from the resolver and
 * returns what HOU.v gives for them.
 */
using System;

namespace brabetix
{
    internal class HCB: CLv
    {
        #region CLv Members

        public String Xn()
        {
            // The input names declared here are the same strings that ja passes to Cn.
            String strResult = "<rsb:info title='[item.* | getdisplayvalue()]' desc='Return the commit value from the display value of the property.'><input name='propertytype' desc='propertytype' required='true' /><input name='propertyvalue' desc='propertyvalue' required='true' /><input name='propertyvalues' desc='propertyvalues' required='true' /><output desc='Return the commit value from the display value of the property.' xs:type='double'/></rsb:info>";
            return strResult;
        }

        public String ja(CIx ciResolver, String[] omTokens)
        {
            try
            {
                String propertytype = ciResolver.Cn("propertytype");
                String propertyvalue = ciResolver.Cn("propertyvalue");
                String propertyvalues = ciResolver.Cn("propertyvalues");
                return HOU.v(propertytype, propertyvalue, propertyvalues);
            }
            catch (Exception ex)
            {
                // Any exception, whether from reading an input or from HOU.v, is rethrown as a JI
                // built from RO.Of(this) and RO.fM(ex), so callers only ever see JI from this
                // method.
                throw new JI(RO.Of(this), RO.fM(ex));
            }
        }
        #endregion
    }
}
