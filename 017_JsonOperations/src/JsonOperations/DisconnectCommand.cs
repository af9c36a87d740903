/*
 * Disconnect command: Execute calls o, then CommandBase.F with the parameter row; Describe returns
 * an empty string.
 */
namespace JsonOperations { 
	internal class DisconnectCommand : CommandBase, ICommand
	{
		#region Operation Implementations		
		#pragma warning disable 219

		public void Execute(ICommandContext objInfo)
		{

			o(objInfo);
			
			CommandBase.F(this.P);
			
		}
		
		public string Describe()
		{
			string retval = "";

			return retval;
		}
		#endregion	
	}

}
