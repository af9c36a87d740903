/*
 * Requests one report with application/json passed to f and v, either sending customReportPostData
 * through k or making a plain call through b, then parses the reply with the same key-driven state
 * machine as JJQ. Unlike JJQ it adds no query string to the report address and builds no index
 * map; each cell is written by TR under its column's label, looked up through columnLabels and
 * JG.A, and WD ends each report row.
 */
namespace rfo170L {
internal class JJS : Jcd, cm,cJ,cc {
internal string rowsTag="rows",emptyValue="\"-\"";
internal bool inRows=false,inDataCells=false,inLabel=false,inColumnInfo=false,inColumnLabel=false,inDetailColumns=false;
internal crp rows=new crp ();
internal crp currentRow=null;
internal cJJ<string,string> columnLabels=new cJJ<string,string>();
internal string currentColumn=null;
internal crp columns=new crp ();
/// <summary>
/// Report path used here; V adds reportId right after it, with no query string.
/// </summary>
public static string T="services/data/v36.0/analytics/reports/";
public string R(){
string info="<rsb:info desc='Get the custom report.'><ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='reportId'  desc='The ID of the report.' required='true'/><input name='reportUrl' desc='The base report url of the report, like: https://na2.salesforce.com/' /><output name=*          desc='Output the records in report.' /></rsb:info>";
return info;
}
public void V(cQo request) {
if (!po.eX(request.WY("sessionid")) && !po.eX(request.WY("serverurl"))) {
x=request.WY("serverurl");
h=request.WY("sessionid");
}
else {
y(request);
};
string reportUrl=request.WY("reportUrl"),reportId=request.WY("reportId"),serverUrl=x;
// hostEnd+15 is the end bound for crd.l, which falls right after salesforce.com/ in x.
int hostEnd=serverUrl.IndexOf("salesforce.com/");
serverUrl=crd.l(serverUrl,0,hostEnd+"salesforce.com/".Length);
if (po.eX(reportId)) {
throw new mu("Unable to get customer report, please fill the report ID.");
};
if (po.eX(reportUrl)) {
reportUrl=serverUrl;
};
// A base without a trailing slash gains one so T attaches as a separate segment.
if (!reportUrl.EndsWith("/")) {
reportUrl=reportUrl+"/";
};
reportUrl=reportUrl+T+reportId;
cSp settings=request.WS();
settings.FG(request.Wp());
cQ http=new cQ(settings);
try {
// Both receive application/json before the Bearer value built from h goes in through t.
http.f("application/json");
http.v("application/json");
http.t("Bearer "+h);
string postData=request.WY("customReportPostData");
string response;
// A non-empty customReportPostData per po.eX is passed to x and the call goes through k; otherwise
// b is used with nothing passed to x.
if (!po.eX(postData)) {
http.x(postData);
response=http.k(reportUrl);
}
else {
response=http.b(reportUrl);
};
d parser=new d();
parser.a(false);
parser.r(this);
parser.f(response);
// Cell column of each row is paired with entry column of columns; the label lookup repeats for
// every cell, and WD follows once the whole row is sent.
for (int index=0; index<rows.t(); index++) {
crp row=(crp)rows.x(index);
for (int column=0; column<columns.t(); column++) {
string columnName=columns.x(column).ToString(),label=JG.A(columnLabels.U(columnName));
string value=row.x(column).ToString();
request.TR(label,value);
};
request.WD();
};
}
finally {
// http.o is in finally so it also runs when the call or the parsing throws.
http.o();
};
}
/// <summary>
/// Value handling matches JJQ.D: the quoted dash becomes empty, and tokens of two or more
/// characters go to crd.l with bounds 1 and Length-1, so a four-character token gets 1 and 3.
/// </summary>
public void D(string value){
if (crd.P(value,emptyValue)) {
value="";
}
else if (value.Length>=2) {
value=crd.l(value,1,value.Length-1);
};
if (inLabel) {
currentRow.Add(value);
};
if (inColumnLabel) {
if (currentColumn!=null) {
columnLabels.P(currentColumn,value);
};
// Reset so a second value under the same label is not filed against that column.
currentColumn=null;
};
if (inDetailColumns) {
columns.Add(value);
};
}
public void C(string key){
if (crd.P(key,rowsTag)) {
inRows=true;
};
if (inRows) {
if (crd.P(key,"dataCells")) {
inDataCells=true;
currentRow=new crp ();
};
};
if (inDataCells) {
if (crd.P(key,"label")) {
inLabel=true;
};
};
if (crd.P(key,"detailColumnInfo")) {
inColumnInfo=true;
}
else if (inColumnInfo&&!crd.P(key,"dataType")&&!crd.P(key,"label")) {
currentColumn=key;
}
else if (inColumnInfo&&crd.P(key,"label")) {
inColumnLabel=true;
};
if (crd.P(key,"detailColumns")) {
inDetailColumns=true;
};
}
/// <summary>
/// Because a closing rows key clears inRows first, a closing dataCells key adds currentRow to rows
/// only while rows is still open.
/// </summary>
public void Y(string key){
if (crd.P(key,rowsTag)) {
inRows=false;
};
if (inRows) {
if (crd.P(key,"dataCells")) {
inDataCells=false;
rows.Add(currentRow);
currentRow=null;
};
};
if (inDataCells) {
if (crd.P(key,"label")) {
inLabel=false;
};
};
if (crd.P(key,"detailColumnInfo")) {
inColumnInfo=false;
};
if (inColumnInfo&&crd.P(key,"label")) {
inColumnLabel=false;
};
if (crd.P(key,"detailColumns")) {
inDetailColumns=false;
};
}
public void L(string text){
}
public void D(int index,string text){
}
public void I(string text){
}
}

}
