/*
 * Picks the report fetcher for a request: V hands it to JJQ when reportFilter is empty per po.eX
 * and to JJS otherwise. X is the only callback with a body, collecting the values of a fixed set
 * of cookie names into bth; every other callback ignores its arguments.
 */
namespace rfo170L {
internal class JJv : cm, l, f {
public static string J="https://login.salesforce.com/";
public crt bth;
public string R(){
string info="<rsb:info desc='Get the custom report.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='reportId'  desc='The ID of the report.' required='true'/><input name='reportUrl' desc='The base report url of the report, like: https://na2.salesforce.com/' /><output name=*          desc='Output the records in report.' /></rsb:info>";
return info;
}
public void V(cQo request) {
// The choice rests only on reportFilter, and request.Wp() is forwarded with the new handler either
// way.
if (po.eX(request.WY("reportFilter"))) {
request.TO(new JJQ(),request.Wp());
}
else {
request.TO(new JJS(),request.Wp());
};
}
bool IsSessionCookie(string name) {
// Case-sensitive match against a fixed list of nine cookie names; any other name returns false.
if (name.Equals("rememberUn") || name.Equals("com.salesforce.LocaleInfo") || name.Equals("oinfo") || name.Equals("sfdc_lv2") || name.Equals("disco") || name.Equals("sid") || name.Equals("sid_Client") || name.Equals("clientSrc") || name.Equals("inst")) {
return true;
};
return false;
}
public void W(int code,string text){
}
public void W(string text,int code,string detail){
}
public void F(int code,string text){
}
public void p(int code){
}
public void p(int code,string text){
}
public void j(string name,string value){
}
public void F(int code,string text,string detail){
}
public void u(string text,bool[] flags){
}
public void X(string name,string value,string domain,string path,string expires,bool secure){
// Only listed names are kept, and a name already in bth is not replaced, so the first value seen
// for each cookie stays.
if (IsSessionCookie(name)) {
if (!bth.ContainsKey(name)) {
bth.N(name,value);
};
};
}
public void O(byte[] certificate,string subject,string issuer,string status,bool[] accept){
}
public void j(string text){
}
public void u(int code){
}
public void p(string text,int code,string detail){
}
public void O(int kind,long count,int percent,byte[] data){
}
}

}
