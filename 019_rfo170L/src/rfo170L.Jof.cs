/*
 * Creates a .rsd schema file named after the TableName input in the Location folder. With a SOQL
 * input, CreateQuerySchema runs the query limited to one row through cdl.KH with a JJZ, lets TO
 * gather that row's column names into columnNames, and writes a script declaring each one as a
 * string attr. Without SOQL, CreateTableSchema rebuilds the table's ColumnInfo list from QQ and
 * writes the text QQ.y returns. Both paths report result and schemafile and make one TK call.
 */
namespace rfo170L
{
	using EvdeFen.Sql;
	using System;

	internal class Jof : Joi, cm, Sk
	{
		public void V(cQo cdl)
		{
			base.f(cdl);
			string str = cdl.WY("TableName");
			string str2 = cdl.WY("SOQL");
			string str3 = this.j.GetConnectionProperty("Location");
			// Location must not be null here, because EndsWith is called on it; crm.d() is
			// appended only when it is missing, and the path is then Location, crm.d(), TableName
			// and ".rsd".
			if (!str3.EndsWith(crm.d()))
			{
				str3 = str3 + crm.d();
			}
			str3 = (str3 + str) + ".rsd";
			if ((str2 != null) && !str2.Equals(""))
			{
				this.CreateQuerySchema(cdl, str, str2, str3);
			}
			else
			{
				// Any exception from CreateTableSchema is rethrown as mw "CreateSchema" with the
				// text from po.mr, while exceptions from CreateQuerySchema pass through unchanged.
				try
				{
					this.CreateTableSchema(cdl, str3, str);
				}
				catch (Exception exception)
				{
					throw new mw("CreateSchema", po.mr(exception));
				}
			}
		}

