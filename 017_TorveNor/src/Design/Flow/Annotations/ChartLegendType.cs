/*
 * Shapes a chart legend marker can take: circle or square.
 */
namespace TorveNor.Design.Flow.Annotations
{
    public enum ChartLegendType
    {
        Circle,
        Square
    }
}
