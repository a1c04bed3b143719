/*
 * Exposes a settable IFormSurface reference.
 */
namespace NorbeTix.UI.Forms
{
    public interface ISurfaceAware
    {
        IFormSurface Surface { get; set; }
    }
}
