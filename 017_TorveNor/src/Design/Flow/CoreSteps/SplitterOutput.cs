/*
 * Which items a splitter returns: matches, non-matches, or both.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum SplitterOutput
    {
        ReturnMatches,
        ReturnMatchesAndNonMatches,
        ReturnNonMatches
    }
}
