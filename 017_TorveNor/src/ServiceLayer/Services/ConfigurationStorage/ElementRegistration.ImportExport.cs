/*
 * Builds the export, import, search, image and validation behaviour of an element registration.
 * Much of this work is handed to the definition stored in the registration's configuration data,
 * which is deserialized as needed. Export collects related ORM entities: the history folder,
 * entities found inside the definition, aliases, usages and page personalizations. The import
 * hooks run in order: CheckBeforeImport backs up the stored data, and ImportEntityCompleted writes
 * an "Imported" history comment, which IsModified later reads. ImportEntityCompleted also
 * regenerates services and integration settings, updates dependencies and announces the change on
 * the client event buses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer.Services.Aliases;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration : AbstractFolderEntity, IWritable, ICloneableData, IExportable, IPortable, IImportable, IComparable<ElementRegistration>, IDoNotIndexEntity, IExportAssembly, IPlatformEntityImageProvider, IUpdatableDependencies, IOwnedEntity, ICascadeDeleteEntity, IExportValidation, ISearchContentEntity, IORMEntity, IValidationSource, ICloneEntitiesOnCopy, IIntegrationConfigProvider
	{
        #region IExportable Members

        /// <summary>
        /// Returns the entities that must travel with this registration in an export package. Each
        /// kind of element (flow, rule, report, form, page) adds its own related entities, and the
        /// combined list is then filtered. The entities passed in are never read.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            var outList = new List<IORMEntity>();
            // The history folder is exported only when the registration has one and the designer
            // setting ExportHistoryFolder is on.
            if (HistoryFolderID != null && ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.GetSettings().ExportHistoryFolder)
            {
                var HistoryFolderOrm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                Folder.Folder HistoryFolder = HistoryFolderOrm.Fetch(HistoryFolderID);
                outList.Add(HistoryFolder);
            }

            if (isFlow || isRule || isTruthTable || isMatrixRule)
            {
                // A definition that can't be read is logged and skipped, so a bad configuration
                // blob never stops the rest of the export.
                try
                {
                    byte[] flowData = GetData(false);
                    if (flowData != null)
                    {
                        object definition = ObjectGraphSerializer.Deserialize(flowData, DataGraph.ReferenceUpdatePolicy.Inherit);

                        IExportable flowDef = definition as IExportable;
                        if (flowDef != null)
                        {
                            // A null result from the inner definition is replaced by an empty
                            // array, because AddRange would throw on null.
                            outList.AddRange(flowDef.GetExportEntities(new IORMEntity[0]) ?? new IORMEntity[0]);
                        }
                    }
                }
                catch (Exception e)
                {
                    //continue on
                    log.Warn("Unable to check exports on object {0}", this.EntityName);
                    log.Debug("Unable to check exports on object {0} {1}", this.EntityName, e.ToString());
                }
            }

            if (isFlow)
            {
                var EntityAliasOrm = new ORM<EntityAlias>();
                // Aliases are linked by the entity_id column holding this registration's id.
                var aliases = EntityAliasOrm.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_id", QueryMatchType.Equals, this.componentRegistrationId) });
                if (aliases != null)
                    outList.AddRange(aliases);
            }

            if (isReport && HasConfiguratonData)
            {
                var reportDefinition = this.CreateObject<TorveNor.Design.Report.ReportDefinition>();
                if (reportDefinition != null)
                {
                    outList.AddRange(reportDefinition.GetExportEntities(new IORMEntity[0]));
                }
            }


            if (isForm && HasConfiguratonData)
            {
                // For forms, one exception whose message matches a specific missing-type text is
                // only logged at info level. Any other failure is rethrown, which aborts the
                // export.
                try
                {
                    var design = this.CreateObject<TorveNor.ComponentData.FormSurface>();
                    if (design != null)
                    {
                        outList.AddRange(design.GetExportEntities(new IORMEntity[0]));
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message == "Type 'Silverdark.Designers.Forms.DesignSurface, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null' was not found")
                        log.Info("Cannot export dependent entities of form, when form is designed is silverlight");
                    else
                        throw;
                }
            }

            // For pages, no entities are collected here. The page's child components that match
            // the filter and implement IImportable have their ImportEntityCompleted called
            // instead.
            if (isPage)
            {
                log.Debug("deserializing FormSurface object after import");
                TorveNor.ComponentData.FormSurface Design;
                try
                {
                    Design = this.CreateObject<TorveNor.ComponentData.FormSurface>();
                }
                catch (Exception ex)
                {
                    // Here every deserialization failure is logged and then swallowed. Design
                    // stays null, so the component loop is skipped.
                    if (ex.Message == "Type 'Silverdark.Designers.Forms.DesignSurface, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null' was not found")
                        log.Info("Cannot export page '" + EntityName + "',ID:'" + ComponentRegistrationId + "', when page is designed in Silverlight.");
                    else
                        log.Warn("error deserializing underlying FormSurface for ElementRegistration " + ComponentRegistrationId + "  " + ex.ToString());
                    Design = null;
                }
                if (Design != null)
                {
                    foreach(NorbeTix.UI.Forms.IFormComponent component in Design.FilterChildren(x=>x is NorbeTix.UI.Controls.SilverPart))
                    {
                        (component as IImportable)?.ImportEntityCompleted();
                    }
                }
            }

            if (isFlow
                || isRule
                || isReport
                || isForm
                || isEndForm
                || isPage
                || isMatrixRule)
            {
                // Usages are read under a system context, so the current user's permissions don't
                // limit which dependencies get exported.
                var usages = ConfigurationStorageService.Instance.GetElementUsages(new SystemUserContext(), componentRegistrationId);
                if (usages != null)
                {
                    foreach(var usage in usages)
                    {
                        // Usage types that can't be resolved by full name are skipped. A fetch
                        // that returns null is allowed here, because nulls are filtered out below.
                        Type type = TypeUtilities.FindTypeByFullName(usage.UsesTypeName, true);
                        if (type != null)
                        {
                            IORMEntity entity = orm.Fetch(type, usage.UsesId);
                            outList.Add(entity);
                        }

                    }
                }
            }



            if (isPage)
            {
                var personalizations = TorveNor.Design.Page.Personalization.PersonalizationService.Instance.LoadAllForPage(new SystemUserContext(), EntityFolderID, ComponentRegistrationId);
                outList.AddRange(personalizations);
            }

            
            // Null entries from any source are dropped. After that, the single entity whose
            // primary key equals the flow system-constants key is removed, if present. Only the
            // first match is removed.
            outList = outList.Where(l => l != null).ToList();
            var removeBehaviourData = outList.FirstOrDefault(l => l != null && l.GetPrimaryKeyValue() == "TorveNor.Design.Flow.FlowSystemConstants");
            if (removeBehaviourData != null)
                outList.Remove(removeBehaviourData);

            return outList.ToArray();
        }

        #endregion


        #region IImportable Members

        /// <summary>
        /// Intentionally empty; the post-import work for this type happens in
        /// ImportEntityCompleted.
        /// </summary>
        public void ImportCompleted()
        {
            
        }
        /// <summary>
        /// Adds a "Modified" comment to the history folder after an edit. If no history folder id
        /// is set, nothing is recorded.
        /// </summary>
        public void EditCompleted()
        {
            if (String.IsNullOrEmpty(HistoryFolderID))
                return;
            EnsureHistoryFolder();

            // By default the comment name is "<Name> Modified" and the description holds the name
            // and the current time.
            var comment = new Comment.Comment()
            {
                CommentName = String.Format("{0} {1}", Name, "Modified"),
                CommentDescription = String.Format("{0} has been modified on {1}", Name, DateUtilities.Now()),
                DoNotIndexContent = true,
            };
            if (ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.GetSettings().HideModificationCommentsInHistory)
            {
                comment.Hidden = true;
            }

            // SaveCommentDescription is a one-time override of the description. It is cleared
            // after use, so the next edit falls back to the default text.
            if (SaveCommentDescription != null)
            {
                comment.CommentDescription = SaveCommentDescription;
                SaveCommentDescription = null;
            }

            CommentService.Instance.AddComment(UserContextHolder.GetCurrent(), HistoryFolderID, comment);
        }
        /// <summary>
        /// Reports whether the registration was changed after its last import. It does this by
        /// looking at the newest history comment.
        /// </summary>
        public bool IsModified()
        {
            if (String.IsNullOrEmpty(HistoryFolderID))
                return false;
            var comments = CommentService.Instance.GetFolderComments(new SystemUserContext(), HistoryFolderID);
            if (comments == null || comments.Length == 0)
                return false;
            else
            {
                // Comments are sorted by creation date, and the last one is taken. For example, if
                // the comments are "Imported" and then "Modified", the result is true. If
                // "Imported" is the newest, or the only comment, the result is false.
                var lastModification = comments.OrderBy(c => c.CreatedOnDate).LastOrDefault();
                if (lastModification == null)
                    return false;
                if (String.Equals(lastModification.CommentName, "Imported"))
                    return false;
                
                return true;
            }
        }

        /// <summary>
        /// Runs after an imported registration has been stored. It logs the import in the history
        /// folder and rebuilds what depends on the definition. Then it updates integration settings
        /// and dependencies and sends change events.
        /// </summary>
        public void ImportEntityCompleted()
        {
            EnsureHistoryFolder();
            // The history folder is ensured first. The comment is added only if that folder really
            // exists, so a missing folder skips the history entry without failing the import.
            if (FolderService.Instance.Exists(new SystemUserContext(), HistoryFolderID))
            {
                // The comment name "Imported" is the exact value IsModified tests for, so the two
                // must stay in step.
                var comment = new Comment.Comment()
                {
                    CommentName = "Imported",
                    CommentDescription = String.Format("{0} has been imported at {1}", Name, DateUtilities.Now()),
                    DoNotIndexContent = true,
                };
                CommentService.Instance.AddComment(UserContextHolder.GetCurrent(), HistoryFolderID, comment);
            }
            // behaviorSettings holds whichever definition was deserialized below, either report,
            // flow or rule. The integration and HTTP-method steps reuse it instead of reading the
            // data again.
            object behaviorSettings = null;
            if (isReport)
            {
                log.Debug("deserializing ReportDefinition object after import");
                TorveNor.Design.Report.ReportDefinition def;
                try
                {
                    def = this.CreateObject<TorveNor.Design.Report.ReportDefinition>();
                }
                catch (Exception ex)
                {
                    log.Warn("error deserializing underlying ReportDefinition for ElementRegistration " + ComponentRegistrationId + "  " + ex.ToString());
                    def = null;
                }
                if (def != null)
                {
                    behaviorSettings = def;
                    log.Debug("regenerating report datatypes/services if needed");
                    // Report structures and services are regenerated only when the report exposes
                    // a run API, a run step or snapshots.
                    if (def.GenerateRunApi || def.GenerateRunStep || def.EnableSnapshot)
                    {
                        def.NeedUpdateStructure = true;
                        TorveNor.Design.Report.ReportServiceGenerator.ReportUpdated(def, this.ComponentRegistrationId);
                        def.AfterSave();
                    }
                    // Any stored or cached copy of the report definition is dropped, so viewers
                    // pick up the imported version.
                    if (!String.IsNullOrEmpty(def.RegistrationID))
                    {
                        TorveNor.Design.Report.Service.Comunication.ReportViewContext.RemoveStoredReportDefinition(def);
                        TorveNor.Design.Report.Service.Utils.ReportHelper.InvalidateCachedReportDefinition(def);
                    }
                }
            }

            if (isFlow)
            {
                log.Debug("deserializing Flow object after import");
                TorveNor.Design.Flow.Flow def;
                try
                {
                    def = this.CreateObject<TorveNor.Design.Flow.Flow>();
                }
                catch (Exception ex)
                {
                    log.Warn("error deserializing underlying Flow for ElementRegistration " + ComponentRegistrationId + "  " + ex.ToString());
                    def = null;
                }
                try
                {
                    // The deserialized flow's folder is set to this registration's folder before
                    // any service is generated from it.
                    if (def != null)
                        def.FolderId = EntityFolderID;// put in the correct folder
                    if (def != null && def.GenerateService)
                    {
                        var generator = new TorveNor.Design.Flow.FlowServiceGenerator(ComponentRegistrationId);
                        generator.GenerateService();
                    }
                    if (def != null)
                    {
                        behaviorSettings = def;
                        if(this.ExtensionData != null)
                        {
                            (this.ExtensionData as IImportable)?.ImportEntityCompleted();
                        }
                        // Each custom-form step that asks for its own service gets one, but only
                        // when service-generation validation reports no issues. Steps whose
                        // wrapped step implements IImportable are notified whether or not a
                        // service was generated.
                        var formSteps = def.GetStepsOfType(typeof(TorveNor.Design.Flow.CoreSteps.AbstractCustomFormStep));
                        if (formSteps != null)
                        {
                            if (formSteps.Length > 0)
                            {
                                foreach (var step in formSteps)
                                {
                                    var formStep = step.WrappedStep as TorveNor.Design.Flow.CoreSteps.AbstractCustomFormStep;
                                    if (formStep != null)
                                    {
                                        if (formStep.GenerateServiceForStep)
                                        {
                                            var validationResults = new List<ValidationIssue>();
                                            TorveNor.Design.Flow.CoreSteps.AbstractCustomFormStep.DoServiceGenerationValidation(formStep, validationResults);
                                            if (validationResults.Count == 0)
                                            {
                                                TorveNor.Design.Flow.CoreSteps.AbstractCustomFormStep.GenerateService(formStep);
                                            }
                                        }
                                    }

                                    if (step.WrappedStep is IImportable)
                                    {
                                        (step.WrappedStep as IImportable).ImportEntityCompleted();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("error creating service for underlying Flow for ElementRegistration " + ComponentRegistrationId + "  " + EntityName + " " + ex.ToString());
                }
            }


            if (isRule)
            {
                log.Debug("deserializing Rule object after import");
                TorveNor.Design.Flow.Rule def;
                try
                {
                    def = this.CreateObject<TorveNor.Design.Flow.Rule>();
                }
                catch (Exception ex)
                {
                    log.Warn("error deserializing underlying rule for ElementRegistration " + ComponentRegistrationId + "  " + ex.ToString());
                    def = null;
                }
                try
                {
                    if (def != null)
                    {
                        if (def.GenerateService)
                        {
                            var generator = new TorveNor.Design.Flow.RuleServiceGenerator(ComponentRegistrationId, false);
                            generator.GenerateService();
                        }

                        // Rule data structures are regenerated after every rule import, whether or
                        // not a service is generated.
                        def.GenerateRuleDataStructures(false);

                        behaviorSettings = def;
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("error creating service for underlying Rule for ElementRegistration " + ComponentRegistrationId + "  " + EntityName + " " + ex.ToString());
                }

            }
            
            // When REST calls are allowed but the integration type is None, default integration
            // settings are applied. They are then copied onto this entity's fields and written
            // back into its stored data. If no definition was deserialized above, the integration
            // provider is fetched from the stored object.
            if (allowRESTAPICalls)
            {
                if (behaviorSettings == null)
                {
                    behaviorSettings = this.GetObject<IIntegrationConfigProvider>(false);
                }

                if (behaviorSettings is IIntegrationConfigProvider config && config.IntegrationType == IntegrationType.None)
                {
                    ElementRegistrationUtils.SetDefaultIntegrationConfig(config);

                    // Since some of the helper functions below don't set the 
                    // behavior values, ensure that the ORM object has the data
                    try
                    {
                        // Failures while writing back are logged only, so the entity keeps its old
                        // data.
                        this.IntegrationType = config.IntegrationType;
                        this.ServiceDataFormat = config.ServiceDataFormat;
                        this.SetData(WritableHelper.Write(config));
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, $"The configuration data for {this.Name} was not updated.");
                    }
                } // end set default integration config

            }
          
            
            // Unsupported HTTP methods are removed from both the entity and the configuration
            // object. The configuration is then serialized back into the entity's data.
            if (configureHttpMethods)
            {
                if (behaviorSettings == null)
                {
                    behaviorSettings = this.GetObject<IIntegrationConfigProvider>(false);
                }

                if (behaviorSettings is IIntegrationConfigProvider)
                {
                    IIntegrationConfigProvider config = behaviorSettings as IIntegrationConfigProvider;
                    ElementRegistrationUtils.RemoveUnsupportedHttpMethods(this);
                    ElementRegistrationUtils.RemoveUnsupportedHttpMethods(config);

                    // Since some of the helper functions below don't set the 
                    // behavior values, ensure that the ORM object has the data
                    try
                    {
                        this.SetData(WritableHelper.Write(config));
                    }
                    catch (Exception ex)
                    {
                        log.Warn(ex, $"The configuration data for {this.Name} was not updated.");
                    }
                }

            }

            // Dependencies are updated after the definition and data changes above have been made.
            ElementDependencyHelper.UpdateDependenciesAsync(this);
            
            // The event carries the registration id and the modification time in ticks, so
            // listeners can recognise stale data.
            ElementRegistrationChanged registrationEvent = new ElementRegistrationChanged()
            {
                RegistrationId = ComponentRegistrationId,
                Timestamp = ModifiedDate.Ticks
            };

            // Unit tests tied to rules, matrix rules and flows are processed after import, but
            // only when the behavior type provides them.
            if (this.IsRule || this.isMatrixRule || this.IsFlow)
            {
                (this.GetBehaviorType() as IUnitTestsProvider)?.ProcessAfterImport(this);
            }
            
            // The same change event is sent on the general bus and the per-instance bus.
            ClientEventsService.SendEvent("ConfigurationStorageBus", registrationEvent);

            InstanceAwareClientEventHelper.SendEvent(
                                              "ConfigurationStorageBus.FOR_INSTANCE",
                                              registrationEvent, false);
        }

        /// <summary>
        /// Runs before an import overwrites this registration. It saves a backup of the existing
        /// stored data.
        /// </summary>
        public void CheckBeforeImport()
        {
            // Copy the old data into a backup

           
            try
            {
                // A backup is created only when a stored registration with this id already exists
                // and the old data id is set. The id is cleared afterwards, so a repeated call
                // makes no second backup. Any failure is logged, and the import continues without
                // a backup.
                var configEntity = Fetch<ElementRegistration>(this.ComponentRegistrationId);
                if(configEntity != null && (!String.IsNullOrEmpty(this.oldComponentConfigDataID)))
                {
                    ElementRegistrationBackup.CreateBackup(new SystemUserContext(),
                        this,
                        $"Backup before Importing {DateTime.Now}", null, null,
                        this.oldComponentConfigDataID);

                    this.oldComponentConfigDataID = null;
                }
            }
            catch (Exception ex)
            { 
                log.Warn(ex, $"Error before importing the ElementRegistration for Name: {EntityName}, ID: {ComponentRegistrationId}");
            }
        }
        #endregion

        #region IORMEntity Members

        /// <summary>
        /// Active entities (neither archived nor hidden) are indexed at the primary search level.
        /// Other entities use the base level.
        /// </summary>
        public override TextSearchLevel GetTextSearchLevel()
        {
            return (!Archived && !Hidden) ? TextSearchLevel.Primary : base.GetTextSearchLevel();
        }
        #endregion


        #region IInterfaceTypeMarshaler Members

        /// <summary>
        /// Returns the behavior object for this registration and caches it in a field for later
        /// calls.
        /// </summary>
        public object GetBehaviorType()
        {
            if (elementRegistrationBehaviorType != null)
                return elementRegistrationBehaviorType;

            // With no behavior type name, the element type's default behavior is created. If there
            // is no default type, the field stays null and the lookup is repeated on the next
            // call.
            if (string.IsNullOrEmpty(BehaviorType))
            {
                Type defaultType = this.GetBasicElementType().GetDefaultBehaviorType();
                if (defaultType != null)
                    elementRegistrationBehaviorType = Activator.CreateInstance(defaultType);
            }
            else
            {
                Type type = TypeUtilities.FindTypeByFullName(
                    BehaviorType, false);
                // A named behavior type that can't be found is an error and throws, rather than
                // falling back to the default.
                if (type == null)
                    throw new LoggedException(string.Format(
                        "Cannot find rule behavior type '{0}'.", BehaviorType));
                elementRegistrationBehaviorType = Activator.CreateInstance(type);
            }

            return elementRegistrationBehaviorType;
        }


        /// <summary>
        /// Orders registrations by elementOrder. other must not be null.
        /// </summary>
        public int CompareTo(ElementRegistration other)
        {
            return this.elementOrder.CompareTo(other.elementOrder);
        }
        #endregion




        #region IExportAssembly Members

        /// <summary>
        /// Combines the assemblies reported by the base class with those the deserialized
        /// configuration needs. Assemblies from the configuration are added only if not already in
        /// the list.
        /// </summary>
        public override ExportAssemblyDependency[] GetAssemblyDependencies()
        {
            var assemblies = new List<Assembly>();
            assemblies.AddRange(
                (base.GetAssemblyDependencies() ?? new ExportAssemblyDependency[0])
                .Where(bb => bb != null && bb.GetAssembly() != null)
                .Select(bc => bc.GetAssembly())
                .Where(a=> a != null)
            );
            // Any failure while reading the configuration is swallowed. In that case only the base
            // assemblies are returned.
            try
            {
                if (this.HasConfiguratonData)
                {
                    var configuration = ObjectGraphSerializer.Deserialize(data, DataGraph.ReferenceUpdatePolicy.Inherit);
                    var export = configuration as IExportAssembly;
                    if (export != null)
                    {
                        var additional = export.GetAssemblyDependencies();
                        if (additional != null)
                        {
                            foreach(var add in additional)
                            {
                                var addass = add.GetAssembly();
                                if(addass != null && !assemblies.Contains(addass))
                                {
                                    assemblies.Add(addass);
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            // Assemblies for which no dependency can be created are dropped from the result.
            return assemblies.Select(ass => ExportAssemblyDependency.CreateFromAssembly(ass))
                .Where(aa => aa != null)
                .ToArray();
        }

        #endregion

        #region IPlatformEntityImageProvider Members

        /// <summary>
        /// The thumbnail and preview are raw image bytes fetched for the current user.
        /// </summary>
        public ImageInfo GetThumbnailImage()
        {
            return new ImageInfo
            {
                ImageType = ImageInfoType.RawData,
                RawData = ConfigurationStorageService.Instance.GetThumbnail(UserContextHolder.GetCurrent(), this.componentRegistrationId)
            };
        }

        public ImageInfo GetFullImage()
        {
            return new ImageInfo
            {
                ImageType = ImageInfoType.RawData,
                RawData = ConfigurationStorageService.Instance.GetPreviewImage(UserContextHolder.GetCurrent(), this.componentRegistrationId)
            };
        }

        /// <summary>
        /// Designer behaviors supply their own icon. Otherwise the element type's icon is used.
        /// </summary>
        public ImageInfo GetIcon()
        {
            if (GetBehaviorType() is TorveNor.Design.Flow.IDesignerBehavior designer)
                return ElementRegistrationUtils.GetBehaviorIcon(designer.GetType());

            return this.GetBasicElementType().GetIcon();
        }

        #endregion

        #region IExportValidation Members

        /// <summary>
        /// No extra validation data is needed, so an empty array is returned.
        /// </summary>
        public ExportValidationData[] GetExportValidationData()
        {
            return new ExportValidationData[0];
        }

        /// <summary>
        /// Collapses all breaking issues from CheckValidation into one breaking issue that lists
        /// them. Non-breaking issues are not returned, so the result is either empty or has exactly
        /// one entry.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(ExportValidationData[] exportValidationData)
        {
            ValidationIssue[] issues = CheckValidation();

            if (issues == null)
                issues = new ValidationIssue[0];

            List<ValidationIssue> resultIssues = new List<ValidationIssue>();
            var breakingIssues = issues.Where(i => i.IsBreakingIssue);
            if (breakingIssues.Count() > 0)
            {
                resultIssues.Add(new ValidationIssue(this,
                    "Breaking Validation Issue"
                    + System.Environment.NewLine + ValidationIssue.MakeIssuesList(breakingIssues.ToArray()))
                {
                    IsBreakingIssue = true
                });
            }

            ArrayUtilities.IsEmpty(exportValidationData);

            return resultIssues.ToArray();
        }

        #endregion

        #region ISearchContentEntity Members

        [ORMField(typeof(TextFieldConverter))]
        [TorveNor.Design.Properties.PropertyHidden]
        public String SearchContents
        {
            // Builds search text from the split name plus shorter prefixes of each word, down to
            // three characters. For example, if the split name is "Order Entry", the result is
            // "Order Entry Orde Ord Entr Ent". Words of three characters or fewer add no prefixes.
            get
            {
                // generates searchable content based on a tokenized name
                List<String> contentList = new List<String>();
                contentList.Add(EntityName.SplitCamelCaseString());
                foreach (var x in EntityName.SplitCamelCaseString().Split(' '))
                {
                    var partial = x;
                    while (partial.Length > 3)
                    {
                        partial = partial.Substring(0, partial.Length - 1);
                        contentList.Add(partial);
                    }
                }
                return string.Join(" ", contentList.ToArray());
            }
            // The setter ignores values, because the contents are always derived from EntityName.
            set
            {
            }
        }

        #endregion

        #region IPlatformEntity Members

        public override TorveNor.ServiceLayer.Services.EntityDetails.PlatformEntityDetails GetDetails()
        {
            return new TorveNor.ServiceLayer.Services.EntityDetails.ElementRegistrationDetails(this);
        }

        #endregion

        #region ICascadeDeleteEntity Members

        /// <summary>
        /// Cascade delete, undelete and copy-cloning are all handed to the inner configuration
        /// object through the matching interface. Null results pass through as null.
        /// </summary>
        public IORMEntity[] GetEntitiesToDelete()
        {
            return ElementRegistrationUtils.InvokeInnerObjectMethod<ICascadeDeleteEntity, IORMEntity[]>(this,
                interf => interf.GetEntitiesToDelete()?.ToArray());
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            return ElementRegistrationUtils.InvokeInnerObjectMethod<ICascadeDeleteEntity, ILogicalDeleteEntity[]>(this,
                interf => interf.GetEntitiesToUndelete()?.ToArray());
        }

        public IORMEntity[] GetEntitiesToCloneOnCopy()
        {
            return ElementRegistrationUtils.InvokeInnerObjectMethod<ICloneEntitiesOnCopy, IORMEntity[]>(this,
                interf => interf.GetEntitiesToCloneOnCopy()?.ToArray());
        }

        #endregion
    }
}
