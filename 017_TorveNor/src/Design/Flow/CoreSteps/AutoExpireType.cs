/*
 * On automatic expiry, either follow the outcome path or end the flow.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum AutoExpireType
    {
        FollowOutcomePath,
        EndFlow
    }
}
