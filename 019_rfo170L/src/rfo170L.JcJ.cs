/*
 * Runs one request through cdl.KH with a JJa and this, keeping values from results.x(0), the first
 * row TO added: sessionid, serverurl and metadataserverurl go to i, d and u, and l gets a tick
 * count. hiderequestfromlogfile is set on info only around that call.
 */
namespace rfo170L
{
	using System;

	internal class JcJ : Sk
	{
       public void o(cQo cdl, cSp info, int minutes)
		{
			info.TH("hiderequestfromlogfile", "true");
            cdl.KH(new JJa(), info, this);
			info.TH("hiderequestfromlogfile", (string)null);
			if (this.results.t() > 0)
			{
				cQt first = (cQt)this.results.x(0);
				this.i = first.g("sessionid");
				this.d = first.g("serverurl");
                this.u = first.g("metadataserverurl");
				if (minutes > 0)
				{
					// 600000000 ticks are 60 seconds, so l is the time that many minutes ahead in
					// ticks; minutes 5 adds 3000000000 ticks, and zero or negative minutes give
					// the current tick count.
					this.l = "" + (DateTime.Now.Ticks + 600000000L*minutes);
				}
				else
				{
					this.l = "" + DateTime.Now.Ticks;
				}
			}
			// results is cleared even when the call added nothing, so each o call sees only its
			// own rows; when results.t() is not above zero, i, d, u and l keep their earlier
			// values.
			this.results.Clear();
		}

		public void TO(cSp sdev)
		{
			cQt row = ((cSH)(object)sdev).q();
			this.results.Add(row);
		}
    
    public string i = "";
    public string d = "";
    public string u = "";
    public string l = "";
    private crp results = new crp();
	}
}
