/*
 * Browser tests, driven through a web test runner with Selenium, that open an edit dialog for a
 * row in a grid report and set date and date-time editor fields, first from the calendar and then
 * by typed text with a suggestion tooltip. After each change the tests save, reopen the dialog and
 * check the stored values. Each fixture's BasicTest drives the page and calls its private
 * OpenPropertyGridAndInitialize, which reassigns the shared dialog and editor fields every time
 * the dialog reopens. Subclasses override virtual culture, tooltip format, login and time format,
 * and create or restore the accounts and portal settings they need around the run. A folder
 * behavior at the end supplies a single edit action that stores a form entity.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;

namespace JaltaTec.UnitTests.Web.Editors
{
    /// <summary>
    /// The framework category pair tags this fixture, and TestFixture makes NUnit discover
    /// BasicTest.
    /// </summary>
    [FrameworkUnitTestCategory("Editors", "DatePickerEditor")]
    [TestFixture]
    public class DatePickerEditorWebTest : BaseUnitTest
    {
        /// <summary>
        /// HomePage opens this folder. The date-time fixture below uses the same value, so both
        /// fixtures work against the same folder.
        /// </summary>
        private const string EDITORS_TEST_FOLDER_ID = "85979268-cb57-11e6-9be9-902b34b80ee3";
        /// <summary>
        /// Assigned in BasicTest. OpenPropertyGridAndInitialize reads it for its grid row lookups,
        /// so it must be set before that helper runs.
        /// </summary>
        private ReportViewerPart reportListPage = null;
        /// <summary>
        /// Replaced on every call to OpenPropertyGridAndInitialize, so it always refers to the most
        /// recently opened dialog.
        /// </summary>
        private PropertyGridDialog editDialog = null;
        /// <summary>
        /// Looked up again on each reopen. References kept from an earlier dialog would point at
        /// editors that are no longer shown.
        /// </summary>
        private DateEditor endDateEditor, startDateEditor;

        /// <summary>
        /// Applied to both editors' date controls after every reopen, so the page models read and
        /// enter dates in this culture.
        /// </summary>
        public virtual string Culture => "en-US";

        /// <summary>
        /// Turns an expected DateTime into the text typed into the input. For example, 5 May 2015
        /// with "MMddyyyy" becomes "05052015".
        /// </summary>
        public virtual string TooltipStringFormat => "MMddyyyy";

        /// <summary>
        /// Passed to HomePage together with Password. Both are virtual so that derived fixtures can
        /// log in as a different account.
        /// </summary>
        public virtual string UserId => "admin@portal.example";

        public virtual string Password => "<admin-password>";

        [Test]
        public void BasicTest()
        {
            // The runner supplies the driver to this lambda, and every step of the test runs
            // inside it.
            WebTestRunner.RunTest(
                (driver) =>
                {
                    // Opens the test folder in its "List" view with the credentials given by the
                    // overridable properties.
                    var page = new HomePage(driver, EDITORS_TEST_FOLDER_ID, "List", userId: UserId, password: Password);
                    page.WaitForPortalSpinner();

                    // Finds the report part by component id and switches it to grid mode before
                    // GridView is used to find rows.
                    reportListPage = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    page.WaitUntilSpinnerGone();

                    // First opening of the dialog. This fills editDialog, endDateEditor and
                    // startDateEditor.
                    OpenPropertyGridAndInitialize(reportListPage);

                    // Only the end editor is checked for presence; the start editor is used
                    // directly after this.
                    FrameworkUnitTestAssertion.Assert(endDateEditor.IsLoaded(), $"Date Editor not found on 'Edit Date Editors Test' property grid dialog");

                    // Fixed dates, set by calendar here and compared again after the dialog is
                    // saved and reopened.
                    var endDateToSelect = new DateTime(2010, 3, 3);
                    var startDateToSelect = new DateTime(2008, 1, 1);

                    // Selecting EndDate using Calendar
                    endDateEditor.SelectDateFromCalendar(endDateToSelect);
                    // Selecting StartDate using Calendar
                    startDateEditor.SelectDateFromCalendar(startDateToSelect);

                    // The save counts as successful when the property grid has closed after
                    // submitting.
                    editDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(
                        editDialog.PropertyGrid.IsPropertyGridClosed(), "Unable to save property grid after updating Date Editor value using calendar");

                    // Waits for the spinner to go before the grid row's Edit action is used again.
                    endDateEditor.WaitUntilSpinnerGone();

                    // Opens a new dialog with new editor objects, so the checks below read the
                    // values as shown after saving.
                    OpenPropertyGridAndInitialize(reportListPage);

                    FrameworkUnitTestAssertion.Assert(endDateEditor.IsLoaded(), "Unable to edit property grid again once Date editor value has been changed and saved.");

                    // HasDateTimeValue compares the control's current value with the expected
                    // DateTime. The message shows both values when they differ.
                    FrameworkUnitTestAssertion.Assert(endDateEditor.DateControl.HasDateTimeValue(endDateToSelect),
                        $"Date value does not get saved when selecting using calendar for EndDate editor." +
                        $"Expected:'{endDateToSelect}' Getting:'{endDateEditor.DateControl.Value}'");

                    FrameworkUnitTestAssertion.Assert(startDateEditor.DateControl.HasDateTimeValue(startDateToSelect),
                        $"Date value does not get saved when selecting using calendar for StartDate editor." +
                        $"Expected:'{startDateToSelect}' Getting:'{startDateEditor.DateControl.Value}'");

                    // New values that differ from the calendar pass, so a later match shows that
                    // the tooltip path changed the stored value.
                    endDateToSelect = new DateTime(2015, 5, 5);
                    startDateToSelect = new DateTime(2018, 4, 6);

                    // Setting EndDate using suggestion tooltip
                    endDateEditor.DateControl.OpenToolTipForText(endDateToSelect.ToString(TooltipStringFormat));
                    // With en-US, 5 May 2015 is typed as "05052015". The tooltip has to open and
                    // then offer exactly that DateTime.
                    FrameworkUnitTestAssertion.Assert(endDateEditor.DateControl.SuggestionTooltip.IsToolTipOpened(), $"Suggestion tool tip does not opened for text '050515' for EndDate editor.");
                    FrameworkUnitTestAssertion.Assert(
                        endDateEditor.DateControl.ToolTipHasSuggestion(endDateToSelect),
                        $"Suggestion tool tip does not have correct suggestion for text '050515' for EndDate editor." +
                        $"Expected:'{endDateToSelect}' Getting:'{endDateEditor.DateControl.GetSuggestedDateTime()}'");

                    // Choosing the suggestion writes it into the control. The value is checked
                    // here, before saving, and again after the reopen.
                    endDateEditor.DateControl.SuggestionTooltip.SelectToolTipSuggestion();
                    FrameworkUnitTestAssertion.Assert(endDateEditor.DateControl.HasDateTimeValue(endDateToSelect),
                        $"Date value does not get saved when selecting using suggestion tool tip for EndDate editor." +
                        $"Expected:'{endDateToSelect}' Getting:'{endDateEditor.DateControl.Value}'");

                    // Setting StartDate using suggestion tooltip
                    startDateEditor.DateControl.OpenToolTipForText(startDateToSelect.ToString(TooltipStringFormat));
                    // Same sequence for the start editor: 6 April 2018 is typed as "04062018" with
                    // the default format.
                    FrameworkUnitTestAssertion.Assert(startDateEditor.DateControl.SuggestionTooltip.IsToolTipOpened(), $"Suggestion tool tip does not opened for text '040618' for StartDate editor.");
                    FrameworkUnitTestAssertion.Assert(
                        startDateEditor.DateControl.ToolTipHasSuggestion(startDateToSelect),
                        $"Suggestion tool tip does not have correct suggestion for text '040618' for StartDate editor." +
                        $"Expected:'{startDateToSelect}' Getting:'{startDateEditor.DateControl.GetSuggestedDateTime()}'");

                    // Takes the offered suggestion for the start editor. The following assertion
                    // confirms the input now holds 6 April 2018.
                    startDateEditor.DateControl.SuggestionTooltip.SelectToolTipSuggestion();
                    FrameworkUnitTestAssertion.Assert(startDateEditor.DateControl.HasDateTimeValue(startDateToSelect),
                        $"Date value does not get saved when selecting using suggestion tool tip for StartDate editor." +
                        $"Expected:'{startDateToSelect}' Getting:'{startDateEditor.DateControl.Value}'");

                    // In this save the spinner wait comes before the closed-grid check, unlike the
                    // first save.
                    editDialog.SubmitValueOnPropertyGrid();
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(
                        editDialog.PropertyGrid.IsPropertyGridClosed(), "Unable to save property grid after updating Date Editor value using suggestion tool tip");

                    // Third opening. It confirms that the values set through the tooltip survived
                    // the save.
                    OpenPropertyGridAndInitialize(reportListPage);

                    FrameworkUnitTestAssertion.Assert(endDateEditor.IsLoaded(), "Unable to edit property grid again once Date editor value has been changed and saved.");

                    FrameworkUnitTestAssertion.Assert(endDateEditor.DateControl.HasDateTimeValue(endDateToSelect),
                        $"Date value does not get saved when selecting using suggestion tool tip for EndDate editor." +
                        $"Expected:'{endDateToSelect}' Getting:'{endDateEditor.DateControl.Value}'");

                    FrameworkUnitTestAssertion.Assert(startDateEditor.DateControl.HasDateTimeValue(startDateToSelect),
                        $"Date value does not get saved when selecting using suggestion tool tip for StartDate editor." +
                        $"Expected:'{startDateToSelect}' Getting:'{startDateEditor.DateControl.Value}'");

                    // Sets both fields to the current date and saves, so the row is left holding
                    // values other than the fixed dates asserted above. No assertion follows this
                    // submit.
                    endDateEditor.SelectDateFromCalendar(DateTime.Now);
                    startDateEditor.SelectDateFromCalendar(DateTime.Now);
                    editDialog.SubmitValueOnPropertyGrid();
                });
        }

        /// <summary>
        /// Asserts that the "DateEditorTest" row exists, runs its Edit action, wraps the dialog
        /// titled "Edit Date Editor" and looks up the two editors by data label. The page argument
        /// is used only for the dialog; the grid comes from the reportListPage field.
        /// </summary>
        private void OpenPropertyGridAndInitialize(BasePage page)
        {
            string row = "DateEditorTest";
            FrameworkUnitTestAssertion.Assert(reportListPage.ReportViewer.GridView.IsRowPresent(row),
                $"Fail: '{row}' is not present on the report viewer.");
            reportListPage.ReportViewer.GridView.ExecuteActionForRow(row, "Edit");

            editDialog = new PropertyGridDialog(page, "Edit Date Editor");
            // Marks the dialog wrapper as a column property editor dialog before its property grid
            // is queried.
            editDialog.IsColumnPropertyEditorDialog = true;

            // The labels "EndDate" and "StartDate" have to match the data labels of the fields on
            // the edited form.
            endDateEditor = editDialog.PropertyGrid.GetEditorByDataLabel<DateEditor>("EndDate");
            startDateEditor = editDialog.PropertyGrid.GetEditorByDataLabel<DateEditor>("StartDate");

            // Culture is set again on every call because the editor objects are new each time.
            endDateEditor.DateControl.Culture = Culture;
            startDateEditor.DateControl.Culture = Culture;
        }
    }

    /// <summary>
    /// Same save-and-reopen flow for date-time editors. It adds checks for invalid text, for
    /// clearing the input and for the calendar time slider keeping its time.
    /// </summary>
    [TestFixture]
    public class DateTimePickerEditorWebTest : BaseUnitTest
    {
        /// <summary>
        /// Same folder as the date fixture, opened through HomePage in BasicTest.
        /// </summary>
        private const string GRID_VIEW_FOLDER_ID = "85979268-cb57-11e6-9be9-902b34b80ee3";
        private ReportViewerPart reportListPage = null;
        private PropertyGridDialog editDialog = null;

        /// <summary>
        /// Both editors are reassigned on each reopen, as in the date fixture.
        /// </summary>
        private DateAndTimeEditor endDateTimeEditor, startDateTimeEditor;

        public virtual string Culture => "en-US";

        public virtual string TooltipStringFormat => "MMddyyyy";

        public virtual string UserId => "admin@portal.example";

        public virtual string Password => "<admin-password>";

        /// <summary>
        /// Assigned to both editors in OpenPropertyGridAndInitialize. The 12-hour subclass
        /// overrides it while also switching the portal setting.
        /// </summary>
        public virtual TorveNor.ServiceLayer.Services.Portal.TimeFormats TimeFormat => TimeFormats.Use24HourFormat;

        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(
                (driver) =>
                {
                    var page = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List", userId: UserId, password: Password);
                    page.WaitForPortalSpinner();

                    // Forces grid mode so that the row actions in OpenPropertyGridAndInitialize
                    // can be found.
                    reportListPage = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportListPage.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    page.WaitUntilSpinnerGone();

                    OpenPropertyGridAndInitialize(reportListPage);

                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.IsLoaded(), $"DateTime Editor not found on 'Edit Date Time Editors Test' property grid dialog");

                    // The values include hours and minutes, 15:25 and 05:20, so the time part is
                    // set through the calendar and then checked after saving.
                    var endDateToSelect = new DateTime(2010, 3, 3, 15, 25, 0);
                    var startDateToSelect = new DateTime(2008, 1, 1, 5, 20, 0);

                    // Selecting EndDate using Calendar
                    endDateTimeEditor.SelectDateTimeFromCalendar(endDateToSelect);
                    // Selecting StartDate using Calendar
                    startDateTimeEditor.SelectDateTimeFromCalendar(startDateToSelect);

                    // The grid closing after submit is taken as a successful save.
                    editDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(
                        editDialog.PropertyGrid.IsPropertyGridClosed(), "Unable to save property grid after updating DateTime Editor value using calendar");

                    // Waits for the spinner before reopening the dialog through the grid row.
                    endDateTimeEditor.WaitUntilSpinnerGone();

                    OpenPropertyGridAndInitialize(reportListPage);

                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.IsLoaded(), "Unable to edit property grid again once DateTime editor value has been changed and saved.");

                    // After the reopen, each editor must show its full date and time, including
                    // the minutes.
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.DateControl.HasDateTimeValue(endDateToSelect),
                        $"DateTime value does not get saved when selecting using calendar for EndDate editor." +
                        $"Expected:'{endDateToSelect}' Getting:'{endDateTimeEditor.DateControl.Value}'");

                    FrameworkUnitTestAssertion.Assert(startDateTimeEditor.DateControl.HasDateTimeValue(startDateToSelect),
                        $"DateTime value does not get saved when selecting using calendar for StartDate editor." +
                        $"Expected:'{startDateToSelect}' Getting:'{startDateTimeEditor.DateControl.Value}'");

                    // Setting EndDate to Invalid Date Time value manually
                    endDateTimeEditor.DateControl.OpenToolTipForText("abcd");
                    // Typing "abcd" must open the tooltip, and the tooltip must show the invalid
                    // date format suggestion instead of a date.
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.DateControl.SuggestionTooltip.IsToolTipOpened(), $"Suggestion tool tip does not opened for text 'abcd' for EndDate editor.");
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.DateControl.ToolTipHasInvalidDateFormatSuggestion(), "Fail: After entering value as 'abcd' inside the date time picker input, 'Invalid Date Format' suggestion tool tip is not displayed.");
                    
                    // Leaving the input after invalid text must bring back the saved 3 March 2010
                    // 15:25. The wait variant gives the control time to revert.
                    endDateTimeEditor.Tabout();
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.DateControl.HasDateTimeValueMatchWithWait(endDateToSelect), $"Fail: endDateTimeEditor does not has previous value when entered invalid value under its input and pressing tab, expected value as '{endDateToSelect}' but getting value as '{endDateTimeEditor.DateControl.Value}'");

                    // Setting StartDate to Empty Value manually
                    startDateTimeEditor.DateControl.Text = OpenQA.Selenium.Keys.Delete;
                    // The text is set to the Delete key to clear the input. After tabbing out, the
                    // earlier value, 1 January 2008 05:20, must return instead of an empty value.
                    startDateTimeEditor.Tabout();
                    FrameworkUnitTestAssertion.Assert(startDateTimeEditor.DateControl.HasDateTimeValueMatchWithWait(startDateToSelect), $"Fail: startDateTimeEditor does not has previous value when clearing its value and pressing tab, expected value as '{startDateToSelect}' but getting value as '{startDateTimeEditor.DateControl.Value}'");

                    // The typed text carries only date digits, so the expected suggestions have
                    // midnight times. For example, "06042018" under "ddMMyyyy" means 6 April 2018
                    // 00:00.
                    endDateToSelect = new DateTime(2015, 5, 5, 0, 0, 0);
                    startDateToSelect = new DateTime(2018, 4, 6, 0, 0, 0);
                    
                    // Setting EndDate using suggestion tooltip
                    endDateTimeEditor.DateControl.OpenToolTipForText(endDateToSelect.ToString(TooltipStringFormat));
                    // The tooltip for the typed end date must open and offer 5 May 2015 00:00.
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.DateControl.SuggestionTooltip.IsToolTipOpened(), $"Suggestion tool tip does not opened for text '050515' for EndDate editor.");
                    FrameworkUnitTestAssertion.Assert(
                        endDateTimeEditor.DateControl.ToolTipHasSuggestion(endDateToSelect),
                        $"Suggestion tool tip does not have correct suggestion for text '050515' for EndDate editor." +
                        $"Expected:'{endDateToSelect}' Getting:'{endDateTimeEditor.DateControl.GetSuggestedDateTime()}'");

                    // Choosing the suggestion sets the end value. It is checked only after saving
                    // and reopening.
                    endDateTimeEditor.DateControl.SuggestionTooltip.SelectToolTipSuggestion();

                    // Setting StartDate using suggestion tooltip
                    startDateTimeEditor.DateControl.OpenToolTipForText(startDateToSelect.ToString(TooltipStringFormat));
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.DateControl.SuggestionTooltip.IsToolTipOpened(), $"Suggestion tool tip does not opened for text '040618' for StartDate editor.");
                    FrameworkUnitTestAssertion.Assert(
                        endDateTimeEditor.DateControl.ToolTipHasSuggestion(startDateToSelect),
                        $"Suggestion tool tip does not have correct suggestion for text '040618' for StartDate editor." +
                        $"Expected:'{startDateToSelect}' Getting:'{startDateTimeEditor.DateControl.GetSuggestedDateTime()}'");

                    // Choosing the start suggestion is followed directly by the save, and the grid
                    // must then close.
                    startDateTimeEditor.DateControl.SuggestionTooltip.SelectToolTipSuggestion();
                    editDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(
                        editDialog.PropertyGrid.IsPropertyGridClosed(), "Unable to save property grid after updating DateTime Editor value using suggestion tool tip");

                    // Waits for the spinner before the grid is used again.
                    endDateTimeEditor.WaitUntilSpinnerGone();

                    OpenPropertyGridAndInitialize(reportListPage);

                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.IsLoaded(), "Unable to edit property grid again once DateTime editor value has been changed and saved.");

                    // Both values chosen from the tooltips must still be there after the reopen,
                    // at midnight.
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.DateControl.HasDateTimeValue(endDateToSelect),
                        $"DateTime value does not get saved when selecting using suggestion tool tip for EndDate editor." +
                        $"Expected:'{endDateToSelect}' Getting:'{endDateTimeEditor.DateControl.Value}'");

                    FrameworkUnitTestAssertion.Assert(startDateTimeEditor.DateControl.HasDateTimeValue(startDateToSelect),
                        $"DateTime value does not get saved when selecting using suggestion tool tip for StartDate editor." +
                        $"Expected:'{startDateToSelect}' Getting:'{startDateTimeEditor.DateControl.Value}'");

                    // Sets both editors to the current date and time and saves. The row is left
                    // away from the fixed values asserted earlier.
                    endDateTimeEditor.SelectDateTimeFromCalendar(DateTime.Now);
                    startDateTimeEditor.SelectDateTimeFromCalendar(DateTime.Now);
                    editDialog.SubmitValueOnPropertyGrid();

                    // Checking that previous value is picked properly when editing the editor
                    OpenPropertyGridAndInitialize(reportListPage);
                    // The dialog must open again after the reset save.
                    FrameworkUnitTestAssertion.Assert(endDateTimeEditor.IsLoaded(), "Unable to edit property grid again once DateTime editor value has been changed and saved.");
                    // Picks 12 December 1995 from the calendar, then sets the slider to 11:45:20.
                    // Only the hour and minute are read back; the seconds are not checked.
                    endDateTimeEditor.DateControl.OpenCalendarAndSelectDate(new DateTime(1995, 12, 12, 0, 0, 0));
                    endDateTimeEditor.CalendarTimeSlider.SetTime(new TimeSpan(11, 45, 20));
                    int hour = endDateTimeEditor.CalendarTimeSlider.EditorHour;
                    FrameworkUnitTestAssertion.Assert(hour == 11, $"Fail: Not getting correct value under Hour after entering value as 11, getting value as {hour}");
                    int minutes = endDateTimeEditor.CalendarTimeSlider.EditorMinutes;
                    FrameworkUnitTestAssertion.Assert(minutes == 45, $"Fail: Not getting correct value under Minutes after entering value as 45, getting value as {minutes}");
                    // Picking another day, 12 October 1995, must leave the slider at 11 and 45, so
                    // changing the date keeps the time already chosen.
                    endDateTimeEditor.DateControl.OpenCalendarAndSelectDate(new DateTime(1995, 10, 12, 0, 0, 0));
                    hour = endDateTimeEditor.CalendarTimeSlider.EditorHour;
                    FrameworkUnitTestAssertion.Assert(hour == 11, $"Fail: Not getting previous value under Hour after selecting new date, getting value as {hour}");
                    minutes = endDateTimeEditor.CalendarTimeSlider.EditorMinutes;
                    FrameworkUnitTestAssertion.Assert(minutes == 45, $"Fail: Not getting previous value under Minutes after selecting new date, getting value as {minutes}");
                });
        }

        /// <summary>
        /// Variant of the date fixture's helper without the row-presence assertion. The dialog
        /// title differs, and it also applies TimeFormat to both editors.
        /// </summary>
        private void OpenPropertyGridAndInitialize(BasePage page)
        {
            string row = "DateTimeEditorTest";
            reportListPage.ReportViewer.GridView.ExecuteActionForRow(row, "Edit");

            // The title has to match the dialog that opens for the "DateTimeEditorTest" row.
            editDialog = new PropertyGridDialog(page, "Edit Date Time Editors Test");
            editDialog.IsColumnPropertyEditorDialog = true;

            endDateTimeEditor = editDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("EndDate");
            startDateTimeEditor = editDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("StartDate");

            endDateTimeEditor.DateControl.Culture = Culture;
            startDateTimeEditor.DateControl.Culture = Culture;

            // Keeps the editors' time handling in step with TimeFormat, which the 12-hour subclass
            // also writes to the portal settings.
            endDateTimeEditor.TimeFormat = TimeFormat;
            startDateTimeEditor.TimeFormat = TimeFormat;
        }
    }

    /// <summary>
    /// Runs the whole date-time test as a new account with en-GB culture and typed dates in
    /// day-first order.
    /// </summary>
    internal class DateTimePickerEditorCultureTest : DateTimePickerEditorWebTest
    {
        /// <summary>
        /// Null until AddNewAccount runs. UserId reads it, so the account exists before BasicTest
        /// logs in.
        /// </summary>
        private Account newUser;

        [OneTimeSetUp]
        public void AddNewAccount()
        {
            // Culture resolves to the override here, so the account is created with "en-GB".
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }
        public override string Culture => "en-GB";

        public override string Password => "<test-user-password>";

        public override string UserId => newUser.EmailAddress;

        /// <summary>
        /// Day-first order: 6 April 2018 is typed as "06042018".
        /// </summary>
        public override string TooltipStringFormat => "ddMMyyyy";

        [OneTimeTearDown]
        public void Teardown()
        {
            // Removes the created account with a system context after all tests in the fixture
            // have finished.
            AccountService.Instance.Delete(new SystemUserContext(), newUser.AccountID);
        }
    }

    /// <summary>
    /// Runs the date-time test with the portal time format switched to 12-hour and restores the
    /// previous format afterwards.
    /// </summary>
    internal class DateTimePickerEditor12HourFormatWebTest : DateTimePickerEditorWebTest
    {
        /// <summary>
        /// Fetched when the fixture is constructed. SetUp and TearDown change this same object and
        /// then call SaveSettings.
        /// </summary>
        private PortalSettings portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();

        /// <summary>
        /// Holds the portal's format from before the change, so TearDown can put it back.
        /// </summary>
        private TimeFormats defaultTimeFormat;

        public override TimeFormats TimeFormat => TimeFormats.Use12HourFormat;

        [OneTimeSetUp]
        public void SetUp()
        {
            // The original value is read before it is overwritten; otherwise the teardown would
            // restore the 12-hour value.
            defaultTimeFormat = portalSettings.TimeFormat;
            portalSettings.TimeFormat = TimeFormats.Use12HourFormat;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }

        [OneTimeTearDown]
        public void TearDown()
        {
            // Restores and saves the remembered format once all the tests have run.
            portalSettings.TimeFormat = defaultTimeFormat;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
        }
    }

    /// <summary>
    /// Combines the 12-hour portal setting with a de-DE account. NUnit runs the base class's
    /// OneTimeSetUp before AddNewAccount, and the base teardown after this class's teardown.
    /// </summary>
    internal class DateTimePickerEditorCultureIn12HourWebTest : DateTimePickerEditor12HourFormatWebTest
    {
        private Account newUser;

        [OneTimeSetUp]
        public void AddNewAccount()
        {
            // Creates the account with "de-DE", the overridden Culture.
            newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(Culture);
        }

        public override string Culture => "de-DE";

        public override string Password => "<test-user-password>";

        public override string UserId => newUser.EmailAddress;

        /// <summary>
        /// Day-first order for the de-DE account: 5 May 2015 is typed as "05052015".
        /// </summary>
        public override string TooltipStringFormat => "ddMMyyyy";

        [OneTimeTearDown]
        public void Teardown()
        {
            // Deletes the account created for this fixture once its tests are done.
            AccountService.Instance.Delete(new SystemUserContext(), newUser.AccountID);
        }
    }

    /// <summary>
    /// Gives the folder a single action that edits a new FormEditors entity and stores it on save.
    /// </summary>
    public class EditorsTestFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// The proposed actions and types are ignored. Every call returns an array with exactly
        /// this one action.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var actions = new System.Collections.Generic.List<BaseActionType>();
       
            // The new entity gets the folder's id before editing. DisplayType None is set on the
            // action.
            actions.Add(new EditObjectAction(typeof(FormEditors), "Editor Test", "Testing all editors", "", "Editors Test", new FormEditors() { FolderId = folder.FolderID }, 
                (TorveNor.ServiceLayer.Utilities.AbstractUserContext context, object o) =>
                {
                    // The callback receives the edited object and stores it as a FormEditors.
                    FormEditors entity = o as FormEditors;
                    entity.Store();
                })
            { DisplayType = ActionDisplayType.None });
        
            // Returns the one-element list as the array the override expects.
            return actions.ToArray();
        }
    }
}
