namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a rule behavior whose rules are edited and run as truth tables.
    /// </summary>
    public interface ITruthTableBehavior : IRuleBehavior
    {
    }
}
