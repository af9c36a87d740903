/*
 * Downloads Attachment records of the ObjectId input to files under localpath, or under
 * crm(".").k() otherwise. V throws mu when po.eX accepts ObjectId. It then loops, building a query
 * by Id, by Name within that parent, or by parent alone, and running it with cdl.KH and a JJZ.
 * Each row with both body and name is written to a file, and filename and fullpath are reported
 * for it. TO adds rows to results, which V clears after each pass, and later passes send the last
 * row's rows@next as querylocator.
 */
namespace rfo170L
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Text;

	internal class JoZ : cm, Sk
	{
                
        private crp results = new crp();
        public void V(cQo cdl)
		{
            string str = "";
            cSp info = cdl.WS();
            po.ee(cdl.Wp(), info, false);
            Joe.M(cdl, info);
            string str2 = cdl.WY("ObjectId");
            if (po.eX(str2))
            {
                throw new mu("The ObjectId field must be specified to retrieve attachments.");
            }
            string str3 = "";
            if (po.eX(cdl.WY("localpath")))
            {
                str3 = new crm(".").k();
            }
            else
            {
                str3 = cdl.WY("localpath");
            }
            do
            {
                // The Id lookup does not filter on ObjectId, so the attachment need not belong to
                // that parent; the Name lookup and the default query are limited to ParentId.
                if (po.eX(str) && !po.eX(cdl.WY("Id")))
                {
                    info.TH("query", "SELECT Name,Body FROM Attachment WHERE Id = '" + po.ed(cdl.WY("Id")) + "'");
                    cdl.KH(new JJZ(), info, this);
                }
                else if (po.eX(str) && !po.eX(cdl.WY("Name")))
                {
                    info.TH("query", "SELECT Name,Body FROM Attachment WHERE Name = '" + po.ed(cdl.WY("Name")) + "' And ParentId='" + po.ed(cdl.WY("ObjectId")) + "'");
                    cdl.KH(new JJZ(), info, this);
                }
                else if (po.eX(str))
                {
                    info.TH("query", "SELECT Name,Body FROM Attachment WHERE ParentId = '" + po.ed(cdl.WY("ObjectId")) + "'");
                    cdl.KH(new JJZ(), info, this);
                }
                else
                {
                    info.TH("querylocator", str);
                    cdl.KH(new JJZ(), info, this);
                }
                // str takes the rows@next of each row in turn, so the last row's value decides,
                // through the while test, whether another pass runs with it as querylocator.
                for (int i = 0; i < results.t(); i++)
                {
                    cQt buffer2 = (cQt)results.g(i);
                    str = buffer2.g("rows@next");
                    // A row lacking body or name writes no file, but its rows@next has already
                    // been taken for paging.
                    if (!(po.eX(buffer2.g("body")) || po.eX(buffer2.g("name"))))
                    {
                        // The name comes from the returned row, so it is checked against str3
                        // before po.e writes anything; a name such as ..\x makes CheckTargetPath
                        // throw mw.
                        string str5 = str3 + "\\" + buffer2.g("name");
                        CheckTargetPath(str3, str5);
                        string path = buffer2.g("body");
                        po.e(cdl, po.ak(path), str5);
                        cdl.TR("filename", buffer2.g("name"));
                        cdl.TR("fullpath", str5);
                        cdl.WD();
                    }
                }
                // Cleared so that rows from this page are not written again on the next pass.
                results.Clear();
            }
            while (!po.eX(str));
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
        /// The folder's full path gets exactly one trailing separator before the prefix test, so
        /// for folder C:\data a target C:\database\f is rejected; case is ignored in the
        /// comparison.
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
