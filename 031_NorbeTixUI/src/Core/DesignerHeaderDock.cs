/*
 * Designer header docks at the top or on the left.
 */
namespace NorbeTix.UI.Core
{
    public enum DesignerHeaderDock
    {
        Top,
        Left
    }
}
