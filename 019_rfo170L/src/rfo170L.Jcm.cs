/*
 * Runs a named operation. V reads operationname into Method, puts this.u on G as connectionobject,
 * clears S and passes G with Joi.q(Method) to cdl.TO. For salesforceGetCustomReport, a
 * reportFilter that po.eX does not reject is first passed to U, and the result is stored as
 * customReportPostData. R returns an rsb:info block describing the inputs and outputs.
 */
namespace rfo170L
{
	using EvdeFen.Sql;
	using System;

	internal class Jcm : Joi, cm
	{
		public void V(cQo cdl)
		{
            base.f(cdl);
            po.ee(cdl.Wp(), this.G, false);

            this.Method = cdl.WY("operationname");
            this.G.TH("connectionobject", this.u);
            this.S.Clear();

            // operationname must be present, because Equals is called on Method directly; R's info
            // also marks that input as required.
            if (this.Method.Equals("salesforceGetCustomReport") && !po.eX(this.G.FO("reportFilter")))
            {
                this.G.TH("customReportPostData", this.U(this.G.FO("reportFilter")));
            }
            cdl.TO(Joi.q(this.Method), this.G);
        }

		public string R()
		{
            crZ buffer = new crZ();
            buffer.FV("<rsb:info                     desc='Executes a stored procedure.'>");
            buffer.FV("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
            buffer.FV("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.FV("<output name='id'             desc='Id of the returned entity.' />");
            buffer.FV("<output name='*'              desc='Entities may be returned with many values.' />");
            buffer.FV("</rsb:info>");
            string str = buffer.ToString();
            return str;

        }

		private string Method = "";

	}
}
