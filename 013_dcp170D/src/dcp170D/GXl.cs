using System ;
using System.Collections.Generic ;
using System.Collections ;

namespace dcp170D
{

	////////////////////////////////////////////////////////////////////////
	// This is the DbDataAccess class for the Access client
	//

	class GXl: EvdeFen.Sql.IDataAccess, EvdeFen.Sql.IDataNode
	{
		// IDataConnection instance
		private EvdeFen.Sql.IDataConnection dataConnection;

		//Dbms specific client wrapper
		static private NGN<EvdeFen.Sql.IDataConnection,GXE> clients= new NGN<EvdeFen.Sql.IDataConnection,GXE>();
		private GXE client;

		
		// Parent node
		private EvdeFen.Sql.IDataNode parentNode;

		// Control variable to avoid query notification
		private bool suppressNotification;

		// Assigned resultsets
		private ViewResultSet viewResultSet= null;


		//**************************************************************************
		// Internal methods and classes
		//**************************************************************************	

		class KeyComparer: System.Collections.Generic.IComparer<object[]>
		{ 
			public int Compare( object[] f0, object[] f1 ) 
			{
				int iAcc0=1;
				int iAcc1=1;
				int i= 0;

				// The loop runs over f0.Length, so f1 must have at least as many elements. The key
				// arrays built from keyMap in the update and delete paths share one length and one
				// column order.
				while (i< f0.Length)
				{ 
					object oTmp0=f0[i];
					object oTmp1=f1[i];
					// Elements are compared in order and the first difference decides. A null
					// sorts before any value; equal values, or values of one comparable type, are
					// compared directly, and other values by their text.
					int iCmp;
					if(oTmp0 == null || oTmp1 == null) iCmp= (oTmp0 == null ? 0 : 1) - (oTmp1 == null ? 0 : 1);
					else if(oTmp0.Equals(oTmp1)) iCmp= 0;
					else if(oTmp0 is IComparable && oTmp0.GetType() == oTmp1.GetType()) iCmp= ((IComparable)oTmp0).CompareTo(oTmp1);
					else iCmp= string.CompareOrdinal(oTmp0.ToString(), oTmp1.ToString());
					if(iCmp != 0) return iCmp;
					i++;

				}
				// Every element compared equal, so the keys are equal.
				int iResult= 0;
				
				return iResult;  
			}
		}

		// Internal resultset implementation 
		sealed class RecordResultSet: EvdeFen.Sql.IResultSet
		{
			// Control member
			private int position= -1 ;

			// Associated columns metadata
			private EvdeFen.Sql.ColumnInfo [] metadata ;
		
			// Associated resultset records
			private NNI<object[]> records;

			private bool IsOnRow()
			{
				// End or begin
				bool bReturn = (position >= 0 && position < records.U());
				return bReturn; 
			}

			private bool IsValidOrdinal( int iOrd )
			{
				// Valid ordinal
				bool bReturn = (records.U() > 0 && iOrd >=0 && iOrd < records.Va(0).Length);
				return bReturn; 
			}

			public RecordResultSet( EvdeFen.Sql.ColumnInfo [] vMtd, NNI<object[]> vRecords )
			{
				records= vRecords;
				metadata= vMtd;
			}

			public void AddNextPageWatcher( EvdeFen.Sql.INextPageWatcher inpw_a )
			{ } 
			
			public bool Previous()
			{
				position--;
				// The position is clamped at -1, the before-first position, so repeated Previous
				// calls cannot go further back.
				if( position < 0 ) position= -1;
				bool bReturn= IsOnRow();
				return bReturn;
			}    
		
			public bool Next()
			{
				position++;
				// The position is clamped one past the end, so a single Previous after running off
				// the end goes back to the last row.
				if( position >= records.U() ) position= records.U();
				bool bReturn= IsOnRow();
				return bReturn;
			}

			public bool Absolute(int iRow)
			{
				// Only a non-positive row is honoured; it rewinds to the first row. A positive row
				// number leaves the position where it was.
				if( iRow <= 0 ) position = 0;
				bool bReturn= IsOnRow();
				return bReturn;
			}

			public void Close()
			{
			}

			public EvdeFen.Sql.ColumnInfo [] GetMetadata()
			{
				EvdeFen.Sql.ColumnInfo [] vReturn= metadata;
				return vReturn;
			}

			public object GetValue(int columnIndex)
			{
				object oReturn= ( IsOnRow() && IsValidOrdinal(columnIndex) ) ? records.Va(position)[columnIndex] : null;
				return oReturn;
			}

			public object GetValue(int columnIndex, int sqlType)
			{
				object oReturn= GetValue(columnIndex);
				return oReturn;
			}

			public int GetColumnCount()
			{
				int iReturn= metadata.Length;
				return iReturn;
			}

			public int GetRowsAffected()
			{
				int iReturn= records.U();
				return iReturn;
			}
		}

		// Internal resultset implementation for view-like tables 
		sealed class ViewResultSet: EvdeFen.Sql.IResultSet
		{
			// Access database 
			private pA database= null; 

			// View name 
			private string viewName= null;

			// Subquery multiresult set
			private EvdeFen.Sql.IResultSet innerResultSet;

