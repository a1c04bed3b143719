/*
 * Holds four optional filters for an ODBC GetSchema call and turns them into the positional
 * restriction array: catalog, owner, table, table type. Empty strings become null, which GetSchema
 * treats as no restriction at that position.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps
{
    [Writable()]
    [DataContract()]
    public class ODBCSchemaRestrictions
    {
        [WritableValue()]
        public string Catalog { get; set; }
        [WritableValue()]
        public string Owner { get; set; }
        [WritableValue()]
        public string Table { get; set; }
        [WritableValue()]
        public string TableType { get; set; }
        
        public string[] Restrictions
        {
            get
            {
                // For example, Owner "dbo" with Table "" gives [null, "dbo", null, null]. A new
                // array is built on every read.
                return new string[]{
                    string.IsNullOrEmpty(Catalog) ? null : Catalog,
                    string.IsNullOrEmpty(Owner) ? null : Owner,
                    string.IsNullOrEmpty(Table) ? null : Table,
                    string.IsNullOrEmpty(TableType) ? null : TableType
                };
            }
        }

        public bool IsNull {
            get{
                // Returns true when all four fields are null or empty;
                // GetODBCSchemaCollectionWithRestrictions then uses the unrestricted GetSchema
                // overload.
                return string.IsNullOrEmpty(Catalog) && string.IsNullOrEmpty(Owner) && string.IsNullOrEmpty(Table) && string.IsNullOrEmpty(TableType);             
            }
        }
    }
}
