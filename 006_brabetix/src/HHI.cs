using System;

namespace brabetix
{
	/// <summary>*************************************************************************</summary>
	/// <remarks>
	/// PURPOSE:     Core functionality for executing the verb.
	/// 
	/// 17.0.0.40 Version
	/// </remarks>
	/// <seealso cref="HHU">HHU.cs</seealso>
	internal class HHI : HHU, CJ, HHC
	{
		protected internal override HLL FD()
		{
			HLL sendCallback = HLL.i(((HHO)this).s, base.b());
			return sendCallback;
		}
	}
}
