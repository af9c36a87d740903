/*
 * Runs a cp call with a connectionid taken from the _userconnection property of the connection
 * passed under "connection". TO then appends each row that the call returns to S.
 */
using EvdeFen.Sql;

namespace rfo170L
{
    internal class Joa : Joi, cm, Sk
    {
        public string R()
        {
            crZ locText = new crZ();
            locText.FV("<rsb:info>");
            locText.FV("</rsb:info>");

            return locText.ToString();
        }

        public void V(cQo g)
        {
            vw locConn = (vw)g.Wa("connection");

            cSp locInput = bm.d();
            locInput.TH("connectionid", locConn.GetConnectionProperty("_userconnection"));

            g.KH(new cp(), locInput, this);
        }

        public void TO(cSp currentRow)
        {
            cQt args = ((cSH)currentRow).q();
            this.S.Add(args);
        }
    }
}
