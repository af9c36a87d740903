/*
 * HOB is one concrete HOs. Each abstract slot returns a new object of a fixed type, so every call
 * gives a fresh instance. oS adds a check on the settings key _securitydata to the base expiry
 * test. VG builds its result from g alone, passing null as the organization name. Vl yields HOx
 * value 2 and FT yields false.
 */
using brabetix;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal sealed class HOB : HOs
    {
        public HOB(string organizationName, string url) : base(organizationName, url)
		{
		}
		/// <summary>
		/// Both checks run here. base.oS is evaluated first and then combined with isValid, so the
		/// base expiry test is never skipped. In HOK, by contrast, a failed key check
		/// short-circuits it.
		/// </summary>
		public override bool oS(CIx settings, string offsetMinutes)
		{
			bool isValid = true;
			string securityData = settings.Cn("_securitydata");
			// isValid turns false when RO.wX holds for the _securitydata value.
			bool flag = !RO.wX(securityData);
			if (!flag) {
				isValid = false;
			}
			return base.oS(settings, offsetMinutes) && isValid;
		}
		public override CJ mY()
		{
			CJ result = new HRs();
			return result;
		}
		public override CJ mn()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Metadata.GetEntityInfo();
			return result;
		}
       
		public override CJ mB()
		{
			CJ result = new HRD();
			return result;
		}
		/// <summary>
		/// mG and ml both return HJN, but each call constructs its own object.
		/// </summary>
		public override CJ mG()
		{
			CJ result = new HJN();
			return result;
		}
		public override CJ ml()
		{
			CJ result = new HJN();
			return result;
		}
		public override CJ mz()
		{
			CJ result = new HHR();
			return result;
		}
		public override CJ VT()
		{
			CJ result = new HRN();
			return result;
		}
		public override CJ VU()
		{
			CJ result = new HHG();
			return result;
		}
		public override CJ VD()
		{
			CJ result = new HHv();
			return result;
		}
		public override CJ Vj()
		{
			CJ result = new HJv();
			return result;
		}
		public override CJ VW()
		{
			CJ result = new HFP();
			return result;
		}
		public override CJ Vo()
		{
			CJ result = new HFU();
			return result;
		}
		public override CJ VS()
		{
			CJ result = new HLa();
			return result;
		}
		public override CJ VX()
		{
			CJ result = new HRz();
			return result;
		}
		public override CJ VC()
		{
			CJ result = new HLt();
			return result;
		}
		public override CJ Vm()
		{
			CJ result = new HFF();
			return result;
		}
		public override CJ VV()
		{
			CJ result = new HRm();
			return result;
		}
		public override CJ VF()
		{
			CJ result = new HLs();
			return result;
		}
		public override CJ VI()
		{
			CJ result = new HHy();
			return result;
		}
		public override CJ Vp()
		{
			CJ result = new HJG();
			return result;
		}
		public override CJ Vq()
		{
			CJ result = new HJs();
			return result;
		}
		/// <summary>
		/// Vz, like mn and Va, returns a type from the System.Data.CData.DynamicsCRM namespaces
		/// rather than from brabetix.
		/// </summary>
		public override CJ Vz()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Core.GetOnlineSTSUrl();
			return result;
		}
		public override CJ VH()
		{
			CJ result = new HJz();
			return result;
		}
		public override CJ Vk()
		{
			CJ result = new HHm();
			return result;
		}
		public override CJ Va()
		{
			CJ result = new System.Data.CData.DynamicsCRM.Sales.SetPicklistValue();
			return result;
		}
		public override CJ VE()
		{
			CJ result = new HLB();
			return result;
		}
		public override CJ VR()
		{
			CJ result = new HJR();
			return result;
		}
		public override CJ VY()
		{
			CJ result = new HFH();
			return result;
		}
		public override CJ Vn()
		{
			CJ result = new HHN();
			return result;
		}
		public override CJ VB()
		{
			CJ result = new HJx();
			return result;
		}
		/// <summary>
		/// HOx value 2 is specific to HOB; HOK and HOQ both return 1.
		/// </summary>
		public override HOx Vl()
		{
			HOx result = (HOx)2;
			return result;
		}
		public override bool FT()
		{
			bool result = false;
			return result;
		}
		/// <summary>
		/// P gets no organization name here, so the result depends only on g. HOK and HOQ first
		/// derive a name with e(g, E).
		/// </summary>
		public override string VG()
		{
			string result = HOs.P(null, g);
			return result;
		}
    }
}