			private string StripSuffix( string sViewName_a )
			{
				int idx= sViewName_a.LastIndexOf("#");
				// Everything from the last '#' onward is dropped before the name is put into the
				// SQL text. The full name, suffix included, is still used as the view key.
				string sReturn= idx > -1 ? NHk.D(sViewName_a,0,idx) : sViewName_a;
				return sReturn;
			}

			public ViewResultSet( pA o_a, string h_a )
			{
				// Database
				database= o_a;

				// View name
				viewName= h_a;

				// Query sentence
				NHM nhmSb = new NHM();
				nhmSb
				.bu("SELECT * FROM ")
				.bu("[")
				.bu(StripSuffix(h_a))
				.bu("]")
				;

				// Query parse
				EvdeFen.Sql.SQLQuery sqlQuery= new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(nhmSb.ToString()),1);

				// Active flag	
				innerResultSet = database.E(viewName).ExecuteQuery(sqlQuery,null,0);
				// The stored last-result entry is touched before a new statement starts; the
				// resulting state is left to the pA calls g and C.
				database.g("LastResultInfo");
				database.C();
			}

			public void AddNextPageWatcher( EvdeFen.Sql.INextPageWatcher inpw_a )
			{ } 
			

			public bool Previous()
			{
				bool bReturn= innerResultSet.Previous();
				return bReturn;
			}
			
			public bool Next()
			{
				bool bReturn= innerResultSet.Next();
				return bReturn;
			}

			public bool Absolute(int iRow)
			{
				bool bReturn= innerResultSet.Absolute(iRow);
				return bReturn;
			}

			public void Close()
			{
				innerResultSet.Close();
				database.g(viewName);
			}
			
			public EvdeFen.Sql.ColumnInfo[] GetMetadata()
			{
				EvdeFen.Sql.ColumnInfo[] vReturn= innerResultSet.GetMetadata();
				return vReturn;
			}
			
			public object GetValue(int columnIndex)
			{
				object oReturn= innerResultSet.GetValue(columnIndex);
				return oReturn;
			}

			public object GetValue(int columnIndex, int sqlType)
			{
				object oReturn= innerResultSet.GetValue(columnIndex,sqlType);
				return oReturn;
			}

			public int GetColumnCount()
			{
				int iReturn= innerResultSet.GetColumnCount();
				return iReturn;
			}

			public int GetRowsAffected()
			{
				int iReturn= innerResultSet.GetRowsAffected();
				return iReturn;
			}


			public void RegisterResult( string sMessage_a, object[] oData_a )
			{
				NTX colJavaParameters= Jf.R();

				bool bOk = Xz.Nb(sMessage_a);
				
				// Success
				if(bOk)
				{
					colJavaParameters.Od("Success","True");
				}
				// Failure
				else
				{
					colJavaParameters.Od("ErrorMessage",sMessage_a);
					colJavaParameters.Od("Success","False");
				}

				// Records
				if(bOk&&oData_a!=null)
				{
					// Metadata
					EvdeFen.Sql.ColumnInfo[] vColMetadata = GetMetadata();
					// Values are copied only when the row is non-empty and at least as long as the
					// metadata. Each column's ordinal is used directly as the index into oData_a.
					if(oData_a.Length>0&&oData_a.Length>=vColMetadata.Length)
					{
						// Parameters
						foreach(EvdeFen.Sql.ColumnInfo spqCurr in vColMetadata)
						{
							// Get value
							object oValue = oData_a[spqCurr.GetOrdinal()];
							// Parameters
							string sColumn = Xz.Nt(spqCurr.GetColumnName());
							string sValue = null;
							if(oValue!=null){sValue = oValue.ToString();}
							colJavaParameters.Od(sColumn,sValue);
						}
					}
				}

				// Store
				database.i("LastResultInfo",colJavaParameters);
			}
			
		}


		// Get parameter value
		private object GetParameterValue( EvdeFen.Sql.SqlExpression spqV_a, EvdeFen.Sql.QueryParameterCollection parameters )
		{ 
			object oReturn = null;
			if(spqV_a==null){ /* NOP */ }
			else if(QX.Y(spqV_a))
			{
				EvdeFen.Sql.SqlValueExpression spqV= (EvdeFen.Sql.SqlValueExpression)spqV_a;
				string sPn= spqV.GetParameterName();
				// Search the parameter
				EvdeFen.Sql.QueryParameter qpCurr = this.FindParameter(sPn,parameters);
				oReturn = qpCurr.GetOriginalValue();
			}
			else
			{
				// No binding is expected
				EvdeFen.Sql.SqlValue sqlv= spqV_a.Evaluate();
				oReturn = sqlv == null?null:sqlv.GetOriginalValue();
			}
			return oReturn;
		}

		// Get parameter for name
		private EvdeFen.Sql.QueryParameter FindParameter( string sPn, EvdeFen.Sql.QueryParameterCollection spqcParameters )
		{
			// Collection must exist
			if(spqcParameters==null||spqcParameters.Count==0)
			{
				throw new Exception("Parameters not assigned");
			}
			// Remove prefix
			if(sPn[0]=='@'||(sPn[0]=='?'&&sPn.Length>1))
			{
				sPn = NHk.J(sPn,1);
			}
			// Search the parameter
			foreach(EvdeFen.Sql.QueryParameter qpCurr in spqcParameters)
			{
				// Remove first char (@ or ?)
				string sCurrPn = qpCurr.GetName();
				if(sCurrPn[0]=='@'||(sCurrPn[0]=='?'&&sCurrPn.Length>1))
				{
					sCurrPn = NHk.J(sCurrPn,1);
				}
				// Compare
				if(NHk.X(sPn,sCurrPn))
				{
					return qpCurr;
				}
			}
			// Not found
			throw new Exception("Parameter '"+sPn+"' not found");
		}




