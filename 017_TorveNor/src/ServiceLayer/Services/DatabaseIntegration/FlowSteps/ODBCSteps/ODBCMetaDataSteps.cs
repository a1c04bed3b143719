/*
 * Exposes ODBC schema-collection lookups and a type-name lookup as static steps.
 * GetODBCSchemaCollection forwards to the restricted variant with no restrictions. That variant
 * opens a connection and calls GetSchema, with or without the restriction array. It wraps each
 * returned row in a DynamicDataRow and closes the connection in finally, even when opening or the
 * query throws.
 */
using TorveNor.Design.Flow;
using TorveNor.Utilities.Data;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterMethodsOnClass(true, "Integration", "Database", "ODBC")]
    public class ODBCMetaDataSteps
    {
        public static string GetTypeNameFromDBType(string connectionString, string databaseType)
        {
            // This is a thin pass-through to the driver class's mapping from a database type name
            // to a framework type name.
            return ODBCDatabase.GetDataTypeName(connectionString, databaseType);
        }

        public static DynamicDataRow[] GetODBCSchemaCollection(string connectionString, string collectionName)
        {
            return GetODBCSchemaCollectionWithRestrictions(connectionString, collectionName);
        }

        public static DynamicDataRow[] GetODBCSchemaCollectionWithRestrictions(string connectionString, string collectionName, ODBCSchemaRestrictions restrictions = null)
        {
            OdbcConnection connection = new OdbcConnection();
            connection.ConnectionString = connectionString;
            try
            {
            connection.Open();
                DataTable result = null;
                // Both a null restriction object and one whose four fields are all empty take the
                // unrestricted overload.
                if (restrictions == null || restrictions.IsNull)
                {
                    result = connection.GetSchema(collectionName);
                }
                else
                {
                    result = connection.GetSchema(collectionName, restrictions.Restrictions);
                }
                // Returns an empty array rather than null when there is no table or it has no
                // rows.
                if (result == null || result.Rows.Count == 0)
                {
                    return new DynamicDataRow[0];
                }
                return (result.Rows.Cast<DataRow>()
                                .Select(row => new DynamicDataRow(row))).ToArray();
            }
            finally
            {
                // Runs on success and on failure; closing a connection that never opened does not
                // throw.
                connection.Close();
            }
        }
    }
}
