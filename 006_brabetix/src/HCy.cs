/*
 * Builds an ExecuteWorkflow request. T returns rsb:info metadata declaring entityid and workflowid
 * inputs, and a forwards to the HOG base. The Vm override writes the request name into R, together
 * with a requestbody whose Parameters element wraps the XML that HCR.O produces from two
 * uniqueidentifier parameters.
 */
using System;

namespace brabetix
{
    internal class HCy : HOG, CJ, Gy
    {
        #region CJ Members

        public string T()
        {
            CDB sb = new CDB();
            sb.mI("<rsb:info                     desc='Executes an execute workflow request.'>");
            sb.mI("<input name='entityid'       desc='Name of the relationship to be used for the association.'   required='true' />");
            sb.mI("<input name='workflowid'               desc='Id of the target to add associations to.'                   required='true'/>");
            sb.mI("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.mI("<output name='id'             desc='Id of the returned entity.' />");
            sb.mI("<output name='*'              desc='Entities may be returned with many values.' />");
            sb.mI("</rsb:info>");

            string strResult = sb.ToString();

            return strResult;
        }

        /// <summary>
        /// The new modifier hides HOG's a, and the body only forwards to base.a(p).
        /// </summary>
        public new void a(CvN p)
        {
            base.a(p);
        }
        #endregion

        #region  HOG abstract members

        // build the request parameters
        protected override internal void Vm(CvN p)
        {
            R.Wl("requestname", "ExecuteWorkflow");

            // Create the requestbody
            string entityId = s(p.CC("entityid"));
            // Both ids pass through s before they are placed in the parameter rows.
            string workflowId = s(p.CC("workflowid"));

            CIx inputs2 = p.CS();

            // Row 0 carries EntityId and row 1 carries WorkflowId, each with paramname, paramtype
            // and paramvalue set at the same row index.
            inputs2.UH("paramname", "EntityId", 0);
            inputs2.UH("paramtype", "uniqueidentifier", 0);
            inputs2.UH("paramvalue", entityId, 0);
            inputs2.UH("paramname", "WorkflowId", 1);
            inputs2.UH("paramtype", "uniqueidentifier", 1);
            inputs2.UH("paramvalue", workflowId, 1);

            string requestXml = HCR.O(inputs2);

            // The XML from HCR.O is placed at {0} inside a b:Parameters element that declares the
            // prefix c for the System.Collections.Generic data-contract namespace.
            R.Wl("requestbody", String.Format("\n         <b:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">             {0}\n         </b:Parameters>", requestXml));
        }
        #endregion
    }
}
