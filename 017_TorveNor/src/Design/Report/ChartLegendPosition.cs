/*
 * Chart legend placement by compass side, or Off.
 */
namespace TorveNor.Design.Report
{
    public enum ChartLegendPosition
    {
        North, South, East, West, Off
    }
}
