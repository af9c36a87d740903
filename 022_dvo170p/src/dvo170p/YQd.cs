/*
 * Holds static setup. The static constructor configures the option builder i and fills x with
 * operation names mapped to the handler types that serve them. q assembles a layered data-access
 * chain, and h stays null.
 */
using System;
using EvdeFen.Sql;
using dvo170p;

namespace dvo170p
{
	class YQd {

		public static PPf<string, System.Type> x = new PPf<string, System.Type>();
		public static PPf<string, System.Type> h = null;
		public static DbOptionBuilder i = new DbOptionBuilder();
		/// <summary>
		/// Builds jQ and wraps it in MZ, then gb, then PYZ only for EnhancedQuery, with CA
		/// outermost. Every other option value gives the chain without PYZ.
		/// </summary>
		public static IDataAccess q(DataAccessOptions options)
		{
			IDataAccess first;
			IDataAccess second;
			IDataAccess third;
			IDataAccess enhanced;
			IDataAccess outer;
			IDataAccess result;
			bool isEnhanced = options == DataAccessOptions.EnhancedQuery;
			if (!isEnhanced)
			{
				first = new jQ(null);
				second = new MZ(first);
				third = new gb(second);
				outer = new CA(third);
				result = outer;
			}
			else
			{
				first = new jQ(null);
				second = new MZ(first);
				third = new gb(second);
				enhanced = new PYZ(third);
				outer = new CA(enhanced);
				result = outer;
			}
			return result;
		}
		/// <summary>
		/// Runs once, before the first access to any static member of YQd. Each entry maps an
		/// operation name such as MELMETRO.XMLPROVIDEROPS.GET to the handler type for it.
		/// </summary>
		static YQd()
		{
			YQd.i.Config(DbOptions.UseOAuth, "*");
			YQd.i.Config(DbOptions.XAuthProperties, "Token");
			YQd.i.Config(DbOptions.NormalizationOptions, NormalizationOption.DEFAULT_NORMALIZATIONS);
			YQd.x.D("MELMETRO.XMLPROVIDEROPS.TESTCONNECTION", typeof(XmlTestConnectionHandler));
			YQd.x.D("MELMETRO.XMLPROVIDEROPS.DISCONNECT", typeof(XmlDisconnectHandler));
			YQd.x.D("MELMETRO.XMLPROVIDEROPS.SYSTABLES", typeof(XmlSysTablesHandler));
			YQd.x.D("MELMETRO.XMLPROVIDEROPS.SYSTABLECOLUMNS", typeof(XmlSysTableColumnsHandler));
			YQd.x.D("MELMETRO.XMLPROVIDEROPS.GET", typeof(XmlGetHandler));
			YQd.x.D("MELMETRO.XMLPROVIDEROPS.CREATESCHEMA", typeof(XmlCreateSchemaHandler));
			YQd.x.D("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(YPA));
			YQd.x.D("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(YPh));
		}
	}
}
