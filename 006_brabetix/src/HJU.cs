/*
 * Describes the organization in two steps. A discovery call finds the organization id, then a
 * Retrieve of the organization record with all columns fetches the pricing decimal precision and
 * the language code, which are written to the item. VV stores the pieces from each step's string
 * list in fields, and a reads those fields between and after the calls, so the discovery step must
 * finish before the retrieve request is built. CreateClient supplies a client with an HFw handler
 * bound to this object; HJG and HJI replace only that choice.
 */
using System;

namespace brabetix
{
    internal class HJU : HHO, CJ, HHC
    {
        /// <summary>
        /// Returns fixed rsb:info text whose output entry is declared with name * rather than with
        /// named keys.
        /// </summary>
        public String T()
        {
            CDB builder = new CDB();
            builder.mI("<rsb:info  desc='Returns information about a specific entity and its columns in MSCRM.'>");
            builder.mI(HJC.n);
            builder.mI(HJC.R);
            builder.mI("<input name='organizationname'/>");
            builder.mI("<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            builder.mI("<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            builder.mI("<input name='sslcert'           desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            builder.mI("<input name='kerberoskdc'       desc='The KDC setting of Kerberos, available when authscheme is Negotiate. '/><input name='kerberosrealm'     desc='The Realm setting of Kerberos, available when authscheme is Negotiate. '/>");
            builder.mI("<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            builder.mI("<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>");
            builder.mI("<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>");
            builder.mI("");
            builder.mI("<output name=*   desc='Organziation may be returned with many values.' />");
            builder.mI("</rsb:info>");
            String description = builder.ToString();
            return description;
        }

        public void a(CvN item)
        {
            i(item);
            String costUrl = item.CC(HJO.A);
            String organization = GetOrganizationFromUrl(costUrl, item.CC(HJO.t));
            // Created outside the try, so an exception from CreateClient is not rewrapped.
            HLL client = CreateClient();
            try
            {
                // In this class organizationId is assigned only by VV on an OrganizationIdResp. If
                // that has not happened by the check below, it still holds its initial empty
                // string and the call stops with the Describe Organization error.
                client.oH(costUrl + "/XRMServices/2011/Discovery.svc", BuildRequest("organizationId"));
                if (RO.wX(organizationId))
                {
                    throw HRQ.A("Describe Organization", "Specify the organization name for Dynamics CRM Online or Dynamics CRM 2011 with claim-based authentication.", new object[0]);
                }

                // Must follow the discovery step, because BuildRequest puts organizationId into
                // the Retrieve body.
                client.oI(costUrl + "/XRMServices/2011/Organization.svc", BuildRequest("pricingDecimalPrecision"));
                // pricingPrecision and languageCode hold what VV stored from a
                // PricingDecimalPrecisionResp, or are empty if nothing was stored. The first goes
                // through WU and the second through WS, then CX is called once.
                item.WU("pricingdecimalprecision", pricingPrecision);


                item.WS("languagecode", languageCode);
                item.CX();
            }
            catch (JI ex)
            {
                // JI passes through unchanged; other exceptions become the HRQ.A CoreException
                // result.
                throw ex;
            }
            catch (Exception ex)
            {
                throw HRQ.A("CoreException", CKN.K(ex), new object[0]);
            }
        }

        public void VV(Object result)
        {
            String key = "";
            // result must be a CCU<String> whose element 0 names the response kind. For
            // OrganizationIdResp, elements 1 and 2 are the organization info and the id. For
            // PricingDecimalPrecisionResp, element 1 is the precision and element 3 the language
            // code, with element 2 skipped. When values.t() is not positive, key stays "" and
            // nothing is stored.
            CCU<String> values = (CCU<String>) result;
            if (values.t() > 0)
            {
                key = values.oH(0);
            }
            if (RO.sQ(key, "OrganizationIdResp"))
            {
                organizationInfo = values.oH(1);
                organizationId = values.oH(2);
            }
            else if (RO.sQ(key, "PricingDecimalPrecisionResp"))
            {
                pricingPrecision = values.oH(1);
                languageCode = values.oH(3);
            }
        }

        /// <summary>
        /// "organizationId" gives DiscoveryRequest as it is, and "pricingDecimalPrecision" gives
        /// RetrieveRequest with "organization" as {0} and the current organizationId as {1}. Any
        /// other name throws Unknown service type.
        /// </summary>
        protected internal virtual String BuildRequest(String str )
        {
            String back;
            if (RO.sQ(str, "organizationId"))
            {
                back = DiscoveryRequest;
            }
            else if (RO.sQ(str, "pricingDecimalPrecision"))
            {
                String str2 = RetrieveRequest;
                String[] stringList = new String[2] { "organization", organizationId };
                back = RO.so(str2, stringList);
            }
            else
            {
                throw HRQ.A("Describe Organization", "Unknown service type", new object[0]);
            }
            return back;
        }

        protected internal virtual String GetOrganizationFromUrl(String costUrl, String organizationName )
        {
            String str = "";
            if (costUrl.ToLower().StartsWith("http://"))
            {
                str = CDy.v(costUrl, 7);
            }
            else if (costUrl.ToLower().StartsWith("https://"))
            {
                str = CDy.v(costUrl, 8);
            }
            String part = "";
            String[] parts = CDy.K(str, "/");
            if (parts.Length >= 2)
            {
                part = parts[1];
            }
            // A supplied organizationName, one that RO.wX does not flag, yields "". Only without
            // one does the URL segment come back, and even then "" when RO.wX flags the segment.
            String rValue = RO.wX(organizationName) ? RO.wX(part) ? "" : part : "";
            return rValue;
        }

        protected internal virtual HLL CreateClient()
        {
            // HFw receives this object; HJG and HJI override this to use HLL.i with the same
            // handler type.
            HLL rValue = HLL.g(s, new HFw(this));
            return rValue;
        }

        /// <summary>
        /// Both templates start at soap:Body and end with the closing soap:Envelope tag.
        /// DiscoveryRequest has no slots, while RetrieveRequest takes the entity name in {0} and
        /// the id in {1} and asks for all columns.
        /// </summary>
        private static String DiscoveryRequest = "\n  <soap:Body>\n      <dis:Execute xmlns:dis=\"http://schemas.microsoft.com/xrm/2011/Contracts/Discovery\">\n         <dis:request xsi:type=\"dis:RetrieveOrganizationsRequest\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n            <dis:AccessType>Default</dis:AccessType>\n            <dis:Release>Current</dis:Release>\n         </dis:request>\n      </dis:Execute>\n   </soap:Body>\n</soap:Envelope>";
        private static String RetrieveRequest = "\n   <soap:Body>\n     <Retrieve xmlns=\"http://schemas.microsoft.com/xrm/2011/Contracts/Services\">\n         <entityName>{0}</entityName>\n         <id>{1}</id>\n         <columnSet xmlns:con=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\n            <con:AllColumns>true</con:AllColumns>\n         </columnSet>\n      </Retrieve>\n   </soap:Body>\n</soap:Envelope>";
        /// <summary>
        /// Filled by VV and read by a and BuildRequest; a never clears them, so they keep values
        /// from an earlier run on the same object.
        /// </summary>
        protected internal String languageCode = "";
        protected internal String organizationId = "";
        protected internal String organizationInfo = "";
        protected internal String pricingPrecision = "";
    }
}
