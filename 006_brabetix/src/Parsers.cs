using System;
using System.Collections.Generic;

namespace brabetix
{
    /// <summary>
    /// Base of the reply parsers written by element name: every element gets the state its local name is given in
    /// Names (others 200, still read through), so a value is recognised wherever it sits in the reply.
    /// </summary>
    internal abstract class HFk : HFD
    {
        private readonly Dictionary<string, int> names = new Dictionary<string, int>();
        protected internal HFk(HHC c, params string[] tracked) : base(c)
        {
            for (int i = 0; i < tracked.Length; i++)
                names[tracked[i]] = i + 1;
        }
        protected internal override int oX(int a, string s)
        {
            int state;
            // Names match exactly, case included; an untracked element gets 200 and its children
            // are still read.
            return names.TryGetValue(s, out state) ? state : 200;
        }
        /// <summary>True when the element being opened is marked i:nil="true".</summary>
        protected internal bool Nil()
        {
            // Looks at the attributes of the element being opened; name and value are compared
            // ignoring case.
            for (int i = 0; i < x.Q(); i++)
                if (RO.sQ(x.y(i), "nil") && RO.sQ(x.s(i), "true")) return true;
            return false;
        }
        /// <summary>
        /// An untracked name throws KeyNotFoundException.
        /// </summary>
        protected internal int Of(string name) { return names[name]; }
    }

    /// <summary>Outcome of a create: f success, E the new id.</summary>
    internal sealed class HFa
    {
        public bool f = true;
        public string E = "";
    }

    /// <summary>One answered request of an ExecuteMultiple: l its index, I the result values by key.</summary>
    internal sealed class HFt
    {
        public string l = "";
        public CDR I = new CDR();
    }

    /// <summary>Outcome of an ExecuteMultiple: t success, G the answers; on a fault b code, V message, s request index.</summary>
    internal sealed class HFz
    {
        public bool t = true;
        public CCU<HFt> G = new CCU<HFt>();
        public string b = "", V = "", s = "";
    }

    /// <summary>Outcome of a named organization request: r success, I the result values by key; k code, W message.</summary>
    internal sealed class HLJ
    {
        public bool r = true;
        public CDR I = new CDR();
        public string k = "", W = "";
    }

    /// <summary>Reads the version of a RetrieveVersion reply (the Version result value) and hands it on as a string.</summary>
    internal sealed class HLF : HFk
    {
        private string version = "";
        public HLF(HHC c) : base(c, "Envelope", "value") { }
        protected internal override void oC(int a, string s) { }
        protected internal override void Un(int a, string s, string s1)
        {
            // Envelope closes last, so the version is complete here; with no value element, "" is
            // handed on.
            if (a == Of("value")) version = RO.wB(s1).Trim();
            else if (a == Of("Envelope")) FR(version);
        }
    }

    /// <summary>Reads a Create reply: the CreateResult id, or a fault.</summary>
    internal sealed class HFm : HFk
    {
        private readonly HFa result = new HFa();
        public HFm(HHC c) : base(c, "Envelope", "CreateResult", "Fault") { }
        protected internal override void oC(int a, string s) { if (a == Of("Fault")) result.f = false; }
        protected internal override void Un(int a, string s, string s1)
        {
            if (a == Of("CreateResult")) result.E = RO.wB(s1).Trim();
            else if (a == Of("Envelope")) FR(result);
        }
    }

    /// <summary>Reads an Execute reply of a record request: success, and the first result value as the id; a fault fails it.</summary>
    internal sealed class HFx : HFk
    {
        private readonly HFa result = new HFa();
        public HFx(HHC c) : base(c, "Envelope", "value", "Fault") { }
        protected internal override void oC(int a, string s) { if (a == Of("Fault")) result.f = false; }
        protected internal override void Un(int a, string s, string s1)
        {
            // Only the first value is kept as the id; later values are ignored.
            if (a == Of("value") && RO.wX(result.E)) result.E = RO.wB(s1).Trim();
            else if (a == Of("Envelope")) FR(result);
        }
    }

