namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A simple interface that indicates whether a given behavior allows the Design Pattern wizard launch button to appear.
    /// </summary>
    public interface IAllowDesignPatternBehavior
    {
        /// <summary>
        /// A flag that sets whether this behavior is settable on a flow - i.e. if this interface is used, this should return TRUE.
        /// </summary>
        bool AllowDesignPattern { get; }
    }
}
