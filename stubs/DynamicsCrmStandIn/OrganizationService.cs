// Stand-in for a Dynamics CRM 2011+ Organization service (XRMServices/2011/Organization.svc, SOAP 1.2) for
// 006_brabetix's tests and the 010 crm sample: an HttpListener on 127.0.0.1 that keeps entity definitions and
// records in memory and answers the requests the provider sends (sign-in with basic or no credentials,
// RetrieveVersion, RetrieveEntity, RetrieveAllEntities, RetrieveMultiple with FetchXML, Create, Update, Delete,
// SetState, ExecuteMultiple of those). Wrong requests get SOAP faults with HTTP 500.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace DynamicsCrmStandIn
{
    /// <summary>An attribute of an entity: its logical name, type (String, Integer, Decimal, Uniqueidentifier, Picklist, State, Status, DateTime, Boolean, Lookup, Customer, Owner) and options.</summary>
    public sealed class AttributeDef
    {
        public string Name;
        public string Type;
        public string DisplayName;
        public readonly SortedDictionary<int, string> Options = new SortedDictionary<int, string>();
    }

    /// <summary>An entity: its logical name, display name, attributes and the name of its primary id attribute.</summary>
    public sealed class EntityDef
    {
        public string Name;
        public string DisplayName;
        public string PrimaryId;
        public readonly List<AttributeDef> Attributes = new List<AttributeDef>();
        public AttributeDef Find(string name) { return Attributes.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)); }
    }

    /// <summary>A fault the service answers with (HTTP 500).</summary>
    public sealed class ServiceFault : Exception
    {
        public readonly int Code;
        public ServiceFault(int code, string message) : base(message) { Code = code; }
    }

    public sealed class OrganizationService : IDisposable
    {
        public const string Contracts = "http://schemas.microsoft.com/xrm/2011/Contracts";
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        public readonly Dictionary<string, EntityDef> Entities = new Dictionary<string, EntityDef>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, List<Dictionary<string, object>>> Records = new Dictionary<string, List<Dictionary<string, object>>>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> Requests = new List<string>();
        public string User, Password;
        public int Port { get; private set; }

        public OrganizationService(int port, string user, string password)
        {
            User = user;
            Password = password;
            if (port == 0)
            {
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public string Url { get { return "http://127.0.0.1:" + Port; } }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }

        /// <summary>Defines an entity: attributes as name:Type, the first Uniqueidentifier being its primary id.</summary>
        public EntityDef Define(string entity, string displayName, params string[] attributes)
        {
            EntityDef def = new EntityDef { Name = entity.ToLowerInvariant(), DisplayName = displayName ?? entity };
            foreach (string a in attributes)
            {
                string[] p = a.Split(':');
                AttributeDef attr = new AttributeDef { Name = p[0].ToLowerInvariant(), Type = p.Length > 1 ? p[1] : "String", DisplayName = p[0] };
                for (int i = 2; i < p.Length; i++)
                {
                    string[] o = p[i].Split('=');
                    attr.Options[int.Parse(o[0], CultureInfo.InvariantCulture)] = o.Length > 1 ? o[1] : o[0];
                }
                def.Attributes.Add(attr);
                if (def.PrimaryId == null && attr.Type == "Uniqueidentifier") def.PrimaryId = attr.Name;
            }
            lock (sync)
            {
                Entities[def.Name] = def;
                if (!Records.ContainsKey(def.Name)) Records[def.Name] = new List<Dictionary<string, object>>();
            }
            return def;
        }

        /// <summary>Adds a record (values by attribute name); a missing primary id gets a new one. Gives the id.</summary>
        public string Add(string entity, IDictionary<string, object> values)
        {
            lock (sync)
            {
                EntityDef def = Entity(entity);
                var record = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (var kv in values) record[kv.Key] = kv.Value;
                if (!record.ContainsKey(def.PrimaryId) || record[def.PrimaryId] == null) record[def.PrimaryId] = Guid.NewGuid().ToString();
                foreach (var kv in values)
                    if (def.Find(kv.Key) == null) throw new ServiceFault(-2147217149, "'" + def.Name + "' entity doesn't contain attribute with Name = '" + kv.Key + "'.");
                Records[def.Name].Add(record);
                return record[def.PrimaryId].ToString();
            }
        }

        private EntityDef Entity(string name)
        {
            EntityDef def;
            if (name == null || !Entities.TryGetValue(name, out def))
                throw new ServiceFault(-2147217150, "Could not find entity '" + name + "'.");
            return def;
        }

        /// <summary>
        /// Reads a seed file: "entity name displayname attr:Type[:value=label...] ..." defines an entity,
        /// "record entity attr=value ..." adds a record (fields separated by tabs).
        /// </summary>
        public void Load(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                string[] f = line.Split('\t');
                if (f[0] == "entity") Define(f[1], f[2], f.Skip(3).ToArray());
                else if (f[0] == "record")
                {
                    var values = new Dictionary<string, object>();
                    foreach (string kv in f.Skip(2))
                    {
                        int i = kv.IndexOf('=');
                        values[kv.Substring(0, i)] = kv.Substring(i + 1);
                    }
                    Add(f[1], values);
                }
            }
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string body;
            try
            {
                if (!Authorized(ctx.Request))
                {
                    ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"crm\"");
                    Reply(ctx, 401, "text/plain", "Unauthorized");
                    return;
                }
                if (!ctx.Request.Url.AbsolutePath.EndsWith("/XRMServices/2011/Organization.svc", StringComparison.OrdinalIgnoreCase))
                {
                    Reply(ctx, 404, "text/plain", "Not found");
                    return;
                }
                if (ctx.Request.HttpMethod == "GET")
                {
                    ctx.Response.AddHeader("X-Session-Token", Guid.NewGuid().ToString("N"));
                    Reply(ctx, 200, "text/plain", "Organization service");
                    return;
                }
                string request;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) request = r.ReadToEnd();
                lock (sync) Requests.Add(request);
                try
                {
                    body = Process(request);
                }
                catch (ServiceFault f)
                {
                    status = 500;
                    body = Fault(f.Code, f.Message);
                }
            }
            catch (Exception ex)
            {
                status = 500;
                body = Fault(-2147220970, ex.Message);
            }
            Reply(ctx, status, "application/soap+xml; charset=utf-8", Envelope(body));
        }

        private bool Authorized(HttpListenerRequest request)
        {
            // With no user set, every request is let in here, whereas the real Organization
            // service always requires sign-in.
            if (string.IsNullOrEmpty(User)) return true;
            string auth = request.Headers["Authorization"];
            if (auth == null || !auth.StartsWith("Basic ")) return false;
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6)));
            return pair == User + ":" + Password;
        }

        private static void Reply(HttpListenerContext ctx, int status, string type, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        private static string Envelope(string body)
        {
            return "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\"><s:Body>" + body + "</s:Body></s:Envelope>";
        }

        private static string Fault(int code, string message)
        {
            string m = SecurityElement.Escape(message);
            return "<s:Fault><s:Code><s:Value>s:Sender</s:Value></s:Code><s:Reason><s:Text xml:lang=\"en-US\">" + m + "</s:Text></s:Reason>"
                + "<s:Detail><OrganizationServiceFault xmlns=\"" + Contracts + "\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><ErrorCode>" + code + "</ErrorCode><Message>" + m + "</Message></OrganizationServiceFault></s:Detail></s:Fault>";
        }

        // ---- requests ----

        private static XmlElement Child(XmlNode node, string local)
        {
            foreach (XmlNode c in node.ChildNodes)
                if (c is XmlElement && c.LocalName == local) return (XmlElement)c;
            return null;
        }

        private static string Type(XmlElement e)
        {
            string t = e.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");
            int i = t.IndexOf(':');
            return i < 0 ? t : t.Substring(i + 1);
        }

        private string Process(string text)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text);
            XmlElement body = (XmlElement)doc.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']");
            XmlElement op = body == null ? null : body.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (op == null) throw new ServiceFault(-2147220989, "The request has no body.");
            lock (sync)
            {
                switch (op.LocalName)
                {
                    case "RetrieveMultiple":
                        XmlElement query = Child(op, "query");
                        if (query == null || Child(query, "Query") == null) throw new ServiceFault(-2147220989, "Only FetchExpression queries are supported.");
                        return "<RetrieveMultipleResponse xmlns=\"" + Contracts + "/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><RetrieveMultipleResult xmlns:a=\"" + Contracts + "\">"
                            + new FetchQuery(this, Child(query, "Query").InnerText).Run() + "</RetrieveMultipleResult></RetrieveMultipleResponse>";
                    case "Create":
                        return "<CreateResponse xmlns=\"" + Contracts + "/Services\"><CreateResult>" + Create(Child(op, "entity")) + "</CreateResult></CreateResponse>";
                    case "Update":
                        Update(Child(op, "entity"));
                        return "<UpdateResponse xmlns=\"" + Contracts + "/Services\"/>";
                    case "Delete":
                        Delete(Child(op, "entityName").InnerText, Child(op, "id").InnerText);
                        return "<DeleteResponse xmlns=\"" + Contracts + "/Services\"/>";
                    case "Execute":
                        XmlElement request = Child(op, "request");
                        return "<ExecuteResponse xmlns=\"" + Contracts + "/Services\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><ExecuteResult xmlns:a=\"" + Contracts + "\" xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">"
                            + Execute(request) + "</ExecuteResult></ExecuteResponse>";
                    default:
                        throw new ServiceFault(-2147220989, "The action " + op.LocalName + " is not supported.");
                }
            }
        }

        private static Dictionary<string, XmlElement> Parameters(XmlElement request)
        {
            var result = new Dictionary<string, XmlElement>(StringComparer.OrdinalIgnoreCase);
            XmlElement parameters = Child(request, "Parameters");
            if (parameters != null)
                foreach (XmlElement kv in parameters.ChildNodes.OfType<XmlElement>())
                    if (Child(kv, "key") != null) result[Child(kv, "key").InnerText.Trim()] = Child(kv, "value");
            return result;
        }

        private static string RequestName(XmlElement request)
        {
            XmlElement name = Child(request, "RequestName");
            if (name != null && name.InnerText.Trim().Length > 0) return name.InnerText.Trim();
            string t = Type(request);
            return t.EndsWith("Request") ? t.Substring(0, t.Length - 7) : t;
        }

        private static string Result(string name, string results)
        {
            return "<a:ResponseName>" + name + "</a:ResponseName><a:Results>" + results + "</a:Results>";
        }

        private static string Pair(string key, string type, string value)
        {
            return "<a:KeyValuePairOfstringanyType><b:key>" + key + "</b:key><b:value i:type=\"" + type + "\">" + value + "</b:value></a:KeyValuePairOfstringanyType>";
        }

        private string Execute(XmlElement request)
        {
            string name = RequestName(request);
            var p = Parameters(request);
            switch (name)
            {
                case "RetrieveVersion":
                    // RetrieveVersion always answers with this fixed version here; the real
                    // service reports its own build.
                    return Result(name, Pair("Version", "c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema", "7.0.0.3543"));
                case "RetrieveEntity":
                    return Result(name, "<a:KeyValuePairOfstringanyType><b:key>EntityMetadata</b:key><b:value i:type=\"c:EntityMetadata\" xmlns:c=\"" + Contracts + "/Metadata\">"
                        + EntityMetadata(Entity(p["LogicalName"].InnerText.Trim()), true) + "</b:value></a:KeyValuePairOfstringanyType>");
                case "RetrieveAllEntities":
                    StringBuilder all = new StringBuilder();
                    foreach (EntityDef def in Entities.Values.OrderBy(d => d.Name))
                        all.Append("<c:EntityMetadata>").Append(EntityMetadata(def, false)).Append("</c:EntityMetadata>");
                    return Result(name, "<a:KeyValuePairOfstringanyType><b:key>EntityMetadata</b:key><b:value i:type=\"c:ArrayOfEntityMetadata\" xmlns:c=\"" + Contracts + "/Metadata\">" + all + "</b:value></a:KeyValuePairOfstringanyType>");
                case "SetState":
                    XmlElement moniker = p["EntityMoniker"];
                    SetState(Child(moniker, "LogicalName").InnerText.Trim(), Child(moniker, "Id").InnerText.Trim(), OptionValue(p["State"]), OptionValue(p["Status"]));
                    return Result(name, "");
                case "Create":
                    return Result(name, Pair("id", "c:guid\" xmlns:c=\"http://schemas.microsoft.com/2003/10/Serialization/", Create(p["Target"])));
                case "Update":
                    Update(p["Target"]);
                    return Result(name, "");
                case "Delete":
                    Delete(Child(p["Target"], "LogicalName").InnerText.Trim(), Child(p["Target"], "Id").InnerText.Trim());
                    return Result(name, "");
                case "ExecuteMultiple":
                    return ExecuteMultiple(p);
                case "WhoAmI":
                    // WhoAmI gives an empty Guid here; the real service gives the calling user's
                    // id, along with business unit and organization ids.
                    return Result(name, Pair("UserId", "c:guid\" xmlns:c=\"http://schemas.microsoft.com/2003/10/Serialization/", Guid.Empty.ToString()));
                default:
                    throw new ServiceFault(-2147220989, "The request " + name + " is not supported.");
            }
        }

        private string ExecuteMultiple(Dictionary<string, XmlElement> p)
        {
            // The ReturnResponses setting is ignored and every request gets a response item, while
            // the real service leaves out successful items when ReturnResponses is false. No
            // batch-size limit is enforced either, unlike the real default of 1000 requests.
            XmlElement requests = p.ContainsKey("Requests") ? p["Requests"] : null;
            bool continueOnError = false;
            if (p.ContainsKey("Settings") && Child(p["Settings"], "ContinueOnError") != null)
                continueOnError = Child(p["Settings"], "ContinueOnError").InnerText.Trim() == "true";
            StringBuilder items = new StringBuilder();
            bool faulted = false;
            int index = 0;
            foreach (XmlElement r in requests == null ? Enumerable.Empty<XmlElement>() : requests.ChildNodes.OfType<XmlElement>())
            {
                items.Append("<c:ExecuteMultipleResponseItem>");
                try
                {
                    string result = Execute(r);
                    items.Append("<c:Fault i:nil=\"true\"/><c:RequestIndex>").Append(index).Append("</c:RequestIndex><c:Response>").Append(result).Append("</c:Response>");
                }
                catch (ServiceFault f)
                {
                    faulted = true;
                    items.Append("<c:Fault><a:ErrorCode>").Append(f.Code).Append("</a:ErrorCode><a:Message>").Append(SecurityElement.Escape(f.Message)).Append("</a:Message></c:Fault><c:RequestIndex>").Append(index).Append("</c:RequestIndex><c:Response i:nil=\"true\"/>");
                }
                items.Append("</c:ExecuteMultipleResponseItem>");
                index++;
                if (faulted && !continueOnError) break;
            }
            return Result("ExecuteMultiple", Pair("IsFaulted", "c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema", faulted ? "true" : "false")
                + "<a:KeyValuePairOfstringanyType><b:key>Responses</b:key><b:value i:type=\"c:ExecuteMultipleResponseItemCollection\" xmlns:c=\"" + Contracts + "\">" + items + "</b:value></a:KeyValuePairOfstringanyType>");
        }

        private static int OptionValue(XmlElement value)
        {
            XmlElement v = Child(value, "Value");
            return int.Parse((v ?? value).InnerText.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>The values of an Entity element (Attributes key/value pairs), typed by their i:type.</summary>
        private Dictionary<string, object> Values(XmlElement entity, EntityDef def)
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            XmlElement attributes = Child(entity, "Attributes");
            if (attributes != null)
                foreach (XmlElement kv in attributes.ChildNodes.OfType<XmlElement>())
                {
                    string key = Child(kv, "key").InnerText.Trim();
                    XmlElement value = Child(kv, "value");
                    if (def.Find(key) == null)
                        throw new ServiceFault(-2147217149, "'" + def.Name + "' entity doesn't contain attribute with Name = '" + key + "'.");
                    // Values are kept as text without being checked against the attribute's type,
                    // while the real service rejects a value of the wrong type.
                    if (value == null || value.GetAttribute("nil", "http://www.w3.org/2001/XMLSchema-instance") == "true") { values[key] = null; continue; }
                    string type = Type(value);
                    if (type == "OptionSetValue" || type == "Money") values[key] = Child(value, "Value").InnerText.Trim();
                    else if (type == "EntityReference") values[key] = Child(value, "Id").InnerText.Trim();
                    else values[key] = value.InnerText;
                }
            return values;
        }

        private string Create(XmlElement entity)
        {
            EntityDef def = Entity(Child(entity, "LogicalName").InnerText.Trim());
            var values = Values(entity, def);
            XmlElement id = Child(entity, "Id");
            if (id != null && id.InnerText.Trim().Length > 0 && id.InnerText.Trim() != Guid.Empty.ToString()) values[def.PrimaryId] = id.InnerText.Trim();
            return Add(def.Name, values);
        }

        private Dictionary<string, object> Find(EntityDef def, string id)
        {
            var record = Records[def.Name].FirstOrDefault(r => string.Equals(Convert.ToString(r[def.PrimaryId]), id, StringComparison.OrdinalIgnoreCase));
            if (record == null) throw new ServiceFault(-2147220969, def.Name + " With Id = " + id + " Does Not Exist");
            return record;
        }

        private void Update(XmlElement entity)
        {
            EntityDef def = Entity(Child(entity, "LogicalName").InnerText.Trim());
            var values = Values(entity, def);
            string id = Child(entity, "Id") != null ? Child(entity, "Id").InnerText.Trim() : null;
            if ((string.IsNullOrEmpty(id) || id == Guid.Empty.ToString()) && values.ContainsKey(def.PrimaryId)) id = Convert.ToString(values[def.PrimaryId]);
            var record = Find(def, id);
            foreach (var kv in values) if (!string.Equals(kv.Key, def.PrimaryId, StringComparison.OrdinalIgnoreCase)) record[kv.Key] = kv.Value;
        }

        private void Delete(string entity, string id)
        {
            EntityDef def = Entity(entity.Trim());
            Records[def.Name].Remove(Find(def, id.Trim()));
        }

        private void SetState(string entity, string id, int state, int status)
        {
            EntityDef def = Entity(entity);
            var record = Find(def, id);
            if (def.Find("statecode") == null) throw new ServiceFault(-2147220989, def.Name + " has no state.");
            // Any state and status numbers are stored here, while the real service rejects a
            // status that does not belong to the state.
            record["statecode"] = state.ToString(CultureInfo.InvariantCulture);
            if (def.Find("statuscode") != null) record["statuscode"] = status.ToString(CultureInfo.InvariantCulture);
        }

        private static string Label(string text)
        {
            string t = SecurityElement.Escape(text ?? "");
            return "<a:LocalizedLabels><a:LocalizedLabel><a:Label>" + t + "</a:Label><a:LanguageCode>1033</a:LanguageCode></a:LocalizedLabel></a:LocalizedLabels><a:UserLocalizedLabel><a:Label>" + t + "</a:Label><a:LanguageCode>1033</a:LanguageCode></a:UserLocalizedLabel>";
        }

        private static string EntityMetadata(EntityDef def, bool withAttributes)
        {
            StringBuilder sb = new StringBuilder();
            if (withAttributes)
            {
                sb.Append("<c:Attributes>");
                foreach (AttributeDef a in def.Attributes)
                {
                    string type = a.Type == "Uniqueidentifier" && a.Name == def.PrimaryId ? "Uniqueidentifier" : a.Type;
                    sb.Append("<c:AttributeMetadata i:type=\"c:").Append(type).Append("AttributeMetadata\">");
                    sb.Append("<c:AttributeOf i:nil=\"true\"/><c:AttributeType>").Append(type).Append("</c:AttributeType>");
                    sb.Append("<c:Description>").Append(Label("")).Append("</c:Description>");
                    sb.Append("<c:DisplayName>").Append(Label(a.DisplayName)).Append("</c:DisplayName>");
                    sb.Append("<c:EntityLogicalName>").Append(def.Name).Append("</c:EntityLogicalName>");
                    bool key = a.Name == def.PrimaryId;
                    sb.Append("<c:IsValidForCreate>").Append(a.Type == "State" || a.Type == "Status" ? "false" : "true").Append("</c:IsValidForCreate>");
                    sb.Append("<c:IsValidForRead>true</c:IsValidForRead>");
                    sb.Append("<c:IsValidForUpdate>").Append(key || a.Type == "State" ? "false" : "true").Append("</c:IsValidForUpdate>");
                    sb.Append("<c:LogicalName>").Append(a.Name).Append("</c:LogicalName><c:SchemaName>").Append(a.DisplayName).Append("</c:SchemaName>");
                    // Every String and Memo attribute reports a MaxLength of 100 here, while the
                    // real service reports each attribute's own maximum.
                    if (a.Type == "String" || a.Type == "Memo") sb.Append("<c:MaxLength>100</c:MaxLength>");
                    if (a.Options.Count > 0)
                    {
                        sb.Append("<c:OptionSet><c:Options>");
                        foreach (var o in a.Options)
                            sb.Append("<c:OptionMetadata><c:Label>").Append(Label(o.Value)).Append("</c:Label><c:Value>").Append(o.Key).Append("</c:Value></c:OptionMetadata>");
                        sb.Append("</c:Options></c:OptionSet>");
                    }
                    sb.Append("</c:AttributeMetadata>");
                }
                sb.Append("</c:Attributes>");
            }
            sb.Append("<c:DisplayName>").Append(Label(def.DisplayName)).Append("</c:DisplayName>");
            sb.Append("<c:LogicalName>").Append(def.Name).Append("</c:LogicalName>");
            sb.Append("<c:PrimaryIdAttribute>").Append(def.PrimaryId).Append("</c:PrimaryIdAttribute>");
            sb.Append("<c:SchemaName>").Append(def.DisplayName).Append("</c:SchemaName>");
            return sb.ToString();
        }

        /// <summary>
        /// The attribute value of a record as the service writes it (type and inner XML). A Lookup, Customer or Owner
        /// value (the id of the record it points to) is an EntityReference: the id, the logical name of the entity that
        /// holds that record and the record's name (its first String attribute).
        /// </summary>
        internal string Value(AttributeDef attr, object value)
        {
            string v = SecurityElement.Escape(Convert.ToString(value, CultureInfo.InvariantCulture));
            switch (attr == null ? "String" : attr.Type)
            {
                case "Lookup":
                case "Customer":
                case "Owner":
                    foreach (EntityDef target in Entities.Values)
                    {
                        var record = Records[target.Name].FirstOrDefault(r => string.Equals(Convert.ToString(r[target.PrimaryId]), Convert.ToString(value), StringComparison.OrdinalIgnoreCase));
                        if (record == null) continue;
                        AttributeDef name = target.Attributes.FirstOrDefault(a => a.Type == "String");
                        object text;
                        return "<b:value i:type=\"a:EntityReference\"><a:Id>" + v + "</a:Id><a:LogicalName>" + target.Name + "</a:LogicalName><a:Name>"
                            + SecurityElement.Escape(name != null && record.TryGetValue(name.Name, out text) ? Convert.ToString(text) : "") + "</a:Name></b:value>";
                    }
                    throw new ServiceFault(-2147220969, attr.Name + " points to " + v + ", which does not exist.");
                case "Integer": return "<b:value i:type=\"c:int\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">" + v + "</b:value>";
                case "Decimal": return "<b:value i:type=\"c:decimal\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">" + v + "</b:value>";
                case "Boolean": return "<b:value i:type=\"c:boolean\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">" + v + "</b:value>";
                case "DateTime": return "<b:value i:type=\"c:dateTime\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">" + v + "</b:value>";
                case "Uniqueidentifier": return "<b:value i:type=\"c:guid\" xmlns:c=\"http://schemas.microsoft.com/2003/10/Serialization/\">" + v + "</b:value>";
                case "Picklist":
                case "State":
                case "Status": return "<b:value i:type=\"a:OptionSetValue\"><a:Value>" + v + "</a:Value></b:value>";
                default: return "<b:value i:type=\"c:string\" xmlns:c=\"http://www.w3.org/2001/XMLSchema\">" + v + "</b:value>";
            }
        }
    }
}
