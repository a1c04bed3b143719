/*
 * Request outcome; an unset value reads as Complete, value 0, not Pending.
 */
namespace TorveNor.ServiceLayer
{
    public enum RequestStatus
    {
        Complete,
        Failed,
        Pending
    }
}
