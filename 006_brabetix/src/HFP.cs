using System.Data.SqlTypes;
using EvdeFen.DynamicsCRM;
using MelmeTro;
using CSOAP;
using CSoap;
using DynamicsCRMWebServices;
using CSJSON;
using System.Web;
namespace brabetix
{
	/// <remarks>
	/// The HFP class provides the implementation for the RemoveMemberList
	/// stored procedure.
    /// <p>
    /// Remove memberlist in list
    /// </p>
	/// </remarks>
	internal class HFP : HFI , CJ , HHC
	{

		/// <summary>
		/// Creates an instance of the helper class.
		/// </summary>
		/// <returns>
		/// A helper class.
		/// <seealso cref="HLL"/>
		/// </returns>
		protected internal override HLL CreateClient()
		{
			// Only the HLL factory method differs from the base class, the same as in HFG.
			HLL _maxes = HLL.i(s, HFD.d((HHC) this));
			return _maxes;
		}
	}
}
