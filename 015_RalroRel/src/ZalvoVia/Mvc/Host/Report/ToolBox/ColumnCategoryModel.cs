using System.Linq;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Models.Tree;

namespace ZalvoVia.Mvc.Host.Report.ToolBox
{
    /// <summary>
    /// Children of the toolbox's "Columns" category: one node per field the report's data sources
    /// offer, marked as used when the report already shows it. The fields are read from the report
    /// service on the first read of Nodes, with the current user's context.
    /// </summary>
    public sealed class ColumnCategoryModel : IHtmlTreeModel
    {
        private readonly string reportContextId;
        private IHtmlNodeModel[] nodes;

        public ColumnCategoryModel(string reportContextId)
        {
            this.reportContextId = reportContextId;
        }

        public string ReportContextId
        {
            get { return reportContextId; }
        }

        public IHtmlNodeModel[] Nodes
        {
            get
            {
                if (nodes == null)
                {
                    ReportFieldInfo[] fields = ReportService.Instance.GetColumnsForReport(UserContextHolder.GetCurrent(), reportContextId) ?? new ReportFieldInfo[0];
                    nodes = fields.Select(fieldInfo => (IHtmlNodeModel)new ReportColumnToolboxNode(fieldInfo.FieldName,
                            string.IsNullOrEmpty(fieldInfo.DisplayName) ? fieldInfo.FieldName : fieldInfo.DisplayName, fieldInfo.FieldCategory)
                        {
                            IsUsed = fieldInfo.IsUsed
                        }).ToArray();
                }
                return nodes;
            }
        }
    }
}
