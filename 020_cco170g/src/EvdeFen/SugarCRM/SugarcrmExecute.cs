using System;
using cco170g;
using EvdeFen.Internal.Services;

namespace EvdeFen.SugarCRM
{
	// Runs one REST call on a module. Its values are the call's inputs: module, id, filter,
	// order_by, offset, max_num, fields, postdata, singleValuedResponse, dateFields; "method"
	// picks the call: GET (with a filter POST {module}/filter), POST creates, PUT updates, DELETE deletes.
	internal class SugarcrmExecute : CoreOperationProcessorWithHandler, SugarcrmInterface, IOperationHandler
	{
		public void handle(WSOperationData opData)
		{
			// Set up first, so the operation name below goes into the fresh service info.
			_setUpService(opData);

			CoreUtils.AddOperationString(opData.getOperationValue(), _serviceInfo, false);

			// Runs CreateOperation below with these settings and the operation's values.
			opData.HandledOperation(this, _serviceInfo);
		}

		public string execute()
		{
			return "";
		}

		public lj CreateOperation(WSOperationData opData)
		{
			string method = opData.getOperationValue("method");
			// An empty or blank method means GET. Any case is accepted, so "put" is PUT.
			switch (CoreUtils.IsNullOrWhiteSpace(method) ? "GET" : method.ToUpper())
			{
				case "GET":
					return new Gjk();
				case "POST":
					return new Gjp();
				case "PUT":
					return new Gjf();
				case "DELETE":
					return new Gjr();
				default:
					// The message shows the method as given, before upper-casing.
					throw new SugarcrmException("SugarCRMError", "Invalid method: [" + method + "].");
			}
		}
	}

	// The REST calls hold no open connection, so closing has nothing to release.
	internal class SugarcrmCloseConnection : CoreOperationProcessorWithHandler, SugarcrmInterface
	{
		public void handle(WSOperationData opData)
		{
			_setUpService(opData);
		}

		public string execute()
		{
			return "";
		}
	}

	// The schema of a table is its column list, as LISTCOLUMNS gives it.
	internal class CoreOpCreateSchema : SugarcrmListColumns
	{
	}
}
