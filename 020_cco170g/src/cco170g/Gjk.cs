/*
 * Reads records of a module. With a filter input it POSTs a JSON body to <module>/filter;
 * otherwise it GETs <module>, or <module>/<id> when an id is given. The reply goes through x
 * either way.
 */
using System;
using EvdeFen.Internal.Services;
using EvdeFen.Internal.System;

namespace cco170g
{
    class Gjk : GjM , lj
{

public String a() {
lpr info = new lpr();
info.YI("<rsb:info desc='Gets the metadata for the Sugar CRM organization.'>");
info.YI(GjM.J);
info.YI(GjM.F);
info.YI("</rsb:info>");
String result = info.ToString();
return result;
}

public void n(lIV request) {
String module = request.OW("module");
String id = request.OW("id");
String urlTemplate = bqh + "/" + module;
String url = Ao.py(urlTemplate, request.OW("url"));
if (!Ao.fC(request.OW("filter"))) {
{
// The filter text is wrapped in braces, so it is written as JSON members without them; offset,
// max_num, order_by and fields are appended as string members, such as "offset":"20".
lpr filter = new lpr(request.OW("filter"));
if (!Ao.fC(request.OW("offset"))) {
{
if (filter.j() > 0) {
{
filter.YI(",");
}
}
filter.YI("\"offset\":\"" + Ao.yj(request.OW("offset"), false) + "\"");
}
}
if (!Ao.fC(request.OW("max_num"))) {
{
if (filter.j() > 0) {
{
filter.YI(",");
}
}
filter.YI("\"max_num\":\"" + Ao.yj(request.OW("max_num"), false) + "\"");
}
}
if (!Ao.fC(request.OW("order_by"))) {
{
if (filter.j() > 0) {
{
filter.YI(",");
}
}
filter.YI("\"order_by\":\"" + Ao.yj(request.OW("order_by"), false) + "\"");
}
}
if (!Ao.fC(request.OW("fields"))) {
{
if (filter.j() > 0) {
{
filter.YI(",");
}
}
filter.YI("\"fields\":\"" + Ao.yj(request.OW("fields"), false) + "\"");
}
}
x(this.v(request, url + "/filter", "{" + filter.ToString() + "}", "POST"),request);
}
} else {
{
lpr query = new lpr();
if (!Ao.fC(id)) {
{
url = url + "/" + id;
}
}
// The first parameter opens with "?", later ones with "&": offset 20 and max_num 5 give
// "?offset=20&max_num=5". order_by and fields pass through Ao.fY.
if (!Ao.fC(request.OW("offset"))) {
{
if (query.j() <= 0) {
{
query.YI("?");
}
} else {
{
query.YI("&");
}
}
query.YI("offset=" + request.OW("offset"));
}
}
if (!Ao.fC(request.OW("max_num"))) {
{
if (query.j() <= 0) {
{
query.YI("?");
}
} else {
{
query.YI("&");
}
}
query.YI("max_num=" + request.OW("max_num"));
}
}
if (!Ao.fC(request.OW("order_by"))) {
{
if (query.j() <= 0) {
{
query.YI("?");
}
} else {
{
query.YI("&");
}
}
query.YI("order_by=" + Ao.fY(request.OW("order_by")));
}
}
if (!Ao.fC(request.OW("fields"))) {
{
if (query.j() <= 0) {
{
query.YI("?");
}
} else {
{
query.YI("&");
}
}
query.YI("fields=" + Ao.fY(request.OW("fields")));
}
}
x(this.v(request, url + query.ToString(), null, "GET"), request);
}
}
}
}
}
