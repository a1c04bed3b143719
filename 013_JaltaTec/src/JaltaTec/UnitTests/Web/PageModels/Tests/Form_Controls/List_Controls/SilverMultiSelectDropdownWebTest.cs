/*
 * Drives a browser through two flow forms built from multi-select dropdowns and checks their
 * behavior end to end. Each test runs inside WebTestRunner.RunTest, opens a RunFlowPage by flow ID
 * and looks up controls by component ID. It then types into search boxes, selects and removes
 * items, and reads back text, list contents, validation messages, enabled state and visibility. A
 * shared button is clicked more than once: first while a required dropdown is still empty, so
 * validation appears, and then after it is filled, to submit. After WaitForFormSubmit returns, the
 * components are looked up again and the test checks which selections are shown after the submit.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverMultiSelectDropdownWebTest : BaseUnitTest
    {
        /// <summary>
        /// Test Validations, Labels, HelpMessage
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest hands the lambda its driver, and every browser step below runs through that
            // driver inside this single callback.
            WebTestRunner.RunTest((driver) =>
            {
                // The string is the flow identifier the page opens. Every GetComponentByID call
                // below resolves controls inside this one page instance.
                RunFlowPage page = new RunFlowPage(driver, "172f85f1-a411-11e7-9c02-902b34b41aa4");
                // Each lookup is typed by the generic argument, so a SilverMultiSelectDropdown ID
                // must not be fetched as a SilverButton or the reverse. The same IDs are looked up
                // again after the submit.
                SilverMultiSelectDropdown silverMultiSelectDropdownUsingDataName = page.GetComponentByID<SilverMultiSelectDropdown>("e1ce387a-f13e-4333-bf2e-64a6b7ddf018");
                SilverMultiSelectDropdown silverMultiSelectDropdownStaticList = page.GetComponentByID<SilverMultiSelectDropdown>("3138d9fc-82e0-4a38-82cb-e2ee018ed7db");
                SilverMultiSelectDropdown silverMultiSelectDropdownIntegerType = page.GetComponentByID<SilverMultiSelectDropdown>("7fabd78b-ce83-4300-a48a-f2c59859092e");
                SilverMultiSelectDropdown silverMultiSelectDropdownOutputOnly = page.GetComponentByID<SilverMultiSelectDropdown>("8e53abb7-6626-4ac7-9905-38a2ccce2892");
                SilverMultiSelectDropdown silverMultiSelectDropdownRequiredOutcomeScenarios = page.GetComponentByID<SilverMultiSelectDropdown>("6e98accd-e0f1-4b9f-9938-15ca2f03ab1e");
                SilverMultiSelectDropdown silverMultiSelectDropdownInitiallyEnableFalse = page.GetComponentByID<SilverMultiSelectDropdown>("58fc4900-5ef5-4cbb-922d-193b5aeb8e31");
                SilverMultiSelectDropdown silverMultiSelectDropdownInitiallyVisibleFalse = page.GetComponentByID<SilverMultiSelectDropdown>("3a3451bc-0f54-4d9b-9798-abbb5f3e99c0");
                SilverMultiSelectDropdown silverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue = page.GetComponentByID<SilverMultiSelectDropdown>("23b0fb7c-b15d-4e05-ab8e-02794dcae5a9");
                SilverMultiSelectDropdown silverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse = page.GetComponentByID<SilverMultiSelectDropdown>("d00bd168-9809-4201-9ccf-3cbb3981d80e");
                SilverMultiSelectDropdown silverMultiSelectDropdownStaticWithDefaultSelectedItem = page.GetComponentByID<SilverMultiSelectDropdown>("44168d33-f309-40ba-b3c4-aedad756df2e");
                SilverMultiSelectDropdown silverMultiSelectDropdownStaticWithDefaultSelectedItemWithSpecialCharacters = page.GetComponentByID<SilverMultiSelectDropdown>("7193290e-5291-4345-b304-5c49731242d1");
                // This button is clicked several times in the test. The first click raises
                // required validation, the second rechecks validation after other dropdowns are
                // filled, and the third submits once the required dropdown has a value.
                SilverButton silverButtonDynamicProperties = page.GetComponentByID<SilverButton>("b80fee7c-818a-456a-913b-6e2ec0a3129d");

                // These load checks run before any interaction, so a control that failed to render
                // makes the test fail here rather than at a later, less clear step.
                FrameworkUnitTestAssertion.Assert(silverButtonDynamicProperties.IsLoaded, "Fail: SilverButton does not load on the form");
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsLoaded, "Fail: SilverMultiSelectDropdown which has help message applied on it does not load on the form");

                // Compares the rendered help text with the shared constant. The failure message
                // includes both strings, so a mismatch shows in the test output.
                FrameworkUnitTestAssertion.Assert((silverMultiSelectDropdownUsingDataName.HelpMessage == WebTestConstants.HelpMessage), "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + silverMultiSelectDropdownUsingDataName.HelpMessage + "'");

                //validating Required Message
                silverButtonDynamicProperties.Click();
                // Nothing is selected yet when the button is clicked, so the data-name dropdown is
                // expected to show its overridden required message rather than the default
                // wording.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");

                // This Click opens the list so IsInList can see an item whose text is full of
                // quotes, backslashes, braces and other punctuation. The long literal has to match
                // that item's text exactly.
                silverMultiSelectDropdownStaticWithDefaultSelectedItemWithSpecialCharacters.Click();
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownStaticWithDefaultSelectedItemWithSpecialCharacters.IsInList(new string[] { "Automation", "Testing\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,/*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,/*-+." }), "Fail: MultiSelectDropDownList does not has items whose text contains special characters.");
                // The second Click pairs with the one above, so this list is not left open while
                // the next steps type into a different dropdown.
                silverMultiSelectDropdownStaticWithDefaultSelectedItemWithSpecialCharacters.Click();

                //case sensitively
                silverMultiSelectDropdownUsingDataName.Text = "M";
                // Searching "M" expects three items, and one of them contains only a lowercase
                // "m". This shows the data-name dropdown filters without regard to case.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsInList(new string[] { "BMW", "Maruti", "lamborghini" }), "Fail: 'BMW, Maruti, lamborghini' items does not visible in the list of multi select drop down.");
                // Clears the search, and the next assertion expects an empty Text. The same "M"
                // search is then repeated to show that filtering still works after a clear.
                silverMultiSelectDropdownUsingDataName.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert((silverMultiSelectDropdownUsingDataName.Text == string.Empty), "Fail: Search item in the multi select drop down input element still visible even after clear it by clicking on cross icon.");
                silverMultiSelectDropdownUsingDataName.Text = "M";
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsInList(new string[] { "BMW", "Maruti", "lamborghini" }), "Fail: 'BMW, Maruti, lamborghini' items does not visible in the list of multi select drop down.");

                // Selecting from the filtered list is expected to empty the search box and raise
                // the selected count to 1. Both are asserted next.
                silverMultiSelectDropdownUsingDataName.SelectItems(new string[] { "BMW" });
                FrameworkUnitTestAssertion.Assert((silverMultiSelectDropdownUsingDataName.Text == string.Empty), "Fail: Search item in the multi select drop down input element still visible even after clear it by clicking on cross icon.");
                // The ten-second TimeSpan is the time allowed for the selected count to reach 1
                // before the assertion fails.
                silverMultiSelectDropdownUsingDataName.AssertSelectedItemCount(1, "Selected item count does not match after selecting item from the drop down list", TimeSpan.FromSeconds(10));
                // Reopens the list with an empty search. The expected items leave out the one just
                // selected and now include an item the "M" filter had hidden.
                silverMultiSelectDropdownUsingDataName.Click();
                // Selected items drop out of the options. Count trace: one selected here, two more
                // added below makes three, and one removed later leaves two.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsInList(new string[] { "Honda", "Maruti", "lamborghini" }), "Fail: 'Honda, Maruti, lamborghini' items does not visible in the list of multi select drop down after selecting BMW.");
                silverMultiSelectDropdownUsingDataName.SelectItems(new string[] { "Maruti" });
                silverMultiSelectDropdownUsingDataName.SelectItems(new string[] { "lamborghini" });

                // With three items now selected, any earlier required validation is expected to be
                // gone. The three chips are also expected to make the control show a vertical
                // scrollbar.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on silverMultiSelectDropdownUsingDataName ");
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsVerticalScrollbarDisplayed(), "Fail: vertical scrollBar is not displayed on silverMultiSelectDropdownUsingDataName .");

                // Removing one of the three selections brings the count to 2. At that count the
                // scrollbar is expected to disappear, so its presence depends on how many items
                // are selected.
                silverMultiSelectDropdownUsingDataName.RemoveItems(new string[] { "BMW" });
                FrameworkUnitTestAssertion.Assert(!silverMultiSelectDropdownUsingDataName.IsVerticalScrollbarDisplayed(), "Fail: vertical scrollBar is displayed on silverMultiSelectDropdownUsingDataName.");
                silverMultiSelectDropdownUsingDataName.AssertSelectedItemCount(2, "Selected item count does not match after removing item from the drop down list", TimeSpan.FromSeconds(10));
                silverMultiSelectDropdownUsingDataName.Click();
                // After removal, the removed item is expected back in the options, next to the one
                // option that was never selected.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsInList(new string[] { "BMW", "Honda" }), "Fail: 'BMW and Honda' items does not visible in the list of multi select drop down after selecting adding and removing BMW from the selected list.");

                //selecting item for silverMultiSelectDropdownUsingDataName again for validation testing
                silverMultiSelectDropdownUsingDataName.SelectItems(new string[] { "Honda" });
                //selecting items for other controls
                silverMultiSelectDropdownStaticList.SelectItems(new string[] { "Iphone X" });
                silverMultiSelectDropdownStaticList.SelectItems(new string[] { "HTC U11" });
                // The integer-typed dropdown is driven with the item text as strings, the same way
                // as the text-valued lists.
                silverMultiSelectDropdownIntegerType.SelectItems(new string[] { "63" });
                silverMultiSelectDropdownIntegerType.SelectItems(new string[] { "98" });
                // Output-only dropdowns still accept selections here. Both values are checked
                // after submit.
                silverMultiSelectDropdownOutputOnly.SelectItems(new string[] { "True" });
                silverMultiSelectDropdownOutputOnly.SelectItems(new string[] { "False" });

                // The required-outcome dropdown is still empty at this click, so the test expects
                // its required message. It is filled right after that check.
                silverButtonDynamicProperties.Click();

                //Assert that validation Binding kicks in correctly
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownRequiredOutcomeScenarios.HasValidationWithMessage("'selected Silver Multi Select Dropdown Required Outcome Scenarios' must be specified"), "Fail: silverMultiSelectDropdownRequiredOutcomeScenario does not have required validation.");

                //Assert that required validations on silverMultiSelectDropdownRequiredOutcomeScenarios gets cleared
                silverMultiSelectDropdownRequiredOutcomeScenarios.SelectItems(new string[] { "Tata Motors" });

                //Asserting silverMultiSelectDropdownInitiallyEnable
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownInitiallyEnableFalse.IsDisabled(), "Fail: silverMultiSelectDropdownInitiallyEnableFalse was initially enabled. Expected: Initially disabled.");

                //Asserting silverMultiSelectDropdownInitiallyVisible
                FrameworkUnitTestAssertion.Assert(!silverMultiSelectDropdownInitiallyVisibleFalse.IsVisible(), "Fail: silverMultiSelectDropdownInitiallyVisibleFalse was initially visible. Expected: Initially hidden.");

                // searching 'Ap' string in the dropdown while CaseSensitiveSearch is set on "Server as true"
                // hence search with the exact same case returns 'Apple'
                silverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue.Text = "Ap";
                // This dropdown is case-sensitive, so "Ap" in the same case as the option's text
                // is expected to list it.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue.IsInList(new string[] { "Apple" }), "Fail: Option 'Apple' should be shown in search list, When searched with exact same case as Case Sensitive Search is currently ON");
                // Clears the first search so the lowercase attempt below is checked on its own.
                silverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue.ClearDropDownValue();
                //Case sensitive Search is currently 'ON' and searching from dropdown on case sensitive text 'ap'
                silverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue.Text = "ap";
                // The check is negated. With case-sensitive search on, lowercase "ap" must not
                // list the capitalized option.
                FrameworkUnitTestAssertion.Assert(!silverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue.IsInList(new string[] { "Apple" }), "Fail: Option 'Apple' should not be shown in search list, When not searched with exact same case (all small letters used) as Case Sensitive Search is currently ON");

                //using lower case letters for search keyword "app"
                silverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse.Text = "app";
                // This dropdown has case-sensitive search off, so lowercase "app" still finds the
                // capitalized option.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse.IsInList(new string[] { "Apple" }), "Fail: Option 'Apple' should be shown in search list, When searched with any case as Case Sensitive Search is currently OFF");

                // Resets the search before the next check, in the same way as the case-sensitive
                // dropdown above.
                silverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse.ClearDropDownValue();
                silverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse.Text = "PP";
                // Uppercase "PP" finds an option that contains lowercase "pp" in its middle.
                // Matching here ignores case and is not limited to the start of the text.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse.IsInList(new string[] { "Apple" }), "Fail: Option 'Apple' should be shown in search list, When searched with any case as Case Sensitive Search is currently OFF");

                //submit data, validate it and reload
                silverButtonDynamicProperties.Click();

                //Wait for form submit
                page.WaitForFormSubmit();

                //get components
                SilverButton silverButtonMappedDataEvent = page.GetComponentByID<SilverButton>("a97b1997-4318-4e53-a0c7-f4ab3b6f42d9");
                // Components are looked up again by the same IDs after the submit wait. The
                // assertions then read the page as it stands after submit, not through the
                // references taken before it.
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownUsingDataName = page.GetComponentByID<SilverMultiSelectDropdown>("e1ce387a-f13e-4333-bf2e-64a6b7ddf018");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownStaticList = page.GetComponentByID<SilverMultiSelectDropdown>("3138d9fc-82e0-4a38-82cb-e2ee018ed7db");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownIntegerType = page.GetComponentByID<SilverMultiSelectDropdown>("7fabd78b-ce83-4300-a48a-f2c59859092e");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownOutputOnly = page.GetComponentByID<SilverMultiSelectDropdown>("8e53abb7-6626-4ac7-9905-38a2ccce2892");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownRequiredOutcomeScenarios = page.GetComponentByID<SilverMultiSelectDropdown>("6e98accd-e0f1-4b9f-9938-15ca2f03ab1e");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue = page.GetComponentByID<SilverMultiSelectDropdown>("23b0fb7c-b15d-4e05-ab8e-02794dcae5a9");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse = page.GetComponentByID<SilverMultiSelectDropdown>("d00bd168-9809-4201-9ccf-3cbb3981d80e");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownStaticWithDefaultSelectedItem = page.GetComponentByID<SilverMultiSelectDropdown>("44168d33-f309-40ba-b3c4-aedad756df2e");
                // This decimal-typed dropdown is looked up only after submit. Nothing in this test
                // selects on it, so its expected value has to come from the form itself.
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdowndDecimalTypeWithSelectedItem = page.GetComponentByID<SilverMultiSelectDropdown>("c90f7bb4-6f5f-4b8b-ae4d-4161396680ea");
                
                //assert data persist
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownUsingDataName.IsItemsSelected(new string[] { "Maruti", "Honda" }), "Fail: mappedsilverMultiSelectDropdownUsingDataName doesn't got mapped item as selected.");
                // The data-name check just before this one names two of the three items selected
                // at the end of the sequence above. This check expects both items picked for the
                // static list.
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownStaticList.IsItemsSelected(new string[] { "Iphone X", "HTC U11" }), "Fail: mappedsilverMultiSelectDropdownStaticList doesn't got mapped item as selected.");
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownOutputOnly.IsItemsSelected(new string[] { "True", "False" }), "Fail: mappedsilverMultiSelectDropdownOutputOnly doesn't got mapped item as selected.");
                // Expects the value chosen after the required validation was shown, so the fix
                // made at that point must carry through submit.
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownRequiredOutcomeScenarios.IsItemsSelected(new string[] { "Tata Motors" }), "Fail: mappedsilverMultiSelectDropdownRequiredOutcomeScenario doesn't got mapped item as selected.");
                // No step in this test selects on this dropdown, so "45" has to be its preselected
                // value carried through submit.
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownStaticWithDefaultSelectedItem.IsItemsSelected(new string[] { "45" }), "Fail: mappedsilverMultiSelectDropdownStaticWithDefaultSelectedItem doesn't got mapped item as selected.");
                // The decimal value is compared as the displayed text "36.99".
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdowndDecimalTypeWithSelectedItem.IsItemsSelected(new string[] { "36.99" }), "Fail: mappedsilverMultiSelectDropdowndDecimalTypeWithSelectedItem doesn't got mapped item as selected.");
            });
        }

        /// <summary>
        /// Tests mapping of complex type in silver Multi Select Dropdown
        /// </summary>
        [Test]
        public void ComplexTypeBasicTest()
        {
            // Follows the same pattern on a different flow whose dropdowns map complex-type data.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "cf1e9171-ab4e-11e7-9c02-902b34b41aa4");
                // Waits on the page's spinner before any component is looked up, so the lookups
                // below run only after that call returns.
                page.WaitForPortalSpinner();

                // Some component IDs here match those in BasicTest. They are resolved within this
                // flow's page, not the earlier one.
                SilverMultiSelectDropdown silverMultiSelectDropdownUsingDataName = page.GetComponentByID<SilverMultiSelectDropdown>("e1ce387a-f13e-4333-bf2e-64a6b7ddf018");
                SilverMultiSelectDropdown silverMultiSelectDropdownStaticList = page.GetComponentByID<SilverMultiSelectDropdown>("7fabd78b-ce83-4300-a48a-f2c59859092e");
                SilverMultiSelectDropdown silverMultiSelectDropdownRequiredOutcomeScenarios = page.GetComponentByID<SilverMultiSelectDropdown>("6e98accd-e0f1-4b9f-9938-15ca2f03ab1e");
                SilverMultiSelectDropdown silverMultiSelectDropdownInitiallyEnableFalse = page.GetComponentByID<SilverMultiSelectDropdown>("58fc4900-5ef5-4cbb-922d-193b5aeb8e31");
                SilverMultiSelectDropdown silverMultiSelectDropdownInitiallyVisibleFalse = page.GetComponentByID<SilverMultiSelectDropdown>("3a3451bc-0f54-4d9b-9798-abbb5f3e99c0");
                SilverMultiSelectDropdown silverMultiSelectDropdownCaseSensitiveSearchSetOnServerTrue = page.GetComponentByID<SilverMultiSelectDropdown>("23b0fb7c-b15d-4e05-ab8e-02794dcae5a9");
                SilverMultiSelectDropdown silverMultiSelectDropdownCaseSensitiveSearchSetOnServerFalse = page.GetComponentByID<SilverMultiSelectDropdown>("d00bd168-9809-4201-9ccf-3cbb3981d80e");
                SilverMultiSelectDropdown silverMultiSelectDropdownOutputOnly = page.GetComponentByID<SilverMultiSelectDropdown>("7a3e071e-c286-4d70-9814-0a9135777329");
                SilverMultiSelectDropdown silverMultiSelectDropdownMemberOnlyOutput = page.GetComponentByID<SilverMultiSelectDropdown>("8e53abb7-6626-4ac7-9905-38a2ccce2892");
                SilverButton silverButtonDynamicProperties = page.GetComponentByID<SilverButton>("b80fee7c-818a-456a-913b-6e2ec0a3129d");

                // Only the data-name dropdown is checked for loading before it is searched.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsLoaded, "Fail: silverMultiSelectDropdownUsingDataName is not loaded on the form.");

                //Basic search check
                silverMultiSelectDropdownUsingDataName.Text = "YA";
                // Uppercase "YA" is expected to find an option written in mixed case, so search on
                // this dropdown ignores case.
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsInList(new string[] { "Yamaha" }), "Fail: 'Yamaha' list item does not visible in the list of multi select drop down.");

                // Clearing is expected to leave Text empty. The same search is then repeated to
                // show filtering still works.
                silverMultiSelectDropdownUsingDataName.ClearDropDownValue();
                FrameworkUnitTestAssertion.Assert((silverMultiSelectDropdownUsingDataName.Text == string.Empty), "Fail: Search item in the multi select drop down input element still visible even after clear it by clicking on cross icon.");

                silverMultiSelectDropdownUsingDataName.Text = "YA";
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownUsingDataName.IsInList(new string[] { "Yamaha" }), "Fail: 'Yamaha' list item does not visible in the list of multi select drop down.");

                // Selecting from the filtered list is expected to clear the search box, as in
                // BasicTest.
                silverMultiSelectDropdownUsingDataName.SelectItems(new string[] { "Yamaha" });
                FrameworkUnitTestAssertion.Assert((silverMultiSelectDropdownUsingDataName.Text == string.Empty), "Fail: Search item in the multi select drop down input element still visible even after clear it by clicking on cross icon.");

                // Select, remove, select: starting from item A, adding B, removing B and adding C
                // leaves A and C. After submit, exactly those two are expected.
                silverMultiSelectDropdownUsingDataName.SelectItems(new string[] { "Honda" });
                silverMultiSelectDropdownUsingDataName.RemoveItems(new string[] { "Honda" });
                silverMultiSelectDropdownUsingDataName.SelectItems(new string[] { "Ducati" });
                // Selections are made with display text, and that text includes slashes and
                // spaces.
                silverMultiSelectDropdownStaticList.SelectItems(new string[] { "SuperSport" });
                silverMultiSelectDropdownStaticList.SelectItems(new string[] { "Rebel 300/500" });

                //Submit the form
                silverButtonDynamicProperties.Click();

                //check for the required validation
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownRequiredOutcomeScenarios.HasValidationWithMessage("'selected Silver Multi Select Dropdown Required Outcome Scenarios' must be specified"), "Fail: silverMultiSelectDropdownRequiredOutcomeScenario does not have required validation.");

                //selecting items for other controls
                silverMultiSelectDropdownRequiredOutcomeScenarios.SelectItems(new string[] { "2018" });

                //validating initially disabled
                FrameworkUnitTestAssertion.Assert(silverMultiSelectDropdownInitiallyEnableFalse.IsDisabled(), "Fail: silverMultiSelectDropdownInitiallyEnableFalse was initially enabled. Expected: Initially disabled.");

                // Asserting silverMultiSelectDropdownInitiallyVisibleFalse
                FrameworkUnitTestAssertion.Assert(!silverMultiSelectDropdownInitiallyVisibleFalse.IsVisible(), "Fail: silverMultiSelectDropdownInitiallyVisibleFalse was initially visible. Expected: Initially hidden.");

                // These values are written as decimals with nine fractional digits. The same
                // strings are expected after submit, so the display format has to stay the same.
                silverMultiSelectDropdownMemberOnlyOutput.SelectItems(new string[] { "13000.000000000" });
                silverMultiSelectDropdownMemberOnlyOutput.SelectItems(new string[] { "8700.000000000" });

                // The output-only dropdown gets two year values. After submit, the check lists
                // them in the opposite order from how they are selected here.
                silverMultiSelectDropdownOutputOnly.SelectItems(new string[] { "2016" });
                silverMultiSelectDropdownOutputOnly.SelectItems(new string[] { "2017" });
                // At this point the required-outcome dropdown has a value, so this click submits.
                // WaitForFormSubmit then waits for the submit to finish.
                silverButtonDynamicProperties.Click();

                //Wait for form submit
                page.WaitForFormSubmit();

                //get components
                SilverButton silverButtonMappedDataEvent = page.GetComponentByID<SilverButton>("44cade9d-a3e0-49ac-8fbb-bfc25d3b8664");

                //check if complex data set by server logic gets mapped
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownUsingDataName = page.GetComponentByID<SilverMultiSelectDropdown>("e1ce387a-f13e-4333-bf2e-64a6b7ddf018");
                // Lookups are repeated after submit so the checks read the page after the submit
                // rather than the earlier references.
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownStaticList = page.GetComponentByID<SilverMultiSelectDropdown>("7fabd78b-ce83-4300-a48a-f2c59859092e");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownRequiredOutcomeScenarios = page.GetComponentByID<SilverMultiSelectDropdown>("6e98accd-e0f1-4b9f-9938-15ca2f03ab1e");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownOutputOnly = page.GetComponentByID<SilverMultiSelectDropdown>("7a3e071e-c286-4d70-9814-0a9135777329");
                SilverMultiSelectDropdown mappedsilverMultiSelectDropdownMemberOnlyOutput = page.GetComponentByID<SilverMultiSelectDropdown>("8e53abb7-6626-4ac7-9905-38a2ccce2892");

                // Expects only the two items left by the select, remove and select sequence above.
                // The removed item is not included.
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownUsingDataName.IsItemsSelected(new string[] { "Yamaha", "Ducati" }), "Fail: mappedsilverMultiSelectDropdownUsingDataName doesn't got mapped item as selected.");
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownRequiredOutcomeScenarios.IsItemsSelected(new string[] { "2018" }), "Fail: mappedsilverMultiSelectDropdownRequiredOutcomeScenario doesn't got mapped item as selected.");
                // Compares the same nine-digit decimal strings that were selected before submit.
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownMemberOnlyOutput.IsItemsSelected(new string[] { "13000.000000000", "8700.000000000" }), "Fail: mappedSilverMultiSelectDropdownOutputMemberOnly doesn't got mapped item as selected.");
                // The two values are listed in the reverse of their selection order.
                FrameworkUnitTestAssertion.Assert(mappedsilverMultiSelectDropdownOutputOnly.IsItemsSelected(new string[] { "2017", "2016" }), "Fail: mappedsilverMultiSelectDropdownOutputOnly doesn't got mapped item as selected.");
            });
        }
    }
}
