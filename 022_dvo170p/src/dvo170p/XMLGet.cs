/*
 * Runs an XML request operation that returns item rows. e reads the request and mapping inputs,
 * configures a YA object held in M with page size, prefix, element, aggregate, delimited and
 * sub-repeat settings, registers this object with it, and calls T. vB takes batches of rows and
 * copies each row into an output row. It then adds response headers, joined aggregate values and
 * split aggregate attributes, and stops once the limit is passed. After T, e throws base.i if it
 * is set and checks the result-code and error-message paths. vB reads input, limit and
 * splitAggregateNames, which only e assigns, so e must run before any batch arrives.
 */
using System;

namespace dvo170p {
internal class XmlGet: YQS, PN, PE {
    /// <summary>
    /// Builds the descriptor by appending shared YQS fragments, then this operation's own inputs
    /// and its wildcard output.
    /// </summary>
    public string p() {
        string info = "<rsb:info desc=\u0027Get, put, or post an XML file using the specified URI.\u0027> ";
        info = info + YQS.y;
        info = info + YQS.boz;
        info = info + YQS.bpa;
        info = info + YQS.q;
        info = info + YQS.F;
        info = info + YQS.I;
        info = info + YQS.B;
        info = info + "<input name=user                       desc=\u0027The username used for authentication.\u0027 /><input name=password                   desc=\u0027The password used for authentication.\u0027 /><input name=authscheme                 desc=\u0027The authorization method to use. Only relevant if user and password are provided.\u0027 values=\u0027BASIC,DIGEST,NONE,NTLM,NEGOTIATE\u0027 default=\u0027BASIC\u0027 /><input name=kerberostoken              desc=\u0027The Kerberos token used for authentication.\u0027 /><input name=paramname#                 desc=\u0027The name for each parameter to pass with the request.\u0027/><input name=paramvalue#                desc=\u0027The value for each parameter to pass with the request.\u0027/><input name=cookie:*                   desc=\u0027Any cookies that should be added to the request.\u0027 /><input name=method                     desc=\u0027The HTTP method to use.\u0027 values=\u0027GET, POST, PUT, DELETE, MERGE\u0027 default=\u0027GET\u0027/><input name=data                       desc=\u0027Data to include in the PUT or the POST. To post a file use a file:// URI.\u0027 default=\u0027\u0027 /><input name=contenttype                desc=\u0027The content type of the POST. Relevant only if data is specified.\u0027 default=\u0027\u0027 /><input name=repeatelement#             desc=\u0027The XPath to an element that is repeated in the document (for example, /rss/channel/item).\u0027 default=\u0027/\u0027 /><input name=subrepeatelement#          desc=\u0027The XPath of the sub-repeat element.\u0027/><input name=indexparentnodes           desc=\u0027Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.\u0027 default=\u0027TRUE\u0027 values=\u0027TRUE, FALSE\u0027/><input name=getallrepeatelementtags    desc=\u0027Whether to get all elements under repeatelement regardless of whether or not they are specified in the elementmap or elementarraymap.\u0027 default=\u0027TRUE\u0027 values=\u0027TRUE, FALSE\u0027/><input name=elementmappath#            desc=\u0027The XPath to the subelement that you want to specify as columns within your chosen row. This can be relative to the item (for example, title) or absolute (for example, /rss/@version).\u0027  default=\u0027\u0027 /><input name=elementmapname#            desc=\u0027The name of the chosen elementmappath. The elementmapname input can be used to give a name to the XPath chosen in elementmappath.\u0027  default=\u0027\u0027 /><input name=elementarraymappath#       desc=\u0027The XPath to the element that you want to specify as an array.\u0027/><input name=elementarraymapname#       desc=\u0027The name of the chosen elementarraymappath.  The elementarraymapname input can be used to give a name to the XPath chosen in elementarraymappath.\u0027/><input name=aggregateformat            desc=\u0027The format to use with aggregate values.\u0027 values=\u0027json, xml\u0027 default=\u0027xml\u0027/><input name=aggregatepath#             desc=\u0027The XPath to the element that you want to return as an aggregate.\u0027/><input name=aggregatename#             desc=\u0027The name of the chosen aggregate.  The aggregatename input can be used to give a name to the aggregate XPath chosen in aggregatepath.\u0027/><input name=splitaggregatepath#        desc=\u0027The XPath of the chosen aggregate used to split multiple aggregate values into single attrs using # notation.\u0027/><input name=splitaggregatename#        desc=\u0027The name of the chosen aggregate used to split multiple aggregate values into single attrs using # notation.  The splitaggregatename input can be used to give a name to the aggregate XPath chosen in splitaggregatepath.\u0027/><input name=delimitedpath#             desc=\u0027The XPath to the element that you want to return as a delimited list.\u0027/><input name=delimitedname#             desc=\u0027The name of the chosen delimited list.  The delimitedname input can be used to give a name to the delimited list XPath chosen in delimitedpath.\u0027/><input name=fielddelimiter             desc=\u0027The field delimiter to use when creating a delimited list.\u0027 default=\u0027,\u0027/><input name=pushprefix                 desc=\u0027The prefix to be prepended to each item attr that is pushed.\u0027  default=\u0027\u0027/><input name=outputprefix               desc=\u0027Whether the prefix should be output with each pushed attribute of an item.\u0027 default=\u0027FALSE\u0027 values=\u0027TRUE, FALSE\u0027/><input name=resultcodexpath            desc=\u0027The XPath of the result code element in the response.\u0027/><input name=resultsuccesscode          desc=\u0027The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.\u0027/><input name=errormsgxpath              desc=\u0027The XPath of the error message returned in the response.\u0027/><input name=usevectoritems             desc=\u0027Whether to use vector items instead of hash items.\u0027  default=\u0027FALSE\u0027 values=\u0027TRUE, FALSE\u0027/><input name=pushrepeatelementorder     desc=\u0027Specifies whether to push the repeat element order.\u0027  default=\u0027FALSE\u0027 values=\u0027TRUE, FALSE\u0027/><input name=decoding                   desc=\u0027Specifies how to decode the response data.  This is useful if response data is decoded.\u0027  default=\u0027NONE\u0027 values=\u0027NONE,BASE64,HTML,XML\u0027/><input name=parsedata                  desc=\u0027Specifies whether to parse the response data.  This is useful when performing a test connection.\u0027  default=\u0027TRUE\u0027 values=\u0027TRUE, FALSE\u0027/><input name=pagesize                   desc=\u0027Specifies the number of items to queue before pushing.\u0027 /><input name=limit                      desc=\u0027Specifies the maximum total number of items to push.  A value greater than or = 0 will push all results.\u0027 /><input name=pushrowsnext               desc=\u0027Specifies whether rows@next will be pushed in the output using the push count.\u0027 /><input name=pushrowifmissingsubrepeat  desc=\u0027Specifies whether to push a repeat element if subrepeat elements were specified but not found.\u0027 /><input name=pushresponseheader#        desc=\u0027The name of the Response header to push to output.\u0027 /><output name=\u0027*\u0027                     desc=\u0027The elements and the attributes found within each item element.\u0027 /></rsb:info>";
        return info;
    }

