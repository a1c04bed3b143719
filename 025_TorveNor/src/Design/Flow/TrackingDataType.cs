/*
 * Selects a tracking data category. The explicit values 0 to 4 keep the numbers stable if members
 * are reordered.
 */
namespace TorveNor.Design.Flow
{
    public enum TrackingDataType
    {
        All = 0,
        Percent = 1,
        State = 2,
        EndTime = 3,
        StateReason = 4,
    }
}
