/*
 * Parses the workbook part of a package. For each sheet element it keeps the name, sheet id and
 * relationship id in document order. It notes whether workbookPr sets date1904 to 1, and it
 * switches text collection on inside definedName elements. u maps a sheet name to its relationship
 * id, and C reports the 1904 flag.
 */
using System;

namespace rxo180C
{
    ///
    /// The implementation of an Workbook XML Handler instance
    /// that handles the workbook XML Sax events at the transport
    /// level ready to pass onto the Exchange receiver.
    ///
    internal sealed class Cbk : CbV
    {
        private NCu<Cbk.SheetEntry> sheets = new NCu<Cbk.SheetEntry>();
        private string definedName;
        private string localSheetId;
        private bool usesDate1904 = false;
        public Cbk(CbD tweetiefile, object signals)
            : base(tweetiefile, signals)
        {
            bwf.sU("xl/workbook.xml");
        }

        public string u(string sheetName)
        {
            // Entries are searched in document order and the first name that WY.MM matches wins;
            // null means that no sheet has that name.
            for (int i = 0; i < sheets.w(); i++)
            {
                Cbk.SheetEntry v = sheets.Mp(i);
                if (WY.MM(v.Name, sheetName))
                {
                    return v.RelationshipId;
                }
            }

            return null;
        }

        public override void MI(string eventname, bool follower)
        {
            if (eventname.Equals("sheet"))
            {
                string name = WY.iH(n.Id("name"));
                string id = n.Id("sheetId");
                string relationshipId = n.Id("id");

                Cbk.SheetEntry sheet = new Cbk.SheetEntry();
                sheet.Name = name;
                sheet.SheetId = id;
                sheet.RelationshipId = relationshipId;

                sheets.Add(sheet);
            }
            else if (eventname.Equals("workbookPr"))
            {
                // Only the literal attribute value 1 sets the flag. Any other value, or no
                // attribute, leaves it false.
                if ("1".Equals(n.Id("date1904")))
                {
                    usesDate1904 = true;
                }
            }
            else if (eventname.Equals("definedName"))
            {
                definedName = n.Id("name");
                localSheetId = n.Id("localSheetId");
                //save the name of the currently active defined name, and flag that its start tag has been hit.
                L = true;
            }
        }

        public override void MB(string eventname, bool follower)
        {
            if (eventname.Equals("definedName"))
            {
                // Ending collection and emptying bwg keeps one defined name's text from running
                // into the next.
                L = false;
                bwg.E(0);
            }
        }

        public bool C()
        {
            return usesDate1904;
        }

        private sealed class SheetEntry
        {
            public string Name;
            public string SheetId;
            public string RelationshipId;
        }
    }
}
