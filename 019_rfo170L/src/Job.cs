/*
 * Turns an ALTER TABLE statement into a metadata SOAP body for the table and picks create, update
 * or delete as the method from the alter type. ADD_COLUMN gets its body from x. ALTER_COLUMN wraps
 * each definition written by N in an update element. DROP_COLUMN lists each column's full name for
 * deletion. The body and method are put on G and sent through a JJu call. A second update call
 * built by y follows whenever x recorded columns in updatedNewColumns.
 */
using EvdeFen.Sql;
using System;

namespace rfo170L
{
    internal class Job : Joi, cm, Sk
    {
        public void V(cQo g)
        {
            f(g);

            //Alter table. 
            SqlStatement locStmt = bry.GetStatement();
            String locTableName = locStmt.GetTableName().ToLower();

            //Get Column definitions.
            SqlCollection<SqlColumnDefinition> locDefs = O.ll();
            SqlAlterOptions locAlterType = O.lJ();

            //Setup soap body.
            crZ locSoap = new crZ();

            //flags for customfields updates
            ccY<String> updatedNewColumns = new ccY<String>();

            if (locAlterType == SqlAlterOptions.ADD_COLUMN)
            {
                //create column element.
                locSoap.FV(x(locDefs, locTableName, updatedNewColumns));
                G.TH("method", "create");
            }
            else if (locAlterType == SqlAlterOptions.ALTER_COLUMN)
            {
                locSoap.FV("<update xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
                locSoap.FV("<UpdateMetadata>");

                foreach (SqlColumnDefinition locDef in locDefs)
                {
                    locSoap.FV("<metadata xsi:type=\"CustomField\">");

                    String locFullName = locTableName + "." + locDef.ColumnName;
                    N(locFullName, locDef, locSoap);

                    locSoap.FV("</metadata>");
                }

                locSoap.FV("</UpdateMetadata>");
                locSoap.FV("</update>");

                G.TH("method", "update");
            }
            else if (locAlterType == SqlAlterOptions.DROP_COLUMN)
            {
                locSoap.FV("<deleteMetadata xmlns=\"http://soap.sforce.com/2006/04/metadata\">");
                locSoap.FV("<type>CustomField</type>");

                foreach (SqlColumnDefinition locDef in locDefs)
                {
                    // Both parts are lowercased here, so table Account and column Rating__c give
                    // account.rating__c. The ALTER_COLUMN branch keeps the column name's case.
                    String locColRef = locTableName + "." + locDef.ColumnName.ToLower();
                    locSoap.FV("<fullName>" + locColRef + "</fullName>");
                }

                locSoap.FV("</deleteMetadata>");
                G.TH("method", "delete");
            }


            // For an alter type other than these three, the body stays empty and this call sets no
            // method.
            G.TH("soapbody", locSoap.ToString());

            g.KH(new JJu(), G, this);

            //resolve an issue when adding internal custom fields. Require Autonumber in order to ADD, and then
            //we can do an update. 
            if (updatedNewColumns.g() > 0)
            {
                // G is reused, so method and soapbody are overwritten while every other value on G
                // carries over into the second call.
                G.TH("method", "update");
                G.TH("soapbody", y(updatedNewColumns));
                g.KH(new JJu(), G, this);
            }


        }

        public void TO(cSp currentRow)
        {

        }

        public string R()
        {
            String returnSchema = "";
            return returnSchema;
        }
    }
}
