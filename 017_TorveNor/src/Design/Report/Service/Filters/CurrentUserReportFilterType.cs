/*
 * Which current-user test a report filter applies: CheckAll, primary email address, user
 * identifier, or account id.
 */
namespace TorveNor.Design.Report.Service.Filters
{
    public enum CurrentUserReportFilterType
    {
        CheckAll,
        PrimaryEmailAddress,
        UserIdentifier,
        AccountID
    }
}
