using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Debugging
{
    /// <summary>
    /// Storage, editing and running of the unit tests of flows, rules and matrix rules.
    /// <para>
    /// The tests of an element live in the hidden folder "&lt;element id&gt;.unittestfolder" (the
    /// inverse of UnitTest.GetElementRegistrationId). Each test may own two helper elements, stored
    /// in the same folder and named after the owner: the evaluation rule
    /// ("&lt;owner&gt;.&lt;n&gt;.unit_test_rule") that judges the run, and the flow used as data
    /// source ("&lt;owner&gt;.&lt;n&gt;.flow_as_inputs") that can produce the inputs. The part of a
    /// helper id before the first '.' is its owner, which is what the FlowAsDataSource behaviors
    /// read back.
    /// </para>
    /// <para>
    /// In the edit contexts, inputs carry the "INPUT_" prefix so they cannot collide with the
    /// fixed entries "Test Name", "Test Result Evaluation Rule", "Flow As Data Source" and
    /// "Data Source for Unit Test Rule".
    /// </para>
    /// </summary>
    public static class UnitTestHelper
    {
        public const string UNIT_TEST_REPORT_REFRESH_KEY = "UnitTestReport";

        public const string UNIT_TEST_FOLDER_SUFFIX = ".unittestfolder";
        public const string EVALUATION_RULE_SUFFIX = ".unit_test_rule";
        public const string FLOW_AS_DATA_SOURCE_SUFFIX = ".flow_as_inputs";

        public const string INPUT_PREFIX = "INPUT_";
        public const string TEST_NAME = "Test Name";
        public const string TEST_RESULT_EVALUATION_RULE = "Test Result Evaluation Rule";
        public const string FLOW_AS_DATA_SOURCE = "Flow As Data Source";
        public const string DATA_SOURCE_FOR_UNIT_TEST_RULE = "Data Source for Unit Test Rule";

        /// <summary>Name of the value a rule or matrix rule returned, as the evaluation rule sees it.</summary>
        public const string RESULT_DATA_NAME = "Result";

        public const string STATE_CURRENT = "Current";
        public const string STATE_STALE = "Stale";

        static readonly Log log = new Log("UnitTest");

        static readonly ORM<UnitTest> unitTestORM = new ORM<UnitTest>();
        static readonly ORM<UnitTestResult> resultORM = new ORM<UnitTestResult>();
        static readonly ORM<ElementRegistration> registrationORM = new ORM<ElementRegistration>();
        static readonly ORM<Folder> folderORM = new ORM<Folder>();

        /// <summary>
        /// Unit test folders already known to exist, by element id. Cleared by ClearCache, so a
        /// folder removed behind our back is created again on the next lookup.
        /// </summary>
        static readonly ConcurrentDictionary<string, string> knownFolders = new ConcurrentDictionary<string, string>();

        /// <summary>State of the tests of each element since its last change or run ("Stale" or "Current").</summary>
        static readonly ConcurrentDictionary<string, string> elementStates = new ConcurrentDictionary<string, string>();

        public static void ClearCache()
        {
            knownFolders.Clear();
        }

        #region Folders and ids

        /// <summary>
        /// The folder that holds the tests of the element. When it does not exist yet it is created
        /// (hidden, with unit test folder behavior, beside the element) if createNew is set;
        /// otherwise null is returned.
        /// </summary>
        public static string GetUnitTestFolderId(string elementRegistrationId, bool createNew = true)
        {
            if (string.IsNullOrEmpty(elementRegistrationId))
                return null;
            if (knownFolders.TryGetValue(elementRegistrationId, out string known))
                return known;

            string folderId = elementRegistrationId + UNIT_TEST_FOLDER_SUFFIX;
            if (!folderORM.Exists(folderId, false, false))
            {
                if (!createNew)
                    return null;
                ElementRegistration owner = registrationORM.Fetch(elementRegistrationId);
                Folder unitTestFolder = new Folder(folderId, "Unit Tests", owner?.EntityFolderID)
                {
                    Hidden = true,
                    FolderBehaviorType = typeof(UnitTestFolder).FullName
                };
                unitTestFolder.Store();
            }
            knownFolders[elementRegistrationId] = folderId;
            return folderId;
        }

        public static string GetUnitTestFolderId(ElementRegistration owner, bool createNew = true)
        {
            return owner == null ? null : GetUnitTestFolderId(owner.ComponentRegistrationId, createNew);
        }

        /// <summary>
        /// The owner of a helper element is the part of its id before the first '.'; an id without
        /// a '.' is its own owner.
        /// </summary>
        public static string GetOwnerRegIdFromSubElementId(string subElementId)
        {
            if (string.IsNullOrEmpty(subElementId))
                return subElementId;
            int dot = subElementId.IndexOf('.');
            return dot < 0 ? subElementId : subElementId.Substring(0, dot);
        }

        public static (string id, string name) GenerateNewEvaluationRuleIdAndName(string ownerRegistrationId)
        {
            string unique = SequentialGuid.NewGuid().ToString("N");
            return ($"{ownerRegistrationId}.{unique}{EVALUATION_RULE_SUFFIX}", $"{GetOwnerName(ownerRegistrationId)} Unit Test Rule");
        }

        public static (string id, string name) GenerateNewFlowAsDataSourceIdAndName(string ownerRegistrationId)
        {
            string unique = SequentialGuid.NewGuid().ToString("N");
            return ($"{ownerRegistrationId}.{unique}{FLOW_AS_DATA_SOURCE_SUFFIX}", $"{GetOwnerName(ownerRegistrationId)} Flow As Inputs");
        }

        static string GetOwnerName(string ownerRegistrationId)
        {
            return registrationORM.Fetch(ownerRegistrationId)?.EntityName ?? ownerRegistrationId;
        }

        /// <summary>
        /// True for entities that only exist for a unit test (tests, their folders and their helper
        /// rules and flows): they travel with the element they test, so an export leaves them out.
        /// Null is not dependent.
        /// </summary>
        public static bool CheckEntityAndExcludeIfNeeded(IORMEntity entity)
        {
            if (entity == null)
                return false;
            if (entity is UnitTest)
                return true;
            if (entity is Folder folder)
                return IsUnitTestId(folder.FolderID);
            if (entity is ElementRegistration registration)
            {
                return IsUnitTestId(registration.ComponentRegistrationId)
                    || IsUnitTestId(registration.EntityFolderID);
            }
            return false;
        }

        static bool IsUnitTestId(string id)
        {
            return !string.IsNullOrEmpty(id)
                && (id.EndsWith(UNIT_TEST_FOLDER_SUFFIX) || id.EndsWith(EVALUATION_RULE_SUFFIX) || id.EndsWith(FLOW_AS_DATA_SOURCE_SUFFIX));
        }

        #endregion

        #region Reading tests

        public static UnitTest[] GetUnitTests(string elementRegistrationId)
        {
            string folderId = GetUnitTestFolderId(elementRegistrationId, false);
            if (folderId == null)
                return new UnitTest[0];
            return (Folder.GetEntitiesInFolder<UnitTest>(folderId) ?? new UnitTest[0])
                .OrderBy(ut => ut.EntityName)
                .ToArray();
        }

        public static UnitTest[] GetUnitTests(ElementRegistration registration)
        {
            return registration == null ? new UnitTest[0] : GetUnitTests(registration.ComponentRegistrationId);
        }

        public static UnitTest[] GetFlowUnitTests(string flowId)
        {
            return GetUnitTests(flowId).Where(ut => ut.UnitTestData is FlowUnitTestData).ToArray();
        }

        public static UnitTest[] GetRuleUnitTests(string ruleId)
        {
            return GetUnitTests(ruleId).Where(ut => ut.UnitTestData is RuleUnitTestData).ToArray();
        }

        public static UnitTest[] GetMatrixRuleUnitTests(string matrixRuleId)
        {
            return GetUnitTests(matrixRuleId).Where(ut => ut.UnitTestData is MatrixRuleUnitTestData).ToArray();
        }

        /// <summary>
        /// The extension data of the test, or null when the test is missing or carries another
        /// kind of data. With fromStorage the test is read from the database, bypassing the entity
        /// cache.
        /// </summary>
        public static T GetUnitTestExtensionData<T>(string unitTestId, bool fromStorage = false) where T : AbstractUnitTestData
        {
            if (string.IsNullOrEmpty(unitTestId))
                return null;
            UnitTest unitTest = fromStorage
                ? unitTestORM.Fetch(unitTestId, false, false)
                : unitTestORM.Fetch(unitTestId);
            return unitTest?.GetExtensionData<T>();
        }

        public static void DeleteUnitTest(string unitTestId)
        {
            if (string.IsNullOrEmpty(unitTestId))
                throw new ArgumentNullException(nameof(unitTestId));
            // The extension data deletes its helper rule and flow in AfterDelete.
            unitTestORM.Delete(unitTestId);
            if (resultORM.Exists(unitTestId, false, false))
                resultORM.Delete(unitTestId);
        }

        /// <summary>Copies the test under another element, with copies of its helper elements.</summary>
        public static UnitTest CopyTo(UnitTest unitTest, ElementRegistration newOwner)
        {
            if (unitTest == null)
                throw new ArgumentNullException(nameof(unitTest));
            if (newOwner == null)
                throw new ArgumentNullException(nameof(newOwner));
            UnitTest copy = unitTest.CloneUnitTest(newOwner);
            copy.Store();
            return copy;
        }

        #endregion

        #region Edit contexts data

        /// <summary>Adds the "INPUT_" prefix to every name not carrying it yet, in place.</summary>
        public static void AddInputPrefix(DataPair[] data)
        {
            foreach (DataPair dp in data ?? new DataPair[0])
            {
                if (dp != null && dp.Name != null && !dp.Name.StartsWith(INPUT_PREFIX))
                    dp.Name = INPUT_PREFIX + dp.Name;
            }
        }

        /// <summary>
        /// The inputs held by an edit context: only the "INPUT_" entries, with the prefix removed
        /// and the values deep-copied.
        /// </summary>
        public static DataPair[] GetInputsFromUnitTestDynamicObjData(DataPair[] data)
        {
            return (CloneUnitTestData(data) ?? new DataPair[0])
                .Where(dp => dp != null && dp.Name != null && dp.Name.StartsWith(INPUT_PREFIX))
                .Select(dp => new DataPair(dp.Name.Substring(INPUT_PREFIX.Length), dp.OutputValue))
                .ToArray();
        }

        /// <summary>Reads the fixed entries and the inputs of an edit context.</summary>
        public static void GetUnitTestInfo(DataPair[] data, out UnitTestInfo unitTestInfo)
        {
            data = data ?? new DataPair[0];
            object Value(string name) => data.FirstOrDefault(dp => dp != null && dp.Name == name)?.OutputValue;

            InputDataSource source = InputDataSource.Constant;
            string sourceName = Value(DATA_SOURCE_FOR_UNIT_TEST_RULE) as string;
            if (!string.IsNullOrEmpty(sourceName) && Enum.TryParse(sourceName, out InputDataSource parsed))
                source = parsed;

            unitTestInfo = new UnitTestInfo
            {
                Name = Value(TEST_NAME) as string,
                Inputs = GetInputsFromUnitTestDynamicObjData(data),
                ResultEvalRuleId = Value(TEST_RESULT_EVALUATION_RULE) as string,
                FlowAsDataSourceId = Value(FLOW_AS_DATA_SOURCE) as string,
                InputDataSource = source
            };
        }

        /// <summary>Deep copy of the pairs, so running or editing a test never changes the stored inputs.</summary>
        public static DataPair[] CloneUnitTestData(DataPair[] data)
        {
            if (data == null)
                return null;
            return data.Select(dp => dp == null ? null : new DataPair(dp.Name, ObjectGraphSerializer.Clone(dp.OutputValue))).ToArray();
        }

        public static DataPair[] GetCloneOfDataInContext(string contextId)
        {
            IContextProvider provider = ContextProviderRegistration.Get(contextId, true, true);
            if (provider is BlenderContextProvider blender)
                provider = blender.GetProviders().OfType<DynamicObjectContextProvider>().FirstOrDefault();
            DynamicObjectContextProvider dynamicProvider = provider as DynamicObjectContextProvider;
            if (dynamicProvider?.Target == null)
                throw new LoggedException($"No editable data found for context '{contextId}'");
            return CloneUnitTestData(dynamicProvider.Target.Data);
        }

        public static DataDescription[] GetFlowUnitTestProperties(DataDescription[] flowInputs)
        {
            return GetUnitTestProperties(flowInputs);
        }

        public static DataDescription[] GetRuleUnitTestProperties(DataDescription[] ruleInputs)
        {
            return GetUnitTestProperties(ruleInputs);
        }

        public static DataDescription[] GetMatrixRuleUnitTestProperties(DataDescription[] matrixRuleInputs)
        {
            return GetUnitTestProperties(matrixRuleInputs);
        }

        /// <summary>
        /// Properties of the edit context: the test name, each input under its "INPUT_" name (not
        /// required, so a test may leave inputs empty), then the helper element ids and the data
        /// source name.
        /// </summary>
        static DataDescription[] GetUnitTestProperties(DataDescription[] inputs)
        {
            List<DataDescription> result = new List<DataDescription>
            {
                new DataDescription(typeof(string), TEST_NAME)
            };
            foreach (DataDescription input in inputs ?? new DataDescription[0])
            {
                if (input == null || Flow.IsConstantName(input.Name))
                    continue;
                result.Add(new DataDescription(input.Type, INPUT_PREFIX + input.Name, input.IsList, true, false));
            }
            result.Add(new DataDescription(typeof(string), TEST_RESULT_EVALUATION_RULE));
            result.Add(new DataDescription(typeof(string), FLOW_AS_DATA_SOURCE));
            result.Add(new DataDescription(typeof(string), DATA_SOURCE_FOR_UNIT_TEST_RULE));
            return result.ToArray();
        }

        /// <summary>The data of an edit context for an existing test, in the order of GetUnitTestProperties.</summary>
        static DataPair[] GetUnitTestContextData(UnitTest unitTest, AbstractUnitTestData data, string name)
        {
            List<DataPair> list = new List<DataPair> { new DataPair(TEST_NAME, name) };
            list.AddRange((CloneUnitTestData(data?.Inputs) ?? new DataPair[0])
                .Where(dp => dp != null)
                .Select(dp => new DataPair(INPUT_PREFIX + dp.Name, dp.OutputValue)));
            list.Add(new DataPair(TEST_RESULT_EVALUATION_RULE, data?.RunUnitTestRuleId));
            list.Add(new DataPair(FLOW_AS_DATA_SOURCE, data?.FlowAsDataSourceId));
            list.Add(new DataPair(DATA_SOURCE_FOR_UNIT_TEST_RULE,
                EnumUtility.GetName(typeof(InputDataSource), data?.InputDataSource ?? InputDataSource.Constant)));
            return list.ToArray();
        }

        #endregion

        #region Edit and copy contexts

        /// <summary>
        /// A provider that edits the test (isEdit) or a copy of it, wrapped in the designer provider
        /// of the tested element. Completing the edit with Saved stores the test or the new copy.
        /// </summary>
        public static IContextProvider GetContextProviderForUnitTest(MappingContext mappingContext, UnitTest unitTest, AbstractUnitTestData data, bool isEdit)
        {
            if (mappingContext == null)
                throw new ArgumentNullException(nameof(mappingContext));
            if (unitTest == null)
                throw new ArgumentNullException(nameof(unitTest));

            string name = isEdit ? unitTest.DisplayName : "Copy of " + unitTest.DisplayName;
            DataDescription[] properties = GetUnitTestProperties(GetTargetInputs(mappingContext));
            DynamicObjectContextProvider inputProvider = SelveNo.GetEditableDynamicObjectContextProvider(properties, GetUnitTestContextData(unitTest, data, name), true);
            inputProvider.GetValidationIssuesEvent += UnitTestService.GetUnitTestValidationIssues;

            BlenderContextProvider provider;
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                    provider = new FlowContextProvider(mappingContext.GetObject<Flow>(), inputProvider);
                    break;
                case MappingContextType.Rule:
                    provider = new RuleContextProvider(mappingContext.GetObject<Rule>(), inputProvider);
                    break;
                case MappingContextType.Matrix:
                    provider = new MatrixRuleContextProvider(mappingContext.GetObject<MatrixRule>(), inputProvider);
                    break;
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }

            string unitTestId = unitTest.Id;
            provider.BeforeEditComplete += (sender, args) =>
            {
                try
                {
                    if (args.Result == EditCompleteType.Saved && inputProvider.Target != null)
                    {
                        GetUnitTestInfo(inputProvider.Target.Data, out UnitTestInfo info);
                        if (isEdit)
                            SaveUnitTest(unitTestId, info);
                        else
                            SaveCopyOfUnitTest(unitTestId, info);
                    }
                }
                finally
                {
                    ContextProviderRegistration.UnregisterProvider(inputProvider.ContextID);
                }
            };
            return provider;
        }

        public static string RegisterContextForEditUnitTest(MappingContext mappingContext, string unitTestId)
        {
            UnitTest unitTest = FetchUnitTest(unitTestId);
            return ContextProviderRegistration.RegisterContext(
                GetContextProviderForUnitTest(mappingContext, unitTest, unitTest.UnitTestData as AbstractUnitTestData, true));
        }

        public static string RegisterContextForCopyUnitTest(MappingContext mappingContext, string unitTestId)
        {
            UnitTest unitTest = FetchUnitTest(unitTestId);
            return ContextProviderRegistration.RegisterContext(
                GetContextProviderForUnitTest(mappingContext, unitTest, unitTest.UnitTestData as AbstractUnitTestData, false));
        }

        static UnitTest FetchUnitTest(string unitTestId)
        {
            if (string.IsNullOrEmpty(unitTestId))
                throw new ArgumentNullException(nameof(unitTestId));
            UnitTest unitTest = unitTestORM.Fetch(unitTestId, false, false);
            if (unitTest == null)
                throw new LoggedException($"UnitTest not found with Id: {unitTestId}");
            return unitTest;
        }

        static DataDescription[] GetTargetInputs(MappingContext mappingContext)
        {
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                    return mappingContext.GetObject<Flow>()?.GetProcessedDeclaredInputData();
                case MappingContextType.Rule:
                    return mappingContext.GetObject<Rule>()?.GetFlowInputs();
                case MappingContextType.Matrix:
                    return mappingContext.GetObject<MatrixRule>()?.GetProcessedDeclaredInputData();
                default:
                    return new DataDescription[0];
            }
        }

        static void SaveUnitTest(string unitTestId, UnitTestInfo info)
        {
            UnitTest unitTest = FetchUnitTest(unitTestId);
            unitTest.DisplayName = info.Name;
            unitTest.EntityName = info.Name;
            AbstractUnitTestData data = unitTest.UnitTestData as AbstractUnitTestData;
            if (data != null)
            {
                data.Inputs = info.Inputs;
                data.InputDataSource = info.InputDataSource;
                // A blank helper id keeps the stored one.
                if (!string.IsNullOrEmpty(info.ResultEvalRuleId))
                    data.RunUnitTestRuleId = info.ResultEvalRuleId;
                if (!string.IsNullOrEmpty(info.FlowAsDataSourceId))
                    data.FlowAsDataSourceId = info.FlowAsDataSourceId;
            }
            unitTest.Store();
        }

        static void SaveCopyOfUnitTest(string unitTestId, UnitTestInfo info)
        {
            UnitTest copy = FetchUnitTest(unitTestId).CloneUnitTest();
            copy.DisplayName = info.Name;
            copy.EntityName = info.Name;
            if (copy.UnitTestData is AbstractUnitTestData data)
            {
                data.Inputs = info.Inputs;
                data.InputDataSource = info.InputDataSource;
            }
            copy.Store();
        }

        #endregion

        #region Helper elements

        public static string CreateEvaluationRuleForFlow(ElementRegistration flowRegistration)
        {
            Flow flow = FlowEngine.GetFlow(flowRegistration.ComponentRegistrationId);
            List<DataDescription> inputs = new List<DataDescription>(GetNonConstantInputs(flow?.GetProcessedDeclaredInputData()));
            inputs.Add(new DataDescription(typeof(string), "Outcome_PathName"));
            foreach (OutcomeScenarioData outcome in flow?.OutcomeScenarios ?? new OutcomeScenarioData[0])
            {
                foreach (DataDescription output in outcome.OutputData ?? new DataDescription[0])
                {
                    inputs.Add(new DataDescription(output.Type, EvaluationRuleHelper.GetFlowOutcomeDataName(outcome.ExitPointName, output.Name), output.IsList, true, false));
                }
            }
            return CreateEvaluationRule(flowRegistration, inputs);
        }

        public static string CreateEvaluationRuleForRule(ElementRegistration ruleRegistration)
        {
            Rule rule = RuleEngine.LoadRuleByID(ruleRegistration.ComponentRegistrationId, true, true, true);
            List<DataDescription> inputs = new List<DataDescription>(GetNonConstantInputs(rule?.GetFlowInputs()));
            inputs.Add(new DataDescription(typeof(object), RESULT_DATA_NAME));
            return CreateEvaluationRule(ruleRegistration, inputs);
        }

        public static string CreateEvaluationRuleForMatrixRule(ElementRegistration matrixRuleRegistration)
        {
            MatrixRule matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleRegistration.ComponentRegistrationId, true, false, false);
            List<DataDescription> inputs = new List<DataDescription>(GetNonConstantInputs(matrixRule?.GetProcessedDeclaredInputData()));
            inputs.Add(new DataDescription(typeof(object), RESULT_DATA_NAME));
            return CreateEvaluationRule(matrixRuleRegistration, inputs);
        }

        static IEnumerable<DataDescription> GetNonConstantInputs(DataDescription[] inputs)
        {
            return (inputs ?? new DataDescription[0]).Where(dd => dd != null && !Flow.IsConstantName(dd.Name));
        }

        /// <summary>
        /// Stores a new rule in the owner's unit test folder whose inputs are the owner's inputs
        /// plus what the run produced; the user writes its condition, and a rule without one fails
        /// the test (EvaluationRuleHelper.RunEvaluationRule).
        /// </summary>
        static string CreateEvaluationRule(ElementRegistration owner, IEnumerable<DataDescription> inputs)
        {
            (string id, string name) = GenerateNewEvaluationRuleIdAndName(owner.ComponentRegistrationId);
            Rule rule = new Rule();
            rule.Name = name;
            rule.Input = inputs.Select(dd => FlowInputDataDescription.Create(dd)).ToArray();
            ElementRegistration registration = new ElementRegistration()
            {
                EntityFolderID = GetUnitTestFolderId(owner, true),
                Name = name,
                ComponentRegistrationId = id,
                ElementAttribute = new ElementType[] { ElementType.Rule },
                Hidden = true
            };
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, WritableHelper.Write(rule));
            return id;
        }

        public static string CreateFlowAsDataSourceForFlow(ElementRegistration flowRegistration)
        {
            return CreateFlowAsDataSource(flowRegistration, typeof(FlowAsDataSourceForFlowBehavior));
        }

        public static string CreateFlowAsDataSourceForRule(ElementRegistration ruleRegistration)
        {
            return CreateFlowAsDataSource(ruleRegistration, typeof(FlowAsDataSourceForRuleBehavior));
        }

        public static string CreateFlowAsDataSourceForMatrixRule(ElementRegistration matrixRuleRegistration)
        {
            return CreateFlowAsDataSource(matrixRuleRegistration, typeof(FlowAsDataSourceForMatrixRuleBehavior));
        }

        /// <summary>
        /// Stores a start-to-end flow in the owner's unit test folder. Its behavior reads the
        /// owner from the flow id and declares the owner's inputs as the outputs of its single
        /// "Done" outcome, which is what AbstractUnitTestData.GetInputs takes.
        /// </summary>
        static string CreateFlowAsDataSource(ElementRegistration owner, Type behaviorType)
        {
            (string id, string name) = GenerateNewFlowAsDataSourceIdAndName(owner.ComponentRegistrationId);
            Flow flow = new Flow(name);
            flow.SetFlowBehaviorType(behaviorType);
            flow.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
            flow.AddStep(new FlowStep(new EndStep()) { X = 300, Y = 300 });
            ElementRegistration registration = new ElementRegistration()
            {
                EntityFolderID = GetUnitTestFolderId(owner, true),
                Name = name,
                ComponentRegistrationId = id,
                ElementAttribute = new ElementType[] { ElementType.Flow },
                Hidden = true
            };
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, WritableHelper.Write(flow));
            return id;
        }

        #endregion

        #region Running tests

        public static UnitTestResult EvaluateUnitTestForFlow(string unitTestId, Flow flow)
        {
            return EvaluateUnitTestForFlow(unitTestId, flow, false);
        }

        public static UnitTestResult EvaluateUnitTestForFlow(string unitTestId, Flow flow, bool isDebugging)
        {
            return EvaluateUnitTestForFlow(unitTestId, flow, out _, isDebugging, true, null);
        }

        /// <summary>
        /// Runs the flow with the test's inputs and judges the outcome with the evaluation rule,
        /// which receives the inputs, "Outcome_PathName" and each output as
        /// "Outcome_&lt;outcome&gt;_&lt;name&gt;". A flow that stops on an exception or does not
        /// complete (it waits for a user) fails the test. With storeResult the result is kept under
        /// the test id, where UnitTest.TestResult reads it.
        /// </summary>
        public static UnitTestResult EvaluateUnitTestForFlow(string unitTestId, Flow flow, out FlowExecutionStateInstruction resultInstruction,
            bool isDebugging, bool storeResult, string flowTrackingId = null)
        {
            resultInstruction = null;
            UnitTest unitTest = FetchUnitTest(unitTestId);
            if (flow == null)
                return Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Flow to test was not found: " + unitTest.EntityName)), storeResult);
            AbstractUnitTestData data = unitTest.GetExtensionData<AbstractUnitTestData>();
            if (data == null)
                return Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit test has no test data: " + unitTest.EntityName)), storeResult);

            DataPair[] inputs = data.GetInputs();
            UnitTestResult result;
            DateTime started = DateUtilities.Now();
            try
            {
                FlowEngine.StartUnitTesting();
                try
                {
                    resultInstruction = FlowExecutionService.StartFlowWithData(UserContextHolder.GetCurrent(), flow, CloneUnitTestData(inputs),
                        string.IsNullOrEmpty(flowTrackingId) ? Guid.NewGuid().ToString() : flowTrackingId, false);
                }
                finally
                {
                    FlowEngine.EndUnitTesting();
                }

                if (resultInstruction is ExceptionResultInstruction)
                {
                    result = new UnitTestResult(TestResult.Error, new UnitTestBreak("Flow ended with an exception: " + unitTest.EntityName));
                }
                else if (!(resultInstruction is FlowCompletedInstruction completed))
                {
                    result = new UnitTestResult(TestResult.Fail, new UnitTestBreak("Flow did not complete: " + unitTest.EntityName));
                }
                else
                {
                    List<DataPair> evaluationInputs = new List<DataPair>();
                    EvaluationRuleHelper.AddDataPairsToList(evaluationInputs, inputs);
                    EvaluationRuleHelper.AddOutcomeData(evaluationInputs, completed.ResultName, completed.ResultData);
                    result = Evaluate(unitTest, data, evaluationInputs.ToArray());
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, $"Unit test {unitTestId} of flow {flow.Id} failed to run");
                result = new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit Test Error: " + ex.Message));
            }
            log.Debug("Unit test {0} ran in {1} ms", unitTestId, (DateUtilities.Now() - started).TotalMilliseconds);
            return Finish(unitTest, result, storeResult);
        }

        /// <summary>
        /// Runs the rule with the test's inputs; the evaluation rule receives the inputs and the
        /// rule's answer as "Result".
        /// </summary>
        public static UnitTestResult EvaluateUnitTestForRule(string unitTestId, Rule rule, bool isDebugging)
        {
            UnitTest unitTest = FetchUnitTest(unitTestId);
            if (rule == null)
                return Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Rule to test was not found: " + unitTest.EntityName)), true);
            AbstractUnitTestData data = unitTest.GetExtensionData<AbstractUnitTestData>();
            if (data == null)
                return Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit test has no test data: " + unitTest.EntityName)), true);

            UnitTestResult result;
            bool wasDebugging = RuleEngine.IsDebugging;
            try
            {
                DataPair[] inputs = data.GetInputs();
                RuleEngine.IsDebugging = isDebugging;
                object answer = RuleEngine.RunRule(rule, CloneUnitTestData(inputs), null);
                result = Evaluate(unitTest, data, WithResult(inputs, answer));
            }
            catch (Exception ex)
            {
                log.Error(ex, $"Unit test {unitTestId} of rule {rule.Id} failed to run");
                result = new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit Test Error: " + ex.Message));
            }
            finally
            {
                RuleEngine.IsDebugging = wasDebugging;
            }
            return Finish(unitTest, result, true);
        }

        public static UnitTestResult EvaluateUnitTestForMatrix(string unitTestId, MatrixRule matrixRule)
        {
            UnitTest unitTest = FetchUnitTest(unitTestId);
            if (matrixRule == null)
                return Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Matrix rule to test was not found: " + unitTest.EntityName)), true);
            AbstractUnitTestData data = unitTest.GetExtensionData<AbstractUnitTestData>();
            if (data == null)
                return Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit test has no test data: " + unitTest.EntityName)), true);

            UnitTestResult result;
            try
            {
                DataPair[] inputs = data.GetInputs();
                object answer = MatrixRuleEngine.RunMatrixRule(matrixRule.MatrixRuleId, CloneUnitTestData(inputs));
                result = Evaluate(unitTest, data, WithResult(inputs, answer));
            }
            catch (Exception ex)
            {
                log.Error(ex, $"Unit test {unitTestId} of matrix rule {matrixRule.MatrixRuleId} failed to run");
                result = new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit Test Error: " + ex.Message));
            }
            return Finish(unitTest, result, true);
        }

        static DataPair[] WithResult(DataPair[] inputs, object answer)
        {
            List<DataPair> evaluationInputs = new List<DataPair>();
            EvaluationRuleHelper.AddDataPairsToList(evaluationInputs, inputs ?? new DataPair[0]);
            evaluationInputs.Add(new DataPair(RESULT_DATA_NAME, answer));
            return evaluationInputs.ToArray();
        }

        /// <summary>A test without an evaluation rule cannot pass or fail; it is an error.</summary>
        static UnitTestResult Evaluate(UnitTest unitTest, AbstractUnitTestData data, DataPair[] evaluationInputs)
        {
            if (string.IsNullOrEmpty(data.RunUnitTestRuleId) || !registrationORM.Exists(data.RunUnitTestRuleId, false, false))
                return new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit Test has no Test Result Evaluation Rule: " + unitTest.EntityName));
            return EvaluationRuleHelper.RunEvaluationRule(unitTest, evaluationInputs);
        }

        static UnitTestResult Finish(UnitTest unitTest, UnitTestResult result, bool store)
        {
            result.Id = unitTest.Id;
            result.RunDate = DateUtilities.Now();
            if (store)
                resultORM.Store(result);
            return result;
        }

        /// <summary>
        /// Runs every test of the element, each through its own extension data. A test that throws
        /// gives an Error result instead of stopping the others. Afterwards the element's tests are
        /// current again.
        /// </summary>
        public static List<UnitTestResult> ExecuteAllUnitTestForElementRegistration(AbstractUserContext userContext, ElementRegistration registration)
        {
            List<UnitTestResult> results = new List<UnitTestResult>();
            if (registration == null)
                return results;
            foreach (UnitTest unitTest in GetUnitTests(registration))
            {
                try
                {
                    AbstractUnitTestData data = unitTest.UnitTestData as AbstractUnitTestData;
                    UnitTestResult result = data == null
                        ? Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit test has no test data: " + unitTest.EntityName)), true)
                        : data.RunTest();
                    if (result != null)
                    {
                        result.Id = unitTest.Id;
                        results.Add(result);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, $"Unit test {unitTest.Id} could not be run");
                    results.Add(Finish(unitTest, new UnitTestResult(TestResult.Error, new UnitTestBreak("Unit Test Error: " + ex.Message)), true));
                }
            }
            elementStates[registration.ComponentRegistrationId] = STATE_CURRENT;
            return results;
        }

        /// <summary>Marks the element's test results, e.g. "Stale" after the element changed.</summary>
        public static void SetUnitTestStateForElementRegistration(string elementRegistrationId, string state)
        {
            if (string.IsNullOrEmpty(elementRegistrationId))
                return;
            elementStates[elementRegistrationId] = state;
        }

        public static string GetUnitTestStateForElementRegistration(string elementRegistrationId)
        {
            if (string.IsNullOrEmpty(elementRegistrationId))
                return null;
            return elementStates.TryGetValue(elementRegistrationId, out string state) ? state : STATE_CURRENT;
        }

        /// <summary>
        /// After an element is saved its tests are stale. They are run again in the background when
        /// the element has tests, and the current user is told how they went.
        /// </summary>
        public static void RunUnitTestsAfterElementRegistrationSave(string elementRegistrationId)
        {
            if (string.IsNullOrEmpty(elementRegistrationId) || GetUnitTestFolderId(elementRegistrationId, false) == null)
                return;
            if (GetUnitTests(elementRegistrationId).Length == 0)
                return;
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    using var registeredContext = UserContextHolder.Register(userContext);
                    ElementRegistration registration = registrationORM.Fetch(elementRegistrationId);
                    if (registration == null)
                        return;
                    FlowEngine.StartUnitTesting();
                    List<UnitTestResult> results;
                    try
                    {
                        results = ExecuteAllUnitTestForElementRegistration(userContext, registration);
                    }
                    finally
                    {
                        FlowEngine.EndUnitTesting();
                    }
                    SendTestCompleteNotificationForElementRegistration(registration.EntityName, results);
                }
                catch (Exception ex)
                {
                    log.Error(ex, $"Running the unit tests of {elementRegistrationId} after save failed");
                }
            });
        }

        /// <summary>Tells the current user how many of the tests passed; nothing is sent for no results.</summary>
        public static void SendTestCompleteNotificationForElementRegistration(string name, IEnumerable<UnitTestResult> results)
        {
            UnitTestResult[] all = (results ?? Enumerable.Empty<UnitTestResult>()).Where(r => r != null).ToArray();
            if (all.Length == 0)
                return;
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            string accountId = userContext?.GetAccount()?.AccountID;
            if (string.IsNullOrEmpty(accountId))
                return;

            int passed = all.Count(r => r.Result == TestResult.Pass);
            int failed = all.Count(r => r.Result == TestResult.Fail);
            int errors = all.Length - passed - failed;
            NotificationMessageType type = errors > 0 ? NotificationMessageType.Error
                : failed > 0 ? NotificationMessageType.Warning
                : NotificationMessageType.Information;
            NotificationMessage notification = new NotificationMessage($"Unit Tests: {name}",
                $"{all.Length} test(s) run: {passed} passed, {failed} failed, {errors} with errors.", type);
            NotificationService.Instance.SendPopupNotificationToAccount(userContext, accountId, UserIdentifierType.AccountID, notification);
        }

        /// <summary>The service layer form of the results, with the names of the tests and tested elements.</summary>
        public static ServiceLayer.Services.UnitTesting.UnitTestResult[] ConvertUnitTestType(UnitTestResult[] results)
        {
            List<ServiceLayer.Services.UnitTesting.UnitTestResult> converted = new List<ServiceLayer.Services.UnitTesting.UnitTestResult>();
            foreach (UnitTestResult result in results ?? new UnitTestResult[0])
            {
                if (result == null)
                    continue;
                UnitTest unitTest = string.IsNullOrEmpty(result.Id) ? null : unitTestORM.Fetch(result.Id);
                string targetId = unitTest?.ForElementRegistrationId ?? unitTest?.GetElementRegistrationId();
                ElementRegistration target = string.IsNullOrEmpty(targetId) ? null : registrationORM.Fetch(targetId);
                converted.Add(new ServiceLayer.Services.UnitTesting.UnitTestResult
                {
                    ResultType = result.Result,
                    UnitTestId = result.Id,
                    UnitTestName = unitTest?.DisplayName,
                    TargetId = targetId,
                    TargetName = target?.EntityName,
                    IsFlow = unitTest?.UnitTestData is FlowUnitTestData,
                    ExceptionDetails = string.Join(Environment.NewLine, result.Breaks.Select(b => b.BreakMessage)),
                    LastExecutedOn = result.RunDate,
                    State = GetUnitTestStateForElementRegistration(targetId)
                });
            }
            return converted.ToArray();
        }

        #endregion
    }
}
