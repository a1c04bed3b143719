/*
 * Carries a report view's folder, report, name, context id and configuration in a serializable
 * form and rebuilds a full view from them. The constructor copies these values from a live
 * context, and RestoreReportViewContext reloads the report definition for the current user,
 * reattaches saved column ids by matching field name and title, then builds the view info from the
 * same configuration.
 */
namespace TorveNor.Design.Report.Service.Comunication
{
    using System.Linq;
    using System.Runtime.Serialization;
    using TorveNor.Design.Report.Service.Utils;
    using TorveNor.ServiceLayer.Utilities;

    [DataContract]
    public class SharedReportViewContext
    {
        public SharedReportViewContext() { }

        public SharedReportViewContext(ReportViewContext reportViewContext)
        {
            this.FolderId = reportViewContext.FolderId;
            this.ReportId = reportViewContext.ReportId;
            this.ReportName = reportViewContext.ReportName;
            this.ContextId = reportViewContext.ContextId;
            this.Configuration = reportViewContext.Configuration;
        }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string ReportId { get; set; }

        [DataMember]
        public string ReportName { get; set; }

        [DataMember]
        public string ContextId { get; set; }

        [DataMember]
        public ReportViewConfiguration Configuration { get; set; }

        public ReportViewContext RestoreReportViewContext()
        {
            var reportDefinition = ReportHelper.LoadReport(UserContextHolder.GetCurrent(), this.ReportId, this.FolderId, this.Configuration);

            // A null column list is treated as empty, so no saved ids are reattached.
            var reportColumns = this.Configuration.Columns ?? new ReportColumnInfo[0];
            foreach (var column in reportColumns)
            {
                // A definition column matches only when both field name and title are equal, and
                // one without field data never matches; only the first match takes the saved id.
                var reportColumn = reportDefinition.Columns.FirstOrDefault((rc) =>
                                                                           {
                                                                               return column.FieldName == rc.FieldData?.FieldName && rc.Title == column.Title;
                                                                           });
                if (reportColumn != null)
                    reportColumn.Id = column.Id;
            }

            return ReportViewService.BuildReportViewInfo(UserContextHolder.GetCurrent(), reportDefinition, this.FolderId, this.ReportName, this.Configuration, 0, ReportTextOutputType.Default);
        }
    }
}
