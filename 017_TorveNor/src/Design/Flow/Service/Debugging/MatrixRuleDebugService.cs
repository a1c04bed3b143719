/*
 * Runs matrix rules in debug mode and manages their unit tests for the designer. A debug run
 * checks its parameters and loads the cached rule. It then builds one input dictionary from the
 * request, a saved inputs context, a unit test and sampling data, registers a DebugDataInfo, and
 * runs the rule while the engine's static debug flag and parameters are set; these are cleared in
 * a finally block. The unit test methods move data between UnitTest records stored through ORM and
 * dynamic object context providers registered by id. Edit contexts are built from a stored test,
 * and edits are written back through UnitTestHelper.GetUnitTestInfo.
 */
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using static TorveNor.Design.Flow.Service.Debugging.UnitTest;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Extenders = TorveNor.Utilities.Data.Extenders;

namespace TorveNor.Design.Flow.Service.Debugging
{
    [RegisterUser]
    [AutoRegisterService("MatrixRuleDebugService", typeof(IMatrixRuleDebugService))]
    public sealed class MatrixRuleDebugService: MatrixRuleExecutionService, IMatrixRuleDebugService
    {
        private readonly Log log = new Log(typeof(MatrixRuleExecutionService));
        
        /// <summary>
        /// Registers a new instance in ServicesHolder only when nothing is registered for the
        /// interface yet. Whatever is registered under IMatrixRuleDebugService is returned, so an
        /// instance registered elsewhere is used in place of a new one.
        /// </summary>
        public static IMatrixRuleDebugService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IMatrixRuleDebugService)))
                    ServicesHolder.RegisterService(typeof(IMatrixRuleDebugService), new MatrixRuleDebugService());
                return ServicesHolder.GetService<IMatrixRuleDebugService>();
            }
        }

        /// <inheritdoc />
        public Debugging.DebugData.DebugDataInfo StartMatrixRuleDebug(AbstractUserContext context, DebugParameters parameters)
        {
            // Both checks run before any engine state is touched, so a rejected request leaves
            // IsDebugging unchanged.
            if (parameters == null)
                throw new BusinessRuleException("No parameters sent.");

            string matrixRuleId = parameters.FlowOrRuleId;
            if (string.IsNullOrWhiteSpace(matrixRuleId))
                throw new BusinessRuleException("'FlowOrRuleId' not specified.");

            // retrieve the matrix rule
            MatrixRule matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleId, true);
            // The rule is served from cache. A missing id is
            // reported as a business error, not a null result.
            if (matrixRule == null)
                throw new BusinessRuleException("A matrix rule with id '" + matrixRuleId + "' was not found.");

            // retrieve the input values
             Dictionary<string, object> inputData = (parameters.InputData ?? new DataPair[0])
                .ToDictionary();
            
             // load input values from a saved 'InputsContext'
             if (!string.IsNullOrWhiteSpace(parameters.InputsContextId))
             {
                // The rule's full input descriptions are passed, or an empty array when the rule
                // returns null, so the helper never receives a null description list.
                DebugParametersUtil.ProcessInputDataFromContext(inputData, parameters.InputsContextId, matrixRule.GetAllInputData() ?? new DataDescription[0]);
             }
            
            // load input values from a UnitTest
            if (!string.IsNullOrWhiteSpace(parameters.UnitTestId))
            {
                // A unit test id that resolves to no MatrixRuleUnitTestData stops the run with a
                // business error instead of silently running without the test's inputs.
                MatrixRuleUnitTestData unitTestData = UnitTestHelper.GetUnitTestExtensionData<MatrixRuleUnitTestData>(parameters.UnitTestId);
                if (unitTestData == null)
                    throw new BusinessRuleException("Provided unit test doesn't have any data.");

                foreach (DataPair dataPair in unitTestData.GetInputs())
                {
                    // Assignment through the indexer, unlike Add, overwrites a value of the same
                    // name. For example, a request value A=1 followed by a unit test value A=2
                    // leaves A=2.
                    inputData[dataPair.Name] = dataPair.OutputValue;
                }
            }

            // load input values from 'Sampling Data'
            if (!string.IsNullOrWhiteSpace(parameters.SampleId))
            {
                // Sampling data is applied last, so its values win over the request and unit test
                // values for any shared name. A null result is skipped without error.
                DataPair[] samplingData = SamplingDataHelper.GetSamplingData(parameters.SampleId, matrixRule);

                if (samplingData != null)
                {
                    // The sample pairs are cloned before their values go into the dictionary, so
                    // the rule runs against copies rather than the returned objects.
                    foreach (DataPair dataPair in UnitTestHelper.CloneUnitTestData(samplingData))
                    {
                        inputData[dataPair.Name] = dataPair.OutputValue;
                    }
                }
            }

            // unique identifer for the entire debugging
            if (string.IsNullOrWhiteSpace(parameters.TopTrackingId))
                parameters.TopTrackingId = Guid.NewGuid().ToString();

            // The debug id is derived from the tracking id when absent. For example, a
            // TopTrackingId of "abc" gives "abc_debug", the same form that CreateDebugParameters
            // builds.
            if (string.IsNullOrWhiteSpace(parameters.DebuggingId))
                parameters.DebuggingId = parameters.TopTrackingId + "_debug";

            // we are preparing a setting state of the MatrixRuleEngine before entering 'RunMatrixRule' which is debuggable method, so MatrixRuleEngine will be put into a debugging state.
            MatrixRuleEngine.IsDebugging = true;
            // The engine holds these as static state, so it must be set before RunMatrixRule and
            // is reset in the finally block below.
            MatrixRuleEngine.DebuggingParams = parameters;

            // The info is registered under parameters.DebuggingId as its DebugDataId, which is the
            // key the next Retrieve call uses to get the stored debug data back.
            DebugDataInfo debugDataInfo = RegisterDebugDataInfo(matrixRule.MatrixRuleId, parameters);

            // retrieve registered debug data
            MatrixRuleDebugData debugData = DebugDataStorage.Retrieve(debugDataInfo.DebugDataId) as MatrixRuleDebugData;
            debugData.SetMatrixRule(matrixRule);
            
            
            try
            {
                // The merged dictionary is turned back into a DataPair array. The run is tied to
                // the registered info through its TrackingId.
                object result = MatrixRuleEngine.RunMatrixRule(matrixRule, inputData.ToDataPairArray(), debugDataInfo.TrackingId, true);
                // The call sits inside try, so the method still returns debugDataInfo when the
                // rule throws. In that case only the exception message is kept in the debug data.
                debugData?.SetOutputData(result);
            }
            catch (Exception exe)
            {
                debugData?.AddException(exe.Message);
            }
            finally
            {
                // Runs on success and failure alike, so later engine runs do not inherit the debug
                // flag or these parameters. The end time is stamped here so the stored data
                // records when the run finished, whatever the outcome.
                MatrixRuleEngine.IsDebugging = false;
                MatrixRuleEngine.DebuggingParams = null;
                if (debugData != null)
                {
                    debugData.End = DateUtilities.FastNow();
                }
            }
            
            // Callers pass DebugDataId from this result to GetMatrixRuleEntities to read the
            // stored run.
            return debugDataInfo;
        }

        /// <inheritdoc />
        public MatrixRuleDebugEntities GetMatrixRuleEntities(AbstractUserContext context, string debuggingEntityId)
        {
            // retrieve the matrix rule debug data
            MatrixRuleDebugData debugData = DebugDataStorage.Retrieve(debuggingEntityId) as MatrixRuleDebugData;
            // The error covers both an unknown id and stored debug data of another type, because
            // the as cast yields null in both cases.
            if (debugData == null)
                throw new InvalidOperationException("Matrix rule debug info not found.");

            // An edit session is opened only to read the rule's layout and is disposed straight
            // away. The fields are then copied from the returned object after disposal.
            MatrixRuleEditSessionCreated editSession = MatrixRuleEditService.Instance.StartEditSession(context, debugData.MatrixRuleId);
            MatrixRuleEditService.Instance.DisposeEditSession(context, editSession.SessionId);

            return new MatrixRuleDebugEntities
            {
                Intersections = editSession.Intersections,
                MatrixRuleType = editSession.RuleType,
                LeftFlowId = editSession.LeftFlowId,
                LeftFlowEntities = editSession.LeftFlowEntities,
                TopFlowId = editSession.TopFlowId, 
                TopFlowEntities = editSession.TopFlowEntities
            };
        }

        /// <inheritdoc />
        public MatrixRuleDebugEntities GetMatrixRuleEntitiesFromSession(AbstractUserContext context, string sessionId)
        {
            // This reuses a session the caller already holds. Unlike GetMatrixRuleEntities it does
            // not dispose the session, which stays with the caller.
            MatrixRuleEditSessionCreated editSession = MatrixRuleEditService.Instance.GetMatrixRuleEditingSession(context, sessionId);
            return new MatrixRuleDebugEntities
            {
                Intersections = editSession.Intersections,
                MatrixRuleType = editSession.RuleType,
                LeftFlowId = editSession.LeftFlowId,
                LeftFlowEntities = editSession.LeftFlowEntities,
                TopFlowId = editSession.TopFlowId, 
                TopFlowEntities = editSession.TopFlowEntities

            };
        }

        /// <summary>
        /// Builds the debug info from the parameters: DebuggingId becomes the storage key and
        /// TopTrackingId becomes the tracking id. The info is registered with DebugDataStorage
        /// before it is returned.
        /// </summary>
        internal static DebugDataInfo RegisterDebugDataInfo(string matrixRuleId, DebugParameters parameters)
        {
            var info = new DebugDataInfo
            {
                DebugDataId = parameters.DebuggingId,
                EntityType = DebugDataRootType.MatrixRule,
                EntityId = matrixRuleId,
                TrackingId = parameters.TopTrackingId
            };

            DebugDataStorage.Register(info, parameters);
            return info;
        }

        /// <inheritdoc/>
        public UnitTest AddUnitTestFromContextId(AbstractUserContext userContext, string matrixRuleId, string contextId)
        {
            
            // Expects the context registered under contextId to be a BlenderContextProvider whose
            // first inner provider is the DynamicObjectContextProvider that holds the entered test
            // data.
            var dynamicObjProvider = (DynamicObjectContextProvider) ((ContextProviderRegistration.Get(contextId) as BlenderContextProvider)
            .GetProviders()
            .FirstOrDefault());

            string unitTestId = this.AddUnitTestFromContext(userContext, matrixRuleId, dynamicObjProvider);
            // Unregister context.
            ContextProviderService.Instance.EditComplete(userContext, contextId, EditCompleteType.Saved);
            if (unitTestId == null)
            {
                return null;
            }
            var unitTestORM = new ORM<UnitTest>();
            // Returns the stored record fetched again by id, not the object built in AddUnitTest.
            return unitTestORM.Fetch(unitTestId);
        }

        /// <inheritdoc/>
        public UnitTest[] GetUnitTests(AbstractUserContext userContext, string matrixRuleId)
        {
            return UnitTestHelper.GetMatrixRuleUnitTests(matrixRuleId);
        }

        /// <summary>
        /// Attached to BeforeEditComplete in RegisterContextForEditUnitTest. It accepts either the
        /// dynamic provider itself or a Blender wrapper around it, and drops the inner provider's
        /// own registration by its ContextID once editing completes.
        /// </summary>
        private void BeforeProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            var dynamicProvider = sender as DynamicObjectContextProvider;
            if (dynamicProvider == null)
            {
                dynamicProvider = (DynamicObjectContextProvider) ((sender as BlenderContextProvider)
                    .GetProviders()
                    .FirstOrDefault());
            }

            if (dynamicProvider == null)
            {
                throw new ArgumentException("DynamicObjectContextProvider must be passed in on sender.", nameof(sender));
            }
            
            ContextProviderRegistration.UnregisterProvider(dynamicProvider.ContextID);
        }

        /// <inheritdoc />
        public string RegisterContextForEditUnitTest(AbstractUserContext userContext, MappingContext mapping, string unitTestId)
        {
            // The handler is attached before the provider is wrapped in a
            // MatrixRuleContextProvider and registered. The returned string is the id under which
            // SaveUnitTestFromContextId later looks the context up.
            var matrix = mapping.GetObject<MatrixRule>();
            var contextProvider = CreateContextForEditUnitTest(userContext, matrix, unitTestId);
            if (contextProvider == null)
            {
                throw new LoggedException("CreateContextForEditUnit returned null contextprovider");
            }
            contextProvider.BeforeEditComplete += BeforeProviderEditCompleted;
            return ContextProviderRegistration.RegisterContext(new MatrixRuleContextProvider(matrix, contextProvider));
        }

        /// <inheritdoc />
        public void SaveUnitTestFromContextId(AbstractUserContext userContext, string unitTestId, string contextId)
        {
            if (string.IsNullOrEmpty(unitTestId))
            {
                throw new ArgumentNullException(nameof(unitTestId));
            }
            // The context must be the MatrixRuleContextProvider registered by
            // RegisterContextForEditUnitTest. Its first inner provider holds the edited values.
            var contextProvider = (DynamicObjectContextProvider) ((ContextProviderRegistration.Get(contextId) as MatrixRuleContextProvider)
                .GetProviders()
                .FirstOrDefault());
            
            this.SaveUnitTestFromContext(unitTestId, contextProvider);
        }

        /// <inheritdoc />
        public DynamicObjectContextProvider CreateContextForAddUnitTest(AbstractUserContext userContext, string matrixRuleId)
        {
            // Passes null as the second argument, so the new context starts without prefilled data
            // from this call.
            var matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleId);
            return UnitTestService.CreateContextProviderToAddUnitTestForMatrixRule(matrixRule, null);
        }
        

        /// <inheritdoc />
        public bool MatrixRuleHasInputsForDebug(AbstractUserContext userContext, string ruleId)
        {
            var inputs = this.GetMatrixRuleInputsForDebug(userContext, ruleId);
            // Reports true only when GetMatrixRuleInputsForDebug returns a non-empty array.
            return ArrayUtilities.IsNotEmpty(inputs);
        }

        /// <inheritdoc />
        public DataDescription[] GetMatrixRuleInputsForDebug(AbstractUserContext userContext, string ruleId)
        {
            var matrixRule = MatrixRuleEngine.GetMatrixRuleById(ruleId, true, true, true);
            return matrixRule.GetProcessedDeclaredInputData();
        }


        #region Unit Test Context Helpers

        /// <inheritdoc />
        public DynamicObjectContextProvider CreateContextForEditUnitTest(AbstractUserContext context, MatrixRule matrixRule, string unitTestId)
        {
            ORM<UnitTest> unitTestORM = new ORM<UnitTest>();
            UnitTest unitTest = unitTestORM.Fetch(unitTestId);
            if (unitTest == null)
            {
                throw new LoggedException("UnitTest not found with Id: " + unitTestId);
            }
            
            MatrixRuleUnitTestData unitTestData = unitTest.GetExtensionData<MatrixRuleUnitTestData>();
            
            if (unitTestData == null)
            {
                throw new LoggedException("UnitTestData not defined for UnitTest with Id: " + unitTestId);
            }
            // Works on a clone, so filling in missing ids below does not change the extension data
            // object held by the fetched UnitTest; the Store calls persist the clone.
            unitTestData = ObjectGraphSerializer.Clone(unitTestData);
            
            ElementRegistration matRuleReg = ConfigurationStorageService.GetInternal(context, matrixRule.Id);
            if (matRuleReg == null)
            {
                throw new LoggedException("Matrix Rule '" + matrixRule.Id + "' does not exist");
            }

            // The editable properties are derived from the rule's full input descriptions, or from
            // an empty array when the rule returns none.
            DataDescription[] descriptions = UnitTestHelper.GetMatrixRuleUnitTestProperties(matrixRule.GetAllInputData() ?? new DataDescription[0]);

            List<DataPair> dataPairs = new List<DataPair>();
            dataPairs.Add(new DataPair("Test Name", unitTest.DisplayName));
            // Each input name gets an "INPUT_" prefix to keep it apart from the fixed fields. For
            // example, an input "Amount" appears as "INPUT_Amount".
            dataPairs.AddRange(unitTestData.Inputs.Select(dp => new DataPair("INPUT_" + dp.Name, dp.OutputValue)));

            if (string.IsNullOrEmpty(unitTestData.RunUnitTestRuleId))
            {
                // A missing evaluation rule is created on first edit and stored at once, so later
                // edits reuse the same rule id instead of creating another.
                unitTestData.RunUnitTestRuleId = UnitTestHelper.CreateEvaluationRuleForMatrixRule(matRuleReg);
                unitTestData.Store();
            }
            dataPairs.Add(new DataPair("Test Result Evaluation Rule", unitTestData.RunUnitTestRuleId));

            if (string.IsNullOrEmpty(unitTestData.FlowAsDataSourceId))
            {
                // Same lazy creation as above for the flow used as data source.
                unitTestData.FlowAsDataSourceId = UnitTestHelper.CreateFlowAsDataSourceForMatrixRule(matRuleReg);
                unitTestData.Store();
            }
            dataPairs.Add(new DataPair("Flow As Data Source", unitTestData.FlowAsDataSourceId));
            // The input data source is shown by its enum name rather than its numeric value.
            dataPairs.Add(new DataPair("Data Source for Unit Test Rule", EnumUtility.GetName(typeof(InputDataSource), unitTestData.InputDataSource)));

            return SelveNo.GetEditableDynamicObjectContextProvider(descriptions, dataPairs.ToArray());
        }

        /// <inheritdoc />
        public void SaveUnitTestFromContext(string unitTestId, DynamicObjectContextProvider contextProvider)
        {
            // The edited values are read from the provider's target data into a UnitTestInfo,
            // which SaveUnitTest writes to the stored record.
            UnitTestHelper.GetUnitTestInfo(contextProvider.Target.Data, out UnitTestInfo unitTestInfo);
            
            SaveUnitTest(unitTestId, unitTestInfo);
        }

        private void SaveUnitTest(string unitTestId, UnitTestInfo unitTestInfo)
        {
            ORM<UnitTest> unitTestORM = new ORM<UnitTest>();
            UnitTest unitTest = unitTestORM.Fetch(unitTestId);
            if (unitTest == null)
            {
                throw new LoggedException("UnitTest not found with Id: '" + unitTestId + "'.");
            }

            // Both the display name and the entity name follow the name entered in the context.
            unitTest.DisplayName = unitTestInfo.Name;
            unitTest.EntityName = unitTestInfo.Name;

            MatrixRuleUnitTestData unitTestData = unitTest.ExtensionData as MatrixRuleUnitTestData;
            // Extension data that is missing or of another type is replaced by a new
            // MatrixRuleUnitTestData, so the assignments below always have a target.
            if (unitTestData == null)
            {
                unitTestData = new MatrixRuleUnitTestData();
                unitTest.ExtensionData = unitTestData;
            }

            unitTestData.Inputs = unitTestInfo.Inputs;
            unitTestData.InputDataSource = unitTestInfo.InputDataSource;
            // An empty id from the context keeps the stored evaluation rule rather than clearing
            // it. The same rule applies to the flow data source id below.
            if (!string.IsNullOrEmpty(unitTestInfo.ResultEvalRuleId))
            {
                unitTestData.RunUnitTestRuleId = unitTestInfo.ResultEvalRuleId;
            }

            if (!string.IsNullOrEmpty(unitTestInfo.FlowAsDataSourceId))
            {
                unitTestData.FlowAsDataSourceId = unitTestInfo.FlowAsDataSourceId;
            }

            unitTestORM.Store(unitTest);
        }
        

        /// <inheritdoc />
        public string AddUnitTestFromContext(AbstractUserContext userContext, string matrixRuleId, DynamicObjectContextProvider contextProvider)
        {
            UnitTestHelper.GetUnitTestInfo(contextProvider.Target.Data, out UnitTestInfo unitTestInfo);

            return AddUnitTest(userContext, matrixRuleId, unitTestInfo);
        }

        /// <inheritdoc />
        public string AddUnitTest(AbstractUserContext userContext, string ruleId, UnitTestInfo unitTestInfo)
        {
            // The new test is filed in the folder that UnitTestHelper resolves for the rule.
            string folderId = UnitTestHelper.GetUnitTestFolderId(ruleId);
            
            UnitTest unitTest = new UnitTest();
            unitTest.DisplayName = unitTestInfo.Name;
            unitTest.EntityName = unitTestInfo.Name;
            unitTest.ForElementRegistrationId = ruleId;
            unitTest.EntityFolderID = folderId;
            // Unlike SaveUnitTest, the ids are copied as given, even when they are empty.
            unitTest.ExtensionData = new MatrixRuleUnitTestData
            {
                Inputs = unitTestInfo.Inputs, 
                RunUnitTestRuleId = unitTestInfo.ResultEvalRuleId,
                InputDataSource = unitTestInfo.InputDataSource,
                FlowAsDataSourceId = unitTestInfo.FlowAsDataSourceId
            };
            var unitTestORM = new ORM<UnitTest>();
            
            unitTestORM.Store(unitTest);
            // The id is read after Store, which the callers then use to fetch the record or check
            // whether creation succeeded.
            return unitTest.Id;
        }

        /// <inheritdoc />
        public void DeleteUnitTest(AbstractUserContext userContext, string unitTestId)
        {
            UnitTestHelper.DeleteUnitTest(unitTestId);
        }

        /// <inheritdoc />
        public UnitTestResult EvaluateUnitTestForRule(AbstractUserContext userContext, string matrixRuleId, string unitTestId)
        {
            var matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleId, true, false, false);
            // The rule is loaded with the same first flag as in StartMatrixRuleDebug, and its
            // other two flags are false.
            return UnitTestHelper.EvaluateUnitTestForMatrix(unitTestId, matrixRule);
        }

        #endregion
        
        /// <summary>
        /// Builds parameters in the same form StartMatrixRuleDebug completes on its own: each call
        /// gets a fresh Guid tracking id and a debug id made by appending "_debug" to it.
        /// </summary>
        internal static DebugParameters CreateDebugParameters(string matrixRuleId, DataPair[] inputData = null)
        {
            var param = new DebugParameters
            {
                FlowOrRuleId = matrixRuleId,
                TopTrackingId = Guid.NewGuid().ToString()
            };
            
            param.DebuggingId = param.TopTrackingId + "_debug";
            param.InputData = inputData;
            return param;
        }
    }
}
