namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Marks providers that modules may register with a platform registry.
    /// </summary>
    public interface IPublicRegistration
    {
    }
}
