/*
 * Three report-structure output kinds; Basic is value 0, the default.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public enum ReportStructureOutputType
    {
        Basic,
        Fields,
        DataSources
    };
}
