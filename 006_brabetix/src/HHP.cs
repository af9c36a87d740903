using System;
using System.Xml;

namespace brabetix
{
    /// <summary>
    /// WS-Trust 1.3 exchange with a token service (ADFS or a federation server): u/I build an Issue request with a
    /// username token, Q/N read the reply: Q gives the issued assertion, N keeps the token (bnr), the proof key (V)
    /// and the assertion id (l).
    /// </summary>
    internal sealed class HHP
    {
        public string bnr = "";
        public string V = "";
        public string l = "";

        /// <summary>
        /// Placeholders: {0} user, {1} password, {2} the AppliesTo address, {3} the To header, {4}
        /// the key type and {5} a fresh GUID that serves as both the MessageID and the
        /// UsernameToken id. {6} and {7} are the timestamp's Created and Expires.
        /// </summary>
        private const string RequestTemplate = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\">http://docs.oasis-open.org/ws-sx/ws-trust/200512/RST/Issue</a:Action><a:MessageID>urn:uuid:{5}</a:MessageID><a:ReplyTo><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\">{3}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"_0\"><u:Created>{6}</u:Created><u:Expires>{7}</u:Expires></u:Timestamp><o:UsernameToken u:Id=\"uuid-{5}-1\"><o:Username>{0}</o:Username><o:Password>{1}</o:Password></o:UsernameToken></o:Security></s:Header><s:Body><trust:RequestSecurityToken xmlns:trust=\"http://docs.oasis-open.org/ws-sx/ws-trust/200512\"><wsp:AppliesTo xmlns:wsp=\"http://schemas.xmlsoap.org/ws/2004/09/policy\"><a:EndpointReference><a:Address>{2}</a:Address></a:EndpointReference></wsp:AppliesTo><trust:KeyType>{4}</trust:KeyType><trust:RequestType>http://docs.oasis-open.org/ws-sx/ws-trust/200512/Issue</trust:RequestType></trust:RequestSecurityToken></s:Body></s:Envelope>";

        /// <summary>
        /// User and password get an extra RO.wB pass before RO.wg; the two addresses only get
        /// RO.wg. Passing true for bearer asks for a Bearer token and false for SymmetricKey.
        /// </summary>
        private static string Build(string user, string password, string appliesTo, string endpoint, bool bearer)
        {
            // times[0] fills Created and times[1] fills Expires, so HLv.b must return them in that
            // order.
            string[] times = HLv.b();
            return RO.so(RequestTemplate, RO.wg(RO.wB(user)), RO.wg(RO.wB(password)), RO.wg(appliesTo), RO.wg(endpoint),
                bearer ? "http://docs.oasis-open.org/ws-sx/ws-trust/200512/Bearer" : "http://docs.oasis-open.org/ws-sx/ws-trust/200512/SymmetricKey",
                Guid.NewGuid().ToString(), times[0], times[1]);
        }

        /// <summary>The Issue request of a federation server for the scope (a bearer token).</summary>
        public string u(string user, string password, string scope, string endpoint, string option)
        {
            return Build(user, password, scope, endpoint, true);
        }

        /// <summary>The issued assertion of a federation reply (the security header to pass on).</summary>
        public string Q(string response, string option)
        {
            XmlDocument doc = Load(response);
            XmlNode token = doc.SelectSingleNode("//*[local-name()='RequestedSecurityToken']");
            if (token == null)
                throw HRQ.A("CoreException", "The security response could not be parsed", new object[0]);
            return token.InnerXml;
        }

        /// <summary>The Issue request of the token service for the organization (a symmetric-key token).</summary>
        public string I(string user, string password, string appliesTo, string urn, string sts, bool symmetric)
        {
            // The flag is inverted: symmetric=true asks for SymmetricKey. The urn fills the To
            // header and appliesTo fills the AppliesTo address.
            return Build(user, password, appliesTo, urn, !symmetric);
        }

        /// <summary>Reads the token service's reply: the token, the proof key and the assertion id.</summary>
        public void N(string response, string sts, bool bearer)
        {
            XmlDocument doc = Load(response);
            XmlNode token = doc.SelectSingleNode("//*[local-name()='RequestedSecurityToken']");
            if (token == null)
                throw HRQ.A("CoreException", "The security response could not be parsed", new object[0]);
            // InnerXml keeps the assertion's markup, which is passed on whole.
            bnr = token.InnerXml;
            XmlNode proof = doc.SelectSingleNode("//*[local-name()='RequestedProofToken']//*[local-name()='BinarySecret']");
            // Both fields become "" when the reply omits the element, never null.
            V = proof == null ? "" : proof.InnerText.Trim();
            XmlNode id = doc.SelectSingleNode("//*[local-name()='RequestedAttachedReference']//*[local-name()='KeyIdentifier']");
            l = id == null ? "" : id.InnerText.Trim();
        }

        private static XmlDocument Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                // Malformed XML is reported with the same message as a reply without a token.
                throw HRQ.A("CoreException", "The security response could not be parsed", new object[0]);
            }
            // A non-empty result different from the input counts as a server fault, and its text
            // becomes the exception message.
            string fault = HHs.M(xml);
            if (!RO.wX(fault) && fault != xml)
                throw HRQ.A("CoreException", fault, new object[0]);
            return doc;
        }
    }
}
