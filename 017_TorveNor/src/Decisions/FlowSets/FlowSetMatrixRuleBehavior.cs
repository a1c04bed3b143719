/*
 * Matrix-rule behavior for rules inside a flow set. It fixes the matrix type and keeps outputs in
 * sync with the flow-set template. It builds the rule's inputs from the declared inputs, the
 * template's flow inputs and the parent folder's added data. Unit tests come from the flow-set
 * test folder, filtered to matrix tests, and imported registrations get their unit-test
 * registration ids filled in. A blended context provider adds outcome-path properties to the
 * designer, and validation reapplies the assignment settings before the base checks run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.RuleSet.BootInitializers;

namespace Decisions.FlowSets
{
    public class FlowSetMatrixRuleBehavior : DefaultMatrixRuleBehavior, IContextProviderMatrixRuleBehavior,
        ISaveAwareMatrixRuleBehavior, IUnitTestsProvider
    {
        public override string GetUnitTestFolderId(MatrixRule matrix)
        {
            return RuleSetUtility.GetUnitTestFolderForRule(matrix);
        }

        public UnitTest[] GetUnitTests(ElementRegistration reg)
        {
            var result = RuleSetUtility.GetUnitTests(reg);
            // Keeps only tests whose extension type is MatrixRuleUnitTestData, dropping rule and
            // flow tests stored in the same folder.
            return result.Where(s => s.GetExtensionType() == typeof(MatrixRuleUnitTestData)).ToArray();
        }

        public override void OnBehaviorAssigned(MatrixRule matrix)
        {
            base.OnBehaviorAssigned(matrix);
            // Set after the base call, so the matrix type is Matrix whatever the base assigned.
            matrix.MatrixRuleType = MatrixRuleType.Matrix;
            FlowSetTemplateLogicalRuleBehavior.SyncRuleOutputs(matrix);
        }

        public override string Name => "Rule Set Matrix Rule";

        public override bool AllowUserToEditRuleInputs(MatrixRule matrix)
        {
            return false;
        }

        public override bool IsUserSettable => false;

        /// <summary>
        /// Inputs are merged by name into a dictionary, and later sources overwrite earlier ones:
        /// declared inputs, then template flow inputs, then the parent folder's added data. For
        /// example, a declared input 'Amount' and a folder item 'Amount' leave only the folder's
        /// description. Only the immediate parent folder is read; there is no walk up the tree.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(MatrixRule matrix, DataDescription[] inputData)
        {
            var dictionary = new Dictionary<string, DataDescription>();
            if (inputData != null)
            {
                Array.ForEach(inputData, id => { dictionary[id.Name] = id; });
            }

            var data = RuleSetUtility.GetDataForRule(matrix);
            // The null-conditional check skips this step when the rule has no template data or no
            // flow inputs.
            if (ArrayUtilities.IsNotEmpty(data?.FlowInputs))
            {
                Array.ForEach(data.FlowInputs, fi => { dictionary[fi.Name] = fi.ToDataDescription(); });
            }

            string parentFolderId = matrix.FolderId;
            ORM<Folder> orm = new ORM<Folder>();
            Folder tempFolder = orm.Fetch(parentFolderId);
            if (tempFolder != null)
            {
                foreach (DataDescription dd in FlowSetFolderData.GetAddedDataForFolder(tempFolder))
                {
                    dictionary[dd.Name] = dd;
                }
            }

            return dictionary.Values.ToArray();
        }

        public override bool AllowUserToChangeOutputType(MatrixRule matrix)
        {
            return false;
        }

        public override bool AllowUserToChangeMatrixRuleType(MatrixRule matrix)
        {
            return true;
        }

        /// <summary>
        /// Every value of MatrixRuleDesignerFeature is made visible.
        /// </summary>
        public override MatrixRuleDesignerFeature[] VisibleDesignerFeatures => Enum
            .GetValues(typeof(MatrixRuleDesignerFeature)).Cast<MatrixRuleDesignerFeature>().ToArray();

        public override bool ShowOrder => true;

        public IContextProvider GetContextProvider(MatrixRule rule)
        {
            var blender = new BlenderContextProvider();
            blender.AddProvider(new ReflectionContextProvider(rule));
            // OutcomePathDataForMatrix adds true/false outcome-path pickers beside the rule's own
            // properties.
            blender.AddProvider(new ReflectionContextProvider(new OutcomePathDataForMatrix(rule)));
            return blender;
        }

        public override ValidationIssue[] RunValidation(MatrixRule rule)
        {
            // Reruns the assignment steps (matrix type and output sync), so the base checks see
            // the settings this behavior enforces.
            this.OnBehaviorAssigned(rule);
            FlowSetTemplateLogicalRuleBehavior.SyncRuleOutputs(rule);
            return base.RunValidation(rule);
        }

        public void OnSave(ElementRegistration elementRegistration, MatrixRule rule)
        {
        }


        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, MatrixRule rule)
        {
            return new BaseActionType[] { };
        }

        public void ProcessAfterImport(ElementRegistration reg)
        {
            // Fills in the element registration id on unit tests of the imported component.
            PopulateForElementRegistrationIdForUnitTests.FillForElementRegistrationId(reg.ComponentRegistrationId);
        }
    }
}
