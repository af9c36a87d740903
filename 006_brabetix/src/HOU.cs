/*
 * Provides the shared base for CRM operations, plus several small operations built on it. HOU.P
 * copies the connection, query, parameters and settings from the call into protected fields and
 * into the request map R, which every later step reads and extends. O then logs in, or reuses a
 * login kept in the static T under a key made of url, user and password, and fills R with the
 * tokens, language code and precision. T also acts as a read/write lock: operations hold the read
 * lock while running, and O upgrades to the write lock only around a fresh login. HOI, HOG and HOP
 * follow the P, lock, login, request pattern and retry once after an expired-token error, while
 * HOD only calls P and runs one request.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Dynamic;
using EvdeFen.DynamicsCRM;
using EvdeFen.Sql;
using rjvkx400;
namespace brabetix {
	#region [HOU] 
	/// <summary>
	/// Base for the operations; nothing works until P has run, since nearly every member reads bnc,
	/// bni or R.
	/// </summary>
	internal class HOU {
		public static string X = "#";
		public static string C = "|";
		protected internal CvN bnb = null;
		protected internal vR bnc;
		protected internal EvdeFen.Sql.SqlParser I;
		protected internal QueryParameterCollection D;

		protected internal int behavior = 0;
		/// <summary>
		/// Request map: login tokens, language code, precision and operation parameters are written
		/// into it before each request that receives it.
		/// </summary>
		protected internal CIx R = null;
		/// <summary>
		/// Log file path; when it is empty, every lock and login log line is skipped.
		/// </summary>
		protected internal string bnh = null;


		protected internal HOs bni = null;
		
		/// <summary>
		/// Created by the first call to P only and kept for later calls on the same instance.
		/// </summary>
		protected internal HOm m = null;
		protected internal HCC bne;
				
		protected internal HOx signInKind;
		/// <summary>
		/// Chooses the form-based sign-in path in O when the deployment is internet facing.
		/// </summary>
		protected internal bool K;
		protected internal bool bng;
		/// <summary>
		/// Static, so the lock and the stored logins are shared by every instance: a login made by
		/// one operation is reused by the next one with the same url, user and password.
		/// </summary>
		protected internal static sz T = sz.s();
				
		/// <summary>
		/// Must run before any other member. Each call reloads every field from com except m, which
		/// is kept once created.
		/// </summary>
		protected internal void P(CvN com) {
			this.bnb = com;
			this.bnc = (vR) com.Cq("connection");
			this.I = (EvdeFen.Sql.SqlParser) com.Cq("query");
			this.D = (QueryParameterCollection) com.Cq("parameters");
			this.behavior = (int) com.Cq("behavior");
			this.bnh = this.bnc.GetConnectionProperty("logfile");
			this.bni = HCt.Q(this.bnc);
			this.R = com.CS();
			this.bne = new HCC(this.bnc);
			HOe.b(this.bnb, this.bnc, this.R);
			
			// The iterator key is copied into R only when the call supplies one.
			bool b = RO.wX(this.bnb.CC("iterator@key"));
			if (!b) {
				this.R.Wl("iterator@key", this.bnb.CC("iterator@key"));
			}
			this.R.Wl(HJO.e, this.bnc.GetConnectionProperty(HJO.e));
			this.R.Wl("crmUrl", this.bni.VG());
			this.R.Wl(HJO.L, this.bnc.GetConnectionProperty("UseNameForPicklistValue")); 
			
			// K comes from InternetFacingDeployment, which is false when unset; only when that is
			// false does HCt.i decide.
			this.K = this.bnc.g("InternetFacingDeployment", false);
			this.signInKind = HCt.P(this.bnc);
			b = this.K;
			if (!b) {
				this.K = HCt.i(this.bnc);
			}
			
			// authscheme is taken from com when present, otherwise 'basic'. The check below then
			// forces 'basic' for the ADFS SAML and AADISOLATED sign-in kinds, whatever was given.
			b = RO.wX(com.CC(""));
			if (!b) {
				this.R.Wl("authscheme", com.CC(""));
			} else {
				this.R.Wl("authscheme", "basic");
			}
			
			b = !this.signInKind.Equals(HOx.ACTIVE_DIRECTORY_FEDERATION_SERVICES_SAML) && !this.signInKind.Equals(HOx.AADISOLATED);
			//if authentication type is AD, then we have to use basic authentication
			if (!b) {
				this.R.Wl("authscheme", "basic");
			}
			
			b = this.m != null;
			if (!b) {
				this.m = new HOm(this.bnc);
			}
			
			this.bng = RO.K(this.bnc.GetConnectionProperty(HJO.L), true);
		}

		/// <summary>
		/// Acquires the read lock in the same way the operations do inline, logging at level 2.
		/// Pair each call with f.
		/// </summary>
		protected internal void P() {
			HOU.T.Q();
			bool b = RO.wX(this.bnh);
			if (!b) {
				Ha a = Ha.K(this.bnh);
				a.m(2, "[Connection: {0}] Acquired read lock", new string [] { this.R.Cn("connectionid") });
			}
		}

		protected internal void f() {
			HOU.T.t();
			bool b = RO.wX(this.bnh);
			if (!b) {
				Ha a = Ha.K(this.bnh);
				a.m(2, "[Connection: {0}] Released read lock", new string [] { this.R.Cn("connectionid") });
			}
		}
		
		protected internal void e() {
			
			O(false);
		}

		/// <summary>
		/// Example: with forceLogin false and a stored entry that bni.oS accepts for
		/// expiredoffsettime, the login block is skipped and the stored tokens are only reloaded
		/// into R. With forceLogin true, a missing entry or a rejected one, a fresh login runs.
		/// </summary>
		protected internal void O(bool forceLogin) {
			string user = this.bnc.GetConnectionProperty("user");
			string url = this.bnc.GetConnectionProperty("url");
			string password = this.bnc.GetConnectionProperty("password");

			CIx iMetadata = forceLogin ? null : HOU.T.v(url + ";" + user + ";" + password);
			
			bool y = iMetadata != null && this.bni.oS(iMetadata, this.bnc.GetConnectionProperty("expiredoffsettime"));
			if (!y) {
				HON iLoginData = new HON();
				
				// The authentication service step runs only for ADFS SAML or an internet-facing
				// deployment. Its results, stored under HJO.J and HJO.p, are added to R before the
				// login request.
				y = !this.signInKind.Equals(HOx.ACTIVE_DIRECTORY_FEDERATION_SERVICES_SAML) && !this.K;
				if (!y) {
					HCs iAuthenticationService = new HCs();
					this.R.Wl(HJO.J, this.bnc.GetConnectionProperty(HJO.J));
					
					// SAML uses the online STS provider; otherwise, with K true, the form provider
					// is used.
					y = !this.signInKind.Equals(HOx.ACTIVE_DIRECTORY_FEDERATION_SERVICES_SAML);
					if (!y) {
						iAuthenticationService.h(this.bnb, this.R, new System.Data.CData.DynamicsCRM.Core.GetOnlineSTSUrl());
					} else {
						y = !this.K;
						if (!y) {
							iAuthenticationService.h(this.bnb, this.R, new System.Data.CData.DynamicsCRM.Core.FormAuthProvider());
						}
					}
					this.R.Wl(HJO.J, iAuthenticationService.O);
					this.R.Wl(HJO.p, iAuthenticationService.w);
				}
				
				try {
					// The caller holds the read lock, so that lock is released first and the write
					// lock taken. The login request and the store update therefore run under the
					// write lock.
					HOU.T.t();
					y = RO.wX(this.bnh);
					if (!y) {
						Ha x1 = Ha.K(this.bnh);
						x1.m(2, "[Connection: {0}] Released read lock for login", new string [] { this.R.Cn("connectionid") }
						);
					}

					HOU.T.f();
					y = RO.wX(this.bnh);
					if (!y) {
						Ha x3 = Ha.K(this.bnh);
						x3.m(2, "[Connection: {0}] Acquired write lock for login", new string [] { this.R.Cn("connectionid") }
						);

					}
					

					((Cvw)this.bnb).UF(this.bni.mY(), this.R, iLoginData);
					
											  

					// The tokens go into R at once so that the server-version request below can
					// use them.
					this.R.Wl("securitydata", iLoginData.D.Cn("securitydata"));
					this.R.Wl("assertionid", iLoginData.D.Cn("assertionid"));
					this.R.Wl("crmticket", iLoginData.D.Cn("crmticket"));
					this.R.Wl("expiredtime", iLoginData.D.Cn("expiredtime"));
					this.R.Wl("prooftoken", iLoginData.D.Cn("prooftoken"));

					string serverVersion = GetServerVersion(this.bni, this.bnb, this.R);

					
					SaveLoginData(iLoginData.D, serverVersion);
				} finally {
					// The read lock is taken back before the write lock is dropped, so the
					// caller's finally block still has a read lock to release, even when the login
					// throws.
					HOU.T.Q();
					y = RO.wX(this.bnh);
					if (!y) {
						Ha x2 = Ha.K(this.bnh);
						x2.m(2, "[Connection: {0}] Acquired read lock for login", new string [] { this.R.Cn("connectionid") }
						);
					}
					HOU.T.g();
					y = RO.wX(this.bnh);
					if (!y) {
						Ha x4 = Ha.K(this.bnh);
						x4.m(2, "[Connection: {0}] Released write lock for login", new string [] { this.R.Cn("connectionid") }
						);
					}
				}
			}
			
			// Runs in both paths, so whether the login was reused or fresh, the tokens reach R
			// from the stored entry.
			LoadLoginData(this.R);
			
			// Runs after every login or reuse; when set to 'auto', each setting needs a request
			// made with the tokens.
			this.SetLanguageCode(this.bni, this.bnb, this.R);
			this.SetDefaultPrecision(this.bni, this.bnb, this.R);
		}

		/// <summary>
		/// Stores the tokens and server version under the url;user;password key, with an underscore
		/// before each name, for LoadLoginData and for the validity check in O.
		/// </summary>
		private void SaveLoginData(CIx inMetadata, string serverVersion) {
			CIx metadata = sx.O();
			metadata.Wl("_securitydata", inMetadata.Cn("securitydata"));
			metadata.Wl("_assertionid", inMetadata.Cn("assertionid"));
			metadata.Wl("_crmticket", inMetadata.Cn("crmticket"));
			metadata.Wl("_expiredtime", inMetadata.Cn("expiredtime"));
			metadata.Wl("_prooftoken", inMetadata.Cn("prooftoken"));
			
			metadata.Wl("_serverVersion", serverVersion);

			string user = this.bnc.GetConnectionProperty("user");
			string url = this.bnc.GetConnectionProperty("url");
			string password = this.bnc.GetConnectionProperty("password");

			HOU.T.K(url + ";" + user + ";" + password, metadata);
		}

		/// <summary>
		/// Reads the entry that SaveLoginData wrote and copies it into metadata without the
		/// underscores; the server version goes under lowercase 'serverversion'.
		/// </summary>
		private void LoadLoginData(CIx metadata) {

			string user = this.bnc.GetConnectionProperty("user");
			string url = this.bnc.GetConnectionProperty("url");
			string password = this.bnc.GetConnectionProperty("password");
			CIx iMetadata = HOU.T.v(url + ";" + user + ";" + password);

			string securitydata = iMetadata.Cn("_securitydata");
			string assertionid = iMetadata.Cn("_assertionid");
			string crmticket = iMetadata.Cn("_crmticket");
			string expiredtime = iMetadata.Cn("_expiredtime");
			string prooftoken = iMetadata.Cn("_prooftoken");

			string serverVersion = iMetadata.Cn("_serverVersion");

			
			metadata.Wl("securitydata", securitydata);
			metadata.Wl("assertionid", assertionid);
			metadata.Wl("crmticket", crmticket);
			metadata.Wl("expiredtime", expiredtime);
			metadata.Wl("prooftoken", prooftoken);

			metadata.Wl("serverversion", serverVersion);

		}
		
		/// <summary>
		/// Case-insensitive lookup of a CRM attribute type, for example 'Money' gives 'decimal',
		/// 'BigInt' gives 'long' and 'Lookup' gives 'string'. Any name not listed throws
		/// ADOCoreException quoting the original text.
		/// </summary>
		protected internal string d(string type) {
			string result;
			string tmpType = type.ToLower();
			
			if (tmpType.Equals("uniqueidentifier")) {
				result="string";
			} else if (tmpType.Equals("picklist")) {
				result="string";
			}   else if (tmpType.Equals("primarykey")) {
				result="string";	
			} else if (tmpType.Equals("bigint")) {
				result="long";	
			} else if (tmpType.Equals("money")) {
				result="decimal";	
			} else if (tmpType.Equals("memo")) {
				result="string";	
			} else if (tmpType.Equals("virtual")) {
				result="string";	
			} else if (tmpType.Equals("decimal")) {
				result="decimal";
			} else if (tmpType.Equals("float")) {
				result="double"; //FLOAT IN CRM IS ACTUALLY DOUBLE.
			} else if (tmpType.Equals("boolean")) {
				result="bool";
			} else if (tmpType.Equals("string")) {
				result="string";
			} else if (tmpType.Equals("lookup")) {
				result="string";	
			} else if (tmpType.Equals("entityname")) {
				result="string";	
			} else if (tmpType.Equals("state")) {
				result="string";	
			} else if (tmpType.Equals("datetime")) {
				result="datetime";	
			} else if (tmpType.Equals("integer")) {
				result="int";
			} else if (tmpType.Equals("owner")) {
				result="string";
			} else if (tmpType.Equals("status")) {
				result="string";	
			} else if (tmpType.Equals("managedproperty")) {
				result="string";	
			} else if (tmpType.Equals("customer")) {
				result="string";	
			} else if (tmpType.Equals("partylist")) {
				result="string";	
			} else if (tmpType.Equals("double")) {
				result="double";
			} else {
				throw HRQ.A("ADOCoreException", "The type {0} could not be resolved.", new object [] { type });
			}
			
			return result;
		}

		/// <summary>
		/// Checks and converts a value against newline-separated allowed values. An empty value or
		/// list returns value unchanged, and types outside the two groups below also pass through
		/// unchanged.
		/// </summary>
		public static string Y(string name, string type, string value, string values, string parent) {
			string result = value;
			if (RO.wX(values) || RO.wX(value)) {
				return result;
			}
			
			string[] entries = CDy.K(values, "\n");
			if ((entries != null && entries.Length>0)) {
				
				string typeLower = type.ToLower();
				// Lookup-like types: the lowercased value must equal an entry exactly, and entries
				// are not lowercased. The matching entry itself is returned.
				if (typeLower.Equals("lookup") || typeLower.Equals("owner") || typeLower.Equals("customer")) {
					bool matched = false;
					
					for (int i = 0; i < entries.Length; i++) {
						if (value.ToLower().Equals(entries[i])) {
							matched = true;
							result = entries[i];
							break;
						}
					}
					
					if (!matched) {
						throw HRQ.A("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", new object [] { name, values.Replace('\n', ',') }
						);
					}
					
					return result;
				} else if (typeLower.Equals("picklist") || typeLower.Equals("status") || typeLower.Equals("state")) {
					bool matched = false;
					string list ="";
					
					for (int i = 0; i < entries.Length; i++) {
						if (!RO.wX(entries[i])) {
							string [] parts = entries[i].Split('\t');
							if (parts.Length == 2 || parent==null) {
								// Labels are gathered, each followed by a comma, only to name the
								// allowed values if nothing matches.
								list = list + parts[0] + ",";
								if (value.ToLower().Equals(parts[0].ToLower())) {
									matched = true;
									result = parts[1];
									break;
								}
							} else if (parts.Length == 3) {
								list = list + parts[0] + ",";
								if (value.ToLower().Equals(parts[0].ToLower()) && parent.Equals(parts[2].ToLower())) {
									matched = true;
									result = parts[1];
									break;
								}
							}
						}
					}
					
					if (!matched) {
						// Passes CDy.M the range that ends before the last character of list,
						// which is the trailing comma.
						throw HRQ.A("ADOCoreException", "The value of {0} must be one of the values present in the following list: {1}", new object [] { name, CDy.M(list, 0, list.Length-1) }
						);
					}
				}
				
				return result;
			} else {
				return result;
			}
		}
        /// <summary>
        /// Reverse of Y for picklist-like types: finds the entry whose code equals value, ignoring
        /// case, and returns its label. For example, '1' with 'Active\t0\nInactive\t1' returns
        /// 'Inactive'. No match, an empty list or any other type returns value unchanged.
        /// </summary>
        public static string v(string type, string value, string values) {
			string result = value;

			if (RO.wX(values)) {
				return result;
			}
			
			string[] entries = CDy.K(values, "\n");
			if ((entries != null && entries.Length>0)) {
				
				string typeLower = type.ToLower();
				if (typeLower.Equals("picklist") || typeLower.Equals("status") || typeLower.Equals("state")) {
					for (int i = 0; i < entries.Length; i++) {
						if (!RO.wX(entries[i])) {
							string [] parts = entries[i].Split('\t');
							if (parts.Length == 2 || parts.Length == 3) {
								if (value.ToLower().Equals(parts[1].ToLower())) {
									result = parts[0];
									break;
								}
							}
						}
					}
				}
				
				return result;
			} else {
				return result;
			}
		}
		
		/// <summary>
		/// Writes one result row under LastResultInfo. Error fields are added only on failure, with
		/// an empty code becoming '0' and an empty message becoming ''. Store errors are rethrown
		/// as JI.
		/// </summary>
		protected internal void c(CvN com, string id, bool success, string errorCode, string errorMessage) {
			CIx map = com.CS();
			UU con = this.bnc.w();
			
			map.Wl("Id", id);
			map.Wl("Success", success ? "true" : "false");
			if (!success) {
				map.Wl("ErrorStatusCode", RO.wX(errorCode) ? "0" : errorCode);
				map.Wl("ErrorMessage", RO.wX(errorMessage) ? "" : errorMessage);
				map.Wl("ErrorDescription", "");
			}
			
			try {
				con.M("LastResultInfo", map);
			} catch (System.Exception e) {
				throw new JI ("", CKN.K(e));
			}
			
			
		}

		/// <summary>
		/// Batch size defaults to 100, and the batchsize property is used only when it is between 1
		/// and 99. So '50' gives 50, while '0' or '250' give 100.
		/// </summary>
		protected internal int s() {
			
			int st = 100;
			string bsz = this.bnc.GetConnectionProperty("batchsize");
			if (RO.wX(bsz) == false) {
				int btsz = RO.wO(bsz);
				if (btsz > 0 && btsz < 100) {
					st = btsz;
				}
			} 
			int r = st;
			
			return r;
		}
		
		/// <summary>
		/// Reads the rows stored under it from bnc.w(); any exception is rethrown as JI.
		/// </summary>
		protected internal CIx[] M(string it) {
			UU con = this.bnc.w();
			
			try {
				return con.i(it);
			} catch (System.Exception e) {
				throw new JI("", CKN.K(e));
			}
		}
		
		protected internal void b(string idt) {
			UU con = this.bnc.w();
			try {
				con.P(idt);
			} catch (System.Exception e) {
				throw new JI("", CKN.K(e));
			}
		}
		
		/// <summary>
		/// Resets LastResultInfo with a single Id column, then records one success row per metadata
		/// row through c. The first failed row throws with its errormessage and ends the loop,
		/// leaving earlier rows recorded.
		/// </summary>
		protected internal void u(CPx metadata) {
			UU con = this.bnc.w();
			try {
				con.P("LastResultInfo");
			} catch (System.Exception e) {
				throw new JI("", CKN.K(e));
			}
			
			ColumnInfo [] columns = new ColumnInfo[]{new ColumnInfo("Id", 16, 36)};
			try {
				con.f(columns);
			} catch (System.Exception e) {
				throw new JI("", CKN.K(e));
			}
			
			for (int i = 0 ; i < metadata.f() ; i++) {
				CUR r = (CUR) metadata.w(i);
				string errorCode = "";
				string errorMessage = "";
				bool success = RO.K(r.M("success"), false);
				if(!success) {
					errorCode = r.M("errorcode");
					errorMessage = r.M("errormessage");
					throw new JI("CoreException", errorMessage);
				}
				c(this.bnb, "Id", success, errorCode, errorMessage);
			}
		}

		/// <summary>
		/// If w starts with '{' and ends with '}', the range from 1 to Length-1 is taken through
		/// CDy.M; any other text is returned unchanged.
		/// </summary>
		protected internal string s(string w) {
			string r;
			if(w.StartsWith("{") && w.EndsWith("}")) {
				w = CDy.M(w, 1, w.Length-1);					
			}
			r=w;
			return r;
		}

		/// <summary>
		/// An empty languagecode means 1033. The value 'auto' asks the server through Vp and also
		/// saves the answer in _languagecode; if that query returns null, R gets no languagecode.
		/// </summary>
		private void SetLanguageCode(HOs iMetadata, CvN con, CIx map) {
			string languageCode = this.bnc.GetConnectionProperty("languagecode");

			if (RO.wX(languageCode)) {
				languageCode = "1033";
			}

			if (RO.sQ(languageCode, "auto")) {
				CIx[] result = ((Cvw)con).Wo(iMetadata.Vp(), map);
				if( result!= null) {
					languageCode = RO.ss(result[0].Cn("languagecode"),"2");
					map.Wl("languagecode", languageCode);
					this.bnc.SetConnectionProperty("_languagecode", languageCode);
				}
			} else {
				map.Wl("languagecode", languageCode);
			}
		}

		/// <summary>
		/// The saved _defaultprecision is checked first, so after one 'auto' lookup the resolved
		/// number is reused and the query is not repeated. Otherwise defaultprecision is used, then
		/// '2'.
		/// </summary>
		private void SetDefaultPrecision(HOs iMetadata, CvN con, CIx map) {
			string precision = this.bnc.GetConnectionProperty("_defaultprecision");

			if (RO.wX(precision)) {
				precision = this.bnc.GetConnectionProperty("defaultprecision");
				if (RO.wX(precision)) {
					precision = "2";
				}
			}

			if (precision.ToLower().Equals("auto")) {
				CIx[] result = ((Cvw)con).Wo(iMetadata.Vp(), map);
				if( result!= null) {
					precision = RO.ss(result[0].Cn("pricingdecimalprecision"),"2");
				}
				map.Wl("pricingdecimalprecision", precision);
				this.bnc.SetConnectionProperty("_defaultprecision", precision);
				
			} else {
				map.Wl("pricingdecimalprecision", precision);
			}
		}

		/// <summary>
		/// When the parsed columns hold HJO.f, matched in lowercase, its value is evaluated
		/// directly or through its value expression. A non-empty result goes into R under HJO.f,
		/// and evaluation errors become JI.
		/// </summary>
		protected internal void t(CDR q) {
			if (q.ContainsKey(HJO.f.ToLower())) {
				string connectionstring = "";
				
				EvdeFen.Sql.SqlColumn val = (EvdeFen.Sql.SqlColumn) q.A(HJO.f.ToLower());

				try {
					if (val.IsEvaluatable()) {
						connectionstring = val.Evaluate().GetValueAsString("");
					} else {
						if (val.GetValueExpr() != null) {
							connectionstring = val.GetValueExpr().Evaluate().GetValueAsString("");
						}
					}
					
					if (!RO.wX(connectionstring)) {
						this.R.Wl(HJO.f, connectionstring);
					} 
				} catch (System.Exception e) {
					throw new JI("", CKN.K(e));
				}
			}
		}
		
		/// <summary>
		/// Runs the server-version request with the current R, which already holds the new tokens,
		/// and returns the value reported through HOw.r.
		/// </summary>
		private string GetServerVersion(HOs iMetadata, CvN con, CIx map) {
			HOw dArgs = new HOw();
			((Cvw)this.bnb).UF(this.bni.VH(), this.R, dArgs);
			string serverVersion = dArgs.r;
			return serverVersion;
		}
				
		/// <summary>
		/// Returns the lowercased names of the given columns whose metadata has no MappingAttribute
		/// extra info.
		/// </summary>
		protected internal string[] x(Ix md, CDR cols) {
			CDC keys = cols.h();
			CCU<string> ret = new CCU<string>();
			
			while(keys.mD()) {
				EvdeFen.Sql.SqlColumn key = (EvdeFen.Sql.SqlColumn) keys.mU();
				ColumnInfo ci =  md.w(key.GetColumnName());
				if (RO.wX(ci.GetExtraInfo("MappingAttribute"))) {
					ret.Add(key.GetColumnName().ToLower());   
				}
			}
			
			string[] arr = ret.h();
			return arr;
			
		}

		public HOU() {
		}
	}

	#endregion

	#region [HOI] 
	/// <summary>
	/// Represents a HOI.
	/// </summary>
	internal class HOI : HOU, CJ {

		public string T() {
			string desc = "";
			
			return desc;
		}

		
		/// <summary>
		/// Assigns a record; 'systemuser' is sent as 'User'. On an expired token only entityset is
		/// rewritten before the retry, since the other inputs are still in R. Log lines here
		/// identify the connection by _userconnection.
		/// </summary>
		public void a(CvN com) {
			P(com);
			
			try {
				HOU.T.Q();
				if (RO.wX(this.bnh) == false) {
					Ha log = Ha.K(this.bnh);
					log.m(2, "[Connection: {0}] Acquired read lock", new string [] { this.R.Cn("_userconnection") }
					);
				} 
				e();
				
				this.R.Wl("Id", com.CC("Id"));
				this.R.Wl("assigneeId", com.CC("assigneeId"));
				
				string type = com.CC("assigneetype");
				
				if (RO.sQ("systemuser", type)) {
					type = "User";
				}
				
				this.R.Wl("assigneetype", type);
				this.R.Wl("entityset", m.b(com.CC("table"))); 
				((Cvw)com).Wj(bni.VI(), this.R);
				
			} catch (JI e) {
				if (RO.sQ(e.r(), "The security context token is expired or is not valid")) { 
					this.bnc.SetConnectionProperty("_expiredtime", "");
					this.O(true);
					
					this.R.Wl("entityset", m.b(com.CC("table")));
					((Cvw)com).Wj(bni.VI(), this.R);
				} else {
					throw HRQ.A("CoreException", RO.fM(e), new object[0]);
				}
			} finally {
				HOU.T.t();
				if (RO.wX(this.bnh) == false) {
					Ha log = Ha.K(this.bnh);
					log.m(2, "[Connection: {0}] Released read lock", new string [] { this.R.Cn("_userconnection") }
					);
				}
			}
		}
	}
	#endregion
	
	#region [HOG] 
	/// <summary>
	/// Represents a HOG.
	/// </summary>
	internal class HOG : HOU, CJ, Gy {
		
		private CPx rows = new CPx();
		
		/// <summary>
		/// Same sequence as the other operations: P, then the read lock, then login, then the
		/// request, with one retry after a fresh login when the token has expired.
		/// </summary>
		public void a(CvN com) {
			
			P(com);
			
			try {
				HOU.T.Q();
				if (RO.wX(this.bnh) == false) {
					Ha log = Ha.K(this.bnh);
					log.m(2, "[Connection: {0}] Acquired read lock", new string [] { this.R.Cn("connectionid") }
					);
				} 
				
				e();
				
				this.ExecuteRequest(com, this.bni);
			} catch (JI e) {
				if (RO.sQ(e.r(), "The security context token is expired or is not valid")) { 
					this.bnc.SetConnectionProperty("_expiredtime", "");
					this.O(true);
					this.ExecuteRequest(com, this.bni);
				} else {
					throw HRQ.A("CoreException", RO.fM(e), new object[0]);
				}
			} finally {
				HOU.T.t();
				if (RO.wX(this.bnh) == false) {
					Ha log = Ha.K(this.bnh);
					log.m(2, "[Connection: {0}] Released read lock", new string [] { this.R.Cn("connectionid") }
					);
				}
			}
		}
		
		/// <summary>
		/// Vm adds the operation-specific fields, then the Vq request fills rows via jG. Each
		/// collected row is copied into a new output row taken from com.CW() and passed on with CX.
		/// </summary>
		private void ExecuteRequest(CvN com, HOs iMetadata) {
				
				Vm(com);
				
				
				
				((Cvw)com).UF(iMetadata.Vq(), this.R, this);
				
				for (int i = 0 ; i < rows.f() ; i++) {
					CUR row = (CUR) rows.w(i);
					CUR nrow = ((CIt) com.CW()).s();
					nrow.A(row.b());
					com.CX();
				}
		}

		public string T() {
			CDB sb = new CDB();
			
			sb.mI("<rsb:info                     desc='Executes a stored procedure.'>");
			sb.mI("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.mI("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.mI("</rsb:info>");
			
			string info = sb.ToString();
			
			return info;
		}


		/// <summary>
		/// Stores the CUR that s() returns for each incoming row, for ExecuteRequest to emit.
		/// </summary>
		public void jG(CIx row) {
			CUR nrow = ((CIt) row).s();
			rows.Add(nrow);
		}

		/// <summary>
		/// Hook for subclasses; this version just runs P again.
		/// </summary>
		protected internal virtual void Vm(CvN com) {
			P(com);
		}

	}
	#endregion



	#region [HOP] 
	/// <summary>
	/// Represents a HOP.
	/// </summary>
	internal class HOP : HOG, CJ, Gy {
					
		public string T() {
			CDB sb = new CDB();
			
			sb.mI("<rsb:info                     desc='Executes an associate request.'>");
			sb.mI("<input name='relationshipname'       desc='Name of the relationship to be used for the association.'   required='true' />");
			sb.mI("<input name='targetid'               desc='Id of the target to add associations to.'                   required='true'/>");
			sb.mI("<input name='targetlogicalname'      desc='The logical name of the target to add associations to.'     required='true' />");
			sb.mI("<input name='relatedentityid#'              desc='Id of an entity to relate to the target.'            required='true' />");
			sb.mI("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to relate to the target.' required='true' />");
			sb.mI("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.mI("<output name='id'             desc='Id of the returned entity.' />");
			sb.mI("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.mI("</rsb:info>");
			
			string info = sb.ToString();
			
			return info;
		}
		
		/// <summary>
		/// Runs the HOG flow; only Vm differs.
		/// </summary>
		public void a(CvN com) {
			base.a(com);
		}
		
		/// <summary>
		/// Does not call P, since HOG.a has already done so; it only adds requestname and
		/// requestbody to R.
		/// </summary>
		protected internal override void Vm(CvN com) {
			
			this.R.Wl("requestname", "AssociateRequest");
			string targetId = s(com.CC("targetid"));
			string targetLogicalName = com.CC("targetlogicalname");
			
			CIx arr = com.CS();
			
			
			// Index 0 is Target, 1 is Relationship and 2 is RelatedEntities. The related entities
			// are written with their own keys at indices starting from 0, alongside these
			// parameter entries.
			arr.UH("paramname", "Target", 0);
			arr.UH("paramtype", "Lookup", 0);
			arr.UH("paramvalue", targetId, 0);
			arr.UH("paramlogicalname", targetLogicalName, 0);
			
			
			string relationshipName = com.CC("relationshipname");
			
			arr.UH("paramname", "Relationship", 1);
			arr.UH("paramtype", "Relationship", 1);
			arr.UH("paramvalue", relationshipName, 1);
			
			
			// The count of indexed relatedentityid inputs sets how many related entities are
			// written. Ids have their braces stripped by s, and logical names are lowercased, with
			// a missing one staying null.
			int count = com.CX("relatedentityid");
			arr.UH("paramname", "RelatedEntities", 2);
			arr.UH("paramtype", "EntityReferenceCollection", 2);
			
			
			for (int i = 0; i < count; i++) {
				string tname = com.WT("relatedentityname", i);
				string tvalue = s(com.WT("relatedentityid", i));
				string tLname = com.WT("relatedentitylogicalname", i)?.ToLower();
				
				arr.UH("relatedid", tvalue, i);
				arr.UH("relatedname", tname, i);
				arr.UH("relatedLogicalname", tLname, i);
			}
			
			// HCR.O turns the indexed map into text, which is wrapped in a Parameters element to
			// form requestbody.
			string array = HCR.O(arr);
			
			this.R.Wl("requestbody", RO.so("\n         <b:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">             {0}\n         </b:Parameters>", new string [] {
				array 
			
			}));
			
		}
		
	}
	#endregion
	
		
	#region [HOD] 
	/// <summary>
	/// Represents a HOD.
	/// </summary>
	internal class HOD : HOU, CJ {
		
		public string T() {
			CDB sb = new CDB();
			
			sb.mI("<rsb:info title='CloseConnection'  description='Closes the HTTP connection.'>");
			sb.mI("</rsb:info>");
			
			string info = sb.ToString();
			
			return info;
		}

		/// <summary>
		/// Runs only P and then the CR request with R; no lock or login is taken.
		/// </summary>
		public void a(CvN com) {
			P(com);
			com.Wj(new CR(), this.R);
		}
		
	}
	#endregion
	
		
}
