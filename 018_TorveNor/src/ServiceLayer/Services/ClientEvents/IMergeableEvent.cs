namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Platform event that can be merged into a recent similar platform event to reduce backlog.
    /// </summary>
    public interface IMergeableEvent : IPlatformEvent
    {

        /// <summary>
        /// Checks to see if the specified event has the same target and should merge into it.
        /// </summary>
        /// <param name="ev">Other event potential to merge into.</param>
        /// <returns>True if the events are the same.</returns>
        bool CanMergeInto(IMergeableEvent ev);

        /// <summary>
        /// Merges this event into the specified event.
        /// </summary>
        /// <param name="ev"></param>
        void MergeInto(IMergeableEvent ev);
    }
}
