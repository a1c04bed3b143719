using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    ///     Enum that identifies whether or not the platform has full text search enabled in the database.
    ///     This will use the auto detected database type unless the ConfigurationStorageEntry with key ForceFullTextOff is set
    /// </summary>
    public enum FullTextStatus
    {
        //Enable the fulltext based ContainsMatch
        Enabled,

        //To disable the fulltext based ContainsMatch, (and just use the normal string comparison available to the database) use this enumeration value
        Disabled
    }
}