    public void e(PvS context) {
        this.input = context;
        // When parsedata is off, T runs with none of the YA configuration below and the method
        // returns at once, so neither the limit nor the result-code checks apply.
        if (!oU.nQ(context.lJ("parsedata"), true))
        {
            this.T(context);
            return;
        }
        // Header pushing is on whenever at least one pushresponseheader value is given; vB reads
        // the header names again for each row.
        this.pushResponseHeaders = context.li("pushresponseheader") > 0;
        this.pushRowsNext = oU.nQ(context.lJ("pushrowsnext"), false);
        this.limit = oU.k(context.lJ("Limit"), 0);
        int pageSize = oU.k(context.lJ("PageSize"), 1000);
        // Caps the page size at the limit when a positive limit is smaller: limit 250 with
        // pageSize 1000 gives pageSize 250. A limit of 0 leaves pageSize as it is, and vB then
        // applies no cap.
        if (this.limit > 0 && this.limit < pageSize)
        {
            pageSize = this.limit;
        }
        this.X = oU.nF(context.lJ("decoding"), "NONE").ToUpper();
        // A is forced to false for HTML or XML decoding, compared through PAM.I; every other
        // decoding falls to the branch below.
        if (PAM.I(this.X, "HTML") || PAM.I(this.X, "XML"))
        {
            this.A = false;
        }
        else {
            if (oU.Pd(context.lJ("")))
            {
                this.A = true;
            }
            else {
                this.A = false;
            }
        }
        this.M = new YA(context);
        // Registers this object with the YA instance before any of its settings are applied and
        // before T runs.
        this.M.RO(this);
        this.M.Rx(pageSize);
        this.M.L(oU.nQ(context.lJ("usevectoritems"), false));
        this.M.w(oU.nF(context.lJ("pushprefix"), ""));
        this.M.q(oU.nQ(context.lJ("outputprefix"), false));
        this.M.Rm(oU.nQ(context.lJ("pushrepeatelementorder"), false));
        this.M.RB(oU.nQ(context.lJ("pushrowifmissingsubrepeat"), true));
        PAl elementMap = new PAl();
        // Each mapping pair must have equal path and name counts. A mismatch, such as two
        // elementmappath values and one elementmapname, throws before T is called.
        if (context.li("elementmappath") != context.li("elementmapname"))
        {
            throw new IM("XMLGetOps", "You must specify an elementmappath for each elementmapname, and vice versa.");
        }
        for(int index = 0, count = (context.lO().lx("elementmappath")); index < count; ++index) {
            // Path i is paired with name i, so the order of the inputs decides the pairing.
            elementMap.h(context.Qp("elementmappath", index), context.Qp("elementmapname", index));
        }
        PAl elementArrayMap = new PAl();
        if (context.li("elementarraymappath") != context.li("elementarraymapname"))
        {
            throw new IM("XMLGetOps", "You must specify an elementarraymappath for each elementarraymapname, and vice versa.");
        }
        for(int index = 0, count = (context.li("elementarraymappath")); index < count; ++index) {
            elementArrayMap.h(context.Qp("elementarraymappath", index), context.Qp("elementarraymapname", index));
        }
        this.M.Z(elementArrayMap);
        // Kept in a field as well as passed to M.
        this.aggregatePaths = new PAl();
        if (context.li("aggregatepath") != context.li("aggregatename"))
        {
            throw new IM("XMLGetOps", "You must specify an aggregatepath for each aggregatename, and vice versa.");
        }
        for(int index = 0, count = (context.li("aggregatepath")); index < count; ++index) {
            this.aggregatePaths.h(context.Qp("aggregatepath", index), context.Qp("aggregatename", index));
        }
        this.M.Ra(this.aggregatePaths);
        this.M.RL(oU.nF(context.lJ("aggregateformat"), YA.C));
        PAl delimitedMap = new PAl();
        if (context.li("delimitedpath") != context.li("delimitedname"))
        {
            throw new IM("XMLGetOps", "You must specify a delimitedpath for each delimitedname, and vice versa.");
        }
        for(int index = 0, count = (context.li("delimitedpath")); index < count; ++index) {
            delimitedMap.h(context.Qp("delimitedpath", index), context.Qp("delimitedname", index));
        }
        this.M.RR(delimitedMap);
        this.M.Rt(oU.nF(context.lJ("fielddelimiter"), ","));
        this.splitAggregateNames = new PPf<string,string>();
        if (context.li("splitaggregatepath") != context.li("splitaggregatename"))
        {
            throw new IM("XMLGetOps", "You must specify a splitaggregatepath for each splitaggregatename, and vice versa.");
        }
        // Only the first name given for a repeated splitaggregatepath is kept. vB looks names up
        // here both by the plain aggregate name and by its indexed form.
        for(int index = 0, count = (context.li("splitaggregatepath")); index < count; ++index) {
            if (!this.splitAggregateNames.ContainsKey((context.Qp("splitaggregatepath", index)))) {
                this.splitAggregateNames.D(context.Qp("splitaggregatepath", index), context.Qp("splitaggregatename", index));
            }
        }
        // The result-code, success-code and error-message inputs are added to the element map
        // under fixed names, so the map returned by M.Z can be searched for those names after T.
        if (!(oU.Pd(context.lJ("resultcodexpath"))))
        {
            elementMap.h(context.lJ("resultcodexpath"), "resultcodexpath");
        }
        if (!(oU.Pd(context.lJ("resultsuccesscode"))))
        {
            elementMap.h(context.lJ("resultsuccesscode"), "resultsuccesscode");
        }
        if (!(oU.Pd(context.lJ("errormsgxpath"))))
        {
            elementMap.h(context.lJ("errormsgxpath"), "errormsgxpath");
        }
        PPN<string> repeatElements = new PPN<string>();
        for(int index = 0, count = (context.lO().lx("repeatelement")); index < count; ++index) {
            repeatElements.Add((context.Qp("repeatelement", index)));
        }
        this.M.y(oU.nQ(context.lJ("indexparentnodes"), true));
        PPN<string> subRepeatElements = new PPN<string>();
        for(int index = 0, count = (context.lO().lx("subrepeatelement")); index < count; ++index) {
            subRepeatElements.Add((context.Qp("subrepeatelement", index)));
        }
        this.M.E(subRepeatElements);
        // The element map, repeat elements and getallrepeatelementtags flag are passed last, after
        // the element-array, aggregate, delimited and sub-repeat settings.
        this.M.s(elementMap, repeatElements, oU.nQ(context.lJ("getallrepeatelementtags"), true));
        this.T(context);
        // An exception held in i after T is thrown here, ahead of the result checks.
        if (base.i != null)
        {
            throw base.i;
        }
        PPf<string,PCZ<string>> results = this.M.Z();
        // When a result code is present, its first value is compared to resultsuccesscode after
        // ToLower on both, so "OK" matches "ok"; a mismatch throws with the first error-message
        // value. When there is no result code, an error-message value alone causes the throw.
        if (results.ContainsKey("resultcodexpath"))
        {
            if (!(results.R("resultcodexpath").w(0).ToLower().Equals(context.lJ("resultsuccesscode").ToLower())))
            {
                throw new IM("XMLGetOps", results.R("errormsgxpath").w(0));
            }
        }
        else {
            if (results.ContainsKey("errormsgxpath")) {
                throw new IM("XMLGetOps", results.R("errormsgxpath").w(0));
            }}
    }

