/*
 * Lists the modules from the metadata endpoint and emits one row per module with a JSON summary of
 * its fields. n reads the module list, then each module's fields section from the same reply, and
 * passes the parsed field rows to BuildFieldsJson; a module with no usable field yields no row.
 */
using System;
using EvdeFen.Internal.Services;
using EvdeFen.Internal.System;

namespace cco170g
{
    class GjV : GjM , lj
{
private k handler = null;
private lIV currentRequest = null;
private lpr buffer = new lpr();
private int count = 0;
private llf<String, String> lookup = new llf<String, String>();
protected internal lpr P = new lpr();
protected internal bool j = true;

public String a() {
lpr info = new lpr();
info.YI("<rsb:info desc='Gets the metadata for the Sugar CRM organization.'>");
info.YI(GjM.F);
info.YI(GjM.W);
info.YI("</rsb:info>");
String result = info.ToString();
return result;
}

public void n(lIV request) {
currentRequest = request;
String urlTemplate = bqh + "/metadata?type_filter=full_module_list,modules";
String url = Ao.py(urlTemplate, request.OW("url"));
String response = v(request, url, null, "GET");
lMc<String> modules = new lMc<String>();
lr reader = new lr(request);
reader.B(false);
llA<String> xpaths = new llA<String>();
xpaths.Add("/json/full_module_list/");
reader.b(null, xpaths, true);
reader.K(response);
llA<lHs> rows = reader.N();
if (rows.x() < 1) {
{
throw new AE("SugarCRMException", "Failed to get module list from SugarCRM");
}
}
lHs moduleList = rows.He(0);
String[] names = moduleList.OC("*");
foreach (String name in names) {
{
// Names starting with "_" are skipped; the remaining values are module names used in the paths
// below.
if (!name.StartsWith("_")) {
{
modules.Add(moduleList.OT(name));
}
}
}
}
reader = new lr(request);
lMz map = new lMz();
xpaths = new llA<String>();
foreach (String module in modules) {
{
// Each module's fields object is mapped to a column named after it, so one row carries all
// modules.
map.N("/json/modules/" + module + "/fields", module);
}
}
reader.l(map);
reader.c(false);
reader.b(null,xpaths, false);
reader.K(response);
lHs moduleFields = reader.N().He(0);
names = moduleFields.OC("*");
foreach (String name in names) {
{
String fields = moduleFields.OT(name);
lr fieldReader = new lr(request);
llA<String> fieldPaths = new llA<String>();
fieldPaths.Add("/json/*");
fieldReader.b(null, fieldPaths, true);
fieldReader.K(fields);
fields = this.BuildFieldsJson(fieldReader.N());
if (fields != null) {
{
request.WZ("TableName", moduleList.OT(name));
request.WZ("Fields", fields);
request.OI();
}
}
}
}
}

/// <summary>
/// Builds {"field0": {...}, "field1": {...}}, skipping rows without a name, names starting with "_"
/// and relationship rows. Missing attributes become ""; returns null when nothing was kept.
/// </summary>
private String BuildFieldsJson(llA<lHs> rows) {
lpr json = new lpr();
int index = 0;
json.YI("{");
foreach (lHs row in rows) {
{
String name = row.OT("name");
if (name == null || name.StartsWith("_")) {
{
continue;
}
}
if (row.OT("relationship") != null) {
{
continue;
}
}
if (name.StartsWith("\"") && name.EndsWith("\"")) {
{
name = lpH.D(name, 1, name.Length - 1);
}
}
String type = row.OT("type");
String description = row.OT("comment");
String nullable = row.OT("isnull");
String readOnly = row.OT("readonly");
String length = row.OT("len");
String idName = row.OT("id_name");
name = Ao.yj(name, false);
if (!Ao.fC(type)) {
{
type = Ao.yj(type, false);
}
} else {
{
type = "";
}
}
if (!Ao.fC(description)) {
{
description = Ao.yj(description, false);
}
} else {
{
description = "";
}
}
if (!Ao.fC(nullable)) {
{
nullable = Ao.yj(nullable, false);
}
} else {
{
nullable = "";
}
}
if (!Ao.fC(readOnly)) {
{
readOnly = Ao.yj(readOnly, false);
}
} else {
{
readOnly = "";
}
}
if (!Ao.fC(length)) {
{
length = Ao.yj(length, false);
}
} else {
{
length = "";
}
}
if (!Ao.fC(idName)) {
{
idName = Ao.yj(idName, false);
}
} else {
{
idName = "";
}
}
// Compared with 1 because "{" is already written, so the first entry gets no comma.
if (json.j() > 1) {
{
json.YI(",");
}
}
json.YI("\"field" + index + "\": {");
json.YI("\"name\": \"" + name + "\",");
json.YI("\"datatype\": \"" + type + "\",");
json.YI("\"description\": \"" + description + "\",");
json.YI("\"isNullable\": \"" + nullable + "\",");
json.YI("\"isReadOnly\": \"" + readOnly + "\",");
json.YI("\"columnsize\": \"" + length + "\",");
json.YI("\"id_name\": \"" + idName + "\"");
json.YI("}");
// Counts kept fields only, so keys stay consecutive even when rows are skipped.
index++;
}
}
json.YI("}");
String result = (index > 0) ? json.ToString() : null;
return result;
}
}
}
