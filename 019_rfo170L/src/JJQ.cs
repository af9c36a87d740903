/*
 * Requests one report with details included, runs the reply through a key-driven state machine and
 * writes one output row per report row. V settles x and h, builds the report address, hands this
 * instance to parser d and then reads rows, columns and columnLabels; within this class only C, D
 * and Y fill those. C and Y flip flags on the keys rows, dataCells, label, detailColumnInfo and
 * detailColumns, and D uses the flags to choose where each value goes, so open and close keys must
 * arrive in matching order.
 */
namespace rfo170L {
internal class JJQ : Jcd, cm,cJ,cc {
internal string rowsTag="rows",emptyValue="\"-\"";
internal bool inRows=false,inDataCells=false,inLabel=false,inColumnInfo=false,inColumnLabel=false,inDetailColumns=false;
internal crp rows=new crp ();
internal crp currentRow=null;
internal cJJ<string,string> columnLabels=new cJJ<string,string>();
internal string currentColumn=null;
internal crp columns=new crp ();
/// <summary>
/// Path segment placed between the base address and the report ID; V appends reportId and
/// ?includeDetails=true after it, giving base +
/// services/data/v29.0/analytics/reports/R1?includeDetails=true for ID R1.
/// </summary>
public static string J="services/data/v29.0/analytics/reports/";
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
// The end bound handed to crd.l is the position of salesforce.com/ plus its 15 characters, so it
// lands just past that slash in x.
int hostEnd=serverUrl.IndexOf("salesforce.com/");
serverUrl=crd.l(serverUrl,0,hostEnd+"salesforce.com/".Length);
if (po.eX(reportId)) {
throw new mu("Unable to get customer report, please fill the report ID.");
};
if (po.eX(reportUrl)) {
reportUrl=serverUrl;
};
// A base without a trailing slash gains one here, so J is joined as its own path segment.
if (!reportUrl.EndsWith("/")) {
reportUrl=reportUrl+"/";
};
reportUrl=reportUrl+J+reportId+"?includeDetails=true";
cSp settings=request.WS();
settings.FG(request.Wp());
settings.TH("UsePlatformHTTP","false");
cQ http=new cQ(settings);
try {
// The Bearer value uses h, which the branch at the top either took from sessionid or left to y.
http.t("Bearer "+h);
string response=http.b(reportUrl);
// a(false) and r(this) are both applied before f gets the response text, and the loops below
// depend on what C, D and Y stored during that run.
d parser=new d();
parser.a(false);
parser.r(this);
parser.f(response);
// Maps each column's display label, looked up in columnLabels by the key from columns and passed
// through JG.A, to its position; for columns [k1, k2] the labels map to 0 and 1.
crt columnIndexes=new crt();
for (int index=0; index<columns.t(); index++) {
string column=columns.x(index).ToString(),label=JG.A(columnLabels.U(column));
columnIndexes.N(label,index);
};
cSp output=request.Wj();
output.FQ(true);
// Each stored row becomes a values list read in columns order, so cell i pairs with column i; FW
// and FF then get the index map and the list, and WD closes that row.
for (int index=0; index<rows.t(); index++) {
crp values=new crp();
crp row=(crp)rows.x(index);
for (int column=0; column<columns.t(); column++) {
string value=row.x(column).ToString();
values.Add(value);
};
output.FW(columnIndexes);
output.FF(values);
request.WD();
};
}
finally {
// o sits in finally, so it is reached whether the request, the parsing or the output throws.
http.o();
};
}
/// <summary>
/// A token equal to emptyValue, a dash in quotes, becomes an empty string; other tokens of two or
/// more characters go to crd.l with bounds 1 and Length-1, which for a six-character token are 1
/// and 5. The result goes to currentRow inside a label, to columnLabels inside a column label, and
/// to columns inside detailColumns.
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
// Clearing currentColumn means only the first value after a column's label key is stored for that
// column.
currentColumn=null;
};
if (inDetailColumns) {
columns.Add(value);
};
}
/// <summary>
/// rows enables row tracking, dataCells inside rows starts a fresh currentRow, and label inside
/// dataCells marks the values that follow as cells.
/// </summary>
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
// The key detailColumnInfo itself takes only the first branch; after that, any key other than
// dataType or label is held as the column key, and a label key marks that column's display text.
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
/// Closing keys mirror C; closing dataCells while rows is open adds the finished currentRow to rows
/// and clears it.
/// </summary>
public void Y(string key){
// rows is tested first, so a closing rows key switches off inRows before the dataCells test below.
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
// Only a label closed while inColumnInfo is still set clears inColumnLabel.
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
