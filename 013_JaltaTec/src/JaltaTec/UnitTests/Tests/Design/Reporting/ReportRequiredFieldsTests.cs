/*
 * Checks that the report designer tracks which required fields of a CSV report have no matching
 * column. The test opens a design context for the report, then removes and adds columns step by
 * step, calling GetMissingFields after each step. It releases the context in finally, so the
 * context is freed even when a step throws.
 */
using System;
using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    public class ReportRequiredFieldsTests : AbstractReportTest
    {
        public const String CSV_REPORT = "12a4d873-0f7d-11ea-93d0-f8633fdc1c65.externaldata.655e8ece-16f0-4678-9d45-cf03536e7a92";
        public const String FOLDER_ID = "882d54e6-6f12-11e4-9010-bbe00278d969";

        public void ReturnsMissingFields()
        {
            var context = designerService.GetReportContext(userContext, FOLDER_ID, CSV_REPORT, 0);
            FrameworkUnitTestAssertion.AssertNotNull(context, "DesignReportContext should not be null");
            try
            {
                var missing = designerService.GetMissingFields(userContext, context.ReportContextID);
                FrameworkUnitTestAssertion.Assert(missing.Length == 0, "should be no missing fields");

                // Removing the Age Less Than column makes exactly that one field missing.
                designerService.RemoveColumn(userContext, context.ReportContextID, "Age Less Than", "");
                missing = designerService.GetMissingFields(userContext, context.ReportContextID);
                FrameworkUnitTestAssertion.Assert(missing.Length == 1, "expected only one field");
                FrameworkUnitTestAssertion.Assert(missing[0].Equals("Age Less Than"), "{0} field expected. Actual {1}.", "Age Less Than", missing[0]);

                designerService.RemoveColumn(userContext, context.ReportContextID, "Result", "");
                missing = designerService.GetMissingFields(userContext, context.ReportContextID);
                FrameworkUnitTestAssertion.Assert(missing.Length == 2, "expected two fields");
                // The order of the two missing names is not assumed, so Result may be at either
                // index.
                FrameworkUnitTestAssertion.Assert(missing[0].Equals("Result") || missing[1].Equals("Result"), "'Result' field expected.");

                // Adding Age Less Than back from the CSV/Excel Data Source leaves only Result
                // missing.
                designerService.AddColumnToReport(userContext, context.ReportContextID, "Age Less Than", "CSV/Excel Data Source");
                missing = designerService.GetMissingFields(userContext, context.ReportContextID);
                FrameworkUnitTestAssertion.Assert(missing.Length == 1, "expected only one field");
                FrameworkUnitTestAssertion.Assert(missing[0].Equals("Result"), "{0} field expected. Actual {1}.", "Result`", missing[0]);

                // A column from the Result Equals field does not yet satisfy Result, so one field
                // stays missing; the returned column id is used to rename it.
                String columnId = designerService.AddColumnToReport(userContext, context.ReportContextID, "Result Equals", "CSV/Excel Data Source");
                missing = designerService.GetMissingFields(userContext, context.ReportContextID);
                FrameworkUnitTestAssertion.Assert(missing.Length == 1, "expected only one field");

                // Retitling that column to Result clears the last missing field, which shows that
                // required fields are matched by column title.
                designerService.UpdateColumnTitle(userContext, context.ReportContextID, columnId, "Result");

                missing = designerService.GetMissingFields(userContext, context.ReportContextID);
                FrameworkUnitTestAssertion.Assert(missing.Length == 0, "should be no missing fields");

            }
            finally
            {
                designerService.ReleaseDesignReportContext(userContext, context.ReportContextID);
            }
        }
    }
}
