/*
 * Describes the columns of one worksheet. Execute reads up to headerRow rows through a RowCursor
 * and takes header names from the first row. It then finds a type code per column and, for each
 * emitted column, sets its attributes with inputs.lk and then calls inputs.Ib. The first column is
 * always reported as the read-only RowId key. Later columns are named from the headernames input,
 * the header row or the column letter, and repeated names get a numeric suffix. Failures while
 * reading are rethrown as ExcelException tagged "FastGetHeader", and the cursor is reset in the
 * final finally block.
 */
namespace App.DataProvider.EvdeFen {
using System;
    
  using global::EvdeFen;
using global::EvdeFen.Sql;

  /// <summary>
  ///      Gets the header columns of the specified Excel worksheet.
  /// </summary>
  internal class ExcelHeaderCommand : ExcelCommandBase, IExcelCommand {
    /// <summary>
    ///      Describes the inputs and outputs of this command.
    /// </summary>
    public string Describe() {
          string info = "<rsb:info " +
            "desc='Get header of the specified Excel worksheet.'>" +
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
            "<output name=* " + "                " +
            "desc='Dependent on the content of the sheet and the query " +
            "specified. If column headers are present they will be used " +
            "to name the output attributes.' />" +
            "</rsb:info>";
        return info;
    }

    public void Execute(IQueryContext inputs) {
    	global::EvdeFen.Sql.IDataConnection dc = (global::EvdeFen.Sql.IDataConnection)inputs.Ic("connection");
        ValueProvider ef = null;
        Exception e;
        try {
            // Any failure while building the ValueProvider from the _userconnection property is
            // wrapped in an ExcelException with the FastGetHeader tag, so callers see one
            // exception type.
            ef = dbb.d(dc.GetConnectionProperty("_userconnection"), inputs);
        } catch (Exception x) {
            e=x;
            throw new ExcelException("FastGetHeader",StringUtil.oj(e));
        }
        bool header = StringUtil.lk(dc.GetConnectionProperty("Header"), true);
        string fetchRange = inputs.II("Dimension");
        // headerRow is how many rows are read. It is 1 by default. With rowscan it becomes
        // rowScandepth (default 1), plus one when a header row exists, so with depth 5 and a
        // header, 6 rows are read and the header does not use up scan depth.
        int headerRow = 1;
        bool RowScanning = false;
        string ct = inputs.II("typedetectionscheme");
        if (StringUtil.lu(ct, "rowscan")) {
            RowScanning = true;
            headerRow = StringUtil.J(inputs.II("rowScandepth"), 1);
            if (header) {
                headerRow++;
            }
        }
        string sh = inputs.II("sheet");
        int start_colno = -1;
        int end_colno = -1;
        RowCursor esr;
        try {
            WriteOptions options = new WriteOptions();
            options.maxRows = headerRow;
            options.skipRows = 0;
            options.flags.Q = false;
            // The Dimension input goes into the options' sheetName field, while the sheet itself
            // is passed to CreateWriter separately.
            options.sheetName = fetchRange;

            // A non-null result from ReadValue replaces sh before it is parsed as a range and
            // opened.
            string rn = ef.ReadValue(sh);
            if (rn != null) {
                sh = rn;
            }

            // When sh parses as a NamedRange, its range H and B bound the columns emitted below;
            // otherwise both stay -1 and no column is cut off.
            NamedRange namedRange = NamedRange.Parse(sh);
            if (namedRange != null) {
                start_colno = namedRange.range.H;
                end_colno = namedRange.range.B;
            }

            esr = ef.CreateWriter(sh, options);
            esr.Advance();
        } catch (Exception x) {
            e=x;
            throw new ExcelException("FastGetHeader",StringUtil.oj(e));
        }
        try {
            // Only non-null rows are kept; options.maxRows was set to headerRow above.
            ItemList<object[]> es = new ItemList<object[]>();            
            while (esr.MoveNext()) {
                object[] d = esr.CurrentRow();
                if (d != null) {
                    es.Add(d);
                }
            }

            string[] headerValues = GetHeaderNames(es, header);
            int[] columnTypes = this.GetColumnTypes(es, esr.GetColumns(), header, RowScanning);
            string[] columnNames = new string[0];
            string sc = inputs.II("headernames");
            if (!StringUtil.fx(sc)) {
                columnNames =  StringUtil.li(sc, ",");
            }

            // Only an end column at or past the header width is rejected; a start column past the
            // width simply leaves no columns after RowId.
            if(end_colno != -1 && end_colno >= headerValues.Length)
            {
				throw ExcelMessages.CreateException("ExcelException", "The selected range is out of the index.");
            }

            // Counts uses of each emitted name, keyed by its fU form. RowId is seeded first, so a
            // sheet column headed RowId gets a suffix.
            KeyValueMap<string, int> nameCounts = new KeyValueMap<string, int>();

            for (int i = 0; i < headerValues.Length; i++) {
                // Code 16 is used when columnTypes has no entry for column i, or when the entry is
                // 0, which ScanColumnTypes leaves for a column holding only nulls.
                int typeCode = 16;
                if (i < columnTypes.Length) {
                    typeCode = columnTypes[i] == 0 ? 16 : columnTypes[i];
                }

                // Index 0 is always described as the RowId key, whatever its header text or the
                // range bounds.
                if (i == 0) {
                    inputs.lk("IsKey", "true");
                    inputs.lk("IsReadOnly", "true");
                    inputs.lk("Description", "The auto generated primary key of the table");
                    inputs.lk("SystemDataType", TypeNameResolver.o(typeCode));
                    inputs.lk("InternalColumnName", "RowId");
                    inputs.lk("ColumnName", "RowId");
                    nameCounts.o(StringUtil.fU("RowId"), 1);
                } else if ((start_colno != -1 && start_colno > i) || (end_colno!= -1 && end_colno < i)) {
                    continue;
                } else {
                    string cn = CellAddressing.NumberToColumnLetter(i);
                    inputs.lk("InternalColumnName", cn);
                    inputs.lk("IsKey", "false");
                    inputs.lk("IsReadOnly", "false");
                    inputs.lk("Description", "The column is auto generated and mapped to a column in the worksheet");
                    inputs.lk("SystemDataType", TypeNameResolver.o(typeCode));
                    string generatedCName;
                    // headernames entries are indexed by the same i, so the entry at index 0 is
                    // never read because column 0 is RowId.
                    if(i < columnNames.Length)
                    {
                        generatedCName = columnNames[i];
                    }
                    else {
                        generatedCName = StringUtil.fx(headerValues[i]) ? cn : headerValues[i];
                    }

                    string name_1 = StringUtil.fU(generatedCName);
                    // Suffix example: the first column headed Name is stored with count 1. A
                    // second becomes Name1 and raises the count to 2, and a third becomes Name2.
                    if(nameCounts.Contains(name_1))
                    {
                        int se = nameCounts.d(name_1);
                        generatedCName = generatedCName + se;

                        nameCounts.o(name_1, ++se);
                    }else
                    {
                        nameCounts.o(name_1, 1);
                    }
                    inputs.lk("ColumnName", generatedCName);                    
                }
                // Called once per emitted column after its attributes are set, RowId included.
                inputs.Ib();
            }
        } catch (Exception x) {
            e=x;
            throw new ExcelException("FastGetHeader",StringUtil.oj(e));
        } finally {
            // A failure in Reset is caught and dropped, so it cannot replace an exception thrown
            // by the try body.
            if (esr != null) {
                try {
                    esr.Reset();
                } catch (Exception x) {
                    e = x;
                 }
            }
        }
    }

