/*
 * Requests deleted records for the statement's table. V puts the table name and a start date from
 * O.e() on G, adds an end date from O.P() or otherwise from mY.q().v(""), clears S and calls
 * cdl.KH with a Jmx and this. TO passes the id of each row it receives to L and then calls L.WD().
 */
namespace rfo170L
{
	using EvdeFen.Sql;

	internal class Jcp : Joi, cm, Sk
	{
		public void V(cQo cdl)
		{
			base.f(cdl);
			this.G.TH("objectname", this.bry.GetStatement().GetTableName());
			string text2 = this.O.e();
			// When po.eX accepts text2, V throws mw before any request is made; the message shows
			// the expected GETDELETED FROM ... WHERE SystemModstamp > ... form.
			if (po.eX(text2))
			{
				throw new mw("InvalidGetDeletedQuery", "The SystemModstamp must be specified to get deleted rows. Please use the query of the form: GETDELETED FROM [TableName] WHERE SystemModstamp > 2013-05-10T15:00:00.");
			}
			this.G.TH("startdate", text2);
			string text = this.O.P();
			if (!po.eX(text))
			{
				this.G.TH("enddate", text);
			}
			else
			{
				mY lAssert = mY.q();
				this.G.TH("enddate", lAssert.v(""));
			}
			this.S.Clear();
			cdl.KH(new Jmx(), this.G, this);
		}

		public string R()
		{
            crZ buffer = new crZ();
            buffer.FV("<rsb:info                     desc='Retrieves deleted entities for a given table.'>");
            buffer.FV("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.FV("<output name='id'             desc='Id of the returned entity.' />");
            buffer.FV("<output name='*'              desc='Entities may be returned with many values.' />");
            buffer.FV("</rsb:info>");
            string str = buffer.ToString();
            return str;

        }

		public void TO(cSp sdev)
		{
			this.L.TR("id", sdev.FO("id"));
			this.L.WD();
		}

	}
}