    /// <summary>Reads an ExecuteMultiple reply of creates: one HFt per answered request (index and result values), or the first fault.</summary>
    internal sealed class HLO : HFk
    {
        private readonly HFz result = new HFz();
        private HFt item;
        private string key;
        private bool inFault;
        public HLO(HHC c) : base(c, "Envelope", "ExecuteMultipleResponseItem", "RequestIndex", "Response", "key", "value", "Fault", "ErrorCode", "Message") { }
        protected internal override void oC(int a, string s)
        {
            if (a == Of("ExecuteMultipleResponseItem")) item = new HFt();
            else if (a == Of("Fault") && !Nil()) { inFault = true; result.t = false; }
        }
        protected internal override void Un(int a, string s, string s1)
        {
            string v = RO.wB(s1).Trim();
            // The index goes to the open item and, inside a fault, marks the failing request.
            if (a == Of("RequestIndex")) { if (item != null) item.l = v; if (inFault) result.s = v; }
            else if (a == Of("key")) key = v;
            else if (a == Of("value") && item != null && key != null && !RO.sQ(key, "Responses") && !RO.sQ(key, "IsFaulted")) item.I.h(key, v);
            else if (a == Of("ErrorCode") && inFault && RO.wX(result.b)) result.b = v;
            else if (a == Of("Message") && inFault && RO.wX(result.V)) result.V = v;
            else if (a == Of("ExecuteMultipleResponseItem")) { if (item != null && result.t) result.G.Add(item); item = null; }
            else if (a == Of("Envelope")) FR(result);
        }
    }

    /// <summary>Reads the reply of a single request (e.g. Update): success unless a fault, whose code and message it keeps.</summary>
    internal sealed class HLC : HFk
    {
        private readonly HFe result = new HFe();
        public HLC(HHC c) : base(c, "Envelope", "Fault", "ErrorCode", "Message") { }
        protected internal override void oC(int a, string s) { if (a == Of("Fault") && !Nil()) result.T = false; }
        protected internal override void Un(int a, string s, string s1)
        {
            if (a == Of("ErrorCode") && !result.T && RO.wX(result.i)) result.i = RO.wB(s1).Trim();
            else if (a == Of("Message") && !result.T && RO.wX(result.x)) result.x = RO.wB(s1).Trim();
            else if (a == Of("Envelope")) FR(result);
        }
    }

    /// <summary>
    /// Reads the reply of an ExecuteMultiple or a single Execute: one HFe per answered request, failed where the
    /// answer holds a fault; a fault of the whole request gives one failed HFe.
    /// </summary>
    internal sealed class HLH : HFk
    {
        private readonly CCU<HFe> results = new CCU<HFe>();
        private HFe item;
        private HFe top;
        private bool sawItems;
        public HLH(HHC c) : base(c, "Envelope", "ExecuteMultipleResponseItem", "Fault", "ErrorCode", "Message", "ExecuteResponse", "UpdateResponse", "DeleteResponse") { }
        private HFe Current { get { return item ?? top; } }
        protected internal override void oC(int a, string s)
        {
            if (a == Of("ExecuteMultipleResponseItem")) { item = new HFe(); sawItems = true; }
            else if (a == Of("Fault") && !Nil())
            {
                // A fault outside any item makes the one result of the whole request; inside an
                // item, the fault marks that item through Current.
                if (item == null && top == null) top = new HFe("", "");
                Current.T = false;
            }
        }
        protected internal override void Un(int a, string s, string s1)
        {
            string v = RO.wB(s1).Trim();
            if (a == Of("ErrorCode") && Current != null && !Current.T && RO.wX(Current.i)) Current.i = v;
            else if (a == Of("Message") && Current != null && !Current.T && RO.wX(Current.x)) Current.x = v;
            else if (a == Of("ExecuteMultipleResponseItem")) { results.Add(item); item = null; }
            else if (a == Of("Envelope"))
            {
                // A top-level fault comes after the item results. With no items and no fault, one
                // successful result is given, so a single Execute answers with exactly one.
                if (top != null) results.Add(top);
                else if (!sawItems) results.Add(new HFe());
                FR(results);
            }
        }
    }

    /// <summary>Reads the reply of a named organization request: its result values by key, or a fault.</summary>
    internal sealed class HLR : HFk
    {
        private readonly HLJ result = new HLJ();
        private string key;
        public HLR(HHC c) : base(c, "Envelope", "key", "value", "Fault", "ErrorCode", "Message") { }
        protected internal override void oC(int a, string s) { if (a == Of("Fault") && !Nil()) result.r = false; }
        protected internal override void Un(int a, string s, string s1)
        {
            string v = RO.wB(s1).Trim();
            if (a == Of("key")) key = v;
            else if (a == Of("value") && key != null) { result.I.h(key, v); key = null; }
            else if (a == Of("ErrorCode") && !result.r && RO.wX(result.k)) result.k = v;
            else if (a == Of("Message") && !result.r && RO.wX(result.W)) result.W = v;
            else if (a == Of("Envelope")) FR(result);
        }
    }

