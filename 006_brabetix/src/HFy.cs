/*
 * Reads an Execute reply carrying entity metadata and reports each EntityMetadata block whose
 * logical name is not on a fixed exclusion list. oX tracks the path Envelope, Body,
 * ExecuteResponse, ExecuteResult, Results, KeyValuePairOfstringanyType, value, EntityMetadata, and
 * then that block's direct SchemaName, LogicalName and PrimaryIdAttribute children. Un fills one
 * shared entity object from those children and, when EntityMetadata closes, checks the name and
 * passes the object to the handler. Unlike HFQ and HFs, nothing is reported when the Envelope
 * closes.
 */
using System;
using System.Data.SqlTypes;
using EvdeFen.DynamicsCRM;
using MelmeTro;
using CSOAP;
using CSoap;
using DynamicsCRMWebServices;
using CSJSON;
using System.Web;
namespace brabetix
{
	/// <remarks>
    /// <p>
    /// Parses entity metadata and reports each supported entity.
    /// </p>
	/// </remarks>
	internal sealed class HFy : HFD
	{
		/// <remarks>
		/// entities that are not supported.
		/// </remarks>
		private static CCa<string, bool> unsupportedEntities = new CCa<string, bool>();

		/// <summary>
		/// The static constructor runs before any HFy instance is made, so the table is filled
		/// before the first lookup. Each name is given in lowercase, matching the lowercased
		/// logical name that IsSupported checks.
		/// </summary>
		static HFy()
		{
			unsupportedEntities.M("businessdatalocalizedlabel", true);
			unsupportedEntities.M("childincidentcount", true);
			unsupportedEntities.M("dataperformance", true);
			unsupportedEntities.M("dependencyfeature", true);
			unsupportedEntities.M("localconfigstore", true);
			unsupportedEntities.M("lookupmapping", true);
			unsupportedEntities.M("mailboxtrackingfolder", true);
			unsupportedEntities.M("metadatadifference", true);
			unsupportedEntities.M("officedocument", true);
			unsupportedEntities.M("officegraphdocument", true);
			unsupportedEntities.M("organizationui", true);
			unsupportedEntities.M("principalattributeaccessmap", true);
			unsupportedEntities.M("principalentitymap", true);
			unsupportedEntities.M("principalobjectaccessreadsnapshot", true);
			unsupportedEntities.M("principalsyncattributemap", true);
			unsupportedEntities.M("queueitemcount", true);
			unsupportedEntities.M("queuemembercount", true);
			unsupportedEntities.M("recordcountsnapshot", true);
			unsupportedEntities.M("rollupjob", true);
			unsupportedEntities.M("rollupproperties", true);
			unsupportedEntities.M("sharedobjectsforread", true);
			unsupportedEntities.M("subscription", true);
			unsupportedEntities.M("subscriptionclients", true);
			unsupportedEntities.M("subscriptionmanuallytrackedobject", true);
			unsupportedEntities.M("subscriptionstatisticsoffline", true);
			unsupportedEntities.M("subscriptionstatisticsoutlook", true);
			unsupportedEntities.M("subscriptionsyncentryoffline", true);
			unsupportedEntities.M("subscriptionsyncentryoutlook", true);
			unsupportedEntities.M("subscriptionsyncinfo", true);
			unsupportedEntities.M("subscriptiontrackingdeletedobject", true);
			unsupportedEntities.M("syncattributemapping", true);
			unsupportedEntities.M("syncattributemappingprofile", true);
			unsupportedEntities.M("systemusermanagermap", true);
			unsupportedEntities.M("systemusersyncmappingprofiles", true);
			unsupportedEntities.M("teamsyncattributemappingprofiles", true);
			unsupportedEntities.M("teamtemplate", true);
			unsupportedEntities.M("timestampdatemapping", true);
			unsupportedEntities.M("usersearchfacet", true);
			unsupportedEntities.M("workflowwaitsubscription", true);
			unsupportedEntities.M("appmodulemetadata", true);
			unsupportedEntities.M("appmodulemetadatadependency", true);
			unsupportedEntities.M("appmodulemetadataoperationlog", true);
			unsupportedEntities.M("authorizationserver", true);
			unsupportedEntities.M("businessprocessflowinstance", true);
			unsupportedEntities.M("calendarrule", true);
			unsupportedEntities.M("complexcontrol", true);
			unsupportedEntities.M("globalsearchconfiguration", true);
			unsupportedEntities.M("imagedescriptor", true);
			unsupportedEntities.M("integrationstatus", true);
			unsupportedEntities.M("multientitysearch", true);
			unsupportedEntities.M("multientitysearchentities", true);
			unsupportedEntities.M("multiselectattributeoptionvalues", true);
			unsupportedEntities.M("partnerapplication", true);
			unsupportedEntities.M("postregarding", true);
			unsupportedEntities.M("postrole", true);
			unsupportedEntities.M("ribbonclientmetadata", true);
			unsupportedEntities.M("runtimedependency", true);
			unsupportedEntities.M("similarityrule", true);
			unsupportedEntities.M("sqlencryptionaudit", true);
			unsupportedEntities.M("systemapplicationmetadata", true);
			unsupportedEntities.M("traceassociation", true);
			unsupportedEntities.M("traceregarding", true);
			unsupportedEntities.M("untrackedemail", true);
			unsupportedEntities.M("userapplicationmetadata", true);
			unsupportedEntities.M("delveactionhub", true);
			unsupportedEntities.M("savedorginsightsconfiguration", true);
			unsupportedEntities.M("salesprocessinstance", true);
			unsupportedEntities.M("sharepointdata", true);
			unsupportedEntities.M("commitment", true);
			unsupportedEntities.M("documentindex", true);
		}

