/*
 * Turns input values into a DisassociateRequest. Vm writes the request name into R and builds an
 * indexed parameter set for the target, the relationship and the related entities. It then wraps
 * the serialized set in a Parameters element and stores it as the request body. T returns an info
 * block describing the expected inputs and outputs.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using EvdeFen.Sql;
namespace brabetix
{
	internal class HOt : HOG, CJ, Gy
	{
		public void a(CvN j) => base.a(j);
		protected internal override void Vm(CvN j)
		{
			this.R.Wl("requestname", "DisassociateRequest");
			string targetId = s(j.CC("targetid"));
			string targetLogicalName = j.CC("targetlogicalname");
			CIx parameters = j.CS();
			// Slot 0 holds the target, slot 1 the relationship and slot 2 the related-entity
			// collection; a shared slot index keeps each name, type and value together.
			parameters.UH("paramname", "Target", 0);
			parameters.UH("paramtype", "Lookup", 0);
			parameters.UH("paramvalue", targetId, 0);
			parameters.UH("paramlogicalname", targetLogicalName, 0);
			string relationshipName = j.CC("relationshipname");
			parameters.UH("paramname", "Relationship", 1);
			parameters.UH("paramtype", "Relationship", 1);
			parameters.UH("paramvalue", relationshipName, 1);
			int relatedCount = j.CX("relatedentityid");
			parameters.UH("paramname", "RelatedEntities", 2);
			parameters.UH("paramtype", "EntityReferenceCollection", 2);
			// Related entries are written under their own keys, indexed from 0 up to the value
			// j.CX gives for relatedentityid. Their indexes can therefore coincide with parameter
			// slots without clashing.
			for (int index = 0; index < relatedCount; index++)
			{
				string relatedName = j.WT("relatedentityname", index);
				string relatedId = s(j.WT("relatedentityid", index));
				// A missing logical name stays null through ?. instead of throwing; a present one
				// is lowercased before it is stored.
				string relatedLogicalName = j.WT("relatedentitylogicalname", index)?.ToLower();
				parameters.UH("relatedid", relatedId, index);
				parameters.UH("relatedname", relatedName, index);
				parameters.UH("relatedLogicalname", relatedLogicalName, index);
			}
			string parametersXml = HCR.O(parameters);
			this.R.Wl("requestbody", RO.so("\n         <b:Parameters xmlns:c=\"http://schemas.datacontract.org/2004/07/System.Collections.Generic\">             {0}\n         </b:Parameters>", new string[] { parametersXml }));
		}

		public string T()
		{
			CDB info = new CDB();
			info.mI("<rsb:info                            desc='Executes a disassociate request.'>");
			info.mI("<input name='relationshipname'       desc='Name of the relationship to be used for the disassociation.'        required='true' />");
			info.mI("<input name='targetid'               desc='Id of the target to remove associations from.'                      required='true'/>");
			info.mI("<input name='targetlogicalname'      desc='The logical name of the target to remove associations from.'        required='true' />");
			// The # in these input names pairs with the per-index reads of the same names in Vm.
			info.mI("<input name='relatedentityid#'              desc='Id of an entity to disassociate from the target.'            required='true' />");
			info.mI("<input name='relatedentitylogicalname#'     desc='Logical name of the entity to disassociate from the target.' required='true' />");
			info.mI("<input name='*'                      desc='Inputs may vary for various operations.' />");
			info.mI("<output name='id'                    desc='Id of the returned entity.' />");
			info.mI("<output name='*'                     desc='Entities may be returned with many values.' />");
			info.mI("</rsb:info>");
			return info.ToString();
		}
	}
}
