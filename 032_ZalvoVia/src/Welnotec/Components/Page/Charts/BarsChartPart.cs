/*
 * A ChartPart subclass that declares nothing itself and behaves exactly as ChartPart does in
 * design and export.
 */
namespace Welnotec.Components.Page.Charts
{
    using TorveNor;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Page.Layouts;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Report;
    using TorveNor.Utilities;
    using System.Windows;

    public class BarsChartPart : ChartPart
    {

    }
}
