namespace TorveNor.Utilities.Threading
{
    /// <summary>
    /// Marks a type whose objects do not change once made, so that one can be held per
    /// asynchronous flow and replaced, never changed (see AsyncLocalManager.RegisterImmutable).
    /// </summary>
    public interface IAsyncImmutable
    {
    }
}
