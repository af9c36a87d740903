/*
 * Lists tables. It passes an optional TableName filter and includecustomnames=true to a CbG agent.
 * fn copies each sheet into tablename. Afterwards, for each DefineTableName value in input, it
 * sets tablename and calls C.eU.
 */
using System;
using EvdeFen.Sql;

namespace rxo180C {
	internal class CuQ : CuR, NO, JR{

		public  string J() {
			String info = "";
			return info;
		}

		public void k(NRa context){
			C = context;
			
			NYt input = MH.P();
			base.K(input);

			String tableNamePattern = C.eg("TableName");
			if(!WY.Ac(tableNamePattern)){
				input.fz("TableName", tableNamePattern);
			}
			input.fz("includecustomnames", "true");		
	
			C.cp(new CbG(), input, this); 

			int dtns = input.eI("DefineTableName");
			for(int i=0; i<dtns; i++){
				C.fO("tablename", input.fv("DefineTableName", i));
				C.eU();
			}
		}

		public void fn(NYt agent){
			String sheetName = agent.et("sheet");
			agent.fz("tablename", sheetName);
			this.C.eU();
		}
	}
}
