/*
 * Runs a query against JSON data, either resuming a stored paging iterator or preparing parameters
 * for a new read. For a stored procedure the output columns come from the procedure's .rsb
 * description; otherwise they come from the table's column list. Both branches call o with S, the
 * columns, the parameters and this object as sink, and Finish calls S.PO each time it runs.
 */
using System;
using System.Xml.XPath;
using EvdeFen.Sql;

namespace JsonOperations
{
	internal class GetCommand : CommandBase, ICommand, IRowSink
	{
		#region Private Fields
		/// <summary>
		/// Set only on the non-procedure path and passed to o as the column description.
		/// </summary>
		private TableColumns tableColumns;
		#endregion	
		
		/// <summary>
		/// Set only on the stored-procedure path, holding the rows whose info:type is output, in
		/// the order ei returned them.
		/// </summary>
		internal DataRow2[] outputColumns;

		#region Operation Implementations
		
		public string Describe()
		{
			string retval = "<rsb:info desc='Get, put, or post a JSON file using the specified URI.'> <ns name=http://www.melmetro.com/ns?JsonOps/v2/>"
					+ HttpRequestHandler.ConnectionInputs 
					+ HttpRequestHandler.OAuthInputs
					+ "<input name=uri     desc='The URI of the JSON resource to retrieve and parse.'/><input name=text    desc='JSON text.'/><input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=repeatelement#             desc='The path to the element that you want to use as a row that is repeated in the document (for example, /json/channel/item).' default='/' /><input name=subrepeatelement#          desc='The XPath of the sub-repeat element.'/><input name=indexxpathnodes            desc='Multiple occurrences of the same element will be indexed if this is set to true.  If set to false, multiple occurrences will be combined into an array.' default='TRUE' values='TRUE, FALSE'/><input name=aggregateformat            desc='The format to use with aggregate values.' values='json, xml' default='json'/><input name=fielddelimiter             desc='The field delimiter to use when creating a delimited list. default=','/><input name=resultcodexpath            desc='The XPath of the result code element in the response.  The value located at the specified XPath will be compared to the specifeid resultsuccesscode.  If there is not a match, an exception will be thrown.'/><input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/><input name=errormsgxpath              desc='The XPath of the error message returned in the response. If specified and the resultcodexpath value does not match resultsuccesscode, the message located at this XPath will be contained within the exception thrown.'/><output name='*'                       desc='Objects found.' /></rsb:info>";
			return retval;
		}
		
		public void Execute(ICommandContext objInfo)
		{
			
			o(objInfo);
			
			RunQuery(objInfo);
		}
		