    /// <summary>
    /// Maps a cell value to a type code: null gives 0 (no information), double 8, int 11,
    /// WrappedValue 6, bool 3, anything else 16.
    /// </summary>
    private int DetectTypeCode(object o) {
		if (o == null) {
			return 0;
		}

		if (o is double) {
			return 8;
		}

		if (o is int) {
			return 11;
		}
		if (o is WrappedValue) {
			return 6;
		}

		if (o is bool) {
			return 3;
		}

		return 16;
	}

    /// <summary>
    /// With rows and header on, names come from the first collected row, and null cells leave null
    /// entries. With header off the array has that row's length but holds only nulls. With no rows
    /// at all the result is a single RowId.
    /// </summary>
    private string[] GetHeaderNames(ItemList<object[]> ds, bool header) {
        
        if (ds.y() > 0) {
            object[] j = ds.T(0);
            string[] cnt = new string[j.Length];
            if (header) {
                for (int i = 0; i < j.Length; ++i) {
                    if (j[i] != null) {
                        cnt[i] = j[i].ToString();
                    }
                }
            }
            return cnt;
        } else {
            return new string[]{"RowId"};
        }
    }

    /// <summary>
    /// Row scanning wins. Otherwise each ColumnInfo2's GetWidth result is used as the code, and
    /// with no column info the result is the single code 11.
    /// </summary>
    private int[] GetColumnTypes(ItemList<object[]> ds, ColumnInfo2[] widths, bool header, bool RowScanning) {
        int[] result = null;
  
        if (RowScanning == true) {
            result = this.ScanColumnTypes(ds, header);
        } else if (widths != null) {
            result = new int[widths.Length];
            for (int i = 0; i < widths.Length; ++i) {
                result[i] = widths[i].GetWidth();
            }
        } else {
            result = new int[] {11};
        }
        return result;
    }

    /// <summary>
    /// The first scanned row fixes the array length. A null keeps the column's earlier code, the
    /// first non-null value sets it, and a later different type sets 16. For example, 1.5, null,
    /// then an int gives 8, 8, then 16. With no data rows an empty array is returned.
    /// </summary>
    private int[] ScanColumnTypes(ItemList<object[]> ds, bool header) {
        
        int[] cols = null;

        int size = 0;

        int dsize = ds.y();

        // The header row, when present, is row 0 and is not scanned for types.
        int start_idx = header ? 1 : 0;
        for (int j = start_idx; j < dsize; ++j) { // for each row
            object[] d = ds.T(j);

            // only set column types once
            if (cols == null) {
                size = d.Length;
                cols = new int[size];
            }

            for (int i = 0; i < cols.Length ; ++i) { // for each column
                if (i >= d.Length) {
                    // A row shorter than the first scanned row ends the whole scan here, so later
                    // rows are not examined.
                    return cols;
                }

                int ct=DetectTypeCode(d[i]);
                // keep the last thing for nulls
                if (ct == 0) {
                    continue;
                }

                // first set
                if (cols[i] == 0) {
                    cols[i] = ct;
                } else {
                    // subsequent sets
                    // currently not equal...set to unknown value because it's ambiguous
                    if (cols[i] != ct) {
                        cols[i] = 16;
                    }
                }
            }
        }

        return cols ?? new int[0];
    }
}
}
