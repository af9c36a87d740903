using System;

namespace brabetix
{
	/// <summary>*************************************************************************</summary>
	/// <remarks>
	/// PURPOSE:     Core functionality for executing the verb.
	/// 
	/// 17.0.0.40 Version
	/// </remarks>
	/// <seealso cref="HHF">HHF.cs</seealso>
	internal class HHL : HHF, CJ, HHC
	{
		/// <summary>
		/// Uses HLL.i instead of HLL.g. The HFD from L() stays the same.
		/// </summary>
		protected internal override HLL FU()
		{
			HLL sendCallback = HLL.i(this.s, this.L());
			return sendCallback;
		}
	}
}
