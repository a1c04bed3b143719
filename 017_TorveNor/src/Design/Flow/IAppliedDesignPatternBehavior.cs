namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a behavior that is set on an element while a Design Pattern is applied to it; only such an element can have the pattern removed again.
    /// </summary>
    public interface IAppliedDesignPatternBehavior
    {
    }
}
