/*
 * Integration tests that change designer settings obtained through
 * ModuleSettingsAccessor<DesignerSettings> and check how the platform reacts. The first group
 * points a default-template setting at an existing element, creates a new rule, truth table, form
 * or text merge in FOLDER_ID through ConfigurationStorageService, and then inspects the new
 * element's inputs, outputs, steps, controls or text; two of these tests also run it. The second
 * group reloads an existing rule and compares its step's display text before and after a display
 * setting is changed. Every test saves the setting's original value first, then restores and
 * stores it again in a finally block, so later tests see the settings as they were. The template
 * tests also delete the element they created in that finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design;
using TorveNor;
using TorveNor.Data.Utilities;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;

namespace Decisions.UnitTests.Tests.Portal
{
    [FrameworkUnitTestCategory("Settings")]
    public class DesignerStudioSettingsTest : AuthenticatedTest
    {
        #region RuleEngineSettings

        /// <summary>
        /// Folder that receives the elements the template tests create; each test deletes its
        /// element again in its finally block.
        /// </summary>
        const string FOLDER_ID = "acccdcba-d30f-11ea-8565-0c9d9266b5e4";

        public DesignerStudioSettingsTest() : base(true)
        {
        }

        /// <summary>
        /// Sets the default rule template and creates a rule, then expects the new rule to carry
        /// the template's inputs and StringEqualsRuleStep. When run, it must also behave like the
        /// template: "John" yields true and "Dwayne" yields false.
        /// </summary>
        public void DefaultRuleTemplateTest()
        {
            // Id of the existing rule used as the template; ShowCaseSensitiveIndicatorInRuleText
            // reads the same rule by the same id.
            string referenceRuleId = "8ee91d7e-ed19-11ea-aa59-408d5c973c5c";
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            // Kept so the finally block can put the setting back even when an assertion throws.
            string originalRuleTemplate = settings.DefaultRuleTemplate;
            string createdRuleId = null;

            try
            {
                settings.DefaultRuleTemplate = referenceRuleId;
                // Store runs before CreateRule because the test expects the new rule to be built
                // from the stored template.
                settings.Store();

                createdRuleId = ConfigurationStorageService.Instance.CreateRule(userContext, FOLDER_ID, "ruleTemplateTestRule");
                // Reads the created element back from storage as a Rule so its inputs and steps
                // can be checked against the template.
                Rule rule = ConfigurationStorageService.Instance.GetByID(userContext, createdRuleId).GetObject<Rule>(true);

                // Check if new rule have same input/output as this reference rule
                // Reference rule inputs: Name - > string  and Age - > int
                FrameworkUnitTestAssertion.AssertNotNull(rule.Input.FirstOrDefault(s => s.Name == "Name"), "Rule with id: " + createdRuleId + " should have a input: Name");
                FrameworkUnitTestAssertion.AssertNotNull(rule.Input.FirstOrDefault(s => s.Name == "Age"), "Rule with id: " + createdRuleId + " should have a input: Age");

                // Check if has same steps as the reference rule
                // StringEqualsRuleStep
                FrameworkUnitTestAssertion.Assert(rule.HasStepsOfType(typeof(StringEqualsRuleStep)), "Rule with id: " + createdRuleId + " should have a StringEqualsRuleStep");

                // Test Rule Logic
                // If input Name == John then return true else false
                object returnValue = RuleEngine.RunRule(createdRuleId, new DataPair("Name", "John"));
                // The cast expects RunRule to return a boxed bool; any other type would throw
                // InvalidCastException before the assertion is reached.
                FrameworkUnitTestAssertion.Assert((bool)returnValue, string.Format("Execution returned wrong value. Expected: True and Getting: {0}", (bool)returnValue ));

                // A second name that the template's comparison should reject, so the same rule
                // must now return false.
                returnValue = RuleEngine.RunRule(createdRuleId, new DataPair("Name", "Dwayne"));
                FrameworkUnitTestAssertion.Assert(!(bool)returnValue, string.Format("Execution returned wrong value. Expected: false and Getting: {0}", (bool)returnValue));
                
            }
            finally
            {
                // Restores and persists the original template before the delete, so a failed
                // assertion still leaves the shared settings as they were.
                settings.DefaultRuleTemplate = originalRuleTemplate;
                settings.Store();
                ConfigurationStorageService.Instance.Delete(userContext, createdRuleId);
            }
        }

        /// <summary>
        /// Follows the same pattern as DefaultRuleTemplateTest for truth tables. Besides inputs and
        /// steps it checks the outputs in MultipleOutputData, and it runs the table through
        /// TruthTableService instead of RuleEngine.
        /// </summary>
        public void DefaultTruthTableTemplateTest()
        {
            string referenceTruthTableId = "79ae88da-ed21-11ea-aa59-408d5c973c5c";
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            string originalTruthTableTemplate = settings.DefaultTruthTableTemplate;
            string createdTruthTableId = null;

            try
            {
                // Set the current reference truthTable
                settings.DefaultTruthTableTemplate = referenceTruthTableId;
                settings.Store();

                // The returned id is loaded back as a Rule, because the truth table is checked
                // through Rule's Input, steps and MultipleOutputData.
                createdTruthTableId = ConfigurationStorageService.Instance.CreateTruthTable(userContext, FOLDER_ID, "thuthTableTemplateTestRule");
                Rule truthTableRule = ConfigurationStorageService.Instance.GetByID(userContext, createdTruthTableId).GetObject<Rule>(true);

                // Check if new TruthTable have same input/output as this reference TruthTable
                // Reference TruthTable inputs: Name - > string  and Age - > int
                FrameworkUnitTestAssertion.AssertNotNull(truthTableRule.Input.FirstOrDefault(s => s.Name == "Name"), "TruthTable with id: " + createdTruthTableId + " should have a input: Name");
                FrameworkUnitTestAssertion.AssertNotNull(truthTableRule.Input.FirstOrDefault(s => s.Name == "Age"), "TruthTable with id: " + createdTruthTableId + " should have a input: Age");

                // Check if has same steps as the reference TruthTable
                // StringEqualsRuleStep
                FrameworkUnitTestAssertion.Assert(truthTableRule.HasStepsOfType(typeof(StringEqualsRuleStep)), "TruthTable with id: " + createdTruthTableId + " should have a StringEqualsRuleStep");
                // InvokeMethodRuleStep
                FrameworkUnitTestAssertion.Assert(truthTableRule.HasStepsOfType(typeof(InvokeMethodRuleStep)), "TruthTable with id: " + createdTruthTableId + " should have a InvokeMethodRuleStep");

                // Check if new TruthTable have same output as this reference TruthTable
                // Reference TruthTable output: Address - > string and IsMarried - > string

                FrameworkUnitTestAssertion.AssertNotNull(truthTableRule.MultipleOutputData.FirstOrDefault(s => s.Name == "Address"), "TruthTable with id: " + createdTruthTableId + " should have a output: Address");
                FrameworkUnitTestAssertion.AssertNotNull(truthTableRule.MultipleOutputData.FirstOrDefault(s => s.Name == "IsMarried"), "TruthTable with id: " + createdTruthTableId + " should have a output: IsMarried");

               
                // Test TruthTable Logic
                // If input Name == John and Age == 34 then return Address = Miami, IsMarried = true

                RuleReturnStructure[] result = TruthTableService.Instance.RunRule(userContext, createdTruthTableId, new DataPair[] { new DataPair("Name", "John"), new DataPair("Age", 34) }, DataRuleExecutionType.SearchAll);
                // Only the first returned structure is inspected. For Name "John" and Age 34, its
                // RuleData must hold an Address entry whose OutputValue is the string "Miami".
                string valueAddress = (string)result.FirstOrDefault().RuleData.FirstOrDefault(s => s.Name == "Address").OutputValue;
                // IsMarried is cast to bool, so its OutputValue must be a boxed bool for the check
                // to reach the assertion.
                bool valueIsMarried = (bool)result.FirstOrDefault().RuleData.FirstOrDefault(s => s.Name == "IsMarried").OutputValue;
                FrameworkUnitTestAssertion.AssertEqual(valueAddress, "Miami", "Execution returned wrong value.Expected: Miami and Getting: " + valueAddress + " ");
                FrameworkUnitTestAssertion.AssertEqual(valueIsMarried, true, string.Format("Execution returned wrong value.Expected: true and Getting: {0} ", valueIsMarried));

            }
            finally
            {
                settings.DefaultTruthTableTemplate = originalTruthTableTemplate;
                settings.Store();
                ConfigurationStorageService.Instance.Delete(userContext, createdTruthTableId);
            }
        }

        /// <summary>
        /// Points DefaultDataRepeaterTemplate at a reference form and creates a data repeater form.
        /// It then checks the first input's data type and that the form surface holds the FirstName
        /// text box.
        /// </summary>
        public void DefaultDataRepeaterTemplateTest()
        {
            string referenceDataRepeaterFormId = "69ada57e-edaa-11ea-aa59-408d5c973c5c";
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            string originalDataRepeaterFormTemplate = settings.DefaultDataRepeaterTemplate;
            string createdDataRepeaterFormId = null;

            try
            {
                // Set the current reference data repeater
                settings.DefaultDataRepeaterTemplate = referenceDataRepeaterFormId;
                settings.Store();

                // The behavior's full type name tells CreateFormFromBehavior what kind of form to
                // build; the test expects the data repeater template to be applied to it.
                createdDataRepeaterFormId = ConfigurationStorageService.Instance.CreateFormFromBehavior(userContext, FOLDER_ID, "dataRepeaterTemplateTestRule", null, typeof(DataRepeaterFormBehavior).FullName);
                // Only the registration metadata is loaded here, since the input check needs
                // nothing beyond Inputs.
                ElementRegistration createdDataRepeater = ConfigurationStorageService.Instance.GetByID(userContext, createdDataRepeaterFormId);

                // Check if new Data Repeater have same input as this reference data repeater form
                string dataTypeName = "UnitTests.UITesting.PageControls.ReportViewer.PersonInfo";
                // Only the first input is compared, so extra inputs on the template would not fail
                // this check.
                FrameworkUnitTestAssertion.AssertEqual(createdDataRepeater.Inputs.FirstOrDefault().DataType, dataTypeName, "Data Repeater Form with id: " + createdDataRepeaterFormId + " should have input of type: " + dataTypeName);

                // Check if data repeater have same items as this reference data repeater form
                byte[] formBinaryData = ConfigurationStorageService.Instance.GetConfigurationData(userContext, createdDataRepeaterFormId);
                // Rebuilds the form surface from the stored configuration bytes so that its
                // controls can be listed.
                FormSurface surface = FormSurfaceHelpers.ReadSurface(formBinaryData, createdDataRepeaterFormId, false, false);
                string[] allControlsInSurface = FormSurfaceHelpers.GetAllControls(surface, false, true);
                // The entry must match exactly, including the binding path under Form Data and the
                // bracketed control type.
                bool surfaceHaveTextBox = allControlsInSurface.Contains("Form Data.FirstName [TextBox]");
                FrameworkUnitTestAssertion.Assert(surfaceHaveTextBox, "Data Repeater Form with id: " + createdDataRepeaterFormId + " should have textbox on it");
                
            }
            finally
            {
                settings.DefaultDataRepeaterTemplate = originalDataRepeaterFormTemplate;
                settings.Store();
                ConfigurationStorageService.Instance.Delete(userContext, createdDataRepeaterFormId);
            }
        }

        /// <summary>
        /// Takes the same steps as DefaultDataRepeaterTemplateTest for a UserDefinedFormBehavior
        /// form and also requires the first input to be named Person. The text box is then expected
        /// under the Person path instead of Form Data.
        /// </summary>
        public void DefaultUserControlTemplateTest()
        {
            string referenceUserControlId = "dde8a7ce-edac-11ea-aa59-408d5c973c5c";
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            string originalUserControlTemplate = settings.DefaultUserControlTemplate;
            string createdUserControlId = null;

            try
            {
                // Set the current reference user control
                settings.DefaultUserControlTemplate = referenceUserControlId;
                settings.Store();

                createdUserControlId = ConfigurationStorageService.Instance.CreateFormFromBehavior(userContext, FOLDER_ID, "userControlTemplateTestRule", null, typeof(UserDefinedFormBehavior).FullName);
                ElementRegistration createdDataRepeater = ConfigurationStorageService.Instance.GetByID(userContext, createdUserControlId);

                // Check if new User Control have same input as this reference user control
                string dataTypeName = "UnitTests.UITesting.PageControls.ReportViewer.PersonInfo";
                // Both name and data type of the first input are compared, because the control
                // path checked below is built from the input name Person.
                FrameworkUnitTestAssertion.AssertEqual(createdDataRepeater.Inputs.FirstOrDefault().Name, "Person", "Data Repeater Form with id: " + createdUserControlId + " should have input with Name: Person");
                FrameworkUnitTestAssertion.AssertEqual(createdDataRepeater.Inputs.FirstOrDefault().DataType, dataTypeName, "Data Repeater Form with id: " + createdUserControlId + " should have input of type: " + dataTypeName);

                // Check if new user control have same items as this reference user control
                byte[] formBinaryData = ConfigurationStorageService.Instance.GetConfigurationData(userContext, createdUserControlId);
                FormSurface surface = FormSurfaceHelpers.ReadSurface(formBinaryData, createdUserControlId, false, false);
                string[] allControlsInSurface = FormSurfaceHelpers.GetAllControls(surface, false, true);
                bool surfaceHaveTextBox = allControlsInSurface.Contains("Person.FirstName [TextBox]");
                FrameworkUnitTestAssertion.Assert(surfaceHaveTextBox, "Data Repeater Form with id: " + createdUserControlId + " should have textbox on it");

            }
            finally
            {
                settings.DefaultUserControlTemplate = originalUserControlTemplate;
                settings.Store();
                ConfigurationStorageService.Instance.Delete(userContext, createdUserControlId);
            }
        }

        /// <summary>
        /// Checks that a new text merge copies the template's first input, named Name, and a text
        /// that contains "Original Text".
        /// </summary>
        public void DefaultTextMergeTemplateTest()
        {
            string referenceTextMergeId = "24c6a4c4-edad-11ea-aa59-408d5c973c5c";
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            string originalTextMergeFormTemplate = settings.DefaultTextMergeTemplate;
            string createdTextMergeId = null;

            try
            {
                // Set the current reference data text merge
                settings.DefaultTextMergeTemplate = referenceTextMergeId;
                settings.Store();

                createdTextMergeId = ConfigurationStorageService.Instance.CreateTextMerge(userContext, FOLDER_ID, "textMergeTemplateTestRule");
                // Deserialized as a TextMerge so that its Input list and Text can be read
                // directly.
                TextMerge createdTextMerge = ConfigurationStorageService.Instance.GetByID(userContext, createdTextMergeId).GetObject<TextMerge>(true);

                // Check if new Text Merge have same input as this reference text merge form
                FrameworkUnitTestAssertion.AssertEqual(createdTextMerge.Input.FirstOrDefault().Name, "Name", "Text Merge with id: " + createdTextMergeId + " should have input with Name: Name");

                // Check if text merge have same items as this reference text merge form
                string textMergeText = createdTextMerge.Text;
                // Uses Contains instead of equality, so the template text may hold more than this
                // phrase.
                FrameworkUnitTestAssertion.Assert(textMergeText.Contains("Original Text"), "Text Merge with id: " + createdTextMergeId + " should contains 'Original Text' ");

            }
            finally
            {
                settings.DefaultTextMergeTemplate = originalTextMergeFormTemplate;
                settings.Store();
                ConfigurationStorageService.Instance.Delete(userContext, createdTextMergeId);
            }
        }
        #endregion

        #region StudioSettings

        /// <summary>
        /// Reads the EqualsRuleStep display text of an existing rule under the current
        /// ListRuleConstantValuesOver, raises the limit to 15, and reads it again expecting the
        /// constant values themselves.
        /// </summary>
        public void ListRuleConstantValuesOverTest()
        {
            string ruleId = "7b45159d-eddf-11ea-aa59-408d5c973c5c";
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            // Saved so the limit can be restored in the finally block; this test creates nothing,
            // so there is nothing to delete.
            int originalListRuleConstantValuesOver = settings.ListRuleConstantValuesOver;

            try
            {
                Rule rule = ConfigurationStorageService.Instance.GetByID(userContext, ruleId).GetObject<Rule>(true);
                RuleStep step = rule.GetStepsOfType(typeof(EqualsRuleStep)).FirstOrDefault();
                // DisplayData is read by name through DataUtilities.GetValue; the "as" cast gives
                // null if the value has some other type.
                RuleStepDisplayData ruleStepDisplayData = DataUtilities.GetValue(step, "DisplayData", false, true) as RuleStepDisplayData;
                // With 11 constant values and a stored limit below 11, the step shows a count
                // summary instead of the values. The test therefore expects the limit not to be
                // raised already when it starts.
                FrameworkUnitTestAssertion.AssertEqual(ruleStepDisplayData.ValueInfo, "[11 items.  View mapping for values]", "[11 items.  View mapping for values] message should be displayed as list items are more than 10");

                // set list rule constant value limit to 15 from current default 10, so constant value will appear
                settings.ListRuleConstantValuesOver = 15;
                // Persisted before the rule is reloaded; the test expects the reloaded step's
                // display text to follow the saved limit.
                settings.Store();

                // The rule is fetched again instead of reusing rule, so its display data reflects
                // the new setting.
                Rule ruleAfterSettingUpdate = ConfigurationStorageService.Instance.GetByID(userContext, ruleId).GetObject<Rule>(true);

                RuleStep step2 = ruleAfterSettingUpdate.GetStepsOfType(typeof(EqualsRuleStep)).FirstOrDefault();
                RuleStepDisplayData ruleStepDisplayDataAfterSetting = DataUtilities.GetValue(step2, "DisplayData", false, true) as RuleStepDisplayData;
                // 11 values no longer exceed a limit of 15, so the values themselves are listed;
                // only the leading "a, b, c, d" is checked.
                FrameworkUnitTestAssertion.Assert(ruleStepDisplayDataAfterSetting.ValueInfo.Contains("a, b, c, d"), "Fail: List rule constant value should be displayed");
            }
            finally
            {
                // Puts back the limit read at the start so that later tests see the original
                // summary behaviour.
                settings.ListRuleConstantValuesOver = originalListRuleConstantValuesOver;
                settings.Store();
            }
        }

        /// <summary>
        /// Reads the StringEqualsRuleStep of the same rule that DefaultRuleTemplateTest uses as its
        /// template. It checks that enabling ShowCaseIndicatorsInRuleText prefixes the step's value
        /// with "[Ignore Case]".
        /// </summary>
        public void ShowCaseSensitiveIndicatorInRuleText()
        {
            string ruleId = "8ee91d7e-ed19-11ea-aa59-408d5c973c5c";
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            bool originalValue = settings.ShowCaseIndicatorsInRuleText;

            try
            {
                Rule rule = ConfigurationStorageService.Instance.GetByID(userContext, ruleId).GetObject<Rule>(true);
                RuleStep step1 = rule.GetStepsOfType(typeof(StringEqualsRuleStep)).FirstOrDefault();
                RuleStepDisplayData ruleStepDisplayData = DataUtilities.GetValue(step1, "DisplayData", false, true) as RuleStepDisplayData;
                // Expects plain "John", so the test requires the indicator setting to be off when
                // it starts.
                FrameworkUnitTestAssertion.AssertEqual(ruleStepDisplayData.ValueInfo, "John", "Rule Text does not matched Expected: John and getting: " + ruleStepDisplayData.ValueInfo);

                // turn on case indicators so the rule text shows the case option
                settings.ShowCaseIndicatorsInRuleText = true;
                settings.Store();

                // Reloaded after Store so that the display text is read under the changed setting.
                Rule ruleAfterSettingUpdate = ConfigurationStorageService.Instance.GetByID(userContext, ruleId).GetObject<Rule>(true);

                RuleStep step2 = ruleAfterSettingUpdate.GetStepsOfType(typeof(StringEqualsRuleStep)).FirstOrDefault();
                RuleStepDisplayData ruleStepDisplayDataAfterSetting = DataUtilities.GetValue(step2, "DisplayData", false, true) as RuleStepDisplayData;
                // With indicators on, the same step must render as "[Ignore Case] John", exactly
                // as compared here.
                FrameworkUnitTestAssertion.AssertEqual(ruleStepDisplayDataAfterSetting.ValueInfo, "[Ignore Case] John", "Rule Text does not matched Expected: [Ignore Case] John and getting: " + ruleStepDisplayDataAfterSetting.ValueInfo);

            }
            finally
            {
                // Restores the starting value so the plain "John" expectation holds for the next
                // run.
                settings.ShowCaseIndicatorsInRuleText = originalValue;
                settings.Store();
            }
        }
        #endregion
    }
}
