/*
 * Tests a connection by copying the request, forcing operation=GetTables, adding connectionobject
 * from the language service's _connection, and running a CbG agent. On success it sets
 * success=true.
 */
using System;
using EvdeFen.Sql;

namespace rxo180C {
	internal class Cut : CuR, NO{

		public void k(NRa context){
			C = context;
			NYt input = MH.fp(context.eR());

			input.fz("operation", "GetTables");
			
			NuR service = (NuR)context.es("language.service");
			NYt conn = service.Ap("_connection");
			input.fz("connectionobject", conn.et("connectionobject"));
	
			base.K(input);
            // Only failures inside this try become ExecuteOperationException via Nal.T. Errors
            // while reading language.service or _connection above escape unwrapped.
            try {
				
				C.cp(new CbG(), input, null);
            	C.fO("success", "true");
		        C.eU();				
      
            } catch (System.Exception ex) {
                throw CWV.E("ExecuteOperationException", "Test connection failed: {0}", Nal.T(ex));
			}
		}




		public  string J() {
			Nkf builder  = new Nkf();
			builder.WR("<rsb:info" +
						"                     desc='Test the connection to Excel.'>");

		    builder.WR("<output name='success'        desc='Whether the test was successful or not.' />");

			builder.WR("</rsb:info>");
			return builder.ToString();
		}
	}
}
