/*
 * Produces export validation data first, then turns that same data into validation issues.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public interface IExportValidation
    {
        ExportValidationData[] GetExportValidationData();
        ValidationIssue[] GetValidationIssues(ExportValidationData[] exportValidationData);

    }
}