		public EvdeFen.Sql.DbOption GetDbOption()
		{ 
			EvdeFen.Sql.DbOption oReturn= null;
			return oReturn;
		}

		// Setter for hosting IDataConnection instance
		public void SetConnection( EvdeFen.Sql.IDataConnection connection )
		{ 
			// Keep the connection
			dataConnection= connection;
			// Get specific client
			if(clients.ContainsKey(dataConnection))
				client= clients.T(dataConnection);
		}

		public bool GetAutoCommit()
		{ 
			bool bReturn = false;
			return bReturn;
		}

		public void SetAutoCommit( bool bAutoCommit )
		{ }

		public void BeginTransaction()
		{ }

		public void CommitTransaction()
		{ }

		public void RollbackTransaction()
		{ }

		public int GetIsolationLevel()
		{ 
			int iReturn = 0;
			return iReturn;
		}

		public void SetIsolationLevel( int iIsolationLevel )
		{ }

		public string[] GetCatalogs()
		{ 
			string[] vReturn= null;
			return vReturn;
		}
		
		public EvdeFen.Sql.SchemaInfo[] GetSchemas( string sCatalogMask )
		{ 
			EvdeFen.Sql.SchemaInfo[] vReturn= null;
			return vReturn;
		}

		public EvdeFen.Sql.TableInfo[] GetTables( string sCatalogMask, string sSchemaMask )
		{ 
			Connect();
			EvdeFen.Sql.TableInfo [] vReturn= client.GetTables(sCatalogMask,sSchemaMask);
			return vReturn;
		}

		public EvdeFen.Sql.TableInfo[] GetViews( string sCatalogMask, string sSchemaMask )
		{ 
			Connect();
			EvdeFen.Sql.TableInfo[] vReturn= client.GetViews(sCatalogMask,sSchemaMask); 
			return vReturn;
		}

		public EvdeFen.Sql.ColumnInfo[] GetColumns( string sCatalogMask, string sSchemaMask, string sTableMask ) 
		{ 
			Connect();
			EvdeFen.Sql.ColumnInfo[] vReturn= client.GetColumns(sCatalogMask,sSchemaMask,sTableMask);
			return vReturn;
		}

		public EvdeFen.Sql.IndexInfo[] GetIndexes( string sCatalogMask, string sSchemaMask, string sTableMask )
		{ 
			
			throw new sH("Get_indexes is not supported.");
			
		}
		
		public EvdeFen.Sql.SpInfo[] GetProcedures( string sCatalogMask, string sSchemaMask )
		{ 
			Connect();
			EvdeFen.Sql.SpInfo[] vReturn= client.GetProcedures(sCatalogMask,sSchemaMask);
			return vReturn;
		}

		// Three-argument forms of the interface: the name mask is left to the caller.
		public EvdeFen.Sql.TableInfo[] GetTables( string sCatalogMask, string sSchemaMask, string sTableMask ) { return GetTables(sCatalogMask,sSchemaMask); }
		public EvdeFen.Sql.TableInfo[] GetViews( string sCatalogMask, string sSchemaMask, string sTableMask ) { return GetViews(sCatalogMask,sSchemaMask); }
		public EvdeFen.Sql.SpInfo[] GetProcedures( string sCatalogMask, string sSchemaMask, string sSpMask ) { return GetProcedures(sCatalogMask,sSchemaMask); }

		public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters( string sCatalogMask, string sSchemaMask, string sSpMask )
		{ 
			EvdeFen.Sql.SpParameterInfo[] vReturn = null;
			return vReturn;
		}

		public EvdeFen.Sql.IResultSet PrepareQuery( EvdeFen.Sql.SQLQuery sqlQuery_a )
		{ 
			EvdeFen.Sql.IResultSet rsReturn = null;
			return rsReturn;
		}

