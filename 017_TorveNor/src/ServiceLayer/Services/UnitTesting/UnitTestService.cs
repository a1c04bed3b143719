/*
 * Lists, runs and edits unit tests attached to flows, rules and matrix rules. A run switches the
 * FlowEngine into unit-testing mode, executes every test of one element registration or of all
 * registrations in a folder, and converts the debugging results to service results. Runs of a
 * single element may then email the element's owner a pass/fail/error summary. Adding a test
 * registers a blender context provider that wraps a dynamic-object input provider, seeded with
 * earlier inputs plus three internal pairs. Most other calls dispatch on MappingContext.Type to
 * UnitTestHelper or a per-type debug service and throw LoggedException for any other type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Data.Common;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    [RegisterUser]
    [AutoRegisterService("UnitTestService", typeof(IUnitTestService))]
    public class UnitTestService : AuthenticatedService, IUnitTestService
    {
        #region Singleton
        /// <summary>
        /// Registers a new UnitTestService in ServicesHolder on first access only; after that,
        /// whatever is registered under IUnitTestService is returned, even if it was registered
        /// elsewhere.
        /// </summary>
        public static IUnitTestService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IUnitTestService)))
                    ServicesHolder.RegisterService<IUnitTestService>(new UnitTestService());
                return ServicesHolder.GetService<IUnitTestService>();
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Shared mapper for UnitTest rows; GetTestsInFolder and GetUnitTest read through it.
        /// </summary>
        readonly ORM<UnitTest> orm = new ORM<UnitTest>();
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Fetches every UnitTest whose entity_folder_id equals folderId, with the value passed
        /// through KeyFieldConverter; a folder with no tests yields whatever Fetch returns for no
        /// matches.
        /// </summary>
        public UnitTest[] GetTestsInFolder(AbstractUserContext userContext, string folderId)
        {
            FieldWhereCondition where = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
            {
                FieldConverter = new KeyFieldConverter()
            };
            return orm.Fetch(new WhereCondition[] { where });
        }
        /// <summary>
        /// Same shared runner as the rule and matrix entry points, so a flow run also goes through
        /// the owner notification.
        /// </summary>
        public UnitTestResult[] ExecuteUnitTestsForFlow(AbstractUserContext userContext, string flowId, bool throwExceptionOnNoUnitTests)
        {
            return RunUnitTestsForElementRegistration(userContext, flowId);
        }

        /// <summary>
        /// Sends nothing when there are no results or NotifyOwnerOnUnitTestFailure is off. In
        /// OnFailures mode a run needs at least one Fail or Error result to notify. In any other
        /// mode every non-empty run qualifies.
        /// </summary>
        internal static void InformOwnerOfTestBreaks(AbstractUserContext userContext, UnitTestResult[] unitTestResults, ElementRegistration flowSource)
        {
            if (unitTestResults.IsEmpty()
                || DesignerSettings.Instance.NotifyOwnerOnUnitTestFailure == false
                )
                return;

            if (DesignerSettings.Instance.UnitTestNotificationToOwnerType == UnitTestNotificationToOwnerType.OnFailures
                && !unitTestResults.Any(s=> s.ResultType == TestResult.Error ||  s.ResultType == TestResult.Fail))
                return;


            Account currentAccount = userContext.GetAccount();
            // Mail goes out only when the element has an owner email, the caller has an account,
            // that account is not the SYSTEM ACCOUNT, and the caller is not the owner, so owners
            // never get mail for their own runs.
            if (!string.IsNullOrEmpty(flowSource.OwnerEmail)
                && currentAccount != null
                && currentAccount.AccountID != "SYSTEM ACCOUNT"
                && currentAccount.EmailAddress != flowSource.OwnerEmail)
            {
                // The owner's account is looked up under a fresh SystemUserContext; if no account
                // has that email, no mail is sent.
                var accountDetails = AccountService.Instance.GetByEmail(new SystemUserContext(), flowSource.OwnerEmail);
                if(accountDetails != null)
                {
                    // Each result type is counted on its own; results with any other ResultType
                    // appear in no count. With 2 Fail, 5 Pass and 1 Error the body is three lines:
                    // "Tests Failed: 2 Tests ", "Passed Tests: 5 Tests ", "Exception Tests: 1
                    // Tests".
                    int illegalsFlowCount = unitTestResults.Count(s => s.ResultType == TestResult.Fail);
                    int errorFlowCount = unitTestResults.Count(s => s.ResultType == TestResult.Error);
                    int resultFlowCount = unitTestResults.Count(s => s.ResultType == TestResult.Pass);
                    string body = string.Format("Tests Failed: {0} Tests {1}Passed Tests: {2} Tests {3}Exception Tests: {4} Tests", illegalsFlowCount, Environment.NewLine, resultFlowCount, Environment.NewLine, errorFlowCount);
                    // Sent with the ambient context from UserContextHolder, not the userContext
                    // argument; the subject is the element's EntityName followed by " Unit Tests
                    // Result".
                    NotificationService.Instance.SendNotificationToAccount(UserContextHolder.GetCurrent(),
                        flowSource.OwnerEmail, UserIdentifierType.EmailAddress, NotificationCommunicationType.Email, 
                        new NotificationMessage(flowSource.EntityName + " Unit Tests Result", body));
                }
            }
        }

        public UnitTestResult[] ExecuteUnitTestsForMatrixRule(AbstractUserContext userContext, string ruleId, bool throwExceptionOnNoUnitTests)
        {
            return RunUnitTestsForElementRegistration(userContext, ruleId);
        }

        public UnitTestResult[] ExecuteUnitTestsForRule(AbstractUserContext userContext, string ruleId, bool throwExceptionOnNoUnitTests)
        {
            return RunUnitTestsForElementRegistration(userContext, ruleId);
        }

        /// <summary>
        /// Shared by the flow, rule and matrix-rule entry points; the id is an ElementRegistration
        /// id, whatever the element type.
        /// </summary>
        private UnitTestResult[] RunUnitTestsForElementRegistration(AbstractUserContext userContext, string elementregistrationId)
        {
            try
            {
                // Starting test mode inside the try means EndUnitTesting in the finally still runs
                // if the start itself throws, and the engine leaves test mode however the run
                // ends.
                FlowEngine.StartUnitTesting();
                List<UnitTestResult> listOfResult = new List<UnitTestResult>();
                var elementRegistrationORM = new ORM<ElementRegistration>();
                // Loaded fresh through the ORM, unlike EvaluateUnitTestForElementRegistration,
                // which reads the entity cache.
                ElementRegistration elementRegistration = elementRegistrationORM.Fetch(elementregistrationId);
                List<TorveNor.Design.Flow.Service.Debugging.UnitTestResult> listesults = UnitTestHelper.ExecuteAllUnitTestForElementRegistration(userContext, elementRegistration);
                listOfResult.AddRange(UnitTestHelper.ConvertUnitTestType(listesults.ToArray()));

                // Notification runs while the engine is still in test mode; if it throws, the
                // exception propagates and the caller gets no results.
                InformOwnerOfTestBreaks(userContext, listOfResult.ToArray(), elementRegistration);
                return listOfResult.ToArray();
            }
            finally
            {
                FlowEngine.EndUnitTesting();
            }
        }
        /// <summary>
        /// Runs the tests of every ElementRegistration in the folder and concatenates the converted
        /// results in the order the folder returns them. No owner is notified. An empty folder
        /// gives an empty array.
        /// </summary>
        public UnitTestResult[] ExecuteUnitTestsForDesignerFolder(AbstractUserContext userContext, string folderId)
        {
            FlowEngine.StartUnitTesting();
            try
            {
                ElementRegistration[] erItems = Folder.Folder.GetEntitiesInFolder<ElementRegistration>(folderId);
                List<UnitTestResult> listOfTetResult = new List<UnitTestResult>();
                foreach (ElementRegistration registrationItem in erItems)
                {
                    List<TorveNor.Design.Flow.Service.Debugging.UnitTestResult> listOfTestResult = UnitTestHelper.ExecuteAllUnitTestForElementRegistration(userContext, registrationItem);
                    listOfTetResult.AddRange(UnitTestHelper.ConvertUnitTestType(listOfTestResult.ToArray()));
                }
                return listOfTetResult.ToArray();
            }
            finally
            {
                FlowEngine.EndUnitTesting();
            }
        }
        /// <summary>
        /// Builds an editing context for a new test. The type-specific input provider is created,
        /// assigned to inputProvider inside the constructor argument, and wrapped by a flow, rule
        /// or matrix provider. Two handlers are attached, and the registered context id is returned
        /// for later use with AddUnitTestFromContextId.
        /// </summary>
        public string RegisterContextToAddUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string inputsContextId)
        {

            if (mappingContext == null)
            {
                throw new ArgumentNullException("mappingContext");
            }

            // When an earlier inputs context is given, its data is cloned; the Create methods
            // below then pass this clone, not that context's own pairs, to AddInputPrefix.
            DataPair[] existingData = !String.IsNullOrEmpty(inputsContextId) ? UnitTestHelper.GetCloneOfDataInContext(inputsContextId) : null;

            BlenderContextProvider provider = null;

            DynamicObjectContextProvider inputProvider = null;

            if (mappingContext.Type == MappingContextType.Rule)
            {
                Rule rule = mappingContext.GetObject<Rule>();
                provider = new RuleContextProvider(rule, inputProvider = UnitTestService.CreateContextProviderToAddUnitTestForRule(rule, existingData));
            }
            else if (mappingContext.Type == MappingContextType.Flow)
            {
                Flow flow = mappingContext.GetObject<Flow>();
                provider = new FlowContextProvider(flow, inputProvider = CreateContextProviderToAddUnitTestForFlow(flow, existingData));
            }
            else if (mappingContext.Type == MappingContextType.Matrix)
            {
                MatrixRule matrixRule = mappingContext.GetObject<MatrixRule>();
                provider = new MatrixRuleContextProvider(matrixRule, inputProvider = UnitTestService.CreateContextProviderToAddUnitTestForMatrixRule(matrixRule, existingData));
            }
            // Any other mapping type leaves provider null and throws here, before inputProvider is
            // dereferenced.
            if (provider == null)
            {
                throw new LoggedException("unknown mapping context");
            }
            // On edit completion the wrapped input provider is unregistered (see
            // BeforeProviderEditCompleted).
            provider.BeforeEditComplete += new ContextProviderEditCompleteEventHandler(BeforeProviderEditCompleted);
            // Ties input validation to the required Test Name check.
            inputProvider.GetValidationIssuesEvent += new DynamicObjectContextProvider.ContextProviderValidationIssuesHandler(GetUnitTestValidationIssues);
            return ContextProviderRegistration.RegisterContext(provider);
        }

        /// <summary>
        /// All three supported types read tests by the mapping context's ElementId; the switch only
        /// rejects other types.
        /// </summary>
        public UnitTest[] GetUnitTests(AbstractUserContext userContext, MappingContext mappingContext)
        {
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                    return UnitTestHelper.GetUnitTests(mappingContext.ElementId);
                case MappingContextType.Rule:
                    return UnitTestHelper.GetUnitTests(mappingContext.ElementId);
                case MappingContextType.Matrix:
                    return UnitTestHelper.GetUnitTests(mappingContext.ElementId);
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// An empty id is rejected the same way as a null one.
        /// </summary>
        public UnitTest GetUnitTest(AbstractUserContext userContext, string unitTestId)
        {
            if (string.IsNullOrEmpty(unitTestId))
            {
                throw new ArgumentNullException("unitTestId");
            }

            return orm.Fetch(unitTestId);
        }

        /// <summary>
        /// Flow and rule edit contexts come from UnitTestHelper, while matrix rules go through
        /// MatrixRuleDebugService with the user context.
        /// </summary>
        public string RegisterContextForEditUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId)
        {
            object contextObject = mappingContext.GetObject();
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                case MappingContextType.Rule:
                    return UnitTestHelper.RegisterContextForEditUnitTest(mappingContext, unitTestId);
                case MappingContextType.Matrix:
                    return MatrixRuleDebugService.Instance.RegisterContextForEditUnitTest(userContext, mappingContext, unitTestId);
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// Unlike editing, copying uses UnitTestHelper for all three types.
        /// </summary>
        public string RegisterContextForCopyUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId)
        {
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                case MappingContextType.Rule:
                case MappingContextType.Matrix:
                    return UnitTestHelper.RegisterContextForCopyUnitTest(mappingContext, unitTestId);
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// Turns a filled-in context, usually one returned by RegisterContextToAddUnitTest, into a
        /// stored test through the debug service for the element's type.
        /// </summary>
        public UnitTest AddUnitTestFromContextId(AbstractUserContext userContext, MappingContext mappingContext, string contextId)
        {
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                    return FlowDebugService.Instance.AddUnitTestFromContextId(userContext, mappingContext.ElementId, contextId);
                case MappingContextType.Rule:
                    return RuleDebugService.Instance.AddUnitTestFromContextId(userContext, mappingContext.ElementId, contextId);
                case MappingContextType.Matrix:
                    return MatrixRuleDebugService.Instance.AddUnitTestFromContextId(userContext, mappingContext.ElementId, contextId);
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// Updates an existing test from a context; same per-type dispatch as
        /// AddUnitTestFromContextId.
        /// </summary>
        public void SaveUnitTestFromContextId(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId, string contextId)
        {
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                    FlowDebugService.Instance.SaveUnitTestFromContextId(userContext, unitTestId, contextId);
                    break;
                case MappingContextType.Rule:
                    RuleDebugService.Instance.SaveUnitTestFromContextId(userContext, unitTestId, contextId);
                    break;
                case MappingContextType.Matrix:
                    MatrixRuleDebugService.Instance.SaveUnitTestFromContextId(userContext, unitTestId, contextId);
                    break;
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }
        /// <summary>
        /// Reads the registration from the entity cache and returns the raw debugging results. It
        /// does not convert them, does not notify the owner and does not call Start/EndUnitTesting.
        /// </summary>
        public TorveNor.Design.Flow.Service.Debugging.UnitTestResult[] EvaluateUnitTestForElementRegistration(AbstractUserContext userContext, string elementRegistrationId)
        {
            var elementRegistration = EntityCache<ElementRegistration>.GetCache().GetById(elementRegistrationId);
            return UnitTestHelper.ExecuteAllUnitTestForElementRegistration(userContext, elementRegistration).ToArray();
        }

        /// <summary>
        /// Flow and rule evaluation pass true as a third argument; the matrix overload takes no
        /// such argument.
        /// </summary>
        public TorveNor.Design.Flow.Service.Debugging.UnitTestResult EvaluateUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId)
        {
            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                    return UnitTestHelper.EvaluateUnitTestForFlow(unitTestId, mappingContext.GetObject<Flow>(), true);
                case MappingContextType.Rule:
                    return UnitTestHelper.EvaluateUnitTestForRule(unitTestId, mappingContext.GetObject<Rule>(), true);
                case MappingContextType.Matrix:
                    return UnitTestHelper.EvaluateUnitTestForMatrix(unitTestId, mappingContext.GetObject<MatrixRule>());
                default:
                    throw new LoggedException("Unknown type of MappingContextType");
            }
        }

        /// <summary>
        /// Deletes by id alone; the mapping context is not consulted.
        /// </summary>
        public void DeleteUnitTest(AbstractUserContext userContext, MappingContext mappingContext, string unitTestId)
        {
            UnitTestHelper.DeleteUnitTest(unitTestId);
        }
        #endregion


        #region Static Helper Methods
        /// <summary>
        /// Fails with LoggedException if the rule has no registration. Otherwise it prefixes any
        /// given inputs and appends three internal pairs in a fixed order: a newly created
        /// evaluation rule id, a flow-as-data-source id, and the name of InputDataSource.Constant.
        /// Two inputs give five pairs; null inputs give just the three.
        /// </summary>
        internal static DynamicObjectContextProvider CreateContextProviderToAddUnitTestForRule(Rule rule, DataPair[] inputData = null)
        {

            ElementRegistration ruleRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), rule.Id);
            if (ruleRegistration == null)
            {
                throw new LoggedException("Rule " + rule.Id + " does not exist");
            }

            if (inputData != null)
            {
                // AddInputPrefix is called for its effect on the array in place; its return value,
                // if any, is not used.
                UnitTestHelper.AddInputPrefix(inputData);
            }

            // A new evaluation rule and, below, a data-source flow are created on each call, so
            // every registered add context gets its own.
            string evaluationRuleId = UnitTestHelper.CreateEvaluationRuleForRule(ruleRegistration);
            DataPair[] unitTestInternalInput = new DataPair[] { new DataPair("Test Result Evaluation Rule", evaluationRuleId) };
            inputData = inputData != null ? inputData.Concat(unitTestInternalInput).ToArray() : unitTestInternalInput;

            string source = UnitTestHelper.CreateFlowAsDataSourceForRule(ruleRegistration);
            unitTestInternalInput = new DataPair[] { new DataPair("Flow As Data Source", source) };
            inputData = inputData.Concat(unitTestInternalInput).ToArray();

            unitTestInternalInput = new DataPair[] { new DataPair("Data Source for Unit Test Rule", EnumUtility.GetName(typeof(InputDataSource), InputDataSource.Constant)) };
            inputData = inputData.Concat(unitTestInternalInput).ToArray();

            DataPair[] contextData = inputData;
            // The editable properties come from the rule's processed declared inputs, not from the
            // pairs built above.
            DataDescription[] propTypes = UnitTestHelper.GetRuleUnitTestProperties(rule.GetProcessedDeclaredInputData());
            return propTypes.GetEditableDynamicObjectContextProvider(contextData, true);
        }

        /// <summary>
        /// Same steps as the rule version, keyed by MatrixRuleId. The explicit null check gives the
        /// same merge result: prefixed inputs plus the evaluation pair, or the evaluation pair
        /// alone.
        /// </summary>
        internal static DynamicObjectContextProvider CreateContextProviderToAddUnitTestForMatrixRule(MatrixRule rule, DataPair[] inputData = null)
        {
            ElementRegistration matrixRuleRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), rule.MatrixRuleId);
            if (matrixRuleRegistration == null)
            {
                throw new LoggedException("Matrix Rule '" + rule.MatrixRuleId + "' does not exist.");
            }

            if (inputData != null)
            {
                UnitTestHelper.AddInputPrefix(inputData);
            }

            string evaluationRuleId = UnitTestHelper.CreateEvaluationRuleForMatrixRule(matrixRuleRegistration);
            DataPair[] unitTestInternalInput = new DataPair[] { new DataPair("Test Result Evaluation Rule", evaluationRuleId) };
            var mergedInputData = (inputData != null ? inputData.Concat(unitTestInternalInput).ToArray() : null);
            if (mergedInputData == null)
            {
                mergedInputData = unitTestInternalInput;
            }
            inputData = mergedInputData;
            string source = UnitTestHelper.CreateFlowAsDataSourceForMatrixRule(matrixRuleRegistration);
            unitTestInternalInput = new DataPair[] { new DataPair("Flow As Data Source", source) };
            inputData = inputData.Concat(unitTestInternalInput).ToArray();

            unitTestInternalInput = new DataPair[] { new DataPair("Data Source for Unit Test Rule", EnumUtility.GetName(typeof(InputDataSource), InputDataSource.Constant)) };
            inputData = inputData.Concat(unitTestInternalInput).ToArray();

            DataPair[] contextData = inputData;
            // Matrix-specific property descriptions over the matrix rule's processed declared
            // inputs.
            DataDescription[] propTypes = UnitTestHelper.GetMatrixRuleUnitTestProperties(rule.GetProcessedDeclaredInputData());
            return propTypes.GetEditableDynamicObjectContextProvider(contextData, true);
        }
        /// <summary>
        /// Takes the first provider inside the blender, which RegisterContextToAddUnitTest sets up
        /// as the input provider, and unregisters its context id. The outer provider is not
        /// unregistered here. If the first inner provider is not a DynamicObjectContextProvider,
        /// ArgumentException is thrown.
        /// </summary>
        private static void BeforeProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            var providerWithInput = (sender as BlenderContextProvider).GetProviders().FirstOrDefault() as DynamicObjectContextProvider;
            if (providerWithInput == null)
            {
                throw new ArgumentException("DynamicObjectContextProvider must be passed in on sender", "sender");
            }
            ContextProviderRegistration.UnregisterProvider(providerWithInput.ContextID);
        }
        /// <summary>
        /// Same sequence as the rule version, but the property descriptions are read before the
        /// inputs are prefixed, and a missing registration fails with its own message.
        /// </summary>
        internal static DynamicObjectContextProvider CreateContextProviderToAddUnitTestForFlow(Flow f, DataPair[] inputData = null)
        {

            ElementRegistration flowRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), f.Id);
            if (flowRegistration == null)
            {
                throw new LoggedException("Flow " + f.Id + " does not exists");
            }
            DataDescription[] flowPropType = UnitTestHelper.GetFlowUnitTestProperties(f.GetProcessedDeclaredInputData());

            if (inputData != null)
            {
                UnitTestHelper.AddInputPrefix(inputData);
            }

            string evaluationRuleId = UnitTestHelper.CreateEvaluationRuleForFlow(flowRegistration);
            DataPair[] unitTestInternalInput = new DataPair[] { new DataPair("Test Result Evaluation Rule", evaluationRuleId) };
            inputData = inputData != null ? inputData.Concat(unitTestInternalInput).ToArray() : unitTestInternalInput;

            string source = UnitTestHelper.CreateFlowAsDataSourceForFlow(flowRegistration);
            unitTestInternalInput = new DataPair[] { new DataPair("Flow As Data Source", source) };
            inputData = inputData.Concat(unitTestInternalInput).ToArray();

            unitTestInternalInput = new DataPair[] { new DataPair("Data Source for Unit Test Rule", EnumUtility.GetName(typeof(InputDataSource), InputDataSource.Constant)) };
            inputData = inputData.Concat(unitTestInternalInput).ToArray();

            // ToArray passes a new array with the same descriptions to the extension method.
            return flowPropType.ToArray().GetEditableDynamicObjectContextProvider(inputData, true);
        }
        #endregion

        #region Static Helper
        /// <summary>
        /// Reports one Fatal issue, tied to the "Test Name" property, when the target has no "Test
        /// Name" pair or that pair's OutputValue is null, empty or not a string. Otherwise it
        /// returns an empty array.
        /// </summary>
        internal static ValidationIssue[] GetUnitTestValidationIssues(DynamicObjectContextProvider sender, EventArgs args)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            string unitTestName = null;
            DynamicObject dynamicObject = sender.Target;
            if (dynamicObject != null)
            {
                // Null Data is treated as an empty set; if several pairs share the name, only the
                // first counts.
                DataPair pair = (dynamicObject.Data ?? new DataPair[0]).Where(d => d.Name == "Test Name").FirstOrDefault();
                if (pair != null)
                {
                    unitTestName = pair.OutputValue as string;
                }
            }
            if (string.IsNullOrEmpty(unitTestName))
            {
                issues.Add(new ValidationIssue(sender.Target, "Test Name cannot be left empty", "", BreakLevel.Fatal, "Test Name"));
            }

            return issues.ToArray();
        }
        #endregion
    }
}
