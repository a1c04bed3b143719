/*
 * Builds a report listing validation problems in registered flows and rules. GetObjectsForReport
 * takes every element registration from the entity cache. It can narrow them to the folder named
 * by FolderId, then filters them by the rule and flow switches. It loads each element that is not
 * a template and reruns validation on the element itself and on each of its steps. Rows start
 * valid, and only rows later marked invalid are returned. GetEntities and GetKeyFields link a
 * report row back to its element registration through the Id column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using System.Data;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Threading;

namespace TorveNor.Design.Flow
{
    [AutoRegisterReportElement("Flow-Rule Validation Issues", new[] { "Infrastructure" })]
    [Writable]
    public class FlowValidationDataSource : ObjectCustomDataSource<ValidationResult>, IFolderAwareFilter, IReportFilterActionProvider, IReportFilter
    {
        // Persisted switches, marked WritableValue to match the class-level Writable attribute. By
        // default the report covers both rules and flows across all folders.
        [WritableValue]
        private bool includeRules = true;
        [WritableValue]
        private bool includeFlows = true;
        [WritableValue]
        private bool onlyForCurrentFolder = false;

        public bool IncludeRules
        {
            get { return includeRules; }
            set { includeRules = value; }
        }

        public bool IncludeFlows
        {
            get { return includeFlows; }
            set { includeFlows = value; }
        }

        public bool OnlyForCurrentFolder
        {
            get { return onlyForCurrentFolder; }
            set { onlyForCurrentFolder = value; }

        }
        public override object[] GetObjectsForReport()
        {            
            var entities = EntityCache<ElementRegistration>.GetCache().AllEntities;

            // FolderId has to name an existing folder when this is on. The prefix match on
            // FullPath also keeps elements in nested subfolders.
            if (onlyForCurrentFolder)
            {
                Folder folder = (new ORM<Folder>().Fetch(FolderId, false, false));

                entities = entities.Where(elReg => elReg.FolderFullPath.StartsWith(folder.FullPath))
                .ToArray();
            }

            // Only the rule switch is tested in the else-if. Every other combination, including
            // both switches off, falls through to the flows-only branch.
            if (includeFlows && includeRules)
            {
                entities = entities.Where(e => e.ElementAttribute.Contains(ElementType.Flow) || e.ElementAttribute.Contains(ElementType.Rule)).ToArray();

            }
            else if (includeRules)
            {
               entities = entities.Where(e => e.ElementAttribute.Contains(ElementType.Rule)).ToArray();

            }
            else
            {
               entities = entities.Where(e => e.ElementAttribute.Contains(ElementType.Flow)).ToArray();
            }

            var results = new List<ValidationResult>();

            foreach (ElementRegistration elementReg in entities)
            {
                // Cleared before each element, so no async-local state set while loading or
                // validating one element carries over to the next.
                AsyncLocalManager.Clear();
                // The element-level row is added before any validation runs, with IsValid
                // defaulting to true. It ends up in the report only if something below marks it
                // invalid.
                var result = new ValidationResult();
                result.Name = elementReg.Name;
                result.Id = elementReg.ComponentRegistrationId;                
                result.Path = elementReg.FolderFullPath;
                results.Add(result);
                // Templates get a row but are never validated, so their row stays valid and is
                // dropped by the RemoveAll at the end.
                if (!elementReg.ElementAttribute.Contains(ElementType.Template))
                {

                    if (elementReg.ElementAttribute.Contains(ElementType.Flow))
                    {
                        try
                        {
                            // Type is set before the flow is loaded, so a load failure caught
                            // below still shows "Flow" on the row.
                            result.Type = "Flow";
                            var flow = FlowEngine.GetFlow(elementReg.ComponentRegistrationId);

                            ValidationEngine.Invalidate(flow);
                            var issue = ValidationEngine.RunRulesOnObject(flow);

                            if (issue != null && issue.Length > 0)
                            {
                                // The row was already added above, so it is not added again.
                                result.IsValid = false;
                                // Each issue becomes its Reason, a space, then its Source text,
                                // and the issues are joined with ", ". A null Source leaves a
                                // trailing space, for example "Missing input StepA, No outcome ".
                                result.ValidationIssue = string.Join(", ", issue.Select(vb => vb.Reason + " " + vb.Source?.ToString()).ToArray());
                            }

                            foreach (var flowStep in flow.Steps)
                            {

                                ValidationEngine.Invalidate(flowStep);
                                issue = ValidationEngine.RunRulesOnObject(flowStep);

                                if (issue != null && issue.Length > 0)
                                {
                                    // Each failing step gets its own row under the same Id as the
                                    // element row. From here on `result` points at the step row,
                                    // so an exception thrown later in this try marks the most
                                    // recent step row, not the element row.
                                    result = new ValidationResult();
                                    result.Name = elementReg.Name;
                                    result.Id = elementReg.ComponentRegistrationId;
                                    result.Path = elementReg.FolderFullPath;
                                    result.IsValid = false;
                                    result.StepId = flowStep.Id;
                                    result.StepName = flowStep.Name;
                                    result.Type = "Flow Step";
                                    
                                    // StepType falls back to the wrapped step's class name, or
                                    // "unknown" when there is none. For invoke-method steps it is
                                    // replaced with the method name just below.
                                    result.StepType = flowStep.WrappedStep==null?"unknown":flowStep.WrappedStep.GetType().Name;
                                    
                                   
                                    if (flowStep.WrappedStep is Design.Flow.StepImplementations.InvokeMethodStep)
                                    {
                                        result.StepType = (flowStep.WrappedStep as Design.Flow.StepImplementations.InvokeMethodStep).MethodName;
                                    }
                                    result.ValidationIssue = string.Join(", ", issue.Select(vb => vb.Reason + " " + vb.Source?.ToString()).ToArray());
                                    results.Add(result);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // A flow that cannot be loaded or validated is reported as one invalid
                            // row carrying the exception message.
                            result.IsValid = false;
                            result.ValidationIssue = "could not load flow " + ex.Message;
                        }
                    }
                    else
                    {
                        try
                        {
                            result.Type = "Rule";
                            // Mirrors the flow branch, using the rule engine's loader and the
                            // rule-step types instead.
                            var rule = RuleEngine.LoadRuleByID(elementReg.ComponentRegistrationId, false, true, false);

                            ValidationEngine.Invalidate(rule);
                            var issue = ValidationEngine.RunRulesOnObject(rule);

                            if (issue != null && issue.Length > 0)
                            {
                                result.IsValid = false;
                                result.ValidationIssue = string.Join(", ", issue.Select(vb => vb.Reason + " " + vb.Source?.ToString()).ToArray());
                            }

                            foreach (var ruleStep in rule.Steps)
                            {

                                ValidationEngine.Invalidate(ruleStep);
                                issue = ValidationEngine.RunRulesOnObject(ruleStep);

                                if (issue != null && issue.Length > 0)
                                {
                                    result = new ValidationResult();
                                    result.Name = elementReg.Name;
                                    result.Id = elementReg.ComponentRegistrationId;
                                    result.Path = elementReg.FolderFullPath;
                                    result.IsValid = false;
                                    result.StepId = ruleStep.Id;
                                    result.StepName = ruleStep.Name;
                                    result.Type = "Rule Step";
                                    result.StepType = ruleStep.WrappedStep == null ? "unknown" : ruleStep.WrappedStep.GetType().Name;
                                    if (ruleStep.WrappedStep is Design.Flow.CoreRuleSteps.InvokeMethodRuleStep)
                                    {
                                        result.StepType = (ruleStep.WrappedStep as Design.Flow.CoreRuleSteps.InvokeMethodRuleStep).MethodName;
                                    }
                                    result.ValidationIssue = string.Join(", ", issue.Select(vb => vb.Reason + " " + vb.Source?.ToString()).ToArray());
                                    results.Add(result);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            result.IsValid = false;
                            result.ValidationIssue = "could not load rule " + ex.Message;
                        }
                    }
                }
            }
            // Discards every row still marked valid, so the report holds only problems. That
            // includes the element rows of elements whose only issues were on their steps.
            results.RemoveAll(r => r.IsValid);
            return results.ToArray();
        }

        // Hidden from the property editor and fixed to false for this data source.
        [PropertyHidden]
        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        
        // Hidden from the property editor. It is read only when OnlyForCurrentFolder is true.
        [PropertyHidden]
        public string FolderId { get; set; }

        // Reads the row's "Id" column as a string, giving null if the value is not a string. It
        // wraps that value as an ElementRegistration action, so step rows resolve to their owning
        // element.
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new EntityReportAction[] { new EntityReportAction(typeof(ElementRegistration), data["Id"] as string) };
        }
        // "Id" is not unique across rows, because an element row and its step rows share the same
        // registration id.
        public string[] GetKeyFields()
        {
            return new string[] { "Id" };
        }
    }
    

    /// <summary>
    /// One report row. Element-level rows leave StepId, StepName and StepType unset. Step rows fill
    /// them and use Type "Flow Step" or "Rule Step".
    /// </summary>
    public class ValidationResult
    {

        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string id;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string path;

        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        private string validationIssue;

        public string ValidationIssue
        {
            get { return validationIssue; }
            set { validationIssue = value; }
        }
        //default valid to true
        private bool isValid = true;

        public bool IsValid
        {
            get { return isValid; }
            set { isValid = value; }
        }
        private string stepName;

        public string StepName
        {
            get { return stepName; }
            set { stepName = value; }
        }
        private string stepId;

        public string StepId
        {
            get { return stepId; }
            set { stepId = value; }
        }

        private string type;

        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        private string stepType;

        public string StepType
        {
            get { return stepType; }
            set { stepType = value; }
        }


    }
}
