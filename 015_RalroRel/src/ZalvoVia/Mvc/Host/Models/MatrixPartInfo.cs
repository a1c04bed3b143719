/*
 * Carries a MatrixPart together with the shared report identifiers, a report header instance id
 * and an update-context flag.
 */
using Welnotec.Components.Page.Matrix;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public class MatrixPartInfo : ReportIdModel
    {
        public string InstanceIdForReportHeader { get; set; }
        public bool IsUpdateContext { get; set; }
        public MatrixPart MatrixPart { get; set; }
    }
}
