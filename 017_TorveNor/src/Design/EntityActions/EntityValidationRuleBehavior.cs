/*
 * Supplies rule behaviors for entity validation rules. Users cannot edit rule inputs, allow
 * actions or load sample sets. The entity type named in the folder's extension drives the input
 * declarations and the runtime values through ExtensionHelper, in the same way as the entity
 * validation flows. The advanced variant adds fatal issues unless the rule is a data-return rule
 * whose output is a list of ValidationIssue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.EntityActions
{
    public class EntityValidationRuleBehavior : DefaultRuleBehavior
    {
        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool AllowUserToEditRuleInputs(Rule r)
        {
            return false;
        }

        public override bool CanAllowActions
        {
            get { return false; }
        }

        public override bool CanLoadSampleSet
        {
            get { return false; }
        }

        public override void OnBehaviorAssigned(Rule r)
        {
            // Actions are switched off on the rule itself, in line with CanAllowActions returning
            // false.
            r.AllowActions = false;
            base.OnBehaviorAssigned(r);
        }

        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            // An unknown folder leaves the declared inputs unchanged.
            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), r.FolderId);
            if (folder == null)
            {
                return inputData;
            }
            Type entityType = TypeUtilities.FindTypeByFullName(folder.GetExtensionData<EntityActionsFolderExtention>().TypeName, true);

            // Here the array goes straight to ExtensionHelper without a copy.
            return ExtensionHelper.ProcessInputsForEntity(entityType, inputData);
        }

        public override void ProcessInputValues(Rule r, FlowStateData data)
        {
            // The first named value is taken as the entity ID; if it is not a string, the id
            // becomes null.
            string id = data[data.DataNames[0]] as string;
            string folderId = r.FolderId;

            // The rule throws only when it has neither an ID nor an "Entity" value.
            if (string.IsNullOrEmpty(id) && data["Entity"] == null)
            {
                throw new LoggedException(String.Format("{0} does not have EntityID and Entity in the Input", r.Name));
            }

            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), folderId);
            if (folder == null)
            {
                return;
            }
            Type type = TypeUtilities.FindTypeByFullName(folder.GetExtensionData<EntityActionsFolderExtention>().TypeName, true);

            // ExtensionHelper fills the runtime data for the entity type.
            ExtensionHelper.ProcessInputForEntity(type, data);

        }
    }

    public class EntityValidationSimpleRuleFlowBehavior : EntityValidationRuleBehavior
    {
        
    }

    public class EntityValidationAdvancedRuleFlowBehavior : EntityValidationRuleBehavior
    {
        public override string Name
        {
            get
            {
                return "Entity Validation [Advanced]";
            }
        }

        /// <summary>
        /// Base issues are kept (a null result is allowed). Each of the three checks below adds its
        /// own fatal issue, and ReferenceProperty names the property at fault. A non-data-return
        /// rule that returns a single ValidationIssue gets two issues.
        /// </summary>
        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            ValidationIssue[] baseIssues = base.RunRuleValidation(rule);
            if (baseIssues != null)
            {
                issues.AddRange(baseIssues);
            }
            if (rule.RuleType != RuleType.DataReturnRule)
            {
                issues.Add(new ValidationIssue("Rule Type should be 'DataReturnRule'", "", BreakLevel.Fatal)
                { ReferenceProperty = "RuleType" });
            }
            // The output type is compared by Equals against a QuameVex built from ValidationIssue.
            if (!rule.OverrideOutputType.Equals(new QuameVex(typeof(ValidationIssue))))
            {
                issues.Add(new ValidationIssue("Rule Output Type should be 'ValidationIssue'", "", BreakLevel.Fatal)
                { ReferenceProperty = "OverrideOutputType" });

            }
            if (!rule.IsList)
            {
                issues.Add(new ValidationIssue("Rule Output Type should be 'List of ValidationIssue'", "", BreakLevel.Fatal)
                { ReferenceProperty = "IsList" });

            }
            return issues.ToArray();
        }


    }
    
}
