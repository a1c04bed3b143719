/*
 * Declares two report-to-PDF helpers on a class marked for automatic method registration under
 * Integration and Reporting. Each helper carries the exclude attribute, and they return
 * string.Empty and a new FileData.
 */
using System.Timers;
using TorveNor.Design.Flow;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ReportPrinting
{
    [TorveNor.Design.Flow.StepImplementations.ShapeImageAndColorProvider((string)null, "flow step images|report.svg")]
    [AutoRegisterMethodsOnClass(true, "Integration", "Reporting")]
    public class ReportPrintingSteps
    {
		[ExcludeMethodOnAutoRegister]
		public static string GetPDFForReport(string reportId, string folderId)
		{
			return string.Empty;
		}

	    [ExcludeMethodOnAutoRegister]
	    public static FileData GetPDFFileForReport(string reportId)
	    {
		    return new FileData();
	    }

    }
}
