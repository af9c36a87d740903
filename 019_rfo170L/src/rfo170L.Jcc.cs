/*
 * Builds a deleteMetadata SOAP body naming a CustomObject after the statement's lowercased table
 * name and passes it, with method "delete" on G, to cdl.KH together with a JJu and this. TO
 * ignores every reply, and R returns an empty string.
 */
namespace rfo170L
{
	using EvdeFen.Sql;
	using System;

	internal class Jcc : Joi, cm, Sk
	{
		public void V(cQo cdl)
		{
			base.f(cdl);
			crZ buffer = new crZ();
			string str = this.bry.GetStatement().GetTableName().ToLower();
			buffer.FV("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
			buffer.FV("<type>CustomObject</type>");
			buffer.FV("<fullName>" + str + "</fullName>");
			buffer.FV("</deleteMetadata>");
			this.G.TH("soapbody", buffer.ToString());
			this.G.TH("method", "delete");
			cdl.KH(new JJu(), this.G, this);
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