    /// <summary>
    /// Empty body: nothing runs for this callback in this operation.
    /// </summary>
    public void vp(PvS context) {
    }

    /// <summary>
    /// Handles one batch of rows. pushedCount carries over between batches, so the limit counts
    /// rows across the whole run.
    /// </summary>
    public void vB(PPN<PNk> items) {
        PAv<PNk> enumerator = items.I();
        try { while (enumerator.MoveNext()) {
            PNk row = enumerator.get_Current();
            ++this.pushedCount;
            // With limit 3, the fourth row makes pushedCount 4, so L is called and the rest of
            // this batch is dropped; rows 1 to 3 were already handled.
            if (this.limit > 0 && this.pushedCount > this.limit)
            {
                this.L();
                return;
            }
            bool useVector = oU.nQ(this.input.lJ("usevectoritems"), false);
            if (this.pushRowsNext)
            {
                // rows@next is set on the source row before it is copied into output and uses the
                // count after the increment, so the first row carries 1.
                row.Qz("rows@next", oU.PM(this.pushedCount));
            }
            PNk output = this.input.lQ();
            output.lz(useVector);
            output.lS("*");
            output.lm(row);
            // Headers are added only when bpb is set and at least one header name was given. Names
            // are lowercased for both the lookup and the header: attribute, so Content-Type
            // becomes header:content-type.
            if (this.bpb != null && this.pushResponseHeaders)
            {
                for(int headerIndex = 0, headerCount = (this.input.li("pushresponseheader")); headerIndex < headerCount; ++headerIndex) {
                    string header = this.input.Qp("pushresponseheader", headerIndex).ToLower();
                    output.Qm("header:" + header, (((string)this.bpb.P().s(header))));
                }
            }
            // For each aggregate name, the lowercased name is looked up in the output row, by
            // attribute index when useVector is set and by name otherwise.
            for(int index = 0, count = (this.input.li("aggregatename")); index < count; ++index) {
                string aggregateKey = oU.nF(this.input.Qp("aggregatename", index), "").ToLower();
                bool found = false;
                int attrIndex = -1;
                if (useVector)
                {
                    attrIndex = output.Kv(aggregateKey);
                    if (attrIndex >= 0)
                    {
                        found = true;
                    }
                }
                else {
                    if (output.lx(aggregateKey) > 0)
                    {
                        found = true;
                    }
                }
                if (found)
                {
                    string aggregateName = this.input.Qp("aggregatename", index).ToLower();
                    PAE buffer = new PAE();
                    int valueCount = (useVector) ? output.lx(attrIndex) : output.lx(aggregateKey);
                    // CRLF is passed to the buffer ahead of each value once buffer.R is positive,
                    // so all values of the aggregate are joined into one text.
                    for(int valueIndex = 0; valueIndex < valueCount; ++valueIndex) {
                        if (buffer.R() > 0)
                        {
                            buffer.Ka("\r\n");
                        }
                        if (useVector)
                        {
                            buffer.Ka((output.QS(attrIndex, valueIndex)));
                        }
                        else {
                            buffer.Ka((output.QS(aggregateKey, valueIndex)));
                        }
                        // Indexed split: for aggregate name items, value 1 is checked against the
                        // key items[1] and, if that key is mapped, is written alone under the
                        // mapped attribute name.
                        string indexedName = aggregateName + "[" + valueIndex + "]";
                        if (this.splitAggregateNames.ContainsKey(indexedName))
                        {
                            output.Qm((this.splitAggregateNames.R(indexedName)), (((useVector) ? output.QS(attrIndex, valueIndex) : output.QS(aggregateKey, valueIndex))));
                        }
                    }
                    // Unindexed split: a key equal to the whole aggregate name receives the full
                    // joined text.
                    if (this.splitAggregateNames.ContainsKey(aggregateName))
                    {
                        output.Qm((this.splitAggregateNames.R(aggregateName)), buffer.ToString());
                    }
                }
            }
            // Called once per row, after all of its attributes are set.
            this.input.lJ();
        }} finally { if (enumerator != null) enumerator.Dispose(); }
    }

    /// <summary>
    /// Set by e so that vB can read inputs and create output rows.
    /// </summary>
    internal PvS input;
    internal bool pushRowsNext = false;
    internal bool pushResponseHeaders = false;
    /// <summary>
    /// Zero or negative means no cap, because vB tests limit &gt; 0.
    /// </summary>
    internal int limit = 0;
    internal int pushedCount = 0;
    internal PAl aggregatePaths;
    internal PPf<string,string> splitAggregateNames;
}
}
