/*
 * Aborts an async job over HTTP: R returns the call's XML descriptor of inputs and outputs, and V
 * performs the abort. V stores the item in a, settles the session through the inherited i, then
 * sends a jobInfo body with state Aborted to the job URL. The session ID goes in the
 * X-SFDC-Session header, and the reply is flattened under /jobInfo into item outputs by the
 * inherited d. http.o() runs in finally whether or not the request throws.
 */
using System;
namespace rfo170L{internal class Jcf:Jcd,cm{public string R(){
string info="<mirorel:info desc=\'Aborts a job. When a job is aborted, no more records are processed. Changes to data may already have been committed and aren\'t rolled back.\'><ns prefix=\'sf\' name=\'http://www.ops.example/ns?SfOps/v1/\'/><input name=\'serverurl\' desc=\'Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.\' /><input name=\'loginurl\'  desc=\'URL to the Salesforce server used for logging in. Needed if providing user and password to this call.\' default=\'https://www.salesforce.com/services/Soap/c/21.0\' source=\'sf_loginurl\' /><input name=\'sessionid\' desc=\'Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.\' /><input name=\'user\'      desc=\'Your Salesforce user name. This is required if no serverurl and sessionid have been provided.\' source=\'sf_user\' /><input name=\'password\'  desc=\'Your Salesforce password. This is required if no serverurl and sessionid have been provided.\' source=\'sf_password\' /><input name=\'accesstoken\'  desc=\'Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.\' source=\'sf_accesstoken\'/><input name=\'sslcert\'         desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/><input name=showsslstatus       desc=\'Whether to return the list of SSL status messages.\' values=\'FALSE,TRUE\' default=\'FALSE\'/><input name=\'timeout\'           desc=\'The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' /><input name=\'proxy_server\'      desc=\'The IP address or host name of the proxy server used for the request.\' source=\'proxy_server\' /><input name=\'proxy_auto\'        desc=\'Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' /><input name=\'proxy_port\'        desc=\'The port number of the proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=\'The user Id used to authenticate with the proxy server.\' source=\'proxy_user\' /><input name=\'proxy_password\'    desc=\'The password used to authenticate with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_authscheme\'  desc=\'The authentication scheme of the proxy server.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' /><input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ssltype\'     desc=\'The SSL type of the proxy server.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/><input name=\'firewall_server\'   desc=\'The IP address or host name of the firewall.\' source=\'firewall_host\' /><input name=\'firewall_port\'     desc=\'The port number of the firewall.\' source=\'firewall_port\' /><input name=\'firewall_user\'     desc=\'The user Id used to authenticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewall_password\' desc=\'The password used to authenticate with the firewall.\' source=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/><input name=\'sslcert\'         desc=\'The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.\' def=\'TRUSTED\'/><input name=\'logfile\'           desc=\'The file where exchanged/transferred data is logged.\'/><input name=internalconfig#     desc=\'Sets an internal configuration setting.\'/><input name=\'id\' desc=\'The id of the job.\' required=\'true\' /><output name=\'done\' desc=\'Boolean that indicates if all of the records have been returned. If false, the querylocator value can be passed to subsequent calls to &apos;salesforceQueryMore&apos;.\' /><output name=\'querylocator\' desc=\'Server-side query identifier for calls to &apos;salesforceQueryMore&apos;. Use this value for the first call to &apos;salesforceQueryMore&apos;.\' /><output name=\'totalrecords\' desc=\'The total number of records matching the query.\' /><output name=\'*\' desc=\'Further output varies dependent upon the query.\' />"+Jcd.o+"</mirorel:info>";
return info;
}
public void V(cQo item){
if(po.x()){
po.ac(item,null);
}
// a is set here so that a, not only the local item, refers to this call's input.
a=item;
string jobId=a.WY("id");
// After i, h and x hold a session either from serverurl and sessionid or from a fresh login, and
// the URL below needs x.
i(item);
// Same document as Jcd.q sends, with Aborted instead of Closed as the requested state.
string body="<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Aborted</state></jobInfo>";
cQ http=new cQ(item.Wp());
try{
http.x(body);
http.o("1.0");
http.v("application/xml; charset=UTF-8");
http.M("X-SFDC-Session",h);
// Built the same way as in Jcd.q: the part of x before "/Soap/", then "/async/", the text between
// "/c/" and the last "/", and "/job/" plus the id.
string url=crd.l(this.x,0,this.x.IndexOf("/Soap/"))+"/async/"+crd.l(this.x,this.x.IndexOf("/c/")+3,this.x.LastIndexOf("/"))+"/job/"+jobId;
string response=http.k(url);
JNw document=new JNw();
document.QN(response);
// /jobInfo is both the start path and the root, so its direct children become outputs with no
// prefix and item.WD() runs once after them.
d(item,document,"/jobInfo");
}
finally {
// Runs whether or not sending or parsing throws.
http.o();
}
}
}
}