    /// <summary>
    /// Reads the organization replies of HJU: a RetrieveOrganizations reply gives ["OrganizationIdResp", unique
    /// name, id], a Retrieve of the organization record gives ["PricingDecimalPrecisionResp", precision, "", language code].
    /// </summary>
    internal sealed class HFw : HFk
    {
        private readonly CCU<string> values = new CCU<string>();
        private string key, orgId = "", orgName = "", precision = "", language = "";
        private bool discovery;
        public HFw(HHC c) : base(c, "Envelope", "RetrieveOrganizationsResponse", "OrganizationId", "UniqueName", "key", "value") { }
        protected internal override void oC(int a, string s) { if (a == Of("RetrieveOrganizationsResponse")) discovery = true; }
        protected internal override void Un(int a, string s, string s1)
        {
            string v = RO.wB(s1).Trim();
            if (a == Of("OrganizationId")) orgId = v;
            else if (a == Of("UniqueName")) orgName = v;
            else if (a == Of("key")) key = v;
            else if (a == Of("value") && key != null)
            {
                if (RO.sQ(key, "pricingdecimalprecision")) precision = v;
                else if (RO.sQ(key, "languagecode")) language = v;
                key = null;
            }
            else if (a == Of("Envelope"))
            {
                // Which layout is given depends only on whether a RetrieveOrganizationsResponse
                // was opened. The "" keeps the language code at index 3.
                if (discovery) { values.Add("OrganizationIdResp"); values.Add(orgName); values.Add(orgId); }
                else { values.Add("PricingDecimalPrecisionResp"); values.Add(precision); values.Add(""); values.Add(language); }
                FR(values);
            }
        }
    }

    /// <summary>
    /// Reads the EntityMetadata of a RetrieveAllEntities reply: one EntityQueryResult per entity (logical name,
    /// schema name, primary id attribute, the display name's label), for ListEntities and its twins.
    /// </summary>
    internal sealed class HFc : HFk
    {
        private System.Data.CData.DynamicsCRM.Services.EntityQueryResult entity;
        private int nameDepth;
        public HFc(HHC c) : base(c, "EntityMetadata", "LogicalName", "SchemaName", "DisplayName", "Label", "PrimaryIdAttribute", "Attributes") { }
        protected internal override void oC(int a, string s)
        {
            // nameDepth is 1 inside DisplayName, -1 inside Attributes, and 0 otherwise.
            if (a == Of("EntityMetadata")) { entity = new System.Data.CData.DynamicsCRM.Services.EntityQueryResult(); nameDepth = 0; }
            else if (a == Of("DisplayName")) nameDepth = 1;
            else if (a == Of("Attributes")) nameDepth = -1;
        }
        protected internal override void Un(int a, string s, string s1)
        {
            string v = RO.wB(s1).Trim();
            if (entity == null) return;
            // Everything inside Attributes is skipped until it closes, so the attributes' own
            // names and labels never overwrite the entity's.
            if (nameDepth < 0) { if (a == Of("Attributes")) nameDepth = 0; return; }
            // The first LogicalName and SchemaName win; later ones inside the entity are ignored.
            if (a == Of("LogicalName") && entity.logicalName == null) entity.logicalName = v;
            else if (a == Of("SchemaName") && entity.schemaName == null) entity.schemaName = v;
            else if (a == Of("PrimaryIdAttribute")) entity.primaryAttrName = v;
            else if (a == Of("Label") && nameDepth == 1 && entity.displayname == null) entity.displayname = v;
            else if (a == Of("DisplayName")) nameDepth = 0;
            else if (a == Of("EntityMetadata") && !RO.wX(entity.logicalName)) { FR(entity); entity = null; }
        }
    }
}

namespace System.Data.CData.DynamicsCRM.Services
{
    /// <summary>One entity of an entity list: its entity set (logical) name, schema name, primary id attribute and display name.</summary>
    internal sealed class EntityQueryResult
    {
        public string logicalName, schemaName, primaryAttrName, displayname;
        /// <summary>
        /// The entity is queried by its logical name.
        /// </summary>
        public string GetQuery() { return logicalName; }
    }

    /// <summary>Pieces of the operations' descriptions (rsb:info).</summary>
    internal static class DynamicsCRMStubs
    {
        /// <summary>The outputs of an entity list (ListEntities).</summary>
        public const string RSBINFO_ENTITYOUTPUTS = "<output name='entityset'/><output name='schemaname'/><output name='logicalname'/><output name='primaryattribute'/><output name='displayname'/>";
    }
}
