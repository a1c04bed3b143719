/*
 * Run states: in progress, done, or error.
 */
namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public enum RunResult
    {
        InProgress,
        Done,
        Error
    }
}
