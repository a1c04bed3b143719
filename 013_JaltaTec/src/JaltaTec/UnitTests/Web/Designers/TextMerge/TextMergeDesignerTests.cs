/*
 * Drives a browser through Selenium WebDriver against the portal's text merge designer. It checks
 * the merge field tree, inserting fields into the CKEditor rich-text area, editing field
 * extensions, saving and reopening merges, and the preview and input-gathering dialogs. Most tests
 * go through OpenTextMergeAndTest or NavigateToTextMergeFolder: open the folder by id, run a grid
 * row action on a named merge, then work the designer through the private helpers. Editor content
 * lives inside an iframe, so any lookup of inserted fields or typed text must happen inside a
 * using block from SwitchToEditorFrame; disposing it returns the driver to the top document.
 * Several steps shorten a WebDriverWait timeout for a quick check and then put the previous
 * timeout back.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;

using NUnit.Framework;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Data.SqlClient;
using System.ServiceModel;
using System.Threading;
using TorveNor.ServiceLayer.Services.Folder;
using System.Globalization;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Web.Designers.TextMerge
{
    /// <summary>
    /// NUnit fixture in the "Designer / Text Merge Designer" category; each test hands its steps to
    /// WebTestRunner.RunTest, which supplies the RemoteWebDriver they act on.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Text Merge Designer")]
    [TestFixture]
    public class TextMergeDesignerTests : BaseUnitTest
    {
        // SubSystem\Test Cases\TextMerge Designer
        public const string TEXT_MERGE_FOLDER_ID = "89429ad1-3067-11e5-aad2-902b34b3ba26";
        public const string TEXT_MERGE_FOLDER_NAME = "TextMerge Designer";

        /// <summary>
        /// The *_NAME values are the row texts the folder grid is searched by in
        /// ExecuteActionOnDesignerEntity; Empty Merge is opened by TestTree, DataSave and
        /// DataSaveWithFormatting, and DataSave clears it again afterwards.
        /// </summary>
        public const string EMPTY_TEXT_MERGE_ID = "5e3459ca-a3b9-45a1-ae37-c86ce201a087";
        public const string EMPTY_TEXT_MERGE_NAME = "Empty Merge";

        public const string DATA_FIELD_MERGE_ID = "6a9c079c-0da7-463e-9c3a-8b689a773ef5";
        public const string DATA_FIELD_MERGE_NAME = "Data Field Merge";

        /// <summary>
        /// Used both as grid row name and, through the id below, to reload and resave the same
        /// merge through TextMergeEditService once AddFieldsAndPreviewIt ends.
        /// </summary>
        public const string TEXT_MERGE_WITH_INPUT_DATA = "TextMergeWithInputData";
        public const string TEXT_MERGE_WITH_INPUT_DATA_ID = "a6f2330a-23d6-11e9-9e9a-902b34b80ee3";

        /// <summary>
        /// Opened by TestFieldExtention; the merge named by MERGE_INPUT_DATA_NAME is previewed by
        /// the gather-input and formatting preview tests.
        /// </summary>
        public const string FIELD_EXTENTION_MERGE_ID = "f3c230c2-e4cb-4f7b-9eb3-425e16fd7326";
        public const string FIELD_EXTENTION_MERGE_NAME = "Field Extention Merge";
        public const string MERGE_INPUT_DATA_ID = "fe12fc82-4854-437e-bfea-5f757f275e72";
        public const string MERGE_INPUT_DATA_NAME = "Merge With InputData";
        //---------------------------------------------------

        public const string CALCULATED_FIELD_NODE_NAME = "Calculated Fields";
        /// <summary>
        /// Carries a leading '#' because TestTreeBasic concatenates it into jQuery selectors,
        /// whereas ExpandNode takes the bare "CalculatedFields" and passes it to By.Id.
        /// </summary>
        public const string CALCULATED_FIELD_ID = "#CalculatedFields";
        public const string DATA_NODE_NAME = "Data";
        /// <summary>
        /// Serves both as the tree li id that MoveToNode builds "[id='Today'] a" from, and as the
        /// trimmed text expected on the field it inserts.
        /// </summary>
        public const string TODAY_NODE_NAME = "Today";
        /// <summary>
        /// Raw element ids for GetElementById; ID_LAYERED_MERGE_TREE is the same tree in selector
        /// form.
        /// </summary>
        public const string MERGE_TREE_ID = "MergeTree";
        public const string LAYERED_MERGE_TREE_ID = "LayeredMergeTree";
        public const string ID_LAYERED_MERGE_TREE = "#LayeredMergeTree";
        /// <summary>
        /// The field extension editor layer and its OK button, opened by the "Edit" action on a
        /// selected field-extension node.
        /// </summary>
        public const string FIELD_EXTENSION_EDITOR_SELECTOR = ".fieldExtensionEditor";
        public const string FIELD_EXTENSION_EDITOR_OK_BUTTON_ID = "merge-okcancel-layer-ok-btn";
        /// <summary>
        /// jstree toggles these classes on a node's li; ExpandNode, CollapseNode and
        /// CheckBoolCondition poll for them to know a click took effect.
        /// </summary>
        public const string TREE_EXPANDED_CLASS = "jstree-open";
        public const string TREE_COLLAPSED_CLASS = "jstree-closed";
        /// <summary>
        /// Inserted fields inside the editor iframe: plain data fields carry the first class,
        /// field-extension fields the second, so lookups must run inside SwitchToEditorFrame.
        /// </summary>
        public const string DATA_FIELD_SELECTOR = ".data-field-node";
        public const string FIELD_EXTENTION_SELECTOR = ".field-extention-node";
        /// <summary>
        /// Matches a property-grid row by its data-path attribute; the bracketed path names the
        /// Settings.PickTitleFromData property.
        /// </summary>
        public const string PICK_TITLE_SELECTOR = "[data-path='[Settings,PickTitleFromData]']";
        public const string PICK_FIELD_SELECTOR = "[data-path='[Settings]']";
        /// <summary>
        /// Both the li id of the nested variable in the layered tree and the exact text the data
        /// field must show once that variable is picked.
        /// </summary>
        public const string VAR_OF_MDT2_NODE_NAME = "MDT2.VAR_OF_MDT2";
		
		/// <summary>
		/// The CKEditor container in the top document; GetRichTextEditor looks it up with a long
		/// wait as a sign that the designer has loaded.
		/// </summary>
		public const string MERGE_RICH_TEXT_ID = "cke_merge_editor";

        /// <summary>
        /// Checks tree expand and collapse, then the add-field hover behaviour: hovering the add
        /// icon puts a temporary field into the editor, leaving removes it, and clicking inserts a
        /// real "Today" data field.
        /// </summary>
        [Test]
        public void TestTree()
        {
            OpenTextMergeAndTest(EMPTY_TEXT_MERGE_NAME, (homePage) =>
            {
                // Expands and collapses Calculated Fields and asserts both states before the hover
                // checks start.
                TestTreeBasic(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), MERGE_TREE_ID, CALCULATED_FIELD_ID);
                // Hovering the Today node is what makes its add icon available for the following
                // lookup.
                MoveToNode(homePage.GetDriver(), TODAY_NODE_NAME);

                // With the default assert flag this fails the test if no add icon exists while the
                // pointer is on the node.
                var addFieldButton = GetAddFieldButton(homePage.GetDriver());

                MoveAwayFromTree(homePage.GetDriver());
                // Passing false keeps the helper from asserting, so the element or null is handed
                // to the following assertion instead.
                var addFieldBtn = GetAddFieldButton(homePage.GetDriver(), false);

                FrameworkUnitTestAssertion.AssertNotNull(addFieldBtn, "Add button still present on merge tree after hovering out");

                // Hovering the add icon itself should render a temporary ".me_field_cnt" element
                // in the editor document.
                MoveToNodeAndHoverOnAddButton(homePage.GetDriver(), TODAY_NODE_NAME);
                // The element lives in the CKEditor iframe; disposing the switcher at the end of
                // the block switches back to the top document for the next tree action.
                using (var merge = SwitchToEditorFrame(homePage.GetDriver()))
                {
                    var todayField = homePage.GetDriver().FindElementSafe(By.CssSelector(".me_field_cnt"));
                    FrameworkUnitTestAssertion.AssertNotNull(todayField, "Temp field not found after hovering on add button");
                }

                // Leaving the add icon should take the temporary field away again, which the next
                // frame block checks.
                MoveAwayFromTree(homePage.GetDriver());

                using (var merge = SwitchToEditorFrame(homePage.GetDriver()))
                {
                    var todayField = homePage.GetDriver().FindElementSafe(By.CssSelector(".me_field_cnt"));
                    FrameworkUnitTestAssertion.AssertIsNull(todayField, "Temp field not removed after hovering out from add button");
                }

                // A real click inserts a permanent data field whose trimmed text must equal
                // "Today".
                MoveToNodeAndClickOnAddButton(homePage.GetDriver(), TODAY_NODE_NAME);
                using (var merge = SwitchToEditorFrame(homePage.GetDriver()))
                {
                    var todayField = homePage.GetDriver().FindElementSafe(By.CssSelector(DATA_FIELD_SELECTOR));
                    FrameworkUnitTestAssertion.AssertNotNull(todayField, "Today field not found after clicking on add button");
                    FrameworkUnitTestAssertion.Assert(todayField.Text.Trim() == TODAY_NODE_NAME, "Today field not found after clicking on add button");
                }
            });
        }

        /// <summary>
        /// Waits for the editor, then runs the full TestFieldNode sequence on the merge's existing
        /// plain data field.
        /// </summary>
        [Test]
        public void TestDataField()
        {
            OpenTextMergeAndTest(DATA_FIELD_MERGE_NAME, (homePage) =>
            {
                // The lookup goes through a 60-second wait driver, holding the test until the
                // editor container is present before fields are clicked.
                var richEditor = GetRichTextEditor(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                TestFieldNode(homePage.GetDriver(), WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), DATA_FIELD_SELECTOR);
            });
        }

        [Test]
        public void AddFieldsAndPreviewIt()
        {
            // The finally block runs whether or not the browser steps pass: it loads the merge
            // through the service under the current user context and saves that loaded object
            // straight back.
            try
            {
                OpenTextMergeAndTest(TEXT_MERGE_WITH_INPUT_DATA, (homePage) =>
                {
                    TestTreeBasic(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), MERGE_TREE_ID, CALCULATED_FIELD_ID);
                    // Inserts the "Name" field from the merge's input data at the caret.
                    MoveToNodeAndClickOnAddButton(homePage.GetDriver(), "Name");
                    using (var merge = SwitchToEditorFrame(homePage.GetDriver()))
                    {
                        var field = (IWebElement)null;
                        // UntilWithoutTimeout hands back the predicate's result; the field is
                        // captured in the closure so the failure message can show the text that
                        // was last found.
                        var isFieldTextMatched = WebDriverExtender.UntilWithoutTimeout(
                            WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60),
                            d =>
                            {
                                field = homePage.GetDriver().FindElementSafe(By.CssSelector(FIELD_EXTENTION_SELECTOR));
                                return field != null && field.Text.Trim() == "Name";
                            });
						FrameworkUnitTestAssertion.Assert(isFieldTextMatched, "Fail: Field text not matched. Expected is 'Name' and actual is '" + field.Text.Trim() + "'");
                    }
                    // Clears the inserted Name field before the calculated-field part so the
                    // preview only holds the Capitalize output.
                    ClearText(homePage.GetDriver());
                    WebTestsHelper.WaitForSpinner(homePage.GetDriver());
                    AddCalculatedFieldAndDoPreview(homePage.GetDriver());
                });
            }
            finally
            {
                var textMergeData = TorveNor.Design.Text.TextMergeEditService.Instance.OpenTextMergeForEditing(UserContextHolder.GetCurrent(), TEXT_MERGE_WITH_INPUT_DATA_ID);
                TorveNor.Design.Text.TextMergeEditService.Instance.SaveTextMerge(UserContextHolder.GetCurrent(),
                                                                      textMergeData);
            }
        }

        /// <summary>
        /// Expands Calculated Fields, inserts a Capitalize field and points its input at the Name
        /// field, then previews with the input "decisions" and expects "DECISIONS" in the rich
        /// preview.
        /// </summary>
        private void AddCalculatedFieldAndDoPreview(RemoteWebDriver driver)
        {
            var waitable = WebTestsHelper.GetWaitableDriver(driver, 60);
            // ExpandNode waits for the expanded class itself; after the spinner clears the same
            // state is polled again with a 10-second wait.
            ExpandNode(driver, "CalculatedFields");
            WebTestsHelper.WaitForSpinner(driver);
            WebDriverExtender.UntilWithoutTimeout(WebTestsHelper.GetWaitableDriver(driver, 10),
                                                  d =>
                                                  {
                                                      var calcNode = driver.FindElementSafe(By.Id("CalculatedFields"));
                                                      return calcNode.HasClass(TREE_EXPANDED_CLASS);
                                                  });
            MoveToNodeAndClickOnAddButton(driver, "Capitalize");
            using (var merge = SwitchToEditorFrame(driver))
            {
                // A fresh 60-second wait driver is made inside the editor frame and is reused for
                // the layer and dialog lookups after the frame block closes.
                waitable = WebTestsHelper.GetWaitableDriver(driver, 60);
                var capitalizeField = (IWebElement)null;
                WebDriverExtender.UntilWithoutTimeout(waitable,
                                                      d =>
                                                      {
                                                          // Any field-extension node satisfies this; the text
                                                          // check below is what ties it to Capitalize.
                                                          capitalizeField = driver.FindElementSafe(By.CssSelector(FIELD_EXTENTION_SELECTOR));
                                                          return capitalizeField != null;
                                                      });

                FrameworkUnitTestAssertion.AssertNotNull(capitalizeField, "Fail: 'Capitalize' field not found after clicking on add button");
				FrameworkUnitTestAssertion.Assert(capitalizeField.Text.Trim() == "Capitalize", "Fail: Field text not matched. Expected is 'Capitalize' and actual is '" + capitalizeField.Text.Trim() + "'");
            }

            // Selecting the field in the editor is what makes the "Edit" flow action refer to it;
            // the extension layer it opens is in the top document.
            ClickFieldNode(waitable, driver, FIELD_EXTENTION_SELECTOR);
            ExecuteAction(waitable, "Edit");
            var extentionLayer = WebDriverExtender.GetElementByCssSelector(waitable, FIELD_EXTENSION_EDITOR_SELECTOR, isUseDefaultFrame: false);
            FrameworkUnitTestAssertion.AssertNotNull(extentionLayer, "Field extension layer not found after clicking 'Edit' action");
            // The dropdown arrow is searched for only inside the extension layer element, not the
            // whole page.
            var arrowBtn = WebDriverExtender.GetElementByCssSelector(waitable, extentionLayer, ".dp-combobox .arrow-down", isUseDefaultFrame: false);
            FrameworkUnitTestAssertion.AssertNotNull(arrowBtn, "Fail: Dropdown arrow button does not found on the dropdown list control.");
            arrowBtn.Click();
            // jQuery ":contains(Name)" matches any anchor whose text includes "Name" anywhere, so
            // the first such item in the selector dialog is picked.
            var caseInsensitiveFieldName = WebDriverExtender.GetElementByCssSelector(waitable, "#MergeFieldSelectorDialog .jstree-anchor:contains(Name)", isUseDefaultFrame: false);
            FrameworkUnitTestAssertion.AssertNotNull(caseInsensitiveFieldName, "Fail: Item does not found in the dropdown list.");
            caseInsensitiveFieldName.Click();

            var okButton = WebDriverExtender.GetElementById(waitable, FIELD_EXTENSION_EDITOR_OK_BUTTON_ID, isUseDefaultFrame: false);
            FrameworkUnitTestAssertion.AssertNotNull(okButton, "Fail: Ok button not found on the field extension dialog.");
            okButton.Click();

            // Action buttons are matched by lower-cased text; FirstOrDefault gives null when none
            // reads "preview", which the next assertion reports.
            var previewAction = driver.FindElements(By.ClassName("dpc-designer-action__button")).FirstOrDefault(s => s.Text.ToLower().Equals("preview"));

            FrameworkUnitTestAssertion.AssertNotNull(previewAction, "Fail: Preview action does not found on the designer header action.");

            previewAction.Click();

            // Preview first gathers the merge's input values in this dialog, looked up by its
            // title.
            var editTextMergeInputDialog = WebElementHelper.GetDialogByTitle(waitable, "Edit TextMerge Input Dialog");
            var textBox = WebDriverExtender.GetElementByCssSelector(waitable, editTextMergeInputDialog, ".dpc-text-field", isUseDefaultFrame: false);
            // Traced: "decisions" typed here goes into Name, the Capitalize field turns it into
            // "DECISIONS", and that is the text expected in the preview further down.
            textBox.SendKeys("decisions");

            // The wait is cut to 3 seconds only while waiting for the validation issues container
            // to go away, then the previous timeout is put back on the shared waitable.
            var defaultTime = waitable.Timeout;
            waitable.Timeout = TimeSpan.FromSeconds(3);
            WebDriverExtender.UntilWithoutTimeout(waitable,
                                   d => editTextMergeInputDialog.FindElement(By.CssSelector(".validation-issues-container")) == null);
            waitable.Timeout = defaultTime;

            // The okButton variable is reused, now for the input dialog's own #btnOk found within
            // that dialog.
            okButton = WebDriverExtender.GetElementByCssSelector(waitable, editTextMergeInputDialog, "#btnOk", isUseDefaultFrame: false);

            FrameworkUnitTestAssertion.AssertNotNull(okButton, "Fail: Ok button not found on the 'Edit TextMerge Input Dialog'.");

            okButton.Click();

            var previewDialog = WebElementHelper.GetDialogByTitle(waitable, "Preview Text Merge");

            // Attribute-style id selector for the rich-text view, searched only within the preview
            // dialog.
            var richView = WebDriverExtender.GetElementByCssSelector(waitable, previewDialog, @"[id=tph-rich-text]", isUseDefaultFrame: false);

            FrameworkUnitTestAssertion.AssertNotNull(richView, "Fail: Rich text area does not found on the 'Preview Text Merge' dialog.");
			// Compares the preview text read on the line above with "DECISIONS", giving
			// Helpers.WaitUntil a wait value of 2.
			var isWaitOver = AssertUntilTextMatch(richView.Text, "DECISIONS", 2);
			FrameworkUnitTestAssertion.Assert(isWaitOver, "Fail: Value does not matched on 'Preview Text Merge' dialog. Expected is 'DECISIONS' and actual is '" + richView.Text + "'");
        }

        /// <summary>
        /// Toggles "Pick Title From Data" in a field extension's editor, confirms, reopens the
        /// editor and checks the checkbox is now unchecked, then runs the TestFieldNode sequence on
        /// the field-extension node.
        /// </summary>
        [Test]
        public void TestFieldExtention()
        {
            OpenTextMergeAndTest(FIELD_EXTENTION_MERGE_NAME, (homePage) =>
            {
                var richEditor = GetRichTextEditor(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                ClickFieldNode(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), homePage.GetDriver(), FIELD_EXTENTION_SELECTOR);
                ExecuteAction(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), "Edit");
                var extentionLayer = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), FIELD_EXTENSION_EDITOR_SELECTOR, isUseDefaultFrame: false);
                FrameworkUnitTestAssertion.AssertNotNull(extentionLayer, "Field extetion layer not found after clicking 'Edit' action");
                // Polls inside the layer until the property row for PickTitleFromData appears; the
                // row may render after the layer itself.
                var pickkTitleElem = WebDriverExtender.UntilWithoutTimeout(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), d => extentionLayer.FindElementSafe(By.CssSelector(PICK_TITLE_SELECTOR)));
                FrameworkUnitTestAssertion.AssertNotNull(pickkTitleElem, "'Pick Title From Data:' node not fount on extenion layer");
                // The checkbox is taken from the row's "Pick Title From Data" labelled editor;
                // clicking it flips the stored value.
                var inputELem = pickkTitleElem.FindElementSafe(By.CssSelector("[data-label='Pick Title From Data'] input[type=checkbox]"));
                FrameworkUnitTestAssertion.AssertNotNull(inputELem, "Boolean editor in 'Pick Title From Data:' node not fount on extenion layer");
                inputELem.Click();
                var okayButton = extentionLayer.FindElementSafe(By.Id(FIELD_EXTENSION_EDITOR_OK_BUTTON_ID));
                FrameworkUnitTestAssertion.AssertNotNull(okayButton, "okayButton on 'Pick Title From Data:' node not fount on extenion layer");
                okayButton.Click();
                // Selecting the field again and running "Edit" opens a new extension layer, so
                // element references from the first opening are not used for the check.
                ClickFieldNode(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), homePage.GetDriver(), FIELD_EXTENTION_SELECTOR);
                ExecuteAction(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), "Edit");
                // The block is retried up to 5 times on StaleElementReferenceException, because
                // the row is looked up and read while the newly opened layer is still being built.
                RetryStale(() =>
                {
                    // Searched from the driver within ".dp-popup-layer" rather than through the
                    // earlier extentionLayer reference, which belongs to the previous opening.
                    pickkTitleElem = WebDriverExtender.UntilWithoutTimeout(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), d => d.FindElementSafe(By.CssSelector(".dp-popup-layer [data-path='[Settings,PickTitleFromData]']")));
                    var pickFieldSelected = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), pickkTitleElem, "input[type=checkbox]", isUseDefaultFrame: false).Selected;
                    // Traced: the checkbox started checked, the click above unchecked it, so the
                    // reopened editor must show Selected false.
                    FrameworkUnitTestAssertion.Assert(!pickFieldSelected, "'Pick Title From Data:' checkbox value not changed after setting via extention layer");
                }, count: 5);

                // The layer is looked up again for the same reason, before closing it with its OK
                // button.
                extentionLayer = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), FIELD_EXTENSION_EDITOR_SELECTOR, isUseDefaultFrame: false);
                FrameworkUnitTestAssertion.AssertNotNull(extentionLayer, "Fail: Field extetion layer not found after clicking 'Edit' action");
                okayButton = extentionLayer.FindElementSafe(By.Id(FIELD_EXTENSION_EDITOR_OK_BUTTON_ID));
                FrameworkUnitTestAssertion.AssertNotNull(okayButton, "Fail: ok button on 'Pick Title From Data:' node not fount on extenion layer");
                okayButton.Click();

                TestFieldNode(homePage.GetDriver(), WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), FIELD_EXTENTION_SELECTOR);
            });
        }

        /// <summary>
        /// Types text, inserts a Today field and more text, saves and closes, reopens the merge and
        /// checks that both text pieces and exactly one data field came back; the merge is then
        /// cleared and saved again.
        /// </summary>
        [Test]
        public void DataSave()
        {
            OpenTextMergeAndTest(EMPTY_TEXT_MERGE_NAME, (homePage) =>
            {
                var richEditor = GetRichTextEditor(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                ClearText(homePage.GetDriver());
                // Typed into the editor body inside the iframe, at the caret.
                Write(homePage.GetDriver(), "Hello World \n Today is: ");
                // The field is inserted where the caret stands, between the two written pieces.
                MoveToNodeAndClickOnAddButton(homePage.GetDriver(), TODAY_NODE_NAME);
                Write(homePage.GetDriver(), " and blah blah blah ");
                 
                // Closing the designer prompts for saving; SaveAndClose confirms it and waits
                // until the designer is gone.
                SaveAndClose(homePage.GetDriver(), WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));

                // Reopens the same merge from the folder grid so the check reads what was stored,
                // not what was left in the page.
                ExecuteActionOnDesignerEntity(EMPTY_TEXT_MERGE_NAME, "Edit TextMerge", homePage);

                var richEditor1 = GetRichTextEditor(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                try
                {
                    using (var merge = SwitchToEditorFrame(homePage.GetDriver()))
                    {
                        // Inside the iframe the active element is the editable body, so its Text
                        // is the whole merge content.
                        var contentText = homePage.GetDriver().SwitchTo().ActiveElement().Text;

                        FrameworkUnitTestAssertion.Assert(contentText.Contains("Hello World"), "Hello world text not found");
                        FrameworkUnitTestAssertion.Assert(contentText.Contains("Today is:"), "Today is: text not found");
                        var dataNodes = homePage.GetDriver().SwitchTo().ActiveElement().FindElements(By.CssSelector(DATA_FIELD_SELECTOR));
                        // This and the next assertion together require exactly one data field:
                        // more than zero and at most one.
                        FrameworkUnitTestAssertion.Assert(dataNodes != null && dataNodes.Count() > 0, "data filed node not found in text merge ");
                        FrameworkUnitTestAssertion.Assert(dataNodes.Count() <= 1, "more than one data filed node found in text merge ");
                    }
                }
                finally
                {
                    // Cleanup empties the shared Empty Merge for the other tests that open it; any
                    // exception thrown here is swallowed so it does not replace the test's own
                    // outcome.
                    try
                    {
                        ClearText(homePage.GetDriver());
                        Save(homePage.GetDriver(), WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                    }
                    catch
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Builds formatted text (bold, italic, underline, red colour and a bold Today field),
        /// saves, reopens and checks the computed CSS of each part.
        /// </summary>
        private void DataSaveWithFormatting()
        {
            OpenTextMergeAndTest(EMPTY_TEXT_MERGE_NAME, (homePage) =>
            {
                 var richEditor = GetRichTextEditor(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                ClearText(homePage.GetDriver());
                Write(homePage.GetDriver(), "Lorem Ipsum is simply");
                // CKEditor toolbar buttons toggle, so the second click ends bold for the text
                // typed after it; italic and underline follow the same on/off pattern.
                ClickBold(homePage.GetDriver());
                Write(homePage.GetDriver(), "dummy text");
                ClickBold(homePage.GetDriver());
                ClickItalic(homePage.GetDriver());
                Write(homePage.GetDriver(), "of the printing");
                ClickItalic(homePage.GetDriver());
                ClickUnderline(homePage.GetDriver());
                Write(homePage.GetDriver(), "and typesetting");
                ClickUnderline(homePage.GetDriver());
                // Opens the colour panel and picks the swatch titled "Red"; the colour then
                // applies to the text written next.
                SelectColor(homePage.GetDriver(), "Red");
                Write(homePage.GetDriver(), "Duis felis");
                MoveToNodeAndClickOnAddButton(homePage.GetDriver(), TODAY_NODE_NAME);
                // Clicking the inserted field selects it, so the following bold click formats the
                // field itself.
                ClickFieldNode(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), homePage.GetDriver(), DATA_FIELD_SELECTOR);
                ClickBold(homePage.GetDriver());

                SaveAndClose(homePage.GetDriver(), WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));

                ExecuteActionOnDesignerEntity(EMPTY_TEXT_MERGE_NAME, "Edit TextMerge", homePage);

                var richEditor1 = GetRichTextEditor(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                try
                {
                    using (var merge = SwitchToEditorFrame(homePage.GetDriver()))
                    {
                        var html = homePage.GetDriver().SwitchTo().ActiveElement().GetAttribute("innerHTML");
                        FrameworkUnitTestAssertion.AssertNotNull(html, "HTML content not found in rich text editor");
                        // Each style check runs in exceptionHolder.Execute, and
                        // exceptionHolder.Assert after the last one is what reports the outcome,
                        // so one failing check does not stop the later ones from running.
                        var exceptionHolder = new ExceptionHolder();

                        exceptionHolder.Execute(() =>
                        {
                            // This overload searches inside the given element through jQuery in
                            // window.top, which is why the ":contains" pseudo selector is usable.
                            var bold = GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), homePage.GetDriver().SwitchTo().ActiveElement(), "span:contains('dummy text')");
                            // Computed font-weight can come back as the keyword or the number, so
                            // either "bold" or "700" is accepted.
                            AssertStyle(bold,
                                new Dictionary<string, string[]> {
                            { "font-weight", new[] { "bold", "700" }  }
                                }
                                , "'Dummy text' node");
                        });

                        exceptionHolder.Execute(() =>
                        {
                            var italic = GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), homePage.GetDriver().SwitchTo().ActiveElement(), "span:contains('of the printing')");
                            AssertStyle(italic,
                                new Dictionary<string, string[]> {
                            { "font-style", new[] { "italic" } }
                                },
                                "'of the printing' node");
                        });

                        exceptionHolder.Execute(() =>
                        {
                            var underline = GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), homePage.GetDriver().SwitchTo().ActiveElement(), "span:contains('and typesetting')");
                            AssertStyle(underline,
                                new Dictionary<string, string[]> {
                            { "text-decoration", new[] { "underline" } }
                                },
                                "'and typesetting' node");
                        });

                        exceptionHolder.Execute(() =>
                        {
                            var red = GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), homePage.GetDriver().SwitchTo().ActiveElement(), "span:contains('Duis felis')");
                            // GetCssValue returns the computed colour in rgba form, so red is
                            // expected as "rgba(255, 0, 0, 1)".
                            AssertStyle(red,
                                new Dictionary<string, string[]> {
                            { "color", new[] { "rgba(255, 0, 0, 1)" } }
                                },
                                "'Duis felis' node");
                        });

                        exceptionHolder.Execute(() =>
                        {
                            var today = homePage.GetDriver().SwitchTo().ActiveElement().FindElementSafe(By.CssSelector(DATA_FIELD_SELECTOR));
                            FrameworkUnitTestAssertion.AssertNotNull(today, "Data node not found");
                            // parents().eq(2) takes the third ancestor of the field element: index
                            // 0 is its parent, 1 the grandparent, 2 the next one up, and that
                            // ancestor must carry the bold weight.
                            var boldElem = WebDriverExtender.GetElementByJavaScript(WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60), "return window.top.$(arguments[0]).parents().eq(2)[0]", new object[] { today}, true, "Data node is not bold");

                            AssertStyle(boldElem, new Dictionary<string, string[]> {
                            { "font-weight", new[] { "bold", "700" } }
                            }, "Data node");
                        });
                        exceptionHolder.Assert();
                    }
                }
                finally
                {
                    try
                    {
                        ClearText(homePage.GetDriver());
                        Save(homePage.GetDriver(), WebTestsHelper.GetWaitableDriver(homePage.GetDriver(), timeoutSeconds: 60));
                    }
                    catch (Exception x)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Previews the Data Field Merge from the folder grid and checks that the preview shows
        /// today's date in the current user's culture.
        /// </summary>
        [Test]
        public void TestPreviewAction()
        {
            WebTestRunner.RunTest(driver =>
                                  {
                                      // The handler is only used for its WaitableDriver.
                                      var cmdTreeHandler = new FolderTreeCommandHandler(driver);
                                      var homePage = NavigateToTextMergeFolder(driver);
                                      var waitable = cmdTreeHandler.WaitableDriver;
                                      ExecuteActionOnDesignerEntity(DATA_FIELD_MERGE_NAME, "Preview TextMerge", homePage); 
                                      var previewText = string.Empty;
                                      // previewText is replaced only when the presenter is found,
                                      // so polling goes on until the presenter exists and shows
                                      // non-empty text.
                                      homePage.WaitUntil(() =>
                                                         {
                                                             var previewPresenter = WebDriverExtender.GetElementByCssSelector(waitable, ".tph-text-preview-presenter", isUseDefaultFrame: false);
                                                             if (previewPresenter != null)
                                                                 previewText = previewPresenter.Text;
                                                             return !string.IsNullOrEmpty(previewText);
                                                         });

                                      FrameworkUnitTestAssertion.AssertStringNotEmpty(previewText, "No preview text found for merge designer");
                                      var accountId = AccountService.Instance.GetCurrentAccountID(UserContextHolder.GetCurrent());
                                      FrameworkUnitTestAssertion.AssertNotNull(accountId, "Unable to get accountId by service call.");
                                      // The account's culture decides how the preview date is
                                      // parsed; an empty culture falls back to "en-US".
                                      var currentUserCulture = AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), accountId).UserCulture;
                                      if (string.IsNullOrEmpty(currentUserCulture))
                                          currentUserCulture = "en-US";
                                      var dateTimeFormat = new CultureInfo(currentUserCulture, false).DateTimeFormat;
                                      // The DateTimeFormatInfo acts as the format provider; text
                                      // that is not a date in that culture throws a
                                      // FormatException, which fails the test.
                                      DateTime date = Convert.ToDateTime(previewText.Trim(), dateTimeFormat);
                                      // Compared with midnight of today, so this passes only when
                                      // the parsed text has no time part, or a time of exactly
                                      // midnight, and falls on today.
                                      FrameworkUnitTestAssertion.Assert(date == DateTime.Now.Date, "preview text does not contain date or date is not in proper format");

                                  });
        }

        /// <summary>
        /// Previews Merge With InputData, enters "James" in the gather-input dialog, then checks
        /// the formatting of the rich preview and the exact plain-text output.
        /// </summary>
        private void TestPreviewActionWithFormating()
        {
            WebTestRunner.RunTest(driver =>
                                  {
                                      var cmdTreeHandler = new FolderTreeCommandHandler(driver);
                                      var homePage=NavigateToTextMergeFolder(driver);
                                      var waitable = cmdTreeHandler.WaitableDriver;
                                      ExecuteActionOnDesignerEntity(MERGE_INPUT_DATA_NAME, "Preview TextMerge", homePage);

                                      //GatherInputDialog
                                      var propertyEditor = WebDriverExtender.GetElementByCssSelector(waitable, "#tph-gather-input-dialog");
                                      var inputName = "James";
                                      // The input is typed into the property grid's text box; the
                                      // same name is expected at the end of the plain-text
                                      // preview.
                                      WebDriverExtender.GetElementByCssSelector(waitable, "#propertyGridContainer .textbox")
                                                   .SendKeys(inputName);
                                      WebDriverExtender.UntilWithoutTimeout(waitable,
                                                                            d =>
                                                                            propertyEditor.FindElement(By.CssSelector(".validation-issues-container")) == null);
                                      propertyEditor.FindElement(By.CssSelector(".tph-ok-gather-input")).Click();
                                      // Waits for the gather-input dialog to leave the page before
                                      // reading the preview.
                                      WebDriverExtender.UntilWithoutTimeout(waitable,
                                                                            d => d.FindElement(By.CssSelector(@"#tph-gather-input-dialog"))==null);

                                      var previewTextPresenter = GetElementByCssSelector(waitable, ".tph-text-preview-presenter");
                                      // Formatting checks read the rich view; the plain-text view
                                      // is opened later through its tab link.
                                      var richView = previewTextPresenter.FindElement(By.CssSelector("#tph-rich-text"));

                                      var html = richView.GetAttribute("innerHTML");
                                      FrameworkUnitTestAssertion.AssertNotNull(html, "HTML content not found in rich text editor");
                                      var exceptionHolder = new ExceptionHolder();

                                     

                                      exceptionHolder.Execute(() =>
                                      {
                                          // GetElementByContent matches a span only when its
                                          // trimmed innerHTML equals the search text: a span
                                          // holding " It " matches, one holding "It is" does not.
                                          var bold = GetElementByContent(waitable, richView, "span", "It");
                                          AssertStyle(bold,
                                                      new Dictionary<string, string[]>
                                                      {
                                                          { "font-weight", new[] { "bold", "700" } }
                                                      },
                                                      "'It' node");
                                      });

                                      exceptionHolder.Execute(() =>
                                      {
                                          var italic = GetElementByContent(waitable, richView, "span", "is");
                                          AssertStyle(italic,
                                                      new Dictionary<string, string[]>
                                                      {
                                                          { "font-style", new[] { "italic" } }
                                                      },
                                                      "'is' node");
                                      });

                                      exceptionHolder.Execute(() =>
                                      {
                                          var underline = GetElementByContent(waitable, richView, "span", "long");
                                          AssertStyle(underline,
                                                      new Dictionary<string, string[]> {
                                                          { "text-decoration", new[] { "underline" } }
                                                      },
                                                      "'long' node");
                                      });

                                      exceptionHolder.Execute(() =>
                                      {
                                          // Font family is checked on the span itself, colour on
                                          // its parent, and font size on the span again; either
                                          // quoting style of the family name is accepted.
                                          var colored = GetElementByContent(waitable, richView, "span", "established");
                                          AssertStyle(colored,
                                                      new Dictionary<string, string[]>
                                                      {
                                                          { "font-family", new[] { "'Courier New'", "\"Courier New\"" } }
                                                      },
                                                      "'established' node");
                                          var parent = GetElementByJavascript(waitable, colored, "return window.top.$(arguments[0]).parent()[0]");
                                          AssertStyle(parent,
                                                      new Dictionary<string, string[]>
                                                      {
                                                          { "color", new[] { "rgba(218, 165, 32, 1)" } }
                                                      },
                                                      "'established' node");
                                          var parentParent = GetElementByJavascript(waitable, colored, "return window.top.$(arguments[0]).parent()[0]");
                                          AssertStyle(colored,
                                                      new Dictionary<string, string[]>
                                                      {
                                                          { "font-size", new[] { "16px" } }
                                                      },
                                                      "'established' node");
                                      });

                                      exceptionHolder.Execute(() =>
                                      {
                                          // The Name data field appears in the preview as a span
                                          // with label='Name'; the bold weight is checked on its
                                          // direct parent.
                                          var today = GetElementByCssSelector(waitable, richView, "span[label='Name']");
                                          FrameworkUnitTestAssertion.AssertNotNull(today, "Data node not found");
                                          var boldElem = WebDriverExtender.GetElementByJavaScript(waitable, "return window.top.$(arguments[0]).parent()[0]", new object[] { today }, true, "Data node is not bold");

                                          AssertStyle(boldElem, new Dictionary<string, string[]> {
                                                                                                     { "font-weight", new[] { "bold", "700" }  }},
                                                      "Data node");
                                      });
                                      // Switches the presenter to its plain-text tab so the text
                                      // check below reads "#tph-plain-text".
                                      GetElementByCssSelector(waitable, previewTextPresenter, @"a[tagid='tph-plain-text']")
                                          .Click();
                                    
                                      exceptionHolder.Execute(() =>
                                                              {
                                                                  // jQuery text() gives the tab's text; the "as
                                                                  // string" cast yields null for a non-string result,
                                                                  // which the next assertion reports.
                                                                  var contentText=driver.ExecuteScript(@"return $(""#tph-plain-text"").text()") as string;
                                                                  FrameworkUnitTestAssertion.AssertNotNull(contentText, "Text content not found in rich text editor");
                                                                  var expectedText=$"It\u00A0is\u00A0a\u00A0long\u00A0established\u00A0fact that a reader\u00A0{inputName}";
                                                                  FrameworkUnitTestAssertion.Assert(contentText==expectedText, "Text does not match expected:'{0}' found:'{1}'", expectedText,contentText);
                                                              });
                                      exceptionHolder.Assert();
                                      

                                  });
        }

        /// <summary>
        /// Opens the gather-input dialog through Preview and checks that closing it with the
        /// title-bar close button removes it.
        /// </summary>
        [Test]
        public void TestCancelOnGatherInputDialog()
        {
            WebTestRunner.RunTest(driver =>
                                  {
                                      var cmdTreeHandler = new FolderTreeCommandHandler(driver);
                                      var homePage = NavigateToTextMergeFolder(driver);
                                      var waitable = cmdTreeHandler.WaitableDriver;
                                      ExecuteActionOnDesignerEntity(MERGE_INPUT_DATA_NAME, "Preview TextMerge", homePage);
                                      var previewTextPresenter = GetElementByCssSelector(waitable, ".tph-text-preview-presenter");
                                      var gatherDialog = WebDriverExtender.GetElementByCssSelector(waitable, "#tph-gather-input-dialog");
                                      // The jQuery selector takes the visible close button of the
                                      // titlebar containing the dialog title, so a different
                                      // dialog's close button is not used.
                                      WebDriverExtender.GetElementByCssSelector(waitable, ".ui-dialog-titlebar:contains('Edit TextMerge Input Dialog') .ui-dialog-titlebar-close:visible").Click();
                                      var currentTimeout = waitable.Timeout;
                                      // Cut to 2 seconds so looking up a dialog expected to be
                                      // closed ends quickly; the previous timeout is put back
                                      // after the assertion.
                                      waitable.Timeout = TimeSpan.FromSeconds(2);
                                      var dialogClosed=WebElementHelper.GetDialogByTitle(waitable, "Edit TextMerge Input Dialog", false);
                                      FrameworkUnitTestAssertion.AssertIsNull(dialogClosed, "Fail: 'Edit TextMerge Input Dialog' is still visible after closing it by close link");
                                      waitable.Timeout = currentTimeout;
                                  });
        }
        /// <summary>
        /// Common entry for the editor tests: opens the folder, runs "Edit TextMerge" on the named
        /// row, waits for the spinner, then hands the HomePage to the test body inside the same
        /// RunTest call.
        /// </summary>
        private void OpenTextMergeAndTest(string textMergeName, Action<HomePage> test)
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, TEXT_MERGE_FOLDER_ID);

                ExecuteActionOnDesignerEntity(textMergeName, "Edit TextMerge", homePage);
                test(homePage);

            });
        }
        /// <summary>
        /// Opens the folder listing and waits up to 5 seconds for the portal spinner before
        /// returning the page object.
        /// </summary>
        private HomePage NavigateToTextMergeFolder(RemoteWebDriver driver)
        {
            var homePage = new HomePage(driver, TEXT_MERGE_FOLDER_ID);
            homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
            return homePage;
        }
        /// <summary>
        /// Fails with a clear message when the row is not present within the 10-second lookup,
        /// otherwise runs the action from the row and waits for the spinner to go.
        /// </summary>
        private void ExecuteActionOnDesignerEntity(string entityName, string actionName, HomePage homePage)
        {
            FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(entityName, timeout: 10),
                                              "Fail: '" + entityName + "' is not present the folder.");
            homePage.ListPageGridView.ExecuteActionForRow(entityName, actionName);
            homePage.WaitUntilSpinnerGone();
        }
        /// <summary>
        /// Tree node li elements use the node name as their id, so "[id='Today'] a" finds that
        /// node's anchor; the hover is what brings up its add icon.
        /// </summary>
        private IWebElement MoveToNode(RemoteWebDriver driver, string nodeName)
        {
            var node = WebDriverExtender.FindElementSafeWithWait(driver, By.CssSelector(string.Format("[id='{0}'] a", nodeName)));

            FrameworkUnitTestAssertion.AssertNotNull(node, nodeName + " node not found in merge tree");
            Hover(driver, node);
            return node;
        }

        /// <summary>
        /// Clicks the node's jstree icon and then polls up to 60 seconds, looking the node up again
        /// by id each time, until it carries the expanded class.
        /// </summary>
        private void ExpandNode(RemoteWebDriver driver, string nodeId)
        {
            var nodeElem = WebDriverExtender.FindElementSafe(driver, By.Id(nodeId));
            FrameworkUnitTestAssertion.AssertNotNull(nodeElem, "Fail: Node with id '" + nodeId + "' not found.");
            var icon = nodeElem.FindElementSafe(By.ClassName("jstree-icon"));
            FrameworkUnitTestAssertion.AssertNotNull(icon, "Fail: Node with expand link not found.");
            icon.Click();
            WebDriverExtender.UntilWithoutTimeout(
                WebTestsHelper.GetWaitableDriver(driver, timeoutSeconds: 60),
                d => WebDriverExtender.FindElementSafe(driver, By.Id(nodeId)).HasClass(TREE_EXPANDED_CLASS)
            );
        }

        /// <summary>
        /// Same click as ExpandNode, but it waits for the collapsed class, so calling it on a node
        /// that is already collapsed only succeeds once the class is back.
        /// </summary>
        private void CollapseNode(RemoteWebDriver driver, string nodeId)
        {
            var nodeElem = WebDriverExtender.FindElementSafe(driver, By.Id(nodeId));
            FrameworkUnitTestAssertion.AssertNotNull(nodeElem, "Fail: Node with id '" + nodeId + "' not found.");
            var icon = nodeElem.FindElementSafe(By.ClassName("jstree-icon"));
            FrameworkUnitTestAssertion.AssertNotNull(icon, "Fail: Node with expand link not found.");
            icon.Click();
            WebDriverExtender.UntilWithoutTimeout(
                 WebTestsHelper.GetWaitableDriver(driver, timeoutSeconds: 60),
                 d =>
                 WebDriverExtender.FindElementSafe(driver, By.Id(nodeId)).HasClass(TREE_COLLAPSED_CLASS)
             );
        }

        /// <summary>
        /// Moves the pointer onto the element with the Actions API, raising the hover events the
        /// tree relies on.
        /// </summary>
        private static void Hover(RemoteWebDriver driver, IWebElement elm)
        {
            Actions action = new Actions(driver);
            action.MoveToElement(elm).Perform();
        }

        private void MoveAwayFromTree(RemoteWebDriver driver)
        {
            // upper nodes of the tree and dpc-designer-actions can
            // overlap slightly, so move to the header instead
            Actions action = new Actions(driver);
            action.MoveToElement(driver.FindElementByCssSelector(".dpc-designer-header")).Perform();
        }

        /// <summary>
        /// Takes the first ".dp-add-icon" anywhere on the page, not the one under a given node;
        /// assert controls whether a missing icon fails here or null is returned to the caller.
        /// </summary>
        private IWebElement GetAddFieldButton(RemoteWebDriver driver, bool assert = true)
        {
            var addButton = WebDriverExtender.FindElementSafe(driver, By.CssSelector(".dp-add-icon"));
            if (assert)
                FrameworkUnitTestAssertion.AssertNotNull(addButton, "Add field button not found on merge tree");
            return addButton;
        }

        /// <summary>
        /// Hovers the node first so its add icon exists, then hovers the icon found under that
        /// node.
        /// </summary>
        private void MoveToNodeAndHoverOnAddButton(RemoteWebDriver driver, string nodeName)
        {
            var node = MoveToNode(driver, nodeName);
            var addButton = node.FindElementSafe(By.ClassName("dp-add-icon"));
            Hover(driver, addButton);
        }

        /// <summary>
        /// Repeats the hover, the 10-second icon lookup and the click until the icon is present,
        /// not stale and displayed, for up to 60; each round hovers again because a re-rendered
        /// tree drops the previous icon.
        /// </summary>
        private void MoveToNodeAndClickOnAddButton(RemoteWebDriver driver, string nodeName)
        {
            Helpers.WaitUntil(() =>
            {
                var node = MoveToNode(driver, nodeName);
                var addButton = WebElementExtender.FindElementSafeWithWait(node, By.ClassName("dp-add-icon"), 10);
                if (addButton != null && !addButton.IsStale() && addButton.Displayed)
                {
                    addButton.ActionClick();
                    return true;
                }
                return false;
            }, 60);
        }

        /// <summary>
        /// The caller must dispose the result, normally with using, or the driver stays inside the
        /// editor iframe.
        /// </summary>
        private IDisposable SwitchToEditorFrame(RemoteWebDriver driver)
        {
            return new MergeFrameContextSwitcher(driver);
        }
        private IDisposable SwitchToColorPickerFrame(RemoteWebDriver driver)
        {
            return new ColorPickerFrameContextSwitcher(driver);
        }


        /// <summary>
        /// Switches the driver into the iframe chosen by the subclass on construction and back on
        /// Dispose; FindElement throws when no such frame exists, so a missing frame fails at
        /// construction.
        /// </summary>
        private abstract class AbstractFrameSwitcher : IDisposable
        {
            protected abstract string FrameSelector { get; }
            private readonly RemoteWebDriver driver;

            public AbstractFrameSwitcher(RemoteWebDriver driver)
            {
                this.driver = driver;
                // FrameSelector is virtual and read from the base constructor; the overrides
                // return constants, so no subclass state is needed at that point.
                driver.SwitchTo().Frame(driver.FindElement(By.CssSelector(FrameSelector)));
            }

            /// <summary>
            /// Always returns to the top-level document, so a switcher opened while already inside
            /// another frame does not restore that outer frame.
            /// </summary>
            public void Dispose()
            {
                this.driver.SwitchTo().DefaultContent();
            }
        }

        /// <summary>
        /// Targets CKEditor's editing iframe, where typed text and inserted fields live.
        /// </summary>
        private class MergeFrameContextSwitcher : AbstractFrameSwitcher
        {
            protected override string FrameSelector
            {
                get { return ".cke_wysiwyg_frame"; }
            }

            public MergeFrameContextSwitcher(RemoteWebDriver driver) : base(driver)
            {
            }
        }

        /// <summary>
        /// Targets CKEditor's floating panel iframe, where the colour swatches of the text-colour
        /// menu live.
        /// </summary>
        private class ColorPickerFrameContextSwitcher : AbstractFrameSwitcher
        {
            protected override string FrameSelector
            {
                get { return ".cke_panel_frame"; }
            }

            public ColorPickerFrameContextSwitcher(RemoteWebDriver driver) : base(driver)
            {
            }
        }

        /// <summary>
        /// Waits for the tree to fill, checks the Data node, finds the Calculated Fields li by its
        /// text, expands it by its icon and checks it has children, then collapses it through
        /// nodeId; nodeId must be a jQuery selector such as "#CalculatedFields" or
        /// "#LayeredMergeTree #CalculatedFields".
        /// </summary>
        private static void TestTreeBasic(
            WebDriverWait waitableDriver,
            string treeId, string nodeId, bool isLayer = false)
        {
            var mergeTree = WebDriverExtender.GetElementById(waitableDriver, treeId, isUseDefaultFrame: true);
            var nodes = mergeTree.FindElements(By.TagName("li"));
            FrameworkUnitTestAssertion.AssertNotNull(nodes, GetTreeErrorMessage("No nodes found in merge tree.", isLayer));
            WebDriverExtender.UntilWithoutTimeout(waitableDriver, d =>
            {
                nodes = mergeTree.FindElements(By.TagName("li"));
                // More than four li elements counts as the tree having loaded and the Data node
                // having opened.
                return nodes.Count > 4;
            });
            FrameworkUnitTestAssertion.Assert(nodes.Count > 4, GetTreeErrorMessage("Datanode not expanded", isLayer));
            // test nodes data
            var dataElem = WebDriverExtender.GetElementByCssSelector(waitableDriver, string.Format("#Data_anchor:contains('{0}')", DATA_NODE_NAME), false);
            FrameworkUnitTestAssertion.AssertNotNull(dataElem, GetTreeErrorMessage("Data node not found", isLayer));

            // Matched on trimmed visible text; while the node is collapsed its li text is just its
            // label, so equality with "Calculated Fields" finds it.
            var calculatedElementNode = nodes.FirstOrDefault(s => s.Text.Trim() == CALCULATED_FIELD_NODE_NAME);
            FrameworkUnitTestAssertion.AssertNotNull(calculatedElementNode, GetTreeErrorMessage("Calculated Fields node not found", isLayer));
            var arrowForCalcNode = calculatedElementNode.FindElement(By.CssSelector(".jstree-node .jstree-icon"));
            arrowForCalcNode.Click();

            // Traced for the main tree: "#CalculatedFields" with "jstree-open" and true waits
            // until that li reports the expanded class.
            CheckBoolCondition(waitableDriver, nodeId ?? "", TREE_EXPANDED_CLASS, true, "Calculated Fields tree does not get expanded when clicked on the triangle icon");
            // The wait is cut to 5 seconds for the child check and restored right after it.
            var defaultTimeout = waitableDriver.Timeout;
            waitableDriver.Timeout = TimeSpan.FromSeconds(5);
            WebTestsHelper.DoSafeFromStaling(waitableDriver,
            () =>
            {
                nodes = calculatedElementNode.FindElements(By.TagName("li"));
                FrameworkUnitTestAssertion.AssertNotNull(nodes, GetTreeErrorMessage("No nodes found in merge tree for Calculated Fields", isLayer));
                FrameworkUnitTestAssertion.Assert(nodes.Count > 0, GetTreeErrorMessage("No nodes found in merge tree for Calculated Fields", isLayer));
            });
            waitableDriver.Timeout = defaultTimeout;
            // ":first" picks the node's own toggle icon rather than one of its children's, so the
            // click collapses Calculated Fields.
            var arrowElem = WebDriverExtender.GetElementByCssSelector(waitableDriver, nodeId + " .jstree-icon:first", isUseDefaultFrame: false);
            arrowElem.Click();

            CheckBoolCondition(waitableDriver, nodeId ?? "", TREE_COLLAPSED_CLASS, true, "Calculated Fields tree does not get collapsed when clicked on the triangle icon");
        }

        /// <summary>
        /// Adds a "MergeDataPickerLayer:" prefix to the failure text when the layered tree is being
        /// checked.
        /// </summary>
        private static string GetTreeErrorMessage(string errorMessage, bool isLayer = false)
        {
            return isLayer ? "MergeDataPickerLayer:" + errorMessage : errorMessage;
        }

        /// <summary>
        /// Selects the field and opens "Select Data Field", checks the layered tree, picks
        /// MDT2.VAR_OF_MDT2 and checks the field text, reopens the picker to check MDT2 is shown
        /// expanded, then deletes the field and checks it is gone.
        /// </summary>
        private void TestFieldNode(RemoteWebDriver driver, WebDriverWait waitableDriver, string nodeSelector)
        {
            ClickFieldNode(waitableDriver, driver, nodeSelector);
            ExecuteAction(waitableDriver, "Select Data Field");
            TestTreeBasic(waitableDriver, LAYERED_MERGE_TREE_ID, "#LayeredMergeTree #CalculatedFields", isLayer: true);

            var mergeTree = WebDriverExtender.GetElementById(waitableDriver, LAYERED_MERGE_TREE_ID, isUseDefaultFrame: false);
            // The MDT2 li in the layered tree is expanded by its icon so its variable becomes
            // reachable.
            var VAR_OF_MDT2 = mergeTree.FindElementSafe(By.CssSelector("li[id='MDT2']"));
            var icon = VAR_OF_MDT2.FindElement(By.CssSelector(".jstree-icon"));
            icon.Click();
            var varOfMdt2Node = waitableDriver.UntilWithoutTimeout(d => mergeTree.FindElementSafe(By.CssSelector(string.Format(@"li[id='{0}'] a", VAR_OF_MDT2_NODE_NAME))));

            FrameworkUnitTestAssertion.AssertNotNull(varOfMdt2Node, "MDT2.VAR_OF_MDT2 node not found");
            varOfMdt2Node.Click();

            // The callback reads the field text before it is clicked; after picking the variable
            // the field must read "MDT2.VAR_OF_MDT2".
            ClickFieldNode(waitableDriver, driver, DATA_FIELD_SELECTOR, (fieldNode) =>
            {
                var fieldText = fieldNode.Text.Trim();
                FrameworkUnitTestAssertion.Assert(fieldText == VAR_OF_MDT2_NODE_NAME, string.Format("incorrect data field node text, expected:{0} ,found:{1}", VAR_OF_MDT2_NODE_NAME, fieldText));
            });
            ExecuteAction(waitableDriver, "Select Data Field");
            // On reopening the picker, the branch holding the current variable must already be
            // expanded.
            CheckBoolCondition(waitableDriver, "#LayeredMergeTree li[id='MDT2']", TREE_EXPANDED_CLASS, true, "Tree showing MDT2.VAR_OF_MDT2 is not expanded");
            ClickFieldNode(waitableDriver, driver, DATA_FIELD_SELECTOR);
            ExecuteAction(waitableDriver, "Delete");
            using (var merge = SwitchToEditorFrame(driver))
            {
                var dataField = WebDriverExtender.FindElementSafe(driver, By.CssSelector(nodeSelector));
                FrameworkUnitTestAssertion.AssertIsNull(dataField, nodeSelector + " node is present after delete");
            }
        }
        /// <summary>
        /// Enters the editor iframe, waits for the first element matching nodeSelector, runs
        /// beforeClick on it if given, clicks it and leaves the frame; flow actions are then run
        /// from the top document.
        /// </summary>
        private void ClickFieldNode(WebDriverWait waitable, RemoteWebDriver driver, string nodeSelector, Action<IWebElement> beforeClick = null)
        {
            using (var merge = SwitchToEditorFrame(driver))
            {
                var field = WebDriverExtender.UntilWithoutTimeout(waitable, d => WebDriverExtender.FindElementSafe(d, By.CssSelector(nodeSelector)));
                FrameworkUnitTestAssertion.AssertNotNull(field, nodeSelector + " node not found");
                if (beforeClick != null)
                {
                    beforeClick(field);
                }
                field.Click();
            }
        }
        private void ExecuteAction(WebDriverWait waitableDriver, string actionName)
        {
            // The action element comes from WebElementHelper by its name; the click is all this
            // helper adds.
            var action = WebElementHelper.GetBaseFlowActionElementByActionName(waitableDriver, actionName);
            action.Click();
        }
        private static IWebElement GetRichTextEditor(WebDriverWait waitableDriver)
        {
            var richEditor = WebDriverExtender.GetElementById(waitableDriver, MERGE_RICH_TEXT_ID, isUseDefaultFrame: true);
            return richEditor;
        }
        /// <summary>
        /// Sends the text to the focused editor body inside the iframe, at the current caret
        /// position.
        /// </summary>
        private void Write(RemoteWebDriver driver, string text)
        {
            using (var merge = SwitchToEditorFrame(driver))
            {
                driver.SwitchTo().ActiveElement().SendKeys(text);
            }
        }
        private void ClickBold(RemoteWebDriver driver)
        {
            // The toolbar lives in the top document, so these format helpers are called outside
            // any frame switcher.
            WebDriverExtender.FindElementSafe(driver, By.CssSelector(".cke_button__bold")).Click();
        }
        private void ClickItalic(RemoteWebDriver driver)
        {
            WebDriverExtender.FindElementSafe(driver, By.CssSelector(".cke_button__italic")).Click();
        }
        private void ClickUnderline(RemoteWebDriver driver)
        {
            WebDriverExtender.FindElementSafe(driver, By.CssSelector(".cke_button__underline")).Click();
        }
        /// <summary>
        /// Opens the text-colour menu in the top document, then selects the swatch whose title
        /// equals the colour name (for example "Red") inside the panel iframe.
        /// </summary>
        private void SelectColor(RemoteWebDriver driver, string color)
        {
            driver.FindElement(By.CssSelector(".cke_button__textcolor_icon")).Click();
            using (var switcher = SwitchToColorPickerFrame(driver))
            {
                var targetColor = WebDriverExtender.FindElementSafe(driver, By.CssSelector(string.Format(".cke_colorbox[title='{0}']", color)));
                FrameworkUnitTestAssertion.AssertNotNull(targetColor, "Color:'{0}' not found in panel", color);
                targetColor.Click();
            }
        }
        /// <summary>
        /// Same as SelectColor, but clicks the panel's automatic-colour entry instead of a named
        /// swatch.
        /// </summary>
        private void SelectAutoColor(RemoteWebDriver driver)
        {
            driver.FindElement(By.CssSelector(".cke_button__textcolor_icon")).Click();
            using (var switcher = SwitchToColorPickerFrame(driver))
            {
                var targetColor = WebDriverExtender.FindElementSafe(driver, By.CssSelector(".cke_colorauto"));
                FrameworkUnitTestAssertion.AssertNotNull(targetColor, "Automatic color node not found in panel");
                targetColor.Click();
            }
        }
        /// <summary>
        /// On Firefox the content is reset through CKEditor's setData('') on the 'merge_editor'
        /// instance; in other browsers Ctrl+A then Delete inside the iframe removes everything
        /// typed or inserted.
        /// </summary>
        private void ClearText(RemoteWebDriver driver)
        {
            if (CapabilitiesHandling.GetBrowserName(driver.Capabilities).Equals("firefox"))
            {
                driver.ExecuteScript("CKEDITOR.instances['merge_editor'].setData('');");
            }
            else
            {
                using (var merge = SwitchToEditorFrame(driver))
                {
                    Actions actions = new Actions(driver);
                    actions
                        .Click(driver.SwitchTo().ActiveElement())
                        .SendKeys(Keys.Control + "a")
                        .Perform();
                    driver.SwitchTo().ActiveElement().SendKeys(Keys.Delete);
                }
            }
        }
        private void Save(RemoteWebDriver driver, WebDriverWait waitableDriver)
        {
            // Clicks the designer's "save" button, matched by lower-cased text, pauses a fixed
            // second and then confirms the dialog's #btnOk.
            WebElementHelper.ExecuteClickEvent(driver.FindElements(By.ClassName("dpc-designer-action__button")).FirstOrDefault(s => s.Text.ToLower().Equals("save")), driver);
            System.Threading.Thread.Sleep(1000);
            WebElementHelper.ExecuteClickEvent(WebDriverExtender.GetElementByCssSelector(waitableDriver, "#btnOk"), driver);
        }
        private void SaveAndClose(RemoteWebDriver driver, WebDriverWait waitableDriver)
        {
            // Clicks the header close button, retrying as the helper allows if the element goes
            // stale; the null-conditional skips the click when the button is absent.
            WebTestsHelper.DoSafeFromStaling(waitableDriver, () =>
            {
                driver
                    .FindElementSafe(By.ClassName("dpc-designer-header__close"))
                ?.Click();
            });
            var saveTextMergeDialog = WebElementHelper.GetDialogByTitle(waitableDriver, "Save Text Merge");
            FrameworkUnitTestAssertion.AssertNotNull(saveTextMergeDialog, "Fail: 'Save Text Merge' dialog does not found");
            WebTestsHelper.DoSafeFromStaling(waitableDriver,
                                             () =>
                                             {
                                                 saveTextMergeDialog.FindElementSafe(By.Id("btnOk"))
                                                     ?.Click();
                                             });
            WebTestsHelper.WaitForSpinner(driver);

            // The designer counts as closed only when no visible element with an id containing
            // "text-merge-designer" remains.
            WebElementHelper.CheckLengthOfTheElement(waitableDriver, "[id*='text-merge-designer']:visible", 0, "Fail: Text merge designer part does not closed.");

        }

        private void WaitForDesignerUnload(RemoteWebDriver driver)
        {
            // Its own 10-second wait ignores WebDriverException, so errors thrown while the
            // designer unloads do not end the polling early.
            var changedwait = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
            changedwait.IgnoreExceptionTypes(typeof(WebDriverException));
            var unloaded=WebDriverExtender.UntilWithoutTimeout(changedwait,
                                   s => WebDriverExtender.FindElementSafe(s, By.CssSelector(".designerWindow"))==null);
            FrameworkUnitTestAssertion.Assert(unloaded, "Text merge designer window is not unloading");
        }

        /// <summary>
        /// Polls a jQuery hasClass check on controlSelector until it equals condition; the
        /// predicate returns the non-null marker "Closed" to stop waiting, whatever state was
        /// checked, and null to keep polling, so a timeout leaves res null and fails.
        /// </summary>
        private static void CheckBoolCondition(WebDriverWait waitableDriver, string controlSelector, string classSelector, bool condition, string assertion)
        {
            var res = WebDriverExtender.UntilWithoutTimeout(waitableDriver,
                               d =>
                               {
                                   var jsExecutor = d as IJavaScriptExecutor;
                                   if (jsExecutor != null)
                                   {
                                       var hasClass = (bool)jsExecutor.ExecuteScript(
                                           $"return $(\"{controlSelector}\").hasClass('{classSelector}')");
                                       if (hasClass == condition)

                                           return "Closed";
                                       return null;
                                   }
                                   return null;
                               });
            FrameworkUnitTestAssertion.AssertNotNull(res, "Fail : " + assertion);
        }

        private void AssertHasText(string text, string toAssert)
        {
            FrameworkUnitTestAssertion.Assert(
                text.Contains(toAssert),
                string.Format("'{0}' not found in text '{1}'", toAssert, text)
            );
        }

        /// <summary>
        /// For each property the element's computed value must equal one of the listed values
        /// exactly: {"font-weight": ["bold","700"]} passes for "700" and fails for "400".
        /// </summary>
        private void AssertStyle(IWebElement node, Dictionary<string, string[]> styles, string nodeIdentifier)
        {
            foreach (var style in styles)
            {
                FrameworkUnitTestAssertion.Assert(
                    style.Value.Contains(node.GetCssValue(style.Key)),
                    string.Format("{0} was expecting style '{1} = {2}' instead found {3}", nodeIdentifier, style.Key, string.Join(", ", style.Value), node.GetCssValue(style.Key))
                );
            }
        }

        private IWebElement GetElementByCssSelector(WebDriverWait waitableDriver, IWebElement inNode, string selector)
        {
            // The selector sits inside double quotes in the script, so callers write quoted text
            // in single quotes, as in "span:contains('dummy text')".
            return GetElementByJavascript(waitableDriver, inNode, $"return window.top.$(arguments[0]).find(\"{selector}\")[0]");
        }
        private IWebElement GetElementByJavascript(WebDriverWait waitableDriver, IWebElement inNode, string script)
        {
            // The given element becomes arguments[0] for the script, which must return the wanted
            // DOM element.
            return WebDriverExtender.GetElementByJavaScript(waitableDriver, script, new object[] { inNode }, true, $"Node not found using script:{script}");
        }
        private IWebElement GetElementByContent(WebDriverWait waitableDriver, IWebElement inNode, string selector, string textToSearch)
        {
            // The doubled braces are literal braces of the JavaScript function; textToSearch is
            // put inside single quotes, so it must not contain one.
            return GetElementByJavascript(waitableDriver, inNode, $"return window.top.$(arguments[0]).find(\"{selector}\").filter(function(){{return window.top.$.trim(window.top.$(this).html())=='{textToSearch}'}})[0]");
        }
        /// <summary>
        /// Runs the top-document lookup up to twice when it throws StaleElementReferenceException.
        /// </summary>
        private IWebElement GetElementByCssSelector(WebDriverWait waitableDriver, string selector)
        {
            IWebElement element = null;
            RetryStale(() =>
                       {
                           element = WebDriverExtender.GetElementByCssSelector(waitableDriver, selector);
                       }, 2);
            return element;
        }
        /// <summary>
        /// count is passed straight to WebTestsHelper.Retry and limits how often the action is
        /// tried on StaleElementReferenceException; the default is 1.
        /// </summary>
        private void RetryStale(Action action, int count=1)
        {
            WebTestsHelper.Retry<StaleElementReferenceException>(action, count);
        }
		/// <summary>
		/// result keeps the last comparison between the two given strings made while
		/// Helpers.WaitUntil runs with the given wait, and that value is returned.
		/// </summary>
		private bool AssertUntilTextMatch(string actualText, string expectedText, int wait)
        {
			var result = false;
			Helpers.WaitUntil(() =>
			{
				return result = actualText == expectedText;
			}, wait);
			return result;
		}
	}
}
