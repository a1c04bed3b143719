/*
 * Drives the report runtime service through whole report view lifecycles. Each test builds a view
 * context for a stored report and folder, then may change its configuration or a runtime-editable
 * filter and push that through UpdateReportViewInfo. It then asserts on the returned context and
 * releases it. Several tests also check HasChangesInConfiguration, expecting it set after an edit
 * and cleared after DiscardChanges or after the original value is put back. The folder-filter
 * tests build their expected rows separately from FolderService listings and compare them in order
 * with column 0 of the report result. The tests share the runtimeService, userContext and folderId
 * members.
 */
namespace JaltaTec.UnitTests.Design.Flow
{
    using JaltaTec.UnitTests.Tests.Design.Reporting;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.Service.Comunication;
    using TorveNor.Design.Report.Service.FilterFactory;
    using TorveNor.Design.Report.Service.Utils;
    using TorveNor.Design.Report.SubcalcFields;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;
    using System;
    using System.Diagnostics;
    using System.Linq;

    public partial class ReportingTests : AbstractReportTest
    {
        /// <summary>
        /// Stored report ids and a folder id that the tests below open; BASE_REPORT_ID feeds
        /// DateFiltersTest, RTE_REPORT_ID the chart test, DATETIME_FILTERS_REPORT_ID the date-time
        /// filter test, and the folder id serves as the current folder for every folder-filter
        /// test.
        /// </summary>
        private const string BASE_REPORT_ID = "ce628a11-86d7-4029-bdbd-9fd6529a44ef";
        private const string RTE_REPORT_ID = "6a46d345-5050-4706-8601-3120d17bbe61";
        private const string DATETIME_FILTERS_REPORT_ID = "599b3665-3467-4541-9176-733948694a17";
        private const string IN_FOLDER_FILTER_TEST_FOLDER_ID = "707c579a-e685-11e9-9c41-e0d55e923878";
        /// <summary>
        /// Adds a grouping and a user-defined bar chart, checks that the context records them as
        /// changes, then discards and checks that both the change flag and the charts are gone.
        /// </summary>
        public void UserDefinedChartSettingTest()
        {
            ReportViewContext viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, RTE_REPORT_ID, this.folderId,
                                                        null, null, null, 0, ReportTextOutputType.HTML);

            ReportViewConfiguration configuration = viewContext.Configuration;
            // The chart's count subcalculation uses the same Studio field the report is grouped
            // on, so it yields one count per studio group.
            configuration.Groups = new[] { "Studio" };
            var chartType = ChartType.Bar;
            var subcalcDefinition = new SubCalcFieldDefinition
            {
                FieldName = "Studio",
                OutputName = "Count(Studio)",
                TypeOfCalc = CalculationType.Count
            };
            var chartInfo = new ChartInfo
            {
                ChartType = chartType,
                FieldsDefinition = new[] { subcalcDefinition },
                Title = "Test Chart"
            };
            configuration.UserCharts = new[] { chartInfo };
            // The service returns a new context, so viewContext and configuration are reassigned;
            // the assertions must read the returned copy, not the one edited above.
            viewContext = this.runtimeService.UpdateReportViewInfo(this.userContext, viewContext.ContextId, configuration, 0, ReportTextOutputType.HTML);
            configuration = viewContext.Configuration;

            FrameworkUnitTestAssertion.Assert(viewContext.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.AssertNotEmpty(configuration.UserCharts, "Expected configuration should contain user defined charts");

            // DiscardChanges alone returns nothing to inspect, so the update call after it is what
            // produces a context whose flags and charts can be asserted.
            this.runtimeService.DiscardChanges(this.userContext, viewContext.ContextId);
            viewContext = this.runtimeService.UpdateReportViewInfo(this.userContext, viewContext.ContextId, new ReportViewConfiguration(), 0, ReportTextOutputType.HTML);
            configuration = viewContext.Configuration;

            FrameworkUnitTestAssertion.Assert(!viewContext.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.AssertIsEmpty(configuration.UserCharts, "Expected configuration should not contain user defined charts");

            // Ends the context's lifetime in the service once the test no longer needs it.
            this.runtimeService.ReleaseReportContext(this.userContext, viewContext.ContextId);
        }


        /// <summary>
        /// Tries to open every report configuration stored for the user, turning any exception into
        /// an assertion that names the report and its folder path.
        /// </summary>
        public void OpeningExistingReportsTest()
        {
            ElementRegistration[] registrations = ConfigurationStorageService.Instance.FindConfigurations(this.userContext, ElementType.Report);
            // The debug line is written only when at least one report was found.
            if(ArrayUtilities.IsNotEmpty(registrations))
            {
                Debug.WriteLine("Testing {0} entities of type {1}", registrations.Length, ElementType.Report);
            }
            foreach(ElementRegistration registration in registrations)
            {
                try
                {
                    // Only whether GetReportViewInfo throws matters here; the returned view is not
                    // checked.
                    var viewInfo = this.runtimeService.GetReportViewInfo(this.userContext, registration.ComponentRegistrationId);
                }
                catch(Exception ex)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Cannot open report {0} in folder {1}. Exception {2}", registration.EntityName, registration.FolderFullPath, ex);
                }
            }
        }

