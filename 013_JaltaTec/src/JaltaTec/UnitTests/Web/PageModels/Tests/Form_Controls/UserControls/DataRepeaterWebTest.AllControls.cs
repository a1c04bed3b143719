/*
 * Runs one browser test through WebTestRunner against a flow page that holds three data repeaters,
 * and checks that controls placed inside a repeater work separately in its first and second rows.
 * The first repeater covers event controls, the second covers value controls, and the third covers
 * controls nested inside grid, tab, header, split and stack containers. The test writes values
 * into each of these controls and then clicks a page button to move to the next form. On that form
 * it looks up the same repeaters and controls by the same IDs and asserts that the written values
 * carried over. The later checks depend on the earlier writes, so the steps cannot be reordered or
 * run on their own.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Tests;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using System.Collections.Generic;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls {
    [TestFixture]
    public partial class DataRepeaterWebTest : BaseUnitTest {
        
        /// <summary>
        /// Single NUnit test covering both rows of all three repeaters and the carry-over to the
        /// next form; the expected seed values differ by row ("john" in row 0, "therock" in row 1),
        /// so each row gets its own assertions.
        /// </summary>
        [Test]
        public void DataRepeaterWithAllControlsInIt() {
            // All steps run inside the lambda, and every page model and control is built from the
            // driver that WebTestRunner passes in.
            WebTestRunner.RunTest((driver) => {
                // The GUID selects which flow the page runs; every component ID below must belong
                // to that flow's forms, or the lookups will not find their controls.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "98f6eacd-b6d5-11ea-aa34-408d5c973c5c");
                // Waits out the portal spinner before any lookup, so components are queried only
                // after the form has rendered.
                runFlowPage.WaitForPortalSpinner();
                DataRepeater dataRepeater = runFlowPage.GetComponentByID<DataRepeater>("995ca00e-e9d8-41ce-93c5-aff1efe5634b");
                // Lookups through the repeater rather than the page, so the same control ID
                // resolves to the copy inside that repeater's row.
                SilverEventButton silverButton = dataRepeater.GetComponentByID<SilverEventButton>("59ffe464-3565-4a5a-98bf-b04114e3ce0c");
                EventImageButton eventImageButton = dataRepeater.GetComponentByID<EventImageButton>("70139ce3-7b67-4a5b-b10b-85529daedb79");
                SilverEventHyperlink silverHyperLink = dataRepeater.GetComponentByID<SilverEventHyperlink>("d5124c91-78bb-4209-98b4-714e9b06ef8b");
                SilverButtonOpenURL silverButtonOpenURL = dataRepeater.GetComponentByID<SilverButtonOpenURL>("6dba1d04-c49b-4275-b426-64c726fdafdd");
                SilverTextBox silverTextBox = dataRepeater.GetComponentByID<SilverTextBox>("61614034-210a-42e2-b133-970cf1df60d4");
                // Each event control must start the flow's data logic, which puts "admin" into the
                // textbox of the same row.
                silverButton.Click();
                // AssertUntilTextMatch keeps checking until the text equals "admin" or the
                // assertion fails with the message, which absorbs the delay of the flow update.
                silverTextBox.AssertUntilTextMatch("admin", "Data flow does not gets trigger after clicking on Event button");
                silverTextBox.Text = "john";
                eventImageButton.Click();
                silverTextBox.AssertUntilTextMatch("admin", "Data flow does not gets trigger after clicking on Event button");
                // Same reset before the hyperlink, so each of the three event controls is proven
                // to trigger the flow on its own.
                silverTextBox.Text = "john";
                silverHyperLink.Click();
                silverTextBox.AssertUntilTextMatch("admin", "Data flow does not gets trigger after clicking on Event button");
                // The open-URL button opens a second browser window instead of firing a flow
                // event, so it is checked by its target address and not by the textbox.
                silverButtonOpenURL.Click();
                // Moves the driver to the newly opened window and returns a page model for it; the
                // URL checks below run while that window has focus.
                NewWindowPage newWindowPage = silverButtonOpenURL.SwitchToNextWindow();
                string docURL = "https://docs.product.example/docs";
                // IsURLContains does a containment check, so extra path or query parts after
                // docURL still pass; the message reads the real URL from the new window for
                // diagnosis.
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsURLContains(docURL),
                    "Button to open product website : Expected URL - '" + docURL + "', Received URL - '" + newWindowPage.GetCurrentURL() + "'");
                // Closes the opened window before switching back, so the next run of this step in
                // row 1 again finds exactly one new window to switch to.
                newWindowPage.Close();
                // Returns the driver to the flow window; without this, the row-1 lookups below
                // would search the closed window's context.
                silverButtonOpenURL.SwitchBack();

                // Index 1 is passed, so the same IDs now resolve to the controls in the repeater's
                // second row. Every control must be fetched again because the row-0 objects still
                // point at row 0.
                silverButton = dataRepeater.GetComponentByID<SilverEventButton>("59ffe464-3565-4a5a-98bf-b04114e3ce0c", 1);
                eventImageButton = dataRepeater.GetComponentByID<EventImageButton>("70139ce3-7b67-4a5b-b10b-85529daedb79", 1);
                silverHyperLink = dataRepeater.GetComponentByID<SilverEventHyperlink>("d5124c91-78bb-4209-98b4-714e9b06ef8b", 1);
                silverButtonOpenURL = dataRepeater.GetComponentByID<SilverButtonOpenURL>("6dba1d04-c49b-4275-b426-64c726fdafdd", 1);
                silverTextBox = dataRepeater.GetComponentByID<SilverTextBox>("61614034-210a-42e2-b133-970cf1df60d4", 1);
                // Repeats the row-0 sequence on row 1 with the same "admin"/"john" values, proving
                // that events in one row update only that row's textbox.
                silverButton.Click();
                silverTextBox.AssertUntilTextMatch("admin", "Data flow does not gets trigger after clicking on Event button");
                silverTextBox.Text = "john";
                eventImageButton.Click();
                silverTextBox.AssertUntilTextMatch("admin", "Data flow does not gets trigger after clicking on Event button");
                silverTextBox.Text = "john";
                silverHyperLink.Click();
                silverTextBox.AssertUntilTextMatch("admin", "Data flow does not gets trigger after clicking on Event button");
                // The second row's open-URL button must reach the same docURL address as the first
                // row's, so the assertion message is unchanged.
                silverButtonOpenURL.Click();
                newWindowPage = silverButtonOpenURL.SwitchToNextWindow();
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsURLContains(docURL),
                    "Button to open product website : Expected URL - '" + docURL + "', Received URL - '" + newWindowPage.GetCurrentURL() + "'");
                newWindowPage.Close();
                silverButtonOpenURL.SwitchBack();

                // Second repeater on the same form, holding value controls. Its rows are checked
                // for their initial state first, then given new values that the next form must
                // show again.
                dataRepeater = runFlowPage.GetComponentByID<DataRepeater>("71e4ac75-478d-4cf6-b05b-c1a54edad411");
                SilverCheckBox silverCheakBox = dataRepeater.GetComponentByID<SilverCheckBox>("d1e40534-8cd3-4c35-919f-ef1e2cb5223f");
                SilverDateTimePicker silverDate = dataRepeater.GetComponentByID<SilverDateTimePicker>("3510c379-385c-42e8-8fd6-025e002d38c1");
                CompactMergeEditor mergeEditor = dataRepeater.GetComponentByID<CompactMergeEditor>("41e878d1-2c65-43fb-b103-509e8bf7ad7a");
                SilverDocumentViewer documentViewer = dataRepeater.GetComponentByID<SilverDocumentViewer>("4125d63f-3652-4afd-b429-b20f759c9e7f");
                SilverToggleButton silverToggleButton = dataRepeater.GetComponentByID<SilverToggleButton>("ac2acca1-f3e2-4cb1-a222-f5a8d9846c5c");
                SilverRichTextbox silverRichTextbox = dataRepeater.GetComponentByID<SilverRichTextbox>("64fc18cc-1679-4b58-98e6-c6db0ea59464");
                
                FrameworkUnitTestAssertion.Assert(silverCheakBox.Value == false, "Checkbox value does not matched, should be false");
                silverCheakBox.Value = true;
                // The check after the write uses the waiting variant because the rendered state
                // can lag behind the set.
                FrameworkUnitTestAssertion.Assert(silverCheakBox.IsCheckBoxValueMatchedWithWait(true), "Checkbox value does not matched, should be true");
                
                // One fixed date and time is used for every row, both here and on the next form,
                // so every HasDateTimeValue check compares against the same instant.
                DateTime datetime1 = new DateTime(2019, 7, 15, 19, 48, 24);
                // Picks the value through the calendar UI rather than by typing, then reads it
                // back through DateControl. The message prints both values if they differ.
                silverDate.SelectDateTimeFromCalendar(datetime1);
                FrameworkUnitTestAssertion.Assert(silverDate.DateControl.HasDateTimeValue(datetime1), 
                    string.Format("Fail: DateTime value does not matched. Expected: {0} and Actual: {1}", datetime1, silverDate.DateControl.Value));
                
                FrameworkUnitTestAssertion.Assert(mergeEditor.Text == "john", 
                    "Compact Merge Editor value does not matched. Expected is 'john' and actual is '" + mergeEditor.Text + "'");
                // The compact editor is changed only through its dialog: open via the link, set
                // the text, save, then wait.
                MergeEditorDialog mergeEditorDialog = mergeEditor.ClickMergeEditLink();
                mergeEditorDialog.Text = "john cena";
                mergeEditorDialog.Save();
                // Waits for the dialog's spinner to disappear before reading mergeEditor.Text;
                // reading earlier could return the old "john".
                mergeEditorDialog.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(mergeEditor.Text == "john cena", 
                    "Compact Merge Editor value does not matched. Expected is 'john cena' and actual is '" + mergeEditor.Text + "'");

                // The toggle must start off. After SetToggleButtonValue(true), the waiting check
                // gives it up to 4 seconds to report true.
                FrameworkUnitTestAssertion.Assert(silverToggleButton.GetToggleButtonValue() == false, 
                    "Toggle button value does not matched Expected: false and getting true");
                silverToggleButton.SetToggleButtonValue(true);
                FrameworkUnitTestAssertion.Assert(silverToggleButton.IsToggleButtonValueMatchedWithWait(true, TimeSpan.FromSeconds(4)), "Toggle button value does not matched, should be true");

                // The rich text value is read and written through RichTextControl. This read-back
                // after SetValue has no wait, so it expects the value to be visible at once.
                FrameworkUnitTestAssertion.Assert(silverRichTextbox.RichTextControl.GetValue() == "john", "Rich text box value does not matched, Expected john");
                silverRichTextbox.RichTextControl.SetValue("john cena");
                FrameworkUnitTestAssertion.Assert(silverRichTextbox.RichTextControl.GetValue() == "john cena", "Rich text box value does not matched, Expected john cena");
                
                // The document viewer is only checked for having loaded inside the repeater; the
                // test does not read or change any of its values.
                FrameworkUnitTestAssertion.Assert(documentViewer.IsLoaded, "Document viewer is not loading inside data repeater");

                // Row 1 of the second repeater: the same IDs with index 1, and the same writes as
                // row 0, so both rows should show identical values on the next form.
                silverCheakBox = dataRepeater.GetComponentByID<SilverCheckBox>("d1e40534-8cd3-4c35-919f-ef1e2cb5223f", 1);
                silverDate = dataRepeater.GetComponentByID<SilverDateTimePicker>("3510c379-385c-42e8-8fd6-025e002d38c1", 1);
                mergeEditor = dataRepeater.GetComponentByID<CompactMergeEditor>("41e878d1-2c65-43fb-b103-509e8bf7ad7a", 1);
                documentViewer = dataRepeater.GetComponentByID<SilverDocumentViewer>("4125d63f-3652-4afd-b429-b20f759c9e7f", 1);
                silverToggleButton = dataRepeater.GetComponentByID<SilverToggleButton>("ac2acca1-f3e2-4cb1-a222-f5a8d9846c5c", 1);
                silverRichTextbox = dataRepeater.GetComponentByID<SilverRichTextbox>("64fc18cc-1679-4b58-98e6-c6db0ea59464", 1);

                // Row 1's checkbox must also start false, independent of the true just written
                // into row 0.
                FrameworkUnitTestAssertion.Assert(silverCheakBox.Value == false, "Checkbox value does not matched, should be false");
                silverCheakBox.Value = true;
                FrameworkUnitTestAssertion.Assert(silverCheakBox.IsCheckBoxValueMatchedWithWait(true), "Checkbox value does not matched, should be true");

                datetime1 = new DateTime(2019, 7, 15, 19, 48, 24);
                silverDate.SelectDateTimeFromCalendar(datetime1);
                FrameworkUnitTestAssertion.Assert(silverDate.DateControl.HasDateTimeValue(datetime1), 
                    string.Format("Fail: DateTime value does not matched. Expected: {0} and Actual: {1}", datetime1, silverDate.DateControl.Value));
                
                // Row 1 expects "therock" before the edit; after saving "john cena" it matches row
                // 0, which is why the next-form checks expect "john cena" in both rows.
                FrameworkUnitTestAssertion.Assert(mergeEditor.Text == "therock", 
                    "Compact Merge Editor value does not matched. Expected is 'therock' and actual is '" + mergeEditor.Text + "'");
                mergeEditorDialog = mergeEditor.ClickMergeEditLink();
                mergeEditorDialog.Text = "john cena";
                mergeEditorDialog.Save();
                mergeEditorDialog.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(mergeEditor.Text == "john cena", 
                    "Compact Merge Editor value does not matched. Expected is 'john cena' and actual is '" + mergeEditor.Text + "'");

                FrameworkUnitTestAssertion.Assert(silverToggleButton.GetToggleButtonValue() == false, 
                    "Toggle button value does not matched Expected: false and getting true");
                silverToggleButton.SetToggleButtonValue(true);
                FrameworkUnitTestAssertion.Assert(silverToggleButton.IsToggleButtonValueMatchedWithWait(true, TimeSpan.FromSeconds(4)), "Toggle button value does not matched, should be true");

                // Row 1's rich text starts as "therock" and is overwritten with "john cena",
                // matching the write made to row 0.
                FrameworkUnitTestAssertion.Assert(silverRichTextbox.RichTextControl.GetValue() == "therock", "Rich text box value does not matched, Expected therock");
                silverRichTextbox.RichTextControl.SetValue("john cena");
                FrameworkUnitTestAssertion.Assert(silverRichTextbox.RichTextControl.GetValue() == "john cena", "Rich text box value does not matched, Expected john cena");
            
                FrameworkUnitTestAssertion.Assert(documentViewer.IsLoaded, "Document viewer is not loading inside data repeater");

                // Third repeater, whose rows hold controls nested inside several container types
                // instead of placed directly in the row.
                dataRepeater = runFlowPage.GetComponentByID<DataRepeater>("b15e44ab-fdd8-44de-a0a7-3ecd9900e587");

                // The selector form with :eq(0) picks the first matching element on the page,
                // taken here as row 0's grid container. 10 is passed as the wait limit for the
                // element to appear, and the assertion fails with the message if it does not.
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-grid:eq(0)", "Grid Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-container-tabs:eq(0)", "Tab Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-header-panel:eq(0)", "Header Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-split-vertical:eq(0)", "Vertical Split Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-stack-horizontal:eq(0)", "Horizontal Stack Container is not loaded when taking it inside data repeater", 10);

                // Lookups through the repeater reach controls nested inside its containers, so the
                // same GetComponentByID call serves no matter how deeply a control sits.
                SilverCombo gridCombo = dataRepeater.GetComponentByID<SilverCombo>("33efd1e4-5a61-4de1-9cac-843ca1688f43");
                SilverCombo gridTextboxCombo = dataRepeater.GetComponentByID<SilverCombo>("79360c64-8236-4235-9abb-2493e25bec77");
                SilverCombo tabCombo = dataRepeater.GetComponentByID<SilverCombo>("a9106262-04a1-4b83-b998-674be7546764");
                SilverCombo headerCombo = dataRepeater.GetComponentByID<SilverCombo>("dae12942-2152-4959-b2d9-36e2d34d31c6");
                SilverCombo splitVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("7d145772-2cc6-441b-ad50-6924cf4f630f");
                SilverTextBox splitVerticalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("f1ac6a1c-86db-48fa-9028-7cdd37c87790");
                SilverCombo stackVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("2d795ce7-c635-4a63-881f-3a934702a86a");
                SilverTextBox stackHorizontalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("2d162c4a-edc0-40f4-86b7-4c350ce45c89");

                // Clicking opens the combo's list, IsInList checks that the listed options include
                // A, B and C, and SelectItem picks "A". Every combo below follows the same three
                // steps.
                gridCombo.Click();
                FrameworkUnitTestAssertion.Assert(gridCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                gridCombo.SelectItem("A");

                gridTextboxCombo.Click();
                FrameworkUnitTestAssertion.Assert(gridTextboxCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                gridTextboxCombo.SelectItem("A");

                tabCombo.Click();
                FrameworkUnitTestAssertion.Assert(tabCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                tabCombo.SelectItem("A");

                headerCombo.Click();
                FrameworkUnitTestAssertion.Assert(headerCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                headerCombo.SelectItem("A");

                // The split-container textbox in row 0 must first show the seeded "john" before it
                // is overwritten with "john cena". The next form expects that new text.
                splitVerticalTextbox.AssertUntilTextMatch("john", "Textbox value does not matched");
                splitVerticalTextbox.Text = "john cena";

                splitVerticalCombo.Click();
                FrameworkUnitTestAssertion.Assert(splitVerticalCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                splitVerticalCombo.SelectItem("A");

                // Same check and write for the textbox inside the horizontal stack container,
                // which must also start at "john" in row 0.
                stackHorizontalTextbox.AssertUntilTextMatch("john", "Textbox value does not matched");
                stackHorizontalTextbox.Text = "john cena";

                stackVerticalCombo.Click();
                FrameworkUnitTestAssertion.Assert(stackVerticalCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                stackVerticalCombo.SelectItem("A");

                // Index 1 in these selectors targets the second occurrence of each container type,
                // which belongs to the repeater's second row. The row-1 control lookups follow.
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-grid:eq(1)", "Grid Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-container-tabs:eq(1)", "Tab Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-header-panel:eq(1)", "Header Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-split-vertical:eq(1)", "Vertical Split Container is not loaded when taking it inside data repeater", 10);
                WebElementHelper.AssertIfElementIsPresent(driver, ".dp-stack-horizontal:eq(1)", "Horizontal Stack Container is not loaded when taking it inside data repeater", 10);

                // Row 1 of the third repeater: the same IDs with index 1, and the same list checks
                // and "A" selections as row 0.
                gridCombo = dataRepeater.GetComponentByID<SilverCombo>("33efd1e4-5a61-4de1-9cac-843ca1688f43", 1);
                gridTextboxCombo = dataRepeater.GetComponentByID<SilverCombo>("79360c64-8236-4235-9abb-2493e25bec77", 1);
                tabCombo = dataRepeater.GetComponentByID<SilverCombo>("a9106262-04a1-4b83-b998-674be7546764", 1);
                headerCombo = dataRepeater.GetComponentByID<SilverCombo>("dae12942-2152-4959-b2d9-36e2d34d31c6", 1);
                splitVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("7d145772-2cc6-441b-ad50-6924cf4f630f", 1);
                splitVerticalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("f1ac6a1c-86db-48fa-9028-7cdd37c87790", 1);
                stackVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("2d795ce7-c635-4a63-881f-3a934702a86a", 1);
                stackHorizontalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("2d162c4a-edc0-40f4-86b7-4c350ce45c89", 1);

                gridCombo.Click();
                FrameworkUnitTestAssertion.Assert(gridCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                gridCombo.SelectItem("A");

                gridTextboxCombo.Click();
                FrameworkUnitTestAssertion.Assert(gridTextboxCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                gridTextboxCombo.SelectItem("A");

                tabCombo.Click();
                FrameworkUnitTestAssertion.Assert(tabCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                tabCombo.SelectItem("A");

                headerCombo.Click();
                FrameworkUnitTestAssertion.Assert(headerCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                headerCombo.SelectItem("A");

                // Row 1's textboxes are seeded with "therock" instead of "john", but both rows are
                // set to "john cena", so both rows share one expectation on the next form.
                splitVerticalTextbox.AssertUntilTextMatch("therock", "Textbox value does not matched");
                splitVerticalTextbox.Text = "john cena";

                splitVerticalCombo.Click();
                FrameworkUnitTestAssertion.Assert(splitVerticalCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                splitVerticalCombo.SelectItem("A");

                stackHorizontalTextbox.AssertUntilTextMatch("therock", "Textbox value does not matched");
                stackHorizontalTextbox.Text = "john cena";

                stackVerticalCombo.Click();
                FrameworkUnitTestAssertion.Assert(stackVerticalCombo.IsInList(new string[] { "A", "B", "C" }), "Fail: Combo box list does not Show all the value. ");
                stackVerticalCombo.SelectItem("A");

                // The navigation button belongs to the page, not to a repeater, so it is looked up
                // through runFlowPage.
                SilverButton nextFlowButton = runFlowPage.GetComponentByID<SilverButton>("ccac9516-564e-4fd9-9d57-61de3d9f3d38");
                nextFlowButton.Click();

                // Two waits in sequence: first for the portal spinner of the form change, then for
                // any remaining spinner, before controls on the new form are queried.
                runFlowPage.WaitForPortalSpinner();
                runFlowPage.WaitUntilSpinnerGone();

                // The label exists only on the next form, so seeing it loaded proves that
                // navigation happened before the repeater checks begin.
                SilverLabel nextLabel = runFlowPage.GetComponentByID<SilverLabel>("02ed3fe8-df6f-4e9a-be4e-c6c1bfb74a23");
                FrameworkUnitTestAssertion.Assert(nextLabel.IsLoaded, "Label does not loaded on next form");

                // The next form reuses the repeater and control IDs of the previous form, so the
                // same lookups now read the carried-over values. Nothing in this part writes; it
                // only asserts.
                dataRepeater = runFlowPage.GetComponentByID<DataRepeater>("71e4ac75-478d-4cf6-b05b-c1a54edad411");
                silverCheakBox = dataRepeater.GetComponentByID<SilverCheckBox>("d1e40534-8cd3-4c35-919f-ef1e2cb5223f");
                silverDate = dataRepeater.GetComponentByID<SilverDateTimePicker>("3510c379-385c-42e8-8fd6-025e002d38c1");
                mergeEditor = dataRepeater.GetComponentByID<CompactMergeEditor>("41e878d1-2c65-43fb-b103-509e8bf7ad7a");
                documentViewer = dataRepeater.GetComponentByID<SilverDocumentViewer>("4125d63f-3652-4afd-b429-b20f759c9e7f");
                silverToggleButton = dataRepeater.GetComponentByID<SilverToggleButton>("ac2acca1-f3e2-4cb1-a222-f5a8d9846c5c");
                silverRichTextbox = dataRepeater.GetComponentByID<SilverRichTextbox>("64fc18cc-1679-4b58-98e6-c6db0ea59464");

                FrameworkUnitTestAssertion.Assert(silverCheakBox.IsCheckBoxValueMatchedWithWait(true), "Checkbox value does not matched, should be true");
                
                datetime1 = new DateTime(2019, 7, 15, 19, 48, 24);
                FrameworkUnitTestAssertion.Assert(silverDate.DateControl.HasDateTimeValue(datetime1), 
                    string.Format("Fail: DateTime value does not matched. Expected: {0} and Actual: {1}", datetime1, silverDate.DateControl.Value));
            
                FrameworkUnitTestAssertion.Assert(mergeEditor.Text == "john cena", 
                    "Compact Merge Editor value does not matched. Expected is 'john cena' and actual is '" + mergeEditor.Text + "'");
               
                FrameworkUnitTestAssertion.Assert(silverToggleButton.IsToggleButtonValueMatchedWithWait(true, TimeSpan.FromSeconds(4)), "Toggle button value does not matched, should be true");
            
                FrameworkUnitTestAssertion.Assert(silverRichTextbox.RichTextControl.GetValue() == "john cena", "Rich text box value does not matched, Expected john cena");
            
                FrameworkUnitTestAssertion.Assert(documentViewer.IsLoaded, "Document viewer is not loading inside data repeater");
               
                silverCheakBox = dataRepeater.GetComponentByID<SilverCheckBox>("d1e40534-8cd3-4c35-919f-ef1e2cb5223f", 1);
                silverDate = dataRepeater.GetComponentByID<SilverDateTimePicker>("3510c379-385c-42e8-8fd6-025e002d38c1", 1);
                mergeEditor = dataRepeater.GetComponentByID<CompactMergeEditor>("41e878d1-2c65-43fb-b103-509e8bf7ad7a", 1);
                documentViewer = dataRepeater.GetComponentByID<SilverDocumentViewer>("4125d63f-3652-4afd-b429-b20f759c9e7f", 1);
                silverToggleButton = dataRepeater.GetComponentByID<SilverToggleButton>("ac2acca1-f3e2-4cb1-a222-f5a8d9846c5c", 1);
                silverRichTextbox = dataRepeater.GetComponentByID<SilverRichTextbox>("64fc18cc-1679-4b58-98e6-c6db0ea59464", 1);

                FrameworkUnitTestAssertion.Assert(silverCheakBox.IsCheckBoxValueMatchedWithWait(true), "Checkbox value does not matched, should be true");
              
                datetime1 = new DateTime(2019, 7, 15, 19, 48, 24);
                FrameworkUnitTestAssertion.Assert(silverDate.DateControl.HasDateTimeValue(datetime1), 
                    string.Format("Fail: DateTime value does not matched. Expected: {0} and Actual: {1}", datetime1, silverDate.DateControl.Value));
                
                FrameworkUnitTestAssertion.Assert(mergeEditor.Text == "john cena", 
                    "Compact Merge Editor value does not matched. Expected is 'john cena' and actual is '" + mergeEditor.Text + "'");

                FrameworkUnitTestAssertion.Assert(silverToggleButton.IsToggleButtonValueMatchedWithWait(true, TimeSpan.FromSeconds(4)), "Toggle button value does not matched, should be true");

                FrameworkUnitTestAssertion.Assert(silverRichTextbox.RichTextControl.GetValue() == "john cena", "Rich text box value does not matched, Expected john cena");
            
                FrameworkUnitTestAssertion.Assert(documentViewer.IsLoaded, "Document viewer is not loading inside data repeater");

                // Third repeater on the next form: every combo must still have "A" selected, and
                // every textbox must still show "john cena".
                dataRepeater = runFlowPage.GetComponentByID<DataRepeater>("b15e44ab-fdd8-44de-a0a7-3ecd9900e587");

                gridCombo = dataRepeater.GetComponentByID<SilverCombo>("33efd1e4-5a61-4de1-9cac-843ca1688f43");
                gridTextboxCombo = dataRepeater.GetComponentByID<SilverCombo>("79360c64-8236-4235-9abb-2493e25bec77");
                tabCombo = dataRepeater.GetComponentByID<SilverCombo>("a9106262-04a1-4b83-b998-674be7546764");
                headerCombo = dataRepeater.GetComponentByID<SilverCombo>("dae12942-2152-4959-b2d9-36e2d34d31c6");
                splitVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("7d145772-2cc6-441b-ad50-6924cf4f630f");
                splitVerticalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("f1ac6a1c-86db-48fa-9028-7cdd37c87790");
                stackVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("2d795ce7-c635-4a63-881f-3a934702a86a");
                stackHorizontalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("2d162c4a-edc0-40f4-86b7-4c350ce45c89");
                // SelectedItem reads the chosen entry and compares it to the "A" picked on the
                // previous form.
                FrameworkUnitTestAssertion.Assert(gridCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");
                gridCombo.Click();

                FrameworkUnitTestAssertion.Assert(gridTextboxCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");
                gridTextboxCombo.Click();

                FrameworkUnitTestAssertion.Assert(tabCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");
                tabCombo.Click();

                FrameworkUnitTestAssertion.Assert(headerCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");

                splitVerticalTextbox.AssertUntilTextMatch("john cena", "Textbox value does not matched");
                FrameworkUnitTestAssertion.Assert(splitVerticalCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");

                stackHorizontalTextbox.AssertUntilTextMatch("john cena", "Textbox value does not matched");
                FrameworkUnitTestAssertion.Assert(stackVerticalCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");

                // Row 1's copies are fetched with index 1 and must match the same "A" and "john
                // cena" values, even though this row started from "therock".
                gridCombo = dataRepeater.GetComponentByID<SilverCombo>("33efd1e4-5a61-4de1-9cac-843ca1688f43", 1);
                gridTextboxCombo = dataRepeater.GetComponentByID<SilverCombo>("79360c64-8236-4235-9abb-2493e25bec77", 1);
                tabCombo = dataRepeater.GetComponentByID<SilverCombo>("a9106262-04a1-4b83-b998-674be7546764", 1);
                headerCombo = dataRepeater.GetComponentByID<SilverCombo>("dae12942-2152-4959-b2d9-36e2d34d31c6", 1);
                splitVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("7d145772-2cc6-441b-ad50-6924cf4f630f", 1);
                splitVerticalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("f1ac6a1c-86db-48fa-9028-7cdd37c87790", 1);
                stackVerticalCombo = dataRepeater.GetComponentByID<SilverCombo>("2d795ce7-c635-4a63-881f-3a934702a86a", 1);
                stackHorizontalTextbox = dataRepeater.GetComponentByID<SilverTextBox>("2d162c4a-edc0-40f4-86b7-4c350ce45c89", 1);

                FrameworkUnitTestAssertion.Assert(gridCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");
                gridCombo.Click();

                FrameworkUnitTestAssertion.Assert(gridTextboxCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");
                gridTextboxCombo.Click();

                FrameworkUnitTestAssertion.Assert(tabCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");
                tabCombo.Click();

                FrameworkUnitTestAssertion.Assert(headerCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");

                splitVerticalTextbox.AssertUntilTextMatch("john cena", "Textbox value does not matched");
                FrameworkUnitTestAssertion.Assert(splitVerticalCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");

                stackHorizontalTextbox.AssertUntilTextMatch("john cena", "Textbox value does not matched");
                FrameworkUnitTestAssertion.Assert(stackVerticalCombo.SelectedItem() == "A", "Combobox selected value does not matched on next form");
             });
        }
    }
}
