/*
 * Database types the service layer can target, from MSSQL through AZURESYNAPSE.
 */
namespace TorveNor.ServiceLayer
{
    public enum DataBaseTypeEnum
    {
        MSSQL,
        MYSQL,
        ORACLE,
        AZURE,
        POSTGRES,
        ODBC,
        AZURESYNAPSE,
    }
}
