namespace EvdeFen.SugarCRM
{
	// An operation of the registry: handle runs it on the operation data, execute describes it.
	internal interface SugarcrmInterface
	{
		/// <summary>
		/// Handlers are created by type for each call; then handle runs once.
		/// </summary>
		void handle(WSOperationData opData);

		string execute();
	}
}
