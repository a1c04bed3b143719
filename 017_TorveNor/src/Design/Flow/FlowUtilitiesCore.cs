/*
 * Deep-copies designer content (folders, element registrations, defined data structures, enums,
 * pages and expected folder states) into a target folder. It keeps one shared old-id-to-new-id
 * dictionary, newTypeNames, which grows as each copy is made and which CopyProperties uses to
 * rewrite references in the copies. DeepCopyDesignerProject and DeepCopyEntities call the private
 * clone methods to build a list of every stored copy. They then pass that list to
 * AfterEntitiesCloned, which rewrites saved configuration data and regenerates data structure
 * code. The rest are flow helpers: re-homing step-owned ids, brute-force toolbox search, input
 * category naming, filtering flow constants and forcing a single end outcome.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    public static class FlowUtilitiesCore
    {
        /// <summary>
        /// Normally, you store a single flow into folder "fid" as element "fid.stepid"
        /// This checks for mismatch, where we have registration for Folders, but the ID is different than flowId.stepId
        /// </summary>
        /// <param name="idToCheck"></param>
        /// <param name="flowId"></param>
        /// <param name="stepId"></param>
        /// <param name="proposedName"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        public static string ValidateOwnedFlowId(string idToCheck, string flowId, string stepId, string proposedName, string folderId)
        {
            // With no flow id or no step id there is no expected prefix to check against, so the
            // id passes through unchanged.
            if (string.IsNullOrEmpty(flowId) ||string.IsNullOrEmpty(stepId))
                return idToCheck;
            
            // Example: flowId "F" and stepId "S" give "F.S". An idToCheck of "X.Y.rule" is longer
            // and lacks that prefix, so it is a candidate. Ids that are equal in length or shorter
            // are returned as they are.
            string expectedStepToFlowId = flowId + "." + stepId;
            if (idToCheck != null && idToCheck.Length > expectedStepToFlowId.Length
                && !idToCheck.StartsWith(expectedStepToFlowId))
            {
                ORM<ElementRegistration> chegRegORM = new ORM<ElementRegistration>();
                if (chegRegORM.Exists(idToCheck, false, false))
                {
                    // The first expectedStepToFlowId.Length characters are replaced by the
                    // expected prefix. For "X.Y.rule", Substring(3) is ".rule", so newId is
                    // "F.S.rule".
                    string newId = expectedStepToFlowId + idToCheck.Substring(expectedStepToFlowId.Length);
                    // The registration is copied under newId into folderId with proposedName. The
                    // caller receives newId and should use it from then on. If no registration
                    // exists under idToCheck, the id is returned unchanged.
                    ElementRegistrationUtils.Copy(idToCheck, folderId, proposedName, newId);
                    return newId;
                }
            }
            return idToCheck;
        }

        /// <summary>
        /// Per-thread flag that DeepCopyDesignerProject raises for the duration of a project copy.
        /// Code running on the same thread during the copy can read it.
        /// </summary>
        public static ThreadVariable<bool> IsInDeepCopyProcess = new ThreadVariable<bool>("IsInDeepCopyProcess");

        public static string DeepCopyDesignerProject(String projectId, String newName, String newParentFolderId, 
            Dictionary<string, string> newTypeNames = null, string[] excludeFromCopy = null)
        {
            // The flag is raised before the first fetch or store and cleared in the finally block.
            // It is therefore reset even when the copy throws partway through.
            IsInDeepCopyProcess.Value = true;
            try
            {
                ORM<Folder> designerProjectORM = new ORM<Folder>();
                Folder fromFolder = designerProjectORM.Fetch(projectId, false, false);
                if (fromFolder == null)
                    throw new LoggedException("From Folder Not Found");
                if (newTypeNames == null)
                    newTypeNames = new Dictionary<string, string>();
                var entityList = new List<IORMEntity>();
                // Passing null for folderMapping makes CloneFolder start an empty map. newName
                // overrides the root copy's name, but the names of nested folders are left as they
                // are.
                Folder newFolder = CloneFolder(fromFolder, newParentFolderId, entityList, newTypeNames,
                    excludeFromCopy, newName, null);
                // CloneFolder maps the old parent only when a new parent is given, so the parent
                // is set explicitly here. An empty target clears the parent, making the copy
                // top-level. Any other target overwrites whatever CopyProperties produced. In
                // either case the folder is stored a second time.
                if (String.IsNullOrEmpty(newParentFolderId) && newFolder.EntityFolderID != null)
                {
                    newFolder.EntityFolderID = null;
                    newFolder.Store();
                }
                else if (newFolder.EntityFolderID != newParentFolderId)
                {
                    newFolder.EntityFolderID = newParentFolderId;
                    newFolder.Store();
                }
                // Project copies allow any part of an id to be replaced. Configuration references
                // can then be rewritten even when the old id appears inside a longer id.
                AfterEntitiesCloned(entityList, newTypeNames, true);
                return newFolder.FolderID;
            }
            finally
            {
                IsInDeepCopyProcess.Value = false;
            }
        }

        /// <summary>
        /// Copies the given entities straight into folderId. There is no root folder clone, no
        /// exclusion list and a fresh folder map. A null or empty input does nothing. Enums and
        /// data structures are copied only if newTypeNames already holds new ids for them.
        /// </summary>
        public static void DeepCopyEntities(IEnumerable<IORMEntity> entitiesToClone, 
            string folderId, Dictionary<string, string> newTypeNames, 
            bool allowToReplaceAnyPartOfId = false)
        {
            if (entitiesToClone?.Any() != true)
                return;
            var clonedEntities = new List<IORMEntity>();
            CloneEntities(entitiesToClone, folderId, clonedEntities, newTypeNames, new string[0],
                new Dictionary<string, Tuple<string, string>>(), allowToReplaceAnyPartOfId);
            AfterEntitiesCloned(clonedEntities, newTypeNames, allowToReplaceAnyPartOfId);
        }

        /// <summary>
        /// Walks the folder tree depth-first, in fetch order. It collects the ids of defined data
        /// structures and enums and descends into each subfolder. All other entity kinds are
        /// ignored.
        /// </summary>
        public static string[] GetAllDefinedTypes(string folderId)
        {
            var typesIds = new List<string>();
            ORM<EntityHeaderData> entityORM = new ORM<EntityHeaderData>();
            var entities = entityORM.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
            }, false, false);
            foreach (var entity in entities)
            {
                if (entity.GetEntity() is Folder)
                {
                    typesIds.AddRange(GetAllDefinedTypes(entity.Id));
                }
                else if (entity.GetEntity() is DefinedDataStructure)
                {
                    typesIds.Add(entity.Id);
                }
                else if (entity.GetEntity() is EnumDataType)
                {
                    typesIds.Add(entity.Id);
                }
            }

            return typesIds.ToArray();
        }

        // when you copy a Folder
        private static Folder CloneFolder(Folder fromFolder, String newParentFolderId, List<IORMEntity> entityList,
            Dictionary<string, string> newTypeNames, string[] excludeFromCopy, 
            string newName, 
            Dictionary<string, Tuple<string, string>> folderMapping)
        {
            if (newTypeNames == null)
                newTypeNames = new Dictionary<string, string>();
            if (folderMapping == null)
                folderMapping = new Dictionary<string, Tuple<string, string>>();
            // folderMapping can preassign both the id and the name of this folder. CloneEntities
            // fills it for the extension folders of the data structures it copies.
            string newGuid = null;
            string newName2 = null;
            if (folderMapping.ContainsKey(fromFolder.FolderID))
            {
                newGuid = folderMapping[fromFolder.FolderID].Item1;
                newName2 = folderMapping[fromFolder.FolderID].Item2;
            }
            if (newGuid == null)
                newGuid = SequentialGuid.NewGuid().ToString();

            // The old-to-new folder id is recorded before CopyProperties runs. This is the only
            // way newGuid reaches the copy, because FolderID is never assigned directly, and it
            // also lets self-references in the copied properties point at the new folder.
            newTypeNames[fromFolder.FolderID] = newGuid;
            if (!String.IsNullOrEmpty(newParentFolderId) && fromFolder.EntityFolderID != null)
                newTypeNames[fromFolder.EntityFolderID] = newParentFolderId;
            Folder newFolder = new Folder();
            // The copy joins the shared result list before it is stored. AfterEntitiesCloned later
            // sees it with the entities cloned beneath it.
            entityList.Add(newFolder);
            DataUtilities.CopyProperties(fromFolder, newFolder, true, true, newTypeNames);

            // When both are set, the explicit newName wins over the name from folderMapping,
            // because it is applied last.
            if (!String.IsNullOrEmpty(newName2))
                newFolder.EntityName = newName2;
            if (newName != null)
                newFolder.EntityName = newName;

            // The copy is stored before its tags are cloned and before its children are read and
            // cloned into it.
            newFolder.Store();
            TaggingService.CloneTags(fromFolder, newFolder);

            ORM<EntityHeaderData> entityOrm = new ORM<EntityHeaderData>();
            EntityHeaderData[] entities = entityOrm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, fromFolder.FolderID)
            }, false, false);
            List<IORMEntity> entitiesToClone = new List<IORMEntity>();
            foreach (var e in entities)
            {
                if (excludeFromCopy != null && excludeFromCopy.Contains(e.Id))
                    continue;

                // The copy itself is skipped if it shows up among the source's children, which can
                // happen when it was stored inside the folder being read. Copying it would recurse
                // into the copy.
                if (!newFolder.FolderID.Equals(e.Id)) // don't copy child folder
                {
                    var ent = e.GetEntity();
                    // Header rows whose entity cannot be loaded are skipped without error.
                    if (ent == null)
                        continue;
                    entitiesToClone.Add(ent);
                }
            }
            CloneEntities(entitiesToClone, newFolder.FolderID, entityList, newTypeNames, excludeFromCopy, folderMapping);
            return newFolder;
        }

        /// <summary>
        /// Buckets the entities by type and clones them in a fixed order. Enums come first, then
        /// data structures and their members, then element registrations, then subfolders, then
        /// pages and expected folder states. Later steps see the id mappings added by earlier ones.
        /// Entities of any other type, and history or unit-test folders, are dropped.
        /// </summary>
        private static void CloneEntities(IEnumerable<IORMEntity> entitiesToClone, 
            String newFolderId, List<IORMEntity> clonedEntities,
            Dictionary<string, string> newTypeNames, string[] excludeFromCopy,
            Dictionary<string, Tuple<string, string>> folderMapping,
            bool allowToReplaceAnyPartOfId = false)
        {
            if (folderMapping == null)
                folderMapping = new Dictionary<string, Tuple<string, string>>();
            List<ElementRegistration> elementRegistrations = new List<ElementRegistration>();
            List<DefinedDataStructure> ddsDataTypes = new List<DefinedDataStructure>();
            List<EnumDataType> enumDataTypes = new List<EnumDataType>();
            List<Folder> folders = new List<Folder>();
            List<AbstractEntity> otherEntityTypes = new List<AbstractEntity>();

            foreach (var entity in entitiesToClone)
            {
                if (entity is ElementRegistration)
                    elementRegistrations.Add(entity as ElementRegistration);
                else if (entity is DefinedDataStructure)
                    ddsDataTypes.Add(entity as DefinedDataStructure);
                else if (entity is EnumDataType)
                    enumDataTypes.Add(entity as EnumDataType);
                else if (entity is Folder f && IncludeFolderInDeepCopy(f))
                    folders.Add(f);
                else if (entity is PageData || entity is ExpectedFolderState)
                    otherEntityTypes.Add(entity as AbstractEntity);
            }

            foreach (var eoum in enumDataTypes)
            {
                // An enum is copied only when newTypeNames already gives it a new id. Unmapped
                // enums are left out of the copy.
                if (newTypeNames.ContainsKey(eoum.GetPrimaryKeyValue(false)))
                {
                    string nid = newTypeNames[eoum.GetPrimaryKeyValue(false)];
                    EnumDataType clone = eoum.CreateCopy(nid, newFolderId, newTypeNames);
                    clone.Store();
                    TaggingService.CloneTags(eoum, clone);
                    clonedEntities.Add(clone);
                }
            }
            var mapDdsOldToDdsNew = new Dictionary<DefinedDataStructure, DefinedDataStructure>();
            foreach (DefinedDataStructure entity in ddsDataTypes)
            {
                if (newTypeNames.ContainsKey(entity.GetPrimaryKeyValue(false)))
                {
                    string nid = newTypeNames[entity.GetPrimaryKeyValue(false)];
                    DefinedDataStructure clone = null;
                    // A structure with an extension folder reserves a new id and name for that
                    // folder in folderMapping. Example: nid "App.Types.Customer" gives "Customer
                    // Configuration". When that folder is cloned later in this call, through the
                    // same map, CloneFolder uses this id and name.
                    if (entity.ExtensionFolderId != null)
                    {
                        string newGuid = SequentialGuid.NewGuid().ToString();
                        string folderName = nid.Split('.').Last() + " Configuration";
                        folderMapping[entity.ExtensionFolderId] = new Tuple<string, string>(newGuid, folderName);

                        clone = entity.CreateCopy(nid, newFolderId, newTypeNames, newGuid);
                    }
                    else
                    {
                        clone = entity.CreateCopy(nid, newFolderId, newTypeNames);
                    }

                    clone.Store();
                    TaggingService.CloneTags(entity, clone);
                    clonedEntities.Add(clone);
                    mapDdsOldToDdsNew[entity] = clone;
                }
            }

            // A second pass runs once every structure copy is stored. It rebuilds each copy's
            // members from the source members, giving each member a fresh id so that no member id
            // is shared with the source, and then stores the copy again.
            foreach (var pair in mapDdsOldToDdsNew)
            {
                var lst = new List<DefinedDataTypeDataMember>();
                foreach (var dm in pair.Key.Children)
                {
                    var newDM = new DefinedDataTypeDataMember();
                    DataUtilities.CopyProperties(dm, newDM, true, true, newTypeNames);
                    newDM.Id = SequentialGuid.NewGuid().ToString();
                    lst.Add(newDM);
                }
                pair.Value.Children = lst.ToArray();
                pair.Value.Store();
            }

            // Registrations are sorted by id length, shortest first, so "F.S" is cloned before
            // "F.S.rule". Each clone adds its mapping to newTypeNames, so mappings for shorter ids
            // are present when longer ids are replaced.
            elementRegistrations.Sort((registration, elementRegistration) =>
                registration.ComponentRegistrationId.Length.CompareTo(elementRegistration.ComponentRegistrationId.Length));

            foreach (ElementRegistration er in elementRegistrations)
            {
                var newElement = CloneElementRegistration(er, newFolderId, newTypeNames, allowToReplaceAnyPartOfId);
                clonedEntities.Add(newElement);
            }

            foreach (Folder f in folders)
            {
                var extensionData = f.ExtensionData as EntityActionsFolderExtention;
                // A folder is cloned unless it is an entity-actions extension folder whose
                // TypeName has no entry in newTypeNames. Folders belonging to types that are not
                // being copied are skipped.
                if (extensionData == null || String.IsNullOrEmpty(extensionData.TypeName) || newTypeNames.ContainsKey(extensionData.TypeName))
                    CloneFolder(f, newFolderId, clonedEntities, newTypeNames, excludeFromCopy, null, folderMapping);
            }

            foreach (var entity in otherEntityTypes)
            {
                // Pages and expected folder states are copied generically. A new instance is
                // created through the parameterless constructor, and every property except the
                // primary key is copied. Leaving out the key stops the clone from carrying the
                // source's key.
                BaseORMEntity newEntity = Activator.CreateInstance(entity.GetType()) as BaseORMEntity;

                var dmA = DataUtilities.GetDataMemberAccessorsForClass(entity.GetType())
                    .FirstOrDefault(d => d.GetCustomAttribute<ORMPrimaryKeyFieldAttribute>(true) != null);
                // A type with no member marked as the primary key aborts the copy with a
                // LoggedException. Entities stored before this point stay stored.
                if (dmA == null)
                    throw new LoggedException("could not find primary key attribute");

                DataUtilities.CopyProperties(entity, newEntity, true, true, newTypeNames, new[]{dmA.Name});


                if (newEntity is AbstractFolderEntity)
                    (newEntity as AbstractFolderEntity).EntityFolderID = newFolderId;
                newEntity.Store();
                if (newEntity is AbstractEntity)
                    TaggingService.CloneTags(entity, newEntity as AbstractEntity);
                clonedEntities.Add(newEntity);
            }
        }

        /// <summary>
        /// Runs only after the whole traversal, so newTypeNames then holds every mapping, including
        /// those for entities cloned after a given registration. Each cloned registration's
        /// configuration data is read under the clone's id, its references are rewritten, its data
        /// id is reset and it is saved back.
        /// </summary>
        private static void AfterEntitiesCloned(IEnumerable<IORMEntity> allEntities,
            Dictionary<string, string> newTypeNames, bool allowToReplaceAnyPartOfId)
        {
            foreach (var elementRegistration in allEntities.OfType<ElementRegistration>())
            {
                if (elementRegistration.HasConfiguratonData)
                {
                    var data = ConfigurationStorageService.Instance.GetConfigurationData(new SystemUserContext(),
                        elementRegistration.ComponentRegistrationId);
                    data = WritableHelper.ReplaceReferences(data, newTypeNames, elementRegistration, allowToReplaceAnyPartOfId);

                    elementRegistration.ResetConfigDataId();
                    ConfigurationStorageService.Instance.SetConfigurationData(new SystemUserContext(),
                        elementRegistration.ComponentRegistrationId, data);
                }
            }

            // Data structure code buckets are regenerated once per copy, and only if at least one
            // data type was cloned.
            if (allEntities.OfType<AbstractDataType>().Any())
            {
                DataStructureService.UpdateDataStructureCodeBuckets();
            }
        }


        private static ElementRegistration CloneElementRegistration(ElementRegistration er, String newFolderId,
            Dictionary<string, string> newTypeNames, bool allowToReplaceAnyPartOfId)
        {
            ElementRegistration newER = new ElementRegistration();
            // The registration id, history folder and data id are excluded from the copy. They are
            // set freshly below or stay unset, instead of pointing at the source.
            DataUtilities.CopyProperties(er, newER, true, true, newTypeNames, new string[]
            {
                "componentRegistrationId", "historyFolderID", "componentRegistrationDataId"
            });

            // The new id is derived by mapping the old one through newTypeNames. When no mapping
            // applies, a fresh sequential GUID is used. The result is then recorded as a mapping
            // for longer ids cloned later.
            newER.ComponentRegistrationId = WritableHelper.TryToReplaceId(er.ComponentRegistrationId, newTypeNames,
                                             false, allowToReplaceAnyPartOfId)
                                         ?? SequentialGuid.NewGuid().ToString();
            newER.EntityFolderID = newFolderId;
            newTypeNames[er.ComponentRegistrationId] = newER.ComponentRegistrationId;

            List<DataDeclaration> tmpDataDeclarations = new List<DataDeclaration>();
            // Inputs, output scenarios and each scenario's data outputs are rebuilt as new objects
            // with their own ids excluded. The copy therefore shares no declaration objects or ids
            // with the source.
            foreach (DataDeclaration io in er.Inputs)
            {
                DataDeclaration inputData = new DataDeclaration();
                DataUtilities.CopyProperties(io, inputData, true, true, newTypeNames, new string[]
                {
                    "dataDeclarationId"
                });
                tmpDataDeclarations.Add(inputData);
            }
            newER.Inputs = tmpDataDeclarations.ToArray();

            List<OutputScenario> tmpOutputDeclarations = new List<OutputScenario>();
            foreach (OutputScenario os in er.Outputs)
            {
                OutputScenario outputScenario = new OutputScenario();
                DataUtilities.CopyProperties(os, outputScenario, true, true, newTypeNames, new string[]
                {
                    "outputScenarioId"
                });
                tmpDataDeclarations = new List<DataDeclaration>();
                foreach (DataDeclaration io in os.DataOutputs)
                {
                    DataDeclaration outputData = new DataDeclaration();
                    DataUtilities.CopyProperties(io, outputData, true, true, newTypeNames, new string[]
                    {
                        "dataDeclarationId"
                    });
                    tmpDataDeclarations.Add(outputData);
                }
                outputScenario.DataOutputs = tmpDataDeclarations.ToArray();

                tmpOutputDeclarations.Add(outputScenario);
            }
            newER.Outputs = tmpOutputDeclarations.ToArray();
            // The registration is stored first. Its tags, stored data and unit tests are copied
            // onto it afterwards.
            newER.Store();
            TaggingService.CloneTags(er, newER);

            if (er.GetData(false) != null)
                newER.SetData(er.GetData(false));
            var units = UnitTestHelper.GetUnitTests(er);
            if (units != null && units.Length > 0)
            {
                foreach (var u in units)
                    UnitTestHelper.CopyTo(u, newER);
            }
            return newER;
        }

        /// <summary>
        /// History folders and unit-test folders are never deep-copied.
        /// </summary>
        /// <summary>
        /// Searches a rule step factory that has no search of its own: walks all its categories
        /// from the root and returns the steps whose label contains the search string (ignoring
        /// case); an empty search string returns every step.
        /// </summary>
        public static IEnumerable<FlowStepToolboxInformation> ForceSearchStepsInformation(this IRuleStepFactory factory, string ruleId, DataDescription data, string folderId, string searchString)
        {
            // Results collect into one list shared by every level of the recursive walk.
            List<FlowStepToolboxInformation> found = new List<FlowStepToolboxInformation>();
            ForceSearchStepsInformation(factory, new string[0], ruleId, data, folderId, searchString, found);
            return found;
        }

        private static void ForceSearchStepsInformation(IRuleStepFactory factory, string[] nodes, string ruleId, DataDescription data, string folderId, string searchString, List<FlowStepToolboxInformation> found)
        {
            // Steps at the current category path are checked before its subcategories, so the
            // results come out depth-first. A null step list from the factory counts as empty.
            foreach (FlowStepToolboxInformation step in factory.GetStepsInformation(nodes, ruleId, data, folderId) ?? new FlowStepToolboxInformation[0])
            {
                if (string.IsNullOrEmpty(searchString) || (step.Label ?? string.Empty).IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
                    found.Add(step);
            }
            // An empty path asks for root categories. Otherwise it asks for the subcategories of
            // the path. Example: root "A" leads to path ["A"], and its subcategory "B" leads to
            // ["A","B"].
            string[] categories = nodes.Length == 0 ? factory.GetRootCategories(ruleId, data, folderId) : factory.GetSubCategories(nodes, ruleId, data, folderId);
            foreach (string category in categories ?? new string[0])
            {
                ForceSearchStepsInformation(factory, nodes.Concat(new[] { category }).ToArray(), ruleId, data, folderId, searchString, found);
            }
        }

        private static bool IncludeFolderInDeepCopy(Folder folder)
        {
            // History folders and folders whose behavior is a unit-test folder are excluded from
            // deep copies.
            return !folder.IsHistoryFolder() && !(folder.GetFolderBehavior() is UnitTestFolder);
        }
        
        /// <summary>
        /// Returns true for element registrations, includable folders, enums, defined data
        /// structures and pages. Expected folder states and every other type return false.
        /// </summary>
        public static bool IncludeInDeepCopy(this EntityHeaderData entityHeaderData)
        {
            AbstractEntity entity = entityHeaderData.GetEntity();
            if (entity is ElementRegistration)
                return true;
            if (entity is Folder f && IncludeFolderInDeepCopy(f))
                return true;
            if (entity is EnumDataType)
                return true;
            if (entity is DefinedDataStructure)
                return true;
            if (entity is PageData)
                return true;
            return false;
        }

        // gets called from Design.Flow.Attributes.FlowInput Step
        // so flow inside flow would show "use flow inputs" instead of "mapped data"
        public static string GetInputsCategory(Design.Flow.Flow flow, string stepId)
        {
            // The default is "Inputs". This also applies when no step to edit is found, because
            // the null check on flowStep then fails.
            string category = "Inputs";

            var flowStep = FlowUtilities.GetFlowStepToEditInputs(flow, stepId);
            if (flowStep?.WrappedStep is StartStep)
                category = "Default Inputs";

            return category;
        }

        public static IEnumerable<DataDescription> SkipFlowConstants(this IEnumerable<DataDescription> dataDescriptions)
        {
            // Filtering is lazy: names are tested with Flow.IsConstantName only as the result is
            // enumerated.
            return dataDescriptions.Where(d => !Flow.IsConstantName(d.Name));
        }


        internal static void SetSingleOutcomeWithData(Design.Flow.Flow f, DataDescription[] outputData, string outcomeName = "Done")
        {
            // Keep the single outcome "Done" with the specified data
            FlowStep[] endSteps = f.GetStepsOfType(typeof(EndStep));
            // Every end step whose outcome matches is kept and updated, so several matches all
            // survive. Each other step in the list is removed.
            bool hasDone = false;
            foreach (FlowStep endStep in endSteps)
            {
                if (endStep.WrappedStep is EndStep correctEndStep && correctEndStep.OutcomeName == outcomeName)
                {
                    hasDone = true;
                    // Data definitions are replaced only when the current input data is missing or
                    // differs. An end step that already matches is left untouched.
                    if (correctEndStep.InputData == null ||
                        !correctEndStep.InputData.AreEqualTo(outputData))
                    {
                        correctEndStep.DataDefinitions =
                            outputData.Select(PlaceholderData.Create).ToArray();
                    }
                }
                else
                {
                    f.RemoveStep(endStep);
                }
            }

            // When no end step carries the outcome, one is added at position 500,500 with
            // placeholders for the requested data.
            if (!hasDone)
            {
                f.AddStep(new FlowStep(new EndStep() { OutcomeName = outcomeName,
                    DataDefinitions = outputData.Select(PlaceholderData.Create).ToArray()}){ X = 500, Y = 500});
            }
        }
    }
}
