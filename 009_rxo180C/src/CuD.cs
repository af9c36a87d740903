/*
 * Builds a request marked header-only and limited to one row, runs it through the agent from CuJ's
 * sB, and lets fn call C.eU.
 */
using System;
using EvdeFen.Sql;

namespace rxo180C {
	internal class CuD : CuR, NO, JR {


		public  string J(){
			String info = "";
			
			return info;
		}

		public void k(NRa context){
			C = context;
			
			NYt input = MH.P();
			base.K(input);

			input.fz("HeaderOnly", "true");
			input.fz("limit", "1");

			CuJ dataAccess = this.P.L();
			
			NO agent = dataAccess.sB();
			C.cp(agent, input, this);
		
		}

		public void fn(NYt agent){
			this.C.eU();
		}

	}
}
