/*
 * How the portal window is sized; None is 0 and so the default.
 */
namespace TorveNor.ServiceLayer.Services.Portal
{
    public enum PortalSizeBehavior
    {
        None,
        MaximizeWindow,
        FullScreen
    }
}
