using System;
using System.Data.SqlTypes;
using EvdeFen.DynamicsCRM;
using MelmeTro;
using CSOAP;
using CSoap;
using DynamicsCRMWebServices;
using CSJSON;
using System.Web;
namespace brabetix
{
	/// <remarks>
	/// The HFD class is a general XML data translation class.
	/// </remarks>
	internal abstract class HFD : HI
	{
		/// <summary>
		/// The SAX-style reader calls back into this object for each element and text event.
		/// </summary>
		protected internal Hta x;

		/// <summary>
		/// This receives the parsed results through FR and may be null, in which case results are
		/// dropped.
		/// </summary>
		private HHC handler;

		/// <summary>
		/// The state stack holds one state per open element, so that end events are matched with
		/// the state set at their start.
		/// </summary>
		private CDU states;

		protected internal string y;

		/// <summary>
		/// This buffer gathers the text of the current element and is cleared at each end tag.
		/// </summary>
		protected internal CDB P;

		/// <summary>
		/// Only the first parse error is kept; Fk throws it once the whole document has been read.
		/// </summary>
		protected internal string bpa;

		public static string boy = "entityset";

		protected internal HFD(HHC c)
		{
			handler = c;
			x = new Hta();
			x.L(this);
			// Content caching and pending exception checks are turned off so that errors surface
			// through bpa rather than from the reader.
			x.P(false);
			x.v(false);
			x.LL("CacheContent=false");
			x.LL("CheckPendingException=false");
			states = new CDU();
			P = new CDB();
			this.y = "";
			bpa = "";
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD u(HHC m)

		{
			HFD _card = new HFy(m);
			return _card;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD w(HHC m)

		{
			HFD _done = new HFK(m);
			return _done;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD d(HHC m)

		{
			HFD _nails = new HFs(m);
			return _nails;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD J(HHC m)

		{
			HFD _meeting = new HFQ(m);
			return _meeting;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD h(HHC m)

		{
			HFD _falls = new HFN(m);
			return _falls;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD O(HHC m)

		{
			HFD _mast = new HFm(m);
			return _mast;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD A(HHC m)

		{
			HFD _road = new HFx(m);
			return _road;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD Q(HHC m)

		{
			HFD _term = new HLO(m);
			return _term;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD g(HHC m)

		{
			HFD _presents = new HLC(m);
			return _presents;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD t(HHC m)

		{
			HFD _sage = new HLH(m);
			return _sage;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD Z(HHC m)

		{
			HFD _lifts = new HLR(m);
			return _lifts;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD Fu(HHC m)

		{
			HFD _riding = new HLF(m);
			return _riding;
		}

		/// <summary>
		/// factory method
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static HFD FF(HHC m)

		{
			HFD _guests = new HFB(m);
			return _guests;
		}

		/// <summary>
		/// Parses the given XML.
		/// </summary>
		/// <param name="s"></param>
		/// <remarks>
		///		If an error was recorded while parsing, it is thrown
		///		after the parser has finished.
		/// </remarks>
		public virtual void Fk(string s)
		{
			x.Lw(s);
			// Errors raised in the callbacks are stored in bpa rather than thrown, so they surface
			// here only after Lw returns.
			if(!RO.wX(bpa))
			{
				throw new JI("", bpa );
			}
		}

		/// <summary>
		/// Collects the character data of the current element.
		/// </summary>
		/// <param name="s"></param>
		public void DC(string s)
		{
			P.mI(s);
		}

		/// <summary>
		/// ignore all other character data
		/// </summary>
		/// <param name="s"></param>
		public void Dm(string s)
		{
		}

		/// <summary>
		/// Process the end element event.
		/// </summary>
		/// <param name="ns"></param>
		/// <param name="s"></param>
		/// <param name="name"></param>
		/// <param name="tf"></param>
		/// <remarks>
		///		The collected value of the element is handed to Un
		///		together with the current state.
		/// </remarks>
		public virtual void o(string ns, string s, string name, bool tf)
		{
		    try
		    {
				// The top state is handed over first and popped afterwards. The pop is skipped
				// when Un throws, which leaves the stack out of step after an error.
				Un((int)states.v(), y, P.ToString());
		    	states.g();
		    }
			catch (JI oe)
			{
				if (RO.wX(bpa))
				{
					bpa = RO.so("The XML could not be parsed: {0}", new string[] { RO.fM(oe) }  );
				}
			}
			// The buffer is cleared even when an error occurs, so text never carries over to the
			// next element.
			P.Q(0);
		}

		/// <summary>
		/// Process the start element event
		/// </summary>
		/// <param name="ns"></param>
		/// <param name="s"></param>
		/// <param name="name"></param>
		/// <param name="tf"></param>
		public virtual void S(string ns, string s, string name, bool tf)
		{
			try
			{
				// The namespace prefix is removed, for example "s:Body" becomes "Body", so states
				// match local names only.
				y = Fw(s);
				// An empty stack counts as state 0, the document root. An element with no known
				// transition gets the state the subclass returns, such as 255.
				int _pep = oX(((states.N()==0)?0:(int)states.v()), y);
				oC(_pep, y);
				states.P(_pep);
			}
			catch (JI oe)
			{
				if (RO.wX(bpa))
				{
					bpa = RO.so("The XML could not be parsed: {0}", new string[]{ RO.fM(oe)} );
				}
			}
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="s"></param>
		public void DV(string s)
		{
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="b"></param>
		/// <param name="s"></param>
		public void B(int b, string s)
		{
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="s"></param>
		/// <param name="a"></param>
		public void G(string s, string[] a)
		{
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="s"></param>
		public void DF(string s)
		{
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="s"></param>
		public void DI(string s)
		{
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="s"></param>
		public void Dp(string s)
		{
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="s"></param>
		/// <param name="s1"></param>
		public void l(string s, string s1)
		{
		}

		/// <summary>
		/// ignore
		/// </summary>
		/// <param name="s"></param>
		/// <param name="s1"></param>
		public void z(string s, string s1)
		{
		}

		protected internal void FR(object v)

		{
			// Results are dropped when no handler is set.
			if (handler!= null)
			{
				handler.VV(v);
			}
		}

		protected internal static string Fw(string u)
		{
			// Only the first colon counts; text without a colon is returned unchanged.
			int _tags = u.IndexOf(':');
			string _usage;
			if (_tags>-1)
			{
				_usage = CDy.v(u, _tags+1);
			}
			else
			{
				_usage = u;
			}
			return _usage;
		}

		protected internal string u()
		{
			string _banner = "";
			int _brains = x.Q();
			// The search stops at the first attribute named "type" and returns its value with any
			// prefix removed, or an empty string when there is none.
			for (int _par = 0; _par < _brains; _par++)
			{
				if (RO.sQ(x.y(_par), "type"))
				{
					_banner = ( Fw(x.s(_par)));
					break;
				}
			}
			return _banner;
		}

		protected internal abstract int oX(int a, string s);

		protected internal abstract void Un(int a, string s, string s1);

		protected internal abstract void oC(int a, string s);
	}
}
