/*
 * Generates an .rsd schema script for XML data. L resolves the output path, then runs
 * XmlSysTableColumnsHandler with this handler as the callback. QB collects one SchemaColumn per
 * row and tracks the longest value of each field. L then writes one padded attr line per column
 * plus GET, POST, MERGE and DELETE blocks, and saves the text with oU.X. All rows must be
 * collected before writing starts, because the padding widths come from every row.
 */
using System;
using EvdeFen.Sql;

namespace dvo170p
{
	class XmlCreateSchemaHandler : YQN, PN, gE {
		public void e(PvS input)
		{
			F(input);
			this.L(input);
		}
		public void L(PvS input)
		{
			this.ValidateInputs(this.M);
			string tableName = this.M.lg("TableName");
			string fileName = this.M.lg("FileName");
			string filePath;
			filePath = "";
			// fileName alone is the full path only when it is set and PAM.I on it and
			// "<TableName>.rsd" is false; otherwise the path is built from a directory.
			bool flag = !oU.Pd(fileName) && !PAM.I(fileName, tableName + ".rsd");
			if (!flag)
			{
				// The directory comes from the FileLocation parameter, then from the connection's
				// location property; with neither, an IM is thrown.
				flag = oU.Pd(this.M.lg("FileLocation"));
				if (!flag)
				{
					filePath = oU.nF(this.M.lg("FileLocation"), "");
				}
				else
				{
					flag = oU.Pd(bov.GetConnectionProperty("location"));
					if (!flag)
					{
						filePath = oU.nF(bov.GetConnectionProperty("location"), "");
					}
					else
					{
						throw new IM("XMLCreateSchema", "You must set the FileLocation parameter for the schema file to be generated.");
					}
				}
				// A trailing backslash is added when absent. Example: directory C:\schemas with
				// TableName Orders and no FileName gives C:\schemas\Orders.rsd.
				flag = filePath.EndsWith("\\");
				if (!flag)
				{
					filePath += "\\";
				}
				flag = oU.Pd(fileName);
				if (!flag)
				{
					filePath += fileName;
				}
				else
				{
					filePath = filePath + tableName + ".rsd";
				}
			}
			else
			{
				filePath = fileName;
			}
			// table carries the name into the column run. Passing this as the gE argument routes
			// each column row to QB, which fills columns and widths.
			this.M.Qm("table", tableName);
			input.Bx((PN)new XmlSysTableColumnsHandler(), this.M, (gE)this);
			// With no rows collected, an IM is thrown before any file is written.
			flag = columns.P() != 0;
			if (!flag)
			{
				throw new IM("XMLCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid XML document and that the XPath is correct.");
			}
			PAE script = new PAE();
			string description = "Generated schema file.";
			script.Ka("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
			script.Ka("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from XML. -->\n");
			PAE header = script;
			string[] parts = new string[5];
			parts[0] = "  <rsb:info title=\"";
			parts[1] = tableName;
			parts[2] = "\" desc=\"";
			parts[3] = description;
			parts[4] = "\" xmlns:other=\"http://www.melmetro.com/ns/rsbscript/2/other\">\n";
			header.Ka(string.Concat(parts));
			script.Ka("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");
			for (int index = 0; index < columns.P(); index++)
			{
				SchemaColumn column = columns.w(index);
				PAE attr = new PAE();
				// Each attribute is padded to its field's widest value, so attributes line up
				// across attr lines.
				attr.Ka("    <attr " + this.FormatAttribute("name", column.ColumnName, this.widths.Name));
				attr.Ka(" " + this.FormatAttribute("xs:type", column.DataType, this.widths.DataType));
				flag = !column.IsReadOnly;
				if (!flag)
				{
					// The trailing space makes readonly="true" take the same 16 characters as
					// readonly="false", which keeps the alignment.
					attr.Ka(" readonly=\"true\" ");
				}
				else
				{
					attr.Ka(" readonly=\"false\"");
				}
				flag = oU.Pd(column.XPath);
				if (!flag)
				{
					attr.Ka(" " + this.FormatAttribute("other:xPath", column.XPath, this.widths.XPath));
				}
				else
				{
					// Without an XPath only padding is written, so the following valueFormat still
					// lines up with rows that have one.
					attr.Ka(" " + this.FormatAttribute("", "", this.widths.XPath));
				}
				flag = oU.Pd(column.ValueFormat);
				if (!flag)
				{
					attr.Ka(" " + this.FormatAttribute("other:valueFormat", column.ValueFormat, this.widths.ValueFormat));
				}
				else
				{
					attr.Ka(" " + this.FormatAttribute("", "", this.widths.ValueFormat));
				}
				attr.Ka(" />\n");
				script.Ka(attr.ToString());
			}
			script.Ka("  </rsb:info>\n\n");
			// The URI passes through EscapeBackslashes; the XPath is written unchanged.
			script.Ka("  <rsb:set attr=\"uri\" value=\"" + this.EscapeBackslashes(this.M.lg("URI")) + "\" />\n\n");
			script.Ka("  <!-- Column XPaths are relative to a RepeatElement that splits the XML into rows. -->\n");
			script.Ka("  <rsb:set attr=\"RepeatElement\" value=\"" + this.M.lg("XPath") + "\" />\n\n");
			script.Ka("  <!-- The GET method corresponds to SELECT. Within the script block, you can see the URI modified to append a query string parameter. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
			script.Ka("  <rsb:script method=\"GET\">\n  ");
			script.Ka("");
			script.Ka("      <rsb:push/>\n");
			script.Ka("    </rsb:call>\n");
			script.Ka("  </rsb:script>\n\n");
			script.Ka("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
			script.Ka("  <rsb:script method=\"POST\">\n");
			script.Ka("    <rsb:set attr=\"method\" value=\"POST\"/>\n");
			script.Ka("");
			script.Ka("      <rsb:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
			script.Ka("      <rsb:push/>\n");
			script.Ka("    </rsb:call>\n");
			script.Ka("  </rsb:script>\n\n");
			script.Ka("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
			script.Ka("  <rsb:script method=\"MERGE\">\n");
			script.Ka("    <rsb:set attr=\"method\" value=\"PUT\"/>\n");
			script.Ka("");
			script.Ka("      <rsb:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
			script.Ka("      <rsb:push/>\n");
			script.Ka("    </rsb:call>\n");
			script.Ka("  </rsb:script>\n\n");
			script.Ka("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
			script.Ka("  <rsb:script method=\"DELETE\">\n");
			script.Ka("    <rsb:set attr=\"method\" value=\"DELETE\"/>\n");
			script.Ka("");
			script.Ka("      <rsb:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
			script.Ka("      <rsb:push/>\n");
			script.Ka("    </rsb:call>\n");
			script.Ka("  </rsb:script>\n\n");
			script.Ka("</rsb:script>");
			// outputPath starts as filePath. If any step in the try throws, the exception is
			// swallowed and filePath is used unchanged.
			string outputPath = filePath;
			try
			{
				string segment = oU.Z(filePath);
				int position = filePath.LastIndexOf(segment);
				string prefix = PAM.vO(filePath, 0, position);
				outputPath = prefix + oU.PX(segment) + oU.E(outputPath);
			}
			catch (Exception)
			{
			}
			// The script text goes through oU.YX before oU.X writes it to outputPath; the result
			// and a message naming outputPath follow.
			oU.X(input, oU.YX(script.ToString()), outputPath);
			input.QB("result", "Success");
			input.Qv("Schema: " + tableName + ".rsd", "The schema " + outputPath + " was created.");
		}

		/// <summary>
		/// Writes name="value" when name is non-empty, then adds spaces from value.Length up to
		/// width, so the padding counts only the value. Example: name "name", value "id", width 13
		/// gives name="id" followed by 11 spaces. A value at or over width gets no padding, and an
		/// empty name emits padding alone.
		/// </summary>
		private string FormatAttribute(string name, string value, int width)
		{
			PAE builder = new PAE();
			bool hasName = name.Length > 0;
			if (hasName)
			{
				builder.Ka(name + "=\"" + value + "\"");
			}
			for (int count = value.Length; count < width; count++)
			{
				builder.Ka(" ");
			}
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Passes value through oU.MM twice: first with a double then a single backslash, then with
		/// a single then a double backslash, in that order.
		/// </summary>
		private string EscapeBackslashes(string value)
		{
			value = oU.MM(value, "\\\\", "\\");
			string result = oU.MM(value, "\\", "\\\\");
			return result;
		}

		/// <summary>
		/// Returns an empty description string.
		/// </summary>
		public string p()
		{
			PAE builder = new PAE();
			string result = builder.ToString();
			return result;
		}

		private void ValidateInputs(PNk parameters)
		{
			bool noUri = oU.Pd(parameters.lg("uri"));
			bool noXPath = oU.Pd(parameters.lg("xpath"));
			bool noFileLocation = oU.Pd(parameters.lg("filelocation"));
			bool noFileName = oU.Pd(parameters.lg("filename"));
			bool bothMissing = noUri & noXPath;
			bool anyMissing = noUri | noXPath;
			bool flag = anyMissing;
			if (!flag)
			{
				bothMissing &= (noFileLocation | noFileName);
			}
			flag = (!anyMissing ? true : bothMissing);
			if (!flag)
			{
				throw new IM("XMLConnection", "A URI, XPath, and either a FileLocation or FileName parameter must be specified.");
			}
		}

		/// <summary>
		/// Called once per column row. It copies the row's fields into a SchemaColumn and raises
		/// each width to the length of any longer non-null value. Example: names "id" then
		/// "customer_name" leave widths.Name at 13.
		/// </summary>
		public void QB(PNk row)
		{
			SchemaColumn column = new SchemaColumn();
			column.ColumnName = row.lg("ColumnName");
			column.DataType = row.lg("SystemDataType");
			column.IsReadOnly = oU.nQ(row.lg("IsReadOnly"), false);
			column.XPath = row.lg("other:xPath");
			column.ValueFormat = row.lg("other:valueFormat");
			bool flag = column.ColumnName == null || column.ColumnName.Length <= this.widths.Name;
			if (!flag)
			{
				this.widths.Name = column.ColumnName.Length;
			}
			flag = column.DataType == null || column.DataType.Length <= this.widths.DataType;
			if (!flag)
			{
				this.widths.DataType = column.DataType.Length;
			}
			flag = column.XPath == null || column.XPath.Length <= this.widths.XPath;
			if (!flag)
			{
				this.widths.XPath = column.XPath.Length;
			}
			flag = column.ValueFormat == null || column.ValueFormat.Length <= this.widths.ValueFormat;
			if (!flag)
			{
				this.widths.ValueFormat = column.ValueFormat.Length;
			}
			columns.Add(column);
		}
		/// <summary>
		/// Filled only by QB, in row order; the script writes attr lines in this same order.
		/// </summary>
		private PCZ<SchemaColumn> columns = new PCZ<SchemaColumn>();
		/// <summary>
		/// Widest value seen per field over all collected columns, each starting at 0.
		/// </summary>
		private ColumnWidths widths = new ColumnWidths();
	}

	/// <summary>
	/// One column's values as collected by QB and written out as an attr line.
	/// </summary>
	internal sealed class SchemaColumn {
		internal string ColumnName = "";
		internal string DataType = "";
		internal bool IsReadOnly = false;
		internal string XPath = "";
		internal string ValueFormat = "";
	}

	/// <summary>
	/// Widest value per SchemaColumn field, used as the padding widths passed to FormatAttribute.
	/// </summary>
	internal sealed class ColumnWidths {
		internal int Name = 0;
		internal int DataType = 0;
		internal int XPath = 0;
		internal int ValueFormat = 0;
	}
}
