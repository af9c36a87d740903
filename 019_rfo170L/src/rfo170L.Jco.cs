/*
 * Downloads Document records to files. V builds a query from the Id, Name (optionally narrowed by
 * Folderid) or Folderid inputs, or with no filter, and runs it through cdl.KH with a JJZ and this.
 * TO only adds rows to results, which V reads and then clears after every call. Each row with both
 * body and name is written to a file under localpath, or under crm(".").k() otherwise, and
 * filename and fullpath are reported for it. Later passes send the last row's rows@next as
 * querylocator instead of a query, and CheckTargetPath throws for any name that would resolve
 * outside the folder.
 */
namespace rfo170L
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;

	internal class Jco : cm, Sk
	{
                
        private crp results = new crp(); public Jco() { }
        public void V(cQo cdl)
        {
            string pathstring = "";
            cSp info = cdl.WS();
            po.ee(cdl.Wp(), info, false);
            Joe.M(cdl, info);
            info.TH("timeout", "0");
            string path;
            if (po.eX(cdl.WY("localpath")))
            {
                path = new crm(".").k();
            }
            else
            {
                path = cdl.WY("localpath");
            }
            // The loop body always runs at least once, and the while test on pathstring decides
            // whether another pass pages on.
            do
            {
                // The branches are tried in order Id, Name, Folderid and then the bare query, so
                // Id wins over the other inputs and Folderid only narrows a Name search when both
                // are given; the final else sends pathstring as a querylocator.
                if (po.eX(pathstring) && !po.eX(cdl.WY("Id")))
                {
                    info.TH("query", "SELECT Name,Body FROM Document WHERE Id = '" + po.ed(cdl.WY("Id")) + "'");
                    cdl.KH(new JJZ(), info, this);
                }
                else if (po.eX(pathstring) && !po.eX(cdl.WY("Name")))
                {
                    string str = "";
                    if (!po.eX(cdl.WY("Folderid")))
                    {
                        str = " AND Folderid = '" + po.ed(cdl.WY("Folderid")) + "'";
                    }
                    info.TH("query", "SELECT Name,Body FROM Document WHERE Name = '" + po.ed(cdl.WY("Name")) + "' " + str);
                    cdl.KH(new JJZ(), info, this);
                }
                else if (po.eX(pathstring) && !po.eX(cdl.WY("Folderid")))
                {
                    info.TH("query", "SELECT Name,Body FROM Document WHERE Folderid = '" + po.ed(cdl.WY("Folderid")) + "'");
                    cdl.KH(new JJZ(), info, this);
                }
                else if (po.eX(pathstring))
                {
                    info.TH("query", "SELECT Name,Body FROM Document");
                    cdl.KH(new JJZ(), info, this);
                }
                else
                {
                    info.TH("querylocator", pathstring);
                    cdl.KH(new JJZ(), info, this);
                }
                // pathstring ends up holding the rows@next value of the last row in results, and
                // that value feeds both the while test and the next pass.
                for (int i = 0; i < results.t(); i++)
                {
                    cQt buffer2 = (cQt)results.g(i);
                    pathstring = buffer2.g("rows@next");
                    // pathstring was read before this test, so a row skipped for lacking body or
                    // name still counts for paging.
                    if (!(po.eX(buffer2.g("body")) || po.eX(buffer2.g("name"))))
                    {
                        // The name comes from the returned row, so CheckTargetPath must run before
                        // po.e writes anything; a name such as ..\x resolves outside path and
                        // makes it throw mw.
                        string str3 = path + "\\" + buffer2.g("name");
                        CheckTargetPath(path, str3);
                        string str4 = buffer2.g("body");
                        po.e(cdl, po.ak(str4), str3);
                        // filename and fullpath are passed to cdl.TR and followed by cdl.WD(),
                        // once for each file written.
                        cdl.TR("filename", buffer2.g("name"));
                        cdl.TR("fullpath", str3);
                        cdl.WD();
                    }
                }
                // Clearing results here keeps the next page from reprocessing this page's rows.
                results.Clear();
            }
            while (!po.eX(pathstring));
        }

		public string R()
		{
            StringBuilder buffer = new StringBuilder();
            buffer.Append("<rsb:info                     desc='Perform a SalesforceOps operation.'>");
            buffer.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
            buffer.Append("<output name='id'             desc='Id of the returned entity.' />");
            buffer.Append("<output name='*'              desc='Entities may be returned with many values.' />");
            buffer.Append("</rsb:info>");
            string str = buffer.ToString();
            return str;

        }

        public void TO(cSp sdev)
        {
            cQt row = ((cSH)(object)sdev).q();
            results.Add(row);
        }

        /// <summary>
        /// root is the full folder path with trailing separators trimmed and exactly one added
        /// back, so for folder C:\data a file C:\database\f does not pass the prefix test; the
        /// comparison ignores case.
        /// </summary>
        private static void CheckTargetPath(string folder, string file)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(file);
            if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new mw("InvalidFileName", "The file " + file + " is outside the local path " + folder + ".");
            }
        }

    }
}
