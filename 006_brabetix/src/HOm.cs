/*
 * Resolves a name to a value from a cache of HOa entries, falling back to the metadata source
 * passed in at construction when the cache has no match. The cache is created on the first lookup
 * and seeded with a fixed list of entities. Tables fetched from the source on a miss are appended
 * to the same list, so later lookups for them are served from memory. Every read and write of the
 * list happens under syncRoot. The metadata query itself runs outside the lock, so a slow fetch
 * does not stop other threads from scanning.
 */
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using EvdeFen.Sql;
namespace brabetix
{
	internal class HOm
	{
		/// <summary>
		/// Searched in insertion order, so the first matching entry wins. It stays null until
		/// EnsureEntities first runs, is then seeded with the fixed list, and afterwards only grows
		/// through AddTables; nothing in this class removes entries.
		/// </summary>
		private CCU<HOa> entities;
		/// <summary>
		/// Used only when a name is absent from the cache; it is set once, in the constructor.
		/// </summary>
		private vR metadataSource;
		/// <summary>
		/// Guards every access to entities. Each method takes it on its own rather than nested
		/// inside another, so a lookup never holds it while metadataSource is queried.
		/// </summary>
		private object syncRoot = new object();
		/// <summary>
		/// Only stores the source and does not build the cache; seeding waits for the first call to
		/// b, so constructing does no work.
		/// </summary>
		public HOm(vR c) => metadataSource = c;
		/// <summary>
		/// Scans the cached entries for one matching c and returns that entry's A. On a miss it
		/// asks the metadata source, caches every table it returns, and takes the answer from that
		/// returned set rather than from the cache.
		/// </summary>
		public string b(string c)
		{
			// Must come before the scan, because both the loop below and AddTables assume entities
			// is non-null.
			this.EnsureEntities();
			// The using block sits inside the lock, so the enumerator is disposed before syncRoot
			// is released, including on the early return.
			lock (syncRoot)
			using (CDL<HOa> enumerator = entities.r())
			{
				// The loop ends at the first match or after the last entry. The cache cannot be
				// empty here, because EnsureEntities seeded it just before.
				while (enumerator.MoveNext())
				{
					HOa entity = enumerator.get_Current();
					// This is a linear scan, so an earlier entry shadows any later one that also
					// passes CDy.b against c, including tables appended later by AddTables.
					if (CDy.b(c, entity.l))
					{
						// A hit returns without touching metadataSource, so a cached name never
						// causes a query.
						return entity.A;
					}
				}
			}

			// Reached only on a cache miss and run outside the lock, so other lookups proceed
			// during the query; the first two arguments are null and c is the third.
			QU tables = metadataSource.E(null, null, c);
			// Every returned table is appended, not just the one asked for, so later lookups for
			// any of them hit the cache. Entries are appended without checking whether they are
			// already present.
			this.AddTables(tables);
			// The result comes from the freshly returned set, queried with c and the logicalname
			// column, not from the cache, so it does not depend on how the new HOa entries match.
			return tables.Uq(c, "logicalname");
		}

