/*
 * Renders one matrix report header cell as either a column or a row partial view. Every argument
 * is copied unchanged onto a new MatrixCellInfo, so the partials see exactly what the caller
 * passed, and the isMatrixColumn flag alone picks which view is used.
 */
using RalroRel.Areas.HtmlPage.Models.Report;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
    public class RenderMatrixCell : ViewComponent
    {
        public RenderMatrixCell()
        {
        }

        /// <summary>
        /// isFirstCall and isMatrixColumn default to false, so a caller that omits them gets the
        /// row partial with IsFirstCall false.
        /// </summary>
        public async Task<IViewComponentResult> InvokeAsync(List<HeaderInfo> headerInfos, string id, string parentId,
            string style, bool showConfiguration, string instanceId, int maxRowLevel, string componentId, bool isFirstCall = false, bool isMatrixColumn = false)
        {
            var matrixCellInfo = new MatrixCellInfo();
            matrixCellInfo.headerInfos = headerInfos;
            matrixCellInfo.Id = id;
            matrixCellInfo.ParentId = parentId;
            matrixCellInfo.Style = style;
            matrixCellInfo.ShowConfiguration = showConfiguration;
            matrixCellInfo.IsFirstCall = isFirstCall;
            matrixCellInfo.InstanceId = instanceId;
            matrixCellInfo.MaxRowLevel = maxRowLevel;
            matrixCellInfo.ComponentId = componentId;

            if (isMatrixColumn)
            {
                return View("~/Areas/HtmlPage/Views/Report/_MatrixColumn.cshtml", matrixCellInfo);
            }
            return View("~/Areas/HtmlPage/Views/Report/_MatrixRow.cshtml", matrixCellInfo);
        }
    }
}
