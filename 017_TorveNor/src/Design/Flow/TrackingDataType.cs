/*
 * Which tracking data to select: all, percent, state, end time, or state reason.
 */
namespace TorveNor.Design.Flow
{
    public enum TrackingDataType
    {
        All,
        Percent,
        State,
        EndTime,
        StateReason,
    }
}
