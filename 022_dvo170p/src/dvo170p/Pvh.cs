        /*
         * Runs an rsb:call keyword: the constructor checks the keyword's attributes and stores
         * them as expressions, and T drives each run. T calls o to evaluate those expressions,
         * push the input, output and meta items into the context and fill the connection settings
         * in bba. It then writes any formatter header, makes the call, and runs the last or else
         * block before finishing the formatter and saving the cache. Bg is called once for each
         * result item and passes it to D inside the paging window. D runs the first and child
         * blocks for that item. Exceptions are collected in p by G and rethrown only after T's
         * finally block has undone every push made by o. JS emits a source form of the keyword for
         * three kinds of emitter.
         */
        using System;

namespace dvo170p
{
		/// <summary>	<p>This class provides methods for the <tt>rsb:call</tt> keyword
		///		handling during script execution at run time.</p>
		///	</summary>
		internal sealed class Pvh : PvQ, Pvt, tt
		{
            #region Fields

            /// <summary>	<p>A vector holding all the <tt>rsb:exception</tt> keywords within the slot.</p>
            ///	</summary>
            protected internal PCk azv;
            protected internal PRE azy;
            protected internal PRE O;
            protected internal PRE U;
            /// <summary>
            /// Set by Bg whenever an item arrives; T uses it to choose the last block (E) over the
            /// else block (G) once the call ends.
            /// </summary>
            protected internal bool e;
            protected internal PRl a;
            protected internal PRE bac;
            protected internal PRl bah;
            protected internal PRE B;
            protected internal PRE bai;
            protected internal PdY baj;
            protected internal PRl bak;
            protected internal PRl bal;
            protected internal PRl v;
            protected internal PRE bam;
            public PRE P;
            protected internal PRE bao;
            protected internal PRE H;
            protected internal bool Q;
            protected internal bool bat;
            protected internal bool bau;
            protected internal bool bav;
            protected internal PRE l;
            protected internal PRE bay;
            private string A;
            protected internal string azs = null;
            protected internal string azt = null;
            protected internal PRE azu = null;
            protected internal PNY f = null;
            private bool azw = false;
            public string azx = null;
            /// <summary>
            /// When true, Bg sends items to D even if azx is set, and M stops saving; T sets it
            /// before replaying the saved feed.
            /// </summary>
            protected internal bool i = false;
            protected internal PvQ azz = null;
            /// <summary>
            /// False until the first item of a run reaches D, which then runs the first block once
            /// and uses an empty separator.
            /// </summary>
            protected internal bool baa = false;
            protected internal string g = null;
            protected internal PNI bab = null;
            protected internal PUl W = null;
            protected internal PRE r = null;
            protected internal bool C = false;
            /// <summary>
            /// Count of items seen by Bg in this run, 1-based after the increment; it drives the
            /// paging window and the _index value.
            /// </summary>
            protected internal int bad = 0;
            protected internal Pgl bae = null;
            protected internal int baf = 1;
            /// <summary>
            /// Holds the call's _op, _index and _separator values; o links it into the output item
            /// v so they are visible while the call runs.
            /// </summary>
            protected internal PRl u = new PRl("rsb:call magicattrs");
            /// <summary>
            /// Passed to d.tt in o to get azs, the name under which the meta item bah is
            /// registered.
            /// </summary>
            public string bag = "_meta";
            public PvU ban = null;
            protected internal string t = null;
            /// <summary>
            /// Passed to d.tt in o to get azt, the name of the output item v.
            /// </summary>
            public string bap = "_out";
            /// <summary>
            /// Page number used by the paging window in Bg; o sets it from the page attribute, or
            /// to 1.
            /// </summary>
            protected internal int baq = 1;
            /// <summary>
            /// Items per page; -1 until o sets it from pagesize or to the default of 10.
            /// </summary>
            protected internal int bar = -1;
            /// <summary>
            /// True when page or pagesize is in effect, which turns on the window check in Bg and
            /// the feed saving in M and T.
            /// </summary>
            protected internal bool bas = false;
            /// <summary>
            /// Pending exception stored by G, or by the child handlers, and thrown only after
            /// cleanup. When it is set, T skips the end blocks and the cache save.
            /// </summary>
            protected internal IM p = null;
            protected internal PvR baw = null;
            /// <summary>
            /// Saved rows for the cache: index 0 holds the meta copy and each later entry holds one
            /// item copy; o creates it and j stores it under J.
            /// </summary>
            protected internal PCk bax = null;
            /// <summary>
            /// Cache key built in o from the cache name, the evaluated op and the request query.
            /// </summary>
            protected internal string J = null;

