/*
 * Integration tests for the report runtime service, covering three areas: runtime-editable
 * filters, per-row selection parameters, and column-order settings. Each test builds a report view
 * context with BuildReportViewInfo. It may then change the context with UpdateReportViewInfo,
 * either by mutating returned objects or by passing a ReportViewConfiguration. It asserts on the
 * returned ReportViewContext and finally releases the context with ReleaseReportContext. The
 * runtimeService, userContext and folderId fields are shared by every test, and each context id
 * returned by a build has to be carried into later updates and the final release. The column-order
 * tests depend on step order, since every check compares against a column captured before the
 * first move.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design.Reporting;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.FilterFactory;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;

namespace JaltaTec.UnitTests.Design.Flow
{
    public partial class ReportingTests : AbstractReportTest
    {
        /// <summary>
        /// Checks that a filter value set by name through a configuration's FilterValues narrows
        /// the data the same way as the same filter set through its runtime-editable object. Both
        /// contexts are built from RTE_REPORT_ID. In the first, the filter is taken from
        /// RuntimeEditable; in the second, from Filters. Both receive the value "Comedy" by
        /// different routes before their page and row counts are compared.
        /// </summary>
        public void SettingRuntimeFilterOnNonRuntimeFieldsTest()
        {
            //1. Build report with RTE filter and check its value();
            string rteFilterName = "Genre Contains";
            ReportViewContext reportView = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.None);
            // The report must expose exactly one runtime-editable filter. The lookup below picks
            // it by name and casts it, so a filter with that name but another type yields null and
            // fails the next assertion.
            FrameworkUnitTestAssertion.Assert(reportView.RuntimeEditable.Length == 1, "Expected 1 runtime filter. Got {0}", reportView.RuntimeEditable.Length);

            TextFieldFilter rteFilter = reportView.RuntimeEditable.FirstOrDefault(item => item.Name == rteFilterName) as TextFieldFilter;

            FrameworkUnitTestAssertion.AssertNotNull(rteFilter, "{0} filter of type TextFieldFilter is missing", rteFilterName);

            // A second, independent context over the same report, so that the two ways of setting
            // the value can be compared side by side.
            ReportViewContext reportView2 = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.None);
            FrameworkUnitTestAssertion.Assert(reportView2.SharedFilters.Length == 0, "Expected 1 shared filter. Got {0}", reportView2.SharedFilters.Length);

            // This lookup searches Filters rather than RuntimeEditable, because in this context
            // the filter is set by name through a configuration instead of through a
            // runtime-editable object.
            TextFieldFilter sharedFilter = reportView2.Filters.FirstOrDefault(item => item.Name == rteFilterName) as TextFieldFilter;
            FrameworkUnitTestAssertion.AssertNotNull(sharedFilter, "{0} shared filter of type TextFieldFilter is missing", rteFilterName);
            
            bool filterValueSet = false;
            // The handler is attached to this exact filter instance. The flag only turns true if
            // the update below changes Value on the same object this context returned; if the
            // filter object were replaced, the flag would stay false.
            sharedFilter.PropertyChanged += (sender, args) => { if (args.PropertyName == "Value") filterValueSet = true; };

            // No configuration is passed to the following update, so the new value can reach the
            // rebuild only through this filter instance held by the first context.
            rteFilter.Value = "Comedy";
            reportView = runtimeService.UpdateReportViewInfo(userContext, reportView.ContextId, null, 0, ReportTextOutputType.None);

            //Set void and shared filter with the same value.
            var setParams = new ReportViewConfiguration
            {
                FilterValues = new DataPair[]
                {
                    new DataPair
                    {
                        // Filter values are addressed as the filter name followed by ".Value";
                        // with the name above this gives "Genre Contains.Value".
                        Name = String.Format("{0}.Value",rteFilterName),
                        OutputValue = "Comedy",
                    },
                },
            };

            // Passing setParams applies the named filter value to the second context. This should
            // raise the PropertyChanged event watched above.
            reportView2 = runtimeService.UpdateReportViewInfo(userContext, reportView2.ContextId, setParams, 0,
                                                              ReportTextOutputType.None);

            FrameworkUnitTestAssertion.Assert(filterValueSet, "Expected property changed for shared filter {0} in report {1}",
                                               rteFilterName, SHARED_FILTER_REPORT_NAME);
            // Equal page counts and equal DataViewRowCount values are taken as evidence that both
            // routes produced the same record set. Matching counts alone do not prove the rows are
            // identical.
            FrameworkUnitTestAssertion.Assert((reportView.PageCount == reportView2.PageCount), "After setting RTE filter and Shared filter with the same value expected same record set. Report with RTE filter has {0} pages, the one with shared filter has {1} pages"
                , reportView.PageCount, reportView2.PageCount);
            FrameworkUnitTestAssertion.Assert((reportView.DataViewRowCount == reportView2.DataViewRowCount), "After setting RTE filter and Shared filter with the same value expected same record set. Report with RTE filter has {0} rows, the one with shared filter has {1} rows"
                , reportView.DataViewRowCount, reportView2.DataViewRowCount);

            // Each context built in this test is released, using the ids taken from the latest
            // update results.
            runtimeService.ReleaseReportContext(userContext, reportView.ContextId);
            runtimeService.ReleaseReportContext(userContext, reportView2.ContextId);
        }

        public void ReportTimezoneTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void ChartCalcuationTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void ChartCalcuationTestMultipleLevels()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void ListOutputTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void TextOutputText()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void CalendarOutputTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void FullReportSearchTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void CellViewOutputTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void CellViewSkipAndShiftTest()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }
        public void SnapshotReport()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("jsmith");
        }

        /// <summary>
        /// Checks that each output row carries selection parameters matching the raw data of the
        /// columns flagged SendDataAsFilterChangeSource. This is done for three outputs of the same
        /// report: the data view, the blurb output and the text output. Each pass rebuilds the
        /// expected parameters from the raw data of the current page and compares them by name and
        /// value. It also requires RowId to equal the row's position on the page.
        /// </summary>
        public void SelectionParameterTests()
        {
            //Data View
            ReportViewContext reportView = runtimeService.BuildReportViewInfo(userContext, SHARED_FILTER_REPORT_ID, folderId, null, null, null, 0, ReportTextOutputType.None);
            FrameworkUnitTestAssertion.AssertNotNull(reportView, "Cannot run SelectionParameterTests because report {0} is missing in folder {1}."
                , SHARED_FILTER_REPORT_NAME, folderId);
            // Computed once from the first build and reused by all three passes, so all passes are
            // checked against the columns of the first report definition.
            ReportColumn[] searchParamColumns =
                reportView.ReportDefinition.Columns.Where(item => item.SendDataAsFilterChangeSource).ToArray();
            // Only the rows of the current PageIndex are read, so each pass checks one page, not
            // the whole report.
            DataView rawData = ReportHelper.GetReportDataTable(reportView, reportView.PageIndex).DefaultView;
            // The loop bound is the output row count, not rawData.Count. Raw rows are therefore
            // assumed to match output rows one-to-one and in order; if the raw view is shorter,
            // rawData[i] throws.
            for (int i = 0; i < reportView.ReportViewResult.Rows.Length; i++)
            {
                DataRowView drv = rawData[i];
                List<DataPair> expectedParams = new List<DataPair>();
                foreach (ReportColumn column in searchParamColumns)
                {
                    var columnDef = new ReportColumnInfo(column);
                    // The parameter name falls back to the column title when
                    // FilterChangeSourceName is null. For example, a column titled "Genre" with no
                    // source name is expected as a parameter named "Genre".
                    string columnName = column.FilterChangeSourceName ?? column.Title;
                    object columnValue = drv[columnDef.FieldName];
                    expectedParams.Add(new DataPair(columnName, columnValue));
                }

                ReportRow row = reportView.ReportViewResult.Rows[i];
                // verify has all params
                foreach (var expectedParam in expectedParams)
                {
                    // Only the first parameter with a given name is checked; a later duplicate
                    // with another value would not be caught.
                    DataPair param = row.SelectionParameters.FirstOrDefault(item => item.Name == expectedParam.Name);
                    FrameworkUnitTestAssertion.AssertNotNull(param, "SelectionParameterTests Data View: Could not find a parameter named {0}"
                       , expectedParam.Name);
                    // Object.Equals is used because the values are boxed objects. Two nulls
                    // compare equal, and boxed numbers are equal only when both type and value
                    // match, so a boxed int 5 differs from a boxed long 5.
                    FrameworkUnitTestAssertion.Assert(Object.Equals(expectedParam.OutputValue, param.OutputValue), "SelectionParameterTests Data view: Expected value for param name {0} is {1}. Actual {2}",
                        expectedParam.Name, expectedParam.OutputValue, param.OutputValue);
                }

                // RowId is expected to be the zero-based position within the page, so the third
                // row must report 2.
                FrameworkUnitTestAssertion.Assert(i == row.RowId, "SelectionParameterTests Data View: Expected generated RowId {0}. Actual {1}", i, row.RowId);
            }
            // Rebuilding with the existing ContextId and the Blurb output type asks for the rich
            // text output of the same session instead of opening a separate one.
            reportView = runtimeService.BuildReportViewInfo(userContext, SHARED_FILTER_REPORT_ID, folderId, reportView.ContextId, null, null, 0, ReportTextOutputType.Blurb);
            
            rawData = ReportHelper.GetReportDataTable(reportView, reportView.PageIndex).DefaultView;
            for (int i = 0; i < reportView.ReportViewResult.BlurbOutput.Length; i++)
            {
                DataRowView drv = rawData[i];
                List<DataPair> expectedParams = new List<DataPair>();
                foreach (ReportColumn column in searchParamColumns)
                {
                    var columnDef = new ReportColumnInfo(column);
                    string columnName = column.FilterChangeSourceName ?? column.Title;
                    object columnValue = drv[columnDef.FieldName];
                    expectedParams.Add(new DataPair(columnName, columnValue));
                }

                ReportCustomOutput item = reportView.ReportViewResult.BlurbOutput[i];
                // verify has all params
                foreach (var expectedParam in expectedParams)
                {
                    DataPair param = item.SelectionParameters.FirstOrDefault(item0 => item0.Name == expectedParam.Name);
                    FrameworkUnitTestAssertion.AssertNotNull(param, "SelectionParameterTests Rich Text View: Could not find a parameter named {0}"
                        , expectedParam.Name);
                    FrameworkUnitTestAssertion.Assert(Object.Equals(expectedParam.OutputValue, param.OutputValue), "SelectionParameterTests Rich Text View: Expected value for param name {0} is {1}. Actual {2}",
                       expectedParam.Name, expectedParam.OutputValue, param.OutputValue);
                }

                FrameworkUnitTestAssertion.Assert(i == item.RowId, "SelectionParameterTests Rich Text View: Expected generated RowId {0}. Actual {1}", i, item.RowId);
            }
            // The same check repeated for the Text output type, again passing the id returned by
            // the previous build.
            reportView = runtimeService.BuildReportViewInfo(userContext, SHARED_FILTER_REPORT_ID, folderId, reportView.ContextId, null, null, 0, ReportTextOutputType.Text);

            rawData = ReportHelper.GetReportDataTable(reportView, reportView.PageIndex).DefaultView;
            for (int i = 0; i < reportView.ReportViewResult.TextOutput.Length; i++)
            {
                DataRowView drv = rawData[i];
                List<DataPair> expectedParams = new List<DataPair>();
                foreach (ReportColumn column in searchParamColumns)
                {
                    var columnDef = new ReportColumnInfo(column);
                    string columnName = column.FilterChangeSourceName ?? column.Title;
                    object columnValue = drv[columnDef.FieldName];
                    expectedParams.Add(new DataPair(columnName, columnValue));
                }

                ReportCustomOutput ro = reportView.ReportViewResult.TextOutput[i];
                // verify has all params
                foreach (var expectedParam in expectedParams)
                {
                    DataPair param = ro.SelectionParameters.FirstOrDefault(item => item.Name == expectedParam.Name);
                    FrameworkUnitTestAssertion.AssertNotNull(param, "SelectionParameterTests Text List View: Could not find a parameter named {0}"
                      , expectedParam.Name);
                    FrameworkUnitTestAssertion.Assert(Object.Equals(expectedParam.OutputValue, param.OutputValue), "SelectionParameterTests Text List View: Expected value for param name {0} is {1}. Actual {2}",
                       expectedParam.Name, expectedParam.OutputValue, param.OutputValue);
                }

                FrameworkUnitTestAssertion.Assert(i == ro.RowId, "SelectionParameterTests Text List View: Expected generated RowId {0}. Actual {1}", i, ro.RowId);
            }

            // Only the id from the last rebuild is released, because each rebuild in this test was
            // given the previous context id.
            runtimeService.ReleaseReportContext(userContext, reportView.ContextId);
        }

        /// <summary>
        /// Checks the configuration of a freshly built context when no configuration is passed in.
        /// Columns must be present, there must be no ad hoc charts, and preview width, preview
        /// height and action height must be unset.
        /// </summary>
        public void DefaultSettingsTest()
        {
            // Built through ReportViewService.Instance rather than the runtimeService field; the
            // context is still released through runtimeService at the end.
            ReportViewContext reportViewContext = ReportViewService.Instance.BuildReportViewInfo(userContext, RTE_REPORT_ID,
              folderId, null, null, null, 0, ReportTextOutputType.None);
            ReportViewConfiguration conf = reportViewContext.Configuration;
            FrameworkUnitTestAssertion.Assert(conf.Columns.IsNotEmpty(), "Configuration columns are incorrect");
            FrameworkUnitTestAssertion.Assert(conf.UserCharts.IsEmpty(), "Configuration Adhoc charts are incorrect");
            FrameworkUnitTestAssertion.Assert(conf.PreviewWidth == null, "Configuration PreviewWidth is incorrect");
            FrameworkUnitTestAssertion.Assert(conf.PreviewHeight == null, "Configuration PreviewHeight is incorrect");
            FrameworkUnitTestAssertion.Assert(conf.ActionHeight == null, "Configuration ActionHeight is incorrect");

            runtimeService.ReleaseReportContext(userContext, reportViewContext.ContextId);
        }
        /// <summary>
        /// Checks that moving a column without any saved-settings configuration counts as a change,
        /// and that moving it back clears HasChangesInConfiguration. At least two columns are
        /// needed: with only one, Insert(1) on the emptied list throws ArgumentOutOfRangeException.
        /// </summary>
        public void NonPersistentColumnIndexSettingTest()
        {
            ReportViewContext reportViewContext = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID,
              folderId, null, null, null, 0, ReportTextOutputType.None);

            ReportViewConfiguration conf = reportViewContext.Configuration;
            conf = reportViewContext.Configuration;
            var columns = new List<ReportColumnInfo>(conf.Columns);
            // The first column's field and title are captured before the move and serve as the
            // reference for both later checks.
            ReportColumnInfo column1 = columns[0];
            
            string field = columns[0].FieldName;
            string title = columns[0].Title;
            // Removing at 0 and then inserting at 1 swaps the first two columns, so [A, B, C]
            // becomes [B, A, C].
            columns.RemoveAt(0);
            columns.Insert(1, column1);
            conf.Columns = columns.ToArray();
            // The edited configuration is sent back to the same context. The checks then read the
            // configuration of the returned context rather than the local list.
            reportViewContext = runtimeService.UpdateReportViewInfo(userContext, reportViewContext.ContextId, conf, 0, ReportTextOutputType.None);
            conf = reportViewContext.Configuration;

            string field2 = reportViewContext.Configuration.Columns[1].FieldName;
            string title2 = reportViewContext.Configuration.Columns[1].Title;
            FrameworkUnitTestAssertion.Assert(reportViewContext.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(field == field2, "Expected column's field at index 1 is {0}. Actual is {1}",
                field, field2);
            FrameworkUnitTestAssertion.Assert(title == title2, "Expected column's title at index 1 is {0}. Actual is {1}",
              title, title2);


            //2. Order the columns back to default and validate result
            columns = new List<ReportColumnInfo>(conf.Columns);
            // Repeating the same swap restores the order: [B, A, C] becomes [A, B, C], which puts
            // the captured column back at index 0.
            column1 = columns[0];
            columns.RemoveAt(0);
            columns.Insert(1, column1);
            conf.Columns = columns.ToArray();
            reportViewContext = runtimeService.UpdateReportViewInfo(userContext, reportViewContext.ContextId, conf, 0, ReportTextOutputType.None);
            conf = reportViewContext.Configuration;

            string field3 = reportViewContext.Configuration.Columns[0].FieldName;
            string title3 = reportViewContext.Configuration.Columns[0].Title;
            // After the restore, no changes are expected. Changes are therefore judged by the
            // resulting column order, not by whether an update took place.
            FrameworkUnitTestAssertion.Assert(!reportViewContext.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.Assert(field == field3, "Expected column's field at index 0 is {0}. Actual is {1}",
                field, field3);
            FrameworkUnitTestAssertion.Assert(title == title3, "Expected column's title at index 0 is {0}. Actual is {1}",
              title, title3);

            runtimeService.ReleaseReportContext(userContext, reportViewContext.ContextId);
        }
        /// <summary>
        /// Checks that a column move survives releasing the context when grid settings are saved,
        /// and that DiscardChanges returns the report to its default order. Both builds pass a
        /// configuration with the same ComponentId and PageId and with saving enabled. That
        /// configuration is the only link between the first and second session.
        /// </summary>
        public void PersistentColumnIndexSettingTest()
        {
            var config = new ReportViewConfiguration()
            {
                ComponentId = "UnitTestComponent",
                PageId = "UnitTestPage",
                SaveGridSettings = true,
                SaveGridSettingsForAnyFolder = true
            };
            // The configuration is passed in as the sixth argument of the build, so saving is
            // requested from the start of the session.
            ReportViewContext reportViewContext = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID,
              folderId, null, null, config, 0, ReportTextOutputType.None);

            //1. Move first column to index 1 and validate persistance
            config = reportViewContext.Configuration;
            var columns = new List<ReportColumnInfo>(config.Columns);
            ReportColumnInfo column1 = columns[0];
            string field = columns[0].FieldName;
            string title = columns[0].Title;
            // The same swap as in the non-persistent test: the first column moves to index 1.
            columns.RemoveAt(0);
            columns.Insert(1, column1);
            config.Columns = columns.ToArray();
            reportViewContext = runtimeService.UpdateReportViewInfo(userContext, reportViewContext.ContextId, config, 0, ReportTextOutputType.None);
            config = reportViewContext.Configuration;

            string field2 = reportViewContext.Configuration.Columns[1].FieldName;
            string title2 = reportViewContext.Configuration.Columns[1].Title;
            FrameworkUnitTestAssertion.Assert(reportViewContext.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(field == field2, "Expected column's field at index 1 is {0}. Actual is {1}",
                field, field2);
            FrameworkUnitTestAssertion.Assert(title == title2, "Expected column's title at index 1 is {0}. Actual is {1}",
              title, title2);

            // Releasing the context ends the first session, so the moved order must now come back
            // from the saved grid settings.
            runtimeService.ReleaseReportContext(userContext, reportViewContext.ContextId);

            // A fresh configuration with the same ComponentId, PageId and save flags. It sets no
            // columns, so any moved order seen next comes from the stored settings.
            config = new ReportViewConfiguration()
            {
                ComponentId = "UnitTestComponent",
                PageId = "UnitTestPage",
                SaveGridSettings = true,
                SaveGridSettingsForAnyFolder = true
            };
            reportViewContext = runtimeService.BuildReportViewInfo(userContext, RTE_REPORT_ID,
              folderId, null, null, config, 0, ReportTextOutputType.None);
            field2 = reportViewContext.Configuration.Columns[1].FieldName;
            title2 = reportViewContext.Configuration.Columns[1].Title;
            // The order restored from saved settings must still count as a change relative to the
            // report's default.
            FrameworkUnitTestAssertion.Assert(reportViewContext.HasChangesInConfiguration, "Expected configuration should contain changes");
            FrameworkUnitTestAssertion.Assert(field == field2, "Expected column's field at index 1 is {0}. Actual is {1}",
                field, field2);
            FrameworkUnitTestAssertion.Assert(title == title2, "Expected column's title at index 1 is {0}. Actual is {1}",
              title, title2);

            // 2. Discard changes by build new configuration 
            runtimeService.DiscardChanges(userContext, reportViewContext.ContextId);
            // After DiscardChanges, the update passes the configuration created for the second
            // build. The report is expected back in its default order with no changes, which means
            // the captured first column sits at index 0 again.
            reportViewContext = runtimeService.UpdateReportViewInfo(userContext, reportViewContext.ContextId, config, 0, ReportTextOutputType.None);
            config = reportViewContext.Configuration;

            string field3 = reportViewContext.Configuration.Columns[0].FieldName;
            string title3 = reportViewContext.Configuration.Columns[0].Title;
            FrameworkUnitTestAssertion.Assert(!reportViewContext.HasChangesInConfiguration, "Expected configuration should not contain changes");
            FrameworkUnitTestAssertion.Assert(field == field3, "Expected column's field at index 0 is {0}. Actual is {1}",
                field, field3);
            FrameworkUnitTestAssertion.Assert(title == title3, "Expected column's title at index 0 is {0}. Actual is {1}",
              title, title3);

            runtimeService.ReleaseReportContext(userContext, reportViewContext.ContextId);
        }
    }
}
