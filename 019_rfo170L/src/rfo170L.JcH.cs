/*
 * Builds column metadata for one table. V saves the cQo as this.context, records the lowercased
 * table name and the requested ColumnName on G, and calls cdl.E with a JJp, G and this. When the
 * pseudocolumns connection property is exactly "*=*", V also adds two pseudo columns, SOQL and
 * ExternalIdColumn, each as a run of TR calls closed by TK. TO reads one field description from
 * sdev and writes a column's key, reference, relationship, type, size, read-only, nullable and
 * label values through this.context, so V must run first.
 */
namespace rfo170L
{
	using System;
	using EvdeFen.Sql;

	internal class JcH : Joi, cm, Sk
	{
		public string R()
		{
            return "";
		}

		public void V(cQo cdl)
		{
            // TO writes only through this saved cQo, and nothing else in this class sets it.
            this.context = cdl;
			base.f(cdl);
			this.tableName = cdl.WY("tableName");
			// TO calls this.tableName.Equals("site") on every non-address field, so tableName must
			// not be null; lowercasing lets that comparison match whatever case was given.
			this.tableName = this.tableName != null ? this.tableName.ToLower() : this.tableName;
            string column = cdl.WY("ColumnName");
			this.G.TH("objectname", this.tableName);
			this.G.TH("fieldname", column);
			cdl.E(new JJp(), this.G, this, cdl.WS());
			string pseudoColumns = this.j.GetConnectionProperty("pseudocolumns");
			// Only the exact, case-sensitive value "*=*" adds the pseudo columns; any other value,
			// or no property, adds nothing here.
			if (pseudoColumns != null && pseudoColumns.Equals("*=*"))
			{
                // Both pseudo columns are nullable strings of size 2000 that are not keys and not
                // read-only, and each block ends with TK under its own name.
                cdl.TR("ColumnName", "SOQL");
                cdl.TR("IsKey", "false");
                cdl.TR("IsNullable", "true");
                cdl.TR("ColumnSize", "2000");
                cdl.TR("NumericScale", "0");
                cdl.TR("SystemDataType", "String");
                cdl.TR("IsPseudoColumn", "true");
                cdl.TR("IsReadOnly", "false");
                cdl.TR("Description", "Specifies the SOQL query to execute against the Salesforce servers. If this pseudo column is set from the WHERE clause it will take precedence over the original query.");
                cdl.TK("SOQL", "SOQL");

                cdl.TR("ColumnName", "ExternalIdColumn");
                cdl.TR("IsKey", "false");
                cdl.TR("IsNullable", "true");
                cdl.TR("ColumnSize", "2000");
                cdl.TR("NumericScale", "0");
                cdl.TR("SystemDataType", "String");
                cdl.TR("IsPseudoColumn", "true");
                cdl.TR("IsReadOnly", "false");
                cdl.TR("Description", "Specifies the external Id column to use if performing an insert. If this value is specified, upsert will be used when the INSERT command is called.");
                cdl.TK("ExternalIdColumn", "ExternalIdColumn");
             }
		}

