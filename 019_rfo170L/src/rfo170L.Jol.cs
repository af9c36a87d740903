/*
 * Creates a custom object and then, optionally, its columns. V builds a createMetadata SOAP body
 * for a CustomObject whose fullName is the lowercased table name plus "__c" and sends it on G with
 * method "create" through cdl.KH and a JJu. When the statement defines columns, this.x turns them
 * into a second create body while filling strs, and this.y builds an update body from strs. Both
 * bodies go out the same way, in that order. TO ignores replies, and R returns an empty string.
 */
namespace rfo170L
{
	using EvdeFen.Sql;
	using System;

	internal class Jol : Joi, cm, Sk
	{
		public void V(cQo cdl)
		{
			base.f(cdl);

            crZ buffer = new crZ();
            SqlCollection<SqlColumnDefinition> columns = this.O.lw();
            // For table Invoice, this gives fullName invoice__c, label Invoice and pluralLabel
            // Invoices.
            string string2 = this.bry.GetStatement().GetTableName().ToLower() + "__c";
            buffer.FV("<createMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
            buffer.FV("<metadata xsi:type=\"CustomObject\">");
            buffer.FV("<fullName>" + string2 + "</fullName>");
            buffer.FV("<label>" + this.bry.GetStatement().GetTableName() + "</label>");
            buffer.FV("<pluralLabel>" + this.bry.GetStatement().GetTableName() + "s</pluralLabel>");
            buffer.FV("<deploymentStatus>Deployed</deploymentStatus>");
            buffer.FV("<sharingModel>ReadWrite</sharingModel>");
            buffer.FV("<enableActivities>true</enableActivities>");
            buffer.FV("<nameField>");
            buffer.FV("<fullName>" + string2 + "</fullName>");
            buffer.FV("<label>Name</label>");
            buffer.FV("<type>Text</type>");
            buffer.FV("</nameField>");
            buffer.FV("</metadata>");
            buffer.FV("</createMetadata>");

            this.G.TH("soapbody", buffer.ToString());
            this.G.TH("method", "create");

            cdl.KH(new JJu(), this.G, this);

            // The column requests follow the object request, and the update built from strs comes
            // last; G is shared, so method and soapbody are set again before each call.
            if (0 < columns.Size())
            {
                ccY<string> strs = new ccY<string>();
                string soapMessageUpdate = this.x(columns, string2, strs);
                this.G.TH("method", "create");
                this.G.TH("soapbody", soapMessageUpdate);
                cdl.KH(new JJu(), this.G, this);

                soapMessageUpdate = this.y(strs);

                this.G.TH("method", "update");
                this.G.TH("soapbody", soapMessageUpdate);
                cdl.KH(new JJu(), this.G, this);
            }
        }

		public string R()
		{
            string str = "";
            return str;

        }

		public void TO(cSp sdev)
		{
		}

	}
}
