/*
 * Extension methods that turn a MappingContext into operations on the object it resolves to. Most
 * of them resolve that object through GetObject<T> and call an interface it may implement, such as
 * IDataDefinitionsEditMappingsProvider or IDataDescriptionsProvider. They pass the context's
 * StepId, so the operation targets one step, or the whole element when there is no step. If the
 * object lacks the interface, those methods return null or do nothing. The rest read session info
 * by context type, or change declared inputs and project membership.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Service
{
    public static class MappingContextExtensions
    {
        /// <summary>
        /// Returns null when the resolved object does not implement IInputDataProvider.
        /// </summary>
        public static IInputDataProvider GetInputDataHost(this MappingContext context)
        {
            return context.GetObject<IInputDataProvider>();
        }

        public static ElementRegistration GetElementRegistration(this MappingContext context)
        {
            // Unlike most helpers here, a missing interface or a missing registration throws
            // instead of returning null.
            var elementRegistrationAware = context.GetObject<IElementRegistrationAware>();
            if (elementRegistrationAware == null)
            {
                throw new LoggedException("Object is not aware about ElementRegistration");
            }
            var elementRegistration = elementRegistrationAware.GetElementRegistration();
            if (elementRegistration == null)
            {
                throw new LoggedException("ElementRegistration is not available");
            }
            return elementRegistration;
        }

        public static string GetInputsCategory(this MappingContext mappingContext)
        {
            // Matrix and Form contexts keep the default "Inputs". Flows compute the category for
            // the given step, and rules always use "Default Inputs".
            var category = "Inputs";

            switch (mappingContext.Type)
            {
                case MappingContextType.Flow:
                    category = FlowUtilitiesCore.GetInputsCategory(mappingContext.GetObject<TorveNor.Design.Flow.Flow>(), mappingContext.StepId);
                    break;
                case MappingContextType.Rule:
                    category = "Default Inputs";
                    break;
            }

            return category;
        }

        public static TorveNor.Design.Flow.Service.Contexts.MappingConsumerContextProvider GetInputMappingContextProvider(this MappingContext mappingContext)
        {
            // Null when the resolved object does not provide edit mappings.
            return mappingContext.GetObject<IDataDefinitionsEditMappingsProvider>()?.GetInputMappingContextProvider(mappingContext.StepId);
        }

        public static void SetInputConstantMappingValue(this MappingContext mappingContext, string inputName, string value)
        {
            // Does nothing when the resolved object does not provide edit mappings.
            mappingContext.GetObject<IDataDefinitionsEditMappingsProvider>()?.SetInputConstantMapping(inputName, value, mappingContext.StepId);            
        }

        public static InlineMapping GetInputInlineMapping(this MappingContext mappingContext, string inputName)
        {
            // An empty or null name returns null before the context object is resolved.
            // GetInputMapping below follows the same rule.
            if (string.IsNullOrEmpty(inputName))
            {
                return null;
            }

            // Second param is step Id.
            return mappingContext.GetObject<IDataDefinitionsEditMappingsProvider>()?.GetInputInlineMapping(inputName, mappingContext.StepId);
        }
        public static IInputMapping GetInputMapping(this MappingContext mappingContext, string inputName)
        {
            if (string.IsNullOrEmpty(inputName))
            {
                return null;
            }

            // Second param is step Id.
            return mappingContext.GetObject<IDataDefinitionsEditMappingsProvider>()?.GetInputMapping(inputName, mappingContext.StepId);
        }

        public static void SetInputMappingType(this MappingContext mappingContext, string inputName, string value)
        {
            // The context object is resolved twice here, once for the provider and once for the
            // category.
            var provider = mappingContext.GetInputMappingContextProvider();
            var categoryName = mappingContext.GetInputsCategory();
            // The value is written under a three-part path: category, input name, and input name
            // plus "__mapping". For a rule input "Amount" the path is ["Default Inputs", "Amount",
            // "Amount__mapping"]. The change is then submitted.
            provider.SetValue(new string[]{ categoryName, inputName, inputName + "__mapping" }, value);
            provider.Submit();
        }

        public static DataDescription[] GetDataDescriptions(this MappingContext mappingContext, bool includeStepInputs = false)
        {
            // Without a step id, all readable data descriptions of the element are returned. With
            // one, only those for that step are returned, optionally including the step's own
            // inputs.
            if (string.IsNullOrEmpty(mappingContext.StepId))
            {
                return mappingContext.GetObject<IDataDescriptionsProvider>()?.GetAllDataDescriptions(DataDescriptionType.Read);
            }
            return mappingContext.GetObject<IDataDescriptionsProvider>()?.GetDataDescriptionsForStep(mappingContext.StepId, DataDescriptionType.Read, includeStepInputs);
        }

        public static DataPair[] SearchDataDescriptions(this MappingContext mappingContext, string criteria, DataDescriptionType ddType)
        {
            return mappingContext.GetObject<IDataDescriptionsProvider>()?.SearchDataDescriptions(mappingContext.StepId, criteria, ddType);
        }

        public static string GetSamplingId(this MappingContext mappingContext)
        {
            string sampleId = null;
            // Reads session info only, so this depends on SessionId. Form contexts return null.
            if (mappingContext.Type == MappingContextType.Rule)
            {
                sampleId = BaseEditService<Rule, RuleStep>.GetFlowInfoFromSession(mappingContext.SessionId, true).SampleId;
            }
            else if (mappingContext.Type == MappingContextType.Flow)
            {
                sampleId = BaseEditService<Flow, FlowStep>.GetFlowInfoFromSession(mappingContext.SessionId, true).SampleId;
            }
            else if (mappingContext.Type == MappingContextType.Matrix)
            {
                sampleId = Edit.MatrixRuleEditService.GetSessionInfo(mappingContext.SessionId, true).SampleId;
            }

            return sampleId;
        }

        public static (DataDescription createdDataDescription, bool inputDataChanged) AddInput(this MappingContext mappingContext, DataDescription sourceDataDescription, string inputName)
        {
            DataDescription createdDataDescription = null;
            bool inputDataChanged = false;

            // When the resolved object is not an IInputDataProvider, nothing changes and (null,
            // false) is returned.
            if (mappingContext.GetObject() is IInputDataProvider dataProvider)
            {
                var declaredInputData = dataProvider.GetDeclaredInputData();
                // Inputs are matched by exact name. An existing input is returned unchanged with
                // inputDataChanged false, so repeated calls do not duplicate it.
                var existingDataDescription = declaredInputData.FirstOrDefault(i => i.Name == inputName);
                if (existingDataDescription == null)
                {
                    // The new input copies the source description under the new name. The declared
                    // list is sanitized, the copy is appended, and the result is written back in
                    // one call.
                    createdDataDescription = sourceDataDescription.CloneData(inputName, (string)null);
                    var declaredInputDataWithExisting = FlowUtilities.SanitizeDataDescriptions(declaredInputData).ToArray().Add(createdDataDescription);

                    dataProvider.SetDeclaredInputData(declaredInputDataWithExisting);
                    inputDataChanged = true;
                }
                else
                {
                    createdDataDescription = existingDataDescription;
                }
            }

            return (createdDataDescription, inputDataChanged);
        }

        public static void AttachToProject(this MappingContext mappingContext, string entityId)
        {
            // A null context yields a null registration, so nothing is attached. For a non-null
            // context, GetElementRegistration throws rather than returning null.
            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentNullException(nameof(entityId));
            }
            ElementRegistration elementRegistration = mappingContext?.GetElementRegistration();
            if (elementRegistration != null)
            {
                ImportExportService.AttachToEntityProject(elementRegistration.ComponentRegistrationId, entityId);
            }
        }
    }
}
