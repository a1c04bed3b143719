/*
 * Enumerates three lease filtering choices: unleased, unleased plus own, or all.
 */
namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    public enum LeaseFilterType
    {
        Unleased,
        UnleasedAndMine,
        All
    }
}
