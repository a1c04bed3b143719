/*
 * Platform event that checks CanMergeInto on another mergeable event before MergeInto.
 */
namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public interface IMergeableEvent : IPlatformEvent
    {
        bool CanMergeInto(IMergeableEvent ev);
        void MergeInto(IMergeableEvent ev);
    }
}
