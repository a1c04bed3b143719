/*
 * A ReportViewerPart subclass with no members of its own.
 */
using System.Windows;

namespace Welnotec.Components.Page.ReportViewer
{
    public class BlurbReportViewer : ReportViewerPart
    {
        
    }
}
