
namespace Welnotec.Components.Page.ReportViewer
{
    using System.CodeDom;
    using System.ComponentModel;
    using System.Web;

    using AngleSharp;
    using AngleSharp.Dom;
    using AngleSharp.Html.Parser;

    using TorveNor;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Actions;

    /// <summary>
    /// Registers the class's methods under the "Welnotec" prefix and lists it among the report
    /// viewers, tagged as a text output viewer.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Welnotec")]
    [Writable]
    [Category("Report Viewers")]
    [DevelopmentState(DevelopmentState.Complete)]
    [Tags("OutputViewer", "Text")]
    public class TextOutputReportViewer : ReportViewerPart
    {
        /// <summary>
        /// Adds no state or behaviour of its own; everything comes from ReportViewerPart.
        /// </summary>
        public TextOutputReportViewer()
        {
        }
    }
}
