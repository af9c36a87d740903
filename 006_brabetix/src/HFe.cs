/*
 * Carries one request's outcome: a success flag, plus the error code, error message and response
 * name text that the response parsers fill and VV reads.
 */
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
	/// <summary>
	/// Holds the outcome of a request.
	/// </summary>
	internal sealed class HFe
	{

		public string i = "";

		public string x = "";

		public string t = "";

		public bool T = false;

		public HFe()
		{
			this.T = true;
		}

		public HFe(string s, string m)
		{
			this.T = false;
			this.i = s;
			this.x = m;
		}
	}
}
