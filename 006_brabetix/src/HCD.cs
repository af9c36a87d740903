/*
 * Runs an insert against the option set table. a brackets the work with HOU.T.Q and HOU.T.t and
 * logs around them. InsertOptionSet picks one of four operations from bni: Vk, Va, Va again, or
 * Vn. The choice depends on whether a table was named, whether the column already exists on it,
 * and whether a global option set of that name exists. Each result row is then written back
 * through bnb. Every UF call reports rows through jG into the shared results list, so each helper
 * clears that list before calling UF and reads it straight after.
 */
namespace brabetix {
    using System;
    using EvdeFen.Sql;
    
    
    internal class HCD : HOU, CJ, Gy {
        
        /// <summary>
        /// Filled only through jG during a UF call. The two lookup helpers and the main insert all
        /// reuse this list, so a lookup's rows must be fully read before the next Clear.
        /// </summary>
        internal CPx results;

        public HCD() {
            this.results = new CPx();
        }

        /// <summary>
        /// Builds the fixed descriptor text line by line through CDB and does not depend on any
        /// instance state.
        /// </summary>
        public string T() {
            CDB info = new CDB();
            info.mI("<rsb:info       desc=\'Executes the optionset table\'s post method.\'>");
            info.mI("<input name=\'*\' desc=\'Inputs may vary for various operations.\' />");
            info.mI("</rsb:info>");
            string text = info.ToString();
            return text;
        }
        
        /// <summary>
        /// P is called outside the try, so an exception from it skips the finally block. Only JI
        /// errors are handled. A token-expiry message triggers exactly one retry, and every other
        /// JI is rethrown through HRQ.A with code CoreException.
        /// </summary>
        public void a(CvN input) {
            this.P(input);
            try {
                HOU.T.Q();
                // Logging runs only when bnh is non-empty per RO.wX. The connectionid read from R
                // fills the {0} placeholder.
                bool noLog = RO.wX(this.bnh);
                if ((noLog == false)) {
                    Ha log = Ha.K(this.bnh);
                    int level = 4;
                    string message = "[Connection: {0}] Acquired read lock";
                    string[] args = new string[1];
                    args[0] = this.R.Cn("connectionid");
                    log.m(level, message, args);
                }
                this.e();
                this.InsertOptionSet();
            }
            catch (JI ex) {
                // The retry clears _expiredtime on the connection and calls O(true) before a
                // second InsertOptionSet. A failure inside that retry is not caught here.
                bool notExpired = !RO.sQ(ex.r(), "The security context token is expired or is not valid");
                if ((notExpired == false)) {
                    this.bnc.SetConnectionProperty("_expiredtime", "");
                    this.O(true);
                    this.InsertOptionSet();
                }
                else {
                    throw HRQ.A("CoreException", RO.fM(ex), new object[0]);
                }
            }
            finally {
                // Runs after success, retry or throw, so t is reached whenever the try block was
                // entered.
                HOU.T.t();
                bool noLog = RO.wX(this.bnh);
                if ((noLog == false)) {
                    Ha log = Ha.K(this.bnh);
                    int level = 4;
                    string message = "[Connection: {0}] Released read lock";
                    string[] args = new string[1];
                    args[0] = this.R.Cn("connectionid");
                    log.m(level, message, args);
                }
            }
        }

        /// <summary>
        /// Stores each record unchanged.
        /// </summary>
        public void jG(CIx record) {
            this.results.Add(record);
        }

