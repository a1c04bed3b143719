/*
 * Runs matrix rules and manages the context providers used to edit their inputs. A rule's declared
 * inputs become an editable dynamic-object context provider, which is registered, and its id is
 * handed back. The values later edited under that id are read back by
 * GetInputDataValuesFromContext and passed to RunMatrixRuleWithData, which wraps the engine's
 * result in a pair named "Result". Providers built through CreateContextProviderForInputs
 * unregister themselves when editing completes. Those from RegisterContextProviderForInputs stay
 * registered until UnRegisterContextProviderForInputs is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.AOP;

namespace TorveNor.Design.Flow.Service.Execution
{
	[RegisterUser]
	[LogBeforeMethod]
	[LogAfterMethod]
	[AutoRegisterService("MatrixRuleExecutionService", typeof(IMatrixRuleExecutionService))]
	public class MatrixRuleExecutionService : AuthenticatedService, IMatrixRuleExecutionService
	{
		public static IMatrixRuleExecutionService Instance
		{
			get
			{
				// On first access a new instance is registered with ServicesHolder, and every
				// access then returns whatever ServicesHolder holds for the interface.
				if (!ServicesHolder.ContainsService(typeof(IMatrixRuleExecutionService)))
				{
					ServicesHolder.RegisterService(typeof(IMatrixRuleExecutionService), new MatrixRuleExecutionService());
				}
				return ServicesHolder.GetService<IMatrixRuleExecutionService>();
			}
		}

		#region IMatrixRuleExecutionService Implementation

		public DataDescription[] GetMatrixRuleInputs(AbstractUserContext userContext, string matrixRuleId)
		{
			// Returns all input data of the rule, which is a wider call than the declared inputs
			// used to build context providers.
			MatrixRule matrixRule = MatrixRuleEngine.GetMatrixRuleById(matrixRuleId, true, false, true);
			return matrixRule.GetAllInputData();
		}

		private static Properties.DynamicObjectContextProvider CreateContextProviderForInputs(
            MatrixRule matrixRule, IEnumerable<DataPair> inputData = null, string[] excludeInputs = null)
		{
			DataDescription[] declaredInputData = matrixRule.GetDeclaredInputData();

			// A rule without declared inputs has nothing to edit, so callers receive null and must
			// handle it.
			if (declaredInputData == null || !declaredInputData.Any())
			{
				return null;
			}

            // exclude ignored Parameters
            if (excludeInputs != null && excludeInputs.Any())
            {
                // Excluded parameters are removed from both the declarations and the supplied
                // values, so the provider neither shows nor prefills them.
                declaredInputData = DebugParametersUtil
                    .Exclude(declaredInputData, excludeInputs).ToArray();
                if (inputData != null && inputData.Any())
                {
                    inputData = DebugParametersUtil.Exclude(inputData, excludeInputs).ToArray();
                }
                
            }

			var contextProvider = SelveNo.GetEditableDynamicObjectContextProvider(declaredInputData, inputData?.ToArray(), true);

            // unregister the ContextProvider once editing is complete
		    contextProvider.AfterEditComplete += Provider_AfterEditComplete;
			
			return contextProvider;
		}


        /// <summary>
        /// this will unregister the Context when the user click either Cancel or Okay
        /// </summary>
        private static void Provider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            
            if (sender == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(sender.ContextID))
            {
                if (ContextProviderRegistration.IsRegistered(sender.ContextID))
                {
                    // Checks registration first so that a provider already unregistered by other
                    // means is skipped.
                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                }
            }
            // Detaching the handler keeps it from running again for the same provider and drops
            // the event's reference to this method.
            sender.AfterEditComplete -= Provider_AfterEditComplete;
        }


        public static string RegisterContextProviderForInputsWithExclude(
            string editingContextId, MatrixRule matrixRule, string[] excludedParameters)
        {

            // using the current editing Context to populate the cloned ContextProvider
            var inputData = DebugParametersUtil.GetCloneInputDataFromEditingContext(editingContextId, excludedParameters);
            
            var contextProvider = CreateContextProviderForInputs(matrixRule, inputData, excludedParameters);
            if (contextProvider == null)
            {
                // An empty string signals that the rule has no declared inputs and nothing was
                // registered.
                return string.Empty;
            }
            var returnProvider = ContextProviderRegistration.RegisterContext(contextProvider);
            return returnProvider;
		}

		public static string RegisterContextProviderForInputs(MatrixRule matrixRule)
		{
			DataDescription[] dataDescriptions;

			dataDescriptions = matrixRule.GetDeclaredInputData();

			if (dataDescriptions == null || dataDescriptions.Length == 0)
			{
				return string.Empty;
			}
			else
			{
				// No initial values are passed and no completion handler is attached, so a
				// provider registered here persists until it is explicitly unregistered.
				var contextProvider = SelveNo.GetEditableDynamicObjectContextProvider(dataDescriptions);
				return ContextProviderRegistration.RegisterContext(contextProvider);
			}
		}

		public void UnRegisterContextProviderForInputs(AbstractUserContext userContext, string contextId)
		{
			if (contextId == null)
				throw new ArgumentNullException("contextId");

			ContextProviderRegistration.UnregisterProvider(contextId);
		}

		public DataPair[] GetInputDataValuesFromContext(AbstractUserContext userContext, string contextId)
		{
			DataPair[] result = null;

			DynamicObjectContextProvider contextProvider = ContextProviderRegistration.Get(contextId, true, true, false) as DynamicObjectContextProvider;

			// A missing id and a provider of another type both end in the same exception.
			if (contextProvider == null)
				throw new BusinessRuleException("Context provider not found or was not of the expected type.");

			var contextReference = contextProvider.Target;

			if (contextReference != null)
			{
				// Returns null rather than an empty array when the provider has no target.
				result = contextReference.Data;
			}

			return result;
		}

		public string AddRuleInputData(AbstractUserContext userContext, string folderId, string matrixRuleId, string name, DataPair[] values)
		{
			// no matrix persist is not required
			throw new NotImplementedException();
		}

		public DataPair[] GetInputDataValues(AbstractUserContext userContext, string ruleInputDataId)
		{
			// no matrix persist is not required
			throw new NotImplementedException();
		}

		public string RegisterContextProviderForInputData(AbstractUserContext userContext, string inputDataId)
		{
			// no matrix persist is not required
			throw new NotImplementedException();
		}

		public void SaveRuleInputData(AbstractUserContext userContext, string ruleInputDataId, DataPair[] values)
		{
			// no matrix persist is not required
			throw new NotImplementedException();
		}

		public DataPair RunMatrixRule(AbstractUserContext userContext, string matrixRuleId)
		{
			// Runs the rule with null input data.
			return RunMatrixRuleWithData(userContext, matrixRuleId, null);
		}

		public DataPair RunMatrixRuleFromInputContext(AbstractUserContext userContext, string matrixRuleId, string contextId)
		{
			return RunMatrixRuleWithData(userContext, matrixRuleId, GetInputDataValuesFromContext(userContext, contextId));
		}

		public DataPair RunMatrixRuleFromStoredData(AbstractUserContext userContext, string inputDataId)
		{
			// no matrix persist is not required
			throw new NotImplementedException();
		}

		public DataPair RunMatrixRuleWithData(AbstractUserContext userContext, string matrixRuleId, DataPair[] data)
		{
			// The engine's result is wrapped under the name "Result", so callers always receive a
			// single named pair.
			var parentContainer = new DataPair("Result", MatrixRuleEngine.RunMatrixRule(matrixRuleId, data, null));
			return parentContainer;
		}

		public SampleSetDataCoverage RunSampleSet(AbstractUserContext userContext, string ruleId, string sampleSetId)
		{
			// The rule is loaded with different flags from GetMatrixRuleInputs before the sample
			// set runs against it.
			return MatrixRuleSamplingEngine.RunSampleSet(MatrixRuleEngine.GetMatrixRuleById(ruleId, false, false, true), sampleSetId);
		}

		#endregion
	}
}