        /// <summary>
        /// Builds the context straight from a factory definition instead of through runtimeService,
        /// then fills the first page as HTML; it has no assertions, so it checks only that filling
        /// completes without an exception.
        /// </summary>
        public void DateFiltersTest()
        {
            ReportDefinition definition = MovieSQLReportFactory.GetReportDefinition(this.userContext, BASE_REPORT_ID);
            var context = new ReportViewContext(definition, this.folderId,
                                        this.userContext);
            ReportHelper.FillReportViewContext(context, 0, ReportTextOutputType.HTML, false);
        }

        /// <summary>
        /// Moves a runtime-editable date filter to a fixed date, expects one page of 7 rows and a
        /// change flag, then puts the old value back and expects the flag cleared.
        /// </summary>
        public void DateTimeFiltersTest()
        {
            ReportViewContext viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, DATETIME_FILTERS_REPORT_ID, this.folderId,
                                                            null, null, null, 0, ReportTextOutputType.HTML);
            ReportViewConfiguration configuration = viewContext.Configuration;
            string rteFilterName = "DVD Releasedate Greater Than";
            // The filter is found by its exact display name and cast with as, so a renamed filter
            // or one of another type leaves filter null and the next line throws.
            DateTimeFieldFilter filter = viewContext.RuntimeEditable.FirstOrDefault(item => item.Name == rteFilterName) as DateTimeFieldFilter;
            // The value is saved so that the test can restore it later.
            DateTime prevValue = filter.DateTimeValue;
            // The filter object is changed in place inside viewContext.RuntimeEditable; the
            // following update is what applies it and reruns the report.
            filter.DateTimeValue = new DateTime(2008, 10, 28, 1, 0, 0);

            viewContext = this.runtimeService.UpdateReportViewInfo(this.userContext, viewContext.ContextId, configuration, 0, ReportTextOutputType.HTML);
            configuration = viewContext.Configuration;
            int expectedPages = 1;
            int expectedRows = 7;
            FrameworkUnitTestAssertion.Assert(viewContext.PageCount == expectedPages, "Expected pages {0}. Got {1}.", expectedPages, viewContext.PageCount);
            FrameworkUnitTestAssertion.Assert(viewContext.DataViewRowCount == expectedRows, "Expected rows {0}. Got {1}.", expectedRows, viewContext.DataViewRowCount);
            FrameworkUnitTestAssertion.Assert(viewContext.HasChangesInConfiguration, "Expected configuration should contain changes");
            // Restore previous Date limit
            filter.DateTimeValue = prevValue;