        /// <summary>
        /// Only plain single-row inserts are accepted; an INSERT-SELECT is refused with a
        /// CoreException.
        /// </summary>
        private void InsertOptionSet() {
            EvdeFen.Sql.SqlInsertStatement insert = this.I.GetInsert();
            bool isSingle = (insert.GetSelect() == null);
            if ((isSingle == false)) {
                string code = "CoreException";
                string format = "The table \'{0}\' does not support BULK operations.";
                string[] args = new string[1];
                args[0] = "OptionSetInfo";
                throw new JI(code, RO.so(format, args));
            }
            // Only ColumnName passes through RO.wR; DisplayName and OptionSetInt are used exactly
            // as bnb returns them.
            string columnName = RO.wR(this.bnb.CC("ColumnName"));
            string displayName = this.bnb.CC("DisplayName");
            string optionSetInt = this.bnb.CC("OptionSetInt");
            this.R.Wl(HJO.On, "picklist");
            string table = this.bnb.CC("table");
            string tableName = null;
            // tableName stays null when no table value was given. That null later routes to the
            // branches that never call GetTableColumns.
            if ((RO.wX(table) == false)) {
                tableName = m.b(table);
                this.R.Wl(HJO.I, tableName);
            }
            this.R.Wl(HJO.Op, displayName);
            this.R.Wl(HJO.OJ, columnName);
            this.R.Wl(HJO.Wn, optionSetInt);
            this.R.Wl(HJO.Om, this.bnb.CC("Description"));
            this.R.Wl(HJO.WY, this.bnb.CC("OptionSetString"));
            CJ operation = null;
            // This lookup runs its own UF call and must finish before the results.Clear that
            // precedes the main operation.
            bool globalExists = this.GlobalOptionSetExists(columnName);
            if ((RO.wX(tableName) == false)) {
                CCa<string, string> columns = this.GetTableColumns(tableName);
                // An empty column name counts as already present. It therefore takes the
                // Va/duplicate branch rather than Vk.
                bool columnExists = (RO.wX(columnName) || columns.ContainsKey(columnName));
                if ((columnExists == false)) {
                    if (globalExists) {
                        this.R.Wl(HJO.Wb, "true");
                    }
                    operation = this.bni.Vk();
                }
                else {
                    if (globalExists) {
                        string code = "CoreException";
                        string format = "The Global OptionSet \'{0}\' is already exists";
                        string[] args = new string[1];
                        args[0] = columnName;
                        throw new JI(code, RO.so(format, args));
                    }
                    operation = this.bni.Va();
                }
            }
            else if (globalExists) {
                operation = this.bni.Va();
            }
            else {
                // No table and no existing global set: Vn is used, gated on server version. For
                // example, "5.0" compares below "6.0" and throws, while "6.0", "9.1" or an empty
                // version continue.
                string serverVersion = this.R.Cn("serverversion");
                bool supported = (RO.wX(serverVersion) || (HCI.CompareVersion(serverVersion, "6.0") >= 0));
                if ((supported == false)) {
                    throw new JI("CoreException", "Batch INSERT queries (INSERT-SELECT) are not supported in CRM 4.0 and 2011.");
                }
                operation = this.bni.Vn();
            }
            // Discards rows left over from the GlobalOptionSetExists and GetTableColumns lookups.
            this.results.Clear();
            ((Cvw)(this.bnb)).UF(operation, this.R, this);
            // The first row without success true aborts with that row's errormessage, after
            // earlier rows were already written via CX. TableName receives the raw table value,
            // not the m.b result.
            for (int index = 0; (index < this.results.f()); index = (index + 1)) {
                CIx row = ((CIx)(this.results.w(index)));
                bool success = RO.K(row.Cn("success"), false);
                if ((success == false)) {
                    throw new JI("CoreException", row.Cn("errormessage"));
                }
                this.bnb.WU("TableName", table);
                this.bnb.WU("ColumnName", columnName);
                this.bnb.WU("OptionSetInt", optionSetInt);
                this.bnb.CX();
            }
        }

        /// <summary>
        /// Runs VB and scans its rows for an exact, case-sensitive match on columnname, stopping at
        /// the first hit.
        /// </summary>
        private bool GlobalOptionSetExists(string columnName) {
            this.results.Clear();
            bool exists = false;
            CJ operation = this.bni.VB();
            ((Cvw)(this.bnb)).UF(operation, this.R, this);
            for (int index = 0; (index < this.results.f()); index = (index + 1)) {
                CIx row = ((CIx)(this.results.w(index)));
                string name = row.Cn("columnname");
                if (name.Equals(columnName)) {
                    exists = true;
                    break;
                }
            }
            return exists;
        }

        /// <summary>
        /// Leaves "table" set on R after returning. Rows lacking either name are skipped; each kept
        /// row maps its internal name to its display name.
        /// </summary>
        private CCa<string, string> GetTableColumns(string tableName) {
            this.results.Clear();
            this.R.Wl("table", tableName);
            CCa<string, string> columns = new CCa<string, string>();
            ((Cvw)(this.bnb)).UF(new HCa(), this.R, this);
            for (int index = 0; (index < this.results.f()); index = (index + 1)) {
                CIx row = ((CIx)(this.results.w(index)));
                string displayName = row.Cn("crmdisplayname");
                string internalName = row.Cn("InternalColumnName");
                bool skip = (RO.wX(displayName) || RO.wX(internalName));
                if ((skip == false)) {
                    columns.M(internalName, displayName);
                }
            }
            return columns;
        }
    }
}
