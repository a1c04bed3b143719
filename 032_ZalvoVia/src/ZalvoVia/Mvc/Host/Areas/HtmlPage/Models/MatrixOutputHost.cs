/*
 * Pairs a report context with a matrix part for a view; no logic.
 */
using ZalvoVia.Mvc.Host.Models;
using Welnotec.Components.Page.Matrix;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class MatrixOutputHost
    {
        public ReportContextInfo ReportContextInfo { get; set; }
        public MatrixPart MatrixPart { get; set; }
    }
}
