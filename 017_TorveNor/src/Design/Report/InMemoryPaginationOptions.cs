/*
 * Tri-state choice for in-memory pagination: default, yes or no.
 */
namespace TorveNor.Design.Report
{
    public enum InMemoryPaginationOptions
    {
        Default,
        Yes,
        No
    }
}
