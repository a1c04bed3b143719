namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks an object whose flow engine cache key is built from its members that carry
    /// <see cref="FlowEngineCacheKeyAttribute"/>.
    /// </summary>
    public interface IFlowEngineCacheKeyObjectAttributes
    {
    }
}