            /// <summary>
            /// The context's bdp.g value saved in o and restored in T's finally block, because
            /// authtoken overwrites it.
            /// </summary>
            string baz = null;
            /// <summary>
            /// Connection settings filled in o and passed to the context with d.j; T passes it on
            /// with m.k when its o field is set.
            /// </summary>
            PUo bba = new PUo();
            PRE bbb = null;
            string bbc = null;
            string bbd = null;
            PRE bbe = null;
            PRE bbf = null;
            PRE bbg = null;
            PRE q = null;
            PRE S = null;
            PRE bbh = null;
            /// <summary>
            /// Delegates that, when set, replace the first, last, else and child blocks and the
            /// exception handling in c, E, G, n and G(IM, PNE).
            /// </summary>
            PRQ bbi = null;
            PRQ bbj = null;
            PRQ bbk = null;
            PRQ bbl = null;
            PRP bbm = null;

            #endregion

			#region Constructors

			/// <summary>
			/// Reads each attribute pair from d.bms. Pairs whose value makes Plh.c true are
			/// skipped, and most names are matched through PAM.I. An unknown name, a bad auth or
			/// SSL type, or a bad cache name throws PvI at once. The combined rules are checked
			/// after the loop.
			/// </summary>
			public Pvh(PdY d)
			{
				e = false;
				baj = d;
				// Copied so that Jf can pass it to d.tc at the start of each run.
				baf = baj.Q;
				
				bbc = baj.bmv.bnv;
				bbd = baj.bmv.bnu;

				int m = 0;

				azv = new PCk();

				// Set the default value of 'meta'
				B = new PRE("_meta", baj);

				PAY s = d.bms.P();
				while(s.Kv())
				{
					PdP w = (PdP)s.KB();

					string x = w.y();
					string y = w.s();
					if(!Plh.c(y))
					{
						// Matched by prefix after lowercasing, so "op", "OP" and "operation" all
						// set P.
						if (x.ToLower().StartsWith("op"))
						{
							P = new PRE(y, baj);
						}
						else if (PAM.I(x, "in") || PAM.I(x, "input"))
						{
							bac = new PRE(y, baj);
						}
						else if (PAM.I(x, "out") || PAM.I(x, "output"))
						{
							bam = new PRE(y, baj);
						}
						else if(PAM.I(x, "meta"))
						{
							B = new PRE(y, baj);
						}
						else if (PAM.I(x, "return") || PAM.I(x, "diff"))
						{
							azy = new PRE(y, baj);
						}
						else if (PAM.I(x, "format"))
						{
							r = new PRE(y, baj);
						}
						else if (PAM.I(x, "cache") || PAM.I(x, "save"))
						{
							// The cache or save name must parse through Plh.cs with neither the m
							// nor the H flag set; only its t part is kept in g.
							Plj z = Plh.cs(y);
							if(z == null || z.m || z.H)
							{
								throw new PvI("rsb:call", "Invalid attribute name in feed parameter of rsb:call. Name used :"+y, baj);
							}
							g = z.t;
						}
						else if (PAM.I(x, "page"))
						{
							O = new PRE(y, baj);
						}
						else if(PAM.I(x, "ignoreprefix"))
						{
							A = y;
						}
						else if (PAM.I(x, "user"))
						{
							l = new PRE(y, baj);
						}
						else if (PAM.I(x, "authtoken"))
						{
							bay = new PRE(y, baj);
						}
						else if(PAM.I(x, "httpMethod"))
						{
							bai = new PRE(y, baj);
						}
						else if (PAM.I(x, "password"))
						{
							H = new PRE(y, baj);
						}
						else if(x.StartsWith("sep"))
						{
							bbb = new PRE(y, baj);
						}
						else if (PAM.I(x, "http_headers"))
						{
							bao = new PRE(y, baj);
						}
						else if(PAM.I(x, "authtype"))
						{
							azu = new PRE(y, baj);
							
							// A value is checked here only when azu.b() is false; otherwise the
							// value that o evaluates is checked there against the same two names.
							if(!azu.b() && !PAM.I(y, "basic") && !PAM.I(y, "digest"))
							{
								throw new PvI("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", baj);
							}
						}
						else if (PAM.I(x, "pagesize"))
						{
							U = new PRE(y, baj);
						}
						else if (PAM.I(x, "item"))
						{
							// item sets both in and out to the same expression. The conflict is
							// caught only if in or out came earlier in the attribute order; a
							// later in or out simply replaces it.
							if(bac != null || bam != null)
							{
								throw new PvI("rsb:call", "Either parameters in & out or parameter item can be specified, not both.", baj);
							}
							else
							{
								bac = new PRE(y, baj);
								bam = new PRE(y, baj);
							}
						}
						else if (PAM.I(x, "proxyHost"))
						{
							bbe = new PRE(y, baj);
						}
						else if (PAM.I(x, "proxyPort"))
						{
							bbf = new PRE(y, baj);
						}
						else if (PAM.I(x, "proxyuser"))
						{
							bbg = new PRE(y, baj);
						}
						else if(PAM.I(x, "proxyPassword"))
						{
							q = new PRE(y, baj);
						}
						else if(PAM.I(x, "proxyAuthType"))
						{
							S = new PRE(y, baj);

							if (!S.b() && !PAM.I(y, "basic") && !PAM.I(y, "digest"))
							{
								throw new PvI("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", baj);
							}
						}
						else if (PAM.I(x, "proxySSLType"))
						{
							bbh = new PRE(y, baj);
							
							y = y.ToLower();
							// Prefix test on the lowercased value, so "Automatic" passes because
							// it starts with "auto".
							if (!bbh.b() && !y.StartsWith("auto") && !y.StartsWith("always") && !y.StartsWith("never") && !y.StartsWith("tunnel"))
							{
								throw new PvI("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", baj);
							}
						}
						else
						{
							throw new PvI("rsb:call", "Unknown keyword parameter "+x+".", baj);
						}
					}
					m++;
				}
				// ban is still null at this point, so the op attribute is required here.
				if(ban == null && P == null)
				{
					throw new PvI("rsb:call", "The parameter op must be specified.", baj);
				}
				if(bai != null && bac == null)
				{
					throw new PvI("http:method", "Input item (parameter in) must be specified when HttpMethod parameter is used. ", baj);
				}
				// user, password and authtype must be given all together or not at all; user plus
				// password without authtype throws.
				if (!((l == null && H == null && azu == null) || (l != null && H != null && azu != null)))
				{
					throw new PvI("http:auth", "All the parameters 'user', 'password' and 'auth' are required for http authentication.", baj);
				}
				if (!((bbg == null && q == null && S == null) || (bbg != null && q != null && S != null)))
				{
					throw new PvI("proxy:auth", "All the parameters 'proxyuser', 'password' and 'proxyauth' are required for proxy authentication.", baj);
				}
			}
			#endregion

