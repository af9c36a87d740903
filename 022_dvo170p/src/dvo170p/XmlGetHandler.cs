/*
 * Serves a GET-style read of XML data. It either continues an iterator stored under a connection
 * and query key or starts a new read. A new read fills M with read options and takes its columns
 * from one of two places: the output items of a stored-procedure script, or the statement table's
 * column metadata. It then records aggregate split pairs and hands everything to YQN.I with this
 * handler as the row callback. SetAggregateSplits reads columnSet or outputColumns, so one of them
 * must be assigned before it runs.
 */
using System;
using EvdeFen.Sql;
using System.Xml.XPath;

namespace dvo170p
{
	class XmlGetHandler : YQN, PN, gE {
		public string p()
		{
			string result = "<rsb:info desc='Get, put, or post a XML file using the specified URI.'> " + YQS.y + YQS.boz + YQS.bpa + YQS.F + YQS.I + "<input name=user                       desc='The username used for authentication.' /><input name=password                   desc='The password used for authentication.' /><input name=authscheme                 desc='The authorization method to use. Only relevant if user and password are provided.' values='BASIC,DIGEST,NONE,NTLM,NEGOTIATE' default='BASIC' /><input name=kerberostoken              desc='The kerberos token used for authentication.' /><input name=paramname#                 desc='The name for each parameter to pass with the request.'/><input name=paramvalue#                desc='The value for each parameter to pass with the request.'/><input name=cookie:*                   desc='Any cookies that should be added to the request.' /><input name=method                     desc='The HTTP method to use.' values='GET, POST, PUT, DELETE, MERGE' default='GET'/><input name=data                       desc='Data to include in the put or the post. To post a file use a file:// URI.' default='' /><input name=contenttype                desc='The content type of the post. Relevant only if data is specified.' default='' /><input name=repeatelement#             desc='The XPath to an element that is repeated in the document (for example, /rss/channel/item).' default='/' /><input name=subrepeatelement#          desc='The XPath of the sub-repeat element.'/><input name=aggregateformat            desc='The format to use with aggregate values.' values='json, xml' default='xml'/><input name=fielddelimiter             desc='The field delimiter to use when creating a delimited list. default=','/><input name=resultcodexpath            desc='The XPath of the result code element in the response.  The value located at the specified XPath will be compared to the specifeid resultsuccesscode.  If there is not a match, an exception will be thrown.'/><input name=resultsuccesscode          desc='The success code of the value located at resultcodexpath that is used to verify and identify the request as being successful.'/><input name=errormsgxpath              desc='The XPath of the error message returned in the response. If specified and the resultcodexpath value does not match resultsuccesscode, the message located at this XPath will be contained within the exception thrown.'/><input name=decoding                   desc='Specifies how to decode the response data.  This is useful if response data is decoded.'  default='NONE' values='NONE,BASE64,HTML,XML'/><output name='*'                       desc='Objects found.' /></rsb:info>";
			return result;
		}
		public void e(PvS input)
		{
			F(input);
			T(input);
		}
		public void T(PvS input)
		{
			// The id has the form "<connection part>:<query part>", each part taken through oU.nF
			// with "0", and is stored in M as iteratorid.
			string iteratorId = (oU.nF(this.M.lg("connectionid"), "0") + ":" + oU.nF((string)input.lt("queryid"), "0"));
			this.M.Qm("iteratorid", iteratorId);
			bool enablePaging = oU.nQ(this.M.lg("enablepaging"), false);
			box = YQN.g.R(iteratorId);
			// A stored box is reused only when paging is off; with paging on, every call takes the
			// fresh-read branch.
			bool flag = box == null || enablePaging;
			if (!flag)
			{
				// When box.lW() is true the stored box goes to YQN.L. Otherwise box.le() runs and
				// YQN.g.y receives the connection id, and no new read starts on this call.
				flag = !box.lW();
				if (!flag)
				{
					YQN.L(h, this.M, box);
				}
				else
				{
					box.le();
					YQN.g.y(this.M.lg("connectionid"));
				}
			}
			else
			{
				this.M.Qm("usevectoritems", "TRUE");
				this.M.Qm("getallrepeatelementtags", oU.nF(this.M.lg("getallrepeatelementtags"), "FALSE"));
				// pushrowsnext is FALSE under paging and TRUE otherwise, matching the final
				// !enablePaging argument to YQN.I.
				flag = !enablePaging;
				if (!flag)
				{
					this.M.Qm("pushrowsnext", "FALSE");
				}
				else
				{
					this.M.Qm("pushrowsnext", "TRUE");
				}
				// xpath fills repeatelement only when M has no repeatelement entries and oU.Pd on
				// xpath is false. If oU.L yields /a/b and /a/c, they go to positions 0 and 1.
				flag = this.M.lx("repeatelement") != 0 || oU.Pd(this.M.lg("xpath"));
				if (!flag)
				{
					int position = 0;
					string[] paths = oU.L(this.M.lg("xpath"), true, ";");
					for (int index = 0; index < paths.Length; index++)
					{
						string path = paths[index];
						this.M.Bz("repeatelement", path, position);
						position++;
					}
				}
				// Stored procedures name their script after the exec table when one exists, else
				// after bow.GetOriginal(), with ".rsb" appended.
				flag = !bow.IsStoredProcedure();
				if (!flag)
				{
					flag = bow.GetExec() == null || bow.GetExec().GetTable() == null;
					string scriptName;
					if (!flag)
					{
						scriptName = bow.GetExec().GetTable().GetName();
					}
					else
					{
						scriptName = bow.GetOriginal();
					}
					scriptName += ".rsb";
					flag = oU.Pd(scriptName);
					if (!flag)
					{
						this.M.Qm("@info", "");
						PNk[] items = h.BS(scriptName, this.M, null);
						PCk outputs = new PCk();
						foreach (PNk item in items)
						{
							// Only items whose info:type equals "output" exactly (case-sensitive)
							// become columns; items without info:type are dropped.
							flag = item.lg("info:type") == null || !item.lg("info:type").Equals("output");
							if (!flag)
							{
								outputs.Add(item);
							}
						}
						// The list is copied into the array in the same order, so outputColumns[i]
						// is the i-th output item.
						this.outputColumns = new PNk[outputs.o()];
						for (int index = 0; index < outputs.o(); index++)
						{
							this.outputColumns[index] = (PNk)outputs.T(index);
						}

						this.SetAggregateSplits(this.M);
					}
					else
					{
						throw new IM("XMLProviderError", "Failed to get columns for table.");
					}
					YQN.I(h, this.outputColumns, this.M, this, !enablePaging);
				}
				else
				{
					// Plain SQL statements take their column metadata from RN.w, using the
					// statement table's catalog, schema and name.
					SqlStatement statement = bow.GetStatement();
					SqlTable table = statement.GetTable();
					ColumnInfo[] columnInfos = RN.w((IDataConnection)bov, table.GetCatalog(), table.GetSchema(), table.GetName());
					this.columnSet = new gY(columnInfos);

					this.SetAggregateSplits(this.M);
					this.M.Qm("query:table", table.GetName());
					YQN.I(h, this.columnSet, this.M, this, !enablePaging);
					// After an INSERT, UPDATE, UPSERT or DELETE, YQN.g.y receives the connection
					// id, as it does when a stored box is finished.
					flag = bow.GetStatementType() != StatementType.INSERT && bow.GetStatementType() != StatementType.UPDATE && bow.GetStatementType() != StatementType.UPSERT && bow.GetStatementType() != StatementType.DELETE;
					if (!flag)
					{
						YQN.g.y(this.M.lg("connectionid"));
					}
				}
			}
		}
		/// <summary>
		/// Set only on the SQL-statement path; when non-null it takes precedence over outputColumns
		/// in SetAggregateSplits.
		/// </summary>
		private gY columnSet;
		internal PNk[] outputColumns;

