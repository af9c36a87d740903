/*
 * HOK is an HOs whose slots each return a new object of a fixed type, mostly different from HOB
 * and HOQ, though VH shares HJz with HOB. oS requires three settings values, _securitydata,
 * _assertionid and _proofToken, before the base expiry test runs. VG resolves the organization
 * name from g and E with e, then hands it to P. Vl yields HOx value 1 and FT yields true.
 */
using brabetix;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal sealed class HOK : HOs
    {
        public HOK(string organizationName, string url) : base(organizationName, url)
		{
		}
		public override bool oS(CIx settings, string offsetMinutes)
		{
			bool isValid = true;
			string securityData = settings.Cn("_securitydata");
			string assertionId = settings.Cn("_assertionid");
			string proofToken = settings.Cn("_proofToken");
			// flag stays true only when RO.wX holds for none of the three values. Any one of them
			// alone makes the settings invalid.
			bool flag = !RO.wX(securityData) && !RO.wX(assertionId) && !RO.wX(proofToken);
			if (!flag) {
				isValid = false;
			}
			// isValid is tested first, so when a key check fails the && short-circuits and base.oS
			// is not called at all.
			return isValid && base.oS(settings, offsetMinutes);
		}
		public override CJ mY()
		{
			CJ result = new HRy();
			return result;
		}
		public override CJ mn()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Metadata.ListTables();
			return result;
		}
		public override CJ mB()
		{
			CJ result = new HRP();
			return result;
		}
		public override CJ mG()
		{
			CJ result = new HJB();
			return result;
		}
		/// <summary>
		/// mG and ml return separate HJB instances on each call.
		/// </summary>
		public override CJ ml()
		{
			CJ result = new HJB();
			return result;
		}
		public override CJ mz()
		{
			CJ result = new HHJ();
			return result;
		}
		public override CJ VT()
		{
			CJ result = new HRB();
			return result;
		}
		public override CJ VU()
		{
			CJ result = new HHI();
			return result;
		}
		public override CJ VD()
		{
			CJ result = new HHL();
			return result;
		}
		public override CJ Vj()
		{
			CJ result = new HJL();
			return result;
		}
		public override CJ VW()
		{
			CJ result = new HFG();
			return result;
		}
		public override CJ Vo()
		{
			CJ result = new HFv();
			return result;
		}
		public override CJ VS()
		{
			CJ result = new HLw();
			return result;
		}
		public override CJ VX()
		{
			CJ result = new HRt();
			return result;
		}
		public override CJ VC()
		{
			CJ result = new HLx();
			return result;
		}
		public override CJ Vm()
		{
			CJ result = new HFR();
			return result;
		}
		public override CJ VV()
		{
			CJ result = new HRa();
			return result;
		}
		public override CJ VF()
		{
			CJ result = new HLy();
			return result;
		}
		public override CJ VI()
		{
			CJ result = new HHe();
			return result;
		}
		public override CJ Vp()
		{
			CJ result = new HJI();
			return result;
		}
		public override CJ Vq()
		{
			CJ result = new HJy();
			return result;
		}
		public override CJ Vz()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Core.FormAuthProvider();
			return result;
		}
		public override CJ VH()
		{
			CJ result = new HJz();
			return result;
		}
		public override CJ Vk()
		{
			CJ result = new HHa();
			return result;
		}
		public override CJ Va()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Sales.SetOptionSetValue();
			return result;
		}
		public override CJ VE()
		{
			CJ result = new HLK();
			return result;
		}
		public override CJ VR()
		{
			CJ result = new HJJ();
			return result;
		}
		public override CJ VY()
		{
			CJ result = new HFC();
			return result;
		}
		public override CJ Vn()
		{
			CJ result = new HHB();
			return result;
		}
		public override CJ VB()
		{
			CJ result = new HJm();
			return result;
		}
		/// <summary>
		/// This is HOx value 1, the same as HOQ and different from HOB's 2.
		/// </summary>
		public override HOx Vl()
		{
			HOx result = (HOx)1;
			return result;
		}
		/// <summary>
		/// Among HOB, HOK and HOQ, only HOK returns true for FT.
		/// </summary>
		public override bool FT()
		{
			bool result = true;
			return result;
		}
		public override string VG()
		{
			string result = HOs.P(HOs.e(g, E), g);
			return result;
		}
    }
}
