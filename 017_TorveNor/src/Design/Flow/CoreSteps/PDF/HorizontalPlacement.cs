/*
 * Horizontal placement choices for PDF steps: Left, Center, Right.
 */
namespace TorveNor.Design.Flow.CoreSteps.PDF
{
    public enum HorizontalPlacement
    {
        Left,
        Center,
        Right
    }
}
