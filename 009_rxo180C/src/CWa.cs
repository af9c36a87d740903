/*
 * Describes a worksheet's columns as a list of schema rows. J returns the operation's description
 * of its inputs and outputs. k checks the file version and the sheet input, reads the sheet's
 * column details through CWO.K, and picks each column's display name. It then emits a fixed RowId
 * key row, followed by one row per column with its name, internal name and type.
 */
namespace rxo180C
{
    using EvdeFen;
    using EvdeFen.Sql;

    class CWa : CWO, NO
    {
        public string J()
        {
            string info = "<rsb:info desc='Describe the specified Excel worksheet.'><input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' /><input name=file desc='The path to the Excel workbook.'/><input name=sheet desc='The name of the Excel worksheet.' required='true' /><input name=handle               desc='The handle for the Excel file.' /><input name=headerlocation       desc='Location of the column headers.' default='NONE'/><input name=headernames          desc='Comma-delimited list of column or row headers that you want to use (for example, firstName, lastName).'/><input name=recalculate          desc='If true, recalculate the formulas and save the results before returning values.' default='true'/><input name=Ignorecalcerror      desc='If ignorecalcerror is set to True any errors that occur due to formula calculation will be ignored. If this happens the formula result may be unreliable but other data will be accurate.' default='false' /><input name=logfile              desc='The log file used to log any errors that occurred during the calculation.' default='' /><input name=typedetectionscheme  desc='The scheme to detect the data type.' default='' /><input name=rowScandepth         desc='The row scan depth.' /><output name=*                   desc='Dependent on the content of the sheet and the range specified.'/><output name=meta:row            desc='The index of the row in the Excel document.'/></rsb:info>";
            return info;
        }

        public void k(NRa context)
        {
            // The version check comes before any input is read, and failure raises
            // GetHeaderException.
            bool valid = CWO.o(context);
            if (!valid)
            {
                throw CWV.E("GetHeaderException", "This Excel file version is not supported.");
            }
            string sheet = context.eg("sheet");
            valid = !WY.Ac(sheet);
            if (!valid)
            {
                throw CWV.E("GetHeaderException", "You must specify a sheet");
            }
            NVH<CWt> columns = CWO.K(context, sheet);
            string[] names = new string[columns.r()];
            string[] internalNames = new string[columns.r()];
            string[] types = new string[columns.r()];
            string[] headerNames = new string[0];
            string headerList = context.eg("headernames");
            if (!WY.Ac(headerList))
            {
                // A headernames list renames columns by position: with first,last and three sheet
                // columns, the first two take those names and the third keeps its bwa header text.
                headerNames = WY.ML(headerList, ",");
            }
            for (int index = 0; index < columns.r(); index++)
            {
                CWt column = columns.F(index);
                if (index < headerNames.Length)
                {
                    names[index] = headerNames[index];
                }
                else
                {
                    names[index] = column.bwa;
                }
                internalNames[index] = column.a;
                // An empty name from either source falls back to the column's internal name.
                if (WY.Ac(names[index]))
                {
                    names[index] = internalNames[index];
                }
                types[index] = column.T;
            }
            // RowId is placed at index 0 before CWO.r runs, so the column names are handled
            // together with the key name. Index 0 is then left out when copying back into names.
            string[] withRowId = new string[names.Length + 1];
            withRowId[0] = "RowId";
            NVl.b(names, 0, withRowId, 1, names.Length);
            withRowId = CWO.r(withRowId);
            NVl.b(withRowId, 1, names, 0, names.Length);
            // The key row always comes first: typed int, marked as key and read-only, ahead of the
            // sheet columns.
            context.fO("ColumnName", "RowId");
            context.fO("InternalColumnName", "RowId");
            context.fO("SystemDataType", "int");
            context.fO("IsKey", "true");
            context.fO("IsReadOnly", "true");
            context.fO("Description", "The auto generated primary key of the table");
            context.eU();
            // Column rows follow in the order CWO.K returned them, each marked writable and not a
            // key.
            for (int index = 0; index < names.Length; index++)
            {
                context.fO("ColumnName", names[index]);
                context.fO("InternalColumnName", internalNames[index]);
                context.fO("SystemDataType", types[index]);
                context.fO("IsKey", "false");
                context.fO("IsReadOnly", "false");
                context.fO("Description", "The column is auto generated and mapped to a column in the worksheet");
                context.eU();
            }
        }
    }
}