		public EvdeFen.Sql.IResultSet ExecuteQuery( EvdeFen.Sql.SQLQuery sqlQuery_a, EvdeFen.Sql.QueryParameterCollection qpcParams_a, int iMaxRows_a )
		{ 
			// Assure connection
			Connect();

			// Parsing to target Query sentence for server execution, 
			GXM translator = new GXM(sqlQuery_a);

			translator.R();
			NNI<string[]> vMapping = new NNI<string[]>();
			NNI<EvdeFen.Sql.SqlExpression> vExpressions = new NNI<EvdeFen.Sql.SqlExpression>();
			string sTarget;
			sTarget = translator.C( vMapping, vExpressions );
			
			// Execute query
			EvdeFen.Sql.SqlStatement statement = sqlQuery_a.GetQuery().GetStatement();
			// Since manage specific table statement
			string sCat= statement.GetTable().GetCatalog();
			string sSch= statement.GetTable().GetSchema();

			EvdeFen.Sql.IResultSet irs;
			// Select
			if(statement is EvdeFen.Sql.SqlSelectStatement)
			{
				// SELECT reads straight from the target. INSERT, UPDATE and DELETE are dispatched
				// by statement type, and any other type fails the assertion.
				irs= k(sCat,sSch,sTarget,vMapping);
			} 
			
			// Insert
			else if(statement is EvdeFen.Sql.SqlInsertStatement)
			{
				irs= ExecuteInsert((EvdeFen.Sql.SqlInsertStatement)statement,sCat,sSch,sTarget,vMapping,qpcParams_a);
			}
			
			// Update
			else if(statement is EvdeFen.Sql.SqlUpdateStatement)
			{
				irs= ExecuteUpdate((EvdeFen.Sql.SqlUpdateStatement)statement,sCat,sSch,sTarget,vMapping,qpcParams_a);
			} 
			
			// Delete 
			else 
			{
				NGc.s((statement is EvdeFen.Sql.SqlDeleteStatement), "Wrong statement type to treat");
				irs= ExecuteDelete((EvdeFen.Sql.SqlDeleteStatement)statement,sCat,sSch,sTarget,qpcParams_a);
			}
			return irs; 
		}


		private NNI<object> GetBoundValues( EvdeFen.Sql.SqlStatement sqlStm_a, EvdeFen.Sql.QueryParameterCollection qpcParams_a )
		{
			NNI<object> vValues = new NNI<object>();
			// Get binded parameters
			foreach( EvdeFen.Sql.SqlColumn sqlcol in sqlStm_a.GetColumns() )
			{
				// Ordered
				object oValue = GetParameterValue(sqlcol.GetValueExpr(),qpcParams_a);
				vValues.Add(oValue);
			}
			// Return
			return vValues;
		}


		private NXv FindQueryNode()
		{
			EvdeFen.Sql.IDataNode pNode= GetParent();
			while(pNode!=null&&!(pNode is NXv)) pNode=pNode.GetParent() ;
			// Climbs the parent chain to the first NXv ancestor, and fails if there is none.
			if(!(pNode is NXv))
			{
				throw new Exception("The statement is not supported by provider");
			}
			NXv oConnectionLink = (NXv)pNode; 
			return oConnectionLink;
		}

		private NNI<object> GetRowValues( EvdeFen.Sql.IResultSet rsAccess_a )
		{
			NNI<object> vValues= new NNI<object>() ;
			int iCol = 0;
			while(iCol < rsAccess_a.GetColumnCount())
			{
				vValues.Add(rsAccess_a.GetValue(iCol));
				iCol++;
			}
			return vValues;
		}

		// Select the target rows matching the statement criteria
		private EvdeFen.Sql.IResultSet SelectTargetRows( EvdeFen.Sql.SqlStatement sqlStm_a, string sCat_a, string sSch_a, string sTb_a, EvdeFen.Sql.QueryParameterCollection qpcParams_a )
		{
			NHM sbXh = new NHM() ;
			sbXh
				.bu("SELECT [")
				.bu(GXz.G)
				.bu("] FROM ")
				.bu("[")
				.bu(sTb_a)
				.bu("]")
				;
				
			// Execute query formatted
			EvdeFen.Sql.IDataAccess cda= this;
			string sbC = EvdeFen.Sql.SqlBuilder.CreateBuilder().BuildCriteria(sqlStm_a.GetCriteria());
			// A criteria string means the WHERE clause must be evaluated by the enclosing query
			// node rather than by this table reader. With no criteria, this instance reads every
			// row.
			if(!Xz.Nb(sbC))
			{
				cda= FindQueryNode();
				sbXh.bu(" WHERE ").bu(sbC);
			}
			
			
			// When call query, managed for enhancedQuery or default execution place
			EvdeFen.Sql.SqlParser stmnt = EvdeFen.Sql.SqlParser.Parse(sbXh.ToString());
			bool bQ = suppressNotification;
			EvdeFen.Sql.IResultSet irs;
			try
			{
				suppressNotification = true;
				irs= cda.ExecuteQuery(new EvdeFen.Sql.SQLQuery(stmnt,1),qpcParams_a,0);
			}
			finally
			{ suppressNotification = bQ; }
			return irs;
		}


		internal EvdeFen.Sql.IResultSet k( string sCat_a, string sSch_a, string sXh_a, NNI<string[]> vM_a )
		{	
			// Resultset build
			string _Xh= sXh_a.ToUpper();
			// Paralel connection for DDL as schema information
			if(!suppressNotification&&((AX)dataConnection).T().o(_Xh))
			{
				// ResultSet cache
				viewResultSet= new ViewResultSet(((AX)dataConnection).T(),_Xh);
				return viewResultSet;
			}
			GNN dbc= client.A(false);
			EvdeFen.Sql.IResultSet rsResult;
			// The name mdbDefinedViews is served by GXo instead of being opened as a table or
			// view.
			rsResult= ( NHk.X(sXh_a,"mdbDefinedViews") ) ? new GXo(dbc,vM_a) : OpenTableOrView(sCat_a,sSch_a,dbc,sXh_a,vM_a) ;
			// With an argument of -1, Absolute only resets position on RecordResultSet, so the
			// first Next lands on row 0. Other result set types define their own handling of -1.
			rsResult.Absolute(-1);
			return rsResult;
		}

