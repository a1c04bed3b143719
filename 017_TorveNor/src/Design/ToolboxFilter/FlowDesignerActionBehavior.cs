/*
 * Defines the flow behaviors that supply inputs to designer actions. For flows, flow steps, rules,
 * reports, pages and forms, CreateInputData turns an edit session id into named DataPairs: the
 * element's registration, the session id and the element id. ProcessInputDeclaration returns the
 * matching names and types, and ProcessInputValues creates any holder object that is still absent
 * before handing control to the base class. The string keys must agree across these three methods
 * and the holder constructors. A key renamed in one place but not the others leaves that value
 * unfilled or undeclared. orm and NAME are inherited from BaseDesignerActionFlowBehavior.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Logging;

namespace TorveNor.Design.ToolboxFilter
{
    public class FlowDesignerActionBehavior : BaseDesignerActionFlowBehavior
    {
        public override DataPair[] CreateInputData(string sessionId)
        {
            Flow.Flow flowConfig = BaseEditService<Flow.Flow, FlowStep>.GetFlowFromSession(sessionId);
            ElementRegistration registration = orm.Fetch(flowConfig.Id);

            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair("FlowStorage", registration),
                new DataPair("FlowEditSessionId", sessionId),
                new DataPair("FlowId", flowConfig.Id),
            };

            return dataPairs;
        }

        /// <summary>
        /// Compares exact runtime types. The action is hidden only in a flow whose own behavior is
        /// exactly FlowDesignerActionBehavior. A flow using FlowDesignerAfterSaveBehavior has a
        /// different type, so the action is allowed there.
        /// </summary>
        public override bool IsActionAllowed(string sessionId)
        {
            Flow.Flow flowConfig = BaseEditService<Flow.Flow, FlowStep>.GetFlowFromSession(sessionId);

            return flowConfig.GetFlowBehavior().GetType() != typeof(FlowDesignerActionBehavior);
        }

        /// <summary>
        /// Returns the same four descriptions regardless of flow and inputData. The names match the
        /// keys set in CreateInputData, plus NAME for the holder.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] result;
            result = new DataDescription[]
            {
                new DataDescription(typeof(ElementRegistration), "FlowStorage"),
                new DataDescription(typeof(string), "FlowEditSessionId"),
                new DataDescription(typeof(string), "FlowId"),
                new DataDescription(typeof(FlowDataHolder), NAME)
            };
            return result;
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            // Creates the holder only if the state lacks one, so a holder already present is kept.
            // If either key holds a non-string value, `as string` turns it into null inside the
            // holder.
            if (data[NAME] == null)
            {
                data[NAME] = new FlowDataHolder(data["FlowId"] as string, data["FlowEditSessionId"] as string);
            }

            base.ProcessInputValues(flow, data);
        }
    }

    /// <summary>
    /// Same pattern as the flow behavior, but the session id also carries a step id, and both
    /// holders are produced directly in CreateInputData.
    /// </summary>
    public class FlowStepDesignerActionBehavior : BaseDesignerActionFlowBehavior
    {
        public override DataPair[] CreateInputData(string sessionId)
        {
            // Expects the combined form "session" + separator + "stepId", where the separator is
            // '+' or '|'. For example "abc|s7" splits into ["abc", "s7"], giving session "abc" and
            // step "s7". Any other number of parts falls through.
            string[] arr = sessionId.Split('+', '|');
            if (arr.Length == 2)
            {
                string flowStepId = arr.Last();
                string actualSessionId = arr.First();
                Flow.Flow flowConfig = BaseEditService<Flow.Flow, FlowStep>.GetFlowFromSession(actualSessionId);
                ElementRegistration registration = orm.Fetch(flowConfig.Id);

                DataPair[] dataPairs = new DataPair[]
                {
                    new DataPair("FlowStorage", registration),
                    new DataPair("FlowEditSessionId", actualSessionId),
                    new DataPair("FlowId", flowConfig.Id),
                    new DataPair("FlowStepId", flowStepId),
                    new DataPair(NAME, new FlowDataHolder(flowConfig.Id, actualSessionId)),
                    new DataPair("FlowStep", new FlowStepDataHolder(flowConfig.Id, actualSessionId, flowStepId))
                };
                return dataPairs;
            }

            // A session id that does not split into exactly two parts yields no inputs at all.
            return new DataPair[0];
        }

        /// <summary>
        /// Uses the same split as CreateInputData. When the id does not have two parts, no flow is
        /// consulted and the action is allowed.
        /// </summary>
        public override bool IsActionAllowed(string sessionId)
        {
            string[] arr = sessionId.Split('+', '|');
            if (arr.Length == 2)
            {
                string actualSessionId = arr.First();
                Flow.Flow flowConfig = BaseEditService<Flow.Flow, FlowStep>.GetFlowFromSession(actualSessionId);

                return flowConfig.GetFlowBehavior().GetType() != typeof(FlowStepDesignerActionBehavior);
            }

            return true;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] result;
            result = new DataDescription[]
            {
                new DataDescription(typeof(ElementRegistration), "FlowStorage"),
                new DataDescription(typeof(string), "FlowEditSessionId"),
                new DataDescription(typeof(string), "FlowId"),
                new DataDescription(typeof(string), "FlowStepId"),
                new DataDescription(typeof(FlowDataHolder), NAME),
                new DataDescription(typeof(FlowStepDataHolder), "FlowStep")
            };
            return result;
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            if (data[NAME] == null)
            {
                data[NAME] = new FlowDataHolder(data["FlowId"] as string, data["FlowEditSessionId"] as string);
            }

            // Builds the step holder independently of the NAME check, so either holder can be
            // missing and is filled on its own.
            if (data["FlowStep"] == null)
            {
                data["FlowStep"] = new FlowStepDataHolder(data["FlowId"] as string,
                    data["FlowEditSessionId"] as string, data["FlowStepId"] as string);
            }

            base.ProcessInputValues(flow, data);
        }
    }

    /// <summary>
    /// Reuses the flow-step inputs and adds the target step and the source step path used when a
    /// connection is added between steps.
    /// </summary>
    public class FlowStepConnectionAddedBehavior : FlowStepDesignerActionBehavior, IBaseFlowEventBehavior
    {
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            // The base list is created fresh on each call, so renaming an entry in this copy does
            // not affect other declarations.
            var dataDescriptions = base.ProcessInputDeclaration(flow, inputData).Concat(new []
            {
                new DataDescription(typeof(FlowStepDataHolder), "ToStep"),
                new DataDescription(typeof(string), "FromStepPath")
            }).ToArray();
            // Renames the step input that the base declaration names "FlowStep" to "FromStep".
            dataDescriptions.FirstOrDefault(d => d.Name == "FlowStep").Name = "FromStep";

            return dataDescriptions;
        }
    }

    public class RuleDesignerActionBehavior : BaseDesignerActionFlowBehavior
    {
        /// <summary>
        /// Follows the flow pattern through the rule edit service. The keys use a "Rule" prefix,
        /// and the holder is stored under "Rule" rather than NAME.
        /// </summary>
        public override DataPair[] CreateInputData(string sessionId)
        {
            Rule ruleConfig = BaseEditService<Rule, RuleStep>.GetFlowFromSession(sessionId);
            ElementRegistration registration = orm.Fetch(ruleConfig.Id);

            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair("RuleStorage", registration),
                new DataPair("RuleEditSessionId", sessionId),
                new DataPair("RuleId", ruleConfig.Id),
            };

            return dataPairs;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] result;
            result = new DataDescription[]
            {
                new DataDescription(typeof(ElementRegistration), "RuleStorage"),
                new DataDescription(typeof(string), "RuleEditSessionId"),
                new DataDescription(typeof(string), "RuleId"),
                new DataDescription(typeof(RuleDataHolder), "Rule")
            };
            return result;
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            if (data["Rule"] == null)
            {
                data["Rule"] = new RuleDataHolder(data["RuleId"] as string, data["RuleEditSessionId"] as string);
            }

            base.ProcessInputValues(flow, data);
        }
    }

    public class ReportDesignerActionBehavior : BaseDesignerActionFlowBehavior
    {
        public override DataPair[] CreateInputData(string sessionId)
        {
            var report = Report.Service.Utils.ReportHelper.GetReport(sessionId);
            // A missing report stops input creation with a LoggedException that includes the
            // session id, before any registration fetch.
            if(report == null)
                throw new LoggedException("Report is not found by session Id: "+ sessionId);
            
            // The report's RegistrationID serves both as the registration key and as the ReportId
            // value.
            ElementRegistration registration = orm.Fetch(report.RegistrationID);

            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair("ReportStorage", registration),
                new DataPair("ReportEditSessionId", sessionId),
                new DataPair("ReportId", report.RegistrationID),
            };

            return dataPairs;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] result;
            result = new DataDescription[]
            {
                new DataDescription(typeof(ElementRegistration), "ReportStorage"),
                new DataDescription(typeof(string), "ReportEditSessionId"),
                new DataDescription(typeof(string), "ReportId"),
                new DataDescription(typeof(ReportDataHolder), "Report")
            };
            return result;
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            if (data["Report"] == null)
            {
                data["Report"] = new ReportDataHolder(data["ReportId"] as string, data["ReportEditSessionId"] as string);
            }

            base.ProcessInputValues(flow, data);
        }
    }
    
    /// <summary>
    /// Resolves the edit session through the form designer service and keys everything by the
    /// form's ElementId. It declares no holder object and does not override ProcessInputValues, so
    /// only the three plain values are supplied.
    /// </summary>
    public class PageDesignerActionBehavior : BaseDesignerActionFlowBehavior
    {
        public override DataPair[] CreateInputData(string sessionId)
        {
            Design.Form.FormDesignerInfo formConfig = TorveNor.Design.Form.FormDesignerService.GetFormDesignerInfo(sessionId);
            ElementRegistration registration = orm.Fetch(formConfig.ElementId);

            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair("PageStorage", registration),
                new DataPair("PageEditSessionId", sessionId),
                new DataPair("PageId", formConfig.ElementId),
            };

            return dataPairs;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] result;
            result = new DataDescription[]
            {
                new DataDescription(typeof(ElementRegistration), "PageStorage"),
                new DataDescription(typeof(string), "PageEditSessionId"),
                new DataDescription(typeof(string), "PageId")
            };
            return result;
        }
    }

    /// <summary>
    /// Identical to the page behavior except that the keys use a "Form" prefix instead of "Page".
    /// </summary>
    public class FormDesignerActionBehavior : BaseDesignerActionFlowBehavior
    {
        public override DataPair[] CreateInputData(string sessionId)
        {
            Design.Form.FormDesignerInfo formConfig = TorveNor.Design.Form.FormDesignerService.GetFormDesignerInfo(sessionId);
            ElementRegistration registration = orm.Fetch(formConfig.ElementId);

            DataPair[] dataPairs = new DataPair[]
            {
                new DataPair("FormStorage", registration),
                new DataPair("FormEditSessionId", sessionId),
                new DataPair("FormId", formConfig.ElementId),
            };

            return dataPairs;
        }

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            DataDescription[] result;
            result = new DataDescription[]
            {
                new DataDescription(typeof(ElementRegistration), "FormStorage"),
                new DataDescription(typeof(string), "FormEditSessionId"),
                new DataDescription(typeof(string), "FormId")
            };
            return result;
        }
    }
}