		/// <summary>
		/// Appends one HOa per returned table, in the order QU gives them. The table's schemaname,
		/// logicalname and primaryattribute extra-info values become the three constructor
		/// arguments. EnsureEntities must have run first, because entities is not created here and
		/// Add on null would throw.
		/// </summary>
		private void AddTables(QU tables)
		{
			// This explicit Monitor.Enter with lockTaken does the same job as a lock statement;
			// the finally releases the lock only if the enter succeeded.
			object lockObject = this.syncRoot;
			bool lockTaken = false;
			try
			{
				// Taken even though the fetch in b ran unlocked, because other threads may be
				// scanning or appending at the same moment.
				Monitor.Enter(lockObject, ref lockTaken);
				// The bound is read once before the loop; an empty result adds nothing and leaves
				// the cache unchanged.
				int count = tables.K();
				for (int i = 0; i < count; i++)
				{
					TableInfo table = tables.O(i);
					// Each GetExtraInfo value is passed through unchanged. A table that lacks one
					// of these keys still gets an entry built from whatever that call yields.
					entities.Add(new HOa(table.GetExtraInfo("schemaname"), table.GetExtraInfo("logicalname"), table.GetExtraInfo("primaryattribute")));
				}
			}
			finally
			{
				// Exiting a monitor that was never entered would throw
				// SynchronizationLockException, so the release depends on lockTaken.
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Seeds the list at most once, because the null check runs under syncRoot. Concurrent
		/// first callers therefore cannot both seed it, and later calls only take and release the
		/// lock.
		/// </summary>
		private void EnsureEntities()
		{
			bool lockTaken = false;
			object lockObject = this.syncRoot;
			try
			{
				Monitor.Enter(lockObject, ref lockTaken);
				// Only the first caller sees null. The list is filled before the lock is released,
				// and every reader also takes the lock, so no other thread sees it half seeded.
				if (entities == null)
				{
					entities = new CCU<HOa>();
					// Every seed entry passes three literals in the order AddTables uses: schema
					// name, logical name, then the value AddTables takes from primaryattribute.
					entities.Add(new HOa("ExchangeSyncIdMapping", "exchangesyncidmapping", "exchangesyncidmappingid"));
					// Goal, Metric, RollupField and GoalRollupQuery follow the common pattern of
					// logical name plus id. Most entries do, but several below do not, so none of
					// these literals can be derived from the names.
					entities.Add(new HOa("Goal", "goal", "goalid"));
					entities.Add(new HOa("Metric", "metric", "metricid"));
					entities.Add(new HOa("RollupField", "rollupfield", "rollupfieldid"));
					entities.Add(new HOa("GoalRollupQuery", "goalrollupquery", "goalrollupqueryid"));
					entities.Add(new HOa("Mailbox", "mailbox", "mailboxid"));
					entities.Add(new HOa("PrincipalObjectAttributeAccess", "principalobjectattributeaccess", "principalobjectattributeaccessid"));
					entities.Add(new HOa("SystemApplicationMetadata", "systemapplicationmetadata", "systemapplicationmetadataid"));
					entities.Add(new HOa("UserApplicationMetadata", "userapplicationmetadata", "userapplicationmetadataid"));
					// ApplicationFile takes fileid as its third value, not applicationfileid.
					entities.Add(new HOa("ApplicationFile", "applicationfile", "fileid"));
					entities.Add(new HOa("Dependency", "dependency", "dependencyid"));
					entities.Add(new HOa("DependencyNode", "dependencynode", "dependencynodeid"));
					entities.Add(new HOa("InvalidDependency", "invaliddependency", "invaliddependencyid"));
					entities.Add(new HOa("Service", "service", "serviceid"));
					// QuoteClose takes activityid as its third value. Appointment, Email, Task,
					// PhoneCall, Fax, OrderClose, OpportunityClose and other entries below share
					// that value, so it does not identify a single entry.
					entities.Add(new HOa("QuoteClose", "quoteclose", "activityid"));
					entities.Add(new HOa("RoleTemplate", "roletemplate", "roletemplateid"));
					entities.Add(new HOa("OpportunityProduct", "opportunityproduct", "opportunityproductid"));
					entities.Add(new HOa("PartnerApplication", "partnerapplication", "partnerapplicationid"));
					// This plural name pairs with a singular column, systemuserlicenseid.
					// SystemUserRoles, TeamProfiles, AccountLeads and similar entries below do the
					// same.
					entities.Add(new HOa("SystemUserLicenses", "systemuserlicenses", "systemuserlicenseid"));
					// MonthlyFiscalCalendar takes userfiscalcalendarid. The Quarterly, SemiAnnual,
					// FixedMonthly and Annual fiscal calendar entries, and UserFiscalCalendar
					// itself, carry the same third value.
					entities.Add(new HOa("MonthlyFiscalCalendar", "monthlyfiscalcalendar", "userfiscalcalendarid"));
					entities.Add(new HOa("BusinessUnitNewsArticle", "businessunitnewsarticle", "businessunitnewsarticleid"));
					entities.Add(new HOa("ContractTemplate", "contracttemplate", "contracttemplateid"));
					entities.Add(new HOa("ComplexControl", "complexcontrol", "complexcontrolid"));
					entities.Add(new HOa("QuoteDetail", "quotedetail", "quotedetailid"));
					entities.Add(new HOa("IsvConfig", "isvconfig", "isvconfigid"));
					entities.Add(new HOa("SdkMessageProcessingStepSecureConfig", "sdkmessageprocessingstepsecureconfig", "sdkmessageprocessingstepsecureconfigid"));
					entities.Add(new HOa("Organization", "organization", "organizationid"));
					entities.Add(new HOa("WorkflowLog", "workflowlog", "workflowlogid"));
					entities.Add(new HOa("CustomerRelationship", "customerrelationship", "customerrelationshipid"));
					entities.Add(new HOa("ImportMap", "importmap", "importmapid"));
					entities.Add(new HOa("QueueItem", "queueitem", "queueitemid"));
					entities.Add(new HOa("Appointment", "appointment", "activityid"));
					entities.Add(new HOa("SystemUserRoles", "systemuserroles", "systemuserroleid"));
					entities.Add(new HOa("UserQuery", "userquery", "userqueryid"));
					entities.Add(new HOa("Publisher", "publisher", "publisherid"));
					entities.Add(new HOa("UserEntityUISettings", "userentityuisettings", "userentityuisettingsid"));
					entities.Add(new HOa("Competitor", "competitor", "competitorid"));
					entities.Add(new HOa("PostFollow", "postfollow", "postfollowid"));
					entities.Add(new HOa("PostRegarding", "postregarding", "postregardingid"));
					entities.Add(new HOa("PostRole", "postrole", "postroleid"));
					entities.Add(new HOa("PostLike", "postlike", "postlikeid"));
					entities.Add(new HOa("PostComment", "postcomment", "postcommentid"));
					entities.Add(new HOa("SalesLiterature", "salesliterature", "salesliteratureid"));
					// SqlEncryptionAudit is given createdon as its third value rather than an
					// id-style column.
					entities.Add(new HOa("SqlEncryptionAudit", "sqlencryptionaudit", "createdon"));
					entities.Add(new HOa("UoM", "uom", "uomid"));
					entities.Add(new HOa("Owner", "owner", "ownerid"));
					entities.Add(new HOa("ProcessTrigger", "processtrigger", "processtriggerid"));
					entities.Add(new HOa("StringMap", "stringmap", "stringmapid"));
					entities.Add(new HOa("RoleTemplatePrivileges", "roletemplateprivileges", "roletemplateprivilegeid"));
					entities.Add(new HOa("MailMergeTemplate", "mailmergetemplate", "mailmergetemplateid"));
					entities.Add(new HOa("Contact", "contact", "contactid"));
					entities.Add(new HOa("LeadCompetitors", "leadcompetitors", "leadcompetitorid"));
					entities.Add(new HOa("AuthorizationServer", "authorizationserver", "authorizationserverid"));
					entities.Add(new HOa("Equipment", "equipment", "equipmentid"));
					entities.Add(new HOa("Annotation", "annotation", "annotationid"));
					entities.Add(new HOa("RibbonCustomization", "ribboncustomization", "ribboncustomizationid"));
					// In the msdyn_ entries the schema name keeps its prefix. Here one string
					// serves as both names, while msdyn_PostConfig below differs from its logical
					// name only in case.
					entities.Add(new HOa("msdyn_wallsavedqueryusersettings", "msdyn_wallsavedqueryusersettings", "msdyn_wallsavedqueryusersettingsid"));
					entities.Add(new HOa("msdyn_PostConfig", "msdyn_postconfig", "msdyn_postconfigid"));
					entities.Add(new HOa("TeamProfiles", "teamprofiles", "teamprofileid"));
					entities.Add(new HOa("ResourceGroupExpansion", "resourcegroupexpansion", "resourcegroupexpansionid"));
					entities.Add(new HOa("AccountLeads", "accountleads", "accountleadid"));
					entities.Add(new HOa("ServiceEndpoint", "serviceendpoint", "serviceendpointid"));
					entities.Add(new HOa("ContractDetail", "contractdetail", "contractdetailid"));
					entities.Add(new HOa("List", "list", "listid"));
					entities.Add(new HOa("SavedQueryVisualization", "savedqueryvisualization", "savedqueryvisualizationid"));
					entities.Add(new HOa("ProductSubstitute", "productsubstitute", "productsubstituteid"));
					// RecurrenceRule uses ruleid, and SystemForm two lines down uses formid;
					// neither is the name plus id.
					entities.Add(new HOa("RecurrenceRule", "recurrencerule", "ruleid"));
					entities.Add(new HOa("CampaignActivity", "campaignactivity", "activityid"));
					entities.Add(new HOa("SystemForm", "systemform", "formid"));
					entities.Add(new HOa("ConnectionRoleAssociation", "connectionroleassociation", "connectionroleassociationid"));
					entities.Add(new HOa("Report", "report", "reportid"));
					entities.Add(new HOa("SalesOrderDetail", "salesorderdetail", "salesorderdetailid"));
					entities.Add(new HOa("TeamMembership", "teammembership", "teammembershipid"));
					entities.Add(new HOa("Discount", "discount", "discountid"));
					entities.Add(new HOa("SolutionComponent", "solutioncomponent", "solutioncomponentid"));
					entities.Add(new HOa("ImageDescriptor", "imagedescriptor", "imagedescriptorid"));
					entities.Add(new HOa("PluginTypeStatistic", "plugintypestatistic", "plugintypestatisticid"));
					entities.Add(new HOa("Invoice", "invoice", "invoiceid"));
					entities.Add(new HOa("StatusMap", "statusmap", "statusmapid"));
					entities.Add(new HOa("DocumentIndex", "documentindex", "documentindexid"));
					entities.Add(new HOa("Connection", "connection", "connectionid"));
					entities.Add(new HOa("Attachment", "attachment", "attachmentid"));
					entities.Add(new HOa("InvoiceDetail", "invoicedetail", "invoicedetailid"));
					entities.Add(new HOa("AttributeMap", "attributemap", "attributemapid"));
					entities.Add(new HOa("CampaignItem", "campaignitem", "campaignitemid"));
					entities.Add(new HOa("SdkMessagePair", "sdkmessagepair", "sdkmessagepairid"));
					entities.Add(new HOa("ReplicationBacklog", "replicationbacklog", "replicationbacklogid"));
					entities.Add(new HOa("Subject", "subject", "subjectid"));
					entities.Add(new HOa("EmailSearch", "emailsearch", "emailsearchid"));
					// UserFiscalCalendar shares userfiscalcalendarid with the fiscal calendar
					// entries listed elsewhere, so several distinct names carry one column name.
					entities.Add(new HOa("UserFiscalCalendar", "userfiscalcalendar", "userfiscalcalendarid"));
					entities.Add(new HOa("ReportEntity", "reportentity", "reportentityid"));
					entities.Add(new HOa("TimeZoneDefinition", "timezonedefinition", "timezonedefinitionid"));
					entities.Add(new HOa("MultiEntitySearchEntities", "multientitysearchentities", "multientitysearchentityid"));
					entities.Add(new HOa("UoMSchedule", "uomschedule", "uomscheduleid"));
					entities.Add(new HOa("ReportLink", "reportlink", "reportlinkid"));
					entities.Add(new HOa("CampaignResponse", "campaignresponse", "activityid"));
					entities.Add(new HOa("EmailServerProfile", "emailserverprofile", "emailserverprofileid"));
					entities.Add(new HOa("MultiEntitySearch", "multientitysearch", "multientitysearchid"));
					entities.Add(new HOa("ColumnMapping", "columnmapping", "columnmappingid"));
					entities.Add(new HOa("OwnerMapping", "ownermapping", "ownermappingid"));
					entities.Add(new HOa("WizardPage", "wizardpage", "wizardpageid"));
					entities.Add(new HOa("ProductPriceLevel", "productpricelevel", "productpricelevelid"));
					entities.Add(new HOa("EntityMap", "entitymap", "entitymapid"));
					entities.Add(new HOa("SalesLiteratureItem", "salesliteratureitem", "salesliteratureitemid"));
					entities.Add(new HOa("UnresolvedAddress", "unresolvedaddress", "unresolvedaddressid"));
					entities.Add(new HOa("WizardAccessPrivilege", "wizardaccessprivilege", "wizardaccessprivilegeid"));
					entities.Add(new HOa("BulkOperation", "bulkoperation", "activityid"));
					entities.Add(new HOa("PublisherAddress", "publisheraddress", "publisheraddressid"));
					entities.Add(new HOa("WebResource", "webresource", "webresourceid"));
					entities.Add(new HOa("BusinessUnit", "businessunit", "businessunitid"));
					entities.Add(new HOa("ConstraintBasedGroup", "constraintbasedgroup", "constraintbasedgroupid"));
					entities.Add(new HOa("TransformationMapping", "transformationmapping", "transformationmappingid"));
					entities.Add(new HOa("TraceLog", "tracelog", "tracelogid"));
					entities.Add(new HOa("Role", "role", "roleid"));
					entities.Add(new HOa("ConnectionRoleObjectTypeCode", "connectionroleobjecttypecode", "connectionroleobjecttypecodeid"));
					entities.Add(new HOa("BulkDeleteOperation", "bulkdeleteoperation", "bulkdeleteoperationid"));
					entities.Add(new HOa("TransactionCurrency", "transactioncurrency", "transactioncurrencyid"));
					entities.Add(new HOa("Solution", "solution", "solutionid"));
					entities.Add(new HOa("TransformationParameterMapping", "transformationparametermapping", "transformationparametermappingid"));
					entities.Add(new HOa("Email", "email", "activityid"));
					entities.Add(new HOa("SiteMap", "sitemap", "sitemapid"));
					entities.Add(new HOa("Opportunity", "opportunity", "opportunityid"));
					entities.Add(new HOa("Campaign", "campaign", "campaignid"));
					entities.Add(new HOa("Account", "account", "accountid"));
					entities.Add(new HOa("KbArticle", "kbarticle", "kbarticleid"));
					entities.Add(new HOa("ImportFile", "importfile", "importfileid"));
					entities.Add(new HOa("ServiceAppointment", "serviceappointment", "activityid"));
					entities.Add(new HOa("FieldPermission", "fieldpermission", "fieldpermissionid"));
					entities.Add(new HOa("BulkDeleteFailure", "bulkdeletefailure", "bulkdeletefailureid"));
					entities.Add(new HOa("SystemUser", "systemuser", "systemuserid"));
					entities.Add(new HOa("Task", "task", "activityid"));
					entities.Add(new HOa("ConnectionRole", "connectionrole", "connectionroleid"));
					entities.Add(new HOa("ProductAssociation", "productassociation", "productassociationid"));
					entities.Add(new HOa("ProcessSession", "processsession", "processsessionid"));
					entities.Add(new HOa("CompetitorSalesLiterature", "competitorsalesliterature", "competitorsalesliteratureid"));
					entities.Add(new HOa("TimeZoneLocalizedName", "timezonelocalizedname", "timezonelocalizednameid"));
					entities.Add(new HOa("SystemUserPrincipals", "systemuserprincipals", "systemuserprincipalid"));
					entities.Add(new HOa("Quote", "quote", "quoteid"));
					entities.Add(new HOa("PickListMapping", "picklistmapping", "picklistmappingid"));
					entities.Add(new HOa("ActivityMimeAttachment", "activitymimeattachment", "activitymimeattachmentid"));
					entities.Add(new HOa("Letter", "letter", "activityid"));
					entities.Add(new HOa("WebWizard", "webwizard", "webwizardid"));
					entities.Add(new HOa("PrincipalObjectAccess", "principalobjectaccess", "principalobjectaccessid"));
					entities.Add(new HOa("ReportCategory", "reportcategory", "reportcategoryid"));
					entities.Add(new HOa("PhoneCall", "phonecall", "activityid"));
					entities.Add(new HOa("BulkOperationLog", "bulkoperationlog", "bulkoperationlogid"));
					entities.Add(new HOa("WorkflowDependency", "workflowdependency", "workflowdependencyid"));
					entities.Add(new HOa("ContactQuotes", "contactquotes", "contactquoteid"));
					entities.Add(new HOa("PriceLevel", "pricelevel", "pricelevelid"));
					entities.Add(new HOa("Notification", "notification", "notificationid"));
					entities.Add(new HOa("SdkMessageRequest", "sdkmessagerequest", "sdkmessagerequestid"));
					entities.Add(new HOa("ClientUpdate", "clientupdate", "clientupdateid"));
					entities.Add(new HOa("ActivityPointer", "activitypointer", "activityid"));
					entities.Add(new HOa("CustomerOpportunityRole", "customeropportunityrole", "customeropportunityroleid"));
					entities.Add(new HOa("ListMember", "listmember", "listmemberid"));
					entities.Add(new HOa("CampaignActivityItem", "campaignactivityitem", "campaignactivityitemid"));
					entities.Add(new HOa("OrderClose", "orderclose", "activityid"));
					entities.Add(new HOa("CustomerAddress", "customeraddress", "customeraddressid"));
					entities.Add(new HOa("Lead", "lead", "leadid"));
					entities.Add(new HOa("Workflow", "workflow", "workflowid"));
					entities.Add(new HOa("msdyn_PostAlbum", "msdyn_postalbum", "msdyn_postalbumid"));
					entities.Add(new HOa("Resource", "resource", "resourceid"));
					entities.Add(new HOa("SdkMessageRequestField", "sdkmessagerequestfield", "sdkmessagerequestfieldid"));
					entities.Add(new HOa("RelationshipRoleMap", "relationshiprolemap", "relationshiprolemapid"));
					entities.Add(new HOa("ReportVisibility", "reportvisibility", "reportvisibilityid"));
					entities.Add(new HOa("ContactInvoices", "contactinvoices", "contactinvoiceid"));
					entities.Add(new HOa("TraceRegarding", "traceregarding", "traceregardingid"));
					entities.Add(new HOa("RecurringAppointmentMaster", "recurringappointmentmaster", "activityid"));
					entities.Add(new HOa("ImportLog", "importlog", "importlogid"));
					entities.Add(new HOa("Template", "template", "templateid"));
					entities.Add(new HOa("SdkMessage", "sdkmessage", "sdkmessageid"));
					// UserSettings takes systemuserid, the same third value as the SystemUser
					// entry.
					entities.Add(new HOa("UserSettings", "usersettings", "systemuserid"));
					entities.Add(new HOa("msdyn_wallsavedquery", "msdyn_wallsavedquery", "msdyn_wallsavedqueryid"));
					entities.Add(new HOa("RelationshipRole", "relationshiprole", "relationshiproleid"));
					// DuplicateRecord takes duplicateid, not duplicaterecordid.
					entities.Add(new HOa("DuplicateRecord", "duplicaterecord", "duplicateid"));
					entities.Add(new HOa("InterProcessLock", "interprocesslock", "interprocesslockid"));
					entities.Add(new HOa("Calendar", "calendar", "calendarid"));
					entities.Add(new HOa("Fax", "fax", "activityid"));
					entities.Add(new HOa("BusinessUnitMap", "businessunitmap", "businessunitmapid"));
					entities.Add(new HOa("TimeZoneRule", "timezonerule", "timezoneruleid"));
					entities.Add(new HOa("SdkMessageFilter", "sdkmessagefilter", "sdkmessagefilterid"));
					entities.Add(new HOa("SdkMessageProcessingStepImage", "sdkmessageprocessingstepimage", "sdkmessageprocessingstepimageid"));
					entities.Add(new HOa("ContactOrders", "contactorders", "contactorderid"));
					entities.Add(new HOa("CalendarRule", "calendarrule", "calendarruleid"));
					entities.Add(new HOa("SdkMessageResponse", "sdkmessageresponse", "sdkmessageresponseid"));
					entities.Add(new HOa("ImportJob", "importjob", "importjobid"));
					entities.Add(new HOa("ResourceSpec", "resourcespec", "resourcespecid"));
					entities.Add(new HOa("Contract", "contract", "contractid"));
					entities.Add(new HOa("Site", "site", "siteid"));
					entities.Add(new HOa("PluginType", "plugintype", "plugintypeid"));
					entities.Add(new HOa("SdkMessageProcessingStep", "sdkmessageprocessingstep", "sdkmessageprocessingstepid"));
					entities.Add(new HOa("DuplicateRuleCondition", "duplicaterulecondition", "duplicateruleconditionid"));
					entities.Add(new HOa("TeamRoles", "teamroles", "teamroleid"));
					entities.Add(new HOa("IncidentResolution", "incidentresolution", "activityid"));
					entities.Add(new HOa("KbArticleTemplate", "kbarticletemplate", "kbarticletemplateid"));
					entities.Add(new HOa("QuarterlyFiscalCalendar", "quarterlyfiscalcalendar", "userfiscalcalendarid"));
					entities.Add(new HOa("DuplicateRule", "duplicaterule", "duplicateruleid"));
					entities.Add(new HOa("LeadProduct", "leadproduct", "leadproductid"));
					entities.Add(new HOa("SharePointSite", "sharepointsite", "sharepointsiteid"));
					entities.Add(new HOa("msdyn_PostRuleConfig", "msdyn_postruleconfig", "msdyn_postruleconfigid"));
					entities.Add(new HOa("Audit", "audit", "auditid"));
					entities.Add(new HOa("ProcessStage", "processstage", "processstageid"));
					entities.Add(new HOa("SemiAnnualFiscalCalendar", "semiannualfiscalcalendar", "userfiscalcalendarid"));
					entities.Add(new HOa("ServiceContractContacts", "servicecontractcontacts", "servicecontractcontactid"));
					entities.Add(new HOa("Queue", "queue", "queueid"));
					entities.Add(new HOa("DiscountType", "discounttype", "discounttypeid"));
					entities.Add(new HOa("UserForm", "userform", "userformid"));
					entities.Add(new HOa("Privilege", "privilege", "privilegeid"));
					entities.Add(new HOa("ImportData", "importdata", "importdataid"));
					entities.Add(new HOa("SalesOrder", "salesorder", "salesorderid"));
					entities.Add(new HOa("CompetitorAddress", "competitoraddress", "competitoraddressid"));
					entities.Add(new HOa("PluginAssembly", "pluginassembly", "pluginassemblyid"));
					entities.Add(new HOa("ResourceGroup", "resourcegroup", "resourcegroupid"));
					entities.Add(new HOa("Commitment", "commitment", "commitmentid"));
					entities.Add(new HOa("AsyncOperation", "asyncoperation", "asyncoperationid"));
					entities.Add(new HOa("Team", "team", "teamid"));
					entities.Add(new HOa("Territory", "territory", "territoryid"));
					entities.Add(new HOa("SalesProcessInstance", "salesprocessinstance", "salesprocessinstanceid"));
					// IntegrationStatus takes integrationentryid, whose stem differs from the
					// entity name.
					entities.Add(new HOa("IntegrationStatus", "integrationstatus", "integrationentryid"));
					entities.Add(new HOa("OpportunityClose", "opportunityclose", "activityid"));
					entities.Add(new HOa("KbArticleComment", "kbarticlecomment", "kbarticlecommentid"));
					entities.Add(new HOa("SdkMessageResponseField", "sdkmessageresponsefield", "sdkmessageresponsefieldid"));
					entities.Add(new HOa("FieldSecurityProfile", "fieldsecurityprofile", "fieldsecurityprofileid"));
					entities.Add(new HOa("SavedQuery", "savedquery", "savedqueryid"));
					entities.Add(new HOa("PrivilegeObjectTypeCodes", "privilegeobjecttypecodes", "privilegeobjecttypecodeid"));
					entities.Add(new HOa("DisplayStringMap", "displaystringmap", "displaystringmapid"));
					entities.Add(new HOa("SharePointDocumentLocation", "sharepointdocumentlocation", "sharepointdocumentlocationid"));
					entities.Add(new HOa("Import", "import", "importid"));
					entities.Add(new HOa("CompetitorProduct", "competitorproduct", "competitorproductid"));
					entities.Add(new HOa("LeadAddress", "leadaddress", "leadaddressid"));
					entities.Add(new HOa("Incident", "incident", "incidentid"));
					entities.Add(new HOa("EmailHash", "emailhash", "emailhashid"));
					entities.Add(new HOa("OpportunityCompetitors", "opportunitycompetitors", "opportunitycompetitorid"));
					entities.Add(new HOa("FixedMonthlyFiscalCalendar", "fixedmonthlyfiscalcalendar", "userfiscalcalendarid"));
					entities.Add(new HOa("DisplayString", "displaystring", "displaystringid"));
					entities.Add(new HOa("ActivityParty", "activityparty", "activitypartyid"));
					entities.Add(new HOa("RolePrivileges", "roleprivileges", "roleprivilegeid"));
					entities.Add(new HOa("OrganizationStatistic", "organizationstatistic", "organizationstatisticid"));
					entities.Add(new HOa("Post", "post", "postid"));
					entities.Add(new HOa("SystemUserProfiles", "systemuserprofiles", "systemuserprofileid"));
					entities.Add(new HOa("FilterTemplate", "filtertemplate", "filtertemplateid"));
					entities.Add(new HOa("InternalAddress", "internaladdress", "internaladdressid"));
					entities.Add(new HOa("UserEntityInstanceData", "userentityinstancedata", "userentityinstancedataid"));
					entities.Add(new HOa("TraceAssociation", "traceassociation", "traceassociationid"));
					entities.Add(new HOa("License", "license", "licenseid"));
					entities.Add(new HOa("BusinessProcessFlowInstance", "businessprocessflowinstance", "businessprocessflowinstanceid"));
					entities.Add(new HOa("UserQueryVisualization", "userqueryvisualization", "userqueryvisualizationid"));
					entities.Add(new HOa("ImportEntityMapping", "importentitymapping", "importentitymappingid"));
					entities.Add(new HOa("ProductSalesLiterature", "productsalesliterature", "productsalesliteratureid"));
					entities.Add(new HOa("AnnualFiscalCalendar", "annualfiscalcalendar", "userfiscalcalendarid"));
					entities.Add(new HOa("Product", "product", "productid"));
					entities.Add(new HOa("SystemUserBusinessUnitEntityMap", "systemuserbusinessunitentitymap", "systemuserbusinessunitentitymapid"));
					entities.Add(new HOa("ContactLeads", "contactleads", "contactleadid"));
					entities.Add(new HOa("RibbonTabToCommandMap", "ribbontabtocommandmap", "ribbontabtocommandmapid"));
					entities.Add(new HOa("RibbonContextGroup", "ribboncontextgroup", "ribboncontextgroupid"));
					entities.Add(new HOa("RibbonCommand", "ribboncommand", "ribboncommandid"));
					entities.Add(new HOa("RibbonRule", "ribbonrule", "ribbonruleid"));
					// The ribbon entries end the three-argument block. Anything AddTables appends
					// later lands after them and after OptionSetInfo.
					entities.Add(new HOa("RibbonDiff", "ribbondiff", "ribbondiffid"));
					// The final seed entry uses the string[] overload of HOa, giving OptionSetInfo
					// four column names in place of one third value.
					CCU<HOa> list = entities;
					string schemaName = "OptionSetInfo";
					string logicalName = "optionsetinfo";
					// Sized for exactly the four names assigned next; indexes 0 to 3 are each
					// filled, so no element is left null.
					string[] keyColumns = new string[4];
					keyColumns[0] = "TableName";
					keyColumns[1] = "ColumnName";
					keyColumns[2] = "OptionSetString";
					keyColumns[3] = "OptionSetInt";
					// list refers to the same object as entities, so this entry lands in the
					// shared cache like the others.
					list.Add(new HOa(schemaName, logicalName, keyColumns));
				}
			}
			finally
			{
				// If seeding throws partway, the lock is still released, and entities stays
				// non-null but only partly filled, so later calls do not seed it again.
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
		}
	}
}
