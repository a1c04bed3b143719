/*
 * Four part kinds, numbered 0 to 3 in declaration order.
 */
namespace NorbeTix.UI.Controls
{
    public enum SilverPartType
    {
        BaseContent,
        Container,
        Child,
        Chromeless
    }
}
