/*
 * Execute checks the version with ExcelCommandBase.y, requires a sheet, and opens the workbook
 * with uwX.y using the settings from ExcelCommandBase.C. If any input names start with "map:",
 * ReadMappedCells reads each mapped cell or range into an attribute named after the text following
 * the prefix. Otherwise ReadRows walks the sheet cell by cell, calling Ib once per non-empty row
 * and paging with count, limit and rows@next. In the finally block the workbook gets X unless
 * uwX.T is true for the settings' headerNames.
 */
namespace App.DataProvider.EvdeFen {
using System;

using global::EvdeFen;
using global::EvdeFen.Sql;

/// <summary>
///      Queries the specified Excel worksheet, either by rows or by
///      mapped cells.
/// </summary>
internal class ExcelMapQueryCommand : ExcelCommandBase, IExcelCommand {
    /// <summary>
    ///      Describes the inputs and outputs of this command.
    /// </summary>
    public string Describe() {
        string info = "<rsb:info " +
            "desc='Queries the specified Excel worksheet.'>" +
            "<input name=version " +
            "desc='The version of Excel you are using.' " +
            "default='AUTO' " +
            "values='AUTO,95,97-2003,2007' />" +
            "<input name=file " +
            "desc='The path to the Excel workbook.'/>" +
            "<input name=sheet " +
            "desc='The name of the Excel worksheet.' " +
            "required='true' />" +
            "<input name=handle " + "            " +
            "desc='The handle for the Excel file.' />" +
            "<input name=map:* " + "             " +
            "desc='This set of inputs contains a mapping of the attribute " +
            "name and the name of the cell whose value is to be retrieved " +
            "from the spreadsheet. For example, the attribute name " +
            "map:MyValue which has a value of C1 will push an attribute " +
            "named MyValue with the value found in the cell at C1 in the " +
            "sheet. A range of cell names can also be specified to retrieve " +
            "a range of cell values.'/>" +
            "<output name=* " + "                " +
            "desc='Dependent on the content of the sheet and the query " +
            "specified. If column headers are present they will be used " +
            "to name the output attributes.' />" +
            "</rsb:info>";
        return info;
    }

    public void Execute(IQueryContext inputs) {
        string sheet;
        // The version is checked before the sheet input or the workbook is touched.
        if (!ExcelCommandBase.y(inputs)) {
            throw ExcelMessages.CreateException("QueryException", "This Excel file version is not supported.");
        }

        sheet = inputs.II ("sheet");
        if (StringUtil.fx(sheet)) {
            throw ExcelMessages.CreateException("QueryException", "You must specify a sheet");
        }

        ExcelSettings ec = ExcelCommandBase.C(inputs);

        uwL eda = null;
        try {
            eda = uwX.y(ec, false, false);
            eda.d();

            uwM edc = ExcelCommandBase.T(eda, sheet);
            RowBuffer cols = this.GetMapInputs(inputs);
            if (cols.B() > 0) {
                this.ReadMappedCells(inputs, eda, edc, cols);
            }
            else {
                this.ReadRows(inputs, edc);
            }
        }
        finally {
            if(eda != null &&
                !(uwX.T(ec.headerNames))) {
                eda.X();
            }
        }
    }

    private RowBuffer GetMapInputs(IQueryContext inputs)
    {
        AKw ckd = inputs.Ic();
        // Every input name from the "*" lookup that starts with "map:" is kept with its prefix;
        // the prefix is stripped later when the name is read.
        string[] cs = ckd.If("*");
        RowBuffer cols = new RowBuffer();
        for (int i = 0; i < cs.Length; i++)
        {
            if (cs[i].StartsWith("map:"))
            {
                cols.Add(cs[i]);
            }
        }
        return cols;
    }

    private void ReadMappedCells(IQueryContext inputs, uwL sxw, uwM sh, RowBuffer cols) {
        for (int n = 0; n < cols.B(); n++) {
            string ss = (string)cols.o(n);
            // The input's value is the cell name and the attribute name is the input name minus
            // "map:", so map:MyValue set to C1 yields MyValue.
            string cn = inputs.II(ss);
            ss = global::StringUtil.T(ss, "map:".Length);
            // A map input with an empty value is skipped and produces no attribute.
            if (StringUtil.fx(cn)) {
                continue;
            }

            // A value without ":" goes through ResolveCellAddress first, so a workbook name can
            // stand for a cell; a value with ":" is used as given.
            if (cn.IndexOf(":") < 0) {
                cn = this.ResolveCellAddress(cn, sxw);
            }

            sh.B(cn);
            uCr cell = sh.J();
            sh.e();

            // The outer loop runs I.day to I.F through cc and the inner loop runs I.x to I.S
            // through cY. Each value is written with a rising count, so a 2 by 2 range gives
            // indices 0 to 3.
            if (!cell.I.B()) {
                int count = 0;
                int ri = cell.I.day;
                while (ri <= cell.I.F) {
                    cell.cc(ri);
                    int ci = cell.I.x;
                    while (ci <= cell.I.S) {
                        cell.cY(ci);
                        string v = cell.cV(null);
                        inputs.DY(ss, v, count);
                        ++count;
                        ++ci;
                    }
                    ++ri;
                }
            }
        }
        // Ib is called once after all mapped inputs, not once per cell.
        inputs.Ib();
    }

