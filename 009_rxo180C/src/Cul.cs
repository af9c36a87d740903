/*
 * Carries out the row operation named by the request's operation value: QueryData, UpdateRow,
 * AppendRow or DeleteRow. k builds the input from base.K and request aliases, then adds sheet
 * column lists for queries or cell values for updates and appends. It then passes the input to the
 * matching agent through C.cp, with this instance as callback. Column metadata from Rl.m is kept
 * in two paired fields, and fn ends each callback with C.eU.
 */
using System;
using System.Data;
using EvdeFen.Sql;

namespace rxo180C {
	internal class Cul : CuR, NO, JR {

		/// <summary>
		/// Maps each writable column's key, either its internal or display name, to the value that
		/// AddCellValues uses to fetch its ColumnInfo from RcolumnMetainfo, so both fields must be
		/// filled together.
		/// </summary>
		private NkO RcolumnLocationInfo = new NkO();
		private NVt RcolumnMetainfo = new NVt();

		private string operation;

		public  void k(NRa context){
			
			operation = context.eg("operation");
			
			if(operation == null || operation.Length==0){
				throw CWV.E("ExecuteOperationException","The operation to execute was not specified.", new object[0]);
			}
			
			this.C = context;

			NYt input = MH.P();
			
			base.K(input);
			AddRequestAliases(input);
			
			// An operation other than these four throws after the input is built, before any agent
			// runs.
			if (Nkk.X(operation,"QueryData")) {
					
					input.fz("query","");
					
					CuJ dataAccess = this.P.L();
					AddSheetColumns(input);
					C.cp(dataAccess.sI(), input, this);
					
							
			}else if (Nkk.X(operation,"UpdateRow")){
				this.LoadColumnInfo();
				this.AddCellValues(input);
				C.cp(new CbS(), input, this);
			
			}else if (Nkk.X(operation,"AppendRow")){
				this.LoadColumnInfo();
				this.AddCellValues(input);
				C.cp(new CWz(), input, this);
	
			
			}else if (Nkk.X(operation,"DeleteRow")){
				// DeleteRow loads no column metadata. It adds count=1 to an input that already
				// holds aliases such as RowId, and runs CWI.
				input.fz("count","1");
				C.cp(new CWI(), input, this);			
				
			}else{
				throw CWV.E("ExcecuteOperationException","The operation [{0}] is not supported.", operation);
			}		
			

		}

		private void AddRequestAliases(NYt input) {
			NYt request = base.C.eR();
			String[] kf = request.et();
			for(int i=0; i<kf.Length; i++) {
				// skip some commands not for the database
				if (Nkk.X(kf[i], "table")
						|| Nkk.X(kf[i], "@x-http-method") || Nkk.X(kf[i], "operation")) {
					continue;
				}

				// provide aliases for the command style attribs
				if (Nkk.X(kf[i], "RowId")) {
					input.fz("RowId", request.et(kf[i]));
				} else if (Nkk.X(kf[i], "rows@next")) {
					input.fz("rows@next", request.et(kf[i]));
				} 
			}
		}

		private void  LoadColumnInfo() {
			try{
				// A null column array leaves both maps empty, so AddCellValues then adds nothing.
				ColumnInfo[] cols = Rl.m(this.e, this.byc.GetStatement().GetTableName());
				
				if(cols == null){
					return;
				}
				
			
				for (int i = 0;i < cols.Length; i ++)
				{
					ColumnInfo ci = cols[i];
					if (ci.GetIsReadonly() || WY.MM(ci.GetColumnName(), "target") || 
							WY.MM(ci.GetColumnName(), "id"))
					{
						continue;
					}
					
					String columnName = null;
					// With UseInternalName on, the key is the internalcolumnname extra info,
					// falling back to the display name when that is empty; clients must send
					// values under that key.
					if(CuH.q.GetConfigAsBoolean(DbOptions.UseInternalName)){
						columnName = ci.GetExtraInfo("internalcolumnname");
					}
					
					if(WY.Ac(columnName)){
						
						columnName = ci.GetColumnName();
					}
					RcolumnLocationInfo.u(columnName, RcolumnMetainfo.N());
					RcolumnMetainfo.Add(ci);
				}
			}catch(System.Exception ex){
				// Any failure, including one from Rl.m, surfaces as an Ol ExcelException carrying
				// ex.
				throw new Ol("ExcelException", "The retrieving columns operation is failed.", ex);
			}
		}

