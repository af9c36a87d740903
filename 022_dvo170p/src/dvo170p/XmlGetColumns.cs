/*
 * Discovers a column schema from an XML response. e configures a YA object in M with fixed
 * settings, a scan depth and a path delimiter, then calls T. It runs the same result-code checks
 * as XmlGet and then writes schema rows. vB takes column names from the first row it sees and, for
 * each row up to rowScanDepth, notes which columns carry several values and passes first values to
 * columnTypes. pushColumns writes one schema row per column, with the column name and XPath
 * derived from the delimited attribute name by toColumnName and toXPath.
 */
using System;

namespace dvo170p {
internal class XmlGetColumns: YQS, PN, PE {
    public string p() {
        string info = "<rsb:info desc=\u0027Get, put, or post an XML file using the specified URI.\u0027> ";
        info = info + YQS.y;
        info = info + YQS.boz;
        info = info + YQS.bpa;
        info = info + YQS.F;
        info = info + YQS.I;
        info = info + YQS.B;
        info = info + "<input name=user                     desc=\u0027The username used for authentication.\u0027 /><input name=password                 desc=\u0027The password used for authentication.\u0027 /><input name=authscheme               desc=\u0027The authorization method to use. Only relevant if user and password are provided.\u0027 values=\u0027BASIC,DIGEST,NONE,NTLM,NEGOTIATE\u0027 default=\u0027BASIC\u0027 /><input name=kerberostoken            desc=\u0027The Kerberos token used for authentication.\u0027 /><input name=paramname#               desc=\u0027The name for each parameter to pass with the request.\u0027/><input name=paramvalue#              desc=\u0027The value for each parameter to pass with the request.\u0027/><input name=cookie:*                 desc=\u0027Any cookies that should be added to the request.\u0027 /><input name=method                   desc=\u0027The HTTP method to use.\u0027 values=\u0027GET, POST, PUT, DELETE, MERGE\u0027 default=\u0027GET\u0027/><input name=data                     desc=\u0027Data to include in the PUT or the POST. To post a file use a file:// URI.\u0027 default=\u0027\u0027 /><input name=contenttype              desc=\u0027The content type of the POST. Relevant only if data is specified.\u0027 default=\u0027\u0027 /><input name=pathdelimiter              desc=\u0027The delimiter to use when creating attributes to replace xpath and index chars (/ and [).\u0027/><input name=repeatelement#           desc=\u0027The XPath to an element that is repeated in the document (for example, /rss/channel/item).\u0027 default=\u0027/\u0027 /><input name=subrepeatelement#        desc=\u0027The XPath of the sub-repeat element.\u0027/><input name=indexparentnodes         desc=\u0027Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.\u0027 default=\u0027TRUE\u0027 values=\u0027TRUE, FALSE\u0027/><input name=resultcodexpath          desc=\u0027The XPath of the result code element in the response.\u0027/><input name=resultsuccesscode        desc=\u0027The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.\u0027/><input name=errormsgxpath            desc=\u0027The XPath of the error message returned in the response.\u0027/><input name=decoding                 desc=\u0027Specifies how to decode the response data.  This is useful if response data is encoded.\u0027  default=\u0027NONE\u0027 values=\u0027NONE,BASE64,HTML,XML\u0027/><input name=sorttablecolumns         desc=\u0027Specifies whether to sort table columns alphabetically or to maintain the order they are listed in the XML.\u0027/><output name=\u0027*\u0027                     desc=\u0027The elements and the attributes found within each item element.\u0027 /></rsb:info>";
        return info;
    }

    public void e(PvS context) {
        this.rowScanDepth = oU.k(context.lJ("RowScanDepth"), 100);
        int pageSize = oU.k(context.lJ("PageSize"), 1000);
        // The scan depth also caps the page size: RowScanDepth 100 with pageSize 1000 gives a page
        // size of 100.
        if (this.rowScanDepth < pageSize)
        {
            pageSize = this.rowScanDepth;
        }
        // Only the first character of pathdelimiter is used, and M receives it as a char, so "||"
        // acts as "|".
        this.pathDelimiter = oU.nF(context.lJ("pathdelimiter"), "|").Substring(0, 1);
        this.X = oU.nF(context.lJ("decoding"), "NONE").ToUpper();
        if (PAM.I(this.X, "HTML") || PAM.I(this.X, "XML"))
        {
            this.A = false;
        }
        else {
            this.A = true;
        }
        this.M = new YA(context);
        this.M.RO(this);
        this.M.Rx(pageSize);
        this.M.L(true);
        this.M.s(false);
        this.M.Rm(false);
        this.M.n(true);
        this.M.RK(this.pathDelimiter[0]);
        this.M.j(true);
        PAl elementMap = new PAl();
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
        this.M.s(elementMap, repeatElements, oU.nQ(context.lJ("getallrepeatelementtags"), true));
        this.T(context);
        // An exception held in i is thrown before the result checks, and a failing result code
        // stops the method before any schema row is written.
        if (this.i != null)
        {
            throw this.i;
        }
        PPf<string,PCZ<string>> results = this.M.Z();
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
        this.pushColumns(context);
    }

