namespace TorveNor.Core
{
    /// <summary>
    /// Marks web content (controllers, middlewares) that a module brings to the portal.
    /// </summary>
    public interface IModuleWebContent
    {
    }
}
