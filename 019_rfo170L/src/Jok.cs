/*
 * Builds the XML content for a batch upload of documents from indexed inputs, with one sObjects
 * element per file. For each index that has a FolderId, exactly one of FolderPath and FullPath
 * must be set, and a folder is expanded into name and path pairs through Jou.g. Each file is sent
 * through a Jca call, and every column of its first returned row becomes an IG holding column
 * name, value and file number. BuildBatchXml groups consecutive IGs by file number, and the result
 * is written back to g as XMLBatchContent.
 */
using System;
using EvdeFen.Sql;
using System.Windows.Forms;

namespace rfo170L
{
    internal class Jok : Joi, cm
    {
        public void V(cQo g)
        {
            f(g);

            int locIdx = 0;
            // locFileIdx counts files across all indexes, so IGs from different folders never
            // share a file number.
            int locFileIdx = 0;

            ccY<String[]> locFilenameFilepathPairs = new ccY<String[]>();
            ccY<IG> locDatums = new ccY<IG>();

            // The loop ends at the first index with no FolderId, so any index after a gap is never
            // read.
            while (!po.eX(g.Xz("FolderId", locIdx)))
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
                

                // One input serves every file of this index. Only Name and FullPath change between
                // the calls.
                cSp locInput = g.WS();
                locInput.TH("FolderId", g.Xz("FolderId", locIdx));
                locInput.TH("Base64Data", g.Xz("Base64Data", locIdx));
                locInput.TH("isBatchUpload", "true");


                locFilenameFilepathPairs = new ccY<String[]>();
                if (!po.eX(locFolderPath))
                {
                    locFilenameFilepathPairs = Jou.g(locFolderPath);
                }
                else
                {
                    locFilenameFilepathPairs.Add(new String[] { g.Xz("Name", locIdx), g.Xz("FullPath", locIdx) });
                }

                for(int locFilenameFilepathPairIdx = 0; locFilenameFilepathPairIdx < locFilenameFilepathPairs.g(); ++locFilenameFilepathPairIdx)
                {
                
                    locInput.TH("Name", locFilenameFilepathPairs.mE(locFilenameFilepathPairIdx)[0]);
                    locInput.TH("FullPath", locFilenameFilepathPairs.mE(locFilenameFilepathPairIdx)[1]);

                    cSp[] locRows = g.TT(new Jca(), locInput);

                    // Only the first returned row is read, and each of its columns becomes one
                    // field of that file's element.
                    String[] locHeaderColumnNames = locRows[0].WV();

                    for (int locRowIdx = 0; locRowIdx < locHeaderColumnNames.Length; ++locRowIdx)
                    {
                        String locColName = locHeaderColumnNames[locRowIdx];
                        // Any empty column value aborts the whole batch, discarding the IGs
                        // already gathered for earlier files.
                        if (!po.eX(locRows[0].FO(locColName))) {
                            locDatums.Add(new IG(locColName, locRows[0].FO(locColName), locFileIdx));
                        } else {
                            throw new mu(
                                "There was an error reading your request, make sure there an no empty files in the request.");
                        }
                    }
                    locFileIdx++;
                }
                locIdx++;
            }

            String locXml = BuildBatchXml(locDatums, "Document");

            g.TR("XMLBatchContent", locXml);
            g.WD();
        }


        private void AppendElement(String pName, String pValue, crZ pXml)
        {
            // An element with an empty name or value is left out rather than written empty.
            if (!po.eX(pName) && !po.eX(pValue))
            {
                pXml.FV("<ns:").FV(pName).FV(">").FV(pValue).FV("</ns:").FV(pName).FV(">");
            }
        }

        private String BuildBatchXml(ccY<IG> pDatums, String pType)
        {
            crZ locXml = new crZ();
            int locCurrentFile = -1;
            for (int locIdx = 0; locIdx < pDatums.g(); locIdx++)
            {
                // A new element opens whenever the file number changes, closing the previous one
                // once output exists. For example, file numbers 0, 0, 1 give two elements holding
                // two fields and one field.
                if (pDatums.mE(locIdx).M != locCurrentFile)
                {
                    locCurrentFile = pDatums.mE(locIdx).M;
                    if (locXml.J() > 0)
                    {
                        locXml.FV("</sObjects>");
                    }
                    locXml.FV(
                        "<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + pType +
                        "' xmlns:ns='http://www.force.com/2009/06/asyncapi/dataload'>");
                }
                AppendElement(pDatums.mE(locIdx).R, pDatums.mE(locIdx).K, locXml);
            }
            locXml.FV("</sObjects>");
            String ret = locXml.ToString();

            return ret;
        }

        public string R()
        {
            String locText = "";

            return locText;
        }

        /// <summary>
        /// One field of one file: R is the column name, K its value and M the file number that
        /// BuildBatchXml groups on.
        /// </summary>
        public sealed class IG
        {
            public String R;
            public String K;
            public int M;

            public IG(String g, String n, int t)
            {
                R = g;
                K = n;
                M = t;
            }
        }
    }
}
