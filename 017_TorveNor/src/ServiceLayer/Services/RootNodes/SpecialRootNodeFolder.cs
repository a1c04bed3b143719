using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.RootNodes
{
    /// <summary>
    /// Root node of the versions before 3.0.0.18224, kept in special_root_node_folder; its rows
    /// are deleted on upgrade.
    /// </summary>
    [DataContract]
    [ORMEntity]
    [Writable]
    [Exportable]
    public class SpecialRootNodeFolder : RootNodeFolder
    {
    }
}
