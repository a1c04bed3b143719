namespace TorveNor.Design.Flow.Service.Execution
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using TorveNor.Design.Flow.Service.Debugging;
    using TorveNor.Design.Flow.Service.Debugging.Samples;
    using TorveNor.Design.Flow.Service.TruthTable;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Utilities;
    using TorveNor.Utilities.AOP;
    using TorveNor.Utilities.Data;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.InputData;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ClientEvents;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Replay;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Design.Flow.Mapping;
    using DataDescription = TorveNor.Design.Flow.Mapping.DataDescription;

    /// <summary>
    /// Runs a rule. When doing so, you can supply data rather than using the default rule inputs. You can also retrieve the rule inputs and create a context provider for them so that
    /// you can assemble data for the inputs.
    /// </summary>
    [RegisterUser]
    [LogBeforeMethod]
    [LogAfterMethod]
    [AutoRegisterService("RuleExecutionService", typeof(IRuleExecutionService))]
    [RecordReplay]
    [HoldEvents]
    public class RuleExecutionService : AuthenticatedService, IRuleExecutionService
    {
        /// <summary>
        /// The orm with which to fetch rules.
        /// </summary>
        static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        /// <summary>
        /// Gets an instance of the IRuleExecutionService for the current context.
        /// </summary>
        public static IRuleExecutionService Instance
        {
            get
            {
                // The service is created lazily on first access and kept in ServicesHolder, so
                // later calls for the same context reuse one instance.
                if (!ServicesHolder.ContainsService(typeof(IRuleExecutionService)))
                {
                    ServicesHolder.RegisterService(typeof(IRuleExecutionService), new RuleExecutionService());
                }
                return ServicesHolder.GetService<IRuleExecutionService>();
            }
        }

        /// <summary>
        /// Runs a rule with the current context as the only input.
        /// </summary>
        /// <param name="context">Information about the current user for context.</param>
        /// <param name="ruleId">The id of the rule to run.</param>
        /// <returns>The output of the rule formatted as a single DataPair.</returns>
        public DataPair RunRule(AbstractUserContext context, string ruleId)
        {
            // Passing null data lets RunRuleWithData fall back to stored input data or the rule's
            // own inputs.
            return this.RunRuleWithData(context, ruleId, null);
        }

        public DataPair[] RunTruthTableForMultipleResults(AbstractUserContext context, string ruleId)
        {
            return this.RunTruthTableForMultipleResultsWithData(context, ruleId, null);
        }

        public DataPair[] RunTruthTableForMultipleResultsWithData(AbstractUserContext context, string ruleId, DataPair[] data)
        {
            // A fresh tracking id is made for each call, so two runs with the same inputs are
            // still tracked separately.
            return this.RunTruthTableForMultipleResultsWithDataAndTrackingId(context, ruleId, data, Guid.NewGuid().ToString());
        }

        public DataPair[] RunTruthTableForMultipleResultsWithDataAndTrackingId(AbstractUserContext context, string ruleId, DataPair[] data, string trackingId)
        {
            return RunTruthTableForMultipleResultsWithDataAndTrackingIdInternal(context, ruleId, data, trackingId);
        }
        
        public static DataPair[] RunTruthTableForMultipleResultsWithDataAndTrackingIdInternal(AbstractUserContext context, string ruleId, DataPair[] data, string trackingId)
        {
            object[] results = TruthTableEngine.RunTruthTableForMultipleResults(ruleId, data, trackingId);
            return GetTruthTableOutputs(results);
        }

        /// <summary>
        /// Runs a truth table using an existing rule object and returns the outputs.
        /// </summary>
        public static DataPair[] RunTruthTableForMultipleResultsWithDataAndTrackingIdInternal(AbstractUserContext context, Rule rule, DataPair[] data, string trackingId)
        {
            object[] results = TruthTableEngine.RunTruthTableForMultipleResults(rule, data, trackingId);
            return GetTruthTableOutputs(results);
        }

        /// <summary>
        /// Each raw result is given a positional name, so three results become "Output 0", "Output
        /// 1" and "Output 2" in engine order. An empty result array gives an empty output array.
        /// </summary>
        private static DataPair[] GetTruthTableOutputs(object[] results)
        {
            int number = 0;
            List<DataPair> outputs = new List<DataPair>();
            foreach (object ruleResult in results)
            {
                DataPair dp = new DataPair("Output " + number, ruleResult);
                number++;
                outputs.Add(dp);
            }
            return outputs.ToArray();
        }
        
        /// <summary>
        /// Runs a rule with your choice of inputs.
        /// </summary>
        /// <param name="context">Information about the current user for context</param>
        /// <param name="ruleId">The id of the rule to run</param>
        /// <param name="data">The rule inputs to use as input to the rule.</param>
        /// <returns>The result of the rule as a single DataPair</returns>
        public DataPair RunRuleWithData(AbstractUserContext context, string ruleId, params DataPair[] data)
        {
            ElementRegistration reg = orm.Fetch(ruleId);
            // An id that names a stored input set, rather than a rule, is run with its saved
            // inputs, and the supplied data is ignored. Any other registration, including a
            // missing one, falls through to a normal run.
            if (reg?.ElementAttribute != null && reg.ElementAttribute.Contains(ElementType.InputData))
            {
                if (reg.ElementAttribute.Contains(ElementType.Rule) || reg.ElementAttribute.Contains(ElementType.MatrixRule))
                {
                    new Log("Rule Engine").Debug("running Rule from input data");
                    return RunRuleFromStoredData(context, ruleId);
                }
            }
            // When the id is not stored input data, the supplied data is used as given and a new
            // tracking id is made for this run.
            return RunRule(context, ruleId, data, Guid.NewGuid().ToString());
        }

        public static DataPair RunRule(AbstractUserContext context, string ruleId, DataPair[] data, string ruleTrackingId, bool runAsTruthTableIfPossible = false)
        {
            ElementRegistration reg = ConfigurationStorageService.GetInternal(context, ruleId);
            
            // Truth table handling is opt-in. Without the flag a truth table falls through to the
            // matrix or plain rule engine and yields a single result.
            if (runAsTruthTableIfPossible && reg != null)
            {
                // A null attribute list is treated as empty, so the registration counts as "not a
                // table" rather than throwing.
                bool isTable = (reg.ElementAttribute ?? new ElementType[0]).Contains(ElementType.TruthTable);
                if (isTable)
                {
                    object[] results = RunTruthTableForMultipleResultsWithDataAndTrackingIdInternal(context, ruleId, data, ruleTrackingId);
                    // The whole array of named outputs is wrapped as the value of one "result"
                    // pair, so callers always get a single DataPair.
                    return new DataPair("result", results);
                }
            }
            
            // Matrix rules are checked before the plain rule engine. A missing registration or
            // null attributes goes to RuleEngine.
            if (reg != null && (reg.ElementAttribute?.Contains(ElementType.MatrixRule) == true))
            {
                object results = MatrixRuleEngine.RunMatrixRule(ruleId, data, ruleTrackingId);
                return new DataPair("result", results);
            }

            object result = RuleEngine.RunRule(ruleId, data, ruleTrackingId);
            return new DataPair("result", result);
        }

        /// <summary>
        /// A shortcut for getting the inputs of a rule.
        /// </summary>
        /// <param name="context">Information about the current user for context</param>
        /// <param name="ruleId">The id of the rule</param>
        /// <returns>An array of DataDescriptions which describe the inputs of the rule</returns>
        public DataDescription[] GetRuleInputs(AbstractUserContext context, string ruleId)
        {
            ElementRegistration registration = ConfigurationStorageService.GetInternal(context, ruleId);
            
            // A missing registration or null attributes is treated as a plain rule.
            bool isMatrixRule = (registration?.ElementAttribute?.Contains(ElementType.MatrixRule) == true);
            if (isMatrixRule)
            {
                MatrixRule matrixRule = MatrixRuleEngine.GetMatrixRuleById(ruleId, true, true);
                // Null input lists become empty arrays, so callers can enumerate the result
                // without a null check.
                return matrixRule.GetAllInputData() ?? new DataDescription[0];
            }

            Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true);
            return rule.InputData ?? new DataDescription[0];
        }

        /// <summary>
        /// Create a dynamic context provider for a given group of inputs. The context provider controls the properties grid GUI
        /// that allows mapping of the inputs. This is used by the dialog that prompts the user to edit the inputs of a rule.
        /// Most users can just use the other version, unless they need to specify excludes.
        /// </summary>
        /// <param name="inputs">The inputs for which to create the provider.</param>
        /// <param name="inputData">The input data to prepopulate the inputs. Should be null if you don't want prepopulated inputs. Otherwise, this should be an array that is the same length as inputs.</param>
        /// <param name="excludeInputs">The inputs that should not be edited on the properties grid. Each item of this array should be a name of one of the inputs that should
        /// be excluded. If an input is excluded, the number of values in the resulting provider is acutally smaller than the number of inputs passed in, but when the provider is validated prior to being edited, it requires that all of 
        /// the inputs be mapped. So those excluded inputs are filled in behind the scenes after the user finnishes editing the others.
        /// </param>
        /// <returns>An editable context provider.</returns>
        public static DynamicObjectContextProvider CreateContextProviderForInputs(DataDescription[] inputs, IEnumerable<DataPair> inputData = null, string[] excludeInputs = null)
        {
            // Excluded names are removed from both the inputs and the prefill data, so the two
            // stay aligned and excluded values cannot be edited.
            if (excludeInputs != null && excludeInputs.Any())
            {
                inputs = DebugParametersUtil.Exclude(inputs, excludeInputs).ToArray();

                if (inputData != null && inputData.Any())
                {
                    inputData = DebugParametersUtil.Exclude(inputData, excludeInputs).ToArray();
                }
            }
            DynamicObjectContextProvider provider = SelveNo.GetEditableDynamicObjectContextProvider(inputs, inputData?.ToArray());
            // The handler unregisters the provider once editing finishes. Without it, registered
            // providers would stay in memory.
            provider.AfterEditComplete += new ContextProviderEditCompleteEventHandler(Provider_AfterEditComplete);
            return provider;
        }

        /// <summary>
        /// When the user is done with the editing of the context provider, unregister it and unhook from this event.
        /// </summary>
        /// <param name="sender">The context provider that should be unregistered.</param>
        /// <param name="args">Unused.</param>
        private static void Provider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null)
            {
                return;
            }

            // A provider with no id, or one that is no longer registered, is skipped. This keeps a
            // second completion from unregistering twice.
            if (!string.IsNullOrWhiteSpace(sender.ContextID) && ContextProviderRegistration.IsRegistered(sender.ContextID))
            {
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
            }

            // The handler unhooks itself, so a reused provider does not fire the cleanup again.
            sender.AfterEditComplete -= Provider_AfterEditComplete;
        }

        /// <summary>
        /// Use this method to register a context provider in the in-memory registration service at runtime (such as when the dialog that calls it is opening).
        /// </summary>
        /// <param name="editingContextId">The edit context (on the dialog where is will be used) from which to populate the context provider with data. This
        /// allows the context provider to be prepopulated with the inputs already supplied by the user.</param>
        /// <param name="rule">The rule in question. Used to get the inputs.</param>
        /// <param name="excludedParameters">The inputs which are to be excluded such that the user cannot edit them. If excluded, these will have the same values
        /// in the context provider that they did in the edit context (such as when the user has prepopulated them already with debug data on an input saver).</param>
        /// <returns>The ID of the registered context provider instance.</returns>
        public static string RegisterContextProviderForInputsWithExclude(string editingContextId, Rule rule, string[] excludedParameters)
        {
            // Values are copied from the dialog's edit context, which lets excluded inputs keep
            // what the user already entered.
            IEnumerable<DataPair> clonedInputData = DebugParametersUtil.GetCloneInputDataFromEditingContext(editingContextId, excludedParameters);

            return ContextProviderRegistration.RegisterContext(CreateContextProviderForInputs(rule.GetProcessedDeclaredInputData(), clonedInputData, excludedParameters));
        }

        /// <summary>
        /// Registers a context provider that includes all of the inputs with null values.
        /// </summary>
        /// <param name="rule">The rule for which the inputs are to be acquired.</param>
        /// <returns>The ID of the registered context provider instance.</returns>
        public static string RegisterContextProviderForInputs(Rule rule)
        {
            return ContextProviderRegistration.RegisterContext(CreateContextProviderForInputs(rule.GetProcessedDeclaredInputData()));
        }

        /// <summary>
        /// Use this function to unregister your context provider for inputs at the end of your dialog whether the user clicked cancel (in which case you'll want to call this so
        /// you don't have a memory leak) or ok (in which case you will want to get the inputs from it first and then call this function).
        /// </summary>
        /// <param name="userContext">The context of the current user.</param>
        /// <param name="contextId">The id of the context provider to be unregistered.</param>
        /// <exception cref="ArgumentNullException">If you pass in null for the contextId</exception>
        public void UnRegisterContextProviderForInputs(AbstractUserContext userContext, string contextId)
        {
            if (contextId == null)
            {
                throw new ArgumentNullException(nameof(contextId));
            }

            ContextProviderRegistration.UnregisterProvider(contextId);
        }
        
        /// <summary>
        /// Runs a rule from the stored data which is the complete collection of inputs to a rule that have been stored in the database (from the test tab).
        /// Not all rules have such an entry. Those rules/inputsaver combinations that have gone through this path before will.
        /// </summary>
        /// <param name="context">Information about the user for context.</param>
        /// <param name="ruleInputDataId">The id of the rule stored data to fetch. This is likely to be the id of the inputsaver shape on the rule instead of the id of the rule.</param>
        /// <exception cref="ArgumentException">If 'ruleInputDataId' is null or empty</exception>
        /// <exception cref="EntityNotFoundException">If InputData ElementRegistration was not found (ruleInputDataId).</exception>
        /// <exception cref="EntityNotFoundException">If Rule ElementRegistration was not found (inputData.RelatedEntityId).</exception>
        /// <exception cref="LoggedException">If no data is associated with returned ElementRegistration.</exception>
        public DataPair RunRuleFromStoredData(AbstractUserContext context, string ruleInputDataId)
        {
            if (string.IsNullOrEmpty(ruleInputDataId))
            {
                throw new ArgumentException("ruleInputDataId cannot be null nor empty", nameof(ruleInputDataId));
            }

            // This local ORM hides the static field of the same name.
            var orm = new ORM<ElementRegistration>();
            ElementRegistration inputDataRegistration = orm.Fetch(ruleInputDataId);
            
            if (inputDataRegistration == null)
            {
                throw new EntityNotFoundException($"InputData ElementRegistration '{ruleInputDataId}' was not found")
                {
                    EntityTypeName = typeof(ElementRegistration).FullName,
                    EntityID = ruleInputDataId
                };
            }

            InputData inputData = inputDataRegistration.CreateObject<InputData>();

            if (inputData == null)
            {
                throw new LoggedException($"ElementRegistration '{ruleInputDataId}' has no data associated with it.");
            }

            if (string.IsNullOrEmpty(inputData.RelatedEntityId))
            {
                throw new LoggedException("InputData has no related rule.");
            }

            ElementRegistration ruleRegistration = ConfigurationStorageService.GetInternal(context, inputData.RelatedEntityId);
           
            if (ruleRegistration == null)
            {
                throw new EntityNotFoundException($"Rule ElementRegistration '{inputData.RelatedEntityId}' was not found")
                {
                    EntityTypeName = typeof(ElementRegistration).FullName,
                    EntityID = inputData.RelatedEntityId
                };
            }

            // Plain rules and matrix rules are accepted here, matching what RunRuleWithData routes
            // here.
            if (ruleRegistration.ElementAttribute == null ||
                (!ruleRegistration.ElementAttribute.Contains(ElementType.Rule) &&
                 !ruleRegistration.ElementAttribute.Contains(ElementType.MatrixRule)))
            {
                throw new LoggedException("ElementRegistration related with input is not a Rule");
            }

            new Log("Rule Engine").Debug("InputData successfully fetched. ({0}) name/value pairs", (inputData.Data ?? new DataPair[0]).Length);

            // This calls back into RunRuleWithData with the rule id, not the input data id, so the
            // input data check there sends it on to a normal run. Null data becomes an empty
            // array, not null.
            return RunRuleWithData(context, inputData.RelatedEntityId, inputData.Data ?? new DataPair[0]);
        }

        public DataPair[] GetRuleInputDataValues(AbstractUserContext userContext, string ruleInputDataId)
        {
            return InputDataService.Instance.GetInputData(userContext, ruleInputDataId);
        }

        public void SaveRuleInputData(AbstractUserContext userContext, string ruleInputDataId, DataPair[] values)
        {
            InputDataService.Instance.SaveInputData(userContext, ruleInputDataId, values);
        }

        /// <summary>
        /// The stored input set is placed beside the rule, in the rule's folder.
        /// </summary>
        public string AddRuleInputData(AbstractUserContext userContext, string folderId, string ruleId, string name, DataPair[] values)
        {
            return InputDataService.Instance.AddRuleInputData(userContext, ruleId, name, values);
        }

        /// <summary>
        /// This is a test function designed to test if the Execute function in Flow util worked.
        /// </summary>
        public void Execute()
        {
            // OutputValue is cast straight to bool, so a rule that returns a non-bool value
            // throws.
            if ((bool)Instance.RunRule(UserContextHolder.GetCurrent(), "ruleidguid").OutputValue)
                Console.WriteLine("rule executed true");
        }
        
        /// <summary>
        /// Given a rule sample set this will resolve the sample items and run the rule as a sampling process. 
        /// This call provides details about the results.
        /// </summary>
        /// <returns>
        /// Details about the sample evaluation including success rate.
        /// </returns>
        public RuleSampleSetEvaluation RunSampleSet(AbstractUserContext userContext, string ruleId, string sampleSetId)
        {
            Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true, true);
            return RuleSamplingEngine.RunSampleSet(rule, sampleSetId);
        }

        public SampleCategory SetReportSampleSetProvider(AbstractUserContext user, string ruleId, string reportId)
        {
            // load
            ElementRegistration reg = ElementRegistrationUtils.Fetch(ruleId, false, true);
            // The rule is changed and saved back through its own registration, so this edit
            // persists.
            Rule rule = reg.GetObject<Rule>(true);

            // tweak rule
            rule.InputDataDefinitions = SampleSetHelper.GetReportDataDefinitions(reportId);

            // add report sample set
            ReportSampleDataProvider provider = new ReportSampleDataProvider(reportId);
            SampleSetHelper.AddSampleSetProvider(rule, provider);
            // The report id also serves as the sample set id that is selected by default.
            rule.DefaultSampleSetId = reportId;

            // save
            ConfigurationStorageService.Instance.SaveWithConfigurationData(user, reg, Design.ConfigurationStorage.Attributes.WritableHelper.Write(rule));

            // return
            return provider.Category;
        }
    }
}