            // After restoring, the test expects no changes, so the flag is expected to reflect a
            // difference from the saved report rather than the fact that an edit took place.
            viewContext = this.runtimeService.UpdateReportViewInfo(this.userContext, viewContext.ContextId, configuration, 0, ReportTextOutputType.HTML);
            configuration = viewContext.Configuration;
            FrameworkUnitTestAssertion.Assert(!viewContext.HasChangesInConfiguration, "Expected configuration should not contain changes");
            this.runtimeService.ReleaseReportContext(this.userContext, viewContext.ContextId);
        }
        /// <summary>
        /// Opens a report and requires that its first result row carries at least one entity
        /// action.
        /// </summary>
        public void TableOverrideActionContextReportTest()
        {
            ReportViewContext viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, "5dac8b6b-7ced-4f09-87e5-b26ccff27d00", this.folderId, null, null, null, 0, ReportTextOutputType.HTML);
            FrameworkUnitTestAssertion.AssertNotNull(viewContext, "Report With Override Action For Table did not execute", "Report With Override Action For Table", this.folderId);
            // Assert that there are entity actions
            EntityReportAction[] entityActions = viewContext.ReportViewResult.Rows[0].EntityActions;
            FrameworkUnitTestAssertion.AssertNotNull(entityActions, "Entity Actions are null");
            FrameworkUnitTestAssertion.Assert(entityActions.Length != 0, "No Entity Actions returned");
        }

        /// <summary>
        /// Same check as the table variant, against a different stored report.
        /// </summary>
        public void QueryOverrideActionContextReportTest()
        {
            ReportViewContext viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, "cc95ff2a-a9ef-4a75-8c3e-eb403eac2294", this.folderId, null, null, null, 0, ReportTextOutputType.HTML);
            FrameworkUnitTestAssertion.AssertNotNull(viewContext, "Report With Override Action For Query did not execute", "Report With Override Action For Query", this.folderId);
            // Assert that there are entity actions
            EntityReportAction[] entityActions = viewContext.ReportViewResult.Rows[0].EntityActions;
            FrameworkUnitTestAssertion.AssertNotNull(entityActions, "Entity Actions are null");
            FrameworkUnitTestAssertion.Assert(entityActions.Length != 0, "No Entity Actions returned");
        }

        /// <summary>
        /// Expected rows are the names of the entities of type Report in the test folder, sorted;
        /// SequenceEqual then requires the report's first column to hold exactly these names in the
        /// same order. For example, if the folder holds reports B and A, the report must list A
        /// then B.
        /// </summary>
        public void ForCurrentFolderFilterTest()
        {
            var viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, "78d1dc22-b157-11ea-94f7-1c1b0d5450bd", IN_FOLDER_FILTER_TEST_FOLDER_ID, null, null, null, 0, ReportTextOutputType.HTML);

            var dataSets = FolderService.Instance.GetAllEntities(userContext, IN_FOLDER_FILTER_TEST_FOLDER_ID).Where(x => x.ShortTypeName == "Report")
                .Select(x => x.EntityName)
                .OrderBy(x => x).ToArray();
            // Column 0 of the report result is the one compared with the folder listing.
            var reportDataSets = GetColumnValuesByIndex(0, viewContext.ReportViewResult);

            FrameworkUnitTestAssertion.Assert(dataSets.SequenceEqual(reportDataSets),
                $"Fail: Expected entities not shown on report when filtered with 'For Current Folder' filter");

            runtimeService.ReleaseReportContext(this.userContext, viewContext.ContextId);
        }

        /// <summary>
        /// Opens the report in the test folder, but takes its expected rows from a second fixed
        /// folder, keeping only entities of type SuperBikes.
        /// </summary>
        public void ForCurrentsSubFolderFilterTest()
        {
            var viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, "910907da-b16b-11ea-94f7-1c1b0d5450bd", IN_FOLDER_FILTER_TEST_FOLDER_ID, null, null, null, 0, ReportTextOutputType.HTML);

            var dataSets = FolderService.Instance.GetAllEntities(userContext, "b27712f7-f18b-11e9-9c4e-e0d55e923878").Where(x => x.ShortTypeName == "SuperBikes")
                .Select(x => x.EntityName)
                .OrderBy(x => x).ToArray();
            var reportDataSets = GetColumnValuesByIndex(0, viewContext.ReportViewResult);

            FrameworkUnitTestAssertion.Assert(dataSets.SequenceEqual(reportDataSets), $"Fail: Expected entities not shown on report when filtered with 'For Current's SubFolder' filter");
            runtimeService.ReleaseReportContext(this.userContext, viewContext.ContextId);
        }

        /// <summary>
        /// Expects the union of both listings: Report entities of the test folder plus SuperBikes
        /// entities of the second folder.
        /// </summary>
        public void ForCurrentFolderAndSubFolderFilterTest()
        {
            var viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, "b97d7fb2-b1ef-11ea-94f7-1c1b0d5450bd", IN_FOLDER_FILTER_TEST_FOLDER_ID, null, null, null, 0, ReportTextOutputType.HTML);

            string[] subFolderDataSets = FolderService.Instance.GetAllEntities(userContext, "b27712f7-f18b-11e9-9c4e-e0d55e923878").Where(x => x.ShortTypeName == "SuperBikes")
                .Select(x => x.EntityName).ToArray();
            string[] currentFoldersDataSets = FolderService.Instance.GetAllEntities(userContext, IN_FOLDER_FILTER_TEST_FOLDER_ID).Where(x => x.ShortTypeName == "Report")
                .Select(x => x.EntityName).ToArray();
            // The two lists are concatenated and sorted together, so their names are interleaved
            // alphabetically rather than grouped by folder; duplicates are kept and must also
            // appear twice in the report.
            var dataSets = currentFoldersDataSets.Concat(subFolderDataSets)
                .OrderBy(x => x).ToArray();
            var reportDataSets = GetColumnValuesByIndex(0, viewContext.ReportViewResult);

            FrameworkUnitTestAssertion.Assert(dataSets.SequenceEqual(reportDataSets),
              $"Fail: Expected entities not shown on report when filtered with 'For Current Folder And SubFolder Filter' filter");
            runtimeService.ReleaseReportContext(this.userContext, viewContext.ContextId);
        }

        /// <summary>
        /// Takes its expected rows from a third fixed folder, keeping only entities of type Flow.
        /// </summary>
        public void ForParentFolderFilterTest()
        {
            var viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, "3b0e2da4-b1f7-11ea-94f7-1c1b0d5450bd", IN_FOLDER_FILTER_TEST_FOLDER_ID, null, null, null, 0, ReportTextOutputType.HTML);

            var dataSets = FolderService.Instance.GetAllEntities(userContext, "d14e2793-3f1a-11e8-9bd3-902b34bb47a3").Where(x => x.ShortTypeName == "Flow")
                .Select(x => x.EntityName)
                .OrderBy(x => x).ToArray();
            var reportDataSets = GetColumnValuesByIndex(0, viewContext.ReportViewResult);

            FrameworkUnitTestAssertion.Assert(dataSets.SequenceEqual(reportDataSets),
              $"Fail: Expected entities not shown on report when filtered with 'ForParentFolder' filter");

            runtimeService.ReleaseReportContext(this.userContext, viewContext.ContextId);
        }
        /// <summary>
        /// Checks the For Folder filter against its stored folder, then against a second folder set
        /// at runtime, then again after discarding that change.
        /// </summary>
        public void ForFolderFilterTest()
        {
            string forFolderReportId = "5eecc956-b1f2-11ea-94f7-1c1b0d5450bd";
            string firstFolderId = "a2f90638-e183-11e7-b04a-902b34bb47a3";
            string secondFolderId = "febd56bb-1e28-11e9-b3bb-902b34b816c8";
            var viewContext = this.runtimeService.BuildReportViewInfo(this.userContext, forFolderReportId, IN_FOLDER_FILTER_TEST_FOLDER_ID, null, null, null, 0, ReportTextOutputType.HTML);
            var configuration = viewContext.Configuration;
            // Expected rows for the initial state are the Page entities of the first folder.
            var dataSets = FolderService.Instance.GetAllEntities(userContext, firstFolderId).Where(x => x.ShortTypeName == "Page")
                .Select(x => x.EntityName)
                .OrderBy(x => x).ToArray();
            var reportDataSets = GetColumnValuesByIndex(0, viewContext.ReportViewResult);
            FrameworkUnitTestAssertion.Assert(dataSets.SequenceEqual(reportDataSets),
                $"Fail: Expected entities not shown on report when filtered with 'ForFolder' filter value set to {firstFolderId}");
            string rteFilterName = "For Folder";
            // GetProperty returns null if the item has no SelectedFolderId property, and a filter
            // not found by name leaves filter null; either case throws on the reflection call.
            var filter = viewContext.RuntimeEditable.FirstOrDefault(item => item.Name == rteFilterName);
            // Using Reflection to change the folder id i.e simulate the selection of different value for filter in front-end
            filter.GetType().GetProperty("SelectedFolderId").SetValue(filter, secondFolderId);
            // Update Report
            viewContext = this.runtimeService.UpdateReportViewInfo(this.userContext, viewContext.ContextId, configuration, 0, ReportTextOutputType.HTML);
            // This second expected list comes from the folder just selected and should match the
            // rows of the updated report.
            var newDataSets = FolderService.Instance.GetAllEntities(userContext, secondFolderId).Where(x => x.ShortTypeName == "Page")
                .Select(x => x.EntityName)
                .OrderBy(x => x).ToArray();
            FrameworkUnitTestAssertion.Assert(viewContext.HasChangesInConfiguration, "Expected configuration should contain changes");
            reportDataSets = GetColumnValuesByIndex(0, viewContext.ReportViewResult);
            FrameworkUnitTestAssertion.Assert(newDataSets.SequenceEqual(reportDataSets),
                $"Fail: Expected entities not shown on report when filtered with 'ForFolder' filter value set with new value {secondFolderId}");
            // Discarding should return the filter to the first folder, so the earlier dataSets
            // list is reused as the expected result below.
            this.runtimeService.DiscardChanges(this.userContext, viewContext.ContextId);

            // The configuration object read before the edit is passed back; the test expects the
            // change flag cleared and the first folder's rows restored.
            viewContext = this.runtimeService.UpdateReportViewInfo(this.userContext, viewContext.ContextId, configuration, 0, ReportTextOutputType.HTML);
            FrameworkUnitTestAssertion.Assert(!viewContext.HasChangesInConfiguration, "Expected configuration should not contain changes");
            reportDataSets = GetColumnValuesByIndex(0, viewContext.ReportViewResult);
            FrameworkUnitTestAssertion.Assert(dataSets.SequenceEqual(reportDataSets), $"Fail: Expected entities not shown on report when filtered with 'ForFolder' filter");

            // Releases the context after the last comparison.
            this.runtimeService.ReleaseReportContext(this.userContext, viewContext.ContextId);
        }
    }
}
