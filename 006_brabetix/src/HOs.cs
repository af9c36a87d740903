/*
 * HOs is the abstract base for HOB, HOK and HOQ. It keeps the organization name in E and the url
 * in g, declares the factory slots each subclass fills, and supplies the shared expiry check oS.
 * Static helpers P and e turn g and E into a url and a resolved organization name, throwing
 * through HRQ.A on a bad scheme or a mismatched name.
 */
using brabetix;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Web;
 
namespace brabetix
{
    internal abstract class HOs
    {
		protected internal string E,g;
		public abstract CJ mY();
		public abstract CJ mn();
		public abstract CJ mB();
		public abstract CJ mG();
		public abstract CJ ml();
		public abstract CJ mz();
		public abstract CJ VT();
		public abstract CJ VU();
		public abstract CJ VD();
		public abstract CJ Vj();
		public abstract CJ VW();
		public abstract CJ Vo();
		public abstract CJ VS();
		public abstract CJ VX();
		public abstract CJ VC();
		public abstract CJ Vm();
		public abstract CJ VV();
		public abstract CJ VF();
		public abstract CJ VI();
		public abstract CJ Vp();
		public abstract CJ Vq();
		public abstract CJ VH();
		public abstract CJ Vk();
		public abstract CJ Va();
		public abstract CJ VE();
		public abstract CJ VR();
		public abstract CJ VY();
		public abstract CJ Vn();
		public abstract CJ VB();
		public abstract string VG();
		public abstract HOx Vl();
		public abstract CJ Vz();
		public abstract bool FT();
		protected internal HOs(string organizationName, string url)
		{
			E = organizationName;
			g = url;
		}
		/// <summary>
		/// settings is valid only when _expiredtime is present and the current time, formatted the
		/// same way, does not sort after it.
		/// </summary>
		public virtual bool oS(CIx settings, string offsetMinutes)
		{
			bool isValid = true;
			string expiredTime = settings.Cn("_expiredtime");
			// When both values are present, 10000000 times 60 per minute is subtracted from f() of
			// the parsed expiry. For example, an offset of 5 subtracts 3,000,000,000 before the
			// value is reformatted.
			bool flag = RO.wX(expiredTime) || RO.wX(offsetMinutes);
			if (!flag) {
				int minutes = RO.x(offsetMinutes, 0);
				Js adjusted = new Js(RO.sU(expiredTime, new Js()).f() - 10000000L * minutes * 60L);
				expiredTime = adjusted.nm("yyyy-MM-dd'T'HH:mm:ss") + "Z";
			}
			string now = Js.L().nm("yyyy-MM-dd'T'HH:mm:ss") + "Z";
			// Both strings use the fixed-width yyyy-MM-dd'T'HH:mm:ss plus Z layout, so string
			// order follows time order, and equal strings still count as valid. With no offset,
			// the raw _expiredtime string is compared as it is.
			flag = !RO.wX(expiredTime) && !(now.CompareTo(expiredTime) > 0);
			if (!flag) {
				isValid = false;
			}
			return isValid;
		}
		protected internal static string P(string organizationName, string url)
		{
			string result = "";
			string scheme = "";
			bool flag = !url.EndsWith("/");
			if (!flag) {
				url = CDy.M(url, 0, url.Length - 1);
			}
			flag = !url.StartsWith("http://");
			if (!flag) {
				scheme = "http://";
			}
			else {
				flag = !url.StartsWith("https://");
				if (!flag) {
					scheme = "https://";
				}
				else {
					// The scheme check here is case-sensitive, whereas e lower-cases url first.
					throw HRQ.A("CoreException", "The Url must begin with 'http://' or 'https://'.", new object[0]);
				}
			}
			flag = RO.wX(scheme);
			if (!flag) {
				string rest = CDy.v(url, scheme.Length);
				flag = rest.IndexOf("/") == -1;
				if (!flag) {
					result = scheme + CDy.M(rest, 0, rest.IndexOf("/"));
				}
				else {
					result = scheme + rest;
				}
			}
			flag = RO.wX(organizationName);
			if (!flag) {
				// organizationName is appended after a slash unless the result already ends with
				// it, ignoring case, so a name already present at the end is not doubled.
				flag = result.ToLower().EndsWith(organizationName.ToLower());
				if (!flag) {
					result = result + "/" + organizationName;
				}
			}
			return result;
		}
		protected internal static string e(string url, string organizationName)
		{
			string path = "";
			string[] parts;
			string urlOrganization;
			bool flag = !url.ToLower().StartsWith("http://");
			if (!flag) {
				path = CDy.v(url, 7);
			}
			else {
				flag = !url.ToLower().StartsWith("https://");
				if (!flag) {
					path = CDy.v(url, 8);
				}
			}
			parts = CDy.K(path, "/");
			urlOrganization = "";
			flag = parts.Length < 2;
			if (!flag) {
				urlOrganization = parts[1];
			}
			// With no organizationName, parts[1] is returned when present. With one, an exception
			// naming the url is thrown when parts[1] is present and CDy.b returns false for the
			// pair.
			flag = !RO.wX(organizationName);
			if (!flag) {
				flag = RO.wX(urlOrganization);
				if (!flag) {
					return urlOrganization;
				}
			}
			else {
				flag = RO.wX(urlOrganization) || CDy.b(organizationName, urlOrganization);
				if (!flag) {
					string code = "CoreException";
					string message = "The specified organization name does not match the organization name in the URL {0}";
					object[] args = new object[1];
					args[0] = url;
					throw HRQ.A(code, message, args);
				}
			}
			return organizationName;
		}
    }
}
