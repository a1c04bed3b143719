/*
 * BlurbReportViewer derives from ReportViewerPart and only declares an empty constructor, so all
 * its behavior comes from that base class.
 */
using NorbeTix.UI.Controls;
using System.Windows;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI;

namespace Welnotec.Components.Page.ReportViewer
{
    public class BlurbReportViewer : ReportViewerPart 
    {
        public BlurbReportViewer() 
        {
            }
    }
}
