/*
 * Runs rules in debug mode and manages their unit tests. Each run method sets the shared
 * RuleEngine.IsDebugging flag before running and clears it in a finally block. It catches failures
 * from the run and returns them as a DataPair named "exception", though argument and lookup checks
 * made before the try still throw. Unit tests are edited through dynamic object context providers:
 * CreateContextForEditUnitTest fills one from stored data, and SaveUnitTestFromContext or
 * AddUnitTestFromContext read the edited object back and persist it. StartRuleDebug merges inputs
 * from several sources, then registers and records a debug session.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;

using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.InputData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Xml;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// Registered under the name "RuleDebugService" for IRuleDebugService; RunRule and the truth
	/// table runner come from the RuleExecutionService base class.
	/// </summary>
	[AutoRegisterService("RuleDebugService", typeof(IRuleDebugService))]
	[RegisterUser]
	public sealed class RuleDebugService : RuleExecutionService, IRuleDebugService
	{
		/// <summary>
		/// Logger for StartRuleDebug; the static DebugSampleData cannot reach it and creates its
		/// own Log.
		/// </summary>
		private readonly Log log = new Log(typeof(RuleDebugService));

        /// <summary>
        /// The first access registers a new RuleDebugService in ServicesHolder; after that it
        /// returns whatever instance the holder keeps for IRuleDebugService.
        /// </summary>
        public static IRuleDebugService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IRuleDebugService)))
                {
                    ServicesHolder.RegisterService(typeof(IRuleDebugService), new RuleDebugService());
                }
                return ServicesHolder.GetService<IRuleDebugService>();
            }
        }

		/// <summary>
		/// Runs the rule with null input data, so the rule gets no caller-supplied inputs.
		/// </summary>
		public DataPair RunRuleWithTrackingId(AbstractUserContext userContext, string ruleId, string ruleTrackingId)
		{
			// Set before the try so that the finally block resets it on every path out of the run.
			RuleEngine.IsDebugging = true;
			try
			{
				return SelveNo.EnsureClientSideData(RuleExecutionService.RunRule(userContext, ruleId, null, ruleTrackingId, true));
			}
			catch (Exception e)
			{
				// Only the exception message reaches the caller, as the value of a pair named
				// "exception", instead of the exception being rethrown.
				return new DataPair("exception", e.Message);
			}
			finally
			{
				RuleEngine.IsDebugging = false;
			}
		}

        /// <summary>
        /// Same run-and-wrap pattern as RunRuleWithTrackingId, but passes the caller's data pairs
        /// to the rule as inputs.
        /// </summary>
        public DataPair RunRuleWithDataAndTrackingId(AbstractUserContext userContext, string ruleId, DataPair[] data, string ruleTrackingId)
		{
			RuleEngine.IsDebugging = true;
			try
			{
				return SelveNo.EnsureClientSideData(RuleExecutionService.RunRule(userContext, ruleId, data, ruleTrackingId, true));
			}
			catch (Exception e)
			{
				return new DataPair("exception", e.Message);
			}
			finally
			{
				RuleEngine.IsDebugging = false;
			}
		}

        public DataPair RunRuleFromStoredDataAndTrackingId(AbstractUserContext userContext, string ruleId, string ruleInputDataId, string ruleTrackingId)
		{
			// A null id throws before the debugging flag is set. A failed load below happens
			// inside the try and comes back as an "exception" pair.
			if (ruleInputDataId == null)
			{
				throw new ArgumentNullException("ruleInputDataId");
			}
			RuleEngine.IsDebugging = true;
			try
			{
				// Inputs are loaded from stored rule input data by id.
				DataPair[] data = InputDataService.Instance.GetInputData(userContext, ruleInputDataId);
				return SelveNo.EnsureClientSideData(RuleExecutionService.RunRule(userContext, ruleId, data, ruleTrackingId, true));
			}
			catch (Exception e)
			{
				return new DataPair("exception", e.Message);
			}
			finally
			{
				RuleEngine.IsDebugging = false;
			}
		}

        /// <summary>
        /// Uses the data currently held by an editing context's target object as the rule inputs.
        /// </summary>
        public DataPair RunRuleWithEditingDataAndTrackingId(AbstractUserContext userContext, string ruleId, string contextId, string ruleTrackingId)
		{
			// This cast and the two checks below run outside the try. A missing provider, a
			// provider of another type, or a null Target throws to the caller instead of becoming
			// an "exception" pair.
			DynamicObjectContextProvider dynamicObjectContextProvider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true, false);
			if (dynamicObjectContextProvider == null)
			{
                throw new LoggedException(String.Format("provider not found for context '{0}'", contextId));
			}
			if (dynamicObjectContextProvider.Target == null)
			{
				throw new LoggedException("Target object is null");
			}
			RuleEngine.IsDebugging = true;
			try
			{
                return SelveNo.EnsureClientSideData(RuleExecutionService.RunRule(userContext, ruleId, UnitTestHelper.GetInputsFromUnitTestDynamicObjData(dynamicObjectContextProvider.Target.Data), ruleTrackingId, true));
			}
			catch (Exception e)
			{
                return new DataPair("exception", e.Message);
            }
			finally
			{
				RuleEngine.IsDebugging = false;
			}
		}

        /// <summary>
        /// Runs the rule with the inputs saved in a unit test's RuleUnitTestData. The UnitTest
        /// entity and its extension data must both exist, or a LoggedException is thrown before
        /// debugging starts.
        /// </summary>
        public DataPair RunRuleWithUnitTestAndTrackingId(AbstractUserContext userContext, string ruleId, string unitTestId, string ruleTrackingId)
		{
			if (ruleId == null)
			{
				throw new ArgumentNullException("ruleId");
			}
			if (unitTestId == null)
			{
				throw new ArgumentNullException("unitTestId");
			}
			ORM<UnitTest> orm = new ORM<UnitTest>();
			UnitTest unitTest = orm.Fetch(unitTestId, false, false);
			if (unitTest == null)
			{
				throw new LoggedException("UnitTest " + unitTestId + " does not exists");
			}
			RuleUnitTestData unitTestExtensionData = UnitTestHelper.GetUnitTestExtensionData<RuleUnitTestData>(unitTestId, true);
			if (unitTestExtensionData == null)
			{
				throw new LoggedException("there's no RuleUnitTestData attached to UnitTest " + unitTestId);
			}
			RuleEngine.IsDebugging = true;
			try
			{
				return SelveNo.EnsureClientSideData(RuleExecutionService.RunRule(userContext, ruleId, unitTestExtensionData.GetInputs(), ruleTrackingId, true));
			}
			catch (Exception e)
			{
				return new DataPair("exception", e.Message);
            }
			finally
			{
				RuleEngine.IsDebugging = false;
			}
		}

		/// <summary>
		/// Loads the rule and asks UnitTestService for a context provider prepared for entering a
		/// new unit test, passing null as the second argument.
		/// </summary>
		public DynamicObjectContextProvider CreateContextForAddUnitTest(AbstractUserContext userContext, string ruleId)
		{
            Rule rule = RuleEngine.LoadRuleByID(ruleId, true, true, false);
			return UnitTestService.CreateContextProviderToAddUnitTestForRule(rule, null);
		}

		/// <summary>
		/// Builds an editable dynamic object for an existing unit test. Its fields are described by
		/// the rule's declared inputs, and its values come from the test's stored name, inputs and
		/// settings.
		/// </summary>
		public DynamicObjectContextProvider CreateContextForEditUnitTest(AbstractUserContext context, string ruleId, string unitTestId)
		{
			ORM<UnitTest> orm = new ORM<UnitTest>();
			UnitTest unitTest = orm.Fetch(unitTestId, false, false);
			if (unitTest == null)
			{
				throw new LoggedException(string.Format("UnitTest not found with Id: {0}", unitTestId));
			}
			RuleUnitTestData unitTestExtensionData = UnitTestHelper.GetUnitTestExtensionData<RuleUnitTestData>(unitTestId, true);
			if (unitTestExtensionData == null)
			{
                throw new LoggedException(string.Format("UnitTestData not defined for UnitTest with Id: {0}", unitTestId));
            }
            // Clone the unit test data to give us a copy to modify for the dynamic object
            unitTestExtensionData = ObjectGraphSerializer.Clone<RuleUnitTestData>(unitTestExtensionData);

            // The rule's registration is needed to generate a default evaluation rule or flow data
            // source below.
            ElementRegistration element = ConfigurationStorageService.GetInternal(context, ruleId, false);
			if (element == null)
			{
                throw new LoggedException("Rule " + ruleId + " does not exist");
			}
			// The editable object's property descriptions are derived from the rule's processed
			// declared input data.
			DataDescription[] ruleUnitTestProperties = UnitTestHelper.GetRuleUnitTestProperties(RuleEngine.LoadRuleByID(ruleId, true, true, true).GetProcessedDeclaredInputData());
			List<DataPair> dataPairs = new List<DataPair>();
			// Pair names are the keys of the editable object. Each input is prefixed, so an input
			// "Age" becomes "INPUT_Age".
			dataPairs.Add(new DataPair("Test Name", unitTest.DisplayName));
			dataPairs.AddRange(from dp in unitTestExtensionData.Inputs
			select new DataPair("INPUT_" + dp.Name, dp.OutputValue));
			// When the test has no evaluation rule yet, one is created from the rule's
			// registration. The new id is stored through the cloned data, so a later edit need not
			// create it again.
			if (string.IsNullOrEmpty(unitTestExtensionData.RunUnitTestRuleId))
			{
				// creating a new recommended test result evaluation rule
				unitTestExtensionData.RunUnitTestRuleId = UnitTestHelper.CreateEvaluationRuleForRule(element);
				unitTestExtensionData.Store();
            }
			dataPairs.Add(new DataPair("Test Result Evaluation Rule", unitTestExtensionData.RunUnitTestRuleId));

            // Same rule for the flow used as data source: it is created and stored only when the
            // id is empty.
            if (string.IsNullOrEmpty(unitTestExtensionData.FlowAsDataSourceId))
			{
				// creating a new recommended flow as data source for the unit test
                unitTestExtensionData.FlowAsDataSourceId = UnitTestHelper.CreateFlowAsDataSourceForMatrixRule(element);
				unitTestExtensionData.Store();
            }
			dataPairs.Add(new DataPair("Flow As Data Source", unitTestExtensionData.FlowAsDataSourceId));
            // The input data source enum is shown by its name, not its numeric value.
            dataPairs.Add(new DataPair("Data Source for Unit Test Rule", EnumUtility.GetName(typeof(InputDataSource), unitTestExtensionData.InputDataSource)));
			return SelveNo.GetEditableDynamicObjectContextProvider(ruleUnitTestProperties, dataPairs.ToArray(), true);
		}

		/// <summary>
		/// Turns the edited target object into a UnitTestInfo and stores it as a new unit test.
		/// </summary>
		public string AddUnitTestFromContext(AbstractUserContext userContext, string ruleId, DynamicObjectContextProvider contextProvider)
		{
			UnitTestHelper.GetUnitTestInfo(contextProvider.Target.Data, out var unitTestInfo);
			return AddUnitTest(userContext, ruleId, unitTestInfo);
		}

		/// <summary>
		/// Turns the edited target object into a UnitTestInfo and overwrites the existing unit test
		/// with it.
		/// </summary>
		public void SaveUnitTestFromContext(string unitTestId, DynamicObjectContextProvider contextProvider)
		{
			UnitTestHelper.GetUnitTestInfo(contextProvider.Target.Data, out var unitTestInfo);
			SaveUnitTest(unitTestId, unitTestInfo);
		}

        /// <summary>
        /// Creates a UnitTest in the rule's unit test folder, linked to the rule through
        /// ForElementRegistrationId. Its name is used both as the display name and as the entity
        /// name, and the inputs and settings go into a new RuleUnitTestData.
        /// </summary>
        public string AddUnitTest(AbstractUserContext userContext, string ruleId, UnitTestInfo unitTestInfo)
		{
			string unitTestFolderId = UnitTestHelper.GetUnitTestFolderId(ruleId, true);
			UnitTest unitTest = new UnitTest();
			unitTest.DisplayName = unitTestInfo.Name;
			unitTest.EntityName = unitTestInfo.Name;
            unitTest.ForElementRegistrationId = ruleId;
			unitTest.EntityFolderID = unitTestFolderId;
			unitTest.ExtensionData = new RuleUnitTestData
			{
				Inputs = unitTestInfo.Inputs,
				RunUnitTestRuleId = unitTestInfo.ResultEvalRuleId,
                InputDataSource = unitTestInfo.InputDataSource,
                FlowAsDataSourceId = unitTestInfo.FlowAsDataSourceId
            };
			ORM<UnitTest> orm = new ORM<UnitTest>();
			orm.Store(unitTest);
			// Returns the Id held by the entity after Store.
			return unitTest.Id;
		}

		/// <summary>
		/// Inputs and input data source are always replaced. The evaluation rule id and the flow
		/// data source id are only replaced when the new value is non-empty, so an empty value
		/// keeps the stored one.
		/// </summary>
		private void SaveUnitTest(string unitTestId, UnitTestInfo unitTestInfo)
		{
			ORM<UnitTest> orm = new ORM<UnitTest>();
			UnitTest unitTest = orm.Fetch(unitTestId, false, false);
			if (unitTest == null)
			{
				throw new LoggedException(string.Format("UnitTest not found with Id: {0}", unitTestId));
			}
			unitTest.DisplayName = unitTestInfo.Name;
			unitTest.EntityName = unitTestInfo.Name;
			// If the extension data is missing or of another type, a fresh RuleUnitTestData
			// replaces it.
			RuleUnitTestData ruleUnitTestData = unitTest.ExtensionData as RuleUnitTestData;
			if (ruleUnitTestData == null)
			{
                ruleUnitTestData = new RuleUnitTestData();
                unitTest.ExtensionData = ruleUnitTestData;
            }
            ruleUnitTestData.Inputs = unitTestInfo.Inputs;
			ruleUnitTestData.InputDataSource = unitTestInfo.InputDataSource;
			if (!string.IsNullOrEmpty(unitTestInfo.ResultEvalRuleId))
			{
				ruleUnitTestData.RunUnitTestRuleId = unitTestInfo.ResultEvalRuleId;
			}
			if (!string.IsNullOrEmpty(unitTestInfo.FlowAsDataSourceId))
			{
                ruleUnitTestData.FlowAsDataSourceId = unitTestInfo.FlowAsDataSourceId;
			}
			orm.Store(unitTest);
		}

        public void DeleteUnitTest(AbstractUserContext userContext, string unitTestId)
		{
			UnitTestHelper.DeleteUnitTest(unitTestId);
		}

		public UnitTest[] GetUnitTestsForRule(AbstractUserContext userContext, string ruleId)
		{
			return UnitTestHelper.GetRuleUnitTests(ruleId);
		}

		/// <summary>
		/// Loads the rule with useCached: false, then evaluates the unit test against that loaded
		/// rule.
		/// </summary>
		public UnitTestResult EvaluateUnitTestForRule(AbstractUserContext userContext, string ruleId, string unitTestId)
		{
            Rule rule = RuleEngine.LoadRuleByID(ruleId, useCached: false);
			return UnitTestHelper.EvaluateUnitTestForRule(unitTestId, rule, false);
		}

		/// <summary>
		/// Returns the debugger UI class named by the rule's behavior. A null, empty or whitespace
		/// name falls back to the built-in default class name.
		/// </summary>
		public string GetOverrideDebugUIClassName(AbstractUserContext userContext, string ruleId)
		{
			ElementRegistration internalByID = ConfigurationStorageService.GetInternal(userContext, ruleId, false);
			if (internalByID == null)
			{
                // The exception carries the entity type name and the id that was not found.
                throw new EntityNotFoundException(string.Format("Rule {0} was not found", ruleId)) { EntityTypeName = typeof(ElementRegistration).FullName, EntityID = ruleId };
            }
			string overrideDebugUIClassName = internalByID.CreateObject<Rule>().GetRuleBehavior().OverrideDebugUIClassName;
			if (!string.IsNullOrWhiteSpace(overrideDebugUIClassName))
			{
				return overrideDebugUIClassName;
			}
			return "Welnotec.Designers.Rules.UnitTesting.UnitTestRuleDebugger";
		}

		public DataDescription[] GetRuleInputsForDebug(AbstractUserContext userContext, string ruleId)
		{
			// Loads the rule and returns its processed declared input data as the input
			// descriptions.
			return RuleEngine.LoadRuleByID(ruleId, true, true, true).GetProcessedDeclaredInputData();
		}

		/// <summary>
		/// True when the rule declares at least one processed input.
		/// </summary>
		public bool RuleHasInputsForDebug(AbstractUserContext userContext, string ruleId)
		{
			return ArrayUtilities.IsNotEmpty(this.GetRuleInputsForDebug(userContext, ruleId));
		}

		/// <summary>
		/// Edit-completion handler that unregisters the sender's context id. Any sender that is not
		/// a DynamicObjectContextProvider throws ArgumentException before anything is unregistered.
		/// </summary>
		private void BeforeProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			DynamicObjectContextProvider dynamicObjectContextProvider = sender as DynamicObjectContextProvider;
			if (!(sender is DynamicObjectContextProvider))
			{
				throw new ArgumentException("DynamicObjectContextProvider must be passed in on sender", "sender");
			}
			ContextProviderRegistration.UnregisterProvider(dynamicObjectContextProvider.ContextID);
		}

        /// <summary>
        /// contextId must name a RuleContextProvider whose first child is a
        /// DynamicObjectContextProvider. The test is added from that child, then the edit is
        /// completed as Saved, and the stored test is fetched back by its new id.
        /// </summary>
        public UnitTest AddUnitTestFromContextId(AbstractUserContext userContext, string ruleId, string contextId)
		{
            RuleContextProvider ruleContextProvider = ContextProviderRegistration.Get(contextId, true, true, false) as RuleContextProvider;
            DynamicObjectContextProvider contextProvider = (DynamicObjectContextProvider)ruleContextProvider.GetProviders().FirstOrDefault();
			string unitTestId = AddUnitTestFromContext(userContext, ruleId, contextProvider);
            ContextProviderService.Instance.EditComplete(userContext, contextId, EditCompleteType.Saved);
			if (unitTestId != null)
			{
				ORM<UnitTest> orm = new ORM<UnitTest>();
				return orm.Fetch(unitTestId, false, false);
			}
			// Null is returned only when AddUnitTest gave no id.
			return null;
		}

        /// <summary>
        /// Reads the edited data from the same child provider layout as AddUnitTestFromContextId,
        /// but does not complete the edit.
        /// </summary>
        public void SaveUnitTestFromContextId(AbstractUserContext userContext, string unitTestId, string contextId)
		{
			if (string.IsNullOrEmpty(unitTestId))
			{
				throw new ArgumentNullException("unitTestId");
			}
            RuleContextProvider ruleContextProvider = ContextProviderRegistration.Get(contextId, true, true, false) as RuleContextProvider;
            DynamicObjectContextProvider contextProvider = (DynamicObjectContextProvider)ruleContextProvider.GetProviders().FirstOrDefault();
            SaveUnitTestFromContext(unitTestId, contextProvider);
		}

        /// <summary>
        /// Starts a recorded debug session for a rule. Missing parameters, a blank FlowOrRuleId, or
        /// an unknown rule throw BusinessRuleException. Errors during the run itself are only
        /// logged, and the DebugDataInfo is still returned.
        /// </summary>
        public DebugDataInfo StartRuleDebug(AbstractUserContext context, DebugParameters parameters)
		{
			if (parameters == null)
			{
				throw new BusinessRuleException("No parameters sent.");
			}
			string flowOrRuleId = parameters.FlowOrRuleId;
			if (string.IsNullOrWhiteSpace(flowOrRuleId))
			{
				throw new BusinessRuleException("'FlowOrRuleId' not specified.");
			}
            Rule rule = RuleEngine.LoadRuleByID(flowOrRuleId, useCached: true);
            if (rule == null)
			{
				throw new BusinessRuleException("A rule with id '" + flowOrRuleId + "' was not found.");
			}
			// Inputs are merged by name, and each later source overwrites earlier values. Example:
			// InputData A=1; a unit test with A=2, B=3; a sample with B=4. The rule then runs with
			// A=2, B=4.
			Dictionary<string, object> inputs = (parameters.InputData ?? new DataPair[0]).ToDictionary();
			if (!string.IsNullOrWhiteSpace(parameters.InputsContextId))
			{
                DebugParametersUtil.ProcessInputDataFromContext(inputs, parameters.InputsContextId, rule.GetFlowInputs());
			}
			RuleUnitTestData unitTestData = null;
			if (!string.IsNullOrWhiteSpace(parameters.UnitTestId))
			{
				unitTestData = UnitTestHelper.GetUnitTestExtensionData<RuleUnitTestData>(parameters.UnitTestId, true);
				if (unitTestData == null)
				{
					throw new BusinessRuleException("Provided unit test doesn't have any data.");
				}
				foreach (DataPair input in unitTestData.GetInputs())
				{
					inputs[input.Name] = input.OutputValue;
				}
			}
			if (!string.IsNullOrWhiteSpace(parameters.SampleId))
			{
                DataPair[] samplingData = SamplingDataHelper.GetSamplingData(parameters.SampleId, rule, true);
				// The sample values are copied with CloneUnitTestData before being merged into the
				// inputs.
				DataPair[] clonedSamplingData = ((samplingData != null) ? UnitTestHelper.CloneUnitTestData(samplingData) : null);
				if (clonedSamplingData != null)
				{
					foreach (DataPair dataPair in clonedSamplingData)
					{
						inputs[dataPair.Name] = dataPair.OutputValue;
					}
				}
			}
			// Missing ids are generated and written back into parameters, so the caller's object
			// carries them afterwards. A new tracking id "abc" gives the debugging id "abc_debug".
			if (string.IsNullOrWhiteSpace(parameters.TopTrackingId))
			{
				parameters.TopTrackingId = Guid.NewGuid().ToString();
			}
			if (string.IsNullOrWhiteSpace(parameters.DebuggingId))
			{
				parameters.DebuggingId = parameters.TopTrackingId + "_debug";
			}
			// The debug flags and parameters are set before the session is registered and the rule
			// runs. The finally block below resets all three.
			RuleEngine.IsDebugging = true;
			RuleEngine.DebuggingParams = parameters;
            DebugDataInfo dataInfo = RegisterDebugDataInfo(rule.Id, parameters);
			try
			{
                // Truth tables run with RunAllPhrases so that every phrase is evaluated, and they
                // go through the multiple-results runner.
                if (rule.IsTruthTable)
                {
                    RuleEngine.RunAllPhrases = true;
                    RunTruthTableForMultipleResultsWithDataAndTrackingIdInternal(context, rule, inputs.ToDataPairArray(), dataInfo.TrackingId);
                }
                else
				{
					object ruleResult = RuleEngine.RunRule(rule, inputs.ToDataPairArray(), dataInfo.TrackingId);
					// The unit test evaluation step has its own empty catch, so a failing
					// evaluation rule neither stops the session nor reaches the log.
					try
					{
                        // The evaluation rule runs inside a debug rule context keyed by this
                        // session's DebugDataId.
                        using (DebugRuleContext.CreateDebugRuleContext(dataInfo.DebugDataId))
                        {
							if (unitTestData != null && !string.IsNullOrWhiteSpace(parameters.UnitTestId))
							{
								// The evaluation rule gets the rule's inputs plus its result pairs
								// built with the "RuleRunResult" name. A result pair replaces an
								// input of the same name or is appended.
								List<DataPair> evaluationInputs = new List<DataPair>(inputs.ToDataPairArray());
                                foreach (DataPair output in RuleUtilities.BuildDataPairsFromResult(rule, ruleResult, "RuleRunResult"))
								{
									int index = evaluationInputs.FindIndex((DataPair p) => p.Name == output.Name);
									if (index != -1)
									{
										evaluationInputs[index] = output;
									}
									else
									{
										evaluationInputs.Add(output);
									}
								}
								// Runs the unit test's evaluation rule by its id with the combined
								// pairs.
								RuleEngine.RunRule(unitTestData.RunUnitTestRuleId, evaluationInputs.ToArray());
							}
						}
					}
					catch (Exception)
					{
					}
				}
			}
			catch (Exception e)
			{
                // Failures are logged at debug level only; the caller still gets the registered
                // DebugDataInfo.
                log.Debug(e, "Rule Debugging Error");
            }
            finally
            {
				// RunAllPhrases is cleared even when it was never set, as on the non-truth-table
				// path.
				RuleEngine.RunAllPhrases = false;
				RuleEngine.IsDebugging = false;
				RuleEngine.DebuggingParams = null;
			}
			return dataInfo;
		}

        /// <summary>
        /// Builds the root record for a rule session. The DebuggingId becomes DebugDataId and the
        /// TopTrackingId becomes TrackingId, and the record is registered with DebugDataStorage
        /// together with the parameters.
        /// </summary>
        internal static DebugDataInfo RegisterDebugDataInfo(string ruleId, DebugParameters parameters)
        {
            DebugDataInfo dataInfo = new DebugDataInfo()
            {
                DebugDataId = parameters.DebuggingId,
                EntityType = DebugDataRootType.Rule,
                EntityId = ruleId,
                TrackingId = parameters.TopTrackingId,
            };
            DebugDataStorage.Register(dataInfo, parameters);
            return dataInfo;
        }

        /// <summary>
        /// Creates debug parameters with a new GUID tracking id, the matching "_debug" id, and all
        /// four event kinds switched on.
        /// </summary>
        internal static DebugParameters CreateDebugParameters(string ruleId, DataPair[] inputData = null)
        {
            DebugParameters parameters = new DebugParameters()
            {
                FlowOrRuleId = ruleId,
                TopTrackingId = Guid.NewGuid().ToString(),
            };
            parameters.DebuggingId = parameters.TopTrackingId + "_debug";
            parameters.InputData = inputData;
            parameters.SendRuleCompletedEvent = true;
            parameters.SendRuleExceptionEvent = true;
            parameters.SendRuleStepExecutedEvent = true;
            parameters.SendShortInstructionEvents = true;
            return parameters;
        }

        /// <summary>
        /// Runs sample data through the sampling engines under a new debug session, with
        /// RunAllPhrases set for both truth tables and ordinary rules. BeforeLiveEvaluate is called
        /// first. Errors are logged, and the flags are reset in finally.
        /// </summary>
        internal static DebugDataInfo DebugSampleData(Rule rule, DataPair[] data)
        {
            var parameters = CreateDebugParameters(rule.Id, data);
            RuleEngine.RunAllPhrases = true;
            RuleEngine.IsDebugging = true;
            RuleEngine.DebuggingParams = parameters;
            var dataInfo = RegisterDebugDataInfo(rule.Id, parameters);
            try
            {
                rule.BeforeLiveEvaluate();
                if (rule.IsTruthTable)
                {
                    // Truth tables are sampled with AllMatches, and both engines receive the
                    // session's TopTrackingId.
                    TruthTableSamplingEngine.RunSampleData(rule, data, parameters.TopTrackingId, RunTruthTableOptions.AllMatches);
                }
                else
                {
                    RuleSamplingEngine.RunSampleData(rule, data, parameters.TopTrackingId);
                }
            }
            catch (Exception e)
            {
                new Log(typeof(RuleDebugService)).Debug(e, "Error running rule with sample data: " + rule.Id);
            }
            finally
            {
                RuleEngine.IsDebugging = false;
                RuleEngine.DebuggingParams = null;
                RuleEngine.RunAllPhrases = false;
            }
            return dataInfo;
        }
	}
}
