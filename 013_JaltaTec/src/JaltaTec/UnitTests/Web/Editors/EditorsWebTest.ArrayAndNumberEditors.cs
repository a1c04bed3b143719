/*
 * These NUnit tests drive a browser through WebTestRunner to check four property-grid editors of
 * the web UI: a link array of complex items, numeric arrays, a number format editor and a time
 * span editor. Each test follows the same path. It opens the editor test dialog for one entity,
 * enters values through page-model editors and asserts on what the UI shows. It then saves,
 * reopens the created entity and asserts the values came back. The entity label string is both the
 * lookup key for the editor and the argument to DeleteCreatedEntity in a finally block, so cleanup
 * runs even when an assertion throws. Most waits live inside the page-model calls, which take a
 * bound as their last argument.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using TimeSpanEditor = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.TimespanEditor;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that a link array of complex items with Age and Name can be added to, saved,
        /// shrunk and extended again, and that the first item keeps its original values throughout.
        /// </summary>
        [Test]
        public void ComplexTypeLinkArrayEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The label names both the editor inside the dialog and the entity deleted in the
                // finally block, so changing it changes lookup and cleanup together.
                string propertyGridEntity = "ComplexTypeLinkArrayEditor";

                try
                {
                    // mainPage comes out of the helper and is needed later to bind the edit dialog
                    // again and to save and reopen the entity.
                    var propertyGridDialog = OpenEditorTestDialog(driver, out var mainPage, propertyGridEntity);

                    var complexTypeLinkArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(propertyGridEntity);
                    AddValuesOnComplexTypeLinkArrayEditor(propertyGridDialog, complexTypeLinkArrayEditor, 30, "Chris");
                    // The editor is looked up again after each add instead of reusing the earlier
                    // reference, so the next add and the count check act on the grid as it stands
                    // after the previous change.
                    complexTypeLinkArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(propertyGridEntity);
                    AddValuesOnComplexTypeLinkArrayEditor(propertyGridDialog, complexTypeLinkArrayEditor, 24, "Ben");
                    complexTypeLinkArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(propertyGridEntity);
                    // Two adds should give two items; the second argument is the wait bound handed
                    // to the page model, so the count is retried rather than read once.
                    FrameworkUnitTestAssertion.Assert(complexTypeLinkArrayEditor.MatchItemCountWithWait(2, 5), $"Fail: After adding multiple data, not getting expected item count on complexTypeLinkArrayEditor, expected '2' but getting '{complexTypeLinkArrayEditor.GetItemCount()}'");

                    // From here the test works against the dialog returned for the saved entity,
                    // which shows the two items survived the save.
                    var newPropertyGridDialog = SaveAndEditCreatedEntity(driver, propertyGridDialog, mainPage, propertyGridEntity);
                    complexTypeLinkArrayEditor = newPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(propertyGridEntity);
                    FrameworkUnitTestAssertion.Assert(complexTypeLinkArrayEditor.MatchItemCountWithWait(2, 5), $"Fail: After adding multiple data, not getting expected item count on complexTypeLinkArrayEditor when editing created entity, expected '2' but getting '{complexTypeLinkArrayEditor.GetItemCount()}'");

                    ///Delete a data and validate item count
                    complexTypeLinkArrayEditor.Remove(1);
                    // After an item is removed, the edit dialog is bound anew by its title on
                    // mainPage, and the editor is fetched from that new object before the count is
                    // read.
                    newPropertyGridDialog = new PropertyGridDialog(mainPage, "Edit Form Editors", isDigitPropertyCheckingEnabled: true, waitForAppearance: true) { IsColumnPropertyEditorDialog = true };
                    complexTypeLinkArrayEditor = newPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(propertyGridEntity);
                    FrameworkUnitTestAssertion.Assert(complexTypeLinkArrayEditor.MatchItemCountWithWait(1, 5), $"Fail: After deleting a data, not getting expected item count on complexTypeLinkArrayEditor, expected '1' but getting '{complexTypeLinkArrayEditor.GetItemCount()}'");
                    // Trace of the list: Chris(30) and Ben(24) were added, Remove(1) drops Ben,
                    // and adding Max(26) gives Chris, Max. Index 0 is therefore still Chris, which
                    // the value check below depends on.
                    AddValuesOnComplexTypeLinkArrayEditor(newPropertyGridDialog, complexTypeLinkArrayEditor, 26, "Max");
                    complexTypeLinkArrayEditor = newPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>(propertyGridEntity);
                    FrameworkUnitTestAssertion.Assert(complexTypeLinkArrayEditor.MatchItemCountWithWait(2, 5), $"Fail: After adding a data, not getting expected item count on complexTypeLinkArrayEditor, expected '2' but getting '{complexTypeLinkArrayEditor.GetItemCount()}'");

                    ///Verify entered value
                    complexTypeLinkArrayEditor.Edit(0);
                    // Edit(0) opens a child dialog for the first item; the spinner wait of up to
                    // ten seconds comes before that child dialog is bound by its title "Edit
                    // ComplexTypeLinkArrayEditor".
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    var childPropertyGridDialog = new PropertyGridDialog(propertyGridDialog, "Edit ComplexTypeLinkArrayEditor", isDigitPropertyCheckingEnabled: true, waitForAppearance: true) { IsColumnPropertyEditorDialog = true };
                    var ageDigitalEditor = childPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
                    var nameStringEditor = childPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                    // Age and Name must equal the first values entered, 30 and "Chris", showing
                    // that removing and adding other items left item 0 untouched.
                    FrameworkUnitTestAssertion.Assert(ageDigitalEditor.ValueAsInt == 30, $"Fail: Not getting expected value for added data when editing it, expected its age as '30' but getting '{ageDigitalEditor.ValueAsInt}'.");
                    FrameworkUnitTestAssertion.Assert(nameStringEditor.Text == "Chris", $"Fail: Not getting expected value for added data when editing it, expected its name as 'Chris' but getting '{nameStringEditor.Text}'.");
                }
                finally
                {
                    // Runs whether or not an assertion failed, so the entity created through the
                    // dialog does not remain behind.
                    DeleteCreatedEntity(propertyGridEntity);
                }
            }, runInIframe: false);
        }

        /// <summary>
        /// Checks numeric array editors bound to decimal and Int32 properties. It covers tab order
        /// out of each editor, how each keeps typed values, persistence after save, and replacing
        /// values after Clear.
        /// </summary>
        [Test]
        public void NumericArrayEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                string propertyGridEntity = "NumericArrayEditor";

                try
                {
                    var propertyGridDialog = OpenEditorTestDialog(driver, out var mainPage, propertyGridEntity);

                    var decimalNumericArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumericArrayEditor>("NumericArrayEditorForDecimal");
                    var int32NumericArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumericArrayEditor>("NumericArrayEditorForInt32");
                    var doubleNumericArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumericArrayEditor>("NumericArrayEditorForDouble");
                    var int64NumericArrayEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumericArrayEditor>("NumericArrayEditorForInt64");
                    // 09.02 is simply the double 9.02; these three values are typed into both the
                    // decimal and the Int32 editor.
                    var expectedValues = new double[] { 12.34, 56.78, 09.02 };
                    decimalNumericArrayEditor.Text = expectedValues;
                    // Tabbing out of the decimal editor is expected to land on the double editor,
                    // and tabbing out of the Int32 editor on the Int64 editor. The double and
                    // Int64 editors are used only for these focus checks and never get values.
                    decimalNumericArrayEditor.Tabout();
                    FrameworkUnitTestAssertion.Assert(doubleNumericArrayEditor.IsActiveWithWait(5), "Fail: DoubleNumericArrayEditor does not get focus after tabbing out from DecimalNumericArrayEditor.");
                    int32NumericArrayEditor.Text = expectedValues;
                    int32NumericArrayEditor.Tabout();
                    FrameworkUnitTestAssertion.Assert(int64NumericArrayEditor.IsActiveWithWait(5), "Fail: Int64NumericArrayEditor does not get focus after tabbing out from Int32NumericArrayEditor.");
                    // The decimal editor should keep the values exactly as entered: 12.34, 56.78
                    // and 9.02.
                    FrameworkUnitTestAssertion.Assert(decimalNumericArrayEditor.HasExpectedValues(expectedValues, 5), $"Fail: Decimal type numeric array editor does not has entered value in sequence, expected values as '{string.Join(", ", expectedValues)}' but getting '{string.Join(", ", decimalNumericArrayEditor.Text)}'.");
                    // The Int32 editor is expected to hold each value with its decimal point
                    // dropped: 12.34 becomes 1234, 56.78 becomes 5678 and 9.02 becomes 902.
                    var testDouble = new double[] { 1234, 5678, 902 };
                    FrameworkUnitTestAssertion.Assert(int32NumericArrayEditor.HasExpectedValues(testDouble, 5), $"Fail: Int32 type numeric array editor does not has expected value in sequence, expected values as '{string.Join(", ", testDouble)}' but getting '{string.Join(", ", int32NumericArrayEditor.Text)}'.");

                    // After the save and reopen, both editors are looked up in the new dialog and
                    // must show the same sequences as before the save.
                    var newPropertyGridDialog = SaveAndEditCreatedEntity(driver, propertyGridDialog, mainPage, propertyGridEntity);
                    decimalNumericArrayEditor = newPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumericArrayEditor>("NumericArrayEditorForDecimal");
                    int32NumericArrayEditor = newPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumericArrayEditor>("NumericArrayEditorForInt32");
                    FrameworkUnitTestAssertion.Assert(decimalNumericArrayEditor.HasExpectedValues(expectedValues, 5), $"Fail: Decimal type numeric array editor does not has expected value in sequence when editing the created entity, expected values as '{string.Join(", ", expectedValues)}' but getting '{string.Join(", ", decimalNumericArrayEditor.Text)}'.");
                    FrameworkUnitTestAssertion.Assert(int32NumericArrayEditor.HasExpectedValues(testDouble, 5), $"Fail: Int32 type numeric array editor does not has expected value in sequence after editing created entity, expected values as '{string.Join(", ", testDouble)}' but getting '{string.Join(", ", int32NumericArrayEditor.Text)}'.");

                    ///Verify editing value
                    var newExpectedValues = new double[] { 1234, 5678, 90 };
                    // Clear comes first so the new values replace the saved ones instead of being
                    // added to them.
                    decimalNumericArrayEditor.Clear();
                    // The new values are whole numbers, so both the decimal and the Int32 editor
                    // are expected to show exactly 1234, 5678 and 90, with nothing dropped.
                    decimalNumericArrayEditor.Text = newExpectedValues;
                    decimalNumericArrayEditor.Tabout();
                    int32NumericArrayEditor.Clear();
                    int32NumericArrayEditor.Text = newExpectedValues;
                    int32NumericArrayEditor.Tabout();
                    FrameworkUnitTestAssertion.Assert(decimalNumericArrayEditor.HasExpectedValues(newExpectedValues, 5), $"Fail: Decimal type numeric array editor does not has expected value in sequence when entering values as '{string.Join(", ", newExpectedValues)}' but getting '{string.Join(", ", decimalNumericArrayEditor.Text)}'.");
                    FrameworkUnitTestAssertion.Assert(int32NumericArrayEditor.HasExpectedValues(newExpectedValues, 5), $"Fail: Int32 type numeric array editor does not has expected value in sequence when entering values as '{string.Join(", ", newExpectedValues)}' but getting '{string.Join(", ", int32NumericArrayEditor.Text)}'.");
                }
                finally
                {
                    DeleteCreatedEntity(propertyGridEntity);
                }
            }, runInIframe: false);
        }

        /// <summary>
        /// Checks the number format editor's three parts, the Append text and the Format and
        /// Decimal drop-downs, both before and after save and reopen.
        /// </summary>
        [Test]
        public void NumberFormatEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                string propertyGridEntity = "NumberFormatEditor";

                try
                {
                    var propertyGridDialog = OpenEditorTestDialog(driver, out var mainPage, propertyGridEntity);

                    var numberFormatEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumberFormatEditor>(propertyGridEntity);
                    // The Append value is written and read straight back, so this check covers
                    // only the input itself and not any formatting it may drive.
                    numberFormatEditor.Append = "Rs.";
                    var appendText = numberFormatEditor.Append;
                    FrameworkUnitTestAssertion.Assert(appendText == "Rs.", $"Fail: 'Rs.' text is not present under append input, getting append text as '{appendText}'.");

                    // The list is opened with the arrow icon before HasItem looks for "Percent";
                    // 10 is the wait bound passed to HasItem.
                    numberFormatEditor.Format.ClickOnArrowIcon();
                    FrameworkUnitTestAssertion.Assert(numberFormatEditor.Format.HasItem("Percent", 10), $"Fail: 'Percent' format is not present under list opened after clicking on arrow icon of format container.");
                    numberFormatEditor.Format.SelectItem("Percent");
                    var selectedFormat = numberFormatEditor.Format.Value;
                    FrameworkUnitTestAssertion.Assert(selectedFormat == "Percent", $"Fail: 'Percent' format is not selected from list after clicking on it, getting selected item as '{selectedFormat}'.");

                    numberFormatEditor.Decimal.ClickOnArrowIcon();
                    // Decimal places are offered as text items, so "9" is matched and compared as
                    // a string, not a number.
                    FrameworkUnitTestAssertion.Assert(numberFormatEditor.Decimal.HasItem("9", 10), $"Fail: '9' decimal is not present under list opened after clicking on arrow icon of decimal container.");
                    numberFormatEditor.Decimal.SelectItem("9");
                    var selectedDecimal = numberFormatEditor.Decimal.Value;
                    FrameworkUnitTestAssertion.Assert(selectedDecimal == "9", $"Fail: '9' decimal is not selected from list after clicking on it, getting selected item as '{selectedDecimal}'.");

                    // All three choices are read again from the reopened entity and must come back
                    // as "Rs.", "Percent" and "9".
                    var newPropertyGridDialog = SaveAndEditCreatedEntity(driver, propertyGridDialog, mainPage, propertyGridEntity);
                    numberFormatEditor = newPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<NumberFormatEditor>(propertyGridEntity);
                    appendText = numberFormatEditor.Append;
                    FrameworkUnitTestAssertion.Assert(appendText == "Rs.", $"Fail: 'Rs.' text is not present under append input after editing created entity, getting append text as '{appendText}'.");
                    selectedFormat = numberFormatEditor.Format.Value;
                    FrameworkUnitTestAssertion.Assert(selectedFormat == "Percent", $"Fail: 'Percent' format is not selected from list after editing created entity, getting selected item as '{selectedFormat}'.");
                    selectedDecimal = numberFormatEditor.Decimal.Value;
                    FrameworkUnitTestAssertion.Assert(selectedDecimal == "9", $"Fail: '9' decimal is not selected from list after editing created entity, getting selected item as '{selectedDecimal}'.");
                }
                finally
                {
                    DeleteCreatedEntity(propertyGridEntity);
                }
            }, runInIframe: false);
        }

        /// <summary>
        /// Checks that the time span editor's day, hour, minute and second inputs cap out-of-range
        /// values, and that the capped values are what get saved.
        /// </summary>
        [Test]
        public void TimeSpanEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                string propertyGridEntity = "TimeSpanEditor";

                try
                {
                    var propertyGridDialog = OpenEditorTestDialog(driver, out var mainPage, propertyGridEntity);

                    // TimeSpanEditor here is the alias for the TimespanEditor page model named
                    // among the usings.
                    var timeSpanEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<TimeSpanEditor>(propertyGridEntity);
                    // Minutes 80 and hours 24 are out of range. The asserts below expect them held
                    // at 59 and 23 rather than carried over, so 80 minutes does not turn into 1
                    // hour 20 minutes and 24 hours does not add a day.
                    timeSpanEditor.TimeSpan.Days = 13;
                    timeSpanEditor.TimeSpan.Minutes = 80;
                    timeSpanEditor.TimeSpan.Hours = 24;
                    timeSpanEditor.TimeSpan.Seconds = 20;
                    var day = timeSpanEditor.TimeSpan.Days;
                    FrameworkUnitTestAssertion.Assert(day == 13, $"Fail: Days input doesn't has the entered value, entered value as '13' but getting '{day}'.");
                    var minutes = timeSpanEditor.TimeSpan.Minutes;
                    FrameworkUnitTestAssertion.Assert(minutes == 59, $"Fail: Minutes input doesn't has the expected value, expected value as '59' when entered value as '80' but getting '{minutes}'.");
                    var hours = timeSpanEditor.TimeSpan.Hours;
                    FrameworkUnitTestAssertion.Assert(hours == 23, $"Fail: Hours input doesn't has the expected value, expected value as '23' when entered value as '24' but getting '{hours}'.");
                    var seconds = timeSpanEditor.TimeSpan.Seconds;
                    FrameworkUnitTestAssertion.Assert(seconds == 20, $"Fail: Days input doesn't has the entered value, when entered value as '20' but getting '{seconds}'.");
                    // The combined value reads days:hours:minutes:seconds, so 13, 23, 59 and 20
                    // give "13:23:59:20".
                    timeSpanEditor.TimeSpan.AssertSelectedTime("13:23:59:20", "Fail: Not getting expected timespan.");
                    // The spinner is waited out first so the save is not started while the page
                    // still shows one.
                    propertyGridDialog.WaitUntilSpinnerGone();
                    var newPropertyGridDialog = SaveAndEditCreatedEntity(driver, propertyGridDialog, mainPage, propertyGridEntity);
                    timeSpanEditor = newPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<TimeSpanEditor>(propertyGridEntity);
                    // The whole string is checked first and then each part, showing that the
                    // capped values rather than the typed ones were stored.
                    timeSpanEditor.TimeSpan.AssertSelectedTime("13:23:59:20", "Fail: Not getting expected timespan after editing created entity.");
                    day = timeSpanEditor.TimeSpan.Days;
                    FrameworkUnitTestAssertion.Assert(day == 13, $"Fail: Days input doesn't has the expected value after editing created entity, expected value as '13' but getting '{day}'.");
                    minutes = timeSpanEditor.TimeSpan.Minutes;
                    FrameworkUnitTestAssertion.Assert(minutes == 59, $"Fail: Minutes input doesn't has the expected value after editing created entity, expected value as '59' but getting '{minutes}'.");
                    hours = timeSpanEditor.TimeSpan.Hours;
                    FrameworkUnitTestAssertion.Assert(hours == 23, $"Fail: Hours input doesn't has the expected value after editing created entity, expected value as '23' but getting '{hours}'.");
                    seconds = timeSpanEditor.TimeSpan.Seconds;
                    FrameworkUnitTestAssertion.Assert(seconds == 20, $"Fail: Days input doesn't has the expected value after editing created entity, when entered value as '20' but getting '{seconds}'.");

                    // The fields are now set in a different order, minutes first. The asserts
                    // expect 60 days to be kept as entered, while 70 seconds is held at 59.
                    timeSpanEditor.TimeSpan.Minutes = 24;
                    timeSpanEditor.TimeSpan.Days = 60;
                    timeSpanEditor.TimeSpan.Hours = 1;
                    timeSpanEditor.TimeSpan.Seconds = 70;
                    // The expected string writes the hour without a leading zero, "60:1:24:59", so
                    // a one-digit hour is matched as the editor displays it.
                    timeSpanEditor.TimeSpan.AssertSelectedTime("60:1:24:59", "Fail: Not getting expected timespan when selecting new timespan after editing created entity.");
                    day = timeSpanEditor.TimeSpan.Days;
                    FrameworkUnitTestAssertion.Assert(day == 60, $"Fail: Days input doesn't has the entered value, entered value as '60' but getting '{day}'.");
                    minutes = timeSpanEditor.TimeSpan.Minutes;
                    FrameworkUnitTestAssertion.Assert(minutes == 24, $"Fail: Minutes input doesn't has the expected value, entered value as '24' but getting '{minutes}'.");
                    hours = timeSpanEditor.TimeSpan.Hours;
                    FrameworkUnitTestAssertion.Assert(hours == 1, $"Fail: Hours input doesn't has the expected value, expected value as '1' but getting '{hours}'.");
                    seconds = timeSpanEditor.TimeSpan.Seconds;
                    FrameworkUnitTestAssertion.Assert(seconds == 59, $"Fail: Days input doesn't has the entered value, when expected value as '59' when entered value as '70' but getting '{seconds}'.");
                }
                finally
                {
                    // As in the other tests, the entity is deleted even when a check above threw.
                    DeleteCreatedEntity(propertyGridEntity);
                }
            }, runInIframe: false);
        }
    }
}
