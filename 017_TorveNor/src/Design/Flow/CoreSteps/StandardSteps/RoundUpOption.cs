namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Should we always round up, always round down
    /// </summary>
    public enum RoundUpOption
    {
        None,
        AlwaysUp,
        AlwaysDown
    }
}
