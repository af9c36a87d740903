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
	/// The HFU class provides the implementation for the RemoveItemCampaign
	/// stored procedure.
    /// <p>
    /// Remove campaignitem in list
    /// </p>
	/// </remarks>
	internal class HFU : HFL , CJ , HHC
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
			// This override keeps the same parser and changes only the HLL factory method used,
			// the same as in HFv.
			HLL _maiden = HLL.i(s, HFD.d((HHC) this));
			return _maiden;
		}
	}
}
