/*
 * A form session surface that also exposes its provider and a root-container reset.
 */
namespace TorveNor.Design.Form
{
    public interface IChildFormSessionSurface : IFormSessionSurface
    {
        IChildSurfaceProvider Provider { get; }
        void ResetRootContainer();
    }
}
