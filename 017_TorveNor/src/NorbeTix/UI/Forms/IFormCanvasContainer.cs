namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// Marks a container that places its children at free positions on a canvas.
    /// </summary>
    public interface IFormCanvasContainer
    {
    }
}