		private void CreateQuerySchema(cQo cdl, string str, string str2, string str3)
		{
			if (po.eX(this.j.GetConnectionProperty("Location")))
			{
                throw new mu("Please set the Location connection string property. The Location is the folder where schema files are created; it must be specified to define new schemas.");
			}
			// The regex finds a trailing LIMIT n with no quote after it, and Index is 0 when there
			// is no match, so num > 0 means such a clause was found. For "SELECT Id FROM Account
			// LIMIT 50", num is 22 and crd.l(str2, 0, 22) gets " LIMIT 1" added; a query without
			// LIMIT just gets " LIMIT 1" appended.
			int num = System.Text.RegularExpressions.Regex.Match(str2, @"\slimit\s+\d+[^']*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Index;
			this.G.TH("query", (num > 0) ? (crd.l(str2, 0, num) + " LIMIT 1") : (str2 + " LIMIT 1"));
			this.S.Clear();
			cdl.KH(new JJZ(), this.G, this);
			// columnNames is filled only by TO, so when it holds no entries mw "500" is thrown
			// before any file is written.
			if (this.columnNames.A() < 1)
			{
                throw new mw("500", "No results returned. Cannot build schema file.");
			}
			string str4 = cdl.WY("TableDescription");
			if ((str4 == null) || str4.Equals(""))
			{
				str4 = "A view for a predefined SOQL query.";
			}
			crZ buffer = new crZ();
			buffer.FV("<rsb:script xmlns:rsb='http://www.melmetro.com/ns/rsbscript/2/'>\n");
			buffer.FV("  <rsb:info title='" + str + "' desc='" + str4 + "'>\n");
			buffer.FV("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
			// rows@next, in any case, is left out of the attr list and declared once as an input
			// below, so every other name becomes a string attr of size 2000.
			for (int i = 0; i < this.columnNames.A(); i++)
			{
				string str5 = this.columnNames.Fa(i);
				if (!str5.ToLower().Equals("rows@next"))
				{
					buffer.FV("    <attr name='" + str5 + "' xs:type='string' columnsize='2000' />\n");
				}
			}
            buffer.FV("\n    <input name='rows@next' xs:type='string' desc='This is a system column used to page through the results in Salesforce.'/>\n");
			buffer.FV("  </rsb:info>\n\n");
			buffer.FV("  <rsb:set attr='BatchSize' value='500'/>\n");
			// Query receives the SOQL as given, passed through po.ar, not the LIMIT 1 form that
			// was run.
			buffer.FV("  <rsb:set attr='Query' value='" + po.ar(str2) + "'/>\n\n");
			buffer.FV("</rsb:script>");
			po.t(cdl, buffer.ToString(), str3, false);
			cdl.TR("result", "success");
			cdl.TR("schemafile", str3);
			cdl.TK("Schema: " + str + ".rsd", "The schema " + str3 + " was created.");
		}

		/// <summary>
		/// Here str is the file path and str2 the table name, the reverse of the locals of the same
		/// names in V.
		/// </summary>
		private void CreateTableSchema(cQo cdl, string str, string str2)
		{
			IDataConnection connection = (IDataConnection) cdl.Wa("connection");
			TableInfo tableInfo = QQ.f(cdl, str2, false);
			ColumnInfo[] from = QQ.v(connection, str2);
			ColumnInfo[] infoArray2 = new ColumnInfo[from.Length];
			int num = 0;
			foreach (ColumnInfo info in from)
			{
				crt buffer = new crt();
				crQ names = info.GetExtraInfo().t();
				// Extra info names starting with "rss:" in any case are dropped, and the rest are
				// copied with an "OTHER:" prefix, so isindexed becomes OTHER:isindexed; infoArray2
				// keeps the columns in their original order.
				while (names.FF())
				{
					string str3 = (string) names.FW();
					if (!str3.ToLower().StartsWith("rss:"))
					{
						buffer.N("OTHER:" + str3, info.GetExtraInfo().t((object) str3));
					}
				}
				infoArray2[num++] = new ColumnInfo(info, buffer);
			}
            string str4 = QQ.y(tableInfo, infoArray2, (string)null, (string)null, (string)null, (string)null, (string)null, false);

			po.t(cdl, str4, str, false);
			cdl.TR("result", "success");
			cdl.TR("schemafile", str);
			cdl.TK("Schema: " + str2 + ".rsd", "The schema " + str + " was created.");
		}

		public string R()
		{
            crZ buffer = new crZ();
            buffer.FV("<rsb:info title='CreateTableSchema' desc='Creates a schema file for the specified SOQL query.'>");
            buffer.FV("<input name='TableName'       desc='The name of the table for which to create a schema.' required='True'/>");
            buffer.FV("<input name='SOQL'             desc='The SOQL query to issue to Salesforce.'/>");
            buffer.FV("<input name='TableDescription' desc='An optional description of the table.'/>");
            buffer.FV("<output name='Result'          desc='Returns Success or Failure.'/>");
            buffer.FV("<output name='SchemaFile'      desc='The generated schema file.'/>");
            buffer.FV("</rsb:info>");
            string str = buffer.ToString();
            return str;
		}

		/// <summary>
		/// Names ending in querylocator, totalrecords, done or _size are skipped. A name containing
		/// _records_ is rebuilt from crd.l(name, 0, index + 1) and crd.J(name, index + 9); for
		/// rows_records_Name, index is 4, so the calls get 5 and 13.
		/// </summary>
		public void TO(cSp sdev)
		{
            cQt row = ((cSH)(object)sdev).q();
            crQ names = po.mu(row.N());
            while (names.FF())
            {
                string name = names.FW().ToString();
                if (name.EndsWith("querylocator") || name.EndsWith("totalrecords") || name.EndsWith("done") || name.EndsWith("_size"))
                {
                    continue;
                }
                if (name.ToLower().Contains("_records_"))
                {
                    int index = name.IndexOf("_records_");
                    columnNames.Add(crd.l(name, 0, index + 1) + crd.J(name, index + ("_records_").Length));
                }
                else
                {
                    columnNames.Add(name);
                }
            }
		}

        private crH<string> columnNames = new crH<string>();
	}
}
