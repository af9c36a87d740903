/*
 * Builds the XML batch content for uploading attachments from indexed inputs, and offers static
 * helpers that list a folder's files and map a file extension to a MIME type. V walks the indexes
 * while ObjectId is set and requires exactly one of FolderPath and FullPath. A folder is expanded
 * through g, and each file is sent through a Jck call. The first returned row fills an
 * AttachmentDatum through TrySet. construct_xml then writes one sObjects element per datum, and
 * the result goes back to g as XMLBatchContent.
 */
using System;
using EvdeFen.Sql;
using System.Windows.Forms;

namespace rfo170L
{
    internal class Jou : Joi, cm
    {
        /// <summary>
        /// Values are inserted as given, with no escaping applied here. The Contenttype element is
        /// written only when ContentType is non-empty.
        /// </summary>
        private string construct_xml(ccY<AttachmentDatum> datums)
        {
            crZ locXML = new crZ();
            foreach (AttachmentDatum locDatum in datums.A())
            {
                locXML.FV("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:Attachment' xmlns:ns='http://www.force.com/2009/06/asyncapi/dataload'>");
                locXML.FV("<ns:Name>" + locDatum.Name + "</ns:Name>");
                locXML.FV("<ns:Body>" + locDatum.Body + "</ns:Body>");
                locXML.FV("<ns:Parentid>" + locDatum.ParentId + "</ns:Parentid>");
                if (!po.eX(locDatum.ContentType))
                {
                    locXML.FV("<ns:Contenttype>" + locDatum.ContentType + "</ns:Contenttype>");
                }
                locXML.FV("</sObjects>");
            }

            return locXML.ToString();
        }

        public void V(cQo g)
        {
            f(g);

            int locIdx = 0;
            
            
            ccY<AttachmentDatum> locDatums = new ccY<AttachmentDatum>();

            // The loop stops at the first index with no ObjectId, so a gap in the indexes ends the
            // batch.
            while (!po.eX(g.Xz("ObjectId", locIdx)))
            {
                String locFolderPath = g.Xz("FolderPath", locIdx);
                if (!po.eX(locFolderPath) && !po.eX(g.Xz("FullPath", locIdx)))
                {
                    throw new mu("Please specify either a folderpath or fullpath and not both for object with index [" + locIdx + "].");
                }
                if (po.eX(locFolderPath) && po.eX(g.Xz("FullPath", locIdx)))
                {
                    throw new mu("Please specify either a folderpath or fullpath for object with index [" + locIdx + "].");
                }

                
                
                cSp locInput = g.WS();
                locInput.TH("ObjectId", g.Xz("ObjectId", locIdx));
                locInput.TH("Base64Data", g.Xz("Base64Data", locIdx));
                locInput.TH("isBatchUpload", "true");


                // Each pair holds a file name first and a full path second. A folder can yield any
                // number of pairs, including none.
                ccY<String[]> locFilenameFilepathPairs = new ccY<String[]>();
                if (!po.eX(locFolderPath))
                {
                    //get the files if the path is a folder
                    locFilenameFilepathPairs = Jou.g(locFolderPath);
                }
                else
                {
                    locFilenameFilepathPairs.Add(new String[] { g.Xz("FileName", locIdx), g.Xz("FullPath", locIdx) });
                }

                for (int locFilenameFilepathPairIdx = 0; locFilenameFilepathPairIdx < locFilenameFilepathPairs.g(); ++locFilenameFilepathPairIdx)
                {
                    // Each file gets a new datum, while locInput is shared across the index with
                    // only FileName and FullPath overwritten.
                    AttachmentDatum locDatum = new AttachmentDatum();
                    locInput.TH("FileName", locFilenameFilepathPairs.mE(locFilenameFilepathPairIdx)[0]);
                    locInput.TH("FullPath", locFilenameFilepathPairs.mE(locFilenameFilepathPairIdx)[1]);

                    cSp[] locRows = g.TT(new Jck(), locInput);

                    // The && chain stops at the first TrySet that fails. The error below therefore
                    // covers any of the four values being empty, ContentType included.
                    bool locOk = locDatum.TrySet("name", locRows[0].FO("Filename")) &&
                                 locDatum.TrySet("parentid", locRows[0].FO("ObjectId")) &&
                                 locDatum.TrySet("body", locRows[0].FO("Body")) &&
                                 locDatum.TrySet("contenttype", locRows[0].FO("ContentType"));

                    if (!locOk)
                    {
                        throw new mu(
                                        "There was an error reading your request, make sure there an no empty files in the request.");
                    }
                    locDatums.Add(locDatum);
                }

                locIdx++;
            }


            String locXml = construct_xml(locDatums);

            g.TR("XMLBatchContent", locXml);
            g.WD();
        }

