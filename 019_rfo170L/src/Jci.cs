/*
 * Builds a SOQL query from the parsed statement and runs it page by page. V assembles the query
 * text, records join and alias details in G, and picks a bulk or standard operation. It then
 * loops: each pass runs the operation, whose response reaches TO, which either stores a next-page
 * token and moves to the continuation operation or ends output. nextPage, operation and
 * pageHandled carry this state between V and TO.
 */
using EvdeFen.Sql;
using System;
using Utils = rfo170L.Jhe;


namespace rfo170L {
	/// <summary>
	/// Class to implement the SELECT method.
	/// </summary>
    internal class Jci : Joi, cm, Sk {
		/// <summary>
		/// The method to override the default "getFrom" behaviour.
		/// </summary>
		/// <returns></returns>
		public string R() {
			string ret = "";
			return ret;
		}

		private string nextPage = null;
		private string operation = null;
		private bool pageHandled = false;
		private bool isJoin = false;
		private bool isAggregate = false;
		private bool bulkChunking = true;
		private bool isP2cInnerJoin = false;
		private bool isC2pInnerJoin = false;

		/// <summary>
		/// The method that is called to execute select methods.
		/// </summary>
		/// <param name="req"></param>
		public void V( cQo req ) {
			f( req );
			ti _expResolver = (ti)((vw)j).GetFunctionResolver();

			string whereClause = req.WY( "SOQL" );
			string tableName = bry.GetStatement().GetTableName();
			bool useBulkAPI = po.em(j.GetConnectionProperty("usebulkapi"), false);

			isJoin = P();

			if(isJoin)
			{
				isP2cInnerJoin = O.o();
				isC2pInnerJoin = O.b();
			}


			string dataSelect = O.l();
			string aliasMap = O.y();

			if(isJoin)
			{
				G.TH("IsJoin", "true");
				G.TH("IsP2cInnerJoin", isP2cInnerJoin.ToString());
				G.TH("IsC2pInnerJoin", isC2pInnerJoin.ToString());
				string joinTables = O.r();
				G.TH("JoinTables", joinTables);
				((vw)j).Kp("Parsing State: JoinRelations='" + joinTables + "'" + "AliasMap='" + aliasMap + "'" + "IsP2cInnerJoin='" + isP2cInnerJoin + "'" + "IsC2pInnerJoin='" + isC2pInnerJoin + "'", LogLevel.DEBUG);
			}
			else 
			{
				((vw)j).Kp("Parsing State: AliasMap='" + aliasMap + "'", LogLevel.DEBUG);
				G.TH("IsJoin", "false");
			}



			string soql = "SELECT " + dataSelect + " FROM " + tableName;

			// A non-empty SOQL input is appended verbatim after FROM and replaces every parsed
			// clause; isAggregate and bulkChunking then keep their defaults of false and true.
			if(whereClause != null && !whereClause.Equals("")) 
			{
				soql = soql + " " + whereClause;
			}
			else
			{
				String whereClauseParsed = O.x( false );
				String orderByClause = O.J();
				String groupByClause = O.U();
				String havingClause = O.w();
				String limitClause = h();
				String offsetClause = s();
			
				if(whereClauseParsed != null && !whereClauseParsed.Equals("")) 
				{
					soql = soql + " WHERE " + whereClauseParsed;
				}
				
				if(groupByClause != null && !groupByClause.Equals("")) 
				{
					soql = soql + " GROUP BY " + groupByClause;
				}
				
				if(havingClause != null && !havingClause.Equals("")) 
				{
					soql = soql + " HAVING " + havingClause;
				}
				
				if(orderByClause != null && !orderByClause.Equals("")) 
				{
					soql = soql + " ORDER BY " + orderByClause;
				}
				
				if(limitClause != null && !limitClause.Equals("")) 
				{
					soql = soql + " LIMIT " + limitClause;
				}
				
				if(po.ee(offsetClause, 0) != 0) 
				{
					soql = soql + " OFFSET " + offsetClause;
				}

				bool containsUnsupportedBulkAgg = false;
				string formattedQuery = soql.ToUpper();

				// Looks in the upper-cased query for any listed function name followed by an
				// opening parenthesis, skipping CONVERTCURRENCY and TOLABEL; SELECT COUNT(Id) FROM
				// Account matches COUNT( and sets the flag.
				foreach(string s in Jce.a) 
				{
					if(!s.Equals("CONVERTCURRENCY") && !s.Equals("TOLABEL")) 
					{
						if(formattedQuery.Contains(s + "(")) 
						{
							containsUnsupportedBulkAgg = true;
							break;	
						}
					}
				}
				
				
				// The query counts as aggregate when po.eX is false for the joined GROUP BY and
				// HAVING text; otherwise the function scan above decides.
				isAggregate = !po.eX(groupByClause + havingClause)?true:containsUnsupportedBulkAgg;
				bulkChunking = po.eX(whereClauseParsed + orderByClause + limitClause + offsetClause);
			}

			G.TH("batchsize", "2000");
			G.TH("query", soql);

			if( po.eX(aliasMap) == false ) {
				G.TH("aliasmapping", aliasMap);
			}

			// Bulk mode needs usebulkapi with a non-join, non-aggregate query; otherwise a
			// rows@next input switches to salesforceQueryMore with that value as the query
			// locator.
			if(useBulkAPI && !isJoin && !isAggregate) 
			{
				G.TH("rows@next", req.WY("rows@next"));
				G.TH("objectname", tableName);
				G.TH("bulkQuerySupportsChunking", bulkChunking.ToString());
				operation = "salesforceQueryBulk";
			} 
			else
			{
				operation = "salesforceQuery";
				if(req.WY("rows@next") != null)
				{
					G.TH("querylocator", req.WY("rows@next"));
					operation = "salesforceQueryMore";
				}
			}

			// pageHandled is reset on each pass, so the loop repeats only when TO ran and stored a
			// next page; if TO is never called, the loop stops after one pass.
			do {
				pageHandled = false;
				Joi.r(Joi.q(operation), req, G, this);
			} while( nextPage != null && pageHandled );
		}

		/// <summary>
		/// Obtains the value of the cache for this query.
		/// </summary>
		/// <param name="p"></param>
		public void TO( cSp p ) {
			// Only the first response of a pass can set the next page, because pageHandled becomes
			// true at the end; bulk queries keep their operation and get the token through
			// rows@next.
			if( !pageHandled && !p.WB() && po.eX(p.FO("rows@next")) == false ) {
				nextPage = p.FO("rows@next");
				if(operation.Equals("salesforceQuery") || operation.Equals("salesforceQueryMore"))
				{
					operation = "salesforceQueryMore";
				}
				G.TH("rows@next", p.FO("rows@next"));
				G.TH("querylocator", p.FO("rows@next"));
			} else {
				nextPage = null;
				L.WD();
			}
			pageHandled = true;
		}
    }

}
