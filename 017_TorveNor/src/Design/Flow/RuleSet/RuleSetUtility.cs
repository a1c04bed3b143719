/*
 * Static helpers that answer questions about rule and flow set folders for the rest of the flow
 * set code. They find template or child folder data by walking up the parent chain, and they
 * locate or create the unit test folder for a flow or rule. GatherInitialData builds a recursive
 * tree of elements to run from the folder hierarchy. It uses IsExecutionElement, GetExecutionType
 * and GetPathToFlowSetTemplateFolder, and for hierarchy sets it uses the find-or-create helpers,
 * so gathering data can store new registrations as a side effect. The remaining members map
 * SetElementType values to element kinds and behavior types, and format a text summary of results.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Decisions.FlowSets;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace TorveNor.Design.Flow.RuleSet
{
    public static class RuleSetUtility
    {
        /// <summary>
        /// orm and registrationORM are both ORM&lt;ElementRegistration&gt;; orm is used only by
        /// RerunInterceptRules, which passes RuleSetResultData as an explicit type argument to
        /// Fetch.
        /// </summary>
        private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
        private static ORM<Folder> folderORM = new ORM<Folder>();
        private static ORM<ElementRegistration> registrationORM = new ORM<ElementRegistration>();

        /// <summary>
        /// The folder is dereferenced straight away, so it must exist; the result is null when its
        /// extension data is not FlowSetFolderData.
        /// </summary>
        public static FlowSetFolderData GetForFolder(string folderId)
        {
            return folderORM.Fetch(folderId).ExtensionData as FlowSetFolderData;
        }

        /// <summary>
        /// Returns false for a disabled flow, and for a two-step flow whose start step has no
        /// outbound connection. This rejects the untouched default flow that
        /// GetDataExtensionFlowForFolder creates with an unconnected Start and End step, so
        /// GatherInitialData drops it. Example: Start plus End with no link gives false; the same
        /// pair connected gives true; any enabled flow with three steps gives true.
        /// </summary>
        internal static bool IsFlowValid(Flow flow)
        {
            if (!flow.Enabled) return false;
            if (flow.Steps.Length == 2)
            {
                var steps = flow.GetStepsOfType(typeof(StartStep));
                if (steps != null && steps.Length > 0)
                {
                    var connections = flow.GetOutboundConnectionsFromStep(steps[0]);
                    if (connections == null || connections.Length == 0) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The registration is looked up by the flow's id, while the input list comes from the flow
        /// itself; both feed the shared resolver below.
        /// </summary>
        public static string GetUnitTestFolderForFlow(Flow f)
        {
            var ElementRegistration = registrationORM.Fetch(f.Id);
            return GetUnitTestFolderForReg(f.InputData, ElementRegistration);
        }

        /// <summary>
        /// Reads from whatever folder GetUnitTestFolderForReg resolves, which may trigger the
        /// legacy folder migration or the creation of the hidden unit test folder.
        /// </summary>
        public static UnitTest[] GetUnitTests(ElementRegistration reg)
        {
            return Folder.GetEntitiesInFolder<UnitTest>(GetUnitTestFolderForReg(reg.InputData, reg));
        }

        public static string GetUnitTestFolderForRule(Rule r)
        {
            var ElementRegistration = registrationORM.Fetch(r.Id);
            return GetUnitTestFolderForReg(r.InputData, ElementRegistration);
        }

        /// <summary>
        /// Matrix rules are keyed by MatrixRuleId rather than an Id property when their
        /// registration is fetched.
        /// </summary>
        public static string GetUnitTestFolderForRule(MatrixRule r)
        {
            var ElementRegistration = registrationORM.Fetch(r.MatrixRuleId);
            return GetUnitTestFolderForReg(r.InputData, ElementRegistration);
        }

        /// <summary>
        /// Starts with the folder's own FlowSetTemplateFolderData, then climbs through parents via
        /// GetFolder until a folder carries that data. Returns null once it runs past the root.
        /// Example: a folder two levels below a template folder takes two iterations to find it.
        /// </summary>
        public static FlowSetTemplateFolderData GetDataForFolder(Folder folder)
        {
            var data = folder.ExtensionData as FlowSetTemplateFolderData ?? folder.ExtensionData as FlowSetTemplateFolderData;

            var currentFolder = folder;
            while (data == null)
            {
                currentFolder = currentFolder.GetFolder();
                if (currentFolder == null) return null;
                if (currentFolder.ExtensionData != null && currentFolder.ExtensionData is FlowSetTemplateFolderData)
                    data = currentFolder.GetExtensionData<FlowSetTemplateFolderData>();
            }

            return data;
        }

        /// <summary>
        /// The starting folder itself is never tested; the loop moves to the parent before
        /// checking. Passing a template folder therefore returns the next template folder above it,
        /// or null.
        /// </summary>
        public static Folder GetFlowSetFolder(Folder folder)
        {
            var currentFolder = folder;
            while (currentFolder != null)
            {
                currentFolder = currentFolder.GetFolder();
                if (currentFolder == null) return null;
                if (currentFolder.ExtensionData != null && currentFolder.ExtensionData is FlowSetTemplateFolderData)
                    return currentFolder;
            }

            return null;
        }
        
        /// <summary>
        /// Resolves the unit test folder id for a registration and returns null if it has no folder
        /// or the folder cannot be fetched. Template folders with at least one input use the
        /// configuration history folder of the component instead.
        /// </summary>
        private static string GetUnitTestFolderForReg(DataDescription[] inputs, ElementRegistration reg)
        {
            if (reg == null || string.IsNullOrEmpty(reg.EntityFolderID)) 
                return null;
            
            Folder folder = folderORM.Fetch(reg.EntityFolderID);

            if (folder == null)
                return null;

            if (folder.GetFolderBehavior() is FlowSetTemplateFolderBehavior && inputs != null && inputs.Length > 0)
                return ConfigurationStorageService.Instance.GetHistoryFolder(new SystemUserContext(), reg.ComponentRegistrationId, true);

            string unitTestFolderId = null;
            // A folder with id "abc" may still have a legacy "abc-UnitTests" folder; its tests are
            // moved to "abc.unittestfolder".
            string oldUnitTestFolderId = folder.FolderID + "-UnitTests";
            Folder oldUnitTestFolder = folderORM.Fetch(oldUnitTestFolderId);
            // The legacy folder is renamed and stored, each UnitTest is re-pointed at the new
            // folder and stored, and then the legacy folder is deleted. Because of the delete, the
            // next call finds nothing to migrate and takes the else branch.
            if (oldUnitTestFolder != null)
            {
                oldUnitTestFolder.EntityName = "UnitTests_old";
                oldUnitTestFolder.Store();
                unitTestFolderId = GetUnitTestFolderId(folder.FolderID);
                Array.ForEach(
                    Folder.GetEntitiesInFolder<UnitTest>(oldUnitTestFolderId)
                        .ToArray(), (UnitTest unitTest) =>
                        {
                            unitTest.EntityFolderID = unitTestFolderId;
                            unitTest.Store();
                        });
                oldUnitTestFolder.Delete();
            }
            else
            {
                unitTestFolderId = GetUnitTestFolderId(folder.FolderID);
            }
            return unitTestFolderId;
        }

        /// <summary>
        /// Idempotent: the hidden "Unit Tests" child folder with UnitTestFolder behavior is created
        /// only when the id is absent, and the same computed id is returned either way.
        /// </summary>
        private static string GetUnitTestFolderId(string folderId)
        {
            var id = folderId + ".unittestfolder";
            if (!folderORM.Exists(id, false, false))
            {
                Folder unitTestFolder = new Folder(id,"Unit Tests", folderId)
                {
                    Hidden = true,
                    FolderBehaviorType = typeof(UnitTestFolder).FullName
                };
                unitTestFolder.Store();
            }
            return id;
        }

        /// <summary>
        /// Passes no fallback folder id, so only the registration's own folder is considered; a
        /// missing registration yields null.
        /// </summary>
        public static FlowSetTemplateFolderData GetDataForFlow(Flow f)
        {
            return GetDataForElementRegistration(registrationORM.Fetch(f.Id), null);
        }

        /// <summary>
        /// The registration's EntityFolderID wins, and folderId is used only when it is null. A
        /// child folder with FlowSetFolderBehavior is replaced by its nearest ancestor template
        /// folder. The result is null when the final folder's extension data is not
        /// FlowSetTemplateFolderData.
        /// </summary>
        public static FlowSetTemplateFolderData GetDataForElementRegistration(ElementRegistration reg, string folderId = null)
        {
            if (reg == null) return null;
            if (reg.EntityFolderID == null && folderId == null) return null;
            Folder folder = folderORM.Fetch(reg.EntityFolderID ?? folderId);
            if (folder == null)
                return null;

            if (folder.GetFolderBehavior() is FlowSetFolderBehavior)
                folder = GetFlowSetFolder(folder);

            return folder.ExtensionData as FlowSetTemplateFolderData;
        }

        /// <summary>
        /// The rule's FolderId acts as the fallback when the registration carries no folder.
        /// </summary>
        public static FlowSetTemplateFolderData GetDataForRule(Rule rule)
        {
            return GetDataForElementRegistration(registrationORM.Fetch(rule.Id), rule.FolderId);
        }

        public static FlowSetTemplateFolderData GetDataForRule(MatrixRule rule)
        {
            return GetDataForElementRegistration(registrationORM.Fetch(rule.MatrixRuleId), rule.FolderId);
        }

        /// <summary>
        /// Returns the first non-deleted registration whose behavior type name matches exactly;
        /// subclasses of the behavior do not match. Returns null when none exists.
        /// </summary>
        public static ElementRegistration GetRunFlowElementRegistration(string rulesetFolderId)
        {
            return Folder.GetEntitiesInFolder<ElementRegistration>(rulesetFolderId).FirstOrDefault(er => !er.Deleted && er.BehaviorType == typeof(RunFlowSetFlowBehavior).FullName);
        }

        public static ElementRegistration GetComputeScoringFlow(string rulesetFolderId)
        {
            return Folder.GetEntitiesInFolder<ElementRegistration>(rulesetFolderId).FirstOrDefault(er => !er.Deleted && er.BehaviorType == typeof(ComputeScoringFlowBehavior).FullName);
        }

        /// <summary>
        /// When no run flow registration exists, all flows on the folder's template data are synced
        /// and the lookup is retried once. If it still fails, the result is null.
        /// </summary>
        public static Flow GetRunFlow(string rulesetFolderId)
        {
            var ER = GetRunFlowElementRegistration(rulesetFolderId);
            if (ER == null)
            {
                // The folder is fetched as a generic entity; non-template extension data makes
                // data null, and the null-conditional call then skips the sync.
                var data = AbstractEntity.GetEntityById(rulesetFolderId).ExtensionData as FlowSetTemplateFolderData;
                data?.SyncAllFlows();
                ER = GetRunFlowElementRegistration(rulesetFolderId);
            }

            return ER != null
                ? FlowEngine.LoadFlowByID(ER.ComponentRegistrationId, true, true, false)
                : null;
        }


        /// <summary>
        /// Builds one RuleSetSubsetData node per folder and recurses into flow set subfolders. The
        /// node holds the folder's own executable elements and, for parameterized configs, the
        /// parent folder's elements. Hierarchy configs also get an inclusion rule and a data
        /// augmentation flow. The same config d is passed unchanged to every level.
        /// </summary>
        public static RuleSetSubsetData GatherInitialData(string ruleSetId, RuleSetConfigurationData d)
        {
            if (string.IsNullOrEmpty(ruleSetId))
                throw new Exception("RuleFlowSetId is not set");

            var folder = folderORM.Fetch(ruleSetId);
            if (folder == null)
            {
                // Fallback lookup that uses ruleSetId as both the parent id and the folder name;
                // an exception is thrown only if this also fails.
                folder = FolderService.Instance.GetFolderByParentIDAndName(UserContextHolder.GetCurrent(), ruleSetId, ruleSetId);
                if (folder == null)
                    throw new Exception($"RuleFlowSet Folder {ruleSetId} could not be found, may have been deleted.  Please check in studio and provide name or id of Rule-Flow set that is valid.");
            }

            var currentSubSetRoot = new RuleSetSubsetData(ruleSetId, folder.EntityName);

            FlowSetFolderData folderData = null;
            // Entered when the folder has no template data, or has template data of a
            // non-parameterized type. A parameterized template root therefore adds no elements of
            // its own and contributes only through its children.
            if (!(folder.ExtensionData is FlowSetTemplateFolderData data) || data.FlowSetType != FlowSetTemplateType.Parameterized)
            {
                if (folder.ExtensionData != null && folder.ExtensionData is FlowSetFolderData)
                    folderData = folder.ExtensionData as FlowSetFolderData;

                // Only non-hidden registrations that pass IsExecutionElement are added. Flow
                // parameters are read for the current folder's id.
                currentSubSetRoot.ElementsToRun.AddRange(
                    Folder.GetEntitiesInFolder<ElementRegistration>(folder.FolderID)
                        .Where(e => !e.Hidden && IsExecutionElement(e))
                        .Select(er => new RuleSetElementToRun(
                            er.ComponentRegistrationId,
                            GetExecutionType(er),
                            TaggingService.GetTagsForEntity(er.ComponentRegistrationId, typeof(ElementRegistration).FullName),
                            GetPathToFlowSetTemplateFolder(er.GetFolder()),
                            FlowSetFolderData.GetFlowParams(er.ComponentRegistrationId, folder.FolderID)))
                        );
                // For a parameterized config on a child folder carrying FlowSetFolderData, the
                // parent's elements (EntityFolderID is the parent folder id) are also considered.
                // Their flow parameters are still read against this child folder's id.
                if(folderData != null && d.FlowSetType == FlowSetTemplateType.Parameterized) {
                    foreach (RuleSetElementToRun parentElement in Folder.GetEntitiesInFolder<ElementRegistration>(folder.EntityFolderID)
                        .Where(e => !e.Hidden && IsExecutionElement(e))
                        .Select(er =>  new RuleSetElementToRun(
                            er.ComponentRegistrationId,
                            GetExecutionType(er),
                            TaggingService.GetTagsForEntity(er.ComponentRegistrationId, typeof(ElementRegistration).FullName),
                            GetPathToFlowSetTemplateFolder(er.GetFolder()),
                            FlowSetFolderData.GetFlowParams(er.ComponentRegistrationId, folder.FolderID))))
                    {
                        // A parent element is skipped only when this folder has a non-null
                        // parameter entry for it with RunFlow false. Example: parent holds A and
                        // B, and the child has A with RunFlow false and no entry for B; only B is
                        // added.
                        FlowParmData parentParams = folderData.FlowParameters.FirstOrDefault(ffff => ffff != null && ffff.FlowId == parentElement.ExecutionItemId);
                        if (parentParams == null || parentParams.RunFlow)
                            currentSubSetRoot.ElementsToRun.Add(parentElement);
                    }
                }
                
            }
            // Sorting happens after both own and inherited elements are added, so the two lists
            // are ordered together.
            currentSubSetRoot.ElementsToRun.Sort(new RuleSetEngine.FlowSetFlowRuleComparer());

            // Both lookups create and store a registration when none exists, so the first gather
            // on a hierarchy folder writes to configuration storage.
            if (!(folder.ExtensionData is FlowSetTemplateFolderData) && d.FlowSetType == FlowSetTemplateType.Hierarchy)
            {
                currentSubSetRoot.InclusionRule = GetRunSetRuleForFolder(ruleSetId)?.ComponentRegistrationId;
                currentSubSetRoot.DataAugmentationFlow = GetDataExtensionFlowForFolder(ruleSetId)?.ComponentRegistrationId;

                // GetDataExtensionFlowForFolder always returns a registration, so the id here is
                // set. A default or disabled augmentation flow fails IsFlowValid and is cleared.
                if (!IsFlowValid(FlowEngine.LoadFlowByID(currentSubSetRoot.DataAugmentationFlow, false, true, false)))
                    currentSubSetRoot.DataAugmentationFlow = null;
            }

            foreach (Folder f in Folder.GetEntitiesInFolder<Folder>(folder.FolderID))
            {
                // Only subfolders whose behavior derives from FlowSetBaseFolderBehavior become
                // children; other folders, such as the hidden unit test folder, are ignored.
                if (f.GetFolderBehavior() is FlowSetBaseFolderBehavior)
                    currentSubSetRoot.Children.Add(GatherInitialData(f.FolderID, d));
            }

            return currentSubSetRoot;
        }

        /// <summary>
        /// Order matters: the excluded subtypes are tested inside their base-type branches before
        /// true is returned. The hierarchy rule and data extension flow are excluded because
        /// GatherInitialData uses them as InclusionRule and DataAugmentationFlow instead. Types
        /// matching no branch return false.
        /// </summary>
        internal static bool IsExecutionElement(ElementRegistration elementRegistration)
        {
            if (!IsRuleSetElement(elementRegistration))
                return false;

            // IsRuleSetElement has already returned false for an unresolvable type, so t is
            // non-null here.
            Type t = TypeUtilities.FindTypeByFullName(elementRegistration.BehaviorType, false);

            if (typeof(FlowSetRuleBehavior).IsAssignableFrom(t))
            {
                if (t == typeof(FlowSetHierarchyRule))
                    return false;
                return true;
            }
            if (typeof(FlowSetTemplateLogicalRuleBehavior).IsAssignableFrom(t))
                return true;
            if (typeof(FlowSetFlowBehavior).IsAssignableFrom(t))
            {
                if (typeof(FlowSetDataExtensionBehavior).IsAssignableFrom(t))
                    return false;
                return true;
            }
            if (typeof(FlowSetTemplateFlowBehavior).IsAssignableFrom(t))
                return true;
            if (typeof(FlowSetMatrixRuleBehavior).IsAssignableFrom(t))
                return true;

            return false;
        }

        /// <summary>
        /// True only when the behavior type name resolves and the type lives in the same namespace
        /// as FlowSetRuleBehavior; types in sub-namespaces do not match.
        /// </summary>
        internal static bool IsRuleSetElement(ElementRegistration elementRegistration)
        {
            Type t = TypeUtilities.FindTypeByFullName(elementRegistration.BehaviorType, false);
            if (t == null || t.Namespace != typeof(FlowSetRuleBehavior).Namespace)
                return false;
            return true;
        }

        /// <summary>
        /// Find-or-create: when no registration with the hierarchy rule behavior exists, a Rule is
        /// built, serialized with WritableHelper and saved under a new sequential guid. The
        /// returned registration is the in-memory object that was passed to the save call.
        /// </summary>
        public static ElementRegistration GetRunSetRuleForFolder(string folderId)
        {
            ElementRegistration rule = Folder.GetEntitiesInFolder<ElementRegistration>(folderId)
                .FirstOrDefault(e => e.BehaviorType == typeof(FlowSetHierarchyRule).FullName);

            if (rule == null)
            {
                Rule inner = new Rule();
                inner.Name = FlowSetHierarchyRule.NAME;
                inner.SetRuleBehaviorType(typeof(FlowSetHierarchyRule));
                rule = new ElementRegistration()
                {
                    EntityFolderID = folderId,
                    Name = FlowSetHierarchyRule.NAME,
                    ComponentRegistrationId = SequentialGuid.NewGuid().ToString(),
                    ElementAttribute = new ElementType[] { ElementType.Rule },
                    Hidden = false
                };
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), rule, WritableHelper.Write(inner));
            }

            return rule;
        }

        /// <summary>
        /// Find-or-create for the data extension flow. A new flow gets Start and End steps placed
        /// without a connection, so IsFlowValid rejects it until someone edits it.
        /// </summary>
        public static ElementRegistration GetDataExtensionFlowForFolder(string folderId)
        {
            ElementRegistration flow = Folder.GetEntitiesInFolder<ElementRegistration>(folderId)
                .FirstOrDefault(e => e.BehaviorType == typeof(FlowSetDataExtensionBehavior).FullName);
            if (flow == null)
            {
                Flow f = new Flow(FlowSetDataExtensionBehavior.NAME);
                f.SetFlowBehaviorType(typeof(FlowSetDataExtensionBehavior));
                f.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
                f.AddStep(new FlowStep(new EndStep()) { X = 300, Y = 300 });
                flow = new ElementRegistration()
                {
                    EntityFolderID = folderId,
                    Name = FlowSetDataExtensionBehavior.NAME,
                    ComponentRegistrationId = SequentialGuid.NewGuid().ToString(),
                    ElementAttribute = new ElementType[] { ElementType.Flow },
                };
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), flow, WritableHelper.Write(f));
            }
            return flow;
        }

        /// <summary>
        /// An empty id returns null, but a non-empty id whose folder lacks template data throws
        /// from GetFolderData.
        /// </summary>
        public static RuleSetConfigurationData GetData(string templateId)
        {
            if (String.IsNullOrEmpty(templateId))
                return null;

            return GetFolderData(templateId).ToRuleSetConfigData();
        }

        /// <summary>
        /// Throws both when the folder is missing and when its extension data is not
        /// FlowSetTemplateFolderData.
        /// </summary>
        internal static FlowSetTemplateFolderData GetFolderData(string ruleSetId)
        {
            var folder = folderORM.Fetch(ruleSetId);
            var data = folder?.ExtensionData as FlowSetTemplateFolderData;
            if (data == null)
                throw new Exception("RuleSet data is not found on folder: " + ruleSetId);

            return data;
        }

        /// <summary>
        /// Queues a background job for the given time, or now if none is given. The query for
        /// intercepted results runs when the job executes, not when it is queued, so it picks up
        /// results intercepted in between.
        /// </summary>
        public static void RerunInterceptRules(string ruleSetId, DateTime? when = null)
        {
            ThreadJobService.AddToQueue(
                when ?? DateTime.Now,
                new DefaultThreadJob(new SimpleDelegate(() =>
                {
                    foreach (RuleSetResultData result in orm.Fetch(typeof(RuleSetResultData),
                        new FieldWhereCondition("is_intercepted_state", QueryMatchType.Equals, true)) as RuleSetResultData[])
                    {
                        RuleSetEngine.RunRuleSetForItem(result);
                    }
                })));
        }
        /// <summary>
        /// First match wins in the order flow, truth table, matrix rule, rule. A registration that
        /// sets none of these flags throws.
        /// </summary>
        public static RuleSetExecutionType GetExecutionType(ElementRegistration reg)
        {
            if (reg.IsFlow)
                return RuleSetExecutionType.Flow;

            if (reg.IsTruthTable)
                return RuleSetExecutionType.TruthTable;

            if (reg.IsMatrixRule)
                return RuleSetExecutionType.MatrixRule;

            if (reg.IsRule)
                return RuleSetExecutionType.Rule;

            throw new Exception("Unknown Execution Type");
        }

        /// <summary>
        /// Collects folder names from f upward, stopping before a folder whose behavior is exactly
        /// FlowSetTemplateFolderBehavior. Example: with template T containing A containing B,
        /// starting at B gives "B/A". A null folder gives "" and the template folder itself gives
        /// null. Without a template ancestor every name up to the root is included.
        /// </summary>
        internal static string GetPathToFlowSetTemplateFolder(Folder f)
        {
            if (f == null) return "";
            List<string> folders = new List<string>();
            while (f != null && (f.GetFolderBehavior().GetType() != typeof(FlowSetTemplateFolderBehavior)))
            {
                folders.Add(f.EntityName);
                f = f.GetFolder();
            }

            if (folders.Count == 0)
                return null;

            return String.Join("/", folders.ToArray());
        }

        /// <summary>
        /// Compares the stored behavior type name exactly, so subclasses do not count. An unknown
        /// id throws FolderNotFoundException instead of returning false.
        /// </summary>
        internal static bool IsFlowSetBaseFolder(string folderId)
        {
            Folder folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderId);
            if (folder == null)
                throw new FolderNotFoundException { FolderID = folderId };

            return folder.FolderBehaviorType == typeof(FlowSetTemplateFolderBehavior).FullName;
        }

        /// <summary>
        /// Same exact-name check as above, for child folders with FlowSetFolderBehavior; a missing
        /// folder throws.
        /// </summary>
        internal static bool IsFlowSetChildFolder(string folderId)
        {
            Folder folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderId);
            if (folder == null)
                throw new FolderNotFoundException { FolderID = folderId };

            return folder.FolderBehaviorType == typeof(FlowSetFolderBehavior).FullName;
        }

        /// <summary>
        /// Same pattern for the results folder type; a missing folder throws
        /// FolderNotFoundException.
        /// </summary>
        internal static bool IsRuleSetResultsFolder(string folderId)
        {
            Folder folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), folderId);
            if (folder == null)
                throw new FolderNotFoundException { FolderID = folderId };

            return folder.FolderBehaviorType == typeof(RuleSetResultsFolder).FullName;
        }

        /// <summary>
        /// The default name is the enum member name, for example "EvaluationFlow".
        /// </summary>
        internal static string GetDefaultName(SetElementType setElement)
        {
            return setElement.ToString();
        }

        /// <summary>
        /// These three arrays split SetElementType into flows, rules and matrix rules. Truth tables
        /// and rule tables count as rules here, and an enum value in none of them makes every IsX
        /// method return false.
        /// </summary>
        static SetElementType[] Flows = new SetElementType[] { SetElementType.EvaluationFlow, SetElementType.TransformDataFlow, SetElementType.DataAdditionFlow };
        static SetElementType[] Rules = new SetElementType[] { SetElementType.EvaluationRule, SetElementType.ActionRule, SetElementType.InterceptRule, SetElementType.TruthTable, SetElementType.ExternalTruthTable, SetElementType.RuleTable };
        static SetElementType[] MatrixRules = new SetElementType[] { SetElementType.MatrixRule, SetElementType.TreeRule };
        public static bool IsFlow(SetElementType setElementType)
        {
            return Flows.Any((se) => se == setElementType);
        }

        public static bool IsRule(SetElementType setElementType)
        {
            return Rules.Any((se) => se == setElementType);
        }
        public static bool IsMatrixRule(SetElementType setElementType)
        {
            return MatrixRules.Any((se) => se == setElementType);
        }

        /// <summary>
        /// Truth table and rule table are tested before IsRule because they are also listed in
        /// Rules. Example: ExternalTruthTable maps to ElementType.TruthTable, not ElementType.Rule.
        /// </summary>
        public static ElementType ToElementType(this SetElementType setElementType)
        {
            if (setElementType == SetElementType.TruthTable || setElementType == SetElementType.ExternalTruthTable) return ElementType.TruthTable;
            if (setElementType == SetElementType.RuleTable) return ElementType.RuleTable;
            if (IsFlow(setElementType)) return ElementType.Flow;
            if (IsRule(setElementType)) return ElementType.Rule;
            if (IsMatrixRule(setElementType)) return ElementType.MatrixRule;

            throw new Exception("Unknown set element type: " + setElementType.ToString());
        }

        /// <summary>
        /// Behaviors for elements placed in a template (root) folder. The childElementBehaviors map
        /// below holds the child folder counterparts, and both maps share the matrix and tree rule
        /// behaviors.
        /// </summary>
        static Dictionary<SetElementType, Type> rootElementBehaviors = new Dictionary<SetElementType, Type>() {
            {SetElementType.EvaluationFlow, typeof(FlowSetDataReturnRuleTemplateFlowBehavior) },
            {SetElementType.TransformDataFlow, typeof(FlowSetTemplateChangeDataFlowBehavior) },
            {SetElementType.DataAdditionFlow, typeof(FlowSetPassthroughTemplateFlowBehavior) },
            {SetElementType.EvaluationRule, typeof(FlowSetTemplateDataReturnRuleBehavior) },
            {SetElementType.ActionRule, typeof(FlowSetTemplateActionRuleBehavior) },
            {SetElementType.InterceptRule, typeof(FlowSetTemplateInterceptRule) },
            {SetElementType.TruthTable, typeof(FlowSetTemplateTruthTableBehavior) },
            {SetElementType.ExternalTruthTable, typeof(FlowSetTemplateExternalDataTruthTableBehavior) },
            {SetElementType.RuleTable, typeof(FlowSetTemplateRuleTableBehavior) },
            {SetElementType.MatrixRule, typeof(FlowSetMatrixRuleBehavior) },
            {SetElementType.TreeRule, typeof(FlowSetTreeRuleBehavior) },
        };

        static Dictionary<SetElementType, Type> childElementBehaviors = new Dictionary<SetElementType, Type>() {
            {SetElementType.EvaluationFlow, typeof(FlowSetDataReturnRuleFlowBehavior) },
            {SetElementType.TransformDataFlow, typeof(FlowSetChangeDataFlowBehavior) },
            {SetElementType.DataAdditionFlow, typeof(FlowSetPassthroughFlowBehavior) },
            {SetElementType.EvaluationRule, typeof(FlowSetDataReturnRuleBehavior) },
            {SetElementType.ActionRule, typeof(FlowSetActionRuleBehavior) },
            {SetElementType.InterceptRule, typeof(FlowSetInterceptorRule) },
            {SetElementType.TruthTable, typeof(FlowSetTruthTableBehavior) },
            {SetElementType.ExternalTruthTable, typeof(FlowSetExternalDataTruthTableBehavior) },
            {SetElementType.RuleTable, typeof(FlowSetRuleTableBehavior) },
            {SetElementType.MatrixRule, typeof(FlowSetMatrixRuleBehavior) },
            {SetElementType.TreeRule, typeof(FlowSetTreeRuleBehavior) },
        };

        /// <summary>
        /// childFolder selects the child map, otherwise the root map is used. An unmapped value
        /// throws unless throwIfNotFound is false, in which case null is returned.
        /// </summary>
        public static Type GetBehaviorForElement(SetElementType setElementType, bool childFolder, bool throwIfNotFound = true)
        {
            if (childFolder)
            {
                if (!childElementBehaviors.ContainsKey(setElementType))
                {
                    if (throwIfNotFound)
                        throw new Exception("No behavior type found for set element: " + setElementType.ToString());
                    return null;
                }
                return childElementBehaviors[setElementType];
            }
            else
            {
                if (!rootElementBehaviors.ContainsKey(setElementType))
                {
                    if (throwIfNotFound)
                        throw new Exception("No behavior type found for set element: " + setElementType.ToString());
                    return null;
                }
                return rootElementBehaviors[setElementType];
            }
        }

        /// <summary>
        /// Buckets can overlap. A result with RuleResult true and a null Value appears under both
        /// True and No Result, and an exception result can also land in another bucket. Not Run
        /// results are excluded from No Result. The LINQ queries are deferred, so each one is
        /// re-evaluated on Count and again in its loop.
        /// </summary>
        public static string CreateBreakText(IReadOnlyList<AbstractFlowSetReturn> allResults)
        {
            var trues = allResults.Where(r => r.RuleResult.HasValue && r.RuleResult.Value);
            var falss = allResults.Where(r => r.RuleResult.HasValue && !r.RuleResult.Value);
            var exceptions = allResults.Where(r => r.EndedInException);
            var notRuns = allResults.Where(r => r.NotRun);
            var noResult = allResults.Where(r => !r.NotRun && r.Value == null);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("-- Summary --");
            sb.AppendLine("  True: " + trues.Count());
            sb.AppendLine("  False: " + falss.Count());
            sb.AppendLine("  No Result: " + noResult.Count());
            sb.AppendLine("  Exception: " + exceptions.Count());
            sb.AppendLine("  Not Run: " + notRuns.Count());
            sb.AppendLine();
            sb.AppendLine("-- True Results --");
            foreach (AbstractFlowSetReturn r in trues)
            {
                // A null Value prints as an empty string after the name, leaving a trailing space.
                sb.AppendLine (r.Name + " " + (r.Value ?? ""));
            }
            sb.AppendLine();
            sb.AppendLine("-- False Results --");
            foreach (AbstractFlowSetReturn r in falss)
            {
                sb.AppendLine(r.Name + " " + (r.Value ?? ""));
            }
            sb.AppendLine();
            sb.AppendLine("-- No Results --");
            foreach (AbstractFlowSetReturn r in noResult)
            {
                sb.AppendLine(r.Name);
            }
            sb.AppendLine();
            sb.AppendLine("-- Exception --");
            foreach (AbstractFlowSetReturn r in exceptions)
            {
                sb.AppendLine(r.Name + " " + r.ExceptionDetails);
            }
            sb.AppendLine();
            sb.AppendLine("-- Not Run --");
            foreach (AbstractFlowSetReturn r in notRuns)
            {
                sb.AppendLine(r.Name);
            }

            return sb.ToString();
        }
    }
}
