/*
 * Defines converter flows: flows restricted to synchronous steps that must finish in exactly one
 * outcome carrying one typed value. GetConverterFlows looks up every registration with this
 * behavior and keeps the array in a static time-bound cache; OnSave empties that cache so the next
 * lookup fetches again. The registration's ExtensionData holds a ConverterFlowExtensionData.
 * OnSave and GetAdditionalActions create it when it is missing, the extra "Set Caching Policy"
 * action edits it and stores it through SetExtensionData, and GetContextProvider exposes its
 * members alongside the flow's own. RunFlowValidation attaches every problem it finds to an end
 * step.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow
{
    public class ConverterFlowBehavior : DefaultFlowBehavior, ISaveAwareFlowBehavior, IContextProviderFlowBehavior, ISyncFlowBehavior
    {
        /// <summary>
        /// Static, so one cached array serves all instances and callers. It is created with a
        /// two-minute span, and a null Value is treated as "nothing cached".
        /// </summary>
        private static TimeBoundVariable<ElementRegistration[]> converterFlows = new TimeBoundVariable<ElementRegistration[]>(TimeSpan.FromMinutes(2));

        public static ElementRegistration[] GetConverterFlows()
        {
            ElementRegistration[] converterFlowsResult = converterFlows.Value;

            // A null here means the list was never loaded or was cleared by OnSave, so the code
            // falls through to storage.
            if (converterFlowsResult != null)
            {
                return converterFlowsResult;
            }

            // The query runs under the current user's context, but the result goes into the shared
            // cache without any user key. Later callers within the span get this same array.
            converterFlowsResult = ConfigurationStorageService.Instance.FindConfigurationsByBehaviour(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), typeof(ConverterFlowBehavior).FullName);

            converterFlows.Value = converterFlowsResult;
            return converterFlowsResult;
        }

        /// <summary>
        /// Creates the extension data on first save, then clears the cache. Without clearing it, a
        /// newly saved converter flow could be missing from GetConverterFlows until the cached
        /// value is replaced.
        /// </summary>
        public void OnSave(ElementRegistration elementRegistration, Flow flow)
        {
            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new ConverterFlowExtensionData();
            }

            // Invalidate cache
            converterFlows.Value = null;
        }

        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow flow)
        {
            // No save is in progress on this path, so the new extension data is marked dirty and
            // stored at once. The edit action below then has a persisted object to work on.
            if (elementRegistration.ExtensionData == null)
            {
                elementRegistration.ExtensionData = new ConverterFlowExtensionData();
                elementRegistration.SetDirty();
                new Data.ORMapper.DynamicORM().Store(elementRegistration);
            }

            // The edit action works directly on the registration's ExtensionData instance. When
            // the user confirms with SAVE, SetExtensionData is called with the edited object.
            BaseActionType[] additionalActions =
                {
                    new EditObjectAction(typeof(ElementRegistration), "Set Caching Policy", "", "Caching Policy",
                        elementRegistration.ExtensionData, null, SetExtensionData)
                    {
                        OkActionName = "SAVE", CancelActionName = null
                    }
                };

            return additionalActions;
        }

        private void SetExtensionData(TorveNor.ServiceLayer.Utilities.AbstractUserContext usercontext, object obj)
        {
            // The registration is reloaded by the EntityId of the edited object under a system
            // context, so obj must be a ConverterFlowExtensionData. If it is not, the "as" cast
            // yields null and this line throws.
            ElementRegistration dbReg = ConfigurationStorageService.GetInternal(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), (obj as ConverterFlowExtensionData).EntityId, false);
            // The reloaded registration and the edited object are both marked dirty before the
            // registration is stored.
            dbReg.SetDirty();
            (obj as Data.ORMapper.IORMEntity).SetDirty();
            new Data.ORMapper.DynamicORM().Store(dbReg);
        }

        public IContextProvider GetContextProvider(Flow flow)
        {
            // With extension data present, a blended provider is returned that reflects over both
            // the flow and its extension data. Otherwise only the flow is reflected.
            if (flow.Source != null && flow.Source.ExtensionData != null)
            {
                BlenderContextProvider provider = new BlenderContextProvider();
                provider.AddProvider(new ReflectionContextProvider(flow));
                provider.AddProvider(new ReflectionContextProvider(flow.Source.ExtensionData));
                return provider;
            }
            else
            {
                return new ReflectionContextProvider(flow);
            }
        }

        public override bool OnlySyncSteps
        {
            get
            {
                return true;
            }
        }

        public override string GetUserMessage(Flow f)
        {
            return "Converter flows take in one or more inputs and output a single value. This value can be used in mapping editor to do data conversion.";
        }

        public override string FavoritesAndRecentKey
        {
            get
            {
                return "SyncFlow";
            }
        }

        public override string Category
        {
            get
            {
                return "Converters";
            }
        }

        /// <summary>
        /// The checks form a chain, so only the first failing condition reports. Every issue is
        /// attached to an end step, so a flow with no end steps returns an empty array even when
        /// its outcome scenarios are wrong.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            List<ValidationIssue> flowIssues = new List<ValidationIssue>();
            var endSteps = flow.GetStepsOfType(typeof(StepImplementations.EndStep));
            
            // This check fails for a null array and for any count other than one. For example, two
            // outcome scenarios give each end step the "one outcome scenario" issue.
            if (flow.OutcomeScenarios == null || flow.OutcomeScenarios.Length != 1)
            {
                foreach (var endStep in endSteps)
                {
                    flowIssues.Add(new ValidationIssue(endStep, "Converter flows need to have one outcome scenario"));
                }
            }

            // check to make sure EndSteps all streamline to outcomeScenario.
            else if (flow.OutcomeScenarios[0].OutputData == null || flow.OutcomeScenarios[0].OutputData.Length == 0 || flow.OutcomeScenarios[0].OutputData[0].Type == null)
            {
                // Reached when there is exactly one scenario but it has no outputs, or its first
                // output has no type.
                foreach (var endStep in endSteps)
                {
                    flowIssues.Add(new ValidationIssue(endStep, "Converter flows must have outcome data"));
                }
            }
            else if(flow.OutcomeScenarios.Length == 1)
            {
                string outcomeName = flow.OutcomeScenarios[0].ExitPointName;
                var requiredType = flow.OutcomeScenarios[0].OutputData[0];

                foreach (var endStep in endSteps)
                {
                    // A single end step can collect more than one issue: one for the outcome name
                    // and one for its output.
                    if((endStep.WrappedStep as StepImplementations.EndStep).OutcomeName != outcomeName)
                    {
                        flowIssues.Add(new ValidationIssue(endStep, "All end steps in converter flows must have same outcome name"));
                    }
                    if(endStep.OutcomeScenarios[0].OutputData == null || endStep.OutcomeScenarios[0].OutputData.Length == 0 || endStep.OutcomeScenarios[0].OutputData[0].Type == null)
                    {
                        flowIssues.Add(new ValidationIssue(endStep, "Flow step must output data"));
                    }
                    else if(endStep.OutcomeScenarios[0].OutputData[0].Type.GetTypeName() != requiredType.Type.GetTypeName())
                    {
                        flowIssues.Add(new ValidationIssue(endStep, "Flow step must have output data that matches"));
                    }
                }
            }

            return flowIssues.ToArray();
        }

        public override string Name
        {
            get
            {
                return "Converter Flow";
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }

        public override string CreateGalleryImage
        {
            get
            {
                return "behavior icons|convert.svg";
            }
        }

        public override string GetDescription()
        {
            return "Converter flows are designed to convert data of one data type into another data type (for example, a string into a datetime). In most cases, using a converter flow is not necessary; there is almost always a way to use the data you need in its native type without converting it. However, using a converter flow can be helpful in cleaning up data so it can be handled more elegantly in the process or displayed exactly how you want.";
        }
    }
}
