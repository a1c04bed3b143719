/*
 * NUnit test that checks which report viewer panels on one page reload when flows raise a refresh
 * event carrying a folder and a key. It loads fourteen ReportViewerPart panels, switches each to a
 * view mode and confirms that the mode loaded, then asserts that all of them are empty. Inside a
 * try block it starts flows through FlowEngine in four steps, and after each step it asserts,
 * panel by panel, either emptiness or an exact count. A cleanup flow in the finally block runs
 * last. Every check reports through FrameworkUnitTestAssertion with a message naming the view and
 * the case.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    /// <summary>
    /// A collection of report related tests.
    /// </summary>
    [TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// To verify report viewer part refresh if the key and folder are matching and also not refresh if folder is not matching
        /// </summary>
        [Test]
        public void ReportUpdateByFolderAndKeyEvent()
        {
            // The whole test runs in one browser session, so all the panel objects found here stay
            // in use across every event step below.
            WebTestRunner.RunTest(driver =>
            {
                // Used only to build HomePage, together with the page name passed beside it.
                string reportUpdateByFolderAndKeyEventPageId = "d15dba6a-1b54-11ea-9ca5-902b34b3f4ae";
                // This page id is a fixed identifier, and every panel guid below must exist on
                // that page. Changing the page without updating the guids makes GetComponentByID
                // fail before any refresh behaviour is tested.
                HomePage homePage = new HomePage(driver, reportUpdateByFolderAndKeyEventPageId, "FolderAndKeyEventTestPage");
                // The portal spinner must be gone before panels are looked up, because the panels
                // are found on the page by id.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // This is the first of seven panels, one per display style, that are each switched
                // to their style and must finish loading before the next one is touched. They are
                // the only panels expected to refresh at the third event step.
                string gridViewerPartGuid = "fb9e3868-7d47-421e-b2d6-06114cadc1ab";
                // The generic argument sets the page model: every panel here is read as a
                // ReportViewerPart, whatever mode it is switched to afterwards. The local is then
                // reused by every later check.
                ReportViewerPart gridViewerPart = homePage.GetComponentByID<ReportViewerPart>(gridViewerPartGuid);
                // Setting ReportViewMode changes how the panel is shown, so WaitUntilSpinnerGone
                // must come before the IsViewLoaded assertion. Otherwise the check could run
                // against the old view.
                gridViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                gridViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // Each mode has a matching view property that the checks must use: Grid with
                // GridView, Cells with CellView, Blurb with BlurbView, Text with TextView, Matrix
                // with MatrixView, Calendar with CalendarView and Charts with ChartView. Changing
                // a panel's mode means changing every view property used for it further down.
                FrameworkUnitTestAssertion.Assert(
                    gridViewerPart.ReportViewer.GridView.IsViewLoaded(),
                     "Fail : Report viewer not loaded with GridView");

                // Cells is the mode the messages call the layout based view.
                string layoutBasedPartGuid = "e871e84d-cd38-4942-b485-fe5c0f61553b";
                ReportViewerPart layoutBasedPart = homePage.GetComponentByID<ReportViewerPart>(layoutBasedPartGuid);
                layoutBasedPart.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                layoutBasedPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   layoutBasedPart.ReportViewer.CellView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Layout Based View");

                // Blurb is the mode the messages call the rich text view.
                string richTextPartGuid = "bb296533-b231-4571-9f75-0b252b0b86f2";
                ReportViewerPart richTextPart = homePage.GetComponentByID<ReportViewerPart>(richTextPartGuid);
                richTextPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                richTextPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   richTextPart.ReportViewer.BlurbView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Rich Text View");

                // Text is the mode the messages call the text list view.
                string textListPartGuid = "22833dea-0963-46ac-a298-da5fe5e8e9f7";
                ReportViewerPart textListPart = homePage.GetComponentByID<ReportViewerPart>(textListPartGuid);
                textListPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                textListPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   textListPart.ReportViewer.TextView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Text List View");

                // This matrix panel is never checked by row count once data is expected; later
                // steps read its first cell instead.
                string matrixPartGuid = "c5c4a637-acdb-458c-a8f4-9a3c2f090758";
                ReportViewerPart matrixPart = homePage.GetComponentByID<ReportViewerPart>(matrixPartGuid);
                matrixPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                matrixPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   matrixPart.ReportViewer.MatrixView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Matrix View");

                // The calendar is the only mode that needs extra setup after its load check.
                string calendarPartGuid = "d771a57f-8687-4f3f-ab9a-c0c2777670f1";
                ReportViewerPart calendarPart = homePage.GetComponentByID<ReportViewerPart>(calendarPartGuid);
                calendarPart.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                calendarPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   calendarPart.ReportViewer.CalendarView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Calendar View");
                // The calendar is switched to month mode before its data check. Every later check
                // of this panel counts events on today's date through MonthMode.
                calendarPart.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                // Only the calendar panels get this IsDataLoaded call, made on the ReportViewer
                // rather than on the view. It runs before the baseline, which still expects zero
                // events today.
                FrameworkUnitTestAssertion.Assert(calendarPart.ReportViewer.IsDataLoaded(),
                   "Fail : Data is not loaded on Report viewer with Calendar View");

                // No chart type is set yet, so only ChartView's own load check runs here.
                string chartsPartGuid = "442b201a-3b9c-443b-9970-c876dfe8f074";
                ReportViewerPart chartsPart = homePage.GetComponentByID<ReportViewerPart>(chartsPartGuid);
                chartsPart.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartsPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   chartsPart.ReportViewer.ChartView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Charts View");

                // From here on, the panels belong to a second set: six "WithoutKey" panels plus
                // the root-folder grid. They stay empty until the last event step and then expect
                // 2 rows, while the first set expects 1.
                string layoutBasedPartWithoutKeyGuid = "04b004f9-378e-44d5-a516-ead5f9d10a11";
                // Same Cells and CellView pairing as the first layout panel. Only the guid
                // differs, and its later expectations are those of the second set.
                ReportViewerPart layoutBasedPartWithoutKey = homePage.GetComponentByID<ReportViewerPart>(layoutBasedPartWithoutKeyGuid);
                layoutBasedPartWithoutKey.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                layoutBasedPartWithoutKey.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   layoutBasedPartWithoutKey.ReportViewer.CellView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Layout Based View");

                // Blurb with BlurbView again, this time for the second set.
                string richTextPartWithoutKeyGuid = "a39d15c9-d6a6-49fc-8b34-18b50d732f1e";
                ReportViewerPart richTextPartWithoutKey = homePage.GetComponentByID<ReportViewerPart>(richTextPartWithoutKeyGuid);
                richTextPartWithoutKey.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                richTextPartWithoutKey.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   richTextPartWithoutKey.ReportViewer.BlurbView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Rich Text View");

                // Text with TextView again, this time for the second set.
                string textListPartWithoutKeyGuid = "0dc70457-dbde-442f-a669-00896f7a9b2b";
                ReportViewerPart textListPartWithoutKey = homePage.GetComponentByID<ReportViewerPart>(textListPartWithoutKeyGuid);
                textListPartWithoutKey.ReportViewer.ReportViewMode = ReportViewMode.Text;
                textListPartWithoutKey.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   textListPartWithoutKey.ReportViewer.TextView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Text List View");

                // Matrix with MatrixView; at the end this panel's first cell is expected to read
                // "2" rather than "1".
                string matrixPartWithoutKeyGuid = "1d3acb00-cc68-4eeb-95b0-ce60c447d7ba";
                ReportViewerPart matrixPartWithoutKey = homePage.GetComponentByID<ReportViewerPart>(matrixPartWithoutKeyGuid);
                matrixPartWithoutKey.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                matrixPartWithoutKey.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   matrixPartWithoutKey.ReportViewer.MatrixView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Matrix View");

                // Second calendar panel; its later counts are also read for DateTime.Now.
                string calendarPartWithoutKeyGuid = "91817fc5-a725-4451-a0a5-4da4ec85534e";
                ReportViewerPart calendarPartWithoutKey = homePage.GetComponentByID<ReportViewerPart>(calendarPartWithoutKeyGuid);
                calendarPartWithoutKey.ReportViewer.ReportViewMode = ReportViewMode.Calendar;
                calendarPartWithoutKey.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   calendarPartWithoutKey.ReportViewer.CalendarView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Calendar View");
                // The same month mode switch is needed for the second calendar panel, because its
                // checks also go through MonthMode.
                calendarPartWithoutKey.ReportViewer.CalendarView.CalendarViewMode = CalendarView.CalendarType.Month;
                FrameworkUnitTestAssertion.Assert(calendarPartWithoutKey.ReportViewer.IsDataLoaded(),
                   "Fail : Data is not loaded on Report viewer with Calendar View");

                // Second chart panel, left on whatever chart type it loads with until its last
                // step.
                string chartsPartWithoutKeyGuid = "53361b5a-35dd-4af2-8a01-c6392bfed1b9";
                ReportViewerPart chartsPartWithoutKey = homePage.GetComponentByID<ReportViewerPart>(chartsPartWithoutKeyGuid);
                chartsPartWithoutKey.ReportViewer.ReportViewMode = ReportViewMode.Charts;
                chartsPartWithoutKey.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   chartsPartWithoutKey.ReportViewer.ChartView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with Charts View");

                // In every step this root-folder grid is checked together with the "WithoutKey"
                // panels, not with the first grid. It expects 2 rows at the end.
                string gridViewerPartWithRootFolderGuid = "622edded-d046-4fd4-8760-f9bab737cea7";
                ReportViewerPart gridViewerPartWithRootFolder = homePage.GetComponentByID<ReportViewerPart>(gridViewerPartWithRootFolderGuid);
                // Grid mode again, so it pairs with GridView just like the first grid panel. The
                // two grids differ only by guid and by the counts expected of them later.
                gridViewerPartWithRootFolder.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                gridViewerPartWithRootFolder.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                   gridViewerPartWithRootFolder.ReportViewer.GridView.IsViewLoaded(),
                   "Fail : Report viewer not loaded with GridView");

                // Baseline check: every panel must show "no data" before any flow runs. Without
                // it, a later "still empty" assertion could not tell a refresh that was correctly
                // ignored from a panel that was never empty.
                FrameworkUnitTestAssertion.Assert(gridViewerPart.ReportViewer.GridView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on grid view when no data is present");

                // The baseline order (grid, rich text, layout, text list, matrix, calendar,
                // charts) does not follow the load order above, and no check here depends on the
                // one before it.
                FrameworkUnitTestAssertion.Assert(richTextPart.ReportViewer.BlurbView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on rich text view when no data is present");

                FrameworkUnitTestAssertion.Assert(layoutBasedPart.ReportViewer.CellView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on layout based view when no data is present");

                // The text list panel gets the same HasNoDataWithWait empty check that its
                // second-set twin gets further down.
                FrameworkUnitTestAssertion.Assert(textListPart.ReportViewer.TextView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on text list view when no data is present");

                // The matrix panel's empty state is checked the same way as the grid's; its cell
                // is only read once data is expected.
                FrameworkUnitTestAssertion.Assert(matrixPart.ReportViewer.MatrixView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on matrix view when no data is present");

                // The calendar shows no "no data" message, so emptiness is checked as zero events
                // on today's date. This is why month mode was chosen when the panel loaded. It
                // uses DateTime.Now, so a run that crosses midnight between the flow and this
                // check would look at a different day.
                FrameworkUnitTestAssertion.Assert(calendarPart.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                                                 $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {calendarPart.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                // The chart view answers the same HasNoDataWithWait as the table-like views; only
                // the calendar needs an event count.
                FrameworkUnitTestAssertion.Assert(chartsPart.ReportViewer.ChartView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on charts view when no data is present");

                // Even before any refresh, the root-folder grid is grouped with the second set in
                // this baseline.
                FrameworkUnitTestAssertion.Assert(gridViewerPartWithRootFolder.ReportViewer.GridView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on grid view when no data is present");

                // The second set is checked in the same view order as the first.
                FrameworkUnitTestAssertion.Assert(richTextPartWithoutKey.ReportViewer.BlurbView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on rich text view when no data is present");

                FrameworkUnitTestAssertion.Assert(layoutBasedPartWithoutKey.ReportViewer.CellView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on layout based view when no data is present");

                FrameworkUnitTestAssertion.Assert(textListPartWithoutKey.ReportViewer.TextView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on text list view when no data is present");

                FrameworkUnitTestAssertion.Assert(matrixPartWithoutKey.ReportViewer.MatrixView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on matrix view when no data is present");

                // Zero events today on the second calendar, read through MonthMode like the first.
                FrameworkUnitTestAssertion.Assert(calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                                                 $" Number of Event is not matching on current date of reportViewerPartAsCalendar, Expected '0' , but getting {calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                FrameworkUnitTestAssertion.Assert(chartsPartWithoutKey.ReportViewer.ChartView.HasNoDataWithWait(),
                                                  "Fail: 'No data to display' message is not shown on charts view when no data is present");

                // Every flow the test starts runs inside this try, so the finally flow still runs
                // after a failed assertion. The setup above the try only reads the page and starts
                // no flows, so nothing there needs this cleanup.
                try
                {
                    // These two flows run back to back with no wait between them. Per the
                    // assertion messages, the event they raise carries a matching key but a
                    // different folder. Every panel must still be empty afterwards.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");
                    // StartSyncFlow's result is not used, so only the panel checks below show what
                    // these two flows did.
                    FlowEngine.StartSyncFlow("2835426a-1be4-11ea-9ca5-902b34b3f4ae");

                    // From here on each panel is checked again in the same order as the baseline.
                    // The HasNoDataWithWait checks wait for the "no data" state before passing or
                    // failing.
                    FrameworkUnitTestAssertion.Assert(gridViewerPart.ReportViewer.GridView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with grid view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    // Same call as the baseline, so a panel that filled after the flows fails here
                    // with the message for a matching key and a different folder.
                    FrameworkUnitTestAssertion.Assert(richTextPart.ReportViewer.BlurbView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with rich text view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(layoutBasedPart.ReportViewer.CellView.HasNoDataWithWait(),
                                                     "Fail: Report viewer with layout based view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                     "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(textListPart.ReportViewer.TextView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with text list view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(matrixPart.ReportViewer.MatrixView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with matrix view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    // The interpolated message is built before Assert is called, so
                    // GetNumberOfEventOnDate runs and reads DateTime.Now even when the check
                    // passes. If the day changes between the two reads, the count in the message
                    // belongs to a different date than the one checked.
                    FrameworkUnitTestAssertion.Assert(calendarPart.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                                                      $"Fail: Number of Event is not matching on current date of reportViewerPartAsCalendar, " +
                                                      $"Report viewer with calendar view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different, " +
                                                      $"Expected '0', but getting {calendarPart.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    FrameworkUnitTestAssertion.Assert(chartsPart.ReportViewer.ChartView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with charts view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(gridViewerPartWithRootFolder.ReportViewer.GridView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with grid view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(richTextPartWithoutKey.ReportViewer.BlurbView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with rich text view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(layoutBasedPartWithoutKey.ReportViewer.CellView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with layout based view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(textListPartWithoutKey.ReportViewer.TextView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with text list view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    FrameworkUnitTestAssertion.Assert(matrixPartWithoutKey.ReportViewer.MatrixView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with matrix view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    // Same check for the second calendar; its message likewise calls
                    // GetNumberOfEventOnDate on every run.
                    FrameworkUnitTestAssertion.Assert(calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                                                      $"Fail: Number of Event is not matching on current date of reportViewerPartAsCalendar, " +
                                                      $"Report viewer with calendar view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different. " +
                                                      $"Expected '0' , but getting {calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    FrameworkUnitTestAssertion.Assert(chartsPartWithoutKey.ReportViewer.ChartView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with charts view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same but folderId on the on the step is different.");

                    // Per the assertion messages, this event matches neither the key nor the
                    // folder. All fourteen panels must stay exactly as they were after the
                    // previous step.
                    FlowEngine.StartSyncFlow("9b01bdcf-1be4-11ea-9ca5-902b34b3f4ae");

                    // As after the first pair, no spinner wait comes between this flow and the
                    // checks, which rely on HasNoDataWithWait alone.
                    FrameworkUnitTestAssertion.Assert(gridViewerPart.ReportViewer.GridView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with grid view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(richTextPart.ReportViewer.BlurbView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with rich text view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(layoutBasedPart.ReportViewer.CellView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with layout based view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(textListPart.ReportViewer.TextView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with text list view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(matrixPart.ReportViewer.MatrixView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with matrix view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    // Still zero for the first calendar. Only events on DateTime.Now's date are
                    // counted, so a refresh that added an event on another day would not show
                    // here.
                    FrameworkUnitTestAssertion.Assert(calendarPart.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                                                      $"Fail: Number of Event is not matching on current date of reportViewerPartAsCalendar, " +
                                                      $"Report viewer with calendar view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different, " +
                                                      $"Expected '0', but getting {calendarPart.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    FrameworkUnitTestAssertion.Assert(chartsPart.ReportViewer.ChartView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with charts view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    // The root-folder grid's expectation in this step is the same zero as every
                    // other panel's.
                    FrameworkUnitTestAssertion.Assert(gridViewerPartWithRootFolder.ReportViewer.GridView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with grid view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(richTextPartWithoutKey.ReportViewer.BlurbView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with rich text view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(layoutBasedPartWithoutKey.ReportViewer.CellView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with layout based view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(textListPartWithoutKey.ReportViewer.TextView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with text list view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    FrameworkUnitTestAssertion.Assert(matrixPartWithoutKey.ReportViewer.MatrixView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with matrix view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    // Zero events today on the second calendar, for the case where both key and
                    // folder differ.
                    FrameworkUnitTestAssertion.Assert(calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                                                      $"Fail: Number of Event is not matching on current date of reportViewerPartAsCalendar, " +
                                                      $"Report viewer with calendar view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different. " +
                                                      $"Expected '0' , but getting {calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    FrameworkUnitTestAssertion.Assert(chartsPartWithoutKey.ReportViewer.ChartView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with charts view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key and folderId is different.");

                    // This is the first flow after which panels are expected to fill: the first
                    // seven panels must show one row, one matrix count of 1, one calendar event
                    // today and a "Martin 1" slice, while the seven "WithoutKey" and root-folder
                    // panels must still be empty. Seeing both results in the same step is what
                    // shows that a matching key and folder are both required.
                    FlowEngine.StartSyncFlow("c563f3df-1be3-11ea-9ca5-902b34b3f4ae");
                    // This waits for the page spinner before any count is checked. The grid and
                    // rich text checks then poll for up to 10 seconds, while the layout and text
                    // list checks use their default wait.
                    homePage.WaitUntilSpinnerGone();

                    // C# evaluates arguments left to right, so the count in the message is read
                    // only after MatchDataRowsCountWithWait has finished waiting. A failure
                    // therefore shows the count at that moment, for example 0 if the refresh never
                    // arrived.
                    FrameworkUnitTestAssertion.Assert(gridViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                                                      $"Fail: Grid View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected: '1' and Actual: '{gridViewerPart.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // NumberOfRowsWithWait polls for up to ten seconds for exactly one row. The
                    // message then reads NumberOfRows once more, after the wait.
                    FrameworkUnitTestAssertion.Assert(richTextPart.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)),
                                                      $"Fail: Rich Text View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected: '1' and Actual: '{richTextPart.ReportViewer.BlurbView.NumberOfRows}'.");

                    FrameworkUnitTestAssertion.Assert(layoutBasedPart.ReportViewer.CellView.NumberOfRowsWithWait(1),
                                                     $"Fail: Layout Based View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                     $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                     $"Expected: '1' and Actual: '{layoutBasedPart.ReportViewer.CellView.NumberOfRows}'.");

                    FrameworkUnitTestAssertion.Assert(textListPart.ReportViewer.TextView.NumberOfRowsWithWait(1),
                                                      $"Fail: Text List View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected: '1' and Actual: '{textListPart.ReportViewer.TextView.NumberOfRows}'.");

                    // The matrix check reads cell (0, 0) once and compares it exactly to the
                    // string "1", with no wait. It relies on the spinner wait above and on the
                    // grid, rich text, layout and text list checks before it having already given
                    // the page time to refresh.
                    FrameworkUnitTestAssertion.Assert(matrixPart.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                                                      $"Fail : Matrix View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected:'1' and Actual :'{matrixPart.ReportViewer.MatrixView.GetCellValue(0, 0)}'");

                    // The expected count rises from 0 to 1 for this panel only, while its
                    // second-set twin is asserted at 0 further down.
                    FrameworkUnitTestAssertion.Assert(calendarPart.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1),
                                                      $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. " +
                                                      $"Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected '1' , but getting {calendarPart.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // The pie chart type is chosen only now, after the panel has data. The label
                    // check below looks for "Martin 1" and passes 10 as its second argument.
                    chartsPart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The label check below goes through ChartView.Pies, so the pie view is
                    // confirmed loaded first, right after the type is set.
                    FrameworkUnitTestAssertion.Assert(chartsPart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                                                      "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                    FrameworkUnitTestAssertion.Assert(chartsPart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10),
                                                      "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step.");

                    // The second set is now checked with messages for a different key but the same
                    // folder, starting with the root-folder grid as in the baseline.
                    FrameworkUnitTestAssertion.Assert(gridViewerPartWithRootFolder.ReportViewer.GridView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with grid view refreshes via 'ReportKeyUpdateForFolder' property, even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different " +
                                                      "but the folderId on the step is same as of the report viewer location.");

                    FrameworkUnitTestAssertion.Assert(richTextPartWithoutKey.ReportViewer.BlurbView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with rich text view refreshes via 'ReportKeyUpdateForFolder' property, even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different " +
                                                      "but the folderId on the step is same as of the report viewer location.");

                    FrameworkUnitTestAssertion.Assert(layoutBasedPartWithoutKey.ReportViewer.CellView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with layout based view refreshes via 'ReportKeyUpdateForFolder' property, even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different " +
                                                      "but the folderId on the step is same as of the report viewer location.");

                    FrameworkUnitTestAssertion.Assert(textListPartWithoutKey.ReportViewer.TextView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with text list view refreshes via 'ReportKeyUpdateForFolder' property, even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different " +
                                                      "but the folderId on the step is same as of the report viewer location.");

                    FrameworkUnitTestAssertion.Assert(matrixPartWithoutKey.ReportViewer.MatrixView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with matrix view refreshes via 'ReportKeyUpdateForFolder' property, even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different " +
                                                      "but the folderId on the step is same as of the report viewer location.");

                    // The second calendar must still show zero events for today even though the
                    // first one now shows one.
                    FrameworkUnitTestAssertion.Assert(calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 0),
                                                      $"Fail: Number of Event is not matching on current date of reportViewerPartAsCalendar, " +
                                                      $"Report viewer with calendar view refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same as of the report viewer location. " +
                                                      $"Expected '0' , but getting {calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    FrameworkUnitTestAssertion.Assert(chartsPartWithoutKey.ReportViewer.ChartView.HasNoDataWithWait(),
                                                      "Fail: Report viewer with charts view refreshes via 'ReportKeyUpdateForFolder' property, even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different " +
                                                      "but the folderId on the step is same as of the report viewer location.");

                    // The same flow runs here as at the first event step, and each time it is
                    // followed by a second flow. Keep the pairs together and in this order,
                    // because the row counts asserted afterwards depend on what these flows leave
                    // behind.
                    FlowEngine.StartSyncFlow("969fb899-5154-11e9-9c74-902b34b3f4ae");
                    FlowEngine.StartSyncFlow("11d9329b-1be4-11ea-9ca5-902b34b3f4ae");

                    // Unlike the first pair, this pair is followed by a page spinner wait, and the
                    // checks after it expect counts rather than empty panels.
                    homePage.WaitUntilSpinnerGone();

                    // The first set of panels must still show exactly 1 row after this second
                    // refresh. The assertion messages treat a change here as those panels
                    // refreshing on an event that was not meant for them, so this check guards
                    // against refreshes leaking between the sets.
                    FrameworkUnitTestAssertion.Assert(gridViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                                                      $"Fail: Grid View: Report viewer refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same. " +
                                                      $"Expected: '1' and Actual: '{gridViewerPart.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // The rich text panel is compared with the same 1 as after the previous step,
                    // so an extra row from this pair would fail it.
                    FrameworkUnitTestAssertion.Assert(richTextPart.ReportViewer.BlurbView.NumberOfRowsWithWait(1, TimeSpan.FromSeconds(10)),
                                                      $"Fail: Rich Text View: Report viewer refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same. " +
                                                      $"Expected: '1' and Actual: '{richTextPart.ReportViewer.BlurbView.NumberOfRows}'.");

                    FrameworkUnitTestAssertion.Assert(layoutBasedPart.ReportViewer.CellView.NumberOfRowsWithWait(1),
                                                      $"Fail: Layout Based View: Report viewer refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same. " +
                                                      $"Expected: '1' and Actual: '{layoutBasedPart.ReportViewer.CellView.NumberOfRows}'.");

                    FrameworkUnitTestAssertion.Assert(textListPart.ReportViewer.TextView.NumberOfRowsWithWait(1),
                                                      $"Fail: Text List View: Report viewer refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same. " +
                                                      $"Expected: '1' and Actual: '{textListPart.ReportViewer.TextView.NumberOfRows}'.");

                    // The matrix cell is read twice with no wait: once for the comparison and once
                    // more for the message, so the two reads can differ if the page is still
                    // changing.
                    FrameworkUnitTestAssertion.Assert(matrixPart.ReportViewer.MatrixView.GetCellValue(0, 0) == "1",
                                                      $"Fail : Matrix View: Report viewer refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same. " +
                                                       $"Expected:'1' and Actual :'{matrixPart.ReportViewer.MatrixView.GetCellValue(0, 0)}'");

                    // The first calendar must still count one event today, not two.
                    FrameworkUnitTestAssertion.Assert(calendarPart.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 1),
                                                      $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. " +
                                                      $"Report viewer refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same. " +
                                                      $"Expected '1' , but getting {calendarPart.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // The chart type is set again here, even though it was already set to pies
                    // earlier for this same panel, before checking that the "Martin 1" label is
                    // still there.
                    chartsPart.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The pie view is confirmed loaded again after the type is reassigned, before
                    // the label lookup.
                    FrameworkUnitTestAssertion.Assert(chartsPart.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                                                      "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                    FrameworkUnitTestAssertion.Assert(chartsPart.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 1", 10),
                                                      "Fail: 'Martin 1' pie label is not displayed on reportViewerPartAsChart, hence Report viewer refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      "even when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are different but the folderId on the step is same.");

                    // The second set of panels must now show 2 rows, matrix value "2", two
                    // calendar events today and a "Martin 2" slice. The first set was asserted at
                    // 1 just above. The two counts differ so that a panel that wrongly picked up
                    // the other set's refresh would show the wrong number instead of passing by
                    // chance.
                    FrameworkUnitTestAssertion.Assert(gridViewerPartWithRootFolder.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)),
                                                      $"Fail: Grid View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected: '2' and Actual: '{gridViewerPartWithRootFolder.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // The second-set rich text panel waits up to ten seconds for exactly 2 rows,
                    // the same timeout its first-set twin used for 1.
                    FrameworkUnitTestAssertion.Assert(richTextPartWithoutKey.ReportViewer.BlurbView.NumberOfRowsWithWait(2, TimeSpan.FromSeconds(10)),
                                                      $"Fail: Rich Text View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected: '2' and Actual: '{richTextPartWithoutKey.ReportViewer.BlurbView.NumberOfRows}'.");

                    // No timeout argument is passed, so CellView's default wait applies, as it did
                    // for the first layout panel.
                    FrameworkUnitTestAssertion.Assert(layoutBasedPartWithoutKey.ReportViewer.CellView.NumberOfRowsWithWait(2),
                                                      $"Fail: Layout Based View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected: '2' and Actual: '{layoutBasedPartWithoutKey.ReportViewer.CellView.NumberOfRows}'.");

                    FrameworkUnitTestAssertion.Assert(textListPartWithoutKey.ReportViewer.TextView.NumberOfRowsWithWait(2),
                                                      $"Fail: Text List View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected: '2' and Actual: '{textListPartWithoutKey.ReportViewer.TextView.NumberOfRows}'.");

                    // An exact string comparison: "2" passes, but " 2" or "2.0" fails. The cell is
                    // read once, with no wait.
                    FrameworkUnitTestAssertion.Assert(matrixPartWithoutKey.ReportViewer.MatrixView.GetCellValue(0, 0) == "2",
                                                      $"Fail : Matrix View: Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected:'2' and Actual :'{matrixPartWithoutKey.ReportViewer.MatrixView.GetCellValue(0, 0)}'");

                    // Two events on today's date for the second calendar, while its twin was just
                    // asserted at one.
                    FrameworkUnitTestAssertion.Assert(calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.HasNumberOfEventOnDate(DateTime.Now, 2),
                                                      $"Fail: Calendar View: Number of Event is not matching on current date of reportViewerPartAsCalendar. " +
                                                      $"Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                      $"when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step. " +
                                                      $"Expected '2' , but getting {calendarPartWithoutKey.ReportViewer.CalendarView.MonthMode.GetNumberOfEventOnDate(DateTime.Now)}");

                    // This is the only place the "WithoutKey" chart panel is switched to pies. It
                    // is asserted empty earlier and only gets data in this step.
                    chartsPartWithoutKey.ReportViewer.ChartView.Type = ChartTypes.Pies;
                    // The pie view must be loaded before the label check reads
                    // ChartView.Pies.PieChart.
                    FrameworkUnitTestAssertion.Assert(chartsPartWithoutKey.ReportViewer.ChartView.Pies.IsTypeViewLoaded(),
                                                       "Fail: Pies Chart view is not loaded as default view on report viewer when no other charts type is present on report.");

                    FrameworkUnitTestAssertion.Assert(chartsPartWithoutKey.ReportViewer.ChartView.Pies.PieChart.HasPieLabel("Martin 2", 10),
                                                      "Fail: 'Martin 2' pie label is not displayed on reportViewerPartAsChart, hence Report viewer does not refreshes via 'ReportKeyUpdateForFolder' property, " +
                                                       "when Report viewer key and 'SendRefreshReportByFolderAndKeyEvent' step key are same along with the folderId on the on the step.");
                }
                finally
                {
                    // This flow runs in the finally block, so it runs whether the assertions above
                    // pass or throw. Any flow added to the try block that changes server data
                    // should be undone here too, otherwise later runs start from a state these "no
                    // data" checks do not expect.
                    FlowEngine.StartSyncFlow("666cb0ab-5155-11e9-9c74-902b34b3f4ae");
                }
            });
        }
    }
}
