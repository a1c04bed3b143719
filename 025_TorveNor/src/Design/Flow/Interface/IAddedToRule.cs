namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
    /// A step can implement this interface to 
    /// receive notification that it was just placed into a rule.
    /// NOTE: This happens at design time on the server.
    /// </summary>
    public interface IAddedToRule 
    {
        /// <summary>
        /// Unlike IAddedToFlow, there is no removal callback here.
        /// </summary>
        void AddedToRule();
    }
}
