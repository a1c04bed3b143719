namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// A service that is set up once before it is first used.
    /// </summary>
    public interface IInitializableService
    {
        void Initialize();
    }
}
