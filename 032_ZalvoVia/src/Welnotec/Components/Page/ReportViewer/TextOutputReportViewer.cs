/*
 * Declares a report viewer part that adds no members of its own beyond ReportViewerPart.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Web;
using TorveNor.Design.Page;
using NorbeTix.UI.Controls;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components.Page.ReportViewer
{
    public class TextOutputReportViewer : ReportViewerPart
    {
    }
}
