/*
 * Kinds of server event: clustering or Mongo settings changes, code bucket updates and newly added
 * data structures.
 */
namespace TorveNor.ServiceLayer.Services.PeerCache
{
    using TorveNor;
    using System.ServiceModel;
    
    public enum ServerEventType
    {
        ClusteringSettingsChanged,
        MongoSettingsChanged,
        UpdateCodeBuckets,
        NewDefinedDataStructureAdded
    }
}
