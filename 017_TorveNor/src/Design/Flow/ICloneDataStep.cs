namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a step that gets its own copy of the flow data, so what it changes is not seen by the
    /// paths running beside it.
    /// </summary>
    public interface ICloneDataStep
    {
    }
}
