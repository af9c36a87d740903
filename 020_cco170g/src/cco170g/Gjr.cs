/*
 * Deletes one record: sends postdata with DELETE to <module>/<id> under the base address and reads
 * the reply through x. Without postdata it fails before any request.
 */
using System;
using EvdeFen.Internal.Services;
using EvdeFen.Internal.System;

namespace cco170g
{
    class Gjr : GjM , lj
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
String postData = request.OW("postdata");
if (Ao.fC(postData)) {
{
throw new AE("SugarCRMError", "No post data specified");
}
}
x(this.v(request, url + "/" + id, postData, "DELETE"), request);
}
}
}
