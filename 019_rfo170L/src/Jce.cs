using EvdeFen.Sql;
using System;
using System.Security.Cryptography;
using Utils = rfo170L.Jhe;


namespace rfo170L {
	/// <summary>
	/// The static class that initializes all of the options and methods to be used for that class.
	/// </summary>
    internal class Jce {
        public static string[] t = new string[] { "CreateReportSchema.RSB" };
		/// <summary>
		/// Simple collection used to store schema procedures.
		/// </summary>
        public static cJJ<string,Type> U = new cJJ<string,Type>();
		/// <summary>
		/// Dynamic collection used to store schema information.
		/// </summary>
        public static cJJ<string,Type> bsy = null;

		/// <summary>
		/// The DbOptionBuilder used to initialize the static values.
		/// </summary>
		public static DbOptionBuilder bsz = new DbOptionBuilder();
		
		/// <summary>
		/// A const set of variables to map the server side functions to Salesforce functions.
		/// </summary>
        public static string[] a = new string[] {
			"CONVERTCURRENCY","CALENDAR_MONTH","CALENDAR_QUARTER","CALENDAR_YEAR","DAY_IN_MONTH", "DAY_IN_WEEK","DAY_IN_YEAR","DAY_ONLY",
			"FISCAL_MONTH","FISCAL_QUARTER","FISCAL_YEAR","HOUR_IN_DAY","WEEK_IN_MONTH","WEEK_IN_YEAR","SUM","AVG","MIN","MINDATE","MAX","COUNT",
			"COUNT_DISTINCT", "TOLABEL"};

		/// <summary>
		/// A const set of variables to map the server side functions to Salesforce functions when using a group by.
		/// </summary>
		public static string[] b = new string[] {
			"CALENDAR_MONTH","CALENDAR_QUARTER","CALENDAR_YEAR","DAY_IN_MONTH", "DAY_IN_WEEK","DAY_IN_YEAR","DAY_ONLY",
			"FISCAL_MONTH","FISCAL_QUARTER","FISCAL_YEAR","HOUR_IN_DAY","WEEK_IN_MONTH","WEEK_IN_YEAR"
		};

		/// <summary>
		/// An override to wrap the original data access methods by the options status.
		/// </summary>
		/// <param name="options">The DataAccessOption</param>
		/// <returns>And IDataAccess class.</returns>
		public static IDataAccess k( DataAccessOptions options ) {

			IDataAccess g1 = new bJ(null);
			IDataAccess g2 = new bc(g1);
			IDataAccess g3;
			IDataAccess g5;
			IDataAccess g4;

			// Wrappers are layered from inside out; EnhancedQuery adds one more layer, cmH,
			// between bc and tr, and Sf is always the outermost.
			if(options == DataAccessOptions.EnhancedQuery)
			{
				g3 = new cmH( g2 );
				g5 = new tr( g3 );
			} else {
				g5 = new tr( g2 );
			}

			g4 = new Sf( g5 );

			return g4;
		}

		/// <summary>
		/// Options and procedure types are registered once when the class is first used; the
		/// evaluator and the procedure map are shared by all connections.
		/// </summary>
		static Jce() {
			bsz.Config(DbOptions.IsJoinSupport, true);
			bsz.Config(DbOptions.IsBulkModeSupport, true);
			bsz.Config(DbOptions.ColumnMetadata, "SOQL", "ExternalIdColumn", "Type", "SFRealtionshipType");
			bsz.Config(DbOptions.UseOAuth, "*");
			bsz.Config(DbOptions.XAuthProperties, "User,Password");
			bsz.Config(DbOptions.PreferredDateTimeFormats, "yyyy-MM-dd'T'HH:mm:ss.fffZ", "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
			bsz.Config(DbOptions.PreferredDateFormats, "yyyy-MM-dd'T'HH:mm:ss.fffzzz");
			bsz.Config(DbOptions.SupportsDateLiterals, true);
			bsz.Config(DbOptions.DataTypeMap, "DisplayName=label");
			bsz.Config(DbOptions.ReplicationDateTimeColumnOOB, "SystemModstamp", "LastModifiedDate", "CreatedDate", "LoginTime");
			// Salesforce supports "getDeleted instead of deleted values"
			bsz.Config(DbOptions.ReplicationSupportDeleted, true);
			bsz.Config(DbOptions.ReplicationMinFunction, "MINDATE");

			// This will cause the driver to expand asterisk columns (select * from..) at parsing and include all columns in the query statement.
			bsz.Config(DbOptions.ExpandAsteriskColumn, true);
			bsz.Config(DbOptions.ServerSideFunctions, a);
			bsz.Config(DbOptions.ADOOpsTableAliasAsPrefix, true);
			
			// Normalizations are ways to manipulate where clauses and joins for query push-down.  They are quite useful for modifying queries to support push-down without altering the original query.
			bsz.Config(DbOptions.NormalizationOptions, NormalizationOption.AddToDefaultNormalizations("RightJoin,-CriteriaWithSubQuery,Count_Distinct"));

			bsz.Config(DbOptions.SupportsAccessMultipleIdSelect, true);
			bsz.Config(DbOptions.SupportDDL, true);
			bsz.Config(DbOptions.IteratorMode, true);
			bsz.Config(DbOptions.SQLCapabilityCriteria, tu.K);

			bsz.Config(DbOptions.QueryEvaluation, new JcG());

			// Procedure names are stored in upper case; callers look them up by these exact keys.
			U.P( "MELMETRO.SALESFORCEADOOPS.CREATETABLE", typeof( Jol ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.ALTERTABLE", typeof( Job ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.DROPTABLE", typeof( Jcc ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.EXECUTEOPERATION", typeof( Jcm ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.CREATESCHEMA", typeof( Jof ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.LISTCOLUMNS", typeof( JcH ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.TESTCONNECTION", typeof( Jcb ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.SELECT", typeof( Jci ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.ADD", typeof( JoY ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.UPDATE", typeof( Jcu ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.GETDELETED", typeof( Jcp ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.DELETE", typeof( JoN ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.LISTTABLES", typeof( Jcv ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.UPLOADATTACHMENT", typeof( Jck ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.UPLOADDOCUMENT", typeof( Jca ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.DOWNLOADATTACHMENT", typeof( JoZ ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.DOWNLOADDOCUMENT", typeof( Jco ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.QUERYBATCH", typeof( JcQ ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.CREATEREPORTSCHEMA", typeof( Jod ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.CLOSECONNECTION", typeof( Joa ) );
			U.P( "MELMETRO.SALESFORCEADOOPS.LISTINDEXES", typeof( Jcx ) );
		}
    }
}
