namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// For delegated entities.  This is only exposed here to allow for discovery of support and
    /// route when used with RouteBehavior.Full
    /// 
    /// You should not need to use this directly
    /// </summary>
    public interface IGeneratedDelegate
    {
        /// <summary>
        /// Binds the generated delegate to the entity it forwards to.
        /// </summary>
        void SetTarget(IDelegatedEntity target);
    }
}