        /// <summary>
        /// One object is reused for every EntityMetadata block, so its fields are cleared after
        /// each report.
        /// </summary>
        private HJD entity = new HJD();

		public HFy(HHC c) : base(c)
		{

		}

		protected internal override void oC(int a, string s)
		{

		}

		/// <summary>
		/// States 17 to 19 are set only for direct children of EntityMetadata, so elements with the
		/// same name nested deeper do not overwrite these fields.
		/// </summary>
		protected internal override void Un(int a, string s, string s1)
		{
			switch (a)
			{
				case 17:
				{
					this.entity.C = s1;
					break;
				}
				case 18:
				{
					this.entity.L = s1;
					break;
				}
				case 19:
				{
					this.entity.w = s1;
					break;
				}
				// EntityMetadata closes after its children, so the three fields already hold that
				// block's text when the check runs.
				case 16:
				{
					if (IsSupported(this.entity.L))
					{
					    // The fields are cleared only after the handler call returns, so the
					    // handler sees the filled values.
					    this.FR(this.entity);
						this.entity.C="";
						this.entity.L="";
						this.entity.w="";
					}
					break;
				}
			}
		}

		/// <summary>
		/// Depth in the reply decides each state. For example, an attribute's LogicalName under
		/// EntityMetadata &gt; Attributes &gt; AttributeMetadata gets 255, because Attributes has
		/// no case under 16 and every child of 255 falls to the default.
		/// </summary>
		protected internal override int oX(int a, string s)
		{
			int _letters = 255;
			switch (a)
			{
				case 0:
				{
					if (s.Equals("Envelope"))
					{
						_letters = 1;
					}
					break;
				}
				case 1:
				{
					if (s.Equals("Body"))
					{
						// Body moves to state 3, not 2; the next case expects ExecuteResponse only
						// under 3.
						_letters = 3;
					}
					break;
				}
				case 3:
				{
					if (s.Equals("ExecuteResponse"))
					{
						_letters = 4;
					}
					break;
				}
				case 4:
				{
					if (s.Equals("ExecuteResult"))
					{
						_letters = 5;
					}
					break;
				}
				case 5:
				{
					if (s.Equals("Results"))
					{
						_letters = 6;
					}
					break;
				}
				case 6:
				{
					if (s.Equals("KeyValuePairOfstringanyType"))
					{
						_letters = 7;
					}
					break;
				}
				case 7:
				{
					// Key elements get state 8, which Un ignores; only the value branch can lead
					// to EntityMetadata.
					if (s.Equals("key"))
					{
						_letters = 8;
					}
					else if (s.Equals("value"))
					{
						_letters = 9;
					}
					break;
				}
				case 9:
				{
					if (s.Equals("EntityMetadata"))
					{
						_letters = 16;
					}
					break;
				}
				case 16:
				{
					if (s.Equals("SchemaName"))
					{
						_letters = 17;
					}
					else if (s.Equals("LogicalName"))
					{
						_letters = 18;
					}
					else if (s.Equals("PrimaryIdAttribute"))
					{
						_letters = 19;
					}
					break;
				}
				// Unknown parent states, including 8 and 255, send every child to 255 and keep the
				// whole subtree inert.
				default:
				{
					_letters = 255;
					break;
				}
			}
			int _few = _letters;
			return _few;
		}

		/// <summary>
		/// Returns whether the entity with the given logical name is supported.
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		private static bool IsSupported(string s)
		{
			// Lowercasing makes the check case-insensitive: "TeamTemplate" becomes "teamtemplate",
			// is found and is excluded, while "Account" becomes "account", is not found and is
			// reported.
			string _force = s.ToLower();
			bool _fold = !unsupportedEntities.ContainsKey(_force);
			return _fold;
		}
	}
}
