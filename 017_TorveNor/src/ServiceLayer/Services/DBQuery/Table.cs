/*
 * Serializable description of a database table or view with its columns. The populating
 * constructor asks the driver for column info by table and schema name, and maps each column to a
 * Field holding its name and database type.
 */
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.ServiceLayer.Services.DBQuery
{
    [DataContract]
    public class Table
    {
        public Table()
        {
        }

        public Table(IORMDatabaseInterface driver, TorveNor.Data.DataTypes.DBTableInfo table, string connectionStringId)
        {
            Name = table.TableName;
            FullName = table.FullName;
            SchemaName = table.SchemaName;
            // DBQueryUtils passes the full connection string as connectionStringId here.
            Fields = driver.GetColumnInfos(connectionStringId, table.TableName, table.SchemaName)
                .Select(item => new Field()
                {
                    Name = item.Name,
                    Type = item.DBType
                }).ToArray();
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public Field[] Fields { get; set; }

        [DataMember]
        public string SchemaName { get; set; }
    }
}