    public void vp(PvS context) {
    }

    public void vB(PPN<PNk> items) {
        PAv<PNk> enumerator = items.I();
        try { while (enumerator.MoveNext()) {
            PNk row = enumerator.get_Current();
            // scannedCount carries across batches. Once it passes a positive rowScanDepth, L is
            // called and the rest of the batch is skipped, so a depth of 100 examines at most 100
            // rows in all.
            ++this.scannedCount;
            if (this.rowScanDepth > 0 && this.scannedCount > this.rowScanDepth)
            {
                this.L();
                return;
            }
            // Column names come only from the first row. The array is sized from the key count of
            // row.lH, and each name is stored at the position that map gives it, so later rows are
            // read by those same positions.
            if (this.columnNames == null)
            {
                this.columnNames = new string[((PAl)row.lH()).I()];
                PAY keys = oU.IR((PAl)row.lH());
                while (keys.Kv()) {
                    string name = (string)keys.KB();
                    int position = (int)((PAl)row.lH()).s(name);
                    this.columnNames[position] = name;
                }
            }
            for(int index = 0, count = (this.columnNames.Length); index < count; ++index) {
                // A column with more than one value in any scanned row is remembered with its
                // first index and is later written as delimited.
                if (row.lx(index) > 1)
                {
                    if (!(this.delimitedColumns.ContainsKey(this.columnNames[index])))
                    {
                        this.delimitedColumns.D(this.columnNames[index], index);
                    }
                    this.columnTypes.E(this.columnNames[index], "string");
                }
                // The first value of each column is passed to columnTypes for every scanned row.
                this.columnTypes.D(this.columnNames[index], row.QS(index, 0));
            }
        }} finally { if (enumerator != null) enumerator.Dispose(); }
    }

    private void pushColumns(PvS context) {
        // If no rows were scanned there are no column names, so nothing is written.
        if (this.columnNames == null)
        {
            return;
        }
        // Sorting happens when oU.nQ returns true for sorttablecolumns, with true passed as its
        // second argument.
        if (oU.nQ(context.lJ("sorttablecolumns"), true))
        {
            this.columnNames = oU.YS(this.columnNames);
        }
        for(int index = 0, count = (this.columnNames.Length); index < count; ++index) {
            // Each column becomes one schema row: IsKey, Required and IsReadOnly fixed at false,
            // TableName copied from the input, SystemDataType taken from columnTypes, and
            // @isschema set to true.
            context.lQ()
             .lS("*");
            context.QB("ColumnName", this.toColumnName(this.columnNames[index]));
            context.QB("TableName", context.lJ("TableName"));
            context.QB("IsKey", "false");
            context.QB("SystemDataType", this.columnTypes.I(this.columnNames[index]));
            context.QB("Required", "false");
            context.QB("IsReadOnly", "false");
            context.QB("Description", "This is a generated column, no description is available.");
            context.QB("other:xPath", this.toXPath(this.columnNames[index]));
            // Marked delimited only for columns that vB saw with multiple values.
            if (this.delimitedColumns.ContainsKey(this.columnNames[index]))
            {
                context.QB("other:valueFormat", "delimited");
            }
            context.QB("@isschema", "true");
            context.lJ();
        }
    }

    /// <summary>
    /// A leading delimiter is passed through PAM.G with the delimiter's length. oU.MM then receives
    /// the name, the delimiter and "_", and its result goes through oU.PX.
    /// </summary>
    private string toColumnName(string name) {
        if (name.StartsWith(this.pathDelimiter))
        {
            name = PAM.G(name, this.pathDelimiter.Length);
        }
        name = oU.MM(name, this.pathDelimiter, "_");
        string result = oU.PX(name);
        return result;
    }

    /// <summary>
    /// Same steps as toColumnName except that oU.MM receives "/" in place of "_" and no oU.PX step
    /// follows, so the column name and other:xPath come from one delimited name.
    /// </summary>
    private string toXPath(string name) {
        if (name.StartsWith(this.pathDelimiter))
        {
            name = PAM.G(name, this.pathDelimiter.Length);
        }
        string result = oU.MM(name, this.pathDelimiter, "/");
        return result;
    }

    internal string pathDelimiter = "|";
    internal int rowScanDepth = 0;
    /// <summary>
    /// Both maps are filled in vB and read in pushColumns; nothing shown clears them, so they keep
    /// whatever earlier batches recorded.
    /// </summary>
    internal Id columnTypes = new Id();
    internal PPf<string,int> delimitedColumns = new PPf<string,int>();
    internal int scannedCount = 0;
    /// <summary>
    /// Null until vB sees its first row; pushColumns treats null as nothing to write.
    /// </summary>
    internal string[] columnNames = null;
}
}
