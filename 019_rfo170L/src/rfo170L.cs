/*
 * Builds a SOAP request, sends it, and turns the XML reply into rows of columns. Jmw gathers the
 * header, body pieces, namespaces and HTTP headers through its setters, assembles them in
 * BuildEnvelope, and posts them in t(target). In streaming mode the reply reaches the parser chunk
 * by chunk through O(kind,...), and the parser calls back T, Om and X as elements open, carry text
 * and close. Those callbacks share currentPath, the open row and the relation stack, and queue
 * finished rows in bufferedRows for o(cQo) to hand on. JmS and Jmt check the inputs for an update
 * and an upsert call before passing them to the inherited J, and JmG writes text into a fresh
 * folder and collects the bytes a JNp reader produces from it.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.IO;

namespace rfo170L {
/// <summary>
/// Holds the state of one SOAP exchange and also acts as the parser's handler. N(path) must come
/// before P(true), because P calls EndsWith on recordPath and would throw if it were still null.
/// </summary>
internal class Jmw: l, f, JH{
bool parseRelationships;
/// <summary>
/// Relationship names from PV, stored under lowercased keys. T and PushRelation look names up in
/// lowercase.
/// </summary>
cJJ<String,String> relationshipMap;
cQo context=null;
/// <summary>
/// The element path whose elements each open a row. T and X compare it with the full currentPath
/// text.
/// </summary>
String recordPath=null;
String response="";
byte[] attachment=null;
crp values=new crp();
String soapHeader=null;
String customBody=null;
String soapNamespace=null;
String address=null;
String url=null;
String operation=null;
crp rawElements=new crp();
crp bodyElements=new crp();
crp leadingElements=new crp();
crp wrapperElements=new crp();
crt namespaces=new crt();
crt httpHeaders=new crt();
JNQ parser=null;
crt attributes=null;
crZ currentPath=new crZ();
crp currentRow=null;
crp childRow=null;
String currentColumn=null;
String columnMapping=null;
crZ text=new crZ();
bool collectingText=false;
/// <summary>
/// Column name to index, shared by every row. This keeps the same column at the same position
/// across rows.
/// </summary>
crt columnIndexes=new crt();
crt mappedColumns=new crt();
int nextColumnIndex=-1;
crY relationStack=null;
/// <summary>
/// Child-record rows of the current record. X merges the parent's values into them and queues them
/// in place of the parent row.
/// </summary>
crp pendingRows=null;
crp bufferedRows=null;
String totalSize=null;
String done=null;
String queryLocator=null;
/// <summary>
/// An error caught inside a parser callback is kept here and thrown by t after the request returns,
/// not from inside the callback.
/// </summary>
mw pendingException=null;
mi decoder=null;
bool inChildRecords=false;
/// <summary>
/// Counts queued rows so that QueueRow forwards rows early only on the first one.
/// </summary>
int flushCount=0;
bool streaming=false;
bool skipRow=false;
bool skipRelationshipRows=false;
bool relationshipFound=false;
bool rowsPushed=false;
/// <summary>
/// The constructor calls o() so the element lists, maps and parse state exist before any setter or
/// request uses them.
/// </summary>
public Jmw(cQo q){
context=q;
this.o();
}
/// <summary>
/// Clears the request parts and the parse state so the instance can build a new call. recordPath,
/// parseRelationships, httpHeaders, values and attachment are not touched here.
/// </summary>
public void o(){
g("");
this.c("");
y("");
M("");
bodyElements=new crp();
leadingElements=new crp();
rawElements=new crp();
wrapperElements=new crp();
this.Z("");
response="";
namespaces=new crt();
attributes=new crt();
streaming=false;
relationshipMap=new cJJ<String,String>();
queryLocator=null;
currentPath=new crZ();
currentRow=null;
childRow=null;
currentColumn=null;
text=new crZ();
collectingText=false;
relationStack=new crY();
nextColumnIndex=0;
pendingRows=new crp();
bufferedRows=new crp();
}
/// <summary>
/// When J() returns a custom body, that body goes into SOAP-ENV:Body as given. Otherwise the body
/// is one element named after the operation, with soapNamespace as its xmlns. Inside it come the
/// leading elements, the wrapper start tags, the body elements, the raw fragments and then the
/// wrapper end tags. For example, operation "delete" with body element ("ids","7") gives &lt;delete
/// xmlns="..."&gt;...&lt;ids&gt;7&lt;/ids&gt;&lt;/delete&gt;.
/// </summary>
private String BuildEnvelope(){
crZ envelope=new crZ();
envelope.FV("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
// Only the "merge" operation adds the xsi namespace declaration to the envelope start tag.
// operation must not be null here, which o() ensures by setting it to "".
if(operation.Equals("merge")){
envelope.FV("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"");
}
else{
envelope.FV("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"");
}
// Each stored prefix becomes an xmlns attribute. A prefix for which po.eX holds gets no colon and
// so is written as plain xmlns, which is how A(uri) and U with an empty prefix declare the default
// namespace.
crQ prefixes=namespaces.t();
while(prefixes.FF()){
String prefix=(String)prefixes.FW();
envelope.FV(" xmlns");
if(!po.eX(prefix)){
envelope.FV(":");
envelope.FV(prefix);
}
envelope.FV("=\"");
envelope.FV((String)namespaces.t(prefix));
envelope.FV("\"");
}
envelope.FV(">");
if(!po.eX(soapHeader)){
envelope.FV("<SOAP-ENV:Header>");
envelope.FV(soapHeader);
envelope.FV("</SOAP-ENV:Header>");
}
envelope.FV("<SOAP-ENV:Body>");
if(!po.eX(J())){
envelope.FV(J());
}
else{
envelope.FV("<");
envelope.FV(operation);
envelope.FV(" xmlns=\"");
envelope.FV(soapNamespace);
envelope.FV("\">");
// Each item is a single-entry map, so the first key is the element name and its entry is the
// value.
crQ items=leadingElements.s();
while(items.FF()){
crt item=(crt)items.FW();
crQ keys=item.t();
String name=(String)keys.FW();
String value=(String)item.t(name);
// An element whose value is null or "" is left out entirely, not written as an empty tag.
if(value!=null&&!value.Equals("")){
envelope.FV("<");
envelope.FV(name);
envelope.FV(">");
envelope.FV(po.ar(value));
envelope.FV("</");
envelope.FV(name);
envelope.FV(">");
}
}
// Wrapper tags open here and close after the raw fragments. attrs is copied into the start tag as
// given.
items=wrapperElements.s();
while(items.FF()){
crt item=(crt)items.FW();
crQ keys=item.t();
String tag=(String)keys.FW();
String attrs=(String)item.t(tag);
envelope.FV("<");
envelope.FV(tag);
if(!po.eX(attrs)){
envelope.FV(" ");
envelope.FV(attrs);
}
envelope.FV(">");
}
items=bodyElements.s();
while(items.FF()){
crt item=(crt)items.FW();
crQ keys=item.t();
String name=(String)keys.FW();
String value=(String)item.t(name);
if(value!=null&&!value.Equals("")){
envelope.FV("<");
envelope.FV(name);
envelope.FV(">");
envelope.FV(po.ar(value));
envelope.FV("</");
envelope.FV(name);
envelope.FV(">");
}
}
// Raw fragments are added without passing through po.ar, unlike the values of leading and body
// elements.
items=rawElements.s();
while(items.FF()){
String raw=(String)items.FW();
envelope.FV(raw);
}
items=wrapperElements.s();
while(items.FF()){
crt item=(crt)items.FW();
crQ keys=item.t();
String tag=(String)keys.FW();
envelope.FV("</");
envelope.FV(tag);
envelope.FV(">");
}
envelope.FV("</");
envelope.FV(operation);
envelope.FV(">");
}
envelope.FV("</SOAP-ENV:Body>");
envelope.FV("</SOAP-ENV:Envelope>");
String result=envelope.ToString();
return result;
}
/// <summary>
/// Turning streaming on creates a new parser with this object as its handler and trims one trailing
/// slash from recordPath. For example, "/a/records/" becomes "/a/records", so it can equal the path
/// T builds. It also resets values, bufferedRows and the decoder. Turning it off only clears the
/// flag.
/// </summary>
public void P(bool enabled){
streaming=enabled;
if(enabled){
parser=new JNQ();
parser.M(this);
parser.r(false);
parser.w(false);
parser.e("CacheContent=false");
parser.e("CheckPendingException=false");
if(recordPath.EndsWith("/")){
int length=recordPath.Length;
recordPath=crd.l(recordPath,0,length-1);
}
values=new crp();
bufferedRows=new crp();
decoder=new mi();
}
}
public void l(String mapping){
columnMapping=mapping;
}
/// <summary>
/// Sends the request with a null target.
/// </summary>
public void h(){
t((String)null);
}
/// <summary>
/// Sends the request to the url returned by c(), using the context's connection settings and
/// target. It throws at once if no context was supplied.
/// </summary>
public void t(String target){
if(context==null){
throw JmH.d("SoapException","Internal MelmeTro error: ctx is null in call to ExecSoapService",new object[0]);
}
cQ http=new cQ(context.Wp(),target);
try{
crQ names=httpHeaders.t();
while(names.FF()){
String name=(String)names.FW();
String value=(String)httpHeaders.t(name);
http.M(name,value);
}
// The custom headers are cleared once copied, so they apply to this one request only.
httpHeaders.Clear();
// The SOAPAction header joins the namespace and the operation. For example, "urn:x" and "query"
// give "urn:x/query".
http.M("SOAPAction",soapNamespace+"/"+operation);
http.v("text/xml; charset=utf-8");
http.x(BuildEnvelope());
try{
if(streaming){
// Registering this object lets the reply chunks reach O(kind,...) and through it the parser, while
// the request is still running.
http.y((l)this);
}
http.k(this.c());
// After the call returns, currentPath should be back to empty. Anything left in it means the reply
// ended inside an element.
if(currentPath.J()!=0){
throw JmH.d("SoapException",po.am("The response received from Salesforce was invalid. XPath: {0}",new String[]{currentPath.ToString()}),new object[0]);
}
}
catch(mu error){
// On an mu with a message, the reply body is parsed for the SOAP faultstring, and that text is
// thrown. If that parse fails, the original message is thrown again.
if(!po.eX(error.J())){
JNQ faultParser=new JNQ();
faultParser.r(true);
faultParser.w(true);
try{
faultParser.N(http.s());
faultParser.J();
faultParser.s("/soapenv:envelope/soapenv:body/soapenv:fault/faultstring");
}
catch(Exception){
throw new mu(error.J());
}
throw new mu(faultParser.h());
}
}
// Without streaming, the whole reply text is kept for x().
if(!streaming){
response=http.s();
}
// Errors that parser callbacks stored during the request are thrown only now, after the exchange
// has finished.
if(pendingException!=null){
throw pendingException;
}
}
finally{
// Unless http.q() reports true, http.o() runs, even when an exception is leaving the method.
if(!http.q()){
http.o();
}
}
}
/// <summary>
/// Hands each buffered row to the context field: a new row object from Wj gets the values and the
/// column mapping built by k, then WD is called and rowsPushed is set. An mw stops the loop and is
/// swallowed. The buffer is cleared in every case, so rows not yet handed on are dropped.
/// </summary>
public void o(cQo q){
crt mapping=this.k(columnMapping);
try{
for(int index=0;index<bufferedRows.t();index++){
cSp row=context.Wj();
((cSH)(object)row).FQ(true);
((cSH)(object)row).FF((crp)bufferedRows.x(index));
((cSH)(object)row).FW(mapping);
rowsPushed=true;
context.WD();
}
}
catch(mw){
}
bufferedRows.Clear();
}
/// <summary>
/// Parses the mapping text in the form "col=alias;col2=alias2" into an alias map and applies it to
/// the known column indexes. For example, "name=acct" makes the column seen as "Name" appear as
/// "acct" with its original index.
/// </summary>
public crt k(String mapping){
crt aliases=new crt();
if(!po.eX(mapping)){
String[] pairs=po.V(mapping,true,";");
foreach(String pair in pairs){
String[] parts=po.V(pair,true,"=");
aliases.N(parts[0],parts[1]);
}
}
crt mapped=MapColumns(columnIndexes,aliases);
return mapped;
}
/// <summary>
/// Body element, written inside the operation element after the wrappers open.
/// </summary>
public void t(String name,String value){
crt element=new crt();
element.N(name,value);
bodyElements.Add(element);
}
/// <summary>
/// Leading element, written before the wrapper start tags.
/// </summary>
public void w(String name,String value){
crt element=new crt();
element.N(name,value);
leadingElements.Add(element);
}
public void e(String raw){
rawElements.Add(raw);
}
public void A(String tag,String attrs){
crt element=new crt();
element.N(tag,attrs);
wrapperElements.Add(element);
}
/// <summary>
/// An empty prefix is stored under "", which BuildEnvelope writes as the default namespace.
/// </summary>
public void U(String prefix,String uri){
if(!po.eX(prefix)){
namespaces.N(prefix,uri);
}
else{
namespaces.N("",uri);
}
}
public void A(String uri){
namespaces.N("",uri);
}
public void N(String path){
recordPath=path;
}
public String x(){
String result=response;
return result;
}
public String w(){
String result=soapHeader;
return result;
}
public void c(String header){
soapHeader=header;
}
public String J(){
String result=customBody;
return result;
}
public void b(String body){
customBody=body;
}
public void y(String name){
operation=name;
}
public void M(String uri){
soapNamespace=uri;
}
public void g(String value){
this.address=value;
}
public String c(){
String result=url;
return result;
}
public void Z(String value){
url=value;
}
public crp i(){
crp result=values;
return result;
}
public byte[] e(){
byte[] result=attachment;
return result;
}
/// <summary>
/// String keys are lowercased and then swapped for their alias when one exists. Other keys are kept
/// as they are. The entries go into the mappedColumns field, which is never cleared, so entries
/// from earlier calls remain and that same map is returned. A null index map gives null.
/// </summary>
private crt MapColumns(crt indexes,crt aliases){
crt result;
if(indexes==null){
result=null;
}
else{
crQ keys=po.mu(indexes);
while(keys.FF()){
Object key=keys.FW();
Object value=indexes.t(key);
if(key is String){
String name=((String)key).ToLower();
String alias="";
if(aliases.ContainsKey(name)){
alias=""+aliases.t(name);
}
else{
alias=name;
}
mappedColumns.N(alias,value);
}
else{
mappedColumns.N(key,value);
}
}
result=mappedColumns;
}
return result;
}
/// <summary>
/// Pads the row with nulls until the target index exists. For example, if row.t() is 2 and the
/// index is 4, three nulls are added for positions 2, 3 and 4, and then h places the value at 4.
/// </summary>
private void SetValueAt(crp row,Object value,int index){
for(int position=row.t();position<=index;position++){
row.Add((Object)null);
}
row.h(value,index);
}
/// <summary>
/// Only the first queued row can trigger an early hand-off, and only when a query locator is
/// already known and a context exists. Later rows stay in bufferedRows until o(cQo) is called
/// again.
/// </summary>
private void QueueRow(crp row){
bufferedRows.Add(row);
if(flushCount==0&&context!=null&&queryLocator!=null){
this.o(context);
}
flushCount++;
}
/// <summary>
/// A column seen for the first time takes the next free index. For example, if the first row brings
/// Id and Name, they get 0 and 1. A later row with only Name puts it at 1, leaving a null at 0.
/// </summary>
private void SetColumn(crp row,String column,String value){
Object existing=columnIndexes.t(column);
int index;
if(existing==null){
index=nextColumnIndex++;
columnIndexes.N(column,(Object)index);
}
else{
index=(int)existing;
}
SetValueAt(row,value,index);
}
/// <summary>
/// The handler methods with empty bodies take no action for their events.
/// </summary>
public void W(int code,String text){
}
public void W(String name,int code,String value){
}
public void F(int code,String text){
}
public void p(int code){
}
public void p(int code,String text){
}
public void j(String name,String value){
}
public void F(int code,String name,String value){
}
public void u(String name,bool[] flags){
}
/// <summary>
/// Keeps only the latest attachment bytes, replacing any earlier ones.
/// </summary>
public void O(byte[] data,String name,String type,String encoding,bool[] flags){
attachment=data;
}
/// <summary>
/// Values collected here are returned by i().
/// </summary>
public void j(String value){
values.Add(value);
}
public void X(String name,String value,String type,String encoding,String path,bool last){
}
public void u(int code){
}
public void p(String name,int code,String value){
}
/// <summary>
/// Only kind 1 chunks are parsed, and only once P(true) has created a parser. Each chunk passes
/// through the decoder and is fed to the parser as it arrives. An mw is stored for t to throw
/// later.
/// </summary>
public void O(int kind,long position,int length,byte[] data){
if(kind==1&&parser!=null){
try{
decoder.c(data);
parser.N(decoder.l());
parser.J();
}
catch(mw error){
pendingException=error;
}
}
}
/// <summary>
/// Text is gathered only between an element start and its end, because X clears collectingText. If
/// gathering fails, the text gathered so far is discarded and an error is stored for t to throw.
/// </summary>
public void Om(String characters){
try{
if(collectingText){
text.FV(po.aL(characters));
}
}
catch(Exception){
text.d(0);
pendingException=JmH.d("soap","Unable to process SOAP response, conversion from byte to string failed.",new object[0]);
}
}
public void OG(String value){
}
/// <summary>
/// Closing-element handler. The record test runs before the path is shortened, so currentPath still
/// ends with this element. When the record closes, the row gets a rows@next column holding the
/// query locator, and any child rows receive the parent's non-null values and are queued in place
/// of the parent.
/// </summary>
public void X(String uri,String name,String qualifiedName,bool empty){
name=StripPrefix(name);
String path=currentPath.ToString();
if(path.Equals(recordPath)){
if(queryLocator!=null&&currentRow!=null){
SetColumn(currentRow,"rows@next",queryLocator);
}
if(pendingRows.t()>0){
for(int index=0;index<pendingRows.t();index++){
crp pending=(crp)pendingRows.g(index);
if(currentRow!=null){
for(int column=0;column<currentRow.t();column++){
Object value=currentRow.g(column);
if(value!=null){
SetValueAt(pending,value,column);
}
}
}
QueueRow(pending);
}
pendingRows=new crp();
}
else if(currentRow!=null&&!skipRow){
// The parent row is dropped only when four things hold: relationships are parsed, no relationship
// element was found in this row, skipRelationshipRows is set, and the top relation is absent or
// has j false. PushRelation sets j to true for AggregateResult.
JmQ top=relationStack.f()==0?null:(JmQ)relationStack.N();
if(!(parseRelationships&&!relationshipFound&&skipRelationshipRows&&(top==null||!top.j))){
QueueRow(currentRow);
}
}
currentRow=null;
relationshipFound=false;
if(parseRelationships){
relationStack.y();
}
}
// A relation is popped when the closing name matches its B. Closing a "records" element inside
// child records moves the finished child row into pendingRows.
if(parseRelationships){
JmQ top=relationStack.f()==0?null:(JmQ)relationStack.N();
if(top!=null&&top.B.Equals(name)){
relationStack.y();
if(top.B.Equals("records")&&inChildRecords){
pendingRows.Add(childRow);
childRow=null;
}
}
else if(relationshipMap.ContainsKey(name.ToLower())){
inChildRecords=false;
}
}
// done, queryLocator and size are read only while no row is open. The query locator then feeds
// rows@next and the early flush in QueueRow.
if(name.Equals("done")&&currentRow==null&&currentPath.i("result/done")!=-1){
done=text.ToString();
}
else if(name.Equals("queryLocator")&&currentRow==null&&currentPath.i("result/queryLocator")!=-1){
queryLocator=text.ToString();
}
else if(name.Equals("size")&&currentRow==null&&currentPath.i("result/size")!=-1){
totalSize=text.ToString();
}
else if(currentRow!=null&&currentColumn!=null&&collectingText){
// Inside child records the value goes to the child row, so the parent row's columns are not
// overwritten.
crp target=inChildRecords?childRow:currentRow;
if(target!=null){
SetColumn(target,currentColumn,text.ToString());
}
}
// Takes off this element's name and its slash. For example, closing "records" reduces the stored
// path length by 8.
int length=currentPath.J()-(name.Length+1);
currentPath.d(length);
text.d(0);
collectingText=false;
currentColumn=null;
}
/// <summary>
/// Drops any namespace prefix so names match recordPath and the relationship map. For example,
/// "sf:Id" becomes "Id".
/// </summary>
private String StripPrefix(String name){
String local=name;
int colon=name.IndexOf(":");
if(colon!=-1){
local=crd.J(name,colon+1);
}
return local;
}
public void OQ(String value){
}
public void B(String name,String[] values){
}
public void OW(String value){
}
public void OF(String value){
}
public void Op(String value){
}
public void a(String name,String value){
}
/// <summary>
/// Opening-element handler. currentPath gains "/"+name, which X later removes by name.Length+1.
/// Reaching recordPath opens a new row. Any deeper element inside an open row gets a column name
/// taken from the part of currentPath after recordPath and its slash, unless the relationship rules
/// below change it.
/// </summary>
public void T(String uri,String name,String qualifiedName,bool empty){
name=StripPrefix(name);
currentPath.FV("/"+name);
String path=currentPath.ToString();
if(path.Equals(recordPath)){
currentRow=new crp();
if(parseRelationships){
PushRelation(name);
}
}
if(currentPath.i(recordPath)!=-1&&currentPath.J()>recordPath.Length&&currentRow!=null){
currentColumn=crd.M(currentPath,recordPath.Length+1);
if(parseRelationships){
String lowered=name.ToLower();
// Custom fields ending in "__c" are never treated as relationships, even when their name is in the
// map. A relationship element carries no value itself, so its column is cleared.
if(!lowered.EndsWith("__c")&&relationshipMap.ContainsKey(lowered)){
JmQ relation=PushRelation(name);
// A null relation means the element had no typed attribute, so child records are expected to
// follow.
if(relation==null){
inChildRecords=true;
}
else{
relationshipFound=true;
}
currentColumn=null;
}
else if(inChildRecords){
// Each "records" element under a relationship starts a fresh child row. Its fields are named with
// the relation's Q, for example "Contacts.Email".
if(name.Equals("records")){
currentColumn=null;
PushRelation(name);
childRow=new crp();
}
else{
JmQ relation=(JmQ)relationStack.N();
currentColumn=relation.Q+"."+name;
}
}
else{
JmQ relation=(JmQ)relationStack.N();
// When j is set, as for AggregateResult, fields keep their bare names and are not prefixed.
if(relation.j){
currentColumn=name;
}
else{
currentColumn=relation.Q+"."+name;
}
}
}
}
else{
currentColumn=null;
}
text.d(0);
collectingText=true;
}
/// <summary>
/// "owner", "who" and "what" relations skip the attribute scan and use the element name for both B
/// and Q. Other elements need a "type" attribute that contains a colon, otherwise the result is
/// null and nothing is pushed. The map key is the type part for "records" and the element name
/// otherwise. For example, PV("contacts=People") gives Q "People" for an element named "Contacts".
/// </summary>
private JmQ PushRelation(String name){
JmQ relation;
if(name.ToLower().Equals("owner")||name.ToLower().Equals("who")||name.ToLower().Equals("what")){
relation=new JmQ();
relation.B=name;
relation.Q=name;
relationStack.t(relation);
return relation;
}
else{
String attributeName=null;
String type=null;
for(int index=0;index<parser.P();index++){
attributeName=parser.U(index);
if(attributeName.Equals("type")){
type=parser.l(index);
}
if(type!=null){
int colon=type.IndexOf(":");
String typeName=crd.J(type,colon+1);
String key=name.Equals("records")?typeName:name;
if(colon!=-1){
relation=new JmQ();
relation.B=name;
String mapped=relationshipMap.U(key.ToLower());
if(mapped==null||mapped.Equals("")){
relation.Q=typeName;
}
else{
relation.Q=mapped;
}
if(relation.Q.Equals("AggregateResult")){
relation.j=true;
}
relationStack.t(relation);
return relation;
}
}
}
return null;
}
}
public void E(String name,String value){
}
/// <summary>
/// The query locator read from the last reply, or null if there was none.
/// </summary>
public String U(){
String result=queryLocator;
return result;
}
/// <summary>
/// Becomes true once any row has been handed to the context, and is not reset by o().
/// </summary>
public bool t(){
bool result=rowsPushed;
return result;
}
public void PW(bool enabled){
parseRelationships=enabled;
}
/// <summary>
/// Takes comma-separated "name=alias" pairs and lowercases the names. A pair without "=" maps to
/// "". For example, "Contacts=People,Owner" gives contacts→People and owner→"".
/// </summary>
public void PV(String relationships){
String[] pairs=po.V(relationships,true,",");
foreach(String pair in pairs){
String[] parts=po.V(pair,true,"=");
relationshipMap.P(parts[0].ToLower(),parts.Length>1?parts[1]:"");
}
}
/// <summary>
/// When set, parent rows that have no pending child rows are not queued.
/// </summary>
public void Pu(bool enabled){
skipRow=enabled;
}
public void PX(bool enabled){
skipRelationshipRows=enabled;
}
public void Oj(String value){
}
}
/// <summary>
/// Update call: R returns its input and output description, and V checks the inputs before passing
/// on the "update" operation.
/// </summary>
internal class JmS: Jcd, cm{
public String R(){
String info="<rsb:info desc='Generic update operation applicable to all objects in your Salesforce account.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='objectname' desc='Name of the object to be updated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='id#' desc='The Salesforce entry ID.' required='true'/><input name='new:*' desc='Field values to be updated for the object.'/><input name='null:*' desc='Null values for new entries. Since these can be input as arrays, we need a separate input for values that are null so that we can distinguish between ones that are being set to empty and ones that are not input in the first place.'/><input name='throwsoaperrors' desc='Boolean indicating if soap errors should be checked for and thrown. It is best to set this to false when multiple entities are added since some may be inserted without error and some may error.' values='true,false'/><input name='allornone' desc='An optional header indicating if you would like all items in the request to fail if even one fails.' default='false'/><output name='id' desc='ID of the object to be updated.' /><output name='success' desc='True if the object was updated, false otherwise.' />" + Jcd.o + "</rsb:info>";
return info;
}
public void V(cQo context){
if(po.x()){
po.ac(context,(String[])null);
}
if(po.eX(context.WY("objectname"))){
throw JmH.d("QueryException","The 'objectname' input attribute must be specified.",new object[0]);
}
// Rejected when context.WD("id") is below 1.
if(context.WD("id")<1){
throw JmH.d("QueryException","The 'id' input attribute must be specified.",new object[0]);
}
a=context;
J(context,"update",context.WY("objectname"));
}
public JmS() {}
}
/// <summary>
/// Upsert call: V checks only objectname before passing on the "upsert" operation.
/// </summary>
internal class Jmt: Jcd, cm{
public String R(){
String info="<rsb:info desc='Generic upsert applicable to all objects in your Salesforce account.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='objectname' desc='Name of the object to be updated (i.e. Account, Campaign, Event, etc.).' required='true'/><input name='externalidcolumn' desc='Name of the external id column to be used in the upsert. This column must exist and must be the name of an external id field for the specified object in Salesforce.' required='true'/><input name='new:*' desc='Field values for the new entry.'/><input name='null:*' desc='Null values for new entries. Since these can be input as arrays, we need a separate input for values that are null so that we can distinguish between ones that are being set to empty and ones that are not input in the first place.'/><input name='throwsoaperrors' desc='Boolean indicating if soap errors should be checked for and thrown. It is best to set this to false when multiple entities are added since some may be inserted without error and some may error.' values='true,false'/><input name='allornone' desc='An optional header indicating if you would like all items in the request to fail if even one fails.' default='false'/><output name='id' desc='ID of the object created.' /><output name='success' desc='True if the object was created, false otherwise.' />" + Jcd.o + "</rsb:info>";
return info;
}
public void V(cQo context){
if(po.x()){
po.ac(context,(String[])null);
}
if(po.eX(context.WY("objectname"))){
throw new mu("The 'objectname' input attribute must be specified.");
}
a=context;
J(context,"upsert",context.WY("objectname"));
}
public Jmt() {}
}
/// <summary>
/// Collects the bytes that a JNp reader produces from text written to a temporary file.
/// </summary>
internal class JmG: Jmr{
/// <summary>
/// A directory that is given must pass po.eL, or an mw with code "500" is thrown. With no
/// directory, the system temp path is used. New GUIDs are drawn until po.d rejects the candidate
/// folder, so each call works in a folder of its own. The file and the folder are removed after the
/// reader finishes, and before the bytes are returned.
/// </summary>
public static byte[] t(String fileName,String source,String directory){
if(!po.eX(directory)&&!po.eL(directory)){
throw new mw("500","The directory "+directory+" does not exist. Please specify one that does.");
}
if(po.eX(directory)){
directory=System.IO.Path.GetTempPath();
}
directory=directory.EndsWith(crm.d())?directory:directory+crm.d();
String folder=System.Guid.NewGuid().ToString();
while(po.d(directory+folder)){
folder=System.Guid.NewGuid().ToString();
}
po.k(directory+folder);
String path=directory+folder+crm.d()+fileName;
if(po.d(path)){
po.em(path);
}
po.w(source,path);
JmG collector=new JmG();
JNp reader=new JNp((Jmr)collector);
reader.t(path);
reader.l("WriteToProgressEvent=true");
reader.l();
po.em(path);
po.er(directory+folder);
byte[] result=collector.output.q();
return result;
}
public void mm(int code,bool[] flags){
}
public void pC(int code){
}
public void L(string name,int start,int length,string value,bool[] flags){
}
public void mG(string[] names,bool[] flags){
}
public void mQ(int code,string[] values){
}
/// <summary>
/// Each chunk from the reader is added to output. An IOException is swallowed, and the reader
/// carries on without that chunk.
/// </summary>
public void z(byte[] data,string name,long position,int length){
try{
output.Wp(data);
}
catch(System.IO.IOException){
}
}
/// <summary>
/// Gathers the reader's output for t to return.
/// </summary>
private cGo output=new cGo();
public JmG() {}
}
}
