/*
 * Tests report filters on runtime report views: each test builds a view through runtimeService,
 * finds a named filter on it, changes its value or operator, calls ApplyFilterSetting with the
 * same view reference and checks the rows by column index. The string test works through five
 * first-name filters over a five-row result and clears each one before the next. The two date
 * tests run a flow with Add Or Remove set to true, then run it again with false in a finally
 * block. They compare results with row labels that the two static generators derive from today's
 * date, so the expectations move at week, month and year boundaries. On its normal path each test
 * releases its report context by ContextId.
 */
using JaltaTec.UnitTests.Design.Flow;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework.Interfaces;
using Assert = TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;

namespace JaltaTec.UnitTests.Design.Flow
{
    public partial class ReportingTests : JaltaTec.UnitTests.Tests.Design.Reporting.AbstractReportTest
    {
        /// <summary>
        /// Checks Contains, Equals, Is In List, Starts With and Does Not End With on the first
        /// column. It sets a value, reapplies and checks the result, and then clears the filter
        /// before moving to the next one.
        /// </summary>
        public void StringFiltersOnDBQuerySourcedReport()
        {
            const string FileId = "4b1aa9eb-c5d0-11ea-94fd-1c1b0d5450bd";

            (TorveNor.Design.Report.Service.Comunication.ReportViewContext reportViewContext, string columnName) reportViewReference = default;

            // The first check expects all five rows in row order, including the duplicate Adela,
            // because no filter value is set yet.
            reportViewReference.reportViewContext = runtimeService.BuildReportViewInfo(userContext, FileId, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd");
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Thula", "Chuck", "Adela", "Aubray", "Adela" }, "Fail: Initially all data should be shown as all filters has on values");

            // Filters are found by display name on RuntimeEditable. FirstOrDefault with as gives
            // null when the name is missing or the filter has another type, and the first Value
            // assignment then throws NullReferenceException.
            TextFieldFilter filterWrapperContains = reportViewReference.reportViewContext.RuntimeEditable.FirstOrDefault(item => item.Name == "First Name Contains") as TextFieldFilter;
            TextFieldFilter filterWrapperEquals = reportViewReference.reportViewContext.RuntimeEditable.FirstOrDefault(item => item.Name == "First Name Equals") as TextFieldFilter;
            // Is In List is a TextsFieldFilter, so its Value takes a string array, not a single
            // string.
            TextsFieldFilter filterWrapperIsInList = reportViewReference.reportViewContext.RuntimeEditable.FirstOrDefault(item => item.Name == "First Name Is In List") as TextsFieldFilter;
            TextFieldFilter filterWrapperStartsWith = reportViewReference.reportViewContext.RuntimeEditable.FirstOrDefault(item => item.Name == "First Name Starts With") as TextFieldFilter;
            TextFieldFilter filterWrapperDoesNotEndWith = reportViewReference.reportViewContext.RuntimeEditable.FirstOrDefault(item => item.Name == "First Name Does Not End With") as TextFieldFilter;

            // Filter Name : First Name Contains.
            filterWrapperContains.Value = "hu";
            // Example: "hu" occurs in Thula and Chuck only, so the expected first column is those
            // two in row order.
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Thula", "Chuck" }, "Fail: First Name column values does not match after setting value to 'First Name Contains' filter");

            filterWrapperContains.Value = "AdelaX";
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 0, "Fail: Expected to have no data after setting invalid value to 'First Name Contains' filter");

            // The filter objects keep their values between sections. Clearing this one must give
            // back all five rows, so the next section starts from the full data and not from a
            // combined filter.
            filterWrapperContains.Value = string.Empty;
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 5, "Fail: Expected to have all 5 rows after setting Empty value to 'First Name Contains' filter");

            // Filter Name : First Name Equals.
            filterWrapperEquals.Value = "Adela";
            // Equals keeps duplicates: "Adela" matches two rows, and both are expected.
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Adela", "Adela" }, "Fail: First Name column values does not match after setting value to 'First Name Equals' filter");

            filterWrapperEquals.Value = "AdelaX";
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 0, "Fail: Expected to have no data after setting invalid value to 'First Name Equals' filter");

