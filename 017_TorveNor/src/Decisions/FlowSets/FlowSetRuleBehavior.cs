/*
 * Base behavior for rules inside a flow set, plus OutcomePathData, which exposes a rule's
 * true/false outcome paths in the designer. The behavior locks down editing of actions, rule type,
 * behavior, output data and inputs. Assignment, save and validation all pass through
 * EnsureFlowSetRuleSettings, which subclasses extend. Rule inputs are built from declared inputs,
 * the template's flow inputs and added data from the enclosing flow-set folders. Outcome-path
 * choices are stored as extra data on the rule under fixed keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.RuleSet.BootInitializers;

namespace Decisions.FlowSets
{
    public class FlowSetRuleBehavior : DefaultRuleBehavior, IContextProviderRuleBehavior, ISaveAwareRuleBehavior, IUnitTestsProvider
    {

        public override bool CanAllowActions => false;

        public override string GetUnitTestFolderId(Rule f)
        {
            return RuleSetUtility.GetUnitTestFolderForRule(f);
        }

        public UnitTest[] GetUnitTests(ElementRegistration reg)
        {
            var result = RuleSetUtility.GetUnitTests(reg);
            // Only RuleUnitTestData tests are returned, so matrix and flow tests in the shared
            // folder are excluded.
            return result.Where(s => s.GetExtensionType() == typeof(RuleUnitTestData)).ToArray();
        }

        public virtual IContextProvider GetContextProvider(Rule rule)
        {
            var blender = new BlenderContextProvider();
            blender.AddProvider(new ReflectionContextProvider(rule));
            blender.AddProvider(new ReflectionContextProvider(new OutcomePathData(rule)));
            return blender;
        }

        public override bool CanChangeOutputData => false;

        /// <summary>
        /// Hook that runs on assignment, save and validation. Overrides such as the action-rule
        /// behavior call this base first, so outputs are synced before they adjust the rule.
        /// </summary>
        protected virtual void EnsureFlowSetRuleSettings(Rule rule)
        {
            FlowSetTemplateLogicalRuleBehavior.SyncRuleOutputs(rule);
        }

        public override void OnBehaviorAssigned(Rule r)
        {
            base.OnBehaviorAssigned(r);
            EnsureFlowSetRuleSettings(r);
        }

        public override bool CanChangeRuleType => false;

        public override bool ShowOrder => true;
        public override bool IsUserSettable => false;
        public override bool CanChangeBehavior => false;
        public override bool AllowUserToEditRuleInputData => false;

        /// <summary>
        /// Merges by name, with later sources overwriting earlier ones: declared inputs, then
        /// template flow inputs, then added data from each flow-set folder from nearest to
        /// outermost. An outer folder's item therefore replaces an inner item with the same name.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Rule rule, DataDescription[] inputData)
        {
            var dictionary = new Dictionary<string, DataDescription>();
            if (inputData != null)
            {
                Array.ForEach(inputData, id => { dictionary[id.Name] = id; });
            }

            var data = RuleSetUtility.GetDataForRule(rule);
            if (ArrayUtilities.IsNotEmpty(data?.FlowInputs))
            {
                Array.ForEach(data.FlowInputs, fi => { dictionary[fi.Name] = fi.ToDataDescription(); });
            }

            string parentFolderId = rule.FolderId;
            ORM<Folder> orm = new ORM<Folder>();
            Folder tempFolder = orm.Fetch(parentFolderId);
            // When this behavior is a FlowSetHierarchyRule, the rule's own folder is skipped. The
            // walk starts at its parent, but only if that parent has a flow-set folder behavior.
            if (tempFolder != null && this is FlowSetHierarchyRule)
            {
                tempFolder = tempFolder.GetFolder();
                if (!(tempFolder.GetFolderBehavior() is FlowSetFolderBehavior))
                {
                    tempFolder = null;
                }
            }
            
            // Walks up the folder tree and stops at the first folder whose behavior isn't
            // FlowSetFolderBehavior; the starting folder itself is read without that check. For
            // example, with a rule in C, C under flow-set folder B, and B under non-flow-set
            // folder A, C's data is read, then B's, then the walk stops.
            while (tempFolder != null)
            {
                foreach (DataDescription dd in FlowSetFolderData.GetAddedDataForFolder(tempFolder))
                {
                    dictionary[dd.Name] = dd;
                }

                tempFolder = tempFolder.GetFolder();
                if (!(tempFolder.GetFolderBehavior() is FlowSetFolderBehavior))
                {
                    tempFolder = null;
                }
            }

            return dictionary.Values.ToArray();
        }

        /// <summary>
        /// A rule saved with exactly the base FlowSetRuleBehavior is switched to
        /// FlowSetDataReturnRuleBehavior. Subclasses fail the exact type check and keep their own
        /// behavior. The settings are then enforced on every save.
        /// </summary>
        public virtual void OnSave(ElementRegistration elementRegistration, Rule rule)
        {
            //if we are trying to add a behavior by mistake.. don't do that.
            if (rule.GetRuleBehavior().GetType() == typeof(FlowSetRuleBehavior))
            {
                rule.SetRuleBehaviorType(typeof(FlowSetDataReturnRuleBehavior));
            }

            EnsureFlowSetRuleSettings(rule);
        }

        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Rule rule)
        {
            return new BaseActionType[] { };
        }

        public override ValidationIssue[] RunRuleValidation(Rule rule)
        {
            // Settings are re-enforced first, so the base checks see synced outputs.
            EnsureFlowSetRuleSettings(rule);
            return base.RunRuleValidation(rule);
        }
        
        public void ProcessAfterImport(ElementRegistration reg)
        {
            PopulateForElementRegistrationIdForUnitTests.FillForElementRegistrationId(reg.ComponentRegistrationId);
        }
    }

    
    /// <summary>
    /// Wrapper reflected into the rule designer. It reads and writes outcome paths through the
    /// rule's extra data, so the values live on the rule rather than on this object.
    /// </summary>
    public class OutcomePathData
    {
        private Rule r;
        public OutcomePathData(Rule r)
        {
            this.r = r;
        }


        public static string TRUE_PATH_KEY = "true_outcome_path";

        public static string FALSE_PATH_KEY = "false_outcome_path";

        public bool ShowOutcomePaths
        {
            get
            {
                // Returns false when the rule has no template data, and otherwise true only when
                // the folder defines outcome paths.
                FlowSetTemplateFolderData data = RuleSetUtility.GetDataForRule(r);
                if (data == null)
                {
                    return false;
                }
                // The pickers are shown whenever the folder defines outcome paths.
                // AllOutcomePaths then lists those paths for the dropdowns.
                return !ArrayUtilities.IsEmpty(data.DefinedOutcomePaths);
            }
        }

        [BooleanPropertyHidden(nameof(ShowOutcomePaths))]
        [SelectStringEditor(nameof(AllOutcomePaths))]
        [PropertyClassification(0, "Outcome Path On True", new[] { "[Ruleset Outcome Path]" })]
        public string OutcomePathOnTrue
        {
            get
            {
                // Returns null when nothing is stored or when the stored value isn't a string.
                if (r.GetExtraData(TRUE_PATH_KEY) != null)
                {
                    return r.GetExtraData(TRUE_PATH_KEY) as string;
                }

                return null;
            }
            // Writes straight to the rule's extra data under the shared key.
            set { r.SetExtraData(TRUE_PATH_KEY, value); }
        }

        [BooleanPropertyHidden(nameof(ShowOutcomePaths))]
        [SelectStringEditor(nameof(AllOutcomePaths))]
        [PropertyClassification(0, "Outcome Path On False", new[] { "[Ruleset Outcome Path]" })]
        public string OutcomePathOnFalse
        {
            get
            {
                if (r.GetExtraData(FALSE_PATH_KEY) != null)
                {
                    return r.GetExtraData(FALSE_PATH_KEY) as string;
                }

                return null;
            }
            set { r.SetExtraData(FALSE_PATH_KEY, value); }
        }

        [PropertyHidden(true)]
        public string[] AllOutcomePaths
        {
            get
            {
                FlowSetTemplateFolderData data = RuleSetUtility.GetDataForRule(r);
                if (data == null)
                {
                    return new string[] { };
                }

                if (!ArrayUtilities.IsEmpty(data.DefinedOutcomePaths))
                {
                    // Options are the defined paths plus a done path, named by DonePathName, or
                    // 'Done' when that is null. For example, defined paths ['A','B'] with no done
                    // name give ['A','B','Done'].
                    return data.DefinedOutcomePaths.Concat(new[] { data.DonePathName ?? "Done" }).ToArray();
                }

                return new string[] { };
            }
        }
    }
}
