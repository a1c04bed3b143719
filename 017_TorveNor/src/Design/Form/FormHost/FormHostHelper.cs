using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Form.FormHost
{
    /// <summary>
    /// Parses flow to determine desired host.
    /// </summary>
    public static class FormHostHelper
    {       
        /// <summary>
        /// Gets default host for form based solely on its registration id
        /// (this is used in contexts where we can't figure out an actual flow)
        /// </summary>
        /// <param name="formRegistrationId"></param>
        /// <returns></returns>
        public static FormHostType GetDefaultForForm(string formRegistrationId)
        {
            // A null or empty id never reaches storage and falls straight to the side panel
            // default.
            if(!string.IsNullOrEmpty(formRegistrationId))
            {
                ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), formRegistrationId, false);
                return GetDefaultForElementRegistration(registration);
            }
            
            return FormHostType.SidePanel;
        }

        /// <summary>
        /// Check's formRegistration's host type and version
        /// </summary>
        /// <param name="registration"></param>
        /// <returns></returns>
        private static FormHostType GetDefaultForElementRegistration(ElementRegistration registration)
        {

            // A null registration or one without CreatedInVersion skips this check and goes on
            // to the null-conditional date check. Any version below
            // 7.0.0.65207 opens as a dialog.
            if (!string.IsNullOrEmpty(registration?.CreatedInVersion) && new Version(registration.CreatedInVersion) < new Version(7, 0, 0, 65207))
            {
                return FormHostType.Dialog;
            }

            // With a null registration the lifted comparison is false, so this check alone never
            // forces a dialog.
            if (registration?.CreatedOnDate < new DateTime(2020, 4, 25))
            {
                return FormHostType.Dialog;
            }
            return FormHostType.SidePanel;
        }

        /// <summary>
        /// Evaluates flow to determine the proper FormHostType.
        /// </summary>
        /// <param name="flow"></param>
        /// <returns></returns>
        public static FormHostType GetForFlow(Flow.Flow flow)
        {
            if(flow == null)
            {
                throw new ArgumentNullException(nameof(flow));
            }

            // Only the first start step is followed; any further start steps are ignored.
            FlowStep[] startSteps = flow.GetStepsOfType(typeof(StartStep));
            if(ArrayUtilities.IsNotEmpty(startSteps))
            {
                // get connection from start step to 1st active step after. 
                StepConnection connection = flow.StepConnections.FirstOrDefault(x => x.FromStepId == startSteps[0].Id);
                if(connection != null)
                {
                    // An explicitly assigned form step wins: its own FormHostType is used as
                    // designed.
                    BaseFormStep startingFormStep = FindFirstFormStep(flow, new string[] { connection.ToStepId }, true);
                    if (startingFormStep != null)
                    {
                        return startingFormStep.FormHostType;
                    }
                    else
                    {
                        // No assigned form step was found, so the search repeats over any form
                        // step and falls back to that form's registration age.
                        BaseFormStep formStep = FindFirstFormStep(flow, new string[] { connection.ToStepId }, false);
                        if(!string.IsNullOrEmpty(formStep?.RegistrationId))
                        {
                            ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), formStep?.RegistrationId, false);
                            return GetDefaultForElementRegistration(registration);
                        }
                    }
                }
            }

            // Reached when there is no start step, no connection, or no form step with a
            // registration id; the flow's own registration then decides.
            return GetDefaultForElementRegistration(flow.GetElementRegistration());
            
        }

        // checkedSteps starts null, check's starting steps to see if they are form steps.
        // is initial check fails, it finds all steps connected to the steps it checked, remove the ones already check and checks those steps. Until no more connected steps are found and returns the null
        private static BaseFormStep FindFirstFormStep(Flow.Flow flow, string[] stepIds, bool assignedFormsOnly = false, List<string> checkedSteps = null)
        {
            // Breadth-first search: each call checks one frontier of step ids, and the first match
            // in flow.Steps order is returned, not necessarily the closest by path.
            object foundFormStep = null;
            if (checkedSteps == null)
            {
                checkedSteps = new List<string>();
            }
            if (assignedFormsOnly)
            {
                foundFormStep = flow.Steps.FirstOrDefault(s => (stepIds.Any(x => x.Equals(s.Id)) && s.WrappedStep is BaseFormStep && (s.WrappedStep as BaseFormStep).FormAssignmentType != FormAssignmentType.InSession))?.WrappedStep;
            }
            else
            {
                foundFormStep = flow.Steps.FirstOrDefault(s => (stepIds.Any(x => x.Equals(s.Id)) && s.WrappedStep is BaseFormStep))?.WrappedStep;
            }
            if (foundFormStep != null)
            {
                return foundFormStep as BaseFormStep;
            }

            // Every visited id is recorded before expanding, so a cycle in the connections cannot
            // recurse forever; the search ends when the frontier is empty.
            checkedSteps.AddRange(stepIds); // early detection of possible loop paths.
            string[] newStepsToCheck = flow.StepConnections.Where(c => stepIds.Any(x => x.Equals(c.FromStepId))).Select(c => c.ToStepId).Except(checkedSteps).ToArray();
            if (newStepsToCheck.Length > 0)
            {
                return FindFirstFormStep(flow, newStepsToCheck, assignedFormsOnly, checkedSteps);
            }
            return null;
        }

        /// <summary>
        /// Evaluates FlowMetaData to determine the proper FormHostType.
        /// </summary>
        /// <param name="flow"></param>
        /// <param name="publishHost"></param>
        /// <returns></returns>
        public static FormHostType GetForPublishedFlow(Flow.Flow flow, PublishFormHostEnum publishHost)
        {
            switch(publishHost)
            {
                case PublishFormHostEnum.AsDesigned:
                    return GetForFlow(flow);

                case PublishFormHostEnum.Dialog:
                    return FormHostType.Dialog;

                case PublishFormHostEnum.SidePanel:
                    return FormHostType.SidePanel;
            }

            // Reached only by a PublishFormHostEnum value with no case above, such as a cast
            // integer.
            throw new Exception(String.Format("Unknown {0} - {1}", "PublishFormHostEnum", publishHost)); // should never happen
        }
    }
}
