/*
 * Creates a schema file for a report table. V runs a JJv call whose rows arrive through TO, then
 * writes a filled-in template to disk. TO gathers each distinct sf:-prefixed column name across
 * all rows into SchemaColumns, using SeenColumns so no name is written twice. V then checks the
 * output folder, which falls back to the location connection property, and the table name. It
 * writes name.rsd holding the name, description, collected columns and report id.
 */
using System;
using System.IO;

namespace rfo170L
{
    internal class Jod : Joi, cm, Sk
    {
        /// <summary>
        /// Both fields accumulate across every TO call on this instance, so the column list covers
        /// all rows returned by the call in V.
        /// </summary>
        private crZ SchemaColumns = new crZ();
        private crH<String> SeenColumns = new crH<String>();

        // A template for a schema file for a Salesforce table.
        private String SchemaTemplate =
            @"<rsb:script xmlns:rsb=""http://www.melmetro.com/ns/rsbscript/2/"">
  <rsb:info title=""{0}""    desc=""{1}"">

    <!-- Column definitions -->
{2}  </rsb:info>

  <rsb:set attr=""reportid"" value=""{3}"" />
  <rsb:set attr=""operationname"" value=""salesforceGetCustomReport"" />

  <rsb:script method=""GET"">
    <rsb:call op=""salesforceadoExecuteOperation"" output=""out"">
      <rsb:map from=""out"" to=""mappedout"" map=""* = sf:*""/>
      <rsb:push item=""mappedout"" />
    </rsb:call>
  </rsb:script>

</rsb:script>";

        /// <summary>
        /// Each column is declared as a read-only, optional string, whatever its values look like.
        /// {0} receives the name that TO derived from the sf: column.
        /// </summary>
        private String ColumnTemplate =
            @"    <attr  name=""{0}""  xs:type=""string""  readonly=""true""  required=""false"" />
";


        public String R()
        {
            crZ sb = new crZ();
            sb.FV(
                "<rsb:info                     desc='Creates a custom schema file based on the specified report.'>");
            sb.FV(
                "<input name='ReportName'       desc='The name for the new table.' required='true' />");
            sb.FV(
                "<input name='Description'     desc='An optional description for the table.' />");
            sb.FV(
                "<input name='OutputFolder'    desc='The path to output the new schema file to. The value for the Location connection string property will be used by default.' />");
            sb.FV(
                "<input name='ReportId'        desc='The Id for the report in Salesforce.' />");
            sb.FV("<output name='Success'        desc='Whether or not the schema was created successfully.' />");
            sb.FV(
                "<output name='SchemaFile'     desc='The generated schema file.' />");
            sb.FV("</rsb:info>");

            return sb.ToString();
        }

        public void V(cQo g)
        {
            f(g);
            
            po.ee(g.Wp(), G, false);
            G.TH("connectionobject", u);

            // TO runs for this call's rows, so the call must come before the String.Format that
            // reads SchemaColumns.
            g.KH(new JJv(), G, this);

            String locFolder = po.eX(this.L.WY("outputfolder")) ? this.j.GetConnectionProperty("location") :
                this.L.WY("outputfolder");
            String locName = this.L.WY("reportname");
            // A null description becomes an empty string. An empty but non-null one passes through
            // as is.
            String locDesc = this.L.WY("description") == null ? "" : this.L.WY("description");
            String locReportId = this.L.WY("reportid");
            String locPath;

            if (po.eX(locFolder))
            {
                throw JmH.d("CreateReportSchemaException",
                                "An output folder was not specified. If the OutputFolder input is not set, the Location connection property will be used.", new object[0]);
            }
            if (po.eX(locName))
            {
                throw JmH.d("CreateReportSchemaException", "The table name is null or empty.", new object[0]);
            }
            // Rejecting separators keeps the file named directly under locFolder. A name such as
            // "..\x" or "C:x" would otherwise alter the path that po.c builds.
            if (locName.IndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar }) >= 0)
            {
                throw JmH.d("CreateReportSchemaException", "The table name must not contain path or drive separators.", new object[0]);
            }

            // The file is named after the table with an .rsd extension, so table name Sales gives
            // Sales.rsd.
            locPath = po.c(locFolder, locName + ".rsd");

            try
            {
                po.t(this.L, String.Format(SchemaTemplate, locName, locDesc, SchemaColumns.ToString(), locReportId), locPath, false);
            }
            catch (mw ex)
            {
                throw JmH.d("CreateReportSchemaException", "An error occurred when writing to the file: {0}",
                                new object[] { ex.Message });
            }
        }

        public void TO(cSp currentRow)
        {
            String[] locCols = currentRow.FT("sf:*");
            foreach (String locCol in locCols)
            {
                // The length of "sf:", which is 3, is passed to crd.J with the column name. Its
                // result is what SeenColumns dedupes and what the column template names.
                String locAttr = crd.J(locCol, "sf:".Length);

                if (!SeenColumns.Contains(locAttr))
                {
                    SchemaColumns.FV(String.Format(ColumnTemplate, locAttr));
                    SeenColumns.Add(locAttr);
                }
            }
        }
    }
}
