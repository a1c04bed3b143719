/*
 * Wraps report field infos and data dimensions as lists for a view.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class MatrixAddWizard
    {
        public List<ReportFieldInfo> ReportFieldInfos = new List<ReportFieldInfo>();
        public List<DataDimension> DataDimensions = new List<DataDimension>();

        /// <summary>
        /// A null array leaves its list empty; a non-null one is copied by ToList, so later edits
        /// to the array do not reach the list.
        /// </summary>
        public MatrixAddWizard(ReportFieldInfo[] reportFieldInfos, DataDimension[] dataDimensions)
        {
            if (reportFieldInfos != null)
            {
                ReportFieldInfos = reportFieldInfos.ToList();
            }
            if (dataDimensions != null)
            {
                DataDimensions = dataDimensions.ToList();
            }
        }
    }
}
