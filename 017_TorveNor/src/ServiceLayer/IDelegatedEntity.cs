namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// For delegated entities.  This is only exposed here to allow for discovery of support and
    /// route when used with RouteBehavior.Full
    /// 
    /// You should not need to use this directly
    /// </summary>
    public interface IDelegatedEntity
    {
        /// <summary>
        /// Returns the inner entity this delegate wraps.
        /// </summary>
        object GetEntityDelegation();

        /// <summary>
        /// Reads or writes a named field of the delegated entity.
        /// </summary>
        object this[string name] { get; set; }
    }
}