		/// <summary>
		/// Adds one splitaggregatepath and one splitaggregatename per column whose
		/// other:valueformat is "aggregate" in any letter case. Both values are lowercased and
		/// added in column order, so the n-th path pairs with the n-th name. Example: column "Tags"
		/// with xPath "/Item/Tags" and valueformat "Aggregate" adds "/item/tags" and "tags".
		/// </summary>
		private void SetAggregateSplits(PNk parameters)
		{
			int count = 0;
			bool flag = columnSet != null;
			if (!flag)
			{
				count = this.outputColumns.Length;
			}
			else
			{
				count = columnSet.D();
			}
			for (int index = 0; index < count; index++)
			{
				string valueFormat = "";
				flag = columnSet == null;
				if (!flag)
				{
					valueFormat = oU.nF(columnSet.BW(index, "other:valueformat"), "");
				}
				else
				{
					valueFormat = oU.nF(this.outputColumns[index].lg("other:valueformat"), "");
				}
				flag = !valueFormat.ToLower().Equals("aggregate");
				if (!flag)
				{
					string path = ((columnSet == null) ? oU.nF(this.outputColumns[index].lg("other:xPath"), "").ToLower() : oU.nF(columnSet.BW(index, "other:xPath"), "").ToLower());
					string name = "";
					flag = columnSet == null;
					if (!flag)
					{
						name = columnSet.L(index);
					}
					else
					{
						// Without a columnname value, the item's info:name is used.
						name = this.outputColumns[index].lg("columnname");
						flag = !(name == null);
						if (!flag)
						{
							name = this.outputColumns[index].lg("info:name");
						}
					}
					parameters.Qz("splitaggregatepath", path);
					parameters.Qz("splitaggregatename", name.ToLower());
				}
			}
		}

		/// <summary>
		/// Each row only triggers h.lJ(); the row's values are not read here.
		/// </summary>
		public void QB(PNk row)
		{
			this.h.lJ();
		}
	}
}
