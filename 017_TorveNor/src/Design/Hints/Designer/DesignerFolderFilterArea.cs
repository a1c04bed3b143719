/*
 * Serializable hint data type that adds no members to AbstractHintData.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Designer
{
    [DataContract()]
    public class DesignerFolderFilterArea : AbstractHintData
    {
}
}