		public void TO(cSp sdev)
		{
            this.context.Wj().Fm(null);
            this.context.TR("relationshipnames", sdev.FO("relationshipnames"));
            this.context.TR("childtableRelatedFields", sdev.FO("childtableRelatedFields"));
            this.context.TR("childtables", sdev.FO("childtables"));
            string str = sdev.FO("name");
            // A field whose name matches "ID" under crd.P gets iskey, isindexed and isunique set
            // to true; any other field only gets iskey false here, and the
            // nameField/unique/autoNumber check below may still mark it indexed or unique.
            if (crd.P(str, "ID"))
			{
				this.context.TR("iskey", "true");
				this.context.TR("isindexed", "true");
				this.context.TR("isunique", "true");
			}
			else
			{
				this.context.TR("iskey", "false");
			}
			this.context.TR("columnname", str);
            // Joins TE("referenceto", i) for i from 0 to FX("referenceto")-1 with commas, so
            // targets Account and Contact give "Account,Contact"; a count of zero leaves str2 as
            // "".
            int num = sdev.FX("referenceto");
            string str2 = "";
            for (int i = 0; i < num; i++)
			{
				if (i > 0)
				{
					str2 = str2 + ",";
				}
				str2 = str2 + sdev.TE("referenceto", i);
			}
			this.context.TR("referenceto", str2);
            // references is filled only for a single target, so "Account" becomes "Account.Id",
            // while "" or "Account,Contact" leaves it empty.
            if ((str2.Length > 0) && (str2.IndexOf(",") == -1))
			{
				str2 = str2 + ".Id";
				this.context.TR("references", str2);
			}
			else
			{
				this.context.TR("references", "");
			}
            string str3 = sdev.FO("relationshipname");
            if (str3 == null)
			{
				str3 = "";
			}
			this.context.TR("namepointing", sdev.FO("namepointing"));
            // When po.em gives true for exactly one of namepointing and polymorphicForeignKey, the
            // relationship name of a field with several reference targets is cleared, except on
            // FolderId; a null relationshipname was already turned into "" above.
            bool flag = po.em(sdev.FO("namepointing"), false);
            bool flag2 = po.em(sdev.FO("polymorphicForeignKey"), false);
            if (((flag && !flag2) || (!flag && flag2)) && ((!po.eX(str3) && (str2.IndexOf(',') > -1)) && !str.Equals("FolderId")))
			{
				str3 = "";
			}
			this.context.TR("relationshipName", str3);

            string str4 = sdev.FO("soaptype");
            string str5 = sdev.FO("type");
            // Fields of type address stop here, so they get no type, size, flags or TK call,
            // unlike every other field.
            if (crd.P(str5, "address"))
			{
				return;
			}
			else
			{
				this.context.TR("sf_type", str5);
				this.context.TR("int_DSType", str4);
				this.context.TR("numericscale", "0");

                // The count of picklistvalues_value sets how many indexes are read from all four
                // picklist lists, giving four KE calls for each index x.
                int num2 = sdev.FX("picklistvalues_value");
				for (int x = 0; x < num2; x++)
				{
					this.context.KE("picklist_isactive", sdev.TE("picklistvalues_active", x), x);
					this.context.KE("picklist_isdefault", sdev.TE("picklistvalues_defaultvalue", x), x);
					this.context.KE("picklist_label", sdev.TE("picklistvalues_label", x), x);
					this.context.KE("picklist_value", sdev.TE("picklistvalues_value", x), x);
				}
                // A columnsize property other than null or "" overrides the length of every field,
                // but the double and int branches, the zero-length string case and the site
                // overrides below set columnsize again.
                string str6 = this.j.GetConnectionProperty("columnsize");
                if (((str6 != null) && !str6.Equals("")))
				{
					this.context.TR("columnsize", str6);
				}
				else
				{
					this.context.TR("columnsize", sdev.FO("length"));
				}
				// The soaptype picks the data type. Double takes its size from precision and int
				// takes it from digits, and both take scale. Anything unmatched becomes string.
				if (crd.P(str4, "xsd:double"))
				{
					this.context.TR("systemdatatype", "double");
					this.context.TR("datatype", "double");
					this.context.TR("columnsize", sdev.FO("precision"));
					this.context.TR("numericscale", sdev.FO("scale"));
				}
				else if (crd.P(str4, "xsd:boolean"))
				{
					this.context.TR("systemdatatype", "boolean");
					this.context.TR("datatype", "boolean");
				}
				else if (crd.P(str4, "xsd:int"))
				{
					this.context.TR("systemdatatype", "int");
					this.context.TR("datatype", "int");
					this.context.TR("columnsize", sdev.FO("digits"));
					this.context.TR("numericscale", sdev.FO("scale"));
				}
				else if (crd.P(str4, "xsd:date"))
				{
					this.context.TR("systemdatatype", "date");
					this.context.TR("datatype", "date");
				}
				else if (crd.P(str4, "xsd:datetime"))
				{
					this.context.TR("systemdatatype", "datetime");
					this.context.TR("datatype", "datetime");
				}
				else
				{
					this.context.TR("systemdatatype", "string");
					this.context.TR("datatype", "string");
					// A string field whose length is "0" gets size 65535, even when the columnsize
					// property was set.
					if (("0".Equals(sdev.FO("length"))))
					{
						this.context.TR("columnsize", "65535");
					}
				}
				string str7 = sdev.FO("updatable");
				string str8 = sdev.FO("nillable");
				string str9 = sdev.FO("createable");
				// A field is writable when either updatable or createable matches "true"; it is
				// read-only only when neither does.
				if ((str7 != null) && crd.P(str7, "true"))
				{
					this.context.TR("isreadonly", "false");
				}
				else if ((str9 != null) && crd.P(str9, "true"))
				{
					this.context.TR("isreadonly", "false");
				}
				else
				{
					this.context.TR("isreadonly", "true");
				}
				// The concatenation uses C# bool formatting, so the value is "True" or "False".
				this.context.TR("isdbgenerated", "" + po.em(sdev.FO("defaultedOnCreate"), false));
				if ((str8 != null) && crd.P(str8, "true"))
				{
					this.context.TR("isnullable", "true");
				}
				else
				{
					this.context.TR("isnullable", "false");
				}
				string str10 = this.j.GetConnectionProperty("GetLabelOnly");
				string str11;
                // A GetLabelOnly value of "true" in any case keeps the bare label. Otherwise, the
                // template and the label are passed to Jcw.M.
                if ((str10 != null) && str10.ToLower().Equals("true"))
				{
					str11 = sdev.FO("label");
				}
				else
				{
					string en = "Label {0} corresponds to this field.";
					object[] ce = new object[]
					{
						 sdev.FO("label")
					};
					str11 = Jcw.M(en, ce);
				}
				this.context.TR("description", str11);
				this.context.TR("label", sdev.FO("label"));
				// On the site table, the two usage fields named here are forced to double with
				// size 10 and scale 2, replacing whatever the soaptype branch chose.
				if (this.tableName.Equals("site"))
				{
					if (str.ToLower().Equals("dailybandwidthused") || str.ToLower().Equals("dailyrequesttimeused"))
					{
						this.context.TR("systemdatatype", "double");
						this.context.TR("datatype", "double");
						this.context.TR("columnsize", "10");
						this.context.TR("numericscale", "2");
					}
				}
                // When po.em gives true for nameField, unique or autoNumber, the column is marked
                // indexed; only unique also marks it unique. These checks add flags and never
                // clear the ID flags set earlier.
                if ((po.em(sdev.FO("nameField"), false) || po.em(sdev.FO("unique"), false)) || po.em(sdev.FO("autoNumber"), false))
				{
					if (po.em(sdev.FO("unique"), false))
					{
						this.context.TR("isunique", "true");
					}
					this.context.TR("isindexed", "true");
				}
				this.context.TK(str, str);
			}
		}

        private string tableName = "";
        private cQo context = null; 

    }
}
