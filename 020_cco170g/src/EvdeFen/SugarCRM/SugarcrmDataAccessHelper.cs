/*
 * Holds static configuration for the SugarCRM data layer and builds its data-access chain. The
 * static constructor runs once before first use: it sets database options and registers which
 * processor type handles each operation name, so callers look up OpHandlerProcessorMap by the
 * exact upper-case key. CreateDataAccess nests layers inside one another, with the parse-tree
 * implementation outermost, and EnhancedQuery adds one more layer between the cache and the parse
 * tree.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	internal class SugarcrmDataAccessHelper
	{
		public static HashMap<string, Type> OpHandlerProcessorMap = new HashMap<string, Type>();
		public static HashMap<string, Type> OpTypeMap = null;
		public static DbOptionBuilder OpsConfigBuilder = new DbOptionBuilder();
		
		static SugarcrmDataAccessHelper()
		{
			OpsConfigBuilder.Config(DbOptions.NormalizationOptions, NormalizationOption.DEFAULT_NORMALIZATIONS);
			OpsConfigBuilder.Config(DbOptions.PreferredDateFormats, "yyyy-MM-dd'T'HH:mm:sszzz;");
			OpsConfigBuilder.Config(DbOptions.ADOOpsTableAliasAsPrefix, false);
			// Date_Modified is the only column given for the initial entity data cache.
			OpsConfigBuilder.Config(DbOptions.InitialEntityDataCacheColumns, new string[] { "Date_Modified" });
		
					
			/* Core operations */
			OpHandlerProcessorMap.put("MELMETRO.SUGARCRMADOOPS.TESTCONNECTION", typeof(SugarcrmTestConnection));
			OpHandlerProcessorMap.put("MELMETRO.SUGARCRMADOOPS.EXECUTEOPERATION", typeof(SugarcrmExecute));
			
			OpHandlerProcessorMap.put("MELMETRO.SUGARCRMADOOPS.LISTCOLUMNS", typeof(SugarcrmListColumns));
			OpHandlerProcessorMap.put("MELMETRO.SUGARCRMADOOPS.LISTTABLES", typeof(SugarcrmListTables));
			
			OpHandlerProcessorMap.put("MELMETRO.SUGARCRMADOOPS.CLOSECONNECTION", typeof(SugarcrmCloseConnection));
			OpHandlerProcessorMap.put("COREOPS.CREATESCHEMA", typeof(CoreOpCreateSchema));
		}
		
		public static IDataAccess CreateDataAccess(DataAccessOptions options)
		{	
			// Any option other than EnhancedQuery gets the shorter chain, without the
			// SdoOpsFetchCdcAware layer.
			if ( options == DataAccessOptions.EnhancedQuery )
			{	
				IDataAccess adoOps = new AdoOps(null);
				IDataAccess cachedOps = new SqlCachedAdoOps(adoOps);
				IDataAccess cdcOps = new SdoOpsFetchCdcAware(cachedOps);
				IDataAccess pDataAccess = new SugarcrmParseTreeDataAccessImpl(cdcOps);
				return pDataAccess;
			}
			else		
			{
				IDataAccess adoOps = new AdoOps(null);
				IDataAccess cachedOps = new SqlCachedAdoOps(adoOps);
				IDataAccess pDataAccess = new SugarcrmParseTreeDataAccessImpl(cachedOps);
				return pDataAccess;
			}
		}		
	}
}
