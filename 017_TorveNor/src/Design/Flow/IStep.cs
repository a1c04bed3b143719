namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a type as a step that a flow step can wrap and run. The kinds of step (sync, async,
    /// evaluated, catch ...) each add the members the engine calls for that kind.
    /// </summary>
    public interface IStep : IFlowEntity
    {
    }
}
