/*
 * Base SAX handler for one XML part of a workbook package. The constructor registers the handler
 * with the CbD file and creates an Oep parser that reports back to it. g and M receive element
 * start and end events, strip an x: prefix and pass the bare name to MI and MB, which subclasses
 * override. While L is true, character data arriving through Oe and Os accumulates in bwg, and
 * sp() disposes the parser once parsing is over.
 */
using System;

namespace rxo180C
{

    ///
    /// The base XML Handler for the parts of a workbook package.
    /// It strips the "x:" prefix from element names and collects
    /// element text while collecting is switched on.
    ///
    internal abstract class CbV : CY, CbJ
    {
        protected CbD bwf;
        protected Oep n;
        protected Nkf bwg;
        protected object J;
        protected bool L;
        private string prefix = null;

        protected CbV(CbD file, object signals)
        {
            bwf = file;
            bwf.Y(this);
            J = signals;

            // The parser is given this handler, so its events come back to g, M, Oe and Os. Its
            // settings are applied before any text is fed through sp(string).
            n = new Oep((CY)this);
            n.IC("CacheContent=false");
            n.IC("CheckPendingException=false");
            n.C(false);
            n.b(false);

            bwg = new Nkf();
            L = false;
        }

        public virtual void T()
        {
            bwf.sl();
        }

        public virtual void sp(string text)
        {
            n.IQ(text);
        }

        public virtual void MI(string eventname, bool follower)
        {
        }

        public virtual void MB(string eventname, bool follower)
        {
        }

        public void OW(string value)
        {
        }

        public void OR(string value)
        {
        }

        public void H(int code, string value)
        {
        }

        public void v(string name, string[] values)
        {
        }

        public void Ox(string value)
        {
        }

        public void Op(string value)
        {
        }

        public void z(string name, string value)
        {
        }

        public void cJ(string name, string value)
        {
        }

        public virtual void g(string uri, string name, string qualifiedName, bool follower)
        {
            if (name.StartsWith("x:"))
            {
                // Removing the two-character prefix lets subclasses match plain names such as
                // sheet or xf, whichever form the part uses.
                name = Nkk.m(name, "x:".Length);

                if (prefix == null)
                {
                    prefix = "x:";
                }
            }

            this.MI(name, follower);
        }

        public virtual void M(string uri, string name, string qualifiedName, bool follower)
        {
            if (name.StartsWith("x:"))
            {
                name = Nkk.m(name, "x:".Length);
                prefix = "x:";
            }

            MB(name, follower);
        }

        /// <summary>
        /// Returns null until an element with an x: prefix has been seen, and x: after that.
        /// </summary>
        public string a()
        {
            string result = prefix;
            return result;
        }

        public virtual void Oe(string text)
        {
            if (L)
            {
                bwg.WR(text);
            }
        }

        public virtual void Os(string text)
        {
            if (L)
            {
                bwg.WR(text);
            }
        }

        public virtual void sp()
        {
            n.Dispose();
            bwf.sU();
        }
    }
}
