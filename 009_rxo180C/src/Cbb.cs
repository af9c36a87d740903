/*
 * Describes a worksheet's columns for a data connection. k opens the sheet through a reader
 * obtained from the connection's _userconnection property, reads the header values and column
 * definitions, and emits one metadata record per column. The first record is always a generated,
 * read-only integer RowId key. The worksheet columns follow, named from the header row when the
 * connection's Header property is true and from the column definition otherwise.
 */
using System;

namespace rxo180C
{
    internal class Cbb : CWO, NO
    {
        public string J()
        {
            string value = "<rsb:info desc='Describe the specified Excel worksheet.'>" +
                "<input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' />" +
                "<input name=file desc='The path to the Excel workbook.'/>" +
                "<input name=sheet desc='The name of the Excel worksheet.' required='true' />" +
                "<input name=handle               desc='The handle for the Excel file.' />" +
                "<input name=headerlocation       desc='Location of the column headers.' default='NONE'/>" +
                "<input name=headernames          desc='Comma-delimited list of column or row headers that you want to use (for example, firstName, lastName).'/>" +
                "<input name=recalculate          desc='If true, recalculate the formulas and save the results before returning values.' default='true'/>" +
                "<input name=Ignorecalcerror      desc='If ignorecalcerror is set to True any errors that occur due to formula calculation will be ignored. If this happens the formula result may be unreliable but other data will be accurate.' default='false' />" +
                "<input name=logfile              desc='The log file used to log any errors that occurred during the calculation.' default='' />" +
                "<input name=typedetectionscheme  desc='The scheme to detect the data type.' default='' />" +
                "<input name=rowScandepth         desc='The row scan depth.' />" +
                "<output name=*                   desc='Dependent on the content of the sheet and the range specified.'/>" +
                "<output name=meta:row            desc='The index of the row in the Excel document.'/>" +
                "</rsb:info>";

            return value;
        }

        public void k(NRa ra)
        {
            EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection)ra.ex("connection");
            CII reader;

            try
            {
                // Any failure creating the reader is rethrown as an Ol tagged FastGetHeader, with
                // the message text from WY.Wi.
                reader = CWO.A.m(connection.GetConnectionProperty("_userconnection"), ra);
            }
            catch (Exception ex)
            {
                throw new Ol("FastGetHeader", WY.Wi(ex));
            }

            string sheetName = ra.eg("sheet");
            CIk table = null;
            CIV[] columns;
            object[] headers;
            // Header falls back to true through WY.F. It selects whether names come from the
            // header values or from the column definitions.
            bool useHeaders = WY.F(connection.GetConnectionProperty("Header"), true);

            try
            {
                // The table is opened, its headers and columns are read, and it is closed in
                // finally; the loop below uses only the arrays already read.
                table = reader.o(null, sheetName, -1, 0);
                table.sk();
                table.sQ();
                headers = table.sd();
                columns = table.m();
            }
            catch (Exception ex)
            {
                throw new Ol("FastGetHeader", WY.Wi(ex));
            }
            finally
            {
                if (table != null)
                {
                    try
                    {
                        // Close failures are swallowed, so a close error never replaces the read's
                        // own exception or fails a read that succeeded.
                        table.st();
                    }
                    catch (Exception)
                    {
                        // Errors while closing the table are ignored
                    }
                }
            }

            // The generated key column
            ra.fO("ColumnName", "RowId");
            ra.fO("InternalColumnName", "RowId");
            ra.fO("SystemDataType", "int");
            ra.fO("IsKey", "true");
            ra.fO("IsReadOnly", "true");
            ra.fO("Description", "The auto generated primary key of the table");
            ra.eU();

            // The loop starts at 1, so columns[0] and headers[0] are never emitted; the generated
            // RowId record above stands first instead.
            for (int i = 1; i < columns.Length; i++)
            {
                CIV column = columns[i];

                if (useHeaders)
                {
                    // Concatenating with an empty string turns a null header into an empty name
                    // instead of throwing.
                    ra.fO("ColumnName", "" + headers[i]);
                }
                else
                {
                    ra.fO("ColumnName", column.r);
                }

                ra.fO("InternalColumnName", column.r);
                // The column type from w() is mapped by kQ.q to the reported SystemDataType.
                ra.fO("SystemDataType", kQ.q(column.w()));
                ra.fO("IsKey", "false");
                ra.fO("IsReadOnly", "false");
                ra.fO("Description", "The column is auto generated and mapped to a column in the worksheet");
                ra.eU();
            }
        }
    }
}
