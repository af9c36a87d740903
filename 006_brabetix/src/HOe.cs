/*
 * HOe.b copies connection properties into a CIx settings object one key at a time. Each goes
 * through settings.Wl, and only when RO.wX does not hold for the property value. Several keys are
 * renamed on the way, authscheme is normalised, and callerid prefers a value from the CvN context
 * over the connection's own. UJ.b is called part way through with the same settings and
 * connection.
 */
using brabetix;
using EvdeFen.Sql;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal class HOe
    {
		public static void b(CvN context, IDataConnection connection, CIx settings)
		{
			// For this key and each one below, when RO.wX holds for the connection value, Wl is
			// not called for that key.
			bool isEmpty = RO.wX(connection.GetConnectionProperty("user"));
			if (!isEmpty) {
				settings.Wl("user", connection.GetConnectionProperty("user"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("password"));
			if (!isEmpty) {
				settings.Wl("password", connection.GetConnectionProperty("password"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("url"));
			if (!isEmpty) {
				settings.Wl("url", connection.GetConnectionProperty("url"));
			}
			// The scheme is upper-cased before it is stored. KERBEROSDELEGATION in any casing is
			// stored as PROPRIETARY, and any other value is stored upper-cased as it is.
			isEmpty = RO.wX(connection.GetConnectionProperty("AuthScheme"));
			if (!isEmpty) {
				string authScheme = connection.GetConnectionProperty("authscheme").ToUpper();
				isEmpty = !authScheme.Equals("KERBEROSDELEGATION");
				if (!isEmpty) {
					authScheme = "PROPRIETARY";
				}
				settings.Wl("authscheme", authScheme);
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("organizationname"));
			if (!isEmpty) {
				settings.Wl("organizationname", connection.GetConnectionProperty("organizationname"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("urnaddress"));
			if (!isEmpty) {
				settings.Wl("urnaddress", connection.GetConnectionProperty("urnaddress"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("RecordToFile"));
			if (!isEmpty) {
				settings.Wl("recordtofile", connection.GetConnectionProperty("RecordToFile"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("CaseSensitiveTableNames"));
			if (!isEmpty) {
				settings.Wl("CaseSensitiveTableNames", connection.GetConnectionProperty("CaseSensitiveTableNames"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("devicename"));
			if (!isEmpty) {
				settings.Wl("devicename", connection.GetConnectionProperty("devicename"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("devicepassword"));
			if (!isEmpty) {
				settings.Wl("devicepassword", connection.GetConnectionProperty("devicepassword"));
			}
			// The context's callerId takes precedence. configuredCallerId is used only when RO.wX
			// holds for callerId, and nothing is written when it holds for both.
			string configuredCallerId = connection.GetConnectionProperty("callerid");
			string callerId = context.CC("callerId");
			isEmpty = RO.wX(callerId);
			if (!isEmpty) {
				settings.Wl("callerid", callerId);
			}
			else {
				isEmpty = RO.wX(configuredCallerId);
				if (!isEmpty) {
					settings.Wl("callerid", configuredCallerId);
				}
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("GetLookUpFields"));
			if (!isEmpty) {
				settings.Wl("getlookupfields", connection.GetConnectionProperty("getlookupfields"));
			}
			// The connection's defaultprecision is stored under the key pricingdecimalprecision.
			isEmpty = RO.wX(connection.GetConnectionProperty("defaultprecision"));
			if (!isEmpty) {
				settings.Wl("pricingdecimalprecision", connection.GetConnectionProperty("defaultprecision"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("devicecredentiallocation"));
			if (!isEmpty) {
				settings.Wl("devicecredentiallocation", connection.GetConnectionProperty("devicecredentiallocation"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("devicecredentialpassword"));
			if (!isEmpty) {
				settings.Wl("devicecredentialpassword", connection.GetConnectionProperty("devicecredentialpassword"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("pagesize"));
			if (!isEmpty) {
				settings.Wl("pagesize", connection.GetConnectionProperty("pagesize"));
			}
			// A Charset of default in any casing is treated like a missing value, and nothing is
			// written for charset.
			isEmpty = RO.wX(connection.GetConnectionProperty("Charset")) || connection.GetConnectionProperty("Charset").ToLower().Equals("default");
			if (!isEmpty) {
				settings.Wl("charset", connection.GetConnectionProperty("charset"));
			}
			// CRM4.0Services is stored under the key usev4services.
			isEmpty = RO.wX(connection.GetConnectionProperty("CRM4.0Services"));
			if (!isEmpty) {
				settings.Wl("usev4services", connection.GetConnectionProperty("CRM4.0Services"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("allowupdatewithoutprimarykey"));
			if (!isEmpty) {
				settings.Wl("allowupdatewithoutprimarykey", connection.GetConnectionProperty("allowupdatewithoutprimarykey"));
			}
			isEmpty = RO.wX(connection.GetConnectionProperty("expiredoffsettime"));
			if (!isEmpty) {
				settings.Wl("expiredoffsettime", connection.GetConnectionProperty("expiredoffsettime"));
			}
			// UJ.b receives the settings after all the keys above are written, and before
			// connectionobject, connectionid and __httptestfile are added.
			UJ.b(settings, connection);
			string connectionObject = connection.GetConnectionProperty("connectionobject");
			isEmpty = RO.wX(connectionObject);
			if (!isEmpty) {
				settings.Wl("connectionobject", connectionObject);
			}
			// The _userconnection property is stored under the key connectionid.
			isEmpty = RO.wX(connection.GetConnectionProperty("_userconnection"));
			if (!isEmpty) {
				settings.Wl("connectionid", connection.GetConnectionProperty("_userconnection"));
			}
			// httptestfile is stored under __httptestfile, with two leading underscores.
			isEmpty = RO.wX(connection.GetConnectionProperty("httptestfile"));
			if (!isEmpty) {
				settings.Wl("__httptestfile", connection.GetConnectionProperty("httptestfile"));
			}
		}
    }
}
