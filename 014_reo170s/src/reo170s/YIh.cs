/*
 * Describes and runs the operation whose description says it lists all messages in a POP account.
 * b passes the opening info tag, the cG.V fragment for pop, the shared connection, firewall and
 * SSL declarations, the listing and paging inputs, the per-message outputs and the closing tag to
 * a new Irv in that order, then returns its ToString result. ff wraps rd in a new YIP and calls E,
 * adding nothing of its own. With no fields in the class, b and ff are independent.
 */
using System;
using reo170s;
namespace reo170s{
internal class YIh:YIq,IX{
public string b() {
// Each call of b builds its text on a new Irv instance held only in this local.
Irv rb = new Irv();
rb.cP("<rsb:info desc='Lists all messages in a particular POP account.'>");
rb.cP(cG.V("pop"));
// Same server, port, user and password block as YId and YIr; keep the three in step.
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
// startid, maxitems and maxlines all default to 0, which their descriptions treat as no limit or
// as starting from the most recent message; for example, maxitems=0 lists every message rather
// than none.
rb.cP("<input name=startid             desc='The message id number to start with. The defailt (0) starts with the most recent message.' default='0' />");
rb.cP("<input name=maxitems            desc='The maximum number of messages to list. The default (0) lists all messages.' default='0' />");
rb.cP("<input name=maxlines            desc='The maximum number of message lines besides headers to retrieve. The default (0) retrieves the entire message .' default='0' />");
// itemsperpage and startpageindex have no default attribute, unlike the limits above, so the
// markup leaves paging unset unless a caller supplies them.
rb.cP("<input name=itemsperpage        desc='The maximum number of items to be returned per page.' />");
// startpageindex is zero-based and pairs with the nextpageindex output declared just before the
// closing tag.
rb.cP("<input name=startpageindex      desc='The page index to begin listing items at. (Zero-based index)' />");
// IncludeMessage, downloadattachments and uidmode default to FALSE, so by their declarations a
// plain listing leaves out bodies, headers and attachment data and reports connection-lifetime
// ids.
rb.cP("<input name=IncludeMessage      desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");
rb.cP("<input name=downloadattachments desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
// Its description says that setting a folder sends attachment data to files and leaves
// attachmentdata without data, so it works together with downloadattachments on the line above.
rb.cP("<input name=attachmentfolder    desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
rb.cP("<input name=uidmode             desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />");
// From here to part:size# the outputs describe the current message; the part: names correspond to
// the part IDs and filenames that YId takes as partid and partfilename.
rb.cP("<output name=id                desc='The id of the current message.'/>");
rb.cP("<output name=size              desc='The size, in bytes, of the current message.'/>");
rb.cP("<output name=subject           desc='The subject of the current message.'/>");
rb.cP("<output name=date              desc='The date the current message was sent.'/>");
rb.cP("<output name=from              desc='The name and email address of the sender.' />");
rb.cP("<output name=to                desc='The main recipients of the email.' />");
rb.cP("<output name=cc                desc='The CC recipients of the email.' />");
rb.cP("<output name=bcc               desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
rb.cP("<output name=messagetext       desc='The body of the email.'/>");
rb.cP("<output name=headers           desc='The headers of the email.'/>");
rb.cP("<output name=attachments       desc='The attachment file names included in the message.'/>");
rb.cP("<output name=attachmentdata    desc='The base64 encoded attachment data included with the message.' />");
rb.cP("<output name=part:contenttype# desc='The content type of the message part.' />");
rb.cP("<output name=part:filename#    desc='The filename of the message part.' />");
rb.cP("<output name=part:id#          desc='The ID of the message part.' />");
rb.cP("<output name=part:size#        desc='The size of the message part.' />");
rb.cP("<output name=nextpageindex     desc='The next page index to be listed.' />");
// The closing tag must stay last so that all the declarations above sit inside the info element.
rb.cP("</rsb:info>");
String info=rb.ToString();
return info;
}
public void ff(Iee rd){
YIP re=new YIP(rd);
// E is the only call, and no output is written to rd here after it returns.
re.E();
}
}
}
