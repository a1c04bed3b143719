namespace TorveNor.Services.Core.ReportService.AssignmentFilters
{
    /// <summary>
    /// This type of lease needed to use with ReportService.ExecuteReportWithLeasesFiltering method
    /// </summary>
    public enum LeaseFilterType
    {
        /// <summary>
        /// we need to analize all assignments, hided and not hided,  because left menu status count use all assignments
        /// </summary>
        Unleased,
        /// <summary>
        /// Analize all stutuses, hided and not hided
        /// </summary>
        UnleasedAndMine,
        /// <summary>
        /// Analize all stutuses, hided and not hided
        /// </summary>
        All
    }
}
