namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Marks a boot step that runs on a background thread while the boot goes on.
    /// </summary>
    public interface IInitilizeInThread
    {
    }
}
