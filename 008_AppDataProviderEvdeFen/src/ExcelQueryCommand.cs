/*
 * Execute runs a parsed SELECT against the sheet through a cursor from GetCursor, applying the
 * query's limit and offset. The offset is moved past the header row when Header is on. Rows are
 * written through a column map built from internalcolumns, with rowid at position 0. Rows whose
 * cells are all null are skipped, and null or empty cells are written or left out according to
 * nullvaluemode and emptyvaluemode. Once PageSize rows have been read, a rows@next token is set
 * and the call returns. Failures are rethrown as ExcelException tagged "FastGet".
 */
namespace App.DataProvider.EvdeFen {
using System;

using global::EvdeFen;
using global::EvdeFen.Sql;

/// <summary>
///      Queries the rows of the specified Excel worksheet.
/// </summary>
internal class ExcelQueryCommand : ExcelCommandBase, IExcelCommand {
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
            "<output name=* " + "                " +
            "desc='Dependent on the content of the sheet and the query " +
            "specified. If column headers are present they will be used " +
            "to name the output attributes.' />" +
            "</rsb:info>";
        return info;
    }


    public void Execute(IQueryContext inputs) {
        global::EvdeFen.Sql.IDataConnection c = (global::EvdeFen.Sql.IDataConnection)inputs.Ic("connection");
        ValueProvider ef = null;
        Exception e;
        try {
            ef = dbb.d(c.GetConnectionProperty("_userconnection"), inputs);
        } catch (Exception x) {
            e=x;
            throw new ExcelException("FastGet",StringUtil.oj(e));
        }            
        string sh = inputs.II("sheet");
        RowCursor esr;
        bool header = StringUtil.lk(c.GetConnectionProperty("Header"), true);
        bool emptyvaluemode = StringUtil.lu(c.GetConnectionProperty("emptyvaluemode"),"readasnull");
        bool nullvaluemode = StringUtil.lu(c.GetConnectionProperty("nullvaluemode"), "readasempty");
        string fetchRange = inputs.II("Dimension");
        string queryid = (string)inputs.Ic("queryid");
        global::EvdeFen.Sql.SqlParser parser = (global::EvdeFen.Sql.SqlParser) inputs.Ic("query");
        try {
            Int32 limit = parser.GetSelect().GetLimit();
            // An offset of -1 means none and becomes 0, and a header adds one, so OFFSET 10 with a
            // header starts at 11.
            Int32 rowOffset = parser.GetSelect().GetOffset()!=-1?parser.GetSelect().GetOffset():0;
            // 如果表头为能读，则Offset移动去头
            if(header) rowOffset++;
            esr = ef.GetCursor(queryid,sh,limit,rowOffset,fetchRange);
        } catch (Exception x) {
            e=x;
            throw new ExcelException("FastGet",StringUtil.oj(e));
        }
        Int32 Pagesize = StringUtil.J(inputs.II("PageSize"), 2048);
        string rnxt = inputs.II("rows@next");
        // Advance is called only when no rows@next token was given; a continuing call goes
        // straight to MoveNext.
        if (StringUtil.fx(rnxt)) {
            try {
            	esr.Advance();
        	} catch (Exception x) {
            	e=x;
            	throw new ExcelException("FastGet",StringUtil.oj(e));
        	}
        }

        string[] cs = StringUtil.li(inputs.II("internalcolumns"), ";");
        int[] cols = new int[cs.Length];
        
        for (int i = 0; i < cols.Length; ++i) {
            string s = cs[i];
            // cols[i] is the numeric index into each cursor row array for the i-th internal column
            // letter.
            cols[i] = CellAddressing.ColumnLetterToNumber(s);
        }

        AKw output = inputs.IE();
        
        output.AH(true);
        ColumnProperties columnMap = new ColumnProperties();
        int rowno = 0;
        int colinc = 1;
            
        // Internal columns take positions 1 to n because colinc is 1, and rowid takes 0, so "A;C"
        // maps A to 1, C to 2 and rowid to 0.
        for (int i = 0; i < cs.Length; ++i) {
            string s = cs[i];
            columnMap.J(s, (i + colinc));
        }
        columnMap.J("rowid", rowno);
        output.AD(columnMap);
        int rc = 0;
        try {
            while (esr.MoveNext()) {
                object[] d = esr.CurrentRow();
                rc++;
                // Element 0 of each row array is cast to int as the row id; it fills position 0
                // and goes into the paging token.
                int rowId = (int) d[rowno];
                RowBuffer rs = new RowBuffer();
                rs.S (columnMap.B());
                rs.F(rowno, "" + rowId);
                // sv stays true while every cell read is null. Any non-null value, even an empty
                // string, clears it, and only rows with sv cleared reach An.
                bool sv = true;
                for (int i = 0; i < cs.Length; ++i) {
                    object ds = d[cols[i]];
                    if (ds == null) {
                        // A null cell is written as "" when nullvaluemode is readasempty;
                        // otherwise its position is left unset.
                        if(nullvaluemode) {
                        	rs.F(i + colinc, "");
                        } else { continue; }
                    } else if (ds.Equals(""))  {
                        if(sv) sv = false;
                        // An empty string is left unset when emptyvaluemode is readasnull;
                        // otherwise it is written as "".
                        if(emptyvaluemode) { continue; }
                        rs.F(i + colinc, "");
                    }
                    else
                    {
                        if(sv) sv = false;
                        rs.F(i + colinc, "" + ds);
                    }
                }
				if(!sv){
					output.An(rs);
					// The page fills when the rows read, skipped all-null ones included, reach
					// or pass PageSize; the token records the sheet and last row id so the next call
					// can resume.
					if (rc >= Pagesize) {
						// The token pairs the sheet name with the row id of the last row read, in
						// the "{0},{1}" pattern.
						PagingToken rnt = new PagingToken(sh, rowId);
						inputs.lk("rows@next", rnt.FormatToken());
						inputs.Ib();
						return;	
					}
					inputs.Ib();
				}
            }
            // Reset is reached only once the cursor runs out; the full-page return above skips it.
            esr.Reset();
        } catch (Exception x) {
            e = x;
            throw new ExcelException( "FastGet", StringUtil.oj(e));
        }
    }
}


/// <summary>
/// Immutable pair of sheet name and row id, rendered by FormatToken for rows@next.
/// </summary>
sealed internal class PagingToken {
	public readonly string SheetName;
	public readonly int RowId;
	public PagingToken( string  sheetName, int  rowId) {
		this.SheetName = sheetName;
		this.RowId = rowId;
	}
	public string FormatToken() {
		string format = "{0},{1}";
		string token;
		token = StringUtil.lZ(format,SheetName, "" + RowId);
		return token;
	}
}
}
