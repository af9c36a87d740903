// Part of the Dynamics CRM Organization-service stand-in: runs a FetchXML query over the records the stand-in
// keeps (attributes, filters with nested and/or, link-entity joins inner/outer, order, count/page) and writes the
// RetrieveMultiple result (Entities, MoreRecords, PagingCookie).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace DynamicsCrmStandIn
{
    internal sealed class FetchQuery
    {
        private readonly OrganizationService service;
        private readonly XmlElement fetch;

        /// <summary>A result row: the main record and the linked records by alias.</summary>
        private sealed class Row
        {
            public Dictionary<string, object> Main;
            public readonly Dictionary<string, Dictionary<string, object>> Linked = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);
        }

        public FetchQuery(OrganizationService service, string fetchXml)
        {
            this.service = service;
            XmlDocument doc = new XmlDocument();
            try { doc.LoadXml(fetchXml); }
            catch (XmlException ex) { throw new ServiceFault(-2147220989, "Invalid FetchXML: " + ex.Message); }
            fetch = doc.DocumentElement;
        }

        private EntityDef Entity(string name)
        {
            EntityDef def;
            if (name == null || !service.Entities.TryGetValue(name, out def))
                throw new ServiceFault(-2147217150, "Could not find entity '" + name + "'.");
            return def;
        }

        private static IEnumerable<XmlElement> Children(XmlElement e, string name)
        {
            return e.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == name);
        }

        public string Run()
        {
            XmlElement entity = Children(fetch, "entity").FirstOrDefault();
            if (entity == null) throw new ServiceFault(-2147220989, "The FetchXML has no entity.");
            EntityDef def = Entity(entity.GetAttribute("name"));
            foreach (XmlElement a in Children(entity, "attribute"))
                if (def.Find(a.GetAttribute("name")) == null)
                    throw new ServiceFault(-2147217149, "'" + def.Name + "' entity doesn't contain attribute with Name = '" + a.GetAttribute("name") + "'.");
            List<Row> rows = service.Records[def.Name].Select(r => new Row { Main = r }).ToList();
            foreach (XmlElement link in Children(entity, "link-entity"))
                rows = Join(rows, link, null);
            foreach (XmlElement filter in Children(entity, "filter"))
                rows = rows.Where(r => Test(filter, def, r, null)).ToList();
            // Only order elements directly under the entity are applied, and only on the main
            // record's attributes; the service also sorts by order elements inside a link-entity.
            foreach (XmlElement order in Children(entity, "order").Reverse())
            {
                string attr = order.HasAttribute("attribute") ? order.GetAttribute("attribute") : order.GetAttribute("alias");
                bool desc = order.GetAttribute("descending") == "true";
                rows = (desc ? rows.OrderByDescending(r => Get(r.Main, attr), Comparer.Instance) : rows.OrderBy(r => Get(r.Main, attr), Comparer.Instance)).ToList();
            }
            int count = ParseInt(fetch.GetAttribute("count"), 0);
            int top = ParseInt(fetch.GetAttribute("top"), 0);
            int page = Math.Max(1, ParseInt(fetch.GetAttribute("page"), 1));
            if (top > 0) rows = rows.Take(top).ToList();
            bool more = false;
            if (count > 0)
            {
                more = rows.Count > page * count;
                rows = rows.Skip((page - 1) * count).Take(count).ToList();
            }
            StringBuilder sb = new StringBuilder("<a:Entities>");
            foreach (Row row in rows)
            {
                sb.Append("<a:Entity><a:Attributes xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">");
                bool all = Children(entity, "all-attributes").Any() || !Children(entity, "attribute").Any();
                IEnumerable<KeyValuePair<string, string>> attrs = all
                    ? def.Attributes.Select(a => new KeyValuePair<string, string>(a.Name, a.Name))
                    : Children(entity, "attribute").Select(a => new KeyValuePair<string, string>(a.GetAttribute("name"), a.HasAttribute("alias") ? a.GetAttribute("alias") : a.GetAttribute("name")));
                foreach (var a in attrs)
                {
                    object v = Get(row.Main, a.Key);
                    if (v == null) continue;
                    sb.Append("<a:KeyValuePairOfstringanyType><b:key>").Append(a.Value).Append("</b:key>").Append(service.Value(def.Find(a.Key), v)).Append("</a:KeyValuePairOfstringanyType>");
                }
                AppendLinked(sb, entity, row);
                sb.Append("</a:Attributes><a:EntityState i:nil=\"true\"/><a:FormattedValues xmlns:b=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">");
                // Option values are also given with their labels.
                foreach (var a in attrs)
                {
                    AttributeDef attr = def.Find(a.Key);
                    object v = Get(row.Main, a.Key);
                    int option;
                    string label;
                    if (attr != null && v != null && int.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), out option) && attr.Options.TryGetValue(option, out label))
                        sb.Append("<a:KeyValuePairOfstringstring><b:key>").Append(a.Value).Append("</b:key><b:value>").Append(SecurityElement.Escape(label)).Append("</b:value></a:KeyValuePairOfstringstring>");
                }
                sb.Append("</a:FormattedValues>");
                sb.Append("<a:Id>").Append(Get(row.Main, def.PrimaryId)).Append("</a:Id><a:LogicalName>").Append(def.Name).Append("</a:LogicalName><a:RelatedEntities/></a:Entity>");
            }
            sb.Append("</a:Entities><a:EntityName>").Append(def.Name).Append("</a:EntityName><a:MinActiveRowVersion>-1</a:MinActiveRowVersion>");
            sb.Append("<a:MoreRecords>").Append(more ? "true" : "false").Append("</a:MoreRecords>");
            // The cookie carries only the page number, and a paging-cookie given in the query is
            // ignored; the service's cookie also names the first and last record of the page.
            sb.Append("<a:PagingCookie>").Append(SecurityElement.Escape("<cookie page=\"" + page + "\"/>")).Append("</a:PagingCookie>");
            // The total is always -1, even when the query asks for returntotalrecordcount, which
            // the service then fills in.
            sb.Append("<a:TotalRecordCount>-1</a:TotalRecordCount><a:TotalRecordCountLimitExceeded>false</a:TotalRecordCountLimitExceeded>");
            return sb.ToString();
        }

        private void AppendLinked(StringBuilder sb, XmlElement parent, Row row)
        {
            foreach (XmlElement link in Children(parent, "link-entity"))
            {
                EntityDef def = Entity(link.GetAttribute("name"));
                string alias = link.HasAttribute("alias") ? link.GetAttribute("alias") : def.Name;
                Dictionary<string, object> linked;
                row.Linked.TryGetValue(alias, out linked);
                IEnumerable<XmlElement> attrs = Children(link, "attribute");
                if (Children(link, "all-attributes").Any())
                    attrs = def.Attributes.Select(a => { XmlElement e = link.OwnerDocument.CreateElement("attribute"); e.SetAttribute("name", a.Name); return e; });
                foreach (XmlElement a in attrs)
                {
                    string name = a.GetAttribute("name");
                    object v = linked == null ? null : Get(linked, name);
                    if (v == null) continue;
                    string key = a.HasAttribute("alias") ? a.GetAttribute("alias") : alias + "." + name;
                    string inner = service.Value(def.Find(name), v).Replace("<b:value ", "<a:Value ").Replace("</b:value>", "</a:Value>");
                    sb.Append("<a:KeyValuePairOfstringanyType><b:key>").Append(key).Append("</b:key><b:value i:type=\"a:AliasedValue\"><a:AttributeLogicalName>").Append(name)
                        .Append("</a:AttributeLogicalName><a:EntityLogicalName>").Append(def.Name).Append("</a:EntityLogicalName>").Append(inner).Append("</b:value></a:KeyValuePairOfstringanyType>");
                }
                AppendLinked(sb, link, row);
            }
        }

        /// <summary>Joins the linked entity: its "from" attribute matches the parent's "to" attribute (the main record, or the parent link).</summary>
        private List<Row> Join(List<Row> rows, XmlElement link, string parentAlias)
        {
            EntityDef def = Entity(link.GetAttribute("name"));
            string alias = link.HasAttribute("alias") ? link.GetAttribute("alias") : def.Name;
            string from = link.GetAttribute("from"), to = link.GetAttribute("to");
            bool outer = link.GetAttribute("link-type") == "outer";
            List<Row> result = new List<Row>();
            foreach (Row row in rows)
            {
                Dictionary<string, object> parent = parentAlias == null ? row.Main : (row.Linked.ContainsKey(parentAlias) ? row.Linked[parentAlias] : null);
                object key = parent == null ? null : Get(parent, to);
                var matches = service.Records[def.Name].Where(r => key != null && Comparer.Instance.Compare(Get(r, from), key) == 0
                    && Children(link, "filter").All(f => Test(f, def, new Row { Main = r }, null))).ToList();
                if (matches.Count == 0 && outer) result.Add(row);
                foreach (var m in matches)
                {
                    Row copy = new Row { Main = row.Main };
                    foreach (var kv in row.Linked) copy.Linked[kv.Key] = kv.Value;
                    copy.Linked[alias] = m;
                    result.Add(copy);
                }
            }
            foreach (XmlElement inner in Children(link, "link-entity"))
                result = Join(result, inner, alias);
            return result;
        }

        private static object Get(Dictionary<string, object> record, string name)
        {
            object v;
            return record != null && name != null && record.TryGetValue(name, out v) ? v : null;
        }

        private bool Test(XmlElement filter, EntityDef def, Row row, string unused)
        {
            bool or = filter.GetAttribute("type") == "or";
            var results = filter.ChildNodes.OfType<XmlElement>().Select(c =>
                c.LocalName == "filter" ? Test(c, def, row, null) : c.LocalName == "condition" ? Condition(c, row) : true).ToList();
            if (results.Count == 0) return true;
            return or ? results.Any(b => b) : results.All(b => b);
        }

        private bool Condition(XmlElement c, Row row)
        {
            string attr = c.GetAttribute("attribute");
            Dictionary<string, object> record = row.Main;
            if (c.HasAttribute("entityname"))
                row.Linked.TryGetValue(c.GetAttribute("entityname"), out record);
            object value = Get(record, attr);
            string op = c.GetAttribute("operator");
            List<string> values = c.HasAttribute("value") ? new List<string> { c.GetAttribute("value") } : Children(c, "value").Select(v => v.InnerText).ToList();
            string first = values.FirstOrDefault();
            int cmp = Comparer.Instance.Compare(value, first);
            switch (op)
            {
                case "eq": return value != null && cmp == 0;
                case "ne":
                case "neq": return value != null && cmp != 0;
                case "gt": return value != null && cmp > 0;
                case "ge": return value != null && cmp >= 0;
                case "lt": return value != null && cmp < 0;
                case "le": return value != null && cmp <= 0;
                case "null": return value == null;
                case "not-null": return value != null;
                case "in": return value != null && values.Any(v => Comparer.Instance.Compare(value, v) == 0);
                case "not-in": return value != null && !values.Any(v => Comparer.Instance.Compare(value, v) == 0);
                case "like": return value != null && Like(Convert.ToString(value, CultureInfo.InvariantCulture), first);
                case "not-like": return value != null && !Like(Convert.ToString(value, CultureInfo.InvariantCulture), first);
                case "begins-with": return value != null && Convert.ToString(value).StartsWith(first ?? "", StringComparison.OrdinalIgnoreCase);
                case "ends-with": return value != null && Convert.ToString(value).EndsWith(first ?? "", StringComparison.OrdinalIgnoreCase);
                case "not-begin-with": return value != null && !Convert.ToString(value).StartsWith(first ?? "", StringComparison.OrdinalIgnoreCase);
                case "not-end-with": return value != null && !Convert.ToString(value).EndsWith(first ?? "", StringComparison.OrdinalIgnoreCase);
                case "between": return value != null && values.Count == 2 && Comparer.Instance.Compare(value, values[0]) >= 0 && Comparer.Instance.Compare(value, values[1]) <= 0;
                // Date and user operators such as last-x-days or eq-userid end here as
                // unsupported, though the service accepts them.
                default: throw new ServiceFault(-2147220989, "The condition operator " + op + " is not supported.");
            }
        }

        private static bool Like(string text, string pattern)
        {
            string regex = "^" + Regex.Escape(pattern ?? "").Replace("%", ".*").Replace("_", ".") + "$";
            return Regex.IsMatch(text, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        private static int ParseInt(string s, int def)
        {
            int v;
            return int.TryParse(s, out v) ? v : def;
        }

        /// <summary>Compares values as numbers when both are numbers, as guids when both are guids, else as text ignoring case.</summary>
        internal sealed class Comparer : IComparer<object>
        {
            public static readonly Comparer Instance = new Comparer();
            public int Compare(object x, object y)
            {
                if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
                string a = Convert.ToString(x, CultureInfo.InvariantCulture), b = Convert.ToString(y, CultureInfo.InvariantCulture);
                decimal da, db;
                // Any two values that both read as numbers compare as numbers, whatever the
                // attribute's type, so the text "10" sorts after "9"; the service compares text
                // attributes as text.
                if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out da) && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out db))
                    return da.CompareTo(db);
                Guid ga, gb;
                if (Guid.TryParse(a, out ga) && Guid.TryParse(b, out gb))
                    return ga.CompareTo(gb);
                return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
