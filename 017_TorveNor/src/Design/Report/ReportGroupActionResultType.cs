/*
 * Whether a group action result is a message or a URL.
 */
namespace TorveNor.Design.Report
{
    public enum ReportGroupActionResultType
    {
        Message,
        URL        
    }
}
