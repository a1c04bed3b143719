/*
 * Job lifecycle states; Zombie is 0, so it is the default value.
 */
namespace TorveNor
{
    public enum JobState
    {
        Zombie = 0,
        Waiting = 1,
        Queued = 2,
        Running = 3,
        Erroneous = 4,
        Completed = 5
    }
}
