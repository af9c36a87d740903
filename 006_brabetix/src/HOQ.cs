/*
 * HOQ is an HOs whose slots each return a new object of a fixed type. Its oS works like HOB's,
 * checking only _securitydata besides the base expiry test. Unlike HOB and HOK, its Vz returns
 * null. Vl yields HOx value 1, FT yields false, and VG resolves the organization name with e
 * before calling P.
 */
using brabetix;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal sealed class HOQ : HOs
    {
        public HOQ(string organizationName, string url) : base(organizationName, url)
		{
		}
		public override bool oS(CIx settings, string offsetMinutes)
		{
			bool isValid = true;
			string securityData = settings.Cn("_securitydata");
			bool flag = !RO.wX(securityData);
			if (!flag) {
				isValid = false;
			}
			// base.oS is evaluated before isValid is consulted, so the expiry test runs even when
			// the _securitydata check fails.
			return base.oS(settings, offsetMinutes) && isValid;
		}
		public override CJ mY()
		{
			CJ result = new HRe();
			return result;
		}
		/// <summary>
		/// mn returns a type from System.Data.CData.DynamicsCRM.Metadata, as HOB and HOK do with
		/// different types.
		/// </summary>
		public override CJ mn()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Metadata.ListEntities();
			return result;
		}
		public override CJ mB()
		{
			CJ result = new HRG();
			return result;
		}
		public override CJ mG()
		{
			CJ result = new HJK();
			return result;
		}
		/// <summary>
		/// mG and ml return separate HJK instances per call.
		/// </summary>
		public override CJ ml()
		{
			CJ result = new HJK();
			return result;
		}
		public override CJ mz()
		{
			CJ result = new HHH();
			return result;
		}
		public override CJ VT()
		{
			CJ result = new HRK();
			return result;
		}
		public override CJ VU()
		{
			CJ result = new HHU();
			return result;
		}
		public override CJ VD()
		{
			CJ result = new HHF();
			return result;
		}
		public override CJ Vj()
		{
			CJ result = new HJF();
			return result;
		}
		public override CJ VW()
		{
			CJ result = new HFI();
			return result;
		}
		public override CJ Vo()
		{
			CJ result = new HFL();
			return result;
		}
		public override CJ VS()
		{
			CJ result = new HLN();
			return result;
		}
		public override CJ VX()
		{
			CJ result = new HRx();
			return result;
		}
		public override CJ VC()
		{
			CJ result = new HLm();
			return result;
		}
		public override CJ Vm()
		{
			CJ result = new HFJ();
			return result;
		}
		public override CJ VV()
		{
			CJ result = new HRw();
			return result;
		}
		public override CJ VF()
		{
			CJ result = new HLe();
			return result;
		}
		public override CJ VI()
		{
			CJ result = new HHD();
			return result;
		}
		public override CJ Vp()
		{
			CJ result = new HJU();
			return result;
		}
		public override CJ Vq()
		{
			CJ result = new HJe();
			return result;
		}
		public override CJ VH()
		{
			CJ result = new HJt();
			return result;
		}
		public override CJ Vk()
		{
			CJ result = new HHw();
			return result;
		}
		/// <summary>
		/// Va returns SetGlobalValueSetValue, where HOB uses SetPicklistValue and HOK uses
		/// SetOptionSetValue.
		/// </summary>
		public override CJ Va()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Sales.SetGlobalValueSetValue();
			return result;
		}
		public override CJ VE()
		{
			CJ result = new HLQ();
			return result;
		}
		public override CJ VR()
		{
			CJ result = new HJH();
			return result;
		}
		public override CJ VY()
		{
			CJ result = new HFO();
			return result;
		}
		public override CJ Vn()
		{
			CJ result = new HHK();
			return result;
		}
		public override CJ VB()
		{
			CJ result = new HJa();
			return result;
		}
		public override HOx Vl()
		{
			HOx result = (HOx)1;
			return result;
		}
		/// <summary>
		/// Callers that use the Vz result must handle null for this subclass.
		/// </summary>
		public override CJ Vz()
		{
			return null;
		}
		public override bool FT()
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// e(g, E) throws when E and the segment e takes from g disagree, so VG can fail before P
		/// is reached.
		/// </summary>
		public override string VG()
		{
			string result = HOs.P(HOs.e(g, E), g);
			return result;
		}
    }
}