        /// <summary>
            /// Get list of pairs where each item contains the name and the full path of a file inside the folder
            /// </summary>
            public static ccY<String[]> g(String n)
        {
            ccY<String[]> t = new ccY<String[]>();
            crm z = new crm(n);
            // A path for which b() is false throws mu before any entry is read.
            if (!z.b()) {
                throw new mu("Unable list the files inside the folder, please make sure FolderPath references a directory.");
            }
            
            foreach (String locDirEntry in z.x()) {
                // Each entry is rebuilt by joining z.k() and its name with a backslash. Only
                // entries for which l() holds are added, as { A(), k() } pairs.
                crm locDirItem = new crm(z.k() + "\\" + locDirEntry);
                if (locDirItem.l()) {
                    t.Add(new String[] { locDirItem.A(), locDirItem.k() });
                }
                //Note: intentionally not allowing for recursive directory structure to be captured.
            }
            
            return t;
        }


        public static String i(String n)
        {
            // crd.l receives the position after the last dot and the name's length, and its
            // lowercased result is matched against a fixed list. An empty or unlisted result gives
            // text/plain. For example, "pps" maps to the same PowerPoint type as "ppt".
            String t = crd.l(n, n.LastIndexOf('.') + 1, n.Length).ToLower();
            String z = "text/plain";
            if (!po.eX(t)) {
                if (t.ToLower().Equals("xls")) {
                    z = "application/vnd.ms-excel";
                }  else if (t.ToLower().Equals("xlsx")) {
                    z = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                }  else if (t.ToLower().Equals("txt")) {
                    z = "text/plain";
                }  else if (t.ToLower().Equals("doc")) {
                    z = "application/msword";
                }  else if (t.ToLower().Equals("docx")) {
                    z = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                }  else if (t.ToLower().Equals("htm") || t.ToLower().Equals("html")) {
                    z = "text/html";
                }  else if (t.ToLower().Equals("pdf")) {
                    z = "application/pdf";
                }  else if (t.ToLower().Equals("ppt") || t.ToLower().Equals("pps")) {
                    z = "application/vnd.ms-powerpoint";
                }  else if (t.ToLower().Equals("odt")) {
                    z = "application/vnd.oasis.opendocument.text";
                }  else if (t.ToLower().Equals("ods")) {
                    z = "application/vnd.oasis.opendocument.spreadsheet";
                }  else if (t.ToLower().Equals("rtf")) {
                    z = "application/rtf";
                }  else if (t.ToLower().Equals("csv")) {
                    z = "text/csv";
                }  else if (t.ToLower().Equals("tsv") || t.ToLower().Equals("tab")) {
                    z = "text/tab-separated-values";
                }  else if (t.ToLower().Equals("sxw")) {
                    z = "application/vnd.sun.xml.writer";
                }
            }
            else {
                z = "text/plain";
            }
            return z;
        }

        public string R()
        {
            String locText = "";
            return locText;
        }

        /// <summary>
        /// Fields start as empty strings, so construct_xml never concatenates a null. Each field
        /// changes only through a TrySet call with a non-empty value.
        /// </summary>
        private sealed class AttachmentDatum
        {
            public String Name;
            public String ParentId;
            public String Body;
            public String ContentType;

            private bool IsKey(String pKey, String pExpected) {
                // Key matching is done by po.ey. The keys that V passes are always lowercase
                // literals.
                bool locMatch = po.ey(pKey, pExpected);
                return locMatch;
            }

            public AttachmentDatum()
            {
                Name = "";
                ParentId = "";
                Body = "";
                ContentType = "";
            }

            /// <summary>
            /// Returns true only for one of the four known keys with a non-empty value. An unknown
            /// key or an empty value leaves every field as it was and returns false.
            /// </summary>
            public bool TrySet(String pKey, String pValue) {
                if (IsKey(pKey, "name")) {
                    if (!po.eX(pValue)) {
                        this.Name = pValue;
                        return true;
                    }
                } else if (IsKey(pKey, "parentid")) {
                    if (!po.eX(pValue)) {
                        this.ParentId = pValue;
                        return true;
                    }
                } else if (IsKey(pKey, "body"))
                {
                    if (!po.eX(pValue))
                    {
                        this.Body = pValue;
                        return true;
                    }
                }
                else if (IsKey(pKey, "contenttype"))
                {
                    if (!po.eX(pValue))
                    {
                        this.ContentType = pValue;
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
