/*
 * Report that exposes the name of its key field.
 */
namespace TorveNor.Design.Report
{
    public interface IKeyedReport
    {
        string KeyField { get; }
    }
}
