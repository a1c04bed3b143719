/*
 * Tests that the report runtime service round-trips view settings: column width, grouping,
 * sorting, per-column and global filters, runtime filter values and preview sizes. Each test
 * builds a report context, edits its Configuration and sends it back through UpdateReportViewInfo.
 * It then reads the returned context to check the stored value and the HasChangesInConfiguration
 * flag, and ends by releasing the context. Most tests then restore the report's starting value and
 * expect the flag to drop back to false. All tests rely on the shared runtimeService, userContext,
 * folderId and RTE_REPORT_ID members, and every Build and Update call here passes 0 and
 * ReportTextOutputType.CSV.
 */
using System.Linq;
using JaltaTec.UnitTests.Tests.Design.Reporting;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Design.Flow
{
    public partial class ReportingTests : AbstractReportTest
    {
        /// <summary>
        /// Changes the first column's width and reverts it, then checks that discarding changes and
        /// sending an empty configuration keeps that width.
        /// </summary>
        [Test(Description = "Test how ColumnWidth setting works")]
        public void ColumnWidthSettingTest()
        {
            // The three nulls mean no initial configuration is supplied, so the context starts
            // from the report's own settings.
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.CSV);
            var config = context.Configuration;
            // Worked example: a starting width of 150 makes the expected width 350; the revert
            // below subtracts 200 to get back to 150.
            var expectedWidth = config.Columns[0].Width + 200;
            config.Columns[0].Width = expectedWidth;
            // Each update returns a new context, so config is re-read from it below; the
            // assertions then check what the service kept rather than the locally edited object.
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            var actualWidth = config.Columns[0].Width;
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(expectedWidth == actualWidth, "Expected column's width at index 0 is {0}. Actual is {1}", expectedWidth, actualWidth);

            // Back at the report's starting width, the test expects HasChangesInConfiguration to
            // be false. The flag therefore compares against the report's baseline, not against the
            // previous update.
            expectedWidth -= 200;
            config.Columns[0].Width = expectedWidth;
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            actualWidth = config.Columns[0].Width;
            FrameworkUnitTestAssertion.Assert(!context.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.Assert(expectedWidth == actualWidth, "Expected column's width at index 0 is {0}. Actual is {1}", expectedWidth, actualWidth);

            // After DiscardChanges, a blank ReportViewConfiguration is sent. The test expects
            // column 0 to keep its starting width and the change flag to stay false.
            runtimeService.DiscardChanges(userContext, context.ContextId);
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, new ReportViewConfiguration(), 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            actualWidth = config.Columns[0].Width;
            FrameworkUnitTestAssertion.Assert(!context.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.Assert(expectedWidth == actualWidth, "Expected column's width at index 0 is {0}. Actual is {1}", expectedWidth, actualWidth);

            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Adds a group on the Genre field and then clears all groups. Only emptiness is checked
        /// after clearing; the change flag is not.
        /// </summary>
        [Test(Description = "Test how ColumnGroup setting works")]
        public void ColumnGroupSettingTest()
        {
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.CSV);
            var config = context.Configuration;

            var expectedGroup = "Genre";
            // Groups holds field names; this one-element array asks the service to group by Genre.
            config.Groups = new[] { expectedGroup };
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.IsNotEmpty(config.Groups), "Expected configuration should contain groups");
            var actualGroup = config.Groups[0];
            FrameworkUnitTestAssertion.Assert(expectedGroup == actualGroup, "Expected group at index 0 is {0}. Actual is {1}", expectedGroup, actualGroup);

            // An empty array, not null, is what this test uses to remove every group.
            config.Groups = new string[]{};
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.IsEmpty(config.Groups), "Expected configuration should not contain groups");

            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Sorting is set in two places that must agree: the column's SortingOrder and the Sorts
        /// list of field names.
        /// </summary>
        [Test(Description = "Test how ColumnSort setting works")]
        public void ColumnSortSettingTest()
        {
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.CSV);
            var config = context.Configuration;

            var sortedFieldName = "Genre";
            var expectedSortOrder = SortOrder.Descending;
            // FirstOrDefault returns null if no column has FieldName Genre, so the following
            // AssertNotNull stops the test before the dereference.
            var expectedColumn = config.Columns.FirstOrDefault(column => column.FieldName == sortedFieldName);
            FrameworkUnitTestAssertion.AssertNotNull(expectedColumn, "Expected configuration should contain column Genre");
            expectedColumn.SortingOrder = expectedSortOrder;
            // Sorts lists the field names to sort by, here only Genre, with the direction taken
            // from the column's SortingOrder.
            config.Sorts = new[] { sortedFieldName };
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.IsNotEmpty(config.Sorts), "Expected configuration should contain sorting");
            var actualSort = config.Sorts[0];
            // The column is looked up again in the returned configuration, because config now
            // refers to the object the service sent back.
            var actualColumn = config.Columns.FirstOrDefault(column => column.FieldName == sortedFieldName);
            FrameworkUnitTestAssertion.AssertNotNull(actualColumn, "Expected configuration should contain column Genre");
            var actualSortOrder = actualColumn.SortingOrder;
            FrameworkUnitTestAssertion.Assert(sortedFieldName == actualSort, "Expected sort at index 0 is {0}. Actual is {1}", sortedFieldName, actualSort);
            FrameworkUnitTestAssertion.Assert(expectedSortOrder == actualSortOrder, "Expected column at index 0 sorting is {0}. Actual is {1}", expectedSortOrder, actualSortOrder);

            config.Sorts = new string[]{};
            // actualColumn belongs to config.Columns, so resetting it to None changes the
            // configuration sent in the next update. Together with the empty Sorts, this restores
            // the unsorted starting state.
            actualColumn.SortingOrder = SortOrder.None;
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(!context.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.IsEmpty(config.Sorts), "Expected configuration should not contain sorting");
            // After the revert the Genre column must report SortOrder.None, and the change flag
            // must be false.
            expectedSortOrder = SortOrder.None;
            actualColumn = config.Columns.FirstOrDefault(column => column.FieldName == sortedFieldName);
            FrameworkUnitTestAssertion.AssertNotNull(actualColumn, "Expected configuration should contain column Genre");
            actualSortOrder = actualColumn.SortingOrder;
            FrameworkUnitTestAssertion.Assert(expectedSortOrder == actualSortOrder, "Expected column at index 0 sorting is {0}. Actual is {1}", expectedSortOrder, actualSortOrder);

            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Checks that grid settings saved under a component and page id survive releasing the
        /// context. A new context built with the same ids must load the last saved groups.
        /// </summary>
        [Test(Description = "Test how PersistentColumnGroup setting works")]
        public void PersistentColumnGroupSettingTest()
        {
            // ComponentId and PageId identify where the settings are stored. Both SaveGridSettings
            // flags ask the service to save them, the second for any folder.
            var config = new ReportViewConfiguration
            {
                ComponentId = "UnitTestComponent",
                PageId = "UnitTestPage",
                SaveGridSettings = true,
                SaveGridSettingsForAnyFolder = true
            };

            // Here the config is passed into BuildReportViewInfo rather than null, so the save
            // options apply to this context.
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, config, 0, ReportTextOutputType.CSV);

            var expectedGroup = "Genre";
            // The same local config object given to Build is edited and resent, not
            // context.Configuration, so its save options travel with every update.
            config.Groups = new[] { expectedGroup };
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.IsNotEmpty(context.Configuration.Groups), "Expected configuration should contain groups");
            var actualGroup = context.Configuration.Groups[0];
            FrameworkUnitTestAssertion.Assert(expectedGroup == actualGroup, "Expected group at index 0 is {0}. Actual is {1}", expectedGroup, actualGroup);

            config.Groups = new string[]{};
            // Clearing the groups here is the last change saved before the context is released
            // below.
            var updatedContext = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.IsEmpty(updatedContext.Configuration.Groups), "Expected configuration should not contain groups");

            runtimeService.ReleaseReportContext(userContext, updatedContext.ContextId);

            // A fresh configuration with only the same ids and flags is built, so any groups in
            // the new context must come from what was saved.
            config = new ReportViewConfiguration
            {
                ComponentId = "UnitTestComponent",
                PageId = "UnitTestPage",
                SaveGridSettings = true,
                SaveGridSettingsForAnyFolder = true
            };

            var loadedContext = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, config, 0, ReportTextOutputType.CSV);
            var actualGroups = loadedContext.Configuration.Groups;
            // The saved state had no groups, so Genre must not come back.
            FrameworkUnitTestAssertion.Assert(ArrayUtilities.IsEmpty(actualGroups), "Expected configuration should not contain groups");

            runtimeService.ReleaseReportContext(userContext, loadedContext.ContextId);
        }

        /// <summary>
        /// Filters the ID column to a single value and checks that the data view shrinks to one row
        /// on one page, then removes the filter.
        /// </summary>
        [Test(Description = "Test how ColumnFilter setting works")]
        public void ColumnFilterSettingTest()
        {
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.CSV);
            var config = context.Configuration;

            var expectedFilter = "100001";
            // The ID column is looked up by field name rather than index, and found again after
            // every update because each update returns new column objects.
            var column = config.Columns.FirstOrDefault(rci => rci.FieldName == "ID");
            column.FilterText = expectedFilter;
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");
            column = config.Columns.FirstOrDefault(rci => rci.FieldName == "ID");
            var actualFilter = column.FilterText;
            FrameworkUnitTestAssertion.Assert(expectedFilter == actualFilter, "Expected filter for column ID is {0}. Actual is {1}", expectedFilter, actualFilter);

            long expectedRows = 1;
            int expectedPages = 1;
            FrameworkUnitTestAssertion.Assert(context.PageCount == expectedPages, "Expected pages {0}. Got {1}.", expectedPages, context.PageCount);
            FrameworkUnitTestAssertion.Assert(context.DataViewRowCount == expectedRows, "Expected rows {0}. Got {1}.", expectedRows, context.DataViewRowCount);

            column = config.Columns.FirstOrDefault(rci => rci.FieldName == "ID");
            // Setting FilterText to null returns the column to its starting state, so no
            // configuration changes are expected.
            column.FilterText = null;
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(!context.HasChangesInConfiguration, "Expected configuration should not contain changes");
            column = config.Columns.FirstOrDefault(rci => rci.FieldName == "ID");
            FrameworkUnitTestAssertion.Assert(column.FilterText == null, "Expected filter for column Price is null. Actual is {0}", column.FilterText);

            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Sets and clears the report-wide TextFilter. Only the stored text and the change flag are
        /// checked, not row counts.
        /// </summary>
        [Test(Description = "Test how global filter setting works")]
        public void GlobalFilterSettingTest()
        {
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.CSV);
            var config = context.Configuration;

            var expectedFilter = "Start Wars";
            config.TextFilter = expectedFilter;
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(config.TextFilter == expectedFilter, "Expected global text filter {0}. Got {1}", expectedFilter, config.TextFilter);

            // Null is the cleared value this test uses; resetting to it must clear the change
            // flag.
            config.TextFilter = null;
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(!context.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.Assert(config.TextFilter == null, "Expected null global text filter. Got {0}", config.TextFilter);

            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Changes the value of a runtime-editable filter named Genre Contains. It then checks row
        /// and page counts and restores the filter's starting value.
        /// </summary>
        [Test(Description = "Test how runtime filter setting works")]
        public void RuntimeFilterSettingTest()
        {
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.CSV);
            var config = context.Configuration;
            // RowsPerPage is fixed at 500 so the page count below follows from the row count.
            config.RowsPerPage = 500;

            var rteFilterName = "Genre Contains";
            // The filter is taken from the context's RuntimeEditable list and cast with as, giving
            // null if it is missing or not a TextFieldFilter. Its starting value is kept so it can
            // be restored.
            var rteFilter = context.RuntimeEditable.FirstOrDefault(item => item.Name == rteFilterName) as TextFieldFilter;
            var expectedValue = rteFilter.Value;
            // The value is set on the filter object itself; the update call below passes only
            // config.
            rteFilter.Value = "Comedy";

            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            // Worked example: 15688 rows at 500 per page gives 31.376, which rounds up to 32
            // pages.
            int expectedPages = 32;
            int expectedRows = 15688;
            FrameworkUnitTestAssertion.Assert(context.PageCount == expectedPages, "Expected pages {0}. Got {1}.", expectedPages, context.PageCount);
            FrameworkUnitTestAssertion.Assert(context.DataViewRowCount == expectedRows, "Expected rows {0}. Got {1}.", expectedRows, context.DataViewRowCount);
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");

            // rteFilter still refers to the object read from the first context. Putting its
            // starting value back is expected to leave no configuration changes.
            rteFilter.Value = expectedValue;
            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(!context.HasChangesInConfiguration, "Expected configuration should not contain changes");

            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }

        /// <summary>
        /// Sets preview width, preview height and action height to 100, then resets them to null,
        /// which the assertions treat as the default.
        /// </summary>
        [Test(Description = "Test how preview properties settings work")]
        public void PreviewSettingTest()
        {
            var context = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.CSV);
            var config = context.Configuration;

            config.PreviewWidth = 100;
            config.PreviewHeight = 100;
            config.ActionHeight = 100;

            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(context.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(100 == config.PreviewWidth, "Expected preview width is 100. Got {0}", config.PreviewWidth);
            FrameworkUnitTestAssertion.Assert(100 == config.PreviewHeight, "Expected preview height is 100. Got {0}", config.PreviewHeight);
            FrameworkUnitTestAssertion.Assert(100 == config.ActionHeight, "Expected action height is 100. Got {0}", config.ActionHeight);

            // Null rather than a number is the default for these three properties; resetting to it
            // must leave no changes and null values.
            config.PreviewWidth = null;
            config.PreviewHeight = null;
            config.ActionHeight = null;

            context = runtimeService.UpdateReportViewInfo(userContext, context.ContextId, config, 0, ReportTextOutputType.CSV);
            config = context.Configuration;
            FrameworkUnitTestAssertion.Assert(!context.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.AssertIsNull(config.PreviewWidth, "Expected preview width should be null (default). Got {0}", config.PreviewWidth);
            FrameworkUnitTestAssertion.AssertIsNull(config.PreviewHeight, "Expected preview height should be null (default). Got {0}", config.PreviewHeight);
            FrameworkUnitTestAssertion.AssertIsNull(config.ActionHeight, "Expected action height should be null (default). Got {0}", config.ActionHeight);

            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }
    }
}
