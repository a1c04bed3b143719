namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Defines an instance method on a steppable which can be invoked to 
    /// finish the given step execution with an accompanying resulting data
    /// item.
    /// </summary>
    public delegate void StepDone(ResultData data);
}
