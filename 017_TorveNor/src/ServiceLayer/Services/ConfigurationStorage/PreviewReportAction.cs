/*
 * Describes a data-contract client action that carries only a report id and runs under the "Run
 * Report" caption.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Client action that runs a report and shows its results.
    /// </summary>
    [DataContract]
    public class PreviewReportAction : TorveNor.ServiceLayer.Actions.BaseActionType
    {
        [DataMember]
        public string ReportId { get; set; }

        public PreviewReportAction(string reportId) : base("Run Report", "Runs the report and shows its results", "Run")
        {
            this.ReportId = reportId;
            // Both the Silverlight and the MVC handler refer to the handler named
            // PreviewReportActionHandler.
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PreviewReportActionHandler");
            MvcActionHandler = new TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler("PreviewReportActionHandler", false);
        }
    }
}
