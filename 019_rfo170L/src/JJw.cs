/*
 * Fetches the records deleted from one object type within a start and end time through a SOAP
 * getDeleted call, then writes an Id and a DeletedDate for each. V checks the three required
 * inputs, settles x and h, sets up the Jmw call with namespace, address, operation, session header
 * and body, and runs it. The reply goes to Jx with this instance attached through U, and OR stores
 * each parsed record in deletedRecords. V writes the list only after y returns, so output order
 * follows the order of the OR calls.
 */
using System;
using rfo170L;

namespace rfo170L {
internal class JJw : Jcd, cm,cG {
public string R(){
// Describes inputs and outputs as markup, with Jcd.o joined just before the closing rsb:info tag.
string info="<rsb:info desc='Retrieves the list of individual records that have been deleted within the given timespan for the specified object.'><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The file where exchanged/transferred data is logged.'/><input name=internalconfig#     desc='Sets an internal configuration setting.'/><input name='ObjectType'          description='Object type. The specified value must be a valid object for your organization.' required='true' /><input name='StartDate'           description='Starting date/time (Coordinated Universal Time (UTC)—not local— timezone) of the timespan for which to retrieve the data. The API ignores the seconds portion of the specified dateTime value (for example, 12:30:15 is interpreted as 12:30:00 UTC).'  required='true' /><input name='EndDate'             description='Ending date/time (Coordinated Universal Time (UTC)—not local— timezone) of the timespan for which to retrieve the data. The API ignores the seconds portion of the specified dateTime value (for example, 12:35:15 is interpreted as 12:35:00 UTC).'  required='true' /><output name='Id'                 desc='ID of the deleted records which satisfy the start and end dates specified in the getDeleted() call.' /><output name='IsCreated'        desc='Date of the deleted records which satisfy the start and end dates specified in the getDeleted() call.' />"+Jcd.o+"</rsb:info>";
return info;
}
/// <summary>
/// OR is the only code in this class that adds to this list, and the final loop of V is its only
/// reader.
/// </summary>
private crH<DeletedRecord> deletedRecords=new crH<DeletedRecord>();
public void V(cQo request) {
if (po.x()) {
po.ac(request,null);
};
// Each of objecttype, startdate and enddate is checked before any connection work, and a missing
// one raises a QueryException naming it.
if (po.eX(request.WY("objecttype"))) {
throw JmH.d("QueryException","The 'objecttype' input attribute must be specified.");
};
if (po.eX(request.WY("startdate"))) {
throw JmH.d("QueryException","The 'startdate' input attribute must be specified.");
};
if (po.eX(request.WY("enddate"))) {
throw JmH.d("QueryException","The 'enddate' input attribute must be specified.");
};
// a and S are assigned before the session branch and all of the SOAP setup that follows.
a=request;
S=new Jmw(request);
// Given both sessionid and serverurl, they go straight into x and h; otherwise y is called with
// the request.
if (!po.eX(request.WY("sessionid")) && !po.eX(request.WY("serverurl"))) {
x=request.WY("serverurl");
h=request.WY("sessionid");
}
else {
y(request);
};
// The namespace given to M is the same one the SessionHeader declares; the address is x and the
// operation name is getDeleted.
S.M("urn:enterprise.soap.sforce.com");
S.Z(x);
S.y("getDeleted");
// h is placed inside the sessionId element as is.
S.c("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>"+h+"</sessionId></SessionHeader>");
// The body is built as three elements in the order sObjectType, startDate, endDate; the object
// type text is inserted unchanged.
crZ body=new crZ ();
body.FV("<sObjectType>");
body.FV(request.WY("objecttype"));
body.FV("</sObjectType>");
body.FV("<startDate>");
// Both dates pass through mY.M, w and v with the same pattern, so start and end share one format.
body.FV(mY.M(request.WY("startDate")).w().v("yyyy-MM-dd'T'HH:mm:ssZ"));
body.FV("</startDate>");
body.FV("<endDate>");
body.FV(mY.M(request.WY("endDate")).w().v("yyyy-MM-dd'T'HH:mm:ssZ"));
body.FV("</endDate>");
S.e(body.ToString());
// This path names the result element of getDeletedResponse; the deletedRecords path later given to
// y extends it by one step.
S.N("/soapenv:Envelope/soapenv:Body/getDeletedResponse/result");
S.h();
Jx parser=new Jx(request);
// U(this) comes before y, so this instance is attached before the reply is walked.
parser.U(this);
string response=S.x();
parser.y(response,"/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords");
request.Wj().Fm("*");
// Each stored record becomes one output row of Id and DeletedDate closed by WD; with no records
// nothing is written after Fm.
foreach (DeletedRecord record in deletedRecords) {
request.TR("Id",record.GetId());
request.TR("DeletedDate",record.GetDeletedDate());
request.WD();
};
}
/// <summary>
/// Reads Id and DeletedDate from the record's Wj map through FO and appends them in arrival order.
/// </summary>
public void OR(cQo record) {
string id=record.Wj().FO("Id"),deletedDate=record.Wj().FO("DeletedDate");
var records=deletedRecords;
records.Add(new DeletedRecord(id,deletedDate));
}
/// <summary>
/// Holds one deleted record's ID and deletion date exactly as given to the constructor; neither is
/// changed afterwards, and each getter returns its stored string.
/// </summary>
public sealed class DeletedRecord {
private string id,deletedDate;
public DeletedRecord(string id,string deletedDate) {
this.id=id;
this.deletedDate=deletedDate;
}
public string GetId() {
string value=id;
return value;
}
public string GetDeletedDate() {
string value=deletedDate;
return value;
}
}
}

}
