/*
 * Serves the designer's folder views and related actions for element registrations (pages, flows,
 * rules, forms, reports). Folder listings, searches and single lookups all turn
 * ElementRegistration rows, and for other entity types EntityHeaderData rows, into
 * DesignerFolderItem records with tags, thumbnail flag, edit action and module name. Tree builders
 * return one folder level at a time as ElementForTree nodes, folders first and then elements, each
 * group sorted by name. Other members copy elements by type, queue a "Page Edited" notification,
 * cache each user's reports by source folder in a shared keyed store, and write comments or
 * checkpoints into an element's history.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using System.Diagnostics;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Design.Report;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Utilities.Service;
using JsonConvert = System.Text.Json.JsonSerializer;
using TorveNor.Utilities.Xml;
using TorveNor.ServiceLayer.Services.Aliases;
using TorveNor.ServiceLayer;
using System.Text.Json;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.Utilities.Extensions;
using System.Data;
using TorveNor.ServiceLayer.Services.Tagging;
using RenroNix;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ConfigurationStorageService : BaseEntityService<ElementRegistration>, IConfigurationStorageService
    {
        public static void SendNotification(AbstractUserContext userContext, ElementRegistration element)
        {
            // A page stored against this registration takes precedence: its folder is used, and
            // the element's own folder is the fallback when no page row exists.
            PageData[] pageData = new ORM<PageData>().Fetch(new WhereCondition[] { new FieldWhereCondition("configuration_storage_id", QueryMatchType.Equals, element.ComponentRegistrationId) }, false, false);
            string folderId = pageData.Length == 0 ? element.EntityFolderID : pageData[0].EntityFolderID;
            // When no notification type named "Page Edited" is found, the whole method does
            // nothing and no message is queued.
            NotificationType notificationType = NotificationService.Instance.GetNotificationTypeByName(userContext, "Page Edited");

            if (notificationType != null)
            {
                NotificationMessage notificationMessage = new NotificationMessage();
                // Example: an element named "Home" gives the subject "'Home' Page Edited".
                notificationMessage.Subject = string.Format("'{0}' {1}", element.Name, "Page Edited");

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<html><body>");
                sb.Append("<p><span style=\"font-weight:bold\">Created by: </span><span>");
                sb.Append(userContext.GetAccount().EmailAddress);
                sb.Append("</span></p>");
                sb.Append("<p><span style=\"font-weight:bold\">Folder path: </span><span>");
                sb.Append(FolderService.Instance.GetByID(userContext, folderId).FullPath);
                sb.Append("</span></p>");
                sb.Append("<span><p>");
                // Both query values are URL-encoded, so a page name such as "Q1 & Q2" cannot break
                // the folderid/pagename query string.
                sb.Append(PortalHelper.MakePortalUrl("?folderid=" + HttpUtility.UrlEncode(folderId) + "&pagename=" + HttpUtility.UrlEncode(element.Name)));
                sb.Append("</span></p>");
                sb.Append("</body></html>");

                notificationMessage.Text = sb.ToString();
                notificationMessage.FolderId = folderId;
                // The element is attached as the action entity, and its id is also passed when
                // queuing, so the notification stays tied to this registration.
                notificationMessage.ActionEntities = new EntityReportAction[] { new EntityReportAction(typeof(ElementRegistration), element.ComponentRegistrationId) };
                notificationMessage.FolderPath = FolderService.Instance.GetByID(userContext, folderId).FullPath;
                notificationMessage.ResponseUrl = FolderService.Instance.GetFolderUrl(userContext, folderId);

                NotificationService.Instance.QueueNotification(userContext, notificationType.NotificationTypeID, element.ComponentRegistrationId, folderId, notificationMessage);
            }
        }

        public string CreatePageCopy(AbstractUserContext userContext, string registrationId, string newPageName, string folderId)
        {
            // Each Create*Copy method makes the same call and differs only in the ElementType it
            // passes; the copy is placed in folderId under the new name, and the returned string
            // comes straight from MakeCopyOfType.
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.Page, folderId, newPageName);
        }

        public string CreateFlowCopy(AbstractUserContext userContext, string registrationId, string newFlowName, string folderId)
        {
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.Flow, folderId, newFlowName);
        }

        public string CreateRuleCopy(AbstractUserContext userContext, string registrationId, string newRuleName, string folderId)
        {
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.Rule, folderId, newRuleName);
        }

        public string CopyRuleToFolder(AbstractUserContext userContext, string registrationId, string newRuleName, string folderId)
        {
            // Makes exactly the same call as CreateRuleCopy; MultiCopyRuleToFolder goes through
            // this method.
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.Rule, folderId, newRuleName);
        }

        public string CreateFormCopy(AbstractUserContext userContext, string registrationId, string newFormName, string folderId)
        {
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.Form, folderId, newFormName);
        }

        public string CreateBackGroundFormCopy(AbstractUserContext userContext, string registrationId, string newFormName, string folderId)
        {
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.FormBackground, folderId, newFormName);
        }

        public string CreateEndFormCopy(AbstractUserContext userContext, string registrationId, string newEndFormName, string folderId)
        {
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.EndForm, folderId, newEndFormName);
        }

        public string CreateReportCopy(AbstractUserContext userContext, string registrationId, string newReportName, string folderId)
        {
            return ElementRegistrationUtils.MakeCopyOfType(registrationId, ElementType.Report, folderId, newReportName);
        }

        public void MultiCopyRuleToFolder(AbstractUserContext userContext, EntityAction[] entities, string folderID)
        {
            DoMultiAction(entities, (entity) =>
            {
                // Each entity is loaded through the service's orm field and copied under its
                // current name, so the copies in folderID keep the source names.
                ElementRegistration entityToCopy = orm.Fetch(entity.EntityId);
                CopyRuleToFolder(userContext, entityToCopy.ComponentRegistrationId, entityToCopy.Name, folderID);
            });
        }

        private static void DoMultiAction(EntityAction[] entities, Action<EntityAction> action)
        {
            foreach (EntityAction ea in entities)
            {
                // Entities run one after another in array order; there is no catch, so an
                // exception from one action stops the loop and leaves later entities unprocessed.
                log.Debug("processing action '{0}' for entity '{1}'", ea.ActionUniqueName, ea.EntityId);
                action(ea);
            }
        }

        public string GetFlowIdByAlias(AbstractUserContext userContext, string flowAlias)
        {
            string entityId = EntityAliasService.Instance.GetEntityId(userContext, flowAlias);
            // A null id means the alias resolves to nothing, and null is returned without touching
            // the store.
            if (entityId == null)
            {
                return null;
            }
            else
            {
                ElementRegistration entity = orm.Fetch(entityId);
                // The alias counts only when the registration carries the Flow element type; an
                // alias that points to any other element type also yields null.
                if (entity.ElementAttribute != null && entity.ElementAttribute.Contains(ElementType.Flow))
                {
                    return entityId;
                }
                return null;
            }

        }

        public ElementRegistration[] GetUserReportsForFolder(AbstractUserContext context, string folderId)
        {
            // The cache key is the account id joined directly to the folder id, for example
            // account "A1" and folder "F9" give "A1F9".
            string idByUserAndFolder = context.GetAccount().AccountID + folderId;
            var val = ReportLocationExtensionData.userReportsByFolder[idByUserAndFolder];

            if (val != null)
            {
                // A stored value that is not a list is the placeholder object written further
                // down, and it means "already checked, no reports here".
                if (val is List<ElementRegistration>)
                    return ((List<ElementRegistration>)val).ToArray();
                return new ElementRegistration[0];
            }
            else
            {
                // When the requested key is absent but some key for this account exists, the
                // account's table has already been built, so this folder simply has no reports.
                foreach (string k in ReportLocationExtensionData.userReportsByFolder.AllKeys)
                    if (k.StartsWith(context.GetAccount().AccountID))
                        return new ElementRegistration[0];
            }

            //Build folder table with all of the registrations

            ElementRegistration[] registrationsInHomeFolder =
                this.GetByFolderID(context, context.GetAccount().HomeFolderID);

            // Only reports in the user's home folder that carry ReportLocationExtensionData are
            // indexed, each under its SourceFolderId and not under the home folder it lives in.
            foreach (ElementRegistration reportRegistration in registrationsInHomeFolder)
                if (reportRegistration.ElementAttribute != null && reportRegistration.ElementAttribute.Contains(ElementType.Report)
                    && reportRegistration.ExtensionData != null && reportRegistration.ExtensionData is ReportLocationExtensionData)
                {
                    ReportLocationExtensionData loc = reportRegistration.GetExtensionData<ReportLocationExtensionData>();
                    string idByUserAndDestFolder = context.GetAccount().AccountID + loc.SourceFolderId;


                    // An existing list for the key is reused, and the Contains check keeps a
                    // report from being added twice when the table is built again.
                    List<ElementRegistration> resultEr =
                        ReportLocationExtensionData.userReportsByFolder[idByUserAndDestFolder] as List<ElementRegistration> ??
                            new List<ElementRegistration>();

                    if (!resultEr.Contains(reportRegistration))
                        resultEr.Add(reportRegistration);

                    ReportLocationExtensionData.userReportsByFolder[idByUserAndDestFolder] = resultEr;
                }
            {

                // After the build, the requested folder is looked up again in case one of the
                // indexed reports came from it.
                val = ReportLocationExtensionData.userReportsByFolder[idByUserAndFolder];
                if (val != null)
                {
                    if (val is List<ElementRegistration>)
                        return ((List<ElementRegistration>)val).ToArray();
                    return new ElementRegistration[0];
                }

                // A placeholder object marks the folder as checked with no reports, so later calls
                // return empty from the first branch without rebuilding.
                ReportLocationExtensionData.userReportsByFolder[idByUserAndFolder] = new object();
            }
            return new ElementRegistration[0];
        }

        public DesignerFolderFilterAbilities GetDesignerFolderFilterAbilities(AbstractUserContext context, string folderId)
        {
            DesignerFolderItem[] entityRegistrations = GetDesignerItems(context, folderId);
            // The abilities are computed from the unfiltered item list of the folder, element and
            // non-element entries alike.
            return DesignerFolderFilterAbilities.Build(entityRegistrations);
        }

        public DesignerFolderItem[] GetDesignerItems(AbstractUserContext context, string folderId)
        {
            List<DesignerFolderItem> entityRegistrations = new List<DesignerFolderItem>();

            DesignerFolderItem[] designerFolderItems = GetElementRegistrationDesignerItems(context, folderId);
            // Element registrations are added first, and a null result from the element lookup
            // counts as an empty list.
            entityRegistrations.AddRange(designerFolderItems ?? new DesignerFolderItem[0]);

            ORM<EntityHeaderData> headerOrm = new ORM<EntityHeaderData>();
            // The folder id goes through KeyFieldConverter before it is compared with
            // entity_folder_id.
            EntityHeaderData[] entityHeaders = headerOrm.Fetch(new WhereCondition[] {
                                                                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }, false, false);
            foreach (EntityHeaderData header in entityHeaders)
            {
                // Headers whose type is ElementRegistration are skipped because those entries were
                // already added above; hidden headers are skipped too.
                if (!header.Hidden && header.TypeName != typeof(ElementRegistration).FullName)
                {
                    entityRegistrations.Add(BuildNonElementDesignerFolderItem(context, header));
                }
            }

            return entityRegistrations.ToArray();
        }

        public DesignerFolderItem[] GetElementRegistrationDesignerItems(AbstractUserContext context, string folderId)
        {
            List<DesignerFolderItem> entityRegistrations = new List<DesignerFolderItem>();

            ElementRegistration[] elementRegistrations = this.GetByFolderID(context, folderId);
            foreach (ElementRegistration eReg in elementRegistrations)
            {
                // Null and hidden registrations are left out, and so is any item for which the
                // builder returns null.
                if (eReg != null && !eReg.Hidden)
                {
                    DesignerFolderItem item = BuildDesignerFolderItem(context, eReg);
                    if (item != null) entityRegistrations.Add(item);
                }
            }
            return entityRegistrations.ToArray();
        }

        public DesignerFolderItem GetDesignerItem(AbstractUserContext context, string elementRegistrationId)
        {
            ElementRegistration eReg = GetByID(context, elementRegistrationId);
            // Returns null both for an unknown id and for a hidden registration, so callers cannot
            // tell the two cases apart.
            if (eReg == null || eReg.Hidden) return null;
            return BuildDesignerFolderItem(context, eReg);

        }

        public DesignerFolderFilter GetDesignerFolderFilterForPage(AbstractUserContext context, string folderId, string pageContextId)
        {
            // The filter comes from the page parameter "DesignerFolder.Filter"; null is returned
            // when the parameter is missing or when its output value is not a
            // DesignerFolderFilter.
            DataPair filterPair = PageService.Instance.GetPageParameter(context, pageContextId, "DesignerFolder.Filter");
            if (filterPair == null)
            {
                return null;
            }
            return filterPair.OutputValue as DesignerFolderFilter;
        }

        public DesignerFolderItem[] GetFilteredDesignerItems(AbstractUserContext context, string folderId, DesignerFolderFilter filter)
        {
            // Goes through the shared Instance, not this object; a null filter returns every item
            // in the folder unchanged.
            var designerItems = Instance.GetDesignerItems(context, folderId) ?? new DesignerFolderItem[0];
            if (filter != null)
            {
                return designerItems.Where(item => DesignerFolderFiltering.IsMatch(item, filter)).ToArray();
            }
            return designerItems;
        }

        public DesignerFolderItem[] GetUpdatedDesignerItems(AbstractUserContext context, string[] entityIds)
        {
            List<DesignerFolderItem> entityRegistrations = new List<DesignerFolderItem>();

            // This local ORM hides the service's orm field inside this method.
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            // Registrations and headers are fetched for the same ids; ids that are not element
            // registrations can still turn up through the header pass below.
            ElementRegistration[] elementRegistrations = orm.Fetch(entityIds, false, false);
            foreach (ElementRegistration eReg in elementRegistrations)
            {
                if (eReg != null && !eReg.Hidden)
                {
                    DesignerFolderItem item = BuildDesignerFolderItem(context, eReg);
                    if (item != null) entityRegistrations.Add(item);
                }
            }

            ORM<EntityHeaderData> headerOrm = new ORM<EntityHeaderData>();
            EntityHeaderData[] entityHeaders = headerOrm.Fetch(entityIds, false, false);
            foreach (EntityHeaderData header in entityHeaders)
            {
                // Same rule as in GetDesignerItems: hidden headers and ElementRegistration headers
                // are skipped, so each element registration shows up only once.
                if (!header.Hidden && header.TypeName != typeof(ElementRegistration).FullName)
                {
                    entityRegistrations.Add(BuildNonElementDesignerFolderItem(context, header));
                }
            }

            return entityRegistrations.ToArray();
        }

        private DesignerFolderItem BuildDesignerFolderItem(AbstractUserContext context, ElementRegistration eReg)
        {
            // HasThumbnail is true only when a preview document exists for the element and
            // CanProvideThumbnail accepts it.
            bool hasPreview = CanProvideThumbnail(GetPreviewDocument(context, eReg.ComponentRegistrationId));

            DesignerFolderItem item = new DesignerFolderItem
            {
                EntityId = eReg.ComponentRegistrationId,
                EntityTypeName = eReg.GetType().FullName,
                EntityShortTypeName = eReg.GetEntityShortName(),
                EntityFolderId = eReg.EntityFolderID,
                ElementType = (eReg.ElementAttribute ?? new ElementType[0]).Select(et => et.ToString()).ToArray(),
                EditAction = eReg.GetEditAction(context),
                HasThumbnail = hasPreview,
                CreatedOn = eReg.CreatedOnDate,
                ModifiedBy = eReg.ModifiedBy,
                ModifiedOn = eReg.ModifiedDate,
                Name = eReg.EntityName,
                Tags = TaggingService.GetTagsForEntity(eReg.ComponentRegistrationId, eReg.GetType().FullName),
                ShortTypeName = eReg.GetBasicElementType().ToString(),
                ElementOrder = eReg.ElementOrder,
                BeginDate = eReg.beginDate,
                EndDate = eReg.endDate,
                Enabled = eReg.Enabled,
            };

            // ProjectName is set only when the entity belongs to a module resource; otherwise it
            // keeps its default.
            ModuleResource moduleRes = ModuleResource.GetModuleResources(eReg.ComponentRegistrationId, eReg.GetType().FullName);
            if (moduleRes != null)
            {
                item.ProjectName = moduleRes.ModuleName;
            }

            return item;
        }

        private DesignerFolderItem BuildNonElementDesignerFolderItem(AbstractUserContext context, EntityHeaderData header)
        {
            DesignerFolderItem item = new DesignerFolderItem
            {
                EntityId = header.Id,
                EntityTypeName = header.TypeName,
                EntityShortTypeName = header.ShortTypeName,
                EntityFolderId = header.FolderID,
                ElementType = new string[] { header.ShortTypeName },
                HasThumbnail = false,
                CreatedOn = header.CreatedOnDate,
                ModifiedBy = header.ModifiedBy,
                ModifiedOn = header.ModifiedDate,
                Name = header.EntityName,
                Tags = TaggingService.GetTagsForEntity(header.Id, header.TypeName),
                ShortTypeName = header.ShortTypeName,
            };

            ModuleResource moduleRes = ModuleResource.GetModuleResources(header.Id, header.TypeName);
            if (moduleRes != null)
            {
                item.ProjectName = moduleRes.ModuleName;
            }

            return item;
        }

        public DesignerFolderItem[] FindDesignerItems(AbstractUserContext context, string criteria, string folderId, string[] tags, ElementType[] types)
        {
            // The search itself ignores the folder; narrowing to folderId happens in memory
            // afterwards, and a blank folderId keeps results from every folder.
            var eRegs = SearchConfigurations(context, criteria, types);

            List<DesignerFolderItem> items = new List<DesignerFolderItem>();
            if (!String.IsNullOrWhiteSpace(folderId))
            {
                eRegs = (eRegs ?? new ElementRegistration[0]).Where(r => r.EntityFolderID == folderId).ToArray();
            }

            foreach (ElementRegistration eReg in eRegs ?? new ElementRegistration[0])
            {
                bool hasPreview = CanProvideThumbnail(GetPreviewDocument(context, eReg.ComponentRegistrationId));

                DesignerFolderItem item = new DesignerFolderItem
                {
                    EntityId = eReg.ComponentRegistrationId,
                    EntityTypeName = eReg.GetType().FullName,
                    EntityShortTypeName = eReg.GetEntityShortName(),
                    EntityFolderId = eReg.EntityFolderID,
                    ElementType = (eReg.ElementAttribute ?? new ElementType[0]).Select(t => t.ToString()).ToArray(),
                    HasThumbnail = hasPreview,
                    CreatedOn = eReg.CreatedOnDate,
                    ModifiedBy = eReg.ModifiedBy,
                    ModifiedOn = eReg.ModifiedDate,
                    Name = eReg.EntityName,
                    Tags = TaggingService.GetTagsForEntity(eReg.ComponentRegistrationId, eReg.GetType().FullName)
                };

                // The edit action is found by a unique name built from the id, type name and "Edit
                // " plus the first element type, for example "Edit Flow"; items with no element
                // type get no edit action.
                if (item.ElementType.Length > 0)
                {
                    string actionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(eReg.ComponentRegistrationId, eReg.GetType().FullName, string.Format("Edit {0}", item.ElementType[0]), null, null);
                    item.EditAction = FolderService.Instance.GetActionByUniqueName(context, actionUniqueName);
                }

                // An item is kept only when it has every requested tag: with tags ["a","b"] and
                // item tags ["a"], "b" is not found, so Any returns true and the item is dropped;
                // null or empty tags keep everything.
                if (tags == null || tags.Length == 0 || !tags.Any(t => ((item.Tags ?? new string[0]).FirstOrDefault(tt => tt == t)) == null))
                    items.Add(item);
            }
            return items.ToArray();


        }

        public DesignerFolderItem[] SearchDesignerItems(AbstractUserContext context, string criteria, string folderId, string[] tags, ElementType[] types, string subElementType)
        {
            // Unlike FindDesignerItems, every restriction here is passed into the query as a
            // filter, and the filters are combined with IntersectFilter so a result must satisfy
            // all of them.
            List<BaseElementRegistrationFilter> filters = new();
            if (!string.IsNullOrWhiteSpace(folderId))
            {
                filters.Add(new ParentFolderFilter(folderId));
            }
            if (!string.IsNullOrWhiteSpace(criteria))
            {
                filters.Add(new TextFilter(criteria));
            }

            if (!string.IsNullOrWhiteSpace(subElementType))
            {
                filters.Add(new SubElementTypeFilter(subElementType));
            }

            // The element type filter is added even when types is null or empty; only folder, text
            // and sub-type are optional.
            ElementTypeFilter elementTypeFilter = new ElementTypeFilter(types);

            filters.Add(elementTypeFilter);

            var intersectFilter = new IntersectFilter(filters.ToArray());

            var eRegs = SearchConfigurationsByQuery(context, intersectFilter);

            List<DesignerFolderItem> items = new List<DesignerFolderItem>();

            ORM<EntityHeaderData> headerOrm = new ORM<EntityHeaderData>();
            foreach (ElementRegistration eReg in eRegs ?? new ElementRegistration[0])
            {
                bool hasPreview = CanProvideThumbnail(GetPreviewDocument(context, eReg.ComponentRegistrationId));
                // Type names come from each result's entity header, which costs one extra fetch
                // per registration.
                EntityHeaderData header = headerOrm.Fetch(eReg.ComponentRegistrationId);

                DesignerFolderItem item = new DesignerFolderItem
                {
                    EntityId = eReg.ComponentRegistrationId,
                    EntityTypeName = header.TypeName,
                    EntityShortTypeName = header.ShortTypeName,
                    EntityFolderId = eReg.EntityFolderID,
                    ElementType = (eReg.ElementAttribute ?? new ElementType[0]).Select(t => t.ToString()).ToArray(),
                    HasThumbnail = hasPreview,
                    CreatedOn = eReg.CreatedOnDate,
                    ModifiedBy = eReg.ModifiedBy,
                    ModifiedOn = eReg.ModifiedDate,
                    Name = eReg.EntityName,
                    Tags = TaggingService.GetTagsForEntity(eReg.ComponentRegistrationId, eReg.GetType().FullName)
                };

                if (item.ElementType.Length > 0)
                {
                    string actionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(eReg.ComponentRegistrationId, header.TypeName, string.Format("Edit {0}", item.ElementType[0]), null, null);
                    item.EditAction = FolderService.Instance.GetActionByUniqueName(context, actionUniqueName);
                }

                // Same tag rule as in FindDesignerItems: every requested tag must be on the item.
                if (tags == null || tags.Length == 0 || !tags.Any(t => ((item.Tags ?? new string[0]).FirstOrDefault(tt => tt == t)) == null))
                    items.Add(item);
            }
            return items.ToArray();


        }

        public void AddComment(AbstractUserContext userContext, string registrationId, string comment)
        {
            if (string.IsNullOrWhiteSpace(registrationId))
            {
                throw new ArgumentNullException("registrationId");
            }

            // A comment made only of whitespace passes this check, unlike registrationId, which is
            // checked with IsNullOrWhiteSpace.
            if (string.IsNullOrEmpty(comment))
            {
                throw new ArgumentNullException("comment");
            }

            ElementRegistration eReg = this.GetByID(userContext, registrationId, false);
            if (eReg == null)
            {
                throw new InvalidOperationException("Element registration not found.");
            }

            string historyFolderId = string.Empty;
            // The element's history folder is created on first use with HistoryFolderBehavior;
            // afterwards the existing folder's id is looked up.
            if (!FolderService.Instance.HasHistoryFolder(userContext, eReg.ComponentRegistrationId, typeof(ElementRegistration).FullName))
            {
                historyFolderId = FolderService.Instance.CreateHistoryFolder(userContext, eReg.ComponentRegistrationId, typeof(ElementRegistration).FullName, typeof(HistoryFolderBehavior).FullName);
            }
            else
            {
                historyFolderId = FolderService.Instance.GetHistoryFolderId(userContext, eReg.ComponentRegistrationId, typeof(ElementRegistration).FullName);
            }
            // Checked after both branches, so a failed create and a failed lookup both end in the
            // same exception.
            if (string.IsNullOrWhiteSpace(historyFolderId))
            {
                throw new InvalidOperationException("History folder not found.");
            }

            // Comments added through this method always get the title "Comment on Save".
            AddCommentToHistoryFolder(userContext, "Comment on Save", comment, historyFolderId);
        }

        /// <summary>
        /// A single static ORM shared by every call, used only for batched inserts during imports.
        /// </summary>
        private static readonly ORM<TorveNor.ServiceLayer.Services.Comment.Comment> comORM = new ORM<TorveNor.ServiceLayer.Services.Comment.Comment>();

        internal static void AddCommentToHistoryFolder(AbstractUserContext userContext, string title, string comment, string historyFolderId)
        {
            var historyComment = new TorveNor.ServiceLayer.Services.Comment.Comment()
            {
                EntityFolderID = historyFolderId,
                CommentId = TorveNor.Utilities.SequentialGuid.NewGuid().ToString(),
                CommentName = title,
                CommentDescription = comment,
                DoNotIndexContent = true
            };
            // During an import session the comment is queued for an automatic batch insert with a
            // 5-second interval; otherwise it is saved at once through CommentService.
            if (ObjectsImporter.IsInImportSession)
            {
                comORM.AutoBatchInsert(historyComment, TimeSpan.FromSeconds(5));
            }
            else
            {
                CommentService.Instance.Save(userContext, historyComment);
            }
        }

        public void CreateCheckpoint(AbstractUserContext userContext, string registrationId, string checkpointName, string comment)
        {
            if (String.IsNullOrWhiteSpace(registrationId))
            {
                throw new ArgumentNullException("registrationId");
            }
            // The checkpoint comment is not validated and may be null or empty.
            if (String.IsNullOrWhiteSpace(checkpointName))
            {
                throw new ArgumentNullException("checkpointName");
            }

            ElementRegistrationBackup.CreateCheckpoint(userContext, registrationId, checkpointName, comment);
        }

        [TorveNor.Design.Report.Service.Attributes.UserCheck]
        public ElementForTree[] GetElementsForTree(AbstractUserContext userContext, string[] folderIds, bool includeFavorites, bool includeEmptyFolders, ElementType[] attributes, BaseElementRegistrationFilter filter)
        {
            List<ElementForTree> elements = new List<ElementForTree>();
            // A null folderIds array falls back to the single folder id "COMPONENTS FOLDER"; ids
            // that resolve to no folder are skipped.
            foreach (string folderId in folderIds ?? new string[] { "COMPONENTS FOLDER" })
            {
                TorveNor.ServiceLayer.Services.Folder.Folder folder = FolderService.Instance.GetByID(userContext, folderId);
                if (folder != null)
                {
                    ElementForTree folderElement = new ElementForTree
                    {
                        Id = folder.FolderID,
                        Name = folder.EntityName,
                    };
                    var attributeFilter = attributes != null && attributes.Length > 0 ? new ElementTypeFilter(attributes) : null;
                    // Merge rule: both filters present gives their intersection, one present gives
                    // that one, and neither gives null.
                    BaseElementRegistrationFilter mergedFilter = filter != null && attributeFilter != null ? new IntersectFilter(filter, attributeFilter) : filter ?? attributeFilter;
                    BuildFolderElements(userContext, folderElement, includeEmptyFolders, mergedFilter);

                    // Only one level is built under each requested folder; a folder with no
                    // matching children is dropped unless includeEmptyFolders is set.
                    if (folderElement.Children.Length > 0 || includeEmptyFolders)
                    {
                        elements.Add(folderElement);
                    }
                }
            }
            return elements.ToArray();
        }

        [TorveNor.Design.Report.Service.Attributes.UserCheck]
        public ElementForTree[] GetSubElementsForTree(AbstractUserContext userContext, string folderId, bool includeEmptyFolders, ElementType[] attributes, BaseElementRegistrationFilter filter)
        {
            // The placeholder node only carries the id for BuildFolderElements; its name is never
            // returned, only its Children.
            ElementForTree folderElement = new ElementForTree
            {
                Id = folderId,
                Name = "dummy",
            };
            var attributeFilter = attributes != null && attributes.Length > 0 ? new ElementTypeFilter(attributes) : null;
            BaseElementRegistrationFilter mergedFilter = filter != null && attributeFilter != null ? new IntersectFilter(filter, attributeFilter) : filter ?? attributeFilter;
            BuildFolderElements(userContext, folderElement, includeEmptyFolders, mergedFilter);

            return folderElement.Children;
        }

        private static void BuildFolderElements(AbstractUserContext userContext, ElementForTree parent, bool includeEmptyFolders, BaseElementRegistrationFilter filter)
        {
            List<ElementForTree> children = new List<ElementForTree>();
            // A blank parent id lists root folders; otherwise subfolders of the parent that hold
            // configurations matching the filter are listed, ordered by name.
            foreach (TorveNor.ServiceLayer.Services.Folder.Folder childFolder in (string.IsNullOrWhiteSpace(parent.Id) ? Instance.FindRootFoldersWithConfigurationsByQuery(userContext, filter) : Instance.FindSubFoldersWithConfigurationsByQuery(userContext, parent.Id, filter)).OrderBy((TorveNor.ServiceLayer.Services.Folder.Folder item) => item.EntityName))
            {
                ElementForTree folderElement = new ElementForTree
                {
                    Id = childFolder.FolderID,
                    Name = childFolder.EntityName,
                };
                children.Add(folderElement);
            }

            // Element leaves are added only under a real folder id, never at the root, and they
            // follow the folders, also ordered by name.
            if (!String.IsNullOrWhiteSpace(parent.Id))
            {
                foreach (ElementRegistration eReg in Instance.FindConfigurationsInFolderByQuery(userContext, parent.Id, filter).OrderBy(item => item.EntityName))
                {
                    ElementForTree folderElement = new ElementForTree
                    {
                        Id = eReg.ComponentRegistrationId,
                        Name = eReg.EntityName,
                        IsElement = true
                    };
                    children.Add(folderElement);
                }
            }

            // Children is replaced in full, so a node built earlier with other children loses
            // them.
            parent.Children = children.ToArray();
        }
    }
}
