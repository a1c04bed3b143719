/*
 * Lifecycle hooks of a configuration registration entity around storage. BeforeSave fills owner
 * and version fields, drops stale caches, works out BehaviorType from the stored payload, updates
 * the service URL map and then clears the in-memory payload. AfterRead fills defaults for older
 * rows. AfterSave pushes the saved state outward to history folders, agents, caches, client
 * events, previews, script files and unit tests. CheckValidation and GetValidationIssues keep the
 * IsInvalid and HasBreakingIssues attributes in step with validation results. BeforeDelete blocks
 * deletion while other elements depend on this one, and AfterDelete removes rule phrases, page
 * data, generated code and caches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Data.ORMapper;


using TorveNor.ServiceLayer.Services.Notifications;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Reflection;


using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services;

using TorveNor.Design;

using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Flow.Interface;
using System.Linq.Expressions;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using Serilog.Events;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Service.Debugging;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// This entity represents a registration in the configuration storage subsystem.
    /// </summary>
    public partial class ElementRegistration : AbstractFolderEntity, IWritable, ICloneableData, IExportable, IPortable, IImportable, IComparable<ElementRegistration>, IDoNotIndexEntity, IExportAssembly, IPlatformEntityImageProvider, IUpdatableDependencies, IOwnedEntity, ICascadeDeleteEntity, IExportValidation, ISearchContentEntity, IORMEntity, IValidationSource, ICloneEntitiesOnCopy, IIntegrationConfigProvider
    {
        /// <summary>
        /// Runs before the row is written. The later steps depend on the owner being settled first
        /// and on the payload still being loaded, because the last steps clear the payload and set
        /// State from the attributes.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();

            // A registration with no owner takes the root account's email only when that account
            // exists, its AccountID is not "SYSTEM ACCOUNT", and AssignCreatorAsOwner is on. In
            // every other case ownerEmail stays empty and no notification follows.
            if(string.IsNullOrEmpty(ownerEmail))
            {
                if (UserContextHolder.GetRootUserContext()?.GetAccount() != null)
                {
                    if (UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID != "SYSTEM ACCOUNT")
                    {
                        if (DesignerSettings.Instance.AssignCreatorAsOwner)
                        {
                            ownerEmail = UserContextHolder.GetRootUserContext()?.GetAccount()?.EmailAddress;
                        }
                    }
                }
            }

            // This runs after the assignment above, so an owner assigned in this same save matches
            // the saving account and gets no notification. Only a save by some other non-system
            // account reaches the notifier.
            if (!string.IsNullOrEmpty(ownerEmail))
            {
                if (UserContextHolder.GetRootUserContext()?.GetAccount() != null)
                {
                    if (UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID != "SYSTEM ACCOUNT")
                    {
                        if (UserContextHolder.GetRootUserContext()?.GetAccount()?.EmailAddress != ownerEmail)
                        {
                            NotifyOwnerOfChangesToElementRegistration();
                        }
                    }
                }
            }

            // createdInVersion is stamped only once, while modifiedInversion is overwritten on
            // every save with the same constant.
            if (string.IsNullOrEmpty(createdInVersion))
            {
                createdInVersion = ZenriVia.VERSION;
            }

            modifiedInversion = ZenriVia.VERSION;
            shortTypeName = GetEntityShortName();

            // The report, rule and text-merge caches are keyed by registration id. Removing the
            // entry makes the next read rebuild it from the saved definition.
            if (isReport)
            {
                //clear report cache
                Data.Caching.LocalCaches.ReportingCache.Remove(this.ComponentRegistrationId);
                Data.Caching.LocalCaches.ReportingDesignCache.Remove(this.ComponentRegistrationId);
            }

            if (isRule)
            {
                // Clear rule cache
                Data.Caching.LocalCaches.RuleCache.Remove(this.componentRegistrationId);
            }

            if (isTextMerge)
            {
                Data.Caching.LocalCaches.TextMergeCache.Remove(this.componentRegistrationId);
            }

            // If no payload was set on this instance, GetData loads it. If the payload is still
            // empty, behavior detection is skipped and BehaviorType keeps its earlier value.
            if (data.IsEmpty())
            {
                data = this.GetData();
            }

            if (!data.IsEmpty())
            {
                #region Check the data of flows before save
                // Flows marked InputData are not deserialized, so their BehaviorType is not
                // refreshed. The flag calculation after this block still runs on whatever
                // BehaviorType already holds.
                if (ElementAttribute.Contains(ElementType.Flow))
                {
                    if (!(this.ElementAttribute.Contains(ElementType.InputData)))
                    {
                        Design.Flow.Flow flow = (Design.Flow.Flow)ObjectGraphSerializer.Deserialize(this.data, ReferenceUpdatePolicy.Inherit);
                        IFlowBehavior behavior = flow.GetFlowBehavior();
                        if (behavior != null)
                        {
                            this.BehaviorType = behavior.GetType().FullName;
                        }

                        if (flow.GetFlowBehavior() is ISaveAwareFlowBehavior)
                        {
                            (flow.GetFlowBehavior() as ISaveAwareFlowBehavior).OnSave(this, flow);
                        }
                    }
                    // isDiagramTile needs an exact full-name match. The other three flags use
                    // IsAssignableFrom, so subclasses of those behaviors also count. When
                    // BehaviorType is empty or no type is found, all three flags become false.
                    this.isDiagramTile = this.BehaviorType == typeof(Design.Flow.DiagramTile.DiagramTileFlowBehavior).FullName;
                    Type behavorType = null;
                    if (!string.IsNullOrEmpty(this.BehaviorType))
                    {
                        behavorType = TypeUtilities.FindTypeByFullName(this.BehaviorType, true);
                    }
                    this.isRuleChain = behavorType != null && typeof(Design.Flow.RuleChaining.RuleChainingFlowBehavior).IsAssignableFrom(behavorType);
                    this.isSimpleFlow = behavorType != null && typeof(Design.Flow.SimpleFlow).IsAssignableFrom(behavorType);
                    this.isAgentFlow = behavorType != null && typeof(ServiceLayer.Agent.AgentFlowBehavior).IsAssignableFrom(behavorType);
                }
                #endregion
                #region Check the data of rules before save
                // These blocks are separate ifs, not alternatives. If ElementAttribute holds more
                // than one of Flow, Rule, MatrixRule and TextMerge, the last matching block
                // decides BehaviorType.
                if (ElementAttribute.Contains(ElementType.Rule))
                {
                    Design.Flow.Rule rule = (Design.Flow.Rule)ObjectGraphSerializer.Deserialize(this.data, ReferenceUpdatePolicy.Inherit);
                    IRuleBehavior behavior = rule.GetRuleBehavior();
                    // A rule with no behavior keeps its previous BehaviorType, and no OnSave hook
                    // is called for it.
                    if (behavior != null)
                    {
                        this.BehaviorType = behavior.GetType().FullName;
                        if (rule.GetRuleBehavior() is ISaveAwareRuleBehavior)
                        {
                            (rule.GetRuleBehavior() as ISaveAwareRuleBehavior).OnSave(this, rule);
                        }
                    }
                }
                #endregion
                #region Check the data of matrix rules before save
                if (ElementAttribute.Contains(ElementType.MatrixRule))
                {
                    // Only behaviors that implement ISaveAwareMatrixRuleBehavior receive OnSave.
                    // For any other behavior the null-conditional call does nothing.
                    var matrix = ObjectGraphSerializer.Deserialize<MatrixRule>(this.data, ReferenceUpdatePolicy.Inherit);
                    IMatrixRuleBehavior behavior = matrix.GetBehavior();
                    if (behavior != null)
                    {
                        this.BehaviorType = behavior.GetType().FullName;
                        (matrix.GetBehavior() as ISaveAwareMatrixRuleBehavior)?.OnSave(this, matrix);
                    }
                }
                #endregion
                #region Check the data of text merges before save
                if (ElementAttribute.Contains(ElementType.TextMerge))
                {
                    // Text merges only record their behavior type. No save hook is called for
                    // them.
                    var textMerge = (Design.Text.AbstractTextMerge)ObjectGraphSerializer.Deserialize(this.data, ReferenceUpdatePolicy.Inherit);
                    var behavior = textMerge.GetTextMergeBehavior();
                    if (behavior != null)
                    {
                        this.BehaviorType = behavior.GetType().FullName;
                    }
                }
                #endregion
            }

            // The map is a list of pairs. Every pair whose value is this id is removed before the
            // new one is added, so each registration keeps one URL and a changed URL replaces the
            // old one. When serviceUrl is empty, any existing pairs are left in place.
            if (!string.IsNullOrEmpty(serviceUrl))
            {
                ElementRegistrationServiceUrlHelper.Instance().ServiceUrlToComponentRegistrationIdMap
                    .RemoveAll(entry => string.Equals(entry.Value, this.componentRegistrationId));
                ElementRegistrationServiceUrlHelper.Instance().ServiceUrlToComponentRegistrationIdMap.Add(
                    new KeyValuePair<string, string>(serviceUrl, this.componentRegistrationId));
            }

            // The payload is dropped once it has been examined, and AfterRead drops it too. Code
            // that needs it later loads it again through GetData.
            this.data = null;

            // State follows the IsInvalid attribute: it becomes the INVALID constant when the
            // attribute is present and null otherwise.
            if (ElementAttribute.Contains(ElementType.IsInvalid))
            {
                State = TorveNor.Design.DataStructure.AbstractDataType.INVALID;
            }
            else
            {
                State = null;
            }
        }

        /// <summary>
        /// Queues at most one owner notification per registration id for as long as that id stays
        /// in modificationNotificationsSent. The id is recorded even when the notification type is
        /// missing or disabled, or when queuing throws, so none of these cases is retried.
        /// </summary>
        private void NotifyOwnerOfChangesToElementRegistration()
        {
            if(DesignerSettings.Instance.NotifyOwnerOnNonOwnerChange)
            {
                if (modificationNotificationsSent == null)
                {
                    modificationNotificationsSent = new List<string>();
                }
                if(!modificationNotificationsSent.Contains(componentRegistrationId))
                {
                    // Send Notification
                    try {
                        // The notification type is looked up by the name "Owner Notification". If
                        // it is missing or disabled, nothing is queued.
                        NotificationType ntype = NotificationService.Instance.GetNotificationTypeByName(UserContextHolder.GetCurrent(), "Owner Notification");
                        if (ntype != null && ntype.Enabled)
                        {
                            string fromEmail = UserContextHolder.GetRootUserContext()?.GetAccount().EmailAddress;

                            NotificationMessage message = new NotificationMessage();
                            message.Subject = EntityName + " modified by " + fromEmail ;
                            StringBuilder sb = new StringBuilder();
                            sb.AppendLine("<html><body>");
                            sb.Append("<p><span>").Append(EntityName).Append(" was modified and you are the owner.</span>");
                            sb.Append("</p>");
                            sb.Append("<p><span>Modified by: </span><span>");
                            sb.Append(fromEmail);
                            sb.Append("</span></p>");
                            sb.Append("<p><span>Comments: </span><span>");
                            sb.Append(LastComment);
                            sb.Append("</span></p>");
                            sb.Append("</body></html>");
                            message.Text = sb.ToString();
                            // ComponentRegistrationId is passed in the asset argument position,
                            // and EntityFolderID is passed as the folder.
                            string assetType = ComponentRegistrationId;
                            ServiceLayer.Services.Notifications.NotificationService.Instance.QueueNotification(
                                UserContextHolder.GetCurrent(),
                                ntype.NotificationTypeID,
                                assetType,
                                EntityFolderID,
                                message);

                        }
                    }
                    catch(Exception ex)
                    {
                        // A failure is logged as a warning and not rethrown, so the save carries
                        // on.
                        log.Warn("Unable to send Change Notification for '" + EntityName + "' to Owner '" + ownerEmail + "' - " + ex.Message);

                    }

                    // This line sits outside the try/catch, so the id is marked as notified
                    // whether or not queuing succeeded.
                    modificationNotificationsSent.Add(componentRegistrationId);
                }
                
            }
        }

        public override void AfterRead()
        {
            this.data = null;

            if (string.IsNullOrEmpty(createdInVersion))
            {
                createdInVersion = "5.0.0.0";
            }
            if (string.IsNullOrEmpty(modifiedInversion))
            {
                modifiedInversion = createdInVersion;
            }

            // Truth tables that carry the generic rule behavior are moved to the truth-table
            // behavior in memory. The change reaches storage only if the entity is saved again.
            if(this.IsTruthTable && this.BehaviorType == typeof(DefaultRuleBehavior).FullName)
            {
                this.BehaviorType = typeof(DefaultTruthTableBehaviour).FullName;
            }
        }

        /// <summary>
        /// Runs after the row is stored. The history folder is made sure of before the history
        /// folder rename and the preview save further down, because both of those use
        /// HistoryFolderID.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            ConfigurationStorageService.PurgeRegistrationsByInputTypeCache();

            // Only forms, flows, reports, pages, rules and truth tables get a history folder, plus
            // any element with a preview waiting to be written.
            if (previewReadData != null || isForm || isEndForm || isFormBackground || isFlow || isAgentFlow || isReport || isPage || isRule || isTruthTable)
            {
                EnsureHistoryFolder();
            }

            // A non-empty ClientEventSessionId means the save came from a UI session, so the
            // element is added to that user's recent list.
            if (!string.IsNullOrEmpty(UserContextHolder.GetRootUserContext().ClientEventSessionId))
            {
                //clientevent exists => user is in the context of a UI => add element to user's recent elements list
                RecentPickedEntityService.Instance.AddMyRecentPickedEntity(UserContextHolder.GetRootUserContext(), this.componentRegistrationId);
            }

            // Each agent receives its own instruction, with a new id, a deadline of now, priority
            // 4 and the element id as data. Every agent is therefore told when an agent or
            // embedded flow or rule changes.
            if (ElementAttribute.ContainsAny(ElementType.AgentFlow, ElementType.AgentRule, ElementType.EmbeddedFlow, ElementType.EmbeddedRule))
            {
                var allAgentFolders = AgentService.Instance.GetAllAgents(new SystemUserContext());

                foreach(var folder in allAgentFolders)
                {
                    ServiceLayer.Agent.AgentInstructions instr = new ServiceLayer.Agent.AgentInstructions();
                    instr.Id = Guid.NewGuid().ToString();
                    instr.EntityName = "Flow-Rule Change " + EntityName;
                    instr.MustBeCompletedBy = DateUtilities.Now();
                    instr.Priority = 4;
                    instr.AgentInstructionHanlderType = "Decisions.Agent.Handlers.ElementChangedHandler";
                    instr.Data = new DataPair[] { new DataPair(ServiceLayer.Agent.AgentInstructionsConstants.ELEMENT_ID, ComponentRegistrationId) };
                    AgentService.Instance.InstructAgent(new SystemUserContext(), folder.FolderID, instr);
                }

            }

            if (IsRule)
            {
                var ruleObj = this.GetObject<Design.Flow.Rule>(false);
                // Multiple-data rules have their generated data structures rebuilt, and
                // hasBeenRefreshed is reset so the rebuilt structures are picked up again.
                if (ruleObj?.RuleType == RuleType.MultipleDataRule)
                {
                    ruleObj.GenerateRuleDataStructures(true);
                    hasBeenRefreshed = false;
                }
            }
            
            ElementDependencyHelper.UpdateDependenciesAsync(this);

            // Caches for this id are cleared. For forms, the caches of every element that depends
            // on the form are cleared too, because those elements may hold cached copies built
            // from it.
            Data.Caching.LocalCaches.ClearCachesOfId(ComponentRegistrationId);

            if (this.isForm)
            {
                var resourceDependency = RenroNix.ModuleResourceDependency.GetDependenciesToObject(this.GetType().FullName, this.ComponentRegistrationId);
                if (resourceDependency.IsNotEmpty())
                {
                    Array.ForEach(resourceDependency.Select(eru => eru.FromEntityId).ToArray(), id =>
                    {
                        Data.Caching.LocalCaches.ClearCachesOfId(id);
                    });
                }
            }

            // The history folder is renamed to "History Folder Of {EntityName}" whenever the names
            // differ. For example, renaming an element to "Invoice" renames its folder to "History
            // Folder Of Invoice" and sends a folder-changed event.
            if (!string.IsNullOrWhiteSpace(HistoryFolderID))
            {
                var historyFolder = ServiceLayer.Utilities.EntityServiceHelper.GetByID(FolderService.Instance, new SystemUserContext(), HistoryFolderID);
                if (historyFolder != null)
                {
                    var folderName =
                        $"History Folder Of {EntityName}";

                    if (historyFolder.EntityName != folderName)
                    {
                        historyFolder.EntityName = folderName;
                        FolderService.Instance.Save(new SystemUserContext(), historyFolder);
                        ClientEventsService.SendEvent(HistoryFolderID, new FolderChangedMessage() { FolderId = HistoryFolderID });
                    }
                }
            }

            // Clients watching the parent folder are told that this id was updated, with no
            // deletions listed.
            if (!string.IsNullOrWhiteSpace(EntityFolderID))
            {
                var folderId = EntityFolderID;
                ClientEventsService.SendEvent(folderId, new FolderEntitiesChangedNotification()
                {
                    FolderId = EntityFolderID,
                    DeletedEntityIDs = new string[0],
                    UpdatedEntityIDs = new[] { ComponentRegistrationId }
                });
            }

            // A pending preview is written to history and its buffers are cleared, so a later save
            // does not write it again. hasPreview is set to true and hasThumbnail is reset to
            // null.
            if (previewReadData != null)
            {
                ConfigurationStorageService.SavePreviewImage(this.componentRegistrationId, UserContextHolder.GetCurrent(), false, HistoryFolderID, null, DateUtilities.Now(), previewReadData, thumbnailData);
                previewReadData = null;
                thumbnailData = null;
                hasPreview = true;
                hasThumbnail = null;
            }

            // JavaScript control elements get their script file regenerated, but only when they
            // have a name.
            if (ElementAttribute.ContainsAny(ElementType.JavaScriptActionControl, ElementType.JavaScriptControlResource, ElementType.JavaScriptDataControl, ElementType.JavaScriptPageControl) && !string.IsNullOrWhiteSpace(EntityName))
            {
                Design.Form.JavaScriptControls.JSControlUtils.UpdateScriptFile(this, true);
            }

            // Flows, rules and matrix rules mark their unit tests "Stale" before running them
            // again. This happens only when HasConfiguratonData is set.
            if (IsFlow || isRule || isMatrixRule)
            {
                //just because you save a registration doesn't mean the element has actually changed, so this is temporarily only enabled for saving entity configuration (aka, flow/rule edits)
                //see ElementRegistrationService.DeleteOrSoftDelete also for similar code
                if (this.HasConfiguratonData)
                {
                    UnitTestHelper.SetUnitTestStateForElementRegistration(this.ComponentRegistrationId, "Stale");
                    UnitTestHelper.RunUnitTestsAfterElementRegistrationSave(componentRegistrationId);
                }
            }

            // System-wide validation issues are refreshed last, after all the other updates.
            ServiceLayer.Utilities.SystemValidation.SystemValidationIssues.Update();
        }

        /// <summary>
        /// Validates flows and rules only; every other element type returns null and its attributes
        /// are left alone. If loading the definition throws, the result is a single breaking
        /// "Unable to load" issue.
        /// </summary>
        internal ValidationIssue[] CheckValidation()
        {
            ValidationIssue[] issues = null;
            var validated = false;
            try
            {
                if (this.ElementAttribute.Contains(ElementType.Flow) || this.ElementAttribute.Contains(ElementType.Rule))
                {
                    validated = true;
                    issues = this.GetValidationIssues();
                }

            }
            catch(Exception ex)
            {
                validated = true;
                issues = new[] { new ValidationIssue(this, "Unable to load", ex.ToString()) {IsBreakingIssue = true} };
            }

            if (validated)
            {
                var newAttributes = this.ElementAttribute.ToList();
                // A non-null result with no Fatal issue clears both flags. A null result or any
                // Fatal issue adds IsInvalid, and HasBreakingIssues is added when any issue is
                // breaking.
                if (issues != null && !issues.Any(v => v.Level == BreakLevel.Fatal))
                {
                    newAttributes.Remove(ElementType.IsInvalid);
                    newAttributes.Remove(ElementType.HasBreakingIssues);
                }
                else
                {
                    if (!newAttributes.Contains(ElementType.IsInvalid))
                        newAttributes.Add(ElementType.IsInvalid);

                    // Add breaking issues element type if there are any breaking issues
                    if (issues?.FirstOrDefault(i => i.IsBreakingIssue) != null  && !newAttributes.Contains(ElementType.HasBreakingIssues))
                        newAttributes.Add(ElementType.HasBreakingIssues);
                }
                // One branch only removes and the other only adds, each with a contains check, so
                // a change in count shows exactly when the attributes changed. For example, [Flow,
                // IsInvalid] with no fatal issues becomes [Flow], the count goes from 2 to 1, and
                // only the two flag columns are stored.
                if (newAttributes.Count != ElementAttribute.Length)
                {
                    ElementAttribute = newAttributes.ToArray();
                    new ORM<ElementRegistration>().Store(this, false, false, "has_breaking_issues", "is_invalid");
                }
            }

            return issues;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // Prefers the cached object for this id and falls back to loading it. An object that
            // is not an IValidationSource gives an empty array.
            var instance = Data.Caching.LocalCaches.GetFromCache(ComponentRegistrationId, ElementAttribute) ?? this.GetObject<IValidationSource>();
            if (instance is IValidationSource source)
                return source.GetValidationIssues();

            return new ValidationIssue[0];
        }

        /// <summary>
        /// Gives the registration a new history folder id when it has none. If no folder with that
        /// id exists, one is created only when the registration row already exists, so a preview of
        /// an unsaved element creates no folder.
        /// </summary>
        private void EnsureHistoryFolder()
        {
            if (string.IsNullOrWhiteSpace(HistoryFolderID))
                HistoryFolderID = Guid.NewGuid().ToString();

            var currUserContext = UserContextHolder.GetCurrent();
            Folder.Folder folder = FolderService.Instance.GetByID(currUserContext, HistoryFolderID);

            if (folder == null)
            {
                //edge case that there is no folder, but this is not a new element?

                if (new ORM<ElementRegistration>().Exists(ComponentRegistrationId))
                {
                    //there is a wild scenario where this function is getting called in a situation where the
                    //'Exists' function returns false it means that you're trying to preview an unsaved element like
                    //happens with element creation as well as import. Like if I type in 'flo' to preview flows and
                    //then do something AFO() etc. Will result in a folder saved in the db but not an element registration (because the element was never saved apparently)
                    FolderService.Instance.CreateHistoryFolderWithId(currUserContext, ComponentRegistrationId, HistoryFolderID, this.GetType().FullName, typeof(HistoryFolderBehavior).FullName);
                }
            }
            else if (folder.SecurityFolderId != EntityFolderID || folder.EntityFolderID != EntityFolderID)
            {
                folder.EntityFolderID = EntityFolderID;
                if (FolderSecurityHelper.SetSecurityFolder(folder))
                    orm.Store(folder, false, false, "security_folder_id");
            }
        }


        /// <summary>
        /// Ensures that the artifact element registration referenced in this child has a name that matches the configured convention.
        /// </summary>
        /// <param name="flow"></param>
        /// <param name="step"></param>
        /// <param name="childId"></param>
        public void EnsureFlowName(Flow flow, FlowStep step, string childId)
        {
            var childReg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), childId);

            // The child name is the flow name and step name joined by an underscore. For example,
            // flow "Order" and step "Approve" give "Order_Approve". The child is saved only when
            // its name differs.
            var childName = $"{flow.Name}_{step.Name}";

            if (childReg.EntityName != childName)
            {
                childReg.EntityName = childName;
                ConfigurationStorageService.Instance.Save(UserContextHolder.GetCurrent(), childReg);
            }
        }

        /// <summary>
        /// Returns a user friendly path. It includes the full path of the folder and name of the element
        /// Example:
        /// Company/Path/ruleName
        /// </summary>
        /// <param name="usercontext"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        private string GetFullPathForApi(AbstractUserContext usercontext, string folderId)
        {
            var folder = FolderService.Instance.GetByID(usercontext, folderId);
            // Returns null when the folder cannot be found in the given user context.
            if (folder == null)
            {
                return null;
            }

            return $"{folder.FullPath}/{Name}";

        }

        /// <summary>
        /// The clone copies the listed properties with HasConfiguratonData forced to false. Input
        /// and output arrays go through ArrayUtilities.Clone, while ElementAttribute is assigned
        /// directly, so the clone and the source share that array.
        /// </summary>
        public object CloneData()
        {
            return new ElementRegistration()
            {
                ComponentRegistrationId = ComponentRegistrationId,
                AdministratorViewOnly = AdministratorViewOnly,
                Archived = Archived,
                ArchivedBy = ArchivedBy,
                ArchivedDate = ArchivedDate,
                ClassName = ClassName,
                ElementAttribute = ElementAttribute,
                EntityDescription = EntityDescription,
                SubElementType = SubElementType,
                EntityName = EntityName,
                HasConfiguratonData = false,
                Hidden = Hidden,
                InputData = ArrayUtilities.Clone(InputData),
                Inputs = ArrayUtilities.Clone(Inputs),
                OutcomeData = ArrayUtilities.Clone(OutcomeData),
                Outputs = ArrayUtilities.Clone(Outputs),
                State = State,
                HasGrouping = HasGrouping,
                HasSubTotals = HasSubTotals,
                HeaderClassName = HeaderClassName,
                HasMatrixDefinition = HasMatrixDefinition,
                Enabled = Enabled,
                BehaviorType = BehaviorType
            };
        }

        /// <summary>
        /// Removes data tied to the deleted element. A failure to remove a report's generated code
        /// is wrapped and rethrown, which stops every later step here. A failure to remove a rule's
        /// data structures is only logged.
        /// </summary>
        public override void AfterDelete()
        {
            if (isReport)
            {
                try
                {
                    Design.Report.ReportServiceGenerator.ReportRemoved(componentRegistrationId);
                }
                catch (Exception ex)
                {
                    throw new LoggedException($"Error removing generated code of report {componentRegistrationId}", ex);
                }
            }

            if (!string.IsNullOrWhiteSpace(EntityFolderID))
            {
                var folderId = EntityFolderID;
                // Clients watching the parent folder are told that this id was deleted, with no
                // updates listed.
                ClientEventsService.SendEvent(folderId, new FolderEntitiesChangedNotification()
                {
                    FolderId = EntityFolderID,
                    DeletedEntityIDs = new[] { ComponentRegistrationId },
                    UpdatedEntityIDs = new string[0]
                });
            }

            if (isRule)
            {
                log.Debug("deleting rule '{0}' phrases", this.ComponentRegistrationId);
                // GLID:6786 delete rule phrases
                ORM<RulePhrase> ruleResultHelper = new ORM<RulePhrase>();

                // Deletes every rule_phrase row whose rule_id equals this registration's id.
                DeleteStatement deleteSqlStringBuilder = new DeleteStatement();

                deleteSqlStringBuilder.TableName = "rule_phrase";

                deleteSqlStringBuilder.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("rule_id", QueryMatchType.Equals, this.ComponentRegistrationId)));

                ruleResultHelper.RunUpdateQuery(deleteSqlStringBuilder);

                if (ShouldGenerateService)
                {
                    // delete the respective class
                    TorveNor.Utilities.CodeGeneration.CodeBucket.CodeBucketHelper.RemoveCodeBucketWithId("GeneratedRuleServices", this.ComponentRegistrationId);
                }

                try
                {
                    var rule = this.CreateObject<Design.Flow.Rule>();
                    rule.RemoveRuleDataStructures();
                }
                catch (Exception ex)
                {
                    log.Warn("error removing datastructures for underlying Rule for ElementRegistration " + this.ComponentRegistrationId + "  " + this.EntityName + " " + ex.ToString());
                }
            }

            if (isPage)
            {
                ORM<PageData> ormPageData = new ORM<PageData>();
                // Every PageData row linked through configuration_storage_id is deleted one at a
                // time.
                var pdList = ormPageData.Fetch(new FieldWhereCondition("configuration_storage_id", QueryMatchType.Equals, ComponentRegistrationId));

                foreach (PageData pd in pdList)
                {
                    ormPageData.Delete(pd);
                }
            }

            // Caches are purged before the base cleanup runs, and system validation is refreshed
            // last.
            ConfigurationStorageService.PurgeRegistrationsByInputTypeCache();
            Data.Caching.LocalCaches.ClearCachesOfId(ComponentRegistrationId);
            base.AfterDelete();

            ServiceLayer.Utilities.SystemValidation.SystemValidationIssues.Update();
        }

        /// <summary>
        /// Blocks deletion while other elements depend on this one. Dependencies whose source is
        /// itself being deleted are ignored, so deleting both together is allowed. Inside an import
        /// session with AllowDeleteDependencies on, the delete goes ahead with a warning; otherwise
        /// it throws a message such as "'X' is used by [A], [B]."
        /// </summary>
        public override void BeforeDelete()
        {
            var deps = RenroNix.ModuleResourceDependency.GetDependenciesToObject(GetType().FullName, this.componentRegistrationId).Where(dep => !DynamicORM.IsBeingDeleted(dep.FromEntityId));
            if (deps.Count() > 0)
            {
                bool allow = ModuleSettingsAccessor<Decisions.DesignerRepository.Client.Service.DesignerRepositorySettings>.GetSettings().AllowDeleteDependencies;

                if (ObjectsImporter.IsInImportSession && allow)
                    log.Warn("'" + EntityName + "' is used by " + string.Join(", ", deps.Select(t => "[" + t.FromEntityName + "]").ToArray()) + " but is being deleted due to repository settings.");
                else
                    throw new BusinessRuleException("'" + EntityName + "' is used by " + string.Join(", ", deps.Select(t => "[" + t.FromEntityName + "]").ToArray()) + ".");
            }

            base.BeforeDelete();

            // After the base checks, the stored flow is deserialized, and every wrapped step that
            // implements IAddedToFlow is told it was removed.
            if (isFlow)
            {
                var flowObject = (Design.Flow.Flow)ObjectGraphSerializer.Deserialize(GetData());
                foreach (var step in flowObject.Steps)
                {
                    if (step.WrappedStep is IAddedToFlow addedStep)
                    {
                        addedStep.RemovedFromFlow();
                    }
                }
            }
        }
    }
}
