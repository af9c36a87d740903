/*
 * Describes and runs the operation whose description says it deletes the message with a given id
 * from a POP account. b declares the shared connection block, the shared firewall and SSL block, a
 * required id input and a success output. ff calls B on a new YIP built from rd, then writes
 * success and calls tr on rd. The class holds no state between b and ff.
 */
using System;
using reo170s;
namespace reo170s{
internal class YIr:YIq,IX{
public string b() {
Irv rb = new Irv();
rb.cP("<rsb:info desc='Delete the message specified by id from a POP account.'>");
rb.cP(cG.V("pop"));
// Same connection block as YId and YIh; changes belong in all three.
rb.cP("<input name=server source=pop_server desc='Host name or IP address of the POP server.' required=true/>" +
"<input name=port source=pop_port desc='The port number that the server is listening on.' default='110'/>" +
"<input name=user source=pop_user desc='The username to present during authentication.' required=true/>" +
"<input name=password source=pop_password desc='The password to present during authentication.' required=true/>");
rb.cP("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/>" +
"<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
"<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />" +
"<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />" +
"<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />" +
"<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />" +
"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
"<input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' />" +
"<input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/>" +
"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
"<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
// id is both required and given an empty default; it is the only input specific to this operation.
rb.cP("<input name=id          desc='The ID of the message to delete from the POP server.' default='' required=true/>");
rb.cP("<output name=success     desc='Returns a boolean of whether or not the operation was successful.'/>");
rb.cP("</rsb:info>");
String info=rb.ToString();
return info;
}
public void ff(Iee rd){
YIP re=new YIP(rd);
// B must come first: the success line is reached only if B returns without throwing, so an
// exception leaves success unset and skips tr.
re.B();
// success is the fixed string true and is not taken from B, whose return value, if any, is not
// used here; every run that reaches this line reports true.
rd.vG("success","true");
rd.tr();
}
}
}
