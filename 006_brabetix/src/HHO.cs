/*
 * Base class for the verb classes, holding the state and helpers they share. i stores the call
 * context in D and its settings in s, reads the logfile and verbosity inputs into m and B, and may
 * set the static HHs.F. Every subclass calls i first, because later steps read D and s. h checks
 * the shape of an id string, and y places a fragment into the template X. The static templates w,
 * U, X and o carry numbered slots for RO.so.
 */
using System;

namespace brabetix
{
	/// <summary>*************************************************************************</summary>
	/// <remarks>
	/// DESCRIPTION: A base grab bag of functionality -- utility methods, constants,
	/// and the basic skeleton for executing verbs.
	/// 
	/// NOTES:       Be careful with static method's declared in this class!
	/// 
	/// 17.0.0.40 Version
	/// </remarks>
	/// <seealso cref="HHH">HHH.cs</seealso>
	internal class HHO
	{
		/// <summary>
		/// D is assigned in i and is later used by the subclasses' VV methods to write outputs and
		/// call CX.
		/// </summary>
		protected internal CvN D;
		/// <summary>
		/// s is assigned from c.CS() in i. Subclasses read input values from it, and HHU reaches it
		/// as base.s because its method s hides this name.
		/// </summary>
		protected internal CIx s;

		protected internal void i(CvN c)
		{
			D = c;
			s = c.CS();
			// This runs only after s is assigned, because s is passed into it.
			RO.r(c.Cj(), s, false);
			// m is overwritten only when RO.wX returns false for the logfile value. Otherwise it
			// keeps its earlier value, so a reused instance can keep a logfile from a previous
			// call.
			if (!RO.wX(this.D.CC("logfile")))
			{
				this.m = this.D.CC("logfile");
			}
			// B is reassigned on every call, unlike m.
			this.B = RO.x(this.D.CC("verbosity"), 2);
			string str = s.Cn("pricingdecimalprecision");
			// HHs.F is static and shared by every instance. It is set only while it is negative,
			// so the first call that passes both RO checks fixes its value for all later calls.
			if (HHs.F < 0 && !RO.wX(str) && RO.ww(str))
			{
				HHs.F = RO.x(str, 0);
			}
		}

		/// <summary>
		/// An input passes only when RO.sN yields exactly five parts with lengths 8, 4, 4, 4 and
		/// 12. Such an input is returned exactly as given, with no change to case.
		/// </summary>
		protected internal static string h(string str)
		{
			string[] strA;
			string r;
			if (!RO.wX(str))
			{
				// is it in the right format? 8-4-4-4-12
				// example: 9e37f0e5-70de-4ded-9927-b30e19e96a21
				strA = RO.sN(str, "-");
				if (strA.Length != 5 || strA[0].Length != 8 || strA[1].Length != 4 || strA[2].Length != 4 || strA[3].Length != 4 || strA[4].Length != 12)
				{
					// The input string is passed to HRQ.A after the message text.
					throw HRQ.A("CoreException", "The new GUID {0} is illegal.", str);
				}
				r = str;
			}
			else
			{
				// When RO.wX returns true for the input, the result is this fixed value and no
				// shape check runs.
				r = "00000000-0000-0000-0000-000000000000";
			}
			return r;
		}

		/// <summary>
		/// This static y takes one argument. HHF's parameterless y is a separate instance overload,
		/// not an override.
		/// </summary>
		protected internal static string y(string regarding)
		{
			string r = X;
			string[] th = new string[] { regarding };
			// X has a single slot, {0}, inside the Requests collection value, and the regarding
			// string goes into it.
			r = RO.so(r, th);
			return r;
		}

		/// <summary>
		/// m starts as null and is assigned only in i.
		/// </summary>
		protected internal string m = null;
		/// <summary>
		/// B starts at 0 until i assigns it.
		/// </summary>
		protected internal int B = 0;

