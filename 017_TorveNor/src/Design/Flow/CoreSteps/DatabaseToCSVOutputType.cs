/*
 * Output form for database-to-CSV: file data, a file reference, or data rows.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum DatabaseToCSVOutputType
    {
        FileData,
        FileReference,
        DataRows
    }
}
