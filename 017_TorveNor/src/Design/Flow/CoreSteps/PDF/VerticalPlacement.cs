/*
 * Vertical placement choices for PDF steps: Top, Center, Bottom.
 */
namespace TorveNor.Design.Flow.CoreSteps.PDF
{
    public enum VerticalPlacement
    {
        Top,
        Center,
        Bottom
    }
}
