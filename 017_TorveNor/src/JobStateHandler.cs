/*
 * Callback reporting a job id, its new state and extra data.
 */
namespace TorveNor
{
    public delegate void JobStateHandler(string jobId, JobState state, object stateData);
}