		// Statement execution resolution
		
		private EvdeFen.Sql.IResultSet ExecuteInsert( EvdeFen.Sql.SqlInsertStatement sqlInsert_a, string sCat_a, string sSch_a, string sTab_a, NNI<string[]> vM_a, EvdeFen.Sql.QueryParameterCollection qpcParams_a )
		{
			// Execute transparent query 
			GNN dbC = client.A(true);
			GNQ dbQ = dbC.Fd(sTab_a);
			NNI<object[]> committed = new NNI<object[]>();
			EvdeFen.Sql.SqlQueryStatement spqSql= sqlInsert_a.GetSelect();
			// A plain INSERT takes its one row from the bound column values. An INSERT with a
			// subquery evaluates that subquery through the query node and adds one row per source
			// row.
			if(spqSql == null)
			{
				// Binding binding
				NNI<object> vRowValues = this.GetBoundValues( sqlInsert_a,qpcParams_a );
				
				// Store query for added row
				AddRow( null, committed, dbQ, vM_a, vRowValues );
				// Add statements to Database
				dbQ.xF( committed );
				return new GXl.RecordResultSet(client.GetColumns(sCat_a,sSch_a,sTab_a),committed);
			}
			
			// Native query for source 
			EvdeFen.Sql.IResultSet rs = null;
			try
			{
				string sSql = EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(spqSql);
				// Execute view-like selector for evaluating select
				NXv queryNode =  FindQueryNode(); 
				rs = queryNode.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sSql),1),qpcParams_a,0); 
				
				while(rs.Next())
				{
					// Exploiting target query columns
					AddRow( null, committed, dbQ,vM_a,this.GetRowValues(rs) );
				} 
		
				// The rows returned by xF replace the locally built list, so both the results
				// recorded per row and the returned result set hold those rows.
				committed= dbQ.xF( committed );
				
				NHH<object[]> controller = committed.A();
				try
				{
					while(controller.MoveNext())
					{
						object[] aCurrC= controller.get_Current();
						// Register query changes by generating insert statement
						if(viewResultSet != null) viewResultSet.RegisterResult(null,aCurrC);
					}
				}
				finally
				{
					if(controller != null) ((IDisposable)controller).Dispose();
				}
				
			}
			catch (Exception e)
			{
				// Control
				if(viewResultSet != null) viewResultSet.RegisterResult(e.Message,null);
				else throw;
				
			}
			finally
			{
				// Stop registering
				viewResultSet = null;
				// Cancel source
				if(rs != null) rs.Close();
			}
			return new GXl.RecordResultSet(client.GetColumns(sCat_a,sSch_a,sTab_a),committed);
		}

		private EvdeFen.Sql.IResultSet ExecuteUpdate( EvdeFen.Sql.SqlUpdateStatement sqlUpdate_a, string sCat_a, string sSch_a, string sTab_a, NNI<string[]> vM_a, EvdeFen.Sql.QueryParameterCollection qpcParams_a )
		{
			//Result array
			GNN dbC = client.A(true);
			GNQ dbQ = dbC.Fd(sTab_a);

			// Execute transparent query 
			EvdeFen.Sql.IResultSet rs = SelectTargetRows(sqlUpdate_a,sCat_a,sSch_a,sTab_a,qpcParams_a);
			
			// Rows
			NNI<object[]> committed = new NNI<object[]>();

			try
			{
				// External result set
				EvdeFen.Sql.SqlQueryStatement spqSql= sqlUpdate_a.GetSelect();
				if(spqSql == null)
				{
					// Store query for each insertion row
					while(rs.Next())
					{
						GNs vRowValues = (GNs)rs.GetValue(0);
						AddRow( vRowValues, committed, dbQ, vM_a, this.GetBoundValues( sqlUpdate_a,qpcParams_a ) );
						// The same bound values are applied to every selected row, because
						// GetBoundValues is evaluated again for each row.
						dbQ.xx(vRowValues);
					}
					return new GXl.RecordResultSet(client.GetColumns(sCat_a,sSch_a,sTab_a),committed);
				}
				
				// Source result set
				EvdeFen.Sql.IResultSet rsSource = null;
				try
				{
					// Keys defining selector statement
					string sXh= spqSql.GetTable().GetAlias();
					rsSource= this.k(sCat_a,sSch_a,sXh,null);
					EvdeFen.Sql.ColumnInfo [] vSrc= rsSource.GetMetadata();
					// Target update
					bool bQ = suppressNotification;
					EvdeFen.Sql.ColumnInfo [] vTrg;
					try
					{
						suppressNotification = true;
						vTrg= GetColumns(sCat_a,sSch_a,sTab_a);
					}
					finally
					{ suppressNotification = bQ; }
				
					NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo> keyMap = new NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo>();
					NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo> columnMap = new NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo>();
					// Overall key columns
					int keyCount= 0;
					// Locating key mapping
					foreach( EvdeFen.Sql.ColumnInfo MtdTrg in vTrg )
					{
						// Identify source column
						string sNn = MtdTrg.GetColumnName();
						bool bMk= MtdTrg.GetIsKey();		
						if(bMk)
						{
							keyCount++;
						}
						// Reference : wanted key map
						foreach( EvdeFen.Sql.ColumnInfo MtdSrc in vSrc )
						{
							// Compare names
							if( NHk.X(sNn, MtdSrc.GetColumnName()) )
							{ 
								if(bMk)
								{
									keyMap.H(MtdSrc,MtdTrg);
								}
								columnMap.H(MtdSrc,MtdTrg);
								break;
							}
						}
					}
			
					// Keys must be all present 
					if(keyCount==0||keyMap.i()<keyCount)
					{
						throw new Exception("Key was not applied in batch update");
					}
				
					// Create an ordered index for source key values (oIdx_ksv)
					NXU<object[],NGN<string,object>> oIdx_ksv= new NXU<object[],NGN<string,object>> ( (IComparer<object[]>) new GXl.KeyComparer() );
		
					// Aplying key parameters 
					NNI<object> vKyPs= new NNI<object>();
		
					//Store updates for each key in the query
					//Expected abstract order for (key -> value) in target query 
					while(rsSource.Next())
					{
						NGN<string,object> oPlan = new NGN<string,object>();
						// Key resolution
						vKyPs.Clear();
						foreach( EvdeFen.Sql.ColumnInfo MtdSrc in vSrc )
						{
							// Get target metadata
							if(!columnMap.ContainsKey(MtdSrc)) continue;
							EvdeFen.Sql.ColumnInfo MtdTrg = columnMap.T(MtdSrc);
							// Convert to assigned type
							object oAux = rsSource.GetValue(MtdSrc.GetOrdinal(),MtdTrg.GetDataType());
							if(oAux is XI)
							{
								oAux = ((XI)oAux).U();
							}
							// if object is a key
							if(keyMap.ContainsKey(MtdSrc))
							{
								vKyPs.Add(oAux);
							} 
							// Store last coincidence for proper target key assignment
							oPlan.H(MtdTrg.GetColumnName(),oAux);
						}
						// The key array is in vSrc order, limited to the key columns. The target
						// lookup below builds its key in the same vSrc order.
						oIdx_ksv.C( vKyPs.X(), oPlan );
					}
				
					//Store query for every valid row
					while(rs.Next())
					{
						// Last saved row for target
						GNs vRowValues = (GNs)rs.GetValue(0);
						vKyPs.Clear();
						foreach( EvdeFen.Sql.ColumnInfo MtdSrc in vSrc )
						{
							if(!keyMap.ContainsKey(MtdSrc)) continue;
							string sRn= keyMap.T(MtdSrc).GetColumnName() ;
							vKyPs.Add(vRowValues[sRn]);
						}
						object[] vKey= vKyPs.X();
						// A target row with no matching source key is skipped and left unchanged.
						// If two source rows share a key, the later C call decides which plan is
						// kept.
						NGN<string,object> oPlan = oIdx_ksv.ContainsKey(vKey) ? oIdx_ksv.D(vKey) : null;
						if(oPlan == null)
						{
							continue;
						}
					
						// Assign the source values to the target row
						foreach( EvdeFen.Sql.ColumnInfo MtdSrc in vSrc )
						{
							if(!columnMap.ContainsKey(MtdSrc)) continue;
							string sCn= columnMap.T(MtdSrc).GetColumnName();
							((IDictionary<string,object>)vRowValues)[sCn]= oPlan.T(sCn);
						}
						dbQ.xx(vRowValues);
						
						// The corresponding object for registered changes
						object[] array = new object[oPlan.i()];
						oPlan.Values.CopyTo(array, 0);
						committed.Add(array);
						// viewResultSet is set only when k returned a view result set for this
						// data access. The finally blocks clear it, so results are recorded only
						// for the statement that opened the view.
						if(viewResultSet != null) viewResultSet.RegisterResult(null,array);
					}
					
				}
				catch (Exception e)
				{
					// Control
					if(viewResultSet != null) viewResultSet.RegisterResult(e.Message,null);
					
				}
				finally
				{
					// Stop registering
					viewResultSet = null;
					// Cancel source
					if(rsSource != null) rsSource.Close();
				}
				return new GXl.RecordResultSet(client.GetColumns(sCat_a,sSch_a,sTab_a),committed);
			}
			finally
			{
				// Cancel target selector
				rs.Close();
			}
		}

		private EvdeFen.Sql.IResultSet ExecuteDelete( EvdeFen.Sql.SqlDeleteStatement sqlDelete_a, string sCat_a, string sSch_a, string sTab_a, EvdeFen.Sql.QueryParameterCollection qpcParams_a )
		{
			// Execute transparent query 
			GNN dbC = client.A(true);
			GNQ dbQ = dbC.Fd(sTab_a);

			// Execute transparent query 
			EvdeFen.Sql.IResultSet rs = null;
			rs = SelectTargetRows(sqlDelete_a,sCat_a,sSch_a,sTab_a,qpcParams_a);
			
			// Committed storage
			NNI<object[]> committed = new NNI<object[]>();
			
			try
			{
				// External result set
				EvdeFen.Sql.SqlQueryStatement spqSql= sqlDelete_a.GetSelect();
				// Execute transparent query 
				if(spqSql == null) 
				{
					//Store query for each insert (if effective delete)
					while(rs.Next())
					{
						GNs vRowValues = (GNs)rs.GetValue(0);
						dbQ.xG(vRowValues);
						
						// The corresponding object for registered changes
						object[] array = new object[vRowValues.Count];
						vRowValues.Values.CopyTo(array, 0);
						committed.Add(array);
					}
					return new GXl.RecordResultSet(client.GetColumns(sCat_a,sSch_a,sTab_a),committed);
				}
				
				// Source result set
				EvdeFen.Sql.IResultSet rsSource = null;
				try
				{
					// Keys defining selector statement
					string sXh= spqSql.GetTable().GetAlias();
					rsSource= this.k(sCat_a,sSch_a,sXh,null);
					EvdeFen.Sql.ColumnInfo [] vSrc= rsSource.GetMetadata();
					
					// Target delete
					bool bQ = suppressNotification;
					EvdeFen.Sql.ColumnInfo [] vTrg;
					try
					{
						suppressNotification = true;
						vTrg= GetColumns(sCat_a,sSch_a,sTab_a);
					}
					finally
					{ suppressNotification = bQ; }
				
					NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo> keyMap = new NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo>();
					NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo> columnMap = new NGN<EvdeFen.Sql.ColumnInfo,EvdeFen.Sql.ColumnInfo>();
					int keyCount= 0;
					// Locating key mapping
					foreach( EvdeFen.Sql.ColumnInfo MtdTrg in vTrg )
					{
						// Identify source column
						string sNn = MtdTrg.GetColumnName();
						bool bMk= MtdTrg.GetIsKey();
						if(bMk)
						{
							keyCount++;
						}
						// Reference : wanted key map
						foreach( EvdeFen.Sql.ColumnInfo MtdSrc in vSrc )
						{
							// Compare names
							if( NHk.X(sNn, MtdSrc.GetColumnName()) )
							{
								if(bMk)
								{
									keyMap.H(MtdSrc,MtdTrg);
								}
								columnMap.H(MtdSrc,MtdTrg);
								break;
							}
						}
					}
					
					// Keys must be all present 
					if(keyCount==0||keyMap.i()<keyCount)
					{
						throw new Exception("Key was not applied in batch delete");
					}
					
					// Create an ordered index for source key values
					NXU<object[],GNs> oIdx_ksv= new NXU<object[],GNs> ( (IComparer<object[]>) new GXl.KeyComparer() );
		
					// Aplying key parameters 
					NNI<object> vKyPs= new NNI<object>();
		
					//Store updates for each key in the query
					//Expected abstract order for (key -> value) in target query 
					while(rsSource.Next())
					{
						// Key resolution
						vKyPs.Clear();
						foreach( EvdeFen.Sql.ColumnInfo MtdSrc in vSrc )
						{
							// Get target metadata 
							if(!keyMap.ContainsKey(MtdSrc)) continue;
							EvdeFen.Sql.ColumnInfo MtdTrg = columnMap.T(MtdSrc);
							// Convert to assigned type
							object oAux= rsSource.GetValue(MtdSrc.GetOrdinal(),MtdTrg.GetDataType());
							vKyPs.Add(oAux);
						}
						oIdx_ksv.C( vKyPs.X(), null );
					}
				
					//Store query for every valid row
					while(rs.Next())
					{
						// Last saved row for target
						GNs vRowValues = (GNs)rs.GetValue(0);
						vKyPs.Clear();
						foreach( EvdeFen.Sql.ColumnInfo MtdSrc in vSrc )
						{
							if(!keyMap.ContainsKey(MtdSrc)) continue;
							string sRn= keyMap.T(MtdSrc).GetColumnName() ;
							vKyPs.Add(vRowValues[sRn]);
						}
						
						// Check last result value mapping 
						if(!oIdx_ksv.ContainsKey(vKyPs.X())) continue;
					
						// Delete the matching row
						dbQ.xG(vRowValues);
						
						// The corresponding object for registered changes
						object[] array = new object[vRowValues.Count];
						vRowValues.Values.CopyTo(array, 0);
						committed.Add(array);
						if(viewResultSet != null) viewResultSet.RegisterResult(null,array);
					}
					
				}
				catch (Exception e)
				{
					// Control
					if(viewResultSet != null) viewResultSet.RegisterResult(e.Message,null);
					
				}
				finally
				{
					// Stop registering
					viewResultSet = null;
					// Cancel source
					if(rsSource != null) rsSource.Close();
				}
				return new GXl.RecordResultSet(client.GetColumns(sCat_a,sSch_a,sTab_a),committed);
			}
			finally
			{
				// Cancel metadata selector
				if(rs != null) rs.Close();
			}
		}

	
		private EvdeFen.Sql.IResultSet OpenTableOrView( string sCat_a, string sSch_a, GNN dbc_a, string sVn_a, NNI<string[]> vM_a )
		{
			GNQ dbQ = dbc_a.Fd(sVn_a);
			if(dbQ != null)
			{
				// A physical table is read directly. Otherwise the name is looked up among the
				// views, and that view's query runs through the statement's data-context chain.
				return new GXz(dbQ,vM_a,client.Y());
			}
			// View like query
			EvdeFen.Sql.TableInfo [] ks = client.GetViews(sCat_a,sSch_a);
			foreach( EvdeFen.Sql.TableInfo tblKm in ks )
			{ 
				if(!NHk.X(sVn_a,tblKm.GetTableName())) continue;
				string sTxt = tblKm.GetRemark();
				// The view's SQL text is taken from its remark. Without it, the view cannot be
				// run.
				if(Xz.Nb(sTxt))
				{
					throw new Exception("Query sentence could not be retrieved.");
				}
				// Format string
				sTxt= Xz.rQ(sTxt);
				// Remove trailing semicolon
				if(sTxt.Length>0&&sTxt[sTxt.Length-1]==';')
				{
					sTxt= NHk.D(sTxt,0,sTxt.Length-1);
				}
				EvdeFen.Sql.SqlParser stmnt = EvdeFen.Sql.SqlParser.Parse(sTxt);
				if(stmnt.failedParseException != null) throw stmnt.failedParseException;
				// Binding view to allow enhancedQuery capture (the same as other tables)
				FindStatement().Normalize(stmnt);
				EvdeFen.Sql.IDataAccess cda= FindStatement().CreateDataContextChain(EvdeFen.Sql.DataAccessOptions.EnhancedQuery);
				EvdeFen.Sql.IResultSet irs= cda.ExecuteQuery(new EvdeFen.Sql.SQLQuery(stmnt,1),null,0);
				irs= new Gvd(sVn_a,irs);
				return irs;
			}
			throw new Exception("Table or view with name '"+sVn_a+"' does not exist.");
		}

		// Find parent statement
		private EvdeFen.Sql.IDataStatement FindStatement()
		{
			EvdeFen.Sql.IDataStatement vReturn = null;
			// The root statement is searched for once and then cached. If the root is not an
			// IDataStatement, null is returned and the search is repeated on the next call.
			if(strRoot != null) 
			{
				vReturn = strRoot;
			}
			else
			{
				// Search the root node
				EvdeFen.Sql.IDataNode pNd = this;
				while(pNd.GetParent() != null) pNd=pNd.GetParent() ;
				// Statement 
				if(pNd is EvdeFen.Sql.IDataStatement)
				{
					strRoot = (EvdeFen.Sql.IDataStatement)pNd;
				}
				vReturn = strRoot;
			}	
			return vReturn;
		}

		// Cache for find parent statement
		private EvdeFen.Sql.IDataStatement strRoot= null;

		// Values for Access like response
		private void AddRow( GNs tupleH, NNI<object[]> fieldValues, GNQ locator, NNI<string[]> vMapping_a, NNI<object> vRow_a )
		{
			// Get columns for a table
			NNI<GdQ> columns = locator.Gy();
			// Assemble a row
			object[] array = new object[columns.U()];
			
			// Fill in columns with given value after conversion for the native target column class 
			int j= 0 ;
			NHH<string[]> vMH= vMapping_a.A();
			try
			{
				while( vMH.MoveNext() )
				{
					string[] vMCur= vMH.get_Current();
					string sSn = vMCur[0] ;
					GdQ gaCol= locator.xI( sSn );
					// This mapping entry is skipped without advancing j, so the value list holds
					// no entry for it. The j-th value therefore belongs to the j-th mapping entry
					// that is not skipped.
					if(GXz.E(gaCol.Fj())==13 && gaCol.Fj().Equals(GNX.S)) continue;
					sSn = gaCol.bd();
					int iPos = gaCol.bZ();  
					object oCur = vRow_a.Va(j); // Evaluate
					if(oCur!=null&&(oCur is XI)) oCur = ((XI)oCur).U() ;
					
					// Cache for named column (hashmap)
					if(tupleH!=null) ((IDictionary<string,object>)tupleH)[sSn]=oCur;
					
					// Column at model
					array[iPos] = oCur;
					
					j++;
				}
			}
			finally
			{
				if(vMH != null) ((IDisposable)vMH).Dispose();
			}
			
			// Allow
			fieldValues.Add(array);
		}


		//**************************************************************************
		// Public methods 
		//**************************************************************************	  

		// Test connectivity with the database
		public void TestConnection()
		{
			GetTables(null,null);
		}


		// DataNode Interface
		public void Connect()
		{
			// A client is created once per instance and registered under its connection, so other
			// instances sharing that connection pick it up in SetConnection.
			if(client != null) return ;
			client = new GXE(dataConnection,this);
			clients.H(dataConnection,client);
		}
		public void Disconnect()
		{
			if(client != null) 
			{
				client.q();
				// The client is removed from the shared map before the instance drops its
				// reference.
				clients.L(client.U());
			}
			client= null;
		}
		public EvdeFen.Sql.IDataAccess GetNext()
		{
			EvdeFen.Sql.IDataAccess dvReturn = null;
			return dvReturn;
		}
		
		public void SetParent( EvdeFen.Sql.IDataNode vParent_a )
		{ 
			// Set parent for preferential send
			this.parentNode = vParent_a;
		}
		
		public EvdeFen.Sql.IDataNode GetParent()
		{ 
			// Get parent node
			EvdeFen.Sql.IDataNode vReturn= this.parentNode;
			return vReturn ;
		}

	}


}
