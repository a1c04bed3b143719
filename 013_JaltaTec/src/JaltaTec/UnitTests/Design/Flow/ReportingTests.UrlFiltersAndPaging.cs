/*
 * Checks report filtering and paging from two sides. The URL-aware tests send filter values, keyed
 * by filter caption and property, to the report API by GET or POST. They read the JSON "Rows"
 * array and compare one column's values in order. The other tests drive the runtime report service
 * directly: build a view context, change a filter, column filter, search text or page index on its
 * configuration, call UpdateReportViewInfo, then check the new result. Each context is reset,
 * discarded or released against the same context id it was built with.
 */
namespace JaltaTec.UnitTests.Design.Flow
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;

    using NUnit.Framework;

    using JaltaTec.UnitTests.Tests.Design.Reporting;
    using JaltaTec.UnitTests.Tests.Portal;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Report;
    using TorveNor.Design.Report.Service;
    using TorveNor.Design.Report.Service.Comunication;
    using TorveNor.Design.Report.Service.FilterFactory;
    using TorveNor.Design.WebHooks;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public partial class ReportingTests : Tests.Design.Reporting.AbstractReportTest
    {
        /// <summary>
        /// Sends a boolean filter value by GET and compares the first-name column in row order.
        /// True is expected to give two rows and false three. One first name shows up in both
        /// results, so the column does not identify a row on its own.
        /// </summary>
        public void URLAwareBooleanFieldFilter()
        {
            // Report id that the API call puts into the ReportId query parameter.
            string uniqueId = "a5ccf185-488f-11e8-9c23-902b34b80ee3";

            Dictionary<string, object> queryParams = new Dictionary<string, object>();
            queryParams.Add("outputtype", "Json");
            // The key joins the filter caption and the property being set. The value is a real
            // bool, which the GET path writes as "True" or "False".
            queryParams.Add("Is Married Equals.Value", true);

            var responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.DefaultRequest);
            this.AssertColumnDataFromResponceStream(responseArray, "first_name", new string[] { "Arun", "Bela" }, "Fail: Response does not have expected rows data, when parameter 'Is Married Equals.Value' set to 'true'");
            
            // Changing the existing key keeps the output type entry from the first call, so only
            // the filter value differs between the two requests.
            queryParams["Is Married Equals.Value"] = false;
            responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.DefaultRequest);
            this.AssertColumnDataFromResponceStream(responseArray, "first_name", new string[] { "Carla", "Dario", "Arun" }, "Fail: Response does not have expected rows data, when parameter 'Is Married Equals.Value' set to 'false'");
        }

        /// <summary>
        /// Drives an include-list filter and an exclude-list filter together through POST. The list
        /// values are sent as JSON array text inside a string, not as nested arrays.
        /// </summary>
        public void URLAwareTextsFieldFilter()
        {
            string uniqueId = "a05941fb-47cb-11e8-9c23-902b34b80ee3";

            Dictionary<string, object> queryParams = new Dictionary<string, object>();
            queryParams.Add("outputtype", "Json");
            queryParams.Add("First Name Is In List.Values", "[\"Arun\"]");
            // "[]" is an empty list. The expectations below show that an empty exclude list
            // removes no rows.
            queryParams.Add("Last Name Is Not In List.Values", "[]");

            // POST is used here, so the whole dictionary becomes the JSON request body instead of
            // query-string pairs.
            var responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.PostRequest);
            // Two rows share the included first name, so the expected array repeats it.
            this.AssertColumnDataFromResponceStream(responseArray, "first_name", new string[] { "Arun", "Arun" }, "$Fail: Response does not have expected any rows data" +
                ", when parameter 'First Name Is In List.Values' set to 'Arun' and 'Last Name Is Not In List.Values' set to no value");

            // Excluding one last name drops one of those two rows, which leaves one.
            queryParams["Last Name Is Not In List.Values"] = "[\"Ellis\"]";
            responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.PostRequest);
            this.AssertColumnDataFromResponceStream(responseArray, "first_name", new string[] { "Arun" }, "$Fail: Response does not have expected any rows data" +
                ", when parameter 'First Name Is In List.Values' set to 'Arun' and 'Last Name Is Not In List.Values' set to 'Ellis'");

            // Two names in the include list with an empty exclude list gives two rows, one per
            // name.
            queryParams["First Name Is In List.Values"] = "[\"Carla\",\"Dario\"]";
            queryParams["Last Name Is Not In List.Values"] = "[]";
            responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.PostRequest);
            this.AssertColumnDataFromResponceStream(responseArray, "first_name", new string[] { "Carla", "Dario" }, "$Fail: Response does not have expected any rows data" +
                ", when parameter 'First Name Is In List.Values' set to 'Carla, Dario' and 'Last Name Is Not In List.Values' set to no value");

            // An empty include list does not restrict the rows. Excluding two last names then
            // leaves three rows.
            queryParams["First Name Is In List.Values"] = "[]";
            queryParams["Last Name Is Not In List.Values"] = "[\"Frost\",\"Ellis\"]";
            responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.PostRequest);
            this.AssertColumnDataFromResponceStream(responseArray, "first_name", new string[] { "Dario", "Bela", "Arun" }, "$Fail: Response does not have expected any rows data" +
                ", when parameter 'First Name Is In List.Values' set to 'no value' and 'Last Name Is Not In List.Values' set to 'Frost, Ellis'");
        }

        /// <summary>
        /// Sends two tag filter values by GET and checks the entity_name column.
        /// </summary>
        public void URLAwareTagFilter()
        {
            string uniqueId = "9d30babe-fda8-11ea-9587-1c1b0d5450bd";

            Dictionary<string, object> queryParams = new Dictionary<string, object>();
            queryParams.Add("outputtype", "Json");
            queryParams.Add("Tag Filter-ActiveTag1.value", "Main Flow");
            // With the second tag empty, only the first tag limits the result, so one row is
            // expected.
            queryParams.Add("Tag Filter-ActiveTag2.value", string.Empty);

            var responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.DefaultRequest);
            this.AssertColumnDataFromResponceStream(responseArray, "entity_name", new string[] {"AdvancedMaskedFlow"}, "$Fail: Response does not have expected any rows data," +
                " when parameter 'Tag Filter-ActiveTag1.value' set to 'Main Flow'");

            // Setting the second tag adds a second matching row, so two rows are expected.
            queryParams["Tag Filter-ActiveTag2.value"] = "assign";
            responseArray = MakeReportAPICallAndGetRowsData(uniqueId, queryParams, RequestType.DefaultRequest);
            this.AssertColumnDataFromResponceStream(responseArray, "entity_name", new string[] {"AdvancedMaskedFlow", "Simple Account Report" }, "$Fail: Response does not have expected any rows data," +
                " when parameter 'Tag Filter-ActiveTag1.value' set to 'Main Flow' and 'Tag Filter-ActiveTag2.value' set to 'assign'");
        }

        /// <summary>
        /// Asserts that one column of the API rows matches the expected values exactly, including
        /// their order. SequenceEqual also fails if the counts differ or a duplicate is missing.
        /// </summary>
        private void AssertColumnDataFromResponceStream(JArray rowsArray, string columnId, string[] expectedData, string failMessage)
        {
            // An empty rows array fails here before any comparison, so a case that expects no rows
            // cannot pass through this helper.
            FrameworkUnitTestAssertion.Assert(rowsArray.HasValues, "Rows Array does not have any value");
            // Reads each row's token at columnId as a string, in the order the server returned the
            // rows.
            var actual = rowsArray.Select(x => x.SelectToken(columnId).Value<string>()).ToArray();

            // The failure text lists both sequences comma-joined, so the order of the mismatch is
            // visible.
            FrameworkUnitTestAssertion.Assert(actual.SequenceEqual(expectedData), $"{failMessage}, Expected : {string.Join(", ", expectedData)}, Actual : {string.Join(", ", actual)}");
        }

        /// <summary>
        /// Logs in, calls the report API for reportId and returns the "Rows" array of the JSON
        /// reply. The parameters dictionary is sent either as a JSON body (POST) or as query-string
        /// pairs (GET).
        /// </summary>
        private JArray MakeReportAPICallAndGetRowsData(string reportId, Dictionary<string, object> parameters, RequestType requestType)
        {
            string responseString = string.Empty;

            // A new login is made on every call. Its session value authenticates the API request
            // through the sessionId parameter.
            var sessionContext = Tests.Utilities.Helpers.LoginAndGetSessionUserContext();
            var baseWebAppUrl = Tests.Utilities.Helpers.GetBaseUrlWithInstance();

            // Action=api selects the API response. The other parameters are added below, depending
            // on the request type.
            var reportUrl = $"{baseWebAppUrl}/?ReportId={reportId}&Action=api&sessionId={sessionContext.SessionValue}";

            if (requestType == RequestType.PostRequest)
            {
                // The dictionary serializes as one JSON object, with bools kept as JSON booleans
                // and list texts as strings.
                string dataToBePosted = JsonConvert.SerializeObject(parameters);
                responseString = Tests.Utilities.Helpers.PostXMLOrJsonString(reportUrl, dataToBePosted, outputType: "Json");
            }
            else
            {
                // Pairs are built by string interpolation in the dictionary's order. For example,
                // outputtype=Json with Is Married Equals.Value=true becomes "&outputtype=Json&Is
                // Married Equals.Value=True".
                reportUrl = reportUrl + "&" + string.Join("&", parameters.Select(x => $"{x.Key}={x.Value}"));
                responseString = PortalURLTests.MakeGetRequestAndGetResponse(reportUrl);
            }

            // The reply must parse as a JSON object with a Rows array. Otherwise parsing or the
            // token lookup fails the test.
            var response = JObject.Parse(responseString);
            return response.SelectToken("Rows").Value<JArray>();
        }

        /// <summary>
        /// Checks a report whose two filters are joined by OR. It edits one filter at run time,
        /// re-runs the report, then resets the filters and expects the first result again.
        /// </summary>
        public void OrFilterTest()
        {
            try
            {
                // The same flow runs with the flag true here and with false in the finally block,
                // so the second run happens even if an assertion throws.
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", true));
                // Builds the runtime view for the report in the filter-test folder. Its ContextId
                // is the handle every later update, reset and release uses.
                ReportViewContext reportContext = runtimeService.BuildReportViewInfo(userContext, "bbe92788-b45b-11ea-94fa-1c1b0d5450bd", IN_FOLDER_FILTER_TEST_FOLDER_ID, null, null);

                // Column 0 holds the entity names. The first run expects four names in this order.
                string[] ActualEntityNamesOrdered = this.GetColumnValuesByIndex(0, reportContext.ReportViewResult);
                string[] ExpectedEntityNamesOrdered = new string[] { "Su-30", "Typhoon", "Harrier II", "F-35 Lightning II" };

                FrameworkUnitTestAssertion.Assert(ExpectedEntityNamesOrdered.SequenceEqual(ActualEntityNamesOrdered), 
                    "Fail: Expected entities not shown on report when filtered with 'Is Vtol Equals:True' OR 'Hardpoints Greater Than:10' filters");

                // Looks the filter up by caption among the run-time editable filters. If the
                // caption or generic type does not match, the result is null and the next line
                // throws.
                var editableFilter = reportContext.RuntimeEditable.FirstOrDefault(item => item.Name == "Is Vtol Equals") as BaseBooleanFieldFilter<bool?>;
                // The change only shows after UpdateReportViewInfo re-runs the report, here at
                // page 0. The expected rows change from four to three.
                editableFilter.Value = false;
                reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);

                ActualEntityNamesOrdered = this.GetColumnValuesByIndex(0, reportContext.ReportViewResult);
                ExpectedEntityNamesOrdered = new string[] { "Su-30", "F-22 Raptor", "Typhoon" };

                FrameworkUnitTestAssertion.Assert(ExpectedEntityNamesOrdered.SequenceEqual(ActualEntityNamesOrdered),
                    "Fail: Expected entities not shown on report when filtered with 'Is Vtol Equals:False' OR 'Hardpoints Greater Than:10' filters");

                // Resetting puts the filters back to their designed values. The update afterwards
                // must give the original four rows again.
                runtimeService.ResetReportFilters(this.userContext, reportContext.ContextId);
                reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);

                ActualEntityNamesOrdered = this.GetColumnValuesByIndex(0, reportContext.ReportViewResult);
                ExpectedEntityNamesOrdered = new string[] { "Su-30", "Typhoon", "Harrier II", "F-35 Lightning II" };

                FrameworkUnitTestAssertion.Assert(ExpectedEntityNamesOrdered.SequenceEqual(ActualEntityNamesOrdered),
                    "Fail: Expected entities not shown on report when filtered with 'Is Vtol Equals:True' OR 'Hardpoints Greater Than:10' filters");

                // Releases the server-side context once all three checks have passed.
                this.runtimeService.ReleaseReportContext(this.userContext, reportContext.ContextId);
            }
            finally
            {
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", false));
            }
        }

        /// <summary>
        /// Same pattern as the OR test, for a report whose filters combine an AND pair with an OR.
        /// Only the numeric not-equal value is changed between runs.
        /// </summary>
        public void AndOrFilterTest()
        {
            try
            {
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", true));
                // Built in the same folder and with the same flow setup as the OR test, so both
                // see the same entity data.
                ReportViewContext reportContext = runtimeService.BuildReportViewInfo(userContext, "dd99c663-b47c-11ea-94fa-1c1b0d5450bd", IN_FOLDER_FILTER_TEST_FOLDER_ID, null, null);

                string[] ActualEntityNamesOrdered = this.GetColumnValuesByIndex(0, reportContext.ReportViewResult);
                string[] ExpectedEntityNamesOrdered = new string[] { "Su-30", "Typhoon", "Harrier II", "F-35 Lightning II" };

                FrameworkUnitTestAssertion.Assert(ExpectedEntityNamesOrdered.SequenceEqual(ActualEntityNamesOrdered), "Fail: Expected entities not shown on report " +
                    "when filtered with ('Introduced In Greater Than:01/01/2000' AND 'Hardpoints Does Not Equal: 4') OR ('Is Vtol Is True') filters");

                // Cast to the numeric filter type. A mismatched caption or type leaves it null and
                // the assignment throws.
                var editableFilter = reportContext.RuntimeEditable.FirstOrDefault(item => item.Name == "Hardpoints Does Not Equal") as NumericFieldFilter<long?>;
                // Changing the excluded count from 4 to 13 keeps four rows, but with a different
                // set of names.
                editableFilter.Value = 13;
                reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);

                ActualEntityNamesOrdered = this.GetColumnValuesByIndex(0, reportContext.ReportViewResult);
                ExpectedEntityNamesOrdered = new string[] { "Su-30", "F-22 Raptor", "Harrier II", "F-35 Lightning II" };

                FrameworkUnitTestAssertion.Assert(ExpectedEntityNamesOrdered.SequenceEqual(ActualEntityNamesOrdered), "Fail: Expected entities not shown on report " +
                    "when filtered with ('Introduced In Greater Than:01/01/2000' AND 'Hardpoints Does Not Equal: 13') OR ('Is Vtol Is True') filters");

                // Excluding 10 gives five rows. The same filter object stays attached to the
                // configuration, so assigning again and updating is enough.
                editableFilter.Value = 10;
                reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);

                ActualEntityNamesOrdered = this.GetColumnValuesByIndex(0, reportContext.ReportViewResult);
                ExpectedEntityNamesOrdered = new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" };

                FrameworkUnitTestAssertion.Assert(ExpectedEntityNamesOrdered.SequenceEqual(ActualEntityNamesOrdered), "Fail: Expected entities not shown on report " +
                    "when filtered with ('Introduced In Greater Than:01/01/2000' AND 'Hardpoints Does Not Equal: 10') OR ('Is Vtol Is True') filters");

                // After the reset the four rows from the first run are expected again.
                runtimeService.ResetReportFilters(this.userContext, reportContext.ContextId);
                reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);

                ActualEntityNamesOrdered = this.GetColumnValuesByIndex(0, reportContext.ReportViewResult);
                ExpectedEntityNamesOrdered = new string[] { "Su-30", "Typhoon", "Harrier II", "F-35 Lightning II" };

                FrameworkUnitTestAssertion.Assert(ExpectedEntityNamesOrdered.SequenceEqual(ActualEntityNamesOrdered), "Fail: Expected entities not shown on report " +
                    "when filtered with ('Introduced In Greater Than:01/01/2000' AND 'Hardpoints Does Not Equal: 4') OR ('Is Vtol Is True') filters");

                this.runtimeService.ReleaseReportContext(this.userContext, reportContext.ContextId);
            }
            finally
            {
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", false));
            }
        }

        /// <summary>
        /// Walks server-side paging on a large report. It checks page count and index after moving
        /// pages, then repeats with a column filter and a report-wide search, discarding each
        /// change before the next.
        /// </summary>
        public void ServerSidePagingTest()
        {
            // The initial view opens at page index 0 and reports 2294 pages.
            var reportContext = runtimeService.BuildReportViewInfo(this.userContext, "7ad57e3b-bf6c-11ea-94fb-1c1b0d5450bd", "882d54e6-6f12-11e4-9010-bbe00278d969", null, null);
            var filterColumn = "DVD_Title";

            FrameworkUnitTestAssertion.Assert(reportContext.PageCount == 2294, $"Fail: Initial Page count not matching, Expected: 2294, Actual: {reportContext.PageCount}");
            FrameworkUnitTestAssertion.Assert(reportContext.PageIndex == 0, $"Fail: Initial page index is expected to be zero");

            var columnValuesOrdered = new string[] { "Bear Family" , "Bear Family" , "Bear Family" };
            // Both calls check column 1 of the current page with the same helper, first with the
            // flag true and then false, each against its own expected values.
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, true,
                "Fail: First Page values not matching");

            columnValuesOrdered = new string[] { "Screen Media Films" , "CustomFlix" , "A.D. Vision" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, isFirstValueChecked: false,
                "Fail: First Page values not matching");

            // The last argument is the page index to load. Index 2 is the third page.
            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 2);
            FrameworkUnitTestAssertion.Assert(reportContext.PageIndex == 2, $"Fail: Page Index not matching, Expected: 2, Actual: {reportContext.PageIndex}");

            columnValuesOrdered = new string[] { "Anchor Bay" , "Anchor Bay" , "Anchor Bay" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, true,
                "Fail: Page 3(index 2) values not matching");

            columnValuesOrdered = new string[] { "Water Bearer Films" , "Echo Bridge" , "Pop Flix" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, isFirstValueChecked: false,
                "Fail: Page 3(index 2) values not matching");

            // Last page index is PageCount − 1, so 2294 pages give index 2293.
            var fromLastPageIndex = reportContext.PageCount - 1;
            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, fromLastPageIndex);
            FrameworkUnitTestAssertion.Assert(reportContext.PageIndex == fromLastPageIndex, $"Fail: Last Page index not matching, Expected: {fromLastPageIndex}" +
                $", Actual: {reportContext.PageIndex}");

            columnValuesOrdered = new string[] { "Immortal Classics" , "DTS Entertainment" , "Passion River" };
            this.AssertColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, "Fail: Last page values not matching");

            // filterColumn picks the DVD_Title column. Its FilterText is changed in the
            // configuration the next update sends back.
            var editableColumn = reportContext.Configuration.Columns.FirstOrDefault(column => column.FieldName == filterColumn);
            editableColumn.FilterText = "Cardio blast";

            // Page 0 is requested again because the filter changes the page count. Here it shrinks
            // to one page of nine rows.
            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);
            FrameworkUnitTestAssertion.Assert(reportContext.PageCount == 1, $"Fail: Page count not matched after filtering in such a way that only 1 page data is shown");
            FrameworkUnitTestAssertion.Assert(reportContext.ReportViewResult.RowCount == 9, $"Fail: Row count not matched after filtering in such a way that only 1 page data is shown");

            // Discarding drops the column filter on the server, so the next update returns to 2294
            // pages.
            runtimeService.DiscardChanges(this.userContext, reportContext.ContextId);
            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);
            FrameworkUnitTestAssertion.Assert(reportContext.PageCount == 2294, $"Fail: Page count not matching after discarding changes, Expected: 2294, Actual: {reportContext.PageCount}");

            // The column is looked up again because reportContext was replaced by the last update,
            // with its own configuration.
            editableColumn = reportContext.Configuration.Columns.FirstOrDefault(column => column.FieldName == filterColumn);
            editableColumn.FilterText = "India";

            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);
            columnValuesOrdered = new string[] { "CustomFlix" , "Computer Group Inc." , "Computer Group Inc." };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, true,
                "Fail: First page data not match after column filtering");

            columnValuesOrdered = new string[] { "Master Communications" , "Alive Mind" , "Platinum" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, isFirstValueChecked: false,
                "Fail: First page data not match after column filtering");

            // With the "India" column filter, page index 2 is checked as the last page and holds
            // 98 rows.
            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 2);
            FrameworkUnitTestAssertion.Assert(reportContext.ReportViewResult.RowCount == 98, $"Fail: Last page row count not match after column filtering" +
                $", Expected: 98, Actual: {reportContext.ReportViewResult.RowCount}");

            columnValuesOrdered = new string[] { "Diamante Films" , "Geethanjal" , "Geethanjal" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, isFirstValueChecked: true,
                "Fail: Last page data not match after column filtering");

            columnValuesOrdered = new string[] { "Magnolia Pictures" , "Magnolia Pictures" , "KRB Music" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, false,
                "Fail: Last page data not match after column filtering");

            // Discards the column filter before the search text is set, so only the search applies
            // to the next update.
            this.runtimeService.DiscardChanges(this.userContext, reportContext.ContextId);

            // TextFilter is a search over the report rather than one column. Four expected values
            // are checked on the first page.
            reportContext.Configuration.TextFilter = "Education";
            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 0);

            columnValuesOrdered = new string[] { "Discovery Education", "Discovery Education" , "Discovery Education" , "Educational Video Network" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, isFirstValueChecked: true,
                "Fail: First page data not match after Searching");

            // Jumps straight to page index 17 of the search result, without loading the pages in
            // between.
            reportContext = runtimeService.UpdateReportViewInfo(this.userContext, reportContext.ContextId, reportContext.Configuration, 17);

            columnValuesOrdered = new string[] { "Disney Educational" , "Educational Video Network" , "Discovery Education" };
            this.AssertLimitedColumnValuesByIndex(1, reportContext.ReportViewResult, columnValuesOrdered, isFirstValueChecked: false,
                "Fail: 8th page data not match after Searching");

            // Changes are discarded before release, so the stored report is left as it was.
            this.runtimeService.DiscardChanges(this.userContext, reportContext.ContextId);
            this.runtimeService.ReleaseReportContext(this.userContext, reportContext.ContextId);
        }

        /// <summary>
        /// Frees a designer context through the designer service, using its ReportContextID.
        /// </summary>
        private void ReleaseDesignReportContext(DesignReportContext designerContext)
        {
            string designerContextId = designerContext.ReportContextID;
            designerService.ReleaseDesignReportContext(userContext, designerContextId);
        }

        /// <summary>
        /// Counts all MovieData rows through the ORM.
        /// </summary>
        static long GetEntitiesCount()
        {
            ORM<MovieData> orm = new ORM<MovieData>();
            return orm.GetCount();
        }

        /// <summary>
        /// Walks back one day at a time from today until it reaches a Sunday. A Wednesday steps
        /// back three days, and a Sunday returns itself. The result is at midnight, since it starts
        /// from DateTime.Today.
        /// </summary>
        DateTime FirstDateOfCurrentWeek()
        {
            DateTime dt = DateTime.Today;
            while (dt.DayOfWeek != DayOfWeek.Sunday)
                dt = dt.Subtract(TimeSpan.FromDays(1));
            return dt;
        }
    }
}