		/// <summary>
		/// Slots {0} to {4} are the logical name, the attributes block, the id, the request type
		/// and the request name, inside one OrganizationRequest element with a Target entity.
		/// </summary>
		protected internal static string w = "\n  <c:OrganizationRequest i:type=\"a:{3}\">\n    <a:Parameters>\n      <a:KeyValuePairOfstringanyType>\n        <b:key>Target</b:key>\n        <b:value i:type=\"a:Entity\">\n          <a:Attributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n{1}\n          </a:Attributes>\n          <a:EntityState i:nil=\"true\"/>\n          <a:FormattedValues xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n          <a:Id>{2}</a:Id>\n          <a:LogicalName>{0}</a:LogicalName>\n          <a:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n        </b:value>\n      </a:KeyValuePairOfstringanyType>\n    </a:Parameters>\n    <a:RequestId i:nil=\"true\" />\n    <a:RequestName>{4}</a:RequestName>\n  </c:OrganizationRequest>";
		/// <summary>
		/// This template matches w, plus a {5} slot between the Id and LogicalName elements.
		/// </summary>
		protected internal static string U = "\n  <c:OrganizationRequest i:type=\"a:{3}\">\n    <a:Parameters>\n      <a:KeyValuePairOfstringanyType>\n        <b:key>Target</b:key>\n        <b:value i:type=\"a:Entity\">\n          <a:Attributes xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\" xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n{1}\n          </a:Attributes>\n          <a:EntityState i:nil=\"true\"/>\n          <a:FormattedValues xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n          <a:Id>{2}</a:Id>\n          {5}\n          <a:LogicalName>{0}</a:LogicalName>\n          <a:RelatedEntities xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\"/>\n        </b:value>\n      </a:KeyValuePairOfstringanyType>\n    </a:Parameters>\n    <a:RequestId i:nil=\"true\" />\n    <a:RequestName>{4}</a:RequestName>\n  </c:OrganizationRequest>";
		/// <summary>
		/// ContinueOnError false and ReturnResponses true are fixed in the template, so every batch
		/// built from X uses these settings.
		/// </summary>
		protected internal static string X = "\n <soap:Body>\n   <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n     <request i:type=\"a:ExecuteMultipleRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n       <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n         <a:KeyValuePairOfstringanyType>\n           <b:key>Requests</b:key>\n           <b:value i:type=\"c:OrganizationRequestCollection\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">{0}\n           </b:value>\n         </a:KeyValuePairOfstringanyType>\n         <a:KeyValuePairOfstringanyType>\n           <b:key>Settings</b:key>\n           <b:value i:type=\"c:ExecuteMultipleSettings\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">\n             <c:ContinueOnError>false</c:ContinueOnError>\n             <c:ReturnResponses>true</c:ReturnResponses>\n           </b:value>\n         </a:KeyValuePairOfstringanyType>\n       </a:Parameters>\n       <a:RequestId i:nil=\"true\"/>\n       <a:RequestName>ExecuteMultiple</a:RequestName>\n     </request>\n   </Execute>\n </soap:Body>\n</soap:Envelope>";
		/// <summary>
		/// {2} names both the element and its plural, which is that name followed by "s": the value
		/// "entity" gives &amp;lt;entitys&amp;gt;&amp;lt;entity&amp;gt;. {1} sits in the Requests
		/// collection ahead of the fixed PublishXml request, and {0} is the content inside the
		/// escaped element.
		/// </summary>
		protected internal static string o = "  <soap:Body>\n    <Execute xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n      <request i:type=\"a:ExecuteMultipleRequest\" xmlns:a=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n        <a:Parameters xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">\n          <a:KeyValuePairOfstringanyType>\n            <b:key>Requests</b:key>\n            <b:value i:type=\"c:OrganizationRequestCollection\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">\n              {1}\n              <c:OrganizationRequest i:type=\"d:PublishXmlRequest\" xmlns:d=\"http://schemas.microsoft.com/crm/2011/Contracts\">\n                <a:Parameters>\n                  <a:KeyValuePairOfstringanyType>\n                    <b:key>ParameterXml</b:key>\n                    <b:value i:type=\"e:string\" xmlns:e=\"http://www.w3.org/2001/XMLSchema\">&lt;importexportxml&gt;&lt;{2}s&gt;&lt;{2}&gt;{0}&lt;/{2}&gt;&lt;/{2}s&gt;&lt;/importexportxml&gt;</b:value>\n                  </a:KeyValuePairOfstringanyType>\n                </a:Parameters>\n                <a:RequestId i:nil=\"true\" />\n                <a:RequestName>PublishXml</a:RequestName>\n              </c:OrganizationRequest>\n            </b:value>\n          </a:KeyValuePairOfstringanyType>\n          <a:KeyValuePairOfstringanyType>\n            <b:key>Settings</b:key>\n            <b:value i:type=\"c:ExecuteMultipleSettings\" xmlns:c=\"http://schemas.microsoft.com/xrm/2012/Contracts\">\n              <c:ContinueOnError>false</c:ContinueOnError>\n              <c:ReturnResponses>true</c:ReturnResponses>\n            </b:value>\n          </a:KeyValuePairOfstringanyType>\n        </a:Parameters>\n        <a:RequestId i:nil=\"true\" />\n        <a:RequestName>ExecuteMultiple</a:RequestName>\n      </request>\n    </Execute>\n  </soap:Body>\n</soap:Envelope>";
	}
}
