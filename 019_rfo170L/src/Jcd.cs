/*
 * Signs in to an enterprise SOAP endpoint and sends create, update, upsert, delete, query and
 * getDeleted calls through the SOAP client held in S. Session state lives in fields: x holds the
 * server URL, h the session ID and bta the metadata URL. Before a call, i takes these values from
 * the item, reuses cached ones, or logs in through y. J builds the request body with U (one
 * record) or t (one sObjects element per row), adds session and option headers, sends it, and
 * parses the reply, gathering error text in btb. The document overloads of J flatten an XML reply
 * into item outputs, and q closes an async job using the same session.
 */
using System;
namespace rfo170L{internal class Jcd:ct,cG{internal Jmw S=null;
internal string A="";
internal string h="";
internal string x="";
internal string bta="";
/// <summary>
/// btb collects status codes and messages across one J call; btd marks that at least one result
/// carried a status code; btc decides whether that ends in an exception.
/// </summary>
internal crZ btb=new crZ();
internal bool btc=false;
internal bool btd=false;
bool skipBatchContent=false;
public Jcd(){o="";
g(false);
}
/// <summary>
/// Logs in with user and password and stores the server URL, session ID and metadata URL; it throws
/// LoginException on a fault, an empty reply or missing credentials.
/// </summary>
internal void y(cQo item){
string error=null;
if(this.S==null){
this.S=new Jmw(item);
}
string user=item.WY("user");
string password=item.WY("password");
// An access token is appended to the password, so password "pw" with token "tok" is sent as
// "pwtok".
if(!po.eX(item.WY("accesstoken"))){
password+=item.WY("accesstoken");
}
if(!po.eX(user)&&!po.eX(password)){
this.S.t("username",user);
this.S.t("password",password);
this.S.y("login");
this.S.M("urn:enterprise.soap.sforce.com");
this.S.Z(item.WY("loginurl"));
this.S.N("/soapenv:Envelope/soapenv:Body/loginResponse/result");
this.S.h();
string response=this.S.x();
Jx parser=new Jx(item);
crt mappings=new crt();
// Both the success fields and the fault fields are mapped, so a single parse tells the two
// outcomes apart by whether "errorcode" is present.
mappings.N("/soapenv:Envelope/soapenv:Body/loginResponse/result/sessionId","sessionid");
mappings.N("/soapenv:Envelope/soapenv:Body/loginResponse/result/serverUrl","serverUrl");
mappings.N("/soapenv:Envelope/soapenv:Body/loginResponse/result/metadataServerUrl","metadataServerUrl");
mappings.N("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode","errorcode");
mappings.N("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring","exceptionMessage");
parser.a(mappings,new ccY<string>(),false);
parser.i(response);
ccY<cSp> records=parser.k();
if(records.g()>0){
cSp record=records.mE(0);
if(record.FO("errorcode")!=null){
error=record.FO("exceptionMessage");
}
else{
this.x=record.FO("serverurl");
h=record.FO("sessionid");
bta=record.FO("metadataServerUrl");
}
}
else{
// No record at all means the reply matched neither the result path nor the fault path.
error="Unable to login. Please check the Login Url.";
}
// q and r are copied from S before S.o() runs, and before any LoginException is thrown.
base.q=this.S.i();
r=this.S.e();
this.S.o();
}
else{
error="Login failed: You must provide a user and password to login.";
}
if(error!=null){
throw JmH.d("LoginException",error,new object[]{});
}
}
/// <summary>
/// The session is settled first, because x is the endpoint for the call and h goes into the session
/// header; an unknown action throws SoapException before anything is sent.
/// </summary>
public void J(cQo item,string action,string objectName){
this.i(item);
this.S.M("urn:enterprise.soap.sforce.com");
this.S.g("");
this.S.Z(this.x);
string headers;
string resultPath=null;
bool hasRowValues=false;
if(action.Equals("add")){
// hasRowValues is true when any new:* field has at least one value, which selects the per-row
// builder t; otherwise raw XMLBatchContent or the single-record builder U is used.
foreach(string field in item.Wp().FT("new:*")){
if(item.WD(field)>0){
hasRowValues=true;
break;
}
}
this.S.y("create");
if(hasRowValues){
t(item,objectName);
}
else if(!po.eX(item.WY("XMLBatchContent"))&&!skipBatchContent){
this.S.e(item.WY("XMLBatchContent"));
}
else{
U(item,objectName);
}
resultPath="/soapenv:Envelope/soapenv:Body/createResponse/result";
}
else if(action.Equals("update")){
this.S.y("update");
// Exactly one id sends a single record through U with that Id; any other count goes through t,
// which checks that the ids line up with the rows.
if(item.WD("id")==1){
this.S.e("<ns:Id>"+item.WY("id")+"</ns:Id>");
U(item,objectName);
}
else{
t(item,objectName);
}
resultPath="/soapenv:Envelope/soapenv:Body/updateResponse/result";
}
else if(action.Equals("upsert")){
foreach(string field in item.Wp().FT("new:*")){
if(item.WD(field)>0){
hasRowValues=true;
break;
}
}
this.S.y("upsert");
this.S.w("externalIDFieldName",item.WY("externalidcolumn"));
if(hasRowValues){
t(item,objectName);
}
else{
U(item,objectName);
}
resultPath="/soapenv:Envelope/soapenv:Body/upsertResponse/result";
}
else if(action.Equals("delete")){
this.S.y("delete");
// Each id value becomes its own "ids" parameter, so three ids delete three records in one call.
for(int index=0;index<item.WD("id");index++){
this.S.t("ids",item.Xz("id",index));
}
resultPath="/soapenv:Envelope/soapenv:Body/deleteResponse/result";
}
else if(action.Equals("query")){
this.S.y("query");
// The batch size is appended to whatever headers S already holds instead of replacing them.
if(!po.eX(item.WY("batchsize"))){
headers=this.S.w();
headers=headers+"<QueryOptions><batchSize>"+item.WY("batchsize")+"</batchSize></QueryOptions>";
this.S.c(headers);
}
this.S.t("queryString",item.WY("query"));
resultPath="/soapenv:Envelope/soapenv:Body/queryResponse/result/records";
}
else if(action.Equals("getDeleted")){
this.S.y("getDeleted");
this.S.t("sObjectType",objectName);
this.S.t("startDate",item.WY("startdate"));
this.S.t("endDate",item.WY("enddate"));
resultPath="/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords";
}
else{
throw JmH.d("SoapException","Invalid action type.",new object[]{});
}
this.S.A("urn:enterprise.soap.sforce.com");
headers=this.S.w();
headers=headers+"<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>"+h+"</sessionId></SessionHeader>";
// The AllOrNone header is only added when po.em reads the flag as true, so its inner value is
// always "true".
if(!po.eX(item.WY("AllOrNone"))&&po.em(item.WY("AllOrNone"),false)){
headers=headers+"<AllOrNoneHeader><allOrNone>"+(po.em(item.WY("AllOrNone"),false)?"true":"false")+"</allOrNone></AllOrNoneHeader>";
}
this.S.c(headers);
this.S.h();
string response=this.S.x();
// Error state is reset per call so errors from an earlier call are not reported again;
// throwsoaperrors falls back to true through po.em's second argument.
btb=new crZ();
btd=false;
btc=po.em(item.WY("throwsoaperrors"),true);
Jx parser=new Jx(item);
parser.U(this);
parser.r(response,null,resultPath,true);
// Collected messages are thrown as one mu only when an error was seen and throwing is enabled;
// otherwise per-record errors stay in the outputs.
if(btd&&btc){
throw new mu(btb.ToString());
}
base.q=this.S.i();
r=this.S.e();
this.S.o();
}
public void OK(ccY<cSp> records){
}
/// <summary>
/// With a status code and throwing enabled, "code:message. " is appended to btb, e.g. code X and
/// message m give "X:m. ". All other records go to item.WD().
/// </summary>
public void OR(cQo item){
cSp record=item.Wj();
string statusCode=record.FO("errors_statuscode");
if(statusCode!=null&&btc){
btd=true;
btb.FV(statusCode);
string message=record.FO("errors_message");
if(!po.eX(message)){
btb.FV(":").FV(message);
}
btb.FV(". ");
}
else{
item.WD();
}
}
/// <summary>
/// Builds one record from the new:* fields; the element name comes from crd.J(field,4), where 4
/// matches the length of "new:".
/// </summary>
public void U(cQo item,string objectName){
this.S.A("sObjects","xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:"+objectName+"' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'");
string[] fields=item.Wp().FT("new:*");
fields=po.az(fields);
foreach(string field in fields){
string name=po.eF(crd.J(field,4));
// A field whose value po.eX flags is sent as fieldsToNull; fields ending in "__r" are written as
// given, the rest pass through po.ar.
if(po.eX(item.WY(field))){
this.S.e("<ns:fieldsToNull>"+name+"</ns:fieldsToNull>");
}
else{
string value=field.EndsWith("__r")?item.WY(field):po.ar(item.WY(field));
this.S.e("<ns:"+name+">"+value+"</ns:"+name+">");
}
}
// fileData wins over file; a file path is read and Base64-encoded by d before it is written as
// Body.
if(!po.eX(item.WY("fileData"))){
this.S.e("<ns:Body>"+item.WY("fileData")+"</ns:Body>");
}
else if(!po.eX(item.WY("file"))){
this.S.e("<ns:Body>"+this.d(item,item.WY("file"))+"</ns:Body>");
}
}
/// <summary>
/// rowCount is the largest value count among new:* fields: with one field holding 3 values and
/// another holding 2, three sObjects are written and the second field is skipped on the third row.
/// </summary>
public void t(cQo item,string objectName){
string[] fields=item.Wp().FT("new:*");
bool[] isRelation=new bool[fields.Length];
int rowCount=0;
for(int index=0;index<fields.Length;index++){
if(item.WD(fields[index])>rowCount){
rowCount=item.WD(fields[index]);
}
isRelation[index]=fields[index].EndsWith("__r");
}
bool withIds=false;
int idCount=item.WD("id");
// A single id is not written per row; more than one id must equal rowCount, so 3 rows with 2 ids
// throw QueryException.
if(idCount>1){
if(idCount==rowCount){
withIds=true;
}
else{
throw JmH.d("QueryException","The number of input rows does not match the number of input id\'s! Please make sure that there is an id for each updated row.",new object[]{});
}
}
for(int row=0;row<rowCount;row++){
this.S.e("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:"+objectName+"' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");
if(withIds){
this.S.e("<ns:Id>"+item.Xz("id",row)+"</ns:Id>");
}
for(int index=0;index<fields.Length;index++){
if(item.WD(fields[index])<=row){
continue;
}
string field=fields[index];
string name=po.eF(crd.J(field,4));
// An empty cell is left out unless the matching "null:" field holds "true" for that row, which
// turns it into fieldsToNull.
if(po.eX(item.Xz(field,row))){
string nullKey="null:"+crd.J(field,4);
if(item.WD(nullKey)>row&&!po.eX(item.Xz(nullKey,row))&&item.Xz(nullKey,row).Equals("true")){
this.S.e("<ns:fieldsToNull>"+name+"</ns:fieldsToNull>");
}
}
else{
string value=isRelation[index]?item.Xz(field,row):po.ar(item.Xz(field,row));
this.S.e("<ns:"+name+">"+value+"</ns:"+name+">");
}
}
this.S.e("</sObjects>");
}
if(!po.eX(item.WY("fileData"))){
this.S.e("<ns:Body>"+item.WY("fileData")+"</ns:Body>");
}
else if(!po.eX(item.WY("file"))){
this.S.e("<ns:Body>"+this.d(item,item.WY("file"))+"</ns:Body>");
}
}
public string d(cQo item,string path){
byte[] content=po.y(item,path);
return System.Convert.ToBase64String(content);
}
/// <summary>
/// Loops until crc.w() reaches the start value plus the argument, calling po.J with 50 each pass.
/// </summary>
public void w(int milliseconds){
long deadline=crc.w()+milliseconds;
while(crc.w()<deadline){
po.J(this,50,true);
}
}
/// <summary>
/// Sets the async job's state to Closed. The job URL uses the part of x before "/Soap/", the text
/// between "/c/" and the last "/", and the job ID. http.o() runs in finally even when the request
/// throws.
/// </summary>
public string q(string jobId){
string response="";
i(a);
string body="<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>";
cQ http=new cQ(a.Wp());
try{
http.x(body);
http.o("1.0");
http.v("application/xml; charset=UTF-8");
http.M("X-SFDC-Session",h);
string url=crd.l(this.x,0,this.x.IndexOf("/Soap/"))+"/async/"+crd.l(this.x,this.x.IndexOf("/c/")+3,this.x.LastIndexOf("/"))+"/job/"+jobId;
response=http.k(url);
}
finally {
http.o();
}
return response;
}
/// <summary>
/// serverurl and sessionid given together in the item replace the cached session; otherwise y logs
/// in only when h or x is still unset.
/// </summary>
protected internal void i(cQo item){
if(this.S==null){
this.S=new Jmw(item);
}
if(!po.eX(item.WY("serverurl"))&&!po.eX(item.WY("sessionid"))){
x=item.WY("serverurl");
h=item.WY("sessionid");
}
else if(po.eX(h)||po.eX(x)){
y(item);
}
S.o();
}
protected internal void d(cQo item,JNw document,string path){
J(item,document,path,path,"");
}
/// <summary>
/// Walks children by 1-based paths such as path/[1]; leaves store document.o() under prefix plus
/// document.y(). The prefix grows with "_" only once the current node is at or below the root by
/// last "/" position, and item.WD() runs after the root's children.
/// </summary>
protected internal void J(cQo item,JNw document,string path,string rootPath,string prefix){
document.Qs(path);
bool belowRoot=document.h().LastIndexOf("/")>=rootPath.LastIndexOf("/");
int childCount=document.v();
for(int index=0;index<childCount;index++){
string childPath=path+"/["+(index+1)+"]";
document.Qs(childPath);
if(document.v()>0){
string childPrefix=prefix;
if(belowRoot){
childPrefix=prefix+document.y()+"_";
}
J(item,document,childPath,rootPath,childPrefix);
}
else{
item.TR(prefix+document.y(),document.o());
}
document.Qs(path);
}
if(document.h().LastIndexOf("/")==rootPath.LastIndexOf("/")){
item.WD();
}
}
/// <summary>
/// SSL output descriptors shared by the help text of derived calls, such as Jcf.R.
/// </summary>
public static string o="<output name=ssl:issuer          desc=\'The issuer of the SSL certificate.\' /><output name=ssl:subject         desc=\'The subject of the SSL certificate.\' /><output name=ssl:effectivedate    desc=\'A date before which the certificate is not valid.\'/><output name=ssl:expirationdate   desc=\'A date after which the certificate is not valid.\'/><output name=ssl:issuer           desc=\'The issuer of the SSL certificate.\' /><output name=ssl:publickey        desc=\'The public key of the certificate.\'/><output name=ssl:serialnum        desc=\'The serial number of the certificate encoded as a String.\'/><output name=ssl:status#          desc=\'Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.\'/><output name=ssl:subject          desc=\'The subject of the SSL certificate.\' />";
}
}
