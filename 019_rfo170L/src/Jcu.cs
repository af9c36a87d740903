using System;
using EvdeFen.Sql;
using Utils = rfo170L.Jhe;

namespace rfo170L {
	/// <summary>
	/// Class that implements the UPDATE method.
	/// </summary>
    internal class Jcu : Joi, cm, Sk {
		/// <summary>
		/// The method that is called to execute the UPDATE method.
		/// </summary>
		/// <param name="req"></param>
		public void V(cQo req) {
			f(req);
			G.TH( "objectname", bry.GetStatement().GetTableName() );
			bool list = false;
			bool sync = false;

			bool useBulkAPI = po.em(j.GetConnectionProperty("usebulkapi"), false);

			// Exactly one of the bulk path or the synchronous single-row path is tried; when
			// neither handles the update, a per-column update is built below.
			if(useBulkAPI){
				list = i((Sk)this);
			} else {
				sync = d("salesforceUpdateRow", this);
			}

			string tableName = bry.GetStatement().GetTableName();
			
			if(list == false && sync == false) {
				cSp resps = req.WS();
				Joe.M( req, resps );
				resps.TH("query:table", tableName);
				resps.TH("connectionobject", j.GetConnectionProperty("connectionobject"));
				string columns = O.P(bry.GetStatement()).ToLower();
				crH<string> meta = po.ad( crd.q( columns, "," ) );
				ColumnInfo[] tableCols = w(tableName);
				
				foreach(ColumnInfo col in tableCols)
				{
					// Pseudo columns and read-only columns are never sent in an update.
					if(po.em(col.GetExtraInfo("IsPseudoColumn"), false) || col.GetIsReadonly()){
						continue;
					}

					string val = col.GetColumnName().ToLower();

					//if value in the hashtable
					if( L.WY( val ) != null ) {
						string newValueSOQL = J(col, L.WY( val ));
						G.TH("new:"+val, newValueSOQL);
					} else if( meta.IndexOf(val) != -1 ) {
						G.TH("new:"+val, "");
						G.TH("null:"+val, "true");
					}
				}


				y();
				G.TH("id", L.WY("id"));
				G.TH("connectionobject", u);
				((cQc)req).KH(new JmS(), G, this);
			}

			if(sync) {
				o(S);
			} else {
				d(S);
			}
		}
		/// <summary>
		/// The method overload that is used by all other objects this class extends.
		/// </summary>
		/// <returns></returns>
		public string R() {
			crZ sql = new crZ();

			sql.FV( "<rsb:info                     desc='Updates an entity or set of entities on a given table.'>" );
			sql.FV( "<input name='*'               desc='Inputs may vary for various operations.' />" );
			sql.FV( "<output name='id'             desc='Id of the updated entity.' />" );
			sql.FV( "<output name='*'              desc='Entities may be returned with additional values.' />" );
			sql.FV( "</rsb:info>" );

			string ret = sql.ToString();
			return ret;
		}

		/// <summary>
		/// Caching method override.  Stores batch responses.
		/// </summary>
		/// <param name="resps"></param>
		public void TO(cSp resps)
		{
			cQt resp = ((cSH)resps).q();
			S.Add(resp);
		}

		/// <summary>
		/// Method that contains the code that is executed if the user opts for non sync calls.
		/// </summary>
		/// <param name="row"></param>
		private void d( crp row ) {
			// Only the first stored response is reported; an empty response list writes no row.
			if( row.t() > 0 ) {
				cQt resp = (cQt) row.x(0);
				L.TR("id", resp.g("id"));
				L.TR("successs", resp.g("sf:success"));
				L.WD();
			}
		}
    }
}