		private void AddCellValues(NYt input) {
			NYt clientInput = C.eR();
			NkG ite = RcolumnLocationInfo.S();
			while(ite.WW()){
				String columnName = (String)ite.We();
				String value = clientInput.et(columnName);
			
				// Empty client values are skipped. For example, with Name=Bob and Age blank, only
				// Name's cell#, dataType#, value# group is added.
				if(WY.Ac(value)){
					continue;
				}
			
				int cell = (int)RcolumnLocationInfo.V(columnName);	
				ColumnInfo column = (ColumnInfo)RcolumnMetainfo.h(cell);
				
				input.fz("cell#", columnName);
				
				String dataTypeName = column.GetExtraInfo("systemdatatype");
				input.fz("dataType#", dataTypeName);
				input.fz("value#", value);
			}
		}

		private void  AddSheetColumns(NYt input) {
			String tableName = input.et("sheet");
			// internalcolumns and columntypes become semicolon-joined lists that skip the rowid
			// column, so internal columns A, rowid, B give A;B.
			if (!WY.Ac(tableName))
			{
				Nkf usedColumnSb = new Nkf();
				Nkf aliasSb = new  Nkf();
				Nkf internalColumns = new Nkf();
				Nkf columnDataTypes = new Nkf();
				
				EvdeFen.Sql.SqlCollection<SqlColumn>  requestedColumns = this.byc.GetSelect().GetColumns();

				ColumnInfo[] columns = Rl.m(this.e, input.et("sheet"));
				for (int i = 0; i < columns.Length; i ++) {
				
					if(WY.MM("rowid", columns[i].GetExtraInfo("internalcolumnname"))){
						continue;
					}
					
					if(internalColumns.K() != 0) {
						internalColumns.WR(";");
						columnDataTypes.WR(";");
					}
					
					internalColumns.WR(columns[i].GetExtraInfo("internalcolumnname"));
					columnDataTypes.WR(columns[i].GetDataTypeName());
				}

				input.fz("internalcolumns",internalColumns.ToString());
				input.fz("columntypes",columnDataTypes.ToString());				
				
				
				for (int i1 = 0; i1 < requestedColumns.Size(); i1 ++)
				{
					SqlColumn sqlColumn = requestedColumns.Get(i1);

					// Plain columns pass. A formula column must be RTF with one general-column
					// argument that exactly matches a sheet column having a non-empty internal
					// name, or the loop throws.
					if (!(sqlColumn is SqlFormulaColumn))
					{
						continue;
					}

					EvdeFen.Sql.SqlFormulaColumn sfc = ( EvdeFen.Sql.SqlFormulaColumn )sqlColumn;
					if (WY.MM(sqlColumn.GetColumnName(), "RTF"))
					{
						EvdeFen.Sql.SqlCollection<SqlExpression> arguments = sfc.GetParameters();
						String columnName = null;
						String internalName = null;
						if (arguments.Size() == 1 && arguments.Get(0) is EvdeFen.Sql.SqlGeneralColumn)
						{
							columnName = ((EvdeFen.Sql.SqlGeneralColumn)(arguments.Get(0))).GetColumnName();
							for(int i=0; i< columns.Length; i++){
								if(columns[i].GetColumnName().Equals(columnName)){
									internalName = columns[i].GetExtraInfo("internalcolumnname");
									break;
								}
							}
							
							if(!WY.Ac(columnName) && !WY.Ac(internalName)){
								// Unlike internalcolumns, these entries keep a trailing semicolon:
								// RTF(Notes) AS N, with Notes stored as X, gives X; and N;.
								usedColumnSb.WR(internalName).WR(";");
								aliasSb.WR(sfc.GetAlias()).WR(";");
								continue;
							}
						}
					}

					// any others
					throw new Ol("ExcelException", "The '" + sfc.GetColumnName() + "' is not supported.");
				}
				
				
				if(usedColumnSb.K() > 0){
					input.fz("RTFColumns",usedColumnSb.ToString());
					input.fz("RTFMappingColumns", aliasSb.ToString());
				}
			}
		
		}


		public string J() {
			String info = "";
		
			return info;
		}

		public void fn(NYt agent) {
			// For GetTables, the sheet value is copied to tablename before C.eU, and other
			// operations leave the agent row unchanged.
			if(operation.Equals("GetTables")){
				String sheetName = agent.et("sheet");
				agent.fz("tablename", sheetName);
			}
			
			C.eU();
		}
		
	}
}
