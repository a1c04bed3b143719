/*
 * Two corner values, top-left and bottom-right, for anchoring during creation.
 */
namespace TorveNor.Design.Form
{
    public enum CreationAnchorPoint
    {
        TopLeft,
        BottomRight
    }
}
