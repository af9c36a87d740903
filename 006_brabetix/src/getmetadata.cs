using System;
using System.Xml.Serialization;
using System.Data.CData.DynamicsCRM;
namespace brabetix
{
	///<summary> 
	/// Information about the GetOptionSetMetadata stored procedures.
	/// </summary>
	internal class HJa : HHO, CJ, HHC
	{
		#region Declarations
		private static string xmlRequest = 
			"\n  <soap:Body>\n"+ 
			"      <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n"+
			"         <request i:type=\"a:RetrieveAllOptionSetsRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n"+ 
			"            <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n"+ 
			"               <a:KeyValuePairOfstringanyType>\n" +
			"                 <b:key>RetrieveAsIfPublished</b:key>\n" +
			"                 <b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">true</b:value>\n" +
			"               </a:KeyValuePairOfstringanyType>\n"+
			"            </a:Parameters>\n"+
			"            <a:RequestId i:nil=\"true\" />\n"+
			"            <a:RequestName>RetrieveAllOptionSets</a:RequestName>\n"+
			"         </request>\n"+ 
			"      </Execute>\n"+
			"   </soap:Body>\n"+
		"</soap:Envelope>";
		#endregion

		#region Schema
		///<summary>
		///Returns information about this stored procedure and its parameters.
		///</summary>
		///<returns>
		///Protocol information.
		///</returns>
		public string T() {
			CDB b = new CDB();
			b.mI("<rsb:info                     desc='Executes a stored procedure.'>");
			b.mI(HJC.m);
			b.mI(HJC.c);
			b.mI(HJC.i);
			b.mI("<output name=datasourcedatatype          desc='The type for Option Set.' />");
			b.mI("<output name=isreadonly          desc='The Option Set can whether add.' />");
			b.mI("<output name=systemdatatype          desc='The results data type.' />");
			b.mI("</rsb:info>");
			string s = b.ToString();
			return s;
		}
		#endregion

		#region Goals
		///<summary>
		///Validates the input, makes the request and processes the response.
		///</summary>
		///<param name="inpt">
		///An input parameter accessor used to get input parameter values or metadata.
		///</param>
		///<exception cref="JI">
		///The request did not succeed.
		///</exception> 
		public void a (CvN inpt) {
			i(inpt);
			HFD hfd = b();
			HLL hll = VH(hfd);

			string c = inpt.CC(HJO.A) + "/XRMServices/2011/Organization.svc";
			string d = b(inpt);
			hll.oV(c, d);
		}
		protected internal string b(CvN inpt) {
			string u = xmlRequest;
			return u;
		}
		///<summary>
		///Processes a discrete item in a server response.The go logic will call this method for each item it finds.
		///</summary>
		///<param name="o">
		///An object of any kind.
		///</param>
		///<exception cref="JI">
		///An empty result with status code 500 was returned from the server.
		///</exception> 
		public void VV(Object o) {
			HRJ qr = (HRJ)o;
			D.WU("crmdisplayname", qr.Q);
			D.WU(HJO.Om, qr.a);
			D.WU(HJO.Og, qr.bow.ToString());
			D.WU("datasourcecolumnname",qr.B);
			D.WU("datasourcedatatype", qr.S);
			D.WU("columnname", qr.B);
			D.WU("systemdatatype", ResolveDataType(qr.S));
			D.WU("isreadonly", "false");
			D.CX();
		}
		protected internal virtual HLL VH(HFD requestInfo) {
			HLL client = HLL.g(s, requestInfo);
			return client;
		}
		protected internal virtual HFD b() {
			HFD FKv = HFD.FF(this);
			return FKv;
		}
		private string ResolveDataType(string z) {
			string s = z.ToLower();
			
			string x;
			if (s.Equals("uniqueidentifier")) {
				x = "string";
			} else if (s.Equals("picklist")) {
				x = "string";
			} else if (s.Equals("primarykey")) {
				x = "string";
			} else if (s.Equals("bigint")) {
				x = "long";
			} else if (s.Equals("money")) {
				x = "decimal";
			} else if (s.Equals("memo")) {
				x = "string";
			} else if (s.Equals("virtual")) {
				x = "string";
			} else if (s.Equals("decimal")) {
				x = "decimal";
			} else if (s.Equals("float")) {
				x = "double";
			} else if (s.Equals("boolean")) {
				x = "bool";
			} else if (s.Equals("string")) {
				x = "string";
			} else if (s.Equals("lookup")) {
				x = "string";
			} else if (s.Equals("entityname")) {
				x = "string";
			} else if (s.Equals("state")) {
				x = "string";
			} else if (s.Equals("datetime")) {
				x = "datetime";
			} else if (s.Equals("integer")) {
				x = "int";
			} else if (s.Equals("owner")) {
				x = "string";
			} else if (s.Equals("status")) {
				x = "string";
			} else if (s.Equals("managedproperty")) {
				x = "string";
			} else if (s.Equals("customer")) {
				x = "string";
			} else if (s.Equals("partylist")) {
				x = "string";
			} else if (s.Equals("double")) {
				x = "double";
			} else {
				throw HRQ.A("ADOCoreException", "The type {0} could not be resolved.", z);
			}
			return x;
		}
		#endregion
	}
	
	
	///<summary>
	/// Information about the GetOptionSetMetadata stored procedures.
	/// </summary>
	internal class HJm : HJa
	{
		protected internal override HLL VH(HFD fkv) {
			HLL fkvr = HLL.i(s, fkv);
			return fkvr;
		}
	}


	///<summary>
	/// Information about the GetOptionSetMetadata stored procedures.
	/// </summary>
	internal class HJx : HJa
	{
		protected internal override HLL VH(HFD fkv) {
			HLL fkvr = HLL.i(s, fkv);
			return fkvr;
		}
	}
}
