/*
 * Report data source over CodeBucketInstallHistory records, registered as "Code Bucket Install
 * History" under "Infrastructure", with ExposeActions set on.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
    [AutoRegisterReportElement("Code Bucket Install History", new string[] { "Infrastructure" })]
    public class CodeBucketInstallHistoryDataSource : BaseORMReportSource<CodeBucketInstallHistory>
    {
        public CodeBucketInstallHistoryDataSource()
        {
            this.ExposeActions = true;
        }
    }
}
