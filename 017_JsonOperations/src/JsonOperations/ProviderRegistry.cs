/*
 * Holds the static registries used to dispatch operations: CommandTypes maps upper-case operation
 * names to command classes, DbOptions carries connection options, and CreateDataAccess builds a
 * layered IDataAccess chain. The static constructor fills CommandTypes and DbOptions before any
 * static member is first used. CloseHandleCommand releases a JSON reader handle without going
 * through CommandBase.
 */
using System;
using EvdeFen.Sql;
using System.Security.Cryptography.X509Certificates;

namespace JsonOperations
{
	using System.Xml.XPath;
	
	
	internal class ProviderRegistry {
		public static ResultMap<string, System.Type> CommandTypes = new ResultMap<string, System.Type>();
		/// <summary>
		/// Left null here; nothing in this file assigns it.
		/// </summary>
		public static ResultMap<string, System.Type> ReservedTypes = null;
		public static DbOptionBuilder DbOptions = new EvdeFen.Sql.DbOptionBuilder();
		/// <summary>
		/// Each layer wraps the previous one, starting from QN with a null argument; LW is
		/// outermost in both cases, and EnhancedQuery adds Sto between WH and LW, while any other
		/// option gets the shorter chain.
		/// </summary>
		public static IDataAccess CreateDataAccess (DataAccessOptions options) {
			if (options == DataAccessOptions.EnhancedQuery) {
				IDataAccess driver = new QN(null);
				IDataAccess enhancement = new Qm(driver);
				IDataAccess aggregation = new WH(enhancement);
				IDataAccess crossApply = new Sto(aggregation);
				IDataAccess logging = new LW(crossApply);
				return logging;
			} else {
				IDataAccess driver = new QN(null);
				IDataAccess enhancement = new Qm(driver);
				IDataAccess aggregation = new WH(enhancement);
				IDataAccess logging = new LW(aggregation);

				return logging;

			}
		}
		/// <summary>
		/// Options are configured before the command types are registered, and each operation name
		/// is added once.
		/// </summary>
		static ProviderRegistry() {
			
			DbOptions.Config(EvdeFen.Sql.DbOptions.UseOAuth, "*");
			DbOptions.Config(EvdeFen.Sql.DbOptions.XAuthProperties, "Token");
			DbOptions.Config(EvdeFen.Sql.DbOptions.NormalizationOptions, NormalizationOption.DEFAULT_NORMALIZATIONS);

			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.TESTCONNECTION", typeof(TestConnectionCommand));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.DISCONNECT", typeof(DisconnectCommand));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.SYSTABLES", typeof(SysTablesCommand));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.SYSTABLECOLUMNS", typeof(SystemTableColumnsCommand));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.GET", typeof(GetCommand));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.CREATESCHEMA", typeof(CreateSchemaCommand));
			CommandTypes.t("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(OAuthGetAccessTokenOperation));
			CommandTypes.t("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(AuthorizationUrlCommand));
			// The handle-based reader and the close commands.
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.OPEN", typeof(JsonOpenOperation));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.LOOP", typeof(JsonLoopOperation));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.MAP", typeof(JsonMapOperation));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.CLOSEHANDLE", typeof(CloseHandleCommand));
			CommandTypes.t("MELMETRO.JSONPROVIDEROPS.CLOSECONNECTIONS", typeof(CloseConnectionsCommand));
		}
	}
	
	
	
	
	internal class CloseHandleCommand : ICommand
	{		
		#region Operation Implementations
		
		public string Describe()
		{
			string retval = "<rsb:info desc='Stop reading or writing an JSON document. '> <input name='handle' desc='The handle of the specified JSON reader.' required='true' /></rsb:info>";
			return retval;
		}
		
		public void Execute(ICommandContext objInfo)
		{
			// The handle comes from objInfo.PO("handle"); unlike the CommandBase commands, no o
			// call precedes it.
			JsonHandles.ReleaseHandle(objInfo.PO("handle"));
		}
		#endregion	
	}

}
