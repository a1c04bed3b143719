namespace TorveNor
{
    /// <summary>
    /// A delegate handler that is called when the cache has been cleared.
    /// </summary>
    public delegate void CacheCleared();
}