			#region Methods

            /// <summary>
            /// Saves the current item into bax, but only when caching or paging applies and no
            /// replay is running. The first call also inserts a copy of d.R() at index 0 as the
            /// meta row. Any exception raised while copying an item is ignored.
            /// </summary>
            protected internal void M(PNE d)
			{
				if ((g != null || (bas && !C)) && !i)
				{
					if (bax.o() == 0)
					{
						PRl m = new PRl("rsb:call saved feed - meta");
						m.Qd(d.R(), false);
						bax.q(0, m);
					}

					try
					{
						PRl ds = new PRl("rsb:call saved_feed");
						ds.Qd(d.b(), false);
						bax.Add((object)ds);
					}
					catch (Exception) { }
				}
			}

            /// <summary>
            /// azw decides whether n pushes d.b() through tk after the child blocks, and it is
            /// written into the emitted Call expressions.
            /// </summary>
            public void D(bool d)
			{
				azw = d;
			}

			/// <summary>
			/// Writes the formatter's header output into baw. The evaluated _op is set as the
			/// operation attribute of d.R() only for the W.OW call, and the finally block clears it
			/// again.
			/// </summary>
			protected internal void I(PNE d)
			{
				if(W != null && baw != null)
				{
					PRl op = d.R();
					op.QU("operation", u.QH("_op", true));
					String output;
					try
					{
						output = W.OW(new PNZ(d.R()), null);
						
						if(!Plh.c(output))
						{
							baw.lv(PWd.A(output));
						}
					}
					catch(System.IO.IOException e)
					{
						throw new IM("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + PWS.u(e));
					}
					finally
					{
						op.QU("operation", (PCk)null);
					}
				}
			}
			
			protected internal void L()
			{
				if(W != null && baw != null)
				{
					String output;
					try
					{
						output = W.Je();

						if(!Plh.c(output))
						{
							baw.lv(PWd.A(output));
						}
					}
					catch(System.IO.IOException)
					{
						throw new IM("rsb:call", "Unable to write feed formatter output to template stream.");
					}
				}
			}
			
			/// <summary>
			/// Prepares the context with d.s and the value copied in the constructor, then runs the
			/// whole call through T.
			/// </summary>
			public void Jf(PNE d)
			{
				d.s();
				d.tc(baf);
				T(this, d);
			}
			
			/// <summary>
			/// Calls o, I, then the call itself, L, the end blocks, the cache save and the azx
			/// replay, in that order. The finally block undoes o's pushes in every case; any
			/// pending p is thrown only after that cleanup.
			/// </summary>
			public static void T(Pvh d, PNE m)
			{            
				try
				{
					d.o(m);
				
					d.I(m);

					try
					{
						// Make the external call and store the results in the item.
						if(d.azy != null)
						{
							// When return or diff was given, h makes an HTTP request; otherwise
							// ban runs the operation, after k when paging is on.
							d.h(m);
						}
						else
						{
							if(d.bas)
							{
								d.k(m);
							}
							if(!d.C)
							{
								d.ban.Oz(m, false);
							}
						}
					}
					catch(Pvo)
					{
					}
					catch(IM re)
					{
						if(!(re is Pvo))
						{
							// Passed to the exception blocks; an unhandled exception ends up in p
							// and is thrown from the finally block.
							d.G(re, m);		//process exeception
						}
					}
					catch(Exception e)
					{
						// Failed to get a connection or otherwise could not perform the operation.
						string name = d.u.QH("_op", true);
						if (name == null)
						{
							name = "";
						}
						else
						{
							name += " ";
						}
						// Any other failure is wrapped with the operation name. For example, _op
						// "list" gives "Operation list failed with the error: ...", and a null _op
						// leaves the name out.
						throw new PvI("rsb:call", "Operation "+name+"failed with the error: " + PWS.u(e), d.baj);
					}

					// Do rsb:format keyword handling
					d.L();

					// RSBCall end of keyword section.
					try
					{
						// Runs only when no exception is pending. If Bg saw at least one item, e
						// is true and the last block runs; otherwise the else block runs.
						if(d.p == null)
						{
							if(d.e)
							{
								d.E(m);
							}
							if(!d.e)
							{
								d.G(m);
							}
						}
					}
					catch(IM re)
					{
						d.G(re, m);
					}

					if((d.g != null || (d.bas && !d.C)) && d.p == null)
					{
						d.j(m);
					}

					// Stores the saved feed's key J in u under the name in azx, then sets i and
					// replays the output item v through Bg so that D handles it.
					if(d.azx != null)
					{
						d.u.QC(d.azx, d.J);
						d.i = true;
						d.Bg(m, d.v);
					}
				}
				finally
				{
					// Each flag was set in o right after the matching push (tj, tU, tQ, tE), so
					// only pushes that actually happened are undone.
					if (d.Q)
					{
						m.o();
					}
					if (d.bat)
					{
						m.D();
					}
					if (d.bav)
					{
						m.F();
					}
					if (d.azt != null)
					{
						m.w().R(d.azt);
					}
					if(d.azs != null)
					{
						m.w().R(d.azs);
					}
					if (d.bau)
					{
						m.P();
					}

					// Restores the value that o saved before authtoken could replace it.
					m.bdp.g = d.baz;

					if(d.bba.o != null)
					{
						m.k(d.bba);
					}
					// Registers the out and meta names again, this time with bal and bak, instead
					// of the outer items that o registered under those names.
					if (d.bam != null && d.bal != null)
					{
						String y = Plh.cn(d.bam.k(m));
						m.w().h(y, d.bal);
					}
					if (d.B != null && d.bak != null)
					{
						String y = Plh.cn(d.B.k(m));
						m.w().h(y, d.bak);
					}

					if(d.p != null)
					{
						throw d.p;
					}
				}
			}
			
			/// <summary>
			/// Runs the first block before the first item: the bbi delegate if set, otherwise the
			/// PNI child.
			/// </summary>
			protected internal void c(PNE d)
			{
				if(bbi != null)
				{
					bbi(d);
				}
				else if (bab != null)
				{
					bab.Jf(d);
				}
			}
			
			/// <summary>
			/// Runs the last block once, after a call that produced items: the bbj delegate or the
			/// Pgl child.
			/// </summary>
			protected internal void E(PNE d)
			{
				if (bbj != null)
				{
					bbj(d);
				}
				else if (bae != null)
				{
					bae.Jf(d);
				}
			}
			
			/// <summary>
			/// Runs the else block once, after a call that produced no items: the bbk delegate or
			/// the azz child.
			/// </summary>
			protected internal void G(PNE d) 
			{
				if (bbk != null)
				{
					bbk(d);
				}
				else if (azz != null)
				{
					azz.Jf(d);
				}
			}
			
			/// <summary>
			/// Runs the child statements for one item. Without the bbl delegate, each child of baj
			/// with a non-null bmu runs in order, and then d.b() is pushed when azw is set.
			/// </summary>
			protected internal void n (PNE d)
			{
				if (bbl != null)
				{
					bbl(d);
				}
				else
				{
					if (baj != null)
					{
						PCk e = baj.s();
						PAY w = e.P();
						while(w.Kv())
						{
							PdY dd = (PdY)w.KB();

							PvQ ew = (PvQ) dd.bmu;
							if(ew != null) {
								ew.Jf(d);
							}
						}
					}

					if (azw)
					{
						d.tk(d.b());
					}
				}
			}
			
			/// <summary>
			/// Counts the item and marks that items were seen. With paging, only items inside the
			/// page window continue: for baq 2 and bar 10, items 11 to 20 pass. A null item returns
			/// after counting.
			/// </summary>
			public void Bg(PNE d, PRl m)
			{
                bad++;
                e = true;
                if (!bas || (bad > (baq-1)*bar && bad <= baq*bar))
                {
			
				    if(m == null)
				    {
					    return;
				    }
                    // Before a replay, items are only saved for the cache; during a replay (i
                    // true), or when azx is unset, they run through D.
                    if (azx != null && !i)
				    {
					    this.M(d);
				    }
				    else
				    {
					    D(d, m);
				    }
				}
			}
			
			/// <summary>
			/// Processes one result item: sets _index and the separator, pushes the item, runs the
			/// first block once and then the child blocks. It then formats the item and saves it
			/// for the cache.
			/// </summary>
			protected internal void D(PNE d, PRl m)
			{
				// Store the value of _index on rsb:call to item.
				u.QC("_index", bad+"");
				string separator;
                IM ey;
                try {
                    separator = ",";     // The default is ','.
                    if(bbb != null) {
                        // The sep attribute replaces the default, but the first item always gets
                        // an empty separator from the block below.
                        separator = bbb.k(d);
                    }

                    d.tU(m);
                    d.tQ(m);

                    if (!baa) {
                        c(d);
                        separator = "";
                        baa = true;
                    }

                    u.QU("_separator", separator);

                    n(d);

                    if(W != null && baw != null) {
                        b(m);
                    }

                    this.M(d);
                }
                catch(Pvf)
                {
                    // we're here because rsb:exit was called.
                }
                catch(IM key) {
                    // A handler may store an exception in p; the finally block rethrows it after
                    // cleanup.
                    G(key, d);
                }
                finally {
                    try {
                        if(f != null) {
                            f.Jf(d);
                        }
                    }
                    finally {
                        // Clears the item's attributes and makes the same d.D and d.F calls that T
                        // uses to undo tU and tQ. This keeps pushes balanced for every item.
                        m.lr("*");

                        d.D();
                        d.F();

                        if(p != null) {
                            //rethrow the exception
                            ey = p;
                            // p is cleared before the throw so the next run or item does not throw
                            // it again.
                            p = null;
                            throw ey;
                        }
                    }
                }
			}
			
			/// <summary>
			/// Formats one item: W.JN gets a copy of the item made by PRl.F, and any non-empty
			/// output is written to baw.
			/// </summary>
			protected internal void b(PRl d)
			{
                String output;
                if(W != null && baw != null) {
                    try {
                        output = W.JN(new PNZ(PRl.F(d, false)));

                        if(! Plh.c(output)) {
                            baw.lv(PWd.A(output));
                        }
                    }
                    catch(System.IO.IOException e) {
                        throw new IM("rsb:call", "Could not write the formatted output as RSBTemplate response. The write failed becasue of the following error. " + PWS.u(e));
                    }
                }
			}
			
			/// <summary>
			/// With bbm set, that delegate decides. Otherwise each rsb:exception handler in azv
			/// gets the exception and runs until one reports through lO that it handled it. An
			/// unhandled exception is stored in p, and this branch returns true either way.
			/// </summary>
			protected internal bool G(IM d, PNE m)
			{
                if (bbm != null)
                {
                    return bbm(d, m);
                }
                else
                    {
				    bool handled = false;

				    try
				    {
					    for(int i = 0; i < azv.o(); i++)
					    {
						    Pvj exec = (Pvj)azv.j(i);
						    exec.o(d);
						    exec.Jf(m);

						    if(handled = exec.lO())
						    {
							    break;
						    }
					    }
				    }
				    catch (IM e)
				    {
					    // rsb:exception had an error in handling, store the exception to be thrown after the call has set its properties.
					    p = e;
				    }

				    // The exception is not handled, keep it to be thrown later.
				    if (!handled)
				    {
					    p = d;
				    }
				    return true;
                }
			}

            /// <summary>	<p>Reads the <tt>rsb:call</tt> keyword and
            ///		sets up this run time object.</p>
            ///	</summary>
            protected internal void o(PNE d)
			{
				// Resets the per-run state, so the same object can be run again with a clean
				// counter, flags and pending exception.
				baa = false;
				e = false;
				p = null;
				i = false;
				baz = d.bdp.g;
				bad = 0;
				bav = false;
				bat = false;
				bau = false;
				Q = false;

				// Initialisation
				String op = P.k(d);
				try {
					u.QU("_op", op);
					// The evaluated op is stored as _op before it is resolved through Plh.R with
					// bbc; a failure there is rethrown as PvI with the op name.
					ban = Plh.R(d, bbc, op);
				}
				catch(IM re) {
					throw new PvI("rsb:call", "Unable to load the operation " + op + "." + re.F(), baj);
				}

				// A saved feed named by azx needs a cache name, so "feed" is used when none was
				// given.
				if(azx != null && g == null) {
					g = "feed";
				}

				bba.o = P.k(d);

                baz = d.bdp.g;
				if(l != null) {
					bba.B = l.k(d);
				}    

				if(H != null) {
					bba.n = H.k(d);
				}

				if(bay != null) {
					bba.D = bay.k(d);
					// The auth token also replaces d.bdp.g for the run; T restores the old value
					// saved in baz.
					d.bdp.g = bba.D;
				}

				if(bai != null) {
					bba.F = bai.k(d);
				}

				if(azu != null) {
					String httpauth = azu.k(d);
					if(PAM.I(httpauth, "basic")) {
						// Auth schemes are stored as numbers: basic is 0 and digest is 1. The
						// proxy auth mapping below uses the same numbers.
						bba.M = 0;
					}
					else if(PAM.I(httpauth, "digest")) {
						bba.M = 1;
					}
					else
					{
						throw new PvI("http:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", baj);
					}
				}

				if(bao != null) {
					bba.Q = bao.k(d);
				}

				//proxies
				if(bbe != null)
				{
					bba.G = bbe.k(d);
				}
				if(bbf != null)
				{
					bba.u = Plh.w(bbf.k(d));
				}
				if(bbg != null)
				{
					bba.h = bbg.k(d);
				}
				if(q != null)
				{
					bba.e = q.k(d);
				}
				if(S != null)
				{
					String proxyAuth = S.k(d);
					if(PAM.I(proxyAuth, "basic"))
					{
						bba.f = 0;
					}
					else if(PAM.I(proxyAuth, "digest"))
					{
						bba.f = 1;
					}
					else
					{
						throw new PvI("proxy:auth", "Only 'basic' and 'digest' authentication schemes are supported in this version.", baj);
					}
				}
				if(bbh != null)
				{
					String proxySSL = bbh.k(d);

					proxySSL = proxySSL.ToLower();

					// Proxy SSL types are stored as numbers: auto 0, always 1, never 2, tunnel 3.
					if(proxySSL.StartsWith("auto"))
					{
						bba.I = 0;
					}
					else if(proxySSL.StartsWith("always"))
					{
						bba.I = 1;
					}
					else if(proxySSL.StartsWith("never"))
					{
						bba.I = 2;
					}
					else if (proxySSL.StartsWith("tunnel"))
					{
						bba.I = 3;
					}
					else
					{
						throw new PvI("proxy:ssl", "Only 'automatic', 'always', 'never' and 'tunnel' proxy types are supported in this version.", baj);
					}
				}

				d.j(bba);

				// Setup cache pages (including cache pagesize)
				if(O != null) {
					// A numeric page sets baq and turns on paging. When baq is above 0, bar
					// becomes 10, or pagesize when that is above 0. A non-numeric page leaves
					// paging off.
					String pageStr = O.k(d);
					if(Plh.cY(pageStr)) {
						baq = Plh.w(pageStr);
						if(baq > 0) {
							bar = 10;		// Default cachePageSize
							if(U != null) {
								String pageSizeStr = U.k(d);
								int cachePageSize = Plh.w(pageSizeStr);
								if (cachePageSize > 0) {
									bar = cachePageSize;
								}
							}
						}
						bas = true;
					}
				}

				// 'pagesize' (page size with no cache)
				if(U != null) {
					// The pagesize block runs on its own with page treated as "1". For example,
					// pagesize 25 without page gives baq 1 and bar 25, so Bg passes items 1 to 25.
					String pageStr = O != null ? O.k(d) : "1";
					if(Plh.cY(pageStr)) {
						baq = Plh.w(pageStr);
					}
					else {
						baq = 1;
					}
					
					String pageSizeStr = U.k(d);
					int cachePageSize = Plh.w(pageSizeStr);
					if (cachePageSize > 0) {
						bar = cachePageSize;
					}
					else {
						bar = 10;		// Default cachePageSize
					}
					bas = true;
				}

				if(r != null) {
					W = d.F(r.k(d));
				}

				// Q is set right after tj so that T's finally block undoes only a registration
				// that happened.
				d.tj(this);
				Q = true;
				baw = d.n();

				azt = d.tt(bap);
				v = d.X(azt);

				if(A != null) {
					// ignoreprefix is split on commas and passed to v only when it yields at least
					// one entry.
					PCk ignorePrefix = Plh.am(A, ",");
					if(ignorePrefix.o() > 0) {
						v.n(ignorePrefix);
					}
				}
				v.ll();
				// Links the call attributes in u into the output item.
				v.lH(u);

				azs = d.tt(bag);
				bah = d.X(azs);

				if (bac != null)
				{
					// Import input by explicit assignment
					PCk namesSet = Plh.am(bac.k(d).ToLower(), null);
					a = new PRl("rsb:call input_reference");
					
					// Assign items in last entry first, so that the order matches Cache.
					for(int j = namesSet.o() - 1; j >= 0; j--) {
						PRl npm = d.D((string)namesSet.j(j));
						if(npm == null)
						{
							throw new PvI("rsb:call", "Item " + bac.k(d) + " used as an input item does not exist.", baj);
						}
						PCk names = npm.Qr("*", true);
						for(int i = 0; i < names.o(); i++)
						{
							string name = (string)names.j(i);
							PCk valu = npm.Qt(name, true);
							a.QU(name, valu);
						}
					}
				}

				if(bam != null) {
					// The out item is linked into v, and v is registered under the out name so
					// that the script can reach the output by that name.
					String name = Plh.cn(bam.k(d));
					bal = d.X(name);
					v.lH(bal);
					d.w().h(name, v);
				}

				if(B != null) {
					String name = Plh.cn(B.k(d));
					bak = d.X(name);
					bah.lH(bak);
					d.w().h(name, bah);
				}

				if(g != null || bas)
				{
					bax = new PCk();
					J = g + "/" + P.k(d);
					// The key is the cache name plus "/" plus op, with the request query added
					// after "?" or "&". For example, "feed", "list" and "x=1" give "feed/list?x=1"
					// before Plh.F is applied and the fixed prefix is added.
					String query = Plh.A(d.L());

					if(!query.Equals("")) {
						int qPos = J.IndexOf('?');
						J = J + (qPos == -1 ? "?" : "&") + query;
					}
					J = "rsbcache://local/mem/" + Plh.F(J);
				}

				// Each push sets the flag that T's finally block checks to undo it.
				if(a != null) {
					d.tU(a);
					bat = true;
				}
				if(v != null) {
					d.tQ(v);
					bav = true;
				}
				if(bah != null) {
					d.tE(bah);
					bau = true;
				}
				v.lH(d.L());
			}
			
			protected internal void k(PNE d)
			{
			}
			
			/// <summary>
			/// Requests from bbd with the op. Result entries are read from index 1 up, so entry 0
			/// is skipped. Each entry is copied into v, pushed through tl, and then cleared.
			/// </summary>
			protected internal void h(PNE d)
			{
				PRk http = new PRk(Plh.V(bbd), P.k(d));

				http.G = PRk.j;
				http.p = PRk.D;
				http.O = Plh.aa(d, azy.k(d));
				http.bch = true;
				
				http.k(d);

				for (int i = 1; i < http.I(); i++)
				{
					v.Qd(http.F(i), false);
					d.tl(v);
					
					v.lr("*");
				}
			}

            #region RSBCompile visitor
            #region Pvt

            /// <summary>
            /// Attaches child blocks by type: each Pvj is added to azv, and PRW, PNI and Pgl become
            /// the else, first and last blocks. Each matched node is passed to baj.j. A second PNY
            /// block throws.
            /// </summary>
            public void lO(PdY d)
			{
				if (d.bmu is Pvj)
				{
					baj.j(d);
					azv.V(d.bmu);
				}
				else if (d.bmu is PRW)
				{
					baj.j(d);
					azz = (PRW)d.bmu;
				}
				else if (d.bmu is PNI)
				{
					baj.j(d);
					bab = (PNI)d.bmu;
				}
				else if (d.bmu is Pgl)
				{
					baj.j(d);
					bae = (Pgl)d.bmu;
				}
				else if (d.bmu is PNY)
				{
					if (f == null)
					{
						f = (PNY)d.bmu;
					}
					else
					{
						throw new PvI("rsb:script", "rsb:finally can not be repeated within a rsb:script section.", baj);
					}

					baj.j(d);
				}
			}

            /// <summary>
            /// Records J in the _feeds item under the cache name's W part and stores the saved rows
            /// under J in d.bdo.
            /// </summary>
            protected internal void j(PNE d)
			{
				if(g != null)
				{
					Plj meta = Plh.cs(g);
					PRl ds = d.X("_feeds");
					ds.QW(meta.W, J);
					d.bdo.h(J, bax);
				}
			}

			#endregion

			#region tt

			/// <summary>
			/// Plg, PlC and PlA each get their own output; any other emitter gets d.D("rsb:call").
			/// </summary>
			public void JS(PlN d)
			{
				if(d is Plg)
				{
					X((Plg)d);
				}
				else if(d is PlC)
				{
					V((PlC)d);
				}
				else if(d is PlA)
				{
					F((PlA)d);
				}
				else{
					d.D("rsb:call");
				}
			}

            private void X(Plg d)
			{
				if (baj != null)
				{
					d.P(baj).G();
				}

				d.k("RSBCallKeyWord.Exec(");
				// Emits every attribute expression in a fixed argument order, so unset attributes
				// must still be passed in their positions.
				d.M("RSBCallKeyWord", P, bac, bam, B, azy, r, g, O, A,l,bay,bai,H,bbb,bao,azu,U,"getWorkingDirectory()", "getFileBeingParsed()", bbe, bbf, bbg, q, S, bbh, azw);
				
				PCk e = baj.s();		// This is the collection when we're at rsb:call
				// The block form is emitted only when there is a child block or an exception
				// handler; otherwise five nulls fill the method positions.
				if(bab != null || e.o() > 0 || bae != null || azz != null || azv.o() > 0)
				{
					d.F(1).k("/*@*/) {/*@*/").G().u();

					// Generate Java method - execFirst
					if(bab != null)
					{
						d.k("/*@*/protected void execFirst/*@*//*#, delegate#*/(RSBIntContext ").k(d.I()).k(") throws RSBException {").G().u();
						bab.JS(d);
						d.c().k("}").G();
						d.T();
					}
					else
					{
						// A missing method is written as a null argument, which keeps the later
						// method positions aligned.
						d.k("/*#, null#*/");
					}

					// Generate Java method - execChildren
					if(e.o() > 0)
					{
						d.k("/*@*/protected void execChildren/*@*//*#, delegate#*/(RSBIntContext ").k(d.I()).k(") throws RSBException {").G().u();
						PAY s = e.P();
						while(s.Kv()){
							PdY dd = (PdY)s.KB();

							PvQ ew = (PvQ) dd.bmu;
							if(ew != null) {
								ew.JS(d);
							}
						}
						d.c().k("}").G();
						d.T();
					}
					else
					{
						d.k("/*#, null#*/");
					}

					// Generate Java method - execLast
					if(bae != null)
					{
						d.k("/*@*/protected void execLast/*@*//*#, delegate#*/(RSBIntContext ").k(d.I()).k(") throws RSBException {").G().u();
						bae.JS(d);
						d.c().k("}").G();
						d.T();
					}
					else
					{
						d.k("/*#, null#*/");
					}

					// Generate Java method - execElse
					if(azz != null)
					{
						d.k("/*@*/protected void execElse/*@*//*#, delegate#*/(RSBIntContext ").k(d.I()).k(") throws RSBException {").G().u();
						azz.JS(d);
						d.c().k("}").G();
						d.T();
					}
					else
					{
						d.k("/*#, null#*/");
					}

					// Generate Java method - processException
					if(azv.o() > 0)
					{
						d.k("/*@*/protected boolean processException/*@*//*#, delegate#*/(RSBException "+d.V("exr")+", RSBIntContext ").k(d.I()).k(") throws RSBException {").G().u();
						d.k("boolean ").k(d.V("caughtEx")).k(" = false").k();
						d.k("/*##if !OFFICE365#*/").G();
						for (int i = 0; i < azv.o(); i++)
						{
							Pvj exec = (Pvj)azv.j(i);
							exec.JS(d);
						}
						d.k("/*##endif#*/").G();
						// The emitted method rethrows the exception when no handler sets caughtEx,
						// and returns true otherwise; the two names are released after it is
						// written.
						d.k("if(!").k(d.R("caughtEx")).k(") throw ").k(d.R("exr")).k();
						d.k("return true").k();
						d.c().k("}").G().G();
						((PlN)d).u("caughtEx");
						((PlN)d).u("exr");
						d.T();
					}
					else
					{
						d.k("/*#, null#*/");
					}

					d.c().k("/*@*/}/*@*//*#)#*/");
				}
				else
				{
					d.F(1).k("/*#, null, null, null, null, null#*/)");
				}
				d.k(", ").k(d.s()).k(")").k();
			}

            private void V(PlC d)
			{
				// A fixed op is emitted as a quoted literal and one that b() marks goes through
				// Eval. azw is appended as lowercase "true" or "false".
				if(!P.b())
					d.k(d.s()).k(".Call(\"").k(P.k(null)).k(("\", "+azw).ToLower()).k(")").k();
				else
					d.k(d.s()).k(".Call(").k(d.s()).k("Eval(").k(P.ToString()).k(("), "+azw).ToLower()).k(")").k();
			}

            private void F(PlA d)
			{
				// Same as V but with lowercase call and eval names.
				if(!P.b())
					d.k(d.s()).k(".call(\"").k(P.k(null)).k(("\", "+azw).ToLower()).k(")").k();
				else
					d.k(d.s()).k(".call(").k(d.s()).k("eval(").k(P.ToString()).k(("), "+azw).ToLower()).k(")").k();
			}
			#endregion
			#endregion
			#endregion
		}
}
