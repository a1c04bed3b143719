/*
 * Thread job that also carries a settable LeaseId.
 */
namespace TorveNor
{
    public interface IPersistentThreadJob : IThreadJob
    {
        string LeaseId { get; set; }
    }
}
