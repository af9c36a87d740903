/*
 * Sends a Graph API update to Target/ID built from parallel field lists. Execute requires
 * FieldName, Fieldvalue and FieldType to agree, then joins each entry into a name=value pair. Date
 * and datetime values are first passed through ReadConfigString with one shared TokenBuffer. The
 * joined string is set as the endpoint, and the request goes to a URL built from Version, Target
 * and ID. GetDescription returns the schema text of the inputs and the output id.
 */
using System;

namespace FacebookConnector {
  internal class WallPostOperation : GraphPostOperationBase, IOperation {
    public void Execute(ParamSource d) {
      Request = d;
      string f, j, n;
      TokenBuffer o;
      int q;
      string r, v, w;
      bool ad;
      // eu must give the same value, at least 1, for all three names: 2, 2, 2 passes, while 2, 2,
      // 1 or 0, 0, 0 throws UpdateEntityException.
      ad = d.eu("FieldName") == d.eu("Fieldvalue") && d.eu("Fieldvalue") == d.eu("FieldType") && d.eu("FieldName") >= 1;
      if (!ad) {
        throw LocalizedMessages.CreateException("UpdateEntityException", "An invalid insert was attempted. Make sure that at least one writable field is specified in the insert.", new object[0]);
      }
      SetBasePath("/json");
      f = "";
      j = d.eo("Target");
      f = string.Format("https://graph.facebook.com/v{0}/", d.eo("Version")) + j + "/" + d.eo("ID") + "/?";
      n = "";
      o = new TokenBuffer();
      try {
        q = 0;
        // Index q runs from 0 up to the FieldName value, reading entry q of the three lists
        // together through Ti.
        while (q < d.eu("FieldName")) {
          r = d.Ti("FieldName", q);
          v = d.Ti("FieldType", q);
          w = d.Ti("Fieldvalue", q);
          // Only the exact lower-case types "date" and "datetime" go through ReadConfigString, all
          // sharing the TokenBuffer o. Every other type is sent as given.
          if (v.Equals("date") || v.Equals("datetime")) {
            w = ReadConfigString(o, w);
          }

          // Pairs are joined with "&", so two fields give "name1=value1&name2=value2". Each name
          // is lower-cased, then both sides pass through wc.
          if (q > 0) {
            n += "&";
          }
          n = n + StringUtil.wc(r.ToLower()) + "=" + StringUtil.wc(w);
          q++;
        }
      } catch (Exception e) {
        // Any failure while the pairs are built is rethrown wrapped in a WrappedException.
        throw new WrappedException(e);
      }
      // The joined pairs go to SetEndpoint, while the URL carries only the path, and
      // AggregateEnabled is turned off before sending.
      this.SetEndpoint(n);
      AggregateEnabled = false;
      SendRequest(d, f);
    }

    /// <summary>
    /// Builds the schema text by appending fixed fragments in order. The FieldName#, Fieldvalue#
    /// and FieldType# inputs match the lists that Execute reads by index.
    /// </summary>
    public override string GetDescription() {
      DescriptionBuilder aa;
      aa = new DescriptionBuilder();
      aa.DQ("<rsb:info                    desc='Posts a message to the wall of an object.'>");
      // The shared authentication inputs follow directly after the opening info element.
      aa.DQ(FacebookOperationBase.AuthSchema);
      aa.DQ("<input name='ID'                    desc='The id of the object being updated.' required='true'/>");
      aa.DQ("<input name='FieldName#'            desc='The name of the field used when inserting.'/>");
      aa.DQ("<input name='Fieldvalue#'           desc='The value to specify for the field when inserting.'/>");
      aa.DQ("<input name='FieldType#'            desc='The type of field being inserted.' values='string,double,integer,boolean,date,datetime'/>");
      aa.DQ("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      aa.DQ("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' />" +
            "<input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
            "<input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' />" +
            "<input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' />" +
            "<input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' />" +
            "<input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
            "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
            "<input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      aa.DQ("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />" +
            "<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />" +
            "<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />" +
            "<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />" +
            "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      aa.DQ("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
      aa.DQ("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
      aa.DQ("<input name=internalconfig#     desc='Sets an internal configuration setting.'/>");
      // An empty fragment separates the input definitions from the output.
      aa.DQ("");
      aa.DQ("<output name='facebook:id'     desc='The id of the status update.' />");
      // The closing tag must come last so that it pairs with the opening rsb:info.
      aa.DQ("</rsb:info>");
      string f;
      f = aa.ToString();
      return f;
    }


  }


}