            // Clearing with string.Empty must again give all five rows before the list filter is
            // tried.
            filterWrapperEquals.Value = string.Empty;
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 5, "Fail: Expected to have all 5 rows after setting Empty value to 'First Name Equals' filter");

            // Filter Name : First Name Is In List.
            filterWrapperIsInList.Value = new string[] { "Adela", "Thula" };
            // Example: the list {Adela, Thula} gives three rows, Thula first and then both Adela
            // rows. The output follows row order, not the order of the list.
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Thula", "Adela", "Adela" }, "Fail: First Name column values does not match after setting value to 'First Name Is In List' filter");

            // An entry that matches nothing is ignored as long as another entry matches, so only
            // the two Adela rows remain.
            filterWrapperIsInList.Value = new string[] { "Adela", "Invalid" };
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Adela", "Adela" }, "Fail: First Name column values does not match after setting value to 'First Name Is In List' filter");

            filterWrapperIsInList.Value = new string[] { "Invalid" };
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 0, "Fail: Expected to have no data after setting invalid value to 'First Name Is In List' filter");

            // The list filter is cleared with null, not an empty string, and null must also give
            // all five rows.
            filterWrapperIsInList.Value = null;
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 5, "Fail: Expected to have all 5 rows after setting null value to 'First Name Is In List' filter");

            // Filter Name : First Name Starts With.
            filterWrapperStartsWith.Value = "A";
            // "A" matches Adela, Aubray and Adela. "Ad" then narrows this to the two Adela rows,
            // which shows the new value replaces the old one.
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Adela", "Aubray", "Adela" }, "Fail: First Name column values does not match after setting value to 'First Name Starts With' filter");

            filterWrapperStartsWith.Value = "Ad";
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Adela", "Adela" }, "Fail: First Name column values does not match after setting value to 'First Name Starts With' filter");

            filterWrapperStartsWith.Value = "X";
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 0, "Fail: Expected to have no data after setting invalid value to 'First Name Starts With' filter");

            filterWrapperStartsWith.Value = string.Empty;
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 5, "Fail: Expected to have all 5 rows after setting Empty value to 'First Name Starts With' filter");

            // Filter Name : First Name Does Not End With.
            filterWrapperDoesNotEndWith.Value = "a";
            // Example: Thula and both Adela rows end in "a" and are removed, which leaves Chuck
            // and Aubray.
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Chuck", "Aubray" }, "Fail: First Name column values does not match after setting value to 'First Name Does Not End With' filter");

            // Only Aubray ends in "ay", so the other four rows remain in their original order.
            filterWrapperDoesNotEndWith.Value = "ay";
            ApplyFilterSetting(reportViewReference);
            AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "Thula", "Chuck", "Adela", "Adela" }, "Fail: First Name column values does not match after setting value to 'First Name Does Not End With' filter");

            // Because this filter is negated, a suffix that no row has keeps all five rows, unlike
            // the positive filters, where an unmatched value gives zero rows.
            filterWrapperDoesNotEndWith.Value = "X";
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 5, "Fail: Expected to have all 5 rows after setting invalid value to 'First Name Does Not End With' filter");

            filterWrapperDoesNotEndWith.Value = string.Empty;
            ApplyFilterSetting(reportViewReference);
            Assert.Assert(reportViewReference.reportViewContext.ReportViewResult.RowCount == 5, "Fail: Expected to have all 5 rows after setting Empty value to 'First Name Does Not End With' filter");

            // Releases the view by its ContextId once all filter checks have passed.
            runtimeService.ReleaseReportContext(userContext, reportViewReference.reportViewContext.ContextId);
        }

        /// <summary>
        /// Checks the Today, Tomorrow and Yesterday operators of the "Dob Today" date filter by
        /// parsed dates, then checks Last, Next and This Week by row labels.
        /// </summary>
        public void DateTimeFieldDaysAndWeeksFilters()
        {
            const string FileId = "54284099-c6b1-11ea-94ff-1c1b0d5450bd";
            const string CaseFlowForMockData = "bccc179e-c7fd-11ea-950b-1c1b0d5450bd";
            const string FilterNameToVerify = "Dob Today";

            // The finally block runs the same flow with Add Or Remove false, so that run happens
            // even when an assertion or the report build throws.
            try
            {
                // Passes DateRangeHelper.ThisWeek.Item1 as the first day of the week, the same
                // boundary that GenerateExpectedValuesForWeeksFilter compares today against.
                FlowEngine.StartSyncFlow(CaseFlowForMockData, new DataPair[] { new DataPair("Add Or Remove", true), new DataPair("First Day of Week", DateRangeHelper.ThisWeek.Item1) });

                (TorveNor.Design.Report.Service.Comunication.ReportViewContext reportViewContext, string columnName) reportViewReference = default;

                reportViewReference.reportViewContext = runtimeService.BuildReportViewInfo(userContext, FileId, "d14e2793-3f1a-11e8-9bd3-902b34bb47a3");

                // This filter comes from Filters, not RuntimeEditable. No operator is set before
                // the first check, so that check depends on the filter's initial selection.
                SpecifiedDateFilter filterWrapper = reportViewReference.reportViewContext.Filters.FirstOrDefault(item => item.Name == FilterNameToVerify) as SpecifiedDateFilter;

                // Verify Today Filter Selection.
                string[] actualValues = GetColumnValuesByIndex(1, reportViewReference.reportViewContext.ReportViewResult);
                // Column 1 values are parsed with Convert.ToDateTime, and only their Date part is
                // compared with today. If there are no rows, the flag stays false and the
                // assertion fails.
                bool IsExpectedData = false;

                foreach (string actual in actualValues)
                {
                    IsExpectedData = DateTime.Today == Convert.ToDateTime(actual).Date;
                }

                Assert.Assert(IsExpectedData, "Fail: Today filter not working");

                // Setting Operator alone is not checked. ApplyFilterSetting runs before the result
                // is read again.
                filterWrapper.Operator = SpecifiedDateType.Tomorrow;
                ApplyFilterSetting(reportViewReference);

                actualValues = GetColumnValuesByIndex(1, reportViewReference.reportViewContext.ReportViewResult);
                IsExpectedData = false;

                foreach (string actual in actualValues)
                {
                    // Tomorrow is expected as DateTime.Today.AddDays(1), compared on date only.
                    IsExpectedData = DateTime.Today.AddDays(1) == Convert.ToDateTime(actual).Date;
                }

                Assert.Assert(IsExpectedData, "Fail: Tomorrow filter not working");

                filterWrapper.Operator = SpecifiedDateType.Yesterday;
                ApplyFilterSetting(reportViewReference);

                actualValues = GetColumnValuesByIndex(1, reportViewReference.reportViewContext.ReportViewResult);
                IsExpectedData = false;

                foreach (string actual in actualValues)
                {
                    // Yesterday is expected as DateTime.Today.AddDays(-1).
                    IsExpectedData = DateTime.Today.AddDays(-1) == Convert.ToDateTime(actual).Date;
                }

                Assert.Assert(IsExpectedData, "Fail: Yesterday filter not working");

                // Verify This Week, Next Week and Last Week Filter Selection
                (string[] lastWeek, string[] nextWeek, string[] thisWeek) = GenerateExpectedValuesForWeeksFilter();

                filterWrapper.Operator = SpecifiedDateType.LastWeek;
                ApplyFilterSetting(reportViewReference);
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, lastWeek, "Fail: Last Week filter values not matching");

                filterWrapper.Operator = SpecifiedDateType.NextWeek;
                ApplyFilterSetting(reportViewReference);
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, nextWeek, "Fail: Next Week filter values not matching");

                filterWrapper.Operator = SpecifiedDateType.ThisWeek;
                ApplyFilterSetting(reportViewReference);
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, thisWeek, "Fail: This Week filter values not matching");

                // Released inside try, before the finally block runs the flow with Add Or Remove
                // false.
                runtimeService.ReleaseReportContext(userContext, reportViewReference.reportViewContext.ContextId);
            }
            finally
            {
                FlowEngine.StartSyncFlow(CaseFlowForMockData, new DataPair[] { new DataPair("Add Or Remove", false) });
            }
        }

        /// <summary>
        /// Builds sorted expected labels for the last, next and this week operators. The fixed
        /// labels are always present, and the Yesterday and Tomorrow rows move between lists
        /// depending on whether today is the first day of the week, the last day or a day in
        /// between.
        /// </summary>
        internal static (string[] lastWeek, string[] nextWeek, string[] thisWeek) GenerateExpectedValuesForWeeksFilter()
        {
            List<string> lastWeek = new List<string>() { "Last Week 1", "Last Week 2" };      // These values are always expected in Last Week filter.
            List<string> nextWeek = new List<string>() { "Next Week 1", "Next Week 2" };      // These values are always expected in Next Week filter.
            List<string> thisWeek = new List<string>() { "Today 1", "Today 2", "This Week" }; // These values are expected in This Week filter. Today and This Week will always be expected.

            // Example: if today is the first day of the week, yesterday falls in last week and
            // tomorrow in this week, so lastWeek becomes four labels and thisWeek five.
            if (DateTime.Today == DateRangeHelper.ThisWeek.Item1)
            {
                lastWeek.InsertRange(0, new string[] { "Yesterday 1", "Yesterday 2" });
                thisWeek.InsertRange(0, new string[] { "Tomorrow 1", "Tomorrow 2" });
            }
            else if (DateTime.Today == DateRangeHelper.ThisWeek.Item2)
            {
                // If today is the last day, tomorrow falls in next week and yesterday stays in
                // this week.
                nextWeek.InsertRange(0, new string[] { "Tomorrow 1", "Tomorrow 2" });
                thisWeek.InsertRange(0, new string[] { "Yesterday 1", "Yesterday 2" });
            }
            else
            {
                // On any other day both neighbours fall in this week, so thisWeek holds seven
                // labels and the other two lists keep only their two fixed labels.
                thisWeek.InsertRange(0, new string[] { "Yesterday 1", "Yesterday 2" });
                thisWeek.InsertRange(0, new string[] { "Tomorrow 1", "Tomorrow 2" });
            }

            // OrderBy uses the default string comparer. Example: a mid-week thisWeek sorts to This
            // Week, Today 1, Today 2, Tomorrow 1, Tomorrow 2, Yesterday 1, Yesterday 2.
            return (lastWeek.OrderBy(x => x).ToArray(), nextWeek.OrderBy(x => x).ToArray(), thisWeek.OrderBy(x => x).ToArray());
        }

        /// <summary>
        /// Checks the Last, This and Next Month and Last, This and Next Year operators of the "Dob
        /// Today" filter by comparing column 0 labels with expectations derived from the current
        /// month.
        /// </summary>
        public void DateTimeFieldMonthAndYearFilters()
        {
            const string FileId = "54284099-c6b1-11ea-94ff-1c1b0d5450bd";
            const string CaseFlowForMockData = "299963b3-bb9e-11ea-950b-1c1b0d5450bd";
            const string FilterNameToVerify = "Dob Today";

            try
            {
                // Unlike the week test, this flow run passes only Add Or Remove and no first day
                // of the week.
                FlowEngine.StartSyncFlow(CaseFlowForMockData, new DataPair[] { new DataPair("Add Or Remove", true) });

                (TorveNor.Design.Report.Service.Comunication.ReportViewContext reportViewContext, string columnName) reportViewReference = default;

                reportViewReference.reportViewContext = runtimeService.BuildReportViewInfo(userContext, FileId, "d14e2793-3f1a-11e8-9bd3-902b34bb47a3");

                // The filter is found by the same name as in the week test, and only its Operator
                // is changed below.
                SpecifiedDateFilter filterWrapper = reportViewReference.reportViewContext.Filters.FirstOrDefault(item => item.Name == FilterNameToVerify) as SpecifiedDateFilter;

                // Verify Month and Year Filter selection.
                (string[] lastMonth, string[] nextMonth, string[] lastYear, string[] nextYear, string[] thisMonth) = GenerateExpectedValuesForMonthAndYearFilters();

                filterWrapper.Operator = SpecifiedDateType.LastMonth;
                ApplyFilterSetting(reportViewReference);
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, lastMonth, "Fail: Last Month filter values not matching");

                filterWrapper.Operator = SpecifiedDateType.ThisMonth;
                ApplyFilterSetting(reportViewReference);
                // This Month is checked against a fixed pair of labels, not against the generated
                // thisMonth array.
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, new string[] { "This Month 1", "This Month 2" }, "Fail: This Month filter values not matching");

                filterWrapper.Operator = SpecifiedDateType.NextMonth;
                ApplyFilterSetting(reportViewReference);
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, nextMonth, "Fail: Next Month filter values not matching");

                filterWrapper.Operator = SpecifiedDateType.ThisYear;
                ApplyFilterSetting(reportViewReference);
                // ThisYear is checked against the fifth generated array, which collects every
                // label expected in the current year, including the neighbouring months when they
                // share the year.
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, thisMonth, "Fail: This Year filter values not matching");

                filterWrapper.Operator = SpecifiedDateType.NextYear;
                ApplyFilterSetting(reportViewReference);
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, nextYear, "Fail: Next Year filter values not matching");

                filterWrapper.Operator = SpecifiedDateType.LastYear;
                ApplyFilterSetting(reportViewReference);
                AssertColumnValuesByIndex(0, reportViewReference.reportViewContext.ReportViewResult, lastYear, "Fail: Last Year filter values not matching");

                // Released inside try, so the finally block still runs the flow with Add Or Remove
                // false afterwards.
                runtimeService.ReleaseReportContext(userContext, reportViewReference.reportViewContext.ContextId);
            }
            finally
            {
                FlowEngine.StartSyncFlow(CaseFlowForMockData, new DataPair[] { new DataPair("Add Or Remove", false) });
            }
        }

        /// <summary>
        /// Builds sorted expected labels for five month and year operators. Each list starts with
        /// its own two labels, and January or December moves the neighbouring months across the
        /// year boundary.
        /// </summary>
        internal static (string[] lastMonth, string[] nextMonth, string[] lastYear, string[] nextYear, string[] thisMonth) GenerateExpectedValuesForMonthAndYearFilters()
        {
            List<string> lastMonth = new List<string>() { "Last Month 1", "Last Month 2" };
            List<string> nextMonth = new List<string>() { "Next Month 1", "Next Month 2" };
            List<string> lastYear = new List<string>() { "Last Year 1", "Last Year 2" };
            List<string> nextYear = new List<string>() { "Next Year 1", "Next Year 2" };
            List<string> thisMonth = new List<string>() { "This Month 1", "This Month 2" };

            // January: last month belongs to last year, so its labels join lastYear. Next month
            // stays in this year, so its labels join the current-year list. The Last Month
            // expectation also gets "Last Year 2".
            if (DateTime.Today.Month == 1)
            {
                lastYear.AddRange(lastMonth);
                thisMonth.AddRange(nextMonth);
                lastMonth.Add("Last Year 2");
            }
            else if (DateTime.Today.Month == 12)
            {
                // December: last month stays in this year and joins the current-year list. Next
                // month belongs to next year and joins nextYear. The Next Month expectation also
                // gets "Next Year 1".
                thisMonth.AddRange(lastMonth);
                nextYear.AddRange(nextMonth);
                nextMonth.Add("Next Year 1");
            }
            else
            {
                // Example: in any month from February to November, both neighbouring months are in
                // the current year, so the current-year list has six labels and every other list
                // keeps its original two.
                thisMonth.AddRange(lastMonth);
                thisMonth.AddRange(nextMonth);
            }

            // Every array is sorted with the default string comparer, so expected values do not
            // depend on the order in which they were added.
            return (lastMonth.OrderBy(x => x).ToArray(), nextMonth.OrderBy(x => x).ToArray(), lastYear.OrderBy(x => x).ToArray(), nextYear.OrderBy(x => x).ToArray(), thisMonth.OrderBy(x => x).ToArray());
        }
    }
}
