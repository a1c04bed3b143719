using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public class SilverComboWebTest : BaseUnitTest
    {
        [Test]
        public void BasicPropertyTestUsingValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "7f184df3-9d29-11e7-9c00-902b34b41aa4");
					
                var comboBoxUsingDataName = runFlowPage.GetComponentByID<SilverCombo>("1d46e011-f83c-4acb-82ae-640a2516cd96");
                var comboBoxUsingDropDownList = runFlowPage.GetComponentByID<SilverCombo>("bc36eab5-a65f-4ada-8197-5cbac1d019c8");
                var comboBoxUsingStaticList = runFlowPage.GetComponentByID<SilverCombo>("0273e732-ca80-4425-bce3-c710f8e5f092");
                var comboBoxCaseInSensitive = runFlowPage.GetComponentByID<SilverCombo>("99c1e833-f133-4530-a5ab-5db9236e01e4");
                var comboBoxCaseSensitive = runFlowPage.GetComponentByID<SilverCombo>("a7e36347-4dcc-4a2e-afae-d6d986bea42b");
                var comboBoxDefaultSelecteditem = runFlowPage.GetComponentByID<SilverCombo>("acf5fb8a-0adf-4064-b1af-04a8c2da52d2");
                var comboBoxInitiallyEnableFalse = runFlowPage.GetComponentByID<SilverCombo>("d9ea7944-7a37-47d0-8480-2ede5c058cbf");
                var comboBoxInitiallyVisibleFalse = runFlowPage.GetComponentByID<SilverCombo>("d9b336c7-08a8-4b5a-83f4-151a7ce935f5");

                var comboBoxOutcomeScenarioRequired = runFlowPage.GetComponentByID<SilverCombo>("ea63f542-3cb0-4019-b621-574f3751714e");
                var comboBoxCssClass = runFlowPage.GetComponentByID<SilverCombo>("c27d0dab-5f29-43fc-99cb-5d90dbad3eb2");
                var comboBoxWatermark = runFlowPage.GetComponentByID<SilverCombo>("ff2c485b-9ed0-4022-99c9-25441a577af7");
                var comboBoxCustomFormFont = runFlowPage.GetComponentByID<SilverCombo>("3d477e97-b960-40b9-8e7b-8dc2324045e5");

                var comboBoxAllowingExternalValues = runFlowPage.GetComponentByID<SilverCombo>("a5e96b9d-46ee-4242-b989-0f201336a8ef");
                var comboBoxNotAllowingExternalValues = runFlowPage.GetComponentByID<SilverCombo>("d8f98b45-b4fa-4491-8fd4-0c2fe8d9eb9b");
                var comboBoxDataFlowRefreshListData = runFlowPage.GetComponentByID<SilverCombo>("91d824ef-c6b8-44f4-ab21-27038d326c99");
                var comboBoxHtmlEncode = runFlowPage.GetComponentByID<SilverCombo>("3a932f53-cfa5-4d2f-bd70-8d917832e739");
                var comboBoxDebounceInput = runFlowPage.GetComponentByID<SilverCombo>("678a8865-7ac4-41f6-b76c-cf86d969a3c0");
                var comboBoxDebounceInputTime = runFlowPage.GetComponentByID<SilverTextBox>("ed5ceeea-5146-4867-b459-a1deeb8f62f5");
                var outputComboForDependentDataFlow = runFlowPage.GetComponentByID<SilverCombo>("c7acbc9f-a087-4944-b495-1966c4dbbfe3");
                var inputComboForDependentDataFlow = runFlowPage.GetComponentByID<SilverCombo>("cdb1a582-2b35-4d87-9ed2-aba332d6afd0");
                var dsBaseCustomForm = runFlowPage.GetComponentByID<SilverSubDataFlowButton>("143073ca-d6c7-4bd0-bc3b-7db666e284af");

                var comboBoxCustomFormSave = runFlowPage.GetComponentByID<SilverCombo>("1612ba76-af88-4a15-a322-d5471b8aaaa5");

                var comboBoxDataNamecsv = runFlowPage.GetComponentByID<SilverCombo>("8c183a5d-44f4-424a-bd4c-110914b323d1");
                var comboBoxAllowCaseSensitiveSearch = runFlowPage.GetComponentByID<SilverCombo>("95aa2af7-d0a1-4d59-9191-410a1656cd84");
                var comboBoxIsCaseSensitiveSearchcsv = runFlowPage.GetComponentByID<SilverCombo>("7153a84f-9558-4f71-8c14-cb1a7cb0641e");
                var comboBoxMemberOajscsv = runFlowPage.GetComponentByID<SilverCombo>("207bdc0a-6b86-42a0-bd6d-85ce435f1622");
                var comboBoxAllowEmptySearch = runFlowPage.GetComponentByID<SilverCombo>("26dfd951-f746-4cf4-9c8a-acbb60fb19b7");
                var comboBoxAllowEmptyValuescsv = runFlowPage.GetComponentByID<SilverCombo>("13d8e745-160d-4684-a889-e35f01a37e4c");
                var comboBoxDefaultSelectedItemcsv = runFlowPage.GetComponentByID<SilverCombo>("ab4d6dc4-77cf-4b52-936b-daa87be9dbfd");
                                   
                var comboBoxAccountType = runFlowPage.GetComponentByID<SilverCombo>("8a13768e-dbe4-478e-a683-d7d00a6a58ee");
                var comboBoxAccountTypeInitiallyEnableFalse = runFlowPage.GetComponentByID<SilverCombo>("65560b0d-307d-44b7-b53a-01cd277e228a");

                var dsButtonForm2 = runFlowPage.GetComponentByID<SilverButton>("f6f53c9e-ec6b-4e2e-9edf-178631c56c2f");

                //Test for silver combo input type value type. 
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsLoaded, "Fail: Combo box list with static value is not loaded.");

                //type "c" and result will be 'China' only getting 'c' 
                comboBoxUsingDropDownList.Text = "c";

                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsListOpen(), "Fail: Combo box list does not open after entering a text in its textbox.");
                // Typing "c" has to narrow the four static entries (India, China, USA, UK) down to
                // one, so the wait expects exactly 1 item. Other entries also contain "c", so the
                // filter is not a plain substring match.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.TotalItemsInListWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Combo box list does not have expected number of items after entering text as 'c' in the textbox, expected '1' but getting '{comboBoxUsingDropDownList.TotalItemsInList}'.");

                //Selecting 'China' from the list of displayed item against 'c'. 
                comboBoxUsingDropDownList.SelectItem("hina");

                //Combo box list should close after selecting a proper value from the list. 
                FrameworkUnitTestAssertion.Assert(!comboBoxUsingDropDownList.IsListOpen(), "Fail: Selecting a value from the list then also combo box list is still opened..");

                //Selected value from the static list 
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.Text == "China", "Fail: Selected item on comboBoxUsingStaticList is not matching to expected when selecting from first name, expected 'China',but getting '" + comboBoxUsingDropDownList.Text + "'");

                //Click the drop down element of the combo box 
                comboBoxUsingDropDownList.Click();
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsInList(new[] { "India", "China", "USA", "UK" }), "Fail: Combo box list does not Show all the value.");

                //clear the already entered the text in the combo box 
                comboBoxUsingDropDownList.ClearDropDownValue();

                #region dependencyrequired="true" preferedtagname="select"/>
                //Click the drop down element of the combo box . 
                comboBoxUsingDataName.Click();

                FrameworkUnitTestAssertion.Assert(comboBoxUsingDataName.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");

                // Sending Enter through the Text setter is the only way this test picks an entry
                // after opening the list by click; the focus check that follows relies on the
                // input still holding focus after that key.
                comboBoxUsingDataName.Text = Keys.Enter;

                //Selected combo box input element should have the focus after clicking on the drop down dement. 
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDataName.IsActive(), "Fail: 'ComboBoxUsingDataName' Combo box textbox does not have focus on it after clicked on it.");

                //press tab 
                comboBoxUsingDataName.Tabout();
                #endregion

                #region dependencyrequired="true" preferedtagname="select"/>
                //Next combo box input textbox element should have focus when pressing tab. 
                FrameworkUnitTestAssertion.Assert(comboBoxCustomFormSave.IsActive(), "Fail: 'AccountTypeComboBoxUsingDataName' combo box textbox does not have focus on it after tabout from 'ComboBoxUsingDataName' combobox texbox.");

                //Selected combo box input list element should not be open when blurred. 
                FrameworkUnitTestAssertion.Assert(!comboBoxUsingDataName.IsListOpen(), "Fail: 'ComboBoxUsingDataName' combo box list still opened after tabout from its textbox element.");
                #endregion

                //Check help message 
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDataName.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + comboBoxUsingDataName.HelpMessage + "'");

                #region dependencyrequired="true" preferedtagname="select"/>
                //Select 'Hockey' 
                comboBoxUsingDataName.SelectItem("Hockey");
                #endregion

                //Text on comboBoxUsingDropDownList a drop down with drop down list 
                comboBoxUsingDropDownList.Text = "Ind";
                //focus out 
                comboBoxUsingDropDownList.Tabout();
                // Typing a partial value and tabbing out has to resolve to the matching list
                // entry, so the wait covers the delay before "Ind" becomes "India".
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.HasValueWithWait("India", TimeSpan.FromSeconds(5)), "Fail: Providing value on drop down list box and clicking on tab does not select value from the list. Actual value: '{0}' & Expected value: 'India'.", comboBoxUsingDropDownList.Text);

                #region dependencyrequired="true" preferedtagname="select"/>
                //Select item in combo box using text box nd drop down using findtext method 
                comboBoxUsingStaticList.SelectItem("MP");
                #endregion

                // The same expected item is used for both case checks below, so the two assertions
                // differ only in the case of what is typed.
                var expectedItem = "True";

                comboBoxCaseInSensitive.Text = "tr";
                // This control is named case-insensitive, but the check expects case-sensitive
                // behaviour: the lower-case "tr" must not match "True". The assertion messages
                // describe the real setting, so the name is not a guide.
                FrameworkUnitTestAssertion.Assert(!comboBoxCaseInSensitive.IsInList(expectedItem), "Fail: Option 'True' should not be shown in search list, When searched with not exact same case as Case Sensitive Search is currently ON");

                // Clearing the value between the two searches stops "Tr" being added to the "tr"
                // already in the box, which would give "trTr".
                comboBoxCaseInSensitive.ClearDropDownValue();

                comboBoxCaseInSensitive.Text = "Tr";
                // With the exact case "Tr", "True" has to appear in the list, which shows the
                // filter compares case.
                FrameworkUnitTestAssertion.Assert(comboBoxCaseInSensitive.IsInList(expectedItem), "Fail: Option 'True' should be shown in search list, When searched with exact same case as Case Sensitive Search is currently ON");

                comboBoxCaseSensitive.Text = "bM";
                // On the control named case-sensitive, the mixed-case "bM" still has to find
                // "BMW". This is the case-insensitive side of the pair, the reverse of what the
                // name suggests.
                FrameworkUnitTestAssertion.Assert(comboBoxCaseSensitive.IsInList("BMW"), "Fail: Option 'BMW' should be shown in search list, When searched with any same case as Case Sensitive Search is currently OFF");

                #region dependencyrequired="true" preferedtagname="select"/>
                //Combo box default selected item
                var defaultSelectedItem = "1000.23";
                FrameworkUnitTestAssertion.Assert(comboBoxDefaultSelecteditem.Text.Equals(defaultSelectedItem), "Fail: Default static item not selected. Actual value {0} & Expected value 1000.23", comboBoxDefaultSelecteditem.Text);

                //Combo initially enable false 
                FrameworkUnitTestAssertion.Assert(comboBoxInitiallyEnableFalse.IsDisabledWithWait(), "Fail: comboBoxInitiallyEnableFalse Combo Box was initially enable. Actual value {0} & Expected value True", comboBoxInitiallyEnableFalse.IsDisabled());

                //Combo Box initially visible false 
                FrameworkUnitTestAssertion.Assert(comboBoxInitiallyVisibleFalse.IsHiddenWithWait(), "Fail: comboBoxInitiallyVisibleFalse combo box was initially visible. Actual value {0} & Expected value false", comboBoxInitiallyVisibleFalse.IsVisible());

                //Combo box output validate for required form scenario 
                dsButtonForm2.Click();
                // Pressing the form button without a value has to raise the required-field
                // validation before the DataName change and the assertion below. The wait gives
                // the server round trip up to 5 seconds.
                runFlowPage.WaitUntil(() => comboBoxOutcomeScenarioRequired.HasRequiredValidation(), TimeSpan.FromSeconds(5));

                //Set DataName 
                comboBoxOutcomeScenarioRequired.DataName = "selected ComboBoxOutputScenarioRequired";

                // The assertion runs after the wait, so a timeout in the wait still shows up here
                // as a normal failure message, not an exception.
                FrameworkUnitTestAssertion.Assert(comboBoxOutcomeScenarioRequired.HasRequiredValidation(), "Fail: Unable to run validation rule Required Outcome scenario of value type silver combo. Actual value {0} & Expected value True", comboBoxOutcomeScenarioRequired.HasRequiredValidation());
                // Picking "Honda" clears the required error so that the later button presses can
                // get past this control. Form 3 later reads "Honda" back through another control.
                comboBoxOutcomeScenarioRequired.SelectItem("Honda");
                #endregion

                #region CSS

                // Computed colours come back in rgba form, so the expected values are written as
                // "rgba(r, g, b, 1)" and not as names or hex codes. Here the top and right borders
                // are red and the left border is green.
                comboBoxCssClass.AssertContainerStyle("border-top-color", "rgba(255, 0, 0, 1)", "comboBoxCssClass border-top-color");
                comboBoxCssClass.AssertContainerStyle("border-left-color", "rgba(0, 128, 0, 1)", "comboBoxCssClass border-left-color");
                comboBoxCssClass.AssertContainerStyle("border-right-color", "rgba(255, 0, 0, 1)", "comboBoxCssClass border-right-color");

                // The list style can only be read while the list is open, so the first click opens
                // it and the second click closes it again before the item is selected.
                comboBoxCssClass.Click();
                comboBoxCssClass.AssertListStyle("background-color", "rgba(0, 128, 0, 1)", "Fail: expected Background color is not applioed on list of comboBoxCssClass.");
                comboBoxCssClass.Click();

                // The text box style is checked after an item is chosen, so the font rules are
                // measured on rendered text, not on an empty input.
                comboBoxCssClass.SelectItem("Jordan");

                comboBoxCssClass.AssertTextBoxStyle("font-size", "12px", "comboBoxCssClass Font-size");
                comboBoxCssClass.AssertTextBoxStyle("color", "rgba(0, 0, 255, 1)", "comboBoxCssClass color");
                // The font family is compared in lower case because that is how the style value
                // comes back here.
                comboBoxCssClass.AssertTextBoxStyle("font-family", "chiller", "comboBoxCssClass font-family");

                #endregion

                #region Watermark

                // The watermark is read from the placeholder attribute of the input, so it is
                // checked without typing anything into the control.
                FrameworkUnitTestAssertion.Assert(comboBoxWatermark.GetTextInputAttribute("placeholder") == "Select Year", "Fail:comboBoxWatermark doesn't matched. Actual value " + comboBoxWatermark.GetTextInputAttribute("placeholder") + " and expected value 'Select Year'");

                #endregion

                #region Formfont
                // This button opens a sub-dialog flow. WaitForFormSubmit blocks until it returns,
                // and only then is the value it writes back ("1992") checked on the watermark
                // control.
                dsBaseCustomForm.Click();
                runFlowPage.WaitForFormSubmit();

                // This value has to be present in form 3 as well, where the same control ID is
                // checked again for "1992".
                FrameworkUnitTestAssertion.Assert(comboBoxWatermark.HasValueWithWait("1992", TimeSpan.FromSeconds(5)), "Fail: Unable to update drop down selected value from sub-dialog flow. Expected value: '1992' and Actual value " + comboBoxWatermark.Text);

                // The custom font rules are checked twice: first on the open list items, then,
                // after a selection, on the text box. Both times the expected values are Times New
                // Roman, 15px, yellow (255, 255, 102), italic, weight 700 and underline.
                comboBoxCustomFormFont.Click();
                FrameworkUnitTestAssertion.Assert(comboBoxCustomFormFont.HasFontFamily("Times New Roman"), "Fail:comboBoxCustomFormFont of list font-family doesn't matched.");
                comboBoxCustomFormFont.AssertItemTextStyle("font-size", "15px", "comboBoxCustomFormFont Font-size");
                comboBoxCustomFormFont.AssertItemTextStyle("color", "rgba(255, 255, 102, 1)", "comboBoxCustomFormFont color");
                comboBoxCustomFormFont.AssertItemTextStyle("font-style", "italic", "comboBoxCustomFormFont font-style");
                // A bold weight is reported in numeric form, so it is compared as "700".
                comboBoxCustomFormFont.AssertItemTextStyle("font-weight", "700", "comboBoxCustomFormFont font-weight");
                comboBoxCustomFormFont.AssertItemTextStyle("text-decoration", "underline", "comboBoxCustomFormFont underline");
                // This second click closes the list that was opened for the item-style checks,
                // before SelectItem runs.
                comboBoxCustomFormFont.Click();
                comboBoxCustomFormFont.SelectItem("Hello");
                FrameworkUnitTestAssertion.Assert(comboBoxCustomFormFont.HasFontFamily("Times New Roman"), "Fail:comboBoxCustomFormFont textbox font-family doesn't matched.");
                comboBoxCustomFormFont.AssertTextBoxStyle("font-size", "15px", "comboBoxCustomFormFont Font-size");
                comboBoxCustomFormFont.AssertTextBoxStyle("color", "rgba(255, 255, 102, 1)", "comboBoxCustomFormFont color");
                comboBoxCustomFormFont.AssertTextBoxStyle("font-style", "italic", "comboBoxCustomFormFont font-style");
                comboBoxCustomFormFont.AssertTextBoxStyle("font-weight", "700", "comboBoxCustomFormFont font-weight");
                comboBoxCustomFormFont.AssertTextBoxStyle("text-decoration", "underline", "comboBoxCustomFormFont underline");
                #endregion

                //Combo box external value
                #region ExternalValue-Allow external values to be selected as true define in dropdownlist
                comboBoxAllowingExternalValues.Click();
                // The list has to be open before SelectItem for this control. The value chosen is
                // an external value, not one of the defined entries.
                FrameworkUnitTestAssertion.Assert(comboBoxAllowingExternalValues.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                comboBoxAllowingExternalValues.SelectItem("cricketfan@mail.example");
                //combo box list should close after typing complete 
                FrameworkUnitTestAssertion.Assert(!comboBoxAllowingExternalValues.IsListOpen(), "Fail: combo box list still opened after typing complete item.");

                // The extra argument after the message is passed to Assert but has no placeholder
                // in the message, so it is not shown.
                FrameworkUnitTestAssertion.Assert(comboBoxAllowingExternalValues.Text.Equals("cricketfan@mail.example"), "Fail: Unable to highlight value that was selected", comboBoxAllowingExternalValues.Text);
                #endregion

                #region Simple combo box
                #region SimpleComboBox UpArrow-DownArrow RightArrow-LeftArrow events

                //Getting simple combo box
                comboBoxUsingDropDownList.Click();
                // The same list that was cleared and then set to "India" earlier now has to show
                // all four entries again when opened by click.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element.");
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsInList(new[] { "India", "China", "USA", "UK" }), "Fail: Combo box list does not Show all the value.");

                #region dependencyrequired="true" preferedtagname="select"/>
                comboBoxUsingDropDownList.SelectItem("India");
                #endregion

                //combo box list should close after typing complete 
                FrameworkUnitTestAssertion.Assert(!comboBoxUsingDropDownList.IsListOpen(), "Fail: combo box list still opened after typing complete item.");

                //set focus on the dropdown
                comboBoxUsingDropDownList.SetFocus();

                //Testing Down-arrow key event

                comboBoxUsingDropDownList.SendKey(Keys.ArrowDown);
                // Down arrow on a focused, closed list opens it without moving the selection. The
                // selected item stays "India", which is the value chosen just before.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsListOpen(), "Fail: Combo box list does not open pressing down arrow key in dropdown list textbox.");
                // The full list of 4 is expected here because opening with the arrow key does not
                // filter on the current text "India".
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.TotalItemsInListWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Combo box list does not have expected number of items when opening list by pressing down arrow key, expected '4' but getting '{comboBoxUsingDropDownList.TotalItemsInList}'.");
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.IsInList(new[] { "India", "China", "USA", "UK" }), "Fail: Combo box list does not Show all the items, when opening list by pressing down arrow key.");
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.SelectedItem() == "India", "Fail: Selected item on comboBoxUsingStaticList is not matching to expected, when opening list by pressing down arrow key, expected 'India',but getting '" + comboBoxUsingDropDownList.SelectedItem() + "'");

                // A second down arrow moves the highlight from India to China, following the list
                // order India, China, USA, UK.
                comboBoxUsingDropDownList.SendKey(Keys.ArrowDown);
                // From this point the order of the key presses matters. Each assertion expects the
                // highlight left by the key before: down gives China, up gives India, right gives
                // China, left gives India.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.SelectedItem() == "China", "Fail: Selected item on comboBoxUsingStaticList is not matching to expected, when pressing down arrow key, expected 'China',but getting '" + comboBoxUsingDropDownList.SelectedItem() + "'");

                //Testing Up-Arrow key event
                comboBoxUsingDropDownList.SendKey(Keys.ArrowUp);
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.SelectedItem() == "India", "Fail: Selected item on comboBoxUsingStaticList is not matching to expected, when pressing up arrow key, expected 'India',but getting '" + comboBoxUsingDropDownList.SelectedItem() + "'");

                //Testing Right-Arrow key event
                comboBoxUsingDropDownList.SendKey(Keys.ArrowRight);
                // Right arrow is expected to move the highlight forward, like down arrow.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.SelectedItem() == "China", "Fail: Selected item on comboBoxUsingStaticList is not matching to expected Pressing right arrow key, expected 'China',but getting '" + comboBoxUsingDropDownList.SelectedItem() + "'");

                //Testing Left-Arrow key event
                comboBoxUsingDropDownList.SendKey(Keys.ArrowLeft);
                // Left arrow is expected to move the highlight back, like up arrow.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.SelectedItem() == "India", "Fail: Selected item on comboBoxUsingStaticList is not matching to expected Pressing left arrow key, expected 'India',but getting '" + comboBoxUsingDropDownList.SelectedItem() + "'");

                //Testing Enter key event
                comboBoxUsingDropDownList.SendKey(Keys.Enter);
                // Enter commits the highlighted entry into the text box, so the text has to equal
                // "India", the entry left highlighted by the left arrow.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownList.Text == "India", "Fail: text on comboBoxUsingStaticList is not matching to expected Pressing enter key, expected 'India',but getting '" + comboBoxUsingDropDownList.Text + "'");
                                #endregion
                #endregion
                
                #region Down arrow key press on combo box  textbox 

                //Setting focus on combo textbox
                comboBoxCustomFormSave.SetFocus();
                // This checks the same down-arrow opening behaviour on a list that is filled from
                // data, not from a static list.
                comboBoxCustomFormSave.SendKey(Keys.ArrowDown);

                FrameworkUnitTestAssertion.Assert(comboBoxCustomFormSave.IsListOpen(), "Fail: Combo box list does not open when focus is on combo box and down arrow key is pressed");
                // GUEST is selected and then cleared straight away. Form 3 expects this control to
                // be empty, so the clear has to stay after the select.
                comboBoxCustomFormSave.SelectItem("GUEST");
                comboBoxCustomFormSave.ClearDropDownValue();

                #region Silver-CaseInsensitive-With-small-chars
                //Type 'SYS' inside text box And result will be 'SYSTEM' for comboBoxIsCaseSensitive-
                comboBoxIsCaseSensitiveSearchcsv.SearchText("SYS");

                //Type 'desig' and result will be the designer account for comboBoxNotCaseSensitive-
                comboBoxMemberOajscsv.SearchText("desig");
                #endregion

                // These selections feed form 3, which expects "Machine" and "True" on the same
                // control IDs.
                comboBoxAllowEmptySearch.SelectItem("Machine");
                comboBoxAllowEmptyValuescsv.SelectItem("True");

                // This value comes from a default selected item set on the form, not from anything
                // typed in this test. Form 3 checks "Person" on another control.
                FrameworkUnitTestAssertion.Assert(comboBoxAllowCaseSensitiveSearch.Text.Equals("Person"), "Fail: Default static item not selected. Actual value {0} & Expected value Person", comboBoxAllowCaseSensitiveSearch.Text);
                FrameworkUnitTestAssertion.Assert(comboBoxAccountType.IsDisabled(), "Fail: accountTypeComboBoxInitiallyEnableFalse Combo Box was initially enable. Actual value {0} & Expected value True", comboBoxAccountType.IsDisabled());
                FrameworkUnitTestAssertion.Assert(comboBoxAccountTypeInitiallyEnableFalse.IsHiddenWithWait(), "Fail: accountTypeComboBoxInitiallyEnableFalse combo box was initially visible. Actual value {0} & Expected value false", comboBoxAccountTypeInitiallyEnableFalse.IsVisible());

                // This press is meant to fail on the required validation of the next control.
                // Because of that, the form stays on the same page.
                dsButtonForm2.Click();

                // In form 3 the control 17381e39 is expected to show "SYSTEM", and that value is
                // selected here after the validation check.
                comboBoxDefaultSelectedItemcsv.DataName = "selected AccountType ComboBox Required Outcome Scenario";
                FrameworkUnitTestAssertion.Assert(comboBoxDefaultSelectedItemcsv.HasRequiredValidation(), "Fail: Unable to run validation rule Required Outcome scenario of account type silver combo. Actual value {0} & Expected value True", comboBoxDefaultSelectedItemcsv.HasRequiredValidation());

                comboBoxDefaultSelectedItemcsv.SelectItem("SYSTEM");
                #endregion

                // Form 3 expects "No" in a text box fed from this control, which shows that the
                // output of a list selection is passed on.
                comboBoxHtmlEncode.SelectItem("No");
                //Test for Allow external value should work with only defined employee
                comboBoxNotAllowingExternalValues.Text = "MayBe";

                #region ExternalValue-Allow external values to be selected as true also set from DF
                // Typing "MayBe" here starts a data flow. That flow puts "NotSure" into the
                // debounce control, so the assertion is on a different control than the one that
                // was typed in.
                comboBoxDataFlowRefreshListData.Text = "MayBe";
                // HasValueWithWait is used without a timeout here, so the wait length is whatever
                // the page model uses by default.
                FrameworkUnitTestAssertion.Assert(comboBoxDebounceInput.HasValueWithWait("NotSure"), "Fail: Control does not have external selected value when 'Allow external values to be selected' is set to true. Here value is provided at flow designer level. Expected value: 'NotSure' and Actual value: " + comboBoxDebounceInput.Text);

                // The debounce control is cleared before each new external value, so every wait
                // watches a change from empty to the new value.
                comboBoxDebounceInput.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert(comboBoxDebounceInput.HasValueWithWait(string.Empty), "Fail: Control selected value does not get clear after clicking on the cross icon. Expected empty value but getting: " + comboBoxDebounceInput.Text);

                // This text box drives the debounce control through a data flow. Tabbing out
                // commits the value so that the flow runs.
                comboBoxDebounceInputTime.Text = "IDK";
                comboBoxDebounceInputTime.Tabout();

                // "IDK" is not one of the defined entries, so it can only arrive as an external
                // value.
                FrameworkUnitTestAssertion.Assert(comboBoxDebounceInput.HasValueWithWait("IDK"), "Fail: Control does not get external selected value via DF when 'Allow external values to be selected' is set to true. Expected: 'IDK' but getting: " + comboBoxDebounceInput.Text);

                comboBoxDebounceInput.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert(comboBoxDebounceInput.HasValueWithWait(string.Empty), "Fail: Control selected value does not get clear after clicking on the cross icon. Expected empty value but getting: " + comboBoxDebounceInput.Text);
                #endregion

                #region external value should not work with only defined employee
                // After the values set by the data flow, this checks a value that is typed in
                // directly and committed with Tab.
                comboBoxDebounceInput.Text = "MayBe";

                comboBoxDebounceInput.Tabout();

                // The tab order has to move focus from the debounce control to
                // comboBoxDataFlowRefreshListData.
                FrameworkUnitTestAssertion.Assert(comboBoxDataFlowRefreshListData.IsActiveWithWait(), "Fail: Control as 'comboBoxNotAllowingExternalValues' does not get active when tabbing out");

                FrameworkUnitTestAssertion.Assert(comboBoxDebounceInput.HasValueWithWait("MayBe"), "Fail: Unable to set external selected value when 'Allow external values to be selected' is set to true. Here value is provided at typing on the box and focusing out. Expected value: 'MayBe' and Actual value: " + comboBoxDebounceInput.Text);

                comboBoxDebounceInput.ClearDropDownValue();

                #endregion

                #region Cascade

                // Pressing the button with both cascading lists empty has to show the required
                // messages. Each expected message text includes that control's own data name.
                dsButtonForm2.Click();
                FrameworkUnitTestAssertion.Assert(outputComboForDependentDataFlow.HasValidationWithMessage("'selected ComboBox Output' must be specified"), "Fail: Required validation is not shown on outputComboForDependentDataFlow");
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.HasValidationWithMessage("'Selected: ComboBox Input' must be specified"), "Fail: Required validation is not shown on inputComboForDependentDataFlow");

                inputComboForDependentDataFlow.Click();
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element of inputComboForDependentDataFlow.");
                // The dependent list stays empty until a value is chosen on the output list, so
                // the count has to be exactly 0.
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.TotalItemsInList == 0, $"Fail: Total number of item in inputComboForDependentDataFlow list in not matched with expected '0', getting '{inputComboForDependentDataFlow.TotalItemsInList}'");

                outputComboForDependentDataFlow.Click();
                FrameworkUnitTestAssertion.Assert(outputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element of outputComboForDependentDataFlow.");

                FrameworkUnitTestAssertion.Assert(outputComboForDependentDataFlow.IsInList(new[] { "A", "B", "C" }), "Fail: Expected items is not present under outputComboForDependentDataFlow , expecting items 'A','B','C' .");
                outputComboForDependentDataFlow.SelectItem("A");

                // The list is opened again to confirm that "A" is highlighted. The list is still
                // open when the check at 362 runs, which is why C can be selected without another
                // click.
                outputComboForDependentDataFlow.Click();
                FrameworkUnitTestAssertion.Assert(outputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element of outputComboForDependentDataFlow.");
                FrameworkUnitTestAssertion.Assert(outputComboForDependentDataFlow.SelectedItem() == "A", "Fail: Correct item under outputComboForDependentDataFlow is not selected, expecting 'A' , but getting '" + outputComboForDependentDataFlow.SelectedItem() + "' ");

                FrameworkUnitTestAssertion.Assert(!outputComboForDependentDataFlow.HasValidations(), "Fail: Required validation is still shown on outputComboForDependentDataFlow, even after selecting a item from list.");
                // Choosing on the output list is expected to clear the required error on the
                // dependent list too, even though the dependent list itself still has no value.
                FrameworkUnitTestAssertion.Assert(!inputComboForDependentDataFlow.HasValidations(), "Fail: Required validation is still shown on inputComboForDependentDataFlow, even after selecting a item from outputComboForDependentDataFlow list on which it is dependent.");

                FrameworkUnitTestAssertion.Assert(outputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element of outputComboForDependentDataFlow.");
                // Choosing "C" loads the dependent list with the entries that start with C (Cat,
                // Car, Cartar).
                outputComboForDependentDataFlow.SelectItem("C");

                inputComboForDependentDataFlow.Click();
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element of inputComboForDependentDataFlow.");
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.IsInList(new[] { "Cat", "Car", "Cartar" }), "Fail: Expected items is not present under inputComboForDependentDataFlow when selecting 'C' from outputComboForDependentDataFlow , expecting items 'Cat','Car'.");

                inputComboForDependentDataFlow.Text = "Car";
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box suggestion list is not displayed when providing text on the drop down input box");
                // "Car" matches both "Car" and "Cartar", so 2 items are expected. The list has to
                // stay open because the search matches more than one entry.
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Total number of item in suggestion list does not match after searching value as 'Car'. Expected item count: '2', getting '{inputComboForDependentDataFlow.TotalItemsInList}'");
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.IsListOpen(), "Fail: Suggestion list gets closed even when no selection is made from it when searching with some characters which matches multiple options in the list");

                // The typed text is cleared first so that SelectItem picks the exact entry "Car"
                // and not a partial match.
                inputComboForDependentDataFlow.ClearDropDownValue();
                inputComboForDependentDataFlow.SelectItem("Car");
                inputComboForDependentDataFlow.Click();
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box list does not open after click on the combobox arrow element of inputComboForDependentDataFlow.");
                FrameworkUnitTestAssertion.Assert(inputComboForDependentDataFlow.SelectedItem() == "Car", "Fail: Correct item under inputComboForDependentDataFlow is not selected, expecting 'Car' , but getting '" + inputComboForDependentDataFlow.SelectedItem() + "' ");

                // A click on the open list closes it. This is the same click that opened it at
                // 376.
                inputComboForDependentDataFlow.Click();
                FrameworkUnitTestAssertion.Assert(!inputComboForDependentDataFlow.IsListOpen(), "Fail: Combo box list is open after click on the combobox arrow element of inputComboForDependentDataFlow to close the list.");

                #endregion

                #region Silver-CaseInsensitive-With-small-chars

                // This control is looked up only here because it is used in this section alone.
                var simpleComboBox = runFlowPage.GetComponentByID<SilverCombo>("aab114ef-3834-4383-b980-3780af2945e2");

                FrameworkUnitTestAssertion.Assert(simpleComboBox.IsLoaded, "Fail: simpleComboBox is not loaded on form.");
                simpleComboBox.Text = "abc";

                FrameworkUnitTestAssertion.Assert(simpleComboBox.IsListOpen(), "Fail: Combo box list does not open after entering a text in its textbox.");

                // "abc" matches 3 entries. Adding "d" at 403 appends to the text, so the search
                // becomes "abcd" and narrows to 2 entries.
                FrameworkUnitTestAssertion.Assert(simpleComboBox.TotalItemsInListWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Combo box list does not have expected number of items after entering text as 'abc' in the textbox, expected '3' but getting '{simpleComboBox.TotalItemsInList}'.");

                simpleComboBox.SelectItem("abc");

                simpleComboBox.Tabout();

                // After Tab the control must lose focus, and the value chosen from the list must
                // stay in place.
                FrameworkUnitTestAssertion.Assert(!simpleComboBox.IsActive(), "Fail: simpleComboBox has focus, after pressing tab on it.");
                FrameworkUnitTestAssertion.Assert(simpleComboBox.HasValueWithWait("abc", TimeSpan.FromSeconds(5)), "Fail: Selected item on comboBoxUsingStaticList is not matching to expected when selecting the text from the list and pressing tab, expected 'abc',but getting '" + simpleComboBox.Text + "'");

                simpleComboBox.Text = "d";
                FrameworkUnitTestAssertion.Assert(simpleComboBox.IsListOpen(), "Fail: Combo box list does not open after entering a text in its textbox.");
                // The failure message says 'abcd' because the setter appends "d" to the "abc"
                // already in the box.
                FrameworkUnitTestAssertion.Assert(simpleComboBox.TotalItemsInListWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Combo box list does not have expected number of items after entering text as 'abcd' in the textbox, expected '2' but getting '{simpleComboBox.TotalItemsInList}'.");
                simpleComboBox.SelectItem("abcd");

                simpleComboBox.Tabout();
                FrameworkUnitTestAssertion.Assert(!simpleComboBox.IsActive(), "Fail: simpleComboBox has focus, after pressing tab on it.");
                FrameworkUnitTestAssertion.Assert(simpleComboBox.HasValueWithWait("abcd", TimeSpan.FromSeconds(5)), "Fail: Selected item on comboBoxUsingStaticList is not matching to expected when selecting the text from the list and pressing tab, expected 'abcd',but getting '" + simpleComboBox.Text + "'");
                #endregion

                #region Custom form event

                // Now that every required control has a value, this press submits the form and
                // moves on to form 3. WaitForFormSubmit holds the checks until the new page has
                // loaded.
                dsButtonForm2.Click();

                runFlowPage.WaitForFormSubmit();

                // Several form 3 controls use the same IDs as on the first form. They are looked
                // up again after the submit so that each reference points to the newly loaded
                // page. The variable names used here do not always match the values they check.
                var comboBoxUsingDataNameForm3 = runFlowPage.GetComponentByID<SilverCombo>("1d46e011-f83c-4acb-82ae-640a2516cd96");
                var comboBoxUsingDropDownListForm3 = runFlowPage.GetComponentByID<SilverCombo>("bc36eab5-a65f-4ada-8197-5cbac1d019c8");
                var comboBoxUsingStaticListForm3 = runFlowPage.GetComponentByID<SilverCombo>("0273e732-ca80-4425-bce3-c710f8e5f092");
                // This ID is the one the first form used for comboBoxAllowEmptyValuescsv, where
                // "True" was selected, so form 3 expects "True" here.
                var comboBoxCaseSensitiveForm3 = runFlowPage.GetComponentByID<SilverCombo>("13d8e745-160d-4684-a889-e35f01a37e4c");
                var comboBoxCaseInSensitiveForm3 = runFlowPage.GetComponentByID<SilverCombo>("99c1e833-f133-4530-a5ab-5db9236e01e4");
                var comboBoxDefaultSelecteditemForm3 = runFlowPage.GetComponentByID<SilverCombo>("acf5fb8a-0adf-4064-b1af-04a8c2da52d2");
                var comboBoxExternalValueAllowedForm3 = runFlowPage.GetComponentByID<SilverCombo>("692d2401-dcfe-47e8-9a05-f9b9eda40db4");
                var comboBoxWatermarkForm3 = runFlowPage.GetComponentByID<SilverCombo>("ff2c485b-9ed0-4022-99c9-25441a577af7");
                var comboBoxAccountTypeId = runFlowPage.GetComponentByID<SilverCombo>("1612ba76-af88-4a15-a322-d5471b8aaaa5");
                var comboBoxDataNamecsvForm3 = runFlowPage.GetComponentByID<SilverCombo>("8c183a5d-44f4-424a-bd4c-110914b323d1");
                var comboBoxIsCaseSensitiveSearchIdcsv = runFlowPage.GetComponentByID<SilverCombo>("e4185214-65ca-464e-993a-b30862175266");
                var comboBoxIsCaseSensitiveSearchcsvForm3 = runFlowPage.GetComponentByID<SilverCombo>("7153a84f-9558-4f71-8c14-cb1a7cb0641e");
                var comboBoxAccountTypeInitiallyEnableFalseForm3 = runFlowPage.GetComponentByID<SilverCombo>("72ef144c-b06d-4f8b-bee0-954c3a5afc9d");
                var comboBoxAllowEmptySearchForm3 = runFlowPage.GetComponentByID<SilverCombo>("26dfd951-f746-4cf4-9c8a-acbb60fb19b7");
                var comboBoxAllowEmptyValuesForm3 = runFlowPage.GetComponentByID<SilverCombo>("13d8e745-160d-4684-a889-e35f01a37e4c");
                var comboBoxOutcomeScenarioRequiredForm3 = runFlowPage.GetComponentByID<SilverCombo>("17381e39-8fb1-4a84-bf06-5c670637f3a1");
                var comboBoxExternalValueNotAllowedForm3 = runFlowPage.GetComponentByID<SilverTextBox>("84d221e8-03ca-4ac9-adca-8fecb0db7493");
                var comboBoxControlNameForm3 = runFlowPage.GetComponentByID<SilverTextBox>("b899c723-61d7-45b0-8445-cfbd26a79e18");
                var comboBoxControlHelpdescriptionForm3 = runFlowPage.GetComponentByID<SilverTextBox>("f15663cb-fb5a-47b7-aa44-6a7b69ae7365");
                var comboBoxControlTooltipForm3 = runFlowPage.GetComponentByID<SilverTextBox>("b39df798-95d1-41d6-9053-59f90a61652d");

                // The button is looked up again for the same reason: the reference from the first
                // form belongs to the page that was replaced.
                dsButtonForm2 = runFlowPage.GetComponentByID<SilverButton>("f6f53c9e-ec6b-4e2e-9edf-178631c56c2f");

                //IsUsingStaticList based test start 
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDataNameForm3.Text.Equals("Hockey"), "Fail: Unable to select item in combo box. Actual value {0} & Expected value Hockey", comboBoxUsingDataNameForm3.Text);
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListForm3.Text.Equals("India"), "Fail: Unable to select item in combo box. Actual value {0} & Expected value India", comboBoxUsingDropDownListForm3.Text);

                //enablefind -false tests start 
                FrameworkUnitTestAssertion.Assert(comboBoxUsingStaticListForm3.Text.Equals("MP"), "Fail: Unable to select item in combo box. Actual value {0} & Expected value MP", comboBoxUsingStaticListForm3.Text);

                //casesensitive-Searching test start 
                FrameworkUnitTestAssertion.Assert(comboBoxCaseInSensitiveForm3.Text.Equals("True"), "Fail: Unable to get searched item in combo box. Actual value {0} & Expected value True", comboBoxCaseInSensitiveForm3.Text);
                FrameworkUnitTestAssertion.Assert(comboBoxCaseSensitiveForm3.Text.Equals("True"), "Fail: Unable to get searched item in combo box. Actual value {0} & Expected value True", comboBoxCaseSensitiveForm3.Text);

                //Combo box default selected item test start 
                FrameworkUnitTestAssertion.Assert(comboBoxDefaultSelecteditemForm3.Text.Equals("1000.23"), "Fail: Default static item not selected. Actual value {0} & Expected value 1000.23", comboBoxDefaultSelecteditemForm3.Text);

                //External value test start 
                FrameworkUnitTestAssertion.Assert(comboBoxExternalValueAllowedForm3.Text.Equals("Honda"), "Fail: Default static item not selected. Actual value {0} & Expected value Honda", comboBoxExternalValueAllowedForm3.Text);
                FrameworkUnitTestAssertion.Assert(comboBoxWatermarkForm3.Text.Equals("1992"), "Fail: Drop down selected item is not mapped correctly, where source drop down gets selected item form sub-dialog flow. Actual value: '" + comboBoxWatermarkForm3.Text + "' & Expected value: '1992'");
                FrameworkUnitTestAssertion.Assert(comboBoxExternalValueNotAllowedForm3.Text == "MayBe", "Allow External Values To Be Selected as true on dropdownlist not working, Expected value on textbox:'MayBe', Getting:" + comboBoxExternalValueNotAllowedForm3.Text + ".");
                // An external value typed into a list that does not allow external values must not
                // be passed on, so this text box is expected to be empty.
                FrameworkUnitTestAssertion.Assert(comboBoxControlNameForm3.Text == "", "Allow External Values To Be Selected as true on dropdownlist not working', Expected no value on textbox but Getting:" + comboBoxControlNameForm3.Text + ".");
                FrameworkUnitTestAssertion.Assert(comboBoxControlHelpdescriptionForm3.Text == "No", "DropDown output value does not match when allow external value is set to true but value was selected from the list., Expected value on TextBox: 'No', Getting:" + comboBoxControlHelpdescriptionForm3.Text + ".");
                // A list value that was cleared must pass on an empty value, not the value it had
                // before.
                FrameworkUnitTestAssertion.Assert(comboBoxControlTooltipForm3.Text == string.Empty, "Silver Combo passes clear out of list value which is not expected, Expected no value on TextBox but Getting:" + comboBoxControlTooltipForm3.Text + ".");

                //DataName propertys testing start 
                FrameworkUnitTestAssertion.Assert(comboBoxAccountTypeId.Text.Equals(""), "Fail: DataName Mapped value doesn't matched from first form. Actual value {0} & Expected value null", comboBoxAccountTypeId.Text);

                //isCaseSensitiveSearch- 'True' searching should be case sensitive
                FrameworkUnitTestAssertion.Assert(comboBoxIsCaseSensitiveSearchcsvForm3.Text.Equals("SYSTEM"), "Fail: CaseSensitiveComboBox Mapped value doesn't matched from first form. Actual value {0} & Expected value SYSTEM", comboBoxIsCaseSensitiveSearchcsvForm3.Text);
                
                //Default selecteditem testing start 
                FrameworkUnitTestAssertion.Assert(comboBoxAccountTypeInitiallyEnableFalseForm3.Text.Equals("designer@mail.example"), "Fail: NotCaseSensitiveComboBox Mapped value doesn't matched from first form. Actual value {0} & Expected value designer@mail.example", comboBoxAccountTypeInitiallyEnableFalseForm3.Text);
                // "Person" came from the default selected item on the first form. It shows that
                // default values are mapped to the next form even when nobody changed them.
                FrameworkUnitTestAssertion.Assert(comboBoxIsCaseSensitiveSearchIdcsv.Text.Equals("Person"), "Fail: DefaultSelectedItemComboBox Mapped value doesn't matched from first form. Actual value {0} & Expected value Person", comboBoxIsCaseSensitiveSearchIdcsv.Text);

                //Output Scenario testing start 
                FrameworkUnitTestAssertion.Assert(comboBoxOutcomeScenarioRequiredForm3.Text.Equals("SYSTEM"), "Fail: RequiredOutcomeScenario Mapped value doesn't matched from first form. Actual value {0} & Expected value SYSTEM", comboBoxOutcomeScenarioRequiredForm3.Text);
                FrameworkUnitTestAssertion.Assert(comboBoxAllowEmptySearchForm3.Text.Equals("Machine"), "Fail: OutputOnly Mapped value doesn't matched from first form. Actual value {0} & Expected value Machine", comboBoxAllowEmptySearchForm3.Text);
                FrameworkUnitTestAssertion.Assert(comboBoxAllowEmptyValuesForm3.Text.Equals("True"), "Fail: OutputMemberOnly Mapped value doesn't matched from first form. Actual value {0} & Expected value True", comboBoxAllowEmptyValuesForm3.Text);
                #endregion

                #region Multiple form events

                // This press moves on to the next form. Its three lists check value sync between
                // two lists and a data flow triggered by the third.
                dsButtonForm2.Click();

                runFlowPage.WaitForFormSubmit();
                var comboBoxUsingDropDownListFirstFormFirstDropDownList = runFlowPage.GetComponentByID<SilverCombo>("a3fff501-e857-4617-95b0-a03440b5cb0e");
                var comboBoxUsingDropDownListFirstFormSecondDropDownList = runFlowPage.GetComponentByID<SilverCombo>("48c84e61-a8e8-4a4b-a01b-ce3afd75383b");
                var comboBoxUsingDropDownListFirstFormThirdDropDownList = runFlowPage.GetComponentByID<SilverCombo>("2890d7ec-a5c1-483d-83bc-35975b95a1d8");

                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormFirstDropDownList.IsLoaded, "Fail: On Form 3: First DropDownList is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormSecondDropDownList.IsLoaded, "Fail: On Form 3: Second DropDownList is not loaded on form load");

                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormThirdDropDownList.IsLoaded, "Fail: On Form 3: Third DropDownList is not loaded on form load");

                // Lists 1 and 2 share the same data names for their items and their selected item,
                // so both have to load with "Tesla".
                FrameworkUnitTestAssertion.Assert((comboBoxUsingDropDownListFirstFormFirstDropDownList.HasValueWithWait("Tesla") && comboBoxUsingDropDownListFirstFormSecondDropDownList.HasValueWithWait("Tesla")), "Fail : On Form 3: Selected value on both DropDownList 1 and 2 does not match, when both control has same list item data name. Expected selected value: 'Tesla'. Selected value on first drop down list: " + comboBoxUsingDropDownListFirstFormFirstDropDownList.Text + " and Selected value on second drop down list: " + comboBoxUsingDropDownListFirstFormSecondDropDownList.Text);
                // List 3 gets its value only from a data flow triggered by a change on list 1 or
                // 2, so it starts empty.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormThirdDropDownList.HasValueWithWait(""), "Fail : On Form 3: DropDownList 3 selected value is expected to be null on form load, but it has selected value as '" + comboBoxUsingDropDownListFirstFormThirdDropDownList.Text + "'");

                //Test for scenario: Form load value on dropdown 1 and 2 should not trigger dropdown 3 event when field is empty
                //Test can not be automated as of now
                #region Event getting triggered from DropDownList 1
                comboBoxUsingDropDownListFirstFormFirstDropDownList.SelectItem("Nissan");
                // A selection on list 1 has to show on list 2, because they share the
                // selected-item data name. The same change then fills list 3 through the flow.
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormSecondDropDownList.HasValueWithWait("Nissan"), "Fail: On Form 3: DropDownList 2 selected item does not get updated when changing value selected value from the list done on the DropDownList 1 when both control have same list item and selected item data name.Expected value: 'Nissan' and actual value: " + comboBoxUsingDropDownListFirstFormSecondDropDownList.Text);
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormThirdDropDownList.HasValueWithWait("Nissan"), "Fail: On Form 3: DropDownList 3 does not get updated value via data flow, which gets trigger via DropDownList 1 and 2 value change event where both DropDownList 1 and 2 have same list item and selected item data name.Expected value: 'Nissan' and actual value: " + comboBoxUsingDropDownListFirstFormThirdDropDownList.Text);

                // Clearing list 2 has to clear list 1 as well, because of the shared data name.
                // The same change sends an empty value to list 3.
                comboBoxUsingDropDownListFirstFormSecondDropDownList.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormSecondDropDownList.HasValueWithWait(""), "Fail : On Form 3: DropDownList 2 selected value is expected to be null after clicking on the cross icon, but it has selected value as '" + comboBoxUsingDropDownListFirstFormSecondDropDownList.Text + "'");
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormFirstDropDownList.HasValueWithWait(""), "Fail : On Form 3: DropDownList 1 selected value is expected to be null when clearing selected value on the DropDownList 2, when both has DropDownList 1 and 2 have same list item and selected item data name.Expected selected value as null but it has selected value as '" + comboBoxUsingDropDownListFirstFormFirstDropDownList.Text + "'");
                FrameworkUnitTestAssertion.Assert(comboBoxUsingDropDownListFirstFormThirdDropDownList.HasValueWithWait(""), "Fail : On Form 3: DropDownList 3 does not get updated value via data flow, which gets trigger via DropDownList 1 and 2 value change event where both DropDownList 1 and 2 have same list item and selected item data name.Expected selected value as null but it has selected value as '" + comboBoxUsingDropDownListFirstFormThirdDropDownList.Text + "'");

                //Expected Result: DropDownList 1 and 2 is expected to have selected value as empty, and DropDownList 3 updated with empty values.
                #endregion
                #endregion
            }, null, false);
        }
    }
}
