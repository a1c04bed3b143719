/*
 * Checks that editing a report's runtime filters changes the rows the report returns. Each test
 * builds a report view through runtimeService, edits a filter object taken from the returned
 * context, and calls UpdateReportViewInfo with the same ContextId and Configuration to get a fresh
 * result. It then compares one column's output strings, in order, against an expected array using
 * the assertion helpers below. The subfolder test derives its expected names from FolderService at
 * run time. The range tests seed rows with a synchronous flow first and run the same flow again in
 * a finally block to reset the data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Design.Reporting;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Design.Flow
{
    public partial class ReportingTests : AbstractReportTest
    {
        /// <summary>
        /// Checks three things in turn: the report's first column at its initial "For Subfolders"
        /// value, then after pointing the filter at another folder, and again after DiscardChanges
        /// has undone that edit.
        /// </summary>
        public void ForSubfolderFilterTest()
        {
            string inFolderFilterTestReportId = "04a2de93-b496-11ea-94fa-1c1b0d5450bd"; // Report_In Folder Filter Test
            // The first and last assertions only pass if the report's stored "For Subfolders"
            // value yields the same page names as this folder's subfolders.
            string initialSubFolderId = "d14e2793-3f1a-11e8-9bd3-902b34bb47a3";
            string newMainFolderId = "0cd89e5d-f655-11e9-97d1-902b34399dbf";

            // The returned ContextId identifies this report session for every later update and
            // discard call.
            ReportViewContext viewContext = runtimeService.BuildReportViewInfo(userContext, inFolderFilterTestReportId, IN_FOLDER_FILTER_TEST_FOLDER_ID);

            // Expected folders are the subfolders whose FolderTypeName is exactly "Designer
            // Folder". Other folder types are ignored even if they hold pages.
            string[] expectedData = FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), initialSubFolderId)
                .Where(x => x.FolderTypeName == "Designer Folder")
                .Select(x => x.FolderID).ToArray();

            // Collects the names of every "Page" entity across those folders. Duplicate names stay
            // in the list, so the report must repeat them too for SequenceEqual to pass.
            List<string> expectedEntities = new List<string>();
            foreach(string folderId in expectedData)
            {
                expectedEntities.AddRange(FolderService.Instance.GetAllEntities(UserContextHolder.GetCurrent(), folderId)
                .Where(x => x.ShortTypeName == "Page")
                .Select(x => x.EntityName));
            }

            // The expected names are sorted with the default string comparer. The report must
            // therefore return rows in that same order, because the helper compares position by
            // position.
            AssertColumnValuesByIndex(0, viewContext.ReportViewResult
                , expectedEntities.OrderBy(x=> x).ToArray()
                , $"{"Fail: Expected entities not shown on report when filtered with 'For SubFolder' filter value RESET to"} {initialSubFolderId}");
            
            // The filter is found by its display name. SelectedFolderId is set through reflection
            // on the filter's runtime type, so renaming that property breaks this line at run time
            // rather than at compile time.
            IReportFilter filter = viewContext.RuntimeEditable.FirstOrDefault(item => item.Name == "For Subfolders");
            filter.GetType().GetProperty("SelectedFolderId").SetValue(filter,newMainFolderId);

            // The edit lives on the filter object held by the context. The update re-runs the
            // report from the context's Configuration, and the context it returns replaces the old
            // one so later calls see the new result.
            viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);

            // Same derivation as above, now rooted at the new folder: "Designer Folder"
            // subfolders, then their "Page" entity names.
            expectedData = FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), newMainFolderId)
                .Where(x => x.FolderTypeName == "Designer Folder")
                .Select(x => x.FolderID).ToArray();
            List<string> newMainFolderEntities = new List<string>();
            foreach(string folderId in expectedData)
            {
                newMainFolderEntities.AddRange(FolderService.Instance.GetAllEntities(UserContextHolder.GetCurrent(), folderId)
                .Where(x => x.ShortTypeName == "Page")
                .Select(x => x.EntityName));
            }

            AssertColumnValuesByIndex(0, viewContext.ReportViewResult
                , newMainFolderEntities.OrderBy(x => x).ToArray()
                , $"{"Fail: Expected entities not shown on report when filtered with 'For SubFolder' filter value set to"} {newMainFolderId}");

            // After the discard, the refreshed result is expected to equal the first
            // expectedEntities again. The SelectedFolderId edit must no longer apply even though
            // the same context and Configuration are passed in.
            runtimeService.DiscardChanges(userContext, viewContext.ContextId);

            viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);

            AssertColumnValuesByIndex(0, viewContext.ReportViewResult
                , expectedEntities.OrderBy(x=> x).ToArray()
                , $"{"Fail: Expected entities not shown on report when filtered with 'For SubFolder' filter value RESET to"} {initialSubFolderId}");
        }

        /// <summary>
        /// Projects the cell at the given index from each row's Data and converts its OutputValue
        /// with ToString, keeping row order. An index beyond a row's cells throws instead of
        /// returning a value.
        /// </summary>
        private string[] GetColumnValuesByIndex
            (int index,ReportViewResult viewResult)
        {
            return viewResult.Rows.Select(x => x.Data).Select(x => x[index])
                .Select(x => x.OutputValue.ToString())
                .ToArray();
        }

        /// <summary>
        /// Passes only when the column has exactly the expected values in the same order and count.
        /// For expected {"12","8","10"} and actual {"12","10"}, the message ends "Expected : 12, 8,
        /// 10, Actual : 12, 10".
        /// </summary>
        private void AssertColumnValuesByIndex
            (int index
            , ReportViewResult viewResult
            , string[] expectedValue
            , string failMessage)
        {
            string[] columnValues = viewResult.Rows.Select(x => x.Data).Select(x => x[index])
                .Select(x => x.OutputValue.ToString())
                .ToArray()
            ;
            FrameworkUnitTestAssertion.Assert
                ( Enumerable.SequenceEqual(columnValues, expectedValue)
                , $"{failMessage}, Expected : {string.Join(", ",expectedValue)}, Actual : {string.Join(", ", columnValues)}"
                );
        }

        /// <summary>
        /// Compares only the first or last N column values, where N is the length of expectedValue.
        /// For a column {a,b,c,d} and expected {c,d}: fromTop false skips 4-2=2 and compares {c,d},
        /// while fromTop true takes GetRange(0,2) = {a,b}.
        /// </summary>
        private void AssertLimitedColumnValuesByIndex 
            (int index
            , ReportViewResult viewResult
            , string[] expectedValue
            , bool fromTop
            , string failMessage) 
        {
            List<string> columnValues = GetColumnValuesByIndex(index, viewResult).ToList();
            int countToTake = expectedValue.Count();
            // GetRange throws when N exceeds the row count. The Skip branch then skips nothing and
            // compares all rows, which fails on length.
            List<string> actualValues = fromTop 
                ? columnValues.GetRange(0, countToTake)
                : columnValues.Skip(columnValues.Count - countToTake).ToList();
            FrameworkUnitTestAssertion.Assert
                (Enumerable.SequenceEqual(actualValues, expectedValue)
                , $"{string.Format("{0},Value not matched From {1}: {2} Expected : {3}, Actual : {4}"
                    , failMessage, fromTop ? "Top" : "Bottom", countToTake, string.Join(", ", expectedValue), string.Join(", ", actualValues))}"
                );
        }

        /// <summary>
        /// Uses column 1 to trace the inclusive bounds of a nullable integer range filter. With
        /// 8..12, the values 12, 8 and 10 stay while 4 and 13 drop out, so both ends are included.
        /// With 5..11, only 8 and 10 remain.
        /// </summary>
        public void InRangeFilterForNullableInteger()
        {
            string inFolderFilterTestReportId = "513ad7a1-a95c-11ea-94e6-1c1b0d5450bd"; // Report_Nullable Report for InRange filter
            
            try
            {
                // The flow runs synchronously before the report is built so the seeded rows exist.
                // The finally block runs it again with false so the data is reset even when an
                // assertion throws.
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd" /*API_SetHardpointPlaneData*/, new DataPair("Check To Add", true));

                ReportViewContext viewContext = runtimeService.BuildReportViewInfo(userContext, inFolderFilterTestReportId, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd");
                AssertColumnValuesByIndex
                    (1
                    , viewContext.ReportViewResult
                    , new string[] { "12", "4", "13", "8", "10" }
                    , "Fail: Initially all data should be shown as InRange filter have Empty/Null value"
                    );

                // The cast only succeeds when the generic argument matches the filter's runtime
                // type, here long?.
                NumericRangeFilter<long?> filter = viewContext.RuntimeEditable
                    .FirstOrDefault(item => item.Name == "Hardpoints In Range") as NumericRangeFilter<long?>;
                // Value is the lower bound and ToValue the upper bound.
                filter.Value = 8;
                filter.ToValue = 12;
                
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (1
                    , viewContext.ReportViewResult
                    , new string[] { "12", "8", "10" }
                    , "Fail: Column values are not matching when setting value to InRange filter"
                    );

                // Only the lower bound is cleared while ToValue stays 12, yet all five rows,
                // including 13, are expected. A null From therefore switches the filter off rather
                // than leaving an open lower bound.
                filter.Value = null;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (1
                    , viewContext.ReportViewResult
                    , new string[] { "12", "4", "13", "8", "10" }
                    , "Fail: All data should be shown as InRange filter's From value is Empty / Null"
                    );

                filter.Value = 5;
                filter.ToValue = 11;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (1
                    , viewContext.ReportViewResult
                    , new string[] { "8", "10" }
                    , "Fail: Column values are not matching when setting value to InRange filter"
                    );

                filter.Value = null;
                filter.ToValue = null;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (1
                    , viewContext.ReportViewResult
                    , new string[] { "12", "4", "13", "8", "10" }
                    , "Fail: All data should be shown as InRange filter's From & To value is Empty / Null"
                    );
                
                // A range wide enough to cover every seeded value keeps all five rows in their
                // original order.
                filter.Value = 0;
                filter.ToValue = 999;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (1
                    , viewContext.ReportViewResult
                    , new string[] { "12", "4", "13", "8", "10" }
                    , "Fail: Column values are not matching when setting value to InRange filter"
                    );

                // No seeded value equals 0, so a zero-width range at 0 must leave the result
                // empty.
                filter.Value = 0;
                filter.ToValue = 0;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                FrameworkUnitTestAssertion.Assert(viewContext.ReportViewResult.RowCount == 0, "Fail: Expected to have no data");
                // Frees the report context built for this test once its checks are done.
                runtimeService.ReleaseReportContext(userContext, viewContext.ContextId);
            }
            finally
            {
                // Reset data
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd" /*API_SetHardpointPlaneData*/, new DataPair("Check To Add", false));
            }
        }

        /// <summary>
        /// Repeats the integer test's steps on a cost column, checking names in column 0. The
        /// filter is a NumericRangeFilter&lt;double?&gt;, so its bounds are given as doubles.
        /// </summary>
        public void InRangeFilterForNullableDecimal()
        {
            string inFolderFilterTestReportId = "b8a740ac-a95e-11ea-94e6-1c1b0d5450bd";// Decimal_In Range Report

            try
            {
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd" /*API_SetHardpointPlaneData*/, new DataPair("Check To Add", true));

                ReportViewContext viewContext = runtimeService.BuildReportViewInfo(userContext, inFolderFilterTestReportId, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd");
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Su-30", "F-22 Raptor","Typhoon","Harrier II","F-35 Lightning II" }
                    , "Fail: Initially all data should be shown as InRange filter have Empty/Null value"
                    );

                NumericRangeFilter<double?> filter = viewContext.RuntimeEditable
                    .FirstOrDefault(item => item.Name == "Cost In Range") as NumericRangeFilter<double?>;
                // Keeps three of the five names. Together with the later 50.11..120.33 case, which
                // drops Su-30, this places Su-30's cost between the two lower bounds.
                filter.Value = 37.50;
                filter.ToValue = 115.50;
                
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Su-30", "Typhoon", "F-35 Lightning II" }
                    , "Fail: Column values are not matching when setting value to InRange filter"
                    );

                // As in the integer test, a null lower bound with an upper bound still set is
                // expected to show every row.
                filter.Value = null;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" }
                    , "Fail: All data should be shown as InRange filter's From value is Empty / Null"
                    );

                filter.Value = 50.11;
                filter.ToValue = 120.33;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Typhoon", "F-35 Lightning II" }
                    , "Fail: Column values are not matching when setting value to InRange filter"
                    );

                filter.Value = null;
                filter.ToValue = null;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" }
                    , "Fail: All data should be shown as InRange filter's From & To value is Empty / Null"
                    );

                // 0..999 keeps all rows and 0..0 keeps none, matching the integer test's
                // expectations for the same bounds.
                filter.Value = 0;
                filter.ToValue = 999;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" }
                    , "Fail: Column values are not matching when setting value to InRange filter"
                    );

                filter.Value = 0;
                filter.ToValue = 0;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                FrameworkUnitTestAssertion.Assert(viewContext.ReportViewResult.RowCount == 0, "Fail: Expected to have no data");
                runtimeService.ReleaseReportContext(userContext, viewContext.ContextId);
            }
            finally
            {
                // Reset data
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd" /*API_SetHardpointPlaneData*/, new DataPair("Check To Add", false));
            }
        }

        /// <summary>
        /// Checks a date range filter against seeded rows. The flow also receives "Put Empty Data",
        /// and only three of the planes appear at first.
        /// </summary>
        public void DateRangeFilterOnNullableDateTime()
        {
            string inFolderFilterTestReportId = "2b895514-1150-11eb-95e7-1c1b0d5450bd";// Date Range Filter

            try
            {
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd" /*API_SetHardpointPlaneData*/
                    , new DataPair("Check To Add", true)
                    , new DataPair("Put Empty Data", true));

                ReportViewContext viewContext = runtimeService.BuildReportViewInfo(userContext, inFolderFilterTestReportId, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd");
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Su-30", "F-22 Raptor", "F-35 Lightning II" }
                    , "Fail: Initially all data should be shown as InRange filter have Empty/Null value"
                    );

                // Unlike the numeric tests, this filter is read from viewContext.Filters rather
                // than RuntimeEditable and is cast to DateRangeFilter.
                DateRangeFilter filter = viewContext.Filters.FirstOrDefault(item => item.Name == "Date Range Filter") as DateRangeFilter;
                // The preset Yesterday range is expected to match none of the seeded dates.
                filter.DateRange.DateRange = DateRangeTypes.Yesterday;
                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                FrameworkUnitTestAssertion.Assert(viewContext.ReportViewResult.RowCount == 0, "Fail: Expected to have no data");

                // Custom uses the explicit FromDate and a NumberOfDays span instead of a preset.
                // The test expects that window to contain only the Su-30 row.
                filter.DateRange.DateRange = DateRangeTypes.Custom;
                filter.DateRange.FromDate = new DateTime(2002, 1, 1);
                filter.DateRange.NumberOfDays = 365;

                viewContext = runtimeService.UpdateReportViewInfo(userContext, viewContext.ContextId, viewContext.Configuration);
                AssertColumnValuesByIndex
                    (0
                    , viewContext.ReportViewResult
                    , new string[] { "Su-30" }
                    , "Fail: All data should be shown as InRange filter's From value is Empty / Null"
                    );

            }
            finally
            {
                // Reset data
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd" /*API_SetHardpointPlaneData*/, new DataPair("Check To Add", false));
            }
        }
    }
}
