using cco170g;
using EvdeFen.Internal.Services;

namespace EvdeFen.SugarCRM
{
	// LISTTABLES runs the metadata call: a row per module with TableName and Fields.
	internal class SugarcrmListTablesHandler : IOperationHandler
	{
		public lj CreateOperation(WSOperationData opData)
		{
			// Reads no value of the operation data; every call gets a new instance.
			return new GjV();
		}
	}
}
