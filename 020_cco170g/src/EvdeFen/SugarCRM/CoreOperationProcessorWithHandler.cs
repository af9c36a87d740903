using System;
using System.Collections.Generic;

namespace EvdeFen.SugarCRM
{
	// Base of the registry's operations: sets up the service info from the operation's connection.
	internal class CoreOperationProcessorWithHandler
	{
		protected WSServiceInfo _serviceInfo = new WSServiceInfo();

		protected void _setUpService(WSOperationData opData)
		{
			// Made anew on each call, so settings of an earlier operation never remain.
			_serviceInfo = new WSServiceInfo();
			Connection conn = opData.getInteractionValue("connection") as Connection;
			if (conn == null)
			{
				throw new SugarcrmException("SugarCRMError", "The operation has no connection.");
			}
			foreach (KeyValuePair<string, string> property in conn.GetConnectionProperties())
			{
				// The property "Client Id" becomes the setting "clientid".
				_serviceInfo.putExtraInfo(property.Key.Replace(" ", "").ToLower(), property.Value);
			}
		}
	}
}
