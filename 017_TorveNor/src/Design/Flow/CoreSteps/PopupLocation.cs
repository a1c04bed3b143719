/*
 * Where a popup appears: at the side or in the center.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum PopupLocation
    {
        Side,
        Center
    }
}
