namespace brabetix
{
    /// <summary>
    /// Names of the inputs, outputs and connection settings the operations share. Each value is worked out
    /// from how the name is used: the ones read from the connection (usedisplaynames, usenameforpicklistvalue,
    /// urnaddress, CallerId, logfile, verbosity, user, password, url) are the connection's own keys; the ones
    /// handed between operations are the names their writers and readers agree on.
    /// </summary>
    internal static class HJO
    {
        // connection and request settings
        public static string A = "crmurl";
        /// <summary>
        /// V is the connection property; A ("crmurl") is the operation input of the same url (see
        /// HJC.R).
        /// </summary>
        public static string V = "url";
        public static string t = "organizationname";
        public static string x = "user";
        public static string s = "password";
        /// <summary>
        /// O and J hold the same text but are separate fields; HOU reads and writes J only, so
        /// changing O alone has no effect there.
        /// </summary>
        public static string O = "urnaddress";
        public static string J = "urnaddress";
        public static string p = "stsurl";
        public static string e = "usedisplaynames";
        /// <summary>
        /// HOU also reads this setting under the capitalised key "UseNameForPicklistValue".
        /// </summary>
        public static string L = "usenameforpicklistvalue";
        /// <summary>
        /// This key keeps its capitals. HOU.t looks it up among query columns by its lowercase form
        /// but stores it in the map under this spelling.
        /// </summary>
        public static string f = "CallerId";
        public static string Lt = "logfile";
        public static string LY = "verbosity";
        /// <summary>
        /// The batch size is read under the literal "batchsize", not through this class.
        /// </summary>
        public static string LV = "pagesize";
        public static string Lb = "devicecredentiallocation";
        public static string Ld = "devicecredentialpassword";
        // query
        public static string I = "entityset";
        public static string OW = "fetchxml";
        public static string Lf = "query";
        public static string Lk = "select";
        public static string LW = "orderby";
        public static string LJ = "maxrows";
        public static string Lp = "offset";
        public static string Ls = "resultsreturned";
        public static string LA = "pagecount";
        public static string Lx = "cookiestring";
        // records
        public static string g = "attributes";
        /// <summary>
        /// m and LL both name record ids; Ox ("id") and We ("id") hold equal text as well.
        /// </summary>
        public static string m = "entityid";
        public static string LL = "updateid";
        public static string Lg = "keyattributes";
        public static string c = "relationship";
        public static string Q = "entitytype";
        public static string h = "entityname";
        public static string Wd = "listid";
        public static string OA = "statecode";
        public static string OV = "statuscode";
        public static string Ox = "id";
        public static string Le = "ownerid";
        public static string LO = "ownerlogicalname";
        // column metadata rows
        public static string Oe = "iskey";
        public static string On = "datatype";
        public static string Og = "values";
        public static string Od = "schemaname";
        public static string Of = "columnname";
        public static string Ob = "isnullable";
        public static string Ot = "columnsuffix";
        public static string Om = "description";
        public static string OI = "displayname";
        public static string OQ = "columnsize";
        public static string Oh = "precision";
        public static string Oc = "scale";
        public static string Ok = "logicalname";
        public static string LU = "attributeof";
        // option sets
        public static string OJ = "optionsetname";
        public static string Op = "optionsetdisplayname";
        public static string WY = "optionlabel";
        public static string Wn = "optionvalue";
        public static string Wb = "isglobal";
        // login results
        public static string Lc = "expiredtime";
        /// <summary>
        /// HOU stores these login results under the literal names, and under a "_" prefix in the
        /// shared login cache.
        /// </summary>
        public static string LI = "securitydata";
        public static string LQ = "assertionid";
        public static string Lm = "prooftoken";
        // option-set metadata paths and collection keys
        public static string W = ",";
        /// <summary>
        /// Each key below comes in a lowercase and a Pascal-case spelling, and the two are distinct
        /// keys. WV repeats Ok's text.
        /// </summary>
        public static string Wt = "Options";
        public static string WL = "name";
        public static string WW = "Name";
        public static string Wk = "names";
        public static string WJ = "Names";
        public static string WV = "logicalname";
        public static string WA = "LogicalName";
        public static string Wp = "logicalnames";
        public static string Wf = "LogicalNames";
        public static string We = "id";
        public static string WO = "Id";
        public static string Wx = "ids";
        public static string Ws = "Ids";
    }

    /// <summary>Common pieces of the operations' info texts (their input descriptions).</summary>
    internal static class HJC
    {
        /// <summary>
        /// Each fragment is an input element with single-quoted attributes, spliced into an
        /// operation's rsb:info text. required='true' marks a mandatory input, and the name
        /// attribute must match the key the operation reads.
        /// </summary>
        public static string R = "<input name='crmurl' desc='The url of the organization service root.' required='true'/>";
        public static string b = "<input name='user' desc='The user name.'/>";
        public static string E = "<input name='password' desc='The password.'/>";
        public static string L = "<input name='ssl_servercert' desc='The certificate to accept from the server.'/>";
        public static string S = "<input name='connectionid' desc='The id of the connection.'/>";
        public static string n = "<input name='entityset' desc='The logical name of the entity.' required='true'/>";
        public static string A = "<input name='serverversion' desc='The version of the server.'/>";
        public static string G = "<input name='authscheme' desc='The authentication scheme.'/>";
        public static string P = "<input name='stsurl' desc='The url of the security token service.'/>";
        public static string U = "<input name='urnaddress' desc='The urn address of the service.'/>";
        public static string W = "<input name='organizationname' desc='The name of the organization.'/>";
        public static string c = "<input name='attributes' desc='The attributes of the record.'/>";
        public static string f = "<input name='entityid' desc='The id of the record.'/>";
        public static string i = "<input name='fetchxml' desc='The FetchXML query.'/>";
        public static string j = "<input name='pagesize' desc='The size of a page.'/>";
        public static string m = "<input name='CallerId' desc='The user to impersonate.'/>";
        public static string q = "<input name='languagecode' desc='The language code.'/>";
        public static string t = "<input name='timeout' desc='The timeout in seconds.'/>";
    }
}
