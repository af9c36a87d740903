/*
 * Prepares HBase REST requests. One helper copies connection-string settings into a request's
 * input element, and two stored procedures drop a table by sending DELETE to its schema URL. The
 * helper reads the module's "connection" property, so that property must be set first. Values
 * already on the inputs win for the Kerberos token, user and password. The other settings are
 * overwritten whenever the connection has them.
 */
using System;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;

using EvdeFen.Core;
using EvdeFen.Sql;
using rho170n;

namespace EvdeFen.ApacheHBase.System {
	internal class ApacheHBaseRestDefaults {
		public static void SetRequestRestDefaults(ApacheHBaseModuleImpl module, IHqElement inputs) {
			// The cast fails unless the module's "connection" property holds an IDataConnection.
			IDataConnection connection = (IDataConnection)module.GetProperty("connection");
			string serverString = connection.GetConnectionProperty("Server");
            string portString = StringFunctions.IfNull(connection.GetConnectionProperty("Port"), "");

            if (!StringFunctions.IsNullOrEmpty(serverString))
            {
            	// Account for the user including http:// or https:// in the Server connection string property
            	if((serverString.StartsWith("http://") && portString.Equals("80"))
            		|| (serverString.StartsWith("https://") && portString.Equals("443")))
            	{
            		portString = "";
            	}

                inputs.SetProperty("Server", serverString);
            }

            // This check sits outside the Server block, so a port is still sent when Server is
            // empty.
            if(!StringFunctions.IsNullOrEmpty(portString))
            {
            	inputs.SetProperty("Port", portString);
            }

			if(!StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("AuthScheme")))
            {
                // Stored uppercased, so basic becomes BASIC.
                string authScheme = connection.GetConnectionProperty("authscheme").ToUpper();
                inputs.SetProperty("authscheme", authScheme);
            }

			if(StringFunctions.IsNullOrEmpty(inputs.GetPropertyString("kerberostoken"))
					&& !StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("KerberosToken")))
			{
				inputs.SetProperty("kerberostoken", connection.GetConnectionProperty("KerberosToken"));
			}

