/*
 * Tri-state audit setting for reports: default, yes or no.
 */
namespace TorveNor.Design.Report
{
    public enum ReportAuditSettings
    {
        Default,
        Yes,
        No,
    }
}
