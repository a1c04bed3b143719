using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;




namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// This class implements the default behavior for rules that validate an entity.
    /// </summary>
    public class EntityValidationRuleBehaviour : DefaultRuleBehavior
    {
        /// <summary>
        /// Looks up the entity type from the rule's folder extension; the lookup is strict, so an
        /// unknown type name raises rather than yielding null.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), r.FolderId);
            EntityActionsFolderExtention folderExtension = folder.GetExtensionData<EntityActionsFolderExtention>();
            Type entityType = TypeUtilities.FindTypeByFullName(folderExtension.TypeName, true);

            // The returned array starts as this copy of the declared inputs, so the rule's own
            // declaration order is kept.
            List<DataDescription> inputDataDesc = new List<DataDescription>(inputData);
            //add the default input data if it isn't there
            if (!inputData.Any(f => f.Name == "Entity" && f.Type.Equals(SelveNo.GetDecisionsTypeByName(entityType)))) 
            {
                inputDataDesc = new List<DataDescription>(ExtensionHelper.ProcessInputsForEntity(entityType, inputData));
            }

            return inputDataDesc.ToArray();
        }

        /// <summary>
        /// This function makes sure that all the relevant data is in their correct places before calling the rules. Relevant being:
        /// input values Entity and EntityID 
        /// </summary>
        public override void ProcessInputValues(Rule r, FlowStateData data)
        {
            // The first declared input is read as the entity ID; a non-string value there counts
            // as no ID.
            string id = data[data.DataNames[0]] as string;
            string folderID = r.FolderId;
            // At least one of an ID or an already supplied Entity is required before the rule can
            // run.
            if (String.IsNullOrEmpty(id) && data["Entity"] == null)
                    throw new Exception(String.Format("{0} does not have EntityID and Entity in the Input", r.Name));

            // The entity is only loaded from its ID when no Entity value was passed and the rule
            // declares inputs; an Entity supplied by the caller always wins over the ID.
            if (!data.ContainsValue("Entity") && r.Input != null && r.Input.Length > 0 && !String.IsNullOrEmpty(id))
            {
                Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), folderID);
                EntityActionsFolderExtention folderExtension = folder.GetExtensionData<EntityActionsFolderExtention>();
                Type entityType = TypeUtilities.FindTypeByFullName(folderExtension.TypeName, true);

                ExtensionHelper.ProcessInputForEntity(entityType, data);
            }
        }
    }

    /// <summary>
    /// This class defines the behavior of simple rules contained by an entity's "Fields" folder.
    /// </summary>
    public class EntityValidationSimpleRuleFlowBehariour : EntityValidationRuleBehaviour
    {
        // the difference between this and an advanced field rule is that the advanced field rule has to specify which field 
        // it belongs to through an ID.
    }

    /// <summary>
    /// Advanced field rules must return a list of validation issues; each mismatch adds its own
    /// fatal issue, so a rule can report up to three.
    /// </summary>
    public class EntityValidationAdvanceRuleFlowBehariour : EntityValidationRuleBehaviour
    {
        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Base issues come first so that the shape checks below are appended after them.
            ValidationIssue[] baseIssues = base.RunRuleValidation(rule);
            if (baseIssues != null)
                issues.AddRange(baseIssues);

            if(rule.RuleType != RuleType.DataReturnRule)
            {
                issues.Add(new ValidationIssue("Rule Type should be 'DataReturnRule'", "", BreakLevel.Fatal) { ReferenceProperty = "RuleType" });
            }
            // The output type must be exactly the native ValidationIssue type; the list flag is
            // checked separately below.
            if(!rule.OverrideOutputType.Equals(new QuameVex(typeof(ValidationIssue))))
            {
                issues.Add(new ValidationIssue("Rule Output Type should be 'ValidationIssue'", "", BreakLevel.Fatal) { ReferenceProperty = "OverrideOutputType" });
            }
            if(!rule.IsList)
            {
                issues.Add(new ValidationIssue("Rule Output Type should be 'List of ValidationIssue'", "", BreakLevel.Fatal) { ReferenceProperty = "IsList" });
            }                        

            return issues.ToArray();
        }
    }
}
