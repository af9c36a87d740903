using System;

namespace brabetix
{
	/// <summary>*************************************************************************</summary>
	/// <remarks>
	/// PURPOSE:     Core functionality for executing the verb.
	/// 
	/// 17.0.0.40 Version
	/// </remarks>
	/// <seealso cref="HHH">HHH.cs</seealso>
	internal class HHR : HHH, CJ, HHC
	{
		protected internal override HLL VF(HFD call)
		{
			HLL sendCallback = HLL.i(this.s, call);
			return sendCallback;
		}
	}
}