			// Applies only when the inputs carry no user yet; if a user is already present, the
			// scheme below is left alone.
			if(StringFunctions.IsNullOrEmpty(inputs.GetPropertyString("user"))
					&& !StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("User")))
            {
                inputs.SetProperty("user", connection.GetConnectionProperty("User"));

				// A user with no scheme, or with NONE, switches the scheme to BASIC. This also
				// overrides a NONE copied from the connection just above.
				if(StringFunctions.IsNullOrEmpty(inputs.GetPropertyString(ApacheHBaseConstants.AUTHSCHEME))
                    || inputs.GetPropertyString(ApacheHBaseConstants.AUTHSCHEME).ToUpper().Equals("NONE"))
                {
                    inputs.SetProperty("authscheme", "BASIC");
                }
            }

			if(StringFunctions.IsNullOrEmpty(inputs.GetPropertyString("password"))
					&& !StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("Password")))
            {
                inputs.SetProperty("password", connection.GetConnectionProperty("Password"));
            }

			if(!StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("PageSize")))
			{
				inputs.SetProperty("PageSize", connection.GetConnectionProperty("PageSize"));
			}
			
			if(!StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("TypeDetectionScheme")))
			{
				inputs.SetProperty("TypeDetectionScheme", connection.GetConnectionProperty("TypeDetectionScheme"));
			}


			if(!StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("RowScanDepth")))
			{
				inputs.SetProperty("RowScanDepth", connection.GetConnectionProperty("RowScanDepth"));
			}

			if(!StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("connectionobject")))
            {
            	inputs.SetProperty("connectionobject", connection.GetConnectionProperty("connectionobject"));
            }

			if(!StringFunctions.IsNullOrEmpty(connection.GetConnectionProperty("_userconnection")))
			{
				// The connection's _userconnection value is forwarded under the input name
				// connectionid.
				inputs.SetProperty("connectionid", connection.GetConnectionProperty("_userconnection"));
			}
			
			// Keep-alive is requested every time, whatever the connection settings are.
			inputs.SetProperty("UseHttpKeepAlive", "true");

			// Runs last, after every other input has been set.
			CommonFuncs.SetCustomHeaders(inputs, connection);
		}
	}

	/// <summary>
	/// Fosters custom deletion behavior for the ApacheHBase Delete stored procedure.
	/// </summary>
	internal class ApacheHBaseDelete : ApacheHBaseProcedure, IProcedure {
		/// <summary>
		/// Descriptive information for the "ApacheHBase.Delete" stored procedure
		/// </summary>
		/// <returns>String contianing RSB markup</returns>
		public string GetSchemaInfo() {
			// The markup declares one required input, TableName, and one output, Success.
			IlX sb = new IlX();

			sb.xc("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
			sb.xc("<input name='TableName'       desc='The name of the table to perform a deletion on.' required='TRUE' />");
            sb.xc("<output name='Success'        desc='Used to determine if the deletion was successful.' />");
			sb.xc("</rsb:info>");

			string returnVal = sb.ToString();
			return returnVal;
		}

		/// <summary>
		/// Deletes the resource referenced by TableName
		/// </summary>
		/// <param name="moduleInfo">Metadata regarding the I/O for the stored procedure</param>
		public void Execute(ApacheHBaseModuleImpl moduleInfo)
		{
			SetupModuleInfo(moduleInfo);
			// TableName is appended to the base URL as given and followed by /schema, so table t1
			// yields a DELETE on the base URL plus "t1/schema".
			string url = ApacheHBaseConstants.GetBaseUrl(this.moduleInfo) + this.moduleInfo.GetPropertyString("TableName");

			url += "/schema";
			ApacheHBaseRestRequest connection = new ApacheHBaseRestRequest(this.moduleInfo);
			connection.SetRequestUri(url);
			connection.SetRequestMethod("DELETE");

			try
			{
				connection.ExecuteRequest();
				// Success is set only if the request returns without throwing. Any failure,
				// including one from the output calls, is rethrown as CSException carrying just
				// the original message.
				this.output.SetOutput("Success", "true");
				this.output.UpdateAffectedRows();
			}
			catch (Exception e)
			{
				throw new CSException("ApacheHBaseDelete", "Delete failed: " + e.Message);
			}
		}
	}


	// Same as above...
	/// <summary>
	/// Fosters custom deletion behavior for the ApacheHBase Table Delete stored procedure.
	/// </summary>
	internal class ApacheHBase_Schema_Tables_Delete : ApacheHBaseProcedure, IProcedure {
		/// <summary>
		/// Descriptive information for the "ApacheHBase.Delete" stored procedure
		/// </summary>
		/// <returns>String contianing RSB markup</returns>
		public string GetSchemaInfo() {
			IlX sb = new IlX();

			sb.xc("<rsb:info                     desc='Lists tables available for the dataset in the specified project.'>");
			sb.xc("<input name='TableName'       desc='The name of the table to perform a deletion on.' required='TRUE' />");
            sb.xc("<output name='Success'        desc='Used to determine if the deletion was successful.' />");
			sb.xc("</rsb:info>");

			string returnVal = sb.ToString();
			return returnVal;
		}

		/// <summary>
		/// Deletes the resource referenced by TableName
		/// </summary>
		/// <param name="moduleInfo">Metadata regarding the I/O for the stored procedure</param>
		public void Execute(ApacheHBaseModuleImpl moduleInfo)
		{
			SetupModuleInfo(moduleInfo);
			// Builds the same DELETE on base URL plus TableName plus "/schema" as
			// ApacheHBaseDelete.
			string url = ApacheHBaseConstants.GetBaseUrl(this.moduleInfo) + this.moduleInfo.GetPropertyString("TableName");

			url += "/schema";
			ApacheHBaseRestRequest connection = new ApacheHBaseRestRequest(this.moduleInfo);
			connection.SetRequestUri(url);
			connection.SetRequestMethod("DELETE");

			try
			{
				connection.ExecuteRequest();
				this.output.SetOutput("Success", "true");
				this.output.UpdateAffectedRows();
			}
			catch (Exception e)
			{
				// Failures are reported under the source name ApacheHBaseDelete, the same name the
				// other class uses.
				throw new CSException("ApacheHBaseDelete", "Delete failed: " + e.Message);
			}
		}
	}
}
