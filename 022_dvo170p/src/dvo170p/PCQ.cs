/*
 * Guards script content behind an access check: the constructor reads user, role and auth-token
 * expressions from an element's attributes, and D decides at run time whether the current caller
 * passes. With child elements the object acts as a block, so Jf runs the children when D succeeds
 * and otherwise runs an attached else handler. Without children the parent's handler must be a
 * PCP, and the object is emitted through R as init code instead of JS. When the simple checks
 * fail, D asks a processor, tries a login with Basic credentials or a token, checks once more, and
 * finally sets a 401 or 403 response.
 */
namespace dvo170p {
	using System;
	internal sealed class PCQ:PvQ,Pvt {
		private PdY node;
		private PvQ elseHandler;
		/// <summary>
		/// Stays true unless a visibility attribute has the value "local".
		/// </summary>
		public bool a=true;
		/// <summary>
		/// Set to 1 for block form (has children), 0 for header form; JS accepts only 1 and R only
		/// 0.
		/// </summary>
		public int bfh=0;
		private PRE roleExpr=null;
		private PRE userExpr=null;
		private PRE authTokenExpr=null;
		private string resultMessage="";
		private string resultDetail="";
		private string filePath=null;
		public PCQ(PdY element){
			node=element;
			filePath=node.bmv.bnu;
			elseHandler=null;
			PCk children=node.s();
			// An element with at least one child is a block; an element with none gets the
			// top-of-script check below.
			if(children!=null&&children.o()>0)
				bfh=1;
			if(bfh==0){
				Pgo.o(element.o());
				if(!(element.o().bmu is PCP))
					throw new PvI("mirorel:restrict",
						"mirorel:restrict can only appear at the top of the script.",element);
			}
			PAY attributes=element.bms.P();
			while(attributes.Kv()){
				PdP attribute=(PdP)attributes.KB();
				string name=attribute.y();
				string value=attribute.s();
				// Any name beginning with "user" in lower case matches, so both "users" and
				// "userlist" set userExpr, and a later match overwrites an earlier one.
				if(name.ToLower().StartsWith("user")){
					userExpr=new PRE(value,node);
				}else if(PAM.I(name,"role")){
					roleExpr=new PRE(value,node);
				}else if(PAM.I(name,"authtoken")){
					authTokenExpr=new PRE(value,node);
				}else if(PAM.I(name,"visibility")){
					a=!PAM.I(value,"local");
				}else{
					throw new PvI("mirorel:restrict","Unknown attribute "+name+".",element);
				}
			}
		}
		/// <summary>
		/// Built without an element, node stays null and bfh stays 0, so Jf does nothing and only D
		/// is usable.
		/// </summary>
		public PCQ(string users,string roles,string path){
			if(!Plh.c(users))
				userExpr=new PRE(users,(PdY)null);
			if(!Plh.c(roles))
				roleExpr=new PRE(roles,(PdY)null);
			filePath=path;
		}
		public void Jf(PNE context){
			if(bfh==1){
				if(D(context)){
					PCk children=node.s();
					PAY items=children.P();
					while(items.Kv()){
						PdY child=(PdY)items.KB();
						// Children whose handler is null are skipped silently.
						PvQ handler=(PvQ)child.bmu;
						if(handler!=null)
							handler.Jf(context);
					}
				}else if(elseHandler!=null){
					elseHandler.Jf(context);
				}
			}
		}
		public bool D(PNE c){
			bool authorized=false;
			string users=userExpr==null?null:userExpr.k(c);
			string roles=roleExpr==null?null:roleExpr.k(c);
			// Roles, tokens and users are all passed the same separators: comma, semicolon, space,
			// tab and newline.
			string[] roleList=Plh.c(roles)?null:oU.u(roles,true,new char[]{',',';',' ',
				'\t','\n'},true,true);
			string[] tokenList=authTokenExpr==null?null:oU.u(authTokenExpr.k(c),true,new char[]
				{',',';',' ','\t','\n'},true,true);
			PNl request=PZW.F();
			string user=null;
			string authToken=null;
			bool tokenInPath=false;
			if(request!=null){
				user=request.i();
				// Token lookup order is Plt.V, then Plt.U, then "@"+Plt.N, then an "@" path
				// segment, and finally c.bdp.g when no request gave one.
				authToken=request.y().m(Plt.V);
				if(authToken==null)
					authToken=request.y().m(Plt.U);
				if(authToken==null){
					authToken=request.y().Q("@"+Plt.N);
					tokenInPath=request.y().A().IndexOf("@"+Plt.N)>0;
				}if(authToken==null){
					authToken=G(request);
					if(authToken!=null)
						tokenInPath=true;
				}
			}if(authToken==null)
				authToken=c.bdp.g;
			// user is only assigned from the request, so a non-empty user here also means request
			// is not null, which the role loop relies on.
			if(users!=null&&!Plh.c(user)){
				authorized=oU.ne(user,oU.u(users,true,new char[]{',',';',' ','\t','\n'},true,
					true));
			}if(roleList!=null&&!authorized&&!Plh.c(user)){
				for(int q=0;q<roleList.Length;q++){
					if(request.p(roleList[q])){
						authorized=true;break;
					}
				}
			}if(tokenList!=null&&!authorized&&!Plh.c(authToken)){
				for(int q=0;q<tokenList.Length;q++){
					if(authToken.Equals(tokenList[q])){
						authorized=true;break;
					}
				}
			}if(!authorized){
				// The processor runs in a sub-context whose bdp is a PlS.o copy with O cleared.
				PNE subContext=c.o(c.q(),c.Q,c.bdy);
				subContext.bdp=PlS.o(c.bdp);
				subContext.bdp.O=null;
				PvS processor=new PvX(subContext);
				string relativePath=Plh.cQ(filePath);
				string rootPath=Plh.cQ(c.bdp.U);
				// The root prefix is trimmed by its length only when it occurs in the file path
				// and is shorter than it.
				if(relativePath.IndexOf(rootPath)!=-1&&rootPath.Length<relativePath.Length)
					relativePath=PAM.G(relativePath,rootPath.Length);
				PNk input=processor.li();
				input.Qm(Plt.D,user);
				input.Qm(Plt.C,"");
				if(request!=null){
					input.Qm(Plt.O,request.y().P());
					input.Qm(Plt.Y,request.y().X());
				}else{
					input.Qm(Plt.O,c.I().P(""));
				}input.Qm(Plt.x,relativePath);
				input.Qm(Plt.N,authToken);
				input.Qm(Plt.R,users);
				input.Qm(Plt.t,roles);
				// Only the first result row counts; its message and detail are kept for D() and
				// G() even when status is not "true".
				PNk[] results=processor.BS(PNS.O,input,processor.lY());
				if(results!=null&&results.Length>0){
					PNk row=results[0];
					string status=row.lg(Plt.b);
					resultMessage=row.lg(Plt.A);
					resultDetail=row.lg(Plt.S);
					if(status!=null&&PAM.I(status,"true")){
						authorized=true;
					}
				}
				// For a header "Basic xyz", xyz is decoded by Plh.cr and split at the first colon,
				// so "ann:p:w" gives user "ann" and password "p:w".
				if(!authorized){
					string password="";
					string loginUser=user;
					string scheme="";
					if(request!=null){
						PRl headers=c.I("");
						string authHeader=headers.P("Authorization");
						if(authHeader!=null&&authHeader.Length>0){
							string[] parts=PAM.T(authHeader," ");
							if(parts.Length>1){
								scheme=parts[0];
								string credentials=parts[1];
								if(scheme.ToLower().Equals("basic")){
									loginUser=Plh.cr(credentials);
									int colon=loginUser.IndexOf(':');
									if(colon>=0){
										password=PAM.G(loginUser,colon+1);
										loginUser=PAM.vO(loginUser,0,colon);
									}
								}
							}
						}
					}if(!Plh.c(loginUser)||!Plh.c(authToken)){
						PNk loginInput=processor.li();
						loginInput.Qm(Plt.D,loginUser);
						loginInput.Qm(Plt.G,password);
						loginInput.Qm(Plt.e,scheme);
						loginInput.Qm(Plt.N,authToken);
						// Concatenating a bool yields "True" or "False".
						loginInput.Qm(Plt.i,tokenInPath+"");
						results=processor.BS(PNS.v,loginInput,processor.lY());
						if(results!=null&&results.Length>0){
							PNk row=results[0];
							string status=row.lg(Plt.b);
							resultMessage=row.lg(Plt.A);
							resultDetail=row.lg(Plt.S);
							if(status!=null&&PAM.I(status,"true")){
								if(request!=null){
									user=request.i();
								}
								// The login row's user is used only when the request supplies
								// none.
								if(Plh.c(user)){
									user=row.lg(Plt.D);
								}
							}
						}
					}
					// The re-check repeats the first query but without the Plt.N token field.
					if(!Plh.c(user)||!Plh.c(authToken)){
						input=processor.li();
						input.Qm(Plt.D,user);
						input.Qm(Plt.C,"");
						if(request!=null){
							input.Qm(Plt.O,request.y().P());
							input.Qm(Plt.Y,request.y().X());
						}else{
							input.Qm(Plt.O,c.I().P(""));
						}input.Qm(Plt.x,relativePath);
						input.Qm(Plt.R,users);
						input.Qm(Plt.t,roles);
						results=processor.BS(PNS.O,input,processor.lY());
						if(results!=null&&results.Length>0){
							PNk row=results[0];
							string status=row.lg(Plt.b);
							resultMessage=row.lg(Plt.A);
							resultDetail=row.lg(Plt.S);
							if(status!=null&&PAM.I(status,"true")){
								authorized=true;
							}
						}
					}
				}
			}if(authorized&&!Plh.c(user)){
				PRj mirorelItem=(PRj)c.e.s("_mirorel");
				mirorelItem.R=user;
			}if(!authorized&&request!=null){
				PRl headers=c.I("");
				headers.QC("WWW-Authenticate","Basic realm=\"EvdeFen Web Server\"");
				PRl response=c.I("_response");
				if(Plh.c(user)){
					response.QC("statuscode","401");
					response.QC("statusdescription","Unauthorized.");
					request.b().f(401,"Unauthorized.");
				}else{
					response.QC("statuscode","403");
					response.QC("statusdescription","Forbidden.");
					request.b().f(403,"Forbidden.");
				}
			}return authorized;}public string D(){return resultMessage;}
		public string G(){return resultDetail;}
		/// <summary>
		/// Only a PRW handler is taken as the else branch; other elements are ignored.
		/// </summary>
		public void lO(PdY element){if(element.bmu is PRW){node.j(element);elseHandler=(PRW)element.bmu;}}
		public static string G(PNl request){string token,fullPath,basePath,rest;string[] segments;
			if(request==null)return null;token=null;fullPath=request.y().T();basePath=request.y().D();
			rest=PAM.G(fullPath,basePath.Length);if(rest.Length>1){
			segments=PAM.T(rest,"/");foreach(string segment in segments){if(segment.StartsWith("@")&&segment.Length>1){token=PAM.G(segment,1);break;}	}}
			return token;
		}public void JS(PlN writer){
			if(bfh==0)
				throw new IM("mirorel:compile","The file MIRORELRestrictKeyWord only "
					+"should be compiled via MIRORELRootKeyWord.");
			// Writers other than Plg only receive the tag name.
			if(writer is Plg){WriteBlock((Plg)writer);}else{	writer.D("mirorel:restrict");}}
		private void WriteBlock(Plg writer){PCk children;PAY items;PdY child;PvQ handler;
			if(node!=null)
				writer.P(node).G();
			// Emits an if statement that builds a MIRORELRestrictKeyWord from the stored
			// expressions and calls isAuthorized, then the children's code, an optional else part
			// and the closing brace.
			writer.k("if (");
			writer.M("MIRORELRestrictKeyWord",
					new object[]{bfh,
					userExpr,roleExpr,authTokenExpr,
					a,
					"getFileBeingParsed()"})
				.k(".isAuthorized(");
			writer.E().k(")) {").G().u();
			children=node.s();
			items=children.P();
			while(items.Kv()){
				child=(PdY)items.KB();
				handler=(PvQ)child.bmu;
				if(handler!=null)
					handler.JS(writer);
			}
			if(elseHandler!=null){
				writer.c().k("} else {").G().u();
				elseHandler.JS(writer);
			}
			writer.c().k("}").G();
		}
		public string R(PlN writer){string code;
			if(bfh==1)throw new IM("mirorel:compile","The block MIRORELRestrictKeyWord only "
					+"should not be compiled via compileInit.");
			// Header form returns the init code written by WriteInit; other writers get the tag
			// name and a null result.
			if(writer is Plg){
					code=WriteInit((Plg)writer);}else{	writer.D("mirorel:restrict");	code=null;}
			return code;
		}
		private string WriteInit(Plg writer){string code;
			if(node!=null)
				writer.P(node).G();
			// The returned string is whatever writer.u produces for the constructor call, so
			// callers can refer to the created object.
			code=writer.u("MIRORELRestrictKeyWord",
					new object[]{bfh,
					userExpr,roleExpr,authTokenExpr,
					a,
					"getFileBeingParsed()"});
			writer.k();
			return code;
		}public void A(string path){filePath=path;}
	}
}
