namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// How the sample data of an element must match its input data: not at all, every sample
    /// entry must have a matching input, or both must match each other.
    /// </summary>
    public enum SyncSampleDataPolicy
    {
        None,
        InputDataRequired,
        AllMatch,
    }
}
