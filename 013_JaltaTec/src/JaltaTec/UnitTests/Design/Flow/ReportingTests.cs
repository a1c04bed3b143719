/*
 * Exercises the report designer and runtime services against a movie data set. A design context is
 * fetched and checked for its data source and typed columns. Runtime view contexts are then built
 * with BuildReportViewInfo, reshaped with UpdateReportViewInfo and finally released with
 * ReleaseReportContext, keeping the returned ContextId so later calls act on the same context.
 * Paging tests compare page and in-memory row counts with GetEntitiesCount and the report's
 * RowsPerPage, and row-id tests check that ids keep their indexes across output types.
 * InMemoryPagingTests changes the shared DesignerSettings and restores its flag at its end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design.Reporting;
using TorveNor.Design;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Design.Flow
{
    [TestFixture]
    public partial class ReportingTests : AbstractReportTest
    {
        #region SQL Report

        private const string BASE_REPORT_NAME = "Movies Report";

        /// <summary>
        /// Name and id of the report used for the autopaging check; only the id is passed to
        /// BuildReportViewInfo.
        /// </summary>
        private const string NO_PAGING_REPORT_NAME = "Movie Report No Paging";
        private const string NO_PAGING_REPORT_ID = "f63e658c-f6f3-4cf2-8560-448da95236b0";

        private const string RTE_REPORT_NAME = "Movies Report with RTE filters";

        private const string SHARED_FILTER_REPORT_NAME = "Movie Report with Shared filters";
        private const string SHARED_FILTER_REPORT_ID = "d769a8b1-31c4-4405-9e98-04821f2a7c4b";

        private const string DATETIME_FILTERS_REPORT_NAME = "Movie Report with DateTime filters";


#pragma warning disable 618
        [Test]
        public void DataRowDataStructureTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
#pragma warning restore 618

        [Test]
        public void SQLReportTest()
        {
            DesignReportContext context = designerService.GetReportContext(userContext, folderId, BASE_REPORT_ID, 0);
            FrameworkUnitTestAssertion.AssertNotNull(context, "DesignReportContext should not be null");
            FrameworkUnitTestAssertion.Assert(context.FolderId == folderId, "Designer context folder id is wrong");
            var movieDataSource = new MovieDataSource();
            // The movie source must appear among the context's filters as a Joinable element whose
            // name equals MovieDataSource.Name.
            var expectedDataSource = context.Filters.FirstOrDefault(item => item.ElementType == ReportElementType.Joinable && item.Name == movieDataSource.Name);
            FrameworkUnitTestAssertion.AssertNotNull(expectedDataSource, "Data Source {0} expected", movieDataSource.Name);
            foreach (var rfd in movieDataSource.ReportFields)
            {
                // A field matches only when both the name and the full type name agree, so a
                // same-named column of another type still fails the check.
                var expectedColumn = context.AvailableFields.FirstOrDefault(item => item.FieldName == rfd.Name && item.DecisionsType.FullName == rfd.DataType.FullName);
                FrameworkUnitTestAssertion.AssertNotNull(expectedColumn, "Column for field {0} is missing", rfd.Name);
            }
            // The design context is released before the runtime half, so the two checks do not
            // share state.
            ReleaseDesignReportContext(context);
            
            
            // The unfiltered report is expected to list every entity, so this count is the
            // expected DataViewRowCount.
            long entitiesCount = GetEntitiesCount();

            // A null fourth argument asks for a new context, and a null configuration uses the
            // report's defaults, starting at page index 0 with rich output.
            ReportViewContext runtimeContext = runtimeService.BuildReportViewInfo(
                userContext, 
                BASE_REPORT_ID, 
                folderId, 
                null,
                null,
                null, 
                0, 
                ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.DefaultView == ReportView.Data, "Expected view is Data");
            FrameworkUnitTestAssertion.Assert(entitiesCount == runtimeContext.DataViewRowCount, "Expected total for report {0}, current {1}", entitiesCount, runtimeContext.DataViewRowCount);
            runtimeService.ReleaseReportContext(userContext, runtimeContext.ContextId);
        }

        [Test]
        public void SQLReportPagingTest()
        {
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            // A null settings object is treated as in-memory paging off; the flag decides which
            // in-memory row assertions below apply.
            bool inMemoryPagination = settings != null && settings.InMemoryDataPaging;

            long entitiesCount = GetEntitiesCount();

            ReportDefinition report = MovieSQLReportFactory.GetReportDefinition(userContext, BASE_REPORT_ID);
            int rowsPerPage = report.RowsPerPage;
            // Decimal division avoids integer truncation, e.g. 1234 entities at 50 rows per page
            // gives ceil(24.68) = 25 pages; a report without a positive RowsPerPage is expected to
            // show one page.
            int? expectedPageCount = rowsPerPage > 0 ? (int?)Math.Ceiling(entitiesCount / (decimal)rowsPerPage) : 1;

            ReportViewConfiguration config = new ReportViewConfiguration();
            ReportViewContext runtimeContext = (ReportViewContext)runtimeService.BuildReportViewInfo(userContext, BASE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(rowsPerPage == runtimeContext.Configuration.RowsPerPage, 
                "Default Paging: Expected {0} rows/page. Got {1}", rowsPerPage, runtimeContext.Configuration.RowsPerPage);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageCount == expectedPageCount,
                "Default Paging: Expected {0} pages. Got {1}", expectedPageCount, runtimeContext.PageCount);

            // With paging off the whole result is one page and every row is held in memory.
            config = new ReportViewConfiguration() { UsePaging = false };
            runtimeContext = (ReportViewContext)runtimeService.BuildReportViewInfo(userContext, BASE_REPORT_ID, folderId, null, null, config, 0, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageCount == 1, "Single Page: Expected one page");
            FrameworkUnitTestAssertion.Assert(runtimeContext.InMemoryRowCount == entitiesCount, "Single Page: All rows should be loaded in memory");
            
            int pageIndex = 0;
            // Ten rows per page, e.g. 1234 entities gives ceil(123.4) = 124 pages.
            expectedPageCount = (int)Math.Ceiling(entitiesCount / (double)10);
            config = new ReportViewConfiguration() { RowsPerPage = 10 };
            // The ContextId from the previous build is passed in, so this build works on that
            // context rather than starting a fresh one.
            runtimeContext = (ReportViewContext)runtimeService.BuildReportViewInfo(userContext, BASE_REPORT_ID, folderId, runtimeContext.ContextId, null, config, 0, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageCount == expectedPageCount, "Ten rows/page: Expected {0} pages. Got {1}.", expectedPageCount, runtimeContext.PageCount);
            // Without in-memory paging only the current page's rows are loaded, so the in-memory
            // count must be below the total row count.
            if (!inMemoryPagination)
            {
                FrameworkUnitTestAssertion.Assert(runtimeContext.InMemoryRowCount < runtimeContext.DataViewRowCount, "Ten rows/page: Only rows for current page should be loaded in memory");
            }

            // The configuration returns to the report's own rows per page for the navigation
            // steps; the page index is still 0 from the build above.
            config = new ReportViewConfiguration() { RowsPerPage = rowsPerPage };
            expectedPageCount = (int)Math.Ceiling(entitiesCount / (decimal)rowsPerPage);
            pageIndex = 0;
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageIndex == pageIndex, "First Page: Expected page index {0}. Got {1}.", pageIndex, runtimeContext.PageIndex);

            // The second and third pages are visited only when enough pages exist, e.g. with 3
            // pages only index 1 is visited, and the last page is checked separately below.
            if(expectedPageCount > 2)
            {
                pageIndex = 1;
                runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, pageIndex, ReportTextOutputType.Rich);
                FrameworkUnitTestAssertion.Assert(runtimeContext.PageIndex == pageIndex, "Second Page: Expected page index {0}. Got {1}.", pageIndex, runtimeContext.PageIndex);
            }

            if (expectedPageCount > 3)
            {
                pageIndex = 2;
                runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, pageIndex, ReportTextOutputType.Rich);
                FrameworkUnitTestAssertion.Assert(runtimeContext.PageIndex == pageIndex, "Third Page: Expected page index {0}. Got {1}.", pageIndex, runtimeContext.PageIndex);
            }

            // Last page index is count minus one, e.g. 25 pages gives index 24.
            pageIndex = expectedPageCount.GetValueOrDefault() - 1;
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, pageIndex, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageIndex == pageIndex, "Last Page: Expected page index {0}. Got {1}.", pageIndex, runtimeContext.PageIndex);

            // An index of -1 is kept as is rather than corrected, and the result holds no rows.
            pageIndex = -1;
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, pageIndex, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageIndex == pageIndex, "Page outside boundaries: Expected page index {0}. Got {1}.", pageIndex, runtimeContext.PageIndex);
            FrameworkUnitTestAssertion.Assert(runtimeContext.ReportViewResult.Rows.Length == 0, "Page outside boundaries: Expected 0 rows loaded. Got {0}.", runtimeContext.ReportViewResult.Rows.Length);
            if (inMemoryPagination)
            {
                // With in-memory paging all rows stay loaded even when the requested page is
                // empty.
                FrameworkUnitTestAssertion.Assert(runtimeContext.InMemoryRowCount == entitiesCount, "Page outside boundaries: Expected {0} rows in memory. Got {1}.", entitiesCount, runtimeContext.InMemoryRowCount);
            }


            // An index past the end is expected to be moved back to the last page rather than
            // returning nothing.
            pageIndex = expectedPageCount.GetValueOrDefault() + 1;
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, pageIndex, ReportTextOutputType.Rich);
            int expectedIndex = expectedPageCount.GetValueOrDefault() - 1;
            // The last page holds the remainder, e.g. 1234 entities at 50 rows per page with last
            // index 24 gives 1234 - 1200 = 34 rows.
            int expectedRows = (int)(entitiesCount - expectedIndex * rowsPerPage);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageIndex == expectedIndex, "Expected page index {0}. Got {1}.", expectedIndex, runtimeContext.PageIndex);
            FrameworkUnitTestAssertion.Assert(runtimeContext.ReportViewResult.Rows.Length == expectedRows, "Expected {0} rows loaded. Got {1}.", expectedRows, runtimeContext.ReportViewResult.Rows.Length);
            if (inMemoryPagination)
            {
                FrameworkUnitTestAssertion.Assert(runtimeContext.InMemoryRowCount == entitiesCount, "Expected {0} rows in memory. Got {1}.", entitiesCount, runtimeContext.InMemoryRowCount);
            }

            config = new ReportViewConfiguration();
            expectedPageCount = (int)Math.Ceiling(entitiesCount / (double)10);
            // Capping MaxReportRows at 10 on the report with paging off is expected to turn on
            // AutoPaging, giving ceil(entities / 10) pages.
            config.MaxReportRows = 10;
            runtimeContext = (ReportViewContext)runtimeService.BuildReportViewInfo(userContext, NO_PAGING_REPORT_ID, folderId, runtimeContext.ContextId, null, config, 0, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageCount == expectedPageCount, " Autopaging: Expected {0} pages. Got {1}.", expectedPageCount, runtimeContext.PageCount);
            FrameworkUnitTestAssertion.Assert(runtimeContext.AutoPaging, "Autopaging: Expected autopaging to be on");
            // Releasing the context ends its use; later tests build their own.
            runtimeService.ReleaseReportContext(userContext, runtimeContext.ContextId);
        }

        [Test]
        public void InMemoryPagingTests()
        {
            // The settings object is shared with the services, so changing its flag here changes
            // how the following builds page their data.
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            FrameworkUnitTestAssertion.AssertNotNull(settings, " DesignerSettings could not be retrieved.");
            // The original global flag is saved so it can be put back at the end of the test.
            bool enabledInMemoryPaginationGlobal = settings.InMemoryDataPaging;
            settings.InMemoryDataPaging = false;


            ReportViewContext runtimeContext = (ReportViewContext)runtimeService.BuildReportViewInfo(userContext, BASE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.Rich);
            
            long total = runtimeContext.DataViewRowCount;
            // With the global flag off and the report's default configuration, exactly 500 rows
            // are expected in memory.
            int expectedRows = 500;
            int actualRows = runtimeContext.InMemoryRowCount;
            FrameworkUnitTestAssertion.Assert(expectedRows == actualRows, "Expected {0} rows in memory. Actual {1}.", expectedRows, actualRows);


            // The test edits the definition held by the context in place and relies on
            // UpdateReportViewInfo picking up those edits.
            runtimeContext.ReportDefinition.UsePaging = true;
            // Global defers to the settings flag, which is off, so only the 50 rows of the current
            // page are expected in memory.
            runtimeContext.ReportDefinition.InMemoryPaginationOptions = InMemoryPaginationOptions.Global;
            ReportViewConfiguration config = runtimeContext.Configuration;
            config.UsePaging = true;
            config.RowsPerPage = 50;
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, 0, ReportTextOutputType.Rich);
            expectedRows = 50;
            actualRows = runtimeContext.InMemoryRowCount;
            FrameworkUnitTestAssertion.Assert(expectedRows == actualRows, "Expected {0} rows in memory. Actual {1}.", expectedRows, actualRows);


            // Enabled overrides the global flag being off, so every row counted in total is
            // expected in memory.
            runtimeContext.ReportDefinition.InMemoryPaginationOptions = InMemoryPaginationOptions.Enabled;
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, 0, ReportTextOutputType.Rich);
            expectedRows = (int)total;
            actualRows = runtimeContext.InMemoryRowCount;
            FrameworkUnitTestAssertion.Assert(expectedRows == actualRows, "Expected {0} rows in memory. Actual {1}.", expectedRows, actualRows);

            // Global with the flag now on also loads every row.
            settings.InMemoryDataPaging = true;
            runtimeContext.ReportDefinition.InMemoryPaginationOptions = InMemoryPaginationOptions.Global;
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, 0, ReportTextOutputType.Rich);
            expectedRows = (int)total;
            actualRows = runtimeContext.InMemoryRowCount;
            FrameworkUnitTestAssertion.Assert(expectedRows == actualRows, "Expected {0} rows in memory. Actual {1}.", expectedRows, actualRows);

            // Disabled overrides the global flag being on, so memory falls back to the 50 rows of
            // one page.
            runtimeContext.ReportDefinition.InMemoryPaginationOptions = InMemoryPaginationOptions.Disabled;
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, config, 0, ReportTextOutputType.Rich);
            expectedRows = 50;
            actualRows = runtimeContext.InMemoryRowCount;
            FrameworkUnitTestAssertion.Assert(expectedRows == actualRows, "Expected {0} rows in memory. Actual {1}.", expectedRows, actualRows);

            runtimeService.ReleaseReportContext(userContext, runtimeContext.ContextId);
            // Puts the global flag back to the value saved at the start.
            settings.InMemoryDataPaging = enabledInMemoryPaginationGlobal;
        }

        [Test]
        public void RowIdTests()
        {
            // Report used only by this test; its rows supply the ids compared across outputs.
            string reportId = "cab3d98a-cd0f-466c-84ff-b0e5b4e18dce"; 
            List<int> rowIds = new List<int>();
            ReportViewContext context = (ReportViewContext)runtimeService.BuildReportViewInfo(userContext, reportId, folderId, null, null, null, 0, ReportTextOutputType.Rich);
            // Row ids are collected in the order the grid result lists them.
            foreach(ReportRow row in context.ReportViewResult.Rows)
            {
                rowIds.Add(row.RowId);
            }

            for (int i = 0; i < rowIds.Count; ++i)
            {
                // GetViewIndexByRowId must return each id's position in that order, e.g. the third
                // collected id maps to index 2.
                int actualIndex = context.ReportViewResult.GetViewIndexByRowId(rowIds[i]);
                FrameworkUnitTestAssertion.Assert(i == actualIndex, "[Grid Mode]: ReportContext row index by id is incorrect. Expected index {0}. Got {1}", i, actualIndex);
            }

            //Rich Text Output
            int expectedLength = rowIds.Count;
            // The return value is not kept; the checks below read the same context object and rely
            // on the update having changed its ReportViewResult.
            runtimeService.UpdateReportViewInfo(userContext, context.ContextId, context.Configuration, 0, ReportTextOutputType.BlurbList);
            // BlurbList output must hold one entry per grid row.
            int actualLength = context.ReportViewResult.BlurbOutput.Length;
            FrameworkUnitTestAssertion.Assert(expectedLength == actualLength, "[Rich Mode]: Row Ids list count should be equal to output lenght. Expected {0}. Got {1}", expectedLength, actualLength);

            for(int i = 0; i < actualLength; ++i)
            {
                int expectedRowId = rowIds[i];
                // Each blurb entry must carry the row id at the same position as the grid.
                int actualRowId = context.ReportViewResult.BlurbOutput[i].RowId;
                FrameworkUnitTestAssertion.Assert(actualRowId == expectedRowId, "[Rich Text]: Row Ids are not the same. Expected row id for index {0} is {1}. Got {2}", i, expectedRowId, actualRowId);
            }

            for (int i = 0; i < rowIds.Count; ++i)
            {
                // Index lookup by row id must still agree after switching output type.
                int actualIndex = context.ReportViewResult.GetViewIndexByRowId(rowIds[i]);
                FrameworkUnitTestAssertion.Assert(i == actualIndex, "[Rich Text]: ReportContext row index by id is incorrect. Expected index {0}. Got {1}", i, actualIndex);
            }

            //Text Output
            runtimeService.UpdateReportViewInfo(userContext, context.ContextId, context.Configuration, 0, ReportTextOutputType.Text);
            // Text output must also hold one entry per grid row, in the same order.
            actualLength = context.ReportViewResult.TextOutput.Length;
            FrameworkUnitTestAssertion.Assert(expectedLength == actualLength, "[Text List]: Row Ids list count be equal to output lenght. Expected {0}. Got {1}", expectedLength, actualLength);

            for (int i = 0; i < actualLength; ++i)
            {
                int expectedRowId = rowIds[i];
                int actualRowId = context.ReportViewResult.TextOutput[i].RowId;
                FrameworkUnitTestAssertion.Assert(actualRowId == expectedRowId, "[Text List]: Row Ids are not the same. Expected row id for index {0} is {1}. Got {2}", i, expectedRowId, actualRowId);
            }


            for (int i = 0; i < rowIds.Count; ++i)
            {
                // Lookup by id is checked again after the text output was produced.
                int actualIndex = context.ReportViewResult.GetViewIndexByRowId(rowIds[i]);
                FrameworkUnitTestAssertion.Assert(i == actualIndex, "[Text List]: ReportContext row index by id is incorrect. Expected index {0}. Got {1}", i, actualIndex);
            }

            //Layout based Output
            runtimeService.UpdateReportViewInfo(userContext, context.ContextId, context.Configuration, 0, ReportTextOutputType.Layout);
            // Layout output is checked through its cells array, one cell per grid row.
            actualLength = context.ReportViewResult.ReportCells.Cells.Length;
            FrameworkUnitTestAssertion.Assert(expectedLength == actualLength, "[Layout Based]: Row Ids list count should be equal to output lenght. Expected {0}. Got {1}", expectedLength, actualLength);

            for (int i = 0; i < actualLength; ++i)
            {
                int expectedRowId = rowIds[i];
                int actualRowId = context.ReportViewResult.ReportCells.Cells[i].RowId;
                FrameworkUnitTestAssertion.Assert(actualRowId == expectedRowId, "[Layout Based]: Row Ids are not the same. Expected row id for index {0} is {1}. Got {2}", i, expectedRowId, actualRowId);
            }

            for (int i = 0; i < rowIds.Count; ++i)
            {
                // Lookup by id is checked once more for the layout output before the context is
                // released.
                int actualIndex = context.ReportViewResult.GetViewIndexByRowId(rowIds[i]);
                FrameworkUnitTestAssertion.Assert(i == actualIndex, "[Layout Based]: ReportContext row index by id is incorrect. Expected index {0}. Got {1}", i, actualIndex);
            }

            // The one context is released after all four output types have been checked.
            runtimeService.ReleaseReportContext(userContext, context.ContextId);
        }
        #endregion

        #region Custom Report

        [Test]
        public void CustomReportTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }

        [Test]
        public void CustomReportPagingTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }

        #endregion

        #region Subtotal

        [Test]
        public void SubTotalCalculationsTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        #endregion

        #region Coloring

        [Test]
        public void RowColoringTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }

        [Test]
        public void CellColoringTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        #endregion

        #region Delta

        [Test]
        public void ReportDeltaTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        #endregion

        #region Runtime Filters

        [Test]
        public void SettingRuntimeFilterTest()
        {
            string rteFilterName = "Genre Contains";
            int expectedPageIndex = 0;
            // These totals depend on the test data set; both pairs fit 500 rows per page, since
            // ceil(229303 / 500) = 459 and ceil(15688 / 500) = 32.
            long expectedTotalRows = 229303;
            int expectedPageCount = 459;
            ReportViewContext runtimeContext = (ReportViewContext)runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, expectedPageIndex, ReportTextOutputType.Rich);
            // The report must expose exactly one runtime-editable filter.
            FrameworkUnitTestAssertion.Assert(runtimeContext.RuntimeEditable.Length == 1, "Expected 1 runtime filter. Got {0}", runtimeContext.RuntimeEditable.Length);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageIndex == expectedPageIndex, "Expected page index {0}. Got {1}.", expectedPageIndex, runtimeContext.PageIndex);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageCount == expectedPageCount, "Expected pages {0}. Got {1}.", expectedPageCount, runtimeContext.PageCount);
            FrameworkUnitTestAssertion.Assert(runtimeContext.DataViewRowCount == expectedTotalRows, "Expected rows {0}. Got {1}.", expectedTotalRows, runtimeContext.DataViewRowCount);
            
            // The cast with as yields null for a filter of another type, which the next assertion
            // reports.
            TextFieldFilter testFilter = runtimeContext.RuntimeEditable.FirstOrDefault(item => item.Name == rteFilterName) as TextFieldFilter;
            FrameworkUnitTestAssertion.AssertNotNull(testFilter, "{0} filter of type TextFieldFilter is missing", rteFilterName);
            
            bool filterValueSet = false;
            // The handler only records that the setter raised PropertyChanged for the Value
            // property.
            testFilter.PropertyChanged += (object sender, PropertyChangedEventArgs args) => 
            {
                if (args.PropertyName == "Value")
                    filterValueSet = true;
            };

            expectedPageCount = 32;
            expectedTotalRows = 15688;
            // The filter object belongs to the context's RuntimeEditable list, so the update below
            // runs the report with this value.
            testFilter.Value = "Comedy";
            FrameworkUnitTestAssertion.Assert(filterValueSet, "Expected property changes for runtime filter {0}", rteFilterName);
            // A null configuration leaves the context's current configuration in place while the
            // report is refreshed at page 0.
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, null, 0, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageCount == expectedPageCount, "Expected pages {0}. Got {1}.", expectedPageCount, runtimeContext.PageCount);
            FrameworkUnitTestAssertion.Assert(runtimeContext.DataViewRowCount == expectedTotalRows, "Expected rows {0}. Got {1}.", expectedTotalRows, runtimeContext.DataViewRowCount);


            filterValueSet = false;
            expectedPageCount = 1;
            expectedTotalRows = 0;
            // A value that matches no genre leaves zero rows, yet the page count is still expected
            // to be 1.
            testFilter.Value = "///UNKNWON///";
            FrameworkUnitTestAssertion.Assert(filterValueSet, "Expected property changes for filter");
            runtimeContext = (ReportViewContext)runtimeService.UpdateReportViewInfo(userContext, runtimeContext.ContextId, null, 0, ReportTextOutputType.Rich);
            FrameworkUnitTestAssertion.Assert(runtimeContext.PageCount == expectedPageCount, "Expected pages {0}. Got {1}.", expectedPageCount, runtimeContext.PageCount);
            FrameworkUnitTestAssertion.Assert(runtimeContext.DataViewRowCount == expectedTotalRows, "Expected rows {0}. Got {1}.", expectedTotalRows, runtimeContext.DataViewRowCount);

            // Releases the context that the filter updates were applied to.
            runtimeService.ReleaseReportContext(userContext, runtimeContext.ContextId);
        }
        #endregion
    }
}
