using EvdeFen.Internal.Services;

namespace EvdeFen.SugarCRM
{
	// Gives the REST operation that WSOperationData.HandledOperation runs for an operation.
	internal interface IOperationHandler
	{
		/// <summary>
		/// Called once per HandledOperation, with that same operation data.
		/// </summary>
		lj CreateOperation(WSOperationData opData);
	}
}
