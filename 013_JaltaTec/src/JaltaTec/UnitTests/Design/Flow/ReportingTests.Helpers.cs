/*
 * Test helper that refreshes a report view through the runtime service and replaces the caller's
 * context.
 */
using JaltaTec.UnitTests.Tests.Design.Reporting;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;

using NUnit.Framework;

namespace JaltaTec.UnitTests.Design.Flow
{
    public partial class ReportingTests : AbstractReportTest
    {
        private void UpdateReportViewInfo(ref ReportViewContext reportViewContext)
        {
            // Id and configuration come from the old context before the ref variable is
            // overwritten with the result.
            reportViewContext = runtimeService.UpdateReportViewInfo(userContext, reportViewContext.ContextId, reportViewContext.Configuration, 0, ReportTextOutputType.Full);
        }
    }
}
