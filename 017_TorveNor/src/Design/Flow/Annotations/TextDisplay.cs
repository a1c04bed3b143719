/*
 * Whether text is displayed: No (0) or Yes (1).
 */
namespace TorveNor.Design.Flow.Annotations
{
    public enum TextDisplay
    {
        No,
        Yes
    }
}
