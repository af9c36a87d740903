/*
 * Generates an .rsd schema script for one table and writes it to disk. GenerateSchema validates
 * the parameters, resolves the output path, then runs SystemTableColumnsCommand through objInfo.eA
 * with this object as the row sink. Finish therefore fills the columns list and the widths record
 * before any XML is built. The collected columns become padded attr elements, followed by fixed
 * blocks for the URI, the RepeatElement and GET, POST, MERGE and DELETE scripts; the last three
 * contain a throw element. The text is written through OperationUtils.i and a Success result row
 * is set.
 */
using System;
using System.Security;

namespace JsonOperations { 
	/// <summary>
	/// Command that writes an .rsd schema file for one table. It also acts as the row sink for the
	/// column listing, gathering each reported column through Finish (the IRowSink callback).
	/// </summary>
	internal class CreateSchemaCommand : CommandBase, ICommand, IRowSink
	{
		#region Operation Implementations
		
		/// <summary>
		/// Calls o with the context before the work method, the same order the other CommandBase
		/// commands here follow.
		/// </summary>
		public void Execute(ICommandContext objInfo)
		{
			o(objInfo);
			GenerateSchema(objInfo);
		}
		
		public void GenerateSchema(ICommandContext objInfo)		
		{
			// Validation runs before the path is resolved or the column listing starts, so a
			// half-specified source fails early.
			CheckRequiredParameters(this.P);
			
			// _fileLocation ends up holding the full target path, not just a folder.
			string _tableName = this.P.PG("TableName"), _fileName = this.P.PG("FileName"), _fileLocation = "";

			// The folder branch runs when Op is true for FileName or PathHelper.q holds for
			// FileName and the table's .rsd name; otherwise FileName is taken as the complete path
			// as given.
			if (OperationUtils.Op(_fileName) || PathHelper.q(_fileName, _tableName + ".rsd"))
			{
				// The folder comes from the FileLocation parameter first, then the connection's
				// location property; with neither, the command throws before the column listing
				// runs.
				if (!OperationUtils.Op(this.P.PG("FileLocation")))
					_fileLocation = OperationUtils.bQ(this.P.PG("FileLocation"), "");
				else
				{
					if (!OperationUtils.Op(base.r.GetConnectionProperty("location")))
						_fileLocation = OperationUtils.bQ(base.r.GetConnectionProperty("location"), "");
					else
						throw new OperationException("JSONCreateSchema", "You must set the FileLocation parameter for the schema file to be generated.");
				}
				
				// Makes sure a separator sits between the folder and the file name. For example
				// "C:\schemas" plus "Orders.rsd" gives "C:\schemas\Orders.rsd" (the system's separator: "/" under Mono on Linux).
				if (!_fileLocation.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
					_fileLocation += System.IO.Path.DirectorySeparatorChar;
				
				// A FileName that passes the Op check is appended to the folder; otherwise the
				// table name plus ".rsd" is, so table Orders gives a file named Orders.rsd.
				if (!OperationUtils.Op(_fileName))
					_fileLocation += _fileName;
				else
					_fileLocation += _tableName + ".rsd";
			}
			else
				_fileLocation = _fileName;
			
			// Sets "table" on the same parameter row that is handed to the column listing below.
			this.P.Wj("table", _tableName);
			// Runs the column listing with this object as the sink. Finish fills columns and
			// widths before the loop below reads them.
			objInfo.eA(new SystemTableColumnsCommand(), this.P, this);
			// An empty listing is treated as a failure rather than producing a schema with no attr
			// elements.
			if (columns.J() == 0)
				throw new OperationException("JSONCreateSchema", "No columns were able to be identified when generating the schema.  Please ensure the URI maps to a valid JSON document and that the JSONPath is correct.");
			
			PathBuilder _findContent = new PathBuilder();
			string _description = "Generated schema file.";

			// Each dX call appends in order, so the output follows these lines exactly; the table
			// name and description go through SecurityElement.Escape so characters such as < and &
			// become XML entities.
			_findContent.dX("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\">\n\n");
			_findContent.dX("  <!-- See Column Definitions to specify column behavior and use XPaths to extract column values from JSON. -->\n");
			_findContent.dX("  <rsb:info title=\"" + SecurityElement.Escape(_tableName) + "\" desc=\"" + SecurityElement.Escape(_description) + "\" xmlns:other=\"http://www.melmetro.com/ns/rsbscript/2/other\">\n");
			_findContent.dX("    <!-- You can modify the name, type, and column size here.  The name must match the values in the rsb:script block below -->\n");

			// One attr element per column, in the order Finish received them; each value is padded
			// to the widest value of its kind so the attributes line up vertically.
			for (int ix = 0; ix < columns.J (); ix++)
			{
				ColumnDefinition _column = columns.o(ix);
						
				PathBuilder _columnInfo = new PathBuilder();
				_columnInfo.dX("    <attr " + PadAttribute("name", _column.ColumnName, widths.NameWidth));
				_columnInfo.dX(" " + PadAttribute("xs:type", _column.DataType, widths.TypeWidth));
				
				// The true form carries a trailing space so it is as long as the false form,
				// keeping the following attributes aligned.
				if (_column.IsReadOnly)
					_columnInfo.dX(" readonly=\"true\" ");
				else
					_columnInfo.dX(" readonly=\"false\"");
				
				// A column without an XPath still gets XPathWidth spaces (PadAttribute with an
				// empty name writes no attribute), so later attributes stay in line.
				if (!OperationUtils.Op(_column.XPath))
					_columnInfo.dX(" " + PadAttribute("other:xPath", _column.XPath, widths.XPathWidth));
				else
					_columnInfo.dX(" " + PadAttribute("", "", widths.XPathWidth));
				
				if (!OperationUtils.Op(_column.ValueFormat))
					_columnInfo.dX(" " + PadAttribute("other:valueFormat", _column.ValueFormat, widths.FormatWidth));
				else
					_columnInfo.dX(" " + PadAttribute("", "", widths.FormatWidth));
				
				_columnInfo.dX(" />\n");
				
				_findContent.dX(_columnInfo.ToString());
			}

			_findContent.dX("  </rsb:info>\n\n");
			// The URI goes through EscapeBackslashes on its raw text first, and only the result is
			// entity-escaped for the attribute value.
			_findContent.dX("  <rsb:set attr=\"uri\" value=\"" + SecurityElement.Escape(EscapeBackslashes(this.P.PG("URI"))) + "\" />\n\n");
			_findContent.dX("  <!-- Column XPaths are relative to a RepeatElement that splits the JSON into rows. -->\n");
			// JSONPath is written as the RepeatElement as given, only XML-escaped.
			_findContent.dX("  <rsb:set attr=\"RepeatElement\" value=\"" + SecurityElement.Escape(this.P.PG("JSONPath")) + "\" />\n\n");
			_findContent.dX("  <!-- The GET method corresponds to SELECT. Within the script block, you can see the URI modified to append a query string parameter. The results of processing are pushed to the schema's output. See SELECT Execution for more information. -->\n");
			_findContent.dX("  <rsb:script method=\"GET\">\n");
			_findContent.dX("    <rsb:call op=\"jsonproviderGet\">\n");
			_findContent.dX("      <rsb:push/>\n");
			_findContent.dX("    </rsb:call>\n");
			_findContent.dX("  </rsb:script>\n\n");
			_findContent.dX("  <!-- To add support for INSERTS please see the INSERT Execution page within the help for further information and examples. -->\n");
			_findContent.dX("  <rsb:script method=\"POST\">\n");
			_findContent.dX("    <rsb:set attr=\"method\" value=\"POST\"/>\n");
			_findContent.dX("    <rsb:call op=\"jsonproviderGet\">\n");
			_findContent.dX("      <rsb:throw code=\"500\" desc=\"Inserts are not currently supported.\"/>\n");
			_findContent.dX("      <rsb:push/>\n");
			_findContent.dX("    </rsb:call>\n");
			_findContent.dX("  </rsb:script>\n\n");
			_findContent.dX("  <!-- To add support for UPDATES please see the UPDATE Execution page within the help for further information and examples. -->\n");
			_findContent.dX("  <rsb:script method=\"MERGE\">\n");
			_findContent.dX("    <rsb:set attr=\"method\" value=\"PUT\"/>\n");
			_findContent.dX("    <rsb:call op=\"jsonproviderGet\">\n");
			_findContent.dX("      <rsb:throw code=\"500\" desc=\"Updates are not currently supported.\"/>\n");
			_findContent.dX("      <rsb:push/>\n");
			_findContent.dX("    </rsb:call>\n");
			_findContent.dX("  </rsb:script>\n\n");
			_findContent.dX("  <!-- To add support for DELETES please see the DELETE Execution page within the help for further information and examples. -->\n");
			_findContent.dX("  <rsb:script method=\"DELETE\">\n");
			_findContent.dX("    <rsb:set attr=\"method\" value=\"DELETE\"/>\n");
			_findContent.dX("    <rsb:call op=\"jsonproviderGet\">\n");
			_findContent.dX("      <rsb:throw code=\"500\" desc=\"Deletes are not currently supported.\"/>\n");
			_findContent.dX("      <rsb:push/>\n");
			_findContent.dX("    </rsb:call>\n");
			_findContent.dX("  </rsb:script>\n\n");
			_findContent.dX("</rsb:script>");

			// Starts as the resolved path so it is still usable if the adjustment below fails.
			string _findFilePath = _fileLocation;

			// The name part is located with ON and LastIndexOf, the leading folder cut with
			// PathHelper.o, and the path rebuilt from Od and w; any exception is swallowed and
			// leaves _findFilePath unchanged.
			try {
				string _name = OperationUtils.ON (_fileLocation);
				int _index = _fileLocation.LastIndexOf (_name);
				string _path = PathHelper.o(_fileLocation, 0, _index);
				_findFilePath = _path + OperationUtils.Od (_name) + OperationUtils.w (_findFilePath);
			} catch (Exception) {
			}


			// Result rows are set only after this call returns, so a write that throws leaves no
			// Success result.
			OperationUtils.i (objInfo, OperationUtils.yd (_findContent.ToString ()), _findFilePath);

			objInfo.We("result", "Success");
			// The message title uses the table name with .rsd even when FileName chose another
			// name; the body shows the actual path.
			objInfo.Wb("Schema: " + _tableName + ".rsd", "The schema " + _findFilePath + " was created.");
		}
		/// <summary>
		/// Returns name="escaped value" followed by spaces up to len, counted on the unescaped
		/// value: name Id with width 8 gives name="Id" plus 6 spaces, and a value at or beyond len
		/// gets none.
		/// </summary>
		private string PadAttribute(string name, string property, int len)
		{
			PathBuilder temp = new PathBuilder();
			if (name.Length > 0)
				temp.dX(name + "=\"" + SecurityElement.Escape(property) + "\"");

			for (int i = property.Length; i < len; i++)
			{
				temp.dX(" ");
			}
			return temp.ToString();
		}
		
		private string EscapeBackslashes(string value) { 
			value = OperationUtils.T(value, @"\\", "\\"); 
			string _value = OperationUtils.T (value, @"\", @"\\");
			return _value; 
		}
		
		/// <summary>
		/// Returns an empty string; nothing is appended to the builder.
		/// </summary>
		public string Describe()
		{
			PathBuilder retval = new PathBuilder();

			return retval.ToString();
		}
			
		#endregion	
		
		#region Helper Methods
		
		/* Check for required parameters */
		private void CheckRequiredParameters(DataRow2 P)
		{
			// Throws only when exactly one of uri and jsonpath is present; when neither is present
			// it returns without error.
			bool _hasURI = !OperationUtils.Op(P.PG("uri")), _hasJSONPath = !OperationUtils.Op(P.PG("jsonpath")),
				_hasFileLocation = !OperationUtils.Op(P.PG("filelocation")), _hasFile = !OperationUtils.Op(P.PG("filename")),
				_pair1 = (_hasURI & _hasJSONPath);

			bool _set = _hasURI || _hasJSONPath;

			if (!_set)
				_pair1 &= _hasFileLocation | _hasFile;

			if (_set && !_pair1)
				throw new OperationException("JSONConnection", "A URI, JSONPath, and either a FileLocation or FileName parameter must be specified.");
		}

		/// <summary>
		/// Runs once per row handed to this sink. IsReadOnly is read through bb with false as the
		/// second argument, and each width is raised to the longest non-null value seen, so names
		/// Id and OrderDate leave NameWidth at 9.
		/// </summary>
		public void Finish(DataRow2 props)
		{
			ColumnDefinition _column = new ColumnDefinition();
			_column.ColumnName = props.PG("ColumnName");
			_column.DataType = props.PG("SystemDataType");
			_column.IsReadOnly = OperationUtils.bb(props.PG("IsReadOnly"), false);
			_column.XPath = props.PG("other:xPath");
			_column.ValueFormat = props.PG("other:valueFormat");
			
			if (_column.ColumnName != null && _column.ColumnName.Length > widths.NameWidth)
				widths.NameWidth = _column.ColumnName.Length;
			if (_column.DataType != null && _column.DataType.Length > widths.TypeWidth)
				widths.TypeWidth = _column.DataType.Length;
			if (_column.XPath != null && _column.XPath.Length > widths.XPathWidth)
				widths.XPathWidth = _column.XPath.Length;
			if (_column.ValueFormat != null && _column.ValueFormat.Length > widths.FormatWidth)
				widths.FormatWidth = _column.ValueFormat.Length;
			
			columns.Add(_column);
		}
		/// <summary>
		/// Filled only by Finish and read by GenerateSchema; nothing in this class clears it, so
		/// rows accumulate for the life of the instance.
		/// </summary>
		private ColumnList<ColumnDefinition> columns = new ColumnList<ColumnDefinition>();
		private ColumnWidths widths = new ColumnWidths();
		#endregion	
	}

	/// <summary>
	/// Holder for one column; fields start as empty strings and false, and Finish overwrites them
	/// from the reported row.
	/// </summary>
	internal sealed class ColumnDefinition
	{
		internal string ColumnName = "";
		internal string DataType = "";
		internal bool IsReadOnly = false;
		internal string XPath = "";
		internal string ValueFormat = "";
	}

	/// <summary>
	/// Widest name, type, XPath and format text seen so far; all start at 0 and only grow, and
	/// PadAttribute pads each value up to them.
	/// </summary>
	internal sealed class ColumnWidths
	{
		internal int NameWidth = 0;
		internal int TypeWidth = 0;
		internal int XPathWidth = 0;
		internal int FormatWidth = 0;
	}

}