		public void RunQuery(ICommandContext objInfo)
		{
			// The key joins the bQ results for connectionid and queryid with a colon, so 5 and 12
			// give "5:12"; it is stored as iteratorid and later used to look up and close the
			// iterator.
			string _iteratorid = OperationUtils.bQ(this.P.PG("connectionid"), "0") + ":" + OperationUtils.bQ((string) objInfo.PL("queryid"), "0");
			this.P.Wj("iteratorid", _iteratorid);
			// a holds the enablepaging flag; it selects the resume branch and sets pushrowsnext
			// for a new read.
			a = OperationUtils.bb(this.P.PG("enablepaging"), false);

			bov = CommandBase.O.S(_iteratorid);
			// With paging on, an existing iterator for this key carries on from where the last
			// call stopped.
			if (bov != null && a)
			{
				// When PT is true, l handles the next page; when W is below pagesize (1000 is S's
				// second argument) the iterator is released with Pf and the field cleared.
				if (bov.PT())
				{
					
					l(this.P);
					
					if (W < OperationUtils.S(this.P.PG("pagesize"), 1000))
					{
						bov.Pf();
						bov = null;							
					}
				}
				else
				{
					bov.Pf();
					bov = null;
				}
			}
			else
			{	
				// Reached for a new query, and also when an iterator exists but paging is off, in
				// which case that iterator is left untouched here.
				this.P.Wj("usevectoritems", "TRUE");
				
				this.P.Wj("getallrepeatelementtags", OperationUtils.bQ(this.P.PG("getallrepeatelementtags"), "FALSE"));
				
				// pushrowsnext is the inverse of paging: TRUE when paging is off, FALSE when it is
				// on.
				if (a)
					this.P.Wj("pushrowsnext", "FALSE");
				else
					this.P.Wj("pushrowsnext", "TRUE");

				// indexparentnodes mirrors indexxpathnodes, with true passed as bb's second
				// argument.
				if (OperationUtils.bb (this.P.PG ("indexxpathnodes"), true)) {
					this.P.Wj ("indexparentnodes", "TRUE");
				} else {
					this.P.Wj ("indexparentnodes", "FALSE");
				}

				// jsonpath feeds repeatelement only when no repeatelement values were supplied;
				// each entry B returns for jsonpath and ";" is stored at index 0, 1, 2 in order.
				if (this.P.PA ("repeatelement") == 0 && !OperationUtils.Op (this.P.PG ("jsonpath"))) {
					int _repeatIndex = 0;

					string[] _aggregateChunk = OperationUtils.B (this.P.PG ("jsonpath"), true, ";");

					foreach(string _path in _aggregateChunk)
					{
						this.P.ez ("repeatelement", _path, _repeatIndex);
						_repeatIndex++;
					}
				}

				//Get columns for the specified table
				if (this.N.IsStoredProcedure ()) {
					string _table;
					if (this.N.GetExec () != null && this.N.GetExec ().GetTable () != null)
						_table = this.N.GetExec ().GetTable ().GetName ();
					else
						_table = this.N.GetOriginal ();

					// The suffix is added to whichever name was found, so the column lookup below
					// uses the script file name.
					_table += ".rsb";

					if (!OperationUtils.Op (_table)) {

						this.P.Wj ("@info", "");

						//Get columns
						DataRow2[] _return = S.ei(_table, this.P, null);

						// Only rows whose info:type equals output are kept; rows without info:type
						// are skipped.
						ObjectList _columns = new ObjectList();
						foreach (DataRow2 c in _return) {
							if (c.PG ("info:type") != null && c.PG ("info:type").Equals ("output")) {
								_columns.Add (c);
							}
						}

						// Copies the kept rows into an array of the same length and order.
						outputColumns = new DataRow2[_columns.J ()];
						for (int ix = 0; ix < _columns.J (); ix++) {
							outputColumns[ix] = (DataRow2) _columns.q (ix);
						}

					} else {
						throw new OperationException ("JSONProviderError", "Failed to get columns for table.");
					}

					o (S, (object) outputColumns, this.P, this);
				} else {

					SqlStatement _statement = this.N.GetStatement();

					SqlTable _table = _statement.GetTable();
					// Columns come from Cy.H using the statement table's catalog, schema and name.
					ColumnInfo[] _columns = Cy.H(base.r, _table.GetCatalog(), _table.GetSchema(), _table.GetName());

					tableColumns = new TableColumns(_columns);

					this.P.Wj("query:table", _table.GetName());
					
					// After o returns, INSERT, UPDATE, UPSERT and DELETE statements close the
					// iterator stored under this key.
					o(S, (object) tableColumns, this.P, this);

					//Close the iterator for data modification statements
					if (this.N.GetStatementType() == StatementType.INSERT || this.N.GetStatementType() == StatementType.UPDATE 
							|| this.N.GetStatementType() == StatementType.UPSERT || this.N.GetStatementType() == StatementType.DELETE)
						CommandBase.O.F(_iteratorid);
				}

			}
		}
		
		/// <summary>
		/// Runs once per row handed to this sink and forwards it with S.PO.
		/// </summary>
		public void Finish(DataRow2 props)
		{
			S.PO();
		}
		#endregion	
	}

}
