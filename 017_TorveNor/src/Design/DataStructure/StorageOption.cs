/*
 * Whether a data structure is stored in the database; DatabaseStored is the default value (0).
 */
using System.Xml.Serialization;


using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.DataStructure
{
    public enum StorageOption
    { 
        DatabaseStored,
        NotDatabaseStored
    }
}
