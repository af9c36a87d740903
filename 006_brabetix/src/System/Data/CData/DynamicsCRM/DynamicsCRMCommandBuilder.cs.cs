namespace System.Data.CData.DynamicsCRM {
	//CData .NET Data Provider CommandBuilder
public class DynamicsCRMCommandBuilder : System.Data.Common.DbCommandBuilder {
/////<summary>
//Constructs a new instance of DynamicsCRMCommandBuilder.
/////</summary>
		public DynamicsCRMCommandBuilder() : base(){
			QuotePrefix = brabetix.HOv.S.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[");
			QuoteSuffix = brabetix.HOv.S.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]");
		}
		
/////<summary>
//Constructs a new instance of DynamicsCRMCommandBuilder.
/////</summary>
/////<param name="dataAdapter">Reference to a data adapter.</param>
		public DynamicsCRMCommandBuilder(DynamicsCRMDataAdapter dataAdapter) : this() {
			DataAdapter = dataAdapter;
		}
		               /////<summary>
/////Derives parameter information.
/////</summary>
        public static void DeriveParameters(DynamicsCRMCommand command) {
			if (command == null) {
				throw brabetix.Htx.r(new ArgumentNullException("command"));
			}
			command.FillDeriveParameters();
		}
        protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {	
		}
				/////<summary>
//Inserts quotation makrs into the given Dynamics CRM name.
/////</summary>
		/////<param name="unquoted">The Dynamics CRM string to be quoted&#180;</param>
        /////<returns>A quoted Dynamics CRM string.</returns>
		public override string QuoteIdentifier(string unquoted) {
			unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
			return QuotePrefix + unquoted + QuoteSuffix;
		}
		/////<summary>
//Removes quotation marks and other formatting from the given name.
/////</summary>
		/////<param name="quoted">A table name in Dynamics CRM.</param>
        /////<returns>An unquoted string.</returns>
		public override string UnquoteIdentifier(string quoted) {
			if (string.IsNullOrEmpty(quoted)) {
				return quoted;
			}
			if (quoted[0] == '[') {
				quoted = quoted.Substring(1, quoted.Length - 2);
				quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
			}

			return quoted;
		}
		/////<summary>
//Gets and sets the DynamicsCRMDataAdapter.
/////</summary>
        public DynamicsCRMDataAdapter DataAdapter
        {
            get
            {
                return (DynamicsCRMDataAdapter)base.DataAdapter;
            }
            set
            {
                base.DataAdapter = value;
            }
        }
        /////<summary>
//Gets the generated DynamicsCRMCommand object for deleting records when DataAdapter.Update is called.
/////</summary>
        public DynamicsCRMCommand GetDeleteCommand() {
			return (DynamicsCRMCommand)base.GetDeleteCommand();
		}
		
		/////<summary>
//Gets the generated DynamicsCRMCommand object for deleting records when DataAdapter.Update is called.
/////</summary>
        /////<param name="useColumnsForParameterNames">If <lang cref="true" />, generates parameter names matching column names, if possible.  If <lang cref="false" />, create @p1, @p2, etc.</param>
		public DynamicsCRMCommand GetDeleteCommand(bool useColumnsForParameterNames) {
			return (DynamicsCRMCommand)base.GetDeleteCommand(useColumnsForParameterNames);
		}
		/////<summary>
//Gets the generated DynamicsCRMCommand object for inserting records when DataAdapter.Update is called.
/////</summary>
        public DynamicsCRMCommand GetInsertCommand() {
			return (DynamicsCRMCommand)base.GetInsertCommand();
		}
		        /////<summary>
//Gets the generated DynamicsCRMCommand object for inserting records when DataAdapter.Update is called.
/////</summary>
        /////<param name="useColumnsForParameterNames">If <lang cref="true" />, generates parameter names matching column names, if possible.  If <lang cref="false" />, create @p1, @p2, etc.</param>
		public DynamicsCRMCommand GetInsertCommand(bool useColumnsForParameterNames) {
			return (DynamicsCRMCommand)base.GetInsertCommand(useColumnsForParameterNames);
		}
		        /////<summary>
//Gets the name for the parameter in the specified ordinal.
/////</summary>
        /////<param name="ordinal">The numeric ordinal p to be appended to the output string.</param>
        /////<returns>The parameter name.</returns>
		protected override string GetParameterName(int ordinal) {
		  return "@p" + ordinal;
		}
		        /////<summary>
//Gets the name for the parameter.
/////</summary>
        /////<param name="name">The name to be used when constructing the parameter name.</param>
        /////<returns>The parameter name.</returns>
		protected override string GetParameterName(string name) {
		  return "@" + name;
		}
		        /////<summary>
//Gets the placeholder for the parameter in the specified ordinal.
/////</summary>
        /////<param name="ordinal">The numeric ordinal to be used when constructing the placeholder string.</param>
        /////<returns>The parameter name.</returns>
		protected override string GetParameterPlaceholder(int ordinal) {
		  return GetParameterName(ordinal);
		}
        protected override DataTable GetSchemaTable(System.Data.Common.DbCommand srcCommand) {
			IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly);
            try {
			return reader.GetSchemaTable();
            } finally {
                reader.Close();
            }
		}
		        /////<summary>
//Gets the DynamicsCRMCommand object for updating records when DataAdapter.Update is called.
/////</summary>
        public DynamicsCRMCommand GetUpdateCommand() {
			return (DynamicsCRMCommand)base.GetUpdateCommand();
		}
		
		/////<summary>
//Gets the DynamicsCRMCommand object for updating records when DataAdapter.Update is called.
/////</summary>
        /////<param name="useColumnsForParameterNames">If <lang cref="true" />, generates parameter names matching column names, if possible.  If <lang cref="false" />, create @p1, @p2, etc.</param>
		public DynamicsCRMCommand GetUpdateCommand(bool useColumnsForParameterNames) {
			return (DynamicsCRMCommand)base.GetUpdateCommand(useColumnsForParameterNames);
		}
        protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter) {
            if (adapter == base.DataAdapter) {
                ((DynamicsCRMDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
            }
            else {
                ((DynamicsCRMDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
            }
        }
        private void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e) {
            RowUpdatingHandler(e);
        }
             /////<summary>
//Gets a value that specifies how conflicts are detected.
/////</summary>
        public override ConflictOption ConflictOption {
			get {
				return ConflictOption.OverwriteChanges;
			}
		}

}
}
