using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Client action that runs a report and downloads its results as a file of the given format
    /// (for example "XLSX" or "CSV").
    /// </summary>
    [DataContract]
    public class DownloadReportDataAction : TorveNor.ServiceLayer.Actions.BaseActionType
    {
        [DataMember]
        public string ReportId { get; set; }
        [DataMember]
        public string Format { get; set; }

        public DownloadReportDataAction(string name, string reportId, string format) : base(name, "Runs the report and downloads its results", "Run")
        {
            this.ReportId = reportId;
            this.Format = format;
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("DownloadReportDataActionHandler");
            MvcActionHandler = new TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler("DownloadReportDataActionHandler", false);
        }
    }
}
