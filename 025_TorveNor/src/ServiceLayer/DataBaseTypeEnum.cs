/*
 * Database kinds; only MSSQL is explicit (0), and the rest follow as 1 to 5.
 */
namespace TorveNor.ServiceLayer
{
    public enum DataBaseTypeEnum
    {
        MSSQL = 0,
        MYSQL,
        ORACLE,
        AZURE,
        POSTGRES,
        ODBC
    }
}