    private void ReadRows(IQueryContext inputs, uwM sh) {
		// count (default 100) is the number of rows emitted per call, limit (default
		// Int32.MaxValue) caps the total, and rows@next (default -1) gives a row to resume at.
		int count = StringUtil.J(inputs.II("count"), 100);
		int count2 = StringUtil.J (inputs.II ("limit"), Int32.MaxValue);
		int rows_next = StringUtil.J(inputs.II("rows@next"), -1);
		string criteria = inputs.II("criteria");
		string orderby = inputs.II("orderby");
		// criteria or orderby need SupportEnhancedSQL; when they are allowed, limit is lifted so
		// every row is produced.
		if (!StringUtil.fx(criteria) || !StringUtil.fx(orderby)) {
			bool SupportEnhancedSQL = StringUtil.lk (inputs.II ("SupportEnhancedSQL"), false);
			if (!SupportEnhancedSQL) {
				throw ExcelMessages.CreateException ("QueryException", "Enable SupportEnhancedSQL to support queries.");
			}
			count2 = Int32.MaxValue;
		}

		string[] columnNames;
		// Determine what row contains the columns display. Otherwise
		// use generated column names (COLUMN<#>)
		string[] columnTypes;
        // cellIdx indexes columnNames and columnTypes together, so a semicolon-separated
        // columntypes list has to line up with internalcolumns.
        if (StringUtil.fx(inputs.II("internalcolumns"))) {
			var icols = ExcelCommandBase.d(inputs, sh.L());

			var len = icols.y();
			columnNames = new string[len];
			columnTypes = new string[len];
			for (int i = 0; i < icols.y(); ++i) {
				columnNames[i] = icols.T(i).Q;
				columnTypes[i] = icols.T(i).P;
			}
        } else {
			columnNames = StringUtil.li(inputs.II("internalcolumns"), ";");
			columnTypes = StringUtil.li(inputs.II("columntypes"), ";");
        }

        string[] rtf_columns = ExcelCommandBase.L(
                                   columnNames
                                   , inputs.II("rtfcolumns")
                                   , inputs.II("rtfmappingcolumns")
                               );

        sh.e();
        uCr cell = sh.J();

        int ccount = 0;
        int rowcount = 0;

        // On resume, rowcount is advanced by rows_next minus I.day so skipped rows count toward
        // limit; starting at 1 and resuming at 101 adds 100.
        if ( rows_next > 0 ) {
			rowcount += rows_next - cell.I.day;
			cell.cc(rows_next);
        }

        int orow = cell.cq();

	    bool is_empty = true;


        // Values are set as cells are read until cq changes. The finished row gets rowid and Ib
        // only if one of its values was non-empty, and all-empty rows are passed over without
        // being counted.
        do {
            if (orow != cell.cq()) {
                if (is_empty) {
                    orow = cell.cq();
                } else {
                    is_empty = true;

                    ++ccount;
                    ++rowcount;

                    inputs.lk("rowid", "" + ExcelCommandBase.T(orow));

                    orow = cell.cq();
                    // rows@next and nextrow are set only when this page is full and limit is not
                    // yet reached; both hold cq of the cell that starts the next row.
                    if (ccount == count && count2 > rowcount) {
                        inputs.lk("rows@next", "" + cell.cq ());
                        inputs.lk("nextrow", "" + cell.cq ());
                    }

                    inputs.Ib();
                    if (ccount == count || rowcount >= count2)	 {
                        break;
                    }
                }
            }

            // cellIdx is the column's offset from I.x, used to index the name, type and rtf
            // arrays.
            int cellIdx =cell.cf () - cell.I.x;

            string s;
            // With no rtf entry the value comes from cV with the column type. If the rtf entry
            // matches the column name, cZ supplies the value. Otherwise cZ goes to a separate
            // attribute named by the entry and the column still gets the cV value.
            if(rtf_columns[cellIdx] == null) {
                s = cell.cV(columnTypes[cellIdx]);
            } else
            if(
                StringUtil.lu(
                    rtf_columns[cellIdx]
                    , columnNames[cellIdx]
                ) == true
           ) {
                s = cell.cZ();
            } else
            {
                inputs.lk(
                    rtf_columns[cellIdx]
                    , cell.cZ()
                );
                s = cell.cV(columnTypes[cellIdx]);
            }

            // is_empty stays true only while every value read so far in the current row is empty.
            if(is_empty == true) {
                        is_empty = StringUtil.fx (s);
            }
			inputs.lk(columnNames[cellIdx], s);
        } while (cell.cM() == true);
        // The loop ends with the last row still pending, so it is emitted here under the same
        // empty, count and limit checks.
        if (!is_empty && (ccount < count) && (rowcount < count2))
        {
			ccount++;
			rowcount++;

			inputs.lk("rowid", "" + ExcelCommandBase.T(orow));

			if ((ccount == count) && (count2 > rowcount)) {
				inputs.lk("rows@next", "" + cell.cq());
				inputs.lk("nextrow", "" + cell.cq());
			}
			inputs.Ib();
		}
	}


    /// <summary>
    /// Looks the name up with workbook.u. If the result has "!" after its first character, the text
    /// after it, passed through StringUtil.G with "$" and "", is returned; otherwise the name is
    /// returned unchanged.
    /// </summary>
    protected string ResolveCellAddress(string name, uwL workbook) {
	    int separator;
	    string address;
	    string result;
	    separator = -1;
	    address=workbook.u( name);
	    if (!StringUtil.fx (address)) {
	        separator = address.IndexOf("!");
	        if (separator > 0) {
            	result = StringUtil.G(global::StringUtil.T(address, separator + 1), "$","");
            } else {
                result = name;
            }
        }else {
            result = name;
        }
	    return result;
	}
}
}
